/*
 * Reorders the properties handed to the grid for an expandable object. Each descriptor's
 * PropertyOrderAttribute gives its rank, ties sort by ordinal name, and the collection is then
 * re-sorted by the resulting name list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Dorrevia.Toolbox.Util.ComponentModel
{
    /// <summary>
    /// Expandable converter that hands the property grid the properties ordered by their
    /// PropertyOrderAttribute, then by name. A property without the attribute counts as order 0.
    /// </summary>
    public class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);

            List<KeyValuePair<int, string>> orderedNames = new List<KeyValuePair<int, string>>();
            foreach (PropertyDescriptor property in properties)
            {
                PropertyOrderAttribute orderAttribute = property.Attributes[typeof(PropertyOrderAttribute)] as PropertyOrderAttribute;
                // A missing attribute ranks 0, so with A marked -1, B unmarked and C marked 1, the
                // order is A, B, C.
                int order = orderAttribute != null ? orderAttribute.Order : 0;
                orderedNames.Add(new KeyValuePair<int, string>(order, property.Name));
            }

            // An ordinal comparison ignores culture and puts upper-case letters before lower-case
            // ones, so "Zeta" precedes "alpha" at equal order.
            string[] names = orderedNames.OrderBy(pair => pair.Key)
                                         .ThenBy(pair => pair.Value, StringComparer.Ordinal)
                                         .Select(pair => pair.Value)
                                         .ToArray();

            return properties.Sort(names);
        }
    }
}
