using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocIO = Syncfusion.DocIO;
using DocIODLS = Syncfusion.DocIO.DLS;
using DocIOGraphics = Syncfusion.Drawing;
using ObbeVia.Interfaces;

namespace ObbeVia.BL.Common;

/// <summary>
/// Erkennung und Entfernung der Separator-Textfelder.
///
/// Der Separator ist ein Textfeld mit dem Marker <see cref="Marker"/>.
/// </summary>
public static partial class EPostSeparator
{
    /// <summary>
    /// Marker-Text, an dem die Separator-Textfelder erkannt werden.
    /// </summary>
    public const string Marker = "[[NeuerBrief]]";

    /// <summary>
    /// Findet alle Separator-Textfelder im gegebenen Textkoerper.
    /// </summary>
    internal static List<Hit> Find(DocIODLS.WTextBody body)
    {
        return Find(body, Marker);
    }

    internal readonly record struct Hit(DocIODLS.WParagraph Host, DocIODLS.ParagraphItem Box);

    /// <summary>
    /// Findet alle Textfelder und Shapes im gegebenen Textkoerper, deren Text
    /// (ohne Leerraum) den Marker enthaelt.
    /// </summary>
    /// <remarks>
    /// Die Treffer enthalten sowohl den Absatz als auch das Element darin.
    /// </remarks>
    internal static List<Hit> Find(DocIODLS.WTextBody? body, string? marker)
    {
        var hits = new List<Hit>();
        if (body == null || string.IsNullOrEmpty(marker))
        {
            return hits;
        }

        // Whitespace is stripped from the needle and from the box text alike, so a marker split by
        // line breaks or spaces inside the box is still recognised.
        var stripped = StripWhitespace(marker);
        var paragraphs = TextBodyWalker.CollectParagraphs(body);

        foreach (var paragraph in paragraphs)
        {
            // The items are copied into a list first, so the paragraph can be changed later
            // without disturbing this enumeration.
            var items = paragraph.ChildEntities.OfType<DocIODLS.ParagraphItem>().ToList();
            foreach (var item in items)
            {
                // A plain substring test: a box whose text merely contains the marker among other
                // text is a hit as well.
                if (ContainsText(item, stripped))
                {
                    hits.Add(new Hit(paragraph, item));
                }
            }
        }

        return hits;
    }

    /// <summary>
    /// Entfernt die gefundenen Elemente aus ihren Absaetzen und gibt die Anzahl
    /// der entfernten Elemente zurueck.
    /// </summary>
    internal static int Remove(IEnumerable<Hit> hits)
    {
        int removed = 0;
        // Hits are grouped by paragraph so that each paragraph is scanned only once.
        var groups = hits.GroupBy(hit => hit.Host);
        foreach (var group in groups)
        {
            var paragraph = group.Key;
            // Hits are matched by object reference; items already gone from the paragraph are not
            // counted.
            var targets = new HashSet<DocIODLS.Entity>(group.Select(hit => hit.Box));

            // Removal runs backwards so that earlier indices stay valid after RemoveAt.
            for (int i = paragraph.ChildEntities.Count - 1; i >= 0; i--)
            {
                if (targets.Contains(paragraph.ChildEntities[i]))
                {
                    paragraph.ChildEntities.RemoveAt(i);
                    removed++;
                }
            }
        }

        return removed;
    }

    /// <summary>
    /// Stellt fest, ob das DOCX Separator-Textfelder enthaelt. Leere oder nicht
    /// lesbare Dokumente gelten als ohne Marker.
    /// </summary>
    public static bool ContainsMarker(byte[]? docx)
    {
        if (docx == null || docx.Length == 0)
        {
            return false;
        }

        // Any exception while opening the document, such as invalid data, is reported as "no
        // marker" rather than passed on to the caller.
        try
        {
            using var stream = new MemoryStream(docx);
            using var doc = new DocIO.DLS.WordDocument(stream, DocIO.FormatType.Docx);
            return HasMarker(doc);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Stellt fest, ob ein Abschnitt des Dokuments ein Separator-Textfeld enthaelt.
    /// </summary>
    public static bool HasMarker(DocIODLS.WordDocument doc)
    {
        return doc.Sections.Cast<DocIODLS.WSection>().Any(section => Find(section.Body).Count > 0);
    }

    /// <summary>
    /// Fasst die Briefe je Arzt zu einer Sendung zusammen: in allen Briefen eines Arztes ausser dem
    /// ersten werden die Separator-Textfelder entfernt. <paramref name="lettersPerDoctor"/> gibt die
    /// Briefanzahl je Arzt in Dokumentreihenfolge an, jeder Brief belegt
    /// <paramref name="sectionsPerLetter"/> Abschnitte. Passt die Aufteilung nicht zum Dokument,
    /// bleibt es unveraendert.
    /// </summary>
    public static void RemoveRepeatedSeparators(DocIODLS.WordDocument doc, IReadOnlyList<int>? lettersPerDoctor, int sectionsPerLetter, ILogService? logger)
    {
        if (lettersPerDoctor == null || lettersPerDoctor.Count == 0)
        {
            return;
        }

        int expectedSections = lettersPerDoctor.Sum() * sectionsPerLetter;
        if (sectionsPerLetter <= 0 || expectedSections != doc.Sections.Count)
        {
            Warn(logger, $"Das Dokument hat {doc.Sections.Count} Abschnitte, erwartet wurden {expectedSections}.");
            return;
        }

        int letter = 0;
        foreach (int letters in lettersPerDoctor)
        {
            for (int i = 1; i < letters; i++)
            {
                for (int s = 0; s < sectionsPerLetter; s++)
                {
                    Remove(Find(doc.Sections[(letter + i) * sectionsPerLetter + s].Body));
                }
            }
            letter += letters;
        }
    }

    private static void Warn(ILogService? logger, string reason)
    {
        if (logger != null)
        {
            logger.Log(MMLogLevel.Warning, "E-Post: Briefe wurden NICHT zu einer Sendung je Empfänger zusammengefasst. " + reason, null);
        }
    }

    // ----- Erkennung ----------------------------------------------------

    private static bool ContainsText(DocIODLS.ParagraphItem item, string needle)
    {
        // Only text boxes and shapes carry a text body; every other item never counts as a hit.
        var body = item switch
        {
            DocIODLS.WTextBox textBox => textBox.TextBoxBody,
            DocIODLS.Shape shape => shape.TextBody,
            _ => null
        };

        if (body == null)
        {
            return false;
        }

        var sb = new StringBuilder();
        foreach (var paragraph in TextBodyWalker.CollectParagraphs(body))
        {
            // Paragraph texts are joined without a separator; that is harmless because all
            // whitespace is removed afterwards anyway.
            sb.Append(paragraph.Text ?? string.Empty);
        }

        return StripWhitespace(sb.ToString()).Contains(needle, StringComparison.Ordinal);
    }

    private static string StripWhitespace(string text)
    {
        var sb = new StringBuilder(text.Length);
        foreach (var c in text)
        {
            // The no-break space is also listed explicitly as whitespace to be removed.
            if (!char.IsWhiteSpace(c) && c != '\u00A0')
            {
                sb.Append(c);
            }
        }

        return sb.ToString();
    }
}
