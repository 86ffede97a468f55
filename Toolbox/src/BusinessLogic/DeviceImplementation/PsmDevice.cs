/*
 * Models a Psm device with no device-specific info and no bus configuration data. It ignores NMT
 * state changes and has nothing extra to dispose of.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.DeviceImplementation
{
    /// <summary>
    /// Every override here is empty or returns empty or null, so all behaviour comes from the
    /// Device base class.
    /// </summary>
    public class PsmDevice : Device
    {
        protected override string SpecificInfo
        {
            get { return string.Empty; }
        }

        public PsmDevice(byte id, FirmwareVersion firmwareVersion) : base(enumDeviceType.Psm, id, firmwareVersion)
        { }

        protected override object ConfigData(enumBusType busType)
        {
            return null;
        }

        protected override void OnNmtStateChanged(NmtStateChangedEventArgs e)
        {
            //Do nothing
        }

        protected override void DisposeImpl()
        {
        }
    }
}
