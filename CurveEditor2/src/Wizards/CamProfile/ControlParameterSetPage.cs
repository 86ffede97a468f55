/*
 * Edits one of two control parameter sets (position and speed gains, speed feed-forward and
 * inertia) held in a cam curve's type-specific data, as one page of a wizard. The three-argument
 * constructor stores the curve and set number and subscribes to wizard completion. On its first
 * Load the page resets the set to defaults, shows those values, and from then on counts as
 * displayed. Run writes the fields back through ConfigureCurve, and completion does the same if
 * the page was displayed, or only resets the set if it never was. After the first display, a gain
 * field turns bold when its value changes, and the checkbox handlers enable or disable fields and
 * labels to match their boxes.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile
{
    /// <summary>
    /// IWizardPage is implemented explicitly, so its members can only be reached through an
    /// IWizardPage reference; Content hands out this control itself.
    /// </summary>
    internal class ControlParameterSetPage : UserControl, IWizardPage
    {
        /// <summary>
        /// Holds the curve whose set is edited; the set is picked from CurveType and CurveData each
        /// time it is read or written.
        /// </summary>
        private Curve m_Curve;
        /// <summary>
        /// 1 selects control parameter set 1; any other value selects set 2.
        /// </summary>
        private byte m_cpSet;
        /// <summary>
        /// Becomes true on the first Load. It decides whether wizard completion writes the UI
        /// values or only resets the set, and whether value changes mark a field bold.
        /// </summary>
        private bool displayed;

        /// <summary>
        /// Builds the controls only and leaves m_Curve null; Load, Run and completion all read
        /// m_Curve, so a working page needs the three-argument constructor.
        /// </summary>
        public ControlParameterSetPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to completion so the set is updated even if the user never opens this page.
        /// </summary>
        public ControlParameterSetPage(IWizard wizard, Curve curve, byte cpSet)
            :this()
        {
            m_Curve = curve;
            m_cpSet = cpSet;
            
            // Nothing here unsubscribes, so the wizard's event keeps a reference to this page for
            // as long as the wizard holds it.
            wizard.WizardCompleted += Wizard_WizardCompleted;
        }

        /// <summary>
        /// Only Load sets displayed, so this branch tells whether the user ever saw the page.
        /// </summary>
        void Wizard_WizardCompleted(object sender, EventArgs e)
        {
            // Before the first Load the fields hold designer values, not the set's, so writing
            // them would store wrong gains. Resetting to defaults is used instead.
            if (displayed)
            {
                ConfigureCurve();
            }
            else
            {
                SetDefaults();
            }
        }

        #region IWizardPage Members

        /// <summary>
        /// Returns the page itself, so the wizard shows this very control and not a copy.
        /// </summary>
        UserControl IWizardPage.Content
        {
            get { return this; }
        }

        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        /// <summary>
        /// The page never reports itself busy or invalid, so the wizard is never held on it;
        /// ValidationMessage is therefore always empty.
        /// </summary>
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
            get { return "Control Parameters"; }
        }

        /// <summary>
        /// Cancel leaves the curve as it is, so a set already reset by SetDefaults during Load, or
        /// written by Run, stays changed.
        /// </summary>
        void IWizardPage.Cancel()
        {
        }

        void IWizardPage.Load()
        {
            // The byte is appended as a decimal number, so m_cpSet 2 shows "Control Parameter Set
            // 2".
            lbl_controlParams.Text = "Control Parameter Set " + m_cpSet;

            // Defaults are loaded only on the first visit, so going back and forth keeps the
            // user's edits.
            if (!displayed)
            {
                SetDefaults();
            }

            // This must come after SetDefaults. Otherwise filling the fields with defaults would
            // raise ValueChanged while displayed is true and mark every field bold.
            displayed = true;

            // Gains accept zero up to Decimal.MaxValue; negative values are rejected by the
            // control.
            nu_posP.Minimum = nu_posI.Minimum = nu_posD.Minimum = nu_posFFW.Minimum = nu_speedP.Minimum = nu_speedD.Minimum = nu_speedI.Minimum = 0;
            // nu_inertia is in neither list, so it keeps the bounds it had before Load.
            nu_posP.Maximum = nu_posI.Maximum = nu_posD.Maximum = nu_posFFW.Maximum = nu_speedP.Maximum = nu_speedD.Maximum = nu_speedI.Maximum = Decimal.MaxValue;
        }

        /// <summary>
        /// This always succeeds. Completion calls ConfigureCurve again later, which writes the same
        /// values.
        /// </summary>
        bool IWizardPage.Run()
        {
            return ConfigureCurve();
        }

        /// <summary>
        /// Writes the page into the selected set of the curve's data. Any curve type other than
        /// BASIC_CAM or ADVANCED_CAM is treated as a labeling cam. The casts throw if CurveData is
        /// not the matching type.
        /// </summary>
        private bool ConfigureCurve()
        {
            // The set is looked up again on every call, so the curve's CurveType and CurveData at
            // call time decide what is edited.
            IControlParametersGuiWrapper toModify;

            // Example: a basic cam with m_cpSet 2 edits ControlParameterSet2 of its
            // Isd510BasicCamSpecificData; an m_cpSet of 0 or 3 would also pick set 2.
            if (m_Curve.CurveType == BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510BasicCamProfile)
            {
                if (m_cpSet == 1)
                    toModify = ((Isd510BasicCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet1;
                else
                    toModify = ((Isd510BasicCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet2;
            }
            else if (m_Curve.CurveType == BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510AdvancedCamProfile)
            {
                if (m_cpSet == 1)
                    toModify = ((Isd510AdvancedCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet1;
                else
                    toModify = ((Isd510AdvancedCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet2;
            }
            else
            {
                if (m_cpSet == 1)
                    toModify = ((Isd510LabelingCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet1;
                else
                    toModify = ((Isd510LabelingCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet2;
            }

            // When the set is not used, only IsDefined is cleared and the stored gains are left as
            // they are.
            if (cb_useControlParam.Checked)
            {
                // Each per-parameter checkbox is hidden and checked by default, so every gain is
                // written. Unchecking one stores null for that gain.
                if (cB_PositionP.Checked)
                {
                    // Reads Text rather than Value, so a number typed but not yet committed by
                    // leaving the field is still taken.
                    Helper.TryParseFloatParam(nu_posP.Text, out float result);
                    // The float is wrapped into the nullable property, so a checked box always
                    // stores a non-null gain, whatever the parse returned.
                    toModify.PositionP = result;
                }
                else
                {
                    toModify.PositionP = null;
                }

                if (cB_PositionI.Checked)
                {
                    Helper.TryParseFloatParam(nu_posI.Text, out float result);
                    toModify.PositionI = result;
                }
                else
                {
                    toModify.PositionI = null;
                }

                if (cB_PositionD.Checked)
                {
                    Helper.TryParseFloatParam(nu_posD.Text, out float result);
                    toModify.PositionD = result;
                }
                else
                {
                    toModify.PositionD = null;   
                }

                // The field named posFFW sits next to the "Speed FFW" label and feeds SpeedFFW.
                if (cB_PositionFFW.Checked)
                {
                    Helper.TryParseFloatParam(nu_posFFW.Text, out float result);
                    toModify.SpeedFFW = result;
                }
                else
                {
                    toModify.SpeedFFW = null;
                }

                if (cB_SpeedP.Checked)
                {
                    Helper.TryParseFloatParam(nu_speedP.Text, out float result);
                    toModify.SpeedP = result;
                }
                else
                {
                    toModify.SpeedP = null;
                }

                if (cB_SpeedI.Checked)
                {
                    Helper.TryParseFloatParam(nu_speedI.Text, out float result);
                    toModify.SpeedI = result;
                }
                else
                {
                    toModify.SpeedI = null;
                }

                if (cB_SpeedD.Checked)
                {
                    Helper.TryParseFloatParam(nu_speedD.Text, out float result);
                    toModify.SpeedD = result;
                }
                else
                {
                    toModify.SpeedD = null;
                }

                if (cB_Inertia.Checked)
                {
                    Helper.TryParseFloatParam(nu_inertia.Text, out float result);
                    toModify.Inertia = result;
                }
                else
                {
                    toModify.Inertia = null;
                }
            }
            else
            {
                // The fields are not read on this path; their values stay in the page and are
                // written if the box is checked again before Run or completion.
                toModify.IsDefined = false;
            }

            // Callers get true regardless of the parse results; a CurveData of the wrong type ends
            // in an exception from the cast, not in false.
            return true;
        }

        /// <summary>
        /// Save writes nothing; the curve data is changed only by Run, completion and SetDefaults.
        /// </summary>
        void IWizardPage.Save()
        {
            
        }

        #endregion

        /// <summary>
        /// Resets the set stored in the curve's data, not only the fields, then shows the defaults
        /// in the UI.
        /// </summary>
        private void SetDefaults()
        {
            // The selection matches the one in ConfigureCurve case by case, so both methods
            // address the same set of the same curve.
            IControlParametersGuiWrapper toModify;

            if (m_Curve.CurveType == BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510BasicCamProfile)
            {
                if (m_cpSet == 1)
                    toModify = ((Isd510BasicCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet1;
                else
                    toModify = ((Isd510BasicCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet2;
            }
            else if (m_Curve.CurveType == BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510AdvancedCamProfile)
            {
                if (m_cpSet == 1)
                    toModify = ((Isd510AdvancedCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet1;
                else
                    toModify = ((Isd510AdvancedCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet2;
            }
            else
            {
                if (m_cpSet == 1)
                    toModify = ((Isd510LabelingCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet1;
                else
                    toModify = ((Isd510LabelingCamSpecificData)m_Curve.CurveData).ControlParameters.ControlParameterSet2;
            }

            // This changes the curve data itself, not just the page, so the set's earlier gains
            // are replaced as soon as the page is first loaded or completion runs on an unvisited
            // page.
            toModify.ResetToDefaultValues();

            // After ResetToDefaultValues every gain must be non-null; casting a null float? to
            // decimal throws.
            nu_posP.Value = (decimal)toModify.PositionP;
            // Both callers run this only while displayed is false, so the ValueChanged events
            // raised by these assignments never turn a field bold.
            nu_posI.Value = (decimal)toModify.PositionI;
            nu_posD.Value = (decimal)toModify.PositionD;
            // SpeedFFW is shown in the field named posFFW, the same field ConfigureCurve reads it
            // back from.
            nu_posFFW.Value = (decimal)toModify.SpeedFFW;
            nu_speedP.Value = (decimal)toModify.SpeedP;
            nu_speedI.Value = (decimal)toModify.SpeedI;
            nu_speedD.Value = (decimal)toModify.SpeedD;
            nu_inertia.Value = (decimal)toModify.Inertia;
        }


        /// <summary>
        /// Disables the whole parameter group when the set is not used.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // Disabled children keep their values and Checked states; ConfigureCurve tests this
            // same box before reading any of them.
            groupBox2.Enabled = cb_useControlParam.Checked;
        }

        private void cB_PositionP_CheckedChanged(object sender, EventArgs e)
        {
            // The per-gain checkboxes are hidden, so this runs only when code changes Checked; the
            // field and its label are dimmed together.
            nu_posP.Enabled = cB_PositionP.Checked;
            lbl_PositionP.Enabled = cB_PositionP.Checked;
        }

        private void cB_PositionI_CheckedChanged(object sender, EventArgs e)
        {
            nu_posI.Enabled = cB_PositionI.Checked;
            lbl_PositionI.Enabled = cB_PositionI.Checked;
        }

        private void cB_PositionD_CheckedChanged(object sender, EventArgs e)
        {
            nu_posD.Enabled = cB_PositionD.Checked;
            lbl_PositionD.Enabled = cB_PositionD.Checked;
        }

        private void cB_PositionFFw_CheckedChanged(object sender, EventArgs e)
        {
            nu_posD.Enabled = cB_PositionD.Checked;
            lbl_PositionD.Enabled = cB_PositionD.Checked;
        }

        private void cB_SpeedP_CheckedChanged(object sender, EventArgs e)
        {
            nu_speedP.Enabled = cB_SpeedP.Checked;
            lbl_SpeedP.Enabled = cB_SpeedP.Checked;
        }

        private void cB_SpeedI_CheckedChanged(object sender, EventArgs e)
        {
            nu_speedI.Enabled = cB_SpeedI.Checked;
            lbl_SpeedI.Enabled = cB_SpeedI.Checked;
        }

        private void cB_SpeedD_CheckedChanged(object sender, EventArgs e)
        {
            nu_speedD.Enabled = cB_SpeedD.Checked;
            lbl_SpeedD.Enabled = cB_SpeedD.Checked;
        }

        private void cB_Inertia_CheckedChanged(object sender, EventArgs e)
        {
            nu_inertia.Enabled = cB_Inertia.Checked;
            lbl_Inertia.Enabled = cB_Inertia.Checked;

            // The inertia row is the only one with a unit label, so it is dimmed along with the
            // field and its label.
            lbl_InertiaUnit.Enabled = cB_Inertia.Checked;
        }

        /// <summary>
        /// Bold marks a field the user changed. A field is never set back to regular, so a value
        /// changed back to its default stays bold.
        /// </summary>
        private void SetFont(NumericUpDown control)
        {
            // Each call builds a new Font from the current one with the style set to Bold alone,
            // so repeated edits leave the field bold and not in any other style.
            control.Font = new Font(control.Font, FontStyle.Bold);
        }

        private void nu_posP_ValueChanged(object sender, EventArgs e)
        {
            // This skips the ValueChanged events raised while SetDefaults fills the fields before
            // the first display, so only user edits turn bold.
            if (displayed)
            {
                SetFont(nu_posP);
            }
        }

        private void nu_posI_ValueChanged(object sender, EventArgs e)
        {
            if (displayed)
            {
                SetFont(nu_posI);
            }
        }

        private void nu_posD_ValueChanged(object sender, EventArgs e)
        {
            if (displayed)
            {
                SetFont(nu_posD);
            }
        }

        private void nu_posFFW_ValueChanged(object sender, EventArgs e)
        {
            if (displayed)
            {
                SetFont(nu_posFFW);
            }
        }

        private void nu_speedP_ValueChanged(object sender, EventArgs e)
        {
            if (displayed)
            {
                SetFont(nu_speedP);
            }
        }

        private void nu_speedI_ValueChanged(object sender, EventArgs e)
        {
            if (displayed)
            {
                SetFont(nu_speedI);
            }
        }

        private void nu_speedD_ValueChanged(object sender, EventArgs e)
        {
            if (displayed)
            {
                SetFont(nu_speedD);
            }
        }

        /// <summary>
        /// nu_inertia follows the same rule as the gain fields, even though Load gives it no bounds
        /// of its own.
        /// </summary>
        private void nu_inertia_ValueChanged(object sender, EventArgs e)
        {
            if (displayed)
            {
                SetFont(nu_inertia);
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Parent of every gain field, per-gain checkbox and row label; its Enabled follows
        /// cb_useControlParam.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lbl_InertiaUnit;
        /// <summary>
        /// Starts checked, so unless the user clears it, ConfigureCurve writes the gains rather
        /// than clearing IsDefined.
        /// </summary>
        private System.Windows.Forms.CheckBox cb_useControlParam;
        private System.Windows.Forms.Label lbl_controlParams;
        private System.Windows.Forms.CheckBox cB_Inertia;
        private System.Windows.Forms.CheckBox cB_SpeedD;
        private System.Windows.Forms.CheckBox cB_SpeedI;
        private System.Windows.Forms.CheckBox cB_SpeedP;
        private System.Windows.Forms.CheckBox cB_PositionD;
        private System.Windows.Forms.CheckBox cB_PositionI;
        private System.Windows.Forms.CheckBox cB_PositionP;
        /// <summary>
        /// Like the other per-gain checkboxes it starts checked and hidden, which is why every gain
        /// is normally written.
        /// </summary>
        private System.Windows.Forms.CheckBox cB_PositionFFW;
        private CustomFormatNumericUpDown nu_posP;
        private CustomFormatNumericUpDown nu_posI;
        private CustomFormatNumericUpDown nu_posD;
        private CustomFormatNumericUpDown nu_speedP;
        private CustomFormatNumericUpDown nu_speedI;
        private CustomFormatNumericUpDown nu_speedD;
        private CustomFormatNumericUpDown nu_inertia;
        private System.Windows.Forms.Label lbl_SpeedFFW;
        private CustomFormatNumericUpDown nu_posFFW;
        private System.Windows.Forms.Label lbl_PositionP;
        private System.Windows.Forms.Label lbl_PositionI;
        private System.Windows.Forms.Label lbl_PositionD;
        private System.Windows.Forms.Label lbl_SpeedP;
        private System.Windows.Forms.Label lbl_SpeedD;
        private System.Windows.Forms.Label lbl_SpeedI;
        private System.Windows.Forms.Label lbl_Inertia;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here, and the child
            // controls are released by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.nu_posFFW = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.cB_PositionFFW = new System.Windows.Forms.CheckBox();
            this.nu_posI = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.cB_PositionI = new System.Windows.Forms.CheckBox();
            this.nu_inertia = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.nu_speedD = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.nu_speedI = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.nu_speedP = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.nu_posD = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.nu_posP = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.cB_Inertia = new System.Windows.Forms.CheckBox();
            this.cB_SpeedD = new System.Windows.Forms.CheckBox();
            this.cB_SpeedI = new System.Windows.Forms.CheckBox();
            this.cB_SpeedP = new System.Windows.Forms.CheckBox();
            this.cB_PositionD = new System.Windows.Forms.CheckBox();
            this.cB_PositionP = new System.Windows.Forms.CheckBox();
            this.lbl_SpeedFFW = new System.Windows.Forms.Label();
            this.lbl_InertiaUnit = new System.Windows.Forms.Label();
            this.cb_useControlParam = new System.Windows.Forms.CheckBox();
            this.lbl_controlParams = new System.Windows.Forms.Label();
            this.lbl_PositionP = new System.Windows.Forms.Label();
            this.lbl_PositionI = new System.Windows.Forms.Label();
            this.lbl_PositionD = new System.Windows.Forms.Label();
            this.lbl_SpeedP = new System.Windows.Forms.Label();
            this.lbl_SpeedD = new System.Windows.Forms.Label();
            this.lbl_SpeedI = new System.Windows.Forms.Label();
            this.lbl_Inertia = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posFFW)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posI)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_inertia)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_speedD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_speedI)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_speedP)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posP)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.nu_posFFW);
            this.groupBox2.Controls.Add(this.cB_PositionFFW);
            this.groupBox2.Controls.Add(this.nu_posI);
            this.groupBox2.Controls.Add(this.cB_PositionI);
            this.groupBox2.Controls.Add(this.nu_inertia);
            this.groupBox2.Controls.Add(this.nu_speedD);
            this.groupBox2.Controls.Add(this.nu_speedI);
            this.groupBox2.Controls.Add(this.nu_speedP);
            this.groupBox2.Controls.Add(this.nu_posD);
            this.groupBox2.Controls.Add(this.nu_posP);
            this.groupBox2.Controls.Add(this.cB_Inertia);
            this.groupBox2.Controls.Add(this.cB_SpeedD);
            this.groupBox2.Controls.Add(this.cB_SpeedI);
            this.groupBox2.Controls.Add(this.cB_SpeedP);
            this.groupBox2.Controls.Add(this.cB_PositionD);
            this.groupBox2.Controls.Add(this.cB_PositionP);
            this.groupBox2.Controls.Add(this.lbl_PositionP);
            this.groupBox2.Controls.Add(this.lbl_PositionI);
            this.groupBox2.Controls.Add(this.lbl_PositionD);
            this.groupBox2.Controls.Add(this.lbl_SpeedFFW);
            this.groupBox2.Controls.Add(this.lbl_SpeedP);
            this.groupBox2.Controls.Add(this.lbl_SpeedD);
            this.groupBox2.Controls.Add(this.lbl_SpeedI);
            this.groupBox2.Controls.Add(this.lbl_Inertia);
            this.groupBox2.Controls.Add(this.lbl_InertiaUnit);
            this.groupBox2.Location = new System.Drawing.Point(10, 53);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(337, 339);
            this.groupBox2.TabIndex = 29;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Parameters";
            // 
            // nu_posFFW
            // 
            this.nu_posFFW.Format = null;
            this.nu_posFFW.Location = new System.Drawing.Point(140, 149);
            this.nu_posFFW.Name = "nu_posFFW";
            this.nu_posFFW.Size = new System.Drawing.Size(120, 20);
            this.nu_posFFW.TabIndex = 51;
            this.nu_posFFW.ValueChanged += new System.EventHandler(this.nu_posFFW_ValueChanged);
            // 
            // cB_PositionFFW
            // 
            this.cB_PositionFFW.AutoSize = true;
            this.cB_PositionFFW.Checked = true;
            this.cB_PositionFFW.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cB_PositionFFW.Location = new System.Drawing.Point(28, 151);
            this.cB_PositionFFW.Name = "cB_PositionFFW";
            this.cB_PositionFFW.Size = new System.Drawing.Size(15, 14);
            this.cB_PositionFFW.TabIndex = 50;
            this.cB_PositionFFW.UseVisualStyleBackColor = true;
            this.cB_PositionFFW.Visible = false;
            this.cB_PositionFFW.CheckedChanged += new System.EventHandler(this.cB_PositionFFw_CheckedChanged);
            // 
            // nu_posI
            // 
            this.nu_posI.Format = null;
            this.nu_posI.Location = new System.Drawing.Point(140, 74);
            this.nu_posI.Name = "nu_posI";
            this.nu_posI.Size = new System.Drawing.Size(120, 20);
            this.nu_posI.TabIndex = 48;
            this.nu_posI.ValueChanged += new System.EventHandler(this.nu_posI_ValueChanged);
            // 
            // cB_PositionI
            // 
            this.cB_PositionI.AutoSize = true;
            this.cB_PositionI.Checked = true;
            this.cB_PositionI.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cB_PositionI.Location = new System.Drawing.Point(28, 74);
            this.cB_PositionI.Name = "cB_PositionI";
            this.cB_PositionI.Size = new System.Drawing.Size(15, 14);
            this.cB_PositionI.TabIndex = 47;
            this.cB_PositionI.UseVisualStyleBackColor = true;
            this.cB_PositionI.Visible = false;
            this.cB_PositionI.CheckedChanged += new System.EventHandler(this.cB_PositionI_CheckedChanged);
            // 
            // nu_inertia
            // 
            this.nu_inertia.Format = null;
            this.nu_inertia.Location = new System.Drawing.Point(140, 308);
            this.nu_inertia.Name = "nu_inertia";
            this.nu_inertia.Size = new System.Drawing.Size(120, 20);
            this.nu_inertia.TabIndex = 45;
            this.nu_inertia.ValueChanged += new System.EventHandler(this.nu_inertia_ValueChanged);
            // 
            // nu_speedD
            // 
            this.nu_speedD.Format = null;
            this.nu_speedD.Location = new System.Drawing.Point(140, 267);
            this.nu_speedD.Name = "nu_speedD";
            this.nu_speedD.Size = new System.Drawing.Size(120, 20);
            this.nu_speedD.TabIndex = 44;
            this.nu_speedD.ValueChanged += new System.EventHandler(this.nu_speedD_ValueChanged);
            // 
            // nu_speedI
            // 
            this.nu_speedI.Format = null;
            this.nu_speedI.Location = new System.Drawing.Point(140, 226);
            this.nu_speedI.Name = "nu_speedI";
            this.nu_speedI.Size = new System.Drawing.Size(120, 20);
            this.nu_speedI.TabIndex = 43;
            this.nu_speedI.ValueChanged += new System.EventHandler(this.nu_speedI_ValueChanged);
            // 
            // nu_speedP
            // 
            this.nu_speedP.Format = null;
            this.nu_speedP.Location = new System.Drawing.Point(140, 185);
            this.nu_speedP.Name = "nu_speedP";
            this.nu_speedP.Size = new System.Drawing.Size(120, 20);
            this.nu_speedP.TabIndex = 42;
            this.nu_speedP.ValueChanged += new System.EventHandler(this.nu_speedP_ValueChanged);
            // 
            // nu_posD
            // 
            this.nu_posD.Format = null;
            this.nu_posD.Location = new System.Drawing.Point(140, 112);
            this.nu_posD.Name = "nu_posD";
            this.nu_posD.Size = new System.Drawing.Size(120, 20);
            this.nu_posD.TabIndex = 41;
            this.nu_posD.ValueChanged += new System.EventHandler(this.nu_posD_ValueChanged);
            // 
            // nu_posP
            // 
            this.nu_posP.Format = null;
            this.nu_posP.Location = new System.Drawing.Point(140, 33);
            this.nu_posP.Name = "nu_posP";
            this.nu_posP.Size = new System.Drawing.Size(120, 20);
            this.nu_posP.TabIndex = 40;
            this.nu_posP.ValueChanged += new System.EventHandler(this.nu_posP_ValueChanged);
            // 
            // cB_Inertia
            // 
            this.cB_Inertia.AutoSize = true;
            this.cB_Inertia.Checked = true;
            this.cB_Inertia.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cB_Inertia.Location = new System.Drawing.Point(28, 310);
            this.cB_Inertia.Name = "cB_Inertia";
            this.cB_Inertia.Size = new System.Drawing.Size(15, 14);
            this.cB_Inertia.TabIndex = 39;
            this.cB_Inertia.UseVisualStyleBackColor = true;
            this.cB_Inertia.Visible = false;
            this.cB_Inertia.CheckedChanged += new System.EventHandler(this.cB_Inertia_CheckedChanged);
            // 
            // cB_SpeedD
            // 
            this.cB_SpeedD.AutoSize = true;
            this.cB_SpeedD.Checked = true;
            this.cB_SpeedD.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cB_SpeedD.Location = new System.Drawing.Point(28, 269);
            this.cB_SpeedD.Name = "cB_SpeedD";
            this.cB_SpeedD.Size = new System.Drawing.Size(15, 14);
            this.cB_SpeedD.TabIndex = 38;
            this.cB_SpeedD.UseVisualStyleBackColor = true;
            this.cB_SpeedD.Visible = false;
            this.cB_SpeedD.CheckedChanged += new System.EventHandler(this.cB_SpeedD_CheckedChanged);
            // 
            // cB_SpeedI
            // 
            this.cB_SpeedI.AutoSize = true;
            this.cB_SpeedI.Checked = true;
            this.cB_SpeedI.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cB_SpeedI.Location = new System.Drawing.Point(28, 228);
            this.cB_SpeedI.Name = "cB_SpeedI";
            this.cB_SpeedI.Size = new System.Drawing.Size(15, 14);
            this.cB_SpeedI.TabIndex = 37;
            this.cB_SpeedI.UseVisualStyleBackColor = true;
            this.cB_SpeedI.Visible = false;
            this.cB_SpeedI.CheckedChanged += new System.EventHandler(this.cB_SpeedI_CheckedChanged);
            // 
            // cB_SpeedP
            // 
            this.cB_SpeedP.AutoSize = true;
            this.cB_SpeedP.Checked = true;
            this.cB_SpeedP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cB_SpeedP.Location = new System.Drawing.Point(28, 187);
            this.cB_SpeedP.Name = "cB_SpeedP";
            this.cB_SpeedP.Size = new System.Drawing.Size(15, 14);
            this.cB_SpeedP.TabIndex = 36;
            this.cB_SpeedP.UseVisualStyleBackColor = true;
            this.cB_SpeedP.Visible = false;
            this.cB_SpeedP.CheckedChanged += new System.EventHandler(this.cB_SpeedP_CheckedChanged);
            // 
            // cB_PositionD
            // 
            this.cB_PositionD.AutoSize = true;
            this.cB_PositionD.Checked = true;
            this.cB_PositionD.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cB_PositionD.Location = new System.Drawing.Point(28, 114);
            this.cB_PositionD.Name = "cB_PositionD";
            this.cB_PositionD.Size = new System.Drawing.Size(15, 14);
            this.cB_PositionD.TabIndex = 35;
            this.cB_PositionD.UseVisualStyleBackColor = true;
            this.cB_PositionD.Visible = false;
            this.cB_PositionD.CheckedChanged += new System.EventHandler(this.cB_PositionD_CheckedChanged);
            // 
            // cB_PositionP
            // 
            this.cB_PositionP.AutoSize = true;
            this.cB_PositionP.Checked = true;
            this.cB_PositionP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cB_PositionP.Location = new System.Drawing.Point(28, 35);
            this.cB_PositionP.Name = "cB_PositionP";
            this.cB_PositionP.Size = new System.Drawing.Size(15, 14);
            this.cB_PositionP.TabIndex = 34;
            this.cB_PositionP.UseVisualStyleBackColor = true;
            this.cB_PositionP.Visible = false;
            this.cB_PositionP.CheckedChanged += new System.EventHandler(this.cB_PositionP_CheckedChanged);
            // 
            // lbl_PositionP
            // 
            this.lbl_PositionP.AutoSize = true;
            this.lbl_PositionP.Location = new System.Drawing.Point(43, 35);
            this.lbl_PositionP.Name = "lbl_PositionP";
            this.lbl_PositionP.Size = new System.Drawing.Size(57, 13);
            this.lbl_PositionP.TabIndex = 18;
            this.lbl_PositionP.Text = "Position P:";
            // 
            // lbl_PositionI
            // 
            this.lbl_PositionI.AutoSize = true;
            this.lbl_PositionI.Location = new System.Drawing.Point(43, 74);
            this.lbl_PositionI.Name = "lbl_PositionI";
            this.lbl_PositionI.Size = new System.Drawing.Size(53, 13);
            this.lbl_PositionI.TabIndex = 46;
            this.lbl_PositionI.Text = "Position I:";
            // 
            // lbl_PositionD
            // 
            this.lbl_PositionD.AutoSize = true;
            this.lbl_PositionD.Location = new System.Drawing.Point(43, 114);
            this.lbl_PositionD.Name = "lbl_PositionD";
            this.lbl_PositionD.Size = new System.Drawing.Size(58, 13);
            this.lbl_PositionD.TabIndex = 24;
            this.lbl_PositionD.Text = "Position D:";
            // 
            // lbl_SpeedFFW
            // 
            this.lbl_SpeedFFW.AutoSize = true;
            this.lbl_SpeedFFW.Location = new System.Drawing.Point(43, 151);
            this.lbl_SpeedFFW.Name = "lbl_SpeedFFW";
            this.lbl_SpeedFFW.Size = new System.Drawing.Size(67, 13);
            this.lbl_SpeedFFW.TabIndex = 49;
            this.lbl_SpeedFFW.Text = "Speed FFW:";
            //
            // lbl_SpeedP
            // 
            this.lbl_SpeedP.AutoSize = true;
            this.lbl_SpeedP.Location = new System.Drawing.Point(43, 187);
            this.lbl_SpeedP.Name = "lbl_SpeedP";
            this.lbl_SpeedP.Size = new System.Drawing.Size(51, 13);
            this.lbl_SpeedP.TabIndex = 19;
            this.lbl_SpeedP.Text = "Speed P:";
            // 
            // lbl_SpeedD
            // 
            this.lbl_SpeedD.AutoSize = true;
            this.lbl_SpeedD.Location = new System.Drawing.Point(43, 269);
            this.lbl_SpeedD.Name = "lbl_SpeedD";
            this.lbl_SpeedD.Size = new System.Drawing.Size(52, 13);
            this.lbl_SpeedD.TabIndex = 27;
            this.lbl_SpeedD.Text = "Speed D:";
            // 
            // lbl_SpeedI
            // 
            this.lbl_SpeedI.AutoSize = true;
            this.lbl_SpeedI.Location = new System.Drawing.Point(43, 228);
            this.lbl_SpeedI.Name = "lbl_SpeedI";
            this.lbl_SpeedI.Size = new System.Drawing.Size(47, 13);
            this.lbl_SpeedI.TabIndex = 20;
            this.lbl_SpeedI.Text = "Speed I:";
            // 
            // lbl_Inertia
            // 
            this.lbl_Inertia.AutoSize = true;
            this.lbl_Inertia.Location = new System.Drawing.Point(43, 310);
            this.lbl_Inertia.Name = "lbl_Inertia";
            this.lbl_Inertia.Size = new System.Drawing.Size(39, 13);
            this.lbl_Inertia.TabIndex = 21;
            this.lbl_Inertia.Text = "Inertia:";
            // 
            // lbl_InertiaUnit
            // 
            this.lbl_InertiaUnit.AutoSize = true;
            this.lbl_InertiaUnit.Location = new System.Drawing.Point(270, 310);
            this.lbl_InertiaUnit.Name = "lbl_InertiaUnit";
            this.lbl_InertiaUnit.Size = new System.Drawing.Size(45, 13);
            this.lbl_InertiaUnit.TabIndex = 22;
            this.lbl_InertiaUnit.Text = "[ kg m² ]";
            // 
            // cb_useControlParam
            // 
            this.cb_useControlParam.AutoSize = true;
            this.cb_useControlParam.Checked = true;
            this.cb_useControlParam.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_useControlParam.Location = new System.Drawing.Point(257, 20);
            this.cb_useControlParam.Name = "cb_useControlParam";
            this.cb_useControlParam.Size = new System.Drawing.Size(29, 17);
            this.cb_useControlParam.TabIndex = 28;
            this.cb_useControlParam.Text = " ";
            this.cb_useControlParam.UseVisualStyleBackColor = true;
            this.cb_useControlParam.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // lbl_controlParams
            // 
            this.lbl_controlParams.AutoSize = true;
            this.lbl_controlParams.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_controlParams.Location = new System.Drawing.Point(71, 17);
            this.lbl_controlParams.Name = "lbl_controlParams";
            this.lbl_controlParams.Size = new System.Drawing.Size(171, 20);
            this.lbl_controlParams.TabIndex = 25;
            this.lbl_controlParams.Text = "Control Parameter Set ";
            // 
            // ControlParameterSetPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.cb_useControlParam);
            this.Controls.Add(this.lbl_controlParams);
            this.Name = "ControlParameterSetPage";
            this.Size = new System.Drawing.Size(357, 405);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posFFW)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posI)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_inertia)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_speedD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_speedI)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_speedP)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posP)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
