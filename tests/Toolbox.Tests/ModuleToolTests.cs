using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dorrevia.Stubs.Simulation;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.AcmControl;
using Dorrevia.Toolbox.BusinessLogic.DamControl;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.EPL;
using Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl;
using Dorrevia.Toolbox.BusinessLogic.PsmControl;
using Dorrevia.Toolbox.BusinessLogic.SabControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.Dialogs;
using Dorrevia.Toolbox.ExtensionSet500;
using Xunit;
using static Dorrevia.Toolbox.Tests.ExtensionSet500Tests;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// The module tools of ExtensionSet500 (state machines of SAB, PSM, DAM, ACM and PROFIdrive,
    /// SAB ID assignment) created through the plug-in's factory for the simulated device at node 1,
    /// and the POWERLINK ID dialog on the scanned stand-in network.
    /// </summary>
    [Collection("BusManager")]
    public class ModuleToolTests
    {
        private static string s_previousSetting;

        private static void UseNetwork(string setting)
        {
            s_previousSetting = Environment.GetEnvironmentVariable(SimNetwork.SettingName);
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, setting);
            SimNetwork.Reload();
        }

        private static void RestoreNetwork()
        {
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, s_previousSetting);
            SimNetwork.Reload();
        }

        /// <summary>
        /// Searches the node (1 unless given) and takes it online; with searchFirst the search runs without cyclic
        /// communication and the bus is then connected again in cyclic mode, where the managing node
        /// boots the device found. POWERLINK goes over X20 unless cyclic or overX20 says otherwise.
        /// </summary>
        internal static T Online<T>(string setting, enumBusType busType, bool cyclic, bool searchFirst = false, byte node = 1, bool? overX20 = null) where T : Device
        {
            BusManager.Instance.DisconnectFromNet();
            foreach (Device left in DeviceManager.Instance.Devices.ToList())
            {
                DeviceManager.Instance.Remove(left);
            }
            UseNetwork(setting);
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(ModuleToolTests).Assembly.CodeBase).LocalPath));
            BusManager.Instance.CurrentBusType = busType;
            BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 = overX20 ?? !cyclic;
            try
            {
                SetCyclic(cyclic && !searchFirst);
                Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
                T device = BusManager.Instance.SearchForConnectedDevices(node, node, false).OfType<T>().Single();
                DeviceManager.Instance.Add(device);
                if (searchFirst)
                {
                    BusManager.Instance.DisconnectFromNet();
                    SetCyclic(true);
                    Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
                }
                Assert.True(DeviceManager.Instance.TryGoOnline(device, false));
                return device;
            }
            catch
            {
                Disconnect();
                throw;
            }
        }

        private static void SetCyclic(bool cyclic)
        {
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = cyclic;
            BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication = cyclic;
        }

        internal static void Disconnect()
        {
            foreach (Device left in DeviceManager.Instance.Devices.ToList())
            {
                DeviceManager.Instance.Remove(left);
            }
            BusManager.Instance.DisconnectFromNet();
            SetCyclic(false);
            BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 = true;
            RestoreNetwork();
        }

        private static ushort Value16(ushort index)
        {
            return BitConverter.ToUInt16(SimNetwork.ForBus(BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus ? "ethercat" : "powerlink").GetNode(1).GetObject(index, 0).Value, 0);
        }

        /// <summary>
        /// The module's diagram (in cyclic mode; POWERLINK without X20): from Standby its power-up button starts the module, which ends in
        /// operation enabled; the tool shows the state the status word gives.
        /// </summary>
        private static void PowersUpFromTheDiagram<TTool, TDevice>(string type, enumBusType busType, string diagram, Func<TDevice, ModuleControl> control, IDeviceState operationEnabled)
            where TTool : ExtensionForm
            where TDevice : Device
        {
            TDevice module = Online<TDevice>(type + ":1", busType, true, busType == enumBusType.EplBus);
            try
            {
                using (TTool tool = CreateTool<TTool>(module))
                {
                    Button powerUp = Field<Button>(Field<UserControl>(tool, diagram), "btnPowerUp");
                    WaitFor(() => powerUp.Enabled);
                    Assert.True(powerUp.Enabled);
                    Click(powerUp);
                    WaitFor(() => control(module).CurrentState == operationEnabled);

                    Assert.Same(operationEnabled, control(module).CurrentState);
                    Assert.Equal(0x07, Value16(0x4041) & 0x5F);
                    WaitFor(() => Field<TextBox>(tool, "tbCurrentState").Text == operationEnabled.Name);
                    Assert.Equal(operationEnabled.Name, Field<TextBox>(tool, "tbCurrentState").Text);
                }
            }
            finally
            {
                Disconnect();
            }
        }

        [Fact]
        public void PsmStateMachineToolPowersThePsmUp()
        {
            PowersUpFromTheDiagram<PsmStateMachineSubtool, PsmDevice>("psm", enumBusType.EtherCATBus, "psmStateMachineControl", d => PsmControl.GetPsmControl(d), PsmStates.OperationEnabled);
        }

        [Fact]
        public void DamStateMachineToolPowersTheDamUp()
        {
            PowersUpFromTheDiagram<DamStateMachineSubtool, DamDevice>("dam", enumBusType.EtherCATBus, "damStateMachineControl", d => DamControl.GetDamControl(d), DamStates.OperationEnabled);
        }

        /// <summary>
        /// The DAM tool's LEDs go off while the DAM is offline; back online they show its status
        /// word again, here with bit 12 (crp) still set and the control mode changed meanwhile.
        /// </summary>
        [Fact]
        public void DamStateMachineToolShowsTheStatusLedsAgainAfterGoingOnlineAgain()
        {
            DamDevice dam = Online<DamDevice>("dam:1", enumBusType.EtherCATBus, false);
            try
            {
                SimNode node = SimNetwork.ForBus("ethercat").GetNode(1);
                node.SetValue(0x4041, 0, BitConverter.GetBytes((ushort)(Value16(0x4041) | 0x1000)));
                using (DamStateMachineSubtool tool = CreateTool<DamStateMachineSubtool>(dam))
                {
                    ToolboxLed crp = Field<ToolboxLed>(tool, "crpIndicator");
                    dam.Read(new ODMultiplexer(0x4041));
                    WaitFor(() => crp.Value);
                    Assert.True(crp.Value);

                    DeviceManager.Instance.TryGoOffline(dam);
                    WaitFor(() => !crp.Value);
                    Assert.False(crp.Value);
                    node.SetValue(0x4041, 0, BitConverter.GetBytes((ushort)(Value16(0x4041) | 0x0100)));
                    Assert.True(DeviceManager.Instance.TryGoOnline(dam, false));
                    WaitFor(() => Field<TextBox>(tool, "tbControlMode").Text == "Digital input mode");

                    Assert.True(crp.Value);
                }
            }
            finally
            {
                Disconnect();
            }
        }

        [Fact]
        public void AcmStateMachineToolPowersTheAcmUp()
        {
            PowersUpFromTheDiagram<AcmStateMachineSubtool, AcmDevice>("acm", enumBusType.EplBus, "acmStateMachineControl", d => AcmControl.GetAcmControl(d), AcmStates.OperationEnabled);
        }

        [Fact]
        public void AcmStateMachineToolPowersTheAcmUpOnEtherCat()
        {
            PowersUpFromTheDiagram<AcmStateMachineSubtool, AcmDevice>("acm", enumBusType.EtherCATBus, "acmStateMachineControl", d => AcmControl.GetAcmControl(d), AcmStates.OperationEnabled);
        }

        /// <summary>
        /// Shown floating in the main window's dock panel, as the main window shows a tool, the ACM tool keeps the
        /// window handle it gets there and shows the online ACM's state. The dock panel destroyed a handle made
        /// before, and a status word on a pool thread then found no window to be posted to and ended the application.
        /// </summary>
        [Fact]
        public void AcmStateMachineToolKeepsItsHandleWhenTheMainWindowShowsIt()
        {
            AcmDevice acm = Online<AcmDevice>("acm:1", enumBusType.EtherCATBus, true);
            try
            {
                using (MainForm main = new MainForm())
                {
                    main.Show();
                    ExtensionForm tool = ExtensionFactory.Instance.CreateInstance(ExtensionFactory.Instance.ExtensionTypes.Single(t => t.RuntimeType == typeof(AcmStateMachineSubtool)), acm);
                    int destroyed = 0;
                    tool.HandleDestroyed += (o, e) => destroyed++;
                    WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel = Field<WeifenLuo.WinFormsUI.Docking.DockPanel>(main, "dockPanel");
                    tool.Show(dockPanel, new System.Drawing.Rectangle(dockPanel.PointToScreen(new System.Drawing.Point(40, 40)), tool.Size));
                    WaitFor(() => Field<TextBox>(tool, "tbCurrentState").Text == AcmStates.Standby.Name);

                    Assert.Equal(0, destroyed);
                    Assert.Equal(AcmStates.Standby.Name, Field<TextBox>(tool, "tbCurrentState").Text);
                    main.Close();
                }
            }
            finally
            {
                Disconnect();
            }
        }

        [Fact]
        public void SabStateMachineToolPowersTheSabUp()
        {
            SabDevice sab = Online<SabDevice>("sab:1", enumBusType.EtherCATBus, true);
            try
            {
                using (SabStateMachineSubtool tool = CreateTool<SabStateMachineSubtool>(sab))
                {
                    SabControl control = SabControl.GetSabControl(sab);
                    Button powerUp = Field<Button>(Field<UserControl>(tool, "sabStateMachineControl1"), "btnPowerUp");
                    WaitFor(() => powerUp.Enabled);
                    Assert.True(powerUp.Enabled);
                    Click(powerUp);
                    WaitFor(() => control.CurrentState == SabStates.OperationEnabled);

                    Assert.Same(SabStates.OperationEnabled, control.CurrentState);
                    Assert.Equal(0x07, Value16(0x4041) & 0x5F);
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// On PROFINET the tool switches the drive to a PROFIdrive profile and its transition button
        /// from S1 sends the OFF command to 967; the drive's status word 968 then reads S2.
        /// </summary>
        [Fact]
        public void ProfiDriveStateMachineToolLeavesSwitchingOnInhibited()
        {
            DriveDevice drive = Online<DriveDevice>("profinet=drive:1", enumBusType.ProfiNetBus, false);
            try
            {
                using (ProfiDriveStateMachineSubtool tool = CreateTool<ProfiDriveStateMachineSubtool>(drive))
                {
                    ProfiDriveControl control = ProfiDriveControl.GetDriveControl(drive);
                    WaitFor(() => control.CurrentState == PnStates.SwitchingOnInhibited);
                    Button toReady = Field<ProfiDriveStateMachineControl>(tool, "profiDriveStateMachineControl").Controls.OfType<Button>()
                        .Single(b => b.Tag is List<ICommand> && ((List<ICommand>)b.Tag).All(c => c.Transition.InputState == PnStates.SwitchingOnInhibited
                            && c.Transition.ResultingState == PnStates.ReadyForSwitchingOn));
                    Click(toReady);
                    WaitFor(() => control.CurrentState == PnStates.ReadyForSwitchingOn);

                    Assert.Same(PnStates.ReadyForSwitchingOn, control.CurrentState);
                    Assert.Equal(0x0031, Value16(968) & 0x407F);
                    // Closing ends the tool's polling of the status word.
                    tool.Close();
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// The SAB numbers the drives of its first line from the start ID; the rescan shows the
        /// new IDs.
        /// </summary>
        [Fact]
        public void SabIdAssignmentNumbersTheDrivesOfALine()
        {
            SabDevice sab = Online<SabDevice>("powerlink=sab:1", enumBusType.EplBus, false);
            try
            {
                using (SabEplIdAssign tool = CreateTool<SabEplIdAssign>(sab))
                {
                    Field<NumericUpDown>(tool, "nu_startId").Value = 20;
                    Click(Field<Button>(tool, "btn_autoAssign"));
                    Panel devices = Field<Panel>(tool, "pnl_devices");
                    WaitFor(() => devices.Controls.Count == 2);

                    Assert.Equal(new byte[] { 20, 21 }, devices.Controls.OfType<DriveInstanceVis>().Select(v => v.CurrentId));
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Assign IDs from 239 on the line's two drives, and Apply changes with one ID for both drives, are refused
        /// with a message: the drives keep their factory ID 239 and the tool stays usable.
        /// </summary>
        [Fact]
        public void SabIdAssignmentRefusesIdsPast239AndOneIdForTwoDrives()
        {
            SabDevice sab = Online<SabDevice>("powerlink=sab:1", enumBusType.EplBus, false);
            try
            {
                using (SabEplIdAssign tool = CreateTool<SabEplIdAssign>(sab))
                {
                    Panel devices = Field<Panel>(tool, "pnl_devices");
                    Button scan = Field<Button>(tool, "btn_scan");
                    Field<NumericUpDown>(tool, "nu_startId").Value = 239;
                    AnsweringIdDialog(0, () =>
                    {
                        Click(Field<Button>(tool, "btn_autoAssign"));
                        WaitFor(() => devices.Controls.Count == 2 && scan.Enabled);
                        Assert.Equal("Automatic ID assignment not complete.", Field<Label>(tool, "lbl_status").Text);
                        foreach (DriveInstanceVis vis in devices.Controls)
                        {
                            vis.nu_id.Value = 5;
                        }
                        Click(Field<Button>(tool, "btn_applyAll"));
                    });
                    Click(scan);
                    WaitFor(() => scan.Enabled);

                    Assert.Equal(new byte[] { 239, 239 }, devices.Controls.OfType<DriveInstanceVis>().Select(v => v.CurrentId));
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Runs the action while the ID dialog it opens is answered with the ID and the message box with the
        /// result is closed.
        /// </summary>
        private static void AnsweringIdDialog(int id, Action action)
        {
            Timer answer = new Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    if (form is EplSetIdDialog)
                    {
                        Field<NumericUpDown>(form, "nu_id").Value = id;
                        Click(Field<Button>(form, "btn_ok"));
                    }
                    else if (form.GetType().Name == "MessageBoxForm")
                    {
                        form.Close();
                    }
                }
            };
            answer.Start();
            try
            {
                action();
            }
            finally
            {
                answer.Stop();
            }
        }

        /// <summary>
        /// Puts the tool into a window, as the main window's dock panel does (the ID assignment tools set the
        /// cursor of their parent form).
        /// </summary>
        private static Form Host(ExtensionForm tool)
        {
            Form host = new Form();
            tool.TopLevel = false;
            host.Controls.Add(tool);
            Assert.NotEqual(IntPtr.Zero, host.Handle);
            Assert.NotEqual(IntPtr.Zero, tool.Handle);
            return host;
        }

        /// <summary>
        /// Opens the ID assignment tool of the module at node 2 (POWERLINK without X20), starts the assignment on the
        /// tool's tree with the ID the dialog is answered with, checks the tool's result and returns the IDs the tree
        /// shows after a refresh (a new scan of the network).
        /// </summary>
        private static string[] IdsAfterAssignment<T>(string setting, int id, Action<T, TreeView> assign, string result) where T : ExtensionForm
        {
            Device module = Online<Device>(setting, enumBusType.EplBus, false, node: 2, overX20: false);
            try
            {
                // The NMT tool's node reset: the module boots to pre-operational 2, where the tools assign IDs.
                BusManager.Instance.ResetRemoteNode(module.ID);
                WaitFor(() => module.NmtState == enumNMTState.NMT_CS_PRE_OPERATIONAL2);
                using (T tool = CreateTool<T>(module))
                using (Host(tool))
                {
                    TreeView tree = Field<TreeView>(tool, "treeViewLine2");
                    AnsweringIdDialog(id, () => assign(tool, tree));
                    Assert.Equal(result, Field<ToolStripStatusLabel>(tool, "lbl_statusStrip").Text);

                    Field<ToolStripButton>(tool, "btn_refresh").PerformClick();
                    WaitFor(() => tool.Cursor == Cursors.Default && tree.Nodes.Count > 0);
                    return tree.Nodes.Cast<TreeNode>().Select(n => n.Text.Substring(n.Text.IndexOf('['))).ToArray();
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// The PSM numbers the drives behind its port X2 from the first ID; the refreshed tree shows their new IDs.
        /// </summary>
        [Fact]
        public void PsmIdAssignmentNumbersTheDrivesBehindItsPort()
        {
            Assert.Equal(new[] { "[ID=10]", "[ID=11]" }, IdsAfterAssignment<PsmEplIdAssign>("powerlink=psm:2,drive:3,drive:4", 10, (tool, x2) =>
            {
                Assert.Equal(2, x2.Nodes.Count);
                Click(Field<Button>(tool, "btn_autoAssign2"));
            }, "Automatic ID assignment complete."));
        }

        /// <summary>
        /// Change ID on a drive of the DAM's decentral line: the DAM gives the drive at that position the new ID; the
        /// refreshed tree shows it.
        /// </summary>
        [Fact]
        public void DamIdAssignmentChangesTheIdOfADriveOnItsLine()
        {
            Assert.Equal(new[] { "[ID=3]", "[ID=20]" }, IdsAfterAssignment<DamEplIdAssign>("powerlink=dam:2,drive:3,drive:4", 20, (tool, line) =>
            {
                line.SelectedNode = line.Nodes[1];
                typeof(DamEplIdAssign).GetMethod("changeNodeIdMenuEntry_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, new object[] { tool, EventArgs.Empty });
            }, "Manual ID assignment complete."));
        }

        /// <summary>
        /// The ID dialog refuses an ID another node of the scanned network holds and takes a free
        /// one.
        /// </summary>
        [Fact]
        public void EplSetIdDialogRefusesAnIdAnotherNodeHolds()
        {
            UseNetwork("powerlink=drive:1,drive:2");
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.CurrentBusType = enumBusType.EplBus;
            BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 = false;
            try
            {
                Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
                Assert.Equal(EplNetworkTopology.enumErrorCode.NoError, EplNetworkTopology.instance.DetermineNetworkTopology(r => { }));
                using (EplSetIdDialog dialog = new EplSetIdDialog(EplNetworkTopology.instance, true, "Drive", false, 1))
                {
                    Field<NumericUpDown>(dialog, "nu_id").Value = 2;
                    Assert.Equal("The node ID 2 is already used in the network.", dialog.CheckSelection());
                    Field<NumericUpDown>(dialog, "nu_id").Value = 3;
                    Assert.Null(dialog.CheckSelection());
                }
            }
            finally
            {
                BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 = true;
                BusManager.Instance.DisconnectFromNet();
                RestoreNetwork();
            }
        }
    }
}
