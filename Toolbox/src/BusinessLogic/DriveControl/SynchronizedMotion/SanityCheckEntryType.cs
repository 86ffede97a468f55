/*
 * Classes sanity check entries by severity or by success; None is 0.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public enum SanityCheckEntryType
    {
        None,
        Error,
        Warning,
        Information,
        SanityCheckSuccessful,
    }
}
