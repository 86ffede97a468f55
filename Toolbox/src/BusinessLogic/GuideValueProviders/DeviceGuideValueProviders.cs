/*
 * Turns a device's guide-value entries and encoder-simulation entries into properties, and passes
 * the device's position and velocity change notifications on to subscribers.
 * DeviceGuideValueProvider registers itself as a listener on the position and velocity addresses.
 * Subclasses route those notifications through OnValueUpdated into OnPositionUpdated or
 * OnVelocityUpdated, which raise the events under one lock per event. The static GetProvider picks
 * the subclass cache from the device type. Settings properties do synchronous ReadSync or
 * WriteSync calls after an online check, while PositionRaw and Velocity read the device's current
 * values. The base class keeps a stopped, started or paused state under m_stateLock.
 */
using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;



namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{
    /// <summary>
    /// Each property does a synchronous fieldbus read or write. Reads return 0 (false for Enabled)
    /// when the device is offline or the read fails, and writes are silently dropped when it is
    /// offline.
    /// </summary>
    public class DeviceEncoderSimulationSettings
    {
        /// <summary>
        /// These are static, so every instance shares one address object per setting, and the
        /// getter and setter of each property use the same object.
        /// </summary>
        private static ODMultiplexer enableMux = new ODMultiplexer(0x2070, 0);
        private static ODMultiplexer speedLimitMux = new ODMultiplexer(0x2071, 0);
        private static ODMultiplexer velocityMux = new ODMultiplexer(0x2072, 0);
        private static ODMultiplexer accelerationMux = new ODMultiplexer(0x2073, 0);
        private static ODMultiplexer decelerationMux = new ODMultiplexer(0x2074, 0);
        private static ODMultiplexer jerkMux = new ODMultiplexer(0x2075, 0);

        /// <summary>
        /// Set only by the constructor. Each property asks DeviceManager for this device's online
        /// state before it goes to the bus.
        /// </summary>
        private Device m_device;

        public bool Enabled
        {
            get
            {
                // The && chain short-circuits, so ReadSync runs only when the device is online,
                // and enable is compared only after ReadSync returned 0.
                UInt16 enable;
                // Only a value of exactly 1 counts as enabled.
                return DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(enableMux, out enable) == 0 && enable == 1;
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    // Writes the UInt16 width that the getter reads, as 1 or 0.
                    m_device.WriteSync(enableMux, value ? (UInt16)1 : (UInt16)0);
                }
            }
        }

        public float SpeedLimit
        {
            get
            {
                float speedLimit;
                // A nonzero ReadSync result and an offline device both give 0.0f, so a stored zero
                // cannot be told apart from a failed read. Velocity, Acceleration, Deceleration
                // and Jerk below follow the same pattern.
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(speedLimitMux, out speedLimit) == 0)
                {
                    return speedLimit;
                }
                else
                {
                    return 0.0f;
                }
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    // The result of WriteSync is not checked, so a rejected write goes unreported
                    // to the caller.
                    m_device.WriteSync(speedLimitMux, value);
                }
            }
        }

        public float Velocity
        {
            get
            {
                float velocity;
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(velocityMux, out velocity) == 0)
                {
                    return velocity;
                }
                else
                {
                    return 0.0f;
                }
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    m_device.WriteSync(velocityMux, value);
                }
            }
        }

        public float Acceleration
        {
            get
            {
                float acceleration;
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(accelerationMux, out acceleration) == 0)
                {
                    return acceleration;
                }
                else
                {
                    return 0.0f;
                }
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    m_device.WriteSync(accelerationMux, value);
                }
            }
        }
        public float Deceleration
        {
            get
            {
                float deceleration;
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(decelerationMux, out deceleration) == 0)
                {
                    return deceleration;
                }
                else
                {
                    return 0.0f;
                }
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    m_device.WriteSync(decelerationMux, value);
                }
            }
        }
        public float Jerk
        {
            get
            {
                float jerk;
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(jerkMux, out jerk) == 0)
                {
                    return jerk;
                }
                else
                {
                    return 0.0f;
                }
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    m_device.WriteSync(jerkMux, value);
                }
            }
        }

        /// <summary>
        /// The constructor is internal, so instances come from this assembly. The provider base
        /// constructor builds one for each provider.
        /// </summary>
        internal DeviceEncoderSimulationSettings(Device device)
        {
            m_device = device;
        }
    }

    /// <summary>
    /// Base for per-device guide-value sources. It listens for position and velocity changes on the
    /// device and passes them on to registered handlers.
    /// </summary>
    public abstract class DeviceGuideValueProvider<DT> : IGuideValueProvider, IDisposable, IOdeValueChangedEventListener
        where DT : Device
    {
        /// <summary>
        /// These constructors take no subindex argument. Subclasses compare the multiplexer of an
        /// incoming event against these fields to tell position updates from velocity updates.
        /// </summary>
        protected static ODMultiplexer guideValuePositionReferenceMux = new ODMultiplexer(0x2022);
        protected static ODMultiplexer guideValueVelocityReferenceMux = new ODMultiplexer(0x2025);
        protected static ODMultiplexer guideValueReferenceOptionCodeMux = new ODMultiplexer(0x2023);

        /// <summary>
        /// This lock is protected so that subclasses can guard their own state work with the lock
        /// that Start, Stop and Pause use.
        /// </summary>
        protected object m_stateLock = new object();
        private GuideValueProviderState m_state;
        /// <summary>
        /// Nothing here adds entries. The list is only copied by the TargetDrives getter and
        /// cleared by its setter.
        /// </summary>
        private List<DriveDevice> m_targetDevices;
        private object m_targetDevicesLock = new object();
        /// <summary>
        /// Position and velocity have separate locks, so a slow position handler does not hold up
        /// velocity delivery.
        /// </summary>
        private object m_positionUpdateLock = new object();
        private object m_velocityUpdatedLock = new object();

        public abstract DT Device { get; protected set; }
        public abstract bool SupportsBusType(enumBusType busType);
        public abstract bool SupportsBus(IDeviceBus bus);

        public DeviceGuideValueProvider(DT device)
        {
            // Device is assigned first, through the subclass's abstract setter, because the
            // properties read it back.
            this.Device = device;
            m_state = GuideValueProviderState.stopped;
            m_targetDevices = new List<DriveDevice>();
            this.ExternalEncoderSettings = new ExternalEncoderSettings(device);
            this.EncoderSimulationSettings = new DeviceEncoderSimulationSettings(device);

            // Registered in the constructor so that OnValueUpdated receives changes from the
            // moment the provider exists.
            device.AddEventListener(guideValuePositionReferenceMux, this);
            device.AddEventListener(guideValueVelocityReferenceMux, this);
        }

        /// <summary>
        /// Dispatches on DeviceType to the cache of the matching subclass. The result is null when
        /// the requested DT does not match that subclass's device type.
        /// </summary>
        public static DeviceGuideValueProvider<DT> GetProvider(DT device)
        {
            // A null device returns null before DeviceType is read.
            if (device == null)
                return null;

            switch (device.DeviceType)
            {
                case enumDeviceType.Drive:
                    return DriveGuideValueProvider.GetProvider(device as DriveDevice) as DeviceGuideValueProvider<DT>;
                case enumDeviceType.Sab:
                    return SabGuideValueProvider.GetProvider(device as SabDevice) as DeviceGuideValueProvider<DT>;
                case enumDeviceType.Psm:
                    return PsmGuideValueProvider.GetProvider(device as PsmDevice) as DeviceGuideValueProvider<DT>;
                case enumDeviceType.Dam:
                    return DamGuideValueProvider.GetProvider(device as DamDevice) as DeviceGuideValueProvider<DT>;
                // Any device type not listed here gets no provider.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the state whatever it was before, so calling Start while paused also resumes. The
        /// base version always returns true.
        /// </summary>
        public virtual bool Start()
        {
            lock (m_stateLock)
            {
                m_state = GuideValueProviderState.started;
            }
            return true;
        }

        /// <summary>
        /// Goes to stopped from any state. After that, setting Pause to false does nothing, because
        /// only paused moves back to started.
        /// </summary>
        public virtual void Stop()
        {
            lock (m_stateLock)
            {
                m_state = GuideValueProviderState.stopped;
            }
        }

        /// <summary>
        /// Does not remove the listeners added in the constructor. Subclasses that need cleanup
        /// override this method.
        /// </summary>
        public virtual void Dispose()
        {
            //Do nothing by default.
        }

        /// <summary>
        /// Receives events for both registered addresses. An implementation must pick the address
        /// and call OnPositionUpdated or OnVelocityUpdated.
        /// </summary>
        public abstract void OnValueUpdated<T>(object sender, ODEventArgs<T> e);

        /// <summary>
        /// These events are public, so a handler attached with += directly skips the locks that the
        /// Register methods take.
        /// </summary>
        public event PositionUpdatedEventHandler PositionUpdated;
        public event VelocityUpdatedEventHandler VelocityUpdated;
        /// <summary>
        /// Registering takes the same lock as raising, so the handler list cannot change while it
        /// is being invoked.
        /// </summary>
        public void RegisterPositionEventHandler(PositionUpdatedEventHandler handler)
        {
            lock (m_positionUpdateLock)
            {
                PositionUpdated += handler;
            }
        }
        public void UnregisterPositionEventHandler(PositionUpdatedEventHandler handler)
        {
            lock (m_positionUpdateLock)
            {
                PositionUpdated -= handler;
            }
        }

        public void RegisterVelocityEventHandler(VelocityUpdatedEventHandler handler)
        {
            lock (m_velocityUpdatedLock)
            {
                VelocityUpdated += handler;
            }
        }
        public void UnregisterVelocityEventHandler(VelocityUpdatedEventHandler handler)
        {
            lock (m_velocityUpdatedLock)
            {
                VelocityUpdated -= handler;
            }
        }

        /// <summary>
        /// Scales the raw 32-bit position to degrees: 2^32-1 raw is 360 degrees, and 0x80000000 is
        /// about 180 degrees.
        /// </summary>
        protected void OnPositionUpdated(uint positionRaw)
        {
            // The handler runs inside the lock, so a handler that registers or unregisters on
            // another thread and waits for it will block.
            lock (m_positionUpdateLock)
            {
                if (PositionUpdated != null)
                {
                    // Example: a raw value of 0x40000000 (1073741824) divided by 4.294967295e9 is
                    // about 0.25, and times 360 that is about 90.0 degrees.
                    double positionDeg = (positionRaw / 4.294967295e9) * 360.0;
                    // Handlers get both the degree value and the unscaled raw value.
                    PositionUpdated(this, positionDeg, positionRaw);
                }
            }
        }

        protected void OnVelocityUpdated(float velocityRps)
        {
            lock (m_velocityUpdatedLock)
            {
                if (VelocityUpdated != null)
                {
                    // The velocity is passed on without scaling.
                    VelocityUpdated(this, velocityRps);
                }
            }
        }

        public uint PositionRaw
        {
            get
            {
                uint value;
                // Any failed lookup is ignored, so the value returned is whatever
                // TryGetCurrentValue leaves in the out parameter.
                Device.TryGetCurrentValue(guideValuePositionReferenceMux, out value);
                return value;
            }
        }

        public double PositionDeg
        {
            get
            {
                // Uses the same scaling as OnPositionUpdated but reads the stored current value,
                // so it does not wait for an event. A raw value of 0 gives 0 degrees.
                return (PositionRaw / 4.294967295e9) * 360.0;
            }
        }

        public double Velocity
        {
            get
            {
                float value;
                // As in PositionRaw, the result of the lookup is ignored. The float is widened to
                // double on return.
                Device.TryGetCurrentValue(guideValueVelocityReferenceMux, out value);
                return value;
            }
        }

        /// <summary>
        /// Returns -1 when communication is not cyclic or the bus is not Powerlink or EtherCAT.
        /// </summary>
        public double CycleTime_us
        {
            get
            {
                // The bus type and configuration are read again on each call, with no caching.
                switch (BusManager.Instance.CurrentBusType)
                {
                    case enumBusType.EplBus:
                        if (BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                        {
                            // The Powerlink cycle length is returned without scaling, while the
                            // EtherCAT branch divides its value by 1000.
                            return (double)(BusManager.Instance.BusConfig.PowerlinkConfig.NMT_CycleLen_U32);
                        }
                        else
                        {
                            return -1;
                        }
                    case enumBusType.EtherCATBus:
                        if (BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication)
                        {
                            // Integer division before the cast drops the remainder, so 1500 gives
                            // 1.
                            return (double)(BusManager.Instance.BusConfig.EtherCatConfig.NMT_CycleLen_U32 / 1000);
                        }
                        else
                        {
                            return -1;
                        }
                    default:
                        return -1;
                }
            }
        }

        public bool Pause
        {
            get
            {
                lock (m_stateLock)
                {
                    // Returns false both when stopped and when started.
                    return this.m_state == GuideValueProviderState.paused;
                }
            }
            // Setting true moves started to paused; setting false moves paused back to started.
            set
            {
                lock (m_stateLock)
                {
                    // Setting true while stopped, or false while started, leaves the state
                    // unchanged.
                    if (value && this.m_state == GuideValueProviderState.started)
                    {
                        this.m_state = GuideValueProviderState.paused;
                    }
                    else if (!value && this.m_state == GuideValueProviderState.paused)
                    {
                        this.m_state = GuideValueProviderState.started;
                    }
                }
            }
        }

        public bool DirectTransmission
        {
            get
            {
                // Every branch returns false, so the bus type does not affect the result.
                switch (BusManager.Instance.CurrentBusType)
                {
                    case enumBusType.EplBus:
                        //Not supported
                        return false;
                    case enumBusType.EtherCATBus:
                        return false;//Not supported
                    default:
                        return false;
                }
            }
        }


        public GuideValueProviderState State
        {
            get
            {
                lock (m_stateLock)
                {
                    return m_state;
                }
            }
        }
        public IEnumerable<DriveDevice> TargetDrives
        {
            get
            {
                // Returns a new list on each call, so changes a caller makes to it do not reach
                // m_targetDevices.
                return new List<DriveDevice>(this.m_targetDevices);
            }
            // Ignores the value and just empties the list.
            set
            {
                //Not supported feature, ignore.
                m_targetDevices.Clear();
            }
        }

        /// <summary>
        /// The source sits in bits 14 and 15 of the reference option code, and the shift sits in
        /// the low bits.
        /// </summary>
        public virtual GuideValueSourceType Source
        {
            get
            {
                UInt16 refOptionCode;
                if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online && Device.ReadSync(guideValueReferenceOptionCodeMux, out refOptionCode) == 0)
                {
                    // Shifting right by 14 leaves only the top two bits, so the cast sees 0 to 3.
                    // For example, 0x8005 gives 2.
                    return (GuideValueSourceType)(refOptionCode >> 14);
                }
                else
                {
                    return GuideValueSourceType.Unknown;
                }
            }
            set
            {
                // Unknown is never written, and nothing is written while the device is offline.
                if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online && value != GuideValueSourceType.Unknown)
                {
                    // Reads Shift from the device first, so the current shift is kept. This costs
                    // a second bus read before the write.
                    UInt16 refOptionCode = (UInt16)(((UInt16)value << 14) | Shift);
                    Device.WriteSync(guideValueReferenceOptionCodeMux, refOptionCode);
                }
            }
        }

        public byte Shift
        {
            get
            {
                UInt16 refOptionCode;
                if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online && Device.ReadSync(guideValueReferenceOptionCodeMux, out refOptionCode) == 0)
                {
                    // Five bits, so the value read back is 0 to 31.
                    return (byte)(refOptionCode & 0x001F);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online && value <= 0x20)
                {
                    // Reads Source from the device first so the top two bits are kept. For
                    // example, source 2 and value 3 give (2 << 14) | 3 = 0x8003.
                    UInt16 refOptionCode = (UInt16)(((UInt16)Source << 14) | value);
                    Device.WriteSync(guideValueReferenceOptionCodeMux, refOptionCode);
                }
            }
        }
        public bool ExternalEncoderIsSupported
        {
            get
            {
                //Defer checking whether or not external encoder is supported to the device.
                return true;
            }
        }
        /// <summary>
        /// Created once in the constructor for the same device. The private setter keeps callers
        /// from replacing it.
        /// </summary>
        public ExternalEncoderSettings ExternalEncoderSettings { get; private set; }
        public bool EncoderSimulationIsSupported
        {
            get
            {
                //Defer checking whether or not encoder simulation is supported to the device.
                return true;
            }
        }
        /// <summary>
        /// Built in the constructor from the same device, and it cannot be replaced from outside.
        /// </summary>
        public DeviceEncoderSimulationSettings EncoderSimulationSettings { get; private set; }
    }
}
