/*
 * Lets the user choose the PolyType of the GuidePoly held in the wizard's segment wrapper. Load
 * selects the combo entry whose index equals the segment's current type, and Run casts the
 * selected index back into the segment's Type. The item order and the enum values must therefore
 * stay in step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.CurveEditor2;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideSegment;
using Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using GuidePoly = Dorrevia.Toolbox.CurveEditor2.Elements.GuidePoly;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideSegment
{
    /// <summary>
    /// First wizard page. It sets the PolyType of the wrapped GuidePoly before the parameters page
    /// uses it.
    /// </summary>
    internal class GuidePolyTypePage : UserControl, IWizardPage
    {
        #region Members
        /// <summary>
        /// Set only by the wrapper constructor. Load and ConfigureSegment cast its Segment to
        /// GuidePoly with as and dereference it, so it must hold a GuidePoly.
        /// </summary>
        private AddCamGuideSegmentWiz.SegmentWrapper m_SegmentWrapper;

        #endregion Members

        #region Designer members
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label20;
        /// <summary>
        /// Its SelectedIndex is the only state the page keeps. No field mirrors the chosen type.
        /// </summary>
        private System.Windows.Forms.ComboBox cB_GuidePolyType;
        #endregion Designer members

        /// <summary>
        /// Leaves m_SegmentWrapper null, so Load and Run need the wrapper constructor.
        /// </summary>
        public GuidePolyTypePage()
        {
            InitializeComponent();
        }

        public GuidePolyTypePage(AddCamGuideSegmentWiz.SegmentWrapper segment)
            : this()
		{
            this.m_SegmentWrapper = segment;
		}

        #region IWizardPage Members

        System.Windows.Forms.UserControl IWizardPage.Content
        {
            get { return this; }
        }

        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        bool IWizardPage.PageValid
        {
            // Always valid, because DropDownList allows only the listed items and Load always
            // selects one.
            get { return true; }
        }

        string IWizardPage.ValidationMessage
        {

            // Empty because PageValid never fails.
            get { return string.Empty; }
        }

        string IWizardPage.Title
        {
            get
            {
                return "Create a GuidePoly";
            }
        }

        void IWizardPage.Cancel()
        {
        }

        void IWizardPage.Load()
        {
            // Relies on the combo index matching the numeric value of PolyType. Sorted places
            // "absolute" at 0 and "relative" at 1, so renaming items can reorder them. A value
            // outside the item range makes SelectedIndex throw.
            this.cB_GuidePolyType.SelectedIndex = (int)(this.m_SegmentWrapper.Segment as GuidePoly).Type;
        }

        /// <summary>
        /// Always returns true, so Run reports success whatever is selected.
        /// </summary>
        bool IWizardPage.Run()
        {
            return ConfigureSegment();
        }

        void IWizardPage.Save()
        {
            
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Casts the index back to PolyType, using the same index-to-enum mapping as Load.
        /// </summary>
        private bool ConfigureSegment()
        {
            (this.m_SegmentWrapper.Segment as GuidePoly).Type = (PolyType)this.cB_GuidePolyType.SelectedIndex;
            // If no item were selected, SelectedIndex would be -1, and the cast would store that
            // undefined PolyType value without error.
            return true;
        }
        #endregion Private methods

        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the items before turning Sorted on and selects nothing here. The initial selection
        /// comes from Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label20 = new System.Windows.Forms.Label();
            this.cB_GuidePolyType = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label20);
            this.groupBox1.Controls.Add(this.cB_GuidePolyType);
            this.groupBox1.Location = new System.Drawing.Point(16, 23);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(307, 105);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(37, 48);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(34, 13);
            this.label20.TabIndex = 20;
            this.label20.Text = "Type:";
            // 
            // cB_GuidePolyType
            // 
            this.cB_GuidePolyType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cB_GuidePolyType.FormattingEnabled = true;
            this.cB_GuidePolyType.Items.AddRange(new object[] {
            "absolute",
            "relative"});
            this.cB_GuidePolyType.Location = new System.Drawing.Point(119, 45);
            this.cB_GuidePolyType.Name = "cB_GuidePolyType";
            this.cB_GuidePolyType.Size = new System.Drawing.Size(150, 21);
            this.cB_GuidePolyType.Sorted = true;
            this.cB_GuidePolyType.TabIndex = 19;
            // 
            // GuidePolyTypePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "GuidePolyTypePage";
            this.Size = new System.Drawing.Size(338, 140);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion Designer
    }
}
