/*
 * Runs an automatic motor adaptation on a DS402 drive as a WinForms panel that plugs into the
 * CommissioningControl base class. Before a run, SetCommissioningParameters packs the Parking and
 * Wiring check boxes into an option word and writes it to object 0x2130. The status-word overrides
 * and the two OnMeasurement…Spec hooks then map the completed, failed and running bits to the
 * result text boxes. On success the estimates at 0x2132 sub-indexes 1 to 3 are shown and Save is
 * enabled; Save sets option bit 2, re-reads the result code at 0x2131 and clears the control word.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;

#endregion

namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    /// <summary>
    /// Automatic Motor Adaptation
    /// </summary>
    public class AmaControl : CommissioningControl
    {
        /// <summary>
        /// Multiplexer for the "Option Word" (OD 8496). LSB = Enable parking, next bit = Enable wiring check
        /// </summary>
        static ODMultiplexer optionWordMux = new ODMultiplexer(0x2130);

        /// <summary>
        /// Multiplexer for the "AMA results". 0 = No error (no Warning), Other values = see ErrorCode(ushort)
        /// Special values: 65534 = Values stored and applied
        /// </summary>
        static ODMultiplexer amaResultMux = new ODMultiplexer(0x2131);

        #region Designer fields

        /// <summary>
        /// Designer-created controls. btn_run, btn_abort and lbl_info are handed to the base class
        /// through ButtonRun, ButtonAbort and InfoLabel, so renaming them means updating those
        /// overrides too.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label lbl_info;
        /// <summary>
        /// Tab index 0 is Parameters and index 1 is Results; btn_run_Click relies on that order
        /// when it switches tabs.
        /// </summary>
        private TabControl tc_AMA;
        private TabPage tp_Parameters;
        private GroupBox groupBox1;
        private CheckBox cb_wiring;
        private CheckBox cb_parking;
        private Button btn_run;
        private Button btn_abort;
        private TabPage tp_Results;
        /// <summary>
        /// Starts disabled in the designer. Run and Abort disable it again, and only the success
        /// branch of OnMeasurementCompletedSpec enables it.
        /// </summary>
        private Button btn_Save;
        private Label label2;
        /// <summary>
        /// Filled only after a successful run with the wiring check selected; otherwise the text
        /// left by earlier updates stays.
        /// </summary>
        private TextBox tb_estimatedPolePair;
        private Label label20;
        private Label label37;
        private TextBox tb_estimatedInductance;
        private TextBox tb_estimatedResistence;
        private Label label16;
        private Label label1;
        private TextBox tb_amaResult;

        #endregion

        #region Control-version independent properties

        /// <summary>
        /// Gets the start commissioning button
        /// </summary>
        protected override Button ButtonRun { get { return btn_run; } }

        /// <summary>
        /// Gets the abort commissioning button
        /// </summary>
        protected override Button ButtonAbort { get { return btn_abort; } }

        /// <summary>
        /// Gets the info label
        /// </summary>
        protected override Label InfoLabel { get { return lbl_info; } }

        /// <summary>
        /// Automatic Motor Adaptation
        /// </summary>
        protected override enumModesOfOperation CommissioningMode { get { return enumModesOfOperation.Ama; } }

        /// <summary>
        /// The MessageBox Caption
        /// </summary>
        protected override string MessageBoxCaption { get { return "Automatic Motor Adaptation"; } }

        /// <summary>
        /// The MessageBox text
        /// </summary>
        protected override string MessageBoxText
        {
            // Builds the confirmation text from the option boxes. Example: parking off and wiring
            // on gives "...will be enabled and the shaft will rotate." followed by a blank line
            // and the wiring-check question; with both off the sentence just ends with a period.
            get
            {
                string result = "The commissioning procedure will now start. Please note that the drive will be enabled";

                // Either option moves the shaft, so the rotation note is added when at least one
                // box is checked.
                if (cb_parking.Checked || cb_wiring.Checked)
                    result += " and the shaft will rotate.";
                else
                    result += ".";

                // The question is appended only for the wiring check; without it the text is a
                // plain notice.
                if (cb_wiring.Checked)
                    result += "\n\nDo you want to perform wiring check?";

                return result;
            }
        }

        /// <summary>
        /// The info text on startup
        /// </summary>
        protected override string InfoTextDefault { get { return ("To start the adaptation, set the adaptation parameters and click \"" + btn_run.Text + "\". The drive will be automatically powered on before and powered off after the procedure."); } }

        /// <summary>
        /// The info text on running
        /// </summary>
        protected override string InfoTextRunning { get { return "Performing adaptation"; } }

        /// <summary>
        /// The info text on completion
        /// </summary>
        protected override string InfoTextComplete { get { return "Automatic motor adaptation completed."; } }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AmaControl"/> class.
        /// </summary>
        public AmaControl()
            : base(10, 12, 13)
        {
            // Creates the controls that the overridden properties return; before this call those
            // fields are null.
            InitializeComponent();
        }

        /// <summary>
        /// Method called when the button "Run" is pressed
        /// </summary>
        private void btn_run_Click(object sender, EventArgs e)
        {
            // Disabled first so results from an earlier run cannot be saved while this run is in
            // progress.
            btn_Save.Enabled = false;
            // Shows the Results tab so the "Running" and result texts written by the hooks are
            // visible during the run.
            tc_AMA.SelectedIndex = 1;

            // Starts the base class sequence, which relies on the overrides below for parameters
            // and status checks.
            RunCommissioning();
        }

        /// <summary>
        /// Method called when the button "Abort" is pressed
        /// </summary>
        private void btn_abort_Click(object sender, EventArgs e)
        {
            // Save is disabled as on Run, so an aborted run never leaves it enabled.
            btn_Save.Enabled = false;
            AbortCommissioning();
        }

        /// <summary>
        /// Sets the Commissioning parameter(s)
        /// </summary>
        /// <param name="driveControl">The drive control</param>
        /// <param name="cyclicMode">The communications are performed in cyclicMode if TRUE</param>
        /// <returns><b>true</b> if no error occured, <b>false</b> otherwise</returns>
        protected override bool SetCommissioningParameters(DriveControlDs402 driveControl, bool cyclicMode)
        {
            // cb_parking -> bit 0, cb_wiring -> bit 1
            OptionWord optionWordData = new OptionWord();
            // The option word is built fresh on each run, so any bit not set here, including the
            // save bit 2, goes out as false.
            optionWordData[0] = cb_parking.Checked;
            optionWordData[1] = cb_wiring.Checked;

            // Any nonzero status from WriteSync makes this return false.
            return this.Device.WriteSync<ushort>(optionWordMux, optionWordData.ToODValue()) == 0;
        }

        /// <summary>
        /// Method to check if the commissioning is active. Note that the status bits can be controlled
        /// by the drive unit internally to represent another mode of operation(!)
        /// </summary>
        /// <param name="driveControl">The drive control</param>
        /// <returns><b>true</b> if the commissioning state "active" is detected, <b>false</b> otherwise</returns>
        protected override bool CommissioningActive(DriveControlDs402 driveControl)
        {
            // Only the running bit is checked; the completed and failed bits are handled in
            // CommissioningCompleted.
            return driveControl.CurrentStatusWord[RUNNING_BIT];
        }

        /// <summary>
        /// Method to check if the commissioning is completed. Note that the status bits can be controlled
        /// by the drive unit internally to represent another mode of operation(!)
        /// </summary>
        /// <param name="driveControl">The drive control</param>
        /// <returns><b>true</b> if the commissioning state "completed" is detected (with or without errors), <b>false</b> otherwise</returns>
        protected override bool CommissioningCompleted(DriveControlDs402 driveControl)
        {
            // True on success or failure alike, so OnMeasurementCompletedSpec must tell the two
            // apart from the same bits.
            return driveControl.CurrentStatusWord[COMPLETED_BIT] || driveControl.CurrentStatusWord[FAILED_BIT];
        }

        /// <summary>
        /// An addition 'cykic request loop' to the CommissioningControl for when cyclic is used.
        /// </summary>
        /// <param name="driveControl">The drive control</param>
        protected override void OnMeasurementOngoingSpec(DriveControlDs402 driveControl)
        {
            // Three cases by status bits: none set clears all boxes; only running set shows
            // "Running"; any case with completed or failed set also clears, leaving the final text
            // to OnMeasurementCompletedSpec.
            if (!driveControl.CurrentStatusWord[COMPLETED_BIT] && !driveControl.CurrentStatusWord[FAILED_BIT] && !driveControl.CurrentStatusWord[RUNNING_BIT])
                // Called when commissioning not started
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    tb_estimatedResistence.Text = "";
                    tb_estimatedInductance.Text = "";
                    tb_estimatedPolePair.Text = "";
                    tb_amaResult.Text = "";
                }));
            else if (!driveControl.CurrentStatusWord[COMPLETED_BIT] && !driveControl.CurrentStatusWord[FAILED_BIT] && driveControl.CurrentStatusWord[RUNNING_BIT])
            {
                // Called when commissioning mode is running, must be enabled(!)
                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, "{0}: AMA mode is running", Device.ToString());
                // The log line is written at once on the calling thread, while the text box
                // changes are posted to the UI thread and run later.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    tb_estimatedResistence.Text = "";
                    tb_estimatedInductance.Text = "";
                    tb_estimatedPolePair.Text = "";
                    // The only case in which this hook shows status text rather than clearing it.
                    tb_amaResult.Text = "Running";
                }));
            }
            // No other cases are expected
            else
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    // Clears the boxes here as well; the final result text is written only by
                    // OnMeasurementCompletedSpec.
                    tb_estimatedResistence.Text = "";
                    tb_estimatedInductance.Text = "";
                    tb_estimatedPolePair.Text = "";
                    tb_amaResult.Text = "";
                }));
        }

        /// <summary>
        /// An addition to the CommissioningControl when commissioning has finished
        /// </summary>
        /// <param name="driveControl">The drive control</param>
        protected override void OnMeasurementCompletedSpec(DriveControlDs402 driveControl)
        {
            // The result code is read once before branching, so both failure branches can show the
            // same number and text.
            ushort amaResult;
            this.Device.ReadSync<ushort>(amaResultMux, out amaResult);
            // Decoded once here and reused in the UI text of both failure branches.
            string errorCode = ErrorCode(amaResult);

            // Four bit patterns are handled; any pattern with the running bit set matches no
            // branch and leaves the boxes as they are.
            if (!driveControl.CurrentStatusWord[COMPLETED_BIT] && !driveControl.CurrentStatusWord[FAILED_BIT] && !driveControl.CurrentStatusWord[RUNNING_BIT])
                // Called when commissioning not started
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    tb_estimatedResistence.Text = "";
                    tb_estimatedInductance.Text = "";
                    tb_estimatedPolePair.Text = "";
                    tb_amaResult.Text = "";
                }));
            else if (!driveControl.CurrentStatusWord[COMPLETED_BIT] && driveControl.CurrentStatusWord[FAILED_BIT] && !driveControl.CurrentStatusWord[RUNNING_BIT])
            {
                // Called when commissioning completed with error(s)
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.Verbose, "{0}: AMA mode error. Error code {1}: {2}", Device.ToString(), amaResult, errorCode);
                // Failed bit set without the completed bit: the boxes show the code and its
                // decoded text.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    tb_estimatedResistence.Text = "";
                    tb_estimatedInductance.Text = "";
                    tb_estimatedPolePair.Text = "";
                    tb_amaResult.Text = "Error code " + amaResult.ToString() + ": " + errorCode;
                }));
            }
            else if (driveControl.CurrentStatusWord[COMPLETED_BIT] && driveControl.CurrentStatusWord[FAILED_BIT] && !driveControl.CurrentStatusWord[RUNNING_BIT])
            {
                // Called when commissioning completed with error(s)
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.Verbose, "{0}: AMA mode completed with error. Error code {1}: {2}", Device.ToString(), amaResult, ErrorCode(driveControl));
                // Both bits set. The log uses ErrorCode(driveControl), which reads 0x2131 a second
                // time, while the text box uses the value read at the top.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    tb_estimatedResistence.Text = "";
                    tb_estimatedInductance.Text = "";
                    tb_estimatedPolePair.Text = "";
                    tb_amaResult.Text = "Completed with error. Error code " + amaResult.ToString() + ": " + errorCode;
                }));
            }
            else if (driveControl.CurrentStatusWord[COMPLETED_BIT] && !driveControl.CurrentStatusWord[FAILED_BIT] && !driveControl.CurrentStatusWord[RUNNING_BIT])
            {
                // Called when it seems commissioning completed
                // Update result displays
                float estimatedResistence, estimatedInductance, estimatedPolePair;

                // read AMA values after the AMA has completed .....
                this.Device.ReadSync<float>(new ODMultiplexer(0x2132, 1), out estimatedResistence);
                // Sub-index 1 holds the resistance, 2 the inductance and 3 the pole pair estimate,
                // matching the three text boxes.
                this.Device.ReadSync<float>(new ODMultiplexer(0x2132, 2), out estimatedInductance);
                // The pole pair is read on every successful run even when it is not displayed.
                this.Device.ReadSync<float>(new ODMultiplexer(0x2132, 3), out estimatedPolePair);

                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, "{0}: AMA mode successfully completed", Device.ToString());
                // Units here match the [Ω] and [mH] labels beside the text boxes.
                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, "{0}: Estimated resistence: {1} Ω", Device.ToString(), estimatedResistence);
                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, "{0}: Estimated inductance: {1} mH", Device.ToString(), estimatedInductance);

                // The pole pair is logged and shown only when the wiring check box is still
                // checked after the run.
                if (cb_wiring.Checked)
                {
                    // show pole pair when wiring check was performed
                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, "{0}: Estimated pole pair: {1}", Device.ToString(), estimatedPolePair);
                    this.BeginInvoke(new MethodInvoker(() => tb_estimatedPolePair.Text = estimatedPolePair.ToString()));
                }

                // Posted separately from the pole pair update; the pole pair box is not touched
                // here.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    tb_estimatedResistence.Text = estimatedResistence.ToString();
                    tb_estimatedInductance.Text = estimatedInductance.ToString();
                    tb_amaResult.Text = "Completed";
                }));
                // Set directly rather than through BeginInvoke, unlike the text boxes above.
                btn_Save.Enabled = true;
            }
        }

        /// <summary>
        /// Converts an AMA error code to a readable string
        /// </summary>
        /// <param name="code">The error code (AMA Results value)</param>
        /// <returns>An string with an error description</returns>
        private string ErrorCode(ushort code)
        {
            // Maps the 0x2131 result value to text. Code 6 has no entry and falls through to the
            // default.
            switch (code)
            {
                case 0:
                    // Zero means no error, so the result box ends up blank.
                    return string.Empty;
                case 1:
                    return "Cable and motor integrity check failed. Motor is missing or one or more cables are not connected.";
                case 2:
                    return "Wiring check failed. The motor phases are inverted.";
                case 3:
                    return "The measurement of Rs and Ld could not be completed. Drive has been stopped because another error occurred (overcurrent, overvoltage, etc.).";
                case 4:
                    return "Timeout error.";
                case 5:
                    return "The measured values are not valid and has therefore not been stored.";
                case 7:
                    return "Wrong wiring detected.";
                case 8:
                    return "Position sensor required for wiring check.";
                case 9:
                    return "Rotor blocked.";
                case 10:
                    return "Motor connection issue.";
                case 11:
                    return "Fase U connection issue.";
                case 12:
                    return "Fase V connection issue.";
                case 13:
                    return "Fase W connection issue.";
                // Not an error: the drive reports this after the save bit has been written.
                case 65534:
                    return "Values stored and applied.";
                // Covers every unlisted value, e.g. 6 or 14 gives "Unknown error code.".
                default:
                    return "Unknown error code.";
            }
        }

        /// <summary>
        /// Gets the general error code for last run commissioning.
        /// </summary>
        /// <param name="driveControl">The drive control</param>
        /// <returns>An empty string if no error, otherwise an error code string</returns>
        /// <remarks>
        /// Note: The DriveControlDs402 is not necessary, but makes the method consistent with the abstract method used by inherited classes
        /// </remarks>
        protected override string ErrorCode(DriveControlDs402 driveControl)
        {
            // Get General error code
            ushort result = 0;

            // A zero status from ReadSync counts as success. Example: a stored result of 2 returns
            // the inverted-phases message.
            if (this.Device.ReadSync<ushort>(amaResultMux, out result) == 0)
                return ErrorCode(result);

            // Returned for any nonzero read status; the result value is then not decoded.
            return "The error code could not be obtained from the drive.";
        }

        /// <summary>
        /// Method called when the save button is pressed. <para>OD 8496, value 4 </para>
        /// </summary>
        private void btn_Save_Click(object sender, EventArgs e)
        {
            // A fresh option word is built, so only bit 2 is set: 1 << 2 = 4, the value named in
            // the summary. The parking and wiring bits are sent as false in this write.
            OptionWord optionWordData = new OptionWord();
            optionWordData[2] = true;
            // The write status is not used; the following read of 0x2131 shows the outcome in the
            // result box.
            this.Device.WriteSync<ushort>(optionWordMux, optionWordData.ToODValue());

            // check value in amaResult (0: completed, another value: war or faulty)
            this.BeginInvoke(new MethodInvoker(() => tb_amaResult.Text = ErrorCode(DriveControlDs402.GetDriveControl(this.Device))));

            // Clear control word after operation.
            this.Device.WriteSync<int>(CommissioningUtil.controlWordMux, 0);
        }

        /// <summary>
        /// Raised after the click has toggled Checked, so the handler sees the new state. It only
        /// logs a warning and changes neither box.
        /// </summary>
        private void cb_wiring_Click(object sender, EventArgs e)
        {
            // Warns only when the wiring check is selected without parking; it does not block the
            // run.
            if (cb_wiring.Checked && !cb_parking.Checked)
            {
                StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.Verbose, "{0}: Warning: for wiring check rotor has to be moved.", Device.ToString());
            }
        }

        /// <summary>
        /// Disposes the designer container when one exists, then lets the base class release its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Lays out the two tabs: Parameters holds the option boxes plus Run and Abort, and Results
        /// holds the estimate boxes, the read-only result box and Save. Abort and Save start
        /// disabled, and the estimate boxes are disabled so they only display values.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_info = new System.Windows.Forms.Label();
            this.tc_AMA = new System.Windows.Forms.TabControl();
            this.tp_Parameters = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cb_wiring = new System.Windows.Forms.CheckBox();
            this.cb_parking = new System.Windows.Forms.CheckBox();
            this.btn_run = new System.Windows.Forms.Button();
            this.btn_abort = new System.Windows.Forms.Button();
            this.tp_Results = new System.Windows.Forms.TabPage();
            this.tb_amaResult = new System.Windows.Forms.TextBox();
            this.btn_Save = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_estimatedPolePair = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.label37 = new System.Windows.Forms.Label();
            this.tb_estimatedInductance = new System.Windows.Forms.TextBox();
            this.tb_estimatedResistence = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tc_AMA.SuspendLayout();
            this.tp_Parameters.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tp_Results.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbl_info
            // 
            this.lbl_info.BackColor = System.Drawing.Color.Transparent;
            this.lbl_info.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_info.Location = new System.Drawing.Point(4, 0);
            this.lbl_info.Name = "lbl_info";
            this.lbl_info.Size = new System.Drawing.Size(368, 55);
            this.lbl_info.TabIndex = 27;
            this.lbl_info.Text = "INFO TEXT";
            this.lbl_info.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tc_AMA
            // 
            this.tc_AMA.Controls.Add(this.tp_Parameters);
            this.tc_AMA.Controls.Add(this.tp_Results);
            this.tc_AMA.Location = new System.Drawing.Point(0, 58);
            this.tc_AMA.Name = "tc_AMA";
            this.tc_AMA.SelectedIndex = 0;
            this.tc_AMA.Size = new System.Drawing.Size(376, 219);
            this.tc_AMA.TabIndex = 30;
            // 
            // tp_Parameters
            // 
            this.tp_Parameters.BackColor = System.Drawing.SystemColors.Control;
            this.tp_Parameters.Controls.Add(this.groupBox1);
            this.tp_Parameters.Controls.Add(this.btn_run);
            this.tp_Parameters.Controls.Add(this.btn_abort);
            this.tp_Parameters.Location = new System.Drawing.Point(4, 22);
            this.tp_Parameters.Name = "tp_Parameters";
            this.tp_Parameters.Padding = new System.Windows.Forms.Padding(3);
            this.tp_Parameters.Size = new System.Drawing.Size(368, 193);
            this.tp_Parameters.TabIndex = 0;
            this.tp_Parameters.Text = "Parameters";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cb_wiring);
            this.groupBox1.Controls.Add(this.cb_parking);
            this.groupBox1.Location = new System.Drawing.Point(31, 36);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(306, 59);
            this.groupBox1.TabIndex = 34;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Options";
            // 
            // cb_wiring
            // 
            this.cb_wiring.AutoSize = true;
            this.cb_wiring.Location = new System.Drawing.Point(157, 24);
            this.cb_wiring.Name = "cb_wiring";
            this.cb_wiring.Size = new System.Drawing.Size(89, 17);
            this.cb_wiring.TabIndex = 29;
            this.cb_wiring.Text = "Wiring check";
            this.cb_wiring.UseVisualStyleBackColor = true;
            this.cb_wiring.Click += new System.EventHandler(this.cb_wiring_Click);
            // 
            // cb_parking
            // 
            this.cb_parking.AutoSize = true;
            this.cb_parking.Location = new System.Drawing.Point(61, 24);
            this.cb_parking.Name = "cb_parking";
            this.cb_parking.Size = new System.Drawing.Size(62, 17);
            this.cb_parking.TabIndex = 28;
            this.cb_parking.Text = "Parking";
            this.cb_parking.UseVisualStyleBackColor = true;
            // 
            // btn_run
            // 
            this.btn_run.Location = new System.Drawing.Point(33, 120);
            this.btn_run.Name = "btn_run";
            this.btn_run.Size = new System.Drawing.Size(130, 39);
            this.btn_run.TabIndex = 33;
            this.btn_run.Text = "Start adaptation";
            this.btn_run.UseVisualStyleBackColor = true;
            this.btn_run.Click += new System.EventHandler(this.btn_run_Click);
            // 
            // btn_abort
            // 
            this.btn_abort.Enabled = false;
            this.btn_abort.Location = new System.Drawing.Point(205, 120);
            this.btn_abort.Name = "btn_abort";
            this.btn_abort.Size = new System.Drawing.Size(130, 39);
            this.btn_abort.TabIndex = 32;
            this.btn_abort.Text = "Abort adaptation";
            this.btn_abort.UseVisualStyleBackColor = true;
            this.btn_abort.Click += new System.EventHandler(this.btn_abort_Click);
            // 
            // tp_Results
            // 
            this.tp_Results.BackColor = System.Drawing.SystemColors.Control;
            this.tp_Results.Controls.Add(this.tb_amaResult);
            this.tp_Results.Controls.Add(this.btn_Save);
            this.tp_Results.Controls.Add(this.label2);
            this.tp_Results.Controls.Add(this.tb_estimatedPolePair);
            this.tp_Results.Controls.Add(this.label20);
            this.tp_Results.Controls.Add(this.label37);
            this.tp_Results.Controls.Add(this.tb_estimatedInductance);
            this.tp_Results.Controls.Add(this.tb_estimatedResistence);
            this.tp_Results.Controls.Add(this.label16);
            this.tp_Results.Controls.Add(this.label1);
            this.tp_Results.Location = new System.Drawing.Point(4, 22);
            this.tp_Results.Name = "tp_Results";
            this.tp_Results.Padding = new System.Windows.Forms.Padding(3);
            this.tp_Results.Size = new System.Drawing.Size(368, 193);
            this.tp_Results.TabIndex = 1;
            this.tp_Results.Text = "Results";
            // 
            // tb_amaResult
            // 
            this.tb_amaResult.BackColor = System.Drawing.SystemColors.Control;
            this.tb_amaResult.Location = new System.Drawing.Point(31, 162);
            this.tb_amaResult.Name = "tb_amaResult";
            this.tb_amaResult.ReadOnly = true;
            this.tb_amaResult.Size = new System.Drawing.Size(306, 20);
            this.tb_amaResult.TabIndex = 36;
            // 
            // btn_Save
            // 
            this.btn_Save.Enabled = false;
            this.btn_Save.Location = new System.Drawing.Point(134, 117);
            this.btn_Save.Name = "btn_Save";
            this.btn_Save.Size = new System.Drawing.Size(101, 33);
            this.btn_Save.TabIndex = 34;
            this.btn_Save.Text = "Save results";
            this.btn_Save.UseVisualStyleBackColor = true;
            this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(22, 86);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(127, 13);
            this.label2.TabIndex = 32;
            this.label2.Text = "Motor pole pair estimation";
            // 
            // tb_estimatedPolePair
            // 
            this.tb_estimatedPolePair.BackColor = System.Drawing.SystemColors.Control;
            this.tb_estimatedPolePair.Enabled = false;
            this.tb_estimatedPolePair.Location = new System.Drawing.Point(220, 82);
            this.tb_estimatedPolePair.Name = "tb_estimatedPolePair";
            this.tb_estimatedPolePair.Size = new System.Drawing.Size(71, 20);
            this.tb_estimatedPolePair.TabIndex = 31;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(22, 52);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(173, 13);
            this.label20.TabIndex = 29;
            this.label20.Text = "Ld (Winding inductance line-to-line)";
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(22, 19);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(169, 13);
            this.label37.TabIndex = 28;
            this.label37.Text = "Rs (Winding resistance line-to-line)";
            // 
            // tb_estimatedInductance
            // 
            this.tb_estimatedInductance.BackColor = System.Drawing.SystemColors.Control;
            this.tb_estimatedInductance.Enabled = false;
            this.tb_estimatedInductance.Location = new System.Drawing.Point(220, 48);
            this.tb_estimatedInductance.Name = "tb_estimatedInductance";
            this.tb_estimatedInductance.Size = new System.Drawing.Size(71, 20);
            this.tb_estimatedInductance.TabIndex = 27;
            // 
            // tb_estimatedResistence
            // 
            this.tb_estimatedResistence.BackColor = System.Drawing.SystemColors.Control;
            this.tb_estimatedResistence.Enabled = false;
            this.tb_estimatedResistence.Location = new System.Drawing.Point(220, 15);
            this.tb_estimatedResistence.Name = "tb_estimatedResistence";
            this.tb_estimatedResistence.Size = new System.Drawing.Size(71, 20);
            this.tb_estimatedResistence.TabIndex = 26;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(300, 52);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(29, 13);
            this.label16.TabIndex = 24;
            this.label16.Text = "[mH]";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(300, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(22, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = "[Ω]";
            // 
            // AmaControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tc_AMA);
            this.Controls.Add(this.lbl_info);
            this.Name = "AmaControl";
            this.Size = new System.Drawing.Size(376, 280);
            this.tc_AMA.ResumeLayout(false);
            this.tp_Parameters.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tp_Results.ResumeLayout(false);
            this.tp_Results.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
