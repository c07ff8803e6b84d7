using FluentValidation;
using ObbeVia.Interfaces;
using System.IO;

namespace ObbeVia.BL.Validators
{
    public class DatabaseSettingsValidatorBackend : AbstractValidator<BO.DatabaseSettings>
    {
        private readonly IAppState _appState;
        public DatabaseSettingsValidatorBackend(IAppState appState)
        {
            _appState = appState;
            // Stop means the write check is skipped once the existence rule has failed.
            RuleLevelCascadeMode = CascadeMode.Stop; //Wenn erste Regel fehlschlägt, wird die zweite nicht mehr ausgeführt
            RuleFor(db => db.DatabaseFolder)
                //1. Existenz des Verzeichnisses prüfen
                .Must(path => !string.IsNullOrWhiteSpace(path) && Directory.Exists(path))
                .When(db => _appState.AppType == MMAppType.BackendService) //Prüfung nur im Backend-Service
                .WithMessage("Der angegebene Pfad ist kein gültiges Verzeichnis oder im Netzwerk nicht verfügbar.")
                //2. Prüfung, ob der angegebene Pfad auf dem Backend-Windows-Server schreibbar ist
                // An exception is left to the custom rule below, which turns it into a message.
                .MustAsync(async (path, cancel) => { try { return await SettingsManager.CheckWritablePath(path); } catch { return true; } }) // Muss: für Settingsmanager
                .CustomAsync(async (path, context, cancel) =>
                {
                    try
                    {
                        // The write test runs a second time here, with its exceptions turned into
                        // validation messages.
                        var isWritable = await SettingsManager.CheckWritablePath(path); // Im Validator: Schreibprüfung für Sub-Folder Backup-Ziel
                        if (!isWritable)
                        {
                            context.AddFailure("Für den Pfad bestehen keine Schreibrechte!");
                        }
                    }
                    catch (System.Exception e)
                    {
                        context.AddFailure(e.Message ?? "");
                    }
                });
        }
    }
}
