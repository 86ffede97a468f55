/*
 * Operation that writes a value to one object dictionary entry through the bus passed to Perform,
 * with a time delay of 2 like reads. A null entry is rejected at construction, so Perform can rely
 * on it.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
	internal class WriteOperation<T> : IOperation
	{
		private ObjectDictionaryEntry<T> m_ode;

		private DateTime m_timestamp;

		/// <summary>
		/// Settable after construction; Perform writes the value held at that moment.
		/// </summary>
		public T Value
		{
			get;
			set;
		}

		public ODEBasic Ode => m_ode;

		public DateTime Timestamp => m_timestamp;

		public int TimeDelay => 2;

		public WriteOperation(ObjectDictionaryEntry<T> ode, T value, DateTime timestamp)
		{
			if (ode == null)
			{
				throw new ArgumentNullException("The object dictionary entry can not be null.");
			}
			m_ode = ode;
			Value = value;
			m_timestamp = timestamp;
		}

		public void Perform(DeviceBus bus)
		{
			bus.Write(Ode, Value);
		}

		public override string ToString()
		{
			return $"Write<{typeof(T).Name}> {m_ode}<-{Value}";
		}
	}
}
