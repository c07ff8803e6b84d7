using System.Text;
using System.Text.RegularExpressions;

namespace ObbeVia.BL.Common
{
    /// <summary>Maskiert Projektpasswörter für Telemetrieevents, statt die wörtlichen Passwörter
    /// an die Telemetrie zu senden. Geschweifte Platzhalter bleiben unverändert, alle statischen
    /// Zeichen werden durch Maskierungszeichen gleicher Länge ersetzt.</summary>
    public static class TelemetryMasker
    {
        private static readonly Regex PlaceholderRegex = new(@"\{[^{}]*\}", RegexOptions.Compiled);

        /// <summary>Maskiert die statischen Anteile eines Projektpassworts unter Beibehaltung seiner Platzhalter.</summary>
        public static string? MaskPdfPasswordPattern(string? password)
        {
            if (string.IsNullOrEmpty(password))
                return password;

            var masked = new StringBuilder(password.Length);
            int lastEnd = 0;
            // Text outside braces becomes asterisks of equal length; "ab{Name}c" becomes
            // "**{Name}*". Nested or unbalanced braces count as static text.
            foreach (Match match in PlaceholderRegex.Matches(password))
            {
                masked.Append('*', match.Index - lastEnd);
                masked.Append(match.Value);
                lastEnd = match.Index + match.Length;
            }
            // Masks the static remainder after the last placeholder, or the whole string when none
            // exists.
            masked.Append('*', password.Length - lastEnd);
            return masked.ToString();
        }
    }
}
