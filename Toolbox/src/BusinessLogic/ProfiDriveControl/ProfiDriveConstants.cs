namespace Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl
{
    /// <summary>
    /// Profidrive indices mix decimal parameter numbers with hex object indices.
    /// </summary>
    public static class ProfiDriveConstants
    {
        public const int CONTROL_WORD_BIT_COUNT = 16;

        public const int STATUS_WORD_BIT_COUNT = 16;

        /// <summary>
        /// Control word OD index.
        /// </summary>
        public const ushort CONTROL_WORD_OD_INDEX = 967;

        /// <summary>
        /// Status word OD index.
        /// </summary>
        public const ushort STATUS_WORD_OD_INDEX = 968;

        /// <summary>
        /// Error code OD index.
        /// </summary>
        public const ushort ERROR_CODE_OD_INDEX = 0x603F;

        /// <summary>
        /// Fault number OD index.
        /// </summary>
        public const ushort FAULT_NUMBER_OD_INDEX = 0x03B3;

        /// <summary>
        /// No of fualt situation parameter index.
        /// </summary>
        public const ushort NO_OF_FAULT_SITUATION_INDEX = 0x03B6;

        /// <summary>
        /// No of fault situation parameter sun-index.
        /// </summary>
        public const byte NO_OF_FAULT_SITUATION_SUBINDEX = 0x00;

        /// <summary>
        /// No of fualt message parameter sub-index.
        /// </summary>
        public const byte NO_OF_FAULT_MESSAGE_SUBINDEX = 0x01;

        /// <summary>
        /// Max. motor speed OD index.
        /// </summary>
        public const ushort MAX_MOTOR_SPEED_INDEX = 0x6080;

        /// <summary>
        /// Setpoint NSOLL speed OD index.
        /// </summary>
        public const ushort NSOLL_SPEED_SETPOINT_INDEX = 0x03ED;
    }
}
