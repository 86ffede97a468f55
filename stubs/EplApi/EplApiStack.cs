// Stand-in for the managed openPOWERLINK API (EplApiStack, its events and NetworkInterface), which the
// Toolbox runs as POWERLINK managing node and for PROFINET. Only the members the Toolbox calls, written from
// those callers, on the types of openPOWERLINK_V2. Instead of a network adapter and the pcap driver it
// talks to the simulated devices of stubs/SimDevice (setting DORREVIA_SIMNET): SDO transfers over the
// simulated devices' dictionaries, NMT commands and the state events they cause, the local object
// dictionary of the managing node, linked process data exchanged on each cycle (the Sync event).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using Dorrevia.Stubs.Simulation;

namespace openPOWERLINK_V2
{
    public delegate void Sync_EventHandler();
    public delegate void NMT_StateChange_EventHandler(EPL_NMT_StateChange stateChange);
    public delegate void Sdo_EventHandler(EPL_Sdo sdo);
    public delegate void Node_EventHandler(EPL_Node node);
    public delegate void InternalError_EventHandler(EPL_InternalError internalError);
    /// <summary>Initialises the object dictionary of the managing node (memory, PDO and API access callbacks).</summary>
    public delegate int ObjectDictionaryInit_Delegate(IntPtr memptr, IntPtr pdo_access_cb, IntPtr api_access_cb);

    /// <summary>
    /// A network adapter the stack can run on. The stand-in offers the loopback interface that carries the
    /// simulated network; its name follows the pcap form "\Device\NPF_{id}".
    /// </summary>
    public class NetworkInterface
    {
        public string Name { get; private set; }
        public string Description { get; private set; }

        private NetworkInterface(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public static List<NetworkInterface> GetAvailableInterfaces()
        {
            List<NetworkInterface> result = new List<NetworkInterface>();
            foreach (System.Net.NetworkInformation.NetworkInterface ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    result.Add(new NetworkInterface("\\Device\\NPF_{" + ni.Id.Trim('{', '}') + "}", "Simulated POWERLINK network (" + SimNetwork.SettingName + ")"));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The POWERLINK stack of the managing node (singleton).
    /// </summary>
    public class EplApiStack
    {
        /// <summary>SDO protocol timed out (CiA 301), reported for nodes that do not answer.</summary>
        private const uint SdoTimeoutAbort = 0x05040000;
        /// <summary>
        /// The SDO sequence layer timeout: a node that does not exist never answers, so its transfer is reported
        /// aborted only after this time, as the stack does (a node that answers with an abort is a live device).
        /// </summary>
        private const int MissingNodeTimeoutMs = 5000;

        private static readonly EplApiStack s_instance = new EplApiStack();

        private readonly object m_lock = new object();
        private readonly Dictionary<uint, byte[]> m_localObjects = new Dictionary<uint, byte[]>();
        private readonly Dictionary<uint, byte[]> m_linkedObjects = new Dictionary<uint, byte[]>();
        private readonly Dictionary<byte, SimNmtState> m_reportedStates = new Dictionary<byte, SimNmtState>();
        private readonly List<Timer> m_sdoTimeouts = new List<Timer>();
        private EplNmtState m_mnState = EplNmtState.NMT_GS_OFF;
        private Timer m_cycleTimer;
        private bool m_initialized;
        private readonly TftpServer m_tftpServer = new TftpServer(() => SimNetwork.ForBus("powerlink"));

        public static EplApiStack Instance
        {
            get { return s_instance; }
        }

        public event Sync_EventHandler Sync;
        public event NMT_StateChange_EventHandler NMT_StateChanged;
        public event Sdo_EventHandler SDO_Finished;
        public event Node_EventHandler Node;
        public event InternalError_EventHandler Warning;
        public event InternalError_EventHandler CriticalError;

        public bool CyclicCommunication { get; set; }
        public NetworkInterface Network_Interface { get; set; }
        public ObjectDictionaryInit_Delegate ObjectDictionaryInit { get; set; }
        public uint Node_ID { get; set; }
        public uint SubnetMask { get; set; }
        public uint AsyncSlotTimeout { get; set; }
        public uint NodeIpAddress { get; set; }
        public uint DeviceIpSubnet { get; set; }
        public bool SetupImage { get; set; }

        private EplApiStack()
        {
        }

        #region Start and stop

        /// <summary>
        /// Starts the stack on Network_Interface. In cyclic mode the managing node boots the assigned nodes
        /// (0x1F81) up to Operational and starts the cycle.
        /// </summary>
        public void Initialize()
        {
            NetworkInterface ni = Network_Interface;
            if (ni == null || !NetworkInterface.GetAvailableInterfaces().Any(i => i.Name == ni.Name))
            {
                throw new InvalidOperationException("The POWERLINK stack cannot open the network interface.");
            }
            lock (m_lock)
            {
                m_initialized = true;
                m_reportedStates.Clear();
            }
            foreach (SimNode node in SimNetwork.ForBus("powerlink").Nodes)
            {
                node.StateChanged -= Node_StateChanged;
                node.StateChanged += Node_StateChanged;
            }
            m_tftpServer.Start();
            BootNetwork();
            if (CyclicCommunication)
            {
                m_cycleTimer = new Timer(Cycle, null, 10, 10);
            }
        }

        public void Shutdown()
        {
            lock (m_lock)
            {
                if (m_cycleTimer != null)
                {
                    m_cycleTimer.Dispose();
                    m_cycleTimer = null;
                }
                m_initialized = false;
            }
            // A stopped stack reports no more transfers: a missing node's pending timeout is dropped.
            lock (m_sdoTimeouts)
            {
                m_sdoTimeouts.ForEach(t => t.Dispose());
                m_sdoTimeouts.Clear();
            }
            m_tftpServer.Stop();
            foreach (SimNode node in SimNetwork.ForBus("powerlink").Nodes)
            {
                node.StateChanged -= Node_StateChanged;
            }
            SetMnState(EplNmtState.NMT_GS_OFF, EplNmtEvent.kEplNmtEventSwReset);
        }

        /// <summary>
        /// The managing node's start-up: reset communication (where the application writes its local
        /// configuration), then Operational with the assigned nodes in cyclic mode, or Basic Ethernet.
        /// </summary>
        private void BootNetwork()
        {
            // The managing node starts afresh: every node it boots is reported again, also one whose
            // state did not change (its reset communication reached pre-operational before this boot).
            // Reset communication loads the communication part of the local dictionary (0x1000-0x1FFF)
            // afresh: the PDO mappings of earlier handlers are gone, the application writes its own again.
            lock (m_lock)
            {
                m_reportedStates.Clear();
                foreach (uint key in m_localObjects.Keys.Where(k => (k >> 8) >= 0x1000 && (k >> 8) < 0x2000).ToList())
                {
                    m_localObjects.Remove(key);
                }
            }
            SetMnState(EplNmtState.kEplNmtGsInitialising, EplNmtEvent.kEplNmtEventSwReset);
            SetMnState(EplNmtState.NMT_GS_RESET_COMMUNICATION, EplNmtEvent.kEplNmtEventResetCom);
            if (!CyclicCommunication)
            {
                SetMnState(EplNmtState.kEplNmtMsBasicEthernet, EplNmtEvent.kEplNmtEventNoEvent);
                return;
            }
            SetMnState(EplNmtState.kEplNmtMsPreOperational1, EplNmtEvent.kEplNmtEventNoEvent);
            List<SimNode> assigned = SimNetwork.ForBus("powerlink").Nodes.Where(IsAssigned).ToList();
            foreach (SimNode node in assigned)
            {
                node.Nmt(SimNmtCommand.EnterPreOperational);
                ReportNode(node);
            }
            SetMnState(EplNmtState.kEplNmtMsPreOperational2, EplNmtEvent.kEplNmtEventNoEvent);
            SetMnState(EplNmtState.kEplNmtMsReadyToOperate, EplNmtEvent.kEplNmtEventEnableReadyToOperate);
            foreach (SimNode node in assigned)
            {
                node.Nmt(SimNmtCommand.Start);
            }
            SetMnState(EplNmtState.kEplNmtMsOperational, EplNmtEvent.kEplNmtEventNoEvent);
        }

        /// <summary>
        /// A node takes part in the cycle when the local node assignment 0x1F81 marks it as existing CN.
        /// </summary>
        private bool IsAssigned(SimNode node)
        {
            byte[] assignment;
            lock (m_lock)
            {
                m_localObjects.TryGetValue(Key(0x1F81, node.NodeId), out assignment);
            }
            return assignment != null && assignment.Length > 0 && (assignment[0] & 0x03) == 0x03;
        }

        private void SetMnState(EplNmtState state, EplNmtEvent nmtEvent)
        {
            EplNmtState old = m_mnState;
            m_mnState = state;
            NMT_StateChange_EventHandler handler = NMT_StateChanged;
            if (handler != null)
            {
                handler(new EPL_NMT_StateChange() { OldNmtState = old, NewNmtState = state, NmtEvent = nmtEvent });
            }
        }

        #endregion

        #region Node states

        private void Node_StateChanged(SimNode node, SimNmtState oldState, SimNmtState newState)
        {
            ReportNode(node);
            if (newState == SimNmtState.Initialisation)
            {
                // A reset node takes a while to boot: its next state follows after the application took this one.
                Thread.Sleep(200);
            }
        }

        private static EplNmtState ToEplState(SimNmtState state)
        {
            switch (state)
            {
                case SimNmtState.Initialisation: return EplNmtState.kEplNmtGsInitialising;
                case SimNmtState.PreOperational: return EplNmtState.kEplNmtCsPreOperational2;
                case SimNmtState.Operational: return EplNmtState.kEplNmtCsOperational;
                case SimNmtState.Stopped: return EplNmtState.kEplNmtCsStopped;
                default: return EplNmtState.kEplNmtCsPreOperational1;
            }
        }

        /// <summary>
        /// Tells the application the state of a node (node event NodeState), once per change.
        /// </summary>
        private void ReportNode(SimNode node)
        {
            lock (m_lock)
            {
                SimNmtState last;
                if (!m_initialized || (m_reportedStates.TryGetValue(node.NodeId, out last) && last == node.State))
                {
                    return;
                }
                m_reportedStates[node.NodeId] = node.State;
            }
            Node_EventHandler handler = Node;
            if (handler != null)
            {
                handler(new EPL_Node() { NodeId = node.NodeId, NmtState = ToEplState(node.State), NodeEvent = EplNmtNodeEvent.kEplNmtNodeEventNodeState });
            }
        }

        private void NodeCommand(uint nodeId, SimNmtCommand command)
        {
            if (!m_initialized)
            {
                return;
            }
            SimNetwork.ForBus("powerlink").Nmt(nodeId == 0xFF ? (byte)0 : (byte)nodeId, command);
        }

        public void StartRemoteNode(uint nodeId)
        {
            NodeCommand(nodeId, SimNmtCommand.Start);
        }

        public void StopRemoteNode(uint nodeId)
        {
            NodeCommand(nodeId, SimNmtCommand.Stop);
        }

        public void ResetRemoteNode(uint nodeId)
        {
            NodeCommand(nodeId, SimNmtCommand.ResetNode);
        }

        /// <summary>
        /// NMTSwReset to a node (0xFF: all nodes).
        /// </summary>
        public void ResetSoftware(uint nodeId)
        {
            NodeCommand(nodeId, SimNmtCommand.ResetNode);
        }

        /// <summary>
        /// NMTResetCommunication to a node; the managing node restarts its communication with it.
        /// </summary>
        public void ResetCommunication(uint nodeId)
        {
            NodeCommand(nodeId, SimNmtCommand.ResetCommunication);
            if (m_initialized)
            {
                BootNetwork();
            }
        }

        /// <summary>
        /// Software reset of the managing node and all nodes.
        /// </summary>
        public void ResetHardware()
        {
            if (!m_initialized)
            {
                return;
            }
            SimNetwork.ForBus("powerlink").Nmt(0, SimNmtCommand.ResetCommunication);
            BootNetwork();
        }

        /// <summary>
        /// An NMT event of the managing node; EnterPreOperational2 takes the network back to pre-operational 2.
        /// </summary>
        public EplKernel ExecNmtCommand(EplNmtEvent nmtEvent)
        {
            if (!m_initialized)
            {
                return EplKernel.ErrnoResultError;
            }
            if (nmtEvent == EplNmtEvent.EnterPreOperational2)
            {
                SimNetwork.ForBus("powerlink").Nmt(0, SimNmtCommand.EnterPreOperational);
                SetMnState(EplNmtState.kEplNmtMsPreOperational2, nmtEvent);
            }
            return EplKernel.Success;
        }

        #endregion

        #region SDO

        /// <summary>
        /// Starts an SDO upload. Returns kEplApiTaskDeferred; SDO_Finished reports the data or the abort.
        /// </summary>
        public EplKernel ReadObject(ref EPL_SdoComConHdl sdoComConHdl, uint nodeId, uint index, uint subindex, uint size, out byte[] data, EplSdoType sdoType)
        {
            data = new byte[size];
            if (!m_initialized)
            {
                return EplKernel.ErrnoResultError;
            }
            ThreadPool.QueueUserWorkItem(o => Transfer(nodeId, index, subindex, null, size));
            return EplKernel.ErrnoReadWait;
        }

        /// <summary>
        /// Starts an SDO download. Returns kEplApiTaskDeferred; SDO_Finished reports the result.
        /// </summary>
        public EplKernel WriteObject(ref EPL_SdoComConHdl sdoComConHdl, uint nodeId, uint index, uint subindex, byte[] data, EplSdoType sdoType)
        {
            if (!m_initialized)
            {
                return EplKernel.ErrnoResultError;
            }
            byte[] copy = (byte[])data.Clone();
            ThreadPool.QueueUserWorkItem(o => Transfer(nodeId, index, subindex, copy, 0));
            return EplKernel.ErrnoReadWait;
        }

        public EplKernel FreeSdoChannel(EPL_SdoComConHdl sdoComConHdl)
        {
            return EplKernel.Success;
        }

        private void Transfer(uint nodeId, uint index, uint subindex, byte[] writeData, uint size)
        {
            EPL_Sdo sdo = new EPL_Sdo()
            {
                NodeId = nodeId,
                TargetIndex = index,
                TargetSubIndex = subindex,
                SdoAccessType = writeData == null ? EplSdoAccessType.kEplSdoAccessTypeRead : EplSdoAccessType.kEplSdoAccessTypeWrite
            };
            SimNode node = SimNetwork.ForBus("powerlink").GetNode((int)nodeId);
            if (node == null)
            {
                sdo.SdoComConState = EplSdoComConState.kEplSdoComTransferLowerLayerAbort;
                sdo.AbortCode = SdoTimeoutAbort;
                ReportLater(sdo);
                return;
            }
            else
            {
                uint abort;
                if (writeData == null)
                {
                    byte[] value;
                    abort = node.ReadObject((ushort)index, (byte)subindex, out value);
                    if (abort == 0 && value.Length > size)
                    {
                        abort = SimAbortCode.LengthTooHigh;
                    }
                    if (abort == 0)
                    {
                        sdo.ReadData = value;
                        sdo.TransferredByte = (uint)value.Length;
                    }
                }
                else
                {
                    abort = node.WriteObject((ushort)index, (byte)subindex, writeData);
                    sdo.TransferredByte = abort == 0 ? (uint)writeData.Length : 0;
                }
                sdo.AbortCode = abort;
                sdo.SdoComConState = abort == 0 ? EplSdoComConState.Finished : EplSdoComConState.kEplSdoComTransferRxAborted;
            }
            Sdo_EventHandler handler = SDO_Finished;
            if (handler != null)
            {
                handler(sdo);
            }
        }

        private void ReportLater(EPL_Sdo sdo)
        {
            lock (m_sdoTimeouts)
            {
                Timer timer = null;
                timer = new Timer(o =>
                {
                    lock (m_sdoTimeouts)
                    {
                        m_sdoTimeouts.Remove(timer);
                    }
                    timer.Dispose();
                    Sdo_EventHandler handler = SDO_Finished;
                    if (handler != null)
                    {
                        handler(sdo);
                    }
                }, null, Timeout.Infinite, Timeout.Infinite);
                m_sdoTimeouts.Add(timer);
                timer.Change(MissingNodeTimeoutMs, Timeout.Infinite);
            }
        }

        #endregion

        #region Local object dictionary and process data

        private static uint Key(uint index, uint subindex)
        {
            return (index << 8) | (subindex & 0xFF);
        }

        public EplKernel WriteLocalObject(uint index, uint subindex, byte[] data)
        {
            lock (m_lock)
            {
                m_localObjects[Key(index, subindex)] = (byte[])data.Clone();
            }
            return EplKernel.Success;
        }

        public EplKernel ReadLocalObject(uint index, uint subindex, out byte[] data, uint size)
        {
            lock (m_lock)
            {
                byte[] value;
                if (!m_localObjects.TryGetValue(Key(index, subindex), out value))
                {
                    data = new byte[size];
                    return m_localObjects.Keys.Any(k => (k >> 8) == index) ? EplKernel.kEplObdSubindexNotExist : EplKernel.kEplObdIndexNotExist;
                }
                if (value.Length > size)
                {
                    data = new byte[size];
                    return EplKernel.kEplObdValueLengthError;
                }
                data = (byte[])value.Clone();
                return EplKernel.Success;
            }
        }

        /// <summary>
        /// Links an application buffer as the local object index/subindex: the cycle reads transmit data from
        /// it and writes received data into it.
        /// </summary>
        public EplKernel LinkObject(uint index, byte[] buffer, ref uint count, ref uint size, uint subindex)
        {
            if (buffer == null || buffer.Length < size)
            {
                return EplKernel.kEplApiInvalidParam;
            }
            lock (m_lock)
            {
                for (uint i = 0; i < count; i++)
                {
                    m_linkedObjects[Key(index, subindex + i)] = buffer;
                }
            }
            return EplKernel.Success;
        }

        /// <summary>
        /// One POWERLINK cycle: for each transmit PDO of the managing node (0x1A00+n, addressed by 0x1800+n/1)
        /// the linked buffers go to the addressed node; for each receive PDO (0x1600+n, from 0x1400+n/1) the
        /// node's values come back into the linked buffers. A mapping entry names the node's object by its
        /// index; its sub-index tells the managing node's per-node copies apart (the copies of the context
        /// sensitive slots 0x5050/0x5051 stand at 0x5200+n/0x5300+n). Then Sync is raised.
        /// </summary>
        private void Cycle(object state)
        {
            try
            {
                for (uint n = 0; n < 0x100; n++)
                {
                    ExchangePdo(0x1A00 + n, 0x1800 + n, true);
                    ExchangePdo(0x1600 + n, 0x1400 + n, false);
                }
            }
            catch
            {
            }
            Sync_EventHandler handler = Sync;
            if (handler != null)
            {
                handler();
            }
        }

        private void ExchangePdo(uint mappingIndex, uint commIndex, bool transmit)
        {
            byte[] count;
            byte[] target;
            List<byte[]> entries = new List<byte[]>();
            lock (m_lock)
            {
                if (!m_localObjects.TryGetValue(Key(mappingIndex, 0), out count) || count.Length == 0 || count[0] == 0
                    || !m_localObjects.TryGetValue(Key(commIndex, 1), out target) || target.Length == 0)
                {
                    return;
                }
                for (uint i = 1; i <= count[0]; i++)
                {
                    byte[] entry;
                    if (m_localObjects.TryGetValue(Key(mappingIndex, i), out entry) && entry.Length >= 8)
                    {
                        entries.Add(entry);
                    }
                }
            }
            SimNode node = SimNetwork.ForBus("powerlink").GetNode(target[0]);
            if (node == null || node.State != SimNmtState.Operational)
            {
                return;
            }
            foreach (byte[] entry in entries)
            {
                ulong e = BitConverter.ToUInt64(entry, 0);
                ushort index = (ushort)(e & 0xFFFF);
                byte subindex = (byte)((e >> 16) & 0xFF);
                int length = (int)((e >> 48) & 0xFFFF) / 8;
                byte[] buffer;
                lock (m_lock)
                {
                    m_linkedObjects.TryGetValue(Key(index, subindex), out buffer);
                }
                if (buffer == null)
                {
                    continue;
                }
                // The managing node keeps its copies of a node's context sensitive PDO slots
                // (0x5050 receive, 0x5051 transmit, sub-index = slot) at 0x5200+n and 0x5300+n.
                ushort nodeIndex = (index & 0xFF00) == 0x5200 ? (ushort)0x5050 : (index & 0xFF00) == 0x5300 ? (ushort)0x5051 : index;
                Tuple<ushort, byte, int>[] nodeEntry = { Tuple.Create(nodeIndex, nodeIndex == index ? (byte)0 : subindex, length * 8) };
                if (transmit)
                {
                    byte[] value = new byte[length];
                    Array.Copy(buffer, value, Math.Min(length, buffer.Length));
                    node.ApplyPdo(nodeEntry, value, 0);
                }
                else
                {
                    byte[] value = node.BuildPdo(nodeEntry);
                    Array.Copy(value, buffer, Math.Min(buffer.Length, value.Length));
                }
            }
        }

        #endregion
    }
}
