using System;
using System.IO;
using System.IO.Compression;

namespace Dorrevia.Toolbox.Util
{
    /// <summary>
    /// File helpers for backups and configuration files. The key material and the other members
    /// are in ExtensionSet1/src/Util/FileHelper.cs, built into the Toolbox with
    /// this file.
    /// </summary>
    public static partial class FileHelper
    {
        /// <summary>
        /// Opens the zip archive held in an encrypted backup (.bck) file, or returns null when the
        /// file cannot be read.
        /// </summary>
        internal static ZipArchive GetZipArchiveFromBackupFile(string path)
        {
            string decrypted;

            if (!DecryptFile(path, out decrypted))
            {
                return null;
            }

            try
            {
                return new ZipArchive(new MemoryStream(Convert.FromBase64String(decrypted)), ZipArchiveMode.Read);
            }
            catch
            {
                return null;
            }
        }
    }
}
