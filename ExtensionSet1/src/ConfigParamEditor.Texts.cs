/*
 * Holds the fixed user-facing text of the configuration parameter editor: window and dialog
 * captions, error and confirmation messages, and format templates whose numbered placeholders are
 * filled by string.Format at the call site. GetFullTitle is the only method; it combines the title
 * with the device's type and ID and, when given, a file name. Every member is a constant or a
 * static method, so there is no shared state and no call order to keep.
 */
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    static class ConfigParamEditorTexts
    {
        public const string TITLE = "Configuration Parameters";

        public const string CONCEALED_WORD_STRING = "non-user-editable";
        public const string CONCEALED_INFO_STRING = "This parameter is not user-editable.";
        /// <summary>
        /// Because both parts are constants, the concatenation is done at compile time and gives
        /// the word wrapped in parentheses with a leading space, so it can be appended directly
        /// after other text.
        /// </summary>
        public const string CONCEALED_STRING = " (" + CONCEALED_WORD_STRING + ")";
        public const string CONFIG_PARAM_OPTIONS_CAPTION = "Configuration parameter options";
        public const string NEW_FILE_CAPTION = "Configuration parameters";
        public const string OPEN_FILE_CAPTION = "Open configuration parameters file";
        public const string READ_TO_DEVICE_CAPTION = "Read configuration parameters from device";
        public const string WRITE_TO_DEVICE_CAPTION = "Set configuration parameters on device";

        public const string OPEN_CORRUPT_FILE_MESSAGE = "Loading of Configuration Parameters failed, " +
            "incompatible or corrupt data.";
        public const string OPEN_INVALID_FILE_VERSION_MESSAGE =
            "Loaded configuration is incompatible or corrupted, loading default values.";
        public const string OPEN_MISSING_OPTIONS_FILE_MESSAGE =
            "Loading of Configuration failed, missing or corrupt options data.";
        public const string PARAMETER_DATATYPE_MISMATCH_MESSAGE = "Invalid device data or wrong configuration structure.";

        /// <summary>
        /// Needs two arguments: {0} takes the device type given in the options and {1} the current
        /// device; the "\n\n" sets the warning apart as its own paragraph.
        /// </summary>
        public const string NON_MATCHING_DEVICE_MESSAGE_FORMAT = "The device type \"{0}\" specified in the configuration "
            + "parameter options does not match the current device \"{1}\"." + "\n\n"
            + "Updating the parameter configuration on the device may result in unexpected behaviour.";

        /// <summary>
        /// These templates each use only {0}, so one argument is enough; calling string.Format with
        /// none throws FormatException.
        /// </summary>
        public const string READ_FROM_DEVICE_CONFIRMATION_FORMAT = "Do you want to replace all configuration"
            + " parameter values with the ones from {0}?";
        public const string READ_FROM_DEVICE_FAILED_FORMAT = "Reading the configuration parameters from {0}"
            + " failed due to incompatible or corrupt data.";
        public const string READ_PARAMETERS_INCOMPATIBLE_FORMAT =
            "The parameter configuration on {0} is incompatible or corrupted, loading default values.";

        public const string WRITE_TO_DEVICE_CONFIRMATION_FORMAT = "Overwrite the configuration parameters on {0}?";
        public const string OVERRIDE_CONCEALED_PARAMETERS_MESSAGE =
            "Do you want to overwrite the concealed parameters on the device with the displayed values?";
        public const string WRITE_TO_DEVICE_SUCCESSEDED_MESSAGE =
            "The configuration parameters were successfully written to the device."
            + " You have to power-cycle the device for activating any changes.";
        public const string WRITE_TO_DEVICE_FAILED_MESSAGE = "Error transfering the configuration parameter data to the device.";
        public const string WRITE_TO_DEVICE_GENERAL_ERROR_MESSAGE =
            "An error occured while writing the configuration parameters to the device.";

        public const string SAVE_BEFORE_CLOSING_MESSAGE =
            "Do you want to save the modified parameter configuration before closing the editor?";

        /// <summary>
        /// Both null and empty filename take the shorter form. For example, device type X, ID 5 and
        /// file "a.cfg" give "Configuration Parameters - X [ID = 5] - &lt;a.cfg&gt;". A null device
        /// throws NullReferenceException, since its properties are read without a check.
        /// </summary>
        public static string GetFullTitle( Device device, string filename )
        {
            if( string.IsNullOrEmpty( filename ) )
            {
                return string.Format( "{0} - {1} [ID = {2}]", TITLE, device.DeviceType.ToString(), device.ID );
            }
            else
            {
                return string.Format( "{0} - {1} [ID = {2}] - <{3}>", TITLE, device.DeviceType.ToString(), device.ID, filename );
            }
        }
    }
}
