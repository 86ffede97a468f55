using System;
using System.ComponentModel;

namespace Dorrevia.Toolbox.Util
{
    public static class EnumHelper
    {
        /// <summary>
        /// This method returns the value of the "Description" attribute applied on the value of a certain enum class.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>The description attribute, or if this doesn't exist, the enum value name itself.</returns>
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            string name = value.ToString();
            System.Reflection.FieldInfo fi = type.GetField(name);
            // An enum value with no named member, such as an undefined cast integer or combined
            // flags, has no field and gets this marker text.
            if (fi == null)
                return type.Name + "." + name + " (POSSIBLY A CORRUPT VALUE)";

            DescriptionAttribute[] attrs = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Only the first DescriptionAttribute is used, and inherited attributes are not
            // searched.
            return attrs.Length > 0 ? attrs[0].Description : name;
        }
    }
}
