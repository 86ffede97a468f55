/*
 * Shows a Windows Forms MessageBox chosen by which known ConfigParamEditorTexts text the given
 * message contains, and turns the user's answer into a bool. Branches are tested in order and the
 * first match wins. Stop-icon error branches return false. Confirmations return true only on Yes
 * or OK, and the two information branches return true. Only the parameters-not-found branch uses
 * the caption argument; all others use fixed captions.
 */
using System;
using System.Linq;

namespace Dorrevia.Common.ConfigurationParameter
{
    /// <summary>
    /// Answer NO to a confirm message to avoid any action
    /// </summary>
    class ConfigParamMessages
    {
        // Show message with caption
        // returns whether the message had to be shown or not
        public static bool ShowMessage(string message, string caption = "")
        {
            // Contains rather than equality lets formatted messages with extra text still match.
            // The message must not be null, since calling Contains on null throws. This branch
            // shows the constant, not the full message.
            if (message.Contains(ConfigParamEditorTexts.OPEN_CORRUPT_FILE_MESSAGE))
            {
                // Open opFile - Incompatible or corrupt data
                System.Windows.Forms.MessageBox.Show(ConfigParamEditorTexts.OPEN_CORRUPT_FILE_MESSAGE,
                       ConfigParamEditorTexts.OPEN_FILE_CAPTION,
                       System.Windows.Forms.MessageBoxButtons.OK,
                       System.Windows.Forms.MessageBoxIcon.Stop);

                return false;
            }
            else if (message.Contains(ConfigParamEditorTexts.DEVICE_TYPE_NOT_MATCHING_OFFLINE_MESSAGE))
            {
                // Open opFile - Abort load file (device type mismatch)
                System.Windows.Forms.MessageBox.Show(message,
                       ConfigParamEditorTexts.OPEN_FILE_CAPTION,
                       System.Windows.Forms.MessageBoxButtons.OK,
                       System.Windows.Forms.MessageBoxIcon.Stop);

                // Tested before the general device type branch, so a message with "Loading of file
                // aborted." ends here rather than below.
                return false;
            }
            else if (message.Contains(ConfigParamEditorTexts.DEVICE_TYPE_NOT_MATCHING_MESSAGE))
            {
                // Device type mismatch
                System.Windows.Forms.MessageBox.Show(message,
                       ConfigParamEditorTexts.OPEN_FILE_CAPTION,
                       System.Windows.Forms.MessageBoxButtons.OK,
                       System.Windows.Forms.MessageBoxIcon.Stop);

                // A formatted DEVICE_TYPE_NOT_MATCHING_FORMAT text lands here because it ends with
                // this sentence.
                return false;
            }
            else if (message.Contains(ConfigParamEditorTexts.LOAD_CONFIG_PARAM_WITH_MAJOR_MISMATCH_MESSAGE))
            {
                // The full message is shown, so the version numbers formatted into it stay
                // visible.
                System.Windows.Forms.MessageBox.Show(message,
                       ConfigParamEditorTexts.OPEN_FILE_CAPTION,
                       System.Windows.Forms.MessageBoxButtons.OK,
                       System.Windows.Forms.MessageBoxIcon.Stop);

                return false;
            }
            else if(message.Contains(ConfigParamEditorTexts.LOAD_CONFIG_PARAM_WITH_MINOR_MISMATCH_MESSAGE))
            {
                // Open opFile - Parameter file minor mismatched
                return System.Windows.Forms.MessageBox.Show(message,
                       ConfigParamEditorTexts.OPEN_FILE_CAPTION,
                       System.Windows.Forms.MessageBoxButtons.YesNo,
                       System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes;
            }
            else if(message.Contains(ConfigParamEditorTexts.RESET_DEVICE_CONFIG_FIRST_MESSAGE)) 
            {
                // Warning for resetting device
                return System.Windows.Forms.MessageBox.Show(ConfigParamEditorTexts.RESET_DEVICE_CONFIG_FIRST_MESSAGE, 
                        ConfigParamEditorTexts.RESET_DEVICE_CONFIG_CAPTION,
                        System.Windows.Forms.MessageBoxButtons.OKCancel, 
                        System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.OK;
            }
            else if (message.Contains(ConfigParamEditorTexts.RESET_DEVICE_CONFIG_SECOND_MESSAGE)) 
            {
                // Reset factory defaults on device
                return System.Windows.Forms.MessageBox.Show(ConfigParamEditorTexts.RESET_DEVICE_CONFIG_SECOND_MESSAGE,
                        ConfigParamEditorTexts.RESET_DEVICE_CONFIG_CAPTION,
                        System.Windows.Forms.MessageBoxButtons.YesNo, 
                        System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes;
            }
            else if (message.Contains(ConfigParamEditorTexts.WRITE_TO_DEVICE_SUCCESSEDED_MESSAGE))
            {
                // Writing successfull
                System.Windows.Forms.MessageBox.Show(ConfigParamEditorTexts.WRITE_TO_DEVICE_SUCCESSEDED_MESSAGE,
                        ConfigParamEditorTexts.WRITE_TO_DEVICE_CAPTION, 
                        System.Windows.Forms.MessageBoxButtons.OK, 
                        System.Windows.Forms.MessageBoxIcon.Information);
                // Nothing is chosen here, yet the result is true, marking the dialog as shown
                // successfully.
                return true;
            }
            else if (message.Contains(ConfigParamEditorTexts.PARAMETERS_NOT_FOUND_IN_CONFIGURATION_MESSAGE))
            {
                // if parameters not found, it is not a real error
                System.Windows.Forms.MessageBox.Show(message,
                    caption,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);
                // Uses the caller's caption, which defaults to an empty string when none is
                // passed.
                return true;
            }
            else if (message.Contains(ConfigParamEditorTexts.LOAD_DEFAULT_VALUES_MESSAGE))
            {
                // Only a Yes answer returns true; No leaves the values unchanged for the caller to
                // act on.
                return System.Windows.Forms.MessageBox.Show(ConfigParamEditorTexts.LOAD_DEFAULT_VALUES_MESSAGE,
                    ConfigParamEditorTexts.LOAD_DEFAULT_VALUES_CAPTION,
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes;
            }
            else if (message.Contains(ConfigParamEditorTexts.OPEN_MISSING_CONFIG_FILE_MESSAGE))
            {
                // Shows the constant rather than the message, so any appended detail is dropped.
                System.Windows.Forms.MessageBox.Show(ConfigParamEditorTexts.OPEN_MISSING_CONFIG_FILE_MESSAGE,
                       ConfigParamEditorTexts.OPEN_FILE_CAPTION,
                       System.Windows.Forms.MessageBoxButtons.OK,
                       System.Windows.Forms.MessageBoxIcon.Stop);
                // Returns false like the other Stop-icon error branches.
                return false;
            }
            else if (message.Contains(ConfigParamEditorTexts.AUTO_PID_CALCULATION_MESSAGE))
            {
                // OK/Cancel here, unlike the Yes/No default-values prompt; only OK gives true.
                return System.Windows.Forms.MessageBox.Show(ConfigParamEditorTexts.AUTO_PID_CALCULATION_MESSAGE, ConfigParamEditorTexts.AUTO_PID_CALCULATION_CAPTION,
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK;
            }
            // Text matching no branch shows no dialog and returns false, the same result as a
            // declined confirmation.
            return false;
        }
    }
}
