/*
 * Builds a new curve through a five-page wizard and adds it to the editor's project on completion.
 * Every page edits the one curve created in the constructor, and Next and Previous pass over page
 * 2 unless the profile type is Basic. Completion records an undo step and flags the tree view to
 * refresh and select the curve.
 */
using System;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile
{
    partial class AddCamProfileWiz : WizardDialog
    {
        private CurveEditor2 m_Editor;
        protected Elements.Curve m_Curve;

        public AddCamProfileWiz(CurveEditor2 editor)
        {
            m_Editor = editor;
            m_Curve = new Elements.Curve(editor);

            InitializeComponent();
        }

        private void AddCamProfileWiz_Load(object sender, EventArgs e)
        {
            WizardPages.Add(1, new CamProfilesPage(m_Curve));
            WizardPages.Add(2, new UduPage(m_Curve));
            WizardPages.Add(3, new ControlParameterSetPage(this, m_Curve, 1));
            WizardPages.Add(4, new ControlParameterSetPage(this, m_Curve, 2));
            WizardPages.Add(5, new CamSettingsPage(this, m_Curve));

            LoadWizard();
        }

        protected override void OnWizardCompletedSpec()
        {
            StaticManagement mgt = StaticManagement.GetManager(m_Editor);
            m_Curve.Name = mgt.project.GetFreeCurveName(m_Curve.Name);
            m_Curve.Add(mgt.project);

            // The undo entry is skipped while the history is replaying an undo or redo, so no new
            // entry is recorded then.
            if (!mgt.history.InUndoRedo)
            {
                mgt.history.Do(new AddCurveMemento(m_Editor, m_Curve));
            }

            mgt.TreeViewNeedsUpdate = true;
            mgt.ToBeSelected = m_Curve;
        }

        protected override void btn_Next_Click(object sender, EventArgs e)
        {
            OnNextPage(e);

            // Example: Next from page 1 lands on page 2 and, for a non-Basic profile, moves
            // straight on to page 3.
            if (WizardPages.CurrentPage == WizardPages[2]
                && m_Curve.ProfileType != Elements.Isd510CamProfileType.Basic)
            {
                OnNextPage(e);
            }
        }

        protected override void btn_Prev_Click(object sender, EventArgs e)
        {
            OnPreviousPage(e);

            if (WizardPages.CurrentPage == WizardPages[2]
                && m_Curve.ProfileType != Elements.Isd510CamProfileType.Basic)
            {
                OnPreviousPage(e);
            }
        }
    }
}
