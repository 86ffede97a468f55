using System;

namespace Dorrevia.Toolbox.Util.ComponentModel
{
    /// <summary>
    /// Position of a property in a property grid whose type uses PropertySorter. Lower numbers
    /// come first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            this.Order = order;
        }

        public int Order { get; private set; }
    }
}
