/*
 * Supplies the PDO layout for SAB devices, which have fixed RPDO and TPDO parts but no
 * context-dependent RPDO part.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo
{
	class SabOdMap : CsOdMap
	{
		private ContextSelectors.Sab.SabRpdoFixedPart m_fixedPart = new ContextSelectors.Sab.SabRpdoFixedPart();
		private ContextSelectors.Sab.SabTpdoFixedPart m_tpdoFixedPart = new ContextSelectors.Sab.SabTpdoFixedPart();

		internal static SabOdMap Create(SabDevice device)
		{
			// Returns null for a null device or a device whose type is not Sab.
			if ((device == null) ||
				(device.DeviceType != enumDeviceType.Sab))
			{
				return null;
			}

			return new SabOdMap(device);
		}

		private SabOdMap(SabDevice device)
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
				// There are no SAB context selectors, so this is Empty whatever the fixed part
				// holds.
				return ContextSelector.Empty;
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
