// Stand-in for the devices on the fieldbus: one object of a simulated device's object dictionary
// (CiA 301 data types and access rights), written from what the bus stand-ins read and write.
using System;
using System.Globalization;
using System.Text;

namespace Dorrevia.Stubs.Simulation
{
    public enum SimAccess
    {
        ReadWrite,
        ReadOnly,
        WriteOnly,
        Const
    }

    /// <summary>
    /// One sub-index of the simulated object dictionary.
    /// </summary>
    public class SimObject
    {
        public ushort Index { get; private set; }
        public byte SubIndex { get; private set; }
        public string Name { get; set; }
        /// <summary>CiA 301 data type code (0x07 UNSIGNED32, 0x08 REAL32, 0x09 VISIBLE_STRING, 0x0F DOMAIN...).</summary>
        public ushort DataType { get; private set; }
        public SimAccess Access { get; set; }
        public byte[] Value { get; set; }

        public SimObject(ushort index, byte subIndex, ushort dataType, SimAccess access, byte[] value)
        {
            Index = index;
            SubIndex = subIndex;
            DataType = dataType;
            Access = access;
            Value = value ?? new byte[Size];
        }

        /// <summary>
        /// Fixed size in bytes, or 0 for strings and domains.
        /// </summary>
        public int Size
        {
            get { return SizeOf(DataType); }
        }

        public static int SizeOf(ushort dataType)
        {
            switch (dataType)
            {
                case 0x01: case 0x02: case 0x05: return 1;
                case 0x03: case 0x06: return 2;
                case 0x10: case 0x16: return 3;
                case 0x04: case 0x07: case 0x08: return 4;
                case 0x12: case 0x18: return 5;
                case 0x13: case 0x19: return 6;
                case 0x14: case 0x1A: return 7;
                case 0x11: case 0x15: case 0x1B: return 8;
                // Types with no case here count as 0 bytes, the same as strings and domains; among
                // them are TIME_OF_DAY (0x0C) and TIME_DIFFERENCE (0x0D), which CiA 301 defines as
                // 48-bit (6-byte) types.
                default: return 0;
            }
        }

        /// <summary>
        /// Reads a data type given as a CiA 301 code ("0x0007", "7") or a name ("UNSIGNED16", "UINT16", "REAL32", "float", "string").
        /// </summary>
        public static ushort ParseDataType(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return 0x07;
            }
            string t = text.Trim().ToUpperInvariant();
            if (t.StartsWith("0X"))
            {
                return Convert.ToUInt16(t.Substring(2), 16);
            }
            ushort code;
            if (UInt16.TryParse(t, out code))
            {
                return code;
            }
            switch (t.Replace("_", String.Empty))
            {
                case "BOOL": case "BOOLEAN": return 0x01;
                case "INTEGER8": case "INT8": case "SINT": case "SBYTE": case "S8": case "I8": return 0x02;
                case "INTEGER16": case "INT16": case "INT": case "SHORT": case "S16": case "I16": return 0x03;
                case "INTEGER32": case "INT32": case "DINT": case "S32": case "I32": return 0x04;
                case "UNSIGNED8": case "UINT8": case "USINT": case "BYTE": case "U8": return 0x05;
                case "UNSIGNED16": case "UINT16": case "UINT": case "USHORT": case "WORD": case "U16": return 0x06;
                case "UNSIGNED32": case "UINT32": case "UDINT": case "DWORD": case "U32": return 0x07;
                case "REAL32": case "REAL": case "FLOAT": case "SINGLE": case "F32": return 0x08;
                case "VISIBLESTRING": case "STRING": return 0x09;
                case "OCTETSTRING": case "BYTES": case "BYTEARRAY": return 0x0A;
                case "DOMAIN": return 0x0F;
                case "REAL64": case "DOUBLE": case "LREAL": case "F64": return 0x11;
                case "INTEGER64": case "INT64": case "LINT": case "LONG": case "S64": case "I64": return 0x15;
                case "UNSIGNED64": case "UINT64": case "ULINT": case "ULONG": case "U64": return 0x1B;
                default: return 0x07;
            }
        }

        public static SimAccess ParseAccess(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return SimAccess.ReadWrite;
            }
            switch (text.Trim().ToLowerInvariant())
            {
                case "ro": case "r": case "read": case "readonly": return SimAccess.ReadOnly;
                case "wo": case "w": case "write": case "writeonly": return SimAccess.WriteOnly;
                case "const": case "c": return SimAccess.Const;
                default: return SimAccess.ReadWrite;
            }
        }

        /// <summary>
        /// Encodes a value given as text (decimal, 0x-hex or float) into the bytes of a data type.
        /// </summary>
        public static byte[] Encode(ushort dataType, string text)
        {
            int size = SizeOf(dataType);
            if (text == null)
            {
                return new byte[size];
            }
            text = text.Trim();
            if (dataType == 0x09)
            {
                // Text is stored as UTF-8, so a character outside ASCII takes more than one byte
                // here. A CiA 301 VISIBLE_STRING holds only single-byte visible characters.
                return Encoding.UTF8.GetBytes(text);
            }
            if (size == 0)
            {
                return new byte[0];
            }
            if (text.Length == 0)
            {
                return new byte[size];
            }
            if (dataType == 0x08)
            {
                return BitConverter.GetBytes(Single.Parse(text, CultureInfo.InvariantCulture));
            }
            if (dataType == 0x11)
            {
                return BitConverter.GetBytes(Double.Parse(text, CultureInfo.InvariantCulture));
            }
            long raw;
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                raw = unchecked((long)Convert.ToUInt64(text.Substring(2), 16));
            }
            else if (text.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                raw = 1;
            }
            else if (text.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                raw = 0;
            }
            else
            {
                double d;
                raw = Int64.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out raw) ? raw
                    : (Double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (long)d : 0);
            }
            byte[] all = BitConverter.GetBytes(raw);
            byte[] result = new byte[size];
            Array.Copy(all, result, size);
            return result;
        }

        /// <summary>
        /// The value as a number, for PDO and trace sampling (0 for strings and domains).
        /// </summary>
        public double ToDouble()
        {
            byte[] v = Value;
            switch (DataType)
            {
                case 0x01: case 0x05: return v.Length > 0 ? v[0] : 0;
                case 0x02: return v.Length > 0 ? (sbyte)v[0] : 0;
                case 0x03: return v.Length >= 2 ? BitConverter.ToInt16(v, 0) : 0;
                case 0x06: return v.Length >= 2 ? BitConverter.ToUInt16(v, 0) : 0;
                case 0x04: return v.Length >= 4 ? BitConverter.ToInt32(v, 0) : 0;
                case 0x07: return v.Length >= 4 ? BitConverter.ToUInt32(v, 0) : 0;
                case 0x08: return v.Length >= 4 ? BitConverter.ToSingle(v, 0) : 0;
                case 0x11: return v.Length >= 8 ? BitConverter.ToDouble(v, 0) : 0;
                case 0x15: return v.Length >= 8 ? BitConverter.ToInt64(v, 0) : 0;
                case 0x1B: return v.Length >= 8 ? BitConverter.ToUInt64(v, 0) : 0;
                default: return 0;
            }
        }
    }
}
