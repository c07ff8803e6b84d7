/*
 * Writes the print output for exams that are waiting to be printed or sent, then marks those exams
 * as handled. CreatePrintDocuments checks the licence and loads the pending exams once. It hands
 * that same list to CreateCSV, CreatePDF or both, depending on the configured output type. It then
 * sets every loaded exam to ToBeDeleted with a send log and saves. Both writers get their target
 * path from GetFilename and store step timings in the shared _durations dictionary, which is then
 * sent as telemetry and logged. Progress goes to the printing background state on a fixed scale of
 * 0 to 4.
 */
using System.Globalization;
using CsvHelper;
using CsvHelper.Configuration;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using ObbeVia.BO;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Pdf;
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.BL;

public class DocumentManager
{
    private readonly ILogService _logger;
    private readonly IAppState _appState;
    /// <summary>
    /// Lives as long as the manager and is never cleared, so each run overwrites only the keys it
    /// sets. Keys from an earlier run that used another output type stay in it and are reported
    /// again.
    /// </summary>
    private Dictionary<string, TimeSpan> _durations;
    public DocumentManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
        _durations = new Dictionary<string, TimeSpan>();
    }
    public async Task<bool> CreatePrintDocuments()
    {
        if (!_appState.HasValidLicense("healthyNotifications"))
        {
            _logger.Log(MMLogLevel.Error, "Keine Lizenz für den Versand unauffälliger Benachrichtigungen gefunden!", null);
            throw new InvalidOperationException("Keine Lizenz zum Versand unauffälliger Benachrichtigungen vorhanden!");
        }
        // Set before any work starts. CreatePDF resets this flag itself when no template is found,
        // because its exception skips the reset further down.
        _appState.BackgroundStates.Printing.IsRunning = true;
        await using var ctxData = new DataDbContext();
        // CsvImport and SendLogs are included because the marking loop below reads SendLogs.Count
        // and increments CsvImport.printedLater. The list is materialised once and stays tracked,
        // so the same exams go to both writers and their state changes are saved by
        // SaveChangesAsync.
        var exams = ctxData.ExamSet
            .Include(e => e.CsvImport)
            .Include(e => e.SendLogs)
            .Where(x => x.SendState == SendStates.ToBePrinted
            || x.SendState == SendStates.ToBeSent
            || x.SendState == SendStates.ToBeSentSimulation).ToList();
        var resultCsv = false;
        var resultPdf = false;
        // CreatePDF moves progress to 1, 2 and 3, and this method sets 4 after marking. A CSV-only
        // run therefore jumps straight from 0 to 4.
        _appState.BackgroundStates.Printing.TotalCount = 4;
        _appState.BackgroundStates.Printing.ProgressValue = 0;
        if (_appState.Settings.DocumentHealthySettings.OutputType == DocumentOutputType.Csv || _appState.Settings.DocumentHealthySettings.OutputType == DocumentOutputType.PdfCsv)
        {
            resultCsv = await CreateCSV(exams);
        }
        if (_appState.Settings.DocumentHealthySettings.OutputType == DocumentOutputType.Pdf
            || _appState.Settings.DocumentHealthySettings.OutputType == DocumentOutputType.PdfCsv)
        {
            resultPdf = await CreatePDF(exams);
        }
        // Each foreach casts every exam to the exam type of the configured system, so the loaded
        // list is expected to hold only that type.
        if (_appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
        {
            foreach (MammaSoftExam exam in exams)
            {
                exam.SendState = SendStates.ToBeDeleted;
                exam.SendLogs.Add(new SendLog
                {
                    SendState = SendStates.ToBeDeleted,
                    Recipient = $"{exam.Titel} {exam.Vorname} {exam.Nachname}, {exam.StrasseHausnummer}, {exam.PLZ} {exam.Wohnort}".Trim(),
                    SendDateTime = DateTime.Now
                });
            }
        }
        else
        {
            foreach (QuadeNoExam exam in exams)
            {
                // An exam that already had send logs before this run counts as printed later. Its
                // import's counter is raised once for each such exam.
                if (exam.SendLogs.Count > 0)
                {
                    exam.CsvImport.printedLater++;
                }
                exam.SendState = SendStates.ToBeDeleted;
                exam.SendLogs.Add(new SendLog
                {
                    SendState = SendStates.ToBeDeleted,
                    Recipient = $"{exam.TeilnehmerinTitel} {exam.TeilnehmerinVornamen} {exam.TeilnehmerinNachname}, {exam.TeilnehmerinStrasseHausnummer}, {exam.TeilnehmerinPLZ} {exam.TeilnehmerinOrt}".Trim(),
                    SendDateTime = DateTime.Now
                });
            }
        }
        _appState.BackgroundStates.Printing.ProgressValue = 4;
        // Runs only after both writers have returned. If a writer throws, no send state is changed
        // or saved.
        await ctxData.SaveChangesAsync();
        _appState.BackgroundStates.Printing.IsRunning = false;
        var telemetry = new Telemetry()
        {
            UserId = _appState.Settings.DatabaseSettings.UserId,
            System = _appState.Settings.DatabaseSettings.ScreeningSystem,
            Data = JsonSerializer.Serialize(new
            {
                useCsv = _appState.Settings.DocumentHealthySettings.OutputType == DocumentOutputType.Csv ||
                         _appState.Settings.DocumentHealthySettings.OutputType == DocumentOutputType.PdfCsv,
                usePdf = _appState.Settings.DocumentHealthySettings.OutputType == DocumentOutputType.Pdf ||
                         _appState.Settings.DocumentHealthySettings.OutputType == DocumentOutputType.PdfCsv,
                useAntonia = false,
                durations = _durations
            }),
            LogDateTime = DateTime.Now
        };
        // Telemetry is submitted after the state changes have been saved.
        var apiManager = new ApiManager(_logger, _appState);
        await apiManager.SubmitTelemetryDataAsync(telemetry);
        _logger.Log(MMLogLevel.Information, "DocumentManager.CreatePrintDocuments", new
        {
            resultCsv,
            resultPdf,
            examCount = exams.Count,
            _durations
        });
        // Returns true when every configured output was written successfully.
        return (resultCsv || _appState.Settings.DocumentHealthySettings.OutputType == DocumentOutputType.Pdf)
            && (resultPdf || _appState.Settings.DocumentHealthySettings.OutputType == DocumentOutputType.Csv);
    }
    /// <summary>
    /// Loads the most recently updated ObbeVia template, mail-merges all exams into it, renders the
    /// result to PDF and saves it under a new file name. Timings go into LoadTemplate, MailMerge,
    /// ConvertToPDF and SavePDF. The method either returns true or throws.
    /// </summary>
    private async Task<bool> CreatePDF(List<BaseExam> exams)
    {
        DateTime startTime;
        startTime = DateTime.Now;

        WordDocument doc;
        await using var ctxCfg = new ConfigDbContext();
        var template = await ctxCfg.DocumentTemplateSet
            .Where(x => x.DocumentType == DocumentType.ObbeVia)
            .OrderByDescending(x => x.UpdatedAt)
            .Select(x => x.Template)
            .FirstOrDefaultAsync();

        // This method throws here, so the caller never reaches its own IsRunning reset. The flag
        // is cleared first for that reason.
        if (template == null)
        {
            _appState.BackgroundStates.Printing.IsRunning = false;
            _logger.Log(MMLogLevel.Error, "PDF-Vorlage konnte nicht geladen werden", null);
            throw new InvalidOperationException("PDF-Vorlage konnte nicht geladen werden.");
        }

        using (var stream = new MemoryStream(template))
        {
            doc = new WordDocument(stream, FormatType.Docx);
            _durations["LoadTemplate"] = DateTime.Now - startTime;
            startTime = DateTime.Now;
            // DocIO's blocking work runs on the thread pool through Task.Run so the caller's
            // thread is not held up. The same pattern is used for rendering and saving.
            await Task.Run(() => doc.MailMerge.Execute(exams));
            _appState.BackgroundStates.Printing.ProgressValue = 1;
            _durations["MailMerge"] = DateTime.Now - startTime;
            startTime = DateTime.Now;

            using (var render = new DocIORenderer())
            {
                // Convert Word document into PDF document
                PdfDocument pdfDocument = await Task.Run(() => render.ConvertToPDF(doc));
                _appState.BackgroundStates.Printing.ProgressValue = 2;
                _durations["ConvertToPDF"] = DateTime.Now - startTime;
                startTime = DateTime.Now;

                // GetFilename returns a name that does not exist yet, so an earlier output from
                // the same day is not overwritten.
                var filename = GetFilename(".pdf");
                using (var stream2 = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    // Save the PDF file
                    await Task.Run(() => pdfDocument.Save(stream2));
                    _appState.BackgroundStates.Printing.ProgressValue = 3;
                }
                _durations["SavePDF"] = DateTime.Now - startTime;
            }
            return true;
        }
    }
    /// <summary>
    /// Writes a header row from the map's values, then one row per exam from the map's keys, which
    /// are read as property names. Timings go into CsvStartup, CsvHeader and CsvData. The method
    /// either returns true or throws.
    /// </summary>
    private async Task<bool> CreateCSV(List<BaseExam> exams)
    {
        DateTime startTime;
        startTime = DateTime.Now;
        var filename = GetFilename(".csv");
        // Latin1 is used for MammaSoft and UTF-8 without a byte order mark otherwise. The same
        // encoding goes to both the StreamWriter and the CsvHelper configuration.
        var outputEncoding = _appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft"
                 ? Encoding.Latin1
                 : new UTF8Encoding(false);
        // The German culture formats numbers with a decimal comma, for example 1.5 becomes "1,5".
        // That is why the delimiter is a semicolon.
        var config = new CsvConfiguration(CultureInfo.GetCultureInfo("de"))
        {
            Delimiter = ";",
            Encoding = outputEncoding,
            HasHeaderRecord = true,
        };
        await using var writer = new StreamWriter(filename, append: false, encoding: outputEncoding);
        await using var csv = new CsvWriter(writer, config);
        var csvMap = new Dictionary<string, string>();
        // The map is chosen from the runtime type name of the first exam. An empty list, or any
        // other type name, leaves the map empty, so the file holds just one empty header line.
        // QuadeNo uses its "Healthy" map variant.
        var examType = exams.Count > 0 ? exams[0].GetType().Name : string.Empty;
        switch (examType)
        {
            case "MammaSoftExam":
                csvMap = ExamCsvMaps.CsvMaps["MammaSoftExam"];
                break;
            case "QuadeNoExam":
                csvMap = ExamCsvMaps.CsvMaps["QuadeNoExamHealthy"];
                break;
        }
        _durations["CsvStartup"] = DateTime.Now - startTime;
        startTime = DateTime.Now;
        foreach (var name in csvMap.Values)
        {
            csv.WriteField(name);
        }

        await csv.NextRecordAsync();
        _durations["CsvHeader"] = DateTime.Now - startTime;
        startTime = DateTime.Now;
        foreach (var exam in exams)
        {
            foreach (var prop in csvMap.Keys)
            {
                // Reflection reads the property named by each map key. A key with no matching
                // property yields null, which becomes an empty field.
                csv.WriteField(exam.GetType().GetProperty(prop)?.GetValue(exam));
            }
            await csv.NextRecordAsync();
        }
        _durations["CsvData"] = DateTime.Now - startTime;
        return true;

    }
    /// <summary>
    /// Builds a path "yyyy-MM-dd" plus the extension in the configured output folder and creates
    /// the folder if it is missing. An extension without a dot, such as "pdf", becomes ".pdf". If
    /// the name is taken, it tries "yyyy-MM-dd(1)", then "(2)", and so on. The check is per
    /// extension, so a CSV and a PDF from the same run can share the same stem.
    /// </summary>
    public string GetFilename(string extension)
    {
        var folder = _appState.Settings.DocumentHealthySettings.OutputFolder;
        var filenamePart = $"{DateTime.Now:yyyy-MM-dd}";
        var fullFilename = Path.Combine(folder, filenamePart);
        if (!extension.StartsWith("."))
        {
            extension = "." + extension;
        }
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        var count = 1;
        while (File.Exists(fullFilename + extension))
        {
            // The date is read again on every pass, so a loop that runs past midnight switches to
            // the new date.
            filenamePart = $"{DateTime.Now:yyyy-MM-dd}({count})";
            fullFilename = Path.Combine(folder, filenamePart);
            count++;
        }
        return fullFilename + extension;
    }
}
