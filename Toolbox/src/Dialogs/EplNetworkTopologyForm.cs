/*
 * Shows the POWERLINK network held by the shared EplNetworkTopology instance as a tree, lets the
 * user stage new node IDs per device, and writes them to the devices. When the form is shown, the
 * user confirms the NMT state and a scan starts. Each long operation runs on pool threads while a
 * DeviceSearchForm is shown modally on the UI thread, and ShowTopology then rebuilds the tree.
 * Right-click "Change ID" stages pairs in NewNodeIdPairs; Apply sends them through ManualAssignId
 * and rescans, and Reject rebuilds the tree from the current topology. Bus Connected and
 * Disconnected events switch toolbar buttons on and off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.EPL;

namespace Dorrevia.Toolbox.Dialogs
{
    internal partial class EplNetworkTopologyForm : Form
    {

        #region Private variables
        /// <summary>
        /// Added as a top-level italic node by text only, with no key and no Tag, so AddBranch's
        /// key search never matches it and device branches sit beside it at top level. Its missing
        /// Tag also means right-clicking it opens no menu.
        /// </summary>
        private const string pcNodeText = "PC [ID=240]";
        /// <summary>
        /// Staged ID changes: each device at most once, because the change handler removes an
        /// existing entry before adding. ShowTopology clears this list, so a rescan or reject drops
        /// every staged change.
        /// </summary>
        private List<KeyValuePair<EplNode, byte>> NewNodeIdPairs;
        private MainForm parentForm;
        private EplNetworkTopology eplNetworkTopology;
        #endregion

        public EplNetworkTopologyForm(MainForm parentForm)
        {
            DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
            InitializeComponent();
            InitializeTreeView();
            this.parentForm = parentForm;
            this.eplNetworkTopology = EplNetworkTopology.instance;
            NewNodeIdPairs = new List<KeyValuePair<EplNode, byte>>();

            // Bus events decide whether scan and auto-assign are usable; the designer creates all
            // four toolbar buttons disabled.
            BusManager.Instance.Connected += Instance_Connected;
            BusManager.Instance.Disconnected += Instance_Disconnected;
        }

        private void Instance_Connected(object sender, BusEventArgs e)
        {
            // Bus events may arrive on a non-UI thread. BeginInvoke re-runs this same method on
            // the UI thread without blocking the raising thread.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => Instance_Connected(sender, e)));
            }
            else
            {
                btn_scan.Enabled = true;
                btn_autoAssign.Enabled = true;
            }
        }

        private void Instance_Disconnected(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => Instance_Disconnected(sender, e)));
            }
            else
            {
                btn_scan.Enabled = false;
                btn_autoAssign.Enabled = false;
                btn_applyChanges.Enabled = false;
                btn_rejectChanges.Enabled = false;
            }
        }

        /// <summary>
        /// Used before every long operation, so the user cannot click nodes that are about to be
        /// replaced.
        /// </summary>
        private void InitializeTreeView()
        {
            treeView.Nodes.Clear();
            treeView.Enabled = false;
        }

        private void ShowTopology()
        {
            InitializeTreeView();
            // The tree is rebuilt with the devices' current IDs, so staged pairs would no longer
            // match what is displayed.
            NewNodeIdPairs.Clear();
            treeView.Nodes.Clear();
            treeView.Nodes.Add(pcNodeText).NodeFont = new Font(treeView.Font, FontStyle.Italic);

            // AddBranch tags only the last tree node of each path, so an ancestor device gets its
            // Tag only when that device's own entry is added.
            this.eplNetworkTopology.ForEach(
                delegate (EplLine line)
                {
                    line.ForEach(delegate (EplNode node) { AddBranch(node); });
                });

            // Together with the cancelled BeforeCollapse and the hidden plus/minus signs, this
            // keeps every branch expanded.
            treeView.ExpandAll();

            treeView.Enabled = true;
            btn_applyChanges.Enabled = false;
            btn_rejectChanges.Enabled = false;
        }

        /// <summary>
        /// Builds a "/"-separated label path from the device's fullPath plus the device itself, and
        /// uses each prefix with a trailing "/" as a tree node key. For an ancestor A with ID 1 and
        /// device B with ID 2, the keys are "A [ID=1]/" and "A [ID=1]/B [ID=2]/". Missing levels
        /// are created under the node found or created so far.
        /// </summary>
        private void AddBranch(EplNode eplNode)
        {
            TreeNode node = null;
            string[] subStrings;
            string tempPath = string.Empty;
            string inputPath = string.Empty;

            foreach (EplNode parentNode in eplNode.fullPath) { inputPath += string.Format("{0} [ID={1}]", ApplicationTypes.GetPreciseDeviceType(parentNode.applicationType), parentNode.devInfo.nodeId) + treeView.PathSeparator; }
            inputPath += string.Format("{0} [ID={1}]", ApplicationTypes.GetPreciseDeviceType(eplNode.applicationType), eplNode.devInfo.nodeId);

            subStrings = inputPath.Split(treeView.PathSeparator[0]);

            for (int i = 0; i < subStrings.Length; i++)
            {
                string stringPart = subStrings[i];
                tempPath += stringPart + treeView.PathSeparator;

                // Searches the keys at every depth, not only under the current node.
                TreeNode[] nodes = treeView.Nodes.Find(tempPath, true);
                if (nodes.Length == 0)
                {
                    if (node == null)
                    {
                        node = treeView.Nodes.Add(tempPath, stringPart);
                    }
                    else
                    {
                        node = node.Nodes.Add(tempPath, stringPart);
                    }
                }
                else
                {
                    List<EplNode> tempList = new List<EplNode>(eplNode.fullPath);
                    tempList.Add(eplNode);

                    // Tag is an object, so == compares references. A matching key is reused only
                    // when it belongs to the same EplNode at this depth; otherwise a new node with
                    // the same key is added, so two devices with identical labels stay separate.
                    if (nodes[nodes.Length - 1].Tag == tempList[i])
                    {
                        node = nodes[0];
                    }
                    else
                    {
                        if (node == null)
                        {
                            node = treeView.Nodes.Add(tempPath, stringPart);
                        }
                        else
                        {
                            node = node.Nodes.Add(tempPath, stringPart);
                        }
                    }
                }
            }
            // Only the deepest node is tagged. Intermediate nodes created above keep a null Tag
            // until their own device is added.
            if (node != null) { node.Tag = eplNode; }
        }

        private void ScanNetwork()
        {
            treeView.Enabled = false;
            bool taskCompleted = false;

            // The outer pool thread owns the progress dialog. The inner one does the bus work with
            // dialog.UpdateState as the progress callback. Invoke shows the dialog modally on the
            // UI thread and blocks the outer thread until the dialog closes.
            ThreadPool.QueueUserWorkItem(o =>
            {
                using (var dialog = new DeviceSearchForm())
                {
                    ThreadPool.QueueUserWorkItem(p =>
                    {
                        Thread.Sleep(200);
                        this.eplNetworkTopology.DetermineNetworkTopology(dialog.UpdateState);
                        taskCompleted = true;
                    });

                    this.Invoke(new MethodInvoker(() => dialog.ShowDialog(this.parentForm)));
                }

                // Polls every 5 ms until the worker sets the flag. Only then is the tree rebuilt
                // on the UI thread.
                while (!taskCompleted) { Thread.Sleep(5); }

                BeginInvoke(new MethodInvoker(() =>
                {
                    ShowTopology();
                    Cursor = Cursors.Default;
                }));

            });
        }

        /// <summary>
        /// Runs in two phases: write the staged IDs, then rescan so the tree shows what the devices
        /// now report. Each phase has its own dialog and waits for its worker before the next phase
        /// starts.
        /// </summary>
        private void ManualAssignId()
        {
            bool taskCompleted = false;

            ThreadPool.QueueUserWorkItem(o =>
            {
                using (var dialog = new DeviceSearchForm())
                {
                    ThreadPool.QueueUserWorkItem(p =>
                    {
                        Thread.Sleep(200);
                        EplNetworkTopology.instance.MultiManualAssignID((dialog.UpdateState), NewNodeIdPairs);
                        taskCompleted = true;
                    });

                    this.Invoke(new MethodInvoker(() => dialog.ShowDialog(this.parentForm)));
                }

                while (!taskCompleted) { Thread.Sleep(5); }

                // Must be reset before the second phase; otherwise the next wait loop would exit
                // at once.
                taskCompleted = false;
                using (var dialog = new DeviceSearchForm())
                {
                    ThreadPool.QueueUserWorkItem(p =>
                    {
                        Thread.Sleep(200);
                        this.eplNetworkTopology.DetermineNetworkTopology(dialog.UpdateState);
                        taskCompleted = true;
                    });

                    this.Invoke(new MethodInvoker(() => dialog.ShowDialog(this.parentForm)));
                }

                while (!taskCompleted) { Thread.Sleep(5); }

                BeginInvoke(new MethodInvoker(() =>
                {
                    // ShowTopology also clears NewNodeIdPairs, and the Apply and Reject buttons
                    // are disabled again.
                    ShowTopology();
                    MessageBox.Show("Node ID assignment completed.\nA complete power cycle is recommended to fully operate with devices", "Power cycle required.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Cursor = Cursors.Default;
                }));

            });
        }

        /// <summary>
        /// Asks for a start ID and an ordering. If the dialog is cancelled, nothing changes. On OK,
        /// the IDs are assigned and the network is rescanned, in the same two-phase pattern as
        /// ManualAssignId.
        /// </summary>
        private void AutoAssignId()
        {
            using (var idAssignDialog = new EplSetIdDialog(this.eplNetworkTopology, false, "", true, 0))
            {
                if (idAssignDialog.ShowDialog() == DialogResult.OK)
                {
                    byte newId = idAssignDialog.SelectedId;
                    enumOrder ordering = idAssignDialog.SelectedOrder;

                    bool scanCompleted = false;
                    // The tree is cleared and disabled before the workers start, because its nodes
                    // describe the old IDs.
                    InitializeTreeView();
                    treeView.Focus();

                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        using (var dialog = new DeviceSearchForm())
                        {
                            ThreadPool.QueueUserWorkItem(p =>
                            {
                                Thread.Sleep(200);
                                this.eplNetworkTopology.AutoAssignId(dialog.UpdateState, ref newId, ordering);
                                scanCompleted = true;
                            });

                            this.Invoke(new MethodInvoker(() => dialog.ShowDialog(this.parentForm)));
                        }

                        while (!scanCompleted) { Thread.Sleep(5); }

                        scanCompleted = false;
                        using (var dialog = new DeviceSearchForm())
                        {
                            ThreadPool.QueueUserWorkItem(p =>
                            {
                                Thread.Sleep(200);
                                this.eplNetworkTopology.DetermineNetworkTopology(dialog.UpdateState);
                                scanCompleted = true;
                            });

                            this.Invoke(new MethodInvoker(() => dialog.ShowDialog(this.parentForm)));
                        }

                        while (!scanCompleted) { Thread.Sleep(5); }

                        BeginInvoke(new MethodInvoker(() =>
                        {
                            ShowTopology();
                            MessageBox.Show("Node ID assignment completed.\nA complete power cycle is recommended to fully operate with devices", "Power cycle required.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            Cursor = Cursors.Default;
                        }));
                    });
                }
            }
        }

        private void btn_scan_Click(object sender, EventArgs e)
        {
            this.btn_autoAssign.Enabled = false;
            this.btn_applyChanges.Enabled = false;
            this.btn_scan.Enabled = false;

            InitializeTreeView();
            // ScanNetwork only queues the work and returns, so the lines below run while the scan
            // is still going.
            ScanNetwork();

            this.btn_autoAssign.Enabled = true;
            this.btn_applyChanges.Enabled = false;
            this.btn_scan.Enabled = true;
        }

        private void btn_autoAssign_Click(object sender, EventArgs e)
        {
            AutoAssignId();
        }

        private void btn_applyChanges_Click(object sender, EventArgs e)
        {
            string message = "Do you confirm the following changes?";
            string description = string.Empty;

            // One confirmation line per staged pair, for example "X [ID=3]  to  X [ID=5]", because
            // the same description fills both sides.
            foreach (KeyValuePair<EplNode, byte> eplNodeMapping in NewNodeIdPairs)
            {
                description = ApplicationTypes.GetPreciseDeviceType(eplNodeMapping.Key.applicationType);
                message += Environment.NewLine;
                message += Environment.NewLine;
                message += string.Format("{0} [ID={1}]  to  {0} [ID={2}]", description, eplNodeMapping.Key.devInfo.nodeId, eplNodeMapping.Value);
            }

            DialogResult res = MessageBox.Show(this, message, "Manual node ID assignment.", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            // Yes writes the IDs. No rebuilds the tree, which discards every staged pair.
            switch (res)
            {
                case DialogResult.Yes:
                    ManualAssignId();
                    break;
                case DialogResult.No:
                    btn_rejectChanges_Click(sender, e);
                    break;
            }
        }

        private void btn_rejectChanges_Click(object sender, EventArgs e)
        {
            ShowTopology();
        }

        private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Selects the clicked node so the menu handler can read it from SelectedNode. Only
            // nodes with a Tag, which are devices, get a menu.
            Point p = new Point(e.X, e.Y);
            TreeNode node = treeView.GetNodeAt(p);
            treeView.SelectedNode = node;

            if (treeView.SelectedNode.Tag != null)
            {
                switch (e.Button)
                {
                    case MouseButtons.Right:
                        // The menu is rebuilt on each right-click, so only one Click handler is
                        // attached to the single entry.
                        ContextMenu.Items.Clear();
                        ContextMenu.Items.Add("Change ID").Click += new EventHandler(changeNodeIdMenuEntry_Click);
                        ContextMenu.Show(treeView, p);
                        break;
                }
            }
        }

        private void changeNodeIdMenuEntry_Click(object sender, EventArgs e)
        {
            // Exact type comparison, so only an EplNode Tag qualifies, not a subclass.
            if (treeView.SelectedNode.Tag.GetType() == typeof(EplNode))
            {
                EplNode targetNode = (EplNode)treeView.SelectedNode.Tag;
                string moduleCode = ApplicationTypes.GetPreciseDeviceType(targetNode.applicationType);

                // The device's current node ID is passed to the dialog as a byte.
                using (var dialog = new EplSetIdDialog(this.eplNetworkTopology, true, moduleCode, true, (byte)targetNode.devInfo.nodeId))
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        TreeNode node = treeView.SelectedNode;

                        // Bold text shows which devices have staged changes; the label shows the
                        // new ID before it is applied.
                        Font newFont = new Font(node.TreeView.Font, node.TreeView.Font.Style | FontStyle.Bold);
                        node.Text = string.Format("{0} [ID={1}]", moduleCode, dialog.SelectedId);
                        node.NodeFont = newFont;
                        node.Text += string.Empty;

                        // When no entry matches, Find returns a default pair whose Key is null,
                        // which the check below relies on.
                        KeyValuePair<EplNode, byte> removePair = NewNodeIdPairs.Find(kvpn => kvpn.Key == targetNode);
                        if (removePair.Key != null) { NewNodeIdPairs.Remove(removePair); }
                        NewNodeIdPairs.Add(new KeyValuePair<EplNode, byte>(targetNode, dialog.SelectedId));

                        // Staged changes exist now, so both apply and undo become available.
                        btn_applyChanges.Enabled = true;
                        btn_rejectChanges.Enabled = true;
                    }
                }
            }
        }

        private void treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Every collapse is cancelled, so the tree always shows the full topology.
            e.Cancel = true;
        }

        private void eplIdAssignmentForm_Shown(object sender, EventArgs e)
        {
            // Yes starts a scan through the scan button handler. Any other answer closes the form
            // without touching the bus.
            if (MessageBox.Show("Plese, note that ID assignment requires all device to be in Basic Ethernet NMT state." + Environment.NewLine + "Do you confirm that all devices are really in Basic Ethernet NMT state?",
                                "Basic Ethernet NMT state required.", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                btn_scan_Click(sender, e);
            }
            else
            {
                this.Close();
            }
        }
    }
}
