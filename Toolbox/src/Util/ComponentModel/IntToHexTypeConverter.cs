/*
 * Converts integer property values of type T to and from text for a property grid. ConvertTo
 * writes zero-padded hex sized to T. ConvertFrom parses hex or decimal text into a UInt64 and then
 * narrows it to T. String is the only source or destination type added; every other type falls
 * back to TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Dorrevia.Toolbox.Util.ComponentModel
{
    /// <summary>
    /// Shows an integer property as hexadecimal ("0x2000") and accepts hexadecimal ("0x2000",
    /// "2000h") or plain decimal text when it is entered.
    /// </summary>
    /// <typeparam name="T">The integer type of the property (byte, ushort, uint, ...).</typeparam>
    public class IntToHexTypeConverter<T> : TypeConverter where T : struct, IConvertible
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            text = text.Trim();
            ulong number;
            // Trimming first lets " 0x10 " parse. The "0x" test runs before the "h" test, so text
            // carrying both prefix and suffix takes the prefix path with the h still attached.
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                number = UInt64.Parse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            }
            else if (text.EndsWith("h", StringComparison.OrdinalIgnoreCase))
            {
                // Drops the trailing h, so "2000h" parses as hex 2000, which is 8192.
                number = UInt64.Parse(text.Substring(0, text.Length - 1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            }
            else
            {
                // Decimal fallback, so "2000" gives 2000. Because the target is UInt64, a minus
                // sign with a nonzero value throws OverflowException.
                number = UInt64.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            // Checked conversion: a value that does not fit the property type throws.
            return Convert.ChangeType(number, typeof(T), CultureInfo.InvariantCulture);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is T)
            {
                ulong number = ((IConvertible)value).ToUInt64(CultureInfo.InvariantCulture);
                // Two hex digits per byte of T. For ushort, SizeOf is 2, so 8192 becomes "0x2000"
                // and 10 becomes "0x000A".
                int digits = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)) * 2;
                return "0x" + number.ToString("X" + digits, CultureInfo.InvariantCulture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
