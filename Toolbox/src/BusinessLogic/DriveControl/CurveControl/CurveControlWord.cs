/*
 * Packs a curve command into a 64-bit control word held in the inherited m_bits array: bits 0-15
 * hold the action, bits 16-31 the first parameter and bits 32-47 the second, each least
 * significant bit first. The constructor writes the three fields through private setters,
 * FromUInt64 splits a raw value into those fields, and ToUInt64 packs all 64 bits back into one
 * value. Example: action 1, parameter1 2 and parameter2 3 give 0x0000000300020001 on a
 * little-endian machine, with bits 48-63 clear, because BitConverter follows machine byte order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    internal class CurveControlWord : ControlWord
    {
        public static CurveControlWord FromUInt64(UInt64 value)
        {
            // Reads the three 16-bit fields from bytes 0-1, 2-3 and 4-5 of the value; bytes 6 and
            // 7 are dropped.
            byte[] bytes = BitConverter.GetBytes(value);
            return new CurveControlWord(
                (CurveControlWordAction)BitConverter.ToUInt16(bytes, 0),
                BitConverter.ToUInt16(bytes, 2),
                BitConverter.ToUInt16(bytes, 4)
                );
        }

        /// <summary>
        /// Copies out the 16 action bits; the setter throws ArgumentException for any array that is
        /// not exactly 16 long.
        /// </summary>
        private bool[] ActionBits
        {
            get
            {
                bool[] rstArray = new bool[16];
                for (int i = 0; i < 16; i++)
                {
                    rstArray[i] = m_bits[i];
                }
                return rstArray;
            }
            set
            {
                if (value.Length != 16)
                {
                    throw new System.ArgumentException();
                }
                value.CopyTo(m_bits, 0);
            }
        }

        public CurveControlWordAction Action
        {
            get
            {
                // BitArray.CopyTo fills only the first two bytes from the 16 bits, and ToUInt16
                // reads just those two, so the rest of the buffer stays unused.
                byte[] bytes = new byte[16];
                new BitArray(ActionBits).CopyTo(bytes, 0);
                return (CurveControlWordAction)BitConverter.ToUInt16(bytes, 0);
            }
            private set
            {
                // Writes the 16 bits of the value into m_bits 0-15, lowest bit first, and leaves
                // every other bit untouched.
                byte[] bytes = BitConverter.GetBytes((UInt16)value);
                new BitArray(bytes).CopyTo(m_bits, 0);
            }
        }

        private bool[] Parameter1Bits
        {
            get
            {
                bool[] rstArray = new bool[16];
                for (int i = 16; i < 32; i++)
                {
                    rstArray[i - 16] = m_bits[i];
                }
                return rstArray;
            }
            set
            {
                if (value.Length != 16)
                {
                    throw new System.ArgumentException();
                }
                value.CopyTo(m_bits, 16);
            }
        }

        public UInt16 Parameter1
        {
            get
            {
                byte[] bytes = new byte[16];
                new BitArray(Parameter1Bits).CopyTo(bytes, 0);
                return BitConverter.ToUInt16(bytes, 0);
            }
            private set
            {
                byte[] bytes = BitConverter.GetBytes((UInt16)value);
                new BitArray(bytes).CopyTo(m_bits, 16);
            }
        }

        private bool[] Parameter2Bits
        {
            get
            {
                bool[] rstArray = new bool[16];
                for (int i = 32; i < 48; i++)
                {
                    rstArray[i - 32] = m_bits[i];
                }
                return rstArray;
            }
            set
            {
                if (value.Length != 16)
                {
                    throw new System.ArgumentException();
                }
                value.CopyTo(m_bits, 32);
            }
        }

        public UInt16 Parameter2
        {
            get
            {
                byte[] bytes = new byte[16];
                new BitArray(Parameter2Bits).CopyTo(bytes, 0);
                return BitConverter.ToUInt16(bytes, 0);
            }
            private set
            {
                byte[] bytes = BitConverter.GetBytes((UInt16)value);
                new BitArray(bytes).CopyTo(m_bits, 32);
            }
        }

        public CurveControlWord(CurveControlWordAction action, UInt16 parameter1, UInt16 parameter2)
            : base(64)
        {
            this.Action = action;
            this.Parameter1 = parameter1;
            this.Parameter2 = parameter2;
        }

        public UInt64 ToUInt64()
        {
            // Converts all of m_bits into eight bytes, including bits 48-63, which no property
            // sets; BitArray.CopyTo throws if m_bits holds more than 64 entries.
            BitArray ba = new BitArray(this.m_bits);
            byte[] bytes = new byte[(64 / 8)];

            ba.CopyTo(bytes, 0);

            return BitConverter.ToUInt64(bytes, 0);
        }
    }
}
