// Stand-in for the firmware's package installation: a firmware package (a zip file, as the Toolbox's
// firmware download sends it) written to the file ISD500.bin is installed, i.e. its entries under DSP/fs/
// (version.xml, the configuration parameter files ConfigParamOptions.dat and ConfigParam.dat, ...) become
// files of the node's file store, where the Toolbox reads them.
using System;
using System.IO;
using System.IO.Compression;

namespace Dorrevia.Stubs.Simulation
{
    public static class SimFirmwarePackage
    {
        private const string PACKAGE_FILE = "ISD500.bin";
        private const string FILE_SYSTEM = "DSP/fs/";

        public static void Install(SimNode node, string name, byte[] data)
        {
            if (!String.Equals(name, PACKAGE_FILE, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            try
            {
                using (ZipArchive package = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in package.Entries)
                    {
                        if (entry.FullName.StartsWith(FILE_SYSTEM, StringComparison.Ordinal) && entry.Name.Length > 0)
                        {
                            using (Stream stream = entry.Open())
                            using (MemoryStream content = new MemoryStream())
                            {
                                stream.CopyTo(content);
                                node.PutFile(entry.FullName, content.ToArray());
                            }
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                // Not a package: the file stays stored as it is, nothing is installed.
            }
        }
    }
}
