/*
 * Wraps one device's configuration so it can be pulled from the device, written back to it or to
 * another device, and saved to disk. TakeDeviceBackup and RestoreDeviceBackup both work through
 * the ConfigParamEditor held in Editor, which owns the parameter values. Save packs the editor's
 * config entries and an XML manifest into an in-memory zip, encrypts it as Base64 to Path, and on
 * success writes a second encrypted .dat file next to it. Path changes are passed on to the editor
 * so both refer to the same location.
 */
using System.Threading.Tasks;
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Linq;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.ConfigParam;
using Dorrevia.Toolbox.BusinessLogic.ActionStep;
using System.Linq;
using Dorrevia.Toolbox.ExtensionSet1.Util;

namespace Dorrevia.Toolbox.ExtensionSet1.DeviceBackup
{
    public class DeviceBackup : Backup
    {
        private Device m_Device;

        private string m_Path;

        internal ConfigParamEditor Editor { get; private set; }

        internal override string Id { get => m_Device.ID.ToString(); }
        internal override string DeviceType
        {
            get
            {
                // Lower-cases the whole type name and then upper-cases its first letter, so "ABC"
                // becomes "Abc"; an empty type name would throw at devType[0].
                string devType = Util.GetDeviceType(m_Device).ToLower();
                return (Char.ToUpper(devType[0]) + devType.Substring(1));
            }
        }
        internal override string Path 
        { 
            get => m_Path; 
            set
            {
                // With no editor, as after the parameterless constructor, only the local field is
                // updated.
                if (Editor != null)
                    Editor.CurrentPath = value; 
                m_Path = value;
            }
        }

        internal string AppType
        {
            // "X3" pads to at least three upper-case hex digits, so a code of 26 gives "0x01A".
            get { return "0x" + m_Device.FirmwareVersion.ApplicationTypeCode.ToString("X3"); }
        }

        internal string FirmwareVersion 
        {
            get { return m_Device.FirmwareVersion.VersionString; }
        }
                

        internal enumBackupState State
        {
            // Full whenever an editor holds the parameter values, Partial otherwise.
            get
            {
                if (Editor != null)
                   return enumBackupState.Full;
                return enumBackupState.Partial;
            }
        }
        public DeviceBackup(Device device, ConfigParamEditor editor) : this()
        {
            m_Device = device;
            Editor = editor;
        }
        /// <summary>
        /// Builds a fresh editor bound to the same device.
        /// </summary>
        public DeviceBackup(Device dev) : this(dev, new ConfigParamEditor(dev)) { }
        public DeviceBackup() : base(enumBackupType.Single) { }

        //Pulling the device options and config will not affect the states of any ConfigParams
        //Either option or config values, or both, can be loaded into a device
        internal async Task<string> TakeDeviceBackup()
        {
            // Options are pulled first, and only a null or empty message lets the config pull run;
            // a non-empty message from the options pull is returned without touching the config.
            var m = await Editor.PullDeviceOptions();
            if (string.IsNullOrEmpty(m))
            {
                m = await Editor.PullDeviceConfig(ConfigParameter.ImportParamsOptions.REPLACE_CURRENT_VALUES);
            }
            return m;
        }

        internal async Task<string> RestoreDeviceBackup(Device device)
        {
            //Since the option params and comm module params do not share the same ConfigParamEditor,
            //   reset the editor based on the current device
            if (m_Device != device)
            {
                // Runs only when the target differs; the new editor takes over the existing
                // ConfigParameter, so the values taken from the old device are what WriteToDevice
                // writes.
                m_Device = device;
                ConfigParamEditor newEditor = new ConfigParamEditor(m_Device);                
                newEditor.ConfigParameter = Editor.ConfigParameter;                
                Editor = newEditor;
            }
            return (await Editor.WriteToDevice());
        }

        internal void AddToZipArchive(ZipArchive archive)
        {
            Editor.AddConfigToZipArchive(archive);
        }
        internal override bool Save()
        {
            // The .dat file is written only after the backup file succeeds, and its folder is
            // taken from Path.
            var saved = SaveToBackupFile(Path);
            if (saved)
            {
                saved = SaveToEncryptedFile(System.IO.Path.GetDirectoryName(Path));
            }
            return saved;
        }

        internal bool SaveToEncryptedFile(string folderPath)
        {
            // Built from device type and ID, so a device of type X with ID 5 gives "X_5.dat" in
            // the given folder.
            string name = m_Device.DeviceType.ToString() + "_" + m_Device.ID.ToString() + ".dat";
            name = System.IO.Path.Combine(folderPath, name);
            return Editor.Save(name);            
        }

        private bool SaveToBackupFile(string fileName)
        {
            try
            {
                using (MemoryStream mstr = new MemoryStream())
                {
                    // leaveOpen is true so the memory stream survives disposing the archive;
                    // disposing first is what completes the zip, so ToArray below sees the
                    // finished data.
                    using (ZipArchive archive = new ZipArchive(mstr, ZipArchiveMode.Create, true))
                    {
                        AddToZipArchive(archive);
                        var m = BuildManifestFile();
                        using (StreamWriter writer = new StreamWriter(archive.CreateEntry(MANIFEST_FILE).Open()))
                        {
                            writer.Write(m);
                        }
                    }
                    return FileHelper.EncryptToFile(Convert.ToBase64String(mstr.ToArray()), fileName, FileHelper.KeyEnum.MAIN_KEY);
                }
            }
            catch
            {
                // Any exception while zipping or encrypting is reported as false instead of
                // propagating.
                return false;
            }
        }

        private string BuildManifestFile()
        {
            // The timestamp is local time in the current culture's format; the single Device
            // element carries the same fields MultiDeviceBackup writes for each of its devices.
            XElement manifestFile = new XElement("DeviceBackup",
                            new XElement("Timestamp", DateTime.Now.ToString()),
                            new XElement("Devices",
                            new XElement("Device",
                                new XAttribute("Id", m_Device.ID.ToString()),
                                new XElement("ApplicationType", AppType),
                                new XElement("FirmwareVersion", FirmwareVersion))),
                            new XElement("Name", Name),
                            new XElement("Description", Description),
                            new XElement("Result", Result));
            return manifestFile.ToString();
        }

        internal override bool IsCompatibleWithDevice(Device device)
        {            
            // The 0xFF0F mask ignores bits 4 to 7 of the application type code, so 0x1234 and
            // 0x1274 both reduce to 0x1204 and count as compatible.
            return (m_Device.FirmwareVersion.ApplicationTypeCode & 0xFF0F) == (device.FirmwareVersion.ApplicationTypeCode & 0xFF0F);
        }
    }    
}
