/*
 * Names where the guide value comes from. Unknown is -1, so the default value 0 is ActualValue
 * rather than Unknown.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{
    public enum GuideValueSourceType
    {
        [Description("Unknown source")]
        Unknown = -1,
        [Description("Actual value")]
        ActualValue = 0,
        [Description("Set value")]
        SetValue = 1,
        [Description("External encoder")]
        ExternalEncoder = 2,
        [Description("Encoder simulation")]
        EncoderSimulation = 3
    }
}
