/*
 * IMAP message flags as a combinable bit set, plus the $Forwarded keyword.
 */
namespace ObbeVia.BO
{
    [Flags]
    public enum ImapMailFlags
    {
        None = 0,
        Seen = 1,
        Answered = 2,
        Flagged = 4,
        Deleted = 8,
        Draft = 16,
        Recent = 32,
    }

    public static class ImapKeywords
    {
        public const string Forwarded = "$Forwarded";
    }
}
