// Stand-in for a drive firmware's digital CAM switch: the parse command (0x8000 written to 0x3843/1)
// reads the table DSP/fs/Switches.dcs from the node's file store and checks it; the DCS status word
// (0x2005: bit 0 active, bit 1 valid, bit 4 error), the status code (0x3843/2) and the status info
// (0x3843/3: byte 0 the parameter, byte 1 the switch number) tell the outcome. The table is active
// while it is valid and control word bit 11 is set. Written from what the Toolbox's Digital CAM Switch
// tool writes and reads (its DcsIO file format and its status codes).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorrevia.Stubs.Simulation
{
    public class SimCamSwitch
    {
        private const ushort STATUS_WORD = 0x2005;
        private const ushort DCS = 0x3843;
        private const ushort PARSE_COMMAND = 0x8000;
        private const string TABLE_FILE = "DSP/fs/Switches.dcs";

        private const ushort ACTIVE = 0x0001;
        private const ushort VALID = 0x0002;
        private const ushort ERROR = 0x0010;

        // Status codes and status info parameters, as the tool reads them.
        private const ushort NO_ERROR = 0;
        private const ushort FILE_NOT_FOUND = 1;
        private const ushort PARAMETER_WRONG_RANGE = 12;
        private const ushort PARAMETER_NOT_FOUND = 13;
        private const ushort HEADER_PARAMETER_WRONG_RANGE = 15;
        private const ushort HEADER_PARAMETER_NOT_FOUND = 16;
        private const ushort PARSING = 32767;

        private const byte UNIT = 1;
        private const byte HYSTERESIS = 2;
        private const byte CAM_SWITCH_MODE = 3;
        private const byte FIRST_ON_POSITION = 4;
        private const byte LAST_ON_POSITION = 5;
        private const byte DURATION = 6;
        private const byte AXIS_DIRECTION = 7;
        private const byte ON_COMPENSATION = 8;
        private const byte OFF_COMPENSATION = 9;

        private readonly SimNode m_node;
        private bool m_valid;
        private bool m_error;
        private bool m_enabled;

        public SimCamSwitch(SimNode node)
        {
            m_node = node;
        }

        /// <summary>
        /// To be called after every write to the node, by SDO or PDO.
        /// </summary>
        public void OnWritten(ushort index, byte sub, byte[] data)
        {
            if (index == DCS && sub == 1 && data.Length >= 2 && BitConverter.ToUInt16(data, 0) == PARSE_COMMAND)
            {
                byte parameter;
                byte switchNumber;
                ushort code = Parse(out parameter, out switchNumber);
                m_valid = code == NO_ERROR;
                m_error = !m_valid;
                m_node.SetValue(DCS, 2, BitConverter.GetBytes(code));
                m_node.SetValue(DCS, 3, BitConverter.GetBytes((uint)(parameter | (switchNumber << 8))));
                UpdateStatusWord();
            }
            else if (index == 0x6040 && sub == 0 && data.Length >= 2)
            {
                m_enabled = (BitConverter.ToUInt16(data, 0) & 0x0800) != 0;
                UpdateStatusWord();
            }
        }

        private void UpdateStatusWord()
        {
            if (!m_node.HasObject(STATUS_WORD))
            {
                return;
            }
            ushort status = (ushort)((m_valid ? VALID : 0) | (m_error ? ERROR : 0) | (m_valid && m_enabled ? ACTIVE : 0));
            m_node.SetValue(STATUS_WORD, 0, BitConverter.GetBytes(status));
        }

        /// <summary>
        /// Checks the stored table. Returns the status code; parameter and switchNumber (from 1) name
        /// what was wrong.
        /// </summary>
        private ushort Parse(out byte parameter, out byte switchNumber)
        {
            parameter = 0;
            switchNumber = 0;
            byte[] data;
            if (!m_node.GetFile(TABLE_FILE, out data))
            {
                return FILE_NOT_FOUND;
            }

            XElement root;
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    root = XDocument.Load(stream).Root;
                }
            }
            catch (Exception)
            {
                return PARSING;
            }
            if (root == null || root.Name.LocalName != "DigitalCamSwitch")
            {
                return PARSING;
            }

            int number;
            if (!Integer((string)root.Element("OnCompensation"), out number))
            {
                parameter = ON_COMPENSATION;
                return HEADER_PARAMETER_NOT_FOUND;
            }
            if (!Integer((string)root.Element("OffCompensation"), out number))
            {
                parameter = OFF_COMPENSATION;
                return HEADER_PARAMETER_NOT_FOUND;
            }
            XElement switches = root.Element("Switches");
            if (switches == null)
            {
                return PARSING;
            }
            string unit = (string)switches.Attribute("Unit");
            if (unit == null)
            {
                parameter = UNIT;
                return HEADER_PARAMETER_NOT_FOUND;
            }
            if (unit != "User" && unit != "Revolutions")
            {
                parameter = UNIT;
                return HEADER_PARAMETER_WRONG_RANGE;
            }
            float hysteresis;
            if (!Real((string)switches.Attribute("Hysteresis"), out hysteresis))
            {
                parameter = HYSTERESIS;
                return HEADER_PARAMETER_NOT_FOUND;
            }
            if (hysteresis < 0)
            {
                parameter = HYSTERESIS;
                return HEADER_PARAMETER_WRONG_RANGE;
            }

            foreach (XElement element in switches.Elements())
            {
                switchNumber++;
                string direction = (string)element.Attribute("AxisDirection");
                if (direction != "Positive" && direction != "Negative" && direction != "Both")
                {
                    parameter = AXIS_DIRECTION;
                    return direction == null ? PARAMETER_NOT_FOUND : PARAMETER_WRONG_RANGE;
                }
                if (!Integer((string)element.Attribute("FirstOnPosition"), out number))
                {
                    parameter = FIRST_ON_POSITION;
                    return PARAMETER_NOT_FOUND;
                }
                string mode = (string)element.Attribute("CamSwitchMode");
                if (mode == "Position")
                {
                    if (!Integer((string)element.Attribute("LastOnPosition"), out number))
                    {
                        parameter = LAST_ON_POSITION;
                        return PARAMETER_NOT_FOUND;
                    }
                }
                else if (mode == "Time")
                {
                    if (!Integer((string)element.Attribute("Duration"), out number))
                    {
                        parameter = DURATION;
                        return PARAMETER_NOT_FOUND;
                    }
                    if (number <= 0)
                    {
                        parameter = DURATION;
                        return PARAMETER_WRONG_RANGE;
                    }
                }
                else
                {
                    parameter = CAM_SWITCH_MODE;
                    return mode == null ? PARAMETER_NOT_FOUND : PARAMETER_WRONG_RANGE;
                }
            }
            switchNumber = 0;
            return NO_ERROR;
        }

        private static bool Integer(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private static bool Real(string text, out float value)
        {
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
