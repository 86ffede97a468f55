/*
 * Holds a 16-bit configuration word for two analog user inputs as sixteen bools and exposes its
 * fields as properties. Each input has a three-bit function code, a three-bit debounce count and
 * one polarity bit, with input 1 in bits 0–7 and input 2 in bits 8–15. The constructor and
 * ReadODValue unpack a ushort into the bits, the properties read and write slices of them, and
 * ToOdValue packs them back. Bits 6 and 14 have no property but pass unchanged from ReadODValue to
 * ToOdValue.
 */
using System;
using System.Collections;
using System.Text;


namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.HomingControl
{
    public class DualAnalogUserInputsConfig
    {
        #region Construction and member variables

        public int BitCount { get { return 16; } }

        /// <summary>
        /// Index 0 is the least significant bit of the word; the array is created once in the
        /// constructor and overwritten in place by ReadODValue.
        /// </summary>
        private bool[] m_bits;

        public bool this[int index]
        {
            get
            {
                // Only the upper bound is tested here; a negative index is rejected by the array
                // access itself, which also throws IndexOutOfRangeException.
                if (index >= BitCount)
                {
                    throw new IndexOutOfRangeException();
                }

                return m_bits[index];
            }
            set
            {
                if (index >= BitCount)
                {
                    throw new IndexOutOfRangeException();
                }

                m_bits[index] = value;
            }
        }

        #endregion

        #region Properties

        public FunctionInput FunctionInput1
        {
            get
            {
                // BitArray places the three bools in bits 0–2 of the first byte, so the copied
                // byte lies in 0–7; for example true, false, true gives 5.
                BitArray array = new BitArray(new bool[]{ m_bits[0],
                                                          m_bits[1],
                                                          m_bits[2] });
                byte[] b = new byte[1];
                array.CopyTo(b, 0);

                // The raw 0–7 code is cast without a range check, so a code with no named
                // FunctionInput member still comes back as that number.
                return ((FunctionInput)b[0]);
            }
            set
            {
                // Only the low three bits of the value are kept; higher bits are dropped.
                BitArray array = new BitArray(new byte[] { (byte)value });

                m_bits[0] = array[0];
                m_bits[1] = array[1];
                m_bits[2] = array[2];
            }
        }

        public byte DebounceCount1
        {
            get
            {
                BitArray array = new BitArray(new bool[]{ m_bits[3],
                                                          m_bits[4],
                                                          m_bits[5] });
                byte[] b = new byte[1];
                array.CopyTo(b, 0);

                return b[0];
            }
            set
            {
                // A count above 7 wraps: setting 9 (binary 1001) stores 1, 0, 0 and reads back as
                // 1.
                BitArray array = new BitArray(new byte[] { value });

                m_bits[3] = array[0];
                m_bits[4] = array[1];
                m_bits[5] = array[2];
            }
        }

        public byte PolarityInput1
        {
            get
            {
                return (byte)(m_bits[7] == false ? 0 : 1);
            }
            set
            {
                // Any nonzero value, such as 2 or 255, sets the bit, so it reads back as 1.
                m_bits[7] = (value == 0 ? false : true);
            }
        }

        /// <summary>
        /// Input 2 repeats the input 1 layout eight bits higher: function in bits 8–10, debounce in
        /// 11–13 and polarity in 15.
        /// </summary>
        public FunctionInput FunctionInput2
        {
            get
            {
                BitArray array = new BitArray(new bool[]{ m_bits[8],
                                                          m_bits[9],
                                                          m_bits[10] });
                byte[] b = new byte[1];
                array.CopyTo(b, 0);

                return ((FunctionInput)b[0]);
            }
            set
            {
                BitArray array = new BitArray(new byte[] { (byte)value });

                m_bits[8] = array[0];
                m_bits[9] = array[1];
                m_bits[10] = array[2];
            }
        }

        public byte DebounceCount2
        {
            get
            {
                BitArray array = new BitArray(new bool[]{ m_bits[11],
                                                          m_bits[12],
                                                          m_bits[13] });
                byte[] b = new byte[1];
                array.CopyTo(b, 0);

                return b[0];
            }
            set
            {
                BitArray array = new BitArray(new byte[] { value });

                m_bits[11] = array[0];
                m_bits[12] = array[1];
                m_bits[13] = array[2];
            }
        }

        public byte PolarityInput2
        {
            get
            {
                return (byte)(m_bits[15] == false ? 0 : 1);
            }
            set
            {
                m_bits[15] = (value == 0 ? false : true);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The array is allocated before unpacking because ReadODValue copies into the existing
        /// array.
        /// </summary>
        public DualAnalogUserInputsConfig(ushort value)
        {
            m_bits = new bool[BitCount];

            ReadODValue(value);
        }

        public void ReadODValue(ushort value)
        {
            // GetBytes here and ToUInt16 in ToOdValue use the same byte order, so a value
            // round-trips unchanged; for example 0x8081 sets bits 0, 7 and 15, giving
            // FunctionInput1 = 1, PolarityInput1 = 1 and PolarityInput2 = 1.
            BitArray array = new BitArray(BitConverter.GetBytes(value));
            m_bits.Initialize();
            // The BitArray holds exactly 16 bits, so every element of m_bits is overwritten and
            // nothing from the previous value survives.
            array.CopyTo(m_bits, 0);
        }

        public UInt16 ToOdValue()
        {
            BitArray array = new BitArray(m_bits);

            // BitCount / 8 gives the 2 bytes that ToUInt16 needs.
            byte[] data = new byte[BitCount / 8];
            array.CopyTo(data, 0);

            return BitConverter.ToUInt16(data, 0);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Lists input 2 before input 1, each as polarity, debounce count and function, which
        /// follows the fields from the high bit down.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Homing Switch Config: {0}|{1}|{2}|{3}|{4}|{5}",
                                 this.PolarityInput2.ToString(),
                                 this.DebounceCount2.ToString(),
                                 this.FunctionInput2.ToString(),
                                 this.PolarityInput1.ToString(),
                                 this.DebounceCount1.ToString(),
                                 this.FunctionInput1.ToString());
        }

        #endregion
    }
}
