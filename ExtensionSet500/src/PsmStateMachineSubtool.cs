/*
 * Hosts a Windows Forms tool window that shows a PSM device's state machine as coloured buttons,
 * lets the user request transitions, and shows control mode and status lights from the device's
 * status word. The constructor maps states to buttons and wires the clicks. OnSetDevice fetches
 * the PsmControl and defers event registration until the window handle exists, when the current
 * state is replayed and the tab pages are enabled or disabled. A click goes through DoTransition,
 * which locks the buttons until m_psmControl_StateChanged highlights the new state and enables its
 * adjacent states. Handlers that may run off the UI thread re-post themselves with BeginInvoke,
 * and the Load handler locks the buttons with a message when the bus setup cannot control the
 * device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.PsmControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class PsmStateMachineSubtool : ExtensionForm
    {
        #region FIELDS

        /// <summary>
        /// Maps each PSM state to the button that shows it. Filled once in the constructor.
        /// </summary>
        private Dictionary<IDeviceState, Button> m_buttonMap;
        /// <summary>
        /// Set in OnSetDevice; RegisterEvents, DoTransition and the state replays all use it, so
        /// they rely on OnSetDevice having run first.
        /// </summary>
        private PsmControl m_psmControl;
        /// <summary>
        /// Set on the UI thread when a state change is handled. Read by the fallback in
        /// DoTransition.
        /// </summary>
        private bool m_stateUpdated;
        /// <summary>
        /// Last status word acted on; 0 also stands for a failed read.
        /// </summary>
        private UInt16 oldValue = 0;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Builds the state-to-button map and wires the clicks before the handle exists, so the map
        /// is complete before any state event can be handled.
        /// </summary>
        public PsmStateMachineSubtool()
        {
            InitializeComponent();

            // Add throws on a duplicate key, so each PsmStates value may be mapped only once.
            m_buttonMap = new Dictionary<IDeviceState, Button>();

            // Error and FaultReactionActive have buttons for display but get no click handler
            // below, so they can be highlighted but never requested.
            m_buttonMap.Add(PsmStates.Init, this.psmStateMachineControl.btnInit);
            m_buttonMap.Add(PsmStates.DeviceNotReady, this.psmStateMachineControl.btnDeviceNotReady);
            m_buttonMap.Add(PsmStates.Standby, this.psmStateMachineControl.btnStandby);
            // The Initializing state is driven by the power-up button.
            m_buttonMap.Add(PsmStates.Initializing, this.psmStateMachineControl.btnPowerUp);
            m_buttonMap.Add(PsmStates.OperationEnabled, this.psmStateMachineControl.btnOperationEnabled);
            m_buttonMap.Add(PsmStates.Error, this.psmStateMachineControl.btnFault);
            m_buttonMap.Add(PsmStates.FaultReactionActive, this.psmStateMachineControl.btnFaultReactionActive);

            // Only five states get click handlers; each handler passes its own target state to
            // DoTransition.
            this.psmStateMachineControl.btnInit.Click += new System.EventHandler(this.btnInit_Click);
            this.psmStateMachineControl.btnDeviceNotReady.Click += new System.EventHandler(this.btnDeviceNotReady_Click);
            this.psmStateMachineControl.btnStandby.Click += new System.EventHandler(this.btnStandby_Click);
            this.psmStateMachineControl.btnPowerUp.Click += new System.EventHandler(this.btnPowerUp_Click);
            this.psmStateMachineControl.btnOperationEnabled.Click += new System.EventHandler(this.btnOperationEnabled_Click);
            // ddUnit has three items from InitializeComponent; index 0 selects the first.
            this.ddUnit.SelectedIndex = 0;
            // Removes the second page, "Encoder handling", so only "Power control" remains for
            // SetPsmControlState to toggle.
            this.tabControl1.TabPages.RemoveAt(1);
        }

        #endregion

        #region METHODS
        /// <summary>
        /// Disables the state buttons but keeps their colours while the transition is pending. If
        /// no StateChanged arrives within 6000 ms, the current state is replayed with old and new
        /// equal, so the buttons are enabled again instead of staying locked.
        /// </summary>
        private void DoTransition( IDeviceState state )
        {
            // Cleared before the request is sent, so the handled state change that answers this
            // request is what sets it again.
            m_stateUpdated = false;
            this.DisableControls(false);
            // Returning from this call re-enables nothing; the buttons come back only through
            // m_psmControl_StateChanged, either from a real change or from the fallback below.
            this.m_psmControl.TransitionToState( state );
            // The wait runs on a pool thread, so the UI thread stays responsive during the 6000
            // ms.
            ThreadPool.QueueUserWorkItem( o => 
                {
                    Thread.Sleep( 6000 );
                    if( !m_stateUpdated )
                    {
                        // Called from a pool thread. The handler marshals itself to the UI thread
                        // through BeginInvoke.
                        this.m_psmControl_StateChanged( null, new StateChangedEventArgs( this.Device, this.m_psmControl.CurrentState, this.m_psmControl.CurrentState ) );
                    }
                });
        }

        #region BUTTON_CLICKS

        private void btnOperationEnabled_Click( object sender, EventArgs e )
        {
            this.DoTransition( PsmStates.OperationEnabled );
        }

        private void btnPowerUp_Click( object sender, EventArgs e )
        {
            // Requests Initializing, the state the constructor mapped to btnPowerUp.
            this.DoTransition( PsmStates.Initializing );
        }

        private void btnDeviceNotReady_Click( object sender, EventArgs e )
        {
            this.DoTransition( PsmStates.DeviceNotReady );
        }

        private void btnStandby_Click( object sender, EventArgs e )
        {
            this.DoTransition( PsmStates.Standby );
        }

        private void btnInit_Click( object sender, EventArgs e )
        {
            this.DoTransition( PsmStates.Init );
        }

        #endregion // BUTTON_CLICKS
        #endregion // METHODS

        #region ToolboxHelp
        /// <summary>
        /// Left empty, so no help topics are registered for this window.
        /// </summary>
        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {

        }

        /// <summary>
        /// No state is saved for this window; InternalStateType names the same empty type.
        /// </summary>
        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            return new ExtensionForm.EmptyExtensionState();
        }

        protected override string HelpKeyword
        {
            // An empty keyword and an empty namespace go with the empty ConfigureHelpProvider.
            get { return string.Empty; }
        }

        protected override string HelpNamespace
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Nothing to restore, matching the empty state that CaptureInternalState returns.
        /// </summary>
        public override void LoadInternalState(ExtensionForm.InternalExtensionState state)
        {

        }

        public override string InternalStateType()
        {
            return typeof(ExtensionForm.EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            // Uses the runtime type, so a derived form reports its own type name.
            return GetType().AssemblyQualifiedName;
        }

        #endregion // ToolboxHelp

        #region EVENTHANDLER

        protected override void OnSetDevice()
        {
            // For example, the title becomes "PSM Control - " followed by the device's ToString
            // text.
            this.Text = string.Format( "PSM Control - {0}", this.Device.ToString() );
            // The as-cast passes null when Device is not a PsmDevice.
            m_psmControl = PsmControl.GetPsmControl( this.Device as PsmDevice );
            // With the handle, events on pool threads are posted to the UI thread after the replay
            // below instead of setting the buttons beside it. So the events are registered when the
            // host creates the handle to show the form; a handle created here was destroyed when the
            // dock panel took the form in, and an event posted then ended the application.
            this.HandleCreated += this.OnFirstHandleCreated;
        }

        private void OnFirstHandleCreated( object sender, EventArgs args )
        {
            // Unsubscribed first, so a handle recreated later does not register the events a
            // second time, which would deliver every event twice.
            this.HandleCreated -= this.OnFirstHandleCreated;
            this.RegisterEvents();
            // Detaches from the PSM control and device events when the window closes, so they no
            // longer reach a closed form.
            this.FormClosed += ( o, e ) => this.UnregisterEvents();
            // Replays the current state with old and new equal, so the buttons show the state
            // before any real change arrives.
            this.m_psmControl_StateChanged( null, new StateChangedEventArgs( this.Device, this.m_psmControl.CurrentState, this.m_psmControl.CurrentState ) );

            // The tab pages are usable only while the device is online and in NMT Operational.
            if( DeviceManager.Instance.DeviceOnlineState( this.Device ) == OnlineState.online && this.Device.NmtState == enumNMTState.Operational )
            {
                this.SetPsmControlState( true );
            }
            else
            {
                this.SetPsmControlState( false );
            }
        }

        /// <summary>
        /// Each subscription here has a matching removal in UnregisterEvents; a new event must be
        /// added to both.
        /// </summary>
        private void RegisterEvents()
        {
            this.m_psmControl.StatusWordReceived += m_psmControl_StatusWordChanged;
            this.m_psmControl.StateChanged += this.m_psmControl_StateChanged;
            this.Device.NmtStateChanged += Device_NmtStateChanged;
            this.Device.GoneOnline += Device_GoneOnline;
            this.Device.GoneOffline += Device_GoneOffline;
        }

        /// <summary>
        /// Removes the same handlers that RegisterEvents added; the FormClosed handler set up in
        /// OnFirstHandleCreated calls it.
        /// </summary>
        private void UnregisterEvents()
        {
            this.m_psmControl.StatusWordReceived -= m_psmControl_StatusWordChanged;
            this.m_psmControl.StateChanged -= m_psmControl_StateChanged;
            this.Device.NmtStateChanged -= Device_NmtStateChanged;
            this.Device.GoneOnline -= Device_GoneOnline;
            this.Device.GoneOffline -= Device_GoneOffline;
        }

        /// <summary>
        /// Disables every mapped button, including Error and FaultReactionActive. With resetColor
        /// it also returns each to the default control colour; the default false keeps the current
        /// state's highlight.
        /// </summary>
        private void DisableControls(bool resetColor = false)
        {
            foreach (var button in m_buttonMap.Values)
            {
                button.Enabled = false;
                if (resetColor)
                {
                    button.BackColor = SystemColors.Control;
                }
            }

        }

        /// <summary>
        /// Ignores the event arguments and reads the status word back from a device parameter, so
        /// the display shows whatever value the device object holds at that moment.
        /// </summary>
        private void m_psmControl_StatusWordChanged(object sender, EventArgs e)
        {
            // The event can arrive on another thread; re-posting with BeginInvoke and returning
            // keeps the rest on the UI thread without making the caller wait.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() =>
                {
                    m_psmControl_StatusWordChanged(sender, e);
                }));

                return;
            }


            ODEBasic ode;
            UInt16 readValue = 0;

            // The returned bool is not checked; a missing or unreadable value is caught by the
            // cast below instead.
            Device.TryGetParameter(new ODMultiplexer(16449), out ode);
            try
            {
                // A null ode or a value that is not a boxed UInt16 throws here. The catch turns
                // both into 0.
                readValue = (UInt16)ode.ValueObj;
            }
            catch
            {
                readValue = 0;
            }

            // Only a changed status word updates the display. Because oldValue starts at 0, a
            // first read of 0 changes nothing.
            if (readValue != oldValue)
            {

                // Zero is treated as a failed read rather than as a real status word.
                if (readValue != 0)
                {
                    // Bits 8 and 9 select the control mode. For example 0x0312 & 0x300 = 0x300
                    // gives "Fieldbus mode".
                    switch (readValue & 0x300)
                    {
                        case 0x300: this.tbControlMode.Text = "Fieldbus mode"; break;
                        case 0x200: this.tbControlMode.Text = "Automatic mode"; break;
                        case 0x100: this.tbControlMode.Text = "Digital input mode"; break;
                        case 0x000: this.tbControlMode.Text = "Local mode (LCP)"; break;
                        default: this.tbControlMode.Text = "";  break;
                    }

                    // Each light follows one bit of the status word: iv is bit 4, w bit 7, ip bit
                    // 11, crp bit 12 and in bit 14. The old value is passed along with the new
                    // value for comparison.
                    StateMachineControl.CheckSingleStatusBit(ivIndicator, oldValue, readValue, 4);
                    StateMachineControl.CheckSingleStatusBit(wIndicator, oldValue, readValue, 7);
                    StateMachineControl.CheckSingleStatusBit(ipIndicator, oldValue, readValue, 11);
                    StateMachineControl.CheckSingleStatusBit(crpIndicator, oldValue, readValue, 12);
                    StateMachineControl.CheckSingleStatusBit(inIndicator, oldValue, readValue, 14);
                }
                else
                {
                    // A zero status word clears only the mode text; the lights keep their last
                    // value.
                    tbControlMode.Text = "";
                }
                // After a zero read, the next non-zero word is compared against 0.
                oldValue = readValue;
            }
        }

        /// <summary>
        /// Handles real transitions as well as the replays from OnFirstHandleCreated and the
        /// DoTransition fallback; the replays pass a null sender, which is never read.
        /// </summary>
        private void m_psmControl_StateChanged(object sender, StateChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                // The DoTransition fallback calls this from a pool thread, so this re-post is what
                // keeps its button updates on the UI thread.
                BeginInvoke((MethodInvoker)(() =>
                {
                    m_psmControl_StateChanged(sender, e);
                }));

                return;
            }

            // Marks the transition as answered, so the pending 6000 ms fallback in DoTransition
            // does nothing.
            m_stateUpdated = true;
            // Resets every button colour first, so only the current state's button ends up
            // highlighted.
            this.DisableControls( true );
            // NewState is used without a null check; its Name and StateColor are read directly.
            IDeviceState newState = e.NewState;

            this.tbCurrentState.Text = newState.Name;
            // A state without a button leaves every button disabled and uncoloured; only the text
            // box shows it.
            if (this.m_buttonMap.ContainsKey(newState))
            {
                // Transparent means the state has no colour of its own, so the default control
                // colour is used instead.
                m_buttonMap[newState].BackColor = newState.StateColor == Color.Transparent ? SystemColors.Control : newState.StateColor;
                // Powerlink through X20, or CANopen, disables the whole tab page instead of
                // enabling the adjacent buttons, so the current state is shown but cannot be
                // changed.
                if( ( BusManager.Instance.CurrentBusType == enumBusType.EplBus && 
                      BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 ) ||
                    BusManager.Instance.CurrentBusType == enumBusType.CanBus )
                {
                    this.SetPsmControlState( false );
                }
                else
                {
                    // Only states listed as adjacent become clickable; the current state's own
                    // button stays disabled unless it lists itself.
                    foreach (IDeviceState state in newState.AdjacentStates)
                    {
                        // Every adjacent state must be a key of m_buttonMap, otherwise the indexer
                        // throws KeyNotFoundException.
                        m_buttonMap[state].Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Has no thread check of its own because SetPsmControlState re-posts itself to the UI
        /// thread. Unlike the StateChanged handler, this check does not single out CAN, so reaching
        /// Operational on a CAN bus enables the pages.
        /// </summary>
        private void Device_NmtStateChanged( object sender, NmtStateChangedEventArgs e )
        {
            if( e.NewState == enumNMTState.Operational )
            {
                // Powerlink through X20 keeps the page disabled even in Operational.
                if( BusManager.Instance.CurrentBusType == enumBusType.EplBus && 
                    BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 )
                {
                    this.SetPsmControlState( false );
                }
                else
                {
                    this.SetPsmControlState( true );
                }
            }
            else
            {
                this.SetPsmControlState( false );
            }
        }

        private void Device_GoneOnline( object sender, EventArgs e )
        {
        }

        private void Device_GoneOffline( object sender, EventArgs e )
        {
            if( InvokeRequired )
            {
                this.BeginInvoke( (MethodInvoker)( () => this.Device_GoneOffline( sender, e ) ) );
                return;
            }

            // Walks only the form's direct children, which is where the status lights sit.
            foreach( var control in this.Controls )
            {
                if( control is ToolboxLed )
                {
                    ( control as ToolboxLed ).Value = false;
                }
            }

            // The LEDs now match a status word of 0.
            this.oldValue = 0;
        }

        /// <summary>
        /// Can be called from any thread through the event handlers; it re-posts itself so the
        /// pages are changed only on the UI thread.
        /// </summary>
        private void SetPsmControlState( bool enabled )
        {
            if( InvokeRequired )
            {
                this.BeginInvoke( (MethodInvoker)( () => this.SetPsmControlState( enabled ) ) );
                return;
            }

            // Toggling whole pages leaves each button's own Enabled value untouched, so
            // re-enabling a page restores the adjacency-based enabling.
            foreach( TabPage page in this.tabControl1.TabPages )
            {
                page.Enabled = enabled;
            }
        }

        #endregion // EVENTHANDLER

        #region DesignCodeBelowThis

        /// <summary>
        /// Owns the ToolTip, which is created with this container, so disposing components also
        /// releases the ToolTip.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private PsmStateMachineControl psmStateMachineControl;
        private TextBox tbCurrentState;
        private Label lblCurrentState;
        private TabControl tabControl1;
        private TabPage tabPage_PowerControl;
        private TabPage tabPage_encoderHandling;
        private ExtensionSet1.PositionVis positionVis1;
        private Button btnStop;
        private Button btnStart;
        private Label lblSimSpeed;
        private NumericUpDown nuPos;
        private NumericUpDown nuSimSpeed;
        private Label lblPos;
        private ComboBox ddUnit;
        private NumericUpDown nuRampAcc;
        private Label lblRampAcc;
        private Label lblControlMode;
        private TextBox tbControlMode;
        private Label ivLabel;
        private ToolTip ToolTip;
        private Label inLabel;
        private Label wLabel;
        private Label crpLabel;
        private Label ipLabel;
        private ToolboxLed ivIndicator;
        private ToolboxLed inIndicator;
        private ToolboxLed wIndicator;
        private ToolboxLed crpIndicator;
        private ToolboxLed ipIndicator;

        /// <summary>
        /// Checks the bus configuration once when the form loads. When control is not possible, it
        /// locks the state buttons and explains why in a message box.
        /// </summary>
        private void PsmStateMachineSubtool_Load( object sender, EventArgs e )
        {
            // Starts as allowed; each failing check below clears it and sets the message to show.
            bool enabled = true;
            string text = String.Empty;
            // Control needs an online network and either Powerlink directly (not through X20) in
            // cyclic mode, or EtherCAT in cyclic mode. Any other bus type is refused.
            if( BusManager.Instance.OnlineState != OnlineState.online )
            {
                text = "You are currently not connected to a network. You will not be able to control this PSM.";
                enabled = false;
            }
            else if( BusManager.Instance.CurrentBusType == enumBusType.EplBus )
            {
                if( BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 )
                {
                    text = "The PSM Control functionalities are not available when communicating using Ethernet via PLC. This tool requires that the VLT Servo Toolbox is directly connected to the PSM and operates as fieldbus master.";
                    enabled = false;
                }
                else if( !BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication )
                {
                    text = "The VLT Servo Toolbox is currently not operating as a fieldbus master. The PSM Control functionalities will be unavailable until you connect in cyclic mode.";
                    enabled = false;
                }
            }
            else if( BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus )
            {
                // With EtherCAT, only cyclic communication keeps the buttons enabled; acyclic gets
                // the same fieldbus-master message as acyclic Powerlink.
                if( !BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication )
                {
                    text = "The VLT Servo Toolbox is currently not operating as a fieldbus master. The PSM Control functionalities will be unavailable until you connect in cyclic mode.";
                    enabled = false;
                }
            }
            else
            {
                text = "You are connected to an unsupported device network. You will not be able to control this drive over this fieldbus.";
                enabled = false;
            }

            if( !enabled )
            {
                // Keeps the colours so the current state stays visible while every button is
                // locked.
                this.DisableControls( resetColor: false );
                // The message box is modal, so the Load handler waits here until the user closes
                // it.
                MessageBox.Show( text, "PSM Control" );
            }

        }


        /// <summary>
        /// The designer container is disposed only on an explicit dispose; the base form then
        /// releases its own controls.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the layout. The encoder page and its controls are created here even though the
        /// constructor removes that page afterwards. The five LEDs and their labels are added
        /// directly to the form, which is why Device_GoneOffline finds the LEDs in this.Controls.
        /// BeginInit and EndInit bracket the NumericUpDown setup so Maximum and Value are applied
        /// together.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tbCurrentState = new System.Windows.Forms.TextBox();
            this.lblCurrentState = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage_PowerControl = new System.Windows.Forms.TabPage();
            this.psmStateMachineControl = new Dorrevia.Toolbox.ExtensionSet500.PsmStateMachineControl();
            this.tabPage_encoderHandling = new System.Windows.Forms.TabPage();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.lblSimSpeed = new System.Windows.Forms.Label();
            this.nuPos = new System.Windows.Forms.NumericUpDown();
            this.nuSimSpeed = new System.Windows.Forms.NumericUpDown();
            this.lblPos = new System.Windows.Forms.Label();
            this.ddUnit = new System.Windows.Forms.ComboBox();
            this.nuRampAcc = new System.Windows.Forms.NumericUpDown();
            this.lblRampAcc = new System.Windows.Forms.Label();
            this.positionVis1 = new Dorrevia.Toolbox.ExtensionSet1.PositionVis();
            this.lblControlMode = new System.Windows.Forms.Label();
            this.tbControlMode = new System.Windows.Forms.TextBox();
            this.ivLabel = new System.Windows.Forms.Label();
            this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.ivIndicator = new Dorrevia.Toolbox.ExtensionSet500.ToolboxLed();
            this.inIndicator = new Dorrevia.Toolbox.ExtensionSet500.ToolboxLed();
            this.wIndicator = new Dorrevia.Toolbox.ExtensionSet500.ToolboxLed();
            this.crpIndicator = new Dorrevia.Toolbox.ExtensionSet500.ToolboxLed();
            this.ipIndicator = new Dorrevia.Toolbox.ExtensionSet500.ToolboxLed();
            this.inLabel = new System.Windows.Forms.Label();
            this.wLabel = new System.Windows.Forms.Label();
            this.crpLabel = new System.Windows.Forms.Label();
            this.ipLabel = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabPage_PowerControl.SuspendLayout();
            this.tabPage_encoderHandling.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuSimSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuRampAcc)).BeginInit();
            this.SuspendLayout();
            // 
            // tbCurrentState
            // 
            this.tbCurrentState.Enabled = false;
            this.tbCurrentState.Location = new System.Drawing.Point(85, 6);
            this.tbCurrentState.Name = "tbCurrentState";
            this.tbCurrentState.ReadOnly = true;
            this.tbCurrentState.Size = new System.Drawing.Size(196, 20);
            this.tbCurrentState.TabIndex = 8;
            // 
            // lblCurrentState
            // 
            this.lblCurrentState.AutoSize = true;
            this.lblCurrentState.Location = new System.Drawing.Point(9, 9);
            this.lblCurrentState.Name = "lblCurrentState";
            this.lblCurrentState.Size = new System.Drawing.Size(70, 13);
            this.lblCurrentState.TabIndex = 7;
            this.lblCurrentState.Text = "Current state:";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage_PowerControl);
            this.tabControl1.Controls.Add(this.tabPage_encoderHandling);
            this.tabControl1.Location = new System.Drawing.Point(12, 64);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(401, 399);
            this.tabControl1.TabIndex = 10;
            // 
            // tabPage_PowerControl
            // 
            this.tabPage_PowerControl.Controls.Add(this.psmStateMachineControl);
            this.tabPage_PowerControl.Location = new System.Drawing.Point(4, 22);
            this.tabPage_PowerControl.Name = "tabPage_PowerControl";
            this.tabPage_PowerControl.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_PowerControl.Size = new System.Drawing.Size(393, 373);
            this.tabPage_PowerControl.TabIndex = 0;
            this.tabPage_PowerControl.Text = "Power control";
            this.tabPage_PowerControl.UseVisualStyleBackColor = true;
            // 
            // psmStateMachineControl
            // 
            this.psmStateMachineControl.Location = new System.Drawing.Point(32, 6);
            this.psmStateMachineControl.Name = "psmStateMachineControl";
            this.psmStateMachineControl.Size = new System.Drawing.Size(330, 360);
            this.psmStateMachineControl.TabIndex = 0;
            // 
            // tabPage_encoderHandling
            // 
            this.tabPage_encoderHandling.Controls.Add(this.btnStop);
            this.tabPage_encoderHandling.Controls.Add(this.btnStart);
            this.tabPage_encoderHandling.Controls.Add(this.lblSimSpeed);
            this.tabPage_encoderHandling.Controls.Add(this.nuPos);
            this.tabPage_encoderHandling.Controls.Add(this.nuSimSpeed);
            this.tabPage_encoderHandling.Controls.Add(this.lblPos);
            this.tabPage_encoderHandling.Controls.Add(this.ddUnit);
            this.tabPage_encoderHandling.Controls.Add(this.nuRampAcc);
            this.tabPage_encoderHandling.Controls.Add(this.lblRampAcc);
            this.tabPage_encoderHandling.Controls.Add(this.positionVis1);
            this.tabPage_encoderHandling.Location = new System.Drawing.Point(4, 22);
            this.tabPage_encoderHandling.Name = "tabPage_encoderHandling";
            this.tabPage_encoderHandling.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_encoderHandling.Size = new System.Drawing.Size(393, 373);
            this.tabPage_encoderHandling.TabIndex = 1;
            this.tabPage_encoderHandling.Text = "Encoder handling";
            this.tabPage_encoderHandling.UseVisualStyleBackColor = true;
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(105, 128);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(90, 23);
            this.btnStop.TabIndex = 21;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(9, 128);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(90, 23);
            this.btnStart.TabIndex = 20;
            this.btnStart.Text = "Start/Update";
            this.btnStart.UseVisualStyleBackColor = true;
            // 
            // lblSimSpeed
            // 
            this.lblSimSpeed.AutoSize = true;
            this.lblSimSpeed.Location = new System.Drawing.Point(6, 26);
            this.lblSimSpeed.Name = "lblSimSpeed";
            this.lblSimSpeed.Size = new System.Drawing.Size(89, 13);
            this.lblSimSpeed.TabIndex = 13;
            this.lblSimSpeed.Text = "Simulation Speed";
            // 
            // nuPos
            // 
            this.nuPos.DecimalPlaces = 3;
            this.nuPos.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nuPos.Location = new System.Drawing.Point(105, 94);
            this.nuPos.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.nuPos.Name = "nuPos";
            this.nuPos.Size = new System.Drawing.Size(89, 20);
            this.nuPos.TabIndex = 19;
            // 
            // nuSimSpeed
            // 
            this.nuSimSpeed.Location = new System.Drawing.Point(105, 24);
            this.nuSimSpeed.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.nuSimSpeed.Name = "nuSimSpeed";
            this.nuSimSpeed.Size = new System.Drawing.Size(89, 20);
            this.nuSimSpeed.TabIndex = 14;
            this.nuSimSpeed.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // lblPos
            // 
            this.lblPos.AutoSize = true;
            this.lblPos.Location = new System.Drawing.Point(5, 96);
            this.lblPos.Name = "lblPos";
            this.lblPos.Size = new System.Drawing.Size(44, 13);
            this.lblPos.TabIndex = 18;
            this.lblPos.Text = "Position";
            // 
            // ddUnit
            // 
            this.ddUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddUnit.FormattingEnabled = true;
            this.ddUnit.Items.AddRange(new object[] {
            "mHz",
            "rpm",
            "Hz"});
            this.ddUnit.Location = new System.Drawing.Point(200, 23);
            this.ddUnit.Name = "ddUnit";
            this.ddUnit.Size = new System.Drawing.Size(67, 21);
            this.ddUnit.TabIndex = 15;
            // 
            // nuRampAcc
            // 
            this.nuRampAcc.Location = new System.Drawing.Point(105, 58);
            this.nuRampAcc.Maximum = new decimal(new int[] {
            655350,
            0,
            0,
            0});
            this.nuRampAcc.Name = "nuRampAcc";
            this.nuRampAcc.Size = new System.Drawing.Size(89, 20);
            this.nuRampAcc.TabIndex = 17;
            this.nuRampAcc.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // lblRampAcc
            // 
            this.lblRampAcc.AutoSize = true;
            this.lblRampAcc.Location = new System.Drawing.Point(6, 60);
            this.lblRampAcc.Name = "lblRampAcc";
            this.lblRampAcc.Size = new System.Drawing.Size(97, 13);
            this.lblRampAcc.TabIndex = 16;
            this.lblRampAcc.Text = "Ramp Acceleration";
            // 
            // positionVis1
            // 
            this.positionVis1.Location = new System.Drawing.Point(225, 6);
            this.positionVis1.Name = "positionVis1";
            this.positionVis1.Position = 0D;
            this.positionVis1.Size = new System.Drawing.Size(162, 162);
            this.positionVis1.TabIndex = 14;
            // 
            // lblControlMode
            // 
            this.lblControlMode.AutoSize = true;
            this.lblControlMode.Location = new System.Drawing.Point(9, 35);
            this.lblControlMode.Name = "lblControlMode";
            this.lblControlMode.Size = new System.Drawing.Size(72, 13);
            this.lblControlMode.TabIndex = 13;
            this.lblControlMode.Text = "Control mode:";
            // 
            // tbControlMode
            // 
            this.tbControlMode.Enabled = false;
            this.tbControlMode.Location = new System.Drawing.Point(85, 32);
            this.tbControlMode.Name = "tbControlMode";
            this.tbControlMode.ReadOnly = true;
            this.tbControlMode.Size = new System.Drawing.Size(196, 20);
            this.tbControlMode.TabIndex = 14;
            this.tbControlMode.TabStop = false;
            // 
            // ivLabel
            // 
            this.ivLabel.AutoSize = true;
            this.ivLabel.Location = new System.Drawing.Point(367, 46);
            this.ivLabel.Name = "ivLabel";
            this.ivLabel.Size = new System.Drawing.Size(15, 13);
            this.ivLabel.TabIndex = 34;
            this.ivLabel.Text = "iv";
            this.ivLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ToolTip.SetToolTip(this.ivLabel, "Input voltage");
            // 
            // ToolTip
            // 
            this.ToolTip.AutoPopDelay = 5000;
            this.ToolTip.InitialDelay = 500;
            this.ToolTip.ReshowDelay = 100;
            this.ToolTip.ShowAlways = true;
            // 
            // ivIndicator
            // 
            this.ivIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.ivIndicator.Location = new System.Drawing.Point(367, 32);
            this.ivIndicator.Name = "ivIndicator";
            this.ivIndicator.OffColor = System.Drawing.SystemColors.Control;
            this.ivIndicator.OnColor = System.Drawing.Color.Green;
            this.ivIndicator.Size = new System.Drawing.Size(13, 13);
            this.ivIndicator.TabIndex = 53;
            this.ToolTip.SetToolTip(this.ivIndicator, "Input voltage");
            this.ivIndicator.Value = false;
            // 
            // inIndicator
            // 
            this.inIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.inIndicator.Location = new System.Drawing.Point(348, 32);
            this.inIndicator.Name = "inIndicator";
            this.inIndicator.OffColor = System.Drawing.SystemColors.Control;
            this.inIndicator.OnColor = System.Drawing.Color.Green;
            this.inIndicator.Size = new System.Drawing.Size(13, 13);
            this.inIndicator.TabIndex = 52;
            this.ToolTip.SetToolTip(this.inIndicator, "Input pin");
            this.inIndicator.Value = false;
            // 
            // wIndicator
            // 
            this.wIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.wIndicator.Location = new System.Drawing.Point(329, 32);
            this.wIndicator.Name = "wIndicator";
            this.wIndicator.OffColor = System.Drawing.SystemColors.Control;
            this.wIndicator.OnColor = System.Drawing.Color.Orange;
            this.wIndicator.Size = new System.Drawing.Size(13, 13);
            this.wIndicator.TabIndex = 51;
            this.ToolTip.SetToolTip(this.wIndicator, "Warning");
            this.wIndicator.Value = false;
            // 
            // crpIndicator
            // 
            this.crpIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.crpIndicator.Location = new System.Drawing.Point(311, 32);
            this.crpIndicator.Name = "crpIndicator";
            this.crpIndicator.OffColor = System.Drawing.SystemColors.Control;
            this.crpIndicator.OnColor = System.Drawing.Color.Red;
            this.crpIndicator.Size = new System.Drawing.Size(13, 13);
            this.crpIndicator.TabIndex = 50;
            this.ToolTip.SetToolTip(this.crpIndicator, "Charge resistor protection");
            this.crpIndicator.Value = false;
            // 
            // ipIndicator
            // 
            this.ipIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.ipIndicator.Location = new System.Drawing.Point(292, 32);
            this.ipIndicator.Name = "ipIndicator";
            this.ipIndicator.OffColor = System.Drawing.SystemColors.Control;
            this.ipIndicator.OnColor = System.Drawing.Color.Red;
            this.ipIndicator.Size = new System.Drawing.Size(13, 13);
            this.ipIndicator.TabIndex = 49;
            this.ToolTip.SetToolTip(this.ipIndicator, "Inrush protection");
            this.ipIndicator.Value = false;
            // 
            // inLabel
            // 
            this.inLabel.AutoSize = true;
            this.inLabel.Location = new System.Drawing.Point(348, 46);
            this.inLabel.Name = "inLabel";
            this.inLabel.Size = new System.Drawing.Size(15, 13);
            this.inLabel.TabIndex = 37;
            this.inLabel.Text = "in";
            this.inLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ToolTip.SetToolTip(this.inLabel, "Input pin");
            // 
            // wLabel
            // 
            this.wLabel.AutoSize = true;
            this.wLabel.Location = new System.Drawing.Point(329, 46);
            this.wLabel.Name = "wLabel";
            this.wLabel.Size = new System.Drawing.Size(15, 13);
            this.wLabel.TabIndex = 38;
            this.wLabel.Text = "w";
            this.wLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ToolTip.SetToolTip(this.wLabel, "Warning");
            // 
            // crpLabel
            // 
            this.crpLabel.AutoSize = true;
            this.crpLabel.Location = new System.Drawing.Point(308, 46);
            this.crpLabel.Name = "crpLabel";
            this.crpLabel.Size = new System.Drawing.Size(22, 13);
            this.crpLabel.TabIndex = 39;
            this.crpLabel.Text = "crp";
            this.crpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ToolTip.SetToolTip(this.crpLabel, "Charge resistor protection");
            // 
            // ipLabel
            // 
            this.ipLabel.AutoSize = true;
            this.ipLabel.Location = new System.Drawing.Point(293, 46);
            this.ipLabel.Name = "ipLabel";
            this.ipLabel.Size = new System.Drawing.Size(15, 13);
            this.ipLabel.TabIndex = 40;
            this.ipLabel.Text = "ip";
            this.ipLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ToolTip.SetToolTip(this.ipLabel, "Inrush protection");
            // 
            // PsmStateMachineSubtool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(425, 476);
            this.Controls.Add(this.ivIndicator);
            this.Controls.Add(this.inIndicator);
            this.Controls.Add(this.wIndicator);
            this.Controls.Add(this.crpIndicator);
            this.Controls.Add(this.ipIndicator);
            this.Controls.Add(this.ipLabel);
            this.Controls.Add(this.crpLabel);
            this.Controls.Add(this.wLabel);
            this.Controls.Add(this.inLabel);
            this.Controls.Add(this.ivLabel);
            this.Controls.Add(this.lblControlMode);
            this.Controls.Add(this.tbControlMode);
            this.Controls.Add(this.lblCurrentState);
            this.Controls.Add(this.tbCurrentState);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "PsmStateMachineSubtool";
            this.Text = "PsmStateMachineSubtool";
            this.Load += new System.EventHandler(this.PsmStateMachineSubtool_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage_PowerControl.ResumeLayout(false);
            this.tabPage_encoderHandling.ResumeLayout(false);
            this.tabPage_encoderHandling.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuSimSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuRampAcc)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion // DesignCodeBelowThis
    }
}
