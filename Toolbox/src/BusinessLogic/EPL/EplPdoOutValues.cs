/*
 * Holds the outgoing process data values of one PDO set as raw byte arrays keyed by ODMultiplexer.
 * Typed values go through the object overload, which turns them into bytes and passes them on to
 * the byte[] overload, the only place that stores or removes entries. Readers get the stored bytes
 * through Values or TryGetValue. CreateNewInstance gives an empty object of the same kind rather
 * than a copy. Deriving from MarshalByRefObject makes it cross application domain boundaries by
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.BusinessLogic.EPL
{
    internal class EplPdoOutValues : MarshalByRefObject, IPdoOutValues
    {
        /// <summary>
        /// One byte array per multiplexer; a key is absent when no value is set for it.
        /// </summary>
        private Dictionary<ODMultiplexer, byte[]> m_values = new Dictionary<ODMultiplexer, byte[]>();

        /// <summary>
        /// Chooses the conversion by the exact runtime type, so a boxed enum or a double matches no
        /// branch and leaves the stored value unchanged. Numbers use BitConverter's platform byte
        /// order, e.g. (ushort)0x1234 becomes {0x34, 0x12} on a little-endian host. Strings become
        /// UTF-8 without a terminator, e.g. "AB" becomes {0x41, 0x42}.
        /// </summary>
        public void SetValue(ODMultiplexer ode, object value)
        {
            if (value == null)
            {
                // A null value removes the entry instead of storing anything.
                SetValue(ode, (byte[])null);
                return;
            }
            Type t = value.GetType();
            if (t == typeof(byte))
            {
                SetValue(ode, new byte[] { (byte)value });
            }
            else if (t == typeof(sbyte))
            {
                SetValue(ode, new byte[] { (byte)(sbyte)value });
            }
            else if (t == typeof(short))
            {
                SetValue(ode, BitConverter.GetBytes((short)value));
            }
            else if (t == typeof(ushort))
            {
                SetValue(ode, BitConverter.GetBytes((ushort)value));
            }
            else if (t == typeof(int))
            {
                SetValue(ode, BitConverter.GetBytes((int)value));
            }
            else if (t == typeof(uint))
            {
                SetValue(ode, BitConverter.GetBytes((uint)value));
            }
            else if (t == typeof(float))
            {
                SetValue(ode, BitConverter.GetBytes((float)value));
            }
            else if (t == typeof(long))
            {
                SetValue(ode, BitConverter.GetBytes((long)value));
            }
            else if (t == typeof(ulong))
            {
                SetValue(ode, BitConverter.GetBytes((ulong)value));
            }
            else if (t == typeof(string))
            {
                SetValue(ode, Encoding.UTF8.GetBytes((string)value));
            }
            else if (t == typeof(byte[]))
            {
                SetValue(ode, (byte[])value);
            }
        }

        /// <summary>
        /// Stores the array reference as given, so later changes the caller makes to that array
        /// show through. Null removes the key, and a missing key is not an error.
        /// </summary>
        public void SetValue(ODMultiplexer ode, byte[] value)
        {
            if (value == null)
            {
                if (m_values.ContainsKey(ode)) m_values.Remove(ode);
            }
            else
            {
                if (m_values.ContainsKey(ode)) m_values[ode] = value;
                else m_values.Add(ode, value);
            }
        }

        /// <summary>
        /// Enumerated lazily over the live dictionary, so calling SetValue while a caller is still
        /// iterating makes Dictionary throw InvalidOperationException.
        /// </summary>
        public IEnumerable<KeyValuePair<ODMultiplexer, byte[]>> Values
        {
            get
            {
                foreach (var item in m_values)
                {
                    yield return item;
                }
            }
        }

        public bool TryGetValue(ODMultiplexer mux, out byte[] value)
        {
            return m_values.TryGetValue(mux, out value);
        }

        public IPdoOutValues CreateNewInstance()
        {
            return new EplPdoOutValues();
        }

    }
}
