/*
 * Reads and writes configuration data as plain XML files, zip archives and encrypted files through
 * the Encryption helper. Two static key/IV pairs are held here; KeyEnum picks between them where a
 * method offers a choice, and every other call uses the main pair. A backup is built in memory as
 * a zip, Base64-encoded and encrypted into a .bck file; TryReadXmlFromBackup reverses those steps
 * and hands the archive to TryReadXmlFromZipArchive, which TryReadXmlFromZipFile also uses. The
 * read methods check the path and an exact lower-case extension first and return None rather than
 * throwing when a step fails.
 */
using Dorrevia.Toolbox.Util;
using Dorrevia.Toolbox.Util.Option;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace Dorrevia.Toolbox.Util
{
    public static partial class FileHelper
    {
        // Placeholder key material; the real values must be supplied.
        private static readonly byte[] mainKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// The main pair is used by backups, DecryptFile, and by EncryptToFile and
        /// TryReadEncryptedXmlFile when MAIN_KEY is passed or the key is left out; a file must be
        /// read back with the pair it was written with.
        /// </summary>
        private static readonly byte[] mainIV = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// The second pair is only used when a KeyEnum value other than MAIN_KEY is passed to
        /// EncryptToFile or TryReadEncryptedXmlFile.
        /// </summary>
        private static readonly byte[] secondKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static readonly byte[] secondIV = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public enum KeyEnum
        {
            MAIN_KEY,
            ALTERNATE_KEY
        }

        /// <summary>
        /// Writes each dictionary value as a text entry named by its key into the zip at path,
        /// keeping entries not in the dictionary; any exception gives false instead of propagating.
        /// </summary>
        internal static bool SaveFilesToZipArchive(string path, Dictionary<string, string> files)
        {
            try
            {
                using (ZipArchive newFile = ZipFile.Open(path, ZipArchiveMode.Update))
                {
                    foreach (KeyValuePair<string, string> kvp in files)
                    {
                        // CreateEntry does not replace an entry of the same name, so the old one
                        // is removed first to keep a single entry per name.
                        ZipArchiveEntry existing = newFile.GetEntry(kvp.Key);
                        if (existing != null)
                            existing.Delete();
                        using (StreamWriter sw = new StreamWriter(newFile.CreateEntry(kvp.Key).Open()))
                        {
                            sw.Write(kvp.Value);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        internal static bool SaveFilesToBackup(string path, Dictionary<string, string> files)
        {
            // The extension test is case-sensitive: "config.bck" passes, "config.BCK" returns
            // false without writing.
            if (string.IsNullOrEmpty(path) || !Path.GetExtension(path).Equals(".bck"))
                return false;

            try
            {
                using (MemoryStream newFile = new MemoryStream())
                {
                    // leaveOpen is true so the memory stream outlives the archive; the archive
                    // must be disposed first so its directory is written before ToArray copies the
                    // bytes.
                    using (ZipArchive archive = new ZipArchive(newFile, ZipArchiveMode.Create, true))
                    {
                        foreach (KeyValuePair<string, string> kvp in files)
                        {
                            using (StreamWriter sw = new StreamWriter(archive.CreateEntry(kvp.Key).Open()))
                            {
                                sw.Write(kvp.Value);
                            }
                        }
                    }
                    // The zip bytes are Base64-encoded because the encryption helper takes a
                    // string; TryReadXmlFromBackup decodes them in reverse order.
                    return Dorrevia.Toolbox.Util.Encryption.EncryptToFile(Convert.ToBase64String(newFile.ToArray()), path, mainKey, mainIV);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// file is the text to encrypt, not a path; any KeyEnum value besides MAIN_KEY selects the
        /// second pair.
        /// </summary>
        internal static bool EncryptToFile(string file, string path, KeyEnum key = KeyEnum.MAIN_KEY)
        {
            if (key == KeyEnum.MAIN_KEY)
            {
                return Dorrevia.Toolbox.Util.Encryption.EncryptToFile(file, path, mainKey, mainIV);
            }
            else
            {
                return Dorrevia.Toolbox.Util.Encryption.EncryptToFile(file, path, secondKey, secondIV);
            }
        }

        /// <summary>
        /// Decrypts with the main pair only; TryReadEncryptedXmlFile is the reader that can choose
        /// the second pair.
        /// </summary>
        internal static bool DecryptFile(string path, out string decrypted)
        {
            return Dorrevia.Toolbox.Util.Encryption.DecryptFile(path, mainKey, mainIV, out decrypted);
        }

        /// <summary>
        /// Read XML document from file if the extension is .xml.
        /// </summary>
        /// <param name="path">Full path text, i.e. [Path] + [FileName] + [ExtensionName] </param>
        internal static Option<XmlDocument> TryReadXmlFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !Path.GetExtension(path).Equals(".xml"))
                return None.Value;

            try
            {
                StringBuilder builder = new StringBuilder();
                // FileShare.ReadWrite lets the file be read while another process holds it open
                // for writing. Reading line by line rejoins lines with Environment.NewLine, so
                // line endings may change before parsing.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader sr = new StreamReader(fs))
                {
                    string textRead;
                    while ((textRead = sr.ReadLine()) != null)
                    {
                        builder.AppendLine(textRead);
                    }
                }
                XmlDocument xmlDocument = new XmlDocument();
                // A read or parse error such as malformed XML lands in the catch and yields None.
                xmlDocument.LoadXml(builder.ToString());
                return xmlDocument;
            }
            catch
            {
                return None.Value;
            }
        }

        internal static Option<XmlDocument> TryReadXmlFromZipFile(string path, string file)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !Path.GetExtension(path).Equals(".zip"))
                return None.Value;

            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(path))
                {
                    // The document is fully built before the archive is disposed, so it stays
                    // usable after return.
                    return TryReadXmlFromZipArchive(archive, file);
                }
            }
            catch
            {
                return None.Value;
            }
        }

        /// <summary>
        /// The caller owns archive; it is not disposed here. file must match an entry name exactly;
        /// GetEntry gives null for a missing name, Open then throws, and the catch turns that into
        /// None.
        /// </summary>
        internal static Option<XmlDocument> TryReadXmlFromZipArchive(ZipArchive archive, string file)
        {
            try
            {
                using (StreamReader sr = new StreamReader(archive.GetEntry(file).Open()))
                {
                    StringBuilder builder = new StringBuilder();
                    string textRead;
                    while ((textRead = sr.ReadLine()) != null)
                    {
                        builder.AppendLine(textRead);
                    }

                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(builder.ToString());
                    return xmlDocument;
                }
            }
            catch
            {
                return None.Value;
            }
        }

        /// <summary>
        /// Read encrypted XML document from file if the extension of the file is .dat .
        /// </summary>
        /// <param name="path">Full path text, i.e. [Path] + [FileName] + [ExtensionName] </param>
        internal static Option<XmlDocument> TryReadEncryptedXmlFile(string path, KeyEnum key = KeyEnum.MAIN_KEY)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !Path.GetExtension(path).Equals(".dat"))
                return None.Value;

            XmlDocument xmlDocument = new XmlDocument();

            string decrypted;
            bool retOk = false;

            if (key == KeyEnum.MAIN_KEY)
            {
                retOk = Dorrevia.Toolbox.Util.Encryption.DecryptFile(path, mainKey, mainIV, out decrypted);
            }
            else
            {
                retOk = Dorrevia.Toolbox.Util.Encryption.DecryptFile(path, secondKey, secondIV, out decrypted);
            }

            if (retOk)
            {
                try
                {
                    var charArr = decrypted.ToCharArray();
                    var firstPos = -1;
                    // The loop runs from the end to the start and overwrites firstPos at every
                    // NUL, so it ends on the lowest NUL index. Example: "<a/>\0\0" gives firstPos
                    // 4 and is cut to "<a/>"; text starting with NUL gives 0 and None; text with
                    // no NUL keeps -1 and is parsed whole.
                    for (int i = charArr.Length - 1; i >= 0; i--)
                    {
                        if (charArr[i] == '\0')
                        {
                            firstPos = i;
                        }
                    }
                    if (firstPos == 0)
                    {
                        return None.Value;
                    }
                    if (firstPos > 0)
                    {
                        decrypted = new string(charArr, 0, firstPos);
                    }

                    // Trim strips whitespace around the XML, since LoadXml rejects whitespace
                    // before an XML declaration.
                    xmlDocument.LoadXml(decrypted.Trim());

                    return xmlDocument;
                }
                catch (Exception)
                {
                    return None.Value;
                }
            }
            else
            {
                // Decryption reporting failure gives None without any parse attempt.
                return None.Value;
            }
        }

        internal static Option<XmlDocument> TryReadXmlFromBackup(string path, string file)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !Path.GetExtension(path).Equals(".bck"))
                return None.Value;

            string decrypted;
            if (Dorrevia.Toolbox.Util.Encryption.DecryptFile(path, mainKey, mainIV, out decrypted))
            {
                try
                {
                    // Decrypted text that is not valid Base64 or not a zip throws here and is
                    // caught as None; file names the entry inside the archive written by
                    // SaveFilesToBackup.
                    byte[] arr = Convert.FromBase64String(decrypted);
                    using (MemoryStream newFile = new MemoryStream(arr))
                    {
                        using (ZipArchive archive = new ZipArchive(newFile, ZipArchiveMode.Read))
                        {
                            return TryReadXmlFromZipArchive(archive, file);
                        }
                    }
                }
                catch
                {
                    return None.Value;
                }
            }
            return None.Value;
        }
    }
}
