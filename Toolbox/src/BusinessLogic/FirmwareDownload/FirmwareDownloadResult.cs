/*
 * Pairs the outcome of a firmware download with the device it concerns; the nested enum lists
 * success and each failure kind a caller can receive.
 */
namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload
{
    public class FirmwareDownloadResult
    {
        public enum FirmwareDownloadResultCode
        {
            Success,
            AlreadyDownloading,
            DeviceUnreachable,
            ModeNotChecked,
            EraseError,
            FlashError,
            InvalidDevice
        }

        public FirmwareDownloadResultCode ResultCode { get; set; }
        public Device Device { get; set; }
    }
}
