/*
 * Holds an inner node of the options tree. Parse turns an XML element into option leaves and
 * nested groups and records a slash-led Path holding every ancestor's name. AllParameters flattens
 * all leaves into name-path keys and ConcealedParameters only the concealed ones; TryGetProperty
 * resolves such a key level by level. CreateComponent builds a parallel value tree whose leaves
 * start at their defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Text;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public class ParamConfigurationOptionsGroup : ParamConfigurationOptionsComponent
    {
        /// <summary>
        /// Filled by the constructors and by Parse. Path holds the full name only after Parse has
        /// appended this element's name.
        /// </summary>
        private StringBuilder m_Path;

        public ParamConfigurationOptionsGroup()
        {
            ConfigurationOptionsComponents = new List<ParamConfigurationOptionsComponent>();

            m_Path = new StringBuilder();
            // Path always starts with "/": the parent path passed in goes before it and this
            // element's name is appended, so a nested group reads "/Parent/Name".
            m_Path.Append('/');
        }

        public ParamConfigurationOptionsGroup(string nodePath)
            : this()
        {
            // Example: a child built with the parent Path "/Config" starts as "/Config/" and
            // becomes "/Config/Sub" once Parse reads element Sub.
            m_Path.Insert(0, nodePath);
        }

        public List<ParamConfigurationOptionsComponent> ConfigurationOptionsComponents { get; private set; }

        public string Path { get { return m_Path.ToString(); } }

        public override IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> ConcealedParameters(string basePath)
        {
            foreach (ParamConfigurationOptionsComponent component in ConfigurationOptionsComponents)
            {
                // Keys carry no leading slash: a group "Config" holding leaf "Speed" reports
                // "Config/Speed" from an empty basePath, unlike the slash-led Path.
                var newPath = string.IsNullOrEmpty(basePath) ? Name : basePath + "/" + Name;
                foreach (var kvp in component.ConcealedParameters(newPath))
                {
                    yield return kvp;
                }
            }
        }

        public override IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> AllParameters(string basePath)
        {
            foreach (ParamConfigurationOptionsComponent component in ConfigurationOptionsComponents)
            {
                var newPath = string.IsNullOrEmpty(basePath) ? Name : basePath + "/" + Name;
                foreach (var kvp in component.AllParameters(newPath))
                {
                    yield return kvp;
                }
            }
        }

        public override bool TryGetProperty(string path, out ParamConfigurationOptionsProperty property)
        {
            if (string.IsNullOrEmpty(path))
            {
                property = null;
                return false;
            }

            var nextLevelSeparatorIndex = path.IndexOf('/');
            if (nextLevelSeparatorIndex == -1)
            {
                property = null;
                return false;
            }

            // Leading slashes are trimmed and the lookup retried. The first segment must then
            // equal this group's Name before the rest goes to the children in list order.
            if (nextLevelSeparatorIndex == 0)
            {
                return TryGetProperty(path.TrimStart('/'), out property);
            }

            var name = path.Substring(0, nextLevelSeparatorIndex);

            if (Name.Equals(name))
            {
                path = path.Substring(nextLevelSeparatorIndex + 1);

                foreach (var component in ConfigurationOptionsComponents)
                {
                    if (component.TryGetProperty(path, out property))
                    {
                        return true;
                    }
                }
            }

            property = null;
            return false;

        }

        public override Boolean Parse(XmlElement element)
        {
            try
            {
                Name = element.Name;
                m_Path.Append(element.Name);
                if (Name == "DeviceData")
                {
                    var versionOptions = new ParamConfigurationOptionsProperty();
                    // The DeviceData element is read as one leaf holding AppType and
                    // ParameterVersion. If that read fails, the group is kept without it.
                    if (versionOptions.ParseData(element))
                    {
                        ConfigurationOptionsComponents.Add(versionOptions);
                    }
                }
                else
                {
                    foreach (XmlElement node in element.ChildNodes.OfType<XmlElement>())
                    {
                        var option = new ParamConfigurationOptionsProperty();
                        // A child counts as an option leaf only when it has a DefaultValue child.
                        // Otherwise a child with content is parsed as a nested group that inherits
                        // this Path.
                        if (option.Parse(node))
                        {
                            ConfigurationOptionsComponents.Add(option);
                        }
                        else if (node.HasChildNodes)
                        {
                            var group = new ParamConfigurationOptionsGroup(Path);
                            if (group.Parse(node))
                            {
                                ConfigurationOptionsComponents.Add(group);
                            }
                        }
                        else
                        {
                            // A childless element that is not a valid option ends the parse with
                            // false, keeping the children added so far.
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

        public override string ToString()
        {
            return string.Format("Group {0} ({1} entries)", Name, ConfigurationOptionsComponents.Count);
        }

        public override ParamConfigurationComponent CreateComponent()
        {
            // Children are converted in list order, so the value tree keeps the options tree's
            // shape and names.
            var component = new ParamConfigurationGroup();
            foreach (var item in ConfigurationOptionsComponents)
            {
                component.ConfigurationComponents.Add(item.CreateComponent());
            }
            component.Name = Name;
            return component;
        }

        public override ParamConfigurationOptionsComponent DeepCopy()
        {
            var copy = MemberwiseClone() as ParamConfigurationOptionsGroup;
            // Each child is copied through its own DeepCopy, so the copy's list and leaf objects
            // are separate from the original's.
            copy.ConfigurationOptionsComponents = ConfigurationOptionsComponents.Select(item => item.DeepCopy()).ToList();
            return copy;
        }
    }
}
