/*
 * Value-tree leaf for the DeviceData element that also keeps the application type and a dotted
 * parameter version. Parse first runs the base parse, then reads AppType and the first two
 * children of ParameterVersion. Any missing part makes it return false.
 */
using System;
using System.Xml;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    class ParamConfigurationVersion : ParamConfigurationProperty
    {
        #region Properties

        public string AppType { get; set; }

        public string ParameterVersion { get; set; }


        #endregion

        #region Parsing
        public override Boolean Parse(XmlElement element)
        {
            if (base.Parse(element))
            {
                try
                {
                    AppType = element["AppType"].InnerText;

                    ParameterVersion = element["ParameterVersion"].ChildNodes[0].InnerText + "." + element["ParameterVersion"].ChildNodes[1].InnerText;

                    return true;
                }
                catch
                {
                }
            }
            return false;
        }
        #endregion
    }
}
