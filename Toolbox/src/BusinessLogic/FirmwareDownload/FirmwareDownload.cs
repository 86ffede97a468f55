using Dorrevia.Toolbox.OutputWindow;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload
{
    /// <summary>
    /// Static entry point over a single instance; only one download runs at a time, guarded by
    /// firmwareDownloadLock and downloadProcessing.
    /// </summary>
    public class FirmwareDownload
    {
        #region Structures and Constants

        /// <summary>
        /// Required wait period for erase
        /// </summary>
        private const int ERASE_WAIT_TIME   = 12000;
        /// <summary>
        /// Required wait period for program buffer command to complete
        /// </summary>
        private const int PROG_BUF_TIME     = 4000;
        /// <summary>
        /// Required wait period for load buffer
        /// </summary>
        private const int LOAD_BUF_TIME     = 800;
        /// <summary>
        /// Required wait period for the switching into monitor mode
        /// </summary>
        private const int SWITCH_TO_MON_TIME = 500;
        /// <summary>
        /// Required wait period for the device startup process to finish
        /// </summary>
        private const int STARTUP_TIME      = 200;

        /// <summary>
        /// Target file name on the device for the firmware image.
        /// </summary>
        private const string FIRMWARE_PATH  = "ISD500.bin";
        /// <summary>
        /// Device-side path of the signature file; its file name is reused, with a device prefix,
        /// for the local copy.
        /// </summary>
        private const string DEVICE_SIGNATURE_PATH = "DSP/fs/DeviceSignature.xml";

        /// <summary>
        /// Specifies the file system path which as a default value is used for application's
        /// ConfigParam files backing up during firmware download process
        /// </summary>
        private static readonly string CONFIG_PARAM_BACKUP_LOCAL_PATH = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile),
                                                                                       "Dorrevia Drives\\VLT Servo Toolbox\\Config\\");

        /// <summary>
        /// The synchronized lock object which is used for synchronizing the firmware download process
        /// against multiple threads access.
        /// </summary>
        private static object firmwareDownloadLock = new object();

        /// <summary>
        /// A synchronized flag indicating whether the firmware download is currently being processed
        /// </summary>
        private static volatile bool downloadProcessing = false;

        #endregion

        #region Constructors

        /// <summary>
        /// initializes the static members of the <see cref="FirmwareDownload"/> class.
        /// </summary>
        static FirmwareDownload()
        {
            // Created before the directory step so CurrentState exists even if that step fails.
            CurrentState = new FirmwareDownloadState();

            try
            {
                // The trailing backslash makes GetDirectoryName return the Config folder itself;
                // without it the parent folder would be used.
                if (!Directory.Exists(Path.GetDirectoryName(CONFIG_PARAM_BACKUP_LOCAL_PATH)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(CONFIG_PARAM_BACKUP_LOCAL_PATH));
                }
            }
            catch
            {
                // Failure is only logged; later backups and signature reads into this folder then
                // fail on their own.
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel,
                                         string.Format("Could not create the user profile directory: {0}.",
                                                       Path.GetDirectoryName(CONFIG_PARAM_BACKUP_LOCAL_PATH)));
            }
        }

        object m_asyncMsgLock = new object();

        /// <summary>
        /// Prevents a default instance of the <see cref="FirmwareDownload"/> class from being created.
        /// </summary>
        private FirmwareDownload()
        {
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="FirmwareDownload"/> is reclaimed by garbage collection.
        /// </summary>
        ~FirmwareDownload()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the singleton class instance.
        /// </summary>
        private static FirmwareDownload Instance
        {
            // The nested class defers creating the instance until Instance is first read.
            get { return NestedSingleton.instance; }
        }

        /// <summary>
        /// Gets a flag indicating whether the firmware is currently being downloaded.
        /// </summary>
        public static bool DownloadProcessing
        {
            get
            {
                lock (firmwareDownloadLock)
                {
                    return downloadProcessing;
                }
            }
        }

        /// <summary>
        /// Gets the current firmware download state.
        /// </summary>
        public static FirmwareDownloadState CurrentState { get; private set; }

        /// <summary>
        /// A synchronized list of updated devices
        /// </summary>
        private static List<Device> m_updatedDevices = new List<Device>();

        /// <summary>
        /// Gets a list of updated devices.
        /// </summary>
        public static IEnumerable<Device> UpdatedDevices
        {
            get
            {
                lock (firmwareDownloadLock)
                {
                    foreach (Device device in m_updatedDevices)
                    {
                        // The lock is taken on the first MoveNext and held until the enumeration
                        // ends or is disposed, so slow work inside a caller's loop blocks
                        // DownloadFirmware and HasUpdatedDevice on other threads.
                        yield return device;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the device was updated during the firmware update process.
        /// </summary>
        /// <param name="device">the device</param>
        /// <returns><c>true</c> if the device was updated during the firmware update, otherwise <c>false</c></returns>
        public static bool HasUpdatedDevice(Device device)
        {
            lock (firmwareDownloadLock)
            {
                return m_updatedDevices.Contains(device);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initiates the firmware download process by downloading specified firmware <paramref name="image"/> into
        /// all the devices specified in set <paramref name="devices"/>.
        /// </summary>
        /// <param name="image">firmware image</param>
        /// <param name="devices">the target devices for firmware download</param>
        /// <returns>the firmware download result</returns>
        public static FirmwareDownloadResult DownloadFirmware(FirmwareImage image, params Device[] devices)
        {
            if (devices == null)
            {
                return new FirmwareDownloadResult()
                {
                    ResultCode = FirmwareDownloadResult.FirmwareDownloadResultCode.InvalidDevice,
                    Device = null
                };
            }

            lock (firmwareDownloadLock)
            {
                // The previous run's record is cleared before the busy check, so a call that is
                // then rejected as AlreadyDownloading also empties it.
                m_updatedDevices.Clear();

                // The busy check and the set below happen under one lock, so two callers cannot
                // both start a download.
                if (downloadProcessing)
                {
                    return new FirmwareDownloadResult()
                               {
                                   ResultCode = FirmwareDownloadResult.FirmwareDownloadResultCode.AlreadyDownloading,
                                   Device = CurrentState.Device
                               };
                }

                downloadProcessing = true;
            }

            // An image that is not a ZipImage arrives as null; reading its Filename then throws
            // inside the per-device try, and every entered device is reported as FlashError.
            FirmwareDownloadResult result = Instance.DownloadFirmwareProc(image as ZipImage, devices);

            lock (firmwareDownloadLock)
            {
                downloadProcessing = false;
            }

            return result;
        }

        /// <summary>
        /// Tries to release a device stuck in monitor mode by an abort followed by a reset; true
        /// only when the abort was acknowledged in time.
        /// </summary>
        public static bool ReleaseAnyFromMonitorMode()
        {
            return Instance.ReleaseAnyFromMonitor();
        }

        private bool ReleaseAnyFromMonitor()
        {
            // Cleared before the abort so WaitForStatus cannot succeed on a STAT_OK left over from
            // an earlier exchange.
            m_lastStatusCode = FirmwareStatusCode.UNKNOWN;
            BusManager.Instance.SendDownloadCmd(FirmwareCommandCode.CMD_ABORT, 0, 0);

            if (WaitForStatus(FirmwareStatusCode.STAT_OK, SWITCH_TO_MON_TIME))
            {
                // The reset is sent only after the abort was acknowledged within
                // SWITCH_TO_MON_TIME (500 ms); otherwise nothing more is sent and false is
                // returned.
                BusManager.Instance.SendDownloadCmd(FirmwareCommandCode.CMD_RESET, 0, 0);
                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel,
                                         "A device has been released from monitor mode");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the device signature and sets output to true when the control board revision
        /// allows DSL: family 5 from revision 6, family 8 from revision "E". Returns an empty
        /// string on success, otherwise an error message with output left false.
        /// </summary>
        public static string CheckForDSLSupport(Device device, out bool output)
        {
            output = false;
            string error = string.Empty;
            string prefix = ApplicationTypes.GetPreciseDeviceType(device) +
                            "_" + device.ID + "_";

            string fileName = Path.Combine(CONFIG_PARAM_BACKUP_LOCAL_PATH, prefix + System.IO.Path.GetFileName(DEVICE_SIGNATURE_PATH));
            if (FileService.Instance.Get(device, DEVICE_SIGNATURE_PATH, fileName))
            {
                XmlDocument document = new XmlDocument();
                try
                {
                    document.Load(fileName);
                    // The document is already in memory, so the local copy is removed before the
                    // revision is read.
                    File.Delete(fileName);
                    // A missing node makes SelectSingleNode return null, and the resulting
                    // exception is reported as the parse error.
                    string revision = document.SelectSingleNode("Device/ControlBoard/BoardItemRevision").InnerText;

                    // Check compatibility for ISD
                    if (ApplicationTypes.ProductFamily(device) == 5
                        && int.Parse(revision) >= 6)
                    {
                        output = true;
                    }

                    // Check compatibility for ESD (target revision E1 or greater)
                    if (ApplicationTypes.ProductFamily(device) == 8
                        && string.Compare(revision, "E", true, System.Globalization.CultureInfo.InvariantCulture) >= 0)
                    {
                        output = true;
                    }
                }
                catch
                {
                    error = "An error occurred while parsing device signature.";
                }
            }
            else
            {
                error = "An error occurred while reading device signature.\nDSL support can't be determined.";
            }

            return error;
        }

        /// <summary>
        /// Firmware Download procedure. Backs up the configuration of each device and
        /// transfers the firmware <paramref name="image"/> into it.
        /// </summary>
        /// <param name="image">the firmware image</param>
        /// <param name="devices">the target devices</param>
        /// <returns>the firmware download result</returns>
        private FirmwareDownloadResult DownloadFirmwareProc(ZipImage image, params Device[] devices)
        {
            string configParamGetFileName = "";
            FirmwareDownloadResult.FirmwareDownloadResultCode? failureCode = null;
            Device failedDevice = null;

            FirmwareDownloadResult result = new FirmwareDownloadResult()
                                                {
                                                    ResultCode =
                                                        FirmwareDownloadResult.FirmwareDownloadResultCode.Success
                                                };

            // ResultCode is rewritten for every device; the first failure is kept aside and
            // returned in place of the last device's outcome once the loop ends.
            foreach (Device device in devices)
            {
                if (!DeviceManager.Instance.TryEnterFirmwareDownloadState(device))
                {
                    result.ResultCode = FirmwareDownloadResult.FirmwareDownloadResultCode.DeviceUnreachable;
                    if (failureCode == null)
                    {
                        failureCode = result.ResultCode;
                        failedDevice = device;
                    }
                    // Exit is called with false even though the enter failed, matching the failure
                    // path in the finally block below.
                    DeviceManager.Instance.TryExitFirmwareDownloadState(device, false);
                    if (device == null)
                    {
                        StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel,
                                                 "Error: Invalid device or inconsistent state. {0}.",
                                                 "Firmware update failed.");
                    }
                    else
                    {
                        StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel,
                                                 "{0} {1}", device.ToString(),
                                                 "Firmware update failed.");
                        lock (m_progressSyncLock)
                        {
                            CurrentState.Change(device, "Firmware update failed.", 2, true);
                        }

                        if (result.Device == null)
                        {
                            result.Device = device;
                        }
                    }
                    continue;
                }

                result.Device = device;

                try
                {
                    // A null device that passed the enter check is turned into an exception so the
                    // catch reports InvalidDevice.
                    if (device == null)
                    {
                        throw new ArgumentNullException();
                    }

                    try
                    {
                        // Timestamped to the second, as
                        // "{type}_{ID}_ConfigParam-yyyyMMddHHmmss.dat", so each run keeps its own
                        // backup; two runs on one device within the same second share a name. The
                        // path below is plain concatenation and relies on the trailing backslash
                        // of CONFIG_PARAM_BACKUP_LOCAL_PATH.
                        configParamGetFileName = ApplicationTypes.GetPreciseDeviceType(device) +
                                                                          "_" + device.ID + "_" +
                                                                          "ConfigParam-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".dat";

                        // The result is not checked; a backup failing by return value or by
                        // exception never stops the update.
                        FileService.Instance.Get(device,
                                                 "DSP/fs/ConfigParam.dat",
                                                 CONFIG_PARAM_BACKUP_LOCAL_PATH + configParamGetFileName);
                    }
                    catch
                    {
                        // Do not fail firmware download if config param back up fails!
                    }

                    CurrentState.Change(device, "Initializing", 0, false);

                    System.Threading.Tasks.Task.Delay(1000).Wait();

                    Func<FileTransferProgressEventArgs, bool> onProgress = (e) =>
                    {
                        // Only successful Put events with an int[3] tag update progress; data[0]
                        // is the packet index, data[1] the packet count, data[2] is not read.
                        if (e.Operation == FileTransferOperation.Put && e.OperationSuccessful
                            && e.Tag is int[])
                        {
                            var data = e.Tag as int[];
                            if (data.Length == 3)
                            {
                                int packetIndex = data[0];
                                int numberOfPackets = data[1];

                                // Guards the division below against a zero packet count.
                                if (numberOfPackets > 0)
                                {
                                    var progress = (double)packetIndex / numberOfPackets;

                                    lock (m_progressSyncLock)
                                    {
                                        // Progress only moves forward; an event with a smaller
                                        // fraction than the current state is ignored.
                                        if (CurrentState.Progress <= progress)
                                        {
                                            // The last packet shows 99%, and 100% is left to the
                                            // completion message. Example: with 50 packets, index
                                            // 25 shows 50%, index 49 shows 99% instead of 98%.
                                            int displayProgress = (packetIndex == (numberOfPackets - 1))
                                                                  ? 99
                                                                  : (int)((float)packetIndex / numberOfPackets * 100);

                                            CurrentState.Change(
                                                device, string.Format("Updating - {0}%", displayProgress), progress, false);
                                        }
                                    }
                                }
                            }
                        }

                        return true;
                    };

                    if (FileService.Instance.Put(device, image.Filename, FIRMWARE_PATH, onProgress))
                    {
                        result.ResultCode = FirmwareDownloadResult.FirmwareDownloadResultCode.Success;
                    }
                    else
                    {
                        result.ResultCode = FirmwareDownloadResult.FirmwareDownloadResultCode.FlashError;
                    }
                }
                catch (Exception)
                {
                    if (device == null)
                    {
                        result.ResultCode = FirmwareDownloadResult.FirmwareDownloadResultCode.InvalidDevice;
                    }
                    else
                    {
                        result.ResultCode = FirmwareDownloadResult.FirmwareDownloadResultCode.FlashError;
                    }
                }
                finally
                {
                    // Runs for success, failure and exception alike; only a Success code records
                    // the device in m_updatedDevices and exits the download state with true.
                    if (result.ResultCode == FirmwareDownloadResult.FirmwareDownloadResultCode.Success)
                    {
                        DeviceManager.Instance.TryExitFirmwareDownloadState(device, true);
                        lock (firmwareDownloadLock)
                        {
                            m_updatedDevices.Add(device);
                        }
                        StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "{0} firmware update completed successfully", device.ToString());
                        lock (m_progressSyncLock)
                        {
                            CurrentState.Change(device, "Firmware update is complete.", 2, false);
                        }
                    }
                    else
                    {
                        if (failureCode == null)
                        {
                            failureCode = result.ResultCode;
                            failedDevice = device;
                        }
                        DeviceManager.Instance.TryExitFirmwareDownloadState(device, false);
                        if (device == null)
                        {
                            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel,
                                                     "Error: Invalid device or inconsistent state. {0}.",
                                                     "Firmware update failed.");
                        }
                        else
                        {
                            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel,
                                                     "{0} {1}", device.ToString(),
                                                     "Firmware update failed.");
                            lock (m_progressSyncLock)
                            {
                                CurrentState.Change(device, "Firmware update failed.", 2, true);
                            }

                            if (result.Device == null)
                            {
                                result.Device = device;
                            }
                        }
                    }
                }
            }

            if (failureCode != null)
            {
                result.ResultCode = failureCode.Value;
                result.Device = failedDevice;
            }

            return result;
        }

        private bool WaitForStatus(FirmwareStatusCode statusCode, int timeMs)
        {
            Stopwatch sw = new Stopwatch();

            try
            {
                sw.Start();

                // Returns true at once if the status already matches; otherwise polls about every
                // millisecond until it matches or more than timeMs has elapsed.
                while (m_lastStatusCode != statusCode)
                {
                    if (sw.ElapsedMilliseconds > timeMs)
                    {
                        return false;
                    }

                    Thread.Sleep(1);
                }

                return true;
            }
            finally
            {
                sw.Reset();
            }
        }

        #endregion

        #region NestedSingleton class

        /// <summary>
        /// This class provides a thread safe nested <see cref="FirmwareDownload"/> singleton instance
        /// </summary>
        private class NestedSingleton
        {
            /// <summary>
            /// Prevents a default instance of the <see cref="NestedSingleton"/> class from being created.
            /// </summary>
            private NestedSingleton()
            {
            }

            /// <summary>
            /// Specifies the singleton instance
            /// </summary>
            internal static readonly FirmwareDownload instance = new FirmwareDownload();
        }

        #endregion

        /// <summary>
        /// Section start addresses of the application.
        /// </summary>
        private static readonly uint[] secStartAddr = new uint[]
        {
            0x3db000, 0x3dd000, 0x3df000, 0x3e3000,
            0x3e7000, 0x3eb000, 0x3ef000, 0x3f3000,
            0x3f7000, 0x3f9000, 0x3fb000
        };

        #region Fields

        /// <summary>
        /// The last received status code
        /// </summary>
        private volatile FirmwareStatusCode m_lastStatusCode;

        #endregion

        /// <summary>
        /// Serializes CurrentState updates from the progress callback with the completion and
        /// failure updates of the download loop.
        /// </summary>
        private object m_progressSyncLock = new object();
    }
}
