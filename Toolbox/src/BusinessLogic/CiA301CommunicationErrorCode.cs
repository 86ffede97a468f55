namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Result codes of a CiA 301 (CANopen) transfer: 0 is success, anything else an SDO abort code or a
    /// bus state (4 bus light, 8 bus heavy, 16 bus off).
    /// </summary>
    internal static class CiA301CommunicationErrorCode
    {
        public const uint Success = 0;
    }
}
