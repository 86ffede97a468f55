/*
 * Represents an EBox node on the CANopen bus as a Device subclass. When the device goes online it
 * checks that the network baud rate and the product code match the stored configuration. It sets
 * the device clock by sending raw PDO frames addressed to the COB-ID held in object 0x1400
 * sub-index 1, so that value must be available before either setter can send. Bus configuration
 * data, NMT state handling and disposal need no device-specific work.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.OutputWindow;
using CANopen;

namespace Dorrevia.Toolbox.BusinessLogic.DeviceImplementation
{
    public class EBoxDevice : Device
    {

        /// <summary>
        /// Points the base class at object 0x1014 sub-index 0, the standard CANopen COB-ID EMCY
        /// entry; a new multiplexer is built on each read.
        /// </summary>
        protected internal override ODMultiplexer EmcyCobIdAddress
        {
            get
            {
                return new ODMultiplexer(0x1014, 0);
            }
        }

        protected override string SpecificInfo
        {
            get { return string.Empty; }
        }

        internal EBoxDevice(byte id, FirmwareVersion firmwareVersion)
            : base(enumDeviceType.EBox, id, firmwareVersion)
        {
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, returning false with a
        /// high-level error message. The baud rate is compared locally before any bus traffic; then
        /// the product code is read from the device and compared with the offline value.
        /// </summary>
        internal override bool PerformDeviceChecks()
        {
            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel,
                "{0} [ID={1}] performing device checks on GoOnline", DeviceType, ID);

            uint errorCode = 0;
            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "{0} [ID={1}] checking baud rate...", DeviceType, ID);
            if (BusManager.Instance.CurrentBaudRate != this.BaudRate)
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0} [ID={1}]: The required baud rate does not match the baud rate of the network", DeviceType, ID);
                return false;
            }

            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "{0} [ID={1}] checking product code...", DeviceType, ID);
            ODMultiplexer prodCodeMuxer = new ODMultiplexer(0x1018, 2);
            ODEBasic offlineProdCodeEntry;
            this.TryGetParameter(prodCodeMuxer, out offlineProdCodeEntry);
            // The offline product code comes from this device's stored parameter set, object
            // 0x1018 sub-index 2, the product code entry of the standard identity object.
            uint offlineProdCode = (offlineProdCodeEntry as ObjectDictionaryEntry<uint>).Value;

            uint onlineProdCode;
            errorCode = ReadSync(prodCodeMuxer, out onlineProdCode);
            // Any nonzero error code from the read is reported as the device being unreachable,
            // not as a mismatch.
            if (errorCode != 0)
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0} [ID={1}] is unreachable.", DeviceType, ID);
                return false;
            }

            if (onlineProdCode != offlineProdCode)
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0} [ID={1}] Product code check failed.", DeviceType, ID);
                return false;
            }

            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "{0} [ID={1}] checking firmware version...", DeviceType, ID);
            errorCode = ReadSync(new ODMultiplexer(0x4000, 1), out ushort onlineFirmwareVersionMinor);

            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "{0} [ID={1}] Product code check passed", DeviceType, ID);
            return true;
        }

        protected override object ConfigData(enumBusType busType)
        {
            //Not applicable
            return null;
        }

        protected override void OnNmtStateChanged(NmtStateChangedEventArgs e)
        {
        }

        public bool SetTime(byte hh, byte mm, byte ss)
        {
            // The frame's CAN ID is the current value of object 0x1400 sub-index 1, the first
            // receive PDO's COB-ID; if that value cannot be obtained, nothing is sent and false is
            // returned.
            if (TryGetCurrentValue(new ODMultiplexer(0x1400, 1), out uint index))
            {
                CanApi2.TCANMsg tcMsg = new CanApi2.TCANMsg
                {
                    Data = new byte[8],
                    Len = 6,
                    ID = index
                };
                // Six bytes are sent: byte 0 selects the time command, byte 1 stays zero, and
                // bytes 2 to 4 carry the values without range checks, so SetTime(13, 5, 0) sends
                // 0B 00 0D 05 00 00.
                tcMsg.Data[0] = 0x0B; // Time command PDO mapped object 
                tcMsg.Data[2] = hh; // Hours 
                tcMsg.Data[3] = mm; // Minutes 
                tcMsg.Data[4] = ss; // Seconds

                Message msg = new Message
                {
                    data = tcMsg
                };
                // True means only that the frame was handed to SendPdo, not that the device
                // accepted it.
                SendPdo(msg);
                return true;
            }
            return false;
        }

        public bool SetDate(byte year, byte month, byte day, byte weekDay)
        {
            if (TryGetCurrentValue(new ODMultiplexer(0x1400, 1), out uint index))
            {
                CanApi2.TCANMsg tcMsg = new CanApi2.TCANMsg
                {
                    Data = new byte[8],
                    Len = 6,
                    ID = index
                };
                // Same layout as SetTime, except that byte 0 selects the date command and byte 5
                // carries the weekday, the last byte that Len 6 sends; the values are passed
                // through without range checks.
                tcMsg.Data[0] = 0x0C; // Date command PDO mapped object 
                tcMsg.Data[2] = year; // Year 
                tcMsg.Data[3] = month; // Month 
                tcMsg.Data[4] = day; // Day
                tcMsg.Data[5] = weekDay; // Weekday

                Message msg = new Message
                {
                    data = tcMsg
                };
                SendPdo(msg);
                return true;
            }
            return false;
        }

        protected override void DisposeImpl()
        {
        }
    }
}
