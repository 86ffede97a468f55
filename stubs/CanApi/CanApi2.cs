// Stand-in for PEAK's CanApi2 (the CAN driver API): the CAN frame type the Toolbox builds and sends.
// Only the members the Toolbox uses, written from its callers.
namespace CanApi2
{
    /// <summary>
    /// One CAN frame: identifier, data length and up to 8 data bytes.
    /// </summary>
    public struct TCANMsg
    {
        public uint ID { get; set; }
        public byte Len { get; set; }
        public byte[] Data { get; set; }
    }
}
