using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Dorrevia.Stubs.Simulation;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.ControlLoopOptimization;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    [Collection("BusManager")]
    public class ControlLoopTests
    {
        [Fact]
        public void LogPointsAreLogarithmicallySpacedAndInvalidInputGivesNone()
        {
            Assert.Equal(new[] { 1.0, 10.0, 100.0 }, LogSampling.LogPoints(10, 1, 100, 3));
            Assert.Equal(new[] { 2.0, 4.0, 8.0, 16.0 }, LogSampling.LogPoints(2, 2, 16, 4));
            Assert.Empty(LogSampling.LogPoints(10, 1, 100, 1));
            Assert.Empty(LogSampling.LogPoints(1.5, 1, 100, 3));
        }

        /// <summary>
        /// The simulated drive (node 1 on the EtherCAT stand-in, cyclic process data on), online
        /// through BusManager and DeviceManager.
        /// </summary>
        static DriveDevice OnlineDrive()
        {
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, "drive:1");
            SimNetwork.Reload();
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(ControlLoopTests).Assembly.CodeBase).LocalPath));
            // Devices other tests left behind would keep the bus of node 1.
            DeviceManager.Instance.Remove(DeviceManager.Instance.Devices.ToList());
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.CurrentBusType = enumBusType.EtherCATBus;
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = true;
            Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
            DriveDevice drive = BusManager.Instance.SearchForConnectedDevices(1, 1, false).OfType<DriveDevice>().Single();
            DeviceManager.Instance.Add(drive);
            Assert.True(DeviceManager.Instance.TryGoOnline(drive, false));
            return drive;
        }

        /// <summary>
        /// Removes the drive (its bus is cached per node ID and would serve the next test's drive).
        /// </summary>
        static void Disconnect(DriveDevice drive)
        {
            DeviceManager.Instance.Remove(drive);
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = false;
        }

        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 400 && !condition(); i++)
            {
                Thread.Sleep(25);
            }
        }

        static bool Configure(FrequencyResponseRunner runner, int count, ExcitationControlLoopMode loop)
        {
            FrequencyResponseConfiguration configuration = new FrequencyResponseConfiguration();
            configuration.Mode = FrequencyResponseMode.Velocity;
            configuration.ControlLoopMode = loop;
            configuration.AmplitudeMode = FrequencyResponseAmplitudeMode.Constant;
            configuration.Amplitude = 5;
            configuration.Frequencies = new ReadOnlyCollection<double>(LogSampling.LogPoints(10, 1, 1000, count).ToList());
            // As the tool does, the result is read when StateChanged reports it: Update stores the state
            // before Configured, so polling the state could read Configured too early.
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                FrequencyResponseRunner.FrequencyResponseRunStatus.FrequencyResponseRunStateEventHandler handler =
                    (sender, state) => { if (state != FrequencyResponseRunState.Configuring) done.Set(); };
                runner.Status.StateChanged += handler;
                runner.Configure(configuration);
                done.WaitOne(10000);
                runner.Status.StateChanged -= handler;
            }
            return runner.Status.Configured;
        }

        [Fact]
        public void RunnerRefusesFewerThanTenOrMoreThanHundredFrequencies()
        {
            DriveDevice drive = OnlineDrive();
            try
            {
                FrequencyResponseRunner runner = new FrequencyResponseRunner(drive);
                Assert.False(Configure(runner, 9, ExcitationControlLoopMode.Current));
                Assert.Equal("Invalid frequency configuration.", runner.LastErrorString);
                Assert.False(Configure(runner, 101, ExcitationControlLoopMode.Current));
                Assert.Equal(FrequencyResponseRunState.Ready, runner.Status.State);
                Assert.True(Configure(runner, 100, ExcitationControlLoopMode.Current));
            }
            finally
            {
                Disconnect(drive);
            }
        }

        /// <summary>
        /// The stand-in drive's velocity loop is a 50 Hz low pass, so the unwrapped response starts
        /// near 1 and falls to -45 degree at 50 Hz; an excitation on the velocity loop adds a second
        /// low pass. Abort brings the run back to Ready, no longer configured.
        /// </summary>
        [Fact]
        public void MeasurementOnTheSimulatedDriveGivesTheVelocityLoopResponse()
        {
            DriveDevice drive = OnlineDrive();
            try
            {
                FrequencyResponseRunner runner = new FrequencyResponseRunner(drive);
                Assert.True(Configure(runner, 31, ExcitationControlLoopMode.Current), runner.LastErrorString);
                Assert.True(runner.Run(), runner.LastErrorString);
                WaitFor(() => runner.Status.State == FrequencyResponseRunState.Acquiring);
                Assert.Equal(FrequencyResponseRunState.Acquiring, runner.Status.State);

                FreqResponsePoint[] points = new FrequencyResponseUnwrapper(drive).GetUnwrappedData();
                Assert.Equal(31, points.Length);
                Assert.Equal(1.0, points[0].magnitude, 2);
                // Point 13 of 1..1000 Hz in 31 log steps is 10^(39/30) = 19.95 Hz.
                double f = Math.Pow(10, 13 * 3.0 / 30);
                Assert.Equal(1 / Math.Sqrt(1 + (f / 50) * (f / 50)), points[13].magnitude, 3);
                Assert.Equal(-Math.Atan(f / 50), points[13].phase, 3);

                runner.Abort();
                WaitFor(() => runner.Status.State == FrequencyResponseRunState.Ready && !runner.Status.Configured);
                Assert.Equal(FrequencyResponseRunState.Ready, runner.Status.State);
                Assert.False(runner.Status.Configured);
            }
            finally
            {
                Disconnect(drive);
            }
        }
    }
}
