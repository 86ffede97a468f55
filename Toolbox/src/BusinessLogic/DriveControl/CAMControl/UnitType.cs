/*
 * Picks the angle unit, degrees or UDU; Deg is 0 and therefore the default.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public enum UnitType
    {
        Deg,
        Udu
    }
}
