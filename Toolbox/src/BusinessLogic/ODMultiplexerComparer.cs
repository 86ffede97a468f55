using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public class ODMultiplexerComparer : IEqualityComparer<ODMultiplexer>
    {
        bool IEqualityComparer<ODMultiplexer>.Equals(ODMultiplexer x, ODMultiplexer y)
        {
            // Check whether any of the compared objects is null.
            if (x == null) return false;
            if (y == null) return false;

            // Check whether the multiplexers' properties are equal.
            return x.Index == y.Index && x.Subindex == y.Subindex;
        }

        int IEqualityComparer<ODMultiplexer>.GetHashCode(ODMultiplexer obj)
        {
            // Uses the object's own hash. This must agree with the Index and Subindex equality, or
            // dictionaries keyed with this comparer will miss entries.
            return (obj.GetHashCode());
        }
    }
}
