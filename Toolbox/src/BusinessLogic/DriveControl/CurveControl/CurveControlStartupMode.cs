using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    /// <summary>
    /// Specifies startup mode for the loaded curve.
    /// </summary>
    public enum CurveControlStartupMode : ushort
    {
        /// <summary>
        /// Default value, same as Immediate with a corner count of 1.
        /// </summary>
        [Description("Default value, same as Immediate with a corner count of 1.")]
        Undefined = 0x00,

        /// <summary>
        /// New curve will be activated when the table angle matches the angle of node 0 of the new curve.
        /// </summary>
        [Description("New curve will be activated when the table angle matches the angle of node 0 of the new curve.")]
        Delayed = 0x01,

        /// <summary>
        /// New curve will be active immediately. Offsets will be zeroed to the nearest plate corner. Corner count has therefore
        /// to be passed in ControlParam2.
        /// </summary>
        [Description("New curve will be active immediately. Offsets will be zeroed to the nearest plate corner. Corner count has therefore to be passed in ControlParam2.")]
        Immediate = 0x02,

        /// <summary>
        /// New curve will be active immediately. Offsets will be read from EEprom before.
        /// </summary>
        [Description("New curve will be active immediately. Offsets will be read from EEprom before.")]
        FromEEprom = 0x03,
    }
}
