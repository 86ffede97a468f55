using System.Collections.Generic;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload
{
    /// <summary>
    /// List of firmware commands.
    /// </summary>
    public enum FirmwareCommandCode
    { 
        /// <summary>
        /// Abort
        /// </summary>
        CMD_ABORT               = 0,
        /// <summary>
        /// Reset
        /// </summary>
        CMD_RESET               = 10,
        /// <summary>
        /// Listen
        /// </summary>
        CMD_LISTEN              = 20,
        /// <summary>
        /// Ignore
        /// </summary>
        CMD_IGNORE              = 21,

        /// <summary>
        /// Erase
        /// </summary>
        CMD_ERASE               = 40,
        /// <summary>
        /// Progbuf
        /// </summary>
        CMD_PROGBUF             = 50,
        /// <summary>
        /// Download to RAM
        /// </summary>
        CMD_DOWNLOADRAM         = 60,
        /// <summary>
        /// Download to ROM
        /// </summary>
        CMD_DOWNLOADROM         = 61,
        /// <summary>
        /// Download to EEPROM
        /// </summary>
        CMD_DOWNLOADEE          = 62,

        /// <summary>
        /// Upload from RAM
        /// </summary>
        CMD_UPLOADRAM           = 70,
        /// <summary>
        /// Upload from ROM
        /// </summary>
        CMD_UPLOADROM           = 71,
        /// <summary>
        /// Upload from EEPROM
        /// </summary>
        CMD_UPLOADEE            = 72,

        /// <summary>
        /// Get serial
        /// </summary>
        CMD_GETSERIAL           = 80,
        /// <summary>
        /// Get version
        /// </summary>
        CMD_GETVERSION          = 81,
        /// <summary>
        /// Get HW
        /// </summary>
        CMD_GETHARDWARETYPE     = 82,

        /// <summary>
        /// Find unit with serial number within the low end-of-range
        /// </summary>
        CMD_FINDUNITLOW         = 90,
        /// <summary>
        /// Find unit with serial number within the high end-of-range
        /// </summary>
        CMD_FINDUNITHIGH        = 91,

        /// <summary>
        /// Call sub
        /// </summary>
        CMD_CALLSUB             = 100
    };
}
