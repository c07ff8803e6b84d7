using FluentValidation;
using System.Text.RegularExpressions;
using ObbeVia.BO;

namespace ObbeVia.Shared.Validators;

/// <summary>
/// Validator for SMTP settings, including sender address, port, and authentication details.
/// </summary>
public class SmtpSettingsValidatorFrontend : AbstractValidator<SmtpSettings>
{
    private const string KimAddressSuffix = "kim.telematik";
    private static readonly Regex EmailRegex = new("^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$");

    /// <summary>
    /// Initializes a new instance of the <see cref="SmtpSettingsValidatorFrontend"/> class.
    /// </summary>
    public SmtpSettingsValidatorFrontend()
    {
        // The rule chains keep their default cascade, so the format check can report alongside the
        // empty check.
        RuleFor(s => s.FromAddress)
            .NotEmpty()
            .WithMessage("Bitte geben Sie eine Absenderadresse an.")
            .Must(address => EmailRegex.IsMatch(address ?? ""))
            .WithMessage("Bitte geben Sie eine gültige E-Mail-Adresse an.");

        // The healthy module (MM) must not send from a KIM address. This rule runs only after the address is
        // well-formed, so a malformed address gets just the format message.
        RuleFor(s => s.FromAddress)
            .Must(address => !IsKimAddress(address))
            .When(s => s.SettingsType == ProgramModule.Healthy &&
                       EmailRegex.IsMatch(s.FromAddress ?? ""))
            .WithMessage("Bitte geben Sie eine reguläre E-Mail-Adresse an (keine KIM-Adresse).");

        // The doctors module (KIM) requires a KIM address. It is guarded by the same format check, so only
        // one address message appears at a time.
        RuleFor(s => s.FromAddress)
            .Must(IsKimAddress)
            .When(s => s.SettingsType == ProgramModule.Doctors &&
                       EmailRegex.IsMatch(s.FromAddress ?? ""))
            .WithMessage("Bitte geben Sie eine gültige KIM-Adresse an (Endung kim.telematik).");

        RuleFor(s => s.Password)
            .NotEmpty()
            .When(s => s.AuthMode == MailAuthMode.Password)
            .WithMessage("Sie müssen ein Passwort angeben!");

        RuleFor(s => s.OAuthHomeAccountId)
            .NotEmpty()
            .When(s => s.AuthMode == MailAuthMode.OAuth2Microsoft)
            .WithMessage("Bitte schließen Sie die Anmeldung am Microsoft-Konto ab.");

        RuleFor(s => s.Port)
            .InclusiveBetween(1, 65535)
            .WithMessage("Der Port muss zwischen 1 und 65535 liegen!");
    }

    private static bool IsKimAddress(string address) =>
        !string.IsNullOrWhiteSpace(address) &&
        address.EndsWith(KimAddressSuffix, StringComparison.OrdinalIgnoreCase);
}
