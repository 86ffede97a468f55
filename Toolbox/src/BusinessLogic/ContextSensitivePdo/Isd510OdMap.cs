/*
 * Builds the context-sensitive PDO layout for qualifying drive devices from a fixed RPDO part, a
 * fixed TPDO part and several RPDO context selectors, of which one is active at a time. The
 * SelectedContext held in the RPDO fixed part decides which selector RPdoContext returns, so the
 * context follows whatever that part currently holds.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo
{
	internal class Isd510OdMap : CsOdMap
	{
		private ContextSelector m_context_0x00 = ContextSelectors.Isd510.Rpdo.Context_0x00.Clone();
		private ContextSelector m_context_0x01 = ContextSelectors.Isd510.Rpdo.Context_0x01.Clone();
		private ContextSelector m_context_0x02 = ContextSelectors.Isd510.Rpdo.Context_0x02.Clone();
		private ContextSelector m_context_0x04 = ContextSelectors.Isd510.Rpdo.Context_0x04.Clone();
		private ContextSelector m_context_0xB = ContextSelectors.Isd510.Rpdo.Context_0xB.Clone();
		private ContextSelector m_context_0xC = ContextSelectors.Isd510.Rpdo.Context_0xC.Clone();

		private ContextSelectors.Isd510.Isd510RpdoFixedPart m_fixedPart = new ContextSelectors.Isd510.Isd510RpdoFixedPart();
		private ContextSelectors.Isd510.Isd510TpdoFixedPart m_tPdoFixedPart = new ContextSelectors.Isd510.Isd510TpdoFixedPart();

		internal static Isd510OdMap Create(DriveDevice device)
		{
			// Returns null instead of throwing when the device is null, is not a drive, or its
			// firmware's product family is below 3, so callers must check the result.
			if ((device == null) ||
				(device.DeviceType != enumDeviceType.Drive) ||
				(ApplicationTypes.ProductFamily(device.FirmwareVersion.ApplicationTypeCode) < 3))
			{
				return null;
			}

			return new Isd510OdMap(device);
		}

		private Isd510OdMap(DriveDevice device)
		{
			m_device = device;
		}

		public override void FinishInit(Device device) { }

		public override ContextSelector RpdoFixedPart
		{
			get
			{
				return m_fixedPart;
			}
		}
		public override ContextSelector RPdoContext
		{
			get
			{
				// Contexts 0x01, 0x02, 0x04, 0x0B and 0x0C map to their own selectors; any other
				// value, such as 0x03, falls back to the 0x00 selector.
				switch (m_fixedPart.SelectedContext)
				{
					case 0x01:
						return m_context_0x01;
					case 0x02:
						return m_context_0x02;
					case 0x04:
						return m_context_0x04;
					case 0x0B:
						return m_context_0xB;
					case 0x0C:
						return m_context_0xC;
					default:
						return m_context_0x00;
				}
			}
		}

		public override ContextSelector TpdoFixedPart
		{
			get
			{
				return m_tPdoFixedPart;
			}
		}

		protected override void DisposeSpecific() { }
	}
}
