/*
 * Reads a .docx byte array as a ZIP archive and pulls font information out of it in two ways.
 * GetFontNames scans every XML part under word/ for names in font-table entries, run font
 * attributes and theme fonts. GetEmbeddedFontSources joins fontTable.xml with its relationships
 * part to find embedded font files, XOR-decodes their first 32 bytes with each font's fontKey, and
 * passes the bytes to FontCatalog.BuildCssSource. GetFontNamesFromSfdt collects names from SFDT
 * text with a regular expression. All three use AddName, so names are trimmed, filtered and
 * deduplicated the same way; invalid ZIP data or XML yields empty or partial results.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ObbeVia.Shared.Services;

/// <summary>
/// Liest aus einem Vorlage-/Dokument-.docx die vom Autor verwendeten Schriftfamilien sowie die
/// eingebetteten Schriften.
/// <para>
/// Quellen: <c>word/fontTable.xml</c> (Schriftfamilien und, falls vorhanden, eingebettete
/// Schriften samt Schlüsselung aus <c>fontKey</c>) sowie die <c>w:rFonts</c>-Attribute und
/// Theme-Schriften aller XML-Parts unter <c>word/</c>. Die Zugriffe sind tolerant:
/// unlesbare Dateien liefern eine leere Liste.
/// </para>
/// </summary>
public static class DocxFontReader
{
    /// <summary>
    /// Fixed part paths: the font table and the relationships part that maps its r:id values to
    /// font files.
    /// </summary>
    private const string FontTablePart = "word/fontTable.xml";
    private const string FontTableRelsPart = "word/_rels/fontTable.xml.rels";

    private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
    private static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
    private static readonly XNamespace A = "http://schemas.openxmlformats.org/drawingml/2006/main";
    private static readonly XNamespace Rels = "http://schemas.openxmlformats.org/package/2006/relationships";

    /// <summary>
    /// Sammelt die Schriftnamen aus allen XML-Parts unter <c>word/</c>: <c>w:font</c>-Einträge,
    /// <c>w:rFonts</c>-Attribute (<c>w:ascii</c>, <c>w:hAnsi</c>, <c>w:cs</c>, <c>w:eastAsia</c>)
    /// und Theme-Schriften (<c>a:latin</c>, <c>a:cs</c>). Namen, die mit <c>@</c> oder <c>+</c>
    /// beginnen, werden ignoriert.
    /// </summary>
    public static IReadOnlyCollection<string> GetFontNames(byte[]? docx)
    {
        // Case-insensitive set, so "Arial" and "arial" from different parts count once.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (docx == null || docx.Length == 0)
        {
            return names;
        }

        // Only InvalidDataException is caught here; unparsable XML parts are already turned into
        // null by ReadXml and skipped.
        try
        {
            using var ms = new MemoryStream(docx, writable: false);
            using var archive = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Read);
            foreach (var entry in archive.Entries)
            {
                // Same filter as in DocxEPostSeparator: only .xml parts under word/, and none
                // inside a _rels folder, so relationship files are not searched for fonts.
                if (!entry.FullName.StartsWith("word/", StringComparison.OrdinalIgnoreCase)
                    || !entry.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)
                    || entry.FullName.Contains("/_rels/", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // A missing or malformed part returns null and is skipped, so one bad part does
                // not discard names found in others.
                var doc = ReadXml(archive, entry.FullName);
                if (doc == null)
                {
                    continue;
                }

                // Walks every element of the part, so font entries, rFonts and theme fonts are
                // found at any nesting depth.
                foreach (var element in doc.Descendants())
                {
                    if (element.Name == W + "font")
                    {
                        AddName(names, (string?)element.Attribute(W + "name"));
                    }
                    else if (element.Name == W + "rFonts")
                    {
                        AddName(names, (string?)element.Attribute(W + "ascii"));
                        AddName(names, (string?)element.Attribute(W + "hAnsi"));
                        AddName(names, (string?)element.Attribute(W + "cs"));
                        AddName(names, (string?)element.Attribute(W + "eastAsia"));
                    }
                    else if (element.Name == A + "latin" || element.Name == A + "cs")
                    {
                        // Theme-Schriften (DrawingML) stehen im Attribut "typeface".
                        AddName(names, (string?)element.Attribute("typeface"));
                    }
                }
            }
        }
        catch (InvalidDataException)
        {
            // Kein gültiges ZIP: die bis dahin gesammelten Namen werden geliefert.
        }

        return names;
    }

    /// <summary>
    /// Liefert die eingebetteten Schriften aus <c>word/fontTable.xml</c> als CSS-Quelle je
    /// Schriftname. Die Schriftdaten werden mit dem <c>fontKey</c> entschlüsselt; Schriften,
    /// bei denen das nicht gelingt, fehlen im Ergebnis.
    /// </summary>
    public static IReadOnlyDictionary<string, string> GetEmbeddedFontSources(byte[]? docx)
    {
        // Keyed case-insensitively by the trimmed font name; a later font with the same name
        // overwrites an earlier one.
        var sources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (docx == null || docx.Length == 0)
        {
            return sources;
        }

        try
        {
            using var ms = new MemoryStream(docx, writable: false);
            using var archive = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Read);

            // Without a font table or without any relationships nothing can be resolved, so both
            // cases return the empty dictionary early.
            var fontTable = ReadXml(archive, FontTablePart);
            if (fontTable == null)
            {
                return sources;
            }

            // Maps relationship Id to a full archive path (see ReadRelations), which is then
            // looked up with GetEntry.
            var relations = ReadRelations(archive);
            if (relations.Count == 0)
            {
                return sources;
            }

            foreach (var font in fontTable.Descendants(W + "font"))
            {
                var name = (string?)font.Attribute(W + "name");
                if (string.IsNullOrWhiteSpace(name))
                {
                    continue;
                }

                // Prefers the regular face; otherwise takes the first child whose local name
                // starts with "embed", e.g. a bold or italic face if only that one is embedded.
                var embed = font.Element(W + "embedRegular")
                    ?? font.Elements().FirstOrDefault(e => e.Name.LocalName.StartsWith("embed", StringComparison.Ordinal));
                if (embed == null)
                {
                    continue;
                }

                var relationId = (string?)embed.Attribute(R + "id");
                var fontKey = (string?)embed.Attribute(W + "fontKey");
                // A font is skipped unless its embed element has both r:id and w:fontKey and the
                // id exists in the relationships part.
                if (relationId == null || fontKey == null || !relations.TryGetValue(relationId, out var target))
                {
                    continue;
                }

                var fontEntry = archive.GetEntry(target);
                if (fontEntry == null)
                {
                    continue;
                }

                var data = ReadEntry(fontEntry);
                if (TryDeobfuscate(data, fontKey))
                {
                    sources[name.Trim()] = FontCatalog.BuildCssSource(data, false);
                }
            }
        }
        catch (InvalidDataException)
        {
            // Kein gültiges ZIP: die bis dahin gesammelten Schriften werden geliefert.
        }

        return sources;
    }

    /// <summary>
    /// Sammelt die Schriftnamen aus den <c>fontFamily*</c>-Eigenschaften eines SFDT-Dokuments.
    /// </summary>
    public static IReadOnlyCollection<string> GetFontNamesFromSfdt(string? sfdt)
    {
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (string.IsNullOrEmpty(sfdt))
        {
            return names;
        }

        // Group 1 is the quoted value; for "fontFamilyAscii":"Calibri" it yields Calibri.
        foreach (Match match in SfdtFontRegex.Matches(sfdt))
        {
            AddName(names, match.Groups[1].Value);
        }

        return names;
    }

    /// <summary>
    /// Matches fontFamily and its Ascii, Bidi, FarEast and NonFarEast variants; values containing a
    /// quote or backslash do not match and are left out.
    /// </summary>
    private static readonly Regex SfdtFontRegex = new(@"""fontFamily(?:Ascii|Bidi|FarEast|NonFarEast)?""\s*:\s*""([^""\\]+)""", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    private static void AddName(HashSet<string> names, string? name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return;
        }

        // Trimming happens before the prefix check, so " @Name" is rejected just like "@Name".
        name = name.Trim();
        if (name.StartsWith('@') || name.StartsWith('+'))
        {
            return;
        }

        names.Add(name);
    }

    private static XDocument? ReadXml(System.IO.Compression.ZipArchive archive, string partName)
    {
        var entry = archive.GetEntry(partName);
        if (entry == null)
        {
            return null;
        }

        // Only XmlException is mapped to null; a missing entry is handled above by returning null.
        try
        {
            using var stream = entry.Open();
            return XDocument.Load(stream);
        }
        catch (System.Xml.XmlException)
        {
            return null;
        }
    }

    private static Dictionary<string, string> ReadRelations(System.IO.Compression.ZipArchive archive)
    {
        var relations = new Dictionary<string, string>(StringComparer.Ordinal);
        var doc = ReadXml(archive, FontTableRelsPart);
        if (doc == null)
        {
            return relations;
        }

        foreach (var relationship in doc.Descendants(Rels + "Relationship"))
        {
            var id = (string?)relationship.Attribute("Id");
            var target = (string?)relationship.Attribute("Target");
            if (id != null && !string.IsNullOrWhiteSpace(target))
            {
                // Targets are relative to word/; backslashes become slashes and a leading slash is
                // removed, so "fonts/font1.odttf" or "/fonts/font1.odttf" both become
                // "word/fonts/font1.odttf".
                relations[id] = "word/" + target.Replace('\\', '/').TrimStart('/');
            }
        }

        return relations;
    }

    private static byte[] ReadEntry(System.IO.Compression.ZipArchiveEntry entry)
    {
        using var stream = entry.Open();
        using var ms = new MemoryStream();
        stream.CopyTo(ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Hebt die Verschleierung einer eingebetteten Schrift auf: die ersten 32 Bytes werden mit
    /// dem aus dem <c>fontKey</c> (GUID, Bytes in umgekehrter Reihenfolge) gebildeten Schlüssel
    /// per XOR verknüpft. Die Daten werden dabei direkt verändert.
    /// </summary>
    internal static bool TryDeobfuscate(byte[] data, string fontKey)
    {
        // At least 32 bytes are needed because exactly the first 32 are XORed below.
        if (data.Length < 32)
        {
            return false;
        }

        // Braces and hyphens are removed; a GUID then has 32 hex digits, anything else is
        // rejected.
        var hex = fontKey.Replace("{", string.Empty).Replace("}", string.Empty).Replace("-", string.Empty);
        if (hex.Length != 32)
        {
            return false;
        }

        // Key bytes are taken from the hex string back to front: key[0] comes from hex digits
        // 30–31, key[1] from 28–29, down to key[15] from digits 0–1.
        var key = new byte[16];
        for (var i = 0; i < 16; i++)
        {
            // A non-hex pair makes the whole call fail before any data byte has been changed.
            if (!byte.TryParse(hex.AsSpan(30 - i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out key[i]))
            {
                return false;
            }
        }

        // The 16-byte key is applied twice: bytes 0–15 use key[0]–key[15], and bytes 16–31 reuse
        // the same key, e.g. data[17] is XORed with key[1].
        for (var i = 0; i < 32; i++)
        {
            data[i] ^= key[i % 16];
        }

        return true;
    }
}
