/*
 * Drives the ExtensionSet1 plug-in tools against a simulated drive at node 1 and PSM at node 2.
 * xUnit builds a fresh class instance for each test, so the constructor connects the EtherCAT
 * network and takes both devices online and Dispose takes them offline and disconnects again. Each
 * tool is made by the plug-in's factory through Create, and its private event handlers and fields
 * are reached by reflection through Invoke and Field, as a click would reach them. WaitFor pumps
 * the Windows message loop while polling, which lets results posted back to the UI thread arrive,
 * and several tests use a WinForms timer to close or confirm modal dialogs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dorrevia.Common.ConfigurationParameter.ConfigParam;
using Dorrevia.Stubs.Simulation;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ExtensionSet1;
using Ionic.Zip;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// The ExtensionSet1 tools, created through the plug-in's factory for a simulated drive (node 1)
    /// and PSM (node 2) on the EtherCAT stand-in.
    /// </summary>
    [Collection("BusManager")]
    public class ExtensionSet1Tests : IDisposable
    {
        /// <summary>
        /// Both devices are found once per test by the constructor and released in Dispose.
        /// </summary>
        private readonly Device m_Drive;
        private readonly Device m_Psm;
        /// <summary>
        /// The simulated EtherCAT network, used to set and read object values directly on the
        /// nodes.
        /// </summary>
        private readonly SimNetwork m_Network;

        /// <summary>
        /// The static constructor runs once for the class: it loads the application folder and the
        /// device application and software types before any instance connects.
        /// </summary>
        static ExtensionSet1Tests()
        {
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(ExtensionSet1Tests).Assembly.CodeBase).LocalPath));
            DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
        }

        /// <summary>
        /// xUnit calls this before every test, so every test starts from a freshly reloaded
        /// simulated network.
        /// </summary>
        public ExtensionSet1Tests()
        {
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, "drive:1,psm:2");
            SimNetwork.Reload();
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.CurrentBusType = enumBusType.EtherCATBus;
            Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
            m_Network = SimNetwork.ForBus("ethercat");

            // The search covers nodes 1 to 2 and must find exactly one device with each id.
            var found = BusManager.Instance.SearchForConnectedDevices(1, 2, false);
            m_Drive = found.Single(d => d.ID == 1);
            m_Psm = found.Single(d => d.ID == 2);
            foreach (Device device in found)
            {
                DeviceManager.Instance.Add(device);
                Assert.True(DeviceManager.Instance.TryGoOnline(device, false));
            }
        }

        /// <summary>
        /// Devices go offline before removal, and the network is disconnected last so the next test
        /// can reconnect.
        /// </summary>
        public void Dispose()
        {
            foreach (Device device in new[] { m_Drive, m_Psm })
            {
                DeviceManager.Instance.TryGoOffline(device);
                DeviceManager.Instance.Remove(device);
            }
            BusManager.Instance.DisconnectFromNet();
        }

        /// <summary>
        /// The tool is chosen by its runtime type among the factory's extension types, and the form
        /// must be bound to the device it was created for.
        /// </summary>
        private static T Create<T>(Device device) where T : ExtensionForm
        {
            IExtensionFactory factory = Dorrevia.Toolbox.ExtensionSet1.ExtensionFactory.Instance;
            FormExtensionType type = factory.ExtensionTypes.Single(t => t.RuntimeType == typeof(T));
            T form = (T)factory.CreateInstance(type, device);
            Assert.NotNull(form);
            Assert.Same(device, form.Device);
            return form;
        }

        /// <summary>
        /// Only instance methods that are not public are looked up, so handler names must match
        /// exactly; a wrong name fails with a null reference instead of an assertion.
        /// </summary>
        private static void Invoke(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Application.DoEvents keeps the message loop running, so work the tools post back to the
        /// UI thread completes while the test waits; after five seconds the last check's result is
        /// returned.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return condition();
        }

        private uint SimValue(byte node, ushort index, byte sub)
        {
            byte[] data;
            Assert.Equal(0u, m_Network.GetNode(node).ReadObject(index, sub, out data));
            // Four zero bytes are appended so objects shorter than four bytes still convert, read
            // as a little-endian unsigned value.
            return BitConverter.ToUInt32(data.Concat(new byte[4]).ToArray(), 0);
        }

        [Fact]
        public void FactoryOffersEveryToolOnlyForFittingDevices()
        {
            IExtensionFactory factory = Dorrevia.Toolbox.ExtensionSet1.ExtensionFactory.Instance;

            // The factory offers eight tools, and its motor database type is the same object it
            // returns from its list.
            Assert.Equal(8, factory.ExtensionTypes.Count());
            Assert.Same(((Dorrevia.Toolbox.ExtensionSet1.ExtensionFactory)factory).MotorDataBankExtensionType,
                        factory.ExtensionTypes.Single(t => t.RuntimeType == typeof(MotorDatabaseSubtool)));
            FormExtensionType setUnits = factory.ExtensionTypes.Single(t => t.RuntimeType == typeof(SetUnitsSubtool));
            // The factory returns null instead of a form when the tool does not fit the device,
            // here the unit settings for a PSM.
            Assert.Null(factory.CreateInstance(setUnits, m_Psm));
        }

        [Fact]
        public void NmtToolStopsTheNode()
        {
            NMTSubTool tool = Create<NMTSubTool>(m_Drive);

            Invoke(tool, "btnStopAll_Click", tool, EventArgs.Empty);

            // After the stop command the simulated node reports safe operational.
            Assert.Equal(SimNmtState.SafeOperational, m_Network.GetNode(1).State);
            tool.Dispose();
        }

        [Fact]
        public void SetUnitsWritesTheFactorObjects()
        {
            SetUnitsSubtool tool = Create<SetUnitsSubtool>(m_Drive);
            // Private fields are set directly; the handler then writes their values to the drive.
            Field<NumericUpDown>(tool, "nu_velNum").Value = 7;
            Field<NumericUpDown>(tool, "nu_accDiv").Value = 3;

            Invoke(tool, "btnOk_Click", tool, EventArgs.Empty);

            // The velocity numerator reaches 0x6096 sub 1 and the acceleration divisor reaches
            // 0x6097 sub 2 asynchronously, hence the wait.
            Assert.True(WaitFor(() => SimValue(1, 0x6096, 1) == 7 && SimValue(1, 0x6097, 2) == 3));
        }

        [Fact]
        public void ErrorHistoryShowsTheRecordsOfThePsm()
        {
            // Two 12-byte PSM records (code, time stamp, three temperatures, reserved), then the end mark.
            byte[] log = new byte[] { 0x10, 0x23, 0, 0, 100, 0, 0, 0, 40, 35, 30, 0,
                                      0x20, 0x32, 0, 0, 200, 0, 0, 0, 41, 36, 31, 0,
                                      0xFF, 0xFF, 0xFF, 0xFF, 0, 0, 0, 0, 0, 0, 0, 0 };
            // Records are little-endian: the first has code bytes 0x10, 0x23 for 0x2310 and time
            // stamp 100, the second code 0x3220 and time stamp 200.
            m_Network.GetNode(2).SetValue(0x2017, 0, log);
            GetErrorHistory tool = Create<GetErrorHistory>(m_Psm);
            // Reading Handle creates the window handle, which the tool needs before results can be
            // posted back to its UI thread.
            IntPtr handle = tool.Handle;
            DataGridView grid = Field<DataGridView>(tool, "dataGridView1");

            Invoke(tool, "readOutToolStripButton_Click", tool, EventArgs.Empty);

            Assert.True(WaitFor(() => grid.Rows.Count == 2));
            // The grid lists the newest record first: row 0 is the second record with time stamp
            // 200, code 0x3220 and third temperature 31 in column 5.
            Assert.Equal("200", grid.Rows[0].Cells[0].Value);
            Assert.Equal("0x3220", grid.Rows[0].Cells[1].Value);
            Assert.Equal("31", grid.Rows[0].Cells[5].Value);
            tool.Dispose();
        }

        [Fact]
        public void ErrorHistorySavesTheRecordsAsALog()
        {
            m_Network.GetNode(2).SetValue(0x2017, 0, new byte[] { 0x10, 0x23, 0, 0, 100, 0, 0, 0, 40, 35, 30, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0, 0, 0, 0, 0, 0, 0, 0 });
            GetErrorHistory tool = Create<GetErrorHistory>(m_Psm);
            IntPtr handle = tool.Handle;
            Invoke(tool, "readOutToolStripButton_Click", tool, EventArgs.Empty);
            Assert.True(WaitFor(() => Field<DataGridView>(tool, "dataGridView1").Rows.Count == 1));
            // A fixed name in the temporary folder; deleting it first makes sure the lines read
            // below come from this save.
            string log = Path.Combine(Path.GetTempPath(), "ExtensionSet1ErrorHistory.log");
            File.Delete(log);
            // The save dialog gets the file name typed in and is confirmed as soon as it is up.
            Timer confirm = new Timer { Interval = 200 };
            // A WinForms timer ticks on the UI thread, also while the modal save dialog runs its
            // own message loop, so it can fill in and confirm the dialog.
            confirm.Tick += (s, e) =>
            {
                // The dialog is found as the modal form with an accept button, and the name box as
                // the combo box whose suggested name begins with ErrorHistory_.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.AcceptButton != null);
                ComboBox name = dialog == null ? null : Descendants(dialog).OfType<ComboBox>().FirstOrDefault(c => c.Text.StartsWith("ErrorHistory_"));
                if (name != null)
                {
                    confirm.Stop();
                    name.Text = log;
                    dialog.AcceptButton.PerformClick();
                }
            };
            confirm.Start();

            // The handler returns only after the dialog closes and the file has been written.
            Invoke(tool, "saveToolStripButton_Click", tool, EventArgs.Empty);

            string[] lines = File.ReadAllLines(log);
            Assert.StartsWith("Error History Log for PSM with ID 2", lines[0]);
            Assert.StartsWith("Timestamp;   Error Code;   Error Text;   Temp Power Card [°C];   Temp Control Card [°C];   Temp Rectifier [°C]", lines[2]);
            // Record line: time stamp 100, code 0x2310 from the bytes above, then the three
            // temperatures 40, 35 and 30 after the error text.
            Assert.StartsWith("100;   0x2310;   ", lines[3]);
            Assert.EndsWith(";   40;   35;   30;   ", lines[3]);
            File.Delete(log);
            tool.Dispose();
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control parent)
        {
            // Recurses through nested controls, since the file name box sits inside child
            // containers of the dialog.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        [Fact]
        public void FirmwareDownloadRefusesAnImageOfAnotherDeviceType()
        {
            string zip = Path.Combine(Path.GetTempPath(), "ExtensionSet1PsmFirmware.zip");
            using (ZipFile file = new ZipFile())
            {
                // The package names its application type and target id as 0x620, which the
                // download tool for the drive refuses.
                file.AddEntry("DSP/fs/version.xml", "<Version><Package><AppType>0x620</AppType><Major>1</Major><Minor>2</Minor><Patch>0</Patch></Package></Version>");
                file.AddEntry("!targetid", "0x620");
                file.Save(zip);
            }
            FirmwareDownloadTool tool = Create<FirmwareDownloadTool>(m_Drive);
            IntPtr handle = tool.Handle;
            // The refusal is shown in a message box; it is closed as soon as it is up.
            Timer closer = new Timer { Interval = 200 };
            // Closes every modal form except the tool itself, which dismisses the refusal message
            // box so OpenFile can return.
            closer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f != tool).ToList())
                    form.Close();
            };
            closer.Start();

            Invoke(tool, "OpenFile", zip);

            closer.Stop();
            // After the refusal the tool keeps no image loaded.
            Assert.Null(Field<object>(tool, "m_loadedImage"));
            File.Delete(zip);
            tool.Dispose();
        }

        [Fact]
        public void BackupPageReportsABackupFolderItCannotCreateAndGivesTheCursorBack()
        {
            // A file where the backup folder should be: the page's folder cannot be created under it.
            string file = Path.GetTempFileName();
            // The setting is global, so the old value is kept and restored in finally for later
            // tests.
            string folder = Dorrevia.Toolbox.DeviceBackup.Settings.Default.DefaultBackupFolder;
            Dorrevia.Toolbox.DeviceBackup.Settings.Default.DefaultBackupFolder = file;
            // The page is created after the setting changes so it picks up the file path as its
            // backup folder.
            var page = new Dorrevia.Toolbox.ExtensionSet1.DeviceBackup.BackupUI(m_Drive);
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    form.Close();
            };
            closer.Start();
            try
            {
                Invoke(page, "btn_Backup_Click", page, EventArgs.Empty);

                // Once the error has been shown and closed, the page must have set its cursor back
                // to the default.
                Assert.True(WaitFor(() => page.Cursor == Cursors.Default));
            }
            finally
            {
                closer.Stop();
                Dorrevia.Toolbox.DeviceBackup.Settings.Default.DefaultBackupFolder = folder;
                File.Delete(file);
                page.Dispose();
            }
        }

        [Fact]
        public void ParameterListWritesAValue()
        {
            ParameterList tool = Create<ParameterList>(m_Drive);
            // The row is found by the ODEBasic in its tag whose multiplexer is object 0x6081.
            int row = tool.Grid.Rows.Cast<DataGridViewRow>().Single(r => ((ODEBasic)r.Tag).Multiplexer.Equals(new ODMultiplexer(0x6081))).Index;

            Assert.Equal(0u, tool.WriteValue(row, "1234"));
            Assert.Equal(1234u, SimValue(1, 0x6081, 0));
            // A value that does not parse as a number gives a nonzero result code.
            Assert.NotEqual(0u, tool.WriteValue(row, "fast"));
            tool.Dispose();
        }

        [Fact]
        public void MotorDatabaseListsThePredefinedMotors()
        {
            MotorDatabaseSubtool tool = Create<MotorDatabaseSubtool>(m_Drive);

            // Tree node keys form a slash-separated path ending in a slash; true searches every
            // level.
            TreeNode[] motors = tool.Tree.Nodes.Find("Predefined motors/Servo motors/Servo 1.5 Nm/", true);
            // Motor entries are tagged "entry", telling them apart from categories.
            Assert.Equal("entry", Assert.Single(motors).Tag);
            tool.Dispose();
        }

        [Fact]
        public void MotorPastedIntoAUserCategoryIsSavedAndListedAgain()
        {
            MotorDatabaseSubtool tool = Create<MotorDatabaseSubtool>(m_Drive);
            // A fresh file under a unique name holds one empty user category, so the test starts
            // from a known user database.
            tool.UserDatabasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            File.WriteAllText(tool.UserDatabasePath, "<MotorDatabase><Category Name=\"Mine\" /></MotorDatabase>");
            tool.LoadDatabases();
            TreeNode motor = tool.Tree.Nodes.Find("Predefined motors/Servo motors/Servo 1.5 Nm/", true).Single();
            tool.Tree.SelectedNode = motor;
            Invoke(tool, "copyToolStripButton_Click", tool, EventArgs.Empty);
            // Pasting needs a category selected as target; the copied motor goes into Mine.
            tool.Tree.SelectedNode = tool.Tree.Nodes.Find("User defined motors/Mine/", true).Single();

            Invoke(tool, "pasteToolStripButton_Click", tool, EventArgs.Empty);
            Invoke(tool, "saveToolStripButton_Click", tool, EventArgs.Empty);
            // Reloading reads the user database from disk, so the motor is found only if the save
            // wrote it.
            tool.LoadDatabases();

            // The pasted motor must show the same tooltip as the predefined motor it was copied
            // from.
            Assert.Equal(motor.ToolTipText, tool.Tree.Nodes.Find("User defined motors/Mine/Servo 1.5 Nm/", true).Single().ToolTipText);
            File.Delete(tool.UserDatabasePath);
            tool.Dispose();
        }

        [Fact]
        public void ErrorHistoryButtonsDrawBlankPlaceholders()
        {
            GetErrorHistory tool = Create<GetErrorHistory>(m_Psm);

            // A pixel with alpha 0 at the centre of each button image means the image is
            // transparent there.
            foreach (string button in new[] { "readOutToolStripButton", "ClearErrorsToolStripButton", "saveToolStripButton" })
                Assert.Equal(0, ((System.Drawing.Bitmap)Field<ToolStripButton>(tool, button).Image).GetPixel(8, 8).A);
            tool.Dispose();
        }

        [Fact]
        public async Task ConfigurationEditorReadsChangesAndWritesAParameterOfAFreshDrive()
        {
            ConfigParamEditorUI tool = Create<ConfigParamEditorUI>(m_Drive);

            // An empty string means no error; a fresh drive reports a maximum current of 10.
            Assert.Equal(string.Empty, await tool.ReadFromDevice());
            Assert.Equal("10", tool.Editor.ConfigParameter.GetParameterValue("Limits/MaxCurrent"));
            ParamConfigurationProperty property;
            Assert.True(tool.Editor.TryGetProperty("Limits/MaxCurrent", out property));
            property.Value = "12.5";
            // Marking the property Dirty is what selects it for WriteToDevice.
            property.ValueState = ParamConfigurationValueState.Dirty;
            Assert.Equal(string.Empty, await tool.WriteToDevice());

            // Reading again after the write must give back the value written, 12.5.
            Assert.Equal(string.Empty, await tool.ReadFromDevice());
            Assert.Equal("12.5", tool.Editor.ConfigParameter.GetParameterValue("Limits/MaxCurrent"));
            tool.Dispose();
        }

        [Fact]
        public async Task ConfigurationEditorShowsAnOnParameterReadFromTheDriveAsUnchanged()
        {
            ConfigParamEditorUI tool = Create<ConfigParamEditorUI>(m_Drive);
            Assert.Equal(string.Empty, await tool.ReadFromDevice());
            ParamConfigurationProperty brake;
            Assert.True(tool.Editor.TryGetProperty("Motor/Brake", out brake));
            brake.Value = "1";
            brake.ValueState = ParamConfigurationValueState.Dirty;
            Assert.Equal(string.Empty, await tool.WriteToDevice());
            Assert.Equal(string.Empty, await tool.ReadFromDevice());

            // Showing the form and selecting the Motor tab make that page's controls exist so
            // their displayed values can be checked.
            tool.Show();
            TabControl tabs = Field<TabControl>(tool, "tabControl1");
            tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(page => page.Text == "Motor");

            // The control is found by the parameter path as its name, and the wait lets the shown
            // value catch up to 1.
            Assert.True(WaitFor(() => ((Dorrevia.Toolbox.ExtensionSet1.ConfigParamControls.ConfigParamPropertyControl)tabs.Controls.Find("Motor/Brake", true).Single()).ParameterValue == "1"));
            Assert.True(tool.Editor.TryGetProperty("Motor/Brake", out brake));
            // A value read from the drive, even one written earlier, must not count as a pending
            // change.
            Assert.NotEqual(ParamConfigurationValueState.Dirty, brake.ValueState);
            tool.Dispose();
        }
    }
}
