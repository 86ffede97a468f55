/*
 * Option codes for drive reactions: halt, connection abort, disable operation, quick stop and
 * shutdown. They are stored as int, so the manufacturer-specific options can take -1 and -2, which
 * every enum here has. Each member carries its reaction text in a DescriptionAttribute.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Values 1 to 4 slow down on the slow down ramp, the quick stop ramp, the current limit and
    /// the voltage limit in that order, all staying in Operation Enabled; 0 is reserved.
    /// </summary>
    public enum enumHaltOptionCode : int
    {
        [Description("Manufacturer-specific option 2")]
        ManufacturerSpecific2 = -2,
        [Description("Manufacturer-specific option 1")]
        ManufacturerSpecific1 = -1,
        [Description("Reserved")]
        Reserved = 0,
        [Description("Slow down on slow down ramp and stay in Operation Enabled")]
        SlowDownRampOperationEnabled = 1,
        [Description("Slow down on quick stop ramp and stay in Operation Enabled")]
        QuickStopRampOperationEnabled = 2,
        [Description("Slow down on current limit and stay in Operation Enabled")]
        CurrentLimitOperationEnabled = 3,
        [Description("Slow down on voltage limit and stay in Operation Enabled")]
        VoltageLimitOperationEnabled = 4
    }

    /// <summary>
    /// Here 0 means no action, while in the disable operation, quick stop and shutdown enums 0
    /// disables the drive function.
    /// </summary>
    public enum enumAbortConnectionOptionCode : int
    {
        [Description("Manufacturer-specific option 2")]
        ManufacturerSpecific2 = -2,
        [Description("Manufacturer-specific option 1")]
        ManufacturerSpecific1 = -1,
        [Description("No action")]
        NoAction = 0,
        [Description("Fault signal")]
        FaultSignal = 1,
        [Description("Disable voltage command")]
        DisableVoltageCommand = 2,
        [Description("Quick stop command")]
        QuickStopCommand = 3
    }

    /// <summary>
    /// Members and values match enumShutDownOptionCode exactly, so converting between the two by
    /// int value lands on the member with the same description.
    /// </summary>
    public enum enumDisableOperationOptionCode : int
    {
        [Description("Manufacturer-specific option 2")]
        ManufacturerSpecific2 = -2,
        [Description("Manufacturer-specific option 1")]
        ManufacturerSpecific1 = -1,
        [Description("Disable drive function (switch-off the drive power stage)")]
        DisableDriveFunction = 0,
        [Description("Slow down with slow down ramp; disable of the drive function")]
        SlowDownRampDisableDriveFunction = 1
    }

    /// <summary>
    /// Codes 5 to 8 repeat the slow-down of 1 to 4 but stay in Quick Stop Active instead of moving
    /// to Switch On Disabled. For example CurrentLimitSwitchOnDisabled is 3 and
    /// CurrentLimitQuickStopActive is 7, so adding 4 keeps the slow-down and changes the end state.
    /// </summary>
    public enum enumQuickStopOptionCode : int
    {
        [Description("Manufacturer-specific option 2")]
        ManufacturerSpecific2 = -2,
        [Description("Manufacturer-specific option 1")]
        ManufacturerSpecific1 = -1,
        [Description("Disable drive function")]
        DisableDriveFunction = 0,
        [Description("Slow down on slow down ramp and transit into Switch On Disabled")]
        SlowDownRampSwitchOnDisabled = 1,
        [Description("Slow down on quick stop ramp and transit into Switch On Disabled")]
        QuickStopRampSwitchOnDisabled = 2,
        [Description("Slow down on current limit and transit into Switch On Disabled")]
        CurrentLimitSwitchOnDisabled = 3,
        [Description("Slow down on voltage limit and transit into Switch On Disabled")]
        VoltageLimitSwitchOnDisabled = 4,
        [Description("Slow down on slow down ramp and stay in Quick Stop Active")]
        SlowDownRampQuickStopActive = 5,
        [Description("Slow down on quick stop ramp and stay in Quick Stop Active")]
        QuickStopRampQuickStopActive = 6,
        [Description("Slow down on current ramp and stay in Quick Stop Active")]
        CurrentLimitQuickStopActive = 7,
        [Description("Slow down on voltage limit and stay in Quick Stop Active")]
        VoltageLimitQuickStopActive = 8
    }

    /// <summary>
    /// Identical in members and values to enumDisableOperationOptionCode.
    /// </summary>
    public enum enumShutDownOptionCode : int
    {
        [Description("Manufacturer-specific option 2")]
        ManufacturerSpecific2 = -2,
        [Description("Manufacturer-specific option 1")]
        ManufacturerSpecific1 = -1,
        [Description("Disable drive function (switch-off the drive power stage)")]
        DisableDriveFunction = 0,
        [Description("Slow down with slow down ramp; disable of the drive function")]
        SlowDownRampDisableDriveFunction = 1
    }
}
