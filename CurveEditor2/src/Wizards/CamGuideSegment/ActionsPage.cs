using Dorrevia.Toolbox.CurveEditor2.Elements;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideSegment
{
    /// <summary>
    /// Handles segment properties like start and end action IDs, default segment.
    /// </summary>
    internal partial class ActionsPage : UserControl, IWizardPage
    {
        #region Class attributes

        /// <summary>
        /// Related wrapper
        /// </summary>
        private AddCamGuideSegmentWiz.SegmentWrapper m_SegmentWrapper;

        /// <summary>
        /// Error message holder attribute. This message will be displated if PageValid() returns false.
        /// </summary>
        private String m_ValidationMessage;

        /// <summary>
        /// Red color constant for error messages in the UI. Converted from Hex.
        /// 0xFFFFAAAA => 255, 170, 170
        /// </summary>
        private Color COLOR_RED = Color.FromArgb(255, 170, 170);

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of ActionsPage class.
        /// </summary>
        public ActionsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructs a new instance of ActionsPage class.
        /// </summary>
        /// <param name="segment">Segment that will be configured in actions page.</param>
        public ActionsPage(AddCamGuideSegmentWiz.SegmentWrapper segment) 
            : this()
        {
            m_SegmentWrapper = segment;
        }

        #endregion

        #region IWizardPage implementation

        /// <summary>
        /// Gets a user control.
        /// </summary>
        UserControl IWizardPage.Content
        {
            get { return this; }
        }

        /// <summary>
        /// Determines whether this wizard page is busy.
        /// </summary>
        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether page is valid.
        /// </summary>
        bool IWizardPage.PageValid
        {
            get
            {

                // Start IDs are validated first. If they fail, the end IDs are not examined and
                // their text box keeps its previous colour.
                if (!ValidateActionIds(tb_startActionIds, m_SegmentWrapper.Segment.StartActionIds))
                {
                    return false;
                }

                // A passing check has already appended its IDs to the segment, so the start IDs
                // are stored even when the end IDs then fail.
                if (!ValidateActionIds(tb_endActionIds, m_SegmentWrapper.Segment.EndActionIds))
                {
                    return false;
                }

                return true;
            }
        }
        
        /// <summary>
        /// Gets a message describing why PageValid returned false.
        /// </summary>
        string IWizardPage.ValidationMessage
        {
            get { return m_ValidationMessage; }
        }

        /// <summary>
        /// Gets the title of this page - displayed on the title bar of the dialogue.
        /// </summary>
        string IWizardPage.Title
        {
            get { return "Set Actions"; }
        }

        /// <summary>
        /// Cancels the wizard.
        /// </summary>
        void IWizardPage.Cancel()
        {
        }

        /// <summary>
        /// Loads the controls on this page.
        /// </summary>
        void IWizardPage.Load()
        {
            // do nothing currently            
        }
        
        /// <summary>
        /// Processes all entries on this page.
        /// </summary>
        /// <returns>Process result.</returns>
        bool IWizardPage.Run()
        {
            return ConfigureSegment();
        }

        /// <summary>
        /// Stores the state of this page.
        /// </summary>
        void IWizardPage.Save()
        {
            // do nothing            
        }

        #endregion
        
        #region Class methods

        /// <summary>
        /// Configures segment visual wrapper.
        /// </summary>
        /// <returns>Configuration result.</returns>
        private bool ConfigureSegment()
        {
            // configure
            m_SegmentWrapper.Segment.Default = cB_Default.Checked;

            // Only the default flag is set here. Action IDs reach the segment during PageValid.
            return true;
        }

        /// <summary>
        /// Validates action id content.
        /// </summary>
        /// <param name="sender">Checked text box</param>
        /// <param name="target">Target ushort list</param>
        /// <returns>Result</returns>
        private bool ValidateActionIds(TextBox sender, List<ushort> target)
        {
            // Nothing reaches the target until every token has passed both checks, so each text
            // box adds all of its IDs or none.
            List<UInt16> action_ids = new List<ushort>();
            List<UInt16> parsedTokens = new List<ushort>();

            // Parse values
            foreach (string token in sender.Text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ushort parsedValue;
                // Only 0..65535 parses. For example, "-1", "70000" or "a" fail, while "1, 2"
                // parses because surrounding spaces are allowed. Empty entries such as in "1,,2"
                // are dropped, and empty text passes with nothing added.
                if (!UInt16.TryParse(token, out parsedValue))
                {
                    m_ValidationMessage = "Wrong value detected.";
                    sender.BackColor = COLOR_RED;
                    
                    return false;
                }

                // if value is valid store it temporarily
                parsedTokens.Add(parsedValue);
            }

            // The as cast gives null for any other data type, so this must be advanced CAM data
            // whenever at least one ID was entered.
            Isd510AdvancedCamSpecificData curveData = m_SegmentWrapper.Segment.RelatedCurve.CurveData as Isd510AdvancedCamSpecificData;

            // check action ids
            foreach (UInt16 actionId in parsedTokens)
            {
                if (!curveData.ContainsAction(actionId))
                {
                    m_ValidationMessage = string.Format(
                        "The action ID {0} is not defined for the CAM profile. Please define it before using it in a segment.",
                        actionId);

                    sender.BackColor = COLOR_RED;

                    return false;
                }

                action_ids.Add(actionId);
            }
            
            // all ids are confirmed add them to segment
            target.Clear();
            target.AddRange(action_ids);
            // Clears the red colour left from an earlier failed attempt.
            sender.BackColor = System.Drawing.Color.White;
            
            return true;
        }

        #endregion

    }
}
