/*
 * Detects numeric HTML character references such as &#65; or &#x41; in CSV fields. It also repairs
 * references that were cut in two when a line was split on the delimiter, because the delimiter is
 * also the character that closes a reference.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ObbeVia.BO.Common
{
    public static class CsvNumericEntity
    {
        public const string Pattern = @"&#(?:\d+|x[0-9A-Fa-f]+);";
        private const string TrailingPattern = @"&#(?:\d+|x[0-9A-Fa-f]+)$";

        public static bool Contains(string value) =>
            !string.IsNullOrEmpty(value) && Regex.IsMatch(value, Pattern);

        /// <summary>
        /// Joins a field that ends in an unfinished reference with the next field and the
        /// delimiter, and repeats while the result still ends that way. Example: ["x&amp;#65", "y",
        /// "z"] gives ["x&amp;#65;y", "z"]. A last field ending that way stays as is, and empty
        /// input gives an empty array.
        /// </summary>
        public static string[] MergeSplitEntities(IReadOnlyList<string> fields, char delimiter = ';')
        {
            if (fields.Count == 0)
            {
                return new string[0];
            }

            var merged = new List<string>(fields.Count);
            for (var read = 0; read < fields.Count; read++)
            {
                var field = fields[read];
                while (read + 1 < fields.Count && Regex.IsMatch(field, TrailingPattern))
                {
                    field = field + delimiter + fields[read + 1];
                    read++;
                }

                merged.Add(field);
            }

            return merged.ToArray();
        }
    }
}
