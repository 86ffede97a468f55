namespace Dorrevia.Toolbox.Dialogs
{
    partial class DeviceInfo500Ecat
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceInfo500Ecat));
            this.lbl_firmwareVer = new System.Windows.Forms.TextBox();
            this.lbl_firmwareVerHeader = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lbl_deviceType = new System.Windows.Forms.Label();
            this.tb_devName = new System.Windows.Forms.TextBox();
            this.lbl_devName = new System.Windows.Forms.Label();
            this.tb_slaveIndex = new System.Windows.Forms.TextBox();
            this.lbl_slaveIndex = new System.Windows.Forms.Label();
            this.tb_configAddr = new System.Windows.Forms.TextBox();
            this.lbl_configAddr = new System.Windows.Forms.Label();
            this.gb_features = new System.Windows.Forms.GroupBox();
            this.pb_dc = new System.Windows.Forms.PictureBox();
            this.pb_eoe = new System.Windows.Forms.PictureBox();
            this.pb_foe = new System.Windows.Forms.PictureBox();
            this.pb_coe = new System.Windows.Forms.PictureBox();
            this.dc = new System.Windows.Forms.Label();
            this.lbl_eoe = new System.Windows.Forms.Label();
            this.lbl_foe = new System.Windows.Forms.Label();
            this.lbl_coe = new System.Windows.Forms.Label();
            this.lbl_deviceAlias = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.gb_features.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_dc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_eoe)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_foe)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_coe)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_firmwareVer
            // 
            this.lbl_firmwareVer.Location = new System.Drawing.Point(124, 115);
            this.lbl_firmwareVer.Name = "lbl_firmwareVer";
            this.lbl_firmwareVer.ReadOnly = true;
            this.lbl_firmwareVer.Size = new System.Drawing.Size(302, 20);
            this.lbl_firmwareVer.TabIndex = 7;
            this.lbl_firmwareVer.Text = "....";
            this.lbl_firmwareVer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lbl_firmwareVerHeader
            // 
            this.lbl_firmwareVerHeader.AutoSize = true;
            this.lbl_firmwareVerHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_firmwareVerHeader.Location = new System.Drawing.Point(12, 118);
            this.lbl_firmwareVerHeader.Name = "lbl_firmwareVerHeader";
            this.lbl_firmwareVerHeader.Size = new System.Drawing.Size(106, 13);
            this.lbl_firmwareVerHeader.TabIndex = 6;
            this.lbl_firmwareVerHeader.Text = "Firmware version:";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(15, 6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(93, 68);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 8;
            this.pictureBox1.TabStop = false;
            // 
            // lbl_deviceType
            // 
            this.lbl_deviceType.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_deviceType.Location = new System.Drawing.Point(124, 48);
            this.lbl_deviceType.Name = "lbl_deviceType";
            this.lbl_deviceType.Size = new System.Drawing.Size(300, 61);
            this.lbl_deviceType.TabIndex = 9;
            this.lbl_deviceType.Text = "...";
            this.lbl_deviceType.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tb_devName
            // 
            this.tb_devName.Location = new System.Drawing.Point(124, 141);
            this.tb_devName.Name = "tb_devName";
            this.tb_devName.ReadOnly = true;
            this.tb_devName.Size = new System.Drawing.Size(302, 20);
            this.tb_devName.TabIndex = 11;
            this.tb_devName.Text = "....";
            this.tb_devName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lbl_devName
            // 
            this.lbl_devName.AutoSize = true;
            this.lbl_devName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_devName.Location = new System.Drawing.Point(12, 144);
            this.lbl_devName.Name = "lbl_devName";
            this.lbl_devName.Size = new System.Drawing.Size(85, 13);
            this.lbl_devName.TabIndex = 10;
            this.lbl_devName.Text = "Device name:";
            // 
            // tb_slaveIndex
            // 
            this.tb_slaveIndex.Location = new System.Drawing.Point(124, 167);
            this.tb_slaveIndex.Name = "tb_slaveIndex";
            this.tb_slaveIndex.ReadOnly = true;
            this.tb_slaveIndex.Size = new System.Drawing.Size(302, 20);
            this.tb_slaveIndex.TabIndex = 13;
            this.tb_slaveIndex.Text = "....";
            this.tb_slaveIndex.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lbl_slaveIndex
            // 
            this.lbl_slaveIndex.AutoSize = true;
            this.lbl_slaveIndex.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_slaveIndex.Location = new System.Drawing.Point(12, 170);
            this.lbl_slaveIndex.Name = "lbl_slaveIndex";
            this.lbl_slaveIndex.Size = new System.Drawing.Size(77, 13);
            this.lbl_slaveIndex.TabIndex = 12;
            this.lbl_slaveIndex.Text = "Slave index:";
            // 
            // tb_configAddr
            // 
            this.tb_configAddr.Location = new System.Drawing.Point(124, 193);
            this.tb_configAddr.Name = "tb_configAddr";
            this.tb_configAddr.ReadOnly = true;
            this.tb_configAddr.Size = new System.Drawing.Size(302, 20);
            this.tb_configAddr.TabIndex = 15;
            this.tb_configAddr.Text = "....";
            this.tb_configAddr.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lbl_configAddr
            // 
            this.lbl_configAddr.AutoSize = true;
            this.lbl_configAddr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_configAddr.Location = new System.Drawing.Point(12, 196);
            this.lbl_configAddr.Name = "lbl_configAddr";
            this.lbl_configAddr.Size = new System.Drawing.Size(56, 13);
            this.lbl_configAddr.TabIndex = 14;
            this.lbl_configAddr.Text = "Address:";
            // 
            // gb_features
            // 
            this.gb_features.Controls.Add(this.pb_dc);
            this.gb_features.Controls.Add(this.pb_eoe);
            this.gb_features.Controls.Add(this.pb_foe);
            this.gb_features.Controls.Add(this.pb_coe);
            this.gb_features.Controls.Add(this.dc);
            this.gb_features.Controls.Add(this.lbl_eoe);
            this.gb_features.Controls.Add(this.lbl_foe);
            this.gb_features.Controls.Add(this.lbl_coe);
            this.gb_features.Location = new System.Drawing.Point(432, 104);
            this.gb_features.Name = "gb_features";
            this.gb_features.Size = new System.Drawing.Size(120, 109);
            this.gb_features.TabIndex = 16;
            this.gb_features.TabStop = false;
            this.gb_features.Text = "Features";
            // 
            // pb_dc
            // 
            this.pb_dc.Location = new System.Drawing.Point(68, 84);
            this.pb_dc.Name = "pb_dc";
            this.pb_dc.Size = new System.Drawing.Size(16, 16);
            this.pb_dc.TabIndex = 7;
            this.pb_dc.TabStop = false;
            // 
            // pb_eoe
            // 
            this.pb_eoe.Location = new System.Drawing.Point(68, 62);
            this.pb_eoe.Name = "pb_eoe";
            this.pb_eoe.Size = new System.Drawing.Size(16, 16);
            this.pb_eoe.TabIndex = 6;
            this.pb_eoe.TabStop = false;
            // 
            // pb_foe
            // 
            this.pb_foe.Location = new System.Drawing.Point(68, 40);
            this.pb_foe.Name = "pb_foe";
            this.pb_foe.Size = new System.Drawing.Size(16, 16);
            this.pb_foe.TabIndex = 5;
            this.pb_foe.TabStop = false;
            // 
            // pb_coe
            // 
            this.pb_coe.Location = new System.Drawing.Point(68, 17);
            this.pb_coe.Name = "pb_coe";
            this.pb_coe.Size = new System.Drawing.Size(16, 16);
            this.pb_coe.TabIndex = 4;
            this.pb_coe.TabStop = false;
            // 
            // dc
            // 
            this.dc.AutoSize = true;
            this.dc.Location = new System.Drawing.Point(28, 87);
            this.dc.Name = "dc";
            this.dc.Size = new System.Drawing.Size(22, 13);
            this.dc.TabIndex = 3;
            this.dc.Text = "DC";
            // 
            // lbl_eoe
            // 
            this.lbl_eoe.AutoSize = true;
            this.lbl_eoe.Location = new System.Drawing.Point(28, 65);
            this.lbl_eoe.Name = "lbl_eoe";
            this.lbl_eoe.Size = new System.Drawing.Size(27, 13);
            this.lbl_eoe.TabIndex = 2;
            this.lbl_eoe.Text = "EoE";
            // 
            // lbl_foe
            // 
            this.lbl_foe.AutoSize = true;
            this.lbl_foe.Location = new System.Drawing.Point(28, 43);
            this.lbl_foe.Name = "lbl_foe";
            this.lbl_foe.Size = new System.Drawing.Size(26, 13);
            this.lbl_foe.TabIndex = 1;
            this.lbl_foe.Text = "FoE";
            // 
            // lbl_coe
            // 
            this.lbl_coe.AutoSize = true;
            this.lbl_coe.Location = new System.Drawing.Point(28, 20);
            this.lbl_coe.Name = "lbl_coe";
            this.lbl_coe.Size = new System.Drawing.Size(27, 13);
            this.lbl_coe.TabIndex = 0;
            this.lbl_coe.Text = "CoE";
            // 
            // lbl_deviceAlias
            // 
            this.lbl_deviceAlias.Location = new System.Drawing.Point(124, 13);
            this.lbl_deviceAlias.Name = "lbl_deviceAlias";
            this.lbl_deviceAlias.Size = new System.Drawing.Size(328, 20);
            this.lbl_deviceAlias.TabIndex = 17;
            this.lbl_deviceAlias.Text = "...";
            this.lbl_deviceAlias.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(15, 74);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(93, 35);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 18;
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = global::Dorrevia.Toolbox.Properties.Resources.DorreviaLogo;
            this.pictureBox3.Location = new System.Drawing.Point(458, 6);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(94, 43);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox3.TabIndex = 19;
            this.pictureBox3.TabStop = false;
            // 
            // DeviceInfo500Ecat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(564, 221);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.lbl_deviceAlias);
            this.Controls.Add(this.gb_features);
            this.Controls.Add(this.tb_configAddr);
            this.Controls.Add(this.lbl_configAddr);
            this.Controls.Add(this.tb_slaveIndex);
            this.Controls.Add(this.lbl_slaveIndex);
            this.Controls.Add(this.tb_devName);
            this.Controls.Add(this.lbl_devName);
            this.Controls.Add(this.lbl_deviceType);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lbl_firmwareVer);
            this.Controls.Add(this.lbl_firmwareVerHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DeviceInfo500Ecat";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device Information";
            this.Load += new System.EventHandler(this.DeviceInfo500Ecat_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.gb_features.ResumeLayout(false);
            this.gb_features.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_dc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_eoe)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_foe)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_coe)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox lbl_firmwareVer;
        private System.Windows.Forms.Label lbl_firmwareVerHeader;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lbl_deviceType;
        private System.Windows.Forms.TextBox tb_devName;
        private System.Windows.Forms.Label lbl_devName;
        private System.Windows.Forms.TextBox tb_slaveIndex;
        private System.Windows.Forms.Label lbl_slaveIndex;
        private System.Windows.Forms.TextBox tb_configAddr;
        private System.Windows.Forms.Label lbl_configAddr;
        private System.Windows.Forms.GroupBox gb_features;
        private System.Windows.Forms.Label lbl_coe;
        private System.Windows.Forms.Label lbl_foe;
        private System.Windows.Forms.Label dc;
        private System.Windows.Forms.Label lbl_eoe;
        private System.Windows.Forms.PictureBox pb_eoe;
        private System.Windows.Forms.PictureBox pb_foe;
        private System.Windows.Forms.PictureBox pb_coe;
        private System.Windows.Forms.PictureBox pb_dc;
        private System.Windows.Forms.Label lbl_deviceAlias;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
    }
}
