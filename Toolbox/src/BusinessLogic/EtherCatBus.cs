using System;
using System.Windows.Forms;

using Dorrevia.Toolbox.Util;
using Dorrevia.Toolbox.BusinessLogic.EC;
using Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo;
using static Dorrevia.Toolbox.BusinessLogic.BusManager;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// This bus interfaces the EtherCat Mainline driver
    /// used by Powerlink FW releases <= X21R511
    ///  
    /// It is a wrapper around the EtherCatBusAbstraction class, which implements the Read/Write API calls and the incoming Async messages processing.
    /// 
    /// In addition, it handles the device's NMT state change, according to the Toolbox usage.
    /// 
    /// </summary>
    class EtherCatBus : DeviceBus
    {
        private EtherCatBusImpl m_ecBus = null;
        private OpenPowerLinkBus m_eplAbstraction = null;
        /// <summary>
        /// Picks the bus that receives the delegated calls: the openPOWERLINK bus only for
        /// Powerlink over X20, otherwise the EtherCat implementation. It is evaluated on every
        /// access, so a change to the bus configuration redirects later calls at once.
        /// </summary>
        private DeviceBus ActiveBus
        {
            get
            {
                if (BusManager.Instance.CurrentBusType == enumBusType.EplBus)
                {
                    
                    if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                    {
                        // with Eth on X20, we're using the EPL FW, but with the same Async format as EtherCat
                        return m_eplAbstraction;
                    }
                    else
                    {
                        // with Eth on X2X (EPL config through Eth via LocalTool), we're using the EC FW
                        return m_ecBus;
                    }
                }
                else {
                    return m_ecBus;
                }
            }
        }

        #region Delegate interface

        //synchronization
        internal int referenceCount
        {
            // The reference count always lives on the EtherCat implementation, whichever bus is
            // active.
            get { return m_ecBus.referenceCount; }
            set { m_ecBus.referenceCount = value; }
        }

        public override OnlineState State
        {
            get { return ActiveBus.State; }
        }

        public override enumNMTState NmtState
        {
            get
            {
                // Reports Undefined instead of throwing when the selected bus was not created, for
                // example if the openPOWERLINK worker returned no OpenPowerLinkBus.
                if (ActiveBus == null) {
                    return enumNMTState.Undefined;
                }
                return ActiveBus.NmtState;
            }
            protected internal set
            {
                // Writing the state is ignored when no bus is selected, matching the getter.
                if (ActiveBus != null)
                {
                    ActiveBus.NmtState = value;
                }
            }
        }

        #endregion

        #region Construction
        /// <summary>
        /// Creates an EtherCat bus instance for a given device.
        /// </summary>
        /// <param name="deviceId">Physical nodeId of the device</param>
        /// <param name="baudRate">Bus's baudrate</param>
        public EtherCatBus(byte deviceId, enumBaudrate baudRate, CsOdMap contextSensitivePdoMap) : base(baudRate)
        {
            // DeviceId is set before the inner buses are built, so this wrapper and both buses
            // start with the same node id.
            this.DeviceId = deviceId;
            m_ecBus = new EtherCatBusImpl(deviceId, baudRate, contextSensitivePdoMap);
            // The "as" cast gives null if the worker returns another bus type; the members that
            // call m_eplAbstraction directly then throw.
            m_eplAbstraction = BusManager.BusManagerWorker.EplBusManagerWorker.Instance.CreateDeviceBus(deviceId, baudRate, contextSensitivePdoMap, null) as OpenPowerLinkBus;
        }
        #endregion Construction

        #region bus flavours / modes of operation

        public override enumBusType BusType
        {
            get { return ActiveBus.BusType; }
        }

        public override bool HasNmtState
        {
            get { return ActiveBus.HasNmtState; }
        }

        public override bool NmtStateSupportsSdo
        {
            get { return ActiveBus.NmtStateSupportsSdo; }
        }

        public override bool NmtStateSupportsPdo
        {
            get { return ActiveBus.NmtStateSupportsPdo; }
        }

        public override bool CsPdoActive
        {
            get { return ActiveBus.CsPdoActive; }
        }

        public override bool ProcessDataEnabled
        {
            get { return ActiveBus.ProcessDataEnabled; }
        }

        public override bool CsPdoIsMapped(ODMultiplexer mux, bool rx)
        {
            return ActiveBus.CsPdoIsMapped(mux, rx);
        }

        public override bool UserPdoIsMapped(ODMultiplexer mux, bool rx)
        {
            return ActiveBus.UserPdoIsMapped(mux, rx);
        }

        #endregion


        #region Bus Initialize/disposal -------------------------------------

        public override bool ChangeId(ushort newId)
        {
            // The id is cut to its low byte for this wrapper, while both inner buses receive the
            // full ushort.
            byte newDeviceId = (byte)newId;
            byte oldDeviceId = this.DeviceId;

            // The new id is set first and restored to the old one if either bus refuses it; the
            // EPL bus is not asked when the EtherCat bus already failed.
            DeviceId = newDeviceId;
            if (m_ecBus.ChangeId(newId) && m_eplAbstraction.ChangeId(newId))
            {
                return true;
            }
            else
            {
                DeviceId = oldDeviceId;
                return false;
            }
        }

        internal override void EndInitialization(Device device)
        {
            // Both buses are initialised and subscribed, not just the active one, so a later
            // switch of bus type finds the other one ready.
            m_ecBus.EndInitialization(device);
            m_eplAbstraction.EndInitialization(device);
            m_ecBus.ErrorLimitReached += new ErrorLimitReachedHandler(m_bus_ErrorLimitReached);
            m_eplAbstraction.ErrorLimitReached += new ErrorLimitReachedHandler(m_bus_ErrorLimitReached);
        }

        /// <summary>
        /// Errors from either bus are raised again as this wrapper's own ErrorLimitReached event,
        /// so listeners need only subscribe here.
        /// </summary>
        void m_bus_ErrorLimitReached(object sender, EventArgs e)
        {
            OnErrorLimitReached();
        }

        #region SDO write and read API calls

        #region Single element API calls

        public override uint WriteApiCall<T>(ObjectDictionaryEntry<T> ode, T value)
        {
            return ActiveBus.WriteApiCall<T>(ode, value);
        }

        public override uint ReadApiCall<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0)
        {
            return ActiveBus.ReadApiCall<T>(ode, out output, timeout);
        }
        #endregion
        #endregion


        /// <summary>
        /// Go into the device's NMT_Active_2 state.
        /// </summary>
        /// <param name="device">Device to be configured</param>
        /// <param name="multiDevBatch">Whether we're doing FW operations as part of a multi-node batch</param>
        public override bool GoOnline(Device device, bool multiDevBatch)
        {
            return ActiveBus.GoOnline(device, multiDevBatch);
        }

        /// <summary>
        /// Go into the device's NMT_PreOperational_2 state.
        /// </summary>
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

        protected internal override bool AllowDispose()
        {
            // Disposal is allowed only when both inner buses agree, since DisposeSpecific below
            // tears down both.
            return (m_ecBus.AllowDispose() && m_eplAbstraction.AllowDispose());
        }

        protected internal override void DisposeSpecific()
        {
            m_ecBus.DisposeSpecific();
            m_eplAbstraction.DisposeSpecific();
        }

        #endregion Bus Initialize/disposal

        /// <summary>
        /// Counts and limits come from the active bus only, so switching bus type shows the other
        /// bus's counter.
        /// </summary>
        public override uint IOErrorCount
        {
            get { return ActiveBus.IOErrorCount; }
        }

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
                // Setting the limit is ignored when no bus is selected.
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

        /// <summary>
        /// Register the device to send Async Emcy messages (and Datalog) to the Comm Task.
        /// If Emcy are already registered, does nothing.
        /// </summary>
        public override void RegisterForEmergency()
        {
            ActiveBus.RegisterForEmergency();
        }

        public override void RegisterForHeartBeat()
        {
            ActiveBus.RegisterForHeartBeat();
        }

        /// <summary>
        /// Stop triggering Emergency async data.
        /// </summary>
        public override void UnregisterEmergency()
        {
            ActiveBus.UnregisterEmergency();
        }

        public override void UnregisterHeartBeat()
        {
            ActiveBus.UnregisterHeartBeat();
        }

        /// <summary>
        /// Sets the EtherCatBus's current masked values for all the PDO objects.
        /// These will be written to the device each time SendPdo is called.
        /// </summary>
        /// <returns>
        /// Whether at least one write operation has succeeded.
        /// </returns>
        public bool SetPdoValues(EcPdoOutValues values)
        {
            // PDO values always go to the EtherCat implementation, even while Powerlink over X20
            // is the active bus.
            return m_ecBus.SetPdoValues(values);
        }



        /// <summary>
        /// The context-sensitive PDO map is always taken from the EtherCat implementation.
        /// </summary>
        public CsOdMap ContextSensitiveMap    { get { return m_ecBus.ContextSensitiveMap; } }
    }

}
