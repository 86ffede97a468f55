/*
 * Loads and stores one device's configuration parameters and their options. They can come from the
 * device's file system, encrypted local .dat files, a toolbox options file or a zip archive, and
 * they are written back as encrypted files or zip entries. Every file name is built from the
 * device's masked application-type code and firmware major version, so each application type and
 * major version gets its own local copies. A second instance, tempInterface, shares the device and
 * paths but holds its own ConfigParameter; it stages file and device reads so the live
 * ConfigParameter changes only when the caller accepts them, for example OpenLocalConfiguration
 * before OpenLastReadConfiguration. Methods report failure as a message string, where an empty
 * string means success, and the Task-returning ones finish all their work before returning.
 */
using Dorrevia.Common.ConfigurationParameter.ConfigParam;
using Dorrevia.Toolbox;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Util.Option;
using Dorrevia.Toolbox.Util;
using System;
using System.Globalization;
using System.IO.Compression;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Windows.Forms;
using ConfigurationState = Dorrevia.Common.ConfigurationParameter.ConfigParam.ConfigParameter.ConfigurationState;

namespace Dorrevia.Common.ConfigurationParameter
{
    public class ConfigParamInterface
    {
        //Device dependent
        private readonly Toolbox.BusinessLogic.Device m_Device;
        /// <summary>
        /// Scratch copy made by MemberwiseClone: it shares m_Device and every path, but its own
        /// tempInterface is null, so calls on it never recurse further.
        /// </summary>
        private ConfigParamInterface tempInterface;
        /// <summary>
        /// Device-side folder, joined to file names by plain concatenation so the forward slash is
        /// kept for the device path.
        /// </summary>
        private readonly string DEVICE_STORAGE_PATH = "DSP/fs/";

        //Device independent
        private const string DEVICE_CONFIG_FILENAME = "ConfigParam.dat";
        private const string DEVICE_OPTIONS_FILENAME = "ConfigParamOptions.dat";

        //Local device paths
        private readonly string LOCAL_CONFIG_FILENAME;
        /// <summary>
        /// Local copy names, e.g. "A0B_3_ConfigParam.dat" for masked code 0xA0B and major version
        /// 3, kept under LOCAL_STORAGE_PATH.
        /// </summary>
        private readonly string LOCAL_OPTIONS_FILENAME;
        /// <summary>
        /// Same names with ".xml" instead of ".dat"; used for plain-text entries inside zip
        /// archives, not for encrypted files.
        /// </summary>
        private readonly string SIMULATED_DEVICE_CONFIG_FILENAME;
        private readonly string SIMULATED_DEVICE_OPTIONS_FILENAME;

        //Other paths
        private readonly string TOOLBOX_OPTIONS_FILENAME;

        //Paths
        private readonly string LOCAL_STORAGE_PATH;
        private readonly string LOCAL_SIMULATED_DEVICE_PATH;
        private readonly string TOOLBOX_STORAGE_PATH;

        /// <summary>
        /// Same masked code as the file-name prefix, kept as a number for ConfigParameter.
        /// </summary>
        private readonly ushort APP_TYPE;
        /// <summary>
        /// Target of the parameterless Save(); when empty, Save falls back to the default local
        /// config file.
        /// </summary>
        internal string CurrentPath { get; set; }

        /// <summary>
        /// Path recorded by OpenLocalConfiguration and taken over as CurrentPath once
        /// OpenLastReadConfiguration loads it.
        /// </summary>
        private string lastFilePath;
        /// <summary>
        /// Callback run once per parameter by IterateParams; nothing happens while it is null.
        /// </summary>
        public Action<ParamConfigurationComponent> IterateParamFunc { get; set; }
        public Action<ParamConfigurationOptionsComponent> IterateOptionsFunc { get; set; }
        /// <summary>
        /// Live configuration that edits, saves and device writes work on.
        /// </summary>
        public ConfigParameter ConfigParameter { get; set; }
        public ConfigParamInterface(Toolbox.BusinessLogic.Device device)
        {
            // A null device leaves every field, ConfigParameter and tempInterface null.
            if (device == null) { return; }
            m_Device = device;
            // The mask keeps bits 0-3 and 8-11, e.g. code 0x1A2B becomes 0xA0B, formatted with at
            // least three hex digits as "A0B".
            var appType = (device.FirmwareVersion.ApplicationTypeCode & 0xF0F).ToString("X3");
            var configVersion = device.FirmwareVersion.Major;
            LOCAL_CONFIG_FILENAME = $"{appType}_{configVersion}_{DEVICE_CONFIG_FILENAME}";
            LOCAL_OPTIONS_FILENAME = $"{appType}_{configVersion}_{DEVICE_OPTIONS_FILENAME}";

            SIMULATED_DEVICE_CONFIG_FILENAME = Path.ChangeExtension(LOCAL_CONFIG_FILENAME, ".xml");
            SIMULATED_DEVICE_OPTIONS_FILENAME = Path.ChangeExtension(LOCAL_OPTIONS_FILENAME, ".xml");

            // Local copies live in a folder under the user's temp directory.
            LOCAL_STORAGE_PATH = Path.Combine(Path.GetTempPath(), "Dorrevia");
            LOCAL_SIMULATED_DEVICE_PATH = Path.Combine(LOCAL_STORAGE_PATH, "SimulatedDevice");
            // Toolbox folder holding the bundled options file, used by LoadConfigurationFromFile
            // as the options fallback.
            TOOLBOX_STORAGE_PATH = Path.Combine(MainForm.ApplicationFolder, "Config");
            TOOLBOX_OPTIONS_FILENAME = $"{appType}_{configVersion}_{"config_param_options.dat"}";

            // Only the top storage folder is created here; the SimulatedDevice subfolder is not.
            if (!Directory.Exists(LOCAL_STORAGE_PATH))
            {
                Directory.CreateDirectory(LOCAL_STORAGE_PATH);
            }

            APP_TYPE = (ushort)((device.FirmwareVersion.ApplicationTypeCode & 0xF0F));
            ConfigParameter = new ConfigParameter(APP_TYPE);
            // The clone would otherwise share this instance's ConfigParameter, so it gets a fresh
            // one on the next line.
            tempInterface = MemberwiseClone() as ConfigParamInterface;
            tempInterface.ConfigParameter = new ConfigParameter(APP_TYPE);
        }

        /// <summary>
        /// Resets both the live and the staged configuration; on tempInterface itself the
        /// null-conditional call stops at its null tempInterface.
        /// </summary>
        internal void Clear()
        {
            ConfigParameter.ClearConfig();
            tempInterface?.Clear();
        }

        /// <summary>
        /// Only a ".dat" extension, compared case-sensitively, causes an encrypted write; any other
        /// extension writes nothing and returns true.
        /// </summary>
        internal bool Save(string path)
        {
            bool status = true;
            if (Path.GetExtension(path).Equals(".dat"))
            {
                status = FileHelper.EncryptToFile(ConfigParameter.GetConfigParamToString(),                
                    path, FileHelper.KeyEnum.ALTERNATE_KEY);
            }
            return status;
        }

        /// <summary>
        /// First step of opening a file: it is loaded into tempInterface, leaving the live
        /// configuration untouched. A non-empty return is either an error or a question for the
        /// user; OpenLastReadConfiguration then applies what was staged.
        /// </summary>
        internal string OpenLocalConfiguration(string path)
        {
            tempInterface.Clear();
            string result = tempInterface.LoadConfigurationFile(path);
            if (result != string.Empty) { return result; }

            lastFilePath = path;

            // An invalid staged configuration skips the version checks; OpenLastReadConfiguration
            // copies it over whole.
            if (tempInterface.ConfigParameter.State == ConfigurationState.Invalid)
            {
                return string.Empty;
            }

            var tempParamConfig = tempInterface.ConfigParameter;

            // A major version mismatch refuses the file; a minor one returns a question, and the
            // file stays staged so it can still be applied.
            if (tempParamConfig.MismatchesWith(ConfigParameter, ConfigParameter.ConfigComponent.Config) == ConfigParameter.VersionMismatch.Major)
            {
                return $"Parameters not compatible with current configuration.\n\n" +
                    $"(Parameters version: {tempParamConfig.ConfigVersion.ToString(CultureInfo.InvariantCulture)}" +
                    $" - Current configuration: {ConfigParameter.OptionsVersion.ToString(CultureInfo.InvariantCulture)})\n\n" +
                    $"Loading of parameters failed.\n\n" +
                    $"Please, add an offline device with a compatible configuration version ({tempParamConfig.ConfigVersion.ToString(CultureInfo.InvariantCulture)})" +
                    $" to work with parameters.";
            }
            if (tempParamConfig.MismatchesWith(ConfigParameter, ConfigParameter.ConfigComponent.Config) == ConfigParameter.VersionMismatch.Minor)
            {
                return $"Parameters not aligned with current configuration:\n\n" +
                    $"(Parameters version: {tempParamConfig.ConfigVersion.ToString(CultureInfo.InvariantCulture)}" +
                    $" - Current configuration: {ConfigParameter.OptionsVersion.ToString(CultureInfo.InvariantCulture)})\n\n" +
                    $"Some parameters might be missing, but you will be able to edit them manually.\n\n" +
                    $"Do you want to load the file?";
            }

            return string.Empty;
        }

        /// <summary>
        /// Second step after OpenLocalConfiguration. An invalid staged configuration replaces the
        /// live one by deep copy; otherwise the staged parameters are serialized, reparsed and
        /// imported into the live configuration marked Dirty.
        /// </summary>
        internal Task<string> OpenLastReadConfiguration()
        {
            if (tempInterface.ConfigParameter.State == ConfigurationState.Invalid)
            {
                ConfigParameter = tempInterface.ConfigParameter.DeepCopy();
                HasChanged = true;
                return Task.FromResult(string.Empty);
            }

            var xmlToLoad = new XmlDocument();
            xmlToLoad.LoadXml(tempInterface.ConfigParameter.GetConfigParamToString());

            // Set before importing so the opened file becomes the save target.
            CurrentPath = lastFilePath;
            var result = ConfigParameter.TryLoadParams(xmlToLoad, ConfigParameter.ImportParamsOptions.All, ParamConfigurationValueState.Dirty);

            // After an upgrade the path is cleared, so the next Save goes to the default local
            // file instead of overwriting the opened one.
            if (!string.IsNullOrEmpty(CurrentPath) && ConfigParameter.IsUpgraded)
            {
                CurrentPath = string.Empty;
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Keeps the decrypted document only when its root element is ConfigurationData, so options
        /// files don't pass as parameter files.
        /// </summary>
        private Option<XmlDocument> TryReadConfigParam(string path)
        {
            return TryReadConfigFromFile(path, ConfigParameter.ImportParamsOptions.All)
            .MapOptional(xmlDoc => xmlDoc.When(xmlDoc.SelectSingleNode("ConfigurationData") != null));
        }

        /// <summary>
        /// Counterpart for options files: the root element must be ConfigurationDataOptions.
        /// </summary>
        private Option<XmlDocument> TryReadConfigParamOptions(string path)
        {
            return TryReadConfigFromFile(path, ConfigParameter.ImportParamsOptions.Options)
            .MapOptional(xmlDoc => xmlDoc.When(xmlDoc.SelectSingleNode("ConfigurationDataOptions") != null));
        }

        /// <summary>
        /// Zip entries are plain XML at "folder/&lt;name&gt;.xml", the layout AddConfigToZipArchive
        /// writes, with the folder named after the device ID.
        /// </summary>
        private Option<XmlDocument> TryReadConfigFromZipArchive(ZipArchive archive, string folderPath)
        {
            string fullPath = folderPath + "/" + SIMULATED_DEVICE_CONFIG_FILENAME;
            return FileHelper.TryReadXmlFromZipArchive(archive, fullPath)
            .MapOptional(xmlDoc => xmlDoc.When(xmlDoc.SelectSingleNode("ConfigurationData") != null));             
        }

        private Option<XmlDocument> TryReadOptionsFromZipArchive(ZipArchive archive, string folderPath)
        {
            string fullPath = folderPath + "/" + SIMULATED_DEVICE_OPTIONS_FILENAME;
            return FileHelper.TryReadXmlFromZipArchive(archive, fullPath)
            .MapOptional(xmlDoc => xmlDoc.When(xmlDoc.SelectSingleNode("ConfigurationDataOptions") != null));
        }

        /// <summary>
        /// Writes the live parameters and options as two plain-text entries under a folder named
        /// after the device ID. Each using block closes its entry stream before the next entry is
        /// created.
        /// </summary>
        internal void AddConfigToZipArchive(ZipArchive archive)
        {
            var folderName = m_Device.ID.ToString();

            using (var configWriter = new StreamWriter(archive.CreateEntry(folderName + "/" + SIMULATED_DEVICE_CONFIG_FILENAME).Open()))
            {
                configWriter.Write(ConfigParameter.GetConfigParamToString());
            }

            using (var optionsWriter = new StreamWriter(archive.CreateEntry(folderName + "/" + SIMULATED_DEVICE_OPTIONS_FILENAME).Open()))
            {
                optionsWriter.Write(ConfigParameter.GetConfigParamOptionsToString());
            }
        }

        /// <summary>
        /// out_dat starts empty, so the result is whatever the encrypted read of path yields;
        /// options has no effect on it.
        /// </summary>
        private Option<XmlDocument> TryReadConfigFromFile(string path, ConfigParameter.ImportParamsOptions options)
        {
            Option<XmlDocument> out_dat = None.Value;

            return out_dat.ReduceOptional(FileHelper.TryReadEncryptedXmlFile(path, FileHelper.KeyEnum.ALTERNATE_KEY));
        }

        /// <summary>
        /// Both flags test one bit of the combined state of all parameters, so a single dirty or
        /// invalid parameter sets them.
        /// </summary>
        internal bool IsConfigDirty => (ConfigParameter.GetParameterState() & ParamConfigurationValueState.Dirty) == ParamConfigurationValueState.Dirty;
        internal bool IsInvalid => (ConfigParameter.GetParameterState() & ParamConfigurationValueState.Invalid) == ParamConfigurationValueState.Invalid;

        internal bool HasChanged { get; set; }
        internal string DeviceTypeName => ConfigParameter.DeviceTypeName;
        internal string ConfigVersion => ConfigParameter.ConfigVersion.ToString(CultureInfo.InvariantCulture);
        internal ConfigurationState ConfigState => ConfigParameter.State;

        internal bool HasConcealedParameters => ConfigParameter.HasConcealedParameters;

        /// <summary>
        /// Clearing CurrentPath makes the next Save write the default local file instead of the
        /// previously opened one.
        /// </summary>
        internal Task<string> LoadDefaultValues()
        {
            ConfigParameter.LoadDefaultValues();
            if (!string.IsNullOrEmpty(CurrentPath))
            {
                CurrentPath = string.Empty;
            }
            return Task.FromResult(string.Empty);
        }

        internal Task<string> CreateNewDefaultConfig()
        {
            ConfigParameter.CreateDefaultConfiguration();
            if (!string.IsNullOrEmpty(CurrentPath))
            {
                CurrentPath = string.Empty;
            }
            return Task.FromResult(string.Empty);
        }

        internal bool TryGetProperty(string path, out ParamConfigurationProperty property)
        {
            return ConfigParameter.TryGetProperty(path, out property);
        }

        internal bool TryGetOptionsProperty(string path, out ParamConfigurationOptionsProperty property)
        {
            return ConfigParameter.TryGetOptionsProperty(path, out property);
        }

        /// <summary>
        /// Builds a fresh configuration: options come from the device, or from the toolbox file
        /// when that fails, then parameters are loaded with an empty path. With no file to read,
        /// the parameters get DefaultValue state.
        /// </summary>
        internal async Task<string> CreateNewConfiguration()
        {
            Clear();
            if(!string.IsNullOrEmpty(CurrentPath))
            {
                CurrentPath = string.Empty;
            }

            string result;
            result = await LoadDeviceOptionsAsync(true);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            result = LoadConfigurationFromFile(ConfigParameter.ImportParamsOptions.All, string.Empty, true);
            return result;            
        }

        internal async Task<string> PullDeviceOptions()
        {
            return await LoadDeviceOptionsAsync(false);
        }

        internal async Task<string> PullDeviceConfig(ConfigParameter.ImportParamsOptions options)
        {
            return await LoadDeviceConfigAsync(options, false);
        }

        /// <summary>
        /// The new configuration is built and written entirely in tempInterface, so the live
        /// ConfigParameter keeps its values after a factory reset.
        /// </summary>
        internal async Task<string> FactoryReset()
        {
            tempInterface.Clear();
            string result = await tempInterface.CreateNewConfiguration();
            if (result != string.Empty)
            {
                return result;
            }
            result = await tempInterface.WriteToDevice();
            return result;
        }

        /// <summary>
        /// The device file is copied to the local temp folder first and then read from there. When
        /// localFallback is set, any error, including "Device offline", is replaced by the result
        /// of loading from an empty path with the toolbox options file as fallback.
        /// </summary>
        private Task<string> LoadDeviceOptionsAsync(bool localFallback)
        {
            string result = "";
            string path = Path.Combine(LOCAL_STORAGE_PATH, LOCAL_OPTIONS_FILENAME);
            string tempDevicePath = DEVICE_STORAGE_PATH + DEVICE_OPTIONS_FILENAME;

            if (DeviceManager.Instance.DeviceOnlineState(m_Device) == OnlineState.online)
            {
                if (FileService.Instance.Get(m_Device, tempDevicePath, path))
                {
                    result = LoadConfigurationFromFile(ConfigParameter.ImportParamsOptions.Options, path, false);
                }
                else
                {
                    result = $"Reading the configuration from {m_Device.NameString} failed due to missing or corrupt data.";
                }
            }
            else
            {
                result = "Device offline";
            }

            if (result != string.Empty)
            {
                if (localFallback)
                {
                    result = LoadConfigurationFromFile(ConfigParameter.ImportParamsOptions.Options, string.Empty, true);
                }
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Same flow as LoadDeviceOptionsAsync for the parameter file, with options choosing which
        /// parts get imported.
        /// </summary>
        private Task<string> LoadDeviceConfigAsync(ConfigParameter.ImportParamsOptions options, bool localFallback)
        {
            string result = "";
            string path = Path.Combine(LOCAL_STORAGE_PATH, LOCAL_CONFIG_FILENAME);
            string tempDevicePath = DEVICE_STORAGE_PATH + DEVICE_CONFIG_FILENAME;

            if (DeviceManager.Instance.DeviceOnlineState(m_Device) == OnlineState.online)
            {
                if (FileService.Instance.Get(m_Device, tempDevicePath, path))
                {
                    result = LoadConfigurationFromFile(options, path, false);
                }
                else
                {
                    result = $"Reading the configuration parameters from {m_Device.NameString} failed due to missing or corrupt data.";
                }
            }
            else
            {
                result = "Device offline";
            }

            if (result != string.Empty)
            {
                if (localFallback)
                {
                    result = LoadConfigurationFromFile(options, string.Empty, true);
                }
            }

            return Task.FromResult(result);
        }

        private string LoadConfigurationFromFile(ConfigParameter.ImportParamsOptions options, string path, bool fallback)
        {
            //This has to be a local file. It is already stored in a specified path as a file and we fetch its data.
            //The user should already have loaded the correct path.
            //There might be a case where there was no proper configuration file found. In that case, the result will be
            //assumed as a bad configuration. Loading should fail with an appropriate message.
            Option<XmlDocument> options_result;
            string result = "";

            // Flags are tested as bit sets, so one call can load options, parameters or both; when
            // both run, the returned result is the parameter load's.
            if ((options & ConfigParameter.ImportParamsOptions.Options) == ConfigParameter.ImportParamsOptions.Options)
            {
                options_result = TryReadConfigParamOptions(path);
                result = options_result.Map(xml => ConfigParameter.TryLoadOptions(xml)).Reduce("Unable to open parameter options for device.");
                // The toolbox fallback is tried only after the first read or load fails, and its
                // result replaces the first error.
                if (result != string.Empty && fallback)
                {
                    string new_path = Path.Combine(TOOLBOX_STORAGE_PATH, TOOLBOX_OPTIONS_FILENAME);
                    options_result = TryReadConfigParamOptions(new_path);
                    result = options_result.Map(xml => ConfigParameter.TryLoadOptions(xml)).Reduce("Unable to open parameter options for device.");
                }
            }

            if ((options & ConfigParameter.ImportParamsOptions.All) == ConfigParameter.ImportParamsOptions.All
                || (options & ConfigParameter.ImportParamsOptions.ConcealedOnly) == ConfigParameter.ImportParamsOptions.ConcealedOnly)
            {
                options_result = TryReadConfigParam(path);
                result = options_result.Map(xml => string.Empty).Reduce($"Loading of configuration failed, missing or corrupt config data.");

                // A named file that can't be read is an error; an empty path goes on to build
                // parameters from defaults.
                if (result != string.Empty && !path.Equals(string.Empty))
                {
                    return $"Loading of configuration failed, missing or corrupt config data.";
                }

                // A document read from file gives Consistent state; no document gives
                // DefaultValue, with TryLoadParams receiving the empty option.
                ParamConfigurationValueState state = options_result.Map(xml => ParamConfigurationValueState.Consistent).Reduce(ParamConfigurationValueState.DefaultValue);
                result = ConfigParameter.TryLoadParams(options_result, options, state);
            }

            return result;
        }

        /// <summary>
        /// The same file is read twice, once expecting an options root and once a parameters root.
        /// A matching options document is loaded into ConfigParameter as a side effect, but only a
        /// readable parameters document decides success.
        /// </summary>
        internal string LoadConfigurationFile(string path)
        {
            bool options = false;
            bool parameters = false;

            var options_result = TryReadConfigParamOptions(path);
            options = options_result.Map(xml => ConfigParameter.TryLoadOptions(xml)).Reduce("Error") == string.Empty;
            var config_result = TryReadConfigParam(path);
            parameters = config_result.Map(xml => string.Empty).Reduce("Error") == string.Empty;

            if (parameters || (parameters && options))
            {
                // config_result holds a document at this point, so the state is Consistent.
                ParamConfigurationValueState state = config_result.Map(xml => ParamConfigurationValueState.Consistent).Reduce(ParamConfigurationValueState.DefaultValue);
                return ConfigParameter.TryLoadParams(config_result, ConfigParameter.ImportParamsOptions.All | ConfigParameter.ImportParamsOptions.ConcealedOnly, state);
            }

            return "Loading of configuration failed, missing or corrupt config data.";
        }

        /// <summary>
        /// Reads a device folder written by AddConfigToZipArchive; path is that folder name.
        /// </summary>
        internal string LoadConfigurationFromZipArchive(ZipArchive archive, string path, ConfigParameter.ImportParamsOptions options = ConfigParameter.ImportParamsOptions.Options | ConfigParameter.ImportParamsOptions.All)
        {
            Option<XmlDocument> options_result;
            string result = "";

            if ((options & ConfigParameter.ImportParamsOptions.Options) == ConfigParameter.ImportParamsOptions.Options)
            {
                options_result = TryReadOptionsFromZipArchive(archive, path);
                result = options_result.Map(xml => ConfigParameter.TryLoadOptions(xml)).Reduce("Unable to open parameter options for device.");
            }

            if ((options & ConfigParameter.ImportParamsOptions.All) == ConfigParameter.ImportParamsOptions.All)
            {
                // Parameters are read only when the options step succeeded or was not requested; a
                // missing config entry still loads parameters with DefaultValue state.
                if (result == string.Empty)
                {
                    options_result = TryReadConfigFromZipArchive(archive, path);

                    var state = options_result.Map(xml => ParamConfigurationValueState.Consistent).Reduce(ParamConfigurationValueState.DefaultValue);
                    result = ConfigParameter.TryLoadParams(options_result, ConfigParameter.ImportParamsOptions.All, state);
                }
            }
            return result;
        }

        /// <summary>
        /// Saves to CurrentPath or, when it is empty, to the default local file, which then becomes
        /// CurrentPath. Success marks every parameter Consistent through an empty group name.
        /// </summary>
        public bool Save()
        {
            if (string.IsNullOrEmpty(CurrentPath))
            {
                CurrentPath = Path.Combine(LOCAL_STORAGE_PATH, LOCAL_CONFIG_FILENAME);
            }

            if (Save(CurrentPath))
            {
                ConfigParameter.SetParametersState(ParamConfigurationValueState.Consistent, "");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends one group by loading the device's current options and parameters into
        /// tempInterface, copying the group over them and writing the merged result. Only the
        /// config pull's result is checked; force skips that check and sends the whole
        /// configuration, concealed parameters included.
        /// </summary>
        internal async Task<string> WriteGroupToDevice(string groupName, bool sendConcealed, bool force = false)
        {
            tempInterface.Clear();
            string result = await tempInterface.PullDeviceOptions();
            result = await tempInterface.PullDeviceConfig(ConfigParameter.ImportParamsOptions.All);
            if (!string.IsNullOrEmpty(result) && !force)
            {
                return result;
            }

            if (force)
            {
                tempInterface.Clear();
                groupName = string.Empty;
                sendConcealed = true;
            }

            ConfigParameter.CopyConfigTo(tempInterface.ConfigParameter, groupName, sendConcealed);
            result = await tempInterface.WriteToDevice();

            if (string.IsNullOrEmpty(result))
            {
                // Only the written group is marked Consistent in the live configuration.
                ConfigParameter.SetParametersState(ParamConfigurationValueState.Consistent, groupName);
                return string.Empty;
            }

            return "Error transferring the configuration parameter data to the device.";
        }

        internal Task<string> WriteToDevice()
        {
            string result = "";
            // The current millisecond is inserted before every dot, e.g. "A0B_3_ConfigParam.dat"
            // at 417 ms becomes "A0B_3_ConfigParam417.dat". The ".dat" extension survives, so Save
            // encrypts the temp file.
            string temporaryPath = Path.Combine(LOCAL_STORAGE_PATH, LOCAL_CONFIG_FILENAME.Replace(".", DateTime.Now.Millisecond.ToString() + "."));

            try
            {
                if (Save(temporaryPath))
                {
                    // The device copy always lands at DSP/fs/ConfigParam.dat, whatever the temp
                    // name.
                    if (!FileService.Instance.Put(m_Device, temporaryPath, DEVICE_STORAGE_PATH + DEVICE_CONFIG_FILENAME))
                    {
                        result = "Error transferring the configuration parameter data to the device.";
                    }
                }
                else
                {
                    result = "Error saving file.";
                }
                // The temp copy is deleted whether or not the transfer succeeded; any exception is
                // reported as a transfer error unless an error is already set.
                File.Delete(temporaryPath);                
            }
            catch
            {
                // An error already set is kept; otherwise any exception from saving, transfer or
                // delete becomes the transfer error.
                if (string.IsNullOrEmpty(result))
                {
                    result = "Error transferring the configuration parameter data to the device.";
                }
            }            
            return Task.FromResult(result);
        }
        
        /// <summary>
        /// Runs the callback on each parameter in collection order.
        /// </summary>
        private void IterateParams()
        {
            if (IterateParamFunc != null)
            {
                foreach (var element in ConfigParameter.Parameters)
                {
                    IterateParamFunc.Invoke(element);
                }
            }
        }

        /// <summary>
        /// Options counterpart of IterateParams, driven by IterateOptionsFunc.
        /// </summary>
        public void IterateOptions()
        {
            if (IterateOptionsFunc != null)
            {
                foreach (var element in ConfigParameter.ParameterOptions)
                {
                    IterateOptionsFunc.Invoke(element);
                }
            }
        }
    }
}
