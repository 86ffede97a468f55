/*
 * Wraps a read of one typed object dictionary entry as an IOperation; Perform asks the given bus
 * to read the entry with the stored timeout.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
	internal class ReadOperation<T> : IOperation
	{
		private ObjectDictionaryEntry<T> m_ode;

		private DateTime m_timestamp;

		private int m_timeout;

		public ODEBasic Ode => m_ode;

		public DateTime Timestamp => m_timestamp;

		/// <summary>
		/// 2, the same as for writes, unlike the 0 of reset and update operations and the -1 of PDO
		/// sends.
		/// </summary>
		public int TimeDelay => 2;

		public int Timeout
		{
			get
			{
				return m_timeout;
			}
			set
			{
				m_timeout = value;
			}
		}

		public ReadOperation(ObjectDictionaryEntry<T> ode, DateTime timestamp, int timeout = 0)
		{
			m_ode = ode;
			m_timestamp = timestamp;
			Timeout = timeout;
		}

		public void Perform(DeviceBus bus)
		{
			bus.Read(Ode, Timeout);
		}

		public override string ToString()
		{
			return $"Read<{typeof(T).Name}> {m_ode}";
		}
	}
}
