/*
 * Collects a node ID for one POWERLINK node, or a first ID and a numbering order for many, and
 * only closes with OK once the IDs pass CheckSelection. The constructor fixes the mode and what
 * the IDs are compared against. btn_ok_Click runs CheckSelection, which gathers the nodes being
 * assigned and the IDs held by the rest of the topology and passes them to the static CheckIds.
 * Callers read SelectedId and SelectedOrder after an OK result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.EPL;

namespace Dorrevia.Toolbox.Dialogs
{
    /// <summary>
    /// Asks for POWERLINK node IDs: for one node (manual assignment) the new ID, which no other
    /// node of the topology may hold; for automatic assignment the first ID and, where the
    /// devices support it, the order in which the following nodes are numbered.
    /// </summary>
    public class EplSetIdDialog : Form
    {
        private const byte MIN_NODE_ID = 1;
        private const byte MAX_NODE_ID = 239;

        private readonly EplNetworkTopology m_topology;
        private readonly bool m_singleNode;
        private readonly byte m_currentId;
        /// <summary>
        /// Lines of nodes to be numbered in automatic mode; null means every node of m_topology is
        /// numbered.
        /// </summary>
        private readonly List<EplLine> m_subTopology;

        public EplSetIdDialog(EplNetworkTopology topology, bool singleNode, string moduleCode, bool directionEnabled, byte currentId)
            : this(topology, singleNode, moduleCode, directionEnabled, currentId, null)
        {
        }

        public EplSetIdDialog(EplNetworkTopology topology, bool singleNode, string moduleCode, bool directionEnabled, byte currentId, List<EplLine> subTopology)
        {
            InitializeComponent();

            m_topology = topology;
            m_singleNode = singleNode;
            m_currentId = currentId;
            m_subTopology = subTopology;

            Text = singleNode ? "Change node ID" : "Automatic ID assignment";
            lbl_module.Text = singleNode ? string.Format("{0} [ID={1}]", moduleCode, currentId) : "First node ID:";
            // NumericUpDown rejects a Value outside Minimum..Maximum, so the start value is
            // clamped: a current ID of 0 opens at 1 and one of 240 opens at 239. Automatic mode
            // always starts at 1.
            nu_id.Value = Math.Max(MIN_NODE_ID, Math.Min(MAX_NODE_ID, singleNode ? (int)currentId : (int)MIN_NODE_ID));
            cb_order.SelectedIndex = (int)enumOrder.ASCENDING;
            // The order can only be changed in automatic mode, and only when the caller allows it;
            // single mode hides it.
            cb_order.Enabled = directionEnabled && !singleNode;
            cb_order.Visible = !singleNode;
        }

        public byte SelectedId
        {
            get { return (byte)nu_id.Value; }
        }

        public enumOrder SelectedOrder
        {
            // Index -1 (no item selected) is read as 0, the index that the constructor sets for
            // ascending.
            get { return (enumOrder)Math.Max(0, cb_order.SelectedIndex); }
        }

        /// <summary>
        /// Why the chosen ID cannot be used, or null when it can: the IDs given out (one, or one
        /// per assigned node counted on from the first ID in the chosen order) must lie within 1
        /// to 239 and must not be held by a node of the network that is not being assigned.
        /// </summary>
        internal string CheckSelection()
        {
            List<EplNode> allNodes = m_topology != null ? m_topology.GetListOfAllNodes().ToList() : new List<EplNode>();
            // In single mode the nodes holding the current ID are the ones changed, so their own
            // ID does not count as taken.
            List<EplNode> assigned = m_singleNode
                ? allNodes.Where(node => Convert.ToInt32(node.devInfo.nodeId) == m_currentId).ToList()
                : (m_subTopology != null ? m_subTopology.SelectMany(line => line).ToList() : allNodes);
            // In automatic mode without a sub-topology, assigned is the whole network, so no ID
            // counts as taken and only the range is checked.
            HashSet<int> usedIds = new HashSet<int>(allNodes.Except(assigned).Select(node => Convert.ToInt32(node.devInfo.nodeId)));

            // An empty assignment still has its first ID checked.
            int count = m_singleNode ? 1 : Math.Max(1, assigned.Count);
            return CheckIds(SelectedId, count, SelectedOrder == enumOrder.ASCENDING ? 1 : -1, usedIds);
        }

        /// <summary>
        /// Why count nodes cannot be numbered from firstId on in steps of step, or null when they
        /// can: each ID must lie within 1 to 239 and must not be one of usedIds.
        /// </summary>
        public static string CheckIds(int firstId, int count, int step, ICollection<int> usedIds)
        {
            for (int i = 0; i < count; i++)
            {
                // Descending from 5 with 10 nodes gives 5, 4, 3, 2, 1, 0; the check fails at 0
                // with the range message, and the later IDs are never reached.
                int id = firstId + i * step;
                if (id < MIN_NODE_ID || id > MAX_NODE_ID)
                    { return string.Format("{0} nodes cannot be numbered from ID {1} within {2} to {3}.", count, firstId, MIN_NODE_ID, MAX_NODE_ID); }
                if (usedIds.Contains(id))
                    { return string.Format("The node ID {0} is already used in the network.", id); }
            }
            return null;
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            string error = CheckSelection();
            // On a problem the dialog stays open so the user can pick another ID.
            if (error != null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbl_module = new System.Windows.Forms.Label();
            this.nu_id = new System.Windows.Forms.NumericUpDown();
            this.cb_order = new System.Windows.Forms.ComboBox();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nu_id)).BeginInit();
            this.SuspendLayout();
            //
            // lbl_module
            //
            this.lbl_module.Location = new System.Drawing.Point(12, 15);
            this.lbl_module.Name = "lbl_module";
            this.lbl_module.Size = new System.Drawing.Size(140, 18);
            //
            // nu_id
            //
            this.nu_id.Location = new System.Drawing.Point(158, 12);
            this.nu_id.Maximum = new decimal(new int[] { MAX_NODE_ID, 0, 0, 0 });
            this.nu_id.Minimum = new decimal(new int[] { MIN_NODE_ID, 0, 0, 0 });
            this.nu_id.Name = "nu_id";
            this.nu_id.Size = new System.Drawing.Size(70, 20);
            this.nu_id.TabIndex = 0;
            //
            // cb_order
            //
            this.cb_order.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_order.Items.AddRange(new object[] { "Ascending", "Descending" });
            this.cb_order.Location = new System.Drawing.Point(158, 40);
            this.cb_order.Name = "cb_order";
            this.cb_order.Size = new System.Drawing.Size(100, 21);
            this.cb_order.TabIndex = 1;
            //
            // btn_ok
            //
            this.btn_ok.Location = new System.Drawing.Point(102, 72);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 2;
            this.btn_ok.Text = "OK";
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            //
            // btn_cancel
            //
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(183, 72);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 3;
            this.btn_cancel.Text = "Cancel";
            //
            // EplSetIdDialog
            //
            this.AcceptButton = this.btn_ok;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(270, 107);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.cb_order);
            this.Controls.Add(this.nu_id);
            this.Controls.Add(this.lbl_module);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EplSetIdDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.nu_id)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lbl_module;
        private System.Windows.Forms.NumericUpDown nu_id;
        private System.Windows.Forms.ComboBox cb_order;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_cancel;

        #endregion
    }
}
