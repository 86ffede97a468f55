/*
 * Loads a firmware package from disk. It remembers the file's folder, then hands parsing to
 * ZipImage and turns any failure into the invalid ZipImage.Default.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Ionic.Zip;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload
{
    public static class FirmwareIO
    {
        public static string LastFirmwareFolder = string.Empty;

        /// <summary>
        /// Parses the zip files and attempts to extract all of its details.
        /// </summary>
        public static bool ParseZipFile(string filename, out FirmwareImage image)
        {
            try
            {
                // The folder is recorded before parsing, so it is remembered even when the file
                // later proves unusable; if the path cannot be split, the previous value stays.
                LastFirmwareFolder = Path.GetDirectoryName(filename);
            }
            catch
            {
            }

            try
            {
                ZipImage myImage;
                if (ZipImage.ParseZipImage(filename, out myImage))
                {
                    image = myImage;
                    return true;
                }
                else
                {
                    image = ZipImage.Default;
                    return false;
                }
            }
            catch
            {
                // Exceptions escaping ZipImage also map to the shared Default image, whose IsValid
                // is false.
                image = ZipImage.Default;
                return false;
            }
        }
    }
}
