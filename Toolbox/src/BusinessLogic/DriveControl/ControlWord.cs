/*
 * Holds a fixed number of bits, 16 by default, and converts them to bytes, a 16-bit value or a bus
 * message. ToMessage packs the bytes into the output process data for the active or given bus
 * type, under object 0x6040.
 */
using Dorrevia.Toolbox.BusinessLogic.EPL;
using Dorrevia.Toolbox.BusinessLogic.EC;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System;
using System.Collections;
using System.Text;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    internal class ControlWord : IControlWord
    {
        protected bool[] m_bits;

        public int BitCount { get; private set; }

        public ControlWord() : this(16) { }

        /// <summary>
        /// Protected so derived words can choose another width; GetBytes emits BitCount / 8 bytes.
        /// </summary>
        protected ControlWord(int bitCount)
        {
            BitCount = bitCount;
            m_bits = new bool[bitCount];
        }

        public Message ToMessage()
        {
            return ToMessage(BusManager.Instance.CurrentBusType);
        }

        public Message ToMessage(enumBusType busType)
        {
            switch (busType)
            {
                case enumBusType.EplBus:
                    Message msgEpl = new Message();
                    EplPdoOutValues eplValues = new EplPdoOutValues();
                    eplValues.SetValue(new ODMultiplexer(0x6040), GetBytes());
                    msgEpl.data = eplValues;

                    return msgEpl;
                case enumBusType.EtherCATBus:
                    Message msgEc = new Message();
                    EcPdoOutValues ecValues = new EcPdoOutValues(false);
                    ecValues.SetValue(new ODMultiplexer(0x6040), GetBytes());
                    msgEc.data = ecValues;

                    return msgEc;
                // Other bus types get a new Message whose data is left unset.
                default:
                    return new Message();
            }
        }

        public bool this[int index]
        {
            get
            {
                // Only the upper bound is checked here; a negative index fails on the array access
                // with the same exception type.
                if (index >= BitCount)
                    throw new IndexOutOfRangeException();

                return this.m_bits[index];
            }
            set
            {
                if (index >= BitCount)
                    throw new IndexOutOfRangeException();

                this.m_bits[index] = value;
            }
        }

        public byte[] GetBytes()
        {
            // BitArray puts bit 0 into the lowest bit of byte 0, so 16 bits become two bytes, low
            // byte first.
            BitArray argArray = new BitArray(this.m_bits);
            byte[] targetArray = new byte[this.m_bits.Length / 8];
            argArray.CopyTo(targetArray, 0);
            return targetArray;
        }

        public ushort ToODValue()
        {
            // Needs at least two bytes. Example: bits 0 to 3 set gives bytes {0x0F, 0x00}, read as
            // 15 on a little-endian host.
            return BitConverter.ToUInt16(GetBytes(), 0);
        }

        public void CopyTo(bool[] array)
        {
            // The target must hold at least BitCount entries.
            m_bits.CopyTo(array, 0);
        }

        public void ReadODValue(ushort value)
        {
            var argArray = new BitArray(BitConverter.GetBytes(value));
            m_bits.Initialize();
            // Copies all 16 bits of the value, so m_bits needs at least 16 entries; for example,
            // 0x0086 sets bits 1, 2 and 7.
            argArray.CopyTo(this.m_bits, 0);
        }
    }
}
