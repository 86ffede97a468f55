/*
 * Dialog that creates one event node on the curve currently selected in the editor's manager. The
 * constructor builds a node object matching the curve type, lists the curve's container segments
 * and proposes a free node ID. Finish is enabled only while CheckValid passes, and it is rechecked
 * whenever the container or the ID changes. On Finish the chosen ID is applied, the node is added
 * to the chosen container segment, an undo memento is recorded and the tree view is flagged for
 * refresh.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Elements.CamElements;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards
{
    /// <summary>
    ///     Wizard for adding event nodes.
    /// </summary>
    public class AddEventNodeWiz : WizardDialog
    {
        /// <summary>
        /// Curve read once in the constructor; every later lookup and check runs against it.
        /// </summary>
        private readonly Curve targetCurve;
        /// <summary>
        /// Node built up front so the position and speed handlers can write into it before Finish
        /// adds it.
        /// </summary>
        private readonly TimeNode newNode;
        private IContainer components;
        private Panel panel_TN;
        private ComboBox cB_Container;
        private TextBox tB_CurveName;
        private ToolTip toolTip1;
        private Label label6;
        private NumericUpDown nu_id;

        /// <summary>
        ///     Constructs wizard dialog instance.
        /// </summary>
        /// <param name="editor"></param>
        public AddEventNodeWiz(CurveEditor2 editor)
        {
            InitializeComponent();

            // remember stuff
            this.editor = editor;
            targetCurve = StaticManagement.GetManager(editor).SelectedCurve;

            // Time-based curves get a plain TimeNode; basic cam curves get an AdvancedCamTimeNode.
            switch (targetCurve.CurveType)
            {
                case IsdCurveType.CURVE_TYPE_TIME_BASED:

                    // The node starts with a placeholder name at the origin; the ID chosen in nu_id
                    // is assigned on Finish.
                    newNode = new TimeNode(editor, targetCurve, "NODE_000", new PointF(0, 0), 0);
                    break;

                case IsdCurveType.CURVE_TYPE_BASIC_CAM:

                    newNode = new AdvancedCamTimeNode(editor, targetCurve, "NODE_000", new PointF(0, 0), 0);
                    break;
            }


            // Initialisation code
            tB_CurveName.Text = targetCurve.Name;

            // Only container segments are offered, because Finish casts the chosen segment to
            // ContainerSegment.
            foreach (GuideSegment guideSegment in targetCurve.GuideSegmentValues)
            {
                if (guideSegment.GuideSegmentType == enumGuideSegmentType.ContainerSegment)
                {
                    cB_Container.Items.Add(guideSegment.Name);
                }
            }

            // Starts on an unused ID so Finish can be enabled as soon as a container is picked.
            nu_id.Value = targetCurve.GetFreeNodeId();

            // Inits the finish button.
            btnFinish.Enabled = CheckValid();
        }

        #region Event handler

        // Event handler when user clicked the last button in the WizardDialog.
        private void btnFinish_Click(object sender, EventArgs e)
        {
            // The cast to ushort is in range because nu_id's maximum is set to 65535.
            newNode.Id = (ushort)nu_id.Value;
            // The segment is found again by the name picked in the combo box.
            newNode.Add((ContainerSegment)targetCurve.GetGuideSegment(cB_Container.Text));

            // add memento
            if (!StaticManagement.GetManager(editor).history.InUndoRedo)
            {
                // Skipped during undo or redo so that replaying a step does not record a second
                // memento.
                StaticManagement.GetManager(editor).history.Do(new AddNodeMemento(editor, newNode.RelatedCurve.Name,
                    cB_Container.Text, newNode));
            }

            StaticManagement.GetManager(editor).TreeViewNeedsUpdate = true;
        }

        // Event handler for changing the container.
        private void cB_Container_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnFinish.Enabled = CheckValid();
        }


        private void tB_PosX_Validated(object sender, EventArgs e)
        {
            float x;

            // If the text does not parse, the node keeps its old value and the box is reset to it,
            // so "abc" turns back into the last valid number.
            if (float.TryParse(((TextBox)sender).Text, out x))
            {
                newNode.PositionX = x;
            }
            ((TextBox)sender).Text = newNode.PositionX.ToString();
        }

        private void tB_PosY_Validated(object sender, EventArgs e)
        {
            float y;

            if (float.TryParse(((TextBox)sender).Text, out y))
            {
                newNode.PositionYDeg = y;
            }
            ((TextBox)sender).Text = newNode.PositionYDeg.ToString();
        }

        private void tB_Speed_Validated(object sender, EventArgs e)
        {
            float y;

            if (float.TryParse(((TextBox)sender).Text, out y))
            {
                newNode.Speed = y;
            }
            ((TextBox)sender).Text = newNode.Speed.ToString();
        }

        #endregion


        private void nu_id_ValueChanged(object sender, EventArgs e)
        {
            btnFinish.Enabled = CheckValid();
        }


        /// <summary>
        ///     Checks if all required values are given.
        /// </summary>
        /// <returns></returns>
        private bool CheckValid()
        {
            // Example: if nu_id shows 5 and the curve already has node 5, Finish stays disabled
            // until another ID is chosen.
            bool isNodeIdUsed = targetCurve.ContainsNodeId((ushort)nu_id.Value);

            // A container must be picked with a non-empty name and the ID must be free.
            return cB_Container.SelectedItem != null && cB_Container.SelectedItem.ToString() != "" && !isNodeIdUsed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            Label label3;
            Label label1;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddEventNodeWiz));
            panel_TN = new Panel();
            nu_id = new NumericUpDown();
            label6 = new Label();
            cB_Container = new ComboBox();
            tB_CurveName = new TextBox();
            toolTip1 = new ToolTip(components);
            label3 = new Label();
            label1 = new Label();
            ((ISupportInitialize)WizardLogo).BeginInit();
            panel_TN.SuspendLayout();
            ((ISupportInitialize)nu_id).BeginInit();
            SuspendLayout();
            // 
            // btnFinish
            // 
            btnFinish.Location = new Point(245, 325);
            btnFinish.TabIndex = 4;
            btnFinish.Click += new EventHandler(btnFinish_Click);
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(8, 325);
            btnCancel.TabIndex = 1;
            // 
            // btnBack
            // 
            btnBack.Location = new Point(85, 325);
            btnBack.TabIndex = 2;
            btnBack.Visible = false;
            // 
            // btnNext
            // 
            btnNext.Location = new Point(165, 325);
            btnNext.TabIndex = 3;
            btnNext.Visible = false;
            // 
            // WizardPageTitle
            // 
            WizardPageTitle.Size = new Size(224, 24);
            WizardPageTitle.Text = "Create an EventNode";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(3, 96);
            label3.Name = "label3";
            label3.Size = new Size(131, 13);
            label3.TabIndex = 22;
            label3.Text = "Event Segment Container:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(3, 20);
            label1.Name = "label1";
            label1.Size = new Size(65, 13);
            label1.TabIndex = 14;
            label1.Text = "CAM Profile:";
            // 
            // panel_TN
            // 
            panel_TN.Controls.Add(nu_id);
            panel_TN.Controls.Add(label6);
            panel_TN.Controls.Add(label3);
            panel_TN.Controls.Add(cB_Container);
            panel_TN.Controls.Add(tB_CurveName);
            panel_TN.Controls.Add(label1);
            panel_TN.Location = new Point(8, 73);
            panel_TN.Name = "panel_TN";
            panel_TN.Size = new Size(312, 252);
            panel_TN.TabIndex = 0;
            // 
            // nu_id
            // 
            nu_id.Location = new Point(147, 55);
            nu_id.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            nu_id.Name = "nu_id";
            nu_id.Size = new Size(162, 20);
            nu_id.TabIndex = 24;
            nu_id.ValueChanged += new EventHandler(nu_id_ValueChanged);
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(3, 57);
            label6.Name = "label6";
            label6.Size = new Size(21, 13);
            label6.TabIndex = 23;
            label6.Text = "ID:";
            // 
            // cB_Container
            // 
            cB_Container.DropDownStyle = ComboBoxStyle.DropDownList;
            cB_Container.FormattingEnabled = true;
            cB_Container.Location = new Point(147, 93);
            cB_Container.Name = "cB_Container";
            cB_Container.Size = new Size(162, 21);
            cB_Container.TabIndex = 2;
            toolTip1.SetToolTip(cB_Container, "Specifies the ContainerSegment that this node belongs to.");
            cB_Container.SelectedIndexChanged += new EventHandler(cB_Container_SelectedIndexChanged);
            // 
            // tB_CurveName
            // 
            tB_CurveName.Location = new Point(147, 17);
            tB_CurveName.Name = "tB_CurveName";
            tB_CurveName.ReadOnly = true;
            tB_CurveName.Size = new Size(162, 20);
            tB_CurveName.TabIndex = 0;
            tB_CurveName.TabStop = false;
            // 
            // AddEventNodeWiz
            // 
            AcceptButton = btnFinish;
            AutoScaleDimensions = new SizeF(6F, 13F);
            ClientSize = new Size(332, 366);
            Controls.Add(panel_TN);
            FirstPanel = panel_TN;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "AddEventNodeWiz";
            Text = "Create an Event Node";
            Controls.SetChildIndex(panel_TN, 0);
            Controls.SetChildIndex(WizardPageTitle, 0);
            Controls.SetChildIndex(WizardLogo, 0);
            Controls.SetChildIndex(btnNext, 0);
            Controls.SetChildIndex(btnBack, 0);
            Controls.SetChildIndex(btnCancel, 0);
            Controls.SetChildIndex(btnFinish, 0);
            ((ISupportInitialize)WizardLogo).EndInit();
            panel_TN.ResumeLayout(false);
            panel_TN.PerformLayout();
            ((ISupportInitialize)nu_id).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
