using System.Windows.Forms;
using System.Drawing;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Elements.CamElements;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2
{
    public partial class PropertyWindow
    {
        private SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView tV_PropWin;
        private System.Windows.Forms.PropertyGrid pG_PropWin;
        private ImageList imageList1;
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyWindow));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tV_PropWin = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pG_PropWin = new System.Windows.Forms.PropertyGrid();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tV_PropWin);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pG_PropWin);
            this.splitContainer1.Size = new System.Drawing.Size(292, 531);
            this.splitContainer1.SplitterDistance = 224;
            this.splitContainer1.TabIndex = 0;
            // 
            // tV_PropWin
            // 
            this.tV_PropWin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tV_PropWin.HideSelection = false;
            this.tV_PropWin.ImageIndex = 2;
            this.tV_PropWin.ImageList = this.imageList1;
            this.tV_PropWin.Location = new System.Drawing.Point(0, 0);
            this.tV_PropWin.Name = "tV_PropWin";
            this.tV_PropWin.SelectedImageKey = "Blank.ico";
            this.tV_PropWin.Size = new System.Drawing.Size(292, 224);
            this.tV_PropWin.TabIndex = 0;
            this.tV_PropWin.Tag = "";
            this.tV_PropWin.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tV_PropWin_AfterSelect);
            this.tV_PropWin.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tV_PropWin_NodeMouseClick);
            this.tV_PropWin.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tV_PropWin_KeyDown);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.White;
            this.imageList1.Images.SetKeyName(0, "Blank.ico");
            this.imageList1.Images.SetKeyName(1, "Nodes.ico");
            this.imageList1.Images.SetKeyName(2, "GuideNode.ico");
            this.imageList1.Images.SetKeyName(3, "TimeNode.ico");
            this.imageList1.Images.SetKeyName(4, "Segments.ico");
            this.imageList1.Images.SetKeyName(5, "Curve.ico");
            this.imageList1.Images.SetKeyName(6, "Conditions.ico");
            this.imageList1.Images.SetKeyName(7, "Actions.ico");
            // 
            // pG_PropWin
            // 
            this.pG_PropWin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pG_PropWin.Location = new System.Drawing.Point(0, 0);
            this.pG_PropWin.Name = "pG_PropWin";
            this.pG_PropWin.Size = new System.Drawing.Size(292, 303);
            this.pG_PropWin.TabIndex = 0;
            this.pG_PropWin.ToolbarVisible = false;
            this.pG_PropWin.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pG_PropWin_PropertyValueChanged);
            // 
            // PropertyWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 537);
            this.Controls.Add(this.splitContainer1);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)(((WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)));
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HideOnClose = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "PropertyWindow";
            this.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockRight;
            this.TabText = "PropertyWindow";
            this.Text = "PropertyWindow";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.PropertyWindow_Paint);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
