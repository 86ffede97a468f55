/*
 * Bundles several DeviceBackup objects into one saved backup. Save builds a zip in memory holding
 * the config entries of each child whose Result is Success plus one manifest that lists every
 * child, encrypts it as Base64 to Path, and then asks each successful child to write its own
 * encrypted .dat file in the same folder. The children's .dat results do not change the value Save
 * returns. A multi backup reports itself incompatible with every device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ExtensionSet1.Util;


namespace Dorrevia.Toolbox.ExtensionSet1.DeviceBackup
{
    public class MultiDeviceBackup : Backup
    {
        private List<DeviceBackup> backups = new List<DeviceBackup>();
        /// <summary>
        /// Read-only view over the list; the list itself is the one handed to the constructor.
        /// </summary>
        internal IReadOnlyCollection<DeviceBackup> Backups => backups.AsReadOnly();
        internal override string Id { get; }
        internal override string DeviceType
        {
            get { return "Multi"; }
        }

        internal MultiDeviceBackup(List<DeviceBackup> backups) : base(enumBackupType.Multi)
        {
            // The caller's list is kept by reference, not copied, so later changes to it show up
            // in Backups and in what Save writes.
            this.backups = backups;
        }

        internal override bool Save()
        {
            var saved = SaveToBackupFile(Path);
            if(saved)            
            {                
                // Runs only after the combined file was written; children whose Result is not
                // Success get no .dat file.
                foreach (var backup in backups)
                {
                    if (backup.Result == enumBackupResult.Success)
                    {
                        backup.SaveToEncryptedFile(System.IO.Path.GetDirectoryName(Path));
                    }
                }
            }

            return saved;
        }

        /// <summary>
        /// Writes the same entries and manifest straight into the zip file at Path without
        /// encryption; Update mode opens an existing file with its entries kept, or creates a new
        /// one.
        /// </summary>
        private bool SaveToZipFile()
        {
            try
            {
                using (ZipArchive archive = ZipFile.Open(Path, ZipArchiveMode.Update))
                {
                    foreach (var backup in backups)
                    {
                        if (backup.Result == enumBackupResult.Success)
                        {
                            backup.AddToZipArchive(archive);
                        }
                    }
                    var manifestFile = BuildManifestFile();                                      
                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(MANIFEST_FILE).Open()))
                    {
                        writer.Write(manifestFile);
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private bool SaveToBackupFile(string fileName)
        {
            try
            {
                using (MemoryStream mstr = new MemoryStream())
                {
                    // leaveOpen keeps the stream readable after the archive is disposed, and that
                    // disposal writes the zip directory before ToArray reads the bytes.
                    using (ZipArchive archive = new ZipArchive(mstr, ZipArchiveMode.Create, true))
                    {
                        foreach (var backup in backups)
                        {
                            if (backup.Result == enumBackupResult.Success)
                            {
                                backup.AddToZipArchive(archive);
                            }
                        }
                        var manifestFile = BuildManifestFile();
                        using (StreamWriter writer = new StreamWriter(archive.CreateEntry(MANIFEST_FILE).Open()))
                        {
                            writer.Write(manifestFile);
                        }
                    }
                    // Writes to Path; Save passes that same value as fileName.
                    return FileHelper.EncryptToFile(Convert.ToBase64String(mstr.ToArray()), Path, FileHelper.KeyEnum.MAIN_KEY);
                }
            }
            catch
            {
                // Any exception during zipping or encryption is turned into false.
                return false;
            }
        }

        private string BuildManifestFile()
        {
            var devices = new XElement("Devices");
            // Every child is listed, including ones whose config was left out of the archive
            // because their Result was not Success.
            foreach(var backup in backups)
            {
                XElement deviceEl = new XElement("Device",
                                new XAttribute("Id", backup.Id),
                                new XElement("ApplicationType", backup.AppType),
                                new XElement("FirmwareVersion", backup.FirmwareVersion));
                devices.Add(deviceEl);
            }
            
            XElement backupEl = new XElement("DeviceBackup",
                            new XElement("Timestamp", DateTime.Now.ToString()),
                            devices,
                            new XElement("Name", Name),
                            new XElement("Description", Description),
                            new XElement("Result", Result));
            return backupEl.ToString();
        }

        internal override bool IsCompatibleWithDevice(Device device)
        {
            // Returns false for every device, so no device is treated as compatible with a multi
            // backup.
            return false;
        }
    }
}
