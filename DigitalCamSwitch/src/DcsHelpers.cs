#region Using directives

using Dorrevia.Toolbox.BusinessLogic;
#endregion

namespace Dorrevia.Toolbox.DigitalCamSwitch
{
    /// <summary>
    /// Status/error codes when interacting with the device
    /// </summary>
    internal enum eDcsStatusCodeT : ushort
    {
        // Status codes

        /// <summary>
        /// No error - This also indicates end of FIR file.
        /// </summary>
        NO_ERRROR = 0,

        // Error codes

        /// <summary>
        /// Specified file is not found.
        /// </summary>
        FILE_NOT_FOUND = 1,

        /// <summary>
        /// Profile status parameter is waiting to get saved.
        /// </summary>
        PROFILE_ACTIVE = 4,

        /// <summary>
        /// Out of memory.
        /// </summary>
        OUT_OF_MEM = 5,

        PARAMETER_WRONG_RANGE = 12,

        /// <summary>
        /// Specified parameter is not found.
        /// </summary>
        PARAMETER_NOT_FOUND = 13,

        HEADER_PARAMETER_WRONG_RANGE = 15,
        HEADER_PARAMETER_NOT_FOUND = 16,

        UNKNOWN_ERROR = 32766,

        /// <summary>
        /// Error ocurred while interpreting FIR file.
        /// </summary>
        PARSING = 32767
    }

    /// <summary>
    /// Used in status/error message parsing when requesting the status of an process
    /// </summary>
    internal enum eDcsStatusInfoParamT : byte
    {
        /// <summary>
        /// Apart from Reserved, these names match the element and attribute names that DcsIO reads
        /// and writes.
        /// </summary>
        Reserved = 0,
        Unit = 1,
        Hysteresis = 2,
        CamSwitchMode = 3,
        FirstOnPosition = 4,
        LastOnPosition = 5,
        Duration = 6,
        AxisDirection = 7,
        OnCompensation = 8,
        OffCompensation = 9,
    }

    public enum eDcsAxisDirection
    {
        /// <summary>
        /// Default value of a new SwitchInstance, and DcsIO.Serialize rejects it, so a direction
        /// must be set before saving.
        /// </summary>
        eDcsAxisDirection_none = 0,
        eDcsAxisDirection_positive = 1,
        eDcsAxisDirection_negative = 2,
        eDcsAxisDirection_both = 3,
    }

    public enum eDcsCamSwitchMode
    {
        /// <summary>
        /// Value zero, so a new SwitchInstance starts in position mode.
        /// </summary>
        eDcsCamSwitchMode_position,
        eDcsCamSwitchMode_time,
    }

    public enum eDcsPositionUnit
    {
        /// <summary>
        /// Value zero, so this is the default unit; DcsIO writes any other unit as Revolutions.
        /// </summary>
        eDcsPositionUnit_user,
        eDcsPositionUnit_revolutions,
    }
}
