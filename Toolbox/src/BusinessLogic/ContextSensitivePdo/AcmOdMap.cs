/*
 * Supplies the context-sensitive PDO map for an ACM device: a fixed RPDO part, a fixed TPDO part
 * and two RPDO context selectors. RPdoContext exposes one of the two selectors, chosen by the
 * context the fixed RPDO part currently selects. Instances come only from the Create factory,
 * which refuses anything that is not an ACM device. This class adds no setup or teardown of its
 * own.
 */
using Dorrevia.Toolbox.BusinessLogic.AcmControl;
using Dorrevia.Toolbox.BusinessLogic.ContextSelectors;
using Dorrevia.Toolbox.BusinessLogic.ContextSelectors.Acm;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo
{
    internal class AcmOdMap : CsOdMap
    {
        private ContextSelector m_context_0x00 = ContextSelectors.Acm.Rpdo.Context_0x00.Clone();
        private ContextSelector m_context_0x01 = ContextSelectors.Acm.Rpdo.Context_0x01.Clone();

        private ContextSelectors.Acm.AcmRpdoFixedPart m_rpdoFixedPart = new ContextSelectors.Acm.AcmRpdoFixedPart();
        public override ContextSelector RpdoFixedPart
        {
            get { return m_rpdoFixedPart; }
        }
        public override ContextSelector RPdoContext
        {
            get
            {
                // Example: a SelectedContext of 1 yields the 0x01 selector. A value of 0, or any
                // value other than 0 and 1, yields the 0x00 selector.
                switch (m_rpdoFixedPart.SelectedContext)
                {
                    case 0:
                        return m_context_0x00;
                    case 1:
                        return m_context_0x01;
                    default:
                        return m_context_0x00;
                }
            }
        }

        private ContextSelectors.Acm.AcmTpdoFixedPart m_tpdoFixedPart = new ContextSelectors.Acm.AcmTpdoFixedPart();
        public override ContextSelector TpdoFixedPart
        {
            get { return m_tpdoFixedPart; }
        }

        /// <summary>
        /// Returns null instead of throwing when the device is missing or its DeviceType is not
        /// Acm, so callers must check the result.
        /// </summary>
        internal static AcmOdMap Create(DeviceImplementation.AcmDevice device)
        {
            if (device == null || device.DeviceType != enumDeviceType.Acm)
                return null;

            return new AcmOdMap(device);
        }

        private AcmOdMap(DeviceImplementation.AcmDevice device)
        {
            m_device = device;
        }

        public override void FinishInit(Device device)
        {
        }

        protected override void DisposeSpecific()
        {
        }
    }
}
