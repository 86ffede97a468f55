/*
 * Enums for connection progress, NMT states and subsampling rates.
 */
namespace Dorrevia.Toolbox.BusinessLogic
{
    public enum enumDeviceConnectionState
    {
        Running = 0,
        Success = 1,
        Error = 2,
        UserAbort = 3
    }

    /// <summary>
    /// Values are sparse and not declared in ascending order; Undefined is -1.
    /// </summary>
    public enum enumNMTState
    {
        Undefined = -1,
        Initialisation = 0,
        Stopped = 4,
        Operational = 5,
        PreOperational = 127,
        NMT_CS_BASIC_ETHERNET = 286,
        NMT_CS_NOT_ACTIVE = 284,
        NMT_CS_PRE_OPERATIONAL1 = 285,
        NMT_CS_PRE_OPERATIONAL2 = 349,
        NMT_CS_READY_TO_OPERATE = 365
    }

    /// <summary>
    /// Each value times the number in its name gives 16, e.g. Subsampling4K is 4 and 4 × 4 = 16.
    /// </summary>
    public enum enumSubsamplingRate : ushort
    {
        Subsampling16K = 1,
        Subsampling8K = 2,
        Subsampling4K = 4,
        Subsampling2K = 8,
        Subsampling1K = 16
    }
}
