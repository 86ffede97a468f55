using System;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Util;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// Texts the drive control subtool shows for the drive's option codes.
    /// </summary>
    internal static class DriveControlConstants
    {
        /// <summary>
        /// Returns the description of a halt option code (0x605D), or the raw code for a value
        /// the enumeration does not hold.
        /// </summary>
        public static string HaltOptionCodeDescription(short code)
        {
            if (Enum.IsDefined(typeof(enumHaltOptionCode), (int)code))
            {
                return EnumHelper.GetDescription((enumHaltOptionCode)code);
            }

            return "Unknown option code (" + code + ")";
        }
    }
}
