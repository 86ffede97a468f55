namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
    /// <summary>
    /// Tells whether poly positions are absolute or relative to the segment start.
    /// </summary>
    public enum PolyType
    {
        absolute,
        relative
    }
}
