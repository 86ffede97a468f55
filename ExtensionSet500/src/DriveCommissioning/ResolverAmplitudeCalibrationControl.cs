namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using BusinessLogic;
    using BusinessLogic.DriveControl;

    /// <summary>
    /// Command tool for running resolver amplitude calibration.
    /// </summary>
    public partial class ResolverAmplitudeCalibrationControl : CommissioningControl
    {
        /// <summary>
        /// These are static, so every instance of this control shares the same multiplexer objects.
        /// </summary>
        private static ODMultiplexer profileVelocityMux = new ODMultiplexer(0x60FF);
        private static ODMultiplexer resolverCalibrationStatusMux = new ODMultiplexer(0x2150);

        /// <summary>
        /// Gets the run button.
        /// </summary>
        protected override Button ButtonRun => this.btn_run;

        /// <summary>
        /// Gets the abort button.
        /// </summary>
        protected override Button ButtonAbort => this.btn_abort;

        /// <summary>
        /// Gets the information text label.
        /// </summary>
        protected override Label InfoLabel => this.lbl_info;

        /// <summary>
        /// Gets the drive commissioning mode for resolver amplitude calibration.
        /// </summary>
        protected override enumModesOfOperation CommissioningMode => (enumModesOfOperation)(-4);

        /// <summary>
        /// Gets the message box caption.
        /// </summary>
        protected override string MessageBoxCaption => "Resolver amplitude calibration";

        /// <summary>
        /// Gets the information text in the default state.
        /// </summary>
        protected override string InfoTextDefault => $"To start calibrating, set the calibration speed and click \"{this.btn_run.Text}\". The drive will be automatically powered on before and powered off after the procedure.";

        /// <summary>
        /// Gets the information text when the commissioning is running.
        /// </summary>
        protected override string InfoTextRunning => $"Performing resolver amplitude calibration";

        /// <summary>
        /// Gets the information text when the commissioning is completed.
        /// </summary>
        protected override string InfoTextComplete => "Resolver amplitude calibration completed.";

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolverAmplitudeCalibrationControl"/> class.
        /// </summary>        
        public ResolverAmplitudeCalibrationControl() : base(10, 13, 12)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets the resolver amplitude calibration relevant commissioning parameters to the drive.
        /// </summary>
        /// <param name="driveControl">The connected drive to set the parameters for.</param>
        /// <param name="cyclicMode">If set to true, the drive can be controlled via PDO.</param>
        /// <returns>True when the parameters have been updated successfully, false otherwise.</returns>
        protected override bool SetCommissioningParameters(DriveControlDs402 driveControl, bool cyclicMode)
        {
            // Set speed parameter:
            // The 'Profile Velocity' (0x60FF) object has to be updated according to drive's speed unit settings.
            int driveVelocityVal;

            // Can use PDO if preconditions are satisfied:
            if (cyclicMode && (this.Device.CsPdoIsMapped(profileVelocityMux, true) || this.Device.UserPdoIsMapped(profileVelocityMux, true)))
            {
                // The cyclic path scales once with no wait, relying on the factor already being
                // valid while the PDO is mapped.
                driveVelocityVal = driveControl.FactorGroup.ScaleVelocity(this.nu_resAmplCalVel.Value);
                return driveControl.UpdateViaPdo(new[]
                {
                    new KeyValuePair<ODMultiplexer, object>(profileVelocityMux, driveVelocityVal),
                });
            }

            // No PDO use, access object directly:
            if (!this.Device.TryGetParameter(profileVelocityMux, out var velocityPdo))
            {
                // Returning false reports that the parameters could not be set, without writing
                // anything.
                return false;
            }

            // Wait for 'Profile Velocity' OD to be updated with preexisting conversion factor
            if (!velocityPdo.HasUpdatedValue)
            {
                // This read only asks the drive for a fresh value so that the conversion factor
                // gets applied; its result and return code are discarded.
                _ = this.Device.ReadSync(profileVelocityMux, out int _);
                // Polls at most about 1.5 s (15 sleeps of 100 ms) and stops early once the scaled
                // value is no longer infinite, which is taken to mean the conversion factor has
                // arrived. The loop ends quietly on timeout and scaling is still attempted below.
                for (int i = 1500; double.IsInfinity((double)velocityPdo.ScaledValueObj) && i > 0; i -= 100)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }

            // Rescale OD with newly updated 'Profile velocity' conversion factor (or timeout)
            if (this.nu_resAmplCalVel.Value == 0)
            {
                // A zero request skips the retry loop, because a scaled zero could not be told
                // apart from a factor that is not ready and would always wait the full timeout.
                driveVelocityVal = 0;
            }
            else
            {
                // A scaled result of 0 for a nonzero request is treated as a factor that is not
                // ready yet, so scaling is retried. With 2000 ms in 200 ms steps the loop runs at
                // most 11 times (netTimeout 2000 → -200), about 2.2 s. The 200 ms sleep also runs
                // once after a successful scaling.
                int netTimeout = 2000;
                do
                {
                    driveVelocityVal = driveControl.FactorGroup.ScaleVelocity(this.nu_resAmplCalVel.Value);
                    netTimeout -= 200;
                    System.Threading.Thread.Sleep(200);
                }
                while ((driveVelocityVal == 0) && (netTimeout >= 0));
            }

            // Success is a return code of 0. On timeout the last scaled value, possibly 0, is
            // still written.
            return this.Device.WriteSync(profileVelocityMux, driveVelocityVal) == 0;
        }

        /// <summary>
        /// Checks whether the commissioning is running on the drive.
        /// </summary>
        /// <param name="driveControl">The connected drive to perform the check on.</param>
        /// <returns>True if the commissioning is running on the drive, false otherwise.</returns>
        protected override bool CommissioningActive(DriveControlDs402 driveControl)
        {
            return driveControl.CurrentStatusWord[RUNNING_BIT];
        }

        /// <summary>
        /// Checks whether the commissioning has been completed on the drive.
        /// </summary>
        /// <param name="driveControl">The connected drive to perform the check on.</param>
        /// <returns>True if the commissioning has been completed on the drive, false otherwise.</returns>
        protected override bool CommissioningCompleted(DriveControlDs402 driveControl)
        {
            return driveControl.CurrentStatusWord[COMPLETED_BIT];
        }

        private void btn_run_Click(object sender, EventArgs e)
        {
            // Zero speed is rejected before starting. SetCommissioningParameters still handles 0
            // when it is called through another path.
            if (this.nu_resAmplCalVel.Value == 0)
            {
                string invalidSpeedMessage = "Please set a valid velocity for the resolver amplitude calibration.";
                _ = MessageBox.Show(this.ParentForm, invalidSpeedMessage, this.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            this.RunCommissioning();
        }

        private void btn_abort_Click(object sender, EventArgs e)
        {
            this.AbortCommissioning();
        }

        /// <summary>
        /// Check and handle plausibility of measurements and results.
        /// </summary>
        /// <param name="driveControl">The connected drive to perform the check on.</param>
        protected override void OnMeasurementCompletedSpec(DriveControlDs402 driveControl)
        {
        }

        /// <summary>
        /// Get the error code from the drive's object dictionary.
        /// </summary>
        /// <param name="driveControl">The connected drive to perform this on.</param>
        /// <returns>A string representation of the error code.</returns>
        protected override string ErrorCode(DriveControlDs402 driveControl)
        {
            // The status object is read only when the failed bit is set. An empty string means
            // there is no error to report.
            if (!driveControl.CurrentStatusWord[FAILED_BIT])
            {
                return string.Empty;
            }

            // status is only used when the transfer succeeded, which is a code of 0.
            var xferStatus = this.Device.ReadSync<ushort>(resolverCalibrationStatusMux, out var status);

            if (xferStatus == 0)
            {
                // Convert result into a textual error message
                switch (status)
                {
                    // Status 0 with the failed bit set still yields an empty message.
                    case 0:
                        return string.Empty;
                    case 1:
                        return "Measurement took longer than 20 seconds and was timed-out.";
                    case 2:
                        return "Results from measurement exceeded acceptable range limits.";
                    case 3:
                        return "Results from measurement failed plausibility check.";
                    case 4:
                        return "Measurement aborted by user.";
                    // Codes above 4 fall through to a generic text rather than throwing.
                    default:
                        return "Unknown error code.";
                }
            }
            else
            {
                // Reading the status object failed, so the cause stays unknown while the failure
                // itself is still reported.
                return "The error code could not be obtained from the drive.";
            }
        }
    }
}
