/*
 * Reads semicolon-separated files into a RawCsvDocument and writes header and rows back as CSV
 * text. IsGroupedQuadeNoDoctors looks only at the first line to spot the grouped variant. Parse
 * then either strips '#' terminators and tokenizes quote-aware, or splits plain lines. Both paths
 * pass each record through CsvNumericEntity.MergeSplitEntities. Both readers rewind seekable
 * streams before reading and leave the stream open.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ObbeVia.BO.Common;

namespace ObbeVia.BO
{
    public static class RawCsvParser
    {
        /// <summary>
        /// All splitting and joining in this class uses this delimiter.
        /// </summary>
        public const char Delimiter = ';';

        // Inspects only the first line: does it declare the grouped doctors list via its marker column?
        public static bool IsGroupedQuadeNoDoctors(Stream stream, Encoding encoding)
        {
            // Rewinding makes the check read the real first line even if the stream was read
            // before.
            if (stream.CanSeek) stream.Position = 0;
            using var reader = new StreamReader(stream, encoding, detectEncodingFromByteOrderMarks: true, bufferSize: -1, leaveOpen: true);
            string firstLine = reader.ReadLine() ?? string.Empty;
            // Rewinding again leaves the stream at the start for the next reader.
            if (stream.CanSeek) stream.Position = 0;
            // A header cell matches after trimming spaces and any trailing '#', ignoring case.
            return firstLine
                .Split(Delimiter)
                .Any(h => h.Trim().TrimEnd('#').Equals("Alle Teilnehmerinnen des Arztes", StringComparison.OrdinalIgnoreCase));
        }

        // stripGroupedTerminator: for files detected as the grouped doctors variant only — its trailing
        // '#' record terminator is removed before parsing. The generic (ungrouped) parsing path is unaffected;
        // '#' is just ordinary field content there.
        public static RawCsvDocument Parse(Stream stream, Encoding encoding, bool stripGroupedTerminator = false)
        {
            if (stream.CanSeek) stream.Position = 0;
            string text;
            using (var reader = new StreamReader(stream, encoding, detectEncodingFromByteOrderMarks: true, bufferSize: -1, leaveOpen: true))
                text = reader.ReadToEnd();

            List<string[]> records;
            if (stripGroupedTerminator)
            {
                // Drops a '#' just before each line break but keeps the break, so "a;b#\r\n"
                // becomes "a;b\r\n".
                text = Regex.Replace(text, "#(\r?\n)", "$1");
                // A final record without a line break may still end in '#'.
                if (text.EndsWith("#", StringComparison.Ordinal)) text = text[..^1];
                records = ParseQuoteAware(text);
            }
            else
            {
                // The plain path has no quote handling, so a ';' inside quotes still splits the
                // field. Empty lines are dropped.
                records = SplitLines(text).Select(line => line.Split(Delimiter)).ToList();
            }

            // Each record goes through MergeSplitEntities with the same delimiter before header
            // and rows are taken.
            for (int i = 0; i < records.Count; i++)
                records[i] = CsvNumericEntity.MergeSplitEntities(records[i], Delimiter);

            // The first record is the header, and with no records both header and rows are empty.
            string[] header = records.Count > 0 ? records[0] : Array.Empty<string>();
            List<string[]> rows = records.Count > 1 ? records.GetRange(1, records.Count - 1) : new List<string[]>();
            // Records may differ in length, so width is the longest record. Example: a 3-field
            // header and a 5-field row give 5.
            int max = header.Length;
            foreach (string[] r in rows) if (r.Length > max) max = r.Length;
            return new RawCsvDocument { Header = header, Rows = rows, MaxColumnCount = max, Encoding = encoding };
        }

        /// <summary>
        /// Fields are joined as they are, with no quoting or escaping, and every line, the last
        /// included, ends in CRLF.
        /// </summary>
        public static string Serialize(IReadOnlyList<string> header, IEnumerable<IReadOnlyList<string>> rows)
        {
            var sb = new StringBuilder();
            sb.Append(string.Join(Delimiter, header));
            sb.Append("\r\n");
            foreach (IReadOnlyList<string> row in rows)
            {
                sb.Append(string.Join(Delimiter, row));
                sb.Append("\r\n");
            }
            return sb.ToString();
        }

        public static byte[] GetBytes(string csv, Encoding encoding) => encoding.GetBytes(csv);

        private static IEnumerable<string> SplitLines(string text)
        {
            foreach (string line in text.Split('\n'))
            {
                // Splitting on '\n' and removing one trailing '\r' handles both LF and CRLF
                // endings.
                string cleaned = line.EndsWith("\r", StringComparison.Ordinal) ? line[..^1] : line;
                // Empty lines are skipped, so blank lines never become rows.
                if (cleaned.Length > 0) yield return cleaned;
            }
        }

        // Quote-aware record/field tokenizer: tracks a single quote-state so ';' and newlines inside quoted
        // fields are data, not separators. Quotes are kept in the field content.
        private static List<string[]> ParseQuoteAware(string text)
        {
            var rows = new List<string[]>();
            var fields = new List<string>();
            var sb = new StringBuilder();

            void EndField() { fields.Add(sb.ToString()); sb.Clear(); }
            void EndRecord()
            {
                EndField();
                // A record that is a single empty field, such as a blank line, is discarded. A
                // line of just ';' still yields two empty fields.
                if (!(fields.Count == 1 && fields[0].Length == 0)) rows.Add(fields.ToArray());
                fields.Clear();
            }

            bool inQuotes = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    // A quote toggles the state and is kept. A doubled quote toggles twice and
                    // leaves the state unchanged.
                    case '"':
                        inQuotes = !inQuotes;
                        sb.Append(c);
                        break;
                    case Delimiter when !inQuotes:
                        EndField();
                        break;
                    // Carriage returns outside quotes are dropped so CRLF ends a record like LF.
                    // Inside quotes they are kept.
                    case '\r' when !inQuotes:
                        break;
                    case '\n' when !inQuotes:
                        EndRecord();
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }

            // Flushes the last record when the text lacks a final newline, since a trailing
            // newline has already ended it.
            if (sb.Length > 0 || fields.Count > 0) EndRecord();
            return rows;
        }
    }
}
