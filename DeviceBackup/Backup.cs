using System;
using System.IO;
using System.IO.Compression;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Util;

namespace Dorrevia.Toolbox.DeviceBackup
{
    /// <summary>
    /// Base for single-device and multi-device backups. The Name and Description setters in
    /// subclasses rewrite the manifest inside the encrypted file at Path.
    /// </summary>
    public abstract class Backup
    {
        protected const string MANIFEST_FILE = "Manifest.xml";
        protected string m_Name;
        protected string m_Description;
        protected string m_Path;

        #region Properties
        public virtual string Id { get; }
        public abstract string DeviceType { get; }
        public virtual string Path { get; set; }
        public virtual string Timestamp { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public enumBackupResult Result { get; set; }
        public enumBackupType Type { get; } // In order to know if the current backup is single or multi.
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Type of the backup</param>
        protected Backup(enumBackupType type)
        {
            Type = type;
        }

        /// <summary>
        /// Saves the current operation bakup in a ZIP file.
        /// </summary>
        /// <returns>True if if was saved successfully, and false otherwise</returns>
        internal abstract bool Save();

        /// <summary>
        /// Builds the content of the Manifest file.
        /// </summary>
        /// <returns>XML manifest file</returns>
        internal abstract string BuildManifestFile();

        /// <summary>
        /// Checks whether the backup is compatible with the device.
        /// </summary>
        /// <returns>True if compatible, and false otherwise</returns>
        internal abstract bool IsCompatibleWith(Device device);

        /// <summary>
        /// Rewrites only the manifest entry and keeps the configuration entries. It returns true
        /// without changes when the file cannot be decrypted, for example when it does not exist
        /// yet.
        /// </summary>
        protected bool UpdateManifest()
        {
            string base64String;

            if (FileHelper.DecryptFile(Path, out base64String))
            {
                byte[] backupFileBin = Convert.FromBase64String(base64String);

                try
                {
                    using (MemoryStream archiveMemStream = new MemoryStream(backupFileBin))
                    using (MemoryStream backupMemStream = new MemoryStream())
                    {
                        // The archive is copied into a growable stream. A MemoryStream built over
                        // a byte array has a fixed size, so Update mode could not write to it.
                        archiveMemStream.CopyTo(backupMemStream);

                        // leaveOpen keeps the stream usable after the archive is disposed.
                        // Disposing the archive flushes the updated zip, and that must happen
                        // before ToArray is called.
                        using (ZipArchive archive = new ZipArchive(backupMemStream, ZipArchiveMode.Update, true))
                        {
                            string manifestFileContent = BuildManifestFile();
                            // The old manifest entry is deleted first so the archive never holds
                            // two entries with the same name.
                            archive.GetEntry(MANIFEST_FILE).Delete();

                            using (StreamWriter writer = new StreamWriter(archive.CreateEntry(MANIFEST_FILE).Open()))
                            {
                                writer.Write(manifestFileContent);
                            }
                        }

                        return FileHelper.EncryptToFile(Convert.ToBase64String(backupMemStream.ToArray()), Path, FileHelper.KeyEnum.MAIN_KEY);
                    }
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }
    }
}
