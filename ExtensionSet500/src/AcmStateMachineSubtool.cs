/*
 * Shows the state machine of one ACM device, lets the user request transitions and shows the
 * device's control mode and status indicators. Clicks go through DoTransition to the device's
 * AcmControl, and state reports come back through m_acmControl_StateChanged, which colours the
 * current state's button and enables only its neighbours. The status word handler decodes mode
 * bits and drives four LEDs, while NMT, offline and bus checks enable or disable the pages and
 * buttons. OnSetDevice must run first; it defers event hookup until the window handle exists.
 * Handlers posted from other threads are re-posted to the UI thread with BeginInvoke, and
 * m_stateUpdated and oldValue are shared between handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.AcmControl;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.ExtensionSet1;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500 {
	public class AcmStateMachineSubtool : ExtensionForm {
		/// <summary>
		/// Keys are the state objects from AcmStates, so lookups only match those instances; a
		/// reported state that is not a key has no button.
		/// </summary>
		private Dictionary<IDeviceState, Button> m_buttonMap;
		/// <summary>
		/// Stays null until OnSetDevice, so DoTransition and every handler assume the device has
		/// been set.
		/// </summary>
		private AcmControl m_acmControl;
		/// <summary>
		/// Written on the UI thread by the state handler and read by the timeout work item on a
		/// pool thread.
		/// </summary>
		private bool m_stateUpdated = false;
		/// <summary>
		/// The last status word that was processed. It is 0 at start and after the device goes
		/// offline.
		/// </summary>
		private UInt16 oldValue;

		public AcmStateMachineSubtool() {
			InitializeComponent();

			// Every state that can appear in AdjacentStates needs an entry here, because the state
			// handler indexes this map directly for each neighbour.
			m_buttonMap = new Dictionary<IDeviceState, Button>();
			m_buttonMap.Add(AcmStates.Init, acmStateMachineControl.btnInit);
			m_buttonMap.Add(AcmStates.DeviceNotReady, acmStateMachineControl.btnDeviceNotReady);
			m_buttonMap.Add(AcmStates.Standby, acmStateMachineControl.btnStandby);
			m_buttonMap.Add(AcmStates.Initializing, acmStateMachineControl.btnPowerUp);
			m_buttonMap.Add(AcmStates.OperationEnabled, acmStateMachineControl.btnOperationEnabled);
			// Error and FaultReactionActive are only shown. No click handler requests them.
			m_buttonMap.Add(AcmStates.Error, acmStateMachineControl.btnFault);
			m_buttonMap.Add(AcmStates.FaultReactionActive, acmStateMachineControl.btnFaultReactionActive);

			acmStateMachineControl.btnInit.Click += new EventHandler(btnInit_Click);
			acmStateMachineControl.btnDeviceNotReady.Click += new EventHandler(btnDeviceNotReady_Click);
			acmStateMachineControl.btnStandby.Click += new EventHandler(btnStandby_Click);
			acmStateMachineControl.btnPowerUp.Click += new EventHandler(btnPowerUp_Click);
			acmStateMachineControl.btnOperationEnabled.Click += new EventHandler(btnOperationEnabled_Click);

			// The list is a DropDownList, so without this it starts with no unit selected.
			ddUnit.SelectedIndex = 0;
			// Index 1 is the encoder-handling page, so SetAcmControlState only affects the
			// power-control page.
			tabControl1.TabPages.RemoveAt(1);
		    
		}

		/// <summary>
		/// Each click disables every state button until a state report arrives. If none arrives
		/// within 6000 ms, the current state is replayed as a synthetic change so the buttons come
		/// back.
		/// </summary>
		private void DoTransition(IDeviceState state) {
			// Reset before the request so only a report after this call can cancel the timeout
			// replay.
			m_stateUpdated = false;
			// The colours are kept here (no reset), so the current state stays highlighted while
			// the request is pending.
			DisableControls();
			m_acmControl.TransitionToState(state);
			//timeout for the transition
			System.Threading.ThreadPool.QueueUserWorkItem(obj => {
				// This runs on a pool thread. The replay is marshalled to the UI thread by the
				// handler it calls.
				System.Threading.Thread.Sleep(6000);
				// Any report within the 6000 ms counts, whichever state it names, and no replay
				// follows it.
				if (!m_stateUpdated)
					m_acmControl_StateChanged(null, new StateChangedEventArgs(this.Device, m_acmControl.CurrentState, m_acmControl.CurrentState));
			});
		}

		private void btnOperationEnabled_Click(object sender, EventArgs e) {
			DoTransition(AcmStates.OperationEnabled);
		}

		/// <summary>
		/// The power-up button requests Initializing, which matches its entry in the button map.
		/// </summary>
		private void btnPowerUp_Click(object sender, EventArgs e) {
			DoTransition(AcmStates.Initializing);
		}

		private void btnDeviceNotReady_Click(object sender, EventArgs e) {
			DoTransition(AcmStates.DeviceNotReady);
		}

		private void btnStandby_Click(object sender, EventArgs e) {
			DoTransition(AcmStates.Standby);
		}

		private void btnInit_Click(object sender, EventArgs e) {
			DoTransition(AcmStates.Init);
		}

		protected override void ConfigureHelpProvider(SubtoolHelpProvider provider) {
		}

		/// <summary>
		/// The form has no settings to save, so an empty state is returned and LoadInternalState
		/// ignores what it is given.
		/// </summary>
		public override ExtensionForm.InternalExtensionState CaptureInternalState() {
			return new ExtensionForm.EmptyExtensionState();
		}

		protected override string HelpKeyword {
			get { return string.Empty; }
		}

		protected override string HelpNamespace {
			get { return string.Empty; }
		}

		public override void LoadInternalState(ExtensionForm.InternalExtensionState state) {
		}

		/// <summary>
		/// Names the same empty state type that CaptureInternalState returns, so both stay in step.
		/// </summary>
		public override string InternalStateType() {
			return typeof(ExtensionForm.EmptyExtensionState).AssemblyQualifiedName;
		}

		/// <summary>
		/// Uses the runtime type, so a derived form would report its own name.
		/// </summary>
		public override string FormExtensionType() {
			return this.GetType().AssemblyQualifiedName;
		}

		protected override void OnSetDevice() {
			// The title carries the device's ToString text so several open windows can be told
			// apart.
			this.Text = string.Format("ACM Control - {0}", Device.ToString());
			m_acmControl = AcmControl.GetAcmControl(Device as AcmDevice);
			// Handlers are attached before the first refresh so a change during setup is not
			// missed. They are removed on close so device events stop reaching a closed form. They
			// are attached when the host creates the handle to show the form, so that events on pool
			// threads are posted to the UI thread after the refresh below instead of running beside
			// it. A handle created here was destroyed when the dock panel took the form in, and an
			// event posted then ended the application.
			HandleCreated += OnFirstHandleCreated;
		}

		private void OnFirstHandleCreated(object sender, EventArgs args) {
			// Removed at once so a handle that is created again later does not register the
			// handlers a second time.
			HandleCreated -= OnFirstHandleCreated;
			RegisterEvents();
			this.FormClosed += (o, e) => UnregisterEvents();
			// Passing the current state as both old and new gives the same refresh as a real
			// change.
			m_acmControl_StateChanged(null, new StateChangedEventArgs(this.Device, m_acmControl.CurrentState, m_acmControl.CurrentState));

			// Pages start enabled only when the device is online and NMT Operational; otherwise
			// they stay disabled until an NMT change enables them.
			if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online && Device.NmtState == enumNMTState.Operational) {
				SetAcmControlState(true);
			} else
				SetAcmControlState(false);
		}

		private void RegisterEvents() {
			m_acmControl.StatusWordReceived += new StatusWordReceivedEventHandler(m_acmControl_StatusWordChanged);
			m_acmControl.StateChanged += new StateChangedEventHandler(m_acmControl_StateChanged);

			Device.NmtStateChanged += new Device.NmtStateChangedEventhandler(Device_NmtStateChanged);
			Device.GoneOnline += new Device.GoneOnlineEventHandler(Device_GoneOnline);
			Device.GoneOffline += new Device.GoneOfflineEventHandler(Device_GoneOffline);
		}

		/// <summary>
		/// New delegate instances still remove the earlier ones, because delegates compare equal
		/// when target and method match.
		/// </summary>
		private void UnregisterEvents() {
			m_acmControl.StatusWordReceived -= new StatusWordReceivedEventHandler(m_acmControl_StatusWordChanged);
			m_acmControl.StateChanged -= new StateChangedEventHandler(m_acmControl_StateChanged);

			Device.NmtStateChanged -= new Device.NmtStateChangedEventhandler(Device_NmtStateChanged);
			Device.GoneOnline -= new Device.GoneOnlineEventHandler(Device_GoneOnline);
			Device.GoneOffline -= new Device.GoneOfflineEventHandler(Device_GoneOffline);
		}

		/// <summary>
		/// Only the state handler passes true, so that it can recolour from a blank set of buttons;
		/// other callers keep the highlight.
		/// </summary>
		private void DisableControls(bool resetColor = false) {
			foreach (Button b in m_buttonMap.Values) {
				b.Enabled = false;
				if (resetColor)
					b.BackColor = SystemColors.Control;
			}
		}

		/// <summary>
		/// Sender and args are only used when re-posting; the status word itself is read back from
		/// the device parameter at multiplexer 16449.
		/// </summary>
		private void m_acmControl_StatusWordChanged(object sender, EventArgs e) {
			if (this.InvokeRequired) {
				this.BeginInvoke(new MethodInvoker(() => m_acmControl_StatusWordChanged(sender, e)));
				return;
			}

			ODEBasic cMode;
			ushort value = 0;
			Device.TryGetParameter(new ODMultiplexer(16449), out cMode);
			// A missing parameter or a non-ushort value leaves 0. That clears the mode text and
			// leaves the indicators as they are.
			try { value = (ushort)cMode.ValueObj; } catch { }

			// Only changes are processed. oldValue starts at 0, so the first non-zero word always
			// updates.
			if (value != oldValue) {
				// A zero word clears the mode text but does not pass through the indicator
				// updates.
				if (value != 0) {

                    // Bits 8–9 select the mode. For example, 0x0310 & 0x300 = 0x100, which is
                    // digital input mode.
                    switch (value & 0x300) {
                        case 0x300:
                            tbControlMode.Text = "Fieldbus mode";
                            break;
                        case 0x200:
                            tbControlMode.Text = "Automatic mode";
                            break;
                        case 0x100:
                            tbControlMode.Text = "Digital input mode";
                            break;
                        case 0:
                            tbControlMode.Text = "Local mode (LCP)";
                            break;
                        default:
                            //something went wrong. clear the box
                            tbControlMode.Text = "";
                            break;
                    }
                    // Bit positions 4, 7, 12 and 14 drive the iv, w, crp and in indicators. The
                    // previous word is passed along with the new one.
                    StateMachineControl.CheckSingleStatusBit(ivIndicator, oldValue, value, 4);
                    StateMachineControl.CheckSingleStatusBit(wIndicator, oldValue, value, 7);
                    StateMachineControl.CheckSingleStatusBit(crpIndicator, oldValue, value, 12);
                    StateMachineControl.CheckSingleStatusBit(inIndicator, oldValue, value, 14);
				} else {
                    tbControlMode.Text = "";
                }
				// Stored after the indicator calls so they compare against the previous word. A
				// zero word also lands here, so the next non-zero word is compared with 0.
				oldValue = value;
			}
		}

		//State checker for acm 
		private void m_acmControl_StateChanged(object sender, StateChangedEventArgs e) {
			// Called from AcmControl events, the DoTransition timeout and the first handle
			// refresh; the last two pass a null sender.
			if (this.InvokeRequired) {
				this.BeginInvoke(new MethodInvoker(() => m_acmControl_StateChanged(sender, e)));
				return;
            }
            // Tells a pending timeout in DoTransition that a report arrived.
            m_stateUpdated = true;
			// Clears every highlight first so only the current state stays coloured.
			DisableControls(true);

			// Only the new state is read, so a replay with the same old and new state refreshes
			// exactly like a real change.
			IDeviceState state = e.NewState;
			tbCurrentState.Text = state.Name;
			// A state without a button still shows its name, but all buttons stay disabled and
			// uncoloured until the next report.
			if (m_buttonMap.ContainsKey(state)) {
				// A transparent state colour would leave the button unreadable, so the system face
				// colour is used instead.
				m_buttonMap[state].BackColor = state.StateColor == Color.Transparent ? SystemColors.Control : state.StateColor;
				//x20 + ethernet has another http-subtool for controlling the device state
				if (((BusManager.Instance.CurrentBusType == enumBusType.EplBus) && BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 == true) || (BusManager.Instance.CurrentBusType == enumBusType.CanBus)) {
					// On an X20 Powerlink link or a CAN bus the pages are disabled instead of
					// enabling the neighbours. For example, reaching Standby on CAN enables no
					// buttons.
					SetAcmControlState(false);
				} else
					foreach (IDeviceState s in state.AdjacentStates)
						m_buttonMap[s].Enabled = true;
			}
		}

		/// <summary>
		/// No thread check here, because SetAcmControlState posts itself to the UI thread when
		/// needed.
		/// </summary>
		private void Device_NmtStateChanged(object sender, NmtStateChangedEventArgs e) {
			// Transitions are offered only while the device is NMT Operational and not reached
			// over X20 via Ethernet.
			if (e.NewState == enumNMTState.Operational) {
				//x20 + ethernet has another http-subtool for controlling the device state
				if ((BusManager.Instance.CurrentBusType == enumBusType.EplBus) && BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 == true) {
					SetAcmControlState(false);
				}else
					SetAcmControlState(true);

			} else
				SetAcmControlState(false);
		}

		private void Device_GoneOnline(object sender, EventArgs e) {
			//do nothing. ACM control state is managed by NMT state and we cannot use transitions while the device is going into operational state
		}

		/// <summary>
		/// Re-posted to the UI thread because the LED properties must be changed there.
		/// </summary>
		private void Device_GoneOffline(object sender, EventArgs e) {
			if (this.InvokeRequired) {
				this.BeginInvoke(new MethodInvoker(() => Device_GoneOffline(sender, e)));
				return;
			}
			// Only direct children of the form are scanned. The indicator LEDs sit there, so they
			// all turn off.
			foreach (Control c in Controls) {
				// The four indicators are added straight to the form in InitializeComponent, so
				// this loop reaches them.
				if (c is ToolboxLed)
					((ToolboxLed)c).Value = false;
			}

			// The LEDs now match a status word of 0.
			oldValue = 0;
		}

		/// <summary>
		/// After the constructor removes the encoder page, only the power-control page is affected.
		/// </summary>
		private void SetAcmControlState(bool enabled) {
			// Bus events can arrive off the UI thread, so the change is posted to it.
			if (this.InvokeRequired) {
				this.BeginInvoke(new MethodInvoker(() => SetAcmControlState(enabled)));
				return;
			}

			foreach (TabPage page in tabControl1.TabPages) {
				page.Enabled = enabled;
			}
		}

		/// <summary>
		/// Wired to Load in InitializeComponent. Only Powerlink without X20 and with cyclic
		/// communication, or EtherCAT with cyclic communication, counts as ready; any other bus
		/// type, including CAN, gets the unsupported-network warning.
		/// </summary>
		private void AcmStateMachineSubtool_Load(object sender, EventArgs e) {
            bool ready = true;
            string warning = string.Empty;

            if (BusManager.Instance.OnlineState != OnlineState.online) {
                warning = "You are currently not connected to a network. You will not be able to control this ACM.";
                ready = false;
			} else if (BusManager.Instance.CurrentBusType == enumBusType.EplBus) {
				if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20) {
					warning = "The ACM Control functionalities are not available when communicating using Ethernet via PLC. This tool requires that the VLT Servo Toolbox is directly connected to the ACM and operates as fieldbus master.";
					ready = false;
				} else if (!BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication) {
					warning = "The VLT Servo Toolbox is currently not operating as a fieldbus master. The ACM Control functionalities will be unavailable until you connect in cyclic mode.";
					ready = false;
				}
			} else if (BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus) {
				if (!BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication) {
					warning = "The VLT Servo Toolbox is currently not operating as a fieldbus master. The ACM Control functionalities will be unavailable until you connect in cyclic mode.";
					ready = false;
				}
			} else {
				warning = "You are connected to an unsupported device network. You will not be able to control this drive over this fieldbus.";
				ready = false;
			}

			// The buttons are disabled and the reason is shown once when the window loads.
			if (!ready) {
                // Load follows handle creation, so this disables the buttons that the first
                // refresh in OnFirstHandleCreated enabled.
                DisableControls();
                MessageBox.Show(warning, "ACM Control");
            }
		}

		/// <summary>
		/// Disposes the designer container, which owns the tooltip.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private AcmStateMachineControl acmStateMachineControl;
		private TextBox tbCurrentState;
		private Label lblCurrentState;
		private TabControl tabControl1;
		private TabPage tabPage_PowerControl;
		/// <summary>
		/// The page and its controls are built, but the constructor removes the page from the tab
		/// control.
		/// </summary>
		private TabPage tabPage_encoderHandling;
		private PositionVis positionVis1;
		private Button btnStop;
		private Button btnStart;
		private Label lblSimSpeed;
		private NumericUpDown nuPos;
		private NumericUpDown nuSimSpeed;
		private Label lblPos;
		/// <summary>
		/// The items are mHz, rpm and Hz in that order, so index 0 selects mHz.
		/// </summary>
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
		/// <summary>
		/// These LEDs are direct children of the form, not of a tab page, so disabling the pages
		/// leaves them visible and updating.
		/// </summary>
		private ToolboxLed ivIndicator;
		private ToolboxLed inIndicator;
		private ToolboxLed wIndicator;
		private ToolboxLed crpIndicator;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.tbCurrentState = new System.Windows.Forms.TextBox();
			this.lblCurrentState = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage_PowerControl = new System.Windows.Forms.TabPage();
			this.acmStateMachineControl = new Dorrevia.Toolbox.ExtensionSet500.AcmStateMachineControl();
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
			this.ivIndicator = new ToolboxLed();
			this.inIndicator = new ToolboxLed();
			this.wIndicator = new ToolboxLed();
			this.crpIndicator = new ToolboxLed();
			this.inLabel = new System.Windows.Forms.Label();
			this.wLabel = new System.Windows.Forms.Label();
			this.crpLabel = new System.Windows.Forms.Label();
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
			this.tabPage_PowerControl.Controls.Add(this.acmStateMachineControl);
			this.tabPage_PowerControl.Location = new System.Drawing.Point(4, 22);
			this.tabPage_PowerControl.Name = "tabPage_PowerControl";
			this.tabPage_PowerControl.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_PowerControl.Size = new System.Drawing.Size(393, 373);
			this.tabPage_PowerControl.TabIndex = 0;
			this.tabPage_PowerControl.Text = "Power control";
			this.tabPage_PowerControl.UseVisualStyleBackColor = true;
			// 
			// acmStateMachineControl
			// 
			this.acmStateMachineControl.Location = new System.Drawing.Point(32, 6);
			this.acmStateMachineControl.Name = "acmStateMachineControl";
			this.acmStateMachineControl.Size = new System.Drawing.Size(330, 360);
			this.acmStateMachineControl.TabIndex = 0;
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
			this.ivLabel.Location = new System.Drawing.Point(348, 46);
			this.ivLabel.Name = "ivLabel";
			this.ivLabel.Size = new System.Drawing.Size(15, 13);
			this.ivLabel.TabIndex = 27;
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
			this.ivIndicator.Location = new System.Drawing.Point(348, 32);
			this.ivIndicator.Name = "ivIndicator";
			this.ivIndicator.OffColor = System.Drawing.SystemColors.Control;
			this.ivIndicator.OnColor = System.Drawing.Color.Green;
			this.ivIndicator.Size = new System.Drawing.Size(13, 13);
			this.ivIndicator.TabIndex = 60;
			this.ToolTip.SetToolTip(this.ivIndicator, "Input voltage");
			this.ivIndicator.Value = false;
			// 
			// inIndicator
			// 
			this.inIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.inIndicator.Location = new System.Drawing.Point(329, 32);
			this.inIndicator.Name = "inIndicator";
			this.inIndicator.OffColor = System.Drawing.SystemColors.Control;
			this.inIndicator.OnColor = System.Drawing.Color.Green;
			this.inIndicator.Size = new System.Drawing.Size(13, 13);
			this.inIndicator.TabIndex = 59;
			this.ToolTip.SetToolTip(this.inIndicator, "Input pin");
			this.inIndicator.Value = false;
			// 
			// wIndicator
			// 
			this.wIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.wIndicator.Location = new System.Drawing.Point(310, 32);
			this.wIndicator.Name = "wIndicator";
			this.wIndicator.OffColor = System.Drawing.SystemColors.Control;
			this.wIndicator.OnColor = System.Drawing.Color.Orange;
			this.wIndicator.Size = new System.Drawing.Size(13, 13);
			this.wIndicator.TabIndex = 58;
			this.ToolTip.SetToolTip(this.wIndicator, "Warning");
			this.wIndicator.Value = false;
			// 
			// crpIndicator
			// 
			this.crpIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.crpIndicator.Location = new System.Drawing.Point(292, 32);
			this.crpIndicator.Name = "crpIndicator";
			this.crpIndicator.OffColor = System.Drawing.SystemColors.Control;
			this.crpIndicator.OnColor = System.Drawing.Color.Red;
			this.crpIndicator.Size = new System.Drawing.Size(13, 13);
			this.crpIndicator.TabIndex = 57;
			this.ToolTip.SetToolTip(this.crpIndicator, "Charge resistor protection");
			this.crpIndicator.Value = false;
			// 
			// inLabel
			// 
			this.inLabel.AutoSize = true;
			this.inLabel.Location = new System.Drawing.Point(329, 46);
			this.inLabel.Name = "inLabel";
			this.inLabel.Size = new System.Drawing.Size(15, 13);
			this.inLabel.TabIndex = 36;
			this.inLabel.Text = "in";
			this.inLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.ToolTip.SetToolTip(this.inLabel, "Input pin");
			// 
			// wLabel
			// 
			this.wLabel.AutoSize = true;
			this.wLabel.Location = new System.Drawing.Point(310, 46);
			this.wLabel.Name = "wLabel";
			this.wLabel.Size = new System.Drawing.Size(15, 13);
			this.wLabel.TabIndex = 39;
			this.wLabel.Text = "w";
			this.wLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.ToolTip.SetToolTip(this.wLabel, "Warning");
			// 
			// crpLabel
			// 
			this.crpLabel.AutoSize = true;
			this.crpLabel.Location = new System.Drawing.Point(289, 46);
			this.crpLabel.Name = "crpLabel";
			this.crpLabel.Size = new System.Drawing.Size(22, 13);
			this.crpLabel.TabIndex = 41;
			this.crpLabel.Text = "crp";
			this.crpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.ToolTip.SetToolTip(this.crpLabel, "Charge resistor protection");
			// 
			// AcmStateMachineSubtool
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(425, 476);
			this.Controls.Add(this.ivIndicator);
			this.Controls.Add(this.inIndicator);
			this.Controls.Add(this.wIndicator);
			this.Controls.Add(this.crpIndicator);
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
			this.Name = "AcmStateMachineSubtool";
			this.Text = "AcmStateMachineSubtool";
			this.Load += new System.EventHandler(this.AcmStateMachineSubtool_Load);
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

		#endregion
	}
}
