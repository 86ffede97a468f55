/*
 * Extension categories numbered 0 to 5 with display texts; the member intern is described as
 * Internal.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public enum enumExtensionClass
    {
        [Description("Parameters/Config")]
        parametersConfig = 0,
        [Description("Trace")]
        trace = 1,
        [Description("Log")]
        log = 2,
        [Description("Run")]
        run = 3,
        [Description("Test")]
        test = 4,
        [Description("Internal")]
        intern = 5
    }
}
