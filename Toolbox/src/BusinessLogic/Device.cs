using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// A device on the network (or described offline): its identity, its object dictionary loaded
    /// from the Config device description, and the bus it talks through. Asynchronous reads,
    /// writes and updates are queued and carried out in order by one worker at a time; the
    /// synchronous calls go to the bus directly.
    /// </summary>
    public abstract partial class Device : MarshalByRefObject, IDisposable
    {
        #region Nested types

        /// <summary>
        /// Product families as coded in bits 8 to 11 of the application type code.
        /// </summary>
        public enum ProductFamilyType : byte
        {
            ISD = 3,
            SAB = 4,
            DSD = 5
        }

        public delegate void GoneOnlineEventHandler(object sender, EventArgs e);

        public delegate void GoneOfflineEventHandler(object sender, EventArgs e);

        public delegate void NmtStateChangedEventhandler(object sender, NmtStateChangedEventArgs e);

        #endregion

        #region Members

        private static int s_toolboxIdCounter;

        private readonly uint m_toolboxId;
        private byte m_id;
        private readonly enumDeviceType m_deviceType;
        private FirmwareVersion m_firmwareVersion;
        private DeviceBus m_bus;
        private ObjectDictionary m_objectDictionary = new ObjectDictionary();
        private Dictionary<ushort, string> m_emergencyCodes = new Dictionary<ushort, string>();
        private ParamDbView.ParamDbView m_paramDbView;

        private readonly Queue<IOperation> m_operations = new Queue<IOperation>();
        private bool m_workerActive;
        private readonly object m_busLock = new object();
        private enumNMTState m_lastNmtState = enumNMTState.Undefined;

        #endregion

        #region Events

        public event GoneOnlineEventHandler GoneOnline;

        public event GoneOfflineEventHandler GoneOffline;

        /// <summary>
        /// Raised on a thread-pool thread after the NMT state of the device changed.
        /// </summary>
        public event NmtStateChangedEventhandler NmtStateChanged;

        /// <summary>
        /// Raised on the thread that noticed the NMT state change, before NmtStateChanged.
        /// </summary>
        public event NmtStateChangedEventhandler NmtStateChangedSync;

        /// <summary>
        /// Raised when the device sent an emergency message.
        /// </summary>
        public event EventHandler<EmergencyReceivedEventArgs> EmergencyReceived;

        #endregion

        #region Construction

        protected Device(enumDeviceType deviceType, byte id, FirmwareVersion firmwareVersion)
        {
            m_deviceType = deviceType;
            m_id = id;
            m_firmwareVersion = firmwareVersion ?? new FirmwareVersion();
            m_toolboxId = (uint)Interlocked.Increment(ref s_toolboxIdCounter);
            Visible = true;
        }

        /// <summary>
        /// Creates the device described by the firmware version from the Config device
        /// description configDirectory/configFileName.dat, with its object dictionary and its bus.
        /// Returns null (and reports why) when the file is missing or holds no description of the
        /// firmware. isRealDevice tells whether the device was found on the network; the
        /// description is taken from the Config in both cases.
        /// </summary>
        public static Device CreateDevice(enumBaudrate baudRate, FirmwareVersion firmwareVersion, byte id, string configFileName, string configDirectory, bool isRealDevice)
        {
            if (firmwareVersion == null)
            {
                firmwareVersion = new FirmwareVersion();
            }

            string fileName = configFileName.EndsWith(".dat", StringComparison.OrdinalIgnoreCase) ? configFileName : configFileName + ".dat";
            string path = Path.Combine(configDirectory, fileName);
            if (!File.Exists(path))
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "[ID={0}]: The device description {1} does not exist.", id, path);
                return null;
            }

            XmlElement versionElement;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(DcdTbc(path).Trim());
                versionElement = FindVersion(doc.DocumentElement, firmwareVersion);
            }
            catch (Exception e)
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "[ID={0}]: The device description {1} could not be read: {2}", id, path, e.Message);
                return null;
            }

            if (versionElement == null)
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "[ID={0}]: Firmware version {1} of application type 0x{2:X3} is not described in {3}.", id, firmwareVersion.Major, firmwareVersion.ApplicationTypeCode, path);
                return null;
            }

            Device device = Instantiate(firmwareVersion.DeviceType, id, firmwareVersion);
            device.BaudRate = baudRate;

            XmlElement odElement = versionElement["ObjectDictionary"];
            Dictionary<ODEBasic, string> scaledEntries;
            device.m_objectDictionary = ObjectDictionary.CreateFromXmlConfiguration(odElement, new List<ODMultiplexer>(), new Dictionary<ODMultiplexer, string>(), device, out scaledEntries);
            device.ReadEmergencyCodes(versionElement["EmergencyCodes"]);
            if (versionElement.HasAttribute("ParameterGroups"))
            {
                device.ParameterDatabaseView.Configure(Path.Combine(configDirectory, versionElement.GetAttribute("ParameterGroups")), device);
            }

            // The bus of the selected fieldbus; without one (no fieldbus chosen) the device stays
            // an offline description.
            DeviceBus bus = BusManager.Instance.CreateDeviceBus(id, baudRate, device.CreateCsOdMap(), device.ConfigData(BusManager.Instance.CurrentBusType));
            device.Bus = bus ?? new OfflineBus(baudRate, ApplicationTypes.FieldBusType(firmwareVersion.ApplicationTypeCode));
            device.Bus.EndInitialization(device);

            // Scalers look at the bus type, so they are evaluated once the bus exists.
            foreach (var item in scaledEntries)
            {
                IOdeScaler scaler = ScalingManager.GetScaler(item.Value);
                if (scaler != null)
                {
                    item.Key.Scaler = scaler;
                    scaler.EvaluateEntry(item.Key, device, item.Value);
                }
            }

            return device;
        }

        private static Device Instantiate(enumDeviceType deviceType, byte id, FirmwareVersion firmwareVersion)
        {
            switch (deviceType)
            {
                case enumDeviceType.Drive:
                    return new DriveDevice(id, firmwareVersion);
                case enumDeviceType.Psm:
                    return new PsmDevice(id, firmwareVersion);
                case enumDeviceType.Dam:
                    return new DamDevice(id, firmwareVersion);
                case enumDeviceType.Sab:
                    return new SabDevice(id, firmwareVersion);
                case enumDeviceType.Acm:
                    return new AcmDevice(id, firmwareVersion);
                case enumDeviceType.CBox:
                    return new CBoxDevice(id, firmwareVersion);
                case enumDeviceType.EBox:
                    return new EBoxDevice(id, firmwareVersion);
                case enumDeviceType.Encoder:
                    return new ExternalEncoderDevice(id, firmwareVersion);
                default:
                    return new GenericDevice(id, firmwareVersion);
            }
        }

        /// <summary>
        /// The Version element whose Nr is the firmware's major version and whose
        /// ApplicationTypes list holds the firmware's application type code.
        /// </summary>
        private static XmlElement FindVersion(XmlElement root, FirmwareVersion firmwareVersion)
        {
            string appType = "0x" + firmwareVersion.ApplicationTypeCode.ToString("X3");
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement version = node as XmlElement;
                if (version == null || version.Name != "Version")
                {
                    continue;
                }
                if (ParseNumber(version.GetAttribute("Nr")) != firmwareVersion.Major)
                {
                    continue;
                }
                string[] appTypes = version.GetAttribute("ApplicationTypes").Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (appTypes.Any(a => a.Equals(appType, StringComparison.OrdinalIgnoreCase)))
                {
                    return version;
                }
            }
            return null;
        }

        private void ReadEmergencyCodes(XmlElement codes)
        {
            if (codes == null)
            {
                return;
            }
            foreach (XmlNode node in codes.ChildNodes)
            {
                XmlElement code = node as XmlElement;
                if (code != null && code.Name == "Code")
                {
                    m_emergencyCodes[(ushort)ParseNumber(code.GetAttribute("Value"))] = code.GetAttribute("Description");
                }
            }
        }

        private CsOdMap CreateCsOdMap()
        {
            switch (DeviceType)
            {
                case enumDeviceType.Drive:
                    return Isd510OdMap.Create(this as DriveDevice);
                case enumDeviceType.Psm:
                    return PsmOdMap.Create(this as PsmDevice);
                case enumDeviceType.Dam:
                    return DamOdMap.Create(this as DamDevice);
                case enumDeviceType.Acm:
                    return AcmOdMap.Create(this as AcmDevice);
                case enumDeviceType.Sab:
                    return SabOdMap.Create(this as SabDevice);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the text of a Config or downloaded description file as it is stored.
        /// </summary>
        public static string DcdTbc(string filename)
        {
            return File.ReadAllText(filename);
        }

        internal static long ParseNumber(string text)
        {
            text = (text ?? string.Empty).Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return Convert.ToInt64(text.Substring(2), 16);
            }
            return long.Parse(text, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Identity and state

        public byte ID
        {
            get { return m_id; }
        }

        /// <summary>
        /// Unique number of this device object within the program run.
        /// </summary>
        public uint ToolboxId
        {
            get { return m_toolboxId; }
        }

        public enumDeviceType DeviceType
        {
            get { return m_deviceType; }
        }

        public FirmwareVersion FirmwareVersion
        {
            get { return m_firmwareVersion; }
        }

        public enumBaudrate BaudRate { get; private set; }

        /// <summary>
        /// Hidden devices are kept for internal use and not shown to the user.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Set by the bus manager once the device came online as part of a batch.
        /// </summary>
        internal bool InitializedOnline { get; set; }

        public DeviceBus Bus
        {
            get { return m_bus; }
            protected internal set { m_bus = value; }
        }

        public bool Disposed { get; private set; }

        public string NameString
        {
            get
            {
                string name = string.IsNullOrEmpty(FirmwareVersion.ApplicationTypeShortName) ? DeviceType.ToString() : FirmwareVersion.ApplicationTypeShortName;
                return string.Format("{0} [ID={1}]", name, ID);
            }
        }

        public override string ToString()
        {
            return NameString + SpecificInfo;
        }

        public OnlineState State
        {
            get { return m_bus == null ? OnlineState.offline : m_bus.State; }
        }

        public enumNMTState NmtState
        {
            get { return m_bus == null ? enumNMTState.Undefined : m_bus.NmtState; }
        }

        public bool HasNmtState
        {
            get { return m_bus != null && m_bus.HasNmtState; }
        }

        public bool CsPdoActive
        {
            get { return m_bus != null && m_bus.CsPdoActive; }
        }

        public bool CsPdoIsMapped(ODMultiplexer mux, bool rx)
        {
            return m_bus != null && m_bus.CsPdoIsMapped(mux, rx);
        }

        public bool UserPdoIsMapped(ODMultiplexer mux, bool rx)
        {
            return m_bus != null && m_bus.UserPdoIsMapped(mux, rx);
        }

        /// <summary>
        /// COB-ID of the CANopen heartbeat message of this node.
        /// </summary>
        public uint HeartBeatMsgId
        {
            get { return 0x700u + ID; }
        }

        /// <summary>
        /// Object holding the COB-ID of the emergency messages of this device.
        /// </summary>
        protected internal virtual ODMultiplexer EmcyCobIdAddress
        {
            get { return new ODMultiplexer(0x1014, 0); }
        }

        /// <summary>
        /// Text of an emergency code as given in the device description.
        /// </summary>
        public string GetEmergencyCodeDefinition(ushort errorCode)
        {
            string text;
            if (m_emergencyCodes.TryGetValue(errorCode, out text))
            {
                return text;
            }
            return "Unknown error code";
        }

        internal void ReceiveEmergency(uint errorCode)
        {
            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0}: Emergency 0x{1:X4} received: {2}", this, errorCode, GetEmergencyCodeDefinition((ushort)errorCode));

            // The main window shows the emergency dialog for it.
            EventHandler<EmergencyReceivedEventArgs> handler = EmergencyReceived;
            if (handler != null)
            {
                handler(this, new EmergencyReceivedEventArgs(errorCode, GetEmergencyCodeDefinition((ushort)errorCode)));
            }
        }

        /// <summary>
        /// The entries of the object dictionary, in the order of the device description.
        /// </summary>
        internal IEnumerable<ODEBasic> Parameters
        {
            get { return m_objectDictionary.Entries; }
        }

        public ParamDbView.ParamDbView ParameterDatabaseView
        {
            get
            {
                if (m_paramDbView == null)
                {
                    m_paramDbView = ParamDbView.ParamDbView.CreateView(this);
                }
                return m_paramDbView;
            }
        }

        internal bool UpdateObjectDictionary(ObjectDictionary objDict)
        {
            if (objDict == null)
            {
                return false;
            }
            m_objectDictionary = objDict;
            return true;
        }

        #endregion

        #region Overridables

        protected abstract string SpecificInfo { get; }

        /// <summary>
        /// Bus specific data handed to the bus when it is created for this device.
        /// </summary>
        protected abstract object ConfigData(enumBusType busType);

        protected abstract void OnNmtStateChanged(NmtStateChangedEventArgs e);

        protected abstract void DisposeImpl();

        /// <summary>
        /// Checks made while going online; false keeps the device offline.
        /// </summary>
        internal virtual bool PerformDeviceChecks()
        {
            return true;
        }

        /// <summary>
        /// Reads the firmware version from the device; false when it cannot be read or when its
        /// major version differs from the one the device was described with.
        /// </summary>
        internal virtual bool CheckForFirmwareVersion()
        {
            ushort major = FirmwareVersion.Major;
            if (FirmwareVersion.UpdateFromDevice(this, true))
            {
                return true;
            }
            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0}: The firmware of the device does not match major version {1}.", this, major);
            return false;
        }

        /// <summary>
        /// Reads the firmware version from the device into FirmwareVersion.
        /// </summary>
        public bool ReadFirmwareVersion()
        {
            return FirmwareVersion.UpdateFromDevice(this, false);
        }

        #endregion

        #region Online / offline / NMT

        public bool GoOnline(bool multiDevBatch = false)
        {
            if (m_bus == null || Disposed)
            {
                return false;
            }
            m_lastNmtState = m_bus.NmtState;
            if (!m_bus.GoOnline(this, multiDevBatch))
            {
                return false;
            }
            GoneOnline?.Invoke(this, EventArgs.Empty);
            CheckNmtState(m_lastNmtState, false);
            return true;
        }

        public bool GoOffline()
        {
            if (m_bus == null)
            {
                return false;
            }
            enumNMTState oldState = m_bus.NmtState;
            if (!m_bus.GoOffline())
            {
                return false;
            }
            AbortOperations();
            GoneOffline?.Invoke(this, EventArgs.Empty);
            CheckNmtState(oldState, false);
            return true;
        }

        internal bool EnterFirmwareDownloadState()
        {
            return m_bus != null && m_bus.EnterFirmwareDownloadState();
        }

        internal bool ExitFirmwareDownloadState()
        {
            return m_bus != null && m_bus.ExitFirmwareDownloadState();
        }

        /// <summary>
        /// Called by the bus after it took over a new NMT state: raises the NMT events when the
        /// state differs from oldState or an error is reported.
        /// </summary>
        internal void CheckNmtState(enumNMTState oldState, bool error)
        {
            enumNMTState newState = NmtState;
            if (newState == oldState && !error)
            {
                return;
            }
            m_lastNmtState = newState;
            var args = new NmtStateChangedEventArgs(oldState, newState, error);
            NmtStateChangedSync?.Invoke(this, args);
            OnNmtStateChanged(args);
            var handler = NmtStateChanged;
            if (handler != null)
            {
                ThreadPool.QueueUserWorkItem((o) => handler(this, args));
            }
        }

        #endregion

        #region Object dictionary access

        public bool ContainsEntry(ODMultiplexer mux)
        {
            ODEBasic entry;
            return TryGetParameter(mux, out entry);
        }

        public bool TryGetParameter(ODMultiplexer mux, out ODEBasic entry)
        {
            entry = null;
            return mux != null && m_objectDictionary.TryGetEntry(mux, out entry);
        }

        public bool TryGetParameter<T>(ODMultiplexer mux, out ObjectDictionaryEntry<T> entry)
        {
            ODEBasic basic;
            TryGetParameter(mux, out basic);
            entry = basic as ObjectDictionaryEntry<T>;
            return entry != null;
        }

        /// <summary>
        /// The value held locally, without a bus transfer; false when the entry does not exist or
        /// its value is not known to match the device.
        /// </summary>
        public bool TryGetCurrentValue<T>(ODMultiplexer mux, out T value)
        {
            ODEBasic entry;
            value = default(T);
            if (!TryGetParameter(mux, out entry) || !entry.IsValid)
            {
                return false;
            }
            value = ConvertValue<T>(entry.ValueObj);
            return true;
        }

        public bool AddEventListener(ODMultiplexer mux, IOdeValueChangedEventListener listener)
        {
            ODEBasic entry;
            if (!TryGetParameter(mux, out entry))
            {
                return false;
            }
            entry.AddEventListener(listener);
            return true;
        }

        public bool RemoveEventListener(ODMultiplexer mux, IOdeValueChangedEventListener listener)
        {
            ODEBasic entry;
            if (!TryGetParameter(mux, out entry))
            {
                return false;
            }
            entry.RemoveEventListener(listener);
            return true;
        }

        /// <summary>
        /// Forgets the abort codes of the last reads and writes of every entry.
        /// </summary>
        public void ClearAbortCodes()
        {
            foreach (ODEBasic entry in m_objectDictionary.Entries)
            {
                entry.LastReadAbortCode = 0;
                entry.LastWriteAbortCode = 0;
            }
        }

        /// <summary>
        /// Reads the entry from the device and returns the abort code (0 on success); value is
        /// the entry's value afterwards.
        /// </summary>
        public uint ReadSync<T>(ODMultiplexer mux, out T value)
        {
            return ReadSyncOnce(mux, out value, 0);
        }

        /// <summary>
        /// Reads the entry again every pollInterval ms until a read succeeds or timeout ms have
        /// passed; each read may itself take up to the time that is left.
        /// </summary>
        public uint ReadSync<T>(ODMultiplexer mux, int timeout, out T value, int pollInterval)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                int left = Math.Max(1, timeout - (int)watch.ElapsedMilliseconds);
                uint result = ReadSyncOnce(mux, out value, left);
                if (result == 0 || watch.ElapsedMilliseconds + pollInterval >= timeout || result == (uint)DeviceReadWriteCodes.DeviceReadCodes.OBJECT_NONEXISTANT)
                {
                    return result;
                }
                Thread.Sleep(pollInterval);
            }
        }

        private uint ReadSyncOnce<T>(ODMultiplexer mux, out T value, int timeout)
        {
            value = default(T);
            ODEBasic entry;
            if (!TryGetParameter(mux, out entry))
            {
                return (uint)DeviceReadWriteCodes.DeviceReadCodes.OBJECT_NONEXISTANT;
            }
            if (!CanTransfer)
            {
                value = ConvertValue<T>(entry.ValueObj);
                return (uint)DeviceReadWriteCodes.DeviceReadCodes.TOOLBOX_DEVICE_UNREACHABLE;
            }
            lock (m_busLock)
            {
                m_bus.Read(entry, timeout);
            }
            value = ConvertValue<T>(entry.ValueObj);
            return entry.LastReadAbortCode;
        }

        /// <summary>
        /// Writes the value to the device and returns the abort code (0 on success).
        /// </summary>
        public uint WriteSync<T>(ODMultiplexer mux, T value)
        {
            ODEBasic entry;
            if (!TryGetParameter(mux, out entry))
            {
                return (uint)DeviceReadWriteCodes.DeviceReadCodes.OBJECT_NONEXISTANT;
            }
            if (!CanTransfer)
            {
                return (uint)DeviceReadWriteCodes.DeviceReadCodes.TOOLBOX_DEVICE_UNREACHABLE;
            }
            lock (m_busLock)
            {
                WriteEntry(m_bus, entry, value);
            }
            return entry.LastWriteAbortCode;
        }

        /// <summary>
        /// Queues a read of the entry; listeners hear of the result.
        /// </summary>
        public void Read(ODMultiplexer mux, int timeout = 0)
        {
            ODEBasic entry;
            if (TryGetParameter(mux, out entry))
            {
                Enqueue(CreateOperation(typeof(ReadOperation<>), entry, entry, DateTime.Now, timeout));
            }
        }

        /// <summary>
        /// Queues a write of the value to the entry.
        /// </summary>
        public void Write<T>(ODMultiplexer mux, T value)
        {
            ODEBasic entry;
            if (TryGetParameter(mux, out entry))
            {
                Enqueue(CreateOperation(typeof(WriteOperation<>), entry, entry, ConvertValue(value, entry.ValueType), DateTime.Now));
            }
        }

        /// <summary>
        /// Sets the local value of the entry without a bus transfer; the entry is marked as not
        /// matching the device.
        /// </summary>
        public void WriteOffline<T>(ODMultiplexer mux, T value)
        {
            ODEBasic entry;
            if (TryGetParameter(mux, out entry))
            {
                IOperation op = CreateOperation(typeof(UpdateValueOperation<>), entry, entry, ConvertValue(value, entry.ValueType), DateTime.Now, true, false, false);
                lock (m_busLock)
                {
                    op.Perform(m_bus);
                }
            }
        }

        /// <summary>
        /// Queues taking over a value that came from the device (or was set locally when offline
        /// is true).
        /// </summary>
        public void UpdateValue<T>(ODMultiplexer mux, T value, bool offline, bool isDeviceRead, bool pdo)
        {
            ODEBasic entry;
            if (TryGetParameter(mux, out entry))
            {
                Enqueue(CreateOperation(typeof(UpdateValueOperation<>), entry, entry, ConvertValue(value, entry.ValueType), DateTime.Now, offline, isDeviceRead, pdo));
            }
        }

        /// <summary>
        /// Queues resetting the entry to its default value.
        /// </summary>
        public void ResetToDefaultValue(ODMultiplexer mux)
        {
            ODEBasic entry;
            if (TryGetParameter(mux, out entry))
            {
                Enqueue(new ResetValueOperation(entry, DateTime.Now));
            }
        }

        /// <summary>
        /// Queues sending a process data message to the device.
        /// </summary>
        public void SendPdo(Message msg)
        {
            Enqueue(new SendPdoOperation(msg, DateTime.Now));
        }

        /// <summary>
        /// Sends the values to the device in one process data message and takes them over
        /// locally. False when the device is not online or a value is not in the dictionary.
        /// </summary>
        public bool UpdateViaPdo(IEnumerable<KeyValuePair<ODMultiplexer, object>> values)
        {
            if (State != OnlineState.online || m_bus == null)
            {
                return false;
            }

            IPdoOutValues pdoValues;
            switch (m_bus.BusType)
            {
                case enumBusType.EplBus:
                    pdoValues = new EPL.EplPdoOutValues();
                    break;
                case enumBusType.EtherCATBus:
                    pdoValues = new EC.EcPdoOutValues(false);
                    break;
                default:
                    return false;
            }

            var list = values.ToList();
            foreach (var item in list)
            {
                ODEBasic entry;
                if (!TryGetParameter(item.Key, out entry))
                {
                    return false;
                }
                pdoValues.SetValue(item.Key, ToBytes(ConvertValue(item.Value, entry.ValueType)));
            }

            SendPdo(new Message { data = pdoValues });
            foreach (var item in list)
            {
                UpdateValue(item.Key, item.Value, false, false, true);
            }
            return true;
        }

        public bool UpdateViaPdo(params KeyValuePair<ODMultiplexer, object>[] values)
        {
            return UpdateViaPdo((IEnumerable<KeyValuePair<ODMultiplexer, object>>)values);
        }

        /// <summary>
        /// Carries out the operation against the bus: at once when synchronous, else queued.
        /// </summary>
        internal void PerformOperation(IOperation operation, bool synchronous)
        {
            if (synchronous)
            {
                lock (m_busLock)
                {
                    operation.Perform(m_bus);
                }
            }
            else
            {
                Enqueue(operation);
            }
        }

        internal void EnqueueCurveOperation(IOperation operation)
        {
            if (operation != null)
            {
                Enqueue(operation);
            }
        }

        /// <summary>
        /// Drops all queued operations that have not started yet.
        /// </summary>
        protected void AbortOperations()
        {
            lock (m_operations)
            {
                m_operations.Clear();
            }
        }

        private bool CanTransfer
        {
            get
            {
                if (m_bus == null || Disposed)
                {
                    return false;
                }
                OnlineState state = m_bus.State;
                return state == OnlineState.online || state == OnlineState.goingOnline || state == OnlineState.downloadingFirmware;
            }
        }

        private void Enqueue(IOperation operation)
        {
            if (Disposed)
            {
                return;
            }
            lock (m_operations)
            {
                m_operations.Enqueue(operation);
                if (m_workerActive)
                {
                    return;
                }
                m_workerActive = true;
            }
            ThreadPool.QueueUserWorkItem((o) => ProcessOperations());
        }

        private void ProcessOperations()
        {
            while (true)
            {
                IOperation operation;
                lock (m_operations)
                {
                    if (m_operations.Count == 0 || Disposed)
                    {
                        m_workerActive = false;
                        return;
                    }
                    operation = m_operations.Dequeue();
                }

                try
                {
                    lock (m_busLock)
                    {
                        operation.Perform(m_bus);
                    }
                }
                catch (Exception e)
                {
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.LowLevel, "{0}: {1} failed: {2}", this, operation, e.Message);
                }

                if (operation.TimeDelay > 0)
                {
                    Thread.Sleep(operation.TimeDelay);
                }
            }
        }

        private static IOperation CreateOperation(Type genericOperation, ODEBasic entry, params object[] args)
        {
            Type type = genericOperation.MakeGenericType(entry.ValueType);
            return (IOperation)Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, args, null);
        }

        private static void WriteEntry(DeviceBus bus, ODEBasic entry, object value)
        {
            var method = typeof(DeviceBus).GetMethod("Write", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).MakeGenericMethod(entry.ValueType);
            try
            {
                method.Invoke(bus, new object[] { entry, ConvertValue(value, entry.ValueType) });
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Converts a value to the given type; numbers convert between each other, enums to and
        /// from their numbers, everything else must already have the type.
        /// </summary>
        internal static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is byte[])
            {
                // Raw process data (EtherCAT PDO image bytes) of the entry.
                return FromBytes((byte[])value, type);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            if (value is Enum)
            {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (type == typeof(bool))
            {
                return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }
            if (type.IsPrimitive && value.GetType().IsPrimitive && !(value is float) && !(value is double))
            {
                // Integer to integer keeps the bit pattern, like a cast.
                long raw = (value is ulong) ? unchecked((long)(ulong)value) : Convert.ToInt64(value, CultureInfo.InvariantCulture);
                return FromRaw(raw, type);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static T ConvertValue<T>(object value)
        {
            object converted = ConvertValue(value, typeof(T));
            return converted == null ? default(T) : (T)converted;
        }

        private static object FromRaw(long raw, Type type)
        {
            if (type == typeof(byte)) return unchecked((byte)raw);
            if (type == typeof(sbyte)) return unchecked((sbyte)raw);
            if (type == typeof(short)) return unchecked((short)raw);
            if (type == typeof(ushort)) return unchecked((ushort)raw);
            if (type == typeof(int)) return unchecked((int)raw);
            if (type == typeof(uint)) return unchecked((uint)raw);
            if (type == typeof(long)) return raw;
            if (type == typeof(ulong)) return unchecked((ulong)raw);
            if (type == typeof(float)) return (float)raw;
            if (type == typeof(double)) return (double)raw;
            return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Little-endian bytes of a value as the process data carries it.
        /// </summary>
        internal static byte[] ToBytes(object value)
        {
            switch (value)
            {
                case null: return new byte[0];
                case byte[] b: return b;
                case byte b: return new[] { b };
                case sbyte sb: return new[] { unchecked((byte)sb) };
                case bool bo: return new[] { (byte)(bo ? 1 : 0) };
                case short s: return BitConverter.GetBytes(s);
                case ushort us: return BitConverter.GetBytes(us);
                case int i: return BitConverter.GetBytes(i);
                case uint ui: return BitConverter.GetBytes(ui);
                case long l: return BitConverter.GetBytes(l);
                case ulong ul: return BitConverter.GetBytes(ul);
                case float f: return BitConverter.GetBytes(f);
                case double d: return BitConverter.GetBytes(d);
                case string str: return System.Text.Encoding.ASCII.GetBytes(str);
                case Enum e: return ToBytes(Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType()), CultureInfo.InvariantCulture));
                default: throw new ArgumentException("Unsupported value type " + value.GetType());
            }
        }

        /// <summary>
        /// Value of the given type from its little-endian process data bytes.
        /// </summary>
        internal static object FromBytes(byte[] bytes, Type type)
        {
            byte[] b = new byte[Math.Max(8, bytes.Length)];
            Array.Copy(bytes, b, bytes.Length);
            if (type == typeof(byte[])) return bytes;
            if (type == typeof(string)) return System.Text.Encoding.ASCII.GetString(bytes).TrimEnd('\0');
            if (type == typeof(bool)) return b[0] != 0;
            if (type == typeof(byte)) return b[0];
            if (type == typeof(sbyte)) return unchecked((sbyte)b[0]);
            if (type == typeof(short)) return BitConverter.ToInt16(b, 0);
            if (type == typeof(ushort)) return BitConverter.ToUInt16(b, 0);
            if (type == typeof(int)) return BitConverter.ToInt32(b, 0);
            if (type == typeof(uint)) return BitConverter.ToUInt32(b, 0);
            if (type == typeof(long)) return BitConverter.ToInt64(b, 0);
            if (type == typeof(ulong)) return BitConverter.ToUInt64(b, 0);
            if (type == typeof(float)) return BitConverter.ToSingle(b, 0);
            if (type == typeof(double)) return BitConverter.ToDouble(b, 0);
            throw new ArgumentException("Unsupported value type " + type);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }
            Disposed = true;
            AbortOperations();
            DisposeImpl();
            if (m_bus != null)
            {
                m_bus.Dispose();
            }
            foreach (ODEBasic entry in m_objectDictionary.Entries)
            {
                entry.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Bus of a device that is not connected (no network, or a description only): every
        /// transfer reports the device unreachable.
        /// </summary>
        private class OfflineBus : DeviceBus
        {
            private readonly enumBusType m_busType;

            public OfflineBus(enumBaudrate baudRate, enumBusType busType)
                : base(baudRate)
            {
                m_busType = busType;
            }

            public override uint IOErrorCountLimit { get; set; }
            public override enumBusType BusType { get { return m_busType; } }
            public override bool HasNmtState { get { return false; } }
            public override bool NmtStateSupportsSdo { get { return false; } }
            public override bool NmtStateSupportsPdo { get { return false; } }
            public override bool CsPdoActive { get { return false; } }
            public override bool ProcessDataEnabled { get { return false; } }
            public override bool CsPdoIsMapped(ODMultiplexer mux, bool rx) { return false; }
            public override bool UserPdoIsMapped(ODMultiplexer mux, bool rx) { return false; }
            public override bool ChangeId(ushort newId) { return false; }
            internal override void EndInitialization(Device device) { DeviceId = device.ID; }

            public override uint WriteApiCall<T>(ObjectDictionaryEntry<T> ode, T value)
            {
                return (uint)DeviceReadWriteCodes.DeviceReadCodes.TOOLBOX_DEVICE_UNREACHABLE;
            }

            public override uint ReadApiCall<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0)
            {
                output = SetDefault(ode);
                return (uint)DeviceReadWriteCodes.DeviceReadCodes.TOOLBOX_DEVICE_UNREACHABLE;
            }

            public override bool GoOnline(Device device, bool multiDevBatch) { return false; }
            public override bool GoOffline() { return true; }
            public override bool EnterFirmwareDownloadState() { return false; }
            public override bool ExitFirmwareDownloadState() { return true; }
            internal override void UpdateHeartBeat(byte[] asyncData) { }
            protected internal override bool AllowDispose() { return true; }
            protected internal override void DisposeSpecific() { }
            public override void RegisterForAsyncMessage(uint messageId) { }
            public override void RegisterForEmergency() { }
            public override void RegisterForHeartBeat() { }
            public override void UnregisterEmergency() { }
            public override void UnregisterHeartBeat() { }
        }
    }
}
