/*
 * Holds the output values of one device as raw bytes per object multiplexer, optionally guarding
 * every access with a monitor chosen at construction. SetValue(object) converts each supported
 * value to bytes and passes them to SetValue(byte[]). That method stores or replaces the entry, or
 * removes it when given null. Values and TryGetValue read under the same lock.
 */
using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo;
using System.Text;
using System.Threading;

namespace Dorrevia.Toolbox.BusinessLogic.EC
{
	public class EcPdoOutValues : MarshalByRefObject, IPdoOutValues
	{
		private readonly object m_syncLock;

		private bool Sync
		{
			get
			{
				return (m_syncLock != null);
			}
		}

		/// <summary>
		/// Gives an empty instance with the same locking choice; stored values are not copied.
		/// </summary>
		public IPdoOutValues CreateNewInstance()
		{
			if (m_syncLock == null)
			{
				return new EcPdoOutValues(false);
			}
			return new EcPdoOutValues(true);
		}

		private Dictionary<ODMultiplexer, byte[]> m_values = new Dictionary<ODMultiplexer, byte[]>();

		public EcPdoOutValues(bool sync)
		{
			if (sync)
			{
				m_syncLock = new object();
			}
		}

		/// <summary>
		/// Set the output value of an object directory entry
		/// </summary>
		public void SetValue(ODMultiplexer ode, object value)
		{
			if (value == null)
			{
				SetValue(ode, (byte[])null);
				return;
			}
			// Numbers use BitConverter, so their byte order follows the machine, and strings
			// become UTF-8. Any other type, such as double or bool, is ignored and leaves the
			// stored value unchanged.
			Type type = value.GetType();

			if (type == typeof(byte))
			{
				SetValue(ode, new byte[] { (byte)value });
				return;
			}
			if (type == typeof(SByte))
			{
				SetValue(ode, new byte[] { (byte)(SByte)value });
				return;
			}
			if (type == typeof(Int16))
			{
				SetValue(ode, BitConverter.GetBytes((Int16)value));
				return;
			}
			if (type == typeof(UInt16))
			{
				SetValue(ode, BitConverter.GetBytes((UInt16)value));
				return;
			}
			if (type == typeof(Int32))
			{
				SetValue(ode, BitConverter.GetBytes((Int32)value));
				return;
			}
			if (type == typeof(UInt32))
			{
				SetValue(ode, BitConverter.GetBytes((UInt32)value));
				return;
			}
			if (type == typeof(float))
			{
				SetValue(ode, BitConverter.GetBytes((float)value));
				return;
			}
			if (type == typeof(Int64))
			{
				SetValue(ode, BitConverter.GetBytes((Int64)value));
				return;
			}
			if (type == typeof(UInt64))
			{
				SetValue(ode, BitConverter.GetBytes((UInt64)value));
				return;
			}
			if (type == typeof(string))
			{
				SetValue(ode, Encoding.UTF8.GetBytes((string)value));
				return;
			}
			if (type == typeof(byte[]))
			{
				SetValue(ode, (byte[])value);
				return;
			}
		}

		public void SetValue(ODMultiplexer ode, byte[] value)
		{
			try
			{
				Lock();
				if (value == null)
				{
					if (m_values.ContainsKey(ode))
					{
						m_values.Remove(ode);
					}
				}
				else
				{
					if (m_values.ContainsKey(ode))
					{
						// The array is stored as given, so later changes by the caller show in the
						// stored value.
						m_values[ode] = value;
					}
					else
					{
						m_values.Add(ode, value);
					}
				}
			}
			finally 
			{
				Unlock();
			}
		}

		/// <summary>
		/// Get all the output values of this device as multiplexed object values
		/// </summary>
		public IEnumerable<KeyValuePair<ODMultiplexer, byte[]>> Values
		{
			get
			{
				bool useSyncLock = false;
				try
				{
					// Because this is an iterator, the lock is taken on the first MoveNext and
					// held until the enumeration ends or the enumerator is disposed; an abandoned,
					// undisposed enumeration keeps it held.
					useSyncLock = Lock();
					foreach (var kvp in m_values)
					{
						yield return kvp;
					}
				}
				finally
				{
					if (useSyncLock)
					{
						Unlock();
					}
				}
			}
		}

		public bool TryGetValue(ODMultiplexer mux, out byte[] value)
		{
			// Reads under the lock.
			bool useSyncLock = false;
			try
			{
				useSyncLock = Lock();
				return m_values.TryGetValue(mux, out value);
			}
			finally
			{
				if (useSyncLock)
				{
					Unlock();
				}
			}
		}

		internal bool Lock()
		{
			if (Sync)
			{
				Monitor.Enter(m_syncLock);
				return true;
			}
			return false;
		}

		internal void Unlock()
		{
			if (Sync)
			{
				try
				{
					// Exit throws when the calling thread does not hold the lock; that exception
					// is swallowed here.
					Monitor.Exit(m_syncLock);
				}
				catch
				{
					// we cannot check, so we just have to swallow
				}
			}
		}
	}
}
