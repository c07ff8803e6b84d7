/*
 * Prepares and evaluates Word IF fields in mail-merge templates through Syncfusion DocIO.
 * PrepareForMerge runs over every paragraph. For each IF field, it rebuilds the field code as a
 * string from the child entities between the field start and its separator or end mark. It parses
 * that string as "IF operand operator operand" and inserts quote text ranges around operands made
 * of whole segments that contain a merge field. Nested fields collapse into a one-character
 * placeholder. Per-character maps turn string positions back into entity indices. UpdateAfterMerge
 * updates only IF fields that are not nested in another field and wraps any failure in a
 * user-facing message.
 */
using System.Text;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;

namespace ObbeVia.BL.Common
{
    /// <summary>
    /// Stellt das WENN-Feld (IF) der Seriendruck-Vorlagen auf das nachtraegliche
    /// Update um.
    /// </summary>
    public static class ConditionalFields
    {
        // Setzt Anfuehrungszeichen um Seriendruckfeld-Operanden der WENN-Felder;
        // liefert die Anzahl der zitierten Operanden.
        public static int PrepareForMerge(WordDocument doc)
        {
            if (doc == null)
                return 0;

            // Sums the number of operands quoted across all IF fields of all paragraphs.
            int quoted = 0;
            foreach (WParagraph paragraph in TextBodyWalker.CollectParagraphs(doc))
            {
                quoted += QuoteOperandsInParagraph(paragraph);
            }

            return quoted;
        }

        public static int UpdateAfterMerge(WordDocument doc)
        {
            if (doc == null)
                return 0;

            // Only top-level IF roots are collected, so an IF nested inside another field is never
            // updated directly by this method.
            List<WField> roots = new List<WField>();
            foreach (WParagraph paragraph in TextBodyWalker.CollectParagraphs(doc))
            {
                CollectTopLevelIfFields(paragraph, roots);
            }

            // The first failing Update stops the loop, while fields updated before it stay
            // updated. The original exception is kept as InnerException.
            try
            {
                foreach (WField field in roots)
                {
                    field.Update();
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(UpdateErrorMessage, ex);
            }

            return roots.Count;
        }

        // Ebene-0-Wurzeln: nur WENN-Felder, die in keinem anderen Feld verschachtelt sind.
        private static void CollectTopLevelIfFields(WParagraph paragraph, List<WField> found)
        {
            EntityCollection items = paragraph.ChildEntities;
            // Each WField start raises depth and each FieldEnd mark lowers it, so an IF seen at
            // depth 0 is outside every other field. For example, with the sequence IF start,
            // MERGEFIELD start, end, end, only the IF is added. Depth starts at zero for each
            // paragraph, so nesting is tracked only within one paragraph.
            int depth = 0;

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] is WField field)
                {
                    if (depth == 0 && field.FieldType == FieldType.FieldIf)
                        found.Add(field);

                    depth++;
                    continue;
                }

                // The depth > 0 guard keeps a stray end mark from driving depth below zero.
                if (items[i] is WFieldMark mark
                    && mark.Type == FieldMarkType.FieldEnd
                    && depth > 0)
                {
                    depth--;
                }
            }
        }

        private static int QuoteOperandsInParagraph(WParagraph paragraph)
        {
            // Unlike the update path, this collects every IF field among the direct children,
            // nested ones included. The list is built first because QuoteOperands inserts into
            // ChildEntities, which would otherwise change the collection being enumerated.
            List<WField> roots = new List<WField>();
            foreach (Entity entity in paragraph.ChildEntities)
            {
                if (entity is WField field && field.FieldType == FieldType.FieldIf)
                    roots.Add(field);
            }

            int quoted = 0;
            foreach (WField root in roots)
            {
                quoted += QuoteOperands(paragraph, root);
            }
            return quoted;
        }

        private static int QuoteOperands(WParagraph paragraph, WField ifField)
        {
            EntityCollection items = paragraph.ChildEntities;

            // The index is looked up afresh for each field, because insertions made for an earlier
            // IF shift the positions of later ones.
            int rootIndex = items.IndexOf(ifField);
            if (rootIndex < 0)
                return 0;

            int codeEnd = FindCodeEnd(items, rootIndex);
            if (codeEnd < 0)
                return 0;

            // Segments cover the entities from just after the field start up to, but not
            // including, the separator or end mark. Nothing changes unless at least one segment is
            // a merge field.
            List<CodeSegment>? segments = ReadSegments(items, rootIndex + 1, codeEnd);
            if (segments == null || !segments.Exists(segment => segment.IsMergeField))
                return 0;

            StringBuilder text = new StringBuilder();
            // These two lists map each character of code back to its segment and to its position
            // inside that segment. For example, the segments " IF ", a merge field and " = \"x\""
            // give the code " IF \x01 = \"x\"". Character 4 then maps to segment 1 at offset 0.
            List<int> segmentOfChar = new List<int>();
            List<int> offsetOfChar = new List<int>();
            for (int s = 0; s < segments.Count; s++)
            {
                string segmentText = segments[s].Text;
                for (int c = 0; c < segmentText.Length; c++)
                {
                    text.Append(segmentText[c]);
                    segmentOfChar.Add(s);
                    offsetOfChar.Add(c);
                }
            }

            string code = text.ToString();

            int pos = 0;
            SkipWhitespace(code, ref pos);
            // The keyword match ignores case and must be followed by whitespace, a quote or the
            // end of the code, so "IFX" is rejected.
            if (!ReadKeyword(code, ref pos, "IF"))
                return 0;

            SkipWhitespace(code, ref pos);
            if (!ReadExpression(code, ref pos, out int leftStart, out int leftEnd, out bool leftQuoted))
                return 0;

            SkipWhitespace(code, ref pos);
            if (!ReadOperator(code, ref pos))
                return 0;

            SkipWhitespace(code, ref pos);
            if (!ReadExpression(code, ref pos, out int rightStart, out int rightEnd, out bool rightQuoted))
                return 0;

            // When either side is an unquoted number, neither operand is quoted. For example, IF
            // {MERGEFIELD x} > 100 is left untouched.
            if (IsNumericLiteral(code, leftStart, leftEnd, leftQuoted) || IsNumericLiteral(code, rightStart, rightEnd, rightQuoted))
                return 0;

            List<int> insertions = new List<int>();
            CollectQuotePositions(insertions, segments, segmentOfChar, offsetOfChar, leftStart, leftEnd, leftQuoted);
            CollectQuotePositions(insertions, segments, segmentOfChar, offsetOfChar, rightStart, rightEnd, rightQuoted);

            if (insertions.Count == 0)
                return 0;

            insertions.Sort();
            // Insertions go from the highest entity index down, so each insertion leaves the lower
            // indices still to be used unchanged. In the earlier example, quotes go in at 11 and
            // then at 7.
            for (int i = insertions.Count - 1; i >= 0; i--)
            {
                items.Insert(insertions[i], new WTextRange(paragraph.Document)
                {
                    Text = "\""
                });
            }

            // Each quoted operand adds exactly two positions, so half the count is the number of
            // operands quoted.
            return insertions.Count / 2;
        }

        private static void CollectQuotePositions(List<int> insertions, List<CodeSegment> segments, List<int> segmentOfChar, List<int> offsetOfChar, int from, int to, bool quoted)
        {
            if (quoted || to <= from)
                return;

            // From and to-1 are character positions in the code. The check below requires the
            // operand to start at offset 0 of its first segment and end at the last character of
            // its last segment. For example, an operand "x\x01" whose "x" is the end of the text
            // range " x" fails, because its offset is 1.
            int first = segmentOfChar[from];
            int last = segmentOfChar[to - 1];

            // der Ausdruck muss ganze Segmente umfassen und ein MERGEFIELD enthalten;
            // nur dann ist wirklich ein Seriendruckfeld als linker/rechter Wert gemeint
            if (offsetOfChar[from] != 0 || offsetOfChar[to - 1] != segments[last].Text.Length - 1)
                return;

            bool hasMergeField = false;
            for (int s = first; s <= last && !hasMergeField; s++)
            {
                hasMergeField = segments[s].IsMergeField;
            }
            if (!hasMergeField)
                return;

            // The quotes go directly before the first entity of the first segment and directly
            // after the last entity of the last segment. For a merge field, that last entity is
            // its FieldEnd mark.
            insertions.Add(segments[first].StartIndex);
            insertions.Add(segments[last].EndIndex + 1);
        }

        // Index des Trennzeichens (FieldSeparator) oder Endzeichens (FieldEnd),
        // das zum bei fieldIndex beginnenden Feld gehoert.
        private static int FindCodeEnd(EntityCollection items, int fieldIndex)
        {
            // Nested field starts raise depth, so a nested field's separator is ignored and its
            // end mark only lowers depth. The method returns -1 if the field is not closed within
            // this paragraph.
            int depth = 0;
            for (int i = fieldIndex + 1; i < items.Count; i++)
            {
                if (items[i] is WField)
                {
                    depth++;
                    continue;
                }

                if (items[i] is WFieldMark mark)
                {
                    if (mark.Type == FieldMarkType.FieldSeparator)
                    {
                        if (depth == 0)
                            return i;
                    }
                    else if (mark.Type == FieldMarkType.FieldEnd)
                    {
                        if (depth == 0)
                            return i;
                        depth--;
                    }
                }
            }

            return -1;
        }

        // Liest den Inhaltsbereich des IF-Feldes zeichengetreu aus den
        // Einzelentitaeten.
        private static List<CodeSegment>? ReadSegments(EntityCollection items, int from, int to)
        {
            List<CodeSegment> segments = new List<CodeSegment>();
            int i = from;

            // Each segment records the inclusive range of entities it came from. A nested field
            // becomes one segment spanning up to its end mark, with the placeholder as its text.
            while (i < to)
            {
                if (items[i] is WField nested)
                {
                    int nestedEnd = FindNestedEnd(items, i, to);
                    // If a nested field has no end mark before the code end, null is returned and
                    // the IF is left unchanged.
                    if (nestedEnd < 0)
                        return null;

                    segments.Add(new CodeSegment(i, nestedEnd, Placeholder, nested is WMergeField));
                    i = nestedEnd + 1;
                }
                else if (items[i] is WTextRange textRange)
                {
                    // Null text becomes empty, so such a segment contributes no characters and
                    // cannot start or end an operand.
                    segments.Add(new CodeSegment(i, i, textRange.Text ?? string.Empty, false));
                    i++;
                }
                else
                {
                    // Any other entity counts as one placeholder character, so it still occupies a
                    // position in the code string.
                    segments.Add(new CodeSegment(i, i, Placeholder, false));
                    i++;
                }
            }

            return segments;
        }

        // Schlussmarke eines Feldes, das bei fieldIndex beginnt
        private static int FindNestedEnd(EntityCollection items, int fieldIndex, int limit)
        {
            int depth = 0;
            // The scan stops at limit, the outer field's code end. Separators are not checked,
            // because the whole nested field, including its result, forms one segment.
            for (int i = fieldIndex + 1; i < limit; i++)
            {
                if (items[i] is WField)
                {
                    depth++;
                    continue;
                }

                if (items[i] is WFieldMark mark && mark.Type == FieldMarkType.FieldEnd)
                {
                    if (depth == 0)
                        return i;
                    depth--;
                }
            }

            return -1;
        }

        private static void SkipWhitespace(string code, ref int pos)
        {
            while (pos < code.Length && char.IsWhiteSpace(code[pos]))
            {
                pos++;
            }
        }

        private static bool ReadKeyword(string code, ref int pos, string keyword)
        {
            int next = pos + keyword.Length;
            if (next > code.Length || string.Compare(code, pos, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) != 0)
                return false;

            if (next < code.Length && !char.IsWhiteSpace(code[next]) && code[next] != '"')
                return false;

            pos = next;
            return true;
        }

        // Operand: entweder ein zitierter Ausdruck oder eine
        // lueckenlose Zeichenfolge bis zum naechsten Leerzeichen bzw. Operator.
        private static bool ReadExpression(string code, ref int pos, out int start, out int end, out bool quoted)
        {
            start = pos;
            end = pos;
            quoted = false;

            if (pos >= code.Length)
                return false;

            if (code[pos] == '"')
            {
                // A quoted operand spans from the opening quote to the next quote, both included,
                // and end points just past the closing quote.
                int closing = code.IndexOf('"', pos + 1);
                if (closing < 0)
                    return false;

                quoted = true;
                end = closing + 1;
                pos = end;
                return true;
            }

            // An unquoted operand stops at whitespace or at <, = or >, so "a<>b" splits into
            // operands even without spaces. End is exclusive.
            while (pos < code.Length && !char.IsWhiteSpace(code[pos]) && !IsOperatorChar(code[pos]))
            {
                pos++;
            }

            end = pos;
            // An empty operand, for example when an operator follows immediately, makes parsing
            // fail.
            return end > start;
        }

        private static bool IsOperatorChar(char c)
        {
            return c == '<' || c == '=' || c == '>';
        }

        private static bool ReadOperator(string code, ref int pos)
        {
            // With "<" tried before "<>", the code "<>x" would match "<" and leave ">x" as the
            // right operand.
            foreach (string candidate in Operators)
            {
                if (pos + candidate.Length <= code.Length && string.CompareOrdinal(code, pos, candidate, 0, candidate.Length) == 0)
                {
                    pos += candidate.Length;
                    return true;
                }
            }

            return false;
        }

        // Ziffernfolgen duerfen nicht zitiert werden.
        private static bool IsNumericLiteral(string code, int start, int end, bool quoted)
        {
            if (quoted || end <= start)
                return false;

            // Only digits and + - . , are allowed, and at least one digit is required. So "-1.5"
            // and "1,000" count as numbers, while "+" alone or "12a" do not.
            bool hasDigit = false;
            for (int i = start; i < end; i++)
            {
                char c = code[i];
                if (char.IsDigit(c))
                {
                    hasDigit = true;
                    continue;
                }

                if (c != '-' && c != '+' && c != '.' && c != ',')
                    return false;
            }

            return hasDigit;
        }

        /// <summary>
        /// This character is neither whitespace nor an operator character, so ReadExpression keeps
        /// a nested field inside an operand.
        /// </summary>
        private const string Placeholder = "\x01";

        /// <summary>
        /// This text becomes the Message of the InvalidOperationException thrown by
        /// UpdateAfterMerge.
        /// </summary>
        public const string UpdateErrorMessage = "Eine Seriendruck-Bedingung (WENN-Feld) der Vorlage konnte nicht ausgewertet werden. Bitte öffnen Sie die Vorlage in Word, prüfen Sie die Bedingung (Alt+F9 zeigt den Feldcode) und setzen Sie sie gegebenenfalls neu.";

        // Muss von laengeren Zeichenketten vor kuerzeren versucht werden
        private static readonly string[] Operators = new string[]
        {
            "<>", "<=", ">=", "=", "<", ">"
        };

        /// <summary>
        /// Links one piece of the field code text to the inclusive range of paragraph entities it
        /// was read from.
        /// </summary>
        private sealed class CodeSegment
        {
            public CodeSegment(int startIndex, int endIndex, string text, bool isMergeField)
            {
                StartIndex = startIndex;
                EndIndex = endIndex;
                Text = text;
                IsMergeField = isMergeField;
            }

            // Index des ersten Eintrags des Segments
            public int StartIndex { get; }

            /// <summary>
            /// Inclusive end index. It equals StartIndex for a single entity and is the end mark's
            /// index for a nested field.
            /// </summary>
            public int EndIndex { get; }

            public string Text { get; }

            public bool IsMergeField { get; }
        }
    }
}
