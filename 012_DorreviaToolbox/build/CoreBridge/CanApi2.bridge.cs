// Temporary build bridge (helper "core"): the CanApi2 message type EBoxDevice fills, until the CAN
// stand-in in stubs/ is referenced; Removes.Core.props then drops this file.
namespace CanApi2
{
    public struct TCANMsg
    {
        public uint ID;
        public byte Len;
        public byte[] Data;
    }
}
