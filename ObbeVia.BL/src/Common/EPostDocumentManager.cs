using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using Syncfusion.Drawing;
using Syncfusion.DocIO.DLS;
using SfDocIO = Syncfusion.DocIO;

namespace ObbeVia.BL.Common;

/// <summary>
/// Fuegt die E-Post-Felder (Trennmarker, Absender, Empfaenger) an fest definierten
/// Stellen als schwimmende DocIO-Textfelder in die Brief-Vorlage ein.
///
/// Weisser Hintergrund und keine Rahmenlinie sorgen dafuer, dass der darunter
/// liegende Inhalt der Vorlage verdeckt wird.
///
/// Vor dem Einfuegen wird ein bereits vorhandenes Feld desselben Typs entfernt.
/// </summary>
public class EPostDocumentManager
{
    private readonly ILogService _logger;
    private readonly IAppState _appState;

    /// <summary>1 mm in Punkt (DocIO rechnet mit Punkt).</summary>
    private const float MmToPt = 72f / 25.4f;

    public EPostDocumentManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }

    private static FieldSpec GetSpec(EPostFieldType field, ProgramModule module,
                                    string screeningSystem) => field switch
    {
        // Unsichtbarer Marker (weiss auf weiss), dient nur der Erkennung.
        EPostFieldType.Seitentrenner => new FieldSpec(10, 10, 10, 5,
            EPostSeparator.Marker, Color.White,
            "Arial", 4f, 0.25f, 0.13f),

        // Absender: Platzhaltertext, den der Anwender in der Vorlage ersetzt.
        EPostFieldType.Absender => new FieldSpec(23, 45, 85, 5.5f,
            "Hier kommt Ihre Absenderadresse rein", Color.Black, "Arial", 8f, 2.5f, 1.3f),

        // Empfaenger: Anschrift als Merge-Felder, abhaengig von Modul und Screening-System.
        EPostFieldType.Empfaenger => new FieldSpec(23, 69, 85, 21,
            string.Empty, Color.Black,
            "Arial", 9f, 2.5f, 1.3f,
            MergeFieldLines: EPostDocumentManager.GetEmpfaengerMergeFieldLines(module, screeningSystem)),

        _ => throw new ArgumentOutOfRangeException(nameof(field), field, "Unbekannter E-Post-Feldtyp.")
    };

    /// <summary>
    /// Anschriften-Merge-Felder je Modul und Screening-System.
    /// Jede Zeile ist eine zusammengehoerige Namens- oder Adressgruppe.
    /// </summary>
    private static IReadOnlyList<IReadOnlyList<string>> GetEmpfaengerMergeFieldLines(ProgramModule module,
                                                                                      string screeningSystem)
    {
        // The comparison ignores case, so "quadeno" or "QUADENO" also select the QuadeNo layouts.
        bool isQuadeNo = string.Equals(screeningSystem, "QuadeNo", StringComparison.OrdinalIgnoreCase);

        // Doctor letters use the doctor's address fields; every other module addresses the
        // participant.
        if (module == ProgramModule.Doctors)
        {
            if (!isQuadeNo)
            {
                return new[]
                {
                    new[] { "ArztTitel" },
                    new[] { "ArztVorname", "ArztNachname" },
                    new[] { "ArztStandortName" },
                    new[] { "ArztStrasseHnr" },
                    new[] { "ArztPLZ", "ArztOrt" }
                };
            }

            return new[]
            {
                new[] { "ArztTitel", "ArztZwischenTitel" },
                new[] { "ArztVorname", "ArztNachname" },
                new[] { "ArztStrasseHnr" },
                new[] { "ArztPLZ", "ArztOrt" }
            };
        }

        if (!isQuadeNo)
        {
            return new[]
            {
                new[] { "Titel" },
                new[] { "Vorname", "Nachname" },
                new[] { "Namenszusatz" },
                new[] { "StrasseHausnummer" },
                new[] { "PLZ", "Wohnort", "Teilort" }
            };
        }

        return new[]
        {
            new[] { "TeilnehmerinTitel" },
            new[] { "TeilnehmerinVornamen", "TeilnehmerinNachname" },
            new[] { "TeilnehmerinAnschriftenzusatz" },
            new[] { "TeilnehmerinStrasseHausnummer" },
            new[] { "TeilnehmerinPLZ", "TeilnehmerinOrt" }
        };
    }

    /// <summary>
    /// Fuegt das Feld in das Dokument ein und gibt das DOCX als Byte-Array
    /// zurueck. Der Ursprungspuffer bleibt unveraendert.
    /// </summary>
    public byte[] InsertField(byte[] docx, EPostFieldType field, ProgramModule module)
    {
        if (docx == null || docx.Length == 0)
            throw new ArgumentException("Es wurde kein Dokument übergeben.", nameof(docx));

        // A missing setting yields an empty system name, which selects the non-QuadeNo address
        // layouts.
        string screeningSystem = _appState.Settings?.DatabaseSettings?.ScreeningSystem ?? string.Empty;
        FieldSpec spec = GetSpec(field, module, screeningSystem);

        using var inputStream = new MemoryStream(docx);
        using var wordDocument = new WordDocument(inputStream, SfDocIO.FormatType.Docx);

        // Recipient boxes have empty content, so they cannot be found by text; they are replaced
        // by matching their fixed top position instead.
        if (spec.MergeFieldLines != null)
        {
            // Feld an fester Position: ersetzt ein zuvor an derselben Hoehe platziertes Textfeld.
            RemoveTextBoxAtVerticalPosition(wordDocument, spec.TopMm * MmToPt);
        }
        else
        {
            // Textfelder mit demselben Inhalt entfernen.
            RemoveExistingTextBox(wordDocument, spec.Content);
        }

        // The box is anchored to the first paragraph of the first section; since its position is
        // page-relative, the anchor only decides which section's page it appears on.
        var textBox = FirstParagraph(wordDocument.Sections[0].Body)
            .AppendTextBox(spec.WidthMm * MmToPt, spec.HeightMm * MmToPt);

        // Position relativ zur Seite, vor dem Text, weisser Hintergrund ohne Linie.
        var format = textBox.TextBoxFormat;
        format.HorizontalOrigin = HorizontalOrigin.Page;
        format.HorizontalPosition = spec.LeftMm * MmToPt;
        format.VerticalOrigin = VerticalOrigin.Page;
        format.VerticalPosition = spec.TopMm * MmToPt;
        // In front of text with a white fill, the box covers the template content at that spot
        // instead of pushing it aside.
        format.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
        format.NoLine = true;
        format.FillColor = Color.White;
        // Padding is converted like all sizes, e.g. 2.5 mm x 72 / 25.4 = about 7.09 pt.
        format.InternalMargin.Left = spec.LeftRightPaddingMm * MmToPt;
        format.InternalMargin.Right = spec.LeftRightPaddingMm * MmToPt;
        format.InternalMargin.Top = spec.TopBottomPaddingMm * MmToPt;
        format.InternalMargin.Bottom = spec.TopBottomPaddingMm * MmToPt;

        if (spec.MergeFieldLines != null)
            AppendMergeFieldContent(textBox, spec);
        else
            ApplyCharacterFormat(textBox.TextBoxBody.AddParagraph().AppendText(spec.Content).CharacterFormat, spec);

        // Schriftart und -groesse abschliessend auf alle Elemente der Textbox anwenden.
        EnforceCharacterFormat(textBox, spec);

        // A fresh stream is used so the caller's buffer stays unchanged; ToArray returns exactly
        // the written bytes.
        using var output = new MemoryStream();
        wordDocument.Save(output, SfDocIO.FormatType.Docx);
        return output.ToArray();
    }

    private static void AppendMergeFieldContent(IWTextBox textBox, FieldSpec spec)
    {
        // Each inner list becomes its own paragraph, i.e. one address line in the box.
        foreach (IReadOnlyList<string> lineFields in spec.MergeFieldLines!)
        {
            IWParagraph paragraph = textBox.TextBoxBody.AddParagraph();
            for (int fieldIndex = 0; fieldIndex < lineFields.Count; fieldIndex++)
            {
                // Fields on one line are separated by a single space, added only between fields,
                // never before the first.
                if (fieldIndex > 0)
                    ApplyCharacterFormat(paragraph.AppendText(" ").CharacterFormat, spec);

                ApplyCharacterFormat(paragraph.AppendField(lineFields[fieldIndex], SfDocIO.FieldType.FieldMergeField)
                    .CharacterFormat, spec);
            }
        }
    }

    /// <summary>
    /// Richtet jedes Text-Element, Feld und Feldzeichen der Textbox auf
    /// Schriftart und Schriftgroesse des aktuellen Feldes aus.
    /// </summary>
    private static void EnforceCharacterFormat(IWTextBox textBox, FieldSpec spec)
    {
        foreach (var node in textBox.TextBoxBody.ChildEntities)
        {
            if (node is not WParagraph paragraph)
                continue;

            foreach (var entity in paragraph.ChildEntities)
            {
                switch (entity)
                {
                    case WFieldMark fieldMark:
                        ApplyCharacterFormat(fieldMark.CharacterFormat, spec);
                        break;

                    case WField field:
                        ApplyCharacterFormat(field.CharacterFormat, spec);
                        break;

                    case WTextRange range:
                        ApplyCharacterFormat(range.CharacterFormat, spec);
                        break;
                }
            }

        }
    }

    /// <summary>
    /// Wendet Textfarbe, Schriftart und -groesse der Spec auf ein Zeichenformat an.
    /// </summary>
    private static void ApplyCharacterFormat(WCharacterFormat format, FieldSpec spec)
    {
        format.TextColor = spec.TextColor;

        // An empty font name or a size of zero or less leaves the existing value in place; the
        // text colour is always set.
        if (!string.IsNullOrEmpty(spec.FontName))
            format.FontName = spec.FontName;
        if (spec.FontSize > 0f)
            format.FontSize = spec.FontSize;
    }

    /// <summary>
    /// Liefert den ersten Absatz eines Textkoerpers; gibt es keinen, wird einer angefuegt.
    /// </summary>
    private static WParagraph FirstParagraph(WTextBody body)
    {
        foreach (var child in body.ChildEntities)
        {
            if (child is WParagraph paragraph)
                return paragraph;
        }

        // A body without any paragraph gets one, so a text box always has an anchor.
        return (WParagraph)body.AddParagraph();
    }

    /// <summary>
    /// Entfernt in allen Abschnitten die Textfelder, die den Marker-Text enthalten.
    /// </summary>
    private static void RemoveExistingTextBox(WordDocument doc, string marker)
    {
        foreach (WSection section in doc.Sections)
            EPostSeparator.Remove(EPostSeparator.Find(section.Body, marker));
    }

    /// <summary>
    /// Entfernt Textfelder, deren vertikale Position (in Punkt) bis auf 1 pt
    /// mit der angegebenen Position uebereinstimmt.
    /// </summary>
    private static void RemoveTextBoxAtVerticalPosition(WordDocument doc, float verticalPositionPt)
    {
        foreach (WSection section in doc.Sections)
        {
            var body = section.Body;
            // Both loops run backwards so that RemoveAt does not shift the indices still to be
            // visited.
            for (int i = body.ChildEntities.Count - 1; i >= 0; i--)
            {
                if (body.ChildEntities[i] is not WParagraph paragraph)
                    continue;

                for (int j = paragraph.ChildEntities.Count - 1; j >= 0; j--)
                {
                    if (paragraph.ChildEntities[j] is WTextBox textBox
                        && Math.Abs(textBox.TextBoxFormat.VerticalPosition - verticalPositionPt) <= 1f)
                    {
                        // Only text boxes directly inside body paragraphs are checked; boxes in
                        // tables or other nested bodies are not reached.
                        paragraph.ChildEntities.RemoveAt(j);
                    }
                }
            }
        }
    }

    private sealed record FieldSpec(float LeftMm, float TopMm, float WidthMm, float HeightMm,
                                    string Content, Color TextColor,
                                    string FontName, float FontSize,
                                    float LeftRightPaddingMm = 0.25f, float TopBottomPaddingMm = 0.13f,
                                    IReadOnlyList<IReadOnlyList<string>>? MergeFieldLines = null);
}
