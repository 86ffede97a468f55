/*
 * Runs a window that shows and commands one drive device. OnSetDevice binds the drive control
 * object and its state, mode and CAM events, and FormClosing undoes those bindings. Once the
 * window handle exists, the form registers itself as a listener for a fixed set of object
 * dictionary entries. On load, if the drive is online, values are requested on a worker thread.
 * Commands that wait for the drive (state changes, the set point handshake, entering CAM mode) run
 * on thread pool threads and come back to the UI thread through BeginInvoke. Torque values are
 * converted to and from thousandths of the motor rated torque.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.ToolboxHelp;
using Dorrevia.Toolbox.Util;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// Drive control subtool: state, set points and parameters of one DS402 drive.
    /// </summary>
    public partial class DriveControlSubtool : ExtensionForm, IOdeValueChangedEventListener
    {
        /// <summary>
        /// Minimum time in ms between two display updates of the same actual value.
        /// </summary>
        private const int PDO_UPDATE_INTERVAL = 100;

        /// <summary>
        /// Set in OnSetDevice and used without null checks by the handlers, the load code and the
        /// set point methods, so a device must be set before any of them run.
        /// </summary>
        private DriveControlDs402 m_driveControl;

        /// <summary>
        /// DateTime.MinValue lies further back than any 100 ms interval, so the first position,
        /// velocity and torque value received is not held back by PDO_UPDATE_INTERVAL.
        /// </summary>
        private DateTime m_lastActPosPdoTimestamp = DateTime.MinValue;
        private DateTime m_lastActVelPdoTimestamp = DateTime.MinValue;
        private DateTime m_lastActTorquePdoTimestamp = DateTime.MinValue;

        /// <summary>
        /// These three are read on load only when the device is online, and otherwise keep their
        /// default of zero.
        /// </summary>
        private uint m_maxMotorSpeed;
        private ushort m_maxTorque;
        private ushort m_ufWord;

        private List<Label> m_positionLabels = new List<Label>();
        private List<Label> m_velocityLabels = new List<Label>();
        private List<Label> m_accelerationLabels = new List<Label>();

        /// <summary>
        /// One static instance is shared by all forms, and the same object is passed to
        /// AddEventListener and RemoveEventListener, so removal gets exactly the multiplexer that
        /// was registered.
        /// </summary>
        private static ODMultiplexer ufWordMux = new ODMultiplexer(0x2160);

        /// <summary>
        /// Registration happens only once per form, so if the handle is created again, every
        /// listener is not added a second time.
        /// </summary>
        private bool m_listenersRegistered;

        public DriveControlSubtool()
        {
            InitializeComponent();
            InitUnitLabels();

            // Eight entries, "Profile 1" to "Profile 8", whose zero-based SelectedIndex (0 to 7)
            // goes straight to SetActiveProfile.
            cb_camActiveProfile.Items.AddRange(Enumerable.Range(1, 8).Select(i => (object)("Profile " + i)).ToArray());
            cb_camActiveProfile.SelectedIndex = 0;
            cb_camCtrlParamSrc.SelectedIndex = 0;
            // Combo index 0 is enum value 1 (see CamCmdChanged), so "None" is left out.
            cb_camCmd.Items.AddRange((from CamControlWordAction val in Enum.GetValues(typeof(CamControlWordAction))
                                      where (int)val > 0
                                      orderby (int)val
                                      select (object)EnumHelper.GetDescription(val)).ToArray());
            cb_syncMode.SelectedIndex = 0;
            cb_syncDirection.SelectedIndex = 0;
        }

        #region Extension form overrides

        protected override string HelpKeyword
        {
            get { return "Drive Control"; }
        }

        protected override string HelpNamespace
        {
            get { return string.Empty; }
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
        }

        /// <summary>
        /// The form keeps no state between sessions, so an empty state object is returned.
        /// </summary>
        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            return new EmptyExtensionState();
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            return this.GetType().AssemblyQualifiedName;
        }

        protected override void OnSetDevice()
        {
            Text = "Drive Control [ID = " + Device.ID.ToString() + "]";
            // The "as" cast passes null when the device is not a DriveDevice.
            m_driveControl = DriveControlDs402.GetDriveControl(Device as DriveDevice);

            homingModeControl.SetDevice(Device as DriveDevice);

            // Every handler subscribed here is removed again in the FormClosing delegate below.
            m_driveControl.StateChanged += m_driveControl_StateChanged;
            m_driveControl.CurrentModeChanged += m_driveControl_CurrentModeChanged;
            CamControl.CamStatusUpdated += CamControl_CamStatusUpdated;
            RegisterForFactorGroupChanges();

            // Value listeners are removed together with the events. ufWordMux is removed
            // separately because it is the shared static instance.
            FormClosing += delegate
            {
                m_driveControl.StateChanged -= m_driveControl_StateChanged;
                m_driveControl.CurrentModeChanged -= m_driveControl_CurrentModeChanged;
                CamControl.CamStatusUpdated -= CamControl_CamStatusUpdated;
                UnregisterEventHandlers();
                Device.RemoveEventListener(ufWordMux, this);
            };
        }

        #endregion

        #region Event handling

        /// <summary>
        /// The value events are marshalled to the UI thread, so the listeners are added once the
        /// window handle exists.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // BeginInvoke needs a handle, so listeners are added only after the handle exists and
            // only when a device has been set.
            if (Device != null && !m_listenersRegistered)
            {
                m_listenersRegistered = true;
                RegisterEventHandlers();
            }
        }

        private void RegisterEventHandlers()
        {
            // Whole-object listeners for these 21 indexes. The indexes read on load are a subset
            // of them, so the read results reach this form.
            ushort[] indexes = { 0x6081, 0x6083, 0x6084, 0x6085, 0x60FF, 0x6071, 0x6087, 0x607A, 0x6080, 0x607F,
                                 0x2053, 0x6064, 0x606C, 0x6077, 0x605D, 0x60F2, 0x2003, 0x2161, 0x2162, 0x2163, 0x2164 };
            foreach (ushort index in indexes)
            {
                Device.AddEventListener(new ODMultiplexer(index), this);
            }

            // Only subindexes 1 and 2 of 0x200A are listened to, not the whole object.
            Device.AddEventListener(new ODMultiplexer(0x200A, 0x01), this);
            Device.AddEventListener(new ODMultiplexer(0x200A, 0x02), this);
            Device.AddEventListener(ufWordMux, this);

            // Matches positionParamSubindexes1, so values read back for parameter set 1 reach this
            // listener.
            foreach (byte subindex in new byte[] { 1, 2, 4, 5 })
            {
                Device.AddEventListener(new ODMultiplexer(0x2013, subindex), this);
            }

            // Matches positionParamSubindexes2, the position entries of parameter set 2.
            for (byte i = 1; i <= 4; ++i)
            {
                Device.AddEventListener(new ODMultiplexer(0x2015, i), this);
            }

            // Subindexes 1 to 6 of both velocity objects are listened to. This covers the
            // subindexes 1 to 4 that ControlParameterMultiplexers uses.
            for (byte i = 1; i <= 6; ++i)
            {
                Device.AddEventListener(new ODMultiplexer(0x2012, i), this);
                Device.AddEventListener(new ODMultiplexer(0x2014, i), this);
            }
        }

        private void DriveControlSubtool_Load(object sender, EventArgs e)
        {
            // Labels, unit values, drive state, CAM layout and gear ratio are set up even when the
            // drive is offline. Only the device reads below depend on the online state.
            UpdateUnitLabels();
            UpdateUnitValues();
            ShowDriveState();
            OnModeChangeCamSpecific();
            SetCamBlendingFields(cb_camBlending.Checked);
            UpdateGearRatio();

            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
            {
                return;
            }

            GetMaxMotorSpeed();
            GetMaxTorque();
            UpdateTorqueAdditionalParameters();
            GetUfWord();
            GetUfParameters();
            DisplayCamStatus();

            // The remaining values arrive through the registered listeners.
            ThreadPool.QueueUserWorkItem(o =>
            {
                ushort[] indexes = { 0x6081, 0x6083, 0x6084, 0x6085, 0x60FF, 0x6071, 0x607A, 0x607F, 0x2053, 0x605D, 0x60F2 };
                foreach (ushort index in indexes)
                {
                    Device.Read(new ODMultiplexer(index), 0);
                }

                // Both controller parameter sets are requested, eight entries each.
                ReadControlParameters(1);
                ReadControlParameters(2);
            });
        }

        private void m_driveControl_StateChanged(object sender, StateChangedEventArgs e)
        {
            // State events can arrive from any thread. BeginInvoke needs a live handle, so events
            // after disposal or before the handle exists are dropped.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            // ShowDriveState touches controls, so it is queued on the UI thread.
            BeginInvoke((MethodInvoker)ShowDriveState);
        }

        private void m_driveControl_CurrentModeChanged(object sender, EventArgs e)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            BeginInvoke((MethodInvoker)delegate
            {
                ShowDriveState();
                // A mode change also updates the CAM specific controls, not just the mode text.
                OnModeChangeCamSpecific();
            });
        }

        private void CamControl_CamStatusUpdated(object sender, EventArgs e)
        {
            // Same disposal and handle guard as the other drive events.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            DisplayCamStatus();
        }

        private void ShowDriveState()
        {
            IDeviceState state = m_driveControl.CurrentState;
            // A null state or mode shows an empty box instead of failing.
            tb_driveState.Text = state != null ? state.Name : string.Empty;
            tb_driveMode.Text = m_driveControl.CurrentMode != null ? m_driveControl.CurrentMode.Name : string.Empty;
        }

        #endregion

        #region State machine

        private void btn_enable_Click(object sender, EventArgs e)
        {
            // DoAutoStartup, SwitchOff and ResetError each return false on failure, which
            // RunDriveCommand turns into an error box.
            RunDriveCommand(drive => drive.DoAutoStartup(), "Enabling the drive failed.");
        }

        private void btn_switchOff_Click(object sender, EventArgs e)
        {
            RunDriveCommand(drive => drive.SwitchOff(), "Switching off the drive failed.");
        }

        private void btn_resetError_Click(object sender, EventArgs e)
        {
            RunDriveCommand(drive => drive.ResetError(), "Resetting the drive error failed.");
        }

        /// <summary>
        /// The state commands wait for the drive's answer, so they run on a worker thread.
        /// </summary>
        private void RunDriveCommand(Func<DriveDevice, bool> command, string errorText)
        {
            DriveDevice drive = Device as DriveDevice;
            // The state group stays disabled while a command runs, so a second command cannot
            // start before the first one answers.
            gb_state.Enabled = false;
            ThreadPool.QueueUserWorkItem(o =>
            {
                bool success = command(drive);
                // After the command, with or without success, the group is enabled again and the
                // state is redrawn on the UI thread.
                BeginInvoke((MethodInvoker)delegate
                {
                    gb_state.Enabled = true;
                    ShowDriveState();
                    if (!success)
                    {
                        MessageBox.Show(this, errorText, "Drive Control", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                });
            });
        }

        #endregion

        #region Axis

        /// <summary>
        /// Writes profile velocity, acceleration, deceleration and quick stop deceleration. Before
        /// a set point they are written synchronously, so the drive holds them when the set point
        /// arrives.
        /// </summary>
        private void UpdateAdditionalParameters(bool synchronousWrite)
        {
            // The four values are read from the fields and scaled through the factor group on the
            // calling thread. The velocity is cast to uint.
            var values = new KeyValuePair<ODMultiplexer, object>[]
            {
                new KeyValuePair<ODMultiplexer, object>(profVelMux, (uint)m_driveControl.FactorGroup.ScaleVelocity(nuPv.Value)),
                new KeyValuePair<ODMultiplexer, object>(profAccMux, m_driveControl.FactorGroup.ScaleAcceleration(nu_ProfileAcc.Value)),
                new KeyValuePair<ODMultiplexer, object>(profDecMux, m_driveControl.FactorGroup.ScaleAcceleration(nu_profileDec.Value)),
                new KeyValuePair<ODMultiplexer, object>(qsDecMux, m_driveControl.FactorGroup.ScaleAcceleration(nuQSD.Value))
            };

            if (synchronousWrite)
            {
                foreach (var value in values)
                {
                    // Convert.ToUInt32 throws OverflowException for a negative value, so every
                    // scaled value must be zero or above for this path.
                    Device.WriteSync(value.Key, Convert.ToUInt32(value.Value));
                }

                return;
            }

            // In the PDO path, the values are read back 200 ms later on a worker thread, so the
            // fields can show what the drive holds.
            m_driveControl.UpdateViaPdo(values);
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(200);
                foreach (var value in values)
                {
                    Device.Read(value.Key, 0);
                }
            });
        }

        #endregion

        #region Profile position

        /// <summary>
        /// Starts a profile position move to the given raw position with the set point handshake:
        /// control bit 4 rises with the new target and falls once the drive acknowledges it with
        /// status bit 12. Bit 6 selects a relative move.
        /// </summary>
        private void TransferSetPoint(int position)
        {
            // The radio button is read here, on the UI thread, because the worker must not touch
            // controls.
            bool relative = rb_relMotion.Checked;
            ThreadPool.QueueUserWorkItem(o => TransferSetPointAndWait(position, relative, true));
        }

        private bool TransferSetPointAndWait(int position, bool relative, bool changeImmediately)
        {
            // When the drive is not in profile position mode, it is switched with a 1000 ms limit.
            // If the switch fails, no set point is sent and false is returned.
            if (m_driveControl.CurrentMode != DriveModes.ProfilePositionMode
                && !m_driveControl.SetModeSync(enumModesOfOperation.pp_mode, 1000))
            {
                return false;
            }

            IDriveMode mode = m_driveControl.CurrentMode;
            // Bit 4 is cleared first so that the later rise is a real edge. Bit 5 carries the
            // change-immediately flag.
            mode.SetControlBitValue(4, false);
            mode.SetControlBitValue(5, changeImmediately);
            mode.SetControlBitValue(6, relative);
            // The target and the control word with bit 4 low go out together, so the target is in
            // place before the rising edge.
            m_driveControl.UpdateViaPdo(
                new KeyValuePair<ODMultiplexer, object>(DriveConstants.targetPosMux, position),
                new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(Groups.ControlWord), m_driveControl.CurrentControlWord.ToODValue()));

            mode.SetControlBitValue(4, true);
            m_driveControl.UpdateViaPdo(
                new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(Groups.ControlWord), m_driveControl.CurrentControlWord.ToODValue()));

            bool acknowledged = false;
            // Bit 12 is polled every 20 ms for at most 2000 ms, which is 100 checks.
            for (int timeout = 2000; timeout > 0; timeout -= 20)
            {
                if (m_driveControl.CurrentStatusWord[12])
                {
                    acknowledged = true;
                    break;
                }

                Thread.Sleep(20);
            }

            // Bit 4 is cleared whether or not the drive acknowledged, so the next set point again
            // starts from a low bit.
            mode.SetControlBitValue(4, false);
            m_driveControl.UpdateViaPdo(
                new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(Groups.ControlWord), m_driveControl.CurrentControlWord.ToODValue()));

            return acknowledged;
        }

        /// <summary>
        /// Absolute move to the first position followed, as a buffered set point, by the move back
        /// to the second position.
        /// </summary>
        private void PerformAbsoluteContinuous()
        {
            // Both positions are scaled on the UI thread before the worker starts.
            int first = m_driveControl.FactorGroup.ScalePosition(nuDeg.Value);
            int second = m_driveControl.FactorGroup.ScalePosition(nuDeg2.Value);
            ThreadPool.QueueUserWorkItem(o =>
            {
                // The second, buffered set point (change immediately off) is sent only if the
                // drive acknowledged the first.
                if (TransferSetPointAndWait(first, false, true))
                {
                    TransferSetPointAndWait(second, false, false);
                }
            });
        }

        private void OpenPositioningOptionsControl()
        {
            // The "as" cast gives null when the loaded extension is not a PositioningOptionTool.
            // In that case the window is left where it is.
            Form ctrl = ExtensionEnvironment.Instance.LoadAndShowExtension((ExtensionFactory.Instance as ExtensionFactory).PositioningOptionsExtensionType, Device) as PositioningOptionTool;
            if (ctrl != null)
            {
                // Opens 10 px right of this form, level with its top.
                ctrl.Location = new System.Drawing.Point(Right + 10, Location.Y);
            }
        }

        #endregion

        #region CAM

        private void btn_camEnterMode_Click(object sender, EventArgs e)
        {
            // The wait cursor is shown while EnterCamMode runs on a worker thread, and the default
            // cursor is restored on the UI thread afterwards.
            Cursor = Cursors.WaitCursor;
            ThreadPool.QueueUserWorkItem(o =>
            {
                EnterCamMode();
                BeginInvoke((MethodInvoker)delegate { Cursor = Cursors.Default; });
            });
        }

        private void btn_camChangeProfile_Click(object sender, EventArgs e)
        {
            // The combo index (0 to 7) is passed unchanged, together with the change-immediately
            // flag.
            SetActiveProfile(cb_camActiveProfile.SelectedIndex, cb_camChangeImmediately.Checked);
        }

        #endregion

        #region U/f Mode

        private void btn_UfModeSaveParams_Click(object sender, EventArgs e)
        {
            SaveUfParameters();
        }

        #endregion

        #region Control parameters

        /// <summary>
        /// Subindexes of the control parameter objects in field order: velocity proportional,
        /// integral, input filter and derivative, then position proportional, derivative,
        /// integral and feed forward.
        /// </summary>
        private static readonly byte[] velocityParamSubindexes = { 1, 2, 3, 4 };
        /// <summary>
        /// Set 1 position entries skip subindex 3, while set 2 uses 1 to 4. Each array lines up
        /// element by element with the last four fields of ControlParameterFields.
        /// </summary>
        private static readonly byte[] positionParamSubindexes1 = { 1, 2, 4, 5 };
        private static readonly byte[] positionParamSubindexes2 = { 1, 2, 3, 4 };

        /// <summary>
        /// Order must match ControlParameterMultiplexers index by index, because
        /// UpdateControlParameters pairs field i with multiplexer i.
        /// </summary>
        private NumericUpDown[] ControlParameterFields(int parameterSet)
        {
            return parameterSet == 1
                ? new[] { nu_velProp1, nu_velInt1, nu_velIn1, nu_velDer1, nu_posProp1, nu_posDer1, nu_posInt1, nu_posFeedForw1 }
                : new[] { nu_velProp2, nu_velInt2, nu_velIn2, nu_velDer2, nu_posProp2, nu_posDer2, nu_posInt2, nu_posFeedForw2 };
        }

        private ODMultiplexer[] ControlParameterMultiplexers(int parameterSet)
        {
            // Set 1 maps to 0x2012/0x2013, and any other value to 0x2014/0x2015. For example, set
            // 2 yields 0x2014:1-4 followed by 0x2015:1-4.
            ushort velocityIndex = (ushort)(parameterSet == 1 ? 0x2012 : 0x2014);
            ushort positionIndex = (ushort)(parameterSet == 1 ? 0x2013 : 0x2015);
            byte[] positionSubindexes = parameterSet == 1 ? positionParamSubindexes1 : positionParamSubindexes2;

            return velocityParamSubindexes.Select(s => new ODMultiplexer(velocityIndex, s))
                .Concat(positionSubindexes.Select(s => new ODMultiplexer(positionIndex, s)))
                .ToArray();
        }

        /// <summary>
        /// Writes the eight controller parameters of set 1 or 2 and reads them back, so the
        /// fields show what the drive accepted.
        /// </summary>
        private void UpdateControlParameters(int parameterSet, bool synchronousWrite)
        {
            NumericUpDown[] fields = ControlParameterFields(parameterSet);
            ODMultiplexer[] multiplexers = ControlParameterMultiplexers(parameterSet);

            // Each field is written as a float, either waiting for each write or not.
            for (int i = 0; i < fields.Length; i++)
            {
                if (synchronousWrite)
                {
                    Device.WriteSync<float>(multiplexers[i], (float)fields[i].Value);
                }
                else
                {
                    Device.Write(multiplexers[i], (float)fields[i].Value);
                }
            }

            // After 200 ms on a worker thread, the set is read back so the fields show the values
            // the drive accepted.
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(200);
                ReadControlParameters(parameterSet);
            });
        }

        private void ReadControlParameters(int parameterSet)
        {
            // Only requests are issued here. The values come back through the listeners registered
            // for these subindexes.
            foreach (ODMultiplexer multiplexer in ControlParameterMultiplexers(parameterSet))
            {
                Device.Read(multiplexer, 0);
            }
        }

        #endregion

        #region Torque scaling

        /// <summary>
        /// Motor rated torque (0x6076). Torque objects are given in thousandths of it.
        /// </summary>
        private uint MotorRatedTorque
        {
            // Every access uses the cached parameter if it is valid, and otherwise falls back to a
            // synchronous read. A single conversion therefore may cost one device read.
            get
            {
                uint ratedTorque = 0;
                if (Device.TryGetParameter(DriveConstants.motorRatedTorqueMux, out ODEBasic ratedTorqueP) && ratedTorqueP.IsValid)
                {
                    ratedTorque = Convert.ToUInt32(ratedTorqueP.ValueObj);
                }
                else
                {
                    Device.ReadSync(DriveConstants.motorRatedTorqueMux, out ratedTorque);
                }

                return ratedTorque;
            }
        }

        /// <summary>
        /// Torque in the rated torque's unit to a 16 bit value in thousandths of the rated torque.
        /// </summary>
        private ushort ScaleTorque16Bit(double torque)
        {
            // The division is done in double and then truncated by the cast. For example, with a
            // rated torque of 2000, a torque of 500 gives 500 / 2000 * 1000 = 250.
            return (ushort)(torque / MotorRatedTorque * 1000.0);
        }

        /// <summary>
        /// Torque (or torque slope) to a 32 bit value in thousandths of the rated torque.
        /// </summary>
        private uint ScaleTorque32Bit(double torque)
        {
            // Same scaling as the 16 bit form, but with a uint result for 32 bit objects such as
            // the torque slope.
            return (uint)(torque / MotorRatedTorque * 1000.0);
        }

        /// <summary>
        /// A value in thousandths of the rated torque back to the rated torque's unit.
        /// </summary>
        private double ReverseScaleTorque(int value)
        {
            // The inverse of the scaling. With a rated torque of 2000, a value of 250 gives 250 *
            // 2000 / 1000 = 500.
            return value * (double)MotorRatedTorque / 1000.0;
        }

        #endregion
    }
}
