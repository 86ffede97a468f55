/*
 * Runs a multi-page dialog that builds a guide segment for the editor's selected curve and adds it
 * when the wizard completes. On load it creates every page once in WizardPagesList, all sharing
 * one SegmentWrapper, but puts only the subtype page into the active WizardPages set. When that
 * page reports a segment type, the active set is rebuilt from the stored pages for that type,
 * always ending with the actions page. Next and Prev move through the active set and retitle the
 * header from the current page. On completion the segment is added, selected in the active curve
 * window, recorded in history unless an undo or redo is running, and the tree view is flagged for
 * refresh.
 */
using System;
using System.Windows.Forms;

using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideSegment {
    internal partial class AddCamGuideSegmentWiz : WizardDialog {
        /// <summary>
        /// Shared holder handed to every page, so a segment set by one page is seen by later pages
        /// and by OnWizardCompletedSpec.
        /// </summary>
        internal class SegmentWrapper {
            internal GuideSegment Segment { get; set; }
        }

        private CurveEditor2 m_Editor;
        protected Dorrevia.Toolbox.CurveEditor2.Elements.Curve m_Curve;
        private SegmentWrapper m_SegmentWrapper;
        private WizardPageCollection WizardPagesList;

        public AddCamGuideSegmentWiz(CurveEditor2 editor) {
            m_Editor = editor;
            // The curve is read from the selection when the dialog is constructed, not when it
            // loads.
            m_Curve = StaticManagement.GetManager(editor).SelectedCurve;
            m_SegmentWrapper = new SegmentWrapper();
            
            InitializeComponent();
        }

        private void AddCamGuideSegmentWiz_Load(object sender, EventArgs e)
        {
            WizardPagesList = new WizardPageCollection();
            
            SubTypePage subtypePage = new SubTypePage(m_Curve, m_SegmentWrapper);
            subtypePage.GuideSegmentTypeChanged += new EventHandler<GuideSegmentTypeArgs>(FirstPage_GuideSegmentTypeChanged);
            WizardPages.Add(1, subtypePage);
            WizardPagesList.Add(1, subtypePage);
            
            WizardPagesList.Add(2, new GuidePolyTypePage(m_SegmentWrapper));
            WizardPagesList.Add(3, new GuidePolyParamsPage(m_SegmentWrapper));
            WizardPagesList.Add(4, new MoveDistanceSegmentPage(m_SegmentWrapper));
            WizardPagesList.Add(5, new FlyingStopSegmentPage(m_SegmentWrapper));
            WizardPagesList.Add(6, new ReturnSegmentPage(m_SegmentWrapper));
            WizardPagesList.Add(7, new ActionsPage(m_SegmentWrapper));
            
            LoadWizard();
            
            lbl_Title.Text = "Create a GuideSegment";
            CenterHorizontally(lbl_Title);
            
            this.Text = "GuideSegment Wizard";
        }
        
        /// <summary>
        /// Clears the active set on each type change so pages from an earlier choice do not linger.
        /// Keys match those in WizardPagesList, and a type not handled in the switch leaves only
        /// the first page.
        /// </summary>
        private void FirstPage_GuideSegmentTypeChanged(object sender, GuideSegmentTypeArgs e)
        {
            WizardPages.Clear();
            WizardPages.Add(1, WizardPagesList.FirstPage);
            
            switch (e.SegmentType)
            {
                case enumGuideSegmentType.GuidePoly:
                    WizardPages.Add(2, WizardPagesList.GetPageByIndex(2));
                    WizardPages.Add(3, WizardPagesList.GetPageByIndex(3));
                    WizardPages.Add(7, WizardPagesList.GetPageByIndex(7));
                    break;
                case enumGuideSegmentType.AngleSegment:
                    WizardPages.Add(4, WizardPagesList.GetPageByIndex(4));
                    WizardPages.Add(7, WizardPagesList.GetPageByIndex(7));
                    break;
                case enumGuideSegmentType.FlyingStopSegment:
                    WizardPages.Add(5, WizardPagesList.GetPageByIndex(5));
                    WizardPages.Add(7, WizardPagesList.GetPageByIndex(7));
                    break;
                case enumGuideSegmentType.ReturnSegment:
                    WizardPages.Add(6, WizardPagesList.GetPageByIndex(6));
                    WizardPages.Add(7, WizardPagesList.GetPageByIndex(7));
                    break;
            }
            
            UpdateNavigation();
        }

        protected override void OnWizardCompletedSpec()
        {
            // By this point a page must have put a segment into the wrapper, or this call throws a
            // NullReferenceException.
            m_SegmentWrapper.Segment.Add(true);

            // also select shape
            CurveWindow window = m_Editor.ActiveMdiChild as CurveWindow;
            if (window != null) {
                window.Selection.Clear();
                window.Selection.Add(m_SegmentWrapper.Segment);
            }

            // Skipping the memento during undo or redo keeps the replay from being recorded as a
            // new action.
            if (!StaticManagement.GetManager(m_Editor).history.InUndoRedo) {
                StaticManagement.GetManager(m_Editor).history.
                    Do(new AddSegmentMemento(m_Editor, m_SegmentWrapper.Segment.RelatedCurve.Name, m_SegmentWrapper.Segment));
            }

            StaticManagement.GetManager(m_Editor).TreeViewNeedsUpdate = true;
        }

        protected override void btn_Next_Click(object sender, EventArgs e)
        {
            this.OnNextPage(e);
            // The title is read after OnNextPage so it shows the page just moved to.
            lbl_Title.Text = WizardPages.CurrentPage.Title;
            CenterHorizontally(lbl_Title);
        }

        protected override void btn_Prev_Click(object sender, EventArgs e)
        {
            this.OnPreviousPage(e);
            lbl_Title.Text = WizardPages.CurrentPage.Title;
            CenterHorizontally(lbl_Title);
        }
    }
}
