using System;
using System.Diagnostics.CodeAnalysis;
using Dorrevia.Toolbox.BusinessLogic.GuideValueProviders;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload {
    /// <summary>The COFF file header in a firmware image.</summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1311:StaticReadonlyFieldsMustBeginWithUpperCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MemberOrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "This constant needs to be in the top of the file.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "This is constant.")]
    internal struct COFF_HEADER {
        /// <summary>
        /// This size must match the byte offsets in Parse, which run up to offset 20 plus 2.
        /// </summary>
        public const int SIZE = 22; // 5*16-bit + 3*32-bit = 5*2U + 3*4U = 22

        /// <summary>16  bit */ The version identification code.</summary>
        public UInt16 VersionID;

        /// <summary>
        /// 16  bit */ The number of section headers.<br />
        /// This field specifies the number of section headers contained in the file. Because each section has a header, the file must contain
        /// one header for every section.
        /// </summary>
        public UInt16 SectionHdrCount;

        /// <summary>32  bit */ The data and time stamp.</summary>
        public UInt32 DateTimeStamp;

        /// <summary>32  bit */ The file pointer to the symbol table.</summary>
        public UInt32 OffsSymbolTable;

        /// <summary>32  bit */ The number of COFF symbol table entries.</summary>
        public UInt32 SymbolCount;

        /// <summary>16  bit */ The number of bytes in the optional header. Must be 0 or 28</summary>
        public UInt16 OptionalHeaderLen;

        /// <summary>16  bit */ The flags of the COFF file header.</summary>
        public UInt16 CoffFlags;

        /// <summary>
        /// 16  bit */ 27 is the target ID code for the C28x device. Please notice that this is 27 (decimal), 0x1B (hex) and 0x33 (octal).<br />
        /// Associating this value with the following text always confused me. Let me elaborate:
        /// C6x megamodule device: TMS320 6000         c6000
        /// C24x device: TMS320 2000                       c2000
        /// C28x device: TMS320 2800                       c2800
        /// This is of course just what it is. But one should be aware that the 27 (decimal) is completely independent of what we call the c2000.
        /// </summary>
        public UInt16 TargetID;

        /// <summary>Parses the specified 22-byte array into a new instance of the <see cref="COFF_HEADER" /> structure.</summary>
        /// <param name="bytes">The bytes.</param>
        public static COFF_HEADER Parse(byte[] bytes) {
            // An input of the wrong size gives an all-zero header rather than an exception, so
            // callers cannot tell a bad input from a header that really is zero.
            if (bytes == null || bytes.Length != SIZE) {
                return new COFF_HEADER();
            }
            // BitConverter uses the machine's byte order, which on the targeted Windows platform
            // is little endian.
            var header = new COFF_HEADER {
                                            VersionID = BitConverter.ToUInt16(bytes, 0),
                                            SectionHdrCount = BitConverter.ToUInt16(bytes, 2),
                                            DateTimeStamp = BitConverter.ToUInt32(bytes, 4),
                                            OffsSymbolTable = BitConverter.ToUInt32(bytes, 8),
                                            SymbolCount = BitConverter.ToUInt32(bytes, 12),
                                            OptionalHeaderLen = BitConverter.ToUInt16(bytes, 16),
                                            CoffFlags = BitConverter.ToUInt16(bytes, 18),
                                            TargetID = BitConverter.ToUInt16(bytes, 20)
                                        };
            return header;
        }
    }
}
