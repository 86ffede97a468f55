/*
 * Exercises the drive-control business logic in two ways. Cam profiles and trajectory curves are
 * parsed from files under the test source's Data/DriveControl folder, then serialized, reparsed
 * and sanity-checked entirely in memory. The remaining tests bring a simulated drive online
 * through the shared BusManager and DeviceManager singletons and take it through DS402 state
 * transitions, cam file transfer, homing and touch probe capture. Those online tests call
 * OnlineDrive first, which rebuilds the simulated network and removes devices left by earlier
 * tests. Each undoes its bus setup in a finally block so the next test starts disconnected, and
 * tests that turn cyclic EtherCAT on set it before OnlineDrive and reset it there.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;
using Dorrevia.Stubs.Simulation;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Xunit;
using SanityChecks = Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.SanityCheck.SanityCheck;
using Homing = Dorrevia.Toolbox.BusinessLogic.DriveControl.HomingControl;
using TouchProbe = Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, which these tests need because
    /// they share the BusManager and DeviceManager singletons with the other classes in the
    /// "BusManager" collection.
    /// </summary>
    [Collection("BusManager")]
    public class DriveControlTests
    {
        /// <summary>
        /// CallerFilePath is filled in at compile time with the path of this source file, so data
        /// files are found next to the test sources rather than in the build output folder.
        /// </summary>
        static string DataFile(string name, [CallerFilePath] string sourceFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(sourceFile), "Data", "DriveControl", name);
        }

        /// <summary>
        /// With strict set, a faulty file yields null (see the malformed test); otherwise parsing
        /// fills defaults. Either way the complaints are returned through messages.
        /// </summary>
        static CamProfile ParseFile(string name, bool strict, out ReadOnlyCollection<string> messages)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(DataFile(name));
            return CamProfile.Parse(doc, strict, out messages);
        }

        /// <summary>
        /// Serializes the profile, parses the result and serializes that again: both documents
        /// must be the same.
        /// </summary>
        static CamProfile AssertRoundTrip(CamProfile profile)
        {
            // The comparison is on the exact OuterXml text, so attribute order and number
            // formatting must come out identically on both saves, not just equal values.
            string first = profile.Serialize().OuterXml;
            ReadOnlyCollection<string> messages;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(first);
            // Reparsing is strict and must produce no messages, so anything Serialize writes has
            // to be fully readable by Parse.
            CamProfile reparsed = CamProfile.Parse(doc, true, out messages);
            Assert.NotNull(reparsed);
            Assert.Empty(messages);
            Assert.Equal(first, reparsed.Serialize().OuterXml);
            return reparsed;
        }

        [Fact]
        public void BasicProfileParsesSerializesToTheSameProfileAndPassesSanityCheck()
        {
            ReadOnlyCollection<string> messages;
            // The as cast yields null if the file parses to another profile type, which the
            // NotNull check below then reports.
            BasicCamProfile profile = ParseFile("basic.cam", true, out messages) as BasicCamProfile;

            Assert.NotNull(profile);
            Assert.Empty(messages);
            Assert.Equal(IsdCurveType.Isd510BasicCamProfile, profile.CurveType);
            Assert.Equal(7u, profile.ProfileId);
            Assert.Equal(3, profile.dataPoints.Count);
            // The second of the three points sits at 180 degrees of master travel with
            // acceleration 2, compared to six decimal places.
            Assert.Equal(180.0, profile.dataPoints[1].MasterPosDeg, 6);
            Assert.Equal(2.0, profile.dataPoints[1].Acceleration, 6);

            // The round trip must keep the derived type, name, slave positions, master scaling
            // (denominator 2) and the first control parameter set.
            BasicCamProfile reparsed = (BasicCamProfile)AssertRoundTrip(profile);
            Assert.Equal("basic", reparsed.Name);
            Assert.Equal(profile.dataPoints.Select(p => p.SlavePosRev), reparsed.dataPoints.Select(p => p.SlavePosRev));
            Assert.True(reparsed.DefineMasterScaling);
            Assert.Equal(2, reparsed.MasterScalingDenominator);
            Assert.Equal(5f, reparsed.ControlParameterSet1.LagError);

            ReadOnlyCollection<SanityCheckEntry> entries;
            // The strict sanity check must pass and report a success entry, not just return true
            // with an empty list.
            Assert.True(SanityChecks.PerformSanityCheck(profile, true, out entries));
            Assert.Contains(entries, e => e.EntryType == SanityCheckEntryType.SanityCheckSuccessful);
        }

        [Fact]
        public void BasicProfileWithItsFirstPointRemovedSavesTheOtherPoints()
        {
            ReadOnlyCollection<string> messages;
            BasicCamProfile profile = ParseFile("basic.cam", true, out messages) as BasicCamProfile;
            // RemoveNode is given no second argument and must report success; the remaining two
            // points must survive a save and reload unchanged.
            Assert.True(profile.RemoveNode(profile.FirstNode, null));

            BasicCamProfile reparsed = (BasicCamProfile)AssertRoundTrip(profile);
            Assert.Equal(2, reparsed.dataPoints.Count);
            Assert.Equal(profile.dataPoints.Select(p => p.MasterPosDeg), reparsed.dataPoints.Select(p => p.MasterPosDeg));
        }

        [Fact]
        public void LabelingProfileParsesSerializesToTheSameProfileAndConvertsToAdvancedCam()
        {
            ReadOnlyCollection<string> messages;
            LabelingCamProfile profile = ParseFile("labeling.cam", true, out messages) as LabelingCamProfile;

            Assert.NotNull(profile);
            // The labeling file holds three blocks in this order; BlockList[1] below is therefore
            // the relative positioning block.
            Assert.Equal(new[] { Isd510BlockType.InitBlock, Isd510BlockType.RelativePositioningBlock, Isd510BlockType.StandstillBlock },
                         profile.BlockList.Select(b => b.BlockType).ToArray());
            AssertRoundTrip(profile);

            ReadOnlyCollection<SanityCheckEntry> entries;
            Assert.True(SanityChecks.PerformSanityCheck(profile, true, out entries));

            // The relative positioning block becomes two guide nodes joined by one guide poly.
            IBlock relPos = profile.BlockList[1];
            // BlockBuilder.getInstance picks a builder by block type; setParameters must run
            // before Convert, and the first array supplies the node ids the result uses, as the
            // node assertion shows.
            BlockBuilder builder = BlockBuilder.getInstance(relPos.BlockType);
            builder.setParameters(new ushort[] { 10, 11 }, new ushort[] { 20 }, 0);
            AdvancedCamProfile advanced = builder.Convert(relPos, enumBlockMovementType.Relative);

            Assert.Equal(new ushort[] { 10, 11 }, advanced.nodeList.Select(n => n.Id));
            var poly = Assert.IsType<Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly>(Assert.Single(advanced.segmentList));
            Assert.Equal(11, poly.SucceedingNodeId);
            // The poly spans half a guide revolution, compared to six decimal places.
            Assert.Equal(0.5, poly.DeltaAngleRev, 6);

            // The advanced profile built from the block goes through serialize and parse as well;
            // its first save carries the block's float sums, so the comparison starts from there.
            ReadOnlyCollection<string> advancedMessages;
            XmlDocument advancedDoc = advanced.Serialize();
            // The converted profile is parsed once strictly before AssertRoundTrip, so the round
            // trip compares the second and third saves instead of the first.
            AdvancedCamProfile reparsedAdvanced = (AdvancedCamProfile)AssertRoundTrip(CamProfile.Parse(advancedDoc, true, out advancedMessages));
            Assert.Equal(new ushort[] { 10, 11 }, reparsedAdvanced.nodeList.Select(n => n.Id).ToArray());
            Assert.True(SanityChecks.PerformSanityCheck(reparsedAdvanced, false).IsSuccessful);
        }

        [Fact]
        public void AdvancedProfileWithAQuinticGuidePolyReloadsAfterSaving()
        {
            ReadOnlyCollection<string> messages;
            LabelingCamProfile labeling = (LabelingCamProfile)ParseFile("labeling.cam", true, out messages);
            BlockBuilder builder = BlockBuilder.getInstance(labeling.BlockList[1].BlockType);
            builder.setParameters(new ushort[] { 10, 11 }, new ushort[] { 20 }, 0);
            AdvancedCamProfile advanced = builder.Convert(labeling.BlockList[1], enumBlockMovementType.Relative);
            var poly = (Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly)advanced.segmentList.Single();
            // Only the poly type changes here; the reload must keep Quintic instead of falling
            // back to the type the builder produced.
            poly.Type = Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.PolyType.Quintic;

            CamProfile saved = CamProfile.Parse(advanced.Serialize(), true, out messages);
            Assert.NotNull(saved);
            AdvancedCamProfile reparsed = (AdvancedCamProfile)AssertRoundTrip(saved);
            Assert.Equal(Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.PolyType.Quintic,
                         ((Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly)reparsed.segmentList.Single()).Type);
        }

        /// <summary>
        /// A guide poly read by its coefficients (a0-a5) is saved by them again, not as start and
        /// end points that it never had.
        /// </summary>
        [Fact]
        public void GuidePolyReadByItsCoefficientsIsSavedByThem()
        {
            XmlDocument doc = new XmlDocument();
            // A minimal advanced profile written by hand: two guide nodes, a guide poly given by
            // coefficients a0 to a5, and a return segment closing the cycle from node 1 back to
            // node 0.
            doc.LoadXml("<CamProfile version=\"1.0\" id=\"0\"><advancedCam><nodes>" +
                        "<guideNode nodeID=\"0\" masterPos=\"0\" signal=\"FALSE\" /><guideNode nodeID=\"1\" masterPos=\"0.5\" signal=\"FALSE\" /></nodes><segments>" +
                        "<guidePoly segID=\"0\" precNode=\"0\" succNode=\"1\" default=\"TRUE\" type=\"absolute\" a0=\"0\" a1=\"0.5\" a2=\"0.25\" a3=\"0\" a4=\"0\" a5=\"0\" />" +
                        "<returnSeg segID=\"1\" precNode=\"1\" succNode=\"0\" default=\"TRUE\" partition=\"0\" revolutions=\"1\" offsetRev=\"0\" />" +
                        "</segments><actions /><exits /></advancedCam></CamProfile>");
            ReadOnlyCollection<string> messages;
            CamProfile profile = CamProfile.Parse(doc, true, out messages);

            // The profile is saved a third time after the round trip, so the coefficients must
            // survive two parse and save cycles.
            XmlElement saved = (XmlElement)AssertRoundTrip(profile).Serialize().SelectSingleNode("//guidePoly");
            Assert.Equal(new[] { "0.5", "0.25" }, new[] { saved.GetAttribute("a1"), saved.GetAttribute("a2") });
            // A distance attribute would mean the poly had been rewritten in start and end point
            // form.
            Assert.False(saved.HasAttribute("distance"));
        }

        [Fact]
        public void BlockBeyondOneGuideRevolutionIsRemovedWithAWarningOrFailsStrictCheck()
        {
            ReadOnlyCollection<string> messages;
            LabelingCamProfile profile = (LabelingCamProfile)ParseFile("labeling.cam", true, out messages);
            // A standstill block starting at 0.9 of a guide revolution with length 0.5 runs past
            // the end of the revolution.
            profile.AddBlock(new StandstillBlock(0.9f, 0.5f));

            // The lenient check still succeeds: it drops the block with a single warning, leaving
            // the original three blocks.
            ISanityCheck lenient = SanityChecks.PerformSanityCheck(profile, false);
            Assert.True(lenient.IsSuccessful);
            Assert.Single(lenient.WarningEntries);
            Assert.Equal(3, profile.BlockList.Count);

            // The same block is added again because the lenient check removed the first one; the
            // strict check keeps it and fails with a single error.
            profile.AddBlock(new StandstillBlock(0.9f, 0.5f));
            ISanityCheck strict = SanityChecks.PerformSanityCheck(profile, true);
            Assert.False(strict.IsSuccessful);
            Assert.Single(strict.ErrorEntries);
        }

        [Fact]
        public void MalformedProfileReportsItsFaults()
        {
            ReadOnlyCollection<string> messages;
            // Lenient parsing returns a profile with defaults, namely id 0 and no master scaling,
            // plus one message per problem found.
            CamProfile lenient = ParseFile("malformed.cam", false, out messages);

            Assert.NotNull(lenient);
            Assert.Equal(0u, lenient.ProfileId);
            Assert.False(lenient.DefineMasterScaling);
            Assert.Contains(messages, m => m.StartsWith("Profile Id is missing"));
            Assert.Contains(messages, m => m.Contains("masterScaling"));
            // The message for controlParam1 lists the parameters it could not find and says
            // defaults are used instead.
            Assert.Contains(messages, m => m.Contains("controlParam1") && m.EndsWith("Missing parameters: SpeedD, Inertia, PositionP, PositionI, PositionD, SpeedFFW. Using default values..."));

            CamProfile strict = ParseFile("malformed.cam", true, out messages);
            // Strict parsing of the same file returns null and reports only two messages, fewer
            // than the lenient pass.
            Assert.Null(strict);
            Assert.Equal(2, messages.Count);
        }

        [Fact]
        public void TrjCurveParsesAndBuildsItsDownloadImage()
        {
            // TrjParser reads the file by path; the result is an Isd410 curve whose nodes are
            // renumbered 0 and 1.
            CurveData curve = TrjParser.Parse(DataFile("updown.trj"));

            Assert.NotNull(curve);
            Assert.Equal(IsdCurveType.Isd410Curve, curve.CurveType);
            Assert.Equal(0.1f, curve.ControlParameters.Inertia);
            // Node ids follow the order of the node list; segment successors follow the renumbering.
            Assert.Equal(new ushort[] { 0, 1 }, curve.NodeList.Select(n => n.Id));
            Assert.Equal(new ushort[] { 1, 0 }, curve.SegmentList.Select(s => s.SucceedingNodeId));

            // GetBytes lays out the download image as little-endian words; the offsets below are
            // read with BitConverter, which on this platform is little-endian.
            byte[] bytes = curve.GetBytes();
            Func<int, ushort> word = offset => BitConverter.ToUInt16(bytes, offset);
            // The word at byte 2 counts words, so doubling it gives the byte offset at which the
            // controller parameters end.
            int control = word(2) * 2;

            Assert.Equal(0x8000, word(0));
            // The last float before that offset is a controller parameter equal to 5.
            Assert.Equal(5f, BitConverter.ToSingle(bytes, control - 4));
            Assert.Equal(0x4000, word(control));
            // The star header counts every word that follows the controller parameters.
            Assert.Equal(bytes.Length - control, word(control + 2) * 2);
            Assert.Equal(0x4100, word(control + 4));
            Assert.Equal(2, word(control + 8));
            // The word at byte 6 of the last 12 bytes of the image must equal 32768.
            Assert.Equal(32768, BitConverter.ToUInt16(bytes, bytes.Length - 12 + 6));
        }

        /// <summary>
        /// The simulated drive (node 1 on the EtherCAT stand-in), online through BusManager and
        /// DeviceManager.
        /// </summary>
        static DriveDevice OnlineDrive()
        {
            // SimNetwork reads this variable on Reload: a drive at node 1 and a PSM at node 2.
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, "drive:1,psm:2");
            SimNetwork.Reload();
            // The application folder is the folder of the test assembly, taken from its CodeBase
            // URI.
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(DriveControlTests).Assembly.CodeBase).LocalPath));
            // Disconnecting first lets ConnectToNet start from a known state even if an earlier
            // test left the bus open.
            BusManager.Instance.DisconnectFromNet();
            // Devices left by earlier tests hold the bus of their node, which serves its first device.
            foreach (Device left in DeviceManager.Instance.Devices.ToList())
            {
                DeviceManager.Instance.Remove(left);
            }
            // The simulated network must offer exactly one network for the EtherCAT bus type, or
            // Single throws.
            BusManager.Instance.CurrentBusType = enumBusType.EtherCATBus;
            Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));
            // The search is limited to node 1 and must find exactly one drive there; the PSM at
            // node 2 is not looked for.
            DriveDevice drive = BusManager.Instance.SearchForConnectedDevices(1, 1, false).OfType<DriveDevice>().Single();
            DeviceManager.Instance.Add(drive);
            // The drive is registered with DeviceManager before going online, since TryGoOnline
            // acts on a managed device.
            Assert.True(DeviceManager.Instance.TryGoOnline(drive, false));
            return drive;
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls for at most 200 times 25 ms, about five seconds, then returns without failing;
            // the caller's following assertion reports a timeout.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(25);
            }
        }

        /// <summary>
        /// With cyclic EtherCAT the drive control sends each command as process data and follows the
        /// status word the simulated drive answers with in its transmit PDO: through the state machine
        /// to operation enabled and back by quick stop, a fault reset, and a mode of operation.
        /// </summary>
        [Fact]
        public void Ds402DriveControlTakesTheDriveToOperationEnabledAndBackOverProcessData()
        {
            // Cyclic communication must be switched on before OnlineDrive so the drive is brought
            // online with process data exchange; finally switches it back off for later tests.
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = true;
            DriveDevice drive = OnlineDrive();
            try
            {
                SimNode node = SimNetwork.ForBus("ethercat").GetNode(1);
                DriveControlDs402 control = DriveControlDs402.GetDriveControl(drive);
                // After going online the drive first reports switch-on disabled through its status
                // word; the wait covers the first process data cycles.
                WaitFor(() => control.CurrentState == DriveStates.SwitchOnDisabled);
                Assert.Same(DriveStates.SwitchOnDisabled, control.CurrentState);
                // No single command leads from switch-on disabled to operation enabled.
                Assert.False(control.TransitionToState(DriveStates.OperationEnabled));
                // Quick stop option code 6: the drive stays in quick stop active after stopping.
                Assert.Equal(0u, drive.WriteSync(new ODMultiplexer(0x605A), (short)6));

                // Each step is a single DS402 transition from the previous state, and the loop
                // waits for the reported status to catch up before checking it.
                foreach (IDeviceState step in new[] { DriveStates.ReadyToSwitchOn, DriveStates.SwitchedOn, DriveStates.OperationEnabled, DriveStates.QuickStopActive, DriveStates.SwitchOnDisabled })
                {
                    Assert.True(control.TransitionToState(step));
                    WaitFor(() => control.CurrentState == step);
                    Assert.Same(step, control.CurrentState);
                }
                // After quick stop and disabling, the controlword object 0x6040 on the simulated
                // node reads zero.
                Assert.Equal(0, BitConverter.ToUInt16(node.GetObject(0x6040, 0).Value, 0));

                // The simulated node raises an emergency, which the drive control must see as the
                // fault state.
                node.RaiseEmergency(0x2310, 0x01);
                WaitFor(() => control.CurrentState == DriveStates.Fault);
                // From fault, the transition to switch-on disabled is taken as a fault reset.
                Assert.True(control.TransitionToState(DriveStates.SwitchOnDisabled));
                WaitFor(() => control.CurrentState == DriveStates.SwitchOnDisabled);
                Assert.Same(DriveStates.SwitchOnDisabled, control.CurrentState);

                Assert.True(control.SetModeSync(enumModesOfOperation.pp_mode, 10000));
                // The simulated node's modes of operation display object 0x6061 reads 1 after
                // profile position mode was set.
                Assert.Equal(1, (sbyte)node.GetObject(0x6061, 0).Value[0]);
            }
            finally
            {
                // The drive is removed before disconnecting so no later test finds it still
                // holding the bus.
                DeviceManager.Instance.Remove(drive);
                BusManager.Instance.DisconnectFromNet();
                BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = false;
            }
        }

        [Fact]
        public void CamProfileUploadedToTheDriveComesBackTheSame()
        {
            DriveDevice drive = OnlineDrive();
            try
            {
                ReadOnlyCollection<string> messages;
                CamProfile profile = ParseFile("basic.cam", true, out messages);
                // CamControl is obtained from the drive's DS402 control, so cam file transfer runs
                // over the same online device.
                CamControl cam = CamControl.GetCamControl(DriveControlDs402.GetDriveControl(drive));

                // The callback returns true for every progress percentage, so the transfer is
                // never cancelled.
                Assert.True(cam.TransmitCamProfileFile(profile, 2, percent => true));
                byte[] stored;
                // Profile slot 2 is stored on the drive as Profile3.cam, one above the slot number
                // used in the call.
                Assert.True(SimNetwork.ForBus("ethercat").GetNode(1).GetFile("DSP/fs/Profile3.cam", out stored));

                CamProfile downloaded;
                Assert.True(cam.GetCamProfileFile(2, out downloaded));
                // Reading slot 2 back must give a profile that serializes to exactly the XML of
                // the one sent.
                Assert.Equal(profile.Serialize().OuterXml, downloaded.Serialize().OuterXml);
                // Slot 8 holds no profile, so the read fails.
                Assert.False(cam.GetCamProfileFile(8, out downloaded));
            }
            finally
            {
                DeviceManager.Instance.Remove(drive);
                BusManager.Instance.DisconnectFromNet();
            }
        }

        /// <summary>
        /// The homing method and its home offset are configured through HomingControl; started in
        /// homing mode with operation enabled, the drive reports homing attained at the home offset.
        /// </summary>
        [Fact]
        public void HomingConfiguredAndStartedReachesHomingAttained()
        {
            BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = true;
            DriveDevice drive = OnlineDrive();
            try
            {
                DriveControlDs402 control = DriveControlDs402.GetDriveControl(drive);
                Homing.HomingControl homing = Homing.HomingControl.GetHomingControl(control);
                // Exactly one available method must carry this name, and it must be supported by
                // the simulated drive.
                Homing.HomingMethod method = homing.AllHomingMethods.Single(m => m.Name == "Homing on current position");
                Assert.True(method.IsAvailableOnDrive(drive));
                homing.CurrentHomingMethod = method;
                Assert.Same(method, homing.CurrentHomingMethod);
                ((Homing.HomingParameter<int>)method.Parameters.Single(p => p.Name == "Home offset")).Value = 5000;

                WaitFor(() => control.CurrentState == DriveStates.SwitchOnDisabled);
                // Homing needs operation enabled, reached one DS402 transition at a time from
                // switch-on disabled.
                foreach (IDeviceState step in new[] { DriveStates.ReadyToSwitchOn, DriveStates.SwitchedOn, DriveStates.OperationEnabled })
                {
                    Assert.True(control.TransitionToState(step));
                    WaitFor(() => control.CurrentState == step);
                }
                // Homing mode must be confirmed by the drive, within the given timeout, before
                // homing starts.
                Assert.True(control.SetModeSync(enumModesOfOperation.hm_mode, 10000));
                homing.StartOrContinueHoming();
                // In homing mode, status word bit 12 signals homing attained.
                WaitFor(() => control.CurrentMode.GetStatusBitValue(12));
                Assert.True(control.CurrentMode.GetStatusBitValue(12));
                // A process data update queued before the homing may still overwrite the read value.
                int position = 0;
                // The read is retried until it succeeds and gives 5000, because an older process
                // data value can overwrite the object briefly.
                WaitFor(() => drive.ReadSync(new ODMultiplexer(0x6064), out position) == 0 && position == 5000);
                Assert.Equal(0u, drive.ReadSync(new ODMultiplexer(0x6064), out position));
                Assert.Equal(5000, position);
            }
            finally
            {
                DeviceManager.Instance.Remove(drive);
                BusManager.Instance.DisconnectFromNet();
                BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = false;
            }
        }

        /// <summary>
        /// Touch probe 1 configured to capture positive edges continuously: the configuration word
        /// reaches the drive, and the drive's capture comes back as status events.
        /// </summary>
        [Fact]
        public void TouchProbeConfigurationIsTransmittedAndCapturesComeBackAsEvents()
        {
            DriveDevice drive = OnlineDrive();
            SimNode node = SimNetwork.ForBus("ethercat").GetNode(1);
            TouchProbe.TouchProbeControl probe = DriveControlDs402.GetDriveControl(drive).TouchProbe;
            try
            {
                // Position actual value 0x6064 is set to 1234 so the capture has a known position
                // to store.
                node.SetValue(0x6064, 0, BitConverter.GetBytes(1234));
                ManualResetEventSlim captured = new ManualResetEventSlim();
                ushort counter = 0;
                // The handler records the latest positive-edge count for probe 1 and releases the
                // wait below.
                probe.TouchProbeStatus.TouchProbe1PositiveEdgeCounterUpdated += (sender, value) => { counter = value; captured.Set(); };

                probe.TouchProbe1Config.TriggerType = TouchProbe.TouchProbeTrigger.Continuous;
                probe.TouchProbe1Config.SamplingConfigPositive = TouchProbe.TouchProbeSamplingConfig.Enable;
                probe.TouchProbe1Config.Enable();
                // Configuration 1 carries the probe 1 setup; the wait below checks the full touch
                // probe function word 0x60B8 on the node.
                probe.TransmitConfiguration(1);
                // Probe 2 is sent with its ignore bit.
                WaitFor(() => BitConverter.ToUInt16(node.GetObject(0x60B8, 0).Value, 0) == 0x8013);
                // 0x8013 combines probe 2's ignore bit with the bits set above for enable,
                // continuous triggering and positive-edge sampling of probe 1.
                Assert.Equal(0x8013, BitConverter.ToUInt16(node.GetObject(0x60B8, 0).Value, 0));

                // Status events arrive only after Start; Stop in finally ends them.
                probe.TouchProbeStatus.Start();
                Assert.True(captured.Wait(5000));
                Assert.True(counter >= 1);
                int position;
                // The captured positive-edge position 0x60BA equals the position set before
                // capture.
                Assert.Equal(0u, drive.ReadSync(new ODMultiplexer(0x60BA), out position));
                Assert.Equal(1234, position);
                ushort status;
                Assert.Equal(0u, drive.ReadSync(new ODMultiplexer(0x60B9), out status));
                // The mask keeps the low three bits of each status byte: probe 2's bits must be
                // clear while probe 1 has its two lowest bits set.
                Assert.Equal(0x0003, status & 0x0707);
            }
            finally
            {
                probe.TouchProbeStatus.Stop();
                // The probe is disabled and sent again, and the wait for bit 0 of 0x60B8 to clear
                // keeps later tests from seeing an armed probe.
                probe.TouchProbe1Config.Disable();
                probe.TransmitConfiguration(1);
                WaitFor(() => (node.GetObject(0x60B8, 0).Value[0] & 0x01) == 0);
                DeviceManager.Instance.Remove(drive);
                BusManager.Instance.DisconnectFromNet();
            }
        }
    }
}
