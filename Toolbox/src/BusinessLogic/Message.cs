/*
 * Message opcodes, online states and a message holder.
 */
namespace Dorrevia.Toolbox.BusinessLogic
{
    public enum Opcodes
    {
        Unknown = 0,
        Read = 1,
        Write = 2,
        Data = 3,
        Ack = 4,
        Error = 5
    }

    public enum OnlineState
    {
        offline,
        goingOnline,
        online,
        goingOffline,
        downloadingFirmware,
        undefined
    }

    /// <summary>
    /// Since Message is a struct, copying it copies the data reference, not the referenced object.
    /// </summary>
    public struct Message
    {
        public object data;
    }
}
