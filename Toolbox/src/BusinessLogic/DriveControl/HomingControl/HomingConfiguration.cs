/*
 * Mirrors a drive's homing parameters from its object dictionary and writes changes back. Most
 * settings are read or written on each property access through Read<T> and Write<T>, which return
 * default or do nothing unless the device is online. The homing method and the dual analog input
 * configuration are cached instead: the object registers itself as a listener for those two
 * entries, and OnValueUpdated refreshes the cache whenever the device reports a value.
 * UpdateConfig loads the values at construction and again each time the device enters the
 * Operational NMT state. Dispose detaches the listeners and clears the drive control.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.HomingControl
{
    public class HomingConfiguration : IOdeValueChangedEventListener, IDisposable
    {
        /// <summary>
        /// Cleared by Dispose, so the background reads in UpdateConfig can tell a disposed instance
        /// apart from a real failure.
        /// </summary>
        private DriveControlDs402 m_driveControl;
        public DriveDevice Device
        {
            get { return m_driveControl.Device; }
        }
        public HomingConfiguration(DriveControlDs402 driveControl)
        {
            m_currentHomingMethod = HomingMethod.HomingMethods.Common.UnknownHomingMethod;
            m_driveControl = driveControl;
            // The listeners must be attached before the homing method is written, because the
            // setter's wait loop only ends early when OnValueUpdated sets the update flag.
            this.RegisterEventHandlers();
            // Holds a raw value of 0 until the device reports the real configuration through
            // OnValueUpdated.
            this.DualAnalogUserInputs = new DualAnalogUserInputsConfig(0);
            // Blocking, so the constructor waits for the device reads before it returns.
            this.UpdateConfig(true);
        }
        /// <summary>
        /// Volatile because the setter's wait loop polls this flag while OnValueUpdated sets it, so
        /// each poll must see the latest write.
        /// </summary>
        private volatile bool m_currentHomingMethodUpdated = false;
        /// <summary>
        /// Only OnValueUpdated replaces this value; neither accessor of CurrentHomingMethod assigns
        /// it.
        /// </summary>
        private HomingMethod m_currentHomingMethod;
        public HomingMethod CurrentHomingMethod
        {
            get
            {
                // A true flag means the cache is treated as current. When the device is offline,
                // the last cached method is returned without a device access, and that is the
                // unknown method until a value arrives.
                if (m_currentHomingMethodUpdated || 
                    Device.State != OnlineState.online)
                {
                    return this.m_currentHomingMethod;
                }
                var mux = new ODMultiplexer(OdIndex.ÓDHoming_Method);
                ODEBasic dictionaryEntry;
                this.Device.TryGetParameter(mux, out dictionaryEntry);
                // The value read here is discarded; the getter returns whatever OnValueUpdated has
                // stored in the cache.
                m_currentHomingMethodUpdated = false;
                sbyte dummy;
                this.Device.ReadSync<sbyte>(mux, out dummy);
                // Marks the cache current whether or not an update arrived, so later gets skip the
                // device until the setter clears the flag again.
                m_currentHomingMethodUpdated = true;
                return this.m_currentHomingMethod;
            }
            set {
                // Writes are dropped without error when the device is offline or the id equals the
                // cached one, and the flag is left as it was.
                if (Device.State != OnlineState.online)
                {
                    return;
                }
                if (value.HomingMethodId == this.m_currentHomingMethod.HomingMethodId)
                {
                    return;
                }
                // Clearing the flag first lets the loop below detect the confirmation, which
                // OnValueUpdated gives by setting it.
                this.m_currentHomingMethodUpdated = false;
                Device.Write(new ODMultiplexer(OdIndex.ÓDHoming_Method), value.HomingMethodId);
                // Polls every 10 ms for at most 201 rounds (i runs from 2000 down to 0), which is
                // about two seconds. On timeout the setter still returns, and the flag stays
                // false, so the next get reads from the device again.
                for (int i = 2000; 
                    !m_currentHomingMethodUpdated && i >= 0; 
                    i = i - 10)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
        }
        /// <summary>
        /// With blocking true the caller waits for every read. Otherwise the two cached entries are
        /// requested with Device.Read and the four limit values are fetched on a thread-pool
        /// thread, so the method returns at once.
        /// </summary>
        public void UpdateConfig(bool blocking)
        {
            ODMultiplexer m1 = new ODMultiplexer(OdIndex.ÓDHoming_Method);
            ODMultiplexer m2 = new ODMultiplexer(OdIndex.ÓDDual_Analog_User_Inputs_Config);
            if (blocking)
            {
                sbyte dummy;
                this.Device.ReadSync(m1, out dummy);
                ushort dummy2;
                this.Device.ReadSync(m2, out dummy2);
                // These getters run only for their side effect: Read<T> fetches from the device
                // any entry whose cached copy is not valid.
                var dummy3 = this.HomingLimitSpeed;
                var dummy4 = this.HomingLimitTime;
                var dummy5 = this.HomingLimitDistance;
                var dummy6 = this.HomingDeceleration;
            }
            else
            {
                this.Device.Read(m1, 0);
                this.Device.Read(m2, 0);
                System.Threading.ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        // Dispose may already have run before the work item starts, and Device
                        // would then throw.
                        if (m_driveControl == null)
                        {
                            return;
                        }
                        var dummy3 = HomingLimitSpeed;
                        var dummy4 = HomingLimitTime;
                        var dummy5 = HomingLimitDistance;
                        var dummy6 = HomingDeceleration;
                    }
                    catch (NullReferenceException)
                    {
                        // Disposal may clear the drive control while the reads are running.
                        if (m_driveControl != null)
                        {
                            throw;
                        }
                    }
                });
            }
        }
        private T Read<T>(ODMultiplexer mux)
        {
            // When the device is offline, or the entry is missing, the result is default(T), which
            // a caller cannot tell apart from a real zero.
            if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
            {
                ODEBasic entry;
                if (!this.Device.TryGetParameter(mux, out entry))
                {
                    return default(T);
                }
                T value;
                // T must match the entry's stored type; an explicit cast to a different entry type
                // throws InvalidCastException.
                ObjectDictionaryEntry<T> typedEntry = (ObjectDictionaryEntry<T>)entry;
                // A valid cached value is used without a device access. Otherwise the value is
                // read synchronously, and any nonzero status counts as a failure and yields
                // default(T).
                if (typedEntry.IsValid)
                {
                    value = typedEntry.Value;
                }
                else if (Device.ReadSync<T>(mux, out value) != 0)
                {
                    value = default(T);
                }
                return value;
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// The value is dropped without error when the device is offline, and the result of
        /// WriteSync is ignored.
        /// </summary>
        private void Write<T>(ODMultiplexer mux, T value)
        {
            if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
            {
                Device.WriteSync<T>(mux, value);
            }
        }

        public DualAnalogUserInputsConfig DualAnalogUserInputs { get; private set; }
        public void WriteDualAnalogUserInputsConfig()
        {
            // Packs the current settings into one 16-bit value; edits to DualAnalogUserInputs
            // reach the device only through this method.
            ushort v = DualAnalogUserInputs.ToOdValue();
            var mux = new ODMultiplexer(OdIndex.ÓDDual_Analog_User_Inputs_Config);
            Write(mux, v);
        }
        /// <summary>
        /// Sub-index 1 of the homing speeds entry; HomingSpeedSearchForZero uses sub-index 2.
        /// </summary>
        public uint HomingSpeedSearchForSwitch
        {
            get
            {
                var mux = new ODMultiplexer(OdIndex.ÓDHoming_Speeds, 1);
                return Read<UInt32>(mux);
            }
            set
            {
                var mux = new ODMultiplexer(OdIndex.ÓDHoming_Speeds, 1);
                Write<UInt32>(mux, value);
            }
        }
        public uint HomingSpeedSearchForZero
        {
            get
            {
                var mux = new ODMultiplexer(OdIndex.ÓDHoming_Speeds, 2);
                return Read<UInt32>(mux);
            }
            set
            {
                var mux = new ODMultiplexer(OdIndex.ÓDHoming_Speeds, 2);
                Write<UInt32>(mux, value);
            }
        }
        public uint HomingAcceleration
        {
            get
            {
                var mux = new ODMultiplexer(OdIndex.ÓDHoming_Acceleration);
                return Read<UInt32>(mux);
            }
            set
            {
                var mux = new ODMultiplexer(OdIndex.ÓDHoming_Acceleration);
                Write<UInt32>(mux, value);
            }
        }
        public int HomingOffset
        {
            get
            {
                var mux = new ODMultiplexer(OdIndex.ÓDHome_Offset);
                return Read<Int32>(mux);
            }
            set
            {
                var mux = new ODMultiplexer(OdIndex.ÓDHome_Offset);
                Write<Int32>(mux, value);
            }
        }

        /// <summary>
        /// This property and the next four use sub-indices 1 to 5 of one entry. The type argument
        /// for each sub-index must match its stored type, because Read&lt;T&gt; casts to it.
        /// </summary>
        public uint HomingLimitSpeed
        {
            get
            {
                var mux = new ODMultiplexer(OdIndex.ÓD_Limit_Motor_Setup_request, 1);
                return Read<UInt32>(mux);
            }
            set
            {
                var mux = new ODMultiplexer(OdIndex.ÓD_Limit_Motor_Setup_request, 1);
                Write<UInt32>(mux, value);
            }
        }
        public ushort HomingLimitTime
        {
            get
            {
                var mux = new ODMultiplexer(OdIndex.ÓD_Limit_Motor_Setup_request, 2);
                return Read<UInt16>(mux);
            }
            set
            {
                var mux = new ODMultiplexer(OdIndex.ÓD_Limit_Motor_Setup_request, 2);
                Write<UInt16>(mux, value);
            }
        }
        public uint HomingLimitDistance
        {
            get
            {
                var mux = new ODMultiplexer(OdIndex.ÓD_Limit_Motor_Setup_request, 3);
                return Read<UInt32>(mux);
            }
            set
            {
                var mux = new ODMultiplexer(OdIndex.ÓD_Limit_Motor_Setup_request, 3);
                Write<UInt32>(mux, value);
            }
        }
        public uint HomingDeceleration
        {
            get
            {
                var mux = new ODMultiplexer(OdIndex.ÓD_Limit_Motor_Setup_request, 4);
                return Read<UInt32>(mux);
            }
            set
            {
                var mux = new ODMultiplexer(OdIndex.ÓD_Limit_Motor_Setup_request, 4);
                Write<UInt32>(mux, value);
            }
        }

        public byte HomingSyncFunction
        {
            get
            {
                var mux = new ODMultiplexer(OdIndex.ÓD_Limit_Motor_Setup_request, 5);
                return Read<byte>(mux);
            }
            set
            {
                var mux = new ODMultiplexer(OdIndex.ÓD_Limit_Motor_Setup_request, 5);
                Write<byte>(mux, value);
            }
        }

        /// <summary>
        /// The registered multiplexers and handler must match those in UnregisterEventHandlers,
        /// since removal uses the same indices and this instance.
        /// </summary>
        private void RegisterEventHandlers()
        {
            this.Device.NmtStateChanged += this.Device_NmtStateChanged;
            this.Device.AddEventListener(new ODMultiplexer(OdIndex.ÓDHoming_Method), this);
            this.Device.AddEventListener(new ODMultiplexer(OdIndex.ÓDDual_Analog_User_Inputs_Config), this);
        }
        private void UnregisterEventHandlers()
        {
            this.Device.NmtStateChanged -= this.Device_NmtStateChanged;
            this.Device.RemoveEventListener(new ODMultiplexer(OdIndex.ÓDHoming_Method), this);
            this.Device.RemoveEventListener(new ODMultiplexer(OdIndex.ÓDDual_Analog_User_Inputs_Config), this);
        }
        private void Device_NmtStateChanged(object sender, NmtStateChangedEventArgs e)
        {
            // Uses the non-blocking path, so the handler returns without waiting on device reads.
            if (e.NewState == enumNMTState.Operational)
            {
                this.UpdateConfig(false);
            }
        }

        /// <summary>
        /// Only the two registered entries are handled, and all others are ignored. If T does not
        /// match an entry's type, the as cast yields null and reading Value throws
        /// NullReferenceException.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            var index = e.Multiplexer.Index;
            switch (index)
            {
                case OdIndex.ÓDHoming_Method:
                    // The raw sbyte id is resolved through the ISD500 method table for this
                    // device.
                    m_currentHomingMethod = HomingMethod.HomingMethods.ISD500.GetHomingMethod(((e as ODEventArgs<sbyte>).Value), this.Device);
                    m_currentHomingMethodUpdated = true;
                    break;
                case OdIndex.ÓDDual_Analog_User_Inputs_Config:
                    this.DualAnalogUserInputs.ReadODValue((e as ODEventArgs<ushort>).Value);
                    break;
            }
        }
        
        #region "Disposable"
        /// <summary>
        /// Listeners are detached before the drive control is cleared, because
        /// UnregisterEventHandlers reaches the device through it. After that, Device throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            this.UnregisterEventHandlers();
            m_driveControl = null;
        }
        #endregion "Disposable"
    }
}
