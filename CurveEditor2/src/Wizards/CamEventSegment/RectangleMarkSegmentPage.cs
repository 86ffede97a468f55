/*
 * Edits a RectangleMarkSegment through the wizard's shared segment wrapper. Load fills the source
 * combo and the text boxes from the segment. After that, choosing a source or validating a text
 * box writes straight into the same segment object. Each text box is then refilled from the
 * segment, so rejected input reverts. Run and PageValid add no further checks, so nothing is left
 * to copy when the wizard moves on.
 */
using System;
using System.Windows.Forms;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventSegment
{
    internal partial class RectangleMarkSegmentPage : UserControl, IWizardPage
    {
        /// <summary>
        /// Shared with the wizard. It is null after the parameterless constructor, so Load and the
        /// handlers need the wrapper constructor.
        /// </summary>
        private AddCamEventSegmentWiz.SegmentWrapper m_SegmentWrapper;

        public RectangleMarkSegmentPage()
        {
            InitializeComponent();
        }

        public RectangleMarkSegmentPage(AddCamEventSegmentWiz.SegmentWrapper segment)
            : this()
        {
            m_SegmentWrapper = segment;
        }

        #region IWizardPage Members

        UserControl IWizardPage.Content
        {
            get { return this; }
        }

        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        bool IWizardPage.PageValid
        {
            get
            {
                return true;
            }
        }

        private bool CheckValidity(System.Windows.Forms.TextBox param)
        {
            float tmp;
            return float.TryParse(param.Text, out tmp);
        }

        string IWizardPage.ValidationMessage
        {
            get { return "Invalid parameters found."; }
        }

        string IWizardPage.Title
        {
            get { return "RectangleMark Segment"; }
        }

        void IWizardPage.Cancel()
        {
        }

        void IWizardPage.Load()
        {
            // The list is bound before SelectedItem is set, so the segment's source is already
            // there to select. The cast below throws if the segment is of another type.
            this.cB_SourceID.DataSource = Enum.GetValues(typeof(enumSourceType));

            var p = (RectangleMarkSegment)this.m_SegmentWrapper.Segment;
            this.cB_SourceID.SelectedItem = p.SourceID;
            this.tB_Threshold.Text = p.Threshold.ToString();
            this.tB_MinLength.Text = p.MinLength.ToString();
            this.tB_MaxLength.Text = p.MaxLength.ToString();
        }

        bool IWizardPage.Run()
        {
            return this.ConfigureSegment();
        }

        void IWizardPage.Save()
        {
        }
        #endregion

        private bool ConfigureSegment()
        {
            return true;
        }

        private void cB_SourceID_Rec_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The write is skipped when the wrapper holds no segment. Unboxing SelectedItem to
            // enumSourceType works because the list is bound to that enum's values.
            if (this.m_SegmentWrapper.Segment != null)
                ((RectangleMarkSegment)this.m_SegmentWrapper.Segment).SourceID = (enumSourceType)this.cB_SourceID.SelectedItem;
        }

        private void tB_Threshold_Rec_Validated(object sender, EventArgs e)
        {
            float tmp;
            if (float.TryParse(((TextBox)sender).Text, out tmp))
                ((RectangleMarkSegment)this.m_SegmentWrapper.Segment).Threshold = tmp;

            ((TextBox)sender).Text = ((RectangleMarkSegment)this.m_SegmentWrapper.Segment).Threshold.ToString();
        }

        private void tB_MinLength_Validated(object sender, EventArgs e)
        {
            UInt16 tmp;
            // Text outside 0..65535, or text that is not a number, fails to parse and leaves
            // MinLength as it was. The next line restores the box either way.
            if (UInt16.TryParse(((TextBox)sender).Text, out tmp))
                ((RectangleMarkSegment)this.m_SegmentWrapper.Segment).MinLength = tmp;
            ((TextBox)sender).Text = ((RectangleMarkSegment)this.m_SegmentWrapper.Segment).MinLength.ToString();
        }

        private void tB_MaxLength_Validated(object sender, EventArgs e)
        {
            UInt16 tmp;
            // Same pattern as MinLength: "+12" parses to 12, and the box then shows "12".
            if (UInt16.TryParse(((TextBox)sender).Text, out tmp))
                ((RectangleMarkSegment)this.m_SegmentWrapper.Segment).MaxLength = tmp;

            ((TextBox)sender).Text = ((RectangleMarkSegment)this.m_SegmentWrapper.Segment).MaxLength.ToString();
        }

    }
}
