// Stand-in for a drive firmware's frequency response measurement (objects 0x3100-0x3102 of a
// simulated drive). The measurement starts on the rising edge of control word bit 4 in mode -8
// (frequency response) while the drive is in Operation Enabled: the input (0x3101) and output
// (0x3102) spectra are then computed from the configuration in 0x3100 (frequencies, mode,
// amplitude, amplitude mode, excitation bias) and a fixed plant model, and status word bit 12
// (acquiring) is set until bit 4 drops or the drive leaves Operation Enabled. Written from what the
// Toolbox's FrequencyResponseRunner and FrequencyResponseUnwrapper read and write.
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Dorrevia.Stubs.Simulation
{
    public class SimFrequencyResponse
    {
        private const ushort CONFIGURATION = 0x3100;
        private const ushort INPUT_SIGNALS = 0x3101;
        private const ushort OUTPUT_SIGNALS = 0x3102;
        private const sbyte FREQUENCY_RESPONSE_MODE = -8;
        private const ushort ACQUIRING_BIT = 0x1000;
        private const ushort START_BIT = 0x0010;

        // Plant of the simulated axis: inertia, viscous friction, velocity and position loop bandwidths.
        private const double INERTIA = 0.001;
        private const double FRICTION = 0.01;
        private const double VELOCITY_BANDWIDTH = 2 * Math.PI * 50;
        private const double POSITION_BANDWIDTH = 2 * Math.PI * 20;
        private const double POSITION_DAMPING = 0.7;
        private const double VELOCITY_BIAS_BANDWIDTH = 2 * Math.PI * 200;
        // Delay of the excitation output, seen as a phase of the input spectrum.
        private const double EXCITATION_DELAY = 0.00025;

        private readonly SimNode m_node;
        private bool m_startBit;
        // Bit 12 means other things in other modes: only the bit set here is taken back here.
        private bool m_acquiring;

        public SimFrequencyResponse(SimNode node)
        {
            m_node = node;
        }

        /// <summary>
        /// To be called after every write to the node, by SDO or PDO.
        /// </summary>
        public void OnWritten(ushort index, byte sub, byte[] data)
        {
            if (index == 0x6040 && sub == 0 && data.Length >= 2)
            {
                OnControlWord(BitConverter.ToUInt16(data, 0));
            }
        }

        private void OnControlWord(ushort controlWord)
        {
            if (!m_node.HasObject(CONFIGURATION))
            {
                return;
            }
            SimObject modeObj = m_node.GetObject(0x6061, 0);
            SimObject statusObj = m_node.GetObject(0x6041, 0);
            if (modeObj == null || statusObj == null || statusObj.Value.Length < 2)
            {
                return;
            }

            ushort status = BitConverter.ToUInt16(statusObj.Value, 0);
            bool operationEnabled = (status & 0x6F) == 0x27;
            bool inMode = (sbyte)modeObj.Value[0] == FREQUENCY_RESPONSE_MODE;
            bool startBit = (controlWord & START_BIT) != 0;
            bool startEdge = startBit && !m_startBit;
            m_startBit = startBit;

            if (inMode && operationEnabled && startBit)
            {
                if (startEdge)
                {
                    Measure();
                    status |= ACQUIRING_BIT;
                    m_acquiring = true;
                }
            }
            else if (m_acquiring)
            {
                status &= unchecked((ushort)~ACQUIRING_BIT);
                m_acquiring = false;
            }
            m_node.SetValue(0x6041, 0, BitConverter.GetBytes(status));
        }

        /// <summary>
        /// Fills 0x3101 (U) and 0x3102 (Y = G·U) with one REAL32 real and imaginary part per
        /// configured frequency.
        /// </summary>
        private void Measure()
        {
            ushort count = BitConverter.ToUInt16(Value(CONFIGURATION, 1, 2), 0);
            byte[] frequencyBytes = Value(CONFIGURATION, 2, 0);
            byte mode = Value(CONFIGURATION, 3, 1)[0];
            float amplitude = BitConverter.ToSingle(Value(CONFIGURATION, 4, 4), 0);
            bool adaptive = Value(CONFIGURATION, 5, 1)[0] != 0;
            bool velocityBias = Value(CONFIGURATION, 6, 1)[0] != 0;

            int points = Math.Min(count, frequencyBytes.Length / 4);
            List<byte> input = new List<byte>();
            List<byte> output = new List<byte>();
            double firstFrequency = points > 0 ? BitConverter.ToSingle(frequencyBytes, 0) : 1;
            for (int i = 0; i < points; i++)
            {
                double frequency = BitConverter.ToSingle(frequencyBytes, i * 4);
                double omega = 2 * Math.PI * frequency;
                // Adaptive amplitude rises with the frequency, as the plant's gain falls.
                double magnitude = adaptive && firstFrequency > 0 ? amplitude * Math.Sqrt(frequency / firstFrequency) : amplitude;
                Complex u = Complex.FromPolarCoordinates(magnitude, -omega * EXCITATION_DELAY);
                Complex y = Plant(mode, velocityBias, omega) * u;
                AddPoint(input, u);
                AddPoint(output, y);
            }
            m_node.SetValue(INPUT_SIGNALS, 0, input.ToArray());
            m_node.SetValue(OUTPUT_SIGNALS, 0, output.ToArray());
        }

        /// <summary>
        /// Mode 0 (torque): velocity over torque of the axis, 1/(J·s + B). Mode 1 (velocity): the
        /// closed velocity loop, a first order low pass. Mode 2 (positioning): the closed position
        /// loop, a second order low pass. An excitation on the velocity loop (bias 1) adds the
        /// velocity loop's own low pass.
        /// </summary>
        private static Complex Plant(byte mode, bool velocityBias, double omega)
        {
            Complex s = new Complex(0, omega);
            Complex g;
            switch (mode)
            {
                case 0:
                    g = 1 / (INERTIA * s + FRICTION);
                    break;
                case 1:
                    g = VELOCITY_BANDWIDTH / (s + VELOCITY_BANDWIDTH);
                    break;
                default:
                    g = POSITION_BANDWIDTH * POSITION_BANDWIDTH / (s * s + 2 * POSITION_DAMPING * POSITION_BANDWIDTH * s + POSITION_BANDWIDTH * POSITION_BANDWIDTH);
                    break;
            }
            if (velocityBias)
            {
                g *= VELOCITY_BIAS_BANDWIDTH / (s + VELOCITY_BIAS_BANDWIDTH);
            }
            return g;
        }

        private static void AddPoint(List<byte> bytes, Complex value)
        {
            bytes.AddRange(BitConverter.GetBytes((float)value.Real));
            bytes.AddRange(BitConverter.GetBytes((float)value.Imaginary));
        }

        /// <summary>
        /// The value of an object, at least minLength bytes long (zero padded).
        /// </summary>
        private byte[] Value(ushort index, byte sub, int minLength)
        {
            SimObject obj = m_node.GetObject(index, sub);
            byte[] value = obj != null ? obj.Value : new byte[0];
            if (value.Length < minLength)
            {
                byte[] padded = new byte[minLength];
                Array.Copy(value, padded, value.Length);
                value = padded;
            }
            return value;
        }
    }
}
