namespace Dorrevia.Toolbox.ExtensionSet1
{
    partial class FirmwareDownloadTool
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareDownloadTool));
            this.btn_open = new System.Windows.Forms.Button();
            this.tb_filename = new System.Windows.Forms.TextBox();
            this.tb_device = new System.Windows.Forms.TextBox();
            this.tb_version = new System.Windows.Forms.TextBox();
            this.tb_additionalInfo = new System.Windows.Forms.TextBox();
            this.btn_flash = new System.Windows.Forms.Button();
            this.pb_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.lbl_downloadProgress = new System.Windows.Forms.Label();
            this.gb_status = new System.Windows.Forms.GroupBox();
            this.lbl_posMsgTs = new System.Windows.Forms.Label();
            this.tb_tgtDevice = new System.Windows.Forms.TextBox();
            this.gb_firmwarePackage = new System.Windows.Forms.GroupBox();
            this.pb_packageFieldbus = new System.Windows.Forms.PictureBox();
            this.cb_fieldbus = new System.Windows.Forms.CheckBox();
            this.gb_device = new System.Windows.Forms.GroupBox();
            this.pb_deviceFieldbus = new System.Windows.Forms.PictureBox();
            this.tb_deviceVersion = new System.Windows.Forms.TextBox();
            this.ilFieldbus = new System.Windows.Forms.ImageList(this.components);
            this.gb_status.SuspendLayout();
            this.gb_firmwarePackage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_packageFieldbus)).BeginInit();
            this.gb_device.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_deviceFieldbus)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_open
            // 
            this.btn_open.Location = new System.Drawing.Point(302, 23);
            this.btn_open.Name = "btn_open";
            this.btn_open.Size = new System.Drawing.Size(60, 23);
            this.btn_open.TabIndex = 0;
            this.btn_open.Text = "Open";
            this.btn_open.UseVisualStyleBackColor = true;
            this.btn_open.Click += new System.EventHandler(this.btn_open_Click);
            // 
            // tb_filename
            // 
            this.tb_filename.Location = new System.Drawing.Point(9, 23);
            this.tb_filename.Multiline = true;
            this.tb_filename.Name = "tb_filename";
            this.tb_filename.ReadOnly = true;
            this.tb_filename.Size = new System.Drawing.Size(287, 23);
            this.tb_filename.TabIndex = 1;
            this.tb_filename.Text = "Firmware file";
            // 
            // tb_device
            // 
            this.tb_device.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_device.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tb_device.Location = new System.Drawing.Point(6, 20);
            this.tb_device.Multiline = true;
            this.tb_device.Name = "tb_device";
            this.tb_device.ReadOnly = true;
            this.tb_device.Size = new System.Drawing.Size(270, 23);
            this.tb_device.TabIndex = 2;
            this.tb_device.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tb_version
            // 
            this.tb_version.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tb_version.Enabled = false;
            this.tb_version.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_version.Location = new System.Drawing.Point(9, 94);
            this.tb_version.Multiline = true;
            this.tb_version.Name = "tb_version";
            this.tb_version.ReadOnly = true;
            this.tb_version.Size = new System.Drawing.Size(273, 23);
            this.tb_version.TabIndex = 4;
            this.tb_version.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tb_additionalInfo
            // 
            this.tb_additionalInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_additionalInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tb_additionalInfo.Enabled = false;
            this.tb_additionalInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_additionalInfo.Location = new System.Drawing.Point(3, 121);
            this.tb_additionalInfo.Multiline = true;
            this.tb_additionalInfo.Name = "tb_additionalInfo";
            this.tb_additionalInfo.ReadOnly = true;
            this.tb_additionalInfo.Size = new System.Drawing.Size(360, 18);
            this.tb_additionalInfo.TabIndex = 5;
            // 
            // btn_flash
            // 
            this.btn_flash.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_flash.Enabled = false;
            this.btn_flash.Location = new System.Drawing.Point(150, 350);
            this.btn_flash.Name = "btn_flash";
            this.btn_flash.Size = new System.Drawing.Size(92, 23);
            this.btn_flash.TabIndex = 12;
            this.btn_flash.Text = "Update";
            this.btn_flash.UseVisualStyleBackColor = true;
            this.btn_flash.Click += new System.EventHandler(this.btn_flash_Click);
            // 
            // pb_downloadProgress
            // 
            this.pb_downloadProgress.Location = new System.Drawing.Point(3, 32);
            this.pb_downloadProgress.Name = "pb_downloadProgress";
            this.pb_downloadProgress.Size = new System.Drawing.Size(359, 23);
            this.pb_downloadProgress.TabIndex = 14;
            // 
            // lbl_downloadProgress
            // 
            this.lbl_downloadProgress.Location = new System.Drawing.Point(18, 16);
            this.lbl_downloadProgress.MaximumSize = new System.Drawing.Size(321, 39);
            this.lbl_downloadProgress.MinimumSize = new System.Drawing.Size(321, 13);
            this.lbl_downloadProgress.Name = "lbl_downloadProgress";
            this.lbl_downloadProgress.Size = new System.Drawing.Size(321, 13);
            this.lbl_downloadProgress.TabIndex = 15;
            this.lbl_downloadProgress.Text = "No image loaded";
            this.lbl_downloadProgress.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // gb_status
            // 
            this.gb_status.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.gb_status.Controls.Add(this.lbl_posMsgTs);
            this.gb_status.Controls.Add(this.pb_downloadProgress);
            this.gb_status.Controls.Add(this.lbl_downloadProgress);
            this.gb_status.Location = new System.Drawing.Point(12, 279);
            this.gb_status.Name = "gb_status";
            this.gb_status.Size = new System.Drawing.Size(368, 65);
            this.gb_status.TabIndex = 16;
            this.gb_status.TabStop = false;
            this.gb_status.Text = "Update status";
            this.gb_status.Visible = false;
            // 
            // lbl_posMsgTs
            // 
            this.lbl_posMsgTs.Location = new System.Drawing.Point(345, 10);
            this.lbl_posMsgTs.Name = "lbl_posMsgTs";
            this.lbl_posMsgTs.Size = new System.Drawing.Size(18, 19);
            this.lbl_posMsgTs.TabIndex = 19;
            this.lbl_posMsgTs.Text = "|";
            this.lbl_posMsgTs.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tb_tgtDevice
            // 
            this.tb_tgtDevice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_tgtDevice.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tb_tgtDevice.Enabled = false;
            this.tb_tgtDevice.Location = new System.Drawing.Point(6, 71);
            this.tb_tgtDevice.Multiline = true;
            this.tb_tgtDevice.Name = "tb_tgtDevice";
            this.tb_tgtDevice.ReadOnly = true;
            this.tb_tgtDevice.Size = new System.Drawing.Size(270, 23);
            this.tb_tgtDevice.TabIndex = 17;
            this.tb_tgtDevice.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // gb_firmwarePackage
            // 
            this.gb_firmwarePackage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.gb_firmwarePackage.Controls.Add(this.pb_packageFieldbus);
            this.gb_firmwarePackage.Controls.Add(this.tb_additionalInfo);
            this.gb_firmwarePackage.Controls.Add(this.tb_tgtDevice);
            this.gb_firmwarePackage.Controls.Add(this.tb_version);
            this.gb_firmwarePackage.Controls.Add(this.tb_filename);
            this.gb_firmwarePackage.Controls.Add(this.btn_open);
            this.gb_firmwarePackage.Controls.Add(this.cb_fieldbus);
            this.gb_firmwarePackage.Location = new System.Drawing.Point(12, 102);
            this.gb_firmwarePackage.Name = "gb_firmwarePackage";
            this.gb_firmwarePackage.Size = new System.Drawing.Size(368, 171);
            this.gb_firmwarePackage.TabIndex = 19;
            this.gb_firmwarePackage.TabStop = false;
            this.gb_firmwarePackage.Text = "Firmware package";
            // 
            // pb_packageFieldbus
            // 
            this.pb_packageFieldbus.BackColor = System.Drawing.Color.White;
            this.pb_packageFieldbus.Location = new System.Drawing.Point(295, 64);
            this.pb_packageFieldbus.Name = "pb_packageFieldbus";
            this.pb_packageFieldbus.Size = new System.Drawing.Size(68, 25);
            this.pb_packageFieldbus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pb_packageFieldbus.TabIndex = 6;
            this.pb_packageFieldbus.TabStop = false;
            this.pb_packageFieldbus.Visible = false;
            // 
            // cb_fieldbus
            // 
            this.cb_fieldbus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cb_fieldbus.Enabled = false;
            this.cb_fieldbus.Location = new System.Drawing.Point(6, 145);
            this.cb_fieldbus.Name = "cb_fieldbus";
            this.cb_fieldbus.Size = new System.Drawing.Size(250, 24);
            this.cb_fieldbus.TabIndex = 9;
            this.cb_fieldbus.Text = "Change of fieldbus type desired";
            // 
            // gb_device
            // 
            this.gb_device.Controls.Add(this.pb_deviceFieldbus);
            this.gb_device.Controls.Add(this.tb_deviceVersion);
            this.gb_device.Controls.Add(this.tb_device);
            this.gb_device.Location = new System.Drawing.Point(12, 6);
            this.gb_device.Name = "gb_device";
            this.gb_device.Size = new System.Drawing.Size(368, 69);
            this.gb_device.TabIndex = 20;
            this.gb_device.TabStop = false;
            this.gb_device.Text = "Device";
            // 
            // pb_deviceFieldbus
            // 
            this.pb_deviceFieldbus.BackColor = System.Drawing.Color.White;
            this.pb_deviceFieldbus.Location = new System.Drawing.Point(295, 13);
            this.pb_deviceFieldbus.Name = "pb_deviceFieldbus";
            this.pb_deviceFieldbus.Size = new System.Drawing.Size(68, 25);
            this.pb_deviceFieldbus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pb_deviceFieldbus.TabIndex = 5;
            this.pb_deviceFieldbus.TabStop = false;
            // 
            // tb_deviceVersion
            // 
            this.tb_deviceVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_deviceVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tb_deviceVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_deviceVersion.Location = new System.Drawing.Point(3, 43);
            this.tb_deviceVersion.Multiline = true;
            this.tb_deviceVersion.Name = "tb_deviceVersion";
            this.tb_deviceVersion.ReadOnly = true;
            this.tb_deviceVersion.Size = new System.Drawing.Size(273, 23);
            this.tb_deviceVersion.TabIndex = 4;
            this.tb_deviceVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // ilFieldbus
            // 
            this.ilFieldbus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilFieldbus.ImageStream")));
            this.ilFieldbus.TransparentColor = System.Drawing.Color.Transparent;
            this.ilFieldbus.Images.SetKeyName(0, "ethercat_logo_128x49.png");
            this.ilFieldbus.Images.SetKeyName(1, "POWERLINK_logo_128x49.png");
            this.ilFieldbus.Images.SetKeyName(2, "profinet_logo_134x49.png");
            this.ilFieldbus.Images.SetKeyName(3, "ethernet_ip_136x49.jpg");
            // 
            // FirmwareDownloadTool
            // 
            this.AllowDrop = true;
            this.ClientSize = new System.Drawing.Size(392, 377);
            this.Controls.Add(this.gb_device);
            this.Controls.Add(this.gb_firmwarePackage);
            this.Controls.Add(this.gb_status);
            this.Controls.Add(this.btn_flash);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.Name = "FirmwareDownloadTool";
            this.Text = "Firmware Update";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FirmwareDownloadTool_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FirmwareDownloadTool_FormClosed);
            this.Load += new System.EventHandler(this.FirmwareDownloadTool_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FirmwareDownloadTool_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.FirmwareDownloadTool_DragEnter);
            this.gb_status.ResumeLayout(false);
            this.gb_firmwarePackage.ResumeLayout(false);
            this.gb_firmwarePackage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_packageFieldbus)).EndInit();
            this.gb_device.ResumeLayout(false);
            this.gb_device.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_deviceFieldbus)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Button btn_open;
        private System.Windows.Forms.TextBox tb_device;
        private System.Windows.Forms.TextBox tb_version;
        private System.Windows.Forms.TextBox tb_additionalInfo;
        private System.Windows.Forms.Button btn_flash;
        private System.Windows.Forms.ProgressBar pb_downloadProgress;
        private System.Windows.Forms.Label lbl_downloadProgress;
        private System.Windows.Forms.GroupBox gb_status;
        private System.Windows.Forms.TextBox tb_tgtDevice;
        private System.Windows.Forms.Label lbl_posMsgTs;
        private System.Windows.Forms.GroupBox gb_firmwarePackage;
        private System.Windows.Forms.GroupBox gb_device;
        private System.Windows.Forms.TextBox tb_deviceVersion;
        private System.Windows.Forms.ImageList ilFieldbus;
        private System.Windows.Forms.PictureBox pb_deviceFieldbus;
        private System.Windows.Forms.PictureBox pb_packageFieldbus;
        private System.Windows.Forms.TextBox tb_filename;
        private System.Windows.Forms.CheckBox cb_fieldbus;
    }
}
