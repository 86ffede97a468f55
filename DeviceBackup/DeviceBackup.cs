/*
 * Represents a backup of one device's configuration, holding the device and the
 * ConfigParamInterface that carries its parameters. Saving writes an encrypted .bck archive with
 * the configuration and Manifest.xml, then a .dat copy of the configuration beside it. A change to
 * Name or Description either rewrites the manifest of the file at Path or, when the backup belongs
 * to a MultiDeviceBackup, raises MetadataChanged so the parent rewrites the combined manifest.
 * Restoring temporarily swaps in the target device and a new editor, loads the stored
 * configuration and writes it to the device.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Xml.Linq;

using Dorrevia.Common.ConfigurationParameter;
using Dorrevia.Common.ConfigurationParameter.ConfigParam;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Util;

namespace Dorrevia.Toolbox.DeviceBackup
{
    public class DeviceBackup : Backup
    {
        /// <summary>
        /// Source of Id, DeviceType, AppType and FirmwareVersion. Only the two-argument constructor
        /// sets it, and RestoreDeviceBackup swaps it temporarily.
        /// </summary>
        private Device m_Device;

        /// <summary>
        /// Raised instead of a manifest rewrite when HasParent is true, so that the parent group
        /// rewrites its own manifest.
        /// </summary>
        internal event EventHandler MetadataChanged;

        #region Properties
        internal ConfigParamInterface Editor { get; set; }
        /// <summary>
        /// Set by the MultiDeviceBackup constructor for each of its children.
        /// </summary>
        internal bool HasParent { get; set; }
        public override string Id
        {
            get => m_Device.ID.ToString();
        }
        public override string DeviceType => ApplicationTypes.GetPreciseDeviceType(m_Device);
        public override string Name
        {
            get => m_Name;
            set
            {
                m_Name = value;

                // A standalone backup rewrites Manifest.xml inside the encrypted file at Path; the
                // bool result of UpdateManifest is ignored here.
                if (HasParent == true)
                {
                    MetadataChanged?.Invoke(this,new EventArgs());
                }
                else
                {
                    UpdateManifest();
                }
            }
        }
        public override string Description
        {
            get => m_Description;
            set
            {
                m_Description = value;

                if (HasParent == true)
                {
                    MetadataChanged?.Invoke(this, new EventArgs());
                }
                else
                {
                    UpdateManifest();
                }
            }
        }
        public override string Path
        {
            get => m_Path;
            set
            {
                // Keeps the editor's CurrentPath in step with the backup's path whenever an editor
                // exists.
                if (Editor != null)
                {
                    Editor.CurrentPath = value;
                }

                m_Path = value;
            }
        }
        internal string AppType
        {
            // Three uppercase hex digits with a 0x prefix, so code 419 gives "0x1A3", the form
            // GetDeviceFromManifest parses back.
            get => "0x" + m_Device.FirmwareVersion.ApplicationTypeCode.ToString("X3");
        }
        internal FirmwareVersion FirmwareVersion
        {
            get => m_Device.FirmwareVersion;
        }
        internal enumBackupState State
        {
            // Full only when a configuration editor is attached; backups read with manifestOnly
            // have none and are Partial.
            get => Editor != null ? enumBackupState.Full : enumBackupState.Partial;
        }
        internal string FileName
        {
            // Name of the .dat copy, built from the device type, the ID and the parsed Timestamp
            // in yyyyMMdd-hhmmss form.
            get => DeviceType + "_" + Id + "_"
                + DateTime.Parse(Timestamp).ToString("yyyyMMdd-hhmmss") + ".dat";
        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device">Target device</param>
        /// <param name="editor">Current configuration</param>
        public DeviceBackup(Device device, ConfigParamInterface editor)
            : this()
        {
            m_Device = device;
            Editor = editor;
        }

        /// <summary>
        /// Attaches a new editor for the device, so the backup counts as Full.
        /// </summary>
        public DeviceBackup(Device dev)
            : this(dev, new ConfigParamInterface(dev))
        {
        }

        public DeviceBackup()
            : base(enumBackupType.Single)
        {
        }

        internal void GenerateName()
        {
            // Writes the field directly, bypassing the setter, so no manifest is rewritten and no
            // event is raised.
            m_Name = DeviceType + "_" + Id;
        }

        /// <summary>
        /// An empty response counts as success throughout this class. Device options are pulled
        /// first, and the full configuration only when that returns no error.
        /// </summary>
        internal async Task<string> TakeDeviceBackup()
        {
            string response = await Editor.PullDeviceOptions();

            if (string.IsNullOrEmpty(response))
            {
                response = await Editor.PullDeviceConfig(ConfigParameter.ImportParamsOptions.All);
            }
            return response;
        }

        internal async Task<string> RestoreDeviceBackup(Device device)
        {
            // The ID is captured before the swap, because Id reads m_Device and archive entries
            // are named after the backed-up device's ID.
            string id = Id;
            Device tempDevice = m_Device;
            ConfigParamInterface tempCpi = Editor;
            m_Device = device;
            Editor = new ConfigParamInterface(m_Device);
            string response = await Editor.CreateNewConfiguration();

            // When creating the configuration fails, the original device and editor are put back
            // before the error is returned.
            if (!string.IsNullOrEmpty(response))
            {
                m_Device = tempDevice;
                Editor = tempCpi;
                return response;
            }

            // A .dat backup holds the configuration file itself; other paths are treated as .bck
            // archives.
            if (System.IO.Path.GetExtension(Path).Equals(".dat"))
            {
                response = Editor.LoadConfigurationFile(Path);
            }
            else
            {
                ZipArchive archive = FileHelper.GetZipArchiveFromBackupFile(Path);
                response = Editor.LoadConfigurationFromZipArchive(
                    archive, id, ConfigParameter.ImportParamsOptions.All);
            }

            if (!string.IsNullOrEmpty(response))
            {
                // Parameters missing from the configuration are not treated as an error, so the
                // write still goes ahead.
                if (response.Contains("The following parameters were not found in configuration: \n\n"))
                {
                    response = string.Empty;
                }
                else if (response.Contains("Device parameters version is not aligned.\n"))
                {
                    // Takes the text inside the first pair of parentheses, drops its first six
                    // characters and prefixes "Backup" to build the mismatch message.
                    string versions = response.Split(new char[] { '(', ')' })[1];
                    versions = "Backup" + versions.Remove(0, 6);

                    response = "The restore operation was aborted due to a major mismatch.\n\n" + versions;
                }
            }

            if (string.IsNullOrEmpty(response))
            {
                response = await Editor.WriteToDevice();
            }

            // Put back in every path that reaches here, so the backup object keeps its own device
            // and editor after a restore.
            m_Device = tempDevice;
            Editor = tempCpi;

            return response;
        }

        internal void AddToZipArchive(ZipArchive archive)
        {
            Editor.AddConfigToZipArchive(archive);
        }

        #region Overriden methods
        /// <summary>
        /// Writes the .bck archive first; the .dat copy is written only when that succeeds.
        /// </summary>
        internal override bool Save()
        {
            bool success = SaveToBackupFile();

            if (success)
            {
                success = SaveToEncryptedFile();
            }

            return success;
        }

        internal bool SaveToEncryptedFile(string path = "")
        {
            string savePath = path;

            if (savePath.Equals(string.Empty))
            {
                // With no path given, the .dat goes next to the .bck file under FileName.
                savePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), FileName);
            }

            return Editor.Save(savePath);
        }

        private bool SaveToBackupFile()
        {
            try
            {
                using (MemoryStream archiveMemStream = new MemoryStream())
                {
                    // leaveOpen is true so the memory stream stays usable after the archive is
                    // disposed, which finishes writing the ZIP bytes read by ToArray.
                    using (ZipArchive archive = new ZipArchive(archiveMemStream, ZipArchiveMode.Create, true))
                    {
                        AddToZipArchive(archive);

                        string manifestFileContent = BuildManifestFile().ToString();

                        using (StreamWriter writer = new StreamWriter(archive.CreateEntry(MANIFEST_FILE).Open()))
                        {
                            writer.Write(manifestFileContent);
                        }
                    }

                    // The archive bytes are stored as Base64 text encrypted with MAIN_KEY, the
                    // form ReadFromBackupFile expects; any exception gives false.
                    return FileHelper.EncryptToFile(Convert.ToBase64String(archiveMemStream.ToArray()), Path, FileHelper.KeyEnum.MAIN_KEY);
                }
            }
            catch
            {
                return false;
            }
        }

        internal XElement BuildManifestFileAsXElement()
        {
            // The shape matches what ReadFromZipArchive reads back, and MultiDeviceBackup reuses
            // this element for each child.
            return new XElement("DeviceBackup",
                new XElement("Timestamp", Timestamp),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("Device",
                    new XAttribute("Id", Id),
                    new XElement("ApplicationType", AppType),
                    new XElement("FirmwareVersion", FirmwareVersion.VersionString)),
                new XElement("Result", Result));
        }

        internal override string BuildManifestFile()
        {
            return BuildManifestFileAsXElement().ToString();
        }

        internal override bool IsCompatibleWith(Device device)
        {
            // Compares codes masked with 0xFF07, which keeps the high byte and the low three bits:
            // 0x1A3 and 0x1BB both give 0x103 and match. A null device gives false.
            return device != null ? (m_Device.FirmwareVersion.ApplicationTypeCode & 0xFF07) == (device.FirmwareVersion.ApplicationTypeCode & 0xFF07) : false;
        }
        #endregion
    }
}
