using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload
{
    /// <summary>
    /// List of status codes returned in firmware submission responses.
    /// </summary>
    internal enum FirmwareStatusCode
    {
        /// <summary>
        /// Not a device code; set locally when a response cannot be mapped.
        /// </summary>
        UNKNOWN         = 999,

        STAT_OK         = 0,    // operation completed OK
        STAT_READY      = 1,    // device ready to accept download
        STAT_ERASE_OK   = 2,    // erase of flash OK
        STAT_PROG_OK    = 3,    // programming of flash completed OK
        STAT_WAITING    = 4,    // returned in response to CMD_LINGER and message did NOT contain proper serial number
        STAT_PRG_READY  = 5,    // Sent if device is prog ready
        STAT_RESETTING  = 6,    // Sent to acknowledge CMD_RESET
        STAT_SERIAL     = 7,    // Sent in response to CMD_GETSERIAL
        STAT_EE_PROG_OK = 8,    // EEPROM programming was OK.
        STAT_VERSION    = 9,    // Sent in response to CMD_GETVERSION
        STAT_XFER_ABORTED = 10, // Sent if xmit aborted because device was busy
        STAT_HARDWARE   = 11,   // Sent in response to CMD_GETHARDWARETYPE
        STAT_SERIALINRANGE = 16, // Serial # IS within the end-of-range

        /// <summary>
        /// Error codes set bit 15, so one mask test on 0x8000 tells error from success.
        /// </summary>
        STAT_ERR        = 0x8000,   // General error flag.
        STAT_INVCMD     = 0x8001,   // invalid command byte
        STAT_INVPARAM   = 0x8002,   // invalid parameter
        STAT_HWERR      = 0x8003,   // hardware error (XSel = true)
        STAT_BADCRC     = 0x8004,   // CRC error
        STAT_FLASH_OVERFLOW = 0x8005, // length read would overflow flash
        STAT_ERASEERR   = 0x8006,   // Error occured while erasing flash
        STAT_PROGERR    = 0x8007,   // Error in programming flash
        STAT_VERERR     = 0x8008,   // Verify failed

        /// <summary>
        /// Never sent by the device; it marks a response that did not arrive.
        /// </summary>
        STAT_TIMEOUT    = 0xFFFF
    }
}
