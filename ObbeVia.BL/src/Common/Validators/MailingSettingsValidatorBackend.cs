/*
 * Checks the PDF password template of mailing settings. Each {…} placeholder must name a field
 * from the set chosen by the screening system, optionally followed by a colon and a modifier. Date
 * fields accept only date part modifiers, checked by PlaceholderToken.IsDateModifier, while other
 * fields need a modifier that PlaceholderToken.TryParseModifier accepts. The field set is fixed
 * when the validator is constructed.
 */
using FluentValidation;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using System.Text.RegularExpressions;

namespace ObbeVia.BL.Common.Validators
{
    /// <summary>
    /// Validator für MailingSettings (Backend-spezifische Teile wie PDF-Passwort-Feldliste).
    /// </summary>
    public class MailingSettingsValidatorBackend : AbstractValidator<MailingSettings>
    {
        /// <summary>
        /// Ordinal comparison makes field names case-sensitive, so "{vorname}" is reported as
        /// unknown.
        /// </summary>
        private static readonly HashSet<string> _fieldsMammaSoft = new HashSet<string>(StringComparer.Ordinal)
        {
            "Titel", "Vorname", "Nachname", "Namenszusatz",
            "StrasseHausnummer", "PLZ", "Wohnort",
            "Geburtsdatum", "Untersuchungsdatum",
            "MEName"
        };

        private static readonly HashSet<string> _fieldsQuadeNo = new HashSet<string>(StringComparer.Ordinal)
        {
            "TeilnehmerinTitel", "TeilnehmerinVornamen", "TeilnehmerinNachname",
            "TeilnehmerinStrasseHausnummer", "TeilnehmerinAnschriftenzusatz",
            "TeilnehmerinPLZ", "TeilnehmerinOrt",
            "AufnahmeDatum", "Mammographieeinheit"
        };

        /// <summary>Felder, für die die Teilangabe iso|tag|monat|jahr gilt.</summary>
        private static readonly HashSet<string> _dateFields = new HashSet<string>(StringComparer.Ordinal)
        {
            "Geburtsdatum", "Untersuchungsdatum", "AufnahmeDatum"
        };

        private static readonly Regex _tokenRegex = new Regex(@"\{(.*?)\}", RegexOptions.Compiled);

        public MailingSettingsValidatorBackend(string? screeningSystem)
        {
            // Only the exact, case-sensitive value "QuadeNo" selects the QuadeNo fields. Null and every
            // other value fall back to the MammaSoft set.
            var allowed = screeningSystem == "QuadeNo" ? _fieldsQuadeNo : _fieldsMammaSoft;

            RuleFor(ms => ms.PDFPassword)
                .Custom((value, context) =>
                {
                    // A null or empty password contains no placeholders and passes without
                    // failures.
                    if (string.IsNullOrEmpty(value)) { return; }
                    if (value.Count(c => c == '{') != value.Count(c => c == '}'))
                    {
                        context.AddFailure("Ungültiges PDF-Passwort: Die geschweiften Klammern { } sind nicht paarweise geschlossen.");
                    }
                    foreach (Match token in _tokenRegex.Matches(value))
                    {
                        var expression = token.Groups[1].Value.Trim();
                        string fieldName = expression;
                        string? modifier = null;
                        // Only the first colon splits the token: "Geburtsdatum:jahr" gives field
                        // "Geburtsdatum" and modifier "jahr", and "Vorname:erste2:x" gives
                        // modifier "erste2:x". A trailing colon yields an empty modifier, not
                        // null, so it still goes through the modifier check.
                        int colon = expression.IndexOf(':');
                        if (colon >= 0)
                        {
                            fieldName = expression.Substring(0, colon).Trim();
                            modifier = expression.Substring(colon + 1).Trim();
                        }
                        // An unknown field is reported by its name alone, and its modifier is then
                        // not examined.
                        if (!allowed.Contains(fieldName))
                        {
                            context.AddFailure("Unbekanntes Feld im PDF-Passwort: {" + fieldName + "}");
                        }
                        else if (modifier != null)
                        {
                            // Date fields of the system that was not selected are already rejected
                            // above, so only the selected system's date fields reach this check.
                            if (_dateFields.Contains(fieldName))
                            {
                                if (!PlaceholderToken.IsDateModifier(modifier))
                                {
                                    context.AddFailure($"Ungültige Teilangabe \"{modifier}\" in {{{expression}}} (erlaubt für Datumsfelder: iso, tag, monat, jahr).");
                                }
                            }
                            else if (!PlaceholderToken.TryParseModifier(modifier, out _, out _))
                            {
                                // The parsed values are discarded; only whether the modifier
                                // parses decides the outcome.
                                context.AddFailure($"Ungültige Teilangabe \"{modifier}\" in {{{expression}}} (erlaubt: ersteN oder letzteN mit N ≥ 1).");
                            }
                        }
                    }
                });
        }
    }
}
