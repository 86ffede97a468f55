using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Helper class for operations with software types of Dorrevia devices.
    /// </summary>
    internal static class SoftwareTypes
    {
        #region public members
        /// <summary>
        /// Software type codes.
        /// </summary>
        public static IEnumerable<UInt16> SoftwareTypeCodes { get { return m_softwareTypeNames.Keys; } }

        /// <summary>
        /// Software type long names.
        /// </summary>
        public static IEnumerable<string> SoftwareTypeNames { get { return m_softwareTypeNames.Values; } }

        /// <summary>
        /// Software type short names (abbreviations).
        /// </summary>
        public static IEnumerable<string> SoftwareTypeShortNames { get { return m_softwareTypeShortNames.Values; } }

        /// <summary>
        /// Adds software type.
        /// </summary>
        /// <param name="typeCode">type code</param>
        /// <param name="typeName">type name</param>
        /// <param name="typeShortName">type abbreviation</param>
        /// <returns>true if type is added successfully</returns>
        public static bool AddSoftwareType(UInt16 typeCode, string typeName, string typeShortName)
        {
            // Both dictionaries are checked so they keep exactly the same key set; a code already
            // present in either one leaves both unchanged and returns false, so a duplicate code
            // never overwrites an earlier name.
            if(!m_softwareTypeNames.ContainsKey(typeCode) && !m_softwareTypeShortNames.ContainsKey(typeCode))
            {
                // The two adds must stay together: lookups by code expect a long name and a short
                // name for every registered code.
                m_softwareTypeNames.Add(typeCode, typeName);
                m_softwareTypeShortNames.Add(typeCode, typeShortName);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries to get information about specified software type.
        /// </summary>
        /// <param name="swTypeCode">type code</param>
        /// <param name="typeName">type name</param>
        /// <param name="typeShortName">type abbreviation</param>
        /// <returns>true if type found</returns>
        public static bool TryGetSoftwareType(UInt16 swTypeCode, out string typeName, out string typeShortName)
        {
            if(m_softwareTypeNames.TryGetValue(swTypeCode, out typeName))
            {
                // Both dictionaries are filled together by AddSoftwareType, so this normally
                // succeeds once the long name was found.
                return m_softwareTypeShortNames.TryGetValue(swTypeCode, out typeShortName);
            }

            // On a miss both outputs are set to empty strings rather than null, so callers can use
            // them without a null check.
            typeName = string.Empty;
            typeShortName = string.Empty;

            return false;
        }

        /// <summary>
        /// Tries to get software type code using type short name.
        /// </summary>
        /// <param name="shortName">type abbreviation</param>
        /// <param name="code">type code</param>
        /// <returns>true if type code is found</returns>
        public static bool TryGetTypeCodeFromShortName(string shortName, out UInt16 code)
        {
            // This is a linear scan in dictionary enumeration order; if two codes share an
            // abbreviation, whichever comes first wins. A null shortName never matches, and a null
            // stored value would throw here.
            foreach(var kvp in m_softwareTypeShortNames)
            {
                // Equals is ordinal and case-sensitive, so "abc" does not match "ABC".
                if(kvp.Value.Equals(shortName))
                {
                    code = kvp.Key;
                    return true;
                }
            }

            // Zero is only a placeholder for the out parameter; check the return value, since zero
            // could also be a registered code.
            code = 0;
            return false;
        }

        /// <summary>
        /// Tries to get software type code using type long name.
        /// </summary>
        /// <param name="longName">type name</param>
        /// <param name="code">type code</param>
        /// <returns>true if type code is found</returns>
        public static bool TryGetTypeCodeFromLongName(string longName, out UInt16 code)
        {
            // Same linear, case-sensitive scan as the short-name lookup; with duplicate long names
            // the first one enumerated is returned.
            foreach (var kvp in m_softwareTypeNames)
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
        #endregion

        #region private atributes
        /// <summary>
        /// Long names of Dorrevia software types.
        /// </summary>
        private static Dictionary<UInt16, string> m_softwareTypeNames = new Dictionary<UInt16, string>();

        /// <summary>
        /// Short names (abbreviations) of Dorrevia software types.
        /// </summary>
        private static Dictionary<UInt16, string> m_softwareTypeShortNames = new Dictionary<UInt16, string>();
        #endregion
    }
}
