/*
 * Shows a device's visible object dictionary entries in a grid, one row per entry, with the entry
 * stored in the row's Tag for every later step to read back. Value cells are editable only for
 * writable scalar entries. Finishing an edit converts the text to the entry's type and writes it
 * synchronously, and a failed write puts the stored value back. The read button, enabled only
 * while the device is online, reads all readable rows synchronously and shows either values or
 * abort codes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ToolboxHelp;
using Dorrevia.Toolbox.WatchlistWindow;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    /// <summary>
    /// Lists the visible object dictionary entries of a device with their values; a value of a
    /// writable entry is written to the device when its cell is edited.
    /// </summary>
    public class ParameterList : ExtensionForm
    {
        /// <summary>
        /// These indexes must match the order of the values passed to Rows.Add and of the columns
        /// set up in InitializeComponent.
        /// </summary>
        private const int COLUMN_INDEX = 0;
        private const int COLUMN_NAME = 1;
        private const int COLUMN_VALUE = 2;
        private const int COLUMN_UNIT = 3;

        private ToolStrip toolStrip1;
        private ToolStripButton readToolStripButton;
        private ToolStripButton watchToolStripButton;
        private DataGridView dataGridView1;

        public ParameterList()
        {
            InitializeComponent();
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.HelpNamespace = Path.Combine(MainForm.ApplicationFolder, HelpNamespace);
            provider.SetShowHelp(this, true);
        }

        protected override string HelpNamespace
        {
            get { return @"Help\ExtensionSet1.chm"; }
        }

        protected override string HelpKeyword
        {
            get { return "Parameter List"; }
        }

        protected override void OnSetDevice()
        {
            // The device name is appended to the window title.
            Text += string.Format(" - {0}", Device.ToString());

            foreach (ODEBasic entry in Device.Parameters)
            {
                if (!entry.IsVisible)
                    continue;

                // The index cell shows a four-digit hex index and a decimal subindex: index 0x60
                // with subindex 2 gives "0x0060/2".
                int row = dataGridView1.Rows.Add(string.Format("0x{0:X4}/{1}", entry.Multiplexer.Index, entry.Multiplexer.Subindex),
                                                 entry.Name, FormatValue(entry.ValueObj), entry.Unit);
                // ReadAll, WriteValue, the cell edit handler and the watch button all take the
                // entry from this Tag.
                dataGridView1.Rows[row].Tag = entry;
                // Only entries the device accepts writes for can be edited; arrays are shown only.
                dataGridView1.Rows[row].Cells[COLUMN_VALUE].ReadOnly = entry.IsArray || entry.ValueType == typeof(byte[]) ||
                    !(entry.Access == AccessType.rw || entry.Access == AccessType.write);
            }

            // The handlers are removed when the form closes, so the device no longer calls into a
            // closed form.
            Device.GoneOnline += Device_GoneOnline;
            Device.GoneOffline += Device_GoneOffline;
            FormClosed += (sender, e) =>
            {
                Device.GoneOnline -= Device_GoneOnline;
                Device.GoneOffline -= Device_GoneOffline;
            };

            // The read button starts enabled, so a device that is not online at this point has it
            // disabled at once, with null event arguments.
            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
                Device_GoneOffline(this, null);
        }

        void Device_GoneOffline(object sender, EventArgs e)
        {
            // Device events may arrive on another thread; BeginInvoke re-runs the handler on the
            // UI thread without blocking the caller.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => Device_GoneOffline(sender, e)));
                return;
            }
            readToolStripButton.Enabled = false;
        }

        void Device_GoneOnline(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => Device_GoneOnline(sender, e)));
                return;
            }
            readToolStripButton.Enabled = true;
        }

        /// <summary>
        /// Reads every listed entry from the device and shows the values read.
        /// </summary>
        internal void ReadAll()
        {
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                ODEBasic entry = row.Tag as ODEBasic;
                // Rows without an entry and write-only entries are skipped.
                if (entry == null || entry.Access == AccessType.write)
                    continue;

                object value;
                // Each read blocks until the device answers; a non-zero abort code is shown
                // instead of a value, for example 5 as "Abort 0x00000005".
                uint abortCode = Device.ReadSync(entry.Multiplexer, out value);
                row.Cells[COLUMN_VALUE].Value = abortCode == 0 ? FormatValue(value) : string.Format("Abort 0x{0:X8}", abortCode);
            }
        }

        /// <summary>
        /// Writes the text to the entry of the row; returns the abort code (0 on success).
        /// </summary>
        internal uint WriteValue(int rowIndex, string text)
        {
            ODEBasic entry = (ODEBasic)dataGridView1.Rows[rowIndex].Tag;
            object value;

            try
            {
                // Surrounding spaces are trimmed and the invariant culture is used, so " 42 "
                // becomes 42 for an integer entry and decimals use '.' whatever the system
                // culture.
                value = Convert.ChangeType(text.Trim(), entry.ValueType, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Warning, LoggingLevel.HighLevel,
                    "{0}: '{1}' is not a valid value for {2}.", Device.ToString(), text, entry.Name);
                // Text that cannot be converted is never written, and the general error code is
                // returned instead.
                return (uint)DeviceReadWriteCodes.DeviceReadCodes.GENERAL_ERROR;
            }

            // The write blocks until the device answers; a non-zero code is logged and returned
            // unchanged.
            uint abortCode = Device.WriteSync(entry.Multiplexer, value);
            if (abortCode != 0)
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Warning, LoggingLevel.HighLevel,
                    "{0}: Writing {1} failed (abort code 0x{2:X8}).", Device.ToString(), entry.Name, abortCode);
            }
            return abortCode;
        }

        internal DataGridView Grid
        {
            get { return dataGridView1; }
        }

        private static string FormatValue(object value)
        {
            if (value == null)
                return string.Empty;

            // A byte array is shown as spaced hex pairs: bytes 0x01 and 0xAB give "01 AB".
            byte[] bytes = value as byte[];
            if (bytes != null)
                return BitConverter.ToString(bytes).Replace("-", " ");

            // Other values use the invariant culture, the same culture WriteValue parses with.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private void readToolStripButton_Click(object sender, EventArgs e)
        {
            // The reads run on the UI thread, so the wait cursor stays until every row is done.
            Cursor = Cursors.WaitCursor;
            ReadAll();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The parameter of the selected row goes on the main window's watchlist.
        /// </summary>
        private void watchToolStripButton_Click(object sender, EventArgs e)
        {
            // Nothing happens without a current row or a dock panel.
            if (dataGridView1.CurrentRow != null && DockPanel != null)
                DockPanel.FindForm().AddParameterToWatchlist(Device, (ODEBasic)dataGridView1.CurrentRow.Tag, true);
        }

        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Only the value column writes to the device.
            if (e.ColumnIndex != COLUMN_VALUE)
                return;

            DataGridViewCell cell = dataGridView1.Rows[e.RowIndex].Cells[COLUMN_VALUE];
            ODEBasic entry = (ODEBasic)dataGridView1.Rows[e.RowIndex].Tag;

            // The cell shows what the device holds afterwards: the written value, or the old one.
            if (WriteValue(e.RowIndex, Convert.ToString(cell.Value, CultureInfo.InvariantCulture)) != 0)
                cell.Value = FormatValue(entry.ValueObj);
        }

        public override InternalExtensionState CaptureInternalState()
        {
            // The form keeps no state to restore.
            return EmptyExtensionState.Instance;
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            // The host gets this type's assembly qualified name.
            return typeof(ParameterList).AssemblyQualifiedName;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.readToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.watchToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readToolStripButton,
            this.watchToolStripButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(584, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // readToolStripButton
            // 
            this.readToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.readToolStripButton.Name = "readToolStripButton";
            this.readToolStripButton.Size = new System.Drawing.Size(86, 22);
            this.readToolStripButton.Text = "Read from device";
            this.readToolStripButton.Click += new System.EventHandler(this.readToolStripButton_Click);
            this.watchToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.watchToolStripButton.Name = "watchToolStripButton";
            this.watchToolStripButton.Text = "Add to watchlist";
            this.watchToolStripButton.Click += new System.EventHandler(this.watchToolStripButton_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ColumnCount = 4;
            this.dataGridView1.Columns[COLUMN_INDEX].Name = "Index";
            this.dataGridView1.Columns[COLUMN_INDEX].ReadOnly = true;
            this.dataGridView1.Columns[COLUMN_NAME].Name = "Name";
            this.dataGridView1.Columns[COLUMN_NAME].ReadOnly = true;
            this.dataGridView1.Columns[COLUMN_VALUE].Name = "Value";
            this.dataGridView1.Columns[COLUMN_UNIT].Name = "Unit";
            this.dataGridView1.Columns[COLUMN_UNIT].ReadOnly = true;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 25);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(584, 437);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            // 
            // ParameterList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 462);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ParameterList";
            this.Text = "Parameter List";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
