/*
 * Holds the fixed captions, prompts and message texts of the configuration parameter editor, plus
 * one helper that builds the window title. Texts with {0} and {1} placeholders are meant for
 * string.Format. ConfigParamMessages.ShowMessage picks its dialog by testing whether the given
 * text contains certain of these constants. Rewording one of those constants, or the format
 * strings that embed it, can therefore change which dialog appears or stop any dialog from
 * appearing.
 */
using Dorrevia.Toolbox.BusinessLogic;
using System;
using System.Linq;

namespace Dorrevia.Common.ConfigurationParameter
{
    /// <summary>
    /// Static Texts
    /// </summary>
    static class ConfigParamEditorTexts
    {
        // Window title
        public const string TITLE = "Configuration Parameters";

        /// <summary>
        /// This word is joined into CONCEALED_STRING below, so changing it changes both texts.
        /// </summary>
        public const string CONCEALED_WORD_STRING = "non-user-editable";
        public const string CONCEALED_INFO_STRING = "This parameter is not user-editable.";

        /// <summary>
        /// Const concatenation is done at compile time and gives " (non-user-editable)". The
        /// leading space lets it be appended straight after a parameter name.
        /// </summary>
        public const string CONCEALED_STRING = " (" + CONCEALED_WORD_STRING + ")";

        // Default save, open, write messagebox caption
        public const string CONFIG_PARAM_OPTIONS_CAPTION = "Configuration parameter options";
        public const string NEW_FILE_CAPTION = "Configuration parameters";
        /// <summary>
        /// ShowMessage uses this caption for every Stop-icon branch, including device type mismatch
        /// and major version mismatch, not only for opening files.
        /// </summary>
        public const string OPEN_FILE_CAPTION = "Open configuration parameters file";
        public const string READ_FROM_DEVICE_CAPTION = "Read configuration parameters from device";
        public const string WRITE_TO_DEVICE_CAPTION = "Set configuration parameters on device";
        public const string CREATE_NEW_CONFIG_CAPTION = "Create new configuration";
        public const string LOAD_DEFAULT_VALUES_CAPTION = "Load default values";
        public const string RESET_DEVICE_CONFIG_CAPTION = "Reset device configuration";
        public const string SAVE_TO_FILE_CAPTION = "Save parameters to file";
        public const string AUTO_PID_CALCULATION_CAPTION = "Calculate PID values";

        // Warning messagebox for reset defaults on device
        public const string RESET_DEVICE_CONFIG_FIRST_MESSAGE = "                       ######   WARNING   ###### \n" +
            "\nThis procedure will reset the device to factory default values.\n\nPlease remember to backup current configuration before you continue.";
        // Confirm messagebox for reset defaults on device
        public const string RESET_DEVICE_CONFIG_SECOND_MESSAGE = "       ######   FACTORY DEFAULTS RESET   ###### \n\nAre you sure you want to reset device data to factory defaults?";

        // Open Errors
        public const string OPEN_CORRUPT_FILE_MESSAGE = "Loading of Configuration Parameters failed, incompatible or corrupt data.";
        public const string OPEN_INVALID_FILE_VERSION_MESSAGE = "Loaded configuration is incompatible or corrupted, loading default values.";
        public const string OPEN_MISSING_OPTIONS_FILE_MESSAGE = "Loading of configuration failed, missing or corrupt options data.\n\n" +
            "Please, update device firmware to put the device back to a working state.";
        /// <summary>
        /// ShowMessage matches this text only after the earlier branches have failed to match. It
        /// then shows the constant itself, so any text added around it is not displayed.
        /// </summary>
        public const string OPEN_MISSING_CONFIG_FILE_MESSAGE = "Loading of configuration failed, missing or corrupt config data.";


        // Validation Errors
        public const string PARAMETER_DATATYPE_MISMATCH_MESSAGE = "Invalid device data or wrong configuration structure.";
        /// <summary>
        /// {0} sits in quotes after "parameter" and {1} follows the colon. For example, formatting
        /// with "Gain" and "abc" gives: Invalid value for configuration parameter "Gain": abc.
        /// Value field not updated. Please review and update manually.
        /// </summary>
        public const string INVALID_PARAM_VALUE_MESSAGE = "Invalid value for configuration parameter \"{0}\": {1}. " +
            "Value field not updated. Please review and update manually.";
        /// <summary>
        /// Takes only {0}, so string.Format needs just one argument here.
        /// </summary>
        public const string MISSING_PARAM_VALUE_MESSAGE = "Missing configuration parameter: \"{0}\". " +
            "Review and update the parameter value manually.";

        public const string MISSING_DEVICE_OPTIONS_FILE_MESSAGE = "Unable to open parameter options for device.";
        public const string MISSING_DEVICE_PARAMETERS_MESSAGE = "Unable to read configuration parameters for device.";
        public const string DEVICE_CONFIGURATION_ERROR_MESSAGE = "Wrong device configuration parameters. " +
            "Please, manually edit the data and write them down.";

        /// <summary>
        /// Ends in a line break, and the next text ends in two, so pieces joined by plain
        /// concatenation each start on their own line.
        /// </summary>
        public const string DEVICE_PARAMETERS_NOT_ALIGNED_MESSAGE = "Device parameters version is not aligned.\n";
        public const string DEVICE_PARAMETERS_NOT_ALIGNED_CONT_MESSAGE = "Please, note that if you continue ALL parameters will be overwritten (no group-write allowed).\n\n";
        /// <summary>
        /// {1} appears twice, so a single argument fills both places. For example, arguments "3"
        /// and "4" give "(Device parameter: 3 - Device parameter structure: 4)" and later
        /// "...writing a configuration with version 4."
        /// </summary>
        public const string DEVICE_PARAMETERS_NOT_ALIGNED_FORMAT = "Device parameters version is not aligned.\n(Device parameter: {0} - " +
            "Device parameter structure: {1})\n\n" +
            "This is usually caused by a firmware update.\n\n" +
            "You can fix the issue by resetting default values or writing a configuration with version {1}.\n\n" +
            "Remember to backup old device data before writing to device.\n" +
            "If the current configuration contains calibration data, they will be lost.";
            /// <summary>
            /// Repeats the bracketed version line of DEVICE_PARAMETERS_NOT_ALIGNED_FORMAT on its
            /// own, ending in a blank line so more text can follow.
            /// </summary>
            public const string DEVICE_CONFIG_VERSION_FORMAT = "(Device parameter: {0} - Device parameter structure: {1})\n\n";

        public const string INVALID_PARAMETERS_WRITE_MESSAGE = "Some parameters have invalid values.\n\n" +
            "Please, input valid data for all parameters before writing to device.";
        public const string INVALID_PARAMETERS_SAVE_MESSAGE = "Some parameters have invalid values.\n\n" +
            "Please, input valid data for all parameters before saving to file.";
        public const string INVALID_PARAMETERS_CLOSE_MESSAGE = "Some parameters have invalid values.\n\n" +
            "If you close the sub-tool now, all modified parameters will be lost.\n\n" +
            "Are you sure?";
        // Action confirm msg
        public const string LOAD_DEFAULT_VALUES_MESSAGE = "Reset all parameters to their original default values?";
        /// <summary>
        /// ShowMessage asks this with OK/Cancel buttons and a Question icon.
        /// </summary>
        public const string AUTO_PID_CALCULATION_MESSAGE = "Calculate PID values automatically for the device?";
        /// <summary>
        /// States the rule that inertia must be greater than 0 before PID values can be calculated.
        /// </summary>
        public const string WRONG_INERTIA_MESSAGE = "PID values cannot be calculated.\n\n" +
            "Please, use a value greater than 0 for inertia and try again.";

        // Device type mismatch
        public const string DEVICE_TYPE_NOT_MATCHING_FORMAT = "The device type [{0}] specified in the configuration parameter options does not match the current device [{1}].\n\n" +
                    "Updating the parameter configuration on the device may result in unexpected behaviour.";
        /// <summary>
        /// This is the closing sentence of DEVICE_TYPE_NOT_MATCHING_FORMAT. A formatted mismatch
        /// message therefore contains it, and ShowMessage routes that message to its device type
        /// mismatch branch.
        /// </summary>
        public const string DEVICE_TYPE_NOT_MATCHING_MESSAGE = "Updating the parameter configuration on the device may result in unexpected behaviour.";
        /// <summary>
        /// This is the last line of DEVICE_TYPE_NOT_MATCHING_OFFLINE_FORMAT. ShowMessage tests it
        /// before DEVICE_TYPE_NOT_MATCHING_MESSAGE, so the offline text gets its own branch.
        /// </summary>
        public const string DEVICE_TYPE_NOT_MATCHING_OFFLINE_MESSAGE = "Loading of file aborted.";
        public const string DEVICE_TYPE_NOT_MATCHING_OFFLINE_FORMAT = "The device type of the file [{0}] \n\n" +
                 "does not match the current device [{1}].\n\n" +
                 "Loading of file aborted.";

        // Options version with minor mismatch version
        public const string OPTIONS_VERSION_NOT_MATCHING_FORMAT = "Current configuration version ({0}) is not aligned with device's one ({1}).\n\n" +
                    "To read device parameters you have to close the subtool and reopen it.";

        // Read from device Format
        public const string READ_FROM_DEVICE_CONFIRMATION_FORMAT = "Do you want to replace all configuration parameter values with the ones from {0}?";
        /// <summary>
        /// Differs from the next text only in "configuration parameters" versus "configuration".
        /// Both take the source name as {0}.
        /// </summary>
        public const string READ_FROM_DEVICE_CONFIG_FAILED_FORMAT = "Reading the configuration parameters from {0} failed due to missing or corrupt data.";
        public const string READ_FROM_DEVICE_OPTIONS_FAILED_FORMAT = "Reading the configuration from {0} failed due to missing or corrupt data.";
        public const string READ_FROM_FILE_OPTIONS_FAILED_MESSAGE = "Reading the configuration from file failed due to missing or corrupt data.";
        /// <summary>
        /// {0} is the same source name used by the read formats above.
        /// </summary>
        public const string READ_PARAMETERS_INCOMPATIBLE_FORMAT = "The parameter configuration on {0} is incompatible or corrupted, loading default values.";
        /// <summary>
        /// Ends in a blank line so a list of missing names can be appended. ShowMessage matches by
        /// Contains, so the appended list still reaches its information branch.
        /// </summary>
        public const string PARAMETERS_NOT_FOUND_IN_CONFIGURATION_MESSAGE = "The following parameters were not found in configuration: \n\n";

        // Write to device Format
        public const string WRITE_TO_DEVICE_CONFIRMATION_FORMAT = "Overwrite the configuration parameters on {0}?";
        public const string WRITE_TO_DEVICE_WITH_NOT_ALIGNED_PARAMS_MESSAGE = "You are strongly advised to make a backup of current device configuration before writing.";
        public const string OVERRIDE_CONCEALED_PARAMETERS_MESSAGE = "Do you want to overwrite the concealed parameters on the device with the displayed values?";
        /// <summary>
        /// ShowMessage matches this text but displays the constant itself, so anything appended to
        /// it is not shown.
        /// </summary>
        public const string WRITE_TO_DEVICE_SUCCESSEDED_MESSAGE = "The configuration parameters were successfully written to the device. \n\n" +
            "You have to power-cycle the device for activating any changes.";
        public const string WRITE_TO_DEVICE_FAILED_MESSAGE = "Error transferring the configuration parameter data to the device.";
        public const string WRITE_TO_DEVICE_GENERAL_ERROR_MESSAGE = "An error occurred while writing the configuration parameters to the device.";

        // Confirming closure of tool Prompt
        public const string SAVE_BEFORE_CLOSING_MESSAGE = "Do you want to save the modified parameter configuration before closing the editor?";
        public const string SAVE_BEFORE_READING_MESSAGE = "Do you want to save the modified parameter configuration before reading from device?";
        public const string SAVE_BEFORE_CREATING_NEW_CONFIG_MESSAGE = "Do you want to save the modified parameter configuration before creating a new one?";
        public const string SAVE_BEFORE_LOADING_NEW_CONFIG_MESSAGE = "Do you want to save the modified parameter configuration before loading a new one?";
        public const string SAVE_BEFORE_LOADING_DEFAULT_VALUES_MESSAGE = "Do you want to save the modified parameter configuration before loading default values?";

        // File minor mismatch
        public const string LOAD_CONFIG_PARAM_WITH_MINOR_MISMATCH_MESSAGE = "Do you want to load the file?";
        /// <summary>
        /// The format ends with the exact text of LOAD_CONFIG_PARAM_WITH_MINOR_MISMATCH_MESSAGE, so
        /// ShowMessage turns it into a Yes/No prompt. For example, arguments "1.2" and "1.3" give
        /// "(Parameters version: 1.2 - Current configuration: 1.3)".
        /// </summary>
        public const string LOAD_CONFIG_PARAM_WITH_MINOR_MISMATCH_FORMAT = "Parameters not aligned with current configuration:\n\n" +
                    "(Parameters version: {0} - Current configuration: {1})\n\n" +
                    "Some parameters might be missing, but you will be able to edit them manually.\n\n" +
                    "Do you want to load the file?";

        // File major mismatch
        public const string LOAD_CONFIG_PARAM_WITH_MAJOR_MISMATCH_MESSAGE = "Loading of parameters failed.";
        /// <summary>
        /// Contains "Loading of parameters failed.", which ShowMessage matches for a Stop dialog.
        /// {0} is used twice, so the file's version also appears in the closing advice.
        /// </summary>
        public const string LOAD_CONFIG_PARAM_WITH_MAJOR_MISMATCH_FORMAT = "Parameters not compatible with current configuration.\n\n" +
                    "(Parameters version: {0} - Current configuration: {1})\n\n" +
                    "Loading of parameters failed.\n\n" +
                    "Please, add an offline device with a compatible configuration version ({0}) to work with parameters.";

        /// <summary>
        /// The device is written through string.Format, so its ToString text forms the middle part
        /// of the title, and a null device gives an empty part.
        /// </summary>
        public static string GetFullTitle(Device device, string filename)
        {
            // A null or empty file name gives "Configuration Parameters - <device>". Otherwise the
            // name is wrapped in angle brackets, for example "Configuration Parameters - <device>
            // - <params.xml>".
            if (string.IsNullOrEmpty(filename))
            {
                // TITLE - <device name>
                return string.Format("{0} - {1}", TITLE, device);
            }
            else
            {
                // TITLE - <device name> - <filename>
                return string.Format("{0} - {1} - <{2}>", TITLE, device, filename);
            }
        }
    }
}
