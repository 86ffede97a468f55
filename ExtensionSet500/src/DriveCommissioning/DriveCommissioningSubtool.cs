/*
 * Shows a drive's commissioning tasks as buttons with descriptions on the left and, on the right,
 * the control for whichever mode of operation the drive reports as current. OnSetDevice builds the
 * task list from product-family and firmware checks and subscribes to NMT and drive-control mode
 * events. A task button calls RequestDriveMode, which writes object 0x6060 over PDO or SDO and
 * blocks for up to three seconds on an AutoResetEvent that the mode-change handler sets; that
 * handler then highlights the matching button and swaps in its control. Without cyclic
 * communication, a thread-pool loop polls statusword and modes display while the device stays
 * online, and closing the form stops the loop and detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using System.Threading;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.Util;
using System.Runtime.InteropServices;

namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    /// <summary>
    /// DDS Drive Commissioning Subtool
    /// </summary>
    public partial class DriveCommissioningSubtool : ExtensionForm
    {
        /// <summary>
        /// AutoResetEvent for mode change waiting
        /// </summary>
        AutoResetEvent are = new AutoResetEvent(false);

        /// <summary>
        /// Controls shown for the active commissioning mode.
        /// </summary>
        Dictionary<Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation, Control> m_commissioningControls;

        /// <summary>
        /// Task buttons of the commissioning modes.
        /// </summary>
        Dictionary<Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation, Button> m_commissioningTaskButtons;

        /// <summary>
        /// Handlers are kept as fields so FormClosing can unsubscribe the same delegate instances
        /// that OnSetDevice attached; removing a newly built lambda would detach nothing.
        /// </summary>
        Dorrevia.Toolbox.BusinessLogic.Device.NmtStateChangedEventhandler m_nmtHandler;
        DriveControlDs402.CurrentModeChangedEventHandler m_modeHandler;

        /// <summary>
        /// Written from the UI thread and read by the thread-pool polling loop; volatile makes the
        /// loop see a cleared flag on its next check.
        /// </summary>
        volatile bool m_statePollingActive;
        /// <summary>
        /// Only the polling loop touches this counter; its parity picks which of the two objects is
        /// read on each pass.
        /// </summary>
        ulong m_statePollingCounter;

        /// <summary>
        /// Profile velocity, acceleration and deceleration objects, looked up by
        /// ReadAdditionalParameters at load and sent along with the mode in the PDO path of
        /// RequestDriveMode.
        /// </summary>
        ODEBasic profileVel;
        ODEBasic profileAcc;
        ODEBasic profileDec;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DriveCommissioningSubtool()
        {
            InitializeComponent();

            m_commissioningControls = new Dictionary<Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation, Control>();
            m_commissioningTaskButtons = new Dictionary<Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation, Button>();

            // The threshold is built once from the public static fields, so changing those fields
            // later affects only subtools constructed afterwards.
            fwFirstInertia = new FirmwareVersion(FIRST_INERTIA_MAX_VERSION_MAJOR, FIRST_INERTIA_MAX_VERSION_MINOR, FIRST_INERTIA_MAX_VERSION_BETA);
        }
        #endregion Constructor

        #region Commissioning Mode Selection

        /// <summary>
        /// Lowest firmware version, 3.10.0 from the static fields below, that is offered the
        /// InertiaMeasurement task.
        /// </summary>
        Dorrevia.Toolbox.BusinessLogic.FirmwareVersion fwFirstInertia;

        /// <summary>
        /// Checks, if a commissioning mode is supported by the current device.
        /// </summary>
        /// <param name="mode">One of the defined commissioning modes.</param>
        /// <returns></returns>
        bool SupportsCommissioningMode(enumModesOfOperation mode)
        {
            // Maps each mode to its capability check; any mode without a case counts as
            // unsupported.
            switch (mode)
            {
                case Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation.Ama:
                    return SupportsAma;
                case Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation.AmplitudCalibration:
                    return SupportsAmplitudeCalibration;
                case Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation.FeedbackAdjustment:
                    return SupportsFeedbackAdjustment;
                case Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation.InertiaMeasurement:
                    return SupportsInertiaMeasurement_3_10;
                case Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation.CommissioningInertiaM380:
                    return SupportsInertiaMeasurement;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same product-family test as SupportsFeedbackAdjustment and SupportsAma: only the
        /// synchron5 and encoderless families qualify, and ProductFamily may be called twice per
        /// read.
        /// </summary>
        bool SupportsAmplitudeCalibration
        {
            get
            {
                return (enumDeviceProductFamily)ApplicationTypes.ProductFamily(this.Device) == enumDeviceProductFamily.synchron5
                    || (enumDeviceProductFamily)ApplicationTypes.ProductFamily(this.Device) == enumDeviceProductFamily.encoderless;
            }
        }

        bool SupportsFeedbackAdjustment
        {
            get
            {
                return (enumDeviceProductFamily)ApplicationTypes.ProductFamily(this.Device) == enumDeviceProductFamily.synchron5
                    || (enumDeviceProductFamily)ApplicationTypes.ProductFamily(this.Device) == enumDeviceProductFamily.encoderless;
            }
        }

        bool SupportsAma
        {
            get
            {
                return (enumDeviceProductFamily)ApplicationTypes.ProductFamily(this.Device) == enumDeviceProductFamily.synchron5
                    || (enumDeviceProductFamily)ApplicationTypes.ProductFamily(this.Device) == enumDeviceProductFamily.encoderless;
            }
        }


        /// <summary>
        /// Supports the drive the new protocol for commissioning mode 
        /// InertiaMeasurement and CommissioningInertiaM380?
        /// </summary>
        bool SupportsInertiaMeasurement_3_10
        {
            get
            {
                // Writing it as not-less-than makes a version equal to fwFirstInertia count as
                // supported.
                return !(Device.FirmwareVersion < fwFirstInertia);
            }
        }


        /// <summary>
        /// Supports the drive the new protocol for commissioning mode 
        /// CommissioningInertiaM380?
        /// </summary>
        bool SupportsInertiaMeasurement
        {
            get
            {
                // Always true, so OnSetDevice falls back to the CommissioningInertiaM380 task
                // whenever the firmware check fails, and one of the two inertia tasks is always
                // listed.
                return true;
            }
        }

        /// <summary>
        /// Adds a new commissioning task button and the corresponding control to the layout tables.
        /// </summary>
        /// <param name="name">The name of the newly added task.</param>
        /// <param name="description">The description, that is shown adjacent to the new task button.</param>
        /// <param name="control">The control to add, when the corresponding commissioning mode is active.</param>
        void AddCommissioningTask(enumModesOfOperation mode, string name, string description, Control control)
        {
            // Centres the control in the right-hand group box with integer division: a 300x200
            // control in the 433x297 box lands at (66, 48). A control larger than the box gets
            // negative coordinates.
            control.Location = new Point((gbCommissioningMode.Size.Width - control.Size.Width) / 2,
                                          (gbCommissioningMode.Size.Height - control.Size.Height) / 2);

            // Dictionary.Add throws ArgumentException if the same mode is registered twice, so
            // each mode can be added only once per instance.
            m_commissioningControls.Add(mode, control);

            // Spaces in the task name become underscores, so "Inertia measurement" yields the name
            // btnInertia_measurement.
            Button task = new Button()
            {
                Name = "btn" + name.Replace(" ", "_"),
                Size = new Size(170, 60),
                Text = name
            };
            // The lambda captures this call's mode, so each button requests its own mode; the
            // return value of RequestDriveMode is ignored here.
            task.Click += (sender, e) => RequestDriveMode(mode);
            m_commissioningTaskButtons.Add(mode, task);

            Label descriptionLabel = new Label()
            {
                Name = "lbl" + name.Replace(" ", "_"),
                Size = new Size(200, 60),
                Text = description,
                TextAlign = ContentAlignment.MiddleCenter
            };
            // The designer starts the table with RowCount 1, which this treats as empty. Traced:
            // the first task goes to row 0 and RowCount becomes 2, the second goes to row 2 and
            // RowCount becomes 3, and later ones go to row RowCount.
            int row = tlpCommissioningTasks.RowCount == 1 ? 0 : tlpCommissioningTasks.RowCount;

            tlpCommissioningTasks.Controls.Add(task, 0, row);
            tlpCommissioningTasks.Controls.Add(descriptionLabel, 1, row);

            // Copies the size type and height of the last row style so the new row matches;
            // RowStyles grows in step with RowCount, starting from the designer's single style.
            RowStyle rs = tlpCommissioningTasks.RowStyles[tlpCommissioningTasks.RowCount - 1];
            tlpCommissioningTasks.RowCount++;
            tlpCommissioningTasks.RowStyles.Add(new RowStyle(rs.SizeType, rs.Height));
        }
        #endregion Commissioning Mode Selection

        #region Virtual Methods of ExtensionForm
        /// <summary>
        /// On double click on a device, this virtual function is called to set all necessary parameters.
        /// </summary>
        protected override void OnSetDevice()
        {
            // Set headline
            this.Text = string.Format("DDS Drive Commissioning - {0}", Device.ToString());
            // Tasks are added in this order, which sets their top-to-bottom order in the table.
            if (SupportsAma)
            {
                AddCommissioningTask(enumModesOfOperation.Ama,
                                     "Automatic motor adaptation",
                                     "Determines the magnetic and electrical characteristics" +
                                     " of the motor without applying torque to the shaft.",
                                     new AmaControl() { Device = Device as DriveDevice });
            }

            if (SupportsFeedbackAdjustment)
            {
                AddCommissioningTask(enumModesOfOperation.FeedbackAdjustment,
                                     "Motor feedback adjustment",
                                     "Aligns the absolute position of the motor" +
                                     " feedback with the magnetic field at angle zero.",
                                     new MotorFeedbackAdjustmentControl() { Device = Device as DriveDevice });
            }

            if (SupportsAmplitudeCalibration)
            {
                AddCommissioningTask(enumModesOfOperation.AmplitudCalibration,
                                     "Resolver amplitude calibration",
                                     "Calibrates the resolver sine and cosine signal amplitudes.",
                                     new ResolverAmplitudeCalibrationControl() { Device = Device as DriveDevice });
            }

            // Only one inertia task is added: firmware from fwFirstInertia on gets
            // InertiaMeasurementControl under mode InertiaMeasurement, and older firmware gets
            // InertiaMeasurementControl_380 under CommissioningInertiaM380.
            if (SupportsInertiaMeasurement_3_10)
            {
                AddCommissioningTask(enumModesOfOperation.InertiaMeasurement,
                                 "Inertia measurement",
                                 "Measures the inertia of the servo drive and the external load, " +
                                 "and can be used to optimize the control loop settings.",
                                 new InertiaMeasurementControl() { Device = Device as DriveDevice });
            }
            else if (SupportsInertiaMeasurement)
            {
                AddCommissioningTask(enumModesOfOperation.CommissioningInertiaM380,
                                 "Inertia measurement",
                                 "Measures the inertia of the servo drive and the external load, " +
                                 "and can be used to optimize the control loop settings.",
                                 new InertiaMeasurementControl_380() { Device = Device as DriveDevice });
            }
            m_nmtHandler = (sender, e) => Device_NmtStateChanged(sender, e);
            Device.NmtStateChanged += m_nmtHandler;

            DriveControlDs402 dc = DriveControlDs402.GetDriveControl(this.Device as DriveDevice);
            // The event is set before the UI update, directly on the raising thread, so a
            // RequestDriveMode blocked in WaitOne is released while the UI work is marshalled
            // separately. Any mode change sets it, including one not requested from this form.
            m_modeHandler = (sender, e) => { are.Set(); DriveControl_CurrentModeChanged(); };

            if (dc != null)
            {
                dc.CurrentModeChanged += m_modeHandler;
            }

        }
        /// <summary>
        /// Runs on a thread-pool thread started by EnableStatusUpdate. It exits when the flag is
        /// cleared or the device leaves the online state, clearing the flag itself in the latter
        /// case. Each pass issues one read, so with the 350 ms sleep each object is requested about
        /// every 700 ms.
        /// </summary>
        void StatePolling()
        {
            while (m_statePollingActive)
            {
                // Check if device online
                OnlineState state = DeviceManager.Instance.DeviceOnlineState(this.Device);
                if (state != OnlineState.online)
                {
                    m_statePollingActive = false;
                    break;
                }

                // Request Statusword
                if (++m_statePollingCounter % 2 == 0)
                {
                    // Reached on even counts; because the counter is incremented before the test,
                    // pass 1 reads modes display, pass 2 reads statusword, and so on alternately.
                    this.Device.Read(statusWordMux, 0);
                }
                // Request Modesdisplay
                else
                {
                    this.Device.Read(modesDisplayMux, 0);
                }

                // For not overloading line and device and because the periodic refreshing of display values may not be more then a few hertz. 3 Hz -> 333 ms
                System.Threading.Thread.Sleep(350);
            }
        }

        /// <summary>
        /// May be raised off the UI thread; in that case it re-posts itself with BeginInvoke and
        /// returns, so the control changes below run on the UI thread.
        /// </summary>
        void Device_NmtStateChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => Device_NmtStateChanged(sender, e)));
                return;
            }

            // Event arguments of any other type are ignored.
            if (e is NmtStateChangedEventArgs)
            {
                bool communicationState = false;
                // Communication counts as up if the device manager reports the device online or
                // the event's new NMT state is Operational; either one is enough.
                if (DeviceManager.Instance.DeviceOnlineState(this.Device) == OnlineState.online ||
                    (e as NmtStateChangedEventArgs).NewState == enumNMTState.Operational)
                {
                    communicationState = true;
                }

                if (communicationState)
                {
                    gb_tasks.Enabled = true;
                    gbCommissioningMode.Enabled = true;

                    // Enable status update.
                    EnableStatusUpdate();
                }
                else
                {
                    // Disabling both group boxes blocks the task buttons and the mode control, and
                    // the highlights are cleared. Polling is not stopped here; the loop ends by
                    // itself at its next online check.
                    gb_tasks.Enabled = false;
                    gbCommissioningMode.Enabled = false;

                    foreach (KeyValuePair<Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation, Button> pair in m_commissioningTaskButtons)
                    {
                        pair.Value.BackColor = SystemColors.Control;
                    }
                }
            }
        }

        /// <summary>
        /// True only when the bus is online, it is Powerlink or EtherCAT with cyclic communication
        /// configured, and the device either has CsPdoActive set or has all four drive objects
        /// mapped in user PDOs. RequestDriveMode uses this to choose between PDO and SDO, and
        /// EnableStatusUpdate uses it to decide whether to poll.
        /// </summary>
        public bool CyclicCommunicationEnabled
        {
            get
            {
                if (BusManager.Instance.OnlineState != OnlineState.online)
                    return false;
                bool enabled = false;
                //master specific funkction
                switch (BusManager.Instance.CurrentBusType)
                {
                    case enumBusType.EplBus:
                        enabled = BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication;
                        break;
                    case enumBusType.EtherCATBus:
                        enabled = BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication;
                        break;
                    default:
                        enabled = false;
                        break;
                }

                return enabled && (
                        Device.CsPdoActive ||
                        (
                            Device.UserPdoIsMapped(modesMux, true) &&
                            Device.UserPdoIsMapped(controlWordMux, true) &&
                            Device.UserPdoIsMapped(modesDisplayMux, false) &&
                            Device.UserPdoIsMapped(statusWordMux, false)
                        )
                    );
            }
        }

        /// <summary>
        /// Polling is started only when the bus is online but cyclic communication is not
        /// available.
        /// </summary>
        void EnableStatusUpdate()
        {
            // Check if device online
            if (BusManager.Instance.OnlineState != OnlineState.online)
            {
                m_statePollingActive = false;
                return;
            }

            if (!CyclicCommunicationEnabled)
            {
                m_statePollingActive = true;
                ThreadPool.QueueUserWorkItem(o => this.StatePolling());
            }
        }

        void DisableStatusUpdate()
        {
            // The loop ends at its next check of the flag; nothing here waits for the thread to
            // finish.
            m_statePollingActive = false;
        }

        /// <summary>
        /// Change drive control.
        /// </summary>
        void DriveControl_CurrentModeChanged()
        {
            // Also called directly from Load; when off the UI thread it re-posts itself and
            // returns.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => DriveControl_CurrentModeChanged()));
                return;
            }

            DriveControlDs402 dc = DriveControlDs402.GetDriveControl(this.Device as DriveDevice);
            // Without a drive control no mode is known, so all highlights are removed and the
            // right-hand box is left unchanged.
            if (dc == null)
            {
                foreach (KeyValuePair<Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation, Button> pair in m_commissioningTaskButtons)
                {
                    pair.Value.BackColor = SystemColors.Control;
                }
                return;
            }

            foreach (KeyValuePair<Dorrevia.Toolbox.BusinessLogic.enumModesOfOperation, Button> pair in m_commissioningTaskButtons)
            {
                // Only the button for the reported mode turns green; if no button exists for that
                // mode, none is highlighted.
                if (pair.Key == dc.CurrentMode.ModeId)
                {
                    // Highlight the task button.
                    pair.Value.BackColor = Color.LightGreen;
                }
                else
                {
                    // Highlight is off.
                    pair.Value.BackColor = SystemColors.Control;
                }
            }

            // Controls.Clear removes the previous mode control without disposing it, so the
            // instances kept in m_commissioningControls can be shown again later. A mode with no
            // registered control leaves the box empty.
            gbCommissioningMode.Controls.Clear();

            // add the control for specific commissioning mode
            Control cont;
            if (m_commissioningControls.TryGetValue(dc.CurrentMode.ModeId, out cont))
            {
                gbCommissioningMode.Controls.Add(cont);
            }
        }

        /// <summary>
        /// Drive communication ODs.
        /// </summary>
        static ODMultiplexer statusWordMux = new ODMultiplexer(0x6041);
        /// <summary>
        /// CiA 402 objects: 0x6041 statusword, 0x6040 controlword, 0x6060 modes of operation,
        /// 0x6061 modes of operation display. They are static and shared by every instance.
        /// </summary>
        static ODMultiplexer controlWordMux = new ODMultiplexer(0x6040);
        static ODMultiplexer modesMux = new ODMultiplexer(0x6060);
        static ODMultiplexer modesDisplayMux = new ODMultiplexer(0x6061);

        /// <summary>
        /// Reads the OD values for profile velocity, acceleration and deceleration.
        /// </summary>
        void ReadAdditionalParameters()
        {
            // A read is requested only when the device has the parameter and its current value is
            // not valid; valid values are used as they are.
            if (this.Device.TryGetParameter(DriveConstants.profileVelMux,
                        out profileVel)
                    && !profileVel.IsValid)
            {
                this.Device.Read(profileVel.Multiplexer, 0);
            }

            if (this.Device.TryGetParameter(DriveConstants.profileAccMux,
                        out profileAcc)
                    && !profileAcc.IsValid)
            {
                this.Device.Read(profileAcc.Multiplexer, 0);
            }

            if (this.Device.TryGetParameter(DriveConstants.profileDecMux,
                        out profileDec)
                    && !profileDec.IsValid)
            {
                this.Device.Read(profileDec.Multiplexer, 0);
            }
        }

        /// <summary>
        /// Public, static and writable; read only by the constructor to build fwFirstInertia.
        /// </summary>
        public static ushort FIRST_INERTIA_MAX_VERSION_MAJOR = 3;
        public static ushort FIRST_INERTIA_MAX_VERSION_MINOR = 10;
        public static ushort FIRST_INERTIA_MAX_VERSION_BETA = 0;
        #endregion

        #region EventHandler
        #region EventHandler for subtool and device
        /// <summary>
        /// Runs both handlers once with a synthesized NMT event, so group-box enabling, polling,
        /// button highlights and the shown control match the drive before any real event arrives.
        /// The profile parameters are requested last so RequestDriveMode can send them with a PDO
        /// mode change.
        /// </summary>
        void DriveCommissioningSubtool_Load(object sender, EventArgs e)
        {
            // Bring the control in the initial state.
            NmtStateChangedEventArgs args = new NmtStateChangedEventArgs(enumNMTState.PreOperational, Device.NmtState, false);
            Device_NmtStateChanged(sender, args);
            DriveControl_CurrentModeChanged();

            ReadAdditionalParameters();
        }

        void DriveCommissioningSubtool_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Polling is stopped first, then both handlers are detached using the stored
            // delegates.
            DisableStatusUpdate();
            Device.NmtStateChanged -= m_nmtHandler;

            // The drive control is looked up again; if none exists at this point, the mode handler
            // stays attached.
            DriveControlDs402 dc = DriveControlDs402.GetDriveControl(this.Device as DriveDevice);
            if (dc != null)
            {
                dc.CurrentModeChanged -= m_modeHandler;
            }
        }

        #endregion

        #endregion EventHandler

        #region Save And Load Subtool State

        /// <summary>
        /// Saves the state of all controls.
        /// </summary>
        /// <returns>The internal state of this subtool.</returns>
        public override InternalExtensionState CaptureInternalState()
        {
            // No subtool state is kept; InternalStateType returns the name of this same type.
            return new EmptyExtensionState();
        }
        /// <summary>
        /// The type of the internal subtool state.
        /// </summary>
        /// <returns>The type of the internal subtool state.</returns>
        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }
        /// <summary>
        /// Returns the type of the core extension.
        /// </summary>
        public override string FormExtensionType()
        {
            return typeof(DriveCommissioningSubtool).AssemblyQualifiedName;
        }

        #endregion

        /// <summary>
        /// Returns false when the device is offline, the Ds402 profile cannot be set, no drive
        /// control exists, or the drive is in OperationEnabled. Returns true when the mode is
        /// already active, or after the write whether or not the confirming event arrived in time.
        /// </summary>
        public bool RequestDriveMode(enumModesOfOperation mode)
        {
            if (DeviceManager.Instance.DeviceOnlineState(this.Device) != OnlineState.online)
            {
                MessageBox.Show(this,
                    String.Format("Cannot switch to the commissioning mode {0} while the drive is offline.", mode.GetDescription()),
                    "Drive commissioning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }

            // Ensure that the drive is in ds402 profile.
            DriveDevice drive = Device as DriveDevice;
            // SetProfileSync is tried only when the profile differs; if it fails, the request is
            // aborted.
            if ((drive.DriveProfile != enumDriveProfile.Ds402) && !drive.SetProfileSync(enumDriveProfile.Ds402))
            {
                MessageBox.Show(this,
                    String.Format("Commissioning mode {0} requires Ds402 profile.", mode.GetDescription()),
                    "Drive commissioning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }

            DriveControlDs402 dc = DriveControlDs402.GetDriveControl(this.Device as DriveDevice);
            if (dc == null)
            {
                return false;
            }
            if (dc.CurrentMode.ModeId == mode)
            {
                // Mode already active.
                return true;
            }
            // Mode changes are refused while operation is enabled.
            if (dc.CurrentState == DriveStates.OperationEnabled)
            {
                MessageBox.Show(this,
                    String.Format("Cannot switch to the commissioning mode {0} while the drive is enabled.", mode.GetDescription()),
                    "Drive commissioning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }

            // The wait cursor covers the blocking wait below, which runs on the UI thread.
            this.Cursor = Cursors.WaitCursor;

            // Use cyclic communication.
            if (CyclicCommunicationEnabled)
            {
                // Over PDO, the mode is cast to sbyte, the CiA 402 data type of 0x6060, and sent
                // together with the profile velocity, acceleration and deceleration values looked
                // up at load.
                dc.UpdateViaPdo(
                    new KeyValuePair<ODMultiplexer, object>(modesMux, (sbyte)mode),
                    new KeyValuePair<ODMultiplexer, object>(DriveConstants.profileVelMux, profileVel.ValueObj),
                    new KeyValuePair<ODMultiplexer, object>(DriveConstants.profileAccMux, profileAcc.ValueObj),
                    new KeyValuePair<ODMultiplexer, object>(DriveConstants.profileDecMux, profileDec.ValueObj)
                );
            }

            // Otherwise SDO.
            else
            {
                // Over SDO, only the mode object is written.
                this.Device.Write(modesMux, (sbyte)mode);
            }

            // WaitOne(3000) returns false if no mode change is signalled within 3 s; an exception
            // while waiting is treated the same way.
            bool success = false;
            try
            {
                // wait up completion event of execution
                success = are.WaitOne(3000);
            }
            catch (Exception)
            {
                success = false;
            }
            // A timeout is reported to the user as the mode being unsupported by the device.
            if (success == false)
            {
                MessageBox.Show(this,
                    String.Format("Commissioning mode {0} not supported by the device.", mode.GetDescription()),
                    "Drive commissioning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
            }
            // The cursor is reset on every path that reached the wait.
            this.Cursor = Cursors.Default;
            return true;
        }
    }
}
