using System;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards
{
    public class AddGuideNodeWiz : WizardDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Dorrevia.Toolbox.CurveEditor2.Elements.Curve targetCurve;
        private Dorrevia.Toolbox.CurveEditor2.Elements.GuideNode newNode;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddGuideNodeWiz));
            this.panel_GN = new System.Windows.Forms.Panel();
            this.lbl_velocityUnit = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tB_Speed = new System.Windows.Forms.TextBox();
            this.tB_PosY = new System.Windows.Forms.TextBox();
            this.tB_PosX = new System.Windows.Forms.TextBox();
            this.tB_Name = new System.Windows.Forms.TextBox();
            this.tB_CurveName = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.lbl_speed = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lbl_curve = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.WizardLogo)).BeginInit();
            this.panel_GN.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnFinish
            // 
            this.btnFinish.Location = new System.Drawing.Point(248, 329);
            this.btnFinish.TabIndex = 4;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(8, 329);
            this.btnCancel.TabIndex = 1;
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(88, 329);
            this.btnBack.TabIndex = 2;
            this.btnBack.Visible = false;
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(168, 329);
            this.btnNext.TabIndex = 3;
            this.btnNext.Visible = false;
            // 
            // WizardPageTitle
            // 
            this.WizardPageTitle.Size = new System.Drawing.Size(211, 24);
            this.WizardPageTitle.Text = "Create a GuideNode";
            // 
            // lbl_speed
            // 
            this.lbl_speed.AutoSize = true;
            this.lbl_speed.Location = new System.Drawing.Point(3, 172);
            this.lbl_speed.Name = "lbl_speed";
            this.lbl_speed.Size = new System.Drawing.Size(41, 13);
            this.lbl_speed.TabIndex = 19;
            this.lbl_speed.Text = "Speed:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 134);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(57, 13);
            this.label4.TabIndex = 18;
            this.label4.Text = "Position Y:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(57, 13);
            this.label3.TabIndex = 17;
            this.label3.Text = "Position X:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "Name:";
            // 
            // lbl_curve
            // 
            this.lbl_curve.AutoSize = true;
            this.lbl_curve.Location = new System.Drawing.Point(3, 20);
            this.lbl_curve.Name = "lbl_curve";
            this.lbl_curve.Size = new System.Drawing.Size(38, 13);
            this.lbl_curve.TabIndex = 11;
            this.lbl_curve.Text = "Curve:";
            // 
            // panel_GN
            // 
            this.panel_GN.Controls.Add(this.lbl_velocityUnit);
            this.panel_GN.Controls.Add(this.label7);
            this.panel_GN.Controls.Add(this.label6);
            this.panel_GN.Controls.Add(this.lbl_speed);
            this.panel_GN.Controls.Add(this.label4);
            this.panel_GN.Controls.Add(this.label3);
            this.panel_GN.Controls.Add(this.label2);
            this.panel_GN.Controls.Add(this.tB_Speed);
            this.panel_GN.Controls.Add(this.tB_PosY);
            this.panel_GN.Controls.Add(this.tB_PosX);
            this.panel_GN.Controls.Add(this.tB_Name);
            this.panel_GN.Controls.Add(this.lbl_curve);
            this.panel_GN.Controls.Add(this.tB_CurveName);
            this.panel_GN.Location = new System.Drawing.Point(8, 82);
            this.panel_GN.Name = "panel_GN";
            this.panel_GN.Size = new System.Drawing.Size(312, 208);
            this.panel_GN.TabIndex = 0;
            // 
            // lbl_velocityUnit
            // 
            this.lbl_velocityUnit.AutoSize = true;
            this.lbl_velocityUnit.Location = new System.Drawing.Point(274, 172);
            this.lbl_velocityUnit.Name = "lbl_velocityUnit";
            this.lbl_velocityUnit.Size = new System.Drawing.Size(20, 13);
            this.lbl_velocityUnit.TabIndex = 22;
            this.lbl_velocityUnit.Text = "°/°";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(274, 134);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(11, 13);
            this.label7.TabIndex = 21;
            this.label7.Text = "°";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(274, 96);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(11, 13);
            this.label6.TabIndex = 20;
            this.label6.Text = "°";
            // 
            // tB_Speed
            // 
            this.tB_Speed.Location = new System.Drawing.Point(147, 169);
            this.tB_Speed.Name = "tB_Speed";
            this.tB_Speed.Size = new System.Drawing.Size(121, 20);
            this.tB_Speed.TabIndex = 4;
            this.tB_Speed.Text = "0";
            this.toolTip1.SetToolTip(this.tB_Speed, "Instantaneous speed of the drive when passing this node. Given in degrees per 1° " +
        "of guide value");
            // 
            // tB_PosY
            // 
            this.tB_PosY.Location = new System.Drawing.Point(147, 131);
            this.tB_PosY.Name = "tB_PosY";
            this.tB_PosY.Size = new System.Drawing.Size(121, 20);
            this.tB_PosY.TabIndex = 3;
            this.tB_PosY.Text = "0";
            this.toolTip1.SetToolTip(this.tB_PosY, "Rotor position of the drive when passing this node. Given in degrees.");
            // 
            // tB_PosX
            // 
            this.tB_PosX.Location = new System.Drawing.Point(147, 93);
            this.tB_PosX.Name = "tB_PosX";
            this.tB_PosX.Size = new System.Drawing.Size(121, 20);
            this.tB_PosX.TabIndex = 2;
            this.tB_PosX.Text = "0";
            this.toolTip1.SetToolTip(this.tB_PosX, "Guide value of this node, given in degrees.");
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
            // AddGuideNodeWiz
            // 
            this.AcceptButton = this.btnFinish;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(332, 364);
            this.Controls.Add(this.panel_GN);
            this.FirstPanel = this.panel_GN;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AddGuideNodeWiz";
            this.Text = "Create a GuideNode";
            this.Controls.SetChildIndex(this.panel_GN, 0);
            this.Controls.SetChildIndex(this.WizardPageTitle, 0);
            this.Controls.SetChildIndex(this.WizardLogo, 0);
            this.Controls.SetChildIndex(this.btnNext, 0);
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnFinish, 0);
            ((System.ComponentModel.ISupportInitialize)(this.WizardLogo)).EndInit();
            this.panel_GN.ResumeLayout(false);
            this.panel_GN.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Panel panel_GN;
        private System.Windows.Forms.TextBox tB_Speed;
        private System.Windows.Forms.TextBox tB_PosY;
        private System.Windows.Forms.TextBox tB_PosX;
        private System.Windows.Forms.TextBox tB_Name;
        private System.Windows.Forms.TextBox tB_CurveName;
        private System.Windows.Forms.Label lbl_velocityUnit;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label lbl_speed;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbl_curve;

        public AddGuideNodeWiz(CurveEditor2 editor)
        {
            this.InitializeComponent();

            this.editor = editor;

            this.targetCurve = StaticManagement.GetManager(editor).SelectedCurve;

            switch (this.targetCurve.CurveType)
            {
                case Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Gcurve:
                    {
                        break;
                    }
                case Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Gservo2Curve:
                    {
                        this.WizardPageTitle.Text = "Create a Data Point";

                        this.lbl_curve.Text = "CAM profile";
                        this.Text = "Create a Data Point";

                        this.label2.Visible = false;
                        this.tB_Name.Visible = false;

                        break;
                    }
                default:
                    {
                        // LogEntry for OutputWindow
                        StandardOutput.WriteLine(OutputType.System, LoggingLevel.Error, "Internal CAM Editor error {0}.", new object[] { 1280u });
                        return;
                    }
            }

            this.tB_CurveName.Text = targetCurve.Name;
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Check Guide node value 
            float GuideNodeValue;
            float.TryParse(this.tB_PosX.Text, out GuideNodeValue);

            float PositionCoordinate;
            float.TryParse(this.tB_PosY.Text, out PositionCoordinate);

            float NodeSpeed;
            float.TryParse(this.tB_Speed.Text, out NodeSpeed);

            switch (this.targetCurve.CurveType)
            {
                case Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Gservo2Curve:
                {
                    // Check Guide node value 
                    foreach (Elements.GuideNode _node in this.targetCurve.GuideNodeValues)
                    {
                        if (_node.PositionX == GuideNodeValue)
                        {
                            string message = "A data point with the same guide value already exists.";
                            MessageBox.Show(this, message, "Add data point", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                            return;
                        }
                    }
                    break;
                }
            }

            this.newNode = Command.CreateGuideNode(this.editor, this.targetCurve, new PointF(GuideNodeValue, PositionCoordinate), NodeSpeed, false);
            this.newNode.Name = this.tB_Name.Text;

            if (!StaticManagement.GetManager(editor).history.InUndoRedo)
            {
                StaticManagement.GetManager(editor).history.Do(new AddNodeMemento(this.editor, this.newNode.RelatedCurve.Name, null, newNode));
            }

            StaticManagement.GetManager(editor).TreeViewNeedsUpdate = true;

        }
    }
}
