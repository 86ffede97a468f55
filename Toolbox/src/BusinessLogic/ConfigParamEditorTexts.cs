/*
 * Holds the fixed user-facing texts of the configuration parameter editor: titles, button and
 * dialog captions, warnings, confirmations and error messages. The *_FORMAT strings are composite
 * format templates whose placeholders callers fill in through String.Format, while the *_MESSAGE
 * strings are used as they are. GetFullTitle is the only method; it combines TITLE with a device's
 * type, ID and an optional file name to build a window title.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// All members are compile-time constants or a static method, so the class holds no state and
    /// needs no setup before use.
    /// </summary>
    internal static class ConfigParamEditorTexts
    {
        public const string TITLE = "Configuration Parameters";
        /// <summary>
        /// The WORD, INFO and plain CONCEALED variants give the same non-editable notice in three
        /// shapes: a bare word, a full sentence, and a parenthesised suffix.
        /// </summary>
        public const string CONCEALED_WORD_STRING = "non-user-editable";
        public const string CONCEALED_INFO_STRING = "This parameter is not user-editable.";
        /// <summary>
        /// Starts with a space, so appending it directly to a parameter name leaves a gap, e.g.
        /// "Offset" becomes "Offset (non-user-editable)".
        /// </summary>
        public const string CONCEALED_STRING = " (non-user-editable)";

        public const string CONFIG_PARAM_OPTIONS_CAPTION = "Configuration parameter options";
        public const string NEW_FILE_CAPTION = "Configuration parameters";
        public const string OPEN_FILE_CAPTION = "Open configuration parameters file";
        public const string READ_FROM_DEVICE_CAPTION = "Read configuration parameters from device";
        public const string WRITE_TO_DEVICE_CAPTION = "Set configuration parameters on device";
        public const string CREATE_NEW_CONFIG_CAPTION = "Create new configuration";
        public const string LOAD_DEFAULT_VALUES_CAPTION = "Load default values";
        public const string RESET_DEVICE_CONFIG_CAPTION = "Reset device configuration";
        public const string SAVE_TO_FILE_CAPTION = "Save parameters to file";

        /// <summary>
        /// The run of leading spaces only indents the banner line within the dialog text, and
        /// "\n\n" puts a blank line between the banner and each following paragraph.
        /// </summary>
        public const string RESET_DEVICE_CONFIG_FIRST_MESSAGE = "                       ######   WARNING   ###### \n\nThis procedure will reset the device to factory default values.\n\nPlease remember to backup current configuration before you continue.";
        public const string RESET_DEVICE_CONFIG_SECOND_MESSAGE = "       ######   FACTORY DEFAULTS RESET   ###### \n\nAre you sure you want to reset device data to factory defaults?";
        public const string OPEN_CORRUPT_FILE_MESSAGE = "Loading of Configuration Parameters failed, incompatible or corrupt data.";
        public const string OPEN_INVALID_FILE_VERSION_MESSAGE = "Loaded configuration is incompatible or corrupted, loading default values.";
        public const string OPEN_MISSING_OPTIONS_FILE_MESSAGE = "Loading of configuration failed, missing or corrupt options data.\n\nPlease, update device firmware to put the device back to a working state.";
        public const string OPEN_MISSING_CONFIG_FILE_MESSAGE = "Loading of configuration failed, missing or corrupt config data.";
        public const string PARAMETER_DATATYPE_MISMATCH_MESSAGE = "Invalid device data or wrong configuration structure.";
        /// <summary>
        /// Takes two arguments: {0} sits inside quotes and {1} follows the colon; String.Format
        /// throws FormatException if fewer arguments are given than the highest index needs.
        /// </summary>
        public const string INVALID_PARAM_VALUE_MESSAGE = "Invalid value for configuration parameter \"{0}\": {1}. Value field not updated. Please review and update manually.";
        public const string MISSING_PARAM_VALUE_MESSAGE = "Missing configuration parameter: \"{0}\". Review and update the parameter value manually.";
        public const string MISSING_DEVICE_OPTIONS_FILE_MESSAGE = "Unable to open parameter options for device.";
        public const string MISSING_DEVICE_PARAMETERS_MESSAGE = "Unable to read configuration parameters for device.";
        public const string DEVICE_CONFIGURATION_ERROR_MESSAGE = "Wrong device configuration parameters. Please, manually edit the data and write them down.";
        /// <summary>
        /// Ends with a single "\n" and has no placeholders, so it can open a longer text, with the
        /// CONT message and DEVICE_CONFIG_VERSION_FORMAT supplying further pieces that end in
        /// "\n\n".
        /// </summary>
        public const string DEVICE_PARAMETERS_NOT_ALIGNED_MESSAGE = "Device parameters version is not aligned.\n";
        public const string DEVICE_PARAMETERS_NOT_ALIGNED_CONT_MESSAGE = "Please, note that if you continue ALL parameters will be overwritten (no group-write allowed).\n\n";
        /// <summary>
        /// Placeholder {1} appears twice, so one argument fills both spots: formatting with "3" and
        /// "4" yields "(Device parameter: 3 - Device parameter structure: 4)" and later "writing a
        /// configuration with version 4".
        /// </summary>
        public const string DEVICE_PARAMETERS_NOT_ALIGNED_FORMAT = "Device parameters version is not aligned.\n(Device parameter: {0} - Device parameter structure: {1})\n\nThis is usually caused by a firmware update.\n\nYou can fix the issue by resetting default values or writing a configuration with version {1}.\n\nRemember to backup old device data before writing to device.\nIf the current configuration contains calibration data, they will be lost.";
        /// <summary>
        /// Holds the same version line as the one inside DEVICE_PARAMETERS_NOT_ALIGNED_FORMAT,
        /// ending in a blank line.
        /// </summary>
        public const string DEVICE_CONFIG_VERSION_FORMAT = "(Device parameter: {0} - Device parameter structure: {1})\n\n";
        public const string INVALID_PARAMETERS_WRITE_MESSAGE = "Some parameters have invalid values.\n\nPlease, input valid data for all parameters before writing to device.";
        public const string INVALID_PARAMETERS_SAVE_MESSAGE = "Some parameters have invalid values.\n\nPlease, input valid data for all parameters before saving to file.";
        public const string INVALID_PARAMETERS_CLOSE_MESSAGE = "Some parameters have invalid values.\n\nIf you close the sub-tool now, all modified parameters will be lost.\n\nAre you sure?";
        public const string LOAD_DEFAULT_VALUES_MESSAGE = "Reset all parameters to their original default values?";

        /// <summary>
        /// The MESSAGE constant on the next line matches this template's closing sentence, giving a
        /// shorter text with no device types filled in.
        /// </summary>
        public const string DEVICE_TYPE_NOT_MATCHING_FORMAT = "The device type [{0}] specified in the configuration parameter options does not match the current device [{1}].\n\nUpdating the parameter configuration on the device may result in unexpected behaviour.";
        public const string DEVICE_TYPE_NOT_MATCHING_MESSAGE = "Updating the parameter configuration on the device may result in unexpected behaviour.";
        public const string DEVICE_TYPE_NOT_MATCHING_OFFLINE_MESSAGE = "Loading of file aborted.";
        /// <summary>
        /// The OFFLINE MESSAGE and FORMAT pair follows the same pattern: the FORMAT names both
        /// device types and ends with the same abort sentence that the MESSAGE holds alone.
        /// </summary>
        public const string DEVICE_TYPE_NOT_MATCHING_OFFLINE_FORMAT = "The device type of the file [{0}] \n\ndoes not match the current device [{1}].\n\nLoading of file aborted.";

        public const string OPTIONS_VERSION_NOT_MATCHING_FORMAT = "Current configuration version ({0}) is not aligned with device's one ({1}).\n\nTo read device parameters you have to close the subtool and reopen it.";
        /// <summary>
        /// Each {0} in this group stands for a single value naming the source or target of a read
        /// or write; each template takes exactly one argument.
        /// </summary>
        public const string READ_FROM_DEVICE_CONFIRMATION_FORMAT = "Do you want to replace all configuration parameter values with the ones from {0}?";
        public const string READ_FROM_DEVICE_CONFIG_FAILED_FORMAT = "Reading the configuration parameters from {0} failed due to missing or corrupt data.";
        public const string READ_FROM_DEVICE_OPTIONS_FAILED_FORMAT = "Reading the configuration from {0} failed due to missing or corrupt data.";
        public const string READ_FROM_FILE_OPTIONS_FAILED_MESSAGE = "Reading the configuration from file failed due to missing or corrupt data.";
        public const string READ_PARAMETERS_INCOMPATIBLE_FORMAT = "The parameter configuration on {0} is incompatible or corrupted, loading default values.";
        /// <summary>
        /// Has no placeholder and ends with a blank line, so any further text appended to it starts
        /// on its own line.
        /// </summary>
        public const string PARAMETERS_NOT_FOUND_IN_CONFIGURATION_MESSAGE = "The following parameters were not found in configuration: \n\n";
        public const string WRITE_TO_DEVICE_CONFIRMATION_FORMAT = "Overwrite the configuration parameters on {0}?";
        public const string WRITE_TO_DEVICE_WITH_NOT_ALIGNED_PARAMS_MESSAGE = "You are strongly advised to make a backup of current device configuration before writing.";
        public const string OVERRIDE_CONCEALED_PARAMETERS_MESSAGE = "Do you want to overwrite the concealed parameters on the device with the displayed values?";
        public const string WRITE_TO_DEVICE_SUCCESSEDED_MESSAGE = "The configuration parameters were successfully written to the device. \n\nYou have to power-cycle the device for activating any changes.";
        public const string WRITE_TO_DEVICE_FAILED_MESSAGE = "Error transfering the configuration parameter data to the device.";
        public const string WRITE_TO_DEVICE_GENERAL_ERROR_MESSAGE = "An error occurred while writing the configuration parameters to the device.";
        public const string SAVE_BEFORE_CLOSING_MESSAGE = "Do you want to save the modified parameter configuration before closing the editor?";
        public const string SAVE_BEFORE_READING_MESSAGE = "Do you want to save the modified parameter configuration before reading from device?";
        public const string SAVE_BEFORE_CREATING_NEW_CONFIG_MESSAGE = "Do you want to save the modified parameter configuration before creating a new one?";
        public const string SAVE_BEFORE_LOADING_NEW_CONFIG_MESSAGE = "Do you want to save the modified parameter configuration before loading a new one?";
        public const string SAVE_BEFORE_LOADING_DEFAULT_VALUES_MESSAGE = "Do you want to save the modified parameter configuration before loading default values?";

        public const string LOAD_CONFIG_PARAM_WITH_MINOR_MISMATCH_MESSAGE = "Do you want to load the file?";
        /// <summary>
        /// The MINOR and MAJOR pairs differ in outcome: the minor template offers to load the file
        /// anyway and ends in a question, while the major one ends in a failure notice.
        /// </summary>
        public const string LOAD_CONFIG_PARAM_WITH_MINOR_MISMATCH_FORMAT = "Parameters not aligned with current configuration:\n\n(Parameters version: {0} - Current configuration: {1})\n\nSome parameters might be missing, but you will be able to edit them manually.\n\nDo you want to load the file?";
        public const string LOAD_CONFIG_PARAM_WITH_MAJOR_MISMATCH_MESSAGE = "Loading of parameters failed.";
        /// <summary>
        /// Placeholder {0} is used twice, once in the version line and once in the closing advice,
        /// so the same parameters version appears in both places.
        /// </summary>
        public const string LOAD_CONFIG_PARAM_WITH_MAJOR_MISMATCH_FORMAT = "Parameters not compatible with current configuration.\n\n(Parameters version: {0} - Current configuration: {1})\n\nLoading of parameters failed.\n\nPlease, add an offline device with a compatible configuration version ({0}) to work with parameters.";

        /// <summary>
        /// Builds the editor title from TITLE, the device type's ToString() text and the device ID,
        /// and appends the file name in angle brackets only when one is given; device must not be
        /// null, since its members are read in both branches.
        /// </summary>
        public static string GetFullTitle(Device device, string filename)
        {
            // A null or empty filename picks the short title; a whitespace-only name is not empty,
            // so it would still produce a suffix such as "<  >".
            if (String.IsNullOrEmpty(filename))
            {
                // For example, a device whose type prints as "T" with ID 5 gives "Configuration
                // Parameters - T [ID = 5]".
                return String.Format("{0} - {1} [ID = {2}]", TITLE, device.DeviceType.ToString(), device.ID);
            }
            else
            {
                // With the same device and filename "a.cfg" the result is "Configuration
                // Parameters - T [ID = 5] - <a.cfg>".
                return String.Format("{0} - {1} [ID = {2}] - <{3}>", TITLE, device.DeviceType.ToString(), device.ID, filename);
            }
        }
    }
}
