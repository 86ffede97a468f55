using System.Windows.Forms;

using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideNode
{
    /// <summary>
    /// Guide value wizard page.
    /// The page is used for adding a guide node with a unique guide value to the selected curve.
    /// </summary>
    internal partial class BasicCamGuideNodePage : UserControl, IWizardPage
    {
        /// <summary>
        /// An instance of the <see cref="CurveEditor2"/> class.
        /// </summary>
        private CurveEditor2 m_Editor;

        /// <summary>
        /// An instance of the <see cref="Curve"/> class.
        /// </summary>
        private Curve m_Curve;

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicCamGuideNodePage"/> class.
        /// </summary>
        public BasicCamGuideNodePage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicCamGuideNodePage"/> class.
        /// </summary>
        /// <param name="editor">The editor to use.</param>
        public BasicCamGuideNodePage(CurveEditor2 editor) : this()
        {
            this.m_Editor = editor;
            // The selected curve is read once at construction. Later selection changes are not
            // picked up.
            this.m_Curve = StaticManagement.GetManager(editor).SelectedCurve;
        }

        #region IWizardPage Members
        /// <summary>
        /// Gets the content of the wizard page.
        /// </summary>
        UserControl IWizardPage.Content
        {
            get { return this; }
        }

        /// <summary>
        /// Gets a value indicating whether the current <see cref="CurveEditor2"/> instance is busy.
        /// </summary>
        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the page is valid.
        /// </summary>
        bool IWizardPage.PageValid
        {
            // This is always valid, because the duplicate position check happens only in Run.
            get { return true; }
        }

        /// <summary>
        /// the validation message
        /// </summary>
        string IWizardPage.ValidationMessage
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the title of the wiard page.
        /// </summary>
        string IWizardPage.Title
        {
            get { return "GuideNode"; }
        }

        /// <summary>
        /// Cancels the current operation.
        /// </summary>
        void IWizardPage.Cancel()
        {
        }

        /// <summary>
        /// Loads the content of the wizard page.
        /// </summary>
        void IWizardPage.Load()
        {
            this.tB_ProfileName.Text = this.m_Curve.Name;

            // Speed uses the same precision as the positions, but it has no unit label.
            if (this.m_Curve.ProfileSubType == Isd510CamProfileSubType.Udu)
            {
                this.nu_PosX.DecimalPlaces = 0;
                this.nu_PosY.DecimalPlaces = 0;
                this.nu_Speed.DecimalPlaces = 0;
                this.lbl_PosX_Unit.Text = "[udu]";
                this.lbl_PosY_Unit.Text = "[udu]";
            }
            else
            {
                this.nu_PosX.DecimalPlaces = 3;
                this.nu_PosY.DecimalPlaces = 3;
                this.nu_Speed.DecimalPlaces = 3;
                this.lbl_PosX_Unit.Text = "[deg]";
                this.lbl_PosY_Unit.Text = "[deg]";
            }
        }

        /// <summary>
        /// Runs the wizard page.
        /// </summary>
        /// <returns><c>true</c> if the wizard page ran successfully; otherwise <c>false</c>.</returns>
        bool IWizardPage.Run()
        {
            return ConfigureNode();
        }

        /// <summary>
        /// Save the changes which was made by the wizard page.
        /// </summary>
        void IWizardPage.Save()
        {
            // Nothing to save
        }
        #endregion IWizardPage Members

        /// <summary>
        /// Configures a new node.
        /// </summary>
        /// <returns>true if the run was successfull; otherwise false.</returns>
        private bool ConfigureNode()
        {
            double posX = (double)this.nu_PosX.Value;
            // Y and speed come from this page, unlike the ID-based page, which fixes both at 0.
            double posY = (double)this.nu_PosY.Value;
            double speed = (double)this.nu_Speed.Value;

            // The duplicate check compares X with exact double equality. For example, an entered
            // 12.500 matches an existing 12.5, but 12.501 does not. When the curve has no guide
            // nodes, nothing is rejected.
            foreach (GuideNode item in this.m_Curve.GuideNodeValues)
            {
                // A node with the same guide value already exists
                if (item.PositionX == posX)
                {
                    // Show a message for the user
                    string text = "A data point with the same guide value already exists.";
                    // The rejection is reported here because PageValid is always true on this
                    // page. Returning false makes Run fail before any node is created.
                    MessageBox.Show(this, text, "Add data point", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // Return false
                    return false;
                }
            }

            // Create a new node
            GuideNode newNode = Command.CreateGuideNode(this.m_Editor, this.m_Curve, new System.Windows.Point(posX, posY), speed, false);

            // Setup operation to be able to undo or redo
            StaticManagement manager = StaticManagement.GetManager(this.m_Editor);

            // Only add if not undo or redo operation
            if (!manager.history.InUndoRedo)
            {
                // The entry is recorded only outside undo/redo, so replaying history does not add
                // a second entry.
                manager.history.Do(new AddNodeMemento(this.m_Editor, newNode.RelatedCurve.Name, null, newNode));
            }

            // The tree view is flagged for refresh even when no history entry was recorded.
            manager.TreeViewNeedsUpdate = true;

            // This is reached only when no existing node shares the X position.
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
