/*
 * Abstract base for the option-definition tree, whose nodes describe parameters (limits, default,
 * data type, flags) rather than hold values. CreateComponent turns a definition node into the
 * matching value node. The parameter enumerations return each leaf with its slash-separated path.
 */
using System.Collections.Generic;
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public abstract class ParamConfigurationOptionsComponent
    {
        public string Name { get; set; }

        public abstract bool Parse(System.Xml.XmlElement element);

        public abstract ParamConfigurationComponent CreateComponent();

        public abstract ParamConfigurationOptionsComponent DeepCopy();

        public abstract IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> ConcealedParameters(string basePath);

        public abstract IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> AllParameters(string basePath);
        
        public abstract bool TryGetProperty(string path, out ParamConfigurationOptionsProperty property);
    }
}
