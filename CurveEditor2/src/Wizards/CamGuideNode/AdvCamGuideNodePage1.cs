using System.Windows;
using System.Windows.Forms;

using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideNode
{
    /// <summary>
    /// Guide value wizard page.
    /// The page is used for adding a guide node with a given ID to the selected curve.
    /// </summary>
    internal partial class AdvCamGuideNodePage : UserControl, IWizardPage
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
        /// An instance of the <see cref="GuideNode"/> class.
        /// </summary>
        private GuideNode newNode;

        /// <summary>
        /// A validation message.
        /// </summary>
        private string m_ValidationMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvCamGuideNodePage"/> class.
        /// </summary>
        public AdvCamGuideNodePage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvCamGuideNodePage"/> class.
        /// </summary>
        /// <param name="editor">The editor to use.</param>
        public AdvCamGuideNodePage(CurveEditor2 editor)
            : this()
        {
            this.m_Editor = editor;
            // The curve is read once, when the page is built. Selecting another curve afterwards
            // does not change the curve this page edits.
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
        /// Gets a value indicating whether the node ID entered on the page is free.
        /// </summary>
        bool IWizardPage.PageValid
        {
            get
            {
                // The ID spinner range is 0 to 65535, which is the ushort range, so this cast
                // cannot overflow.
                ushort id = (ushort)this.nu_id.Value;


                // The page is valid only while no node of the curve already carries the entered
                // ID. The message is set only on this path.
                if (this.m_Curve.ContainsNodeId(id))
                {
                    m_ValidationMessage = string.Format("Node ID [{0}] is already beying used by the CAM profile.", id);

                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// the validation message
        /// </summary>
        string IWizardPage.ValidationMessage
        {
            get
            {
                return this.m_ValidationMessage;
            }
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
            this.tB_CurveName.Text = this.m_Curve.Name;
            // Pre-fills the ID from the curve so the user starts from an ID the curve reports as
            // free.
            this.nu_id.Value = this.m_Curve.GetFreeNodeId();

            // Udu profiles take whole numbers. Every other subtype is shown in degrees with three
            // decimals.
            if (this.m_Curve.ProfileSubType == Isd510CamProfileSubType.Udu)
            {
                this.nu_PosX.DecimalPlaces = 0;
                this.lbl_unit.Text = "[udu]";
            }
            else
            {
                this.nu_PosX.DecimalPlaces = 3;
                this.lbl_unit.Text = "[deg]";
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
        /// <returns>true if the run was successfully; otherwise false.</returns>
        private bool ConfigureNode()
        {
            // Only X comes from this page. The node is created with Y 0 and speed 0.
            double posX = (double)this.nu_PosX.Value;

            // Create a new node
            newNode = Command.CreateGuideNode(m_Editor, m_Curve, new System.Windows.Point(posX, 0), 0, false);
            // The ID from the page is applied after creation, replacing whatever ID the new node
            // was given.
            newNode.Id = (ushort)this.nu_id.Value;
            // Setup operation to be able to undo or redo
            StaticManagement manager = StaticManagement.GetManager(m_Editor);

            // Only add if not undo or redo operation
            if (!manager.history.InUndoRedo)
            {
                // The entry is recorded in history only outside undo/redo, so replaying history
                // does not push a second entry.
                manager.history.Do(new AddNodeMemento(this.m_Editor, newNode.RelatedCurve.Name, null, this.newNode));
            }

            // The tree view is flagged for refresh in every case, including during undo/redo.
            manager.TreeViewNeedsUpdate = true;

            // This always succeeds, because the duplicate ID check is done in PageValid, not here.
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
