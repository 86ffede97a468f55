/*
 * Abstract base for nodes in a tree of configuration values read from XML, implemented by groups
 * and by value properties. Each node parses its own element. Slash-separated paths are resolved by
 * a group handing the rest of the path down to its children. Equality and hash code use only Name,
 * so two nodes with the same name compare equal whatever their kind or contents.
 */
using System.Collections.Generic;
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public abstract class ParamConfigurationComponent : System.IEquatable<ParamConfigurationComponent>
    {
        public virtual string Name { get; set; } = string.Empty;

        public abstract bool Parse(System.Xml.XmlElement element);

        public abstract bool IsProperty(System.Xml.XmlElement element);

        public abstract IEnumerable<KeyValuePair<string, ParamConfigurationProperty>> AllProperties(string basePath);

        public abstract bool TryGetProperty(string path, out ParamConfigurationProperty property);

        public abstract bool TryAddProperty(string path, ParamConfigurationProperty property);

        public abstract bool TryRemoveProperty(string path);

        public abstract ParamConfigurationComponent DeepCopy();

        bool System.IEquatable<ParamConfigurationComponent>.Equals(ParamConfigurationComponent other)
        {
            if (other == null)
            {
                return false;
            }

            return Name.Equals(other.Name);
        }

        public override bool Equals(object obj)
        {
            return ((System.IEquatable<ParamConfigurationComponent>)this).Equals(obj as ParamConfigurationComponent);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
