using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace ObbeVia.Shared.Services
{
    /// <summary>
    /// Manipulates MERGEFIELD fields inside a .docx package without rewriting
    /// the rest of the document.
    /// 
    /// A Word merge field is stored in one of two equivalent ways:
    /// <list type="bullet">
    /// <item>a <c>&lt;w:fldSimple w:instr="MERGEFIELD Name"&gt;</c> element with the
    ///       cached merged text as its children, or</item>
    /// <item>a complex field: a <c>fldChar begin</c>, an
    ///       <c>instrText</c> instruction, a <c>fldChar separate</c>, the cached
    ///       merged text, and a <c>fldChar end</c>.</item>
    /// </list>
    /// Both forms are handled. Only the field's name is replaced, in the
    /// instruction and in its cached result text - all other content of the
    /// part is left untouched.
    /// </summary>
    public static class DocxMergeFields
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// Matches the MERGEFIELD keyword and, optionally, a quoted field name
        /// containing spaces.
        /// </summary>
        private static readonly Regex MergeFieldRegex = new Regex(
            @"(?<pre>MERGEFIELD\s+)(?:""(?<quoted>[^""]*)""|(?<name>[^\s\\""]+))",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Body parts of the package: the document itself plus any headers,
        /// footers and notes. Nothing else (styles, settings, rels, media) can
        /// contain document fields.
        /// </summary>
        private static readonly Regex BodyPartRegex = new Regex(
            @"^word/(document\d*|header\d+|footer\d+|footnotes|endnotes)\.xml$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Unique MERGEFIELD names in document order, duplicates removed. An empty
        /// list when the bytes are not a readable .docx package.
        /// </summary>
        public static IReadOnlyList<string> GetFieldNames(byte[] docx)
        {
            // Names go into a list in document order and duplicates are removed only at the end,
            // so the first occurrence of each name fixes its position.
            var names = new List<string>();
            if (docx is null || docx.Length == 0)
            {
                return names;
            }

            // Any failure counts as "no fields": a corrupt zip, a truncated entry or malformed XML
            // in any one body part. Names already collected from earlier parts are then still
            // returned.
            try
            {
                using var stream = new MemoryStream(docx, writable: false);
                using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
                foreach (var entry in archive.Entries)
                {
                    if (!BodyPartRegex.IsMatch(entry.FullName))
                    {
                        continue;
                    }

                    using var part = entry.Open();
                    // Whitespace is preserved so text runs keep their spaces when the part is
                    // read. This only matters when the same loader is used before a part is
                    // written back.
                    var document = XDocument.Load(part, LoadOptions.PreserveWhitespace);
                    ProcessPart(document, renames: null, names);
                }
            }
            catch (Exception)
            {
                // Not a readable package: caller treats that as "no fields".
            }

            // The comparison is ordinal, so "Name" and "name" are listed as two different fields.
            return names.Distinct(StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// Renames merge fields inside a .docx package.
        /// Returns null when there is nothing to rename or to fix up.
        /// </summary>
        public static byte[] RenameFields(byte[] docx, IReadOnlyDictionary<string, string> renames)
        {
            // A null renames map throws here rather than returning null; only an empty map counts
            // as nothing to do.
            if (docx is null || docx.Length == 0 || renames.Count == 0)
            {
                return null;
            }

            // Only parts that were actually edited are kept, keyed by entry name. Rewrite swaps
            // these in and copies every other entry unchanged.
            var changedParts = new Dictionary<string, byte[]>(StringComparer.Ordinal);

            using (var stream = new MemoryStream(docx, writable: false))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    if (!BodyPartRegex.IsMatch(entry.FullName))
                    {
                        continue;
                    }

                    XDocument document;
                    using (var part = entry.Open())
                    {
                        document = XDocument.Load(part, LoadOptions.PreserveWhitespace);
                    }

                    // The names sink is null here, so this pass only renames and lists nothing.
                    if (ProcessPart(document, renames, names: null))
                    {
                        changedParts[entry.FullName] = ToBytes(document);
                    }
                }
            }

            // When no field matched a rename key, the caller gets null instead of an identical
            // copy of the package.
            if (changedParts.Count == 0)
            {
                return null;
            }

            return Rewrite(docx, changedParts);
        }

        // ------------------------------------------------------------------
        // Part walking
        // ------------------------------------------------------------------

        /// <summary>
        /// Walks every descendant element of the part in document order. Handles
        /// both field forms: <c>fldSimple</c> elements outright, and complex
        /// fields by accumulating the run of <c>instrText</c> elements up to the
        /// next <c>fldChar</c>, then renaming the <c>w:t</c> result elements
        /// before the matching <c>end</c>.
        /// 
        /// Field names are collected only when <paramref name="names"/> is
        /// provided, so listing and renaming share a single implementation.
        /// </summary>
        /// <param name="part">The XML part (document.xml, headerN.xml, footerN.xml, footnotes.xml...).</param>
        /// <param name="renames">Old name -> new name. Null to only list fields.</param>
        /// <param name="names">Sink for field names (when listing). Null when renaming.</param>
        /// <returns>True if the part was modified.</returns>
        private static bool ProcessPart(XDocument part, IReadOnlyDictionary<string, string> renames, List<string> names)
        {
            if (part.Root is null)
            {
                return false;
            }

            var modified = false;

            // Complex-field state
            var instruction = new List<XElement>();   // w:instrText elements of the current instruction
            // These hold the old and new names from the instruction just flushed. Every w:t seen
            // until the matching end fldChar is then treated as that field's cached result.
            string currentOldName = null;             // old field name of the active renamed field
            string currentNewName = null;             // new field name of the active renamed field

            // Descendants() walks the tree depth-first in document order. That is why instrText,
            // fldChar and w:t elements of one complex field arrive in sequence even across runs
            // and paragraphs.
            foreach (var element in part.Root.Descendants())
            {
                if (element.Name == W + "fldSimple")
                {
                    var instr = element.Attribute(W + "instr");
                    if (instr is not null)
                    {
                        var oldName = ReadFieldName(instr.Value);
                        if (oldName is not null)
                        {
                            // A name is listed whether or not it gets renamed.
                            names?.Add(oldName);

                            if (renames is not null && renames.TryGetValue(oldName, out var newName))
                            {
                                instr.Value = ReplaceFieldName(instr.Value, newName);

                                // The cached merged text carries the same name as
                                // text runs inside this element.
                                foreach (var text in element.Descendants(W + "t"))
                                {
                                    ReplaceResultText(text, oldName, newName);
                                }

                                modified = true;
                            }
                        }
                    }
                }
                else if (element.Name == W + "fldChar")
                {
                    // Any field character ends a pending instruction: flush it
                    // before the text that follows, which is this field's
                    // cached result.
                    if (FlushInstruction(instruction, renames, names, out var flushedOld, out var flushedNew))
                    {
                        modified = true;
                        currentOldName = flushedOld;
                        currentNewName = flushedNew;
                    }

                    // The buffer is cleared after every fldChar, so instrText from a nested or
                    // later field is never merged with this one.
                    instruction.Clear();

                    // Tracking stops only at "end". Any w:t between separate and end, including
                    // one in a nested field's result, gets the replacement.
                    if ((string)element.Attribute(W + "fldCharType") == "end")
                    {
                        currentOldName = null;
                        currentNewName = null;
                    }
                }
                else if (element.Name == W + "instrText")
                {
                    instruction.Add(element);
                }
                else if (element.Name == W + "t" && currentOldName is not null)
                {
                    // Result text of a complex merge field, between the field's
                    // instruction and its end fldChar.
                    ReplaceResultText(element, currentOldName, currentNewName);
                }
            }

            // End of part: an instruction with no following fldChar (a malformed
            // part) must not drop the rename.
            if (FlushInstruction(instruction, renames, names, out _, out _))
            {
                modified = true;
            }

            return modified;
        }

        /// <summary>
        /// Consumes the element buffer as one complete field instruction:
        /// lists the field name, and renames it when mapped.
        /// A rename rewrites the first instrText in place and blanks the rest so
        /// the instruction is read once. The blanked elements stay in the file.
        /// </summary>
        private static bool FlushInstruction(
            List<XElement> instruction,
            IReadOnlyDictionary<string, string> renames,
            List<string> names,
            out string oldName,
            out string newName)
        {
            oldName = null;
            newName = null;

            if (instruction.Count == 0)
            {
                return false;
            }

            // Word may split one instruction across several instrText runs, for example
            // "MERGEFIELD Na" and "me". Joining them first lets the regex see the whole name.
            var combined = string.Concat(instruction.Select(e => e.Value));
            var field = ReadFieldName(combined);
            if (field is null)
            {
                return false;
            }

            names?.Add(field);

            if (renames is null || !renames.TryGetValue(field, out var target))
            {
                return false;
            }

            // The rebuilt instruction goes into the first element. Its leading and trailing spaces
            // need xml:space="preserve", or Word may trim them.
            instruction[0].Value = ReplaceFieldName(combined, target);
            instruction[0].SetAttributeValue(XNamespace.Xml + "space", "preserve");

            for (int i = 1; i < instruction.Count; i++)
            {
                // Leftover fragments are emptied rather than removed, so the run structure and
                // their formatting stay in place.
                instruction[i].Value = string.Empty;
            }

            oldName = field;
            newName = target;
            return true;
        }

        /// <summary>
        /// The name portion of a MERGEFIELD instruction - everything between the
        /// keyword and the first switch (<c>\*</c>, <c>\h</c>, etc). The name may
        /// be quoted and contain spaces.
        /// </summary>
        private static string ReadFieldName(string instruction)
        {
            // Only the first MERGEFIELD in the instruction is considered. A quoted name takes
            // priority, and an unquoted name stops at whitespace, a backslash or a quote.
            var match = MergeFieldRegex.Match(instruction);
            if (!match.Success)
            {
                return null;
            }

            return match.Groups["quoted"].Success
                ? match.Groups["quoted"].Value
                : match.Groups["name"].Value;
        }

        /// <summary>
        /// Replaces only the field name in a MERGEFIELD instruction, preserving
        /// switches and formatting instructions such as
        /// <c>@ "dd.MM.yyyy"</c> and <c>\* MERGEFORMAT</c>.
        /// </summary>
        private static string ReplaceFieldName(string instruction, string newName)
        {
            // The count of 1 limits the replacement to the first match. The new name is quoted
            // when it contains whitespace, so Word reads it as one name.
            var written = newName.Any(char.IsWhiteSpace) ? "\"" + newName + "\"" : newName;
            return MergeFieldRegex.Replace(
                instruction,
                m => m.Groups["pre"].Value + written,
                1);
        }

        /// <summary>
        /// Replaces every occurrence of the old name in a cached result text
        /// element with the new name.
        /// </summary>
        private static void ReplaceResultText(XElement text, string oldName, string newName)
        {
            // The replacement is a plain substring replace. For example, old "Ort" and new "Stadt"
            // turn "«Ort»" into "«Stadt»", but "Orte" would become "Stadte".
            if (!text.Value.Contains(oldName, StringComparison.Ordinal))
            {
                return;
            }

            text.Value = text.Value.Replace(oldName, newName, StringComparison.Ordinal);
        }

        /// <summary>
        /// Serialises a part as UTF-8 without BOM, with an XML declaration and
        /// no extra whitespace.
        /// </summary>
        private static byte[] ToBytes(XDocument part)
        {
            var settings = new XmlWriterSettings
            {
                Encoding = new System.Text.UTF8Encoding(false), // no BOM
                Indent = false,
                OmitXmlDeclaration = false
            };

            using var ms = new MemoryStream();
            using (var writer = XmlWriter.Create(ms, settings))
            {
                part.Save(writer);
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Rewrites the package with only the changed parts replaced. Parts, their
        /// order and timestamps are carried over from the original; every entry
        /// is recompressed, and only the edited parts go through the XML
        /// serialiser.
        /// </summary>
        private static byte[] Rewrite(byte[] docx, IReadOnlyDictionary<string, byte[]> changedParts)
        {
            using var source = new MemoryStream(docx, writable: false);
            using var archive = new ZipArchive(source, ZipArchiveMode.Read);

            using var output = new MemoryStream();
            // leaveOpen keeps the output stream usable after the archive is disposed. Disposing
            // the archive writes the central directory, which must happen before ToArray.
            using (var target = new ZipArchive(output, ZipArchiveMode.Create, leaveOpen: true))
            {
                foreach (var entry in archive.Entries)
                {
                    var destination = target.CreateEntry(entry.FullName, CompressionLevel.Optimal);
                    // Keeping the original timestamps means unchanged parts look untouched.
                    destination.LastWriteTime = entry.LastWriteTime;

                    // Each entry stream must be disposed before the next CreateEntry, because
                    // Create mode allows only one open entry at a time.
                    using var entryStream = destination.Open();
                    if (changedParts.TryGetValue(entry.FullName, out var data))
                    {
                        entryStream.Write(data, 0, data.Length);
                    }
                    else
                    {
                        using var input = entry.Open();
                        input.CopyTo(entryStream);
                    }
                }
            }

            return output.ToArray();
        }
    }
}
