/*
 * Result of starting an OAuth device-code sign-in: session id, code to show the user, expiry in
 * UTC, and success or error.
 */
namespace ObbeVia.BO.Common
{
    public class OAuthDeviceCodeStart
    {
        public Guid SessionId { get; set; }
        public string UserCode { get; set; } = "";
        public string VerificationUrl { get; set; } = "";
        public string Message { get; set; } = "";
        public string ErrorMessage { get; set; } = "";
        public DateTime ExpiresAtUtc { get; set; }
        public bool Success { get; set; }
    }
}
