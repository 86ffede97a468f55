/*
 * Shows and drives the state machine of one DAM device in a tool window. A click on a state button
 * goes to DoTransition. DoTransition locks the state buttons, asks DamControl for the transition
 * and arms a 6000 ms fallback. The StateChanged handler then colours the current state's button
 * and enables the buttons of its adjacent states. A separate status word handler fills the
 * control-mode text and five LEDs, and keeps the last word in oldValue so a repeated word is
 * skipped. Events are hooked when the handle is first created and unhooked on close, and NMT
 * state, online state and bus settings decide what stays enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DamControl;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.ExtensionSet1;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500
{
	public class DamStateMachineSubtool : ExtensionForm
	{
		private IContainer components;
		private DamStateMachineControl damStateMachineControl;
		/// <summary>
		/// Keys are the DamStates objects. The StateChanged handler looks up the new state and each
		/// adjacent state here, so a new state without an entry only updates the state text.
		/// </summary>
		private Dictionary<IDeviceState, Button> m_buttonMap;
		private TextBox tbCurrentState;
		private Label lblCurrentState;
		private DamControl m_damControl;
		/// <summary>
		/// DoTransition clears this flag and the StateChanged handler sets it. The fallback thread
		/// reads it after its sleep to decide whether to refresh.
		/// </summary>
		private bool m_stateUpdated;
		private TabControl tabControl1;
		private TabPage tabPage_PowerControl;
		private TabPage tabPage_encoderHandling;
		private PositionVis positionVis1;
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
		/// <summary>
		/// The last status word handled, starting at 0. A word equal to it is skipped, and going
		/// offline sets it back to 0 when the LEDs are switched off.
		/// </summary>
		private ushort oldValue;
		private ToolTip ToolTip;
		private ToolboxLed ivIndicator;
		private ToolboxLed wIndicator;
		private ToolboxLed crpIndicator;
		private ToolboxLed avdIndicator;
		private ToolboxLed avipIndicator;
		private Label crpLabel;
		private Label wLabel;
		private Label ivLabel;
		private Label avdLabel;
		private Label avipLabel;

		public DamStateMachineSubtool()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			// Maps each state to its button, so a state change can colour the current button and
			// enable the buttons of adjacent states.
			this.m_buttonMap = new Dictionary<IDeviceState, Button>();

			// Seven states are mapped, but this constructor attaches click handlers to five
			// buttons. The two fault buttons get no click handler from this form and are only
			// coloured and enabled by state changes.
			this.m_buttonMap.Add(DamStates.Init, this.damStateMachineControl.btnInit);
			this.m_buttonMap.Add(DamStates.DeviceNotReady, this.damStateMachineControl.btnDeviceNotReady);
			this.m_buttonMap.Add(DamStates.Standby, this.damStateMachineControl.btnStandby);
			this.m_buttonMap.Add(DamStates.Initializing, this.damStateMachineControl.btnPowerUp);
			this.m_buttonMap.Add(DamStates.OperationEnabled, this.damStateMachineControl.btnOperationEnabled);
			this.m_buttonMap.Add(DamStates.Error, this.damStateMachineControl.btnFault);
			this.m_buttonMap.Add(DamStates.FaultReactionActive, this.damStateMachineControl.btnFaultReactionActive);

			// Each handler passes its own state to DoTransition, for example btnPowerUp requests
			// Initializing.
			this.damStateMachineControl.btnInit.Click += this.btnInit_Click;
			this.damStateMachineControl.btnDeviceNotReady.Click += this.btnDeviceNotReady_Click;
			this.damStateMachineControl.btnStandby.Click += this.btnStandby_Click;
			this.damStateMachineControl.btnPowerUp.Click += this.btnPowerUp_Click;
			this.damStateMachineControl.btnOperationEnabled.Click += this.btnOperationEnabled_Click;

			// Index 0 selects "mHz".
			this.ddUnit.SelectedIndex = 0;

			// Index 1 is the encoder handling tab, so only power control remains visible.
			this.tabControl1.TabPages.RemoveAt(1);
		}

		/// <summary>
		/// Requests a transition with every state button disabled. If no StateChanged arrives
		/// within 6000 ms, the handler is re-run with the current state as both old and new, so the
		/// buttons for the adjacent states come back and the form does not stay locked.
		/// </summary>
		private void DoTransition(IDeviceState state)
		{
			// The flag is cleared before the request. If it were cleared after, a StateChanged
			// handled on the UI thread during TransitionToState would be wiped out and the
			// fallback would fire anyway.
			this.m_stateUpdated = false;
			// Colours are kept here, so the old state stays highlighted while the answer is
			// pending.
			this.DisableControls();
			this.m_damControl.TransitionToState(state);

			ThreadPool.QueueUserWorkItem(o =>
				{
					// This blocks a pool thread for the whole wait. Example: a click at t=0 with
					// no answer leads to a redraw at about t=6 s, with old and new both set to
					// CurrentState.
					Thread.Sleep(6000);
					// This runs on a thread-pool thread. m_damControl_StateChanged marshals itself
					// onto the UI thread.
					if (this.m_stateUpdated == false)
						this.m_damControl_StateChanged(null, new StateChangedEventArgs(Device, this.m_damControl.CurrentState, this.m_damControl.CurrentState));
				});
		}

		private void btnOperationEnabled_Click(object sender, EventArgs e)
		{
			this.DoTransition(DamStates.OperationEnabled);
		}

		private void btnPowerUp_Click(object sender, EventArgs e)
		{
			this.DoTransition(DamStates.Initializing);
		}

		private void btnDeviceNotReady_Click(object sender, EventArgs e)
		{
			this.DoTransition(DamStates.DeviceNotReady);
		}

		private void btnStandby_Click(object sender, EventArgs e)
		{
			this.DoTransition(DamStates.Standby);
		}

		private void btnInit_Click(object sender, EventArgs e)
		{
			this.DoTransition(DamStates.Init);
		}

		protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
		{
			//no context sensitive help available
		}

		/// <summary>
		/// Nothing is persisted. Capture returns an EmptyExtensionState, LoadInternalState ignores
		/// its input, and InternalStateType names that same empty type.
		/// </summary>
		public override InternalExtensionState CaptureInternalState()
		{
			return new EmptyExtensionState();
		}

		protected override string HelpKeyword
		{
			get { return string.Empty; }
		}

		protected override string HelpNamespace
		{
			get { return string.Empty; }
		}

		public override void LoadInternalState(InternalExtensionState state)
		{
		}

		public override string InternalStateType()
		{
			return typeof (EmptyExtensionState).AssemblyQualifiedName;
		}

		/// <summary>
		/// Uses the runtime type, so a subclass reports its own name.
		/// </summary>
		public override string FormExtensionType()
		{
			return GetType().AssemblyQualifiedName;
		}

		protected override void OnSetDevice()
		{
			this.Text = string.Format("DAM Control - {0}", Device);

			// Device is cast with as, so a device that is not a DamDevice reaches GetDamControl as
			// null.
			this.m_damControl = DamControl.GetDamControl(Device as DamDevice);

			// OnSetDevice runs before the form has a handle, and without one InvokeRequired is
			// false: an event on a pool thread would set the buttons and LEDs at the same time as
			// the replays below. So the events are registered when the host creates the handle to
			// show the form, and are posted to the UI thread after the replays. A handle created
			// here was destroyed when the dock panel took the form in, and an event posted then
			// ended the application.
			this.HandleCreated += this.OnFirstHandleCreated;
		}

		private void OnFirstHandleCreated(object sender, EventArgs args)
		{
			// Unsubscribing first makes this run only once. Without it, a recreated handle would
			// register the events again and each handler would then run twice per event.
			this.HandleCreated -= this.OnFirstHandleCreated;
			this.RegisterEvents();
			// Unhooking on close stops DamControl and the device from calling into a closed form.
			this.FormClosed += (o, e) => this.UnregisterEvents();

			// Shows the current state at once, before any StateChanged event arrives. The status
			// word read when the control was created may have come before the handlers were
			// registered, so an online device's word is shown at once as well.
			this.m_damControl_StateChanged(null, new StateChangedEventArgs(Device, this.m_damControl.CurrentState, this.m_damControl.CurrentState));
			// The handler is passed EventArgs.Empty because it reads the word from the device
			// parameter and ignores its arguments.
			if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
				this.m_damControl_StatusWordReceived(null, EventArgs.Empty);

			// Control starts enabled only when the device is online and in NMT Operational.
			if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online && Device.NmtState == enumNMTState.Operational)
			{
				this.SetDamControlState(true);
			}
			else
			{
				this.SetDamControlState(false);
			}
		}

		/// <summary>
		/// UnregisterEvents must mirror this list. Method-group delegates for the same method and
		/// instance compare equal, so each -= removes what the matching += added.
		/// </summary>
		private void RegisterEvents()
		{
			this.m_damControl.StatusWordReceived += this.m_damControl_StatusWordReceived;
			this.m_damControl.StateChanged += this.m_damControl_StateChanged;
			this.Device.NmtStateChanged += this.Device_NmtStateChanged;
			this.Device.GoneOnline += this.Device_GoneOnline;
			this.Device.GoneOffline += this.Device_GoneOffline;
		}

		private void UnregisterEvents()
		{
			this.m_damControl.StatusWordReceived -= this.m_damControl_StatusWordReceived;
			this.m_damControl.StateChanged -= this.m_damControl_StateChanged;
			this.Device.NmtStateChanged -= this.Device_NmtStateChanged;
			this.Device.GoneOnline -= this.Device_GoneOnline;
			this.Device.GoneOffline -= this.Device_GoneOffline;
		}

		/// <summary>
		/// With resetColor, the highlight left by a previous state is cleared as well.
		/// </summary>
		private void DisableControls(bool resetColor = false)
		{
			// All seven mapped buttons are visited, the two fault buttons included.
			foreach (Button button in this.m_buttonMap.Values)
			{
				button.Enabled = false;

				if (resetColor)
					button.BackColor = SystemColors.Control;
			}
		}

		private void m_damControl_StatusWordReceived(object sender, EventArgs e)
		{
			// Status words may arrive on another thread. The call is re-posted and this instance
			// returns, so the body runs on the UI thread.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => m_damControl_StatusWordReceived(sender, e)));
				return;
			}


			ODEBasic statusWordODENode;
			ushort statusWord = 0;
			// The word is taken from the device parameter, not from the event arguments.
			Device.TryGetParameter(new ODMultiplexer(0x4041), out statusWordODENode);

			// If the node is missing or its value is not a ushort, statusWord stays 0. That only
			// clears the control mode text and leaves the LEDs as they were.
			try
			{
				statusWord = (ushort) statusWordODENode.ValueObj;
			}
			catch
			{
			}

			// Only update ui-elements that should be changed
			if (statusWord != oldValue)
			{
				// Example: 0x0312 followed by 0x0312 does nothing the second time, while 0x0312
				// followed by 0x0112 switches the text to Digital input mode and rechecks the
				// LEDs.
				if (statusWord != 0)
				{
                    // Bits 8 and 9 select the control mode. For example, 0x0312 & 0x300 = 0x300
                    // gives "Fieldbus mode".
                    var controlMode = statusWord & 0x300;
					switch (controlMode)
					{
						case 0x300:
							tbControlMode.Text = "Fieldbus mode";
							break;
						case 0x200:
							tbControlMode.Text = "Automatic mode";
							break;
						case 0x100:
							tbControlMode.Text = "Digital input mode";
							break;
						case 0x0:
							tbControlMode.Text = "Local mode (LCP)";
							break;
						default:
							tbControlMode.Text = "";
							break;
					}

                    // oldValue is passed along with the new word for each LED bit: 4, 7, 12, 13
                    // and 15.
                    StateMachineControl.CheckSingleStatusBit(this.ivIndicator, this.oldValue, statusWord, 4);
					// The tooltips name the bits: 4 input voltage, 7 warning, 12 charge resistor
					// protection, 13 auxiliary voltage inrush protection, 15 auxiliary voltage
					// disabled.
					StateMachineControl.CheckSingleStatusBit(this.wIndicator, this.oldValue, statusWord, 7);
					StateMachineControl.CheckSingleStatusBit(this.crpIndicator, this.oldValue, statusWord, 12);
					StateMachineControl.CheckSingleStatusBit(this.avipIndicator, this.oldValue, statusWord, 13);
					StateMachineControl.CheckSingleStatusBit(this.avdIndicator, this.oldValue, statusWord, 15);
				}
				else
				{
					tbControlMode.Text = "";
				}

				// The value is stored even when it is 0, so the next nonzero word is compared
				// against 0.
				this.oldValue = statusWord;
			}
		}

		private void m_damControl_StateChanged(object sender, StateChangedEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => m_damControl_StateChanged(sender, e)));
				return;
			}

			// Setting this flag tells the pending DoTransition timer that the device answered, so
			// it skips its fallback refresh.
			this.m_stateUpdated = true;

			// All buttons are reset first. Only the current state's button gets coloured, and only
			// its adjacent states end up enabled.
			this.DisableControls(true);

			// Only the new state is read. The fallback call with equal old and new states
			// therefore just redraws the current state.
			IDeviceState newState = e.NewState;
			this.tbCurrentState.Text = newState.Name;

			if (this.m_buttonMap.ContainsKey(newState))
			{
				// A Transparent StateColor is replaced by the default control colour, and any
				// other colour is used as it is.
				this.m_buttonMap[newState].BackColor = (newState.StateColor == Color.Transparent) ? SystemColors.Control : newState.StateColor;
			   
				// On Powerlink over X20, or on SLC, the state is still shown but the tab pages are
				// disabled.
				if ((BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20) || BusManager.Instance.CurrentBusType == enumBusType.DDComBus)
				{
					// Disabling the tab pages also blocks the state buttons inside them, while the
					// current button keeps its colour.
					this.SetDamControlState(false);
				}
				else
				{
					// Every adjacent state must have an entry in m_buttonMap, or the indexer
					// throws.
					foreach (IDeviceState adjacentState in newState.AdjacentStates)
						this.m_buttonMap[adjacentState].Enabled = true;
				}
			}
		}

		/// <summary>
		/// This may be raised off the UI thread. SetDamControlState marshals itself, so no
		/// InvokeRequired check is done here.
		/// </summary>
		private void Device_NmtStateChanged(object sender, NmtStateChangedEventArgs e)
		{
			// Only Operational enables control, and even then not for Powerlink over X20.
			if (e.NewState == enumNMTState.Operational)
			{
				if (BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
				{
					this.SetDamControlState(false);
				}
				else
				{
					this.SetDamControlState(true);	
				}
			}
			else
			{
				this.SetDamControlState(false);
			}
		}

		private void Device_GoneOnline(object sender, EventArgs e)
		{
		}

		private void Device_GoneOffline(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => Device_GoneOffline(sender, e)));
				return;
			}

			// Only controls placed directly on the form are visited. The five status LEDs are
			// added there, so all of them switch off.
			foreach (Control control in this.Controls)
			{
				if (control is ToolboxLed)
					((ToolboxLed) control).Value = false;
			}

			// The LEDs now match a status word of 0.
			this.oldValue = 0;
		}

		/// <summary>
		/// Enables or disables whole tab pages, not the individual state buttons. It can be called
		/// from any thread.
		/// </summary>
		private void SetDamControlState(bool enabled)
		{
			if (this.InvokeRequired)
			{
				// The lambda captures enabled, so the posted call applies the value passed to this
				// call.
				this.BeginInvoke(new MethodInvoker(() => SetDamControlState(enabled)));
				return;
			}

			// The constructor removed the encoder tab, so this loop toggles the power control page
			// alone.
			foreach (TabPage tabPage in this.tabControl1.TabPages)
			{
				tabPage.Enabled = enabled;
			}
		}

		/// <summary>
		/// Checks once, at load, that the bus allows direct, cyclic master control. If it does not,
		/// the state buttons are disabled and the reason is shown.
		/// </summary>
		private void DamStateMachineSubtool_Load(object sender, EventArgs e)
		{
			// The flag starts true, and each failing branch sets a message and clears it. Only an
			// online Powerlink bus without X20 in cyclic mode, or an online EtherCAT bus in cyclic
			// mode, keeps it true.
			bool connectedToDeviceNetwork = true;
			string connectionInfo = string.Empty;
			
			// The first matching branch wins, so an offline bus gives only the not-connected
			// message, whatever the bus type.
			if (BusManager.Instance.OnlineState != OnlineState.online)
			{
				connectionInfo = "You are currently not connected to a network. You will not be able to control this DAM.";
				connectedToDeviceNetwork = false;
			}
			else if (BusManager.Instance.CurrentBusType == enumBusType.EplBus)
			{
				if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
				{
					connectionInfo =
						"The DAM Control functionalities are not available when communicating using Ethernet via PLC. This tool requires that the VLT Servo Toolbox is directly connected to the DAM and operates as fieldbus master.";
					connectedToDeviceNetwork = false;
				}
				else if (!BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
				{
					connectionInfo =
						"The VLT Servo Toolbox is currently not operating as a fieldbus master. The DAM Control functionalities will be unavailable until you connect in cyclic mode.";
					connectedToDeviceNetwork = false;
				}
			}
			else if (BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus)
			{
				if (!BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication)
				{
					connectionInfo =
						"The VLT Servo Toolbox is currently not operating as a fieldbus master. The DAM Control functionalities will be unavailable until you connect in cyclic mode.";
					connectedToDeviceNetwork = false;
				}
			}
			else
			{
				connectionInfo =
						"You are connected to an unsupported device network. You will not be able to control this drive over this fieldbus.";
				connectedToDeviceNetwork = false;
			}

			if (!connectedToDeviceNetwork)
			{
				// HandleCreated fires before Load, so this turns off the adjacent buttons that
				// OnFirstHandleCreated just enabled. Colours are kept, so the current state stays
				// visible behind the modal message.
				this.DisableControls();
				MessageBox.Show(connectionInfo, "DAM Control");
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the designer components are released here. Event handlers are removed by the
			// FormClosed hook set up in OnFirstHandleCreated.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tbCurrentState = new System.Windows.Forms.TextBox();
			this.lblCurrentState = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage_PowerControl = new System.Windows.Forms.TabPage();
			this.damStateMachineControl = new DamStateMachineControl();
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
			this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.ivIndicator = new Dorrevia.Toolbox.ExtensionSet500.ToolboxLed();
			this.wIndicator = new Dorrevia.Toolbox.ExtensionSet500.ToolboxLed();
			this.crpIndicator = new Dorrevia.Toolbox.ExtensionSet500.ToolboxLed();
			this.avdIndicator = new Dorrevia.Toolbox.ExtensionSet500.ToolboxLed();
			this.avipIndicator = new Dorrevia.Toolbox.ExtensionSet500.ToolboxLed();
			this.crpLabel = new System.Windows.Forms.Label();
			this.wLabel = new System.Windows.Forms.Label();
			this.ivLabel = new System.Windows.Forms.Label();
			this.avdLabel = new System.Windows.Forms.Label();
			this.avipLabel = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabPage_PowerControl.SuspendLayout();
			this.tabPage_encoderHandling.SuspendLayout();
			((System.ComponentModel.ISupportInitialize) (this.nuPos)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.nuSimSpeed)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.nuRampAcc)).BeginInit();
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
			this.tbCurrentState.TabStop = false;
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
			this.tabPage_PowerControl.Controls.Add(this.damStateMachineControl);
			this.tabPage_PowerControl.Location = new System.Drawing.Point(4, 22);
			this.tabPage_PowerControl.Name = "tabPage_PowerControl";
			this.tabPage_PowerControl.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_PowerControl.Size = new System.Drawing.Size(393, 373);
			this.tabPage_PowerControl.TabIndex = 0;
			this.tabPage_PowerControl.Text = "Power control";
			this.tabPage_PowerControl.UseVisualStyleBackColor = true;
			// 
			// damStateMachineControl
			// 
			this.damStateMachineControl.Location = new System.Drawing.Point(32, 6);
			this.damStateMachineControl.Name = "damStateMachineControl";
			this.damStateMachineControl.Size = new System.Drawing.Size(330, 360);
			this.damStateMachineControl.TabIndex = 0;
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
			this.positionVis1.Position = 0;
			this.positionVis1.Size = new System.Drawing.Size(162, 162);
			this.positionVis1.TabIndex = 14;
			// 
			// lblControlMode
			// 
			this.lblControlMode.AutoSize = true;
			this.lblControlMode.Location = new System.Drawing.Point(9, 35);
			this.lblControlMode.Name = "lblControlMode";
			this.lblControlMode.Size = new System.Drawing.Size(72, 13);
			this.lblControlMode.TabIndex = 11;
			this.lblControlMode.Text = "Control mode:";
			// 
			// tbControlMode
			// 
			this.tbControlMode.Enabled = false;
			this.tbControlMode.Location = new System.Drawing.Point(85, 32);
			this.tbControlMode.Name = "tbControlMode";
			this.tbControlMode.ReadOnly = true;
			this.tbControlMode.Size = new System.Drawing.Size(196, 20);
			this.tbControlMode.TabIndex = 12;
			this.tbControlMode.TabStop = false;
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
			this.ivIndicator.Location = new System.Drawing.Point(365, 32);
			this.ivIndicator.Name = "ivIndicator";
			this.ivIndicator.OffColor = System.Drawing.SystemColors.Control;
			this.ivIndicator.OnColor = System.Drawing.Color.Green;
			this.ivIndicator.Size = new System.Drawing.Size(13, 13);
			this.ivIndicator.TabIndex = 58;
			this.ToolTip.SetToolTip(this.ivIndicator, "Input voltage");
			this.ivIndicator.Value = false;
			// 
			// wIndicator
			// 
			this.wIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.wIndicator.Location = new System.Drawing.Point(346, 32);
			this.wIndicator.Name = "wIndicator";
			this.wIndicator.OffColor = System.Drawing.SystemColors.Control;
			this.wIndicator.OnColor = System.Drawing.Color.Orange;
			this.wIndicator.Size = new System.Drawing.Size(13, 13);
			this.wIndicator.TabIndex = 56;
			this.ToolTip.SetToolTip(this.wIndicator, "Warning");
			this.wIndicator.Value = false;
			// 
			// crpIndicator
			// 
			this.crpIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.crpIndicator.Location = new System.Drawing.Point(328, 32);
			this.crpIndicator.Name = "crpIndicator";
			this.crpIndicator.OffColor = System.Drawing.SystemColors.Control;
			this.crpIndicator.OnColor = System.Drawing.Color.Red;
			this.crpIndicator.Size = new System.Drawing.Size(13, 13);
			this.crpIndicator.TabIndex = 55;
			this.ToolTip.SetToolTip(this.crpIndicator, "Charge resistor protection");
			this.crpIndicator.Value = false;
			// 
			// avdIndicator
			// 
			this.avdIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.avdIndicator.Location = new System.Drawing.Point(309, 32);
			this.avdIndicator.Name = "avdIndicator";
			this.avdIndicator.OffColor = System.Drawing.SystemColors.Control;
			this.avdIndicator.OnColor = System.Drawing.Color.Red;
			this.avdIndicator.Size = new System.Drawing.Size(13, 13);
			this.avdIndicator.TabIndex = 53;
			this.ToolTip.SetToolTip(this.avdIndicator, "Auxiliary voltage disabled");
			this.avdIndicator.Value = false;
			// 
			// avipIndicator
			// 
			this.avipIndicator.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.avipIndicator.Location = new System.Drawing.Point(292, 32);
			this.avipIndicator.Name = "avipIndicator";
			this.avipIndicator.OffColor = System.Drawing.SystemColors.Control;
			this.avipIndicator.OnColor = System.Drawing.Color.Red;
			this.avipIndicator.Size = new System.Drawing.Size(13, 13);
			this.avipIndicator.TabIndex = 47;
			this.ToolTip.SetToolTip(this.avipIndicator, "Auxiliary voltage inrush protection");
			this.avipIndicator.Value = false;
			// 
			// crpLabel
			// 
			this.crpLabel.AutoSize = true;
			this.crpLabel.Location = new System.Drawing.Point(326, 46);
			this.crpLabel.Name = "crpLabel";
			this.crpLabel.Size = new System.Drawing.Size(22, 13);
			this.crpLabel.TabIndex = 52;
			this.crpLabel.Text = "crp";
			this.crpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.ToolTip.SetToolTip(this.crpLabel, "Charge resistor protection");
			// 
			// wLabel
			// 
			this.wLabel.AutoSize = true;
			this.wLabel.Location = new System.Drawing.Point(346, 46);
			this.wLabel.Name = "wLabel";
			this.wLabel.Size = new System.Drawing.Size(15, 13);
			this.wLabel.TabIndex = 51;
			this.wLabel.Text = "w";
			this.wLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.ToolTip.SetToolTip(this.wLabel, "Warning");
			// 
			// ivLabel
			// 
			this.ivLabel.AutoSize = true;
			this.ivLabel.Location = new System.Drawing.Point(365, 46);
			this.ivLabel.Name = "ivLabel";
			this.ivLabel.Size = new System.Drawing.Size(15, 13);
			this.ivLabel.TabIndex = 50;
			this.ivLabel.Text = "iv";
			this.ivLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.ToolTip.SetToolTip(this.ivLabel, "Input voltage");
			// 
			// avdLabel
			// 
			this.avdLabel.AutoSize = true;
			this.avdLabel.Location = new System.Drawing.Point(306, 46);
			this.avdLabel.Name = "avdLabel";
			this.avdLabel.Size = new System.Drawing.Size(25, 13);
			this.avdLabel.TabIndex = 49;
			this.avdLabel.Text = "avd";
			this.avdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.ToolTip.SetToolTip(this.avdLabel, "Auxiliary voltage disabled");
			// 
			// avipLabel
			// 
			this.avipLabel.AutoSize = true;
			this.avipLabel.Location = new System.Drawing.Point(284, 46);
			this.avipLabel.Name = "avipLabel";
			this.avipLabel.Size = new System.Drawing.Size(27, 13);
			this.avipLabel.TabIndex = 48;
			this.avipLabel.Text = "avip";
			this.avipLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.ToolTip.SetToolTip(this.avipLabel, "Auxiliary voltage inrush protection");
			// 
			// DamStateMachineSubtool
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(425, 476);
			this.Controls.Add(this.ivIndicator);
			this.Controls.Add(this.wIndicator);
			this.Controls.Add(this.crpIndicator);
			this.Controls.Add(this.avdIndicator);
			this.Controls.Add(this.avipIndicator);
			this.Controls.Add(this.crpLabel);
			this.Controls.Add(this.wLabel);
			this.Controls.Add(this.ivLabel);
			this.Controls.Add(this.avdLabel);
			this.Controls.Add(this.avipLabel);
			this.Controls.Add(this.lblControlMode);
			this.Controls.Add(this.tbControlMode);
			this.Controls.Add(this.lblCurrentState);
			this.Controls.Add(this.tbCurrentState);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DamStateMachineSubtool";
			this.Text = "DamStateMachineSubtool";
			this.Load += new System.EventHandler(this.DamStateMachineSubtool_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage_PowerControl.ResumeLayout(false);
			this.tabPage_encoderHandling.ResumeLayout(false);
			this.tabPage_encoderHandling.PerformLayout();
			((System.ComponentModel.ISupportInitialize) (this.nuPos)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.nuSimSpeed)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.nuRampAcc)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
