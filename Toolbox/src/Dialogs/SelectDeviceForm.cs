/*
 * Fills a checked list with devices and keeps the checks within the selection rules as the user
 * clicks. lb_devices_ItemCheck clears earlier checks when a new one breaks the single-pick or
 * one-type rule. btn_ok_Click requires at least one check, and SelectedDevices reads the checked
 * devices after OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.Dialogs
{
    /// <summary>
    /// Lets the user pick one or, with MultiSelect, several of the offered devices. With
    /// AllowOneTypeMultiSelection only devices of one device type can be picked together.
    /// </summary>
    public class SelectDeviceForm : Form
    {
        public SelectDeviceForm(IEnumerable<Device> devices, bool selectAll)
        {
            InitializeComponent();

            foreach (Device device in devices)
                { lb_devices.Items.Add(device, selectAll); }

            // Single pick holds until a caller sets MultiSelect; AllowOneTypeMultiSelection starts
            // false.
            MultiSelect = false;
        }

        /// <summary>
        /// Whether more than one device may be picked.
        /// </summary>
        public bool MultiSelect { get; set; }

        /// <summary>
        /// Whether several devices may only be picked if they are all of the same device type.
        /// </summary>
        public bool AllowOneTypeMultiSelection { get; set; }

        public IEnumerable<Device> SelectedDevices
        {
            // A list copy in list order, so later check changes do not alter what was read.
            get { return lb_devices.CheckedItems.Cast<Device>().ToList(); }
        }

        private void lb_devices_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck is raised before the check state changes. The unchecks this handler makes
            // re-enter it with Unchecked and end here.
            if (e.NewValue != CheckState.Checked)
                { return; }

            Device device = (Device)lb_devices.Items[e.Index];
            // With both flags set, a Drive and another Drive checked, checking a CBox unchecks
            // both Drives and leaves only the CBox.
            for (int i = 0; i < lb_devices.Items.Count; i++)
            {
                if (i == e.Index || !lb_devices.GetItemChecked(i))
                    { continue; }

                // A single pick, or a pick of another device type where only one type may be
                // picked, replaces the earlier ones.
                if (!MultiSelect || (AllowOneTypeMultiSelection && ((Device)lb_devices.Items[i]).DeviceType != device.DeviceType))
                    { lb_devices.SetItemChecked(i, false); }
            }
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            if (lb_devices.CheckedItems.Count == 0)
            {
                MessageBox.Show(this, "Please select a device.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lb_devices = new System.Windows.Forms.CheckedListBox();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lb_devices
            //
            this.lb_devices.CheckOnClick = true;
            this.lb_devices.Location = new System.Drawing.Point(12, 12);
            this.lb_devices.Name = "lb_devices";
            this.lb_devices.Size = new System.Drawing.Size(260, 184);
            this.lb_devices.TabIndex = 0;
            this.lb_devices.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lb_devices_ItemCheck);
            //
            // btn_ok
            //
            this.btn_ok.Location = new System.Drawing.Point(116, 206);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 1;
            this.btn_ok.Text = "OK";
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            //
            // btn_cancel
            //
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(197, 206);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 2;
            this.btn_cancel.Text = "Cancel";
            //
            // SelectDeviceForm
            //
            this.AcceptButton = this.btn_ok;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(284, 241);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.lb_devices);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectDeviceForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select devices";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckedListBox lb_devices;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_cancel;

        #endregion
    }
}
