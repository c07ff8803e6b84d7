/*
 * Sets or clears one flag, Seen by default, on the listed IMAP mails.
 */
namespace ObbeVia.BO
{
    public class MarkMailsRequest
    {
        public string[] UniqueIds { get; set; } = Array.Empty<string>();
        public ImapMailFlags Flag { get; set; } = ImapMailFlags.Seen;
        public bool SetFlag { get; set; } = true;
    }
}
