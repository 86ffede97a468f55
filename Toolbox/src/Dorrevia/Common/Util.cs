/*
 * Builds an upper-case label from a device's type, and refines a drive into a narrower label using
 * its firmware application type code.
 */
using System;

namespace Dorrevia.Common
{
    class Util
    {
        public static string GetDeviceType(Toolbox.BusinessLogic.Device device)
        {
            string deviceName = device.DeviceType.ToString().ToUpper();
            // Only drives get refined. Any other type returns its enum name in upper case.
            if (deviceName == "DRIVE")
            {
                // Only bits 8 to 11 of the code are kept. For example, 0x0512 & 0xF00 gives 0x500,
                // which yields "DSD". Values that match no case leave the label as "DRIVE".
                switch (device.FirmwareVersion.ApplicationTypeCode & 0xF00)
                {
                    case 0x300:
                        deviceName = "ISD";
                        break;
                    case 0x500:
                        deviceName = "DSD";
                        break;
                    case 0x800:
                        deviceName = "SDM";
                        break;
                    case 0xA00:
                        deviceName = "IGD";
                        break;
                }
            }
            return deviceName.ToUpper();
        }
    }
}
