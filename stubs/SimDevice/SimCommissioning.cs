// Stand-in for a drive firmware's commissioning procedures (modes of operation -4 resolver amplitude
// calibration, -5 automatic motor adaptation, -6 motor feedback adjustment, -12/-13 inertia measurement), written from what the
// Toolbox's commissioning controls and its inertia measurement mode tool write and read.
// In one of these modes with operation enabled, a rising edge of control word bit 4 starts the
// procedure: the status word shows it running (bit 13 for the motor adaptation, bit 12 otherwise) for
// half a second, then completed (bit 10). The results come from a fixed simulated motor and resolver:
// the motor adaptation estimates the winding resistance, inductance and pole pairs (0x2132, error code
// 0x2131 = 0), the calibration writes the gains and offsets that correct the resolver's sine and cosine tracks
// (0x2161-0x2164, status 0x2150 = 0), the inertia measurement reports the simulated motor's inertia (0x2009) with
// measurement done and succeeded (bits 12 and 10) and shows no bit while it runs. A new start or another mode clears the bits; other modes'
// status bits are left alone.
// In mode -12 the drive also measures once operation is enabled with bit 4 clear (the inertia measurement
// mode tool only enables the drive): that measurement takes two seconds, reports the inertia (0x2009) and
// leaves operation to switch on disabled. A bit 4 edge meanwhile (the commissioning panel raises it soon after
// enabling) makes it a run of the start bit's protocol above; leaving operation enabled or mode -12 cancels it.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Dorrevia.Stubs.Simulation
{
    public class SimCommissioning
    {
        private const ushort CONTROL_WORD = 0x6040;
        private const ushort STATUS_WORD = 0x6041;
        private const ushort MODES_OF_OPERATION = 0x6060;
        private const ushort MODE_DISPLAY = 0x6061;
        private const sbyte RESOLVER_CALIBRATION = -4;
        private const sbyte MOTOR_ADAPTATION = -5;
        private const sbyte FEEDBACK_ADJUSTMENT = -6;
        private const sbyte INERTIA_MEASUREMENT = -12;
        private const sbyte INERTIA_MEASUREMENT_M380 = -13;
        private const ushort COMPLETED = 0x0400;
        private const ushort BIT_12 = 0x1000;
        private const ushort BIT_13 = 0x2000;
        private const int DURATION_MS = 500;
        private const int MEASUREMENT_MS = 2000;

        // The simulated motor: phase resistance in ohm, inductance in mH, pole pairs.
        private const float MOTOR_RESISTANCE = 2.4f;
        private const float MOTOR_INDUCTANCE = 6.5f;
        private const int MOTOR_POLE_PAIRS = 5;
        // Its rotor inertia in kg m².
        private const float MOTOR_INERTIA = 0.00042f;
        // The simulated resolver: amplitude and offset of its sine and cosine tracks.
        private const float SINE_AMPLITUDE = 1.04f;
        private const float COSINE_AMPLITUDE = 0.97f;
        private const float SINE_OFFSET = 0.012f;
        private const float COSINE_OFFSET = -0.008f;

        private static readonly ConditionalWeakTable<SimNode, SimCommissioning> s_procedures = new ConditionalWeakTable<SimNode, SimCommissioning>();

        private readonly SimNode m_node;
        private readonly object m_lock = new object();
        private readonly Timer m_finish;
        private bool m_startBit;
        private sbyte m_runningMode;
        private bool m_inertiaEnabled;
        private bool m_leaveOperation;

        private SimCommissioning(SimNode node)
        {
            m_node = node;
            m_finish = new Timer(o => Finish());
        }

        /// <summary>
        /// The commissioning procedures of a node.
        /// </summary>
        internal static SimCommissioning Of(SimNode node)
        {
            return s_procedures.GetValue(node, n => new SimCommissioning(n));
        }

        /// <summary>
        /// To be called after every write to a sub-index 0 object of the node, by SDO or PDO.
        /// </summary>
        public void OnWritten(ushort index)
        {
            if (index != CONTROL_WORD && index != MODES_OF_OPERATION)
            {
                return;
            }
            lock (m_lock)
            {
                sbyte mode = Mode;
                bool startBit = (Read16(CONTROL_WORD) & 0x0010) != 0;
                bool startEdge = startBit && !m_startBit;
                m_startBit = startBit;
                bool commissioningMode = mode == RESOLVER_CALIBRATION || mode == MOTOR_ADAPTATION || mode == FEEDBACK_ADJUSTMENT
                    || mode == INERTIA_MEASUREMENT || mode == INERTIA_MEASUREMENT_M380;
                bool inertiaEnabled = mode == INERTIA_MEASUREMENT && OperationEnabled;
                bool inertiaEnabledEdge = inertiaEnabled && !m_inertiaEnabled;
                m_inertiaEnabled = inertiaEnabled;

                if (m_runningMode != 0 && (startEdge || mode != m_runningMode || m_leaveOperation && !inertiaEnabled) || commissioningMode && startEdge)
                {
                    m_runningMode = 0;
                    m_leaveOperation = false;
                    WriteStatusBits(0);
                }
                if (commissioningMode && startEdge && OperationEnabled)
                {
                    m_runningMode = mode;
                    WriteStatusBits(RunningBit(mode));
                    m_finish.Change(DURATION_MS, Timeout.Infinite);
                }
                else if (inertiaEnabledEdge && !startBit)
                {
                    m_runningMode = mode;
                    m_leaveOperation = true;
                    m_finish.Change(MEASUREMENT_MS, Timeout.Infinite);
                }
            }
        }

        private void Finish()
        {
            lock (m_lock)
            {
                if (m_runningMode == 0 || Mode != m_runningMode || m_leaveOperation && !OperationEnabled)
                {
                    return;
                }
                if (m_runningMode == MOTOR_ADAPTATION)
                {
                    m_node.SetValue(0x2132, 1, BitConverter.GetBytes(MOTOR_RESISTANCE));
                    m_node.SetValue(0x2132, 2, BitConverter.GetBytes(MOTOR_INDUCTANCE));
                    m_node.SetValue(0x2132, 3, BitConverter.GetBytes((float)MOTOR_POLE_PAIRS));
                    m_node.SetValue(0x2131, 0, BitConverter.GetBytes((ushort)0));
                }
                else if (m_runningMode == RESOLVER_CALIBRATION)
                {
                    // Gains scale each track to unit amplitude, offsets cancel its zero shift.
                    m_node.SetValue(0x2161, 0, BitConverter.GetBytes(1f / SINE_AMPLITUDE));
                    m_node.SetValue(0x2162, 0, BitConverter.GetBytes(1f / COSINE_AMPLITUDE));
                    m_node.SetValue(0x2163, 0, BitConverter.GetBytes(-SINE_OFFSET));
                    m_node.SetValue(0x2164, 0, BitConverter.GetBytes(-COSINE_OFFSET));
                    m_node.SetValue(0x2150, 0, BitConverter.GetBytes((ushort)0));
                }
                else if (m_runningMode == INERTIA_MEASUREMENT || m_runningMode == INERTIA_MEASUREMENT_M380)
                {
                    m_node.SetValue(0x2009, 0, BitConverter.GetBytes(MOTOR_INERTIA));
                    if (m_leaveOperation)
                    {
                        // Switch on disabled, as the drive's state machine shows it (bits 0-6).
                        m_runningMode = 0;
                        m_leaveOperation = false;
                        m_node.SetValue(STATUS_WORD, 0, BitConverter.GetBytes((ushort)((Read16(STATUS_WORD) & ~0x007F) | 0x0040)));
                        return;
                    }
                    WriteStatusBits(COMPLETED | BIT_12);
                    return;
                }
                WriteStatusBits(COMPLETED);
            }
        }

        private static ushort RunningBit(sbyte mode)
        {
            if (mode == INERTIA_MEASUREMENT || mode == INERTIA_MEASUREMENT_M380)
            {
                return 0;
            }
            return mode == MOTOR_ADAPTATION ? BIT_13 : BIT_12;
        }

        private void WriteStatusBits(ushort bits)
        {
            ushort status = (ushort)((Read16(STATUS_WORD) & ~(COMPLETED | BIT_12 | BIT_13)) | bits);
            m_node.SetValue(STATUS_WORD, 0, BitConverter.GetBytes(status));
        }

        private sbyte Mode
        {
            get
            {
                SimObject modeObject = m_node.GetObject(MODE_DISPLAY, 0);
                return modeObject == null || modeObject.Value.Length == 0 ? (sbyte)0 : (sbyte)modeObject.Value[0];
            }
        }

        private bool OperationEnabled
        {
            get { return (Read16(STATUS_WORD) & 0x006F) == 0x0027; }
        }

        private ushort Read16(ushort index)
        {
            SimObject obj = m_node.GetObject(index, 0);
            return obj == null || obj.Value.Length < 2 ? (ushort)0 : BitConverter.ToUInt16(obj.Value, 0);
        }
    }
}
