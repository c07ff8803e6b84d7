/*
 * Validates DatabaseSettings with FluentValidation, using a per-rule stop cascade. For the Server
 * app type, DatabaseFolder must be a non-empty existing directory. Every app type then checks
 * asynchronously through SettingsManager.CheckWritablePath that the folder is writable, and turns
 * thrown exceptions into validation failures.
 */
using ObbeVia.Interfaces;
using FluentValidation;
using ObbeVia.BO;

namespace ObbeVia.BL.Common.Validators
{
    public class DatabaseSettingsValidatorBackend : AbstractValidator<DatabaseSettings>
    {
        private readonly IAppState _appState;

        public DatabaseSettingsValidatorBackend(IAppState appState)
        {
            _appState = appState;

            // Stop means that once the directory check fails, the writability check is skipped, so
            // no second message appears for the same path.
            this.RuleLevelCascadeMode = CascadeMode.Stop;

            // The When condition covers only the preceding Must, so on non-server app types the
            // CustomAsync check runs anyway.
            RuleFor(db => db.DatabaseFolder)
                .Must(path => !string.IsNullOrWhiteSpace(path)
                              && Directory.Exists(path))
                    .When(db => _appState.AppType == MMAppType.Server)
                        .WithMessage("Der angegebene Pfad ist kein gültiges Verzeichnis oder im Netzwerk nicht verfügbar.")
                .CustomAsync(async (path, context, cancel) =>
                {
                    // Because of this async rule, the validator has to run through ValidateAsync;
                    // FluentValidation throws when synchronous Validate meets an async rule.
                    try
                    {
                        if (!await SettingsManager.CheckWritablePath(path))
                            context.AddFailure("Für den Pfad bestehen keine Schreibrechte!");
                    }
                    catch (Exception ex)
                    {
                        // The exception text becomes the failure message, so the user sees why the
                        // check failed.
                        context.AddFailure(ex.Message ?? "");
                    }
                });
        }
    }
}
