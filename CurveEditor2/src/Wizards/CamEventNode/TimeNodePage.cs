/*
 * Wizard page that creates one event node on the editor's selected curve and joins it to a
 * container segment picked by name. Load builds a node with no container at X 0, Y 0 and speed 0
 * and fills the form from it. Run copies the three numeric fields into that node, joins it to the
 * chosen container and records an undo entry. The editor, curve and node are kept between these
 * calls, so Load has to run before Run.
 */
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventNode
{
    /// <summary>
    /// Represents the wizard page for configure a TimeNode wizard page
    /// </summary>
    internal class TimeNodePage : UserControl, IWizardPage
    {
        #region member
        /// <summary>
        /// m_NewNode is built in Load and completed in ConfigureNode; until Add runs it belongs to
        /// no container.
        /// </summary>
        CurveEditor2 m_Editor;
        Curve m_Curve;
        TimeNode m_NewNode;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lbl_PosX_Unit;
        private System.Windows.Forms.Label lbl_PosY_Unit;
        private System.Windows.Forms.Label lbl_Speed_Unit;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox tB_CurveName;
        private System.Windows.Forms.NumericUpDown nu_Speed;
        private System.Windows.Forms.NumericUpDown nu_PosY;
        private System.Windows.Forms.NumericUpDown nu_PosX;
        private System.Windows.Forms.ComboBox cB_Container;
        #endregion//member

        #region ctor
        /// <summary>
        /// Creates an instance of TimeNodePage with no arguments 
        /// </summary>
        public TimeNodePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates an instance of TimeNodePage with the needed information for configuring a TimeNode
        /// </summary>
        /// <param name="editor">The CurveEditor from who the wizard started</param>
        public TimeNodePage(CurveEditor2 editor)
            : this()
        {
            m_Editor = editor;
            // The curve is read once, when the page is built, so a later change of the selected
            // curve does not reach this page.
            m_Curve = StaticManagement.GetManager(editor).SelectedCurve;
        }
        #endregion//ctor

        #region proberty
        UserControl IWizardPage.Content
        {
            get
            {
                return this;
            }
        }

        bool IWizardPage.IsBusy
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only the container choice is checked here; the numeric boxes cannot leave their 0 to
        /// 65535 range, so they need no check.
        /// </summary>
        bool IWizardPage.PageValid
        {
            get
            {
                //Check if all information was given
                return (cB_Container.SelectedItem != null) && (!string.IsNullOrEmpty(cB_Container.SelectedItem.ToString()));
            }
        }

        string IWizardPage.ValidationMessage
        {
            get
            {
                return "Invalid parameter.";  //gets only shown when PageValid is false
            }
        }

        string IWizardPage.Title
        {
            get
            {
                return "TimeNode";
            }
        }
        #endregion//proberty

        #region public method
        void IWizardPage.Cancel()
        {
        }

        /// <summary>
        /// NODE_000 is only a starting name: when Add joins the node to a curve that does not yet
        /// hold it, the curve hands back a free name in its place.
        /// </summary>
        void IWizardPage.Load()
        {
            //Generate a Timenode with no parent
            m_NewNode = new TimeNode(m_Editor, m_Curve, "NODE_000", new System.Windows.Point(0, 0), 0);

            //Fill the formular with these informations
            tB_CurveName.Text = m_Curve.Name;

            //fill the combobox with all containment containers
            foreach (GuideSegment gSeg in this.m_Curve.GuideSegmentValues)
            {
                // Only container segments are offered, because ConfigureNode casts the guide
                // segment found under the chosen name to ContainerSegment.
                if (gSeg.GuideSegmentType == enumGuideSegmentType.ContainerSegment)
                {
                    this.cB_Container.Items.Add(gSeg.Name);
                }
            }

            // The form shows the node's own values, all zero at this point, converted to decimal
            // for the numeric boxes.
            nu_PosX.Value = (decimal)m_NewNode.PositionX;

            nu_PosY.Value = (decimal)m_NewNode.PositionYDeg;

            nu_Speed.Value = (decimal)m_NewNode.Speed;
        }

        bool IWizardPage.Run()
        {
            return ConfigureNode();
        }

        void IWizardPage.Save()
        {
        }
        #endregion//public method

        #region private method
        /// <summary>
        /// Configure a node and push opretion in history
        /// </summary>
        /// <returns>True if everything works</returns>
        private bool ConfigureNode()
        {
            //Take over the values from the formular
            m_NewNode.PositionX = (double)nu_PosX.Value;
            // These values are set before the node has a container, so the time update behind
            // PositionX returns early; Add then works out the time from the entered X, which is
            // why Add has to come after the position.
            m_NewNode.PositionYDeg = (double)nu_PosY.Value;
            m_NewNode.Speed = (double)nu_Speed.Value;

            //Connect with the container
            m_NewNode.Add((ContainerSegment)m_Curve.GetGuideSegment(this.cB_Container.Text));

            //History
            if (!StaticManagement.GetManager(m_Editor).history.InUndoRedo)
            {
                // No memento is pushed while an undo or redo is replaying, so replaying this step
                // does not add a second history entry.
                StaticManagement.GetManager(m_Editor).history.Do(new AddNodeMemento(m_Editor, m_NewNode.RelatedCurve.Name, this.cB_Container.Text, m_NewNode));
            }

            StaticManagement.GetManager(this.m_Editor).TreeViewNeedsUpdate = true;

            // Always reports success; failures surface only as exceptions, for example from the
            // cast when the name is not a container segment.
            return true;
        }
        #endregion//private method

        #region designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the container box keeps the editable default style, and each numeric
        /// box takes whole numbers from 0 to 65535.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_PosX_Unit = new System.Windows.Forms.Label();
            this.lbl_PosY_Unit = new System.Windows.Forms.Label();
            this.lbl_Speed_Unit = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nu_Speed = new System.Windows.Forms.NumericUpDown();
            this.nu_PosY = new System.Windows.Forms.NumericUpDown();
            this.nu_PosX = new System.Windows.Forms.NumericUpDown();
            this.cB_Container = new System.Windows.Forms.ComboBox();
            this.tB_CurveName = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lbl_speed = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label10 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Speed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_PosY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_PosX)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(20, 80);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(57, 13);
            label1.TabIndex = 17;
            label1.Text = "Position X:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(20, 117);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(57, 13);
            label4.TabIndex = 18;
            label4.Text = "Position Y:";
            // 
            // lbl_speed
            // 
            lbl_speed.AutoSize = true;
            lbl_speed.Location = new System.Drawing.Point(20, 154);
            lbl_speed.Name = "lbl_speed";
            lbl_speed.Size = new System.Drawing.Size(41, 13);
            lbl_speed.TabIndex = 19;
            lbl_speed.Text = "Speed:";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(50, 24);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(38, 13);
            label8.TabIndex = 33;
            label8.Text = "Curve:";
            // 
            // label10
            // 
            label10.Location = new System.Drawing.Point(20, 34);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(96, 35);
            label10.TabIndex = 22;
            label10.Text = "Related ContainerSegment:";
            // 
            // lbl_PosX_Unit
            // 
            this.lbl_PosX_Unit.AutoSize = true;
            this.lbl_PosX_Unit.Location = new System.Drawing.Point(254, 80);
            this.lbl_PosX_Unit.Name = "lbl_PosX_Unit";
            this.lbl_PosX_Unit.Size = new System.Drawing.Size(32, 13);
            this.lbl_PosX_Unit.TabIndex = 20;
            this.lbl_PosX_Unit.Text = "[ ms ]";
            // 
            // lbl_PosY_Unit
            // 
            this.lbl_PosY_Unit.AutoSize = true;
            this.lbl_PosY_Unit.Location = new System.Drawing.Point(254, 117);
            this.lbl_PosY_Unit.Name = "lbl_PosY_Unit";
            this.lbl_PosY_Unit.Size = new System.Drawing.Size(37, 13);
            this.lbl_PosY_Unit.TabIndex = 21;
            this.lbl_PosY_Unit.Text = "[ deg ]";
            // 
            // lbl_Speed_Unit
            // 
            this.lbl_Speed_Unit.AutoSize = true;
            this.lbl_Speed_Unit.Location = new System.Drawing.Point(254, 154);
            this.lbl_Speed_Unit.Name = "lbl_Speed_Unit";
            this.lbl_Speed_Unit.Size = new System.Drawing.Size(36, 13);
            this.lbl_Speed_Unit.TabIndex = 22;
            this.lbl_Speed_Unit.Text = "[ rpm ]";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nu_Speed);
            this.groupBox1.Controls.Add(this.nu_PosY);
            this.groupBox1.Controls.Add(this.nu_PosX);
            this.groupBox1.Controls.Add(this.lbl_Speed_Unit);
            this.groupBox1.Controls.Add(this.lbl_PosY_Unit);
            this.groupBox1.Controls.Add(this.lbl_PosX_Unit);
            this.groupBox1.Controls.Add(label10);
            this.groupBox1.Controls.Add(lbl_speed);
            this.groupBox1.Controls.Add(label4);
            this.groupBox1.Controls.Add(label1);
            this.groupBox1.Controls.Add(this.cB_Container);
            this.groupBox1.Location = new System.Drawing.Point(16, 61);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(306, 190);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // nu_Speed
            // 
            this.nu_Speed.Location = new System.Drawing.Point(123, 152);
            this.nu_Speed.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nu_Speed.Name = "nu_Speed";
            this.nu_Speed.Size = new System.Drawing.Size(120, 20);
            this.nu_Speed.TabIndex = 36;
            // 
            // nu_PosY
            // 
            this.nu_PosY.Location = new System.Drawing.Point(123, 115);
            this.nu_PosY.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nu_PosY.Name = "nu_PosY";
            this.nu_PosY.Size = new System.Drawing.Size(120, 20);
            this.nu_PosY.TabIndex = 35;
            // 
            // nu_PosX
            // 
            this.nu_PosX.Location = new System.Drawing.Point(123, 78);
            this.nu_PosX.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nu_PosX.Name = "nu_PosX";
            this.nu_PosX.Size = new System.Drawing.Size(120, 20);
            this.nu_PosX.TabIndex = 34;
            // 
            // cB_Container
            // 
            this.cB_Container.FormattingEnabled = true;
            this.cB_Container.Location = new System.Drawing.Point(123, 31);
            this.cB_Container.Name = "cB_Container";
            this.cB_Container.Size = new System.Drawing.Size(121, 21);
            this.cB_Container.TabIndex = 2;
            // 
            // tB_CurveName
            // 
            this.tB_CurveName.Location = new System.Drawing.Point(139, 21);
            this.tB_CurveName.Name = "tB_CurveName";
            this.tB_CurveName.ReadOnly = true;
            this.tB_CurveName.Size = new System.Drawing.Size(121, 20);
            this.tB_CurveName.TabIndex = 32;
            this.tB_CurveName.TabStop = false;
            // 
            // TimeNodePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(label8);
            this.Controls.Add(this.tB_CurveName);
            this.Controls.Add(this.groupBox1);
            this.Name = "TimeNodePage";
            this.Size = new System.Drawing.Size(335, 254);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Speed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_PosY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_PosX)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion//designer
    }
}
