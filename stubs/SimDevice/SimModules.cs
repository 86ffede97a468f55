// Stand-in for two more firmware functions of the simulated devices, written from what the Toolbox's
// PROFIdrive control (ProfiDriveControl) and SAB ID assignment (SabDeviceAssignment) read and write:
// - the PROFIdrive state machine of a drive: the status word (968 = 0x03C8) follows the commands of the
//   control word (967 = 0x03C7): bit 0 ON/OFF1, bit 1 no coast stop (OFF2), bit 2 no quick stop (OFF3),
//   bit 3 enable operation. The two switching-off states (ramp and quick stop) last until the next
//   write of the control word, which finds the ramp or the quick stop ended.
// - the POWERLINK ID assignment of the drives on the two lines of a SAB (0x400B: 1 state, 2 line,
//   3 start ID, 4 ID to assign, 5 error, 7 record of the selected drive, 8 command). Each line carries
//   two simulated drives with the factory ID 239; the commands enter the service mode of a line, step
//   to the next drive, assign an ID to the selected drive, read its record, or number the whole line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Dorrevia.Stubs.Simulation
{
    internal static class SimModules
    {
        private const ushort ProfiDriveControlWord = 0x03C7;
        private const ushort ProfiDriveStatusWord = 0x03C8;

        // Status words of the states S1 to S5.2: bit 0 ready to switch on, 1 ready to operate,
        // 2 operation enabled, 4 no coast stop, 5 no quick stop, 6 switching on inhibited, 14 pulses enabled.
        private const ushort SwitchingOnInhibited = 0x0040;
        private const ushort ReadyForSwitchingOn = 0x0031;
        private const ushort SwitchedOn = 0x0033;
        private const ushort Operation = 0x4037;
        private const ushort SwitchingOffRamp = 0x4033;
        private const ushort SwitchingOffQuick = 0x4013;
        private const ushort StateBits = 0x407F;

        private const ushort IdAssignment = 0x400B;
        private const int LineCount = 2;
        private const int DrivesPerLine = 2;
        private const byte FactoryId = 239;

        private static readonly ConditionalWeakTable<SimNode, SabLines> s_sabLines = new ConditionalWeakTable<SimNode, SabLines>();

        private class SabLines
        {
            public readonly List<List<SimNode>> Lines = new List<List<SimNode>>();
            public int Line;
            public int Cursor = -1;
        }

        /// <summary>
        /// Called by SimNode for every written command object.
        /// </summary>
        public static void FollowCommand(SimNode node, ushort index, byte sub, byte[] data)
        {
            SimIdAssignment.FollowCommand(node, index, sub, data);
            if (index == ProfiDriveControlWord && sub == 0 && data.Length >= 2)
            {
                FollowProfiDriveControlWord(node, BitConverter.ToUInt16(data, 0));
            }
            else if (index == IdAssignment && sub == 8 && data.Length >= 1
                && String.Equals(node.DeviceType, "Sab", StringComparison.OrdinalIgnoreCase))
            {
                FollowIdAssignmentCommand(node, data[0]);
            }
        }

        private static void FollowProfiDriveControlWord(SimNode node, ushort controlWord)
        {
            SimObject statusObj = node.GetObject(ProfiDriveStatusWord, 0);
            if (statusObj == null || statusObj.Value.Length < 2)
            {
                return;
            }
            ushort status = BitConverter.ToUInt16(statusObj.Value, 0);
            bool on = (controlWord & 0x01) != 0;
            bool noCoastStop = (controlWord & 0x02) != 0;
            bool noQuickStop = (controlWord & 0x04) != 0;
            bool enableOperation = (controlWord & 0x08) != 0;

            ushort state = (ushort)(status & StateBits);
            if (!noCoastStop)
            {
                state = SwitchingOnInhibited;
            }
            else if (state == ReadyForSwitchingOn)
            {
                state = !noQuickStop ? SwitchingOnInhibited : (on ? SwitchedOn : ReadyForSwitchingOn);
            }
            else if (state == SwitchedOn)
            {
                state = !noQuickStop ? SwitchingOnInhibited : (!on ? ReadyForSwitchingOn : (enableOperation ? Operation : SwitchedOn));
            }
            else if (state == Operation)
            {
                state = !noQuickStop ? SwitchingOffQuick : (!on ? SwitchingOffRamp : (!enableOperation ? SwitchedOn : Operation));
            }
            else if (state == SwitchingOffRamp)
            {
                state = !noQuickStop ? SwitchingOffQuick : (on && enableOperation ? Operation : ReadyForSwitchingOn);
            }
            else if (state == SwitchingOffQuick)
            {
                state = SwitchingOnInhibited;
            }
            else
            {
                // Switching on inhibited (or not yet known): OFF1 with both stops released leaves it.
                state = !on && noQuickStop ? ReadyForSwitchingOn : SwitchingOnInhibited;
            }
            node.SetValue(ProfiDriveStatusWord, 0, BitConverter.GetBytes((ushort)((status & ~StateBits) | state)));
        }

        private static void FollowIdAssignmentCommand(SimNode sab, byte command)
        {
            SabLines lines = s_sabLines.GetValue(sab, CreateLines);
            uint error = 1;
            lock (lines)
            {
                lines.Line = (int)Read32(sab, 2);
                List<SimNode> line = lines.Line < lines.Lines.Count ? lines.Lines[lines.Line] : new List<SimNode>();
                switch (command)
                {
                    case 1: // enter the service mode: the first drive of the line is selected
                        lines.Cursor = 0;
                        error = line.Count > 0 ? 0u : 1u;
                        break;
                    case 2: // next drive
                        lines.Cursor++;
                        error = lines.Cursor < line.Count ? 0u : 1u;
                        break;
                    case 3: // assign the ID to the selected drive
                        if (lines.Cursor >= 0 && lines.Cursor < line.Count)
                        {
                            line[lines.Cursor].NodeId = (byte)Read32(sab, 4);
                            error = 0;
                        }
                        break;
                    case 4: // record of the selected drive
                        if (lines.Cursor >= 0 && lines.Cursor < line.Count)
                        {
                            sab.SetValue(IdAssignment, 7, DeviceRecord(line[lines.Cursor]));
                            error = 0;
                        }
                        break;
                    case 5: // number the whole line from the start ID on
                        byte id = (byte)Read32(sab, 3);
                        foreach (SimNode drive in line)
                        {
                            drive.NodeId = id++;
                        }
                        error = line.Count > 0 ? 0u : 1u;
                        break;
                }
            }
            sab.SetValue(IdAssignment, 5, BitConverter.GetBytes(error));
            sab.SetValue(IdAssignment, 1, BitConverter.GetBytes(0u));
        }

        private static SabLines CreateLines(SimNode sab)
        {
            SabLines lines = new SabLines();
            for (int line = 0; line < LineCount; line++)
            {
                List<SimNode> drives = new List<SimNode>();
                for (int position = 0; position < DrivesPerLine; position++)
                {
                    // The node number only makes the MAC address of each drive its own.
                    SimNode drive = new SimNode((byte)(0x10 * (line + 1) + position + 1), "Drive", SimNetwork.ConfigFolder, 1);
                    drive.NodeId = FactoryId;
                    drives.Add(drive);
                }
                lines.Lines.Add(drives);
            }
            return lines;
        }

        internal static uint Read32(SimNode node, byte sub)
        {
            SimObject obj = node.GetObject(IdAssignment, sub);
            return obj == null || obj.Value.Length < 4 ? 0u : BitConverter.ToUInt32(obj.Value, 0);
        }

        private static byte[] Value(SimNode node, ushort index, byte sub)
        {
            SimObject obj = node.GetObject(index, sub);
            return obj == null ? new byte[0] : obj.Value;
        }

        /// <summary>
        /// The 256-byte record of a drive: device type, name, hardware and software version,
        /// vendor, product code, revision, serial number, ID, host name, MAC address.
        /// </summary>
        private static byte[] DeviceRecord(SimNode drive)
        {
            byte[] record = new byte[0x100];
            int offset = 0;
            Action<byte[], int> put = (bytes, length) =>
            {
                Array.Copy(bytes, 0, record, offset, Math.Min(bytes.Length, length));
                offset += length;
            };
            put(Value(drive, 0x1000, 0), 4);
            put(Value(drive, 0x1008, 0), 40);
            put(Value(drive, 0x1009, 0), 32);
            put(Value(drive, 0x100A, 0), 32);
            for (byte sub = 1; sub <= 4; sub++)
            {
                put(Value(drive, 0x1018, sub), 4);
            }
            put(BitConverter.GetBytes((uint)drive.NodeId), 4);
            put(Encoding.ASCII.GetBytes(String.Format("drive-{0:X2}", drive.MacAddress[5])), 20);
            put(drive.MacAddress, 8);
            return record;
        }
    }
}
