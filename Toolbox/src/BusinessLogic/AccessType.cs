/*
 * Lists entry access modes, numbered read 0 through constant 3, each carrying a readable
 * description.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic
{

    public enum AccessType
    {
        [Description("read only")]
        read = 0, 
		[Description("write only")]
		write,
        [Description("read write")]
		rw,
        [Description("constant")]
        constant
    }
}
