/*
 * Groups hold an ordered list of child groups and value properties and form the inner nodes of the
 * configuration tree. Every path operation works the same way. The first segment must equal this
 * group's Name, and the rest of the path is then offered to each child in turn; the first child
 * that accepts it ends the search. Adding creates any missing groups on the way down, and removing
 * lets an emptied group report itself so its parent drops it too.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public class ParamConfigurationGroup : ParamConfigurationComponent
    {
        public ParamConfigurationGroup()
        {
            this.ConfigurationComponents = new List<ParamConfigurationComponent>();
        }

        public List<ParamConfigurationComponent> ConfigurationComponents { get; private set; }

        /// <summary>
        /// Yields every property under this group with its full path. Each group appends its own
        /// name to the base path before recursing, and the property adds its own name. So a group
        /// Root holding group A holding property P, called with an empty base path, yields
        /// "Root/A/P".
        /// </summary>
        public override IEnumerable<KeyValuePair<string, ParamConfigurationProperty>> AllProperties(string basePath)
        {
            foreach (ParamConfigurationComponent item in this.ConfigurationComponents)
            {
                string childBasePath = string.IsNullOrEmpty(basePath) ? this.Name : basePath + "/" + this.Name;

                foreach (KeyValuePair<string, ParamConfigurationProperty> prop in item.AllProperties(childBasePath))
                {
                    yield return prop;
                }
            }
        }

        public override bool TryGetProperty(string path, out ParamConfigurationProperty property)
        {
            // When the lookup fails, callers get a fresh detached property in the out value, never
            // null; each child call overwrites it.
            property = new ParamConfigurationProperty();
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            int nextPathSeparatorIndex = path.IndexOf('/');
            // A path with no separator left cannot name anything inside a group, so a group itself
            // is never returned.
            if (nextPathSeparatorIndex == -1)
            {
                return false;
            }
            else if (nextPathSeparatorIndex == 0)
            {
                // Get rid of any leading slashes
                return this.TryGetProperty(path.TrimStart(new char[] { '/' }), out property);
            }
            else
            {
                // Next part of the path
                string currentPath = path.Substring(0, nextPathSeparatorIndex);
                // Example: for "Root/A/P" this group must be named Root, and "A/P" then goes to
                // each child. Group A strips its own name, and property P matches the final "P".
                if (this.Name.Equals(currentPath))
                {
                    path = path.Substring(nextPathSeparatorIndex + 1);
                    foreach (ParamConfigurationComponent component in this.ConfigurationComponents)
                    {
                        if (component.TryGetProperty(path, out property))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public override bool TryAddProperty(string path, ParamConfigurationProperty property)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // Get rid of any leading slashes
            path = path.TrimStart(new char[] { '/' });
            int nextPathSeparatorIndex = path.IndexOf('/');
            if (nextPathSeparatorIndex == -1)
            {
                return false;
            }
            else
            {
                // Next part of the path
                string currentPath = path.Substring(0, nextPathSeparatorIndex);
                if (this.Name.Equals(currentPath))
                {
                    path = path.Substring(nextPathSeparatorIndex + 1);

                    // If we are at the end insert it, else proceed descending
                    if (path.IndexOf('/') == -1)
                    {
                        // The last segment becomes the property's name, overwriting any name it
                        // had. No duplicate check is made, so adding the same path twice leaves
                        // two entries.
                        property.Name = path;
                        this.ConfigurationComponents.Add(property);
                        return true;
                    }
                    else
                    {
                        foreach (ParamConfigurationComponent component in this.ConfigurationComponents)
                        {
                            if (component.TryAddProperty(path, property))
                            {
                                return true;
                            }
                        }

                        // Create missing group
                        currentPath = path.Substring(0, path.IndexOf('/'));
                        // No child matched, so a group named after the next segment is created and
                        // the add continues inside it. Example: adding "Root/A/B/P" to an empty
                        // Root creates A, then B inside A, and puts P in B.
                        ParamConfigurationGroup group = new ParamConfigurationGroup();
                        group.Name = currentPath;
                        this.ConfigurationComponents.Add(group);
                        return group.TryAddProperty(path, property);
                    }
                }

                return false;
            }
        }

        public override bool TryRemoveProperty(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            int nextPathSeparatorIndex = path.IndexOf('/');
            if (nextPathSeparatorIndex == -1)
            {
                // Cannot remove any elements below this node
                return false;
            }
            else if (nextPathSeparatorIndex == 0)
            {
                // Get rid of any leading slashes
                return this.TryRemoveProperty(path.TrimStart(new char[] { '/' }));
            }
            else
            {
                // Next part of the path
                string currentPath = path.Substring(0, nextPathSeparatorIndex);
                if (this.Name.Equals(currentPath))
                {
                    path = path.Substring(nextPathSeparatorIndex + 1);
                    foreach (ParamConfigurationComponent component in this.ConfigurationComponents)
                    {
                        if (component.TryRemoveProperty(path))
                        {
                            // The child is found by reference because Equals compares only names,
                            // so a name-based removal could drop a different child with the same
                            // name. Only the first accepting child is removed.
                            this.ConfigurationComponents.RemoveAt(this.ConfigurationComponents.FindIndex(c => ReferenceEquals(c, component)));
                            break;
                        }
                    }

                    // If we are an empty node remove us
                    if (ConfigurationComponents.Count == 0)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// A "DeviceData" element becomes a single version entry. Otherwise each child element with
        /// exactly one text node becomes a property, and any other child with content becomes a
        /// group. Child nodes that are not elements, such as comments, are skipped.
        /// </summary>
        public override bool Parse(System.Xml.XmlElement element)
        {
            try
            {
                this.Name = element.Name;
                // A DeviceData element is kept as one version property holding the whole element.
                // If that fails to parse, the group stays empty but Parse still succeeds.
                if (this.Name == "DeviceData")
                {
                    ParamConfigurationVersion component = new ParamConfigurationVersion();
                    if (component.Parse(element))
                    {
                        this.ConfigurationComponents.Add(component);
                    }
                }
                else
                {
                    foreach (System.Xml.XmlElement item in System.Linq.Enumerable.OfType<System.Xml.XmlElement>(element.ChildNodes))
                    {
                        ParamConfigurationProperty property = new ParamConfigurationProperty();
                        // Property.Parse fails only on an exception, so IsProperty decides: an
                        // element whose single child node is text, such as a Speed element
                        // containing just 10, becomes a property.
                        if (property.Parse(item) && property.IsProperty(item))
                        {
                            this.ConfigurationComponents.Add(property);
                        }
                        else if (item.HasChildNodes)
                        {
                            ParamConfigurationGroup group = new ParamConfigurationGroup();
                            if (group.Parse(item))
                            {
                                this.ConfigurationComponents.Add(group);
                            }
                        }
                        else
                        {
                            // An element with no child nodes at all, for example an empty one,
                            // fails the whole parse; children already added stay in the list.
                            return false; // Invalid section without child nodes and not parsable
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool IsProperty(XmlElement element)
        {
            // An XmlElement's NodeType is Element, so this returns false for every element passed.
            return element.NodeType == XmlNodeType.Text;
        }

        public override ParamConfigurationComponent DeepCopy()
        {
            // MemberwiseClone copies Name. The child list is then replaced, so the copy owns new
            // copies of every child instead of sharing them with the original.
            ParamConfigurationGroup groupCopy = this.MemberwiseClone() as ParamConfigurationGroup;
            groupCopy.ConfigurationComponents = new List<ParamConfigurationComponent>();

            foreach (ParamConfigurationComponent item in this.ConfigurationComponents)
            {
                groupCopy.ConfigurationComponents.Add(item.DeepCopy());
            }

            return groupCopy;
        }
    }
}
