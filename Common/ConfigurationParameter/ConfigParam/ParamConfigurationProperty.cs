/*
 * Holds one leaf of the value tree: a named text Value with a State and a ValueState, each raising
 * its own event when set to a different value. Parse loads the name and text from an XML element.
 * The path methods let the enclosing groups find or prune the leaf by Name.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public class ParamConfigurationProperty : ParamConfigurationComponent
    {
        #region Constructors
        public ParamConfigurationProperty()
        {
            m_value = string.Empty;
            m_valueState = ParamConfigurationValueState.DefaultValue;
        }
        #endregion

        #region Properties

        public string Value
        {
            get { return m_value; }
            set
            {
                // Setting an equal value does nothing, so handlers fire only on real changes.
                // State and ValueState follow the same rule.
                if (m_value != value)
                {
                    m_value = value;
                    if (ValueUpdated != null)
                    {
                        ValueUpdated(value);
                    }
                }
            }
        }
        private string m_value;

        public ParamConfigurationState State
        {
            get { return m_state; }
            set
            {
                if (m_state != value)
                {
                    m_state = value;
                    if (StateChanged != null)
                    {
                        StateChanged(value);
                    }
                }
            }
        }
        private ParamConfigurationState m_state;

        public ParamConfigurationValueState ValueState
        {
            get { return m_valueState; }
            set
            {
                if (m_valueState != value)
                {
                    m_valueState = value;
                    if (ValueStateUpdated != null)
                    {
                        ValueStateUpdated(value);
                    }
                }
            }
        }
        private ParamConfigurationValueState m_valueState;

        public event ParamConfigurationPropertyValueUpdated ValueUpdated;

        public event ParamConfigurationPropertyValueStateUpdated ValueStateUpdated;

        public event ParamConfigurationPropertyStateChanged StateChanged;
        #endregion
        public override IEnumerable<KeyValuePair<string, ParamConfigurationProperty>> AllProperties(string basePath)
        {
            yield return new KeyValuePair<string, ParamConfigurationProperty>(basePath + "/" + Name, this);
        }

        public override bool TryGetProperty(string path, out ParamConfigurationProperty property)
        {
            // On a miss the out value is a new blank property, not null.
            property = new ParamConfigurationProperty();

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            if (path.Trim().Trim('/').Equals(Name))
            {
                property = this;
                return true;
            }
            return false;
        }

        public override Boolean TryRemoveProperty(String path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // True only tells the parent group that this is the named leaf; the parent removes it
            // from its list.
            return path.Trim().Trim('/').Equals(Name) ? true : false;
        }

        public override bool TryAddProperty(string path, ParamConfigurationProperty property)
        {
            // A leaf holds no children, so insertion always fails here and the parent group tries
            // its other children.
            return false;
        }

        #region Parsing

        public override Boolean Parse(XmlElement element)
        {
            try
            {
                Name = element.Name;
                // The field is set directly, so loading raises no ValueUpdated event, and
                // ValueState stays as the constructor set it.
                m_value = element.InnerText;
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
            // Example: <Speed>10</Speed> counts as a property. <Speed/> has no child, and text
            // mixed with a comment or element gives two children, so neither counts.
            return (element.ChildNodes.Count == 1 && (element.FirstChild.NodeType == XmlNodeType.Text));
        }

        public override ParamConfigurationComponent DeepCopy()
        {
            var copy = MemberwiseClone() as ParamConfigurationProperty;
            // The copy starts without the original's ValueUpdated and ValueStateUpdated
            // subscribers, so changes to it do not reach those handlers.
            copy.ValueStateUpdated = null;
            copy.ValueUpdated = null;

            return copy;
        }
    }
}
