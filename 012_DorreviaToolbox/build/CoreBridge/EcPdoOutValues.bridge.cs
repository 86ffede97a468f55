// Temporary build bridge (helper "core"): the PDO value stores Device.UpdateViaPdo fills, until
// src/BusinessLogic/EC/EcPdoOutValues.cs compiles; Removes.Core.props
// then drops this file.
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo;

namespace Dorrevia.Toolbox.BusinessLogic.EC
{
    public class EcPdoOutValues : IPdoOutValues
    {
        private readonly Dictionary<ODMultiplexer, byte[]> m_values = new Dictionary<ODMultiplexer, byte[]>();
        public EcPdoOutValues(bool sync) { }
        public IEnumerable<KeyValuePair<ODMultiplexer, byte[]>> Values { get { return m_values; } }
        public bool TryGetValue(ODMultiplexer mux, out byte[] value) { return m_values.TryGetValue(mux, out value); }
        public void SetValue(ODMultiplexer mux, byte[] value) { m_values[mux] = value; }
        public IPdoOutValues CreateNewInstance() { return new EcPdoOutValues(false); }
    }
}
