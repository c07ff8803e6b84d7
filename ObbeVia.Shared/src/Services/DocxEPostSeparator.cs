using System.Text;
using System.Xml.Linq;

namespace ObbeVia.Shared.Services;

/// <summary>
/// Erkennt die sichtbare ePost-Trennmarke <c>[[NeuerBrief]]</c> in einem .docx.
/// <para>
/// Die Marke liegt als gewöhnlicher Fließtext im Absatz; es wird bewusst nicht auf
/// XML-Strukturen geprüft, weil Word/LibreOffice beim Speichern die Laufeinteilung
/// umschreiben können (Run-Split innerhalb der Marke). Deshalb werden die
/// <c>w:t</c>-Texte jedes XML-Parts unter <c>word/</c> zusammengesetzt und auf den
/// Whitespace-/<c>&#160;</c>-bereinigten Marker geprüft.
/// </para>
/// <para>
/// Fehler beim Lesen (korruptes Archiv, unlesbarer Part) führen zu <c>false</c>.
/// </para>
/// </summary>
public static class DocxEPostSeparator
{
    private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

    /// <summary>
    /// <c>true</c>, wenn das .docx die ePost-Trennmarke enthält.
    /// </summary>
    public static bool Contains(byte[]? docx)
    {
        if (docx is null || docx.Length == 0)
        {
            return false;
        }

        // The needle gets the same stripping as the document text, so "[[Neuer Brief]]" with a
        // space or non-breaking space still matches.
        var needle = StripWhitespace("[[NeuerBrief]]");

        try
        {
            using var ms = new MemoryStream(docx, writable: false);
            using var archive = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Read);
            foreach (var entry in archive.Entries)
            {
                // Only XML parts under word/ are scanned; relationship parts are skipped because
                // they hold no w:t text.
                if (!entry.FullName.StartsWith("word/", StringComparison.OrdinalIgnoreCase)
                    || !entry.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)
                    || entry.FullName.Contains("/_rels/", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (ContainsInPart(archive, entry.FullName, needle))
                {
                    return true;
                }
            }
        }
        catch (Exception)
        {
            return false;
        }

        return false;
    }

    private static bool ContainsInPart(System.IO.Compression.ZipArchive archive, string partName, string needle)
    {
        var entry = archive.GetEntry(partName);
        if (entry is null)
        {
            return false;
        }

        XDocument doc;
        using (var stream = entry.Open())
        {
            doc = XDocument.Load(stream);
        }

        // Die Trennmarke ist gewöhnlicher Fließtext. Daher werden alle w:t-Texte des Parts
        // aneinandergehängt, statt einzelne Runs zu prüfen. So übersteht die Prüfung einen
        // Run-Split innerhalb der Marke.
        var joined = new StringBuilder();
        // Texts are joined without separators, even across paragraphs, so a mark split over two
        // paragraphs also matches.
        foreach (var textElement in doc.Descendants(W + "t"))
        {
            joined.Append(textElement.Value);
        }

        return StripWhitespace(joined.ToString()).Contains(needle, StringComparison.Ordinal);
    }

    /// <summary>
    /// Entfernt alle Zeichen, die als Whitespace zählen (Zeilenumbruch, Tab,
    /// normale Leerzeichen) sowie das non-breaking <c>&#160;</c> (U+00A0).
    /// </summary>
    private static string StripWhitespace(string text)
    {
        var sb = new StringBuilder(text.Length);
        foreach (var c in text)
        {
            if (!char.IsWhiteSpace(c) && c != '\u00A0')
            {
                sb.Append(c);
            }
        }

        return sb.ToString();
    }
}
