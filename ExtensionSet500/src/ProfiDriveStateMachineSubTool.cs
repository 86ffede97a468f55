/*
 * Shows a PROFIdrive state diagram for the current drive device, adds small transition buttons
 * between its state buttons, and sends the chosen commands through the device's ProfiDriveControl.
 * The constructor fills m_buttonMap first, then OnSetDevice fills buttonLocations, builds the
 * transition buttons, hooks device and drive events, draws the current state and starts a
 * background polling loop. All redraws go through m_ProfiDriveControl_StateChanged and
 * SetProfiDriveControlState, which re-post themselves to the UI thread with BeginInvoke when
 * called from a worker or an event. Polling runs until FormClosing clears m_IsPollingActive, and
 * the event hooks are removed on FormClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.ToolboxHelp;
using System.Drawing;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System.Threading;

using Dorrevia.Common;


namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// A subtool for executing state transitions using the PROFIdrive control.
    /// The state control graphic represents an overview of all states and transitions.
    /// The buttons can be enabled and disabled, to reflect that the PROFIdrive state machine is constrained by a number of transition rules.
    /// </summary>
    public partial class ProfiDriveStateMachineSubtool : ExtensionForm
    {
        /// <summary>
        /// Maps each state that has a large button on the diagram to that button; it is filled in
        /// the constructor and used to look up transition positions and to highlight the current
        /// state.
        /// </summary>
        private Dictionary<IDeviceState, Button> m_buttonMap;
        /// <summary>
        /// DoTransition clears this before sending a transition and every run of the state-changed
        /// handler sets it; the fallback worker reads it after 6000 ms to decide whether it must
        /// force a redraw.
        /// </summary>
        bool m_stateUpdated;
        /// <summary>
        /// Loop condition of the polling worker; after FormClosing clears it, the worker stops on
        /// its next check, which comes after its current sleep of 500 or 4000 ms.
        /// </summary>
        private bool m_IsPollingActive;
        /// <summary>
        /// One tooltip component serves every transition button, and the split-button menu handler
        /// updates its text.
        /// </summary>
        private ToolTip m_ToolTip = new ToolTip();
        /// <summary>
        /// Holds the split button whose face or arrow was clicked last; menu item events carry only
        /// the ToolStripItem, so TransitionSplitButton_Click relabels this button.
        /// </summary>
        private SplitButton m_SplitButton = new SplitButton();

        /// <summary>
        /// Accessing the ProfiDrive control for the current device
        /// </summary>
        private ProfiDriveControl DriveControl
        {
            // Looked up again on every access, so it always follows whatever Device is set at that
            // moment.
            get
            {
                if (this.Device == null)
                {
                    // Only the state-changed handler checks for this null; other callers
                    // dereference the result and so need a device to be set.
                    return null;
                }
                return ProfiDriveControl.GetDriveControl(this.Device as DriveDevice);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ProfiDriveStateMachineSubtool()
        {
            // Creates the designer controls, including profiDriveStateMachineControl whose state
            // buttons are mapped below, so it must run first.
            InitializeComponent();
            m_buttonMap = new Dictionary<IDeviceState, Button>();
            // States outside these six get no highlight and no transition buttons, because
            // InitTransitionButton skips them.
            m_buttonMap.Add(PnStates.SwitchingOnInhibited, profiDriveStateMachineControl.btnSwitchingOnInhibited);
            m_buttonMap.Add(PnStates.ReadyForSwitchingOn, profiDriveStateMachineControl.btnReadyForSwitchingOn);
            m_buttonMap.Add(PnStates.SwitchedOn, profiDriveStateMachineControl.btnSwitchedOn);
            m_buttonMap.Add(PnStates.Operation, profiDriveStateMachineControl.btnOperation);
            m_buttonMap.Add(PnStates.SwitchingOffRamp, profiDriveStateMachineControl.btnSwitchingOffRamp);
            m_buttonMap.Add(PnStates.SwitchingOffQuick, profiDriveStateMachineControl.btnSwitchingOffQuick);
        }

        /// <summary>
        /// Executes transition using state control
        /// </summary>
        /// <param name="state">The DeviceState to transition to</param>
        private void DoTransition(IDeviceState state)
        {
            // Cleared before the request so the worker below can tell whether a state change was
            // handled in the meantime.
            m_stateUpdated = false;
            // The buttons stay disabled until the state-changed handler enables the ones that are
            // valid in the resulting state.
            DisableControls();
            DriveControl.TransitionToState(state);

            // Fallback: if no state change was handled within 6000 ms, the worker redraws with
            // CurrentState as both old and new state, so the disabled buttons come back; the
            // handler moves itself onto the UI thread.
            ThreadPool.QueueUserWorkItem(o =>
                {
                    Thread.Sleep(6000);
                    if (!m_stateUpdated)
                    {
                        m_ProfiDriveControl_StateChanged(null, new StateChangedEventArgs(Device, DriveControl.CurrentState, DriveControl.CurrentState));
                    }
                });
        }

        /// <summary>
        /// Initializes the help provider for this extension tool
        /// </summary>
        /// <param name="provider"></param>
        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
        }

        /// <summary>
        /// Extension tools are recreated when a device/language changes  or a back button is pressed in the Toolbox shell.
        /// This method returns an object containing information about the internal state of this tool so that it can be recreated
        /// with the same state as the old extension tool.
        /// </summary>
        /// <returns></returns>
        public override InternalExtensionState CaptureInternalState()
        {
            // Nothing is kept, so a recreated tool starts from the device alone.
            return new EmptyExtensionState();
        }

        /// <summary>
        /// Returns the help keyword for this extension tool. The keyword is used in combination with the
        /// namespace to decide the where to look for a HTML help file given the current language and device.
        /// </summary>
        protected override string HelpKeyword
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns the HTML help file's namespace prefix, e.g. "Dorrevia500." used for looking up help for this extension tool.
        /// </summary>
        protected override string HelpNamespace
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Nothing to restore, which matches the EmptyExtensionState that CaptureInternalState
        /// returns.
        /// </summary>
        public override void LoadInternalState(InternalExtensionState state)
        {
        }

        public override string InternalStateType()
        {
            // Must name the same type that CaptureInternalState returns.
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            // Uses the runtime type, so a derived form would report its own type.
            return this.GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// Drive profile seen last; each online polling pass compares it with the device's current
        /// profile and forces a redraw when they differ.
        /// </summary>
        private enumDriveProfile m_prevDriveProfile;
        protected override void OnSetDevice()
        {
            this.Text = string.Format("PROFIdrive Control - {0}", Device.ToString());
            // This is recorded before the possible profile switch below, so if DriveProfile
            // reports the new profile afterwards, the first polling pass sees the difference and
            // redraws.
            m_prevDriveProfile = (Device as DriveDevice).DriveProfile;
            // Product family 10 here, and families 3, 5 and 8 below, get a synchronous switch to
            // the ProfiDriveAc1 profile; both branches do the same thing.
            if (ApplicationTypes.ProductFamily(Device) == 10)
            {
                (Device as DriveDevice).SetProfileSync(enumDriveProfile.ProfiDriveAc1);
            }
            if (ApplicationTypes.ProductFamily(Device) == 3 ||
                ApplicationTypes.ProductFamily(Device) == 5 ||
                ApplicationTypes.ProductFamily(Device) == 8)
            {
                (Device as DriveDevice).SetProfileSync(enumDriveProfile.ProfiDriveAc1);
            }


            // Must come before the loop, because InitTransitionButton indexes buttonLocations by
            // source and target button; the dictionary uses Add, so a second call on the same form
            // would throw ArgumentException for duplicate keys.
            FillButtonLocations();
            // Builds the transition buttons for the commands of every state.
            foreach (IDeviceState state in ProfiDriveState.AllStates)
            {
                InitTransitionButton(state);
            }

            // RegisterEvents goes through DriveControl, so Device must be a drive device by now.
            RegisterEvents();

            // Removing the handlers on FormClosed stops the device and the drive control from
            // calling into the closed form.
            FormClosed += delegate(object o, FormClosedEventArgs e) { UnregisterEvents(); };

            // Draw all buttons for the current state
            m_ProfiDriveControl_StateChanged(null, new StateChangedEventArgs(Device, DriveControl.CurrentState, DriveControl.CurrentState));

            // This sets the first enabled state; after that the polling loop and the online,
            // offline and NMT events keep it current.
            if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
            {
                SetProfiDriveControlState(true);
            }
            else
            {
                SetProfiDriveControlState(false);
            }


            // Set before the work item is queued, so the worker's first check of the loop
            // condition sees true.
            m_IsPollingActive = true;
            ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                    while (m_IsPollingActive)
                    {
                        // While online the loop runs a pass every 500 ms; while offline it
                        // disables the controls and waits 4000 ms.
                        if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
                        {
                            if (DriveControl.ProfiDriveActive)
                            {
                                SetProfiDriveControlState(true);
                                // While PROFIdrive is active, each pass issues a device read with
                                // ODMultiplexer(968) and 0.
                                Device.Read(new ODMultiplexer(968), 0);
                            }
                            else
                            {
                                SetProfiDriveControlState(false);
                            }
                            // Read/Update current drive profile
                            // In case user changes it in Data Explorer -or- if changed from parameter AD 185
                            if (m_prevDriveProfile != (Device as DriveDevice).DriveProfile)
                            {
                                m_ProfiDriveControl_StateChanged(null, new StateChangedEventArgs(Device, DriveControl.CurrentState, DriveControl.CurrentState));
                            }
                            // Updated on every online pass, so one profile change causes only one
                            // forced redraw.
                            m_prevDriveProfile = (Device as DriveDevice).DriveProfile;
                            Thread.Sleep(500);
                        }
                        else
                        {
                            SetProfiDriveControlState(false);
                            Thread.Sleep(4000);
                        }
                    }
                    }
                    catch (ObjectDisposedException)
                    {
                        // The form went away during a pass; polling simply ends.
                        if (m_IsPollingActive && !IsDisposed)
                        {
                            // Disposal while polling is still wanted and the form is not disposed
                            // is rethrown out of the work item; once FormClosing has cleared the
                            // flag it is swallowed and the worker ends.
                            throw;
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // The form's handle is gone after closing; polling simply ends.
                        if (m_IsPollingActive && !IsDisposed)
                        {
                            // Same rule as for ObjectDisposedException: this is swallowed only
                            // after closing has begun or the form is disposed.
                            throw;
                        }
                    }
                });
        }

        /// <summary>
        /// Registering device events
        /// </summary>
        private void RegisterEvents()
        {
            // Each += here must have a matching -= with the same handler in UnregisterEvents,
            // which FormClosed calls.
            DriveControl.StateChanged += m_ProfiDriveControl_StateChanged;

            Device.NmtStateChanged += Device_NmtStateChanged;
            Device.GoneOnline += Device_GoneOnline;
            Device.GoneOffline += Device_GoneOffline;
        }

        /// <summary>
        /// Deregistering device events
        /// </summary>
        private void UnregisterEvents()
        {
            DriveControl.StateChanged -= m_ProfiDriveControl_StateChanged;

            Device.NmtStateChanged -= Device_NmtStateChanged;
            Device.GoneOnline -= Device_GoneOnline;
            Device.GoneOffline -= Device_GoneOffline;
        }

        /// <summary>
        /// Disables the state control and all of its buttons.
        /// </summary>
        private void DisableControls()
        {
            // Exact type checks reach only plain Button and SplitButton children, which covers
            // both the state buttons and the runtime transition buttons.
            profiDriveStateMachineControl.Enabled = false;
            foreach (var ctrl in profiDriveStateMachineControl.Controls)
            {
                if (ctrl.GetType() == typeof(Button))
                {
                    (ctrl as Button).Enabled = false;
                }
                if (ctrl.GetType() == typeof(SplitButton))
                {
                    (ctrl as SplitButton).Enabled = false;
                }
            }
            foreach (Button button in m_buttonMap.Values)
            {
                // Clears the highlight of the six state buttons; the state-changed handler
                // repaints only the current one.
                button.BackColor = SystemColors.Control;
            }
        }

        /// <summary>
        /// Make map of transition buttons locations
        /// </summary>
        private void FillButtonLocations()
        {
            // Outer key is the source state's button, inner key is the target state's button, and
            // the value is the top-left of the transition button between them; for example
            // SwitchedOn to Operation sits at (107, 275). InitTransitionButton needs an entry for
            // every source and target pair it builds.
            buttonLocations.Add(profiDriveStateMachineControl.btnSwitchingOnInhibited, new Dictionary<Button, Point>());
            buttonLocations[profiDriveStateMachineControl.btnSwitchingOnInhibited].Add(profiDriveStateMachineControl.btnReadyForSwitchingOn, new Point(107, 71));

            buttonLocations.Add(profiDriveStateMachineControl.btnReadyForSwitchingOn, new Dictionary<Button, Point>());
            buttonLocations[profiDriveStateMachineControl.btnReadyForSwitchingOn].Add(profiDriveStateMachineControl.btnSwitchingOnInhibited, new Point(151, 71));
            buttonLocations[profiDriveStateMachineControl.btnReadyForSwitchingOn].Add(profiDriveStateMachineControl.btnSwitchedOn, new Point(107, 174));

            buttonLocations.Add(profiDriveStateMachineControl.btnSwitchedOn, new Dictionary<Button, Point>());
            buttonLocations[profiDriveStateMachineControl.btnSwitchedOn].Add(profiDriveStateMachineControl.btnReadyForSwitchingOn, new Point(151, 174));
            buttonLocations[profiDriveStateMachineControl.btnSwitchedOn].Add(profiDriveStateMachineControl.btnSwitchingOnInhibited, new Point(48, 174));
            buttonLocations[profiDriveStateMachineControl.btnSwitchedOn].Add(profiDriveStateMachineControl.btnOperation, new Point(107, 275));

            buttonLocations.Add(profiDriveStateMachineControl.btnOperation, new Dictionary<Button, Point>());
            buttonLocations[profiDriveStateMachineControl.btnOperation].Add(profiDriveStateMachineControl.btnSwitchedOn, new Point(151, 275));
            buttonLocations[profiDriveStateMachineControl.btnOperation].Add(profiDriveStateMachineControl.btnSwitchingOnInhibited, new Point(4, 174));
            buttonLocations[profiDriveStateMachineControl.btnOperation].Add(profiDriveStateMachineControl.btnSwitchingOffQuick, new Point(403, 275));
            buttonLocations[profiDriveStateMachineControl.btnOperation].Add(profiDriveStateMachineControl.btnSwitchingOffRamp, new Point(319, 275));

            buttonLocations.Add(profiDriveStateMachineControl.btnSwitchingOffRamp, new Dictionary<Button, Point>());
            buttonLocations[profiDriveStateMachineControl.btnSwitchingOffRamp].Add(profiDriveStateMachineControl.btnOperation, new Point(275, 275));
            buttonLocations[profiDriveStateMachineControl.btnSwitchingOffRamp].Add(profiDriveStateMachineControl.btnReadyForSwitchingOn, new Point(216, 147));
            buttonLocations[profiDriveStateMachineControl.btnSwitchingOffRamp].Add(profiDriveStateMachineControl.btnSwitchingOnInhibited, new Point(276, 114));
            buttonLocations[profiDriveStateMachineControl.btnSwitchingOffRamp].Add(profiDriveStateMachineControl.btnSwitchingOffQuick, new Point(339, 147));

            buttonLocations.Add(profiDriveStateMachineControl.btnSwitchingOffQuick, new Dictionary<Button, Point>());
            buttonLocations[profiDriveStateMachineControl.btnSwitchingOffQuick].Add(profiDriveStateMachineControl.btnSwitchingOnInhibited, new Point(383, 40));
        }

        /// <summary>
        /// Initialize transition buttons for the commands available in the source state.
        /// Several commands leading to the same state share a split button.
        /// </summary>
        /// <param name="state"></param>
        private void InitTransitionButton(IDeviceState state)
        {
            // A state with no diagram button gets no transition buttons.
            if (m_buttonMap.ContainsKey(state))
            {
                //Get the button object
                Button stateButton = m_buttonMap[state];

                //Group commands by resulting state
                Dictionary<IDeviceState, List<ICommand>> destinationState = new Dictionary<IDeviceState, List<ICommand>>();
                // Groups commands by target state; for example, two stop commands that lead to the
                // same state end up in one list and share one split button.
                foreach (var command in state.AvailableCommands)
                {
                    if (!destinationState.ContainsKey(command.Transition.ResultingState))
                    {
                        destinationState.Add(command.Transition.ResultingState, new List<ICommand>());
                    }
                    destinationState[command.Transition.ResultingState].Add(command);
                }

                foreach (var item in destinationState)
                {
                    Button transitionButton;
                    IDeviceState transitionState = item.Key;
                    List<ICommand> commands = item.Value;
                    // The target state must also be in m_buttonMap, otherwise this lookup throws
                    // KeyNotFoundException.
                    Button locationVisible = m_buttonMap[transitionState];
                    // Each list holds at least one command, because it is created together with
                    // its first entry.
                    if (commands.Count > 1)
                    {
                        transitionButton = new SplitButton();
                    }
                    else if (commands.Count == 1)
                    {
                        transitionButton = new Button();
                    }
                    else
                    {
                        continue;
                    }

                    // DoTransition and EnableButton read the command list back from Tag.
                    transitionButton.Tag = commands;

                    transitionButton.Size = new Size(38, 23);

                    // Has room for two names only, so a group is expected to hold at most two
                    // commands; the split-button wiring below also uses exactly menu items 0 and
                    // 1.
                    string[] commandsText = new string[2];
                    int textCounter = 0;
                    foreach (var command in commands)
                    {
                        // The text ends up as the last command's name; for a single button that is
                        // its only command, and a click sends this text as the transition name.
                        transitionButton.Text = command.Name;
                        commandsText[textCounter] = command.Name;
                        textCounter++;
                    }
                    m_ToolTip.SetToolTip(transitionButton, transitionButton.Text);
                    // A split button shows "C" on its face and the first command's name as its
                    // tooltip; TransitionButton_Click maps the letters C, Q and D back to command
                    // names.
                    if (transitionButton is SplitButton)
                    {
                        (transitionButton as SplitButton).MenuItems = commandsText;
                        (transitionButton as SplitButton).Text = "C";
                        m_ToolTip.SetToolTip(transitionButton, commandsText[0].ToString());
                    }

                    //location
                    transitionButton.Location = buttonLocations[stateButton][locationVisible];
                    // Added to the diagram control so that DisableControls and the state-changed
                    // handler find it among its Controls.
                    profiDriveStateMachineControl.Controls.Add(transitionButton);
                    transitionButton.Click += TransitionButton_Click;
                    if (transitionButton is SplitButton)
                    {
                        (transitionButton as SplitButton).m_MenuStrip.Items[0].Click += TransitionSplitButton_Click;
                        (transitionButton as SplitButton).m_MenuStrip.Items[1].Click += TransitionSplitButton_Click;
                    }
                    transitionButton.BackColor = System.Drawing.SystemColors.Control;
                }
            }
        }

        /// <summary>
        /// Transition from current state to destination state based on passed commands.
        /// </summary>
        private void DoTransition(Button button, string transitionName)
        {
            // Executes every command in the button's list whose Name equals transitionName; if
            // none matches, nothing is sent.
            List<ICommand> commands = button.Tag as List<ICommand>;
            foreach (ICommand command in commands)
            {
                if (command.Name == transitionName)
                {
                    DriveControl.Execute(command);
                }
            }
        }

        /// <summary>
        /// Transition to next destination state. For split buttons, a click on the arrow opens the command menu,
        /// otherwise the command currently shown on the button is executed.
        /// </summary>
        private void TransitionButton_Click(object sender, EventArgs e)
        {
            string transitionName = string.Empty;
            Button myButton = sender as Button;

            // Clicking the arrow of a split button opens its menu, while clicking the face runs
            // the command that its letter stands for.
            if (myButton is SplitButton)
            {
                //SplitButton
                myButton = m_SplitButton = sender as SplitButton;
                if ((myButton as SplitButton).IsArrowPosition())
                {
                    (myButton as SplitButton).m_MenuStrip.Show(this, 0, this.Height);
                    return;
                }
                else
                {
                    // Maps the face letter to a command name; any other text leaves transitionName
                    // empty.
                    if (myButton.Text == "C")
                    {
                        transitionName = "Coast Stop";
                    }
                    else if (myButton.Text == "Q")
                    {
                        transitionName = "Quick Stop";
                    }
                    else if (myButton.Text == "D")
                    {
                        transitionName = "Disable Operation";
                    }
                    DoTransition(myButton, transitionName);
                }
            }
            else
            {
                //Single button
                transitionName = myButton.Text;
                DoTransition(myButton, transitionName);
            }

        }

        private void TransitionSplitButton_Click(object sender, EventArgs e)
        {
            // The chosen item's text becomes the tooltip of m_SplitButton, which was set when its
            // arrow was clicked to open this menu.
            ToolStripItem transitionButton = sender as ToolStripItem;
            m_ToolTip.SetToolTip(m_SplitButton, transitionButton.Text);

            // Calls the drive control's own method for the chosen command and sets the face
            // letter, so a later click on the face repeats that choice.
            if (transitionButton.Text == "Coast Stop")
            {
                DriveControl.ExecuteCoastStop();
                m_SplitButton.Text = "C";
            }
            else if (transitionButton.Text == "Quick Stop")
            {
                DriveControl.ExecuteQuickStop();
                m_SplitButton.Text = "Q";
            }
            else if (transitionButton.Text == "Disable Operation")
            {
                DriveControl.ExecuteDisableOperation();
                m_SplitButton.Text = "D";
            }
        }

        /// <summary>
        /// Control state changed - target state reflection
        /// </summary>
        private void m_ProfiDriveControl_StateChanged(object sender, StateChangedEventArgs e)
        {
            //Update GUI
            if (InvokeRequired)
            {
                // Callers include the polling worker, the fallback in DoTransition and the drive
                // control's event, so the handler re-posts itself to the UI thread.
                this.BeginInvoke((MethodInvoker)delegate
                {
                    m_ProfiDriveControl_StateChanged(sender, e);
                });
                return;
            }

            // Tells the fallback worker in DoTransition that a redraw took place.
            m_stateUpdated = true;
            // Starts with everything disabled and unhighlighted; only the steps below turn buttons
            // back on.
            DisableControls();
            // On forced redraws the old and new states are both DriveControl.CurrentState.
            IDeviceState currentState = e.NewState;
            ProfiDriveControl profiDriveControl = this.DriveControl;
            if (profiDriveControl == null)
            {
                return;
            }
            // With the profile inactive, every button stays disabled and the whole diagram is
            // switched off.
            if (!profiDriveControl.ProfiDriveActive)
            {
                tbCurrentState.Text = "PROFIdrive profile disabled";
                SetProfiDriveControlState(false);
                return;
            }
            SetProfiDriveControlState(true);
            // While an alarm is active no transition button is enabled, and only Reset Alarm is
            // shown.
            if (profiDriveControl.HasAlarm)
            {
                tbCurrentState.Text = currentState.Name + " (Alarm active)";
                btn_resetAlarm.Visible = true;
            }
            else
            {
                tbCurrentState.Text = currentState.Name;
                btn_resetAlarm.Visible = false;
            }
            if (m_buttonMap.ContainsKey(currentState))
            {
                // The highlight uses the drive control's StatusColor, unless the state's
                // StateColor is Transparent.
                m_buttonMap[currentState].BackColor = currentState.StateColor == Color.Transparent ? SystemColors.Control : profiDriveControl.StatusColor;
                if (!profiDriveControl.HasAlarm)
                {
                    foreach (var ctrl in profiDriveStateMachineControl.Controls)
                    {
                        // The exact type check also picks up the named state buttons; EnableButton
                        // filters those out.
                        if (ctrl.GetType() == typeof(Button))
                        {
                            Button buttonControl;
                            buttonControl = ctrl as Button;
                            EnableButton(buttonControl, currentState);
                        }
                        if (ctrl.GetType() == typeof(SplitButton))
                        {
                            SplitButton buttonControl;
                            buttonControl = ctrl as SplitButton;
                            EnableButton(buttonControl, currentState);
                        }
                    }
                }
            }
            return;
        }

        private void EnableButton(Button btn, IDeviceState state)
        {
            // Transition buttons built in InitTransitionButton never get a Name, so they pass this
            // check, while named controls are skipped.
            if (btn.Name == string.Empty)
            {
                foreach (ICommand availableCommand in state.AvailableCommands)
                {
                    foreach (ICommand command in (btn.Tag as List<ICommand>))
                    {
                        // The cast throws InvalidCastException unless every command in Tag is a
                        // ProfiDriveCommand.
                        ProfiDriveCommand profidriveCommand = (ProfiDriveCommand)command;
                        // A button is enabled if any of its commands equals a command available in
                        // the state; nothing here disables a button, because DisableControls did
                        // that beforehand.
                        if (availableCommand.Equals(profidriveCommand))
                        {
                            btn.Enabled = true;
                        }
                    }
                }
            }
        }

        private void Device_NmtStateChanged(object sender, NmtStateChangedEventArgs e)
        {
            // Only the Operational NMT state enables the controls.
            if (e.NewState == enumNMTState.Operational)
            {
                SetProfiDriveControlState(true);
            }
            else
            {
                SetProfiDriveControlState(false);
            }
        }

        /// <summary>
        /// Device gone online - Enable tool
        /// </summary>
        private void Device_GoneOnline(object sender, EventArgs e)
        {
            // Repeats the profile switch from OnSetDevice before the tool is enabled again.
            if (ApplicationTypes.ProductFamily(Device) == 10)
            {
                (Device as DriveDevice).SetProfileSync(enumDriveProfile.ProfiDriveAc1);
            }
            if (ApplicationTypes.ProductFamily(Device) == 3 ||
                ApplicationTypes.ProductFamily(Device) == 5 ||
                ApplicationTypes.ProductFamily(Device) == 8)
            {
                (Device as DriveDevice).SetProfileSync(enumDriveProfile.ProfiDriveAc1);
            }
            SetProfiDriveControlState(true);
        }

        /// <summary>
        /// Device gone offline - Disable tool
        /// </summary>
        private void Device_GoneOffline(object sender, EventArgs e)
        {
            SetProfiDriveControlState(false);
        }

        /// <summary>
        /// Enables or disables the state machine controls.
        /// </summary>
        /// <param name="enabled"></param>
        private void SetProfiDriveControlState(bool enabled)
        {
            //Update GUI
            if (InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    SetProfiDriveControlState(enabled);
                });
                return;
            }

            // Switches both the diagram and its group box, which includes the current-state box
            // and Reset Alarm.
            profiDriveStateMachineControl.Enabled = enabled;
            this.groupBox1.Enabled = enabled;
        }

        private void ProfiDriveStateMachineSubtool_Load(object sender, EventArgs e)
        {
            bool connected = true;
            string message = string.Empty;
            // Checks the bus, not the device; the warning appears once on load and the form still
            // opens.
            if (!(BusManager.Instance.OnlineState == OnlineState.online))
            {
                message = "You are currently not connected to a network. You will not be able to control this PROFIdrive.";
                connected = false;
            }
            if (!connected)
            {
                MessageBox.Show(message, "PROFIdrive Control");
            }
        }

        private void ckb_ForwardOnlyBit_CheckedChanged(object sender, EventArgs e)
        {
            // Sends the checkbox value on every change; the checkbox sits outside groupBox1, so
            // SetProfiDriveControlState never disables it.
            this.DriveControl.SetForwardMotionOnlyBit(ckb_ForwardOnlyBit.Checked);
        }

        private void btn_resetAlarm_Click(object sender, EventArgs e)
        {
            ProfiDriveControl pfc;

            // Same lookup as the DriveControl property, but without its null Device check.
            pfc = ProfiDriveControl.GetDriveControl(this.Device as DriveDevice);

            // The state-changed handler hides this button again once it sees that HasAlarm is
            // false.
            pfc.ResetAlarm();
        }

        /// <summary>
        /// This terminates polling of the device on closing of the form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfiDriveStateMachineSubtool_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only stops polling; the worker finishes its current pass and sleep first, and
            // exceptions it hits after this are swallowed because the flag is now false.
            m_IsPollingActive = false;
        }
    }
}
