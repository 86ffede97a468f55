/*
 * Shows the Ethernet POWERLINK devices that sit behind the selected device as an always-expanded
 * tree and lets the user assign node IDs, either to all of them at once or to one node picked from
 * a context menu. OnSetDevice checks the device first: it must be online, the fieldbus state must
 * allow the function, and the device must be in NMT_CS_PRE_OPERATIONAL2. Only if all of these hold
 * does it store the device's topology node and sub-topology, hook NMT state changes and draw the
 * tree. The refresh button rescans the network on worker threads and redraws the tree on the UI
 * thread. Both assignment paths disable the controls while they work, which empties the tree. They
 * then report the returned error code in a message box, so the user has to refresh before
 * assigning again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dorrevia.Toolbox.ToolboxHelp;
using Dorrevia.Toolbox.BusinessLogic.EPL;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Dialogs;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DamControl;
using System.Drawing;
using Dorrevia.Toolbox.ExtensionSet500.Properties;
using System.Threading;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class DamEplIdAssign : ExtensionForm
    {
        /// <summary>
        /// One static 2-pixel black pen, shared by every instance, used by pn_main_Paint to draw
        /// the connector line under the icon.
        /// </summary>
        private static Pen pen = new Pen (Color.Black, 2);
        /// <summary>
        /// Topology node of Device. It is set in OnSetDevice only after every check passes, and it
        /// stays null otherwise. AddBranch uses it as the root that is cut off each path, and
        /// ManualAssign uses it to find the line.
        /// </summary>
        private EplNode m_eplNode;
        /// <summary>
        /// Lines of nodes reachable from m_eplNode. It is filled in OnSetDevice and replaced after
        /// each ScanNetwork.
        /// </summary>
        private List<EplLine> subTopology;

        public DamEplIdAssign ()
        {
            // The InitializeComponent() call is required for Windows Forms designer support.
            InitializeComponent ();
        }

        /// <summary>
        /// Because &amp;&amp; short-circuits, CheckFieldbusType (and its message box) runs only
        /// when the device is online and communication is not over X20. If any check fails, the
        /// controls are disabled and the method returns before subscribing to events or reading the
        /// topology.
        /// </summary>
        protected override void OnSetDevice()
        {
            this.Text = string.Format("ID Assignment - {0}", Device.ToString());

            if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online &&
                !BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 &&
                CheckFieldbusType (true) &&
                Device.NmtState == enumNMTState.NMT_CS_PRE_OPERATIONAL2)
            {
                SetDamControlState(true);
            }
            else
            {
                SetDamControlState(false);
                return;
            }

            // Subscribing only after the checks means a form opened for an unsuitable device never
            // reacts to NMT changes. The handler is removed on close so the device's event no
            // longer references the closed form.
            Device.NmtStateChanged += Device_NmtStateChanged;
            FormClosed += (o, e) => 
            {
                Device.NmtStateChanged -= Device_NmtStateChanged;
            };

            m_eplNode = EplNetworkTopology.instance.GetNode(Device);

            subTopology = EplNetworkTopology.instance.GetSubTopology(m_eplNode);

            // The tree is drawn only when no node in the sub-topology shares the selected device's
            // node ID. Otherwise the controls are disabled, which also empties the tree.
            if (CheckDeviceIdUniqueness(subTopology, m_eplNode))
            {
                ShowTopology(treeViewLine2, subTopology);
            }
            else
            {
                MessageBox.Show("The ID of selected device is not unique. \nPlease, either change its ID before using this sub-tool \nor go to [Tools] - [Multiple device functionalities] - [ID assignment] instead", "ID assignment warning.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.SetDamControlState(false);
            }
        }

        /// <summary>
        /// Asks BusManager whether the current state supports firmware download and uses that as
        /// the test for ID assignment. The reason text it returns is shown only when
        /// displayMessageOnError is true, and the result is returned either way.
        /// </summary>
        private bool CheckFieldbusType (bool displayMessageOnError)
        {
            string message;
            if (!BusManager.Instance.StateSupportsFirmwareDownload(out message))
            {
                if (displayMessageOnError)
                {
                    MessageBox.Show(
                        $"The current fieldbus state does not support the ID assignment functionality.\n\n{message}",
                        "ID assignment",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information
                        );
                }
                return false;
            }
            return true;
        }

        protected override void ConfigureHelpProvider (SubtoolHelpProvider provider)
        {
        }

        /// <summary>
        /// The form keeps no state of its own: capture returns an empty state, LoadInternalState
        /// ignores what it gets, and InternalStateType names the same EmptyExtensionState type.
        /// </summary>
        public override InternalExtensionState CaptureInternalState ()
        {
            return new EmptyExtensionState ();
        }

        protected override string HelpKeyword
        {
            get { return string.Empty; }
        }

        protected override string HelpNamespace
        {
            get { return string.Empty; }
        }

        public override void LoadInternalState (InternalExtensionState state)
        {
        }

        public override string InternalStateType ()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType ()
        {
            return GetType ().AssemblyQualifiedName;
        }

        /// <summary>
        /// A pool thread creates the search dialog and queues a second task that waits 200 ms and
        /// then runs the topology scan, reporting progress through form.UpdateState. Invoke shows
        /// the dialog modally on the UI thread and blocks the first thread until ShowDialog
        /// returns. The dialog is then disposed, and the first thread polls taskCompleted every 5
        /// ms until the scan has finished. Only then does BeginInvoke re-read the sub-topology,
        /// rebuild the tree and restore the cursor, so the UI thread never waits on the scan
        /// itself.
        /// </summary>
        private void ScanNetwork ()
        {
            this.Cursor = Cursors.WaitCursor;
            bool taskCompleted = false;
            ThreadPool.QueueUserWorkItem(o =>
            {
                using (DeviceSearchForm form = new DeviceSearchForm())
                {
                    WaitCallback task = new WaitCallback(p =>
                    {
                        Thread.Sleep(200);
                        EplNetworkTopology.instance.DetermineNetworkTopology(new AsyncCallback(form.UpdateState));
                        taskCompleted = true;
                    });

                    ThreadPool.QueueUserWorkItem(task);

                    this.Invoke(new MethodInvoker(() =>
                    {
                        form.ShowDialog(this);
                    }));
                }
                while(!taskCompleted) { Thread.Sleep(5); }
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    subTopology = EplNetworkTopology.instance.GetSubTopology(m_eplNode);
                    ShowTopology(treeViewLine2, subTopology);

                    this.Cursor = Cursors.Default;
                }));
            });
        }

        /// <summary>
        /// A null topology returns early and leaves the tree unchanged. Otherwise the tree is
        /// cleared and rebuilt with one AddBranch call per node of every line. The auto-assign
        /// button is enabled only if at least one tree node was created, and this method never
        /// disables it.
        /// </summary>
        private void ShowTopology (TreeView treeView, List<EplLine> topology)
        {
            if (topology == null)
            {
                return;
            }

            treeView.Nodes.Clear();

            topology.ForEach(line =>
            {
                line.ForEach(node =>
                {
                    AddBranch(treeView, node, this.m_eplNode);
                });
            });
            if (treeView.Nodes.Count > 0) { btn_autoAssign1.Enabled = true; }
            treeView.ExpandAll();
        }

        /// <summary>
        /// Builds the chain of tree nodes from the selected device down to eplNode and tags the
        /// last node with eplNode. For example, if dam.fullPath is [A], damFullPath becomes [A, D]
        /// with Count 2; eplNode X with fullPath [A, D] becomes [A, D, X], and removing the first
        /// two leaves [X]. This requires eplNode's path to be at least as long as dam's path plus
        /// one, since RemoveRange throws otherwise.
        /// </summary>
        private void AddBranch (TreeView treeView, EplNode eplNode, EplNode dam)
        {
            TreeNode currentNode = null;
            string path = string.Empty;
            string eplNodeFullPath = string.Empty;

            var damFullPath = new List<EplNode>(dam.fullPath);
            damFullPath.Add(dam);
            var eplNodeFull = new List<EplNode>(eplNode.fullPath);
            eplNodeFull.Add(eplNode);
            eplNodeFull.RemoveRange(0, damFullPath.Count);

            // Each step contributes a label of the form "type [ID=n]", joined with the tree's "/"
            // separator. For [X, Y] this gives "TypeX [ID=5]/TypeY [ID=7]".
            for (int i = 0; i < eplNodeFull.Count; i++)
            {
                if (i != 0) eplNodeFullPath += treeView.PathSeparator;
                eplNodeFullPath += $"{ApplicationTypes.GetPreciseDeviceType(eplNodeFull[i].applicationType)} [ID={eplNodeFull[i].devInfo.nodeId}]";
            }

            string[] nodeNamesInFullPath = eplNodeFullPath.Split (treeView.PathSeparator[0]);
            // Each tree node is keyed by its cumulative path with a trailing separator, so "TypeX
            // [ID=5]/" and then "TypeX [ID=5]/TypeY [ID=7]/". Find searches all levels by that
            // key.
            for (int i = 0; i < nodeNamesInFullPath.Length; i++)
            {
                string id = nodeNamesInFullPath[i];
                path += id + treeView.PathSeparator;
                TreeNode[] nodesWithCorrectPath = treeView.Nodes.Find(path, true);

                if (nodesWithCorrectPath.Length == 0)
                {
                    // No node has this key yet, so one is added under the previous step, or at the
                    // root for the first step.
                    if (currentNode == null)
                        currentNode = treeView.Nodes.Add (path, id);
                    else
                        currentNode = currentNode.Nodes.Add (path, id);
                }
                else if (nodesWithCorrectPath [nodesWithCorrectPath.Length - 1].Tag == eplNodeFull[i])
                {
                    // An existing node is reused only when the last match is tagged with this
                    // exact path object (reference comparison on Tag). Nodes created as
                    // intermediate steps keep a null Tag until their own AddBranch call tags them.
                    currentNode = nodesWithCorrectPath [0];
                }
                else
                {
                    // The key exists but belongs to a different device with the same type and ID,
                    // so a separate node with the same key and text is added.
                    if (currentNode == null)
                        currentNode = treeView.Nodes.Add (path, id);
                    else
                        currentNode = currentNode.Nodes.Add (path, id);
                }
            }

            if (currentNode != null)
            {
                currentNode.Tag = eplNode;
            }
        }

        /// <summary>
        /// Whether the order selector is shown depends on the DAM control's support for assignment
        /// direction. The dialog gets a freshly read sub-topology instead of the cached field.
        /// </summary>
        private void AutoAssign ()
        {
            DamDeviceAssignmentErrorCode errorCode = DamDeviceAssignmentErrorCode.NoError;
            uint numberOfDevicesFound = 0;
            bool directionEnabled = DamControl.GetDamControl(Device as DamDevice).IdAssignment.SupportsAssignmentDirection();
            using (var eplSetIdDialog = new EplSetIdDialog(EplNetworkTopology.instance, false, "", directionEnabled, 0, EplNetworkTopology.instance.GetSubTopology(m_eplNode)))
            {
                if (eplSetIdDialog.ShowDialog() == DialogResult.OK)
                {
                    this.ParentForm.Cursor = Cursors.WaitCursor;
                    lbl_statusStrip.Text = "Performing automatic ID assignment.";
                    lbl_statusStrip.Visible = true;
                    // Refresh paints the status text before the assignment call blocks the UI
                    // thread. Disabling the controls also empties the tree, so the stale topology
                    // is no longer shown.
                    this.Refresh();
                    SetDamControlState(false);
                    string statusText = string.Empty;
                    if (DamControl.GetDamControl(Device as DamDevice).IdAssignment.AutoAssign(eplSetIdDialog.SelectedId, eplSetIdDialog.SelectedOrder, out errorCode, out numberOfDevicesFound))
                    {
                        DamControl.GetDamControl(Device as DamDevice).IdAssignment.ClearDeviceEnvironment();
                        statusText = "Automatic ID assignment complete.";
                    }
                    else if (numberOfDevicesFound > 0)
                    {
                        DamControl.GetDamControl(Device as DamDevice).IdAssignment.ClearDeviceEnvironment();
                        statusText = "Automatic ID assignment not complete. Devices successful assigned: " + numberOfDevicesFound;
                    }
                    else
                    {
                        statusText = "Automatic ID assignment not complete.";
                    }
                    SetDamControlState(true);
                    // Re-enabling turns the button back on, so it is switched off again. The tree
                    // is empty at this point, and only a refresh through ShowTopology re-enables
                    // the button.
                    btn_autoAssign1.Enabled = false;
                    lbl_statusStrip.Text = statusText;
                    this.ParentForm.Cursor = Cursors.Default;
                    CheckErrorCode(errorCode);
                }
            }
        }

        private void ManualAssign (EplNode targetNode)
        {
            DamDeviceAssignmentErrorCode errorCode = DamDeviceAssignmentErrorCode.NoError;
            var filterAppTypes = ApplicationTypes.GetPreciseDeviceType(targetNode.applicationType);
            // The dialog is opened with the node's precise device type as its filter and the
            // node's current ID as the starting value. No topology is passed, because only one
            // device is addressed.
            using (var eplSetIdDialog = new EplSetIdDialog(EplNetworkTopology.instance, true, filterAppTypes, true, (byte)targetNode.devInfo.nodeId, null))
            {
                if (eplSetIdDialog.ShowDialog() == DialogResult.OK)
                {
                    this.ParentForm.Cursor = Cursors.WaitCursor;
                    lbl_statusStrip.Text = "Performing manual ID assignment.";
                    lbl_statusStrip.Visible = true;
                    this.Refresh();
                    SetDamControlState(false);

                    EplLine manEplLine = EplNetworkTopology.instance.GetLine(m_eplNode);
                    uint deviceIndex = 0;
                    deviceIndex = manEplLine.LastIndex;
                    // The index sent to the device is the distance between the node's absolute
                    // index and the last index of the selected device's line. For example,
                    // LastIndex 3 and absoluteIndex 7 give 4.
                    uint manualAssignDeviceIndex = Convert.ToUInt32(Math.Abs(targetNode.absoluteIndex - deviceIndex));

                    string statusText =  string.Empty;
                    if (DamControl.GetDamControl(Device as DamDevice).IdAssignment.SetDeviceId(manualAssignDeviceIndex, eplSetIdDialog.SelectedId, eplSetIdDialog.SelectedOrder, out errorCode))
                    {
                        // On success only this node is removed from the device environment, unlike
                        // AutoAssign, which clears the whole environment.
                        DamControl.GetDamControl(Device as DamDevice).IdAssignment.RemoveFromDeviceEnvironment(targetNode.absoluteIndex);
                        statusText = "Manual ID assignment complete.";
                    }
                    else
                    {
                        statusText = "Manual ID assignment not complete.";
                    }
                    SetDamControlState(true);
                    btn_autoAssign1.Enabled = false;
                    lbl_statusStrip.Text = statusText;
                    this.ParentForm.Cursor = Cursors.Default;
                    CheckErrorCode(errorCode);
                }
            }
        }

        /// <summary>
        /// Calls from other threads are re-posted with BeginInvoke and return at once, so the
        /// change happens later on the UI thread. Disabling empties the tree; enabling does not
        /// fill it again.
        /// </summary>
        private void SetDamControlState (bool enabled)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker (() =>
                    {
                        SetDamControlState(enabled);
                    }));
                return;
            }
            btn_refresh.Enabled = enabled;
            panel.Enabled = enabled;
            btn_autoAssign1.Enabled = enabled;
            if (!enabled)
                treeViewLine2.Nodes.Clear();
        }

        /// <summary>
        /// Shows one message box per known code: NoError gives the success message with the
        /// power-cycle advice, and every listed failure gives an error box. A code not listed here
        /// shows nothing.
        /// </summary>
        private void CheckErrorCode (DamDeviceAssignmentErrorCode errorCode)
        {
            switch (errorCode)
            {
                case DamDeviceAssignmentErrorCode.NoError:
                {
                    MessageBox.Show("The operation has been successfully completed" + Environment.NewLine + "Please, power cycle the devices to make sure that ID changes are fully applied.", "ID assignment success.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                }
                case DamDeviceAssignmentErrorCode.InvalidNmtState:
                {
                    MessageBox.Show("Device cannot execute request in actual NMT state", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                case DamDeviceAssignmentErrorCode.InvalidCommand:
                {
                    MessageBox.Show("Invalid command, device cannot execute", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                case DamDeviceAssignmentErrorCode.InvalidLine:
                {
                    MessageBox.Show("Invalid ethernet port", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                case DamDeviceAssignmentErrorCode.InvalidNodeId:
                {
                    MessageBox.Show("Device cannot execute request due to invalid node ID value: must be between 1 and 239", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                case DamDeviceAssignmentErrorCode.IdAssignmentFailed:
                {
                    MessageBox.Show("A device rejected ID assignment", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                case DamDeviceAssignmentErrorCode.InvalidMacAddress:
                {
                    MessageBox.Show("Found duplicate MAC address on two DAM devices", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                case DamDeviceAssignmentErrorCode.InvalidSwVersion:
                {
                    MessageBox.Show("Found a DAM devices with invalid SW version", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                case DamDeviceAssignmentErrorCode.InvalidNodeIndex:
                {
                    MessageBox.Show("Invalid device position index: must be between 1 and 238", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                case DamDeviceAssignmentErrorCode.IncompleteAssignment:
                {
                    MessageBox.Show("Could not assign all devices on the fieldbus (reached ID 239)", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error); break;
                }
                case DamDeviceAssignmentErrorCode.NoDeviceFound:
                {
                    MessageBox.Show("Could not find any device", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                case DamDeviceAssignmentErrorCode.InternalFailure:
                {
                    MessageBox.Show("Device reported an internal error during assignment process", "ID assignment error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
            }
        }

        /// <summary>
        /// Counts the nodes on all lines whose node ID equals eplNode's ID and reports uniqueness
        /// only when the count is zero. A null sub-topology counts as unique.
        /// </summary>
        private bool CheckDeviceIdUniqueness(List<EplLine> subTopology, EplNode eplNode)
        {
            int count = 0;

            if(subTopology != null)
            {
                subTopology.ForEach(line =>
                {
                    count += line.FindAll(node => node.devInfo.nodeId == eplNode.devInfo.nodeId).Count;
                });
            }

            return count == 0;
        }
        #region Menu Code
        /// <summary>
        /// Cancelling every collapse, together with ShowPlusMinus off, keeps the tree fully
        /// expanded as ShowTopology left it.
        /// </summary>
        private void treeViewLine2_BeforeCollapse (object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Any mouse button selects the node under the pointer, which may be null over empty space.
        /// A right click shows the menu and then replaces its items. Because the old items are
        /// cleared, only one "Change ID" entry with one handler exists at a time.
        /// </summary>
        private void treeViewLine2_NodeMouseClick (object sender, TreeNodeMouseClickEventArgs e)
        {
            var p = new Point (e.X, e.Y);
            TreeNode node = treeViewLine2.GetNodeAt (p);
            treeViewLine2.SelectedNode = node;


            switch (e.Button)
            {
                case MouseButtons.Right:
                    ContextMenu.Show(treeViewLine2, p);
                    ContextMenu.Items.Clear();
                    ContextMenu.Items.Add ("Change ID").Click += changeNodeIdMenuEntry_Click;
                    break;
            }
        }

        private void changeNodeIdMenuEntry_Click (object sender, EventArgs e)
        {
            // GetType() is compared exactly, so the action runs only for a Tag of type EplNode
            // itself and not for subclasses.
            if (treeViewLine2.SelectedNode.Tag.GetType () == typeof (EplNode))
            {
                EplNode eplNode = (EplNode) treeViewLine2.SelectedNode.Tag;
                ManualAssign(eplNode);
            }
        }
        #endregion
        #region Event changed

        private void btn_refresh_Click (object sender, EventArgs e)
        {
            // The status label is hidden so an earlier assignment result is not shown next to a
            // new scan.
            lbl_statusStrip.Visible = false;
            ScanNetwork ();
        }

        private void btn_autoAssign1_Click (object sender, EventArgs e)
        {
            AutoAssign();
        }

        /// <summary>
        /// Events can arrive on other threads, so the handler re-posts itself to the UI thread.
        /// Operational and NMT_CS_PRE_OPERATIONAL2 re-enable the controls but leave auto-assign off
        /// until a refresh. Any other state disables the controls and empties the tree.
        /// </summary>
        private void Device_NmtStateChanged(object sender, NmtStateChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker (() =>
                    {
                        Device_NmtStateChanged(sender, e);
                    }));
                return;
            }
            if (e.NewState != enumNMTState.Operational && e.NewState != enumNMTState.NMT_CS_PRE_OPERATIONAL2)
            {
                SetDamControlState(false);
            }
            else
            {
                SetDamControlState(true);
                btn_autoAssign1.Enabled = false;
            }
        }
        #endregion

        /// <summary>
        /// The override does not call the base, so the form's own Paint event handlers are not
        /// raised from here.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        /// <summary>
        /// The icon is centred on the lower panel's width using integer division, and a line is
        /// drawn from the icon's bottom centre towards the panel's top centre. For example, panel
        /// width 349 and icon width 50 give Left = 174 - 25 = 149, and both line x values are 174.
        /// </summary>
        private void pn_main_Paint(object sender, PaintEventArgs e)
        {
            base.OnPaint(e);

            damIcon.Left = panel.Width / 2 - damIcon.Width / 2;

            Int32 start_X = damIcon.Left + damIcon.Size.Width / 2;
            Int32 start_Y = damIcon.Bottom;
            Int32 end_X = panel.Width / 2;
            Int32 end_Y = panel.Top;
            e.Graphics.DrawLine(pen, start_X, start_Y, end_X, end_Y);
        }

        /// <summary>
        /// The icon position and the line depend on panel.Width, so a resize forces pn_main to
        /// repaint immediately.
        /// </summary>
        private void panel_SizeChanged(object sender, EventArgs e)
        {
            pn_main.Refresh();
        }
    }
}
