/*
 * Tracks the run state of one SAB device per SabDevice, turns control requests into process-data
 * messages, and runs the ID-assignment service for devices that support it. Value events for the
 * status word are decoded into bits and mapped to a state; a change of state raises events and,
 * for the error state, triggers a read of the error code, which is then logged. A transition
 * request picks a command from the current state and sends its control word, and leaving the error
 * state also starts a background follow-up. SabDeviceAssignment drives the assignment object
 * through synchronous reads and writes, polling its state while busy, and DeviceInfo parses the
 * per-device data block it returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.BusinessLogic.SabControl;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.SabControl
{
    /// <summary>
    /// Instances come only from GetSabControl, one per device, and live until that device is
    /// removed from the DeviceManager. Each instance listens for value events on its device's
    /// control word, status word and error code, and for online-state changes.
    /// </summary>
    public class SabControl : DeviceControl, IOdeValueChangedEventListener
    {
        #region Public enums

        /// <summary>
        /// Fixed control words sent by the recovery step in ExecuteCommand. StandBy has no bits
        /// set, DisableUAux sets bit 0, EnableUdc sets bit 2 and ClearError sets bit 7.
        /// </summary>
        public static class SabControlWords
        {
            public static readonly IControlWord StandBy = new ControlWord(0x00);

            public static readonly IControlWord DisableUAux = new ControlWord(0x01);

            public static readonly IControlWord EnableUdc = new ControlWord(0x04);

            public static readonly IControlWord ClearError = new ControlWord(0x80);
        }

        #endregion

        #region Public structures

        /// <summary>
        /// Both words are 16 bits wide, so GetBytes yields 16 / 8 = 2 bytes and each bit index must
        /// be in 0..15.
        /// </summary>
        public const int CONTROL_WORD_BIT_COUNT = 0x10;
        public const int STATUS_WORD_BIT_COUNT = 0x10;

        #endregion

        #region Private interface

        /// <summary>
        /// Holds a control word as 16 booleans, with index 0 as the least significant bit. It can
        /// be filled from a raw ushort and turned back into one, or into a bus message.
        /// </summary>
        internal class ControlWord : IControlWord
        {
            #region Class members

            private bool[] m_bits;

            #endregion

            #region Public interface

            public ControlWord()
                : this(0)
            { }

            /// <summary>
            /// For example, new ControlWord(0x0081) sets bits 0 and 7 and clears the rest.
            /// </summary>
            internal ControlWord(ushort value)
            {
                m_bits = new bool[CONTROL_WORD_BIT_COUNT];
                ReadODValue(value);
            }

            #region Control Word

            /// <summary>
            /// This is the reverse of ReadODValue: the 16 bits are packed into two bytes, which
            /// BitConverter reads back in host byte order, so 0x0081 round-trips to 0x0081.
            /// </summary>
            public ushort ToODValue()
            {
                return BitConverter.ToUInt16(GetBytes(), 0);
            }
            /// <summary>
            /// BitArray places bit i at bit (i % 8) of byte (i / 8), so bits 0..7 form the first
            /// byte and bits 8..15 the second.
            /// </summary>
            public byte[] GetBytes()
            {
                var bitArray = new System.Collections.BitArray(m_bits);
                var returnValue = new byte[m_bits.Length / 8];
                bitArray.CopyTo(returnValue, 0);
                return returnValue;
            }

            #endregion

            #region IWord Members

            public int BitCount
            {
                get
                {
                    return CONTROL_WORD_BIT_COUNT;
                }
            }

            /// <summary>
            /// Indices outside 0..15 throw IndexOutOfRangeException on both read and write rather
            /// than reaching the array.
            /// </summary>
            public bool this[int index]
            {
                get
                {
                    if (index >= BitCount || index < 0)
                        throw new System.IndexOutOfRangeException();

                    return m_bits[index];
                }
                set
                {
                    if (index >= BitCount || index < 0)
                        throw new System.IndexOutOfRangeException();

                    m_bits[index] = value;
                }
            }

            public Message ToMessage()
            {
                return ToMessage(BusManager.Instance.CurrentBusType);
            }

            /// <summary>
            /// Only EPL and EtherCAT have a PDO value container here. The two word bytes are stored
            /// under the control-word index as the message data.
            /// </summary>
            public Message ToMessage(enumBusType busType)
            {
                Message returnValue = new Message();

                ContextSensitivePdo.IPdoOutValues pdoValues = null;

                switch (busType)
                {
                    case enumBusType.EplBus:
                        pdoValues = new EPL.EplPdoOutValues();
                        break;
                    case enumBusType.EtherCATBus:
                        pdoValues = new EC.EcPdoOutValues(false);
                        break;
                }

                // For any other bus type the message goes back without data set.
                if (pdoValues != null)
                {
                    pdoValues.SetValue(new ODMultiplexer(ControlWordIndex), GetBytes());

                    returnValue.data = pdoValues;
                }

                return returnValue;
            }

            public void CopyTo(bool[] array)
            {
                m_bits.CopyTo(array, 0);
            }

            #endregion

            /// <summary>
            /// BitConverter.GetBytes gives the two bytes in host order, and BitArray expands them
            /// low bit first, so 0x0004 sets only m_bits[2]. CopyTo writes all 16 entries, so no
            /// bit from the previous value survives.
            /// </summary>
            public void ReadODValue(ushort value)
            {
                var bits = new System.Collections.BitArray(BitConverter.GetBytes(value));

                m_bits.Initialize();
                bits.CopyTo(m_bits, 0);
            }

            #endregion
        }

        /// <summary>
        /// Read-only view of the device status word. Its raw bits are refreshed from value events,
        /// and the named properties pick out single bits.
        /// </summary>
        internal class StatusWord : IWord
        {
            #region Class members

            private bool[] m_bits;

            #endregion

            #region Public interface

            public StatusWord(ushort value)
            {
                m_bits = new bool[STATUS_WORD_BIT_COUNT];
                ReadODValue(value);
            }

            #region IWord Members

            public int BitCount
            {
                get
                {
                    return STATUS_WORD_BIT_COUNT;
                }
            }

            public bool this[int index]
            {
                get
                {
                    if (index >= BitCount || index < 0)
                        throw new System.IndexOutOfRangeException();

                    return m_bits[index];
                }
                set
                {
                    if (index >= BitCount || index < 0)
                        throw new System.IndexOutOfRangeException();

                    m_bits[index] = value;
                }
            }

            public Message ToMessage()
            {
                return ToMessage(BusManager.Instance.CurrentBusType);
            }

            public Message ToMessage(enumBusType busType)
            {
                // Any bus type yields a message with no data set, so a status word has no outgoing
                // content.
                return new Message();
            }

            public void CopyTo(bool[] array)
            {
                m_bits.CopyTo(array, 0);
            }

            #endregion

            public void ReadODValue(ushort value)
            {
                var bits = new System.Collections.BitArray(BitConverter.GetBytes(value));

                m_bits.Initialize();
                bits.CopyTo(m_bits, 0);
            }

            /// <summary>
            /// For example, a raw status of 0x8005 sets bits 15, 2 and 0, so MainsApplied,
            /// OperationEnabled and ReadyToSwitchOn are true and all the other flags are false.
            /// </summary>
            public bool MainsApplied { get { return m_bits[15]; } }
            public bool RemoteControlled { get { return m_bits[9]; } }
            public bool Warning { get { return m_bits[7]; } }
            public bool VoltageEnabled { get { return m_bits[4]; } }
            public bool Fault { get { return m_bits[3]; } }
            public bool OperationEnabled { get { return m_bits[2]; } }
            public bool UAuxEnabled { get { return m_bits[1]; } }
            public bool ReadyToSwitchOn { get { return m_bits[0]; } }

            #endregion
        }

        #endregion

        #region Class members

        /// <summary>
        /// Object dictionary indices for the control word, status word and error code.
        /// OnValueUpdated switches on the first two of these, which is why they are compile-time
        /// constants.
        /// </summary>
        private const ushort ControlWordIndex = 0x4040;
        private const ushort StatusWordIndex = 0x4041;
        private const ushort ErrorCodeIndex = 0x503F;

        /// <summary>
        /// Shared by every instance. It is used both to register for error-code events and to read
        /// or reset the error code.
        /// </summary>
        private static ODMultiplexer errorCodeMux = new ODMultiplexer(ErrorCodeIndex);

        private ODEBasic m_controlWordEntry;
        private ODEBasic m_statusWordEntry;

        private static object staticSyncLock = new object();
        /// <summary>
        /// Registry of one control per device, guarded by staticSyncLock. Entries are added in
        /// GetSabControl and disposed and removed in Instance_DeviceRemoved.
        /// </summary>
        private static Dictionary<SabDevice, SabControl> currentControls = new Dictionary<SabDevice, SabControl>();

        private SabDeviceAssignment m_sabAssignment = null;

        #endregion
        #region Class constructor/destructor

        /// <summary>
        /// Runs once, before first use of the type, so device removal is watched no matter how many
        /// controls are later created.
        /// </summary>
        static SabControl()
        {
            DeviceManager.Instance.DeviceRemoved += new DeviceManager.DeviceRemovedEventHandler(Instance_DeviceRemoved);
        }

        /// <summary>
        /// Events for devices other than SabDevice are ignored. Disposing before removal detaches
        /// the control's listeners, so a removed device stops reaching a control that is no longer
        /// reachable through the registry.
        /// </summary>
        private static void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e)
        {
            var device = e.device as SabDevice;
            if (device != null)
            {
                lock (staticSyncLock)
                {
                    if (currentControls.ContainsKey(device))
                    {
                        currentControls[device].Dispose();
                        currentControls.Remove(device);
                    }
                }
            }
        }

        public static bool IsSabControlInitialized(SabDevice device)
        {
            lock (staticSyncLock)
            {
                return currentControls.ContainsKey(device);
            }
        }

        /// <summary>
        /// Returns the existing control or creates one under the lock, so two callers for the same
        /// device get the same instance. A null device gives null without touching the registry.
        /// </summary>
        public static SabControl GetSabControl(SabDevice device)
        {
            if (device == null)
            {
                return null;
            }

            lock (staticSyncLock)
            {
                if (!currentControls.ContainsKey((device)))
                {
                    currentControls.Add(device, new SabControl(device));
                }

                return currentControls[device];
            }
        }

        /// <summary>
        /// Starts in the Undefined state with control word 0x0001 (bit 0 set) and an all-clear
        /// status word. The real state is only known after the first status-word value arrives.
        /// </summary>
        private SabControl(SabDevice device)
            : base()
        {
            Device = device;

            IsDisposed = false;

            CurrentState = DriveState.DriveStatesInternal.Undefined;
            CurrentControlWord = new ControlWord(0x0001);
            CurrentStatusWord = new StatusWord(0x0000);

            device.TryGetParameter(new ODMultiplexer(StatusWordIndex, 0), out m_statusWordEntry);
            device.TryGetParameter(new ODMultiplexer(ControlWordIndex, 0), out m_controlWordEntry);

            AddEventListeners();

            // The handler reads the status word only when the state is online. A device that is
            // still going online gets no read here and waits for its later online-state event.
            if (device.State == OnlineState.online || device.State == OnlineState.goingOnline)
            {
                Instance_DeviceOnlineStateChanged(this, new DeviceManager.DeviceEventArgs(Device));
            }
        }

        private void AddEventListeners()
        {
            Device.AddEventListener(m_controlWordEntry.Multiplexer, this);
            Device.AddEventListener(m_statusWordEntry.Multiplexer, this);
            // This subscribes to a DeviceManager event that fires for every device, so the handler
            // filters by device itself.
            DeviceManager.Instance.DeviceOnlineStateChanged += new DeviceManager.DeviceOnlineStateChangedEventHandler(Instance_DeviceOnlineStateChanged);
            Device.AddEventListener(errorCodeMux, this);
        }

        private void RemoveEventListeners()
        {
            Device.RemoveEventListener(m_controlWordEntry.Multiplexer, this);
            Device.RemoveEventListener(m_statusWordEntry.Multiplexer, this);
            DeviceManager.Instance.DeviceOnlineStateChanged -= new DeviceManager.DeviceOnlineStateChangedEventHandler(Instance_DeviceOnlineStateChanged);
            Device.RemoveEventListener(errorCodeMux, this);
        }

        /// <summary>
        /// Ignores calls after Dispose, with null arguments, or for other devices.
        /// </summary>
        private void Instance_DeviceOnlineStateChanged(object sender, DeviceManager.DeviceEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            if (e == null)
            {
                return;
            }

            if (Device != e.device)
            {
                return;
            }

            // The read produces a status-word value event, which is what moves CurrentState off
            // Undefined.
            if (e != null && e.device.State == OnlineState.online)
            {
                Device.Read(m_statusWordEntry.Multiplexer, 0); // initial reading is needed
            }
        }

        #endregion
        #region Overrides

        #region Public properties

        public event StateChangedEventHandler StateChanged;
        public static event StateChangedEventHandler SabStateChanged;

        #endregion
        #region Public properties

        public override Color StatusColor
        {
            get
            {
                return CurrentState.StateColor;
            }
        }

        /// <summary>
        /// Only application type code 0x0410 reports support. 0x0420 and every other code report
        /// none, which makes IdAssignment return null.
        /// </summary>
        public bool SupportsIdAssignment
        {
            get
            {
                switch (Device.FirmwareVersion.ApplicationTypeCode)
                {
                    case 0x0410:
                        return true;
                    case 0x0420:
                        return false;
                    default:
                        return false;
                }
            }
        }

        #region IDriveControl Members

        private object m_assignmentLock = new object();
        private readonly object m_statusLock = new object();
        /// <summary>
        /// The assignment helper is created lazily, once, under m_assignmentLock, and is kept until
        /// Dispose. While SupportsIdAssignment is false this property returns null.
        /// </summary>
        public SabDeviceAssignment IdAssignment
        {
            get
            {
                if (SupportsIdAssignment)
                {
                    lock (m_assignmentLock)
                    {
                        if (m_sabAssignment == null)
                        {
                            m_sabAssignment = new SabDeviceAssignment(this);
                        }
                    }
                    
                    return m_sabAssignment;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
        public SabDevice Device { get; private set; }
        public FactorGroup FactorGroup { get; private set; }
        #endregion

        #region State machine

        /// <summary>
        /// The state is derived from the whole status word. ChangeState runs only when the derived
        /// state differs from the current one, so repeated identical values raise no events.
        /// </summary>
        private void ProcessStatusWord(StatusWord word)
        {
            var newState = SabState.SabStatesInternal.GetSabStateFromStatusWord(word);

            if (newState != CurrentState)
            {
                ChangeState(newState);
            }
        }

        /// <summary>
        /// The state is stored before the events fire, so handlers that read CurrentState see the
        /// new value. Each event carries both the old and the new state.
        /// </summary>
        private void ChangeState(IDeviceState state)
        {
            var oldState = CurrentState;

            CurrentState = state;

            // Entering the error state requests the error code, whose value event is logged in
            // OnValueUpdated. Every other state resets the local error-code entry to its default.
            if (CurrentState.StateId == SabStates.Error.StateId)
            {
                Device.Read(errorCodeMux, 0);
            }
            else
            {
                Device.ResetToDefaultValue(errorCodeMux);
            }

            // The instance event reaches listeners of this device only. The static event reaches
            // listeners for all SAB devices.
            if (StateChanged != null)
            {
                StateChanged(this, new StateChangedEventArgs(Device, oldState, CurrentState));
            }

            if (SabStateChanged != null)
            {
                SabStateChanged(this, new StateChangedEventArgs(Device, oldState, CurrentState));
            }
        }

        /// <summary>
        /// Returns false when the device is not online or when the current state has no command
        /// toward the target. True means the control word was sent, not that the device reached the
        /// state.
        /// </summary>
        public bool TransitionToState(IDeviceState state)
        {
            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
            {
                return false;
            }

            ICommand cmd = CurrentState.GetCommand(state);

            if (cmd == null)
            {
                return false;
            }

            ExecuteCommand(cmd);

            return true;
        }

        /// <summary>
        /// The command's control word becomes CurrentControlWord and is sent right away as process
        /// data.
        /// </summary>
        protected override void ExecuteCommand(ICommand cmd)
        {
            CurrentControlWord = cmd.GetControlWord(null) as IControlWord;

            Message msg = CurrentControlWord.ToMessage();

            Device.SendPdo(msg);

            // When the transition starts in the error state, a pool thread watches for the state
            // that follows and sends the matching steady control word. This thread shares
            // CurrentControlWord with the caller.
            if (cmd.Transition.InputState == SabStates.Error)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(o =>
                {
                    // The budget starts at 1500 and drops by 10 per 10 ms sleep while it stays at
                    // 0 or above. That gives 151 checks, about 1.5 seconds, before giving up.
                    int tryCount = 1500;
                    bool pdoSent = false;

                    while (tryCount >= 0)
                    {
                        if (CurrentState.StateId == SabStates.Standby.StateId)
                        {
                            CurrentControlWord.ReadODValue(SabControlWords.StandBy.ToODValue());

                            msg = CurrentControlWord.ToMessage();
                            Device.SendPdo(msg);
                            pdoSent = true;
                            break;
                        }
                        else if (CurrentState.StateId == SabStates.UAuxDisabled.StateId)
                        {
                            CurrentControlWord.ReadODValue(SabControlWords.DisableUAux.ToODValue());

                            msg = CurrentControlWord.ToMessage();
                            Device.SendPdo(msg);
                            pdoSent = true;
                            break;
                        }

                        tryCount -= 10;
                        System.Threading.Thread.Sleep(10);
                    }

                    // This path runs when neither Standby nor UAuxDisabled was seen in time.
                    if (!pdoSent)
                    {
                        // Default behavior: try to clear all control word bits..
                        WordOperations.AND(CurrentControlWord, new ControlWord((ushort)0));
                        msg = CurrentControlWord.ToMessage();
                        Device.SendPdo(msg);
                    }
                });
            }
        }

        #endregion
        #region Event handling

        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if (e == null)
            {
                return;
            }

            // Only the status-word and error-code indices are handled. Events for the control
            // word, which this instance also listens to, fall through with no effect.
            switch ((ushort)(e.Multiplexer.Index))
            {
                case StatusWordIndex:
                    // Status word events are assumed to carry ushort values. Any other T makes the
                    // as-cast yield null and the dereference throws.
                    // Value events run on pool threads in any order; one at a time, the last
                    // StateChanged raised names the state that is kept.
                    lock (m_statusLock)
                    {
                        CurrentStatusWord.ReadODValue((ushort)((object)e as ODEventArgs<ushort>).Value);
                        ProcessStatusWord((StatusWord)CurrentStatusWord);
                    }
                    break;
                // Error-code values are only logged while the state is Error. Non-zero codes are
                // written out, and a zero code produces no output.
                case ErrorCodeIndex:
                    if (CurrentState.StateId == SabStates.Error.StateId)
                    {
                        var error = (ODEventArgs<ushort>)((object)e as ODEventArgs<ushort>);

                        if (error.Value > 0)
                        {
                            string message = "Alarm on {1}: {0} - {2}.";

                            // The code is printed as four upper-case hex digits, so 0x2310 reads
                            // "Alarm on <device>: 2310 - <definition>.", with the definition taken
                            // from the device's emergency-code table.
                            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, message, error.Value.ToString("X4"), Device.ToString(), Device.GetEmergencyCodeDefinition(error.Value));
                        }
                    }
                    break;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// A second call returns at once. Listeners are detached before the assignment helper is
        /// disposed, and IsDisposed is set last, which also stops the online-state handler.
        /// </summary>
        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            RemoveEventListeners();

            lock (m_assignmentLock)
            {
                if (m_sabAssignment != null)
                {
                    m_sabAssignment.Dispose();
                    m_sabAssignment = null;
                }
            }

            IsDisposed = true;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Device data parsed from the 256-byte block read from the assignment object. new DeviceInfo()
    /// leaves IsValid false, and callers use that to mean "no device data".
    /// </summary>
    public struct DeviceInfo
    {
        private int m_index;
        private bool m_isValid;

        public byte Id; //1
        public uint DeviceType; //4
        public char[] ManufactDevName; //40 char
        public char[] ManufactHwVers; //32 char
        public char[] ManufactSwVers; //32 char
        public uint VendorId; //4
        public uint ProductCode; //4
        public uint RevisionNumber; //4
        public uint SerialNumber; //4
        public char[] HostName; //20 char
        public byte[] MacAddress; //8 byte

        public int Index { get { return m_index; } }
        public bool IsValid { get { return m_isValid; } }
        /// <summary>
        /// Each byte became one char, so NUL padding is turned into spaces and trimmed. A name
        /// padded with zeros to 40 bytes therefore yields just its text.
        /// </summary>
        public string ManufactDevNameString { get { return new string(ManufactDevName).Replace('\0', ' ').Trim(); } }
        public string ManufactHwVersString { get { return new string(ManufactHwVers).Replace('\0', ' ').Trim(); } }
        public string ManufactSwVersString { get { return new string(ManufactSwVers).Replace('\0', ' ').Trim(); } }
        public string HostNameString { get { return new string(HostName).Replace('\0', ' ').Trim(); } }
        /// <summary>
        /// Only the first 6 of the 8 stored bytes are printed, each as two hex digits joined by
        /// '-'. For example, bytes 00 0A 1B 2C 3D 4E give "00-0A-1B-2C-3D-4E" once the trailing
        /// dash is removed.
        /// </summary>
        public string MacAddressString
        {
            get
            {
                StringBuilder returnValue = new StringBuilder();

                for (int i = 0; i < 6; i++)
                {
                    returnValue.Append(MacAddress[i].ToString("X2"));
                    returnValue.Append('-');
                }
                returnValue.Remove(returnValue.Length - 1, 1);
                return returnValue.ToString();
            }
        }

        /// <summary>
        /// Any block other than exactly 0x100 bytes gives an invalid entry with index -1, zero
        /// numbers and empty arrays.
        /// </summary>
        internal DeviceInfo(int index, byte[] objectData)
        {
            if (objectData == null || objectData.Length != 0x100)
            {
                m_index = -1;
                m_isValid = false;

                Id = 0;
                DeviceType = 0;
                ManufactDevName = new char[0];
                ManufactHwVers = new char[0];
                ManufactSwVers = new char[0];
                VendorId = 0;
                ProductCode = 0;
                RevisionNumber = 0;
                SerialNumber = 0;
                HostName = new char[0];
                MacAddress = new byte[0];

                return;
            }

            m_index = index;
            ManufactDevName = new char[40];
            ManufactHwVers = new char[32];
            ManufactSwVers = new char[32];
            HostName = new char[20];
            MacAddress = new byte[8];

            // The fields are laid out as follows: device type at offset 0, device name at 4 (40
            // bytes), hardware version at 44 (32), software version at 76 (32), then vendor,
            // product, revision and serial at 108, 112, 116 and 120. The ID follows at 124, the
            // host name at 128 (20) and the MAC at 148 (8). Bytes from 156 on are not read.
            DeviceType = BitConverter.ToUInt32(objectData, 0);
            int offset = 4;

            for (int i = 0; i < 40; i++)
            {
                ManufactDevName[i] = (char)objectData[i + offset];
            }
            offset += 40;

            for (int i = 0; i < 32; i++)
            {
                ManufactHwVers[i] = (char)objectData[i + offset];
            }
            offset += 32;

            for (int i = 0; i < 32; i++)
            {
                ManufactSwVers[i] = (char)objectData[i + offset];
            }
            offset += 32;

            VendorId = BitConverter.ToUInt32(objectData, offset);
            offset += 4;

            ProductCode = BitConverter.ToUInt32(objectData, offset);
            offset += 4;

            RevisionNumber = BitConverter.ToUInt32(objectData, offset);
            offset += 4;

            SerialNumber = BitConverter.ToUInt32(objectData, offset);
            offset += 4;

            // The ID occupies four bytes, but only the low byte is kept by the cast, so a stored
            // 0x00000107 becomes 0x07.
            Id = (byte)BitConverter.ToUInt32(objectData, offset);
            offset += 4;

            for (int i = 0; i < 20; i++)
            {
                HostName[i] = (char)objectData[i + offset];
            }
            offset += 20;

            for (int i = 0; i < 8; i++)
            {
                MacAddress[i] = objectData[i + offset];
            }

            m_isValid = true;
        }
    }

    /// <summary>
    /// Pairs a transition with the control word that performs it. The word can be set but not read
    /// back directly.
    /// </summary>
    internal class SabCommand : ICommand
    {
        #region ICommand Members

        public ITransition Transition { get; set; }
        public IControlWord ControlWord { private get; set; }

        /// <summary>
        /// The mode argument is ignored. Callers get the result of WordOperations.Clone applied to
        /// the stored word.
        /// </summary>
        public IControlWord GetControlWord(IDeviceMode mode)
        {
            return WordOperations.Clone(ControlWord) as IControlWord;
        }

        public string Name { get; set; }

        #endregion
    }

    /// <summary>
    /// Runs ID assignment on a line through sub-indices of object 0x400B. Each procedure first
    /// enters service mode, then steps through devices with NextDevice, and most end by stepping
    /// until NextDevice fails. All calls are synchronous and block the calling thread while they
    /// poll.
    /// </summary>
    public class SabDeviceAssignment : IOdeValueChangedEventListener, IDisposable
    {
        #region Constants

        private const ushort EplIdAssignmentIndex = 0x400B;

        #endregion

        #region Multiplexers

        /// <summary>
        /// Sub-indices of 0x400B: 1 is the state, 2 the line, 3 the start ID, 4 the ID to assign, 5
        /// the error code, 7 the device-info block and 8 the command.
        /// </summary>
        private static ODMultiplexer EplIdAssignmentStateMux = new ODMultiplexer(EplIdAssignmentIndex, 1);
        private static ODMultiplexer EplIdAssignmentLineMux = new ODMultiplexer(EplIdAssignmentIndex, 2);
        private static ODMultiplexer EplIdAssignmentStartIdMux = new ODMultiplexer(EplIdAssignmentIndex, 3);
        private static ODMultiplexer EplIdAssignmentAssignIdMux = new ODMultiplexer(EplIdAssignmentIndex, 4);
        private static ODMultiplexer EplIdAssignmentErrorMux = new ODMultiplexer(EplIdAssignmentIndex, 5);
        private static ODMultiplexer EplIdAssignmentDevInfoMux = new ODMultiplexer(EplIdAssignmentIndex, 7);
        private static ODMultiplexer EplIdAssignmentCommandMux = new ODMultiplexer(EplIdAssignmentIndex, 8);

        #endregion
        #region Private members

        private readonly SabDevice m_device;
        /// <summary>
        /// Values written to the command sub-index 8 through SetCommand.
        /// </summary>
        private enum EplIdAssignmentCommand : uint
        {
            NoCommand = 0,
            EnterServiceMode = 1,
            NextDevice = 2,
            AssignCurrentId = 3,
            GetCurrentInfo = 4,
            AutoAssignLine = 5
        };

        #endregion
        #region EVENTS

        public delegate void IdAssignmentStateChangedDelegate(Object sender, SabDeviceAssignmentState state);
        public event IdAssignmentStateChangedDelegate IdAssignmentStateChanged;
        #endregion

        internal SabDeviceAssignment(SabControl sabControl)
        {
            m_device = sabControl.Device;
            RegisterEventHandlers();
        }

        private void RegisterEventHandlers()
        {
            m_device.AddEventListener(EplIdAssignmentStateMux, this);
        }

        private void UnregisterEventHandlers()
        {
            m_device.RemoveEventListener(EplIdAssignmentStateMux, this);

            // Dropping all subscribers means no state event can reach old handlers after Dispose.
            IdAssignmentStateChanged = null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            UnregisterEventHandlers();
        }
        #endregion

        #region IOdeValueChangedEventListener Members

        /// <summary>
        /// Only sub-index 1 of 0x400B raises the event. Its value is read as a uint and cast to
        /// SabDeviceAssignmentState.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if (e.Multiplexer.Index == EplIdAssignmentIndex && e.Multiplexer.Subindex == 1)
            {
                if (IdAssignmentStateChanged != null)
                {
                    IdAssignmentStateChanged(this, (SabDeviceAssignmentState)((object)e as ODEventArgs<uint>).Value);
                }
            }
        }

        #endregion

        /// <summary>
        /// Starts an asynchronous read of the state. The result arrives through OnValueUpdated as
        /// an IdAssignmentStateChanged event, and nothing happens while the device is offline.
        /// </summary>
        public void Update()
        {
            if (DeviceManager.Instance.DeviceOnlineState(m_device) != OnlineState.online)
            {
                return;
            }

            m_device.Read(EplIdAssignmentStateMux, 0);
        }

        /// <summary>
        /// Every get performs a synchronous device read, so each check in the polling loops is a
        /// round trip to the device.
        /// </summary>
        public SabDeviceAssignmentState AssignmentState
        {
            get
            {
                uint value;
                m_device.ReadSync(EplIdAssignmentStateMux, out value);
                return (SabDeviceAssignmentState)value;
            }
        }

        private uint EplIdAssignmentLine
        {
            get
            {
                uint value;
                m_device.ReadSync(EplIdAssignmentLineMux, out value);
                return value;
            }
            set
            {
                m_device.WriteSync(EplIdAssignmentLineMux, value);
            }
        }

        private uint EplIdAssignmentErrorCode
        {
            get
            {
                uint value;
                m_device.ReadSync(EplIdAssignmentErrorMux, out value);
                return value;
            }
        }

        /// <summary>
        /// True only when the device write returns status 0.
        /// </summary>
        private bool SetCommand(EplIdAssignmentCommand cmd)
        {
            return m_device.WriteSync(EplIdAssignmentCommandMux, (uint)cmd) == 0;
        }

        /// <summary>
        /// Waits while busy for up to 10000 ms in 20 ms steps, then selects the line and sends the
        /// command. The caller gets false on timeout or a failed command write.
        /// </summary>
        private bool EnterServiceMode(uint lineIndex)
        {
            int timeout = 10000;
            for (; AssignmentState == SabDeviceAssignmentState.Busy && timeout >= 0; timeout -= 20)
            {
                System.Threading.Thread.Sleep(20);
            }

            // The loop leaves with the budget at -20 on timeout. A wait that ends with the budget
            // at exactly 0 also counts as timed out, even if the last poll found the state no
            // longer busy.
            if (timeout <= 0)
            {
                return false;
            }

            EplIdAssignmentLine = lineIndex;
            return SetCommand(EplIdAssignmentCommand.EnterServiceMode);
        }

        /// <summary>
        /// Moves the selection to the next device on the line. False means a timeout, a failed
        /// command write or a non-zero error code after the step, and the topology and clearing
        /// loops use that to detect the end of the line.
        /// </summary>
        private bool NextDevice(uint lineIndex)
        {
            int timeout = 10000;
            for (; AssignmentState == SabDeviceAssignmentState.Busy && timeout >= 0; timeout -= 20)
            {
                System.Threading.Thread.Sleep(20);
            }

            if (timeout <= 0)
            {
                return false;
            }

            EplIdAssignmentLine = lineIndex;
            if (!SetCommand(EplIdAssignmentCommand.NextDevice))
            {
                return false;
            }

            // Unlike the waits before a command, this poll has no time limit and sleeps 50 ms per
            // check.
            do
            {
                System.Threading.Thread.Sleep(50);
            }
            while (AssignmentState == SabDeviceAssignmentState.Busy);

            return EplIdAssignmentErrorCode == 0;
        }

        /// <summary>
        /// Waits, asks for the selected device's data, waits again, and returns parsed data only
        /// when the error code is 0 and the block read succeeds. The second wait's timeout is not
        /// checked, so the error code decides.
        /// </summary>
        private DeviceInfo GetCurrentInfo(int index)
        {
            int timeout = 10000;
            for (; AssignmentState == SabDeviceAssignmentState.Busy && timeout >= 0; timeout -= 20)
            {
                System.Threading.Thread.Sleep(20);
            }

            if (timeout <= 0)
            {
                return new DeviceInfo();
            }

            if (!SetCommand(EplIdAssignmentCommand.GetCurrentInfo))
            {
                return new DeviceInfo();
            }

            timeout = 10000;
            for (; AssignmentState == SabDeviceAssignmentState.Busy && timeout >= 0; timeout -= 20)
            {
                System.Threading.Thread.Sleep(20);
            }

            byte[] data;
            if (EplIdAssignmentErrorCode == 0 && m_device.ReadSync(EplIdAssignmentDevInfoMux, out data) == 0)
            {
                return new DeviceInfo(index, data);
            }

            return new DeviceInfo();
        }

        /// <summary>
        /// Returns false with an empty array if the device is offline or service mode fails.
        /// Otherwise it returns true, even when no device data could be read.
        /// </summary>
        public bool DetermineNetworkTopology(uint lineIndex, out DeviceInfo[] sortedDeviceIds)
        {

            if (DeviceManager.Instance.DeviceOnlineState(m_device) != OnlineState.online)
            {
                sortedDeviceIds = new DeviceInfo[0];
                return false;
            }

            List<DeviceInfo> ids = new List<DeviceInfo>();

            if (!EnterServiceMode(lineIndex))
            {
                sortedDeviceIds = new DeviceInfo[0];
                return false;
            }

            // The first device is read before any step. The index grows only for valid entries, so
            // with three readable devices before NextDevice fails the entries get indices 0, 1 and
            // 2.
            int currentId = 0;
            do
            {
                DeviceInfo info = GetCurrentInfo(currentId);
                if (info.IsValid)
                {
                    ids.Add(info);
                    currentId++;
                }
            }
            while (NextDevice(lineIndex));

            sortedDeviceIds = ids.ToArray();

            return true;
        }

        /// <summary>
        /// Steps deviceIndex times from the first device and assigns deviceId there. For example,
        /// deviceIndex 2 assigns the third device in line order. A failed step skips the assignment
        /// but still walks the rest of the line.
        /// </summary>
        public bool SetDeviceId(uint lineIndex, int deviceIndex, byte deviceId)
        {
            if (DeviceManager.Instance.DeviceOnlineState(m_device) != OnlineState.online)
            {
                return false;
            }

            if (!EnterServiceMode(lineIndex))
            {
                return false;
            }

            bool returnValue = true;

            for (int i = 0; i < deviceIndex; i++)
            {
                if (!NextDevice(lineIndex))
                {
                    returnValue = false;
                    break;
                }
            }

            // The outcome of this wait is not checked; the assignment write that follows decides
            // the result.
            int timeout = 10000;
            for (; AssignmentState == SabDeviceAssignmentState.Busy && timeout >= 0; timeout -= 20)
            {
                System.Threading.Thread.Sleep(20);
            }

            if (returnValue)
            {
                returnValue = m_device.WriteSync(EplIdAssignmentAssignIdMux, (uint)deviceId) == 0;
            }

            if (returnValue)
            {
                returnValue = SetCommand(EplIdAssignmentCommand.AssignCurrentId);
            }

            // The empty body repeats NextDevice until it fails, moving the selection past the last
            // device on the line.
            do
            {
                // clear the line..
            }
            while (NextDevice(lineIndex));

            return returnValue;
        }

        /// <summary>
        /// Assigns several IDs in one pass, keyed by position on the line. It refuses to start
        /// while the assignment state is busy, and writes the line again after entering service
        /// mode.
        /// </summary>
        public bool SetDeviceIndexes(uint lineIndex, Dictionary<int, byte> indexes)
        {
            if (DeviceManager.Instance.DeviceOnlineState(m_device) != OnlineState.online || this.AssignmentState == SabDeviceAssignmentState.Busy)
            {
                return false;
            }

            if (!EnterServiceMode(lineIndex))
            {
                return false;
            }

            //select current line:
            bool returnValue = m_device.WriteSync(EplIdAssignmentLineMux, lineIndex) == 0;


            if (!returnValue)
            {
                return false;
            }


            //select one by one and set the Ids if nedded..
            List<int> indexesToAssign = new List<int>(indexes.Keys);

            // i is the current position. For keys {1: 10, 3: 12} in that order, it steps once and
            // assigns 10, then steps twice more and assigns 12. Keys are taken in the dictionary's
            // enumeration order, and a key below i causes no step, so the device already selected
            // gets that ID. Once a step fails, later keys are stepped toward but not assigned.
            int i = 0;
            foreach (int id in indexesToAssign)
            {
                for (int j = i; j < id; j++)
                {
                    if (!NextDevice(lineIndex)) returnValue = false;
                }
                if (id > i)
                {
                    i = id;
                }

                if (returnValue)
                {
                    byte assignedId = indexes[id];

                    // The assign command is written straight to sub-index 8 without the busy wait
                    // that the other commands get.
                    if (m_device.WriteSync(EplIdAssignmentAssignIdMux, (uint)assignedId) != 0 ||
                        m_device.WriteSync(EplIdAssignmentCommandMux, 3u /*AssignCurrentId*/) != 0)
                    {
                        returnValue = false;
                        break;
                    }
                }
            }

            do
            {
                // clear the line..
            }
            while (NextDevice(lineIndex));

            return returnValue;
        }

        /// <summary>
        /// Lets the device number the whole line from startId onward. It returns true only when
        /// every write succeeds, neither wait times out and the final error code is 0.
        /// </summary>
        public bool AutoAssign(uint lineIndex, byte startId)
        {
            if (DeviceManager.Instance.DeviceOnlineState(m_device) != OnlineState.online)
            {
                return false;
            }

            if (!EnterServiceMode(lineIndex))
            {
                return false;
            }

            if (m_device.WriteSync(EplIdAssignmentLineMux, lineIndex) != 0)
            {
                return false;
            }

            if (m_device.WriteSync(EplIdAssignmentStartIdMux, (uint)startId) != 0)
            {
                return false;
            }

            int timeout = 10000;
            for (; AssignmentState == SabDeviceAssignmentState.Busy && timeout >= 0; timeout -= 20)
            {
                System.Threading.Thread.Sleep(20);
            }

            if (timeout <= 0)
            {
                return false;
            }

            if (!SetCommand(EplIdAssignmentCommand.AutoAssignLine))
            {
                return false;
            }

            // The auto-assign run may keep the state busy for up to 300000 ms, polled every 20 ms.
            timeout = 300000;
            for (; AssignmentState == SabDeviceAssignmentState.Busy && timeout >= 0; timeout -= 20)
            {
                System.Threading.Thread.Sleep(20);
            }

            if (timeout <= 0)
            {
                return false;
            }

            return EplIdAssignmentErrorCode == 0;
        }
    }
}
