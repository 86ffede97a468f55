/*
 * A dialog that shows what is known about one device and, on its service tab, switches the device
 * into or out of service mode, reads its identity data and assigns a new node ID through the
 * device's TFTP helper. Slow device calls run on thread-pool threads, and their results go back to
 * the form's controls through BeginInvoke. Device must be set before the form loads, because the
 * Load handler reads it. While service mode is on or a switch is running, the form refuses to
 * close, and a static table tracks the open dialog for each device.
 */
using System;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using Dorrevia.Toolbox.Dialogs;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Properties;
using Dorrevia.Toolbox.BusinessLogic.EPL;

namespace Dorrevia.Toolbox.Dialogs
{
	internal partial class DeviceInfo500 : Form
	{
		private Device m_device = null;
		/// <summary>
		/// A null value is ignored and the previous device stays. Otherwise the setter also looks
		/// up the TFTP helper, the topology singleton and the device's topology node, which is null
		/// if no network scan has found the device.
		/// </summary>
		public Device Device
		{
			get => m_device;
			set
			{
				if (value == null)
					return;
				m_device = value;
				m_tftpHelper = TftpHelper.GetTftpHelper(Device);
				m_networkTopology = EplNetworkTopology.instance;
				m_trgNode = m_networkTopology.GetNode(Device);
			}
		}
		private TftpHelper m_tftpHelper;
		public MainForm parentForm = null;

		EplNetworkTopology m_networkTopology = null;
		EplNode m_trgNode = null;

		private bool m_serviceMode = false;
		/// <summary>
		/// The setter also updates the toggle button's caption, so it must run on the UI thread.
		/// </summary>
		public bool ServiceMode
		{
			get
			{
				return m_serviceMode;
			}
			private set
			{
				m_serviceMode = value;
				btn_toggleServiceMode.Text = m_serviceMode ? "Exit Service Mode" : "Enter Service Mode";
			}
		}

		/// <summary>
		/// Set when a mode switch starts and cleared in the UI callback when it ends, so
		/// FormClosing can refuse to close during a switch.
		/// </summary>
		public bool ModeChanging { get; private set; } = false;

		public DeviceInfo500()
		{
			InitializeComponent();
		}

		void ReadInfoFromDevice()
		{
			if (ServiceMode == false)
				MessageBox.Show("You have to go into service mode in order to read the information from the device.");

			// The buttons stay disabled while the worker runs, so no second request can overlap;
			// both result branches enable them again.
			Cursor = Cursors.WaitCursor;
			btn_toggleServiceMode.Enabled = false;
			btn_updateDeviceInfo.Enabled = false;
			btn_changeId.Enabled = false;

			ThreadPool.QueueUserWorkItem(o =>
			{
				if (m_tftpHelper.GetDeviceInfo(out BusinessLogic.EPL.DeviceInfo deviceInfo))
				{
					BeginInvoke(new MethodInvoker(() =>
					{
						Cursor = Cursors.Default;
						btn_toggleServiceMode.Enabled = true;
						// Reading and changing the ID stay available only while the device is in
						// service mode.
						btn_updateDeviceInfo.Enabled = ServiceMode;
						btn_changeId.Enabled = ServiceMode;

						tb_deviceType.Text = deviceInfo.deviceType.ToString();
						tb_nodeId.Text = deviceInfo.nodeId.ToString();
						// Text fields arrive as byte arrays and are decoded as UTF-8.
						tb_manufactDevName.Text = Encoding.UTF8.GetString(deviceInfo.manufactDevName);
						tb_hostName.Text = Encoding.UTF8.GetString(deviceInfo.hostName);
						tb_vendorId.Text = deviceInfo.vendorId.ToString();
						tb_revisionNr.Text = deviceInfo.revisionNr.ToString();
						tb_serNum.Text = deviceInfo.serialNr.ToString();
						tb_manufactHwVer.Text = Encoding.UTF8.GetString(deviceInfo.manufactHwVers);
						tb_manufactSwVer.Text = Encoding.UTF8.GetString(deviceInfo.manufactSwVers);
						tb_productCode.Text = deviceInfo.productCode.ToString();
						// Each MAC byte becomes two uppercase hex digits, joined by hyphens; for
						// example, bytes 0, 26, 43 give "00-1A-2B".
						tb_macAddress.Text = string.Join("-", new List<string>(
												 from b in deviceInfo.macAddress
													 select $"{b:X2}")
													 .ToArray());
					}));
				}
				else
				{
					BeginInvoke(new MethodInvoker(() =>
					{
						Cursor = Cursors.Default;
						btn_toggleServiceMode.Enabled = true;
						btn_updateDeviceInfo.Enabled = ServiceMode;
						btn_changeId.Enabled = ServiceMode;
						MessageBox.Show("Error acquiring the device information. Please check if the device is connected properly and if the firewall on your system is allowing the access to the device.", "Device Information",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}));
				}
			});
		}

		void DisplayInfo()
		{
			lbl_deviceAlias.Text = m_device.ToString() + ":";
			// Only three product families have a picture, and any other family leaves pictureBox1
			// empty.
			switch (ApplicationTypes.ProductFamily(m_device.FirmwareVersion.ApplicationTypeCode))
			{
				case ApplicationTypes.ISD:
					pictureBox1.Image = Resources.ISD510_180x130;
					break;
				case ApplicationTypes.SAB:
					pictureBox1.Image = Resources.SAB_180x130;
					break;
				case ApplicationTypes.DSD:
					pictureBox1.Image = Resources.DSD_180x130;
					break;
			}
			lbl_deviceType.Text = m_device.FirmwareVersion.ApplicationTypeName;

			// The firmware version is fetched again only when the device is online and its stored
			// version is not fully valid.
			if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online &&
				!Device.FirmwareVersion.IsFullValid)
				Device.FirmwareVersion.UpdateFromDevice(Device, false);
			lbl_firmwareVer.Text = m_device.FirmwareVersion.VersionString;

			// With cyclic communication, the toggle button is disabled, so service mode cannot be
			// started from this dialog.
			if (BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
			{
				btn_toggleServiceMode.Enabled = false;
				lbl_serviceMode.Text = "Not available in cyclic mode";
			}
		}

		private void btn_toggleServiceMode_Click(object sender, EventArgs e)
		{
			if (m_trgNode == null)
			{
				MessageBox.Show("In order to put the device in service mode, first it is necessary finding it through a network scan",
					"Device information.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			ModeChanging = true;

			Cursor = Cursors.WaitCursor;
			btn_toggleServiceMode.Enabled = false;
			btn_updateDeviceInfo.Enabled = false;
			btn_changeId.Enabled = false;
			ThreadPool.QueueUserWorkItem(o =>
			{
				bool success = false;
				if (m_networkTopology == null)
				{
					success = false;
					using (DeviceSearchForm form = new DeviceSearchForm())
					{
						ThreadPool.QueueUserWorkItem(p =>
						{
							m_networkTopology.DetermineNetworkTopology(form.UpdateState);
							success = true;
						});
						Invoke(new MethodInvoker(() =>
						{
							_ = form.ShowDialog(this);
						}));
					}
				}
				else
					success = true;
				// Polls every 5 ms until the topology step reports success.
				while (!success)
					System.Threading.Thread.Sleep(5);

				// Entering: with no parent node, the decentral call is used; otherwise the central
				// call gets the parent's MAC. The loop then calls SetServiceMode(false)
				// relativeIndex minus one times, for example twice for index 3.
				if (ServiceMode == false)
				{
					if (m_trgNode.parent == null)
					{
						_ = m_tftpHelper.SetServiceModeDecentral(false);
						_ = m_tftpHelper.SetServiceMode(true);
					}
					else
					{
						_ = m_tftpHelper.SetServiceModeCentral(false, m_trgNode.parent.devInfo.macAddress);
						_ = m_tftpHelper.SetServiceMode(true, m_trgNode.parent.devInfo.macAddress);
					}

					for (int i = m_trgNode.relativeIndex; i > 1; i--)
						_ = m_tftpHelper.SetServiceMode(false);
				}
				else
				{
					// Exiting: SetServiceMode(false) runs at least once and repeats as long as
					// GetDeviceInfo still succeeds. The decentral or central setting is then
					// restored.
					do
						_ = m_tftpHelper.SetServiceMode(false);
					while (m_tftpHelper.GetDeviceInfo(out _));

					if (m_trgNode.parent == null)
						_ = m_tftpHelper.SetServiceModeDecentral(true);
					else
						_ = m_tftpHelper.SetServiceModeCentral(true, m_trgNode.parent.devInfo.macAddress);
				}

				BeginInvoke(new MethodInvoker(() =>
				{
					Cursor = Cursors.Default;
					btn_toggleServiceMode.Enabled = true;
					// The helper's return values are discarded, and the flag is flipped whatever
					// they were.
					ServiceMode = !ServiceMode;
					lbl_serviceMode.Text = ServiceMode ? "Service Mode" : string.Empty;
					btn_updateDeviceInfo.Enabled = ServiceMode;
					btn_changeId.Enabled = ServiceMode;
					ModeChanging = false;
				}));
			});
		}

		private void btn_updateDeviceInfo_Click(object sender, EventArgs e)
		{
			ReadInfoFromDevice();
		}

		private void DeviceInfo500_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancelling keeps the dialog open until service mode has been left and no switch is
			// running.
			if (ServiceMode || ModeChanging)
			{
				MessageBox.Show("Before closing the information window, you have to exit service mode on the device");
				e.Cancel = true;
			}
		}

		private void btn_changeId_Click(object sender, EventArgs e)
		{
			// Only the text box changes here: it turns bold italic and the Apply button appears.
			// The device is written only when Apply is pressed.
			using (SetOfflineId f = new SetOfflineId())
			{
				f.Text = "Change device ID";
				f.Device = Device;
				if (f.ShowDialog() == DialogResult.OK)
				{
					ushort newId = f.ChosenId;
					tb_nodeId.Text = newId.ToString();
					tb_nodeId.Font = new System.Drawing.Font(tb_nodeId.Font, System.Drawing.FontStyle.Italic|System.Drawing.FontStyle.Bold); ;
					btn_applyChanges.Visible = true;
					btn_applyChanges.Enabled = true;
				}
			}
		}

		private void btn_applyChanges_Click(object sender, EventArgs e)
		{
			// Convert.ToByte throws on non-numeric text or on values above 255.
			if (m_tftpHelper.AssignId(Convert.ToByte(tb_nodeId.Text)))
			{
				tb_nodeId.Font = new System.Drawing.Font(tb_nodeId.Font, System.Drawing.FontStyle.Regular);
				btn_applyChanges.Visible = false;
				btn_applyChanges.Enabled = false;
				string msg = $"The node ID {tb_nodeId.Text} has been successfully set on {Device.ToString()}. You have to power-cycle the device before the changes take place. You also have to change the ID of the device in the Toolbox.";
				string msgTitle = "Assign ID";
				MessageBox.Show(msg, msgTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
				MessageBox.Show($"Error setting the node ID {tb_nodeId.Text} on {Device.ToString()}", "Assign ID", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void DeviceInfo500_Load(object sender, EventArgs e)
		{
			// Reads m_device, so Device must be assigned before the form is shown.
			DisplayInfo();
		}

		/// <summary>
		/// Maps each device to its open dialog. The FormClosed handler removes the entry, so the
		/// next ShowInfo call creates a new form.
		/// </summary>
		private static Dictionary<Device, DeviceInfo500> m_openInfos = new Dictionary<Device, DeviceInfo500>();
		public static void ShowInfo(Device device, MainForm parentForm)
		{
			DeviceInfo500 form;
			if (m_openInfos.ContainsKey(device))
				form = m_openInfos[device];
			else
			{
				form = new DeviceInfo500 { Device = device };
				form.FormClosed += (sender, e) => m_openInfos.Remove(device);
				m_openInfos.Add(device, form);
				// ShowDialog is modal and does not return until the dialog closes.
				form.ShowDialog(parentForm);
			}
			if (!form.Focused)
				form.Activate();
		}
	}
}
