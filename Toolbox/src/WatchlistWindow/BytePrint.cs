using System;
using System.Text;

namespace Dorrevia.Toolbox.Util
{
    /// <summary>
    /// Text forms of byte arrays (domain values) for lists and log files.
    /// </summary>
    public static class BytePrint
    {
        /// <summary>
        /// The bytes as two-digit hex numbers separated by spaces, e.g. "01 2A FF"; with prefix
        /// each number is written with "0x".
        /// </summary>
        public static string GetDomainFormat(byte[] data, bool prefix)
        {
            if (data == null)
                { return string.Empty; }

            StringBuilder builder = new StringBuilder();
            foreach (byte b in data)
            {
                if (builder.Length > 0)
                    { builder.Append(' '); }
                builder.Append(prefix ? "0x" : string.Empty).Append(b.ToString("X2"));
            }
            return builder.ToString();
        }
    }
}
