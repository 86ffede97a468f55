/*
 * Reads an application type and a two-part parameter version from an XML element, once the base
 * class has parsed it.
 */
using Dorrevia.Toolbox.Application;
using System.Xml;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.BusinessLogic.ConfigParam
{
    class ParamConfigurationVersion : ParamConfigurationProperty
    {
        public string AppType { get; set; }
        public string ParameterVersion { get; set; }
        public override bool Parse(XmlElement element)
        {
            if (base.Parse(element))
            {
                try
                {
                    // AppType is set before the version is read, so it stays assigned even if the
                    // version step then fails.
                    this.AppType = element["AppType"].InnerText;
                    // Joins the first two child nodes with a dot, so children 2 and 7 give "2.7";
                    // a missing element or fewer than two children throws, and the method returns
                    // false.
                    this.ParameterVersion = element["ParameterVersion"].ChildNodes[0].InnerText + "."
                                    + element["ParameterVersion"].ChildNodes[1].InnerText;
                    return true;
                }
                catch
                {
                }
            }

            return false;
        }
    }
}
