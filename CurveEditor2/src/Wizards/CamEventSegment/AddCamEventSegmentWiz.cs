/*
 * Runs a wizard that creates an event segment on the editor's currently selected curve and records
 * it for undo. The constructor captures the editor, that curve and one SegmentWrapper, and both
 * pages receive the same wrapper. On load the dialog fills a master list with both pages but
 * activates only the first. When the segment type changes on the first page, the active pages are
 * rebuilt from that list. On completion the wrapper's Segment is added, an undo memento is stored
 * unless a replay is running, and the tree view is flagged for refresh.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventSegment
{
    internal class AddCamEventSegmentWiz : WizardDialog
    {
        /// <summary>
        /// Shared holder handed to the pages, so a Segment assigned through it is the one
        /// OnWizardCompletedSpec adds.
        /// </summary>
        internal class SegmentWrapper
        {
            internal TimeSegment Segment { get; set; }

            internal SegmentWrapper()
            {
            }
        }

        CurveEditor2 m_Editor;
        protected Curve m_Curve;
        SegmentWrapper m_SegmentWrapper;
        /// <summary>
        /// Master set of every page, keyed by position, from which the active WizardPages is
        /// rebuilt whenever the type changes.
        /// </summary>
        WizardPageCollection WizardPagesList;
        private IContainer components = null;

        public AddCamEventSegmentWiz(CurveEditor2 editor)
            : base()
        {
            m_Editor = editor;
            // The curve is read once here, so a later change of selection does not reach the
            // pages.
            m_Curve = StaticManagement.GetManager(editor).SelectedCurve;
            m_SegmentWrapper = new SegmentWrapper();

            InitializeComponent();
        }

        private void AddCamEventSegmentWiz_Load(object sender, EventArgs e)
        {
            WizardPagesList = new WizardPageCollection();

            SubTypePage firstPage = new SubTypePage(m_Curve, m_SegmentWrapper);
            firstPage.EventSegmentTypeChanged += new EventHandler<EventSegmentTypeArgs>(FirstPage_EventSegmentTypeChanged);
            // The first page goes into both collections, but page 2 stays inactive until a
            // TimePoly type is chosen.
            WizardPages.Add(1, firstPage);
            WizardPagesList.Add(1, firstPage);

            WizardPagesList.Add(2, new TimePolyParamsPage(m_SegmentWrapper));

            LoadWizard();

            lbl_Title.Text = "Create an EventSegment";
            CenterHorizontally(lbl_Title);
            this.Text = "EventSegment Wizard";
        }

        private void FirstPage_EventSegmentTypeChanged(object sender, EventSegmentTypeArgs e)
        {
            // Clearing and re-adding page 1 drops any page left from an earlier choice. TimePoly
            // gives two pages and any other type gives one.
            WizardPages.Clear();
            WizardPages.Add(1, WizardPagesList.FirstPage);
            switch (e.SegmentType)
            {
                case enumTimeSegmentType.TimePoly:
                    WizardPages.Add(2, WizardPagesList.GetPageByIndex(2));
                    break;
                default:
                    break;
            }

            UpdateNavigation();
        }

        /// <summary>
        /// After the base moves to the next page, the title is taken from the new current page and
        /// re-centered.
        /// </summary>
        protected override void btn_Next_Click(object sender, EventArgs e)
        {
            // must override, calls OnNextPage
            OnNextPage(e);

            // must override, update the title text
            lbl_Title.Text = WizardPages.CurrentPage.Title;
            CenterHorizontally(lbl_Title);
        }

        protected override void btn_Prev_Click(object sender, EventArgs e)
        {
            // must override, calls OnPreviousPage
            OnPreviousPage(e);

            // must override, updates the title text
            lbl_Title.Text = WizardPages.CurrentPage.Title;
            CenterHorizontally(lbl_Title);
        }

        /// <summary>
        /// Wizard checks completed, adds the segment and records it in the undo history.
        /// </summary>
        protected override void OnWizardCompletedSpec()
        {
            m_SegmentWrapper.Segment.Add(true);
            StaticManagement sm = StaticManagement.GetManager(m_Editor);
            // During an undo or redo replay no memento is stored, so the replayed add is not
            // written into the history a second time.
            if (!sm.history.InUndoRedo)
            {
                // The memento keeps the editor, the owning curve's name and the segment itself.
                sm.history.Do(new AddSegmentMemento(
                                m_Editor,
                                m_SegmentWrapper.Segment.RelatedCurve.Name,
                                m_SegmentWrapper.Segment));
            }
            sm.TreeViewNeedsUpdate = true;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddCamEventSegmentWiz));
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbl_Title
            // 
            this.lbl_Title.AutoSize = true;
            // 
            // AddCamEventSegmentWiz
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(357, 493);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "AddCamEventSegmentWiz";
            this.Text = "Create an EventSegment";
            this.Load += new EventHandler(this.AddCamEventSegmentWiz_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
