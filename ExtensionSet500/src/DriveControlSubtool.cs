/*
 * Part of a WinForms drive-control subtool that mirrors object-dictionary values from the device
 * into its controls and turns button, checkbox and key events into calls on drive-control helpers.
 * OnValueUpdated receives each listener callback and routes it by e.IsPdo. PDO values go to
 * UpdatePdoValue, which throttles the actual-value text boxes by timestamp. SDO values go to
 * UpdateSdoValue, which moves to the UI thread and clamps each value into its control's range.
 * Control-word changes such as halt or the active parameter set are made on the drive-control
 * object and then sent at once with Device.SendPdo.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.OutputWindow;
using System.Drawing.Printing;
using System.Reflection;
using System.Timers;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class DriveControlSubtool
        : ExtensionForm
        , IOdeValueChangedEventListener
    {
        #region Extension Form

        #region Event Handling

        /// <summary>
        /// Detaches this form from every object-dictionary entry listed here, so the device stops
        /// routing value changes for them to OnValueUpdated.
        /// </summary>
        private void UnregisterEventHandlers()
        {
            Device.RemoveEventListener(new ODMultiplexer(0x6081, 0x00), this);
            Device.RemoveEventListener(new ODMultiplexer(0x6083, 0x00), this);
            Device.RemoveEventListener(new ODMultiplexer(0x6084, 0x00), this);
            Device.RemoveEventListener(new ODMultiplexer(0x6085, 0x00), this);
            // From here on the single-argument ODMultiplexer constructor is used, which gives no
            // subindex.
            Device.RemoveEventListener(new ODMultiplexer(0x60FF), this);
            Device.RemoveEventListener(new ODMultiplexer(0x6071), this);
            Device.RemoveEventListener(new ODMultiplexer(0x6087), this);
            Device.RemoveEventListener(new ODMultiplexer(0x607A), this);
            Device.RemoveEventListener(new ODMultiplexer(0x6080), this);
            Device.RemoveEventListener(new ODMultiplexer(0x607F), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2053), this);
            Device.RemoveEventListener(new ODMultiplexer(0x6064), this);
            Device.RemoveEventListener(new ODMultiplexer(0x606C), this);
            Device.RemoveEventListener(new ODMultiplexer(0x6077), this);
            Device.RemoveEventListener(new ODMultiplexer(0x605D), this);
            Device.RemoveEventListener(new ODMultiplexer(0x60F2), this);
            Device.RemoveEventListener(new ODMultiplexer(0x200A, 0x01), this);
            Device.RemoveEventListener(new ODMultiplexer(0x200A, 0x02), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2161), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2162), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2163), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2164), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2003), this);

            // Subindex 3 of 0x2013 is not listed, which matches the subindices 1, 2, 4 and 5 that
            // UpdateSdoValue maps to controls.
            Device.RemoveEventListener(new ODMultiplexer(0x2013, 0x01), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2013, 0x02), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2013, 0x04), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2013, 0x05), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2015, 0x01), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2015, 0x02), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2015, 0x03), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2015, 0x04), this);

            // Covers subindices 1 to 6 of both 0x2012 and 0x2014, twelve removals in all.
            // UpdateSdoValue maps 1 to 4 of these and does nothing for 5 and 6.
            for (byte i = 1; i <= 6; ++i)
            {
                Device.RemoveEventListener(new ODMultiplexer(0x2012, i), this);
                Device.RemoveEventListener(new ODMultiplexer(0x2014, i), this);
            }

            // 0x2161 to 0x2164 are removed again here with an explicit subindex 0x00, in addition
            // to the single-argument removals above.
            Device.RemoveEventListener(new ODMultiplexer(0x2161, 0x00), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2162, 0x00), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2163, 0x00), this);
            Device.RemoveEventListener(new ODMultiplexer(0x2164, 0x00), this);
        }

        /// <summary>
        /// Every control write happens on the UI thread. When called from another thread, the
        /// method posts itself with BeginInvoke and returns at once, so the update is applied later
        /// and asynchronously.
        /// </summary>
        private void UpdateSdoValue<T>(object sender, ODEventArgs<T> e)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { UpdateSdoValue(sender, e); });
                return;
            }

            // selected holds the scaled value as a decimal and is used by most cases. The torque
            // and controller-gain cases read the raw payload instead.
            decimal selected;
            double scaledValue = Convert.ToDouble(e.ScaledValue);
            // Casting Infinity or NaN to decimal would throw, so those values are shown as 0.
            if (double.IsInfinity(scaledValue) || double.IsNaN(scaledValue))
            {
                selected = 0;
            }
            else
            {
                // A finite double beyond decimal's range (about ±7.9e28, for example 1e30) makes
                // the cast throw OverflowException, which this catch turns into 0.
                try
                {
                    selected = (decimal)scaledValue;
                }
                catch
                {
                    selected = 0;
                }
            }

            // Only the index selects the case. The subindex is checked inside the cases that need
            // it.
            ushort index = e.Multiplexer.Index;

            switch (index)
            {
                case 0x607A:
                {
                    // Clamps before assigning, because a NumericUpDown throws when given a value
                    // outside Minimum..Maximum. Example: with Maximum 360 and Minimum -360, a
                    // value of 500 becomes Min(360, 500) = 360, and Max(360, -360) keeps 360.
                    nuDeg.Value = Math.Max(Math.Min(nuDeg.Maximum, selected), nuDeg.Minimum);
                    break;
                }

                case 0x6071:
                {
                    // Reads the raw payload as a short and passes it through ReverseScaleTorque
                    // instead of using selected. The value is assigned through the
                    // NuTgtTorqueValue property, clamped to nu_tgtTorque's range.
                    NuTgtTorqueValue = Math.Max(
                        Math.Min(nu_tgtTorque.Maximum, (decimal)ReverseScaleTorque((e as ODEventArgs<short>).Value)),
                        nu_tgtTorque.Minimum);
                    break;
                }

                case 0x6087:
                {
                    // The payload is read as a uint and narrowed to short before reverse scaling.
                    // In an unchecked context, values above 32767 wrap: 70000 becomes 4464.
                    nu_torqueSlope.Value = Math.Max(
                        Math.Min(nu_torqueSlope.Maximum, (decimal)ReverseScaleTorque((short)(e as ODEventArgs<uint>).Value)),
                        nu_torqueSlope.Minimum);
                    break;
                }
                case 0x6081:
                {
                    nuPv.Value = Math.Max(Math.Min(nuPv.Maximum, selected), nuPv.Minimum);
                    break;
                }

                case 0x6083:
                {
                    nu_ProfileAcc.Value = Math.Max(Math.Min(nu_ProfileAcc.Maximum, selected), nu_ProfileAcc.Minimum);
                    break;
                }

                case 0x6084:
                {
                    nu_profileDec.Value = Math.Max(Math.Min(nu_profileDec.Maximum, selected), nu_profileDec.Minimum);
                    break;
                }

                case 0x6085:
                {
                    nuQSD.Value = Math.Max(Math.Min(nuQSD.Maximum, selected), nuQSD.Minimum);
                    break;
                }

                case 0x2053:
                    {
                        try
                        {
                            // Any exception from the cast, the conversion or the assignment sets
                            // the control to 0. UpdateTorqueUI then runs on either path.
                            nu_appTorqueLimit.Value = Math.Max(Math.Min(nu_appTorqueLimit.Maximum, (decimal)ReverseScaleTorque((e as ODEventArgs<ushort>).Value)), nu_appTorqueLimit.Minimum);
                        }
                        catch
                        {
                            nu_appTorqueLimit.Value = 0;
                        }

                        UpdateTorqueUI();
                        break;
                    }

                case 0x6080:
                {
                    try
                    {
                        // The same value feeds both nu_maxTorqueSpeed and nu_maxVelocitySpeed. If
                        // either assignment throws, the catch zeroes both.
                        nu_maxTorqueSpeed.Value = Math.Max(Math.Min(nu_maxTorqueSpeed.Maximum, selected),
                            nu_maxTorqueSpeed.Minimum);
                        nu_maxVelocitySpeed.Value = Math.Max(Math.Min(nu_maxVelocitySpeed.Maximum, selected),
                            nu_maxVelocitySpeed.Minimum);
                    }
                    catch
                    {
                        nu_maxTorqueSpeed.Value = 0;
                        nu_maxVelocitySpeed.Value = 0;
                    }

                    // GetMaxMotorSpeed runs on a pool thread rather than on the UI thread this
                    // method is running on.
                    ThreadPool.QueueUserWorkItem(o => { GetMaxMotorSpeed(); });
                    break;
                }

                case 0x607F:
                {
                    try
                    {
                        // 0x607F updates only the velocity-mode limit control and then also queues
                        // GetMaxMotorSpeed.
                        nu_maxVelocitySpeed.Value = Math.Max(Math.Min(nu_maxVelocitySpeed.Maximum, selected),
                            nu_maxVelocitySpeed.Minimum);
                    }
                    catch
                    {
                        nu_maxVelocitySpeed.Value = 0;
                    }

                    ThreadPool.QueueUserWorkItem(o => { GetMaxMotorSpeed(); });
                    break;
                }

                case 0x2012:
                {
                    try
                    {
                        // Controller gains arrive as float and are converted directly, with no
                        // scaling. Convert.ToDecimal throws for NaN or out-of-range floats, and a
                        // failed `as` cast leads to a NullReferenceException. Both are caught and
                        // turned into 0.
                        selected = Convert.ToDecimal((e as ODEventArgs<float>).Value);
                    }
                    catch
                    {
                        selected = 0;
                    }

                    // These assignments are not clamped. A value outside a control's range throws,
                    // the empty catch swallows it, and the control keeps its old value.
                    try
                    {
                        switch (e.Multiplexer.Subindex)
                        {
                            case 1:
                                nu_velProp1.Value = selected;
                                break;
                            case 2:
                                nu_velInt1.Value = selected;
                                break;
                            case 3:
                                nu_velIn1.Value = selected;
                                break;
                            case 4:
                                nu_velDer1.Value = selected;
                                break;
                            // Subindices 5 and 6 arrive but have no control to update.
                            case 5:
                                break;
                            case 6:
                                break;
                        }
                    }
                    catch
                    {
                        // ignored
                    }

                    break;
                }

                case 0x2013:
                {
                    try
                    {
                        selected = Convert.ToDecimal((e as ODEventArgs<float>).Value);
                    }
                    catch
                    {
                        selected = 0;
                    }

                    // These assignments are neither clamped nor wrapped in a try. A value outside
                    // a control's range raises ArgumentOutOfRangeException out of this method. The
                    // same holds for 0x2014 and 0x2015.
                    switch (e.Multiplexer.Subindex)
                    {
                        case 1:
                            nu_posProp1.Value = selected;
                            break;
                        case 2:
                            nu_posDer1.Value = selected;
                            break;
                        // Subindex 3 has no case here, so its value is dropped.
                        case 4:
                            nu_posInt1.Value = selected;
                            break;
                        case 5:
                            nu_posFeedForw1.Value = selected;
                            break;
                    }

                    break;
                }

                case 0x2014:
                {
                    try
                    {
                        selected = Convert.ToDecimal((e as ODEventArgs<float>).Value);
                    }
                    catch
                    {
                        selected = 0;
                    }

                    switch (e.Multiplexer.Subindex)
                    {
                        case 1:
                            nu_velProp2.Value = selected;
                            break;
                        case 2:
                            nu_velInt2.Value = selected;
                            break;
                        case 3:
                            nu_velIn2.Value = selected;
                            break;
                        case 4:
                            nu_velDer2.Value = selected;
                            break;
                        case 5:

                            break;
                        case 6:

                            break;
                    }
                    break;
                }

                case 0x2015:
                {
                    try
                    {
                        selected = Convert.ToDecimal((e as ODEventArgs<float>).Value);
                    }
                    catch
                    {
                        selected = 0;
                    }

                    // Unlike 0x2013, this entry maps subindices 1 to 4 in order, with the third
                    // going to the integral control and the fourth to feed-forward.
                    switch (e.Multiplexer.Subindex)
                    {
                        case 1:
                            nu_posProp2.Value = selected;
                            break;
                        case 2:
                            nu_posDer2.Value = selected;
                            break;
                        case 3:
                            nu_posInt2.Value = selected;
                            break;
                        case 4:
                            nu_posFeedForw2.Value = selected;
                            break;
                    }

                    break;
                }

                case 0x605D:
                {
                    // The raw short code is turned into display text by
                    // DriveControlConstants.HaltOptionCodeDescription, not shown as a number.
                    string tbValue = DriveControlConstants.HaltOptionCodeDescription((e as ODEventArgs<short>).Value);

                    tb_haltOptCode.Text = tbValue;
                    break;
                }

                case 0x2161:
                {
                    nu_ZeroPointVoltage.Value =
                        Math.Max(Math.Min(nu_ZeroPointVoltage.Maximum, selected), nu_ZeroPointVoltage.Minimum);
                    break;
                }

                case 0x2162:
                {
                    nu_VoltageNominalSpeed.Value =
                        Math.Max(Math.Min(nu_VoltageNominalSpeed.Maximum, selected), nu_VoltageNominalSpeed.Minimum);
                    break;
                }

                case 0x2163:
                {
                    nu_TorqueStabilizerGain.Value =
                        Math.Max(Math.Min(nu_TorqueStabilizerGain.Maximum, selected), nu_TorqueStabilizerGain.Minimum);
                    break;
                }

                case 0x2164:
                {
                    nu_TorqueStabilizerFreq.Value =
                        Math.Max(Math.Min(nu_TorqueStabilizerFreq.Maximum, selected), nu_TorqueStabilizerFreq.Minimum);
                    break;
                }

                case 0x2160:
                {
                    // This value is not displayed. It is kept in m_ufWord.
                    m_ufWord = (e as ODEventArgs<ushort>).Value;
                    break;
                }

                case 0x60FF:
                {
                    // Clamped against nu_tgtVelocity's range but assigned through the
                    // NuTgtVelocityValue property.
                    NuTgtVelocityValue = Math.Max(Math.Min(nu_tgtVelocity.Maximum, selected), nu_tgtVelocity.Minimum);
                    break;
                }

                case 0x60F2:
                {
                    // Shown as four uppercase hex digits with a prefix. Example: 255 becomes
                    // "0x00FF".
                    tb_posOptCode.Text = "0x" + (e as ODEventArgs<ushort>).Value.ToString("X4");
                    break;
                }
            }
        }

        /// <summary>
        /// Each of the three actual-value entries keeps its own timestamp. A value is shown only
        /// when more than PDO_UPDATE_INTERVAL milliseconds have passed since the last one shown,
        /// and samples in between are dropped, not queued. Example: with an interval of 100 and the
        /// last update shown at 0 ms, samples at 40 and 90 ms are dropped and the one at 130 ms is
        /// shown.
        /// </summary>
        private void UpdatePdoValue<T>(object sender, ODEventArgs<T> e)
        {
            switch (e.Multiplexer.Index)
            {
                case 0x6064: // Position actual
                {
                    // The timestamp check and update run on the caller's thread. Only the text box
                    // write is marshalled to the UI thread.
                    if (DateTime.Now.Subtract(m_lastActPosPdoTimestamp).TotalMilliseconds > PDO_UPDATE_INTERVAL)
                    {
                        m_lastActPosPdoTimestamp = DateTime.Now;
                        // The delegate captures e and reads its ScaledValue when it runs on the UI
                        // thread.
                        BeginInvoke((MethodInvoker)delegate { tb_actPos.Text = (e as ODEventArgs<int>).ScaledValue.ToString(); });
                    }

                    break;
                }

                case 0x606C: // Velocity actual
                {
                    if (DateTime.Now.Subtract(m_lastActVelPdoTimestamp).TotalMilliseconds > PDO_UPDATE_INTERVAL)
                    {
                        m_lastActVelPdoTimestamp = DateTime.Now;
                        BeginInvoke((MethodInvoker)delegate { tb_actVel.Text = (e as ODEventArgs<int>).ScaledValue.ToString(); });
                    }

                    break;
                }

                case 0x6077: // Torque actual
                {
                    if (DateTime.Now.Subtract(m_lastActTorquePdoTimestamp).TotalMilliseconds > PDO_UPDATE_INTERVAL)
                    {
                        m_lastActTorquePdoTimestamp = DateTime.Now;
                        BeginInvoke((MethodInvoker)delegate
                        {
                            // Torque is shown from the raw short through ReverseScaleTorque, the
                            // same conversion the SDO torque cases use, rather than from
                            // ScaledValue.
                            tb_actTorque.Text = ReverseScaleTorque((e as ODEventArgs<short>).Value).ToString();
                        });
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Entry point for every value change from the device. After disposal the form's controls
        /// and handle are gone and BeginInvoke would fail, so callbacks arriving then are ignored.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if(this.IsDisposed) 
                return;
            if (e.IsPdo)
                UpdatePdoValue(sender, e);
            else
                UpdateSdoValue(sender, e);
        }

        #endregion

        #region Axis

        private void btn_updateAdditionalParams_Click(object sender, EventArgs e)
        {
            // Passes false, while btn_SetSetPt_Click passes true when the transfer-with-set-point
            // box is checked.
            UpdateAdditionalParameters(false);
        }

        #endregion

        #region Control

        private void btn_SetSetPt_Click(object sender, EventArgs e)
        {
            // Additional parameters are sent first, so they are in place before the set point or
            // the continuous move that follows.
            if (cb_transferWithSetPoint.Checked)
                UpdateAdditionalParameters(true);

            // In rev-motion mode the continuous move replaces the set-point transfer, so nuDeg is
            // not sent.
            if (rb_revMotion.Checked)
            {
                PerformAbsoluteContinuous();
                return;
            }

            // nuDeg.Value is converted to device units by FactorGroup.ScalePosition before
            // transfer.
            TransferSetPoint(m_driveControl.FactorGroup.ScalePosition(nuDeg.Value));
        }

        private void btn_velocityModeTransferSetPoint_Click(object sender, EventArgs e)
        {
            VelocityModeTransferSetPoint(sender, e);
        }

        private void btn_torqueModeTransferSetPoint_Click(object sender, EventArgs e)
        {
            TorqueModeTransferSetPoint();
        }

        private void cb_Halt_CheckedChanged(object sender, EventArgs e)
        {
            // The halt flag changes the current control word, which is then sent immediately as a
            // PDO. The label is updated from m_driveControl.Halt, not from the checkbox.
            m_driveControl.Halt = cb_Halt.Checked;
            Device.SendPdo(m_driveControl.CurrentControlWord.ToMessage());

            if (m_driveControl.Halt)
            {
                cb_Halt.Text = "Halt active";
            }
            else
            {
                cb_Halt.Text = "Halt";
            }
        }

        private void btn_editPosOpt_Click(object sender, EventArgs e)
        {
            OpenPositioningOptionsControl();
        }

        private void nu_gearRatioNum_ValueChanged(object sender, EventArgs e)
        {
            UpdateGearRatio();
        }

        private void nu_gearRatioDenom_ValueChanged(object sender, EventArgs e)
        {
            // A zero denominator is replaced by 1. Setting Value raises ValueChanged again, so the
            // nested call runs UpdateGearRatio with 1, and this call then runs it a second time.
            if (nu_gearRatioDenom.Value == 0)
                nu_gearRatioDenom.Value = 1;
            UpdateGearRatio();
        }

        #endregion

        #region Cam Control

        private void btn_camSetProfile_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // The profile, change-immediately and control-parameter source settings are read on
            // the UI thread before the work is queued. controlParamCam is true only when index 1
            // is selected.
            int selectedProfile = cb_camActiveProfile.SelectedIndex;
            bool changeImmediately = cb_camChangeImmediately.Checked;
            bool controlParamCam = cb_camCtrlParamSrc.SelectedIndex == 1 ? true : false;

            // EnterCamModeWithParameters runs on a pool thread. The wait cursor set above is
            // restored through BeginInvoke once it returns.
            ThreadPool.QueueUserWorkItem(o => 
            {
                CamControl.EnterCamModeWithParameters(cb_camBlending.Checked, (float)nu_minBlendingDistance.Value,
                    (float)nu_camMasterOffset.Value, (float)nu_camSlaveOffset.Value, selectedProfile, changeImmediately, controlParamCam);
                
                BeginInvoke((MethodInvoker)delegate { Cursor = Cursors.Default; });
            });
        }

        private void cb_camBlending_CheckedChanged(object sender, EventArgs e)
        {
            SetCamBlendingFields(cb_camBlending.Checked);
        }

        private void btn_camManageProfiles_Click(object sender, EventArgs e)
        {
            OpenCamManagementControl();
        }

        private void cb_camCmd_SelectedIndexChanged(object sender, EventArgs e)
        {
            CamCmdChanged();
        }

        private void cb_camCmdParam1_SelectedIndexChanged(object sender, EventArgs e)
        {
            CamCmdParam1Updated();
        }

        private void nu_camCmdParam1_ValueChanged(object sender, EventArgs e)
        {
            CamCmdParam1Updated();
        }

        private void nu_camCmdParam2_ValueChanged(object sender, EventArgs e)
        {
            CamCmdParam2Updated();
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The tab at index 8 gets a height of 369. All other tabs use 186, and the width stays
            // 332.
            if (tabControl1.SelectedIndex == 8)
                tabControl1.Size = new Size(332, 369);
            else
                tabControl1.Size = new Size(332, 186);
        }


        #endregion


        #region Gear Mode
        private void btn_startUpdateGearMode_Click(object sender, EventArgs e)
        {
            // StartUpdateGearMode reports failure by returning false, and only then is the error
            // box shown.
            if (!StartUpdateGearMode())
                MessageBox.Show(this,
                    "Error updating Gear Mode. Please check the output window for more information.", "Gear Mode",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        private void btn_camSendCmd_Click(object sender, EventArgs e)
        {
            SendCamCommand();
        }

        private void tb_revMotion_CheckedChanged(object sender, EventArgs e)
        {
            // nuDeg2 is enabled only while rev motion is selected. Selecting rev motion also
            // clears control bit 6 of the current mode, and deselecting it leaves that bit
            // unchanged.
            nuDeg2.Enabled = rb_revMotion.Checked;
            if (rb_revMotion.Checked)
            {
                m_driveControl.CurrentMode.SetControlBitValue(6, false);
            }
        }

        #region U/f Mode

        private void btn_UfModeTransferParams_Click(object sender, EventArgs e)
        {
            // Passes true to UpdateUfParameters.
            UpdateUfParameters(true);
        }

        private void btn_UfMode_CalcDefaultValues_Click(object sender, EventArgs e)
        {
            short dcLinkVoltage;
            // Reads 0x2003 synchronously into a short before deciding.
            Device.ReadSync(new ODMultiplexer(0x2003), out dcLinkVoltage);
            // Default values are calculated only when the reading is strictly above 380. A reading
            // of exactly 380 or less logs an error instead.
            if (dcLinkVoltage > 380)
            {
                DefaultValueCalculation();
            }
            else
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "DC Link voltage low. U/f default values cannot be set.");
            }
        }

        #endregion

        private void nu_tgtVelocity_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key commits the velocity. Other keys do nothing.
            if (e.KeyCode == Keys.Return)
                UpdateVelocity();
        }

        private void nu_tgtTorque_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key commits the torque.
            if (e.KeyCode == Keys.Return)
                UpdateTorque();
        }


        #region Position Controller Parameters

        private void btn_updateCtrlSet1_Click(object sender, EventArgs e)
        {
            UpdateControlParameters(1, false);
        }

        private void btn_updateCtrlSet2_Click(object sender, EventArgs e)
        {
            UpdateControlParameters(2, false);
        }

        private void cB_ctrlSet1_CheckedChanged(object sender, EventArgs e)
        {
            // Device is cast through object to DriveDevice to look up its DriveControlDs402
            // instance.
            DriveControlDs402 driveControl = DriveControlDs402.GetDriveControl((object)Device as DriveDevice);

            if (cB_ctrlSet1.Checked)
            {
                cB_ctrlSet1.Text = "Active";
                cB_ctrlSet1.BackColor = Color.LimeGreen;

                cB_ctrlSet2.Text = "Inactive";
                cB_ctrlSet2.BackColor = Color.DarkGray;
                // Unchecking set 2 here fires cB_ctrlSet2_CheckedChanged. That handler skips its
                // block but still sends the control word, and it does so before
                // ActiveControlParameterSet is changed below, so it sends the previous set. The
                // send after this handler's block then carries set 0.
                cB_ctrlSet2.Checked = false;

                driveControl.ActiveControlParameterSet = 0;
            }

            // The control word is sent even when this box has just been unchecked, in which case
            // the active set is left unchanged.
            Device.SendPdo(driveControl.CurrentControlWord.ToMessage());
        }

        private void cB_ctrlSet2_CheckedChanged(object sender, EventArgs e)
        {
            DriveControlDs402 driveControl = DriveControlDs402.GetDriveControl((object)Device as DriveDevice);

            if (cB_ctrlSet2.Checked)
            {
                cB_ctrlSet1.Text = "Inactive";
                cB_ctrlSet1.BackColor = Color.DarkGray;
                cB_ctrlSet1.Checked = false;

                cB_ctrlSet2.Text = "Active";
                cB_ctrlSet2.BackColor = Color.LimeGreen;
                // Set 2 maps to ActiveControlParameterSet 1, just as set 1 maps to 0.
                driveControl.ActiveControlParameterSet = 1;
            }

            Device.SendPdo(driveControl.CurrentControlWord.ToMessage());
        }

        #endregion

        #endregion //Extension Form

        #region IDisposable implementation

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit dispose and only when it exists. The base
            // class is disposed in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
