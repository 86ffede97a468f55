/*
 * Builds a searchable view of a device's parameter database from an XML file of groups, subgroups
 * and parameters. It answers lookups by parameter number, by group or subgroup number, and by
 * object-dictionary multiplexer. CreateView hands out one shared instance per firmware version
 * from a static cache. The first Configure call on that instance fills it; later calls return at
 * once, so every device with that firmware shares the same contents. Parameters are held in a
 * collection keyed by ParameterNumber, and a second dictionary maps each multiplexer to its
 * number.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Collections.ObjectModel;


namespace Dorrevia.Toolbox.BusinessLogic.ParamDbView
{
    public class ParamDbView
    {
        /// <summary>
        /// One shared view per firmware version; nothing in this class removes an entry once it is
        /// added.
        /// </summary>
        private static Dictionary<FirmwareVersion, ParamDbView> m_viewPrototypes = new Dictionary<FirmwareVersion, ParamDbView>();
        /// <summary>
        /// True from creation until the first Configure call, which uses it as a one-shot flag.
        /// </summary>
        private bool m_isDefault;
        private Dictionary<ODMultiplexer, ParameterNumber> m_muxToNrMapping;
        private PnKeyedCollection m_parameters;
        private List<ParameterGroup> m_parameterGroups;
        private List<ParameterSubgroup> m_parameterSubgroups;
        public bool IsDefault { get { return m_isDefault; } }
        private ParamDbView(bool isDefault)
        {
            m_isDefault = isDefault;
            m_muxToNrMapping = new Dictionary<ODMultiplexer, ParameterNumber>();
            m_parameters = new PnKeyedCollection();
            m_parameterGroups = new List<ParameterGroup>();
            m_parameterSubgroups = new List<ParameterSubgroup>();
        }
        private ParamDbView() : this(false) { }

        /// <summary>
        /// Returns the cached view for the device's firmware version, or creates an empty one with
        /// IsDefault true; that view stays empty until Configure fills it.
        /// </summary>
        internal static ParamDbView CreateView(Device device)
        {
            ParamDbView result;

            if (!m_viewPrototypes.TryGetValue(device.FirmwareVersion, out result))
            {
                result = new ParamDbView(true);
                m_viewPrototypes.Add(device.FirmwareVersion, result);
            }

            return result;
        }

        public IEnumerable<ParameterNumber> AllParameterNumbers { get { return m_parameters.Keys; } }
        public IEnumerable<ParamDbParameter> AllParameters { get { return m_parameters.Values; } }
        public IEnumerable<ParameterGroup> AllGroups { get { return m_parameterGroups; } }
        public IEnumerable<ParameterSubgroup> AllSubgroups { get { return m_parameterSubgroups; } }
        /// <summary>
        /// Matches on the group part only, so every subgroup of the group is yielded, in the order
        /// it was loaded.
        /// </summary>
        public IEnumerable<ParameterSubgroup> GetSubgroups(ParameterGroup group)
        {
            foreach (ParameterSubgroup sub in m_parameterSubgroups)
            {
                if (sub.SubgroupNumber.Group == group.GroupNumber.Group)
                {
                    yield return sub;
                }
            }
        }
        /// <summary>
        /// Takes a group and yields every parameter in that group, whatever its subgroup.
        /// </summary>
        public IEnumerable<ParamDbParameter> GetParameters(ParameterGroup subgroup)
        {
            foreach (ParamDbParameter param in this.m_parameters.Values)
            {
                if (param.ParameterNumber.Group == subgroup.GroupNumber.Group)
                {
                    yield return param;
                }
            }
        }
        /// <summary>
        /// Both the group part and the subgroup part must match.
        /// </summary>
        public IEnumerable<ParamDbParameter> GetParameters(ParameterSubgroup subgroup)
        {
            foreach (ParamDbParameter param in this.m_parameters.Values)
            {
                if (param.ParameterNumber.Group == subgroup.SubgroupNumber.Group)
                {
                    if (param.ParameterNumber.Subgroup == subgroup.SubgroupNumber.Subgroup)
                    {
                        yield return param;
                    }
                }
            }
        }
        public bool TryGetParameter(ParameterNumber paramNr, out ParamDbParameter parameter)
        {
            return this.m_parameters.TryGetEntry(paramNr, out parameter);
        }
        /// <summary>
        /// Looks up in two steps: multiplexer to number, then number to parameter; parameter is set
        /// to null first so it is assigned even when the first step fails.
        /// </summary>
        public bool TryGetParameter(ODMultiplexer odMux, out ParamDbParameter parameter)
        {
            parameter = null;
            ParameterNumber paramNr;

            return m_muxToNrMapping.TryGetValue(odMux, out paramNr) && m_parameters.TryGetEntry(paramNr, out parameter);
        }
        /// <summary>
        /// groupNumber carries the group in its hundreds, e.g. 1234 / 100 = 12 matches group 12;
        /// the last two digits are ignored.
        /// </summary>
        public bool TryGetGroup(int groupNumber, out ParameterGroup group)
        {
            foreach (ParameterGroup grpNr in this.m_parameterGroups)
            {
                if (grpNr.GroupNumber.Group == (groupNumber / 100))
                {
                    group = grpNr;
                    return true;
                }
            }
            group = null;
            return false;
        }
        /// <summary>
        /// e.g. 1234 gives group 1234 / 100 = 12 and subgroup (1234 % 100) / 10 = 34 / 10 = 3; the
        /// last digit is ignored.
        /// </summary>
        public bool TryGetSubgroup(int subgroupNumber, out ParameterSubgroup subgroup)
        {
            foreach (ParameterSubgroup subgrpNr in this.m_parameterSubgroups)
            {
                if (subgrpNr.SubgroupNumber.Group == (subgroupNumber / 100))
                {
                    if (subgrpNr.SubgroupNumber.Subgroup == ((subgroupNumber % 100) / 10))
                    {
                        subgroup = subgrpNr;
                        return true;
                    }
                }
            }
            subgroup = null;
            return false;
        }

        internal void Configure(string parameterGroupsConfigPath, Device device)
        {
            // The view is marked configured before loading, so a failed load leaves it empty and
            // later calls do not retry.
            if (!m_isDefault)
                return;
            else
                m_isDefault = false;

            m_parameters.Clear();
            this.m_parameterGroups.Clear();
            this.m_parameterSubgroups.Clear();
            m_muxToNrMapping.Clear();
            XDocument xmlDoc = null;
            // First loads the string as a file path or URI. If that throws, the string is passed
            // to Device.DcdTbc and the result parsed as XML text. If both fail, xmlDoc stays null
            // and the view stays empty.
            try
            {
                xmlDoc = XDocument.Load(parameterGroupsConfigPath);
            }
            catch
            {
                try
                {
                    xmlDoc = XDocument.Parse(Device.DcdTbc(parameterGroupsConfigPath));
                }
                catch
                {

                }
            }

            if (xmlDoc == null)
                return;

            foreach (XElement paramGrp in xmlDoc.Element("LcpData").Element("ParameterGroups").Elements())
            {
                // Each level has its own catch-all, so a bad group, subgroup or parameter is
                // skipped and loading goes on; a group or subgroup added before a later failure
                // stays in its list.
                try
                {
                    int groupNumber = int.Parse(paramGrp.Attribute("number").Value);
                    string groupName = paramGrp.Attribute("name").Value;

                    ParameterNumber grpNrStrct = new ParameterNumber();
                    grpNrStrct.Group = groupNumber;
                    // Unused parts are -1, which ToString prints as '*', e.g. group 5 shows as
                    // "05-**".
                    grpNrStrct.Subgroup = -1;
                    grpNrStrct.Number = -1;

                    ParameterGroup grp = new ParameterGroup { GroupNumber = grpNrStrct, Name = groupName };

                    this.m_parameterGroups.Add(grp);

                    foreach (XElement psubgroup in paramGrp.Element("Subgroups").Elements())
                    {
                        try
                        {
                            int subGroupNumber = int.Parse(psubgroup.Attribute("number").Value);
                            string subGroupName = psubgroup.Attribute("name").Value;

                            ParameterNumber subGrpNrStrct = new ParameterNumber();
                            subGrpNrStrct.Group = groupNumber;
                            subGrpNrStrct.Subgroup = subGroupNumber;
                            subGrpNrStrct.Number = -1;

                            ParameterSubgroup subgrp = new ParameterSubgroup { SubgroupNumber = subGrpNrStrct, Name = subGroupName };

                            m_parameterSubgroups.Add(subgrp);

                            foreach (XElement parameter in psubgroup.Element("Parameters").Elements())
                            {
                                try
                                {
                                    // isVirtual is required: if it is missing the parse throws,
                                    // and the parameter is skipped just like a virtual one.
                                    bool isVirtual = bool.Parse(parameter.Attribute("isVirtual").Value);
                                    if (isVirtual)
                                    {
                                        continue;
                                    }
                                    // Index and subindex are hexadecimal text, e.g. "1A" becomes
                                    // 26.
                                    UInt16 paramIndex = Convert.ToUInt16(parameter.Attribute("index").Value, 16);
                                    Byte paramSubindex = Convert.ToByte(parameter.Attribute("subindex").Value, 16);

                                    ODMultiplexer odMux = new ODMultiplexer(paramIndex, paramSubindex);

                                    ODEBasic oDEBasic = null;
                                    // Only parameters found in the configuring device are kept;
                                    // because the view is shared per firmware, the first device to
                                    // call Configure decides the contents.
                                    if (!device.TryGetParameter(odMux, out oDEBasic))
                                    {
                                        continue;
                                    }

                                    int paramNumber = int.Parse(parameter.Attribute("number").Value);

                                    ParameterNumber paramNrStrct = new ParameterNumber();
                                    paramNrStrct.Group = groupNumber;
                                    paramNrStrct.Subgroup = subGroupNumber;
                                    paramNrStrct.Number = paramNumber;

                                    ParamDbParameter prm = new ParamDbParameter(paramNrStrct, odMux);

                                    // Choice names are optional; a failure while reading them
                                    // keeps the parameter without names.
                                    try
                                    {
                                        if (parameter.Element("AllowedValueNames") != null)
                                        {
                                            List<string> allowedValueNames = new List<string>();
                                            foreach (var name in parameter.Element("AllowedValueNames").Elements())
                                            {
                                                string valueName = name.Value;
                                                allowedValueNames.Add(valueName);
                                            }

                                            string[] allowedValuesStrings = allowedValueNames.ToArray();

                                            prm.ChoiceListNamesList.AddRange(allowedValuesStrings);
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    // A duplicate ParameterNumber makes Add throw, and the
                                    // parameter is skipped. A duplicate multiplexer fails only on
                                    // the next line, leaving the parameter reachable by number but
                                    // not by multiplexer.
                                    this.m_parameters.Add(prm);

                                    m_muxToNrMapping.Add(odMux, paramNrStrct);
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Lookups use ParameterNumber's Equals and GetHashCode through GetKeyForItem.
        /// </summary>
        private class PnKeyedCollection : KeyedCollection<ParameterNumber, ParamDbParameter>
        {
            /// <summary>
            /// Dictionary is the collection's lookup table. It is null until the first item is
            /// added, so these members treat a null table as empty.
            /// </summary>
            internal IEnumerable<ParameterNumber> Keys
            {
                get
                {
                    return Dictionary != null ? Dictionary.Keys : (IEnumerable<ParameterNumber>)new ParameterNumber[0];
                }
            }

            internal IEnumerable<ParamDbParameter> Values
            {
                get
                {
                    return Dictionary != null ? Dictionary.Values : (IEnumerable<ParamDbParameter>)new ParamDbParameter[0];
                }
            }

            protected override ParameterNumber GetKeyForItem(ParamDbParameter item)
            {
                return item.ParameterNumber;
            }

            internal bool TryGetEntry(ParameterNumber item, out ParamDbParameter entry)
            {
                if (Dictionary == null)
                {
                    entry = null;
                    return false;
                }
                return Dictionary.TryGetValue(item, out entry);
            }
        }
    }
}
