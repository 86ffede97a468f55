/*
 * Supplies the context-sensitive PDO map for a DAM device, pairing fixed RPDO and TPDO parts with
 * two RPDO context selectors. RPdoContext reads the choice of selector from the fixed RPDO part on
 * every access, so changing SelectedContext switches the exposed selector without rebuilding the
 * map. The private constructor forces creation through Create, and the init and dispose hooks are
 * left empty.
 */
using Dorrevia.Toolbox.BusinessLogic.ContextSelectors;
using Dorrevia.Toolbox.BusinessLogic.ContextSelectors.Dam;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DamControl;

namespace Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo
{
    internal class DamOdMap : CsOdMap
    {
        private ContextSelector m_context_0x00 = ContextSelectors.Dam.Rpdo.Context_0x00.Clone();
        private ContextSelector m_context_0x01 = ContextSelectors.Dam.Rpdo.Context_0x01.Clone();

        private ContextSelectors.Dam.DamRpdoFixedPart m_rpdoFixedPart = new ContextSelectors.Dam.DamRpdoFixedPart();
        public override ContextSelector RpdoFixedPart
        {
            get { return m_rpdoFixedPart; }
        }
        public override ContextSelector RPdoContext
        {
            get
            {
                // Only 1 picks the 0x01 selector; 0 and every other value, for example 7, fall
                // back to the 0x00 selector.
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

        private ContextSelectors.Dam.DamTpdoFixedPart m_tpdoFixedPart = new ContextSelectors.Dam.DamTpdoFixedPart();
        public override ContextSelector TpdoFixedPart
        {
            get { return m_tpdoFixedPart; }
        }

        /// <summary>
        /// A null device, or one whose DeviceType is not Dam, gives null rather than an exception.
        /// </summary>
        internal static DamOdMap Create(DeviceImplementation.DamDevice device)
        {
            if (device == null || device.DeviceType != enumDeviceType.Dam)
                return null;

            return new DamOdMap(device);
        }

        private DamOdMap(DeviceImplementation.DamDevice device)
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
