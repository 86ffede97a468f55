/*
 * Packs a 16-bit trace control word into one bool per bit and exposes its bit fields as typed
 * properties. Instances come only from the static Parse or from GetCopy, because the constructor
 * is private. ParseValue replaces all 16 bits, ParseStatusValue replaces only the upper byte, and
 * ToValue packs the bits back into a ushort. On a little-endian host, 0x8203 sets bits 0, 1, 9 and
 * 15, which reads as ChannelCount 3, MultipleTraceCount 1 and Acquiring true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    internal class TraceControlFlags
    {
        /// <summary>
        /// Element i holds bit i of the word, so bit 0 is the least significant bit; every property
        /// reads or writes a fixed slice of this array.
        /// </summary>
        private bool[] m_bitArray = new bool[16];

        /// <summary>
        /// Private, so callers must go through Parse, which always fills all 16 bits.
        /// </summary>
        private TraceControlFlags()
        { }

        /// <summary>
        /// BitConverter.GetBytes follows host byte order, and BitArray numbers bits from bit 0 of
        /// the first byte, so on a little-endian host element i equals bit i of flagsVal.
        /// </summary>
        public void ParseValue(ushort flagsVal)
        {
            var bitArrayTemp = new BitArray(BitConverter.GetBytes(flagsVal));
            bitArrayTemp.CopyTo(this.m_bitArray, 0);
        }

        /// <summary>
        /// Only the high byte is copied, into elements 8 to 15, so mode, slope, task level and
        /// channel count from the last full parse are kept.
        /// </summary>
        public void ParseStatusValue(ushort flagsVal)
        {
            var bytes = BitConverter.GetBytes(flagsVal);
            var bitArrayTemp = new BitArray(new byte[] { bytes[1] });
            bitArrayTemp.CopyTo(this.m_bitArray, 8);
        }

        /// <summary>
        /// Reverses ParseValue: 16 bools pack into exactly two bytes, which are read back in host
        /// byte order.
        /// </summary>
        public ushort ToValue()
        {
            var bitArrayTemp = new BitArray(this.m_bitArray);
            var arrBytes = new byte[2];
            bitArrayTemp.CopyTo(arrBytes, 0);
            return BitConverter.ToUInt16(arrBytes, 0);
        }

        public static TraceControlFlags Parse(ushort flagsVal)
        {
            var instance = new TraceControlFlags();
            instance.ParseValue(flagsVal);
            return instance;
        }

        public static ushort ToValue(TraceControlFlags flags)
        {
            return flags.ToValue();
        }

        /// <summary>
        /// Clears Acquiring (15), DataReady (14) and HasTriggered (8), and leaves all other bits as
        /// they are.
        /// </summary>
        public void ResetStatusValues()
        {
            this.m_bitArray[15] = false;
            this.m_bitArray[14] = false;
            this.m_bitArray[8] = false;
        }

        public bool Acquiring
        {
            get { return this.m_bitArray[15]; }
        }

        public bool DataReady
        {
            get { return this.m_bitArray[14]; }
        }

        /// <summary>
        /// A 4-bit field in bits 9 to 12, with bit 9 as the least significant bit, so it ranges
        /// from 0 to 15.
        /// </summary>
        public ushort MultipleTraceCount
        {
            get
            {
                ushort count = 0;
                for (byte c = 0; c < 4; c++)
                {
                    count |= (ushort)(this.m_bitArray[9 + c] ? (1 << c) : (0 << c));
                }
                return count;
            }
            set
            {
                ushort count = value;
                // Only the low four bits of the value are stored, so setting 17 stores 1.
                for (byte c = 0; c < 4; c++)
                {
                    this.m_bitArray[9 + c] = (count & (ushort)(1 << c)) > 0;
                }
            }
        }

        public bool HasTriggered
        {
            get { return this.m_bitArray[8]; }
        }

        public byte Mode
        {
            get
            {
                if (this.m_bitArray[7]) //free run bit
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            // Values other than 0 and 1 leave bit 7 unchanged.
            set
            {
                if (value == 0)  //triggered mode
                {
                    this.m_bitArray[7] = false;
                }
                if (value == 1)  //free-run mode
                {
                    this.m_bitArray[7] = true;
                }
            }
        }

        public TriggerSlope TriggerSlope
        {
            get
            {
                if (!this.m_bitArray[6])
                {
                    return TriggerSlope.Falling;
                }
                else
                {
                    return TriggerSlope.Rising;
                }
            }
            set
            {
                // Any value other than 0 counts as rising.
                if ((ushort)value == 0)  //falling
                {
                    this.m_bitArray[6] = false;
                }
                else
                {
                    this.m_bitArray[6] = true;
                }
            }
        }

        /// <summary>
        /// Bits 4 and 5 form a two-bit code: 00 is TableAngle, 01 (bit 4 set) is RealTime, 10 (bit
        /// 5 set) is Fast, and 11 is SlowTask.
        /// </summary>
        public TaskLevel TaskLevel
        {
            get
            {
                if (!this.m_bitArray[4] && !this.m_bitArray[5])
                {
                    return TaskLevel.TableAngle;
                }
                else if (this.m_bitArray[4] && !this.m_bitArray[5])
                {
                    return TaskLevel.RealTime;
                }
                else if (!this.m_bitArray[4] && this.m_bitArray[5])
                {
                    return TaskLevel.Fast;
                }
                else
                {
                    return TaskLevel.SlowTask;
                }
            }
            set
            {
                switch (value)
                {
                    case TaskLevel.TableAngle:
                        this.m_bitArray[4] = false;
                        this.m_bitArray[5] = false;
                        break;

                    case TaskLevel.RealTime:
                        this.m_bitArray[4] = true;
                        this.m_bitArray[5] = false;
                        break;

                    case TaskLevel.Fast:
                        this.m_bitArray[4] = false;
                        this.m_bitArray[5] = true;
                        break;

                    case TaskLevel.SlowTask:
                        this.m_bitArray[4] = true;
                        this.m_bitArray[5] = true;
                        break;

                    // A value outside the four named levels leaves both bits unchanged.
                    default:
                        break;
                }
            }
        }

        public byte ChannelCount
        {
            get
            {
                //isolate the bits and return them as a single byte (value [0;8])
                var bits = new bool[4];
                // Bits 0 to 3 become the low four bits of a single byte, so the result can be
                // anything from 0 to 15 if the word was parsed from outside.
                for (int i = 0; i < 4; i++)
                {
                    bits[i] = this.m_bitArray[i];
                }
                var ba = new BitArray(bits);
                var bytes = new byte[1];
                ba.CopyTo(bytes, 0);
                return bytes[0];
            }
            set
            {
                if (value > 8) return; //illegal value

                // Only bits 0 to 3 of the value are copied, so 8 sets just bit 3.
                var ba = new BitArray(BitConverter.GetBytes((short)value));

                for (int i = 0; i < 4; i++)
                {
                    this.m_bitArray[i] = ba.Get(i);
                }
            }
        }

        /// <summary>
        /// The array is cloned, so changes to the copy do not affect this instance.
        /// </summary>
        public TraceControlFlags GetCopy()
        {
            return new TraceControlFlags
            {
                m_bitArray = this.m_bitArray.Clone() as bool[],
            };
        }
    }
}
