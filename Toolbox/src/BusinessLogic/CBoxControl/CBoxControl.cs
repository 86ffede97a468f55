using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using CanApi2;

namespace Dorrevia.Toolbox.BusinessLogic.CBoxControl
{
    /// <summary>
    /// One control exists per CBoxDevice, created through GetCBoxControl and kept in a static map
    /// until the device is removed. It follows status word 0x6041 into named states and sends
    /// control words as process-data messages.
    /// </summary>
    public class CBoxControl : DeviceControl, BusinessLogic.IOdeValueChangedEventListener
    {
        private object m_syncLock = new object();

        public const int CONTROL_WORD_BIT_COUNT = 16;
        public const int STATUS_WORD_BIT_COUNT = 16;

        /// <summary>
        /// Triggered when the drive state changes so that the GUI may take appropriate actions
        /// </summary>
        new public event StateChangedEventHandler StateChanged;

        /// <summary>
        /// Triggered when a new status word is available so that the GUI may take appropriate
        /// action when a specific bit is set/unset
        /// </summary>
        new public event StatusWordReceivedEventHandler StatusWordReceived;

        private static object staticSyncLock = new object();

        // Store all instances in this dictionary to allow proper garbage collection
        static private Dictionary<CBoxDevice, CBoxControl> currentControls = new Dictionary<CBoxDevice, CBoxControl>();

        #region static fields/methods/events
        private ODEBasic m_controlWordEntry;
        private ODEBasic m_statusWordEntry;

        static CBoxControl() {
            // The static constructor subscribes once for the whole class, so every cached control
            // is disposed when its device leaves the DeviceManager.
            DeviceManager.Instance.DeviceRemoved += new DeviceManager.DeviceRemovedEventHandler(Instance_DeviceRemoved);
        }

        static private void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e) {

            // Only CBoxDevice instances that have a cached control are handled. Other device types
            // pass through untouched.
            if (e.device is CBoxDevice && currentControls.ContainsKey(e.device as CBoxDevice)) {

                CBoxControl control = currentControls[e.device as CBoxDevice];

                // Call Dispose()
                control.Dispose();
                // The entry is removed after Dispose so the device and its control can be
                // collected. A later GetCBoxControl for the same device builds a new control.
                currentControls.Remove(e.device as CBoxDevice);
            }
        }

        /// <summary>
        /// Determines whether a control was already instantiated for a specific device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        static public bool IsCBoxControlInitialized(CBoxDevice device) {
            // The lookup takes the same lock as GetCBoxControl so it never sees the map while an
            // entry is being added.
            lock (staticSyncLock) { return currentControls.ContainsKey(device); }
        }

        /// <summary>
        /// Gets the control for a specific device. If the control for that device was not yet instantiated,
        /// it gets instantiated within this function.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        static public CBoxControl GetCBoxControl(CBoxDevice device) {
            lock (staticSyncLock) {

                // Add a new control to the list if this is the first device
                if (!currentControls.ContainsKey(device)) {

                    // The first call for a device constructs the control inside the lock, so
                    // concurrent callers get the same instance.
                    currentControls.Add(device, new CBoxControl(device));

                }

                return currentControls[device];
            }
        }

        /// <summary>
        /// Triggered when the state of any device changes
        /// </summary>
        static public event StateChangedEventHandler DriveStateChanged;

        #endregion static fields/methods/events

        #region constructor

        /// <summary>
        /// The order here matters. Both object dictionary entries must be fetched before
        /// AddEventListeners, because it reads their Multiplexer.
        /// </summary>
        private CBoxControl(CBoxDevice device) {

            Device = device;

            // Register event listeners for device online/offline
            device.GoneOnline += new Device.GoneOnlineEventHandler(device_GoneOnline);
            device.NmtStateChangedSync += new Device.NmtStateChangedEventhandler(device_NmtStateChanged);

            // The control starts Undefined with all-zero control and status words until the first
            // status update arrives.
            CurrentState = CBoxStates.Undefined;
            CurrentControlWord = new CBoxControl.ControlWord(0);
            CurrentStatusWord = new CBoxControl.StatusWord(0);

            ODMultiplexer statusWordParameter = new ODMultiplexer(0x6041);
            ODMultiplexer controlWordParameter = new ODMultiplexer(0x6040);

            // The TryGetParameter results are not checked. The entries are dereferenced
            // unconditionally afterwards.
            device.TryGetParameter(statusWordParameter, out m_statusWordEntry);
            device.TryGetParameter(controlWordParameter, out m_controlWordEntry);

            AddEventListeners();

            // Read the control word value, if possible
            if (device.State == OnlineState.online || device.State == OnlineState.goingOnline) {
                // A device that is already online never raises GoneOnline, so the handler is run
                // directly to request the control word.
                device_GoneOnline(null, null);
            }
        }
        #endregion constructor

        #region event handling
        private void AddEventListeners() {

            Device.AddEventListener(m_controlWordEntry.Multiplexer, this);
            Device.AddEventListener(m_statusWordEntry.Multiplexer, this);

            // Reset the status word when the device goes offline
            Device.GoneOfflineEventHandler goneOfflineHandler = delegate(object o, EventArgs sender) {

                // Resetting to the default value clears any stale status while the device is
                // offline.
                m_statusWordEntry.ResetToDefaultValue();
            };

            Device.GoneOffline += goneOfflineHandler;
        }
        private void RemoveEventListeners() {
            Device.RemoveEventListener(m_controlWordEntry.Multiplexer, this);
            Device.RemoveEventListener(m_statusWordEntry.Multiplexer, this);
        }

        private void device_GoneOnline(object sender, EventArgs e) {

            //Read the control word from the device
            ODEBasic ode;
            ODMultiplexer controlWordParameter = new ODMultiplexer(0x6040);
            Device.TryGetParameter(controlWordParameter, out ode);

            // The control word is only read from the device when no valid cached value exists,
            // which avoids a bus read on every reconnect.
            if (!ode.IsValid) {
                Device.Read(controlWordParameter);
            }
        }

        private void device_NmtStateChanged(object sender, NmtStateChangedEventArgs e) {


            // Outside Operational the status word is reset, so faults are no longer highlighted.
            // Entering Operational triggers a fresh read.
            if (e.NewState != enumNMTState.Operational) {

                // All error messages should not be highlighted when drive goes to preop/stop
                m_statusWordEntry.ResetToDefaultValue();
            } else {

                Device.Read(m_statusWordEntry.Multiplexer);
            }

            // The control word is read once, on the first transition from an unknown NMT state
            // into PreOperational.
            if (e.OldState == default(enumNMTState) || e.OldState == enumNMTState.Undefined) {
                if (e.NewState == enumNMTState.PreOperational) {
                    Device.Read(m_controlWordEntry.Multiplexer);
                }
            }
        }
        #endregion event handling

        #region implementation of StateMachines.DeviceControl
        public CBoxDevice Device { get; private set; }

        private void ProcessStatusWord(IStatusWord word) {

            // Any value without a mapping yields Undefined, which is itself reported as a state
            // change.
            IDeviceState nextState = CBoxStates.GetFromStatusWord(word);

            // Listeners are notified only when the state actually changes. Repeated identical
            // status words raise no state event.
            if (nextState != CurrentState) {
                ChangeState(nextState);
            }
        }

        /// <summary>
        /// Change to a new state and raise state changed event
        /// </summary>
        /// <param name="state"></param>
        private void ChangeState(IDeviceState state) {
            IDeviceState previousState = CurrentState;
            CurrentState = state;

            // Publish state change
            if (StateChanged != null) { StateChanged(this, new StateChangedEventArgs(Device, previousState, CurrentState)); }
            // The instance event fires first and the static, all-device event second. Both carry
            // the same previous and current state.
            if (DriveStateChanged != null) { DriveStateChanged(this, new StateChangedEventArgs(Device, previousState, CurrentState)); }
        }

        /// <summary>
        /// Transition to a state. Calculate the control word to get there and send it to the device.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool TransitionToState(IDeviceState state) {

            // Check if the current state is not online
            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online) {
                // Nothing is sent unless the device is fully online. A device that is still going
                // online is refused too.
                return false;
            }

            // The current state returns null when it has no command leading to the target. The
            // as-cast then also gives null, so the method returns false.
            ICommand command = CurrentState.GetCommand(state);

            // Send to control word to the device
            CBoxCommand vlt6xxCmd = command as CBoxCommand;

            if (vlt6xxCmd == null) {
                return false;
            }

            // A true result only means the control word was handed on for sending, not that the
            // device reached the target state.
            ExecuteCommand(vlt6xxCmd);

            return true;
        }
        #endregion implementation of StateMachines.DeviceControl

        #region protocol handling
        protected override void ExecuteCommand(ICommand cmd) {

            // Create bitmask for the current step of the command
            CurrentControlWord = cmd.GetControlWord(null);

            // Transform control word to bytes
            IWord vltControlWord = (IWord)CurrentControlWord;

            // The message is always built as a CAN frame, whatever bus is currently active.
            TCANMsg canMsg = (TCANMsg)vltControlWord.ToMessage(enumBusType.CanBus).data;

            // Send bytes via device
            SendPdo(canMsg);
        }

        public bool SendPdo(TCANMsg msg) {

            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online) {
                return false;
            }

            // The RPDO COB-ID (0x1400 sub 1) supplies the identifier. If it is not available,
            // nothing is sent.
            uint canId = 0;
            if (!Device.TryGetRpdoCobId(out canId)) {
                return false;
            }

            // Delete 30th bit to be able to properly set the target ID
            if ((canId & 0x40000000) > 0) {
                canId &= 0xBFFFFFFF;
            }

            msg.ID = canId;

            // As PDO behaves the same for CanBus and PowerlinkBus, we can use the CAN message
            // in case of Powerlink here
            Device.SendPdo(new Message() { data = msg });

            return true;
        }
        #endregion protocol handling

        #region event listener functions

        /// <summary>
        /// Event listener function. Triggered when new values are available
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e) {

            // Only the two registered multiplexers, 0x6040 and 0x6041, can reach this method. Any
            // other index is ignored.
            switch (e.Multiplexer.Index) {

                case 0x6040:
                    // Nothing is done here (the control word send to the CBox is not relevant for further processing)
                    break;

                case 0x6041:

                    // Parse the status word and raise up all dependent events
                    CurrentStatusWord.ReadODValue((e as ODEventArgs<UInt16>).Value);

                    // Process the StatusWord
                    ProcessStatusWord(CurrentStatusWord as IStatusWord);

                    // Raise event that a new StatusWord was received
                    if (StatusWordReceived != null) { StatusWordReceived(this, new EventArgs()); }

                    break;
            }
        }

        #endregion event listener functions

        #region nested types / IDisposable impl.
        /// <summary>
        /// The finalizer only runs Dispose when it has not already run.
        /// </summary>
        ~CBoxControl() {
            if (!IsDisposed) {
                Dispose();
            }
        }

        public override void Dispose() {

            // Deregister events only if control device is still valid
            if (!Device.Disposed) {
                RemoveEventListeners();
            }

            IsDisposed = true;
        }

        /// <summary>
        /// Holds a 16-bit control word as bools, with bit 0 at index 0. For example, 0x0003 sets
        /// indices 0 and 1.
        /// </summary>
        internal sealed class ControlWord : IControlWord, IWord {

            #region class attributes

            bool[] m_bits;

            #endregion class attributes

            #region constructor
            internal ControlWord(UInt16 value) {

                m_bits = new bool[16];
                ReadODValue(value);

            }
            public UInt16 ToODValue() {

                byte[] b = GetBytes();
                UInt16 result = BitConverter.ToUInt16(b, 0);
                return result;
            }
            public byte[] GetBytes() {

                BitArray newArray = new BitArray(m_bits);
                // 16 bits pack into 2 bytes, least significant bit first, matching the order
                // ReadODValue uses.
                byte[] result = new byte[m_bits.Length / 8];
                newArray.CopyTo(result, 0);

                return result;
            }
            #endregion

            #region IWord Member

            public int BitCount {
                get { return CONTROL_WORD_BIT_COUNT; }
            }
            public bool this[int index]
            {
                get {
                    // Only the upper bound is checked. A negative index reaches the array and
                    // throws there.
                    if (index >= BitCount) { throw new IndexOutOfRangeException(); }
                    return m_bits[index];
                }
                set { if (index >= BitCount) { throw new IndexOutOfRangeException() ; } m_bits[index] = value; }
            }

            /// <summary>
            /// Generate a CAN message out of this control word
            /// </summary>
            /// <returns></returns>
            public Message ToMessage() {
                return ToMessage(BusManager.Instance.CurrentBusType);
            }

            /// <summary>
            /// Generates a message out of this control word
            /// </summary>
            /// <param name="busType"></param>
            /// <returns></returns>
            public Message ToMessage(enumBusType busType) {

                // Create CAN message
                TCANMsg canMsg = new TCANMsg();

                // allocate data bytes
                canMsg.Data = new byte[8];

                // Transform control word to bytes
                byte[] controlWordBytes = this.GetBytes();

                // Set length
                canMsg.Len = (byte)controlWordBytes.Length;

                // Copy control word to canMsg
                controlWordBytes.CopyTo(canMsg.Data, 0);

                return new Message() { data = canMsg };
            }

            public void CopyTo(bool[] array) {
                m_bits.CopyTo(array, 0);
            }
            #endregion
            #region IReadableOD member
            public void ReadODValue(UInt16 value) {

                // Convert ushort to bytes
                Byte[] value_bytes = BitConverter.GetBytes(value);

                // Convert each byte to a bit and copy it to the bool[]
                System.Collections.BitArray bit_arr = new System.Collections.BitArray(value_bytes);

                // Initialize has no effect on a bool array. CopyTo then overwrites all 16 entries
                // anyway.
                m_bits.Initialize();
                bit_arr.CopyTo(m_bits, 0);

            }

            #endregion
        }

        /// <summary>
        /// Read-only mirror of status word 0x6041. The named status properties always return false
        /// and ignore writes.
        /// </summary>
        internal sealed class StatusWord : IStatusWord, IWord {

            #region class attributes

            bool[] m_bits;

            #endregion class attributes

            #region constructor
            internal StatusWord(UInt16 value) {

                m_bits = new bool[16];
                ReadODValue(value);
            }
            #endregion
            #region status word bits

            public bool StatusVoltageEnabled
            {
                get { return false; }
                set { }
            }

            public bool StatusQuickStop
            {
                get { return false; }
                set { }
            }

            public bool StatusWarning
            {
                get { return false; }
                set { }
            }

            public bool StatusRemote
            {
                get { return false; }
                set { }
            }

            public bool StatusTargetReached
            {
                get { return false; }
                set { }
            }

            public bool StatusInternalLimitActive
            {
                get { return false; }
                set { }
            }

            #endregion
            #region IWord Member

            public int BitCount {
                get { return STATUS_WORD_BIT_COUNT; }
            }
            public bool this[int index]
            {
                get {
                    if (index >= BitCount) throw new IndexOutOfRangeException();
                    return m_bits[index];
                }
                set {
                    if (index >= BitCount) throw new IndexOutOfRangeException();
                    m_bits[index] = value;
                }
            }

            /// <summary>
            /// Generate a CAN message out of this status word
            /// </summary>
            /// <returns></returns>
            public Message ToMessage() {
                return ToMessage(BusManager.Instance.CurrentBusType);
            }

            /// <summary>
            /// Generates a message out of this status word
            /// </summary>
            /// <param name="busType"></param>
            /// <returns></returns>
            public Message ToMessage(enumBusType busType) {
                // Status word must not be sent via CAN
                return new Message();
            }

            public void CopyTo(bool[] array) {
                m_bits.CopyTo(array, 0);
            }
            #endregion
            #region IReadableOD member
            public void ReadODValue(UInt16 value) {

                // Convert ushort to bytes
                Byte[] value_bytes = BitConverter.GetBytes(value);

                // Convert each byte to a bit and copy it to the bool[]
                System.Collections.BitArray bit_arr = new System.Collections.BitArray(value_bytes);

                m_bits.Initialize();
                bit_arr.CopyTo(m_bits, 0);
            }

            #endregion
            #region IStatusWord member
            public UInt16 ToODValue() {

                
                byte[] b = GetBytes();
                UInt16 result = BitConverter.ToUInt16(b, 0);
                return result;

            }
            public bool Equals(IStatusWord statusWord) {
                if (statusWord == null) { return false; }
                return
                    statusWord.GetType() == this.GetType() &&
                    ToODValue() == (statusWord as StatusWord).ToODValue();
            }
            public bool EqualsValue<T>(T value) {
                if (value == null) { return false; }
                return
                    value.GetType() == typeof(UInt16)
                    &&
                    ToODValue() == System.Convert.ToUInt16(value);
            }
            public byte[] GetBytes() {

                BitArray newArray = new BitArray(m_bits);
                byte[] result = new byte[m_bits.Length / 8];
                newArray.CopyTo(result, 0);

                return result;
            }

            #endregion
        }
        #endregion nested types / IDisposable impl.
    }
}
