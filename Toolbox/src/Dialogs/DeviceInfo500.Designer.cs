namespace Dorrevia.Toolbox.Dialogs
{
	partial class DeviceInfo500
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceInfo500));
			this.tabPageServiceMode = new System.Windows.Forms.TabPage();
			this.btn_updateDeviceInfo = new System.Windows.Forms.Button();
			this.btn_applyChanges = new System.Windows.Forms.Button();
			this.lbl_deviceTypeHeader = new System.Windows.Forms.Label();
			this.tb_deviceType = new System.Windows.Forms.TextBox();
			this.tb_manufactDevName = new System.Windows.Forms.TextBox();
			this.tb_manufactHwVer = new System.Windows.Forms.TextBox();
			this.tb_macAddress = new System.Windows.Forms.TextBox();
			this.tb_manufactSwVer = new System.Windows.Forms.TextBox();
			this.tb_hostName = new System.Windows.Forms.TextBox();
			this.tb_vendorId = new System.Windows.Forms.TextBox();
			this.tb_nodeId = new System.Windows.Forms.TextBox();
			this.tb_productCode = new System.Windows.Forms.TextBox();
			this.tb_serNum = new System.Windows.Forms.TextBox();
			this.tb_revisionNr = new System.Windows.Forms.TextBox();
			this.btn_toggleServiceMode = new System.Windows.Forms.Button();
			this.lbl_devName = new System.Windows.Forms.Label();
			this.lbl_serviceMode = new System.Windows.Forms.Label();
			this.btn_changeId = new System.Windows.Forms.Button();
			this.lbl_hwVer = new System.Windows.Forms.Label();
			this.lbl_manufactSwVer = new System.Windows.Forms.Label();
			this.lbl_macAddress = new System.Windows.Forms.Label();
			this.lbl_vendorId = new System.Windows.Forms.Label();
			this.lbl_hostName = new System.Windows.Forms.Label();
			this.lbl_productCode = new System.Windows.Forms.Label();
			this.lbl_nodeId = new System.Windows.Forms.Label();
			this.lbl_revisionNr = new System.Windows.Forms.Label();
			this.lbl_serNum = new System.Windows.Forms.Label();
			this.tabPageGeneral = new System.Windows.Forms.TabPage();
			this.lbl_firmwareVer = new System.Windows.Forms.TextBox();
			this.lbl_firmwareVerHeader = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.lbl_deviceAlias = new System.Windows.Forms.Label();
			this.lbl_deviceType = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageServiceMode.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabPageServiceMode
			// 
			this.tabPageServiceMode.Controls.Add(this.btn_updateDeviceInfo);
			this.tabPageServiceMode.Controls.Add(this.btn_applyChanges);
			this.tabPageServiceMode.Controls.Add(this.lbl_deviceTypeHeader);
			this.tabPageServiceMode.Controls.Add(this.tb_deviceType);
			this.tabPageServiceMode.Controls.Add(this.tb_manufactDevName);
			this.tabPageServiceMode.Controls.Add(this.tb_manufactHwVer);
			this.tabPageServiceMode.Controls.Add(this.tb_macAddress);
			this.tabPageServiceMode.Controls.Add(this.tb_manufactSwVer);
			this.tabPageServiceMode.Controls.Add(this.tb_hostName);
			this.tabPageServiceMode.Controls.Add(this.tb_vendorId);
			this.tabPageServiceMode.Controls.Add(this.tb_nodeId);
			this.tabPageServiceMode.Controls.Add(this.tb_productCode);
			this.tabPageServiceMode.Controls.Add(this.tb_serNum);
			this.tabPageServiceMode.Controls.Add(this.tb_revisionNr);
			this.tabPageServiceMode.Controls.Add(this.btn_toggleServiceMode);
			this.tabPageServiceMode.Controls.Add(this.lbl_devName);
			this.tabPageServiceMode.Controls.Add(this.lbl_serviceMode);
			this.tabPageServiceMode.Controls.Add(this.btn_changeId);
			this.tabPageServiceMode.Controls.Add(this.lbl_hwVer);
			this.tabPageServiceMode.Controls.Add(this.lbl_manufactSwVer);
			this.tabPageServiceMode.Controls.Add(this.lbl_macAddress);
			this.tabPageServiceMode.Controls.Add(this.lbl_vendorId);
			this.tabPageServiceMode.Controls.Add(this.lbl_hostName);
			this.tabPageServiceMode.Controls.Add(this.lbl_productCode);
			this.tabPageServiceMode.Controls.Add(this.lbl_nodeId);
			this.tabPageServiceMode.Controls.Add(this.lbl_revisionNr);
			this.tabPageServiceMode.Controls.Add(this.lbl_serNum);
			this.tabPageServiceMode.Location = new System.Drawing.Point(4, 22);
			this.tabPageServiceMode.Name = "tabPageServiceMode";
			this.tabPageServiceMode.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageServiceMode.Size = new System.Drawing.Size(583, 365);
			this.tabPageServiceMode.TabIndex = 1;
			this.tabPageServiceMode.Text = "Service Mode";
			this.tabPageServiceMode.UseVisualStyleBackColor = true;
			// 
			// btn_updateDeviceInfo
			// 
			this.btn_updateDeviceInfo.Enabled = false;
			this.btn_updateDeviceInfo.Location = new System.Drawing.Point(425, 6);
			this.btn_updateDeviceInfo.Name = "btn_updateDeviceInfo";
			this.btn_updateDeviceInfo.Size = new System.Drawing.Size(86, 40);
			this.btn_updateDeviceInfo.TabIndex = 28;
			this.btn_updateDeviceInfo.Text = "Acquire Device Info";
			this.btn_updateDeviceInfo.UseVisualStyleBackColor = true;
			this.btn_updateDeviceInfo.Click += new System.EventHandler(this.btn_updateDeviceInfo_Click);
			// 
			// btn_applyChanges
			// 
			this.btn_applyChanges.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btn_applyChanges.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.btn_applyChanges.Location = new System.Drawing.Point(223, 338);
			this.btn_applyChanges.Name = "btn_applyChanges";
			this.btn_applyChanges.Size = new System.Drawing.Size(113, 23);
			this.btn_applyChanges.TabIndex = 29;
			this.btn_applyChanges.Text = "Apply Changes";
			this.btn_applyChanges.UseVisualStyleBackColor = true;
			this.btn_applyChanges.Visible = false;
			this.btn_applyChanges.Click += new System.EventHandler(this.btn_applyChanges_Click);
			// 
			// lbl_deviceTypeHeader
			// 
			this.lbl_deviceTypeHeader.AutoSize = true;
			this.lbl_deviceTypeHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_deviceTypeHeader.Location = new System.Drawing.Point(73, 55);
			this.lbl_deviceTypeHeader.Name = "lbl_deviceTypeHeader";
			this.lbl_deviceTypeHeader.Size = new System.Drawing.Size(79, 13);
			this.lbl_deviceTypeHeader.TabIndex = 2;
			this.lbl_deviceTypeHeader.Text = "Device type:";
			// 
			// tb_deviceType
			// 
			this.tb_deviceType.Location = new System.Drawing.Point(200, 52);
			this.tb_deviceType.Name = "tb_deviceType";
			this.tb_deviceType.ReadOnly = true;
			this.tb_deviceType.Size = new System.Drawing.Size(239, 20);
			this.tb_deviceType.TabIndex = 3;
			this.tb_deviceType.Text = "....";
			this.tb_deviceType.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tb_manufactDevName
			// 
			this.tb_manufactDevName.Location = new System.Drawing.Point(200, 130);
			this.tb_manufactDevName.Name = "tb_manufactDevName";
			this.tb_manufactDevName.ReadOnly = true;
			this.tb_manufactDevName.Size = new System.Drawing.Size(239, 20);
			this.tb_manufactDevName.TabIndex = 5;
			this.tb_manufactDevName.Text = "....";
			this.tb_manufactDevName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tb_manufactHwVer
			// 
			this.tb_manufactHwVer.Location = new System.Drawing.Point(200, 156);
			this.tb_manufactHwVer.Name = "tb_manufactHwVer";
			this.tb_manufactHwVer.ReadOnly = true;
			this.tb_manufactHwVer.Size = new System.Drawing.Size(239, 20);
			this.tb_manufactHwVer.TabIndex = 7;
			this.tb_manufactHwVer.Text = "....";
			this.tb_manufactHwVer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tb_macAddress
			// 
			this.tb_macAddress.Location = new System.Drawing.Point(200, 312);
			this.tb_macAddress.Name = "tb_macAddress";
			this.tb_macAddress.ReadOnly = true;
			this.tb_macAddress.Size = new System.Drawing.Size(239, 20);
			this.tb_macAddress.TabIndex = 23;
			this.tb_macAddress.Text = "....";
			this.tb_macAddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tb_manufactSwVer
			// 
			this.tb_manufactSwVer.Location = new System.Drawing.Point(200, 182);
			this.tb_manufactSwVer.Name = "tb_manufactSwVer";
			this.tb_manufactSwVer.ReadOnly = true;
			this.tb_manufactSwVer.Size = new System.Drawing.Size(239, 20);
			this.tb_manufactSwVer.TabIndex = 9;
			this.tb_manufactSwVer.Text = "....";
			this.tb_manufactSwVer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tb_hostName
			// 
			this.tb_hostName.Location = new System.Drawing.Point(200, 104);
			this.tb_hostName.Name = "tb_hostName";
			this.tb_hostName.ReadOnly = true;
			this.tb_hostName.Size = new System.Drawing.Size(239, 20);
			this.tb_hostName.TabIndex = 21;
			this.tb_hostName.Text = "....";
			this.tb_hostName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tb_vendorId
			// 
			this.tb_vendorId.Location = new System.Drawing.Point(200, 208);
			this.tb_vendorId.Name = "tb_vendorId";
			this.tb_vendorId.ReadOnly = true;
			this.tb_vendorId.Size = new System.Drawing.Size(239, 20);
			this.tb_vendorId.TabIndex = 11;
			this.tb_vendorId.Text = "....";
			this.tb_vendorId.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tb_nodeId
			// 
			this.tb_nodeId.Location = new System.Drawing.Point(200, 78);
			this.tb_nodeId.Name = "tb_nodeId";
			this.tb_nodeId.ReadOnly = true;
			this.tb_nodeId.Size = new System.Drawing.Size(239, 20);
			this.tb_nodeId.TabIndex = 19;
			this.tb_nodeId.Text = "....";
			this.tb_nodeId.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tb_productCode
			// 
			this.tb_productCode.Location = new System.Drawing.Point(200, 234);
			this.tb_productCode.Name = "tb_productCode";
			this.tb_productCode.ReadOnly = true;
			this.tb_productCode.Size = new System.Drawing.Size(239, 20);
			this.tb_productCode.TabIndex = 13;
			this.tb_productCode.Text = "....";
			this.tb_productCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tb_serNum
			// 
			this.tb_serNum.Location = new System.Drawing.Point(200, 286);
			this.tb_serNum.Name = "tb_serNum";
			this.tb_serNum.ReadOnly = true;
			this.tb_serNum.Size = new System.Drawing.Size(239, 20);
			this.tb_serNum.TabIndex = 17;
			this.tb_serNum.Text = "....";
			this.tb_serNum.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tb_revisionNr
			// 
			this.tb_revisionNr.Location = new System.Drawing.Point(200, 260);
			this.tb_revisionNr.Name = "tb_revisionNr";
			this.tb_revisionNr.ReadOnly = true;
			this.tb_revisionNr.Size = new System.Drawing.Size(239, 20);
			this.tb_revisionNr.TabIndex = 15;
			this.tb_revisionNr.Text = "....";
			this.tb_revisionNr.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// btn_toggleServiceMode
			// 
			this.btn_toggleServiceMode.Location = new System.Drawing.Point(333, 6);
			this.btn_toggleServiceMode.Name = "btn_toggleServiceMode";
			this.btn_toggleServiceMode.Size = new System.Drawing.Size(86, 40);
			this.btn_toggleServiceMode.TabIndex = 27;
			this.btn_toggleServiceMode.Text = "Enter Service Mode";
			this.btn_toggleServiceMode.UseVisualStyleBackColor = true;
			this.btn_toggleServiceMode.Click += new System.EventHandler(this.btn_toggleServiceMode_Click);
			// 
			// lbl_devName
			// 
			this.lbl_devName.AutoSize = true;
			this.lbl_devName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_devName.Location = new System.Drawing.Point(73, 133);
			this.lbl_devName.Name = "lbl_devName";
			this.lbl_devName.Size = new System.Drawing.Size(87, 13);
			this.lbl_devName.TabIndex = 4;
			this.lbl_devName.Text = "Device Name:";
			// 
			// lbl_serviceMode
			// 
			this.lbl_serviceMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_serviceMode.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.lbl_serviceMode.Location = new System.Drawing.Point(12, 6);
			this.lbl_serviceMode.Name = "lbl_serviceMode";
			this.lbl_serviceMode.Size = new System.Drawing.Size(279, 40);
			this.lbl_serviceMode.TabIndex = 26;
			this.lbl_serviceMode.Text = " ";
			this.lbl_serviceMode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btn_changeId
			// 
			this.btn_changeId.Enabled = false;
			this.btn_changeId.Location = new System.Drawing.Point(445, 78);
			this.btn_changeId.Name = "btn_changeId";
			this.btn_changeId.Size = new System.Drawing.Size(32, 20);
			this.btn_changeId.TabIndex = 25;
			this.btn_changeId.Text = "...";
			this.btn_changeId.UseVisualStyleBackColor = true;
			this.btn_changeId.Click += new System.EventHandler(this.btn_changeId_Click);
			// 
			// lbl_hwVer
			// 
			this.lbl_hwVer.AutoSize = true;
			this.lbl_hwVer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_hwVer.Location = new System.Drawing.Point(73, 159);
			this.lbl_hwVer.Name = "lbl_hwVer";
			this.lbl_hwVer.Size = new System.Drawing.Size(111, 13);
			this.lbl_hwVer.TabIndex = 6;
			this.lbl_hwVer.Text = "Hardware Version:";
			// 
			// lbl_manufactSwVer
			// 
			this.lbl_manufactSwVer.AutoSize = true;
			this.lbl_manufactSwVer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_manufactSwVer.Location = new System.Drawing.Point(73, 185);
			this.lbl_manufactSwVer.Name = "lbl_manufactSwVer";
			this.lbl_manufactSwVer.Size = new System.Drawing.Size(107, 13);
			this.lbl_manufactSwVer.TabIndex = 8;
			this.lbl_manufactSwVer.Text = "Software Version:";
			// 
			// lbl_macAddress
			// 
			this.lbl_macAddress.AutoSize = true;
			this.lbl_macAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_macAddress.Location = new System.Drawing.Point(73, 315);
			this.lbl_macAddress.Name = "lbl_macAddress";
			this.lbl_macAddress.Size = new System.Drawing.Size(86, 13);
			this.lbl_macAddress.TabIndex = 22;
			this.lbl_macAddress.Text = "MAC Address:";
			// 
			// lbl_vendorId
			// 
			this.lbl_vendorId.AutoSize = true;
			this.lbl_vendorId.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_vendorId.Location = new System.Drawing.Point(73, 211);
			this.lbl_vendorId.Name = "lbl_vendorId";
			this.lbl_vendorId.Size = new System.Drawing.Size(68, 13);
			this.lbl_vendorId.TabIndex = 10;
			this.lbl_vendorId.Text = "Vendor ID:";
			// 
			// lbl_hostName
			// 
			this.lbl_hostName.AutoSize = true;
			this.lbl_hostName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_hostName.Location = new System.Drawing.Point(73, 107);
			this.lbl_hostName.Name = "lbl_hostName";
			this.lbl_hostName.Size = new System.Drawing.Size(73, 13);
			this.lbl_hostName.TabIndex = 20;
			this.lbl_hostName.Text = "Host Name:";
			// 
			// lbl_productCode
			// 
			this.lbl_productCode.AutoSize = true;
			this.lbl_productCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_productCode.Location = new System.Drawing.Point(73, 237);
			this.lbl_productCode.Name = "lbl_productCode";
			this.lbl_productCode.Size = new System.Drawing.Size(88, 13);
			this.lbl_productCode.TabIndex = 12;
			this.lbl_productCode.Text = "Product Code:";
			// 
			// lbl_nodeId
			// 
			this.lbl_nodeId.AutoSize = true;
			this.lbl_nodeId.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_nodeId.Location = new System.Drawing.Point(73, 81);
			this.lbl_nodeId.Name = "lbl_nodeId";
			this.lbl_nodeId.Size = new System.Drawing.Size(58, 13);
			this.lbl_nodeId.TabIndex = 18;
			this.lbl_nodeId.Text = "Node ID:";
			// 
			// lbl_revisionNr
			// 
			this.lbl_revisionNr.AutoSize = true;
			this.lbl_revisionNr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_revisionNr.Location = new System.Drawing.Point(73, 263);
			this.lbl_revisionNr.Name = "lbl_revisionNr";
			this.lbl_revisionNr.Size = new System.Drawing.Size(107, 13);
			this.lbl_revisionNr.TabIndex = 14;
			this.lbl_revisionNr.Text = "Revision Number:";
			// 
			// lbl_serNum
			// 
			this.lbl_serNum.AutoSize = true;
			this.lbl_serNum.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_serNum.Location = new System.Drawing.Point(73, 289);
			this.lbl_serNum.Name = "lbl_serNum";
			this.lbl_serNum.Size = new System.Drawing.Size(90, 13);
			this.lbl_serNum.TabIndex = 16;
			this.lbl_serNum.Text = "Serial Number:";
			// 
			// tabPageGeneral
			// 
			this.tabPageGeneral.Controls.Add(this.lbl_firmwareVer);
			this.tabPageGeneral.Controls.Add(this.lbl_firmwareVerHeader);
			this.tabPageGeneral.Controls.Add(this.pictureBox2);
			this.tabPageGeneral.Controls.Add(this.pictureBox1);
			this.tabPageGeneral.Controls.Add(this.pictureBox3);
			this.tabPageGeneral.Controls.Add(this.lbl_deviceAlias);
			this.tabPageGeneral.Controls.Add(this.lbl_deviceType);
			this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabPageGeneral.Name = "tabPageGeneral";
			this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageGeneral.Size = new System.Drawing.Size(583, 365);
			this.tabPageGeneral.TabIndex = 0;
			this.tabPageGeneral.Text = "General Information";
			this.tabPageGeneral.UseVisualStyleBackColor = true;
			// 
			// lbl_firmwareVer
			// 
			this.lbl_firmwareVer.Location = new System.Drawing.Point(223, 132);
			this.lbl_firmwareVer.Name = "lbl_firmwareVer";
			this.lbl_firmwareVer.ReadOnly = true;
			this.lbl_firmwareVer.Size = new System.Drawing.Size(142, 20);
			this.lbl_firmwareVer.TabIndex = 49;
			this.lbl_firmwareVer.Text = "....";
			this.lbl_firmwareVer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// lbl_firmwareVerHeader
			// 
			this.lbl_firmwareVerHeader.AutoSize = true;
			this.lbl_firmwareVerHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_firmwareVerHeader.Location = new System.Drawing.Point(111, 135);
			this.lbl_firmwareVerHeader.Name = "lbl_firmwareVerHeader";
			this.lbl_firmwareVerHeader.Size = new System.Drawing.Size(106, 13);
			this.lbl_firmwareVerHeader.TabIndex = 48;
			this.lbl_firmwareVerHeader.Text = "Firmware version:";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(6, 74);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(93, 35);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox2.TabIndex = 47;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(6, 6);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(93, 68);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 46;
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = global::Dorrevia.Toolbox.Properties.Resources.DorreviaLogo;
			this.pictureBox3.Location = new System.Drawing.Point(483, 6);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(94, 43);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox3.TabIndex = 44;
			this.pictureBox3.TabStop = false;
			// 
			// lbl_deviceAlias
			// 
			this.lbl_deviceAlias.Location = new System.Drawing.Point(115, 13);
			this.lbl_deviceAlias.Name = "lbl_deviceAlias";
			this.lbl_deviceAlias.Size = new System.Drawing.Size(362, 20);
			this.lbl_deviceAlias.TabIndex = 43;
			this.lbl_deviceAlias.Text = "...";
			this.lbl_deviceAlias.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbl_deviceType
			// 
			this.lbl_deviceType.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_deviceType.Location = new System.Drawing.Point(146, 48);
			this.lbl_deviceType.Name = "lbl_deviceType";
			this.lbl_deviceType.Size = new System.Drawing.Size(300, 61);
			this.lbl_deviceType.TabIndex = 42;
			this.lbl_deviceType.Text = "...";
			this.lbl_deviceType.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageGeneral);
			this.tabControl1.Controls.Add(this.tabPageServiceMode);
			this.tabControl1.Location = new System.Drawing.Point(12, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(591, 391);
			this.tabControl1.TabIndex = 30;
			// 
			// DeviceInfo500
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(615, 408);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DeviceInfo500";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Device Information";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DeviceInfo500_FormClosing);
			this.Load += new System.EventHandler(this.DeviceInfo500_Load);
			this.tabPageServiceMode.ResumeLayout(false);
			this.tabPageServiceMode.PerformLayout();
			this.tabPageGeneral.ResumeLayout(false);
			this.tabPageGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.TabPage tabPageServiceMode;
		private System.Windows.Forms.Button btn_updateDeviceInfo;
		private System.Windows.Forms.Button btn_applyChanges;
		private System.Windows.Forms.Label lbl_deviceTypeHeader;
		private System.Windows.Forms.TextBox tb_deviceType;
		private System.Windows.Forms.TextBox tb_manufactDevName;
		private System.Windows.Forms.TextBox tb_manufactHwVer;
		private System.Windows.Forms.TextBox tb_macAddress;
		private System.Windows.Forms.TextBox tb_manufactSwVer;
		private System.Windows.Forms.TextBox tb_hostName;
		private System.Windows.Forms.TextBox tb_vendorId;
		private System.Windows.Forms.TextBox tb_nodeId;
		private System.Windows.Forms.TextBox tb_productCode;
		private System.Windows.Forms.TextBox tb_serNum;
		private System.Windows.Forms.TextBox tb_revisionNr;
		private System.Windows.Forms.Button btn_toggleServiceMode;
		private System.Windows.Forms.Label lbl_devName;
		private System.Windows.Forms.Label lbl_serviceMode;
		private System.Windows.Forms.Button btn_changeId;
		private System.Windows.Forms.Label lbl_hwVer;
		private System.Windows.Forms.Label lbl_manufactSwVer;
		private System.Windows.Forms.Label lbl_macAddress;
		private System.Windows.Forms.Label lbl_vendorId;
		private System.Windows.Forms.Label lbl_hostName;
		private System.Windows.Forms.Label lbl_productCode;
		private System.Windows.Forms.Label lbl_nodeId;
		private System.Windows.Forms.Label lbl_revisionNr;
		private System.Windows.Forms.Label lbl_serNum;
		private System.Windows.Forms.TabPage tabPageGeneral;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TextBox lbl_firmwareVer;
		private System.Windows.Forms.Label lbl_firmwareVerHeader;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Label lbl_deviceAlias;
		private System.Windows.Forms.Label lbl_deviceType;
	}
}
