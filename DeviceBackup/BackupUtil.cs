/*
 * Turns backup files on disk into Backup objects and supplies the device helpers that loading
 * needs. ReadFromFile first tries an encrypted .bck archive, whose Manifest.xml yields one
 * DeviceBackup or a MultiDeviceBackup of several, then falls back to reading the path as an
 * encrypted configuration .dat file with the alternate key. Manifest-only reads give backups
 * without a configuration editor, and TryLoadFullBackup rereads the file with configurations when
 * a full one is needed. Devices are rebuilt from an application type code and firmware version,
 * taken from the manifest or, for .dat files, from the configuration data and the current bus
 * type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;

using Dorrevia.Common.ConfigurationParameter;
using Dorrevia.Common.ConfigurationParameter.ConfigParam;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

using Dorrevia.Toolbox.Util;
using Dorrevia.Toolbox.Util.Option;

namespace Dorrevia.Toolbox.DeviceBackup
{
    public static class BackupUtil
    {
        /// <summary>
        /// Entry name of the manifest inside backup archives, the same value as
        /// Backup.MANIFEST_FILE.
        /// </summary>
        private const string MANIFEST_FILE = "Manifest.xml";

        /// <summary>
        /// Copies five metadata properties from one backup to another. Setting Description and Name
        /// goes through the target's setters, so the target either raises MetadataChanged or
        /// rewrites its own manifest. Setting Path also moves the target editor's CurrentPath.
        /// </summary>
        internal static void Copy(DeviceBackup from, DeviceBackup to)
        {
            to.Description = from.Description;
            to.Name = from.Name;
            to.Path = from.Path;
            to.Result = from.Result;
            to.Timestamp = from.Timestamp;
        }

        /// <summary>
        /// Reads the BackupManifest in the file and creates Backup.
        /// </summary>
        /// <returns> Backup</returns>
        internal static bool ReadFromFile(string path, out Backup backup, bool manifestOnly = true)
        {
            bool success = false;
            // The .bck reader rejects any other extension, so a .dat path always falls through to
            // the second reader. manifestOnly has no effect on that fallback, which always loads
            // the whole configuration.
            success = ReadFromBackupFile(path, out backup, manifestOnly);
            if (!success)
            {
                success = ReadFromDatFile(path, out backup);
            }
            return success;
        }

        private static bool ReadFromXmlFile(string path, out Backup backup)
        {
            Option<XmlDocument> maybeXml = FileHelper.TryReadXmlFile(path);
            backup = new DeviceBackup();

            if (CreateBackup(maybeXml, path, out backup) != string.Empty)
            {
                return false;
            }

            return true;
        }

        private static bool ReadFromDatFile(string path, out Backup backup)
        {
            Option<XmlDocument> maybeXml = FileHelper.TryReadEncryptedXmlFile(path, FileHelper.KeyEnum.ALTERNATE_KEY);
            backup = new DeviceBackup();

            if (CreateBackup(maybeXml, path, out backup) != string.Empty)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a DeviceBackup from configuration XML. It returns an empty string on success and
        /// an error message otherwise, and callers compare the result against string.Empty.
        /// </summary>
        private static string CreateBackup(Option<XmlDocument> maybeXml, string path, out Backup backup)
        {
            // A document with no ConfigurationData node becomes None here, so Reduce yields an
            // empty document that fails the HasChildNodes test below.
            maybeXml = maybeXml.MapOptional(
                doc => doc.When(
                    doc.SelectSingleNode("ConfigurationData") != null));
            XmlDocument xmlDoc = maybeXml.Reduce(new XmlDocument());
            backup = new DeviceBackup();

            if (!xmlDoc.HasChildNodes)
            {
                return "Invalid or corrupted configuration data.";
            }

            XmlNode appTypeNode = xmlDoc.SelectSingleNode("ConfigurationData/DeviceData/AppType");
            // The bus type is added above the stored code in steps of 16. For example, AppType
            // text 3 with a bus type value of 2 gives 3 + 2 * 16 = 35.
            int busTypeCode = (int)BusManager.Instance.CurrentBusType * 16;
            ushort appTypeCode = (ushort)(Convert.ToInt32(appTypeNode.InnerText) + busTypeCode);
            // The file gives no exact firmware version, so the major of the last available
            // definition for this code is used and IsMajorValid is false.
            FirmwareVersion fwVersion 
                = new FirmwareVersion(DeviceManager.Instance.AvailableFirmwareDefinitions(ApplicationTypes.GetDeviceType(appTypeCode), (IEnumerable<ushort>)new ushort[] { appTypeCode }).Last().Major) { ApplicationTypeCode = appTypeCode, IsMajorValid = false };
            // No device ID is read from the data, so 0 is used.
            Device dev = CreateDevice(appTypeCode, 0, fwVersion);

            ConfigParamInterface cpi = new ConfigParamInterface(dev);
            // A fresh configuration is created first, and the file at path is then loaded into it.
            cpi.CreateNewConfiguration();
            cpi.LoadConfigurationFile(path);

            FileInfo fileInfo = new FileInfo(path);
            fileInfo.Refresh();

            // Name and Description are fixed placeholders, and the timestamp is the file's
            // creation date as a long date string.
            backup = new DeviceBackup(dev, cpi)
            {
                Timestamp = fileInfo.CreationTime.ToLongDateString(),
                Name = "Not Available",
                Description = "Not Available",
                Result = enumBackupResult.Success,
                Path = path
            };

            return string.Empty;
        }

        private static bool ReadFromZipFile(string path, out Backup backup, bool manifestOnly)
        {
            backup = new DeviceBackup();

            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !Path.GetExtension(path).Equals(".zip"))
            {
                return false;
            }

            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(path))
                {
                    return ReadFromZipArchive(archive, path, out backup, manifestOnly);
                }
            }
            catch
            {
                return false;
            }
        }

        private static bool ReadFromBackupFile(string path, out Backup backup, bool manifestOnly)
        {
            backup = new DeviceBackup();

            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !Path.GetExtension(path).Equals(".bck"))
            {
                return false;
            }

            string decryptedContent;

            if (FileHelper.DecryptFile(path, out decryptedContent))
            {
                try
                {
                    // The decrypted content is Base64 text of the ZIP bytes, the same form in
                    // which Save writes .bck files. Bad Base64 text or a broken archive is caught
                    // and returns false.
                    byte[] archiveBinary = Convert.FromBase64String(decryptedContent);

                    using (MemoryStream archiveMemStream = new MemoryStream(archiveBinary))
                    using (ZipArchive archive = new ZipArchive(archiveMemStream, ZipArchiveMode.Read))
                    {
                        return ReadFromZipArchive(archive, path, out backup, manifestOnly);
                    }
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false when the manifest entry is missing or has no content.
        /// </summary>
        private static bool ReadFromZipArchive(ZipArchive archive, string filePath, out Backup backup, bool manifestOnly)
        {
            backup = new DeviceBackup();

            XmlDocument xmlDoc = FileHelper.TryReadXmlFromZipArchive(archive, MANIFEST_FILE).Reduce(new XmlDocument());

            if (xmlDoc.HasChildNodes)
            {
                // The search covers the whole document, so it finds both a lone DeviceBackup root
                // and the DeviceBackup children under MultiBackup/Backups.
                XmlNodeList deviceBackupXmlNodes = xmlDoc.SelectNodes("//DeviceBackup");
                List<DeviceBackup> multiBackups = new List<DeviceBackup>();
                Device dev = null;
                ConfigParamInterface cpi = null;

                foreach (XmlNode backupNode in deviceBackupXmlNodes)
                {
                    dev = GetDeviceFromManifest(backupNode);

                    // With manifestOnly, cpi stays null and the backup's State is Partial.
                    // Otherwise the configuration entry named after the device ID is loaded and
                    // the backup is Full.
                    if (!manifestOnly)
                    {
                        cpi = new ConfigParamInterface(dev);
                        cpi.LoadConfigurationFromZipArchive(
                            archive, dev.ID.ToString(), ConfigParameter.ImportParamsOptions.All | ConfigParameter.ImportParamsOptions.Options);
                    }

                    // Each value comes from a child element of the node. A missing element throws,
                    // and the catch in the calling reader turns that into false. Result must be
                    // the name of an enumBackupResult value.
                    DeviceBackup deviceBackup = new DeviceBackup(dev, cpi)
                    {
                        Timestamp = backupNode["Timestamp"].InnerText,
                        Name = backupNode["Name"].InnerText,
                        Description = backupNode["Description"].InnerText,
                        Result = (enumBackupResult)Enum.Parse(typeof(enumBackupResult), backupNode["Result"].InnerText),
                        Path = filePath
                    };

                    multiBackups.Add(deviceBackup);
                }

                // Exactly one node gives a plain DeviceBackup. Any other count, zero included,
                // gives a MultiDeviceBackup, whose Timestamp setter then copies the root timestamp
                // onto every child.
                if (deviceBackupXmlNodes.Count == 1)
                {
                    backup = multiBackups.First();
                }
                else
                {
                    backup = new MultiDeviceBackup(multiBackups)
                    {
                        Timestamp = xmlDoc.DocumentElement["Timestamp"].InnerText,
                        Name = xmlDoc.DocumentElement["Name"].InnerText,
                        Description = xmlDoc.DocumentElement["Description"].InnerText,
                        Result = enumBackupResult.Expand,
                        Path = filePath
                    };
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the given backup as it is when it is already a single full one; otherwise it
        /// rereads the file with configurations. The &amp;&amp; keeps the cast from being evaluated
        /// for multi backups.
        /// </summary>
        public static bool TryLoadFullBackup(Backup backup, out DeviceBackup fullDeviceBackup)
        {
            fullDeviceBackup = new DeviceBackup();

            if (backup.Type == enumBackupType.Single && (backup as DeviceBackup).State == enumBackupState.Full)
            {
                fullDeviceBackup = (backup as DeviceBackup);
                return true;
            }

            Backup loadedBackup;

            if (!ReadFromFile(backup.Path, out loadedBackup, false))
            {
                return false;
            }

            if (loadedBackup.Type == enumBackupType.Multi)
            {
                // For a multi file, the child whose Id equals the requested backup's Id is
                // returned.
                fullDeviceBackup = (loadedBackup as MultiDeviceBackup).Backups.Where(bck => bck.Id == backup.Id).First();
            }
            else
            {
                fullDeviceBackup = loadedBackup as DeviceBackup;
            }

            return true;
        }

        /// <summary>
        /// Reads the Device element written by BuildManifestFileAsXElement. ApplicationType is hex
        /// text, so "0x1A3" loses its prefix and parses as 0x1A3 = 419.
        /// </summary>
        private static Device GetDeviceFromManifest(XmlNode backupNode)
        {
            XmlElement devEl = backupNode["Device"];
            byte id = byte.Parse(devEl.Attributes["Id"].Value, CultureInfo.InvariantCulture);
            ushort appTypeCode = Convert.ToUInt16(devEl["ApplicationType"].InnerText.Replace("0x", string.Empty), 16);
            ushort major, minor, patch;
            string prereleaseTag;
            // Here the version comes from the manifest, so the major is marked valid, unlike in
            // CreateBackup.
            FirmwareVersion.ParseVersionString(devEl["FirmwareVersion"].InnerText, out major, out minor, out patch, out prereleaseTag);
            FirmwareVersion fwVersion 
                = new FirmwareVersion(major, minor, patch, prereleaseTag) { ApplicationTypeCode = appTypeCode, IsMajorValid = true };
            return CreateDevice(appTypeCode, id, fwVersion);
        }

        /// <summary>
        /// Chooses the concrete Device class from the type derived from the application code. Any
        /// type not listed gets an UnknownDevice.
        /// </summary>
        private static Device CreateDevice(ushort appType, byte id, FirmwareVersion fwVersion)
        {
            switch (ApplicationTypes.GetDeviceType(appType))
            {
                case enumDeviceType.Psm:
                    return new PsmDevice(id, fwVersion);
                case enumDeviceType.Dam:
                    return new DamDevice(id, fwVersion);
                case enumDeviceType.Acm:
                    return new AcmDevice(id, fwVersion);
                case enumDeviceType.Sab:
                    return new SabDevice(id, fwVersion);
                case enumDeviceType.Drive:
                    return new DriveDevice(id, fwVersion);
                default:
                    return new UnknownDevice(id, fwVersion);
            }
        }
    }
}
