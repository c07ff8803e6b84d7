/*
 * Imports screening CSV files into one of three per-module databases (Healthy, Abnormal, Doctors),
 * and answers queries about earlier imports, deletes them and queues them again.
 * ImportExamsFromCsvAsync reads the file with CsvHelper under a column map chosen by the
 * configured screening system. It gathers parse, column-count, entity and row-validation errors
 * and saves exams only when no blocking error occurred; for Doctors imports it first gathers
 * doctors keyed by a normalized address hash and hands them to SaveDoctorsImportAsync. QuadeNo
 * Doctors files branch early into ImportQuadeNoDoctorsCsvAsync, which detects a simple or grouped
 * layout and then uses the same doctor saving path. Each public call creates its own DbContext and
 * disposes it at the end, so the injected logger and application settings are the only state
 * shared between calls.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Microsoft.EntityFrameworkCore;
using ObbeVia.BL.Doctors;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;
using ObbeVia.BO.Validators.Csv;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace ObbeVia.BL.Common
{
    public partial class ImportManager
    {
        /// <summary>
        /// Settings in _appState select the screening system, which decides the CSV encoding, the
        /// column map, the exam type created and whether a Healthy import is repeated as a Doctors
        /// import. _logger receives every caught exception and is passed on to ApiManager and the
        /// KIM search queue.
        /// </summary>
        private readonly ILogService _logger;
        private readonly IAppState _appState;

        public ImportManager(ILogService logger, IAppState appState)
        {
            _logger = logger;
            _appState = appState;
        }

        /// <summary>
        /// Turns a CsvHelper reading exception into a German message in parseErrors and reports
        /// whether that worked. The config hooks pass back the negation. A collected error
        /// therefore returns false, so CsvHelper does not rethrow and skips the row. A failure
        /// inside this method returns true and lets the original exception reach the catch block
        /// around the enumeration.
        /// </summary>
        private static bool TryCollectReadingError(ReadingExceptionOccurredArgs args, List<string> parseErrors)
        {
            try
            {
                var ex = args.Exception;
                // Row falls back to 0 when the exception carries no parser context, so the message
                // then names row 0.
                var rowNumber = ex.Context?.Parser?.Row ?? 0;
                if (ex is TypeConverterException tce)
                {
                    var raw = tce.Text ?? string.Empty;
                    var colName = tce.MemberMapData?.Names?.FirstOrDefault() ?? string.Empty;
                    var colIndex = tce.MemberMapData?.Index ?? -1;
                    // MemberMapData.Index is zero-based and -1 when no index is mapped. An index
                    // of 2 is shown as column 3, and -1 is shown as "?".
                    var colDisplay = colIndex >= 0 ? (colIndex + 1).ToString() : "?";
                    var colNameDisplay = string.IsNullOrEmpty(colName) ? string.Empty : $" ({colName})";
                    parseErrors.Add($"In Zeile {rowNumber}, Spalte {colDisplay}{colNameDisplay} ist ein ungültiger Wert: \"{raw}\"");
                }
                else
                {
                    // Other exceptions carry no converted text. The column therefore comes from
                    // the reader's current field index and the header row, and the raw value is
                    // cut back out of the raw record with SplitCsvLine, using the ';' delimiter
                    // that every configuration in this class uses.
                    var colIndex = ex.Context?.Reader?.CurrentIndex ?? -1;
                    var header = ex.Context?.Reader?.HeaderRecord;
                    string colName = (colIndex >= 0 && header != null && colIndex < header.Length) ? header[colIndex] : string.Empty;
                    string raw = string.Empty;
                    var rowRaw = ex.Context?.Parser?.RawRecord ?? string.Empty;
                    // Without a known column or a raw record the value stays empty, and with no
                    // column at all the shorter message without column details is written.
                    if (colIndex >= 0 && rowRaw.Length > 0)
                    {
                        // The raw record keeps the quotes and may keep the line ending, so
                        // surrounding quotes and whitespace are stripped from the field; a doubled
                        // quote inside the field stays doubled.
                        var fields = SplitCsvLine(rowRaw, ';');
                        if (colIndex < fields.Count)
                            raw = fields[colIndex].Trim('"').Trim();
                    }
                    var colNameDisplay = string.IsNullOrEmpty(colName) ? string.Empty : $" ({colName})";
                    if (colIndex >= 0)
                        parseErrors.Add($"In Zeile {rowNumber}, Spalte {colIndex + 1}{colNameDisplay} ist ein ungültiger Wert: \"{raw}\"");
                    else
                        parseErrors.Add($"In Zeile {rowNumber}: Ungültiger Wert oder fehlerhafte Formatierung.");
                }
                return true;
            }
            catch
            {
                // Any exception while building the message is swallowed here, so the caller can
                // fall back to CsvHelper's own exception.
                return false;
            }
        }

        /// <summary>
        /// Liest eine einzelne CSV-Zeile in ihre quote-bewussten Felder (passend zum CsvHelper-Parser).
        /// </summary>
        private static List<string> SplitCsvLine(string line, char delimiter)
        {
            // Walks the line once with index i, which always points at the start of the next
            // field. Quoted fields are returned with their quotes, and plain fields are cut at the
            // next delimiter. Example with ';': a;"b;c";d yields a, "b;c" and d. A trailing
            // delimiter yields a final empty field, because the loop also runs when i equals the
            // length: a; yields a and an empty string.
            var fields = new List<string>();
            int i = 0;
            while (i <= line.Length)
            {
                if (i < line.Length && line[i] == '"')
                {
                    int end = i + 1;
                    while (end < line.Length)
                    {
                        // A quote ends the field only when no second quote follows it. A doubled
                        // quote is stepped over as an escaped quote, so "a""b" stays one field. An
                        // unclosed quote runs to the end of the line.
                        if (line[end] == '"' && (end + 1 >= line.Length || line[end + 1] != '"')) break;
                        if (line[end] == '"') end++; // escaped ""
                        end++;
                    }
                    // Math.Min keeps Substring inside the line when the closing quote is missing
                    // and end has reached the length.
                    fields.Add(line.Substring(i, Math.Min(end + 1, line.Length) - i));
                    i = end + 1;
                    // Only a delimiter directly after the closing quote is skipped; any other
                    // character there becomes the start of the next field.
                    if (i < line.Length && line[i] == delimiter) i++;
                }
                else
                {
                    // IndexOf returns -1 on the last field, so that field runs to the end of the
                    // line and i moves past the length, which ends the loop.
                    int next = line.IndexOf(delimiter, i);
                    if (next < 0) next = line.Length;
                    fields.Add(line.Substring(i, next - i));
                    i = next + 1;
                }
            }
            return fields;
        }

        /// <summary>
        /// Checks the row the parser has just read for numeric character entities and against the
        /// header's column count, adding German messages to the two lists. It never throws and
        /// returns nothing, so the caller later decides from the list sizes whether the import
        /// stops.
        /// </summary>
        private static void TryCollectRowErrors(IParser parser, int expectedColumns, List<string> columnCountErrors, List<string> invalidCharErrors)
        {
            var rowNumber = parser.Row;

            // An entity such as &#252; in the raw row is reported even when the column count is
            // correct, and it blocks the whole import.
            if (CsvNumericEntity.Contains(parser.RawRecord))
                invalidCharErrors.Add($"Zeile {rowNumber}: enthält ungültige Sonderzeichen im Format &#0000; " + $"(z. B. &#252;). Bitte über die CSV-Analyse/Korrektur ersetzen.");

            // Count is the number of fields CsvHelper split the row into; when it equals the
            // header length the check ends at once.
            var count = parser.Count;
            if (count == expectedColumns) return;

            // Tolerant: Durch Zusammenführen der entity-aufgesplitteten Felder ergibt sich die erwartete Spaltenzahl.
            var rawFields = parser.Record;
            // An entity such as &#252; ends in ';', so the delimiter splits it into an extra
            // field. Example: with 5 header columns such a row arrives with 6 fields; if
            // MergeSplitEntities joins them back into 5, no column-count message is added. The
            // entity message above still stops the import.
            if (rawFields != null)
            {
                var merged = CsvNumericEntity.MergeSplitEntities(rawFields, ';');
                if (merged.Length == expectedColumns) return;
            }

            // Reached only when neither the raw nor the merged field count equals the header
            // length, and also when Record is null.
            columnCountErrors.Add($"Zeile {rowNumber}: Die Zeile hat {count} Spalten, erwartet werden {expectedColumns} " + $"(wie in der Überschriftenzeile). Bitte korrigieren.");
        }

        /// <summary>
        /// Matches only on the stored file name and module; the file content is not compared.
        /// </summary>
        public async Task<bool> IsFileAlreadyImported(string fileName, ProgramModule importType)
        {
            using var ctxData = CreateDataDbContext(importType);
            return await ctxData.Set<CsvImport>().AnyAsync(ci => ci.FileName == fileName && ci.ImportType == importType);
        }

        /// <summary>
        /// Returns an ImportInfo for most outcomes, including empty files and layout or row errors.
        /// It throws ArgumentNullException for a null stream and InvalidOperationException when
        /// saving fails. Entity, column-count and validation errors block the whole file. Rows that
        /// CsvHelper could not convert are skipped and only listed in Errors, even on success.
        /// </summary>
        public async Task<ImportInfo> ImportExamsFromCsvAsync(string fileName, Stream csvStream, ProgramModule importType, string? correctionInfoJson = null)
        {
            List<string> parseErrors;
            string[]? header;
            // Starts as a failure. Status and CssClass become success only after the data is
            // saved, and the piggyback step at the end checks CssClass for that.
            var _importInfo = new ImportInfo { Status = "Import fehlgeschlagen", CssClass = "error" };
            var importCount = 0;
            var mailing = 0;
            var kimSearchStarted = false;

            if (csvStream == null) throw new ArgumentNullException(nameof(csvStream));

            // UseHealthyImports: Der Healthy-Import wird anschließend zusätzlich als Doctors-Import übernommen.
            // Der Stream ist nicht wiederverwendbar -> Bytes puffern.
            var piggybackBytes = default(byte[]);
            // The Healthy file is repeated as a Doctors import only for MammaSoft with
            // UseHealthyImports set. The recursive call passes ProgramModule.Doctors, so it never
            // meets this condition again and the repetition happens once.
            var piggyback = importType == ProgramModule.Healthy && _appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" && _appState.Settings.KimSettings.UseHealthyImports;
            if (piggyback)
            {
                // The caller's stream is read to its end here and replaced by a MemoryStream over
                // the copy, so the Healthy read below and the later Doctors read each get their
                // own stream over the same bytes.
                using var bufferStream = new MemoryStream();
                await csvStream.CopyToAsync(bufferStream);
                piggybackBytes = bufferStream.ToArray();
                csvStream = new MemoryStream(piggybackBytes);
            }

            // csvImport is not added to a DbSet here. It reaches the database through the
            // CsvImport navigation of the saved exams or of the doctors' exams, or through the
            // explicit Add in SaveDoctorsImportAsync when no doctor was collected.
            var csvImport = new CsvImport
            {
                FileName = fileName,
                ImportDateTime = DateTime.Now,
                ImportType = importType,
                CorrectionInfoJson = correctionInfoJson
            };
            // This one list instance is assigned to every exam of this import, including the
            // QuadeNo doctor exams built further down.
            var sendLogs = new List<SendLog>();

            using var ctxData = CreateDataDbContext(importType);
            Dictionary<string, ContactData> contactDataDictionary = new Dictionary<string, ContactData>();
            // Contact data is loaded only for Healthy and Abnormal imports, only for entries
            // created in the last 30 days, and keyed by ScreeningID. ToDictionaryAsync throws when
            // two such entries share a ScreeningID, and that exception propagates to the caller
            // because no try block surrounds it.
            if (importType != ProgramModule.Doctors)
            {
                contactDataDictionary = await ctxData.Set<ContactData>().Where(c => c.CreationDateTime > DateTime.Now.AddDays(-30)).ToDictionaryAsync(c => c.ScreeningID, c => c);
            }

            // QuadeNo Doctors files have their own layout (simple or grouped) and never go through
            // the generic exam mapping below.
            if (_appState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo" && importType == ProgramModule.Doctors)
            {
                // The QuadeNo Doctors path takes over the stream, csvImport and sendLogs. The cast
                // holds because CreateDataDbContext returns a DoctorsDataDbContext for
                // ProgramModule.Doctors.
                return await ImportQuadeNoDoctorsCsvAsync(csvStream, csvImport, sendLogs, (DoctorsDataDbContext)ctxData);
            }

            // MammaSoft files are read as Latin1 and all others as UTF-8; the StreamReader below
            // still lets a byte order mark override this choice.
            var csvEncoding = _appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" ? Encoding.Latin1 : Encoding.UTF8;
            parseErrors = new List<string>();
            // German culture governs number and date conversion. With MissingFieldFound and
            // HeaderValidated set to null, short rows and missing columns do not throw. Required
            // columns are instead checked by hand after the header is read, and short rows are
            // caught by TryCollectRowErrors. TrimOptions.Trim strips whitespace around every field
            // before conversion.
            CsvConfiguration config = new CsvConfiguration(CultureInfo.GetCultureInfo("de"))
            {
                Delimiter = ";",
                Encoding = csvEncoding,
                // Kann vorkommen (DorrotraSoft)
                MissingFieldFound = null,
                HeaderValidated = null,
                IgnoreBlankLines = true,
                BadDataFound = args =>
                {
                    // BadDataFound only records a message and the row is still processed, so the
                    // import can still succeed with this message listed in Errors.
                    var rowNumber = args.Context?.Parser?.Row ?? 0;
                    parseErrors.Add( $"Zeile {rowNumber}: Ungültige Daten im Feld \"{args.Field}\" (evtl. falsches Trennzeichen oder fehlerhafte Anführungszeichen).");
                },
                ReadingExceptionOccurred = args => !TryCollectReadingError(args, parseErrors),
                TrimOptions = TrimOptions.Trim
            };

            // leaveOpen keeps csvStream open after the reader is disposed, true enables byte order
            // mark detection, and -1 selects the default buffer size.
            using (var reader = new StreamReader(csvStream, csvEncoding, true, -1, leaveOpen: true))
            using (var csv = new CsvReader(reader, config))
            {
                // Screening systems other than MammaSoft and QuadeNo keep the empty map, so no
                // column is required or mapped and the rows are read as QuadeNoExam.
                var csvMap = new Dictionary<string, string>();
                switch (_appState.Settings.DatabaseSettings.ScreeningSystem)
                {
                    case "MammaSoft":
                        csvMap = ExamCsvMaps.CsvMaps["MammaSoftExam"];
                        break;
                    case "QuadeNo":
                        // Healthy and abnormal QuadeNo files share one header set.
                        csvMap = ExamCsvMaps.CsvMaps["QuadeNoExamHealthy"];
                        break;
                }

                // The first ReadAsync only moves onto the header row; false means the stream holds
                // no row at all.
                if (!await csv.ReadAsync())
                {
                    _importInfo.Status = $"Die CSV-Datei ist leer.";
                    _importInfo.CssClass = "error";
                    return _importInfo;
                }
                csv.ReadHeader();
                header = csv.Context.Reader.HeaderRecord;

                // A map value that starts with "?" marks an optional column. It is left out of the
                // required list but is still mapped below with the "?" removed, so a value of ?X
                // requires nothing and binds to header X when that header is present.
                var requiredHeaders = csvMap.Values
                    .Where(h => !h.StartsWith("?", StringComparison.Ordinal))
                    .ToList();

                // Header names are compared without regard to case, and a null header makes every
                // required column count as missing. All missing names are reported in one message,
                // and nothing more is read.
                var missingHeaders = requiredHeaders.Where(h => header == null || !header.Contains(h, StringComparer.OrdinalIgnoreCase)).ToList();
                if (missingHeaders.Count > 0 )
                {
                    _importInfo.Status = $"Die CSV-Datei hat nicht das erwartete Layout.";
                    _importInfo.CssClass = "error";
                    _importInfo.Errors.Add($"Folgende erwartete Spalten fehlen oder sind anders benannt: {string.Join(", ", missingHeaders)}");                    
                    return _importInfo;
                }

                // Each map entry pairs an exam property name (key) with a CSV header (value), and
                // each key must be a property name of the concrete exam type. The map is declared
                // for BaseExam, but its members are taken from MammaSoftExam or QuadeNoExam.
                var classMap = new DefaultClassMap<BaseExam>();
                if (_appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
                {
                    foreach (var m in csvMap)
                    {
                        Debugger.Log(1, "CSV",typeof(MammaSoftExam).ToString() + "|" + typeof(MammaSoftExam).GetProperty(m.Key)?.ToString());
                        // As in the QuadeNo branch, every "?" is removed from the column name.
                        classMap.Map(typeof(MammaSoftExam), typeof(MammaSoftExam).GetProperty(m.Key)!, true).Name(new string[] { m.Value.Replace("?", "") });
                    }
                }
                else
                {
                    foreach (var m in csvMap)
                    {
                        Debugger.Log(1, "CSV", typeof(QuadeNoExam).ToString() + "|" + typeof(QuadeNoExam).GetProperty(m.Key)?.ToString());
                        classMap.Map(typeof(QuadeNoExam), typeof(QuadeNoExam).GetProperty(m.Key)!, true).Name(new string[] { m.Value.Replace("?", "") });
                    }                        
                }

                csv.Context.RegisterClassMap(classMap);

                // sidField names the exam property that holds the screening ID; it is read by
                // reflection in the loop to look up contact data.
                string sidField = "";
                IAsyncEnumerable<BaseExam> examRecords;
                if (_appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
                {
                    examRecords = csv.GetRecordsAsync<MammaSoftExam>();
                    sidField = "ScreeningID";
                }
                else
                {
                    examRecords = csv.GetRecordsAsync<QuadeNoExam>();
                    sidField = "Screeningfallnummer";
                }
                var records = new List<BaseExam>();
                // Holds the doctors collected from the rows, keyed by normalized address hash with
                // ordinal comparison; in this method it is filled only for MammaSoft Doctors
                // imports.
                var doctorsByHash = new Dictionary<string, Doctor>(StringComparer.Ordinal);

                var columnCountErrors = new List<string>();
                var invalidCharErrors = new List<string>();
                // The header length is the column count that every data row must match; it is 0
                // when there is no header.
                var expectedColumns = header?.Length ?? 0;

                // groupedQuadeNoDoctors is false because grouped QuadeNo files never reach this
                // method; the variant picks the row validator for this system and module.
                var validationVariant = CsvRowValidatorFactory.ResolveVariant(_appState.Settings.DatabaseSettings.ScreeningSystem, importType, groupedQuadeNoDoctors: false);
                var rowValidator = CsvRowValidatorFactory.Create(validationVariant);
                var validationErrors = new List<string>();

                try
                {
                    // Records are produced lazily, so csv.Parser always describes the row behind
                    // the current entry. Rows whose conversion failed and were collected by
                    // TryCollectReadingError are skipped and never appear here.
                    await foreach (var entry in examRecords)
                    {
                        // Errors only accumulate and the loop goes on, so every faulty row of the
                        // file is reported in one pass.
                        TryCollectRowErrors(csv.Parser, expectedColumns, columnCountErrors, invalidCharErrors);

                        // Zeilen-basierte Validierung: Semantik wird über die Rohwerte geprüft.
                        var rawRecord = csv.Parser.Record;
                        if (rawRecord != null)
                        {
                            var validationContext = new CsvRowValidationContext
                            {
                                Row = new StringArrayCsvRow(rawRecord),
                                Header = header ?? Array.Empty<string>(),
                                Variant = validationVariant
                            };
                            var validationResult = rowValidator.Validate(validationContext);
                            foreach (var failure in validationResult.Errors)
                            {
                                // Only failures whose PropertyName starts with "cell:" reach the
                                // user, numbered with the parser's row; failures under any other
                                // property name are dropped.
                                if (failure.PropertyName.StartsWith("cell:", StringComparison.Ordinal))
                                    validationErrors.Add($"Zeile {csv.Parser.Row}: {failure.ErrorMessage}");
                            }
                        }

                        // Each exam starts as printing. An e-mail address from recent contact data
                        // replaces the one read from the file, and any non-empty address switches
                        // the exam to mailing and counts it in mailing.
                        entry.CsvImport = csvImport;
                        entry.SendLogs = sendLogs;
                        entry.SendState = SendStates.Printing;
                        var sid = entry.GetType().GetProperty(sidField).GetValue(entry).ToString();
                        if (contactDataDictionary.TryGetValue(sid, out ContactData? cd))
                        {
                            entry.Email = cd.Email;
                        }

                        if (!string.IsNullOrEmpty(entry.Email))
                        {
                            entry.SendState = SendStates.Mailing;
                            mailing++;
                        }

                        // Doctors are gathered only from MammaSoft rows in Doctors imports, once
                        // from the Hausarzt and once from the Facharzt columns. Both calls pass
                        // the same exam object twice, once as MammaSoftExam and once as BaseExam.
                        if (entry is MammaSoftExam msExam) { 
                            if (importType == ProgramModule.Doctors)
                            {
                                RegisterDoctorFromMammaSoftRecord(msExam, DoctorType.Hausarzt, doctorsByHash, entry);
                                RegisterDoctorFromMammaSoftRecord(msExam, DoctorType.Facharzt, doctorsByHash, entry);
                            }
                        }
                        records.Add(entry);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while reading ends the import. This includes one that
                    // CsvHelper rethrows because TryCollectReadingError failed. The exception
                    // message is reported first, followed by the parse errors gathered so far.
                    _logger.Log(MMLogLevel.Error, "ImportManager.ImportExamsFromCsvAsync", ex);
                    _importInfo.Status = $"Fehler beim Einlesen der CSV-Datei.";
                    _importInfo.CssClass = "error";
                    _importInfo.Errors.Add(ex.Message);
                    _importInfo.Errors.AddRange(parseErrors);
                    return _importInfo;
                }
                
                // All three error kinds stop the import and all their messages are listed. The
                // status names the first kind present, checked in the order entities, column
                // count, validation. Example: rows that raise one entity message and two
                // column-count messages give the entity status and list all three, followed by any
                // validation and parse errors.
                if (invalidCharErrors.Count > 0 || columnCountErrors.Count > 0 || validationErrors.Count > 0)
                {
                    _importInfo.Status = invalidCharErrors.Count > 0
                        ? "Die CSV-Datei enthält ungültige Sonderzeichen (&#0000;)."
                        : columnCountErrors.Count > 0
                            ? "Die CSV-Datei enthält Zeilen mit falscher Spaltenanzahl."
                            : "Die CSV-Datei enthält ungültige Werte.";
                    _importInfo.CssClass = "error";
                    _importInfo.Errors.AddRange(invalidCharErrors);
                    _importInfo.Errors.AddRange(columnCountErrors);
                    _importInfo.Errors.AddRange(validationErrors);
                    _importInfo.Errors.AddRange(parseErrors);
                    return _importInfo;
                }

                // Healthy and Doctors imports refuse the whole file when any MammaSoft row has an
                // Abklaerungstermin, and AllowCorrection is set to false. QuadeNo exams are not
                // checked here.
                if (importType != ProgramModule.Abnormal)
                {
                    var problemaessigRows = records.Where(r => r is MammaSoftExam mr && mr.Abklaerungstermin != null).ToList();
                    if (problemaessigRows.Any())
                    {
                        _importInfo.Status = "Die CSV-Datei enthält auffällige Untersuchungen (die Spalte \"Abklärungstermin\" ist gefüllt) und kann hier nicht importiert werden.";
                        _importInfo.CssClass = "error";
                        _importInfo.AllowCorrection = false;
                        return _importInfo;
                    }
                }

                // Reached when every row was skipped by conversion errors or the file had only a
                // header. The status tells these cases apart by whether parse errors exist.
                if (records.Count == 0)
                {
                    _importInfo.Status = parseErrors.Count > 0
                        ? "Fehler beim Einlesen der CSV-Datei."
                        : "Keine Datensätze zum Importieren gefunden.";
                    _importInfo.CssClass = "error";
                    _importInfo.Errors.AddRange(parseErrors);
                    return _importInfo;
                }

                try
                {

                    // The statistics are set on csvImport before saving because the import row is
                    // inserted together with the exams. Healthy imports store 0 mailed and 0
                    // printed, and Abnormal imports store the split by mailing. For Doctors
                    // imports SaveDoctorsImportAsync overwrites these values.
                    csvImport.ExamsStats.imported = records.Count;
                    csvImport.ExamsStats.mailed = importType == ProgramModule.Healthy ? 0 : mailing;
                    csvImport.ExamsStats.printed = importType == ProgramModule.Healthy ? 0 : records.Count - mailing;
                    if (importType == ProgramModule.Doctors)
                    {
                        (importCount, kimSearchStarted) = await SaveDoctorsImportAsync((DoctorsDataDbContext)ctxData, csvImport, doctorsByHash, records);
                    }
                    else
                    {
                        // AddRange also tracks csvImport, which every exam reaches through its
                        // navigation, so one SaveChangesAsync stores both.
                        ctxData.Set<BaseExam>().AddRange(records);
                        importCount = await ctxData.SaveChangesAsync();
                        // SaveChangesAsync counts every written row, including the single
                        // CsvImport row. Subtracting one leaves the exam count: 10 exams give 11,
                        // then 10.
                        if (importCount > 0) importCount--;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Log(MMLogLevel.Error, "Fehler beim Speichern der Importdaten", ex);
                    // Save failures are logged and rethrown wrapped, unlike read failures, which
                    // come back as an ImportInfo.
                    throw new InvalidOperationException("Fehler beim Speichern der Importdaten: " + ex.Message, ex);
                }
            }

            // Printed is importCount minus mailing: 10 saved exams with 4 e-mail addresses show 4
            // mailed and 6 printed. For Healthy imports this shown split differs from the 0 mailed
            // and 0 printed stored on csvImport.
            _importInfo.Status = "Import erfolgreich!";
            _importInfo.CssClass = "success";
            _importInfo.ExamsStats.imported = importCount;
            _importInfo.ExamsStats.mailed = mailing;
            _importInfo.ExamsStats.printed = importCount - mailing;

            if (parseErrors.Count > 0)
            {
                _importInfo.Errors.AddRange(parseErrors);
            }

            // Doctors imports replace the shown numbers with those SaveDoctorsImportAsync stored
            // on csvImport, because importCount there is the record count and not the number of
            // stored exams.
            if (importType == ProgramModule.Doctors)
            {
                _importInfo.ExamsStats.imported = csvImport.ExamsStats.imported;
                _importInfo.ExamsStats.mailed = csvImport.ExamsStats.mailed;
                _importInfo.ExamsStats.printed = csvImport.ExamsStats.printed;
                _importInfo.DoctorsStats.imported = csvImport.DoctorsStats.imported;
                _importInfo.DoctorsStats.duplicates = csvImport.DoctorsStats.duplicates;
                _importInfo.KimSearchStarted = kimSearchStarted;                
            }

            // Telemetry is submitted only on the success path, before the piggyback import, which
            // submits its own telemetry.
            var apiManager = new ApiManager(_logger, _appState);
            await apiManager.SubmitTelemetryDataAsync(new Telemetry());

            // UseHealthyImports: die gepufferte Datei zusätzlich als Doctors-Import übernehmen.
            if (piggyback && piggybackBytes != null && _importInfo.CssClass == "success")
            {
                try
                {
                    // The Doctors import reads the buffered bytes from a new stream. Its outcome
                    // is only logged, and any exception is logged and swallowed, so it never
                    // changes the Healthy result returned below. No correction info is passed on,
                    // and no check for an earlier import of the same file name is made.
                    using var bufferStream = new MemoryStream(piggybackBytes);
                    var doctorsInfo = await ImportExamsFromCsvAsync(fileName, bufferStream, ProgramModule.Doctors);
                    _logger.Log(MMLogLevel.Info, "UseHealthyImports: Arzt-Benachrichtigungen aus unauffälligem Import übernommen", new { doctorsInfo.Status, doctorsInfo.DoctorsStats.imported, doctorsInfo.DoctorsStats.duplicates });
                }
                catch (Exception ex)
                {
                    _logger.Log(MMLogLevel.Error, "UseHealthyImports: Fehler beim Übernehmen der Arzt-Benachrichtigungen aus dem unauffälligen Import", ex);
                }
            }

            return _importInfo;
        }

        /// <summary>
        /// Finds the newest import of the module by ImportDateTime and recounts its exams from
        /// their current SendState, so the numbers reflect sending done since the import. Doctor
        /// counts, by contrast, come from the stored import row.
        /// </summary>
        public async Task<ImportInfo> GetLastImportInfoAsync(ProgramModule importType)
        {
            using var ctxData = CreateDataDbContext(importType);

            var lastImport = await ctxData
                .Set<CsvImport>()
                .Where(ci => ci.ImportType == importType)
                .OrderByDescending(ci => ci.ImportDateTime)
                .FirstOrDefaultAsync();

            var importInfo = new ImportInfo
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

                // All exams of the import are loaded and counted in memory. States outside the two
                // named pairs count only toward imported.
                var examsOfImport = await ctxData.Set<BaseExam>()
                    .Where(e => e.CsvImportID == lastImport.CsvImportID)
                    .ToListAsync();
                importInfo.ExamsStats.imported = examsOfImport.Count;
                // FailedMail counts neither as mailed nor as printed.
                importInfo.ExamsStats.mailed = examsOfImport.Count(e => e.SendState == SendStates.Mailing || e.SendState == SendStates.Mailed);
                importInfo.ExamsStats.printed = examsOfImport.Count(e => e.SendState == SendStates.Printing || e.SendState == SendStates.Printed);

                if (importType == ProgramModule.Doctors)
                {
                    importInfo.DoctorsStats.imported = lastImport.DoctorsStats.imported;
                    importInfo.DoctorsStats.duplicates = lastImport.DoctorsStats.duplicates;
                }
            }

            return importInfo;
        }

        public async Task<List<CsvImportExamsInfo>> GetCsvImportsWithExamsInfoAsync(ProgramModule importType)
        {
            // Only Healthy and Abnormal are accepted; any other module throws ArgumentException.
            // The list is ordered newest first and read without tracking, and its numbers are the
            // statistics stored on each import row, not recounted from the exams.
            if (importType != ProgramModule.Healthy && importType != ProgramModule.Abnormal)
                throw new ArgumentException("GetCsvImportsWithExamsInfoAsync unterstützt nur Healthy- und Abnormal-Importe.", nameof(importType));
            using var ctxData = CreateDataDbContext(importType);
            return await ctxData.Set<CsvImport>()
                .AsNoTracking()
                .Where(ci => ci.ImportType == importType)
                .OrderByDescending(ci => ci.ImportDateTime)
                .Select(ci => new CsvImportExamsInfo
                {
                    CsvImportID = ci.CsvImportID,
                    FileName = ci.FileName,
                    ImportDateTime = ci.ImportDateTime,
                    ImportType = ci.ImportType,
                    updated = ci.updated,
                    imported = ci.ExamsStats.imported,
                    mailed = ci.ExamsStats.mailed,
                    printed = ci.ExamsStats.printed,
                    returned = ci.ExamsStats.returned,
                    mailedLater = ci.ExamsStats.mailedLater,
                    printedLater = ci.ExamsStats.printedLater,
                    CorrectionInfoJson = ci.CorrectionInfoJson
                })
                .ToListAsync();
        }

        /// <summary>
        /// Returns true when the import existed and was removed. Returns false when no import with
        /// this ID and module exists, or when any step throws; errors are logged and never
        /// rethrown.
        /// </summary>
        public async Task<bool> DeleteImportAsync(int importId, ProgramModule importType)
        {
            try
            {
                using (var ctxData = CreateDataDbContext(importType))
                {
                    var importToDelete = await ctxData.Set<CsvImport>()
                        .FirstOrDefaultAsync(ci => ci.CsvImportID == importId && ci.ImportType == importType);

                    if (importToDelete == null)
                    {
                        return false;
                    }

                    // Doctors-Modul: vorab die Ärzte des Imports ermitteln, um danach verwaiste Ärzte zu entfernen
                    // und den SendState der verbleibenden Ärzte neu zu bewerten.
                    List<string>? candidateDoctorHashes = null;
                    // The doctor hashes are gathered before the import row is removed, while the
                    // import's exams can still be found by CsvImportID.
                    if (importType == ProgramModule.Doctors && ctxData is DoctorsDataDbContext docCtxPre)
                    {
                        candidateDoctorHashes = await GetDoctorHashesForImportAsync(docCtxPre, importId);
                    }

                    // The removal is saved first, so the orphan check and the send-state recount
                    // run against data without this import.
                    ctxData.Set<CsvImport>().Remove(importToDelete);
                    await ctxData.SaveChangesAsync();

                    // Both follow-up steps run only for Doctors imports that had linked doctors.
                    // The deletion is already saved, so if one of these steps throws, the method
                    // returns false although the import is gone.
                    if (candidateDoctorHashes != null && candidateDoctorHashes.Count > 0 && ctxData is DoctorsDataDbContext doctorsCtxPost)
                    {
                        var orphaned = await DeleteOrphanedDoctorsAsync(doctorsCtxPost, candidateDoctorHashes);
                        if (orphaned > 0)
                            _logger.Log(MMLogLevel.Info, $"{orphaned} verwaiste Ärzte nach dem Löschen von Import {importId} entfernt", new { importType });

                        await RecomputeSendStateForSurvivorsAsync(doctorsCtxPost, importId, candidateDoctorHashes);
                    }

                    _logger.Log(MMLogLevel.Info, $"Import mit ID {importId} wurde gelöscht", new { importToDelete.FileName, importType });
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, $"Fehler beim Löschen des Imports mit ID {importId}: {ex.Message}", ex);
                return false;
            }
        }

        /// <summary>Liefert die NormalizedHashes der Ärzte, deren Exams (genau über ExamID) dem gegebenen Import zugehören.</summary>
        private static async Task<List<string>> GetDoctorHashesForImportAsync(DoctorsDataDbContext ctx, int importId)
        {
            // examIds stays a query, so EF Core sends it as a subquery inside the Contains filter
            // and the hashes come back in one round trip. Distinct lists a doctor that is linked
            // to several exams only once.
            var examIds = ctx.ExamSet
                .Where(e => e.CsvImportID == importId)
                .Select(e => e.ExamID);

            return await ctx.Set<DoctorExamLink>()
                .Where(l => examIds.Contains(l.ExamID))
                .Select(l => l.DoctorNormalizedHash)
                .Distinct()
                .ToListAsync();
        }

        /// <summary>
        /// Marks the exams or doctors of an import for sending again and returns how many were
        /// marked. It returns 0 when the import does not exist for this module and -1 on any error.
        /// </summary>
        public async Task<int> ResendImportAsync(int importId, ProgramModule importType, SendStates? channel = null)
        {
            // Ohne echten Kanal (z.B. fehlender Pfad/Parameter) weiterhin "alle manuell zustellbaren + offenen" vormerken.
            if (channel is not (SendStates.Mailing or SendStates.Printing))
                channel = null;

            try
            {
                using var ctxData = CreateDataDbContext(importType);
                var impExists = await ctxData.Set<CsvImport>().AnyAsync(ci => ci.CsvImportID == importId && ci.ImportType == importType);
                if (!impExists) return 0;

                // Doctors imports are handled by ResendDoctorsImportAsync with the doctors
                // context; every other module re-queues exams.
                var count = importType == ProgramModule.Doctors && ctxData is DoctorsDataDbContext doctorsCtx
                    ? await ResendDoctorsImportAsync(doctorsCtx, importId, channel)
                    : await ResendExamsImportAsync(ctxData, importId, channel);

                _logger.Log(MMLogLevel.Info, $"Import {importId} zum erneuten Versand vorgemerkt ({count} Benachrichtigungen)", new { importType, channel });
                return count;
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, $"Fehler beim erneuten Vormerken des Imports {importId}: {ex.Message}", ex);
                return -1;
            }
        }

        /// <summary>Ist der Versand für diesen Send-Zustand noch offen bzw. in Bearbeitung?</summary>
        private static bool IsPendingSend(SendStates state) => state is SendStates.Mailing or SendStates.FailedMail or SendStates.Printing;

        /// <summary>
        /// Ordnet den letzten Send-Zustand dem Kanal (E-Mail/Brief) zu, über den erneut versendet wird.
        /// Andere Zustände bleiben unverändert.
        /// </summary>
        private static SendStates MapLastSendToPendingChannel(SendStates lastSendState) => lastSendState switch
        {
            SendStates.Mailing or SendStates.FailedMail or SendStates.Mailed => SendStates.Mailing,
            SendStates.Printed => SendStates.Printing,
            _ => lastSendState
        };

        /// <summary>
        /// Loads every exam of the import with its send logs, resets SendState in memory and saves
        /// once. Without a channel, every exam is re-queued. With a channel, only exams are
        /// re-queued whose last send went through that channel, that are not already pending and,
        /// for e-mail, that have an address.
        /// </summary>
        private static async Task<int> ResendExamsImportAsync(DbContext ctxData, int importId, SendStates? channel)
        {
            var exams = await ctxData.Set<BaseExam>()
                .Include(e => e.SendLogs)
                .Where(e => e.CsvImportID == importId)
                .ToListAsync();

            var count = 0;
            foreach (var exam in exams)
            {
                // The latest log has the newest SendDateTime, with a missing time sorting as
                // oldest; on equal times the higher SendLogID wins.
                var lastSendLog = exam.SendLogs.OrderByDescending(l => l.SendDateTime ?? DateTime.MinValue).ThenByDescending(l => l.SendLogID).FirstOrDefault();

                if (channel is { } ch)
                {
                    // Example with channel Mailing: a last log of Mailed or FailedMail maps to
                    // Mailing and passes, while a last log of Printed maps to Printing and is
                    // skipped. An exam currently in Printing or FailedMail is also skipped,
                    // because it is still pending.
                    if (lastSendLog == null || MapLastSendToPendingChannel(lastSendLog.SendState) != ch) continue;
                    if (IsPendingSend(exam.SendState)) continue;
                    if (ch == SendStates.Mailing && string.IsNullOrWhiteSpace(exam.Email)) continue;
                }

                // Without a send log the channel follows the address: an empty or blank e-mail
                // prints, otherwise the exam is mailed. With a log, a state the mapping does not
                // cover is written back unchanged and still counted.
                exam.SendState = lastSendLog != null
                    ? MapLastSendToPendingChannel(lastSendLog.SendState)
                    : string.IsNullOrWhiteSpace(exam.Email) ? SendStates.Printing : SendStates.Mailing;
                count++;
            }

            await ctxData.SaveChangesAsync();
            return count;
        }

        /// <summary>
        /// Every module other than Abnormal and Doctors, Healthy included, gets the Healthy
        /// context; the caller owns the context and disposes it.
        /// </summary>
        private static DbContext CreateDataDbContext(ProgramModule importType) => importType switch
        {
            ProgramModule.Abnormal => new AbnormalDataDbContext(),
            ProgramModule.Doctors => new DoctorsDataDbContext(),
            _ => new HealthyDataDbContext(),
        };

        // Hilfsmethoden

        /// <summary>
        /// Legt den Haus- bzw. Facharzt des Exams an (oder findet ihn wieder) und ordnet ihm den Exam zu,
        /// sofern für diesen Arzt eine Ergebnismitteilung gewünscht ist.
        /// </summary>
        private static void RegisterDoctorFromMammaSoftRecord(
            MammaSoftExam exam,
            DoctorType doctorType,
            Dictionary<string, Doctor> doctorsByHash,
            BaseExam currentExam)
        {
            // Only a flag of exactly "1" after trimming requests a notification. A null, empty or
            // any other value leaves the exam without this doctor.
            var notificationRequested = doctorType switch
            {
                DoctorType.Hausarzt => string.Equals(exam.HAErgebnismitteilung?.Trim(), "1", StringComparison.Ordinal),
                DoctorType.Facharzt => string.Equals(exam.FAErgebnismitteilung?.Trim(), "1", StringComparison.Ordinal),
                _ => false
            };

            if (!notificationRequested) return;

            var doctorAddress = BuildDoctorAddress(exam, doctorType);
            doctorAddress.ClearStandortNameIfRedundant();
            var normalized = doctorAddress.ToNormalized();
            // The address is normalized and hashed after ClearStandortNameIfRedundant, so the hash
            // reflects the cleaned address; an empty hash skips the doctor.
            var hash = normalized.BuildHash();
            if (string.IsNullOrWhiteSpace(hash)) return;

            // Rows naming the same doctor share one Doctor object. When the Hausarzt and Facharzt
            // hashes are equal, the second call finds the doctor created with the first call's
            // type and only adds the exam.
            var doctor = FindDoctorByHash(doctorsByHash, hash);
            if (doctor == null)
            {
                doctor = new Doctor
                {
                    NormalizedHash = hash,
                    Type = doctorType,
                    Address = doctorAddress,
                    AddressNormalized = normalized,
                    AliasAddresses = [],
                    Exams = []
                };
                doctorsByHash[hash] = doctor;
            }

            // The Contains check keeps one doctor from holding the same exam twice.
            if (!doctor.Exams.Contains(currentExam))
            {
                doctor.Exams.Add(currentExam);
            }
        }

        /// <summary>
        /// Looks the hash up as a key first, then scans the alias addresses of every collected
        /// doctor for a matching NormalizedHash, returning the first hit or null.
        /// </summary>
        private static Doctor? FindDoctorByHash(Dictionary<string, Doctor> doctorsByHash, string hash)
        {
            if (doctorsByHash.TryGetValue(hash, out var direct)) return direct;
            return doctorsByHash.Values
                .FirstOrDefault(d => d.AliasAddresses != null && d.AliasAddresses.Any(a => a.NormalizedHash == hash));
        }

        private static DoctorAddress BuildDoctorAddress(MammaSoftExam exam, DoctorType doctorType)
        {
            // Hausarzt takes the HA columns; every other type, not only Facharzt, takes the FA
            // columns.
            if (doctorType == DoctorType.Hausarzt)
            {
                return new DoctorAddress
                {
                    Titel = exam.HATitel,
                    Vorname = exam.HAVorname,
                    Nachname = exam.HANachname,
                    Namenszusatz = exam.HANamenszusatz,
                    StandortName = exam.HAStandortName,
                    AnredeKollegial = exam.HAAnredeKollegial,
                    AnredeFoermlich = exam.HAAnredeFoermlich,
                    Telefon = exam.HATelefon,
                    Fax = exam.HAFax,
                    Mail = exam.HAMail,
                    StrasseHnr = exam.HAStrasseHausnummer,
                    PLZ = exam.HAPLZ,
                    Ort = exam.HAOrt
                };
            }

            return new DoctorAddress
            {
                Titel = exam.FATitel,
                Vorname = exam.FAVorname,
                Nachname = exam.FANachname,
                Namenszusatz = exam.FANamenszusatz,
                StandortName = exam.FAStandortName,
                AnredeKollegial = exam.FAAnredeKollegial,
                AnredeFoermlich = exam.FAAnredeFoermlich,
                Telefon = exam.FATelefon,
                Fax = exam.FAFax,
                Mail = exam.FAMail,
                StrasseHnr = exam.FAStrasseHausnummer,
                PLZ = exam.FAPLZ,
                Ort = exam.FAOrt
            };
        }

        /// <summary>
        /// Gleicht die Arzt-Exam-Zuordnungen des Imports mit bereits gespeicherten Zuordnungen (ScreeningID + Untersuchungsdatum) ab:
        /// doppelte Zuordnungen werden verworfen, Zuordnungen anderer Ärzte desselben Typs werden ersetzt.
        /// Ärzte ohne verbleibende Exams werden aus dem Dictionary entfernt.
        /// </summary>
        private async Task DeduplicateMammaSoftDoctorExamsAsync(DoctorsDataDbContext doctorsContext, CsvImport csvImport, Dictionary<string, Doctor> doctorsByHash, List<BaseExam> records)
        {
            // Only MammaSoft data is matched against stored links; for other systems all collected
            // links are kept unchanged.
            if (_appState.Settings.DatabaseSettings.ScreeningSystem != "MammaSoft") return;

            // Flattens the collected doctors into doctor-exam pairs; an exam linked to both a
            // Hausarzt and a Facharzt forms two pairs.
            var doctorExams = new List<(Doctor Doctor, MammaSoftExam Exam)>();
            foreach (var doctor in doctorsByHash.Values)
            {
                foreach (var exam in doctor.Exams.OfType<MammaSoftExam>())
                {
                    doctorExams.Add((doctor, exam));
                }
            }

            // The distinct, non-empty screening IDs of the pairs limit the database query. With
            // none of them, or with no stored exam for them, nothing changes.
            var candidateScreeningIds = doctorExams
                .Select(p => p.Exam.ScreeningID)
                .Where(s => !string.IsNullOrEmpty(s))
                .Distinct(StringComparer.Ordinal)
                .ToList();

            if (candidateScreeningIds.Count == 0) return;

            var existingExamData = await doctorsContext.Set<BaseExam>().OfType<MammaSoftExam>()
                .Where(e => candidateScreeningIds.Contains(e.ScreeningID))
                .Select(e => new { e.ExamID, e.ScreeningID, e.Untersuchungsdatum })
                .ToListAsync();

            if (existingExamData.Count == 0) return;

            // Stored links and the types of their doctors are loaded in two queries; links whose
            // doctor hash is not found in DoctorSet are ignored later.
            var existingExamIds = existingExamData.Select(e => e.ExamID).ToList();
            var existingLinks = await doctorsContext.Set<DoctorExamLink>()
                .Where(l => existingExamIds.Contains(l.ExamID))
                .ToListAsync();
            var linkHashes = existingLinks
                .Select(l => l.DoctorNormalizedHash)
                .Distinct(StringComparer.Ordinal)
                .ToList();

            var linkTypeByHash = linkHashes.Count == 0
                ? new Dictionary<string, DoctorType>(StringComparer.Ordinal)
                : await doctorsContext.DoctorSet
                    .Where(d => linkHashes.Contains(d.NormalizedHash))
                    .Select(d => new { d.NormalizedHash, d.Type })
                    .ToDictionaryAsync(d => d.NormalizedHash, d => d.Type, StringComparer.Ordinal);

            var examDataById = existingExamData.ToDictionary(e => e.ExamID);
            // Groups the stored links by screening ID and exam date. Each entry holds the doctor
            // type, the doctor hash and the link entity, so incoming pairs can be matched per exam
            // and per type.
            var existingDoctorIdsByScreening = new Dictionary<(string ScreeningId, DateOnly? Untersuchungsdatum), List<(DoctorType doctorType, string hash, DoctorExamLink link)>>();
            foreach (var link in existingLinks)
            {
                if (!examDataById.TryGetValue(link.ExamID, out var ed)) continue;
                if (!linkTypeByHash.TryGetValue(link.DoctorNormalizedHash, out var doctorType)) continue;
                var key = (ed.ScreeningID, ed.Untersuchungsdatum);
                if (!existingDoctorIdsByScreening.TryGetValue(key, out var entries))
                {
                    entries = [];
                    existingDoctorIdsByScreening[key] = entries;
                }
                entries.Add((doctorType, link.DoctorNormalizedHash, link));
            }

            // examsWithExistingLinks gathers exams dropped as exact repeats, and duplicatedLinks
            // gathers stored links to be replaced. Example: a stored Hausarzt link to doctor H1
            // for the same screening ID and date as an incoming Hausarzt pair with H1 makes the
            // pair a repeat and adds one duplicate. An incoming pair with H2 instead marks the H1
            // link for removal.
            var examsWithExistingLinks = new HashSet<BaseExam>();
            var duplicatedLinks = new HashSet<DoctorExamLink>();
            foreach (var (doctor, screeningExam) in doctorExams)
            {
                var screeningKey = (screeningExam.ScreeningID, screeningExam.Untersuchungsdatum);
                if (!existingDoctorIdsByScreening.TryGetValue(screeningKey, out var entries))
                    continue;

                // Only stored links of the same doctor type are compared, so a Facharzt link never
                // blocks or replaces a Hausarzt link.
                var existingForDoctorType = entries.Where(e => e.doctorType == doctor.Type).ToList();
                if (existingForDoctorType.Count == 0)
                    continue;

                // When one stored link matches this doctor, none of the other stored links of that
                // type are removed, even if their hashes differ.
                if (existingForDoctorType.Any(e => string.Equals(e.hash, doctor.NormalizedHash, StringComparison.Ordinal)))
                {
                    // Exakt derselbe Exam + Arzt: Importwunsch nicht doppelt verarbeiten.
                    doctor.Exams.Remove(screeningExam);
                    examsWithExistingLinks.Add(screeningExam);
                    csvImport.DoctorsStats.duplicates++;
                }
                else
                {
                    // Neuere Information für denselben Exam: alte Arzt-Link-Einträge durch den neueren ersetzen.
                    foreach (var l in existingForDoctorType)
                    {
                        duplicatedLinks.Add(l.link);
                    }
                }
            }

            // RemoveRange only marks the links; they are deleted by the next SaveChangesAsync in
            // SaveDoctorsImportAsync.
            if (duplicatedLinks.Count > 0)
            {
                doctorsContext.Set<DoctorExamLink>().RemoveRange(duplicatedLinks);
            }

            // Exams, die keinem Arzt mehr zugeordnet sind, nicht importieren.
            foreach (var exam in examsWithExistingLinks)
            {
                // An exam stays in records while any doctor still holds it, for example when only
                // its Hausarzt was a repeat but its Facharzt is new.
                if (doctorsByHash.Values.Any(d => d.Exams.Contains(exam)))
                    continue;
                records.Remove(exam);
            }

            // Ärzte entfernen, deren Exams alle verworfen wurden.
            foreach (var hash in doctorsByHash
                         .Where(kvp => kvp.Value.Exams.Count == 0)
                         .Select(kvp => kvp.Key)
                         .ToList())
            {
                // A doctor removed here is not saved, not marked for sending and not searched by
                // KIM in the caller.
                doctorsByHash.Remove(hash);
            }
        }

        /// <summary>
        /// Stores a Doctors import in steps whose order matters. Duplicates are pruned, new doctors
        /// are added and known ones extended, and the changes are saved so csvImport gets its key.
        /// The doctors are then marked with that key, alias assignments are restored, a KIM search
        /// is queued and the statistics are recounted from the database. Exams reach the database
        /// only through a doctor's Exams collection, so records held by no doctor are not added
        /// here.
        /// </summary>
        private async Task<(int ImportedExamCount, bool KimSearchStarted)> SaveDoctorsImportAsync(
            DoctorsDataDbContext doctorsContext,
            CsvImport csvImport,
            Dictionary<string, Doctor> doctorsByHash,
            List<BaseExam> records)
        {
            await DeduplicateMammaSoftDoctorExamsAsync(doctorsContext, csvImport, doctorsByHash, records);
            var incomingDoctors = doctorsByHash.Values.ToList();
            var incomingHashes = incomingDoctors.Select(d => d.NormalizedHash).ToList();

            // Known doctors for all incoming hashes are loaded with their exams in one query,
            // keyed by hash.
            var existingDoctors = incomingHashes.Count == 0
                ? new Dictionary<string, Doctor>(StringComparer.Ordinal)
                : await doctorsContext.DoctorSet
                    .Include(d => d.Exams)
                    .Where(d => incomingHashes.Contains(d.NormalizedHash))
                    .ToDictionaryAsync(d => d.NormalizedHash, StringComparer.Ordinal);

            var addedDoctors = new List<Doctor>();
            var doctorsToMarkForSending = new List<Doctor>();
            var matchedAliases = new List<Doctor>();
            foreach (var doctor in incomingDoctors)
            {
                if (existingDoctors.TryGetValue(doctor.NormalizedHash, out var existing))
                {
                    // For a known doctor, the incoming type replaces the stored one and new exams
                    // are appended; the stored address is kept.
                    existing.Type = doctor.Type;
                    existing.LastUpdateDateTime = DateTime.Now;

                    foreach (var exam in doctor.Exams)
                    {
                        if (!existing.Exams.Contains(exam))
                        {
                            existing.Exams.Add(exam);
                        }
                    }

                    // Every known doctor whose hash appears in this file is marked again, even
                    // when all its exams were already linked.
                    doctorsToMarkForSending.Add(existing);

                    // Treffer auf einen bereits als Alias erkannten Arzt: nach dem Import erneut dem kanonischen Arzt zuordnen.
                    if (existing.CanonicalDoctorNormalizedHash != null)
                    {
                        matchedAliases.Add(existing);
                    }
                }
                else
                {
                    doctor.LastUpdateDateTime = DateTime.Now;
                    // A new doctor starts on its pending channel (print until the KIM search finds
                    // an address); MarkPendingForSend below leaves NotSending, the manual exclusion, alone.
                    doctor.SendState = doctor.PendingSendState;
                    addedDoctors.Add(doctor);
                    doctorsToMarkForSending.Add(doctor);
                }
            }

            if (addedDoctors.Count > 0)
            {
                doctorsContext.DoctorSet.AddRange(addedDoctors);
            }

            // Ärzte-Import ohne verwertbare Arzt-Zeilen: trotzdem als Import anlegen.
            if (incomingDoctors.Count == 0)
            {
                // Without incoming doctors no exam carries csvImport into the database, so the
                // import row is added explicitly; otherwise it arrives through the doctors' exams.
                doctorsContext.Set<CsvImport>().Add(csvImport);
            }

            // This save assigns csvImport.CsvImportID, which the marking loop below needs; before
            // it the key is not yet set.
            await doctorsContext.SaveChangesAsync();

            // Betroffene Ärzte für diesen Import zum Versand vormerken.
            foreach (var doctor in doctorsToMarkForSending)
            {
                // Append and ToArray build a new array from the old IDs plus this one; an ID
                // already present is not added again.
                if (!doctor.SendCsvImportIds.Contains(csvImport.CsvImportID))
                {
                    doctor.SendCsvImportIds = doctor.SendCsvImportIds.Append(csvImport.CsvImportID).ToArray();
                }
                doctor.MarkPendingForSend();
            }
            await doctorsContext.SaveChangesAsync();

            if (matchedAliases.Count > 0)
            {
                // Doctors already recognized as aliases were extended above as standalone rows.
                // After saving, each distinct one is assigned to its canonical doctor again; this
                // is skipped when the canonical doctor no longer exists.
                foreach (var alias in matchedAliases.DistinctBy(d => d.NormalizedHash))
                {
                    if (string.IsNullOrEmpty(alias.CanonicalDoctorNormalizedHash)) continue;
                    var canonical = await doctorsContext.DoctorSet
                        .Include(d => d.Exams)
                        .FirstOrDefaultAsync(d => d.NormalizedHash == alias.CanonicalDoctorNormalizedHash);
                    if (canonical != null)
                    {
                        await DoctorsManager.AssignAsAliasAsync(doctorsContext, canonical, alias);
                    }
                }
                await doctorsContext.SaveChangesAsync();
            }

            var aliasedHashes = new HashSet<string>(StringComparer.Ordinal);
            // Standort alias reconciliation runs for MammaSoft only and returns the hashes it
            // turned into aliases.
            if (_appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
            {
                aliasedHashes = await DoctorsManager.ReconcileStandortAliasesAsync(doctorsContext, incomingHashes, _logger);
            }

            // The KIM search covers each incoming hash once, leaving out hashes that were
            // reconciled as aliases here or matched as aliases above.
            var matchedAliasHashes = matchedAliases.Select(d => d.NormalizedHash).ToHashSet(StringComparer.Ordinal);
            var hashesToSearch = incomingHashes
                .Where(h => !aliasedHashes.Contains(h) && !matchedAliasHashes.Contains(h))
                .Distinct(StringComparer.Ordinal).ToList();
            var kimSearchStarted = false;
            if (hashesToSearch.Count > 0 && !Debugger.IsAttached)
            {
                // The queue call is not awaited, so the import returns while the search runs, and
                // only a faulted task is logged. With a debugger attached no search is queued and
                // kimSearchStarted stays false.
                KimSearchQueue.EnqueueAsync(_logger, _appState, hashesToSearch).ContinueWith(t =>
                {
                    if (t.Exception != null)
                    {
                        _logger.Log(MMLogLevel.Error, "Fehler beim asynchronen Start der KIM-Suche", t.Exception);
                    }
                }, TaskContinuationOptions.OnlyOnFaulted);
                kimSearchStarted = true;
            }

            // Statistics are recounted from the database for canonical doctors that have exams of
            // this import. DoctorsStats.imported is the number of such doctors and
            // ExamsStats.imported the sum of their exam counts, so an exam linked to two doctors
            // counts twice. Example: doctor A with e1 and e2 and doctor B with e2 give counts 2
            // and 1, so 3 exams and 2 doctors.
            var importedExamsPerDoctor = await doctorsContext.DoctorSet
                .Where(d => d.CanonicalDoctorNormalizedHash == null
                    && d.Exams.Any(e => e.CsvImportID == csvImport.CsvImportID))
                .Select(d => d.Exams.Count(e => e.CsvImportID == csvImport.CsvImportID))
                .ToListAsync();
            csvImport.ExamsStats.imported = importedExamsPerDoctor.Sum();
            csvImport.ExamsStats.mailed = 0;
            csvImport.ExamsStats.printed = 0;
            csvImport.DoctorsStats.imported = importedExamsPerDoctor.Count;
            await doctorsContext.SaveChangesAsync();

            // The returned count is the size of records after pruning, not the number of stored
            // exams; both callers take the stored statistics instead.
            return (records.Count, kimSearchStarted);
        }

        /// <summary>
        /// Parst eine gruppierte QuadeNo-Arzt/Teilnehmerinnen-Zeile: "Name (geb.: DD.MM.YYYY), wohnhaft Strasse HNr, PLZ Ort, aufgenommen am: DD.MM.YYYY in: ME, Fall-Nr.: SID[, Gewebedichte: X]".
        /// Gewebedichte ist optional.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex GroupedTeilnehmerinRegex = new(
            @"^(?<name>.+?)\s*\(geb\.:\s*(?<gd>\d{2}\.\d{2}\.\d{4})\)\s*,\s*wohnhaft\s+(?<str>.+?)\s*,\s*(?<plz>\d{5})\s+(?<ort>.+?)\s*,\s*aufgenommen am:\s*(?<adat>\d{2}\.\d{2}\.\d{4})\s*in:\s*(?<me>.+?)\s*,\s*Fall-Nr\.:\s*(?<sid>\d+)(?:\s*,\s*Gewebedichte:\s*(?<gewebe>.+?))?\s*$",
            System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.CultureInvariant);

        /// <summary>
        /// Entfernt das Zeilenende-Zeichen '#' der gruppierten QuadeNo-Datei und liefert den bereinigten Inhalt als neuen Stream.
        /// </summary>
        private static Stream StripGroupedTerminator(Stream src)
        {
            // Reads the whole buffered file as text from its start, honoring a byte order mark,
            // and returns the cleaned text as new UTF-8 bytes in a stream that the caller
            // disposes.
            src.Position = 0;
            string content;
            using (var reader = new StreamReader(src, Encoding.UTF8, true, -1, leaveOpen: true))
            {
                content = reader.ReadToEnd();
            }
            // Removes a '#' directly before each LF or CRLF, keeping the line break, and then a
            // final '#' at the very end. For example, A;B#\r\n1;2# becomes A;B\r\n1;2, and a '#'
            // anywhere else stays.
            content = System.Text.RegularExpressions.Regex.Replace(content, @"#(\r?\n)", "$1");
            if (content.EndsWith("#", StringComparison.Ordinal)) content = content[..^1];
            return new MemoryStream(Encoding.UTF8.GetBytes(content));
        }

        /// <summary>
        /// Imports a QuadeNo Doctors file in one of two layouts: simple, with one participant per
        /// row, or grouped, with one doctor per row and all that doctor's participants in one
        /// column. Either way each row yields exams and one doctor, which SaveDoctorsImportAsync
        /// stores. Entity and column-count errors stop the import, rows that fail conversion are
        /// skipped and listed, and no row validator runs here.
        /// </summary>
        private async Task<ImportInfo> ImportQuadeNoDoctorsCsvAsync(Stream csvStream, CsvImport csvImport, List<SendLog> sendLogs, DoctorsDataDbContext doctorsContext)
        {
            var importInfo = new ImportInfo { Status = "Import fehlgeschlagen", CssClass = "error" };

            // The stream is buffered so the header line can be peeked; the peek reader reads
            // ahead, so Position is reset to 0 after it.
            using var buffered = new MemoryStream();
            await csvStream.CopyToAsync(buffered);
            buffered.Position = 0;
            string firstLine;
            using (var peek = new StreamReader(buffered, Encoding.UTF8, leaveOpen: true))
            {
                firstLine = await peek.ReadLineAsync() ?? string.Empty;
            }
            buffered.Position = 0;
            // Gruppierte Datei erkennen: Kopfzeile enthält die Spalte mit allen Teilnehmerinnen des Arztes.
            bool grouped = firstLine.Split(';').Any(h => h.Trim().TrimEnd('#').Equals("Alle Teilnehmerinnen des Arztes", StringComparison.OrdinalIgnoreCase));
            // The layout is stored on the import row. The header check trims a trailing '#'
            // because grouped files end every line with one.
            csvImport.doctorsGrouped = grouped;
            // Only grouped files are rewritten without their '#' terminators; simple files are
            // parsed directly from the buffer.
            var processedStream = grouped ? StripGroupedTerminator(buffered) : buffered;

            try
            {
                var mapKey = grouped ? "QuadeNoDoctorsGrouped" : "QuadeNoDoctorsSimple";
                var csvMap = QuadeNoDoctorCsvMaps.Maps[mapKey];
                var parseErrors = new List<string>();

                // Uses the same reading rules as the generic exam import, except that the encoding
                // is always UTF-8.
                var config = new CsvConfiguration(CultureInfo.GetCultureInfo("de"))
                {
                    Delimiter = ";",
                    Encoding = Encoding.UTF8,
                    MissingFieldFound = null,
                    HeaderValidated = null,
                    IgnoreBlankLines = true,
                    BadDataFound = args =>
                    {
                        var rowNumber = args.Context?.Parser?.Row ?? 0;
                        parseErrors.Add($"Zeile {rowNumber}: Ungültige Daten im Feld \"{args.Field}\" (evtl. falsches Trennzeichen oder fehlerhafte Anführungszeichen).");
                    },
                    ReadingExceptionOccurred = args => !TryCollectReadingError(args, parseErrors),
                    TrimOptions = TrimOptions.Trim
                };

                using (var reader = new StreamReader(processedStream, Encoding.UTF8, true, -1, leaveOpen: true))
                using (var csv = new CsvReader(reader, config))
                {
                    if (!await csv.ReadAsync())
                    {
                        importInfo.Status = $"Die CSV-Datei ist leer.";
                        importInfo.CssClass = "error";
                        return importInfo;
                    }
                    csv.ReadHeader();
                    var header = csv.Context.Reader.HeaderRecord ?? Array.Empty<string>();

                    // As in the generic import, map values prefixed with "?" are optional, and
                    // every other name must appear in the header, compared without regard to case.
                    var requiredHeaders = csvMap.Values.Where(h => !h.StartsWith("?", StringComparison.Ordinal)).ToList();
                    var missingHeaders = requiredHeaders.Where(h => !header.Contains(h, StringComparer.OrdinalIgnoreCase)).ToList();
                    if (missingHeaders.Count > 0)
                    {
                        importInfo.Status = $"Die CSV-Datei hat nicht das erwartete Layout.";
                        importInfo.CssClass = "error";
                        importInfo.Errors.Add($"Folgende erwartete Spalten fehlen oder sind anders benannt: {string.Join(", ", missingHeaders)}");
                        return importInfo;
                    }

                    var classMap = new DefaultClassMap<QuadeNoDoctorImportRow>();
                    foreach (var m in csvMap)
                    {
                        // Unlike the exam import, a map key without a matching property stops with
                        // a named InvalidOperationException, which propagates to the caller.
                        var pi = typeof(QuadeNoDoctorImportRow).GetProperty(m.Key) ?? throw new InvalidOperationException($"QuadeNoDoctorImportRow hat keine Property '{m.Key}'");
                        classMap.Map(typeof(QuadeNoDoctorImportRow), pi, true).Name(m.Value.Replace("?", ""));
                    }
                    csv.Context.RegisterClassMap(classMap);

                    var records = new List<BaseExam>();
                    var doctorsByHash = new Dictionary<string, Doctor>(StringComparer.Ordinal);

                    var columnCountErrors = new List<string>();
                    var invalidCharErrors = new List<string>();
                    var expectedColumns = header.Length;

                    try
                    {
                        // Each row is checked for entity and column-count errors and turned into
                        // one exam (simple layout) or zero or more exams (grouped layout); its
                        // doctor is then registered with those exams.
                        await foreach (var row in csv.GetRecordsAsync<QuadeNoDoctorImportRow>())
                        {
                            TryCollectRowErrors(csv.Parser, expectedColumns, columnCountErrors, invalidCharErrors);

                            List<QuadeNoExam> examsFromRow;
                            if (!grouped)
                            {
                                examsFromRow = [BuildQuadeNoExamFromRow(row, csvImport, sendLogs)];
                            }
                            else
                            {
                                examsFromRow = ParseGroupedTeilnehmerinnen(row, csvImport, sendLogs);
                            }

                            foreach (var e in examsFromRow) records.Add(e);

                            // A grouped row whose participant column yields no exams still
                            // registers its doctor, with no exams.
                            RegisterDoctorFromQuadeNoRow(row, examsFromRow, doctorsByHash);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(MMLogLevel.Error, "ImportManager.ImportQuadeNoDoctorsCsvAsync", ex);
                        importInfo.Status = $"Fehler beim Einlesen der CSV-Datei.";
                        importInfo.CssClass = "error";
                        importInfo.Errors.Add(ex.Message);
                        importInfo.Errors.AddRange(parseErrors);
                        return importInfo;
                    }

                    if (invalidCharErrors.Count > 0 || columnCountErrors.Count > 0)
                    {
                        importInfo.Status = invalidCharErrors.Count > 0
                            ? "Die CSV-Datei enthält ungültige Sonderzeichen (&#0000;)."
                            : "Die CSV-Datei enthält Zeilen mit falscher Spaltenanzahl.";
                        importInfo.CssClass = "error";
                        importInfo.Errors.AddRange(invalidCharErrors);
                        importInfo.Errors.AddRange(columnCountErrors);
                        importInfo.Errors.AddRange(parseErrors);
                        return importInfo;
                    }

                    // The import stops only when neither exams nor doctors were collected, so a
                    // file with doctors but no parseable participants is still saved.
                    if (records.Count == 0 && doctorsByHash.Count == 0)
                    {
                        importInfo.Status = parseErrors.Count > 0 ? "Fehler beim Einlesen der CSV-Datei." : "Keine Datensätze zum Importieren gefunden.";
                        importInfo.CssClass = "error";
                        importInfo.Errors.AddRange(parseErrors);
                        return importInfo;
                    }

                    bool kimSearchStarted;
                    // Only the second value of the tuple is used; the statistics shown come from
                    // csvImport after saving.
                    try
                    {
                        (_, kimSearchStarted) = await SaveDoctorsImportAsync(doctorsContext, csvImport, doctorsByHash, records);
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(MMLogLevel.Error, "Fehler beim Speichern der QuadeNo-Doctors-Importdaten", ex);
                        throw new InvalidOperationException("Fehler beim Speichern der Importdaten: " + ex.Message, ex);
                    }

                    importInfo.Status = "Import erfolgreich!";
                    importInfo.CssClass = "success";
                    importInfo.ExamsStats.imported = csvImport.ExamsStats.imported;
                    importInfo.ExamsStats.mailed = csvImport.ExamsStats.mailed;
                    importInfo.ExamsStats.printed = csvImport.ExamsStats.printed;
                    importInfo.DoctorsStats.imported = csvImport.DoctorsStats.imported;
                    importInfo.DoctorsStats.duplicates = csvImport.DoctorsStats.duplicates;
                    importInfo.KimSearchStarted = kimSearchStarted;
                    if (parseErrors.Count > 0)
                    {
                        importInfo.Errors.AddRange(parseErrors);
                    }
                    var apiManager = new ApiManager(_logger, _appState);
                    await apiManager.SubmitTelemetryDataAsync(new Telemetry());
                    return importInfo;
                }
            }
            finally
            {
                // Disposes the stripped copy made for grouped files; buffered itself is disposed
                // by its using declaration.
                if (!ReferenceEquals(processedStream, buffered))
                    processedStream.Dispose();
            }
        }

        /// <summary>
        /// Copies the doctor columns of a QuadeNo row into an address whose normalized hash
        /// identifies the doctor.
        /// </summary>
        private static DoctorAddress BuildDoctorAddressFromQuadeNo(QuadeNoDoctorImportRow row)
        {
            return new DoctorAddress
            {
                Titel = row.ArztTitel,
                ZwischenTitel = row.ArztZwischenTitel,
                Vorname = row.ArztVornamen,
                Nachname = row.ArztNachname,
                Geschlecht = row.ArztGeschlecht,
                Anschriftenzeile1 = row.Anschriftenzeile1,
                Anschriftenzeile2 = row.Anschriftenzeile2,
                StrasseHnr = row.ArztStrasseHausnummer,
                PLZ = row.ArztPLZ,
                Ort = row.ArztOrt
            };
        }

        /// <summary>
        /// Copies the participant columns of a simple-layout row into one exam linked to the import
        /// and to the shared send-log list.
        /// </summary>
        private static QuadeNoExam BuildQuadeNoExamFromRow(QuadeNoDoctorImportRow row, CsvImport csvImport, List<SendLog> sendLogs)
        {
            return new QuadeNoExam
            {
                CsvImport = csvImport,
                SendLogs = sendLogs,
                Screeningfallnummer = row.Screeningfallnummer,
                TeilnehmerinTitel = row.TeilnehmerinTitel,
                TeilnehmerinVornamen = row.TeilnehmerinVornamen,
                TeilnehmerinNachname = row.TeilnehmerinNachname,
                TeilnehmerinStrasseHausnummer = row.TeilnehmerinStrasseHausnummer,
                TeilnehmerinAnschriftenzusatz = row.TeilnehmerinAnschriftenzusatz,
                TeilnehmerinPLZ = row.TeilnehmerinPLZ,
                TeilnehmerinOrt = row.TeilnehmerinOrt,
                TeilnehmerinGeburtsdatum = row.TeilnehmerinGeburtsdatum,
                AufnahmeDatum = row.AufnahmeDatum,
                Mammographieeinheit = row.Mammographieeinheit,
                Gewebedichte = row.Gewebedichte
            };
        }

        /// <summary>
        /// Zerlegt die gruppierte Teilnehmerinnen-Spalte (ein Eintrag je Zeile) in einzelne <see cref="QuadeNoExam"/>s mit Exam-spezifischen Daten.
        /// Nicht passende Fragmente werden lautlos übersprungen und erzeugen keinen Fehler.
        /// </summary>
        private static List<QuadeNoExam> ParseGroupedTeilnehmerinnen(QuadeNoDoctorImportRow row, CsvImport csvImport, List<SendLog> sendLogs)
        {
            var exams = new List<QuadeNoExam>();
            // A missing or blank participant column gives an empty list.
            if (string.IsNullOrWhiteSpace(row.AlleTeilnehmerinnen)) return exams;

            // Participants are separated by CRLF or LF line breaks inside the quoted field. Blank
            // fragments and fragments that GroupedTeilnehmerinRegex does not match are dropped.
            foreach (var raw in row.AlleTeilnehmerinnen.Split(["\r\n", "\n"], StringSplitOptions.RemoveEmptyEntries))
            {
                var frag = raw.Trim();
                if (frag.Length == 0) continue;
                var m = GroupedTeilnehmerinRegex.Match(frag);
                if (!m.Success) continue;

                var fullName = m.Groups["name"].Value.Trim();
                // The name splits at the first space: A B C gives Vornamen A and Nachname B C. A
                // single word becomes Vornamen, and Nachname stays empty.
                var spaceIdx = fullName.IndexOf(' ');
                var vornamen = spaceIdx > 0 ? fullName[..spaceIdx] : fullName;
                var nachname = spaceIdx > 0 ? fullName[(spaceIdx + 1)..].Trim() : string.Empty;

                DateOnly? aufnahme = null;
                // Dates must be exactly dd.MM.yyyy. A value the regex accepts but that is no real
                // date, such as day 31 in a 30-day month, leaves the date null without an error.
                if (DateOnly.TryParseExact(m.Groups["adat"].Value, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var aInput))
                    aufnahme = aInput;
                DateOnly? gebDatum = null;
                if (DateOnly.TryParseExact(m.Groups["gd"].Value, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var gebInput))
                    gebDatum = gebInput;

                // The participant title and address supplement are not part of the fragment and
                // stay unset; a missing Gewebedichte becomes an empty string.
                exams.Add(new QuadeNoExam
                {
                    CsvImport = csvImport,
                    SendLogs = sendLogs,
                    Screeningfallnummer = m.Groups["sid"].Value,
                    TeilnehmerinVornamen = vornamen,
                    TeilnehmerinNachname = nachname,
                    TeilnehmerinStrasseHausnummer = m.Groups["str"].Value.Trim(),
                    TeilnehmerinPLZ = m.Groups["plz"].Value,
                    TeilnehmerinOrt = m.Groups["ort"].Value.Trim(),
                    TeilnehmerinGeburtsdatum = gebDatum,
                    AufnahmeDatum = aufnahme,
                    Mammographieeinheit = m.Groups["me"].Value.Trim(),
                    Gewebedichte = m.Groups["gewebe"].Success ? m.Groups["gewebe"].Value.Trim() : string.Empty
                });
            }

            return exams;
        }

        /// <summary>
        /// Every QuadeNo doctor is registered with type Healthy; there is no Abnormal variant in this
        /// path.
        /// </summary>
        private static void RegisterDoctorFromQuadeNoRow(
            QuadeNoDoctorImportRow row,
            IEnumerable<QuadeNoExam> exams,
            Dictionary<string, Doctor> doctorsByHash)
        {
            // Builds and hashes the row's doctor address. A blank hash skips the doctor, while the
            // row's exams stay in records and are then held by no doctor.
            var address = BuildDoctorAddressFromQuadeNo(row);
            var normalized = address.ToNormalized();
            var hash = normalized.BuildHash();
            if (string.IsNullOrWhiteSpace(hash)) return;

            var doc = FindDoctorByHash(doctorsByHash, hash);
            if (doc == null)
            {
                // New QuadeNo doctors are created with DoctorType.Hausarzt.
                doc = new Doctor
                {
                    NormalizedHash = hash,
                    Type = DoctorType.Hausarzt,
                    Address = address,
                    AddressNormalized = normalized,
                    AliasAddresses = [],
                    Exams = []
                };
                doctorsByHash[hash] = doc;
            }

            // A doctor repeated over several rows gathers the exams of all those rows; an exam it
            // already holds is not added again.
            foreach (var e in exams)
            {
                if (!doc.Exams.Contains(e))
                {
                    doc.Exams.Add(e);
                }
            }
        }
    }
}
