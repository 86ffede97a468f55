using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Stubs.Simulation;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.ExtensionSet500;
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
        private static DriveDevice OnlineDrive(bool cyclic = false)
        {
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, "drive:1");
            SimNetwork.Reload();
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(ExtensionSet500Tests).Assembly.CodeBase).LocalPath));
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.CurrentBusType = enumBusType.EtherCATBus;
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = cyclic;
            Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
            DriveDevice drive = BusManager.Instance.SearchForConnectedDevices(1, 1, false).OfType<DriveDevice>().Single();
            DeviceManager.Instance.Add(drive);
            Assert.True(DeviceManager.Instance.TryGoOnline(drive, false));
            return drive;
        }

        private static void Disconnect(Device drive)
        {
            DeviceManager.Instance.TryGoOffline(drive);
            DeviceManager.Instance.Remove(drive);
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = false;
        }

        private static T CreateTool<T>(Device device) where T : ExtensionForm
        {
            FormExtensionType type = ExtensionFactory.Instance.ExtensionTypes.Single(t => t.RuntimeType == typeof(T));
            T tool = (T)ExtensionFactory.Instance.CreateInstance(type, device);
            Assert.NotEqual(IntPtr.Zero, tool.Handle);
            return tool;
        }

        private static TField Field<TField>(object owner, string name)
        {
            return (TField)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        private static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Waits until the condition holds, pumping the UI messages (the tools marshal their
        /// updates) when asked to.
        /// </summary>
        private static void WaitFor(Func<bool> condition, bool pump = true)
        {
            for (int i = 0; i < 400 && !condition(); i++)
            {
                if (pump)
                {
                    Application.DoEvents();
                }
                Thread.Sleep(25);
            }
        }

        [Fact]
        public void FactoryListsEveryToolItCreatesIncludingTheNmtSubtool()
        {
            var types = ExtensionFactory.Instance.ExtensionTypes.Select(t => t.RuntimeType).ToList();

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
                    Click(Field<Button>(tool, "btn_enable"));
                    // Not pumped until the drive is enabled: a failed start-up would show a modal
                    // message box.
                    WaitFor(() => driveControl.CurrentState == DriveStates.OperationEnabled, false);
                    Assert.Equal(DriveStates.OperationEnabled, driveControl.CurrentState);
                    WaitFor(() => Field<GroupBox>(tool, "gb_state").Enabled);

                    byte[] status = SimNetwork.ForBus("ethercat").GetNode(1).GetObject(0x6041, 0).Value;
                    Assert.Equal(0x27, BitConverter.ToUInt16(status, 0) & 0x6F);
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
                    Assert.Equal(0u, drive.WriteSync(new ODMultiplexer(0x605D), (short)2));
                    drive.Read(new ODMultiplexer(0x605D), 0);
                    WaitFor(() => haltOption.Text.Length > 0);

                    Assert.Equal("Slow down on quick stop ramp and stay in Operation Enabled", haltOption.Text);
                }
            }
            finally
            {
                Disconnect(drive);
            }
        }
    }
}
