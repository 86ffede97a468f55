using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.SanityCheck
{
    /// <summary>
    /// Common base class for curve sanity checks (curve file validity checks)
    /// </summary>
    public abstract class SanityCheck : ISanityCheck
    {
        #region Static

        /// <summary>
        /// Performs a sanity check on a file entity and returns the sanity check result
        /// </summary>
        /// <param name="curve"><see cref="CamProfile"/> to check</param>
        /// <param name="strict">A value indicating if warnings for things that can be ignored (but hould be fixed anyway) are to be created</param>
        /// <param name="messages">Output parameter. If the method completes successfully, if no problems have been found, this is <see langword="null"/>; otherwise it contains error and warning messages raised during the sanity check.</param>
        /// <returns><see langword="true"/> if the sanity check has completed without errors or warnings; otherwise <see langword="false"/></returns>
        /// <remarks>This method performs the complete sanity check even if errors/problems are encountered during checking. Issues are raised as <see cref="SanityCheckEntry"/>s for errors and warnings and can be accessed via <paramref name="messages"/>.</remarks>
        /// <exception cref="ArgumentException">Thrown when a null pointer is passed to the parameters <paramref name="curve"/></exception>
        /// <exception cref="NotSupportedException"><paramref name="curve"/>'s <see cref="CamProfile.CurveType"/> is unknown</exception>
        public static bool PerformSanityCheck(CamProfile curve, bool strict, out ReadOnlyCollection<SanityCheckEntry> messages)
        {
            // The returned entries are sorted by Id, so errors, warnings and information come back
            // in the order they were raised, with the success entry placed wherever it was added.
            ISanityCheck sanityCheck = PerformSanityCheck(curve, strict);

            messages = sanityCheck.AllEntries;

            return sanityCheck.IsSuccessful;
        }

        /// <summary>
        /// Performs a sanity check on a file entity and returns an object containing issues found during checking
        /// </summary>
        /// <param name="curve"><see cref="CamProfile"/> to check</param>
        /// <param name="strict">A value indicating if warnings for things that can be ignored (but hould be fixed anyway) are to be created</param>
        /// <returns>A <see cref="ISanityCheck"/> interface providing methods to access the result of the sanity check</returns>
        /// <remarks>This method performs the complete sanity check even if errors/problems are encountered during checking. Issues are raised as <see cref="SanityCheckEntry"/>s for errors and warnings and can be accessed via the <see cref="ISanityCheck"/> interface that is the result of this method.</remarks>
        /// <exception cref="ArgumentException">Thrown when a null pointer is passed to the parameters <paramref name="curve"/></exception>
        /// <exception cref="NotSupportedException"><paramref name="curve"/>'s <see cref="CamProfile.CurveType"/> is unknown</exception>
        public static ISanityCheck PerformSanityCheck(CamProfile curve, bool strict)
        {
            // A null curve raises ArgumentException, not ArgumentNullException, and does so before
            // any check object is created.
            if (curve == null)
            {
                throw new ArgumentException();
            }

            ISanityCheck sanityCheck;

            // Each supported curve type maps to exactly one concrete check. Adding a new curve
            // type requires a case here; otherwise this method throws NotSupportedException.
            switch (curve.CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    sanityCheck = new Isd510AdvancedCamSanityCheck(curve);
                    break;
                case IsdCurveType.Isd510BasicCamProfile:
                    sanityCheck = new Isd510BasicCamSanityCheck(curve);
                    break;
                case IsdCurveType.Isd510LabelingCamProfile:
                    sanityCheck = new Isd510LabelingCamSanityCheck(curve);
                    break;

                default:
                    throw new NotSupportedException();
            }

            // The check is run before it is returned, so callers always receive a populated result
            // and never need to call Perform themselves.
            sanityCheck.Perform(strict);

            return sanityCheck;
        }

        #endregion

        #region Fields

        /// <summary>
        /// CAM profile that this <see cref="SanityCheck"/> relates to
        /// </summary>
        protected CamProfile m_curve;

        /// <summary>
        /// Entry recording that the sanity check succeeded
        /// </summary>
        protected SanityCheckEntry m_successEntry;
        /// <summary>
        /// Entries of informations collected during sanity check
        /// </summary>
        protected List<SanityCheckEntry> m_informationEntries;
        /// <summary>
        /// Entries of warnings collected during sanity check
        /// </summary>
        protected List<SanityCheckEntry> m_warningEntries;
        /// <summary>
        /// Entries of errors collected during sanity check
        /// </summary>
        protected List<SanityCheckEntry> m_errorEntries;

        /// <summary>
        /// Id to compute next entry Id, starting at 0
        /// </summary>
        private int m_nextEntryId = 0;

        #endregion

        /// <summary>
        /// Initializes a <see cref="SanityCheck"/> instance for a specific <see cref="CamProfile"/>
        /// </summary>
        /// <param name="curve">The <see cref="CamProfile"/> that is to be checked by the <see cref="SanityCheck"/> instance</param>
        protected SanityCheck(CamProfile curve)
        {
            m_curve = curve;

            // All three lists start out empty, so the entry properties return empty collections
            // rather than null, even before Perform has run.
            m_informationEntries = new List<SanityCheckEntry>();
            m_warningEntries = new List<SanityCheckEntry>();
            m_errorEntries = new List<SanityCheckEntry>();
        }

        #region Properties and ISanityCheck (public) methods

        /// <summary>
        /// Access information messages creted during sanity check
        /// </summary>
        /// <remarks>PerformSanityCheck has to be called before calling this method to provide current results.</remarks>
        public ReadOnlyCollection<SanityCheckEntry> InformationEntries
        {
            get { return m_informationEntries.AsReadOnly(); }
        }

        /// <summary>
        /// Access warning messages creted during sanity check
        /// </summary>
        /// <remarks>PerformSanityCheck has to be called before calling this method to provide current results.</remarks>
        public ReadOnlyCollection<SanityCheckEntry> WarningEntries
        {
            get { return m_warningEntries.AsReadOnly(); }
        }

        /// <summary>
        /// Access error messages creted during sanity check
        /// </summary>
        /// <remarks>PerformSanityCheck has to be called before calling this method to provide current results.</remarks>
        public ReadOnlyCollection<SanityCheckEntry> ErrorEntries
        {
            get { return m_errorEntries.AsReadOnly(); }
        }

        /// <summary>
        /// Provides access to all <see cref="SanityCheckEntry"/> collected during sanity check in the correct order
        /// </summary>
        /// <remarks>PerformSanityCheck has to be called before calling this method to provide current results.</remarks>
        public ReadOnlyCollection<SanityCheckEntry> AllEntries
        {
            get
            {
                List<SanityCheckEntry> allEntries = new List<SanityCheckEntry>();

                // Grouping by type here does not matter, because the sort below restores the order
                // in which entries were raised. For example, a warning with Id 1, an error with Id
                // 2 and a warning with Id 3 come out as 1, 2, 3.
                allEntries.AddRange(WarningEntries);
                allEntries.AddRange(ErrorEntries);
                allEntries.AddRange(InformationEntries);
                if (m_successEntry != null)
                    allEntries.Add(m_successEntry);

                // Subtracting the Ids cannot overflow, because Ids are small positive counters
                // that start at 1.
                allEntries.Sort((SanityCheckEntry e1, SanityCheckEntry e2) => e1.Id - e2.Id);

                return allEntries.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets if the curve checked was found to be valid
        /// </summary>
        public bool IsSuccessful
        {
            // Success is recorded only by a SanityCheckSuccessful entry. A specific check that
            // never adds one is reported as failed, even when it found no errors.
            get { return m_successEntry != null; }
        }

        /// <summary>
        /// Perform the sanity check for the CAM profile given on initialization
        /// </summary>
        /// <param name="strict">A value indicating if warnings for things that can be ignored (but hould be fixed anyway) are to be created</param>
        /// <returns><see langword="true"/> if the sanity check has completed without errors or warnings; otherwise <see langword="false"/></returns>
        public bool Perform(bool strict)
        {
            // Once a check has succeeded it is never run again, so repeated calls add no duplicate
            // entries. A check that failed earlier is run again and appends to the entries it
            // already has.
            if (IsSuccessful)
                return true;

            PerformSpecific(strict);

            return IsSuccessful;
        }

        /// <summary>
        /// Provides a collection of all messages created during sanity check as string
        /// </summary>
        /// <remarks>PerformSanityCheck has to be called before calling this method to provide current results.</remarks>
        public List<string> AllMessages
        {
            get
            {
                return new List<string>(AllEntries.Select(e => e.ToString()));
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Implementations have to override this method to perform their specific sanity check
        /// </summary>
        /// <param name="strict"></param>
        protected abstract void PerformSpecific(bool strict);

        /// <summary>
        /// Add a new sanity check error or warning to the sanity check collections handled by this instance
        /// </summary>
        /// <param name="entryType">Type of the entry to add</param>
        /// <param name="message">Message that shall be included for the entry</param>
        /// <exception cref="ArgumentException"><paramref name="entryType"/> is not <see cref="SanityCheckEntryType.Information"/>, <see cref="SanityCheckEntryType.Warning"/>, <see cref="SanityCheckEntryType.Error"/> or <see cref="SanityCheckEntryType.SanityCheckSuccessful"/>.</exception>
        protected void AddEntry(SanityCheckEntryType entryType, string message)
        {
            // The Id is pre-incremented, so the first entry gets Id 1. Ids keep rising across
            // every entry type, which is what gives AllEntries its raised order.
            SanityCheckEntry entry = new SanityCheckEntry(++m_nextEntryId, entryType, message);

            switch (entryType)
            {
                case SanityCheckEntryType.Error:
                    m_errorEntries.Add(entry);
                    break;
                case SanityCheckEntryType.Warning:
                    m_warningEntries.Add(entry);
                    break;
                case SanityCheckEntryType.Information:
                    m_informationEntries.Add(entry);
                    break;

                // A second success entry replaces the first one, and the replaced entry's Id then
                // no longer appears in AllEntries.
                case SanityCheckEntryType.SanityCheckSuccessful:
                    m_successEntry = entry;
                    break;

                // None is rejected along with any unknown value, so every entry that is stored has
                // a concrete type.
                case SanityCheckEntryType.None:
                default:
                    throw new ArgumentException();
            }
        }

        #endregion
    }
}
