/*
 * Window that updates the firmware of several devices with one package. OpenFile parses a zip into
 * the loaded image and FillDevices lists the online devices of that package's device type, all
 * checked. StartUpdate checks its preconditions, then passes the image and a snapshot of the
 * checked devices to FirmwareDownload.DownloadFirmware on a pool thread, and writes the result to
 * the output. While the download runs, FirmwareDownload.CurrentState raises StateChanged events,
 * which the form moves onto the UI thread to fill in the State column of the matching row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.FirmwareDownload;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.BroadcastSubTools
{
    /// <summary>
    /// Updates the firmware of several devices in one go: a firmware package is opened, the
    /// online devices of the package's device type are listed, and the checked ones are updated
    /// one after the other by the firmware download.
    /// </summary>
    internal class FirmwareUpdateBroadcast : ExtensionForm
    {
        private FirmwareImage m_loadedImage;

        public FirmwareUpdateBroadcast()
        {
            InitializeComponent();
            FirmwareDownload.CurrentState.StateChanged += CurrentState_StateChanged;
            // Removing the handler on close keeps the shared download state from calling back into
            // a closed form.
            this.FormClosed += (sender, e) => FirmwareDownload.CurrentState.StateChanged -= CurrentState_StateChanged;
        }

        /// <summary>
        /// Opens a firmware package; false when it cannot be parsed.
        /// </summary>
        internal bool OpenFile(string filename)
        {
            FirmwareImage image;
            // A failed parse and a null image are both rejected; the previously loaded image and
            // the device list then stay as they were.
            if (!FirmwareIO.ParseZipFile(filename, out image) || image == null)
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "The firmware package \"{0}\" could not be read.", filename);
                return false;
            }

            m_loadedImage = image;
            tb_file.Text = filename;
            lbl_image.Text = string.Format("{0} {1}", image.FirmwareVersion.DeviceType, image.Version);
            FillDevices();
            return true;
        }

        /// <summary>
        /// Lists the online devices the loaded package is meant for, all checked.
        /// </summary>
        private void FillDevices()
        {
            // Clears first so that a refresh or a newly opened package replaces the list; with no
            // package loaded, the list stays empty.
            lv_devices.Items.Clear();
            if (m_loadedImage == null)
                { return; }

            foreach (Device device in DeviceManager.Instance.OnlineDevices
                                        .Where(d => d.DeviceType == m_loadedImage.FirmwareVersion.DeviceType)
                                        .OrderBy(d => d.ID))
            {
                ListViewItem item = new ListViewItem(new[] { device.ToString(), device.FirmwareVersion.VersionString, string.Empty });
                // The Device kept in Tag is what SelectedDevices returns and what the state
                // handler compares against.
                item.Tag = device;
                item.Checked = true;
                lv_devices.Items.Add(item);
            }
        }

        internal IEnumerable<Device> SelectedDevices
        {
            // Lazy: each enumeration reads the current check marks.
            get { return lv_devices.CheckedItems.Cast<ListViewItem>().Select(item => (Device)item.Tag); }
        }

        /// <summary>
        /// Starts the update of the checked devices on a pool thread; the result is written to
        /// the output.
        /// </summary>
        internal bool StartUpdate()
        {
            string message;
            // Snapshot taken on the UI thread, so checking or unchecking rows during the update
            // does not change the device set.
            Device[] devices = SelectedDevices.ToArray();

            // Nothing loaded or nothing checked returns false without writing any output.
            if (m_loadedImage == null || devices.Length == 0)
                { return false; }

            if (!BusManager.Instance.StateSupportsFirmwareDownload(out message))
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, message);
                return false;
            }

            if (FirmwareDownload.DownloadProcessing)
            {
                StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, "A firmware update is already running.");
                return false;
            }

            // Copied to a local so that opening another package during the update does not change
            // the image being downloaded.
            FirmwareImage image = m_loadedImage;
            btn_update.Enabled = false;
            ThreadPool.QueueUserWorkItem(o =>
            {
                FirmwareDownloadResult result = FirmwareDownload.DownloadFirmware(image, devices);
                StandardOutput.WriteLine(
                    result.ResultCode == FirmwareDownloadResult.FirmwareDownloadResultCode.Success ? OutputType.Information : OutputType.Error,
                    LoggingLevel.HighLevel, "Multi-device firmware update finished: {0}{1}.", result.ResultCode,
                    result.Device == null ? string.Empty : " (" + result.Device.ToString() + ")");

                // The button stays disabled until the work item ends; BeginInvoke moves
                // re-enabling it onto the UI thread.
                if (!IsDisposed)
                    { BeginInvoke((MethodInvoker)delegate { btn_update.Enabled = true; }); }
            });

            return true;
        }

        /// <summary>
        /// Can be raised on the download thread. The handler ignores the event once the form is
        /// disposed; otherwise it re-posts itself to the UI thread and returns.
        /// </summary>
        private void CurrentState_StateChanged(object sender, FirmwareDownloadState.FirmwareDownloadStateEventArgs e)
        {
            if (IsDisposed)
                { return; }

            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => CurrentState_StateChanged(sender, e)));
                return;
            }

            foreach (ListViewItem item in lv_devices.Items)
            {
                // Tag is object, so == compares references: only the same Device instance that was
                // listed matches.
                if (item.Tag == e.Device)
                {
                    // Progress up to 1.0 is shown as a percentage, e.g. 0.456 gives "Operation
                    // (46%)"; above 1.0 only the operation text appears.
                    item.SubItems[2].Text = e.Progress <= 1.0
                        ? string.Format("{0} ({1:0}%)", e.Operation, e.Progress * 100.0)
                        : e.Operation;
                    // Clears the red colour again once an event arrives without an error.
                    item.ForeColor = e.Error ? System.Drawing.Color.Red : System.Drawing.SystemColors.WindowText;
                }
            }
        }

        private void btn_open_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "*.zip|*.zip";
                if (FirmwareIO.LastFirmwareFolder != string.Empty)
                    { dialog.InitialDirectory = FirmwareIO.LastFirmwareFolder; }

                // OpenFile reports a parse failure itself, so its return value is not checked
                // here.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    { OpenFile(dialog.FileName); }
            }
        }

        private void btn_refresh_Click(object sender, EventArgs e)
        {
            FillDevices();
        }

        private void btn_update_Click(object sender, EventArgs e)
        {
            StartUpdate();
        }

        #region ExtensionForm Interface

        protected override string HelpKeyword
        {
            get { return "Multi-Device Firmware Update"; }
        }

        protected override string HelpNamespace
        {
            get { return "Help\\Toolbox.chm"; }
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.SetShowHelp(this, true);
        }

        /// <summary>
        /// This window has no state to save or restore.
        /// </summary>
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

        /// <summary>
        /// lv_devices uses checkboxes in Details view; its three columns line up with the three
        /// sub-items FillDevices creates, and index 2 is the State column that the progress handler
        /// writes.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn_open = new System.Windows.Forms.Button();
            this.tb_file = new System.Windows.Forms.TextBox();
            this.lbl_image = new System.Windows.Forms.Label();
            this.lv_devices = new System.Windows.Forms.ListView();
            this.col_device = new System.Windows.Forms.ColumnHeader();
            this.col_version = new System.Windows.Forms.ColumnHeader();
            this.col_state = new System.Windows.Forms.ColumnHeader();
            this.btn_refresh = new System.Windows.Forms.Button();
            this.btn_update = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // btn_open
            //
            this.btn_open.Location = new System.Drawing.Point(12, 10);
            this.btn_open.Name = "btn_open";
            this.btn_open.Size = new System.Drawing.Size(75, 23);
            this.btn_open.TabIndex = 0;
            this.btn_open.Text = "Open...";
            this.btn_open.Click += new System.EventHandler(this.btn_open_Click);
            //
            // tb_file
            //
            this.tb_file.Location = new System.Drawing.Point(93, 12);
            this.tb_file.Name = "tb_file";
            this.tb_file.ReadOnly = true;
            this.tb_file.Size = new System.Drawing.Size(367, 20);
            this.tb_file.TabIndex = 1;
            //
            // lbl_image
            //
            this.lbl_image.Location = new System.Drawing.Point(12, 40);
            this.lbl_image.Name = "lbl_image";
            this.lbl_image.Size = new System.Drawing.Size(448, 18);
            this.lbl_image.TabIndex = 2;
            this.lbl_image.Text = "No firmware package loaded";
            //
            // lv_devices
            //
            this.lv_devices.CheckBoxes = true;
            this.lv_devices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.col_device,
            this.col_version,
            this.col_state});
            this.lv_devices.FullRowSelect = true;
            this.lv_devices.Location = new System.Drawing.Point(12, 62);
            this.lv_devices.Name = "lv_devices";
            this.lv_devices.Size = new System.Drawing.Size(448, 200);
            this.lv_devices.TabIndex = 3;
            this.lv_devices.View = System.Windows.Forms.View.Details;
            this.col_device.Text = "Device";
            this.col_device.Width = 160;
            this.col_version.Text = "Firmware";
            this.col_version.Width = 80;
            this.col_state.Text = "State";
            this.col_state.Width = 200;
            //
            // btn_refresh
            //
            this.btn_refresh.Location = new System.Drawing.Point(12, 270);
            this.btn_refresh.Name = "btn_refresh";
            this.btn_refresh.Size = new System.Drawing.Size(75, 23);
            this.btn_refresh.TabIndex = 4;
            this.btn_refresh.Text = "Refresh";
            this.btn_refresh.Click += new System.EventHandler(this.btn_refresh_Click);
            //
            // btn_update
            //
            this.btn_update.Location = new System.Drawing.Point(360, 270);
            this.btn_update.Name = "btn_update";
            this.btn_update.Size = new System.Drawing.Size(100, 23);
            this.btn_update.TabIndex = 5;
            this.btn_update.Text = "Update";
            this.btn_update.Click += new System.EventHandler(this.btn_update_Click);
            //
            // FirmwareUpdateBroadcast
            //
            this.ClientSize = new System.Drawing.Size(472, 305);
            this.Controls.Add(this.btn_update);
            this.Controls.Add(this.btn_refresh);
            this.Controls.Add(this.lv_devices);
            this.Controls.Add(this.lbl_image);
            this.Controls.Add(this.tb_file);
            this.Controls.Add(this.btn_open);
            this.Name = "FirmwareUpdateBroadcast";
            this.Text = "Multi-Device Firmware Update";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btn_open;
        private System.Windows.Forms.TextBox tb_file;
        private System.Windows.Forms.Label lbl_image;
        private System.Windows.Forms.ListView lv_devices;
        private System.Windows.Forms.ColumnHeader col_device;
        private System.Windows.Forms.ColumnHeader col_version;
        private System.Windows.Forms.ColumnHeader col_state;
        private System.Windows.Forms.Button btn_refresh;
        private System.Windows.Forms.Button btn_update;

        #endregion
    }
}
