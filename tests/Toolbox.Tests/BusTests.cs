using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrevia.Stubs.Simulation;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.EPL;
using Dorrevia.Toolbox.BusinessLogic.PsmControl;
using Dorrevia.Toolbox.BusinessLogic.FirmwareDownload;
using Ionic.Zip;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// The fieldbuses joined through BusManager and DeviceManager, each on its stand-in
    /// (nSOEM, the POWERLINK API with its TFTP service (also PROFINET), CanApi2/CANopen) in front of the simulated
    /// drive at node 1 and PSM at node 2 (setting DORREVIA_SIMNET).
    /// </summary>
    [Collection("BusManager")]
    public class BusTests
    {
        static BusTests()
        {
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, "drive:1,psm:2");
            SimNetwork.Reload();
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(BusTests).Assembly.CodeBase).LocalPath));
            DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(25);
            }
        }

        /// <summary>
        /// Devices left by earlier tests hold the bus of their node (which serves its first device)
        /// and its process data handler: they are removed first.
        /// </summary>
        private static void RemoveLeftDevices()
        {
            foreach (Device left in DeviceManager.Instance.Devices.ToList())
            {
                DeviceManager.Instance.Remove(left);
            }
        }

        /// <summary>
        /// Connects to the bus's only network, searches IDs 1 to 3 and takes the drive online.
        /// </summary>
        private static Device ConnectSearchAndGoOnline(enumBusType busType)
        {
            BusManager.Instance.DisconnectFromNet();
            RemoveLeftDevices();
            BusManager.Instance.CurrentBusType = busType;
            Assert.Equal(busType, BusManager.Instance.CurrentBusType);
            Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));

            List<Device> found = BusManager.Instance.SearchForConnectedDevices(1, 3, false);

            Assert.Equal(new[] { "1 Drive", "2 Psm" }, found.Select(d => d.ID + " " + d.DeviceType));
            Device drive = found[0];
            // The PSM is not used: it gives its node's bus back.
            found[1].Dispose();
            DeviceManager.Instance.Add(drive);
            Assert.True(DeviceManager.Instance.TryGoOnline(drive, false));
            Assert.Equal(OnlineState.online, drive.State);
            return drive;
        }

        /// <summary>
        /// The control word written through the Toolbox lands in the simulated drive, whose DS402
        /// status word follows it; unknown and read-only objects come back as the drive's aborts.
        /// </summary>
        private static void TransfersObjectsAndAborts(Device drive, SimNode node)
        {
            Assert.Equal(0u, drive.WriteSync(new ODMultiplexer(0x6040), (ushort)0x0006));
            Assert.Equal(6, BitConverter.ToUInt16(node.GetObject(0x6040, 0).Value, 0));
            ushort status;
            Assert.Equal(0u, drive.ReadSync(new ODMultiplexer(0x6041), out status));
            Assert.Equal(0x21, status & 0x6F);

            uint[] none;
            Assert.Equal(0x06020000u, drive.Bus.ReadApiCall(new ObjectDictionaryEntry<uint>(0x2FFF, 0), out none));
            Assert.Equal(0x06010002u, drive.WriteSync(new ODMultiplexer(0x6041), (ushort)0x0027));
        }

        private static void PutsAndGetsFile(Device drive, SimNode node)
        {
            string local = Path.GetTempFileName();
            string back = Path.GetTempFileName();
            byte[] content = Enumerable.Range(0, 1300).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(local, content);

            Assert.True(FileService.Instance.Put(drive, local, "DSP/fs/Switches.dcs", e => true));
            byte[] stored;
            Assert.True(node.GetFile("DSP/fs/Switches.dcs", out stored));
            Assert.Equal(content, stored);
            Assert.True(FileService.Instance.Get(drive, "DSP/fs/Switches.dcs", back));
            Assert.Equal(content, File.ReadAllBytes(back));
        }

        private static void StopsTheNode(Device drive, SimNode node)
        {
            BusManager.Instance.StopRemoteNode(1);
            Assert.Equal(SimNmtState.Stopped, node.State);
            WaitFor(() => drive.NmtState == enumNMTState.Stopped);
            Assert.Equal(enumNMTState.Stopped, drive.NmtState);
        }

        [Fact]
        public void EtherCatFindsDevicesTransfersObjectsFilesFirmwareAndNmtStates()
        {
            Device drive = ConnectSearchAndGoOnline(enumBusType.EtherCATBus);
            SimNode node = SimNetwork.ForBus("ethercat").GetNode(1);

            TransfersObjectsAndAborts(drive, node);
            PutsAndGetsFile(drive, node);

            string zip = Path.Combine(Path.GetTempPath(), "BusTestsFirmware.zip");
            using (ZipFile file = new ZipFile())
            {
                file.AddEntry("DSP/fs/version.xml", "<Version><Package><AppType>0x320</AppType><Major>1</Major><Minor>2</Minor><Patch>0</Patch></Package></Version>");
                file.AddEntry("!targetid", "0x320");
                file.Save(zip);
            }
            ZipImage image;
            Assert.True(ZipImage.ParseZipImage(zip, out image));
            Assert.Equal(FirmwareDownloadResult.FirmwareDownloadResultCode.Success, FirmwareDownload.DownloadFirmware(image, drive).ResultCode);
            byte[] flashed;
            Assert.True(node.GetFile("ISD500.bin", out flashed));
            Assert.Equal(File.ReadAllBytes(zip), flashed);

            BusManager.Instance.StopRemoteNode(1);
            Assert.Equal(SimNmtState.SafeOperational, node.State);
            Assert.Equal(Dorrevia.Toolbox.DDEI.NmtState.SafeOperational, BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.GetNmtState(1));
            // Node 0 is the NMT broadcast: it addresses every slave.
            BusManager.Instance.EnterPreOperational(0);
            Assert.All(SimNetwork.ForBus("ethercat").Nodes, n => Assert.Equal(SimNmtState.PreOperational, n.State));

            DeviceManager.Instance.Remove(drive);
            BusManager.Instance.DisconnectFromNet();
        }

        /// <summary>
        /// With cyclic EtherCAT the PSM's state machine sends the module control word as process data
        /// (mapping read through EcPdoMapping); the simulated PSM powers up and down and the control
        /// follows its status word from the transmit PDO.
        /// </summary>
        [Fact]
        public void PsmControlPowersTheModuleUpAndDownOverEtherCatProcessData()
        {
            BusManager.Instance.DisconnectFromNet();
            RemoveLeftDevices();
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = true;
            BusManager.Instance.CurrentBusType = enumBusType.EtherCATBus;
            Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
            PsmDevice psm = BusManager.Instance.SearchForConnectedDevices(2, 2, false).OfType<PsmDevice>().Single();
            try
            {
                SimNode node = SimNetwork.ForBus("ethercat").GetNode(2);
                DeviceManager.Instance.Add(psm);
                Assert.True(DeviceManager.Instance.TryGoOnline(psm, false));
                PsmControl control = PsmControl.GetPsmControl(psm);
                WaitFor(() => control.CurrentState == PsmStates.Standby);

                Assert.True(control.TransitionToState(PsmStates.Initializing));
                WaitFor(() => control.CurrentState == PsmStates.OperationEnabled);
                Assert.Same(PsmStates.OperationEnabled, control.CurrentState);

                // Power down is the next rising edge of the same control word bit.
                WaitFor(() => BitConverter.ToUInt16(node.GetObject(0x4040, 0).Value, 0) == 0);
                Assert.True(control.TransitionToState(PsmStates.DeviceNotReady));
                WaitFor(() => control.CurrentState == PsmStates.Standby);
                Assert.Same(PsmStates.Standby, control.CurrentState);
            }
            finally
            {
                DeviceManager.Instance.Remove(psm);
                BusManager.Instance.DisconnectFromNet();
                BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = false;
            }
        }

        [Fact]
        public void PowerlinkFindsDevicesTransfersObjectsFilesOverTftpAndNmtStates()
        {
            Device drive = ConnectSearchAndGoOnline(enumBusType.EplBus);
            SimNode node = SimNetwork.ForBus("powerlink").GetNode(1);
            WaitFor(() => drive.NmtState == enumNMTState.Operational);

            TransfersObjectsAndAborts(drive, node);
            PutsAndGetsFile(drive, node);

            StopsTheNode(drive, node);

            DeviceManager.Instance.Remove(drive);
            BusManager.Instance.DisconnectFromNet();
        }

        /// <summary>
        /// A string with characters beyond ASCII goes over POWERLINK as its UTF-8 bytes, which are
        /// more than its characters.
        /// </summary>
        [Fact]
        public void PowerlinkCarriesANonAsciiStringAsItsUtf8Bytes()
        {
            Device drive = ConnectSearchAndGoOnline(enumBusType.EplBus);
            try
            {
                WaitFor(() => drive.NmtState == enumNMTState.Operational);
                // The simulated drive's description gives its name as const: here it takes a new one.
                SimObject name = SimNetwork.ForBus("powerlink").GetNode(1).GetObject(0x1008, 0);
                name.Access = SimAccess.ReadWrite;

                Assert.Equal(0u, drive.WriteSync(new ODMultiplexer(0x1008), "Gr\u00f6\u00dfe 2"));
                Assert.Equal(System.Text.Encoding.UTF8.GetBytes("Gr\u00f6\u00dfe 2"), name.Value);
                DeviceManager.Instance.Remove(drive);
            }
            finally
            {
                BusManager.Instance.DisconnectFromNet();
            }
        }

        /// <summary>
        /// A shut-down stack refuses every write: the POWERLINK thresholds fail and return instead
        /// of retrying the refused write for ever.
        /// </summary>
        [Fact]
        public void PowerlinkThresholdsFailWhenTheStackRefusesTheWrite()
        {
            Device drive = ConnectSearchAndGoOnline(enumBusType.EplBus);
            try
            {
                DeviceManager.Instance.Remove(drive);
                BusManager.Instance.DisconnectFromNet();
                Task<bool> thresholds = Task.Run(() => ((OpenPowerLinkBus)drive.Bus).SetThresholds(1));

                Assert.True(thresholds.Wait(TimeSpan.FromSeconds(15)));
                Assert.False(thresholds.Result);
            }
            finally
            {
                BusManager.Instance.DisconnectFromNet();
            }
        }

        /// <summary>
        /// Connecting again to the network the bus is online on keeps the connection and its
        /// online devices.
        /// </summary>
        [Fact]
        public void ConnectingAgainToTheSameNetworkKeepsTheDevicesOnline()
        {
            Device drive = ConnectSearchAndGoOnline(enumBusType.EplBus);
            try
            {
                Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
                Assert.Equal(OnlineState.online, drive.State);
                DeviceManager.Instance.Remove(drive);
            }
            finally
            {
                BusManager.Instance.DisconnectFromNet();
            }
        }

        /// <summary>
        /// PROFINET goes through the POWERLINK stack (ProfinetBusManagerWorker, ProfinetBus); the simulated
        /// devices on that wire are PROFINET devices and the drive reports the PROFINET application type.
        /// </summary>
        [Fact]
        public void ProfinetFindsDevicesTransfersObjectsFilesOverTftpAndNmtStates()
        {
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, "profinet=drive:1,psm:2");
            SimNetwork.Reload();
            try
            {
                Device drive = ConnectSearchAndGoOnline(enumBusType.ProfiNetBus);
                SimNode node = SimNetwork.ForBus("powerlink").GetNode(1);
                WaitFor(() => drive.NmtState == enumNMTState.Operational);
                Assert.Equal(enumBusType.ProfiNetBus, drive.Bus.BusType);
                Assert.Equal(0x340, drive.FirmwareVersion.ApplicationTypeCode);

                TransfersObjectsAndAborts(drive, node);
                PutsAndGetsFile(drive, node);

                StopsTheNode(drive, node);
                DeviceManager.Instance.Remove(drive);
            }
            finally
            {
                BusManager.Instance.DisconnectFromNet();
                Environment.SetEnvironmentVariable(SimNetwork.SettingName, "drive:1,psm:2");
                SimNetwork.Reload();
            }
        }

        /// <summary>
        /// With cyclic POWERLINK the drive control's command goes out in the context sensitive PDO
        /// the device handler links into the managing node's process image; the simulated drive
        /// takes the control word from it and answers with its status word.
        /// </summary>
        [Fact]
        public void PowerlinkCyclicCarriesTheDriveControlWordAndStatusWord()
        {
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication = true;
            try
            {
                DriveDevice drive = (DriveDevice)ConnectSearchAndGoOnline(enumBusType.EplBus);
                SimNode node = SimNetwork.ForBus("powerlink").GetNode(1);
                DriveControlDs402 control = DriveControlDs402.GetDriveControl(drive);
                WaitFor(() => control.CurrentState == DriveStates.SwitchOnDisabled);

                Assert.True(control.TransitionToState(DriveStates.ReadyToSwitchOn));
                WaitFor(() => control.CurrentState == DriveStates.ReadyToSwitchOn);
                Assert.Same(DriveStates.ReadyToSwitchOn, control.CurrentState);
                Assert.Equal(0x06, BitConverter.ToUInt16(node.GetObject(0x6040, 0).Value, 0));
                DeviceManager.Instance.Remove(drive);
            }
            finally
            {
                BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication = false;
                BusManager.Instance.DisconnectFromNet();
            }
        }

        /// <summary>
        /// Cyclic POWERLINK without X20 finds a device as the managing node boots it in a reset.
        /// </summary>
        [Fact]
        public void PowerlinkCyclicWithoutX20FindsTheDeviceTheManagingNodeBoots()
        {
            BusManager.Instance.DisconnectFromNet();
            RemoveLeftDevices();
            BusManager.Instance.CurrentBusType = enumBusType.EplBus;
            BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 = false;
            BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication = true;
            try
            {
                Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));

                List<Device> found = BusManager.Instance.SearchForConnectedDevices(2, 2, false);

                Assert.Equal(new[] { "2 Psm" }, found.Select(d => d.ID + " " + d.DeviceType));
                found.ForEach(d => d.Dispose());
            }
            finally
            {
                BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication = false;
                BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 = true;
                BusManager.Instance.DisconnectFromNet();
            }
        }

        [Fact]
        public void PowerlinkWithoutX20ScansTheTopologyOverTftpAndAssignsIds()
        {
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.CurrentBusType = enumBusType.EplBus;
            BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 = false;
            try
            {
                Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));

                List<Device> found = BusManager.Instance.SearchForConnectedDevices(1, 239, false);

                Assert.Equal(new[] { "1 Drive", "2 Psm" }, found.Select(d => d.ID + " " + d.DeviceType));
                byte nextId = 5;
                Assert.Equal(EplNetworkTopology.enumErrorCode.NoError, EplNetworkTopology.instance.AutoAssignId(r => { }, ref nextId, enumOrder.ASCENDING));
                Assert.Equal(7, nextId);
                Assert.Equal(new byte[] { 5, 6 }, SimNetwork.ForBus("powerlink").Nodes.Select(n => n.NodeId));
            }
            finally
            {
                BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 = true;
                BusManager.Instance.DisconnectFromNet();
                SimNetwork.Reload();
            }
        }

        [Fact]
        public void CanFindsDevicesTransfersObjectsFollowsNmtByHeartbeatAndReportsEmergencies()
        {
            Device drive = ConnectSearchAndGoOnline(enumBusType.CanBus);
            SimNode node = SimNetwork.ForBus("can").GetNode(1);

            TransfersObjectsAndAborts(drive, node);
            // CAN offers no file transfer.
            Assert.False(FileService.Instance.SupportsFileTransfer(drive));

            Assert.Equal(0u, drive.WriteSync(new ODMultiplexer(0x1017), (ushort)50));
            BusManager.Instance.StartRemoteNode(1);
            Assert.Equal(SimNmtState.Operational, node.State);
            WaitFor(() => drive.NmtState == enumNMTState.Operational);
            Assert.Equal(enumNMTState.Operational, drive.NmtState);

            string emergency = null;
            drive.EmergencyReceived += (sender, e) => emergency = e.ErrorCode.ToString("X4") + " " + e.ErrorMessage;
            node.RaiseEmergency(0x8611, 0x01);
            WaitFor(() => emergency != null);
            Assert.Equal("8611 Following error", emergency);

            DeviceManager.Instance.Remove(drive);
            BusManager.Instance.DisconnectFromNet();
        }
    }
}
