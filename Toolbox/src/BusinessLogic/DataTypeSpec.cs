/*
 * Data type kinds numbered VisibleString 0 to NotDefined 5, each with a display description; the
 * Array text states a size of 1024.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public enum DataTypeSpec
    {
        [Description("visible string")]
        VisibleString = 0,
        [Description("octet string")]
        OctetString,
        [Description("boolean")]
        Boolean,
        [Description("IP Address")]
        IP_Addr,
        [Description("Array[1024]")]
        Array,
        [Description("Not defined")]
        NotDefined
    }
}
