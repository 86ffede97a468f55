using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;

using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
	/// <summary>
	/// The drive control class exposes a simple interface for access to the controlword and statusword of 402 compliant drives
	/// </summary>
	public abstract class DriveControlDs402 : DeviceControl, IOdeValueChangedEventListener
	{
		private static object staticSyncLock = new object();

		private static Dictionary<DriveDevice, DriveControlDs402> currentControls = new Dictionary<DriveDevice, DriveControlDs402>();

		private static object m_driveControlCreatedLock = new object();

		protected static ODMultiplexer errorCodeMux = new ODMultiplexer(0x603F);
		protected static ODMultiplexer warningCodeMux = new ODMultiplexer(0x5FFE);
		protected static ODMultiplexer deviceProfileMux = new ODMultiplexer(0x4050);

		private object m_syncLock = new object();

		private FactorGroup m_factorGroup = null;
		private object m_factorGroupLock = new object();

		private IDriveMode m_currentMode;

		private ODEBasic m_controlWordEntry;
		private ODEBasic m_statusWordEntry;

		private TouchProbeControl.TouchProbeControl m_touchProbe = null;
		private object m_touchProbeLock = new object();

		private IStatusData m_currentStatusData;
		private object m_currentStatusDataSyncLock = new object();

		private bool m_dcsActive = false;

		private volatile bool m_halt = false;
		private object m_haltLock = new object();

		private byte m_activeControlParameterSet = 0;

		private enumBusType m_currentBusType = enumBusType.EplBus;

		private DriveControlHandshakeHandler m_handshakeHandler;

        public bool ProfileDS402_Active //Tells if the Ds402 profile is active
        {
            get
            {   
                return Device.DriveProfile == enumDriveProfile.Ds402;
            }
        }

        protected bool m_ProfileDS402_Active= false;

		/// <summary>
		/// Signals that the drive has changed state
		/// </summary>
		public static event StateChangedEventHandler DriveStateChanged;

		/// <summary>
		/// The event that signals that the state of this drive control has changed
		/// </summary>
		public event StateChangedEventHandler StateChanged;
		/// <summary>
		/// The event that signals that a new statusword has been received from the drive
		/// </summary>
		public event StatusWordReceivedEventHandler StatusWordReceived;
		/// <summary>
		/// The event that signals that a new cam status word has been received from the drive
		/// </summary>
		public event StatusWordReceivedEventHandler StatusDataReceived;

		public delegate void ActualValueUpdatedEventHandler(object sender, ODMultiplexer e);
		/// <summary>
		/// Signals that the actual value of the drive has been updated
		/// </summary>
		public event ActualValueUpdatedEventHandler ActualValueUpdated;

		public delegate void CurrentModeChangedEventHandler(object sender, EventArgs e);
		/// <summary>
		/// Signals that the current mode of operation has changed
		/// </summary>
		public event CurrentModeChangedEventHandler CurrentModeChanged;

		internal delegate void DriveControlCreatedEventHandler(DriveControlDs402 driveControl);
		internal static event DriveControlCreatedEventHandler DriveControlCreated;
		internal static void RegisterForDriveControlCreated(DriveControlDs402.DriveControlCreatedEventHandler handler)
		{
			lock (m_driveControlCreatedLock)
			{
				DriveControlCreated += handler;
			}
		}

		/// <summary>
		/// Is run whenever a DriveDevice is removed - checks if the device currently being managed, and if so, disposes
		/// and removes any DriveControl instances managing it.
		/// </summary>
		private static void Instance_DeviceRemoved(Object sender, DeviceManager.DeviceEventArgs e)
		{
			// When a removed device has a control, that control is disposed and then dropped from
			// the registry, so a later GetDriveControl builds a new one.
			lock (staticSyncLock)
			{
				if (e.device is DriveDevice && currentControls.ContainsKey(e.device as DriveDevice))
				{
					currentControls[e.device as DriveDevice].Dispose();
					currentControls.Remove(e.device as DriveDevice);
				}
			}
		}

		/// <summary>
		/// The static constructor subscribes once for the whole process, whatever the number of
		/// instances.
		/// </summary>
		static DriveControlDs402()
		{
			DeviceManager.Instance.DeviceRemoved += Instance_DeviceRemoved;
		}

		internal static void Clean()
		{
			// The keys are copied first because entries are removed while iterating, which would
			// invalidate an enumerator over the dictionary itself.
			lock (staticSyncLock)
			{
				var instanceKeys = new List<DriveDevice>(currentControls.Keys);
				foreach (var instance in instanceKeys)
				{
					if (instance.Disposed)
					{
						currentControls[instance].Dispose();
						currentControls.Remove(instance);
					}
				}
				instanceKeys.Clear();
			}
		}

        /// <summary>
		/// Checks if there already is created an instance of DriveControl for the given device
		/// </summary>
		/// <param name="device">The device to check</param>
		/// <returns>True if a DriveControl exists for the device</returns>
		public static bool IsDriveControlInitialized(DriveDevice device)
		{
			lock (staticSyncLock)
			{
				return currentControls.ContainsKey(device);
			}
		}

		/// <summary>
		/// Checks if the device supports Drive Functionality
		/// </summary>
		public static bool SupportsDrive(DriveDevice device)
		{
			ODEBasic entry;
			// Drive support requires both controlword 0x6040 and statusword 0x6041 to be present.
			if (device.TryGetParameter(new ODMultiplexer(0x6040), out entry))
			{
				if (device.TryGetParameter(new ODMultiplexer(0x6041), out entry))
				{
					return true;
				}
			}
			
			return false;
		}

        /// <summary>
        /// Gets an instance of a DriveControl object for the specified device
        /// </summary>
        /// <param name="device">The device</param>
        /// <returns>A DriveControl object of the appropriate type, or null if the device doesn't support drive functionality</returns>
        public static DriveControlDs402 GetDriveControl(DriveDevice device)
		{
			if (device == null)
				return null;

			lock (staticSyncLock)
			{
				// There is at most one control per device; later calls return the cached instance.
				if (!currentControls.ContainsKey(device))
				{
					if (!SupportsDrive(device))
					{
						return null;
					}

					// The concrete type is always the ISD500 implementation.
					DriveControlDs402 control = new DriveControlImpl.DriveControlIsd500(device);
					currentControls.Add(device, control);

					lock (m_driveControlCreatedLock)
					{
						// Creation handlers run under the creation lock and the registry lock, so
						// they must not call back into registration.
						if (DriveControlCreated != null)
						{
							DriveControlCreated.Invoke(control);
						}
					}
				}
				return currentControls[device];
			}

		}
		
		protected DriveControlDs402(DriveDevice device)
		{
			Device = device;
			// Without a bus, the bus type is None until a Connected event updates it.
			if (Device.Bus == null)
				m_currentBusType = enumBusType.None;
			else
				m_currentBusType = Device.Bus.BusType;

			//Sign up for events
			DeviceManager.Instance.DeviceOnlineStateChanged += Instance_DeviceOnlineStateChanged;
			device.NmtStateChangedSync += device_NmtStateChanged;
			BusManager.Instance.Connected += Instance_Connected;

			//Set the current values by default
			CurrentState = DriveState.DriveStatesInternal.Undefined;
			CurrentMode = DriveModes.GetMode(enumModesOfOperation.NoMode);
			CurrentWarningState = false;

			CurrentControlWord = new ControlWord();
			CurrentStatusWord = new StatusWord();

			// Get Controlword and Statusword entries
			ODMultiplexer statusWordMux = new ODMultiplexer(0x6041);
			ODMultiplexer controlWordMux = new ODMultiplexer(0x6040);
			// The entries stay null if the objects are absent. SupportsDrive guarantees both exist
			// when created through GetDriveControl.
			device.TryGetParameter(statusWordMux, out m_statusWordEntry);
			device.TryGetParameter(controlWordMux, out m_controlWordEntry);

			AddEventListeners();

			m_handshakeHandler = DriveControlHandshakeHandler.GetHandler(this);

			//If the drive is already online read the status word
			if (device.State == OnlineState.online || device.State == OnlineState.goingOnline)
			{
                Instance_DeviceOnlineStateChanged(this, new DeviceManager.DeviceEventArgs(device));
			}
        }

		/// <summary>
		/// Event handler for keeping track of which bus is currently connected
		/// </summary>
		private void Instance_Connected(object sender, BusEventArgs e)
		{
			m_currentBusType = e.BusType;
		}

		/// <summary>
		/// Event handler for online-state changed. On online, read the sw and prepare a value update handling.
		/// </summary>
		private void Instance_DeviceOnlineStateChanged(object sender, DeviceManager.DeviceEventArgs e)
		{
			// If not this device, exit
			if (this.Device != e.device)
				return;

			if (this.Device.State == OnlineState.online)
			{
                // When cyclic communication is active on the current bus, the statusword arrives
                // by PDO and no acyclic read is issued.
                if ((BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                    || BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus && BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication)
                {
                    // PDO take care of this
                }
                else
                {
                    Device.Read(m_statusWordEntry.Multiplexer);
                }
			}
		}

		/// <summary>
		/// Event handler for NMT-state changed - read values on first online state change 
		/// </summary>
		private void device_NmtStateChanged(object sender, NmtStateChangedEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(o =>
			{
				if (this.IsDisposed || this.Device == null || this.Device.Disposed)
					return;

				//Try to update the statusword if necessary
				try
				{
                    // Outside Operational and basic Ethernet, the cached statusword is reset so
                    // stale state is not shown.
                    if (e.NewState != enumNMTState.Operational && e.NewState != enumNMTState.NMT_CS_BASIC_ETHERNET)
                    {
                        // Remove Statusword on Nmt state change (if not Operational)
                        m_statusWordEntry.ResetToDefaultValue();
                    }
                    else
                    {
                        // Despite the name, this counter is in milliseconds: 6000 in steps of 10
                        // ms gives about six seconds of waiting for the device to go online.
                        int secondsToWait = 6000;
                        //Wait until we're online and then try to update the statusword
                        while (Device.State != OnlineState.online && secondsToWait > 0)
                        {
                            secondsToWait -= 10;
                            Thread.Sleep(10);
                        }

                        // A counter at zero means the device did not come online in time, and no
                        // read is attempted.
                        if (secondsToWait > 0)
                        {
                            if ((BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                                || BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus && BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication)
                            {
                                // PDO take care of this
                            }
                            else if (!m_statusWordEntry.IsValid)
                            {
                                Device.Read(m_statusWordEntry.Multiplexer);
                            }
                        }
                    }
				}
				catch
				{
                   // Any failure while refreshing the statusword ends the work item, so the
                   // first-boot reads below are skipped as well.
                   return;
				}

              
				// Only the first transition from Undefined or boot-up (Initialisation) to PreOperational reads the
				// mode and controlword, after the same six-second online wait.
				if (e.OldState == enumNMTState.Undefined || e.OldState == enumNMTState.Initialisation)
				{
					if (e.NewState == enumNMTState.PreOperational)
					{
						// Wait until we are online (guess we have to check that the drive is ready)
						int secondsToWait = 6000;
						while (Device.State != OnlineState.online && secondsToWait > 0)
						{
							secondsToWait -= 10;
							Thread.Sleep(10);
						}

						if (secondsToWait > 0)
						{
							// Read mode of operation
							ReadModeFromDevice();

							// Read control word
							Device.Read(m_controlWordEntry.Multiplexer);

							// Read factor group entries
							StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.MediumLevel, "{0}: Reading the factor group values", Device);
						}
					}
				}
			});
		}

		#region Values
		/// <summary>
		/// Set necessary values to the default value if they are equal 0
		/// </summary>
		public void SetDefaultValues()
		{
			// Each object is written only when its current value is the unset marker, so values
			// the user has already configured are kept.
			StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.HighLevel, "{0}: Setting the default values for {1} where necessary", Device, CurrentMode.Name);

			// The mode lock is held for all reads and writes, which blocks CurrentMode readers
			// until the synchronous writes finish.
			lock (m_syncLock)
			{
				if (CurrentMode == DriveModes.ProfilePositionMode)
				{
					ODMultiplexer followingErrorWindowMux = new ODMultiplexer(0x6065);
					uint followingErrorWindow = GetValue<uint>(followingErrorWindowMux);
                    // For the following error window, UInt32.MaxValue, not zero, is treated as
                    // unset.
                    if (followingErrorWindow == UInt32.MaxValue)
					{
                        uint value = Properties.Settings.Default.FollowingErrorWindow;
                        // Settings values are given in degrees, rpm or rpm per second. They are
                        // converted to the drive's current user unit and then scaled to the
                        // drive's internal value before writing.
                        double settingsConvertedValue = FactorGroup.ConvertPosition(PositionUnits.Degree, FactorGroup.CurrentPositionUnit, value);
						uint writeValue = (uint)FactorGroup.ScalePosition(settingsConvertedValue);
						Device.WriteSync(followingErrorWindowMux, writeValue);
					}

					ODMultiplexer followingErrorTimeoutMux = new ODMultiplexer(0x6066);
					if (GetValue<ushort>(followingErrorTimeoutMux) == 0)
					{
						ushort followingErrorTimeout = (ushort)Properties.Settings.Default.FollowingErrorTimeout;
						Device.WriteSync(followingErrorTimeoutMux, followingErrorTimeout);
					}

					ODMultiplexer maxProfileVelocityMux = new ODMultiplexer(0x607F);
					if (GetValue<uint>(maxProfileVelocityMux) == 0)
					{
						uint value = Properties.Settings.Default.MaxProfileVelocity;
						double settingsConvertedValue = FactorGroup.ConvertVelocity(VelocityUnits.Rpm, FactorGroup.CurrentVelocityUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleVelocity(settingsConvertedValue);
						Device.WriteSync(maxProfileVelocityMux, writeValue);
					}

					ODMultiplexer profileVelocityMux = new ODMultiplexer(0x6081);
					if (GetValue<uint>(profileVelocityMux) == 0)
					{
						uint value = uint.Parse(Properties.Settings.Default.ProfileVelocity);
						double settingsConvertedValue = FactorGroup.ConvertVelocity(VelocityUnits.Rpm, FactorGroup.CurrentVelocityUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleVelocity(settingsConvertedValue);
						Device.WriteSync(profileVelocityMux, writeValue);
					}

					ODMultiplexer profileAccelerationMux = new ODMultiplexer(0x6083);
					if (GetValue<uint>(profileAccelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.ProfileAcceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(profileAccelerationMux, writeValue);
					}

					ODMultiplexer profileDecelerationMux = new ODMultiplexer(0x6084);
					if (GetValue<uint>(profileDecelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.ProfileDeceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(profileDecelerationMux, writeValue);
					}

					ODMultiplexer quickStopDecelerationMux = new ODMultiplexer(0x6085);
					if (GetValue<uint>(quickStopDecelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.QuickStopDeceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(quickStopDecelerationMux, writeValue);
					}

					ODMultiplexer maxAccelerationMux = new ODMultiplexer(0x60C5);
					if (GetValue<uint>(maxAccelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.MaxAcceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(maxAccelerationMux, writeValue);
					}
				}
				else if (CurrentMode == DriveModes.ProfileVelocityMode)
				{
					ODMultiplexer velocityWindowMux = new ODMultiplexer(0x606D);
					if (GetValue<ushort>(velocityWindowMux) == 0)
					{
						ushort value = Properties.Settings.Default.VelocityWindow;
						double settingsConvertedValue = FactorGroup.ConvertVelocity(VelocityUnits.Rpm, FactorGroup.CurrentVelocityUnit, value);
						ushort writeValue = (ushort)FactorGroup.ScaleVelocity(settingsConvertedValue);
						Device.WriteSync(velocityWindowMux, writeValue);
					}

					ODMultiplexer velocityWindowTimeMux = new ODMultiplexer(0x606E);
					if (GetValue<ushort>(velocityWindowTimeMux) == 0)
					{
						ushort writeValue = Properties.Settings.Default.VelocityWindowTime;
						Device.WriteSync(velocityWindowTimeMux, writeValue);
					}

					ODMultiplexer velocityThresholdMux = new ODMultiplexer(0x606F);
					if (GetValue<ushort>(velocityThresholdMux) == 0)
					{
						ushort value = Properties.Settings.Default.VelocityThreshold;
						double settingsConvertedValue = FactorGroup.ConvertVelocity(VelocityUnits.Rpm, FactorGroup.CurrentVelocityUnit, value);
						ushort writeValue = (ushort)FactorGroup.ScaleVelocity(settingsConvertedValue);
						Device.WriteSync(velocityThresholdMux, writeValue);
					}

					ODMultiplexer velocityThresholdTimeMux = new ODMultiplexer(0x6070);
					if (GetValue<ushort>(velocityThresholdTimeMux) == 0)
					{
						ushort writeValue = Properties.Settings.Default.VelocityThresholdTime;
						Device.WriteSync(velocityThresholdTimeMux, writeValue);
					}

					ODMultiplexer maxProfileVelocityMux = new ODMultiplexer(0x607F);
					if (GetValue<uint>(maxProfileVelocityMux) == 0)
					{
						uint value = Properties.Settings.Default.MaxProfileVelocity;
						double settingsConvertedValue = FactorGroup.ConvertVelocity(VelocityUnits.Rpm, FactorGroup.CurrentVelocityUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleVelocity(settingsConvertedValue);
						Device.WriteSync(maxProfileVelocityMux, writeValue);
					}

					ODMultiplexer profileAccelerationMux = new ODMultiplexer(0x6083);
					if (GetValue<uint>(profileAccelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.ProfileAcceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(profileAccelerationMux, writeValue);
					}

					ODMultiplexer profileDecelerationMux = new ODMultiplexer(0x6084);
					if (GetValue<uint>(profileDecelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.ProfileDeceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(profileDecelerationMux, writeValue);
					}

					ODMultiplexer quickStopDecelerationMux = new ODMultiplexer(0x6085);
					if (GetValue<uint>(quickStopDecelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.QuickStopDeceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(quickStopDecelerationMux, writeValue);
					}

					ODMultiplexer maxAccelerationMux = new ODMultiplexer(0x60C5);
					if (GetValue<uint>(maxAccelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.MaxAcceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(maxAccelerationMux, writeValue);
					}
				}
				else if (CurrentMode == DriveModes.TorqueProfileMode)
				{
					ODMultiplexer maxTorqueMux = new ODMultiplexer(0x6072);
					if (GetValue<ushort>(maxTorqueMux) == 0x7FFF)
					{
						ushort value = Properties.Settings.Default.MaxTorque;
					}

					ODMultiplexer torqueSlopeMux = new ODMultiplexer(0x6087);
					if (GetValue<uint>(torqueSlopeMux) == 0)
					{
						uint value = Properties.Settings.Default.TorqueSlope;
					}
				}
				else if (CurrentMode == DriveModes.HomingMode)
				{
					ODMultiplexer homingMethodMux = new ODMultiplexer(0x6098);

					sbyte homingMethod = GetValue<sbyte>(homingMethodMux);
				}
				else if (CurrentMode == DriveModes.IsdInertiaMeasurement)
				{
					ODMultiplexer profileAccelerationMux = new ODMultiplexer(0x6083);
					if (GetValue<uint>(profileAccelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.ProfileAcceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(profileAccelerationMux, writeValue);
					}

					ODMultiplexer profileDecelerationMux = new ODMultiplexer(0x6084);
					if (GetValue<uint>(profileDecelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.ProfileDeceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(profileDecelerationMux, writeValue);
					}

					ODMultiplexer quickStopDecelerationMux = new ODMultiplexer(0x6085);
					if (GetValue<uint>(quickStopDecelerationMux) == 0)
					{
						uint value = Properties.Settings.Default.QuickStopDeceleration;
						double settingsConvertedValue = FactorGroup.ConvertAcceleration(AccelerationUnits.RpmPerSecond, FactorGroup.CurrentAccelerationUnit, value);
						uint writeValue = (uint)FactorGroup.ScaleAcceleration(settingsConvertedValue);
						Device.WriteSync(quickStopDecelerationMux, writeValue);
					}
				}
			}
		}

        private T GetValue<T>(ODMultiplexer mux)
		{
			ODEBasic entry;
            Device.TryGetParameter(mux, out entry);

			// A valid cached entry is used directly. Otherwise a synchronous read is made, so this
			// can block on the bus.
			if (entry.IsValid)
			{
				return (entry as ObjectDictionaryEntry<T>).Value;
			}
			else
			{
				// Use Device.ReadSync() (instead of Device.ReadParameterSync()) if speed is prioritezed
				T value;
                Device.ReadSync(mux, out value);
				return value;
			}
		}
        #endregion

        #region Mode of operation
        public bool SetModeAsync(enumModesOfOperation mode)
		{
			if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
			{
				return false;
			}

			bool modeOfOperationMapped = false;
			ODMultiplexer modesOfOperationMultiplex = new ODMultiplexer(0x6060);
			if (Device.Bus.ProcessDataEnabled)
			{
				if (Device.CsPdoActive)
				{
					modeOfOperationMapped = Device.CsPdoIsMapped(modesOfOperationMultiplex, true);
				}
				else
				{
					modeOfOperationMapped = Device.UserPdoIsMapped(modesOfOperationMultiplex, true);
				}
			}

			// When the mode object is not mapped into process data, the mode is re-read
			// acyclically so the comparison below uses the drive's real value.
			if (!modeOfOperationMapped)
			{
				// Read current mode (since acyclic downloads sets current mode to NoMode)
				ReadModeFromDevice();
			}

			// Return if already in correct mode
			if (CurrentMode.ModeId == mode)
			{
				return true;
			}

			// A mapped mode goes out with the next cyclic data; otherwise it is written by SDO.
			// Either way, true means only that the request was sent.
			if (modeOfOperationMapped)
			{
				// If in process: Use the CyclicData if active
				Device.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(modesOfOperationMultiplex, (sbyte)mode));
			}
			else
			{
				// Else write via acyclic SDO
				Device.Write(modesOfOperationMultiplex, (sbyte)mode);
			}

			return true;
		}

		public bool SetModeSync(enumModesOfOperation mode, int timeout)
		{
			if (!SetModeAsync(mode))
			{
				return false;
			}

			Stopwatch timer = new Stopwatch();
			timer.Start();
			// The mode is polled every 50 ms until it matches or the timeout in milliseconds
			// elapses. The loop sleeps at least once even if the mode already matches.
			do
			{
				Thread.Sleep(50);
			} while (CurrentMode.ModeId != mode && timer.ElapsedMilliseconds < timeout);
			timer.Stop();
			timer = null; // Released stopwatch to GC

			// This returns false on timeout even though the request was sent.
			return CurrentMode.ModeId == mode;
		}

		/// <summary>
		/// Reads the current mode of operation from the drive
		/// </summary>
		private enumModesOfOperation ReadModeFromDevice()
		{
			// Lock Device.State meanwhile so device doesn't change state inbetween check and read
			OnlineState state = Device.State;

			lock (m_syncLock)
			{
				if (state != OnlineState.online)
				{
					CurrentMode = DriveMode.DriveModesInternal.GetMode(enumModesOfOperation.NoMode);
					return CurrentMode.ModeId;
				}
				else
				{
					sbyte mode;
                    Device.ReadSync(new ODMultiplexer(0x6061), out mode);
					// Assigning the mode raises CurrentModeChanged only when a different mode
					// object results.
					CurrentMode = DriveModes.GetMode((enumModesOfOperation)mode);
					return (enumModesOfOperation)mode;
				}
			}
		}
		#endregion

		#region Listeners
		/// <summary>
		/// Adds the necessary event listeners
		/// </summary>
		private void AddEventListeners()
		{
			//Value updated listeners
			Device.AddEventListener(m_controlWordEntry.Multiplexer, this);
			Device.AddEventListener(m_statusWordEntry.Multiplexer, this);
			Device.AddEventListener(new ODMultiplexer(0x6064), this);
			Device.AddEventListener(new ODMultiplexer(0x606C), this);
            
            //Statusword2 (CS / SoE drive specific)
            Device.AddEventListener(new ODMultiplexer(0x3801), this);
            //Statusword2 same value on CS module and IP-module 
            try
            {
                Device.AddEventListener(new ODMultiplexer(0x3801, 1), this);
                Device.AddEventListener(new ODMultiplexer(0x3801, 2), this);
                Device.AddEventListener(new ODMultiplexer(0x3801, 3), this);
                Device.AddEventListener(new ODMultiplexer(0x3801, 4), this);
            }
            catch
            {}

			Device.AddEventListener(new ODMultiplexer(0x6061), this);
            
            
			//Statusword reset to 0 listener (zero means we have disconnected from the drive)
			Device.GoneOfflineEventHandler resetStatusword = (o, sender) =>
			{
				m_statusWordEntry.ResetToDefaultValue();
			};
			Device.GoneOffline += new Device.GoneOfflineEventHandler(resetStatusword.Invoke);

			AddSpecificListeners();
		}

		/// <summary>
		/// Removes the necessary eventlisteners
		/// </summary>
		private void RemoveEventListeners()
		{
			Device.RemoveEventListener(m_controlWordEntry.Multiplexer, this);
			Device.RemoveEventListener(m_statusWordEntry.Multiplexer, this);
			Device.RemoveEventListener(new ODMultiplexer(0x6064), this);
			Device.RemoveEventListener(new ODMultiplexer(0x606C), this);
            //Statusword2 (CS / SoE drive specific)
            Device.RemoveEventListener(new ODMultiplexer(0x3801), this);
            //Statusword2 same value on CS module and IP-module 
            try
            {
                Device.RemoveEventListener(new ODMultiplexer(0x3801, 1), this);
                Device.RemoveEventListener(new ODMultiplexer(0x3801, 2), this);
                Device.RemoveEventListener(new ODMultiplexer(0x3801, 3), this);
                Device.RemoveEventListener(new ODMultiplexer(0x3801, 4), this);
            }
            catch { }
			Device.RemoveEventListener(new ODMultiplexer(0x6061), this);

			RemoveSpecificListeners();
		}

		protected abstract void AddSpecificListeners();
		protected abstract void RemoveSpecificListeners();
		#endregion

		#region Sending messages

		/// <summary>
		/// Tries to set the drive state to the specified state. Non-blocking
		/// </summary>
		/// <param name="state">The state the drive should attempt to reach</param>
		public bool TransitionToState(IDeviceState state)
		{
			if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
			{
				return false;
			}

			ICommand cmd = CurrentState.GetCommand(state);
			if (cmd == null)
			{
				if (CurrentState.StateId == state.StateId)
					return true;
				return false;
			}

			ExecuteCommand(cmd);

			return true;
		}

		private void ConfigureControlValues()
		{
			// Bit 8 carries halt and bit 11 carries the dynamic controller switch.
			CurrentControlWord[8] = m_halt;

			CurrentControlWord[11] = m_dcsActive;

			// Bit 15 selects the control parameter set. It is written only when two sets exist,
			// with set 0 clearing the bit and set 1 setting it.
			if (ControlParameterSetCount == 2)
			{
				switch (ActiveControlParameterSet)
				{
					case 0:
						CurrentControlWord[15] = false;
						break;
					case 1:
						CurrentControlWord[15] = true;
						break;
				}
			}

			CurrentMode.ReadControlWord(CurrentControlWord);
		}

		protected override void ExecuteCommand(ICommand cmd)
		{
			// The controlword is rebuilt from the command for the current mode, then local bits
			// are applied before it is sent. Changing this order would drop the halt, DCS and
			// parameter-set bits.
			CurrentControlWord = cmd.GetControlWord(CurrentMode);
			ConfigureControlValues();
            Message message = CurrentControlWord.ToMessage(m_currentBusType);

            // The controlword is always sent through RPDO 1, and the handshake handler is notified
            // first.
            SendPdo(message, 1);

			// Special case for "Fault-reset" bit
			if (cmd.Transition.InputState.StateId == DriveStates.Fault.StateId)
			{
				// The fault-reset command sets bit 7 of the controlword. After 100 ms the bit is
				// cleared and the word is sent again, so the next reset produces a fresh rising
				// edge.
				ThreadPool.QueueUserWorkItem(o =>
				{
					System.Threading.Thread.Sleep(100);
					CurrentControlWord[7] = false;
					Message messageSend = CurrentControlWord.ToMessage(m_currentBusType);
					SendPdo(messageSend, 1);
				});
			}
		}

		public bool UpdateViaPdo(params KeyValuePair<ODMultiplexer, Object>[] values)
		{
			// Signal datachange to the handshake handler
			m_handshakeHandler.OnSendPdo();

			return Device.UpdateViaPdo(values);
		}

		public bool UpdateViaPdo(Dictionary<ODMultiplexer, object> values)
		{
			// Signal datachange to the handshake handler
			m_handshakeHandler.OnSendPdo();

			return Device.UpdateViaPdo(values);
		}

		public bool SendPdo(Message message, ushort rpdoIndex)
		{
			// A message without data is not sent, and the handshake handler is not notified.
			if (message.data == null)
			{
				return false;
			}

			// Signal datachange to the handshake handler
			m_handshakeHandler.OnSendPdo();

			Device.SendPdo(message);

			return true;
		}
		#endregion

		#region Recieve messages
		/// <summary>
		/// Processes a new statusword
		/// </summary>
		/// <param name="word">The new statusword</param>
		private void ProcessStatusWord(IStatusWord word)
		{
			// Get the new state
			IDeviceState newState = DriveState.DriveStatesInternal.GetDriveStateFromStatusWord(word);
			bool WarningChanged = (word.StatusWarning != CurrentWarningState);

            CurrentMode.ReadStatusWord(word);
            
			// A change of the warning bit alone also raises the state-changed events, even when
			// the drive state itself is unchanged.
			if (newState != CurrentState || WarningChanged)
			{
				ChangeState(newState);
			}

			if (CurrentMode.ReactToStatusWord())
			{
				CurrentMode.ConfigureControlWord(CurrentControlWord);
				SendPdo(CurrentControlWord.ToMessage(), 1);
			}

			// The warning code is read only on a warning edge, in either direction.
			if (WarningChanged)
			{
				Device.Read(warningCodeMux);
			}

			// The warning state is updated last, so the comparison above uses the value from the
			// previous statusword.
			CurrentWarningState = word.StatusWarning;
		}

		/// <summary>
		/// Processes a new controlword
		/// </summary>
		/// <param name="word">The new controlword</param>
		private void ProcessControlWord(IControlWord word)
		{
			CurrentMode.ReadControlWord(word);
		}

		/// <summary>
		/// Signals that the drive's state has changed
		/// </summary>
		/// <param name="state">The state the drive has changed to</param>
		private void ChangeState(IDeviceState state)
		{
			IDeviceState oldState = CurrentState;
			CurrentState = state;

			OnChangeState(oldState, CurrentState);

			if (StateChanged != null)
			{
				StateChanged(this, new StateChangedEventArgs(Device, oldState, CurrentState));
			}

			if (DriveStateChanged != null)
			{
				DriveStateChanged(this, new StateChangedEventArgs(Device, oldState, CurrentState));
			}
		}

		protected abstract void OnChangeState(IDeviceState oldState, IDeviceState newState);

		/// <summary>
		/// Signal that a odvalue as been updated on the device that this driveControl manages
		/// </summary>
		public void OnValueUpdated<T>(Object sender, ODEventArgs<T> e)
		{
			switch (e.Multiplexer.Index)
			{
				case 0x6041:
       				// The statusword is processed, and StatusWordReceived raised, only when the
       				// received value differs from the stored one. Repeated identical PDO values
       				// therefore cause no work and no event.
       				if (!Ds402StatusWord.EqualsValue(((e as ODEventArgs<UInt16>).Value)))
				    {
                        CurrentStatusWord.ReadODValue((e as ODEventArgs<UInt16>).Value);
				        ProcessStatusWord(Ds402StatusWord);
				        if (StatusWordReceived != null)
				        {
				            StatusWordReceived.Invoke(this, new EventArgs());
				        }
				    }
					break;
				case 0x6040:
					// The stored controlword takes the received value and then has halt, DCS and
					// parameter-set bits reapplied. The local settings therefore override those
					// bits from the drive.
					CurrentControlWord.ReadODValue((e as ODEventArgs<UInt16>).Value);
					ConfigureControlValues();
					ProcessControlWord(CurrentControlWord);
					break;
				case 0x6061:
					CurrentMode = DriveModes.GetMode((enumModesOfOperation)(e as ODEventArgs<sbyte>).Value);
					break;
				case 0x6064:
				case 0x606C:
					if (ActualValueUpdated != null)
					{
						ActualValueUpdated.Invoke(sender, e.Multiplexer);
					}
					break;
				case 0x3801: 
					// Only a change on subindex 1 triggers a rebuild. Changes on subindices 2 to 4
					// are picked up by the next subindex 1 change.
					if (e.Multiplexer.Subindex == 1)
					{
						// Check if the value has changed
						if (!e.OldValue.Equals(e.Value))
						{
							ThreadPool.QueueUserWorkItem(o =>
							{
								// Since statuswords2 is read three times in case of cam read, there needs to be a little
								// pause between every read if we want to change statusword information first
								Thread.Sleep(10);

								// The status data object itself is the lock, so a parse and its
								// log line cannot interleave with another parse of the same
								// object.
								lock (CurrentCurveStatusData)
								{
                                    ushort w1;
									Device.TryGetCurrentValue(new ODMultiplexer(0x3801, 1), out w1);
                                    ushort w2;
									Device.TryGetCurrentValue(new ODMultiplexer(0x3801, 2), out w2);
                                    ushort w3;
									Device.TryGetCurrentValue(new ODMultiplexer(0x3801, 3), out w3);
                                    ushort w4;
									Device.TryGetCurrentValue(new ODMultiplexer(0x3801, 4), out w4);
									byte[] data = new byte[8];
									// The masked value is an int, so GetBytes yields four bytes;
									// bytes 2 and 3 are zero here and are then overwritten by w2
									// on the next line. Bit 15 of the first word is cleared so it
									// never reaches the parsed status value. For example, w1 =
									// 0x8005 is stored as 0x0005.
									BitConverter.GetBytes((w1 & ~0x8000)).CopyTo(data, 0);
									BitConverter.GetBytes(w2).CopyTo(data, 2);
									BitConverter.GetBytes(w3).CopyTo(data, 4);
									BitConverter.GetBytes(w4).CopyTo(data, 6);

									// The four 16-bit words are packed little-endian, with w1 in
									// the lowest 16 bits and w4 in the highest. For example, w1=1,
									// w2=2, w3=3, w4=4 gives 0x0004000300020001.
									ulong statusWordValue = BitConverter.ToUInt64(data, 0);

									CurrentCurveStatusData.Parse(statusWordValue);
									StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.MediumLevel,
											string.Format("{0}: Curve status {1}", Device.ToString(), CurrentCurveStatusData.ToString()));
								}

								if (StatusDataReceived != null)
								{
									StatusDataReceived.Invoke(this, new EventArgs());
								}
							});
						}
					}
					break;
			}

			OnValueUpdatedSpecific<T>(sender, e);
		}

		protected abstract void OnValueUpdatedSpecific<T>(Object sender, ODEventArgs<T> e);
		#endregion

		#region Properties
		public DriveDevice Device
		{
			get;
			private set;
		}

        /// <summary>
		/// The warning bit of the last processed statusword
		/// </summary>
		public bool CurrentWarningState { get; private set; }

        /// <summary>
		/// The Mode of Operation of the Drive
		/// </summary>
		public IDriveMode CurrentMode
		{
			get
			{
				lock (m_syncLock)
				{
					return m_currentMode;
				}
			}
			private set
			{
				bool shouldSignal = false;
				lock (m_syncLock)
				{
					// This is a reference comparison, so modes are expected to be shared instances
					// from the mode table. Equal but distinct objects would count as a change.
					shouldSignal = (value != m_currentMode); // Object reference comparison
					if (shouldSignal)
					{
						m_currentMode = value;
					}
				}

				// Output and signal change, if new mode is different from old mode
				if (shouldSignal)
				{
					StandardOutput.WriteLine(LoggingLevel.HighLevel, "{0} Mode of operation changed to \"{1}\"", Device, value.Name);
					if (CurrentModeChanged != null)
					{
						CurrentModeChanged.Invoke(this, new EventArgs());
					}
				}
			}
		}

		/// <summary>
		/// Non-locking version for internal use
		/// </summary>
		internal IDriveMode CurrentModeThreadUnsafe
		{
			// This reads without taking the mode lock, for callers that may already be inside it.
			get
			{
				return this.m_currentMode;
			}
		}


		/// <summary>
		/// The statusword of the drive
		/// </summary>
		public IStatusWord Ds402StatusWord
		{
			get
			{
				return CurrentStatusWord as IStatusWord;
			}
		}

		/// <summary>
		/// The Factor Group for converting between scaled units and internal units
		/// </summary>
		public FactorGroup FactorGroup
		{
			get
			{
				lock (m_factorGroupLock)
				{
					// The factor group is created lazily on first use and reused afterwards.
					if (m_factorGroup == null)
					{
						m_factorGroup = new FactorGroup(Device);
					}
				}
				return m_factorGroup;
			}
		}

        /// <summary>
        /// Whether the drive supports the touch probe functionality
        /// </summary>
        public bool SupportsTouchProbe
        {
            get 
            {
                // Touch probe support is decided only by the firmware application type code
                // matching one of these values.
                if (this.Device.FirmwareVersion.ApplicationTypeCode == 0x310 ||
                  this.Device.FirmwareVersion.ApplicationTypeCode == 0x314 ||
                    this.Device.FirmwareVersion.ApplicationTypeCode == 0x320 ||
                      this.Device.FirmwareVersion.ApplicationTypeCode == 0x324 ||
                        this.Device.FirmwareVersion.ApplicationTypeCode == 0x340 || 
                          this.Device.FirmwareVersion.ApplicationTypeCode == 0x344 ||
                            this.Device.FirmwareVersion.ApplicationTypeCode == 0x510 ||
                              this.Device.FirmwareVersion.ApplicationTypeCode == 0x518 ||
                                this.Device.FirmwareVersion.ApplicationTypeCode == 0x520 ||
                                  this.Device.FirmwareVersion.ApplicationTypeCode == 0x528 ||
                                    this.Device.FirmwareVersion.ApplicationTypeCode == 0x540 ||
                                      this.Device.FirmwareVersion.ApplicationTypeCode == 0x548 ||
                                        this.Device.FirmwareVersion.ApplicationTypeCode == 0x810 ||
                                          this.Device.FirmwareVersion.ApplicationTypeCode == 0x820 ||
                                            this.Device.FirmwareVersion.ApplicationTypeCode == 0x840
                                                        )
                        return true;
                    else 
                        return false;
                
            }
        }

        /// <summary>
        /// The touch probe for the drive
        /// </summary>
        public TouchProbeControl.TouchProbeControl TouchProbe
        {
            get
            {
                // A drive whose application type code is not in the supported list always gets
                // null, and no instance is created.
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
		/// Returns a DataSetStatusData with useful information for CurveDatasets
		/// </summary>
		public IStatusData CurrentCurveStatusData
		{
			get
			{
				lock (m_currentStatusDataSyncLock)
				{
					// The curve status object is created lazily with a zero value and then reused,
					// because the parse code locks on this instance.
					if (m_currentStatusData == null)
					{
						m_currentStatusData = new CamStatusWord(0);
					}
					return m_currentStatusData;
				}
			}
		}

		/// <summary>
		/// Whether the drive has an intergrated motor holding brake or not
		/// </summary>
		public bool HasBrake
		{
            get
            {
                return true;
            }
        }

		/// <summary>
		/// Whether the drive supports dynamic controller switch (DCS parameter entry is available)
		/// </summary>
		public bool HasDcs
		{
			get
			{
				ODEBasic canonicalOde;
				// DCS support is detected by the presence of object 0x3840 in the dictionary.
				return Device.TryGetParameter(new ODMultiplexer(0x3840), out canonicalOde);
			}
		}

		/// <summary>
		/// Whether the Dynamic controller switch should be active
		/// </summary>
		public bool DcsActive
		{
			get
			{
				return m_dcsActive;
			}
			set
			{
				// Enabling only takes effect when the DCS entry exists in the object dictionary.
				// Disabling always succeeds.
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

				ConfigureControlValues();
			}
		}

		/// <summary>
		/// Whether the drive should halt
		/// </summary>
		public bool Halt
		{
			get
			{
				return m_halt;
			}
			set
			{
				lock (m_haltLock)
				{
					m_halt = value;
					ConfigureControlValues();
				}
			}
		}

		/// <summary>
		/// The number of supported Control Parameter Sets (ISD Resolver, Secondary Encoder)
		/// </summary>
		public byte ControlParameterSetCount
		{
			get
			{
				// On ISD at start-up is no PZD mapped in transmit and receive PD therefore no idea of control parameter sets
				return 2;
			}
		}

		/// <summary>
		/// The currently active Control Parameter Set (ISD Resolver, Secondary Encoder)
		/// </summary>
		public byte ActiveControlParameterSet
		{
			get
			{
				return m_activeControlParameterSet;
			}
			set
			{
				// With the count fixed at 2, only 0 and 1 are accepted. Larger values are ignored
				// and the previous set stays active, but the controlword is still reconfigured.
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

		#region Brake
		/// <summary>
		/// Sets the motor holding brake to ENGAGED
		/// </summary>
		public void EngageBrake()
		{
			if (HasBrake)
			{
				// The brake object takes 0 to engage and 1 to lift. The write is asynchronous and
				// does not wait for the drive.
				ODMultiplexer brakeMux = new ODMultiplexer(0x3004, 0);
                Device.Write(brakeMux, (UInt16)0);
            }
        }

        /// <summary>
        /// Sets the motor holding brake to LIFTED
        /// </summary>
        public void LiftBrake()
        {
            if (HasBrake)
            {
                ODMultiplexer brakeMux = new ODMultiplexer(0x3004, 0);
                Device.Write(brakeMux, (UInt16)1);
            }
        }
        #endregion

        #region Disposing
        ~DriveControlDs402()
		{
			// The finalizer disposes through the same path, so it also unsubscribes from the
			// singleton managers.
			if (!IsDisposed)
			{
				Dispose();
			}
		}

		public override void Dispose()
		{
			if (IsDisposed)
				return;

			// Listeners are removed only while the device still exists, because they are
			// registered on it.
			if (!Device.Disposed)
			{
				RemoveEventListeners();
			}

			DeviceManager.Instance.DeviceOnlineStateChanged -= Instance_DeviceOnlineStateChanged;
			Device.NmtStateChangedSync -= device_NmtStateChanged;
			BusManager.Instance.Connected -= Instance_Connected;

			// The factor group getter creates one if none exists, so disposing here can construct
			// and then dispose a fresh instance.
			FactorGroup.Dispose();
			lock (m_factorGroupLock)
			{
				m_factorGroup = null;
			}

			// The getter returns null for unsupported drives, so disposal is attempted only where
			// a probe can exist.
			if (TouchProbe != null)
			{
				TouchProbe.Dispose();
				m_touchProbe = null;
			}

			IsDisposed = true;
		}

		#endregion
	}
}
