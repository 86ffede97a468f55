/*
 * Abstract base for the nodes of a named tree of configuration values read from XML. Groups hold
 * children, and leaf properties hold text values addressed by slash-separated name paths. Equality
 * and hashing use Name alone, so two different nodes with the same Name count as equal.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public abstract class ParamConfigurationComponent : IEquatable<ParamConfigurationComponent>
    {
        #region Properties

        public virtual String Name { get; set; }

        #endregion

        #region Parsing

        public ParamConfigurationComponent()
        {
            Name = string.Empty;
        }

        public abstract Boolean Parse(XmlElement element);
        #endregion

        public abstract bool IsProperty(XmlElement element);

        public abstract IEnumerable<KeyValuePair<String, ParamConfigurationProperty>> AllProperties(String basePath);

        public abstract Boolean TryGetProperty(String path, out ParamConfigurationProperty property);

        public abstract Boolean TryAddProperty(String path, ParamConfigurationProperty property);

        public abstract Boolean TryRemoveProperty(String path);

        public abstract ParamConfigurationComponent DeepCopy();

        bool IEquatable<ParamConfigurationComponent>.Equals(ParamConfigurationComponent other)
        {
            if (other == null)
            {
                return false;
            }
            // Name must stay non-null here and in GetHashCode, since both call methods on it. The
            // constructor starts it as an empty string.
            return Name.Equals(other.Name);
        }

        public override bool Equals(object obj)
        {
            return ((IEquatable<ParamConfigurationComponent>)this).Equals(obj as ParamConfigurationComponent);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
