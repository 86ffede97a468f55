/*
 * Value property for the DeviceData element. After the base parse takes the name and inner text,
 * it reads AppType and joins the first two child nodes of ParameterVersion with a dot; it returns
 * false if any part is missing.
 */
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    internal class ParamConfigurationVersion : ParamConfigurationProperty
    {
        public string AppType { get; set; }

        public string ParameterVersion { get; set; }

        public override bool Parse(System.Xml.XmlElement element)
        {
            if (base.Parse(element))
            {
                try
                {
                    this.AppType = element["AppType"].InnerText;
                    this.ParameterVersion = element["ParameterVersion"].ChildNodes[0].InnerText + "." + element["ParameterVersion"].ChildNodes[1].InnerText;

                    return true;
                }
                catch
                {
                    // Ignore then the values are not valid
                }
            }
            return false;
        }
    }
}
