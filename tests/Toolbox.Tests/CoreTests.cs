/*
 * Builds devices without a bus from the description files in the application's Config folder and
 * checks what comes out. The static constructor points MainForm at the test assembly's folder
 * before any test runs. CreateOffline then turns an application type code and a major firmware
 * version into a device through Device.CreateDevice with no baud rate. The tests cover which
 * device class each application type gives, object dictionary defaults, offline writes with change
 * notification through Listener, the multiplexer comparer, and the null result with a logged line
 * when a firmware or description file is not found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// Device model core: devices created offline from the shipped Config, their object
    /// dictionary, and the error paths of the creation.
    /// </summary>
    public class CoreTests
    {
        private static readonly string ConfigFolder;

        /// <summary>
        /// LoadApplicationFolder must run before ApplicationFolder is read. The folder comes from
        /// the assembly's CodeBase URI, turned into a local path.
        /// </summary>
        static CoreTests()
        {
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(CoreTests).Assembly.CodeBase).LocalPath));
            ConfigFolder = Path.Combine(MainForm.ApplicationFolder, "Config");
        }

        private static Device CreateOffline(ushort applicationType, ushort major = 1)
        {
            var firmware = new FirmwareVersion(major, 0, 0) { ApplicationTypeCode = applicationType };
            // When ProductFamily returns 15 the shared generic description is used. Otherwise the
            // file is named after the lowercased DeviceType name, so a firmware whose DeviceType
            // is Drive gives firmware_drive.
            string file = "firmware_" + (ApplicationTypes.ProductFamily(applicationType) == 15 ? "generic" : firmware.DeviceType.ToString().ToLower());
            // Node id 5 and the final false are fixed for every offline device these tests create.
            return Device.CreateDevice(enumBaudrate.NONE, firmware, 5, file, ConfigFolder, false);
        }

        private class Listener : IOdeValueChangedEventListener
        {
            /// <summary>
            /// Each change is kept as "old-&gt;new". The list is locked both here and where the
            /// test reads it, because the callback may run on another thread.
            /// </summary>
            public readonly List<string> Seen = new List<string>();
            /// <summary>
            /// This is an AutoResetEvent, so each WaitOne in a test takes exactly one signal.
            /// Waiting once per change keeps the waits paired with the notifications.
            /// </summary>
            public readonly AutoResetEvent Called = new AutoResetEvent(false);

            public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
            {
                lock (Seen)
                {
                    Seen.Add(e.OldValue + "->" + e.Value);
                }
                Called.Set();
            }
        }

        [Theory]
        [InlineData((ushort)0x310, typeof(DriveDevice), enumDeviceType.Drive)]
        [InlineData((ushort)0x610, typeof(PsmDevice), enumDeviceType.Psm)]
        [InlineData((ushort)0x710, typeof(DamDevice), enumDeviceType.Dam)]
        [InlineData((ushort)0x440, typeof(SabDevice), enumDeviceType.Sab)]
        [InlineData((ushort)0x910, typeof(AcmDevice), enumDeviceType.Acm)]
        [InlineData((ushort)0xF10, typeof(GenericDevice), enumDeviceType.Unknown)]
        public void CreatesEachDeviceTypeOfflineFromTheShippedConfig(ushort applicationType, Type deviceClass, enumDeviceType deviceType)
        {
            Device device = CreateOffline(applicationType);

            Assert.IsType(deviceClass, device);
            Assert.Equal(deviceType, device.DeviceType);
            Assert.Equal(OnlineState.offline, device.State);
            uint vendor;
            // The entry's default comes from the description file even though nothing was read
            // from a device.
            Assert.True(device.TryGetParameter(new ODMultiplexer(0x1018, 1), out ObjectDictionaryEntry<uint> entry));
            Assert.Equal(0xD5u, entry.DefaultValue);
            // An offline device has no current value, so this lookup fails even though the entry
            // and its default exist.
            Assert.False(device.TryGetCurrentValue(new ODMultiplexer(0x1018, 1), out vendor));
        }

        [Fact]
        public void DriveDescriptionGivesTheDs402ProfileAndEmergencyTexts()
        {
            var drive = (DriveDevice)CreateOffline(0x320);

            Assert.Equal(enumDriveProfile.Ds402, drive.DriveProfile);
            Assert.Equal("Following error", drive.GetEmergencyCodeDefinition(0x8611));
            Assert.Equal("Unknown error code", drive.GetEmergencyCodeDefinition(0x1234));
        }

        [Fact]
        public void OfflineEntryTakesWrittenValueResetsToDefaultAndTellsListeners()
        {
            Device device = CreateOffline(0x310);
            var mux = new ODMultiplexer(0x6081);
            var listener = new Listener();
            Assert.True(device.AddEventListener(mux, listener));

            // The entry's default is 1000, so this write produces the first notification,
            // "1000->2500".
            device.WriteOffline(mux, 2500);
            Assert.True(listener.Called.WaitOne(5000));
            Assert.True(device.TryGetParameter(mux, out ObjectDictionaryEntry<uint> entry));
            Assert.Equal(2500u, entry.Value);
            // The value stays marked invalid after an offline write.
            Assert.False(entry.IsValid);

            uint read;
            // ReadSync reports that the device is unreachable but still hands out the locally held
            // value of 2500.
            Assert.Equal((uint)DeviceReadWriteCodes.DeviceReadCodes.TOOLBOX_DEVICE_UNREACHABLE, device.ReadSync(mux, out read));
            Assert.Equal(2500u, read);

            device.ResetToDefaultValue(mux);
            Assert.True(listener.Called.WaitOne(5000));
            // The reset raises a second notification, "2500->1000", back to the default.
            Assert.Equal(1000u, entry.Value);
            lock (listener.Seen)
            {
                Assert.Equal(new[] { "1000->2500", "2500->1000" }, listener.Seen);
            }

            // Index 0x6999 has no entry, so the write is refused with the read code
            // OBJECT_NONEXISTANT.
            Assert.Equal((uint)DeviceReadWriteCodes.DeviceReadCodes.OBJECT_NONEXISTANT, device.WriteSync(new ODMultiplexer(0x6999), 1));
        }

        [Fact]
        public void MultiplexerComparerMatchesIndexAndSubindexOnly()
        {
            var comparer = new ODMultiplexerComparer();
            var set = new HashSet<ODMultiplexer>(comparer)
            {
                new ODMultiplexer(0x6040),
                new ODMultiplexer(0x6040, 0),
                new ODMultiplexer(0x6040, 1),
                new ODMultiplexer(0x6041)
            };

            // A multiplexer given without a subindex equals the one with subindex 0. So four
            // inserts leave three members: 0x6040, 0x6040/1 and 0x6041.
            Assert.Equal(3, set.Count);
            Assert.Contains(new ODMultiplexer(0x6040, 1), set);
            // Comparing with null gives false rather than throwing.
            Assert.False(((IEqualityComparer<ODMultiplexer>)comparer).Equals(new ODMultiplexer(0x6040), null));
        }

        [Fact]
        public void UnknownFirmwareOrMissingDescriptionGivesNoDeviceAndAnErrorLine()
        {
            // No description exists for major version 9, so no device is created and a line naming
            // the version and type is written to StandardOutput.
            Assert.Null(CreateOffline(0x310, major: 9));
            Assert.Contains(StandardOutput.Lines, l => l.Contains("Firmware version 9 of application type 0x310 is not described"));

            var firmware = new FirmwareVersion(1, 0, 0) { ApplicationTypeCode = 0x310 };
            Assert.Null(Device.CreateDevice(enumBaudrate.NONE, firmware, 6, "firmware_missing", ConfigFolder, false));
            Assert.Contains(StandardOutput.Lines, l => l.Contains("firmware_missing.dat does not exist"));
        }
    }
}
