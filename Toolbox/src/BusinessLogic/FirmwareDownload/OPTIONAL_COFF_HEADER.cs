using System;
using System.Diagnostics.CodeAnalysis;
using Dorrevia.Toolbox.BusinessLogic.GuideValueProviders;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload {
    /// <summary>The optional COFF header.</summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1311:StaticReadonlyFieldsMustBeginWithUpperCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "This is constant.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MemberOrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "This constant needs to be in the top of the file.")]
    internal struct OPTIONAL_COFF_HEADER {
        /// <summary>
        /// This size must match the offsets in Parse; the last field starts at offset 24.
        /// </summary>
        public const int SIZE = 28; // 2-bytes + 2-bytes + 4-bytes + 4-bytes + 4-bytes + 4-bytes + 4-bytes + 4-bytes = 28

        /// <summary>16-bit unsigned. Only 0x0108 is valid.</summary>
        public UInt16 MagicNumber;

        /// <summary>16-bit unsigned. An application assigns this version to the application.</summary>
        public UInt16 VersionStamp;

        /// <summary>32-bit unsigned.</summary>
        public UInt32 SizeExecCode;

        /// <summary>32-bit unsigned.</summary>
        public UInt32 SizeInitData;

        /// <summary>32-bit unsigned.</summary>
        public UInt32 SizeUninitData;

        /// <summary>32-bit unsigned.</summary>
        public UInt32 EntryPoint;

        /// <summary>32-bit unsigned.</summary>
        public UInt32 StartOfCode;

        /// <summary>32-bit unsigned.</summary>
        public UInt32 StartOfData;

        /// <summary>Parses the specified the array of 28 bytes into a new instance of the <see cref="OPTIONAL_COFF_HEADER" /> structure.</summary>
        /// <param name="bytes">The array of bytes.</param>
        public static OPTIONAL_COFF_HEADER Parse(byte[] bytes) {
            // A wrong length returns a zeroed struct, so MagicNumber is 0 and fails the 0x0108
            // rule.
            if (bytes == null || bytes.Length != SIZE) {
                return new OPTIONAL_COFF_HEADER();
            }
            var optHeader = new OPTIONAL_COFF_HEADER {
                                                         MagicNumber = BitConverter.ToUInt16(bytes, 0),
                                                         VersionStamp = BitConverter.ToUInt16(bytes, 2),
                                                         SizeExecCode = BitConverter.ToUInt32(bytes, 4),
                                                         SizeInitData = BitConverter.ToUInt32(bytes, 8),
                                                         SizeUninitData = BitConverter.ToUInt32(bytes, 12),
                                                         EntryPoint = BitConverter.ToUInt32(bytes, 16),
                                                         StartOfCode = BitConverter.ToUInt32(bytes, 20),
                                                         StartOfData = BitConverter.ToUInt32(bytes, 24)
                                                     };

            return optHeader;
        }
    }
}
