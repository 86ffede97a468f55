/*
 * Turns sampling at the positive edge off or on, as codes 0 and 1.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl
{
    public enum TouchProbeSamplingConfig
    {
        [Description("Switch off sampling at positive edge")]
        Disable = 0,
        [Description("Enable sampling at positive edge")]
        Enable = 1
    }
}
