/*
 * Holds one frequency response sample as magnitude and phase plus real and imaginary parts.
 */
using System.Timers;

using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.ControlLoopOptimization
{
    internal struct FreqResponsePoint
    {
        public double magnitude;
        public double phase;
        public double real;
        public double imag;
    }
}
