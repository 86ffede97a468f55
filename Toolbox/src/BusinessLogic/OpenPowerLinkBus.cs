/*
 * Connects the tool to one POWERLINK node through the shared openPOWERLINK stack object, reading
 * and writing object dictionary entries over SDO and tracking the node's NMT state. Each SDO
 * method takes EPL.EPL.EplSyncLock and attaches a temporary handler to SDO_Finished that matches
 * node, index and subindex. It then issues the stack request, retrying while the stack reports
 * busy, and polls a captured flag until the completion arrives or a timeout passes. Finally it
 * frees the channel and detaches the handler. Node events from the stack flow through
 * Instance_Node into NmtStateChanged, which maps stack states onto enumNMTState. On
 * PreOperational2 it also restores the PDO mapping or rewrites the thresholds. GoOnline and
 * GoOffline drive the same state path, and the constructor's event subscription is removed again
 * in DisposeSpecific.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using Dorrevia.Toolbox.Util;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo;
using Dorrevia.Toolbox.BusinessLogic.EPL;
using Dorrevia.Toolbox.OutputWindow;
using System.ComponentModel;
using System.Net;
using openPOWERLINK_V2;

namespace Dorrevia.Toolbox.BusinessLogic
{
    ///<summary>
    ///Device bus that communicates with a device through the openPOWERLINK stack.
    ///</summary>
    internal class OpenPowerLinkBus : DeviceBus
    {

        /// <summary>
        /// Set from EplApiStack.Instance in the constructor. Some calls go through this field and
        /// others through EplApiStack.Instance directly.
        /// </summary>
        private EplApiStack m_powerlinkStack;

        /// <summary>
        /// Win32 import that GoOnline uses to change the process priority class. Its boolean result
        /// is not read anywhere here.
        /// </summary>
        [DllImport("kernel32.dll",
              CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetPriorityClass(IntPtr handle, uint priorityClass);

        /// <summary>
        /// SDO transport fixed at construction. WriteApiCall and ReadApiCallImpl use it only while
        /// cyclic communication is configured and fall back to Udp otherwise. SetThresholds always
        /// passes it.
        /// </summary>
        private readonly EplSdoType m_sdoType;
        /// <summary>
        /// Win32 realtime priority class value, passed to SetPriorityClass in GoOnline.
        /// </summary>
        const uint REALTIME_PRIORITY_CLASS = 0x00000100;

        /// <summary>
        /// Context Sensitive PDO objects that have been allocated to current bus
        /// </summary>
        public CsOdMap ContextSensitivePdoMap { get; private set; }

        public uint EplAbsoluteIndex { get; set; }

        /// <summary>
        /// The amount of errors until we will generate a "merc_e_idle" message while device is online
        /// </summary>
        public override uint IOErrorCountLimit { get; set; }

        /// <summary>
        /// Set if asynchronous thresholds set after going online
        /// </summary>
        internal bool ThresholdSet { get; set; }

        /// <summary>
        /// Starts true. NmtStateChanged sets it true again after every restore attempt, whether the
        /// write succeeded or not, so it does not record the outcome.
        /// </summary>
        public bool PDOMappingRestored = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="baudRate">Baudrate for initial connection</param>
        public OpenPowerLinkBus(byte id, enumBaudrate baudRate, CsOdMap contextSensitivePdoMap, EplSdoType sdoType)
            : base(baudRate)
        {
            // Node id of the device. Every SDO completion and node event is compared against it,
            // because the stack reports traffic for all nodes.
            this.DeviceId = id;
            this.m_powerlinkStack = EplApiStack.Instance;
            this.ContextSensitivePdoMap = contextSensitivePdoMap;
            this.m_sdoType = sdoType;
            this.ThresholdSet = false;
            // The shared stack now holds a reference to this instance through the event.
            // DisposeSpecific removes the handler; until then node events keep arriving here.
            EplApiStack.Instance.Node += new Node_EventHandler(Instance_Node);
        }

        /// <summary>
        /// Determines if Context Sensitive PDOs shall be used when sending PDOs. 
        /// Determined by settings and whether communication state is Mixed
        /// </summary>
        public override bool CsPdoActive
        {
            get
            {
                // Each gate must hold in order: bus online, NMT state Operational (via
                // NmtStateSupportsPdo), cyclic communication configured (via ProcessDataEnabled),
                // and a map present. Only then does the map's own IsActive decide.
                if (this.State != OnlineState.online)
                {
                    return false;
                }
                else if (!this.NmtStateSupportsPdo)
                {
                    return false;
                }
                else if (!this.ProcessDataEnabled)
                {
                    return false;
                }
                else
                {
                    // Read once into a local so that the null check and the IsActive call use the
                    // same reference.
                    CsOdMap csMap = this.ContextSensitivePdoMap;
                    if (csMap == null)
                    {
                        return false;
                    }
                    else
                    {
                        return csMap.IsActive;
                    }
                }
            }
        }

        /// <summary>
        /// Determines if Process Data Cyclic Messages are being sent. 
        /// Determined by settings and whether bus is online
        /// </summary>
        public override bool ProcessDataEnabled
        {
            get
            {
                // Reads the global configuration on every call, so a change to CyclicCommunication
                // takes effect at the next query without rebuilding the bus.
                return this.State == OnlineState.online &&
                    BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication;
            }
        }

        /// <summary>
        /// Determines if a process data variable is mapped to a PDO of which we are the current best donor. 
        /// It is assumed that csPdoActive == true
        /// </summary>
        public override bool CsPdoIsMapped(ODMultiplexer mux, bool rx)
        {
            // Copied to a local so that the null check and the lookups below see the same map.
            CsOdMap csMap = this.ContextSensitivePdoMap;
            if (csMap == null)
            {
                return false;
            }
            else
            {
                if (rx)
                {
                    // Receive data counts as mapped when it sits in either the fixed RPDO part or
                    // the RPDO context. Transmit data is checked only against the fixed TPDO part.
                    return csMap.RpdoFixedPart.m_multiplexers.Contains(mux) ||
                        csMap.RPdoContext.m_multiplexers.Contains(mux);
                }
                else
                {
                    return csMap.TpdoFixedPart.m_multiplexers.Contains(mux);
                }
            }
        }

        /// <summary>
        /// Determines if a process data variable is mapped to a user defined PDO. 
        /// It is assumed that csPdoActive == false
        /// </summary>
        public override bool UserPdoIsMapped(ODMultiplexer mux, bool rx)
        {
            // No user-defined PDO mapping is reported on this bus, so every caller gets false.
            return false;
        }

        /// <summary>
        /// Should be called whenever we detect a NodeId change
        /// </summary>
        public override bool ChangeId(ushort newId)
        {
            // The id may change only while offline. In any other state the call returns false and
            // DeviceId keeps its value.
            if (this.m_state != OnlineState.offline)
            {
                return false;
            }

            // The ushort is truncated to a byte. For example, 300 becomes 44, since 300 − 256 =
            // 44.
            this.DeviceId = (byte)newId;
            // Device handlers are cleaned up after the id change, while the bus is still offline.
            EPL.EplDeviceHandler.CleanUp();

            return true;
        }

        /// <summary>
        /// Runs on whatever thread the stack raises Node on. Only NodeState events lead to work;
        /// every other listed event is ignored.
        /// </summary>
        private void Instance_Node(EPL_Node node)
        {
            switch (node.NodeEvent)
            {
                case EplNmtNodeEvent.kEplNmtNodeEventCheckConf:
                case EplNmtNodeEvent.kEplNmtNodeEventNmtState:
                case EplNmtNodeEvent.kEplNmtNodeEventUpdtSwInfo:
                case EplNmtNodeEvent.kEplNmtNodeEventUpdtSw:
                case EplNmtNodeEvent.kEplNmtNodeEventUpdtConf:
                case EplNmtNodeEvent.kEplNmtNodeEventExtCfg:
                    break;
                case EplNmtNodeEvent.kEplNmtNodeEventNodeState:
                    // Passes the event for any node on. NmtStateChanged discards those that are
                    // not for DeviceId.
                    this.NmtStateChanged(node.NodeId, node.NmtState);
                    break;
                case EplNmtNodeEvent.kEplNmtNodeEventError:
                    break;
            }
        }

        /// <summary>
        /// Maps a stack NMT state onto enumNMTState. PreOperational2 is handled on the caller's
        /// thread, including blocking SDO writes. Every other state is mapped on a thread-pool
        /// thread, so NmtState changes only after this method has returned. GoOnline and GoOffline
        /// also call it with states they choose themselves.
        /// </summary>
        private void NmtStateChanged(uint nodeId, EplNmtState newState)
        {
            // Events for other nodes on the same stack are dropped here.
            if (nodeId != this.DeviceId)
                return;

            // PreOperational2 is acted on only while online or going online. Otherwise the method
            // does nothing at all: no state update and no notification.
            if (newState == EplNmtState.kEplNmtCsPreOperational2)
            {
                if (this.State == OnlineState.online ||
                    this.State == OnlineState.goingOnline)
                {
                    // Captured before the update so that the notification can report the
                    // transition and the work item can compare against it.
                    enumNMTState oldState = this.NmtState;
                    this.NmtState = enumNMTState.NMT_CS_PRE_OPERATIONAL2;

                    // When BusManager asks for a PDO mapping restore, a 32-bit value is written to
                    // object 0x1011 subindex 2 through WriteApiCall. A nonzero status or any
                    // exception counts as failure. The 50 ms pause follows a write that returned
                    // normally.
                    if (BusManager.Instance.PDOMappingRestoreNeeded)
                    {
                        ObjectDictionaryEntry<UInt32> ode = new ObjectDictionaryEntry<UInt32>(0x1011, 2);
                        UInt32 value = 0x64616F6C;
                        bool success = true;
                        success = true;
                        try
                        {
                            if (WriteApiCall(ode, value) != 0)
                            {
                                success = false;
                            }
                            Thread.Sleep(50);
                        }
                        catch
                        {
                            success = false;
                        }
                        // Set true on both outcomes. A failed restore is visible only as the error
                        // line in the output window.
                        this.PDOMappingRestored = true;

                        if (success)
                        {
                            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "Device [ID={0}]: Default PDO Mapping successfully restored", this.DeviceId);
                        }
                        else
                        {
                            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.MediumLevel, "Device [ID={0}]: Failed to restore default PDO mapping!", this.DeviceId);
                        }
                    }
                    else
                    {
                        // ThresholdSet stays false for the whole SetThresholds call. That call can
                        // block for several seconds: four attempts per object, each waiting up to
                        // about 1 s for a reply plus 50 ms.
                        this.ThresholdSet = false;
                        this.ThresholdSet = this.SetThresholds(this.DeviceId);
                    }

                    //Notify processes waiting for NMT change
                    ThreadPool.QueueUserWorkItem(delegate (object o)
                    {
                        // The old state arrives as the work item's argument and is compared with
                        // NmtState when the item runs. The log and the handler callback happen
                        // only if the state differs at that moment, for example not when it was
                        // already PreOperational2.
                        if ((enumNMTState)o != this.NmtState)
                        {
                            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "Device [ID={0}]: NMT state changed from {1} to {2}", this.DeviceId, oldState, this.NmtState.ToString());
                            // GetHandler may return null when no handler exists for this id, in
                            // which case no callback is made.
                            EplDeviceHandler h = EplDeviceHandler.GetHandler(DeviceId);
                            if (h != null)
                            {
                                h.OnNmtStateChange(oldState);
                            }
                        }
                    }, oldState);
                }
            }
            else
            {
                //Notify processes waiting for NMT change
                ThreadPool.QueueUserWorkItem(delegate (object o)
                {
                    // Read inside the work item, so it is the state when the item runs, which may
                    // already include changes queued earlier.
                    enumNMTState oldState = this.NmtState;
                    // Each case sets NmtState and then jumps to the shared tail under
                    // PreOperational2, which logs and notifies. Managing-node states map to the
                    // same values as their controlled-node counterparts.
                    switch (newState)
                    {
                        case EplNmtState.kEplNmtCsBasicEthernet:
                        case EplNmtState.kEplNmtMsBasicEthernet:
                            this.NmtState = enumNMTState.NMT_CS_BASIC_ETHERNET;
                            goto case EplNmtState.kEplNmtCsPreOperational2;
                        case EplNmtState.kEplNmtCsNotActive:
                        case EplNmtState.kEplNmtMsNotActive:
                            this.NmtState = enumNMTState.NMT_CS_NOT_ACTIVE;
                            goto case EplNmtState.kEplNmtCsPreOperational2;
                        case EplNmtState.kEplNmtCsStopped:
                            this.NmtState = enumNMTState.Stopped;
                            goto case EplNmtState.kEplNmtCsPreOperational2;
                        case EplNmtState.kEplNmtGsInitialising:
                            this.NmtState = enumNMTState.Initialisation;
                            goto case EplNmtState.kEplNmtCsPreOperational2;
                        case EplNmtState.kEplNmtCsOperational:
                        case EplNmtState.kEplNmtMsOperational:
                            this.NmtState = enumNMTState.Operational;
                            goto case EplNmtState.kEplNmtCsPreOperational2;
                        // PreOperational1 is recorded only while online or going online. Otherwise
                        // NmtState is left untouched, and the shared tail finds no change and
                        // reports nothing.
                        case EplNmtState.kEplNmtCsPreOperational1:
                            if (this.State != OnlineState.online &&
                                this.State != OnlineState.goingOnline)
                                goto case EplNmtState.kEplNmtCsPreOperational2;
                            this.NmtState = enumNMTState.NMT_CS_PRE_OPERATIONAL1;
                            goto case EplNmtState.kEplNmtCsPreOperational2;
                        case EplNmtState.kEplNmtCsReadyToOperate:
                        case EplNmtState.kEplNmtMsReadyToOperate:
                            this.NmtState = enumNMTState.NMT_CS_READY_TO_OPERATE;
                            goto case EplNmtState.kEplNmtCsPreOperational2;
                        default:
                            throw new ArgumentException("TODO: handle this nmt state");
                        // Shared tail reached by goto from each mapping case. The two
                        // managing-node PreOperational states land here directly, without changing
                        // NmtState, so they never produce a log line.
                        case EplNmtState.kEplNmtCsPreOperational2:
                        case EplNmtState.kEplNmtMsPreOperational1:
                        case EplNmtState.kEplNmtMsPreOperational2:
                            if (oldState != this.NmtState)
                            {
                                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "Device [ID={0}]: NMT state changed from {1} to {2}", this.DeviceId, oldState, this.NmtState.ToString());
                                EplDeviceHandler h;
                                // An exception from GetHandler is treated like a missing handler,
                                // so the notification step is skipped rather than failing the work
                                // item.
                                try
                                {
                                    h = EplDeviceHandler.GetHandler(DeviceId);
                                }
                                catch
                                {
                                    h = null;
                                }
                                if (h != null)
                                {
                                    h.OnNmtStateChange(oldState);
                                }
                            }
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Raw byte write used by SetThresholds. The request always goes to this.DeviceId, while
        /// nodeId is used only to match the completion event. It returns true only when a matching
        /// completion arrived within about 1 s, carried AbortCode 0, and the last stack call
        /// returned ErrnoReadWait.
        /// </summary>
        private bool WriteValueToParameter(ushort nodeId, uint targetIndex, uint targetSubindex, byte[] value, EplSdoType sdoType)
        {
            // The same lock that WriteApiCall and ReadApiCallImpl take, so only one of these SDO
            // transfers is in flight at a time from this code.
            lock (EPL.EPL.EplSyncLock)
            {
                bool sdoUpdated = false;
                EPL_Sdo retSdo = new EPL_Sdo();
                EPL_SdoComConHdl sdoComConHdl = new EPL_SdoComConHdl();
                // Runs on the stack's event thread and sets the captured sdoUpdated and retSdo
                // that the polling loop below reads.
                Sdo_EventHandler sdq = new Sdo_EventHandler(delegate (EPL_Sdo sdo)
                {
                    if ((sdo.NodeId == nodeId) &&
                        (sdo.TargetIndex == targetIndex) &&
                        (sdo.TargetSubIndex == targetSubindex))
                    {
                        sdoUpdated = true;
                        retSdo = sdo;
                    }
                });

                try
                {
                    EplKernel kernelReturn = EplKernel.kEplSdoComHandleBusy;
                    // Subscribed before the write is issued, so that a completion arriving quickly
                    // is not missed.
                    m_powerlinkStack.SDO_Finished += sdq;
                    kernelReturn = EplKernel.kEplSdoComHandleBusy;
                    // Repeats while the stack is busy, with no attempt limit; any other refusal
                    // ends the loop. Every refused attempt frees its channel and waits 30 ms.
                    while (kernelReturn == EplKernel.kEplApiSdoBusyIntern || kernelReturn == EplKernel.kEplSdoComHandleBusy)
                    {
                        try
                        {
                            sdoComConHdl = new EPL_SdoComConHdl();
                            kernelReturn = EplApiStack.Instance.WriteObject(ref sdoComConHdl, this.DeviceId, targetIndex, targetSubindex, value, sdoType);
                        }
                        catch (AccessViolationException)
                        {
                            // An AccessViolationException caught from the stack call ends the
                            // method with false. The outer finally still detaches the handler and
                            // frees the channel.
                            return false;
                        }
                        finally
                        {
                            if (kernelReturn != EplKernel.ErrnoReadWait)
                            {
                                try
                                {
                                    EplApiStack.Instance.FreeSdoChannel(sdoComConHdl);
                                    System.Threading.Thread.Sleep(30);
                                }
                                catch (AccessViolationException)
                                {
                                }
                            }
                        }

                    }

                    // Polls every 30 ms while the counter is below 1000, so it gives up after 34
                    // sleeps, about 1020 ms.
                    int timeout = 0;
                    while (sdoUpdated == false && timeout < 1000)
                    {
                        System.Threading.Thread.Sleep(30);
                        timeout += 30;
                    }
                    if (sdoUpdated == false)
                    {
                        return false;
                    }
                    else if (retSdo.AbortCode != 0 || kernelReturn != EplKernel.ErrnoReadWait)
                    {
                        return false;
                    }
                    return true;
                }
                finally
                {
                    // Runs on every exit, including the early return inside the retry loop.
                    // Exceptions from freeing the channel are swallowed.
                    m_powerlinkStack.SDO_Finished -= sdq;
                    try
                    {
                        EplApiStack.Instance.FreeSdoChannel(sdoComConHdl);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Called when the node reaches PreOperational2. It writes two objects in order and stops
        /// at the first one that fails all of its attempts. Only when both succeed are the
        /// controlled-node PDOs re-enabled through the device handler.
        /// </summary>
        public bool SetThresholds(ushort nodeId)
        {
            bool write = false;
            int counter = 0;
            do
            {
                // Writes four zero bytes to subindex 3.
                write =
                    WriteValueToParameter(
                        nodeId,
                        7179,//ID_RW_PowerLink_Asynchronous_Timeout
                        3,
                        new byte[4],
                        m_sdoType);
                counter++;
                System.Threading.Thread.Sleep(50);
            } while (write != true && counter <= 3);
            if (write == false)
            {
                return false;
            }

            counter = 0;
            write = false;
            do
            {
                // The configured cycle length, as the four bytes BitConverter produces in the
                // host's byte order.
                write =
                    WriteValueToParameter(
                    nodeId,
                    4102,//Cycle time
                    0,
                    BitConverter.GetBytes(BusManager.Instance.BusConfig.PowerlinkConfig.NMT_CycleLen_U32),
                    m_sdoType);
                counter++;
                System.Threading.Thread.Sleep(50);
            } while (write != true && counter <= 3);

            if (write == false)
            {
                return false;
            }

            //Reenable PDO communication.
            EplDeviceHandler handler = EplDeviceHandler.GetHandler(nodeId);
            // Without a registered handler no PDOs are re-enabled, but the method still returns
            // true because both writes succeeded.
            if (handler != null)
            {
                handler.EnablePdosCn();
            }

            return true;
        }

        /// <summary>
        /// When true, reads and writes address ode.MappedPnMultiplexer instead of ode.Multiplexer,
        /// for both the request and the completion match.
        /// </summary>
        public bool PnRedirection { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ipAddress">IP Address for initial connection</param>
        public OpenPowerLinkBus(IPAddress ipAddress, enumBaudrate baudRate, CsOdMap contextSensitivePdoMap, EplSdoType sdoType)
            : this(ipAddress.GetAddressBytes()[3], baudRate, contextSensitivePdoMap, sdoType)
        {
        }

        /// <summary>
        /// Called after an initialisation of a device has completed. Gives the bus time to clean up if needed.
        /// </summary>
        internal override void EndInitialization(Device device)
        {
        }

        /// <summary>
        /// Returns the bus type
        /// </summary>
        public override enumBusType BusType
        {
            // Identifies this bus as the EPL bus type to code that branches on BusType.
            get { return enumBusType.EplBus; }
        }

        /// <summary>
        /// Returns true if this device has NMT state
        /// </summary>
        public override bool HasNmtState
        {
            // Always true here, so callers use the NmtState-based checks below for this bus.
            get { return true; }
        }
        /// <summary>
        /// Determines whether the bus's current NMT state allows SDO communication
        /// </summary>
        public override bool NmtStateSupportsSdo
        {
            get
            {
                // SDO is allowed in Operational, PreOperational1, BasicEthernet, PreOperational2
                // and ReadyToOperate. Undefined, NOT_ACTIVE, Stopped, Initialisation and any other
                // value give false.
                switch (NmtState)
                {
                    case enumNMTState.Operational:
                    case enumNMTState.NMT_CS_PRE_OPERATIONAL1:
                    case enumNMTState.NMT_CS_BASIC_ETHERNET:
                    case enumNMTState.NMT_CS_PRE_OPERATIONAL2:
                    case enumNMTState.NMT_CS_READY_TO_OPERATE:
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Determines whether the bus's current NMT state allows PDO communication
        /// </summary>
        public override bool NmtStateSupportsPdo
        {
            get
            {
                // Only Operational counts. ReadyToOperate, which GoOnline also accepts as
                // finished, does not allow PDOs.
                return NmtState == enumNMTState.Operational;
            }
        }

        /// <summary>
        /// Writes an object to the device.
        /// </summary>
        public override UInt32 WriteApiCall<T>(ObjectDictionaryEntry<T> ode, T value)
        {
            // Returns 0 on success, the device's abort code when the SDO was aborted, 0xc1 after
            // about 1 s without a completion (also incrementing IOErrorCount), and 1 when the node
            // is unreachable or an exception is caught. An unsupported T throws instead.
            lock (EPL.EPL.EplSyncLock)
            {
                // Undefined (set at the start of GoOnline) and NOT_ACTIVE (after GoOffline) refuse
                // the write without any SDO traffic.
                if (this.NmtState == enumNMTState.Undefined || this.NmtState == enumNMTState.NMT_CS_NOT_ACTIVE)
                {
                    return 1;
                }

                bool sdoUpdated = false;

                EPL_Sdo retSdo = new EPL_Sdo();
                // The completion must match DeviceId and whichever multiplexer PnRedirection
                // selects. The flag is read when the event fires, not when the write started.
                Sdo_EventHandler sdq = new Sdo_EventHandler(delegate (EPL_Sdo sdo)
                {
                    if (sdo.NodeId == DeviceId)
                    {
                        if (PnRedirection)
                        {
                            if (sdo.TargetIndex == ode.MappedPnMultiplexer.Index &&
                                sdo.TargetSubIndex == ode.MappedPnMultiplexer.Subindex)
                            {
                                sdoUpdated = true;
                                retSdo = sdo;
                            }
                        }
                        else
                        {
                            if (sdo.TargetIndex == ode.Multiplexer.Index &&
                                sdo.TargetSubIndex == ode.Multiplexer.Subindex)
                            {
                                sdoUpdated = true;
                                retSdo = sdo;
                            }
                        }
                    }
                });

                EplKernel kernelReturn;
                EPL_SdoComConHdl sdoComConHdl = new EPL_SdoComConHdl();

                // Numeric values become the bytes BitConverter produces in host byte order. For
                // example, a ushort 0x1234 gives 34 12 on a little-endian machine. Strings become
                // UTF-8, a null or empty string sends zero bytes, and a byte[] is passed
                // unchanged.
                Type type = typeof(T);
                byte[] bytes = null;
                if (type == typeof(byte))
                {
                    bytes = new byte[] { Convert.ToByte(value) };
                }
                else if (type == typeof(sbyte))
                {
                    // Unboxed through object because a generic T cannot be cast to sbyte directly.
                    bytes = new byte[] { (byte)(sbyte)(object)value };
                }
                else if (type == typeof(short))
                {
                    bytes = BitConverter.GetBytes(Convert.ToInt16(value));
                }
                else if (type == typeof(ushort))
                {
                    bytes = BitConverter.GetBytes(Convert.ToUInt16(value));
                }
                else if (type == typeof(int))
                {
                    bytes = BitConverter.GetBytes(Convert.ToInt32(value));
                }
                else if (type == typeof(uint))
                {
                    bytes = BitConverter.GetBytes(Convert.ToUInt32(value));
                }
                else if (type == typeof(float))
                {
                    bytes = BitConverter.GetBytes(Convert.ToSingle(value));
                }
                else if (type == typeof(long))
                {
                    bytes = BitConverter.GetBytes(Convert.ToInt64(value));
                }
                else if (type == typeof(ulong))
                {
                    bytes = BitConverter.GetBytes(Convert.ToUInt64(value));
                }
                else if (type == typeof(double))
                {
                    bytes = BitConverter.GetBytes(Convert.ToDouble(value));
                }
                else if (type == typeof(string))
                {
                    if (string.IsNullOrEmpty(value as string))
                    {
                        bytes = new byte[0];
                    }
                    else
                    {
                        Encoding enc = Encoding.UTF8;
                        // Sized from the UTF-8 byte count rather than the character count, so
                        // multi-byte characters fit. For example, "é" needs 2 bytes.
                        bytes = new byte[enc.GetByteCount(value.ToString())];
                        enc.GetBytes(value.ToString(), 0, value.ToString().Length, bytes, 0);
                    }
                }
                else if (type == typeof(byte[]))
                {
                    bytes = value as byte[];
                }
                else
                {
                    // Thrown before the try block and before subscribing, so the exception reaches
                    // the caller instead of becoming status 1.
                    throw new Exception("Unsupported object type");
                }

                try
                {
                    // Chosen once and used for the request, the busy retries and every log line.
                    ODMultiplexer useMux = PnRedirection ? ode.MappedPnMultiplexer : ode.Multiplexer;
                    if (StandardOutput.VerboseMode)
                    {
                        StandardOutput.WriteLine(LoggingLevel.Verbose, ":: [ID={0}] Beginning SDO WRITE for       {1}       <<{2}>>", DeviceId, useMux.ToString(), ode.Description);
                    }
                    m_powerlinkStack.SDO_Finished += sdq;
                    // The configured transport is used only while cyclic communication is on;
                    // otherwise every write goes over Udp.
                    EplSdoType sdoType = BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication ? m_sdoType : EplSdoType.Udp;
                    kernelReturn = m_powerlinkStack.WriteObject(ref sdoComConHdl, this.DeviceId, useMux.Index, useMux.Subindex, bytes, sdoType);
                    // Retries every 100 ms for as long as the stack reports busy, with no attempt
                    // limit and a warning per retry. The same handle variable is passed on each
                    // call.
                    while (kernelReturn == EplKernel.kEplApiSdoBusyIntern || kernelReturn == EplKernel.kEplSdoComHandleBusy)
                    {
                        kernelReturn = m_powerlinkStack.WriteObject(ref sdoComConHdl, this.DeviceId, useMux.Index, useMux.Subindex, bytes, sdoType);
                        StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.LowLevel, "{0} busy when writing...", useMux.ToString());
                        System.Threading.Thread.Sleep(100);
                    }
                    // Waits in 50 ms steps while the counter is below 1000: 20 sleeps, about 1 s.
                    int timeout = 0;
                    while (sdoUpdated == false && timeout < 1000)
                    {
                        timeout += 50;
                        System.Threading.Thread.Sleep(50);
                    }

                    if (sdoUpdated)
                    {
                        if (retSdo.AbortCode == 0)
                        {
                            if (StandardOutput.VerboseMode)
                            {
                                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, ":: [ID={0}] WRITE complete for       {1}       <<{2}>>", DeviceId, useMux.ToString(), ode.Description);
                            }
                            kernelReturn = 0;
                        }
                        else
                        {
                            // The abort code is returned unchanged as the status, passed through
                            // the EplKernel cast.
                            kernelReturn = (EplKernel)retSdo.AbortCode;
                        }
                    }
                    else
                    {
                        if (StandardOutput.VerboseMode)
                        {
                            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, ":: [ID={0}] WRITE timeout for       {1}       <<{2}>>", DeviceId, useMux.ToString(), ode.Description);
                        }
                        // A missing completion is the only outcome here that increments
                        // IOErrorCount.
                        kernelReturn = (EplKernel)0xc1;
                        this.IOErrorCount++;
                    }

                    return (uint)kernelReturn;
                }
                catch
                {
                    // Any exception after the conversion step, including one from the stack call,
                    // becomes status 1. The finally block still runs.
                    kernelReturn = (EplKernel)0x01;
                    return (uint)kernelReturn;
                }
                finally
                {
                    // The channel is freed and the handler removed on every path, including
                    // success.
                    m_powerlinkStack.FreeSdoChannel(sdoComConHdl);
                    m_powerlinkStack.SDO_Finished -= sdq;
                }
            }
        }

        /// <summary>
        /// reads an object from the device
        /// </summary>
        public override UInt32 ReadApiCall<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0)
        {
            // No SDO is attempted in these states. The output is filled with defaults from
            // SetDefault and the status is 0xF8000001.
            if (this.NmtState == enumNMTState.Undefined || this.NmtState == enumNMTState.NMT_CS_NOT_ACTIVE)
            {
                output = SetDefault(ode);
                return 0xF8000001;
            }

            uint status = 1;

            // The counter is checked after its increment, so there are SdoRetryCount + 1 attempts.
            // For example, with a retry count of 2 the attempts run at retries 1, 2 and 3. Each
            // attempt, including a successful one, is followed by 30 ms.
            int retries = 0;
            do
            {
                status = ReadApiCallImpl(ode, out output, timeout);
                retries++;
                Thread.Sleep(30);
            } while (status != 0 && (retries <= BusManager.BusManagerWorker.EplBusManagerWorker.Instance.SdoRetryCount));

            // Success resets the error count. Only the two timeout statuses increment
            // IOErrorCount; aborts and other failures leave it unchanged.
            if (status == 0)
            {
                ResetErrorCount();
            }
            else if (status == 0x05040000 || //SDO protocol timed out
                status == 0xF8040000)//Timeout while waiting for the SDO response
            {
                this.IOErrorCount++;
            }

            return status;
        }

        /// <summary>
        /// Does a single read attempt under the SDO lock. On success it returns 0 with a
        /// one-element output, or a full array for ushort arrays. Every failure fills output
        /// through SetDefault and returns a nonzero status.
        /// </summary>
        private UInt32 ReadApiCallImpl<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0)
        {
            lock (EPL.EPL.EplSyncLock)
            {
                EPL_SdoComConHdl sdoComConHdl = new EPL_SdoComConHdl();
                object obj = null;
                bool sdoUpdated = false;

                EPL_Sdo retSdo = new EPL_Sdo();
                Sdo_EventHandler sdq = new Sdo_EventHandler(delegate (EPL_Sdo sdo)
                {
                    if (sdo.NodeId == DeviceId)
                    {
                        if (PnRedirection)
                        {
                            if (sdo.TargetIndex == ode.MappedPnMultiplexer.Index &&
                                sdo.TargetSubIndex == ode.MappedPnMultiplexer.Subindex)
                            {
                                sdoUpdated = true;
                                retSdo = sdo;
                            }
                        }
                        else
                        {
                            if (sdo.TargetIndex == ode.Multiplexer.Index &&
                                sdo.TargetSubIndex == ode.Multiplexer.Subindex)
                            {
                                sdoUpdated = true;
                                retSdo = sdo;
                            }
                        }
                    }
                });

                try
                {
                    // byte[] and string reads get a fixed 512000-byte buffer. Other types take
                    // GenericsHelper.GetManagedSize of T, multiplied by the value count for
                    // arrays. For example, a uint array with 10 values gives 4 × 10 = 40 bytes.
                    int maxSize = 512 * 1000;
                    Type type = typeof(T);
                    int size = (type == typeof(byte[]) || type == typeof(string)) ? maxSize : GenericsHelper.GetManagedSize(typeof(T));
                    if (ode.IsArray)
                    {
                        size *= ode.Values.Length;
                    }
                    byte[] retData = new byte[size];

                    m_powerlinkStack.SDO_Finished += sdq;

                    uint index, subindex;
                    if (PnRedirection)
                    {
                        index = ode.MappedPnMultiplexer.Index;
                        subindex = ode.MappedPnMultiplexer.Subindex;
                    }
                    else
                    {
                        index = ode.Multiplexer.Index;
                        subindex = ode.Multiplexer.Subindex;
                    }

                    if (StandardOutput.VerboseMode)
                    {
                        StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, ":: [ID={0}] READ       {1}       <<{2}>>", DeviceId, PnRedirection ? ode.MappedPnMultiplexer.ToString() : ode.Multiplexer.ToString(), ode.Description);
                    }
                    // Same transport rule as WriteApiCall: the configured type only with cyclic
                    // communication, otherwise Udp.
                    EplSdoType sdoType = BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication ? m_sdoType : EplSdoType.Udp;
                    EplKernel kernelReturn = m_powerlinkStack.ReadObject(ref sdoComConHdl, this.DeviceId, index, subindex, (uint)size, out retData, sdoType);
                    // The per-request status line is written only at the LowLevel or Verbose
                    // logging level.
                    if (StandardOutput.LoggingLevel == LoggingLevel.LowLevel || StandardOutput.LoggingLevel == LoggingLevel.Verbose)
                    {
                        string objInfo = $"{ode.ValueType.ToString()} {index.ToString("X")}.{subindex.ToString()}";
                        StandardOutput.WriteLine(LoggingLevel.LowLevel, "[ID={2}] READ     {0}     <<{3}>>     status: {1}", objInfo, kernelReturn.ToString(), DeviceId, ode.Description);
                    }

                    int errorCount = 0;
                    // Busy and no-free-handle results free the channel and retry after 50 ms. The
                    // loop breaks on its 12th pass, so at most 11 retries follow the first call.
                    // If the stack still refuses, the non-deferred branch returns 0xF8000021.
                    while (kernelReturn == EplKernel.kEplApiSdoBusyIntern || kernelReturn == EplKernel.kEplSdoComHandleBusy
                        || kernelReturn == EplKernel.kEplSdoUdpNoFreeHandle || kernelReturn == EplKernel.kEplSdoAsndNoFreeHandle
                        || kernelReturn == EplKernel.kEplSdoComNoFreeHandle)
                    {
                        m_powerlinkStack.FreeSdoChannel(sdoComConHdl);

                        if (StandardOutput.VerboseMode)
                        {
                            StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.Verbose, "[ID={0}] {1} handle error: {2}, retries: {3}", DeviceId, ode.ToString(), kernelReturn, errorCount + 1);
                        }

                        errorCount++;
                        if (errorCount > 11)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(50);
                        kernelReturn = m_powerlinkStack.ReadObject(ref sdoComConHdl, this.DeviceId, index, subindex, (uint)size, out retData, sdoType);
                    }

                    // The caller's timeout, or 1200 ms when zero, applies only without cyclic
                    // communication; with it, a plain read waits 2000 ms. Buffers over 1024 bytes,
                    // which includes every string and byte[] read, wait 120000 ms with cyclic
                    // communication and 60000 ms without. For example, a uint read with timeout 0
                    // and no cyclic communication waits up to 1200 ms.
                    int myTimeout = timeout == 0 ? 1200 : timeout;
                    int responseTimeout = BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication ? 2000 : myTimeout;
                    int arrayResponseTimeout = BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication ? 120000 : 60000;
                    if (kernelReturn == EplKernel.ErrnoReadWait)
                    {
                        int organizedTimeout = size > 1024 ? arrayResponseTimeout : responseTimeout;
                        int sdqTimeout = 0;
                        // Polls every 10 ms until the completion handler has fired or the chosen
                        // limit is reached.
                        while (sdoUpdated == false && sdqTimeout < organizedTimeout)
                        {
                            sdqTimeout += 10;
                            System.Threading.Thread.Sleep(10);
                        }

                        // The abort code is checked first, so a device abort is reported even if
                        // the wait reached its limit. A reached limit alone gives 0xF8040000,
                        // which ReadApiCall counts as an I/O error.
                        if (retSdo.AbortCode != 0)
                        {
                            output = SetDefault(ode);
                            return retSdo.AbortCode;
                        }
                        else if (sdqTimeout >= organizedTimeout)
                        {
                            output = SetDefault(ode);
                            return 0xF8040000;
                        }

                        string verboseRead = string.Empty;
                        if (StandardOutput.VerboseMode)
                        {
                            if (retSdo.ReadData != null)
                            {
                                StringBuilder sb = new StringBuilder();
                                foreach (var b in retSdo.ReadData)
                                {
                                    sb.AppendFormat("{0:X2} ", b);
                                }

                                verboseRead = sb.ToString();
                            }

                            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, ":: [ID={0}] RESPONSE       {1}       <<{2}>>: {3}", DeviceId, PnRedirection ? ode.MappedPnMultiplexer.ToString() : ode.Multiplexer.ToString(), ode.Description, verboseRead);
                        }
                        // A completion that did not end in the Finished state, or one without
                        // data, is rejected before any decoding.
                        if (retSdo.SdoComConState != EplSdoComConState.Finished)
                        {
                            output = SetDefault(ode);
                            return 0x8000000;
                        }
                        else if (retSdo.ReadData == null)
                        {
                            output = SetDefault(ode);
                            return (0xF8000024);
                        }

                        // Shorter replies are copied into a fresh zeroed buffer, so that
                        // BitConverter never reads past the end. For example, a 2-byte reply to a
                        // uint read becomes b0 b1 00 00. A reply longer than size makes CopyTo
                        // throw, which the catch turns into 0xF8000000.
                        if (retSdo.ReadData.Length == size)
                        {
                            retData = retSdo.ReadData;
                        }
                        else
                        {
                            retData = new byte[size];
                            retSdo.ReadData.CopyTo(retData, 0);
                        }

                        if (type == typeof(byte))
                        {
                            obj = retData[0];
                        }
                        else if (type == typeof(sbyte))
                        {
                            obj = (sbyte)retData[0];
                        }
                        else if (type == typeof(short))
                        {
                            obj = BitConverter.ToInt16(retData, 0);
                        }
                        else if (type == typeof(ushort))
                        {
                            // For ushort arrays the whole buffer is block-copied into a T[] of
                            // half its byte length and returned at once. For example, 10 values
                            // give a 20-byte buffer and 10 elements.
                            if (ode.IsArray)
                            {
                                output = new T[(retData.Length / 2)];
                                Buffer.BlockCopy(retData, 0, output, 0, retData.Length);
                                return 0;
                            }

                            obj = BitConverter.ToUInt16(retData, 0);
                        }
                        else if (type == typeof(int))
                        {
                            obj = BitConverter.ToInt32(retData, 0);
                        }
                        else if (type == typeof(uint))
                        {
                            obj = BitConverter.ToUInt32(retData, 0);
                        }
                        else if (type == typeof(float))
                        {
                            obj = BitConverter.ToSingle(retData, 0);
                        }
                        else if (type == typeof(long))
                        {
                            obj = BitConverter.ToInt64(retData, 0);
                        }
                        else if (type == typeof(ulong))
                        {
                            obj = BitConverter.ToUInt64(retData, 0);
                        }
                        else if (type == typeof(double))
                        {
                            obj = BitConverter.ToDouble(retData, 0);
                        }
                        else if (type == typeof(string))
                        {
                            // Decodes only as many bytes as the reply carried, so the zero padding
                            // of the 512000-byte buffer is not part of the string.
                            obj = Encoding.UTF8.GetString(retData, 0, retSdo.ReadData.Length);
                        }
                        else if (type == typeof(byte[]))
                        {
                            // Returns the reply array itself, with its own length, not the padded
                            // buffer.
                            obj = retSdo.ReadData;
                        }
                        else
                        {
                            output = SetDefault(ode);
                            return (0x06040043);// Unsupported type
                        }

                        // All other types yield a single-element array holding the value boxed in
                        // obj.
                        output = new T[] { (T)obj };
                        return 0;//success
                    }
                    else
                    {
                        // Reached when the stack never accepted the request, including when the
                        // busy retries ran out.
                        output = SetDefault(ode);
                        return (uint)0xF8000021;
                    }
                }
                catch
                {
                    // Any exception, such as an over-long reply or a failed cast, gives defaults
                    // and this status.
                    output = SetDefault(ode);
                    return (0xF8000000);// Internal exception
                }
                finally
                {
                    // The channel is freed and the handler detached on every path.
                    m_powerlinkStack.FreeSdoChannel(sdoComConHdl);
                    m_powerlinkStack.SDO_Finished -= sdq;
                }
            }
        }

        /// <summary>
        /// Command to bring the bus online, ie. PRE_OPERATIONAL state
        /// </summary>
        public override bool GoOnline(Device device, bool multiDevBatch)
        {
            // A null device fails at once. Outside batch mode, a bus that is already online or
            // going online returns true without touching the stack. In batch mode the sequence
            // always runs.
            if (device == null)
            {
                return false;
            }
            else if (!multiDevBatch && (this.m_state == OnlineState.online || this.m_state == OnlineState.goingOnline))
            {
                return true;
            }

            int timeout;
            // Normally runs once. A second pass happens only when a PDO mapping restore was
            // requested; the flag is cleared before the software reset, so the next pass ends with
            // break unless the flag was set again meanwhile.
            while (true)
            {
                // Cleared so that the waits below see only fresh state changes. While Undefined,
                // WriteApiCall and ReadApiCall refuse without traffic.
                this.NmtState = enumNMTState.Undefined;
                // -1 is the Win32 pseudo-handle for the current process, so the whole tool runs in
                // the realtime priority class from here on. Nothing here lowers it again.
                // Without kernel32 (Mono off Windows) the priority class stays as it is.
                try
                {
                    SetPriorityClass(new IntPtr(-1), REALTIME_PRIORITY_CLASS);
                }
                catch (DllNotFoundException)
                {
                }
                catch (EntryPointNotFoundException)
                {
                }

                // goingOnline lets NmtStateChanged accept PreOperational1 and PreOperational2
                // while the reset is in progress.
                this.m_state = OnlineState.goingOnline;

                // The stack's own CyclicCommunication flag chooses this branch, while the wait
                // further down checks the configuration's flag.
                if (this.m_powerlinkStack.CyclicCommunication)
                {
                    if (!multiDevBatch)
                    {
                        bool resetComplete = false;
                        // While attached, a communication reset on the host re-enables the
                        // device's PDOs, and the managing node reaching Operational marks the
                        // reset as complete.
                        NMT_StateChange_EventHandler tempNsc = new NMT_StateChange_EventHandler(delegate (EPL_NMT_StateChange stateChange)
                        {
                            if (stateChange.NewNmtState == EplNmtState.NMT_GS_RESET_COMMUNICATION)
                            {
                                //Communication reset on the openPOWERLINK host. Reenable PDOs of the device
                                StandardOutput.WriteLine(LoggingLevel.HighLevel, "EPL Communication reset");
                                this.EnablePdosMn(device);
                            }
                            else if (stateChange.NewNmtState == EplNmtState.kEplNmtMsOperational)
                            {
                                resetComplete = true;
                            }
                        });

                        m_powerlinkStack.NMT_StateChanged += tempNsc;
                        m_powerlinkStack.ResetCommunication((uint)device.ID);
                        // Waits up to 10 s in 100 ms steps and ends early on the completion flag
                        // or on this node reaching Operational. If the limit is reached, the bus
                        // goes offline and the call returns false.
                        timeout = 10000;
                        while (resetComplete != true && timeout > 0 && this.NmtState != enumNMTState.Operational)
                        {
                            System.Threading.Thread.Sleep(100);
                            timeout -= 100;
                        }
                        m_powerlinkStack.NMT_StateChanged -= tempNsc;
                        if (timeout <= 0)
                        {
                            this.m_state = OnlineState.offline;
                            return false;
                        }
                    }
                    else
                    {
                        // In batch mode no reset is issued; the device's PDOs are only re-enabled.
                        this.EnablePdosMn(device);
                    }
                }
                else if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                {
                    // Without cyclic communication the node state is set by calling
                    // NmtStateChanged directly: Operational over X20, BasicEthernet otherwise. The
                    // mapping runs on a thread-pool thread, so NmtState may still be Undefined for
                    // a moment after this call.
                    this.NmtStateChanged(this.DeviceId, EplNmtState.kEplNmtCsOperational);
                }
                else
                {
                    this.NmtStateChanged(this.DeviceId, EplNmtState.kEplNmtCsBasicEthernet);
                }

                // Marked online before the wait below, so node events arriving during it are
                // accepted.
                this.m_state = OnlineState.online;

                //Wait for NMT state chage to complete once device has been detected.
                timeout = 0;
                if (BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication && !multiDevBatch)
                {
                    // Waits up to 40 s in 25 ms steps for Operational or ReadyToOperate. While
                    // NmtState is PreOperational2 the loop neither sleeps nor advances the
                    // counter, so that state does not use up the 40 s.
                    while (this.NmtState != enumNMTState.Operational && this.NmtState != enumNMTState.NMT_CS_READY_TO_OPERATE && timeout < 40000)
                    {
                        if (BusManager.Instance.OnlineState == OnlineState.offline || BusManager.Instance.OnlineState == OnlineState.goingOffline)
                        {
                            // If the bus manager is going or has gone offline, the counter is
                            // forced to the limit, which ends the loop and makes GoOnline fail.
                            timeout = 40000;
                        }
                        else
                        {
                            if (this.NmtState != enumNMTState.NMT_CS_PRE_OPERATIONAL2)
                            {
                                System.Threading.Thread.Sleep(25);
                                timeout += 25;
                            }
                        }
                    }
                }

                if (!multiDevBatch && BusManager.Instance.PDOMappingRestoreNeeded)
                {
                    BusManager.Instance.PDOMappingRestoreNeeded = false;
                    // The software reset is followed by another pass of the loop, which repeats
                    // the online sequence for the restored node.
                    EplApiStack.Instance.ResetSoftware((uint)device.ID);
                }
                else
                {
                    break;
                }
            }

            // Only the 40 s wait can leave the counter at the limit; the batch and non-cyclic
            // paths keep it at 0 and succeed.
            if (timeout >= 40000)
            {
                this.m_state = OnlineState.offline;
                return false;
            }

            return true;
        }

        private void EnablePdosMn(Device device)
        {
            // Looks the handler up by the device's ID, not by DeviceId. No handler means nothing
            // is enabled.
            Dorrevia.Toolbox.BusinessLogic.EPL.EplDeviceHandler handler = Dorrevia.Toolbox.BusinessLogic.EPL.EplDeviceHandler.GetHandler(device.ID);
            if (handler != null)
            {
                handler.EnablePdosMn();
            }
        }

        public override bool GoOffline()
        {
            // Set to offline first, so that the NotActive event below is not treated as part of
            // going online.
            this.m_state = OnlineState.offline;
            // Once the queued work item runs, NmtState becomes NMT_CS_NOT_ACTIVE and reads and
            // writes are refused without traffic.
            this.NmtStateChanged(this.DeviceId, EplNmtState.kEplNmtCsNotActive);
            return true;
        }

        public override bool EnterFirmwareDownloadState()
        {
            // Only the bus state changes; nothing is sent to the stack.
            this.m_state = OnlineState.downloadingFirmware;
            return true;
        }

        public override bool ExitFirmwareDownloadState()
        {
            // Returns to online only from the download state. Any other state is left as it is,
            // and the result is always true.
            if (this.m_state == OnlineState.downloadingFirmware)
                this.m_state = OnlineState.online;
            return true;
        }

        /// <summary>
        /// Updates heartbeatinfo
        /// </summary>
        /// <param name="asyncData"></param>
        internal override void UpdateHeartBeat(byte[] asyncData)
        {

        }

        /// <summary>
        /// veto check if dispose
        /// </summary>
        protected internal override bool AllowDispose()
        {
            // No veto on this bus: disposal is always allowed.
            return true;
        }

        /// <summary>
        /// Let connection dispose things
        /// </summary>
        protected internal override void DisposeSpecific()
        {
            // Removes the Node handler added in the constructor, so the shared stack stops
            // delivering events to this instance.
            EplApiStack.Instance.Node -= new Node_EventHandler(Instance_Node);
        }

        /// <summary>
        /// Registration for asynchronous messages, emergencies and heartbeats does nothing on this
        /// bus. These bodies are empty, as is UpdateHeartBeat.
        /// </summary>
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
    }
}
