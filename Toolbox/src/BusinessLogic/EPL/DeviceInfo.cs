/*
 * Holds identity data for one device on a PLC network, keeping text fields and the MAC address as
 * raw byte arrays. Read-only properties turn those arrays into trimmed ASCII strings or a
 * dash-separated hex MAC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dorrevia.Toolbox.BusinessLogic.EPL {
    /// <summary>
    /// структура с информацией об устройстве в сети ПЛК
    /// </summary>
    public struct DeviceInfo {
        public UInt32 deviceType;
        public Byte[] manufactDevName;
        public Byte[] manufactHwVers;
        public Byte[] manufactSwVers;
        public UInt32 vendorId;
        public UInt32 productCode;
        public UInt32 revisionNr;
        public UInt32 serialNr;
        public UInt32 nodeId;
        public Byte[] hostName;
        public Byte[] macAddress; //unsigned byte array of length 6

        /// <summary>
        /// конвертирует byte[] в string
        /// </summary>
        public string manufactDevNameString {
            // NUL padding is replaced by spaces so that Trim can strip it, so bytes "CPU\0\0"
            // become "CPU".
            get { return (new ASCIIEncoding()).GetString(manufactDevName).Replace('\0', ' ').Trim(); }
        }

        public string manufactHwVersString {
            get { return (new ASCIIEncoding()).GetString(manufactHwVers).Replace('\0', ' ').Trim(); }
        }

        public string manufactSwVersString {
            get { return (new ASCIIEncoding()).GetString(manufactSwVers).Replace('\0', ' ').Trim(); }
        }

        public string hostNameString {
            get { return (new ASCIIEncoding()).GetString(hostName).Replace('\0', ' ').Trim(); }
        }

        public string macAddressString {
            get {
                StringBuilder sb = new StringBuilder();
                // Only the first six bytes are read, so a shorter array throws
                // IndexOutOfRangeException. Each byte is written as two uppercase hex digits, such
                // as 0x0A as "0A".
                for (int i = 0; i < 6; i++) {
                    sb.Append(macAddress[i].ToString("X2"));
                    sb.Append('-');
                }

                // For six bytes this leaves "AA-BB-CC-DD-EE-FF".
                sb.Remove(sb.Length - 1, 1); // remove last '-'
                return sb.ToString();
            }
        }
    }
}
