/*
 * Request and result shapes for forwarding IMAP mails by UniqueId: the request lists the ids, and
 * the result carries the forwarded and failed totals plus per-mail items with their own outcome.
 */
namespace ObbeVia.BO
{
    public class ForwardMailsRequest
    {
        public string[] UniqueIds { get; set; } = Array.Empty<string>();
    }

    public class ForwardMailResultItem
    {
        public string UniqueId { get; set; } = string.Empty;
        public bool Success { get; set; }
        public DateTime? ForwardedAt { get; set; }
        public string? ForwardedTo { get; set; }
        public string? FailureReason { get; set; }
    }

    public class ForwardMailsResult
    {
        public int ForwardedCount { get; set; }
        public int FailedCount { get; set; }
        public List<ForwardMailResultItem> Items { get; set; } = new List<ForwardMailResultItem>();
    }
}
