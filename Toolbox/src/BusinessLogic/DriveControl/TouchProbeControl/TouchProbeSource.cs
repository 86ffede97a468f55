/*
 * Names where a touch probe trigger comes from, as codes 0 to 3 with Description texts. Custom
 * defers to object 0x60D0 subindex 01, and code 3 is reserved.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl
{
    public enum TouchProbeSource
    {
        [Description("Trigger with touch probe input")]
        Input = 0,
        [Description("Trigger with zero impulse signal or position encoder")]
        ZeroImpulse = 1,
        [Description("Touch probe source as defined in object 0x60D0, subindex 01")]
        Custom = 2,
        [Description("Reserved")]
        Unknown = 3
    }
}
