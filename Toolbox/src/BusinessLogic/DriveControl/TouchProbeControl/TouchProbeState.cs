/*
 * Tracks whether touch probing is stopped, started or paused; stopped is 0.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl
{
    public enum TouchProbeState
    {
        stopped,
        started,
        paused
    }
}
