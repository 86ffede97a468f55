/*
 * Shows a read-only info window for one device: its alias, a product picture chosen by product
 * family, its application type name, firmware version string and short type name. ShowInfo keeps
 * at most one window per device in a static dictionary, and each window removes its own entry when
 * it closes. The device must be assigned before the form loads, because the Load handler reads it
 * to fill the controls.
 */
namespace Dorrevia.Toolbox.Dialogs {
    using Dorrevia.Toolbox.BusinessLogic;
    using Dorrevia.Toolbox.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class DeviceInfo500Pn : Form {
        private Device m_device;
        /// <summary>
        /// Open windows keyed by device; shared by every call to ShowInfo on the UI thread.
        /// </summary>
        private static Dictionary<Device, DeviceInfo500Pn> m_openInfos = new Dictionary<Device, DeviceInfo500Pn>();
        private IContainer components;
        private TextBox lbl_firmwareVer;
        private Label lbl_firmwareVerHeader;
        private PictureBox pictureBox1;
        private Label lbl_deviceType;
        private TextBox tb_devName;
        private Label lbl_devName;
        private Label lbl_deviceAlias;
        private PictureBox pictureBox2;
        private PictureBox pictureBox3;

        public DeviceInfo500Pn() {
            this.InitializeComponent();
        }

        public static void ShowInfo(Device device, MainForm parentForm) {
            DeviceInfo500Pn form;
            if (m_openInfos.ContainsKey(device)) {
                form = m_openInfos[device];
            } else {
                // The device is set through the initializer after the constructor runs, but before
                // Load fires.
                form = new DeviceInfo500Pn {
                    m_device = device
                };
                form.FormClosed += delegate (object sender, FormClosedEventArgs e) {
                    m_openInfos.Remove(device);
                };
                m_openInfos.Add(device, form);
                // ShowDialog is modal and returns only once this window has closed.
                form.ShowDialog(parentForm);
            }
            // For a device whose window was found in the dictionary, this brings that window
            // forward instead of opening a second one.
            if (!form.Focused) {
                form.Activate();
            }
        }

        private void DisplayInfo() {
            this.lbl_deviceAlias.Text = this.m_device.ToString() + ":";
            // Only families 3, 4 and 5 have a picture; for any other family pictureBox1 stays
            // empty.
            switch (ApplicationTypes.ProductFamily(this.m_device.FirmwareVersion.ApplicationTypeCode)) {
                case 3:
                    this.pictureBox1.Image = Resources.ISD510_180x130;
                    break;

                case 4:
                    this.pictureBox1.Image = Resources.SAB_180x130;
                    break;

                case 5:
                    this.pictureBox1.Image = Resources.DSD_180x130;
                    break;
            }
            // The firmware data is refreshed before the text fields below read it, and only for a
            // device that is online.
            if ((DeviceManager.Instance.DeviceOnlineState(this.m_device) == OnlineState.online) && !this.m_device.FirmwareVersion.IsFullValid) {
                this.m_device.FirmwareVersion.UpdateFromDevice(this.m_device, false);
            }
            this.lbl_deviceType.Text = this.m_device.FirmwareVersion.ApplicationTypeName;
            this.lbl_firmwareVer.Text = this.m_device.FirmwareVersion.VersionString;
            this.tb_devName.Text = this.m_device.FirmwareVersion.ApplicationTypeShortName;
        }

        private void DeviceInfo500Ecat_Load(object sender, EventArgs e) {
            // Load is the earliest point where m_device has been assigned by ShowInfo.
            this.DisplayInfo();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceInfo500Pn));
            this.lbl_firmwareVer = new TextBox();
            this.lbl_firmwareVerHeader = new Label();
            this.pictureBox1 = new PictureBox();
            this.lbl_deviceType = new Label();
            this.tb_devName = new TextBox();
            this.lbl_devName = new Label();
            this.lbl_deviceAlias = new Label();
            this.pictureBox2 = new PictureBox();
            this.pictureBox3 = new PictureBox();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            ((ISupportInitialize)this.pictureBox2).BeginInit();
            ((ISupportInitialize)this.pictureBox3).BeginInit();
            base.SuspendLayout();
            this.lbl_firmwareVer.Location = new Point(0x88, 0x73);
            this.lbl_firmwareVer.Name = "lbl_firmwareVer";
            this.lbl_firmwareVer.ReadOnly = true;
            this.lbl_firmwareVer.Size = new Size(0x12e, 0x14);
            this.lbl_firmwareVer.TabIndex = 7;
            this.lbl_firmwareVer.Text = "....";
            this.lbl_firmwareVer.TextAlign = HorizontalAlignment.Center;
            this.lbl_firmwareVerHeader.AutoSize = true;
            this.lbl_firmwareVerHeader.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lbl_firmwareVerHeader.Location = new Point(12, 0x76);
            this.lbl_firmwareVerHeader.Name = "lbl_firmwareVerHeader";
            this.lbl_firmwareVerHeader.Size = new Size(0x6a, 13);
            this.lbl_firmwareVerHeader.TabIndex = 6;
            this.lbl_firmwareVerHeader.Text = "Firmware version:";
            this.pictureBox1.Location = new Point(15, 6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(0x5d, 0x44);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 8;
            this.pictureBox1.TabStop = false;
            this.lbl_deviceType.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lbl_deviceType.Location = new Point(0x88, 0x30);
            this.lbl_deviceType.Name = "lbl_deviceType";
            this.lbl_deviceType.Size = new Size(300, 0x3d);
            this.lbl_deviceType.TabIndex = 9;
            this.lbl_deviceType.Text = "...";
            this.lbl_deviceType.TextAlign = ContentAlignment.MiddleCenter;
            this.tb_devName.Location = new Point(0x88, 0x8d);
            this.tb_devName.Name = "tb_devName";
            this.tb_devName.ReadOnly = true;
            this.tb_devName.Size = new Size(0x12e, 20);
            this.tb_devName.TabIndex = 11;
            this.tb_devName.Text = "....";
            this.tb_devName.TextAlign = HorizontalAlignment.Center;
            this.lbl_devName.AutoSize = true;
            this.lbl_devName.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lbl_devName.Location = new Point(12, 0x90);
            this.lbl_devName.Name = "lbl_devName";
            this.lbl_devName.Size = new Size(0x55, 13);
            this.lbl_devName.TabIndex = 10;
            this.lbl_devName.Text = "Device name:";
            this.lbl_deviceAlias.Location = new Point(0x7c, 13);
            this.lbl_deviceAlias.Name = "lbl_deviceAlias";
            this.lbl_deviceAlias.Size = new Size(0x148, 20);
            this.lbl_deviceAlias.TabIndex = 0x11;
            this.lbl_deviceAlias.Text = "...";
            this.lbl_deviceAlias.TextAlign = ContentAlignment.MiddleCenter;
            this.pictureBox2.Image = (Image)resources.GetObject("pictureBox2.Image");
            this.pictureBox2.Location = new Point(15, 0x4a);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(0x5d, 0x23);
            this.pictureBox2.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 0x12;
            this.pictureBox2.TabStop = false;
            this.pictureBox3.Image = Resources.DorreviaLogo;
            this.pictureBox3.Location = new Point(0x1ca, 6);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new Size(0x5e, 0x2b);
            this.pictureBox3.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox3.TabIndex = 0x13;
            this.pictureBox3.TabStop = false;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            base.ClientSize = new Size(0x234, 0xdd);
            base.Controls.Add(this.pictureBox3);
            base.Controls.Add(this.pictureBox2);
            base.Controls.Add(this.lbl_deviceAlias);
            base.Controls.Add(this.tb_devName);
            base.Controls.Add(this.lbl_devName);
            base.Controls.Add(this.lbl_deviceType);
            base.Controls.Add(this.pictureBox1);
            base.Controls.Add(this.lbl_firmwareVer);
            base.Controls.Add(this.lbl_firmwareVerHeader);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.Name = "DeviceInfo500Pn";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Device Information";
            base.Load += new EventHandler(this.DeviceInfo500Ecat_Load);
            ((ISupportInitialize)this.pictureBox1).EndInit();
            ((ISupportInitialize)this.pictureBox2).EndInit();
            ((ISupportInitialize)this.pictureBox3).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
