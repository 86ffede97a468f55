/*
 * Holds a 16-bit drive status word as an array of bits that can be read by index or through named
 * properties for individual flags. ReadODValue loads a raw ushort, keeps the number for equality
 * checks and splits it into bits. The indexer and the named properties then read or change single
 * bits. The protected constructor lets subclasses use a different bit count, which the indexer
 * checks against.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System.Collections;

namespace Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl
{
    /*
     * LSB 0 - 1 ready to switch on 
     * LSB 1 - 1 ready to operate
     * LSB 2 - 1 operation enabled
     * LSB 3 - 1 fault ?
     * LSB 4 - 1 coast stop
     * LSB 5 - 1 quick stop(1 == no quick stop)
     * LSB 6 - 1 switching on inhibited
     * LSB 7 - 1 warning
     * 
     * LSB 8 - manufacturer specific
     * LSB 9 - manufacturer specific
     * LSB 10 - manufacturer specific
     * LSB 11 - manufacturer specific
     * LSB 12 - manufacturer specific
     * LSB 13 - manufacturer specific
     * LSB 14 - 1 pulses enabled
     * LSB 15 - 0 sign of life
     * 
     *   message size 2 bytes 
     */
    
    public class StatusWord : IWord
    {
        

        #region internal stuff and inherited functions

        /// <summary>
        /// Raw value from the last ReadODValue. Setting bits through the indexer or the named
        /// properties does not update it, so Equals and EqualsValue compare only the value last
        /// read.
        /// </summary>
        private ushort m_value;
        protected bool[] m_bits;

        public bool this[int index]
        {
            get
            {
                // Only the upper bound is checked here; a negative index makes the array access
                // itself throw IndexOutOfRangeException.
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

        public StatusWord()
            : this(16)
        {

        }

        protected StatusWord(int bitCount)
        {
            BitCount = bitCount;
            m_bits = new bool[bitCount];
        }

        public void CopyTo(bool[] array)
        {
            m_bits.CopyTo(array, 0);
        }

        /// <summary>
        /// Example on a little-endian machine: 0x4027 gives the bytes 0x27 and 0x40, and BitArray
        /// numbers bits from the low bit of the first byte, so bits 0, 1, 2, 5 and 14 become true.
        /// CopyTo overwrites the first 16 entries, so none of those bits keeps a value from an
        /// earlier read.
        /// </summary>
        public void ReadODValue(ushort value)
        {
            m_value = value;
            BitArray ar = new BitArray(BitConverter.GetBytes(value));
            m_bits.Initialize();
            ar.CopyTo(m_bits, 0);
        }

        #endregion

        #region IMessage

        public Message ToMessage(enumBusType busType)
        {
            return default(Message);
        }

        public Message ToMessage()
        {
            return ToMessage(BusManager.Instance.CurrentBusType);
        }

        

        #endregion

        #region bit operations
        public bool Equals(StatusWord statusWord)
        {
            if (statusWord == null)
            {
                return false;
            }

            // A subclass instance with the same raw value is not equal, because the runtime types
            // must match exactly.
            return (statusWord.GetType() == this.GetType()) && (m_value == statusWord.m_value);
        }

        public bool EqualsValue<T>(T value)
        {
            if (value == null)
            {
                return false;
            }
            // The argument must be boxed as exactly UInt16. EqualsValue(5) passes an int and
            // returns false even when the raw value is 5, while EqualsValue((ushort)5) compares
            // the numbers.
            return (value.GetType() == typeof(UInt16)) && (m_value == Convert.ToUInt16(value));
        }
        #endregion

        #region Bit accessor methods
        /// <summary>
        /// The named accessors index the bit array directly at the positions from the layout
        /// comment above and skip the BitCount check that the indexer makes.
        /// </summary>
        public bool StatusSwitchingOnInhibited
        {
            get
            {
                return m_bits[6];
            }
            set
            {
                m_bits[6] = value;
            }
        }

        public bool StatusWarning
        {
            get
            {
                return m_bits[7];
            }
            set
            {
                m_bits[7] = value;
            }
        }

        public bool StatusReadyToSwitchOn
        {
            get
            {
                return m_bits[0];
            }
            set
            {
                m_bits[0] = value;
            }
        }

        public bool StatusReadyToOperate
        {
            get
            {
                return m_bits[1];
            }
            set
            {
                m_bits[1] = value;
            }
        }

        public bool StatusOperationEnabled
        {
            get
            {
                return m_bits[2];
            }
            set
            {
                m_bits[2] = value;
            }
        }

        public bool StatusCoastStop
        {
            get
            {
                return m_bits[4];
            }
            set
            {
                m_bits[4] = value;
            }
        }

        /// <summary>
        /// True means no quick stop is active, per the layout comment; ProfiDriveState tells its
        /// ramp and quick switching-off states apart by this bit.
        /// </summary>
        public bool StatusQuickStop
        {
            get
            {
                return m_bits[5];
            }
            set
            {
                m_bits[5] = value;
            }
        }

        public bool StatusPulsesEnabled
        {
            get
            {
                return m_bits[14];
            }
            set
            {
                m_bits[14] = value;
            }
        }
        #endregion
    }
}
