/*
 * Lets the user enter a maximum velocity, an acceleration torque and an application torque limit,
 * then run the drive's inertia measurement through the CommissioningControl base class.
 * btn_run_Click checks the inputs and calls RunCommissioning. SetCommissioningParameters turns the
 * mNm inputs into thousandths of the rated motor torque (0x6076) and writes them to the drive.
 * CommissioningCompleted and OnMeasurementCompletedSpec read the status word, and 0x2009 holds
 * either the inertia or an error code. The control subscribes to updates of 0x2053 on Load and
 * unsubscribes on Leave, so nu_AppTorqueLimit follows the drive's value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;

namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    public partial class InertiaMeasurementControl_380 : CommissioningControl, IOdeValueChangedEventListener
    {
        /// <summary>
        /// Subindexes 1 and 2 of object 0x200A receive the velocity and torque limits that
        /// SetCommissioningParameters writes.
        /// </summary>
        private static ODMultiplexer intertiaVelMux = new ODMultiplexer(0x200A, 1);
        private static ODMultiplexer inertiaTorqueMux = new ODMultiplexer(0x200A, 2);
        /// <summary>
        /// 0x2053 is written before a run and watched through OnValueUpdated. 0x6072 is read in
        /// btn_run_Click to bound the measurement torque.
        /// </summary>
        private static ODMultiplexer appTorqueLimitMux = new ODMultiplexer(0x2053);
        private static ODMultiplexer maxTorqueLimitMux = new ODMultiplexer(0x6072);

        /// <summary>
        /// Bit positions in the drive status word. A run only counts as finished when bit 12 is set
        /// together with bit 10 or bit 13.
        /// </summary>
        private const int StatusBitMeasurementSucceeded = 10;
        private const int StatusBitMeasurementDone = 12;
        private const int StatusBitMeasurementFailed = 13;

        /// <summary>
        /// These overrides give the base class the designer's buttons, info label, operation mode
        /// and texts.
        /// </summary>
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
            get { return enumModesOfOperation.CommissioningInertiaM380; }
        }

        protected override string MessageBoxCaption
        {
            get { return "Inertia measurement"; }
        }

        protected override string InfoTextDefault
        {
            // Builds the text from btn_run.Text, so the instructions follow the button caption.
            get { return "To start the measurement, enter the measurement parameters and click \"" + btn_run.Text + "\". The drive will be automatically powered on before and powered off after the procedure."; }
        }

        protected override string InfoTextRunning
        {
            get { return "Performing inertia measurement"; }
        }

        protected override string InfoTextComplete
        {
            get { return "Inertia measurement completed."; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public InertiaMeasurementControl_380()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns false after showing an error box at the first failed step, and true once every
        /// write has been sent. The application torque limit goes out before the 0x200A values.
        /// </summary>
        protected override bool SetCommissioningParameters(DriveControlDs402 driveControl, bool cyclicMode)
        {
            // write inertia measurement parameters
            float maxInertiaVel = (float)nu_maxInertiaMeasVelocity.Value;
            float maxInertiaTorque = (float)nu_maxInertiaMeasTorque.Value;
            double appTorqueLimit = (double)nu_AppTorqueLimit.Value;

            // torque values are scaled by the rated motor torque, which must be known
            if (MotorRatedTorque == 0)
            {
                MessageBox.Show("The rated motor torque could not be read from the drive. The inertia measurement was not started. Please check the output window for more information.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // transmit app torque limit first
            if (Device.CsPdoIsMapped(appTorqueLimitMux, true) || Device.UserPdoIsMapped(appTorqueLimitMux, true))
            {
                // app torque limit is cyclic -> write via cyclic process data
                Device.UpdateViaPdo(new[]
                {
                    new KeyValuePair<ODMultiplexer, object>(appTorqueLimitMux, ScaleTorque(appTorqueLimit))
                });
            }
            else
            {
                // app torque limit is not cyclic -> write via SDO
                if (Device.WriteSync(appTorqueLimitMux, ScaleTorque(appTorqueLimit)) != 0)
                {
                    MessageBox.Show("The application torque limit could not be transmitted to the drive. The inertia measurement was not started. Please check the output window for more information.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            // Velocity is converted by the drive's factor group, and torque by ScaleTorque. For
            // example, with a rated torque of 500 mNm, a torque of 250 mNm becomes 500.
            if (Device.WriteSync(intertiaVelMux, (uint)driveControl.FactorGroup.ScaleVelocity(maxInertiaVel)) != 0)
            {
                MessageBox.Show("The maximum measurement velocity could not be transmitted to the drive. The inertia measurement was not started. Please check the output window for more information.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (Device.WriteSync(inertiaTorqueMux, ScaleTorque(maxInertiaTorque)) != 0)
            {
                MessageBox.Show("The maximum measurement torque could not be transmitted to the drive. The inertia measurement was not started. Please check the output window for more information.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // make sure app torque limit is up to date
            if (Device.CsPdoIsMapped(appTorqueLimitMux, true) || Device.UserPdoIsMapped(appTorqueLimitMux, true))
            {
                // This read is only issued in the cyclic case, where the PDO write gave no result
                // to confirm.
                Device.Read(appTorqueLimitMux, 0);
            }

            return true;
        }

        /// <summary>
        /// The inertia measured during the last inertia measurement.
        /// </summary>
        private float MeasuredInertia
        {
            // Reads 0x2009 synchronously on every access and returns 0 if the read fails. After a
            // failed run the same object holds the error code.
            get
            {
                // get measured inertia
                float measInertia;
                return Device.ReadSync<float>(new ODMultiplexer(0x2009), out measInertia) == 0 ? measInertia : 0;
            }
        }

        /// <summary>
        /// Runs from the Load handler. The upper bound is relative maximum torque times rated
        /// torque divided by 1000, in integer arithmetic. For example, 3000 × 500 / 1000 gives a
        /// maximum of 1500 mNm.
        /// </summary>
        private void InitInertiaMeasurementParams()
        {
            // Add app torque limit event listener
            Device.AddEventListener(new ODMultiplexer(0x2053), this);

            // init app torque limit maximum with max torque if max torque is valid
            if (MaxTorque != 0 && MotorRatedTorque != 0)
            {
                nu_AppTorqueLimit.Maximum = Convert.ToDecimal(MaxTorque * MotorRatedTorque / 1000);
            }

            // init app torque limit with saved or current value
            ODEBasic appTorqueLimit;
            // A valid cached value is converted back to mNm and clamped into the control's range.
            // Otherwise an asynchronous read is requested, and OnValueUpdated can fill the field
            // later.
            Device.TryGetParameter(appTorqueLimitMux, out appTorqueLimit);
            if (appTorqueLimit.IsValid)
            {
                // Clamping matters because NumericUpDown.Value throws when it is set outside
                // Minimum..Maximum.
                nu_AppTorqueLimit.Value =
                    Math.Max(
                        Math.Min(nu_AppTorqueLimit.Maximum, Convert.ToDecimal(ReverseScaleTorque((ushort) appTorqueLimit.ScaledValueObj))),
                        nu_AppTorqueLimit.Minimum);
            }
            else
            {
                // read app torque limit from drive
                Device.Read(appTorqueLimitMux, 0);
            }
        }

        /// <summary>
        /// The motor's rated torque in mNm.
        /// </summary>
        private uint MotorRatedTorque
        {
            // Prefers a valid cached parameter, otherwise reads the drive synchronously, and
            // yields 0 if that read fails. It is evaluated again on every access, including each
            // ScaleTorque call.
            get
            {
                ODMultiplexer mux = new ODMultiplexer(0x6076);
                ODEBasic val;
                Device.TryGetParameter(mux, out val);
                if (val?.IsValid == true)
                {
                    return (uint)val.ValueObj;
                }
                else
                {
                    uint intVal;
                    if (Device.ReadSync(mux, out intVal) != 0)
                    {
                        intVal = 0;
                    }
                    return intVal;
                }
            }
        }

        /// <summary>
        /// The motor's maximum relative torque in 1/1000.
        /// </summary>
        private ushort MaxTorque
        {
            // Same cache-then-read pattern as MotorRatedTorque, for 0x6072, and it gives 0 on a
            // failed read.
            get
            {
                ODMultiplexer mux = new ODMultiplexer(0x6072);
                ODEBasic val;
                Device.TryGetParameter(mux, out val);
                if (val?.IsValid == true)
                {
                    return (ushort)val.ValueObj;
                }
                else
                {
                    ushort intVal;
                    if (Device.ReadSync(mux, out intVal) != 0)
                    {
                        intVal = 0;
                    }
                    return intVal;
                }
            }
        }

        /// <summary>
        /// Converts mNm to thousandths of rated torque, and the cast truncates. For example, 123.45
        /// mNm at 400 mNm rated gives 308.6, which becomes 308.
        /// </summary>
        private ushort ScaleTorque(double torque_mNm)
        {
            return (ushort)(1000 * (torque_mNm / MotorRatedTorque));
        }

        /// <summary>
        /// Inverse of ScaleTorque. For example, 308 at 400 mNm rated gives 123.2 mNm.
        /// </summary>
        private double ReverseScaleTorque(short torquePerThousand)
        {
            double mrt = MotorRatedTorque;
            return (torquePerThousand / 1000d) * mrt;
        }

        private double ReverseScaleTorque(ushort torquePerThousand)
        {
            // Reinterprets the raw value as signed, so values above 32767 turn negative. For
            // example, 65535 becomes -1, which is -0.4 mNm at 400 mNm rated.
            return ReverseScaleTorque((short)torquePerThousand);
        }

        protected override bool CommissioningActive(DriveControlDs402 driveControl)
        {
            return base.CommissioningActive(driveControl);
        }

        protected override bool CommissioningCompleted(DriveControlDs402 driveControl)
        {
            // Equivalent to Done && (Succeeded || Failed). Bit 12 alone does not end the run.
            return (driveControl.CurrentStatusWord[StatusBitMeasurementDone]) && (driveControl.CurrentStatusWord[StatusBitMeasurementSucceeded]) ||
                (driveControl.CurrentStatusWord[StatusBitMeasurementDone]) && (driveControl.CurrentStatusWord[StatusBitMeasurementFailed]);
        }

        #region event handler for plant parameter updates (app torque limit)

        /// <summary>
        /// Event handler for plant parameter updates (app torque limit).
        /// </summary>
        /// <typeparam name="T">Data type</typeparam>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event data</param>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            // Updates can still arrive after the control is disposed, and touching its controls
            // then would fail.
            if (IsDisposed)
            {
                return;
            }

            if (InvokeRequired)
            {
                // Re-enters this method on the UI thread, because listener callbacks may come from
                // another thread.
                BeginInvoke(new MethodInvoker(() => OnValueUpdated(sender, e)));
                return;
            }

            // filter to only handle interessting updates
            if (e.Multiplexer.Index == 0x2053)
            {
                try
                {
                    // The cast through object only succeeds when T is ushort. Any exception,
                    // including a failed cast, resets the field to 0, which lies within the
                    // designer's default range.
                    nu_AppTorqueLimit.Value =
                        Math.Max(
                            Math.Min(nu_AppTorqueLimit.Maximum,
                                Convert.ToDecimal(ReverseScaleTorque(((ODEventArgs<ushort>)(object) e).Value))),
                            nu_AppTorqueLimit.Minimum);
                }
                catch
                {
                    nu_AppTorqueLimit.Value = 0;
                }
            }
        }
        #endregion

        /// <summary>
        /// Rejects zero values and a measurement torque above the application limit before anything
        /// is sent to the drive.
        /// </summary>
        private void btn_run_Click(object sender, EventArgs e)
        {
            // check measurement parameters
            if (nu_maxInertiaMeasVelocity.Value == 0)
            {
                MessageBox.Show("The maximum measurement velocity cannot be 0. Please enter a valid value.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (nu_maxInertiaMeasTorque.Value == 0)
            {
                MessageBox.Show("The inertia measurement torque cannot be 0. Please enter a valid value.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (nu_AppTorqueLimit.Value == 0)
            {
                MessageBox.Show("The application torque limit cannot be 0. Please enter a valid value.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (nu_maxInertiaMeasTorque.Value > nu_AppTorqueLimit.Value)
            {
                MessageBox.Show(
                    String.Format(
                        "The inertia measurement torque ({0}mNm) may not be greater than the application torque limit ({1}mNm).",
                        nu_maxInertiaMeasTorque.Value.ToString("###0.###", CultureInfo.InvariantCulture),
                        nu_AppTorqueLimit.Value.ToString("###0.###", CultureInfo.InvariantCulture)),
                        MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // compare inertia measurement torque with max torque
            double maxTorque = 0;
            ushort maxTorqueScaled;
            if (Device.ReadSync(maxTorqueLimitMux, out maxTorqueScaled) == 0)
            {
                maxTorque = ReverseScaleTorque((short)maxTorqueScaled);
            }
            if (maxTorque == 0)
            {
                maxTorque = (double)nu_AppTorqueLimit.Value;
            }
            if (nu_maxInertiaMeasTorque.Value > (decimal)maxTorque)
            {
                MessageBox.Show(
                    String.Format(
                        "The inertia measurement torque ({0}mNm) may not be greater than the maximum torque ({1}mNm).",
                        nu_maxInertiaMeasTorque.Value.ToString("###0.###", CultureInfo.InvariantCulture),
                        maxTorque.ToString("###0.###", CultureInfo.InvariantCulture)),
                        MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // hide previously measured inertia
            lblMeasuredInertia.Visible = false;
            tb_measuredInertia.Visible = false;
            lblMeasuredInertiaUnit.Visible = false;

            RunCommissioning();
        }

        private void btn_abort_Click(object sender, EventArgs e)
        {
            // hide previously measured inertia
            lblMeasuredInertia.Visible = false;
            tb_measuredInertia.Visible = false;
            lblMeasuredInertiaUnit.Visible = false;

            AbortCommissioning();
        }

        protected override void OnMeasurementCompletedSpec(DriveControlDs402 driveControl)
        {
            // Success is tested first. In the failure branch, 0x2009 is read as an error code: -1
            // and -2 are known codes, and anything else is printed as it is.
            if (driveControl.CurrentStatusWord[StatusBitMeasurementSucceeded])
            {
                // measurement succeeded - display measured inertia
                float measInertia = MeasuredInertia;

                StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.HighLevel, "{0}: Inertia measured: {1} kg*m²",
                    this.Device.ToString(), measInertia);
                lblMeasuredInertia.Visible = true;
                tb_measuredInertia.Visible = true;
                lblMeasuredInertiaUnit.Visible = true;
                tb_measuredInertia.Text = measInertia.ToString();
            }
            else if (driveControl.CurrentStatusWord[StatusBitMeasurementFailed])
            {
                // measurement failed - show error code
                float errorCode = MeasuredInertia;
                string errorMessage;
                if (errorCode == -1f)
                {
                    errorMessage = "speed to high.";
                }
                else if (errorCode == -2f)
                {
                    errorMessage = "torque too high.";
                }
                else
                {
                    errorMessage = String.Format("unknown error code: {0}", errorCode.ToString());
                }
                // Appends the reason to whatever info text is currently shown.
                InfoLabel.Text += " - " + errorMessage;

                // hide measured inertia
                lblMeasuredInertia.Visible = false;
                tb_measuredInertia.Visible = false;
                lblMeasuredInertiaUnit.Visible = false;
            }
        }

        private void InertiaMeasurementControl_Load(object sender, EventArgs e)
        {
            // Registers the 0x2053 listener and fills the torque limit field.
            InitInertiaMeasurementParams();
        }

        private void InertiaMeasurementControl_Leave(object sender, EventArgs e)
        {
            // Undoes the AddEventListener call made in InitInertiaMeasurementParams.
            Device.RemoveEventListener(new ODMultiplexer(0x2053), this);
        }
    }
}
