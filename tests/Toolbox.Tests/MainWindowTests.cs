/*
 * Drives the main window against simulated EtherCAT and CAN networks: connecting, searching, going
 * online and offline, switching fieldbus, built-in tools, broadcasts, settings and emergency
 * dialogs. Each test gets a fresh MainForm on a network reloaded with drives at nodes 1 and 2.
 * Dispose removes every device from DeviceManager and disconnects, so no state is carried to the
 * next test in the shared BusManager collection, whose tests xUnit runs one at a time. WaitFor
 * pumps the message loop while polling. Click calls a private event handler by reflection.
 * CloseWhenShown uses a UI timer to close dialogs that would otherwise block the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Stubs.Simulation;
using Dorrevia.Toolbox.BroadcastSubTools;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl;
using Dorrevia.Toolbox.Dialogs;
using Dorrevia.Toolbox.ExtensionSet1;
using Dorrevia.Toolbox.Properties;
using Dorrevia.Toolbox.WatchlistWindow;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// The main window's device jobs on the EtherCAT stand-in with simulated drives at nodes 1 and
    /// 2 (setting DORREVIA_SIMNET), the built-in tools and the emergency path.
    /// </summary>
    [Collection("BusManager")]
    public class MainWindowTests : IDisposable
    {
        private readonly MainForm m_form;

        static MainWindowTests()
        {
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(MainWindowTests).Assembly.CodeBase).LocalPath));
        }

        public MainWindowTests()
        {
            // Nodes 1 and 2 are both drives, so searches on either bus type find ids 1 and 2.
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, "drive:1,drive:2");
            SimNetwork.Reload();
            BusManager.Instance.DisconnectFromNet();
            m_form = new MainForm();
            m_form.Show();
            // Lets the form handle its pending show messages before the test touches its controls.
            Application.DoEvents();
        }

        public void Dispose()
        {
            // The devices are copied to a list first because Remove changes the collection being
            // enumerated.
            foreach (Device device in DeviceManager.Instance.Devices.ToList())
            {
                DeviceManager.Instance.TryGoOffline(device);
                DeviceManager.Instance.Remove(device);
            }
            m_form.Close();
            m_form.Dispose();
            BusManager.Instance.DisconnectFromNet();
        }

        private List<Device> ConnectAndSearch(enumBusType busType = enumBusType.EtherCATBus)
        {
            m_form.SelectBusType(busType);
            // Single requires the selected bus type to offer exactly one network.
            Assert.True(m_form.Connect(BusManager.Instance.Networks.Single()));
            return m_form.SearchDevices();
        }

        private Device OnlineDrive()
        {
            Device drive = ConnectAndSearch().Single(d => d.ID == 1);
            Assert.True(m_form.GoOnline(drive));
            return drive;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // The loop polls at most 200 times with 25 ms sleeps, about 5 seconds. On a timeout it
            // returns quietly and leaves the failure to the following assertion. DoEvents keeps
            // the UI thread processing so handlers and timers can run.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(25);
            }
        }

        private static void Click(object form, string handler)
        {
            // Handlers are looked up by exact name among non-public instance methods. A wrong name
            // makes GetMethod return null, so Invoke throws. The handler gets a null sender.
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// Closes the first open form of type T (of that type name, when given) once it shows (for dialogs shown modally).
        /// </summary>
        private static System.Windows.Forms.Timer CloseWhenShown<T>(List<T> seen, string typeName = null) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps firing inside a modal
            // dialog's own message loop and can close that dialog.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                // typeName is matched against the short type name, which allows matching a form
                // class the test cannot name as T.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => typeName == null || f.GetType().Name == typeName);
                if (form != null && form.Visible)
                {
                    // Stops on the first visible match, so only one form is closed and recorded.
                    timer.Stop();
                    seen.Add(form);
                    form.Close();
                }
            };
            timer.Start();
            // The timer is returned so the caller can stop it when no form ever appears.
            return timer;
        }

        private ListView DeviceList
        {
            // Single fails if the form holds anything other than exactly one top-level ListView.
            get { return m_form.Controls.OfType<ListView>().Single(); }
        }

        [Fact]
        public void ConnectsSearchesListsAndTakesADeviceOnline()
        {
            List<Device> found = ConnectAndSearch();

            Assert.Equal(new byte[] { 1, 2 }, found.Select(d => d.ID).OrderBy(id => id));
            // The list's item texts must match the devices' ToString values, ignoring order.
            Assert.Equal(found.Select(d => d.ToString()).OrderBy(s => s), DeviceList.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(s => s));

            Device drive = found.Single(d => d.ID == 1);
            Assert.True(m_form.GoOnline(drive));
            Assert.Equal(OnlineState.online, drive.State);
            // The item is found through its Tag. Sub-item 2 shows the online state text.
            Assert.Equal(OnlineState.online.ToString(), DeviceList.Items.Cast<ListViewItem>().Single(i => i.Tag == drive).SubItems[2].Text);

            Assert.True(m_form.GoOffline(drive));
            Assert.NotEqual(OnlineState.online, drive.State);
        }

        [Fact]
        public void SwitchingTheFieldbusKeepsOneNetworksDevicesAndDisconnectTakesThemOffline()
        {
            Assert.True(m_form.GoOnline(ConnectAndSearch().Single(d => d.ID == 1)));
            // A second connect and search on CAN replaces the EtherCAT devices. After the CAN
            // drive goes online, every remaining device belongs to the CAN bus.
            Device canDrive = ConnectAndSearch(enumBusType.CanBus).Single(d => d.ID == 1);
            Assert.True(m_form.GoOnline(canDrive));
            Assert.All(DeviceManager.Instance.Devices, d => Assert.Equal(enumBusType.CanBus, d.Bus.BusType));

            m_form.Disconnect();
            // Disconnecting takes every device offline.
            Assert.Empty(DeviceManager.Instance.OnlineDevices);
            Assert.NotEqual(OnlineState.online, canDrive.State);
        }

        [Fact]
        public void ASecondConnectAndSearchListsEachDeviceOnceAndTheDriveFollowsItsControl()
        {
            ConnectAndSearch();
            m_form.Disconnect();
            // Cyclic communication is switched on while disconnected so the next connect uses it.
            // The finally block switches it off again for the other tests.
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = true;
            try
            {
                DriveDevice drive = ConnectAndSearch().OfType<DriveDevice>().Single(d => d.ID == 1);

                // The second search must not duplicate devices from the first, so ids 1 and 2
                // appear once each in DeviceManager and in the list.
                Assert.Equal(new byte[] { 1, 2 }, DeviceManager.Instance.Devices.Select(d => d.ID).OrderBy(id => id));
                Assert.Equal(2, DeviceList.Items.Count);
                Assert.True(m_form.GoOnline(drive));
                DriveControlDs402 control = DriveControlDs402.GetDriveControl(drive);
                // Each state change is waited for, because it only shows up once the drive reports
                // it back.
                WaitFor(() => control.CurrentState == DriveStates.SwitchOnDisabled);
                Assert.True(control.TransitionToState(DriveStates.ReadyToSwitchOn));
                WaitFor(() => control.CurrentState == DriveStates.ReadyToSwitchOn);
                Assert.Same(DriveStates.ReadyToSwitchOn, control.CurrentState);
            }
            finally
            {
                BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = false;
            }
        }

        [Fact]
        public void ARefusedFieldbusLeavesTheConnectionAsItWas()
        {
            List<Device> found = ConnectAndSearch();
            string network = BusManager.Instance.CurrentNetName;

            // The DDComBus selection is refused. The asserts below check that bus type, online
            // state, network and device list all stay as they were.
            m_form.SelectBusType(enumBusType.DDComBus);

            Assert.Equal(enumBusType.EtherCATBus, BusManager.Instance.CurrentBusType);
            Assert.Equal(OnlineState.online, BusManager.Instance.OnlineState);
            Assert.Equal(network, BusManager.Instance.Networks.Single().NetName);
            Assert.Equal(found.Count, DeviceList.Items.Count);
        }

        [Fact]
        public void ThePdoMappingUpdateReconnectsToTheConnectedNetwork()
        {
            Device drive = OnlineDrive();

            // Updating the PDO mapping reconnects the bus. The drive must come back online on the
            // same network.
            BusManager.Instance.BusConfig.EtherCatConfig.UpdatePdoMapping();

            Assert.Equal(OnlineState.online, BusManager.Instance.OnlineState);
            Assert.Equal(OnlineState.online, DeviceManager.Instance.DeviceOnlineState(drive));
        }

        [Fact]
        public void OnCanTheFirmwareUpdateIsUnavailable()
        {
            ConnectAndSearch(enumBusType.CanBus);

            string message;
            // StateSupportsFirmwareDownload returns false on CAN and gives the reason in message.
            Assert.False(BusManager.Instance.StateSupportsFirmwareDownload(out message));
        }

        [Fact]
        public void GuideValueManagementOpensOnCan()
        {
            ConnectAndSearch(enumBusType.CanBus);

            Assert.NotNull(ExtensionEnvironment.Instance.LoadAndShowExtension(EncoderSimulationFactory.Instance.GuideValueManagementExtensionType, null));
        }

        [Fact]
        public void AnOfflineDeviceIsCreatedFromItsDescription()
        {
            // The types are read first so the firmware's application type 0x320 can be resolved to
            // a device type.
            DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
            FirmwareVersion firmware = new FirmwareVersion(1) { ApplicationTypeCode = 0x320 };

            // Node id 7 is not on the simulated network, so the device can only come from its
            // description.
            Device device = m_form.AddOfflineDevice(firmware, 7);

            Assert.Equal(enumDeviceType.Drive, device.DeviceType);
            Assert.Contains(device, DeviceManager.Instance.Devices);
            Assert.Contains(DeviceList.Items.Cast<ListViewItem>(), i => i.Tag == device);
        }

        [Fact]
        public void TheDeviceEnvironmentListsTheDevicesToolsAndOpensThem()
        {
            Device drive = OnlineDrive();

            ExtensionForm environment = m_form.OpenDeviceEnvironment(drive);
            TreeView tools = environment.Controls.OfType<TreeView>().Single();
            // The tree has group nodes at the top level and tool nodes beneath them, so the two
            // levels are flattened.
            List<TreeNode> toolNodes = tools.Nodes.Cast<TreeNode>().SelectMany(group => group.Nodes.Cast<TreeNode>()).ToList();

            // The listed tools are exactly the extensions marked for the device environment that
            // support the drive's firmware, compared by name.
            Assert.Equal(ExtensionEnvironment.Instance.Extensions.Where(ext => ext.ShowInDeviceEnvironment && ext.SupportsFirmware(drive.FirmwareVersion)).Select(ext => ext.Name).OrderBy(n => n),
                         toolNodes.Select(node => node.Text).OrderBy(n => n));
            Assert.NotEmpty(toolNodes);

            ExtensionForm tool = ((DeviceEnvironment.DeviceEnvironment)environment).OpenTool(toolNodes[0]);
            Assert.Same(drive, tool.Device);
            // Opening the environment for the same drive again returns the same form.
            Assert.Same(environment, m_form.OpenDeviceEnvironment(drive));
        }

        [Fact]
        public void AWatchlistEntryLogsItsValuesToAFile()
        {
            Device drive = OnlineDrive();
            int interval = Settings.Default.WatchlistInterval;
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // A 50 ms interval means the 400 ms run below should yield at least two data lines.
            // The original interval is restored in the finally block.
            Settings.Default.WatchlistInterval = 50;
            try
            {
                // The parameter is picked in the drive's parameter list, which puts it on the watchlist.
                ParameterList list = (ParameterList)ExtensionEnvironment.Instance.LoadAndShowExtension(
                    ExtensionEnvironment.Instance.Extensions.Single(t => t.RuntimeType == typeof(ParameterList)), drive);
                // The row is chosen by its Tag's multiplexer, index 0x1000, and made current, so
                // the watch button acts on that entry.
                list.Grid.CurrentCell = list.Grid.Rows.Cast<DataGridViewRow>().Single(r => ((ODEBasic)r.Tag).Multiplexer.Equals(new ODMultiplexer(0x1000))).Cells[0];
                ODEBasic deviceType = (ODEBasic)list.Grid.CurrentRow.Tag;
                Click(list, "watchToolStripButton_Click");

                WatchlistLogger logger = m_form.StartLogging(file);
                Assert.True(logger.IsRunning);
                Thread.Sleep(400);
                logger.EndLogging();
                // EndLogging may return before the logger stops, so the test waits before reading
                // the file.
                WaitFor(() => !logger.IsRunning);

                string[] lines = File.ReadAllLines(file);
                Assert.Contains(lines, line => line.StartsWith("Drive; 1; 0; 1000; 0;"));
                // Data lines start right after the header line beginning with "Timestamp;".
                // FindIndex returns -1 when the header is missing, which makes this 0.
                int data = Array.FindIndex(lines, line => line.StartsWith("Timestamp;")) + 1;
                Assert.True(lines.Length - data >= 2);
                // Every non-empty data line must end with the entry's current value followed by a
                // semicolon.
                Assert.All(lines.Skip(data).Where(line => line.Length > 0), line => Assert.EndsWith(";" + deviceType.ValueObj + ";", line));
            }
            finally
            {
                Settings.Default.WatchlistInterval = interval;
                File.Delete(file);
            }
        }

        [Fact]
        public void TheNmtBroadcastChangesTheStateOfEveryNode()
        {
            ConnectAndSearch(enumBusType.CanBus);
            ExtensionForm broadcast = ExtensionEnvironment.Instance.LoadAndShowExtension(NMTBroadcastFactory.Instance.NMTBroadcastExtensionType, null);
            SimNetwork network = SimNetwork.ForBus("can");

            Click(broadcast, "btn_start_Click");
            // The start broadcast must put every simulated CAN node into Operational, and stop
            // must then put every node into Stopped.
            WaitFor(() => network.Nodes.All(n => n.State == SimNmtState.Operational));
            Assert.All(network.Nodes, n => Assert.Equal(SimNmtState.Operational, n.State));

            Click(broadcast, "btn_stop_Click");
            WaitFor(() => network.Nodes.All(n => n.State == SimNmtState.Stopped));
            Assert.All(network.Nodes, n => Assert.Equal(SimNmtState.Stopped, n.State));
        }

        [Fact]
        public void TheOperatingHoursBroadcastListsTheHoursTheDeviceCounts()
        {
            OnlineDrive();
            ExtensionForm broadcast = ExtensionEnvironment.Instance.LoadAndShowExtension(OperatingHoursBroadcastFactory.Instance.OperatingHoursBroadcastExtensionType, null);
            ListView list = broadcast.Controls.OfType<ListView>().Single();

            // The read is done twice. The second result must differ from the first, which shows
            // the hours are counted on the device.
            Click(broadcast, "btn_read_Click");
            WaitFor(() => list.Items.Count > 0);
            string first = list.Items.Cast<ListViewItem>().Single().SubItems[1].Text;
            Click(broadcast, "btn_read_Click");
            WaitFor(() => list.Items.Count > 0);

            Assert.EndsWith(" h", first);
            Assert.NotEqual(first, list.Items.Cast<ListViewItem>().Single().SubItems[1].Text);
        }

        [Fact]
        public void CanIdAssignmentGivesADriveTheNewIdThatASearchFinds()
        {
            ConnectAndSearch(enumBusType.CanBus);
            List<Form> answers = new List<Form>();
            // The message box that reports the assignment's result is closed as soon as it shows,
            // and recorded in answers.
            System.Windows.Forms.Timer closer = CloseWhenShown(answers, "MessageBoxForm");
            using (IdAssignmentForm assignment = new IdAssignmentForm())
            {
                assignment.Show(m_form);
                // The new id is set to 5 before the assignment starts.
                ExtensionSet500Tests.Field<NumericUpDown>(assignment, "nu_newId").Value = 5;
                Click(assignment, "btn_startAssignment_Click");
                WaitFor(() => answers.Count > 0);
                closer.Stop();
                assignment.Close();
            }

            Assert.Single(answers);
            // Node 1 took id 5, so a fresh search finds ids 2 and 5.
            Assert.Equal(new byte[] { 2, 5 }, m_form.SearchDevices().Select(d => d.ID).OrderBy(id => id));
        }

        [Fact]
        public void TheCurveDownloadBroadcastSendsATrjCurveToTheOnlineDrives()
        {
            foreach (Device drive in ConnectAndSearch(enumBusType.CanBus))
                { Assert.True(m_form.GoOnline(drive)); }
            ExtensionForm broadcast = ExtensionEnvironment.Instance.LoadAndShowExtension(CurveDownloadBroadcastFactory.Instance.ISDCurveDownloadBroadcastExtensionType, null);
            string trj = TestData("updown.trj");
            // OpenTrjFile returns whether the curve file was loaded.
            Assert.True((bool)broadcast.GetType().GetMethod("OpenTrjFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(broadcast, new object[] { trj }));

            // The broadcast asks for confirmation first.
            System.Windows.Forms.Timer confirm = new System.Windows.Forms.Timer { Interval = 50 };
            // Setting DialogResult on the confirmation box closes it with Yes, so the click
            // handler below can continue past its question.
            confirm.Tick += (sender, e) =>
            {
                Form question = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (question != null)
                {
                    confirm.Stop();
                    question.DialogResult = DialogResult.Yes;
                }
            };
            confirm.Start();
            Click(broadcast, "btn_broadcastDownload_Click");
            // Click returns only after the handler has finished, so the timer can be stopped here.
            confirm.Stop();

            byte[] expected = TrjParser.Parse(trj).GetBytes();
            foreach (SimNode node in SimNetwork.ForBus("can").Nodes)
            {
                byte[] stored;
                Assert.True(node.GetFile("DSP/fs/Curve.bin", out stored));
                // Only the leading bytes are compared, because the stored file may be longer than
                // the parsed curve.
                Assert.Equal(expected, stored.Take(expected.Length));
            }
        }

        private static string TestData(string name, [CallerFilePath] string sourceFile = "")
        {
            // CallerFilePath fills in this source file's path at compile time, so the data is
            // found next to the test sources rather than in the output folder.
            return Path.Combine(Path.GetDirectoryName(sourceFile), "Data", "DriveControl", name);
        }

        [Fact]
        public void TheOptionsDialogSavesASetting()
        {
            int bufferSize = Settings.Default.OutputBufferSize;
            // The new value always differs from the current one: 1000 when the current value is
            // 2000, otherwise 2000.
            int newSize = bufferSize == 2000 ? 1000 : 2000;
            try
            {
                using (OptionsForm options = new OptionsForm())
                {
                    options.Show();
                    NumericUpDown size = options.Controls.Find("nu_maxOutputSize", true).OfType<NumericUpDown>().Single();
                    size.Value = newSize;
                    Click(options, "btnOk_Click");
                }

                // Reload re-reads the saved settings, so the check passes only if OK saved the new
                // value.
                Settings.Default.Reload();
                Assert.Equal(newSize, Settings.Default.OutputBufferSize);
            }
            finally
            {
                // The original size is put back and saved so later runs start from it.
                Settings.Default.OutputBufferSize = bufferSize;
                Settings.Default.Save();
            }
        }

        [Fact]
        public void AnEmergencyOfADeviceOpensTheEmergencyDialog()
        {
            Device drive = OnlineDrive();
            List<EmergencyDialog> shown = new List<EmergencyDialog>();
            // The closer is started before the emergency arrives, so it catches the dialog as soon
            // as it shows.
            System.Windows.Forms.Timer closer = CloseWhenShown(shown);

            drive.ReceiveEmergency(0x8611);
            WaitFor(() => shown.Count > 0);
            closer.Stop();

            EmergencyDialog dialog = shown.Single();
            Assert.Same(drive, dialog.Device);
            Assert.Equal(0x8611u, dialog.ErrorCode);
            // The dialog's title shows the code in hex.
            Assert.Contains("0x8611", dialog.Text);
        }

        [Fact]
        public void ACanDeviceThatComesUpWithAnErrorOpensTheEmergencyDialog()
        {
            Device drive = ConnectAndSearch(enumBusType.CanBus).Single(d => d.ID == 1);
            Assert.True(m_form.GoOnline(drive));
            List<EmergencyDialog> shown = new List<EmergencyDialog>();
            System.Windows.Forms.Timer closer = CloseWhenShown(shown);
            // The setting makes the simulated node 1 report error 0x2310 when it comes up. The
            // finally block clears it so later tests see no error.
            Environment.SetEnvironmentVariable(SimErrorHistory.ErrorsSettingName, "1:0x2310");
            try
            {
                ExtensionForm broadcast = ExtensionEnvironment.Instance.LoadAndShowExtension(NMTBroadcastFactory.Instance.NMTBroadcastExtensionType, null);
                // A node reset restarts the CAN node, which then comes up with that error and
                // opens the dialog.
                Click(broadcast, "btn_resetNode_Click");
                WaitFor(() => shown.Count > 0);
            }
            finally
            {
                Environment.SetEnvironmentVariable(SimErrorHistory.ErrorsSettingName, null);
                closer.Stop();
            }

            Assert.Same(drive, shown.Single().Device);
            Assert.Equal(0x2310u, shown.Single().ErrorCode);
        }

        [Fact]
        public void TheDeviceInformationOfAnEtherCatDeviceOpens()
        {
            Device drive = OnlineDrive();
            List<DeviceInfo500Ecat> shown = new List<DeviceInfo500Ecat>();
            // The closer is started before ShowDeviceInfo so it can close the window even if the
            // call does not return until the window closes.
            System.Windows.Forms.Timer closer = CloseWhenShown(shown);

            m_form.ShowDeviceInfo(drive);
            closer.Stop();

            Assert.Single(shown);
        }
    }
}
