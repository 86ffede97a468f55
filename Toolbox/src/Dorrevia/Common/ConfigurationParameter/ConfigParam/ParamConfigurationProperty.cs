/*
 * Leaf of the value tree: holds one parameter's raw string value together with a processing state
 * and a value state. It raises an event whenever one of them actually changes. Path operations
 * match only this property's own name, so groups do the descending and use these results to find
 * or remove the leaf.
 */
using System.Collections.Generic;
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public class ParamConfigurationProperty : ParamConfigurationComponent
    {
        private string m_value = string.Empty;
        private ParamConfigurationState m_state;
        /// <summary>
        /// Starts as DefaultValue; the value starts empty and the state at its type's default.
        /// </summary>
        private ParamConfigurationValueState m_valueState = ParamConfigurationValueState.DefaultValue;

        public event ParamConfigurationPropertyValueUpdated ValueUpdated;

        public event ParamConfigurationPropertyValueStateUpdated ValueStateUpdated;

        public event ParamConfigurationPropertyStateChanged StateChanged;

        /// <summary>
        /// Raw string value 
        /// </summary>
        /// <remarks> The value will be raised in ValueUpdate on change (really) </remarks>
        public string Value
        {
            get
            {
                return this.m_value;
            }

            set
            {
                if (this.m_value != value)
                {
                    this.m_value = value;
                    this.ValueUpdated?.Invoke(value);
                }
            }
        }

        public ParamConfigurationState State
        {
            get
            {
                return this.m_state;
            }
            set
            {
                // Like Value and ValueState, handlers run only when the new state differs from the
                // current one, and only after the field is updated.
                if (this.m_state != value)
                {
                    this.m_state = value;
                    this.StateChanged?.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Reflects if the value as been modified
        /// </summary>
        public ParamConfigurationValueState ValueState
        {
            get
            {
                return this.m_valueState;
            }
            set
            {
                if (m_valueState != value)
                {
                    this.m_valueState = value;
                    this.ValueStateUpdated?.Invoke(value);
                }
            }
        }
        
        public override IEnumerable<KeyValuePair<string, ParamConfigurationProperty>> AllProperties(string basePath)
        {
            yield return new KeyValuePair<string, ParamConfigurationProperty>(basePath + "/" + this.Name, this);
        }

        public override bool TryGetProperty(string path, out ParamConfigurationProperty property)
        {
            // A failed lookup leaves a new detached property in the out value rather than null.
            property = new ParamConfigurationProperty();
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // Whitespace and surrounding slashes are ignored, so " /Speed/ " matches a property
            // named Speed.
            string fullPath = path.Trim().Trim(new char[] { '/' });

            if (fullPath.Equals(this.Name))
            {
                property = this;
                return true;
            }

            return false;
        }

        public override bool TryRemoveProperty(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            string fullPath = path.Trim().Trim(new char[] { '/' });

            // True tells the parent group to remove this property; nothing is removed here.
            if (fullPath.Equals(this.Name))
            {
                // Report that it can be removed
                return true;
            }

            return false;
        }

        /// <summary>
        /// A Property cannot add new elements - It only contains values
        /// </summary>
        /// <remarks>
        /// Always returns "false"
        /// </remarks>
        public override bool TryAddProperty(string path, ParamConfigurationProperty property)
        {
            return false;
        }

        public override bool Parse(System.Xml.XmlElement element)
        {
            try
            {
                this.Name = element.Name;
                // Writes the field directly, so parsing sets the value without raising
                // ValueUpdated.
                this.m_value = element.InnerText;

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public override bool IsProperty(System.Xml.XmlElement element)
        {
            // True only for an element whose sole child node is text, such as one holding just 10.
            // An empty element, or text plus a comment, fails.
            return element.ChildNodes.Count == 1 && element.FirstChild.NodeType == System.Xml.XmlNodeType.Text;
        }

        public override ParamConfigurationComponent DeepCopy()
        {
            ParamConfigurationProperty propCopy = this.MemberwiseClone() as ParamConfigurationProperty;
            // MemberwiseClone copies the event handler lists too. Clearing these keeps updates on
            // the copy from reaching the original's value subscribers.
            propCopy.ValueStateUpdated = null;
            propCopy.ValueUpdated = null;

            return propCopy;
        }
    }
}
