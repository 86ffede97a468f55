/*
 * Maps a message string to a Windows Forms message box and turns the user's answer into a bool.
 * The single static method tests the message against known phrases in a fixed order with Contains,
 * so the first phrase found decides the text, caption, buttons and icon, and later phrases are
 * never checked. Error boxes return false, information boxes return true, and confirmation boxes
 * return true only for Yes or OK. A message with no known phrase shows nothing and returns false,
 * the same result as an error or a refusal.
 */
using System;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet1.ExtensionSet1Help
{
    class ConfigParamMessages
    {
        /// <summary>
        /// message must not be null, since Contains is called on it straight away. caption is only
        /// read by the branch for parameters not found in configuration; every other branch uses
        /// its own fixed caption.
        /// </summary>
        public static bool ShowMessage(string message, string caption = "")

        {
            //Loading of Configuration Parameters failed, incompatible or corrupt data.
            if (message.Contains("Loading of Configuration Parameters failed, incompatible or corrupt data."))
            {
                // Shows the fixed text rather than message, so anything the caller put around the
                // phrase is dropped; returns false as a failure.
                System.Windows.Forms.MessageBox.Show("Loading of Configuration Parameters failed, incompatible or corrupt data.", "Open configuration parameters file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            //Loading of file aborted.
            if (message.Contains("Loading of file aborted."))
            {
                // Here and in the next two error branches the whole message is shown, so detail
                // after the phrase reaches the user; "Loading of file aborted. Disk removed." is
                // shown in full and false is returned.
                System.Windows.Forms.MessageBox.Show(message, "Open configuration parameters file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            //Updating the parameter configuration on the device may result in unexpected behaviour.
            if (message.Contains("Updating the parameter configuration on the device may result in unexpected behaviour."))
            {
                System.Windows.Forms.MessageBox.Show(message, "Open configuration parameters file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            //Loading of parameters failed.

            if (message.Contains("Loading of parameters failed."))
            {
                System.Windows.Forms.MessageBox.Show(message, "Open configuration parameters file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // ################################################################################

            //Do you want to load the file?
            if (message.Contains("Do you want to load the file?"))
            {
                // Yes/No confirmation showing the caller's full message; only Yes returns true.
                var confirmResult = System.Windows.Forms.MessageBox.Show(message, "Open configuration parameters file", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (confirmResult == DialogResult.Yes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // ################################################################################

            if (message.Contains("                       ######   WARNING   ###### \n\nThis procedure will reset the device to factory default values.\n\nPlease remember to backup current configuration before you continue."))
            {
                // The condition needs the banner with its exact leading spaces and line breaks, so
                // callers must pass this text unchanged; with OK/Cancel buttons, OK rather than
                // Yes is the answer that returns true.
                var confirmResult = System.Windows.Forms.MessageBox.Show("                       ######   WARNING   ###### \n\nThis procedure will reset the device to factory default values.\n\nPlease remember to backup current configuration before you continue.", "Reset device configuration", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                if (confirmResult == DialogResult.OK)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }


            // ################################################################################

            if (message.Contains("       ######   FACTORY DEFAULTS RESET   ###### \n\nAre you sure you want to reset device data to factory defaults?"))
            {
                var confirmResult = System.Windows.Forms.MessageBox.Show("       ######   FACTORY DEFAULTS RESET   ###### \n\nAre you sure you want to reset device data to factory defaults?", "Reset device configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (confirmResult == DialogResult.Yes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // ################################################################################
            //The configuration parameters were successfully written to the device.
            //
            //You have to power-cycle the device for activating any changes.
            if (message.Contains("The configuration parameters were successfully written to the device. \n\nYou have to power-cycle the device for activating any changes."))
            {
                // Information box for a successful write that returns true; it only matches when
                // message contains the text exactly, including the space before the line breaks.
                System.Windows.Forms.MessageBox.Show("The configuration parameters were successfully written to the device. \n\nYou have to power-cycle the device for activating any changes.", "Set configuration parameters on device", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            // ################################################################################
            //The following parameters were not found in configuration:
            //
            //Message
            if (message.Contains("The following parameters were not found in configuration: \n\n"))
            {
                // The phrase is only a prefix: the parameter names after it are shown because
                // message itself is displayed, with the caller's caption, which is empty unless
                // given.
                System.Windows.Forms.MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }

            // ################################################################################
            if (message.Contains("Reset all parameters to their original default values?"))
            {
                // Confirmation for loading defaults with fixed text and caption; Yes returns true,
                // No returns false.
                var confirmResult = System.Windows.Forms.MessageBox.Show("Reset all parameters to their original default values?", "Load default values", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (confirmResult == DialogResult.Yes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }


            //Loading of configuration failed, missing or corrupt config data.
            if (message.Contains("Loading of configuration failed, missing or corrupt config data."))
            {
                System.Windows.Forms.MessageBox.Show("Loading of configuration failed, missing or corrupt config data.", "Open configuration parameters file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // No phrase matched: no box is shown, and the caller gets the same false as for a
            // declined confirmation.
            return false;
        }

    }
}
