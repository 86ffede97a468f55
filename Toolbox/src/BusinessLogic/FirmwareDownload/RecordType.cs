namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload
{
    /// <summary>
    /// Intel HEX-400 Record types.
    /// Taken from: https://en.wikipedia.org/wiki/Intel_HEX#Record_types
    /// </summary>
    internal enum RecordType : byte
    {
        /// <summary>
        /// Values match the record type byte in each line of an Intel HEX file, so the enum can be
        /// cast straight from the parsed byte.
        /// </summary>
        Data = 0,

        EndOfFile = 1,

        ExtendedSegmentAddress = 2,

        StartSegmentAddress = 3,

        /// <summary>
        /// A value that does not match any member still casts to this enum without an error, so
        /// parsed bytes need checking against the defined members.
        /// </summary>
        ExtendedLinearAddress = 4,

        StartLinearAddress = 5
    }
}
