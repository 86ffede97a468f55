/*
 * Groups several DeviceBackup objects that are saved together in one encrypted .bck archive with a
 * combined manifest. The constructor marks each child as having a parent and listens for its
 * metadata changes, so renaming either a child or the group rewrites the group's manifest. Path
 * and Timestamp set on the group are pushed down to every child. Saving stores configurations only
 * for children whose Result is Success, while the manifest lists all children.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

using Dorrevia.Toolbox.BusinessLogic;

using Dorrevia.Toolbox.Util;

namespace Dorrevia.Toolbox.DeviceBackup
{
    public class MultiDeviceBackup : Backup
    {
        private List<DeviceBackup> m_BackupList = new List<DeviceBackup>();
        /// <summary>
        /// Held separately because the Timestamp override also copies the value onto every child.
        /// </summary>
        private string m_Timestamp;

        #region Properties
        public IReadOnlyCollection<DeviceBackup> Backups => m_BackupList.AsReadOnly();
        public override string DeviceType => "Multi";
        public override string Name
        {
            get => m_Name;
            set
            {
                m_Name = value;
                // The group rewrites its own manifest on every change, since it never has a
                // parent.
                UpdateManifest();
            }
        }
        public override string Description
        {
            get => m_Description;
            set
            {
                m_Description = value;
                UpdateManifest();
            }
        }
        public override string Path
        {
            get => m_Path;
            set
            {
                m_Path = value;

                foreach (DeviceBackup bck in m_BackupList)
                {
                    // Each child's Path setter also moves its editor's CurrentPath.
                    bck.Path = m_Path;
                }
            }
        }
        public override string Timestamp
        {
            get => m_Timestamp;
            set
            {
                m_Timestamp = value;

                foreach (DeviceBackup bck in m_BackupList)
                {
                    // Overwrites each child's own timestamp with the group's timestamp.
                    bck.Timestamp = m_Timestamp;
                }
            }
        }
        #endregion

        public MultiDeviceBackup(List<DeviceBackup> backups)
            : base(enumBackupType.Multi)
        {
            m_BackupList = backups;

            foreach (DeviceBackup bck in backups)
            {
                bck.HasParent = true;
                // After this subscription, a Name or Description change on a child raises
                // MetadataChanged instead of rewriting the child's manifest.
                bck.MetadataChanged += DeviceBackup_MetadataChanged;
            }
        }

        internal void GenerateBackupNames()
        {
            foreach (DeviceBackup bck in m_BackupList)
            {
                // The children's setters are bypassed, so no manifest is rewritten until the next
                // Save.
                bck.GenerateName();
            }
        }

        private void DeviceBackup_MetadataChanged(object sender, EventArgs e)
        {
            UpdateManifest();
        }

        #region Overriden methods
        internal override bool Save()
        {
            bool success = SaveToBackupFile();

            if (success)
            {
                foreach (DeviceBackup bck in m_BackupList)
                {
                    if (bck.Result == enumBackupResult.Success)
                    {
                        // Each successful child gets its .dat copy next to the .bck file; a
                        // failure there does not change the returned result.
                        bck.SaveToEncryptedFile();
                    }
                }
            }

            return success;
        }

        private bool SaveToZipFile()
        {
            try
            {
                // Opens Path as a plain ZIP file in Update mode, without the Base64 and encryption
                // layer used for .bck files.
                using (ZipArchive archive = ZipFile.Open(Path, ZipArchiveMode.Update))
                {
                    foreach (DeviceBackup bck in m_BackupList)
                    {
                        if (bck.Result == enumBackupResult.Success)
                        {
                            bck.AddToZipArchive(archive);
                        }
                    }

                    string manifestFileContent = BuildManifestFile();

                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(MANIFEST_FILE).Open()))
                    {
                        writer.Write(manifestFileContent);
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private bool SaveToBackupFile()
        {
            try
            {
                using (MemoryStream archiveMemStream = new MemoryStream())
                {
                    using (ZipArchive archive = new ZipArchive(archiveMemStream, ZipArchiveMode.Create, true))
                    {
                        foreach (DeviceBackup bck in m_BackupList)
                        {
                            // Only successful children contribute configuration entries, yet
                            // BuildManifestFile still lists every child.
                            if (bck.Result == enumBackupResult.Success)
                            {
                                bck.AddToZipArchive(archive);
                            }
                        }

                        string manifestFileContent = BuildManifestFile();

                        using (StreamWriter writer = new StreamWriter(archive.CreateEntry(MANIFEST_FILE).Open()))
                        {
                            writer.Write(manifestFileContent);
                        }
                    }

                    return FileHelper.EncryptToFile(Convert.ToBase64String(archiveMemStream.ToArray()), Path, FileHelper.KeyEnum.MAIN_KEY);
                }
            }
            catch
            {
                return false;
            }
        }

        internal override string BuildManifestFile()
        {
            // ReadFromZipArchive reads Timestamp, Name and Description from this root and finds
            // the DeviceBackup children anywhere under it.
            XElement manifestXml = new XElement("MultiBackup",
                new XElement("Timestamp", Timestamp),
                new XElement("Name", Name),
                new XElement("Description", Description));

            XElement backupsHeader = new XElement("Backups");

            foreach (DeviceBackup bck in m_BackupList)
            {
                var backup = bck.BuildManifestFileAsXElement();
                backupsHeader.Add(backup);
            }

            manifestXml.Add(backupsHeader);

            return manifestXml.ToString();
        }

        internal override bool IsCompatibleWith(Device device)
        {
            // A group is never reported as compatible with a single device.
            return false;
        }
        #endregion
    }
}
