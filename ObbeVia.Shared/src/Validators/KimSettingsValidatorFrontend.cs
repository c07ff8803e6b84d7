using FluentValidation;
using ObbeVia.BO;

namespace ObbeVia.Shared.Validators;

/// <summary>
/// Validator for KIM settings, including LDAP server, base DN, and authentication details.
/// </summary>
public class KimSettingsValidatorFrontend : AbstractValidator<KimSettings>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="KimSettingsValidatorFrontend"/> class.
    /// </summary>
    public KimSettingsValidatorFrontend()
    {
        // Checks the directory server, its base DN and the credentials required by the selected
        // LDAP sign-in mode.
        RuleFor(ks => ks.LdapServer)
            .NotEmpty().WithMessage("Bitte geben Sie die Adresse des LDAP-Servers an.")
            .Must(IsValidLdapServer).WithMessage("Bitte geben Sie einen gültigen Hostnamen oder eine IP-Adresse für den LDAP-Server an (keine http-Adresse).");

        RuleFor(ks => ks.LdapPort)
            .InclusiveBetween(1, 65535)
            .WithMessage("Bitte geben Sie einen gültigen LDAP-Port an.");

        // Expects comma-separated attr=value pairs. The attribute is either letters or a dotted
        // number, and the value must not contain , + = < > # ; " or \. For example,
        // "ou=dir,dc=example" passes, while "dc=a, dc=b" keeps the leading space inside the value.
        RuleFor(ks => ks.LdapBaseDn)
            .NotEmpty().WithMessage("Bitte geben Sie die Basis-DN für LDAP an.")
            .Matches(@"^(([A-Za-z]+|[0-9]+(\.[0-9]+)*)=[^,+=<>#;""\\]+)(,(([A-Za-z]+|[0-9]+(\.[0-9]+)*)=[^,+=<>#;""\\]+))*$")
            .WithMessage("Bitte geben Sie eine gültige Basis-DN für den LDAP-Server an.");

        RuleFor(ks => ks.LdapUser)
            .NotEmpty()
            .When(ks => ks.LdapAuthMode == LdapAuthMode.Basic)
            .WithMessage("Bitte geben Sie einen LDAP-Benutzer an, wenn die Anmeldung mit Benutzername/Passwort erfolgt.");

        RuleFor(ks => ks.LdapPassword)
            .NotEmpty()
            .When(ks => ks.LdapAuthMode == LdapAuthMode.Basic)
            .WithMessage("Bitte geben Sie ein LDAP-Passwort an, wenn die Anmeldung mit Benutzername/Passwort erfolgt.");

        // A null certificate and a zero-length byte array both fail, so an upload with no content
        // is rejected.
        RuleFor(ks => ks.LdapClientCertificate)
            .Must(cert => cert != null && cert.Length > 0)
            .When(ks => ks.LdapAuthMode == LdapAuthMode.Certificate)
            .WithMessage("Bitte hinterlegen Sie ein Client-Zertifikat (PFX/P12) für die zertifikatbasierte Anmeldung.");

        // Certificate sign-in is accepted only together with SSL. Turning SSL off while in this
        // mode fails validation.
        RuleFor(ks => ks.LdapUseSsl)
            .Equal(true)
            .When(ks => ks.LdapAuthMode == LdapAuthMode.Certificate)
            .WithMessage("Die zertifikatbasierte Anmeldung erfordert eine SSL-Verbindung. Bitte aktivieren Sie SSL.");
    }

    /// <summary>
    /// Validates that the provided LDAP server address is a valid hostname or IP address.
    /// </summary>
    /// <param name="value">The LDAP server address to validate.</param>
    /// <returns>True if the address is a valid hostname or IP address; otherwise, false.</returns>
    private static bool IsValidLdapServer(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return false;

        var type = Uri.CheckHostName(value);
        return type == UriHostNameType.Dns || type == UriHostNameType.IPv4 || type == UriHostNameType.IPv6;
    }
}
