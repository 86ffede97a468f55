/*
 * Runs the drive's motor feedback adjustment through the CommissioningControl base class. The
 * overrides give the base the buttons, info label, FeedbackAdjustment mode and texts. No
 * parameters are written and nothing extra is shown on completion, so the buttons go straight to
 * RunCommissioning and AbortCommissioning.
 */
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;

namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    public partial class MotorFeedbackAdjustmentControl : CommissioningControl
    {
        protected override Button ButtonRun
        {
            get { return btn_run; }
        }

        protected override Button ButtonAbort
        {
            get { return btn_abort; }
        }

        protected override Label InfoLabel
        {
            get { return lbl_info; }
        }

        protected override enumModesOfOperation CommissioningMode
        {
            get { return enumModesOfOperation.FeedbackAdjustment; }
        }

        protected override string MessageBoxCaption
        {
            get { return "Motor feedback adjustment"; }
        }

        protected override string InfoTextDefault
        {
            get
            {
                // Builds the text from btn_run.Text, so the instructions follow the button
                // caption.
                return "To start the adjustment, click \"" + btn_run.Text + "\". The drive will be automatically powered on before and powered off after the procedure.";
            }
        }
        protected override string InfoTextRunning
        {
            get { return "Performing motor feedback adjustment"; }
        }

        protected override string InfoTextComplete
        {
            get { return "Motor feedback adjustment completed."; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MotorFeedbackAdjustmentControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The adjustment takes no inputs, so the setup step always reports success.
        /// </summary>
        protected override bool SetCommissioningParameters(DriveControlDs402 driveControl, bool cyclicMode)
        {
            return true;
        }

        /// <summary>
        /// No input checks are needed, unlike the inertia measurement.
        /// </summary>
        private void btn_run_Click(object sender, System.EventArgs e)
        {
            RunCommissioning();
        }

        private void btn_abort_Click(object sender, System.EventArgs e)
        {
            AbortCommissioning();
        }

        /// <summary>
        /// Empty, because the adjustment produces no result to display.
        /// </summary>
        protected override void OnMeasurementCompletedSpec(DriveControlDs402 driveControl)
        {
        }
    }
}
