/*
 * Current state of a device-code sign-in, with account and error text defaulting to empty strings.
 */
namespace ObbeVia.BO.Common
{
    public class OAuthDeviceCodeStatus
    {
        public OAuthDeviceCodeState State { get; set; }
        public string HomeAccountId { get; set; } = "";
        public string AccountName { get; set; } = "";
        public string ErrorMessage { get; set; } = "";
        public DateTime ExpiresAtUtc { get; set; }
    }
}
