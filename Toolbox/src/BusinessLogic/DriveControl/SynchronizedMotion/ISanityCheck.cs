/*
 * Declares a check that runs through Perform, with or without strict mode. It reports its findings
 * split by severity, all together, and as message strings. IsSuccessful gives the overall result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface ISanityCheck
    {
        ReadOnlyCollection<SanityCheckEntry> InformationEntries { get; }
        ReadOnlyCollection<SanityCheckEntry> WarningEntries { get; }
        ReadOnlyCollection<SanityCheckEntry> ErrorEntries { get; }
        ReadOnlyCollection<SanityCheckEntry> AllEntries { get; }

        List<string> AllMessages { get; }

        bool IsSuccessful { get; }

        bool Perform(bool strict);
    }
}
