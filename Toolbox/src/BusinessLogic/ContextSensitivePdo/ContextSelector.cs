using System.Collections.Generic;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Layout of one part of a context sensitive PDO: which objects it carries at which byte
    /// offset. A fixed part also carries the byte that selects the context of the variable part.
    /// </summary>
    public class ContextSelector
    {
        /// <summary>
        /// Layout without objects, for devices that have no such part.
        /// </summary>
        public static readonly ContextSelector Empty = new ContextSelector();

        internal struct Slot
        {
            public ODMultiplexer Multiplexer;
            public int Offset;
            public int Length;
        }

        private readonly List<Slot> m_slots = new List<Slot>();

        /// <summary>
        /// The objects of this part, in layout order.
        /// </summary>
        internal readonly List<ODMultiplexer> m_multiplexers = new List<ODMultiplexer>();

        public ContextSelector()
        {
            SelectorOffset = -1;
        }

        /// <summary>
        /// Context number this part stands for (variable parts), or the selected context (fixed
        /// parts).
        /// </summary>
        public byte SelectedContext { get; set; }

        /// <summary>
        /// Byte offset of the context selector in the PDO; -1 when this part carries none.
        /// </summary>
        public int SelectorOffset { get; protected set; }

        internal IEnumerable<Slot> Slots
        {
            get { return m_slots; }
        }

        protected ContextSelector Add(ushort index, byte subindex, int offset, int length)
        {
            var mux = new ODMultiplexer(index, subindex);
            m_slots.Add(new Slot { Multiplexer = mux, Offset = offset, Length = length });
            m_multiplexers.Add(mux);
            return this;
        }

        internal static ContextSelector Create(byte context, params int[][] slots)
        {
            var selector = new ContextSelector { SelectedContext = context };
            foreach (int[] slot in slots)
            {
                selector.Add((ushort)slot[0], (byte)slot[1], slot[2], slot[3]);
            }
            return selector;
        }

        public bool Contains(ODMultiplexer mux)
        {
            return m_multiplexers.Contains(mux);
        }

        /// <summary>
        /// Copy with the same layout that can be changed without touching this one.
        /// </summary>
        public ContextSelector Clone()
        {
            var clone = new ContextSelector { SelectedContext = SelectedContext, SelectorOffset = SelectorOffset };
            foreach (Slot slot in m_slots)
            {
                clone.Add(slot.Multiplexer.Index, slot.Multiplexer.Subindex, slot.Offset, slot.Length);
            }
            return clone;
        }

        internal bool ContainsAll(IEnumerable<ODMultiplexer> muxes)
        {
            return muxes.All(m => m_multiplexers.Contains(m));
        }
    }
}
