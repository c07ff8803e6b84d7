using FluentValidation;
using ObbeVia.BO;

namespace ObbeVia.Shared.Validators;

/// <summary>
/// Validator for the IMAP account used to fetch returned mails: server, login and the two folders
/// picked after fetching the folder list.
/// </summary>
public class ImapSettingsValidatorFrontend : AbstractValidator<ImapSettings>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ImapSettingsValidatorFrontend"/> class.
    /// </summary>
    public ImapSettingsValidatorFrontend()
    {
        RuleFor(s => s.Host)
            .NotEmpty()
            .WithMessage("Sie müssen einen Hostnamen angeben!");

        RuleFor(s => s.Port)
            .InclusiveBetween(1, 65535)
            .WithMessage("Der Port muss zwischen 1 und 65535 liegen!");

        RuleFor(s => s.Username)
            .NotEmpty()
            .WithMessage("Sie müssen einen Benutzernamen angeben!");

        // Microsoft mailboxes without a password are sent to the Microsoft sign-in by the editor,
        // so the password is only demanded for other servers.
        RuleFor(s => s.Password)
            .NotEmpty()
            .When(s => s.AuthMode == MailAuthMode.Password
                       && !MailSettingsExtensions.LooksLikeMicrosoftMailbox(s.Host, s.Username))
            .WithMessage("Sie müssen ein Passwort angeben!");

        RuleFor(s => s.OAuthHomeAccountId)
            .NotEmpty()
            .When(s => s.AuthMode == MailAuthMode.OAuth2Microsoft)
            .WithMessage("Bitte schließen Sie die Anmeldung am Microsoft-Konto ab.");

        // The folder lists offer "-- nicht verschieben --" as an entry of its own, so an empty
        // value means that no choice has been made yet.
        RuleFor(s => s.SentFolder)
            .NotEmpty()
            .WithMessage("Bitte wählen Sie einen Gesendet-Ordner aus (zuerst die Ordnerstruktur abrufen).");

        RuleFor(s => s.ArchiveFolder)
            .NotEmpty()
            .WithMessage("Bitte wählen Sie einen Archiv-Ordner aus (zuerst die Ordnerstruktur abrufen).");
    }
}
