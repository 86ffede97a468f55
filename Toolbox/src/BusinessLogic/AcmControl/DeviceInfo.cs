/*
 * Decodes one fixed 256-byte device-information record into a struct of identity fields. Helper
 * properties turn the padded character arrays and the MAC bytes into display strings. A null
 * record or one of any other length produces an instance with IsValid false, Index -1 and empty
 * arrays.
 */
using System;
using System.Text;

namespace Dorrevia.Toolbox.BusinessLogic.AcmControl
{
    public struct DeviceInfo
    {
        #region struct fields

        public byte  Id;
        public uint  DeviceType;
        public char[] ManufactDevName;
        public char[] ManufactHwVers;
        public char[] ManufactSwVers;
        public uint  VendorId;
        public uint  ProductCode;
        public uint  RevisionNumber;
        public uint  SerialNumber;
        public char[] HostName;
        public byte[] MacAddress;

        #endregion

        #region private fields
        private int m_index;
        private bool m_isValid;
        #endregion

        #region properties, special members
        /// <summary>
        /// Returns the index of this DeviceInfo object in CnProvider's device info list
        /// </summary>
        public int Index { get { return m_index; } }
        /// <summary>
        /// Returns false if this instance of the object dont hold any relevant data
        /// </summary>
        public bool IsValid { get { return m_isValid; } }

        /// <summary>
        /// The character arrays may hold null padding; replacing it with spaces and trimming strips
        /// that padding, while any null inside the text becomes a space.
        /// </summary>
        public string ManufactDevNameString { get { return new String(ManufactDevName).Replace('\0', ' ').Trim(); } }
        public string ManufactHwVersString { get { return new String(ManufactHwVers).Replace('\0', ' ').Trim(); } }
        public string ManufactSwVersString { get { return new String(ManufactSwVers).Replace('\0', ' ').Trim(); } }
        public string HostNameString { get { return new String(HostName).Replace('\0', ' ').Trim(); } }

        /// <summary>
        /// Formats the first six bytes as uppercase hex pairs joined by dashes, for example
        /// 00-1A-2B-3C-4D-5E; the trailing dash left by the last iteration is removed afterwards.
        /// </summary>
        public string MacAddressString
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                for (byte i = 0; i < 6; i++)
                {
                    builder.Append(MacAddress[i].ToString("X2"));
                    builder.Append('-');
                }
                builder.Remove(builder.Length - 1, 1);
                return builder.ToString();
            }
        }
        #endregion

        #region internal constructor
        /// <summary>
        /// Fields are read at fixed offsets: DeviceType 0, device name 4 (40 bytes), hardware
        /// version 44 (32), software version 76 (32), VendorId 108, ProductCode 112, RevisionNumber
        /// 116, SerialNumber 120, Id 124, host name 128 (20), MAC 148 (8). Bytes 156 to 255 are not
        /// read. Integers go through BitConverter and so use the host's byte order.
        /// </summary>
        internal DeviceInfo(int index, byte[] objectData)
        {
            const int DataBufferLength = 256;

            // A struct constructor must assign every field before returning, hence the full list
            // of defaults on this early exit.
            if (objectData == null || objectData.Length != DataBufferLength)
            {
                m_index = -1;
                m_isValid = false;
                Id = 0;
                DeviceType = 0;
                ManufactDevName = new char[0];
                ManufactHwVers = new char[0];
                ManufactSwVers = new char[0];
                VendorId = 0;
                ProductCode = 0;
                RevisionNumber = 0;
                SerialNumber = 0;
                HostName = new char[0];
                MacAddress = new byte[0];

                return;
            }

            m_index = index;
            ManufactDevName = new char[40];
            ManufactHwVers = new char[32];
            ManufactSwVers = new char[32];
            HostName = new char[20];
            MacAddress = new byte[8];


            DeviceType = BitConverter.ToUInt32(objectData, 0);

            int offset = 4;
            for (int i = 0; i < 40; i++)
                ManufactDevName[i] = (char)objectData[i + offset];
            offset += 40;

            for (int i = 0; i < 32; i++)
                ManufactHwVers[i] = (char)objectData[i + offset];
            offset += 32;

            for (int i = 0; i < 32; i++)
                ManufactSwVers[i] = (char)objectData[i + offset];
            offset += 32;

            VendorId = BitConverter.ToUInt32(objectData, offset);
            offset += 4;

            ProductCode = BitConverter.ToUInt32(objectData, offset);
            offset += 4;

            RevisionNumber = BitConverter.ToUInt32(objectData, offset);
            offset += 4;

            SerialNumber = BitConverter.ToUInt32(objectData, offset);
            offset += 4;

            // Id is read as a four-byte integer and then cast, keeping only its lowest byte.
            Id = (byte)BitConverter.ToUInt32(objectData, offset);
            offset += 4;

            for (int i = 0; i < 20; i++)
                HostName[i] = (char)objectData[i + offset];
            offset += 20;

            for (int i = 0; i < 8; i++)
                MacAddress[i] = objectData[i + offset];

            // Set only at the end of the full-length path, so IsValid is true only after every
            // field has been read from the record.
            m_isValid = true;

        }
        #endregion
    }
}
