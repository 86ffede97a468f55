// Stand-in for the devices on the fieldbus (drives and bus modules): the one simulated network that the
// stand-ins of nSOEM (EtherCAT), the managed POWERLINK API (POWERLINK/PROFINET) and CanApi2/CANopen (CAN)
// talk to. Written from what those callers need; it is not the product's device firmware.
//
// Setting: the environment variable DORREVIA_SIMNET, or else the first line of the file "SimNetwork.cfg"
// next to the application (SimDevice.dll), lists the simulated devices as "type:node" pairs separated by
// commas, e.g. "drive:1,psm:2", for every bus; "ethercat=drive:1;powerlink=drive:1,psm:2;can=drive:3" gives each
// bus (ethercat, powerlink, profinet (served on the POWERLINK stand-in's wire when no powerlink list is given), can)
// its own list. The type is a DeviceType of Config/ProductCodes.dat (the application type of the bus's fieldbus,
// code = bus x 16, is taken; the first one listed when the Config has none for the bus) or a hex application type code such as 0x310; the
// device's object dictionary is read from Config/firmware_<type>.dat. "none" means no device answers. Without
// any setting one drive at node 1 is simulated on each bus.
// DORREVIA_SIMNET_CONFIG may point at another Config folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorrevia.Stubs.Simulation
{
    /// <summary>
    /// The simulated network: the set of simulated nodes and the Config folder they are described in.
    /// </summary>
    public sealed class SimNetwork
    {
        public const string SettingName = "DORREVIA_SIMNET";
        public const string SettingFile = "SimNetwork.cfg";
        public const string ConfigSettingName = "DORREVIA_SIMNET_CONFIG";

        private static readonly object s_lock = new object();
        private static readonly Dictionary<string, SimNetwork> s_networks = new Dictionary<string, SimNetwork>();

        private readonly Dictionary<byte, SimNode> m_nodes = new Dictionary<byte, SimNode>();
        private readonly List<SimNode> m_wire = new List<SimNode>();

        /// <summary>
        /// The simulated network behind one fieldbus stand-in ("ethercat", "powerlink" (also PROFINET) or "can"),
        /// described by the current setting. Built on first use.
        /// </summary>
        public static SimNetwork ForBus(string bus)
        {
            lock (s_lock)
            {
                SimNetwork network;
                if (!s_networks.TryGetValue(bus, out network))
                {
                    string setting = ReadSetting();
                    string wire = bus;
                    // The POWERLINK stand-in carries PROFINET too: a "profinet=" list (without a "powerlink=" one)
                    // puts PROFINET devices on that wire.
                    if (bus == "powerlink" && !HasPart(setting, "powerlink") && HasPart(setting, "profinet"))
                    {
                        wire = "profinet";
                    }
                    network = new SimNetwork(SettingFor(setting, wire), ConfigFolder, FieldbusCode(wire));
                    s_networks[bus] = network;
                }
                return network;
            }
        }

        /// <summary>
        /// Rebuilds the networks from the setting on next use (all device state is lost, as after a power cycle).
        /// </summary>
        public static void Reload()
        {
            lock (s_lock)
            {
                s_networks.Clear();
            }
        }

        private static int FieldbusCode(string bus)
        {
            switch (bus)
            {
                case "powerlink": return 1;
                case "ethercat": return 2;
                case "can": return 3;
                case "profinet": return 4;
                default: return 0;
            }
        }

        private static bool HasPart(string setting, string bus)
        {
            return setting.Split(';').Any(p => p.IndexOf('=') > 0 && p.Substring(0, p.IndexOf('=')).Trim().Equals(bus, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The device list of one bus: "bus=list" parts (separated by ';') name the devices of that bus; a part
        /// without "bus=" applies to every bus that has no part of its own.
        /// </summary>
        private static string SettingFor(string setting, string bus)
        {
            string common = String.Empty;
            foreach (string part in setting.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                {
                    common = part;
                }
                else if (part.Substring(0, eq).Trim().Equals(bus, StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(eq + 1);
                }
            }
            return common;
        }

        public static string ConfigFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(ConfigSettingName);
                if (!String.IsNullOrEmpty(folder))
                {
                    return folder;
                }
                return Path.Combine(AppFolder, "Config");
            }
        }

        private static string AppFolder
        {
            // CodeBase, not Location: a shadow-copied assembly is still found beside the application.
            get { return Path.GetDirectoryName(new Uri(typeof(SimNetwork).Assembly.CodeBase).LocalPath); }
        }

        private static string ReadSetting()
        {
            string setting = Environment.GetEnvironmentVariable(SettingName);
            if (setting == null)
            {
                string file = Path.Combine(AppFolder, SettingFile);
                if (File.Exists(file))
                {
                    setting = File.ReadAllLines(file).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0 && !l.StartsWith("#")) ?? String.Empty;
                }
            }
            return setting ?? "drive:1";
        }

        public SimNetwork(string setting, string configFolder, int fieldbusCode)
        {
            foreach (string part in setting.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (part.Equals("none", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string[] typeAndNode = part.Split(':');
                if (typeAndNode.Length != 2)
                {
                    throw new FormatException(String.Format("{0}: '{1}' is not of the form type:node", SettingName, part));
                }
                byte node = Convert.ToByte(typeAndNode[1].Trim());
                m_wire.RemoveAll(n => n.NodeId == node);
                m_nodes[node] = new SimNode(node, typeAndNode[0].Trim(), configFolder, fieldbusCode);
                m_wire.Add(m_nodes[node]);
            }
        }

        public IEnumerable<SimNode> Nodes
        {
            get
            {
                // A copy: an ID assignment may move a node while a bus stand-in walks the nodes.
                lock (m_nodes)
                {
                    return m_nodes.Values.OrderBy(n => n.NodeId).ToList();
                }
            }
        }

        /// <summary>
        /// The nodes in the order the setting lists them: their places on the wire, which an ID assignment keeps.
        /// </summary>
        public IEnumerable<SimNode> Wire
        {
            get
            {
                lock (m_nodes)
                {
                    return m_wire.ToList();
                }
            }
        }

        /// <summary>
        /// The node with this id, or null when no simulated device has it.
        /// </summary>
        public SimNode GetNode(int nodeId)
        {
            SimNode node;
            lock (m_nodes)
            {
                if (nodeId < 0 || nodeId > 255 || !m_nodes.TryGetValue((byte)nodeId, out node))
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>
        /// Moves a node to another id (ID assignment). False when the id is taken.
        /// </summary>
        public bool ChangeNodeId(byte oldId, byte newId)
        {
            lock (m_nodes)
            {
                SimNode node;
                if (!m_nodes.TryGetValue(oldId, out node) || m_nodes.ContainsKey(newId))
                {
                    return false;
                }
                m_nodes.Remove(oldId);
                node.NodeId = newId;
                m_nodes[newId] = node;
                return true;
            }
        }

        /// <summary>
        /// Sends an NMT command to one node, or to all nodes for node id 0.
        /// </summary>
        public void Nmt(byte nodeId, SimNmtCommand command)
        {
            foreach (SimNode node in Nodes.ToList())
            {
                if (nodeId == 0 || node.NodeId == nodeId)
                {
                    node.Nmt(command);
                }
            }
        }
    }
}
