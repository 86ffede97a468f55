/*
 * Serializes a list of devices into one XML document and saves it to a file. The root element is
 * Devices, with one Device element per device in list order. Each Device element holds that
 * device's object dictionary entries, in the order of its Entries. FormatValue turns each entry's
 * value into invariant text, so the file reads the same under any culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public abstract partial class Device
    {
        /// <summary>
        /// Writes the given devices to an XML file: per device its id, application type and
        /// firmware version, and the current value of every entry of its object dictionary.
        /// </summary>
        public static void ExportDevices(string filename, List<Device> devices)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("Devices");
            document.AppendChild(root);

            foreach (Device device in devices)
            {
                XmlElement deviceElement = document.CreateElement("Device");
                deviceElement.SetAttribute("ID", device.ID.ToString(CultureInfo.InvariantCulture));
                // Three uppercase hex digits with a 0x prefix, so a code of 5 is written as
                // "0x005" and 0x1A5 as "0x1A5", the same form FindVersion matches in the
                // description.
                deviceElement.SetAttribute("ApplicationType", "0x" + device.FirmwareVersion.ApplicationTypeCode.ToString("X3"));
                deviceElement.SetAttribute("Firmware", string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}",
                    device.FirmwareVersion.Major, device.FirmwareVersion.Minor, device.FirmwareVersion.Patch));

                // Reads the private dictionary of each device directly, so every entry is written,
                // including entries whose IsVisible is false.
                foreach (ODEBasic entry in device.m_objectDictionary.Entries)
                {
                    XmlElement entryElement = document.CreateElement("Object");
                    entryElement.SetAttribute("Index", "0x" + entry.Multiplexer.Index.ToString("X4"));
                    entryElement.SetAttribute("SubIndex", entry.Multiplexer.Subindex.ToString(CultureInfo.InvariantCulture));
                    entryElement.SetAttribute("Name", entry.Name ?? string.Empty);
                    entryElement.SetAttribute("Value", FormatValue(entry.ValueObj));
                    deviceElement.AppendChild(entryElement);
                }
                root.AppendChild(deviceElement);
            }

            // Nothing is written until the whole tree is built.
            document.Save(filename);
        }

        /// <summary>
        /// Byte arrays become unseparated uppercase hex pairs, so {0x0A, 0xFF} gives "0AFF".
        /// Numbers use invariant formatting, so 1.5 stays "1.5" rather than "1,5". Anything else
        /// goes through Convert.ToString, which gives an empty string for null.
        /// </summary>
        private static string FormatValue(object value)
        {
            byte[] bytes = value as byte[];
            if (bytes != null)
            {
                return string.Concat(bytes.Select(b => b.ToString("X2")).ToArray());
            }
            IFormattable formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : Convert.ToString(value);
        }
    }
}
