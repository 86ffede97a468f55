using System;
using System.Linq;
using System.Text;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload {
    /// <summary>Data Record in an Intel Hex format file.</summary>
    internal class IntelHexLine {
        /// <summary>Start code such that all hex format lines starts the same way: colon.</summary>
        public const char START_CODE = ':';

        /// <summary>Initializes a new instance of the <see cref="IntelHexLine" /> class.</summary>
        /// <param name="address">The address.</param>
        /// <param name="recordType">Type of the record.</param>
        /// <param name="data">The data.</param>
        public IntelHexLine(ushort address, RecordType recordType, params byte[] data) {
            Address = address;
            RecordType = recordType;
            Data = data;
        }

        /// <summary>Gets the byte count.</summary>
        /// <value>The number of bytes in the data part of the line.</value>
        public byte ByteCount {
            get { return (byte)Data.Length; }
        }

        /// <summary>Gets the byte count as a hex format.</summary>
        public string ByteCountHex {
            get { return ByteCount.ToString("X2"); }
        }

        /// <summary>Gets the address.</summary>
        /// <value>The address.</value>
        public ushort Address { get; set; }

        /// <summary>Gets the address as a hex format string.</summary>
        public string AddressHex {
            get {
                // The bytes are little endian; the string starts with the most significant byte.
                var addr_bytes = BitConverter.GetBytes(Address);
                // The address is written high byte first, as the hex format requires.
                var addr_str = string.Format("{0}{1}", addr_bytes[1].ToString("X2"), addr_bytes[0].ToString("X2"));
                return addr_str;
            }
        }

        /// <summary>Gets the type of the record.</summary>
        public RecordType RecordType { get; set; }

        /// <summary>Record type as string representation..</summary>
        /// <value>The type of the record string.</value>
        public string RecordTypeString {
            get { return ((byte)RecordType).ToString("D2"); }
        }

        /// <summary>Gets the data.</summary>
        public byte[] Data { get; set; }

        /// <summary>Gets the data part of the record as a hex format string.</summary>
        public string DataHex {
            get {
                var bld = new StringBuilder();
                // The bytes are written swapped in pairs to match the swapped order from Parse. An
                // odd trailing byte is written last as is.
                for (var i = 1; i < Data.Length; i += 2) {
                    bld.Append(Data[i].ToString("X2"));
                    bld.Append(Data[i - 1].ToString("X2"));
                }
                if (Data.Length % 2 == 1) {
                    bld.Append(Data[Data.Length - 1].ToString("X2"));
                }
                return bld.ToString();
            }
        }

        /// <summary>Gets the checksum.</summary>
        public byte Checksum {
            get {
                var addr = BitConverter.GetBytes(Address);
                // The sum runs in a uint and only its low byte counts, so overflow past 255 does
                // not matter.
                var checksum = (uint)((uint)ByteCount + addr[0] + addr[1] + (byte)RecordType);
                for (var i = 0; i < Data.Length; i++) {
                    checksum += Data[i];
                }
                // The checksum is the two's complement of the rest
                checksum = 0x100 - checksum;
                return (byte)checksum;
            }
        }

        /// <summary>Gets the checksum as a hex format string.</summary>
        public string ChecksumHex {
            get { return Checksum.ToString("X2"); }
        }

        /// <summary>Returns a string that represents the current object.</summary>
        public override string ToString() {
            var builder = new StringBuilder();
            builder.Append(START_CODE);
            builder.Append(ByteCountHex);
            builder.Append(AddressHex);
            builder.Append(RecordTypeString);
            builder.Append(DataHex);
            builder.Append(ChecksumHex);
            return builder.ToString();
        }

        /// <summary>Parses the specified hex line as a <see cref="IntelHexLine" /> instance.</summary>
        /// <param name="line">The line.</param>
        public static IntelHexLine Parse(string line) {
            var lenString = line.Substring(0, 2);
            var bytes = Convert.ToByte(lenString, 16);
            var addrString = line.Substring(2, 4);
            var addr = Convert.ToUInt16(addrString, 16);
            var recTypeStr = line.Substring(6, 2);
            var recType = Convert.ToByte(recTypeStr, 16);
            // Substring throws when the line is shorter than the byte count given in the record.
            var dataString = line.Substring(8, bytes*2);
            var crcString = line.Substring(8 + (bytes*2), 2);
            var dataBuffer = new byte[bytes];
            // Each pair of bytes is swapped as it is stored, which turns the big-endian words in
            // the text into little-endian memory order. With an odd count the last byte is stored as is.
            for (var i = 1; i < bytes; i += 2) {
                dataBuffer[i - 1] = Convert.ToByte(dataString.Substring(2*i, 2), 16);
                dataBuffer[i] = Convert.ToByte(dataString.Substring(2*(i - 1), 2), 16);
            }
            if (bytes % 2 == 1) {
                dataBuffer[bytes - 1] = Convert.ToByte(dataString.Substring(2*(bytes - 1), 2), 16);
            }
            // The checksum is compared against the one computed from the record.
            var checkSum = Convert.ToByte(crcString, 16);
            var hexLine = new IntelHexLine(addr, (RecordType)recType, dataBuffer);
            if (hexLine.Checksum != checkSum) {
                throw new FormatException("Checksum mismatch in hex line.");
            }
            return hexLine;
        }
    }
}
