using System;
using System.ComponentModel;
using System.Globalization;

namespace Dorrevia.Toolbox.Util.ComponentModel
{
    /// <summary>
    /// Double converter for property grid entries that must hold a number: an empty entry is
    /// refused instead of being taken as no value.
    /// </summary>
    public class NotNullableDoubleConverter : DoubleConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null && text.Trim().Length == 0)
            {
                throw new ArgumentException("A value is required.");
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
