/*
 * Declares a time segment shaped by a polynomial. Its coefficients are doubles, unlike the float
 * coefficients of guide polys.
 */
using System;
using System.Collections.ObjectModel;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface ITimePoly : ITimeSegment, ISegment, IEquatable<ISegment>
    {
        ushort OrderOfPolynomial { get; }
        ReadOnlyCollection<double> Coefficients { get; }

        void SetCoefficients(params double[] coefficients);
    }
}
