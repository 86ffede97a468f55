/*
 * Alarm categories with explicit codes; Unknown is 0, so an unset value reads as Unknown.
 */
namespace Dorrevia.Toolbox.BusinessLogic.Alarms
{
    public enum AlarmType
    {
        Unknown = 0,
        Error = 1,
        Warning = 2,
        TripLock = 3
    }
}
