/*
 * Keeps one device's configuration parameters in a ConfigParameter and moves them between
 * encrypted local .dat files, zip archives of plain XML entries, and the device's DSP/fs/ folder,
 * with FileService carrying the files. Each editor owns a scratch editor, a shallow clone with its
 * own ConfigParameter, used to read a file or the device's current state without touching the main
 * data. Opening a file takes two calls: OpenLocalConfiguration reads it into the scratch editor
 * and reports version mismatches, then OpenLastReadConfiguration merges it into the main data as
 * Dirty. Writing copies the chosen group into the scratch editor, which saves a temporary file and
 * uploads it. Helper turns culture-formatted numbers and integer IP values into invariant strings.
 */
namespace Dorrevia.Toolbox.ExtensionSet1
{
    using Dorrevia.Toolbox.BusinessLogic;
    using Dorrevia.Common.ConfigurationParameter.ConfigParam;
    using Dorrevia.Toolbox.Util;
    using Dorrevia.Toolbox.Util.Option;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml;

    using Path = System.IO.Path;

    public class ConfigParamEditor
    {
        private readonly Device m_Device;   // Required for pushing data to device
        private const string DEVICE_CONFIG_FILENAME = "ConfigParam.dat";
        private const string DEVICE_OPTIONS_FILENAME = "ConfigParamOptions.dat";
        /// <summary>
        /// Set only in the constructor; every local file name carries the masked type code and the
        /// firmware major, so files of devices that differ in either are kept apart in the same
        /// folder.
        /// </summary>
        private readonly string LOCAL_CONFIG_FILENAME;
        private readonly string LOCAL_OPTIONS_FILENAME;
        private readonly string SIMULATED_DEVICE_CONFIG_FILENAME;
        private readonly string SIMULATED_DEVICE_OPTIONS_FILENAME;
        private readonly string TOOLBOX_OPTIONS_FILENAME;
        private readonly string DEVICE_STORAGE_PATH = "DSP/fs/";
        private readonly string LOCAL_STORAGE_PATH;
        private readonly string LOCAL_SIMULATED_DEVICE_PATH;
        private readonly string TOOLBOX_STORAGE_PATH;
        private ConfigParameter configParam;
        private ConfigParamEditor tempEditor;      // Member used for safe editing without modifying the original data
        private readonly ushort APP_TYPE;

        private string lastFilePath;        // The path of the last loaded config param, only used when ValueState is originale

        public ConfigParamEditor(Device device)
        {
            // With a null device the constructor returns before any field is set, so configParam
            // and tempEditor stay null and members that use them throw NullReferenceException.
            if (device == null)
            {
                return;
            }

            this.m_Device = device;
            // The mask clears bits 4 to 7 and X3 pads to at least three hex digits: 0x0123 becomes
            // 0x0103, formatted "103", so with firmware major 2 the local config file is
            // "103_2_ConfigParam.dat".
            string deviceTypeCode = (device.FirmwareVersion.ApplicationTypeCode & 0xFF0F).ToString("X3");
            ushort firmwareMajor = device.FirmwareVersion.Major;
            LOCAL_CONFIG_FILENAME = string.Format("{0}_{1}_{2}", deviceTypeCode, firmwareMajor, DEVICE_CONFIG_FILENAME);
            LOCAL_OPTIONS_FILENAME = string.Format("{0}_{1}_{2}", deviceTypeCode, firmwareMajor, DEVICE_OPTIONS_FILENAME);
            // Zip entries use the same prefix with an .xml extension, e.g.
            // "103_2_ConfigParam.xml".
            SIMULATED_DEVICE_CONFIG_FILENAME = Path.ChangeExtension(LOCAL_CONFIG_FILENAME, ".xml");
            SIMULATED_DEVICE_OPTIONS_FILENAME = Path.ChangeExtension(LOCAL_OPTIONS_FILENAME, ".xml");
            LOCAL_STORAGE_PATH = Path.Combine(Path.GetTempPath(), "Dorrevia");
            LOCAL_SIMULATED_DEVICE_PATH = Path.Combine(LOCAL_STORAGE_PATH, "SimulatedDevice");
            TOOLBOX_STORAGE_PATH = Path.Combine(MainForm.ApplicationFolder, "Config");
            TOOLBOX_OPTIONS_FILENAME = string.Format("{0}_{1}_{2}", deviceTypeCode, firmwareMajor, "config_param_options.dat");

            // The temp folder must exist before device files are fetched into it or Save() writes
            // its default file there.
            if (!Directory.Exists(LOCAL_STORAGE_PATH))
                Directory.CreateDirectory(LOCAL_STORAGE_PATH);
            APP_TYPE = (ushort)(device.FirmwareVersion.ApplicationTypeCode & 0xFF0F);
            configParam = new ConfigParameter(APP_TYPE);
            // MemberwiseClone copies every field, so the scratch editor shares the device and all
            // paths, and its configParam is then replaced so it holds separate data. The clone is
            // taken before tempEditor is assigned, so the scratch editor's own tempEditor is null,
            // which ends the recursion in Clear.
            tempEditor = (this.MemberwiseClone() as ConfigParamEditor);
            tempEditor.configParam = new ConfigParameter(APP_TYPE);
        }

        /// <summary>
        /// An empty CurrentPath makes Save() use the default temp file; it is emptied after
        /// defaults are loaded, a new configuration is created or a loaded file turns out upgraded.
        /// </summary>
        internal string CurrentPath { get; set; }

        /// <summary>
        /// Callbacks run by IterateParams and IterateOptions for each component; while one is null
        /// the matching iteration does nothing.
        /// </summary>
        public Action<ParamConfigurationComponent> IterateParamFunc { get; set; }

        public Action<ParamConfigurationOptionsComponent> IterateOptionsFunc { get; set; }

        public ConfigParameter ConfigParameter
        {
            get { return this.configParam; }
            set { this.configParam = value; }
        }

        /// <summary>
        /// Clears the main data and then the scratch data; on the scratch editor tempEditor is
        /// null, so the call goes only one level deep.
        /// </summary>
        internal void Clear()
        {
            configParam.ClearConfig();
            if (tempEditor != null)
                tempEditor.Clear();
        }

        internal bool Save(string path)
        {
            // Any path not ending in ".dat" is not written and is reported as not saved;
            // the comparison ignores case, so ".DAT" is written as well.
            if (!Path.GetExtension(path).Equals(".dat", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // The serialized configuration is encrypted with MAIN_KEY, the same key
            // TryReadConfigFromFile reads with, and EncryptToFile's result is returned unchanged.
            return FileHelper.EncryptToFile(configParam.GetConfigParamToString(), path, FileHelper.KeyEnum.MAIN_KEY);
        }

        /// <summary>
        /// Opens a local configuration and stores it local editor
        /// </summary>
        /// <param name="path">The full path to the configurationc</param>
        /// <returns>string.empty if succesfull, error text if missing params or wrong version</returns>
        internal string OpenLocalConfiguration(string path)
        {
            string warningText;
            // Clearing first keeps data from an earlier read or device pull in the scratch editor
            // from mixing with this file.
            tempEditor.Clear();
            string result = tempEditor.LoadConfigurationFile(path);
            if (result != string.Empty)
                return result;
            // Kept for OpenLastReadConfiguration, which must follow this call and works on the
            // scratch data left here.
            lastFilePath = path;

            // An invalid-state configuration is accepted without a version check.
            if (tempEditor.configParam.State == ConfigParameter.ConfigurationState.Invalid)
            {
                return string.Empty;
            }

            // The scratch configuration is compared against the main one, so an editor for a
            // different firmware major reports a mismatch here.
            ConfigParameter other = tempEditor.configParam;
            // Check overall compatibility first
            ConfigParameter.VersionMismatch matched = other.MismatchesWith(configParam, ConfigParameter.ConfigComponent.Config);
            // An empty return means compatible. Major blocks the load, while Minor
            // returns text the caller shows as a yes/no question, so both outcomes reach the
            // caller as non-empty strings.
            if (matched == ConfigParameter.VersionMismatch.Major)
            {
                warningText = $"Parameters not compatible with current configuration.\n\n(Parameters version: {other.ConfigVersion.ToString(CultureInfo.InvariantCulture)} - " +
                    $"Current configuration: {configParam.OptionsVersion.ToString(CultureInfo.InvariantCulture)})\n\n" +
                    $"Loading of parameters failed.\n\nPlease, add an offline device with a compatible configuration version ({other.ConfigVersion.ToString(CultureInfo.InvariantCulture)}) to work with parameters.";
                return warningText;
            }
            // Else if hard compatible, we can prompt a warning (with possibility to ignore)
            else if (other.MismatchesWith(configParam, ConfigParameter.ConfigComponent.Config) == ConfigParameter.VersionMismatch.Minor)
            {
                warningText = $"Parameters not aligned with current configuration:\n\n" +
                    $"(Parameters version: {other.ConfigVersion.ToString(CultureInfo.InvariantCulture)} - " +
                    $"Current configuration: {configParam.OptionsVersion.ToString(CultureInfo.InvariantCulture)})\n\n" +
                    $"Some parameters might be missing, but you will be able to edit them manually.\n\nDo you want to load the file?";
                return warningText;
            }
            return string.Empty;
        }

        /// <summary>
        /// Second step after OpenLocalConfiguration returned empty or the user accepted the Minor
        /// warning. The task is already completed when returned; nothing runs asynchronously.
        /// </summary>
        internal Task<string> OpenLastReadConfiguration()
        {
            if (tempEditor.configParam.State == ConfigParameter.ConfigurationState.Invalid)
            {
                // An invalid-state configuration replaces the current one with a deep copy, so
                // later edits never reach the scratch editor.
                this.configParam = tempEditor.configParam.DeepCopy();
                HasChanged = true;
                return Task.FromResult(string.Empty);
            }

            // The scratch data is round-tripped through its XML string so TryLoadParams merges it
            // into the existing parameter objects instead of replacing configParam.
            XmlDocument open = new XmlDocument();
            open.LoadXml(tempEditor.configParam.GetConfigParamToString());
            CurrentPath = lastFilePath;
            // Values are merged as Dirty because they are not yet saved to CurrentPath or
            // written to the device.
            string result = configParam.TryLoadParams(open, ConfigParameter.ImportParamsOptions.All, ParamConfigurationValueState.Dirty);
            // An upgraded configuration no longer matches the file it came from, so the path is
            // dropped and a later Save() writes to the default temp file instead of overwriting
            // the source.
            if (!string.IsNullOrEmpty(CurrentPath) && configParam.IsUpgraded)
            {
                CurrentPath = string.Empty;
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// The decrypted document passes only when SelectSingleNode finds a ConfigurationData root
        /// element, so an options file is not taken for a config file.
        /// </summary>
        private Option<XmlDocument> TryOpenConfigParam(string path)
        {
            return TryReadConfigFromFile(path, ConfigParameter.ImportParamsOptions.All)
                .MapOptional(xmlDoc => xmlDoc.When(xmlDoc.SelectSingleNode("ConfigurationData") != null));
        }

        /// <summary>
        /// Same check with a ConfigurationDataOptions root; callers hand one path to both readers,
        /// so a single file may satisfy either reader or both.
        /// </summary>
        private Option<XmlDocument> TryOpenConfigParamOptions(string path)
        {
            return TryReadConfigFromFile(path, ConfigParameter.ImportParamsOptions.Options)
                .MapOptional(xmlDoc => xmlDoc.When(xmlDoc.SelectSingleNode("ConfigurationDataOptions") != null));
        }

        /// <summary>
        /// Entries are looked up as "&lt;folderPath&gt;/&lt;xml file name&gt;", the layout
        /// AddConfigToZipArchive writes with the device ID as folder.
        /// </summary>
        private Option<XmlDocument> TryReadConfigFromZipArchive(ZipArchive archive, string folderPath)
        {
            string filepath = folderPath + "/" + SIMULATED_DEVICE_CONFIG_FILENAME;
            return FileHelper.TryReadXmlFromZipArchive(archive, filepath)
                .MapOptional(xmlDoc => xmlDoc.When(xmlDoc.SelectSingleNode("ConfigurationData") != null));
        }

        private Option<XmlDocument> TryReadOptionsFromZipArchive(ZipArchive archive, string folderPath)
        {
            string filepath = folderPath + "/" + SIMULATED_DEVICE_OPTIONS_FILENAME;
            return FileHelper.TryReadXmlFromZipArchive(archive, filepath)
                .MapOptional(xmlDoc => xmlDoc.When(xmlDoc.SelectSingleNode("ConfigurationDataOptions") != null));
        }

        /// <summary>
        /// Writes the config and the options as two plain XML entries in a folder named after the
        /// device ID; LoadConfigurationFromZipFile reads them back when given that folder. Each
        /// StreamWriter is disposed before the next entry is created, which flushes it and closes
        /// the entry stream, since a zip archive being created allows only one open entry.
        /// </summary>
        internal void AddConfigToZipArchive(ZipArchive archive)
        {
            string folderPath = m_Device.ID.ToString();

            var entry = archive.CreateEntry(folderPath + "/" + SIMULATED_DEVICE_CONFIG_FILENAME);
            using (var sw = new StreamWriter(entry.Open()))
            {
                sw.Write(configParam.GetConfigParamToString());
            }

            entry = archive.CreateEntry(folderPath + "/" + SIMULATED_DEVICE_OPTIONS_FILENAME);
            using (var sw = new StreamWriter(entry.Open()))
            {
                sw.Write(configParam.GetConfigParamOptionsToString());
            }
        }

        /// <summary>
        /// The document comes from FileHelper.TryReadEncryptedXmlFile on path with MAIN_KEY.
        /// </summary>
        private Option<XmlDocument> TryReadConfigFromFile(string path, ConfigParameter.ImportParamsOptions options)
        {
            Option<XmlDocument> res = None.Value;

            return res.ReduceOptional(FileHelper.TryReadEncryptedXmlFile(path, FileHelper.KeyEnum.MAIN_KEY));
        }

        /// <summary>
        /// Dirty when any parameter carries the Dirty flag.
        /// </summary>
        internal bool IsConfigDirty { get { return (configParam.GetParameterState() & ParamConfigurationValueState.Dirty) == ParamConfigurationValueState.Dirty; } }

        /// <summary>
        /// Tests only the Invalid bit of the flags returned by GetParameterState; other bits set
        /// alongside it do not change the result.
        /// </summary>
        internal bool IsInvalid
        {
            get { return (configParam.GetParameterState() & ParamConfigurationValueState.Invalid) == ParamConfigurationValueState.Invalid; }
        }

        /// <summary>
        /// Set to true by OpenLastReadConfiguration when it adopts an invalid-state configuration.
        /// </summary>
        internal bool HasChanged { get; set; }

        internal string DeviceTypeName { get { return configParam.DeviceTypeName; } }

        internal string ConfigVersion { get { return configParam.ConfigVersion.ToString(CultureInfo.InvariantCulture); } }

        internal ConfigParameter.ConfigurationState ConfigState { get { return configParam.State; } }

        internal bool HasConcealedParameters { get { return configParam.HasConcealedParameters; } }

        /// <summary>
        /// Returns an already completed task whose string is always empty.
        /// </summary>
        internal Task<string> LoadDefaultValues()
        {
            configParam.LoadDefaultValues();
            //  all values are now set to defrault, we are therefore no longer of type flashed
            if (!string.IsNullOrEmpty(CurrentPath))
            {
                CurrentPath = string.Empty;
            }
            return Task.FromResult(string.Empty);
        }

        internal Task<string> CreateNewDefaultConfig()
        {
            configParam.CreateDefaultConfiguration();
            // We are now dealing with a default config param without any path
            if (!string.IsNullOrEmpty(CurrentPath))
            {
                CurrentPath = string.Empty;
            }
            return Task.FromResult(string.Empty);
        }

        internal bool TryGetProperty(string path, out ParamConfigurationProperty property)
        {
            return configParam.TryGetProperty(path, out property);
        }

        internal bool TryGetOptionsProperty(string path, out ParamConfigurationOptionsProperty property)
        {
            return configParam.TryGetOptionsProperty(path, out property);
        }

        /// <summary>
        /// Resets the data and the path, fetches the device's options with fallback to the temp and
        /// toolbox copies, and returns the first error met.
        /// </summary>
        internal async Task<string> CreateNewConfiguration()
        {
            Clear();
            if (!string.IsNullOrEmpty(CurrentPath))
            {
                CurrentPath = string.Empty;
            }
            //1. Import configure param options from device
            //2. Import config param data from file
            string result = await LoadDeviceOptionsAsync(true);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            // With an empty path a failed config read does not return early, so TryLoadParams
            // still runs, with state Invalid when no document was read.
            result = LoadLocalConfiguration(ConfigParameter.ImportParamsOptions.All, string.Empty, true);

            return result;
        }

        /// <summary>
        /// No local fallback here: an offline device or a failed transfer returns its message and
        /// nothing is loaded.
        /// </summary>
        internal async Task<string> PullDeviceOptions()
        {
            return await LoadDeviceOptionsAsync(localFallback: false);
        }

        internal async Task<string> PullDeviceConfig(ConfigParameter.ImportParamsOptions options)
        {
            return await LoadDeviceConfigAsync(options, localFallback: false);
        }

        /// <summary>
        /// Builds a fresh configuration in the scratch editor and uploads it; the main data stays
        /// as it is.
        /// </summary>
        internal async Task<string> FactoryReset()
        {
            tempEditor.Clear();
            string result = await tempEditor.CreateNewConfiguration();
            if (result != string.Empty)
            {
                return result;
            }
            return await tempEditor.WriteToDevice();
        }

        /// <summary>
        /// When the device is online, DSP/fs/ConfigParamOptions.dat is downloaded into the temp
        /// folder and options are loaded from that copy. With localFallback set, any failure,
        /// offline included, is replaced by the result of a fallback load, which retries the temp
        /// copy and then the toolbox copy. The returned task is already completed.
        /// </summary>
        private Task<string> LoadDeviceOptionsAsync(bool localFallback)
        {
            string result = "";
            string filepath = Path.Combine(LOCAL_STORAGE_PATH, LOCAL_OPTIONS_FILENAME);
            string LOCAL_PATH = DEVICE_STORAGE_PATH + DEVICE_OPTIONS_FILENAME;

            //Check if the device is online.
            if (DeviceManager.Instance.DeviceOnlineState(m_Device) == OnlineState.online)
            {
                //Fetch the file on the device.
                if (!FileService.Instance.Get(m_Device, LOCAL_PATH, filepath))
                {
                    result = string.Format("Reading the configuration from {0} failed due to missing or corrupt data.", m_Device.NameString);
                }
            }
            else
            {
                result = "Device offline";
            }
            if (result == string.Empty)
            {
                result = LoadLocalConfiguration(ConfigParameter.ImportParamsOptions.Options, filepath, false);
            }
            if (result != string.Empty)
            {
                if (localFallback)
                    result = LoadLocalConfiguration(ConfigParameter.ImportParamsOptions.Options, filepath, true);
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// Same flow as LoadDeviceOptionsAsync for DSP/fs/ConfigParam.dat; options passes through,
        /// so the caller picks which parts are loaded.
        /// </summary>
        private Task<string> LoadDeviceConfigAsync(ConfigParameter.ImportParamsOptions options, bool localFallback)
        {
            //Load unprocessed param_config into devices list in "config param"
            string result = "";
            string filepath = Path.Combine(LOCAL_STORAGE_PATH, LOCAL_CONFIG_FILENAME);
            string LOCAL_PATH = DEVICE_STORAGE_PATH + DEVICE_CONFIG_FILENAME;
            
            //Check if the device is online.
            if (DeviceManager.Instance.DeviceOnlineState(m_Device) == OnlineState.online)
            {
                //Fetch the file on the device.
                if (!FileService.Instance.Get(m_Device, LOCAL_PATH, filepath))
                {
                    result = string.Format("Reading the configuration parameters from {0} failed due to missing or corrupt data.", m_Device.NameString);
                }
            }
            else
            {
                result = "Device offline";
            }
            if (result == string.Empty)
            {
                result = LoadLocalConfiguration(options, filepath, false);
            }
            if (result != string.Empty)
            {
                if (localFallback)
                    result = LoadLocalConfiguration(options, filepath, true);
            }
            return Task.FromResult(result);
        }

        //================================================================================================================
        // Factory methods
        //================================================================================================================

        private string LoadLocalConfiguration(ConfigParameter.ImportParamsOptions options, string path, bool fallback)
        {
            // Returns string.Empty on success, otherwise the error text of the last step that ran.
            string result = "";
            Option<XmlDocument> doc;
            // Options load from path; when fallback is set, a failure retries from the toolbox's
            // Config folder.
            if ((options & ConfigParameter.ImportParamsOptions.Options) == ConfigParameter.ImportParamsOptions.Options)
            {
                doc = TryOpenConfigParamOptions(path);
                result = doc.Map(xml => configParam.TryLoadOptions(xml))
                    .Reduce("Unable to open parameter options for device.");
                if ((result != string.Empty) & fallback)
                {
                    string pathFromToolbox = Path.Combine(TOOLBOX_STORAGE_PATH, TOOLBOX_OPTIONS_FILENAME);
                    doc = TryOpenConfigParamOptions(pathFromToolbox);
                    result = doc.Map(xml => configParam.TryLoadOptions(xml))
                    .Reduce("Unable to open parameter options for device.");
                }
            }

            // Parameters load when All or ConcealedOnly is set. With a non-empty path an
            // unreadable file returns the error at once; with an empty path the load goes on with
            // state Invalid, and result then reflects only the parameter load.
            if ((options & ConfigParameter.ImportParamsOptions.All) == ConfigParameter.ImportParamsOptions.All ||
                (options & ConfigParameter.ImportParamsOptions.ConcealedOnly) == ConfigParameter.ImportParamsOptions.ConcealedOnly)
            {
                doc = TryOpenConfigParam(path);
                result = doc.Map(xml => string.Empty)
                    .Reduce("Loading of configuration failed, missing or corrupt config data.");
                if (result != string.Empty && !path.Equals(string.Empty))
                {
                    return "Loading of configuration failed, missing or corrupt config data.";
                }
                ParamConfigurationValueState state = doc.Map(xml => ParamConfigurationValueState.Consistent).Reduce(ParamConfigurationValueState.Invalid);
                result = configParam.TryLoadParams(doc, options, state);
            }

            return result;
        }

        // We attempt to load a config param without specifying values
        // We use this to simply check compatability
        // This uses two different methods, one to check the options and one to check parameters
        private string LoadConfigurationFile(string path)
        {
            bool l_LoadedConfigParam;
            bool l_LoadedParamOptions = false;
            Option<XmlDocument> doc;
            // Options are loaded into this editor's configParam before the config root is checked.
            doc = TryOpenConfigParamOptions(path);
            l_LoadedParamOptions = doc.Map(xml => configParam.TryLoadOptions(xml))
                .Reduce("Error") == string.Empty;   // Returns empty if no errors occured

            doc = TryOpenConfigParam(path);
            l_LoadedConfigParam = doc.Map(xml => string.Empty)
                .Reduce("Error") == string.Empty;   // Returns empty if no errors occured

            // This condition is true exactly when the config document was found, so a failed
            // options read alone does not stop the parameter load.
            if ((l_LoadedConfigParam) || (l_LoadedConfigParam & l_LoadedParamOptions))
            {
                ParamConfigurationValueState state = doc.Map(xml => ParamConfigurationValueState.Consistent).Reduce(ParamConfigurationValueState.Invalid);
                return configParam.TryLoadParams(doc, ConfigParameter.ImportParamsOptions.All | ConfigParameter.ImportParamsOptions.ConcealedOnly, state);
            }
            else
                return "Loading of configuration failed, missing or corrupt config data.";
        }

        /// <summary>
        /// path is the folder name inside the archive, as written by AddConfigToZipArchive.
        /// Parameters are read only after the options load succeeds; a missing config entry still
        /// reaches TryLoadParams, with state Invalid.
        /// </summary>
        internal string LoadConfigurationFromZipFile(ZipArchive archive, string path)
        {
            string result = "";
            Option<XmlDocument> doc;
            doc = TryReadOptionsFromZipArchive(archive, path);
            result = doc.Map(xml => configParam.TryLoadOptions(xml))
                .Reduce("Unable to open parameter options for device.");
            if (result == string.Empty)
            {
                //LOADING OPTIONS SUCCESSFUL
                doc = TryReadConfigFromZipArchive(archive, path);
                ParamConfigurationValueState state = doc.Map(xml => ParamConfigurationValueState.Consistent).Reduce(ParamConfigurationValueState.Invalid);
                result = configParam.TryLoadParams(doc, ConfigParameter.ImportParamsOptions.All, state);
            }

            return result;
        }

        //================================================================================================================
        // Save methods
        //================================================================================================================

        /// <summary>
        /// Saves the file locally
        /// </summary>
        /// <returns>If succesfully stored to the path</returns>
        public bool Save()
        {
            // Without a current path the default temp file is used, and that path stays in
            // CurrentPath for later saves.
            if (string.IsNullOrEmpty(CurrentPath))
                CurrentPath = Path.Combine(LOCAL_STORAGE_PATH, LOCAL_CONFIG_FILENAME);
            if (Save(CurrentPath))
            {
                // After a successful save everything counts as Consistent again; the empty group
                // name applies this to every group.
                configParam.SetParametersState(ParamConfigurationValueState.Consistent, "");
                return true;
            }
            return false;
        }

        //================================================================================================================
        // Write methods
        //================================================================================================================

        /// <summary>
        /// Transfer the group of parameter to the device
        /// </summary>
        /// <param name="groupName">if empty, will transfer all data</param>
        /// <param name="sendConcealed">if true, concealed config_params will also be transfered</param>
        /// <param name="force">Whether to override possible checks</param>
        /// <returns>string.Empty if succesfull, error text otherwise</returns>
        internal async Task<string> WriteGroupToDevice(string groupName, bool sendConcealed, bool force = false)
        {
            //Ensure that the data is up-to-date for the device
            tempEditor.Clear();
            // The scratch editor is refreshed from the device so the upload starts from what the
            // device holds and only the chosen group is replaced. The options pull's message is
            // overwritten by the config pull's, so only the latter can end the call here.
            string result = await tempEditor.PullDeviceOptions();
            result = await tempEditor.PullDeviceConfig(ConfigParameter.ImportParamsOptions.All);
            if (!string.IsNullOrEmpty(result) && !force)
            {
                return result;
            }

            //Transfer data to temporary file manager if factory reset, to not mess with main data
            if (force)
            {
                // With force the device's data is discarded and the whole configuration, concealed
                // parameters included, is sent.
                tempEditor.Clear();
                groupName = string.Empty;
                sendConcealed = true;
            }

            //Copy local config param to the temporary, according to group and concealed state
            configParam.CopyConfigTo(tempEditor.configParam, groupName, sendConcealed);

            // The upload goes through the scratch editor; the main data is only re-marked, not
            // saved to CurrentPath.
            result = await tempEditor.WriteToDevice();
            // Only the sent group becomes Consistent; under force groupName is empty, which covers
            // every group as in Save().
            if (string.IsNullOrEmpty(result))
            {
                //Now all config param have been transfered and should be marked as original (green in gui)
                configParam.SetParametersState(ParamConfigurationValueState.Consistent, groupName);
                return string.Empty;
            }
            return "Error transfering the configuration parameter data to the device.";
        }

        internal Task<string> WriteToDevice()
        {
            string error = "";
            // Every dot in the name gets the current millisecond in front: with Millisecond 45,
            // "103_2_ConfigParam.dat" becomes "103_2_ConfigParam45.dat", which still ends in .dat
            // as Save(path) requires.
            string path = Path.Combine(LOCAL_STORAGE_PATH, LOCAL_CONFIG_FILENAME.Replace(".", DateTime.Now.Millisecond.ToString() + "."));
            try
            {
                // Save current data to local file.
                if (Save(path))
                {
                    // The temporary file is uploaded over DSP/fs/ConfigParam.dat on the device.
                    if (!FileService.Instance.Put(m_Device, path, DEVICE_STORAGE_PATH + DEVICE_CONFIG_FILENAME))
                    {
                        error = "Error transfering the configuration parameter data to the device.";
                    }
                }
                else
                {
                    error = "Error saving file.";
                }
                // Delete runs here when Save and Put do not throw; otherwise the catch reports an
                // error and removes the temporary file.
                File.Delete(path);
            }
            catch
            {
                // An exception keeps an error already set; otherwise a generic transfer error is
                // reported. IO and access errors from the cleanup delete are swallowed so the
                // message is still returned.
                if (string.IsNullOrEmpty(error))
                    error = "Error transfering the configuration parameter data to the device.";
                try
                {
                    File.Delete(path);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            return Task.FromResult(error);
        }

        /// <summary>
        /// Runs IterateParamFunc once per parameter component in enumeration order.
        /// </summary>
        private void IterateParams()
        {
            if (IterateParamFunc != null)
            {
                foreach (var prop in this.configParam.Parameters)
                {
                    IterateParamFunc.Invoke(prop);
                }

            }
        }

        public void IterateOptions()
        {
            if (IterateOptionsFunc != null)
            {
                // The non-generic enumerator casts each element, so an element of another type
                // throws InvalidCastException.
                IEnumerator enumerator = this.configParam.ParameterOptions.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    ParamConfigurationOptionsComponent options = (ParamConfigurationOptionsComponent)enumerator.Current;
                    IterateOptionsFunc.Invoke(options);
                }
            }
        }
    }

    /// <summary>
    /// Parsing helpers that accept the current culture's decimal separator and always parse with
    /// the invariant culture.
    /// </summary>
    internal static class Helper
    {
        public static string ConvertToInvariantString(string s)
        {
            // Only the first character of each separator is used: under a culture with "," the
            // text "3,5" becomes "3.5". Where both separators are ".", nothing changes; group
            // separators are left as they are.
            char separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            char invariantSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0];
            return s.Replace(separator, invariantSeparator);
        }

        public static ushort ParseUshortValue(string param)
        {
            // Throws FormatException or OverflowException on text that is not a whole number from
            // 0 to 65535.
            return ushort.Parse(ConvertToInvariantString(param), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static float ParseFloatValue(string param)
        {
            // "1,5" under a comma-decimal culture parses as 1.5 because the separator is swapped
            // first.
            return float.Parse(ConvertToInvariantString(param), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static decimal ParseDecimalValue(string param)
        {
            return decimal.Parse(ConvertToInvariantString(param), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static bool TryParseIpAddress(string ipAddress, out string dottedAddress)
        {
            dottedAddress = "0.0.0.0";
            if (!uint.TryParse(ipAddress, out uint ipAdressUint))
            {
                return false;
            }
            var bytes = BitConverter.GetBytes(ipAdressUint);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            dottedAddress = string.Join(".", bytes.Select(n => n.ToString()));

            return true;
        }
    }
}
