/*
 * Binds the velocity, Uf, CAM and gear-ratio parts of the drive control form to device
 * object-dictionary entries. It moves values both ways between WinForms controls and the device,
 * using cached entries from Device.TryGetParameter, synchronous reads and writes, PDO updates
 * through m_driveControl, and delayed background reads. The velocity slider and the numeric target
 * field are kept in step through the shared field m_maxMotorSpeed and the velocity unit of
 * m_driveControl.FactorGroup. Work that touches controls is moved to the UI thread with
 * BeginInvoke. CAM commands are built from a command combo box and two parameter inputs whose
 * meaning changes with the chosen command.
 */
using System;
using System.Windows.Forms;
using Dorrevia.Toolbox;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.Util;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Dorrevia.Toolbox.ExtensionSet500
{
	public partial class DriveControlSubtool : ExtensionForm, IOdeValueChangedEventListener
	{
        /// <summary>
        /// The slider is centred, so position Maximum/2 means zero velocity and this is the
        /// half-range above centre; for Maximum 200 it is 100, and for Maximum 201 it is 201 - 100
        /// = 101.
        /// </summary>
        private int TbMaxProfileVelocity
        {
            get
            {
                return this.tb_tgtVelocity.Maximum - this.tb_tgtVelocity.Maximum / 2;
            }
        }
        /// <summary>
        /// Signed velocity offset of the slider from its centre. The setter adds the centre back
        /// and caps the position at Maximum only; with Maximum 200, setting 150 gives position 200.
        /// </summary>
        private int TbTgtVelocityValue
        {
            get
            {
                return this.tb_tgtVelocity.Value - this.tb_tgtVelocity.Maximum / 2;
            }
            set
            {
                this.tb_tgtVelocity.Value = Math.Min(value + (this.tb_tgtVelocity.Maximum / 2), this.tb_tgtVelocity.Maximum);
            }
        }
        private decimal NuTgtVelocityValue
        {
            get
            {
                return this.nu_tgtVelocity.Value;
            }
            set
            {
                this.nu_tgtVelocity.Value = value;
            }
        }
        /// <summary>
        /// Setting the maximum also sets the minimum to its negative, so the target field always
        /// allows a symmetric range of forward and reverse speeds.
        /// </summary>
        private decimal NuMaxProfileVelocity
        {
            get
            {
                return this.nu_tgtVelocity.Maximum;
            }
            set
            {
                this.nu_tgtVelocity.Maximum = value;
                this.nu_tgtVelocity.Minimum = -nu_tgtVelocity.Maximum;
            }
        }
        /// <summary>
        /// Scales m_maxMotorSpeed down by the factor group's decimal places and uses the result as
        /// the limit of the target velocity field, converted from degrees per second to the current
        /// unit. The field is divided in place, so the value stays reduced for UpdateVelocityUI.
        /// Always returns 0.
        /// </summary>
        private uint UpdateMaxMotorSpeed()
        {
            uint error = 0;
            // Decimal places are clamped to 0..6 before taking the power of ten; with 3 places the
            // multiplicator is 1000 and a raw value of 3000000 becomes 3000.
            uint multiplicator = (uint)Math.Pow(10, Math.Max(Math.Min(m_driveControl.FactorGroup.DecimalPlaces, 6), 0));
            m_maxMotorSpeed /= multiplicator;
            double maxMotorSpeedDec = m_maxMotorSpeed;
            maxMotorSpeedDec = m_driveControl.FactorGroup.ConvertVelocity(VelocityUnits.DegreesPerSecond, m_driveControl.FactorGroup.CurrentVelocityUnit, maxMotorSpeedDec);
            // Off the UI thread the field limit is set later through BeginInvoke, so it may not be
            // updated yet when this method returns.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    // A double too large for decimal throws in the cast, and the limit then falls
                    // back to zero.
                    try
                    {
                        NuMaxProfileVelocity = (decimal)maxMotorSpeedDec;
                    }
                    catch
                    {
                        NuMaxProfileVelocity = decimal.Zero;
                    }
                }));
            }
            else
            {
                try
                {
                    NuMaxProfileVelocity = (decimal)maxMotorSpeedDec;
                }
                catch
                {
                    NuMaxProfileVelocity = decimal.Zero;
                }
            }
            return error;
        }
        /// <summary>
        /// Takes the value from the cached entry when it is valid, otherwise reads it
        /// synchronously. A read error is returned at once and no controls change. On success the
        /// scaled value fills nu_maxVelocitySpeed, and the result of UpdateMaxMotorSpeed is
        /// returned.
        /// </summary>
        private uint GetMaxMotorSpeed()
        {
            uint error = 0;
            var maxMotorSpeedObjMultiplexer = new ODMultiplexer(0x6080);
            ODEBasic maxMotorSpeedObj;
            Device.TryGetParameter(maxMotorSpeedObjMultiplexer, out maxMotorSpeedObj);
            if (maxMotorSpeedObj?.IsValid == true)
            {
                m_maxMotorSpeed = (maxMotorSpeedObj as ObjectDictionaryEntry<uint>).Value;
            }
            else
            {
                error = Device.ReadSync<uint>(maxMotorSpeedObjMultiplexer, out m_maxMotorSpeed);
                if (error != 0)
                {
                    return error;
                }
            }
            // Decimal cannot hold NaN or infinity, so these show as zero; finite values outside
            // the decimal range throw in the cast below and are caught.
            if (double.IsInfinity(Convert.ToDouble(maxMotorSpeedObj.ScaledValueObj)) || double.IsNaN(Convert.ToDouble(maxMotorSpeedObj.ScaledValueObj)))
            {
                nu_maxVelocitySpeed.Value = decimal.Zero;
            }
            else
            {
                try
                {
                    nu_maxVelocitySpeed.Value = (decimal)Convert.ToDouble(maxMotorSpeedObj.ScaledValueObj);
                }
                catch
                {
                    nu_maxVelocitySpeed.Value = decimal.Zero;
                }
            }
            return UpdateMaxMotorSpeed();
        }
        /// <summary>
        /// Moves the slider to match the numeric target velocity: the target is converted to
        /// degrees per second, divided by m_maxMotorSpeed and scaled to the slider half-range.
        /// Calls from other threads re-run on the UI thread.
        /// </summary>
        private void UpdateVelocityUI()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    UpdateVelocityUI();
                }));
                return;
            }
            double v = m_driveControl.FactorGroup.ConvertVelocity(m_driveControl.FactorGroup.CurrentVelocityUnit, VelocityUnits.DegreesPerSecond, (double)NuTgtVelocityValue);
            // With no known maximum speed the ratio cannot be formed, so the slider is centred.
            if (m_maxMotorSpeed == 0)
            {
                TbTgtVelocityValue = 0;
                return;
            }
            // Example: a target of 1500 deg/s, a maximum of 3000 and a half-range of 100 give u =
            // 0.5 and an offset of 50 above centre; a target above the maximum is capped by the
            // setter.
            double u = v / m_maxMotorSpeed;
            TbTgtVelocityValue = (int)(u * TbMaxProfileVelocity);
        }
        /// <summary>
        /// Sends the velocity settings to the drive on the UI thread. The maximum speed goes first,
        /// by PDO when the entry is mapped in either PDO set and by a synchronous write otherwise.
        /// Target velocity, torque limit, acceleration and deceleration then go in one UpdateViaPdo
        /// call.
        /// </summary>
        private void UpdateVelocity()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    UpdateVelocity();
                }));
                return;
            }
            ODMultiplexer maxMotorSpeedObjMultiplexer = new ODMultiplexer(0x6080);
            // The max-speed field is scaled to raw device units by the factor group and cast to
            // uint for the entry.
            uint rawVel = (uint)m_driveControl.FactorGroup.ScaleVelocity(nu_maxVelocitySpeed.Value);
            if (Device.CsPdoIsMapped(maxMotorSpeedObjMultiplexer, true) || Device.UserPdoIsMapped(maxMotorSpeedObjMultiplexer, true))
            {
                m_driveControl.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(maxMotorSpeedObjMultiplexer, rawVel));
            }
            else
            {
                Device.WriteSync<uint>(new ODMultiplexer(0x6080), rawVel);
            }
            // The values are scaled separately: velocity and both ramps by the factor group, and
            // the torque limit by ScaleTorque16Bit.
            m_driveControl.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x60FF), m_driveControl.FactorGroup.ScaleVelocity(NuTgtVelocityValue)), 
                                        new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x2053), ScaleTorque16Bit((double)nu_appTorqueLimit.Value)), 
                                        new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x6083), m_driveControl.FactorGroup.ScaleAcceleration(nu_ProfileAcc.Value)), 
                                        new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x6084), m_driveControl.FactorGroup.ScaleAcceleration(nu_profileDec.Value)));
            // The maximum-speed entry is read back after 700 ms on a thread-pool thread, so the UI
            // thread is not blocked by the wait.
            ThreadPool.QueueUserWorkItem(delegate (object o)
            {
                Thread.Sleep(700);
                Device.Read(new ODMultiplexer(0x6080), 0);
            });
        }
        /// <summary>
        /// On release the slider offset is turned into a target velocity in proportion to the field
        /// limit: offset 50 of half-range 100 with a limit of 3000 gives 1500. UpdateVelocityUI
        /// then re-derives the slider from the field, and UpdateVelocity sends everything.
        /// </summary>
        private void tb_tgtVelocity_MouseUp(object sender, MouseEventArgs e)
        {
            decimal newTgtVelocity = (decimal)((double)TbTgtVelocityValue / TbMaxProfileVelocity * (double)NuMaxProfileVelocity);
            if (NuTgtVelocityValue != newTgtVelocity)
            {
                NuTgtVelocityValue = newTgtVelocity;
            }
            UpdateVelocityUI();
            UpdateVelocity();
        }
        /// <summary>
        /// Any extra parameters are sent first if the check box asks for it, then the operating
        /// mode is set to profile velocity. After a 200 ms pause the set points follow, so they
        /// reach the drive after the mode change.
        /// </summary>
        private void VelocityModeTransferSetPoint(object sender, EventArgs e)
        {
            if (cb_transferWithSetPoint.Checked)
            {
                UpdateAdditionalParameters(true);
            }
            // The mode id is passed as sbyte, the type used for this entry.
            m_driveControl.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x6060), (sbyte)DriveModes.ProfileVelocityMode.ModeId));
            Thread.Sleep(200);
            UpdateVelocity();
        }
        private void tb_tgtVelocity_ValueChanged(object sender, EventArgs e)
        {
            // Slider ValueChanged only carries the slider position into the target velocity field,
            // as mouse-up does. Values are sent to the drive only on mouse-up.
            NuTgtVelocityValue = (decimal)((double)TbTgtVelocityValue / TbMaxProfileVelocity * (double)NuMaxProfileVelocity);
        }
        #region UfTorqueControl
        private decimal NuZeroPointVoltage
        {
            get
            {
                return nu_ZeroPointVoltage.Value;
            }
            set
            {
                nu_ZeroPointVoltage.Value = value;
            }
        }
        private decimal NuVoltageNominalSpeed
        {
            get
            {
                return nu_VoltageNominalSpeed.Value;
            }
            set
            {
                nu_VoltageNominalSpeed.Value = value;
            }
        }
        private decimal NuTorqueStabilizerGain
        {
            get
            {
                return nu_TorqueStabilizerGain.Value;
            }
            set
            {
                nu_TorqueStabilizerGain.Value = value;
            }
        }
        private decimal NuTorqueStabilizerFreq
        {
            get
            {
                return nu_TorqueStabilizerFreq.Value;
            }
            set
            {
                nu_TorqueStabilizerFreq.Value = value;
            }
        }
        /// <summary>
        /// Fills m_ufWord from the cached entry when valid, otherwise from a synchronous read. If
        /// the entry is not in the dictionary, m_ufWord is left unchanged.
        /// </summary>
        private void GetUfWord()
        {
            ODMultiplexer ufWordMultiplexer = new ODMultiplexer(0x2160);
            ODEBasic ufWordObj;
            if (Device.TryGetParameter(ufWordMultiplexer, out ufWordObj))
            {
                if (ufWordObj.IsValid)
                {
                    m_ufWord = (ufWordObj as ObjectDictionaryEntry<ushort>).Value;
                }
                else
                {
                    if (Device.ReadSync<ushort>(ufWordMultiplexer, out m_ufWord) == 0)
                    {
                        m_ufWord = (ufWordObj as ObjectDictionaryEntry<ushort>).Value;
                    }
                }
            }
        }
        /// <summary>
        /// For each of the four float Uf entries, a valid cached value fills its numeric control.
        /// Otherwise a read is started, and this method does not set the control for that entry.
        /// Entries that TryGetParameter does not find are skipped.
        /// </summary>
        private void GetUfParameters()
        {
            ODEBasic obj;

            ODMultiplexer ufParamZeroPointMultiplexer = new ODMultiplexer(0x2161);
            if (Device.TryGetParameter(ufParamZeroPointMultiplexer, out obj))
            {
                if (obj.IsValid)
                {
                    // The float is widened to decimal; a value outside the control's
                    // Minimum..Maximum range is not checked here.
                    nu_ZeroPointVoltage.Value = (decimal)(obj as ObjectDictionaryEntry<float>).Value;
                }
                else
                {
                    Device.Read(new ODMultiplexer(0x2161), 0);
                }
            }
            ODMultiplexer ufParamNomVoltageMultiplexer = new ODMultiplexer(0x2162);
            if (Device.TryGetParameter(ufParamNomVoltageMultiplexer, out obj))
            {
                if (obj.IsValid)
                {
                    nu_VoltageNominalSpeed.Value = (decimal)(obj as ObjectDictionaryEntry<float>).Value;
                }
                else
                {
                    Device.Read(new ODMultiplexer(0x2162), 0);
                }
            }
            ODMultiplexer ufParamStabGainMultiplexer = new ODMultiplexer(0x2163);
            if (Device.TryGetParameter(ufParamStabGainMultiplexer, out obj))
            {
                if (obj.IsValid)
                {
                    nu_TorqueStabilizerGain.Value = (decimal)(obj as ObjectDictionaryEntry<float>).Value;
                }
                else
                {
                    Device.Read(new ODMultiplexer(0x2163), 0);
                }
            }
            ODMultiplexer ufParamStabFreqMultiplexer = new ODMultiplexer(0x2164);
            if (Device.TryGetParameter(ufParamStabFreqMultiplexer, out obj))
            {
                if (obj.IsValid)
                {
                    nu_TorqueStabilizerFreq.Value = (decimal)(obj as ObjectDictionaryEntry<float>).Value;
                }
                else
                {
                    Device.Read(new ODMultiplexer(0x2164), 0);
                }
            }
        }
        /// <summary>
        /// Writes the four Uf parameters synchronously in the order zero point, nominal speed,
        /// stabilizer frequency, stabilizer gain. The extra parameters are sent first when the
        /// check box is set.
        /// </summary>
        private void UpdateUfParameters(bool synchronousWrite)
        {
            if (cb_transferWithSetPoint.Checked)
            {
                UpdateAdditionalParameters(true);
            }
            Device.WriteSync<float>(new ODMultiplexer(0x2161), (float)NuZeroPointVoltage);
            Device.WriteSync<float>(new ODMultiplexer(0x2162), (float)NuVoltageNominalSpeed);
            Device.WriteSync<float>(new ODMultiplexer(0x2164), (float)NuTorqueStabilizerFreq);
            Device.WriteSync<float>(new ODMultiplexer(0x2163), (float)NuTorqueStabilizerGain);
            // After 500 ms a thread-pool thread reads back the Uf word and all four parameters, so
            // the device's cached entries reflect what the drive accepted.
            ThreadPool.QueueUserWorkItem(delegate (object o)
            {
                Thread.Sleep(500);
                Device.Read(new ODMultiplexer(0x2160), 0);
                Device.Read(new ODMultiplexer(0x2161), 0);
                Device.Read(new ODMultiplexer(0x2162), 0);
                Device.Read(new ODMultiplexer(0x2163), 0);
                Device.Read(new ODMultiplexer(0x2164), 0);
            });
        }
        /// <summary>
        /// Asks the drive for default Uf values in two writes of the Uf word. The first write
        /// clears both low bits and the second sets bit 1, so the drive sees a cleared value before
        /// the set one.
        /// </summary>
        private void DefaultValueCalculation()
        {
            ODMultiplexer ufWordMultiplexer = new ODMultiplexer(0x2160);
            // Example: m_ufWord 0x0007 gives 0x0004 here and 0x0006 after the OR below; the higher
            // bits are kept.
            ushort val = (ushort)(m_ufWord & 0xFFFC);
            Device.WriteSync<ushort>(ufWordMultiplexer, val);
            Thread.Sleep(200);
            val = (ushort)(val | 0x0002);
            Device.WriteSync<ushort>(ufWordMultiplexer, val);
            // The word is read back after 500 ms; only if that read succeeds are the four
            // parameters re-read, as they may now hold the computed defaults.
            ThreadPool.QueueUserWorkItem(delegate (object o)
            {
                Thread.Sleep(500);
                if (Device.ReadSync<ushort>(ufWordMultiplexer, out m_ufWord) == 0)
                {
                    Device.Read(new ODMultiplexer(0x2161), 0);
                    Device.Read(new ODMultiplexer(0x2162), 0);
                    Device.Read(new ODMultiplexer(0x2163), 0);
                    Device.Read(new ODMultiplexer(0x2164), 0);
                }
            });
        }
        /// <summary>
        /// Same two-step pattern as DefaultValueCalculation, but sets bit 0: 0x0007 becomes 0x0004
        /// and then 0x0005. Only the Uf word is read back, after 200 ms.
        /// </summary>
        private void SaveUfParameters()
        {
            ODMultiplexer ufWordMultiplexer = new ODMultiplexer(0x2160);
            ushort val = (ushort)(m_ufWord & 0xFFFC);
            Device.WriteSync<ushort>(ufWordMultiplexer, val);
            Thread.Sleep(200);
            val = (ushort)(val | 0x0001);
            Device.WriteSync<ushort>(ufWordMultiplexer, val);
            ThreadPool.QueueUserWorkItem(delegate (object o) 
            { 
                Thread.Sleep(200);
                Device.Read(new ODMultiplexer(0x2160), 0);
            });
        }
        #endregion
        #region CamSupport
        /// <summary>
        /// Fetched through GetCamControl on every access rather than stored in a field.
        /// </summary>
        private CamControl CamControl
        {
            get
            {
                return CamControl.GetCamControl(m_driveControl);
            }
        }
        /// <summary>
        /// Requests CAM mode and blocks the calling thread until the drive reports it or about 3
        /// seconds pass. It returns silently either way, so callers must check CurrentMode if they
        /// need the mode.
        /// </summary>
        private void EnterCamMode()
        {
            if (m_driveControl.CurrentMode == DriveModes.IsdCamMode)
            {
                return;
            }
            m_driveControl.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x6060), DriveModes.IsdCamMode.ModeId));
            // Polls every 50 ms with a 3000 ms budget, which is at most 60 checks.
            for(int cnt = 3000; m_driveControl.CurrentMode != DriveModes.IsdCamMode && cnt > 0; cnt -= 50)
            {
                Thread.Sleep(50);
            }
        }
        private void SetActiveProfile(int profile, bool changeImmediately)
        {
            CamControl.SetActiveProfile(profile, changeImmediately);
        }
        private void SetCamBlendingFields(bool useBlending)
        {
            lbl_minBlendingDistanceUnit.Enabled = useBlending;
            nu_minBlendingDistance.Enabled = useBlending;
        }
        private void OpenCamManagementControl()
        {
            // The management form is placed 10 pixels to the right of this form at the same
            // height.
            Form ctrl = ExtensionEnvironment.Instance.LoadAndShowExtension((ExtensionFactory.Instance as ExtensionFactory).CamManagementExtensionType, Device) as CamProfileManagement;        ctrl.Location = new System.Drawing.Point(Right + 10, Location.Y);
        }
        /// <summary>
        /// Shapes the two parameter inputs to fit the selected command. Commands whose first
        /// parameter is picked from a list leave the send button disabled until CamCmdParam1Updated
        /// sees a selection. Commands with numeric inputs enable it at once.
        /// </summary>
        private void CamCmdChanged()
        {
            // The combo index is offset by one because action value 0 has no entry in the list:
            // index 0 maps to action 1.
            var command = (CamControlWordAction)(cb_camCmd.SelectedIndex + 1);
            switch (command)
            {
                case CamControlWordAction.GoToSetPoint:
                    // The list is filled from Enum.GetValues, which returns the codes ordered by
                    // value; SendCamCommand maps the selected index straight back to a code, so
                    // positions and codes must line up.
                    var directionOptions = (from CamDirectionOptionCode val in System.Enum.GetValues(typeof(CamDirectionOptionCode)) select val.GetDescription()).ToArray();
                    cb_camCmdParam1.Items.Clear();
                    cb_camCmdParam1.Items.AddRange(directionOptions);
                    nu_camCmdParam1.Visible = false;
                    cb_camCmdParam1.Visible = true;
                    lbl_camCmdParam1.Text = "Direction option: ";
                    nu_camCmdParam2.DecimalPlaces = 0;
                    nu_camCmdParam2.Minimum = 0;
                    nu_camCmdParam2.Maximum = UInt16.MaxValue;
                    nu_camCmdParam2.Visible = true;
                    lbl_camCmdParam2.Text = "Time (ms):";
                    btn_camSendCmd.Enabled = false;
                    break;
                case CamControlWordAction.NodeSignalingStatus:
                    cb_camCmdParam1.Visible = false;
                    nu_camCmdParam1.Visible = true;
                    lbl_camCmdParam1.Text = "Node ID: ";
                    nu_camCmdParam1.DecimalPlaces = 0;
                    lbl_camCmdParam2.Text = "Enable (0/1):";
                    nu_camCmdParam2.DecimalPlaces = 0;
                    nu_camCmdParam2.Minimum = 0;
                    nu_camCmdParam2.Maximum = 1;
                    nu_camCmdParam2.Value = 0;
                    nu_camCmdParam2.Visible = true;
                    btn_camSendCmd.Enabled = true;
                    break;
                case CamControlWordAction.RotationStop:
                    var stopOptions = (from RotationStopOptionCode val in System.Enum.GetValues(typeof(RotationStopOptionCode)) select val.GetDescription()).ToArray();
                    cb_camCmdParam1.Items.Clear();
                    cb_camCmdParam1.Items.AddRange(stopOptions);
                    nu_camCmdParam1.Visible = false;
                    cb_camCmdParam1.Visible = true;
                    lbl_camCmdParam1.Text = "Rotation stop option: ";
                    nu_camCmdParam2.DecimalPlaces = 4;
                    nu_camCmdParam2.Minimum = -99999;
                    nu_camCmdParam2.Maximum = 99999;
                    nu_camCmdParam2.Value = 0;
                    nu_camCmdParam2.Visible = true;
                    lbl_camCmdParam2.Text = "Deceleration [rps/s]:";
                    btn_camSendCmd.Enabled = false;
                    break;
                case CamControlWordAction.SegmentParamDuringRuntime:
                    cb_camCmdParam1.Visible = false;
                    nu_camCmdParam1.Visible = true;
                    lbl_camCmdParam1.Text = "Segment ID: ";
                    nu_camCmdParam1.DecimalPlaces = 0;
                    lbl_camCmdParam2.Text = "Parameter [rev]:";
                    nu_camCmdParam2.DecimalPlaces = 4;
                    nu_camCmdParam2.Minimum = -99999;
                    nu_camCmdParam2.Maximum = 99999;
                    nu_camCmdParam2.Value = 0;
                    nu_camCmdParam2.Visible = true;
                    btn_camSendCmd.Enabled = true;
                    break;
                case CamControlWordAction.SetFollowSegment:
                    cb_camCmdParam1.Visible = false;
                    nu_camCmdParam1.Visible = true;
                    lbl_camCmdParam1.Text = "Node ID: ";
                    nu_camCmdParam1.DecimalPlaces = 0;
                    lbl_camCmdParam2.Text = "Segment ID:";
                    nu_camCmdParam2.DecimalPlaces = 0;
                    nu_camCmdParam2.Minimum = 1;
                    nu_camCmdParam2.Maximum = UInt16.MaxValue;
                    nu_camCmdParam2.Value = 1;
                    nu_camCmdParam2.Visible = true;
                    btn_camSendCmd.Enabled = true;
                    break;
                default:
                    cb_camCmdParam1.Visible = false;
                    lbl_camCmdParam1.Text = string.Empty;
                    nu_camCmdParam1.Visible = false;
                    nu_camCmdParam2.Visible = false;
                    lbl_camCmdParam2.Text = string.Empty;
                    btn_camSendCmd.Enabled = false;
                    break;
            }
        }
        /// <summary>
        /// With a list parameter, sending is allowed only once an item is chosen. With numeric
        /// inputs, sending is allowed when the second input is shown. With no inputs, sending stays
        /// disabled.
        /// </summary>
        private void CamCmdParam1Updated()
        {
            if (cb_camCmdParam1.Visible)
            {
                btn_camSendCmd.Enabled = cb_camCmdParam1.SelectedIndex >= 0;
            }
            else if (nu_camCmdParam2.Visible)
            {
                btn_camSendCmd.Enabled = true;
            }
            else
            {
                btn_camSendCmd.Enabled = false;
            }
        }
        private void CamCmdParam2Updated()
        {
            //nothing more to set
        }
        /// <summary>
        /// Builds a control word from zero for the selected command and sends it only when the
        /// inputs form a valid command. An unknown command, no list selection or an index with no
        /// matching code sends nothing.
        /// </summary>
        private void SendCamCommand()
        {
            var command = (CamControlWordAction)(cb_camCmd.SelectedIndex + 1);
            CamControlWord camCtrlWord = new CamControlWord(0);
            bool allowed;
            switch (command)
            {
                case CamControlWordAction.GoToSetPoint:
                    if (cb_camCmdParam1.SelectedIndex >= 0)
                    {
                        // The list index is cast to the option code and then checked with
                        // Enum.IsDefined, so an index without a defined code is refused.
                        var directionOption = (CamDirectionOptionCode)(UInt16)cb_camCmdParam1.SelectedIndex;
                        if (System.Enum.IsDefined(typeof(CamDirectionOptionCode), directionOption))
                        {
                            // The explicit decimal-to-UInt16 conversion throws for values outside
                            // 0..65535; the field limits set in CamCmdChanged keep the time inside
                            // that range.
                            UInt16 time = (UInt16)nu_camCmdParam2.Value;
                            camCtrlWord.SetValue(command, (UInt16)directionOption, time, 0);
                            allowed = true;
                        }
                        else
                        {
                            allowed = false;
                        }
                    }
                    else
                    {
                        allowed = false;
                    }
                    break;
                case CamControlWordAction.NodeSignalingStatus:
                    {
                        UInt16 nodeID = (UInt16)nu_camCmdParam1.Value;
                        UInt16 enabled = (UInt16)nu_camCmdParam2.Value;
                        camCtrlWord.SetValue(command, nodeID, enabled, 0);
                        allowed = true;
                    }
                    break;
                case CamControlWordAction.RotationStop:
                    if (cb_camCmdParam1.SelectedIndex >= 0)
                    {
                        var rotationStopOption = (RotationStopOptionCode)(UInt16)cb_camCmdParam1.SelectedIndex;
                        if (System.Enum.IsDefined(typeof(RotationStopOptionCode), rotationStopOption))
                        {
                            float deceleration = (float)nu_camCmdParam2.Value;
                            // The float overload of SetValue takes the option and the deceleration
                            // without the trailing zero used by the UInt16 overload.
                            camCtrlWord.SetValue(command, (UInt16)rotationStopOption, deceleration);
                            allowed = true;
                        }
                        else
                        {
                            allowed = false;
                        }
                    }
                    else
                    {
                        allowed = false;
                    }
                    break;
                case CamControlWordAction.SegmentParamDuringRuntime:
                    {
                        UInt16 segment_id = (UInt16)nu_camCmdParam1.Value;
                        float parameter = (float)nu_camCmdParam2.Value;
                        camCtrlWord.SetValue(command, segment_id, parameter);
                        allowed = true;
                    }
                    break;
                case CamControlWordAction.SetFollowSegment:
                    {
                        UInt16 nodeID = (UInt16)nu_camCmdParam1.Value;
                        UInt16 segmentID = (UInt16)nu_camCmdParam2.Value;
                        camCtrlWord.SetValue(command, nodeID, segmentID, 0);
                        allowed = true;
                    }
                    break;
                default:
                    allowed = false;
                    break;
            }
            if (allowed)
            {
                CamControl.SendCommand(camCtrlWord);
            }
        }
        /// <summary>
        /// Builds the status text on a thread-pool thread and hands only the finished string to the
        /// UI thread. Each StatusWord read goes through the CamControl property again.
        /// </summary>
        private void DisplayCamStatus()
        {
            ThreadPool.QueueUserWorkItem(delegate (object o)
            {
                StringBuilder sb = new StringBuilder();
                if (CamControl.StatusWord.StatusCode == CamStatusCode.None)
                {
                    // With no status a single space is shown, which replaces any earlier text in
                    // the box.
                    sb.AppendLine(" ");
                }
                else
                {
                    sb.AppendLine(CamControl.StatusWord.StatusCode.GetDescription());
                    sb.AppendLine(CamControl.StatusWord.Parameter1Description + ": " + CamControl.StatusWord.Parameter1ValueDescription);
                    // The first parameter is always shown. Some codes add the second parameter's
                    // described value, others its raw 32-bit value, and codes not listed add
                    // nothing more.
                    switch (CamControl.StatusWord.StatusCode)
                    {
                        case CamStatusCode.FollowingError:
                            break;
                        case CamStatusCode.NodePassed:
                        case CamStatusCode.BadParameterFollowingNode:
                        case CamStatusCode.ResultOfDynamicAlignment:
                            sb.AppendLine(CamControl.StatusWord.Parameter2Description + ": " + CamControl.StatusWord.Parameter2ValueDescription);
                            break;
                        case CamStatusCode.BadParameterSegment:
                        case CamStatusCode.CorrectionAngleIndication:
                        case CamStatusCode.FlyingStopAngleIndication:
                            // Invariant culture keeps the number's format the same on any system
                            // locale.
                            sb.AppendLine(CamControl.StatusWord.Parameter2Description + ": " + CamControl.StatusWord.Parameter2_32bit.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            break;

                    }
                }
                String status = sb.ToString();
                BeginInvoke(new MethodInvoker(() =>
                {
                    tb_status.Text = status;
                }));
            });
        }
        /// <summary>
        /// Enables the CAM command inputs only while the drive is in CAM mode. On leaving the mode
        /// the send button is turned off. On entering it, CamCmdChanged rebuilds the parameter
        /// layout and button state for the current command.
        /// </summary>
        private void OnModeChangeCamSpecific()
        {
            var enable = m_driveControl.CurrentMode == DriveModes.IsdCamMode;
            cb_camCmd.Enabled = enable;
            nu_camCmdParam1.Enabled = enable;
            nu_camCmdParam2.Enabled = enable;
            cb_camCmdParam1.Enabled = enable;
            if (!enable)
            {
                btn_camSendCmd.Enabled = false;
                return;
            }
            CamCmdChanged();
        }
        #endregion
        #region GearRatio
        /// <summary>
        /// Shows numerator divided by denominator next to the inputs; the decimal division throws
        /// DivideByZeroException when the denominator is zero.
        /// </summary>
        private void UpdateGearRatio()
        {
            var ratio = nu_gearRatioNum.Value / nu_gearRatioDenom.Value;
            // The format shows up to five decimals without trailing zeros: 3/2 shows " = 1.5" and
            // 1/3 shows " = 0.33333".
            lbl_gearRatio.Text = " = " + ratio.ToString("#####0.#####");
        }
        #endregion
	}
}
