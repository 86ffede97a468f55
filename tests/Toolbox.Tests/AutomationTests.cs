/*
 * Tests the COM automation class as a script uses it: each test connects a fresh
 * ToolboxComInterface to a simulated network that holds only the drive at node 1, works through
 * the interface, and checks the result both through the interface and directly in the simulated
 * node's objects and files. ConnectAndAddDrive chooses the bus and takes the drive online.
 * Disconnect, called in every finally block, undoes those settings, so the tests in the shared
 * collection do not depend on their order. WaitFor polls state that other threads update.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Dorrevia.Stubs.Simulation;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ComAutomation;
using Ionic.Zip;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// The automation class (ToolboxComAutomation) as a script uses it, against the simulated drive at node 1.
    /// </summary>
    [Collection("BusManager")]
    public class AutomationTests
    {
        /// <summary>
        /// Node id of the simulated drive; it has to match the "drive:1" setting written in
        /// ConnectAndAddDrive.
        /// </summary>
        private const byte Drive = 1;

        /// <summary>
        /// Bus type 1 = POWERLINK, 2 = EtherCAT (with cyclic communication); the drive is added online.
        /// </summary>
        private static ToolboxComInterface ConnectAndAddDrive(byte busType)
        {
            // Reload picks up the new setting, so the simulated network holds only the drive at
            // node 1, whatever an earlier test configured.
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, "drive:1");
            SimNetwork.Reload();
            ToolboxComInterface toolbox = new ToolboxComInterface();
            toolbox.SetApplicationFolder(Path.GetDirectoryName(new Uri(typeof(AutomationTests).Assembly.CodeBase).LocalPath));
            // Starts from a disconnected bus whatever state an earlier test left behind.
            toolbox.DisconnectFromNet();
            // Devices other tests left at the same id go first.
            while (toolbox.RemoveDevice(Drive))
            {
            }
            // Only the values 1 and 2 are used here; 2 turns on the EtherCAT cycle, and any other
            // value takes the POWERLINK branch.
            Assert.True(toolbox.SetBusType(busType));
            if (busType == 2)
            {
                toolbox.EC_EnableEtherCatCycle();
            }
            else
            {
                // Straight to the stand-in on this machine, not through an X20 gateway; SDO only.
                toolbox.EPL_CommunicationOverX20 = false;
                toolbox.EPL_DisablePowerlinkCycle();
            }
            // Connects to the first network reported; the assertion message names the step that
            // failed.
            Assert.True(toolbox.ConnectToNet(toolbox.GetAvailableNetworkNames()[0]), "ConnectToNet");
            Assert.True(toolbox.AddOnlineDevice(Drive, false), "AddOnlineDevice");
            return toolbox;
        }

        /// <summary>
        /// Undoes ConnectAndAddDrive in reverse order, and also resets the EtherCAT cycle and the
        /// X20 flag whichever bus was used, so the next test starts from the same settings.
        /// </summary>
        private static void Disconnect(ToolboxComInterface toolbox)
        {
            toolbox.GoOffline(Drive);
            toolbox.RemoveDevice(Drive);
            toolbox.DisconnectFromNet();
            toolbox.EC_DisableEtherCatCycle();
            toolbox.EPL_CommunicationOverX20 = true;
        }

        /// <summary>
        /// Polls at most 200 times 25 ms, about 5 s, and returns quietly on timeout; the callers
        /// assert on the state afterwards, so a timeout shows up as an assertion failure rather
        /// than here.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(25);
            }
        }

        [Fact]
        public void ConnectsScansAndReadsAndWritesTheDrive()
        {
            ToolboxComInterface toolbox = ConnectAndAddDrive(2);
            try
            {
                int count;
                byte[] ids;
                ushort[] appTypes, majors;
                // The scan must report exactly one device, the drive.
                Assert.True(toolbox.ScanForDevices(true, true, out count, out ids, out appTypes, out majors));
                Assert.Equal(new byte[] { Drive }, ids);

                Assert.True(toolbox.WriteValue(Drive, 0x6065, 0, 1234));
                // Checks that the written value reached the simulated node's object itself, and
                // not only a cached value in the Toolbox.
                Assert.Equal(1234u, BitConverter.ToUInt32(SimNetwork.ForBus("ethercat").GetNode(Drive).GetObject(0x6065, 0).Value, 0));
                Assert.Equal(1234u, toolbox.ReadValue(Drive, 0x6065, 0));
                // The simulated drive refuses this write, so WriteValue returns false instead of
                // throwing.
                Assert.False(toolbox.WriteValue(Drive, 0x6041, 0, 0x27));
            }
            finally
            {
                Disconnect(toolbox);
            }
        }

        [Fact]
        public void ReadOfAStoppedNodeFailsWithItsAbortCode()
        {
            ToolboxComInterface toolbox = ConnectAndAddDrive(1);
            try
            {
                toolbox.NmtStop(Drive);
                // The toolbox learns the new state from the stack on a pool thread, after the node has stopped.
                WaitFor(() => toolbox.GetNmtState(Drive) == (int)enumNMTState.Stopped);

                // A failed read gives null rather than a value.
                Assert.Null(toolbox.ReadValue(Drive, 0x6065, 0));
                // The abort code is kept for each object: 0x6065 reports the abort from the
                // stopped node, while 0x2FFF, never read, gives UInt32.MaxValue.
                Assert.Equal(0x08000022u, toolbox.GetLastReadAbortCode(Drive, 0x6065, 0));
                Assert.Equal(UInt32.MaxValue, toolbox.GetLastReadAbortCode(Drive, 0x2FFF, 0));
            }
            finally
            {
                // Restarts the node even when an assertion failed, before the bus is disconnected.
                toolbox.NmtStart(Drive);
                Disconnect(toolbox);
            }
        }

        [Fact]
        public void AutoStartupTakesTheDriveToOperationEnabled()
        {
            ToolboxComInterface toolbox = ConnectAndAddDrive(2);
            try
            {
                // The drive control exists (units are read through it) and knows the drive's state.
                Assert.NotEqual(0, toolbox.Drive_GetVelocityUnit(Drive));
                // The status word at 0x6041 must show 0x40 under mask 0x6F before the auto startup
                // is sent, otherwise the test could start from a state the drive is still leaving.
                WaitFor(() => (Convert.ToUInt16(toolbox.ReadValue(Drive, 0x6041, 0)) & 0x6F) == 0x40);

                Assert.True(toolbox.Drive_AutoStartup(Drive));
                WaitFor(() => (Convert.ToUInt16(toolbox.ReadValue(Drive, 0x6041, 0)) & 0x6F) == 0x27);
                // WaitFor does not fail on timeout, so the state is asserted once more here.
                Assert.Equal(0x27, Convert.ToUInt16(toolbox.ReadValue(Drive, 0x6041, 0)) & 0x6F);

                Assert.True(toolbox.Drive_SwitchOnDisabled(Drive));
                // This check uses the narrower mask 0x4F rather than 0x6F.
                WaitFor(() => (Convert.ToUInt16(toolbox.ReadValue(Drive, 0x6041, 0)) & 0x4F) == 0x40);
                Assert.Equal(0x40, Convert.ToUInt16(toolbox.ReadValue(Drive, 0x6041, 0)) & 0x4F);
            }
            finally
            {
                Disconnect(toolbox);
            }
        }

        /// <summary>
        /// A PDO sent with waitForAck is acknowledged when the drive's transmit PDO id (0x5041, bits
        /// 7-6) names the id the Toolbox sent with it (0x5040), not at a change naming another id.
        /// </summary>
        [Fact]
        public void PdoSentWithWaitForAckWaitsForTheAcknowledgeOfItsOwnId()
        {
            ToolboxComInterface toolbox = ConnectAndAddDrive(2);
            try
            {
                Device device = DeviceManager.Instance.Devices.Single(d => d.ID == Drive);
                bool acknowledged = false;
                // Plays the drive. It first answers with an id other than the sent one, for
                // example sent = 1 gives (2 << 6) | 1 = 0x81 with bits 7-6 = 2. After 500 ms it
                // sets acknowledged and then answers sent << 6 = 0x40.
                Thread drive = new Thread(() =>
                {
                    // The drive's transmit PDO as the bus hands it to the device.
                    byte sent = 0;
                    WaitFor(() => device.TryGetCurrentValue(new ODMultiplexer(0x5040), out sent) && sent != 0);
                    // (sent + 1) % 3 always differs from sent for sent 1 or 2, the values that fit
                    // the two bits.
                    device.UpdateValue(new ODMultiplexer(0x5041), (byte)((sent + 1) % 3 << 6 | 1), false, true, true);
                    Thread.Sleep(500);
                    // Set before the matching update, so it is already true when SetPdoValue
                    // returns after seeing that update.
                    acknowledged = true;
                    device.UpdateValue(new ODMultiplexer(0x5041), (byte)(sent << 6), false, true, true);
                });
                drive.Start();

                // Blocks until the acknowledge; acknowledged being true afterwards shows it did
                // not return at the first, non-matching update.
                Assert.True(toolbox.SetPdoValue(Drive, 0x60FF, 0, 0, true));
                Assert.True(acknowledged);
                drive.Join();
            }
            finally
            {
                Disconnect(toolbox);
            }
        }

        /// <summary>
        /// The callback trace tells the trace callback a client registered (as a function pointer)
        /// that it has ended.
        /// </summary>
        [Fact]
        public void CallbackTraceTellsTheRegisteredCallbackItsEnd()
        {
            ToolboxComInterface toolbox = ConnectAndAddDrive(2);
            try
            {
                ManualResetEvent ended = new ManualResetEvent(false);
                ushort state = 0;
                ToolboxComInterface.OnTraceStatusChangedDel callback = handle => { state = handle.State; ended.Set(); };
                // Passes a native function pointer, so the Toolbox calls the delegate through
                // unmanaged code.
                typeof(ToolboxComInterface).GetMethod("RegisterTraceCallback").Invoke(toolbox, new object[] { Marshal.GetFunctionPointerForDelegate(callback) });
                uint[] signals = toolbox.Trace_GetAvailableSignals(Drive);
                Assert.True(toolbox.Trace_SetTraceSettings(Drive, (byte)1, (ushort)16, (byte)1, (ushort)1, false, 0u, true, (ushort)0, 0f));
                Assert.True(toolbox.Trace_AddTraceSignal(Drive, signals[0]));

                Assert.True(toolbox.Trace_RunConfiguredTrace_Callback(Drive));
                // Waits at most 10 s for the callback; state then holds the value of its last
                // call.
                Assert.True(ended.WaitOne(10000));
                Assert.Equal(3, state);
                // The delegate has to stay reachable until the callback has run, because a
                // collected delegate leaves its function pointer dangling.
                GC.KeepAlive(callback);
            }
            finally
            {
                Disconnect(toolbox);
            }
        }

        /// <summary>
        /// On EtherCAT the drive gets its default PDOs assigned (0x1601/0x1A01) through a reconnect of the
        /// bus, and is online again afterwards.
        /// </summary>
        [Fact]
        public void EnablePdosAssignsTheDefaultPdosAndLeavesTheDriveOnline()
        {
            ToolboxComInterface toolbox = ConnectAndAddDrive(2);
            try
            {
                Assert.True(toolbox.Drive_EnablePdos(Drive));
                // Subindex 1 of 0x1C12 must hold 0x1601.
                Assert.Equal(0x1601, BitConverter.ToUInt16(SimNetwork.ForBus("ethercat").GetNode(Drive).GetObject(0x1C12, 1).Value, 0));
                Assert.True(toolbox.IsConnected());
                // A successful read shows the drive still answers after the reconnect.
                Assert.NotNull(toolbox.ReadValue(Drive, 0x6041, 0));
            }
            finally
            {
                Disconnect(toolbox);
            }
        }

        [Fact]
        public void FirmwareUpdateFlashesTheImageOnlyFromABinFile()
        {
            ToolboxComInterface toolbox = ConnectAndAddDrive(2);
            string image = Path.Combine(Path.GetTempPath(), "AutomationTestsFirmware.bin");
            try
            {
                using (ZipFile file = new ZipFile())
                {
                    // The same zip content is written once with a .bin name and then copied under
                    // a .zip name, so only the extension differs.
                    file.AddEntry("DSP/fs/version.xml", "<Version><Package><AppType>0x310</AppType><Major>1</Major><Minor>4</Minor><Patch>0</Patch></Package></Version>");
                    file.AddEntry("!targetid", "0x310");
                    file.Save(image);
                }
                string otherExtension = Path.ChangeExtension(image, ".zip");
                File.Copy(image, otherExtension, true);

                // The .zip copy is refused; only the .bin file is flashed.
                Assert.False(toolbox.FirmwareUpdate(Drive, otherExtension));
                Assert.True(toolbox.FirmwareUpdate(Drive, image));
                byte[] flashed;
                Assert.True(SimNetwork.ForBus("ethercat").GetNode(Drive).GetFile("ISD500.bin", out flashed));
                // The node receives the file unchanged under the name ISD500.bin.
                Assert.Equal(File.ReadAllBytes(image), flashed);
            }
            finally
            {
                Disconnect(toolbox);
            }
        }

        [Fact]
        public void FactorGroupConversionsRoundTripInTheChosenUnit()
        {
            ToolboxComInterface toolbox = ConnectAndAddDrive(2);
            try
            {
                Assert.True(toolbox.Drive_SetPositionUnit(Drive, 2));
                Assert.Equal(2, toolbox.Drive_GetPositionUnit(Drive));
                // In unit 2, 1.5 maps to 540000 raw, that is 360000 raw per unit; the scale back
                // must return 1.5 to nine decimal places.
                Assert.Equal(540000, toolbox.Drive_FactorGroupConvertPositionToRaw(Drive, 1.5));
                Assert.Equal(1.5, (double)toolbox.Drive_FactorGroupScalePositionFromRaw(Drive, 540000), 9);
                Assert.Equal(1.5, (double)toolbox.Drive_FactorGroupScalePositionFromRaw_REV(Drive, (int)toolbox.Drive_FactorGroupConvertPositionToRaw_REV(Drive, 1.5)), 9);
                // Unit 4 is refused.
                Assert.False(toolbox.Drive_SetPositionUnit(Drive, 4));
            }
            finally
            {
                // Sets unit 3 again even after a failure, so the next test on the drive does not
                // inherit unit 2.
                toolbox.Drive_SetPositionUnit(Drive, 3);
                Disconnect(toolbox);
            }
        }
    }
}
