/*
 * Names the external encoder types as ushort codes 0, 2 and 4, so odd values have no member.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{
    public enum ExternalEncoderType : ushort
    {
        [Description("No Encoder")]
        NoEncoder   = 0,
        [Description("BiSS B")]
        BissB       = 2,
        [Description("SSI")]
        Ssi         = 4
    };
}
