/*
 * Lets the user back up the configuration of one device from a borderless form. The device
 * constructor chooses the device picture. Load subscribes to the device manager's online-state
 * event, and the Backup and viewer buttons are enabled only while the device is online. Dispose
 * removes that subscription. A Backup click builds a DeviceBackup, awaits the read from the
 * device, then saves the file and reports the outcome in a message box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Dorrevia.Toolbox;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Common;
using Dorrevia.Toolbox.DeviceBackup;

namespace Dorrevia.Toolbox.ExtensionSet1.DeviceBackup
{
    using DeviceBackup = Dorrevia.Toolbox.DeviceBackup.DeviceBackup;

    /// <summary>
    /// Reads the configuration of an online device and saves it, with a name and description, to a
    /// file under the default backup folder.
    /// </summary>
    public class BackupUI : Form
    {
        /// <summary>
        /// Only the device constructor sets this; the parameterless constructor leaves it null, and
        /// every handler below reads it.
        /// </summary>
        private Device m_Device = null;

        public BackupUI()
        {
            InitializeComponent();
        }

        public BackupUI(Device device) : this()
        {
            m_Device = device;
            // Runs after InitializeComponent, through this(), because it needs btn_DeviceViewer
            // and imageList_Devices to exist.
            SetDeviceImage();
        }

        /********** user defined interface **********/

        private void SetDeviceImage()
        {
            // Same mapping as Restore.SetDeviceImage; keep the two in step with the image list
            // keys.
            string imageName = m_Device.DeviceType.ToString().ToUpper();
            if (m_Device.DeviceType == enumDeviceType.Drive)
            {
                string deviceType = Util.GetDeviceType(m_Device);
                if (deviceType == "ISD")
                {
                    // The low nibble of the application type code picks the ISD image: 0x0321 &
                    // 0x0F is 1, giving "ISD12", while 0x0324 gives 4, so "ISD34".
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
            // Looks the image up by the key names set in InitializeComponent; a name that is not
            // among them leaves the button without an image.
            btn_DeviceViewer.Image = imageList_Devices.Images[imageName];
        }

        private void toolTip1_Popup(object sender, PopupEventArgs e)
        {
        }

        /// <summary>
        /// SetPath creates the backup folder before the device is read, so the folder exists even
        /// when the read fails. The file is written only when TakeDeviceBackup returns an empty
        /// string.
        /// </summary>
        private async void btn_Backup_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            // ResumeLayout comes after the try/catch, so layout resumes even when the backup
            // throws.
            SuspendLayout();
            DeviceBackup deviceBackup = null;
            string result;
            try
            {
                deviceBackup = new DeviceBackup(m_Device)
                {
                    Name = tB_BackupName.Text,
                    Description = tB_Description.Text,
                    Path = SetPath(),
                    Timestamp = DateTime.Now.ToString(),
                };

                // The await resumes on the UI thread, so the control and message box calls that
                // follow run there.
                result = await deviceBackup.TakeDeviceBackup();
            }
            catch (Exception ex)
            {
                // A folder that cannot be created or a failed read is reported as a failed backup.
                result = ex.Message;
            }
            ResumeLayout();

            Cursor = Cursors.Default;

            // An empty string is the only success value; any other text, including a caught
            // exception message, goes to the error branch.
            if (result == string.Empty)
            {
                // deviceBackup is not null here, because result can only be empty after the
                // construction and the read both succeeded.
                if (deviceBackup.Save())
                {
                    MessageBox.Show("The backup file has been correctly saved to disk.", "Save",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Error while saving backup to disk", "Save",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                // Only the device name is shown; the text held in result is not included.
                MessageBox.Show(String.Format(
                    "Unable to backup device {0} due to outdated, missing or corrupt data.",
                    m_Device.NameString), "Save",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds
        /// &lt;DefaultBackupFolder&gt;\&lt;Type&gt;&lt;ID&gt;-&lt;timestamp&gt;\&lt;Type&gt;_&lt;ID&gt;.bck.
        /// For example, type SDM with ID 5 gives folder "SDM5-" plus 14 digits, containing
        /// "SDM_5.bck". "hh" is the 12-hour hour field, with no AM/PM marker.
        /// </summary>
        private string SetPath()
        {
            // Two backups of the same device get separate folders only when they start in
            // different seconds.
            string path = m_Device.DeviceType.ToString() + m_Device.ID.ToString()
                + "-" + DateTime.Now.ToString("yyyyMMddhhmmss");
            path = System.IO.Path.Combine(Settings.Default.DefaultBackupFolder, path);
            if (!System.IO.Directory.Exists(path))
            {
                // CreateDirectory also creates any missing parent folders, including the default
                // backup folder itself.
                System.IO.Directory.CreateDirectory(path);
            }
            string filename = m_Device.DeviceType.ToString() + "_" + m_Device.ID.ToString()
                + ".bck";
            path = System.IO.Path.Combine(path, filename);
            return path;
        }

        private void btn_DeviceViewer_Click(object sender, EventArgs e)
        {
            var parameterViewer = new ParameterViewer(m_Device);
            // Opened without a modal loop, so the viewer stays independent of this form.
            parameterViewer.Show();
        }

        private void BackupUI_Load(object sender, EventArgs e)
        {
            // The device manager is a shared instance, so this handler stays attached until
            // Dispose removes it.
            DeviceManager.Instance.DeviceOnlineStateChanged += Device_OnlineStateChanged;
            // Raised once so the buttons match the current state before any change event arrives.
            Device_OnlineStateChanged(this, new DeviceManager.DeviceEventArgs(m_Device));
        }

        private void Device_OnlineStateChanged(object sender, DeviceManager.DeviceEventArgs e)
        {
            bool online =
                (DeviceManager.Instance.DeviceOnlineState(m_Device) == OnlineState.online);

            // Marshals to the UI thread. The posted call reads the online state again there.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => Device_OnlineStateChanged(sender, e)));
                return;
            }

            // Both buttons need an online device, one to read the backup and the other to view
            // parameters.
            btn_Backup.Enabled = online;

            btn_DeviceViewer.Enabled = online;
        }

        private IContainer components = null;
        private Label label18;
        private Label label7;
        private TextBox tB_Description;
        private TextBox tB_BackupName;
        private Button btn_Backup;
        private SplitButton splitButton1;
        private ToolTip toolTip1;
        private Panel panel1;
        private Button btn_DeviceViewer;
        private PictureBox pictureBox5;
        private PictureBox pictureBox3;
        private Label label6;
        private ImageList imageList_Devices;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handler so the device manager does not go on calling into a
                // disposed form.
                DeviceManager.Instance.DeviceOnlineStateChanged -= Device_OnlineStateChanged;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BackupUI));
            this.label18 = new Label();
            this.label7 = new Label();
            this.tB_Description = new TextBox();
            this.tB_BackupName = new TextBox();
            this.btn_Backup = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.panel1 = new Panel();
            this.btn_DeviceViewer = new Button();
            this.pictureBox5 = new PictureBox();
            this.pictureBox3 = new PictureBox();
            this.splitButton1 = new SplitButton();
            this.label6 = new Label();
            this.imageList_Devices = new ImageList(this.components);
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox5)).BeginInit();
            ((ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            //
            // label18
            //
            this.label18.AutoSize = true;
            this.label18.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label18.Location = new Point(29, 383);
            this.label18.Name = "label18";
            this.label18.Size = new Size(48, 16);
            this.label18.TabIndex = 16;
            this.label18.Text = "Name:";
            //
            // label7
            //
            this.label7.AutoSize = true;
            this.label7.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new Point(299, 383);
            this.label7.Name = "label7";
            this.label7.Size = new Size(79, 16);
            this.label7.TabIndex = 24;
            this.label7.Text = "Description:";
            //
            // tB_Description
            //
            this.tB_Description.Location = new Point(384, 381);
            this.tB_Description.Name = "tB_Description";
            this.tB_Description.Size = new Size(288, 20);
            this.tB_Description.TabIndex = 4;
            //
            // tB_BackupName
            //
            this.tB_BackupName.Location = new Point(83, 381);
            this.tB_BackupName.Name = "tB_BackupName";
            this.tB_BackupName.Size = new Size(188, 20);
            this.tB_BackupName.TabIndex = 3;
            //
            // btn_Backup
            //
            this.btn_Backup.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btn_Backup.Location = new Point(578, 444);
            this.btn_Backup.Name = "btn_Backup";
            this.btn_Backup.Size = new Size(94, 28);
            this.btn_Backup.TabIndex = 29;
            this.btn_Backup.Text = "Backup";
            this.btn_Backup.UseVisualStyleBackColor = true;
            this.btn_Backup.Click += new EventHandler(this.btn_Backup_Click);
            //
            // toolTip1
            //
            this.toolTip1.Popup += new PopupEventHandler(this.toolTip1_Popup);
            //
            // panel1
            //
            this.panel1.BackColor = SystemColors.ControlLightLight;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.btn_DeviceViewer);
            this.panel1.Controls.Add(this.pictureBox5);
            this.panel1.Controls.Add(this.pictureBox3);
            this.panel1.Location = new Point(32, 23);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(640, 328);
            this.panel1.TabIndex = 33;
            //
            // btn_DeviceViewer
            //
            this.btn_DeviceViewer.AutoSize = true;
            this.btn_DeviceViewer.Cursor = Cursors.Hand;
            this.btn_DeviceViewer.ImageList = this.imageList_Devices;
            this.btn_DeviceViewer.Location = new Point(64, 95);
            this.btn_DeviceViewer.Name = "btn_DeviceViewer";
            this.btn_DeviceViewer.Size = new Size(180, 130);
            this.btn_DeviceViewer.TabIndex = 1;
            this.btn_DeviceViewer.UseVisualStyleBackColor = true;
            this.btn_DeviceViewer.Click += new EventHandler(this.btn_DeviceViewer_Click);
            //
            // pictureBox5
            //
            this.pictureBox5.Image = ((Image)(resources.GetObject("pictureBox5.Image")));
            this.pictureBox5.Location = new Point(311, 137);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new Size(59, 46);
            this.pictureBox5.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox5.TabIndex = 98;
            this.pictureBox5.TabStop = false;
            //
            // pictureBox3
            //
            this.pictureBox3.Image = ((Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new Point(439, 95);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new Size(137, 130);
            this.pictureBox3.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox3.TabIndex = 97;
            this.pictureBox3.TabStop = false;
            //
            // splitButton1
            //
            this.splitButton1.Location = new Point(0, 0);
            this.splitButton1.MenuItems = new string[10];
            this.splitButton1.Name = "splitButton1";
            this.splitButton1.Size = new Size(75, 23);
            this.splitButton1.TabIndex = 0;
            this.splitButton1.Text = "splitButton1";
            this.splitButton1.UseVisualStyleBackColor = true;
            //
            // label6
            //
            this.label6.BorderStyle = BorderStyle.Fixed3D;
            this.label6.Location = new Point(32, 429);
            this.label6.Name = "label6";
            this.label6.Size = new Size(640, 2);
            this.label6.TabIndex = 41;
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
            // BackupUI
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(700, 486);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btn_Backup);
            this.Controls.Add(this.tB_BackupName);
            this.Controls.Add(this.tB_Description);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label18);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "BackupUI";
            this.Text = "Home";
            this.Load += new EventHandler(this.BackupUI_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)(this.pictureBox5)).EndInit();
            ((ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
