/*
 * Mail server sign-in: password, or Microsoft account via OAuth2, with explicit numeric values.
 */
using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO
{
    public enum MailAuthMode
    {
        [Display(Name = "Benutzername/Passwort")] Password = 0,
        [Display(Name = "Microsoft-Konto (OAuth2)")] OAuth2Microsoft = 1,
    }
}
