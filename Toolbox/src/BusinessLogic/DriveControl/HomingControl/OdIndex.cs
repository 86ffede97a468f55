namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.HomingControl
{
    /// <summary>
    /// Object dictionary indices of the homing objects: the CiA 402 homing objects and the drive's
    /// own homing setup objects. The names keep the spelling the homing configuration uses.
    /// </summary>
    public static class OdIndex
    {
        public const ushort ÓDHome_Offset = 0x607C;
        public const ushort ÓDHoming_Method = 0x6098;
        /// <summary>
        /// Subindex 1: speed during search for switch, subindex 2: speed during search for zero.
        /// </summary>
        public const ushort ÓDHoming_Speeds = 0x6099;
        public const ushort ÓDHoming_Acceleration = 0x609A;
        /// <summary>
        /// Function and polarity of the two analog user inputs used as homing switches; the object
        /// the touch probe control configures as "analog user input config".
        /// </summary>
        public const ushort ÓDDual_Analog_User_Inputs_Config = 0x200F;
        /// <summary>
        /// Homing on a limit: speed, time, distance, deceleration and sync function at subindices 1 to 5.
        /// </summary>
        public const ushort ÓD_Limit_Motor_Setup_request = 0x3861;
    }
}
