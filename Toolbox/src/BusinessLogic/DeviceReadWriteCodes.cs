/*
 * Defines the numeric result codes for device read/write calls, each tagged with a readable
 * Description, and turns a raw uint code into that text. The driver values in the 0x05.. to 0x08..
 * ranges follow the CANopen SDO abort-code layout. The Toolbox values sit in the 0xF6/0xF8
 * top-byte ranges so they stay apart from driver codes. GetReturnCodeText casts the raw value to
 * DeviceReadCodes, checks that it is a declared member, and only then asks EnumHelper for its
 * description.
 */
using System;
using System.ComponentModel;
using Dorrevia.Toolbox.Util;

// ReSharper disable InconsistentNaming
/// <summary>
/// Codes that can be returned when reading/writing data from/to a device over CAN/EtherCat
/// The first values [SUCCESS .. NODATAAVAILABLE] are received from the Dorrevia driver,
/// the [TOOLBOX] ones are high/application level codes, used only by the Toolbox.
/// </summary>
namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Static holder for the code enumeration and its text lookup; it keeps no state.
    /// </summary>
    public static class DeviceReadWriteCodes
    {
        /// <summary>
        /// Enumeration for the code returned by all Read calls.
        /// </summary>
        public enum DeviceReadCodes : uint
        {
            /// <summary>
            /// The uint backing type lets codes with the top bit set, such as 0xF800_0000 and
            /// 0xFFFF_FFFF, be members; zero is the only value described as success.
            /// </summary>
            [Description("SUCCESS")]
            NOERROR =                    0x0000_0000u,
            [Description("General error")]
            GENERAL_ERROR =              0x0800_0000u,
            [Description("Toggle bit not alternated")]
            NOTOGGLE =                   0x0503_0000u,
            [Description("SDO protocol timed out")]
            TIMEOUT =                    0x0504_0000u,
            [Description("Client/server command specifier not valid or unknown")]
            CCSCODE_INVALID =            0x0504_0001u,
            [Description("Invalid block size (block mode only)")]
            BLKSIZE_INVALID =            0x0504_0002u,
            [Description("Invalid sequence number (block mode only)")]
            BLKNUM_INVALID =             0x0504_0003u,
            [Description("CRC error (block mode only)")]
            CRCERR =                     0x0504_0004u,
            [Description("Out of memory")]
            OUTOFMEMORY =                0x0504_0005u,
            [Description("Unsupported access to an object")]
            OBJECT_ACCESS_UNSUPPORTED =  0x0601_0000u,
            [Description("Attempt to read a write only object")]
            OBJECT_READ_WRONLY =         0x0601_0001u,
            [Description("Attempt to write a read only object")]
            OBJECT_WRITE_RDONLY =        0x0601_0002u,
            [Description("Object does not exist in the object dictionary")]
            OBJECT_NONEXISTANT =         0x0602_0000u,
            [Description("Object cannot be mapped to the PDO")]
            CANTMAPTOPDO =               0x0604_0041u,
            [Description("The number and length of the objects to be mapped would exceed PDO length")]
            PDOLEN_EXCEEDED =            0x0604_0042u,
            [Description("General parameter incompatibility")]
            PARAM_INCOMPATIBLE =         0x0604_0043u,
            [Description("General internal incompatibility in the device")]
            INTERNAL_INCOMPATIBLE =      0x0604_0047u,
            [Description("Access failed due to an hardware error")]
            HARDWARE_FAULT =             0x0606_0000u,
            [Description("Data type does not match, length of service parameter does not match")]
            WRONG_PARAMLEN =             0x0607_0010u,
            [Description("Data type does not match, length of service parameter too high")]
            PARAMLEN_TOOHIGH =           0x0607_0012u,
            [Description("Data type does not match, length of service parameter too low")]
            PARAMLEN_TOOLOW =            0x0607_0013u,
            [Description("Sub-index does not exist")]
            NOSUBINDEX =                 0x0609_0011u,
            [Description("Invalid value for parameter (download only)")]
            PARAM_RANGE_EXCEEDED =       0x0609_0030u,
            [Description("Value of parameter written too high (download only)")]
            PARAMVALUE_TOOHIGH =         0x0609_0031u,
            [Description("Value of parameter written too low (download only)")]
            PARAMVALUE_TOOLOW =          0x0609_0032u,
            [Description("Maximum value is less than minimum value")]
            PARAMVALUE_MAXBELOWMIN =     0x0609_0036u,
            [Description("Data cannot be transferred or stored to the application")]
            CANT_STORE_DATA =            0x0800_0020u,
            [Description("Data cannot be transferred or stored to the application because of local control")]
            CANTEXECSERVICE_BECAUSELOCAL=0x0800_0021u,
            [Description("Data cannot be transferred or stored to the application because of the present device state")]
            CANTEXECSERVICE_BECAUSESTATE=0x0800_0022u,
            [Description("Object dictionary does not exist")]
            OBJECT_DICTIONARY_NOT_EXIST= 0x0800_0023u,
            [Description("Config data empty")]
            CONFIG_DATA_EMPTY =          0x0800_0024u,
            /// <summary>
            /// All bits set, the largest uint value; it reads as -1 if reinterpreted as a signed
            /// int.
            /// </summary>
            [Description("LOW LEVEL ERROR")]
            LOWLEVELERROR =              0xFFFF_FFFFu,
            /// <summary>
            /// Shares the value 0x0800_0024 with CONFIG_DATA_EMPTY, so the two names are equal as
            /// enum values and a received code cannot tell them apart.
            /// </summary>
            [Description("No data available")]
            NODATAAVAILABLE =            0x0800_0024u,

            // Toolbox-specific codes mostly use the 0xF6______ / 0xF8______ ranges, which are not used by any other codes until now.
                                         // Otherwise we might not be able to distinguish them from DEVICE return codes
            [Description("[Toolbox: ] Data type not supported")]
            TOOLBOX_PARAM_INCOMPATIBLE = 0xF604_0043u,
            /// <summary>
            /// Equals the driver's GENERAL_ERROR 0x0800_0000 with the top nibble set to F.
            /// TOOLBOX_PARAM_INCOMPATIBLE (0x0604_0043 to 0xF604_0043) and TOOLBOX_NODATAAVAILABLE
            /// (0x0800_0024 to 0xF800_0024) follow the same pattern.
            /// </summary>
            [Description("[Toolbox: ] General high-level/application error")]
            TOOLBOX_GENERAL_ERROR =      0xF800_0000u,
            [Description("[Toolbox: ] Device offline or unreachable")]
            TOOLBOX_DEVICE_UNREACHABLE = 0xF800_0001u,
            [Description("[Toolbox: ] Error initiating transfer")]
            TOOLBOX_ERROR_INIT_TRANSFER =0xF800_0021u,      // Toolbox counterpart of 0x0800_0021
            [Description("[Toolbox: ] No data available")]
            TOOLBOX_NODATAAVAILABLE =    0xF800_0024u,
            /// <summary>
            /// Not a top-nibble copy of TIMEOUT 0x0504_0000 (that would be 0xF504_0000); it sits in
            /// the 0xF8 range with the other high-level codes.
            /// </summary>
            [Description("[Toolbox: ] Timeout")]
            TOOLBOX_HIGH_LEVEL_TIMEOUT = 0xF804_0000u,

        }

        /// <summary>
        /// Maps a raw read/write result to display text. For example, 0x0504_0000 is declared as
        /// TIMEOUT and yields its description, while 0x0504_0006 matches no member and yields the
        /// fallback string.
        /// </summary>
        public static string GetReturnCodeText(uint readReturnCode)
        {
            // Casting any uint to the enum succeeds even when no member has that value, so the
            // cast alone does not validate the code.
            DeviceReadCodes code = (DeviceReadCodes)readReturnCode;
            // IsDefined compares against declared member values, so only exact matches reach the
            // description lookup; combinations of member bits are not recognised.
            if (Enum.IsDefined(typeof(DeviceReadCodes), code)){
                return EnumHelper.GetDescription(code);
            }
            // Returned for every value outside the enumeration, including values in the Toolbox
            // ranges that are not listed above.
            return "Unknown return code";
        }
    }
}
