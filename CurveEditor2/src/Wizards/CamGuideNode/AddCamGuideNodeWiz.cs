/*
 * Runs a one-page wizard that adds a guide node or data point to the editor's selected curve. The
 * page and the titles depend on the curve type. The constructor checks that a curve is selected
 * and that it is an advanced CAM profile. It only logs an error code when that check fails and
 * still finishes building the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Wizards;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideNode
{
    /// <summary>
    /// Wizard for addition of a CAM guide node to existing curve
    /// </summary>
    internal class AddCamGuideNodeWiz : WizardDialog
    {
        CurveEditor2 m_Editor = null;
        private IContainer components = null;

        public AddCamGuideNodeWiz(CurveEditor2 editor)
            : base()
        {
            InitializeComponent();

            m_Editor = editor;

            Curve c = StaticManagement.GetManager(editor).SelectedCurve;

            // This check only writes to the output window and does not stop the dialog from being
            // built.
            if (c == null || c.CurveType != IsdCurveType.Isd510AdvancedCamProfile)
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Internal CAM Editor error {0}.",
                    1281u);
            }
        }

        /// <summary>
        /// Called once during the dialog activation to add the necessary pages to the wizard.
        /// </summary>
        private void AddCamGuideNodeWiz_Load(object sender, EventArgs e)
        {
            // The selected curve is read again here instead of reusing the one checked in the
            // constructor.
            switch (StaticManagement.GetManager(m_Editor).SelectedCurve.CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    lbl_Title.Text = "Create a GuideNode";
                    CenterHorizontally(lbl_Title);
                    this.Text = "GuideNode Wizard";

                    WizardPages.Add(1, new AdvCamGuideNodePage(m_Editor));
                    break;
                // A labeling profile adds no page, yet LoadWizard still runs.
                case IsdCurveType.Isd510LabelingCamProfile:
                    break;
                case IsdCurveType.Isd510BasicCamProfile:
                    lbl_Title.Text = "Create a Data Point";
                    CenterHorizontally(lbl_Title);
                    this.Text = "Data Point Wizard";

                    WizardPages.Add(1, new BasicCamGuideNodePage(m_Editor));
                    break;
                default:
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Internal CAM Editor error {0}.",
                        1280u);
                    // Returning skips LoadWizard, so the dialog opens with no page loaded.
                    return;
            }

            LoadWizard();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// First, Prev and Next are hidden and Finish is moved, because at most one page is ever
        /// added.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddCamGuideNodeWiz));
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbl_Title
            // 
            this.lbl_Title.AutoSize = true;
            // 
            // btn_First
            // 
            this.btn_First.Visible = false;
            // 
            // btn_Finish
            // 
            this.btn_Finish.Location = new Point(251, 12);
            // 
            // btn_Prev
            // 
            this.btn_Prev.Visible = false;
            // 
            // btn_Next
            // 
            this.btn_Next.Visible = false;
            // 
            // AddCamGuideNodeWiz
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(357, 493);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "AddCamGuideNodeWiz";
            this.Text = "Create a Guide Node";
            this.Load += new EventHandler(this.AddCamGuideNodeWiz_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
