/*
 * Turns a device into an upper-case type name, and refines a generic drive into a subtype read
 * from its firmware application code.
 */
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.ExtensionSet1.DeviceBackup
{
    public class Util
    {
        public static string GetDeviceType(Device device)
        {
            string t = device.DeviceType.ToString().ToUpper();
            if (t == "DRIVE")
            {
                // Only bits 8–11 of the code are compared, so 0x1534 masks to 0x500 and gives DSD;
                // unmatched drives stay DRIVE.
                switch (device.FirmwareVersion.ApplicationTypeCode & 0xF00)
                {
                    case 0x300:
                        t = "ISD";
                        break;
                    case 0x500:
                        t = "DSD";
                        break;
                    case 0x800:
                        t = "SDM";
                        break;
                    case 0xA00:
                        t = "IGD";
                        break;
                }
            }
            return t.ToUpper();
        }
    }
}
