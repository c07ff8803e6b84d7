/*
 * Record of one mail forwarding attempt: message and IMAP ids, target, time, success flag and
 * optional failure reason.
 */
namespace ObbeVia.BO.Healthy;

public class MailForwardLog
{
	public int MailForwardLogID { get; set; }
	public string MessageId { get; set; } = string.Empty;
	public string ImapUniqueId { get; set; } = string.Empty;
	public string ForwardedTo { get; set; } = string.Empty;
	public DateTime ForwardedAt { get; set; }
	public bool Success { get; set; }
	public string? FailureReason { get; set; }
}
