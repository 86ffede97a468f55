/*
 * Chooses between triggering once on the first event or triggering continuously.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl
{
    public enum TouchProbeTrigger
    {
         TriggerFirstEvent = 0,
         Continuous = 1
    }
}
