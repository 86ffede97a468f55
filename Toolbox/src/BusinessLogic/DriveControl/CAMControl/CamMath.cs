/*
 * Evaluates polynomial cam segments and their first and second derivatives. It converts
 * coefficients and positions to decimal, calls the Polynomial helper and converts the result back
 * to double.
 */
using System.Linq;
using Dorrevia.Toolbox.Util.MathHelper;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public static class CamMath
    {
        public static double GetPositionAt(double[] poly, double zeroX, double x)
        {
            // The decimal conversion throws OverflowException for NaN, infinities or magnitudes
            // beyond decimal's range.
            return (double)(decimal)Polynomial.CalcAt(poly.Select(d => (decimal)d).ToArray(), (decimal)zeroX, (decimal)x);
        }

        public static double GetVelocityStart(double[] poly)
        {
            // Returns coefficient index 0 of the first-derivative array, that is, its constant
            // term.
            return (double)(decimal)Polynomial.GetDerivative(poly.Select(d => (decimal)d).ToArray(), 1)[0];
        }

        public static double GetVelocityAt(double[] poly, double zeroX, double x)
        {
            return (double)(decimal)Polynomial.CalcAt(Polynomial.GetDerivative(poly.Select(d => (decimal)d).ToArray(), 1), (decimal)zeroX, (decimal)x);
        }

        public static double GetAccelerationStart(double[] poly)
        {
            // Returns coefficient index 0 of the second-derivative array.
            return (double)(decimal)Polynomial.GetDerivative(poly.Select(d => (decimal)d).ToArray(), 2)[0];
        }

        public static double GetAccelerationAt(double[] poly, double zeroX, double x)
        {
            return (double)(decimal)Polynomial.CalcAt(Polynomial.GetDerivative(poly.Select(d => (decimal)d).ToArray(), 2), (decimal)zeroX, (decimal)x);
        }
    }
}
