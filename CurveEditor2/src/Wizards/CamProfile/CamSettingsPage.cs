/*
 * Edits a curve's following-error limits and master/slave scaling ratios through a wizard page. On
 * first Load, SetDefaults resets the curve's scaling and following-error data to defaults and
 * copies them into the spin boxes. Run, and the wizard's completion event once the page has been
 * shown, write the controls back through ConfigureCurve. If the page was never shown, completion
 * resets the data to defaults instead. CurveType decides which of three specific-data classes
 * CurveData is cast to. Checkboxes enable or disable their control groups, and any value change
 * turns its spin box bold.
 */
using System;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile
{
    internal partial class CamSettingsPage : UserControl, IWizardPage
    {
        /// <summary>
        /// Curve read by SetDefaults and ConfigureCurve; only the two-argument constructor sets it,
        /// so it must be set before Load, Run or completion.
        /// </summary>
        private Elements.Curve m_Curve;
        /// <summary>
        /// Set to true on the first Load. It makes later Loads keep the user's edits and decides
        /// whether completion writes the control values or resets defaults.
        /// </summary>
        private bool displayed = false;

        public CamSettingsPage()
        {
            this.InitializeComponent();
            
        }

        /// <summary>
        /// The wizard must be non-null, because its WizardCompleted event is subscribed here and
        /// drives Wizard_WizardCompleted.
        /// </summary>
        public CamSettingsPage(IWizard wizard, Elements.Curve curve)
            :this()
        {
            this.m_Curve = curve;
            wizard.WizardCompleted += new EventHandler(this.Wizard_WizardCompleted);
            
        }

        /// <summary>
        /// If Run has already been called, the same control values are written a second time here.
        /// </summary>
        void Wizard_WizardCompleted(object sender, EventArgs e)
        {
            if(!this.displayed)
            {
                this.SetDefaults();
                return;
            }
            this.ConfigureCurve();
        }

        /// <summary>
        /// Any CurveType other than basic or advanced takes the labeling cast, so CurveData must be
        /// of the class that matches its type or the cast throws InvalidCastException.
        /// </summary>
        private void SetDefaults()
        {
            Elements.IMasterScaling masterScaling;
            Elements.ISlaveScaling slaveScaling;
            Elements.FollowingErrorContainer followingError;

            if (m_Curve.CurveType == Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510BasicCamProfile)
            {
                masterScaling = ((Elements.Isd510BasicCamSpecificData)m_Curve.CurveData).Scaling.MasterScaling;
                slaveScaling = ((Elements.Isd510BasicCamSpecificData)m_Curve.CurveData).Scaling.SlaveScaling;
                followingError = ((Elements.Isd510BasicCamSpecificData)m_Curve.CurveData).FollowingError;
            }
            else if (m_Curve.CurveType == Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510AdvancedCamProfile)
            {
                masterScaling = ((Elements.Isd510AdvancedCamSpecificData)m_Curve.CurveData).Scaling.MasterScaling;
                slaveScaling = ((Elements.Isd510AdvancedCamSpecificData)m_Curve.CurveData).Scaling.SlaveScaling;
                followingError = ((Elements.Isd510AdvancedCamSpecificData)m_Curve.CurveData).FollowingError;
            }
            else
            {
                masterScaling = ((Elements.Isd510LabelingCamSpecificData)m_Curve.CurveData).Scaling.MasterScaling;
                slaveScaling = ((Elements.Isd510LabelingCamSpecificData)m_Curve.CurveData).Scaling.SlaveScaling;
                followingError = ((Elements.Isd510LabelingCamSpecificData)m_Curve.CurveData).FollowingError;
            }

            // Resetting first makes the controls show the model's defaults rather than earlier
            // edits.
            masterScaling.ResetToDefaultValues();
            slaveScaling.ResetToDefaultValues();
            followingError.ResetToDefaultValues();

            // Setting Value raises ValueChanged only when the value differs, so a spin box turns
            // bold only if the default differs from its designer value. A value outside the
            // control's Minimum..Maximum throws ArgumentOutOfRangeException, and both denominators
            // have a minimum of 1.
            nu_masterNum.Value = (decimal)masterScaling.MasterScalingNumerator.Value;
            nu_masterDenom.Value = (decimal)masterScaling.MasterScalingDenominator.Value;
            nu_slaveNum.Value = (decimal)slaveScaling.SlaveScalingNumerator.Value;
            nu_slaveDenom.Value = (decimal)slaveScaling.SlaveScalingDenominator.Value;
            nu_folErrWindow.Value = (decimal)followingError.LagError.Value;
            nu_folErrTime.Value = (decimal)followingError.LagErrorTime.Value;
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
            get { return true; }
        }

        string IWizardPage.ValidationMessage
        {
            get { return string.Empty; }
        }

        string IWizardPage.Title
        {
            get { return "CAM Settings"; }
        }

        void IWizardPage.Cancel()
        {
        }

        /// <summary>
        /// Only the first Load resets defaults, so moving back and forth in the wizard keeps the
        /// user's changes.
        /// </summary>
        void IWizardPage.Load()
        {
            if (!displayed)
            {
                this.SetDefaults();
            }
            displayed = true;
        }

        /// <summary>
        /// Always returns true, because ConfigureCurve has no failing path other than exceptions.
        /// </summary>
        bool IWizardPage.Run()
        {
            return this.ConfigureCurve();
        }

        #endregion

        /// <summary>
        /// Parameter set 1 is the only control parameter set written.
        /// </summary>
        private bool ConfigureCurve()
        {
            Elements.IScalingContainer scale;
            Elements.IControlParametersGuiWrapper controlparams ;
         
            #region Get Parameter sets
            if (m_Curve.CurveType == Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510BasicCamProfile)
            {
                scale = ((Elements.Isd510BasicCamSpecificData)m_Curve.CurveData).Scaling;
                controlparams = ((Elements.Isd510BasicCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet1;
            }
            else if (m_Curve.CurveType == Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510AdvancedCamProfile)
            {
                scale = ((Elements.Isd510AdvancedCamSpecificData)m_Curve.CurveData).Scaling;
                controlparams = ((Elements.Isd510AdvancedCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet1;
            }
            else
            {
                scale =((Elements.Isd510LabelingCamSpecificData)m_Curve.CurveData).Scaling;
                controlparams = ((Elements.Isd510LabelingCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet1;
            }
            #endregion

            #region Control Parameters
            // An unchecked box clears both lag values to null rather than keeping their old
            // numbers.
            if (cb_folErr.Checked)
            {
                // The window keeps its two decimal places as a float, for example 0.14 becomes
                // 0.14f. The time is converted to ushort, which throws OverflowException above
                // 65535, even though the spin box allows up to 10,000,000.
                controlparams.MaxLagError = (float)nu_folErrWindow.Value;
                controlparams.MaxLagTime = (ushort)nu_folErrTime.Value;
            }
            else
            {
                controlparams.MaxLagError = null;
                controlparams.MaxLagTime = null;
            }
            #endregion

            #region Scaling
            // When unchecked, only the numerator is cleared; the denominator keeps whatever value
            // it held before.
            if (cb_masterScaling.Checked)
            {
                // Both spin boxes limit values to 0..1,000,000 with no decimals, so the int casts
                // never lose digits.
                scale.MasterScaling.MasterScalingNumerator = (int)nu_masterNum.Value;
                scale.MasterScaling.MasterScalingDenominator = (int)nu_masterDenom.Value;
            }
            else
            {
                scale.MasterScaling.MasterScalingNumerator = null;
            }

            if (cb_slaveScaling.Checked)
            {
                scale.SlaveScaling.SlaveScalingNumerator = (int)nu_slaveNum.Value ;
                scale.SlaveScaling.SlaveScalingDenominator = (int)nu_slaveDenom.Value;
            }
            else
            {
                scale.SlaveScaling.SlaveScalingNumerator = null;
            }
            #endregion
            return true;
        }

        void IWizardPage.Save()
        {
        }

        #region Events
        /// <summary>
        /// The designer starts every checkbox checked, so each group starts enabled until the user
        /// unchecks its box.
        /// </summary>
        private void cb_folErr_CheckedChanged(object sender, EventArgs e)
        {
            bool isChecked = this.cb_folErr.Checked;
            this.nu_folErrWindow.Enabled = isChecked;
            this.nu_folErrTime.Enabled = isChecked;
            this.lbl_folErrWindow.Enabled = isChecked;
            this.lbl_folErrTime.Enabled = isChecked;
            this.label19.Enabled = isChecked;
            this.label20.Enabled = isChecked;

        }
        private void cb_masterScaling_CheckedChanged(object sender, EventArgs e)
        {
            bool isChecked = this.cb_masterScaling.Checked;
            this.nu_masterNum.Enabled = isChecked;
            this.nu_masterDenom.Enabled = isChecked;
            this.lbl_masterNum.Enabled = isChecked;
            this.lbl_masterDenom.Enabled = isChecked;
        }
        private void cb_slaveScaling_CheckedChanged(object sender, EventArgs e)
        {
            bool isChecked = this.cb_slaveScaling.Checked;
            this.nu_slaveNum.Enabled = isChecked;
            this.nu_slaveDenom.Enabled = isChecked;
            this.lbl_slaveNum.Enabled = isChecked;
            this.lbl_slaveDenom.Enabled = isChecked;
        }
        /// <summary>
        /// Builds a bold copy of the current font. Nothing resets it to regular, so a spin box
        /// stays bold after any change, including the ones SetDefaults makes in code.
        /// </summary>
        private void SetFont(NumericUpDown control)
        {
            control.Font = new System.Drawing.Font(control.Font, System.Drawing.FontStyle.Bold);
        }
        private void nu_folErrWindow_ValueChanged(object sender, EventArgs e)
        {
            this.SetFont(this.nu_folErrWindow);
        }
        private void nu_folErrTime_ValueChanged(object sender, EventArgs e)
        {
            this.SetFont(this.nu_folErrTime);
        }
        private void nu_masterNum_ValueChanged(object sender, EventArgs e)
        {
            this.SetFont(this.nu_masterNum);
        }
        private void nu_masterDenom_ValueChanged(object sender, EventArgs e)
        {
            this.SetFont(this.nu_masterDenom);
        }
        private void nu_slaveNum_ValueChanged(object sender, EventArgs e)
        {
            this.SetFont(this.nu_slaveNum);
        }
        private void nu_slaveDenom_ValueChanged(object sender, EventArgs e)
        {
            this.SetFont(this.nu_slaveDenom);
        }
        #endregion
    }
}
