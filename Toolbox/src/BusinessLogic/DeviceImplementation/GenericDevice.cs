/*
 * Models a device of unknown type that always passes the firmware check. It can be built from an
 * existing device, taking over that device's ID, firmware version and bus.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl;

namespace Dorrevia.Toolbox.BusinessLogic.DeviceImplementation
{
    public class GenericDevice : Device
    {
        protected override string SpecificInfo
        {
            get { return string.Empty; }
        }

        public GenericDevice(byte id, FirmwareVersion firmwareVersion)
            : base(enumDeviceType.Unknown, id, firmwareVersion)
        {
        }
        public GenericDevice(Device dev)
            : base(enumDeviceType.Unknown, dev.ID, dev.FirmwareVersion)
        {
            // Assigns the source device's bus object by reference, so both devices use the same
            // bus instance.
            Bus = dev.Bus;
        }

        protected override object ConfigData(enumBusType busType)
        {
            return null;
        }

        protected override void OnNmtStateChanged(NmtStateChangedEventArgs e)
        {
        }

        protected override void DisposeImpl()
        {
        }

        internal override bool CheckForFirmwareVersion()
        {
            return true;
        }

        public FirmwareVersion ResolveFirmwareVersion()
        {
            // Returns FirmwareVersion as it stands after ReadFirmwareVersion has run against the
            // device.
            ReadFirmwareVersion();
            return this.FirmwareVersion;
        }
    }
}
