/*
 * Describes one configurable parameter in the options tree. Parse reads its optional descriptive
 * children, limits, default, flag bits and enumeration table from XML, while ParseData reads the
 * special DeviceData element instead. ValidateValue checks a candidate text value against these
 * rules, and CreateComponent makes the value-tree leaf that starts from the default. A lookup
 * matches this leaf only by its own Name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Web.Script.Serialization;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public class ParamConfigurationOptionsProperty : ParamConfigurationOptionsComponent
    {
        #region Properties

        public string AppType { get; set; }

        public string ParameterVersion { get; set; }

        public string ParameterName { get; set; }

        public string Description { get; set; }

        public string MinValue { get; set; }

        public string MaxValue { get; set; }

        public string DefaultValue { get; set; }

        public string DataType { get; set; }

        public string Unit { get; set; }

        public enumConfigOptionsAttributesParam Attributes { get; set; }

        public Dictionary<int, string> Enumeration { get; private set; }

        /// <summary>
        /// True once Parse has loaded at least one enumeration entry. ValidateValue then checks
        /// values against its keys instead of MinValue and MaxValue.
        /// </summary>
        public bool IsEnumerated { get { return Enumeration.Count > 0; } }

        public bool Concealed
        {
            // Concealed is one bit of Attributes; the setter changes only that bit and keeps the
            // others.
            get { return (Attributes & enumConfigOptionsAttributesParam.Concealed) == enumConfigOptionsAttributesParam.Concealed; }
            set
            {
                if (value)
                {
                    Attributes |= enumConfigOptionsAttributesParam.Concealed;
                }
                else
                {
                    Attributes &= ~enumConfigOptionsAttributesParam.Concealed;
                }
            }
        }

        public override IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> ConcealedParameters(string basePath)
        {
            if (Concealed)
            {
                yield return new KeyValuePair<string, ParamConfigurationOptionsProperty>(basePath + "/" + Name, this);
            }
        }

        public override IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> AllParameters(string basePath)
        {
            yield return new KeyValuePair<string, ParamConfigurationOptionsProperty>(basePath + "/" + Name, this);
        }

        #endregion

        #region Constructors

        public ParamConfigurationOptionsProperty()
        {
            Enumeration = new Dictionary<int, string>();
        }

        #endregion

        #region Parsing

        public override Boolean Parse(XmlElement element)
        {
            bool defaultValueExists = false;

            try
            {
                Name = element.Name;

                // Each optional child is read only when present. An absent child leaves its
                // property unchanged, which is null on a new instance.
                if (element.SelectSingleNode("ParameterName") != null)
                {
                    ParameterName = element["ParameterName"].InnerText;
                }

                if (element.SelectSingleNode("Description") != null)
                {
                    Description = element["Description"].InnerText;
                }

                if (element.SelectSingleNode("MinValue") != null)
                {
                    MinValue = element["MinValue"].InnerText;
                }

                if (element.SelectSingleNode("MaxValue") != null)
                {
                    MaxValue = element["MaxValue"].InnerText;
                }

                if (element.SelectSingleNode("Unit") != null)
                {
                    Unit = element["Unit"].InnerText;
                }

                if (element.SelectSingleNode("DefaultValue") != null)
                {
                    DefaultValue = element["DefaultValue"].InnerText;
                    // Only a DefaultValue child makes Parse succeed. The options group relies on
                    // this to tell a parameter leaf from a nested group.
                    defaultValueExists = true;
                }
                if (element.SelectSingleNode("DataType") != null)
                {
                    DataType = element["DataType"].InnerText;
                }

                int attributes;
                // Attributes must be a decimal integer, which is cast straight to the flag enum.
                // Missing or non-numeric text leaves Attributes unchanged.
                if (element.SelectSingleNode("Attributes") != null && int.TryParse(element["Attributes"].InnerText, out attributes))
                {
                    Attributes = (enumConfigOptionsAttributesParam)attributes;
                }

                try
                {
                    if (element["Enumeration"] != null)
                    {
                        // The text is a JSON object with integer keys; for example
                        // {"0":"Off","1":"On"} gives Enumeration[1] = "On".
                        string enumDictionary = element["Enumeration"].InnerText;
                        var javaScriptSerializer = new JavaScriptSerializer();
                        Dictionary<string, string> enumeration = javaScriptSerializer.Deserialize<Dictionary<string, string>>(enumDictionary);
                        foreach (var item in enumeration)
                        {
                            // Bad JSON, a non-integer key or two keys with the same integer value
                            // throws here. The inner catch swallows it and keeps the entries added
                            // so far, and Parse still returns by DefaultValue alone.
                            Enumeration.Add(int.Parse(item.Key), item.Value);
                        }
                    }
                }
                catch (Exception)
                {
                }

                return defaultValueExists;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Boolean ParseData(XmlElement element)
        {
            try
            {
                Name = element.Name;

                AppType = element["AppType"].InnerText;

                // The version joins the text of the first two child nodes with a dot, so children
                // 2 and 5 give "2.5". A missing AppType or fewer than two children throws, and the
                // method returns false.
                ParameterVersion = element["ParameterVersion"].ChildNodes[0].InnerText +
                                   "." +
                                   element["ParameterVersion"].ChildNodes[1].InnerText;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        public override ParamConfigurationOptionsComponent DeepCopy()
        {
            var copy = MemberwiseClone() as ParamConfigurationOptionsProperty;
            // The Enumeration dictionary is copied so the copy can change its entries on its own;
            // the string fields are immutable and shared.
            copy.Enumeration = new Dictionary<int, string>(Enumeration);
            return copy;
        }

        public override string ToString()
        {
            return string.Format("Property {0}", Name);
        }

        public override ParamConfigurationComponent CreateComponent()
        {
            ParamConfigurationProperty prop;
            if (Name == "DeviceData")
            {
                // A DeviceData leaf becomes a version node carrying the parsed AppType and
                // ParameterVersion. Every other leaf becomes a plain property whose Value is the
                // DefaultValue.
                prop = new ParamConfigurationVersion { AppType = AppType, ParameterVersion = ParameterVersion };
            }
            else
            {
                prop = new ParamConfigurationProperty { Value = DefaultValue };
            }
            prop.Name = Name;
            return prop;
        }

        public override bool TryGetProperty(string path, out ParamConfigurationOptionsProperty property)
        {
            if (string.IsNullOrEmpty(path))
            {
                property = null;
                return false;
            }

            // Whitespace and surrounding slashes are trimmed, so "/Speed/" matches a leaf named
            // Speed, while "Config/Speed" does not.
            if (path.Trim().Trim('/').Equals(Name))
            {
                property = this;
                return true;
            }
            property = null;
            return false;
        }

        public bool ValidateValue(string value)
        {

            if (Name == "DeviceData")
            {
                return true;
            }

            if (value == null)
            {
                return false;
            }

            // Preset values for properties and Enums
            int intValue;
            // The checks run in a fixed order and the first that applies decides. Enumeration
            // comes first, then Bool, Float and String by DataType; any other DataType is checked
            // as an integer range.
            if (IsEnumerated)
            {
                return int.TryParse(value, out intValue) && Enumeration.ContainsKey(intValue);
            }

            // checks for Bool value
            if (DataType == "Bool")
            {
                return int.TryParse(value, out intValue) && intValue >= 0 && intValue <= 1;
            }
            //checks for float value
            float minFloat, maxFloat, valFloat;
            if (DataType == "Float")
            {
                // Float bounds are inclusive and parsed with the invariant culture, so "0.5" is
                // read with a dot in any locale. A missing MinValue or MaxValue fails every value.
                return float.TryParse(MinValue, NumberStyles.Float, CultureInfo.InvariantCulture, out minFloat) &&
                       float.TryParse(MaxValue, NumberStyles.Float, CultureInfo.InvariantCulture, out maxFloat) &&
                       float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out valFloat) &&
                       minFloat <= valFloat && maxFloat >= valFloat;

            }

            //checks for string value
            if (DataType == "String")
            {
                return true;
            }

            long minLong, maxLong, valLong;
            // Example: MinValue "0x10", MaxValue "255" and value "100" parse to 16, 255 and 100,
            // so the value passes. Missing bounds fail through ParseInt.
            return ParseInt(MinValue, out minLong) && ParseInt(MaxValue, out maxLong) && ParseInt(value, out valLong) &&
                   minLong <= valLong && maxLong >= valLong;
        }

        private bool ParseInt(string valueStr, out long value)
        {
            if (string.IsNullOrEmpty(valueStr))
            {
                value = 0;
                return false;
            }


            // Any "0x" in the text is removed and the rest is read as hex, so "0x1F" gives 31. An
            // uppercase "0X" goes to the decimal parse and fails.
            if (valueStr.Contains("0x"))
            {
                if (!long.TryParse(valueStr.Replace("0x", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    value = 0;
                    return false;
                }
            }
            else if (!long.TryParse(valueStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                value = 0;
                return false;
            }

            return true;
        }
    }
}
