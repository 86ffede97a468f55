/*
 * Holds one immutable finding of a sanity check and formats it as a label followed by the message.
 * For example, an Error entry with the message "X" prints as "ERROR: X".
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public class SanityCheckEntry
    {
        public int Id { get; private set; }
        public SanityCheckEntryType EntryType { get; private set; }
        public string Message { get; private set; }

        public SanityCheckEntry(int id, SanityCheckEntryType entryType, string message)
        {
            this.Id = id;
            this.EntryType = entryType;
            this.Message = message;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", EntryTypeToString(this.EntryType), this.Message);
        }

        private static string EntryTypeToString(SanityCheckEntryType type)
        {
            switch (type)
            {
                case SanityCheckEntryType.Error: return "ERROR";
                case SanityCheckEntryType.Warning: return "WARNING";
                case SanityCheckEntryType.Information: return "INFORMATION";
                case SanityCheckEntryType.SanityCheckSuccessful: return "SUCCESS";
                // Any unmapped entry type gets an empty label, so ToString yields ": message".
                default: return string.Empty;
            }
        }
    }
}
