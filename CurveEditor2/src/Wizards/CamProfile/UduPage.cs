using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Properties;
using System;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile
{
    /// <summary>
    /// Handles UDU (User Defined Units) setup.
    /// UDU affects curve data but not drive.
    /// </summary>
    public partial class UduPage : UserControl, IWizardPage
    {
        #region Class attributes

        /// <summary>
        /// Related curve instance to edit, variable to handle it
        /// </summary>
        private Curve m_Curve;

        /// <summary>
        /// Error message holder attribute. This message will be displated if PageValid() returns false.
        /// </summary>
        private String m_ValidationMessage;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of UduPage class.
        /// </summary>
        public UduPage()
        {
            // Load must run before the page is used, because it copies the stored settings into
            // these controls.
            InitializeComponent();
        }

        /// <summary>
        /// Constructs a new instance of UduPage class.
        /// </summary>
        /// <param name="curve">CAM curve that being currently edited.</param>
        public UduPage(Curve curve) : this()
        {
            // Run with UDU checked reads and writes this curve, so the parameterless constructor
            // is only usable if that path is never taken.
            m_Curve = curve;
        }

        #endregion

        #region IWizardPage implementation

        /// <summary>
        /// Gets the user control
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
                // Check UDU values
                if (!cB_Udu.Checked)
                {
                    // UDU is off, so the range fields are ignored and the previous validation
                    // message is left as it is.
                    return true;
                }
                else
                {
                    // The modulo range must lie inside the guide range. For example, guide 0..360
                    // with modulo 0..360 passes, but modulo 0..400 fails because Gmax < Mmax.
                    if (nu_Gmin.Value > nu_Gmax.Value
                        || nu_Mmin.Value > nu_Mmax.Value
                        || nu_Gmin.Value > nu_Mmin.Value
                        || nu_Gmax.Value < nu_Mmax.Value)
                    {
                        m_ValidationMessage = "Guide value range and Modulo range are bad defined.";

                        return false;
                    }
                    else if (nu_Gmax.Value - nu_Gmin.Value < Global.MinUDUWidth
                        || (nu_Mmax.Value - nu_Mmin.Value < Global.MinUDUWidth && (nu_Mmax.Value != 0 || nu_Mmin.Value != 0)))
                    {
                        // Modulo width is only checked when a modulo range is set. Mmin = Mmax = 0
                        // means no modulo range, the same test ConfigureCurve uses for
                        // EnableUDUModuloRange.
                        m_ValidationMessage = "The difference between Gmax and Gmin, Mmax and Mmin must be greater than 5.";

                        return false;
                    }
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
            get { return "User Defined Units (UDU)"; }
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
            // Stored settings replace the designer defaults of 0..360. The checkbox state is not
            // restored here.
            nu_Gmin.Value = Settings.Default.GMin;
            nu_Gmax.Value = Settings.Default.GMax;

            nu_Mmin.Value = Settings.Default.MMin;
            nu_Mmax.Value = Settings.Default.MMax;

            // Syncs the parameter group's enabled state with whatever the checkbox currently
            // shows, since setting values raises no CheckedChanged.
            cB_Udu_CheckedChanged(this, new EventArgs());
        }

        /// <summary>
        /// Processes all entries on this page.
        /// </summary>
        /// <returns>Process result.</returns>
        bool IWizardPage.Run()
        {
            return ConfigureCurve();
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
        /// Configures curve not drive parameters.
        /// </summary>
        /// <returns>Configuration result.</returns>
        private bool ConfigureCurve()
        {
            if (cB_Udu.Checked)
            {
                // change curve subtype
                m_Curve.CurveSubType = IsdCurveSubType.Udu;

                // Save UDU master factors Guide value range
                m_Curve.UduMasterFactor.GMin = (int)nu_Gmin.Value;
                // The designer limits each field to the int range, so the cast cannot overflow.
                m_Curve.UduMasterFactor.GMax = (int)nu_Gmax.Value;

                // Save UDU master factors Modulo Range
                m_Curve.UduMasterFactor.MMin = (int)nu_Mmin.Value;
                // Both values must be stored before the lines below, which derive the modulo flag
                // and the UDU encoder speed from the stored fields, not from the controls.
                m_Curve.UduMasterFactor.MMax = (int)nu_Mmax.Value;

                // Set UDU modulo range
                bool enableModulo = m_Curve.UduMasterFactor.MMin != 0 || m_Curve.UduMasterFactor.MMax != 0;
                (m_Curve.CurveData as Isd510BasicCamSpecificData).MasterFactorGroup.EnableUDUModuloRange = enableModulo;

                // re-calculate encoder operating range
                m_Curve.EncoderSpeedUdus = Helper.ConvertRpmToUdus(
                    m_Curve.EncoderSpeedRpm,
                    m_Curve.UduMasterFactor.GMin,
                    m_Curve.UduMasterFactor.GMax);
            }
            else
            {
                // Only the subtype is reset. UduMasterFactor keeps whatever values it already
                // held.
                m_Curve.CurveSubType = IsdCurveSubType.Standard;
            }
            return true;
        }

        /// <summary>
        /// Called when UDU checkbox is checnged. Enables/disables parameter controls.
        /// </summary>
        /// <param name="sender">Sender control</param>
        /// <param name="e">Event arguments</param>
        private void cB_Udu_CheckedChanged(object sender, EventArgs e)
        {
            groupBox1.Enabled = cB_Udu.Checked;
        }

        #endregion
    }
}
