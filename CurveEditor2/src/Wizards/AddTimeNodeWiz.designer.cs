using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards
{
    public class AddTimeNodeWiz : WizardDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Dorrevia.Toolbox.CurveEditor2.Elements.Curve targetCurve;
        private Dorrevia.Toolbox.CurveEditor2.Elements.TimeNode newNode;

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
            System.Windows.Forms.Label label6;
            System.Windows.Forms.Label label5;
            System.Windows.Forms.Label label4;
            System.Windows.Forms.Label label3;
            System.Windows.Forms.Label label2;
            System.Windows.Forms.Label label1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddTimeNodeWiz));
            this.panel_TN = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tB_Speed = new System.Windows.Forms.TextBox();
            this.tB_PosY = new System.Windows.Forms.TextBox();
            this.tB_PosX = new System.Windows.Forms.TextBox();
            this.cB_Container = new System.Windows.Forms.ComboBox();
            this.tB_Name = new System.Windows.Forms.TextBox();
            this.tB_CurveName = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            label6 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.WizardLogo)).BeginInit();
            this.panel_TN.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnFinish
            // 
            this.btnFinish.TabIndex = 4;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.TabIndex = 1;
            // 
            // btnBack
            // 
            this.btnBack.TabIndex = 2;
            this.btnBack.Visible = false;
            // 
            // btnNext
            // 
            this.btnNext.TabIndex = 3;
            this.btnNext.Visible = false;
            // 
            // WizardPageTitle
            // 
            this.WizardPageTitle.Size = new System.Drawing.Size(201, 24);
            this.WizardPageTitle.Text = "Create a TimeNode";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(3, 210);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(41, 13);
            label6.TabIndex = 25;
            label6.Text = "Speed:";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(3, 172);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(57, 13);
            label5.TabIndex = 24;
            label5.Text = "Position Y:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(3, 134);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(57, 13);
            label4.TabIndex = 23;
            label4.Text = "Position X:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(3, 96);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(137, 13);
            label3.TabIndex = 22;
            label3.Text = "Related ContainerSegment:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(3, 58);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(38, 13);
            label2.TabIndex = 21;
            label2.Text = "Name:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(3, 20);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(38, 13);
            label1.TabIndex = 14;
            label1.Text = "Curve:";
            // 
            // panel_TN
            // 
            this.panel_TN.Controls.Add(this.label9);
            this.panel_TN.Controls.Add(this.label8);
            this.panel_TN.Controls.Add(this.label7);
            this.panel_TN.Controls.Add(label6);
            this.panel_TN.Controls.Add(label5);
            this.panel_TN.Controls.Add(label4);
            this.panel_TN.Controls.Add(label3);
            this.panel_TN.Controls.Add(label2);
            this.panel_TN.Controls.Add(this.tB_Speed);
            this.panel_TN.Controls.Add(this.tB_PosY);
            this.panel_TN.Controls.Add(this.tB_PosX);
            this.panel_TN.Controls.Add(this.cB_Container);
            this.panel_TN.Controls.Add(this.tB_Name);
            this.panel_TN.Controls.Add(this.tB_CurveName);
            this.panel_TN.Controls.Add(label1);
            this.panel_TN.Location = new System.Drawing.Point(8, 73);
            this.panel_TN.Name = "panel_TN";
            this.panel_TN.Size = new System.Drawing.Size(312, 252);
            this.panel_TN.TabIndex = 0;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(274, 134);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(20, 13);
            this.label9.TabIndex = 28;
            this.label9.Text = "ms";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(274, 172);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(11, 13);
            this.label8.TabIndex = 27;
            this.label8.Text = "°";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(274, 210);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(24, 13);
            this.label7.TabIndex = 26;
            this.label7.Text = "rpm";
            // 
            // tB_Speed
            // 
            this.tB_Speed.Location = new System.Drawing.Point(147, 207);
            this.tB_Speed.Name = "tB_Speed";
            this.tB_Speed.Size = new System.Drawing.Size(121, 20);
            this.tB_Speed.TabIndex = 5;
            this.toolTip1.SetToolTip(this.tB_Speed, "Instantaneous speed of the drive when passing this node. Given in rpm.");
            this.tB_Speed.Validated += new System.EventHandler(this.tB_Speed_Validated);
            // 
            // tB_PosY
            // 
            this.tB_PosY.Location = new System.Drawing.Point(147, 169);
            this.tB_PosY.Name = "tB_PosY";
            this.tB_PosY.Size = new System.Drawing.Size(121, 20);
            this.tB_PosY.TabIndex = 4;
            this.toolTip1.SetToolTip(this.tB_PosY, "Rotor position of the drive when passing this node. Given in degrees.");
            this.tB_PosY.Validated += new System.EventHandler(this.tB_PosY_Validated);
            // 
            // tB_PosX
            // 
            this.tB_PosX.Location = new System.Drawing.Point(147, 131);
            this.tB_PosX.Name = "tB_PosX";
            this.tB_PosX.Size = new System.Drawing.Size(121, 20);
            this.tB_PosX.TabIndex = 3;
            this.toolTip1.SetToolTip(this.tB_PosX, "Point in time to switch from preceding to succeeding segment. Given in ms relativ" +
        "e to the start of the related container.");
            this.tB_PosX.Validated += new System.EventHandler(this.tB_PosX_Validated);
            // 
            // cB_Container
            // 
            this.cB_Container.FormattingEnabled = true;
            this.cB_Container.Location = new System.Drawing.Point(147, 93);
            this.cB_Container.Name = "cB_Container";
            this.cB_Container.Size = new System.Drawing.Size(121, 21);
            this.cB_Container.TabIndex = 2;
            this.toolTip1.SetToolTip(this.cB_Container, "Specifies the ContainerSegment that this node belongs to.");
            this.cB_Container.SelectedIndexChanged += new System.EventHandler(this.cB_Container_SelectedIndexChanged);
            // 
            // tB_Name
            // 
            this.tB_Name.Location = new System.Drawing.Point(147, 55);
            this.tB_Name.MaxLength = 20;
            this.tB_Name.Name = "tB_Name";
            this.tB_Name.Size = new System.Drawing.Size(121, 20);
            this.tB_Name.TabIndex = 1;
            // 
            // tB_CurveName
            // 
            this.tB_CurveName.Location = new System.Drawing.Point(147, 17);
            this.tB_CurveName.Name = "tB_CurveName";
            this.tB_CurveName.ReadOnly = true;
            this.tB_CurveName.Size = new System.Drawing.Size(121, 20);
            this.tB_CurveName.TabIndex = 0;
            this.tB_CurveName.TabStop = false;
            // 
            // AddTimeNodeWiz
            // 
            this.AcceptButton = this.btnFinish;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(332, 366);
            this.Controls.Add(this.panel_TN);
            this.FirstPanel = this.panel_TN;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AddTimeNodeWiz";
            this.Text = "Create a TimeNode";
            this.Controls.SetChildIndex(this.panel_TN, 0);
            this.Controls.SetChildIndex(this.WizardPageTitle, 0);
            this.Controls.SetChildIndex(this.WizardLogo, 0);
            this.Controls.SetChildIndex(this.btnNext, 0);
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnFinish, 0);
            ((System.ComponentModel.ISupportInitialize)(this.WizardLogo)).EndInit();
            this.panel_TN.ResumeLayout(false);
            this.panel_TN.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Panel panel_TN;
        private System.Windows.Forms.TextBox tB_Speed;
        private System.Windows.Forms.TextBox tB_PosY;
        private System.Windows.Forms.TextBox tB_PosX;
        private System.Windows.Forms.ComboBox cB_Container;
        private System.Windows.Forms.TextBox tB_Name;
        private System.Windows.Forms.TextBox tB_CurveName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;

        public AddTimeNodeWiz(CurveEditor2 editor)
        {
            this.InitializeComponent();

            this.editor = editor;

            this.targetCurve = StaticManagement.GetManager(editor).SelectedCurve;

            this.newNode = new Elements.TimeNode(this.editor, this.targetCurve, "NODE_000", new PointF(0, 0), 0);

            // Aktiver Kurventyp
            this.tB_CurveName.Text = this.targetCurve.Name;

            foreach (Elements.GuideSegment seg in this.targetCurve.GuideSegmentValues)
            {
                if (seg.GuideSegmentType == enumGuideSegmentType.ContainerSegment)
                {
                    this.cB_Container.Items.Add(seg.Name);
                }
            }

            // Fill in Standard Settings
            this.tB_PosX.Text = this.newNode.PositionX.ToString();
            this.tB_PosY.Text = this.newNode.PositionYDeg.ToString();
            this.tB_Speed.Text = this.newNode.Speed.ToString();

            this.btnFinish.Enabled = false;
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            this.newNode.Add((Elements.ContainerSegment)this.targetCurve.GetGuideSegment(this.cB_Container.Text));

            this.newNode.Name = this.tB_Name.Text;
            
            if (!StaticManagement.GetManager(editor).history.InUndoRedo)
            {
                StaticManagement.GetManager(editor).history.Do(new AddNodeMemento(this.editor, this.newNode.RelatedCurve.Name, this.cB_Container.Text, newNode));
            }
            StaticManagement.GetManager(editor).TreeViewNeedsUpdate = true;
        }

        private void cB_Container_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.btnFinish.Enabled = !string.IsNullOrEmpty(((ComboBox)sender).SelectedItem.ToString());
        }

        private void tB_PosX_Validated(object sender, EventArgs e)
        {
            float valF;

            // Is posX a valid number?
            if (float.TryParse(((TextBox)sender).Text, out valF))
            {
                this.newNode.PositionX = valF;
            }
            // Else: Restore last value
            ((TextBox)sender).Text = this.newNode.PositionX.ToString();
        }

        private void tB_PosY_Validated(object sender, EventArgs e)
        {
            float valF;

            // Is posY a valid number?
            if (float.TryParse(((TextBox)sender).Text, out valF))
            {
                this.newNode.PositionYDeg = valF;
            }
            // Else: Restore last value
            ((TextBox)sender).Text = this.newNode.PositionYDeg.ToString();
        }

        private void tB_Speed_Validated(object sender, EventArgs e)
        {
            float valF;

            // Is speed a valid number?
            if (float.TryParse(((TextBox)sender).Text, out valF))
            {
                this.newNode.Speed = valF;
            }
            // Else: Restore last value
            ((TextBox)sender).Text = this.newNode.Speed.ToString();
        }
    }
}
