namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    /// <summary>
    /// Outcome of a trace operation.
    /// </summary>
    public enum TraceResult
    {
        Success = 0,
        /// <summary>A trace is already running on the device.</summary>
        Busy,
        /// <summary>No signal has been chosen for the trace.</summary>
        NoSignals,
        /// <summary>Sample count times channel count exceeds the device's sample memory.</summary>
        TooManySamples,
        /// <summary>Reading or writing a trace object failed.</summary>
        CommunicationError,
        /// <summary>The trace was cancelled before its data was ready.</summary>
        Cancelled,
        /// <summary>The device holds no trace data.</summary>
        NoData,
        /// <summary>The trace data did not match the trace settings.</summary>
        ParseError
    }
}
