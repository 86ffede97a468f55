/*
 * Lists device parameters in a list view, refreshes the checked ones on a timer and starts or
 * stops a WatchlistLogger. Each row's Tag holds a WatchlistEntry, and the tick handler, the remove
 * button and GetWatchlistEntries all cast Tag back to it. AddParameter fills the rows and turns
 * the timer on. On each tick, the rows for online devices are read and the Value column shows what
 * each parameter currently holds. When logging starts, the checked rows are grouped by device and
 * handed to a new logger. The logger is ended when the user stops it or when the window closes.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Properties;
using Dorrevia.Toolbox.ToolboxHelp;

#endregion

namespace Dorrevia.Toolbox.WatchlistWindow
{
    /// <summary>
    /// Dock window listing parameters of any device; the checked (active) entries are read from
    /// their devices every refresh interval and can be logged to a file.
    /// </summary>
    public class Watchlist : ExtensionForm
    {
        /// <summary>
        /// One row of the list: the parameter and the device it belongs to.
        /// </summary>
        private class WatchlistEntry
        {
            public Device Device;
            public ODEBasic Ode;
        }

        /// <summary>
        /// Null until logging starts and set back to null when the user stops it. If BeginLogging
        /// did not get it running, it stays set but is not running.
        /// </summary>
        private WatchlistLogger m_logger;

        public Watchlist()
        {
            InitializeComponent();
            // The interval is read only here, so a later change to the option does not reach the
            // timer of an open window.
            refreshTimer.Interval = RefreshInterval;
        }

        /// <summary>
        /// The interval in milliseconds in which the active entries are read, as set in the options.
        /// </summary>
        public int RefreshInterval
        {
            // Clamps zero or negative settings to 1 ms, because a WinForms Timer rejects an
            // interval below 1. For example, a setting of 0 gives 1.
            get { return Math.Max(1, Settings.Default.WatchlistInterval); }
        }

        /// <summary>
        /// Adds a parameter of a device to the list; a parameter already listed is not added
        /// again, but is activated if asked to.
        /// </summary>
        public bool AddParameter(Device device, ODEBasic ode, bool activateImmediately)
        {
            if (device == null || ode == null)
                { return false; }

            // A row counts as a duplicate when its Device compares equal with == and its
            // multiplexer is Equal to the new one. A different ODEBasic instance for the same
            // index and subindex therefore finds the existing row.
            ListViewItem item = lv_entries.Items.Cast<ListViewItem>()
                .FirstOrDefault(i => ((WatchlistEntry)i.Tag).Device == device && ((WatchlistEntry)i.Tag).Ode.Multiplexer.Equals(ode.Multiplexer));

            if (item == null)
            {
                // The sub-items must follow the column order device, index, name, value, unit,
                // because the tick handler writes the value into SubItems[3]. Index 0x6041 with
                // subindex 2 is shown as "0x6041.2", with the subindex in decimal.
                item = new ListViewItem(new[]
                {
                    device.ToString(),
                    "0x" + ode.Multiplexer.Index.ToString("X4") + "." + ode.Multiplexer.Subindex.ToString(),
                    ode.Description,
                    string.Empty,
                    ode.Unit
                });
                item.Tag = new WatchlistEntry { Device = device, Ode = ode };
                lv_entries.Items.Add(item);
            }

            // Passing false never unchecks a row; an existing row keeps its check state.
            if (activateImmediately)
                { item.Checked = true; }

            // Every successful add turns the timer on. Only closing the window turns it off, so
            // with all rows removed it keeps ticking over an empty list.
            refreshTimer.Enabled = true;
            return true;
        }

        /// <summary>
        /// The active (checked) entries, per device.
        /// </summary>
        public Dictionary<Device, List<ODEBasic>> GetWatchlistEntries()
        {
            Dictionary<Device, List<ODEBasic>> entries = new Dictionary<Device, List<ODEBasic>>();

            // With no checked rows, the result is an empty dictionary.
            foreach (ListViewItem item in lv_entries.CheckedItems)
            {
                WatchlistEntry entry = (WatchlistEntry)item.Tag;
                if (!entries.ContainsKey(entry.Device))
                    { entries.Add(entry.Device, new List<ODEBasic>()); }
                entries[entry.Device].Add(entry.Ode);
            }

            return entries;
        }

        /// <summary>
        /// Reads the active entries of the online devices and shows the values read last.
        /// </summary>
        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            // All rows are visited, so unchecked or offline rows still show whatever value their
            // ODE last held, without a new read.
            foreach (ListViewItem item in lv_entries.Items)
            {
                WatchlistEntry entry = (WatchlistEntry)item.Tag;

                if (item.Checked && !entry.Device.Disposed && entry.Device.State == OnlineState.online)
                    { entry.Device.Read(entry.Ode.Multiplexer, 0); }

                object value = entry.Ode.IsScaled ? entry.Ode.ScaledValueObj : entry.Ode.ValueObj;
                string text = value is byte[] ? Util.BytePrint.GetDomainFormat(value as byte[], false) : Convert.ToString(value);
                // The text is assigned only when it changed, so unchanged rows are not rewritten
                // on every tick.
                if (item.SubItems[3].Text != text)
                    { item.SubItems[3].Text = text; }
            }
        }

        private void btn_remove_Click(object sender, EventArgs e)
        {
            // The selection is copied first because removing items changes SelectedItems while it
            // is being enumerated.
            foreach (ListViewItem item in lv_entries.SelectedItems.Cast<ListViewItem>().ToList())
                { lv_entries.Items.Remove(item); }
        }

        private void btn_log_Click(object sender, EventArgs e)
        {
            if (m_logger != null && m_logger.IsRunning)
            {
                m_logger.EndLogging();
                m_logger = null;
                btn_log.Text = "Start logging";
                return;
            }

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "*.csv|*.csv|*.txt|*.txt";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    { return; }

                // The dictionary is built once here, so rows checked or removed later do not
                // change what this logger was given.
                m_logger = new WatchlistLogger(dialog.FileName, GetWatchlistEntries(), RefreshInterval, false);
                m_logger.BeginLogging();
                // If the logger did not start, the button keeps its start text, and the next click
                // opens the dialog again because IsRunning is false.
                if (m_logger.IsRunning)
                    { btn_log.Text = "Stop logging"; }
            }
        }

        private void Watchlist_FormClosed(object sender, FormClosedEventArgs e)
        {
            refreshTimer.Enabled = false;
            if (m_logger != null)
                { m_logger.EndLogging(); }
        }

        #region ExtensionForm Interface

        protected override string HelpKeyword
        {
            get { return "Watchlist"; }
        }

        protected override string HelpNamespace
        {
            get { return Path.Combine(MainForm.ApplicationFolder, @"Help\Toolbox.chm"); }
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

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lv_entries = new System.Windows.Forms.ListView();
            this.col_device = new System.Windows.Forms.ColumnHeader();
            this.col_index = new System.Windows.Forms.ColumnHeader();
            this.col_name = new System.Windows.Forms.ColumnHeader();
            this.col_value = new System.Windows.Forms.ColumnHeader();
            this.col_unit = new System.Windows.Forms.ColumnHeader();
            this.btn_remove = new System.Windows.Forms.Button();
            this.btn_log = new System.Windows.Forms.Button();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            //
            // lv_entries
            //
            this.lv_entries.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_entries.CheckBoxes = true;
            this.lv_entries.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.col_device,
            this.col_index,
            this.col_name,
            this.col_value,
            this.col_unit});
            this.lv_entries.FullRowSelect = true;
            this.lv_entries.Location = new System.Drawing.Point(0, 31);
            this.lv_entries.Name = "lv_entries";
            this.lv_entries.Size = new System.Drawing.Size(592, 135);
            this.lv_entries.TabIndex = 0;
            this.lv_entries.View = System.Windows.Forms.View.Details;
            this.col_device.Text = "Device";
            this.col_device.Width = 140;
            this.col_index.Text = "Index";
            this.col_index.Width = 80;
            this.col_name.Text = "Name";
            this.col_name.Width = 180;
            this.col_value.Text = "Value";
            this.col_value.Width = 120;
            this.col_unit.Text = "Unit";
            this.col_unit.Width = 60;
            //
            // btn_remove
            //
            this.btn_remove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_remove.Location = new System.Drawing.Point(12, 5);
            this.btn_remove.Name = "btn_remove";
            this.btn_remove.Size = new System.Drawing.Size(75, 23);
            this.btn_remove.TabIndex = 1;
            this.btn_remove.Text = "Remove";
            this.btn_remove.Click += new System.EventHandler(this.btn_remove_Click);
            //
            // btn_log
            //
            this.btn_log.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_log.Location = new System.Drawing.Point(93, 5);
            this.btn_log.Name = "btn_log";
            this.btn_log.Size = new System.Drawing.Size(100, 23);
            this.btn_log.TabIndex = 2;
            this.btn_log.Text = "Start logging";
            this.btn_log.Click += new System.EventHandler(this.btn_log_Click);
            //
            // refreshTimer
            //
            this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
            //
            // Watchlist
            //
            this.ClientSize = new System.Drawing.Size(592, 166);
            this.Controls.Add(this.btn_log);
            this.Controls.Add(this.btn_remove);
            this.Controls.Add(this.lv_entries);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((WeifenLuo.WinFormsUI.Docking.DockAreas.Float
                        | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.Name = "Watchlist";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottom;
            this.Text = "Watchlist";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Watchlist_FormClosed);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                { components.Dispose(); }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.ListView lv_entries;
        private System.Windows.Forms.ColumnHeader col_device;
        private System.Windows.Forms.ColumnHeader col_index;
        private System.Windows.Forms.ColumnHeader col_name;
        private System.Windows.Forms.ColumnHeader col_value;
        private System.Windows.Forms.ColumnHeader col_unit;
        private System.Windows.Forms.Button btn_remove;
        private System.Windows.Forms.Button btn_log;
        private System.Windows.Forms.Timer refreshTimer;

        #endregion
    }
}
