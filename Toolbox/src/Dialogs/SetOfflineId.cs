/*
 * Offers a node ID from 1 to 239 and only closes with OK when IdIsFree finds no other visible
 * device in DeviceManager holding it. Setting Device preloads that device's ID, and ChosenId is
 * read after OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.Dialogs
{
    /// <summary>
    /// Asks for a node ID (1 to 239) for a device; an ID already held by another device known to
    /// the toolbox is refused.
    /// </summary>
    public class SetOfflineId : Form
    {
        private Device m_device;

        public SetOfflineId()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The device whose ID is chosen; its current ID is offered first. May stay null for a
        /// device not created yet.
        /// </summary>
        public Device Device
        {
            get { return m_device; }
            set
            {
                m_device = value;
                // An ID outside 1 to 239 is not copied in, because NumericUpDown would reject it;
                // the field then keeps its earlier value, which is 1 after construction.
                if (value != null && value.ID >= nu_id.Minimum && value.ID <= nu_id.Maximum)
                    { nu_id.Value = value.ID; }
            }
        }

        public ushort ChosenId
        {
            get { return (ushort)nu_id.Value; }
            // A value outside 1 to 239 makes NumericUpDown throw ArgumentOutOfRangeException.
            set { nu_id.Value = value; }
        }

        /// <summary>
        /// True when no other device known to the toolbox holds the chosen ID.
        /// </summary>
        internal bool IdIsFree
        {
            // The device itself and hidden devices are skipped; with Device null, every visible
            // device is compared.
            get { return !DeviceManager.Instance.Devices.Any(d => d != m_device && d.Visible && d.ID == ChosenId); }
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            if (!IdIsFree)
            {
                MessageBox.Show(this, string.Format("The ID {0} is already used by another device.", ChosenId), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbl_id = new System.Windows.Forms.Label();
            this.nu_id = new System.Windows.Forms.NumericUpDown();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nu_id)).BeginInit();
            this.SuspendLayout();
            //
            // lbl_id
            //
            this.lbl_id.AutoSize = true;
            this.lbl_id.Location = new System.Drawing.Point(12, 15);
            this.lbl_id.Name = "lbl_id";
            this.lbl_id.Text = "Device ID:";
            //
            // nu_id
            //
            this.nu_id.Location = new System.Drawing.Point(90, 12);
            this.nu_id.Maximum = new decimal(new int[] { 239, 0, 0, 0 });
            this.nu_id.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nu_id.Name = "nu_id";
            this.nu_id.Size = new System.Drawing.Size(80, 20);
            this.nu_id.TabIndex = 0;
            this.nu_id.Value = new decimal(new int[] { 1, 0, 0, 0 });
            //
            // btn_ok
            //
            this.btn_ok.Location = new System.Drawing.Point(12, 45);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 1;
            this.btn_ok.Text = "OK";
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            //
            // btn_cancel
            //
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(95, 45);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 2;
            this.btn_cancel.Text = "Cancel";
            //
            // SetOfflineId
            //
            this.AcceptButton = this.btn_ok;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(184, 80);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.nu_id);
            this.Controls.Add(this.lbl_id);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetOfflineId";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Set device ID";
            ((System.ComponentModel.ISupportInitialize)(this.nu_id)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbl_id;
        private System.Windows.Forms.NumericUpDown nu_id;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_cancel;

        #endregion
    }
}
