/*
 * Holds module control and status words as 16 bools and converts them to and from the 16-bit
 * object dictionary value through BitConverter and BitArray, so a value read in and packed out
 * again comes back unchanged. ModuleControl listens to the device's status word and error code
 * entries. Each incoming status word is mapped to a state by the derived class; on a state change
 * it reads or resets the error code and raises StateChanged. A command is sent as a control word
 * PDO and replaced by a zero word 100 ms later on a pool thread. ModuleControlRegistry hands out
 * one control per device and disposes it when DeviceManager reports the device removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// 16-bit control word of a module (PSM, DAM, ACM), sent as process data to object 0x4040.
    /// </summary>
    public class ModuleControlWord : IControlWord
    {
        /// <summary>
        /// Index under which the two control word bytes are placed in the outgoing PDO values.
        /// </summary>
        public const ushort ControlWordIndex = 0x4040;
        private const int BIT_COUNT = 0x10;

        /// <summary>
        /// Bit i of the word, filled by ReadODValue from the lowest bit of the first byte
        /// BitConverter produces upward.
        /// </summary>
        private readonly bool[] m_bits = new bool[BIT_COUNT];

        public ModuleControlWord()
            : this(0)
        {
        }

        /// <summary>
        /// Unpacks the value into the bits; on a little-endian host 0x0081 sets bits 0 and 7 and
        /// clears all others.
        /// </summary>
        public ModuleControlWord(ushort value)
        {
            ReadODValue(value);
        }

        public int BitCount
        {
            get { return BIT_COUNT; }
        }

        public bool this[int index]
        {
            get
            {
                if (index >= BitCount || index < 0)
                    throw new IndexOutOfRangeException();
                return m_bits[index];
            }
            set
            {
                if (index >= BitCount || index < 0)
                    throw new IndexOutOfRangeException();
                m_bits[index] = value;
            }
        }

        /// <summary>
        /// Packs through GetBytes with the same BitConverter byte order ReadODValue uses, so
        /// ReadODValue(v) followed by ToODValue() returns v.
        /// </summary>
        public ushort ToODValue()
        {
            return BitConverter.ToUInt16(GetBytes(), 0);
        }

        public byte[] GetBytes()
        {
            // Two bytes; BitArray.CopyTo puts bit 0 in the lowest bit of byte 0 and bit 8 in the
            // lowest bit of byte 1.
            var bytes = new byte[BIT_COUNT / 8];
            new BitArray(m_bits).CopyTo(bytes, 0);
            return bytes;
        }

        public Message ToMessage()
        {
            // The message format follows whichever bus BusManager reports at the moment of the
            // call.
            return ToMessage(BusManager.Instance.CurrentBusType);
        }

        /// <summary>
        /// Process data for POWERLINK and EtherCAT; other buses get a message without data.
        /// </summary>
        public Message ToMessage(enumBusType busType)
        {
            Message message = new Message();
            ContextSensitivePdo.IPdoOutValues values = null;
            // Any bus type other than these two leaves values null, so the returned message
            // carries no data.
            switch (busType)
            {
                case enumBusType.EplBus:
                    values = new EPL.EplPdoOutValues();
                    break;
                case enumBusType.EtherCATBus:
                    values = new EC.EcPdoOutValues(false);
                    break;
            }
            if (values != null)
            {
                // Stored under 0x4040 subindex 0 as the raw two bytes, not as a ushort.
                values.SetValue(new ODMultiplexer(ControlWordIndex), GetBytes());
                message.data = values;
            }
            return message;
        }

        public void CopyTo(bool[] array)
        {
            // Copies from position 0 of array, so array needs room for at least 16 elements.
            m_bits.CopyTo(array, 0);
        }

        public void ReadODValue(ushort value)
        {
            // Two bytes give exactly 16 bits, so every bit is overwritten and none keeps an older
            // value.
            new BitArray(BitConverter.GetBytes(value)).CopyTo(m_bits, 0);
        }
    }

    /// <summary>
    /// 16-bit status word of a module (PSM, DAM, ACM) as read from object 0x4041.
    /// </summary>
    public class ModuleStatusWord : IWord
    {
        private const int BIT_COUNT = 0x10;

        private readonly bool[] m_bits = new bool[BIT_COUNT];

        public ModuleStatusWord(ushort value)
        {
            ReadODValue(value);
        }

        public int BitCount
        {
            get { return BIT_COUNT; }
        }

        public bool this[int index]
        {
            get
            {
                if (index >= BitCount || index < 0)
                    throw new IndexOutOfRangeException();
                return m_bits[index];
            }
            set
            {
                if (index >= BitCount || index < 0)
                    throw new IndexOutOfRangeException();
                m_bits[index] = value;
            }
        }

        /// <summary>
        /// A status word is only ever received, so both overloads return a message without data.
        /// </summary>
        public Message ToMessage()
        {
            return new Message();
        }

        public Message ToMessage(enumBusType busType)
        {
            return new Message();
        }

        public void CopyTo(bool[] array)
        {
            m_bits.CopyTo(array, 0);
        }

        public void ReadODValue(ushort value)
        {
            new BitArray(BitConverter.GetBytes(value)).CopyTo(m_bits, 0);
        }

        /// <summary>
        /// Read straight from the bits of the last value passed to ReadODValue; e.g. 0x0084 reports
        /// Warning and OperationEnabled but not Fault.
        /// </summary>
        public bool Warning { get { return m_bits[7]; } }
        public bool Fault { get { return m_bits[3]; } }
        public bool OperationEnabled { get { return m_bits[2]; } }
    }

    /// <summary>
    /// One module control per device (PSM, DAM, ACM), created on first request and disposed when
    /// the device is removed.
    /// </summary>
    internal sealed class ModuleControlRegistry<TDevice, TControl>
        where TDevice : Device
        where TControl : ModuleControl
    {
        /// <summary>
        /// Serializes Get against the removal handler, both of which read and change m_controls.
        /// </summary>
        private readonly object m_syncLock = new object();
        private readonly Dictionary<TDevice, TControl> m_controls = new Dictionary<TDevice, TControl>();
        private readonly Func<TDevice, TControl> m_create;

        public ModuleControlRegistry(Func<TDevice, TControl> create)
        {
            m_create = create;
            // The subscription lasts as long as the registry; after a removal the entry is gone,
            // so a later Get for the same device builds a fresh control.
            DeviceManager.Instance.DeviceRemoved += Instance_DeviceRemoved;
        }

        private void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e)
        {
            // Removals of devices that are not TDevice are ignored.
            var device = e.device as TDevice;
            if (device != null)
            {
                lock (m_syncLock)
                {
                    TControl control;
                    if (m_controls.TryGetValue(device, out control))
                    {
                        // Disposed and removed under the same lock Get takes, so Get cannot return
                        // a control that is part way through disposal.
                        control.Dispose();
                        m_controls.Remove(device);
                    }
                }
            }
        }

        /// <summary>
        /// A null device gives null; otherwise the first call creates the control through the
        /// factory while holding the lock, so racing callers still share one control per device.
        /// </summary>
        public TControl Get(TDevice device)
        {
            if (device == null)
            {
                return null;
            }
            lock (m_syncLock)
            {
                TControl control;
                if (!m_controls.TryGetValue(device, out control))
                {
                    control = m_create(device);
                    m_controls.Add(device, control);
                }
                return control;
            }
        }
    }

    /// <summary>
    /// State machine of a module (PSM, DAM, ACM): follows the status word 0x4041 of the device and
    /// changes state by sending the control word of a command as process data.
    /// </summary>
    public abstract class ModuleControl : DeviceControl, IOdeValueChangedEventListener
    {
        private const ushort StatusWordIndex = 0x4041;
        private const ushort ErrorCodeIndex = 0x503F;

        /// <summary>
        /// Static keys shared by every instance; ODMultiplexer compares by value, so they match the
        /// device's own entries.
        /// </summary>
        private static readonly ODMultiplexer statusWordMux = new ODMultiplexer(StatusWordIndex);
        private static readonly ODMultiplexer errorCodeMux = new ODMultiplexer(ErrorCodeIndex);

        private readonly Device m_device;
        private readonly object m_statusLock = new object();

        public event StateChangedEventHandler StateChanged;

        public event StatusWordReceivedEventHandler StatusWordReceived;

        /// <summary>
        /// CurrentStatusWord is set before the listeners are added because a status word event uses
        /// it at once; the initial read, only when already online, yields the state without waiting
        /// for a change.
        /// </summary>
        protected ModuleControl(Device device, IDeviceState undefinedState, IWord initialStatusWord)
        {
            m_device = device;
            CurrentState = undefinedState;
            CurrentControlWord = new ModuleControlWord(0);
            CurrentStatusWord = initialStatusWord;

            m_device.AddEventListener(statusWordMux, this);
            m_device.AddEventListener(errorCodeMux, this);
            DeviceManager.Instance.DeviceOnlineStateChanged += Instance_DeviceOnlineStateChanged;

            if (m_device.State == OnlineState.online)
            {
                m_device.Read(statusWordMux, 0);
            }
        }

        /// <summary>
        /// The state whose status word mask matches the word.
        /// </summary>
        protected abstract IDeviceState StateFromStatusWord(IWord word);

        /// <summary>
        /// Compared by StateId in ChangeState and OnValueUpdated, not by reference.
        /// </summary>
        protected abstract IDeviceState ErrorState { get; }

        /// <summary>
        /// Unlike the base, no null fallback; the constructor starts CurrentState at the undefined
        /// state.
        /// </summary>
        public override Color StatusColor
        {
            get { return CurrentState.StateColor; }
        }

        /// <summary>
        /// Sends the command leading from the current state to the given one; false when the
        /// device is not online or no such command exists.
        /// </summary>
        public bool TransitionToState(IDeviceState state)
        {
            // Online state is asked of DeviceManager, not of the device's own State property.
            if (DeviceManager.Instance.DeviceOnlineState(m_device) != OnlineState.online)
            {
                return false;
            }

            // The current state's table chooses the command toward the target; null means no
            // direct transition from here.
            ICommand cmd = CurrentState.GetCommand(state);
            if (cmd == null)
            {
                return false;
            }

            ExecuteCommand(cmd);
            return true;
        }

        protected override void ExecuteCommand(ICommand cmd)
        {
            // The mode argument is null because modules have no operating modes.
            CurrentControlWord = cmd.GetControlWord(null);
            m_device.SendPdo(CurrentControlWord.ToMessage());

            // The module reacts to the rising edge of the command bit (the same SwitchOn word powers
            // up and down), so the word is released after 100 ms for the next command.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                System.Threading.Thread.Sleep(100);
                CurrentControlWord = new ModuleControlWord(0);
                m_device.SendPdo(CurrentControlWord.ToMessage());
            });
        }

        /// <summary>
        /// Acts only for this device, while not disposed, and only on a change to online.
        /// </summary>
        private void Instance_DeviceOnlineStateChanged(object sender, DeviceManager.DeviceEventArgs e)
        {
            if (!IsDisposed && e != null && e.device == m_device && m_device.State == OnlineState.online)
            {
                // The status word is read once on going online; later changes come as events.
                m_device.Read(statusWordMux, 0);
            }
        }

        /// <summary>
        /// Called under m_statusLock from OnValueUpdated; the state is swapped first so
        /// StateChanged and the error code handling both see the new state.
        /// </summary>
        private void ChangeState(IDeviceState state)
        {
            IDeviceState oldState = CurrentState;
            CurrentState = state;

            // Entering the error state reads 0x503F, whose answer is logged in OnValueUpdated; any
            // other state resets the cached error code to its default instead of keeping an old
            // one.
            if (CurrentState.StateId == ErrorState.StateId)
            {
                m_device.Read(errorCodeMux, 0);
            }
            else
            {
                m_device.ResetToDefaultValue(errorCodeMux);
            }

            StateChanged?.Invoke(this, new StateChangedEventArgs(m_device, oldState, CurrentState));
        }

        /// <summary>
        /// Dispatches on the entry index; the value goes through Convert.ToUInt16 whatever T is, so
        /// a value outside 0 to 65535 makes Convert throw.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if (e == null || IsDisposed)
            {
                return;
            }

            switch (e.Multiplexer.Index)
            {
                case StatusWordIndex:
                    // Value events run on pool threads in any order; one at a time, the last
                    // StateChanged raised names the state that is kept.
                    lock (m_statusLock)
                    {
                        CurrentStatusWord.ReadODValue(Convert.ToUInt16(e.Value));
                        // Raised for every status word, also when the state stays the same, before
                        // the new state is worked out.
                        StatusWordReceived?.Invoke(this, EventArgs.Empty);
                        IDeviceState newState = StateFromStatusWord(CurrentStatusWord);
                        // Reference comparison: only a different state object leads to
                        // ChangeState.
                        if (newState != CurrentState)
                        {
                            ChangeState(newState);
                        }
                    }
                    break;
                case ErrorCodeIndex:
                    ushort error = Convert.ToUInt16(e.Value);
                    // Logged only while in the error state and for a nonzero code; e.g. code
                    // 0x0012 prints its number as 0012 with the device and its emergency code
                    // definition.
                    if (CurrentState.StateId == ErrorState.StateId && error > 0)
                    {
                        StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Alarm on {1}: {0} - {2}.", error.ToString("X4"), m_device.ToString(), m_device.GetEmergencyCodeDefinition(error));
                    }
                    break;
            }
        }

        /// <summary>
        /// A second call returns at once; IsDisposed is set only by base.Dispose at the end, after
        /// which value and online events are ignored.
        /// </summary>
        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            m_device.RemoveEventListener(statusWordMux, this);
            m_device.RemoveEventListener(errorCodeMux, this);
            DeviceManager.Instance.DeviceOnlineStateChanged -= Instance_DeviceOnlineStateChanged;
            base.Dispose();
        }
    }
}
