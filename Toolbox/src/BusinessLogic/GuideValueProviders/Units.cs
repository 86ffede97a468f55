/*
 * Converts speeds between revolutions per minute, revolutions per second and millihertz, and
 * revolutions to degrees, each with a single multiply or divide and no range checks.
 */
namespace Dorrevia.Toolbox.Util.MathHelper
{
    /// <summary>
    /// Conversions between the speed and angle units of the encoder simulation.
    /// </summary>
    public static class Units
    {
        public static double RpmToRps(double rpm)
        {
            return rpm / 60.0;
        }

        public static double RpsToRpm(double rps)
        {
            return rps * 60.0;
        }

        /// <summary>
        /// Millihertz here is thousandths of a revolution per second, so 1000 mHz gives 1000 * 60 /
        /// 1000 = 60 rpm.
        /// </summary>
        public static double MillihertzToRpm(double millihertz)
        {
            return millihertz * 60.0 / 1000.0;
        }

        public static double RpmToMillihertz(double rpm)
        {
            return rpm * 1000.0 / 60.0;
        }

        public static double RevToDeg(double revolutions)
        {
            return revolutions * 360.0;
        }
    }
}
