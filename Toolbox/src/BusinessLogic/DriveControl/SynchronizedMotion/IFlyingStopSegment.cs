/*
 * Declares a flying stop guide segment with a maximum constant distance, a brake distance, a brake
 * length and polynomial coefficients. The coefficients are read back as floats, although
 * SetCoefficients accepts either float or double arrays.
 */
using System.Collections.ObjectModel;
using System;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IFlyingStopSegment : IGuideSegment, ISegment, IEquatable<ISegment>
    { 
        double MaxConstDistanceRev { get; set; }
        double BrakeDist { get; set; }
        double BrakeLength { get; set; }

        ushort OrderOfPolynomial { get; }
        ReadOnlyCollection<float> Coefficients { get; }
        void SetCoefficients(params float[] coefficients);
        void SetCoefficients(params double[] coefficients);
    }
}
