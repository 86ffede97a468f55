/*
 * Declares a guide segment shaped by a polynomial. Its coefficients are read as floats but can be
 * set from float or double arrays. It has a start position in degrees, revolutions or UDU, and a
 * span in revolutions or UDU.
 */
using System;
using System.Collections.ObjectModel;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IGuidePoly : IGuideSegment, ISegment, IEquatable<ISegment>
    {
        ushort OrderOfPolynomial { get; }
        ReadOnlyCollection<float> Coefficients { get; }

        double StartPositionDeg { get; set; }
        double StartPositionRev { get; set; }
        int StartPositionUdu { get; set; }

        double DeltaAngleRev { get; set; }
        int DeltaAngleUdu { get; set; }

        void SetCoefficients(params float[] coefficients);
        void SetCoefficients(params double[] coefficients);

        /// <summary>
        /// StartPosSpecified tells whether a start position is given at all, separate from the
        /// start position value itself.
        /// </summary>
        bool StartPosSpecified { get; set; }
    }
}
