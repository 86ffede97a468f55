/*
 * Backs up and restores device configurations from a form with a backup tab and a restore tab. For
 * a backup, the selected devices go through CreateBackup, which builds the backup object and its
 * folder, and then through TakeBackup, which reads each device and saves the file. For a restore,
 * a backup picked in SelectBackupForm is kept in m_SelectedBackup and RestoreBackup sends it to
 * the one selected device. The static job methods return an empty string on success and an error
 * message otherwise, and the click handlers show that result in a message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.DeviceBackup
{
    /// <summary>
    /// The backup tool: takes a backup of the selected devices (one device gives a single-device
    /// backup, several give a multi-device backup) into the default backup folder, and restores a
    /// backup to a device of the same type.
    /// </summary>
    public partial class DeviceBackupUI : ExtensionForm
    {
        /// <summary>
        /// Set only by btn_Browse_Click and null until a backup is chosen; while it is null,
        /// deviceSelection_SelectedDevicesChanged keeps btn_Restore disabled.
        /// </summary>
        private Backup m_SelectedBackup;

        /// <param name="restore">True to open the tool on the restore page</param>
        public DeviceBackupUI(bool restore)
        {
            InitializeComponent();

            // Backup takes any number of devices, but restore takes exactly one, which
            // btn_Restore_Click relies on when it calls Single().
            this.deviceSelection_Backup.MultiSelection = true;
            this.deviceSelection_Restore.MultiSelection = false;

            if (restore)
            {
                this.tabControl.SelectedTab = this.tabPage_Restore;
            }
        }

        #region Backup and restore jobs

        /// <summary>
        /// Builds the backup of the devices, in its own folder under the backup folder: a
        /// DeviceBackup for one device, a MultiDeviceBackup for several. An empty name is replaced
        /// by the generated one.
        /// </summary>
        internal static Backup CreateBackup(IList<Device> devices, string folder, string name, string description)
        {
            // One timestamp is read once and used for the folder name, the file name and
            // backup.Timestamp, so all three agree.
            DateTime now = DateTime.Now;
            Backup backup;
            string fileName;

            // Any count other than one, zero included, takes the multi-device branch; the form
            // only gets here with at least one device, because btn_Backup is enabled only then.
            if (devices.Count == 1)
            {
                DeviceBackup deviceBackup = new DeviceBackup(devices[0]);
                deviceBackup.GenerateName();
                // A single-device backup is named after the device's generated name plus the time,
                // e.g. "<name>_<yyyyMMdd-HHmmss>".
                fileName = deviceBackup.Name + "_" + now.ToString("yyyyMMdd-HHmmss");
                backup = deviceBackup;
            }
            else
            {
                MultiDeviceBackup multiBackup = new MultiDeviceBackup(devices.Select(dev => new DeviceBackup(dev)).ToList());
                multiBackup.GenerateBackupNames();
                // A multi-device backup uses the device type in the file name instead of a device
                // name.
                fileName = multiBackup.DeviceType + "_" + now.ToString("yyyyMMdd-HHmmss");
                backup = multiBackup;
            }

            string backupFolder = Path.Combine(folder, fileName);
            // Each backup gets its own subfolder, which holds the file "<fileName>.bck";
            // CreateDirectory also creates missing parent folders.
            Directory.CreateDirectory(backupFolder);

            backup.Path = Path.Combine(backupFolder, fileName + ".bck");
            backup.Timestamp = now.ToString();

            // A typed name always wins; with an empty name a single-device backup keeps the name
            // GenerateName gave it, and a multi-device backup takes the file name.
            if (!string.IsNullOrEmpty(name))
            {
                backup.Name = name;
            }
            else if (backup.Type == enumBackupType.Multi)
            {
                backup.Name = fileName;
            }
            backup.Description = description;

            return backup;
        }

        /// <summary>
        /// Reads the configuration of every device of the backup and saves the backup. A device that
        /// cannot be read is marked Failed; a single-device backup is then not saved. Returns an
        /// empty string on success, otherwise the error message.
        /// </summary>
        internal static async Task<string> TakeBackup(Backup backup)
        {
            // For a single-device backup the list holds the backup itself, so the loop below sets
            // backup.Result directly, which the check after the loop reads.
            List<DeviceBackup> deviceBackups = backup.Type == enumBackupType.Multi
                ? (backup as MultiDeviceBackup).Backups.ToList()
                : new List<DeviceBackup> { backup as DeviceBackup };
            string message = string.Empty;

            foreach (DeviceBackup deviceBackup in deviceBackups)
            {
                string response = await deviceBackup.TakeDeviceBackup();
                // The device call signals success with an empty response; any text is an error.
                deviceBackup.Result = string.IsNullOrEmpty(response) ? enumBackupResult.Success : enumBackupResult.Failed;

                if (!string.IsNullOrEmpty(response))
                {
                    // Each failure adds one line, e.g. "<type> [ID=3]: <response>", so several
                    // failures all reach the message box.
                    message += string.Format("{0} [ID={1}]: {2}\n", deviceBackup.DeviceType, deviceBackup.Id, response);
                }
            }

            if (backup.Type == enumBackupType.Multi)
            {
                // The multi-device backup as a whole is marked Expand whatever the per-device
                // results are.
                backup.Result = enumBackupResult.Expand;

                // The backup is saved if at least one device succeeded; the message still lists
                // the failed devices, so a partly failed backup is written to disk and also
                // reported as an error.
                if (deviceBackups.All(bck => bck.Result == enumBackupResult.Failed))
                {
                    return message;
                }
            }
            else if (backup.Result == enumBackupResult.Failed)
            {
                return message;
            }

            // A failed save is appended to any device errors rather than replacing them.
            if (!backup.Save())
            {
                message += "Error while saving backup to disk.";
            }

            return message;
        }

        /// <summary>
        /// Restores the backup of one device to the device. A multi-device backup gives the backup
        /// of the device with the same ID. A backup of another device type is refused. Returns an
        /// empty string on success, otherwise the error message.
        /// </summary>
        internal static async Task<string> RestoreBackup(Backup backup, Device device)
        {
            if (backup.Type == enumBackupType.Multi)
            {
                // IDs are compared as strings, so the device ID goes through ToString before the
                // match.
                backup = (backup as MultiDeviceBackup).Backups.FirstOrDefault(bck => bck.Id == device.ID.ToString());

                if (backup == null)
                {
                    return string.Format("The backup holds no device with ID {0}.", device.ID);
                }
            }

            // This check runs on the per-device backup, after a multi-device backup has been
            // narrowed to one device.
            if (!backup.IsCompatibleWith(device))
            {
                return string.Format("The backup of {0} [ID={1}] cannot be restored to {2}: the device type does not match.",
                    backup.DeviceType, backup.Id, device.NameString);
            }

            DeviceBackup fullBackup;

            // The restore uses the backup loaded again from its local file, not the object that
            // was passed in.
            if (!BackupUtil.TryLoadFullBackup(backup, out fullBackup))
            {
                return "The selected backup cannot be restored:\n\nMissing or corrupted local file.";
            }

            return await fullBackup.RestoreDeviceBackup(device);
        }

        #endregion

        #region User interface

        private void DeviceBackupUI_Load(object sender, EventArgs e)
        {
            // The folder box only shows the saved setting; btn_Backup_Click reads the setting
            // itself.
            this.tB_Folder.Text = Settings.Default.DefaultBackupFolder;
            this.LoadDevices();
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each tab switch reloads both device lists from DeviceManager, so devices added
            // meanwhile appear.
            this.LoadDevices();
        }

        private void LoadDevices()
        {
            Dictionary<enumDeviceType, List<Device>> devices = DeviceManager.Instance.SortByType(DeviceManager.Instance.Devices);
            this.deviceSelection_Backup.AddDevices(devices);
            this.deviceSelection_Restore.AddDevices(devices);
        }

        private void deviceSelection_SelectedDevicesChanged(object sender, EventArgs e)
        {
            // Backup needs at least one device; restore needs a chosen backup and exactly one
            // device.
            this.btn_Backup.Enabled = this.deviceSelection_Backup.SelectedDevices.Any();
            this.btn_Restore.Enabled = m_SelectedBackup != null && this.deviceSelection_Restore.SelectedDevices.Count() == 1;
        }

        private void btn_Folder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = Settings.Default.DefaultBackupFolder;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Saving the setting keeps the chosen folder for later sessions and for
                    // btn_Backup_Click.
                    Settings.Default.DefaultBackupFolder = dlg.SelectedPath;
                    Settings.Default.Save();
                    this.tB_Folder.Text = dlg.SelectedPath;
                }
            }
        }

        private async void btn_Backup_Click(object sender, EventArgs e)
        {
            // The folder is checked before anything is created, because CreateBackup would
            // otherwise create its subfolder under a folder that does not exist.
            if (!Directory.Exists(Settings.Default.DefaultBackupFolder))
            {
                MessageBox.Show("Choose an existing backup folder first.", "Backup", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            Cursor = Cursors.WaitCursor;
            Backup backup = CreateBackup(this.deviceSelection_Backup.SelectedDevices.ToList(), Settings.Default.DefaultBackupFolder,
                this.tB_BackupName.Text, this.tB_Description.Text);
            string message = await TakeBackup(backup);
            Cursor = Cursors.Default;

            // An empty message means every device was read and the file was saved.
            if (string.IsNullOrEmpty(message))
            {
                MessageBox.Show("The backup file has been correctly saved to disk.\n\n" + backup.Path, "Backup",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(message, "Backup", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btn_Browse_Click(object sender, EventArgs e)
        {
            using (SelectBackupForm dlg = new SelectBackupForm())
            {
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // This is reached only when the dialog returned OK.
                Backup backup = dlg.SelectedBackup;

                m_SelectedBackup = backup;
                this.tB_BackupFile.Text = backup.Path;
                this.lbl_BackupInfo.Text = string.Format("{0} - {1}\n{2}", backup.Name, backup.Timestamp, backup.Description);
                // The handler is called directly so that btn_Restore is re-evaluated now that a
                // backup is set.
                this.deviceSelection_SelectedDevicesChanged(this, EventArgs.Empty);
            }
        }

        private async void btn_Restore_Click(object sender, EventArgs e)
        {
            // Single() cannot fail here, because btn_Restore is enabled only when exactly one
            // device is selected.
            Device device = this.deviceSelection_Restore.SelectedDevices.Single();

            Cursor = Cursors.WaitCursor;
            string message = await RestoreBackup(m_SelectedBackup, device);
            Cursor = Cursors.Default;

            if (string.IsNullOrEmpty(message))
            {
                // The text tells the user that the restored settings take effect only after a
                // power cycle.
                MessageBox.Show("Device configuration has been correctly restored.\n\n" +
                    "You have to power-cycle the device for activating any changes.", "Restore Backup",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(message, "Restore Backup", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region ExtensionForm Interface

        protected override string HelpKeyword
        {
            get { return "Device Backup"; }
        }

        protected override string HelpNamespace
        {
            get { return "Help\\Toolbox.chm"; }
        }

        /// <summary>
        /// The help provider is set to show help for this form.
        /// </summary>
        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.SetShowHelp(this, true);
        }

        public override InternalExtensionState CaptureInternalState()
        {
            // The tool has no state of its own to capture, so the shared empty state is returned.
            return EmptyExtensionState.Instance;
        }

        public override string InternalStateType()
        {
            // The type name given here matches the empty state returned by CaptureInternalState.
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        #endregion
    }
}
