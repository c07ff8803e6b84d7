using System.Reflection;
using System.Text.RegularExpressions;

namespace ObbeVia.BO.Common
{
    /// <summary>
    /// Shared placeholder resolution for mail subject/body/recipient fields and template files.
    /// Unknown tokens are left untouched.
    /// </summary>
    public static class MailTextResolver
    {
        /// <summary>
        /// Non-greedy, so a match ends at the first '}'. With nested braces, "{a{b}}" matches
        /// "{a{b}".
        /// </summary>
        private static readonly Regex TokenRegex = new(@"\{(.*?)\}", RegexOptions.Compiled);

        /// <summary>Resolves a single token like {FieldName} or {FieldName:erste5} against the source object.</summary>
        public static string? ResolveToken(string token, object source)
        {
            if (source is null) return null;

            string path = token.Trim();
            string? modifier = null;
            // Only the first colon splits the token, e.g. "Datum:iso" gives path "Datum" and
            // modifier "iso".
            int colon = token.IndexOf(':');
            if (colon >= 0)
            {
                path = token[..colon].Trim();
                modifier = token[(colon + 1)..].Trim();
            }

            // Looks up a public property by exact, case-sensitive name. Dotted paths never match,
            // so they yield null.
            PropertyInfo? prop = source.GetType().GetProperty(path);
            if (prop is null) return null;

            object? val = prop.GetValue(source);
            // Dates accept only date modifiers; a length modifier such as erste5 falls back to
            // dd.MM.yyyy.
            if (val is DateOnly d1) return PlaceholderToken.FormatDate(d1.ToDateTime(TimeOnly.MinValue), modifier);
            if (val is DateTime d2) return PlaceholderToken.FormatDate(d2, modifier);
            string text = val?.ToString() ?? string.Empty;
            return PlaceholderToken.ApplyModifier(text, modifier);
        }

        /// <summary>Replaces every {Token} in the string.</summary>
        public static string ReplaceVars(string input, object source)
        {
            if (string.IsNullOrEmpty(input) || source is null) return input ?? string.Empty;
            // Tokens that cannot be resolved keep their original text, braces included.
            return TokenRegex.Replace(input, m => ResolveToken(m.Groups[1].Value, source) ?? m.Value);
        }

        /// <summary>Full resolution for subject / body / recipient fields: conditional blocks, then field tokens.</summary>
        public static string Resolve(string input, object source)
        {
            if (string.IsNullOrEmpty(input) || source is null) return input ?? string.Empty;
            // Conditional blocks are resolved first, while the input still holds the original,
            // unreplaced tokens.
            string afterConditional = ConditionalToken.Resolve(input, token => ResolveToken(token, source));
            return ReplaceVars(afterConditional, source);
        }
    }
}
