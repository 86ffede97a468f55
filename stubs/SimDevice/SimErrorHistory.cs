// Stand-in for the error log the device firmware keeps: every emergency the simulated node raises is
// added as a record to the error history object 0x2017 (a domain read by the Toolbox's Error History
// tool). Records, as that tool parses them, little endian: drive 16 bytes (code 4, time stamp 4, table
// position 2, wire temperature 1, module temperature + 128 1, reserved 4); PSM, DAM, ACM, SAB 12 bytes
// (code 4, time stamp 4, three temperatures 1 each, one byte reserved or a fourth temperature). A record
// with code 0xFFFFFFFF ends the log. The time stamp counts the seconds since the node was powered on;
// the temperatures are the simulated device's constant ambient ones (it has no thermal model).
//
// Setting: the environment variable DORREVIA_SIMNET_ERRORS lists errors the node comes up with as
// "node:code" pairs separated by commas, e.g. "1:0x2310,2:0x3220" (node 1 raises 0x2310, node 2 0x3220): it raises
// them at power-on and again each time it comes up on the bus after an NMT reset (boot-up).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Dorrevia.Stubs.Simulation
{
    public class SimErrorHistory
    {
        public const string ErrorsSettingName = "DORREVIA_SIMNET_ERRORS";

        private const ushort ERROR_HISTORY = 0x2017;
        private const byte AMBIENT_TEMPERATURE = 35;

        private readonly SimNode m_node;
        private readonly Stopwatch m_onTime = Stopwatch.StartNew();
        private readonly List<byte[]> m_records = new List<byte[]>();

        public SimErrorHistory(SimNode node)
        {
            m_node = node;
            m_node.Emergency += OnEmergency;
        }

        /// <summary>
        /// Raises the errors the setting gives this node (by its current node ID).
        /// </summary>
        public void RaisePowerOnErrors()
        {
            foreach (string pair in (Environment.GetEnvironmentVariable(ErrorsSettingName) ?? String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(':');
                if (parts.Length == 2 && parts[0].Trim() == m_node.NodeId.ToString(CultureInfo.InvariantCulture))
                {
                    string code = parts[1].Trim();
                    m_node.RaiseEmergency(code.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                        ? Convert.ToUInt16(code.Substring(2), 16) : Convert.ToUInt16(code, CultureInfo.InvariantCulture), 0x01);
                }
            }
        }

        private void OnEmergency(object sender, SimEmergencyEventArgs e)
        {
            bool drive = String.Equals(m_node.DeviceType, "Drive", StringComparison.OrdinalIgnoreCase);
            byte[] record = new byte[drive ? 16 : 12];
            BitConverter.GetBytes((uint)e.ErrorCode).CopyTo(record, 0);
            BitConverter.GetBytes((uint)m_onTime.Elapsed.TotalSeconds).CopyTo(record, 4);
            if (drive)
            {
                record[10] = AMBIENT_TEMPERATURE;
                record[11] = AMBIENT_TEMPERATURE + 128;
            }
            else
            {
                record[8] = record[9] = record[10] = record[11] = AMBIENT_TEMPERATURE;
            }
            lock (m_records)
            {
                m_records.Add(record);
                byte[] end = Enumerable.Repeat((byte)0xFF, 4).Concat(new byte[record.Length - 4]).ToArray();
                m_node.SetValue(ERROR_HISTORY, 0, m_records.SelectMany(r => r).Concat(end).ToArray());
            }
        }
    }
}
