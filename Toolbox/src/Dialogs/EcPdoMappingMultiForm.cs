/*
 * Runs the default PDO mapping on several online EtherCAT devices at once and shows each device's
 * progress in an owner-drawn list. The user picks devices into the list; Configure fills a pending
 * set and starts DoConfig on a thread-pool thread. DoConfig moves at most maxConcurrentConfigs
 * devices from pending to current and runs Config for each on its own pool thread. Config puts
 * each device into the succeeded or failed set. All the sets are read and written under
 * m_syncLock, and worker threads change controls only through BeginInvoke. When both pending and
 * current are empty, DoConfig may redo the bus PDO mapping, clears SuspendPdoProcessing and
 * re-enables the buttons.
 */
namespace Dorrevia.Toolbox.Dialogs {
    using Dorrevia.Toolbox.BusinessLogic;
    using Dorrevia.Toolbox.BusinessLogic.EC;
    using Dorrevia.Toolbox.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;

    internal class EcPdoMappingMultiForm : Form {
        /// <summary>
        /// Each device is in at most one of these sets during a run: pending, then current, then
        /// succeeded or failed. All access goes through m_syncLock.
        /// </summary>
        private HashSet<Device> m_currentTransfers = new HashSet<Device>();
        private HashSet<Device> m_succeededTransfers = new HashSet<Device>();
        private HashSet<Device> m_failedTransfers = new HashSet<Device>();
        private HashSet<Device> m_pendingTransfers = new HashSet<Device>();
        private HashSet<Device> m_canceledTransfers = new HashSet<Device>();
        /// <summary>
        /// The flags are volatile because the draw handler reads them on the UI thread while
        /// DoConfig writes them on a pool thread.
        /// </summary>
        private volatile bool m_configStarted;
        private volatile bool m_configCompleted;
        private object m_syncLock = new object();
        /// <summary>
        /// Caps how many Config calls run at the same time.
        /// </summary>
        private int maxConcurrentConfigs = 2;
        /// <summary>
        /// Set when any listed device has firmware below FirmwareVersion(3, 4, 0). It is passed to
        /// every SetMappings call and makes DoConfig call UpdatePdoMapping at the end.
        /// </summary>
        private bool m_pdoWorkaround;
        private IContainer components;
        private GroupBox gb_devices;
        private Button btn_excludeSucceeded;
        private Button btn_selectDevices;
        private ListBox lb_devices;
        private Button btn_cancel;
        private Button btn_set;

        public EcPdoMappingMultiForm() {
            this.InitializeComponent();
        }

        private void lb_devices_DrawItem(object sender, DrawItemEventArgs e) {
            if (e.Index != -1) {
                Font font = null;
                Brush brush = null;
                Brush brush2 = null;
                // Before the first run, every row is drawn black on white.
                if (!this.m_configStarted && !this.m_configCompleted) {
                    font = new Font("Arial", 8.25f, FontStyle.Regular);
                    brush = Brushes.Black;
                    brush2 = Brushes.White;
                } else {
                    Device item = this.lb_devices.Items[e.Index] as Device;
                    bool isCurrent;
                    bool isSucceeded;
                    bool isFailed;
                    bool isPending;
                    bool isCanceled;
                    // The set membership is copied under the lock so the drawing below does not
                    // hold it.
                    lock (this.m_syncLock) {
                        isCurrent = this.m_currentTransfers.Contains(item);
                        isSucceeded = this.m_succeededTransfers.Contains(item);
                        isFailed = this.m_failedTransfers.Contains(item);
                        isPending = this.m_pendingTransfers.Contains(item);
                        isCanceled = this.m_canceledTransfers.Contains(item);
                    }
                    // When a device is in more than one set, the first match wins, checked in this
                    // order: succeeded, current, failed, pending, canceled.
                    if (isSucceeded) {
                        font = new Font("Arial", 8.25f, FontStyle.Regular);
                        brush = Brushes.DarkGreen;
                        brush2 = Brushes.White;
                    } else if (isCurrent) {
                        font = new Font("Arial", 8.25f, FontStyle.Bold);
                        brush = Brushes.Black;
                        brush2 = Brushes.Gold;
                    } else if (isFailed) {
                        font = new Font("Arial", 8.25f, FontStyle.Regular);
                        brush = Brushes.Red;
                        brush2 = Brushes.White;
                    } else if (isPending) {
                        font = new Font("Arial", 8.25f, FontStyle.Bold);
                        brush = Brushes.Black;
                        brush2 = Brushes.DarkGray;
                    } else if (isCanceled) {
                        font = new Font("Arial", 8.25f, FontStyle.Regular);
                        brush = Brushes.Gray;
                        brush2 = Brushes.White;
                    } else {
                        font = new Font("Arial", 8.25f, FontStyle.Regular);
                        brush = Brushes.Black;
                        brush2 = Brushes.White;
                    }
                }
                e.Graphics.FillRectangle(brush2, e.Bounds);
                e.Graphics.DrawString(this.lb_devices.Items[e.Index].ToString(), font, brush, e.Bounds);
                e.DrawFocusRectangle();
            }
        }

        private void btn_selectDevices_Click(object sender, EventArgs e) {
            IEnumerable<Device> selectedDevices = null;
            // Only online devices on an EtherCAT bus are offered.
            using (SelectDeviceForm form = new SelectDeviceForm(from dev in DeviceManager.Instance.OnlineDevices
                                                                where dev.Bus.BusType == enumBusType.EtherCATBus
                                                                select dev, false)) {
                form.MultiSelect = true;
                form.AllowOneTypeMultiSelection = false;
                // If the dialog is cancelled, the current list and button state stay as they are.
                if (form.ShowDialog() != DialogResult.OK) {
                    return;
                }
                selectedDevices = form.SelectedDevices;
            }
            this.lb_devices.Items.Clear();
            this.btn_set.Enabled = false;
            foreach (Device device in selectedDevices) {
                // Configure becomes enabled only if at least one device was selected, so an empty
                // selection leaves it disabled.
                if (!this.btn_set.Enabled) {
                    this.btn_set.Enabled = true;
                }
                this.lb_devices.Items.Add(device);
            }
        }

        private void lb_devices_MouseClick(object sender, MouseEventArgs e) {
            // IndexFromPoint gives -1 for a click below the last row, so no menu opens there.
            int index = this.lb_devices.IndexFromPoint(e.Location);
            if (index >= 0) {
                ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                ToolStripMenuItem item = new ToolStripMenuItem {
                    Text = string.Format("&Remove {0} from list", this.lb_devices.Items[index].ToString()),
                    Image = Resources.drive_delete
                };
                // The menu item removes the row at the index captured when the menu was built.
                item.Click += delegate (object sender1, EventArgs e1) {
                    this.lb_devices.Items.RemoveAt(index);
                };
                contextMenuStrip.Items.Add(item);
                contextMenuStrip.Show(this.lb_devices, e.Location);
            }
        }

        private void btn_set_Click(object sender, EventArgs e) {
            // Ignored while a run is active, so a second click cannot start two DoConfig loops.
            if (!this.m_configStarted) {
                this.Cursor = Cursors.WaitCursor;
                this.btn_set.Enabled = false;
                this.btn_cancel.Enabled = true;
                this.m_pendingTransfers.Clear();
                this.m_failedTransfers.Clear();
                this.m_succeededTransfers.Clear();
                this.m_currentTransfers.Clear();
                this.m_canceledTransfers.Clear();
                this.m_configStarted = true;
                this.m_configCompleted = false;
                this.m_pdoWorkaround = false;
                FirmwareVersion version = new FirmwareVersion(3, 4, 0);
                // Example: one device below FirmwareVersion(3, 4, 0) among otherwise newer ones
                // still sets the flag for the whole run.
                foreach (Device current in from i in this.lb_devices.Items.Cast<object>() select i as Device) {
                    this.m_pendingTransfers.Add(current);
                    if (current.FirmwareVersion < version) {
                        this.m_pdoWorkaround = true;
                    }
                }
                // The run happens off the UI thread so the form keeps repainting while it waits.
                ThreadPool.QueueUserWorkItem(o => this.DoConfig());
            }
        }

        private bool Finished() {
            lock (this.m_syncLock) {
                // True only when nothing is queued and nothing is running. It depends on Config
                // removing each device from the current set.
                return (this.m_pendingTransfers.Count == 0) && (this.m_currentTransfers.Count == 0);
            }
        }

        private void DoConfig() {
            while (!this.Finished()) {
                lock (this.m_syncLock) {
                    // Free slots, limited by what is queued. For example, with max 2, one current
                    // and five pending, one new device starts; with two current, none start.
                    int count = Math.Min(this.maxConcurrentConfigs - this.m_currentTransfers.Count, this.m_pendingTransfers.Count);
                    // The devices are copied into a list first, because removing from the set
                    // while enumerating Take over it would throw.
                    foreach (Device device in new List<Device>(this.m_pendingTransfers.Take<Device>(count))) {
                        this.m_pendingTransfers.Remove(device);
                        this.m_currentTransfers.Add(device);
                        ThreadPool.QueueUserWorkItem(o => this.Config(o as Device), device);
                    }
                    try {
                        // BeginInvoke throws if the form's handle is gone, for example after the
                        // window closes, and the catch ignores that.
                        this.BeginInvoke(new MethodInvoker(() => this.lb_devices.Invalidate()));
                    } catch {
                    }
                }
                // The loop polls every 500 ms instead of waiting on a signal.
                Thread.Sleep(500);
            }
            // Runs once, after every device has finished, and only if an old firmware set the
            // flag.
            if (this.m_pdoWorkaround) {
                BusManager.Instance.BusConfig.EtherCatConfig.UpdatePdoMapping();
            }
            BusManager.Instance.BusConfig.EtherCatConfig.SuspendPdoProcessing = false;
            // Both flags change together under the lock, so the draw and exclude handlers never
            // see a half-updated state.
            lock (this.m_syncLock) {
                this.m_configStarted = false;
                this.m_configCompleted = true;
            }
            try {
                this.BeginInvoke(new MethodInvoker(delegate {
                    this.Cursor = Cursors.Default;
                    this.btn_set.Enabled = true;
                    this.btn_cancel.Enabled = false;
                }));
            } catch {
            }
        }

        private void Config(Device dev) {
            bool success = true;
            // If no mapping can be created for the device, it is counted as failed without calling
            // SetMappings.
            if (!EcPdoMapping.CreateForDevice(dev, out EcPdoMapping mapping)) {
                success = false;
            } else {
                try {
                    // The default Rx and Tx mappings depend on the application type code. Each is
                    // paired with the first Rx or Tx sync manager index of the device's mapping.
                    Dictionary<ushort, List<ODMultiplexer>> rxCsMappings = DefaultPdoMapping.GetRxCsMappings(dev.FirmwareVersion.ApplicationTypeCode);
                    byte index = mapping.RxPdoSyncManagerIndexes[0];
                    Dictionary<ushort, List<ODMultiplexer>> txCsMappings = DefaultPdoMapping.GetTxCsMappings(dev.FirmwareVersion.ApplicationTypeCode);
                    byte key = mapping.TxPdoSyncManagerIndexes[0];
                    success = EcPdoMappingProcedure.SetMappings(dev, mapping, this.m_pdoWorkaround, new KeyValuePair<byte, Dictionary<ushort, List<ODMultiplexer>>>[] {
                        new KeyValuePair<byte, Dictionary<ushort, List<ODMultiplexer>>>(index, rxCsMappings),
                        new KeyValuePair<byte, Dictionary<ushort, List<ODMultiplexer>>>(key, txCsMappings)
                    });
                } catch {
                    // Any exception, such as an empty sync manager index list, counts as a failure
                    // instead of ending the worker thread.
                    success = false;
                }
            }
            // The device must leave the current set here in every case, or Finished never turns
            // true and DoConfig keeps looping.
            lock (this.m_syncLock) {
                this.m_currentTransfers.Remove(dev);
                if (success) {
                    this.m_succeededTransfers.Add(dev);
                } else {
                    this.m_failedTransfers.Add(dev);
                }
            }
            try {
                this.BeginInvoke(new MethodInvoker(delegate {
                    this.lb_devices.Invalidate();
                    // Exclude becomes available once any device has a result.
                    this.btn_excludeSucceeded.Enabled = true;
                }));
            } catch {
            }
        }

        private void btn_excludeSucceeded_Click(object sender, EventArgs e) {
            // Ignored during a run. Afterwards it removes the succeeded devices from the list and
            // empties the set, so they are not reconfigured by the next run.
            if (this.m_configCompleted) {
                lock (this.m_syncLock) {
                    foreach (Device device in this.m_succeededTransfers) {
                        this.lb_devices.Items.Remove(device);
                    }
                    this.m_succeededTransfers.Clear();
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EcPdoMappingMultiForm));
            this.gb_devices = new GroupBox();
            this.btn_excludeSucceeded = new Button();
            this.btn_selectDevices = new Button();
            this.lb_devices = new ListBox();
            this.btn_cancel = new Button();
            this.btn_set = new Button();
            this.gb_devices.SuspendLayout();
            base.SuspendLayout();
            this.gb_devices.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gb_devices.Controls.Add(this.btn_excludeSucceeded);
            this.gb_devices.Controls.Add(this.btn_selectDevices);
            this.gb_devices.Controls.Add(this.lb_devices);
            this.gb_devices.Location = new Point(12, 12);
            this.gb_devices.Name = "gb_devices";
            this.gb_devices.Size = new Size(0xd9, 0x174);
            this.gb_devices.TabIndex = 0x2f;
            this.gb_devices.TabStop = false;
            this.gb_devices.Text = "Devices";
            this.btn_excludeSucceeded.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.btn_excludeSucceeded.Enabled = false;
            this.btn_excludeSucceeded.Location = new Point(6, 0x154);
            this.btn_excludeSucceeded.Name = "btn_excludeSucceeded";
            this.btn_excludeSucceeded.Size = new Size(0xcd, 0x17);
            this.btn_excludeSucceeded.TabIndex = 32;
            this.btn_excludeSucceeded.Text = "Exclude succeeded";
            this.btn_excludeSucceeded.UseVisualStyleBackColor = true;
            this.btn_excludeSucceeded.Click += new EventHandler(this.btn_excludeSucceeded_Click);
            this.btn_selectDevices.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.btn_selectDevices.Location = new Point(6, 0x137);
            this.btn_selectDevices.Name = "btn_selectDevices";
            this.btn_selectDevices.Size = new Size(0xcd, 0x17);
            this.btn_selectDevices.TabIndex = 31;
            this.btn_selectDevices.Text = "Select devices";
            this.btn_selectDevices.UseVisualStyleBackColor = true;
            this.btn_selectDevices.Click += new EventHandler(this.btn_selectDevices_Click);
            this.lb_devices.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lb_devices.DrawMode = DrawMode.OwnerDrawFixed;
            this.lb_devices.FormattingEnabled = true;
            this.lb_devices.Location = new Point(6, 0x13);
            this.lb_devices.Name = "lb_devices";
            this.lb_devices.SelectionMode = SelectionMode.None;
            this.lb_devices.Size = new Size(0xcd, 0x115);
            this.lb_devices.TabIndex = 30;
            this.lb_devices.MouseClick += new MouseEventHandler(this.lb_devices_MouseClick);
            this.lb_devices.DrawItem += new DrawItemEventHandler(this.lb_devices_DrawItem);
            this.btn_cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btn_cancel.Enabled = false;
            this.btn_cancel.Location = new Point(0x111, 0x160);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new Size(0x81, 0x20);
            this.btn_cancel.TabIndex = 0x37;
            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_set.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btn_set.Enabled = false;
            this.btn_set.Location = new Point(0x111, 0x107);
            this.btn_set.Name = "btn_set";
            this.btn_set.Size = new Size(0x81, 0x53);
            this.btn_set.TabIndex = 0x36;
            this.btn_set.Text = "Configure";
            this.btn_set.UseVisualStyleBackColor = true;
            this.btn_set.Click += new EventHandler(this.btn_set_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x19e, 0x18c);
            base.Controls.Add(this.btn_cancel);
            base.Controls.Add(this.btn_set);
            base.Controls.Add(this.gb_devices);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "EcPdoMappingMultiForm";
            base.ShowInTaskbar = false;
            this.Text = "PDO Mapping";
            this.gb_devices.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
