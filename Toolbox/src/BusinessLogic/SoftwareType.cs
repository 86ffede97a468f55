/*
 * Wraps a software type code with RAM and basic flags and resolves its display names once in the
 * constructor through the SoftwareTypes lookup. Equality and hashing use only the code and the two
 * flags, never the names.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public class SoftwareType : MarshalByRefObject
    {
        public bool Ram { get; private set; }
        public bool Basic { get; private set; }
        public UInt16 TypeCode { get; private set; }
        public string SoftwareTypeName { get; private set; }
        public string SoftwareTypeShortName { get; private set; }

        internal SoftwareType(bool ram, bool basic, UInt16 typeCode)
        {
            Ram = ram;
            Basic = basic;
            TypeCode = typeCode;

            string typeName, shortTypeName;

            // An unrecognised code does not throw; it gets the fixed fallback names in the else
            // branch.
            if (SoftwareTypes.TryGetSoftwareType(typeCode, out typeName, out shortTypeName))
            {
                SoftwareTypeName = typeName;
                SoftwareTypeShortName = shortTypeName;
            }
            else
            {
                SoftwareTypeName = "Unknown software type";
                SoftwareTypeShortName = "Unknown";
            }
        }

        public override bool Equals(object obj)
        {
            // Two types are equal when TypeCode, Ram and Basic match.
            return
                (obj is SoftwareType)
                &&
                (obj as SoftwareType).TypeCode == TypeCode
                &&
                (obj as SoftwareType).Ram == Ram
                &&
                (obj as SoftwareType).Basic == Basic;
        }

        /// <summary>
        /// The UInt16 is widened to int before shifting, and the two freed low bits hold the flags.
        /// For example, TypeCode 5 with Ram true and Basic false gives (5 &lt;&lt; 2) | 2 = 22.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash is built from TypeCode, Ram and Basic, so instances that compare equal hash alike.
            return (TypeCode << 2) | (Ram ? 2 : 0) | (Basic ? 1 : 0);
        }

    }
}
