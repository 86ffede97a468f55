/*
 * Shows a read-only window with one device's type, CAN ID, firmware version, product code and
 * product description, keeping at most one window open per device. ShowInfo looks the device up in
 * a static dictionary. If a window for it is open, that window is reused; otherwise a new one is
 * created, filled through the write-only Device property, registered for removal on close, and
 * shown owned by the main form. In both cases the window is activated if it lacks focus.
 */
using Dorrevia.Toolbox.BusinessLogic;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.Dialogs
{
	/// <summary>
	/// A form that will show info of a specific device
	/// </summary>
	internal class DeviceInfo : Form
	{
		#region "fields"

		/// <summary>
		/// Maps each device to its open window. An entry lives from creation until that window's
		/// FormClosed fires, so a second ShowInfo call for the same device brings the existing
		/// window forward instead of opening another one.
		/// </summary>
		private static Dictionary<Device, DeviceInfo> m_openInfos = new Dictionary<Device, DeviceInfo>();

		#endregion

		#region "Initialization"

		/// <summary>
		/// Shows info about a specific device in a new <see cref="DeviceInfo"/> form
		/// </summary>
		/// <param name="device"></param>
		/// <param name="parentForm"></param>
		public static void ShowInfo(Device device, MainForm parentForm)
		{
			DeviceInfo info;
			if (m_openInfos.ContainsKey(device))
				info = m_openInfos[device];
			else
			{
				// The object initializer runs the Device setter after the constructor's
				// InitializeComponent, so the text boxes already exist when they are filled.
				info = new DeviceInfo() { Device = device };
				// Removing the entry on close lets a later ShowInfo call for this device build a
				// fresh window instead of returning a closed form.
				info.FormClosed += delegate(object sender, FormClosedEventArgs e) { m_openInfos.Remove(device); };
				m_openInfos.Add(device, info);

				info.Show(parentForm);
			}

			// This also runs for a newly shown window, bringing it to the front of the owner.
			if (! info.Focused)
				info.Activate();
		}

		/// <summary>
		/// Create a new instance of <see cref="DeviceInfo"/>
		/// </summary>
		public DeviceInfo()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Set the device to be used in the <see cref="DeviceInfo"/>
		/// </summary>
		private Device Device
		{
			set
			{
				// The title repeats the type and ID, for example "Device Information - X [ID=5]"
				// for a device of type X with ID 5.
				Text = string.Format("Device Information - {0} [ID={1}]", value.DeviceType.ToString(), value.ID);

				lbl_canId.Text = value.ID.ToString();
				lbl_deviceType.Text = value.DeviceType.ToString();
				lbl_firmwareVer.Text = value.FirmwareVersion.VersionString;
				lbl_productCode.Text = value.FirmwareVersion.ApplicationTypeCode.ToString();
				lbl_productDescription.Text = value.FirmwareVersion.ApplicationTypeName;
			}
		}

		#endregion

		#region "FormUI"

		/// <summary>
		/// Dispose this instance of <see cref="DeviceInfo"/>
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
        }

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbl_deviceTypeHeader = new System.Windows.Forms.Label();
			this.lbl_deviceType = new System.Windows.Forms.TextBox();
			this.lbl_firmwareVerHeader = new System.Windows.Forms.Label();
			this.lbl_firmwareVer = new System.Windows.Forms.TextBox();
			this.lbl_canId = new System.Windows.Forms.TextBox();
			this.lbl_canIdHeader = new System.Windows.Forms.Label();
			this.lbl_productCode = new System.Windows.Forms.TextBox();
			this.lbl_productCodeHeader = new System.Windows.Forms.Label();
			this.lbl_productDescription = new System.Windows.Forms.TextBox();
			this.lbl_productDescriptionHeader = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lbl_deviceTypeHeader
			// 
			this.lbl_deviceTypeHeader.AutoSize = true;
			this.lbl_deviceTypeHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_deviceTypeHeader.Location = new System.Drawing.Point(12, 29);
			this.lbl_deviceTypeHeader.Name = "lbl_deviceTypeHeader";
			this.lbl_deviceTypeHeader.Size = new System.Drawing.Size(79, 13);
			this.lbl_deviceTypeHeader.TabIndex = 0;
			this.lbl_deviceTypeHeader.Text = "Device type:";
			// 
			// lbl_deviceType
			// 
			this.lbl_deviceType.Location = new System.Drawing.Point(139, 29);
			this.lbl_deviceType.Name = "lbl_deviceType";
			this.lbl_deviceType.ReadOnly = true;
			this.lbl_deviceType.Size = new System.Drawing.Size(239, 20);
			this.lbl_deviceType.TabIndex = 1;
			this.lbl_deviceType.Text = "....";
			this.lbl_deviceType.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// lbl_firmwareVerHeader
			// 
			this.lbl_firmwareVerHeader.AutoSize = true;
			this.lbl_firmwareVerHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_firmwareVerHeader.Location = new System.Drawing.Point(12, 89);
			this.lbl_firmwareVerHeader.Name = "lbl_firmwareVerHeader";
			this.lbl_firmwareVerHeader.Size = new System.Drawing.Size(106, 13);
			this.lbl_firmwareVerHeader.TabIndex = 2;
			this.lbl_firmwareVerHeader.Text = "Firmware version:";
			// 
			// lbl_firmwareVer
			// 
			this.lbl_firmwareVer.Location = new System.Drawing.Point(139, 89);
			this.lbl_firmwareVer.Name = "lbl_firmwareVer";
			this.lbl_firmwareVer.ReadOnly = true;
			this.lbl_firmwareVer.Size = new System.Drawing.Size(239, 20);
			this.lbl_firmwareVer.TabIndex = 3;
			this.lbl_firmwareVer.Text = "....";
			this.lbl_firmwareVer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// lbl_canId
			// 
			this.lbl_canId.Location = new System.Drawing.Point(139, 59);
			this.lbl_canId.Name = "lbl_canId";
			this.lbl_canId.ReadOnly = true;
			this.lbl_canId.Size = new System.Drawing.Size(239, 20);
			this.lbl_canId.TabIndex = 5;
			this.lbl_canId.Text = "....";
			this.lbl_canId.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// lbl_canIdHeader
			// 
			this.lbl_canIdHeader.AutoSize = true;
			this.lbl_canIdHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_canIdHeader.Location = new System.Drawing.Point(12, 59);
			this.lbl_canIdHeader.Name = "lbl_canIdHeader";
			this.lbl_canIdHeader.Size = new System.Drawing.Size(53, 13);
			this.lbl_canIdHeader.TabIndex = 4;
			this.lbl_canIdHeader.Text = "CAN ID:";
			// 
			// lbl_productCode
			// 
			this.lbl_productCode.Location = new System.Drawing.Point(139, 120);
			this.lbl_productCode.Name = "lbl_productCode";
			this.lbl_productCode.ReadOnly = true;
			this.lbl_productCode.Size = new System.Drawing.Size(239, 20);
			this.lbl_productCode.TabIndex = 7;
			this.lbl_productCode.Text = "....";
			this.lbl_productCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// lbl_productCodeHeader
			// 
			this.lbl_productCodeHeader.AutoSize = true;
			this.lbl_productCodeHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_productCodeHeader.Location = new System.Drawing.Point(12, 120);
			this.lbl_productCodeHeader.Name = "lbl_productCodeHeader";
			this.lbl_productCodeHeader.Size = new System.Drawing.Size(87, 13);
			this.lbl_productCodeHeader.TabIndex = 6;
			this.lbl_productCodeHeader.Text = "Product code:";
			// 
			// lbl_productDescription
			// 
			this.lbl_productDescription.Location = new System.Drawing.Point(139, 149);
			this.lbl_productDescription.Name = "lbl_productDescription";
			this.lbl_productDescription.ReadOnly = true;
			this.lbl_productDescription.Size = new System.Drawing.Size(239, 20);
			this.lbl_productDescription.TabIndex = 9;
			this.lbl_productDescription.Text = "....";
			this.lbl_productDescription.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// lbl_productDescriptionHeader
			// 
			this.lbl_productDescriptionHeader.AutoSize = true;
			this.lbl_productDescriptionHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_productDescriptionHeader.Location = new System.Drawing.Point(12, 152);
			this.lbl_productDescriptionHeader.Name = "lbl_productDescriptionHeader";
			this.lbl_productDescriptionHeader.Size = new System.Drawing.Size(121, 13);
			this.lbl_productDescriptionHeader.TabIndex = 8;
			this.lbl_productDescriptionHeader.Text = "Product description:";
			// 
			// DeviceInfo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(390, 192);
			this.Controls.Add(this.lbl_productDescription);
			this.Controls.Add(this.lbl_productDescriptionHeader);
			this.Controls.Add(this.lbl_productCode);
			this.Controls.Add(this.lbl_productCodeHeader);
			this.Controls.Add(this.lbl_canId);
			this.Controls.Add(this.lbl_canIdHeader);
			this.Controls.Add(this.lbl_firmwareVer);
			this.Controls.Add(this.lbl_firmwareVerHeader);
			this.Controls.Add(this.lbl_deviceType);
			this.Controls.Add(this.lbl_deviceTypeHeader);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DeviceInfo";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Device Info";
			this.ResumeLayout(false);
			this.PerformLayout();

        }


		#endregion

		#endregion

		#region FormFields

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lbl_deviceTypeHeader;
		private System.Windows.Forms.TextBox lbl_deviceType;
		private System.Windows.Forms.Label lbl_firmwareVerHeader;
		private System.Windows.Forms.TextBox lbl_firmwareVer;
		private System.Windows.Forms.TextBox lbl_canId;
		private System.Windows.Forms.Label lbl_canIdHeader;
		private System.Windows.Forms.TextBox lbl_productCode;
		private System.Windows.Forms.Label lbl_productCodeHeader;
		private System.Windows.Forms.TextBox lbl_productDescription;
		private System.Windows.Forms.Label lbl_productDescriptionHeader;
		#endregion
	}
}
