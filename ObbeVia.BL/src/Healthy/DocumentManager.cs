/*
 * Runs a print run for notifications in the FailedMail, Printing or ReturnedMail states. It loads
 * those exams, sorts them, writes a CSV file and/or one mail-merged PDF, marks each exam Printed
 * with a send log, updates the import statistics, saves, and submits telemetry. CreateCSV and
 * CreatePDF record step timings in the shared _durations dictionary. GetFilename reads the run
 * fields set at the start of CreatePrintDocuments, so both outputs of one run share a file stem.
 * CreatePreviewPdf uses the same template loading and merge steps on a single sample participant,
 * returns the PDF bytes and writes nothing to the database.
 */
using CsvHelper;
using CsvHelper.Configuration;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Healthy;
using ObbeVia.BL.Common;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Microsoft.EntityFrameworkCore;
using Rebex.Mail;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Pdf;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
namespace ObbeVia.BL.Healthy;


/// <summary>
/// Holds per-run state in fields, so one instance should not run two print runs at the same time.
/// </summary>
public class DocumentManager
{
    /// <summary>
    /// Receives error, info and debug entries, including the final summary of a run.
    /// </summary>
    private readonly ILogService _logger;
    
    /// <summary>
    /// Supplies the license check, settings, background progress state and the database settings
    /// that choose between MammaSoft and QuadeNo handling.
    /// </summary>
    private readonly IAppState _appState;

    public DocumentManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
        _durations = new Dictionary<string, TimeSpan>();
    }

    /// <summary>
    /// Maps step names such as "MailMerge" or "CsvData" to elapsed time; written by CreatePDF and
    /// CreateCSV and sent with the telemetry.
    /// </summary>
    Dictionary<string, TimeSpan> _durations;
    public async Task<bool> CreatePrintDocuments()
    {
        // The license check runs before the try block, so a missing license throws without ever
        // setting IsRunning.
        if (!_appState.HasValidLicense("healthyNotifications"))
        {
            _logger.Log(MMLogLevel.Error, "Keine Lizenz für den Versand unauffälliger Benachrichtigungen gefunden!");
            throw new InvalidOperationException("Keine Lizenz zum Versand unauffälliger Benachrichtigungen vorhanden!");
        }

        try
        {
            // The finally block resets this flag even when a later step throws.
            _appState.BackgroundStates.Printing.IsRunning = true;
            _printRunTimestamp = DateTime.Now;
            // Clearing the stem makes the first GetFilename call of this run reserve a new one.
            _printRunFileStem = null;

            await using var ctx = new HealthyDataDbContext();
            // CsvImport and SendLogs are included because the status loop below reads the import
            // statistics and counts the existing logs.
            List<BaseExam> exams = [.. ctx.ExamSet
                .Include(e => e.CsvImport)
                .Include(e => e.SendLogs)
                .Where(x => x.SendState == SendStates.FailedMail || x.SendState == SendStates.Printing
                    || x.SendState == SendStates.ReturnedMail)];

            // An empty run throws instead of returning false; the finally block still clears
            // IsRunning.
            if (exams.Count == 0)
            {
                _logger.Log(MMLogLevel.Info, "Keine zu druckenden Benachrichtigungen vorhanden – Drucklauf übersprungen.");
                throw new InvalidOperationException("Keine Benachrichtigungen zum Druck vorhanden.");
            }

            // Takes the name of the newest import (highest CsvImportID) among these exams, without
            // extension. Example: imports 3 "a.csv" and 7 "b.csv" give "b". With no import the
            // name is "".
            _printRunOriginalFileName = System.IO.Path.GetFileNameWithoutExtension(exams
                .Where(e => e.CsvImport != null)
                .OrderByDescending(e => e.CsvImportID)
                .Select(e => e.CsvImport.FileName)
                .FirstOrDefault() ?? string.Empty);

            bool CsvSuccess = false;
            bool PdfSuccess = false;

            // Four progress steps: CreatePDF sets 1 to 3 and step 4 is set after the status
            // updates. A CSV-only run jumps from 0 to 4.
            _appState.BackgroundStates.Printing.TotalCount = 4;
            _appState.BackgroundStates.Printing.ProgressValue = 0;

            var documentSettingsList = _appState.Settings.DocumentSettingsList;
            var SettingsDoc = documentSettingsList.FirstOrDefault(d => d.SettingsType == ProgramModule.Healthy);
            var sorting = SettingsDoc?.Sorting ?? DocumentSorting.None;
            if (sorting != DocumentSorting.None && exams.Count > 0)
            {
                // The first exam's type decides which accessors are used; the casts in the lambdas
                // assume every exam in the list has that type.
                if (exams[0] is MammaSoftExam)
                {
                    exams = PrintSorter.Sort(
                        exams,
                        sorting,
                        e => ((MammaSoftExam)e).PLZ,
                        e => ((MammaSoftExam)e).Nachname,
                        e => ((MammaSoftExam)e).Vorname,
                        null);
                }
                else
                {
                    exams = PrintSorter.Sort(
                        exams,
                        sorting,
                        e => ((QuadeNoExam)e).TeilnehmerinPLZ,
                        e => ((QuadeNoExam)e).TeilnehmerinNachname,
                        e => ((QuadeNoExam)e).TeilnehmerinVornamen,
                        null);
                }
            }

            // With no Healthy document settings, neither output is written, but the exams are
            // still marked Printed and the method returns true.
            if (SettingsDoc?.OutputType == DocumentOutputType.CSV || SettingsDoc?.OutputType == DocumentOutputType.Both)
            {
                CsvSuccess = await CreateCSV(exams);
            }

            // 2. PDF-Druck
            if (SettingsDoc?.OutputType == DocumentOutputType.PDF || SettingsDoc?.OutputType == DocumentOutputType.Both)
            {                
                // CSV is written before PDF; both take their names from GetFilename and so share
                // the stem reserved by whichever runs first.
                PdfSuccess = await CreatePDF(exams);
            }

            // Ingesendet auf alle ausgegebenen Briefe setzen + Logs erstellen + ausgedruckteExams erhöhen
            if (_appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
            {
                // The branch follows the ScreeningSystem setting, not the exam type, so the cast
                // below throws if the two disagree.
                foreach (var e in exams)
                {
                    // An exam that already has send logs, for example from a failed mail attempt,
                    // counts as printedLater; one with none counts as printed.
                    if (e.SendLogs.Count > 0)
                    {
                        e.CsvImport.ExamsStats.printedLater += 1;
                    } else
                    {
                        e.CsvImport.ExamsStats.printed += 1;
                    }
                    var ms = (MammaSoftExam)e;
                    e.SendState = SendStates.Printed;
                    // Trim removes only outer spaces. An empty title leaves a leading space that
                    // is trimmed away, but blanks inside the string stay.
                    e.SendLogs.Add(new SendLog
                    {
                        SendState = SendStates.Printed,
                        Recipient = $"{ms.Titel} {ms.Vorname} {ms.Nachname}, {ms.StrasseHausnummer}, {ms.PLZ} {ms.Wohnort}".Trim(),
                        SendDateTime = DateTime.Now
                    });
                }
            }
            else
            {
                foreach (var e in exams)
                {
                    if (e.SendLogs.Count > 0)
                    {
                        e.CsvImport.ExamsStats.printedLater += 1;
                    }
                    else
                    {
                        e.CsvImport.ExamsStats.printed += 1;
                    }
                    // The cast holds only while every exam in the run is a QuadeNoExam.
                    var qn = (QuadeNoExam)e;
                    e.SendState = SendStates.Printed;
                    e.SendLogs.Add(new SendLog
                    {
                        SendState = SendStates.Printed,
                        Recipient = $"{qn.TeilnehmerinTitel} {qn.TeilnehmerinVornamen} {qn.TeilnehmerinNachname}, {qn.TeilnehmerinStrasseHausnummer}, {qn.TeilnehmerinPLZ} {qn.TeilnehmerinOrt}".Trim(),
                        SendDateTime = DateTime.Now
                    });
                }
            }

            // Progress reaches 4 before the save, so a failing save leaves the display at 4.
            _appState.BackgroundStates.Printing.ProgressValue = 4;
            // One save stores the states, logs and statistics together. It runs after the files
            // are written, so if it fails the files exist but the exams keep their old states and
            // match the query again next run.
            await ctx.SaveChangesAsync();

            // Telemetrie zur Nutzung des Programms
            var debugging = System.IO.File.Exists(System.IO.Path.Combine(AppContext.BaseDirectory, "debugMailsToFolder.txt"));
            // UserId becomes "debugging" when a debugMailsToFolder.txt file exists in the
            // application base directory.
            var mailingSettings = _appState.Settings.MailingSettingsList
                .FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy);
            Telemetry logData = new()
            {
                UserId = debugging ? "debugging" : _appState.Settings.DatabaseSettings.UserId,
                System = _appState.Settings.DatabaseSettings.ScreeningSystem
            };
            bool CsvOutput = SettingsDoc?.OutputType == DocumentOutputType.CSV ||
                     SettingsDoc?.OutputType == DocumentOutputType.Both;
            bool PdfOutput = SettingsDoc?.OutputType == DocumentOutputType.PDF ||
                 SettingsDoc?.OutputType == DocumentOutputType.Both;
            // Pax is always false here. The PDF password is masked before sending, and Durations
            // carries the timings collected by this instance.
            logData.Data = JsonSerializer.Serialize(new
            {
                Csv = CsvOutput,
                Pdf = PdfOutput,
                Pax = false,
                MailSendingMode = mailingSettings?.MailSendingMode?.ToString(),
                OutuptMode = SettingsDoc?.OutputMode.ToString(),
                Sorting = SettingsDoc?.Sorting.ToString(),
                PdfPasswordMasked = TelemetryMasker.MaskPdfPasswordPattern(mailingSettings?.PDFPassword),
                Durations = _durations
            }, new JsonSerializerOptions { WriteIndented = false });
            logData.LogDateTime = DateTime.Now;
            // Telemetry is sent after the save, so a failure here throws although the database
            // changes are already stored.
            await new ApiManager(_logger, _appState).SubmitTelemetryDataAsync(logData);

            _logger.Log(MMLogLevel.Debug, "DocumentManager.CreatePrintDocuments", new
            {
                CsvSuccess,
                PdfSuccess,
                Examcount = exams.Count,
                _durations,
            });
            // Every requested output must have succeeded; one that was not requested does not count.
            return (!CsvOutput || CsvSuccess) && (!PdfOutput || PdfSuccess);
        }
        finally
        {
            _appState.BackgroundStates.Printing.IsRunning = false;
        }
    }

    /// <summary>
    /// Erstellt aus den übergebenen Vorlagenbytes ein zusammengefügtes PDF als
    /// Byte-Array im In-Memory-Pfad, ohne Exams in die Datenbank zu
    /// speichern und ohne Telemetrie. Vor dem Mail Merge wird der Block
    /// des jeweils anderen Output-Modus entfernt.
    /// </summary>
    /// <param name="templateBytes">Das DOCX-Template als Byte-Array</param>
    /// <param name="outputMode">Ob im Ergebnis-PDF der Druck- oder der Mailing-Block ausgeblendet werden soll</param>
    public async Task<byte[]> CreatePreviewPdf(byte[] templateBytes, PreviewOutputMode outputMode)
    {
        // Rejects null and zero-length input before anything is loaded.
        if (templateBytes == null || templateBytes.Length == 0)
        {
            throw new ArgumentException("Es wurde kein Dokument übergeben.", nameof(templateBytes));
        }

        // The comparison ignores case. Missing settings give an empty string, which selects the
        // non-QuadeNo sample data.
        var isQuadeNo = string.Equals(_appState.Settings?.DatabaseSettings?.ScreeningSystem ?? string.Empty, "QuadeNo", StringComparison.OrdinalIgnoreCase);
        // The preview removes the block of the other output mode, so Mailversand drops the
        // print-only bookmark and vice versa.
        var bookmarkToRemove = outputMode == PreviewOutputMode.Mailversand ? "NurFuerDruck" : "NurFuerMail";
        // Mailversand merges sample exam 1; any other mode merges sample exam 2.
        var sampleExamId = outputMode == PreviewOutputMode.Mailversand ? 1 : 2;
        var exams = PreviewSampleData.GetSampleParticipants(isQuadeNo).Where(e => e.ExamID == sampleExamId).ToList();

        using var doc = LoadPrintTemplate(templateBytes, bookmarkToRemove);
        // Read before the merge, while the document still holds a single letter's sections;
        // ApplyPerLetterPageNumbering needs that count.
        int sectionsPerLetter = doc.Sections.Count;
        // Task.Run moves the merge off the calling thread.
        await Task.Run(() => MailMergeGuard.Run(() => doc.MailMerge.Execute(exams)));
        // Runs after the merge and before the page numbering, in the same order as CreatePDF.
        ConditionalFields.UpdateAfterMerge(doc);
        ObbeVia.BL.Common.SectionedMailMerge.ApplyPerLetterPageNumbering(doc, sectionsPerLetter);

        // The PDF is rendered and saved to memory, and its bytes are returned.
        using var render = PdfRenderFactory.Create();
        using var pdfDoc = await Task.Run(() => render.ConvertToPDF(doc));
        using var ms = new MemoryStream();
        pdfDoc.Save(ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Lädt ein DOCX-Template aus einem Byte-Array in ein Syncfusion-
    /// WordDocument mit der Standard-MailMerge-Konfiguration (RemoveEmptyParagraphs).
    /// </summary>
    private static WordDocument LoadPrintTemplate(byte[] templateBytes, string bookmarkToRemove = "NurFuerMail")
    {
        // The document is used after this stream is disposed, so the constructor has already read
        // the whole template.
        using var templateStream = new MemoryStream(templateBytes);
        // RemoveEmptyParagraphs drops paragraphs left empty by the merge. The default bookmark
        // "NurFuerMail" makes a print run remove the mail-only block.
        var doc = new WordDocument(templateStream, FormatType.Word2013)
        {
            MailMerge = { RemoveEmptyParagraphs = true }
        };
        // The unused block is removed before PrepareForMerge, so its fields are not prepared or
        // merged.
        BookmarkCleanup.DeleteBookmarkAndEmptyParagraphs(doc, bookmarkToRemove);
        ConditionalFields.PrepareForMerge(doc);
        return doc;
    }

    private async Task<bool> CreatePDF(List<BaseExam> exams)
    {
        var startTime = DateTime.Now;
        await using var ctxCfg = new ConfigDbContext();
        // Picks the most recently updated Healthy template named "default".
        byte[]? templateBytes = await ctxCfg.DocumentTemplateSet
            .Where(x => x.DocumentType == ProgramModule.Healthy && x.DocumentName == "default")
            .OrderByDescending(x => x.UpdatedAt)
            .Select(x => x.Template)
            .FirstOrDefaultAsync();
        // A missing template throws, and the exception propagates out of CreatePrintDocuments.
        if (templateBytes == null)
        {
            _logger.Log(MMLogLevel.Error, "PDF-Vorlage konnte nicht geladen werden");
            throw new InvalidOperationException("PDF-Vorlage konnte nicht geladen werden.");
        }

        // Loaded with the default bookmark, so the mail-only block is removed.
        using var doc = LoadPrintTemplate(templateBytes);
        int sectionsPerLetter = doc.Sections.Count;

        _durations["LoadTemplate"] = DateTime.Now - startTime;
        startTime = DateTime.Now;

        // All exams are merged into one document, giving one PDF for the whole run.
        await Task.Run(() => MailMergeGuard.Run(() => doc.MailMerge.Execute(exams)));
        ConditionalFields.UpdateAfterMerge(doc);
        ObbeVia.BL.Common.SectionedMailMerge.ApplyPerLetterPageNumbering(doc, sectionsPerLetter);
        _appState.BackgroundStates.Printing.ProgressValue = 1;

        _durations["MailMerge"] = DateTime.Now - startTime;
        startTime = DateTime.Now;

        using var render = PdfRenderFactory.Create();
        // Rendering runs on a worker thread; progress moves to 2 once it completes.
        using var pdfDocument = await Task.Run(()=> render.ConvertToPDF(doc));
        
        _appState.BackgroundStates.Printing.ProgressValue = 2;
        _durations["ConvertToPDF"] = DateTime.Now - startTime;
        startTime = DateTime.Now;

        string filename = GetFilename(".pdf");
        // FileMode.Create overwrites an existing file with the same name.
        using (FileStream outputStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
        {
            await Task.Run( ()=> pdfDocument.Save(outputStream));
            _appState.BackgroundStates.Printing.ProgressValue = 3;
        }  // PDF speichern

        _durations["SavePDF"] = DateTime.Now - startTime;
        // The method either returns true or throws, so PdfSuccess stays false only when no PDF was
        // requested.
        return true;
    }

    private async Task<bool> CreateCSV(List<BaseExam> exams)
    {
        // An empty list writes no file. CreatePrintDocuments never passes one, because it throws
        // first.
        if (exams.Count == 0)
        {
            return true;
        }

        var startTime = DateTime.Now;
        var CSVFileName = GetFilename(".csv");
        
        // Encoding bestimmen
        Encoding encoding = _appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft"
                ? Encoding.Latin1   // MammaSoft braucht Latin-1
                : new UTF8Encoding(false); // ohne BOM
        // German culture formats numbers and dates in the fields, for example a decimal comma;
        // fields are separated by semicolons.
        var config = new CsvConfiguration(CultureInfo.GetCultureInfo("de"))
        {
            Delimiter = ";",
            Encoding = encoding,
            HasHeaderRecord = true
        };

        // StreamWriter im `using` mit Encoding
        await using var writer = new StreamWriter(CSVFileName, append: false, encoding: encoding);
        // leaveOpen is false, so disposing the CsvWriter also closes the StreamWriter.
        await using var csv = new CsvWriter(writer, config, false);

        // Header-Mapping
        Dictionary<string,string> csvMap = [];
        // The map is chosen by the first exam's runtime type name. Any other type leaves the map
        // empty, which writes an empty header and an empty record per exam.
        switch (exams[0].GetType().Name)
        {
            case nameof(MammaSoftExam):
                csvMap = ExamCsvMaps.CsvMaps[nameof(MammaSoftExam)];
                break;
            case nameof(QuadeNoExam):
                csvMap = ExamCsvMaps.CsvMaps["QuadeNoExamHealthy"];
                break;
            default:
                break;
        }
        // Keys are property names and values are header texts; a header starting with "?" excludes
        // the column. Example: {"PLZ":"PLZ","Intern":"?x"} exports only PLZ.
        var exportColumns = csvMap
            .Where(kvp => !kvp.Value.StartsWith("?"))
            .ToList();

        _durations["CsvStartup"] = DateTime.Now - startTime;
        startTime = DateTime.Now;

        // Header schreiben
        foreach (var kvp in exportColumns)
            csv.WriteField(kvp.Value);
        // Ends the header row before the data rows.
        await csv.NextRecordAsync();

        _durations["CsvHeader"] = DateTime.Now - startTime;
        startTime = DateTime.Now;

        // Daten schreiben
        foreach (var e in exams)
        {
            foreach (var kvp in exportColumns)
            {
                // The property is looked up by name on each exam; a missing property or a null
                // value is written as an empty field.
                csv.WriteField(e.GetType().GetProperty(kvp.Key)?.GetValue(e));
            }
            await csv.NextRecordAsync();
        }

        _durations["CsvData"] = DateTime.Now - startTime;
        return true;
    }

    /// <summary>
    /// Newest import name of the current run, used by OutputFileNameBuilder.Build.
    /// </summary>
    private string? _printRunOriginalFileName;

    /// <summary>
    /// Set once per run, so every file of that run uses the same timestamp.
    /// </summary>
    private DateTime _printRunTimestamp;

    /// <summary>
    /// Stem shared by all files of one run; null until the first GetFilename call after a run
    /// starts.
    /// </summary>
    private string? _printRunFileStem;

    /// <summary>
    /// Creates a missing output folder and returns folder plus run stem plus extension.
    /// </summary>
    public string GetFilename(string extension)
    {
        var SettingsDoc = _appState.Settings.DocumentSettingsList
            .FirstOrDefault(d => d.SettingsType == ProgramModule.Healthy);
        var exportFolder = SettingsDoc?.OutputFolder ?? "";
                
        // Accepts the extension with or without a dot: "pdf" becomes ".pdf".
        if (!extension.StartsWith('.'))
        {
            extension = $".{extension}";
        }
        // An empty OutputFolder becomes "", so files go to the current directory; CreateDirectory
        // is skipped when the folder is empty or exists.
        if (!string.IsNullOrEmpty(exportFolder) && !System.IO.Directory.Exists(exportFolder))
        {
            System.IO.Directory.CreateDirectory(exportFolder);
        }

        // Combines the configured name pattern, the import name and the run timestamp into a base
        // name.
        var baseFileName = OutputFileNameBuilder.Build(
            SettingsDoc?.OutputFileName,
            _printRunOriginalFileName,
            _printRunTimestamp);

        // Reserved only on the first call of a run. Later calls reuse it, so a run produces
        // "stem.csv" and "stem.pdf".
        _printRunFileStem ??= OutputFileNameBuilder.ReserveFileStem(exportFolder, baseFileName);

        return System.IO.Path.Combine(exportFolder, _printRunFileStem + extension);
    }


}
