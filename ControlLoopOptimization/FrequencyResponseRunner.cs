/*
 * Runs a frequency response measurement on one drive. Configure switches the drive's mode and
 * writes the frequency list and excitation settings on a pool thread. Run enables the drive and
 * sends a control-word edge to start the run. Received status words then move the run from Running
 * to Acquiring, and Abort steps the drive back to SwitchOnDisabled and waits for that transition
 * to settle. All progress goes through the Status object and its StateChanged event, with failure
 * text in LastErrorString; Run needs a successful Configure first, and a completed Abort clears
 * that flag again.
 */
using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System.Threading;
using Dorrevia.Toolbox.ExtensionSet500;

namespace Dorrevia.Toolbox.ControlLoopOptimization
{
    class FrequencyResponseRunner
    {
        /// <summary>
        /// Each multiplexer pairs the measurement object index with one subindex and is reused for
        /// every write; the constants below are compile-time values, so using them before their
        /// declaration is valid.
        /// </summary>
        private static readonly ODMultiplexer pointCountMux = new ODMultiplexer(FRM_INDEX, FRM_POINT_COUNT_SUBINDEX);
        private static readonly ODMultiplexer pointsMux = new ODMultiplexer(FRM_INDEX, FRM_POINTS_SUBINDEX);
        private static readonly ODMultiplexer modeMux = new ODMultiplexer(FRM_INDEX, FRM_MODE_SUBINDEX);
        private static readonly ODMultiplexer amplitudeMux = new ODMultiplexer(FRM_INDEX, FRM_AMPLITUDE_SUBINDEX);
        private static readonly ODMultiplexer amplitudeTypeMux = new ODMultiplexer(FRM_INDEX, FRM_AMPLITUDE_TYPE_SUBINDEX);
        private static readonly ODMultiplexer excitationBiasMux = new ODMultiplexer(FRM_INDEX, FRM_EXCITATION_BIAS_SUBINDEX);
        /// <summary>
        /// Addresses the whole rated-torque object with no subindex, read by MotorRatedTorque.
        /// </summary>
        private static readonly ODMultiplexer motorRatedTorqueMux = new ODMultiplexer(MOTOR_RATED_TORQUE_INDEX);

        private const ushort FRM_INDEX = 0x3100;
        private const byte FRM_POINT_COUNT_SUBINDEX = 0x01;
        private const byte FRM_POINTS_SUBINDEX = 0x02;
        private const byte FRM_MODE_SUBINDEX = 0x03;
        private const byte FRM_AMPLITUDE_SUBINDEX = 0x04;
        private const byte FRM_AMPLITUDE_TYPE_SUBINDEX = 0x05;
        private const byte FRM_EXCITATION_BIAS_SUBINDEX = 0x06;

        private const ushort MOTOR_RATED_TORQUE_INDEX = 0x6076;

        private DriveControlDs402 m_driveControl;
        /// <summary>
        /// Static, so every runner instance locks the same object even though each instance has its
        /// own m_stateCheck flag.
        /// </summary>
        private static object m_stateCheckLock = new object();
        /// <summary>
        /// True while a DoTransition worker is waiting for the drive to reach its target state;
        /// Abort's worker polls it and acts only after it goes false.
        /// </summary>
        private bool m_stateCheck = false;

        public DriveDevice Device { get; private set; }

        public FrequencyResponseRunStatus Status { get; private set; }

        public string LastErrorString { get; private set; }

        public FrequencyResponseRunner(DriveDevice device)
        {
            Device = device;
            // The drive controller is fetched once, and its status-word event feeds
            // m_driveControl_StatusWordReceived for the life of this runner.
            m_driveControl = DriveControlDs402.GetDriveControl(Device);

            // Starts as Ready only when the device manager reports the device online, otherwise
            // Offline; Configured starts false, so Run is refused until Configure succeeds.
            var initialRunState = DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online ? FrequencyResponseRunState.Ready : FrequencyResponseRunState.Offline;
            Status = new FrequencyResponseRunStatus(initialRunState);

            m_driveControl.StatusWordReceived += m_driveControl_StatusWordReceived;
        }

        /// <summary>
        /// Returns at once and reports later through Status: Ready with Configured true on success,
        /// Ready with Configured false after a mode or configuration failure, and Offline when the
        /// device is offline, with LastErrorString set in every failure case.
        /// </summary>
        public void Configure(FrequencyResponseConfiguration configuration)
        {
            // Set on the calling thread, so StateChanged fires with Configuring before the worker
            // starts.
            Status.State = FrequencyResponseRunState.Configuring;
            ThreadPool.QueueUserWorkItem((o) =>
            {
                if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
                {
                    LastErrorString = "The drive is offline.";
                    Status.Update(FrequencyResponseRunState.Offline, false);
                    return;
                }

                // The mode is set before any parameter is written; 3000 is the timeout passed to
                // SetModeSync.
                if (!m_driveControl.SetModeSync(DriveModes.FrequencyResponseMode.ModeId, 3000))
                {
                    LastErrorString = "The mode of operation could not be set to Frequency Response Measurement.";
                    Status.Update(FrequencyResponseRunState.Ready, false);
                    return;
                }

                // Short-circuit evaluation: if validation fails, nothing is written to the drive.
                if (!CheckConfiguration(ref configuration)
                   || !SetConfigurationOnDrive(ref configuration))
                {
                    Status.Update(FrequencyResponseRunState.Ready, false);
                    return;
                }

                Status.Update(FrequencyResponseRunState.Ready, true);
            });
        }

        /// <summary>
        /// Accepts 10 to 100 frequencies inclusive and any non-zero amplitude, so a null list, 9
        /// frequencies or 101 frequencies are rejected; the configuration itself is not changed.
        /// </summary>
        private bool CheckConfiguration(ref FrequencyResponseConfiguration configuration)
        {
            if (configuration.Frequencies == null || configuration.Frequencies.Count < 10 || configuration.Frequencies.Count > 100)
            {
                LastErrorString = "Invalid frequency configuration.";
                return false;
            }

            if (configuration.Amplitude == 0)
            {
                LastErrorString = "Invalid amplitude configuration.";
                return false;
            }

            return true;
        }

        private bool SetConfigurationOnDrive(ref FrequencyResponseConfiguration configuration)
        {
            // Each frequency is narrowed to a 4-byte float in the platform's byte order and
            // appended, so 10 frequencies give a 40-byte block.
            var frequencyBytes = new List<byte>();

            foreach (var frequency in configuration.Frequencies)
            {
                frequencyBytes.AddRange(BitConverter.GetBytes((float)frequency));
            }

            bool result = true;

            // The &= operator always evaluates its right side, so all six writes are attempted
            // even after one fails; result stays true only if every write returned 0.
            result &= Device.WriteSync(pointCountMux, (ushort)configuration.Frequencies.Count) == 0;
            result &= Device.WriteSync(pointsMux, frequencyBytes.ToArray()) == 0;
            result &= Device.WriteSync(modeMux, (byte)configuration.Mode) == 0;
            result &= Device.WriteSync(amplitudeMux, configuration.Amplitude) == 0;
            result &= Device.WriteSync(amplitudeTypeMux, (byte)configuration.AmplitudeMode) == 0;
            // Excitation bias is 0 for current-loop excitation and 1 for any other loop mode.
            result &= Device.WriteSync(excitationBiasMux, (byte)(configuration.ControlLoopMode == ExcitationControlLoopMode.Current ? 0 : 1)) == 0;

            if (!result)
            {
                LastErrorString = "Error setting configuration on drive.";
            }

            return result;
        }

        /// <summary>
        /// Needs state Ready with Configured true and the drive still in frequency response mode;
        /// otherwise it returns false with LastErrorString set and leaves Status alone. Only the
        /// operation-enabled timeout also moves Status, to Error.
        /// </summary>
        public bool Run()
        {
            if (Status.State == FrequencyResponseRunState.Ready && Status.Configured)
            {
                if (m_driveControl.CurrentMode != DriveModes.FrequencyResponseMode)
                {
                    LastErrorString = "Mode of operation invalid.";
                    return false;
                }

                Device.DoAutoStartupDS402();

                // Polls every 10 ms against a budget of 2000, so about 200 checks, roughly two
                // seconds of sleeping, before giving up.
                var timeout = 2000;
                while (timeout > 0 && m_driveControl.CurrentState.StateId != DriveStates.OperationEnabled.StateId)
                {
                    timeout -= 10;
                    Thread.Sleep(10);
                }

                if (timeout <= 0)
                {
                    LastErrorString = "Error going to Operation Enabled";
                    Status.Update(FrequencyResponseRunState.Error, true);
                    return false;
                }

                // The mode's bit 4 is set and applied to the current control word, then forced low
                // for the first frame, so the second frame gives the low-to-high edge on bit 4
                // that starts the measurement.
                var controlWord = m_driveControl.CurrentControlWord;

                m_driveControl.CurrentMode.SetControlBitValue(ControlWordModeBits.XBit_4, true);
                m_driveControl.CurrentMode.ConfigureControlWord(controlWord);
                //Start runnning

                controlWord[4] = false;

                // First frame, sent with bit 4 low.
                m_driveControl.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x6040), controlWord.ToODValue()));

                // Keeps the low frame and the high frame apart by 2 ms.
                Thread.Sleep(2);

                controlWord[4] = true;

                // Running is set before the rising edge: the drive's acquiring status word may
                // come back before this thread runs again, and it only counts in Running.
                Status.Update(FrequencyResponseRunState.Running, true);
                m_driveControl.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x6040), controlWord.ToODValue()));

                return true;
            }
            else
            {
                LastErrorString = "Frequency Response Measurement can not be run in this state.";
                return false;
            }
        }

        /// <summary>
        /// Sets AbortRequired only when the run is Running, Acquiring or Error, but always requests
        /// SwitchOnDisabled. The worker waits for DoTransition's check to end, then sets Ready with
        /// Configured false if the drive is in SwitchOnDisabled; otherwise it calls Abort again,
        /// which repeats the request and queues another worker until that state is reached.
        /// </summary>
        public void Abort()
        {
            Status.Abort();
            DoTransition(DriveStates.SwitchOnDisabled);
            ThreadPool.QueueUserWorkItem((o) =>
            {
                while (true)
                {
                    lock (m_stateCheckLock)
                    {
                        if (!m_stateCheck)
                        {
                            break;
                        }
                    }
                    Thread.Sleep(10);
                }

                if (m_driveControl.CurrentState.StateId == DriveStates.SwitchOnDisabled.StateId)
                {
                    Status.Update(FrequencyResponseRunState.Ready, false);
                }
                else
                {
                    Abort();
                }
            });
        }

        /// <summary>
        /// Clears only the AbortRequired flag; the run state is unchanged.
        /// </summary>
        public void AbortReset()
        {
            Status.AbortReset();
        }

        /// <summary>
        /// Starts a drive state transition and, when the controller accepts it, watches it on a
        /// pool thread up to a 4000 budget in 10 ms steps, about four seconds. On timeout it only
        /// records LastErrorString, without changing Status, and the flag is cleared either way.
        /// </summary>
        private void DoTransition(IDeviceState state)
        {
            lock (m_stateCheckLock)
            {
                m_stateCheck = false;
            }
            if (m_driveControl.TransitionToState(state))
            {
                // Set here as well as in the worker, so Abort's poller cannot see false in the gap
                // before the queued worker starts.
                lock (m_stateCheckLock)
                {
                    m_stateCheck = true;
                }
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    lock (m_stateCheckLock)
                    {
                        m_stateCheck = true;
                    }

                    var timeout = 4000;
                    while (timeout > 0 && m_driveControl.CurrentState.StateId != state.StateId)
                    {
                        timeout -= 10;
                        Thread.Sleep(10);
                    }

                    if (m_driveControl.CurrentState.StateId != state.StateId)
                    {
                        LastErrorString = string.Format("Unable to transition to state {0}", state.Name);
                    }

                    lock (m_stateCheckLock)
                    {
                        m_stateCheck = false;
                    }
                });
            }
            else
            {
                // No transition was started, so no check is in progress.
                lock (m_stateCheckLock)
                {
                    m_stateCheck = false;
                }
            }
        }

        /// <summary>
        /// Uses the device's cached parameter when it is valid; otherwise it reads the value
        /// synchronously and yields 0 if that read fails.
        /// </summary>
        private uint MotorRatedTorque
        {
            get
            {
                ODEBasic motorRatedTorqueODE;
                Device.TryGetParameter(motorRatedTorqueMux, out motorRatedTorqueODE);
                if (motorRatedTorqueODE?.IsValid == true)
                {
                    return (uint)motorRatedTorqueODE.ValueObj;
                }
                if (Device.ReadSync(motorRatedTorqueMux, out uint motorRatedTorque) != 0)
                {
                    motorRatedTorque = 0;
                }
                return motorRatedTorque;
            }
        }

        /// <summary>
        /// Gives torque in thousandths of rated torque: with a rated torque of 2000 and a request
        /// of 500, 500 / 2000 * 1000 = 250. The cast keeps only the low 16 bits of the 32-bit
        /// result.
        /// </summary>
        public ushort ScaleTorque16Bit(double torque_mNm)
        {
            return (ushort)ScaleTorque32Bit(torque_mNm);
        }

        private uint ScaleTorque32Bit(double torque_mNm)
        {
            double torque_scaling = MotorRatedTorque;
            return (uint)(torque_mNm / torque_scaling * 1000);
        }

        /// <summary>
        /// Inverse of the scaling: 250 thousandths with a rated torque of 2000 gives 250 / 1000 *
        /// 2000 = 500.
        /// </summary>
        private double ReverseScaleTorque(short torquePerThousand)
        {
            double torque_scaling = MotorRatedTorque;
            return (double)torquePerThousand / 1000 * torque_scaling;
        }

        /// <summary>
        /// Reads the 16 bits as a signed value, so 65535 becomes -1 and scales to a negative
        /// torque.
        /// </summary>
        private double ReverseScaleTorque(ushort torquePerThousand)
        {
            return ReverseScaleTorque((short)torquePerThousand);
        }

        /// <summary>
        /// Acts only in frequency response mode, and only moves Running to Acquiring when status
        /// bit 12 is set; every other state ignores the status word.
        /// </summary>
        private void m_driveControl_StatusWordReceived(object sender, EventArgs e)
        {
            if (m_driveControl.CurrentMode.ModeId != DriveModes.FrequencyResponseMode.ModeId) return;

            bool isAquiring = m_driveControl.CurrentStatusWord[StatusWordModeBits.YBit_12];

            switch (Status.State)
            {
                case FrequencyResponseRunState.Running:
                    if (isAquiring)
                    {
                        Status.Update(FrequencyResponseRunState.Acquiring, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Holds the run state, the Configured flag and the AbortRequired flag, and raises
        /// StateChanged when the state or the flag is written.
        /// </summary>
        public class FrequencyResponseRunStatus
        {
            private FrequencyResponseRunState m_state;
            private bool m_configured;
            private bool m_abortRequired;

            public delegate void FrequencyResponseRunStateEventHandler(object sender, FrequencyResponseRunState e);

            public event FrequencyResponseRunStateEventHandler StateChanged;

            public FrequencyResponseRunStatus(FrequencyResponseRunState initialState)
            {
                m_state = initialState;
                m_configured = false;
                m_abortRequired = false;
            }
            
            public FrequencyResponseRunState State
            {
                get
                {
                    return m_state;
                }
                // Every assignment raises StateChanged with the new value, even when it equals the
                // old one.
                internal set
                {
                    m_state = value;
                    if (StateChanged != null)
                    {
                        StateChanged(this, value);
                    }
                }
            }

            public bool Configured
            {
                get
                {
                    return m_configured;
                }
                // Raises StateChanged with the current State, not with the flag's value.
                internal set
                {
                    m_configured = value;
                    if (StateChanged != null)
                    {
                        StateChanged(this, State);
                    }
                }

            }

            /// <summary>
            /// Writes m_state directly and then goes through the Configured setter, so one Update
            /// raises exactly one StateChanged, which carries the new state.
            /// </summary>
            public void Update(FrequencyResponseRunState state, bool configured)
            {
                m_state = state;
                Configured = configured;
            }

            public bool AbortRequired
            {
                get
                {
                    return m_abortRequired;
                }
            }

            /// <summary>
            /// Sets the flag only in Running, Acquiring or Error; in any other state it is left as
            /// it was.
            /// </summary>
            public void Abort()
            {
                switch (m_state)
                {
                    case FrequencyResponseRunState.Running:
                    case FrequencyResponseRunState.Acquiring:
                    case FrequencyResponseRunState.Error:

                        m_abortRequired = true;
                        break;
                }
            }

            public void AbortReset()
            {
                m_abortRequired = false;
            }
        }
    }
}
