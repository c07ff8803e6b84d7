/*
 * Defines the modifier grammar for placeholder tokens and applies it to values. Text modifiers are
 * a prefix plus a count, so "erste5" keeps the first five characters and "letzte3" the last three.
 * Date modifiers select ISO, day, month or year output, with dd.MM.yyyy as the default.
 * TryParseModifier feeds ApplyModifier, and BuildToken and BuildDateToken write tokens in the same
 * {field:modifier} form.
 */
using System.Globalization;

namespace ObbeVia.BO.Common
{
    /// <summary>
    /// Grammar of a placeholder token, e.g. {Field:erste5} / {Field:letzte3} or date modifiers.
    /// </summary>
    public static class PlaceholderToken
    {
        public const string FirstPrefix = "erste";
        public const string LastPrefix = "letzte";

        public const string IsoModifier = "iso";
        public const string DayModifier = "tag";
        public const string MonthModifier = "monat";
        public const string YearModifier = "jahr";

        /// <summary>
        /// A fixed German culture keeps date output independent of the machine's culture.
        /// </summary>
        private static readonly CultureInfo German = CultureInfo.GetCultureInfo("de");

        public static bool IsDateModifier(string? modifier)
        {
            if (string.IsNullOrWhiteSpace(modifier)) return false;
            modifier = modifier.Trim();
            return modifier.Equals(IsoModifier, StringComparison.OrdinalIgnoreCase)
                || modifier.Equals(DayModifier, StringComparison.OrdinalIgnoreCase)
                || modifier.Equals(MonthModifier, StringComparison.OrdinalIgnoreCase)
                || modifier.Equals(YearModifier, StringComparison.OrdinalIgnoreCase);
        }

        public static string FormatDate(DateTime value, string? modifier)
        {
            if (string.IsNullOrWhiteSpace(modifier)) return value.ToString("dd.MM.yyyy", German);

            // Matching ignores case and surrounding space, and an unknown modifier falls back to
            // dd.MM.yyyy.
            return modifier.Trim().ToLowerInvariant() switch
            {
                IsoModifier => value.ToString("yyyy-MM-dd", German),
                DayModifier => value.ToString("dd", German),
                MonthModifier => value.ToString("MM", German),
                YearModifier => value.ToString("yyyy", German),
                _ => value.ToString("dd.MM.yyyy", German),
            };
        }

        public static string ApplyModifier(string value, string? modifier)
        {
            // An empty value or no modifier returns the value unchanged, with null becoming an
            // empty string. An unparseable modifier also leaves the value unchanged.
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(modifier)) return value ?? string.Empty;
            if (!TryParseModifier(modifier, out PlaceholderMode mode, out int count)) return value;

            // Example: "abcdef" with "erste3" gives "abc", and with "letzte2" gives "ef". A count
            // at or above the length returns the whole value.
            return mode switch
            {
                PlaceholderMode.First => value.Length <= count ? value : value[..count],
                PlaceholderMode.Last => value.Length <= count ? value : value[^count..],
                _ => value,
            };
        }

        public static bool TryParseModifier(string? modifier, out PlaceholderMode mode, out int count)
        {
            // Outputs are reset first, so a false return always leaves Whole and 0.
            mode = PlaceholderMode.Whole; count = 0;
            if (string.IsNullOrWhiteSpace(modifier)) return false;
            modifier = modifier.Trim();

            string rest;
            if (modifier.StartsWith(FirstPrefix, StringComparison.OrdinalIgnoreCase))
            {
                mode = PlaceholderMode.First;
                rest = modifier[FirstPrefix.Length..];
            }
            else if (modifier.StartsWith(LastPrefix, StringComparison.OrdinalIgnoreCase))
            {
                mode = PlaceholderMode.Last;
                rest = modifier[LastPrefix.Length..];
            }
            else return false;

            // The rest must be an integer of at least 1, so "erste", "erste0" and "ersteX" are
            // rejected.
            if (int.TryParse(rest, out count) && count >= 1) return true;
            count = 0; return false;
        }

        /// <summary>
        /// Whole, or any other mode, yields a bare {field} token.
        /// </summary>
        public static string BuildToken(string field, PlaceholderMode mode, int count) => mode switch
        {
            PlaceholderMode.First => $"{{{field}:{FirstPrefix}{count}}}",
            PlaceholderMode.Last => $"{{{field}:{LastPrefix}{count}}}",
            _ => $"{{{field}}}",
        };

        /// <summary>
        /// A blank modifier gives a bare token. Otherwise the modifier is trimmed and lowercased
        /// but not checked against the known date modifiers.
        /// </summary>
        public static string BuildDateToken(string field, string? dateModifier) =>
            string.IsNullOrWhiteSpace(dateModifier) ? $"{{{field}}}" : $"{{{field}:{dateModifier.Trim().ToLowerInvariant()}}}";
    }
}
