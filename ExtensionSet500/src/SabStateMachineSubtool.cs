using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.SabControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class SabStateMachineSubtool : ExtensionForm
    {
        private Dictionary<IDeviceState, Button> m_buttonMap;
        private SabControl m_sabControl;
        private bool m_stateUpdated;

        /// <summary>
        /// Ctor
        /// </summary>
        public SabStateMachineSubtool()
        {
            InitializeComponent();

            m_buttonMap = new Dictionary<IDeviceState, Button>();

            // m_sabControl_StateChanged uses this map both to colour the current state and to
            // enable its neighbours. Error has a button but no click handler here, so it can be
            // shown but not requested.
            m_buttonMap.Add(SabStates.Init, sabStateMachineControl1.btnInit);
            m_buttonMap.Add(SabStates.Standby, sabStateMachineControl1.btnStandby);
            m_buttonMap.Add(SabStates.UAuxDisabled, sabStateMachineControl1.btnUAuxDisabled);
            m_buttonMap.Add(SabStates.Initializing, sabStateMachineControl1.btnPowerUp);
            m_buttonMap.Add(SabStates.OperationEnabled, sabStateMachineControl1.btnOperationEnabled);
            m_buttonMap.Add(SabStates.Error, sabStateMachineControl1.btnFault);

            sabStateMachineControl1.btnInit.Click += new EventHandler(btnInit_Click);
            sabStateMachineControl1.btnStandby.Click += new EventHandler(btnStandby_Click);
            sabStateMachineControl1.btnUAuxDisabled.Click += new EventHandler(btnUAuxDisabled_Click);
            sabStateMachineControl1.btnPowerUp.Click += new EventHandler(btnPowerUp_Click);
            sabStateMachineControl1.btnOperationEnabled.Click += new EventHandler(btnOperationEnabled_Click);

            ddUnit.SelectedIndex = 0;
            // Index 1 is the Encoder handling page as added in InitializeComponent. After this
            // only Power control remains, and SetSabControlState toggles it.
            tabControl1.TabPages.RemoveAt(1);

        }

        /// <summary>
        /// Transitions to the given state.
        /// </summary>
        /// <param name="state">State to transition to.</param>
        private void DoTransition(IDeviceState state)
        {
            // This is cleared before the request so that a StateChanged raised during or after
            // TransitionToState marks the request as answered and the fallback below does nothing.
            m_stateUpdated = false;

            // The buttons stay greyed out while a request is pending so a second transition cannot
            // be sent before the drive answers. They come back only through
            // m_sabControl_StateChanged.
            DisableControls();

            m_sabControl.TransitionToState(state);

            //Just incase the drive doesn't return state machine change objects for the webbit scenarios.
            //This shouldn't ever happen.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                // After 6000 ms with no reported state change, the current state is replayed as if
                // the drive had reported it, so the buttons next to it are enabled again. This
                // runs on a thread-pool thread, and the handler moves itself onto the UI thread.
                System.Threading.Thread.Sleep(6000);
                if (!m_stateUpdated)
                {
                    m_sabControl_StateChanged(null, new StateChangedEventArgs(Device, m_sabControl.CurrentState, m_sabControl.CurrentState));
                }
            });
        }

        #region State transition handlers

        /// <summary>
        /// Handles Operation Enabled transition.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOperationEnabled_Click(object sender, EventArgs e)
        {
            DoTransition(SabStates.OperationEnabled);
        }

        /// <summary>
        /// Handles Init to Power Up transition.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPowerUp_Click(object sender, EventArgs e)
        {
            DoTransition(SabStates.Initializing);
        }

        /// <summary>
        /// Handles Uaux Disabled transition.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUAuxDisabled_Click(object sender, EventArgs e)
        {
            DoTransition(SabStates.UAuxDisabled);
        }

        /// <summary>
        /// Handles Standby transition.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnStandby_Click(object sender, EventArgs e)
        {
            DoTransition(SabStates.Standby);
        }

        /// <summary>
        /// Handles the Init transition.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInit_Click(object sender, EventArgs e)
        {
            DoTransition(SabStates.Init);
        }


        #endregion State transition handlers

        /// <summary>
        /// Configures the F1 context sensitive help topic keyword for this tool.
        /// </summary>
        /// <param name="provider"></param>
        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
        }

        /// <summary>
        /// Copies the internal state of the extension form into a derivative instance of <see cref="InternalExtensionState"/>.
        /// </summary>
        /// <returns>An instance of <see cref="InternalExtensionState"/> that represents the internal state of the instance of <see cref="ExtensionForm"/>.</returns>
        public override InternalExtensionState CaptureInternalState()
        {
            return new EmptyExtensionState();
        }

        /// <summary>
        /// F1 context sensitive help keyword.
        /// </summary>
        protected override string HelpKeyword
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// F1 context sensitive help namespace.
        /// </summary>
        protected override string HelpNamespace
        {
            get
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Configures the instance of <see cref="ExtensionForm"/> to work in accordance with the internal state represented by <see cref="state"/>.
        /// </summary>
        /// <param name="state">Internal state of the extension to be used to configure the instance of <see cref="ExtensionForm"/>.</param>
        public override void LoadInternalState(ExtensionForm.InternalExtensionState state)
        {
        }

        /// <summary>
        /// Returns the assembly qualified name of the type of <see cref="InternalExtensionState"/> derivative that the <see cref="ExtensionForm"/> uses to capture its internal state.
        /// </summary>
        /// <returns>The assembly qualified name of the type of <see cref="InternalExtensionState"/> derivative that the <see cref="ExtensionForm"/> uses to capture its internal state.</returns>
        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        /// <summary>
        /// Returns the assembly qualified name of the type of <see cref="ExtensionForm"/> derivative.
        /// </summary>
        /// <returns>The assembly qualified name of the type of <see cref="ExtensionForm"/> derivative</returns>
        public override string FormExtensionType()
            {
            return GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// Update the tool after the Device has been set.
        /// </summary>
        protected override void OnSetDevice()
        {
            Text = string.Format("SAB Control - {0}", Device.ToString());
            // m_sabControl must be assigned before RegisterEvents and the initial refresh, because
            // both use it.
            m_sabControl = SabControl.GetSabControl(Device as SabDevice);
            // OnSetDevice runs before the form has a handle, and without one InvokeRequired is
            // false: a StateChanged on a pool thread would set the buttons at the same time as the
            // replay below. So the events are registered when the host creates the handle to show
            // the form, and are posted to the UI thread after the replay. A handle created here was
            // destroyed when the dock panel took the form in, and an event posted then ended the
            // application.
            HandleCreated += OnFirstHandleCreated;
        }

        private void OnFirstHandleCreated(object sender, EventArgs args)
        {
            HandleCreated -= OnFirstHandleCreated;
            RegisterEvents();
            // Unsubscribing on close stops the device and SAB control from calling back into a
            // closed form.
            FormClosed += new FormClosedEventHandler((o, e) => { UnregisterEvents(); });
            // The current state is replayed as both old and new so the buttons match the drive
            // before any StateChanged arrives.
            m_sabControl_StateChanged(null, new StateChangedEventArgs(Device, m_sabControl.CurrentState, m_sabControl.CurrentState));

            // Control is enabled only when the device is online and in the operational NMT state.
            // Every other case falls through to disabling.
            if (BusinessLogic.DeviceManager.Instance.DeviceOnlineState(Device) == BusinessLogic.OnlineState.online)
            {
                if (Device.NmtState == BusinessLogic.enumNMTState.Operational)
                {
                    SetSabControlState(true);
                    return;
                }
            }
            SetSabControlState(false);
        }

        /// <summary>
        /// Register device and sabControl events
        /// </summary>
        private void RegisterEvents()
        {
            m_sabControl.StateChanged += new StateChangedEventHandler(m_sabControl_StateChanged);

            Device.NmtStateChanged += new BusinessLogic.Device.NmtStateChangedEventhandler(Device_NmtStateChanged);
            Device.GoneOnline += new BusinessLogic.Device.GoneOnlineEventHandler(Device_GoneOnline);
            Device.GoneOffline += new BusinessLogic.Device.GoneOfflineEventHandler(Device_GoneOffline);

        }
        /// <summary>
        /// Unregister device and sabControl events
        /// </summary>
        private void UnregisterEvents()
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            m_sabControl.StateChanged -= new StateChangedEventHandler(m_sabControl_StateChanged);

            Device.NmtStateChanged -= new BusinessLogic.Device.NmtStateChangedEventhandler(Device_NmtStateChanged);
            Device.GoneOnline -= new BusinessLogic.Device.GoneOnlineEventHandler(Device_GoneOnline);
            Device.GoneOffline -= new BusinessLogic.Device.GoneOfflineEventHandler(Device_GoneOffline);
        }
        /// <summary>
        /// Disables the state machine control buttons. This is called when a state transition occurs and the drive is in an unknown
        /// state when the transition has started.
        /// </summary>
        private void DisableControls()
        {
            foreach (var button in m_buttonMap.Values)
            {
                button.Enabled = false;
                button.BackColor = SystemColors.Control;
            }
        }

        /// <summary>
        /// State changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_sabControl_StateChanged(object sender, StateChangedEventArgs e)
        {
            // Events can arrive on non-UI threads, so the call is posted back to the UI thread
            // before any control is touched.
            if (this.InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() =>
                {
                    m_sabControl_StateChanged(sender, e);
                }));
                return;
            }

            // This is set before anything else so that a pending fallback in DoTransition sees the
            // answer and skips its replay.
            m_stateUpdated = true;

            // All buttons are reset on every event. Only the current state's button is coloured
            // and only its adjacent states are enabled. A state with no entry in m_buttonMap
            // updates the text box and leaves every button disabled.
            DisableControls();

            IDeviceState newState = e.NewState;

            tbCurrentState.Text = newState.Name;

            if (m_buttonMap.ContainsKey(newState))
            {
                m_buttonMap[newState].BackColor = (newState.StateColor == Color.Transparent) ? SystemColors.Control : newState.StateColor;

                // CANopen over X20
                if (BusManager.Instance.CurrentBusType == BusinessLogic.enumBusType.EplBus)
                {
                    if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                    {
                        // Over X20 the current state is still shown, but no adjacent button is
                        // enabled and the tab pages are disabled.
                        SetSabControlState(false);
                        return;
                    }
                }

                foreach (IDeviceState adjacentState in newState.AdjacentStates)
                {
                    // Every adjacent state of a mapped state must itself be a key in m_buttonMap,
                    // otherwise the indexer throws KeyNotFoundException.
                    m_buttonMap[adjacentState].Enabled = true;
                }
            }
        }

        /// <summary>
        /// NmtStateChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Device_NmtStateChanged(object sender, BusinessLogic.NmtStateChangedEventArgs e)
        {
            // Any NMT state other than operational disables the tab pages. Over X20 they are
            // disabled even when operational.
            if (e.NewState == BusinessLogic.enumNMTState.Operational)
            {
                // CANopen over X20
                if (BusManager.Instance.CurrentBusType == BusinessLogic.enumBusType.EplBus)
                {
                    if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                    {
                        SetSabControlState(false);
                        return;
                    }
                }
                SetSabControlState(true);
                return;
            }

            SetSabControlState(false);
        }
        /// <summary>
        /// GoneOnline
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Device_GoneOnline(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// GoneOffline
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Device_GoneOffline(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sets the SAB control states
        /// </summary>
        /// <param name="enabled">enable/Disabled</param>
        private void SetSabControlState(bool enabled)
        {
            // This is called from device callbacks, so it posts itself onto the UI thread.
            if (this.InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() =>
                {
                    SetSabControlState(enabled);
                }));
                return;
            }
            // Enabling whole tab pages is separate from the per-button Enabled flags, so a button
            // is clickable only when both allow it.
            foreach (TabPage tabPage in tabControl1.TabPages)
            {
                tabPage.Enabled = enabled;
            }
        }

        /// <summary>
        /// Custom load event for SabStateMachineSubtool.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SabStateMachineSubtool_Load(object sender, EventArgs e)
        {
            bool allGood = true;
            string errorString = string.Empty;

            // Checks go from general to specific, so being offline is reported before any bus-type
            // check. Only the first matching message is shown and the form stays open. Enabling
            // the controls is left to SetSabControlState.
            if (BusManager.Instance.OnlineState != BusinessLogic.OnlineState.online)
            {
                errorString = "You are currently not connected to a network. You will not be able to control this SAB.";
                allGood = false;
            }
            // CANopen over X20
            else if (BusManager.Instance.CurrentBusType == BusinessLogic.enumBusType.EplBus)
            {
                if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                {
                    errorString = "The SAB Control functionalities are not available when communicating using Ethernet via PLC. This tool requires that the VLT Servo Toolbox is directly connected to the SAB and operates as fieldbus master.";
                    allGood = false;
                }
                else if (!BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                {
                    errorString = "The VLT Servo Toolbox is currently not operating as a fieldbus master. The SAB Control functionalities will be unavailable until you connect in cyclic mode.";
                    allGood = false;
                }
            }
            // EtherCAT
            else if (BusManager.Instance.CurrentBusType == BusinessLogic.enumBusType.EtherCATBus)
            {
                if (!BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication)
                {
                    errorString = "The VLT Servo Toolbox is currently not operating as a fieldbus master. The SAB Control functionalities will be unavailable until you connect in cyclic mode.";
                    allGood = false;
                }
            }
            else
            {
                // Any bus type other than POWERLINK and ETHERCAT is treated as unsupported.
                errorString = "You are connected to an unsupported device network. You will not be able to control this drive over this fieldbus.";
                allGood = false;
            }

            if (!allGood)
            {
                MessageBox.Show(errorString, "SAB Control");
            }
        }
    }
}
