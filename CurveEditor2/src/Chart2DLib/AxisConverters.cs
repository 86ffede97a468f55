using System;
using System.ComponentModel;
using System.Globalization;

namespace Chart2DLib
{
    /// <summary>
    /// Shows the X axis as an expandable entry in a property grid.
    /// </summary>
    public class XAxisConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is XAxis)
            {
                XAxis axis = (XAxis)value;
                return axis.LowerBound.ToString(culture) + " .. " + axis.UpperBound.ToString(culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Shows the Y axis as an expandable entry in a property grid.
    /// </summary>
    public class YAxisConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is YAxis)
            {
                YAxis axis = (YAxis)value;
                return axis.LowerBound.ToString(culture) + " .. " + axis.UpperBound.ToString(culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Shows the title as an expandable entry in a property grid.
    /// </summary>
    public class Title2DConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Title2D)
            {
                return ((Title2D)value).Title;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
