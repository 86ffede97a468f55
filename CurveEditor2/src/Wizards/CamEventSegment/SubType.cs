/*
 * Wizard page that picks the kind, id, container and end nodes of an event segment, then creates
 * or updates that segment through a wrapper it shares with the wizard. Load fills the type list,
 * the container list and a free id, and choosing a container fills both node lists with the nodes
 * in that container. PageValid rejects a used id or a missing node choice, otherwise runs the
 * precondition check for the chosen type and keeps the reason in m_ValidationMessage. Run keeps
 * the wrapped segment when its type matches the choice, else puts a new instance in the wrapper,
 * then writes the id. Changing the type raises EventSegmentTypeChanged.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventSegment
{
    /// <summary>
    /// Represents the wizard page for configuring the sub type of an EventSegment
    /// </summary>
    internal class SubTypePage : UserControl, IWizardPage
    {
        #region EventHandler
        /// <summary>
        /// Event which is raised when the SegmentType has changed
        /// </summary>
        public event EventHandler<EventSegmentTypeArgs> EventSegmentTypeChanged;
        #endregion//EventHandler

        #region member
        private Curve m_Curve;
        /// <summary>
        /// Shared with the wizard: holds the segment being edited, or null when a new one is to be
        /// made, and ConfigureSegment writes the result back into it.
        /// </summary>
        private AddCamEventSegmentWiz.SegmentWrapper m_SegmentWrapper;

        /// <summary>
        /// Set by PageValid on each failed check and read through ValidationMessage, so it
        /// describes the latest failure.
        /// </summary>
        private string m_ValidationMessage;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox tB_CurveName;
        private System.Windows.Forms.NumericUpDown nu_id;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cB_SuccNode;
        private System.Windows.Forms.ComboBox cB_PrecNode;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cB_SubType;
        private System.Windows.Forms.ComboBox cB_Container;
        #endregion//member

        #region ctor
        /// <summary>
        /// Creates an instance of SubTypePage with no arguments
        /// </summary>
        public SubTypePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates an instance of SubTypePage with needed information for configuring an EventSegment
        /// </summary>
        /// <param name="curve">The curve the EventSegment is contained due</param>
        /// <param name="segment">The EventSegment wrapper for manipulating settings</param>
        public SubTypePage(Curve curve, AddCamEventSegmentWiz.SegmentWrapper segment)
          : this()
        {
            m_Curve = curve;
            m_SegmentWrapper = segment;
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
        /// Checks run in order and the first failure wins: id in use, then a node not chosen, then
        /// the precondition for the chosen sub type; if either node name is not found on the curve,
        /// the page counts as valid.
        /// </summary>
        bool IWizardPage.PageValid
        {
            get
            {
                //Check if the new segment id is not already in use
                if (m_Curve.ContainsSegmentId((ushort)nu_id.Value))
                {
                    m_ValidationMessage = "Id already used.";
                    return false;
                }

                //Check the precondition of the segments
                if ((cB_PrecNode.SelectedItem == null) || (cB_SuccNode.SelectedItem == null))
                {
                    m_ValidationMessage = "Please, choose a preceding and succeeding node.";
                    return false;
                }

                string precNodeName = cB_PrecNode.SelectedItem.ToString();
                string succNodeName = cB_SuccNode.SelectedItem.ToString();
                //Check if the precNode and succNode is not null 
                if ((m_Curve.ContainsTimeNode(precNodeName)) && (m_Curve.ContainsTimeNode(succNodeName)))
                {
                    TimeNode precNode = m_Curve.GetTimeNode(precNodeName);
                    TimeNode succNode = m_Curve.GetTimeNode(succNodeName);
                    
                    // The cast works because Load binds the type box to an array of
                    // enumTimeSegmentType values, so SelectedItem is one of them.
                    TimeSegmentTransformPrecond timeSegmentTransformPrecond 
                        = PreconditionCheck.CheckTimeSegmentPrecondition(precNode, succNode, (enumTimeSegmentType)cB_SubType.SelectedItem);

                    if (!timeSegmentTransformPrecond.IsMet)
                    {
                        m_ValidationMessage = timeSegmentTransformPrecond.FalseMessage;
                    }

                    return timeSegmentTransformPrecond.IsMet;
                }

                // Reached only when one of the chosen names is not a time node of the curve; no
                // precondition is checked then.
                return true;
            }
        }

        string IWizardPage.ValidationMessage
        {
            get
            {
                return m_ValidationMessage;
            }
        }

        string IWizardPage.Title
        {
            get
            {
                return "Create an EventSegment";
            }
        }
        #endregion//proberty

        #region public method
        void IWizardPage.Cancel()
        {
        }

        /// <summary>
        /// Assigning DataSource and then SelectedItem can change the selected index, which raises
        /// EventSegmentTypeChanged through cB_SubType_SelectedIndexChanged while the page loads.
        /// </summary>
        void IWizardPage.Load()
        {
            this.tB_CurveName.Text = m_Curve.Name;

            //combobox --> segment type
            this.cB_SubType.DataSource = new enumTimeSegmentType[] { enumTimeSegmentType.TimePoly, enumTimeSegmentType.VelocitySegment, enumTimeSegmentType.TorqueSegment, enumTimeSegmentType.SyncSegment, enumTimeSegmentType.PwmOffSegment, enumTimeSegmentType.FrictionSegment };
            this.cB_SubType.SelectedItem = enumTimeSegmentType.TimePoly;

            //combobox --> container
            int numberOfContainer = 0;
            foreach (GuideSegment guide in this.m_Curve.GuideSegmentValues)
            {
                if (guide.GuideSegmentType == enumGuideSegmentType.ContainerSegment)
                {
                    this.cB_Container.Items.Add(guide.Name);
                    numberOfContainer++;
                }
            }
            // With exactly one container it is preselected, and setting SelectedIndex fires
            // cB_Container_SelectedIndexChanged, which fills both node lists straight away.
            if (numberOfContainer == 1)
            {
                this.cB_Container.SelectedIndex = 0;
            }

            // NumericUpDown throws when given a value outside its 0 to 65535 range, so the free id
            // has to fall inside it.
            this.nu_id.Value = m_Curve.GetFreeSegmentId();
        }

        bool IWizardPage.Run()
        {
            return ConfigureSegment();
        }

        void IWizardPage.Save()
        {
        }
        #endregion//public method

        #region private method
        /// <summary>
        /// Create Or Change EventSegment due to the wizard settings
        /// </summary>
        /// <returns>True if everything works</returns>
        private bool ConfigureSegment()
        {
            // SelectedItem is used without a null check, so this relies on PageValid having
            // confirmed that both nodes were chosen.
            string precNodeName = cB_PrecNode.SelectedItem.ToString();
            string succNodeName = cB_SuccNode.SelectedItem.ToString();

            //Check if the precNode and succNode is not null 
            if ((m_Curve.ContainsTimeNode(precNodeName)) && (m_Curve.ContainsTimeNode(succNodeName)))
            {
                TimeNode precNode = m_Curve.GetTimeNode(precNodeName);
                TimeNode succNode = m_Curve.GetTimeNode(succNodeName);

                //Now start to create or change the segment...
                //...first look if the segment is new or only a changed 
                if ((m_SegmentWrapper.Segment != null))
                {
                    //Segment is not new and now just need to set the changed information
                    precNode.SucceedingSegments.Remove(m_SegmentWrapper.Segment);
                    // An existing segment is taken out of the selected nodes' succeeding and
                    // preceding lists before it is either kept or replaced.
                    succNode.PrecedingSegments.Remove(m_SegmentWrapper.Segment);
                }

                //...Second check the selected sub type
                string newSegmentName = "EventSegment_000";
                // Kept so that after the switch a segment left in place can be told apart from a
                // newly created one by reference.
                var previousSegment = m_SegmentWrapper.Segment;
                // Each case keeps the wrapped segment when it already has the chosen type;
                // otherwise it builds a new segment of that type between the chosen nodes under
                // the name EventSegment_000 and stores it in the wrapper.
                switch ((enumTimeSegmentType)cB_SubType.SelectedItem)
                {
                    case enumTimeSegmentType.TimePoly:

                        if ((m_SegmentWrapper.Segment != null) && (m_SegmentWrapper.Segment.TimeSegmentType == enumTimeSegmentType.TimePoly))
                        {
                            break; //Does not need to create a new instance, you only need to change some parameters
                        }

                        //Create a new timepoly segment
                        m_SegmentWrapper.Segment = new TimePoly(this.m_Curve.Editor, m_Curve, newSegmentName, precNode, succNode, 0, 0);

                        break;
                    case enumTimeSegmentType.VelocitySegment:

                        if ((m_SegmentWrapper.Segment != null) && (m_SegmentWrapper.Segment.TimeSegmentType == enumTimeSegmentType.VelocitySegment))
                        {
                            break; //Does not need to create a new instance, you only need to change some parameters
                        }

                        //Create a new velocity segment
                        m_SegmentWrapper.Segment = new VelocitySegment(this.m_Curve.Editor, m_Curve, newSegmentName, precNode, succNode, null);

                        break;
                    case enumTimeSegmentType.TorqueSegment:

                        if ((m_SegmentWrapper.Segment != null) && (m_SegmentWrapper.Segment.TimeSegmentType == enumTimeSegmentType.TorqueSegment))
                        {
                            break; //Does not need to create a new instance, you only need to change some parameters
                        }

                        //Create a new torque segment
                        m_SegmentWrapper.Segment = new TorqueSegment(this.m_Curve.Editor, m_Curve, newSegmentName, precNode, succNode, null);

                        break;
                    case enumTimeSegmentType.SyncSegment:

                        if ((m_SegmentWrapper.Segment != null) && (m_SegmentWrapper.Segment.TimeSegmentType == enumTimeSegmentType.SyncSegment))
                        {
                            break; //Does not need to create a new instance, you only need to change some parameters
                        }

                        //Create a new sync segment
                        m_SegmentWrapper.Segment = new SyncSegment(this.m_Curve.Editor, m_Curve, newSegmentName, precNode, succNode, null);

                        break;
                    case enumTimeSegmentType.PwmOffSegment:

                        if ((m_SegmentWrapper.Segment != null) && (m_SegmentWrapper.Segment.TimeSegmentType == enumTimeSegmentType.PwmOffSegment))
                        {
                            break; //Does not need to create a new instance, you only need to change some parameters
                        }

                        //Create a new pwm off segment
                        m_SegmentWrapper.Segment = new PwmOffSegment(this.m_Curve.Editor, m_Curve, newSegmentName, precNode, succNode, null);

                        break;
                    case enumTimeSegmentType.FrictionSegment:

                        if ((m_SegmentWrapper.Segment != null) && (m_SegmentWrapper.Segment.TimeSegmentType == enumTimeSegmentType.FrictionSegment))
                        {
                            break; //Does not need to create a new instance, you only need to change some parameters
                        }

                        //Create a new friction segment
                        m_SegmentWrapper.Segment = new FrictionSegment(this.m_Curve.Editor, m_Curve, newSegmentName, precNode, succNode, null);

                        break;
                    // Types missing from the list bound in Load end here and leave the wrapper as
                    // it is.
                    default:
                        break;
                }

                //A kept segment is linked to the selected nodes again
                if ((previousSegment != null) && ReferenceEquals(previousSegment, m_SegmentWrapper.Segment))
                {
                    previousSegment.PrecedingNode = precNode;
                    previousSegment.SucceedingNode = succNode;
                }
            }

            // Null only when no segment was wrapped and the chosen names did not resolve, since
            // then the switch never ran.
            if (m_SegmentWrapper.Segment != null)
            {
                //Set the new SegmentId
                m_SegmentWrapper.Segment.Id = (ushort)this.nu_id.Value;
            }

            // Always reports success, even when the node names were not found and nothing was
            // created or changed.
            return true;
        }
        #endregion//private method

        #region private eventhandler
        private void cB_SubType_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnSegmentTypeChanged();
        }

        /// <summary>
        /// Raises nothing when no handler is attached; the arguments carry the type selected at
        /// that moment.
        /// </summary>
        private void OnSegmentTypeChanged()
        {
            if (this.EventSegmentTypeChanged != null)
            {
                this.EventSegmentTypeChanged(this, new EventSegmentTypeArgs((enumTimeSegmentType)cB_SubType.SelectedItem));
            }
        }

        /// <summary>
        /// Both node lists are emptied first, so an earlier node choice is lost whenever the
        /// container changes.
        /// </summary>
        private void cB_Container_SelectedIndexChanged(object sender, EventArgs e)
        {
            cB_PrecNode.Items.Clear();
            cB_SuccNode.Items.Clear();

            if (cB_Container.SelectedItem != null)
            {
                ContainerSegment container = (ContainerSegment)this.m_Curve.GetGuideSegment(cB_Container.SelectedItem.ToString());
                // A node is listed when its RelatedContainer is this same container instance; both
                // lists get the same names, in the curve's order.
                foreach (TimeNode node in m_Curve.TimeNodeValues)
                {
                    //if the node contained within the selected container
                    if (node.RelatedContainer == container)
                    {
                        cB_PrecNode.Items.Add(node.Name);
                        cB_SuccNode.Items.Add(node.Name);
                    }
                }
            }
        }
        #endregion//private eventhandler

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
        /// Designer layout: the sub type, container and node boxes use DropDownList, so only listed
        /// items can be chosen, and nu_id takes whole numbers from 0 to 65535.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nu_id = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.cB_SubType = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cB_SuccNode = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cB_PrecNode = new System.Windows.Forms.ComboBox();
            this.tB_CurveName = new System.Windows.Forms.TextBox();
            this.cB_Container = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label10 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_id)).BeginInit();
            this.SuspendLayout();
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(60, 22);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(65, 13);
            label8.TabIndex = 33;
            label8.Text = "CAM Profile:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cB_Container);
            this.groupBox1.Controls.Add(label10);
            this.groupBox1.Controls.Add(this.nu_id);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.cB_SubType);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cB_SuccNode);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.cB_PrecNode);
            this.groupBox1.Location = new System.Drawing.Point(16, 61);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(306, 256);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // nu_id
            // 
            this.nu_id.Location = new System.Drawing.Point(133, 38);
            this.nu_id.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nu_id.Name = "nu_id";
            this.nu_id.Size = new System.Drawing.Size(149, 20);
            this.nu_id.TabIndex = 22;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(19, 40);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(21, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "ID:";
            // 
            // cB_SubType
            // 
            this.cB_SubType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cB_SubType.FormattingEnabled = true;
            this.cB_SubType.Location = new System.Drawing.Point(133, 79);
            this.cB_SubType.Name = "cB_SubType";
            this.cB_SubType.Size = new System.Drawing.Size(149, 21);
            this.cB_SubType.TabIndex = 11;
            this.cB_SubType.SelectedIndexChanged += new System.EventHandler(this.cB_SubType_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(19, 82);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 13);
            this.label5.TabIndex = 16;
            this.label5.Text = "SubType:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 166);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 13);
            this.label2.TabIndex = 17;
            this.label2.Text = "Preceding node:";
            // 
            // cB_SuccNode
            // 
            this.cB_SuccNode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cB_SuccNode.FormattingEnabled = true;
            this.cB_SuccNode.Location = new System.Drawing.Point(133, 205);
            this.cB_SuccNode.Name = "cB_SuccNode";
            this.cB_SuccNode.Size = new System.Drawing.Size(149, 21);
            this.cB_SuccNode.TabIndex = 13;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 208);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "Succeeding node:";
            // 
            // cB_PrecNode
            // 
            this.cB_PrecNode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cB_PrecNode.FormattingEnabled = true;
            this.cB_PrecNode.Location = new System.Drawing.Point(133, 163);
            this.cB_PrecNode.Name = "cB_PrecNode";
            this.cB_PrecNode.Size = new System.Drawing.Size(149, 21);
            this.cB_PrecNode.TabIndex = 12;
            // 
            // tB_CurveName
            // 
            this.tB_CurveName.Location = new System.Drawing.Point(149, 19);
            this.tB_CurveName.Name = "tB_CurveName";
            this.tB_CurveName.ReadOnly = true;
            this.tB_CurveName.Size = new System.Drawing.Size(121, 20);
            this.tB_CurveName.TabIndex = 32;
            this.tB_CurveName.TabStop = false;
            // 
            // cB_Container
            // 
            this.cB_Container.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cB_Container.FormattingEnabled = true;
            this.cB_Container.Location = new System.Drawing.Point(133, 121);
            this.cB_Container.Name = "cB_Container";
            this.cB_Container.Size = new System.Drawing.Size(151, 21);
            this.cB_Container.TabIndex = 24;
            this.cB_Container.SelectedIndexChanged += new System.EventHandler(this.cB_Container_SelectedIndexChanged);
            // 
            // label10
            // 
            label10.Location = new System.Drawing.Point(19, 118);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(94, 47);
            label10.TabIndex = 23;
            label10.Text = "Event Segment Container:";
            // 
            // SubTypePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(label8);
            this.Controls.Add(this.tB_CurveName);
            this.Controls.Add(this.groupBox1);
            this.Name = "SubTypePage";
            this.Size = new System.Drawing.Size(339, 334);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_id)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion//designer
    }

    /// <summary>
    /// Event argument for saving the selected SegmentType
    /// </summary>
    public class EventSegmentTypeArgs : EventArgs
    {
        /// <summary>
        /// Creates an instance of EventSegmentTypeArgs with the selected SegmentType
        /// </summary>
        /// <param name="type"></param>
        public EventSegmentTypeArgs(enumTimeSegmentType type)
        {
            // Built by OnSegmentTypeChanged with the selected sub type.
            SegmentType = type;
        }

        /// <summary>
        /// The selected SegmentType
        /// </summary>
        public enumTimeSegmentType SegmentType { get; set; }
    }
}
