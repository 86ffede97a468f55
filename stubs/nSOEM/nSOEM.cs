// Stand-in for nSOEM, the managed EtherCAT master (SOEM) that DDEI's DDEInSOEM worker calls. Only the
// members DDEInSOEM calls, written from that caller. Instead of a network adapter it drives the simulated
// devices of stubs/SimDevice (setting DORREVIA_SIMNET): CoE SDO read/write, FoE file read/write, AL states,
// cyclic process data (the Sync event) and the slaves' object dictionary lists.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using Dorrevia.Stubs.Simulation;

/// <summary>
/// A network adapter the EtherCAT master can run on. The stand-in offers one: the simulated network,
/// reached through the host's loopback interface. Its name follows the pcap form "\Device\NPF_{id}".
/// </summary>
public class EtherCatAdapter
{
    public string Name { get; private set; }
    public string Description { get; private set; }

    internal EtherCatAdapter(string name, string description)
    {
        Name = name;
        Description = description;
    }
}

namespace nSOEM
{
    public delegate void SyncEventHandler();

    /// <summary>
    /// Entry of a slave's object dictionary list (CoE SDO information service).
    /// </summary>
    public class ObjectDictionaryEntry
    {
        public ushort Index { get; internal set; }
        public ushort DataType { get; internal set; }
        public ushort ObjectCode { get; internal set; }
        public ushort SubindexCount { get; internal set; }
        public string Name { get; internal set; }
    }

    public class ObjectDictionaryList
    {
        private readonly List<ObjectDictionaryEntry> m_entries = new List<ObjectDictionaryEntry>();

        public IEnumerable<ObjectDictionaryEntry> Entries
        {
            get { return m_entries; }
        }

        internal void Add(ObjectDictionaryEntry entry)
        {
            m_entries.Add(entry);
        }
    }

    /// <summary>
    /// One EtherCAT slave found by the master.
    /// </summary>
    public class EcSlave
    {
        internal SimNode Node { get; private set; }
        private ushort m_state;

        internal EcSlave(SimNode node)
        {
            Node = node;
            SlaveIndex = node.NodeId;
            Outputs = new byte[0];
            Inputs = new byte[0];
            RefreshState();
        }

        public string Name { get { return Node.DeviceType; } }
        public ushort ConfigAddress { get { return (ushort)(0x1000 + SlaveIndex); } }
        public int SlaveIndex { get; private set; }
        /// <summary>AL state as read by the last state refresh (1 Init, 2 Pre-Op, 3 Boot, 4 Safe-Op, 8 Op).</summary>
        public ushort State { get { return m_state; } }
        public bool NmtError { get; private set; }
        public bool SupportsCoE { get { return true; } }
        public bool SupportsFoE { get { return true; } }
        public bool SupportsEoE { get { return false; } }
        public bool SupportsDC { get { return true; } }
        public byte[] Inputs { get; internal set; }
        public byte[] Outputs { get; internal set; }

        /// <summary>
        /// The object list, read from the slave on each access.
        /// </summary>
        public ObjectDictionaryList ObjectDictionary
        {
            get
            {
                ObjectDictionaryList list = new ObjectDictionaryList();
                foreach (IGrouping<ushort, SimObject> obj in Node.Objects.GroupBy(o => o.Index))
                {
                    SimObject first = obj.OrderBy(o => o.SubIndex).First();
                    int count = obj.Count();
                    list.Add(new ObjectDictionaryEntry()
                    {
                        Index = obj.Key,
                        DataType = first.DataType,
                        // VAR for single objects, RECORD for objects with sub-indices.
                        ObjectCode = (ushort)(count == 1 && first.SubIndex == 0 ? 0x07 : 0x09),
                        SubindexCount = (ushort)(obj.Max(o => o.SubIndex)),
                        Name = first.Name ?? String.Empty
                    });
                }
                return list;
            }
        }

        internal void RefreshState()
        {
            if (SimNetwork.ForBus("ethercat").GetNode(SlaveIndex) != Node)
            {
                m_state = 0;
                return;
            }
            switch (Node.State)
            {
                case SimNmtState.Initialisation: m_state = 0x01; break;
                case SimNmtState.PreOperational: m_state = 0x02; break;
                case SimNmtState.Boot: m_state = 0x03; break;
                case SimNmtState.SafeOperational:
                case SimNmtState.Stopped: m_state = 0x04; break;
                case SimNmtState.Operational: m_state = 0x08; break;
            }
            NmtError = false;
        }
    }

    /// <summary>
    /// The EtherCAT master (singleton).
    /// </summary>
    public class nSOEM
    {
        private static readonly nSOEM s_instance = new nSOEM();
        private readonly object m_lock = new object();
        private List<EcSlave> m_slaves = new List<EcSlave>();
        private EtherCatAdapter m_adapter;
        private volatile Thread m_cycleThread;
        private bool m_cyclic;

        public static nSOEM Instance
        {
            get { return s_instance; }
        }

        public event SyncEventHandler Sync;

        public bool UseDistributedClocks { get; set; }
        public bool SuspendCyclicPdo { get; set; }

        /// <summary>
        /// The adapters the master can open: the loopback interface that carries the simulated network.
        /// </summary>
        public IEnumerable<EtherCatAdapter> GetAvailableInterfaces()
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    yield return new EtherCatAdapter("\\Device\\NPF_{" + ni.Id.Trim('{', '}') + "}", "Simulated EtherCAT network (" + SimNetwork.SettingName + ")");
                }
            }
        }

        /// <summary>
        /// Opens the adapter and scans the slaves. Returns 1 on success, 0 when the adapter is not one of the
        /// master's. Each cycle (cycleTime in ns, as the DC sync times) exchanges the process data and raises Sync.
        /// </summary>
        public int Initialize(EtherCatAdapter adapter, uint cycleTime)
        {
            if (adapter == null || !GetAvailableInterfaces().Any(a => a.Name == adapter.Name))
            {
                return 0;
            }
            lock (m_lock)
            {
                m_adapter = adapter;
                m_slaves = SimNetwork.ForBus("ethercat").Nodes.Select(n => new EcSlave(n)).ToList();
                m_cycleThread = new Thread(RunCycles) { IsBackground = true, Name = "EtherCAT cycle" };
                m_cycleThread.Start(TimeSpan.FromTicks(Math.Max(1, cycleTime / 100)));
            }
            return 1;
        }

        /// <summary>
        /// Starts exchanging process data with the slaves on each cycle.
        /// </summary>
        public void StartEtherCatCycle()
        {
            m_cyclic = true;
        }

        public int Shutdown()
        {
            lock (m_lock)
            {
                m_cycleThread = null;
                m_cyclic = false;
                m_adapter = null;
                m_slaves = new List<EcSlave>();
            }
            return 0;
        }

        /// <summary>
        /// Runs a cycle at every multiple of the cycle time, until another Initialize or Shutdown; a cycle that
        /// comes late is not made up.
        /// </summary>
        private void RunCycles(object cycleTime)
        {
            TimeSpan cycle = (TimeSpan)cycleTime;
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan next = cycle;
            while (m_cycleThread == Thread.CurrentThread)
            {
                TimeSpan wait = next - clock.Elapsed;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep((int)Math.Ceiling(wait.TotalMilliseconds));
                    continue;
                }
                Cycle(null);
                next = next + cycle > clock.Elapsed ? next + cycle : clock.Elapsed + cycle;
            }
        }

        private void Cycle(object state)
        {
            if (m_cyclic && !SuspendCyclicPdo)
            {
                foreach (EcSlave slave in Slaves)
                {
                    ExchangeProcessData(slave);
                }
            }
            SyncEventHandler handler = Sync;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Writes the master's outputs into the slave's RxPDOs (in Operational) and reads its TxPDOs (from Safe-Op on).
        /// </summary>
        private static void ExchangeProcessData(EcSlave slave)
        {
            SimNode node = slave.Node;
            if (node.State == SimNmtState.Operational)
            {
                node.ApplyPdo(AssignedMapping(node, 0x1C12, 0x1600), slave.Outputs, 0);
            }
            if (node.State == SimNmtState.Operational || node.State == SimNmtState.SafeOperational)
            {
                slave.Inputs = node.BuildPdo(AssignedMapping(node, 0x1C13, 0x1A00));
            }
        }

        /// <summary>
        /// The entries of all PDOs assigned in the sync manager assignment object (0x1C12/0x1C13), or of the
        /// first PDO when the slave has no assignment object.
        /// </summary>
        private static List<Tuple<ushort, byte, int>> AssignedMapping(SimNode node, ushort assignIndex, ushort firstPdo)
        {
            List<Tuple<ushort, byte, int>> mapping = new List<Tuple<ushort, byte, int>>();
            SimObject count = node.GetObject(assignIndex, 0);
            if (count == null)
            {
                mapping.AddRange(node.GetMapping(firstPdo));
                return mapping;
            }
            for (byte i = 1; i <= count.Value[0]; i++)
            {
                SimObject pdo = node.GetObject(assignIndex, i);
                if (pdo != null && pdo.Value.Length >= 2)
                {
                    mapping.AddRange(node.GetMapping(BitConverter.ToUInt16(pdo.Value, 0)));
                }
            }
            return mapping;
        }

        private List<EcSlave> Slaves
        {
            get
            {
                lock (m_lock)
                {
                    return new List<EcSlave>(m_slaves);
                }
            }
        }

        public IEnumerable<EcSlave> GetEtherCatSlaves()
        {
            return Slaves;
        }

        public EcSlave GetSlave(ushort slave)
        {
            return Slaves.FirstOrDefault(s => s.SlaveIndex == slave);
        }

        private SimNode Reachable(ushort slave)
        {
            EcSlave ecSlave = GetSlave(slave);
            if (ecSlave == null || m_adapter == null)
            {
                return null;
            }
            SimNode node = SimNetwork.ForBus("ethercat").GetNode(slave);
            return node == ecSlave.Node ? node : null;
        }

        /// <summary>
        /// CoE SDO upload. Returns the working counter: 1 on success, 0 on an abort (errorCode) or no answer.
        /// maxLength is the buffer size on entry and the length read on return.
        /// </summary>
        public int ReadObject(ushort slave, ushort index, byte subindex, ref uint maxLength, out byte[] value, out uint errorCode)
        {
            value = null;
            SimNode node = Reachable(slave);
            if (node == null)
            {
                errorCode = 0;
                return 0;
            }
            byte[] data;
            errorCode = node.ReadObject(index, subindex, out data);
            if (errorCode != 0)
            {
                return 0;
            }
            if (data.Length > maxLength)
            {
                // The answer does not fit the caller's buffer.
                errorCode = SimAbortCode.LengthTooHigh;
                return 0;
            }
            value = data;
            maxLength = (uint)data.Length;
            return 1;
        }

        /// <summary>
        /// CoE SDO download. Returns 1 on success, 0 on an abort (errorCode) or no answer.
        /// </summary>
        public int WriteObject(ushort slave, ushort index, byte subindex, byte[] value, out uint errorCode)
        {
            SimNode node = Reachable(slave);
            if (node == null)
            {
                errorCode = 0;
                return 0;
            }
            errorCode = node.WriteObject(index, subindex, value);
            return errorCode == 0 ? 1 : 0;
        }

        /// <summary>
        /// FoE read. Returns the number of bytes read (0 or less on failure); progress is counted in bytes.
        /// </summary>
        public int ReadFile(ushort slave, string filename, ref uint maxLength, ref uint progress, ref bool cancel, out byte[] filedata)
        {
            filedata = new byte[0];
            SimNode node = Reachable(slave);
            byte[] data;
            if (node == null || cancel || !node.GetFile(filename, out data) || data.Length > maxLength)
            {
                return 0;
            }
            filedata = data;
            maxLength = (uint)data.Length;
            progress = (uint)data.Length;
            return data.Length;
        }

        /// <summary>
        /// FoE write. Returns the number of bytes written (0 on failure).
        /// </summary>
        public int WriteFile(ushort slave, string filename, ref uint progress, ref bool cancel, byte[] filedata)
        {
            SimNode node = Reachable(slave);
            if (node == null || cancel || filedata == null || !node.PutFile(filename, filedata))
            {
                return 0;
            }
            progress = (uint)filedata.Length;
            return Math.Max(1, filedata.Length);
        }

        public void ReadAllNmtStates()
        {
            foreach (EcSlave slave in Slaves)
            {
                slave.RefreshState();
            }
        }

        /// <summary>
        /// The slaves a state request goes to: slave 0 addresses all slaves (as the master's group entry does).
        /// </summary>
        private IEnumerable<ushort> Addressed(ushort slave)
        {
            return slave == 0 ? Slaves.Select(s => (ushort)s.SlaveIndex) : new ushort[] { slave };
        }

        private void Request(ushort slave, SimNmtCommand command)
        {
            foreach (ushort index in Addressed(slave))
            {
                SimNode node = Reachable(index);
                if (node != null)
                {
                    node.Nmt(command);
                    GetSlave(index).RefreshState();
                }
            }
        }

        public void EnterPreOperational(ushort slave)
        {
            Request(slave, SimNmtCommand.EnterPreOperational);
        }

        public void EnterSafeOperational(ushort slave)
        {
            Request(slave, SimNmtCommand.EnterSafeOperational);
        }

        public void EnterOperational(ushort slave)
        {
            Request(slave, SimNmtCommand.Start);
        }

        public void EnterBootstrapMode(ushort slave)
        {
            Request(slave, SimNmtCommand.EnterBoot);
        }

        /// <summary>
        /// Back to Init: the slave restarts its communication and stays in Init until requested further.
        /// </summary>
        public void Reset(ushort slave)
        {
            foreach (ushort index in Addressed(slave))
            {
                SimNode node = Reachable(index);
                if (node != null)
                {
                    node.Nmt(SimNmtCommand.ResetCommunication);
                    node.Nmt(SimNmtCommand.EnterInitialisation);
                    GetSlave(index).RefreshState();
                }
            }
        }

        /// <summary>
        /// Looks for a lost slave again and takes it back into the slave list.
        /// </summary>
        public void RecoverSlave(ushort slave)
        {
            SimNode node = SimNetwork.ForBus("ethercat").GetNode(slave);
            lock (m_lock)
            {
                // The slave keeps its entry (as in the master's slave table) when the same device answers again.
                EcSlave known = m_slaves.FirstOrDefault(s => s.SlaveIndex == slave);
                if (known != null && known.Node == node)
                {
                    known.RefreshState();
                    return;
                }
                m_slaves.RemoveAll(s => s.SlaveIndex == slave);
                if (node != null && m_adapter != null)
                {
                    m_slaves.Add(new EcSlave(node));
                }
            }
        }

        public void ConfigureDc(ushort slaveId, bool act, uint cycleTime, uint cycleShift)
        {
            if (GetSlave(slaveId) == null)
            {
                throw new ArgumentException("No slave " + slaveId);
            }
        }

        /// <summary>
        /// Writes bytes into the slave's output process image at offset.
        /// </summary>
        public void SetPdoOutValue(ushort slave, byte[] value, int offset)
        {
            EcSlave ecSlave = GetSlave(slave);
            if (ecSlave == null)
            {
                throw new ArgumentException("No slave " + slave);
            }
            lock (ecSlave)
            {
                byte[] outputs = ecSlave.Outputs;
                if (outputs.Length < offset + value.Length)
                {
                    Array.Resize(ref outputs, offset + value.Length);
                }
                Array.Copy(value, 0, outputs, offset, value.Length);
                ecSlave.Outputs = outputs;
            }
        }
    }
}
