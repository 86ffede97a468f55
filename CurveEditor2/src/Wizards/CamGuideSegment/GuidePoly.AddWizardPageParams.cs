/*
 * Edits the numeric parameters of a GuidePoly segment held in a wizard's segment wrapper: start
 * position, distance, start and end velocity, and start and end acceleration. The wrapper
 * constructor widens the six numeric fields' ranges. Load then arranges the start-position
 * controls for the segment's PolyType through UpdateGUI and copies the segment values into the
 * fields. PageValid parses the typed text and colours each field, and Run copies every parsable
 * field back through ConfigureSegment. The start-position checkbox is state shared by the layout
 * code, the CheckedChanged handler and ConfigureSegment, while delta records whether the labels
 * are currently shifted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.CurveEditor2;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideSegment;
using Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using GuidePoly = Dorrevia.Toolbox.CurveEditor2.Elements.GuidePoly;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideSegment
{
    /// <summary>
    /// Second wizard page. It edits the GuidePoly inside the shared wrapper directly: Run writes
    /// the parsed entries into that segment, and Save does nothing.
    /// </summary>
    internal class GuidePolyParamsPage : UserControl, IWizardPage
    {
        #region Members
        /// <summary>
        /// Must be set through the wrapper constructor and hold a GuidePoly. Load, ConfigureSegment
        /// and PageValid (when the start position is empty) cast Segment with as and then read its
        /// members, so a null wrapper or another segment type throws NullReferenceException there.
        /// </summary>
        private AddCamGuideSegmentWiz.SegmentWrapper m_SegmentWrapper;

        /// <summary>
        /// Null until PageValid first fails. It is written only on failure and never cleared, so
        /// after a later passing check it still holds the previous failure text.
        /// </summary>
        private string m_ValidationMessage;

        /// <summary>
        /// Light red background for fields that fail validation. White marks a field as accepted.
        /// </summary>
        private Color COLOR_RED = Color.FromArgb(0xFF, 0xAA, 0xAA);

        /// <summary>
        /// Last horizontal shift applied to the labels: 0 before any shift, -8 after moving them
        /// left for Absolute, 8 after moving them back.
        /// </summary>
        private int delta = 0;
        #endregion Members

        #region Designer members
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lbl_StartPos;
        private System.Windows.Forms.Label lbl_StartAcc;
        private System.Windows.Forms.Label lbl_EndVel;
        private System.Windows.Forms.Label lbl_EndAcc;
        private System.Windows.Forms.Label lbl_StartPosUnit;
        private System.Windows.Forms.Label lbl_Distance;
        private System.Windows.Forms.Label lbl_StartVel;
        /// <summary>
        /// Unit label on the distance row. Unlike the six field labels, UpdateGUI neither moves nor
        /// disables it.
        /// </summary>
        private System.Windows.Forms.Label label14;
        private CustomFormatNumericUpDown nu_StartPos;
        private CustomFormatNumericUpDown nu_Distance;
        private CustomFormatNumericUpDown nu_EndAcc;
        private CustomFormatNumericUpDown nu_StartAcc;
        private CustomFormatNumericUpDown nu_EndVel;
        private CustomFormatNumericUpDown nu_StartVel;
        /// <summary>
        /// Starts checked from the designer. UpdateGUI hides it and forces it on for Absolute, and
        /// Load clears it for a relative segment whose StartPos is null.
        /// </summary>
        private System.Windows.Forms.CheckBox cB_StartPos;
        #endregion Designer members

        /// <summary>
        /// Builds only the controls. m_SegmentWrapper stays null, so Load, Run and an
        /// empty-start-position PageValid need the wrapper constructor instead.
        /// </summary>
        public GuidePolyParamsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent has created the
        /// numeric fields before their ranges are changed below.
        /// </summary>
        public GuidePolyParamsPage(AddCamGuideSegmentWiz.SegmentWrapper segment)
            : this()
		{
            this.m_SegmentWrapper = segment;

            // Widen the range of all six fields before Load assigns segment values. Otherwise a
            // value outside the designer range would make NumericUpDown.Value throw.
            this.nu_StartPos.Minimum = Decimal.MinValue;
            // Each field copies the previous field's Minimum, so all six end at Decimal.MinValue.
            // The Maximum chain below does the same with Decimal.MaxValue.
            this.nu_Distance.Minimum = this.nu_StartPos.Minimum;
            this.nu_StartVel.Minimum = this.nu_Distance.Minimum;
            this.nu_EndVel.Minimum = this.nu_StartVel.Minimum;
            this.nu_StartAcc.Minimum = this.nu_EndVel.Minimum;
            this.nu_EndAcc.Minimum = this.nu_StartAcc.Minimum;

            this.nu_StartPos.Maximum = Decimal.MaxValue;
            this.nu_Distance.Maximum = this.nu_StartPos.Maximum;
            this.nu_StartVel.Maximum = this.nu_Distance.Maximum;
            this.nu_EndVel.Maximum = this.nu_StartVel.Maximum;
            this.nu_StartAcc.Maximum = this.nu_EndVel.Maximum;
            this.nu_EndAcc.Maximum = this.nu_StartAcc.Maximum;
        }

        #region IWizardPage Members

        System.Windows.Forms.UserControl IWizardPage.Content
        {
            get { return this; }
        }

        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        /// <summary>
        /// Reading this property has side effects: it recolours every field and may overwrite
        /// m_ValidationMessage. An empty start position is accepted only when the type is not
        /// Absolute.
        /// </summary>
        bool IWizardPage.PageValid
        {
            get
            {
                // Starts true so that an empty start position in relative mode passes. The else
                // branch overwrites it with the parse result.
                bool result = true;
                bool temp;
                #region Check if null or incorrect format
                // Trim makes whitespace-only text count as empty. For example, text of two spaces
                // in relative mode is accepted and turns the field white.
                if (string.IsNullOrEmpty(this.nu_StartPos.Text.Trim()))
                {
                    // Reads the segment's current PolyType, which Load also used to lay out the
                    // start-position controls.
                    if ((this.m_SegmentWrapper.Segment as GuidePoly).Type == PolyType.absolute)
                    {
                        this.nu_StartPos.BackColor = COLOR_RED;
                        this.m_ValidationMessage = "Insert a value for start position.";
                        result = false;
                    }
                    else
                    {
                        this.nu_StartPos.BackColor = Color.White;
                    }
                }
                else
                {
                    float startPos;
                    // Parses with the current culture, so the decimal separator shown in the field
                    // must match the one the parser expects.
                    result = float.TryParse(nu_StartPos.Text, out startPos);
                    if (result == false)
                    {
                        this.nu_StartPos.BackColor = COLOR_RED;
                        this.m_ValidationMessage = "Incorrect value for start position.";
                    }
                    else
                    {
                        this.nu_StartPos.BackColor = Color.White;
                    }
                }
                #endregion Check if null or incorrect format

                #region Check other fields
                // Uses '&' rather than '&&' so every field is checked and coloured, not only those
                // before the first failure.
                temp = CheckValidity(this.nu_Distance) &
                CheckValidity(this.nu_StartVel) &
                CheckValidity(this.nu_EndVel) &
                CheckValidity(this.nu_StartAcc) &
                CheckValidity(this.nu_EndAcc);


                // A start-position message takes priority. The generic message is set only when
                // start position passed.
                if (result == true && temp == false)
                {
                    this.m_ValidationMessage = "Wrong value detected.";
                }
                #endregion Check other fields

                // Combines both groups. For example, an empty start position in relative mode
                // leaves result true and a distance of "abc" makes temp false, so the message is
                // "Wrong value detected." and the property returns false.
                result &= temp;

                return result;
            }
        }

        /// <summary>
        /// Returns whether the field text parses as a float and colours the field to match. Empty
        /// text counts as invalid.
        /// </summary>
        private bool CheckValidity(NumericUpDown param)
        {
            float temp;
            // Parses Text rather than Value, because Value holds only the last accepted number
            // while Text holds what is typed, which is the part that can be unparsable. Leading or
            // trailing spaces still pass, since float.TryParse allows surrounding whitespace by
            // default.
            bool result = float.TryParse(param.Text, out temp);

            if (result == true)
            {
                param.BackColor = Color.White;
            }
            else
            {
                param.BackColor = COLOR_RED;
            }

            return result;
        }

        /// <summary>
        /// Meaningful only after PageValid has been read, because that getter is what sets the
        /// text.
        /// </summary>
        string IWizardPage.ValidationMessage
        {

            get { return this.m_ValidationMessage; }
        }

        string IWizardPage.Title
        {
            get
            {
                return "Create a GuidePoly";
            }
        }

        void IWizardPage.Cancel()
        {
        }

        /// <summary>
        /// Calls UpdateGUI before filling values so the start-position controls are enabled
        /// correctly. A null StartPos is shown as 0.
        /// </summary>
        void IWizardPage.Load()
        {
            GuidePoly guidePoly = (this.m_SegmentWrapper.Segment as GuidePoly);
            UpdateGUI(guidePoly.Type);
            // StartPos is nullable, and casting a null value to decimal would throw, so the null
            // case is handled separately.
            if (guidePoly.StartPos != null)
            {
                this.nu_StartPos.Value = (decimal)guidePoly.StartPos;
            }
            else
            {
                this.nu_StartPos.Value = 0;
                // In Absolute mode UpdateGUI already forced the box on, so this keeps it on. In
                // relative mode it unchecks the box, which disables the field through the
                // CheckedChanged handler, so Run leaves StartPos null unless the user checks the
                // box again. A non-null StartPos leaves the box as it was.
                this.cB_StartPos.Checked = guidePoly.Type == PolyType.absolute;
            }
            // These explicit decimal casts throw OverflowException for NaN or infinity. The
            // widened ranges only help with finite values.
            this.nu_Distance.Value = (decimal)guidePoly.DeltaRotorAngle;
            this.nu_StartVel.Value = (decimal)guidePoly.StartVelocity;
            this.nu_EndVel.Value = (decimal)guidePoly.EndVelocity;
            this.nu_StartAcc.Value = (decimal)guidePoly.StartAcceleration;
            this.nu_EndAcc.Value = (decimal)guidePoly.EndAcceleration;
            // Clears red backgrounds that an earlier validation pass may have left.
            this.nu_StartPos.BackColor = Color.White;
            this.nu_Distance.BackColor = Color.White;
            this.nu_StartVel.BackColor = Color.White;
            this.nu_EndVel.BackColor = Color.White;
            this.nu_StartAcc.BackColor = Color.White;
            this.nu_EndAcc.BackColor = Color.White;
        }

        /// <summary>
        /// In Absolute mode a start position is required. The checkbox is hidden and forced on, and
        /// the labels move 8 px left into the space it frees. For example, lbl_StartPos goes from
        /// x=29 to x=21.
        /// </summary>
        private void UpdateGUI(PolyType type)
        {
            if (type == PolyType.absolute)
            {
                this.cB_StartPos.Visible = false;
                this.lbl_StartPos.Enabled = true;
                this.nu_StartPos.Enabled = true;
                // Forcing Checked also makes ConfigureSegment write StartPos for this type.
                this.cB_StartPos.Checked = true;
                this.lbl_StartPosUnit.Enabled = true;

                // Guard so that calling Load again does not shift the labels a second time.
                if (this.delta == 0)
                {
                    // Adding -8 to each label's X moves it left. For example, lbl_EndAcc goes from
                    // x=29 to x=21.
                    this.delta = -8;
                    this.lbl_StartPos.Location = new Point(this.lbl_StartPos.Location.X + this.delta, this.lbl_StartPos.Location.Y);
                    this.lbl_Distance.Location = new Point(this.lbl_Distance.Location.X + this.delta, this.lbl_Distance.Location.Y);
                    this.lbl_StartVel.Location = new Point(this.lbl_StartVel.Location.X + this.delta, this.lbl_StartVel.Location.Y);
                    this.lbl_EndVel.Location = new Point(this.lbl_EndVel.Location.X + this.delta, this.lbl_EndVel.Location.Y);
                    this.lbl_StartAcc.Location = new Point(this.lbl_StartAcc.Location.X + this.delta, this.lbl_StartAcc.Location.Y);
                    this.lbl_EndAcc.Location = new Point(this.lbl_EndAcc.Location.X + this.delta, this.lbl_EndAcc.Location.Y);
                }
            }
            else
            {
                // Checked and the enabled states are not touched here, so the start-position
                // controls keep whatever state the checkbox had. Load unchecks it afterwards when
                // StartPos is null.
                this.cB_StartPos.Visible = true;
                // Shifts the labels back only if the Absolute branch moved them left.
                if (this.delta == -8)
                {
                    // Adding 8 restores the designer positions. For example, lbl_StartPos goes
                    // from x=21 back to x=29.
                    this.delta = 8;
                    this.lbl_StartPos.Location = new Point(this.lbl_StartPos.Location.X + this.delta, this.lbl_StartPos.Location.Y);
                    this.lbl_Distance.Location = new Point(this.lbl_Distance.Location.X + this.delta, this.lbl_Distance.Location.Y);
                    this.lbl_StartVel.Location = new Point(this.lbl_StartVel.Location.X + this.delta, this.lbl_StartVel.Location.Y);
                    this.lbl_EndVel.Location = new Point(this.lbl_EndVel.Location.X + this.delta, this.lbl_EndVel.Location.Y);
                    this.lbl_StartAcc.Location = new Point(this.lbl_StartAcc.Location.X + this.delta, this.lbl_StartAcc.Location.Y);
                    this.lbl_EndAcc.Location = new Point(this.lbl_EndAcc.Location.X + this.delta, this.lbl_EndAcc.Location.Y);
                }
            }
        }

        /// <summary>
        /// Does not validate again. Fields that no longer parse are skipped by ConfigureSegment,
        /// and the page reports success.
        /// </summary>
        bool IWizardPage.Run()
        {
            return ConfigureSegment();
        }

        void IWizardPage.Save()
        {
            
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Writes each field that parses as a float into the segment. A field that fails to parse
        /// leaves its segment value unchanged, and the method always returns true. When the type is
        /// not Absolute and the box is unchecked, StartPos keeps its previous value.
        /// </summary>
        private bool ConfigureSegment()
        {
            // Only the parse result is used. The value written comes from each control's Value,
            // cast from decimal to float.
            float temp;
            GuidePoly guidePoly = (this.m_SegmentWrapper.Segment as GuidePoly);
            if (guidePoly.Type == PolyType.absolute || this.cB_StartPos.Checked)
            {
                if (float.TryParse(this.nu_StartPos.Text, out temp))
                {
                    // Text is the gate and Value is the source. For example, "12.5" passes
                    // TryParse, and Value 12.5m is stored as 12.5f.
                    guidePoly.StartPos = (float)this.nu_StartPos.Value;
                }
            }
            // Distance is stored as DeltaRotorAngle, the same property Load reads into
            // nu_Distance.
            if (float.TryParse(this.nu_Distance.Text, out temp))
            {
                guidePoly.DeltaRotorAngle = (float)this.nu_Distance.Value;
            }
            if (float.TryParse(this.nu_StartVel.Text, out temp))
            {
                guidePoly.StartVelocity = (float)this.nu_StartVel.Value;
            }
            if (float.TryParse(this.nu_EndVel.Text, out temp))
            {
                guidePoly.EndVelocity = (float)this.nu_EndVel.Value;
            }
            if (float.TryParse(this.nu_StartAcc.Text, out temp))
            {
                guidePoly.StartAcceleration = (float)this.nu_StartAcc.Value;
            }
            if (float.TryParse(this.nu_EndAcc.Text, out temp))
            {
                guidePoly.EndAcceleration = (float)this.nu_EndAcc.Value;
            }

            return true;
        }
        #endregion Private methods

        /// <summary>
        /// The checkbox decides whether the start position can be edited. ConfigureSegment reads
        /// the same flag to decide whether to write it.
        /// </summary>
        private void cB_StartPos_CheckedChanged(object sender, EventArgs e)
        {
            // Also runs when Load or UpdateGUI set Checked in code, but only when the value
            // actually changes. The designer sets Checked before attaching this handler, so it
            // does not run during InitializeComponent.
            this.lbl_StartPos.Enabled = this.cB_StartPos.Checked;
            this.nu_StartPos.Enabled = this.cB_StartPos.Checked;
            this.lbl_StartPosUnit.Enabled = this.cB_StartPos.Checked;
        }

        #region Designer
        /// <summary>
        /// InitializeComponent never assigns components, so the null check skips it and only the
        /// base disposal of the child controls runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed layout. Labels sit at x=29, fields at x=134 or 135 and unit labels at
        /// x=261, with rows about 32 px apart from y=35 to y=196. The numeric fields keep their
        /// default ranges here, and the wrapper constructor widens them later.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cB_StartPos = new System.Windows.Forms.CheckBox();
            this.nu_EndAcc = new CustomFormatNumericUpDown();
            this.nu_StartAcc = new CustomFormatNumericUpDown();
            this.nu_EndVel = new CustomFormatNumericUpDown();
            this.nu_StartVel = new CustomFormatNumericUpDown();
            this.nu_Distance = new CustomFormatNumericUpDown();
            this.nu_StartPos = new CustomFormatNumericUpDown();
            this.lbl_StartPos = new System.Windows.Forms.Label();
            this.lbl_StartAcc = new System.Windows.Forms.Label();
            this.lbl_EndVel = new System.Windows.Forms.Label();
            this.lbl_EndAcc = new System.Windows.Forms.Label();
            this.lbl_StartPosUnit = new System.Windows.Forms.Label();
            this.lbl_Distance = new System.Windows.Forms.Label();
            this.lbl_StartVel = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_EndAcc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_StartAcc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_EndVel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_StartVel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Distance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_StartPos)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cB_StartPos);
            this.groupBox1.Controls.Add(this.nu_EndAcc);
            this.groupBox1.Controls.Add(this.nu_StartAcc);
            this.groupBox1.Controls.Add(this.nu_EndVel);
            this.groupBox1.Controls.Add(this.nu_StartVel);
            this.groupBox1.Controls.Add(this.nu_Distance);
            this.groupBox1.Controls.Add(this.nu_StartPos);
            this.groupBox1.Controls.Add(this.lbl_StartPos);
            this.groupBox1.Controls.Add(this.lbl_StartAcc);
            this.groupBox1.Controls.Add(this.lbl_EndVel);
            this.groupBox1.Controls.Add(this.lbl_EndAcc);
            this.groupBox1.Controls.Add(this.lbl_StartPosUnit);
            this.groupBox1.Controls.Add(this.lbl_Distance);
            this.groupBox1.Controls.Add(this.lbl_StartVel);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Location = new System.Drawing.Point(16, 23);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(307, 238);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // cB_StartPos
            // 
            this.cB_StartPos.AutoSize = true;
            this.cB_StartPos.Checked = true;
            this.cB_StartPos.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cB_StartPos.Location = new System.Drawing.Point(10, 37);
            this.cB_StartPos.Name = "cB_StartPos";
            this.cB_StartPos.Size = new System.Drawing.Size(15, 14);
            this.cB_StartPos.TabIndex = 29;
            this.cB_StartPos.UseVisualStyleBackColor = true;
            this.cB_StartPos.CheckedChanged += new System.EventHandler(this.cB_StartPos_CheckedChanged);
            // 
            // nu_EndAcc
            // 
            this.nu_EndAcc.Format = "G4";
            this.nu_EndAcc.Location = new System.Drawing.Point(134, 196);
            this.nu_EndAcc.Name = "nu_EndAcc";
            this.nu_EndAcc.Size = new System.Drawing.Size(120, 20);
            this.nu_EndAcc.TabIndex = 28;
            // 
            // nu_StartAcc
            // 
            this.nu_StartAcc.Format = "G4";
            this.nu_StartAcc.Location = new System.Drawing.Point(134, 164);
            this.nu_StartAcc.Name = "nu_StartAcc";
            this.nu_StartAcc.Size = new System.Drawing.Size(120, 20);
            this.nu_StartAcc.TabIndex = 27;
            // 
            // nu_EndVel
            // 
            this.nu_EndVel.Format = "G4";
            this.nu_EndVel.Location = new System.Drawing.Point(135, 132);
            this.nu_EndVel.Name = "nu_EndVel";
            this.nu_EndVel.Size = new System.Drawing.Size(120, 20);
            this.nu_EndVel.TabIndex = 26;
            // 
            // nu_StartVel
            // 
            this.nu_StartVel.Format = "G4";
            this.nu_StartVel.Location = new System.Drawing.Point(135, 100);
            this.nu_StartVel.Name = "nu_StartVel";
            this.nu_StartVel.Size = new System.Drawing.Size(120, 20);
            this.nu_StartVel.TabIndex = 25;
            // 
            // nu_Distance
            // 
            this.nu_Distance.Format = "G4";
            this.nu_Distance.Location = new System.Drawing.Point(134, 67);
            this.nu_Distance.Name = "nu_Distance";
            this.nu_Distance.Size = new System.Drawing.Size(120, 20);
            this.nu_Distance.TabIndex = 24;
            // 
            // nu_StartPos
            // 
            this.nu_StartPos.Format = "G4";
            this.nu_StartPos.Location = new System.Drawing.Point(134, 35);
            this.nu_StartPos.Name = "nu_StartPos";
            this.nu_StartPos.Size = new System.Drawing.Size(120, 20);
            this.nu_StartPos.TabIndex = 23;
            // 
            // lbl_StartPos
            // 
            this.lbl_StartPos.AutoSize = true;
            this.lbl_StartPos.Location = new System.Drawing.Point(29, 37);
            this.lbl_StartPos.Name = "lbl_StartPos";
            this.lbl_StartPos.Size = new System.Drawing.Size(71, 13);
            this.lbl_StartPos.TabIndex = 16;
            this.lbl_StartPos.Text = "Start position:";
            // 
            // lbl_StartAcc
            // 
            this.lbl_StartAcc.AutoSize = true;
            this.lbl_StartAcc.Location = new System.Drawing.Point(29, 166);
            this.lbl_StartAcc.Name = "lbl_StartAcc";
            this.lbl_StartAcc.Size = new System.Drawing.Size(93, 13);
            this.lbl_StartAcc.TabIndex = 4;
            this.lbl_StartAcc.Text = "Start acceleration:";
            // 
            // lbl_EndVel
            // 
            this.lbl_EndVel.AutoSize = true;
            this.lbl_EndVel.Location = new System.Drawing.Point(29, 134);
            this.lbl_EndVel.Name = "lbl_EndVel";
            this.lbl_EndVel.Size = new System.Drawing.Size(68, 13);
            this.lbl_EndVel.TabIndex = 19;
            this.lbl_EndVel.Text = "End velocity:";
            // 
            // lbl_EndAcc
            // 
            this.lbl_EndAcc.AutoSize = true;
            this.lbl_EndAcc.Location = new System.Drawing.Point(29, 198);
            this.lbl_EndAcc.Name = "lbl_EndAcc";
            this.lbl_EndAcc.Size = new System.Drawing.Size(90, 13);
            this.lbl_EndAcc.TabIndex = 5;
            this.lbl_EndAcc.Text = "End acceleration:";
            // 
            // lbl_StartPosUnit
            // 
            this.lbl_StartPosUnit.AutoSize = true;
            this.lbl_StartPosUnit.Location = new System.Drawing.Point(261, 37);
            this.lbl_StartPosUnit.Name = "lbl_StartPosUnit";
            this.lbl_StartPosUnit.Size = new System.Drawing.Size(31, 13);
            this.lbl_StartPosUnit.TabIndex = 18;
            this.lbl_StartPosUnit.Text = "[deg]";
            // 
            // lbl_Distance
            // 
            this.lbl_Distance.AutoSize = true;
            this.lbl_Distance.Location = new System.Drawing.Point(29, 69);
            this.lbl_Distance.Name = "lbl_Distance";
            this.lbl_Distance.Size = new System.Drawing.Size(52, 13);
            this.lbl_Distance.TabIndex = 8;
            this.lbl_Distance.Text = "Distance:";
            // 
            // lbl_StartVel
            // 
            this.lbl_StartVel.AutoSize = true;
            this.lbl_StartVel.Location = new System.Drawing.Point(29, 102);
            this.lbl_StartVel.Name = "lbl_StartVel";
            this.lbl_StartVel.Size = new System.Drawing.Size(71, 13);
            this.lbl_StartVel.TabIndex = 9;
            this.lbl_StartVel.Text = "Start velocity:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(261, 69);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(31, 13);
            this.label14.TabIndex = 12;
            this.label14.Text = "[deg]";
            // 
            // GuidePolyParamsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "GuidePolyParamsPage";
            this.Size = new System.Drawing.Size(338, 267);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_EndAcc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_StartAcc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_EndVel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_StartVel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Distance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_StartPos)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Designer
    }
}
