// Stand-in for a drive firmware's homing and touch probe functions (CiA 402), written from what the
// Toolbox's HomingControl and TouchProbeControl write and read.
// Homing: in homing mode (0x6061 = 6) with operation enabled, a rising edge of control word bit 4
// homes the axis at once: the position values (0x6062, 0x6063, 0x6064) become the home offset
// (0x607C) and the status word shows target reached (bit 10) and homing attained (bit 12) until the
// next start or another mode of operation.
// Touch probe: the touch probe status (0x60B9) follows the touch probe function (0x60B8; low byte
// probe 1, high byte probe 2: bit 0 enable, 1 continuous, 4/5 sample the positive/negative edge,
// 6 only inside the window 0x3853/0x3854, 7 ignore captures). Each probe's input is digital input 1
// or 2 (input status 0x2006, bits 9 and 10), wired to a simulated sensor that changes its level
// every second while the probe is enabled. An accepted edge latches the actual position
// (0x60BA-0x60BD), a time stamp in microseconds (0x60D1-0x60D4) and counts up (0x60D5-0x60D8);
// a probe triggered on the first event takes no further edge of that kind until it is enabled again.
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Dorrevia.Stubs.Simulation
{
    public class SimMotion
    {
        private const ushort CONTROL_WORD = 0x6040;
        private const ushort STATUS_WORD = 0x6041;
        private const ushort MODES_OF_OPERATION = 0x6060;
        private const ushort MODE_DISPLAY = 0x6061;
        private const ushort HOME_OFFSET = 0x607C;
        private const sbyte HOMING_MODE = 6;
        private const ushort TARGET_REACHED = 0x0400;
        private const ushort HOMING_ATTAINED = 0x1000;

        private const ushort INPUT_STATUS = 0x2006;
        private const ushort TOUCH_PROBE_FUNCTION = 0x60B8;
        private const ushort TOUCH_PROBE_STATUS = 0x60B9;
        private const int SENSOR_PERIOD_MS = 1000;

        private static readonly ConditionalWeakTable<SimNode, SimMotion> s_motions = new ConditionalWeakTable<SimNode, SimMotion>();

        private readonly SimNode m_node;
        private readonly object m_lock = new object();
        private readonly Stopwatch m_clock = Stopwatch.StartNew();
        private readonly Timer m_sensor;
        private bool m_sensorRunning;
        private bool m_homingStartBit;
        private bool m_homed;
        private ushort m_function;
        // Per probe (index 0 and 1): edges already taken since the probe was enabled.
        private readonly bool[] m_positiveTaken = new bool[2];
        private readonly bool[] m_negativeTaken = new bool[2];

        private SimMotion(SimNode node)
        {
            m_node = node;
            m_sensor = new Timer(o => SensorTick());
        }

        /// <summary>
        /// The homing and touch probe functions of a node.
        /// </summary>
        internal static SimMotion Of(SimNode node)
        {
            return s_motions.GetValue(node, n => new SimMotion(n));
        }

        /// <summary>
        /// To be called after every write to a sub-index 0 object of the node, by SDO or PDO.
        /// </summary>
        public void OnWritten(ushort index, byte[] data)
        {
            if (index == CONTROL_WORD || index == MODES_OF_OPERATION)
            {
                FollowHoming();
            }
            else if (index == TOUCH_PROBE_FUNCTION && data.Length >= 2)
            {
                FollowTouchProbeFunction(BitConverter.ToUInt16(data, 0));
            }
        }

        /// <summary>
        /// Sets the level of digital input 1 or 2 (a sensor wired to the drive); an edge on an
        /// enabled touch probe's input is captured.
        /// </summary>
        private void SetInput(int input, bool level)
        {
            lock (m_lock)
            {
                ushort inputs = Read16(INPUT_STATUS);
                ushort mask = (ushort)(1 << (8 + input));
                bool old = (inputs & mask) != 0;
                if (old == level)
                {
                    return;
                }
                m_node.SetValue(INPUT_STATUS, 0, BitConverter.GetBytes((ushort)(level ? inputs | mask : inputs & ~mask)));
                Capture(input - 1, level);
            }
        }

        #region Homing

        private void FollowHoming()
        {
            ushort controlWord = Read16(CONTROL_WORD);
            ushort status = Read16(STATUS_WORD);
            SimObject modeObject = m_node.GetObject(MODE_DISPLAY, 0);
            sbyte mode = modeObject == null || modeObject.Value.Length == 0 ? (sbyte)0 : (sbyte)modeObject.Value[0];
            bool startBit = (controlWord & 0x0010) != 0;
            bool startEdge = startBit && !m_homingStartBit;
            m_homingStartBit = startBit;

            if ((mode != HOMING_MODE || startEdge) && m_homed)
            {
                m_homed = false;
                m_node.SetValue(STATUS_WORD, 0, BitConverter.GetBytes((ushort)(status & ~(HOMING_ATTAINED | TARGET_REACHED))));
            }
            if (mode == HOMING_MODE && startEdge && (status & 0x006F) == 0x0027)
            {
                SimObject offset = m_node.GetObject(HOME_OFFSET, 0);
                byte[] position = offset == null ? new byte[4] : (byte[])offset.Value.Clone();
                m_node.SetValue(0x6062, 0, position);
                m_node.SetValue(0x6063, 0, position);
                m_node.SetValue(0x6064, 0, position);
                m_homed = true;
                m_node.SetValue(STATUS_WORD, 0, BitConverter.GetBytes((ushort)(status | HOMING_ATTAINED | TARGET_REACHED)));
            }
        }

        #endregion

        #region Touch probe

        private void FollowTouchProbeFunction(ushort function)
        {
            lock (m_lock)
            {
                ushort status = Read16(TOUCH_PROBE_STATUS);
                for (int probe = 0; probe < 2; probe++)
                {
                    int shift = 8 * probe;
                    bool enabled = ((function >> shift) & 0x01) != 0;
                    bool wasEnabled = ((m_function >> shift) & 0x01) != 0;
                    if (!enabled || !wasEnabled)
                    {
                        // Enabling (again) clears the stored edges.
                        m_positiveTaken[probe] = false;
                        m_negativeTaken[probe] = false;
                        status = (ushort)(status & ~(0x07 << shift));
                    }
                    if (enabled)
                    {
                        status = (ushort)(status | (0x01 << shift));
                    }
                }
                m_function = function;
                m_node.SetValue(TOUCH_PROBE_STATUS, 0, BitConverter.GetBytes(status));

                bool anyEnabled = (function & 0x0101) != 0;
                if (anyEnabled != m_sensorRunning)
                {
                    m_sensorRunning = anyEnabled;
                    m_sensor.Change(anyEnabled ? SENSOR_PERIOD_MS : Timeout.Infinite, SENSOR_PERIOD_MS);
                }
            }
        }

        /// <summary>
        /// The simulated sensors: each enabled probe's input changes its level.
        /// </summary>
        private void SensorTick()
        {
            // A reset of the node brings the function's default back.
            ushort function = Read16(TOUCH_PROBE_FUNCTION);
            if (function != m_function)
            {
                FollowTouchProbeFunction(function);
            }
            for (int probe = 0; probe < 2; probe++)
            {
                if (((function >> (8 * probe)) & 0x01) != 0)
                {
                    SetInput(probe + 1, (Read16(INPUT_STATUS) & (1 << (9 + probe))) == 0);
                }
            }
        }

        private void Capture(int probe, bool rising)
        {
            int config = (m_function >> (8 * probe)) & 0xFF;
            bool continuous = (config & 0x02) != 0;
            bool[] taken = rising ? m_positiveTaken : m_negativeTaken;
            if ((config & 0x01) == 0 || (config & 0x80) != 0 || (config & (rising ? 0x10 : 0x20)) == 0
                || (taken[probe] && !continuous))
            {
                return;
            }
            SimObject positionObject = m_node.GetObject(0x6064, 0);
            int position = positionObject == null ? 0 : BitConverter.ToInt32(positionObject.Value, 0);
            if ((config & 0x40) != 0)
            {
                SimObject first = m_node.GetObject(0x3853, (byte)(probe + 1));
                SimObject last = m_node.GetObject(0x3854, (byte)(probe + 1));
                if (first != null && last != null
                    && (position < BitConverter.ToInt32(first.Value, 0) || position > BitConverter.ToInt32(last.Value, 0)))
                {
                    return;
                }
            }
            taken[probe] = true;
            // 0x60BA/0x60BB probe 1, 0x60BC/0x60BD probe 2; time stamps and counters in the same order.
            int slot = 2 * probe + (rising ? 0 : 1);
            m_node.SetValue((ushort)(0x60BA + slot), 0, BitConverter.GetBytes(position));
            m_node.SetValue((ushort)(0x60D1 + slot), 0, BitConverter.GetBytes((uint)(m_clock.ElapsedTicks * 1000000L / Stopwatch.Frequency)));
            m_node.SetValue((ushort)(0x60D5 + slot), 0, BitConverter.GetBytes((ushort)(Read16((ushort)(0x60D5 + slot)) + 1)));
            ushort status = Read16(TOUCH_PROBE_STATUS);
            m_node.SetValue(TOUCH_PROBE_STATUS, 0, BitConverter.GetBytes((ushort)(status | ((rising ? 0x02 : 0x04) << (8 * probe)))));
        }

        #endregion

        private ushort Read16(ushort index)
        {
            SimObject obj = m_node.GetObject(index, 0);
            return obj == null || obj.Value.Length < 2 ? (ushort)0 : BitConverter.ToUInt16(obj.Value, 0);
        }
    }
}
