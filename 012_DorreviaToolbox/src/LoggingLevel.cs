namespace Dorrevia.Toolbox
{
    /// <summary>
    /// Larger values mean more detailed output.
    /// </summary>
    public enum LoggingLevel
    {
        HighLevel = 0,
        MediumLevel = 1,
        LowLevel = 2,
        Verbose = 3,

        // Other spellings used by the plug-ins.
        Off = HighLevel,
        Default = HighLevel,
        Normal = MediumLevel,
        Trace = Verbose,
    }
}
