/*
 * Describes the sign-in state of a Microsoft OAuth mail account. It holds a reason enum, a status
 * object, and an exception that carries the reason and the account id.
 */
namespace ObbeVia.BO.Common
{
    public enum MailOAuthReauthReason
    {
        None,
        NoAccount,
        TokenExpired,
        NotConfigured,
        CacheUnavailable,
        MissingScope
    }

    public class MailOAuthAccountStatus
    {
        public bool IsConfigured { get; set; }
        public bool IsValid { get; set; }
        public string AccountName { get; set; } = "";
        public string Message { get; set; } = "";

        /// <summary>
        /// Re-authentication is needed only when an account is configured but not valid, so an
        /// unconfigured account never reports it.
        /// </summary>
        public bool ReauthRequired => IsConfigured && !IsValid;
        public MailOAuthReauthReason Reason { get; set; }
    }

    public class MailOAuthReauthRequiredException : Exception
    {
        public MailOAuthReauthReason Reason { get; }
        public string HomeAccountId { get; }

        public MailOAuthReauthRequiredException(
            MailOAuthReauthReason reason,
            string homeAccountId,
            Exception? innerException = null,
            string? message = null)
            : base(
                message ??
                "Die Anmeldung am Microsoft-Konto ist abgelaufen. " +
                "Bitte melden Sie sich in den ObbeVia-Einstellungen unter " +
                "\"Mailserver\" erneut an.",
                innerException)
        {
            Reason = reason;
            // A null account id is stored as an empty string, so readers never get null.
            HomeAccountId = homeAccountId ?? "";
        }
    }
}
