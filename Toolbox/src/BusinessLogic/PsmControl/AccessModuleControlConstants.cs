namespace Dorrevia.Toolbox.BusinessLogic.PsmControl
{
    /// <summary>
    /// Object dictionary addresses of the power supply access module.
    /// </summary>
    public static class AccessModuleControlConstants
    {
        /// <summary>
        /// AM control word OD index.
        /// </summary>
        public const ushort AM_CONTROL_WORD_INDEX = 0x4040;

        /// <summary>
        /// AM status word OD index.
        /// </summary>
        public const ushort AM_STATUS_WORD_INDEX = 0x4041;

        /// <summary>
        /// PDO Rx Node ID OD index.
        /// </summary>
        public const ushort PDO_RX_ID_INDEX = 0x5040;

        /// <summary>
        /// PDO TX Node ID OD index.
        /// </summary>
        public const ushort PDO_TX_ID_INDEX = 0x5041;

        /// <summary>
        /// Error code OD index.
        /// </summary>
        public const ushort ERROR_CODE_OD_INDEX = 0x503F;

        /// <summary>
        /// Warning code OD index.
        /// </summary>
        public const ushort WARNING_CODE_OD_INDEX = 0x5FFE;

        /// <summary>
        /// DC-link current/voltage index.
        /// </summary>
        public const ushort DC_LINK_INDEX = 0x2001;

        /// <summary>
        /// DC-link current sub-index.
        /// </summary>
        public const byte DC_LINK_CURRENT_SUBINDEX = 0x01;

        /// <summary>
        /// DC-link voltage sub-index.
        /// </summary>
        public const byte DC_LINK_VOLTAGE_SUBINDEX = 0x02;

        /// <summary>
        /// Relay status index.
        /// </summary>
        public const ushort RELAY_STATUS_INDEX = 0x2013;
    }
}
