/*
 * Holds an inner node of the value tree. Parse turns an XML element into child properties and
 * groups, and the path methods look up, insert and remove leaves by walking a slash-separated path
 * one segment per level. At each level the first segment must equal this group's Name; it is then
 * stripped and the rest is offered to the children in list order, so the first child that accepts
 * wins. Insertion creates missing intermediate groups, and removal prunes groups that become
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public class ParamConfigurationGroup : ParamConfigurationComponent
    {
        #region Constructors

        public ParamConfigurationGroup()
        {
            ConfigurationComponents = new List<ParamConfigurationComponent>();
        }

        #endregion

        #region Properties

        public List<ParamConfigurationComponent> ConfigurationComponents { get; private set; }

        #endregion

        /// <summary>
        /// Each group prefixes its own Name, so from an empty basePath a root "Root" holding group
        /// "Sub" with leaf "P" yields the key "Root/Sub/P". That key resolves again through
        /// TryGetProperty on the same root. A group with no children yields nothing.
        /// </summary>
        public override IEnumerable<KeyValuePair<String, ParamConfigurationProperty>> AllProperties(String basePath)
        {
            foreach (ParamConfigurationComponent component in ConfigurationComponents)
            {
                var newPath = string.IsNullOrEmpty(basePath) ? Name : basePath + "/" + Name;
                foreach (var kvp in component.AllProperties(newPath))
                {
                    yield return kvp;
                }
            }
        }

        public override Boolean TryGetProperty(String path, out ParamConfigurationProperty property)
        {
            // On every failure path the out value is a fresh blank property, not null, so callers
            // must rely on the return value.
            property = new ParamConfigurationProperty();

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            var nextLevelSeparatorIndex = path.IndexOf('/');
            if (nextLevelSeparatorIndex == -1)
            {
                return false;
            }

            // All leading slashes are trimmed and the path is retried, so "/Root/P" resolves like
            // "Root/P".
            if (nextLevelSeparatorIndex == 0)
            {
                return TryGetProperty(path.TrimStart('/'), out property);
            }

            var name = path.Substring(0, nextLevelSeparatorIndex);

            // Example: for "Root/Sub/P" this group, named "Root", passes "Sub/P" to its children.
            // The child group "Sub" then passes "P" on, and the leaf named "P" matches.
            if (Name.Equals(name))
            {
                path = path.Substring(nextLevelSeparatorIndex + 1);

                foreach (var component in ConfigurationComponents)
                {
                    if (component.TryGetProperty(path, out property))
                    {
                        return true;
                    }
                }
            }
            return false;

        }

        public override Boolean TryAddProperty(String path, ParamConfigurationProperty property)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            var nextLevelSeparatorIndex = path.IndexOf('/');
            if (nextLevelSeparatorIndex == -1)
            {
                return false;
            }
            if (nextLevelSeparatorIndex == 0)
            {
                return TryAddProperty(path.TrimStart('/'), property);
            }

            var groupName = path.Substring(0, nextLevelSeparatorIndex);

            if (Name.Equals(groupName))
            {
                path = path.Substring(nextLevelSeparatorIndex + 1);
                // When a single segment remains, the property is renamed to it and appended
                // directly here. The list is not searched for a same-named entry first.
                if (path.IndexOf('/') == -1)
                {
                    property.Name = path;
                    ConfigurationComponents.Add(property);
                    return true;
                }
                foreach (var component in ConfigurationComponents)
                {
                    if (component.TryAddProperty(path, property))
                    {
                        return true;
                    }
                }

                //Not found and still not the lowest group in tree. Create new group.

                groupName = path.Substring(0, path.IndexOf('/'));

                // Example: adding "Root/New/P" when Root has no child group "New" creates and
                // appends that group. The recursive call on "New/P" then stores P inside it.
                var grp = new ParamConfigurationGroup() { Name = groupName };

                ConfigurationComponents.Add(grp);

                return grp.TryAddProperty(path, property);
            }

            return false;
        }

        public override Boolean TryRemoveProperty(String path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            var nextLevelSeparatorIndex = path.IndexOf('/');
            if (nextLevelSeparatorIndex == -1)
            {
                return false;
            }
            if (nextLevelSeparatorIndex == 0)
            {
                return TryRemoveProperty(path.TrimStart('/'));
            }

            var name = path.Substring(0, nextLevelSeparatorIndex);

            if (Name.Equals(name))
            {
                path = path.Substring(nextLevelSeparatorIndex + 1);

                foreach (var component in ConfigurationComponents)
                {
                    // A leaf reports true when the trimmed path equals its Name. A group reports
                    // true only when the removal left it empty, so this loop also drops that
                    // now-empty group.
                    if (component.TryRemoveProperty(path))
                    {
                        // Matching by reference is needed because Equals compares only Name.
                        // List.Remove could therefore hit an earlier sibling with the same Name.
                        ConfigurationComponents.RemoveAt(ConfigurationComponents.FindIndex(c => ReferenceEquals(c, component)));
                        break;
                    }
                }

                // The result tells the parent whether this group is now empty. A removal that
                // leaves siblings behind still returns false.
                if (ConfigurationComponents.Count == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #region Parsing

        public override Boolean Parse(XmlElement element)
        {
            try
            {
                Name = element.Name;
                // A DeviceData element is stored as one version property parsed from the element
                // itself, not from its children.
                if (Name == "DeviceData")
                {
                    var version = new ParamConfigurationVersion();
                    if (version.Parse(element))
                    {
                        ConfigurationComponents.Add(version);
                    }
                }
                else
                {
                    // Non-element children such as comments are skipped.
                    foreach (XmlElement node in element.ChildNodes.OfType<XmlElement>())
                    {
                        var property = new ParamConfigurationProperty();
                        // A child with exactly one text node becomes a leaf, and any other child
                        // with content becomes a nested group. A nested group that fails to parse
                        // is dropped without failing this one.
                        if (property.Parse(node) && property.IsProperty(node))
                        {
                            ConfigurationComponents.Add(property);
                        }
                        else if (node.HasChildNodes)
                        {
                            var group = new ParamConfigurationGroup();
                            if (group.Parse(node))
                            {
                                ConfigurationComponents.Add(group);
                            }
                        }
                        else
                        {
                            // A child with no nodes at all, such as <X/>, ends the parse with
                            // false. Children added before it stay in the list.
                            return false;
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

        #endregion

        public override bool IsProperty(XmlElement element)
        {
            return element.NodeType == XmlNodeType.Text;
        }

        public override ParamConfigurationComponent DeepCopy()
        {
            var copy = MemberwiseClone() as ParamConfigurationGroup;
            // MemberwiseClone shares the list reference, so the copy gets its own list filled with
            // recursive copies of each child.
            copy.ConfigurationComponents = new List<ParamConfigurationComponent>();
            foreach (var component in ConfigurationComponents)
            {
                copy.ConfigurationComponents.Add(component.DeepCopy());
            }

            return copy;
        }
    }
}
