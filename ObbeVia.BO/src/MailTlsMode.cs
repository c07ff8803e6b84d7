/*
 * Transport security for the mail connection: none, implicit SSL/TLS, or STARTTLS.
 */
using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO
{
    public enum MailTlsMode
    {
        [Display(Name = "Keine")] None,
        [Display(Name = "SSL/TLS (implizit)")] Implicit,
        [Display(Name = "STARTTLS")] StartTls,
    }
}
