/*
 * Keeps static lookup tables that map 16-bit application type codes to a long name, a short name
 * and a device type, plus a table of product family names, and splits such codes into bit fields.
 * The internal Add methods fill the tables and refuse codes already present, and the lookups then
 * answer by code or by name. A code packs the product family in bits 8 to 11, the field bus type
 * in bits 4 to 7 and additional info in bits 0 to 3, so 0x0315 gives family 3, bus code 1 and info
 * 5.
 */
using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic
{
	public static class ApplicationTypes
	{
		/// <summary>
		/// Long names by application type code, whose keys ApplicationTypeCodes lists.
		/// AddApplicationType fills all three per-code tables together, so they hold the same keys.
		/// </summary>
		private static Dictionary<ushort, string>		 	m_applicationTypeNames 		= new Dictionary<ushort, string>();
		private static Dictionary<ushort, string> 		 	m_applicationTypeShortNames = new Dictionary<ushort, string>();
		private static Dictionary<ushort, enumDeviceType> 	m_applicationTypeDevType	= new Dictionary<ushort, enumDeviceType>();
		/// <summary>
		/// Keyed by the 4-bit family code from bits 8 to 11, not by the full application type code.
		/// </summary>
		private static Dictionary<ushort, string>		 	m_productFamilyNames 		= new Dictionary<ushort, string>();
		// Product codes are loaded from several threads at once (device scans), so the tables
		// are changed and read under this lock.
		private static readonly object							m_syncLock					= new object();
		
		
		/// <summary>
		/// Product family codes (bits 8 to 11 of the application type code, as listed in
		/// Config/ProductCodes.dat).
		/// </summary>
		public const byte ISD = 0x3;
		public const byte SAB = 0x4;
		public const byte DSD = 0x5;

		/// <summary>
		/// Product families of the CAN devices: drives after the device profile (ISD) and the
		/// C-Box and E-Box modules.
		/// </summary>
		public static class ProductType
		{
			public const byte DeviceProfile = ISD;
			public const byte ChargeBox = 0x1;
			public const byte Chopper = 0x2;
		}

		public static IEnumerable<ushort> ApplicationTypeCodes
		{
			get { return m_applicationTypeNames.Keys; }
		}
		
		public static IEnumerable<string> ApplicationTypeNames
		{
			get { return m_applicationTypeNames.Values; }
		}
		
		public static IEnumerable<string> ApplicationTypeShortNames
		{
			get { return m_applicationTypeShortNames.Values; }
		}
		
		public static IEnumerable<string> ProductFamilyNames
		{
			get { return m_productFamilyNames.Values; }
		}

		#region Public Static Methods
		/// <summary>
		/// Adds the three entries for a code only when neither name table has it. A duplicate
		/// returns false and changes nothing, so a code loaded twice keeps its first names and
		/// device type.
		/// </summary>
		internal static Boolean AddApplicationType(UInt16 typeCode, String typeName, String typeShortName, enumDeviceType deviceType)
		{
			lock (m_syncLock)
			if (!m_applicationTypeNames.ContainsKey(typeCode) && !m_applicationTypeShortNames.ContainsKey(typeCode))
			{
				m_applicationTypeNames.Add(typeCode, typeName);
				m_applicationTypeShortNames.Add(typeCode, typeShortName);
				m_applicationTypeDevType.Add(typeCode, deviceType);
				return true;
			}
			return false;
		}
		
		internal static Boolean AddProductFamilyName(UInt16 famCode, String famName)
		{
			lock (m_syncLock)
			if (!m_productFamilyNames.ContainsKey(famCode))
			{
				m_productFamilyNames.Add(famCode, famName);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Succeeds only when both names and the device type are found. If a name is missing, both
		/// strings become empty and the type becomes Unknown. If the names exist but the device
		/// type does not, it returns false and the found names stay set.
		/// </summary>
		public static Boolean TryGetApplicationType(UInt16 appTypeCode, out String typeName, out String typeShortName, out enumDeviceType deviceType)
		{
			lock (m_syncLock)
			if (m_applicationTypeNames.TryGetValue(appTypeCode, out typeName) && m_applicationTypeShortNames.TryGetValue(appTypeCode, out typeShortName))
			{
				return m_applicationTypeDevType.TryGetValue(appTypeCode, out deviceType);
			}
			typeName  = String.Empty;
			typeShortName = String.Empty;
			deviceType = enumDeviceType.Unknown;
			return false;
		}

		/// <summary>
		/// Codes never added give enumDeviceType.Unknown instead of throwing.
		/// </summary>
		public static enumDeviceType GetDeviceType(UInt16 appTypeCode)
		{
			lock (m_syncLock)
			if(m_applicationTypeDevType.ContainsKey(appTypeCode))
			{
				return m_applicationTypeDevType[appTypeCode];
			}
			return enumDeviceType.Unknown;
		}
		
		public static String GetPreciseDeviceType(Device device)
		{
			return GetPreciseDeviceType(device.FirmwareVersion.ApplicationTypeCode);
		}
		
		/// <summary>
		/// Starts from the upper-cased device type name, and narrows it by product family only when
		/// that name is DRIVE: 0x0315 masks to 0x300 and gives "ISD". Drives in other families and
		/// all non-drive types keep the upper-cased enum name.
		/// </summary>
		public static String GetPreciseDeviceType(UInt16 appTypeCode)
		{
		  	String res = GetDeviceType(appTypeCode).ToString().ToUpper();
		  	
			if(res.Equals("DRIVE"))
			{
				switch(appTypeCode & 0x0F00)
				{
					case 0x300:
						res = "ISD";
						break;
					case 0x500:
						res = "DSD";
						break;
					case 0x800:
						res = "SDM";
						break;
					case 0xA00:
						res = "IGD";
						break;
					default:
						break;
				}
			}
			
			return res;
		}
		
		/// <summary>
		/// Linear, case-sensitive search for an exact match; if names repeat, the first one the
		/// dictionary enumerates wins. The code is set to 0 when nothing matches.
		/// </summary>
		public static Boolean TryGetTypeCodeFromShortName(String shortName, out UInt16 code)
		{
			foreach (KeyValuePair<UInt16, String> kvp in m_applicationTypeShortNames)
			{
				if (kvp.Value.Equals(shortName))
				{
					code = kvp.Key;
					return true;
				}
			}
			code = 0;
			return false;
		}
		
		public static Boolean TryGetTypeCodeFromLongName(String longName, out UInt16 code)
		{
			foreach (KeyValuePair<UInt16, String> kvp in m_applicationTypeNames)
			{
				if (kvp.Value.Equals(longName))
				{
					code = kvp.Key;
					return true;
				}
			}
			code = 0;
			return false;
		}
		
		/// <summary>
		/// Lowest four bits, so 0x0315 gives 5.
		/// </summary>
		public static Byte AdditionalInfo(UInt16 appTypeCode)
		{
			return (Byte)(appTypeCode & 0x000F);
		}
		
		/// <summary>
		/// Bits 4 to 7 shifted down, so 0x0315 gives 1, which FieldBusType maps to EplBus.
		/// </summary>
		public static Byte FieldBusTypeCode(UInt16 appTypeCode)
		{
			return (Byte)((appTypeCode & 0x00F0) >> 4);
		}
		
		/// <summary>
		/// Only codes 1, 2 and 4 name a bus; 0, 3 and every other value give None.
		/// </summary>
		public static enumBusType FieldBusType(Byte fieldbusTypeCode)
		{
			switch (fieldbusTypeCode)
			{
				case 1:
					return enumBusType.EplBus;
				case 2:
					return enumBusType.EtherCATBus;
				case 4:
					return enumBusType.ProfiNetBus;
				default:
					return enumBusType.None;
			}
		}
		
		public static enumBusType FieldBusType(UInt16 appTypeCode)
		{
			return FieldBusType(FieldBusTypeCode(appTypeCode));
		}	
		
		/// <summary>
		/// Bits 8 to 11 shifted down, so 0x0315 gives 3, the ISD constant.
		/// </summary>
		public static Byte ProductFamily(UInt16 appTypeCode)
		{
			return (Byte)((appTypeCode & 0x0F00) >> 8);
		}
		
		public static Byte ProductFamily(FirmwareVersion firmwareVersion)
		{
			// 0xFF marks a missing firmware version or device and lies outside the 0 to 15 range
			// that a masked family code can take.
			return firmwareVersion == null ? (byte)0xFF : ProductFamily(firmwareVersion.ApplicationTypeCode);
		}
		
		public static Byte ProductFamily(Device device)
		{
			return device == null ? (byte)0xFF : ProductFamily(device.FirmwareVersion);
		}
		
		/// <summary>
		/// Unknown family codes give an empty string rather than throwing.
		/// </summary>
		public static String ProductFamilyName(UInt16 famCode)
		{
			if(m_productFamilyNames.ContainsKey(famCode))
			{
				return m_productFamilyNames[famCode];
			}
			return String.Empty;
		}
		
		public static String ProductFamilyName(FirmwareVersion firmwareVersion)
		{	
			// Computes the same bits 8 to 11 as ProductFamily before the lookup.
			return firmwareVersion == null ? String.Empty : ProductFamilyName(Convert.ToUInt16((firmwareVersion.ApplicationTypeCode & 0x0F00) >> 8));
		}
		
		public static String ProductFamilyName(Device device)
		{
			return device == null ? String.Empty : ProductFamilyName(device.FirmwareVersion);
		}
		#endregion Public Static Methods
	}
}
