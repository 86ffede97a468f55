using System;

namespace Dorrevia.Toolbox.Util.MathHelper
{
    /// <summary>
    /// Polynomials given by their coefficients in ascending order: poly[i] belongs to (x - zeroX)^i.
    /// </summary>
    public static class Polynomial
    {
        /// <summary>
        /// Value of the polynomial at x, developed around zeroX (Horner scheme).
        /// </summary>
        public static decimal CalcAt(decimal[] poly, decimal zeroX, decimal x)
        {
            decimal dx = x - zeroX;
            decimal result = 0m;
            for (int i = poly.Length - 1; i >= 0; i--)
            {
                result = result * dx + poly[i];
            }
            return result;
        }

        /// <summary>
        /// Coefficients of the derivative of the given order; an order at or above the number of
        /// coefficients gives the single coefficient 0.
        /// </summary>
        public static decimal[] GetDerivative(decimal[] poly, int order)
        {
            decimal[] result = (decimal[])poly.Clone();
            for (int n = 0; n < order; n++)
            {
                if (result.Length <= 1)
                {
                    return new decimal[] { 0m };
                }
                decimal[] derivative = new decimal[result.Length - 1];
                for (int i = 1; i < result.Length; i++)
                {
                    derivative[i - 1] = result[i] * i;
                }
                result = derivative;
            }
            return result;
        }
    }
}
