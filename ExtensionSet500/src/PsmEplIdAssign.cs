/*
 * Lets the user view and change the node IDs of devices reached through both Ethernet ports of the
 * selected PSM device, shown as two tree views, by automatic assignment per port or by a
 * right-click change on one node. OnSetDevice runs only when the device is online, not reached
 * over X20, in a fieldbus state that allows firmware download and in NMT_CS_PRE_OPERATIONAL2;
 * otherwise every control stays disabled. When it passes, it reads two sub-topologies relative to
 * the device from the EplNetworkTopology singleton, checks that no device in them shares the
 * device's ID, and probes which port is active into PortEth. RefreshLines and the assignment
 * methods then use PortEth to pair each tree with a sub-topology. The refresh button rescans the
 * network on pool threads and rebuilds the trees on the UI thread, and NMT state changes enable or
 * disable the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.EPL;
using Dorrevia.Toolbox.BusinessLogic.PsmControl;
using Dorrevia.Toolbox.Dialogs;
using Dorrevia.Toolbox.ExtensionSet500.Properties;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public class PsmEplIdAssign : ExtensionForm
    {
        /// <summary>
        /// Label of the node standing for the PC; ShowTopology adds it only to the tree that shows
        /// subTopology1, the reverse side of the device.
        /// </summary>
        private const string pcNodeText = "PC [ID=240]";

        /// <summary>
        /// One static pen of width 2 shared by every instance of this form; pn_main_Paint draws the
        /// connector lines with it.
        /// </summary>
        private static Pen pen = new Pen(Color.Black, 2);

        /// <summary>
        /// Topology node of the device this form edits, set in OnSetDevice; tree building, position
        /// indexes and the ID check all measure against it.
        /// </summary>
        private EplNode m_eplNode;
        /// <summary>
        /// Lines from GetReverseTopology for m_eplNode; shown in tree 1 when PortEth is 0, in tree
        /// 2 when it is 1.
        /// </summary>
        public List<EplLine> subTopology1;
        /// <summary>
        /// Lines from GetRightTopology for m_eplNode; shown in the tree that subTopology1 does not
        /// use.
        /// </summary>
        public List<EplLine> subTopology2;
        // This sub-tool displays all the devices found to be connected to the PSM under test.
        // Assignment will always be made as per the port the PSM is connected to on the Fieldbus.
        //
        int PortEth; //0 = ethernet port 1 // 1 = ethernet port 2

        private IContainer components;
        private ContextMenuStrip ContextMenu;
        private ToolStrip toolStrip1;
        private ToolStripButton btn_refresh;
        private Panel pn_main;
        private PictureBox psmIcon;
        private SplitContainer splitContainer;
        private TreeView treeViewLine1;
        private TreeView treeViewLine2;
        private Button btn_autoAssign1;
        private Label lbl_line1;
        private Button btn_autoAssign2;
        private Label lbl_line2;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lbl_statusStrip;

        /// <summary>
        /// Only builds the controls; everything that depends on the device happens in OnSetDevice.
        /// </summary>
        public PsmEplIdAssign()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so CheckFieldbusType and its message box run only
        /// after the online and X20 checks pass. On any failure the method returns before
        /// subscribing to NMT changes or loading a topology, so the form stays empty and disabled.
        /// </summary>
        protected override void OnSetDevice()
        {
            Text = String.Format("ID Assignment - {0}", Device.ToString());

            if ((DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
                && !BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20
                && CheckFieldbusType(displayMessageOnError: true)
                && Device.NmtState == enumNMTState.NMT_CS_PRE_OPERATIONAL2)
            {
                // Controls are enabled before the ID check below, which may disable them again.
                SetPsmControlState(true);
            }
            else
            {
                // Disable all controls
                SetPsmControlState(false);
                return;
            }

            // Subscribe to NMT state changed events
            Device.NmtStateChanged += Device_NmtStateChanged;

            // Unsubscribe
            FormClosed += (o, e) =>
            {
                // Undoes the subscription above so the device no longer calls into this form after
                // it is closed.
                Device.NmtStateChanged -= Device_NmtStateChanged;
            };

            // Both sub-topologies come from whatever topology the singleton last determined;
            // ScanNetwork recomputes them for the same m_eplNode.
            m_eplNode = EplNetworkTopology.instance.GetNode(Device);
            subTopology1 = EplNetworkTopology.instance.GetReverseTopology(m_eplNode);
            subTopology2 = EplNetworkTopology.instance.GetRightTopology(m_eplNode);

            // Check for repeated IDs
            if (CheckDeviceIdUniqueness(subTopology1, m_eplNode) &&
                CheckDeviceIdUniqueness(subTopology2, m_eplNode))
            {
                // Determine the port to identify the devices on the topology
                PsmDevice psmDevice = Device as PsmDevice;
                // TestPortEth(0) decides the port: true gives PortEth 0, false gives 1, so every
                // other value is impossible after this line.
                PsmControl psmControl = PsmControl.GetPsmControl(psmDevice);
                PortEth = psmControl.IdAssignment.TestPortEth(0) ? 0 : 1;
                RefreshLines();
            }
            else
            {
                // Reached when the device's own ID also appears in either sub-topology; the trees
                // stay unfilled because SetPsmControlState(false) clears them.
                MessageBox.Show(
                    "The ID of selected device is not unique. \nPlease, either change its ID before using this sub-tool \nor go to [Tools] - [Multiple device functionalities] - [ID assignment] instead",
                    "ID assignment warning.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                SetPsmControlState(false);
            }
        }

        /// <summary>
        /// Returns the result of StateSupportsFirmwareDownload unchanged; the out reason is shown
        /// only when displayMessageOnError is true and the check fails.
        /// </summary>
        private bool CheckFieldbusType(bool displayMessageOnError)
        {
            if (!BusManager.Instance.StateSupportsFirmwareDownload(out string reason))
            {
                if (displayMessageOnError)
                {
                    MessageBox.Show($"The current fieldbus state does not support the ID assignment functionality.\n\n{reason}", "ID assignment",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return false;
            }
            return true;
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        { }

        /// <summary>
        /// State is always an EmptyExtensionState, so LoadInternalState has nothing to restore and
        /// InternalStateType names that same type.
        /// </summary>
        public override InternalExtensionState CaptureInternalState()
        { return new EmptyExtensionState(); }

        protected override string HelpKeyword
        { get { return string.Empty; } }

        protected override string HelpNamespace
        { get { return string.Empty; } }

        public override void LoadInternalState(InternalExtensionState state)
        { }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override String FormExtensionType()
        {
            // GetType is not virtual, so base.GetType() still yields the runtime type of this
            // form.
            return (base.GetType().AssemblyQualifiedName);
        }

        // Fill the treeviews appropriately
        private void RefreshLines()
        {
            // Pairs trees with sub-topologies: PortEth 0 puts subTopology1 in tree 1 and
            // subTopology2 in tree 2, PortEth 1 swaps them. Any other value leaves both trees as
            // they are.
            switch (PortEth)
            {
                case 0:
                    ShowTopology(treeViewLine1, subTopology1);
                    ShowTopology(treeViewLine2, subTopology2);
                    break;
                case 1:
                    ShowTopology(treeViewLine1, subTopology2);
                    ShowTopology(treeViewLine2, subTopology1);
                    break;
            }
        }

        /// <summary>
        /// Returns at once; an outer pool work item owns the search dialog while an inner one
        /// computes the topology, and the captured local taskCompleted is the only link between
        /// them. The wait cursor set here is reset only in the final BeginInvoke.
        /// </summary>
        private void ScanNetwork()
        {
            Cursor = Cursors.WaitCursor;

            bool taskCompleted = false;
            ThreadPool.QueueUserWorkItem((object o) =>
            {
                // The search form is created on the pool thread but shown through Invoke on the UI
                // thread, and it is disposed when that blocking Invoke returns.
                using (DeviceSearchForm form = new DeviceSearchForm())
                {
                    ThreadPool.QueueUserWorkItem((object p) =>
                    {
                        Thread.Sleep(200); //to give user time to see the dialog
                        // form.UpdateState is passed as the progress callback, so the dialog is
                        // updated while DetermineNetworkTopology runs on this thread.
                        EplNetworkTopology.instance.DetermineNetworkTopology(form.UpdateState);
                        taskCompleted = true;
                    });
                    // Invoke blocks this pool thread until the modal dialog closes, so the using
                    // block ends only after that.
                    Invoke(new MethodInvoker(() => { form.ShowDialog(this); }));
                }

                // Blocking wait until ScanNetwork task has completed.
                while (!taskCompleted)
                {
                    // Polls every 5 ms so that the trees are rebuilt only after the topology has
                    // been determined, even when the dialog closed first.
                    Thread.Sleep(5);
                }

                BeginInvoke(new MethodInvoker(() =>
                {
                    // Runs on the UI thread via BeginInvoke, since it replaces the fields and tree
                    // contents that UI handlers read.
                    subTopology1 = EplNetworkTopology.instance.GetReverseTopology(m_eplNode);
                    subTopology2 = EplNetworkTopology.instance.GetRightTopology(m_eplNode);
                    RefreshLines();

                    this.Cursor = Cursors.Default;
                }));
            });
        }

        /// <summary>
        /// A null topology returns before clearing, so the tree keeps its old content. Every node
        /// of every line is added through AddBranch, which merges shared path prefixes; then the PC
        /// entry is added in the tree showing subTopology1. Nodes added here for the PC and the
        /// device path get an italic font and no Tag, so the click handlers ignore them. The tree
        /// holding the PC disables its own auto-assign button and enables the other.
        /// </summary>
        private void ShowTopology(TreeView treeView, List<EplLine> topology)
        {
            if (topology == null) return;

            treeView.Nodes.Clear();

            topology.ForEach((EplLine line) =>
            {
                line.ForEach((EplNode node) =>
                {
                    AddBranch(treeView, node, m_eplNode);
                });
            });

            //Show PC and target comm device
            TreeNode focusNode = null;
            // A device with no parent gets a tree that holds only the PC entry; the branches just
            // added are cleared again.
            if (m_eplNode.parent == null)
            {
                if (treeView == treeViewLine1 && PortEth == 0)
                {
                    treeView.Nodes.Clear();
                    focusNode = treeView.Nodes.Add(pcNodeText);
                    focusNode.NodeFont = new Font(treeView.Font, FontStyle.Italic);
                    
                    btn_autoAssign1.Enabled = false;
                    btn_autoAssign2.Enabled = true;
                }
                else if (treeView == treeViewLine2 && PortEth == 1)
                {
                    treeView.Nodes.Clear();
                    focusNode = treeView.Nodes.Add(pcNodeText);
                    focusNode.NodeFont = new Font(treeView.Font, FontStyle.Italic);
                    
                    btn_autoAssign1.Enabled = true;
                    btn_autoAssign2.Enabled = false;
                }
            }
            else
            {
                // The device path is hung below the last root node: the reversed fullPath is added
                // as a chain, each entry a child of the previous one.
                focusNode = treeView.Nodes[treeView.Nodes.Count - 1];
                List<EplNode> tmpList = new List<EplNode>(m_eplNode.fullPath);
                tmpList.Reverse();

                if (treeView == treeViewLine1 && PortEth == 0)
                {
                    foreach (EplNode node in tmpList)
                    {
                        focusNode = focusNode.Nodes.Add($"{ApplicationTypes.GetPreciseDeviceType(node.applicationType)} [ID={node.devInfo.nodeId}]");
                        focusNode.NodeFont = new Font(treeView.Font, FontStyle.Italic);
                    }

                    // The PC entry becomes a sibling of the last chain entry, under that entry's
                    // parent.
                    focusNode = focusNode.Parent;
                    focusNode = focusNode.Nodes.Add(pcNodeText);
                    focusNode.NodeFont = new Font(treeView.Font, FontStyle.Italic);
                    
                    btn_autoAssign1.Enabled = false;
                    btn_autoAssign2.Enabled = true;
                }
                else if (treeView == treeViewLine2 && PortEth == 1)
                {
                    foreach (EplNode node in tmpList)
                    {
                        focusNode = focusNode.Nodes.Add($"{ApplicationTypes.GetPreciseDeviceType(node.applicationType)} [ID={node.devInfo.nodeId}]");
                        focusNode.NodeFont = new Font(treeView.Font, FontStyle.Italic);
                    }

                    focusNode = focusNode.Parent;
                    focusNode = focusNode.Nodes.Add(pcNodeText);
                    focusNode.NodeFont = new Font(treeView.Font, FontStyle.Italic);
                    
                    btn_autoAssign1.Enabled = true;
                    btn_autoAssign2.Enabled = false;
                }
            }

            //expand tree after loading
            treeView.ExpandAll();
        }

        /// <summary>
        /// Builds one label per step "&lt;type&gt; [ID=n]" from eplNode.fullPath plus eplNode
        /// itself, joined by the tree's PathSeparator. A label's key is the cumulative path with a
        /// trailing separator, e.g. "A [ID=1]/B [ID=2]/", and Find searches the whole tree for it.
        /// Only the last node of the branch receives eplNode as Tag, which makes it clickable.
        /// </summary>
        private void AddBranch(TreeView treeView, EplNode eplNode, EplNode psm)
        {
            TreeNode currentParent = null;
            string pathBuilder = string.Empty;
            string mainPath = string.Empty;

            // get full path and add target node
            List<EplNode> tmpList = new List<EplNode>(eplNode.fullPath);
            tmpList.Add(eplNode);

            // check if the PSM has predecessors and remove them from the list
            if (psm.parent != null)
            {
                // When the PSM has a parent, the leading entries covering the parent's own path
                // and the parent itself are dropped. Example: a parent whose fullPath holds one
                // node removes two entries, so a five-entry list keeps its last three.
                List<EplNode> psmFullPath = new List<EplNode>(psm.parent.fullPath);
                psmFullPath.Add(psm.parent);
                tmpList.RemoveRange(0, psmFullPath.Count);
            }

            // create path
            for (int index = 0; index < tmpList.Count; index++)
            {
                if (index != 0)
                {
                    mainPath += treeView.PathSeparator;
                }
                mainPath += $"{ApplicationTypes.GetPreciseDeviceType(tmpList[index].applicationType)} [ID={tmpList[index].devInfo.nodeId}]";
            }

            // Splits on the first separator character only, giving one key per label as long as no
            // label contains that character.
            string[] keys = mainPath.Split(treeView.PathSeparator[0]);

            // Create final path based on returned array values
            for (int idx = 0; idx < keys.Length; idx++)
            {
                string path = keys[idx];
                pathBuilder += path + treeView.PathSeparator;

                // Try to find the node on the tree according with the path
                TreeNode[] treeNodes = treeView.Nodes.Find(pathBuilder, true);

                // No node with this key yet: a new one is added at the root for the first step, or
                // under the node chosen by the previous step.
                if (treeNodes.Length == 0) // 0 = no matching is found
                {
                    if (currentParent == null)
                    {
                        currentParent = treeView.Nodes.Add(pathBuilder, path);
                    }
                    else
                    {
                        currentParent = currentParent.Nodes.Add(pathBuilder, path);
                    }
                }
                else if (treeNodes[treeNodes.Length - 1].Tag == tmpList[idx])
                {
                    currentParent = treeNodes[0];
                }
                else
                {
                    if (currentParent == null)
                    {
                        currentParent = treeView.Nodes.Add(pathBuilder, path);
                    }
                    else
                    {
                        currentParent = currentParent.Nodes.Add(pathBuilder, path);
                    }
                }
            }

            if (currentParent != null)
            {
                currentParent.Tag = eplNode;
            }
        }

        /// <summary>
        /// lineIndex is the physical port; PortEth == lineIndex selects subTopology1, matching
        /// RefreshLines. Example: PortEth 1 and the second button give lineIndex 1, so subTopology1
        /// is used, which tree 2 displays.
        /// </summary>
        private void AutoAssign(uint lineIndex)
        {
            PsmDeviceAssignmentErrorCode errorCode = 0;
            uint assignedNodes = 0;

            List<EplLine> tmpList = (PortEth == lineIndex) ? subTopology1 : subTopology2;

            //identify if this version supports direction selection
            PsmDevice psmDevice = Device as PsmDevice;
            PsmControl psmControl = PsmControl.GetPsmControl(psmDevice);
            // Whether the PSM supports choosing a direction decides whether the dialog offers it.
            bool psmSupportsDirection = psmControl.IdAssignment.SupportsAssignmentDirection();

            using (EplSetIdDialog assignmentDialog = new EplSetIdDialog(EplNetworkTopology.instance, false, "", psmSupportsDirection, 0, tmpList))
            {
                if (assignmentDialog.ShowDialog() == DialogResult.OK)
                {
                    ParentForm.Cursor = Cursors.WaitCursor;
                    lbl_statusStrip.Text = "Performing automatic ID assignment.";
                    lbl_statusStrip.Visible = true;
                    // Forces a repaint so the status text is visible before the blocking
                    // AutoAssign call runs on the UI thread.
                    Refresh();

                    // Disabling also clears both trees; they stay empty after the assignment until
                    // the user refreshes.
                    SetPsmControlState(false);

                    string resultMessage = string.Empty;
                    // Three outcomes: full success, partial success with a count of assigned
                    // devices, or none assigned. The device environment is cleared whenever at
                    // least one device got a new ID.
                    if (psmControl.IdAssignment.AutoAssign(lineIndex, assignmentDialog.SelectedId, assignmentDialog.SelectedOrder, out errorCode, out assignedNodes))
                    {
                        psmControl.IdAssignment.ClearDeviceEnvironment();
                        resultMessage = "Automatic ID assignment complete.";
                    }
                    else if (assignedNodes > 0)
                    {
                        psmControl.IdAssignment.ClearDeviceEnvironment();
                        resultMessage = "Automatic ID assignment not complete. Devices successful assigned: " + assignedNodes;
                    }
                    else
                    {
                        resultMessage = "Automatic ID assignment not complete.";
                    }

                    // Controls return, but both auto-assign buttons stay disabled until an NMT
                    // state change or a refresh runs ShowTopology again.
                    SetPsmControlState(true);
                    btn_autoAssign1.Enabled = false;
                    btn_autoAssign2.Enabled = false;
                    lbl_statusStrip.Text = resultMessage;

                    ParentForm.Cursor = Cursors.Default;
                    // Runs on success as well, since NoError shows the power-cycle notice.
                    CheckErrorCode(errorCode);
                }
            }
        }

        /// <summary>
        /// The dialog opens with the node's current ID cast to a byte and the direction option
        /// always enabled; no line list is passed.
        /// </summary>
        private void ManualAssign(uint lineIndex, EplNode targetNode)
        {
            PsmDeviceAssignmentErrorCode errorCode = 0;
            string applicationTypeName = ApplicationTypes.GetPreciseDeviceType(targetNode.applicationType);

            using (EplSetIdDialog assignmentDialog = new EplSetIdDialog(EplNetworkTopology.instance, true, applicationTypeName, true, (byte)targetNode.devInfo.nodeId, null))
            {
                if (assignmentDialog.ShowDialog() == DialogResult.OK)
                {
                    ParentForm.Cursor = Cursors.WaitCursor;
                    lbl_statusStrip.Text = "Performing manual ID assignment.";
                    lbl_statusStrip.Visible = true;
                    Refresh();

                    SetPsmControlState(false);

                    // Position is the absolute distance between the two absoluteIndex values, e.g.
                    // target 7 and PSM 4 give 3, target 2 and PSM 4 give 2.
                    uint posIndex = Convert.ToUInt32(Math.Abs(targetNode.absoluteIndex - m_eplNode.absoluteIndex));

                    string resultMessage = string.Empty;
                    PsmDevice psmDevice = Device as PsmDevice;
                    PsmControl psmControl = PsmControl.GetPsmControl(psmDevice);
                    if (psmControl.IdAssignment.SetDeviceId(lineIndex, posIndex, assignmentDialog.SelectedId, assignmentDialog.SelectedOrder, out errorCode))
                    {
                        // Only the changed node is removed from the device environment, unlike the
                        // full clear after automatic assignment.
                        psmControl.IdAssignment.RemoveFromDeviceEnvironment(targetNode.absoluteIndex);
                        resultMessage = "Manual ID assignment complete.";
                    }
                    else
                    {
                        resultMessage = "Manual ID assignment not complete.";
                    }

                    SetPsmControlState(true);
                    btn_autoAssign1.Enabled = false;
                    btn_autoAssign2.Enabled = false;
                    lbl_statusStrip.Text = resultMessage;

                    ParentForm.Cursor = Cursors.Default;
                    CheckErrorCode(errorCode);
                }
            }
        }

        /// <summary>
        /// Calls from other threads are re-posted to the UI thread, and the method returns at once.
        /// Disabling also clears both trees, so every disable path drops the shown topology.
        /// </summary>
        private void SetPsmControlState(bool enabled)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    SetPsmControlState(enabled);
                }));
                return;
            }

            btn_refresh.Enabled = enabled;
            splitContainer.Panel1.Enabled = enabled;
            btn_autoAssign1.Enabled = enabled;
            splitContainer.Panel2.Enabled = enabled;
            btn_autoAssign2.Enabled = enabled;

            // Clear topology
            if (!enabled)
            {
                treeViewLine1.Nodes.Clear();
                treeViewLine2.Nodes.Clear();
            }
        }

        /// <summary>
        /// Each listed code shows one message; NoError shows the success and power-cycle notice,
        /// and any code not listed shows nothing.
        /// </summary>
        private void CheckErrorCode(PsmDeviceAssignmentErrorCode errorCode)
        {
            switch (errorCode)
            {
                //success
                case PsmDeviceAssignmentErrorCode.NoError:
                    MessageBox.Show("The operation has been successfully completed" + Environment.NewLine + "Please, power cycle the devices to make sure that ID changes are fully applied.", "ID assignment success.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;

                //Errors
                case PsmDeviceAssignmentErrorCode.InvalidNmtState:
                    MessageBox.Show("Device cannot execute request in actual NMT state", "ID assignment error.", 
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case PsmDeviceAssignmentErrorCode.InvalidCommand:
                    MessageBox.Show("Invalid command, device cannot execute", "ID assignment error.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case PsmDeviceAssignmentErrorCode.InvalidLine:
                    MessageBox.Show("Invalid ethernet port", "ID assignment error.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case PsmDeviceAssignmentErrorCode.InvalidNodeId:
                    MessageBox.Show("Device cannot execute request due to invalid node ID value: must be between 1 and 239", "ID assignment error.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case PsmDeviceAssignmentErrorCode.IdAssignmentFailed:
                    MessageBox.Show("A device rejected ID assignment", "ID assignment error.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case PsmDeviceAssignmentErrorCode.InvalidMacAddress:
                    MessageBox.Show("Found duplicate MAC address on two DAM devices", "ID assignment error.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case PsmDeviceAssignmentErrorCode.InvalidSwVersion:
                    MessageBox.Show("Found a DAM devices with invalid SW version", "ID assignment error.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case PsmDeviceAssignmentErrorCode.InvalidNodeIndex:
                    MessageBox.Show("Invalid device position index: must be between 1 and 238", "ID assignment error.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case PsmDeviceAssignmentErrorCode.IncompleteAssignment:
                    MessageBox.Show("Could not assign all devices on the fieldbus (reached ID 239)", "ID assignment error.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case PsmDeviceAssignmentErrorCode.NoDeviceFound:
                    MessageBox.Show("Could not find any device", "ID assignment error.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case PsmDeviceAssignmentErrorCode.InternalFailure:
                    MessageBox.Show("Device reported an internal error during assignment process", "ID assignment error.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Adds up, across all lines, the nodes whose nodeId equals the given node's ID, and
        /// returns true only for a total of zero. A null sub-topology counts as unique, and if the
        /// given node itself were in the lines the check would fail.
        /// </summary>
        private bool CheckDeviceIdUniqueness(List<EplLine> subTopology, EplNode eplNode)
        {
            int result = 0;
            if (subTopology != null)
            {
                subTopology.ForEach((EplLine line) =>
                {
                    result += line.FindAll((EplNode node) => { return (node.devInfo.nodeId == eplNode.devInfo.nodeId); }).Count;
                });
            }

            return (result == 0);
        }

        /// <summary>
        /// Together with ShowPlusMinus false and ExpandAll in ShowTopology, this keeps the tree
        /// fully expanded at all times.
        /// </summary>
        private void treeViewLine1_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // this hook prevents collapsing events
            e.Cancel = true;
        }

        private void treeViewLine2_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // this hook prevents collapsing events
            e.Cancel = true;
        }

        /// <summary>
        /// Selects the node under the cursor so the menu handler can read it from SelectedNode;
        /// nodes without a Tag, such as the PC and device path entries, get no menu.
        /// </summary>
        private void treeViewLine1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Select the clicked node
            System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
            TreeNode tNode = treeViewLine1.GetNodeAt(p);
            treeViewLine1.SelectedNode = tNode;

            if (treeViewLine1.SelectedNode.Tag == null) return;

            switch (e.Button)
            {
                case MouseButtons.Right:
                    //display a contex menu
                    ContextMenu.Show(treeViewLine1, p);

                    // clear all the mouse actions in the contex menu
                    ContextMenu.Items.Clear();

                    // show option
                    ToolStripItem res1 = ContextMenu.Items.Add("Change ID");
                    // The item is disabled in tree 1 only when the device has a parent and tree 1
                    // shows the reverse side.
                    if ((m_eplNode.parent != null) && (PortEth == 0))
                    {
                        res1.Enabled = false;
                    }
                    else
                    {
                        res1.Enabled = true;
                    }
                    res1.Click += new EventHandler(this.changeNodeIdMenuEntry1_Click);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirror of the tree 1 handler; here the item is disabled when the device has a parent and
        /// PortEth is 1.
        /// </summary>
        private void treeViewLine2_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Select the clicked node
            System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
            TreeNode tNode = treeViewLine2.GetNodeAt(p);
            treeViewLine2.SelectedNode = tNode;

            if (treeViewLine2.SelectedNode.Tag == null) return;

            switch (e.Button)
            {
                case MouseButtons.Right:
                    ContextMenu.Show(treeViewLine2, p); // display a contex menu
                    ContextMenu.Items.Clear(); // clear all the mouse actions in the contex menu

                    // show option
                    ToolStripItem res2 = ContextMenu.Items.Add("Change ID");
                    if ((m_eplNode.parent != null) && (PortEth == 1))
                    {
                        res2.Enabled = false;
                    }
                    else
                    {
                        res2.Enabled = true;
                    }
                    res2.Click += new EventHandler(this.changeNodeIdMenuEntry2_Click);
                    break;
                default:
                    break;
            }
        }

        private void changeNodeIdMenuEntry1_Click(object sender, EventArgs e)
        {
            if ((treeViewLine1.SelectedNode.Tag != null) && (treeViewLine1.SelectedNode.Tag.GetType() == typeof(EplNode)))
            {
                EplNode node = ((EplNode)treeViewLine1.SelectedNode.Tag);
                ManualAssign(0, node);
            }
        }

        private void changeNodeIdMenuEntry2_Click(object sender, EventArgs e)
        {
            if ((treeViewLine2.SelectedNode.Tag != null) && (treeViewLine2.SelectedNode.Tag.GetType() == typeof(EplNode)))
            {
                EplNode node = ((EplNode)treeViewLine2.SelectedNode.Tag);
                ManualAssign(1, node);
            }
        }

        private void btn_refresh_Click(object sender, EventArgs e)
        {
            // Hides the result of the previous assignment before the scan starts.
            lbl_statusStrip.Visible = false;
            ScanNetwork();
        }

        private void btn_autoAssign1_Click(object sender, EventArgs e)
        {
            AutoAssign(0);
        }

        private void btn_autoAssign2_Click(object sender, EventArgs e)
        {
            AutoAssign(1);
        }

        /// <summary>
        /// Events from other threads are re-posted to the UI thread. Both pre-operational states
        /// enable the controls but keep the auto-assign buttons disabled; any other state disables
        /// everything and clears the trees. Neither branch refills the trees.
        /// </summary>
        private void Device_NmtStateChanged(object sender, NmtStateChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    Device_NmtStateChanged(sender, e);
                }));
                return;
            }

            switch (e.NewState)
            {
                case enumNMTState.NMT_CS_PRE_OPERATIONAL1:
                case enumNMTState.NMT_CS_PRE_OPERATIONAL2:
                    // Make sure all controls are enabled in these states
                    SetPsmControlState(true);
                    btn_autoAssign1.Enabled = false;
                    btn_autoAssign2.Enabled = false;
                    break;

                default:
                    // Disable controls in all other states (as assignment is only supported in PreOperational1 / 2 
                    SetPsmControlState(false);
                    break;
            }
        }

        /// <summary>
        /// Left empty, so the form paints nothing itself; the connector drawing is done by
        /// pn_main_Paint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) 
        {
        }

        /// <summary>
        /// Centres the PSM icon on the splitter and draws two lines from its sides at its vertical
        /// middle to the centre of each port label, then down to the bottom of the split container.
        /// Example with the designer sizes: splitter at 221 and an icon 67 wide give an icon left
        /// edge of 188, and tree 1's line drops at 0 + 221 / 2 = 110.
        /// </summary>
        private void pn_main_Paint(object sender, PaintEventArgs e)
        {
            base.OnPaint(e);

            psmIcon.Left = splitContainer.SplitterRectangle.Left - (psmIcon.Width / 2);
            psmIcon.SendToBack();
            int p1X = psmIcon.Left;
            int p2X = psmIcon.Right;
            int pY = psmIcon.Top + psmIcon.Size.Height / 2;

            int p3X = splitContainer.Panel1.Left + (lbl_line1.Width / 2);
            int p4X = splitContainer.Panel2.Left + (lbl_line2.Width / 2);
            int pB = splitContainer.Bottom;

            Graphics g = e.Graphics;

            //horizontal top line
            g.DrawLine(pen, p1X, pY, p3X, pY);
            g.DrawLine(pen, p2X, pY, p4X, pY);

            //vertical lines to columns 
            g.DrawLine(pen, p3X, pY, p3X, pB);
            g.DrawLine(pen, p4X, pY, p4X, pB);
        }

        private void splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Repainting the panel moves the icon and lines along with the splitter.
            pn_main.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: creates and docks the controls and wires every event handler used above.
        /// Both trees use "/" as PathSeparator, which AddBranch relies on, and hide the plus and
        /// minus signs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PsmEplIdAssign));
            this.ContextMenu = new ContextMenuStrip(this.components);
            this.toolStrip1 = new ToolStrip();
            this.btn_refresh = new ToolStripButton();
            this.pn_main = new Panel();
            this.psmIcon = new PictureBox();
            this.splitContainer = new SplitContainer();
            this.treeViewLine1 = new TreeView();
            this.btn_autoAssign1 = new Button();
            this.lbl_line1 = new Label();
            this.treeViewLine2 = new TreeView();
            this.btn_autoAssign2 = new Button();
            this.lbl_line2 = new Label();
            this.statusStrip = new StatusStrip();
            this.lbl_statusStrip = new ToolStripStatusLabel();
            this.toolStrip1.SuspendLayout();
            this.pn_main.SuspendLayout();
            ((ISupportInitialize)(this.psmIcon)).BeginInit();
            ((ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // ContextMenu
            // 
            this.ContextMenu.ImageScalingSize = new Size(20, 20);
            this.ContextMenu.Name = "ContextMenu";
            this.ContextMenu.Size = new Size(61, 4);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new Size(20, 20);
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.btn_refresh});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(465, 27);
            this.toolStrip1.TabIndex = 10;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btn_refresh
            // 
            this.btn_refresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btn_refresh.Image = Resources._112_RefreshArrow_Blue_16x16_72;
            this.btn_refresh.ImageTransparentColor = Color.Magenta;
            this.btn_refresh.Name = "btn_refresh";
            this.btn_refresh.Size = new Size(24, 24);
            this.btn_refresh.Text = "Refresh";
            this.btn_refresh.ToolTipText = "Refresh";
            this.btn_refresh.Click += new EventHandler(this.btn_refresh_Click);
            // 
            // pn_main
            // 
            this.pn_main.BackColor = SystemColors.Control;
            this.pn_main.Controls.Add(this.psmIcon);
            this.pn_main.Dock = DockStyle.Top;
            this.pn_main.Location = new Point(0, 27);
            this.pn_main.Margin = new Padding(4);
            this.pn_main.Name = "pn_main";
            this.pn_main.Size = new Size(465, 153);
            this.pn_main.TabIndex = 12;
            this.pn_main.Paint += new PaintEventHandler(this.pn_main_Paint);
            // 
            // psmIcon
            // 
            this.psmIcon.Image = ((Image)(resources.GetObject("psmIcon.Image")));
            this.psmIcon.Location = new Point(4, 4);
            this.psmIcon.Margin = new Padding(4);
            this.psmIcon.Name = "psmIcon";
            this.psmIcon.Size = new Size(67, 80);
            this.psmIcon.TabIndex = 12;
            this.psmIcon.TabStop = false;
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.Location = new Point(0, 180);
            this.splitContainer.Margin = new Padding(13, 0, 13, 12);
            this.splitContainer.MinimumSize = new Size(375, 416);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.treeViewLine1);
            this.splitContainer.Panel1.Controls.Add(this.btn_autoAssign1);
            this.splitContainer.Panel1.Controls.Add(this.lbl_line1);
            this.splitContainer.Panel1MinSize = 135;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.treeViewLine2);
            this.splitContainer.Panel2.Controls.Add(this.btn_autoAssign2);
            this.splitContainer.Panel2.Controls.Add(this.lbl_line2);
            this.splitContainer.Panel2MinSize = 135;
            this.splitContainer.Size = new Size(465, 455);
            this.splitContainer.SplitterDistance = 221;
            this.splitContainer.SplitterWidth = 13;
            this.splitContainer.TabIndex = 13;
            this.splitContainer.SplitterMoved += new SplitterEventHandler(this.splitContainer_SplitterMoved);
            // 
            // treeViewLine1
            // 
            this.treeViewLine1.Dock = DockStyle.Fill;
            this.treeViewLine1.Location = new Point(0, 73);
            this.treeViewLine1.Margin = new Padding(4);
            this.treeViewLine1.Name = "treeViewLine1";
            this.treeViewLine1.PathSeparator = "/";
            this.treeViewLine1.ShowPlusMinus = false;
            this.treeViewLine1.Size = new Size(221, 382);
            this.treeViewLine1.TabIndex = 1;
            this.treeViewLine1.BeforeCollapse += new TreeViewCancelEventHandler(this.treeViewLine1_BeforeCollapse);
            this.treeViewLine1.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.treeViewLine1_NodeMouseClick);
            // 
            // btn_autoAssign1
            // 
            this.btn_autoAssign1.Dock = DockStyle.Top;
            this.btn_autoAssign1.Location = new Point(0, 36);
            this.btn_autoAssign1.Margin = new Padding(4);
            this.btn_autoAssign1.Name = "btn_autoAssign1";
            this.btn_autoAssign1.Size = new Size(221, 37);
            this.btn_autoAssign1.TabIndex = 10;
            this.btn_autoAssign1.Text = "Assign IDs";
            this.btn_autoAssign1.UseVisualStyleBackColor = true;
            this.btn_autoAssign1.Click += new EventHandler(this.btn_autoAssign1_Click);
            // 
            // lbl_line1
            // 
            this.lbl_line1.BorderStyle = BorderStyle.FixedSingle;
            this.lbl_line1.Dock = DockStyle.Top;
            this.lbl_line1.Location = new Point(0, 0);
            this.lbl_line1.Margin = new Padding(4, 0, 4, 0);
            this.lbl_line1.Name = "lbl_line1";
            this.lbl_line1.Size = new Size(221, 36);
            this.lbl_line1.TabIndex = 11;
            this.lbl_line1.Text = "Port X1";
            this.lbl_line1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // treeViewLine2
            // 
            this.treeViewLine2.Dock = DockStyle.Fill;
            this.treeViewLine2.Location = new Point(0, 73);
            this.treeViewLine2.Margin = new Padding(4);
            this.treeViewLine2.Name = "treeViewLine2";
            this.treeViewLine2.PathSeparator = "/";
            this.treeViewLine2.ShowPlusMinus = false;
            this.treeViewLine2.Size = new Size(231, 382);
            this.treeViewLine2.TabIndex = 1;
            this.treeViewLine2.BeforeCollapse += new TreeViewCancelEventHandler(this.treeViewLine2_BeforeCollapse);
            this.treeViewLine2.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.treeViewLine2_NodeMouseClick);
            // 
            // btn_autoAssign2
            // 
            this.btn_autoAssign2.Dock = DockStyle.Top;
            this.btn_autoAssign2.Location = new Point(0, 36);
            this.btn_autoAssign2.Margin = new Padding(4);
            this.btn_autoAssign2.Name = "btn_autoAssign2";
            this.btn_autoAssign2.Size = new Size(231, 37);
            this.btn_autoAssign2.TabIndex = 10;
            this.btn_autoAssign2.Text = "Assign IDs";
            this.btn_autoAssign2.UseVisualStyleBackColor = true;
            this.btn_autoAssign2.Click += new EventHandler(this.btn_autoAssign2_Click);
            // 
            // lbl_line2
            // 
            this.lbl_line2.BorderStyle = BorderStyle.FixedSingle;
            this.lbl_line2.Dock = DockStyle.Top;
            this.lbl_line2.Location = new Point(0, 0);
            this.lbl_line2.Margin = new Padding(4, 0, 4, 0);
            this.lbl_line2.Name = "lbl_line2";
            this.lbl_line2.Size = new Size(231, 36);
            this.lbl_line2.TabIndex = 12;
            this.lbl_line2.Text = "Port X2";
            this.lbl_line2.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // statusStrip
            // 
            this.statusStrip.ImageScalingSize = new Size(20, 20);
            this.statusStrip.Items.AddRange(new ToolStripItem[] {
            this.lbl_statusStrip});
            this.statusStrip.Location = new Point(0, 635);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Padding = new Padding(1, 0, 19, 0);
            this.statusStrip.Size = new Size(465, 22);
            this.statusStrip.TabIndex = 13;
            this.statusStrip.Text = "statusStrip1";
            // 
            // lbl_statusStrip
            // 
            this.lbl_statusStrip.Name = "lbl_statusStrip";
            this.lbl_statusStrip.Size = new Size(47, 20);
            this.lbl_statusStrip.Text = "status";
            this.lbl_statusStrip.Visible = false;
            // 
            // PsmEplIdAssign
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(465, 657);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.pn_main);
            this.Controls.Add(this.toolStrip1);
            this.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(4);
            this.MinimumSize = new Size(481, 693);
            this.Name = "PsmEplIdAssign";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "ID Assignment";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pn_main.ResumeLayout(false);
            ((ISupportInitialize)(this.psmIcon)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
