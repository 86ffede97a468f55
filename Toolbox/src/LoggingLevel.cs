/*
 * Logging levels numbered from HighLevel 0 to Verbose 3.
 */
namespace Dorrevia.Toolbox
{
    public enum LoggingLevel
    {
        HighLevel = 0,
        MediumLevel = 1,
        LowLevel = 2,
        Verbose = 3,
    }
}
