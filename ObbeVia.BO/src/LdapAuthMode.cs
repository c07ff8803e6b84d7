/*
 * LDAP authentication choices: anonymous, username and password, or certificate.
 */
using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO
{
    public enum LdapAuthMode
    {
        [Display(Name = "Anonym")] Anonymous,
        [Display(Name = "Benutzername/Passwort")] Basic,
        [Display(Name = "Zertifikat")] Certificate,
    }
}
