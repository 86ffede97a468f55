using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.EPL
{
    /// <summary>
    /// TFTP helper class for Devices
    /// </summary>
    internal class TftpHelper : IDisposable
    {
        #region Static

        /// <summary>
        /// Singelton
        /// </summary>
        static volatile TftpHelper m_tftpBroadcast;

        #endregion Static

        #region Properties

        /// <summary>
        /// The underlying device.
        /// </summary>
        public Device Device
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the ip subnet.
        /// </summary>
        /// <value>The ip subnet.</value>
        public static string IpSubnet
        {
            get
            {
                // With X20 routing the first three octets of the NAT address form the prefix, e.g.
                // NAT 10.0.5.x gives "10.0.5.".
                if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                {
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < 3; i++)
                    {
                        builder.Append(BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressNAT[i].ToString());
                        builder.Append('.');
                    }
                    return builder.ToString();
                }
                return Properties.Settings.Default.EplIpSubnet;
            }
        }

        /// <summary>
        /// The local host
        /// </summary>
        public static string LocalHost
        {
            get
            {
                if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                {
                    return string.Empty;
                }
                return IpSubnet + "240";
            }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Creates a static TftpHelper.
        /// </summary>
        static TftpHelper()
        {
            // The broadcast helper has no Device, so only the commands that address a node number
            // or the broadcast address may be used on it.
            m_tftpBroadcast = new TftpHelper();
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="TftpHelper"/> class from being created.
        /// </summary>
        TftpHelper()
        {
        }

        /// <summary>
        /// Gets the tftp helper.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        public static TftpHelper GetTftpHelper(Device device)
        {
            // Each call creates a new helper bound to one device; the device's ID becomes the last
            // octet of the address.
            return new TftpHelper() { Device = device };
        }

        /// <summary>
        /// gets the tftp helper for the broadcast address
        /// </summary>
        public static TftpHelper TftpBroadcast
        {
            get
            {
                return m_tftpBroadcast;
            }
        }

        #endregion Constructor

        #region Service-Mode

        /// <summary>
        /// Sets a value indicating whether service mode is active.
        /// </summary>
        /// <param name="value">if set to <c>true</c> service-mode is active.</param>
        /// <returns>true if successful.</returns>
        public bool SetServiceMode(bool value)
        {
            byte[] macAddress = new byte[0];
            return this.SetServiceMode(value, 0xff, macAddress);
        }

        /// <summary>
        /// Sets a value indicating whether service mode is active.
        /// </summary>
        /// <param name="value">if set to <c>true</c> service-mode is active.</param>
        /// <param name="macAddress">The mac address to match.</param>
        /// <returns>
        /// true if successful.
        /// </returns>
        public bool SetServiceMode(bool value, byte[] macAddress)
        {
            return this.SetServiceMode(value, 0xff, macAddress);
        }

        /// <summary>
        /// Sets a value indicating whether service mode is active.
        /// </summary>
        /// <param name="value">if set to <c>true</c> service-mode is active.</param>
        /// <param name="macAddress">The mac address to match.</param>
        /// <param name="nodeId">The node id.</param>
        /// <returns>
        /// true if successful.
        /// </returns>
        public bool SetServiceMode(bool value, byte nodeId, byte[] macAddress)
        {
            // The command is sent as the remote file name of a TFTP write; the local temp file
            // only supplies the payload.
            string data = value ? "/EPL/ServiceMode ON" : "/EPL/ServiceMode OFF";

            // An empty MAC array means no MAC filter; a non-empty one is read as exactly six bytes
            // and appended as "AA:BB:CC:DD:EE:FF" after a space.
            if ((from b in macAddress select b).Count() > 0)
            {
                data += " " + macAddress[0].ToString("X2");
                data += ":" + macAddress[1].ToString("X2");
                data += ":" + macAddress[2].ToString("X2");
                data += ":" + macAddress[3].ToString("X2");
                data += ":" + macAddress[4].ToString("X2");
                data += ":" + macAddress[5].ToString("X2");
            }

            string tempFile = string.Empty;
            try
            {
                TftpClient client = new TftpClient(IpSubnet + nodeId.ToString(), LocalHost, 69);
                tempFile = FileService.Instance.NextTempFilepath;

                // Switching on passes a timeout of 0, switching off waits up to 5000 ms; the two
                // cases are kept apart because the transfer is handled differently by the client
                // for each.
                int timeout = value ? 0 : 5000;
                client.Put(data, tempFile, Modes.NetAscii, timeout, 0);
                return true;
            }
            catch (Exception)
            {
                // Any failure, including a missing device, is reported only as false; the
                // exception itself is dropped.
                return false;
            }
            finally
            {
                // The temp path is released on every path, including when the request throws
                // before or after it was taken.
                FileService.Instance.FreeTempFilepath(tempFile);
            }
        }

        /// <summary>
        /// Sets a value indicating whether service-mode for the central devices is active.
        /// </summary>
        /// <param name="value">if set to <c>true</c> service-mode is active.</param>
        /// <returns>
        /// true if successful.
        /// </returns>
        public bool SetServiceModeCentral(bool value)
        {
            byte[] macAddress = new byte[0];
            return this.SetServiceModeCentral(value, 0xff, macAddress);
        }

        /// <summary>
        /// Sets a value indicating whether service-mode for the central devices is active.
        /// </summary>
        /// <param name="value">if set to <c>true</c> service-mode is active.</param>
        /// <param name="macAddress">The mac address to match.</param>
        /// <returns>
        /// true if successful.
        /// </returns>
        public bool SetServiceModeCentral(bool value, byte[] macAddress)
        {
            return this.SetServiceModeCentral(value, 0xff, macAddress);
        }

        /// <summary>
        /// Sets a value indicating whether service-mode for the central devices is active.
        /// </summary>
        /// <param name="value">if set to <c>true</c> service-mode is active.</param>
        /// <param name="macAddress">The mac address to match.</param>
        /// <param name="nodeId">The node id.</param>
        /// <returns>
        /// true if successful.
        /// </returns>
        public bool SetServiceModeCentral(bool value, byte nodeId, byte[] macAddress)
        {
            // Same request as SetServiceMode but with the Central keyword, so only central devices
            // react.
            string data = value ? "/EPL/ServiceMode CentralON" : "/EPL/ServiceMode CentralOFF";

            if ((from b in macAddress select b).Count() > 0)
            {
                data += " " + macAddress[0].ToString("X2");
                data += ":" + macAddress[1].ToString("X2");
                data += ":" + macAddress[2].ToString("X2");
                data += ":" + macAddress[3].ToString("X2");
                data += ":" + macAddress[4].ToString("X2");
                data += ":" + macAddress[5].ToString("X2");
            }

            string tempFile = string.Empty;
            try
            {
                TftpClient client = new TftpClient(IpSubnet + nodeId.ToString(), LocalHost, 69);
                tempFile = FileService.Instance.NextTempFilepath;

                int timeout = value ? 0 : 5000;
                client.Put(data, tempFile, Modes.NetAscii, timeout, 0);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                FileService.Instance.FreeTempFilepath(tempFile);
            }
        }

        /// <summary>
        /// Sets a value indicating whether service-mode for the decentral devices is active.
        /// </summary>
        /// <param name="value">if set to <c>true</c> service-mode is active.</param>
        /// <returns>
        /// true if successful.
        /// </returns>
        public bool SetServiceModeDecentral(bool value)
        {
            byte[] macAddress = new byte[0];
            return this.SetServiceModeDecentral(value, 0xff, macAddress);
        }

        /// <summary>
        /// Sets a value indicating whether service-mode for the decentral devices is active.
        /// </summary>
        /// <param name="value">if set to <c>true</c> service-mode is active.</param>
        /// <param name="macAddress">The mac address to match.</param>
        /// <returns>
        /// true if successful.
        /// </returns>
        public bool SetServiceModeDecentral(bool value, byte[] macAddress)
        {
            return this.SetServiceModeDecentral(value, 0xff, macAddress);
        }

        /// <summary>
        /// Sets a value indicating whether service-mode for the decentral devices is active.
        /// </summary>
        /// <param name="value">if set to <c>true</c> service-mode is active.</param>
        /// <param name="macAddress">The mac address to match.</param>
        /// <param name="nodeId">The node id.</param>
        /// <returns>
        /// true if successful.
        /// </returns>
        public bool SetServiceModeDecentral(bool value, byte nodeId, byte[] macAddress)
        {
            // Same request as SetServiceMode but with the Decentral keyword, so only decentral
            // devices react.
            string data = value ? "/EPL/ServiceMode DecentralON" : "/EPL/ServiceMode DecentralOFF";

            if ((from b in macAddress select b).Count() > 0)
            {
                data += " " + macAddress[0].ToString("X2");
                data += ":" + macAddress[1].ToString("X2");
                data += ":" + macAddress[2].ToString("X2");
                data += ":" + macAddress[3].ToString("X2");
                data += ":" + macAddress[4].ToString("X2");
                data += ":" + macAddress[5].ToString("X2");
            }

            string tempFile = string.Empty;
            try
            {
                TftpClient client = new TftpClient(IpSubnet + nodeId.ToString(), LocalHost, 69);
                tempFile = FileService.Instance.NextTempFilepath;

                int timeout = value ? 0 : 5000;
                client.Put(data, tempFile, Modes.NetAscii, timeout, 0);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                FileService.Instance.FreeTempFilepath(tempFile);
            }
        }

        #endregion Service-Mode

        #region Device Info

        /// <summary>
        /// Gets the device info.
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        /// <returns></returns>
        public bool GetDeviceInfo(out DeviceInfo deviceInfo)
        {
            return this.GetDeviceInfo(0xff, out deviceInfo);
        }

        /// <summary>
        /// Gets the device info.
        /// </summary>
        /// <param name="modeId">The mode id.</param>
        /// <param name="deviceInfo">The device info.</param>
        /// <returns></returns>
        public bool GetDeviceInfo(byte modeId, out DeviceInfo deviceInfo)
        {
            // The parameter is used as the node number; 0xff queries the broadcast address.
            string tempFile = string.Empty;
            try
            {
                TftpClient client = new TftpClient(IpSubnet + modeId.ToString(), LocalHost, 69);
                tempFile = FileService.Instance.NextTempFilepath;

                string data = "/EPL/GetInfo";

                client.Get(data, tempFile, Modes.NetAscii);

                // The reply is a fixed 156-byte record: type 0, name 4..43, hardware version
                // 44..75, software version 76..107, five 32-bit values 108..127, host name
                // 128..147, MAC 148..153, with two bytes after it not read.
                byte[] devInfoRaw = new byte[156];
                using (FileStream fileStream = new FileStream(tempFile, FileMode.Open))
                {
                    using (BinaryReader binReader = new BinaryReader(fileStream))
                    {
                        binReader.Read(devInfoRaw, 0, 156);
                    }
                }

                // BitConverter uses the byte order of the host, which is little-endian on the
                // Windows platforms this runs on.
                deviceInfo.deviceType = BitConverter.ToUInt32(devInfoRaw, 0);
                deviceInfo.manufactDevName = new byte[40];
                Array.Copy(devInfoRaw, 4, deviceInfo.manufactDevName, 0, 40);
                deviceInfo.manufactHwVers = new byte[32];
                Array.Copy(devInfoRaw, 44, deviceInfo.manufactHwVers, 0, 32);
                deviceInfo.manufactSwVers = new byte[32];
                Array.Copy(devInfoRaw, 76, deviceInfo.manufactSwVers, 0, 32);
                deviceInfo.vendorId = BitConverter.ToUInt32(devInfoRaw, 108);
                deviceInfo.productCode = BitConverter.ToUInt32(devInfoRaw, 112);
                deviceInfo.revisionNr = BitConverter.ToUInt32(devInfoRaw, 116);
                deviceInfo.serialNr = BitConverter.ToUInt32(devInfoRaw, 120);
                deviceInfo.nodeId = BitConverter.ToUInt32(devInfoRaw, 124);
                deviceInfo.hostName = new byte[20];
                Array.Copy(devInfoRaw, 128, deviceInfo.hostName, 0, 20);
                deviceInfo.macAddress = new byte[6];
                Array.Copy(devInfoRaw, 148, deviceInfo.macAddress, 0, 6);

                return true;
            }
            catch (Exception)
            {
                // On failure every field of the out struct is still set, so callers never see
                // uninitialised arrays.
                deviceInfo.productCode = 0;
                deviceInfo.deviceType = 0;
                deviceInfo.manufactDevName = new byte[40];
                deviceInfo.manufactHwVers = new byte[32];
                deviceInfo.manufactSwVers = new byte[32];
                deviceInfo.revisionNr = 0;
                deviceInfo.vendorId = 0;
                deviceInfo.serialNr = 0;
                deviceInfo.nodeId = 0;
                deviceInfo.hostName = new byte[20];
                deviceInfo.macAddress = new byte[8];
                return false;
            }
            finally
            {
                FileService.Instance.FreeTempFilepath(tempFile);
            }
        }

        #endregion Device Info

        #region Node-Id assignment

        /// <summary>
        /// Assign the specified node id.
        /// </summary>
        /// <param name="newId">The new id.</param>
        /// <returns>true if successful.</returns>
        public bool AssignId(Byte newId)
        {
            bool socketErrorTimeout;
            return this.AssignId(newId, out socketErrorTimeout);
        }

        /// <summary>
        /// Assign the specified node id.
        /// </summary>
        /// <param name="newId">The new id.</param>
        /// <param name="SocketErrorTimeout">True if this was no response from the device.</param>
        /// <returns>
        /// true if successful.
        /// </returns>
        public bool AssignId(Byte newId, out bool SocketErrorTimeout)
        {
            SocketErrorTimeout = false;
            // Only node numbers 1 to 239 are accepted; 0 and 240 and above return false without
            // sending anything.
            if ((newId < 1) || (newId > 239))
            {
                return false;
            }

            bool deviceFound = false;

            string nodeIdAssignment = "/EPL/NodeIdSet " + newId.ToString();
            string tempFile = string.Empty;
            try
            {
                // Node assignment always goes to the broadcast address, so only the one unassigned
                // device expected on the bus should answer.
                TftpClient client = new TftpClient(IpSubnet + "255", LocalHost, 69);
                tempFile = FileService.Instance.NextTempFilepath;
                // Waits 1500 ms; SocketErrorTimeout is set by the client when no device answered
                // at all.
                client.Put(nodeIdAssignment, tempFile, Modes.NetAscii, 1500, 1, out SocketErrorTimeout);
            }
            catch (FileTransferException fte)
            {
                // Success is signalled only by a TFTP error reply with code 0; a transfer that
                // completes normally returns false.
                if (fte.ErrorCode == 0)
                {
                    deviceFound = true;
                }
            }
            finally
            {
                FileService.Instance.FreeTempFilepath(tempFile);
            }
            return deviceFound;
        }

        #endregion Node-Id assignment

        #region TFTP-Client

        /// <summary>
        /// Puts the specified local file.
        /// </summary>
        /// <param name="localFile">The local file.</param>
        /// <param name="remoteFile">The remote file.</param>
        /// <param name="progressFunc">The progress func.</param>
        /// <returns>True on success.</returns>
        public bool Put(string localFile, string remoteFile, Func<FileTransferProgressEventArgs, bool> progressFunc)
        {
            // Device must be set, so this only works on instances from GetTftpHelper, not on
            // TftpBroadcast.
            TftpClient client = new TftpClient(IpSubnet + this.Device.ID.ToString(), LocalHost);
            TftpClient.TftpProgressEventHandler progressEventHandler = (object o, FileTransferProgressEventArgs e) =>
            {
                // The callback runs on a pool thread so a slow handler cannot stall the transfer;
                // its return value is ignored and its exceptions are swallowed.
                ThreadPool.QueueUserWorkItem((_ =>
                    {
                        try
                        {
                            progressFunc(e);
                        }
                        catch
                        {
                        }
                    }));
            };

            try
            {
                client.Progress += progressEventHandler;
                return client.Put(remoteFile, localFile);
            }
            catch
            {
                return false;
            }
            finally
            {
                // The handler is removed even on failure so the client keeps no reference to the
                // callback.
                client.Progress -= progressEventHandler;
            }
        }

        /// <summary>
        /// Puts the file, without progress signaling.
        /// </summary>
        /// <param name="localFile">The local file.</param>
        /// <param name="remoteFile">The remote file.</param>
        /// <returns>True of success.</returns>
        public bool Put(string localFile, string remoteFile)
        {
            // A callback that does nothing keeps one code path for transfers with and without
            // progress.
            Func<FileTransferProgressEventArgs, bool> alwaysTrue = new Func<FileTransferProgressEventArgs, bool>(e => { return true; });
            return this.Put(localFile, remoteFile, alwaysTrue);
        }

        /// <summary>
        /// Gets the remote file.
        /// </summary>
        /// <param name="remoteFile">The remote file.</param>
        /// <param name="localFile">The local file.</param>
        /// <returns>True of success.</returns>
        public bool Get(string remoteFile, out string localFile)
        {
            return this.Get(remoteFile, out localFile, new Func<FileTransferProgressEventArgs, bool>(e => { return true; }));
        }

        /// <summary>
        /// Gets the remote file.
        /// </summary>
        /// <param name="remoteFile">The remote file.</param>
        /// <param name="localFile">The local file.</param>
        /// <param name="progressFunc">The progress func.</param>
        /// <returns>True of success.</returns>
        public bool Get(string remoteFile, out string localFile, Func<FileTransferProgressEventArgs, bool> progressFunc)
        {
            // The caller owns this temp path and must free it; this overload does not release it.
            localFile = FileService.Instance.NextTempFilepath;
            return this.Get(remoteFile, localFile, progressFunc);
        }

        /// <summary>
        /// Gets the remote file.
        /// </summary>
        /// <param name="remoteFile">The remote file.</param>
        /// <param name="localFile">The local file.</param>
        /// <param name="progressFunc">The progress func.</param>
        /// <returns>True of success.</returns>
        public bool Get(string remoteFile, string localFile, Func<FileTransferProgressEventArgs, bool> progressFunc)
        {
            TftpClient client = new TftpClient(IpSubnet + this.Device.ID.ToString(), LocalHost);
            TftpClient.TftpProgressEventHandler progressEventHandler = (object o, FileTransferProgressEventArgs e) =>
                {
                    // Progress is reported on a pool thread, so the callback may run after this
                    // method has already returned.
                    ThreadPool.QueueUserWorkItem((_ =>
                        {
                            try
                            {
                                progressFunc(e);
                            }
                            catch
                            {
                            }
                        }));
                };

            try
            {
                client.Progress += progressEventHandler;
                client.Get(remoteFile, localFile);
                return true;
            }
            catch (Exception e)
            {
                // Unlike Put, a failed download is logged before returning false.
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.Verbose, "Error running TFTP GET: {0}", e.Message);
                return false;
            }
            finally
            {
                client.Progress -= progressEventHandler;
            }
        }

        /// <summary>
        /// Gets the specified remote file.
        /// </summary>
        /// <param name="remoteFile">The remote file.</param>
        /// <param name="progressFunc">The progress func.</param>
        /// <param name="data">The data.</param>
        /// <returns>True of success.</returns>
        public bool Get(string remoteFile, Func<FileTransferProgressEventArgs, bool> progressFunc, out byte[] data)
        {
            string localFile = string.Empty;
            try
            {
                localFile = FileService.Instance.NextTempFilepath;
                if (this.Get(remoteFile, localFile, progressFunc))
                {
                    // The file is read fully into memory; its length is cast to int, so files must
                    // stay below 2 GB.
                    using (BinaryReader b = new BinaryReader(new FileStream(localFile, FileMode.Open, FileAccess.Read)))
                    {
                        data = b.ReadBytes((int)b.BaseStream.Length);
                    }

                    return true;
                }

                // On any failure data is an empty array, never null.
                data = new byte[0];
                return false;
            }
            catch
            {
                data = new byte[0];
                return false;
            }
            finally
            {
                // The temp file is freed here, so only the bytes in data survive the call.
                FileService.Instance.FreeTempFilepath(localFile);
            }
        }

        /// <summary>
        /// Gets the specified remote file.
        /// </summary>
        /// <param name="remoteFile">The remote file.</param>
        /// <param name="data">The data.</param>
        /// <returns>True of success</returns>

        public bool Get(string remoteFile, out byte[] data)
        {
            return this.Get(remoteFile, new Func<FileTransferProgressEventArgs, bool>(e => { return true; }), out data);
        }

        /// <summary>
        /// Dispose the underlyinig instance.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion TFTP-Client
    }
}
