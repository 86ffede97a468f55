namespace Dorrevia.Toolbox.Dialogs
{
    partial class EplNetworkTopologyForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EplNetworkTopologyForm));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btn_scan = new System.Windows.Forms.ToolStripButton();
            this.btn_autoAssign = new System.Windows.Forms.ToolStripButton();
            this.btn_applyChanges = new System.Windows.Forms.ToolStripButton();
            this.btn_rejectChanges = new System.Windows.Forms.ToolStripButton();
            this.treeView = new System.Windows.Forms.TreeView();
            this.ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btn_scan,
            this.btn_autoAssign,
            this.btn_applyChanges,
            this.btn_rejectChanges});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(330, 25);
            this.toolStrip.TabIndex = 1;
            this.toolStrip.Text = "toolStrip1";
            // 
            // btn_scan
            // 
            this.btn_scan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_scan.Enabled = false;
            this.btn_scan.Image = global::Dorrevia.Toolbox.Properties.Resources.drive_magnify;
            this.btn_scan.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_scan.Name = "btn_scan";
            this.btn_scan.Size = new System.Drawing.Size(23, 22);
            this.btn_scan.Text = "Search for connected devices on the bus";
            this.btn_scan.Click += new System.EventHandler(this.btn_scan_Click);
            // 
            // btn_autoAssign
            // 
            this.btn_autoAssign.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_autoAssign.Enabled = false;
            this.btn_autoAssign.Image = global::Dorrevia.Toolbox.Properties.Resources.Gear;
            this.btn_autoAssign.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_autoAssign.Name = "btn_autoAssign";
            this.btn_autoAssign.Size = new System.Drawing.Size(23, 22);
            this.btn_autoAssign.Text = "Assign Id to connected devices";
            this.btn_autoAssign.Click += new System.EventHandler(this.btn_autoAssign_Click);
            // 
            // btn_applyChanges
            // 
            this.btn_applyChanges.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_applyChanges.Enabled = false;
            this.btn_applyChanges.Image = global::Dorrevia.Toolbox.Properties.Resources.base_checkmark_32;
            this.btn_applyChanges.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_applyChanges.Name = "btn_applyChanges";
            this.btn_applyChanges.Size = new System.Drawing.Size(23, 22);
            this.btn_applyChanges.Text = "Apply changes";
            this.btn_applyChanges.Click += new System.EventHandler(this.btn_applyChanges_Click);
            // 
            // btn_rejectChanges
            // 
            this.btn_rejectChanges.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_rejectChanges.Enabled = false;
            this.btn_rejectChanges.Image = ((System.Drawing.Image)(resources.GetObject("btn_rejectChanges.Image")));
            this.btn_rejectChanges.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_rejectChanges.Name = "btn_rejectChanges";
            this.btn_rejectChanges.Size = new System.Drawing.Size(23, 22);
            this.btn_rejectChanges.Text = "Undo changes";
            this.btn_rejectChanges.Click += new System.EventHandler(this.btn_rejectChanges_Click);
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.Location = new System.Drawing.Point(0, 25);
            this.treeView.Name = "treeView";
            this.treeView.PathSeparator = "/";
            this.treeView.ShowPlusMinus = false;
            this.treeView.Size = new System.Drawing.Size(330, 425);
            this.treeView.TabIndex = 2;
            this.treeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeCollapse);
            this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            // 
            // ContextMenu
            // 
            this.ContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.ContextMenu.Name = "ContextMenu";
            this.ContextMenu.Size = new System.Drawing.Size(61, 4);
            // 
            // EplNetworkTopologyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(330, 450);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.toolStrip);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EplNetworkTopologyForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ethernet POWERLINK node ID assignment";
            this.Shown += new System.EventHandler(this.eplIdAssignmentForm_Shown);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.ToolStripButton btn_scan;
        private System.Windows.Forms.ToolStripButton btn_autoAssign;
        private System.Windows.Forms.ContextMenuStrip ContextMenu;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripButton btn_applyChanges;
        private System.Windows.Forms.ToolStripButton btn_rejectChanges;
    }
}
