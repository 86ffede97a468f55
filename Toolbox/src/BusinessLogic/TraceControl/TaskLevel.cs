namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    /// <summary>
    /// Task the trace samples in; the value is the two task-level bits (4-5) of the trace control
    /// word and the TaskLevel number of a signal description.
    /// </summary>
    public enum TaskLevel
    {
        TableAngle = 0,
        RealTime = 1,
        Fast = 2,
        SlowTask = 3
    }
}
