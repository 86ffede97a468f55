/*
 * Keeps one drive-control object per drive device that exposes parameters 967 and 968. It follows
 * the drive's state from status-word updates and moves it between states by writing control words.
 * GetDriveControl creates instances on demand and caches them in a static registry guarded by
 * staticSyncLock, announcing each new instance to DriveControlCreated subscribers; device removal
 * and Clean dispose instances and drop them from the registry. Each instance listens to value
 * updates of several device parameters, and OnValueUpdated dispatches them by index into state
 * changes, alarm and warning logging, and follow-up reads. Online-state and NMT-state events
 * trigger fresh reads, and every command goes through ExecuteCommand, which rebuilds and writes
 * the cached control word.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl
{
	public class ProfiDriveControl : DeviceControl, IOdeValueChangedEventListener
	{
		/// <summary>
		/// Guards every access to currentControls, including removal on device events.
		/// </summary>
		private static readonly object staticSyncLock;

		/// <summary>
		/// Holds at most one instance per device; only GetDriveControl adds entries, and only
		/// Instance_DeviceRemoved and Clean remove them.
		/// </summary>
		private static readonly Dictionary<DriveDevice, ProfiDriveControl> currentControls;

		/// <summary>
		/// Guards m_currentMode through the CurrentMode accessors.
		/// </summary>
		private readonly object m_syncLock = new object();

		/// <summary>
		/// Makes subscribing to DriveControlCreated and raising it in GetDriveControl mutually
		/// exclusive.
		/// </summary>
		private static object m_driveControlCreatedLock;

		/// <summary>
		/// HasAlarm and HasWarning index the status word with the literals 3 and 7, which match
		/// these constants.
		/// </summary>
		public const int ALARM_BIT_INDEX = 3;

		public const int WARNING_BIT_INDEX = 7;

		/// <summary>
		/// The constructor fills these entries through TryGetParameter and relies on the control,
		/// status, error and warning entries being present, because AddEventListeners uses them
		/// without a null check; the other four may stay null.
		/// </summary>
		private ODEBasic m_controlWordEntry;

		private ODEBasic m_statusWordEntry;

		private ODEBasic m_errorCodeEntry;

		private ODEBasic m_warningCodeEntry;

		private ODEBasic m_faultNumberEntry;

		private ODEBasic m_faultSituationsEntry;

		private ODEBasic m_faultMessagesEntry;

		private ODEBasic m_deviceProfileEntry;

		/// <summary>
		/// Defaults that stay in place when parameter 950 subindex 0 or 1 is missing; they are
		/// overwritten by the constructor and by index 950 updates.
		/// </summary>
		private ushort nOfFaultSituations = 8;

		private ushort nOfFaultMessages = 1;

		/// <summary>
		/// Taken from the device's bus at construction, or None without a bus, then replaced on
		/// each bus Connected event.
		/// </summary>
		private enumBusType m_currentBusType = enumBusType.ProfiNetBus;

		/// <summary>
		/// Stored so the same delegate instance can be unsubscribed in RemoveEventListeners.
		/// </summary>
		private Device.GoneOfflineEventHandler m_goneOfflineHandler;

		/// <summary>
		/// Cached copy of ProfiDriveActive, refreshed in the constructor and on index 16464
		/// updates; it gates alarm and warning logging.
		/// </summary>
		private bool m_ProfiDriveActive;

		private IDriveMode m_currentMode;

		public DriveDevice Device { get; private set; }

		/// <summary>
		/// Recomputed from Device.DriveProfile on each read; true only for the AC1, AC4 and AC4DSC
		/// profiles.
		/// </summary>
		public bool ProfiDriveActive
		{
			get
			{
				enumDriveProfile driveProfile = Device.DriveProfile;
				if (driveProfile != enumDriveProfile.ProfiDriveAc1 && driveProfile != enumDriveProfile.ProfiDriveAc4 && driveProfile != enumDriveProfile.ProfiDriveAc4DSC)
				{
					return false;
				}
				return true;
			}
		}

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
				lock (m_syncLock)
				{
					m_currentMode = value;
				}
			}
		}

		/// <summary>
		/// Returns the mode without taking m_syncLock.
		/// </summary>
		internal IDriveMode CurrentModeThreadUnsafe => m_currentMode;

		/// <summary>
		/// The constructor stores a StatusWord in the base property, so this cast returns that
		/// object.
		/// </summary>
		public new StatusWord StatusWord => base.CurrentStatusWord as StatusWord;

		public event StateChangedEventHandler StateChanged;

		public event StatusWordReceivedEventHandler StatusWordReceived;

		public bool HasBrake => true;

		public bool HasAlarm => CurrentStatusWord[3];

		/// <summary>
		/// Alarm bit as seen by the previous ProcessStatusWord call, compared with HasAlarm to
		/// detect changes of the alarm bit.
		/// </summary>
		private bool HasAlarmActive { get; set; }

		public bool HasWarning => CurrentStatusWord[7];

		/// <summary>
		/// The warning bit of the last processed status word.
		/// </summary>
		public bool CurrentWarningState { get; private set; }

		/// <summary>
		/// A set alarm bit overrides the state colour with red.
		/// </summary>
		public override Color StatusColor
		{
			get
			{
				if (HasAlarm)
				{
					return Color.Red;
				}
				return base.CurrentState.StateColor;
			}
		}

		public static event StateChangedEventHandler ProfiDriveStateChanged;

		internal static event DriveControlCreatedEventHandler DriveControlCreated;

		/// <summary>
		/// Subscribes once per process to device removal so registry entries are disposed when
		/// their device goes away.
		/// </summary>
		static ProfiDriveControl()
		{
			staticSyncLock = new object();
			currentControls = new Dictionary<DriveDevice, ProfiDriveControl>();
			m_driveControlCreatedLock = new object();
			DeviceManager.Instance.DeviceRemoved += Instance_DeviceRemoved;
		}

		internal static void RegisterForDriveControlCreated(DriveControlCreatedEventHandler handler)
		{
			lock (m_driveControlCreatedLock)
			{
				DriveControlCreated += handler;
			}
		}

		/// <summary>
		/// Removal from the registry happens under staticSyncLock, as in GetDriveControl.
		/// </summary>
		private static void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e)
		{
			lock (staticSyncLock)
			{
				if (e.device is DriveDevice && currentControls.ContainsKey(e.device as DriveDevice))
				{
					// Disposing before removing detaches the instance's listeners while it can
					// still be reached through the registry.
					currentControls[e.device as DriveDevice].Dispose();
					currentControls.Remove(e.device as DriveDevice);
				}
			}
		}

		internal static void Clean()
		{
			lock (staticSyncLock)
			{
				// Iterates over a copy of the keys, since removing from the dictionary while
				// enumerating its Keys collection throws.
				List<DriveDevice> list = new List<DriveDevice>(currentControls.Keys);
				foreach (DriveDevice item in list)
				{
					if (item.Disposed)
					{
						currentControls[item].Dispose();
						currentControls.Remove(item);
					}
				}
				list.Clear();
			}
		}

		public static bool IsDriveControlInitialized(DriveDevice device)
		{
			lock (staticSyncLock)
			{
				return currentControls.ContainsKey(device);
			}
		}

		/// <summary>
		/// Both parameters must exist; if either is missing, GetDriveControl returns null and
		/// caches nothing.
		/// </summary>
		public static bool SupportsDrive(DriveDevice device)
		{
			ODEBasic oDEBasic;
			return device.TryGetParameter(new ODMultiplexer(967), out oDEBasic) && device.TryGetParameter(new ODMultiplexer(968), out oDEBasic);
		}

		public static ProfiDriveControl GetDriveControl(DriveDevice device)
		{
			if (device == null)
			{
				return null;
			}
			// Checking, creating, registering and raising DriveControlCreated all run under
			// staticSyncLock, so concurrent callers for one device get the same instance, and
			// handlers run while the lock is held.
			lock (staticSyncLock)
			{
				if (!currentControls.ContainsKey(device))
				{
					if (!SupportsDrive(device))
					{
						return null;
					}
					ProfiDriveControl profiDriveControl = new ProfiDriveControl(device);
					currentControls.Add(device, profiDriveControl);
					lock (m_driveControlCreatedLock)
					{
						if (DriveControlCreated != null)
						{
							DriveControlCreated(profiDriveControl);
						}
					}
				}
				return currentControls[device];
			}
		}

		/// <summary>
		/// Order matters: the entries are fetched before AddEventListeners uses them, and the
		/// initial state is Undefined until the first status word is processed.
		/// </summary>
		protected ProfiDriveControl(DriveDevice device)
		{
			Device = device;
			if (Device.Bus == null)
			{
				m_currentBusType = enumBusType.None;
			}
			else
			{
				m_currentBusType = Device.Bus.BusType;
			}
			DeviceManager.Instance.DeviceOnlineStateChanged += Instance_DeviceOnlineStateChanged;
			device.NmtStateChangedSync += device_NmtStateChanged;
			BusManager.Instance.Connected += Instance_Connected;
			CurrentState = PnStates.Undefined;
			CurrentMode = DriveModes.GetMode(enumModesOfOperation.NoMode);
			CurrentWarningState = false;
			CurrentControlWord = new ControlWord();
			base.CurrentStatusWord = new StatusWord();
			ODMultiplexer multiplexer = new ODMultiplexer(968);
			ODMultiplexer multiplexer2 = new ODMultiplexer(967);
			ODMultiplexer multiplexer3 = new ODMultiplexer(24639);
			ODMultiplexer multiplexer4 = new ODMultiplexer(24574);
			ODMultiplexer multiplexer5 = new ODMultiplexer(947);
			ODMultiplexer multiplexer6 = new ODMultiplexer(950, 0);
			ODMultiplexer multiplexer7 = new ODMultiplexer(950, 1);
			ODMultiplexer multiplexer8 = new ODMultiplexer(16464);
			device.TryGetParameter(multiplexer, out m_statusWordEntry);
			device.TryGetParameter(multiplexer2, out m_controlWordEntry);
			device.TryGetParameter(multiplexer3, out m_errorCodeEntry);
			device.TryGetParameter(multiplexer4, out m_warningCodeEntry);
			device.TryGetParameter(multiplexer5, out m_faultNumberEntry);
			device.TryGetParameter(multiplexer8, out m_deviceProfileEntry);
			if (device.TryGetParameter(multiplexer6, out m_faultSituationsEntry))
			{
				// Unboxing with this cast needs the boxed value to be exactly a ushort; any other
				// boxed type throws InvalidCastException.
				nOfFaultSituations = (ushort)m_faultSituationsEntry.ScaledValueObj;
			}
			if (device.TryGetParameter(multiplexer7, out m_faultMessagesEntry))
			{
				nOfFaultMessages = (ushort)m_faultMessagesEntry.ScaledValueObj;
			}
			// When the device goes offline the status-word entry is reset to its default.
			m_goneOfflineHandler = delegate
			{
				m_statusWordEntry.ResetToDefaultValue();
			};
			AddEventListeners();
			// Runs the online handler immediately so a device that is already up gets its status
			// word read without waiting for another event; the handler itself reads only when the
			// state is online.
			if (device.State == OnlineState.online || device.State == OnlineState.goingOnline)
			{
				Instance_DeviceOnlineStateChanged(this, new DeviceManager.DeviceEventArgs(device));
			}
			m_ProfiDriveActive = ProfiDriveActive;
		}

		private void AddEventListeners()
		{
			Device.AddEventListener(m_controlWordEntry.Multiplexer, this);
			Device.AddEventListener(m_statusWordEntry.Multiplexer, this);
			Device.GoneOffline += m_goneOfflineHandler;
			Device.AddEventListener(m_errorCodeEntry.Multiplexer, this);
			Device.AddEventListener(m_warningCodeEntry.Multiplexer, this);
			Device.AddEventListener(m_faultNumberEntry?.Multiplexer, this);
			Device.AddEventListener(m_faultSituationsEntry?.Multiplexer, this);
			Device.AddEventListener(m_faultMessagesEntry?.Multiplexer, this);
			Device.AddEventListener(m_deviceProfileEntry?.Multiplexer, this);
		}

		private void RemoveEventListeners()
		{
			Device.RemoveEventListener(m_controlWordEntry.Multiplexer, this);
			Device.RemoveEventListener(m_statusWordEntry.Multiplexer, this);
			Device.GoneOffline -= m_goneOfflineHandler;
			Device.RemoveEventListener(m_errorCodeEntry.Multiplexer, this);
			Device.RemoveEventListener(m_warningCodeEntry.Multiplexer, this);
			Device.RemoveEventListener(m_faultNumberEntry?.Multiplexer, this);
			Device.RemoveEventListener(m_faultSituationsEntry?.Multiplexer, this);
			Device.RemoveEventListener(m_faultMessagesEntry?.Multiplexer, this);
			Device.RemoveEventListener(m_deviceProfileEntry?.Multiplexer, this);
		}

		/// <summary>
		/// Captures the old state before overwriting it so both event args carry the old and new
		/// state; raises the instance event first, then the static one.
		/// </summary>
		private void ChangeState(IDeviceState state)
		{
			IDeviceState oldState = CurrentState;
			CurrentState = state;
			OnChangeState(oldState, CurrentState);
			this.StateChanged?.Invoke(this, new StateChangedEventArgs(Device, oldState, CurrentState));
			ProfiDriveStateChanged?.Invoke(this, new StateChangedEventArgs(Device, oldState, CurrentState));
		}

		protected void OnChangeState(IDeviceState oldState, IDeviceState newState)
		{
		}

		/// <summary>
		/// Example: HasAlarmActive is false and the new word has bit 3 set, so alarmChanged is
		/// true; ChangeState runs even if the derived state is unchanged, and a read of the fault
		/// number is requested. HasAlarm reads the base status word, which OnValueUpdated updates
		/// before calling this method.
		/// </summary>
		private void ProcessStatusWord(StatusWord word)
		{
			IDeviceState driveStateFromStatusWord = ProfiDriveState.PnStatesInternal.GetDriveStateFromStatusWord(word);
			bool warningChanged = word.StatusWarning != CurrentWarningState;
			bool alarmChanged = HasAlarm != HasAlarmActive;
			if (driveStateFromStatusWord != CurrentState || alarmChanged || warningChanged)
			{
				ChangeState(driveStateFromStatusWord);
			}
			if (alarmChanged && m_faultNumberEntry != null)
			{
				Device.Read(m_faultNumberEntry.Multiplexer, 0);
			}
			HasAlarmActive = HasAlarm;
			if (warningChanged)
			{
				// The requested warning-code value arrives later at index 24574 in OnValueUpdated,
				// where it is logged.
				Device.Read(m_warningCodeEntry.Multiplexer, 0);
			}
			CurrentWarningState = word.StatusWarning;
		}

		private void ProcessControlWord(IControlWord word)
		{
		}

		/// <summary>
		/// Returns false while the device is offline. A null command counts as success only when
		/// the drive is already in the target state. Otherwise the command is written and true is
		/// returned without waiting for the drive to reach the state.
		/// </summary>
		public bool TransitionToState(IDeviceState state)
		{
			if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
			{
				return false;
			}
			ICommand command = CurrentState.GetCommand(state);
			if (command == null)
			{
				if (CurrentState.StateId == state.StateId)
				{
					return true;
				}
				return false;
			}
			ExecuteCommand(command);
			return true;
		}

		/// <summary>
		/// Clears bits 0 to 3 so the previous command's bits do not survive the OR, while other
		/// bits such as 7 and 15 keep their cached values; for example, bit 15 set by
		/// SetForwardMotionOnlyBit is still set in the next command. The written value always has
		/// 0x470 ORed in.
		/// </summary>
		protected override void ExecuteCommand(ICommand cmd)
		{
			CurrentControlWord[0] = false;
			CurrentControlWord[1] = false;
			CurrentControlWord[2] = false;
			CurrentControlWord[3] = false;
			WordOperations.OR(CurrentControlWord, cmd.GetControlWord(CurrentMode));
			ODMultiplexer multiplexer = new ODMultiplexer(967);
			Device.WriteSync(multiplexer, (ushort)(CurrentControlWord.ToODValue() | 0x470));
		}

		public void Execute(ICommand cmd)
		{
			ExecuteCommand(cmd);
		}

		/// <summary>
		/// Picks the quick-stop control word that matches the current state; in any other state a
		/// new, default ControlWord is used as the command word.
		/// </summary>
		public void ExecuteQuickStop()
		{
			ControlWord control = new ControlWord();
			if (CurrentState == PnStates.ReadyForSwitchingOn)
			{
				control = ControlWord.S2QuickStop;
			}
			else if (CurrentState == PnStates.SwitchedOn)
			{
				control = ControlWord.S3QuickStop;
			}
			else if (CurrentState == PnStates.Operation)
			{
				control = ControlWord.S4QuickStop;
			}
			else if (CurrentState == PnStates.SwitchingOffRamp)
			{
				control = ControlWord.S51QuickStop;
			}
			ICommand cmd = new ProfiDriveCommand
			{
				ControlWord = control,
				Name = "Quick Stop",
				Transition = new TransitionImpl()
			};
			ExecuteCommand(cmd);
		}

		/// <summary>
		/// Same pattern as ExecuteQuickStop, with one coast-stop word for each of five states.
		/// </summary>
		public void ExecuteCoastStop()
		{
			ControlWord control = new ControlWord();
			if (CurrentState == PnStates.ReadyForSwitchingOn)
			{
				control = ControlWord.S1FromS2;
			}
			else if (CurrentState == PnStates.SwitchedOn)
			{
				control = ControlWord.S1FromS3;
			}
			else if (CurrentState == PnStates.Operation)
			{
				control = ControlWord.S1FromS4;
			}
			else if (CurrentState == PnStates.SwitchingOffQuick)
			{
				control = ControlWord.S1FromS52;
			}
			else if (CurrentState == PnStates.SwitchingOffRamp)
			{
				control = ControlWord.S1FromS51;
			}
			ICommand cmd = new ProfiDriveCommand
			{
				ControlWord = control,
				Name = "Coast Stop",
				Transition = new TransitionImpl()
			};
			ExecuteCommand(cmd);
		}

		/// <summary>
		/// Only Operation and SwitchingOffQuick map to a specific word; any other state sends a
		/// default ControlWord.
		/// </summary>
		public void ExecuteDisableOperation()
		{
			ControlWord control = new ControlWord();
			if (CurrentState == PnStates.Operation)
			{
				control = ControlWord.S3Normal;
			}
			else if (CurrentState == PnStates.SwitchingOffQuick)
			{
				control = ControlWord.S2QuickStop;
			}
			ICommand cmd = new ProfiDriveCommand
			{
				ControlWord = control,
				Name = "Disable Opeation",
				Transition = new TransitionImpl()
			};
			ExecuteCommand(cmd);
		}

		/// <summary>
		/// Sets bit 15 in the cached word, so it persists into later commands, and writes with
		/// Device.Write, whereas commands use WriteSync.
		/// </summary>
		public void SetForwardMotionOnlyBit(bool value)
		{
			ODMultiplexer multiplexer = new ODMultiplexer(967);
			CurrentControlWord[15] = value;
			Device.Write(multiplexer, (ushort)(CurrentControlWord.ToODValue() | 0x470));
		}

		/// <summary>
		/// Dispatches on the parameter index and casts the args to ODEventArgs&lt;ushort&gt;, so
		/// these parameters are expected to arrive as ushort values.
		/// </summary>
		public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
		{
			switch (e.Multiplexer.Index)
			{
			case 968:
				// Identical consecutive status words are skipped, so StatusWordReceived fires only
				// when the value changes.
				if (!StatusWord.EqualsValue(((object)e as ODEventArgs<ushort>).Value))
				{
					base.CurrentStatusWord.ReadODValue(((object)e as ODEventArgs<ushort>).Value);
					ProcessStatusWord(StatusWord);
					this.StatusWordReceived?.Invoke(this, new EventArgs());
				}
				break;
			case 967:
				// Control-word updates refresh the cached word, so later commands start from the
				// value the device reported.
				base.CurrentControlWord.ReadODValue(((object)e as ODEventArgs<ushort>).Value);
				ProcessControlWord(CurrentControlWord);
				break;
			case 947:
			{
				ushort[] values = ((object)e as ODEventArgs<ushort>).Values;
				// Logs only while the alarm bit is set, the first fault value is non-zero, and the
				// profile is active.
				if (HasAlarm && values[0] != 0 && m_ProfiDriveActive)
				{
					string @object = "Alarm on {1}: 0x{0} - {2}.";
					StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, @object, values[0].ToString("X4"), Device.ToString(), Device.GetEmergencyCodeDefinition(values[0]));
				}
				break;
			}
			case 950:
				if (e.Multiplexer.Subindex == 0)
				{
					nOfFaultSituations = ((object)e as ODEventArgs<ushort>).Value;
				}
				else if (e.Multiplexer.Subindex == 1)
				{
					nOfFaultMessages = ((object)e as ODEventArgs<ushort>).Value;
				}
				break;
			case 24574:
			{
				ODEventArgs<ushort> oDEventArgs = (object)e as ODEventArgs<ushort>;
				// A zero warning code is not logged.
				if (oDEventArgs.Value > 0 && m_ProfiDriveActive)
				{
					string object2 = "Warning on {1}: 0x{0} - {2}.";
					StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, object2, oDEventArgs.Value.ToString("X4"), Device.ToString(), Device.GetEmergencyCodeDefinition(oDEventArgs.Value));
				}
				break;
			}
			case 16464:
				m_ProfiDriveActive = ProfiDriveActive;
				break;
			}
		}

		private void Instance_Connected(object sender, BusEventArgs e)
		{
			m_currentBusType = e.BusType;
		}

		public void EngageBrake()
		{
			bool hasBrake = HasBrake;
		}

		public void LiftBrake()
		{
			bool hasBrake = HasBrake;
		}

		/// <summary>
		/// Produces a rising and then a falling edge on bit 7. If the bit is already set, it is
		/// first written as false; for example, a cached true gives the writes false, true, false.
		/// Unlike commands, these writes OR in 0x400.
		/// </summary>
		public void ResetAlarm()
		{
			ODMultiplexer multiplexer = new ODMultiplexer(967);
			if (CurrentControlWord[7])
			{
				CurrentControlWord[7] = false;
				Device.WriteSync(multiplexer, (ushort)(CurrentControlWord.ToODValue() | 0x400));
			}
			CurrentControlWord[7] = true;
			Device.WriteSync(multiplexer, (ushort)(CurrentControlWord.ToODValue() | 0x400));
			CurrentControlWord[7] = false;
			Device.Write(multiplexer, (ushort)(CurrentControlWord.ToODValue() | 0x400));
		}

		/// <summary>
		/// Runs Dispose for instances that are collected without having been disposed.
		/// </summary>
		~ProfiDriveControl()
		{
			if (!base.IsDisposed)
			{
				Dispose();
			}
		}

		/// <summary>
		/// Listeners are removed only while the device is still alive.
		/// </summary>
		public override void Dispose()
		{
			if (!base.IsDisposed)
			{
				// Listeners are detached from the device only while it is alive, but the manager
				// and bus subscriptions are always removed.
				if (!Device.Disposed)
				{
					RemoveEventListeners();
				}
				DeviceManager.Instance.DeviceOnlineStateChanged -= Instance_DeviceOnlineStateChanged;
				Device.NmtStateChangedSync -= device_NmtStateChanged;
				BusManager.Instance.Connected -= Instance_Connected;
				base.IsDisposed = true;
			}
		}

		private void Instance_DeviceOnlineStateChanged(object sender, DeviceManager.DeviceEventArgs e)
		{
			// Ignores events for other devices and any state other than online.
			if (Device == e.device && Device.State == OnlineState.online)
			{
				Device.Read(m_statusWordEntry.Multiplexer, 0);
				if (m_faultSituationsEntry != null)
				{
					Device.Read(m_faultSituationsEntry.Multiplexer, 0);
				}
				if (m_faultMessagesEntry != null)
				{
					Device.Read(m_faultMessagesEntry.Multiplexer, 0);
				}
			}
		}

		/// <summary>
		/// The work runs on the thread pool because it may poll for up to about six seconds.
		/// Non-operational states reset the status word. Operational states wait for the device to
		/// come online and then read the status word only when the bus is neither cyclic Powerlink
		/// nor ProfiNet and the entry is not yet valid.
		/// </summary>
		private void device_NmtStateChanged(object sender, NmtStateChangedEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(delegate(object o)
			{
				if (!base.IsDisposed && Device != null && !Device.Disposed)
				{
					try
					{
						if (e.NewState != enumNMTState.Operational && e.NewState != enumNMTState.NMT_CS_BASIC_ETHERNET)
						{
							m_statusWordEntry.ResetToDefaultValue();
						}
						else
						{
							// Counts down 10 per 10 ms sleep, so at most 600 iterations; a value
							// of i above zero after the loop means the device came online.
							int i = 6000;
							while (Device.State != OnlineState.online && i > 0)
							{
								i -= 10;
								Thread.Sleep(10);
							}
							if (i > 0 && (BusManager.Instance.CurrentBusType != enumBusType.EplBus || !BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication) && BusManager.Instance.CurrentBusType != enumBusType.ProfiNetBus && !m_statusWordEntry.IsValid)
							{
								Device.Read(m_statusWordEntry.Multiplexer, 0);
							}
						}
					}
					catch
					{
						// Any exception ends the work item silently, which also skips the
						// control-word read below.
						return;
					}
					// The control word is read only for a first transition from an Undefined or
					// Initialisation state into PreOperational; any other old state ends here.
					switch (e.OldState)
					{
					default:
						return;
					case enumNMTState.Undefined:
					case enumNMTState.Initialisation:
						break;
					}
					if (e.NewState == enumNMTState.PreOperational)
					{
						// Waits for the online state again, with the same budget, before reading
						// the control word.
						int j = 6000;
						while (Device.State != OnlineState.online && j > 0)
						{
							j -= 10;
							Thread.Sleep(10);
						}
						if (j > 0)
						{
							Device.Read(m_controlWordEntry.Multiplexer, 0);
						}
					}
				}
			});
		}

		public delegate void ActualValueUpdatedEventHandler(object sender, ODMultiplexer e);

		internal delegate void DriveControlCreatedEventHandler(ProfiDriveControl driveControl);
	}
}
