using ObbeVia.BO;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;

namespace ObbeVia.BL.Doctors;

public class ListPdfDocumentManager
{
    private readonly ILogService _logger;
    private readonly IAppState _appState;
    /// <summary>
    /// This is optional. If it is null, the Gewebedichte check queries the database through
    /// HasStoredGewebedichte.
    /// </summary>
    private readonly Func<bool>? _hasStoredGewebedichte;

    /// <summary>Seriendruckfeld für den Gesamtanteil der untersuchten Teilnehmerinnen einer Ärztin.
    /// Wird weder dieses Feld noch das Lesezeichen gefunden, kann die Tabelle nicht eingefügt werden.</summary>
    private const string AllParticipantsFieldName = "Alle_Teilnehmerinnen_des_Arztes";

    /// <summary>DocIO arbeitet intern in Punkten - die Vorgaben in ColumnWidthsCm sind Zentimeter.</summary>
    public const float PointsPerCentimeter = 28.3465f;

    /// <summary>Mindestbreite einer Restspalte - alles andere ist in Word kaum les-/editierbar.</summary>
    private const float MinimumRestColumnWidth = PointsPerCentimeter;

    public ListPdfDocumentManager(ILogService logger, IAppState appState, Func<bool>? hasStoredGewebedichte = null)
    {
        _logger = logger;
        _appState = appState;
        _hasStoredGewebedichte = hasStoredGewebedichte;
    }

    /// <summary>
    /// Setzt die Teilnehmerinnen-Tabelle in ein Arztliste-Dokument ein.
    /// Die Einfügeposition ist entweder als Lesezeichen MMTabellenPosition oder als
    /// Seriendruckfeld Alle_Teilnehmerinnen_des_Arztes markiert. Die Inhalte werden als
    /// Seriendruckfelder angelegt.
    /// </summary>
    public byte[] InsertParticipantTable(byte[] docx)
    {
        if (docx == null || docx.Length == 0)
        {
            // An empty array is rejected the same way as null, because DocIO cannot open it as a
            // document.
            throw new ArgumentException("Es wurde kein Dokument übergeben.", nameof(docx));
        }

        // The variant is decided before the document is opened, so a failing database check does
        // not leave a half-processed document.
        var variant = DetermineVariant();

        using var stream = new MemoryStream(docx);
        using var doc = new WordDocument(stream, FormatType.Docx);

        var bookmark = doc.Bookmarks.FindByName("MMTabellenPosition");
        var placeholder = bookmark == null ? FindAllParticipantsField(doc) : null;
        if (bookmark == null && placeholder == null)
        {
            _logger.Log(MMLogLevel.Error, "Weder Lesezeichen 'MMTabellenPosition' noch " +
                "Seriendruckfeld 'Alle_Teilnehmerinnen_des_Arztes' für die Teilnehmerinnen-Tabelle gefunden", null);
            throw new InvalidOperationException(
                "Die Einfügeposition für die Teilnehmerinnen-Tabelle wurde im Dokument nicht gefunden.");
        }

        // The anchor entity is the bookmark start or the merge field. It decides which run
        // supplies the template font. The paragraph containing it decides where the table is
        // inserted.
        Entity anchorEntity = bookmark != null ? bookmark.BookmarkStart : placeholder!;
        WParagraph anchor = bookmark != null
            ? bookmark.BookmarkStart.OwnerParagraph
            : placeholder!.OwnerParagraph;
        WTextBody anchorBody = anchor.OwnerTextBody;

        var table = CreateParticipantTable(doc, variant);
        ApplyColumnWidths(table, GetOwnerSection(anchor, doc), variant);
        // This must run before RemoveFieldRun below. It reads the font from the merge field's run,
        // and that run is deleted afterwards.
        ApplyDocumentFont(table, GetDocumentFont(anchor, anchorEntity));

        if (bookmark != null)
        {
            // Die Tabelle steht im selben Textkörper direkt hinter dem Absatz mit dem Lesezeichen.
            int anchorIndex = anchorBody.ChildEntities.IndexOf(anchor);
            anchorBody.ChildEntities.Insert(anchorIndex + 1, table);
            // The bookmark is removed only after the table is in place. Its start was needed as
            // the anchor until then.
            doc.Bookmarks.Remove(bookmark);
        }
        else
        {
            // The field run is removed before IsParagraphEmpty is checked, so a paragraph that
            // held only the field counts as empty. RemoveFieldRun changes only the paragraph's
            // children, so the paragraph's index in the body stays valid.
            RemoveFieldRun(placeholder!);
            int anchorIndex = anchorBody.ChildEntities.IndexOf(anchor);
            if (IsParagraphEmpty(anchor))
            {
                // Das Seriendruckfeld stand in einem eigenen Absatz - der Absatz wird durch
                // die Tabelle ersetzt, damit kein leerer Absatz übrig bleibt.
                anchorBody.ChildEntities.RemoveAt(anchorIndex);
                anchorBody.ChildEntities.Insert(anchorIndex, table);
            }
            else
            {
                // Other content shares the field's paragraph, so the paragraph is kept and the
                // table goes directly after it.
                anchorBody.ChildEntities.Insert(anchorIndex + 1, table);
            }
        }

        using var memory = new MemoryStream();
        // The result is always saved as DOCX, whatever the file name suggests.
        doc.Save(memory, FormatType.Docx);
        return memory.ToArray();
    }

    private ParticipantTableVariant DetermineVariant()
    {
        var screeningSystem = _appState.Settings?.DatabaseSettings?.ScreeningSystem ?? string.Empty;
        // Any screening system other than QuadeNo falls back to the MammaSoft layout. This includes
        // missing settings or an empty value.
        if (!string.Equals(screeningSystem, "QuadeNo", StringComparison.OrdinalIgnoreCase))
        {
            return ParticipantTableVariant.MammaSoft;
        }

        // Fehlen die Gewebedichte-Werte, wird die Spalte samt Überschrift ausgelassen.
        Func<bool> hasGewebedichte = _hasStoredGewebedichte ?? HasStoredGewebedichte;
        return hasGewebedichte() ? ParticipantTableVariant.QuadeNoMitGewebedichte : ParticipantTableVariant.QuadeNo;
    }

    /// <summary>
    /// Prüft, ob irgendeine Untersuchung eine Gewebedichte gespeichert hat.
    /// Im Zweifel (Fehler) wird die Spalte weggelassen.
    /// </summary>
    private bool HasStoredGewebedichte()
    {
        try
        {
            using var context = new DoctorsDataDbContext();
            return context.ExamSet.OfType<QuadeNoExam>()
                .Any(e => e.Gewebedichte != null && e.Gewebedichte != "");
        }
        catch (Exception e)
        {
            _logger.Log(MMLogLevel.Warning,
                "Gewebedichte-Prüfung für Teilnehmerinnen-Tabelle fehlgeschlagen - Spalte wird ausgelassen", e);
            // If the query fails, the column is left out instead of the export being aborted.
            return false;
        }
    }

    private static string NormalizeFieldName(string? name) =>
        (name ?? string.Empty).Replace("_", "").Replace("-", "").Replace(" ", "").ToLowerInvariant();

    private static bool IsAllParticipantsField(WMergeField field)
    {
        string expected = NormalizeFieldName(AllParticipantsFieldName);
        // The field code is also checked with Contains, because it may carry switches around the
        // name. Names are compared after dropping underscores, hyphens and spaces and ignoring
        // case, so "alle teilnehmerinnen-des arztes" also matches.
        return NormalizeFieldName(field.FieldName) == expected ||
               NormalizeFieldName(field.FieldCode).Contains(expected);
    }

    /// <summary>Sucht im Dokument (Absätze, Tabellen, Textboxen) nach dem Seriendruckfeld
    /// <see cref="AllParticipantsFieldName"/>.</summary>
    private static WMergeField? FindAllParticipantsField(WordDocument doc)
    {
        foreach (WSection section in doc.Sections)
        {
            WMergeField? found = FindAllParticipantsFieldInBody(section.Body);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static WMergeField? FindAllParticipantsFieldInBody(WTextBody body)
    {
        foreach (Entity entity in body.ChildEntities)
        {
            if (entity is WParagraph paragraph)
            {
                foreach (Entity child in paragraph.ChildEntities)
                {
                    if (child is WMergeField mergeField && IsAllParticipantsField(mergeField))
                    {
                        return mergeField;
                    }
                    // Merge fields inside text boxes are searched recursively through the text box
                    // body.
                    if (child is WTextBox textBox)
                    {
                        WMergeField? found = FindAllParticipantsFieldInBody(textBox.TextBoxBody);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            else if (entity is WTable table)
            {
                // Table cells are text bodies themselves, so nested tables are searched by the
                // same recursion.
                foreach (WTableRow row in table.Rows)
                {
                    foreach (WTableCell cell in row.Cells)
                    {
                        WMergeField? found = FindAllParticipantsFieldInBody(cell);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>Entfernt den Lauf des Seriendruckfelds (Feldanfang bis Feldende) aus dem Absatz.</summary>
    private static void RemoveFieldRun(WMergeField field)
    {
        WParagraph? paragraph = field.OwnerParagraph;
        if (paragraph == null)
        {
            return;
        }
        EntityCollection children = paragraph.ChildEntities;
        int index = children.IndexOf(field);
        // If the field is not a direct child of its paragraph, nothing is removed.
        if (index < 0)
        {
            return;
        }
        int end = index;
        // This scans forward for the first FieldEnd mark after the field. If there is none, end
        // stays at index and only the field entity itself is removed.
        for (int j = index + 1; j < children.Count; j++)
        {
            if (children[j] is WFieldMark mark && mark.Type == FieldMarkType.FieldEnd)
            {
                end = j;
                break;
            }
        }
        // Removal runs backwards, so the positions still to be removed do not shift while the loop
        // works.
        for (int j = end; j >= index; j--)
        {
            children.RemoveAt(j);
        }
    }

    /// <summary>True, wenn der Absatz nur noch leere Textbereiche enthält.</summary>
    private static bool IsParagraphEmpty(WParagraph paragraph)
    {
        foreach (Entity entity in paragraph.ChildEntities)
        {
            if (entity is WTextRange textRange)
            {
                if (!string.IsNullOrEmpty(textRange.Text))
                {
                    return false;
                }
            }
            else
            {
                // Any child that is not a text range, such as an image, break or another field,
                // counts as content.
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Baut die Teilnehmerinnen-Tabelle: Kopfzeile (fett) + eine Datenzeile mit
    /// Seriendruckfeldern für die Tabellenberichts-Variante, umrandet (Gitterlinien).
    /// Für QuadeNo ohne Gewebedichte entfällt die Gewebedichte-Spalte.
    /// </summary>
    private static WTable CreateParticipantTable(WordDocument doc, ParticipantTableVariant variant)
    {
        bool multiColumn = variant != ParticipantTableVariant.MammaSoft;
        bool withGewebedichte = variant == ParticipantTableVariant.QuadeNoMitGewebedichte;

        var table = new WTable(doc);
        table.ResetCells(2, GetColumnCount(variant));
        table.TableFormat.Borders.BorderType = BorderStyle.Single;
        // The header row is marked as a header, so Word repeats it on every page the table spans.
        table.Rows[0].IsHeader = true;

        if (multiColumn)
        {
            AppendHeader(table[0, 0], "Name");
            AppendHeader(table[0, 1], "Geburtsdatum");
            AppendHeader(table[0, 2], "Untersuchungsdatum");
            if (withGewebedichte)
            {
                AppendHeader(table[0, 3], "Gewebedichte");
            }

            IWParagraph nameParagraph = NewParagraph(table[1, 0]);
            // TableStart and TableEnd mark the data row as a repeating merge region. Both must
            // stay in the same row, so TableEnd always goes into the last column's cell.
            AppendMergeField(nameParagraph, "TableStart:Teilnehmerinnen");
            AppendMergeField(nameParagraph, "TeilnehmerinVornamen");
            nameParagraph.AppendText(" ");
            AppendMergeField(nameParagraph, "TeilnehmerinNachname");
            IWParagraph birthParagraph = NewParagraph(table[1, 1]);
            AppendMergeField(birthParagraph, "TeilnehmerinGeburtsdatum");
            IWParagraph examParagraph = NewParagraph(table[1, 2]);
            AppendMergeField(examParagraph, "AufnahmeDatum");
            if (withGewebedichte)
            {
                IWParagraph densityParagraph = NewParagraph(table[1, 3]);
                AppendMergeField(densityParagraph, "Gewebedichte");
                AppendMergeField(densityParagraph, "TableEnd:Teilnehmerinnen");
            }
            else
            {
                // Without the density column, the exam-date cell is the last cell, so it closes
                // the region.
                AppendMergeField(examParagraph, "TableEnd:Teilnehmerinnen");
            }
        }
        else
        {
            AppendHeader(table[0, 0], "Name und Geburtsdatum");
            AppendHeader(table[0, 1], "Untersuchungsdatum");
            AppendHeader(table[0, 2], "Drüsenkörperdichte");

            IWParagraph nameParagraph = NewParagraph(table[1, 0]);
            AppendMergeField(nameParagraph, "TableStart:Teilnehmerinnen");
            AppendMergeField(nameParagraph, "Vorname");
            nameParagraph.AppendText(" ");
            AppendMergeField(nameParagraph, "Nachname");
            nameParagraph.AppendBreak(BreakType.LineBreak);
            nameParagraph.AppendText("geb. ");
            AppendMergeField(nameParagraph, "Geburtsdatum");
            IWParagraph examParagraph = NewParagraph(table[1, 1]);
            AppendMergeField(examParagraph, "Untersuchungsdatum");
            IWParagraph densityParagraph = NewParagraph(table[1, 2]);
            densityParagraph.AppendText("Links: ");
            AppendMergeField(densityParagraph, "DrüsenkörperdichteLinks");
            densityParagraph.AppendBreak(BreakType.LineBreak);
            densityParagraph.AppendText("Rechts: ");
            AppendMergeField(densityParagraph, "DrüsenkörperdichteRechts");
            AppendMergeField(densityParagraph, "TableEnd:Teilnehmerinnen");
        }

        return table;
    }

    /// <summary>Anzahl der Tabellenspalten je Variante.</summary>
    public static int GetColumnCount(ParticipantTableVariant variant) =>
        variant == ParticipantTableVariant.QuadeNoMitGewebedichte ? 4 : 3;

    /// <summary>
    /// Berechnet die Spaltenbreiten in Punkten (DocIO-Einheit) anhand einer Vorgabe in
    /// Zentimetern. Spalten mit Breite 0 werden als "Restspalte" verstanden und teilen
    /// die verbleibende nutzbare Seitenbreite gleichmäßig auf. Gibt es keine Restspalten
    /// und sind die Spalten zusammen breiter als die nutzbare Seitenbreite, wird die gesamte
    /// Tabelle proportional verkleinert.
    /// Gibt bei unbrauchbarer Vorgabe null zurück; dann gilt die gleichmäßige Verteilung
    /// der Vorlage.
    /// </summary>
    public static float[]? CalculateColumnWidths(IReadOnlyList<float> widthsCm, float usableWidth, out string? warning)
    {
        warning = null;
        if (widthsCm == null || widthsCm.Count == 0)
        {
            return null;
        }

        if (widthsCm.Any(cm => cm < 0f))
        {
            warning = "die Vorgabe enthält negative Werte";
            return null;
        }

        // Example for QuadeNoMitGewebedichte: {0, 3.1, 4.4, 3.1} cm gives 10.6 cm of fixed columns.
        // With 16 cm of usable width, the one rest column gets 5.4 cm.
        float[] widths = widthsCm.Select(cm => cm * PointsPerCentimeter).ToArray();

        // Negative values were rejected above, so the rest columns here are exactly the zeros. The
        // zeros add nothing to fixedTotal.
        int restCount = widths.Count(w => w <= 0f);
        float fixedTotal = widths.Sum();

        if (restCount == 0)
        {
            if (fixedTotal <= 0f)
            {
                warning = "alle Spaltenbreiten sind 0";
                return null;
            }
            // Rescaling happens only when the page width is known. For example, 20 cm of columns
            // on 16 cm of usable width are scaled to 80%. If the width is unknown, the widths are
            // returned unscaled.
            if (usableWidth > 0f && fixedTotal > usableWidth)
            {
                float rescale = usableWidth / fixedTotal;
                warning = $"die Spalten sind zusammen breiter als die Seite ({fixedTotal / PointsPerCentimeter:0.##} cm > " +
                    $"{usableWidth / PointsPerCentimeter:0.##} cm) - sie werden auf {rescale:P0} verkleinert";
                for (int j = 0; j < widths.Length; j++)
                {
                    widths[j] *= rescale;
                }
            }
            return widths;
        }

        // Rest columns need the page width. Without it there is nothing to divide.
        if (usableWidth <= 0f)
        {
            warning = "die nutzbare Seitenbreite ist unbekannt, Restspalten sind nicht berechenbar";
            return null;
        }

        float remainder = (usableWidth - fixedTotal) / restCount;
        // If each rest column would get less than 1 cm, including zero or negative space, the
        // whole specification is dropped in favour of the template's even spacing.
        if (remainder < MinimumRestColumnWidth)
        {
            warning = $"für {restCount} Restspalte(n) bleiben nur {remainder / PointsPerCentimeter:0.##} cm übrig - " +
                $"die festen Spalten belegen bereits {fixedTotal / PointsPerCentimeter:0.##} cm von " +
                $"{usableWidth / PointsPerCentimeter:0.##} cm";
            return null;
        }
        for (int i = 0; i < widths.Length; i++)
        {
            if (widths[i] <= 0f)
            {
                widths[i] = remainder;
            }
        }
        return widths;
    }

    /// <summary>Übernimmt die variantenspezifischen Spaltenbreiten in die Tabelle.</summary>
    private void ApplyColumnWidths(WTable table, WSection section, ParticipantTableVariant variant)
    {
        // Variants without an entry, currently QuadeNo and MammaSoft, keep the even column spacing of
        // the template.
        if (!ColumnWidthsCm.TryGetValue(variant, out var widthsCm) || widthsCm.Count == 0)
        {
            return;
        }

        int columnCount = GetColumnCount(variant);
        // If the number of widths does not match the number of columns, the specification is
        // ignored instead of partly applied.
        if (widthsCm.Count != columnCount)
        {
            _logger.Log(MMLogLevel.Warning,
                $"Spaltenbreiten für die Teilnehmerinnen-Tabelle ({variant}) passen nicht zur Spaltenanzahl " +
                $"({widthsCm.Count} Werte, erwartet {columnCount}) - es wird gleichmäßig verteilt", null);
            return;
        }

        WPageSetup pageSetup = section.PageSetup;
        // Usable width is the page width minus the left and right margins, in points. It can be
        // zero or negative for unusual page setups, and CalculateColumnWidths handles that case.
        float usableWidth = pageSetup.PageSize.Width - pageSetup.Margins.Left - pageSetup.Margins.Right;
        float[]? widths = CalculateColumnWidths(widthsCm, usableWidth, out string? warning);
        // A warning can come with usable widths, such as the rescale notice, or with null. The log
        // suffix mentions the fallback only in the null case.
        if (warning != null)
        {
            string fallback = widths == null ? " - es wird gleichmäßig verteilt" : string.Empty;
            _logger.Log(MMLogLevel.Warning,
                $"Spaltenbreiten für die Teilnehmerinnen-Tabelle ({variant}): {warning}{fallback}", null);
        }
        if (widths == null)
        {
            return;
        }

        // The width is set on every cell of each column, so the header row and the data row stay
        // aligned.
        for (int row = 0; row < table.Rows.Count; row++)
        {
            for (int col = 0; col < widths.Length; col++)
            {
                table[row, col].Width = widths[col];
            }
        }
    }

    /// <summary>Sucht aufwärts den Abschnitt, in dem der Anker liegt, sonst den ersten Abschnitt.</summary>
    private static WSection GetOwnerSection(Entity entity, WordDocument doc)
    {
        // This walks the owner chain up to the section. The first section is used only if the
        // chain ends without one.
        for (Entity current = entity; current != null; current = current.Owner!)
        {
            if (current is WSection section)
            {
                return section;
            }
        }
        return doc.Sections[0];
    }

    /// <summary>Schreibt fetten Kopfzeilen-Text in die Zelle.</summary>
    private static void AppendHeader(WTableCell headerCell, string text) =>
        NewParagraph(headerCell).AppendText(text).CharacterFormat.Bold = true;

    /// <summary>Absatz einer Tabellenzelle - ein vorhandener Absatz wird wiederverwendet.</summary>
    private static IWParagraph NewParagraph(WTableCell cell) =>
        cell.Paragraphs.Count > 0 ? cell.Paragraphs[0] : cell.AddParagraph();

    private static void AppendMergeField(IWParagraph paragraph, string fieldName) =>
        paragraph.AppendField(fieldName, FieldType.FieldMergeField);

    /// <summary>
    /// Schrift im Dokument um den Anker - damit übernimmt die Tabelle das
    /// Schriftbild der Vorlage. Bevorzugt wird der Lauf an der Fundstelle, notfalls der
    /// nächste sichtbare Text dahinter bzw. davor, schließlich die Absatzmarkenschrift.
    /// </summary>
    private static (string Name, float Size)? GetDocumentFont(WParagraph anchor, Entity anchorEntity)
    {
        // This applies when the anchor itself is a text run.
        if (anchorEntity is WTextRange anchorRun && TryGetFont(anchorRun.CharacterFormat, out var font))
        {
            return font;
        }
        EntityCollection children = anchor.ChildEntities;
        // Text runs at or after the anchor are preferred. Earlier runs are tried next, and
        // whitespace-only runs are skipped.
        int anchorIndex = anchorEntity != null ? children.IndexOf(anchorEntity) : 0;
        if (anchorIndex < 0)
        {
            anchorIndex = 0;
        }
        for (int j = anchorIndex; j < children.Count; j++)
        {
            if (children[j] is WTextRange textRange && !string.IsNullOrWhiteSpace(textRange.Text) &&
                TryGetFont(textRange.CharacterFormat, out font))
            {
                return font;
            }
        }
        for (int j = anchorIndex - 1; j >= 0; j--)
        {
            if (children[j] is WTextRange textRange && !string.IsNullOrWhiteSpace(textRange.Text) &&
                TryGetFont(textRange.CharacterFormat, out font))
            {
                return font;
            }
        }
        // The paragraph mark's font is the last fallback, so a font is returned even for a
        // paragraph without text.
        return (anchor.BreakCharacterFormat.FontName, anchor.BreakCharacterFormat.FontSize);
    }

    /// <summary>Schriftart und -größe eines Zeichenformats - false, wenn kein Schriftartname gesetzt ist.</summary>
    private static bool TryGetFont(WCharacterFormat format, out (string Name, float Size) font)
    {
        if (!string.IsNullOrEmpty(format.FontName))
        {
            // A size of 0 means "unknown". ApplyDocumentFont then leaves the table's sizes
            // unchanged and sets only the font name.
            float size = format.FontSize > 0f ? format.FontSize : 0f;
            font = (format.FontName, size);
            return true;
        }
        font = default;
        return false;
    }

    /// <summary>Setzt Schriftart/-größe auf alle Absätze und Textbereiche der Tabelle.</summary>
    private static void ApplyDocumentFont(WTable table, (string Name, float Size)? font)
    {
        // A null font leaves the table in the document's default formatting.
        if (font == null)
        {
            return;
        }
        string name = font.Value.Name;
        float size = font.Value.Size;
        bool hasSize = size > 0f;
        foreach (WTableRow row in table.Rows)
        {
            foreach (WTableCell cell in row.Cells)
            {
                foreach (WParagraph paragraph in cell.Paragraphs)
                {
                    // The paragraph mark is also formatted, so the row height follows the template
                    // font even in cells without text.
                    paragraph.BreakCharacterFormat.FontName = name;
                    if (hasSize)
                    {
                        paragraph.BreakCharacterFormat.FontSize = size;
                    }
                    foreach (Entity entity in paragraph.ChildEntities)
                    {
                        if (entity is WTextRange textRange)
                        {
                            // Merge fields are set up as fields, and only text-range children get
                            // the font here.
                            textRange.CharacterFormat.FontName = name;
                            if (hasSize)
                            {
                                textRange.CharacterFormat.FontSize = size;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>Gewünschte Tabellenspaltenbreiten je Variante in Zentimetern.
    /// Spalten mit Breite 0 bleiben "Restspalten" (<see cref="CalculateColumnWidths"/>) und teilen die verbleibende
    /// Seitenbreite gleichmäßig auf.</summary>
    public static readonly IReadOnlyDictionary<ParticipantTableVariant, IReadOnlyList<float>> ColumnWidthsCm =
        new Dictionary<ParticipantTableVariant, IReadOnlyList<float>>
        {
            [ParticipantTableVariant.QuadeNoMitGewebedichte] = new float[] { 0, 3.1f, 4.4f, 3.1f }
        };
}
