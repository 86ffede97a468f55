namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// Object indexes of the CiA 402 drive objects that the subtools write by PDO.
    /// </summary>
    internal static class Groups
    {
        /// <summary>
        /// Control word (0x6040).
        /// </summary>
        public const ushort ControlWord = 0x6040;

        /// <summary>
        /// Modes of operation (0x6060).
        /// </summary>
        public const ushort ModesOfOperation = 0x6060;
    }
}
