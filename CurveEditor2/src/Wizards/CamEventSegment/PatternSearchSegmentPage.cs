/*
 * Edits a PatternSearchSegment through the wizard's shared segment wrapper. Load fills the
 * controls from the segment. After that, each text box's Validated handler writes its parsed value
 * straight into that same segment object and then refills the box from the segment, so rejected
 * input reverts. The filter file path comes from the Browse dialog. Run and PageValid add no
 * checks, so accepted edits are already in the segment when the wizard moves on.
 */
using System;
using System.Windows.Forms;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventSegment
{
    internal partial class PatternSearchSegmentPage : UserControl, IWizardPage
    {
        /// <summary>
        /// Shared with the wizard, and the page changes the wrapped segment in place. It stays null
        /// after the parameterless constructor, so Load and the handlers need the wrapper
        /// constructor.
        /// </summary>
        private AddCamEventSegmentWiz.SegmentWrapper m_SegmentWrapper;

        public PatternSearchSegmentPage()
        {
            InitializeComponent();
        }

        public PatternSearchSegmentPage(AddCamEventSegmentWiz.SegmentWrapper segment)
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
            get { return "PatternSearch Segment"; }
        }

        void IWizardPage.Cancel()
        {
        }

        void IWizardPage.Load()
        {
            // The list is bound before SelectedItem is set, because only an item already in the
            // list can be selected. The direct cast below throws InvalidCastException if the
            // wrapper holds another segment type.
            this.cB_SourceID.DataSource = Enum.GetValues(typeof(enumSourceType));

            var p = (PatternSearchSegment)this.m_SegmentWrapper.Segment;
            this.cB_SourceID.SelectedItem = p.SourceID;
            this.tB_SubSample.Text = p.SubSample.ToString();
            this.tB_FilterFile.Text = p.FilterFile.ToString();
            this.tB_Threshold.Text = p.Threshold.ToString();
            this.tB_CheckLength.Text = p.CheckLength.ToString();
        }

        bool IWizardPage.Run()
        {
            return this.ConfigureSegment();
        }

        void IWizardPage.Save()
        {
        }
        #endregion
        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }

        private bool ConfigureSegment()
        {
            return true;
        }

        private void cB_SourceID_Pat_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void tB_SubSample_Validated(object sender, EventArgs e)
        {
            UInt16 tmp;
            // Only text that parses as an unsigned 16-bit integer is stored. "70000" or "-1" fail
            // and leave SubSample unchanged, and the next line puts the old value back in the box.
            if (UInt16.TryParse(((TextBox)sender).Text, out tmp))
                ((PatternSearchSegment)this.m_SegmentWrapper.Segment).SubSample = tmp;

            ((TextBox)sender).Text = ((PatternSearchSegment)this.m_SegmentWrapper.Segment).SubSample.ToString();
        }

        private void btn_FilterFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Select a filter file";
            // On Cancel nothing changes. The box is read-only, so this dialog is the only way to
            // set the path.
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ((PatternSearchSegment)this.m_SegmentWrapper.Segment).FilterFile = ofd.FileName;
                this.tB_FilterFile.Text = ((PatternSearchSegment)this.m_SegmentWrapper.Segment).FilterFile;
            }
        }

        private void tB_Threshold_Pat_Validated(object sender, EventArgs e)
        {
            float tmp;
            // float.TryParse uses the current culture, so the expected decimal separator follows
            // the user's locale. Unparsable text reverts to the stored Threshold.
            if (float.TryParse(((TextBox)sender).Text, out tmp))
                ((PatternSearchSegment)this.m_SegmentWrapper.Segment).Threshold = tmp;
            ((TextBox)sender).Text = ((PatternSearchSegment)this.m_SegmentWrapper.Segment).Threshold.ToString();
        }

        private void tB_CheckLength_Validated(object sender, EventArgs e)
        {
            UInt16 tmp;
            // On success the box shows the value as stored, so "007" is saved as 7 and shown again
            // as "7".
            if (UInt16.TryParse(((TextBox)sender).Text, out tmp))
                ((PatternSearchSegment)this.m_SegmentWrapper.Segment).CheckLength = tmp;

            ((TextBox)sender).Text = ((PatternSearchSegment)this.m_SegmentWrapper.Segment).CheckLength.ToString();
        }

    }
}
