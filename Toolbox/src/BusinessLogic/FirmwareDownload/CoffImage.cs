/*
 * Holds a firmware image loaded from Intel Hex data, together with the version, application and
 * software type words read from fixed places inside it. FromIntelHex takes the concatenated data
 * bytes and the start word address from IntelHexData and picks a firmware state from that address.
 * It then reads the identification words and builds the image on top of the private default
 * constructor. Only the full constructor fills the header properties, so images from FromIntelHex
 * keep default headers and no section headers. GetVersionEntryAtIndex serves the stored values as
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload {
    /// <summary>
    /// This class represents a COFF file.
    /// </summary>
    internal class CoffImage : FirmwareImage {
        /// <summary>Gets the COFF header.</summary>
        internal COFF_HEADER CoffHeader { get; private set; }

        /// <summary>Gets the optional COFF header.</summary>
        internal OPTIONAL_COFF_HEADER OptionalCoffHeader { get; private set; }

        /// <summary>Gets the COFF section headers.</summary>
        internal ReadOnlyCollection<COFF_SECTION_HEADER> CoffSectionHeaders { get; private set; }

        /// <summary>Gets the code high.</summary>
        /// <value>The code high.</value>
        internal uint CodeHigh { get; private set; }

        /// <summary>Gets the code low.</summary>
        /// <value>The code low.</value>
        internal uint CodeLow { get; private set; }

        /// <summary>
        /// Raw image bytes, two per 16-bit word. FromIntelHex stores the array returned by GetData
        /// itself.
        /// </summary>
        internal byte[] Data;

        /// <summary>Constructs a new default instance of the <see cref="CoffImage" />class.</summary>
        private CoffImage() : this(string.Empty, "N/A", FirmwareState.Undefined, 0, 0, true, 0, 0, 0,
                                   System.Linq.Enumerable.Empty<byte>().ToArray(), 0, new COFF_HEADER(),
                                   new OPTIONAL_COFF_HEADER(), null, 0, 0) {
            // The chained constructor runs first. This line marks the placeholder invalid, and
            // FromIntelHex later sets IsValid to true through its object initializer.
            IsValid = false;
        }

        internal CoffImage(string filename, string platform, FirmwareState state, ushort applicationType,
                           ushort softwareType, bool basic, ushort versionLow, ushort versionHigh, ushort beta,
                           byte[] data, uint lengthInBytes, COFF_HEADER coffHeader,
                           OPTIONAL_COFF_HEADER optionalCoffHeader, IEnumerable<COFF_SECTION_HEADER> coffSectionHeaders,
                           uint codeHi, uint codeLo)
            : base(filename, applicationType, softwareType, basic, state, versionLow, versionHigh, beta,
                   lengthInBytes) {
            Data = data;
            Platform = platform;
            CodeHigh = codeHi;
            CodeLow = codeLo;
            CoffHeader = coffHeader;
            OptionalCoffHeader = optionalCoffHeader;
            // A null sequence gives an empty collection. Otherwise the headers are copied into a
            // new list, so later changes to the caller's collection do not show here.
            if (coffSectionHeaders == null) {
                CoffSectionHeaders = new List<COFF_SECTION_HEADER>().AsReadOnly();
            } else {
                CoffSectionHeaders = new List<COFF_SECTION_HEADER>(coffSectionHeaders).AsReadOnly();
            }
        }

        /// <summary>Gets platform of this firmware.</summary>
        public string Platform { get; private set; }

        /// <summary>Creates a COFF image from the specified data.</summary>
        /// <param name="data">The data.</param>
        internal static bool FromIntelHex(IntelHexData data, out CoffImage image) {
            // GetData joins the payloads of all data records in file order. GetCodeLow returns 0
            // when the start address is ambiguous, and no branch below matches 0.
            var imgData = data.GetData();
            uint memStart = data.GetCodeLow();
            // This requires more consideration due to TI device's double storing of the version parameters!!
            var version_hi = BitConverter.ToUInt16(imgData, 8);
            var version_lo = BitConverter.ToUInt16(imgData, 10);
            // Low version words above 256 lose 256, so 300 becomes 44, while 256 and below are
            // kept. Every branch except the boot block rereads the version, so this only affects
            // boot block images.
            if (version_lo > 256) {
                version_lo -= 256; // Handle backward compatibility.
            }
            var app_state = FirmwareState.Undefined;
            var codeOffset = 0;
            ushort apptype = 0x0000;
            ushort softtype = 0x0000;
            ushort beta = 0x0000;
            // The start word address selects the state and the word address that byte 0 of the
            // image stands for. The boot block keeps the version words read above from bytes 8 and
            // 10, and leaves the type and beta words at 0.
            if (memStart == 0x3F6002) // FLASH bootblock
            {
                app_state = FirmwareState.ciIsBootBlock;
                codeOffset = 0x3D8000;
            } else if (memStart == 0x3D8000) // FLASH application
            {
                app_state = FirmwareState.ciIsFlashApp;
                codeOffset = 0x3D8000;
                // Handle content specifics within the application image.
                version_hi = BitConverter.ToUInt16(imgData, (0x3D8004 - codeOffset) * 2);
                version_lo = BitConverter.ToUInt16(imgData, (0x3D8005 - codeOffset) * 2);
                apptype = BitConverter.ToUInt16(imgData, (0x3D8006 - codeOffset) * 2);
                softtype = BitConverter.ToUInt16(imgData, (0x3D8007 - codeOffset) * 2);
                beta = BitConverter.ToUInt16(imgData, (0x3D8008 - codeOffset) * 2);
                BitConverter.ToUInt16(imgData, (0x3D8009 - codeOffset) * 2);
            } else if (memStart == 0x3F8000) // SARAM interrupt vectors
            {
                app_state = FirmwareState.ciIsIntRamApp;
                codeOffset = 0x3F8000;
                // Handle content specifics within the application image.
                version_hi = BitConverter.ToUInt16(imgData, (0x100000 - codeOffset) * 2);
                version_lo = BitConverter.ToUInt16(imgData, (0x100001 - codeOffset) * 2);
                apptype = BitConverter.ToUInt16(imgData, (0x100002 - codeOffset) * 2);
                softtype = BitConverter.ToUInt16(imgData, (0x100003 - codeOffset) * 2);
                beta = BitConverter.ToUInt16(imgData, (0x100004 - codeOffset) * 2);
            } else if (memStart == 0x100000) // external RAM interrupt vectors
            {
                app_state = FirmwareState.ciIsExtRamApp;
                // Here the identification words are the first five words of the image, bytes 0 to
                // 9.
                codeOffset = 0x100000;
                // Handle content specifics within the application image.
                version_hi = BitConverter.ToUInt16(imgData, (0x100000 - codeOffset) * 2);
                version_lo = BitConverter.ToUInt16(imgData, (0x100001 - codeOffset) * 2);
                apptype = BitConverter.ToUInt16(imgData, (0x100002 - codeOffset) * 2);
                softtype = BitConverter.ToUInt16(imgData, (0x100003 - codeOffset) * 2);
                beta = BitConverter.ToUInt16(imgData, (0x100004 - codeOffset) * 2);
            } else {
                // Any other start address, including 0, returns the invalid Default image and
                // false.
                image = Default;
                codeOffset = -1;
                return false;
            }

            var basic = false;
            // Bit 14 of the software type word is the basic flag, and bits 14 and 15 are then
            // cleared. On a little-endian host, BitArray index 14 is bit 14 of the value. So
            // 0x4005 gives basic true and a software type of 0x0005, and 0x8005 gives basic false
            // and 0x0005.
            var bytes = BitConverter.GetBytes(softtype);
            var bigEndian = new System.Collections.BitArray(bytes);
            basic = bigEndian[14];
            bigEndian[14] = false;
            bigEndian[15] = false; // Discard the DriveType and the basic/advanced flag.
            bigEndian.CopyTo(bytes, 0);
            softtype = BitConverter.ToUInt16(bytes, 0);
            // The length and CodeHigh count 16-bit words, not bytes. For example, 0x1000 data
            // bytes starting at 0x3D8000 give LengthInBytes 0x800 and CodeHigh 0x3D8800. The first
            // SoftwareType argument is true for the two RAM states only.
            image = new CoffImage {
                                      Filename = data.Filename,
                                      Data = imgData,
                                      LengthInBytes = (uint)imgData.Length / 2,
                                      CodeLow = memStart,
                                      CodeHigh = memStart + ((uint)imgData.Length / 2),
                                      VersionLow = version_lo,
                                      VersionHigh = version_hi,
                                      State = app_state,
                                      SoftwareType = new SoftwareType(app_state == FirmwareState.ciIsIntRamApp ||
                                                                      app_state == FirmwareState.ciIsExtRamApp, basic,
                                                                      softtype),
                                      ApplicationType = apptype,
                                      VersionBeta = beta,
                                      IsValid = true
                                  };
            return true;
        }

        /// <summary>Gets the version entry at the specified index.</summary>
        /// <param name="index">The index.</param>
        /// <param name="subindex">The subindex.</param>
        /// <returns>Returns the version entry as a string.</returns>
        public override string GetVersionEntryAtIndex(ushort index, ushort subindex) {
            // Only index 0x4000 with subindex 1 to 5 yields a value; subindex 3, for example,
            // gives VersionHigh. Every other pair gives N/A.
            if (index == 0x4000) {
                switch (subindex) {
                    case 1:
                        return ApplicationType.ToString();
                    case 2:
                        return SoftwareType.ToString();
                    case 3:
                        return VersionHigh.ToString();
                    case 4:
                        return VersionLow.ToString();
                    case 5:
                        return VersionBeta.ToString();
                    default:
                        return "N/A";
                }
            }
            return "N/A";
        }

        /// <summary>The default CoffImage instance.</summary>
        internal static readonly CoffImage Default = new CoffImage();
    }
}
