/*
 * Holds the display state of eight scope channels in four parallel arrays, with one flat property
 * per channel and value, plus two horizontal cursors, two vertical cursors and the X view.
 * SerializeSettings writes all of it as one child element holding Channel1 to Channel8, Cursors
 * and View elements. ParseUiSettings reads the same layout back by element and attribute name. The
 * two methods must therefore keep the same names and the same number types, or saved files stop
 * loading. Doubles are written with the "R" format and all numbers with the invariant culture, so
 * text written on one machine parses to the same values on another.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    /// <summary>
    /// How a scope shows a trace: per channel colour, Y offset, Y scale factor and display type,
    /// the cursor positions and the X view. Written into .isdtrc/.isdtrs files as a UiSettings
    /// element beside the scope's own settings.
    /// </summary>
    public class TraceUiSettings
    {
        /// <summary>
        /// Display type codes of a channel: 0 hidden, 1 fast line, 2 step line.
        /// </summary>
        public static class DisplayType
        {
            /// <summary>
            /// These are only names for the codes; m_displayTypes holds plain ints, and neither
            /// method compares a value against this list.
            /// </summary>
            public const int None = 0;
            public const int FastLine = 1;
            public const int Step = 2;
        }

        /// <summary>
        /// Shared by SerializeSettings and ParseUiSettings; files written under another name would
        /// no longer be found and would parse as false.
        /// </summary>
        private const string ELEMENT_NAME = "UiSettings";
        /// <summary>
        /// Sizes the four arrays and bounds both loops, which name the elements Channel1 to
        /// Channel8. The per-channel properties index 0 to 7 by hand, so a change here needs
        /// matching properties.
        /// </summary>
        private const int CHANNEL_COUNT = 8;

        /// <summary>
        /// Slot i holds channel i+1. Until set or parsed, a slot is the default Color, 0.0, or
        /// display type 0 (None).
        /// </summary>
        private readonly Color[] m_colors = new Color[CHANNEL_COUNT];
        private readonly double[] m_yOffsets = new double[CHANNEL_COUNT];
        private readonly double[] m_yPerDivs = new double[CHANNEL_COUNT];
        private readonly int[] m_displayTypes = new int[CHANNEL_COUNT];

        /// <summary>
        /// Each group of four properties reads and writes slot channel-1 of the arrays, so the
        /// property view and the array view never differ.
        /// </summary>
        public Color Channel1_Color { get { return m_colors[0]; } set { m_colors[0] = value; } }
        public double Channel1_yOffset { get { return m_yOffsets[0]; } set { m_yOffsets[0] = value; } }
        public double Channel1_yPerDiv { get { return m_yPerDivs[0]; } set { m_yPerDivs[0] = value; } }
        public int Channel1_displayType { get { return m_displayTypes[0]; } set { m_displayTypes[0] = value; } }

        public Color Channel2_Color { get { return m_colors[1]; } set { m_colors[1] = value; } }
        public double Channel2_yOffset { get { return m_yOffsets[1]; } set { m_yOffsets[1] = value; } }
        public double Channel2_yPerDiv { get { return m_yPerDivs[1]; } set { m_yPerDivs[1] = value; } }
        public int Channel2_displayType { get { return m_displayTypes[1]; } set { m_displayTypes[1] = value; } }

        public Color Channel3_Color { get { return m_colors[2]; } set { m_colors[2] = value; } }
        public double Channel3_yOffset { get { return m_yOffsets[2]; } set { m_yOffsets[2] = value; } }
        public double Channel3_yPerDiv { get { return m_yPerDivs[2]; } set { m_yPerDivs[2] = value; } }
        public int Channel3_displayType { get { return m_displayTypes[2]; } set { m_displayTypes[2] = value; } }

        public Color Channel4_Color { get { return m_colors[3]; } set { m_colors[3] = value; } }
        public double Channel4_yOffset { get { return m_yOffsets[3]; } set { m_yOffsets[3] = value; } }
        public double Channel4_yPerDiv { get { return m_yPerDivs[3]; } set { m_yPerDivs[3] = value; } }
        public int Channel4_displayType { get { return m_displayTypes[3]; } set { m_displayTypes[3] = value; } }

        public Color Channel5_Color { get { return m_colors[4]; } set { m_colors[4] = value; } }
        public double Channel5_yOffset { get { return m_yOffsets[4]; } set { m_yOffsets[4] = value; } }
        public double Channel5_yPerDiv { get { return m_yPerDivs[4]; } set { m_yPerDivs[4] = value; } }
        public int Channel5_displayType { get { return m_displayTypes[4]; } set { m_displayTypes[4] = value; } }

        public Color Channel6_Color { get { return m_colors[5]; } set { m_colors[5] = value; } }
        public double Channel6_yOffset { get { return m_yOffsets[5]; } set { m_yOffsets[5] = value; } }
        public double Channel6_yPerDiv { get { return m_yPerDivs[5]; } set { m_yPerDivs[5] = value; } }
        public int Channel6_displayType { get { return m_displayTypes[5]; } set { m_displayTypes[5] = value; } }

        public Color Channel7_Color { get { return m_colors[6]; } set { m_colors[6] = value; } }
        public double Channel7_yOffset { get { return m_yOffsets[6]; } set { m_yOffsets[6] = value; } }
        public double Channel7_yPerDiv { get { return m_yPerDivs[6]; } set { m_yPerDivs[6] = value; } }
        public int Channel7_displayType { get { return m_displayTypes[6]; } set { m_displayTypes[6] = value; } }

        public Color Channel8_Color { get { return m_colors[7]; } set { m_colors[7] = value; } }
        public double Channel8_yOffset { get { return m_yOffsets[7]; } set { m_yOffsets[7] = value; } }
        public double Channel8_yPerDiv { get { return m_yPerDivs[7]; } set { m_yPerDivs[7] = value; } }
        public int Channel8_displayType { get { return m_displayTypes[7]; } set { m_displayTypes[7] = value; } }

        public double HorizontalCursor1 { get; set; }
        public double HorizontalCursor2 { get; set; }
        /// <summary>
        /// Vertical cursors are ints and horizontal ones doubles; ParseUiSettings reads them with
        /// int.Parse and double.Parse to match.
        /// </summary>
        public int VerticalCursor1 { get; set; }
        public int VerticalCursor2 { get; set; }
        public double ViewSizeX { get; set; }
        public double ViewPosX { get; set; }

        /// <summary>
        /// Appends a UiSettings element with one Channel element per channel to the given element.
        /// Numbers are written with the invariant culture.
        /// </summary>
        public void SerializeSettings(XmlElement parent)
        {
            // New elements are made by the parent's own document, since XmlNode.AppendChild
            // rejects a node created by another document.
            XmlDocument doc = parent.OwnerDocument;
            XmlElement root = doc.CreateElement(ELEMENT_NAME);
            for (int i = 0; i < CHANNEL_COUNT; i++)
            {
                // The name is 1-based: i = 0 gives "Channel1".
                XmlElement channel = doc.CreateElement("Channel" + (i + 1).ToString());
                // ToArgb packs alpha, red, green and blue into one signed int, so opaque red is
                // written as -65536; ParseUiSettings turns it back with Color.FromArgb.
                channel.SetAttribute("color", m_colors[i].ToArgb().ToString(CultureInfo.InvariantCulture));
                // "R" writes the shortest text that parses back to the same double, for example
                // 0.1 as "0.1", never with a culture's decimal comma.
                channel.SetAttribute("yOffset", m_yOffsets[i].ToString("R", CultureInfo.InvariantCulture));
                channel.SetAttribute("yPerDiv", m_yPerDivs[i].ToString("R", CultureInfo.InvariantCulture));
                channel.SetAttribute("displayType", m_displayTypes[i].ToString(CultureInfo.InvariantCulture));
                root.AppendChild(channel);
            }

            XmlElement cursors = doc.CreateElement("Cursors");
            cursors.SetAttribute("horizontal1", HorizontalCursor1.ToString("R", CultureInfo.InvariantCulture));
            cursors.SetAttribute("horizontal2", HorizontalCursor2.ToString("R", CultureInfo.InvariantCulture));
            cursors.SetAttribute("vertical1", VerticalCursor1.ToString(CultureInfo.InvariantCulture));
            cursors.SetAttribute("vertical2", VerticalCursor2.ToString(CultureInfo.InvariantCulture));
            root.AppendChild(cursors);

            XmlElement view = doc.CreateElement("View");
            view.SetAttribute("sizeX", ViewSizeX.ToString("R", CultureInfo.InvariantCulture));
            view.SetAttribute("posX", ViewPosX.ToString("R", CultureInfo.InvariantCulture));
            root.AppendChild(view);

            // The filled element is attached last. Calling this twice on one parent adds a second
            // UiSettings element, and ParseUiSettings reads only the first one.
            parent.AppendChild(root);
        }

        /// <summary>
        /// Reads the UiSettings element below the given node. Returns false, leaving this object
        /// partly filled, when the element is missing or a value cannot be read.
        /// </summary>
        public bool ParseUiSettings(XmlNode parent)
        {
            // A missing element gives null and a NullReferenceException, bad text a
            // FormatException, too large a number an OverflowException; the catch turns each into
            // false.
            try
            {
                // A null parent gives false without an exception. The indexer finds only a direct
                // child element, and the first one with that name.
                XmlElement root = parent == null ? null : parent[ELEMENT_NAME];
                if (root == null)
                    return false;

                // Values are stored as they are read, so if Channel3 fails, channels 1 and 2
                // already hold file values and everything after keeps its old values.
                for (int i = 0; i < CHANNEL_COUNT; i++)
                {
                    XmlElement channel = root["Channel" + (i + 1).ToString()];
                    // A missing attribute makes the parse throw, which ends in false. A negative
                    // number is valid input, since ARGB values with the high alpha bit set are
                    // negative.
                    m_colors[i] = Color.FromArgb(int.Parse(channel.GetAttribute("color"), CultureInfo.InvariantCulture));
                    m_yOffsets[i] = double.Parse(channel.GetAttribute("yOffset"), CultureInfo.InvariantCulture);
                    m_yPerDivs[i] = double.Parse(channel.GetAttribute("yPerDiv"), CultureInfo.InvariantCulture);
                    m_displayTypes[i] = int.Parse(channel.GetAttribute("displayType"), CultureInfo.InvariantCulture);
                }

                // Cursors and View are read only after all eight channels, so a failure here
                // leaves every channel already replaced.
                XmlElement cursors = root["Cursors"];
                HorizontalCursor1 = double.Parse(cursors.GetAttribute("horizontal1"), CultureInfo.InvariantCulture);
                HorizontalCursor2 = double.Parse(cursors.GetAttribute("horizontal2"), CultureInfo.InvariantCulture);
                // int.Parse rejects text with a fraction such as "12.5", so the vertical cursors
                // must be saved as whole numbers.
                VerticalCursor1 = int.Parse(cursors.GetAttribute("vertical1"), CultureInfo.InvariantCulture);
                VerticalCursor2 = int.Parse(cursors.GetAttribute("vertical2"), CultureInfo.InvariantCulture);

                XmlElement view = root["View"];
                ViewSizeX = double.Parse(view.GetAttribute("sizeX"), CultureInfo.InvariantCulture);
                ViewPosX = double.Parse(view.GetAttribute("posX"), CultureInfo.InvariantCulture);
                // Reached only when all eight channels, the cursors and the view have been read.
                return true;
            }
            catch (Exception)
            {
                // The exception itself is discarded; callers learn only that reading failed.
                return false;
            }
        }
    }
}
