/*
 * Operation that resets one object dictionary entry to its default value; Perform acts on the
 * entry itself and ignores the bus it is given.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
	internal class ResetValueOperation : IOperation
	{
		private ODEBasic m_ode;

		private DateTime m_timestamp;

		public ResetValueOperation(ODEBasic ode, DateTime timestamp)
		{
			m_ode = ode;
			m_timestamp = timestamp;
		}

		public ODEBasic Ode => m_ode;

		public DateTime Timestamp => m_timestamp;

		public int TimeDelay => 0;

		public void Perform(DeviceBus bus)
		{
			m_ode.ResetToDefaultValue();
		}

		public override string ToString()
		{
			return $"Reset {m_ode}";
		}
	}
}
