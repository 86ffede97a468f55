/*
 * Wraps the shared EplApiStack singleton in calls that log, swallow stack exceptions and turn
 * result codes into booleans or null, and exposes address and SDO timeout values backed by the
 * application settings. Local object-dictionary reads and writes go straight to the stack.
 * ReadValueFromParameter does a remote SDO read under the static EplSyncLock: it subscribes to
 * SDO_Finished, starts the read, retries busy results, waits for the matching completion event,
 * and then frees the channel and unsubscribes in a finally block. Device lists can be reduced to
 * one device per firmware variant with a private equality comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Properties;
using openPOWERLINK_V2;

namespace Dorrevia.Toolbox.BusinessLogic.EPL
{
    /// <summary>
    /// Derives from MarshalByRefObject, so an instance can be used across application domain
    /// boundaries by reference. It keeps the last NAT and PLC addresses and the X20 flag as
    /// per-instance state.
    /// </summary>
    public class EPL : MarshalByRefObject
    {
        internal const int EPL_CYCLIC_GOONLINE_TIMEOUT = 40000;

        /// <summary>
        /// Static and shared by every instance, so ReadValueFromParameter calls on any EPL object
        /// run one after another.
        /// </summary>
        internal static Object EplSyncLock = new Object();
        public static ushort PDO_RESTORE_MAX_VERSION_MAJOR = 0x03;
        public static ushort PDO_RESTORE_MAX_VERSION_MINOR = 0x09;
        public static ushort PDO_RESTORE_MAX_VERSION_BETA = 0x00;

        /// <summary>
        /// Restores the NAT and PLC addresses from the saved settings. Each string is split on dots
        /// or commas and each non-empty piece is parsed as a byte, so "10.0.0,5" gives {10, 0, 0,
        /// 5}. A non-numeric piece or one above 255 throws inside the try, and the fixed default
        /// array is used instead. An empty setting yields an empty array rather than the default.
        /// </summary>
        internal EPL()
        {
            CommunicationOverX20 = true;

            try {
                string[] strIPArrayNAT = Settings.Default.LastNatAddress.Split(new Char[] { '.', ',' }, StringSplitOptions.RemoveEmptyEntries);

                IpAddressNAT = strIPArrayNAT.Cast<string>().Select(delegate(string ipByte)
                    {
                        return Byte.Parse(ipByte);
                    }).ToArray<byte>();
            } catch (Exception) {
                IpAddressNAT = new Byte[] { 192, 168, 101, 0 };
            }

            try {
                string[] strIPArrayPLC = Settings.Default.LastPlcAddress.Split(new Char[] { '.', ',' }, StringSplitOptions.RemoveEmptyEntries);

                IpAddressPLC = strIPArrayPLC.Cast<string>().Select(delegate(string ipByte)
                    {
                        return Byte.Parse(ipByte);
                    }).ToArray<byte>();
            } catch (Exception) {
                IpAddressPLC = new Byte[] { 0, 0, 0, 0 };
            }
        }

        /// <summary>
        /// Recomputed from the switch-frequency setting on each read. It is 24800 only when the
        /// setting is exactly "5/10 KHz", and 25250 for any other text.
        /// </summary>
        public UInt32 NMT_CycleLen_U32 {
            get {
                UInt32 NMT_CycleLen_U32 = 25250;
                if (Settings.Default.EplSwitchFrequency == "5/10 KHz") {
                    NMT_CycleLen_U32 = 24800;
                }
                return NMT_CycleLen_U32;
            }
        }

        /// <summary>
        /// Forwards to the stack singleton. If that throws, the getter reports false and the setter
        /// drops the value silently, so callers cannot tell a failed write from a successful one.
        /// </summary>
        public bool CyclicCommunication {
            get {
                try {
                    return EplApiStack.Instance.CyclicCommunication;
                } catch {
                    return false;
                }
            }
            set {
                try {
                    EplApiStack.Instance.CyclicCommunication = value;
                } catch { }
            }
        }

        private byte[] m_ipAddressNAT;
        public byte[] IpAddressNAT {
            get {
                return m_ipAddressNAT;
            }
            set {
                m_ipAddressNAT = value;
            }
        }

        private byte[] m_ipAddressPlc;
        public byte[] IpAddressPLC {
            get {
                return m_ipAddressPlc;
            }
            set {
                m_ipAddressPlc = value;
            }
        }

        private byte[] m_subnetMask;
        public byte[] SubnetMask {
            get {
                return m_subnetMask;
            }
            set {
                m_subnetMask = value;
            }
        }

        private byte[] m_ipAddressPc;
        public byte[] IpAddressPC {
            get {
                return m_ipAddressPc;
            }
            set {
                m_ipAddressPc = value;
            }
        }
        private volatile bool m_communicationOverX20;
        public bool CommunicationOverX20 {
            get {
                return m_communicationOverX20;
            }
            set {
                m_communicationOverX20 = value;
            }
        }
        /// <summary>
        /// Reads and writes the application settings directly, so a value set here is seen by every
        /// other reader of the setting. This property does not persist the settings.
        /// </summary>
        public int SdoInitTimeoutX20 {
            get {
                return Settings.Default.SdoInitTimeoutX20;
            }
            set {
                Settings.Default.SdoInitTimeoutX20 = value;
            }
        }

        public int SdoTransferTimeoutX20 {
            get {
                return Settings.Default.SdoTransferTimeoutX20;
            }
            set {
                Settings.Default.SdoTransferTimeoutX20 = value;
            }
        }

        /// <summary>
        /// Returns the array the stack filled through its out parameter when the result is Success,
        /// and null otherwise. An exception from the stack is swallowed and leaves the result at
        /// ErrnoResultError, so it is logged and reported as null like any other failure.
        /// </summary>
        public byte[] ReadLocalObject(ushort index, byte subindex, int dataLength)
        {
            byte[] data = new byte[dataLength];
            EplKernel eplKernelResult = EplKernel.ErrnoResultError;

            try {
                eplKernelResult = EplApiStack.Instance.ReadLocalObject(index, subindex, out data, Convert.ToUInt32 (dataLength));
            } catch {}

            StandardOutput.WriteLine (LoggingLevel.Verbose, "ReadLocalObject({0}.{1}) returned {2}", index, subindex, eplKernelResult.ToString());

            if (eplKernelResult==EplKernel.Success)
                return data;
            else
                return null;
        }

        /// <summary>
        /// Logs the value as contiguous two-digit hex, so {0x01, 0xAB} appears as 01AB, then writes
        /// through the stack. Any exception is caught and reported as false, including one from a
        /// null data array in the logging loop.
        /// </summary>
        public bool WriteLocalObject(ushort index, byte subindex, byte[] data)
        {
            try
            {
                StringBuilder dataHex = new StringBuilder();

                for (int i=0; i < data.Length; i++)
                    dataHex.Append(data[i].ToString("X2"));

                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.LowLevel, "WriteLocalObject({0}.{1}), value: {2}", index.ToString("X"), subindex.ToString("X2"), dataHex.ToString());

                EplKernel eplKernelResult = EplApiStack.Instance.WriteLocalObject(index, subindex, data);

                return eplKernelResult == EplKernel.Success;
            }
            catch {}

            return false;
        }

        /// <summary>
        /// Unlike WriteLocalObject, this returns the raw stack result and lets exceptions
        /// propagate. The hex dump is built only at Verbose logging, so data is not read for
        /// logging otherwise.
        /// </summary>
        internal EplKernel WriteLocalObjectEx(ushort index, byte subindex, byte[] data)
        {
            if (StandardOutput.LoggingLevel == LoggingLevel.Verbose) {
                StringBuilder dataHex = new StringBuilder();

                for (int i=0; i < data.Length; i++)
                    dataHex.Append(data[i].ToString("X2"));

                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, "EPL Configuration: WriteLocalObject({0}.{1}), value: {2}", index.ToString("X"), subindex.ToString("X2"), dataHex.ToString());
            }

            EplKernel eplKernelResult = EplApiStack.Instance.WriteLocalObject(index, subindex, data);
            return eplKernelResult;
        }

        /// <summary>
        /// Two devices are equal when their device type, firmware application type code and
        /// firmware version (compared with the false flag) all match. The Contains and Where calls
        /// below consult only Equals.
        /// </summary>
        private class DeviceFirmwareComparer : IEqualityComparer<Device> {
            public bool Equals(Device x, Device y) {
                return ((x.DeviceType == y.DeviceType)
                    && (x.FirmwareVersion.ApplicationTypeCode == y.FirmwareVersion.ApplicationTypeCode)
                    && (x.FirmwareVersion.Equals(y.FirmwareVersion, false)));
            }

            public int GetHashCode(Device obj) {
                return (int)obj.ToolboxId;
            }
        }

        /// <summary>
        /// Keeps the first device of each firmware group among Drive, Sab, Psm, Dam and Acm
        /// devices, in input order; Unknown and all other types are dropped. Each candidate is
        /// compared with every device kept so far, so the cost grows with the square of the input
        /// length. For example, two drives with identical firmware plus one SAB give one drive and
        /// the SAB.
        /// </summary>
        public List<Device> GetDistinctForODUpdate(IEnumerable<Device> devices)
        {
            List<Device> distinctEnts = new List<Device>();

            foreach (Device dev in devices)
            {
                if (dev.DeviceType != enumDeviceType.Unknown)
                {
                    if (dev.DeviceType == enumDeviceType.Drive) {
                        if (!distinctEnts.Contains(dev, new DeviceFirmwareComparer())) {
                            distinctEnts.Add(dev);
                        }
                    } else if ((dev.DeviceType == enumDeviceType.Sab)
                            || (dev.DeviceType == enumDeviceType.Psm)
                            || (dev.DeviceType == enumDeviceType.Dam)
                            || (dev.DeviceType == enumDeviceType.Acm)) {

                        if (!distinctEnts.Contains(dev, new DeviceFirmwareComparer())) {
                            distinctEnts.Add(dev);
                        }
                    }
                }
            }
            return distinctEnts;
        }

        /// <summary>
        /// Returns every input device whose firmware matches the prototype under the same comparer,
        /// in input order. The prototype itself is included when it is part of the input.
        /// </summary>
        public List<Device> GetDevicesWithEquivalentFirmware(Device devPrototype, IEnumerable<Device> devices) {
            return new List<Device>(devices.Where((dev) => (new DeviceFirmwareComparer()).Equals(dev, devPrototype)));
        }
      
        /// <summary>
        /// Read device object via SDO.
        /// </summary>
        /// <param name="nodeId">NMT node ID of target device</param>
        /// <param name="targetIndex">Index of the target object in OD</param>
        /// <param name="targetSubindex">Sub-index of the target object in OD</param>
        /// <param name="output">Read data. Output byte[] empty (size 0) if failed.</param>
        /// <param name="guid">1st authorization level is hard-coded</param>
        /// <returns>Success</returns>

        public bool ReadValueFromParameter(ushort nodeId, uint targetIndex, uint targetSubindex, out byte[] output, string guid) {
            // A guid other than the single accepted value ends the call with an empty output,
            // before the lock is taken or any SDO traffic is sent.
            if (!guid.Equals("00000000-0000-0000-0000-000000000000")) {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Access denied for ReadValueFromParameter.");
                output = new byte[0];
                return false;
            }

            StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.MediumLevel,
                                     "Access granted for unsynchronized ReadValueFromParameter: node ID = {0}, object = {1}.{2}",
                                     nodeId, targetIndex.ToString("X4"), targetSubindex.ToString("X2"));
            // SDO resource conflict (single channel).
            lock (EplSyncLock) {
                EPL_SdoComConHdl sdoHandle = default(EPL_SdoComConHdl);
                bool sdoUpdated = false;
                EPL_Sdo retSdo = default(EPL_Sdo);
                // The completion event fires for any SDO on the stack, so the handler records only
                // an event whose node, index and subindex match this request. The polling loop
                // below watches sdoUpdated and then reads retSdo.
                Sdo_EventHandler SdoUpdate = new Sdo_EventHandler((EPL_Sdo sdo) => {
                    if (sdo.NodeId == nodeId && sdo.TargetIndex == targetIndex && sdo.TargetSubIndex == targetSubindex) {
                        sdoUpdated = true;
                        retSdo = sdo;
                    }
                });

                try {
                    // 0x32000 (204800) bytes is both the request size passed to the stack and the
                    // length of every successful output array.
                    int dataArraySize = 0x32000;
                    int maxDataSize = dataArraySize;
                    byte[] readData = new byte[maxDataSize];

                    // The handler is subscribed before ReadObject, so a completion raised during
                    // or just after that call is not missed.
                    EplApiStack.Instance.SDO_Finished += SdoUpdate;

                    EplSdoType sdoType = EplSdoType.Udp;

                    EplKernel result = EplApiStack.Instance.ReadObject(ref sdoHandle, nodeId, targetIndex, targetSubindex, (uint)maxDataSize, out readData, sdoType);
                    {
                        StandardOutput.WriteLine(LoggingLevel.LowLevel, "[ID={2}] READ       {0}.{3}       status: {1}",
                                                 targetIndex.ToString("X4"), result.ToString(), nodeId, targetSubindex.ToString("X2"));
                    }

                    // additional handling for different result codes
                    int retries = 0;
                    // Busy, queue-full and sequence-timeout results are retried: the channel is
                    // freed, the loop waits 50 ms and reads again. The test retries++ > 10 lets 11
                    // retries through and breaks on the next busy result. That makes at most 12
                    // ReadObject calls and about 550 ms of sleeping.
                    while (result == EplKernel.ApiPiSdoCmdProgHandlerEntryBusy
                           || result == EplKernel.SdoBusy
                           || result == EplKernel.SdoSeqMaxtimeReached
                           || result == EplKernel.ApiPiSdoAsndHandlerEntryBusy
                           || result == EplKernel.SdoQueueFull) {
                        EplApiStack.Instance.FreeSdoChannel(sdoHandle);

                        if (StandardOutput.VerboseMode)
                            StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.Verbose, "[ID={0}] {1} handle error: {2}, retries: {3}", nodeId,
                                                                                                targetIndex.ToString("X4")+"."+targetSubindex.ToString ("X2"), result, retries + 1);

                        if (retries++ > 10)
                            break;

                        Thread.Sleep(50);

                        result = EplApiStack.Instance.ReadObject(ref sdoHandle, nodeId, targetIndex, targetSubindex, (uint)maxDataSize, out readData, sdoType);
                    }

                    int sdoAsyncTimeout = CyclicCommunication ? 2000 : 300;

                    // Only ErrnoReadWait, where the read continues asynchronously, can lead to
                    // success. Any other final result gives an empty output and false, including
                    // Success returned directly or a busy code still left after the retries.
                    if (result == EplKernel.ErrnoReadWait) {
                        int timeout = (maxDataSize == dataArraySize) ? 60000 : sdoAsyncTimeout;
                        int delay = 0;
                        // Polls every 10 ms until the matching event arrives or delay reaches the
                        // limit; a 60000 ms limit allows 6000 sleeps.
                        while (!sdoUpdated && delay < timeout) {
                            delay += 10;
                            Thread.Sleep(10);
                        }

                        // A non-zero abort code from the matching event fails the read before the
                        // timeout is examined.
                        if (retSdo.AbortCode != 0U) {
                            output = new byte[0];
                            return false;
                        }

                        // Reaching the limit means no matching completion arrived in time.
                        if (delay >= timeout) {
                            output = new byte[0];

                            return false;
                        }

                        // Builds a space-separated hex dump of the response for the low-level log,
                        // such as "01 AB ". It stays empty when no data came back.
                        string retSdoReadData = string.Empty;
                        if (retSdo.ReadData != null) {
                            System.Text.StringBuilder builder = new System.Text.StringBuilder();
                            foreach (var data in retSdo.ReadData)
                                builder.AppendFormat("{0:X2} ", data);
                            retSdoReadData = builder.ToString();
                        }

                        StandardOutput.WriteLine(OutputType.Information, LoggingLevel.LowLevel, ":: [ID={0}] RESPONSE       {1}.{2}       : {3}",
                                                 nodeId, targetIndex.ToString("X4"), targetSubindex.ToString("X2"), retSdoReadData);

                        // Even after an event arrives, the read counts as successful only when the
                        // connection state is Finished and data is non-null.
                        if (retSdo.SdoComConState != EplSdoComConState.Finished) {
                            output = new byte[0];

                            return false;
                        }

                        if (retSdo.ReadData == null) {
                            output = new byte[0];

                            return false;
                        }

                        // A shorter response is copied into a zero-filled buffer of maxDataSize,
                        // so callers always get 0x32000 bytes and must know the object's real
                        // length themselves. For example, a 4-byte answer yields those 4 bytes
                        // followed by zeros.
                        if (retSdo.ReadData.Length == maxDataSize) {
                            readData = retSdo.ReadData;
                        } else {
                            readData = new byte[maxDataSize];
                            retSdo.ReadData.CopyTo(readData, 0);
                        }

                        output = readData;
                        return true;
                    } else {
                        output = new byte[0];
                        return false;
                    }
                } catch {
                    output = new byte[0];
                    return false;
                } finally {
                    // clear
                    EplApiStack.Instance.FreeSdoChannel(sdoHandle);
                    // The stack singleton outlives this call, so removing the handler keeps later
                    // SDO events from writing into this call's captured variables.
                    EplApiStack.Instance.SDO_Finished -= SdoUpdate;
                }
            }          
        }
    }
}
