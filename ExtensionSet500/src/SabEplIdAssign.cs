/*
 * Lets the user scan one line of a SAB for POWERLINK drives and set their IDs, either one at a
 * time or from a start ID. OnSetDevice enables the controls only for an online SAB that supports
 * ID assignment. Scanning, automatic assignment and a row's ValueSet event all go through
 * RunAndRescan. It runs the job on a pool thread and reads the line again. Back on the UI thread,
 * it rebuilds the rows in ShowDevices and sets the status text.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.SabControl;
using Dorrevia.Toolbox.Dialogs;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// POWERLINK ID assignment of the drives on the lines of a SAB: the line is scanned through
    /// the SAB, each drive found is shown with its ID, which can be changed one by one or
    /// assigned for the whole line from a start ID.
    /// </summary>
    public partial class SabEplIdAssign : ExtensionForm
    {
        public SabEplIdAssign()
        {
            InitializeComponent();
            // With no selection SelectedIndex is -1, which LineIndex would turn into
            // uint.MaxValue.
            cb_line.SelectedIndex = 0;
        }

        private SabDevice Sab
        {
            get { return Device as SabDevice; }
        }

        /// <summary>
        /// Line 1 is line index 0.
        /// </summary>
        private uint LineIndex
        {
            get { return (uint)cb_line.SelectedIndex; }
        }

        protected override void OnSetDevice()
        {
            Text = string.Format("ID Assignment - {0}", Device.ToString());

            // The && stops before GetSabControl when the device is not online.
            bool enabled = DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online
                           && SabControl.GetSabControl(Sab).SupportsIdAssignment;
            SetControlState(enabled);
            lbl_status.Text = enabled ? string.Empty : "ID assignment is not available for this device.";
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
        }

        protected override string HelpKeyword
        {
            get { return string.Empty; }
        }

        protected override string HelpNamespace
        {
            get { return string.Empty; }
        }

        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            return new EmptyExtensionState();
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            return this.GetType().AssemblyQualifiedName;
        }

        private void SetControlState(bool enabled)
        {
            cb_line.Enabled = enabled;
            btn_scan.Enabled = enabled;
            nu_startId.Enabled = enabled;
            btn_autoAssign.Enabled = enabled;
            btn_applyAll.Enabled = enabled;
            pnl_devices.Enabled = enabled;
        }

        /// <summary>
        /// Runs the given assignment job on a worker thread and rescans the line afterwards, so
        /// the IDs shown are the ones the drives now hold.
        /// </summary>
        private void RunAndRescan(string busyText, Func<uint, bool> job, string failedText)
        {
            // The line is read here on the UI thread, so the worker and the status text keep the
            // line chosen at the start even if the selection changes meanwhile.
            uint line = LineIndex;
            // The controls stay disabled until the rescan finishes, so no second job can start
            // while one is running.
            SetControlState(false);
            Cursor = Cursors.WaitCursor;
            lbl_status.Text = busyText;

            ThreadPool.QueueUserWorkItem(o =>
            {
                // A null job means scan only and counts as success.
                bool success = job == null || job(line);
                DeviceInfo[] devices;
                // The scan runs even after a failed job, so the rows show the IDs the drives
                // actually hold.
                bool scanned = SabControl.GetSabControl(Sab).IdAssignment.DetermineNetworkTopology(line, out devices);

                // Controls may only be touched on the UI thread, so the results are handed back
                // through BeginInvoke.
                BeginInvoke((MethodInvoker)delegate
                {
                    ShowDevices(line, scanned ? devices : new DeviceInfo[0]);
                    lbl_status.Text = !success ? failedText
                        : scanned ? string.Format("{0} device(s) found on line {1}.", devices.Length, line + 1)
                        : "Scanning the line failed.";
                    Cursor = Cursors.Default;
                    SetControlState(true);
                });
            });
        }

        private void ShowDevices(uint line, DeviceInfo[] devices)
        {
            pnl_devices.SuspendLayout();
            // Controls.Clear removes the rows without disposing them, so the rows are copied out
            // first and disposed once the collection is empty.
            Control[] oldControls = new Control[pnl_devices.Controls.Count];
            pnl_devices.Controls.CopyTo(oldControls, 0);
            pnl_devices.Controls.Clear();
            foreach (Control control in oldControls)
            {
                control.Dispose();
            }

            foreach (DeviceInfo info in devices)
            {
                DriveInstanceVis vis = new DriveInstanceVis();
                vis.Device = Sab;
                vis.LineId = line;
                vis.DeviceIndex = info.Index;
                vis.DeviceInfo = info;
                vis.ValueSet += DriveInstanceVis_ValueSet;
                pnl_devices.Controls.Add(vis);
            }
            pnl_devices.ResumeLayout();
        }

        private void DriveInstanceVis_ValueSet(DriveInstanceVis sender, EventArgs e)
        {
            RunAndRescan("Reading the line after the ID change.", null, string.Empty);
        }

        private void btn_scan_Click(object sender, EventArgs e)
        {
            RunAndRescan("Scanning the line.", null, string.Empty);
        }

        private void btn_autoAssign_Click(object sender, EventArgs e)
        {
            // The value is read on the UI thread. The NumericUpDown range of 1 to 239 makes the
            // cast to byte lossless.
            byte startId = (byte)nu_startId.Value;
            RunAndRescan("Performing automatic ID assignment.", line =>
                {
                    // The drives the line holds now are numbered; refused as the ID dialog refuses it.
                    DeviceInfo[] devices;
                    // If this scan fails, error stays null and the assignment still runs.
                    string error = SabControl.GetSabControl(Sab).IdAssignment.DetermineNetworkTopology(line, out devices)
                        ? EplSetIdDialog.CheckIds(startId, devices.Length, 1, new int[0]) : null;
                    if (error != null)
                    {
                        // The warning is shown on the UI thread while the worker returns false, so
                        // the status then shows the failure text.
                        BeginInvoke((MethodInvoker)(() => MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning)));
                        return false;
                    }
                    return SabControl.GetSabControl(Sab).IdAssignment.AutoAssign(line, startId);
                },
                "Automatic ID assignment not complete.");
        }

        private void btn_applyAll_Click(object sender, EventArgs e)
        {
            // The panel only holds the DriveInstanceVis rows that ShowDevices adds, so the cast in
            // the foreach holds. Only rows with unapplied edits are written.
            foreach (DriveInstanceVis vis in pnl_devices.Controls)
            {
                if (vis.IsDirty)
                {
                    vis.ApplyId();
                }
            }
        }
    }
}
