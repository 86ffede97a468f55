/*
 * Says whether a block's movement is absolute or relative; Absolute is 0.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    public enum enumBlockMovementType
    {
        Absolute,
        Relative,
    }
}
