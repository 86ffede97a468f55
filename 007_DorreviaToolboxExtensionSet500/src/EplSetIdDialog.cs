using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.EPL;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// Asks for the POWERLINK ID (manual assignment) or the start ID and order (automatic
    /// assignment of a sub topology). IDs held by other nodes of the network are refused.
    /// </summary>
    public partial class EplSetIdDialog : Form
    {
        private const byte MinId = 1;
        private const byte MaxId = 239;

        private readonly HashSet<uint> m_usedIds = new HashSet<uint>();
        private readonly bool m_manualAssignment;
        private readonly int m_deviceCount;

        /// <param name="topology">The network, whose other nodes' IDs may not be taken.</param>
        /// <param name="manualAssignment">True for one device, false for a whole sub topology.</param>
        /// <param name="deviceTypeName">Type of the device that gets the ID (manual assignment).</param>
        /// <param name="directionEnabled">Whether the assignment order can be chosen.</param>
        /// <param name="currentId">The device's present ID (manual assignment).</param>
        /// <param name="subTopology">The lines that are assigned (automatic assignment).</param>
        public EplSetIdDialog(EplNetworkTopology topology, bool manualAssignment, string deviceTypeName, bool directionEnabled, byte currentId, List<EplLine> subTopology)
        {
            InitializeComponent();

            m_manualAssignment = manualAssignment;

            List<EplNode> assignedNodes = subTopology != null ? subTopology.SelectMany(line => line).ToList() : new List<EplNode>();
            m_deviceCount = manualAssignment ? 1 : assignedNodes.Count;

            foreach (EplNode node in topology.GetListOfAllNodes())
            {
                bool beingAssigned = manualAssignment ? node.devInfo.nodeId == currentId : assignedNodes.Contains(node);
                if (!beingAssigned)
                {
                    m_usedIds.Add(node.devInfo.nodeId);
                }
            }

            if (manualAssignment)
            {
                lbl_description.Text = string.Format("New POWERLINK ID for the {0} with ID {1}:", deviceTypeName, currentId);
            }
            else
            {
                lbl_description.Text = string.Format("Start ID for the automatic assignment of {0} device(s):", m_deviceCount);
            }

            gb_order.Enabled = directionEnabled;
            nu_id.Value = currentId >= MinId && currentId <= MaxId ? currentId : MinId;
            CheckId();
        }

        /// <summary>
        /// The chosen ID, or the start ID of an automatic assignment.
        /// </summary>
        public byte SelectedId
        {
            get { return (byte)nu_id.Value; }
        }

        public enumOrder SelectedOrder
        {
            get { return rb_descending.Checked ? enumOrder.DESCENDING : enumOrder.ASCENDING; }
        }

        /// <summary>
        /// The IDs the assignment gives out, from the selected ID on in the selected order.
        /// </summary>
        private IEnumerable<int> IdsToAssign()
        {
            int step = SelectedOrder == enumOrder.DESCENDING ? -1 : 1;
            return Enumerable.Range(0, m_deviceCount).Select(i => SelectedId + (i * step));
        }

        private void CheckId()
        {
            string error = string.Empty;
            List<int> ids = IdsToAssign().ToList();

            if (ids.Any(id => id < MinId || id > MaxId))
            {
                error = string.Format("The IDs must lie between {0} and {1}.", MinId, MaxId);
            }
            else
            {
                int taken = ids.FirstOrDefault(id => m_usedIds.Contains((uint)id));
                if (taken != 0)
                {
                    error = string.Format("ID {0} is already used by another device.", taken);
                }
            }

            lbl_error.Text = error;
            btn_ok.Enabled = error.Length == 0;
        }

        private void nu_id_ValueChanged(object sender, EventArgs e)
        {
            CheckId();
        }

        private void rb_order_CheckedChanged(object sender, EventArgs e)
        {
            CheckId();
        }
    }
}
