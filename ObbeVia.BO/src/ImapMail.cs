/*
 * Holds one IMAP message: header data, flags, forwarding details and size, with nullable BodyText
 * and BodyHtml alongside an IsFullyLoaded flag.
 */
namespace ObbeVia.BO
{
    public class ImapMail
    {
        public string UniqueId { get; set; } = string.Empty;
        public string MessageId { get; set; } = string.Empty;
        public string From { get; set; } = string.Empty;
        public string FromDisplayName { get; set; } = string.Empty;
        public string Subject { get; set; } = string.Empty;
        public DateTime Date { get; set; }
        /// <summary>
        /// Flags and the IsRead, IsAnswered and IsForwarded booleans are separate properties, so
        /// nothing in this class keeps them in agreement.
        /// </summary>
        public ImapMailFlags Flags { get; set; }
        public bool IsRead { get; set; }
        public bool IsAnswered { get; set; }
        public bool IsForwarded { get; set; }
        public DateTime? ForwardedAt { get; set; }
        public string? ForwardedTo { get; set; }
        public bool HasAttachments { get; set; }
        public long Size { get; set; }
        public string? BodyText { get; set; }
        public string? BodyHtml { get; set; }
        public bool IsFullyLoaded { get; set; }
        public string To { get; set; } = string.Empty;
    }
}
