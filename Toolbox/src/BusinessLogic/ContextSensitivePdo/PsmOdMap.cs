/*
 * Supplies the PDO layout for PSM devices from a fixed RPDO part, a fixed TPDO part and two RPDO
 * context selectors, choosing between the selectors by the SelectedContext in the RPDO fixed part.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo
{
	class PsmOdMap : CsOdMap
	{
		private ContextSelector m_context_0x00 = ContextSelectors.Psm.Rpdo.Context_0x00.Clone();
		private ContextSelector m_context_0x01 = ContextSelectors.Psm.Rpdo.Context_0x01.Clone();

		private ContextSelectors.Psm.PsmRpdoFixedPart m_rpdoFixedPart = new ContextSelectors.Psm.PsmRpdoFixedPart();
		private ContextSelectors.Psm.PsmTpdoFixedPart m_tpdoFixedPart = new ContextSelectors.Psm.PsmTpdoFixedPart();

		internal static PsmOdMap Create(PsmDevice device)
		{
			// Yields null for a null device or one whose type is not Psm, and the caller has to
			// handle that case.
			if ((device == null) ||
				(device.DeviceType != enumDeviceType.Psm))
			{
				return null;
			}

			return new PsmOdMap(device);
		}

		private PsmOdMap(PsmDevice device)
		{
			m_device = device;
		}

		public override void FinishInit(Device device) { }

		public override ContextSelector RpdoFixedPart
		{
			get
			{
				return m_rpdoFixedPart;
			}
		}

		public override ContextSelector RPdoContext
		{
			get
			{
				// Only 0x01 selects the second selector; 0x00 and every unknown value return the
				// 0x00 selector.
				switch (m_rpdoFixedPart.SelectedContext)
				{
					case 0x00:
						return m_context_0x00;
					case 0x01:
						return m_context_0x01;
					default:
						return m_context_0x00;
				}
			}
		}

		public override ContextSelector TpdoFixedPart
		{
			get
			{
				return m_tpdoFixedPart;
			}
		}

		protected override void DisposeSpecific() { }
	}
}
