/*
 * Builds, recognises and evaluates inline conditional tokens of the form {{WENN {Field} OP "value"
 * DANN "then" SONST "else"}} inside template text. Build writes a token from editor choices, and
 * its quoting is undone by ReadQuoted and Unescape when the token is parsed again. TryParse checks
 * a single token, ContainsCondition scans text for a valid one, and Resolve replaces each valid
 * token with its THEN or ELSE text. All three use FindTokenEnd to find the closing braces outside
 * quoted text. They also use TryParseCore, which moves one cursor through keyword, field,
 * operator, optional value and branches in that fixed order. Evaluation compares the resolved
 * field value as a date first, then as a number, then as German culture text.
 */
using System;
using System.Net;
using System.Text;

namespace ObbeVia.BO.Common
{
    public static class ConditionalToken
    {
        public const string Open = "{{";
        public const string Close = "}}";

        /// <summary>
        /// Keywords are matched case-insensitively by ReadKeyword, and TryParseCore also accepts
        /// IF, THEN and ELSE in their place.
        /// </summary>
        public const string KeywordIf = "WENN";
        public const string KeywordThen = "DANN";
        public const string KeywordElse = "SONST";

        /// <summary>
        /// CSS class a mention chip carries when it holds a conditional token; MailHtmlSanitizer
        /// looks for it and puts it back when it rebuilds chips.
        /// </summary>
        public const string ChipCssClass = "mm-if-chip";

        /// <summary>
        /// Label text for the operator choice; an enum value without a case falls back to its
        /// member name.
        /// </summary>
        public static string DisplayName(ConditionalOperator op)
        {
            switch (op)
            {
                case ConditionalOperator.Gleich: return "Gleich";
                case ConditionalOperator.Ungleich: return "Ungleich";
                case ConditionalOperator.Groesser: return "Größer";
                case ConditionalOperator.Kleiner: return "Kleiner";
                case ConditionalOperator.GroesserGleich: return "Größer oder gleich";
                case ConditionalOperator.KleinerGleich: return "Kleiner oder gleich";
                case ConditionalOperator.Leer: return "ist leer";
                case ConditionalOperator.NichtLeer: return "ist nicht leer";
                default: return op.ToString();
            }
        }

        /// <summary>
        /// Leer and NichtLeer test only the field itself, so Build writes no compare value for them
        /// and TryParseCore does not read one.
        /// </summary>
        public static bool RequiresValue(ConditionalOperator op)
        {
            return op != ConditionalOperator.Leer && op != ConditionalOperator.NichtLeer;
        }

        /// <summary>
        /// Writes a token that TryParseCore can read back. Example: Build("Ort", Gleich, "A", "ja",
        /// "nein") gives {{WENN {Ort} GLEICH "A" DANN "ja" SONST "nein"}}; with Leer the "A" part
        /// is left out. The SONST part is written even for an empty else text, as SONST "".
        /// </summary>
        public static string Build(string fieldToken, ConditionalOperator op, string compareValue, string thenText, string elseText)
        {
            var sb = new StringBuilder();
            // A null field token becomes empty, and surrounding spaces are trimmed inside the
            // braces.
            sb.Append(Open).Append(KeywordIf).Append(" {").Append((fieldToken ?? string.Empty).Trim()).Append("} ");
            sb.Append(OperatorKeyword(op));

            if (RequiresValue(op))
            {
                sb.Append(' ').Append(Quote(compareValue));
            }

            sb.Append(' ').Append(KeywordThen).Append(' ').Append(Quote(thenText));
            sb.Append(' ').Append(KeywordElse).Append(' ').Append(Quote(elseText));
            sb.Append(Close);
            return sb.ToString();
        }

        /// <summary>
        /// Escapes only &amp;, &lt; and &gt;, and leaves quote marks as they are. &amp; is replaced
        /// first so the &amp;lt; and &amp;gt; added afterwards are not turned into &amp;amp;lt; and
        /// &amp;amp;gt;.
        /// </summary>
        public static string EncodeForHtmlText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>
        /// Keyword written by Build; each value is one of the spellings ReadOperator accepts, and
        /// an enum value without a case is written as GLEICH.
        /// </summary>
        private static string OperatorKeyword(ConditionalOperator op)
        {
            switch (op)
            {
                case ConditionalOperator.Gleich: return "GLEICH";
                case ConditionalOperator.Ungleich: return "UNGLEICH";
                case ConditionalOperator.Groesser: return "GROESSER";
                case ConditionalOperator.Kleiner: return "KLEINER";
                case ConditionalOperator.GroesserGleich: return "GROESSERGLEICH";
                case ConditionalOperator.KleinerGleich: return "KLEINERGLEICH";
                case ConditionalOperator.Leer: return "LEER";
                case ConditionalOperator.NichtLeer: return "NICHTLEER";
                default: return "GLEICH";
            }
        }

        /// <summary>
        /// Wraps a value in double quotes for Build, and null or empty gives "". Backslashes are
        /// doubled before the \n escapes are added, so the escape's own backslash is not doubled.
        /// Example: a"b\c followed by a line break becomes "a""b\\c\n", and ReadQuoted plus
        /// Unescape turn that back into the original, with the break as \r\n or &lt;br /&gt;.
        /// </summary>
        private static string Quote(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "\"\"";
            }

            // Escape a literal backslash first, then normalise \r\n and \r to the single \n escape.
            var escaped = value
                .Replace("\\", "\\\\")
                .Replace("\r\n", "\n")
                .Replace("\r", "\n")
                .Replace("\n", "\\n")
                .Replace("\"", "\"\"");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Tries to recognise <paramref name="token"/> as a conditional token. Returns false when
        /// the token is an ordinary field or does not match the keyword syntax.
        /// </summary>
        public static bool TryParse(string token, out ConditionalExpression expression)
        {
            expression = null;

            if (string.IsNullOrWhiteSpace(token))
            {
                return false;
            }

            // Surrounding whitespace is allowed, but the trimmed text must both start with {{ and
            // end with }} before the full grammar is tried.
            var trimmed = token.Trim();
            if (!trimmed.StartsWith(Open, StringComparison.Ordinal) || !trimmed.EndsWith(Close, StringComparison.Ordinal))
            {
                return false;
            }

            // With newLineAsHtml false, \n escapes come back as \r\n line breaks rather than <br
            // />.
            return TryParseCore(trimmed, newLineAsHtml: false, out expression);
        }

        /// <summary>
        /// Returns true if the text contains at least one well-formed conditional token.
        /// </summary>
        public static bool ContainsCondition(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            var index = 0;
            while (true)
            {
                // Each pass tries the next {{ opener, and a parse failure moves on by one opener.
                // So in "{{ {{WENN ...}}" the first candidate fails and the second opener is found
                // valid.
                var start = input.IndexOf(Open, index, StringComparison.Ordinal);
                if (start < 0)
                {
                    return false;
                }

                var end = FindTokenEnd(input, start);
                // An opener with no closing }} outside quotes ends the search with false.
                if (end < 0)
                {
                    return false;
                }

                // newLineAsHtml makes no difference here, because only success is checked.
                if (TryParseCore(input.Substring(start, end - start), false, out _))
                {
                    return true;
                }

                index = start + Open.Length;
            }
        }

        /// <summary>
        /// Resolves conditional tokens inside <paramref name="input"/>, replacing each with its
        /// THEN/ELSE branch based on the value returned by <paramref name="resolveField"/>.
        /// </summary>
        public static string Resolve(string input, Func<string, string> resolveField)
        {
            // Null input returns an empty string and empty input is returned as is; resolveField
            // is checked only once there is text.
            if (string.IsNullOrEmpty(input))
            {
                return input ?? string.Empty;
            }

            ArgumentNullException.ThrowIfNull(resolveField);

            var sb = new StringBuilder(input.Length);
            var index = 0;

            while (index < input.Length)
            {
                var start = input.IndexOf(Open, index, StringComparison.Ordinal);
                if (start < 0)
                {
                    sb.Append(input, index, input.Length - index);
                    break;
                }

                // Text before the opener is copied unchanged.
                sb.Append(input, index, start - index);

                var end = FindTokenEnd(input, start);
                // Without a closing }}, the opener is copied literally and scanning resumes just
                // after it.
                if (end < 0)
                {
                    sb.Append(Open);
                    index = start + Open.Length;
                    continue;
                }

                var candidate = input.Substring(start, end - start);
                // A token is replaced only when it parses and its field resolves. Here \n escapes
                // in the branches become <br />, because the result is HTML.
                if (TryParseCore(candidate, newLineAsHtml: true, out var expr) && TryEvaluate(expr, resolveField, out var matches))
                {
                    sb.Append(matches ? expr.ThenText : expr.ElseText);
                    index = end;
                }
                else
                {
                    // Otherwise only the {{ is written and the scan restarts two characters later.
                    // The rest of the token is then copied as text, and an opener nested inside it
                    // can still be resolved.
                    sb.Append(Open);
                    index = start + Open.Length;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns false when resolveField gives null, which Resolve treats as leaving the token
        /// unchanged; otherwise condition holds the comparison result.
        /// </summary>
        private static bool TryEvaluate(ConditionalExpression expr, Func<string, string> resolveField, out bool condition)
        {
            condition = false;

            var rawValue = resolveField(expr.FieldToken);
            if (rawValue == null)
            {
                return false;
            }

            // Non-breaking spaces become spaces and the ends are trimmed, so a value made only of
            // such spaces counts as empty for Leer.
            var left = Normalize(rawValue);

            if (expr.Op == ConditionalOperator.Leer)
            {
                condition = left.Length == 0;
                return true;
            }

            if (expr.Op == ConditionalOperator.NichtLeer)
            {
                condition = left.Length != 0;
                return true;
            }

            // The compare value may hold HTML entities; decode it before comparing with the field value.
            var right = Normalize(WebUtility.HtmlDecode(expr.CompareValue));
            var cmp = Compare(left, right);

            // The sign from Compare is mapped to the operator; an operator without a case gives
            // false.
            condition = expr.Op switch
            {
                ConditionalOperator.Gleich => cmp == 0,
                ConditionalOperator.Ungleich => cmp != 0,
                ConditionalOperator.Groesser => cmp > 0,
                ConditionalOperator.Kleiner => cmp < 0,
                ConditionalOperator.GroesserGleich => cmp >= 0,
                ConditionalOperator.KleinerGleich => cmp <= 0,
                _ => false
            };

            return true;
        }

        /// <summary>
        /// Both sides must parse the same way for that kind of comparison to apply: dates first,
        /// then decimals, otherwise case-insensitive German text. Example: 5 and 10 compare as
        /// numbers, so 5 is smaller, whereas as text "10" would sort before "5".
        /// </summary>
        private static int Compare(string left, string right)
        {
            var culture = System.Globalization.CultureInfo.GetCultureInfo("de");

            if (TryParseDate(left, culture, out var leftDate) && TryParseDate(right, culture, out var rightDate))
            {
                return leftDate.CompareTo(rightDate);
            }

            if (TryParseNumber(left, culture, out var leftNumber) && TryParseNumber(right, culture, out var rightNumber))
            {
                return leftNumber.CompareTo(rightNumber);
            }

            return string.Compare(left, right, culture, System.Globalization.CompareOptions.IgnoreCase);
        }

        /// <summary>
        /// Only these exact layouts count as dates; anything else falls through to the number and
        /// text comparisons.
        /// </summary>
        private static readonly string[] DateFormats = { "dd.MM.yyyy", "d.M.yyyy", "yyyy-MM-dd", "dd.MM.yy" };

        private static bool TryParseDate(string value, System.Globalization.CultureInfo de, out DateTime result)
        {
            return DateTime.TryParseExact(value, DateFormats, de, System.Globalization.DateTimeStyles.None, out result);
        }

        private static bool TryParseNumber(string value, System.Globalization.CultureInfo de, out decimal result)
        {
            const System.Globalization.NumberStyles styles =
                System.Globalization.NumberStyles.AllowLeadingWhite
                | System.Globalization.NumberStyles.AllowTrailingWhite
                | System.Globalization.NumberStyles.AllowLeadingSign
                | System.Globalization.NumberStyles.AllowDecimalPoint;

            // German parsing is tried first, so "1,5" means 1.5. "1.5" fails there because group
            // separators are not allowed, and the invariant culture then reads it as 1.5.
            // Thousands separators and exponents are rejected in both cultures.
            return decimal.TryParse(value, styles, de, out result)
                || decimal.TryParse(value, styles, System.Globalization.CultureInfo.InvariantCulture, out result);
        }

        private static string Normalize(string value)
        {
            return value.Replace('\u00A0', ' ').Trim();
        }

        /// <summary>
        /// Returns the index just past the first }} that is not inside quoted text, or -1 if there
        /// is none. Quoted text is skipped so that a branch such as "a}}b" does not end the token
        /// early.
        /// </summary>
        private static int FindTokenEnd(string s, int start)
        {
            var p = start + Open.Length;
            while (p < s.Length)
            {
                if (QuoteLength(s, p) > 0)
                {
                    // SkipQuoted returns the string length for an unclosed quote, which ends this
                    // loop with -1.
                    p = SkipQuoted(s, p);
                    continue;
                }

                if (s[p] == '}' && p + 1 < s.Length && s[p + 1] == '}')
                {
                    return p + 2;
                }

                p++;
            }

            return -1;
        }

        /// <summary>
        /// A quote mark is either a literal double quote or its encoded form &amp;quot;, so tokens
        /// inside encoded editor HTML are read too. Returns how many characters the mark spans, or
        /// 0.
        /// </summary>
        private static int QuoteLength(string s, int p)
        {
            if (p >= s.Length)
            {
                return 0;
            }

            if (s[p] == '"')
            {
                return 1;
            }

            if (p + 6 <= s.Length && string.CompareOrdinal(s, p, "&quot;", 0, 6) == 0)
            {
                return 6;
            }

            return 0;
        }

        // A doubled quote inside quoted text is an escaped quote and does not end the text.
        private static int SkipQuoted(string s, int p)
        {
            p += QuoteLength(s, p);
            while (p < s.Length)
            {
                var len = QuoteLength(s, p);
                if (len == 0)
                {
                    p++;
                    continue;
                }

                // Any two adjacent marks count as a doubled quote, including a literal quote
                // followed by &quot;.
                var afterLen = QuoteLength(s, p + len);
                if (afterLen > 0)
                {
                    p += len + afterLen;
                    continue;
                }

                return p + len;
            }

            return p;
        }

        /// <summary>
        /// Reads the text between the braces from left to right with one cursor p. Each step leaves
        /// p after what it read, and any failure rejects the whole token. Example: {{WENN {Ort} ==
        /// "A" DANN "ja"}} gives field Ort, Gleich, compare value A, then text ja and an empty else
        /// text.
        /// </summary>
        private static bool TryParseCore(string token, bool newLineAsHtml, out ConditionalExpression expression)
        {
            expression = null;

            // Text shorter than {{}} cannot hold both brace pairs, and the Substring below would
            // throw on it.
            if (token.Length < Open.Length + Close.Length)
            {
                return false;
            }

            var inner = token.Substring(Open.Length, token.Length - Open.Length - Close.Length);
            var p = 0;

            SkipWhitespace(inner, ref p);

            if (!ReadKeyword(inner, ref p, KeywordIf) && !ReadKeyword(inner, ref p, "IF"))
            {
                return false;
            }

            SkipWhitespace(inner, ref p);

            if (!ReadFieldToken(inner, ref p, out var fieldToken))
            {
                return false;
            }

            SkipWhitespace(inner, ref p);

            if (!ReadOperator(inner, ref p, out var op))
            {
                return false;
            }

            // Stays empty for Leer and NichtLeer.
            var compareValue = string.Empty;
            if (RequiresValue(op))
            {
                SkipWhitespace(inner, ref p);
                if (!ReadQuoted(inner, ref p, newLineAsHtml, out compareValue))
                {
                    return false;
                }
            }

            SkipWhitespace(inner, ref p);

            if (!ReadKeyword(inner, ref p, KeywordThen) && !ReadKeyword(inner, ref p, "THEN"))
            {
                return false;
            }

            SkipWhitespace(inner, ref p);

            if (!ReadQuoted(inner, ref p, newLineAsHtml, out var thenText))
            {
                return false;
            }

            // SONST is optional; without it the else text is empty.
            var elseText = string.Empty;
            SkipWhitespace(inner, ref p);
            if (ReadKeyword(inner, ref p, KeywordElse) || ReadKeyword(inner, ref p, "ELSE"))
            {
                SkipWhitespace(inner, ref p);
                if (!ReadQuoted(inner, ref p, newLineAsHtml, out elseText))
                {
                    return false;
                }

                SkipWhitespace(inner, ref p);
            }

            // Any text left after the last part rejects the token.
            if (p != inner.Length)
            {
                return false;
            }

            expression = new ConditionalExpression(fieldToken, op, compareValue, thenText, elseText);
            return true;
        }

        private static void SkipWhitespace(string s, ref int p)
        {
            while (p < s.Length && char.IsWhiteSpace(s[p]))
            {
                p++;
            }
        }

        /// <summary>
        /// Case-insensitive match at p that must be followed by the end of the text, whitespace, {
        /// or a quote mark. So WENNX is rejected while WENN{Ort} is accepted. p moves only on
        /// success, which lets callers try the English keyword next.
        /// </summary>
        private static bool ReadKeyword(string s, ref int p, string keyword)
        {
            if (p + keyword.Length > s.Length)
            {
                return false;
            }

            if (string.Compare(s, p, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            var end = p + keyword.Length;
            if (end < s.Length && !char.IsWhiteSpace(s[end]) && s[end] != '{' && s[end] != '"')
            {
                return false;
            }

            p = end;
            return true;
        }

        /// <summary>
        /// Takes the text up to the first } after the opening {, trimmed. p moves past the } even
        /// when the result is empty and false is returned.
        /// </summary>
        private static bool ReadFieldToken(string s, ref int p, out string fieldToken)
        {
            fieldToken = string.Empty;

            if (p >= s.Length || s[p] != '{')
            {
                return false;
            }

            var close = s.IndexOf('}', p + 1);
            if (close < 0)
            {
                return false;
            }

            fieldToken = s.Substring(p + 1, close - p - 1).Trim();
            p = close + 1;
            return fieldToken.Length > 0;
        }

        private static bool ReadOperator(string s, ref int p, out ConditionalOperator op)
        {
            op = ConditionalOperator.Gleich;

            var start = p;
            // The operator ends at whitespace or at the start of a quote. The &quot; stop lets an
            // &quot; value follow without a space, as in ==&quot;x&quot;.
            while (p < s.Length && !char.IsWhiteSpace(s[p]) && QuoteLength(s, p) == 0)
            {
                p++;
            }

            if (p == start)
            {
                return false;
            }

            // The word is HTML-decoded so that &gt;= and &lt;&gt; from encoded text match >= and
            // <>. It is upper-cased so that gleich also matches.
            switch (WebUtility.HtmlDecode(s.Substring(start, p - start)).ToUpperInvariant())
            {
                case "GLEICH":
                case "==":
                case "=":
                    op = ConditionalOperator.Gleich;
                    return true;
                case "<>":
                case "!=":
                case "UNGLEICH":
                    op = ConditionalOperator.Ungleich;
                    return true;
                case ">=":
                case "GROESSERGLEICH":
                case "GRÖSSERGLEICH":
                    op = ConditionalOperator.GroesserGleich;
                    return true;
                case "<=":
                case "KLEINERGLEICH":
                    op = ConditionalOperator.KleinerGleich;
                    return true;
                case "GROESSER":
                case "GRÖSSER":
                case ">":
                    op = ConditionalOperator.Groesser;
                    return true;
                case "KLEINER":
                case "<":
                    op = ConditionalOperator.Kleiner;
                    return true;
                case "LEER":
                    op = ConditionalOperator.Leer;
                    return true;
                case "NICHTLEER":
                    op = ConditionalOperator.NichtLeer;
                    return true;
                default:
                    // p is restored, so a failed read leaves the cursor where it was.
                    p = start;
                    return false;
            }
        }

        /// <summary>
        /// Reads from an opening quote mark to the matching closing one, and each doubled pair of
        /// marks becomes one " in the value. On success p ends after the closing mark; with no
        /// closing mark it returns false and p is unchanged.
        /// </summary>
        private static bool ReadQuoted(string s, ref int p, bool newLineAsHtml, out string value)
        {
            value = string.Empty;

            var q = QuoteLength(s, p);
            if (q == 0)
            {
                return false;
            }

            var sb = new StringBuilder();
            var i = p + q;

            while (i < s.Length)
            {
                var len = QuoteLength(s, i);
                if (len > 0)
                {
                    var nextLen = QuoteLength(s, i + len);
                    if (nextLen > 0)
                    {
                        sb.Append('"');
                        i += len + nextLen;
                    }
                    else
                    {
                        p = i + len;
                        // Escapes are undone only after doubled quotes are collapsed, which
                        // reverses Quote, where quotes are doubled last.
                        value = Unescape(sb.ToString(), newLineAsHtml);
                        return true;
                    }

                    continue;
                }

                sb.Append(s[i]);
                i++;
            }

            return false;
        }

        /// <summary>
        /// Turns a doubled backslash into one backslash and \n into a line break, either &lt;br
        /// /&gt; or \r\n. Any other backslash is kept as is, including a final one with nothing
        /// after it. Example: the five characters a\\nb become a\nb as text (backslash, then n),
        /// because the backslash pair is consumed before the n is reached.
        /// </summary>
        private static string Unescape(string value, bool newLineAsHtml)
        {
            if (value.IndexOf('\\') < 0)
            {
                return value;
            }

            var sb = new StringBuilder(value.Length);
            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    var next = value[i + 1];
                    if (next == 'n')
                    {
                        sb.Append(newLineAsHtml ? "<br />" : "\r\n");
                        i++;
                        continue;
                    }

                    if (next == '\\')
                    {
                        sb.Append('\\');
                        i++;
                        continue;
                    }
                }

                sb.Append(value[i]);
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// One parsed "{{WENN ...}}" token.
    /// </summary>
    public class ConditionalExpression
    {
        /// <summary>
        /// Stores the parts as given; TryParseCore passes an empty CompareValue for Leer and
        /// NichtLeer and an empty ElseText when SONST is missing.
        /// </summary>
        public ConditionalExpression(string fieldToken, ConditionalOperator op, string compareValue, string thenText, string elseText)
        {
            FieldToken = fieldToken;
            Op = op;
            CompareValue = compareValue;
            ThenText = thenText;
            ElseText = elseText;
        }

        public string FieldToken { get; }
        public ConditionalOperator Op { get; }
        public string CompareValue { get; }
        public string ThenText { get; }
        public string ElseText { get; }
    }
}
