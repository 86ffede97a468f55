/*
 * Addresses an object dictionary entry by index and subindex with value equality, so separately
 * built multiplexers for the same address match in dictionaries, in Equals and with ==.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Address of an object dictionary entry: index and subindex. Two multiplexers with the same
    /// index and subindex are equal, so they can be used as dictionary keys.
    /// </summary>
    [Serializable]
    public class ODMultiplexer
    {
        private ushort m_index;
        private byte m_subindex;

        public ODMultiplexer(ushort index)
            : this(index, 0)
        {
        }

        public ODMultiplexer(ushort index, byte subindex)
        {
            m_index = index;
            m_subindex = subindex;
        }

        public ushort Index
        {
            get { return m_index; }
            // Index and Subindex are settable and feed the hash, so a multiplexer changed while it
            // is a dictionary key is no longer found under it.
            set { m_index = value; }
        }

        public byte Subindex
        {
            get { return m_subindex; }
            set { m_subindex = value; }
        }

        public override bool Equals(object obj)
        {
            ODMultiplexer other = obj as ODMultiplexer;
            if (other == null)
            {
                return false;
            }
            return m_index == other.m_index && m_subindex == other.m_subindex;
        }

        public static bool operator ==(ODMultiplexer left, ODMultiplexer right)
        {
            // Null only equals null; otherwise Equals decides, so any non-null left side compared
            // with null gives false.
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(ODMultiplexer left, ODMultiplexer right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            // The index sits above the 8-bit subindex, so distinct addresses never share a hash;
            // e.g. 0x4041:0x00 gives 0x404100.
            return (m_index << 8) | m_subindex;
        }

        public override string ToString()
        {
            // E.g. index 0x4040 subindex 0 prints 0x4040:0x00.
            return string.Format("0x{0:X4}:0x{1:X2}", m_index, m_subindex);
        }
    }
}
