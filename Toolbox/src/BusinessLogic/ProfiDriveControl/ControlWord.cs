/*
 * Holds a 16-bit drive control word as an array of flags and converts it to and from the unsigned
 * 16-bit value exchanged with the device. The static preset properties set only bits 0 to 3, and
 * each access builds a new instance, so a caller can change the result without affecting anyone
 * else. GetBytes packs the flags into bytes, ToODValue turns those bytes into a number, and
 * ToMessage wraps that number. ReadODValue runs the reverse path, from a number back into the
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System.Collections;

namespace Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl
{
    public class ControlWord : IControlWord
    {
        /// <summary>
        /// Every preset sets flags 0 to 3 and leaves flags 4 to 15 false. On a little-endian
        /// machine, ToODValue of this one is 0.
        /// </summary>
        public static ControlWord S1Normal
        {
            get
            {
                return new ControlWord()
                {
                    [0] = false,
                    [1] = false,
                    [2] = false,
                    [3] = false
                };
            }
        }

        public static ControlWord S1FromS2
        {
            get
            {
                return new ControlWord()
                {
                    [0] = false,
                    [1] = false,
                    [2] = true,
                    [3] = false
                };
            }
        }

        public static ControlWord S1FromS3
        {
            get
            {
                return new ControlWord()
                {
                    [0] = true,
                    [1] = false,
                    [2] = true,
                    [3] = false
                };
            }
        }

        /// <summary>
        /// Flags 0, 2 and 3 are set, so on a little-endian machine ToODValue gives 1 + 4 + 8 = 13.
        /// </summary>
        public static ControlWord S1FromS4
        {
            get
            {
                return new ControlWord()
                {
                    [0] = true,
                    [1] = false,
                    [2] = true,
                    [3] = true
                };
            }
        }

        public static ControlWord S1FromS52
        {
            get
            {
                return new ControlWord()
                {
                    [0] = false,
                    [1] = false,
                    [2] = false,
                    [3] = true
                };
            }
        }

        public static ControlWord S1FromS51
        {
            get
            {
                return new ControlWord()
                {
                    [0] = false,
                    [1] = false,
                    [2] = true,
                    [3] = true
                };
            }
        }


        public static ControlWord S2Normal
        {
            get
            {
                return new ControlWord()
                {
                    [0] = false,
                    [1] = true,
                    [2] = true,
                    [3] = false
                };
            }
        }

        public static ControlWord S3Normal
        {
            get
            {
                return new ControlWord()
                {
                    [0] = true,
                    [1] = true,
                    [2] = true,
                    [3] = false
                };
            }
        }

        /// <summary>
        /// All of flags 0 to 3 are set, so on a little-endian machine ToODValue gives 15.
        /// </summary>
        public static ControlWord S4Normal
        {
            get
            {
                return new ControlWord()
                {
                    [0] = true,
                    [1] = true,
                    [2] = true,
                    [3] = true
                };
            }
        }

        public static ControlWord S51Normal
        {
            get
            {
                return new ControlWord()
                {
                    [0] = false,
                    [1] = true,
                    [2] = true,
                    [3] = true
                };
            }
        }

        public static ControlWord S52Normal
        {
            get
            {
                return new ControlWord()
                {
                    [0] = true,
                    [1] = true,
                    [2] = false,
                    [3] = true
                };
            }
        }


        /// <summary>
        /// Only flag 1 is set, so on a little-endian machine ToODValue gives 2.
        /// </summary>
        public static ControlWord S2QuickStop
        {
            get
            {
                return new ControlWord()
                {
                    [0] = false,
                    [1] = true,
                    [2] = false,
                    [3] = false
                };
            }
        }

        public static ControlWord S3QuickStop
        {
            get
            {
                return new ControlWord()
                {
                    [0] = true,
                    [1] = true,
                    [2] = false,
                    [3] = false
                };
            }
        }

        public static ControlWord S4QuickStop
        {
            get
            {
                return new ControlWord()
                {
                    [0] = true,
                    [1] = true,
                    [2] = false,
                    [3] = true
                };
            }
        }
        public static ControlWord S51QuickStop
        {
            get
            {
                return new ControlWord()
                {
                    [0] = false,
                    [1] = true,
                    [2] = false,
                    [3] = true
                };
            }
        }

        #region IControlWord, IWord members

        /// <summary>
        /// One flag per bit, with index 0 as the least significant bit of the numeric value. The
        /// constructor sizes it to BitCount.
        /// </summary>
        protected bool[] m_bits;

        /// <summary>
        /// Only the upper bound is checked here. A negative index is rejected by the array access
        /// itself, which throws the same IndexOutOfRangeException.
        /// </summary>
        public bool this[int index]
        {
            get
            {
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

        public int BitCount
        {
            get;
            private set;
        }

        /// <summary>
        /// The default width is 16 flags, which is what ToODValue and ReadODValue work with.
        /// </summary>
        public ControlWord() : this(16) { }

        /// <summary>
        /// Lets derived words choose a different number of flags.
        /// </summary>
        protected ControlWord(int bitCount)
        {
            this.BitCount = bitCount;
            m_bits = new bool[bitCount];
        }

        /// <summary>
        /// Copies all flags into the start of the given array, which must hold at least BitCount
        /// entries. Clone uses it to fill the new word's array.
        /// </summary>
        public void CopyTo(bool[] array)
        {
            m_bits.CopyTo(array, 0);
        }


        /// <summary>
        /// BitArray.CopyTo packs the flags least significant bit first, so flag 0 lands in bit 0 of
        /// byte 0 and flag 8 in bit 0 of byte 1. The result has BitCount / 8 bytes, so 16 flags
        /// give 2 bytes. For example, S3Normal (flags 0, 1 and 2) gives the bytes 0x07, 0x00.
        /// </summary>
        public byte[] GetBytes()
        {
            BitArray ba = new BitArray(m_bits);
            byte[] mResult = new byte[m_bits.Length / 8];
            ba.CopyTo(mResult, 0);

            return mResult;
        }

        /// <summary>
        /// BitConverter splits the value into two bytes in machine order, and BitArray spreads them
        /// over flags 0 to 15. On a little-endian machine flag i takes bit i of the value, so 13
        /// sets flags 0, 2 and 3, which is the inverse of ToODValue. The word needs at least 16
        /// flags.
        /// </summary>
        public void ReadODValue(ushort value)
        {
            BitArray ba = new BitArray(BitConverter.GetBytes(value));
            this.m_bits.Initialize();
            ba.CopyTo(this.m_bits, 0);
        }


        /// <summary>
        /// Both overloads build the same message, whose data is the number from ToODValue.
        /// </summary>
        public Message ToMessage(enumBusType busType)
        {
            return new Message()
            {
                data = this.ToODValue()
            };
        }

        public Message ToMessage()
        {
            return new Message()
            {
                data = this.ToODValue()
            };
        }

        /// <summary>
        /// Reads the first two bytes of GetBytes in machine byte order, so the word needs at least
        /// 16 flags.
        /// </summary>
        public ushort ToODValue()
        {
            return BitConverter.ToUInt16(GetBytes(), 0);
        }

        /// <summary>
        /// The copy always has 16 flags and its own array, so later changes to either word leave
        /// the other as it was.
        /// </summary>
        public ControlWord Clone()
        {
            ControlWord mResult = new ControlWord();
            CopyTo(mResult.m_bits);

            return mResult;
        }

        #endregion
    }
}
