using System;
using System.Linq;

namespace Dorrevia.Toolbox.ScopePrototype
{
    /// <summary>
    /// Scaling helpers of the scope chart. A signal is drawn into a band of 0..500 chart units;
    /// annotation positions are percentages of the chart height, measured from the top.
    /// </summary>
    internal static class MathHelper
    {
        /// <summary>
        /// Height of the band a signal is drawn into.
        /// </summary>
        private const double BAND = 500d;

        /// <summary>
        /// Maps the values linearly into the band: the minimum goes to 0 and the maximum to
        /// 500 × scale. scaleOffset is where the value 0 lands. Example: values -2..6 with scale 1
        /// give points 0..500 and scaleOffset 125. Returns false when the values are empty, not
        /// finite or all equal, or the scale is not positive.
        /// </summary>
        public static bool TransformPoints(double[] values, double scale, double yOffset, out double scaleOffset, out double[] points)
        {
            scaleOffset = 0;
            points = null;
            if (values == null || values.Length == 0 || scale <= 0 || double.IsNaN(scale) || double.IsInfinity(scale))
                return false;

            double min = values.Min();
            double max = values.Max();
            double range = max - min;
            if (range <= 0 || double.IsNaN(range) || double.IsInfinity(range))
                return false;

            double factor = BAND * scale / range;
            points = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                points[i] = (values[i] - min) * factor;
            }
            scaleOffset = -min * factor;
            return true;
        }

        /// <summary>
        /// Rounds a per-division amplitude up to the next value of the 1-2-5 series, e.g. 0.37
        /// gives 0.5 and 120 gives 200. Values of 0 or less are returned as they are.
        /// </summary>
        public static double RoundAmplitude(double amplitude)
        {
            if (amplitude <= 0 || double.IsNaN(amplitude) || double.IsInfinity(amplitude))
                return amplitude;

            double decade = Math.Pow(10, Math.Floor(Math.Log10(amplitude)));
            double mantissa = amplitude / decade;
            // A small tolerance keeps exact steps (e.g. 2.0000000001) from moving up a step.
            if (mantissa <= 1.000001)
                return decade;
            if (mantissa <= 2.000001)
                return 2 * decade;
            if (mantissa <= 5.000001)
                return 5 * decade;
            return 10 * decade;
        }

        /// <summary>
        /// Turns a fraction of the plot height (0 top, 1 bottom) into an annotation Y position in
        /// percent of the chart. While zoomed, the X scroll bar takes scrollBarSize pixels at the
        /// bottom, so the plot is that much shorter.
        /// </summary>
        public static double ScaleViewCoordinates(double fraction, double clientHeight, bool isZoomed, double scrollBarSize)
        {
            double percent = fraction * 100d;
            if (isZoomed && clientHeight > scrollBarSize && clientHeight > 0)
                percent *= (clientHeight - scrollBarSize) / clientHeight;
            return percent;
        }

        /// <summary>
        /// The inverse of ScaleViewCoordinates: an annotation Y position back to percent of the
        /// plot height.
        /// </summary>
        public static double ReverseScaleViewCoordinates(double y, double clientHeight, bool isZoomed, double scrollBarSize)
        {
            if (isZoomed && clientHeight > scrollBarSize && clientHeight > 0)
                return y * clientHeight / (clientHeight - scrollBarSize);
            return y;
        }
    }
}
