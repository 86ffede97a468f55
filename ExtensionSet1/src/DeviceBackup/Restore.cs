/*
 * Shows one device and a backup for it, and writes that backup back to the device when it is
 * online. The constructors store the device and an optional backup. On load, the form subscribes
 * to the device manager's online-state event, loads the full backup, then runs the state handler
 * once to set the buttons. The Select button can replace the backup, and the Restore button awaits
 * the restore and reports its result. Dispose removes the event subscription.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Dorrevia.Toolbox;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ExtensionSet500;
using WeifenLuo.WinFormsUI.Docking;

namespace Dorrevia.Toolbox.ExtensionSet1.DeviceBackup
{
    public class Restore : Form
    {
        private Device m_Device = null;
        private DeviceBackup m_Backup = null;

        public Restore()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SetDeviceImage dereferences the device at once, so this constructor needs a non-null
        /// device.
        /// </summary>
        public Restore(Device device) : this()
        {
            m_Device = device;
            SetDeviceImage();
        }

        /// <summary>
        /// Chaining to this(device) sets the device image before the backup is stored; the backup
        /// is only expanded into a full one later, in Restore_Load.
        /// </summary>
        public Restore(Device device, DeviceBackup backup) : this(device)
        {
            m_Backup = backup;
        }

        /********** user defined interface **********/

        private void btn_BackupViewer_Click(object sender, EventArgs e)
        {
            var parameterViewer = new ParameterViewer(m_Backup);
            parameterViewer.Show();
        }

        private void btn_DeviceViewer_Click(object sender, EventArgs e)
        {
            var parameterViewer = new ParameterViewer(m_Device);
            parameterViewer.Show();
        }

        private void Restore_Load(object sender, EventArgs e)
        {
            DeviceManager.Instance.DeviceOnlineStateChanged += Device_OnlineStateChanged;
            // LoadFullBackup returns false for a null backup or an unreadable file; clearing
            // m_Backup then keeps the Restore and backup viewer buttons disabled.
            if (!LoadFullBackup(m_Backup))
            {
                m_Backup = null;
            }
            // No event arrives until the state changes, so the handler is called directly once to
            // set the initial button state.
            Device_OnlineStateChanged(this, new DeviceManager.DeviceEventArgs(m_Device));
        }

        /// <summary>
        /// A device backup in state New is already complete in memory and is returned without
        /// reading a file; any other backup is re-read from its Path, and for a multi-device file
        /// the entry with the same Id is taken.
        /// </summary>
        private bool TryLoadFullBackup(Backup backup, out DeviceBackup fullDeviceBackup)
        {
            // An out parameter must be set on every path, so a false return hands back this empty
            // DeviceBackup.
            fullDeviceBackup = new DeviceBackup();
            if (backup.Type == enumBackupType.Device &&
                (backup as DeviceBackup).State == enumBackupState.New)
            {
                fullDeviceBackup = backup as DeviceBackup;
                return true;
            }

            if (!Backup.ReadFromFile(backup.Path, out Backup loadedBackup, false))
            {
                return false;
            }

            // Extract device backup matching 'backup' from retrieved backup
            if (loadedBackup.Type == enumBackupType.Multi)
            {
                fullDeviceBackup = (loadedBackup as MultiDeviceBackup).Backups
                    .Where(bck => bck.Id == backup.Id)
                    .First();
                return true;
            }

            fullDeviceBackup = loadedBackup as DeviceBackup;
            return true;
        }

        private bool LoadFullBackup(Backup backup)
        {
            if (backup == null)
            {
                return false;
            }

            // On success m_Backup is replaced and the controls refresh; on failure m_Backup is
            // left unchanged and the error box is shown.
            if (TryLoadFullBackup(backup, out DeviceBackup fullDeviceBackup))
            {
                m_Backup = fullDeviceBackup;
                UpdateUIControls();
                return true;
            }

            MessageBox.Show(String.Format(
                "The selected backup cannot be restored:\n\n" +
                "Missing or corrupted local file."),
                "Restore Backup",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        private void btn_Select_Click(object sender, EventArgs e)
        {
            // The using block disposes the selection dialog after it closes, whatever the result.
            using (var selectBackupForm = new SelectBackupForm(m_Device))
            {
                if (selectBackupForm.ShowDialog() == DialogResult.OK)
                {
                    Cursor = Cursors.WaitCursor;
                    // The as cast yields null for a selection that is not a DeviceBackup;
                    // LoadFullBackup then returns false without any message.
                    LoadFullBackup(selectBackupForm.SelectedBackup as DeviceBackup);
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// A backup file outside the default folder is shown by its path; otherwise the name is
        /// built from the device type, Id and timestamp, e.g. type ACM and Id 7 give "ACM [ID=7] -
        /// " followed by the timestamp text.
        /// </summary>
        private string SetBackupFilename()
        {
            // Standalone single backup

            if (Path.GetDirectoryName(m_Backup.Path) != Settings.Default.DefaultBackupFolder)
            {
                return m_Backup.Path;
            }

            // Multi backup, single backup does not contain filename

            return m_Backup.DeviceType + " " +
                "[ID=" + m_Backup.Id + "]" +
                " - " + m_Backup.Timestamp;
        }

        private void UpdateUIControls()
        {
            // Update only if the backup has been correctly loaded

            if (m_Backup != null)
            {
                tB_BackupName.Text = m_Backup.Name;
                tB_Description.Text = m_Backup.Description;
                tB_FileName.Text = SetBackupFilename();
                // Moving the caret to the end keeps the tail of a long path visible in the box.
                tB_FileName.SelectionStart = tB_FileName.Text.Length;
            }

            bool online =
                (DeviceManager.Instance.DeviceOnlineState(m_Device) == OnlineState.online);
            // Restoring needs both an online device and a loaded backup, while viewing the backup
            // needs only the backup.
            btn_Restore.Enabled = online && (m_Backup != null);
            btn_BackupViewer.Enabled = (m_Backup != null);
        }

        private async void btn_Restore_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // An empty string means success; any other returned text is shown as the error.
            string error = await m_Backup.RestoreDeviceBackup(m_Device);
            if (error != string.Empty)
            {
                MessageBox.Show(error, "Restore Backup",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show(
                    "Device configuration has been correctly restored." + "\n\n" +
                    "You have to power-cycle the device for activating any changes.",
                    "Restore Backup",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            Cursor = Cursors.Default;
        }

        private void Device_OnlineStateChanged(object sender, DeviceManager.DeviceEventArgs e)
        {
            // The state is read before the thread check, and the re-posted call reads it again on
            // the UI thread.
            bool online =
                (DeviceManager.Instance.DeviceOnlineState(m_Device) == OnlineState.online);

            if (this.InvokeRequired)
            {
                // The event can be raised off the UI thread, so the handler re-posts itself to the
                // form's thread before touching controls.
                this.BeginInvoke(new MethodInvoker(() => Device_OnlineStateChanged(sender, e)));
                return;
            }

            btn_Restore.Enabled = online && (m_Backup != null);

            btn_DeviceViewer.Enabled = online;
        }

        private void SetDeviceImage()
        {
            // The key must match a name set in imageList_Devices, such as "ACM.png".
            string imageName = m_Device.DeviceType.ToString().ToUpper();
            if (m_Device.DeviceType == enumDeviceType.FSM)
            {
                string deviceType = Util.GetDeviceType(m_Device);
                if (deviceType == "ISD")
                {
                    // Only the low four bits of ApplicationTypeCode count: 0x25 gives 5, so the
                    // key becomes "ISD34.png", and values 0 to 2 give "ISD12.png".
                    int appLayer = m_Device.FirmwareVersion.ApplicationTypeCode & 0x0F;
                    if (appLayer < 3)
                    {
                        deviceType += "12";
                    }
                    else
                    {
                        deviceType += "34";
                    }
                }
                imageName = deviceType;
            }
            imageName += ".png";
            btn_DeviceViewer.Image = imageList_Devices.Images[imageName];
        }

        private IContainer components = null;
        private Button btn_Restore;
        private Button btn_Select;
        private TextBox tB_FileName;
        private Label label7;
        private Label label13;
        private Label label18;
        private ToolTip toolTip1;
        private Panel panel1;
        private Button btn_DeviceViewer;
        private Label label6;
        private Button btn_BackupViewer;
        private PictureBox pictureBox5;
        private TextBox tB_BackupName;
        private TextBox tB_Description;
        private ImageList imageList_Devices;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The manager is a shared instance, so without this removal it would keep calling
                // the handler on a disposed form.
                DeviceManager.Instance.DeviceOnlineStateChanged -= Device_OnlineStateChanged;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout of the form's controls; btn_Restore and btn_BackupViewer start disabled until
        /// UpdateUIControls or the online handler enables them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Restore));
            this.btn_Restore = new Button();
            this.btn_Select = new Button();
            this.tB_FileName = new TextBox();
            this.label7 = new Label();
            this.label13 = new Label();
            this.label18 = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.panel1 = new Panel();
            this.pictureBox5 = new PictureBox();
            this.btn_BackupViewer = new Button();
            this.btn_DeviceViewer = new Button();
            this.label6 = new Label();
            this.tB_BackupName = new TextBox();
            this.tB_Description = new TextBox();
            this.imageList_Devices = new ImageList(this.components);
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox5)).BeginInit();
            this.SuspendLayout();
            //
            // btn_Restore
            //
            this.btn_Restore.Enabled = false;
            this.btn_Restore.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btn_Restore.Location = new Point(576, 434);
            this.btn_Restore.Name = "btn_Restore";
            this.btn_Restore.Size = new Size(94, 28);
            this.btn_Restore.TabIndex = 4;
            this.btn_Restore.Text = "Restore";
            this.btn_Restore.UseVisualStyleBackColor = true;
            this.btn_Restore.Click += new EventHandler(this.btn_Restore_Click);
            //
            // btn_Select
            //
            this.btn_Select.Font = new Font("Microsoft Sans Serif", 9.75F);
            this.btn_Select.Location = new Point(597, 24);
            this.btn_Select.Name = "btn_Select";
            this.btn_Select.Size = new Size(73, 22);
            this.btn_Select.TabIndex = 1;
            this.btn_Select.Text = "Select";
            this.btn_Select.UseVisualStyleBackColor = true;
            this.btn_Select.Click += new EventHandler(this.btn_Select_Click);
            //
            // tB_FileName
            //
            this.tB_FileName.Location = new Point(94, 25);
            this.tB_FileName.Name = "tB_FileName";
            this.tB_FileName.ReadOnly = true;
            this.tB_FileName.Size = new Size(497, 20);
            this.tB_FileName.TabIndex = 36;
            this.tB_FileName.TabStop = false;
            //
            // label7
            //
            this.label7.AutoSize = true;
            this.label7.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new Point(297, 72);
            this.label7.Name = "label7";
            this.label7.Size = new Size(79, 16);
            this.label7.TabIndex = 33;
            this.label7.Text = "Description:";
            //
            // label13
            //
            this.label13.AutoSize = true;
            this.label13.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new Point(31, 27);
            this.label13.Name = "label13";
            this.label13.Size = new Size(57, 16);
            this.label13.TabIndex = 32;
            this.label13.Text = "Backup:";
            //
            // label18
            //
            this.label18.AutoSize = true;
            this.label18.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label18.Location = new Point(31, 72);
            this.label18.Name = "label18";
            this.label18.Size = new Size(48, 16);
            this.label18.TabIndex = 31;
            this.label18.Text = "Name:";
            //
            // panel1
            //
            this.panel1.BackColor = SystemColors.ControlLightLight;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.pictureBox5);
            this.panel1.Controls.Add(this.btn_BackupViewer);
            this.panel1.Controls.Add(this.btn_DeviceViewer);
            this.panel1.Location = new Point(30, 121);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(640, 278);
            this.panel1.TabIndex = 0;
            //
            // pictureBox5
            //
            this.pictureBox5.Image = ((Image)(resources.GetObject("pictureBox5.Image")));
            this.pictureBox5.Location = new Point(269, 115);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new Size(59, 46);
            this.pictureBox5.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox5.TabIndex = 95;
            this.pictureBox5.TabStop = false;
            //
            // btn_BackupViewer
            //
            this.btn_BackupViewer.AutoSize = true;
            this.btn_BackupViewer.Cursor = Cursors.Hand;
            this.btn_BackupViewer.Enabled = false;
            this.btn_BackupViewer.FlatAppearance.BorderSize = 0;
            this.btn_BackupViewer.FlatStyle = FlatStyle.Popup;
            this.btn_BackupViewer.Image = ((Image)(resources.GetObject("btn_BackupViewer.Image")));
            this.btn_BackupViewer.Location = new Point(70, 69);
            this.btn_BackupViewer.Name = "btn_BackupViewer";
            this.btn_BackupViewer.Size = new Size(145, 138);
            this.btn_BackupViewer.TabIndex = 2;
            this.btn_BackupViewer.UseVisualStyleBackColor = true;
            this.btn_BackupViewer.Click += new EventHandler(this.btn_BackupViewer_Click);
            //
            // btn_DeviceViewer
            //
            this.btn_DeviceViewer.AutoSize = true;
            this.btn_DeviceViewer.Cursor = Cursors.Hand;
            this.btn_DeviceViewer.FlatStyle = FlatStyle.Popup;
            this.btn_DeviceViewer.ImageList = this.imageList_Devices;
            this.btn_DeviceViewer.Location = new Point(382, 70);
            this.btn_DeviceViewer.Name = "btn_DeviceViewer";
            this.btn_DeviceViewer.Size = new Size(186, 136);
            this.btn_DeviceViewer.TabIndex = 3;
            this.btn_DeviceViewer.UseVisualStyleBackColor = true;
            this.btn_DeviceViewer.Click += new EventHandler(this.btn_DeviceViewer_Click);
            //
            // label6
            //
            this.label6.BorderStyle = BorderStyle.Fixed3D;
            this.label6.Location = new Point(30, 420);
            this.label6.Name = "label6";
            this.label6.Size = new Size(640, 2);
            this.label6.TabIndex = 40;
            //
            // tB_BackupName
            //
            this.tB_BackupName.Location = new Point(85, 70);
            this.tB_BackupName.Name = "tB_BackupName";
            this.tB_BackupName.ReadOnly = true;
            this.tB_BackupName.Size = new Size(188, 20);
            this.tB_BackupName.TabIndex = 41;
            this.tB_BackupName.TabStop = false;
            //
            // tB_Description
            //
            this.tB_Description.Location = new Point(382, 70);
            this.tB_Description.Name = "tB_Description";
            this.tB_Description.ReadOnly = true;
            this.tB_Description.Size = new Size(288, 20);
            this.tB_Description.TabIndex = 42;
            this.tB_Description.TabStop = false;
            //
            // imageList_Devices
            //
            this.imageList_Devices.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList_Devices.ImageStream")));
            this.imageList_Devices.TransparentColor = Color.Transparent;
            this.imageList_Devices.Images.SetKeyName(0, "ACM.png");
            this.imageList_Devices.Images.SetKeyName(1, "DAM.png");
            this.imageList_Devices.Images.SetKeyName(2, "DSD.png");
            this.imageList_Devices.Images.SetKeyName(3, "IGD.png");
            this.imageList_Devices.Images.SetKeyName(4, "ISD12.png");
            this.imageList_Devices.Images.SetKeyName(5, "ISD34.png");
            this.imageList_Devices.Images.SetKeyName(6, "PSM.png");
            this.imageList_Devices.Images.SetKeyName(7, "SDM.png");
            //
            // Restore
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(700, 486);
            this.Controls.Add(this.tB_Description);
            this.Controls.Add(this.tB_BackupName);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.btn_Select);
            this.Controls.Add(this.tB_FileName);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.btn_Restore);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "Restore";
            this.Text = "Home";
            this.Load += new EventHandler(this.Restore_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)(this.pictureBox5)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
