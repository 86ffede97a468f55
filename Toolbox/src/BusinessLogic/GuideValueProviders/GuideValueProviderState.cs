/*
 * Tracks whether a guide value provider is stopped, started or paused.
 */
namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{
    public enum GuideValueProviderState
    {
        stopped,
        started,
        paused
    }
}
