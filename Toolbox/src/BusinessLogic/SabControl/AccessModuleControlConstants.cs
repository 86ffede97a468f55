namespace Dorrevia.Toolbox.BusinessLogic.SabControl
{
    /// <summary>
    /// The SAB module uses the same base indices as the PSM constants; change both together.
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
    }
}
