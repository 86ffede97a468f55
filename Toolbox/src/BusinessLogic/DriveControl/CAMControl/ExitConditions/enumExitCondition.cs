/*
 * Gives the two comparison directions, above or below, for an exit condition.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions
{
    public enum enumExitCondition
    {
        above,
        below
    }
}
