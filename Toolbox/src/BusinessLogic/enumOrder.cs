namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Direction in which the ID assignment numbers the devices of a line. The value is written
    /// to the device as it stands, so ASCENDING is 0 and DESCENDING is 1.
    /// </summary>
    public enum enumOrder
    {
        ASCENDING = 0,
        DESCENDING = 1
    }
}
