/*
 * Decodes one 48-byte COFF section header into a struct whose fields follow the byte layout in
 * order, and exposes the 8-character section name as a string for display. Parse is the only code
 * that fills the fields. A null array, or one that is not exactly SIZE long, yields an all-default
 * header instead of an error, so a rejected input looks the same as a genuine all-zero header.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Dorrevia.Toolbox.BusinessLogic.GuideValueProviders;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload {
    /// <summary>A COFF Section header.</summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1311:StaticReadonlyFieldsMustBeginWithUpperCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "This is constant.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MemberOrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "This constant needs to be in the top of the file.")]
    internal struct COFF_SECTION_HEADER {
        /// <summary>
        /// Matches the offsets read in Parse: the name ends at byte 8, the nine 32-bit fields end
        /// at byte 44 and the two 16-bit fields end at byte 48.
        /// </summary>
        public const int SIZE = 48; // 8-bytes + 9*4-bytes + 2*2-bytes = 48-bytes.

        /// <summary>
        /// Uses all 8 characters with no trimming, so a name shorter than 8 keeps its trailing NUL
        /// padding in the string.
        /// </summary>
        public string SectionNameString {
            get { return new string(SectionName); }
        }

        /// <summary>
        /// Holds exactly 8 characters after Parse, one per byte, and stays null in a default
        /// header.
        /// </summary>
        public char[] SectionName;
        public UInt32 PhysicalAddress;
        public UInt32 VirtualAddress;
        public UInt32 Size;
        public UInt32 RawDataPtr;
        public UInt32 RelocEntriesPtr;
        public UInt32 LineNumberPtr;
        public UInt32 RelocEntriesCount;
        public UInt32 LineNumbersCount;
        public UInt32 SectFlags;
        public UInt16 Reserved;
        public UInt16 MemoryPageNumber;

        public override string ToString() {
            return string.Format("SECTION {0}", SectionNameString);
        }

        /// <summary>Parses the specified array of 48 bytes as an instance of the <see cref="COFF_SECTION_HEADER" /> struct.</summary>
        /// <param name="bytes">The bytes.</param>
        public static COFF_SECTION_HEADER Parse(byte[] bytes) {
            // Exact length is required, so a short or long array is rejected rather than read in
            // part.
            if (bytes == null || bytes.Length != SIZE) {
                return new COFF_SECTION_HEADER();
            }
            // Multi-byte fields are read with BitConverter and so take the host's byte order. Each
            // offset is the previous one plus that field's width.
            var sectionHeader = new COFF_SECTION_HEADER{
                                                           SectionName = Encoding.ASCII.GetChars(bytes, 0, 8),
                                                           PhysicalAddress = BitConverter.ToUInt32(bytes, 8),
                                                           VirtualAddress = BitConverter.ToUInt32(bytes, 12),
                                                           Size = BitConverter.ToUInt32(bytes, 16),
                                                           RawDataPtr = BitConverter.ToUInt32(bytes, 20),
                                                           RelocEntriesPtr = BitConverter.ToUInt32(bytes, 24),
                                                           LineNumberPtr = BitConverter.ToUInt32(bytes, 28),
                                                           RelocEntriesCount = BitConverter.ToUInt32(bytes, 32),
                                                           LineNumbersCount = BitConverter.ToUInt32(bytes, 36),
                                                           SectFlags = BitConverter.ToUInt32(bytes, 40),
                                                           Reserved = BitConverter.ToUInt16(bytes, 44),
                                                           MemoryPageNumber = BitConverter.ToUInt16(bytes, 46)
                                                       };
            return sectionHeader;
        }
    }
}
