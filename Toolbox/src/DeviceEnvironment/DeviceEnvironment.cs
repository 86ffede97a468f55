/*
 * A dockable window bound to one device that lists the tools usable with it. When the device is
 * set, the caption and tab text take the device's string, and the tree is rebuilt from the
 * registered extensions: only those shown in device environments that support the device's
 * firmware, grouped by extension class and sorted by name. Each tool node keeps its
 * FormExtensionType in Tag; a double click or Enter passes the node to OpenTool, which has the
 * extension environment load and show that tool for this device.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ToolboxHelp;
using Dorrevia.Toolbox.Util;

namespace Dorrevia.Toolbox.DeviceEnvironment
{
    /// <summary>
    /// A device's window: it lists the tools that are shown in a device environment and support
    /// the device's firmware, grouped by tool class; a double click opens the tool for the device.
    /// </summary>
    internal class DeviceEnvironment : ExtensionForm
    {
        public DeviceEnvironment()
        {
            InitializeComponent();
        }

        /// <summary>
        /// FillTools clears the tree first, so setting a device again replaces the list instead of
        /// adding to it.
        /// </summary>
        protected override void OnSetDevice()
        {
            this.Text = Device.ToString();
            this.TabText = Device.ToString();
            FillTools();
        }

        private void FillTools()
        {
            // Redrawing stays off while nodes are cleared and added; EndUpdate at the end turns it
            // back on.
            tv_tools.BeginUpdate();
            tv_tools.Nodes.Clear();

            // The query runs when the foreach enumerates it. Groups are ordered by their key's
            // default comparison, and no matching extension leaves the tree empty.
            var tools = ExtensionEnvironment.Instance.Extensions
                .Where(ext => ext.ShowInDeviceEnvironment && ext.SupportsFirmware(Device.FirmwareVersion))
                .GroupBy(ext => ext.ExtensionClass)
                .OrderBy(group => group.Key);

            foreach (var group in tools)
            {
                // Group nodes get no Tag, so OpenTool returns null for them and opens nothing.
                TreeNode groupNode = tv_tools.Nodes.Add(EnumHelper.GetDescription(group.Key));
                foreach (FormExtensionType extensionType in group.OrderBy(ext => ext.Name))
                {
                    TreeNode node = groupNode.Nodes.Add(extensionType.Name);
                    node.ToolTipText = extensionType.Description;
                    // OpenTool reads this Tag back to know which tool to open.
                    node.Tag = extensionType;
                }
            }

            tv_tools.ExpandAll();
            tv_tools.EndUpdate();
        }

        /// <summary>
        /// Opens the tool of the node for this window's device.
        /// </summary>
        internal ExtensionForm OpenTool(TreeNode node)
        {
            // A null node, as when Enter is pressed with nothing selected, or a node without a
            // FormExtensionType gives null.
            FormExtensionType extensionType = node == null ? null : node.Tag as FormExtensionType;
            if (extensionType == null)
                { return null; }

            // Both event handlers ignore the returned form.
            return ExtensionEnvironment.Instance.LoadAndShowExtension(extensionType, Device);
        }

        private void tv_tools_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            OpenTool(e.Node);
        }

        private void tv_tools_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                { OpenTool(tv_tools.SelectedNode); }
        }

        #region ExtensionForm Interface

        protected override string HelpKeyword
        {
            get { return "Device Environment"; }
        }

        protected override string HelpNamespace
        {
            get { return "Help\\Toolbox.chm"; }
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.SetShowHelp(this, true);
        }

        /// <summary>
        /// The window keeps no state beyond its device, so the shared empty state is returned;
        /// InternalStateType names that same type, and the two must agree.
        /// </summary>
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

        /// <summary>
        /// The tree fills the window and gets both event handlers; the window may float or dock
        /// left, right or as a document, and starts docked left.
        /// </summary>
        private void InitializeComponent()
        {
            this.tv_tools = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            //
            // tv_tools
            //
            this.tv_tools.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tv_tools.Name = "tv_tools";
            this.tv_tools.ShowNodeToolTips = true;
            this.tv_tools.TabIndex = 0;
            this.tv_tools.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tv_tools_NodeMouseDoubleClick);
            this.tv_tools.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tv_tools_KeyDown);
            //
            // DeviceEnvironment
            //
            this.ClientSize = new System.Drawing.Size(240, 400);
            this.Controls.Add(this.tv_tools);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.Float
                        | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft)
                        | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)
                        | WeifenLuo.WinFormsUI.Docking.DockAreas.Document)));
            this.Name = "DeviceEnvironment";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockLeft;
            this.Text = "Device Environment";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView tv_tools;

        #endregion
    }
}
