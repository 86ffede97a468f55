// Stand-in for the devices on the fieldbus (drives and bus modules): one simulated device. Its object
// dictionary is read from the same Config device description the Toolbox reads (Config/firmware_<type>.dat,
// application type codes from Config/ProductCodes.dat). It answers SDO reads and writes with the CiA 301
// abort codes, keeps NMT states, a heartbeat, PDO mapping (and the context sensitive PDOs of POWERLINK), a
// file store (DSP/fs/...), a DS402 status word that follows the control word (mode 0x6060 shown in 0x6061),
// a module status word 0x4041 that follows the module control word 0x4040, counts its operating hours while
// powered (0x2018, from the description's value at power-on), can raise an emergency, and holds the
// configuration parameter files of its type (SimConfigParameters).
// Written from what the bus stand-ins need.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorrevia.Stubs.Simulation
{
    /// <summary>NMT / EtherCAT AL states of a simulated node (values of the CANopen heartbeat where one exists).</summary>
    public enum SimNmtState : byte
    {
        Initialisation = 0x00,
        Stopped = 0x04,
        Operational = 0x05,
        SafeOperational = 0x06,
        Boot = 0x07,
        PreOperational = 0x7F
    }

    public enum SimNmtCommand
    {
        Start,
        Stop,
        EnterPreOperational,
        EnterSafeOperational,
        EnterBoot,
        /// <summary>EtherCAT: back to Init, where the mailbox (SDO, files) is closed.</summary>
        EnterInitialisation,
        ResetNode,
        ResetCommunication
    }

    /// <summary>CiA 301 SDO abort codes the simulated device answers with.</summary>
    public static class SimAbortCode
    {
        public const uint None = 0;
        public const uint ObjectDoesNotExist = 0x06020000;
        public const uint SubIndexDoesNotExist = 0x06090011;
        public const uint WriteOnly = 0x06010001;
        public const uint ReadOnly = 0x06010002;
        public const uint LengthMismatch = 0x06070010;
        public const uint LengthTooHigh = 0x06070012;
        public const uint LengthTooLow = 0x06070013;
        public const uint GeneralError = 0x08000000;
        public const uint WrongState = 0x08000022;
    }

    public class SimEmergencyEventArgs : EventArgs
    {
        public ushort ErrorCode { get; set; }
        public byte ErrorRegister { get; set; }
        public byte[] ManufacturerData { get; set; }
    }

    public class SimNode
    {
        private readonly object m_lock = new object();
        private readonly SortedDictionary<uint, SimObject> m_objects = new SortedDictionary<uint, SimObject>();
        private readonly Dictionary<uint, byte[]> m_defaults = new Dictionary<uint, byte[]>();
        private readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private SimNmtState m_state = SimNmtState.PreOperational;
        private bool m_faultResetBit;
        private readonly int m_fieldbusCode;
        private readonly SimTraceRecorder m_trace;
        private readonly SimFrequencyResponse m_frequencyResponse;
        private readonly SimCamSwitch m_camSwitch;
        private readonly SimErrorHistory m_errorHistory;
        private const ushort OperatingHoursIndex = 0x2018;
        private readonly Stopwatch m_powered = Stopwatch.StartNew();
        private float m_operatingHoursAtPowerOn;

        public byte NodeId { get; internal set; }
        /// <summary>Device type name as in ProductCodes.dat (e.g. "Drive"), or the setting's text.</summary>
        public string DeviceType { get; private set; }
        public ushort ApplicationTypeCode { get; private set; }
        public ushort VersionMajor { get; private set; }
        public ushort VersionMinor { get; private set; }
        public ushort VersionPatch { get; private set; }
        public string VersionIdent { get; private set; }
        /// <summary>MAC address of the node's Ethernet port (00-1B-..-node).</summary>
        public byte[] MacAddress { get; private set; }
        /// <summary>CAN: the node took a node ID by ID assignment since it last came up.</summary>
        public bool CanIdAssigned { get; set; }

        /// <summary>Raised after every NMT state change (old state, new state).</summary>
        public event Action<SimNode, SimNmtState, SimNmtState> StateChanged;
        public event EventHandler<SimEmergencyEventArgs> Emergency;

        public SimNode(byte nodeId, string type, string configFolder)
            : this(nodeId, type, configFolder, 0)
        {
        }

        /// <summary>
        /// fieldbusCode: the fieldbus nibble (bits 4-7) of the application type code preferred when the type is a
        /// device type name (1 POWERLINK, 2 EtherCAT, 4 PROFINET; 0 the first code of the type).
        /// </summary>
        public SimNode(byte nodeId, string type, string configFolder, int fieldbusCode)
        {
            m_fieldbusCode = fieldbusCode;
            NodeId = nodeId;
            VersionIdent = String.Empty;
            MacAddress = new byte[] { 0x00, 0x1B, 0x08, 0x00, 0x00, nodeId };
            ResolveType(type, configFolder);
            LoadObjectDictionary(configFolder);
            AddIdentityObjects();
            SimConfigParameters.Install(this, configFolder);
            ApplyPredefinedConnectionSet(0);
            SimObject operatingHours = GetObject(OperatingHoursIndex, 0);
            if (operatingHours != null && operatingHours.DataType == 0x08)
            {
                m_operatingHoursAtPowerOn = BitConverter.ToSingle(operatingHours.Value, 0);
            }
            foreach (KeyValuePair<uint, SimObject> o in m_objects)
            {
                m_defaults[o.Key] = (byte[])o.Value.Value.Clone();
            }
            UpdateStatusWord(0);
            UpdateModuleStatus(0);
            m_trace = new SimTraceRecorder(this);
            m_frequencyResponse = new SimFrequencyResponse(this);
            m_camSwitch = new SimCamSwitch(this);
            m_errorHistory = new SimErrorHistory(this);
            m_errorHistory.RaisePowerOnErrors();
        }

        private static uint Key(ushort index, byte sub)
        {
            return ((uint)index << 8) | sub;
        }

        #region Config

        private void ResolveType(string type, string configFolder)
        {
            DeviceType = type;
            string productCodes = Path.Combine(configFolder, "ProductCodes.dat");
            XElement codes = null;
            try
            {
                if (File.Exists(productCodes))
                {
                    codes = XElement.Parse(File.ReadAllText(productCodes).Trim());
                }
            }
            catch
            {
                codes = null;
            }
            IEnumerable<XElement> appTypes = codes == null ? new XElement[0]
                : codes.Elements("ApplicationTypes").Elements();
            if (type.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                ApplicationTypeCode = Convert.ToUInt16(type.Substring(2), 16);
                XElement entry = appTypes.FirstOrDefault(e => Convert.ToUInt16(e.Value.Trim(), 16) == ApplicationTypeCode);
                if (entry != null && entry.Attribute("DeviceType") != null)
                {
                    DeviceType = entry.Attribute("DeviceType").Value;
                }
            }
            else
            {
                List<XElement> ofType = appTypes.Where(e => e.Attribute("DeviceType") != null
                    && (e.Attribute("DeviceType").Value.Equals(type, StringComparison.OrdinalIgnoreCase)
                        || (e.Attribute("ShortName") != null && e.Attribute("ShortName").Value.Equals(type, StringComparison.OrdinalIgnoreCase)))).ToList();
                XElement entry = ofType.FirstOrDefault(e => ((Convert.ToUInt16(e.Value.Trim(), 16) >> 4) & 0xF) == m_fieldbusCode) ?? ofType.FirstOrDefault();
                if (entry != null)
                {
                    ApplicationTypeCode = Convert.ToUInt16(entry.Value.Trim(), 16);
                    DeviceType = entry.Attribute("DeviceType").Value;
                }
            }
        }

        private void LoadObjectDictionary(string configFolder)
        {
            string file = Path.Combine(configFolder, "firmware_" + DeviceType.ToLowerInvariant() + ".dat");
            if (!File.Exists(file))
            {
                return;
            }
            XElement root = XElement.Parse(File.ReadAllText(file).Trim());

            // The device runs the highest firmware version listed for its application type.
            string code = "0x" + ApplicationTypeCode.ToString("X3");
            XElement version = null;
            foreach (XElement candidate in root.Descendants("Version"))
            {
                XAttribute types = candidate.Attribute("ApplicationTypes");
                XAttribute nr = candidate.Attribute("Nr");
                if (nr != null && types != null && types.Value.IndexOf(code, StringComparison.OrdinalIgnoreCase) >= 0
                    && (version == null || Convert.ToUInt16(nr.Value) >= VersionMajor))
                {
                    version = candidate;
                    VersionMajor = Convert.ToUInt16(nr.Value);
                }
            }
            if (version == null)
            {
                return;
            }

            // The device keeps its own description: one Version element with the object dictionary first.
            XElement description = new XElement(version);
            description.Elements("EmergencyCodes").Remove();
            m_files["DSP/fs/object_dictionary.dat"] = System.Text.Encoding.UTF8.GetBytes(description.ToString());

            foreach (XElement element in version.Descendants("Object"))
            {
                ushort index = ParseNumber16(Attr(element, "Index"));
                List<XElement> subObjects = element.Elements("SubObject").ToList();
                if (subObjects.Count == 0)
                {
                    AddDescribed(index, element);
                }
                foreach (XElement subObject in subObjects)
                {
                    AddDescribed(index, subObject);
                }
            }
        }

        private void AddDescribed(ushort index, XElement element)
        {
            byte sub = (byte)ParseNumber16(Attr(element, "SubIndex") ?? "0");
            ushort dataType = SimObject.ParseDataType(Attr(element, "DataType"));
            SimAccess access = SimObject.ParseAccess(Attr(element, "Access"));
            string value = Attr(element, "Default");
            byte[] bytes;
            if (dataType == 0x0A || dataType == 0x0F)
            {
                // Octet strings and domains: the default is given as hex digits.
                value = value ?? String.Empty;
                bytes = Enumerable.Range(0, value.Length / 2).Select(i => Convert.ToByte(value.Substring(2 * i, 2), 16)).ToArray();
            }
            else
            {
                bytes = SimObject.Encode(dataType, value);
            }
            SimObject obj = new SimObject(index, sub, dataType, access, bytes);
            obj.Name = Attr(element, "Name");
            m_objects[Key(index, sub)] = obj;
        }

        private static string Attr(XElement element, params string[] names)
        {
            foreach (string name in names)
            {
                XAttribute a = element.Attribute(name);
                if (a != null)
                {
                    return a.Value;
                }
            }
            return null;
        }

        private static ushort ParseNumber16(string text)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return Convert.ToUInt16(text.Substring(2), 16);
            }
            return Convert.ToUInt16(text);
        }

        /// <summary>
        /// Objects every node answers whether or not its description lists them: identity (0x4000), device
        /// type, error register and history, heartbeat producer time, store/restore signatures.
        /// </summary>
        private void AddIdentityObjects()
        {
            AddIfMissing(0x1000, 0, 0x07, SimAccess.ReadOnly, BitConverter.GetBytes((uint)ApplicationTypeCode));
            AddIfMissing(0x1001, 0, 0x05, SimAccess.ReadOnly, new byte[1]);
            AddIfMissing(0x1003, 0, 0x05, SimAccess.ReadWrite, new byte[1]);
            AddIfMissing(0x1003, 1, 0x07, SimAccess.ReadOnly, new byte[4]);
            AddIfMissing(0x1010, 1, 0x07, SimAccess.ReadWrite, new byte[4]);
            AddIfMissing(0x1011, 1, 0x07, SimAccess.ReadWrite, new byte[4]);
            AddIfMissing(0x1011, 2, 0x07, SimAccess.ReadWrite, new byte[4]);
            AddIfMissing(0x1017, 0, 0x06, SimAccess.ReadWrite, BitConverter.GetBytes((ushort)0));
            // A POWERLINK node's stack holds the cycle length (0x1006) and the loss of SoC threshold (0x1C0B/3).
            if (((ApplicationTypeCode >> 4) & 0xF) == 1)
            {
                AddIfMissing(0x1006, 0, 0x07, SimAccess.ReadWrite, new byte[4]);
                AddIfMissing(0x1C0B, 3, 0x07, SimAccess.ReadWrite, new byte[4]);
            }
            AddIfMissing(0x4000, 0, 0x05, SimAccess.ReadOnly, new byte[] { 5 });
            AddIfMissing(0x4000, 1, 0x06, SimAccess.ReadOnly, BitConverter.GetBytes(ApplicationTypeCode));
            // The description's default serves every application type it lists: the device reports its own (that of its bus).
            m_objects[Key(0x4000, 1)].Value = BitConverter.GetBytes(ApplicationTypeCode);
            AddIfMissing(0x4000, 2, 0x06, SimAccess.ReadOnly, BitConverter.GetBytes(VersionMajor));
            AddIfMissing(0x4000, 3, 0x06, SimAccess.ReadOnly, BitConverter.GetBytes(VersionMinor));
            VersionMinor = BitConverter.ToUInt16(m_objects[Key(0x4000, 3)].Value.Concat(new byte[2]).ToArray(), 0);
            AddIfMissing(0x4000, 4, 0x06, SimAccess.ReadOnly, BitConverter.GetBytes(VersionPatch));
            AddIfMissing(0x4000, 5, 0x09, SimAccess.ReadOnly, System.Text.Encoding.UTF8.GetBytes(VersionIdent));
        }

        /// <summary>
        /// The CANopen predefined connection set: COB-IDs of EMCY (0x1014) and of the PDOs (0x1400.., 0x1800..)
        /// that the description gives without a node ID (oldId 0), or with the node's former ID, get the node's ID,
        /// as the device does at boot.
        /// </summary>
        public void ApplyPredefinedConnectionSet(byte oldId)
        {
            List<SimObject> cobIds = new List<SimObject>();
            cobIds.Add(GetObject(0x1014, 0));
            for (ushort pdo = 0; pdo < 4; pdo++)
            {
                cobIds.Add(GetObject((ushort)(0x1400 + pdo), 1));
                cobIds.Add(GetObject((ushort)(0x1800 + pdo), 1));
            }
            foreach (SimObject cobId in cobIds.Where(o => o != null && o.Value.Length >= 4))
            {
                uint value = BitConverter.ToUInt32(cobId.Value, 0);
                if ((value & 0x7F) == oldId && (value & 0x780) != 0)
                {
                    cobId.Value = BitConverter.GetBytes((value & ~0x7Fu) | NodeId);
                }
            }
        }

        private void AddIfMissing(ushort index, byte sub, ushort dataType, SimAccess access, byte[] value)
        {
            if (!m_objects.ContainsKey(Key(index, sub)))
            {
                m_objects[Key(index, sub)] = new SimObject(index, sub, dataType, access, value);
            }
        }

        #endregion

        #region Object dictionary

        public bool HasObject(ushort index)
        {
            lock (m_lock)
            {
                return m_objects.Keys.Any(k => (k >> 8) == index);
            }
        }

        public SimObject GetObject(ushort index, byte sub)
        {
            lock (m_lock)
            {
                SimObject obj;
                return m_objects.TryGetValue(Key(index, sub), out obj) ? obj : null;
            }
        }

        public IEnumerable<SimObject> Objects
        {
            get
            {
                lock (m_lock)
                {
                    return m_objects.Values.ToList();
                }
            }
        }

        /// <summary>
        /// SDO upload. Returns 0 and the value, or an abort code.
        /// </summary>
        public uint ReadObject(ushort index, byte sub, out byte[] data)
        {
            data = null;
            if (m_state == SimNmtState.Initialisation || m_state == SimNmtState.Stopped)
            {
                return SimAbortCode.WrongState;
            }
            lock (m_lock)
            {
                SimObject obj;
                if (!m_objects.TryGetValue(Key(index, sub), out obj))
                {
                    return HasObject(index) ? SimAbortCode.SubIndexDoesNotExist : SimAbortCode.ObjectDoesNotExist;
                }
                if (obj.Access == SimAccess.WriteOnly)
                {
                    return SimAbortCode.WriteOnly;
                }
                if (index == OperatingHoursIndex && obj.DataType == 0x08)
                {
                    obj.Value = BitConverter.GetBytes(m_operatingHoursAtPowerOn + (float)m_powered.Elapsed.TotalHours);
                }
                data = (byte[])obj.Value.Clone();
                return SimAbortCode.None;
            }
        }

        /// <summary>
        /// SDO download. Returns 0, or an abort code when the object is unknown, read-only or the length is wrong.
        /// </summary>
        public uint WriteObject(ushort index, byte sub, byte[] data)
        {
            if (m_state == SimNmtState.Initialisation || m_state == SimNmtState.Stopped)
            {
                return SimAbortCode.WrongState;
            }
            lock (m_lock)
            {
                SimObject obj;
                if (!m_objects.TryGetValue(Key(index, sub), out obj))
                {
                    return HasObject(index) ? SimAbortCode.SubIndexDoesNotExist : SimAbortCode.ObjectDoesNotExist;
                }
                if (obj.Access == SimAccess.ReadOnly || obj.Access == SimAccess.Const)
                {
                    return SimAbortCode.ReadOnly;
                }
                int size = obj.Size;
                if (size > 0 && data.Length > size)
                {
                    // A longer value is taken only when the extra bytes are zero padding.
                    if (data.Skip(size).Any(b => b != 0))
                    {
                        return SimAbortCode.LengthTooHigh;
                    }
                    data = data.Take(size).ToArray();
                }
                else if (size > 0 && data.Length < size)
                {
                    byte[] padded = new byte[size];
                    Array.Copy(data, padded, data.Length);
                    data = padded;
                }
                obj.Value = (byte[])data.Clone();
            }
            OnWritten(index, sub, data);
            return SimAbortCode.None;
        }

        /// <summary>
        /// Sets a value from the device side (process values, PDO data), bypassing access rights.
        /// </summary>
        public void SetValue(ushort index, byte sub, byte[] data)
        {
            lock (m_lock)
            {
                SimObject obj;
                if (m_objects.TryGetValue(Key(index, sub), out obj))
                {
                    int size = obj.Size;
                    byte[] value = size > 0 ? new byte[size] : new byte[data.Length];
                    Array.Copy(data, value, Math.Min(value.Length, data.Length));
                    obj.Value = value;
                }
            }
        }

        private void OnWritten(ushort index, byte sub, byte[] data)
        {
            m_trace.OnWritten(index, sub, data);
            FollowCommand(index, sub, data);
            if (index == 0x1011 && data.Length >= 4 && BitConverter.ToUInt32(data, 0) == 0x64616F6C)
            {
                // "load": the defaults come back after the next reset, as CiA 301 specifies.
                m_restorePending = true;
            }
            else if (index == 0x1010 && data.Length >= 4 && BitConverter.ToUInt32(data, 0) == 0x65766173)
            {
                // "save": the current values become the ones a restore and a reset start from.
                lock (m_lock)
                {
                    foreach (KeyValuePair<uint, SimObject> o in m_objects)
                    {
                        m_defaults[o.Key] = (byte[])o.Value.Value.Clone();
                    }
                }
            }
            m_frequencyResponse.OnWritten(index, sub, data);
            m_camSwitch.OnWritten(index, sub, data);
        }

        private bool m_restorePending;

        #endregion

        #region DS402

        /// <summary>
        /// The DS402 state machine: the status word (0x6041) follows the commands of the control word (0x6040).
        /// </summary>
        private void UpdateStatusWord(ushort controlWord)
        {
            SimObject statusObj = GetObject(0x6041, 0);
            if (statusObj == null)
            {
                return;
            }
            ushort status = statusObj.Value.Length >= 2 ? BitConverter.ToUInt16(statusObj.Value, 0) : (ushort)0;
            ushort state = (ushort)(status & 0x006F);
            bool faultReset = (controlWord & 0x80) != 0;
            bool faultResetEdge = faultReset && !m_faultResetBit;
            m_faultResetBit = faultReset;

            const ushort SwitchOnDisabled = 0x0040, ReadyToSwitchOn = 0x0021, SwitchedOn = 0x0023,
                OperationEnabled = 0x0027, QuickStopActive = 0x0007, Fault = 0x0008;

            if ((state & 0x4F) == 0x08 || (state & 0x4F) == 0x0F)
            {
                state = Fault;
                if (faultResetEdge)
                {
                    state = SwitchOnDisabled;
                    SetValue(0x1001, 0, new byte[1]);
                }
            }
            else if ((state & 0x4F) == 0x00)
            {
                // Not ready to switch on passes on by itself.
                state = SwitchOnDisabled;
            }
            if (state != Fault)
            {
                bool enableVoltage = (controlWord & 0x02) != 0;
                bool quickStop = (controlWord & 0x04) != 0;
                int command = controlWord & 0x0F;
                if (!enableVoltage)
                {
                    state = SwitchOnDisabled;
                }
                else if (!quickStop)
                {
                    // Quick stop option codes 5 to 8 stay in quick stop active, the others pass on.
                    SimObject option = GetObject(0x605A, 0);
                    short optionCode = option != null && option.Value.Length >= 2 ? BitConverter.ToInt16(option.Value, 0) : (short)2;
                    state = (state & 0x6F) == OperationEnabled || (state == QuickStopActive && optionCode >= 5 && optionCode <= 8) ? QuickStopActive : SwitchOnDisabled;
                }
                else if ((command & 0x07) == 0x06)
                {
                    if (state != QuickStopActive)
                    {
                        state = ReadyToSwitchOn;
                    }
                }
                else if (command == 0x07)
                {
                    if (state == ReadyToSwitchOn || state == OperationEnabled)
                    {
                        state = SwitchedOn;
                    }
                }
                else if (command == 0x0F)
                {
                    if (state == SwitchedOn || state == QuickStopActive || state == OperationEnabled)
                    {
                        state = OperationEnabled;
                    }
                    else if (state == ReadyToSwitchOn)
                    {
                        state = OperationEnabled;
                    }
                }
            }
            // Bit 4 voltage enabled, bit 9 remote; the other bits stay as the device set them.
            ushort newStatus = (ushort)((status & ~0x027F) | state | 0x0200 | ((controlWord & 0x02) != 0 && state != SwitchOnDisabled ? 0x10 : 0));
            SetValue(0x6041, 0, BitConverter.GetBytes(newStatus));
        }

        /// <summary>
        /// What the firmware does when a command object is written (by SDO or process data): the DS402
        /// control word 0x6040 drives the status word, the mode of operation 0x6060 becomes the mode
        /// display 0x6061, the module control word 0x4040 drives the module status word 0x4041.
        /// </summary>
        private void FollowCommand(ushort index, byte sub, byte[] data)
        {
            SimModules.FollowCommand(this, index, sub, data);
            if (index == CsRpdoIndex && sub == CsSlotCount)
            {
                // The last slot of the context sensitive receive PDO completes it.
                DecodeContextSensitivePdo();
            }
            if (sub != 0 || data.Length == 0)
            {
                return;
            }
            if (index == 0x6040 && data.Length >= 2)
            {
                UpdateStatusWord(BitConverter.ToUInt16(data, 0));
            }
            else if (index == 0x6060)
            {
                SetValue(0x6061, 0, data);
            }
            else if (index == 0x4040 && data.Length >= 2)
            {
                UpdateModuleStatus(BitConverter.ToUInt16(data, 0));
            }
            SimMotion.Of(this).OnWritten(index, data);
            SimCommissioning.Of(this).OnWritten(index);
        }

        /// <summary>
        /// The state machine of the bus modules: status word 0x4041 follows control word 0x4040.
        /// PSM, DAM, ACM (bits 0 standby, 1 power up, 2 operation enabled, 3 fault, 6 not ready): a
        /// rising edge of bit 0 powers up from standby, and powers down (device not ready) while powering
        /// up or in operation; power up and not ready pass on by themselves at the next update.
        /// SAB (bits 0 ready, 1 U aux, 2 operation enabled, 3 fault, 4 power up): the control word
        /// selects the state, 0x01 U aux disabled, 0x00 standby, 0x04 power up and then operation enabled.
        /// A rising edge of bit 7 clears a fault (Init, then standby).
        /// </summary>
        private void UpdateModuleStatus(ushort controlWord)
        {
            SimObject statusObj = GetObject(0x4041, 0);
            if (statusObj == null || GetObject(0x4040, 0) == null || statusObj.Value.Length < 2)
            {
                return;
            }
            ushort status = BitConverter.ToUInt16(statusObj.Value, 0);
            bool switchOnEdge = (controlWord & 0x01) != 0 && !m_moduleSwitchOnBit;
            bool clearErrorEdge = (controlWord & 0x80) != 0 && !m_moduleClearErrorBit;
            m_moduleSwitchOnBit = (controlWord & 0x01) != 0;
            m_moduleClearErrorBit = (controlWord & 0x80) != 0;

            const int Init = 0x00, Standby = 0x01, PowerUp = 0x03, OperationEnabled = 0x07, Fault = 0x08, NotReady = 0x40;
            const int SabUAuxDisabled = 0x01, SabStandby = 0x03, SabPowerUp = 0x13;
            int state = status & 0x5F;
            if ((state & Fault) != 0)
            {
                state = clearErrorEdge ? Init : state;
            }
            else if (String.Equals(DeviceType, "Sab", StringComparison.OrdinalIgnoreCase))
            {
                if ((controlWord & 0x01) != 0)
                {
                    state = SabUAuxDisabled;
                }
                else if ((controlWord & 0x04) != 0)
                {
                    state = state == SabStandby ? SabPowerUp : (state == SabPowerUp || state == OperationEnabled ? OperationEnabled : state);
                }
                else
                {
                    state = SabStandby;
                }
            }
            else if (state == Init || state == NotReady)
            {
                state = Standby;
            }
            else if (state == Standby)
            {
                state = switchOnEdge ? PowerUp : Standby;
            }
            else if (state == PowerUp || state == OperationEnabled)
            {
                state = switchOnEdge ? NotReady : OperationEnabled;
            }
            SetValue(0x4041, 0, BitConverter.GetBytes((ushort)((status & ~0x5F) | state)));
        }

        private bool m_moduleSwitchOnBit;
        private bool m_moduleClearErrorBit;

        /// <summary>
        /// Raises an emergency: error code into 0x1003, error register 0x1001, and the DS402 fault state.
        /// </summary>
        public void RaiseEmergency(ushort errorCode, byte errorRegister)
        {
            SetValue(0x1001, 0, new byte[] { errorRegister });
            SetValue(0x1003, 1, BitConverter.GetBytes((uint)errorCode));
            SetValue(0x1003, 0, new byte[] { 1 });
            SimObject statusObj = GetObject(0x6041, 0);
            if (statusObj != null)
            {
                ushort status = BitConverter.ToUInt16(statusObj.Value, 0);
                SetValue(0x6041, 0, BitConverter.GetBytes((ushort)((status & ~0x006F) | 0x0008)));
            }
            SimObject moduleStatus = GetObject(0x4041, 0);
            if (moduleStatus != null)
            {
                ushort status = BitConverter.ToUInt16(moduleStatus.Value, 0);
                SetValue(0x4041, 0, BitConverter.GetBytes((ushort)((status & ~0x005F) | 0x0008)));
            }
            EventHandler<SimEmergencyEventArgs> handler = Emergency;
            if (handler != null)
            {
                handler(this, new SimEmergencyEventArgs() { ErrorCode = errorCode, ErrorRegister = errorRegister, ManufacturerData = new byte[5] });
            }
        }

        #endregion

        #region NMT and heartbeat

        public SimNmtState State
        {
            get { return m_state; }
        }

        /// <summary>Heartbeat producer time in ms (0x1017), 0 when the node sends none.</summary>
        public ushort HeartbeatTime
        {
            get
            {
                SimObject obj = GetObject(0x1017, 0);
                return obj == null ? (ushort)0 : BitConverter.ToUInt16(obj.Value, 0);
            }
        }

        /// <summary>The heartbeat (or boot-up) message of the node: its NMT state byte.</summary>
        public byte[] HeartbeatMessage
        {
            get { return new byte[] { (byte)m_state }; }
        }

        public void Nmt(SimNmtCommand command)
        {
            switch (command)
            {
                case SimNmtCommand.Start:
                    SetState(SimNmtState.Operational);
                    break;
                case SimNmtCommand.Stop:
                    SetState(SimNmtState.Stopped);
                    break;
                case SimNmtCommand.EnterPreOperational:
                    SetState(SimNmtState.PreOperational);
                    break;
                case SimNmtCommand.EnterSafeOperational:
                    SetState(SimNmtState.SafeOperational);
                    break;
                case SimNmtCommand.EnterBoot:
                    SetState(SimNmtState.Boot);
                    break;
                case SimNmtCommand.EnterInitialisation:
                    SetState(SimNmtState.Initialisation);
                    break;
                case SimNmtCommand.ResetNode:
                case SimNmtCommand.ResetCommunication:
                    SetState(SimNmtState.Initialisation);
                    if (command == SimNmtCommand.ResetNode || m_restorePending)
                    {
                        lock (m_lock)
                        {
                            foreach (KeyValuePair<uint, byte[]> d in m_defaults)
                            {
                                if (command == SimNmtCommand.ResetNode || m_restorePending)
                                {
                                    m_objects[d.Key].Value = (byte[])d.Value.Clone();
                                }
                            }
                        }
                        m_restorePending = false;
                        UpdateStatusWord(0);
                        UpdateModuleStatus(0);
                    }
                    // Boot-up: after initialisation the node is pre-operational by itself, and reports the
                    // errors it comes up with.
                    CanIdAssigned = false;
                    SetState(SimNmtState.PreOperational);
                    m_errorHistory.RaisePowerOnErrors();
                    break;
            }
        }

        private void SetState(SimNmtState state)
        {
            SimNmtState old = m_state;
            m_state = state;
            Action<SimNode, SimNmtState, SimNmtState> handler = StateChanged;
            if (handler != null && old != state)
            {
                handler(this, old, state);
            }
        }

        #endregion

        #region PDO

        /// <summary>
        /// The mapped objects of a PDO mapping object (0x1600.. receive, 0x1A00.. transmit), each as
        /// (index, sub-index, bit length), read from the node's own dictionary.
        /// </summary>
        public IList<Tuple<ushort, byte, int>> GetMapping(ushort mappingIndex)
        {
            List<Tuple<ushort, byte, int>> result = new List<Tuple<ushort, byte, int>>();
            SimObject count = GetObject(mappingIndex, 0);
            if (count == null || count.Value.Length == 0)
            {
                return result;
            }
            for (byte i = 1; i <= count.Value[0]; i++)
            {
                SimObject entry = GetObject(mappingIndex, i);
                if (entry == null || entry.Value.Length < 4)
                {
                    break;
                }
                uint e = BitConverter.ToUInt32(entry.Value, 0);
                result.Add(Tuple.Create((ushort)(e >> 16), (byte)(e >> 8), (int)(e & 0xFF)));
            }
            return result;
        }

        /// <summary>
        /// Receive PDO: writes the bytes into the objects a mapping names, in order. Only in Operational.
        /// </summary>
        public bool ApplyPdo(IList<Tuple<ushort, byte, int>> mapping, byte[] data, int offset)
        {
            if (m_state != SimNmtState.Operational)
            {
                return false;
            }
            int position = offset;
            foreach (Tuple<ushort, byte, int> m in mapping)
            {
                int length = m.Item3 / 8;
                if (position + length > data.Length)
                {
                    break;
                }
                byte[] value = new byte[length];
                Array.Copy(data, position, value, 0, length);
                SetValue(m.Item1, m.Item2, value);
                FollowCommand(m.Item1, m.Item2, value);
                m_frequencyResponse.OnWritten(m.Item1, m.Item2, value);
                m_camSwitch.OnWritten(m.Item1, m.Item2, value);
                position += length;
            }
            return true;
        }

        /// <summary>
        /// Transmit PDO: the current values of the objects a mapping names, in order.
        /// </summary>
        public byte[] BuildPdo(IList<Tuple<ushort, byte, int>> mapping)
        {
            if (mapping.Any(m => m.Item1 == CsTpdoIndex))
            {
                EncodeContextSensitivePdo();
            }
            List<byte> data = new List<byte>();
            foreach (Tuple<ushort, byte, int> m in mapping)
            {
                int length = m.Item3 / 8;
                SimObject obj = GetObject(m.Item1, m.Item2);
                byte[] value = new byte[length];
                if (obj != null)
                {
                    Array.Copy(obj.Value, value, Math.Min(length, obj.Value.Length));
                }
                data.AddRange(value);
            }
            return data.ToArray();
        }

        #endregion

        #region Context sensitive PDO

        // The context sensitive PDOs of the firmware (POWERLINK): 36 bytes in nine 32-bit slots,
        // received in 0x5050/1-9 and sent from 0x5051/1-9. A fixed part carries the command words and
        // the context selector byte that chooses the layout of the rest. Entries are { index,
        // sub-index, byte offset, byte length }, as the Toolbox's layouts send and read them.
        private const ushort CsRpdoIndex = 0x5050;
        private const ushort CsTpdoIndex = 0x5051;
        private const byte CsSlotCount = 9;

        private static readonly int[][] DriveRpdoFixedPart = { new[] { 0x6040, 0, 0, 2 }, new[] { 0x6060, 0, 3, 1 } };
        private const int DriveSelectorOffset = 2;
        private static readonly Dictionary<int, int[][]> DriveRpdoContexts = new Dictionary<int, int[][]>()
        {
            { 0x00, new[] { new[] { 0x607A, 0, 4, 4 }, new[] { 0x6081, 0, 8, 4 }, new[] { 0x6083, 0, 12, 4 }, new[] { 0x6084, 0, 16, 4 }, new[] { 0x60F2, 0, 20, 2 } } },
            { 0x01, new[] { new[] { 0x60FF, 0, 4, 4 }, new[] { 0x6083, 0, 8, 4 }, new[] { 0x6084, 0, 12, 4 } } },
            { 0x02, new[] { new[] { 0x6071, 0, 4, 2 }, new[] { 0x6087, 0, 8, 4 } } },
            { 0x04, new[] { new[] { 0x6098, 0, 4, 1 }, new[] { 0x6099, 1, 8, 4 }, new[] { 0x6099, 2, 12, 4 }, new[] { 0x609A, 0, 16, 4 } } },
            { 0x0B, new[] { new[] { 0x3840, 1, 4, 2 }, new[] { 0x3840, 2, 6, 2 }, new[] { 0x3840, 3, 8, 2 }, new[] { 0x3840, 4, 10, 2 },
                new[] { 0x3808, 0, 12, 2 }, new[] { 0x3802, 0, 16, 4 }, new[] { 0x3804, 0, 20, 4 } } },
            { 0x0C, new[] { new[] { 0x3800, 0, 4, 8 } } }
        };
        private static readonly int[][] DriveTpdo = { new[] { 0x6041, 0, 0, 2 }, new[] { 0x6061, 0, 2, 1 }, new[] { 0x6064, 0, 4, 4 },
            new[] { 0x606C, 0, 8, 4 }, new[] { 0x6077, 0, 12, 2 }, new[] { 0x603F, 0, 14, 2 } };

        private static readonly int[][] ModuleRpdoFixedPart = { new[] { 0x5040, 0, 0, 1 }, new[] { 0x4040, 0, 2, 2 } };
        private const int ModuleSelectorOffset = 1;
        private static readonly Dictionary<int, int[][]> ModuleRpdoContexts = new Dictionary<int, int[][]>()
        {
            { 0x01, new[] { new[] { 0x400B, 1, 4, 1 }, new[] { 0x400B, 2, 5, 1 }, new[] { 0x400B, 3, 6, 1 } } }
        };
        private static readonly int[][] ModuleTpdo = { new[] { 0x5041, 0, 0, 1 }, new[] { 0x4041, 0, 2, 2 }, new[] { 0x503F, 0, 4, 2 },
            new[] { 0x5FFE, 0, 6, 2 }, new[] { 0x2001, 0, 8, 4 }, new[] { 0x2013, 0, 12, 2 } };

        private bool IsDs402Device
        {
            get { return GetObject(0x6040, 0) != null; }
        }

        /// <summary>
        /// Takes the objects of the received context sensitive PDO over, as written commands.
        /// </summary>
        private void DecodeContextSensitivePdo()
        {
            byte[] pdo = new byte[CsSlotCount * 4];
            for (byte slot = 1; slot <= CsSlotCount; slot++)
            {
                SimObject obj = GetObject(CsRpdoIndex, slot);
                if (obj != null)
                {
                    Array.Copy(obj.Value, 0, pdo, (slot - 1) * 4, Math.Min(4, obj.Value.Length));
                }
            }
            bool drive = IsDs402Device;
            int[][] context;
            (drive ? DriveRpdoContexts : ModuleRpdoContexts).TryGetValue(pdo[drive ? DriveSelectorOffset : ModuleSelectorOffset], out context);
            foreach (int[] entry in (drive ? DriveRpdoFixedPart : ModuleRpdoFixedPart).Concat(context ?? new int[0][]))
            {
                if (GetObject((ushort)entry[0], (byte)entry[1]) != null)
                {
                    byte[] value = new byte[entry[3]];
                    Array.Copy(pdo, entry[2], value, 0, entry[3]);
                    SetValue((ushort)entry[0], (byte)entry[1], value);
                    FollowCommand((ushort)entry[0], (byte)entry[1], value);
                    m_frequencyResponse.OnWritten((ushort)entry[0], (byte)entry[1], value);
                    m_camSwitch.OnWritten((ushort)entry[0], (byte)entry[1], value);
                }
            }
        }

        /// <summary>
        /// Fills the context sensitive transmit PDO slots from the current values of its objects.
        /// </summary>
        private void EncodeContextSensitivePdo()
        {
            byte[] pdo = new byte[CsSlotCount * 4];
            foreach (int[] entry in IsDs402Device ? DriveTpdo : ModuleTpdo)
            {
                SimObject obj = GetObject((ushort)entry[0], (byte)entry[1]);
                if (obj != null)
                {
                    Array.Copy(obj.Value, 0, pdo, entry[2], Math.Min(entry[3], obj.Value.Length));
                }
            }
            for (byte slot = 1; slot <= CsSlotCount; slot++)
            {
                SetValue(CsTpdoIndex, slot, pdo.Skip((slot - 1) * 4).Take(4).ToArray());
            }
        }

        #endregion

        #region File store

        private static string FileKey(string name)
        {
            return name.Replace('\\', '/').TrimStart('/');
        }

        /// <summary>
        /// Stores a file (e.g. DSP/fs/Switches.dcs, a firmware image). False in Initialisation/Stopped.
        /// </summary>
        public bool PutFile(string name, byte[] data)
        {
            if (m_state == SimNmtState.Initialisation || m_state == SimNmtState.Stopped)
            {
                return false;
            }
            lock (m_files)
            {
                m_files[FileKey(name)] = (byte[])data.Clone();
            }
            SimFirmwarePackage.Install(this, FileKey(name), data);
            return true;
        }

        /// <summary>
        /// Reads a stored file. False when there is none of that name.
        /// </summary>
        public bool GetFile(string name, out byte[] data)
        {
            lock (m_files)
            {
                byte[] stored;
                if (m_state != SimNmtState.Initialisation && m_state != SimNmtState.Stopped && m_files.TryGetValue(FileKey(name), out stored))
                {
                    data = (byte[])stored.Clone();
                    return true;
                }
            }
            data = null;
            return false;
        }

        public IEnumerable<string> FileNames
        {
            get
            {
                lock (m_files)
                {
                    return m_files.Keys.ToList();
                }
            }
        }

        #endregion

        public override string ToString()
        {
            return String.Format("{0} @ {1} (0x{2:X3})", DeviceType, NodeId, ApplicationTypeCode);
        }
    }
}
