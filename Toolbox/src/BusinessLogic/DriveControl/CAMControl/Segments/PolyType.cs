namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
    /// <summary>
    /// Tells whether poly positions are absolute or relative to the segment start; a quintic poly
    /// is given by its start and end points and always carries its start position.
    /// </summary>
    public enum PolyType
    {
        absolute,
        relative,
        Quintic
    }
}
