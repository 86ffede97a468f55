/*
 * Operation that stores a value into an object dictionary entry without bus traffic: Perform
 * passes the value and the offline, device-read and PDO flags to the entry's UpdateValue and
 * ignores the bus. The constructor rejects a null entry with ArgumentException, and the time delay
 * is 0.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
	internal class UpdateValueOperation<T> : IOperation
	{
		private ObjectDictionaryEntry<T> m_ode;

		private DateTime m_timestamp;

		private bool m_offline;

		private bool m_pdo;

		private bool m_isDeviceRead;

		/// <summary>
		/// Settable after construction; Perform applies whatever value it holds at that moment.
		/// </summary>
		public T Value
		{
			get;
			set;
		}

		public UpdateValueOperation(ObjectDictionaryEntry<T> ode, T value, DateTime timestamp, bool offline, bool isDeviceRead, bool pdo)
		{
			if (ode == null)
			{
				throw new ArgumentException();
			}
			m_ode = ode;
			Value = value;
			m_timestamp = timestamp;
			m_offline = offline;
			m_pdo = pdo;
			m_isDeviceRead = isDeviceRead;
		}

		public ODEBasic Ode => m_ode;

		public DateTime Timestamp => m_timestamp;

		public int TimeDelay => 0;

		public void Perform(DeviceBus bus)
		{
			m_ode.UpdateValue(Value, m_offline, m_isDeviceRead, m_pdo);
		}

		public override string ToString()
		{
			return $"Update<{typeof(T).Name}> {m_ode}<-{Value}";
		}
	}
}
