/*
 * Provides a Windows Forms control that sets up an inertia measurement on a drive, starts it and
 * shows its results. On Load, InitInertiaMeasurementParams fills the numeric fields and radio
 * buttons from the drive's cached parameters. When a cached value is not valid it requests a read,
 * and the reply comes back through OnValueUpdated. The Run button checks its inputs and calls the
 * base class's RunCommissioning. The overrides here supply the mode, the info texts, the parameter
 * writes in SetCommissioningParameters and the completion test on the status word.
 * OnMeasurementCompletedSpec then reads the results and the status code into the Results tab, and
 * Save asks the drive to store them.
 */
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.OutputWindow;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    /// <summary>
    /// Implements the value-changed listener interface so the control can register itself per
    /// parameter with Device.AddEventListener and receive asynchronous read replies.
    /// </summary>
    public class InertiaMeasurementControl : CommissioningControl, IOdeValueChangedEventListener
    {
        /// <summary>
        /// Index and subindex pairs for the drive parameters this control reads and writes. They
        /// are static and readonly, so all instances share them. OnValueUpdated matches replies by
        /// literal index numbers, so those numbers must stay in step with these fields.
        /// </summary>
        private static readonly ODMultiplexer intertiaVelMux = new ODMultiplexer(0x200A, 1);
        private static readonly ODMultiplexer inertiaTorqueMux = new ODMultiplexer(0x200A, 2);
        /// <summary>
        /// The drive stores this parameter as per-thousand of the rated torque, while the control
        /// shows mNm, so every read and write passes through ReverseScaleTorque or ScaleTorque.
        /// </summary>
        private static readonly ODMultiplexer appTorqueLimitMux = new ODMultiplexer(0x2053);
        /// <summary>
        /// Read only in btn_run_Click, and converted there with the same per-thousand scaling as
        /// the application torque limit.
        /// </summary>
        private static readonly ODMultiplexer maxTorqueLimitMux = new ODMultiplexer(0x6072);
        /// <summary>
        /// Written as a uint after the factor group has converted the value from the control, which
        /// is labelled rpm.
        /// </summary>
        private static readonly ODMultiplexer maxMeasVelocityMux = new ODMultiplexer(0x20A5);
        /// <summary>
        /// The two position limits share one index, and OnValueUpdated tells them apart by subindex
        /// 1 or 2.
        /// </summary>
        private static readonly ODMultiplexer minPositionLimitMux = new ODMultiplexer(0x20A4, 1);
        private static readonly ODMultiplexer maxPositionLimitMux = new ODMultiplexer(0x20A4, 2);
        /// <summary>
        /// Bit 0 selects the direction, bit 1 allows reversal and bit 2 requests storing the
        /// results. Both the run and Save paths write a freshly built word.
        /// </summary>
        private static readonly ODMultiplexer optionWordMux = new ODMultiplexer(0x20A2);
        /// <summary>
        /// Read once the run has finished, and again by the ErrorCode override, and then turned
        /// into text by ErrorCode(ushort).
        /// </summary>
        private static readonly ODMultiplexer inertiaStatusMux = new ODMultiplexer(0x20A3);

        #region Properties

        /// <summary>
        /// The base class uses this button. InfoTextDefault also reads its Text, so renaming the
        /// button changes the default info message.
        /// </summary>
        protected override Button ButtonRun
        {
            get
            {
                return btn_run;
            }
        }

        protected Button ButtonOptions
        {
            get
            {
                return btn_options;
            }
        }

        protected override Button ButtonAbort
        {
            get
            {
                return btn_abort;
            }
        }

        /// <summary>
        /// Points the base class at lbl_info. OnMeasurementCompletedSpec appends to this label
        /// rather than replacing its text.
        /// </summary>
        protected override Label InfoLabel
        {
            get
            {
                return lbl_info;
            }
        }

        protected override enumModesOfOperation CommissioningMode
        {
            get
            {
                // The mode value is negative. The inertia measurement is selected through this
                // manufacturer-specific mode of operation.
                return (enumModesOfOperation)(-12);
            }
        }

        /// <summary>
        /// Used as the caption of every message box this control shows, for both errors and
        /// warnings.
        /// </summary>
        protected override string MessageBoxCaption
        {
            get
            {
                return "Inertia measurement";
            }
        }

        protected override string InfoTextDefault
        {
            get
            {
                // Built each time it is read, so it always quotes the run button's current
                // caption.
                return "To start the measurement, enter the necessary parameters and options. Then click \"" + ButtonRun.Text + "\": The drive will be automatically powered on before and powered off after the procedure.";
            }
        }

        protected override string InfoTextRunning
        {
            get
            {
                return "Performing inertia measurement";
            }
        }

        protected override string InfoTextComplete
        {
            get
            {
                return "Inertia measurement completed.";
            }
        }

        /// <summary>
        /// The measured inertia in [kg m^2] from the drive
        /// </summary>
        private float MeasuredInertia
        {
            get
            {
                float inertia;
                // A failed read gives 0, so the display cannot tell a failed read apart from a
                // measured value of zero.
                if (Device.ReadSync(new ODMultiplexer(0x20A6, 1), out inertia) == 0)
                {
                    return inertia;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Shown in tb_InertiaError with two decimals, under the Results column labelled as a
        /// relative error in percent.
        /// </summary>
        private float MeasuredInertiaRelativeError
        {
            get
            {
                return GetMeasurementError(0x20A6, 2);
            }
        }

        /// <summary>
        /// The measured friction in [mNm] from the drive
        /// </summary>
        private float MeasuredFriction
        {
            // This goes through GetMeasurementError despite that helper's name, because the helper
            // simply reads any float at the given index and subindex.
            get
            {
                return GetMeasurementError(0x20A6, 3);
            }
        }

        private float MeasuredFrictionRelError
        {
            // The fourth result subindex, shown in tb_FrictionError. Like the other results it
            // reads 0 when the read fails.
            get
            {
                return GetMeasurementError(0x20A6, 4);
            }
        }
        #endregion //Properties

        /// <summary>
        /// Reads one float result from the drive and returns 0 when the read fails. This is shared
        /// by the error and friction values.
        /// </summary>
        private float GetMeasurementError(ushort index, byte subindex)
        {
            float error;
            // A new multiplexer is built on every call, so each property access performs its own
            // blocking read.
            var mux = new ODMultiplexer(index, subindex);
            // A ReadSync return value of 0 means success. Any other value falls through to the 0
            // result, and the out value is then ignored.
            if (Device.ReadSync(mux, out error) == 0)
            {
                return error;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Called from the Load handler. It handles five parameters in the same order of steps, and
        /// a parameter that cannot be filled right away is completed later in OnValueUpdated.
        /// </summary>
        private void InitInertiaMeasurementParams()
        {
            // Reused by the velocity and position blocks. Each block overwrites it before use, so
            // nothing carries over between parameters.
            decimal paramValue = new decimal(); ;

            // Each parameter follows the same order: register the listener, take the cached value
            // if it is valid, otherwise request a read. Registering first means a read reply
            // cannot arrive unobserved.
            Device.AddEventListener(appTorqueLimitMux, this);
            {
                // The maximum is set before any cached torque value is applied, so the clamp below
                // already uses the motor-derived limit. MaxTorque and MotorRatedTorque may each do
                // a blocking read here.
                if (MaxTorque != 0
                    && MotorRatedTorque != 0)
                {
                    // MaxTorque is per-thousand of rated torque, so this gives the limit in mNm,
                    // e.g. 3000 * 500 / 1000 = 1500. The product is computed in uint before the
                    // division, so it is truncated to whole mNm. When either input is 0, the
                    // designer maximum is kept.
                    nu_AppTorqueLimit.Maximum = Convert.ToDecimal((MaxTorque * MotorRatedTorque) / 1000);
                }

                // TryGetParameter can leave odParam null, which the null-conditional test below
                // treats the same as an invalid entry.
                ODEBasic odParam; Device.TryGetParameter(appTorqueLimitMux, out odParam);
                if (odParam?.IsValid == true)
                {
                    // The drive value is in per-thousand of rated torque and is converted to mNm
                    // first. Clamping keeps the assignment within the control's range, because
                    // NumericUpDown.Value throws on values outside Minimum..Maximum.
                    nu_AppTorqueLimit.Value = Math.Max(Math.Min(nu_AppTorqueLimit.Maximum, (decimal)ReverseScaleTorque((ushort)odParam.ScaledValueObj)), nu_AppTorqueLimit.Minimum);
                }
                else
                {
                    // No valid cached value is available, so an asynchronous read is requested.
                    // The result arrives through OnValueUpdated, which is why the listener is
                    // registered first.
                    Device.Read(appTorqueLimitMux, 0);
                }
            }

            // Same steps as the torque limit, but the scaled value is taken as it is, without
            // converting torque units, and then clamped to the control's range.
            Device.AddEventListener(maxMeasVelocityMux, this);
            {
                ODEBasic odParam; Device.TryGetParameter(maxMeasVelocityMux, out odParam);
                if (odParam?.IsValid == true)
                {
                    paramValue = Convert.ToDecimal(odParam.ScaledValueObj);
                    nu_maxInertiaMeasVelocity.Value = Math.Max(Math.Min(nu_maxInertiaMeasVelocity.Maximum, paramValue), nu_maxInertiaMeasVelocity.Minimum);
                }
                else
                {
                    Device.Read(maxMeasVelocityMux, 0);
                }
            }

            // The minimum position limit follows the same steps, with the clamp against the
            // control's wide negative-to-positive range.
            Device.AddEventListener(minPositionLimitMux, this);
            {
                ODEBasic odParam; Device.TryGetParameter(minPositionLimitMux, out odParam);
                if (odParam?.IsValid == true)
                {
                    paramValue = Convert.ToDecimal(odParam.ScaledValueObj);
                    nu_PositionLimitMin.Value = Math.Max(Math.Min(nu_PositionLimitMin.Maximum, paramValue), nu_PositionLimitMin.Minimum);
                }
                else
                {
                    Device.Read(minPositionLimitMux, 0);
                }
            }

            // Same as the minimum limit, with subindex 2 of the shared index.
            Device.AddEventListener(maxPositionLimitMux, this);
            {
                ODEBasic odParam; Device.TryGetParameter(maxPositionLimitMux, out odParam);
                if (odParam?.IsValid == true)
                {
                    paramValue = Convert.ToDecimal(odParam.ScaledValueObj);
                    nu_PositionLimitMax.Value = Math.Max(Math.Min(nu_PositionLimitMax.Maximum, paramValue), nu_PositionLimitMax.Minimum);
                }
                else
                {
                    Device.Read(maxPositionLimitMux, 0);
                }
            }

            // Decodes the raw ushort into individual bits, which the radio buttons below are set
            // from.
            OptionWord options = new OptionWord();

            Device.AddEventListener(optionWordMux, this);
            {
                ODEBasic odParam; Device.TryGetParameter(optionWordMux, out odParam);
                if (odParam?.IsValid == true)
                {
                    // The scaled value is converted to a ushort before decoding. OnValueUpdated
                    // reads the raw Value instead when a reply arrives.
                    ushort value = Convert.ToUInt16(odParam.ScaledValueObj);
                    options.ReadODValue(value);
                    // Bit 0 set means negative direction. Bit 1 set means reversal allowed. The
                    // paired buttons are set explicitly so each group always has exactly one
                    // checked.
                    rb_Positive.Checked = !options[0];
                    rb_Negative.Checked = !rb_Positive.Checked;
                    rb_ReturnYe.Checked = options[1];
                    rb_ReturnNo.Checked = !rb_ReturnYe.Checked;
                }
                else
                {
                    Device.Read(optionWordMux, 0);
                }
            }

            // The listeners are removed only when the parent form closes. Loading again registers
            // another listener for each parameter.
            ParentForm.FormClosed += (sender, e) =>
            {
                Device.RemoveEventListener(appTorqueLimitMux, this);
                Device.RemoveEventListener(maxMeasVelocityMux, this);
                Device.RemoveEventListener(minPositionLimitMux, this);
                Device.RemoveEventListener(maxPositionLimitMux, this);
                Device.RemoveEventListener(optionWordMux, this);
            };
        }

        /// <summary>
        /// Evaluated afresh on every access. ScaleTorque and ReverseScaleTorque both call it, so
        /// converting one value can mean another blocking read of the rated torque.
        /// </summary>
        private uint MotorRatedTorque
        {
            get
            {
                var mux = new ODMultiplexer(0x6076);
                ODEBasic odParam; Device.TryGetParameter(mux, out odParam);

                // The cached entry is used when valid. Otherwise a blocking read is done, and 0
                // stands for a failed read. Callers test for 0 before dividing by this value.
                if (odParam?.IsValid == true)
                {
                    // The unboxing cast requires the cached object to hold exactly a uint. A boxed
                    // value of any other numeric type makes the cast throw.
                    return ((uint)odParam.ValueObj);
                }
                else
                {
                    uint torque;
                    // The out value is replaced with 0 on failure, so callers only ever see a real
                    // reading or 0.
                    if (Device.ReadSync(mux, out torque) != 0)
                    {
                        torque = 0;
                    }

                    return torque;
                }
            }
        }

        /// <summary>
        /// Used only to set the maximum of nu_AppTorqueLimit. The product with MotorRatedTorque is
        /// then divided by 1000 to get mNm.
        /// </summary>
        private ushort MaxTorque
        {
            get
            {
                var mux = new ODMultiplexer(0x6072);
                ODEBasic odParam; Device.TryGetParameter(mux, out odParam);
                // This follows the same pattern as MotorRatedTorque: cached value if valid,
                // otherwise a synchronous read, with 0 on failure.
                if (odParam?.IsValid == true)
                {
                    // As with MotorRatedTorque, the unboxing works only when the cached object is
                    // a boxed ushort.
                    return (ushort)odParam.ValueObj;
                }
                else
                {
                    ushort torque;
                    if (Device.ReadSync(mux, out torque) != 0)
                    {
                        torque = 0;
                    }

                    return torque;
                }
            }
        }

        private ushort ScaleTorque(double torque_mNm)
        {
            // Converts mNm to per-thousand of the rated torque, e.g. 250 mNm at a rated torque of
            // 500 mNm gives 500. The quotient is truncated by the cast to ushort, and a negative
            // value does not round-trip.
            return (ushort)(1000 * (torque_mNm / MotorRatedTorque));
        }

        /// <summary>
        /// Inverse of ScaleTorque: a per-thousand value times the rated torque, e.g. 500 at 500 mNm
        /// gives 250 mNm. If the rated torque reads as 0, the result is 0.
        /// </summary>
        private double ReverseScaleTorque(short torquePerThousand)
        {
            // Read once into a double so the multiplication is done in floating point. For
            // example, -200 per-thousand at 500 mNm gives -100 mNm.
            double ratedTorque_mNm = MotorRatedTorque;
            return (torquePerThousand / 1000.0) * ratedTorque_mNm;
        }

        private double ReverseScaleTorque(ushort torquePerThousand)
        {
            // The value is reinterpreted as signed, so raw values above 32767 come back as
            // negative torques rather than as large positive ones.
            return ReverseScaleTorque((short)torquePerThousand);
        }

        /// <summary>
        /// Returning false stops the run before the measurement mode is entered. Every false path
        /// shows a message box first.
        /// </summary>
        protected override bool SetCommissioningParameters(DriveControlDs402 driveControl, bool cyclicMode)
        {
            //The torque limit must be set before the inertia measurement is started. 
            //If no torque limit is set, the inertia measurement can run until the motor reaches the voltage limit. 
            //Therefore the maximum acceptable torque is required.

            float velocity = (float)nu_maxInertiaMeasVelocity.Value;
            // The values are taken from the controls at call time. Narrowing decimal to float may
            // lose precision on very large entries.
            float posMin = (float)nu_PositionLimitMin.Value;
            float posMax = (float)nu_PositionLimitMax.Value;
            double torque = (double)nu_AppTorqueLimit.Value;
            // A fresh word has every bit clear, so only the bits assigned below reach the drive.
            OptionWord optionWord = new OptionWord();

            // This check runs before any torque is scaled, because ScaleTorque divides by the
            // rated torque.
            if (MotorRatedTorque == 0)
            {
                MessageBox.Show("The rated motor torque could not be obtained from the drive. The inertia measurement was not started. Please check the output window for more information.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // When the torque limit is mapped to a PDO, it is sent through the PDO. A direct SDO
            // write could otherwise be overwritten by the next cyclic PDO transfer.
            if (Device.CsPdoIsMapped(appTorqueLimitMux, true) || Device.UserPdoIsMapped(appTorqueLimitMux, true))
            {
                // For example, 1500 mNm at a rated torque of 3000 mNm is sent as 500. The value
                // goes out boxed as a ushort in a one-entry update list.
                Device.UpdateViaPdo(new[] { new KeyValuePair<ODMultiplexer, object>(appTorqueLimitMux, ScaleTorque(torque)) });
            }
            else
            {
                // A WriteSync result of 0 means success. Any other value aborts the run with a
                // message.
                if (Device.WriteSync(appTorqueLimitMux, ScaleTorque(torque)) != 0)
                {
                    MessageBox.Show("The application torque limit could not be transmitted to the drive. The inertia measurement was not started. Please check the output window for more information.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            // The parameters are written one after another, and the run is refused on the first
            // failure. Parameters written before a failure stay in the drive.
            if (Device.WriteSync(maxMeasVelocityMux, (uint)driveControl.FactorGroup.ScaleVelocity(velocity)) != 0)
            {
                MessageBox.Show("The maximum measurement velocity could not be transmitted to the drive. The inertia measurement was not started. Please check the output window for more information.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The position limits come from controls labelled in degrees and are converted to
            // drive units by the factor group of the DriveControlDs402 passed in.
            if (Device.WriteSync(minPositionLimitMux, driveControl.FactorGroup.ScalePosition(posMin)) != 0)
            {
                MessageBox.Show("The minimum position limit could not be transmitted to the drive. The inertia measurement was not started. Please check the output window for more information.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (Device.WriteSync(maxPositionLimitMux, driveControl.FactorGroup.ScalePosition(posMax)) != 0)
            {
                MessageBox.Show("The maximum position limit could not be transmitted to the drive. The inertia measurement was not started. Please check the output window for more information.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Bit 0 is set for negative direction, so the positive radio button maps to a cleared
            // bit. Bit 1 follows the reversal Yes button.
            optionWord[0] = !rb_Positive.Checked;
            optionWord[1] = rb_ReturnYe.Checked;
            // Bit 2 is the store request used by btn_Save_Click. It is cleared here so that
            // starting a run does not also store results.
            optionWord[2] = false;
            // The word is written only after all numeric parameters have been accepted, so a
            // failed numeric write leaves the drive's option word unchanged.
            if (Device.WriteSync(optionWordMux, optionWord.ToODValue()) != 0)
            {
                MessageBox.Show("Options could not be transmitted to the drive. The inertia measurement was not started. Please check the output window for more information.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Read immediately so control pdo updates itself
            if (Device.CsPdoIsMapped(appTorqueLimitMux, true)
                || Device.UserPdoIsMapped(appTorqueLimitMux, true))
            {
                // The reply arrives through OnValueUpdated under index 0x2053 and refreshes
                // nu_AppTorqueLimit from the drive's value.
                Device.Read(appTorqueLimitMux, 0);
            }

            return true;
        }

        /// <summary>
        /// Adds no test of its own, so whether a run is active is decided entirely by the base
        /// class.
        /// </summary>
        protected override bool CommissioningActive(DriveControlDs402 driveControl)
        {
            bool testActive = base.CommissioningActive(driveControl);

            return testActive;
        }

        protected override bool CommissioningCompleted(DriveControlDs402 driveControl)
        {
            // Bit 12 combined with bit 10 means the run finished with results. Bit 12 combined
            // with bit 13 means it ended with an error. OnMeasurementCompletedSpec uses the same
            // bit 10 / bit 13 split.
            return (driveControl.CurrentStatusWord[12] && driveControl.CurrentStatusWord[10]) || 
                   (driveControl.CurrentStatusWord[12] && driveControl.CurrentStatusWord[13]);
        }

        /// <summary>
        /// T is the value type of the changed parameter. The handler reads ScaledValue for the
        /// general cases and casts to a ushort event only for the option word and the torque limit.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e) //This method is called each time one of the observed parameters is updated
        {
            // Updates may arrive on a non-UI thread after the control is gone. Disposed controls
            // are skipped, and other calls are marshalled to the UI thread before any control is
            // touched.
            if (IsDisposed)
            {
                return;
            }
            else if (InvokeRequired)
            {
                // The same sender and e are captured, and the method runs again on the UI thread.
                // There InvokeRequired is false, so the call goes on to the updates.
                BeginInvoke(new MethodInvoker(() => OnValueUpdated<T>(sender, e)));
                return;
            }

            decimal paramValue;
            // Infinity and NaN have no decimal representation, and the conversion can still throw
            // on values out of decimal range. In both cases 0 is used instead.
            if (Double.IsInfinity((double)e.ScaledValue) || Double.IsNaN((double)e.ScaledValue))
            {
                paramValue = 0;
            }
            else
            {
                try
                {
                    paramValue = (decimal)e.ScaledValue;
                }
                catch (Exception)
                {
                    paramValue = 0;
                }
            }

            //Check against each currently observed index / subindex
            switch (e.Multiplexer.Index)
            {
                // Decoded the same way as in InitInertiaMeasurementParams, so the radio pairs
                // follow the drive's bits 0 and 1.
                case 0x20A2:
                    OptionWord options = new OptionWord();
                    // The option word is handled as a ushort event. With another type argument,
                    // the 'as' cast gives null and this line throws.
                    ushort value = (e as ODEventArgs<ushort>).Value;
                    options.ReadODValue(value);

                    rb_Positive.Checked = !options[0];
                    rb_Negative.Checked = !rb_Positive.Checked;
                    rb_ReturnYe.Checked = options[1];
                    rb_ReturnNo.Checked = !rb_ReturnYe.Checked;
                    break;

                // The torque limit is matched by index only, because appTorqueLimitMux has no
                // subindex.
                case 0x2053:
                    try
                    {
                        // The torque limit goes through ReverseScaleTorque instead of paramValue,
                        // because the drive stores it as per-thousand of rated torque rather than
                        // mNm.
                        nu_AppTorqueLimit.Value = Math.Max(Math.Min(nu_AppTorqueLimit.Maximum, (decimal)ReverseScaleTorque(((e as ODEventArgs<ushort>).Value))), nu_AppTorqueLimit.Minimum);
                    }
                    catch (Exception)
                    {
                        // The designer leaves this control's Minimum at its default of 0, so 0 is
                        // in range and the fallback assignment does not throw.
                        nu_AppTorqueLimit.Value =0;
                    }
                    break;

                // Uses the converted paramValue, so infinite, NaN or out-of-range values arrive
                // here as 0 and are then clamped.
                case 0x20A5://maxMeasVelocityMux
                    try
                    {
                        nu_maxInertiaMeasVelocity.Value = Math.Max(Math.Min(nu_maxInertiaMeasVelocity.Maximum, paramValue), nu_maxInertiaMeasVelocity.Minimum);

                    }
                    catch (Exception)
                    {
                        // 0 lies between this control's Minimum and Maximum, so the fallback
                        // assignment itself cannot throw.
                        nu_maxInertiaMeasVelocity.Value = 0;
                    }
                    break;

                case 0x20A4:
                    // Subindex 1 goes to the minimum control and subindex 2 to the maximum. Any
                    // other subindex under this index is ignored.
                    if (e.Multiplexer.Subindex == 1)//minPositionLimitMux
                    {
                        try
                        {
                            nu_PositionLimitMin.Value = Math.Max(Math.Min(nu_PositionLimitMin.Maximum, paramValue), nu_PositionLimitMin.Minimum);

                        }
                        catch (Exception)
                        {
                            // The position controls range from a large negative value to a large
                            // positive one, so 0 is always accepted.
                            nu_PositionLimitMin.Value = 0;
                        }
                    }
                    else if (e.Multiplexer.Subindex == 2)//maxPositionLimitMux
                    {
                        try
                        {
                            nu_PositionLimitMax.Value = Math.Max(Math.Min(nu_PositionLimitMax.Maximum, paramValue), nu_PositionLimitMax.Minimum);

                        }
                        catch (Exception)
                        {
                            nu_PositionLimitMax.Value = 0;
                        }
                    }
                    break;
            }
        }

        public InertiaMeasurementControl()
        {
            // Builds the controls and wires the Load and Leave handlers and the option, run, abort
            // and save buttons.
            InitializeComponent();
        }

        private void btn_Options_Click(object sender, EventArgs e)
        {
            // Index 1 is the Options page, the second page added to tc_InertiaMeasurement.
            tc_InertiaMeasurement.SelectedIndex = 1;
        }

        private void btn_abort_Click(object sender, EventArgs e)
        {
            // Save is disabled before aborting, so results from the interrupted run cannot be
            // stored.
            btn_Save.Enabled = false;
            AbortCommissioning();
        }

        /// <summary>
        /// Fills the Results tab once the run has ended, picking the success or error branch from
        /// status word bits 10 and 13.
        /// </summary>
        protected override void OnMeasurementCompletedSpec(DriveControlDs402 driveControl)
        {
            ushort status;
            string infotext1 = string.Empty;
            // The status is read before the result bits are checked, so the message is shown in
            // both the success and the error branch. If the read fails, status is left at 0 and
            // the message is empty.
            Device.ReadSync(inertiaStatusMux, out status);
            // ErrorCode(0) returns an empty string, so a failed read or a status of 0 leaves
            // tb_StatusMessage blank.
            string message = ErrorCode(status);

            // Bit 10 is checked first, so if both bits are set the results are shown. If neither
            // is set, the result boxes keep their previous text.
            if (driveControl.CurrentStatusWord[10])
            {
                // Read once and reused for both the log line and the text box, so the two always
                // show the same value.
                float inertia = MeasuredInertia;

                infotext1 = "Measurement is finished and can be displayed";

                // Also writes the inertia to the output window, prefixed with the device's text
                // form.
                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, $@"{Device.ToString()}: Inertia measured: {inertia} kg*m²");
                // Invariant culture keeps the decimal point fixed regardless of the Windows
                // locale. Inertia gets five decimals because values in kg m² are usually small.
                tb_EstimatedInertia.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00000}", inertia);
                tb_EstimatedFriction.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00}", MeasuredFriction);
                tb_InertiaError.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00}", MeasuredInertiaRelativeError);
                tb_FrictionError.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00}", MeasuredFrictionRelError);


                // Appended without a leading newline, unlike the error text, so it follows
                // straight on from the label's current text.
                InfoLabel.Text +=  infotext1;
                // Save becomes available only here, after a run that reported results.
                btn_Save.Enabled = true;
            }
            else if (driveControl.CurrentStatusWord[13])
            {
                // The leading newline puts the error note on its own line below the existing info
                // text.
                infotext1 = "\nError occurred during measurement.";
                tb_EstimatedInertia.Text = "Not Available.";
                tb_EstimatedFriction.Text = "Not Available.";
                tb_InertiaError.Text = "Not Available.";
                tb_FrictionError.Text = "Not Available.";

                InfoLabel.Text += infotext1;
                // Keeps Save disabled so a failed run cannot be stored.
                btn_Save.Enabled = false;
            }

            // Set after both branches, and also when neither bit is set, so the status text always
            // reflects the latest read.
            tb_StatusMessage.Text = message;
            // Index 2 is the Results page, the third page added to the tab control.
            tc_InertiaMeasurement.SelectedIndex = 2;
        }

        /// <summary>
        /// Wired to Load in InitializeComponent. Abort starts out disabled and the Run button stays
        /// enabled.
        /// </summary>
        private void InertiaMeasurementControl_Load(object sender, EventArgs e)
        {
            InitInertiaMeasurementParams();
            btn_abort.Enabled = false;
        }

        /// <summary>
        /// Removes only a listener built for the torque limit index. The other four registrations
        /// stay until the parent form closes.
        /// </summary>
        private void InertiaMeasurementControl_Leave(object sender, EventArgs e)
        {
            Device.RemoveEventListener(new ODMultiplexer(0x2053), this);
        }

        /// <summary>
        /// Maps the drive's inertia status word to text. 0 means no message. 0xFFFF means a run is
        /// in progress. 0xFFFE means results were stored. Any other unlisted code is reported with
        /// its number.
        /// </summary>
        private string ErrorCode(ushort code)
        {
            string errormessage;
            // Codes 1 to 9 and 100 to 107 have their own texts, and some of them share a sentence:
            // 2, 3 and 5, and also 4 and 9.
            switch (code)
            {
                case 0:
                    errormessage = string.Empty;
                    break;
                case 1:
                    // Each numbered message starts with its code, so the status box shows both the
                    // number and its meaning.
                    errormessage = code.ToString() + ": Maximum number of measurements exceeded.";
                    break;
                case 2:
                    errormessage = code.ToString() + ": It is not possible to calculate an inertia from the performed measurements.";
                    break;
                case 3:
                    errormessage = code.ToString() + ": It is not possible to calculate an inertia from the performed measurements.";
                    break;
                case 4:
                    errormessage = code.ToString() + ": It is not possible to measure the inertia because of a too low configured measurement velocity.";
                    break;
                case 5:
                    errormessage = code.ToString() + ": It is not possible to calculate an inertia from the performed measurements.";
                    break;
                case 6:
                    errormessage = code.ToString() + ": It is not allowed to change the direction during the measurement.";
                    break;
                case 7:
                    errormessage = code.ToString() + ": The initial position is not within the inertia position limits. Position the motor in a valid position before running the inertia measurement.";
                    break;
                case 8:
                    errormessage = code.ToString() + ": It is not possible to measure the inertia within the configured inertia position limits.";
                    break;
                case 9:
                    errormessage = code.ToString() + ": It is not possible to measure the inertia because of a too low configured measurement velocity.";
                    break;
                case 100:
                    errormessage = code.ToString() + ": Required measurement velocity was not reached. Torque may be limited by application, or rotor shaft may be blocked.";
                    break;
                case 101:
                    errormessage = code.ToString() + ": Speed is limited by application. Valid measurements require a higher speed limit.";
                    break;
                case 102:
                    errormessage = code.ToString() + ": Initial position is not within the specified limits.";
                    break;
                case 103:
                    errormessage = code.ToString() + ": Measurement has been aborted.";
                    break;
                case 104:
                    errormessage = code.ToString() + ": Provided position range for measurement is too small.";
                    break;
                case 105:
                    errormessage = code.ToString() + ": Indicated position limits are outside the valid numerical range.";
                    break;
                case 106:
                    errormessage = code.ToString() + ": Indicated maximum position limit is lower than minimum limit.";
                    break;
                case 107:
                    errormessage = code.ToString() + ": Output voltage limit reached during measurement. Motor parameters may be wrong, input voltage too low or measurement velocity too high.";
                    break;
                // The two highest ushort values are status states rather than errors, so their
                // texts carry no code prefix.
                case 0xFFFF:
                    errormessage = "Inertia measurement in progress.";
                    break;
                case 0xFFFE:
                    errormessage = "Measured values stored successfully .";
                    break;
                default:
                    // Unlisted codes still produce a message and never an empty string, so they
                    // remain visible in the status box.
                    errormessage = "Unknown error code: " + code.ToString();
                    break;           

            }
            return errormessage;
        }

        /// <summary>
        /// Returns a fixed text instead of a code when the status cannot be read, so callers always
        /// get a displayable string.
        /// </summary>
        protected override string ErrorCode(DriveControlDs402 driveControl)
        {
            ushort status;
            // This overload reads the same status object as OnMeasurementCompletedSpec, and a
            // non-zero ReadSync result takes the fixed-text branch.
            if (Device.ReadSync(inertiaStatusMux, out status) == 0)
            {
                return ErrorCode(status);
            }
            else
            {
                return "The error code could not be obtained from the drive.";
            }
        }

        private void ex()
        {
            tb_StatusMessage.Text = ErrorCode(DriveControlDs402.GetDriveControl(Device));
        }

        /// <summary>
        /// Reached only after a successful run has enabled the button. Running or aborting disables
        /// it again.
        /// </summary>
        private void btn_Save_Click(object sender, EventArgs e)
        {

            // Built fresh, so bits 0 and 1 are written as 0 regardless of the radio buttons.
            OptionWord saveIWord = new OptionWord();
            // Only bit 2 is set, so the direction and reversal bits are written as 0 along with
            // the store request.
            saveIWord[2] = true;
            // The store request is written with a blocking call before the status is queued for
            // display.
            Device.WriteSync(optionWordMux, saveIWord.ToODValue());
            // The status is read after the store write has completed, so it can report the stored
            // state (0xFFFE).
            this.BeginInvoke(new MethodInvoker(() => tb_StatusMessage.Text = ErrorCode(DriveControlDs402.GetDriveControl(Device))));
            // The controlword is cleared after the store.
            Device.WriteSync(CommissioningUtil.controlWordMux, 0x0);
        }

        /// <summary>
        /// Wired to the Go to Options button on the Parameters page. Index 1 is the Options page.
        /// </summary>
        private void btn_options_Click(object sender, EventArgs e)
        {
            tc_InertiaMeasurement.SelectedIndex = 1;
        }

        private void btn_run_Click(object sender, EventArgs e)
        {
            // Save is disabled first, so an earlier run's results cannot be stored once a new
            // start has been attempted, even if validation fails.
            btn_Save.Enabled = false;  //Disable Save Button when Starting Measurement

            // Zero velocity or zero torque limit is rejected before anything is written to the
            // drive. The same rule is applied again in SetCommissioningParameters.
            if(nu_maxInertiaMeasVelocity.Value == 0)
            {
                MessageBox.Show("The maximum measurement velocity cannot be 0. Please enter a valid value.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (nu_AppTorqueLimit.Value == 0)
            {
                MessageBox.Show("The application torque limit cannot be 0. Please enter a valid value.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }



            //Get max. torque limit            
            double maxTorqueLimit_Nm = 0;
            ushort maxTorqueLimit;
            // A ReadSync result of 0 means the raw per-thousand value is valid. The (short) cast
            // picks the signed ReverseScaleTorque overload.
            if (Device.ReadSync(maxTorqueLimitMux, out maxTorqueLimit) == 0)
            {
                // The maximum torque is converted from per-thousand of rated torque to mNm. If the
                // read fails or gives 0, the application limit is used as a fallback.
                maxTorqueLimit_Nm = ReverseScaleTorque((short)maxTorqueLimit);
            }

            if (maxTorqueLimit_Nm == 0)
            {
                // For example, a failed read leaves 0, so the field's value, such as 1500 mNm, is
                // used.
                maxTorqueLimit_Nm = (double)nu_AppTorqueLimit.Value;
            }

            // Hands control to the base class's sequence, which uses the CommissioningControl
            // overrides in this class.
            RunCommissioning();

        }

        /// <summary>
        /// This is the handler wired to the Abort button in InitializeComponent. Like
        /// btn_abort_Click it disables Save before aborting.
        /// </summary>
        private void btn_abort_Click_1(object sender, EventArgs e)
        {
            btn_Save.Enabled = false;
            AbortCommissioning();
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is created in InitializeComponent and holds the tooltip, so the tooltip
            // is disposed along with the container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Called in every case, so the base class and the child controls are disposed even
            // when components is null.
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            lblMeasuredInertiaUnit = new Label();
            lbl_inertiaMaxMeasVelUnit = new Label();
            lblMaxMeasVelocity = new Label();
            nu_maxInertiaMeasVelocity = new NumericUpDown();
            lbl_info = new Label();
            lbl_AppTorqueLimitUnit = new Label();
            lblAppTorqueLimit = new Label();
            nu_AppTorqueLimit = new NumericUpDown();
            tc_InertiaMeasurement = new TabControl();
            tp_Parameters = new TabPage();
            label3 = new Label();
            lbl_PositionLimitMin = new Label();
            lblMax = new Label();
            lblMin = new Label();
            lblPositionLimit = new Label();
            nu_PositionLimitMax = new NumericUpDown();
            nu_PositionLimitMin = new NumericUpDown();
            btn_options = new Button();
            tp_Options = new TabPage();
            gb_ReturnToInit = new GroupBox();
            groupBox3 = new GroupBox();
            radioButton3 = new RadioButton();
            radioButton4 = new RadioButton();
            rb_ReturnNo = new RadioButton();
            rb_ReturnYe = new RadioButton();
            gp_Direction = new GroupBox();
            groupBox1 = new GroupBox();
            radioButton1 = new RadioButton();
            radioButton2 = new RadioButton();
            rb_Negative = new RadioButton();
            rb_Positive = new RadioButton();
            btn_run = new Button();
            btn_abort = new Button();
            tp_Results = new TabPage();
            tb_StatusMessage = new TextBox();
            lblInertiaUnit = new Label();
            tb_FrictionError = new TextBox();
            tb_InertiaError = new TextBox();
            lblFriction = new Label();
            tb_EstimatedFriction = new TextBox();
            tb_EstimatedInertia = new TextBox();
            lblError = new Label();
            lblEstimate = new Label();
            lblInertia = new Label();
            btn_Save = new Button();
            tt_ReturnYes = new ToolTip(components);
            ((System.ComponentModel.ISupportInitialize)nu_maxInertiaMeasVelocity).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nu_AppTorqueLimit).BeginInit();
            tc_InertiaMeasurement.SuspendLayout();
            tp_Parameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nu_PositionLimitMax).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nu_PositionLimitMin).BeginInit();
            tp_Options.SuspendLayout();
            gb_ReturnToInit.SuspendLayout();
            groupBox3.SuspendLayout();
            gp_Direction.SuspendLayout();
            groupBox1.SuspendLayout();
            tp_Results.SuspendLayout();
            SuspendLayout();
            // 
            // lblMeasuredInertiaUnit
            // 
            lblMeasuredInertiaUnit.AutoSize = true;
            lblMeasuredInertiaUnit.Location = new System.Drawing.Point(302, 244);
            lblMeasuredInertiaUnit.Name = "lblMeasuredInertiaUnit";
            lblMeasuredInertiaUnit.Size = new System.Drawing.Size(33, 13);
            lblMeasuredInertiaUnit.TabIndex = 65;
            lblMeasuredInertiaUnit.Text = "kg m²";
            lblMeasuredInertiaUnit.Visible = false;
            // 
            // lbl_inertiaMaxMeasVelUnit
            // 
            lbl_inertiaMaxMeasVelUnit.AutoSize = true;
            lbl_inertiaMaxMeasVelUnit.Location = new System.Drawing.Point(315, 16);
            lbl_inertiaMaxMeasVelUnit.Name = "lbl_inertiaMaxMeasVelUnit";
            lbl_inertiaMaxMeasVelUnit.Size = new System.Drawing.Size(24, 13);
            lbl_inertiaMaxMeasVelUnit.TabIndex = 63;
            lbl_inertiaMaxMeasVelUnit.Text = "rpm";
            // 
            // lblMaxMeasVelocity
            // 
            lblMaxMeasVelocity.AutoSize = true;
            lblMaxMeasVelocity.Location = new System.Drawing.Point(15, 16);
            lblMaxMeasVelocity.Name = "lblMaxMeasVelocity";
            lblMaxMeasVelocity.Size = new System.Drawing.Size(135, 13);
            lblMaxMeasVelocity.TabIndex = 61;
            lblMaxMeasVelocity.Text = "Max. measurement velocity";
            // 
            // nu_maxInertiaMeasVelocity
            // 
            nu_maxInertiaMeasVelocity.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            nu_maxInertiaMeasVelocity.Location = new System.Drawing.Point(203, 14);
            nu_maxInertiaMeasVelocity.Maximum = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            nu_maxInertiaMeasVelocity.Name = "nu_maxInertiaMeasVelocity";
            nu_maxInertiaMeasVelocity.Size = new System.Drawing.Size(102, 20);
            nu_maxInertiaMeasVelocity.TabIndex = 59;
            // 
            // lbl_info
            // 
            lbl_info.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lbl_info.Location = new System.Drawing.Point(2, 0);
            lbl_info.Name = "lbl_info";
            lbl_info.Size = new System.Drawing.Size(368, 55);
            lbl_info.TabIndex = 66;
            lbl_info.Text = "INFO TEXT";
            lbl_info.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_AppTorqueLimitUnit
            // 
            lbl_AppTorqueLimitUnit.AutoSize = true;
            lbl_AppTorqueLimitUnit.Location = new System.Drawing.Point(308, 41);
            lbl_AppTorqueLimitUnit.Name = "lbl_AppTorqueLimitUnit";
            lbl_AppTorqueLimitUnit.Size = new System.Drawing.Size(31, 13);
            lbl_AppTorqueLimitUnit.TabIndex = 69;
            lbl_AppTorqueLimitUnit.Text = "mNm";
            // 
            // lblAppTorqueLimit
            // 
            lblAppTorqueLimit.AutoSize = true;
            lblAppTorqueLimit.Location = new System.Drawing.Point(15, 41);
            lblAppTorqueLimit.Name = "lblAppTorqueLimit";
            lblAppTorqueLimit.Size = new System.Drawing.Size(112, 13);
            lblAppTorqueLimit.TabIndex = 68;
            lblAppTorqueLimit.Text = "Application torque limit";
            // 
            // nu_AppTorqueLimit
            // 
            nu_AppTorqueLimit.DecimalPlaces = 2;
            nu_AppTorqueLimit.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            nu_AppTorqueLimit.Location = new System.Drawing.Point(204, 39);
            nu_AppTorqueLimit.Maximum = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            nu_AppTorqueLimit.Name = "nu_AppTorqueLimit";
            nu_AppTorqueLimit.Size = new System.Drawing.Size(98, 20);
            nu_AppTorqueLimit.TabIndex = 67;
            // 
            // tc_InertiaMeasurement
            // 
            tc_InertiaMeasurement.Controls.Add(tp_Parameters);
            tc_InertiaMeasurement.Controls.Add(tp_Options);
            tc_InertiaMeasurement.Controls.Add(tp_Results);
            tc_InertiaMeasurement.Location = new System.Drawing.Point(1, 55);
            tc_InertiaMeasurement.Name = "tc_InertiaMeasurement";
            tc_InertiaMeasurement.SelectedIndex = 0;
            tc_InertiaMeasurement.Size = new System.Drawing.Size(376, 219);
            tc_InertiaMeasurement.TabIndex = 70;
            // 
            // tp_Parameters
            // 
            tp_Parameters.BackColor = System.Drawing.SystemColors.Control;
            tp_Parameters.Controls.Add(label3);
            tp_Parameters.Controls.Add(lbl_PositionLimitMin);
            tp_Parameters.Controls.Add(lblMax);
            tp_Parameters.Controls.Add(lblMin);
            tp_Parameters.Controls.Add(lblPositionLimit);
            tp_Parameters.Controls.Add(nu_PositionLimitMax);
            tp_Parameters.Controls.Add(nu_PositionLimitMin);
            tp_Parameters.Controls.Add(btn_options);
            tp_Parameters.Controls.Add(lbl_AppTorqueLimitUnit);
            tp_Parameters.Controls.Add(lblAppTorqueLimit);
            tp_Parameters.Controls.Add(lblMaxMeasVelocity);
            tp_Parameters.Controls.Add(lbl_inertiaMaxMeasVelUnit);
            tp_Parameters.Controls.Add(nu_AppTorqueLimit);
            tp_Parameters.Controls.Add(nu_maxInertiaMeasVelocity);
            tp_Parameters.Location = new System.Drawing.Point(4, 22);
            tp_Parameters.Name = "tp_Parameters";
            tp_Parameters.Padding = new Padding(3);
            tp_Parameters.Size = new System.Drawing.Size(368, 193);
            tp_Parameters.TabIndex = 0;
            tp_Parameters.Text = "Parameters";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(312, 103);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(25, 13);
            label3.TabIndex = 76;
            label3.Text = "deg";
            // 
            // lbl_PositionLimitMin
            // 
            lbl_PositionLimitMin.AutoSize = true;
            lbl_PositionLimitMin.Location = new System.Drawing.Point(312, 81);
            lbl_PositionLimitMin.Name = "lbl_PositionLimitMin";
            lbl_PositionLimitMin.Size = new System.Drawing.Size(25, 13);
            lbl_PositionLimitMin.TabIndex = 75;
            lbl_PositionLimitMin.Text = "deg";
            // 
            // lblMax
            // 
            lblMax.AutoSize = true;
            lblMax.Location = new System.Drawing.Point(162, 103);
            lblMax.Name = "lblMax";
            lblMax.Size = new System.Drawing.Size(27, 13);
            lblMax.TabIndex = 74;
            lblMax.Text = "Max";
            // 
            // lblMin
            // 
            lblMin.AutoSize = true;
            lblMin.Location = new System.Drawing.Point(162, 81);
            lblMin.Name = "lblMin";
            lblMin.Size = new System.Drawing.Size(24, 13);
            lblMin.TabIndex = 73;
            lblMin.Text = "Min";
            // 
            // lblPositionLimit
            // 
            lblPositionLimit.AutoSize = true;
            lblPositionLimit.Location = new System.Drawing.Point(15, 81);
            lblPositionLimit.Name = "lblPositionLimit";
            lblPositionLimit.Size = new System.Drawing.Size(68, 13);
            lblPositionLimit.TabIndex = 72;
            lblPositionLimit.Text = "Position Limit";
            // 
            // nu_PositionLimitMax
            // 
            nu_PositionLimitMax.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            nu_PositionLimitMax.Location = new System.Drawing.Point(203, 101);
            nu_PositionLimitMax.Maximum = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            nu_PositionLimitMax.Minimum = new decimal(new int[] {
            1410065407,
            2,
            0,
            int.MinValue});
            nu_PositionLimitMax.Name = "nu_PositionLimitMax";
            nu_PositionLimitMax.Size = new System.Drawing.Size(99, 20);
            nu_PositionLimitMax.TabIndex = 71;
            // 
            // nu_PositionLimitMin
            // 
            nu_PositionLimitMin.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            nu_PositionLimitMin.Location = new System.Drawing.Point(204, 79);
            nu_PositionLimitMin.Maximum = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            nu_PositionLimitMin.Minimum = new decimal(new int[] {
            1410065407,
            2,
            0,
            int.MinValue});
            nu_PositionLimitMin.Name = "nu_PositionLimitMin";
            nu_PositionLimitMin.Size = new System.Drawing.Size(98, 20);
            nu_PositionLimitMin.TabIndex = 70;
            // 
            // btn_options
            // 
            btn_options.Location = new System.Drawing.Point(134, 144);
            btn_options.Name = "btn_options";
            btn_options.Size = new System.Drawing.Size(111, 39);
            btn_options.TabIndex = 55;
            btn_options.Text = "Go to Options";
            btn_options.UseVisualStyleBackColor = true;
            btn_options.Click += new System.EventHandler(btn_options_Click);
            // 
            // tp_Options
            // 
            tp_Options.BackColor = System.Drawing.SystemColors.Control;
            tp_Options.Controls.Add(gb_ReturnToInit);
            tp_Options.Controls.Add(gp_Direction);
            tp_Options.Controls.Add(btn_run);
            tp_Options.Controls.Add(btn_abort);
            tp_Options.Location = new System.Drawing.Point(4, 22);
            tp_Options.Name = "tp_Options";
            tp_Options.Padding = new Padding(3);
            tp_Options.Size = new System.Drawing.Size(368, 193);
            tp_Options.TabIndex = 3;
            tp_Options.Text = "Options";
            // 
            // gb_ReturnToInit
            // 
            gb_ReturnToInit.Controls.Add(groupBox3);
            gb_ReturnToInit.Controls.Add(rb_ReturnNo);
            gb_ReturnToInit.Controls.Add(rb_ReturnYe);
            gb_ReturnToInit.Location = new System.Drawing.Point(183, 6);
            gb_ReturnToInit.Name = "gb_ReturnToInit";
            gb_ReturnToInit.Size = new System.Drawing.Size(176, 132);
            gb_ReturnToInit.TabIndex = 62;
            gb_ReturnToInit.TabStop = false;
            gb_ReturnToInit.Text = "Reversal allowed";
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(radioButton3);
            groupBox3.Controls.Add(radioButton4);
            groupBox3.Location = new System.Drawing.Point(174, 0);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(188, 132);
            groupBox3.TabIndex = 61;
            groupBox3.TabStop = false;
            groupBox3.Text = "Direction";
            // 
            // radioButton3
            // 
            radioButton3.AutoSize = true;
            radioButton3.Location = new System.Drawing.Point(17, 74);
            radioButton3.Name = "radioButton3";
            radioButton3.Size = new System.Drawing.Size(68, 17);
            radioButton3.TabIndex = 60;
            radioButton3.TabStop = true;
            radioButton3.Text = "Negative";
            radioButton3.UseVisualStyleBackColor = true;
            // 
            // radioButton4
            // 
            radioButton4.AutoSize = true;
            radioButton4.Location = new System.Drawing.Point(17, 36);
            radioButton4.Name = "radioButton4";
            radioButton4.Size = new System.Drawing.Size(62, 17);
            radioButton4.TabIndex = 59;
            radioButton4.TabStop = true;
            radioButton4.Text = "Positive";
            radioButton4.UseVisualStyleBackColor = true;
            // 
            // rb_ReturnNo
            // 
            rb_ReturnNo.AutoSize = true;
            rb_ReturnNo.Location = new System.Drawing.Point(17, 74);
            rb_ReturnNo.Name = "rb_ReturnNo";
            rb_ReturnNo.Size = new System.Drawing.Size(39, 17);
            rb_ReturnNo.TabIndex = 60;
            rb_ReturnNo.Text = "No";
            rb_ReturnNo.UseVisualStyleBackColor = true;
            // 
            // rb_ReturnYe
            // 
            rb_ReturnYe.AutoSize = true;
            rb_ReturnYe.Checked = true;
            rb_ReturnYe.Location = new System.Drawing.Point(17, 36);
            rb_ReturnYe.Name = "rb_ReturnYe";
            rb_ReturnYe.Size = new System.Drawing.Size(43, 17);
            rb_ReturnYe.TabIndex = 59;
            rb_ReturnYe.TabStop = true;
            rb_ReturnYe.Text = "Yes";
            tt_ReturnYes.SetToolTip(rb_ReturnYe, "Return to initial position after each acceleration ramp");
            rb_ReturnYe.UseVisualStyleBackColor = true;
            // 
            // gp_Direction
            // 
            gp_Direction.Controls.Add(groupBox1);
            gp_Direction.Controls.Add(rb_Negative);
            gp_Direction.Controls.Add(rb_Positive);
            gp_Direction.Location = new System.Drawing.Point(3, 6);
            gp_Direction.Name = "gp_Direction";
            gp_Direction.Size = new System.Drawing.Size(174, 132);
            gp_Direction.TabIndex = 60;
            gp_Direction.TabStop = false;
            gp_Direction.Text = "Direction";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(radioButton1);
            groupBox1.Controls.Add(radioButton2);
            groupBox1.Location = new System.Drawing.Point(174, 0);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(188, 132);
            groupBox1.TabIndex = 61;
            groupBox1.TabStop = false;
            groupBox1.Text = "Direction";
            // 
            // radioButton1
            // 
            radioButton1.AutoSize = true;
            radioButton1.Location = new System.Drawing.Point(17, 74);
            radioButton1.Name = "radioButton1";
            radioButton1.Size = new System.Drawing.Size(68, 17);
            radioButton1.TabIndex = 60;
            radioButton1.TabStop = true;
            radioButton1.Text = "Negative";
            radioButton1.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            radioButton2.AutoSize = true;
            radioButton2.Location = new System.Drawing.Point(17, 36);
            radioButton2.Name = "radioButton2";
            radioButton2.Size = new System.Drawing.Size(62, 17);
            radioButton2.TabIndex = 59;
            radioButton2.TabStop = true;
            radioButton2.Text = "Positive";
            radioButton2.UseVisualStyleBackColor = true;
            // 
            // rb_Negative
            // 
            rb_Negative.AutoSize = true;
            rb_Negative.Location = new System.Drawing.Point(17, 74);
            rb_Negative.Name = "rb_Negative";
            rb_Negative.Size = new System.Drawing.Size(68, 17);
            rb_Negative.TabIndex = 60;
            rb_Negative.Text = "Negative";
            rb_Negative.UseVisualStyleBackColor = true;
            // 
            // rb_Positive
            // 
            rb_Positive.AutoSize = true;
            rb_Positive.Checked = true;
            rb_Positive.Location = new System.Drawing.Point(17, 36);
            rb_Positive.Name = "rb_Positive";
            rb_Positive.Size = new System.Drawing.Size(62, 17);
            rb_Positive.TabIndex = 59;
            rb_Positive.TabStop = true;
            rb_Positive.Text = "Positive";
            rb_Positive.UseVisualStyleBackColor = true;
            // 
            // btn_run
            // 
            btn_run.Location = new System.Drawing.Point(39, 144);
            btn_run.Name = "btn_run";
            btn_run.Size = new System.Drawing.Size(111, 39);
            btn_run.TabIndex = 55;
            btn_run.Text = "Start measurement";
            btn_run.UseVisualStyleBackColor = true;
            btn_run.Click += new System.EventHandler(btn_run_Click);
            // 
            // btn_abort
            // 
            btn_abort.Location = new System.Drawing.Point(229, 144);
            btn_abort.Name = "btn_abort";
            btn_abort.Size = new System.Drawing.Size(111, 39);
            btn_abort.TabIndex = 58;
            btn_abort.Text = "Abort measurement";
            btn_abort.UseVisualStyleBackColor = true;
            btn_abort.Click += new System.EventHandler(btn_abort_Click_1);
            // 
            // tp_Results
            // 
            tp_Results.BackColor = System.Drawing.SystemColors.Control;
            tp_Results.Controls.Add(tb_StatusMessage);
            tp_Results.Controls.Add(lblInertiaUnit);
            tp_Results.Controls.Add(tb_FrictionError);
            tp_Results.Controls.Add(tb_InertiaError);
            tp_Results.Controls.Add(lblFriction);
            tp_Results.Controls.Add(tb_EstimatedFriction);
            tp_Results.Controls.Add(tb_EstimatedInertia);
            tp_Results.Controls.Add(lblError);
            tp_Results.Controls.Add(lblEstimate);
            tp_Results.Controls.Add(lblInertia);
            tp_Results.Controls.Add(btn_Save);
            tp_Results.Location = new System.Drawing.Point(4, 22);
            tp_Results.Name = "tp_Results";
            tp_Results.Padding = new Padding(3);
            tp_Results.Size = new System.Drawing.Size(368, 193);
            tp_Results.TabIndex = 1;
            tp_Results.Text = "Results";
            // 
            // tb_StatusMessage
            // 
            tb_StatusMessage.BackColor = System.Drawing.SystemColors.Control;
            tb_StatusMessage.BorderStyle = BorderStyle.None;
            tb_StatusMessage.Location = new System.Drawing.Point(31, 112);
            tb_StatusMessage.Multiline = true;
            tb_StatusMessage.Name = "tb_StatusMessage";
            tb_StatusMessage.Size = new System.Drawing.Size(322, 34);
            tb_StatusMessage.TabIndex = 73;
            // 
            // lblInertiaUnit
            // 
            lblInertiaUnit.AutoSize = true;
            lblInertiaUnit.Location = new System.Drawing.Point(62, 46);
            lblInertiaUnit.Name = "lblInertiaUnit";
            lblInertiaUnit.Size = new System.Drawing.Size(48, 13);
            lblInertiaUnit.TabIndex = 71;
            lblInertiaUnit.Text = "( kg m2 )";
            // 
            // tb_FrictionError
            // 
            tb_FrictionError.BackColor = System.Drawing.SystemColors.Control;
            tb_FrictionError.Location = new System.Drawing.Point(266, 79);
            tb_FrictionError.Name = "tb_FrictionError";
            tb_FrictionError.Size = new System.Drawing.Size(71, 20);
            tb_FrictionError.TabIndex = 70;
            tb_FrictionError.TextAlign = HorizontalAlignment.Center;
            // 
            // tb_InertiaError
            // 
            tb_InertiaError.BackColor = System.Drawing.SystemColors.Control;
            tb_InertiaError.Location = new System.Drawing.Point(266, 43);
            tb_InertiaError.Name = "tb_InertiaError";
            tb_InertiaError.Size = new System.Drawing.Size(71, 20);
            tb_InertiaError.TabIndex = 69;
            tb_InertiaError.TextAlign = HorizontalAlignment.Center;
            // 
            // lblFriction
            // 
            lblFriction.AutoSize = true;
            lblFriction.Location = new System.Drawing.Point(28, 82);
            lblFriction.Name = "lblFriction";
            lblFriction.Size = new System.Drawing.Size(80, 13);
            lblFriction.TabIndex = 68;
            lblFriction.Text = "Friction  ( mNm)";
            // 
            // tb_EstimatedFriction
            // 
            tb_EstimatedFriction.BackColor = System.Drawing.SystemColors.Control;
            tb_EstimatedFriction.Location = new System.Drawing.Point(139, 79);
            tb_EstimatedFriction.Name = "tb_EstimatedFriction";
            tb_EstimatedFriction.Size = new System.Drawing.Size(88, 20);
            tb_EstimatedFriction.TabIndex = 67;
            tb_EstimatedFriction.TextAlign = HorizontalAlignment.Center;
            // 
            // tb_EstimatedInertia
            // 
            tb_EstimatedInertia.BackColor = System.Drawing.SystemColors.Control;
            tb_EstimatedInertia.Location = new System.Drawing.Point(139, 43);
            tb_EstimatedInertia.Name = "tb_EstimatedInertia";
            tb_EstimatedInertia.Size = new System.Drawing.Size(88, 20);
            tb_EstimatedInertia.TabIndex = 66;
            tb_EstimatedInertia.TextAlign = HorizontalAlignment.Center;
            // 
            // lblError
            // 
            lblError.AutoSize = true;
            lblError.Location = new System.Drawing.Point(259, 15);
            lblError.Name = "lblError";
            lblError.Size = new System.Drawing.Size(94, 13);
            lblError.TabIndex = 65;
            lblError.Text = "Relative Error ( % )";
            // 
            // lblEstimate
            // 
            lblEstimate.AutoSize = true;
            lblEstimate.Location = new System.Drawing.Point(141, 15);
            lblEstimate.Name = "lblEstimate";
            lblEstimate.Size = new System.Drawing.Size(82, 13);
            lblEstimate.TabIndex = 64;
            lblEstimate.Text = "Measured result";
            // 
            // lblInertia
            // 
            lblInertia.AutoSize = true;
            lblInertia.Location = new System.Drawing.Point(28, 46);
            lblInertia.Name = "lblInertia";
            lblInertia.Size = new System.Drawing.Size(36, 13);
            lblInertia.TabIndex = 63;
            lblInertia.Text = "Inertia";
            // 
            // btn_Save
            // 
            btn_Save.Location = new System.Drawing.Point(135, 153);
            btn_Save.Name = "btn_Save";
            btn_Save.Size = new System.Drawing.Size(101, 33);
            btn_Save.TabIndex = 58;
            btn_Save.Text = "Save results";
            btn_Save.UseVisualStyleBackColor = true;
            btn_Save.Click += new System.EventHandler(btn_Save_Click);
            // 
            // InertiaMeasurementControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tc_InertiaMeasurement);
            Controls.Add(lbl_info);
            Controls.Add(lblMeasuredInertiaUnit);
            Name = "InertiaMeasurementControl";
            Size = new System.Drawing.Size(380, 280);
            Load += new System.EventHandler(InertiaMeasurementControl_Load);
            Leave += new System.EventHandler(InertiaMeasurementControl_Leave);
            ((System.ComponentModel.ISupportInitialize)nu_maxInertiaMeasVelocity).EndInit();
            ((System.ComponentModel.ISupportInitialize)nu_AppTorqueLimit).EndInit();
            tc_InertiaMeasurement.ResumeLayout(false);
            tp_Parameters.ResumeLayout(false);
            tp_Parameters.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nu_PositionLimitMax).EndInit();
            ((System.ComponentModel.ISupportInitialize)nu_PositionLimitMin).EndInit();
            tp_Options.ResumeLayout(false);
            gb_ReturnToInit.ResumeLayout(false);
            gb_ReturnToInit.PerformLayout();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            gp_Direction.ResumeLayout(false);
            gp_Direction.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            tp_Results.ResumeLayout(false);
            tp_Results.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// The container passed to the ToolTip constructor. It is disposed in Dispose when
        /// disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label lblMeasuredInertiaUnit;
        private Label lbl_inertiaMaxMeasVelUnit;
        private Label lblMaxMeasVelocity;
        /// <summary>
        /// Shows whole numbers only, with no decimal places, and steps by 50. Its label gives rpm,
        /// and it is written scaled as a uint.
        /// </summary>
        private NumericUpDown nu_maxInertiaMeasVelocity;
        /// <summary>
        /// Returned as InfoLabel. Its designer text is replaced at run time by the base class and
        /// the completion handler.
        /// </summary>
        private Label lbl_info;
        private Label lbl_AppTorqueLimitUnit;
        private Label lblAppTorqueLimit;
        /// <summary>
        /// Two decimal places and a step of 100 mNm. The Minimum stays at 0, and the Maximum is
        /// reset at load from the motor's torque values.
        /// </summary>
        private NumericUpDown nu_AppTorqueLimit;
        /// <summary>
        /// The pages are added in the order Parameters, Options, Results, which gives the indices
        /// 0, 1 and 2 used by the button and completion handlers.
        /// </summary>
        private TabControl tc_InertiaMeasurement;
        private TabPage tp_Parameters;
        private TabPage tp_Results;
        /// <summary>
        /// Enabled in OnMeasurementCompletedSpec only when bit 10 reports results. Every run, abort
        /// and error path disables it.
        /// </summary>
        private Button btn_Save;
        /// <summary>
        /// Both position fields range symmetrically around zero and step by 50. The unit labels
        /// beside them say degrees.
        /// </summary>
        private NumericUpDown nu_PositionLimitMax;
        private NumericUpDown nu_PositionLimitMin;
        private Label lblMax;
        private Label lblMin;
        private Label lblPositionLimit;
        private Label lblError;
        private Label lblEstimate;
        private Label lblInertia;
        private Label lblFriction;
        private TextBox tb_EstimatedFriction;
        private TextBox tb_EstimatedInertia;
        private TextBox tb_FrictionError;
        private TextBox tb_InertiaError;
        private Label lblInertiaUnit;
        private Label label3;
        private Label lbl_PositionLimitMin;
        private TabPage tp_Options;
        private GroupBox gp_Direction;
        private RadioButton rb_Negative;
        /// <summary>
        /// Checked by default in the designer, so an option word that cannot be read leaves
        /// positive direction selected, which clears bit 0 on the next run.
        /// </summary>
        private RadioButton rb_Positive;
        private Button btn_run;
        private Button btn_abort;
        private GroupBox gb_ReturnToInit;
        private GroupBox groupBox3;
        private RadioButton radioButton3;
        private RadioButton radioButton4;
        private RadioButton rb_ReturnNo;
        /// <summary>
        /// Checked by default, so reversal is allowed (bit 1 set) unless the drive's option word
        /// says otherwise.
        /// </summary>
        private RadioButton rb_ReturnYe;
        private GroupBox groupBox1;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        /// <summary>
        /// Gives rb_ReturnYe its hover text, which describes reversal as returning to the initial
        /// position after each acceleration ramp.
        /// </summary>
        private ToolTip tt_ReturnYes;
        /// <summary>
        /// A borderless multiline text box that looks like a label and holds the result of
        /// ErrorCode.
        /// </summary>
        private TextBox tb_StatusMessage;
        private Button btn_options;
    }
}
