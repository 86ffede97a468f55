/*
 * Builds a device's object dictionary from the ObjectDictionary element of a device description.
 * Each Object element becomes one entry, or one entry per SubObject child when it has any. The
 * DataType attribute picks the .NET value type, and the generic CreateEntry is then invoked
 * through reflection for that type. ParseValue turns the Default, Min, Max and Choice texts into
 * typed values. Add keeps the address lookup and the ordered list in step. Scaling expressions are
 * only collected here, and the caller applies them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public abstract partial class Device
    {
        /// <summary>
        /// The entries of a device, keyed by index and subindex, as described by the
        /// ObjectDictionary element of a device description (see Config/README.md).
        /// </summary>
        public class ObjectDictionary
        {
            /// <summary>
            /// m_entries answers lookups by address, while m_order keeps the sequence that Entries
            /// and Count expose. Both must always hold the same entries.
            /// </summary>
            private readonly Dictionary<ODMultiplexer, ODEBasic> m_entries = new Dictionary<ODMultiplexer, ODEBasic>(new ODMultiplexerComparer());
            private readonly List<ODEBasic> m_order = new List<ODEBasic>();

            /// <summary>
            /// The entries in the order of the description.
            /// </summary>
            public IEnumerable<ODEBasic> Entries
            {
                get { return m_order; }
            }

            public int Count
            {
                get { return m_order.Count; }
            }

            public bool TryGetEntry(ODMultiplexer mux, out ODEBasic entry)
            {
                return m_entries.TryGetValue(mux, out entry);
            }

            /// <summary>
            /// On a duplicate address the later entry wins. The earlier one leaves both
            /// collections, and the new one goes to the end of the order.
            /// </summary>
            private void Add(ODEBasic entry)
            {
                if (m_entries.ContainsKey(entry.Multiplexer))
                {
                    m_order.Remove(m_entries[entry.Multiplexer]);
                }
                m_entries[entry.Multiplexer] = entry;
                m_order.Add(entry);
            }

            /// <summary>
            /// Builds the dictionary from an ObjectDictionary element. Every created entry's
            /// address is added to entryOrder and its name to entryNames; entries with a Scaling
            /// expression are returned in scaledEntries, to get their scaler once the device exists.
            /// </summary>
            public static ObjectDictionary CreateFromXmlConfiguration(XmlElement odElement, List<ODMultiplexer> entryOrder, Dictionary<ODMultiplexer, string> entryNames, Device device, out Dictionary<ODEBasic, string> scaledEntries)
            {
                // scaledEntries is assigned before the null check, so a missing element still
                // yields an empty dictionary and an empty map.
                var result = new ObjectDictionary();
                scaledEntries = new Dictionary<ODEBasic, string>();
                if (odElement == null)
                {
                    return result;
                }

                // Text, comment nodes and elements not named Object are skipped.
                foreach (XmlNode node in odElement.ChildNodes)
                {
                    XmlElement obj = node as XmlElement;
                    if (obj == null || obj.Name != "Object")
                    {
                        continue;
                    }

                    ushort index = (ushort)ParseNumber(obj.GetAttribute("Index"));
                    // Once an Object has a SubObject, only its SubObjects become entries. The
                    // Object then contributes its Index and its Name, which becomes a prefix of
                    // each SubObject's name.
                    bool hasSubObjects = false;
                    foreach (XmlNode subNode in obj.ChildNodes)
                    {
                        XmlElement sub = subNode as XmlElement;
                        if (sub == null || sub.Name != "SubObject")
                        {
                            continue;
                        }
                        hasSubObjects = true;
                        byte subindex = (byte)ParseNumber(sub.GetAttribute("SubIndex"));
                        AddEntry(result, index, subindex, sub, obj.GetAttribute("Name"), entryOrder, entryNames, scaledEntries);
                    }

                    if (!hasSubObjects)
                    {
                        // A plain Object is subindex 0 unless it says otherwise, and it gets no
                        // name prefix.
                        byte subindex = obj.HasAttribute("SubIndex") ? (byte)ParseNumber(obj.GetAttribute("SubIndex")) : (byte)0;
                        AddEntry(result, index, subindex, obj, null, entryOrder, entryNames, scaledEntries);
                    }
                }

                return result;
            }

            private static void AddEntry(ObjectDictionary od, ushort index, byte subindex, XmlElement element, string objectName,
                List<ODMultiplexer> entryOrder, Dictionary<ODMultiplexer, string> entryNames, Dictionary<ODEBasic, string> scaledEntries)
            {
                // The entry type is known only from the text, so CreateEntry<T> is closed over it
                // at run time. An unknown DataType stops the whole build with a FormatException.
                Type type = ValueTypeOf(element.GetAttribute("DataType"));
                var create = typeof(ObjectDictionary).GetMethod("CreateEntry", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).MakeGenericMethod(type);
                ODEBasic entry = (ODEBasic)create.Invoke(null, new object[] { index, subindex, element });

                string name = element.GetAttribute("Name");
                // Object "Speed" with SubObject "Max" gives the name "Speed - Max".
                entry.Name = string.IsNullOrEmpty(objectName) ? name : objectName + " - " + name;
                entry.Description = element.HasAttribute("Description") ? element.GetAttribute("Description") : entry.Name;
                entry.Unit = element.GetAttribute("Unit");
                entry.Comment = element.GetAttribute("Comment");
                // A missing Access attribute reads as empty text, which AccessTypeOf maps to rw.
                entry.Access = AccessTypeOf(element.GetAttribute("Access"));
                // Only "false", in any case, hides the entry, so a missing attribute leaves it
                // visible.
                entry.IsVisible = !element.GetAttribute("Visible").Equals("false", StringComparison.OrdinalIgnoreCase);
                if (element.HasAttribute("PnIndex"))
                {
                    entry.MappedPnMultiplexer = new ODMultiplexer((ushort)ParseNumber(element.GetAttribute("PnIndex")),
                        (byte)(element.HasAttribute("PnSubIndex") ? ParseNumber(element.GetAttribute("PnSubIndex")) : 0));
                }
                if (element.HasAttribute("Scaling"))
                {
                    // Only the expression text is kept here; the caller turns it into a scaler
                    // once the device has its bus.
                    scaledEntries[entry] = element.GetAttribute("Scaling");
                }

                od.Add(entry);
                // entryOrder gets the address again on a duplicate, while entryNames keeps only
                // the latest name.
                entryOrder.Add(entry.Multiplexer);
                entryNames[entry.Multiplexer] = entry.Name;
            }

            private static ODEBasic CreateEntry<T>(ushort index, byte subindex, XmlElement element)
            {
                // Without a Default, string and byte[] entries start as empty values rather than
                // null.
                T defaultValue = element.HasAttribute("Default") ? ParseValue<T>(element.GetAttribute("Default")) : DefaultOf<T>();
                var entry = new ObjectDictionaryEntry<T>(index, subindex, defaultValue);
                if (element.HasAttribute("Min"))
                {
                    entry.MinValue = ParseValue<T>(element.GetAttribute("Min"));
                }
                if (element.HasAttribute("Max"))
                {
                    entry.MaxValue = ParseValue<T>(element.GetAttribute("Max"));
                }

                string dataType = element.GetAttribute("DataType").ToUpperInvariant();
                entry.DataTypeSpec = dataType == "VISIBLE_STRING" ? DataTypeSpec.VisibleString
                                   : (dataType == "OCTET_STRING" || dataType == "DOMAIN") ? DataTypeSpec.OctetString
                                   : dataType == "BOOLEAN" ? DataTypeSpec.Boolean
                                   : DataTypeSpec.NotDefined;
                // ArrayLength overrides whatever spec DataType gave.
                if (element.HasAttribute("ArrayLength"))
                {
                    entry.CreateArrayOfValues((int)ParseNumber(element.GetAttribute("ArrayLength")));
                    entry.DataTypeSpec = DataTypeSpec.Array;
                }

                // AllowedValues and ChoiceListNames grow together, so the same index pairs each
                // value with its name.
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement choice = node as XmlElement;
                    if (choice != null && choice.Name == "Choice")
                    {
                        entry.AllowedValues.Add(ParseValue<T>(choice.GetAttribute("Value")));
                        entry.ChoiceListNames.Add(choice.GetAttribute("Name"));
                    }
                }
                return entry;
            }

            private static T DefaultOf<T>()
            {
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)string.Empty;
                }
                if (typeof(T) == typeof(byte[]))
                {
                    return (T)(object)new byte[0];
                }
                return default(T);
            }

            private static T ParseValue<T>(string text)
            {
                Type type = typeof(T);
                if (type == typeof(string))
                {
                    return (T)(object)text;
                }
                if (type == typeof(byte[]))
                {
                    // Spaces and an optional 0x are dropped before the text is read as two hex
                    // digits per byte, so "0x01 A2" gives {0x01, 0xA2}.
                    string hex = text.Replace(" ", string.Empty);
                    if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    {
                        hex = hex.Substring(2);
                    }
                    byte[] bytes = new byte[hex.Length / 2];
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
                    }
                    return (T)(object)bytes;
                }
                if (type == typeof(bool))
                {
                    // Only "1" or "true", in any case, gives true. Any other text, such as "0" or
                    // "yes", gives false.
                    return (T)(object)(text.Trim() == "1" || text.Trim().Equals("true", StringComparison.OrdinalIgnoreCase));
                }
                if (type == typeof(float) || type == typeof(double))
                {
                    // Parsed with the invariant culture, so "1.5" means one and a half everywhere.
                    return (T)Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                }
                // Integers go through Device.ConvertValue, which keeps the bit pattern. "0xFFFF"
                // for an INTEGER16 becomes 65535 and then -1, and "-1" for an UNSIGNED8 becomes
                // 255.
                return (T)ConvertValue(ParseNumber(text), type);
            }

            private static Type ValueTypeOf(string dataType)
            {
                // Matching ignores case, and OCTET_STRING and DOMAIN share byte[].
                switch (dataType.ToUpperInvariant())
                {
                    case "BOOLEAN": return typeof(bool);
                    case "INTEGER8": return typeof(sbyte);
                    case "INTEGER16": return typeof(short);
                    case "INTEGER32": return typeof(int);
                    case "INTEGER64": return typeof(long);
                    case "UNSIGNED8": return typeof(byte);
                    case "UNSIGNED16": return typeof(ushort);
                    case "UNSIGNED32": return typeof(uint);
                    case "UNSIGNED64": return typeof(ulong);
                    case "REAL32": return typeof(float);
                    case "REAL64": return typeof(double);
                    case "VISIBLE_STRING": return typeof(string);
                    case "OCTET_STRING":
                    case "DOMAIN": return typeof(byte[]);
                    default: throw new FormatException("Unknown data type '" + dataType + "'");
                }
            }

            private static AccessType AccessTypeOf(string access)
            {
                // Matching ignores case, and any other text, including an empty one, means
                // read-write.
                switch (access.ToLowerInvariant())
                {
                    case "ro": return AccessType.read;
                    case "wo": return AccessType.write;
                    case "const": return AccessType.constant;
                    default: return AccessType.rw;
                }
            }
        }
    }
}
