/*
 * Checks the Scope's trace handling on drives built from the program's Config folder. TraceIO
 * writes trace files with their settings, samples and devices and reads them back, and malformed
 * files are refused. One test searches node 1 on the simulated EtherCAT network and traces live
 * objects. TraceSync refuses settings with no signals or too many samples. A second class opens
 * saved files through the Scope's command-line loader in a shown MainForm and round-trips
 * multi-device scope settings. Both classes work on the shared DeviceManager and BusManager
 * singletons, so each sits in an xUnit collection whose tests do not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, which keeps the BusManager
    /// connection from being shared by parallel tests.
    /// </summary>
    [Collection("BusManager")]
    public class ScopeTests
    {
        /// <summary>
        /// Signal ids used with GetDescriptor; the hand-written file below uses 6317056, which is
        /// 0x606400, the actual position.
        /// </summary>
        internal const uint PositionActual = 0x606400;
        internal const uint VelocityActual = 0x606C00;

        /// <summary>
        /// Builds a drive without bus or baud rate, firmware 1.0.0 with application type 0x310,
        /// from the Config folder next to the test assembly, and loads its signal descriptors so
        /// GetDescriptor works without going online.
        /// </summary>
        private static Device CreateOfflineDrive(byte id)
        {
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(ScopeTests).Assembly.CodeBase).LocalPath));
            FirmwareVersion firmware = new FirmwareVersion(1, 0, 0) { ApplicationTypeCode = 0x310 };
            Device device = Device.CreateDevice(enumBaudrate.NONE, firmware, id, "firmware_drive",
                Path.Combine(MainForm.ApplicationFolder, "Config"), false);
            TraceControl.GetTraceControl(device).LoadSignalDescriptors();
            return device;
        }

        /// <summary>
        /// Only a unique path in the temp folder; the file is created when a test writes it.
        /// </summary>
        private static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
        }

        [Fact]
        public void IsdtrcFileRoundTripKeepsSettingsDataAndDevice()
        {
            Device device = CreateOfflineDrive(3);
            TraceControl traceControl = TraceControl.GetTraceControl(device);
            TraceSettings settings = new TraceSettings
            {
                SampleCount = 3,
                Prescaler = 2,
                TaskLevel = TaskLevel.Fast,
                TriggeringEnabled = true,
                TriggerSlope = TriggerSlope.Falling,
                TriggerLevel = 1.5,
                PreTriggerCount = 1,
                TriggerVarId = PositionActual,
                Device = device
            };
            settings.AddSignalDescriptor(traceControl.GetDescriptor(PositionActual));
            settings.AddSignalDescriptor(traceControl.GetDescriptor(VelocityActual));
            TraceData data = new TraceData { Comment = "run 1" };
            // Two sample arrays, one per signal in the order they were added, three values each to
            // match SampleCount; the trace number 0 is read back as ScaledValues[0].
            data.AddTrace(settings, new List<double[]> { new[] { 1.0, 2.0, 3.0 }, new[] { -4.5, 0.0, 7.25 } }, 0);
            // One timestamp; it comes back as FirstTriggerTimestamp.
            data.TimeStamps = new long[] { 131000000000000000L };
            string file = TempFile(".isdtrc");

            Assert.True(TraceIO.WriteXmlFile(file, settings, data));
            TraceData read;
            TraceSettings readSettings;
            // The read samples are keyed by the descriptors traceControl hands out, so
            // GetDescriptor finds them below.
            Assert.True(TraceIO.ReadXmlFile(file, traceControl, out read, out readSettings));

            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, read.ScaledValues[0][traceControl.GetDescriptor(PositionActual)]);
            Assert.Equal(new[] { -4.5, 0.0, 7.25 }, read.ScaledValues[0][traceControl.GetDescriptor(VelocityActual)]);
            // The signals come back in the order they were added.
            Assert.Equal(new[] { PositionActual, VelocityActual }, readSettings.Signals.Select(s => s.SignalId));
            Assert.Equal(TaskLevel.Fast, readSettings.TaskLevel);
            Assert.Equal(TriggerSlope.Falling, readSettings.TriggerSlope);
            Assert.True(readSettings.TriggeringEnabled);
            Assert.Equal(1, readSettings.PreTriggerCount);
            Assert.Equal(2, readSettings.Prescaler);
            Assert.Equal("run 1", read.Comment);
            Assert.Equal(131000000000000000L, read.FirstTriggerTimestamp);

            // The command-line loader finds the traced device in the same file.
            Dictionary<uint, byte> ids;
            Dictionary<uint, string> firmwares;
            Dictionary<uint, ushort> applicationTypes;
            // Reads only the Devices part of the file, keyed by the file's device keys; one traced
            // device gives one entry with id 3 and type 0x310.
            Assert.True(TraceIO.GetDevicesFromIsdProj(file, out ids, out firmwares, out applicationTypes));
            Assert.Equal((byte)3, ids.Single().Value);
            Assert.Equal((ushort)0x310, applicationTypes.Single().Value);
        }

        /// <summary>
        /// A trace of two signals of the simulated drive on the EtherCAT stand-in: the samples are
        /// the drive's own control word and the status word that follows it.
        /// </summary>
        [Fact]
        public void TraceRunRecordsTheDrivesOwnObjects()
        {
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(ScopeTests).Assembly.CodeBase).LocalPath));
            // The drive here comes from a search of node 1 on the simulated EtherCAT network, not
            // from CreateOfflineDrive.
            DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.CurrentBusType = enumBusType.EtherCATBus;
            Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
            Device drive = BusManager.Instance.SearchForConnectedDevices(1, 1, false).Single();
            DeviceManager.Instance.Add(drive);
            Assert.True(DeviceManager.Instance.TryGoOnline(drive, false));
            // The finally block takes the drive offline and disconnects even when an assertion
            // fails.
            try
            {
                // A result of 0 means the write succeeded; 0x0006 in object 0x6040 is what every
                // sample of descriptor 0x604000 must then show.
                Assert.Equal(0u, drive.WriteSync(new ODMultiplexer(0x6040), (ushort)0x0006));
                TraceControl traceControl = TraceControl.GetTraceControl(drive);
                // Polls for at most 200 × 25 ms = 5 s until the descriptors loaded after going
                // online are there.
                for (int i = 0; i < 200 && !traceControl.SignalDescriptorsLoaded; i++)
                    System.Threading.Thread.Sleep(25);
                traceControl.TraceSettings.SampleCount = 20;
                traceControl.TraceSettings.Prescaler = 1;
                traceControl.TraceSettings.TaskLevel = TaskLevel.Fast;
                traceControl.TraceSettings.AddSignalDescriptor(traceControl.GetDescriptor(0x604000));
                traceControl.TraceSettings.AddSignalDescriptor(traceControl.GetDescriptor(0x604100));

                TraceData data;
                // TraceSync returns only when the run has ended, so IsRunning is false afterwards.
                Assert.Equal(TraceResult.Success, traceControl.TraceSync(out data));

                ushort status;
                // The status word is read after the run; the test expects it unchanged during all
                // 20 samples.
                Assert.Equal(0u, drive.ReadSync(new ODMultiplexer(0x6041), out status));
                Assert.Equal(Enumerable.Repeat(6.0, 20), data.ScaledValues[0][traceControl.GetDescriptor(0x604000)]);
                Assert.Equal(Enumerable.Repeat((double)status, 20), data.ScaledValues[0][traceControl.GetDescriptor(0x604100)]);
                // No trigger was set up, and TriggerPointIndex is -1.
                Assert.Equal(-1, data.TriggerPointIndex);
                Assert.False(traceControl.IsRunning);
            }
            finally
            {
                DeviceManager.Instance.TryGoOffline(drive);
                BusManager.Instance.DisconnectFromNet();
            }
        }

        [Fact]
        public void TraceIsRefusedWithoutSignalsOrBeyondTheSampleMemory()
        {
            Device device = CreateOfflineDrive(7);
            TraceControl traceControl = TraceControl.GetTraceControl(device);
            TraceData data;
            // An empty signal list is refused before anything else, here on a drive that was never
            // online.
            Assert.Equal(TraceResult.NoSignals, traceControl.TraceSync(out data));

            traceControl.TraceSettings.AddSignalDescriptor(traceControl.GetDescriptor(PositionActual));
            traceControl.TraceSettings.AddSignalDescriptor(traceControl.GetDescriptor(VelocityActual));
            // Two channels share the 16000 samples of the drive's trace memory.
            traceControl.TraceSettings.SampleCount = 8001;
            // 2 × 8001 = 16002 samples exceed the 16000 of the trace memory.
            Assert.Equal(TraceResult.TooManySamples, traceControl.TraceSync(out data));
            // On refusal no trace data is handed out.
            Assert.Null(data);
        }

        [Fact]
        public void ChangingTheSignalsOfACopyLeavesTheDevicesTraceSettings()
        {
            Device device = CreateOfflineDrive(8);
            TraceControl traceControl = TraceControl.GetTraceControl(device);
            traceControl.TraceSettings.AddSignalDescriptor(traceControl.GetDescriptor(PositionActual));
            traceControl.TraceSettings.AddSignalDescriptor(traceControl.GetDescriptor(VelocityActual));

            // As the multi-device scope does when it builds its trace from the device's settings.
            TraceSettings copy = traceControl.TraceSettings.Copy();
            // Clearing the copy's signals must leave the device's own settings with both signals
            // and two channels.
            copy.RemoveAllSignalDescriptors();

            Assert.Equal(2, traceControl.TraceSettings.Signals.Count);
            Assert.Equal(2, traceControl.TraceSettings.ChannelCount);
        }

        [Fact]
        public void MultiDeviceTraceFileGivesEachSignalItsDevice()
        {
            Device first = CreateOfflineDrive(4);
            Device second = CreateOfflineDrive(5);
            TraceSettings settings = new TraceSettings { SampleCount = 2, Device = first };
            // Both signals have the same id 0x606400, so only Tag, set to the owning device, tells
            // them apart when the file is written and read.
            SignalDescriptor firstSignal = TraceControl.GetTraceControl(first).GetDescriptor(PositionActual).Clone();
            firstSignal.Tag = first;
            SignalDescriptor secondSignal = TraceControl.GetTraceControl(second).GetDescriptor(PositionActual).Clone();
            secondSignal.Tag = second;
            settings.AddSignalDescriptor(firstSignal);
            settings.AddSignalDescriptor(secondSignal);
            TraceData data = new TraceData();
            data.AddTrace(settings, new List<double[]> { new[] { 1.0, 2.0 }, new[] { 5.0, 6.0 } }, 0);
            string file = TempFile(".isdtrc");
            Assert.True(TraceIO.WriteXmlFile(file, settings, data));

            TraceData read;
            TraceSettings readSettings;
            // The test expects the file to number the first device as key 0 and the second as key
            // 1, matching this dictionary.
            Assert.True(TraceIO.ReadXmlFile(file, new Dictionary<uint, Device> { { 0, first }, { 1, second } }, out read, out readSettings));

            // Found by tag, since both read signals share one id.
            SignalDescriptor readSecond = readSettings.Signals.Single(s => s.Tag == second);
            Assert.Equal(new[] { 5.0, 6.0 }, read.ScaledValues[0][readSecond]);
            Assert.Equal(first, readSettings.Signals[0].Tag);
        }

        [Fact]
        public void MalformedTraceFilesAreRejected()
        {
            // Not XML at all: the command-line loader of the Scope declines it.
            string broken = TempFile(".isdtrc");
            // Cut off inside an attribute, so the text is not well-formed XML.
            File.WriteAllText(broken, "<ISD_Toolbox_Trace><Devices><Device key=");
            // Single asserts that the Scope's factory offers exactly one command-line loader.
            ICustomArgsLoader loader = ScopePrototype.ExtensionFactory.Instance.CustomArgumentsLoaders.Single();
            Assert.True(loader.SupportsArgument(broken));
            // The loader accepts the path, yet ProcessArgument returns false for content it cannot
            // read.
            Assert.False(loader.ProcessArgument(broken));

            // Well-formed, but a signal holds fewer samples than the settings say.
            Device device = CreateOfflineDrive(6);
            string shortData = TempFile(".isdtrc");
            // Device key 0 has id 6 like the drive above and application type 784, which is 0x310;
            // sampleCount is 3, but the signal 6317056 holds only the two samples 1 and 2.
            File.WriteAllText(shortData,
                "<ISD_Toolbox_Trace version=\"1\"><Devices><Device key=\"0\" id=\"6\" firmware=\"1.0.0\" applicationType=\"784\" /></Devices>" +
                "<TraceSettings sampleCount=\"3\" prescaler=\"1\" taskLevel=\"2\" triggeringEnabled=\"False\" triggerSlope=\"1\" triggerLevel=\"0\" " +
                "preTriggerCount=\"0\" triggerSignal=\"0\" multipleTraceCount=\"1\" pwmSwitchingFrequency=\"0\" />" +
                "<Trace number=\"0\"><Signal id=\"6317056\" device=\"0\">1 2</Signal></Trace></ISD_Toolbox_Trace>");
            TraceData data;
            TraceSettings settings;
            Assert.False(TraceIO.ReadXmlFile(shortData, TraceControl.GetTraceControl(device), out data, out settings));
            // A failed read leaves data null.
            Assert.Null(data);
        }
    }
    /// <summary>
    /// A trace file opened from the command line, as the program's start hands it to the Scope's
    /// loader: the Scope opens for the traced device and shows the file's data.
    /// </summary>
    [Collection("MainForm")]
    public class ScopeCommandLineTests
    {
        /// <summary>
        /// A drive of the given id, described by the program's Config, and a trace file of its
        /// actual position with the given samples.
        /// </summary>
        private static string WriteTraceFile(byte id, double[] positions, out Device device, out TraceControl traceControl)
        {
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(ScopeTests).Assembly.CodeBase).LocalPath));
            FirmwareVersion firmware = new FirmwareVersion(1, 0, 0) { ApplicationTypeCode = 0x310 };
            device = Device.CreateDevice(enumBaudrate.NONE, firmware, id, "firmware_drive",
                Path.Combine(MainForm.ApplicationFolder, "Config"), false);
            traceControl = TraceControl.GetTraceControl(device);
            traceControl.LoadSignalDescriptors();
            // The cast limits SampleCount to ushort; the tests pass three and two samples.
            TraceSettings settings = new TraceSettings { SampleCount = (ushort)positions.Length, Prescaler = 1, TaskLevel = TaskLevel.Fast, Device = device };
            settings.AddSignalDescriptor(traceControl.GetDescriptor(ScopeTests.PositionActual));
            TraceData data = new TraceData();
            data.AddTrace(settings, new List<double[]> { positions }, 0);
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".isdtrc");
            Assert.True(TraceIO.WriteXmlFile(file, settings, data));
            return file;
        }

        [Fact]
        public void SavedTraceReopensInTheScopeFromTheCommandLine()
        {
            Device device;
            TraceControl traceControl;
            string file = WriteTraceFile(9, new[] { 5.0, 6.0, 8.0 }, out device, out traceControl);

            // The traced drive is in DeviceManager so the Scope can open for it; the finally block
            // removes it again.
            DeviceManager.Instance.Add(device);
            using (MainForm form = new MainForm())
            {
                form.Show();
                try
                {
                    ICustomArgsLoader loader = ScopePrototype.ExtensionFactory.Instance.CustomArgumentsLoaders.Single();
                    Assert.True(loader.ProcessArgument(file));
                    // Lets the shown main window process the messages from opening the Scope
                    // before its open extensions are looked up.
                    Application.DoEvents();

                    // Single asserts that exactly one Scope is open for this device's ToolboxId.
                    ExtensionForm scope = ExtensionEnvironment.Instance.GetOpenExtensions(device.ToolboxId)
                        .Single(f => f is ScopePrototype.ScopePrototypeSubtool);
                    // The Scope's title ends with the file name in angle brackets.
                    Assert.EndsWith("<" + Path.GetFileName(file) + ">", scope.Text);
                    // The file's samples end up in the device's own trace control.
                    Assert.Equal(new[] { 5.0, 6.0, 8.0 }, traceControl.TraceData.ScaledValues[0][traceControl.GetDescriptor(ScopeTests.PositionActual)]);
                    scope.Close();
                }
                finally
                {
                    form.Close();
                    DeviceManager.Instance.Remove(device);
                }
            }
        }

        [Fact]
        public void MultiDeviceScopeSettingsInATraceFileComeBackOnTheirChoosers()
        {
            Device device;
            TraceControl traceControl;
            string file = WriteTraceFile(10, new[] { 1.0, 2.0 }, out device, out traceControl);

            DeviceManager.Instance.Add(device);
            using (MainForm form = new MainForm())
            {
                form.Show();
                try
                {
                    MultiDeviceScope.MultiDeviceScope scope = (MultiDeviceScope.MultiDeviceScope)ExtensionEnvironment.Instance.LoadAndShowExtension(
                        ExtensionEnvironment.Instance.Extensions.Single(t => t.RuntimeType == typeof(MultiDeviceScope.MultiDeviceScope)), device);
                    Application.DoEvents();
                    // The choosers are held in a private field of ScopeSubtoolBase, so reflection
                    // reads them.
                    List<ScopePrototype.SignalChooser> choosers = (List<ScopePrototype.SignalChooser>)typeof(ScopePrototype.ScopeSubtoolBase)
                        .GetField("m_signalChoosers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(scope);
                    // Chooser 1 off, chooser 2 on with the velocity.
                    choosers[0].SignalEnabled = false;
                    choosers[1].SelectedSignal = traceControl.GetDescriptor(ScopeTests.VelocityActual);
                    choosers[1].SignalEnabled = true;
                    // Writes the choosers' state into the existing trace file under
                    // MultiScopeSettings, the element read back below.
                    Assert.True(MultiDeviceScope.MultiDeviceScope.MultiDeviceScopeSettings.AppendSettings(scope, new TraceUiSettings(), file));

                    System.Xml.XmlDocument saved = new System.Xml.XmlDocument();
                    saved.Load(file);
                    // Applies the saved element to the same scope's choosers; the assertions check
                    // that chooser 1 stays off and chooser 2 keeps the velocity.
                    MultiDeviceScope.MultiDeviceScope.MultiDeviceScopeSettings.LoadSettings(scope, saved["ISD_Toolbox_Trace"]["MultiScopeSettings"]);

                    Assert.False(choosers[0].SignalEnabled);
                    Assert.True(choosers[1].SignalEnabled);
                    Assert.Equal(ScopeTests.VelocityActual, choosers[1].SelectedSignal.SignalId);
                    scope.Close();
                }
                finally
                {
                    form.Close();
                    DeviceManager.Instance.Remove(device);
                    // Unlike the other tests, this one deletes its trace file.
                    File.Delete(file);
                }
            }
        }
    }
}
