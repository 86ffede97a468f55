using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

// ReSharper disable CheckNamespace

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    ///   Unit currently shown on the Y-Axis
    /// </summary>
    public enum enumCurrentYAxisUnit
    {
        /// <summary>
        ///   Y-Axis Unit: Speed
        /// </summary>
        Speed,

        /// <summary>
        ///   Y-Axis Unit: Acceleration
        /// </summary>
        Acceleration,

        /// <summary>
        ///   Y-Axis Unit: Jerk
        /// </summary>
        Jerk,

        /// <summary>
        ///   Y-Axis Unit: All
        /// </summary>
        All
    }
}
