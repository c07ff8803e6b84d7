using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

using CsvHelper;
using CsvHelper.Configuration;
using FluentValidation.Results;

using Microsoft.EntityFrameworkCore;

using ObbeVia.BO;
using ObbeVia.DA;
using ObbeVia.Interfaces;

namespace ObbeVia.BL;

public class ImportManager
{
    private readonly ILogService _logger;
    private readonly IAppState _appState;

    public ImportManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }

    /// <summary>
    /// Checks if a CSV file has already been imported based on its filename
    /// </summary>
    /// <param name="fileName">The filename to check</param>
    /// <returns>True if the file has already been imported</returns>
    public async Task<bool> IsFileAlreadyImported(string fileName, CsvImportType importType)
    {
        using var ctxData = new DataDbContext();
        return ctxData.CsvImportSet.Any(ci => ci.FileName == fileName && ci.ImportType == importType);
    }

    /// <summary>
    /// Imports exam data from a CSV file
    /// </summary>
    /// <param name="fileName">The filename of the CSV file</param>
    /// <param name="csvStream">Stream containing the CSV data</param>
    /// <returns>List of imported exams</returns>
    public async Task<ImportInfo> ImportExamsFromCsvAsync(string fileName, Stream csvStream, CsvImportType importType)
    {
        var _importInfo = new ImportInfo
        {
            Status = "Import fehlgeschlagen",
            CssClass = "error"
        };
        int imported = 0;
        int mailing = 0;

        if (csvStream == null)
        {
            throw new ArgumentNullException(nameof(csvStream));
        }

        string[] header;
        var csvImport = new CsvImport
        {
            FileName = fileName,
            ImportDateTime = DateTime.Now,
            ImportType = importType
        };
        var sendLogs = new List<SendLog>();

        // Load contact data for email lookup
        using var ctxData = new DataDbContext();

        // Datensätze der letzten 7 Tage einlesen
        var contactDataDictionary = await ctxData.ContactDataSet
           .Where(c => c.CreationDateTime > DateTime.Now.AddDays(-7))
           .ToDictionaryAsync(c => c.ScreeningID, c => c);

        var enc = _appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" ? Encoding.Latin1 : Encoding.UTF8;

        // CSV configuration
        var config = new CsvConfiguration(CultureInfo.GetCultureInfo("de"))
        {
            Delimiter = ";",
            Encoding = enc,
            MissingFieldFound = null,
            HeaderValidated = null,
            IgnoreBlankLines = true,
            BadDataFound = null,
            TrimOptions = TrimOptions.Trim
        };

        // Create CSV reader
        using var reader = new StreamReader(csvStream, enc, true, -1, true);
        using var csv = new CsvReader(reader, config);

        // Register the class map
        Dictionary<string, string> csvMap = new Dictionary<string, string>();

        switch (_appState.Settings.DatabaseSettings.ScreeningSystem)
        {
            case "MammaSoft":
                csvMap = ObbeVia.BO.ExamCsvMaps.CsvMaps["MammaSoftExam"];
                break;
            case "QuadeNo":
                csvMap = ObbeVia.BO.ExamCsvMaps.CsvMaps["QuadeNoExam" + importType.ToString()];
                break;
        }

        await csv.ReadAsync();
        csv.ReadHeader();
        header = csv.Context.Reader.HeaderRecord;

        var expectedHeaders = csvMap.Values.Where(h => !h.StartsWith("?", StringComparison.Ordinal)).ToList();
        var missingHeaders = expectedHeaders.Where(h => !header.Contains(h, StringComparer.OrdinalIgnoreCase)).ToList();
        if (missingHeaders.Any())
        {
            throw new InvalidOperationException("Die CSV-Datei hat nicht das erwartete Layout. Bitte überprüfen Sie die Spaltenüberschriften.");
        }

        var map = new DefaultClassMap<BaseExam>();

        if (_appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
        {
            // Map properties by name instead of index
            foreach (var mapping in csvMap)
            {
                Debugger.Log(1, "CSV", typeof(ObbeVia.BO.MammaSoftExam).ToString() + "|" + typeof(ObbeVia.BO.MammaSoftExam).GetProperty(mapping.Key)?.ToString());
                map.Map(typeof(ObbeVia.BO.MammaSoftExam), typeof(ObbeVia.BO.MammaSoftExam).GetProperty(mapping.Key), true).Name(mapping.Value.Replace("?", ""));
            }
        }
        else
        {
            // Map properties by name instead of index
            foreach (var mapping in csvMap)
            {
                Debugger.Log(1, "CSV", typeof(ObbeVia.BO.QuadeNoExam).ToString() + "|" + typeof(ObbeVia.BO.QuadeNoExam).GetProperty(mapping.Key)?.ToString());
                map.Map(typeof(ObbeVia.BO.QuadeNoExam), typeof(ObbeVia.BO.QuadeNoExam).GetProperty(mapping.Key), true).Name(mapping.Value.Replace("?", ""));
            }
        }

        csv.Context.RegisterClassMap(map);

        // Read records asynchronously
        IAsyncEnumerable<BaseExam> records;
        string sidField = "";
        if (_appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
        {
            records = csv.GetRecordsAsync<MammaSoftExam>();
            sidField = "ScreeningID";
        }
        else
        {
            records = csv.GetRecordsAsync<QuadeNoExam>();
            sidField = "Screeningfallnummer";
        }

        // Create a collection to hold all imported exams
        var importedExams = new List<BaseExam>();
        try
        {
            await foreach (var record in records)
            {
                // Associate the import with this exam
                record.CsvImport = csvImport;
                record.SendLogs = sendLogs;
                record.SendState = SendStates.PrintLetter;

                // email lookup
                var sid = record.GetType().GetProperty(sidField).GetValue(record).ToString();

                if (contactDataDictionary.TryGetValue(sid, out var contactData))
                {
                    record.Email = contactData.Email;
                }
                if (!string.IsNullOrEmpty(record.Email)) // Keine E-Mail => Brief an diesen Kunden senden
                {
                    record.SendState = SendStates.SendMail;
                    mailing++;
                }

                importedExams.Add(record);
            }
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, "ImportManager.ImportExamsFromCsvAsync", ex);

            throw new InvalidOperationException($"Fehler beim Einlesen der CSV-Datei: {ex.Message}", ex);
        }

        if (importedExams.Count == 0)
        {
            _importInfo.Status = "Keine Datensätze zum Importieren gefunden.";
            _importInfo.CssClass = "error";
            return _importInfo;
        }

        try
        {

            // set imported values
            csvImport.imported = importedExams.Count;
            csvImport.mailed = mailing;
            csvImport.printed = importedExams.Count - mailing;

            // Save to database
            ctxData.ExamSet.AddRange(importedExams);
            imported = await ctxData.SaveChangesAsync();
            if (imported > 0)
            {
                imported--; // ohne Stammdatensatz
            }
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, "Fehler beim Speichern der Importdaten", ex);
            throw new InvalidOperationException($"Fehler beim Speichern der Importdaten: {ex.Message}", ex);
        }
        _importInfo.Status = "Import erfolgreich!";
        _importInfo.CssClass = "success";
        _importInfo.imported = imported;
        _importInfo.mailing = mailing;
        _importInfo.printing = imported - mailing;


        ApiManager apiManager = new ApiManager(_logger, _appState);

        await apiManager.SubmitTelemetryDataAsync(new Telemetry()); // Telemetriedaten an den Server senden

        return _importInfo;
    }

    /// <summary>
    /// Gets information about the most recent import
    /// </summary>
    /// <returns>Information about the last import</returns>
    public async Task<ImportInfo> GetLastImportInfoAsync(CsvImportType importType)
    {
        ImportInfo importInfo;

        using var ctxData = new DataDbContext();

        // Neuester Import
        var lastImport = await ctxData.CsvImportSet
            .Where(ci => ci.ImportType == importType)
          .OrderByDescending(ci => ci.ImportDateTime)
            .FirstOrDefaultAsync();

        importInfo = new ImportInfo
        {
            Status = "Kein Import vorhanden",
            CssClass = "warning"
        };
        if (lastImport != null)
        {
            importInfo.Status = "Letzter Import";
            importInfo.CssClass = "success";
            importInfo.LastImportID = lastImport.CsvImportID;
            importInfo.LastImportFileName = lastImport.FileName;
            importInfo.LastImportDateTime = lastImport.ImportDateTime;
            importInfo.LastImportType = lastImport.ImportType;

            // Datensätze zu Mail-Versand zählen.
            var exams = await ctxData.ExamSet
           .Where(e => e.CsvImportID == lastImport.CsvImportID)
           .ToListAsync();
            importInfo.imported = exams.Count;
            importInfo.mailing = exams.Count(e => e.SendState == SendStates.SendMail || e.SendState == SendStates.MailSent);
            importInfo.printing = exams.Count(e => e.SendState == SendStates.PrintLetter || e.SendState == SendStates.ReadyToPrint);
        }

        return importInfo;
    }

    /// <summary>
    /// Löscht einen Import und alle zugehörigen Exam-Datensätze
    /// </summary>
    /// <param name="importId">ID des zu löschenden Imports</param>
    /// <returns>True, wenn die Löschung erfolgreich war</returns>
    public async Task<bool> DeleteImportAsync(int importId)
    {
        try
        {
            using var ctxData = new DataDbContext();

            // Import laden
            var importToDelete = await ctxData.CsvImportSet
                .FirstOrDefaultAsync(ci => ci.CsvImportID == importId);

            if (importToDelete == null)
            {
                return false;
            }

            ctxData.CsvImportSet.Remove(importToDelete);
            await ctxData.SaveChangesAsync();

            _logger.Log(MMLogLevel.Information, $"Import mit ID {importId} wurde gelöscht", new { importToDelete.FileName });
            return true;
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, $"Fehler beim Löschen des Imports mit ID {importId}: {ex.Message}", ex);
            return false;
        }
    }
}
