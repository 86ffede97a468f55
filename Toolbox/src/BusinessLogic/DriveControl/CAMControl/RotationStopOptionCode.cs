/*
 * Lists three ways a rotation can stop, numbered 0 to 2: coasting, braking on a given ramp, or
 * braking at the current limit.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public enum RotationStopOptionCode
    {
        [Description("Coasting")]
        Coasting = 0,
        [Description("Slow down on specified ramp")]
        SlowDownOnRamp = 1,
        [Description("Slow down on current limit")]
        SlowDownOnCurrentLimit = 2,
    }
}
