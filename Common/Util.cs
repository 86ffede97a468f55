/*
 * Builds an uppercase device label, replacing the generic drive label with a more specific one
 * chosen by the firmware's application type code.
 */
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Common
{
	internal class Util
	{
		public static string GetDeviceType(Device device)
		{
			string text = device.DeviceType.ToString().ToUpper();
			if (text == "DRIVE")
			{
				// Only bits 8 to 11 count, so 0x1305 masks to 0x0300 and gives "ISD"; unmatched
				// codes keep "DRIVE".
				switch (device.FirmwareVersion.ApplicationTypeCode & 0x0F00)
				{
					case 0x0300:
						text = "ISD";
						break;
					case 0x0500:
						text = "DSD";
						break;
					case 0x0800:
						text = "SDM";
						break;
					case 0x0A00:
						text = "IGD";
						break;
				}
			}
			return text.ToUpper();
		}
	}
}
