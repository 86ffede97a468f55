/*
 * Extension methods for firmware download over CAN. One writes a fixed value to object 0x5FFF to
 * request monitor mode. The other two build raw 8-byte frames, a command frame on identifier 0x7F8
 * and a data frame on 0x7F9, and send them through a CCANopen interface. The send helpers log a
 * failed send and return false instead of throwing.
 */
using System;
using CANopen;
using CanApi2;
using Dorrevia.Toolbox.BusinessLogic.GuideValueProviders;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload {
    internal static class Extensions {
        public static bool SwitchIntoMonitorMode(this Device device) {
            var result = device.WriteSync(new ODMultiplexer(0x5FFF), 0xDE7924AD);
            // Both 0 and 0x05040000 count as entering monitor mode, and any other result gives
            // false.
            var monitoring = result == 0x00 || result == 0x05040000;
            return monitoring;
        }

        public static bool SendDownloadCmd(this CCANopen canOpenInterface, FirmwareCommandCode cmdCode, ushort cmdInfo,
                                           uint ptr) {
            var message = new TCANMsg();
            // Frame layout: bytes 0-1 hold the command code, 2-3 the command info and 4-7 the
            // pointer, each in BitConverter's host byte order.
            var cc = BitConverter.GetBytes((ushort)cmdCode);
            var ci = BitConverter.GetBytes(cmdInfo);
            var p = BitConverter.GetBytes(ptr);
            message.ID = 0x7F8;
            message.Data = new byte[8];
            message.Len = 8;
            cc.CopyTo(message.Data, 0);
            ci.CopyTo(message.Data, 2);
            p.CopyTo(message.Data, 4);
            var returnValue = canOpenInterface.sendMessage(message);
            if (returnValue != 0) {
                StandardOutput.WriteLine(Dorrevia.Toolbox.OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Error sending download command {0}. This indicates a connection problem between the device and the Toolbox. The returned error code is {1}.", cmdCode.ToString(), returnValue.ToString("X"));
                return false;
            }
            return true;
        }

        public static bool SendDataMessage(this CCANopen canOpenInterface, byte[] data, byte len) {
            var message = new TCANMsg();
            message.ID = 0x7F9;
            message.Len = len;
            message.Data = new byte[8];
            // data must fit the 8-byte buffer, or CopyTo throws. Bytes past data's length stay 0,
            // and Len comes from the caller rather than from data's length.
            data.CopyTo(message.Data, 0);
            var returnValue = canOpenInterface.sendMessage(message);
            if (returnValue != 0) {
                StandardOutput.WriteLine(Dorrevia.Toolbox.OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Error sending a download data message. This indicates a connection problem between the device and the Toolbox. The returned error code is 0x{0}", returnValue.ToString("X"));
                return false;
            }
            return true;
        }
    }
}
