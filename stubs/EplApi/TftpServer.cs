// Stand-in for the TFTP service of the POWERLINK/PROFINET devices (files of DSP/fs/..., firmware images, the
// service-mode commands /EPL/ServiceMode, /EPL/GetInfo and /EPL/NodeIdSet of the ID assignment), which the
// Toolbox's TftpHelper/TftpClient reach at <subnet>.<node id>, port 69. The stand-in serves it on the loopback
// addresses 127.0.0.<node id> of the simulated POWERLINK nodes (and 127.0.0.255 for the broadcast requests);
// the Toolbox's setting EplIpSubnet points its subnet there. Written from the TFTP client of the Toolbox.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dorrevia.Stubs.Simulation;

namespace openPOWERLINK_V2
{
    internal sealed class TftpServer
    {
        public const string Subnet = "127.0.0.";
        private const int Port = 69;
        private const byte Broadcast = 255;
        private const int BlockSize = 512;

        private readonly object m_lock = new object();
        private readonly List<Socket> m_sockets = new List<Socket>();
        private readonly Func<SimNetwork> m_network;
        /// <summary>Node that holds the service mode (the one the broadcast commands address), 0 for none.</summary>
        private byte m_serviceNode;
        /// <summary>DAMs that left the service mode themselves (CentralOFF): it passes through them to their decentral line.</summary>
        private readonly HashSet<SimNode> m_centralOff = new HashSet<SimNode>();

        public TftpServer(Func<SimNetwork> network)
        {
            m_network = network;
        }

        public void Start()
        {
            lock (m_lock)
            {
                Stop();
                foreach (SimNode node in m_network().Nodes)
                {
                    Listen(node.NodeId);
                }
                Listen(Broadcast);
            }
        }

        public void Stop()
        {
            lock (m_lock)
            {
                foreach (Socket socket in m_sockets)
                {
                    socket.Close();
                }
                m_sockets.Clear();
            }
        }

        private void Listen(byte last)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                socket.Bind(new IPEndPoint(IPAddress.Parse(Subnet + last), Port));
            }
            catch (SocketException)
            {
                socket.Close();
                return;
            }
            m_sockets.Add(socket);
            Thread thread = new Thread(() => Serve(socket, last)) { IsBackground = true, Name = "TFTP " + Subnet + last };
            thread.Start();
        }

        /// <summary>
        /// A transfer in progress with one client: the data written so far (WRQ) or still to send (RRQ).
        /// </summary>
        private sealed class Transfer
        {
            public bool Write;
            public string Name;
            public SimNode Target;
            public List<byte> Data = new List<byte>();
            public byte[] ReadData;
            public int Block;
        }

        /// <summary>
        /// Serves one address. Like the devices' TFTP service, it answers from port 69 itself, so every packet
        /// of a transfer arrives here; the transfers are told apart by the client's end point.
        /// </summary>
        private void Serve(Socket socket, byte last)
        {
            Dictionary<string, Transfer> transfers = new Dictionary<string, Transfer>();
            byte[] buffer = new byte[1024];
            while (true)
            {
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = socket.ReceiveFrom(buffer, ref remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    lock (m_lock)
                    {
                        if (!m_sockets.Contains(socket))
                        {
                            return;
                        }
                    }
                    continue;
                }
                try
                {
                    Handle(socket, last, buffer.Take(length).ToArray(), (IPEndPoint)remote, transfers);
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        private void Handle(Socket socket, byte last, byte[] packet, IPEndPoint client, Dictionary<string, Transfer> transfers)
        {
            if (packet.Length < 4)
            {
                return;
            }
            int opcode = (packet[0] << 8) | packet[1];
            int block = (packet[2] << 8) | packet[3];
            string key = client.ToString();
            Transfer transfer;
            transfers.TryGetValue(key, out transfer);
            switch (opcode)
            {
                case 1:
                    transfers.Remove(key);
                    transfer = StartRead(socket, last, RequestName(packet), client);
                    if (transfer != null)
                    {
                        transfers[key] = transfer;
                        SendBlock(socket, client, transfer);
                    }
                    break;
                case 2:
                    transfers.Remove(key);
                    transfer = StartWrite(socket, last, RequestName(packet), client);
                    if (transfer != null)
                    {
                        transfers[key] = transfer;
                        socket.SendTo(new byte[] { 0, 4, 0, 0 }, client);
                    }
                    break;
                case 3:
                    if (transfer == null || !transfer.Write)
                    {
                        return;
                    }
                    bool lastBlock = packet.Length < 4 + BlockSize;
                    if (block == ((transfer.Block + 1) & 0xFFFF))
                    {
                        transfer.Data.AddRange(packet.Skip(4));
                        transfer.Block++;
                        if (lastBlock)
                        {
                            transfers.Remove(key);
                            if (transfer.Target != null && !transfer.Target.PutFile(transfer.Name, transfer.Data.ToArray()))
                            {
                                SendError(socket, client, 2, "Access violation");
                                return;
                            }
                        }
                    }
                    socket.SendTo(new byte[] { 0, 4, packet[2], packet[3] }, client);
                    break;
                case 4:
                    if (transfer == null || transfer.Write || block != (transfer.Block & 0xFFFF))
                    {
                        return;
                    }
                    if (transfer.Block * BlockSize > transfer.ReadData.Length)
                    {
                        transfers.Remove(key);
                        return;
                    }
                    transfer.Block++;
                    SendBlock(socket, client, transfer);
                    break;
            }
        }

        private static string RequestName(byte[] packet)
        {
            return Encoding.ASCII.GetString(packet, 2, packet.Length - 2).Split('\0')[0];
        }

        private SimNode Target(byte last)
        {
            return last == Broadcast ? m_network().GetNode(m_serviceNode) : m_network().GetNode(last);
        }

        private Transfer StartRead(Socket socket, byte last, string name, IPEndPoint client)
        {
            SimNode node = Target(last);
            if (node == null)
            {
                // No device at this address: nothing answers.
                return null;
            }
            byte[] data;
            if (name == "/EPL/GetInfo")
            {
                data = DeviceInfo(node);
            }
            else if (!node.GetFile(name, out data))
            {
                SendError(socket, client, 1, "File not found");
                return null;
            }
            return new Transfer() { Write = false, Name = name, Target = node, ReadData = data, Block = 1 };
        }

        private static void SendBlock(Socket socket, IPEndPoint client, Transfer transfer)
        {
            byte[] chunk = transfer.ReadData.Skip((transfer.Block - 1) * BlockSize).Take(BlockSize).ToArray();
            byte[] packet = new byte[4 + chunk.Length];
            packet[1] = 3;
            packet[2] = (byte)(transfer.Block >> 8);
            packet[3] = (byte)transfer.Block;
            chunk.CopyTo(packet, 4);
            socket.SendTo(packet, client);
        }

        private Transfer StartWrite(Socket socket, byte last, string name, IPEndPoint client)
        {
            if (name.StartsWith("/EPL/NodeIdSet "))
            {
                // Only the node in service mode takes the ID; it confirms with error code 0.
                SimNode node = m_network().GetNode(m_serviceNode);
                byte newId;
                if (node != null && Byte.TryParse(name.Substring("/EPL/NodeIdSet ".Length).Trim(), out newId)
                    && (newId == node.NodeId || m_network().ChangeNodeId(node.NodeId, newId)))
                {
                    m_serviceNode = newId;
                    // The node answers at its new address from now on; the other addresses (the broadcast one the
                    // assignment goes on at) are served on without a break.
                    lock (m_lock)
                    {
                        if (!m_sockets.Any(s => ((IPEndPoint)s.LocalEndPoint).Address.Equals(IPAddress.Parse(Subnet + newId))))
                        {
                            Listen(newId);
                        }
                    }
                    SendError(socket, client, 0, "Node ID set");
                }
                return null;
            }
            if (name.StartsWith("/EPL/ServiceMode"))
            {
                // The payload of a command carries nothing.
                return ServiceMode(last, name) ? new Transfer() { Write = true, Name = name } : null;
            }
            SimNode target = Target(last);
            return target == null ? null : new Transfer() { Write = true, Name = name, Target = target };
        }

        /// <summary>
        /// Service mode: ON passes the mode to the first node of the central line (or to the node with the given
        /// MAC address, for a DAM in CentralOFF to the first node of its decentral line), OFF passes it on to the
        /// next node of that line (or takes it from the node with that MAC). Returns false when no node takes
        /// part, so nothing answers.
        /// </summary>
        private bool ServiceMode(byte last, string name)
        {
            string[] parts = name.Split(' ');
            bool on = parts.Length > 1 && parts[1].EndsWith("ON");
            byte[] mac = parts.Length > 2 ? parts[2].Split(':').Select(b => Convert.ToByte(b, 16)).ToArray() : null;
            SimNetwork network = m_network();
            List<SimNode> nodes = network.Wire.ToList();
            if (nodes.Count == 0)
            {
                return false;
            }
            SimNode macNode = mac == null ? null : nodes.FirstOrDefault(n => n.MacAddress.SequenceEqual(mac));
            if (parts.Length > 1 && (parts[1].StartsWith("Central") || parts[1].StartsWith("Decentral")))
            {
                // The mode never passes from one line to another, so the decentral lines stay out of a central
                // scan by themselves.
                lock (m_lock)
                {
                    if (macNode != null && parts[1].StartsWith("Central") && !on)
                    {
                        m_centralOff.Add(macNode);
                    }
                    else if (macNode != null && parts[1].StartsWith("Central"))
                    {
                        m_centralOff.Remove(macNode);
                    }
                }
                return true;
            }
            lock (m_lock)
            {
                if (mac != null)
                {
                    SimNode node = macNode;
                    if (node == null)
                    {
                        return false;
                    }
                    if (on && m_centralOff.Contains(node))
                    {
                        SimNode first = SimIdAssignment.DecentralLine(network, node).FirstOrDefault();
                        m_serviceNode = first == null ? (byte)0 : first.NodeId;
                    }
                    else if (on)
                    {
                        m_serviceNode = node.NodeId;
                    }
                    else if (m_serviceNode == node.NodeId)
                    {
                        m_serviceNode = 0;
                    }
                }
                else if (on)
                {
                    m_serviceNode = SimIdAssignment.CentralLine(network)[0].NodeId;
                }
                else
                {
                    SimNode current = network.GetNode(m_serviceNode);
                    SimNode next = current == null ? null : SimIdAssignment.LineOf(network, current).SkipWhile(n => n != current).Skip(1).FirstOrDefault();
                    m_serviceNode = m_serviceNode == 0 || next == null ? (byte)0 : next.NodeId;
                }
            }
            return true;
        }

        /// <summary>
        /// The 156-byte device info record: device type, name, hardware and software version (the software
        /// version "major.minor.patch 0x<application type>"), vendor, product code, revision, serial number,
        /// node ID, host name and MAC address.
        /// </summary>
        private static byte[] DeviceInfo(SimNode node)
        {
            byte[] info = new byte[156];
            BitConverter.GetBytes((uint)node.ApplicationTypeCode).CopyTo(info, 0);
            Ascii(node.DeviceType, 40).CopyTo(info, 4);
            Ascii("1", 32).CopyTo(info, 44);
            Ascii(String.Format("{0}.{1}.{2} 0x{3:X3}", node.VersionMajor, node.VersionMinor, node.VersionPatch, node.ApplicationTypeCode), 32).CopyTo(info, 76);
            BitConverter.GetBytes(0xD5u).CopyTo(info, 108);
            // Product code: a central DAM 5, SAB 6 (as the Toolbox's scan tells them), else the application type code.
            uint productCode = node.DeviceType == "Dam" ? 5u : (node.DeviceType == "Sab" ? 6u : node.ApplicationTypeCode);
            BitConverter.GetBytes(productCode).CopyTo(info, 112);
            BitConverter.GetBytes(1u).CopyTo(info, 116);
            BitConverter.GetBytes(1000u + node.NodeId).CopyTo(info, 120);
            BitConverter.GetBytes((uint)node.NodeId).CopyTo(info, 124);
            Ascii(node.DeviceType + node.NodeId, 20).CopyTo(info, 128);
            node.MacAddress.CopyTo(info, 148);
            return info;
        }

        private static byte[] Ascii(string text, int length)
        {
            byte[] bytes = new byte[length];
            byte[] source = Encoding.ASCII.GetBytes(text);
            Array.Copy(source, bytes, Math.Min(length, source.Length));
            return bytes;
        }

        private static void SendError(Socket socket, IPEndPoint client, int code, string message)
        {
            byte[] text = Encoding.ASCII.GetBytes(message);
            byte[] packet = new byte[5 + text.Length];
            packet[1] = 5;
            packet[2] = (byte)(code >> 8);
            packet[3] = (byte)code;
            text.CopyTo(packet, 4);
            socket.SendTo(packet, client);
        }
    }
}
