/*
 * Validates document output settings with FluentValidation rules for the output type, the file
 * name, the output folder and the PDF and list templates. The file name's placeholders are checked
 * against OutputFileNameBuilder.AllowedPlaceholders, and the folder is checked asynchronously for
 * write access. Template requirements depend on the output type and on the Settings passed to the
 * constructor. The rule lambdas read those Settings when validation runs. PDF password checking
 * for the Healthy mailing entry is handed to MailingSettingsValidatorBackend, and its failures are
 * merged into this result.
 */
using FluentValidation;
using ObbeVia.BO;
using System.Text.RegularExpressions;

namespace ObbeVia.BL.Common.Validators
{
    /// <summary>
    /// Validator für DocumentSettings.
    /// </summary>
    public class DocumentSettingsValidator : AbstractValidator<DocumentSettings>
    {
        public DocumentSettingsValidator(Settings settings)
        {
            RuleFor(ds => ds.OutputType).NotEmpty().WithMessage("Bitte geben Sie den gewünschten Ausgabetyp an.");

            RuleFor(ds => ds.OutputFileName)
                .NotEmpty().WithMessage("Bitte geben Sie einen Dateinamen für die Druckausgabe an.")
                .Custom((value, context) =>
                {
                    if (string.IsNullOrEmpty(value)) { return; }
                    // Only the totals are compared, so "{Name}}" fails (1 versus 2) while "{Name}"
                    // passes; the placeholder loop below still runs after this failure.
                    if (value.Count(c => c == '{') != value.Count(c => c == '}'))
                    {
                        context.AddFailure("Ungültiger Dateiname: Die geschweiften Klammern { } sind nicht paarweise geschlossen.");
                    }
                    // The lazy match takes the shortest span between braces, so "{a}_{b}" yields
                    // "a" and "b" separately; each unknown placeholder adds its own failure,
                    // repeats included.
                    foreach (Match token in _tokenRegex.Matches(value))
                    {
                        var expression = token.Groups[1].Value.Trim();
                        if (!OutputFileNameBuilder.AllowedPlaceholders.Contains(expression))
                        {
                            context.AddFailure("Unbekannter Platzhalter im Dateinamen: {" + expression + "}");
                        }
                    }
                });

            RuleFor(ds => ds.OutputFolder)
                .NotEmpty().WithMessage("Bitte geben Sie den gewünschten Ausgabeordner an.")
                .CustomAsync(async (path, context, cancel) =>
                {
                    // Because this rule is asynchronous, the validator has to be run with
                    // ValidateAsync for the folder check to take effect.
                    try
                    {
                        if (!(await SettingsManager.CheckWritablePath(path!)))
                        {
                            context.AddFailure("Für den Pfad bestehen keine Schreibrechte!");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the path check becomes a validation failure carrying
                        // its message instead of propagating to the caller.
                        context.AddFailure("Fehler beim Überprüfen des Pfads: " + ex.Message);
                    }
                });

            RuleFor(ds => ds.Template)
                .Must(template => template != null && template.Length > 0)
                .When(ds => ds.OutputType == DocumentOutputType.Both || ds.OutputType == DocumentOutputType.PDF || (settings?.MailingSettingsList?.FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy)?.AttachPDF ?? false), ApplyConditionTo.AllValidators)
                .WithMessage("Bitte legen Sie zunächst den Dokumententext für die PDF-Dateien an.");

            RuleFor(ds => ds.ListTemplate)
                .NotNull()
                .When(ds => ds.SettingsType == ProgramModule.Doctors && (ds.OutputMode == DocumentOutputMode.ListExams || settings?.MailingSettingsList?.FirstOrDefault(m => m.SettingsType == ProgramModule.Doctors)?.MailSendingMode == MailSendingMode.SingleMailListPdf), ApplyConditionTo.AllValidators)
                .WithMessage("Bitte legen Sie zunächst den Dokumententext für die Listen-PDF an.");

            // PDF-Passwort der E-Mail-Einstellungen validieren
            RuleFor(ds => ds)
                .Custom((ds, context) =>
                {
                    var mailingSettings = settings?.MailingSettingsList?.FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy);
                    // Only the first Healthy entry is considered, and only when it both attaches
                    // and protects the PDF; otherwise there is no password to check.
                    if (mailingSettings == null || !mailingSettings.AttachPDF || !mailingSettings.ProtectPDF) return;

                    // When Settings or DatabaseSettings is null, the screening system passed on is
                    // null, which selects the MammaSoft field set.
                    var validator = new MailingSettingsValidatorBackend(settings?.DatabaseSettings?.ScreeningSystem);
                    var result = validator.Validate(mailingSettings);
                    foreach (var failure in result.Errors)
                    {
                        // Failures are forwarded as they are, so their property names refer to the
                        // mailing settings rather than to this document.
                        context.AddFailure(failure);
                    }
                });
        }

        private static readonly Regex _tokenRegex = new Regex(@"\{(.*?)\}", RegexOptions.Compiled);
    }
}
