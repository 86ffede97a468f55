/*
 * Inner node of the option-definition tree, mirroring the value-tree group. It parses nested XML
 * into child groups and parameter definitions, resolves slash-separated paths the same way, and
 * enumerates parameters with their full paths. Besides the name, it keeps an absolute path string
 * built during parsing from the parent's path. CreateComponent walks the whole subtree to produce
 * a value tree whose properties start at their default values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public class ParamConfigurationOptionsGroup : ParamConfigurationOptionsComponent
    {
        /// <summary>
        /// Always starts with "/". The constructor puts the parent's path before it and Parse
        /// appends the name, so a nested group reads "/Parent/Name"; reading Path returns the
        /// current text.
        /// </summary>
        private StringBuilder m_Path = null;

        /// <summary>
        /// Starts the path as "/", so a root group that parses a Root element ends up with Path
        /// "/Root".
        /// </summary>
        public ParamConfigurationOptionsGroup()
        {
            this.ConfigurationOptionsComponents = new List<ParamConfigurationOptionsComponent>();
            this.m_Path = new StringBuilder();
            this.m_Path.Append('/');
        }

        public ParamConfigurationOptionsGroup(string nodePath) : this()
        {
            this.m_Path.Insert(0, nodePath);
        }

        public List<ParamConfigurationOptionsComponent> ConfigurationOptionsComponents { get; private set; }

        public string Path
        {
            get
            {
                return this.m_Path.ToString();
            }
        }
        
        /// <summary>
        /// Builds paths the same way as AllParameters, but each leaf yields itself only when its
        /// Concealed flag is set. So this lists just the concealed parameters, with paths such as
        /// "Root/A/P".
        /// </summary>
        public override IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> ConcealedParameters(string basePath)
        {
            foreach (ParamConfigurationOptionsComponent item in this.ConfigurationOptionsComponents)
            {
                string childBasePath = string.IsNullOrEmpty(basePath) ? this.Name : basePath + "/" + this.Name;

                foreach (KeyValuePair<string, ParamConfigurationOptionsProperty> prop in item.ConcealedParameters(childBasePath))
                {
                    yield return prop;
                }
            }
        }

        public override IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> AllParameters(string basePath)
        {
            foreach (ParamConfigurationOptionsComponent item in this.ConfigurationOptionsComponents)
            {
                string childBasePath = string.IsNullOrEmpty(basePath) ? this.Name : basePath + "/" + this.Name;

                foreach (KeyValuePair<string, ParamConfigurationOptionsProperty> prop in item.AllParameters(childBasePath))
                {
                    yield return prop;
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

            // Resolves paths like the value-tree group: leading slashes are dropped, the first
            // segment must be this group's name, and the rest goes to each child in order. Unlike
            // there, a failed lookup yields null.
            int nextPathSeparatorIndex = path.IndexOf('/');
            if (nextPathSeparatorIndex == -1)
            {
                property = null;
                return false;
            }
            else if (nextPathSeparatorIndex == 0)
            {
                // Get rid of any leading slashes
                return TryGetProperty(path.TrimStart(new char[] { '/' }), out property);
            }
            else
            {
                // Next part of the path
                string currentPath = path.Substring(0, nextPathSeparatorIndex);
                if (this.Name.Equals(currentPath))
                {
                    path = path.Substring(nextPathSeparatorIndex + 1);
                    foreach (ParamConfigurationOptionsComponent component in this.ConfigurationOptionsComponents)
                    {
                        if (component.TryGetProperty(path, out property))
                        {
                            return true;
                        }
                    }
                }
            }

            property = null;
            return false;
        }

        public override bool Parse(System.Xml.XmlElement element)
        {
            try
            {
                this.Name = element.Name;

                // Parse must run once per instance, because each call appends the element name to
                // the path again.
                this.m_Path.Append(element.Name);

                // A DeviceData element becomes one definition holding its application type and
                // version. If those can't be read, the group stays empty but parsing still
                // succeeds.
                if (this.Name == "DeviceData")
                {
                    ParamConfigurationOptionsProperty component = new ParamConfigurationOptionsProperty();
                    if (component.ParseData(element))
                    {
                        this.ConfigurationOptionsComponents.Add(component);
                    }
                }
                else
                {
                    foreach (System.Xml.XmlElement item in element.ChildNodes.OfType<System.Xml.XmlElement>())
                    {
                        ParamConfigurationOptionsProperty property = new ParamConfigurationOptionsProperty();
                        // Parse succeeds only for an element with a DefaultValue child, which
                        // marks a parameter definition. Any other element with children is treated
                        // as a group.
                        if (property.Parse(item))
                        {
                            this.ConfigurationOptionsComponents.Add(property);
                        }
                        else if (item.HasChildNodes)
                        {
                            // The child starts from this group's finished path, so parsing A
                            // inside "/Root" gives it "/Root/A".
                            ParamConfigurationOptionsGroup group = new ParamConfigurationOptionsGroup(this.Path);
                            if (group.Parse(item))
                            {
                                this.ConfigurationOptionsComponents.Add(group);
                            }
                        }
                        else
                        {
                            // Invalid section without child nodes and not parsable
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
            return String.Format("Group {0} ({1} entries)", Name, ConfigurationOptionsComponents.Count);
        }

        public override ParamConfigurationComponent CreateComponent()
        {
            // The value group gets one child per definition, in the same order, each built by that
            // definition's own CreateComponent; parameters start at their DefaultValue.
            var group = new ParamConfigurationGroup();
            foreach (var item in ConfigurationOptionsComponents)
            {
                group.ConfigurationComponents.Add(item.CreateComponent());
            }

            group.Name = this.Name;
            
            return group;
        }
        
        public override ParamConfigurationOptionsComponent DeepCopy()
        {
            ParamConfigurationOptionsGroup groupCopy = this.MemberwiseClone() as ParamConfigurationOptionsGroup;
            // Children are deep-copied into a new list, so adding or removing children on the copy
            // leaves the original's list untouched.
            groupCopy.ConfigurationOptionsComponents = this.ConfigurationOptionsComponents.Select(item => item.DeepCopy()).ToList();
            
            return groupCopy;
        }
    }
}
