/*
 * Abstract base for the options tree, which describes each parameter's limits, defaults and flags.
 * CreateComponent turns an options node into the matching value-tree node, and the path methods
 * mirror those of the value tree.
 */
using System.Collections.Generic;
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public abstract class ParamConfigurationOptionsComponent
    {
        public string Name { get; set; }

        public abstract bool Parse(XmlElement element);

        public abstract ParamConfigurationComponent CreateComponent();

        public abstract ParamConfigurationOptionsComponent DeepCopy();

        public abstract IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> ConcealedParameters(string basePath);

        public abstract IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> AllParameters(string basePath);

        public abstract bool TryGetProperty(string path, out ParamConfigurationOptionsProperty property);
    }
}
