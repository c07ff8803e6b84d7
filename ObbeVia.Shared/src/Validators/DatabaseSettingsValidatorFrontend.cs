/*
 * Checks database settings before they are saved. DatabaseFolder must never be empty. Beyond that,
 * the application type read from the injected IAppState picks a format: Standalone needs a
 * drive-letter path, and Client needs an HTTPS address with a port.
 */
using ObbeVia.BO;
using ObbeVia.Interfaces;
using FluentValidation;

namespace ObbeVia.Shared.Validators;

public class DatabaseSettingsValidatorFrontend : AbstractValidator<DatabaseSettings>
{
    private readonly IAppState _appState;

    public DatabaseSettingsValidatorFrontend(IAppState appState)
    {
        _appState = appState;
        // Stop ends validation at the first failing rule, so an empty folder shows only the "enter
        // a value" message.
        ClassLevelCascadeMode = CascadeMode.Stop;
        
        // Shared validations
        RuleFor(db => db.DatabaseFolder)
            .NotEmpty()
            .WithMessage("Bitte geben Sie einen Wert an.");

        // LOCAL/CLIENT-spezifische validations
        RuleFor(db => db.DatabaseFolder)
            .Matches(@"^[A-Za-z]:\\(?!\\).*")
            .When(db => _appState.AppType == MMAppType.Standalone)
            .WithMessage("Der Datenpfad muss mit einem Laufwerksbuchstaben beginnen und darf kein UNC-Netzwerkpfad sein.");

        RuleFor(db => db.DatabaseFolder)
            .Must(IsValidHttpsAddress)
            .When(db => _appState.AppType == MMAppType.Client)
            .WithMessage("Bitte geben Sie eine gültige HTTPS-Adresse mit Port an (z.B. https://server.example.com:8109)");
    }

    private bool IsValidHttpsAddress(string address)
    {
        if (string.IsNullOrWhiteSpace(address))
            return false;

        var regex = new System.Text.RegularExpressions.Regex(
            @"^https://[a-zA-Z0-9-.]+:\d{1,5}(/.*)?$"
        );
        
        return regex.IsMatch(address);
    }
}
