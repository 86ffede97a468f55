using System;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.ExtensionSet500.Properties;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class DamEplIdAssign
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btn_refresh;
        private System.Windows.Forms.ContextMenuStrip ContextMenu;

        private System.Windows.Forms.PictureBox damIcon;

        private TreeView treeViewLine2;
        private Button btn_autoAssign1;
        private Label lbl_line1;
        private System.Windows.Forms.Panel pn_main;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lbl_statusStrip;

        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DamEplIdAssign));
            this.ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btn_refresh = new System.Windows.Forms.ToolStripButton();
            this.damIcon = new System.Windows.Forms.PictureBox();
            this.pn_main = new System.Windows.Forms.Panel();
            this.panel = new System.Windows.Forms.Panel();
            this.treeViewLine2 = new System.Windows.Forms.TreeView();
            this.btn_autoAssign1 = new System.Windows.Forms.Button();
            this.lbl_line1 = new System.Windows.Forms.Label();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lbl_statusStrip = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.damIcon)).BeginInit();
            this.pn_main.SuspendLayout();
            this.panel.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // ContextMenu
            // 
            this.ContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.ContextMenu.Name = "ContextMenu";
            this.ContextMenu.Size = new System.Drawing.Size(61, 4);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btn_refresh});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(349, 25);
            this.toolStrip1.TabIndex = 11;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btn_refresh
            // 
            this.btn_refresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_refresh.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources._112_RefreshArrow_Blue_16x16_72;
            this.btn_refresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_refresh.Name = "btn_refresh";
            this.btn_refresh.Size = new System.Drawing.Size(23, 22);
            this.btn_refresh.Text = "Refresh";
            this.btn_refresh.ToolTipText = "Refresh";
            this.btn_refresh.Click += new System.EventHandler(this.btn_refresh_Click);
            // 
            // damIcon
            // 
            this.damIcon.Image = ((System.Drawing.Image)(resources.GetObject("damIcon.Image")));
            this.damIcon.Location = new System.Drawing.Point(3, 3);
            this.damIcon.Name = "damIcon";
            this.damIcon.Size = new System.Drawing.Size(50, 65);
            this.damIcon.TabIndex = 12;
            this.damIcon.TabStop = false;
            // 
            // pn_main
            // 
            this.pn_main.BackColor = System.Drawing.SystemColors.Control;
            this.pn_main.Controls.Add(this.damIcon);
            this.pn_main.Dock = System.Windows.Forms.DockStyle.Top;
            this.pn_main.Location = new System.Drawing.Point(0, 25);
            this.pn_main.Name = "pn_main";
            this.pn_main.Size = new System.Drawing.Size(349, 124);
            this.pn_main.TabIndex = 13;
            this.pn_main.Paint += new System.Windows.Forms.PaintEventHandler(this.pn_main_Paint);
            // 
            // panel
            // 
            this.panel.Controls.Add(this.treeViewLine2);
            this.panel.Controls.Add(this.btn_autoAssign1);
            this.panel.Controls.Add(this.lbl_line1);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 149);
            this.panel.MinimumSize = new System.Drawing.Size(135, 338);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(349, 363);
            this.panel.TabIndex = 14;
            this.panel.SizeChanged += new System.EventHandler(this.panel_SizeChanged);
            // 
            // treeViewLine2
            // 
            this.treeViewLine2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewLine2.Location = new System.Drawing.Point(0, 60);
            this.treeViewLine2.Name = "treeViewLine2";
            this.treeViewLine2.PathSeparator = "/";
            this.treeViewLine2.ShowPlusMinus = false;
            this.treeViewLine2.Size = new System.Drawing.Size(349, 303);
            this.treeViewLine2.TabIndex = 8;
            this.treeViewLine2.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewLine2_BeforeCollapse);
            this.treeViewLine2.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewLine2_NodeMouseClick);
            // 
            // btn_autoAssign1
            // 
            this.btn_autoAssign1.Dock = System.Windows.Forms.DockStyle.Top;
            this.btn_autoAssign1.Location = new System.Drawing.Point(0, 30);
            this.btn_autoAssign1.Name = "btn_autoAssign1";
            this.btn_autoAssign1.Size = new System.Drawing.Size(349, 30);
            this.btn_autoAssign1.TabIndex = 10;
            this.btn_autoAssign1.Text = "Assign IDs";
            this.btn_autoAssign1.UseVisualStyleBackColor = true;
            this.btn_autoAssign1.Click += new System.EventHandler(this.btn_autoAssign1_Click);
            // 
            // lbl_line1
            // 
            this.lbl_line1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_line1.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbl_line1.Location = new System.Drawing.Point(0, 0);
            this.lbl_line1.Name = "lbl_line1";
            this.lbl_line1.Size = new System.Drawing.Size(349, 30);
            this.lbl_line1.TabIndex = 9;
            this.lbl_line1.Text = "Port X2";
            this.lbl_line1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lbl_statusStrip});
            this.statusStrip.Location = new System.Drawing.Point(0, 512);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(349, 22);
            this.statusStrip.TabIndex = 15;
            this.statusStrip.Text = "statusStrip1";
            // 
            // lbl_statusStrip
            // 
            this.lbl_statusStrip.Name = "lbl_statusStrip";
            this.lbl_statusStrip.Size = new System.Drawing.Size(38, 17);
            this.lbl_statusStrip.Text = "status";
            this.lbl_statusStrip.Visible = false;
            // 
            // DamEplIdAssign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(349, 534);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.pn_main);
            this.Controls.Add(this.toolStrip1);
            this.MinimumSize = new System.Drawing.Size(365, 572);
            this.Name = "DamEplIdAssign";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "ID Assignment";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.damIcon)).EndInit();
            this.pn_main.ResumeLayout(false);
            this.panel.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
