/*
 * Rejects mailing settings whose sender display name contains an at sign.
 */
using System;
using FluentValidation;
using ObbeVia.BO;

namespace ObbeVia.Shared.Validators;

public class MailingSettingsValidator : AbstractValidator<MailingSettings>
{
    public MailingSettingsValidator()
    {
        // Any at sign fails the rule, so "a@b" fails; the German message asks for a name, not an
        // address.
        RuleFor(ms => ms.FromName)
            .Must((fromname) => !fromname.Contains("@", StringComparison.CurrentCulture))
            .WithMessage("Bitte geben Sie einen Namen und keine Mail-Adresse an.")
            ;
    }
}
