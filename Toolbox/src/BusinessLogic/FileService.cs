/*
 * Moves files between the tool and a device over the bus that BusManager reports as current: TFTP
 * through TftpHelper on EPL and ProfiNet, and File over EtherCAT operations on EtherCAT. The
 * public Put and Get overloads pass to internal Get variants that take an online flag. On
 * EtherCAT, the path and temp-file variants build on the byte-array variant, which either hands
 * the FoE operation to the device and polls it, or runs it directly on the bus. The one shared
 * instance also tracks the temp files it hands out, under a lock, so callers can free or delete
 * them later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;

using Dorrevia.Toolbox.BusinessLogic.EPL;
using Dorrevia.Toolbox.BusinessLogic.EC;

using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Singleton
    /// </summary>
    public class FileService : MarshalByRefObject
    {
        #region Private Methods

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the single shared instance, which the runtime creates once, when the nested
        /// class is first used.
        /// </summary>
        public static FileService Instance
        {
            get
            {
                return NestedSingleton.instance;
            }
        }

        /// <summary>
        /// Each read creates a new empty file on disk through Path.GetTempFileName and records its
        /// path, so two reads give two different files. The lock serialises changes to m_tempFiles
        /// with FreeTempFilepath.
        /// </summary>
        internal string NextTempFilepath
        {
            get
            {
                lock (m_syncLock)
                {
                    string tempFile = Path.GetTempFileName();
                    m_tempFiles.Add(tempFile);
                    return tempFile;
                }
            }
        }

        /// <summary>
        /// Only stops tracking the path; the file stays on disk and DeleteTempFiles no longer
        /// covers it. A path that was never tracked, including an empty string, is ignored.
        /// </summary>
        internal void FreeTempFilepath(string tempFilePath)
        {
            lock (m_syncLock)
            {
                if (m_tempFiles.Contains(tempFilePath))
                {
                    m_tempFiles.Remove(tempFilePath);
                }
            }
        }

        /// <summary>
        /// Attempts to delete each tracked file and swallows errors per file, so one missing or
        /// locked file does not stop the rest. The list itself is left as it is, so a later call
        /// tries the same paths again.
        /// </summary>
        internal void DeleteTempFiles()
        {
            foreach (string tempFilePath in m_tempFiles)
            {
                try
                {
                    File.Delete(tempFilePath);
                }
                catch (Exception)
                {
                    //Likely the temp file does not exist anymore. So we can fail silently
                }
            }
        }

        /// <summary>
        /// Test if a device actually wants file transfers which are implemented by FTP or FOE
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>        
        public bool SupportsFileTransfer(Device device)
        {
            // A null device reports no file transfer instead of throwing.
            if(device == null)
                return false;

            // The bus is taken from the device itself here, whereas Put and Get choose the
            // protocol from BusManager's current bus type.
            switch(device.DeviceType)
            {
                case enumDeviceType.Unknown:
                    //File transfer is not defined in device protocol on unknown devices, so effort is made to make an 
                    //ordinary file service.
                    return (device is Dorrevia.Toolbox.BusinessLogic.DeviceImplementation.GenericDevice) 
                                && ((device.Bus.BusType == enumBusType.EplBus) || (device.Bus.BusType == enumBusType.EtherCATBus) || device.Bus.BusType == enumBusType.ProfiNetBus);
                // For these device types support depends only on the device's bus: EPL, EtherCAT
                // or ProfiNet gives true, any other bus false.
                case enumDeviceType.Drive:
                case enumDeviceType.Sab:
                case enumDeviceType.Psm:
                case enumDeviceType.Dam:
                case enumDeviceType.Acm:
                    return ((device.Bus.BusType == enumBusType.EplBus) || (device.Bus.BusType == enumBusType.EtherCATBus) || device.Bus.BusType == enumBusType.ProfiNetBus);
                // Any other device type never supports file transfer.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Upload an asset to a guest device from a local file
        /// </summary>
        /// <param name="device">the device handle</param>
        /// <param name="localFile">name of local file</param>
        /// <param name="remoteFile">name of remote file</param>
        /// <returns>status</returns>
        public bool Put(Device device, string localFile, string remoteFile)
        {
            // EPL and ProfiNet go straight to TFTP with no progress reporting. EtherCAT reuses the
            // progress overload with a callback that always returns true, so the FoE logic lives
            // in one place. Any other bus returns false.
            enumBusType currentBusType = BusManager.Instance.CurrentBusType;

            switch (currentBusType)
            {
                case enumBusType.EplBus:
                case enumBusType.ProfiNetBus:
                    TftpHelper tftpHelper = TftpHelper.GetTftpHelper(device);
                    // Without a TFTP helper for the device no transfer is possible, so the call
                    // fails rather than throws.
                    if (tftpHelper == null)
                    {
                        return false;
                    }
                    return tftpHelper.Put(localFile, remoteFile);
                case enumBusType.EtherCATBus:
                    return this.Put(device, localFile, remoteFile, i => { return true; });
            }

            return false;
        }

        /// <summary>
        /// Upload an asset to a guest device from a local file
        /// </summary>
        /// <param name="device">the device handle</param>
        /// <param name="localFile">name of local file</param>
        /// <param name="remoteFile">name of remote file</param>
        /// <param name="progressFunc">callback function that is called during the download operation</param>
        /// <returns>status</returns>
        public bool Put(Device device, string localFile, string remoteFile, Func<FileTransferProgressEventArgs, bool> progressFunc)
        {
            // The protocol follows BusManager's current bus, not the device's own bus; an
            // unrecognised bus falls through to false.
            enumBusType currentBusType = BusManager.Instance.CurrentBusType;

            switch (currentBusType)
            {
                case enumBusType.EplBus:
                    // This refusal applies only on an EPL bus with cyclic communication on, and it
                    // matches the remote name exactly, case included.
                    if (BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                    {
                        if (remoteFile.Equals("ISD500.bin"))
                        {
                            return false; // DECA2.1 does not yet support FW file download via TFTP during cyclic communication
                        }
                    }
                    TftpHelper eplTftpHelper = TftpHelper.GetTftpHelper(device);
                    if (eplTftpHelper == null)
                    {
                        return false;
                    }
                    return eplTftpHelper.Put(localFile, remoteFile, progressFunc);
                case enumBusType.EtherCATBus:
                    // A missing local file fails before anything is sent to the device.
                    if (!File.Exists(localFile))
                    {
                        return false;
                    }
                    bool retval;
                    byte[] data = null;

                    try
                    {
                        // The whole file is read into memory because the FoE put operation takes
                        // its payload as one byte array.
                        using (FileStream fs = new FileStream(localFile, FileMode.Open, FileAccess.Read))
                        {
                            using (BinaryReader br = new BinaryReader(fs))
                            {
                                data = br.ReadBytes((int)fs.Length);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Unable to read the file {0}.", localFile);
                        StandardOutput.WriteLine(OutputWindow.OutputType.Warning, LoggingLevel.LowLevel, "Error message while reading: {0}.", ex.Message);
                        retval = false;
                        // break leaves the switch, so a read failure ends at the final return
                        // false, and the callback is never called.
                        break;
                    }

                    // Progress is counted in 580-byte packets: a 1500-byte file gives
                    // numFullPackets 2, plus a partial third packet.
                    int numFullPackets = data.Length / 580;
                    uint curPacketIdx = 0;
                    int curPacketBytes = 0;

                    // The operation is handed to the device without waiting (false), so the loop
                    // below polls it.
                    EcFoePutOperation opPut = new EcFoePutOperation(device.ID, remoteFile, data);
                    device.PerformOperation(opPut, false);

                    // Polls every 5 ms until the operation finishes. While the device is neither
                    // online nor downloading firmware, Cancel is requested again on every pass
                    // until the operation reports finished.
                    while(!opPut.OperationFinished)
                    {
                        if (device.State != OnlineState.online && device.State != OnlineState.downloadingFirmware)
                            opPut.Cancel();

                        // A callback is made only when Progress has advanced; a jump of several
                        // packets produces one callback. The loop does not act on the callback's
                        // return value.
                        if (opPut.Progress > curPacketIdx)
                        {
                            // The byte count uses the index from before the update. Progress going
                            // from 0 to 1 gives Tag {1, numFullPackets, 0}, and from 1 to 2 gives
                            // {2, numFullPackets, 580}.
                            curPacketBytes = (((int)curPacketIdx) * 580);
                            curPacketIdx = opPut.Progress;
                            progressFunc(new FileTransferProgressEventArgs()
                            {
                                Opcode = Opcodes.Data,
                                Operation = FileTransferOperation.Put,
                                OperationComplete = false,
                                OperationSuccessful = true,
                                Tag = new int[] { (int)curPacketIdx, numFullPackets, curPacketBytes }
                            });
                        }
                        System.Threading.Thread.Sleep(5);
                    }

                    //Send completion message to the callback function
                    progressFunc(new FileTransferProgressEventArgs()
                        {
                            Opcode = Opcodes.Write,
                            Operation = FileTransferOperation.Put,
                            OperationComplete = true,
                            OperationSuccessful = opPut.OperationSuccessful,
                            Tag = null
                        });

                    // A completion callback with no Tag always comes just before this return, and
                    // its OperationSuccessful equals the value returned here.
                    return opPut.OperationSuccessful;
                case enumBusType.ProfiNetBus:
                    TftpHelper profiNetTftpHelper = TftpHelper.GetTftpHelper(device);
                    if (profiNetTftpHelper == null)
                    {
                        return false;
                    }
                    return profiNetTftpHelper.Put(localFile, remoteFile, progressFunc);
            }

            return false;
        }

        /// <summary>
        /// Download an asset from a guest device to a local file
        /// </summary>
        /// <param name="device">the device handle</param>
        /// <param name="remoteFile">name of remote file</param>
        /// <param name="localFile">name of local file</param>
        /// <returns>status</returns>
        public bool Get(Device device, string remoteFile, string localFile)
        {
            // Path-based download that assumes the device is online; the internal overload lets
            // callers choose the offline FoE route.
            return this.Get(device, true, remoteFile, localFile);
        }
        /// <summary>
        /// On EPL and ProfiNet, TFTP writes straight to localFile and the online flag plays no
        /// part. On EtherCAT the data is fetched into memory first through the byte-array overload,
        /// then written with FileMode.Create, which replaces any existing file.
        /// </summary>
        internal bool Get(Device device, bool online, string remoteFile, string localFile)
        {
            enumBusType currentBusType = BusManager.Instance.CurrentBusType;

            switch (currentBusType)
            {
                case enumBusType.EplBus:
                case enumBusType.ProfiNetBus:
                    TftpHelper tftpHelper = TftpHelper.GetTftpHelper(device);
                    if (tftpHelper == null)
                    {
                        return false;
                    }
                    // This overload has no progress callback of its own, so a constant true
                    // callback is supplied.
                    return tftpHelper.Get(remoteFile, localFile, e => { return true; });
                case enumBusType.EtherCATBus:
                    byte[] data;
                    if (this.Get(device, online, remoteFile, out data))
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(localFile, FileMode.Create, FileAccess.Write))
                            {
                                using (BinaryWriter bw = new BinaryWriter(fs))
                                {
                                    bw.Write(data);
                                }
                            }
                            return true;
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Access-denied errors get their own message; any other write error is
                            // logged along with its exception text at verbose level.
                            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Access to the file path {0} was denied.", localFile);
                            return false;
                        }
                        catch (Exception ex)
                        {
                            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Error writing the downloaded data to {0}.", localFile);
                            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.Verbose, "FileService GET error: {0}.", ex.Message);
                            return false;
                        }
                    }
                    else
                    {
                        StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Error downloading remote resource");
                        return false;
                    }
            }

            localFile = string.Empty;
            return false;
        }

        /// <summary>
        /// Download an asset from a guest device to a temporary file
        /// </summary>
        /// <param name="device">the device handle</param>
        /// <param name="remoteFile">name of remote file</param>
        /// <param name="localFile">name of local file</param>
        /// <returns>status</returns>
        public bool Get(Device device, string remoteFile, out string localFile)
        {
            // Downloads into a local file that the service chooses; on failure localFile is an
            // empty string.
            return this.Get(device, true, remoteFile, out localFile);
        }
        /// <summary>
        /// On EtherCAT the path comes from NextTempFilepath, so it is tracked, and the caller
        /// should release it with FreeTempFilepath or leave it to DeleteTempFiles. On EPL and
        /// ProfiNet, TftpHelper chooses the local path.
        /// </summary>
        internal bool Get(Device device, bool online, string remoteFile, out string localFile)
        {
            enumBusType currentBusType = BusManager.Instance.CurrentBusType;

            switch (currentBusType)
            {
                case enumBusType.EplBus:
                case enumBusType.ProfiNetBus:
                    TftpHelper tftpHelper = TftpHelper.GetTftpHelper(device);
                    if (tftpHelper == null)
                    {
                        localFile = string.Empty;
                        return false;
                    }
                    return tftpHelper.Get(remoteFile, out localFile);
                case enumBusType.EtherCATBus:
                    // The temp file exists on disk as soon as this path is taken, and it stays
                    // tracked even if the download fails.
                    string tmpFile = this.NextTempFilepath;
                    if (Get(device, online, remoteFile, tmpFile))
                    {
                        localFile = tmpFile;
                        return true;
                    }
                    else
                    {
                        localFile = string.Empty;
                        return false;
                    }
            }

            localFile = string.Empty;
            return false;
        }

        /// <summary>
        /// Download an asset from a guest device to a byte array
        /// </summary>
        /// <param name="device">the device handle</param>
        /// <param name="remoteFile">name of remote file</param>
        /// <param name="data">the downloaded data, or an empty byte array if download failed</param>
        /// <returns>status</returns>
        public bool Get(Device device, string remoteFile, out byte[] data)
        {
            // Downloads into memory, assuming the device is online.
            return this.Get(device, true, remoteFile, out data);            
        }
        /// <summary>
        /// All EtherCAT downloads end up here. A bus that is neither EPL, ProfiNet nor EtherCAT is
        /// logged at low level and yields an empty array.
        /// </summary>
        internal bool Get(Device device, bool online, string remoteFile, out byte[] data)
        {
            enumBusType currentBusType = BusManager.Instance.CurrentBusType;
            switch (currentBusType)
            {
                case enumBusType.EplBus:
                case enumBusType.ProfiNetBus:
                    TftpHelper tftpHelper = TftpHelper.GetTftpHelper(device);
                    if (tftpHelper == null)
                    {
                        data = new byte[0];
                        return false;
                    }
                    return tftpHelper.Get(remoteFile, out data);
                case enumBusType.EtherCATBus:
                    {
                        // Online hands the FoE read to the device through PerformOperation and
                        // waits for it. Offline performs it directly on the device's bus object,
                        // without PerformOperation.
                        if (online)
                            return FoeOnlineGet(device, remoteFile, out data);
                        else
                            return FoeOfflineGet(device, remoteFile, out data);
                    }
            }

            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.LowLevel, "The bus type {0} is not supported by the file service.", BusManager.Instance.CurrentBusType);

            data = new byte[0];
            return false;
        }

        /// <summary>
        /// Runs the FoE read synchronously on the bus. On failure data is null, not the empty array
        /// that the TFTP and unknown-bus branches return.
        /// </summary>
        private bool FoeOfflineGet(Device device, string remoteFile, out byte[] data)
        {
            EcFoeGetOperation opFoeGet = new EcFoeGetOperation(device.ID, remoteFile);
            opFoeGet.Perform(device.Bus as DeviceBus);

            if (opFoeGet.OperationSuccessful)
            {
                data = opFoeGet.Data;
                return true;
            }

            data = null;
            return false;
        }

        /// <summary>
        /// Hands the read to the device without waiting, then polls every 5 ms, so the call blocks
        /// until the operation reports finished. On failure data is null.
        /// </summary>
        private bool FoeOnlineGet(Device device, string remoteFile, out byte[] data)
        {
            EcFoeGetOperation opFoeGet = new EcFoeGetOperation(device.ID, remoteFile);
            device.PerformOperation(opFoeGet, false);

            while (!opFoeGet.OperationFinished)
            {
                System.Threading.Thread.Sleep(5);
            }
            if (opFoeGet.OperationSuccessful)
            {
                data = opFoeGet.Data;
                return true;
            }

            data = null;
            return false;
        }
        #region File Service Functions

        /// <summary>
        /// Download and return the device object dictionary as an xml serialized string.
        /// </summary>
        /// <param name="device">The device from which to get the object dictionary</param>
        /// <param name="objectDictionary">The device object dictionary</param>
        /// <returns></returns>
        public bool DownloadObjectDictionary(Device device, out XElement objectDictionary)
        {
            // Starts empty so that the finally block has a path to free even if taking a temp path
            // throws; freeing an untracked path does nothing.
            string odFileName = string.Empty;
            try
            {
                // Downloads the device's object dictionary file into a tracked temp file, passes
                // that file's path to Device.DcdTbc and parses the returned string as XML.
                odFileName = FileService.Instance.NextTempFilepath;
                string remoteFilePath = "DSP/fs/object_dictionary.dat";
                if (this.Get(device, remoteFilePath, odFileName))
                {
                    XElement obj = XElement.Parse(Device.DcdTbc(odFileName));
                    if (obj != null)
                    {
                        objectDictionary = obj;

                        return true;
                    }
                    else
                    {
                        objectDictionary = null;

                        return false;
                    }
                }

                objectDictionary = null;
                return false;
            }
            catch (Exception)
            {
                // Any failure, including an XML parse error, is reported as false with a null
                // dictionary rather than thrown.
                objectDictionary = null;
                return false;
            }
            finally
            {
                // The temp path is dropped from tracking on every exit, but the file itself is not
                // deleted.
                FileService.Instance.FreeTempFilepath(odFileName);
            }
        }
        #endregion
        /// <summary>
        /// FOR USER ONLY - NOT TO BE USED IN CODE
        /// </summary>
        /// <returns>the protocol by which the file transfer operations are done</returns>
        public string CurrentProtocol(Device device)
        {
            // The name follows BusManager's current bus type, not the device passed in.
            switch (BusManager.Instance.CurrentBusType)
            {
                case enumBusType.EplBus:
                case enumBusType.ProfiNetBus:
                    return "Trivial File Transfer Protocol (TFTP)";
                case enumBusType.EtherCATBus:
                    return "File Over EtherCAT (FoE)";
            }
            return "NONE";
        }

        #endregion

        #region Private Members
        /// <summary>
        /// Guards m_tempFiles in NextTempFilepath and FreeTempFilepath.
        /// </summary>
        private object m_syncLock = new object();
        /// <summary>
        /// Paths handed out by NextTempFilepath and not yet freed; each entry comes from its own
        /// GetTempFileName call.
        /// </summary>
        private List<string> m_tempFiles = new List<string>();

        /// <summary>
        /// Holder whose static field the runtime initialises on first use, which gives the lazily
        /// created single instance.
        /// </summary>
        private class NestedSingleton
        {
            private NestedSingleton() { }
            internal static readonly FileService instance = new FileService();
        }
        #endregion
    }
}
