/*
 * Holds outgoing byte payloads keyed by ODMultiplexer, with lookup, update and a factory for
 * another instance.
 */
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo
{
    public interface IPdoOutValues
    {
        IEnumerable<KeyValuePair<ODMultiplexer, byte[]>> Values { get; }
        bool TryGetValue(ODMultiplexer mux, out byte[] value);
        void SetValue(ODMultiplexer mux, byte[] value);
        IPdoOutValues CreateNewInstance();
    }
}
