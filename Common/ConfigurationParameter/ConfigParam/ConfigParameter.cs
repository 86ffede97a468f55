/*
 * Holds one device's parameters as two trees addressed by slash-separated paths such as
 * "DeviceData/DeviceData": an options tree that carries defaults, validation, the concealed flag,
 * the app type and the structure version, and a configuration tree of actual values.
 * TryLoadOptions parses the options XML after checking the device type. TryLoadParams parses a
 * value XML into a temporary instance and checks its device type and major version against the
 * options. It then either adopts that instance's tree whole or merges it through UpdateConfig,
 * which validates each value and records a per-property value state. GetParameterState summarizes
 * those states, CopyConfigTo pushes values into another instance, and the two ToString methods
 * write either tree back out as XML. The State flags record which trees loaded, and ClearConfig
 * empties both trees and resets those flags.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Text;
using Dorrevia.Toolbox;
using Dorrevia.Toolbox.Util.Option;
using Dorrevia.Toolbox.BusinessLogic;
using System.Globalization;
using OutputType = Dorrevia.Toolbox.OutputWindow.OutputType;
namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    /// <summary>
    /// Instances are ordered only by ConfigVersion (see CompareTo), so sorting a list puts the
    /// lowest configuration version first.
    /// </summary>
    public class ConfigParameter : IComparable
    {
        /// <summary>
        /// The values are combined by the State setter, so a fully loaded instance holds 3
        /// (ConfigValid plus OptionsValid) even though the enum carries no Flags attribute.
        /// </summary>
        internal enum ConfigurationState
        {
            Invalid = 0,
            ConfigValid = 1,
            OptionsValid = 2
        }

        /// <summary>
        /// Device application type code. Device-type checks compare it only through the mask
        /// 0xFF07, so bits 0x08 to 0xF8 of the low byte never cause a mismatch. In an instance
        /// built from a file it is replaced by the file's own app type when that parses to a
        /// nonzero value.
        /// </summary>
        private UInt16 APP_TYPE;
        /// <summary>
        /// Value tree. Entries whose path has no matching entry in the options tree are pruned by
        /// RemoveExtraConfigParams.
        /// </summary>
        private List<ParamConfigurationComponent> m_ParamConfig;
        /// <summary>
        /// Options tree: the schema every value path is looked up in for defaults, validation and
        /// the concealed flag.
        /// </summary>
        private List<ParamConfigurationOptionsComponent> m_ParamOptionsConfig;
        private ConfigurationState m_state;

        /// <summary>
        /// Both getters wrap the live lists, so callers see later changes but cannot add or remove
        /// components through them.
        /// </summary>
        internal IReadOnlyCollection<ParamConfigurationComponent> Parameters { get { return this.m_ParamConfig.AsReadOnly(); } }
        internal IReadOnlyCollection<ParamConfigurationOptionsComponent> ParameterOptions { get { return this.m_ParamOptionsConfig.AsReadOnly(); } }
        internal ConfigurationState State {
            get { return this.m_state; }
            // Assigning Invalid (the default) clears every flag; any other value is OR-ed in. For
            // example, ConfigValid then OptionsValid gives 3, and a later Invalid drops it back to
            // 0.
            set { this.m_state = value == default(ConfigurationState) ? default(ConfigurationState) : this.m_state | value; }
        }
        /// <summary>
        /// Set only by the merge branch of TryLoadParams: true when the file's version was older
        /// than the options version and was raised to it.
        /// </summary>
        internal bool IsUpgraded { get; private set; }
        /// <summary>
        /// Reads ParameterVersion from the options entry at "DeviceData/DeviceData" with invariant
        /// culture, so "2.5" gives 2.5 whatever the machine locale. A missing entry or unparsable
        /// text gives zero, which TryLoadParams treats as "no options loaded".
        /// </summary>
        public decimal OptionsVersion
        {
            get
            {
                ParamConfigurationOptionsProperty prop;
                if (TryGetOptionsProperty("DeviceData/DeviceData", out prop))
                {
                    decimal ver;
                    if (Decimal.TryParse(prop.ParameterVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out ver))
                        return ver;
                    else
                        return Decimal.Zero;
                }
                return Decimal.Zero;
            }
        }

        public ushort OptionsAppType
        {
            get
            {
                ParamConfigurationOptionsProperty prop;
                if (TryGetOptionsProperty("DeviceData/DeviceData", out prop))
                {
                    ushort ver;
                    // Decimal is tried before hex, so "10" reads as 10, not 16. Only text that
                    // fails as a decimal, such as "1A", falls through to hex and gives 26. Text
                    // that fails both yields 0.
                    if (UInt16.TryParse(prop.AppType, NumberStyles.Integer, CultureInfo.InvariantCulture, out ver) ||
                        UInt16.TryParse(prop.AppType, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ver))
                        return ver;
                    else
                        return 0;
                }
                return 0;
            }
        }

        /// <summary>
        /// Same lookup as OptionsVersion but in the value tree, and the entry must be a
        /// ParamConfigurationVersion; any other property type reads as zero.
        /// </summary>
        public decimal ConfigVersion
        {
            get
            {
                ParamConfigurationProperty prop;
                if (TryGetProperty("DeviceData/DeviceData", out prop))
                {
                    ParamConfigurationVersion configVersion = prop as ParamConfigurationVersion;
                    if (configVersion == null)
                        return Decimal.Zero;

                    decimal ver;
                    if (Decimal.TryParse(configVersion.ParameterVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out ver))
                        return ver;
                    else
                        return Decimal.Zero;
                }
                return Decimal.Zero;
            }
            // Silently does nothing when the value tree has no version entry of the right type. It
            // writes invariant text, so 3.1M is stored as "3.1".
            private set
            {
                ParamConfigurationProperty prop;
                if (TryGetProperty("DeviceData/DeviceData", out prop))
                {
                    ParamConfigurationVersion configVersion = prop as ParamConfigurationVersion;
                    if (configVersion != null)
                        configVersion.ParameterVersion = value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Same decimal-then-hex parse as OptionsAppType, applied to the value tree's version
        /// entry; no entry gives 0.
        /// </summary>
        private ushort ConfigAppType
        {
            get
            {
                ParamConfigurationProperty prop;
                if (TryGetProperty("DeviceData/DeviceData", out prop))
                {
                    ParamConfigurationVersion configVersion = prop as ParamConfigurationVersion;
                    ushort appType;
                    if (UInt16.TryParse(configVersion.AppType, NumberStyles.Integer, CultureInfo.InvariantCulture, out appType) ||
                        UInt16.TryParse(configVersion.AppType, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out appType))
                        return appType;
                    else
                        return 0;
                }
                return 0;
            }
        }

        internal string DeviceTypeName
        {
            get
            {
                string name;
                string sapnr;
                enumDeviceType type;
                // Tries APP_TYPE with bit 16, then 32, then 64 set, and returns the name from the
                // first code that ApplicationTypes recognizes. For example, 0x0103 is tried as
                // 0x0113, 0x0123 and 0x0143. Because bits 16, 32 and 64 fall inside the part that
                // the 0xFF07 comparisons ignore, every variant names the same masked device type.
                bool knownDeviceType = ApplicationTypes.TryGetApplicationType((ushort)(this.APP_TYPE | 16), out name, out sapnr, out type) ||
                                       ApplicationTypes.TryGetApplicationType((ushort)(this.APP_TYPE | 32), out name, out sapnr, out type) ||
                                       ApplicationTypes.TryGetApplicationType((ushort)(this.APP_TYPE | 64), out name, out sapnr, out type);
                if (knownDeviceType)
                {
                    return name;
                }
                return "Unknown device";
            }
        }

        /// <summary>
        /// Walks every option path that also exists in the value tree. Invalid and Dirty are OR-ed
        /// into the result, and the walk tracks whether every visited value is still DefaultValue.
        /// Any Invalid or Dirty returns those flags. Otherwise the result is Consistent if some
        /// value left its default, and DefaultValue if none did, including when there are no
        /// options or no matching values.
        /// </summary>
        internal ParamConfigurationValueState GetParameterState()
        {
            ParamConfigurationProperty prop;
            bool isAllDefaults = true;
            ParamConfigurationValueState result = 0;
            Dictionary<string, ParamConfigurationOptionsProperty> allOptionsProps = AllParameterOptions;
            foreach (KeyValuePair<string, ParamConfigurationOptionsProperty> optionsPair in allOptionsProps)
            {
                if (TryGetProperty(optionsPair.Key, out prop))
                {
                    if (prop.ValueState == ParamConfigurationValueState.Invalid)
                        result |= ParamConfigurationValueState.Invalid;

                    if (prop.ValueState == ParamConfigurationValueState.Dirty)
                        result |= ParamConfigurationValueState.Dirty;

                    // Once both flags are set nothing further can change the answer, so the walk
                    // stops early.
                    if (((result & ParamConfigurationValueState.Dirty) == ParamConfigurationValueState.Dirty) &&
                        ((result & ParamConfigurationValueState.Invalid) == ParamConfigurationValueState.Invalid))
                        return result;

                    // Dirty or Invalid values also clear isAllDefaults, but that matters only when
                    // neither flag is set, which never happens for those values.
                    if (prop.ValueState != ParamConfigurationValueState.DefaultValue)
                        isAllDefaults = false;
                }
            }

            // Reached after a full walk. Only one of the two flags can be set here, since both
            // together returned inside the loop.
            if (((result & ParamConfigurationValueState.Dirty) == ParamConfigurationValueState.Dirty) ||
                ((result & ParamConfigurationValueState.Invalid) == ParamConfigurationValueState.Invalid))
                return result;

            if (!isAllDefaults)
                return ParamConfigurationValueState.Consistent;

            return ParamConfigurationValueState.DefaultValue;
        }

        /// <summary>
        /// An empty group name targets every option path; otherwise only the paths of the first
        /// options component with that exact name. Paths with no value in the tree are skipped, not
        /// created.
        /// </summary>
        internal void SetParametersState(ParamConfigurationValueState state, string groupName = "")
        {
            ParamConfigurationProperty prop;
            Dictionary<string, ParamConfigurationOptionsProperty> options;
            if (string.IsNullOrEmpty(groupName))
                options = AllParameterOptions;
            else
                options = GroupParameters(groupName);
            foreach (KeyValuePair<string, ParamConfigurationOptionsProperty> optionsPair in options)
            {
                if (TryGetProperty(optionsPair.Key, out prop))
                {
                    prop.ValueState = state;
                    prop.State = ParamConfigurationState.InConfig;
                }
            }
        }

        /// <summary>
        /// Scans the flattened options, so a duplicate path across components throws from
        /// AllParameterOptions before any answer is returned.
        /// </summary>
        internal bool HasConcealedParameters
        {
            get
            {
                Dictionary<string, ParamConfigurationOptionsProperty> allOptions;
                allOptions = this.AllParameterOptions;
                foreach (KeyValuePair<string, ParamConfigurationOptionsProperty> optionsPair in allOptions)
                {
                    if (optionsPair.Value.Concealed)
                        return true;
                }
                return false;
            }
        }

        #region Methods

        /// <summary>
        /// Starts with empty trees and State Invalid; options and values must be loaded or added
        /// afterwards.
        /// </summary>
        public ConfigParameter(UInt16 appTypeCode)
        {
            this.APP_TYPE = appTypeCode;
            this.m_ParamConfig = new List<ParamConfigurationComponent>();
            this.m_ParamOptionsConfig = new List<ParamConfigurationOptionsComponent>();
        }

        /// <summary>
        /// Builds a value tree shaped like the given options, one component per options component,
        /// with whatever contents CreateComponent gives each one.
        /// </summary>
        private List<ParamConfigurationComponent> CreateParamConfigOf(List<ParamConfigurationOptionsComponent> options)
        {
            List<ParamConfigurationComponent> result = new List<ParamConfigurationComponent>();
            foreach (var component in options)
            {
                result.Add(component.CreateComponent());
            }
            return result;
        }

        internal void ClearConfig()
        {
            this.m_ParamConfig.Clear();
            this.m_ParamOptionsConfig.Clear();
            // Assigning the default resets the flags to Invalid instead of OR-ing, so the instance
            // reads as holding nothing loaded.
            this.State = default(ConfigurationState);
        }

        /// <summary>
        /// Null target returns false; otherwise always true. Only paths that have an option here
        /// are handled. A path missing in the target is first created there: the version entry as a
        /// ParamConfigurationVersion carrying this APP_TYPE and this version, and any other path as
        /// a property holding this side's default value. The value itself is then copied only under
        /// the group and concealment rules below.
        /// </summary>
        public bool CopyConfigTo(ConfigParameter target, string groupName, bool sendConcealed)
        {
            if (target == null)
                return false;

            List<ParamConfigurationComponent> componentsToRead;
            // With a group name, only values from the first top-level component of that name are
            // copied; all others are still created in the target but keep the default they were
            // given.
            if (!string.IsNullOrEmpty(groupName))
            {
                componentsToRead = new List<ParamConfigurationComponent>();
                componentsToRead.Add(this.m_ParamConfig.Find(g => (g.Name == groupName)));
            }
            else
            {
                componentsToRead = this.m_ParamConfig;
            }

            // The walk covers the whole tree rather than componentsToRead, which is why paths
            // outside the chosen group still get created in the target.
            foreach (var component in this.m_ParamConfig)
            {
                var props = component.AllProperties(String.Empty);
                foreach (var prop in props)
                {
                    ParamConfigurationOptionsProperty propOption;
                    if (this.TryGetOptionsProperty(prop.Key, out propOption))
                    {
                        ParamConfigurationProperty targetProp;
                        if (!target.TryGetProperty(prop.Key, out targetProp))
                        {
                            // The version entry needs its own type, because ConfigVersion reads
                            // and writes it only as a ParamConfigurationVersion.
                            if (prop.Key == "DeviceData/DeviceData")
                            {
                                targetProp = new ParamConfigurationVersion {
                                    AppType = this.APP_TYPE.ToString(),
                                    ParameterVersion = (prop.Value as ParamConfigurationVersion).ParameterVersion
                                };
                            }
                            else
                            {
                                targetProp = new ParamConfigurationProperty {
                                    Value = propOption.DefaultValue
                                };
                            }
                            target.TryAddProperty(prop.Key, targetProp);
                        }

                        ParamConfigurationProperty configProperty;
                        // Concealed parameters are copied only when sendConcealed is true. For
                        // example, a concealed path under group "Motor" is written when groupName
                        // is "Motor" and sendConcealed is set, and left at its default otherwise.
                        if (this.TryGetProperty(componentsToRead, prop.Key, out configProperty) && (!propOption.Concealed || sendConcealed))
                        {
                            targetProp.Value = prop.Value.Value;                            
                        }
                    }
                }
            }
            
            // Only ever raises the target's version, and only if the target has a version entry to
            // write into.
            if (this.ConfigVersion > target.ConfigVersion)
            {
                target.ConfigVersion = this.ConfigVersion;
            } 

            return true;
        }

        /// <summary>
        /// Merges parsed components into this value tree. Each path in the chosen option set is
        /// taken from newConfig when present and valid, replaced by its default and marked Invalid
        /// when invalid, or marked MissingFromConfig with its default when absent. Paths in
        /// newConfig with no value here are added as they come. Returns the list of missing paths,
        /// or an empty string when none were missing.
        /// </summary>
        private string UpdateConfig(List<ParamConfigurationComponent> newConfig, ImportParamsOptions options, ParamConfigurationValueState successState)
        {
            string warningMessage = "The following parameters were not found in configuration: \n\n";
            // When this tree is empty the new components themselves become it, so lookups in this
            // tree and in newConfig then reach the same property objects.
            if (this.m_ParamConfig.Count == 0)
                this.m_ParamConfig.AddRange(newConfig);

            Dictionary<string, ParamConfigurationOptionsProperty> paramOptions;

            // All is tested first, so All together with ConcealedOnly behaves as All. Flags with
            // neither bit set give an empty set, and no path is merged or marked.
            if ((options & ImportParamsOptions.All) == ImportParamsOptions.All)
            {
                paramOptions = this.AllParameterOptions;
            }
            else if((options & ImportParamsOptions.ConcealedOnly) == ImportParamsOptions.ConcealedOnly)
            {
                paramOptions = this.ConcealedParameters;
            }
            else
            {
                paramOptions = new Dictionary<string, ParamConfigurationOptionsProperty>();
            }

            // Pruning runs before the merge; the last loop below can still add paths from
            // newConfig that have no option.
            this.RemoveExtraConfigParams();
            ParamConfigurationProperty prop2UpdateLoadedFrom;
            ParamConfigurationProperty prop2UpdateLoadedGoal;
            foreach (var optionsPair in paramOptions)
            {
                // The result is ignored; the path is expected to exist already, because option and
                // value trees are kept in step.
                this.TryGetProperty(optionsPair.Key, out prop2UpdateLoadedGoal);
                if (this.TryGetProperty(newConfig, optionsPair.Key, out prop2UpdateLoadedFrom))
                {
                    if (optionsPair.Value.ValidateValue(prop2UpdateLoadedFrom.Value))
                    {
                        prop2UpdateLoadedGoal.Value = prop2UpdateLoadedFrom.Value;
                        // A Consistent success state is stamped on the value. For any other
                        // success state, only a value previously marked Invalid is moved to Dirty,
                        // and other states are kept.
                        if(successState == ParamConfigurationValueState.Consistent)
                        {
                            prop2UpdateLoadedGoal.ValueState = successState;
                        }
                        else if(prop2UpdateLoadedGoal.ValueState == ParamConfigurationValueState.Invalid)
                        {
                            prop2UpdateLoadedGoal.ValueState = ParamConfigurationValueState.Dirty;
                        }
                    }
                    else
                    {
                        // An invalid incoming value is not kept: the default is written and the
                        // property is flagged Invalid. GetParameterState then reports it until the
                        // value is corrected.
                        prop2UpdateLoadedGoal.Value = optionsPair.Value.DefaultValue;
                        prop2UpdateLoadedGoal.ValueState = ParamConfigurationValueState.Invalid;
                        StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.MediumLevel, "Invalid value for configuration parameter \"{0}\": {1}. Value field not updated. Please review and update manually.",
                                                    optionsPair.Key, prop2UpdateLoadedFrom.Value);
                    }
                    prop2UpdateLoadedGoal.State = ParamConfigurationState.InConfig;
                }
                else
                {
                    // Paths missing from the file fall back to their defaults and are listed in
                    // the returned message, one per line after the header.
                    prop2UpdateLoadedGoal.State = ParamConfigurationState.MissingFromConfig;
                    prop2UpdateLoadedGoal.ValueState = ParamConfigurationValueState.DefaultValue;
                    prop2UpdateLoadedGoal.Value = optionsPair.Value.DefaultValue;
                    StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.MediumLevel, "Missing configuration parameter: \"{0}\". Review and update the parameter value manually.",
                                                optionsPair.Key);
                    warningMessage += (optionsPair.Key + "\n");
                }
            }

            // Adds every file path this tree lacks, with the file's value and without validation
            // or state.
            foreach (var comp in newConfig)
            {
                var pairs = comp.AllProperties(String.Empty);
                foreach (var param in pairs)
                {
                    ParamConfigurationProperty prop2UpdateLoadedGoal2;
                    if (!this.TryGetProperty(param.Key, out prop2UpdateLoadedGoal2))
                    {
                        prop2UpdateLoadedGoal2 = new ParamConfigurationProperty
                        {
                            Value = param.Value.Value
                        };
                        this.TryAddProperty(param.Key, prop2UpdateLoadedGoal2);
                    }
                }
            }


            // Nothing was appended to the header, so every chosen path was found and the caller
            // gets an empty string.
            if (warningMessage == "The following parameters were not found in configuration: \n\n")
                return string.Empty;

            return warningMessage;
        }

        /// <summary>
        /// Resets every existing value to its option default and marks it DefaultValue and
        /// InConfig. Option paths with no value in the tree are not created.
        /// </summary>
        internal void LoadDefaultValues()
        {
            ParamConfigurationProperty configProperty;

            Dictionary<string, ParamConfigurationOptionsProperty> allOptionsProps = AllParameterOptions;
            foreach (var optionsPair in allOptionsProps)
            {
                if (this.TryGetProperty(optionsPair.Key, out configProperty))
                {
                    configProperty.Value = optionsPair.Value.DefaultValue;
                    configProperty.ValueState = ParamConfigurationValueState.DefaultValue;
                    configProperty.State = ParamConfigurationState.InConfig;
                }
            }            
        }

        /// <summary>
        /// Defaults first, then pruning, so the result holds only option-backed paths, all at their
        /// defaults.
        /// </summary>
        internal void CreateDefaultConfiguration()
        {
            this.LoadDefaultValues();
            this.RemoveExtraConfigParams();
        }

        private void RemoveExtraConfigParams()
        {
            ParamConfigurationOptionsProperty propOption;

            // Both loops run backwards and re-read AllProperties on every step, because removing a
            // property shrinks the sequence being indexed. Going backwards keeps the indices that
            // are still to be visited valid.
            for (int i = this.m_ParamConfig.Count - 1; i >= 0; i--)
            {
                for (int j = this.m_ParamConfig[i].AllProperties(String.Empty).Count() - 1; j >= 0; j--)
                {
                    KeyValuePair<string, ParamConfigurationProperty> propPair = this.m_ParamConfig[i].AllProperties(String.Empty).ElementAt(j);
                    if (!this.TryGetOptionsProperty(propPair.Key, out propOption))
                    {
                        this.TryRemoveProperty(propPair.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Compares this ConfigVersion with either the other instance's ConfigVersion or its
        /// OptionsVersion. A difference of one or more in the whole-number parts is Major, any
        /// other difference is Minor, and equal versions are No.
        /// </summary>
        internal VersionMismatch MismatchesWith(ConfigParameter other, ConfigComponent otherComponent)
        {
            decimal currentVersion = this.ConfigVersion;
            decimal otherVersion = otherComponent == ConfigComponent.Config ? other.ConfigVersion : other.OptionsVersion;
            // Example: 2.9 against 3.0 truncates to 2 and 3, giving Major. 3.1 against 3.4
            // truncates to 3 and 3, so it falls to Minor.
            decimal diffMajorVer = Math.Abs(Math.Truncate(currentVersion) - Math.Truncate(otherVersion));
            if (diffMajorVer >= 1.0M)
            {
                return VersionMismatch.Major;
            }
            else if (currentVersion != otherVersion)
            {
                return VersionMismatch.Minor;
            }
            else
            {
                return VersionMismatch.No;
            }
        }

        /// <summary>
        /// Matches names with case-sensitive string equality and takes only the first matching
        /// component. Duplicate paths inside it make Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, ParamConfigurationOptionsProperty> GroupParameters(string groupName)
        {
            Dictionary<string, ParamConfigurationOptionsProperty> options = new Dictionary<string, ParamConfigurationOptionsProperty>();
            if (string.IsNullOrEmpty(groupName))
                return options;
            foreach (ParamConfigurationOptionsComponent c in this.m_ParamOptionsConfig)
            {
                if (groupName.Equals(c.Name))
                {
                    foreach (var option in c.AllParameters(String.Empty))
                    {
                        options.Add(option.Key, option.Value);
                    }
                    break;
                }
            }

            return options;
        }

        /// <summary>
        /// Builds a fresh dictionary on every read, so callers may change it freely, but each
        /// access re-walks the whole options tree. The same path in two components makes
        /// Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, ParamConfigurationOptionsProperty> AllParameterOptions
        {
            get
            {
                Dictionary<string, ParamConfigurationOptionsProperty> parameters = new Dictionary<string, ParamConfigurationOptionsProperty>();
                foreach (var component in this.m_ParamOptionsConfig)
                {
                    foreach (var allSubParams in component.AllParameters(String.Empty))
                    {
                        parameters.Add(allSubParams.Key, allSubParams.Value);
                    }
                }

                return parameters;
            }
        }

        /// <summary>
        /// Flattens the value tree the same way AllParameterOptions flattens the options tree.
        /// </summary>
        private Dictionary<string, ParamConfigurationProperty> AllParameters
        {
            get
            {
                Dictionary<string, ParamConfigurationProperty> parameters = new Dictionary<string, ParamConfigurationProperty>();
                foreach (var component in this.m_ParamConfig)
                {
                    foreach (var allSubParams in component.AllProperties(String.Empty))
                    {
                        parameters.Add(allSubParams.Key, allSubParams.Value);
                    }
                }
                return parameters;
            }
        }

        /// <summary>
        /// Collects only what each options component reports through ConcealedParameters, keyed by
        /// full path; duplicates throw as in AllParameterOptions.
        /// </summary>
        public Dictionary<string, ParamConfigurationOptionsProperty> ConcealedParameters
        {
            get
            {
                Dictionary<string, ParamConfigurationOptionsProperty> concealedParameters = new Dictionary<string, ParamConfigurationOptionsProperty>();
                foreach (var component in this.m_ParamOptionsConfig)
                {
                    foreach (var allSubParams in component.ConcealedParameters(String.Empty))
                    {
                        concealedParameters.Add(allSubParams.Key, allSubParams.Value);
                    }
                }

                return concealedParameters;
            }
        }

        public bool TryGetProperty(string path, out ParamConfigurationProperty property)
        {
            return TryGetProperty(this.m_ParamConfig, path, out property);                             
        }

        public bool TryAddProperty(string path, ParamConfigurationProperty prop)
        {
            return TryAddProperty(this.m_ParamConfig, path, prop);
        }

        /// <summary>
        /// A path needs at least one '/', whose first segment names a top-level group; a bare name
        /// is refused. Each existing component is offered the property and the first that accepts
        /// it wins. Only when none accepts is a new group named by the first segment appended. For
        /// example, "Motor/Speed" on an empty tree creates group "Motor".
        /// </summary>
        internal bool TryAddProperty(List<ParamConfigurationComponent> configuration, string path, ParamConfigurationProperty property)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            int indexOfSeparator = path.IndexOf('/');
            if (indexOfSeparator == -1)
                return false;
            else if (indexOfSeparator == 0)
                return TryAddProperty(configuration, path.TrimStart(new char[] { '/' }), property);

            foreach(var config in configuration)
            {
                if (config.TryAddProperty(path, property))
                    return true;
            }            
            string groupName = path.Substring(0, indexOfSeparator);
            var group = new ParamConfigurationGroup { Name = groupName };
            configuration.Add(group);
            return group.TryAddProperty(path, property);
        }

        internal bool TryGetProperty(List<ParamConfigurationComponent> configuration, string path, out ParamConfigurationProperty property)
        {
            // The out value starts as a fresh property, so on an empty path the caller still
            // receives a non-null object even though the method returns false.
            property = new ParamConfigurationProperty();
            if (string.IsNullOrEmpty(path))
                return false;

            foreach (var config in configuration)
            {
                if (config.TryGetProperty(path, out property))
                    return true;
            }

            return false;
        }

        public bool TryGetOptionsProperty(string path, out ParamConfigurationOptionsProperty optionsProperty)
        {
            // Same search as TryGetProperty but over the options tree; the first component that
            // reports the path wins.
            optionsProperty = new ParamConfigurationOptionsProperty();
            if (string.IsNullOrEmpty(path))
                return false;

            foreach (var option in m_ParamOptionsConfig)
            {
                if (option.TryGetProperty(path, out optionsProperty))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Stops after the first component that reports a removal, so only one occurrence of a path
        /// is removed per call.
        /// </summary>
        internal bool TryRemoveProperty(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            foreach (var config in this.m_ParamConfig)
            {
                if (config.TryRemoveProperty(path))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// A missing path and an empty value both give an empty string, so callers cannot tell them
        /// apart from the result.
        /// </summary>
        public string GetParameterValue(string path)
        {
            ParamConfigurationProperty property;
            if (this.TryGetProperty(path, out property))
            {
                return property.Value;
            }
            return string.Empty;
        }

        private string BuildConfigParam(Option<XmlDocument> maybeXml, out ConfigParameter config)
        {
            // The temporary instance starts with this APP_TYPE and an empty options tree; only its
            // value tree is filled from the document.
            config = new ConfigParameter(this.APP_TYPE);
            // Any parse failure in TryBuildConfig turns into None. Here that None becomes the
            // "missing or corrupt" message instead of an empty configuration; no document at all
            // gives an empty configuration.
            Option<List<ParamConfigurationComponent>> configurationComponents = maybeXml.Map(xml => TryBuildConfig(xml)).Reduce(new List<ParamConfigurationComponent>());
            string message = configurationComponents.Map(list => string.Empty).Reduce("Loading of configuration failed, missing or corrupt config data.");
            if (message != string.Empty) return message;
            // Reached only when parsing succeeded, so the temporary instance takes the parsed list
            // as its value tree.
            config.m_ParamConfig = configurationComponents.Map(list => list).Reduce(new List<ParamConfigurationComponent>());

            // A file whose version entry carries a nonzero app type replaces the inherited code.
            // Otherwise it keeps this APP_TYPE, and the device-type check in TryLoadParams passes
            // trivially.
            if (config.ConfigAppType != 0)
            {
                config.APP_TYPE = config.ConfigAppType;
            }

            return string.Empty;
        }

        /// <summary>
        /// Every element child of the root must parse as a group or the whole result is None.
        /// Comments, text and whitespace nodes are skipped, and a root with no element children
        /// gives an empty list.
        /// </summary>
        private Option<List<ParamConfigurationComponent>> TryBuildConfig(XmlDocument xmlDoc)
        {
            List<ParamConfigurationComponent> newConfig = new List<ParamConfigurationComponent>();

            foreach (XmlNode curNode in xmlDoc.DocumentElement)
            {
                if (XmlNodeType.Element == curNode.NodeType)
                {
                    var newGroup = new ParamConfigurationGroup();
                    if (newGroup.Parse(curNode as XmlElement))
                    {
                        newConfig.Add(newGroup);
                    }
                    else
                    {
                        return None.Value;
                    }
                }
            }
            return newConfig;
        }
        /// <summary>
        /// Rejects a file whose masked app type differs. With no values loaded yet, it either
        /// builds the tree from the options (empty file) or adopts the file's tree whole. With
        /// values loaded, it refuses a major version gap and merges through UpdateConfig, then sets
        /// the version. ConfigValid is OR-ed in only when the returned message is empty.
        /// </summary>
        internal string TryLoadParams(Option<XmlDocument> maybeXml, ImportParamsOptions options, ParamConfigurationValueState successState)
        {
            var message = this.BuildConfigParam(maybeXml, out ConfigParameter config);
            if (message != string.Empty)
                return message;

            // Example: 0x0113 and 0x0123 both mask to 0x0103 and are accepted as the same device;
            // 0x0113 against 0x0213 differs in the high byte and is rejected.
            if ((config.APP_TYPE & 0xFF07) != (this.APP_TYPE & 0xFF07))
            {
                return String.Format("The device type of the file [{0}] \n\ndoes not match the current device [{1}].\n\nLoading of file aborted.",
                                      config.DeviceTypeName, this.DeviceTypeName);
            }

            // First load: the adopted tree is neither validated nor pruned, and no per-property
            // value state is set.
            if (this.m_ParamConfig.Count == 0)
            {
                if (config.Parameters.Count == 0)
                {
                    // An empty file gives a tree built from the options via CreateParamConfigOf
                    // rather than an empty one.
                    this.m_ParamConfig = this.CreateParamConfigOf(this.m_ParamOptionsConfig);
                }
                else
                {
                    // The major-version check applies only when options are loaded; OptionsVersion
                    // zero means there is nothing to compare against.
                    if (this.OptionsVersion != Decimal.Zero && config.MismatchesWith(this, ConfigComponent.Option) == VersionMismatch.Major)
                    {
                        message = "Device parameters version is not aligned.\n" +
                                string.Format("(Device parameter: {0} - Device parameter structure: {1})\n\n",
                                                config.ConfigVersion.ToString(CultureInfo.InvariantCulture), this.OptionsVersion.ToString(CultureInfo.InvariantCulture));
                        return message;
                    }
                    // Takes the temporary instance's components directly, which needs no copy
                    // because that instance is dropped after this call.
                    this.m_ParamConfig = config.m_ParamConfig;
                }
            }
            else
            {
                // Unlike the first-load branch, this check runs even when OptionsVersion is zero,
                // so a file at version 1.0 or above against no options is refused.
                if (config.MismatchesWith(this, ConfigComponent.Option) == VersionMismatch.Major)
                {
                    return string.Format("Device parameters version is not aligned.\n(Device parameter: {0} - Device parameter structure: {1})\n\n" +
                                            "This is usually caused by a firmware update.\n\n" +
                                            "You can fix the issue by resetting default values or writing a configuration with version {1}.\n\n" +
                                            "Remember to backup old device data before writing to device.\n" +
                                            "If the current configuration contains calibration data, they will be lost.",
                                            config.ConfigVersion.ToString(CultureInfo.InvariantCulture), this.OptionsVersion.ToString(CultureInfo.InvariantCulture));
                }

                message = this.UpdateConfig(config.m_ParamConfig, options, successState);
                // An older file is stamped with the options version and flagged as upgraded. An
                // equal or newer file keeps its own version, which may be above the options
                // version.
                if (config.ConfigVersion < this.OptionsVersion)
                {
                    this.ConfigVersion = this.OptionsVersion;
                    this.IsUpgraded = true;
                }
                else
                {
                    this.ConfigVersion = config.ConfigVersion;
                    this.IsUpgraded = false;
                }
            }

            // Missing-path warnings from UpdateConfig also leave State unchanged, even though the
            // merge has already been applied.
            if (message == string.Empty)
            {
                this.State = ConfigurationState.ConfigValid;
            }

            return message;
        }

        /// <summary>
        /// Parses each element child of the root as an options group; any failure returns the
        /// corrupt-data message before this instance changes.
        /// </summary>
        internal string TryLoadOptions(XmlDocument xmlDoc)
        {
            List<ParamConfigurationOptionsComponent> oldConfig;               
            List<ParamConfigurationOptionsComponent> newConfig = new List<ParamConfigurationOptionsComponent>();

            foreach (XmlNode curNode in xmlDoc.DocumentElement)
            {
                if (curNode.NodeType != XmlNodeType.Element)
                    continue;
                var newGroup = new ParamConfigurationOptionsGroup();
                if (newGroup.Parse(curNode as XmlElement))
                {
                    newConfig.Add(newGroup);
                }
                else
                {
                    return "Loading of configuration failed, missing or corrupt options data.\n\n" +
                           "Please, update device firmware to put the device back to a working state.";
                }
            }

            // The new tree is swapped in only so OptionsAppType can read its app type, and it is
            // swapped back out on a mismatch.
            oldConfig = this.m_ParamOptionsConfig;
            this.m_ParamOptionsConfig = newConfig;
            // This message shows both app types as plain numbers, not device names.
            if ((this.OptionsAppType & 0xFF07) != (this.APP_TYPE & 0xFF07))
            {
                string message = String.Format("The device type [{0}] specified in the configuration parameter options does not match the current device [{1}].\n\nUpdating the parameter configuration on the device may result in unexpected behaviour.",
                                      this.OptionsAppType, this.APP_TYPE);
                this.m_ParamOptionsConfig = oldConfig;
                return message;
            }

            // Read while the new tree is still in place, so this holds the version of the options
            // just parsed.
            decimal oldOptionsVer = this.OptionsVersion;
            if (oldConfig.Count > 0)
            {
                // With options already loaded, the old tree is always restored and the parsed one
                // discarded; the call only verifies that the versions agree. The first load keeps
                // the new tree.
                this.m_ParamOptionsConfig = oldConfig;
                if (this.OptionsVersion != oldOptionsVer)
                {
                    return string.Format("Current configuration version ({0}) is not aligned with device's one ({1}).\n\nTo read device parameters you have to close the subtool and reopen it.",
                                         this.OptionsVersion.ToString(CultureInfo.InvariantCulture), oldOptionsVer.ToString(CultureInfo.InvariantCulture));
                }
            }

            // OR-ed into State, so a ConfigValid flag set earlier is kept.
            this.State = ConfigurationState.OptionsValid;
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string for an empty tree. Otherwise writes a ConfigurationData root,
        /// splitting the DeviceData group's version entries into AppType and Major/Minor elements,
        /// and writes every other component recursively.
        /// </summary>
        internal string GetConfigParamToString()
        {
            if (m_ParamConfig.Count < 1)
                return "";
            StringBuilder outputXml = new StringBuilder();
            // Tab-indented, one attribute per line, no XML declaration. The writer is flushed and
            // closed below so the StringBuilder holds the full text before it is read.
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true, NewLineOnAttributes = true, IndentChars = "\t", OmitXmlDeclaration = true };
            XmlWriter writer = XmlWriter.Create(outputXml, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("ConfigurationData");
            foreach (var component in this.m_ParamConfig)
            {
                // DeviceData is written by hand because its entries hold app type and version
                // rather than a single value.
                if (component is ParamConfigurationGroup && component.Name == "DeviceData")
                {
                    writer.WriteStartElement(component.Name);
                    foreach (var subComponent in (component as ParamConfigurationGroup).ConfigurationComponents)
                    {
                        writer.WriteElementString("AppType", (subComponent as ParamConfigurationVersion).AppType);
                        // The version text must contain a '.'. For example, "2.5" writes Major 2
                        // and Minor 5, and anything after a second dot is dropped.
                        var parameterVersion = (subComponent as ParamConfigurationVersion).ParameterVersion.Split(new char[] { '.' });
                        writer.WriteStartElement("ParameterVersion");
                        writer.WriteElementString("Major", parameterVersion[0]);
                        writer.WriteElementString("Minor", parameterVersion[1]);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                else
                {
                    RecursiveWriteWithXml(component, ref writer);
                }
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();
            writer.Dispose();

            return outputXml.ToString();
        }

        /// <summary>
        /// Same layout as GetConfigParamToString for the options tree, under a
        /// ConfigurationDataOptions root; the DeviceData entries must be options properties
        /// carrying a dotted version.
        /// </summary>
        internal string GetConfigParamOptionsToString()
        {
            if (m_ParamOptionsConfig.Count < 1)
                return "";
            StringBuilder outputXml = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true, NewLineOnAttributes = true, IndentChars = "\t", OmitXmlDeclaration = true };
            XmlWriter writer = XmlWriter.Create(outputXml, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("ConfigurationDataOptions");
            foreach (var component in this.m_ParamOptionsConfig)
            {
                if (component is ParamConfigurationOptionsGroup && component.Name == "DeviceData")
                {
                    writer.WriteStartElement(component.Name);
                    foreach (var subcomponent in (component as ParamConfigurationOptionsGroup).ConfigurationOptionsComponents)
                    {
                        writer.WriteElementString("AppType", (subcomponent as ParamConfigurationOptionsProperty).AppType);
                        var parameterVersion = (subcomponent as ParamConfigurationOptionsProperty).ParameterVersion.Split(new char[] { '.' });
                        writer.WriteStartElement("ParameterVersion");
                        writer.WriteElementString("Major", parameterVersion[0]);
                        writer.WriteElementString("Minor", parameterVersion[1]);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                else
                {
                    RecursiveWriteWithXml(component, ref writer);
                }
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();
            writer.Dispose();

            return outputXml.ToString();
        }

        /// <summary>
        /// Groups become elements wrapping their children. Each property becomes an element of its
        /// Name holding its metadata as child elements.
        /// </summary>
        private void RecursiveWriteWithXml(ParamConfigurationOptionsComponent component, ref XmlWriter writer)
        {
            if (component is ParamConfigurationOptionsGroup)
            {
                writer.WriteStartElement(component.Name);
                foreach (var subcomponent in (component as ParamConfigurationOptionsGroup).ConfigurationOptionsComponents)
                {
                    RecursiveWriteWithXml(subcomponent, ref writer);
                }
                writer.WriteEndElement();
            }
            else
            {
                var property = component as ParamConfigurationOptionsProperty;
                writer.WriteStartElement(property.Name);
                writer.WriteElementString("ParameterName", property.ParameterName);
                writer.WriteElementString("Description", property.Description);
                // MinValue, MaxValue and Unit are written only when non-null; the other fields are
                // always written.
                if (property.MinValue != null)
                {
                    writer.WriteElementString("MinValue", property.MinValue);
                }
                if (property.MaxValue != null)
                {
                    writer.WriteElementString("MaxValue", property.MaxValue);
                }
                writer.WriteElementString("DefaultValue", property.DefaultValue);
                writer.WriteElementString("DataType", property.DataType);
                if (property.Unit != null)
                {
                    writer.WriteElementString("Unit", property.Unit);
                }
                // Attributes is written as its integer value, not as enum names.
                writer.WriteElementString("Attributes", ((int)property.Attributes).ToString());
                if (property.IsEnumerated)
                {
                    // Enumeration is written as one brace-wrapped text, e.g. entries 0 "Off" and 1
                    // "On" give {0:"Off", 1:"On"}.
                    string options = "{" + string.Join(", ", property.Enumeration.Select(kvp => kvp.Key.ToString() + ":\"" +                                                                                       kvp.Value + "\"").ToArray()) + "}";
                    writer.WriteElementString("Enumeration", options);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Value-tree counterpart: groups nest as elements and each property becomes an element of
        /// its Name whose text is its Value.
        /// </summary>
        private void RecursiveWriteWithXml(ParamConfigurationComponent component, ref XmlWriter writer)
        {
            if (component is ParamConfigurationGroup)
            {
                writer.WriteStartElement(component.Name);
                foreach (var subcomponent in (component as ParamConfigurationGroup).ConfigurationComponents)
                {
                    RecursiveWriteWithXml(subcomponent, ref writer);
                }
                writer.WriteEndElement();
            }
            else
            {
                var property = component as ParamConfigurationProperty;
                writer.WriteElementString(property.Name, property.Value);
                       
            }
        }

        /// <summary>
        /// Implements IComparable by ConfigVersion alone, so instances without a version entry
        /// compare equal as zero.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null argument counts as smaller, so nulls sort first.
            if (obj == null)
                return 1;

            ConfigParameter other = obj as ConfigParameter;
            if (other == null)
                throw new ArgumentException("Object is not a ConfigParameter");
            
            // Each ConfigVersion read repeats the path lookup and parse; both versions come from
            // the value trees only.
            if (this.ConfigVersion > other.ConfigVersion)
                return 1;            
            if (this.ConfigVersion < other.ConfigVersion)
                return -1;
            return 0;            
        }

        /// <summary>
        /// MemberwiseClone copies APP_TYPE, State and IsUpgraded. Both trees are then rebuilt from
        /// each component's DeepCopy, so edits to the copy's components do not touch this instance.
        /// </summary>
        internal ConfigParameter DeepCopy()
        {
            ConfigParameter other = (ConfigParameter)this.MemberwiseClone();
            other.m_ParamConfig = m_ParamConfig.Select(item => item.DeepCopy()).ToList();
            other.m_ParamOptionsConfig = m_ParamOptionsConfig.Select(item => item.DeepCopy()).ToList();
            return other;
        }

        #endregion Methods
        /// <summary>
        /// Result of MismatchesWith: Major for a whole-number version gap, Minor for any smaller
        /// difference, No for equal versions.
        /// </summary>
        public enum VersionMismatch
        {
            Major = 0,
            Minor,
            No
        }

        /// <summary>
        /// Picks which version of the other instance MismatchesWith reads: its ConfigVersion or its
        /// OptionsVersion.
        /// </summary>
        public enum ConfigComponent
        {
            Config = 0,
            Option
        }

        /// <summary>
        /// Bit flags for UpdateConfig's option set: All wins over ConcealedOnly when both are set,
        /// and a value with neither bit merges nothing.
        /// </summary>
        [Flags]
        public enum ImportParamsOptions
        {
            All = 1,
            ConcealedOnly = 2,
            Options = 4
        }
    }
}
