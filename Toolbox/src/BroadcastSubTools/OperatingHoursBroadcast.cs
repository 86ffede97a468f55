/*
 * Reads the operating hours of the visible online devices and lists them, one row per device. A
 * click on "Read all" snapshots those devices ordered by ID, disables the button and clears the
 * list, then calls ReadOperatingHours on a pool thread. For each device, FindOperatingHours picks
 * the parameter to read, the value is read synchronously, and the result is turned into text. The
 * finished dictionary is then written to the list view on the UI thread, where the button is
 * enabled again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.BroadcastSubTools
{
    /// <summary>
    /// Reads the operating hours of all online devices in one go: each device's parameter named
    /// "Operating hours" in its device description is read from the device and listed.
    /// </summary>
    internal class OperatingHoursBroadcast : ExtensionForm
    {
        /// <summary>
        /// Lower case is fine because matching ignores case and looks for a substring, so "Total
        /// operating hours" also matches.
        /// </summary>
        private const string OPERATING_HOURS_NAME = "operating hours";

        public OperatingHoursBroadcast()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The operating hours parameter of a device, or null when its description has none.
        /// </summary>
        internal static ODEBasic FindOperatingHours(Device device)
        {
            // The first parameter in Parameters order whose Name or Description contains the text
            // wins; a null Name or Description is skipped rather than compared.
            return device.Parameters.FirstOrDefault(ode =>
                (ode.Name != null && ode.Name.IndexOf(OPERATING_HOURS_NAME, StringComparison.OrdinalIgnoreCase) >= 0)
                || (ode.Description != null && ode.Description.IndexOf(OPERATING_HOURS_NAME, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// Reads the operating hours of every online device; the text per device is the value
        /// read, or why there is none.
        /// </summary>
        internal static Dictionary<Device, string> ReadOperatingHours(IEnumerable<Device> devices)
        {
            // Add throws on a duplicate key, so the same device must not appear twice in the
            // input.
            Dictionary<Device, string> result = new Dictionary<Device, string>();

            foreach (Device device in devices)
            {
                ODEBasic ode = FindOperatingHours(device);
                if (ode == null)
                {
                    result.Add(device, "not available");
                    continue;
                }

                object value;
                // ReadSync blocks until the device answers, which is why this loop runs on the
                // worker thread; an error code of 0 means success.
                uint errorCode = device.ReadSync(ode.Multiplexer, out value);
                // A scaled entry shows ScaledValueObj and any other entry shows the raw value,
                // followed by the unit. For example, 1234 with unit "h" gives "1234 h", and Trim
                // removes the trailing space when the unit is empty. A nonzero error code such as
                // 0x1F gives "read error 0x0000001F".
                result.Add(device, errorCode == 0
                    ? string.Format("{0} {1}", ode.IsScaled ? ode.ScaledValueObj : value, ode.Unit).Trim()
                    : string.Format("read error 0x{0:X8}", errorCode));
            }

            return result;
        }

        private void btn_read_Click(object sender, EventArgs e)
        {
            // The device list is built on the UI thread before the work is queued, so devices that
            // change afterwards do not affect this read.
            List<Device> devices = DeviceManager.Instance.OnlineDevices.Where(d => d.Visible).OrderBy(d => d.ID).ToList();
            // Disabling the button prevents a second, overlapping read; it is only enabled again
            // inside the BeginInvoke callback.
            btn_read.Enabled = false;
            lv_devices.Items.Clear();

            ThreadPool.QueueUserWorkItem(o =>
            {
                Dictionary<Device, string> hours = ReadOperatingHours(devices);

                // If the form was closed during the read, the results are dropped, because calling
                // BeginInvoke on a disposed form would throw.
                if (IsDisposed)
                    { return; }

                // List view items may only be changed on the UI thread, so the rows are added
                // through BeginInvoke.
                BeginInvoke((MethodInvoker)delegate
                {
                    foreach (var entry in hours)
                        { lv_devices.Items.Add(new ListViewItem(new[] { entry.Key.ToString(), entry.Value })); }
                    btn_read.Enabled = true;
                    // The count includes devices with no matching parameter or with a read error,
                    // since every device gets exactly one entry.
                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "Operating hours read from {0} device(s).", hours.Count);
                });
            });
        }

        #region ExtensionForm Interface

        protected override string HelpKeyword
        {
            get { return "Operating Hours Broadcast"; }
        }

        protected override string HelpNamespace
        {
            get { return "Help\\Toolbox.chm"; }
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.SetShowHelp(this, true);
        }

        public override InternalExtensionState CaptureInternalState()
        {
            return EmptyExtensionState.Instance;
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lv_devices = new System.Windows.Forms.ListView();
            this.col_device = new System.Windows.Forms.ColumnHeader();
            this.col_hours = new System.Windows.Forms.ColumnHeader();
            this.btn_read = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lv_devices
            //
            this.lv_devices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.col_device,
            this.col_hours});
            this.lv_devices.FullRowSelect = true;
            this.lv_devices.Location = new System.Drawing.Point(12, 12);
            this.lv_devices.Name = "lv_devices";
            this.lv_devices.Size = new System.Drawing.Size(360, 200);
            this.lv_devices.TabIndex = 0;
            this.lv_devices.View = System.Windows.Forms.View.Details;
            this.col_device.Text = "Device";
            this.col_device.Width = 180;
            this.col_hours.Text = "Operating hours";
            this.col_hours.Width = 160;
            //
            // btn_read
            //
            this.btn_read.Location = new System.Drawing.Point(272, 220);
            this.btn_read.Name = "btn_read";
            this.btn_read.Size = new System.Drawing.Size(100, 23);
            this.btn_read.TabIndex = 1;
            this.btn_read.Text = "Read all";
            this.btn_read.Click += new System.EventHandler(this.btn_read_Click);
            //
            // OperatingHoursBroadcast
            //
            this.ClientSize = new System.Drawing.Size(384, 255);
            this.Controls.Add(this.btn_read);
            this.Controls.Add(this.lv_devices);
            this.Name = "OperatingHoursBroadcast";
            this.Text = "Operating Hours Broadcast";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView lv_devices;
        private System.Windows.Forms.ColumnHeader col_device;
        private System.Windows.Forms.ColumnHeader col_hours;
        private System.Windows.Forms.Button btn_read;

        #endregion
    }
}
