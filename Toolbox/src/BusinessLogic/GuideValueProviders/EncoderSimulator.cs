using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.Util.MathHelper;
using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{
    /// <summary>
    /// Simulates an encoder. Can be associated with drives and an external encoder.
    /// </summary>
    public abstract class EncoderSimulator : IGuideValueProvider, IDisposable
    {
        /// <summary>
        /// Set once the Disconnected handler is attached, so repeated Start calls do not subscribe
        /// it again.
        /// </summary>
        private volatile bool m_initialized;

        object m_syncLock = new object();

        /// <summary>
        /// The speed and position fields are changed only under m_syncLock; the volatile flags are
        /// also read without it.
        /// </summary>
        private volatile VelocityUnits m_unit;
        private double m_maxSpeedMillihertz;
        private double m_currentSpeedMillihertz;
        /// <summary>
        /// Relation between apparent velocity in [RPS] and angle [deg].
        /// </summary>
        private double m_degPerSecond;
        private double m_currentPosition;
        private volatile bool m_isStarted;

        private bool m_pause;

        #region Abstract members
        protected abstract void Process();
        public abstract double CycleTime_us { get; }

        protected abstract bool StartSpecific();
        public abstract void StopSpecific();

        public abstract IEnumerable<DriveDevice> TargetDrives { get; set; }
        public abstract bool SupportsBusType(enumBusType busType);
        #endregion Abstract members

        #region Properties
        /// <summary>
        /// Singleton access to cycle based encoder simulator.
        /// </summary>
        /// <param name="busType">
        /// Only enumBusType.EplBus and enumBusType.EtherCATBus are valid.
        /// </param>
        /// <returns>
        /// A EncoderSimulatorIsd510 instance or null, if the bus is not cyclic.
        /// </returns>
        public static EncoderSimulator GetEncoderSimulator(enumBusType busType)
        {
            // PROFINET and any other bus get null, so callers must check the result.
            if (busType == enumBusType.EplBus || busType == enumBusType.EtherCATBus)
                return EncoderSimulatorIsd510.Instance;
            return null;
        }

        /// <summary>
        /// Unit to use for velocity.
        /// </summary>
        public VelocityUnits Unit
        {
            get
            {
                lock (m_syncLock)
                {
                    return m_unit;
                }
            }
            set
            {
                lock (m_syncLock)
                {
                    m_unit = value;
                }
            }
        }

        public int NumberOfDecimalPlaces
        {
            get
            {
                // RPS is shown with three decimals; RPM and the other units are shown as whole
                // numbers.
                switch (Unit)
                {
                    case VelocityUnits.Rps:
                        return 3;
                    case VelocityUnits.Rpm:
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Max speed on 0 to 32768.
        /// </summary>
        public double MaxSpeedMillihertz
        {
            get
            {
                lock (m_syncLock)
                {
                    return m_maxSpeedMillihertz;
                }
            }
            set
            {
                lock (m_syncLock)
                {
                    // Values outside 0 to 32768 are ignored without an error, so the previous
                    // maximum stays.
                    if (value >= 0 && value <= 32768)
                        m_maxSpeedMillihertz = value;
                }
            }
        }

        /// <summary>
        /// Current speed.
        /// </summary>
        public double CurrentSpeedMillihertz
        {
            get
            {
                lock (m_syncLock)
                {
                    return m_currentSpeedMillihertz;
                }
            }
            set
            {
                lock (m_syncLock)
                {
                    // A speed whose magnitude is above the maximum is ignored. OnVelocityUpdated
                    // still fires and reports the unchanged speed.
                    if (Math.Abs(value) <= MaxSpeedMillihertz)
                    {
                        m_currentSpeedMillihertz = value;
                        // Millihertz is converted to RPM, then to RPS, then to degrees per second.
                        // Position is advanced in degrees per second.
                        double rpsJustDeclared = Units.RpmToRps(Units.MillihertzToRpm(m_currentSpeedMillihertz));

                        m_degPerSecond = Units.RevToDeg(rpsJustDeclared);
                    }
                }
                // Raised outside the lock, so handlers that read the properties back cannot
                // deadlock on m_syncLock.
                OnVelocityUpdated();
            }
        }

        /// <summary>
        /// Max speed in RPS.
        /// </summary>
        public double MaxSpeedRps
        {
            get
            {
                return Units.RpmToRps(MaxSpeedRpm);
            }
            set
            {
                MaxSpeedRpm = Units.RpsToRpm(value);
            }
        }

        /// <summary>
        /// Max speed in RPM.
        /// </summary>
        public double MaxSpeedRpm
        {
            get
            {
                return Units.MillihertzToRpm(MaxSpeedMillihertz);
            }
            set
            {
                MaxSpeedMillihertz = Units.RpmToMillihertz(value);
            }
        }

        /// <summary>
        /// Current speed in RPM.
        /// </summary>
        public double CurrentSpeedRpm
        {
            get
            {
                return Units.MillihertzToRpm(CurrentSpeedMillihertz);
            }
            set
            {
                CurrentSpeedMillihertz = Units.RpmToMillihertz(value);
            }
        }

        /// <summary>
        /// Current speed in RPS.
        /// </summary>
        public double CurrentSpeedRps
        {
            get
            {
                return Units.RpmToRps(CurrentSpeedRpm);
            }
            set
            {
                CurrentSpeedRpm = Units.RpsToRpm(value);
            }
        }

        /// <summary>
        /// Current position.
        /// </summary>
        public double CurrentPosition
        {
            get
            {
                lock (m_syncLock)
                {
                    return m_currentPosition;
                }
            }
            set
            {
                lock (m_syncLock)
                {
                    // The C# remainder keeps the sign, so negative results are shifted into the
                    // range from 0 to 360. For example, 370 becomes 10 and -10 becomes 350.
                    m_currentPosition = ((value % 360) + 360) % 360;
                }
                // Raised outside the lock, so handlers can read the position back without a
                // deadlock.
                OnPositionUpdated();
            }
        }
        #endregion Properties


        #region Events
        /// <summary>
        /// An event fired whenever the encoder position has been updated.
        /// </summary>
        public event PositionUpdatedEventHandler PositionUpdated;

        /// <summary>
        /// An event fired whenever the encoder speed has been updated.
        /// </summary>
        public event VelocityUpdatedEventHandler VelocityUpdated;

        /// <summary>
        /// Register a event handler for update of position. Called by drives.
        /// </summary>
        /// <param name="handler">The handler to register.</param>
        public void RegisterPositionEventHandler(PositionUpdatedEventHandler handler)
        {
            this.PositionUpdated += handler;
        }

        /// <summary>
        /// Unregister a event handler for update of position. Called by drives.
        /// </summary>
        /// <param name="handler">The handler to unregister.</param>
        public void UnregisterPositionEventHandler(PositionUpdatedEventHandler handler)
        {
            this.PositionUpdated -= handler;
        }

        /// <summary>
        /// Register a event handler for update of velocity. Called by drives.
        /// </summary>
        /// <param name="handler">The handler to register.</param>
        public void RegisterVelocityEventHandler(VelocityUpdatedEventHandler handler)
        {
            this.VelocityUpdated += handler;
        }

        /// <summary>
        /// Unregister a event handler for update of velocity. Called by drives.
        /// </summary>
        /// <param name="handler">The handler to unregister.</param>
        public void UnregisterVelocityEventHandler(VelocityUpdatedEventHandler handler)
        {
            this.VelocityUpdated -= handler;
        }

        /// <summary>
        /// Notify receivers that position has been updated.
        /// </summary>
        protected void OnPositionUpdated()
        {
            // PositionRaw is refreshed only while a position handler is registered; otherwise it
            // keeps its last value.
            if (this.PositionUpdated != null)
            {
                // Scales degrees to the full uint range: 90 degrees gives uint.MaxValue / 4 (about
                // 1073741823). The position is kept within 0 to 360, so the double fits before
                // the cast.
                PositionRaw = (uint)(m_currentPosition / 360 * uint.MaxValue);
                this.PositionUpdated(this, m_currentPosition, PositionRaw);
            }
        }

        /// <summary>
        /// Notify receivers that velocity has been updated.
        /// </summary>
        protected void OnVelocityUpdated()
        {
            if (this.VelocityUpdated != null)
            {
                this.VelocityUpdated(this, (float)CurrentSpeedRps);
            }
        }
        #endregion Events

        #region IGuideValueProvider
        public virtual uint PositionRaw { get; set; }

        public virtual double PositionDeg
        {
            get
            {
                return CurrentPosition;
            }
            set
            {
                CurrentPosition = value;
            }
        }

        public virtual double Velocity
        {
            get
            {
                return CurrentSpeedRps;
            }
            set
            {
                CurrentSpeedRps = value;
            }
        }

        public bool ExternalEncoderIsSupported
        {
            get { return false; }
        }

        public ExternalEncoderSettings ExternalEncoderSettings
        {
            get { return null; }
        }

        /// <summary>
        /// Converts microseconds to seconds: 1000 us gives 0.001 s.
        /// </summary>
        public virtual double CycleTime_s { get { return CycleTime_us / 1000000; } }

        public GuideValueProviderState State
        {
            get
            {
                if (m_isStarted)
                {
                    if (m_pause)
                    {
                        return GuideValueProviderState.paused;
                    }
                    return GuideValueProviderState.started;
                }
                return GuideValueProviderState.stopped;
            }
        }

        /// <summary>
        /// Start rotating, generating new angle values.
        /// </summary>
        public bool Start()
        {
            // Starting is refused unless the bus is online, and then no thread is started.
            if (BusManager.Instance.OnlineState != Dorrevia.Toolbox.BusinessLogic.OnlineState.online)
                return false;

            lock (m_syncLock)
            {
                if (!m_initialized)
                {
                    // Attached on the first Start only, so a lost bus connection stops the
                    // simulation.
                    BusManager.Instance.Disconnected += Instance_Disconnected;
                    m_initialized = true;
                }

                // Returns early when already running, so a second call never starts a second
                // processing loop.
                if (m_isStarted)
                    return true;

                // Called inside the lock, so velocity handlers run while m_syncLock is held.
                OnVelocityUpdated();

                m_isStarted = true;
            }
            // Called outside the lock. m_isStarted is already true, so a loop that checks it keeps
            // running.
            if (!StartSpecific())
            {
                lock (m_syncLock)
                {
                    m_isStarted = false;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stop rotating.
        /// </summary>
        public void Stop()
        {
            lock (m_syncLock)
            {
                if (!m_isStarted)
                    return;

                m_isStarted = false;
                // Clearing m_isStarted is what ends the processing loop; StopSpecific runs
                // afterwards, still under the lock.
                StopSpecific();
            }
        }

        /// <summary>
        /// Whether the encoder simulator is running.
        /// </summary>
        public bool DirectTransmission
        {
            get
            {
                return m_isStarted;
            }
        }

        /// <summary>
        /// Pause the EncoderSimulator. The encoder simulation will keep 
        /// the current position and not progress.
        /// </summary>
        public virtual bool Pause
        {
            get
            {
                lock (m_syncLock)
                {
                    return m_pause;
                }
            }
            set
            {
                lock (m_syncLock)
                {
                    m_pause = value;
                }
            }
        }

        public GuideValueSourceType Source
        {
            get
            {
                return GuideValueSourceType.EncoderSimulation;
            }

            set
            {

            }
        }

        public byte Shift
        {
            get
            {
                return 0;
            }

            set
            {

            }
        }

        /// <inheritdoc/>
        public bool SupportsBus(Dorrevia.Toolbox.BusinessLogic.IDeviceBus bus)
        {
            if (bus == null)
            {
                return false;
            }
            return SupportsBusType(bus.BusType);
        }
        #endregion IGuideValueProvider

        public bool EncoderSimulationIsSupported
        {
            get
            {
                return false;
            }
        }

        public DeviceEncoderSimulationSettings EncoderSimulationSettings
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Update the drive position based on the time that has passed and the velocity.
        /// </summary>
        /// <param name="cyclesPassed">The time that has passed, in cycles.</param>
        protected void UpdatePosition(double cyclesPassed)
        {
            // While paused, no time is accumulated, so resuming continues from the held position
            // without a jump.
            if (Pause == true)
            {
                return;
            }

            // Converts cycles to seconds. For example, 3 cycles of 0.001 s at 360 deg/s advance
            // the position by 1.08 degrees.
            double timePassed = cyclesPassed * CycleTime_s;

            // This read-modify-write goes through the property twice and is not atomic. The setter
            // wraps the result and raises PositionUpdated.
            CurrentPosition += m_degPerSecond * timePassed;
        }

        #region IDisposable
        public void Dispose()
        {
            // Unsubscribing is harmless even if Start never subscribed the handler.
            BusManager.Instance.Disconnected -= Instance_Disconnected;
        }

        private void Instance_Disconnected(object sender, EventArgs e)
        {
            Stop();
        }
        #endregion IDisposable
    }
}
