/*
 * Presents a PROFINET device as a DeviceBus whose traffic is carried by a POWERLINK (EPL) device
 * bus that has PnRedirection set. A nested stub bus sits beside it; its operations do nothing and
 * report false or zero, apart from tracking the firmware download state. Reads, writes, state
 * queries and registrations all go to ActiveBus, which is the POWERLINK bus. Only id changes,
 * initialization, error events and disposal involve both inner buses, and error-limit events reach
 * this bus's listeners only after EndInitialization has hooked them.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
	internal class ProfinetBus : DeviceBus
	{
		/// <summary>
		/// Stub bus that reports ProfiNetBus with no NMT state, no SDO or PDO support and no
		/// process data; its I/O calls transfer nothing and return 0 or false.
		/// </summary>
		private class ProfinetBusImpl : DeviceBus
		{
			public override enumBusType BusType => enumBusType.ProfiNetBus;

			public override bool HasNmtState => false;

			public override bool NmtStateSupportsSdo => false;

			public override bool NmtStateSupportsPdo => false;

			public override bool CsPdoActive => true;

			public override bool ProcessDataEnabled => false;

			public override bool CsPdoIsMapped(ODMultiplexer mux, bool rx)
			{
				return false;
			}

			public override bool UserPdoIsMapped(ODMultiplexer mux, bool rx)
			{
				return false;
			}

			public override bool ChangeId(ushort newId)
			{
				return false;
			}

			internal override void EndInitialization(Device device)
			{
			}

			public override uint WriteApiCall<T>(ObjectDictionaryEntry<T> ode, T value)
			{
				return 0u;
			}

			public override uint ReadApiCall<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0)
			{
				// Fills output with the defaults SetDefault gives for the entry, so callers get an
				// array rather than an unassigned value.
				output = SetDefault(ode);
				return 0u;
			}

			public override bool GoOnline(Device device, bool multiDevBatch)
			{
				return false;
			}

			public override bool GoOffline()
			{
				return false;
			}

			/// <summary>
			/// This pair is the only place the stub changes the inherited state. Entering always
			/// succeeds; leaving goes back to online only from downloadingFirmware and leaves any
			/// other state as it is.
			/// </summary>
			public override bool EnterFirmwareDownloadState()
			{
				m_state = OnlineState.downloadingFirmware;
				return true;
			}

			public override bool ExitFirmwareDownloadState()
			{
				if (m_state == OnlineState.downloadingFirmware)
				{
					m_state = OnlineState.online;
				}
				return true;
			}

			internal override void UpdateHeartBeat(byte[] asyncData)
			{
			}

			protected internal override bool AllowDispose()
			{
				return false;
			}

			protected internal override void DisposeSpecific()
			{
			}

			/// <summary>
			/// Reads as 0 and discards any value set.
			/// </summary>
			public override uint IOErrorCountLimit
			{
				get
				{
					return 0u;
				}
				set
				{
				}
			}

			public override void RegisterForAsyncMessage(uint messageId)
			{
			}

			public override void RegisterForEmergency()
			{
			}

			public override void RegisterForHeartBeat()
			{
			}

			public override void UnregisterEmergency()
			{
			}

			public override void UnregisterHeartBeat()
			{
			}

			public ProfinetBusImpl()
				: base(enumBaudrate.NONE)
			{
			}
		}

		/// <summary>
		/// Gets id changes, initialization, error-event hooks and disposal, but no traffic.
		/// </summary>
		private ProfinetBusImpl m_pnBus;

		/// <summary>
		/// Created by the EPL bus manager worker in the constructor; the worker must return an
		/// OpenPowerLinkBus, since the as cast would otherwise leave this null.
		/// </summary>
		private OpenPowerLinkBus m_eplAbstraction;

		/// <summary>
		/// Always the POWERLINK bus. State, NmtState and IOErrorCountLimit fall back to defaults or
		/// do nothing when it is null.
		/// </summary>
		private DeviceBus ActiveBus => m_eplAbstraction;

		/// <summary>
		/// Reports offline when there is no active bus.
		/// </summary>
		public override OnlineState State
		{
			get
			{
				if (ActiveBus != null)
				{
					return ActiveBus.State;
				}
				return OnlineState.offline;
			}
		}

		public override enumNMTState NmtState
		{
			get
			{
				if (ActiveBus == null)
				{
					return enumNMTState.Undefined;
				}
				return ActiveBus.NmtState;
			}
			// Writes pass through to the active bus and are dropped when there is none.
			protected internal set
			{
				if (ActiveBus != null)
				{
					ActiveBus.NmtState = value;
				}
			}
		}

		public override enumBusType BusType => enumBusType.ProfiNetBus;

		public override bool HasNmtState => ActiveBus.HasNmtState;

		public override bool NmtStateSupportsSdo => ActiveBus.NmtStateSupportsSdo;

		public override bool NmtStateSupportsPdo => ActiveBus.NmtStateSupportsPdo;

		public override bool CsPdoActive => ActiveBus.CsPdoActive;

		public override bool ProcessDataEnabled => ActiveBus.ProcessDataEnabled;

		/// <summary>
		/// Sets DeviceId first, then has the EPL worker create a bus for the same id and
		/// context-sensitive PDO map with baud rate NONE and null as the last argument, then marks
		/// that bus to redirect to PROFINET.
		/// </summary>
		public ProfinetBus(byte deviceId, ContextSensitivePdo.CsOdMap contextSensitivePdoMap)
			: base(enumBaudrate.NONE)
		{
			DeviceId = deviceId;
			m_pnBus = new ProfinetBusImpl();
			m_eplAbstraction = BusManager.BusManagerWorker.EplBusManagerWorker.Instance.CreateDeviceBus(deviceId, enumBaudrate.NONE, contextSensitivePdoMap, null) as OpenPowerLinkBus;
			m_eplAbstraction.PnRedirection = true;
		}

		public override bool CsPdoIsMapped(ODMultiplexer mux, bool rx)
		{
			return ActiveBus.CsPdoIsMapped(mux, rx);
		}

		public override bool UserPdoIsMapped(ODMultiplexer mux, bool rx)
		{
			return ActiveBus.UserPdoIsMapped(mux, rx);
		}

		/// <summary>
		/// Puts the new id on this bus first, then asks the stub and, only if it agrees, the
		/// POWERLINK bus. If either refuses, the previous id is restored and false returned. The id
		/// is cut to a byte, so 0x0105 becomes 5.
		/// </summary>
		public override bool ChangeId(ushort newId)
		{
			byte deviceId = DeviceId;
			DeviceId = (byte)newId;
			if (m_pnBus.ChangeId(newId) && m_eplAbstraction.ChangeId(newId))
			{
				return true;
			}
			DeviceId = deviceId;
			return false;
		}

		/// <summary>
		/// Both inner buses are initialized before their ErrorLimitReached events are hooked. Each
		/// hook re-raises the event from this bus, so a limit reached on either inner bus reaches
		/// this bus's subscribers.
		/// </summary>
		internal override void EndInitialization(Device device)
		{
			m_pnBus.EndInitialization(device);
			m_eplAbstraction.EndInitialization(device);
			m_pnBus.ErrorLimitReached += m_bus_ErrorLimitReached;
			m_eplAbstraction.ErrorLimitReached += m_bus_ErrorLimitReached;
		}

		private void m_bus_ErrorLimitReached(object sender, EventArgs e)
		{
			OnErrorLimitReached();
		}

		public override uint WriteApiCall<T>(ObjectDictionaryEntry<T> ode, T value)
		{
			return ActiveBus.WriteApiCall(ode, value);
		}

		public override uint ReadApiCall<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0)
		{
			return ActiveBus.ReadApiCall(ode, out output, 0);
		}

		public override bool GoOnline(Device device, bool multiDevBatch)
		{
			return ActiveBus.GoOnline(device, multiDevBatch);
		}

		public override bool GoOffline()
		{
			return ActiveBus.GoOffline();
		}

		public override bool EnterFirmwareDownloadState()
		{
			return ActiveBus.EnterFirmwareDownloadState();
		}

		public override bool ExitFirmwareDownloadState()
		{
			return ActiveBus.ExitFirmwareDownloadState();
		}

		internal override void UpdateHeartBeat(byte[] asyncData)
		{
			ActiveBus.UpdateHeartBeat(asyncData);
		}

		/// <summary>
		/// Disposal is allowed only when both inner buses allow it; the POWERLINK bus is asked only
		/// after the stub agrees.
		/// </summary>
		protected internal override bool AllowDispose()
		{
			return m_pnBus.AllowDispose() && m_eplAbstraction.AllowDispose();
		}

		/// <summary>
		/// Disposes the stub first, then the POWERLINK bus.
		/// </summary>
		protected internal override void DisposeSpecific()
		{
			m_pnBus.DisposeSpecific();
			m_eplAbstraction.DisposeSpecific();
		}

		public override uint IOErrorCount => ActiveBus.IOErrorCount;

		public override void ResetErrorCount()
		{
			ActiveBus.ResetErrorCount();
		}

		public override uint IOErrorCountLimit
		{
			get
			{
				return ActiveBus.IOErrorCountLimit;
			}
			set
			{
				if (ActiveBus != null)
				{
					ActiveBus.IOErrorCountLimit = value;
				}
			}
		}

		public override void RegisterForAsyncMessage(uint messageId)
		{
			ActiveBus.RegisterForAsyncMessage(messageId);
		}

		public override void RegisterForEmergency()
		{
			ActiveBus.RegisterForEmergency();
		}

		public override void RegisterForHeartBeat()
		{
			ActiveBus.RegisterForHeartBeat();
		}

		public override void UnregisterEmergency()
		{
			ActiveBus.UnregisterEmergency();
		}

		public override void UnregisterHeartBeat()
		{
			ActiveBus.UnregisterHeartBeat();
		}
	}
}
