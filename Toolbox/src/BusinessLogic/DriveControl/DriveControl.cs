/*
 * Keeps one control object per drive device and turns that drive's object dictionary traffic into
 * a state and mode model. A static factory creates the object on first request and disposes it
 * when the device is removed or disposed. Each instance listens to status word, control word,
 * mode, actual value and curve status entries, and OnValueUpdated turns their updates into state
 * changes, mode changes and events. Commands and the halt, DCS and parameter-set bits are merged
 * into CurrentControlWord, which is sent as a PDO on RPDO 1. SetDefaultValues fills profile
 * parameters still at zero from application settings. Subclasses add their own listeners and
 * state-change reactions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System.Threading;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using System.Diagnostics;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    /// <summary>
    /// This class contains all methods related to controlling the motor
    /// </summary>
    public abstract class DriveControl : DeviceControl, IOdeValueChangedEventListener
    {
        #region OD indices and control word bits

        /// <summary>
        /// Object dictionary indices. The 0x60xx entries (control word 0x6040, status word 0x6041,
        /// modes of operation 0x6060 and so on) follow the CiA 402 drive profile; the 0x3xxx
        /// entries are drive-specific and are used as named.
        /// </summary>
        private const ushort ControlWordOdIndex = 0x6040;
        private const ushort StatusWordOdIndex = 0x6041;
        private const ushort ModeOfOperationOdIndex = 0x6060;
        private const ushort ModeOfOperationDisplayOdIndex = 0x6061;
        private const ushort PositionDemandValueOdIndex = 0x6062;
        private const ushort PositionActualValueInternalOdIndex = 0x6063;
        private const ushort ActualValueOdIndex = 0x6064;
        private const ushort FollowingErrorWindowOdIndex = 0x6065;
        private const ushort FollowingErrorTimeoutOdIndex = 0x6066;
        private const ushort ActualVelocityOdIndex = 0x606C;
        private const ushort VelocityWindowOdIndex = 0x606D;
        private const ushort VelocityWindowTimeOdIndex = 0x606E;
        private const ushort VelocityThresholdOdIndex = 0x606F;
        private const ushort VelocityThresholdTimeOdIndex = 0x6070;
        private const ushort MaxTorqueOdIndex = 0x6072;
        private const ushort MaxProfileVelocityOdIndex = 0x607F;
        private const ushort MotionProfileVelocityOdIndex = 0x6081;
        private const ushort ProfileAccelerationOdIndex = 0x6083;
        private const ushort ProfileDecelerationOdIndex = 0x6084;
        private const ushort QuickStopDecelerationOdIndex = 0x6085;
        private const ushort MotionProfileSlopeOdIndex = 0x6087;
        private const ushort HomingMethodOdIndex = 0x6098;
        private const ushort MaxAccelerationOdIndex = 0x60C5;
        /// <summary>
        /// Sub-indices 1 to 4 of this entry carry the curve status parts that OnValueUpdated packs
        /// into one 64-bit value.
        /// </summary>
        private const ushort CurveStatusWordOdIndex = 0x3801;
        private const ushort CurveSdoTransferOdIndex = 0x3803;
        private const ushort DcsControlParameterSet = 0x3840;
        private const ushort BrakeOpeningReleaseSpeedOdIndex = 0x3004;
        private const byte BrakeOpeningReleaseSpeedOdSubIndex = 0;

        /// <summary>
        /// RPDO number used for every control word send; on a CAN bus SendPdo accepts only 1 to 4.
        /// </summary>
        private const ushort ControlWordRpdoIndex = 1;

        /// <summary>
        /// Bit positions in the 16-bit control word. ConfigureControlValues sets the halt, DCS and
        /// parameter-set bits, and ExecuteCommand clears the fault reset bit.
        /// </summary>
        private const int FaultResetBit = 7;
        private const int HaltBit = 8;
        private const int DcsBit = 11;
        private const int ControlParamSetBit = 15;

        #endregion

        /// <summary>
        /// Guards m_currentMode. ReadModeFromDevice and SetDefaultValues hold it while they read or
        /// set CurrentMode. Monitor locks are reentrant, so the nested lock in the CurrentMode
        /// accessors does not deadlock on the same thread.
        /// </summary>
        private object m_syncLock = new object();

        /// <summary>
        /// The lock for access to the current drive controls
        /// </summary>
        private static object staticSyncLock = new object();

        /// <summary>
        /// The mutex for factor group access
        /// </summary>
        private object m_factorGroupLock = new object();

        /// <summary>
        /// The mutex for touchprobe access
        /// </summary>
        private object m_touchProbeLock = new object();

        /// <summary>
        /// The mutex for status data access
        /// </summary>
        private object m_currentStatusDataSyncLock = new object();

        /// <summary>
        /// The dictionary to hold the current drives and their drive controls
        /// </summary>
        static private Dictionary<DriveDevice, DriveControl> currentControls
            = new Dictionary<DriveDevice, DriveControl>();

        /// <summary>
        /// Backing delegate for DriveControlCreated. GetDriveControl invokes it under
        /// m_driveControlCreatedLock with each newly created instance.
        /// </summary>
        static private DriveControl.DriveControlCreatedEventHandler DriveControlCreatedEvent;

        /// <summary>
        /// Serialises RegisterForDriveControlCreated against the invocation in GetDriveControl.
        /// </summary>
        static private object m_driveControlCreatedLock = new object();

        /// <summary>
        /// Runs once per process, so a single DeviceRemoved subscription serves every cached
        /// instance.
        /// </summary>
        static DriveControl()
        {
            DeviceManager.Instance.DeviceRemoved += Instance_DeviceRemoved;
        }

        #region Factory methods

        /// <summary>
        /// Disposes and removes the cached control of a removed drive. Removal events for devices
        /// that are not drives, or for drives without a cached control, are ignored.
        /// </summary>
        private static void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e)
        {
            // The removal handler and Clean work on the dictionary while holding staticSyncLock.
            lock (staticSyncLock)
            {
                // The `is` check filters out other device types before the `as` cast, so the
                // dictionary is never queried with a null key.
                if (e.device is DriveDevice && currentControls.ContainsKey(e.device as DriveDevice))
                {
                    DriveControl driveControl = currentControls[e.device as DriveDevice];
                    driveControl.Dispose();
                    currentControls.Remove(e.device as DriveDevice);
                }
            }
        }

        /// <summary>
        /// Cleans all DriveControls that have a disposed drive
        /// </summary>
        internal static void Clean()
        {
            // Uses the same lock as GetDriveControl and the removal handler, so no control is
            // created or looked up while disposed entries are being dropped.
            lock (staticSyncLock)
            {
                // Iterates over a copy of the keys, because removing from currentControls while
                // enumerating its own Keys would throw.
                List<DriveDevice> drives = new List<DriveDevice>(currentControls.Keys);

                foreach (DriveDevice d in drives)
                {
                    if (d.Disposed)
                    {
                        currentControls[d].Dispose();
                        currentControls.Remove(d);
                    }
                }
                drives.Clear();
            }
        }

        /// <summary>
        /// Indicates whether the drive control is already initialized for a device
        /// </summary>
        public static bool IsDriveControlInitialized(DriveDevice device)
        {
            // The answer is a snapshot. Another thread may add or remove the entry right after the
            // lock is released.
            bool returnValue;

            lock (staticSyncLock)
            {
                returnValue = currentControls.ContainsKey(device);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the DriveControl referring to a drive
        /// </summary>
        /// <param name="device">The drive to get control for</param>
        /// <returns>The appropriate <see cref="DriveControl"/></returns>
        public static DriveControl GetDriveControl(DriveDevice device)
        {
            // A null device yields null rather than a dictionary lookup, which would throw on a
            // null key.
            if (device == null)
            {
                return null;
            }

            // The whole check-create-notify sequence runs under staticSyncLock, so two threads
            // asking for the same new drive get the same instance.
            lock (staticSyncLock)
            {
                // Check if we have initialized a control for the drive
                if (!currentControls.ContainsKey(device))
                {
                    // Create a control based on the fimware version on the drive
                    if (ApplicationTypes.ProductFamily(device) >= 3)
                    {
                        // Family 3 and up is run by DriveControlDs402 (DriveControlIsd500), not by this class.
                        return null;
                    }
                    else
                    {
                        // Drives below product family 3 get a DriveControlIsd410. Family 3 and
                        // higher returns null above, and nothing is cached for it, so each call
                        // repeats the family check.
                        currentControls.Add(device, new DriveControlImpl.DriveControlIsd410(device));
                    }

                    // Handlers run while staticSyncLock is still held. A handler calling
                    // GetDriveControl on the same thread re-enters the lock and finds the entry
                    // already present.
                    lock (m_driveControlCreatedLock)
                    {
                        if (DriveControlCreatedEvent != null)
                        {
                            DriveControlCreatedEvent(currentControls[device]);
                        }
                    }
                }

                // Returns either the instance created above or the one cached by an earlier call.
                return currentControls[device];
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The mode of operation
        /// </summary>
        private IDriveMode m_currentMode;

        /// <summary>
        /// The associated factor group
        /// </summary>
        private FactorGroup m_factorGroup;

        /// <summary>
        /// The control word OD parameter
        /// </summary>
        private ODEBasic m_controlWordEntry;

        /// <summary>
        /// The status word OD parameter
        /// </summary>
        private ODEBasic m_statusWordEntry;

        /// <summary>
        /// The touch probe control
        /// </summary>
        private TouchProbeControl.TouchProbeControl m_touchProbe;

        #endregion

        #region Event declarations

        /// <summary>
        /// Event raised when we have received the drive's state
        /// </summary>
        public event StateChangedEventHandler StateChanged;

        /// <summary>
        /// Event raised when we have received the drive's status word
        /// </summary>
        public event StatusWordReceivedEventHandler StatusWordReceived;

        /// <summary>
        /// Event raised when we have received new status data, ie. new information about the parameter set, current error etc.
        /// </summary>
        public event StatusWordReceivedEventHandler StatusDataReceived;

        /// <summary>
        /// StoreEvent raised when an actual value has been updated from the drive
        /// </summary>
        public event ActualValueUpdatedEventHandler ActualValueUpdated;

        /// <summary>
        /// Event raised when the current mode of operation has changed
        /// </summary>
        public event CurrentModeChangedEventHandler CurrentModeChanged;

        /// <summary>
        /// Raised by every instance on each state change, so one subscriber can follow all drives.
        /// The sender tells the instances apart.
        /// </summary>
        static public event StateChangedEventHandler DriveStateChanged;

        /// <summary>
        /// Adds and removes handlers directly on the static delegate.
        /// RegisterForDriveControlCreated does the same under m_driveControlCreatedLock.
        /// </summary>
        static internal event DriveControlCreatedEventHandler DriveControlCreated
        {
            add
            {
                DriveControlCreatedEvent += value;
            }
            remove
            {
                DriveControlCreatedEvent -= value;
            }
        }

        /// <summary>
        /// Adds a handler while holding the same lock that GetDriveControl holds during invocation,
        /// so the handler list does not change mid-raise.
        /// </summary>
        internal static void RegisterForDriveControlCreated(DriveControlCreatedEventHandler handler)
        {
            lock (m_driveControlCreatedLock)
            {
                DriveControlCreatedEvent += handler;
            }
        }

        #endregion

        #region Interface

        /// <summary>
        /// The drive the drive control is associated with
        /// </summary>
        public DriveDevice Device { get; private set; }

        /// <summary>
        /// The current status word
        /// </summary>
        public IStatusWord Ds402StatusWord
        {
            get
            {
                // Returns null when CurrentStatusWord does not implement IStatusWord.
                // OnValueUpdated calls EqualsValue on this result, so the status word must
                // implement it.
                return CurrentStatusWord as IStatusWord;
            }
        }

        /// <summary>
        /// The factor group related to the drive
        /// </summary>
        public FactorGroup FactorGroup
        {
            get
            {
                // Created lazily on first access under its own lock, so concurrent callers share
                // one FactorGroup. Dispose sets the field back to null.
                lock (m_factorGroupLock)
                {
                    if (m_factorGroup == null)
                    {
                        m_factorGroup = new FactorGroup(Device);
                    }
                }
                return m_factorGroup;
            }
        }

        /// <summary>
        /// Gets the current mode
        /// </summary>
        public IDriveMode CurrentMode
        {
            get
            {
                IDriveMode returnValue;
                // The lock only makes the read of the reference atomic with writers. The mode
                // object itself may change after it is returned.
                lock (m_syncLock)
                {
                    returnValue = m_currentMode;
                }

                return returnValue;
            }
            private set
            {
                // Compares and assigns under m_syncLock, then logs and raises CurrentModeChanged
                // outside this setter's own lock. Setting the same mode again does nothing and
                // raises no event.
                bool modeChanged = false;

                lock (m_syncLock)
                {
                    modeChanged = value != m_currentMode;

                    if (modeChanged)
                    {
                        m_currentMode = value;
                    }
                }

                if (modeChanged)
                {
                    // Dereferences value.Name, so the setter expects a non-null mode.
                    StandardOutput.WriteLine(LoggingLevel.HighLevel, "Drive [ID={0}] Mode of operation changed to \"{1}\"", Device.ID, value.Name);

                    // When reached from ReadModeFromDevice, handlers run while that method still
                    // holds m_syncLock.
                    if (CurrentModeChanged != null)
                    {
                        CurrentModeChanged(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Internal access method to current drive mode (only to be used when the lock i already held)
        /// </summary>
        internal IDriveMode CurrentModeThreadUnsafe
        {
            get
            {
                // Skips m_syncLock. Callers must already hold it or accept a possibly stale
                // reference.
                return m_currentMode;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the drive supports touch probe functionality
        /// </summary>
        public bool SupportsTouchProbe
        {
            get
            {
                // Touch probe support depends only on these four application type codes in the
                // firmware version. Every other code returns false.
                switch (Device.FirmwareVersion.ApplicationTypeCode)
                {
                    case 784:
                    case 789:
                    case 800:
                    case 805:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The touch probe control
        /// </summary>
        public TouchProbeControl.TouchProbeControl TouchProbe
        {
            get
            {
                // Unsupported drives get null and never create a TouchProbeControl. Supported
                // drives create one lazily under m_touchProbeLock.
                if (SupportsTouchProbe)
                {
                    lock (m_touchProbeLock)
                    {
                        if (m_touchProbe == null)
                        {
                            m_touchProbe = new TouchProbeControl.TouchProbeControl(Device);
                        }
                    }

                    return m_touchProbe;
                }

                return null;
            }
        }

        /// <summary>
        /// The current status/parameter words on curve operation
        /// </summary>
        public IStatusData CurrentCurveStatusData
        {
            get
            {
                // Created on first access. Family 3 and higher gets a CamStatusWord starting at 0,
                // and lower families get a CurveStatusData. OnValueUpdated locks on the returned
                // object while parsing into it.
                lock (m_currentStatusDataSyncLock)
                {
                    if (m_currentStatusData == null)
                    {
                        if (ApplicationTypes.ProductFamily(Device) >= 3)
                        {
                            m_currentStatusData = new CamStatusWord(0UL);
                        }
                        else
                        {
                            m_currentStatusData = new CurveStatusData();
                        }
                    }
                    return m_currentStatusData;
                }
            }
        }

        /// <summary>
        /// Indicates whether the drive has a brake mounted
        /// </summary>
        public bool HasBrake
        {
            get
            {
                // Returns true for every drive, so EngageBrake and LiftBrake always write to the
                // brake entry.
                return true;
            }
        }

        /// <summary>
        /// Indicates whether the drive has DCS
        /// </summary>
        public bool HasDcs
        {
            get
            {
                ODEBasic dcsCtrlParSet;
                // DCS counts as present when the device's object dictionary has entry 0x3840. Its
                // value is not read.
                return Device.TryGetParameter(new ODMultiplexer(DcsControlParameterSet), out dcsCtrlParSet);
            }
        }

        /// <summary>
        /// Indicates whether DCS is active
        /// </summary>
        public bool DcsActive
        {
            get
            {
                return m_dcsActive;
            }
            set
            {
                // Turning DCS on only takes effect when HasDcs finds the entry. Turning it off
                // always succeeds. Either way the control word bits are recomputed.
                if (value)
                {
                    if (HasDcs)
                    {
                        m_dcsActive = true;
                    }
                }
                else
                {
                    m_dcsActive = false;
                }

                // Updates only the in-memory control word and the mode's copy of it. The drive
                // sees the bit when the next control word PDO is sent.
                ConfigureControlValues();
            }
        }

        /// <summary>
        /// Indicates whether the drive is halted
        /// </summary>
        public bool Halt
        {
            get
            {
                // Reads the volatile field without m_haltLock. The lock only orders writers and
                // their ConfigureControlValues calls.
                return m_halt;
            }
            set
            {
                // The field write and the control word reconfiguration happen under one lock, so
                // two concurrent setters cannot leave the halt bit at the other's value.
                lock (m_haltLock)
                {
                    m_halt = value;
                    ConfigureControlValues();
                }
            }
        }

        /// <summary>
        /// Gets the number of control parameter sets available for the drive
        /// </summary>
        public byte ControlParameterSetCount
        {
            get
            {
                // Only product family 3 reports two parameter sets. Every other family reports
                // one.
                if (ApplicationTypes.ProductFamily(Device) == 3)
                {
                    return 2;
                }
                return 1;
            }
        }

        /// <summary>
        /// Gets or sets the currently active control parameter set
        /// </summary>
        public byte ActiveControlParameterSet
        {
            get
            {
                return m_activeControlParameterSet;
            }
            set
            {
                // With one set the value is forced to 0. With two sets, values 0 and 1 are stored
                // and larger values leave the set unchanged; for example, value 5 keeps the
                // current set. ConfigureControlValues runs in every case.
                if (ControlParameterSetCount == 1)
                {
                    m_activeControlParameterSet = 0;
                }
                else if (value < ControlParameterSetCount)
                {
                    m_activeControlParameterSet = value;
                }

                ConfigureControlValues();
            }
        }

        #endregion

        #region Implementation fields

        /// <summary>
        /// The current bus type
        /// </summary>
        private enumBusType m_currentBusType = enumBusType.CanBus;

        /// <summary>
        /// Holds the current status data
        /// </summary>
        private IStatusData m_currentStatusData = null;

        /// <summary>
        /// Indicates whether the drive is DCS active
        /// </summary>
        private bool m_dcsActive = false;

        /// <summary>
        /// The object used to lock the halt value
        /// </summary>
        private object m_haltLock = new object();

        /// <summary>
        /// Indicates whether the drive is halted
        /// </summary>
        private volatile bool m_halt = false;

        /// <summary>
        /// The active control parameter set
        /// </summary>
        private byte m_activeControlParameterSet = 0;

        /// <summary>
        /// Notified before each PDO send through the null-conditional calls in UpdateViaPdo and
        /// SendPdo.
        /// </summary>
        private DriveControlHandshakeHandler m_handshakeHandler;

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">The drive the drive control is associated with</param>
        protected DriveControl(DriveDevice device)
        {
            // Device must be set first, because every later step reads it.
            Device = device;

            // Without a bus the type is None. Instance_Connected overwrites it when a bus
            // connects.
            if (Device.Bus == null)
            {
                m_currentBusType = enumBusType.None;
            }
            else
            {
                m_currentBusType = Device.Bus.BusType;
            }

            // These three subscriptions are undone in Dispose. Each handler checks whether the
            // event belongs to this drive or this object is disposed.
            DeviceManager.Instance.DeviceOnlineStateChanged += Instance_DeviceOnlineStateChanged;
            device.NmtStateChangedSync += device_NmtStateChanged;
            BusManager.Instance.Connected += Instance_Connected;

            // Initialize default state etc.
            CurrentState = DriveState.DriveStatesInternal.Undefined;
            // Starts in NoMode with empty control and status words until the drive reports real
            // values.
            CurrentMode = DriveModes.GetMode(enumModesOfOperation.NoMode);
            CurrentControlWord = new ControlWord();
            CurrentStatusWord = new StatusWord();

            // Initialize commonly used variables
            // OD multiplexers
            ODMultiplexer statusWordOdMux = new ODMultiplexer(StatusWordOdIndex);
            ODMultiplexer controlWordOdMux = new ODMultiplexer(ControlWordOdIndex);
            // Parameter entries
            device.TryGetParameter(statusWordOdMux, out m_statusWordEntry);
            device.TryGetParameter(controlWordOdMux, out m_controlWordEntry);

            // Listeners are registered before the initial status word read below, so the reply
            // reaches OnValueUpdated.
            AddEventListeners();

            // The PDO handshake belongs to the DS402 drive control (DriveControlDs402); drives run by
            // this class have none, so m_handshakeHandler stays null and PDO sends skip it.

            if (device.State == OnlineState.online || device.State == OnlineState.goingOnline)
            {
                // Reuses the online handler to request the status word. That handler reads only in
                // the online state, so a device still going online is picked up later by the NMT
                // handler.
                Instance_DeviceOnlineStateChanged(this, new DeviceManager.DeviceEventArgs(device));
            }
        }

        /// <summary>
        /// Remembers the connected bus type, which ToMessage uses when building control word
        /// messages in ExecuteCommand.
        /// </summary>
        private void Instance_Connected(object sender, BusEventArgs e)
        {
            m_currentBusType = e.BusType;
        }

        /// <summary>
        /// Reached from the global DeviceManager event for every device. The identity check drops
        /// events for other drives.
        /// </summary>
        private void Instance_DeviceOnlineStateChanged(object sender, DeviceManager.DeviceEventArgs e)
        {
            if (Device != e.device)
            {
                return;
            }

            if (Device.State == OnlineState.online)
            {
                // The status word is requested explicitly only when neither a Powerlink nor an
                // EtherCAT bus is in cyclic communication. Device.Read is asynchronous, and its
                // reply arrives through OnValueUpdated.
                if (BusManager.Instance.CurrentBusType != enumBusType.EplBus || ! BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                {
                    if (BusManager.Instance.CurrentBusType != enumBusType.EtherCATBus || !BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication)
                    {
                        Device.Read(m_statusWordEntry.Multiplexer);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the work on the thread pool because it polls with Thread.Sleep for up to 6 s, which
        /// would block the thread raising the NMT event.
        /// </summary>
        private void device_NmtStateChanged(object sender, NmtStateChangedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(o =>
                                            {
                                                // The work item may run after Dispose or after the
                                                // device went away, so those cases end without
                                                // touching the device.
                                                if (IsDisposed || Device == null || Device.Disposed)
                                                {
                                                    return;
                                                }

                                                try
                                                {
                                                    if (e.NewState == enumNMTState.Operational ||
                                                        e.NewState == enumNMTState.NMT_CS_BASIC_ETHERNET)
                                                    {
                                                        // Waits for the device to go online in 10 ms steps,
                                                        // at most 600 steps (6000 ms). A nonzero remainder
                                                        // means the device came online within that time.
                                                        int timeout = 6000;
                                                        while (Device.State != OnlineState.online && timeout > 0)
                                                        {
                                                            timeout -= 10;
                                                            Thread.Sleep(10);
                                                        }

                                                        if (timeout > 0)
                                                        {
                                                            if (BusManager.Instance.CurrentBusType != enumBusType.EplBus ||
                                                                !BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                                                            {
                                                                if (
                                                                    BusManager.Instance.CurrentBusType !=
                                                                    enumBusType.EtherCATBus ||
                                                                    !BusManager.Instance.BusConfig.EtherCatConfig.
                                                                         CyclicCommunication)
                                                                {
                                                                    // Reads the status word only if the cached entry is
                                                                    // not valid, so a value already received is not
                                                                    // requested twice.
                                                                    if (!m_statusWordEntry.IsValid)
                                                                    {
                                                                        Device.Read(m_statusWordEntry.Multiplexer);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        /*Work around for 2206 and 2207 SDO errors (main error was 2102) in packet analyzer when switching back to
                                                    NMT_CS_BASIC_ETHERNET state. If the status word is cleared before the drive goes offline it seems to work.*/
                                                        m_statusWordEntry.ResetToDefaultValue();
                                                    }
                                                }
                                                catch
                                                {
                                                    // Any exception in this block ends the work item
                                                    // silently, including the power-up reads below.
                                                    return;
                                                }

                                                // An old state of 0 or Undefined together with a new
                                                // state of PreOperational is treated as power-up.
                                                // Only then are the mode and control word read.
                                                if (e.OldState == 0 || e.OldState == enumNMTState.Undefined)
                                                {
                                                    if (e.NewState == enumNMTState.PreOperational)
                                                    {
                                                        // Power up, read mode and control word
                                                        int timeout = 6000;

                                                        while (Device.State != OnlineState.online && timeout > 0)
                                                        {
                                                            timeout -= 10;
                                                            Thread.Sleep(10);
                                                        }

                                                        if (timeout > 0)
                                                        {
                                                            // ReadModeFromDevice is a synchronous read. The
                                                            // control word read is asynchronous, and its value
                                                            // arrives through OnValueUpdated.
                                                            ReadModeFromDevice();
                                                            Device.Read(m_controlWordEntry.Multiplexer);

                                                            StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.MediumLevel,
                                                                                     "Drive [ID={0}] Reading the factor group values",
                                                                                     Device.ID);
                                                        }
                                                    }
                                                }
                                            });
        }

        /// <summary>
        /// Sets all values to the default value
        /// </summary>
        public void SetDefaultValues()
        {
            // Logs CurrentMode.Name, so a current mode must be set, as the constructor ensures.
            StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.HighLevel, "Drive [ID={0}] Setting the default values for {1} where necessary", Device.ID, CurrentMode.Name);

            ODMultiplexer odMux;
            uint theValue;

            // Holds m_syncLock for all reads and writes, so the mode checked below cannot be
            // replaced by ReadModeFromDevice or SetModeAsync halfway through.
            lock (m_syncLock)
            {
                // Set specific values
                if (CurrentMode == DriveModes.ProfilePositionMode)
                {
                    // Following Error Window
                    odMux = new ODMultiplexer(FollowingErrorWindowOdIndex);
                    // GetValue uses the cached entry when valid and otherwise reads synchronously,
                    // so each check here may cost one bus round trip.
                    theValue = GetValue<uint>(odMux);

                    // For the following error window, uint.MaxValue marks a value needing a
                    // default. For the other parameters the marker is 0.
                    if (theValue == uint.MaxValue)
                    {
                        // Defaults are stored in fixed units (degree, rpm, rpm/s). Each is
                        // converted to the factor group's current unit, scaled to drive units and
                        // truncated to the entry's integer type before a synchronous write.
                        double degValue = Properties.Settings.Default.FollowingErrorWindow;
                        double factoryValue = FactorGroup.ConvertPosition(PositionUnits.Degree,
                                                                          FactorGroup.CurrentPositionUnit, degValue);
                        uint scaledValue = (uint)FactorGroup.ScalePosition(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Following Error Timeout
                    odMux = new ODMultiplexer(FollowingErrorTimeoutOdIndex);
                    ushort shortValue = GetValue<ushort>(odMux);

                    if (shortValue == 0)
                    {
                        // The timeout default is written as a raw ushort with no unit conversion
                        // or scaling.
                        shortValue = (ushort)Properties.Settings.Default.FollowingErrorTimeout;

                        Device.WriteSync(odMux, shortValue);
                    }

                    // Max Profile Velocity
                    odMux = new ODMultiplexer(MaxProfileVelocityOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmValue = Properties.Settings.Default.MaxProfileVelocity;
                        double factoryValue = FactorGroup.ConvertVelocity(VelocityUnits.Rpm,
                                                                          FactorGroup.CurrentVelocityUnit, rpmValue);
                        uint scaledValue = (uint)FactorGroup.ScaleVelocity(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Profile Velocity
                    odMux = new ODMultiplexer(MotionProfileVelocityOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        // This setting is stored as text and parsed as an unsigned integer before
                        // conversion.
                        double rpmValue = uint.Parse(Properties.Settings.Default.ProfileVelocity);
                        double factoryValue = FactorGroup.ConvertVelocity(VelocityUnits.Rpm,
                                                                          FactorGroup.CurrentVelocityUnit, rpmValue);
                        uint scaledValue = (uint)FactorGroup.ScaleVelocity(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Profile Acceleration
                    odMux = new ODMultiplexer(ProfileAccelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.ProfileAcceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Profile Deceleration
                    odMux = new ODMultiplexer(ProfileDecelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.ProfileDeceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Quick Stop Deceleration
                    odMux = new ODMultiplexer(QuickStopDecelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.QuickStopDeceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Max Acceleration
                    odMux = new ODMultiplexer(MaxAccelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.MaxAcceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }
                }
                else if (CurrentMode == DriveModes.ProfileVelocityMode)
                {
                    // Velocity Window
                    odMux = new ODMultiplexer(VelocityWindowOdIndex);
                    // The velocity window and threshold are 16-bit entries. Their settings are
                    // truncated to ushort before conversion, and the scaled result is truncated
                    // again on write.
                    ushort theShortValue = GetValue<ushort>(odMux);

                    if (theShortValue == 0)
                    {
                        double rpmValue = (ushort)Properties.Settings.Default.VelocityWindow;
                        double factoryValue = FactorGroup.ConvertVelocity(VelocityUnits.Rpm,
                                                                          FactorGroup.CurrentVelocityUnit, rpmValue);
                        ushort scaledValue = (ushort)FactorGroup.ScaleVelocity(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Velocity Window Time
                    odMux = new ODMultiplexer(VelocityWindowTimeOdIndex);
                    theShortValue = GetValue<ushort>(odMux);

                    if (theShortValue == 0)
                    {
                        // Window and threshold times are written unscaled, like the following
                        // error timeout.
                        theShortValue = (ushort)Properties.Settings.Default.VelocityWindowTime;

                        Device.WriteSync(odMux, theShortValue);
                    }

                    // Velocity Threshold
                    odMux = new ODMultiplexer(VelocityThresholdOdIndex);
                    theShortValue = GetValue<ushort>(odMux);

                    if (theShortValue == 0)
                    {
                        double rpmValue = (ushort)Properties.Settings.Default.VelocityThreshold;
                        double factoryValue = FactorGroup.ConvertVelocity(VelocityUnits.Rpm,
                                                                          FactorGroup.CurrentVelocityUnit, rpmValue);
                        ushort scaledValue = (ushort)FactorGroup.ScaleVelocity(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Velocity Threshold Time
                    odMux = new ODMultiplexer(VelocityThresholdTimeOdIndex);
                    theShortValue = GetValue<ushort>(odMux);

                    if (theShortValue == 0)
                    {
                        theShortValue = (ushort)Properties.Settings.Default.VelocityThresholdTime;

                        Device.WriteSync(odMux, theShortValue);
                    }

                    // Max Profile Velocity
                    odMux = new ODMultiplexer(MaxProfileVelocityOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmValue = (uint)Properties.Settings.Default.MaxProfileVelocity;
                        double factoryValue = FactorGroup.ConvertVelocity(VelocityUnits.Rpm,
                                                                          FactorGroup.CurrentVelocityUnit, rpmValue);
                        uint scaledValue = (uint)FactorGroup.ScaleVelocity(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Profile Acceleration
                    odMux = new ODMultiplexer(ProfileAccelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.ProfileAcceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Profile Deceleration
                    odMux = new ODMultiplexer(ProfileDecelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.ProfileDeceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Quick Stop Deceleration
                    odMux = new ODMultiplexer(QuickStopDecelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.QuickStopDeceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Max Acceleration
                    odMux = new ODMultiplexer(MaxAccelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.MaxAcceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }
                }
                else if (CurrentMode == DriveModes.TorqueProfileMode)
                {
                    // Max Torque
                    odMux = new ODMultiplexer(MaxTorqueOdIndex);
                    // In torque profile mode both values are only fetched, which fills the cache
                    // by a synchronous read if needed. No default is written.
                    ushort theShortValue = GetValue<ushort>(odMux);

                    // Profile Slope
                    odMux = new ODMultiplexer(MotionProfileSlopeOdIndex);
                    theValue = GetValue<uint>(odMux);
                }
                else if (CurrentMode == DriveModes.HomingMode)
                {
                    odMux = new ODMultiplexer(HomingMethodOdIndex);
                    // Homing mode fetches the homing method the same way and discards the result.
                    GetValue<sbyte>(odMux);
                }
                else if (CurrentMode == DriveModes.IsdInertiaMeasurement)
                {
                    // Profile Acceleration
                    odMux = new ODMultiplexer(ProfileAccelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.ProfileAcceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Profile Deceleration
                    odMux = new ODMultiplexer(ProfileDecelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.ProfileDeceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }

                    // Quick Stop Deceleration
                    odMux = new ODMultiplexer(QuickStopDecelerationOdIndex);
                    theValue = GetValue<uint>(odMux);

                    if (theValue == 0)
                    {
                        double rpmPerSecondValue = Properties.Settings.Default.QuickStopDeceleration;
                        double factoryValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond,
                                                                              FactorGroup.CurrentAccelerationUnit,
                                                                              rpmPerSecondValue);
                        uint scaledValue = (uint)FactorGroup.ScaleAcceleration(factoryValue);

                        Device.WriteSync(odMux, scaledValue);
                    }
                }
            }
        }

        /// <summary>
        /// Gets an value from the device or the specified type
        /// </summary>
        /// <typeparam name="T">The type to get the value as</typeparam>
        /// <param name="mux">The implentation specific OD multiplexer</param>
        /// <returns>The value of the specified type</returns>
        private T GetValue<T>(ODMultiplexer mux)
        {
            // Assumes the device knows the entry. IsValid separates a cached value from one that
            // must be fetched.
            ODEBasic obb;
            Device.TryGetParameter(mux, out obb);

            if (obb.IsValid)
            {
                // The cached entry is cast to the typed entry for T, so T must match the entry's
                // declared type.
                return (obb as ObjectDictionaryEntry<T>).Value;
            }
            else
            {
                T value;
                // A synchronous read is used so the caller gets the current value rather than the
                // stale default.
                Device.ReadSync(mux, out value);
                return value;
            }
        }

        /// <summary>
        /// Sets the mode of operation of the drive asynchronously
        /// </summary>
        /// <param name="mode">The mode to use</param>
        /// <returns>Indicates whether the mode was set successfully</returns>
        public bool SetModeAsync(enumModesOfOperation mode)
        {
            // Works only on an online drive. Otherwise false is returned and nothing is written.
            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
            {
                return false;
            }

            bool modeOdIsInPdo = false;
            ODMultiplexer modeOdMux = new ODMultiplexer(ModeOfOperationOdIndex);

            // The mode entry counts as PDO-mapped only when the bus has process data enabled. The
            // CS PDO mapping is checked when active, else the user PDO mapping.
            if (Device.Bus.ProcessDataEnabled)
            {
                if (Device.CsPdoActive)
                {
                    modeOdIsInPdo = Device.CsPdoIsMapped(modeOdMux, true);
                }
                else
                {
                    modeOdIsInPdo = Device.UserPdoIsMapped(modeOdMux, true);
                }
            }

            // Without a PDO mapping, CurrentMode is refreshed by a synchronous read first, so the
            // comparison below is not made against a stale mode.
            if (!modeOdIsInPdo)
            {
                ReadModeFromDevice();
            }

            // When the drive already runs the requested mode, nothing is sent and the call
            // succeeds.
            if (CurrentMode.ModeId == mode)
                // Value does not need to be set
            {
                return true;
            }

            // The mode is sent as an sbyte, either through the mapped PDO or as an asynchronous
            // SDO write. True means the value was sent, not that the drive accepted it.
            if (modeOdIsInPdo)
            {
                Device.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(modeOdMux, (sbyte)mode));
            }
            else
            {
                Device.Write(modeOdMux, (sbyte)mode);
            }

            return true;
        }

        /// <summary>
        /// Sets the mode of operation of the drive synchrously
        /// </summary>
        /// <param name="mode">The mode to use</param>
        /// <param name="timeout">The timeout for setting the mode</param>
        /// <returns>Indicates whether the mode was set successfully</returns>
        public bool SetModeSync(enumModesOfOperation mode, int timeout)
        {
            // Builds on SetModeAsync, then waits for CurrentMode to change. CurrentMode is updated
            // when the mode display entry reaches OnValueUpdated.
            if (!SetModeAsync(mode))
            {
                return false;
            }

            // Waits 50 ms before the first check, then polls every 50 ms until the mode matches or
            // timeout ms have passed. For example, timeout 1000 allows about 20 polls after the
            // initial sleep.
            Thread.Sleep(50);
            sbyte lastValue = (sbyte)CurrentMode.ModeId;

            Stopwatch watch = new Stopwatch();
            watch.Start();
            while (CurrentMode.ModeId != mode && watch.ElapsedMilliseconds < timeout)
            {
                Thread.Sleep(50);
            }
            watch.Stop();
            watch = null;

            // Success is decided by the mode at the end of the wait, compared as sbyte values.
            lastValue = (sbyte)CurrentMode.ModeId;

            return lastValue == (sbyte)mode;
        }

        /// <summary>
        /// Reads the mode of operation from the device
        /// </summary>
        /// <returns>The current mode of operation</returns>
        private enumModesOfOperation ReadModeFromDevice()
        {
            // The online state is read before the lock. An offline drive is reported as NoMode
            // without any bus access.
            OnlineState currentState = Device.State;

            lock (m_syncLock)
            {
                if (currentState != OnlineState.online)
                {
                    // Setting CurrentMode here nests m_syncLock and may raise CurrentModeChanged
                    // while this lock is held.
                    CurrentMode = DriveMode.DriveModesInternal.GetMode(enumModesOfOperation.NoMode);
                    return CurrentMode.ModeId;
                }

                sbyte modeValue;
                // Reads the mode display entry rather than the requested mode entry, so the result
                // is the mode the drive actually runs.
                Device.ReadSync(new ODMultiplexer(ModeOfOperationDisplayOdIndex), out modeValue);

                // Set current mode
                CurrentMode = DriveModes.GetMode((enumModesOfOperation)modeValue);

                return (enumModesOfOperation)modeValue;
            }
        }

        /// <summary>
        /// Add event listeners
        /// </summary>
        private void AddEventListeners()
        {
            // Registers this object for every entry handled in OnValueUpdated.
            // RemoveEventListeners undoes the same set.
            Device.AddEventListener(m_controlWordEntry.Multiplexer, this);
            Device.AddEventListener(m_statusWordEntry.Multiplexer, this);

            // Main values
            Device.AddEventListener(new ODMultiplexer(ActualValueOdIndex), this);
            Device.AddEventListener(new ODMultiplexer(ActualVelocityOdIndex), this);

            Device.AddEventListener(new ODMultiplexer(CurveStatusWordOdIndex), this);

            // Curve status sub-indices 1 to 4 are registered in a group, and any exception there
            // is swallowed so drives without them still get the remaining listeners.
            try
            {
                Device.AddEventListener(new ODMultiplexer(CurveStatusWordOdIndex, 1), this);
                Device.AddEventListener(new ODMultiplexer(CurveStatusWordOdIndex, 2), this);
                Device.AddEventListener(new ODMultiplexer(CurveStatusWordOdIndex, 3), this);
                Device.AddEventListener(new ODMultiplexer(CurveStatusWordOdIndex, 4), this);
            }
            catch { }

            Device.AddEventListener(new ODMultiplexer(ModeOfOperationOdIndex), this);
            Device.AddEventListener(new ODMultiplexer(ModeOfOperationDisplayOdIndex), this);

            // Resets the cached status word entry whenever the device goes offline, so the NMT
            // handler's validity check treats it as unread.
            Device.GoneOffline += (o, sender) => m_statusWordEntry.ResetToDefaultValue();

            // Subclass listeners are added after the shared ones.
            AddSpecificListeners();
        }

        /// <summary>
        /// Removes event listeners
        /// </summary>
        private void RemoveEventListeners()
        {
            // Mirrors AddEventListeners, including the swallowed exceptions for the curve
            // sub-indices.
            Device.RemoveEventListener(m_controlWordEntry.Multiplexer, this);
            Device.RemoveEventListener(m_statusWordEntry.Multiplexer, this);

            // Main values
            Device.RemoveEventListener(new ODMultiplexer(ActualValueOdIndex), this);
            Device.RemoveEventListener(new ODMultiplexer(ActualVelocityOdIndex), this);

            Device.RemoveEventListener(new ODMultiplexer(CurveStatusWordOdIndex), this);

            try
            {
                Device.RemoveEventListener(new ODMultiplexer(CurveStatusWordOdIndex, 1), this);
                Device.RemoveEventListener(new ODMultiplexer(CurveStatusWordOdIndex, 2), this);
                Device.RemoveEventListener(new ODMultiplexer(CurveStatusWordOdIndex, 3), this);
                Device.RemoveEventListener(new ODMultiplexer(CurveStatusWordOdIndex, 4), this);
            }
            catch { }

            Device.RemoveEventListener(new ODMultiplexer(ModeOfOperationOdIndex), this);
            Device.RemoveEventListener(new ODMultiplexer(ModeOfOperationDisplayOdIndex), this);

            RemoveSpecificListeners();
        }

        /// <summary>
        /// Add event listeners which are specific for the implementation
        /// </summary>
        protected abstract void AddSpecificListeners();

        /// <summary>
        /// Remove event listeners which are specific for the implementation
        /// </summary>
        protected abstract void RemoveSpecificListeners();

        /// <summary>
        /// Called when the drive's state has changed
        /// </summary>
        /// <param name="oldState">The previous state</param>
        /// <param name="newState">The new state</param>
        protected abstract void OnChangeState(IDeviceState oldState, IDeviceState newState);

        /// <summary>
        /// Updates status etc. based on state change
        /// </summary>
        /// <param name="state">The new state</param>
        private void ChangeState(IDeviceState state)
        {
            // OnChangeState runs before either event, so subclass state is updated before
            // subscribers are told.
            IDeviceState oldstate = CurrentState;

            CurrentState = state;
            OnChangeState(oldstate, CurrentState);

            if (StateChanged != null)
            {
                StateChanged(this, new StateChangedEventArgs(Device, oldstate, CurrentState));
            }

            // The static event gets its own argument object with the same device and states as the
            // instance event.
            if (DriveStateChanged != null)
            {
                DriveStateChanged(this, new StateChangedEventArgs(Device, oldstate, CurrentState));
            }
        }

        /// <summary>
        /// Updates status etc. on status word received
        /// </summary>
        /// <param name="word">The status word</param>
        private void ProcessStatusWord(IStatusWord word)
        {
            // The new state is derived from the status word alone, and the mode reads the word
            // before the state comparison.
            IDeviceState state = DriveState.DriveStatesInternal.GetDriveStateFromStatusWord(word);

            CurrentMode.ReadStatusWord(word);

            // States are compared by reference. A state equal in value but a different instance
            // would count as a change.
            if ((object)state != (object)CurrentState)
            {
                ChangeState(state);
            }

            // When the mode asks to react, it rewrites the control word and the result is sent at
            // once on RPDO 1. This path builds the message without passing the bus type.
            if (CurrentMode.ReactToStatusWord())
            {
                CurrentMode.ConfigureControlWord(CurrentControlWord);
                SendPdo(((IWord)CurrentControlWord).ToMessage(), DriveControl.ControlWordRpdoIndex);
            }
        }

        /// <summary>
        /// Updates status etc. on control word received
        /// </summary>
        /// <param name="word">The control word</param>
        private void ProcessControlWord(IControlWord word)
        {
            // Passes the received control word to the current mode so it matches what the drive
            // holds.
            CurrentMode.ReadControlWord(word);
        }

        /// <summary>
        /// Transitions to the specified state
        /// </summary>
        /// <param name="state">The state to transition to</param>
        /// <returns>Indicates whether the transition was initiated (does not imply success)</returns>
        public bool TransitionToState(IDeviceState state)
        {
            // Offline drives get false without a command.
            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
            {
                return false;
            }

            // The current state supplies the command leading to the target. A null command means
            // no direct transition exists.
            ICommand cmd = CurrentState.GetCommand(state);

            if (cmd == null)
            {
                // Asking for the state the drive is already in counts as success.
                if (CurrentState.StateId == state.StateId)
                {
                    return true;
                }

                return false;
            }

            // True only means the control word was sent. The new state is known when a later
            // status word arrives.
            ExecuteCommand(cmd);

            return true;
        }

        /// <summary>
        /// Configures the control values in the control word
        /// </summary>
        private void ConfigureControlValues()
        {
            ((IWord)CurrentControlWord)[HaltBit] = m_halt;
            ((IWord)CurrentControlWord)[DcsBit] = m_dcsActive;

            // The parameter-set bit is written only when two sets exist. With one set bit 15 keeps
            // whatever the command or the drive put there.
            if (ControlParameterSetCount == 2)
            {
                switch (ActiveControlParameterSet)
                {
                    case 0:
                        ((IWord)CurrentControlWord)[ControlParamSetBit] = false;
                        break;
                    case 1:
                        ((IWord)CurrentControlWord)[ControlParamSetBit] = true;
                        break;
                }
            }

            // The mode is told about the updated word, but nothing is sent to the drive here.
            CurrentMode.ReadControlWord(CurrentControlWord);
        }

        protected override void ExecuteCommand(ICommand cmd)
        {
            // The command's word replaces the current one, and ConfigureControlValues then puts
            // the halt, DCS and parameter-set bits back, so a command cannot drop them.
            CurrentControlWord = cmd.GetControlWord(CurrentMode);
            ConfigureControlValues();
            // Built with the remembered bus type and sent on RPDO 1.
            Message message = ((IWord)CurrentControlWord).ToMessage(m_currentBusType);

            SendPdo(message, DriveControl.ControlWordRpdoIndex);

            // Clear the fault reset bit after 100ms
            if (cmd.Transition.InputState.StateId == DriveStates.Fault.StateId)
            {
                // A command leaving the fault state has its fault reset bit cleared 100 ms later
                // on a pool thread, and the word is sent again. Commands from other states send
                // just once.
                ThreadPool.QueueUserWorkItem(o =>
                                                 {
                                                     Thread.Sleep(100);
                                                     ((IWord)CurrentControlWord)[FaultResetBit] = false;
                                                     Message m = ((IWord)CurrentControlWord).ToMessage(m_currentBusType);

                                                     SendPdo(m, DriveControl.ControlWordRpdoIndex);
                                                 });
            }
        }

        /// <summary>
        /// Both overloads notify the handshake handler, if any, then hand the values to the
        /// device's PDO update.
        /// </summary>
        public bool UpdateViaPdo(params KeyValuePair<ODMultiplexer, object>[] values)
        {
            m_handshakeHandler?.OnSendPdo();
            return Device.UpdateViaPdo(values);
        }

        public bool UpdateViaPdo(Dictionary<ODMultiplexer, object> values)
        {
            m_handshakeHandler?.OnSendPdo();
            return Device.UpdateViaPdo(values);
        }

        public bool SendPdo(Message message, ushort rpdoIndex)
        {
            // A message without data is refused before any handshake notification.
            if (message.data == null)
            {
                return false;
            }

            m_handshakeHandler?.OnSendPdo();

            // Raw CAN messages on a CAN bus need their identifier set from the drive's RPDO
            // COB-ID. All other messages go to the device unchanged.
            if (message.data is CanApi2.TCANMsg && BusManager.Instance.CurrentBusType == enumBusType.CanBus)
            {
                CanApi2.TCANMsg canMsg = (CanApi2.TCANMsg)message.data;

                // Outside the range 1 to 4 the send is refused and an error is logged. For
                // example, rpdoIndex 5 returns false.
                if (rpdoIndex < 1 || rpdoIndex > 4)
                {
                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel,
                                             "The RPDO index {0} is invalid. It has to be between 1 and 4.", rpdoIndex);
                    return false;
                }

                if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
                {
                    return false;
                }

                // Fails if the device cannot map the RPDO number to a COB-ID.
                uint cobId = 0;

                if (!Device.GetCobIdFromRpdoIndex(rpdoIndex, out cobId))
                {
                    return false;
                }

                // Check for RTR indication
                if ((cobId & 1073741824) > 0)
                {
                    // Clear RTR indication bit (old way of specifying RTR frame)
                    cobId &= ~(uint)1073741824;
                }

                canMsg.ID = cobId;
                // The adjusted CAN message is wrapped in a new Message before sending.
                Device.SendPdo(new Message() { data = canMsg });

                return true;
            }
            else
            {
                Device.SendPdo(message);
                return true;
            }
        }

        /// <summary>
        /// Event called when OD parameters are updated
        /// </summary>
        /// <typeparam name="T">The type of the OD parameter</typeparam>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event data</param>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            // Dispatches on the OD index only. Each case casts e to the type it expects, and after
            // the switch the subclass hook sees every update.
            switch (e.Multiplexer.Index)
            {
                case StatusWordOdIndex:
                    {
                        IStatusWord oldword = Ds402StatusWord;

                        // Unchanged status word values are ignored, so state processing and
                        // StatusWordReceived run only on a real change.
                        if (!oldword.EqualsValue((e as ODEventArgs<ushort>).Value))
                        {
                            CurrentStatusWord.ReadODValue((e as ODEventArgs<ushort>).Value);
                            ProcessStatusWord(Ds402StatusWord);

                            if (StatusWordReceived != null)
                            {
                                StatusWordReceived(this, new EventArgs());
                            }
                        }

                        break;
                    }
                case ControlWordOdIndex:
                    {
                        // The received word replaces the current one. The locally kept halt, DCS
                        // and parameter-set bits are then applied again before the mode reads it.
                        CurrentControlWord.ReadODValue((e as ODEventArgs<ushort>).Value);

                        ConfigureControlValues();
                        ProcessControlWord(CurrentControlWord);

                        break;
                    }
                case CurveStatusWordOdIndex:
                    {
                        // Both branches below act only when the value changed.
                        if (!e.OldValue.Equals(e.Value))
                        {
                            // Below family 3, sub-index 1 arrives as one 64-bit value and is
                            // parsed directly. Below family 3 other sub-indices, and family 3 and
                            // above only sub-index 1, use the assembling path. Family 3 and above
                            // ignores other sub-indices.
                            if (ApplicationTypes.ProductFamily(Device) < 3 && e.Multiplexer.Subindex == 1)
                            {
                                // Sometimes drives can return error in sending curve data publicly to curve status word so to avoid parsing error surround with try catch.
                                try
                                {
                                    if (e is ODEventArgs<ulong>)
                                    {
                                        // Parsing is done under a lock on the status data object,
                                        // which the assembling path also takes.
                                        lock (CurrentCurveStatusData)
                                        {
                                            CurrentCurveStatusData.Parse((e as ODEventArgs<ulong>).Value);
                                            StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.MediumLevel,
                                                                     string.Format("Curve status [ID={0}]: {1}", Device.ID, CurrentCurveStatusData.ToString()));
                                        }

                                        if (StatusDataReceived != null)
                                        {
                                            StatusDataReceived(this, new EventArgs());
                                        }
                                    }
                                }
                                catch { }
                            }
                            else if (ApplicationTypes.ProductFamily(Device) < 3 || e.Multiplexer.Subindex == 1)
                            {
                                // Curve status word
                                ThreadPool.QueueUserWorkItem(o =>
                                {
                                    // Waits 10 ms before reading so the other sub-indices
                                    // delivered with this one have time to update in the cache.
                                    Thread.Sleep(10);

                                    lock (CurrentCurveStatusData)
                                    {
                                        ushort curveThreshold, curveError, curveDynLag, curveStatusBits;

                                        // Reads the cached values of sub-indices 1 to 4. A value
                                        // that cannot be read keeps its default of 0.
                                        Device.TryGetCurrentValue(new ODMultiplexer(CurveStatusWordOdIndex, 1), out curveThreshold);
                                        Device.TryGetCurrentValue(new ODMultiplexer(CurveStatusWordOdIndex, 2), out curveError);
                                        Device.TryGetCurrentValue(new ODMultiplexer(CurveStatusWordOdIndex, 3), out curveDynLag);
                                        Device.TryGetCurrentValue(new ODMultiplexer(CurveStatusWordOdIndex, 4), out curveStatusBits);

                                        var value = new byte[8];

                                        // Packs the four 16-bit parts into bytes 0–1, 2–3, 4–5 and
                                        // 6–7. The mask clears the top bit of the threshold and
                                        // turns it into an int, so four bytes are copied at offset
                                        // 0; bytes 2 and 3 are zero and are then overwritten by
                                        // curveError. For example, threshold 0x8005 is stored as
                                        // 0x0005.
                                        BitConverter.GetBytes(curveThreshold & 0x7FFF).CopyTo(value, 0);
                                        BitConverter.GetBytes(curveError).CopyTo(value, 2);
                                        BitConverter.GetBytes(curveDynLag).CopyTo(value, 4);
                                        BitConverter.GetBytes(curveStatusBits).CopyTo(value, 6);

                                        // GetBytes and ToUInt64 use the same byte order, so the
                                        // parts land in the same 16-bit positions of the parsed
                                        // value.
                                        CurrentCurveStatusData.Parse(BitConverter.ToUInt64(value, 0));
                                        StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.MediumLevel,
                                                                 string.Format("Curve status [ID={0}]: {1}", Device.ID, CurrentCurveStatusData.ToString()));
                                    }

                                    if (StatusDataReceived != null)
                                    {
                                        StatusDataReceived(this, new EventArgs());
                                    }
                                });
                            }
                        }

                        break;
                    }
                case ModeOfOperationDisplayOdIndex:
                    {
                        // The display entry holds the mode the drive runs, so it sets CurrentMode
                        // directly.
                        CurrentMode = DriveModes.GetMode((enumModesOfOperation)(e as ODEventArgs<sbyte>).Value);
                        break;
                    }
                case ModeOfOperationOdIndex:
                    {
                        // A change of the requested mode only triggers a background synchronous
                        // read of the display entry, which then sets CurrentMode.
                        ThreadPool.QueueUserWorkItem(o => ReadModeFromDevice());
                        break;
                    }
                case ActualValueOdIndex:
                case ActualVelocityOdIndex:
                    {
                        // Both actual position and actual velocity raise the same event, and the
                        // multiplexer tells them apart.
                        if (ActualValueUpdated != null)
                        {
                            ActualValueUpdated(sender, e.Multiplexer);
                        }
                        break;
                    }
                // These indices are matched but handled only by the subclass hook below.
                case PositionDemandValueOdIndex:
                case PositionActualValueInternalOdIndex:
                    {
                        break;
                    }
            }

            // Runs for every update, including indices not matched above.
            OnValueUpdatedSpecific(sender, e);
        }

        /// <summary>
        /// Event called when an OD parameter is updated
        /// </summary>
        /// <typeparam name="T">The type of the OD parameter</typeparam>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event data</param>
        protected abstract void OnValueUpdatedSpecific<T>(object sender, ODEventArgs<T> e);

        /// <summary>
        /// Engages the mounted brake
        /// </summary>
        public void EngageBrake()
        {
            if (HasBrake)
            {
                // Engaging writes 0 and lifting writes 1 to sub-index 0 of entry 0x3004, both as
                // asynchronous writes.
                ODMultiplexer brakeOd = new ODMultiplexer(BrakeOpeningReleaseSpeedOdIndex,
                                      BrakeOpeningReleaseSpeedOdSubIndex);

                Device.Write(brakeOd, (ushort)0);
            }
        }

        /// <summary>
        /// Lifts the mounted brake
        /// </summary>
        public void LiftBrake()
        {
            if (HasBrake)
            {
                ODMultiplexer brakeOd = new ODMultiplexer(BrakeOpeningReleaseSpeedOdIndex,
                                      BrakeOpeningReleaseSpeedOdSubIndex);

                Device.Write(brakeOd, (ushort)1);
            }
        }

        /// <summary>
        /// Performs the specified ISD curve operation
        /// </summary>
        /// <param name="co">ISD CurveOperation to perform</param>
        public void PerformCurveOperation(ICurveOperation co)
        {
            // Curve operations are queued on the device only while the drive is in curve mode. In
            // other modes the call does nothing.
            if (CurrentMode == DriveModes.IsdCurveMode)
            {
                Device.EnqueueCurveOperation(co as CurveControl.CurveDownloadOperation);
            }
        }

        /// <summary>
        /// Performs CurveWrite (or CurveUpdate)
        /// </summary>
        /// <param name="data">The byte array to write as curve</param>
        public void PerformSdoCurveDownload(byte[] data)
        {
            // In curve mode the raw bytes are written to 0x3803 by an asynchronous SDO write. In
            // other modes nothing is sent.
            if (CurrentMode == DriveModes.IsdCurveMode)
            {
                ODMultiplexer curveWriteOdMux = new ODMultiplexer(CurveSdoTransferOdIndex);

                Device.Write(curveWriteOdMux, data);
            }
        }

        /// <summary>
        /// Performs CurveWrite (or CurveUpdate)
        /// </summary>
        /// <param name="curveData">The curveData to write as curve</param>
        public void PerformSdoCurveDownload(CurveData curveData)
        {
            // Serialises the curve and sends it through the byte-array overload, with the same
            // mode check.
            this.PerformSdoCurveDownload(curveData.GetBytes());
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DriveControl()
        {
           // Cleans up through Dispose when the object is collected without being disposed.
           if(IsDisposed == false)
               Dispose();
        }

        /// <summary>
        /// Cleans up unmanaged resources
        /// </summary>
        public override void Dispose()
        {
            // Repeated calls return at once, because IsDisposed is set at the end.
            if (IsDisposed)
            {
                return;
            }

            // Listeners are removed only from a device that is not itself disposed.
            if (Device.Disposed == false)
            {
                // Remove event listeners on device
                RemoveEventListeners();
            }

            // Undoes the three subscriptions made in the constructor.
            DeviceManager.Instance.DeviceOnlineStateChanged -= Instance_DeviceOnlineStateChanged;
            Device.NmtStateChangedSync -= device_NmtStateChanged;
            BusManager.Instance.Connected -= Instance_Connected;

            // Reading FactorGroup here creates one under its lock if none exists yet. The field is
            // then cleared so the property would create a new one.
            FactorGroup.Dispose();
            lock (m_factorGroupLock)
            {
                m_factorGroup = null;
            }

            // The TouchProbe property returns null for unsupported drives, so only a probe on a
            // supporting drive is disposed and cleared.
            if (TouchProbe != null)
            {
                TouchProbe.Dispose();
                m_touchProbe = null;
            }

            // Set last. NMT work items queued earlier check this flag before touching the device.
            IsDisposed = true;
        }
        #endregion

        #region Delegate declarations

        /// <summary>
        /// Delegate that represents the event handler that is called when an actual value is updated
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event data</param>
        public delegate void ActualValueUpdatedEventHandler(object sender, ODMultiplexer e);

        /// <summary>
        /// Delegate that represents the event handler that is called when the drive's mode of operation is changed
        /// </summary>        
        public delegate void CurrentModeChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Receives each newly created instance while GetDriveControl still holds staticSyncLock.
        /// </summary>
        internal delegate void DriveControlCreatedEventHandler(DriveControl driveControl);

        #endregion
    }
}
