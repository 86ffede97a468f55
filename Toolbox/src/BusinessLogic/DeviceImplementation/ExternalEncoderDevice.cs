/*
 * Models an encoder device that ignores NMT state changes and supplies configuration data only
 * when it sits on an EPL bus.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.DeviceImplementation
{
    public class ExternalEncoderDevice : Device
    {
        protected override string SpecificInfo
        {
            get { return string.Empty; }
        }

        public ExternalEncoderDevice(byte id, FirmwareVersion fwVer) : base(enumDeviceType.Encoder, id, fwVer)
        { 
        }

        protected override object ConfigData(enumBusType busType)
        {
            if(busType == enumBusType.EplBus)
            {
                // On EPL the configuration data is the boxed int 173; every other bus gets null.
                return 173;
            }
            return null;
        }

        protected override void DisposeImpl()
        {

        }

        protected override void OnNmtStateChanged(NmtStateChangedEventArgs e)
        {
            //Do nothing
        }
    }
}
