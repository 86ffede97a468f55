/*
 * Backs up, restores, factory-resets and group-writes configuration parameters on simulated
 * EtherCAT devices through the DeviceBackup plug-in. Each test gets a fresh instance. The
 * constructor reloads the simulated network with a drive at node 1 and a PSM at node 2, connects,
 * takes both devices online, and places an options and a config file on the PSM. Dispose undoes
 * all of this and removes the per-test temp folder. ReadFromDevice pulls options and configuration
 * into a fresh ConfigParamInterface, so the value it returns is what the device holds. An empty
 * string from the async calls means success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dorrevia.Common.ConfigurationParameter;
using Dorrevia.Common.ConfigurationParameter.ConfigParam;
using Dorrevia.Stubs.Simulation;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.DeviceBackup;
using Dorrevia.Toolbox.Util;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// The DeviceBackup plug-in on the EtherCAT stand-in with a simulated drive at node 1, holding the
    /// configuration parameter files it starts with, and PSM at node 2, holding this class's files.
    /// </summary>
    [Collection("BusManager")]
    public class DeviceBackupTests : IDisposable
    {
        /// <summary>
        /// The path of the parameter inside the configuration XML, group then name.
        /// </summary>
        private const string PARAMETER = "Limits/MaxCurrent";

        /// <summary>
        /// Format argument {0} is the application type. The XML defines MaxCurrent with range 0 to
        /// 100 and default 10, and Poles with range 1 to 50 and default 4.
        /// </summary>
        private const string OPTIONS =
            "<ConfigurationDataOptions><DeviceData><AppType>{0}</AppType><ParameterVersion><Major>1</Major><Minor>0</Minor></ParameterVersion></DeviceData>" +
            "<Limits><MaxCurrent><ParameterName>Maximum current</ParameterName><Description>Current limit</Description><MinValue>0</MinValue>" +
            "<MaxValue>100</MaxValue><DefaultValue>10</DefaultValue><DataType>UINT16</DataType><Attributes>0</Attributes></MaxCurrent></Limits>" +
            "<Motor><Poles><ParameterName>Pole pairs</ParameterName><Description>Pole pairs</Description><MinValue>1</MinValue>" +
            "<MaxValue>50</MaxValue><DefaultValue>4</DefaultValue><DataType>UINT16</DataType><Attributes>0</Attributes></Poles></Motor></ConfigurationDataOptions>";

        /// <summary>
        /// {0} is the application type and {1} is the MaxCurrent value. Poles is always 5.
        /// </summary>
        private const string CONFIG =
            "<ConfigurationData><DeviceData><AppType>{0}</AppType><ParameterVersion><Major>1</Major><Minor>0</Minor></ParameterVersion></DeviceData>" +
            "<Limits><MaxCurrent>{1}</MaxCurrent></Limits><Motor><Poles>5</Poles></Motor></ConfigurationData>";

        /// <summary>
        /// A GUID subfolder keeps each instance's backup files apart. Dispose deletes it
        /// recursively.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "DeviceBackupTests", Guid.NewGuid().ToString("N"));
        private readonly Device m_Drive;
        private readonly Device m_Psm;

        /// <summary>
        /// The application and software types are read once, before any device is searched.
        /// </summary>
        static DeviceBackupTests()
        {
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(DeviceBackupTests).Assembly.CodeBase).LocalPath));
            // The application and software types are read here so that devices found on the bus
            // can be set up.
            DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
        }

        public DeviceBackupTests()
        {
            // The setting must be set before Reload for the simulated network to pick up the two
            // nodes.
            Environment.SetEnvironmentVariable(SimNetwork.SettingName, "drive:1,psm:2");
            SimNetwork.Reload();
            // Any connection left by another test in the collection is dropped before the bus type
            // is switched.
            BusManager.Instance.DisconnectFromNet();
            BusManager.Instance.CurrentBusType = enumBusType.EtherCATBus;
            Assert.True(BusManager.Instance.ConnectToNet(BusManager.Instance.Networks.Single()));

            // The search covers ids 1 to 2, which matches the two simulated nodes.
            List<Device> found = BusManager.Instance.SearchForConnectedDevices(1, 2, false);
            m_Drive = found.Single(d => d.ID == 1);
            m_Psm = found.Single(d => d.ID == 2);

            foreach (Device device in found)
            {
                DeviceManager.Instance.Add(device);
                Assert.True(DeviceManager.Instance.TryGoOnline(device, false));
            }

            // The application type code is masked with 0xF0F before it goes into the XML. The PSM
            // starts with MaxCurrent 17 and Poles 5.
            StoreOnDevice(2, "ConfigParamOptions.dat", string.Format(OPTIONS, m_Psm.FirmwareVersion.ApplicationTypeCode & 0xF0F));
            StoreOnDevice(2, "ConfigParam.dat", string.Format(CONFIG, m_Psm.FirmwareVersion.ApplicationTypeCode & 0xF0F, 17));
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            // Both devices are taken offline and removed from the shared DeviceManager before the
            // bus disconnects, so the next test starts with no devices.
            foreach (Device device in new[] { m_Drive, m_Psm })
            {
                DeviceManager.Instance.TryGoOffline(device);
                DeviceManager.Instance.Remove(device);
            }
            BusManager.Instance.DisconnectFromNet();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Puts a configuration file, encrypted as the Toolbox writes it, into the device's file store.
        /// </summary>
        private static void StoreOnDevice(byte node, string name, string xml)
        {
            // The XML is encrypted into a temp file with ALTERNATE_KEY. Its bytes are copied into
            // the node's DSP/fs folder, and the temp file is then deleted.
            string file = Path.GetTempFileName() + ".dat";
            Assert.True(FileHelper.EncryptToFile(xml, file, FileHelper.KeyEnum.ALTERNATE_KEY));
            Assert.True(SimNetwork.ForBus("ethercat").GetNode(node).PutFile("DSP/fs/" + name, File.ReadAllBytes(file)));
            File.Delete(file);
        }

        private static async Task<string> ReadFromDevice(Device device, string parameter = PARAMETER)
        {
            // A new editor means no local edits are returned, only what is pulled from the device.
            ConfigParamInterface editor = new ConfigParamInterface(device);
            Assert.Equal(string.Empty, await editor.PullDeviceOptions());
            Assert.Equal(string.Empty, await editor.PullDeviceConfig(ConfigParameter.ImportParamsOptions.All));
            return editor.ConfigParameter.GetParameterValue(parameter);
        }

        [Fact]
        public void TheToolboxRegistersTheBackupToolAndItsFactoryCreatesIt()
        {
            // Single fails unless exactly one registered extension type has DeviceBackupUI as its
            // runtime type.
            FormExtensionType backupTool = ExtensionEnvironment.Instance.Extensions.Single(type => type.RuntimeType == typeof(DeviceBackupUI));

            // No device is passed when the form is loaded.
            ExtensionForm form = ExtensionEnvironment.Instance.LoadExtensionForm(backupTool, null);
            Assert.IsType<DeviceBackupUI>(form);
            form.Close();
        }

        [Fact]
        public async Task BackupOfDriveIsSavedAndRestoredAfterAParameterChange()
        {
            Backup backup = DeviceBackupUI.CreateBackup(new List<Device> { m_Drive }, m_Folder, "Before change", "Drive 1");
            // Taking the backup writes the backup file and exactly one .dat file into its folder.
            Assert.Equal(string.Empty, await DeviceBackupUI.TakeBackup(backup));
            Assert.True(File.Exists(backup.Path));
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(backup.Path), "*.dat"));

            ConfigParamInterface editor = new ConfigParamInterface(m_Drive);
            Assert.Equal(string.Empty, await editor.PullDeviceOptions());
            Assert.Equal(string.Empty, await editor.PullDeviceConfig(ConfigParameter.ImportParamsOptions.All));
            ParamConfigurationProperty property;
            Assert.True(editor.TryGetProperty(PARAMETER, out property));
            // The drive starts with MaxCurrent 10, so this edit changes it to 15.
            property.Value = "15";
            Assert.Equal(string.Empty, await editor.WriteToDevice());
            Assert.Equal("15", await ReadFromDevice(m_Drive));

            Backup read;
            // The backup is read back from disk rather than taken from memory, so the restore
            // below uses the saved file.
            Assert.True(BackupUtil.ReadFromFile(backup.Path, out read));
            Assert.Equal("Before change", read.Name);
            Assert.Equal(string.Empty, await DeviceBackupUI.RestoreBackup(read, m_Drive));
            // The restore puts back 10, the value saved before the change.
            Assert.Equal("10", await ReadFromDevice(m_Drive));
        }

        [Fact]
        public void DamagedBackupFileIsNotRead()
        {
            string path = Path.Combine(m_Folder, "Damaged.bck");
            // The file is properly encrypted but its content is not a backup, so reading it must
            // fail.
            Assert.True(FileHelper.EncryptToFile("damaged backup", path, FileHelper.KeyEnum.MAIN_KEY));

            Backup read;
            Assert.False(BackupUtil.ReadFromFile(path, out read));
        }

        [Fact]
        public async Task MultiDeviceBackupOfTwoDevicesIsSavedAndReadBack()
        {
            Backup backup = DeviceBackupUI.CreateBackup(new List<Device> { m_Drive, m_Psm }, m_Folder, "Line 1", "Both");
            Assert.Equal(string.Empty, await DeviceBackupUI.TakeBackup(backup));

            Backup read;
            Assert.True(BackupUtil.ReadFromFile(backup.Path, out read, false));
            MultiDeviceBackup multi = Assert.IsType<MultiDeviceBackup>(read);
            Assert.Equal("Line 1", multi.Name);
            // The drive's saved MaxCurrent is 10 and the PSM's is the 17 written by the
            // constructor. The order of the entries follows the device list given to CreateBackup.
            Assert.Equal(new[] { "1:10", "2:17" },
                multi.Backups.Select(bck => bck.Id + ":" + bck.Editor.ConfigParameter.GetParameterValue(PARAMETER)));
        }

        [Fact]
        public async Task RestoringADriveBackupToAPsmIsRefused()
        {
            Backup backup = DeviceBackupUI.CreateBackup(new List<Device> { m_Drive }, m_Folder, "Drive", "");
            Assert.Equal(string.Empty, await DeviceBackupUI.TakeBackup(backup));
            byte[] before;
            // The PSM's config bytes are kept so the refused restore can be shown to leave them
            // untouched.
            Assert.True(SimNetwork.ForBus("ethercat").GetNode(2).GetFile("DSP/fs/ConfigParam.dat", out before));

            Backup read;
            Assert.True(BackupUtil.ReadFromFile(backup.Path, out read));
            // Any non-empty result is a refusal message.
            Assert.NotEqual(string.Empty, await DeviceBackupUI.RestoreBackup(read, m_Psm));

            byte[] after;
            Assert.True(SimNetwork.ForBus("ethercat").GetNode(2).GetFile("DSP/fs/ConfigParam.dat", out after));
            Assert.Equal(before, after);
            Assert.Equal("17", await ReadFromDevice(m_Psm));
        }

        [Fact]
        public async Task FactoryResetWritesTheDefaultValuesToTheDevice()
        {
            ConfigParamInterface editor = new ConfigParamInterface(m_Psm);

            // FactoryReset writes the option defaults to the PSM. MaxCurrent goes from 17 to 10
            // and Poles from 5 to 4.
            Assert.Equal(string.Empty, await editor.FactoryReset());

            Assert.Equal("10", await ReadFromDevice(m_Psm));
            Assert.Equal("4", await ReadFromDevice(m_Psm, "Motor/Poles"));
        }

        [Fact]
        public async Task WritingAGroupSendsOnlyThatGroupsValues()
        {
            ConfigParamInterface editor = new ConfigParamInterface(m_Drive);
            Assert.Equal(string.Empty, await editor.PullDeviceOptions());
            Assert.Equal(string.Empty, await editor.PullDeviceConfig(ConfigParameter.ImportParamsOptions.All));
            ParamConfigurationProperty property;
            Assert.True(editor.TryGetProperty(PARAMETER, out property));
            property.Value = "15";
            // Both edits are made, but only the Limits group is written below.
            Assert.True(editor.TryGetProperty("Motor/PolePairs", out property));
            property.Value = "8";

            Assert.Equal(string.Empty, await editor.WriteGroupToDevice("Limits", false));

            Assert.Equal("15", await ReadFromDevice(m_Drive));
            // PolePairs keeps the drive's starting 5 because it lies outside the written group.
            Assert.Equal("5", await ReadFromDevice(m_Drive, "Motor/PolePairs"));
        }
    }
}
