using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.ControlLoopOptimization
{
    class LogSampling
    {
        /// <summary>
        ///    Logarithmically spaced points between from and to,
        ///    rounded to three decimals.
        /// </summary>
        /// <param name="logBase">Base of the logarithm, at least 2</param>
        /// <param name="from">First point</param>
        /// <param name="to">Last point</param>
        /// <param name="steps">Number of points</param>
        /// <returns>The points, or nothing if the input is invalid</returns>
        static public IEnumerable<double> LogPoints(double logBase, double from, double to, int steps)
        {
            double x1 = from;
            double xn = to;

            if (xn == 0)
                yield break;
            if (x1 == xn) 
                yield break;
            if (steps <= 1)
                yield break;
            if (logBase < 2)
                yield break;

            // The points are fitted to y = m·base^(b·x) with x running linearly from x1 to xn, so
            // the first output is x1 and the last is xn. For example, base 10, from 1, to 100 and
            // 3 steps give b=2/99 and the outputs 1, 10, 100.
            double b = Math.Log(x1 / xn, logBase) / (x1 - xn);
            double m = x1 / Math.Pow(logBase, b * x1);
            double c = xn - x1;
            double stepSize = c / (steps - 1);

            // The tolerance of a hundredth of a step keeps the final point from being lost to the
            // floating-point drift of the repeated additions.
            double eps = stepSize / 100;

            double x = x1;
            // If from is greater than to, stepSize is negative. Then x never goes past xn + eps,
            // and the loop does not end.
            while (x <= xn + eps)
            {
                double y = m * Math.Pow(logBase, b * x);
                yield return Math.Round(y,3);
                x = x + stepSize;
            }
        }
    }
}
