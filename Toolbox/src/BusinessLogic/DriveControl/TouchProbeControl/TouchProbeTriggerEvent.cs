/*
 * Chooses whether a trigger event is always accepted or accepted only inside a window set by two
 * object dictionary entries.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl
{
    public enum TouchProbeTriggerEvent
    {
        [Description("Always accept trigger event")]
        Always = 0,
        [Description("Accept trigger event only within window defined by objects 0x3853, subindex 01 and 0x3854, subindex 01")]
        Window = 1
    }
}
