/*
 * Sets up gear mode and torque mode on a drive from this subtool's controls, and keeps unit labels
 * and values in step with the drive's factor group. Gear mode is entered in two steps on a pool
 * thread. First the mode of operation and a control word carrying the sync bits go out through
 * PDO. Once the drive reports the mode, the ratio and sync positions follow, while the calling
 * thread polls for up to 3 s. Torque mode links the track bar and the numeric control through
 * m_maxTorque, which GetMaxTorque derives from 0x6072 and UpdateTorqueUI may replace with the
 * application torque limit. UpdateTorque converts the controls into device units and writes them.
 * A registered factor group change refreshes labels and values on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Timers;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System.Threading;
using Dorrevia.Toolbox.Util;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class DriveControlSubtool : ExtensionForm, IOdeValueChangedEventListener
    {
        #region PDO Multiplexer

        /// <summary>
        /// Static and shared by every instance of the subtool; the two gear ratio entries are
        /// subindices 1 and 2 of the same object 0x3900.
        /// </summary>
        private static ODMultiplexer gearRatioNumMux = new ODMultiplexer(0x3900, 0x1);
        private static ODMultiplexer gearRatioDenMux = new ODMultiplexer(0x3900, 0x2);
        /// <summary>
        /// These three sync entries are sent only by the second PDO update in StartUpdateGearMode,
        /// after the drive has reported gear mode.
        /// </summary>
        private static ODMultiplexer masterStartDistMux = new ODMultiplexer(0x3902, 0x00);
        private static ODMultiplexer masterSyncPosMux = new ODMultiplexer(0x3903, 0x00);
        private static ODMultiplexer slaveSyncPosMux = new ODMultiplexer(0x3904, 0x00);
        /// <summary>
        /// The profile and quick stop entries, together with 0x6080 below, are read back by
        /// UpdateUnitValues whenever the factor group changes.
        /// </summary>
        private static ODMultiplexer profVelMux = new ODMultiplexer(0x6081);
        private static ODMultiplexer profAccMux = new ODMultiplexer(0x6083);
        private static ODMultiplexer profDecMux = new ODMultiplexer(0x6084);
        private static ODMultiplexer qsDecMux = new ODMultiplexer(0x6085);
        private static ODMultiplexer maxInertiaVelocityMux = new ODMultiplexer(0x200A, 0x01);
        private static ODMultiplexer maxTorqueSpeedMux = new ODMultiplexer(0x6080);

        #endregion //PDO Multiplexer

        #region Gear Mode

        /// <summary>
        /// Compared with CurrentMode.ModeId cast to int, both by the worker's 300 ms wait and by
        /// the caller's 3000 ms wait.
        /// </summary>
        private const int IsdGearModeId = -7;

        /// <summary>
        /// Returns true only if the worker finished without an exception, the drive reported gear
        /// mode in time and the caller's 3000 ms budget was not used up. The caller blocks in a 10
        /// ms sleep loop until then, so a slow drive holds it for up to 3 s.
        /// </summary>
        private bool StartUpdateGearMode()
        {
            Cursor = Cursors.WaitCursor;
            bool updated = false;
            var success = true;
            var timeout_ms = 3000;
            // The combo box indices are read on the calling thread before queuing, so the worker
            // uses the selection made at call time.
            var syncModeIndex = cb_syncMode.SelectedIndex;
            var directionIndex = cb_syncDirection.SelectedIndex;
            ThreadPool.QueueUserWorkItem(delegate
            {
                // Converts degrees to a fraction of a full turn on a 2^32 scale, e.g. 90 degrees →
                // 90/360 × 65536 × 65536 = 1073741824.
                var masterStartDist = (uint)((double)nu_masterStartDistance.Value / 360.0f * 65536 * 65536);
                var masterSyncPos = (uint)((double)nu_masterSyncPos.Value / 360.0f * 65536 * 65536);
                var slaveSyncPos = m_driveControl.FactorGroup.ScalePosition(nu_slaveSyncPos.Value);
                try
                {
                    // Starts from the drive's current control word, so an index outside the cases
                    // below (such as -1 with nothing selected) leaves those bits as they were.
                    var cw = m_driveControl.CurrentControlWord;
                    // Index 0..3 is written as two bits with SyncModeSelect1 as the low bit, e.g.
                    // index 2 → Select1 false, Select2 true.
                    switch (syncModeIndex)
                    {
                        case 0:
                            cw[(int)Cia402ControlBits.SyncModeSelect1] = false;
                            cw[(int)Cia402ControlBits.SyncModeSelect2] = false;
                            break;
                        case 1:
                            cw[(int)Cia402ControlBits.SyncModeSelect1] = true;
                            cw[(int)Cia402ControlBits.SyncModeSelect2] = false;
                            break;
                        case 2:
                            cw[(int)Cia402ControlBits.SyncModeSelect1] = false;
                            cw[(int)Cia402ControlBits.SyncModeSelect2] = true;
                            break;
                        case 3:
                            cw[(int)Cia402ControlBits.SyncModeSelect1] = true;
                            cw[(int)Cia402ControlBits.SyncModeSelect2] = true;
                            break;
                    }
                    switch (directionIndex)
                    {
                        case 0:
                            cw[(int)Cia402ControlBits.LagSyncDirection] = false; //Positive Direction
                            break;
                        case 1:
                            cw[(int)Cia402ControlBits.LagSyncDirection] = true; //Negative Direction
                            break;
                    }

                    // Mode and control word are sent together, so the sync bits arrive with the
                    // request to enter gear mode.
                    m_driveControl.UpdateViaPdo(
                        new KeyValuePair<ODMultiplexer, Object>(new ODMultiplexer(Groups.ModesOfOperation), (sbyte)DriveModes.IsdGearMode.ModeId),
                        new KeyValuePair<ODMultiplexer, Object>(new ODMultiplexer(Groups.ControlWord), cw.ToODValue())
                    );
                    int timeout_EnterMode_ms = 300;
                    // Polls every 10 ms. The counter reaches -10 if the mode never appears, and it
                    // is also 0 when the mode is seen only on the last pass; both count as failure
                    // below, because success needs a budget above zero.
                    while ((int)m_driveControl.CurrentMode.ModeId != IsdGearModeId && timeout_EnterMode_ms >= 0)
                    {
                        timeout_EnterMode_ms -= 10;
                        Thread.Sleep(10);
                    }
                    success = timeout_EnterMode_ms > 0;
                    if (success)
                    {
                        // The bits are recorded on the now active mode, because the second update
                        // reads CurrentControlWord afresh from m_driveControl rather than reusing
                        // cw.
                        m_driveControl.CurrentMode.SetControlBitValue((int)Cia402ControlBits.SyncModeSelect1, cw[(int)Cia402ControlBits.SyncModeSelect1]);
                        m_driveControl.CurrentMode.SetControlBitValue((int)Cia402ControlBits.SyncModeSelect2, cw[(int)Cia402ControlBits.SyncModeSelect2]);
                        m_driveControl.CurrentMode.SetControlBitValue((int)Cia402ControlBits.LagSyncDirection, cw[(int)Cia402ControlBits.LagSyncDirection]);

                        m_driveControl.UpdateViaPdo( //For all other parameters
                            new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(Groups.ModesOfOperation), (sbyte)(DriveModes.IsdGearMode.ModeId)),
                            new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(Groups.ControlWord), m_driveControl.CurrentControlWord.ToODValue()),
                            new KeyValuePair<ODMultiplexer, object>(gearRatioNumMux, (int)nu_gearRatioNum.Value),
                            new KeyValuePair<ODMultiplexer, object>(gearRatioDenMux, (int)nu_gearRatioDenom.Value),
                            new KeyValuePair<ODMultiplexer, object>(masterStartDistMux, masterStartDist),
                            new KeyValuePair<ODMultiplexer, object>(masterSyncPosMux, masterSyncPos),
                            new KeyValuePair<ODMultiplexer, object>(slaveSyncPosMux, slaveSyncPos)
                        );
                    }
                }
                catch
                {
                    // On this pool thread an escaping exception would end the application; a
                    // failed update fails the mode change instead.
                    success = false;
                }
                finally
                {
                    // Set in finally so the waiting caller learns that the worker ended, whether
                    // it succeeded or not.
                    updated = true;
                }
            });
            // Keeps waiting until the worker has finished and the drive reports gear mode, or
            // until the 3000 ms run out.
            while ((!updated || (int)m_driveControl.CurrentMode.ModeId != IsdGearModeId) && timeout_ms > 0)
            {
                timeout_ms -= 10;
                Thread.Sleep(10);
            }
            if ((int)m_driveControl.CurrentMode.ModeId != IsdGearModeId)
            {
                success = false;
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0}: Timeout reached while changing mode of operation to Gear Mode.", Device.NameString);                   
            }
            // A worker that set success to true still yields false if the caller's whole budget
            // was consumed.
            success = success && timeout_ms > 0;

            Cursor = Cursors.Default;

            return success;
        }
        #endregion

        #region Torque Mode
        /// <summary>
        /// The track bar is centred at Maximum/2 and this is the positive half range, e.g. Maximum
        /// 200 → 100; with an odd Maximum such as 201 it is 201 - 100 = 101.
        /// </summary>
        private int TbMaxProfileTorque
        {
            get
            {
                return tb_tgtTorque.Maximum - (tb_tgtTorque.Maximum / 2);
            }
        }
        /// <summary>
        /// Signed offset from the centre, e.g. Maximum 200 and Value 150 → 50. The setter adds the
        /// centre back and clamps only at the upper end.
        /// </summary>
        private int TbTgtTorqueValue
        {
            get
            {
                return tb_tgtTorque.Value - (tb_tgtTorque.Maximum / 2);
            }
            set
            {
                tb_tgtTorque.Value = Math.Min(value + (tb_tgtTorque.Maximum / 2), tb_tgtTorque.Maximum);
            }
        }

        private decimal NuTgtTorqueValue
        {
            get
            {
                return nu_tgtTorque.Value;
            }
            set
            {
                nu_tgtTorque.Value = value;
            }
        }

        /// <summary>
        /// Setting the maximum also mirrors it into the minimum, so the target torque range stays
        /// symmetric around zero.
        /// </summary>
        private decimal NuMaxTorqueValue
        {
            get
            {
                return nu_tgtTorque.Maximum;
            }
            set
            {
                nu_tgtTorque.Maximum = value;
                nu_tgtTorque.Minimum = -nu_tgtTorque.Maximum;
            }
        }

        /// <summary>
        /// Maps the track bar offset onto the torque range, e.g. offset 50 of 100 with a maximum of
        /// 40 → 20. Assigning the numeric control raises nu_tgtTorque_ValueChanged, which redraws
        /// the torque UI and writes the torque to the device.
        /// </summary>
        private void tb_tgtTorque_MouseUp(object sender, MouseEventArgs e)
        {
            decimal torque = (decimal)((double)TbTgtTorqueValue / (double)TbMaxProfileTorque * (double)NuMaxTorqueValue);
            if (NuTgtTorqueValue != torque)
            {
                NuTgtTorqueValue = torque;
            }
        }

        private void nu_tgtTorque_ValueChanged(object sender, EventArgs e)
        {
            // The UI is updated before the write, so a changed application torque limit can adjust
            // m_maxTorque and the range first.
            UpdateTorqueUI();
            UpdateTorque();
        }

        /// <summary>
        /// Switches the drive to torque profile mode via PDO and pauses 50 ms before the setpoint
        /// writes that follow; the extra parameters are sent only when the transfer checkbox is
        /// ticked.
        /// </summary>
        private void TorqueModeTransferSetPoint()
        {
            var mode = (sbyte)DriveModes.TorqueProfileMode.ModeId;
            m_driveControl.UpdateViaPdo(
            new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(Groups.ModesOfOperation), mode));
            Thread.Sleep(50);
            if (cb_transferWithSetPoint.Checked)
            {
                UpdateAdditionalParameters(true);
            }
            UpdateTorque();
        }

        #region UI Methods

        /// <summary>
        /// Reads the cached 0x2053 entry without a bus access and converts it back into torque
        /// units. The unboxing cast needs the stored value to be a boxed ushort.
        /// </summary>
        private double AppTorqueLimit
        {
            get
            {
                Device.TryGetParameter(new ODMultiplexer(0x2053), out ODEBasic torqueLimitP); // application torque limit positive
                return Convert.ToDouble(ReverseScaleTorque((ushort)torqueLimitP.ValueObj));
            }
        }

        /// <summary>
        /// Pushes m_maxTorque into the numeric range, marshalling to the UI thread when needed; the
        /// value is copied first so the queued call uses the value from the time of the call. If
        /// the assignment throws, the range falls back to 0. The returned code stays 0.
        /// </summary>
        private UInt32 UpdateMaxTorque()
        {
            uint error = 0;

            double maxTorqueDec = m_maxTorque;
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => {
                try
                {
                    NuMaxTorqueValue = (decimal)maxTorqueDec;
                }
                catch
                {
                    NuMaxTorqueValue = 0;
                }
            }));
            }
            else
            {
                try
                {
                    NuMaxTorqueValue = (decimal)maxTorqueDec;
                }
                catch
                {
                    NuMaxTorqueValue = 0;
                }
            }

            return error;
        }

        /// <summary>
        /// Prefers the cached 0x6072 value when it is valid and otherwise reads it synchronously. A
        /// read error is returned at once and leaves m_maxTorque unchanged.
        /// </summary>
        private UInt32 GetMaxTorque()
        {
            UInt32 error = 0;
			ODMultiplexer maxTorqueMux = new ODMultiplexer(0x6072);
            
			Device.TryGetParameter(maxTorqueMux, out ODEBasic maxTorqueP);
			
			ushort maxTorque = 0;
			
			if (maxTorqueP?.IsValid == true)
			{
				maxTorque = (maxTorqueP as ObjectDictionaryEntry<ushort>).Value;
			}
			else
			{
				error = Device.ReadSync(maxTorqueMux, out maxTorque) ;
				if(error !=0 )
				{
					return error;
				}
			}
			
            // The raw value is in thousandths of the rated torque, e.g. rated 2000 and raw 1500 →
            // 2000 × 1.5 = 3000.
            m_maxTorque = (ushort)((this.MotorRatedTorque * (maxTorque / 1000.0)));

            return UpdateMaxTorque();
        }

        private void UpdateTorqueUI()
        {
            if (InvokeRequired)
            {
                // Re-enters on the UI thread and returns, so everything below always runs on the
                // UI thread.
                BeginInvoke((MethodInvoker)(() => UpdateTorqueUI()));
                return;
            }
            double newTorque = (double)NuTgtTorqueValue;
            double factor = 0;

            // A nonzero application limit that differs by at least 1 replaces m_maxTorque, e.g.
            // limit 800.4 against 1000 → m_maxTorque becomes 800 and the numeric range is
            // narrowed.
            if (Math.Abs(AppTorqueLimit - m_maxTorque) >= 1.0 && AppTorqueLimit != 0)
            {
                m_maxTorque = (ushort)AppTorqueLimit;
                UpdateMaxTorque();
            }

            // With m_maxTorque at 0 the factor stays 0 and the track bar shows the centre.
            // Otherwise the factor is the target over the maximum, e.g. 20 of 40 → 0.5 → offset 50
            // of 100. A magnitude above the maximum gives a factor of 1.
            if (m_maxTorque != 0)
            {
                if (Math.Abs(newTorque) > m_maxTorque)
                {
                    factor = 1;
                }
                else
                {
                    factor = newTorque / (double)m_maxTorque;
                }
            }
            TbTgtTorqueValue = (int)(factor * TbMaxProfileTorque);

            // Velocity units not listed here leave the label text as it was; UpdateUnitLabels also
            // writes this label through m_velocityLabels, so whichever runs last wins.
            switch (m_driveControl.FactorGroup.CurrentVelocityUnit)
            {
                case VelocityUnits.Rpm:
                    {
                        lbl_torqueMaxSpeedUnit.Text = "rpm";
                    }
                    break;

                case VelocityUnits.Rps:
                    {
                        lbl_torqueMaxSpeedUnit.Text = "rps";
                    }
                    break;

                case VelocityUnits.DegreesPerSecond:
                    {
                        lbl_torqueMaxSpeedUnit.Text = "deg/s";
                    }
                    break;

                case VelocityUnits.RadiansPerSecond:
                    {
                        lbl_torqueMaxSpeedUnit.Text = "rad/s";
                    }
                    break;
            }

            // The factor group's decimal places are clamped into 0..6 before being used for the
            // control.
            nu_maxTorqueSpeed.DecimalPlaces = Math.Max(Math.Min(m_driveControl.FactorGroup.DecimalPlaces, 6), 0);
        }

        /// <summary>
        /// For 0x6080 and then 0x6087, an entry that is cached but not valid is first read
        /// synchronously; the value read into val is not used, and the control is filled from the
        /// entry afterwards. Any exception is swallowed, so a failure on the first entry also skips
        /// the torque slope.
        /// </summary>
        private void UpdateTorqueAdditionalParameters()
        {
            try
            {
                ODMultiplexer maxSpeedMux = new ODMultiplexer(0x6080);
                if (Device.TryGetParameter(maxSpeedMux, out ODEBasic maxSpeed))
                {
                    if (!maxSpeed.IsValid)
                    {
                        Device.ReadSync(maxSpeed.Multiplexer, out uint val);
                    }
                    // The unboxing cast needs ScaledValueObj to hold a double.
                    nu_maxTorqueSpeed.Value = (decimal)(double)maxSpeed.ScaledValueObj;
                }

                ODMultiplexer torqueSlopeMux = new ODMultiplexer(0x6087);
                if (Device.TryGetParameter(torqueSlopeMux, out ODEBasic torqueSlope))
                {
                    if (!torqueSlope.IsValid)
                    {
                        Device.ReadSync(torqueSlope.Multiplexer, out uint val);
                    }
                    nu_torqueSlope.Value = (decimal)ReverseScaleTorque(Convert.ToUInt16(torqueSlope.ValueObj));
                }
            }
            catch { }
        }

        #endregion

        private void UpdateTorque()
        {
            uint torqueNominal = MotorRatedTorque;
            // The target torque is sent in thousandths of the rated torque, e.g. 20 with a rating
            // of 40 → 20 / 40 × 1000 = 500.
            short appTargetTorque = (short)((double)NuTgtTorqueValue / torqueNominal * 1000.0);
            uint appTargetSlope = ScaleTorque32Bit((double)nu_torqueSlope.Value);

            var maxMux = new ODMultiplexer(0x6080);
            var maxTorqSpeed = (uint)m_driveControl.FactorGroup.ScaleVelocity(nu_maxTorqueSpeed.Value);

            // The max speed goes by PDO if either the CS or the user PDO maps 0x6080, and by a
            // synchronous write otherwise.
            if (Device.CsPdoIsMapped(maxMux, true) || Device.UserPdoIsMapped(maxMux, true))
            {
                m_driveControl.UpdateViaPdo(
                new KeyValuePair<ODMultiplexer, Object>(maxMux, maxTorqSpeed)
                );
            }
            else
            {
                Device.WriteSync(new ODMultiplexer(0x6080), maxTorqSpeed);
            }

            // The application torque limit, target torque and slope go out in one PDO update.
            m_driveControl.UpdateViaPdo(
                    new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x2053), ScaleTorque16Bit((double)nu_appTorqueLimit.Value)), //application torque limit positive
                    new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x6071), appTargetTorque),
                    new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x6087), appTargetSlope) //App Torque Slope
            );
            //Workaround : Double Read for correct 6080 Value
            ThreadPool.QueueUserWorkItem(delegate
            {
                // Runs on a pool thread so the caller does not wait the 700 ms; the result of the
                // read is not examined here.
                System.Threading.Thread.Sleep(700);
                Device.Read(new ODMultiplexer(0x6080), 0);
            });
        }

        #endregion Torque Mode

        #region Unit Changes

        /// <summary>
        /// Must run before UpdateUnitLabels, which only updates labels that are in these lists.
        /// </summary>
        private void InitUnitLabels()
        {
            m_positionLabels.Add(lbl_actPosUnit);

            m_velocityLabels.Add(lbl_pvRpm);
            m_velocityLabels.Add(lbl_actVelUnit);
            m_velocityLabels.Add(lbl_torqueMaxSpeedUnit);

            m_accelerationLabels.Add(lbl_ProfAccRpmSec);
            m_accelerationLabels.Add(lbl_ProfDecRpmSec);
            m_accelerationLabels.Add(lbl_QSDRpmSec);
        }

        private void UpdateUnitLabels()
        {
            // Each list gets the description of the factor group's current unit for its quantity.
            var factorGroup = DriveControlDs402.GetDriveControl(Device as DriveDevice).FactorGroup;
            {
                String positionDescription = EnumHelper.GetDescription(factorGroup.CurrentPositionUnit);

                foreach (var lbl in m_positionLabels)
                {
                    lbl.Text = positionDescription;
                }
            }

            {
                String velocityDescription = EnumHelper.GetDescription(factorGroup.CurrentVelocityUnit);

                foreach (var lbl in m_velocityLabels)
                {
                    lbl.Text = velocityDescription;
                }
            }

            {
                String accelerationDescription = EnumHelper.GetDescription(factorGroup.CurrentAccelerationUnit);

                foreach (var lbl in m_accelerationLabels)
                {
                    lbl.Text = accelerationDescription;
                }
            }
        }

        /// <summary>
        /// Refreshes the numeric controls from the cached scaled values. A missing parameter leaves
        /// its control untouched, while a failed conversion or assignment sets the control to 0.
        /// </summary>
        private void UpdateUnitValues()
        {
            if (Device.TryGetParameter(profVelMux, out ODEBasic profVelParameter))
            {
                try {
                    nuPv.Value = Convert.ToDecimal(profVelParameter.ScaledValueObj);
                } catch {
                    nuPv.Value = 0;
                }
            }

            if (Device.TryGetParameter(profAccMux, out ODEBasic profAccParameter))
            {
                try{
                    nu_ProfileAcc.Value = Convert.ToDecimal(profAccParameter.ScaledValueObj);
                } catch {
                    nu_ProfileAcc.Value = 0;
                }
            }

            if (Device.TryGetParameter(profDecMux, out ODEBasic profDecParameter))
            {
                try{
                    nu_profileDec.Value = Convert.ToDecimal(profDecParameter.ScaledValueObj);
                }catch{
                    nu_profileDec.Value = 0;
                }
            }

            if (Device.TryGetParameter(qsDecMux, out ODEBasic qsDecParameter))
            {
                try{
                    nuQSD.Value = Convert.ToDecimal(qsDecParameter.ScaledValueObj);
                }  catch{
                    nuQSD.Value = 0;
                }
            }

            if (Device.TryGetParameter(maxTorqueSpeedMux, out ODEBasic maxSpeedParameter))
            {
                try{
                    nu_maxTorqueSpeed.Value = Convert.ToDecimal(maxSpeedParameter.ScaledValueObj);
                } catch {
                    nu_maxTorqueSpeed.Value = 0;
                }
            }
        }

        /// <summary>
        /// Handler calls are marshalled with BeginInvoke, so the factor group can raise Changed
        /// from any thread. Calling this method twice adds two handlers and two closing hooks.
        /// </summary>
        private void RegisterForFactorGroupChanges()
        {
            // The delegate is kept in a local so the same instance can be removed when the form
            // closes.
            var factorGroupChanged = new FactorGroup.FactorChangedDelegate((sender, e) => {
                BeginInvoke((MethodInvoker)(() => {
                    UpdateUnitLabels();
                    UpdateUnitValues();
                    GetMaxMotorSpeed();
                    // Velocity Tab -> Max Motor Speed Changed
                    tb_tgtVelocity_MouseUp(this, null);
                }));
            });

            DriveControlDs402.GetDriveControl(Device as DriveDevice).FactorGroup.Changed += factorGroupChanged;

            // deregister event in case the subtool get's closed
            this.FormClosing += new FormClosingEventHandler((sender, e) =>
            {
                // The handler is removed only while the drive control is still initialized for
                // this device.
                if (DriveControlDs402.IsDriveControlInitialized(Device as DriveDevice))
                {
                    DriveControlDs402.GetDriveControl(Device as DriveDevice).FactorGroup.Changed -= factorGroupChanged;
                }
            });
        }

        #endregion Unit Changes
    }
}
