using System.Text.RegularExpressions;
using FluentValidation;
using ObbeVia.BO;

namespace ObbeVia.Shared.Validators;

/// <summary>
/// Validator for the mail content settings (sender name, reply address, subject and text). The
/// placeholders of the PDF password are checked by the editor itself and by the backend validator.
/// </summary>
public class MailingSettingsValidatorFrontend : AbstractValidator<MailingSettings>
{
    private static readonly Regex EmailRegex = new("^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$");

    /// <summary>
    /// Initializes a new instance of the <see cref="MailingSettingsValidatorFrontend"/> class.
    /// </summary>
    public MailingSettingsValidatorFrontend()
    {
        RuleFor(ms => ms.FromName)
            .Must(fromname => string.IsNullOrEmpty(fromname) || !fromname.Contains('@'))
            .WithMessage("Bitte geben Sie einen Namen und keine Mail-Adresse an.");

        // The doctors' KIM mails have no reply address field in the editor.
        RuleFor(ms => ms.ReplyToAddress)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
            .WithMessage("Bitte geben Sie eine Antwortadresse an.")
            .Must(address => EmailRegex.IsMatch(address))
            .WithMessage("Bitte geben Sie eine gültige E-Mail-Adresse an.")
            .When(ms => ms.SettingsType != ProgramModule.Doctors);

        RuleFor(ms => ms.Subject)
            .NotEmpty()
            .WithMessage("Bitte geben Sie einen Betreff für die E-Mail an.");

        RuleFor(ms => ms.Body)
            .NotEmpty()
            .WithMessage("Bitte prüfen Sie den Nachrichtentext");
    }
}
