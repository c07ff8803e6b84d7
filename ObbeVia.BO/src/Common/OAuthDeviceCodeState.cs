/*
 * Lifecycle states of an OAuth device-code sign-in session.
 */
namespace ObbeVia.BO.Common
{
    public enum OAuthDeviceCodeState { Pending, Succeeded, Failed, Expired, Canceled }
}
