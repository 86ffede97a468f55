using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.ScopePrototype
{
    /// <summary>
    /// Companion window of the Scope for multi trace: the checked devices are traced together
    /// with the scope's own device (MainDevice, always checked), and the trace held by a chosen
    /// device can be shown in the scope.
    /// </summary>
    internal class MultitraceForm : Form
    {
        private CheckedListBox clb_devices;
        private Button btn_display;
        private Device m_mainDevice;

        public MultitraceForm()
        {
            this.clb_devices = new CheckedListBox();
            this.btn_display = new Button();
            this.SuspendLayout();

            this.clb_devices.Location = new Point(12, 12);
            this.clb_devices.Size = new Size(240, 184);
            this.clb_devices.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.clb_devices.CheckOnClick = true;
            this.clb_devices.ItemCheck += new ItemCheckEventHandler(this.clb_devices_ItemCheck);

            this.btn_display.Text = "Display trace";
            this.btn_display.Location = new Point(152, 204);
            this.btn_display.Size = new Size(100, 23);
            this.btn_display.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btn_display.Click += new EventHandler(this.btn_display_Click);

            this.ClientSize = new Size(264, 239);
            this.Controls.Add(this.clb_devices);
            this.Controls.Add(this.btn_display);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);

            this.Load += new EventHandler(this.MultitraceForm_Load);
            this.FormClosed += new FormClosedEventHandler(this.MultitraceForm_FormClosed);
        }

        /// <summary>
        /// The scope's own device; it is always part of the trace.
        /// </summary>
        public Device MainDevice
        {
            get { return m_mainDevice; }
            set { m_mainDevice = value; }
        }

        public ScopePrototypeSubtool ScopeSubtool { get; set; }

        /// <summary>
        /// The devices to trace: the checked ones, the main device included.
        /// </summary>
        public IEnumerable<Device> ActiveDevices
        {
            get
            {
                List<Device> devices = new List<Device>();
                Action read = () => devices.AddRange(this.clb_devices.CheckedItems.Cast<Device>());
                if (this.InvokeRequired)
                    this.Invoke(read);
                else
                    read();
                return devices;
            }
        }

        private void MultitraceForm_Load(object sender, EventArgs e)
        {
            FillDevices();
            DeviceManager.Instance.DeviceAdded += new DeviceManager.DeviceAddedEventHandler(Instance_DeviceListChanged);
            DeviceManager.Instance.DeviceRemoved += new DeviceManager.DeviceRemovedEventHandler(Instance_DeviceListChanged);
        }

        private void MultitraceForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            DeviceManager.Instance.DeviceAdded -= new DeviceManager.DeviceAddedEventHandler(Instance_DeviceListChanged);
            DeviceManager.Instance.DeviceRemoved -= new DeviceManager.DeviceRemovedEventHandler(Instance_DeviceListChanged);
        }

        private void Instance_DeviceListChanged(object sender, DeviceManager.DeviceEventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.BeginInvoke((MethodInvoker)FillDevices);
        }

        /// <summary>
        /// Lists all devices; the ones checked before stay checked.
        /// </summary>
        private void FillDevices()
        {
            HashSet<Device> checkedDevices = new HashSet<Device>(this.clb_devices.CheckedItems.Cast<Device>());
            this.clb_devices.Items.Clear();
            foreach (Device device in DeviceManager.Instance.Devices)
            {
                this.clb_devices.Items.Add(device, device == m_mainDevice || checkedDevices.Contains(device));
            }
        }

        private void clb_devices_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // The scope's own device cannot be left out.
            if (this.clb_devices.Items[e.Index] == m_mainDevice)
                e.NewValue = CheckState.Checked;
        }

        private void btn_display_Click(object sender, EventArgs e)
        {
            Device device = this.clb_devices.SelectedItem as Device;
            if (device == null || this.ScopeSubtool == null)
                return;
            ScopePrototypeSubtool scope = this.ScopeSubtool;
            // Reading the data from the device takes a while; the scope redraws on its own thread.
            ThreadPool.QueueUserWorkItem(o => scope.DisplayData(device));
        }
    }
}
