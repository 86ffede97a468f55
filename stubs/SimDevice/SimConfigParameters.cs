// Stand-in for the configuration parameter files a device carries from the factory: DSP/fs/ConfigParamOptions.dat
// (the parameters, their limits and defaults) and DSP/fs/ConfigParam.dat (their values), made at power-on from the
// plain XML shipped beside the device description (Config/configparamoptions_<type>.xml, configparam_<type>.xml),
// with the device's own application type in DeviceData/AppType as the Toolbox writes it (code & 0xFF0F, decimal).
// The Toolbox reads these files AES-encrypted with the key of its FileHelper; that key is the all-zero placeholder
// the Toolbox holds (key and IV), and the files are encrypted with it here. A firmware package carrying these
// files replaces them (SimFirmwarePackage).
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Dorrevia.Stubs.Simulation
{
    public static class SimConfigParameters
    {
        /// <summary>The all-zero placeholder key (and IV) that the Toolbox's FileHelper holds.</summary>
        private static readonly byte[] PlaceholderKey = new byte[16];

        public static void Install(SimNode node, string configFolder)
        {
            Install(node, configFolder, "configparamoptions_", "ConfigParamOptions.dat");
            Install(node, configFolder, "configparam_", "ConfigParam.dat");
        }

        private static void Install(SimNode node, string configFolder, string prefix, string name)
        {
            string file = Path.Combine(configFolder, prefix + node.DeviceType.ToLowerInvariant() + ".xml");
            if (!File.Exists(file))
            {
                return;
            }
            XElement root = XElement.Parse(File.ReadAllText(file).Trim());
            root.Element("DeviceData").AddFirst(new XElement("AppType", node.ApplicationTypeCode & 0xFF0F));
            byte[] plain = Encoding.UTF8.GetBytes(root.ToString());
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(PlaceholderKey, PlaceholderKey))
            {
                node.PutFile("DSP/fs/" + name, encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }
    }
}
