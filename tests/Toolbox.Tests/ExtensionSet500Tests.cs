/*
 * Runs the ExtensionSet500 drive tools end to end against a simulated network and checks what they
 * write and show. Each test brings a simulated drive online through OnlineDrive and builds a tool
 * with CreateTool. It then operates the tool's controls through the reflection helpers Field and
 * Click, and checks the simulated node's object dictionary through Node. The tools update
 * asynchronously and marshal back to the UI thread, so WaitFor polls a condition while pumping
 * messages. Every test pairs its connect with a disconnect in a finally block, which leaves the
 * BusManager and DeviceManager singletons disconnected and empty for the next test. The xUnit
 * collection attribute stops tests that share these singletons from running in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Dorrevia.Stubs.Simulation;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.HomingControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.ExtensionSet500;
using Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// ExtensionSet500 tools, created through the plug-in's factory for the simulated drive at node
    /// 1 on the EtherCAT stand-in and driven through their own controls.
    /// </summary>
    [Collection("BusManager")]
    public class ExtensionSet500Tests
    {
        /// <summary>
        /// Builds a one-drive simulation and brings its drive online; cyclic chooses whether
        /// EtherCAT runs cyclic communication. The order matters. The simulation setting is
        /// published and reloaded before the bus connects. The bus is disconnected before its type
        /// and cyclic flag change, and the drive is registered with DeviceManager before going
        /// online. The application folder is the test assembly's directory, taken from its CodeBase
        /// URI.
        /// </summary>
        private static DriveDevice OnlineDrive(bool cyclic = false)
        {
            // The setting asks the simulation for one drive at node 1; Reload applies it before
            // any bus is connected.
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, "drive:1");
            SimNetwork.Reload();
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(ExtensionSet500Tests).Assembly.CodeBase).LocalPath));
            // A device left by an earlier test would keep the bus it was found on.
            DeviceManager.Instance.CleanUp();
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.CurrentBusType = enumBusType.EtherCATBus;
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = cyclic;
            // Networks.Single throws unless the simulation offers exactly one network, and
            // ConnectToNet must succeed.
            Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
            // OfType and Single fail the test unless the search returns exactly one DriveDevice.
            DriveDevice drive = BusManager.Instance.SearchForConnectedDevices(1, 1, false).OfType<DriveDevice>().Single();
            DeviceManager.Instance.Add(drive);
            Assert.True(DeviceManager.Instance.TryGoOnline(drive, false));
            return drive;
        }

        /// <summary>
        /// Tears down what OnlineDrive set up, in reverse order: offline, unregistered, then bus
        /// disconnected. The cyclic flag lives on the shared BusConfig, so resetting it leaves the
        /// bus acyclic for whatever connects next.
        /// </summary>
        private static void Disconnect(Device drive)
        {
            DeviceManager.Instance.TryGoOffline(drive);
            DeviceManager.Instance.Remove(drive);
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = false;
        }

        /// <summary>
        /// Creates a tool the way the application does: it finds the factory entry whose
        /// RuntimeType is T and lets the factory build it for the device. Single fails if there is
        /// no such entry or more than one. Reading Handle forces the window handle to be created.
        /// Windows Forms needs that handle before the marshalled Invoke and BeginInvoke updates the
        /// tests wait for can run.
        /// </summary>
        internal static T CreateTool<T>(Device device) where T : ExtensionForm
        {
            FormExtensionType type = ExtensionFactory.Instance.ExtensionTypes.Single(t => t.RuntimeType == typeof(T));
            T tool = (T)ExtensionFactory.Instance.CreateInstance(type, device);
            Assert.NotEqual(IntPtr.Zero, tool.Handle);
            return tool;
        }

        /// <summary>
        /// Reads a field by name, public or not, from the owner's runtime type, so tests can reach
        /// designer controls and private state. A wrong name makes GetField return null, and
        /// GetValue then throws NullReferenceException. A wrong TField throws InvalidCastException.
        /// Private fields declared on a base class are not found.
        /// </summary>
        internal static TField Field<TField>(object owner, string name)
        {
            return (TField)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// Node 1 on the simulated EtherCAT bus. It is looked up on each access rather than cached,
        /// so after OnlineDrive reloads the simulation it is the current node.
        /// </summary>
        private static SimNode Node
        {
            get { return SimNetwork.ForBus("ethercat").GetNode(1); }
        }

        /// <summary>
        /// CallerFilePath fills sourceFile at compile time with the path of this source file. Data
        /// files are therefore found under Data/DriveControl next to it in the source tree, not in
        /// the build output. Callers must leave that parameter unset.
        /// </summary>
        private static string DataFile(string name, [CallerFilePath] string sourceFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(sourceFile), "Data", "DriveControl", name);
        }

        internal static void Click(Control control)
        {
            // Raises the Click event by invoking the protected Control.OnClick through reflection.
            // Unlike Button.PerformClick, this also works on controls that are not shown or
            // enabled and on controls that are not buttons, such as the homing ComboBox.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Waits until the condition holds, pumping the UI messages (the tools marshal their
        /// updates) when asked to.
        /// </summary>
        internal static void WaitFor(Func<bool> condition, bool pump = true)
        {
            // Runs at most 400 rounds of 25 ms, about 10 seconds plus the time spent in the
            // condition and DoEvents. It returns quietly when time runs out, so a condition that
            // never held is caught by the assertions that follow.
            for (int i = 0; i < 400 && !condition(); i++)
            {
                if (pump)
                {
                    // DoEvents runs queued BeginInvoke callbacks and control events on this
                    // thread, the thread the tools were created on.
                    Application.DoEvents();
                }
                Thread.Sleep(25);
            }
        }

        /// <summary>
        /// Clicks Enable once the first status word has shown the drive's state, as a user sees it
        /// before clicking, and waits until the drive is enabled and the buttons are back.
        /// </summary>
        private static void Enable(DriveControlSubtool tool, DriveControlDs402 driveControl)
        {
            // Waiting for SwitchOnDisabled makes sure the state machine has read a status word
            // before Enable is clicked.
            WaitFor(() => driveControl.CurrentState == DriveStates.SwitchOnDisabled);
            Click(Field<Button>(tool, "btn_enable"));
            // Not pumped until the drive is enabled: a failed start-up would show a modal message box.
            WaitFor(() => driveControl.CurrentState == DriveStates.OperationEnabled, false);
            // Pumping resumes once the drive is enabled, letting the tool re-enable its state
            // group box, which marks the end of the transition.
            WaitFor(() => Field<GroupBox>(tool, "gb_state").Enabled);
        }

        [Fact]
        public void FactoryListsEveryToolItCreatesIncludingTheNmtSubtool()
        {
            var types = ExtensionFactory.Instance.ExtensionTypes.Select(t => t.RuntimeType).ToList();

            // Distinct means a runtime type listed twice counts once toward the 16.
            Assert.Equal(16, types.Distinct().Count());
            Assert.Contains(typeof(NmtSubtool), types);
            Assert.Contains(typeof(CamProfileManagement), types);
            Assert.Contains(typeof(TouchProbeInfo), types);
        }

        [Fact]
        public void NmtSubtoolStopsAndStartsTheNode()
        {
            DriveDevice drive = OnlineDrive();
            try
            {
                using (NmtSubtool tool = CreateTool<NmtSubtool>(drive))
                {
                    // The diagram's buttons are reached as public fields. Each click is checked
                    // immediately without WaitFor, so the NMT state must reach the simulated node
                    // before Click returns.
                    NmtControlEtherCAT diagram = Field<NmtControlEtherCAT>(tool, "nmtControl1");
                    SimNode node = SimNetwork.ForBus("ethercat").GetNode(1);
                    Click(diagram.btn_safeoperational);
                    Assert.Equal(SimNmtState.SafeOperational, node.State);

                    Click(diagram.btn_operational);
                    Assert.Equal(SimNmtState.Operational, node.State);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        [Fact]
        public void DriveControlEnablesTheDriveThroughItsStateMachine()
        {
            DriveDevice drive = OnlineDrive(true);
            try
            {
                using (DriveControlSubtool tool = CreateTool<DriveControlSubtool>(drive))
                {
                    DriveControlDs402 driveControl = DriveControlDs402.GetDriveControl(drive);
                    Enable(tool, driveControl);
                    Assert.Equal(DriveStates.OperationEnabled, driveControl.CurrentState);

                    // Reads the status word (CiA 402 object 6041h) straight from the simulated
                    // node rather than through the tool.
                    byte[] status = SimNetwork.ForBus("ethercat").GetNode(1).GetObject(0x6041, 0).Value;
                    // Masking with 0x6F keeps the state bits, and 0x27 is the Operation enabled
                    // pattern of CiA 402.
                    Assert.Equal(0x27, BitConverter.ToUInt16(status, 0) & 0x6F);
                    // The tool's text box must show the same state Name that the state machine
                    // reports.
                    Assert.Equal(driveControl.CurrentState.Name, Field<TextBox>(tool, "tb_driveState").Text);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        [Fact]
        public void DriveControlShowsTheHaltOptionTheDriveAnswers()
        {
            DriveDevice drive = OnlineDrive();
            try
            {
                using (DriveControlSubtool tool = CreateTool<DriveControlSubtool>(drive))
                {
                    TextBox haltOption = Field<TextBox>(tool, "tb_haltOptCode");
                    // WriteSync must return 0. The value 2 is written to object 605Dh as a short,
                    // and the asynchronous Read that follows is what the tool displays, so the
                    // wait is for its text box to fill.
                    Assert.Equal(0u, drive.WriteSync(new ODMultiplexer(0x605D), (short)2));
                    drive.Read(new ODMultiplexer(0x605D), 0);
                    WaitFor(() => haltOption.Text.Length > 0);

                    // Code 2 appears as its description text, not as a number.
                    Assert.Equal("Slow down on quick stop ramp and stay in Operation Enabled", haltOption.Text);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        [Fact]
        public void CamProfileManagementReadsBackTheProfileSentToItsSlot()
        {
            DriveDevice drive = OnlineDrive();
            try
            {
                using (CamProfileManagement tool = CreateTool<CamProfileManagement>(drive))
                {
                    // The transfer below targets slot 2, which the tool's slot array holds at
                    // index 2.
                    CamProfileControl slot3 = Field<CamProfileControl[]>(tool, "m_profileControls")[2];
                    XmlDocument doc = new XmlDocument();
                    doc.Load(DataFile("basic.cam"));
                    // What the send button transmits once its file dialog has chosen the file.
                    CamControl cam = CamControl.GetCamControl(DriveControlDs402.GetDriveControl(drive));
                    // Sends the profile the way the send button does, passing the parsed profile,
                    // slot number 2, and a progress callback that returns true for every
                    // percentage; the Parse out argument is discarded.
                    Assert.True(cam.TransmitCamProfileFile(CamProfile.Parse(doc, true, out _), 2, percent => true));

                    TextBox info = Field<TextBox>(slot3, "tb_loadedProfileInfo");
                    // The text is saved before the refresh so that the wait ends on any change
                    // rather than on one particular text.
                    string before = info.Text;
                    Click(Field<Button>(slot3, "btn_refresh"));
                    WaitFor(() => info.Text != before);

                    Assert.Equal("Basic CAM profile loaded.", info.Text);
                    // A loaded profile also enables downloading it to a file.
                    Assert.True(Field<Button>(slot3, "btn_downloadToFile").Enabled);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        [Fact]
        public void PositioningOptionsWritesTheChosenOptionAndShowsTheCodeReadBack()
        {
            DriveDevice drive = OnlineDrive(true);
            try
            {
                // Profile position mode is set synchronously before the tool exists; the wait
                // below then lets the tool enable its option group before a radio button is
                // clicked.
                Assert.True(DriveControlDs402.GetDriveControl(drive).SetModeSync(enumModesOfOperation.pp_mode, 10000));
                using (PositioningOptionTool tool = CreateTool<PositioningOptionTool>(drive))
                {
                    WaitFor(() => Field<GroupBox>(tool, "gb_rado").Enabled);
                    Click(Field<RadioButton>(tool, "rb_rado_negative"));
                    // Waiting for a nonzero value assumes 60F2h is zero before the click.
                    WaitFor(() => BitConverter.ToUInt16(Node.GetObject(0x60F2, 0).Value, 0) != 0);

                    Assert.Equal(0x0040, BitConverter.ToUInt16(Node.GetObject(0x60F2, 0).Value, 0));
                    // The label shows the code read back in four-digit hex, here 0x0040.
                    Assert.Equal("Resulting positioning option code: 0x0040", Field<Label>(tool, "lbl_result").Text);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        [Fact]
        public void EncoderControlShowsTheSimulationSettingsAndStartsTheSimulation()
        {
            DriveDevice drive = OnlineDrive();
            try
            {
                // Seeds object 2072h, sub 0, with 12.5 as a four-byte float before the tool reads
                // it; the velocity field must then show decimal 12.5.
                Node.SetValue(0x2072, 0, BitConverter.GetBytes(12.5f));
                using (EncoderControlSubtool tool = CreateTool<EncoderControlSubtool>(drive))
                {
                    NumericUpDown velocity = Field<NumericUpDown>(tool, "nuSimVel");
                    string err = null;
                    // m_enableUiFeedback turning true is taken as the sign that loading has
                    // finished and the fields hold the drive's values.
                    WaitFor(() => Field<bool>(tool, "m_enableUiFeedback"));
                    WaitFor(() => Field<bool>(tool, "m_enableUiFeedback"));
                    Assert.Equal(12.5m, velocity.Value);

                    Click(Field<Button>(tool, "btnStart"));

                    // Checked without a wait, so the start write must reach object 2070h before
                    // Click returns; 1 is the value expected there.
                    Assert.Equal(1, BitConverter.ToUInt16(Node.GetObject(0x2070, 0).Value, 0));
                    Assert.True(Field<Button>(tool, "btnStop").Enabled);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        /// <summary>
        /// Choosing a BiSS encoder lets the user edit its settings (bits, clock, CRC, gray coding).
        /// </summary>
        [Fact]
        public void EncoderControlLetsTheUserSetUpTheBissEncoderChosen()
        {
            DriveDevice drive = OnlineDrive();
            try
            {
                using (EncoderControlSubtool tool = CreateTool<EncoderControlSubtool>(drive))
                {
                    WaitFor(() => Field<bool>(tool, "m_enableUiFeedback"));
                    // Setting SelectedIndex raises SelectedIndexChanged synchronously, so the BiSS
                    // fields are enabled by the time the assertions run; index 1 is the BiSS
                    // entry.
                    Field<ComboBox>(tool, "cb_encoderType").SelectedIndex = 1;

                    Assert.True(Field<NumericUpDown>(tool, "nu_singleTurnBits").Enabled);
                    Assert.True(Field<CheckBox>(tool, "cb_grayEncoding").Enabled);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        /// <summary>
        /// Shows the commissioning tool, clicks the task's button and waits until the task's panel is shown; returns it.
        /// </summary>
        private static Control SwitchToTask(DriveCommissioningSubtool tool, enumModesOfOperation task)
        {
            // Show displays the form so its group box can host the task's panel.
            tool.Show();
            // The panel is taken from the tool's own dictionary before the click, so the wait can
            // compare it by reference.
            Control panel = Field<System.Collections.Generic.Dictionary<enumModesOfOperation, Control>>(tool, "m_commissioningControls")[task];
            Click(Field<System.Collections.Generic.Dictionary<enumModesOfOperation, Button>>(tool, "m_commissioningTaskButtons")[task]);
            // The task counts as active once its panel has been placed in the commissioning group
            // box.
            WaitFor(() => Field<GroupBox>(tool, "gbCommissioningMode").Controls.Contains(panel));
            return panel;
        }

        [Fact]
        public void DriveCommissioningSwitchesToTheAmaTaskAndItWritesItsOptions()
        {
            DriveDevice drive = OnlineDrive();
            try
            {
                using (DriveCommissioningSubtool tool = CreateTool<DriveCommissioningSubtool>(drive))
                {
                    Control panel = SwitchToTask(tool, enumModesOfOperation.Ama);

                    // Object 6061h is read as a signed byte; the AMA task makes the drive report
                    // -5.
                    Assert.Equal(-5, (sbyte)Node.GetObject(0x6061, 0).Value[0]);
                    // The active task's button is colored LightGreen.
                    Assert.Equal(System.Drawing.Color.LightGreen, Field<System.Collections.Generic.Dictionary<enumModesOfOperation, Button>>(tool, "m_commissioningTaskButtons")[enumModesOfOperation.Ama].BackColor);

                    // The option word the AMA run writes before its start edge: parking and wiring check.
                    AmaControl ama = (AmaControl)panel;
                    Field<CheckBox>(ama, "cb_parking").Checked = true;
                    Field<CheckBox>(ama, "cb_wiring").Checked = true;
                    // SetCommissioningParameters is private, so it is invoked through reflection
                    // with the drive control and false. It must return true and leave 3 in object
                    // 2130h with both boxes checked.
                    MethodInfo setParameters = typeof(AmaControl).GetMethod("SetCommissioningParameters", BindingFlags.Instance | BindingFlags.NonPublic);
                    Assert.True((bool)setParameters.Invoke(ama, new object[] { DriveControlDs402.GetDriveControl(drive), false }));
                    Assert.Equal(3, BitConverter.ToUInt16(Node.GetObject(0x2130, 0).Value, 0));
                    // Close runs here, while the drive is still online, before Disconnect in the
                    // finally block.
                    tool.Close();
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        [Fact]
        public void TouchProbeEnableWritesTheProbeFunctionAndTheDriveAnswersInItsStatus()
        {
            DriveDevice drive = OnlineDrive(true);
            try
            {
                using (TouchProbeSubtool tool = CreateTool<TouchProbeSubtool>(drive))
                {
                    TouchProbeConfig probe1 = Field<TouchProbeConfig>(tool, "touchProbeConfig1");
                    // Checking the box sends the probe function. On cyclic EtherCAT the answer
                    // arrives later, hence the wait on bit 0 of the probe status 60B9h.
                    Field<CheckBox>(probe1, "cb_enable").Checked = true;
                    WaitFor(() => (Node.GetObject(0x60B9, 0).Value[0] & 0x01) != 0);

                    // Bit 0 must be set in both the function object 60B8h and the status object
                    // 60B9h, and the checkbox must then offer Disable.
                    Assert.Equal(0x01, Node.GetObject(0x60B8, 0).Value[0] & 0x01);
                    Assert.Equal(0x01, Node.GetObject(0x60B9, 0).Value[0] & 0x01);
                    Assert.Equal("Disable", Field<CheckBox>(probe1, "cb_enable").Text);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        /// <summary>
        /// The custom source (60D0h) chosen for probe 1 reaches the drive as the probe function's
        /// source bits 2-3 = 10.
        /// </summary>
        [Fact]
        public void TouchProbeEnableWritesTheCustomSourceChosen()
        {
            DriveDevice drive = OnlineDrive(true);
            try
            {
                using (TouchProbeSubtool tool = CreateTool<TouchProbeSubtool>(drive))
                {
                    TouchProbeConfig probe1 = Field<TouchProbeConfig>(tool, "touchProbeConfig1");
                    // The source is chosen before enabling, so the enable write already carries
                    // it.
                    Field<RadioButton>(probe1, "rb_source60D0").Checked = true;
                    Field<CheckBox>(probe1, "cb_enable").Checked = true;
                    WaitFor(() => (Node.GetObject(0x60B8, 0).Value[0] & 0x01) != 0);

                    // Mask 0x0C keeps bits 2 and 3; 0x08 is binary 10 there, with bit 3 set and
                    // bit 2 clear.
                    Assert.Equal(0x08, Node.GetObject(0x60B8, 0).Value[0] & 0x0C);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        [Fact]
        public void HomingTabWritesTheChosenMethodAndStartsHomingMode()
        {
            DriveDevice drive = OnlineDrive(true);
            try
            {
                using (DriveControlSubtool tool = CreateTool<DriveControlSubtool>(drive))
                {
                    DriveControlDs402 driveControl = DriveControlDs402.GetDriveControl(drive);
                    Enable(tool, driveControl);

                    HomingModeControl homing = Field<HomingModeControl>(tool, "homingModeControl");
                    ComboBox methods = Field<ComboBox>(homing, "dd_homingMethod");
                    // The list is checked only after the click, which must leave at least one
                    // homing method in it.
                    Click(methods);
                    Assert.NotEmpty(methods.Items);
                    methods.SelectedIndex = 0;
                    // The chosen entry's id is kept so it can be compared with what reaches object
                    // 6098h.
                    sbyte method = ((HomingMethod)methods.SelectedItem).HomingMethodId;
                    Click(Field<Button>(homing, "btn_startHoming"));
                    // Waits for control word bit 4 (0x0010), the homing start, before the mode and
                    // method are checked.
                    WaitFor(() => (BitConverter.ToUInt16(Node.GetObject(0x6040, 0).Value, 0) & 0x0010) != 0);

                    // 6 is the homing mode of CiA 402, read back from object 6061h.
                    Assert.Equal(6, (sbyte)Node.GetObject(0x6061, 0).Value[0]);
                    Assert.Equal(method, (sbyte)Node.GetObject(0x6098, 0).Value[0]);
                    // The homing start bit (control word bit 4) reaches the drive.
                    Assert.Equal(0x0010, BitConverter.ToUInt16(Node.GetObject(0x6040, 0).Value, 0) & 0x0010);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        [Fact]
        public void DriveCommissioningShowsTheInertiaPanelOfFirmwareBeforeTheNewProtocol()
        {
            DriveDevice drive = OnlineDrive();
            try
            {
                using (DriveCommissioningSubtool tool = CreateTool<DriveCommissioningSubtool>(drive))
                {
                    // The returned panel is not needed; the assertions below inspect the group box
                    // itself.
                    SwitchToTask(tool, enumModesOfOperation.CommissioningInertiaM380);

                    // Assert.Single fails unless the group box holds exactly one control, and
                    // IsType requires it to be the _380 inertia panel.
                    Assert.IsType<InertiaMeasurementControl_380>(Assert.Single(Field<GroupBox>(tool, "gbCommissioningMode").Controls.Cast<Control>()));
                    Assert.Equal(-13, (sbyte)Node.GetObject(0x6061, 0).Value[0]);
                    tool.Close();
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        /// <summary>
        /// The inertia measurement mode tool of ExtensionSet1, offered as a run tool: it puts the drive back into
        /// its mode (-12) when another mode is chosen; Start measurement enables the drive, which measures and
        /// leaves operation, and the tool shows the inertia read from the drive.
        /// </summary>
        [Fact]
        public void InertiaToolIsOfferedAndShowsTheInertiaTheDriveMeasured()
        {
            DriveDevice drive = OnlineDrive(true);
            try
            {
                // This tool is looked up in ExtensionEnvironment's run class rather than through
                // ExtensionFactory, since it belongs to ExtensionSet1. Single requires exactly one
                // entry with that type.
                FormExtensionType type = ExtensionEnvironment.Instance.GetFormExtensionTypes(enumExtensionClass.run)
                    .Single(t => t.RuntimeType == typeof(Dorrevia.Toolbox.ExtensionSet1.ISDInertiaModeSubtool));
                using (ExtensionForm tool = ExtensionEnvironment.Instance.LoadExtensionForm(type, drive))
                {
                    tool.Show();
                    DriveControlDs402 control = DriveControlDs402.GetDriveControl(drive);
                    WaitFor(() => control.CurrentState == DriveStates.SwitchOnDisabled);
                    // pv_mode is requested on purpose: the wait that follows checks that the tool
                    // puts the drive back into its inertia measurement mode.
                    Assert.True(control.SetModeSync(enumModesOfOperation.pv_mode, 5000));
                    WaitFor(() => control.CurrentMode == DriveModes.IsdInertiaMeasurement);

                    Click(Field<Button>(tool, "btn_startMeasurement"));
                    // Empty text means no result yet, so any text ends the wait.
                    WaitFor(() => Field<TextBox>(tool, "textBox1").Text != "");

                    // float.ToString uses the current culture, so the expected text follows the
                    // local decimal separator.
                    Assert.Equal(0.00042f.ToString(), Field<TextBox>(tool, "textBox1").Text);
                    // Assert.Same compares the shared state instance; after measuring, the drive
                    // has left operation.
                    Assert.Same(DriveStates.SwitchOnDisabled, control.CurrentState);
                    tool.Close();
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        /// <summary>
        /// A motor feedback adjustment started by the control word's bit 4 edge runs while status bit
        /// 12 is set and ends with the completed bit; the mode names the status the run ended with.
        /// </summary>
        [Fact]
        public void FeedbackAdjustmentRunEndsWithTheCompletedStatus()
        {
            DriveDevice drive = OnlineDrive(true);
            try
            {
                DriveControlDs402 control = DriveControlDs402.GetDriveControl(drive);
                // The mode is set and the drive started up first. Only then is bit 4 set in the
                // cached control word and the whole word sent, which gives the rising edge that
                // starts the run.
                Assert.True(control.SetModeSync(enumModesOfOperation.FeedbackAdjustment, 10000));
                Assert.True(drive.DoAutoStartupDS402());
                control.CurrentControlWord[4] = true;
                CommissioningUtil.SendControlWord(drive, control, control.CurrentControlWord);

                // Not pumped, since no tool is open: the run is followed through the drive
                // control's status word.
                WaitFor(() => control.CurrentStatusWord[12], false);
                Assert.Equal("Adjustment running", control.CurrentMode.GetStatusBitDescription(12));
                // Bit 10 marks the end of the run, and bit 12 must already be clear by then.
                WaitFor(() => control.CurrentStatusWord[10], false);
                Assert.False(control.CurrentStatusWord[12]);
                // The descriptions of bits 10 and 13 are joined, and the combined text must name
                // the completed status.
                Assert.Equal("Adjustment completed", control.CurrentMode.GetStatusBitDescription(10) + control.CurrentMode.GetStatusBitDescription(13));
                // As the commissioning panel does after a run.
                control.CurrentControlWord[4] = false;
                // Bit 4 has been cleared in the cached word, so the next word sent carries no
                // start edge; SwitchOff must succeed.
                Assert.True(drive.SwitchOff());
            }
            finally
            {
                Disconnect(drive);
            }
        }

        /// <summary>
        /// The velocity tab sends its set point in drive units (1/1000 degree per second) and reads
        /// the target velocity and max motor speed back in the user's unit (rpm).
        /// </summary>
        [Fact]
        public void VelocitySetPointGoesToTheDriveAndComesBackInTheUsersUnit()
        {
            DriveDevice drive = OnlineDrive(true);
            try
            {
                using (DriveControlSubtool tool = CreateTool<DriveControlSubtool>(drive))
                {
                    tool.Show();
                    NumericUpDown target = Field<NumericUpDown>(tool, "nu_tgtVelocity");
                    NumericUpDown maxSpeed = Field<NumericUpDown>(tool, "nu_maxVelocitySpeed");
                    // The tool reads its values on loading, and max motor speed again 700 ms after a transfer.
                    Action settle = () => { var watch = System.Diagnostics.Stopwatch.StartNew(); WaitFor(() => watch.ElapsedMilliseconds > 1200); };
                    settle();
                    target.Value = 500m;
                    Click(Field<Button>(tool, "btn_velocityModeTransferSetPoint"));
                    settle();

                    // 500 rpm is 500 × 360 / 60 = 3000 degrees per second, which is 3,000,000 in
                    // 1/1000 degree per second, written to object 60FFh.
                    Assert.Equal(3000000, BitConverter.ToInt32(Node.GetObject(0x60FF, 0).Value, 0));
                    // Object 6080h holds 18,000,000 drive units, which by the same factor of 6000
                    // is the 3000 rpm shown as max motor speed.
                    Assert.Equal(18000000u, BitConverter.ToUInt32(Node.GetObject(0x6080, 0).Value, 0));
                    Assert.Equal(500m, target.Value);
                    Assert.Equal(3000m, maxSpeed.Value);
                    tool.Close();
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        /// <summary>
        /// Dragging the velocity slider (its value changes while the mouse moves) to three quarters
        /// sets the target velocity to half the max motor speed, which mouse-up sends to the drive.
        /// </summary>
        [Fact]
        public void VelocitySliderSetsTheTargetVelocityItIsDraggedTo()
        {
            DriveDevice drive = OnlineDrive(true);
            try
            {
                using (DriveControlSubtool tool = CreateTool<DriveControlSubtool>(drive))
                {
                    tool.Show();
                    TrackBar slider = Field<TrackBar>(tool, "tb_tgtVelocity");
                    Action settle = () => { var watch = System.Diagnostics.Stopwatch.StartNew(); WaitFor(() => watch.ElapsedMilliseconds > 1200); };
                    settle();
                    // Setting Value stands in for the mouse move. OnMouseUp is then raised through
                    // reflection so that the tool sends the target velocity.
                    slider.Value = 750;
                    typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(slider, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                    settle();

                    // Half of 3000 rpm is 1500 rpm, and 1500 × 6000 = 9,000,000 drive units in
                    // object 60FFh.
                    Assert.Equal(1500m, Field<NumericUpDown>(tool, "nu_tgtVelocity").Value);
                    Assert.Equal(9000000, BitConverter.ToInt32(Node.GetObject(0x60FF, 0).Value, 0));
                    tool.Close();
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }

        /// <summary>
        /// The CAM command's segment ID and time take any 16-bit value whichever command was chosen
        /// before: segment 5 after node signalling (its field takes 0/1), and a time typed above
        /// 65535 after rotation stop (its field takes up to 99999) is held at 65535. Over cyclic
        /// POWERLINK, whose context sensitive PDO carries the command (0x3840) to the drive.
        /// </summary>
        [Fact]
        public void CamCommandSendsTheSegmentAndTimeTypedAfterAnotherCommand()
        {
            // Unlike the other tests, the drive comes online over cyclic POWERLINK through
            // ModuleToolTests.Online. ModuleToolTests.Disconnect in the finally block matches it.
            DriveDevice drive = ModuleToolTests.Online<DriveDevice>("drive:1", enumBusType.EplBus, true, searchFirst: true);
            try
            {
                SimNode node = SimNetwork.ForBus("powerlink").GetNode(1);
                // Reads one sub-index of object 3840h on the POWERLINK node as a 16-bit word; the
                // waits below use sub 1 for the control code and sub 3 for the segment or time.
                Func<byte, ushort> command0x3840 = sub => BitConverter.ToUInt16(node.GetObject(0x3840, sub).Value, 0);
                using (DriveControlSubtool tool = CreateTool<DriveControlSubtool>(drive))
                {
                    tool.Show();
                    ComboBox command = Field<ComboBox>(tool, "cb_camCmd");
                    NumericUpDown param2 = Field<NumericUpDown>(tool, "nu_camCmdParam2");
                    // The command box is enabled only after CAM mode has been entered, so the wait
                    // comes first.
                    Click(Field<Button>(tool, "btn_camEnterMode"));
                    WaitFor(() => command.Enabled);

                    // Node signalling is chosen before set follow segment so that its 0/1 field
                    // limit would show if it carried over. The enum values are one-based, while
                    // list indexes start at zero.
                    command.SelectedIndex = (int)CamControlWordAction.NodeSignalingStatus - 1;
                    command.SelectedIndex = (int)CamControlWordAction.SetFollowSegment - 1;
                    // Text is set rather than Value, as a user types it.
                    param2.Text = "5";
                    Click(Field<Button>(tool, "btn_camSendCmd"));
                    // The control code with its toggle bit, which the next command clears; the drive takes
                    // the command's words one by one, so the wait is for both.
                    WaitFor(() => command0x3840(1) == 0x8003 && command0x3840(3) == 5);
                    Assert.Equal(5, command0x3840(3));

                    // Same pattern: the 99999 upper limit of rotation stop must not carry over to
                    // go to set point.
                    command.SelectedIndex = (int)CamControlWordAction.RotationStop - 1;
                    command.SelectedIndex = (int)CamControlWordAction.GoToSetPoint - 1;
                    Field<ComboBox>(tool, "cb_camCmdParam1").SelectedIndex = 0;
                    // 70000 is beyond the 16-bit range, so 65535 is expected. Code 0x0005 shows
                    // the toggle bit cleared by this next command.
                    param2.Text = "70000";
                    Click(Field<Button>(tool, "btn_camSendCmd"));
                    WaitFor(() => command0x3840(1) == 0x0005 && command0x3840(3) == 65535);
                    Assert.Equal(65535, command0x3840(3));
                    tool.Close();
                }
            }
            finally
            {
                // Pairs with ModuleToolTests.Online above rather than with this class's
                // Disconnect.
                ModuleToolTests.Disconnect();
            }
        }
    }
}
