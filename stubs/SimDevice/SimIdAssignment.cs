// Stand-in for the POWERLINK ID assignment of the PSM and the DAM firmware, written from what the Toolbox's
// PsmDeviceAssignment and DamDeviceAssignment read and write (0x400B: 1 state, 2 line (PSM port X1 = 0,
// X2 = 1), 3 node ID, 4 position index, 5 error, 6 device counter, 8 command, 9 order (0 up, 1 down)), and the
// lines of the simulated POWERLINK wire that it numbers and the service-mode scan (stubs/EplApi/TftpServer.cs)
// walks: the nodes lie on the wire in the order the setting lists them; the drives listed right after a DAM
// hang on that DAM's decentral line, every other node sits on the central line. A PSM's port X1 faces the
// managing node (the central nodes before it, nearest first), X2 the central nodes after it; the DAMs among a
// port's nodes pass their decentral lines on behind them. The commands (in PreOperational only): test a port
// (device counter = the devices on it, 1000 when it has no link), number every device of a port (of the DAM's
// line) from the node ID on, give the device at a position index the node ID, abort. The IDs given are the
// devices' node IDs on the simulated network.
// CAN: the ID assignment frame (0x7F2, the new ID in byte 4) is taken by the first device on the wire that has
// not taken an ID since it came up (the devices answer one after another, in wire order); it takes the ID,
// its predefined COB-IDs follow it, and it comes up again under it (boot-up on 0x700 + ID).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrevia.Stubs.Simulation
{
    public static class SimIdAssignment
    {
        private const ushort IdAssignment = 0x400B;
        private const byte StateSub = 1, LineSub = 2, NodeIdSub = 3, PositionSub = 4, ErrorSub = 5, CounterSub = 6, CommandSub = 8, OrderSub = 9;

        private const uint AssignLine = 1, AssignDevice = 2, Abort = 3, TestPort = 4;
        private const uint NoError = 0, InvalidNmtState = 1, InvalidCommand = 2, InvalidLine = 3, InvalidNodeId = 4,
            IdAssignmentFailed = 5, InvalidNodeIndex = 8, IncompleteAssignment = 9, NoDeviceFound = 10;
        private const uint NoLink = 1000;
        private const int MinNodeId = 1, MaxNodeId = 239, MaxPosition = 238;

        private static bool Is(SimNode node, string deviceType)
        {
            return String.Equals(node.DeviceType, deviceType, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The DAM whose decentral line a node hangs on, or null for a node of the central line.
        /// </summary>
        private static SimNode HeadDam(List<SimNode> wire, SimNode node)
        {
            SimNode dam = null;
            foreach (SimNode n in wire)
            {
                if (n == node)
                {
                    return Is(n, "Drive") ? dam : null;
                }
                dam = Is(n, "Dam") ? n : (Is(n, "Drive") ? dam : null);
            }
            return null;
        }

        public static List<SimNode> CentralLine(SimNetwork network)
        {
            List<SimNode> wire = network.Wire.ToList();
            return wire.Where(n => HeadDam(wire, n) == null).ToList();
        }

        public static List<SimNode> DecentralLine(SimNetwork network, SimNode dam)
        {
            List<SimNode> wire = network.Wire.ToList();
            return wire.Where(n => HeadDam(wire, n) == dam).ToList();
        }

        /// <summary>
        /// The line a node sits on: its DAM's decentral line or the central line.
        /// </summary>
        public static List<SimNode> LineOf(SimNetwork network, SimNode node)
        {
            SimNode dam = HeadDam(network.Wire.ToList(), node);
            return dam == null ? CentralLine(network) : DecentralLine(network, dam);
        }

        /// <summary>
        /// The devices behind a port of a PSM (port 0 towards the managing node), or behind a DAM, nearest first.
        /// </summary>
        private static List<SimNode> PortDevices(SimNetwork network, SimNode module, uint port)
        {
            if (Is(module, "Dam"))
            {
                return DecentralLine(network, module);
            }
            List<SimNode> central = CentralLine(network);
            int place = central.IndexOf(module);
            if (place < 0)
            {
                return new List<SimNode>();
            }
            List<SimNode> side = port == 0 ? central.Take(place).Reverse().ToList() : central.Skip(place + 1).ToList();
            return side.Concat(side.Where(n => Is(n, "Dam")).SelectMany(dam => DecentralLine(network, dam))).ToList();
        }

        /// <summary>
        /// Called by SimModules for every written object: a command written to 0x400B/8 of a PSM or DAM.
        /// </summary>
        internal static void FollowCommand(SimNode module, ushort index, byte sub, byte[] data)
        {
            bool psm = Is(module, "Psm");
            if (index != IdAssignment || sub != CommandSub || data.Length == 0 || !(psm || Is(module, "Dam")))
            {
                return;
            }
            uint command = data.Length >= 4 ? BitConverter.ToUInt32(data, 0) : data[0];
            // Only the POWERLINK wire has lines of devices behind the modules.
            SimNetwork network = SimNetwork.ForBus("powerlink");
            uint port = psm ? SimModules.Read32(module, LineSub) : 0;
            uint error = NoError;
            uint counter = SimModules.Read32(module, CounterSub);
            if (command == 0 || command == Abort)
            {
                // Nothing runs on after a command returns, so there is nothing to abort.
                Set(module, ErrorSub, NoError);
                Set(module, StateSub, 0);
                return;
            }
            if (module.State != SimNmtState.PreOperational)
            {
                error = InvalidNmtState;
            }
            else if (port > 1)
            {
                error = InvalidLine;
                counter = NoLink;
            }
            else if (command == TestPort && psm)
            {
                // The managing node is always reached through port X1.
                List<SimNode> devices = PortDevices(network, module, port);
                counter = devices.Count == 0 && port == 1 ? NoLink : (uint)devices.Count;
            }
            else if (command == AssignLine)
            {
                counter = 0;
                error = AssignIds(network, PortDevices(network, module, port), (int)SimModules.Read32(module, NodeIdSub), SimModules.Read32(module, OrderSub) == 1, ref counter);
            }
            else if (command == AssignDevice)
            {
                List<SimNode> devices = PortDevices(network, module, port);
                uint position = SimModules.Read32(module, PositionSub);
                uint id = SimModules.Read32(module, NodeIdSub);
                if (id < MinNodeId || id > MaxNodeId)
                {
                    error = InvalidNodeId;
                }
                else if (position < 1 || position > MaxPosition || position > devices.Count)
                {
                    error = InvalidNodeIndex;
                }
                else if (!Assign(network, devices[(int)position - 1], (byte)id))
                {
                    error = IdAssignmentFailed;
                }
            }
            else
            {
                error = InvalidCommand;
            }
            Set(module, CounterSub, counter);
            Set(module, ErrorSub, error);
            // Done: PSM 6, DAM 5; error: PSM 5, DAM 4.
            Set(module, StateSub, (error == NoError ? 5u : 4u) + (psm ? 1u : 0u));
        }

        /// <summary>
        /// Numbers the devices from the first ID on, up or down; counter counts the devices that took their ID.
        /// A device that would take the ID of a device still to be numbered waits for it.
        /// </summary>
        private static uint AssignIds(SimNetwork network, List<SimNode> devices, int firstId, bool down, ref uint counter)
        {
            if (firstId < MinNodeId || firstId > MaxNodeId)
            {
                return InvalidNodeId;
            }
            if (devices.Count == 0)
            {
                return NoDeviceFound;
            }
            List<KeyValuePair<SimNode, int>> pending = devices.Select((d, i) => new KeyValuePair<SimNode, int>(d, firstId + (down ? -i : i)))
                .TakeWhile(p => p.Value >= MinNodeId && p.Value <= MaxNodeId).ToList();
            bool incomplete = pending.Count < devices.Count;
            bool progress = true;
            while (pending.Count > 0 && progress)
            {
                progress = false;
                foreach (KeyValuePair<SimNode, int> p in pending.ToList())
                {
                    if (!pending.Any(o => o.Key != p.Key && o.Key.NodeId == p.Value) && Assign(network, p.Key, (byte)p.Value))
                    {
                        pending.Remove(p);
                        counter++;
                        progress = true;
                    }
                }
            }
            return pending.Count > 0 ? IdAssignmentFailed : (incomplete ? IncompleteAssignment : NoError);
        }

        /// <summary>
        /// A device refuses the ID another node of the network holds.
        /// </summary>
        private static bool Assign(SimNetwork network, SimNode device, byte id)
        {
            return device.NodeId == id || network.ChangeNodeId(device.NodeId, id);
        }

        /// <summary>
        /// CAN ID assignment: the next device waiting for an ID takes it (1-127) unless another node holds it.
        /// </summary>
        public static void AssignCanId(SimNetwork network, byte id)
        {
            SimNode device = network.Wire.FirstOrDefault(n => !n.CanIdAssigned);
            byte oldId = device == null ? (byte)0 : device.NodeId;
            if (device == null || id < 1 || id > 127 || !Assign(network, device, id))
            {
                return;
            }
            device.ApplyPredefinedConnectionSet(oldId);
            device.Nmt(SimNmtCommand.ResetCommunication);
            device.CanIdAssigned = true;
        }

        private static void Set(SimNode node, byte sub, uint value)
        {
            node.SetValue(IdAssignment, sub, BitConverter.GetBytes(value));
        }
    }
}
