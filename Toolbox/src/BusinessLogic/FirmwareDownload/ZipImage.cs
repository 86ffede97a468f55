/*
 * Reads a firmware package stored as a zip archive. ParseZipImage builds an image with placeholder
 * version fields, then reads DSP/fs/version.xml to fill the version and date through
 * GetVersionInfo. It also reads the !targetid entry and stores that target string under object
 * index 0x2014, subindex 1. GetVersionEntryAtIndex later serves that stored string, and any
 * failure yields the shared Default image with IsValid false.
 */
using System;
using System.Xml.Linq;
using System.IO;
using System.Text;
using Ionic.Zip;
using Dorrevia.Toolbox.Util;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload
{
    class ZipImage : FirmwareImage
    {
        /// <summary>
        /// Keyed by object index and subindex; ParseZipImage adds a single entry, so every other
        /// lookup returns N/A.
        /// </summary>
        private Dictionary<ODMultiplexer, string> m_versionEntries = new Dictionary<ODMultiplexer, string>();

        private ZipImage(string filename, ushort applicationType, FirmwareState firmwareState, ushort versionLow, ushort versionHigh, ushort patch, string identifier, uint lengthInBytes)
            :
            base(filename, applicationType, firmwareState, versionLow, versionHigh, patch, identifier, lengthInBytes)
        {
        }

        /// <summary>
        /// Reads from the ZIP file.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        internal static bool ParseZipImage(string filename, out ZipImage image)
        {
            // A missing file is rejected up front without opening the archive.
            if (!File.Exists(filename))
            {
                image = Default;
                return false;
            }

            try
            {
                ReadOptions zipopts = new ReadOptions();

                var fileInfo = new FileInfo(filename);

                using (ZipFile zip = ZipFile.Read(filename, zipopts))
                {
                    ushort applicationType = 0;
                    FirmwareState firmwareState = FirmwareState.ciIsFlashApp;
                    ushort versionLow = 0;
                    ushort versionHigh = 1;
                    ushort patch = 1;
                    string identifier = string.Empty;
                    // Length is the size of the whole zip file on disk, not of any single firmware
                    // entry inside it.
                    uint lengthInBytes = (uint)fileInfo.Length;

                    // The version given here (high 1, low 0, patch 1, empty identifier) is a
                    // placeholder that GetVersionInfo may replace in FirmwareVersion from the XML.
                    ZipImage myImage = new ZipImage(filename, applicationType, firmwareState, versionLow, versionHigh, patch, identifier, lengthInBytes);

                    string versionFilename = "DSP/fs/version.xml";
                    // If this entry or !targetid is absent, the following reads throw and the
                    // catch returns Default.
                    var e1 = zip[versionFilename];

                    string versionInfo = string.Empty;
                    // Encoding detection from a byte order mark is enabled, with UTF-8 used when
                    // no mark is present.
                    using (var sr = new StreamReader(e1.OpenReader(), Encoding.UTF8, true))
                    {
                        //sr.CurrentEncoding is valid here. It's detcted based on BOM
                        versionInfo = sr.ReadToEnd();
                    }

                    // Parsing continues whatever this call returns; failures inside it are
                    // swallowed there.
                    myImage.GetVersionInfo(versionInfo);

                    var e2 = zip["!targetid"];
                    {
                        string multiplexerString = string.Empty;

                        using (var sr = new StreamReader(e2.OpenReader(), Encoding.UTF8, true))
                        {
                            //sr.CurrentEncoding is valid here. It's detcted based on BOM
                            multiplexerString = sr.ReadToEnd().Trim();
                        }

                        // The trimmed target string becomes the value for index 0x2014, subindex
                        // 1.
                        myImage.m_versionEntries.Add(new ODMultiplexer(0x2014, 0x1), multiplexerString);

                        image = myImage;
                        return true;
                    }
                }
            }
            catch
            {
                image = Default;
                return false;
            }
        }

        private bool GetVersionInfo(string versionInfo)
        {
            try
            {
                // Malformed XML throws here and makes the method return false; a false result from
                // UpdateFromVersionXml also stops before the date is read.
                var versionElement = XElement.Parse(versionInfo);

                if (!this.FirmwareVersion.UpdateFromVersionXml(versionElement))
                    return false;

                try
                {
                    XElement packageElement = versionElement.Element("Package");
                    int year = Convert.ToInt32(packageElement.Element("Year").Value);
                    int month = Convert.ToInt32(packageElement.Element("Month").Value);
                    int day = Convert.ToInt32(packageElement.Element("Day").Value);

                    // A missing Package, Year, Month or Day element, a non-numeric value, or an
                    // impossible date such as month 13 falls to the catch below. That leaves Date
                    // at MinValue without failing the whole version parse.
                    Date = new DateTime(year, month, day);
                }
                catch
                {
                    Date = DateTime.MinValue;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public override string GetVersionEntryAtIndex(ushort index, ushort subindex)
        {
            // The subindex is cast to byte, so only its low eight bits take part in the lookup;
            // 257 (0x101) matches the same key as 1.
            var op = new ODMultiplexer(index, (byte)subindex);

            if (m_versionEntries.ContainsKey(op))
            {
                return m_versionEntries[op];
            }
            else
            {
                // Unknown keys yield the text N/A rather than null or an exception.
                return "N/A";
            }
        }

        /// <summary>
        /// Default image instance
        /// </summary>
        public static readonly ZipImage Default = new ZipImage(string.Empty, 0, FirmwareState.Undefined, 0, 0, 0, "", 0)
        {
            IsValid = false
        };
    }
}
