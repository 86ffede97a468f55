// Stand-in for the CANopen stack the Toolbox uses on CAN (CCANBus/CCANopen, the SDO client CSDO, the
// dispatcher of received frames, SDO abort texts, the curve download broadcast). Only the members the
// Toolbox calls, written from those callers. Instead of a CAN adapter it runs on the simulated devices of
// stubs/SimDevice (setting DORREVIA_SIMNET): frames sent are delivered to the simulated nodes (NMT, RPDOs, ID assignment),
// and the nodes' heartbeats, TPDOs and emergencies come back as received frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CanApi2;
using Dorrevia.Stubs.Simulation;

namespace CANopen
{
    /// <summary>Which frames a connection handles.</summary>
    public enum EnumMessageRange
    {
        All,
        SendOnly
    }

    public class AsyncMsgReceivedEventArgs : EventArgs
    {
        public TCANMsg ReceivedMsg { get; private set; }

        public AsyncMsgReceivedEventArgs(TCANMsg msg)
        {
            ReceivedMsg = msg;
        }
    }

    public interface IAsyncMsgReceivedEventListener
    {
        void OnAsyncMsgReceived(object sender, AsyncMsgReceivedEventArgs e);
    }

    /// <summary>
    /// Hands received frames to the listeners registered for their identifier.
    /// </summary>
    public class CAsyncMsgDispatcher
    {
        private readonly Dictionary<uint, List<IAsyncMsgReceivedEventListener>> m_listeners = new Dictionary<uint, List<IAsyncMsgReceivedEventListener>>();

        public void AddEventListener(uint cobId, IAsyncMsgReceivedEventListener listener)
        {
            lock (m_listeners)
            {
                List<IAsyncMsgReceivedEventListener> list;
                if (!m_listeners.TryGetValue(cobId, out list))
                {
                    list = new List<IAsyncMsgReceivedEventListener>();
                    m_listeners[cobId] = list;
                }
                if (!list.Contains(listener))
                {
                    list.Add(listener);
                }
            }
        }

        public void RemoveEventListener(uint cobId, IAsyncMsgReceivedEventListener listener)
        {
            lock (m_listeners)
            {
                List<IAsyncMsgReceivedEventListener> list;
                if (m_listeners.TryGetValue(cobId, out list))
                {
                    list.Remove(listener);
                }
            }
        }

        internal void Dispatch(object sender, TCANMsg msg)
        {
            IAsyncMsgReceivedEventListener[] listeners;
            lock (m_listeners)
            {
                List<IAsyncMsgReceivedEventListener> list;
                if (!m_listeners.TryGetValue(msg.ID, out list))
                {
                    return;
                }
                listeners = list.ToArray();
            }
            foreach (IAsyncMsgReceivedEventListener listener in listeners)
            {
                try
                {
                    listener.OnAsyncMsgReceived(sender, new AsyncMsgReceivedEventArgs(msg));
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// A connection to a CAN net.
    /// </summary>
    public class CCANBus
    {
        /// <summary>
        /// A CAN net the driver offers (name, hardware handles, baud rate in kbit/s).
        /// </summary>
        public class NetDescriptor
        {
            public string m_NetName;
            public byte m_hHardWare;
            public byte m_hHw;
            public string m_HardWareName;
            public uint m_Baud;
            public string m_PhysicalHardWareName;
        }

        /// <summary>Result of a send: 0 OK, 0x10 bus off / not connected.</summary>
        public const uint CAN_ERR_OK = 0x00;
        public const uint CAN_ERR_ILLNET = 0x10;

        /// <summary>The nets of the driver: the simulated CAN net at 500 kbit/s.</summary>
        public static List<NetDescriptor> GetNets()
        {
            return new List<NetDescriptor>()
            {
                new NetDescriptor()
                {
                    m_NetName = "SimNet500",
                    m_hHardWare = 1,
                    m_hHw = 1,
                    m_HardWareName = "Simulated CAN (" + SimNetwork.SettingName + ")",
                    m_Baud = 500,
                    m_PhysicalHardWareName = "SimCAN"
                }
            };
        }

        protected bool m_connected;
        protected EnumMessageRange m_range;
        private CAsyncMsgDispatcher m_dispatcher;
        private Timer m_timer;
        private readonly Dictionary<byte, int> m_heartbeatElapsed = new Dictionary<byte, int>();
        private readonly Dictionary<uint, byte[]> m_lastTpdo = new Dictionary<uint, byte[]>();
        private const int TickMs = 10;

        /// <summary>
        /// Opens the net. Returns true when the net is one of the driver's.
        /// </summary>
        public bool Init(string netName, string clientName, uint baud, byte hardware, bool receive, EnumMessageRange range)
        {
            if (!GetNets().Any(n => n.m_NetName == netName))
            {
                return false;
            }
            m_connected = true;
            m_range = range;
            if (range != EnumMessageRange.SendOnly)
            {
                foreach (SimNode node in SimNetwork.ForBus("can").Nodes)
                {
                    node.StateChanged -= Node_StateChanged;
                    node.StateChanged += Node_StateChanged;
                    node.Emergency -= Node_Emergency;
                    node.Emergency += Node_Emergency;
                }
                m_timer = new Timer(Tick, null, TickMs, TickMs);
            }
            return true;
        }

        public void Close()
        {
            m_connected = false;
            if (m_timer != null)
            {
                m_timer.Dispose();
                m_timer = null;
            }
            foreach (SimNode node in SimNetwork.ForBus("can").Nodes)
            {
                node.StateChanged -= Node_StateChanged;
                node.Emergency -= Node_Emergency;
            }
        }

        public bool Connected
        {
            get { return m_connected; }
        }

        /// <summary>Receiver of the frames the nodes send.</summary>
        public CAsyncMsgDispatcher Dispatcher
        {
            get
            {
                if (m_dispatcher == null)
                {
                    m_dispatcher = new CAsyncMsgDispatcher();
                }
                return m_dispatcher;
            }
        }

        /// <summary>
        /// Sends a frame onto the net: NMT (0x000) to the addressed nodes, ID assignment (0x7F2) to the devices,
        /// RPDOs to the node whose receive PDO has that COB-ID. Returns 0 when sent.
        /// </summary>
        public uint sendMessage(TCANMsg msg)
        {
            if (!m_connected)
            {
                return CAN_ERR_ILLNET;
            }
            byte[] data = msg.Data ?? new byte[0];
            byte[] payload = data.Take(Math.Min((int)msg.Len, data.Length)).ToArray();
            if (msg.ID == 0x000 && payload.Length >= 2)
            {
                SimNmtCommand? command = null;
                switch (payload[0])
                {
                    case 0x01: command = SimNmtCommand.Start; break;
                    case 0x02: command = SimNmtCommand.Stop; break;
                    case 0x80: command = SimNmtCommand.EnterPreOperational; break;
                    case 0x81: command = SimNmtCommand.ResetNode; break;
                    case 0x82: command = SimNmtCommand.ResetCommunication; break;
                }
                if (command.HasValue)
                {
                    SimNetwork.ForBus("can").Nmt(payload[1], command.Value);
                }
                return CAN_ERR_OK;
            }
            if (msg.ID == 0x7F2 && payload.Length >= 5)
            {
                SimIdAssignment.AssignCanId(SimNetwork.ForBus("can"), payload[4]);
                return CAN_ERR_OK;
            }
            // Any frame that is not an NMT command, an ID assignment or the RPDO of a simulated
            // node reaches no one here, yet the result is still CAN_ERR_OK. The same holds for NMT
            // frames with an unknown command byte. A real adapter puts every frame on the bus.
            foreach (SimNode node in SimNetwork.ForBus("can").Nodes)
            {
                for (ushort pdo = 0; pdo < 4; pdo++)
                {
                    SimObject cobId = node.GetObject((ushort)(0x1400 + pdo), 1);
                    if (cobId != null && (BitConverter.ToUInt32(cobId.Value, 0) & 0x7FF) == msg.ID)
                    {
                        node.ApplyPdo(node.GetMapping((ushort)(0x1600 + pdo)), payload, 0);
                    }
                }
            }
            return CAN_ERR_OK;
        }

        /// <summary>
        /// Sends a frame at once, for time-critical frames (guide value).
        /// </summary>
        public uint WriteWithTimePrecision(TCANMsg msg)
        {
            return sendMessage(msg);
        }

        private void Receive(uint id, byte[] data)
        {
            if (m_range == EnumMessageRange.SendOnly)
            {
                return;
            }
            Dispatcher.Dispatch(this, new TCANMsg() { ID = id, Len = (byte)data.Length, Data = data });
        }

        private void Node_StateChanged(SimNode node, SimNmtState oldState, SimNmtState newState)
        {
            // Boot-up message after a reset.
            if (oldState == SimNmtState.Initialisation && newState == SimNmtState.PreOperational)
            {
                Receive(0x700u + node.NodeId, new byte[] { 0x00 });
            }
        }

        private void Node_Emergency(object sender, SimEmergencyEventArgs e)
        {
            SimNode node = (SimNode)sender;
            byte[] data = new byte[8];
            BitConverter.GetBytes(e.ErrorCode).CopyTo(data, 0);
            data[2] = e.ErrorRegister;
            Array.Copy(e.ManufacturerData, 0, data, 3, Math.Min(5, e.ManufacturerData.Length));
            SimObject cobId = node.GetObject(0x1014, 0);
            Receive(cobId == null ? 0x80u + node.NodeId : BitConverter.ToUInt32(cobId.Value, 0) & 0x7FF, data);
        }

        /// <summary>
        /// The nodes' periodic frames: heartbeats (0x1017) and, in Operational, TPDOs whose data changed.
        /// </summary>
        private void Tick(object state)
        {
            if (!m_connected)
            {
                return;
            }
            foreach (SimNode node in SimNetwork.ForBus("can").Nodes)
            {
                ushort heartbeat = node.HeartbeatTime;
                if (heartbeat > 0)
                {
                    int elapsed;
                    m_heartbeatElapsed.TryGetValue(node.NodeId, out elapsed);
                    elapsed += TickMs;
                    if (elapsed >= heartbeat)
                    {
                        elapsed = 0;
                        Receive(0x700u + node.NodeId, node.HeartbeatMessage);
                    }
                    m_heartbeatElapsed[node.NodeId] = elapsed;
                }
                if (node.State != SimNmtState.Operational)
                {
                    continue;
                }
                for (ushort pdo = 0; pdo < 4; pdo++)
                {
                    SimObject cobObj = node.GetObject((ushort)(0x1800 + pdo), 1);
                    if (cobObj == null || (BitConverter.ToUInt32(cobObj.Value, 0) & 0x80000000) != 0)
                    {
                        continue;
                    }
                    uint cobId = BitConverter.ToUInt32(cobObj.Value, 0) & 0x7FF;
                    byte[] data = node.BuildPdo(node.GetMapping((ushort)(0x1A00 + pdo)));
                    byte[] last;
                    if (data.Length > 0 && (!m_lastTpdo.TryGetValue(cobId, out last) || !last.SequenceEqual(data)))
                    {
                        m_lastTpdo[cobId] = data;
                        Receive(cobId, data);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The CANopen master connection of the Toolbox.
    /// </summary>
    public class CCANopen : CCANBus
    {
    }

    /// <summary>
    /// SDO client for one node.
    /// </summary>
    public class CSDO
    {
        /// <summary>SDO protocol timed out: the node does not answer.</summary>
        public const uint SdoTimeout = 0x05040000;

        private ushort m_id;
        private readonly CCANopen m_interface;

        public CSDO(ushort id, CCANopen canOpenInterface)
        {
            m_id = id;
            m_interface = canOpenInterface;
        }

        public ushort GetId()
        {
            return m_id;
        }

        public bool ChangeId(ushort newId)
        {
            m_id = newId;
            return true;
        }

        private uint Upload(ushort index, byte subindex, out byte[] data)
        {
            data = null;
            SimNode node = SimNetwork.ForBus("can").GetNode(m_id);
            if (m_interface == null || !m_interface.Connected || node == null || node.State == SimNmtState.Stopped)
            {
                return SdoTimeout;
            }
            return node.ReadObject(index, subindex, out data);
        }

        private uint Download(ushort index, byte subindex, byte[] data)
        {
            SimNode node = SimNetwork.ForBus("can").GetNode(m_id);
            if (m_interface == null || !m_interface.Connected || node == null || node.State == SimNmtState.Stopped)
            {
                return SdoTimeout;
            }
            return node.WriteObject(index, subindex, data);
        }

        private uint UploadPadded(ushort index, byte subindex, int size, out byte[] data)
        {
            byte[] raw;
            uint result = Upload(index, subindex, out raw);
            data = new byte[Math.Max(size, 8)];
            if (result == 0)
            {
                Array.Copy(raw, data, Math.Min(raw.Length, data.Length));
            }
            return result;
        }

        public uint Read(out float value, ushort index, byte subindex)
        {
            byte[] data;
            uint result = UploadPadded(index, subindex, 4, out data);
            value = BitConverter.ToSingle(data, 0);
            return result;
        }

        public uint Read(out uint value, ushort index, byte subindex)
        {
            byte[] data;
            uint result = UploadPadded(index, subindex, 4, out data);
            value = BitConverter.ToUInt32(data, 0);
            return result;
        }

        public uint Read(out short value, ushort index, byte subindex)
        {
            byte[] data;
            uint result = UploadPadded(index, subindex, 2, out data);
            value = BitConverter.ToInt16(data, 0);
            return result;
        }

        public uint Read(out ushort value, ushort index, byte subindex)
        {
            byte[] data;
            uint result = UploadPadded(index, subindex, 2, out data);
            value = BitConverter.ToUInt16(data, 0);
            return result;
        }

        public uint Read(out byte value, ushort index, byte subindex)
        {
            byte[] data;
            uint result = UploadPadded(index, subindex, 1, out data);
            value = data[0];
            return result;
        }

        public uint Read(out sbyte value, ushort index, byte subindex)
        {
            byte[] data;
            uint result = UploadPadded(index, subindex, 1, out data);
            value = (sbyte)data[0];
            return result;
        }

        /// <summary>
        /// Reads a value of any length (segmented transfer); size is its length.
        /// </summary>
        public uint Read(out byte[] value, out uint size, ushort index, byte subindex)
        {
            byte[] data;
            uint result = Upload(index, subindex, out data);
            value = data ?? new byte[0];
            size = (uint)value.Length;
            return result;
        }

        public uint Write(float value, ushort index, byte subindex)
        {
            return Download(index, subindex, BitConverter.GetBytes(value));
        }

        public uint Write(int value, ushort index, byte subindex)
        {
            return Download(index, subindex, BitConverter.GetBytes(value));
        }

        public uint Write(short value, ushort index, byte subindex)
        {
            return Download(index, subindex, BitConverter.GetBytes(value));
        }

        public uint Write(uint value, ushort index, byte subindex)
        {
            return Download(index, subindex, BitConverter.GetBytes(value));
        }

        public uint Write(ushort value, ushort index, byte subindex)
        {
            return Download(index, subindex, BitConverter.GetBytes(value));
        }

        public uint Write(byte value, ushort index, byte subindex)
        {
            return Download(index, subindex, new byte[] { value });
        }

        public uint Write(sbyte value, ushort index, byte subindex)
        {
            return Download(index, subindex, new byte[] { (byte)value });
        }

        public uint Write(byte[] value, uint size, ushort index, byte subindex)
        {
            return Download(index, subindex, value.Take((int)size).ToArray());
        }
    }

    /// <summary>
    /// Texts of the CiA 301 SDO abort codes.
    /// </summary>
    public static class SDOAbortCodes
    {
        private static readonly Dictionary<uint, string> s_texts = new Dictionary<uint, string>()
        {
            { 0x05030000, "Toggle bit not alternated" },
            { 0x05040000, "SDO protocol timed out" },
            { 0x05040001, "Client/server command specifier not valid or unknown" },
            { 0x06010000, "Unsupported access to an object" },
            { 0x06010001, "Attempt to read a write only object" },
            { 0x06010002, "Attempt to write a read only object" },
            { 0x06020000, "Object does not exist in the object dictionary" },
            { 0x06040041, "Object cannot be mapped to the PDO" },
            { 0x06040042, "The number and length of the objects to be mapped would exceed PDO length" },
            { 0x06040043, "General parameter incompatibility reason" },
            { 0x06060000, "Access failed due to a hardware error" },
            { 0x06070010, "Data type does not match, length of service parameter does not match" },
            { 0x06070012, "Data type does not match, length of service parameter too high" },
            { 0x06070013, "Data type does not match, length of service parameter too low" },
            { 0x06090011, "Sub-index does not exist" },
            { 0x06090030, "Invalid value for parameter" },
            { 0x06090031, "Value of parameter written too high" },
            { 0x06090032, "Value of parameter written too low" },
            { 0x08000000, "General error" },
            { 0x08000020, "Data cannot be transferred or stored to the application" },
            { 0x08000021, "Data cannot be transferred or stored to the application because of local control" },
            { 0x08000022, "Data cannot be transferred or stored to the application because of the present device state" }
        };

        public static string GetAbortCodeText(uint abortCode)
        {
            string text;
            return s_texts.TryGetValue(abortCode, out text) ? text : "Unknown abort code";
        }
    }

    /// <summary>
    /// Broadcasts curve data to several drives at once, in 6-byte units; each listed drive keeps the whole
    /// curve (file DSP/fs/Curve.bin of the simulated drive).
    /// </summary>
    public class CCurveDownloadBroadcast
    {
        private readonly CCANopen m_interface;
        private readonly CAsyncMsgDispatcher m_dispatcher;
        private readonly IEnumerable<byte> m_nodes;

        public CCurveDownloadBroadcast(CCANopen canOpenInterface, CAsyncMsgDispatcher dispatcher, IEnumerable<byte> nodes)
        {
            m_interface = canOpenInterface;
            m_dispatcher = dispatcher;
            m_nodes = nodes;
        }

        public bool Transfer(byte[] data, int length)
        {
            if (m_interface == null || !m_interface.Connected || length % 6 != 0)
            {
                return false;
            }
            byte[] curve = data.Take(length).ToArray();
            bool all = true;
            foreach (byte id in m_nodes.ToList())
            {
                SimNode node = SimNetwork.ForBus("can").GetNode(id);
                all &= node != null && node.PutFile("DSP/fs/Curve.bin", curve);
            }
            return all;
        }
    }
}
