namespace Dorrevia.Toolbox.BusinessLogic.CBoxControl
{
    /// <summary>
    /// Object dictionary indices of the control and status words.
    /// </summary>
    public static class CBoxControlConstants
    {
        /// <summary>
        /// The OD index where the Control Word is stored.
        /// </summary>
        public const ushort CONTROL_WORD_OD_INDEX = 0x6040;

        /// <summary>
        /// The OD index where the Status Word is stored.
        /// </summary>
        public const ushort STATUS_WORD_OD_INDEX = 0x6041;
    }
}
