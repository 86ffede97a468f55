namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    /// <summary>
    /// Trigger edge; the value is bit 6 of the trace control word.
    /// </summary>
    public enum TriggerSlope
    {
        Falling = 0,
        Rising = 1
    }
}
