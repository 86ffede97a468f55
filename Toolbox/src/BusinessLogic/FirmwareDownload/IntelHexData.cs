using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload {
    internal class IntelHexData {
        private List<IntelHexLine> m_lines;
        private ReadOnlyCollection<IntelHexLine> lines;

        /// <summary>Gets the filename of the image stored in this instance.</summary>
        public string Filename { get; private set; }

        private IntelHexData() {
        }

        /// <summary>Returns only the data from this file.</summary>
        public byte[] GetData() {
            var bytes = new List<byte>();
            foreach (var line in m_lines) {
                if (line.RecordType == RecordType.Data) {
                    bytes.AddRange(line.Data);
                }
            }
            return bytes.ToArray();
        }

        /// <summary>Gets the address of the first byte in the data.</summary>
        public uint GetCodeLow() {
            // Each extended address record is reduced to a word address. The start is returned
            // only if every such record agrees on one value.
            var payLoadAddress = new List<uint>();
            for (var i = 0; i < m_lines.Count; i++) {
                var line = m_lines[i];
                if (line.RecordType == RecordType.ExtendedLinearAddress) {
                    var lineAddress = new Byte[4];
                    lineAddress[2] = line.Data[0];
                    lineAddress[3] = line.Data[1];
                    var startAddr = BitConverter.ToUInt32(lineAddress, 0);
                    // For record i after the first, 32 bytes are subtracted for each of the i-1
                    // data lines assumed to come before it, and the result is halved into words.
                    var ll = (i == 0) ? startAddr/2 : (uint)((startAddr - ((i-1) * 32))/2);
                    if (!payLoadAddress.Contains(ll)) {
                        payLoadAddress.Add(ll);
                    }
                }
            }
            if (payLoadAddress.Count == 1) {
                return payLoadAddress[0];
            }
            // A result of 0 here makes CoffImage.FromIntelHex reject the file.
            return 0; // Unable to discern the start of the image.
        }

        /// <summary>Creates file data from the specified COFF image.</summary>
        /// <param name="image">The image.</param>
        /// <returns>Returns the data from the COFF image converted to an Intel Hex format string.</returns>
        public static IntelHexData FromCoffImage(CoffImage image) {
            var lines = new List<IntelHexLine>();
            uint memAddr_hi = 0;
            var images_bytes = (int)image.LengthInBytes * 2;
            ushort memAddr_lo = 0;
            var lineSegments = images_bytes / 32;
            for (var i = 0; i < lineSegments; i++) {
                // The byte address is the word start times 2 plus the bytes written so far. Its
                // low 16 bits become the record address.
                memAddr_lo = (ushort)((image.CodeLow * 2 + memAddr_hi) & 0xFFFF);
                // An extended address record is added before the first line and whenever the low
                // address wraps to 0. Its upper 16 bits come from the address.
                if (memAddr_lo == 0 || i == 0) {
                    var line = BitConverter.GetBytes(image.CodeLow * 2 + memAddr_hi);
                    var linehex = new IntelHexLine(0, RecordType.ExtendedLinearAddress, line[2], line[3]);
                    lines.Add(linehex);
                }
                var data = new byte[32];
                for (var j = 0; j < 32; j++) {
                    data[j] = image.Data[i * 32 + j];
                    memAddr_hi++;
                }
                var hexline = new IntelHexLine(memAddr_lo, RecordType.Data, data);
                lines.Add(hexline);
            }
            // Let's include the last line if need be.
            memAddr_lo = (ushort)((image.CodeLow * 2 + memAddr_hi) & 0xFFFF);
            var rem = lineSegments * 32;
            // A remainder line is always added, so a length that is an exact multiple of 32 ends
            // with a zero-byte data record.
            var remainder = new byte[images_bytes - rem];
            for (var i = rem; i < images_bytes; i++) {
                remainder[i - rem] = image.Data[i];
                memAddr_hi++;
            }
            var lastHexLine = new IntelHexLine(memAddr_lo, RecordType.Data, remainder);
            lines.Add(lastHexLine);
            var fileTerminatingLine = new IntelHexLine(0, RecordType.EndOfFile, new byte[0]);
            lines.Add(fileTerminatingLine);
            return new IntelHexData {
                                        m_lines = lines,
                                        lines = lines.AsReadOnly(),
                                        Filename = image.Filename
                                    };
        }

        /// <summary>Creates a new instance of the <see cref="IntelHexData" /> class by parsing the data in the file with the given name as an Intel Hex format file.</summary>
        /// <param name="filename">The filename.</param>
        /// <returns>Returns an instance of the <see cref="IntelHexData" /> class, if parsing was successful. Else null is returned.</returns>
        public static IntelHexData Parse(string filename) {
            if (File.Exists(filename) == false) {
                return null;
            }
            var data = new IntelHexData();
            using (var reader = new StreamReader(filename)) {
                // The file is split on the colons rather than on line breaks, so each piece is one
                // record. Blank pieces are dropped.
                var lines = reader.ReadToEnd().Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                data.m_lines = new List<IntelHexLine>();
                foreach (var stringLine in lines) {
                    var line = stringLine.Trim();
                    // A malformed record throws from IntelHexLine.Parse rather than making this
                    // method return null.
                    data.m_lines.Add(IntelHexLine.Parse(line));
                }
                data.Filename = filename;
            }
            return data;
        }

        /// <summary>Dumps the image back out on Intel hex format.</summary>
        /// <param name="filename">The filename.</param>
        public void DumpToHexFile(string filename) {
            using (var sw = new StreamWriter(filename)) {
                foreach (var line in m_lines) {
                    sw.WriteLine(line.ToString());
                }
            }
        }
    }
}
