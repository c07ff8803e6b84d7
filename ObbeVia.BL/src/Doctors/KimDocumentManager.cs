/*
 * Runs a print batch for doctor notifications. It loads doctors waiting in print-related send
 * states, keeps those with pending exams and sorts them. It then writes a CSV, a PDF or both
 * according to the doctors-module document settings, marks each doctor Printed, appends send logs,
 * updates per-import statistics and saves once. The PDF path turns doctors and their exams into
 * merge records, merges them into Word templates as one letter per exam or one participant list
 * per doctor, renders each part to PDF in memory and joins the parts into one file. The CSV path
 * writes a MammaSoft layout through CsvHelper or a QuadeNo layout by hand, and GetFilename gives
 * every file of a run one shared stem, which CreatePrintDocuments resets before any output is
 * written. CreatePreviewPdf reuses the same merge and render steps with sample data and returns
 * bytes instead of writing a file.
 */
using CsvHelper;
using CsvHelper.Configuration;
using ObbeVia.BL.Common;
using ObbeVia.BL.Healthy;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Microsoft.EntityFrameworkCore;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Pdf;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace ObbeVia.BL.Doctors
{
    /// <summary>
    /// Holds no database context as a field; each method that needs data opens its own context and
    /// disposes it. Per-run state lives in the three _printRun fields and in _durations, so two
    /// runs on the same instance at once would overwrite each other's file stem, timestamp and
    /// timings.
    /// </summary>
    public class KimDocumentManager
    {
        private readonly ILogService _logger;
        private readonly IAppState _appState;
        /// <summary>
        /// Step timings keyed by step name: LoadTemplate, MailMerge, SavePDF, CsvStartup, CsvHeader
        /// and CsvData. The dictionary is never cleared, so a run overwrites the keys it reaches
        /// and leaves entries from earlier runs for the steps it skips. The whole dictionary goes
        /// into the telemetry payload and the debug log.
        /// </summary>
        private readonly Dictionary<string, TimeSpan> _durations;

        /// <summary>
        /// Set once at the start of each run and passed to OutputFileNameBuilder.Build, so the CSV
        /// and PDF names of one run are built from the same moment.
        /// </summary>
        private DateTime _printRunTimestamp;
        /// <summary>
        /// Name of the newest CSV import among the exams to send, without its extension. It is
        /// filled before any output is created because GetFilename reads it.
        /// </summary>
        private string? _printRunOriginalFileName;
        /// <summary>
        /// Stem shared by all files of one run. It is null until the first GetFilename call of the
        /// run reserves it, and every later call in that run reuses it.
        /// </summary>
        private string? _printRunFileStem;

        /// <summary>
        /// Both dependencies are stored as given; each instance starts with its own empty timing
        /// dictionary.
        /// </summary>
        public KimDocumentManager(ILogService logger, IAppState appState)
        {
            _logger = logger;
            _appState = appState;
            _durations = new Dictionary<string, TimeSpan>();
        }

        /// <summary>
        /// Returns true only when both output steps return true, and a step that is not selected
        /// counts as true. A missing license throws before any state changes. Progress runs on a
        /// scale of 4: CreatePDF sets 2 and 3, and this method sets 4 after updating all doctors.
        /// Exceptions from loading, CSV, PDF or saving propagate to the caller, and the finally
        /// block still clears IsRunning.
        /// </summary>
        public async Task<bool> CreatePrintDocuments()
        {
            // The license check comes before the try block, so a missing license never sets
            // IsRunning and never reaches the finally that would clear it.
            if (!_appState.HasValidLicense("doctorsNotifications"))
            {
                _logger.Log(MMLogLevel.Error, "Keine Lizenz für den Versand von Arzt-Benachrichtigungen gefunden!");
                throw new InvalidOperationException("Keine Lizenz zum Versand von Arzt-Benachrichtigungen vorhanden!");
            }

            try
            {
                _appState.BackgroundStates.Printing.IsRunning = true;
                // A total of 4 matches the progress values 2, 3 and 4 set later. A CSV-only run
                // jumps straight from 0 to 4.
                _appState.BackgroundStates.Printing.TotalCount = 4;
                _appState.BackgroundStates.Printing.ProgressValue = 0;
                // All file names of this run are built from this one timestamp.
                _printRunTimestamp = DateTime.Now;
                // Clearing the stem makes the first GetFilename call of this run reserve a new
                // stem instead of reusing the last run's.
                _printRunFileStem = null;

                // The context lives until the method returns, so the doctors, exams, imports and
                // logs tracked here are the same objects that SaveChangesAsync persists at the
                // end.
                await using var _dataContext = new DoctorsDataDbContext();
                // Loads doctors whose CanonicalDoctorNormalizedHash is null and whose state is
                // Printing, FailedMail or ReturnedMail, together with their exams, each exam's
                // import and their send logs. ExamsToSend, the statistics update and the
                // first-send check all read these navigation properties, so removing an Include
                // would silently empty those results.
                List<Doctor> doctors = await _dataContext.DoctorSet.Include(d => d.Exams).ThenInclude(e => e.CsvImport).Include(d => d.SendLogs).Where(d => d.CanonicalDoctorNormalizedHash == null && (d.SendState == SendStates.Printing || d.SendState == SendStates.FailedMail || d.SendState == SendStates.ReturnedMail)).ToListAsync();
                // The database filter can't evaluate ExamsToSend, so it runs in memory. Doctors
                // whose pending import IDs match none of their loaded exams are dropped here and
                // are never marked Printed.
                doctors = doctors.Where(d => ExamsToSend(d).Count > 0).ToList();
                // The first doctors-module entry controls sorting, output type and output mode.
                // When Settings is null, documentSettings is null too.
                var documentSettings = _appState.Settings?.DocumentSettingsList.FirstOrDefault(d => d.SettingsType == ProgramModule.Doctors);
                // Without settings the sort mode falls back to None.
                DocumentSorting sortMode = documentSettings?.Sorting ?? DocumentSorting.None;
                // The sort keys go in as selectors: postal code, last name, first name, and the
                // normalized hash last. How each mode uses them is decided inside PrintSorter.
                doctors = PrintSorter.Sort(
                    doctors,
                    sortMode,
                    d => d.Address.PLZ,
                    d => d.Address.Nachname,
                    d => d.Address.Vorname,
                    d => d.NormalizedHash);

                // Only pure PDF output removes the doctors whose mode resolves to NeverList. In
                // Both mode they stay in the run, get their CSV rows, and CreatePDF
                // skips them.
                if (documentSettings?.OutputType == DocumentOutputType.PDF)
                {
                    // Pro Arzt entscheidet Doctor.OutputMode; das Dokumenten-OutputMode dient
                    // als Fallback. Würde der gefilterte Drucklauf dadurch komplett
                    // leer, wird keine PDF-Datei (keine leere Datei mit 0 Seiten) erzeugt.
                    var abgewiesen = doctors.Where(d => GetEffectiveOutputMode(d, documentSettings) == DocumentOutputMode.NeverList).ToList();
                    // NeverList is computed per doctor, so one doctor's own mode can keep them in
                    // the run while the document-level mode would reject them, and the other way
                    // round.
                    if (abgewiesen.Count > 0)
                    {
                        _logger.Log(MMLogLevel.Info, $"{abgewiesen.Count} Arzt/Ärzte mit deaktiviertem Listendruck werden im PDF-Drucklauf übersprungen");
                        // Removed doctors keep their send state and pending import IDs. They get
                        // no log in this run, and the same query loads them again on the next run.
                        doctors = doctors.Except(abgewiesen).ToList();
                    }
                }

                // Takes the file name of the import with the highest CsvImportID among all exams
                // to send. Example: exams from imports 7 and 9 give import 9's file name. If no
                // exam has a loaded CsvImport, the empty-string fallback is passed through
                // instead.
                _printRunOriginalFileName = Path.GetFileNameWithoutExtension(
                    doctors.SelectMany(ExamsToSend)
                        .Where(e => e.CsvImport != null)
                        .OrderByDescending(e => e.CsvImportID)
                        .Select(e => e.CsvImport!.FileName)
                        .FirstOrDefault() ?? string.Empty);

                // Both flags start true, so an output type that is not selected does not make the
                // run fail.
                bool csvSuccess = true, pdfSuccess = true;
                // A null documentSettings matches no output type, so no file is written. The
                // doctors are still marked Printed below.
                if (documentSettings?.OutputType == DocumentOutputType.CSV || documentSettings?.OutputType == DocumentOutputType.Both)
                    csvSuccess = await CreateCSV(doctors);
                // In Both mode the CSV is written first and reserves the stem, and the PDF reuses
                // it with its own extension.
                if (documentSettings?.OutputType == DocumentOutputType.PDF || documentSettings?.OutputType == DocumentOutputType.Both)
                    pdfSuccess = await CreatePDF(doctors);

                // Every doctor left in the list is updated, including those that entered in
                // FailedMail or ReturnedMail state and those that CreatePDF skipped as NeverList
                // in Both mode.
                foreach (var doctor in doctors)
                {
                    // A copy of the pending IDs taken before anything changes. Both the logs and
                    // the removal below use this copy.
                    var sentIds = doctor.SendCsvImportIds.ToArray();
                    // A doctor with no earlier send log counts as a first send, so the statistics
                    // count them under printed instead of printedLater.
                    var firstSendEver = doctor.SendLogs.Count == 0;

                    // Even in CSV mode every exam is printed.
                    var examsPerImport = new Dictionary<int, int>();
                    // Groups the exams to send by import. Exams without a loaded CsvImport are
                    // left out of the statistics, and the log for their import then records 0 sent
                    // exams.
                    foreach (var importGroup in ExamsToSend(doctor).Where(e => e.CsvImport != null).GroupBy(e => e.CsvImport!.CsvImportID))
                    {
                        // All exams in a group share this import ID. The counters change on the
                        // tracked import entity and are saved together with the doctors.
                        var import = importGroup.First().CsvImport!;
                        var count = importGroup.Count();
                        examsPerImport[importGroup.Key] = count;

                        // Example: a first-time doctor with 3 exams from import 12 adds 1 to that
                        // import's printed doctors and 3 to its printed exams. A doctor with
                        // earlier logs adds the same amounts to printedLater instead.
                        if (firstSendEver) { import.DoctorsStats.printed++; import.ExamsStats.printed += count;
                        }
                        else { import.DoctorsStats.printedLater++; import.ExamsStats.printedLater += count;
                        }
                    }

                    // Doctors are marked Printed even when CSV or PDF creation returned false. The
                    // return value only reaches the caller through csvSuccess && pdfSuccess.
                    doctor.SendState = SendStates.Printed;
                    // One SendLog for each pending import ID, even for an import with no matching
                    // loaded exam, which then records a count of 0.
                    foreach (var id in sentIds)
                    {
                        // Every log of this doctor gets the same recipient text, state Printed and
                        // the current time.
                        doctor.SendLogs.Add(new SendLog
                        {
                            SendState = SendStates.Printed,
                            Recipient = GetDoctorRecipient(doctor),
                            SendDateTime = DateTime.Now,
                            CsvImportID = id,
                            SentExamCount = examsPerImport.GetValueOrDefault(id)
                        });
                    }

                    // Because sentIds holds the whole array, the result is empty. From then on,
                    // ExamsToSend yields no exams for this doctor until import IDs are assigned
                    // again.
                    doctor.SendCsvImportIds = doctor.SendCsvImportIds.Except(sentIds).ToArray();
                }

                // Progress reaches 4 of 4 before the save.
                _appState.BackgroundStates.Printing.ProgressValue = 4;
                // A single save persists the state changes, new logs and import statistics
                // together. An exception before this point leaves the database unchanged, although
                // the CSV or PDF file may already be on disk.
                await _dataContext.SaveChangesAsync();


                // The marker file next to the application only changes the telemetry user ID to a
                // fixed label; nothing else in this run reads it.
                bool debugging = File.Exists(Path.Combine(AppContext.BaseDirectory, "debugMailsToFolder.txt"));

                // The first doctors-module mailing settings are read only for the telemetry
                // payload.
                MailingSettings? mailingSettings = _appState.Settings?.MailingSettingsList.FirstOrDefault(m => m.SettingsType == ProgramModule.Doctors);
                // Szenario I: csv, dann Outputtype 0 (CSV) oder 2 (Both)
                // Szenario II: pdf, dann Outputtype 1 (PDF) oder 2 (Both)
                var telemetry = new Telemetry
                {
                    UserId = debugging ? "debugging" : _appState.Settings?.DatabaseSettings.UserId,
                    System = _appState.Settings?.DatabaseSettings.ScreeningSystem,
                    Data = JsonSerializer.Serialize(new
                    {
                        Szenario_I = documentSettings?.OutputType is DocumentOutputType.CSV or DocumentOutputType.Both ? true : false,
                        szenario_II = documentSettings?.OutputType is DocumentOutputType.PDF or DocumentOutputType.Both ? true : false,
                        mail_nach_Szenario_II = false,
                        mailSendingMode = mailingSettings?.MailSendingMode?.ToString(),
                        OutputMode = documentSettings?.OutputMode.ToString(),
                        Sorting = documentSettings?.Sorting.ToString(),
                        PDFPassword = TelemetryMasker.MaskPdfPasswordPattern(mailingSettings?.PDFPassword),
                        Durations = _durations
                    }),
                    LogDateTime = DateTime.Now
                };

                // Telemetry is submitted only after the save. It carries the scenario flags,
                // sending mode, output mode, sorting, a masked PDF password pattern and the step
                // durations.
                await new ApiManager(_logger, _appState).SubmitTelemetryDataAsync(telemetry);
                // The debug entry records both step results, the number of doctors processed and
                // the timings.
                _logger.Log(MMLogLevel.Debug, "KimDocumentManager.CreatePrintDocuments", new { result1 = csvSuccess, result2 = pdfSuccess, doctorsCount = doctors.Count, durations = _durations });
                // False here does not undo anything; the doctors are already saved as Printed.
                return csvSuccess && pdfSuccess;
            }
            finally
            {
                // Runs on success and on any exception after the license check, so the background
                // state never stays marked as running.
                _appState.BackgroundStates.Printing.IsRunning = false;
            }
        }

        /// <summary>
        /// Precedence is the doctor's own mode, then the document-level mode, then NeverList. A doctor
        /// with no mode under null settings therefore gets no PDF.
        /// </summary>
        private static DocumentOutputMode GetEffectiveOutputMode(Doctor doctor, DocumentSettings? documentSettings)
        {
            // Example: a doctor with no mode under document-level ListExams gets ListExams, and a
            // doctor set to SingleExams keeps SingleExams even when the document level says
            // NeverList.
            return doctor.OutputMode ?? documentSettings?.OutputMode ?? DocumentOutputMode.NeverList;
        }

        /// <summary>
        /// Letters are built for doctors in SingleExams mode and participant lists for ListExams. Both parts are
        /// rendered separately and combined into one file. When only one part exists, it is copied
        /// unchanged.
        /// </summary>
        private async Task<bool> CreatePDF(List<Doctor> doctors)
        {
            // startTime is reset after each measured step, so each _durations entry holds only
            // that step's time.
            var startTime = DateTime.Now;
            // Reads the same first doctors-module entry the caller used, so modes resolve the same
            // way here as in the filter in CreatePrintDocuments.
            var documentSettings = _appState.Settings?.DocumentSettingsList.FirstOrDefault(d => d.SettingsType == ProgramModule.Doctors);

            // A doctor falls into at most one of the two lists. Doctors resolving to any other
            // mode, such as NeverList doctors kept in Both mode, get no pages.
            List<Doctor> letterDoctors = doctors.Where(d => GetEffectiveOutputMode(d, documentSettings) == DocumentOutputMode.SingleExams).ToList();
            List<Doctor> listDoctors = doctors.Where(d => GetEffectiveOutputMode(d, documentSettings) == DocumentOutputMode.ListExams).ToList();

            // Returns without reserving a stem or creating a file, so no empty PDF appears.
            // Progress stays where it was.
            if (letterDoctors.Count == 0 && listDoctors.Count == 0)
            {
                _logger.Log(MMLogLevel.Info, "Kein Druck-PDF erzeugt: Für alle Ärzte im Drucklauf ist der Listendruck deaktiviert");
                return true;
            }

            // Brief- und Listenvorlage laden.
            await using var db = new ConfigDbContext();
            // The newest template by UpdatedAt is taken for each name. Both templates are read
            // even when only one kind of output is needed.
            byte[]? templateBytes = await db.DocumentTemplateSet.Where(x => x.DocumentType == ProgramModule.Doctors && x.DocumentName == "default").OrderByDescending(x => x.UpdatedAt).Select(x => x.Template).FirstOrDefaultAsync();
            byte[]? listTemplateBytes = await db.DocumentTemplateSet.Where(x => x.DocumentType == ProgramModule.Doctors && x.DocumentName == "listpdf").OrderByDescending(x => x.UpdatedAt).Select(x => x.Template).FirstOrDefaultAsync();

            // Letters have no fallback template, so a missing letter template aborts the run
            // before any doctor is marked Printed.
            if (letterDoctors.Count > 0 && templateBytes is null)
            {
                _logger.Log(MMLogLevel.Error, "PDF-Vorlage für Ärzte konnte nicht geladen werden");
                throw new InvalidOperationException("PDF-Vorlage für Ärzte konnte nicht geladen werden.");
            }
            if (listDoctors.Count > 0 && listTemplateBytes is null)
            {
                // The letter template stands in only when IsListTemplate finds the list structure
                // in it. Otherwise the run aborts the same way as for a missing letter template.
                if (templateBytes is not null && IsListTemplate(templateBytes))
                {
                    // Die Briefvorlage enthält bereits die Tabelle der Teilnehmerinnenliste.
                    _logger.Log(MMLogLevel.Warning, "Keine Listen-PDF-Vorlage vorhanden - die Briefvorlage mit Teilnehmerinnen-Tabelle wird für den Listendruck verwendet");
                    listTemplateBytes = templateBytes;
                }
                else
                {
                    _logger.Log(MMLogLevel.Error, "Listen-PDF-Vorlage für Ärzte konnte nicht geladen werden");
                    throw new InvalidOperationException("Die Listen-PDF-Vorlage für Ärzte konnte nicht geladen werden.");
                }
            }
            // LoadTemplate covers both the template queries and the fallback check.
            _durations["LoadTemplate"] = DateTime.Now - startTime; startTime = DateTime.Now;

            // Each rendered part is an in-memory PDF. The finally block disposes them whether
            // saving succeeds or throws.
            var pdfParts = new List<MemoryStream>();
            try
            {
                if (letterDoctors.Count > 0)
                {
                    // One merge record per exam to send, grouped by doctor in sorted order. The
                    // flattened list keeps that order, so each doctor's letters stay together.
                    var letterGrouped = letterDoctors.Select(d => ArztPrintMergeData.FromDoctorAndExams(d, ExamsToSend(d))).ToList();
                    // Letter counts per doctor, in the same order as the flattened list, are
                    // passed only when E-Post combining per doctor is on. Example: doctors with 2
                    // and 1 exams give [2, 1] alongside 3 flat records.
                    var lettersPerDoctor = (documentSettings?.EPostCombinePerDoctor == true)
                        ? letterGrouped.Select(letters => letters.Count).ToList()
                        : null;
                    // The merged Word document is disposed after rendering; the rendered stream
                    // outlives it.
                    using var letterDoc = await MergeSingleExamsAsync(templateBytes!, letterGrouped.SelectMany(letters => letters).ToList(), lettersPerDoctor, _logger);
                    pdfParts.Add(await RenderToPdfStreamAsync(letterDoc));
                }
                if (listDoctors.Count > 0)
                {
                    // One group record per doctor, holding all exams to send as participants.
                    var listGrouped = listDoctors.Select(d => ArztPrintMergeGroupData.FromDoctorAndExams(d, ExamsToSend(d))).ToList();
                    using var listDoc = await MergeDoctorListsAsync(listTemplateBytes!, listGrouped);
                    pdfParts.Add(await RenderToPdfStreamAsync(listDoc));
                }
                // Progress 2 marks that all parts are merged and rendered, before anything is
                // written to disk.
                _appState.BackgroundStates.Printing.ProgressValue = 2;

                _durations["MailMerge"] = DateTime.Now - startTime; startTime = DateTime.Now;

                // Speichern
                string filename = GetFilename(".pdf");

                // FileMode.Create overwrites an existing file of the same name. The name comes
                // from the stem reserved for this run, shared with a CSV written earlier in the
                // same run.
                await using (var outputStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    // With a single part, its bytes are copied unchanged. Only a run with both
                    // letters and lists goes through PDF merging, letters first.
                    if (pdfParts.Count == 1)
                    {
                        await pdfParts[0].CopyToAsync(outputStream);
                    }
                    else
                    {
                        // Merging and saving run on a thread-pool thread. The merged document is
                        // disposed only after the save returns, while the source streams stay open
                        // until the outer finally.
                        using (var merged = new PdfDocument())
                        {
                            await Task.Run(() =>
                            {
                                // The parts are merged in list order, so letter pages come before
                                // list pages.
                                PdfDocumentBase.Merge(merged, pdfParts.Cast<Stream>().ToArray());
                                merged.Save(outputStream);
                            });
                        }
                    }

                    // Progress 3 is set once the file is written, still inside the file's using
                    // block.
                    _appState.BackgroundStates.Printing.ProgressValue = 3;
                    _durations["SavePDF"] = DateTime.Now - startTime;
                }
            }
            finally
            {
                // Disposes every rendered part, including the one copied directly.
                foreach (var part in pdfParts)
                    part.Dispose();
            }
            // Every completed path returns true; failures reach the caller only as exceptions.
            return true;
        }

        /// <summary>
        /// Opens the template as DOCX only to inspect it. The document and stream are disposed
        /// before returning, so only the bool leaves this method.
        /// </summary>
        private static bool IsListTemplate(byte[] templateBytes)
        {
            using var stream = new MemoryStream(templateBytes);
            using var document = new WordDocument(stream, FormatType.Docx);
            return DoctorListMailMerge.IsListTemplate(document);
        }

        /// <summary>
        /// Each call parses a fresh document from the bytes, so one template can be loaded many
        /// times. The two mappings connect template field names written with umlauts to the ASCII
        /// property names of ArztPrintMergeData. RemoveEmptyParagraphs drops paragraphs left empty
        /// by the merge. The named bookmark and its empty paragraphs are removed before
        /// ConditionalFields prepares the document, so that content is never merged.
        /// </summary>
        private static WordDocument LoadPrintTemplate(byte[] templateBytes, string bookmarkToRemove = "NurFuerMail")
        {
            // The stream is disposed on return, while the WordDocument is returned open and
            // belongs to the caller.
            using var stream = new MemoryStream(templateBytes);
            var doc = new WordDocument(stream, FormatType.Docx)
            {
                MailMerge =
                {
                    MappedFields =
                    {
                        { "DrüsenkörperdichteRechts", nameof(ArztPrintMergeData.DruesenkoerperdichteRechts) },
                        { "DrüsenkörperdichteLinks", nameof(ArztPrintMergeData.DruesenkoerperdichteLinks) }
                    },
                    RemoveEmptyParagraphs = true
                }
            };
            BookmarkCleanup.DeleteBookmarkAndEmptyParagraphs(doc, bookmarkToRemove);
            ConditionalFields.PrepareForMerge(doc);
            return doc;
        }

        /// <summary>
        /// Runs one mail merge over all flat records. The template's section count is read before
        /// Execute, because merging changes the document's sections. Page numbering per letter and
        /// separator cleanup both receive that per-letter count, and the separator step also
        /// receives the letters-per-doctor counts, or null when combining is off.
        /// </summary>
        private static async Task<WordDocument> MergeSingleExamsAsync(byte[] templateBytes, List<ArztPrintMergeData> flatData, IReadOnlyList<int>? lettersPerDoctor = null, ILogService? logger = null, string bookmarkToRemove = "NurFuerMail")
        {
            var doc = LoadPrintTemplate(templateBytes, bookmarkToRemove);
            try
            {
                int sectionsPerLetter = doc.Sections.Count;
                // Execute runs through MailMergeGuard on a thread-pool thread.
                // ConditionalFields.UpdateAfterMerge is the counterpart to the PrepareForMerge
                // call in LoadPrintTemplate and runs right after the merge.
                await Task.Run(() => MailMergeGuard.Run(() => doc.MailMerge.Execute(flatData)));
                ConditionalFields.UpdateAfterMerge(doc);
                SectionedMailMerge.ApplyPerLetterPageNumbering(doc, sectionsPerLetter);
                EPostSeparator.RemoveRepeatedSeparators(doc, lettersPerDoctor, sectionsPerLetter, logger);
                return doc;
            }
            catch { doc.Dispose(); throw; }
        }

        /// <summary>
        /// Passes a factory instead of one loaded document, so SectionedMailMerge can load the
        /// template again as often as it needs. Each doctor is merged with their exams as
        /// participants. The whole merge runs on a thread-pool thread, and the caller owns the
        /// returned document.
        /// </summary>
        private static async Task<WordDocument> MergeDoctorListsAsync(byte[] templateBytes, List<ArztPrintMergeGroupData> groupedData, string bookmarkToRemove = "NurFuerMail")
        {
            return await Task.Run(() => SectionedMailMerge.Merge(
                () => LoadPrintTemplate(templateBytes, bookmarkToRemove),
                groupedData,
                (doc, arzt) => DoctorListMailMerge.MergeSingleDoctor(doc, arzt, arzt.Teilnehmerinnen)));
        }

        /// <summary>
        /// Builds a preview from sample doctors instead of the database and returns the PDF bytes.
        /// It writes no file, sets no progress and changes no field of this instance. With listPdf
        /// set it uses the list merge; otherwise it uses the letter merge, combining per doctor
        /// when asked.
        /// </summary>
        public async Task<byte[]> CreatePreviewPdf(byte[] templateBytes, bool listPdf, PreviewOutputMode outputMode, bool combinePerDoctor = false)
        {
            // Null and zero-length input are both rejected before any sample data is built.
            if (templateBytes == null || templateBytes.Length == 0)
                throw new ArgumentException("Es wurde kein Dokument übergeben.", nameof(templateBytes));

            // Compares the screening system case-insensitively. Missing settings give false. The
            // result is passed to the sample data provider together with listPdf.
            bool isQuadeNo = string.Equals(
                _appState.Settings?.DatabaseSettings?.ScreeningSystem,
                "QuadeNo",
                StringComparison.OrdinalIgnoreCase);

            // Print previews remove the mail-only bookmark, as the print run does, and mail previews
            // remove the print-only one, as the KIM mail does.
            string bookmarkToRemove = outputMode == PreviewOutputMode.Postdruck
                ? "NurFuerMail"
                : "NurFuerDruck";

            var doctors = PreviewSampleData.GetSampleDoctorsWithExams(isQuadeNo, listPdf);
            WordDocument doc;
            if (listPdf)
            {
                // Previews use all exams of each sample doctor, not ExamsToSend, since sample
                // doctors carry no pending import IDs from a run.
                var grouped = doctors.Select(d => ArztPrintMergeGroupData.FromDoctorAndExams(d, d.Exams)).ToList();
                doc = await MergeDoctorListsAsync(templateBytes, grouped, bookmarkToRemove);
            }
            else
            {
                var grouped = doctors.Select(d => ArztPrintMergeData.FromDoctorAndExams(d, d.Exams)).ToList();
                var flat = grouped.SelectMany(letters => letters).ToList();
                // Counts per sample doctor are passed only when combining per doctor is requested,
                // matching how the print run decides from EPostCombinePerDoctor.
                var lettersPerDoctor = combinePerDoctor ? grouped.Select(letters => letters.Count).ToList() : null;
                doc = await MergeSingleExamsAsync(templateBytes, flat, lettersPerDoctor, _logger, bookmarkToRemove);
            }

            // The document and the rendered stream are both disposed once the bytes are copied
            // out.
            using (doc)
            using (var stream = await RenderToPdfStreamAsync(doc))
                return stream.ToArray();
        }

        /// <summary>
        /// Conversion runs on a thread-pool thread. The renderer and the intermediate PDF document
        /// are disposed on return, while the returned stream, rewound to position 0, belongs to the
        /// caller.
        /// </summary>
        private static async Task<MemoryStream> RenderToPdfStreamAsync(WordDocument doc)
        {
            using var render = PdfRenderFactory.Create();
            using var pdf = await Task.Run(() => render.ConvertToPDF(doc));
            var ms = new MemoryStream();
            pdf.Save(ms);
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// The exact, case-sensitive screening system name picks the exporter. An unknown or
        /// missing name throws, which aborts the run before the PDF is built and before any doctor
        /// is marked Printed.
        /// </summary>
        private async Task<bool> CreateCSV(List<Doctor> doctors)
        {
            var screeningSystem = _appState.Settings?.DatabaseSettings.ScreeningSystem;
            return screeningSystem switch
            {
                "MammaSoft" => await CreateMammaSoftCSV(doctors),
                "QuadeNo" => await CreateQuadeNoCSV(doctors),
                _ => throw new InvalidOperationException("Unbekanntes Screeningsystem für den CSV-Export.")
            };
        }

        /// <summary>
        /// Writes Latin-1 text with a semicolon delimiter and German culture. Each exam appears
        /// once even when several doctors of the batch share it. The HA or FA columns are blanked
        /// when no doctor of that type received the exam in this batch.
        /// </summary>
        private async Task<bool> CreateMammaSoftCSV(List<Doctor> doctors)
        {
            var startTime = DateTime.Now;

            // GetFilename is called before any data is checked, so this run's stem is reserved
            // even when no data row follows.
            string filename = GetFilename(".csv");
            var encoding = Encoding.Latin1;
            var config = new CsvConfiguration(CultureInfo.GetCultureInfo("de"))
            {
                Delimiter = ";",
                Encoding = encoding,
                HasHeaderRecord = true,
            };

            // The CsvWriter does not leave the StreamWriter open, and both usings dispose in
            // reverse order, flushing the file when the block ends.
            await using (var writer = new StreamWriter(filename, false, encoding))
            await using (var csv = new CsvWriter(writer, config, false))
            {
                // The map from property names to header titles defines the columns. The same key
                // list drives the header and every row, so the columns line up.
                var wantedColumns = ExamCsvMaps.CsvMaps[nameof(MammaSoftExam)];
                var allColumnKeys = wantedColumns.Keys.ToList();

                // 1. Find all unique exams sent to any doctor in this batch
                // Track which HAs/FAs are present for each exam
                Dictionary<int, (bool HA, bool FA)> examFlags = [];
                // The dictionary keeps the last seen instance per exam ID, while orderedExamIds
                // keeps the first-seen order that fixes the row order.
                Dictionary<int, MammaSoftExam> exams = [];
                List<int> orderedExamIds = [];
                // Only doctors still in Printing contribute rows. Doctors in delayed or
                // follow-up states are printed and logged, but they never appear in the CSV.
                foreach (var doctor in doctors.Where(d => d.SendState == SendStates.Printing))
                {
                    foreach (var exam in ExamsToSend(doctor).OfType<MammaSoftExam>())
                    {
                        if (!exams.ContainsKey(exam.ExamID)) orderedExamIds.Add(exam.ExamID);
                        exams[exam.ExamID] = exam;
                        // A missing entry yields the default pair (false, false), so the first
                        // doctor starts from a fresh pair. Example: exam 5 reached by a Hausarzt
                        // and then a Facharzt ends as (true, true).
                        examFlags.TryGetValue(exam.ExamID, out var flags);
                        if (doctor.Type == DoctorType.Hausarzt) flags.HA = true;
                        else if (doctor.Type == DoctorType.Facharzt) flags.FA = true;
                        examFlags[exam.ExamID] = flags;
                    }
                }

                _durations["CsvStartup"] = DateTime.Now - startTime; startTime = DateTime.Now;

                // 2. Write Header
                foreach (var key in allColumnKeys)
                    csv.WriteField(wantedColumns[key]);
                await csv.NextRecordAsync();

                _durations["CsvHeader"] = DateTime.Now - startTime; startTime = DateTime.Now;

                // 3. Write Data: Every exam once; HA columns only if HA type, FA columns only if FA type
                foreach (var exam in orderedExamIds.Select(id => exams[id]))
                {
                    // An exam reached only by doctors of neither type keeps (false, false) and
                    // gets no row at all.
                    if (examFlags.TryGetValue(exam.ExamID, out var flags) && (flags.HA || flags.FA))
                    {
                        foreach (var key in allColumnKeys)
                        {
                            // Reflection reads the property named by the column key. A key without
                            // a matching property writes an empty field.
                            var value = exam.GetType().GetProperty(key)?.GetValue(exam);
                            // An ordinal prefix check: keys starting with HA are blanked unless a
                            // Hausarzt received the exam, and keys starting with FA unless a
                            // Facharzt did.
                            if (key.StartsWith("HA", StringComparison.Ordinal) && !flags.HA)
                                value = string.Empty;
                            else if (key.StartsWith("FA", StringComparison.Ordinal) && !flags.FA)
                                value = string.Empty;
                            csv.WriteField(value);
                        }
                        await csv.NextRecordAsync();
                    }
                }

                _durations["CsvData"] = DateTime.Now - startTime;
            }

            // Always reports success; write errors surface as exceptions.
            return true;
        }

        /// <summary>
        /// Writes UTF-8 with a byte order mark. Only doctors still in Printing state contribute.
        /// The layout comes from the import with the smallest ID among the exams, so a batch mixing
        /// imports follows the oldest import's doctorsGrouped flag.
        /// </summary>
        private async Task<bool> CreateQuadeNoCSV(List<Doctor> doctors)
        {
            var startTime = DateTime.Now;

            // Doctors in FailedMail or ReturnedMail state are left out here but still marked
            // Printed by the caller.
            var exportDoctors = doctors.Where(d => d.SendState == SendStates.Printing).ToList();
            var quadeNoExams = exportDoctors
                .SelectMany(d => ExamsToSend(d).OfType<QuadeNoExam>())
                .ToList();

            // With no QuadeNo exams, no file is written and no stem is reserved for the CSV.
            if (quadeNoExams.Count == 0)
            {
                _logger.Log(MMLogLevel.Info, "QuadeNo-CSV-Export: Keine zu exportierenden Untersuchungen vorhanden.");
                return true;
            }

            // Einfaches CSV oder je Arzt gruppiert, abhängig vom ältesten beteiligten CSV-Import.
            var minCsvImportId = quadeNoExams.Min(e => e.CsvImportID);
            bool groupedOutputFlag;
            await using (var _dataContext = new DoctorsDataDbContext())
            {
                // A separate short-lived context reads only the flag. A missing import row gives
                // false, which means the simple layout. Example: exams from imports 4 and 6 take
                // import 4's flag.
                groupedOutputFlag = (await _dataContext.CsvImportSet
                    .Where(c => c.CsvImportID == minCsvImportId)
                    .Select(c => new { c.doctorsGrouped })
                    .FirstOrDefaultAsync())?.doctorsGrouped ?? false;
            }

            // Unlike the MammaSoft export, the stem is reserved only after the empty check, so an
            // empty QuadeNo export leaves the stem free for the PDF.
            string filename = GetFilename(".csv");
            // Passing true makes the encoding write a byte order mark at the start of the file.
            var encoding = new UTF8Encoding(true);

            // The writer is disposed when the method returns, which flushes the file after the
            // chosen layout has been written.
            await using var writer = new StreamWriter(filename, false, encoding);
            _durations["CsvStartup"] = DateTime.Now - startTime;
            // The density column appears only when at least one exam has a non-blank value. Every
            // row then gets the column, empty where the value is missing.
            bool includeGewebedichte = quadeNoExams.Any(e => !string.IsNullOrWhiteSpace(e.Gewebedichte));
            // The grouped layout ignores includeGewebedichte because FormatGroupedTeilnehmerin
            // adds density to each participant text itself.
            if (groupedOutputFlag)
                await WriteQuadeNoGroupedAsync(writer, exportDoctors);
            else
                await WriteQuadeNoSimpleAsync(writer, exportDoctors, includeGewebedichte);
            _logger.Log(MMLogLevel.Debug, "KimDocumentManager.CreateQuadeNoCSV", new { groupedOutputFlag, doctorsCount = exportDoctors.Count, examsCount = quadeNoExams.Count });

            return true;
        }

        /// <summary>
        /// One line per exam, with the doctor's address repeated on each. The header and value
        /// lists share their field order, so a new column must be added to both at the same
        /// position.
        /// </summary>
        private async Task WriteQuadeNoSimpleAsync(TextWriter writer, List<Doctor> doctors, bool includeGewebedichte)
        {
            var startTime = DateTime.Now;

            var headers = new List<string>
            {
                "Screeningfallnummer",
                "TeilnehmerinTitel",
                "TeilnehmerinVornamen",
                "TeilnehmerinNachname",
                "TeilnehmerinStrasseHausnummer",
                "TeilnehmerinAnschriftenzusatz",
                "TeilnehmerinPLZ",
                "TeilnehmerinOrt",
                "TeilnehmerinGeburtsdatum",
                "Anschriftenzeile1",
                "Anschriftenzeile2",
                "ArztTitel",
                "ArztZwischenTitel",
                "ArztGeschlecht",
                "ArztNachname",
                "ArztVornamen",
                "ArztStrasseHausnummer",
                "ArztPLZ",
                "ArztOrt",
                "Mammographieeinheit",
                "AufnahmeDatum"
            };
            // The optional column goes last, so the fixed columns keep their positions whether or
            // not it is present.
            if (includeGewebedichte)
                headers.Add("Gewebedichte");

            // Lines in this layout carry no trailing marker, unlike the grouped layout.
            await WriteCsvLineAsync(writer, headers, trailingHash: false);

            _durations["CsvHeader"] = DateTime.Now - startTime; startTime = DateTime.Now;

            foreach (var doctor in doctors)
            {

                // Only QuadeNo exams become rows. Doctors in the list without any produce no
                // lines.
                foreach (var exam in ExamsToSend(doctor).OfType<QuadeNoExam>())
                {
                    // Exam fields are null-coalesced here. Doctor address fields are passed as
                    // they are, and EscapeCsvField turns a null one into an empty cell.
                    var values = new List<string>
                    {
                        exam.Screeningfallnummer ?? string.Empty,
                        exam.TeilnehmerinTitel ?? string.Empty,
                        exam.TeilnehmerinVornamen ?? string.Empty,
                        exam.TeilnehmerinNachname ?? string.Empty,
                        exam.TeilnehmerinStrasseHausnummer ?? string.Empty,
                        exam.TeilnehmerinAnschriftenzusatz ?? string.Empty,
                        exam.TeilnehmerinPLZ ?? string.Empty,
                        exam.TeilnehmerinOrt ?? string.Empty,
                        FormatDate(exam.TeilnehmerinGeburtsdatum),
                        doctor.Address.Anschriftenzeile1,
                        doctor.Address.Anschriftenzeile2,
                        doctor.Address.Titel,
                        doctor.Address.ZwischenTitel,
                        doctor.Address.Geschlecht,
                        doctor.Address.Nachname,
                        doctor.Address.Vorname,
                        doctor.Address.StrasseHnr,
                        doctor.Address.PLZ,
                        doctor.Address.Ort,
                        exam.Mammographieeinheit ?? string.Empty,
                        FormatDate(exam.AufnahmeDatum)
                    };
                    // Matches the header decision, so every row has the same number of fields as
                    // the header.
                    if (includeGewebedichte)
                        values.Add(exam.Gewebedichte ?? string.Empty);

                    await WriteCsvLineAsync(writer, values, trailingHash: false);
                }
            }

            _durations["CsvData"] = DateTime.Now - startTime;
        }

        /// <summary>
        /// One line per doctor, with all participants joined into the last cell. Every line, the
        /// header included, ends with a # after the last field.
        /// </summary>
        private async Task WriteQuadeNoGroupedAsync(TextWriter writer, List<Doctor> doctors)
        {
            var startTime = DateTime.Now;

            var headers = new[]
            {
                "Anschriftenzeile1",
                "Anschriftenzeile2",
                "ArztTitel",
                "ArztZwischenTitel",
                "ArztGeschlecht",
                "ArztNachname",
                "ArztVornamen",
                "ArztStrasseHausnummer",
                "ArztPLZ",
                "ArztOrt",
                "Alle Teilnehmerinnen des Arztes"
            };

            // The header line gets the trailing marker too, so every line of the file ends the
            // same way.
            await WriteCsvLineAsync(writer, headers, trailingHash: true);

            _durations["CsvHeader"] = DateTime.Now - startTime; startTime = DateTime.Now;

            foreach (var doctor in doctors)
            {
                // Participant texts are built in the order ExamsToSend returns the exams.
                var participants = ExamsToSend(doctor).OfType<QuadeNoExam>()
                    .Select(FormatGroupedTeilnehmerin);
                // One cell holds all participants of the doctor. A doctor with no QuadeNo exams still
                // gets a row with an empty cell.
                var participantsCell = string.Join("\r\n", participants);

                // The address order here matches the first ten header titles, and the participant
                // cell is the eleventh column.
                var values = new[]
                {
                    doctor.Address.Anschriftenzeile1,
                    doctor.Address.Anschriftenzeile2,
                    doctor.Address.Titel,
                    doctor.Address.ZwischenTitel,
                    doctor.Address.Geschlecht,
                    doctor.Address.Nachname,
                    doctor.Address.Vorname,
                    doctor.Address.StrasseHnr,
                    doctor.Address.PLZ,
                    doctor.Address.Ort,
                    participantsCell
                };

                // The CRLF separators inside the participant cell make EscapeCsvField quote it, so
                // the multi-line text stays one field. Example: two participants give one quoted
                // cell spanning two lines, followed by #.
                await WriteCsvLineAsync(writer, values, trailingHash: true);
            }

            _durations["CsvData"] = DateTime.Now - startTime;
        }

        /// <summary>
        /// Builds one German line per exam. Trim removes the stray space when a first or last name
        /// is missing, so an exam with only a last name starts with that name. Other null fields
        /// appear as empty text inside the sentence. Density is appended only when it is not blank.
        /// </summary>
        private static string FormatGroupedTeilnehmerin(QuadeNoExam e)
        {
            string name = ((e.TeilnehmerinVornamen ?? string.Empty) + " " + (e.TeilnehmerinNachname ?? string.Empty)).Trim();
            string line = $"{name} (geb.: {FormatDate(e.TeilnehmerinGeburtsdatum)}), wohnhaft {e.TeilnehmerinStrasseHausnummer}, {e.TeilnehmerinPLZ} {e.TeilnehmerinOrt}, aufgenommen am: {FormatDate(e.AufnahmeDatum)} in: {e.Mammographieeinheit}, Fall-Nr.: {e.Screeningfallnummer}";
            if (!string.IsNullOrWhiteSpace(e.Gewebedichte))
                line += ", Gewebedichte: " + e.Gewebedichte;
            return line;
        }

        /// <summary>
        /// Uses a fixed pattern with invariant culture, so the output never depends on the
        /// machine's locale: a two-digit day, a two-digit month and a four-digit year, separated by
        /// dots. Null becomes an empty string.
        /// </summary>
        private static string FormatDate(DateOnly? value)
        {
            return value?.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) ?? string.Empty;
        }

        /// <summary>
        /// Fields are escaped one by one and joined with semicolons. The marker is appended after
        /// the last field, outside any quotes. WriteLineAsync ends the line with the writer's
        /// NewLine.
        /// </summary>
        private static async Task WriteCsvLineAsync(TextWriter writer, IEnumerable<string> fields, bool trailingHash)
        {
            string line = string.Join(";", fields.Select(EscapeCsvField));
            if (trailingHash) line += "#";
            await writer.WriteLineAsync(line);
        }

        /// <summary>
        /// Quotes a field only when it contains a semicolon, a double quote, CR or LF, and doubles
        /// inner quotes. Example: a;b becomes "a;b", and say "x" becomes "say ""x""". Leading and
        /// trailing spaces are left as they are.
        /// </summary>
        private static string EscapeCsvField(string value)
        {
            // Null and empty both become an empty field.
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            if (value.IndexOfAny([';', '"', '\r', '\n']) < 0)
                return value;

            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Build runs on every call, but its result only matters when no stem is reserved yet.
        /// After the first call of a run, each call returns the same stem with the given extension.
        /// </summary>
        public string GetFilename(string extension)
        {
            var documentSettings = _appState.Settings?.DocumentSettingsList.FirstOrDefault(d => d.SettingsType == ProgramModule.Doctors);
            // With no settings, the path is empty and the files go to the current directory;
            // CreateDirectory is skipped then, as it throws on an empty path.
            string exportPath = documentSettings?.OutputFolder ?? "";

            // Accepts "csv" and ".csv" alike.
            if (!extension.StartsWith('.'))
                extension = "." + extension;

            // The folder is created on first use and left as it is when it already exists.
            if (!string.IsNullOrEmpty(exportPath) && !Directory.Exists(exportPath))
                Directory.CreateDirectory(exportPath);

            // Built from the configured name pattern, the newest import's file name and the run
            // timestamp, all set for this run by CreatePrintDocuments.
            string filename = OutputFileNameBuilder.Build(documentSettings?.OutputFileName, _printRunOriginalFileName, _printRunTimestamp);

            // Alle Dateien eines Drucklaufs (csv, pdf) teilen sich einen gemeinsamen, kollisionsfrei
            // reservierten Stamm - eine erste PDF wird sonst neben der schon vorhandenen CSV um _1
            // versetzt abgelegt.
            _printRunFileStem ??= OutputFileNameBuilder.ReserveFileStem(exportPath, filename);

            // Combining with an empty folder leaves just the file name, which resolves against the
            // current directory.
            return Path.Combine(exportPath, _printRunFileStem + extension);
        }

        /// <summary>
        /// Used as the recipient text of every printed send log. Trim only removes outer spaces, so
        /// empty parts inside still leave doubled spaces or stray commas.
        /// </summary>
        private static string GetDoctorRecipient(Doctor doctor)
        {
            return $"{doctor.Address.Titel} {doctor.Address.Vorname} {doctor.Address.Nachname}, {doctor.Address.StrasseHnr}, {doctor.Address.PLZ} {doctor.Address.Ort}".Trim();
        }

        /// <summary>
        /// Selects the loaded exams whose import ID is pending for the doctor. An empty ID list
        /// returns an empty list without scanning the exams. The result depends on Exams having
        /// been loaded, as the Include in CreatePrintDocuments does.
        /// </summary>
        private static List<BaseExam> ExamsToSend(Doctor doctor)
        {
            if (doctor.SendCsvImportIds.Length == 0)
                return [];
            return doctor.Exams.Where(e => doctor.SendCsvImportIds.Contains(e.CsvImportID)).ToList();
        }

        /// <summary>
        /// Merge record for one doctor in the list template: the doctor fields are flattened with
        /// an Arzt prefix, and the doctor's exams are passed as Teilnehmerinnen to
        /// DoctorListMailMerge.MergeSingleDoctor.
        /// </summary>
        private sealed class ArztPrintMergeGroupData
        {
            public DoctorType Type { get; init; }
            public string KimAddress { get; init; } = string.Empty;
            public string? KimAddressFailureReason { get; init; }
            public string Lanr { get; init; } = string.Empty;
            public string Bsnr { get; init; } = string.Empty;
            public DateTime LastUpdateDateTime { get; init; }
            public MailSendingMode? MailSendingMode { get; init; }
            public SendStates SendState { get; init; }
            public int[] SendCsvImportIds { get; init; } = [];
            public int ExamsCount { get; init; }

            public string ArztTitel { get; init; } = string.Empty;
            public string ArztVorname { get; init; } = string.Empty;
            public string ArztNachname { get; init; } = string.Empty;
            public string ArztNamenszusatz { get; init; } = string.Empty;
            public string ArztStandortName { get; init; } = string.Empty;
            public string ArztAnredeKollegial { get; init; } = string.Empty;
            public string ArztAnredeFoermlich { get; init; } = string.Empty;
            public string ArztTelefon { get; init; } = string.Empty;
            public string ArztFax { get; init; } = string.Empty;
            public string ArztMail { get; init; } = string.Empty;
            public string ArztStrasseHnr { get; init; } = string.Empty;
            public string ArztPLZ { get; init; } = string.Empty;
            public string ArztOrt { get; init; } = string.Empty;
            public string ArztZwischenTitel { get; init; } = string.Empty;
            public string ArztGeschlecht { get; init; } = string.Empty;
            public string ArztAnschriftenzeile1 { get; init; } = string.Empty;
            public string ArztAnschriftenzeile2 { get; init; } = string.Empty;

            /// <summary>
            /// Holds the exam objects themselves, not copies, so the list merge reads the same
            /// instances the run later counts.
            /// </summary>
            public List<BaseExam> Teilnehmerinnen { get; init; } = [];

            /// <summary>
            /// Copies scalar values from the doctor and its address. SendCsvImportIds refers to the
            /// doctor's array as it was at this moment, and Teilnehmerinnen is a new list over the
            /// same exam objects.
            /// </summary>
            public static ArztPrintMergeGroupData FromDoctorAndExams(Doctor doctor, IEnumerable<BaseExam> exams)
            {
                return new ArztPrintMergeGroupData
                {
                    Type = doctor.Type,
                    KimAddress = doctor.KimAddress,
                    KimAddressFailureReason = doctor.KimAddressFailureReason,
                    Lanr = doctor.Lanr,
                    Bsnr = doctor.Bsnr,
                    LastUpdateDateTime = doctor.LastUpdateDateTime,
                    MailSendingMode = doctor.MailSendingMode,
                    SendState = doctor.SendState,
                    SendCsvImportIds = doctor.SendCsvImportIds,
                    ExamsCount = doctor.ExamsCount,
                    ArztTitel = doctor.Address.Titel,
                    ArztVorname = doctor.Address.Vorname,
                    ArztNachname = doctor.Address.Nachname,
                    ArztNamenszusatz = doctor.Address.Namenszusatz,
                    ArztStandortName = doctor.Address.StandortName,
                    ArztAnredeKollegial = doctor.Address.AnredeKollegial,
                    ArztAnredeFoermlich = doctor.Address.AnredeFoermlich,
                    ArztTelefon = doctor.Address.Telefon,
                    ArztFax = doctor.Address.Fax,
                    ArztMail = doctor.Address.Mail,
                    ArztStrasseHnr = doctor.Address.StrasseHnr,
                    ArztPLZ = doctor.Address.PLZ,
                    ArztOrt = doctor.Address.Ort,
                    ArztZwischenTitel = doctor.Address.ZwischenTitel,
                    ArztGeschlecht = doctor.Address.Geschlecht,
                    ArztAnschriftenzeile1 = doctor.Address.Anschriftenzeile1,
                    ArztAnschriftenzeile2 = doctor.Address.Anschriftenzeile2,
                    Teilnehmerinnen = exams.ToList()
                };
            }
        }

        /// <summary>
        /// Merge record for one letter. It derives from BaseExam so that exam identity, send data
        /// and state fit in, and it carries the doctor fields plus both the MammaSoft and the
        /// QuadeNo participant fields. The fields of the system not in use keep their empty
        /// defaults.
        /// </summary>
        private sealed class ArztPrintMergeData : BaseExam
        {
            public DoctorType Type { get; init; }
            public string KimAddress { get; init; } = string.Empty;
            public string? KimAddressFailureReason { get; init; }
            public string Lanr { get; init; } = string.Empty;
            public string Bsnr { get; init; } = string.Empty;
            public DateTime LastUpdateDateTime { get; init; }
            public MailSendingMode? MailSendingMode { get; init; }
            public int[] SendCsvImportIds { get; init; } = [];
            public int ExamsCount { get; init; }

            public string ArztTitel { get; init; } = string.Empty;
            public string ArztVorname { get; init; } = string.Empty;
            public string ArztNachname { get; init; } = string.Empty;
            public string ArztNamenszusatz { get; init; } = string.Empty;
            public string ArztStandortName { get; init; } = string.Empty;
            public string ArztAnredeKollegial { get; init; } = string.Empty;
            public string ArztAnredeFoermlich { get; init; } = string.Empty;
            public string ArztTelefon { get; init; } = string.Empty;
            public string ArztFax { get; init; } = string.Empty;
            public string ArztMail { get; init; } = string.Empty;
            public string ArztStrasseHnr { get; init; } = string.Empty;
            public string ArztPLZ { get; init; } = string.Empty;
            public string ArztOrt { get; init; } = string.Empty;
            public string ArztZwischenTitel { get; init; } = string.Empty;
            public string ArztGeschlecht { get; init; } = string.Empty;
            public string ArztAnschriftenzeile1 { get; init; } = string.Empty;
            public string ArztAnschriftenzeile2 { get; init; } = string.Empty;

            /// <summary>
            /// These property names must match the template's merge field names, except for the two
            /// density fields mapped in LoadPrintTemplate.
            /// </summary>
            public string ScreeningID { get; set; } = string.Empty;
            public string Titel { get; set; } = string.Empty;
            public string Vorname { get; set; } = string.Empty;
            public string Nachname { get; set; } = string.Empty;
            public string Namenszusatz { get; set; } = string.Empty;
            public string StrasseHausnummer { get; set; } = string.Empty;
            public string PLZ { get; set; } = string.Empty;
            public string Wohnort { get; set; } = string.Empty;
            public string Teilort { get; set; } = string.Empty;
            public DateOnly? Geburtsdatum { get; set; }
            public DateOnly? Untersuchungsdatum { get; set; }
            public string MEName { get; set; } = string.Empty;
            public string AnzahlVerwandteMitMammakarzinom { get; set; } = string.Empty;
            public string AnzahlVerwandteMitOvarialkarzinom { get; set; } = string.Empty;
            public string DruesenkoerperdichteRechts { get; set; } = string.Empty;
            public string DruesenkoerperdichteLinks { get; set; } = string.Empty;
            public string Erstbefund { get; set; } = string.Empty;
            public string Zweitbefund { get; set; } = string.Empty;
            public string Supervision { get; set; } = string.Empty;
            public string Konsensuskonferenz { get; set; } = string.Empty;
            /// <summary>
            /// Nullable dates and times stay empty in the merge when the exam has no value.
            /// </summary>
            public DateTime? Abklaerungstermin { get; set; }
            public string HAErgebnismitteilung { get; set; } = string.Empty;
            public string HATitel { get; set; } = string.Empty;
            public string HAVorname { get; set; } = string.Empty;
            public string HANachname { get; set; } = string.Empty;
            public string HANamenszusatz { get; set; } = string.Empty;
            public string HAAnredeKollegial { get; set; } = string.Empty;
            public string HAAnredeFoermlich { get; set; } = string.Empty;
            public string HATelefon { get; set; } = string.Empty;
            public string HAFax { get; set; } = string.Empty;
            public string HAMail { get; set; } = string.Empty;
            public string HAStrasseHausnummer { get; set; } = string.Empty;
            public string HAPLZ { get; set; } = string.Empty;
            public string HAOrt { get; set; } = string.Empty;
            public string FAErgebnismitteilung { get; set; } = string.Empty;
            public string FATitel { get; set; } = string.Empty;
            public string FAVorname { get; set; } = string.Empty;
            public string FANachname { get; set; } = string.Empty;
            public string FANamenszusatz { get; set; } = string.Empty;
            public string FAAnredeKollegial { get; set; } = string.Empty;
            public string FAAnredeFoermlich { get; set; } = string.Empty;
            public string FATelefon { get; set; } = string.Empty;
            public string FAFax { get; set; } = string.Empty;
            public string FAMail { get; set; } = string.Empty;
            public string FAStrasseHausnummer { get; set; } = string.Empty;
            public string FAPLZ { get; set; } = string.Empty;
            public string FAOrt { get; set; } = string.Empty;
            public string EmpfehlungRechts1 { get; set; } = string.Empty;
            public string EmpfehlungRechts2 { get; set; } = string.Empty;
            public string EmpfehlungLinks1 { get; set; } = string.Empty;
            public string EmpfehlungLinks2 { get; set; } = string.Empty;
            public string HAStandortName { get; set; } = string.Empty;
            public string FAStandortName { get; set; } = string.Empty;
            public string Adresszusatz { get; set; } = string.Empty;

            /// <summary>
            /// The QuadeNo fields follow, filled only for QuadeNo exams.
            /// </summary>
            public string Screeningfallnummer { get; set; } = string.Empty;
            public string TeilnehmerinTitel { get; set; } = string.Empty;
            public string TeilnehmerinVornamen { get; set; } = string.Empty;
            public string TeilnehmerinNachname { get; set; } = string.Empty;
            public string TeilnehmerinStrasseHausnummer { get; set; } = string.Empty;
            public string TeilnehmerinAnschriftenzusatz { get; set; } = string.Empty;
            public string TeilnehmerinPLZ { get; set; } = string.Empty;
            public string TeilnehmerinOrt { get; set; } = string.Empty;
            public DateOnly? TeilnehmerinGeburtsdatum { get; set; }
            public DateOnly? AufnahmeDatum { get; set; }
            public string Mammographieeinheit { get; set; } = string.Empty;
            public string Gewebedichte { get; set; } = string.Empty;

            /// <summary>
            /// Example: a doctor with 3 exams gives 3 letters. A doctor with none gives one letter
            /// holding only the doctor fields, so the doctor still gets a page.
            /// </summary>
            public static List<ArztPrintMergeData> FromDoctorAndExams(Doctor doctor, IEnumerable<BaseExam> exams)
            {
                var examList = exams.ToList();
                if (examList.Count == 0)
                    return [CreateBase(doctor)];

                return examList.Select(exam => FromDoctorAndExam(doctor, exam)).ToList();
            }

            /// <summary>
            /// Starts from the doctor fields and then copies the shared BaseExam values before the
            /// system-specific ones.
            /// </summary>
            private static ArztPrintMergeData FromDoctorAndExam(Doctor doctor, BaseExam exam)
            {
                var letter = CreateBase(doctor);

                letter.ExamID = exam.ExamID;
                letter.CsvImportID = exam.CsvImportID;
                letter.CsvImport = exam.CsvImport;
                // SendLogs is copied into a new list, so the letter does not share the exam's
                // collection. A null collection becomes empty.
                letter.SendLogs = exam.SendLogs?.ToList() ?? [];
                letter.Email = exam.Email;
                letter.MobilePhone = exam.MobilePhone;
                letter.Password = exam.Password;
                letter.SendState = exam.SendState;

                // Only the block matching the exam's runtime type fills fields; any other exam
                // type leaves all participant fields at their defaults.
                if (exam is MammaSoftExam mammaExam)
                {
                    letter.ScreeningID = mammaExam.ScreeningID;
                    letter.Titel = mammaExam.Titel;
                    letter.Vorname = mammaExam.Vorname;
                    letter.Nachname = mammaExam.Nachname;
                    letter.Namenszusatz = mammaExam.Namenszusatz;
                    letter.StrasseHausnummer = mammaExam.StrasseHausnummer;
                    letter.PLZ = mammaExam.PLZ;
                    letter.Wohnort = mammaExam.Wohnort;
                    letter.Teilort = mammaExam.Teilort;
                    letter.Geburtsdatum = mammaExam.Geburtsdatum;
                    letter.Untersuchungsdatum = mammaExam.Untersuchungsdatum;
                    letter.MEName = mammaExam.MEName;
                    letter.AnzahlVerwandteMitMammakarzinom = mammaExam.AnzahlVerwandteMitMammakarzinom;
                    letter.AnzahlVerwandteMitOvarialkarzinom = mammaExam.AnzahlVerwandteMitOvarialkarzinom;
                    letter.DruesenkoerperdichteRechts = mammaExam.DruesenkoerperdichteRechts;
                    letter.DruesenkoerperdichteLinks = mammaExam.DruesenkoerperdichteLinks;
                    letter.Erstbefund = mammaExam.Erstbefund;
                    letter.Zweitbefund = mammaExam.Zweitbefund;
                    letter.Supervision = mammaExam.Supervision;
                    letter.Konsensuskonferenz = mammaExam.Konsensuskonferenz;
                    letter.Abklaerungstermin = mammaExam.Abklaerungstermin;
                    letter.HAErgebnismitteilung = mammaExam.HAErgebnismitteilung;
                    letter.HATitel = mammaExam.HATitel;
                    letter.HAVorname = mammaExam.HAVorname;
                    letter.HANachname = mammaExam.HANachname;
                    letter.HANamenszusatz = mammaExam.HANamenszusatz;
                    letter.HAAnredeKollegial = mammaExam.HAAnredeKollegial;
                    letter.HAAnredeFoermlich = mammaExam.HAAnredeFoermlich;
                    letter.HATelefon = mammaExam.HATelefon;
                    letter.HAFax = mammaExam.HAFax;
                    letter.HAMail = mammaExam.HAMail;
                    letter.HAStrasseHausnummer = mammaExam.HAStrasseHausnummer;
                    letter.HAPLZ = mammaExam.HAPLZ;
                    letter.HAOrt = mammaExam.HAOrt;
                    letter.FAErgebnismitteilung = mammaExam.FAErgebnismitteilung;
                    letter.FATitel = mammaExam.FATitel;
                    letter.FAVorname = mammaExam.FAVorname;
                    letter.FANachname = mammaExam.FANachname;
                    letter.FANamenszusatz = mammaExam.FANamenszusatz;
                    letter.FAAnredeKollegial = mammaExam.FAAnredeKollegial;
                    letter.FAAnredeFoermlich = mammaExam.FAAnredeFoermlich;
                    letter.FATelefon = mammaExam.FATelefon;
                    letter.FAFax = mammaExam.FAFax;
                    letter.FAMail = mammaExam.FAMail;
                    letter.FAStrasseHausnummer = mammaExam.FAStrasseHausnummer;
                    letter.FAPLZ = mammaExam.FAPLZ;
                    letter.FAOrt = mammaExam.FAOrt;
                    letter.EmpfehlungRechts1 = mammaExam.EmpfehlungRechts1;
                    letter.EmpfehlungRechts2 = mammaExam.EmpfehlungRechts2;
                    letter.EmpfehlungLinks1 = mammaExam.EmpfehlungLinks1;
                    letter.EmpfehlungLinks2 = mammaExam.EmpfehlungLinks2;
                    letter.HAStandortName = mammaExam.HAStandortName;
                    letter.FAStandortName = mammaExam.FAStandortName;
                    letter.Adresszusatz = mammaExam.Adresszusatz;
                }

                if (exam is QuadeNoExam quadeNoExam)
                {
                    letter.Screeningfallnummer = quadeNoExam.Screeningfallnummer;
                    letter.TeilnehmerinTitel = quadeNoExam.TeilnehmerinTitel;
                    letter.TeilnehmerinVornamen = quadeNoExam.TeilnehmerinVornamen;
                    letter.TeilnehmerinNachname = quadeNoExam.TeilnehmerinNachname;
                    letter.TeilnehmerinStrasseHausnummer = quadeNoExam.TeilnehmerinStrasseHausnummer;
                    letter.TeilnehmerinAnschriftenzusatz = quadeNoExam.TeilnehmerinAnschriftenzusatz;
                    letter.TeilnehmerinPLZ = quadeNoExam.TeilnehmerinPLZ;
                    letter.TeilnehmerinOrt = quadeNoExam.TeilnehmerinOrt;
                    letter.TeilnehmerinGeburtsdatum = quadeNoExam.TeilnehmerinGeburtsdatum;
                    letter.AufnahmeDatum = quadeNoExam.AufnahmeDatum;
                    letter.Mammographieeinheit = quadeNoExam.Mammographieeinheit;
                    // Gewebedichte is the only QuadeNo value coalesced here, which keeps the
                    // non-null default when the exam has no density.
                    letter.Gewebedichte = quadeNoExam.Gewebedichte ?? string.Empty;
                }

                return letter;
            }

            /// <summary>
            /// Shared by both factory paths, so letters with and without an exam carry identical
            /// doctor fields.
            /// </summary>
            private static ArztPrintMergeData CreateBase(Doctor doctor)
            {
                return new ArztPrintMergeData
                {
                    Type = doctor.Type,
                    KimAddress = doctor.KimAddress,
                    KimAddressFailureReason = doctor.KimAddressFailureReason,
                    Lanr = doctor.Lanr,
                    Bsnr = doctor.Bsnr,
                    LastUpdateDateTime = doctor.LastUpdateDateTime,
                    MailSendingMode = doctor.MailSendingMode,
                    SendCsvImportIds = doctor.SendCsvImportIds,
                    ExamsCount = doctor.ExamsCount,

                    ArztTitel = doctor.Address.Titel,
                    ArztVorname = doctor.Address.Vorname,
                    ArztNachname = doctor.Address.Nachname,
                    ArztNamenszusatz = doctor.Address.Namenszusatz,
                    ArztStandortName = doctor.Address.StandortName,
                    ArztAnredeKollegial = doctor.Address.AnredeKollegial,
                    ArztAnredeFoermlich = doctor.Address.AnredeFoermlich,
                    ArztTelefon = doctor.Address.Telefon,
                    ArztFax = doctor.Address.Fax,
                    ArztMail = doctor.Address.Mail,
                    ArztStrasseHnr = doctor.Address.StrasseHnr,
                    ArztPLZ = doctor.Address.PLZ,
                    ArztOrt = doctor.Address.Ort,
                    ArztZwischenTitel = doctor.Address.ZwischenTitel,
                    ArztGeschlecht = doctor.Address.Geschlecht,
                    ArztAnschriftenzeile1 = doctor.Address.Anschriftenzeile1,
                    ArztAnschriftenzeile2 = doctor.Address.Anschriftenzeile2
                };
            }
        }
    }
}
