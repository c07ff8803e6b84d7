/*
 * Checks document output settings: an output type and output folder must be given, the folder must
 * pass an asynchronous writability check, and a template is required for certain output types or
 * when a mailing setting asks for PDF attachments.
 */
using System;
using FluentValidation;
using ObbeVia.BO;

namespace ObbeVia.BL.Validators;

public class DocumentSettingsValidator : AbstractValidator<DocumentSettings>
{
    #region Constructors

    public DocumentSettingsValidator(Settings? settings)
    {
        RuleFor(ds => ds.OutputType)
            .NotEmpty()
            .WithMessage("Bitte geben Sie den gewünschten Ausgabetyp an.");

        RuleFor(ds => ds.OutputFolder)
            .NotEmpty()
            .WithMessage("Bitte geben Sie den gewünschten Ausgabeordner an.")
            .CustomAsync(async (path, context, cancel) =>
            {
                // Exceptions from the writability check are reported as validation failures
                // carrying the exception message.
                try
                {
                    var isWriteable = await SettingsManager.CheckWritablePath(path);

                    if (!isWriteable)
                        context.AddFailure("Für den Pfad bestehen keine Schreibrechte!");
                }
                catch (Exception e)
                {
                    context.AddFailure($"Fehler beim Überprüfen des Pfads: {e.Message}");
                }
            });

        // With null settings, AttachPDF counts as false, so only CreateToFile or CreateToMail
        // require a template.
        RuleFor(ds => ds.Template).NotNull().When(
                ds => ds.OutputType is DocumentOutputType.CreateToFile or DocumentOutputType.CreateToMail || 
                      (settings?.MailingHealthySettings?.AttachPDF ?? false))
            .WithMessage(
                "Eine Dokumentvorlage ist erforderlich, wenn PDF-Dokumente erzeugt oder an E-Mails angehängt werden sollen.");
    }

    #endregion
}
