/*
 * Unit choices for position, velocity, acceleration and jerk, each with a display symbol.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    /// <summary>
    /// The velocity, acceleration and jerk enums share one order: rpm-based 0, rps-based 1,
    /// degree-based 2, radian-based 3, so matching units have the same number.
    /// </summary>
    public enum AccelerationUnits
    {
        [Description("rpm/s")]
        RpmPerSecond = 0,
        [Description("rps/s")]
        RpsPerSecond = 1,
        [Description("deg/s²")]
        DegreesPerSecondSquared = 2,
        [Description("rad/s²")]
        RadiansPerSecondSquared = 3
    }

    public enum JerkUnits
    {
        [Description("rpm/s²")]
        RpmPerSecondSquared = 0,
        [Description("rps/s²")]
        RpsPerSecondSquared = 1,
        [Description("deg/s³")]
        DegreesPerSecondCubed = 2,
        [Description("rad/s³")]
        RadiansPerSecondCubed = 3
    }

    /// <summary>
    /// This order differs from the rate enums: Degree is 0 here while degree-based rates are 2, so
    /// a value cannot be carried across by number.
    /// </summary>
    public enum PositionUnits
    {
        [Description("deg")]
        Degree = 0,
        [Description("rad")]
        Radian = 1,
        [Description("rev")]
        Revolutions = 2
    }

    public enum VelocityUnits
    {
        [Description("rpm")]
        Rpm = 0,
        [Description("rps")]
        Rps = 1,
        [Description("deg/s")]
        DegreesPerSecond = 2,
        [Description("rad/s")]
        RadiansPerSecond = 3
    }
}
