using System;

namespace Dorrevia.Toolbox.BusinessLogic.DeviceImplementation
{
    /// <summary>
    /// Designates DAM object device.
    /// </summary>
    public class DamDevice : Device
    {
        /// <summary>
        /// Specific information.
        /// </summary>
        protected override string SpecificInfo { get { return String.Empty; } }

        /// <summary>
        /// Constructor for DamDevice class.
        /// </summary>
        /// <param name="id"> Node ID</param>
        /// <param name="firmwareVersion"> Firmware version.</param>
        public DamDevice(byte id, FirmwareVersion firmwareVersion) : base(enumDeviceType.Dam, id, firmwareVersion)
        {
        }

        /// <summary>
        /// Provides no config data for this device.
        /// </summary>
        /// <param name="busType"> Designates the bus type.</param>
        /// <returns></returns>
        protected override object ConfigData(enumBusType busType)
        {
            // Returning null means no config data for any bus type, the same as AcmDevice.
            return null;
        }

        /// <summary>
        /// Carries out actions when NMT state of the device is changed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNmtStateChanged(NmtStateChangedEventArgs e)
        {
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        protected override void DisposeImpl()
        {
        }
    }
}
