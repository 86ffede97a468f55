/*
 * Leaf of the option-definition tree describing one parameter: its display texts, limits, default,
 * data type, flag attributes and optional set of allowed numeric codes. Parse fills these from
 * child elements of the definition XML. For the DeviceData element, ParseData reads the
 * application type and version instead. ValidateValue checks a candidate string against the
 * definition, and CreateComponent produces the matching value-tree property set to the default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
        
namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public class ParamConfigurationOptionsProperty : ParamConfigurationOptionsComponent
    {
        public string AppType { get; set; }

        public string ParameterVersion { get; set; }

        public string ParameterName { get; set; }

        public string Description { get; set; }

        public string MinValue { get; set; }

        public string MaxValue { get; set; }

        public string DefaultValue { get; set; }

        public string DataType { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Flags; the Concealed bit is read and written through the Concealed property.
        /// </summary>
        public enumConfigOptionsAttributesParam Attributes { get; set; }

        /// <summary>
        /// Allowed numeric codes mapped to their labels. When non-empty, values are checked against
        /// these keys alone.
        /// </summary>
        public Dictionary<int, string> Enumeration { get; private set; }

        public bool IsEnumerated
        {
            get
            {
                return this.Enumeration.Count > 0;
            }
        }

        public bool Concealed
        {
            get
            {
                return (this.Attributes & enumConfigOptionsAttributesParam.Concealed) == enumConfigOptionsAttributesParam.Concealed;
            }

            set
            {
                // Setting or clearing changes only the Concealed bit and keeps every other flag.
                if (value)
                {
                    this.Attributes |= enumConfigOptionsAttributesParam.Concealed;
                }
                else
                {
                    this.Attributes &= ~enumConfigOptionsAttributesParam.Concealed;
                }
            }
        }

        public override IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> ConcealedParameters(string basePath)
        {
            if (this.Concealed)
            {
                // Example: base path "Root/A" and name P give "Root/A/P", the same form the value
                // tree uses.
                yield return new KeyValuePair<string, ParamConfigurationOptionsProperty>(basePath + "/" + this.Name, this);
            }
        }

        public override IEnumerable<KeyValuePair<string, ParamConfigurationOptionsProperty>> AllParameters(string basePath)
        {
            yield return new KeyValuePair<string, ParamConfigurationOptionsProperty>(basePath + "/" + this.Name, this);
        }
        
        public ParamConfigurationOptionsProperty()
        {
            this.Enumeration = new Dictionary<int, string>();
        }

        public override bool Parse(System.Xml.XmlElement element)
        {
            // Only a DefaultValue child marks the element as a parameter; the other fields are
            // optional and may stay null.
            bool isProperty = false;

            try
            {
                this.Name = element.Name;
                if (element.SelectSingleNode("ParameterName") != null)
                {
                    this.ParameterName = element["ParameterName"].InnerText;
                }

                if (element.SelectSingleNode("Description") != null)
                {
                    this.Description = element["Description"].InnerText;
                }

                if (element.SelectSingleNode("MinValue") != null)
                {
                    this.MinValue = element["MinValue"].InnerText;
                }

                if (element.SelectSingleNode("MaxValue") != null)
                {
                    this.MaxValue = element["MaxValue"].InnerText;
                }

                if (element.SelectSingleNode("Unit") != null)
                {
                    this.Unit = element["Unit"].InnerText;
                }

                if (element.SelectSingleNode("DefaultValue") != null)
                {
                    this.DefaultValue = element["DefaultValue"].InnerText;
                    isProperty = true;
                }

                if (element.SelectSingleNode("DataType") != null)
                {
                    this.DataType = element["DataType"].InnerText;
                }

                int attributes;
                // A missing or non-numeric Attributes value leaves the flags unchanged; a number
                // is cast to the flag set bit for bit.
                if (element.SelectSingleNode("Attributes") != null && int.TryParse(element["Attributes"].InnerText, out attributes))
                {
                    this.Attributes = (enumConfigOptionsAttributesParam)attributes;
                }

                try
                {
                    if (element["Enumeration"] != null)
                    {
                        // convert '{"1":"OFF","0":"ON"}' to a Dictionary with int to string
                        string json = element["Enumeration"].InnerText;
                        var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

                        var d = serializer.Deserialize<Dictionary<string, string>>(json);
                        foreach (var e in d)
                        {
                            // Keys must be decimal integers. A non-numeric key, or two keys that
                            // parse to the same number such as 1 and 01, throws and is swallowed
                            // below. The entries added before it are kept, so the set can be
                            // partial.
                            this.Enumeration.Add(int.Parse(e.Key), e.Value);
                        }
                    }
                }
                catch (Exception)
                {
                    // silently ignore and do nothing
                }

                // The enumeration step is caught separately, so a broken enumeration never changes
                // whether the element counts as a parameter.
                return isProperty;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ParseData(System.Xml.XmlElement element)
        {
            try
            {
                this.Name = element.Name;
                this.AppType = element["AppType"].InnerText;
                // Needs AppType and a ParameterVersion with at least two child nodes, whose texts
                // are joined, so parts 2 and 5 give "2.5". Any missing piece throws and the method
                // returns false.
                this.ParameterVersion = element["ParameterVersion"].ChildNodes[0].InnerText + "." + element["ParameterVersion"].ChildNodes[1].InnerText;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override ParamConfigurationOptionsComponent DeepCopy()
        {
            ParamConfigurationOptionsProperty propCopy = this.MemberwiseClone() as ParamConfigurationOptionsProperty;
            // MemberwiseClone would share the enumeration map, so the copy gets its own; the other
            // fields are strings and enum values.
            propCopy.Enumeration = new Dictionary<int, string>(this.Enumeration);

            return propCopy;
        }
        
        public override string ToString()
        {
            return String.Format("Property {0}", Name);
        }

        public override ParamConfigurationComponent CreateComponent()
        {
            ParamConfigurationProperty property;

            // The DeviceData definition becomes a version property carrying application type and
            // version. Every other definition becomes a plain property whose value is the default.
            if (Name == "DeviceData")
            {
                property = new ParamConfigurationVersion()
                {
                    AppType = AppType,
                    ParameterVersion = ParameterVersion
                };
            }
            else
            {
                property = new ParamConfigurationProperty()
                {
                    Value = DefaultValue
                };
            }

            // Name is set last and for both kinds, so the value tree uses the same names and paths
            // as the definitions.
            property.Name = Name;

            return property;
        }

        public override bool TryGetProperty(string path, out ParamConfigurationOptionsProperty property)
        {
            if (string.IsNullOrEmpty(path))
            {
                property = null;
                return false;
            }

            // Whitespace and surrounding slashes are ignored, so "/P/" matches a parameter named
            // P. A path with more segments, such as "A/P", never does.
            string fullPath = path.Trim().Trim(new char[] { '/' });

            if (fullPath.Equals(this.Name))
            {
                property = this;
                return true;
            }

            property = null;
            return false;
        }
        
        /// <summary>
        /// Validates that the value matches what is accepted for this parameter - Will only evaluate for range-types - Not enumerated values
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <returns>True if value is accepted, otherwise false</returns>
        public bool ValidateValue(string value)
        {
            // Checks run in order: DeviceData always passes, then null fails, then an enumeration
            // takes precedence over the data type.
            if (this.Name == "DeviceData")
            {
                return true;
            }
            if (value == null)
            {
                return false;
            }

            int valueInt;
            if (IsEnumerated)
            {
                // Only keys count: with codes 0 and 1 defined, "1" passes, while "2" or "ON"
                // fails.
                return int.TryParse(value, out valueInt) && this.Enumeration.ContainsKey(valueInt);
            }
            else if (DataType == "Bool")
            {
                // Bool accepts exactly 0 or 1 written as an integer.
                return int.TryParse(value, out valueInt) && valueInt >= 0 && valueInt <= 1;
            }
            else if (DataType == "Float")
            {
                // NOTE: Parsing floats can be done by formatting the string according to the IFormatProvider before parsing or parsing with the provider to avoid culture issues
                float minValue;
                float maxValue;
                float dataValue;
                // Both limits must parse, or every value is rejected. Bounds are inclusive and
                // read with the invariant culture, so "1.5" parses and "1,5" does not.
                return float.TryParse(MinValue, NumberStyles.Float, CultureInfo.InvariantCulture, out minValue) && float.TryParse(MaxValue, NumberStyles.Float, CultureInfo.InvariantCulture, out maxValue) &&
                float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out dataValue) && minValue <= dataValue && maxValue >= dataValue;
            }
            else if (DataType == "String")
            {
                return true;
            }
            else
            {
                long minValue;
                long maxValue;
                long val;
                // Any other data type is an integer range checked inclusively. With MinValue
                // "0x10" and MaxValue "255", "20" passes and "300" fails.
                return ParseInt(MinValue, out minValue) && ParseInt(MaxValue, out maxValue) &&
                ParseInt(value, out val) && minValue <= val && maxValue >= val;
            }
        }
            
        private bool ParseInt(string valueStr, out long value)
        {
            if (string.IsNullOrEmpty(valueStr))
            {
                value = 0;
                return false;
            }

            // Any "0x" in the text switches to hex: it is removed and the rest parsed as hex, so
            // "0x1F" gives 31. Only a lowercase x is recognized, so "0X1F" goes to decimal parsing
            // and fails.
            if (valueStr.Contains("0x"))
            {
                if (!long.TryParse(valueStr.Replace("0x", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    value = 0;
                    return false;
                }
            }
            else
            {
                // Decimal parsing allows surrounding whitespace and a leading sign.
                if (!Int64.TryParse(valueStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    value = 0;
                    return false;
                }
            }

            return true;
        }
    }
}
