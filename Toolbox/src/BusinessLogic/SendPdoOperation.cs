/*
 * Operation that sends a prepared message to the bus's device through the BusManager singleton; it
 * has no entry, so Ode is null and TimeDelay is -1.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
	internal class SendPdoOperation : IOperation
	{
		public Message Message
		{
			get;
			private set;
		}

		public SendPdoOperation(Message msg, DateTime timestamp)
		{
			Message = msg;
			Timestamp = timestamp;
		}

		public ODEBasic Ode => null;

		public DateTime Timestamp
		{
			get;
			private set;
		}

		public int TimeDelay => -1;

		public void Perform(DeviceBus bus)
		{
			BusManager.Instance.SendMessage(bus.DeviceId, Message);
		}

		public override string ToString()
		{
			// Defers to object's ToString, which gives the type name.
			return base.ToString();
		}
	}
}
