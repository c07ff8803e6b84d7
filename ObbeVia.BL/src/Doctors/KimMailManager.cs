/*
 * Sends screening result letters to doctors as KIM mails over SMTP and records the outcome per CSV
 * import; it also builds mail previews and marks KIM addresses as undeliverable. SendKimMails
 * loads settings and templates, then loads the doctors whose SendState is Mailing. It opens one
 * SMTP connection, or saves .eml files when a marker file exists, and calls BuildAndSendKimMail
 * once per doctor. That method plans the mails from the sending mode and renders each PDF
 * attachment from a Word template by mail merge in BuildDoctorPdfAsync. It sends under the rate
 * limiter with reconnect retries and counts results per import in ImportSendStats.
 * BuildRunSendLogs turns those counts into SendLog rows and a ResultState, which SendKimMails then
 * uses to update the import statistics and shorten each doctor's import queue.
 */
#nullable enable
using ObbeVia.BL.Common;
using ObbeVia.BL.Healthy;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Microsoft.EntityFrameworkCore;
using Rebex.Mail;
using Rebex.Net;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Pdf;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;


namespace ObbeVia.BL.Doctors
{
    /// <summary>
    /// Holds no per-run state of its own: the logger and app state come from the constructor, while
    /// each send or preview call opens its own DbContext and SMTP connection. Progress, errors and
    /// the running flag are written to the shared mailing background state.
    /// </summary>
    public class KimMailManager
    {
        private readonly ILogService _logger;
        /// <summary>
        /// Supplies the license check, the settings lists, the mailing background state that the
        /// progress bar and error list read, and the scheduling and telemetry context.
        /// </summary>
        private readonly IAppState _appState;

        /// <summary>
        /// Maximale Anzahl von PDF-Anhängen pro E-Mail beim Sammelversand.
        /// </summary>
        private const int MaxAttachmentsPerMail = 20;

        /// <summary>
        /// Counters for one doctor and one CSV import within a single run. BuildAndSendKimMail
        /// fills the counts, and BuildRunSendLogs reads them and sets ResultState. SendKimMails
        /// then treats imports whose ResultState is Mailed as finished.
        /// </summary>
        public sealed class ImportSendStats
        {
            /// <summary>
            /// Number of planned mails whose plan counts include this import. It is set before any
            /// send, so it can be compared with Sent + Failed to tell whether every mail for the
            /// import was tried.
            /// </summary>
            public int Planned { get; set; }
            /// <summary>
            /// Sent and Failed count mails, while SentExams and FailedExams add the plan's exam
            /// count of each mail. For example, one successful batch mail holding 20 exams of this
            /// import gives Sent 1 and SentExams 20.
            /// </summary>
            public int Sent { get; set; }
            public int Failed { get; set; }
            public int SentExams { get; set; }
            public int FailedExams { get; set; }
            /// <summary>
            /// Set only once, on the first counted result, and used as the SendDateTime of the
            /// resulting SendLog.
            /// </summary>
            public DateTime? FirstAttemptAt { get; set; }
            /// <summary>
            /// Only the first non-null reason is kept, because it is assigned with ??=. Later
            /// failures of the same import do not overwrite it.
            /// </summary>
            public string? FirstFailureReason { get; set; }
            public SendStates? ResultState { get; set; }   // null = für diesen Import wurde in diesem Lauf keine Mail versucht
        }

        /// <summary>
        /// CancelMailing tells SendKimMails to stop after this doctor. PerImport holds the stats,
        /// whose ResultState has already been set by BuildRunSendLogs when the doctor got that far.
        /// </summary>
        public sealed record KimSendRunResult(bool CancelMailing, IReadOnlyDictionary<int, ImportSendStats> PerImport);

        public KimMailManager(ILogService logger, IAppState appState)
        {
            _logger = logger;
            _appState = appState;
        }


        /// <summary>
        /// Returns false only when cancelMailing ends up true. A stop request noticed at the top of
        /// the doctor loop breaks without setting it, so that path returns true. Any exception is
        /// added to the background errors, logged and rethrown.
        /// </summary>
        public async Task<bool> SendKimMails()
{
    // Carried into every BuildAndSendKimMail call and replaced by its result, so a cancellation
    // from one doctor stops the loop after that doctor.
    bool cancelMailing = false;

    // 1. Lizenz prüfen
    if (!_appState.HasValidLicense("doctorsNotifications"))
    {
        // This check runs before the try block, so a missing license throws without touching
        // IsRunning or the background error list.
        _logger.Log(MMLogLevel.Error, "Keine Lizenz für den Versand von Arzt-Benachrichtigungen gefunden!");
        throw new InvalidOperationException("Keine Lizenz zum Versand von Arzt-Benachrichtigungen vorhanden!");
    }

    // The token is taken after the reset. Every cancellation check in this run, in the rate
    // limiter and in BuildAndSendKimMail uses this one token.
    BackgroundCancellation.ResetMailing();
    var ct = BackgroundCancellation.MailingToken;

    try
    {
        // Cleared again in the outer finally block, so the flag drops back even when the run
        // throws.
        _appState.BackgroundStates.Mailing.IsRunning = true;
        _appState.BackgroundStates.Mailing.ErrorMessage = string.Empty;

        // 2. Settings laden
        var settings = _appState.Settings;
        // A null Settings stops the run before any doctor is loaded. The exception goes through
        // the catch below, so it is recorded as a background error.
        if (settings == null)
            throw new InvalidOperationException("Settings konnten nicht geladen werden.");

        // Testversand-Modus (Globale Einstellung)
        var doctorsMailingSettings = _appState.Settings?.MailingSettingsList?.FirstOrDefault(m => m.SettingsType == ProgramModule.Doctors);
        // Test mode is off when no Doctors mailing settings exist.
        bool isTestModeEnabled = doctorsMailingSettings?.TestMode ?? false;

        // Missing mailing or SMTP settings fall back to fresh objects for the Doctors module, so
        // the code below can read them without null checks. Missing document settings stay null
        // and are only read with ?. below.
        var mailingSettings = settings.MailingSettingsList.FirstOrDefault(m => m.SettingsType == ProgramModule.Doctors) ?? new MailingSettings(ProgramModule.Doctors);
        var smtpSettings = settings.SmtpSettingsList.FirstOrDefault(s => s.SettingsType == ProgramModule.Doctors) ?? new SmtpSettings(ProgramModule.Doctors);
        var documentSettings = settings.DocumentSettingsList.FirstOrDefault(d => d.SettingsType == ProgramModule.Doctors);

        // Debug-Einstellungen prüfen
        bool debugSaveToFolder = File.Exists(Path.Combine(AppContext.BaseDirectory, "debugMailsToFolder.txt"));
        // Debug mode depends only on whether the file debugMailsToFolder.txt exists next to the
        // application. In that mode, mails are written as .eml files into a new folder and no SMTP
        // connection is opened.
        string debugOutputFolder = string.Empty;
        if (debugSaveToFolder)
        {
            var outputFolder = documentSettings?.OutputFolder ?? string.Empty;
            // The seconds in the folder name keep the folders of separate runs apart. With an
            // empty OutputFolder, Path.Combine returns the folder name alone, which is a path
            // relative to the current directory.
            debugOutputFolder = Path.Combine(outputFolder, $"KIM-Mails {DateTime.Now:yyyy-MM-dd HH-mm-ss}");
            Directory.CreateDirectory(debugOutputFolder);
            _logger.Log(MMLogLevel.Warning, $"DEBUG: Mails werden nicht per SMTP versendet, sondern gespeichert unter: {debugOutputFolder}");
        }

        // PDF-Template laden
        var settingsManager = new SettingsManager(_logger, _appState);
        // The letter template is required and its absence aborts the run. The list template loaded
        // next may be null; it is only checked later when a doctor's sending mode is
        // SingleMailListPdf.
        var pdfTemplateDoctors = settingsManager.GetDocumentTemplate(ProgramModule.Doctors, "default");
        if (pdfTemplateDoctors == null)
        {
            _logger.Log(MMLogLevel.Error, "PDF-Vorlage für Ärzte konnte nicht geladen werden.");
            throw new InvalidOperationException("PDF-Vorlage für Ärzte konnte nicht geladen werden.");
        }

        // Listen-PDF-Vorlage (optional - nur für den Versand als Listen-PDF benötigt)
        var listPdfTemplate = settingsManager.GetDocumentTemplate(ProgramModule.Doctors, "listpdf");

        // 3. DB-Kontext
        await using var ctxData = new DoctorsDataDbContext();

        // 4. Ärzte laden
        List<Doctor> doctors = await ctxData.DoctorSet
            .Include(d => d.Exams)
            .ThenInclude(e => e.CsvImport)
            .Include(d => d.SendLogs)
            .Where(d => d.SendState == SendStates.Mailing && d.CanonicalDoctorNormalizedHash == null)
            .ToListAsync();

        // Im Testmodus nur die ersten 5 Ärzte verwenden und an die Testadresse schicken.
        const int testModeMaxDoctors = 5;
        // The doctors above are those with SendState Mailing and no CanonicalDoctorNormalizedHash,
        // together with their exams, imports and earlier SendLogs. In test mode the recipient
        // below replaces every doctor's KIM address.
        string? testRecipientOverride = null;
        if (isTestModeEnabled)
        {
            if (string.IsNullOrWhiteSpace(smtpSettings.FromAddress))
                throw new InvalidOperationException("Testversand aktiviert, aber keine gültige Absenderadresse konfiguriert.");

            // Prefers doctors that have a KIM address. If fewer than five have one, the first five
            // doctors are taken regardless. For example, 3 of 10 with an address gives the first 5
            // of all 10. Because the recipient is overridden, doctors without an address are
            // mailed too.
            var testDoctors = doctors.Where(d => !string.IsNullOrWhiteSpace(d.KimAddress)).Take(testModeMaxDoctors).ToList();
            doctors = testDoctors.Count == testModeMaxDoctors ? testDoctors : doctors.Take(testModeMaxDoctors).ToList();
            // The sender address doubles as the test recipient, which is why a blank FromAddress
            // is rejected above.
            testRecipientOverride = smtpSettings.FromAddress;
            _logger.Log(MMLogLevel.Warning, $"TESTMODUS aktiv: Versand für {doctors.Count} Arzt/Ärzte an die Absenderadresse {testRecipientOverride}.");
        }

        // TotalCount is the number of doctors after the test-mode cut. ProgressValue is raised
        // once per processed doctor in the loop below.
        _appState.BackgroundStates.Mailing.ProgressValue = 0;
        _appState.BackgroundStates.Mailing.TotalCount = doctors.Count;

        // 5. SMTP-Verbindung global für alle Ärzte
        Rebex.Net.Smtp smtp;
        // In debug mode an unconnected Smtp instance is still created, because BuildAndSendKimMail
        // and the finally block need an object. Every connect and disconnect path checks
        // debugSaveToFolder.
        if (debugSaveToFolder)
            smtp = new Rebex.Net.Smtp();
        else
            smtp = await SmtpConnector.ConnectAndLoginAsync(smtpSettings, logger: _logger);
        // The try/finally disposes the SMTP client on every exit, including exceptions thrown from
        // BuildAndSendKimMail.
        try
        {
            // SMTP-Erweiterungen prüfen: 8BITMIME wird für die 8bit-Kodierung des
            // Nachrichtentexts vorausgesetzt.
            if (!debugSaveToFolder && (smtp.SupportedExtensions & SmtpExtensions.EightBitMime) == 0)
            {
                // Only a warning is logged. The body is still set through KimMessageHeaders, and
                // the run continues.
                _logger.Log(MMLogLevel.Warning, "Der SMTP-Server meldet die Erweiterung 8BITMIME nicht. Der Nachrichtentext wird trotzdem wie für KIM vorgeschrieben 8bit-kodiert gesendet; sollte der Server das ablehnen, ist das die Ursache.");
            }

            // 6. Ratelimit des SMTP-Servers für diesen Versandlauf vorbereiten
            SmtpRateLimiter.BeginSendRun(smtpSettings);

            // 7. Für jeden Arzt Mail erstellen und versenden
            foreach (var doctor in doctors)
            {
                // Anbindung an globales Mail-Stop-System
                if (ct.IsCancellationRequested)
                {
                    // This break leaves cancelMailing unchanged. The disconnect and telemetry
                    // below still run.
                    _logger.Log(MMLogLevel.Info, "KIM-Mailversand wurde vom Benutzer abgebrochen.");
                    break;
                }

                // Ohne frühere SendLogs zählt der Versand als "gemailt", sonst als "später gemailt".
                bool doctorWasNotSentBefore = doctor.SendLogs.Count == 0;

                // Mail bauen und senden
                var runResult = await BuildAndSendKimMail(
                    doctor, mailingSettings, smtpSettings,
                    pdfTemplateDoctors, listPdfTemplate, smtp, debugSaveToFolder, debugOutputFolder, cancelMailing, ctxData, ct, testRecipientOverride);
                // doctorWasNotSentBefore was read before this call because BuildAndSendKimMail
                // appends this run's SendLogs to doctor.SendLogs, which would make the count
                // nonzero afterwards.
                cancelMailing = runResult.CancelMailing;

                // Welche Importe wurden in diesem Lauf vollständig versendet?
                var completedImportIds = runResult.PerImport
                    .Where(kv => kv.Value.ResultState == SendStates.Mailed)
                    .Select(kv => kv.Key)
                    .ToHashSet();

                // Only imports whose BuildRunSendLogs result is Mailed count as done. Partly sent
                // or failed imports stay in the doctor's queue for a later run.
                if (completedImportIds.Count > 0)
                {
                    // Im Testmodus bleiben die Import-Statistiken unverändert.
                    if (!isTestModeEnabled)
                    {
                        // ExamsToSend still sees the old SendCsvImportIds here, because the
                        // finished imports are removed only after this loop. This order lets each
                        // import's exams be counted.
                        foreach (var importGroup in ExamsToSend(doctor)
                            .Where(e => e.CsvImport != null && completedImportIds.Contains(e.CsvImport.CsvImportID))
                            .GroupBy(e => e.CsvImport!.CsvImportID))
                        {
                            // All exams in a group share one CsvImportID, so the first exam's
                            // CsvImport entity stands for the group. For example, a first-time
                            // doctor with 3 exams of one import adds 1 to DoctorsStats.mailed and
                            // 3 to ExamsStats.mailed.
                            var csvImport = importGroup.First().CsvImport!;
                            int examCount = importGroup.Count();
                            if (doctorWasNotSentBefore)
                            {
                                csvImport.DoctorsStats.mailed++;
                                csvImport.ExamsStats.mailed += examCount;
                            }
                            else
                            {
                                csvImport.DoctorsStats.mailedLater++;
                                csvImport.ExamsStats.mailedLater += examCount;
                            }
                        }
                    }

                    // Vollständig versendete Importe aus der Sendequeue des Arztes entfernen.
                    doctor.SendCsvImportIds = doctor.SendCsvImportIds.Except(completedImportIds).ToArray();
                    // Saves both the import statistics and the shortened queue. The queue is also
                    // shortened in test mode; only the statistics update is skipped there.
                    await ctxData.SaveChangesAsync();
                }

                // Progressbar
                _appState.BackgroundStates.Mailing.ProgressValue++;
                // Checked after the progress increment, so the doctor that caused the cancellation
                // is still counted in the progress bar.
                if (cancelMailing)
                    break;
            }

            // 8. Verbindung sauber beenden
            if (!debugSaveToFolder)
                await SmtpConnector.DisconnectAsync(smtp, smtpSettings, _logger);
        }
        finally
        {
            // Runs after the disconnect, or directly when an exception leaves the loop.
            smtp.Dispose();
        }

        // Telemetry is only sent when the loop ends without an exception, including after a
        // cancellation. In debug mode the user id is the fixed text "debugging".
        var telemetry = new Telemetry()
        {
            UserId = debugSaveToFolder ? "debugging" : settings.DatabaseSettings.UserId,
            System = settings.DatabaseSettings.ScreeningSystem
        };
        // Vom PDF-Passwort wird nur das maskierte Muster übertragen, nie das Passwort selbst.
        telemetry.Data = JsonSerializer.Serialize(new
        {
            isTestMode = isTestModeEnabled,
            mailSendingMode = mailingSettings?.MailSendingMode?.ToString(),
            outputMode = documentSettings?.OutputMode.ToString(),
            docSorting = documentSettings?.Sorting.ToString(),
            pdfPasswordPattern = TelemetryMasker.MaskPdfPasswordPattern(mailingSettings?.PDFPassword)
        });
        // Submitted after the SMTP connection has been closed, so a telemetry failure reaches the
        // outer catch as a run error after all mails have been handled.
        telemetry.LogDateTime = DateTime.Now;
        await new ApiManager(_logger, _appState).SubmitTelemetryDataAsync(telemetry);

        // True means the doctor loop was not stopped through cancelMailing.
        return !cancelMailing;
    }
    catch (Exception ex)
    {
        // The message goes to the background error list shown to the user before the exception is
        // rethrown to the caller.
        _appState.BackgroundStates.Mailing.AddError(ex.Message);
        _logger.Log(MMLogLevel.Error, "Fehler beim KIM-Mail-Versand", ex);
        throw;
    }
    finally
    {
        // Runs after the outer catch, so IsRunning drops back whether the run succeeds, cancels or
        // throws.
        _appState.BackgroundStates.Mailing.IsRunning = false;
    }
}

        /// <summary>
        /// Erstellt für einen Arzt die PDF(s) je nach Versandart (einzeln, gesammelt oder als Liste)
        /// und sendet diese per E-Mail.
        /// </summary>
        private async Task<KimSendRunResult> BuildAndSendKimMail(
    Doctor doctor,
    MailingSettings mailingSettings,
    SmtpSettings smtpSettings,
    byte[] documentTemplate,
    byte[]? listTemplate,
    Rebex.Net.Smtp smtp,
    bool debugSaveToFolder,
    string debugOutputFolder,
    bool cancelMailing,
    DoctorsDataDbContext ctxData,
    CancellationToken ct,
    string? recipientOverride = null)
        {
        // Versandart: Arztebene hat Vorrang vor der globalen Einstellung.
        var sendingMode = doctor.MailSendingMode ?? mailingSettings.MailSendingMode ?? default(MailSendingMode);

        // Versandstatistik je Import-ID für diesen Lauf.
        var stats = new Dictionary<int, ImportSendStats>();
        // Returns the stats entry for an import, creating and storing an empty one on first use.
        // Every counter update in this method goes through it, so an entry exists for any import
        // that is planned or touched in the catch block.
        static ImportSendStats GetImportStats(int importId, Dictionary<int, ImportSendStats> dict)
        {
            if (!dict.TryGetValue(importId, out var s)) dict[importId] = s = new ImportSendStats();
            return s;
        }

        // A non-blank override wins, so test mode reaches doctors without a KIM address too.
        // Otherwise the doctor's KIM address is trimmed, and a null address becomes empty.
        var recipient = string.IsNullOrWhiteSpace(recipientOverride) ? doctor.KimAddress?.Trim() ?? string.Empty : recipientOverride.Trim();
        if (string.IsNullOrEmpty(recipient))
        {
            // Returns before the try block and before BuildRunSendLogs. No SendLog is written and
            // SendState stays Mailing, so the doctor is picked up again in the next run.
            _logger.Log(MMLogLevel.Warning, $"Arzt {doctor.Address.Nachname}, {doctor.Address.Vorname}: Keine KIM-Adresse vorhanden, Mail wird übersprungen.");
            return new KimSendRunResult(cancelMailing, stats);
        }

        try
        {
            // Resolved once per doctor and reused for every mail that has no single exam as
            // context, which covers batch and list mails.
            var html = ResolveMailText(mailingSettings.Body, doctor);

            // Nur die für diesen Arzt zum Versand markierten Teilnehmerinnen berücksichtigen.
            var examsToSend = ExamsToSend(doctor);
            // An empty queue, or a queue whose imports have no exams of this doctor, skips the
            // doctor without a SendLog, just like a missing address.
            if (examsToSend.Count == 0)
            {
                _logger.Log(MMLogLevel.Warning, $"Arzt {doctor.Address.Nachname}, {doctor.Address.Vorname}: Kein Import zum Versand markiert, Mail wird übersprungen.");
                return new KimSendRunResult(cancelMailing, stats);
            }

            var valueExams = examsToSend.ToList();

            // Ohne Untersuchung trotzdem genau eine E-Mail ohne Teilnehmerinnenbezug planen.
            if (valueExams.Count == 0)
            {
                valueExams.Add(null!);
            }
            
            // Vorlage wählen: Listen-PDF-Versand benötigt die Listenvorlage, sonst die Arztbriefvorlage.
            byte[] templateBytes = documentTemplate;
            // The exception thrown here is caught by this method's catch block. That block marks
            // the doctor FailedMail and counts one failure for each queued import.
            if (sendingMode == MailSendingMode.SingleMailListPdf)
                templateBytes = listTemplate ?? throw new InvalidOperationException(
                    "Der Versand als Listen-PDF ist eingestellt, aber es ist keine Listen-PDF-Vorlage vorhanden. Bitte legen Sie diese im Schritt DOKUMENTE an.");
            
            // Mailplan erstellen: Liste(n) von Untersuchungen je Mail. 
            var mails = new List<(List<BaseExam?> Exams, Dictionary<int, int> PlanImportExamCounts)>();
            // Exam count per import across the whole queue, used when a mail has no exam of its
            // own. For example, imports 4 and 9 with two and one exams give {4: 2, 9: 1}.
            var wholePlanCounts = examsToSend
                .GroupBy(e => e.CsvImportID)
                .ToDictionary(g => g.Key, g => g.Count());

            // One mail per exam, each counted as one exam of its own import.
            if (sendingMode == MailSendingMode.MultipleMails)
            {
                // Jede Teilnehmerin bekommt eine eigene E-Mail mit eigener PDF.
                foreach (var examToMail in valueExams)
                    mails.Add((new List<BaseExam?> { examToMail }, examToMail != null
                        ? new Dictionary<int, int> { [examToMail.CsvImportID] = 1 }
                        : wholePlanCounts));
            }
            else if (sendingMode == MailSendingMode.SingleMailMultiplePdfs)
            {
                // Sammelversand: höchstens MaxAttachmentsPerMail Teilnehmerinnen je E-Mail.
                for (int i = 0; i < valueExams.Count; i += MaxAttachmentsPerMail)
                {
                    // Slices the exams into groups of at most MaxAttachmentsPerMail. For example,
                    // 45 exams give start indexes 0, 20 and 40 and sizes 20, 20 and Min(20, 5) =
                    // 5.
                    var batch = valueExams.GetRange(i, Math.Min(MaxAttachmentsPerMail, valueExams.Count - i));
                    // Counts only the imports of this batch. A batch of 15 exams from import 4 and
                    // 5 from import 9 gives {4: 15, 9: 5}, so each import is planned once for this
                    // mail.
                    var batchPlanCounts = batch
                        .Where(e => e != null)
                        .GroupBy(e => e!.CsvImportID)
                        .ToDictionary(g => g.Key, g => g.Count());
                    // The whole-queue counts are only used when a batch holds nothing but null
                    // entries.
                    mails.Add((batch!, batchPlanCounts.Count > 0 ? batchPlanCounts : wholePlanCounts));
                }
            }
            else
            {
                // Listen-PDF bündelt alle Teilnehmerinnen in eine PDF.
                mails.Add((new List<BaseExam?> { null }, wholePlanCounts));
            }

            // Geplante Mails je Import zählen, bevor der Versand beginnt.
            foreach (var (_, planImportExamCounts) in mails)
            {
                // A mail adds one planned mail to every import it covers. For example, 45 exams of
                // one import in batch mode give Planned 3, and three exams in MultipleMails mode
                // give Planned 3.
                foreach (var importId in planImportExamCounts.Keys)
                    GetImportStats(importId, stats).Planned++;
            }

            // Each pass builds, sends or saves one mail and then counts its result for the imports
            // in its plan counts.
            foreach (var (mailExams, planImportExamCounts) in mails)
            {
                // Stops before building the next mail. Its imports then have Planned above Sent +
                // Failed, so BuildRunSendLogs reports them as FailedMail.
                if (cancelMailing) break;

                // Bei Einzelversand beziehen sich Betreff und Text auf die Teilnehmerin dieser E-Mail.
                BaseExam? contextExam = sendingMode == MailSendingMode.MultipleMails && mailExams.Count == 1
                    ? mailExams[0] : null;

                string mailSubject;
                string resolvedHtml;
                // An exam context exists only in MultipleMails mode. It switches to the
                // MultipleMails subject and body and to the resolver that also knows the exam
                // fields.
                if (contextExam != null)
                {
                    // A blank MultipleMailsSubject falls back to the general subject, and a null
                    // general subject becomes empty.
                    var mailSubjectSource = string.IsNullOrWhiteSpace(mailingSettings.MultipleMailsSubject) ? mailingSettings.Subject ?? "" : mailingSettings.MultipleMailsSubject;
                    // A blank MultipleMailsBody falls back to the general body.
                    var mailHtmlSource = !string.IsNullOrWhiteSpace(mailingSettings.MultipleMailsBody) ? mailingSettings.MultipleMailsBody! : mailingSettings.Body;
                    mailSubject = ReplaceVars(mailSubjectSource, doctor, contextExam);
                    resolvedHtml = ResolveMailText(mailHtmlSource, doctor, contextExam);
                }
                else
                {
                    // Only doctor placeholders are replaced here, while the body comes from the
                    // text resolved once above.
                    mailSubject = ReplaceVars(mailingSettings.Subject ?? "", doctor);
                    resolvedHtml = html;
                }

                // With a display name, From becomes "Name <address>"; otherwise it is just the
                // configured sender address.
                var mail = new Rebex.Mail.MailMessage()
                {
                    To = recipient,
                    From = string.IsNullOrEmpty(mailingSettings.FromName)
                        ? smtpSettings.FromAddress
                        : mailingSettings.FromName + " <" + smtpSettings.FromAddress + ">",
                    Subject = mailSubject
                };
                // KIM-Nachrichten sind laut KIM-Spezifikation reine Textnachrichten (kein HTML).
                KimMessageHeaders.SetPlainTextBody(mail, StripHtml(resolvedHtml));
                // Applied after the body has been set, using the configured sender address as
                // well.
                KimMessageHeaders.Apply(mail, smtpSettings.FromAddress, _logger);

                // Alle PDF-Streams werden nach dem Versand dieser E-Mail freigegeben.
                var pdfStreams = new List<MemoryStream>();
                // Used only for the debug .eml file name. It ends up holding the name from the
                // last exam of the mail and is reset after each mail.
                string? mailParticipantName = null;
                // Counts from 1, so batch attachments are numbered 01, 02 and so on by
                // BuildAttachmentFileName.
                int attachmentIndex = 0;
                // The PDF streams stay open while the mail is sent or saved and are disposed only
                // in the matching finally block.
                try
                {
                    foreach (var exam in mailExams)
                    {
                        // Incremented before the attachment name is built, so the first attachment
                        // is numbered 1.
                        attachmentIndex++;

                        // A null exam, as in list mode, makes the PDF cover all exams in
                        // examsToSend.
                        var pdfStream = await BuildDoctorPdfAsync(templateBytes, doctor, exam, examsToSend);
                        pdfStreams.Add(pdfStream);

                        // Name der Teilnehmerin für den Dateinamen im Debug-Modus.
                        if (exam != null)
                        {
                            // Only MammaSoft and QuadeNo exams provide names. Any other exam type
                            // gives empty strings.
                            var participantFirstName = exam is MammaSoftExam mammaSoftExam ? mammaSoftExam.Vorname
                                : exam is QuadeNoExam quadeNoExam ? quadeNoExam.TeilnehmerinVornamen
                                : string.Empty;
                            var participantLastName = exam is MammaSoftExam mammaSoft ? mammaSoft.Nachname
                                : exam is QuadeNoExam quadeNo ? quadeNo.TeilnehmerinNachname
                                : string.Empty;
                            // Trim removes the separator when one part is empty. For example, an
                            // empty first name and the last name "B" give "B".
                            mailParticipantName = (participantFirstName + " " + participantLastName).Trim();
                        }
                        // In batch mode the index makes each file name unique within the mail. The
                        // other modes use one fixed name.
                        var attachmentName = BuildAttachmentFileName(sendingMode, attachmentIndex);
                        mail.Attachments.Add(new Rebex.Mail.Attachment(pdfStream, attachmentName, "application/pdf"));
                    }

                    // Versand der Mail
                    bool mailSent = false;
                    // Filled by MarkMailFailed on the failure paths and later stored as the
                    // import's FirstFailureReason.
                    string? failureReason = null;
                    // Given to WaitForSlotAsync. It only disconnects outside debug mode and while
                    // connected, and a failed disconnect is logged but never rethrown.
                    Func<Task>? disconnectForPause = async () =>
                    {
                        if (!debugSaveToFolder && smtp.IsConnected)
                        {
                            try { await SmtpConnector.DisconnectAsync(smtp, smtpSettings, _logger); }
                            catch (Exception ex) { _logger.Log(MMLogLevel.Warning, "Trennen vor Ratelimit-Pause fehlgeschlagen: " + ex.Message); }
                        }
                    };
                    // Also given to WaitForSlotAsync. It skips reconnecting in debug mode or after
                    // a stop request. Its exceptions reach the catch blocks around the
                    // WaitForSlotAsync calls.
                    Func<Task>? reconnectAfterPause = async () =>
                    {
                        if (!debugSaveToFolder && !ct.IsCancellationRequested)
                            await SmtpConnector.ReconnectAndLoginAsync(smtp, smtpSettings, logger: _logger);
                    };

                    // Waits for a rate-limit slot before every mail. A failure here cancels the
                    // whole run, and the mail is neither sent nor counted.
                    try { await SmtpRateLimiter.WaitForSlotAsync(smtpSettings, _appState.BackgroundStates.Mailing, ct, disconnectForPause, reconnectAfterPause); }
                    catch (Exception ex)
                    {
                        _logger.Log(MMLogLevel.Error, "Fehler beim Neuaufbau der SMTP-Verbindung nach Ratelimit-Pause: " + ex.Message);
                        _appState.BackgroundStates.Mailing.AddError("Verbindung zum SMTP-Server konnte nicht wiederhergestellt werden: " + ex.Message);
                        cancelMailing = true;
                    }

                    // A stop request during the wait ends the run without counting this mail. Its
                    // imports then stay short of Planned.
                    if (!cancelMailing && ct.IsCancellationRequested) { _logger.Log(MMLogLevel.Info, "KIM-Mailversand wurde während einer Pause vom Benutzer abgebrochen."); cancelMailing = true; }
                    else if (!cancelMailing)
                    {
                        // The do-while loop repeats only while retry equals 1. Any other value
                        // ends the attempts for this mail.
                        int retry = 0;     // 0 = kein weiterer Versuch, 1 = neu verbinden und erneut senden
                        // Counts only attempts that ran into the rate limit. Other errors have
                        // their own retry rule.
                        int sendAttempts = 0;
                        // Each pass makes one send or save attempt and, on failure, decides
                        // whether to reconnect and try again.
                        do
                        {
                            // The exception is kept so it can be handled outside the try block,
                            // where the reconnect calls can be awaited and their own errors
                            // caught.
                            Exception? failure = null;
                            try
                            {
                                // Debug mode writes the mail to disk instead of sending it, but
                                // counts it exactly like a sent mail.
                                if (debugSaveToFolder)
                                {
                                    // The file name is the doctor's last and first name, plus the
                                    // participant's name in MultipleMails mode.
                                    string nameFileName = doctor.Address.Nachname + "_" + doctor.Address.Vorname;
                                    if (sendingMode == MailSendingMode.MultipleMails && !string.IsNullOrWhiteSpace(mailParticipantName))
                                        nameFileName += "_" + mailParticipantName;
                                    // Characters that Windows forbids in file names become
                                    // underscores. For example, "A/B_C" becomes "A_B_C".
                                    string safeFileName = Regex.Replace(nameFileName, @"[\\/:*?""<>|]", "_");
                                    string filePath = Path.Combine(debugOutputFolder, safeFileName + ".eml");
                                    // Avoids overwriting earlier files: a second file with the
                                    // same base name becomes name_1.eml and a third name_2.eml.
                                    int fileIndex = 1;
                                    while (File.Exists(filePath))
                                    {
                                        filePath = Path.Combine(debugOutputFolder, safeFileName + "_" + fileIndex + ".eml");
                                        fileIndex++;
                                    }
                                    // Writes the whole MIME message, attachments included, while
                                    // the PDF streams are still open.
                                    mail.Save(filePath);
                                    _logger.Log(MMLogLevel.Debug, "DEBUG: Mail gespeichert unter " + filePath);
                                }
                                else
                                {
                                    await smtp.SendAsync(mail);
                                }
                                // Recorded only after a successful send or save, so the rate
                                // limiter counts delivered mails.
                                SmtpRateLimiter.RecordSend(smtpSettings);

                                // Set per mail, but the final state is decided at the end of this
                                // method from the SendLog results.
                                doctor.SendState = SendStates.Mailed;
                                mailSent = true;
                                // Ends the do-while loop after a success, even if an earlier
                                // failure had set retry to 1.
                                retry = 0;
                            }
                            catch (System.Exception ex) { failure = ex; }

                            // Failures are sorted into three paths: server rejection, rate limit,
                            // and other errors handled by reconnect logic.
                            if (failure != null)
                            {
                                // The classification and the details text both come from
                                // SmtpRateLimiter. Details are only appended to log and error
                                // texts when they are not empty.
                                var error = SmtpRateLimiter.ClassifyError(failure);
                                string details = SmtpRateLimiter.GetSmtpRejectionDetails(failure);
                                // Eine echte Absage vom Server (kein Ratelimit) wird mit eigenem Hinweis gemeldet.
                                if (error == SmtpErrorKind.MailRejected)
                                {
                                    _logger.Log(MMLogLevel.Error, "SMTP-Ablehnung (kein Ratelimit) beim Senden an " + recipient + ": " + failure.Message + (string.IsNullOrEmpty(details) ? "" : " – Details: " + details));
                                    failureReason = MarkMailFailed(failure, doctor); retry = 0;
                                    _appState.BackgroundStates.Mailing.AddError("E-Mail an " + recipient + " konnte nicht gesendet werden: " + failure.Message);
                                    // A rejection never resends the mail, because retry is 0. When
                                    // the connection is gone, it is rebuilt so the next mail can
                                    // use it, and a failed reconnect cancels the whole run.
                                    if (debugSaveToFolder || (smtp.IsConnected && smtp.GetConnectionState().Connected)) continue;
                                    try { _logger.Log(MMLogLevel.Warning, "Verbindung zum SMTP-Server erneut aufbauen"); await SmtpConnector.ReconnectAndLoginAsync(smtp, smtpSettings, logger: _logger); continue; }
                                    catch (Exception reconnectEx) { _logger.Log(MMLogLevel.Error, "Fehler beim Wiederverbinden: " + reconnectEx.Message); _appState.BackgroundStates.Mailing.AddError("Verbindung zum SMTP-Server konnte nicht wiederhergestellt werden: " + reconnectEx.Message); cancelMailing = true; continue; }
                                }

                            if (error == SmtpErrorKind.RateLimit)
                                {
                                    // Attempts are counted across rate-limit failures of this one
                                    // mail. When the count reaches MaxSendAttemptsPerMail, the
                                    // mail is recorded as failed.
                                    sendAttempts++;
                                    bool giveUp = sendAttempts >= SmtpRateLimiter.MaxSendAttemptsPerMail;
                                    _logger.Log(MMLogLevel.Warning, $"SMTP-Ratelimit erkannt beim Senden an {recipient} (Versuch {sendAttempts} von {SmtpRateLimiter.MaxSendAttemptsPerMail}) – Versand wird pausiert: {failure.Message}" + (string.IsNullOrEmpty(details) ? "" : " – Details: " + details));
                                    // The penalty is applied on every rate-limit hit, including
                                    // the last one, before the pause below.
                                    SmtpRateLimiter.ApplyRateLimitPenalty(smtpSettings);
                                    if (giveUp)
                                    {
                                        _logger.Log(MMLogLevel.Error, $"E-Mail an {recipient} wird nach {sendAttempts} Versuchen wegen des Ratelimits als fehlgeschlagen protokolliert.");
                                        failureReason = MarkMailFailed(failure, doctor);
                                        _appState.BackgroundStates.Mailing.AddError("E-Mail an " + recipient + " konnte wegen eines Ratelimits nicht gesendet werden: " + failure.Message);
                                    }
                                    // Pauses even after giving up, so the next mail also respects
                                    // the limit. retry is 1 only when there are attempts left and
                                    // no stop request.
                                    try { await SmtpRateLimiter.WaitForSlotAsync(smtpSettings, _appState.BackgroundStates.Mailing, ct, disconnectForPause, reconnectAfterPause); retry = giveUp || ct.IsCancellationRequested ? 0 : 1; continue; }
                                    catch (Exception ex) { _logger.Log(MMLogLevel.Error, "Fehler beim Wiederverbinden nach Ratelimit-Pause: " + ex.Message); failureReason = MarkMailFailed(ex, doctor); _appState.BackgroundStates.Mailing.AddError("Verbindung zum SMTP-Server konnte nicht wiederhergestellt werden: " + ex.Message); cancelMailing = true; retry = 0; continue; }
                                }

                                // Counts consecutive failures with a lost connection. For example,
                                // a first loss gives 1 and a reconnect and resend follow; a second
                                // loss gives 2, and the mail is marked failed. An error with the
                                // connection still up gives 0.
                                retry = (!smtp.IsConnected || !smtp.GetConnectionState().Connected) ? retry + 1 : 0;
                                _logger.Log(MMLogLevel.Error, "Fehler beim Senden der E-Mail an " + recipient + ": " + failure.Message + (string.IsNullOrEmpty(details) ? "" : " – Details: " + details));
                                try
                                {
                                    // This exact message text from the client library triggers an
                                    // explicit disconnect, followed by a reconnect and a resend,
                                    // even though the connection still reported itself as
                                    // connected.
                                    if (retry == 0 && failure.Message == "Connection was closed by the remote connection end.")
                                    {
                                        _logger.Log(MMLogLevel.Warning, "Verbindung zum SMTP-Server trennen");
                                        await SmtpConnector.DisconnectAsync(smtp, smtpSettings, _logger);
                                        retry = 1;
                                    }
                                    // After a successful reconnect, retry is still 1, so the
                                    // do-while loop sends the same mail again.
                                    if (retry == 1)
                                    {
                                        _logger.Log(MMLogLevel.Warning, "Verbindung zum SMTP-Server erneut aufbauen");
                                        await SmtpConnector.ReconnectAndLoginAsync(smtp, smtpSettings, logger: _logger);
                                    }
                                    else
                                    {
                                        // Reached when retry is 0 without the closed-connection
                                        // message, or when retry is 2. The mail then counts as
                                        // failed and the loop ends.
                                        failureReason = MarkMailFailed(failure, doctor);
                                        _appState.BackgroundStates.Mailing.AddError("E-Mail an " + recipient + " konnte nicht gesendet werden: " + failure.Message);
                                    }
                                }
                                catch (Exception reconnectEx) { _logger.Log(MMLogLevel.Error, "Fehler beim Wiederverbinden: " + reconnectEx.Message); failureReason = MarkMailFailed(reconnectEx, doctor); _appState.BackgroundStates.Mailing.AddError("Verbindung zum SMTP-Server konnte nicht wiederhergestellt werden: " + reconnectEx.Message); cancelMailing = true; }
                            }
                        } while (retry == 1);
                        // If cancelled while this mail is still unsent, nothing is counted for it.
                        // Its imports then have fewer tries than Planned, and BuildRunSendLogs
                        // cannot report them as Mailed. A state of Mailed left over from an earlier
                        // mail of this doctor lets the counting go ahead.
                        if (ct.IsCancellationRequested && doctor.SendState != SendStates.Mailed)
                            cancelMailing = true;
                        else
                        {
                            // Ergebnis dieser E-Mail je Import zählen und sofort speichern.
                            foreach (var (importId, planCount) in planImportExamCounts)
                            {
                                // Every import in this mail's plan gets one result. A mail that
                                // fails counts as failed for each import it carried.
                                var s = GetImportStats(importId, stats);
                                // The first counted result sets the time that becomes the
                                // SendLog's SendDateTime.
                                s.FirstAttemptAt ??= DateTime.Now;

                                // The exam counts add the plan count of this mail. For example, a
                                // failed batch mail with 15 exams of import 4 adds 1 to Failed and
                                // 15 to FailedExams for import 4.
                                if (mailSent) { s.Sent++; s.SentExams += planCount; }
                                else { s.Failed++; s.FailedExams += planCount; s.FirstFailureReason ??= failureReason; }
                            }
                            // Saves the SendState set by this mail before the next mail, so a
                            // later exception does not lose it.
                            await ctxData.SaveChangesAsync();
                        }
                    }
                }
                finally
                {
                    // Runs even if building a later attachment throws, so streams already created
                    // for this mail are released.
                    foreach (var ps in pdfStreams) ps.Dispose();
                }
                // Reset so a debug file name cannot carry the participant name of a previous mail.
                mailParticipantName = null;
                // Leaves the mail loop after the streams have been released. The SendLog step
                // after the catch still runs for the mails counted so far.
                if (cancelMailing) break;
            }
        }
        catch (Exception ex)
        {
            // Reached on template, PDF, merge or save errors. The doctor is marked FailedMail
            // here, and the SendLog step below still runs.
            _logger.Log(MMLogLevel.Error, "Fehler beim Erstellen/Versenden der Mail für Arzt " + doctor.Address.Nachname + ": " + ex.Message);
            _appState.BackgroundStates.Mailing.AddError("Fehler beim Erstellen/Versenden der Mail für Arzt " + doctor.Address.Nachname + ": " + ex.Message);
            doctor.SendState = SendStates.FailedMail;
            
            // Jeder Import in der Sendequeue ohne bisherigen Versuch wird als fehlgeschlagen gezählt.
            var examCountsToMail = ExamsToSend(doctor).GroupBy(e => e.CsvImportID).ToDictionary(g => g.Key, g => g.Count());
            // Walks the whole queue, not just the planned imports. A queued import without any
            // exams gets a failure with FailedExams 0.
            foreach (int importId in doctor.SendCsvImportIds)
            {
                var s = GetImportStats(importId, stats);
                s.FirstAttemptAt ??= DateTime.Now;
                // Imports that already have a counted result keep their counts. Only imports
                // without any attempt get one failure, which makes them produce a FailedMail
                // SendLog.
                if (s.Sent + s.Failed == 0) { s.Failed++; s.FailedExams += examCountsToMail.GetValueOrDefault(importId); }
                // An earlier, more specific reason is kept, because the exception message is only
                // used when none is stored yet.
                s.FirstFailureReason ??= ex.Message;
            }
        }
        
        // Je Import ein SendLog für diesen Lauf anlegen.
        foreach (var log in KimMailManager.BuildRunSendLogs(recipient, sendingMode, stats))
            doctor.SendLogs.Add(log);
        // Imports without any attempt have a null ResultState and do not count here. Example: two
        // results, Mailed and FailedMail, set the doctor to FailedMail. With no result at all the state set
        // during sending stays.
        var outcomes = stats.Values.Where(s => s.ResultState != null).ToList();
        // With no result at all, the state set during sending stays as it is.
        if (outcomes.Count > 0)
            doctor.SendState = outcomes.All(s => s.ResultState == SendStates.Mailed) ? SendStates.Mailed : SendStates.FailedMail;

        // SendState und SendLogs speichern
        await ctxData.SaveChangesAsync();
        
        // The stats now carry ResultState, which SendKimMails reads to find the finished imports.
        return new KimSendRunResult(cancelMailing, stats);
    }

        /// <summary>
        /// Erstellt aus den Versandstatistiken je Import ein SendLog. Für Importe ohne
        /// Versandversuch entsteht keine Zeile; deren ResultState wird auf null gesetzt.
        /// Ein Import gilt nur als gesendet, wenn alle geplanten Mails versucht und
        /// keine fehlgeschlagen ist.
        /// </summary>
        public static List<SendLog> BuildRunSendLogs(
            string recipient,
            MailSendingMode sendingMode,
            IReadOnlyDictionary<int, ImportSendStats> stats)
        {
            // One SendLog per import that had at least one counted result. Imports without results
            // get none.
            var result = new List<SendLog>();

            // Also writes ResultState back into each stats object, which is how the caller learns
            // the outcome per import.
            foreach (var (importId, s) in stats)
            {
                // Resets ResultState to null for untouched imports, so the caller and the final
                // doctor state ignore them.
                if (s.Sent + s.Failed == 0) { s.ResultState = null; continue; }
                // Example: Planned 3, Sent 2, Failed 0 after a cancel gives FailedMail, because not
                // every planned mail was tried. Planned 3, Sent 3, Failed 0 gives Mailed.
                bool everyMailTried = s.Sent + s.Failed >= s.Planned;
                var resultState = s.Sent > 0 && s.Failed == 0 && everyMailTried ? SendStates.Mailed : SendStates.FailedMail;
                s.ResultState = resultState;
                // A successful log has an empty FailureReason and no FailureDate. A failed one
                // takes the first stored reason and the current time as FailureDate. The log keeps
                // both mail and exam counts.
                result.Add(new SendLog
                {
                    Recipient = recipient,
                    SendDateTime = s.FirstAttemptAt ?? DateTime.Now,
                    SendState = resultState,
                    FailureReason = resultState == SendStates.Mailed ? string.Empty : s.FirstFailureReason ?? string.Empty,
                    FailureDate = resultState == SendStates.Mailed ? null : DateTime.Now,
                    CsvImportID = importId,
                    MailSendingMode = sendingMode,
                    SentMailCount = s.Sent,
                    FailedMailCount = s.Failed,
                    SentExamCount = s.SentExams,
                    FailedExamCount = s.FailedExams,
                });
            }

            // The caller appends these logs to doctor.SendLogs, and the following SaveChangesAsync
            // stores them.
            return result;
        }

        /// <summary>
        /// Liefert die Untersuchungen des Arztes, deren Import zum Versand markiert ist.
        /// </summary>
        private static List<BaseExam> ExamsToSend(Doctor doctor)
        {
            // An empty queue returns an empty list without scanning the exams.
            if (doctor.SendCsvImportIds.Length == 0)
                return new List<BaseExam>();
        
            // Keeps exams whose CsvImportID is queued. If a queued import has no exams of this
            // doctor, it adds nothing here.
            return doctor.Exams
                .Where(e => doctor.SendCsvImportIds.Contains(e.CsvImportID))
                .ToList();
        }

        /// <summary>
        /// Replaces doctor placeholders only. Text that is null or empty is returned unchanged.
        /// </summary>
        private static string ReplaceVars(string input, Doctor doctor)
        {
            if (string.IsNullOrEmpty(input) || doctor == null)
                return input;

            // The lazy pattern matches each {...} pair separately, so "{ArztNachname},
            // {ArztVorname}" gives two matches.
            return Regex.Replace(input, @"\{(.*?)\}", match =>
            {
                var placeholder = match.Groups[1].Value;
                // Unknown tokens stay exactly as written. For example, "{Foo}" remains "{Foo}" in
                // the result.
                return ResolveDoctorToken(placeholder, doctor) ?? match.Value;
            });
        }

        /// <summary>
        /// Löst einen Arzt-Platzhalter (ohne geschweifte Klammern) auf. Platzhalter tragen das
        /// Präfix "Arzt"; der Rest wird zuerst als Feld der Arztadresse ({ArztNachname} ->
        /// DoctorAddress.Nachname), sonst als Feld des Arztes ({ArztLanr} -> Doctor.Lanr) gesucht.
        /// </summary>
        /// <returns>Der Wert oder null, wenn es kein Arzt-Platzhalter ist.</returns>
        private static string? ResolveDoctorToken(string token, Doctor doctor)
        {
            // Surrounding spaces inside the braces are ignored, so "{ ArztLanr }" is treated like
            // "{ArztLanr}".
            var name = token.Trim();
            // The prefix check is case-sensitive. "Arzt" alone, with nothing after it, is not a
            // placeholder.
            if (!name.StartsWith("Arzt", StringComparison.Ordinal) || name.Length <= 4)
                return null;

            // Drops the four-letter prefix. For example, "ArztLanr" gives "Lanr".
            var property = name[4..];
            // GetProperty with one argument looks for a public property with exactly this
            // case-sensitive name. The address is searched first, so it wins when both types have
            // the same name.
            var addressProperty = typeof(DoctorAddress).GetProperty(property);
            if (addressProperty != null)
                return addressProperty.GetValue(doctor.Address)?.ToString() ?? string.Empty;

            var doctorProperty = typeof(Doctor).GetProperty(property);
            if (doctorProperty != null)
                return doctorProperty.GetValue(doctor)?.ToString() ?? string.Empty;

            // Null tells the caller that this is not a doctor placeholder.
            return null;
        }

        /// <summary>
        /// HTML-Text mit Platzhaltern und bedingten Blöcken für einen Arzt auflösen.
        /// </summary>
        private static string ResolveMailText(string input, Doctor doctor)
        {
            // A null input becomes an empty string, unlike ReplaceVars, which returns it
            // unchanged.
            if (string.IsNullOrEmpty(input) || doctor == null)
                return input ?? string.Empty;
            // Conditional blocks are resolved first, with the same doctor token lookup, and
            // placeholders only afterwards. This order lets conditions test tokens before they are
            // replaced.
            return ReplaceVars(ConditionalToken.Resolve(input, token => ResolveDoctorToken(token, doctor)), doctor);
        }

        private static string ReplaceVars(string input, Doctor doctor, BaseExam exam)
        {
            // Without an exam the input comes back unresolved, so callers pick the doctor-only
            // overload when there is no exam.
            if (string.IsNullOrEmpty(input) || doctor == null || exam == null)
                return input ?? string.Empty;
            // Builds one merge record for the doctor and the exam and lets MailTextResolver
            // replace placeholders from it.
            return MailTextResolver.ReplaceVars(input,
                ArztMailMergeData.FromDoctorAndExam(doctor, exam));
        }

        private static string ResolveMailText(string input, Doctor doctor, BaseExam exam)
        {
            if (string.IsNullOrEmpty(input) || doctor == null || exam == null)
                return input ?? string.Empty;
            // Like the overload above, but through MailTextResolver.Resolve, so the exam fields
            // are available to the body text.
            return MailTextResolver.Resolve(input,
                ArztMailMergeData.FromDoctorAndExam(doctor, exam));
        }

        /// <summary>
        /// Arzt-Merge-Daten: ein Datensatz je Teilnehmerin mit Arzt- und Untersuchungsfeldern;
        /// ohne Untersuchung ein einzelner Datensatz nur mit den Arztfeldern.
        /// </summary>
        private sealed class ArztMailMergeData : BaseExam
        {
            /// <summary>
            /// The record derives from BaseExam, so the common exam fields come along. DocIO's
            /// Execute on a list of objects reads public properties by name, so these property
            /// names are the merge field names a letter template can use.
            /// </summary>
            public string KimAddress { get; init; } = string.Empty;
            public DoctorType Type { get; init; }
            public string? KimAddressFailureReason { get; init; }
            public string Lanr { get; init; } = string.Empty;
            public string Bsnr { get; init; } = string.Empty;
            public DateTime LastUpdateDateTime { get; init; }
            public MailSendingMode? MailSendingMode { get; init; }
            public int ExamsCount { get; init; }
            public int[] SendCsvImportIds { get; init; } = Array.Empty<int>();
            /// <summary>
            /// Dates are nullable because each exam system fills only its own date fields.
            /// </summary>
            public DateOnly? Geburtsdatum { get; set; }
            public DateOnly? Untersuchungsdatum { get; set; }
            public DateTime? Abklaerungstermin { get; set; }
            public DateOnly? TeilnehmerinGeburtsdatum { get; set; }
            public DateOnly? AufnahmeDatum { get; set; }

            // Arztfelder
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

            // Felder der MammaSoft-Untersuchung
            public string ScreeningID { get; set; } = string.Empty;
            public string Titel { get; set; } = string.Empty;
            public string Vorname { get; set; } = string.Empty;
            public string Nachname { get; set; } = string.Empty;
            public string Namenszusatz { get; set; } = string.Empty;
            public string StrasseHausnummer { get; set; } = string.Empty;
            public string PLZ { get; set; } = string.Empty;
            public string Wohnort { get; set; } = string.Empty;
            public string Teilort { get; set; } = string.Empty;
            public string MEName { get; set; } = string.Empty;
            public string AnzahlVerwandteMitMammakarzinom { get; set; } = string.Empty;
            public string AnzahlVerwandteMitOvarialkarzinom { get; set; } = string.Empty;
            public string DruesenkoerperdichteRechts { get; set; } = string.Empty;
            public string DruesenkoerperdichteLinks { get; set; } = string.Empty;
            public string Erstbefund { get; set; } = string.Empty;
            public string Zweitbefund { get; set; } = string.Empty;
            public string Supervision { get; set; } = string.Empty;
            public string Konsensuskonferenz { get; set; } = string.Empty;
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

            // Felder der QuadeNo-Untersuchung
            public string Screeningfallnummer { get; set; } = string.Empty;
            public string TeilnehmerinTitel { get; set; } = string.Empty;
            public string TeilnehmerinVornamen { get; set; } = string.Empty;
            public string TeilnehmerinNachname { get; set; } = string.Empty;
            public string TeilnehmerinStrasseHausnummer { get; set; } = string.Empty;
            public string TeilnehmerinAnschriftenzusatz { get; set; } = string.Empty;
            public string TeilnehmerinPLZ { get; set; } = string.Empty;
            public string TeilnehmerinOrt { get; set; } = string.Empty;
            public string Mammographieeinheit { get; set; } = string.Empty;
            public string Gewebedichte { get; set; } = string.Empty;

            /// <summary>
            /// An empty exam list still yields one doctor-only record, so the merge produces one
            /// letter. Three exams give three records, and DocIO then merges one letter section per
            /// record.
            /// </summary>
            public static List<ArztMailMergeData> FromDoctorAndExams(Doctor doctor, IEnumerable<BaseExam> exams)
            {
                var examsList = exams.ToList();
                if (examsList.Count == 0)
                    return new List<ArztMailMergeData> { CreateBase(doctor) };

                return examsList.Select(exam => FromDoctorAndExam(doctor, exam)).ToList();
            }

            /// <summary>
            /// Builds one record from the doctor's base data and then copies the shared BaseExam
            /// fields and the fields of the matching exam system.
            /// </summary>
            internal static ArztMailMergeData FromDoctorAndExam(Doctor doctor, BaseExam exam)
            {
                // gemeinsame Felder aus BaseExam
                var merge = CreateBase(doctor);
                merge.ExamID = exam.ExamID;
                merge.CsvImportID = exam.CsvImportID;
                merge.CsvImport = exam.CsvImport;
                // A new list is stored, and a missing SendLogs collection becomes an empty one.
                merge.SendLogs = exam.SendLogs?.ToList() ?? new List<SendLog>();
                merge.Email = exam.Email;
                merge.MobilePhone = exam.MobilePhone;
                merge.Password = exam.Password;
                merge.SendState = exam.SendState;

                // zusätzliche Felder je Screening-System
                if (exam is MammaSoftExam mams)
                {
                    merge.ScreeningID = mams.ScreeningID;
                    merge.Titel = mams.Titel;
                    merge.Vorname = mams.Vorname;
                    merge.Nachname = mams.Nachname;
                    merge.Namenszusatz = mams.Namenszusatz;
                    merge.StrasseHausnummer = mams.StrasseHausnummer;
                    merge.PLZ = mams.PLZ;
                    merge.Wohnort = mams.Wohnort;
                    merge.Teilort = mams.Teilort;
                    merge.Geburtsdatum = mams.Geburtsdatum;
                    merge.Untersuchungsdatum = mams.Untersuchungsdatum;
                    merge.MEName = mams.MEName;
                    merge.AnzahlVerwandteMitMammakarzinom = mams.AnzahlVerwandteMitMammakarzinom;
                    merge.AnzahlVerwandteMitOvarialkarzinom = mams.AnzahlVerwandteMitOvarialkarzinom;
                    merge.DruesenkoerperdichteRechts = mams.DruesenkoerperdichteRechts;
                    merge.DruesenkoerperdichteLinks = mams.DruesenkoerperdichteLinks;
                    merge.Erstbefund = mams.Erstbefund;
                    merge.Zweitbefund = mams.Zweitbefund;
                    merge.Supervision = mams.Supervision;
                    merge.Konsensuskonferenz = mams.Konsensuskonferenz;
                    merge.Abklaerungstermin = mams.Abklaerungstermin;
                    merge.HAErgebnismitteilung = mams.HAErgebnismitteilung;
                    merge.HATitel = mams.HATitel;
                    merge.HAVorname = mams.HAVorname;
                    merge.HANachname = mams.HANachname;
                    merge.HANamenszusatz = mams.HANamenszusatz;
                    merge.HAAnredeKollegial = mams.HAAnredeKollegial;
                    merge.HAAnredeFoermlich = mams.HAAnredeFoermlich;
                    merge.HATelefon = mams.HATelefon;
                    merge.HAFax = mams.HAFax;
                    merge.HAMail = mams.HAMail;
                    merge.HAStrasseHausnummer = mams.HAStrasseHausnummer;
                    merge.HAPLZ = mams.HAPLZ;
                    merge.HAOrt = mams.HAOrt;
                    merge.FAErgebnismitteilung = mams.FAErgebnismitteilung;
                    merge.FATitel = mams.FATitel;
                    merge.FAVorname = mams.FAVorname;
                    merge.FANachname = mams.FANachname;
                    merge.FANamenszusatz = mams.FANamenszusatz;
                    merge.FAAnredeKollegial = mams.FAAnredeKollegial;
                    merge.FAAnredeFoermlich = mams.FAAnredeFoermlich;
                    merge.FATelefon = mams.FATelefon;
                    merge.FAFax = mams.FAFax;
                    merge.FAMail = mams.FAMail;
                    merge.FAStrasseHausnummer = mams.FAStrasseHausnummer;
                    merge.FAPLZ = mams.FAPLZ;
                    merge.FAOrt = mams.FAOrt;
                    merge.EmpfehlungRechts1 = mams.EmpfehlungRechts1;
                    merge.EmpfehlungRechts2 = mams.EmpfehlungRechts2;
                    merge.EmpfehlungLinks1 = mams.EmpfehlungLinks1;
                    merge.EmpfehlungLinks2 = mams.EmpfehlungLinks2;
                    merge.HAStandortName = mams.HAStandortName;
                    merge.FAStandortName = mams.FAStandortName;
                    merge.Adresszusatz = mams.Adresszusatz;
                }
                // MammaSoft and QuadeNo fields are filled independently. Fields of the other system
                // keep their empty defaults, which lets templates of either system merge.
                if (exam is QuadeNoExam quadeno)
                {
                    merge.Screeningfallnummer = quadeno.Screeningfallnummer;
                    merge.TeilnehmerinTitel = quadeno.TeilnehmerinTitel;
                    merge.TeilnehmerinVornamen = quadeno.TeilnehmerinVornamen;
                    merge.TeilnehmerinNachname = quadeno.TeilnehmerinNachname;
                    merge.TeilnehmerinStrasseHausnummer = quadeno.TeilnehmerinStrasseHausnummer;
                    merge.TeilnehmerinAnschriftenzusatz = quadeno.TeilnehmerinAnschriftenzusatz;
                    merge.TeilnehmerinPLZ = quadeno.TeilnehmerinPLZ;
                    merge.TeilnehmerinOrt = quadeno.TeilnehmerinOrt;
                    merge.TeilnehmerinGeburtsdatum = quadeno.TeilnehmerinGeburtsdatum;
                    merge.AufnahmeDatum = quadeno.AufnahmeDatum;
                    merge.Mammographieeinheit = quadeno.Mammographieeinheit;
                    // A null tissue density becomes an empty string, so the merge field renders
                    // empty.
                    merge.Gewebedichte = quadeno.Gewebedichte ?? string.Empty;
                }

                return merge;
            }

            /// <summary>
            /// Copies the doctor and address fields only. Both factory methods start from this
            /// record.
            /// </summary>
            private static ArztMailMergeData CreateBase(Doctor doctor) => new()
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
                // Aus der Arztadresse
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

/// <summary>
/// Merge-Datensatz eines Arztes fuer die Listen-PDF. <see cref="Teilnehmerinnen"/>
/// enthaelt alle Untersuchungen, die in der Liste erscheinen.
/// </summary>
private sealed class ArztMailMergeGroupData
{
    /// <summary>
    /// The list template reads the participants from this collection. With one exam it holds just
    /// that exam; otherwise it holds all exams in the queue.
    /// </summary>
    public List<BaseExam> Teilnehmerinnen { get; init; } = new();
    public DoctorType Type { get; init; }
    public string KimAddress { get; init; } = string.Empty;
    public string? KimAddressFailureReason { get; init; }
    public string Lanr { get; init; } = string.Empty;
    public string Bsnr { get; init; } = string.Empty;
    public DateTime LastUpdateDateTime { get; init; }
    public MailSendingMode? MailSendingMode { get; init; }
    /// <summary>
    /// Unlike ArztMailMergeData, this record also carries the doctor's current SendState.
    /// </summary>
    public SendStates SendState { get; init; }
    public int[] SendCsvImportIds { get; init; } = Array.Empty<int>();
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
    /// Copies the doctor and address fields like CreateBase, with the given exams materialized once
    /// into Teilnehmerinnen.
    /// </summary>
    public static ArztMailMergeGroupData FromDoctorAndExams(Doctor doctor, IEnumerable<BaseExam> exams) => new()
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

        /// <summary>
        /// Erstellt die PDF für einen Arzt (für eine Teilnehmerin oder gemeinsam für alle markierten Teilnehmerinnen).
        /// </summary>
        private async Task<MemoryStream> BuildDoctorPdfAsync(
            byte[] templateBytes,
            Doctor doctor,
            BaseExam? exam,
            IEnumerable<BaseExam> allExams)
        {
            // Every call opens the template bytes anew, so each PDF starts from an unmodified
            // template.
            using var streamDoc = new MemoryStream(templateBytes);
            // Automatic lets DocIO detect the Word format from the bytes.
            using var doc = new WordDocument(streamDoc, Syncfusion.DocIO.FormatType.Automatic);
            
            // Templates may use field names with umlauts. These mappings point them at the ASCII
            // property names of the merge record.
            doc.MailMerge.MappedFields.Add("DrüsenkörperdichteRechts", "DruesenkoerperdichteRechts");
            doc.MailMerge.MappedFields.Add("DrüsenkörperdichteLinks", "DruesenkoerperdichteLinks");
            // Paragraphs that end up empty after the merge are removed, so unused address lines
            // leave no gaps.
            doc.MailMerge.RemoveEmptyParagraphs = true;

            // Nur für den Druck bestimmte Bereiche entfernen.
            BookmarkCleanup.DeleteBookmarkAndEmptyParagraphs(doc, "NurFuerDruck");
            
            // Bedingte Felder für den Seriendruck vorbereiten.
            ConditionalFields.PrepareForMerge(doc);

            // Mit Teilnehmerin nur diese, sonst alle Untersuchungen mischen.
            var examsForMerge = exam != null ? new[] { exam } : null;
            // The template content decides the merge path: list templates get one group record,
            // and letter templates get one record per exam.
            if (DoctorListMailMerge.IsListTemplate(doc))
            {
                // With one exam, the list holds only that exam; otherwise it holds all exams in
                // the queue.
                var mergeData = examsForMerge == null
                    ? ArztMailMergeGroupData.FromDoctorAndExams(doctor, allExams)
                    : ArztMailMergeGroupData.FromDoctorAndExams(doctor, examsForMerge);
                // The DocIO work runs on a thread-pool thread through Task.Run.
                await Task.Run(() => DoctorListMailMerge.MergeSingleDoctor(doc, mergeData, mergeData.Teilnehmerinnen));
            }
            else
            {
                var mergeData = examsForMerge == null
                    ? ArztMailMergeData.FromDoctorAndExams(doctor, allExams)
                    : ArztMailMergeData.FromDoctorAndExams(doctor, examsForMerge);
                // Both the merge and the conditional field update below change the same document
                // before rendering.
                await Task.Run(() => MailMergeGuard.Run(() => doc.MailMerge.Execute(mergeData)));
                ConditionalFields.UpdateAfterMerge(doc);
            }
            
            // Renderer and document are disposed when the method returns. The PDF is then already
            // in its own stream.
            using var renderer = PdfRenderFactory.Create();
            using (var pdfDocument = await Task.Run(() => renderer.ConvertToPDF(doc)))
            {
                // This stream is not disposed here. In BuildAndSendKimMail the caller collects it
                // in pdfStreams and disposes it after the mail.
                var pdfStream = new MemoryStream();
                await Task.Run(() => pdfDocument.Save(pdfStream));
                // Rewound so the attachment reads the PDF from its first byte.
                pdfStream.Position = 0;
                return pdfStream;
            }
        }

        /// <summary>
        /// Erzeugt einen aussagekräftigen Dateinamen für einen Anhang (PDF) einer E-Mail.
        /// </summary>
        internal static string BuildAttachmentFileName(MailSendingMode sendingMode, int attachmentIndex) => sendingMode switch
        {
            MailSendingMode.SingleMailListPdf => "Mammographie-Screening-Ergebnisse oB.pdf",
            MailSendingMode.MultipleMails => "Mammographie-Screening-Ergebnis oB.pdf",
            MailSendingMode.SingleMailMultiplePdfs => $"Mammographie-Screening-Ergebnis oB {attachmentIndex:00}.pdf",
            _ => "Mammographie-Screening-Ergebnisse oB.pdf"
        };

        // ------------------------------------------------------------------
        // Doctor-BL
        // ------------------------------------------------------------------

        /// <summary>
        /// Markiert eine KIM-Adresse eines Arztes als unzustellbar bzw. als nicht mehr erreichbar
        /// und aktualisiert die zugehörigen Aussendungen (SendLog) und den Sendestatus.
        /// </summary>
        /// <param name="doctor">Der im Fenster bearbeitete Arzt (wird in-place aktualisiert).</param>
        /// <param name="kimAddress">Tatsächlich angeschriebene Adresse (kann von der aktuellen KIM-Adresse abweichen).</param>
        /// <param name="reason">Grund der Unzustellbarkeit.</param>
        /// <param name="csvImportIds">IDs der betroffenen Importe.</param>
        /// <param name="note">Optionaler Hinweis zur Herkunft (z.B. Fehlermeldung des SMTP-Servers).</param>
        public async Task MarkKimAddressInvalidAsync(
            Doctor doctor,
            string kimAddress,
            KimInvalidReason reason,
            IReadOnlyList<int> csvImportIds,
            string? note = null)
        {
            // Uses its own DbContext, separate from any send run. The passed doctor is only
            // updated from the saved data at the end.
            await using var ctxData = new DoctorsDataDbContext();

            // Finds the stored doctor by NormalizedHash and loads the invalid addresses, logs and
            // exams needed below.
            var dbDoctor = await ctxData.DoctorSet
                .Include(d => d.InvalidKimAddresses)
                .Include(d => d.SendLogs)
                .Include(d => d.Exams)
                .FirstOrDefaultAsync(d => d.NormalizedHash == doctor.NormalizedHash);
            // An unknown doctor is only logged, and the passed object stays unchanged.
            if (dbDoctor == null)
            {
                _logger.Log(MMLogLevel.Warning, "MarkKimAddressInvalid: Arzt " + doctor.NormalizedHash + " nicht gefunden.");
                return;
            }

            // ------------------------------------------------------------- KIM-Adresse eintragen
            bool isPermanentlyInvalid = false;
            // With an empty address, only the SendLogs and the send state are updated.
            if (!string.IsNullOrWhiteSpace(kimAddress))
            {
                // Matches the stored address text exactly, so a different case or spacing creates
                // a separate entry.
                var entry = dbDoctor.InvalidKimAddresses.FirstOrDefault(e => e.KimAddress == kimAddress);
                if (entry == null)
                {
                    // A new entry starts with SoftBounceCount 1 for a soft bounce and 0 otherwise.
                    entry = new KimAddressInvalidEntry
                    {
                        KimAddress = kimAddress,
                        Reason = reason,
                        SoftBounceCount = reason == KimInvalidReason.SoftBounce ? 1 : 0,
                        Note = note,
                        CreatedAtUtc = DateTime.UtcNow,
                        LastUpdatedAtUtc = DateTime.UtcNow
                    };
                    dbDoctor.InvalidKimAddresses.Add(entry);
                }
                else
                {
                    // An existing entry takes the newest reason and note. Its soft-bounce count
                    // only grows on soft bounces, so a hard bounce keeps the earlier count.
                    entry.Reason = reason;
                    entry.Note = note;
                    entry.LastUpdatedAtUtc = DateTime.UtcNow;
                    // For example, a second soft bounce on a known address raises the count from 1
                    // to 2.
                    if (reason == KimInvalidReason.SoftBounce)
                        entry.SoftBounceCount++;
                }

                // A hard bounce or a manual invalidation is permanent at once. A soft bounce only becomes
                // permanent from the third one on the same address: counts 1 and 2 keep the
                // address, count 3 clears it.
                isPermanentlyInvalid = reason == KimInvalidReason.HardBounce
                    || reason == KimInvalidReason.ManuallyInvalidated
                    || (reason == KimInvalidReason.SoftBounce && entry.SoftBounceCount >= 3);
                // Dauerhaft ungültige Adresse leeren, wenn sie noch die aktuelle KIM-Adresse ist.
                if (isPermanentlyInvalid && dbDoctor.KimAddress == kimAddress)
                    dbDoctor.KimAddress = string.Empty;

                // Arzt vom KIM-Versand ausschließen.
                if (reason == KimInvalidReason.ManuallyInvalidated)
                    dbDoctor.ExcludeFromKim = true;
            }

            // ---------------------------------------- SendLog je Import aktualisieren
            var actionPerImport = new Dictionary<int, SendStates>();
            // Counts only logs switched to ReturnedMail in this call, for the final log message.
            int markedImports = 0;
            // Duplicate ids are handled once, and a null list counts as no imports.
            foreach (var importId in (csvImportIds ?? Array.Empty<int>()).Distinct())
            {
                // Takes the newest log of the import. Logs without SendDateTime sort as
                // DateTime.MinValue and are only chosen when nothing newer exists.
                var log = dbDoctor.SendLogs
                    .Where(l => l.CsvImportID == importId)
                    .OrderByDescending(l => l.SendDateTime ?? DateTime.MinValue)
                    .FirstOrDefault();
                if (log == null) continue;                                 // kein SendLog für diesen Import
                // Logs in the NotSending state or already marked stay unchanged, so a repeated report
                // does not mark them twice.
                if (log.SendState != SendStates.NotSending && log.SendState != SendStates.ReturnedMail)   // bereits markierte Logs bleiben unverändert
                {
                    // Any other state such as Mailed or FailedMail becomes ReturnedMail.
                    log.SendState = SendStates.ReturnedMail;
                    // The failure date is the time of marking, not the time of sending.
                    log.FailureDate = DateTime.Now;
                    log.FailureReason = string.IsNullOrWhiteSpace(note) ? "Aussendung als unzustellbar zurückgekommen" : note;
                    // Only imports switched to ReturnedMail in this call are stored, so the queue
                    // and state updates below only react to them.
                    actionPerImport[importId] = log.SendState;
                    markedImports++;
                }
            }

            // ------------------------------------------------------- SendCsvImportIds + SendState
            foreach (var importId in actionPerImport.Where(kv => kv.Value == SendStates.ReturnedMail).Select(kv => kv.Key))
                if (!dbDoctor.SendCsvImportIds.Contains(importId))
                    dbDoctor.SendCsvImportIds = dbDoctor.SendCsvImportIds.Append(importId).ToArray();

            // A doctor whose logs were all skipped above keeps the current SendState.
            bool anyMarkedAsUndelivered = actionPerImport.Values.Any(s => s == SendStates.ReturnedMail);
            // ReturnedMail on any import sets the doctor's SendState; otherwise it stays unchanged.
            if (anyMarkedAsUndelivered) dbDoctor.SendState = SendStates.ReturnedMail;

            // Saves the address entries, cleared address, exclusion flag, logs, queue and state in
            // one call.
            await ctxData.SaveChangesAsync();

            // Den im Fenster gehaltenen Arzt mit dem gespeicherten Stand abgleichen.
            doctor.InvalidKimAddresses = dbDoctor.InvalidKimAddresses.ToList();
            // The passed doctor gets copies of the saved lists and the same queue array.
            doctor.ExcludeFromKim = dbDoctor.ExcludeFromKim;
            doctor.SendLogs = dbDoctor.SendLogs.ToList();
            doctor.SendState = dbDoctor.SendState;
            doctor.SendCsvImportIds = dbDoctor.SendCsvImportIds;

            // Cleared separately, because the passed doctor is a different object from the one
            // that was saved.
            if (isPermanentlyInvalid && doctor.KimAddress == kimAddress)
                doctor.KimAddress = string.Empty;

            // The log names the number of marked imports and, when an address was given, its
            // reason and whether it was cleared.
            _logger.Log(MMLogLevel.Info,
                $"Aussendung für Arzt {doctor.Address.Nachname} als unzustellbar markiert " +
                $"({markedImports} Import(e))." +
                (!string.IsNullOrWhiteSpace(kimAddress)
                    ? $" KIM-Adresse {kimAddress} als {reason} markiert." + (isPermanentlyInvalid ? " Adresse wurde geleert." : string.Empty) : string.Empty));
        }

        /// <summary>
        /// Entfernt etwaige HTML-Tags aus dem Text, um einen reinen Text-Body für die E-Mail zu erstellen.
        /// </summary>
        private static string StripHtml(string html)
        {
            // Null or empty HTML yields an empty string, so SetPlainTextBody never receives null
            // from here.
            if (string.IsNullOrEmpty(html))
                return string.Empty;

            // HTML-Blöcke in Absätze / Zeilenumbrüche umwandeln
            string text = Regex.Replace(html, @"<(p|div)[^>]*>", "\r\n\r\n", RegexOptions.IgnoreCase);
            // Line breaks become single CRLFs. For example, "<p>Hallo</p><p>Gruß<br>X</p>" ends as
            // "Hallo\r\n\r\nGruß\r\nX" after tag removal, entity decoding, collapsing and
            // trimming.
            text = Regex.Replace(text, @"<br\s*/?>", "\r\n", RegexOptions.IgnoreCase);

            // Alle restlichen HTML-Tags entfernen
            text = Regex.Replace(text, @"<.*?>", string.Empty);

            // HTML-Entities auflösen
            text = WebUtility.HtmlDecode(text);

            // Doppelte Leerzeilen auf maximal zwei Zeilenumbrüche zusammenfassen
            text = Regex.Replace(text, @"(\r\n){3,}", "\r\n\r\n");

            // Trimming drops the leading blank lines that an opening paragraph tag produces.
            return text.Trim();
        }

        /// <summary>
        /// Builds an .eml preview from sample data with the same subject, body, header and PDF
        /// steps as the send path, but without SMTP, database or SendLog changes. Problems that do
        /// not stop the preview are returned as warnings.
        /// </summary>
        public async Task<MailPreviewResult> CreatePreviewEmlAsync(MailPreviewRequest request)
        {
            ArgumentNullException.ThrowIfNull(request);
            var settings = request.MailingSettings;
            // The sample data differs per screening system, and the system is chosen by comparing
            // the configured name with "QuadeNo".
            bool isQuadeNoSystem = _appState.Settings?.DatabaseSettings?.ScreeningSystem == "QuadeNo";
            var previewDoctors = PreviewSampleData.GetSampleDoctorsWithExams(isQuadeNoSystem, false);
            var doctor = previewDoctors[0];
            var exams = doctor.Exams?.ToList() ?? new List<BaseExam>();
            // The previews need at least one exam for the context and the PDFs, so an empty sample
            // is rejected.
            if (exams.Count == 0) throw new InvalidOperationException("Die Musterdaten enthalten keine Teilnehmerin für die Vorschau.");
            // Previewing the per-mail body forces MultipleMails mode, whatever the configured mode
            // is.
            var sendingMode = request.MultipleMailsBody ? MailSendingMode.MultipleMails : settings.MailSendingMode ?? default(MailSendingMode);
            var context = sendingMode == MailSendingMode.MultipleMails ? exams[0] : null;
            var htmlSource = request.BodyHtml;
            // When the per-mail body is not being previewed, the general subject is used.
            // Otherwise a blank per-mail subject falls back to the general one, as in the send
            // path.
            var subjectSource = !request.MultipleMailsBody ? settings.Subject ?? ""
                : string.IsNullOrWhiteSpace(settings.MultipleMailsSubject) ? settings.Subject ?? ""
                    : settings.MultipleMailsSubject!;
            var subject = context != null ? ReplaceVars(subjectSource, doctor, context) : ReplaceVars(subjectSource, doctor);
            var html = context != null ? ResolveMailText(htmlSource, doctor, context) : ResolveMailText(htmlSource, doctor);

            // KIM-Nachrichten sind reiner Text: Bilder im Nachrichtentext werden nur als Hinweis gemeldet.
            var (_, inlineImages) = MailPreviewBuilder.PrepareInlineImages(htmlSource, ProgramModule.Doctors);
            // Without a configured sender, a placeholder address is used and a warning is added.
            string fromAddress = !string.IsNullOrWhiteSpace(request.FromAddress) ? request.FromAddress! : "obbevia@localhost";
            var warnings = new List<string>();
            if (string.IsNullOrWhiteSpace(request.FromAddress)) warnings.Add("Es ist noch keine Absenderadresse hinterlegt. Die Vorschau verwendet deshalb eine Platzhalter-Adresse.");
            // Only the number of images from PrepareInlineImages is used. The mail body itself is
            // built from the unchanged HTML through StripHtml.
            if (inlineImages.Count > 0) warnings.Add("Der Nachrichtentext enthält Bilder. KIM-Nachrichten werden als reiner Text verschickt, die Bilder entfallen deshalb.");
            // Uses the sample doctor's KIM address, else the doctor's mail address, else the
            // sender address.
            string recipient = string.IsNullOrWhiteSpace(doctor.KimAddress) ? doctor.Address?.Mail ?? fromAddress : doctor.KimAddress;
            var mail = new MailMessage { To = recipient, From = string.IsNullOrEmpty(settings.FromName) ? fromAddress : settings.FromName + " <" + fromAddress + ">", Subject = subject };
            // Same order as in the send path: plain-text body first, then the KIM headers for the
            // sender address.
            KimMessageHeaders.SetPlainTextBody(mail, StripHtml(html));
            KimMessageHeaders.Apply(mail, fromAddress, _logger);

            // Throws when the needed template is neither in the request nor stored.
            byte[] template = LoadPreviewTemplate(request, sendingMode);
            var attachmentExams = BuildPreviewAttachmentPlan(sendingMode, exams);
            int attachmentIndex = 0;
            foreach (var previewExam in attachmentExams)
            {
                attachmentIndex++;
                // A null plan entry, as in list mode, makes the PDF cover all sample exams.
                var pdf = await BuildDoctorPdfAsync(template, doctor, previewExam, exams);
                mail.Attachments.Add(new Rebex.Mail.Attachment(pdf, BuildAttachmentFileName(sendingMode, attachmentIndex), "application/pdf"));
            }
            // attachmentIndex equals the number of attachments added once the loop has finished.
            _logger.Log(MMLogLevel.Debug, $"Mailvorschau (Ärzte, {sendingMode}) für {recipient} mit {attachmentIndex} Anhang/Anhängen erzeugt.");
            // Several warnings are joined by line breaks. Without any warning, Warning is null.
            return new MailPreviewResult { Eml = MailPreviewBuilder.ToEml(mail), Warning = warnings.Count == 0 ? null : string.Join("\n", warnings) };
        }

        /// <summary>
        /// Anhangsplan für die Vorschau: je Eintrag eine PDF (null = alle Teilnehmerinnen in einer PDF).
        /// </summary>
        internal static List<BaseExam> BuildPreviewAttachmentPlan(
            MailSendingMode sendingMode, IReadOnlyList<BaseExam> exams) => sendingMode switch
            {
                MailSendingMode.SingleMailMultiplePdfs => exams.Take(MaxAttachmentsPerMail).ToList(),
                MailSendingMode.MultipleMails => new List<BaseExam> { exams[0] },
                // Listen-PDF: ein gemeinsamer Anhang für alle Teilnehmerinnen.
                _ => new List<BaseExam?> { null }.Cast<BaseExam>().ToList()
            };

        /// <summary>
        /// A template passed in the request wins over the stored one, so unsaved template edits can
        /// be previewed. Both missing leads to an exception with a user-facing hint.
        /// </summary>
        private byte[] LoadPreviewTemplate(MailPreviewRequest request, MailSendingMode sendingMode)
        {
            var settingsManager = new SettingsManager(_logger, _appState);
            // List mode needs the list template; every other mode uses the letter template.
            if (sendingMode == MailSendingMode.SingleMailListPdf)
                return request.ListTemplate ?? settingsManager.GetDocumentTemplate(ProgramModule.Doctors, "listpdf")
                    ?? throw new InvalidOperationException("Der Versand als Listen-PDF ist eingestellt, aber es ist keine Listen-PDF-Vorlage vorhanden. Bitte legen Sie diese im Schritt DOKUMENTE an.");
            return request.DocumentTemplate ?? settingsManager.GetDocumentTemplate(ProgramModule.Doctors, "default")
                ?? throw new InvalidOperationException("Für die Vorschau wird die Briefvorlage für die Ärzte benötigt. Bitte legen Sie sie im Schritt DOKUMENTE an.");
        }

        /// <summary>
        /// Setzt den Arzt auf "fehlgeschlagen" und liefert den Fehlergrund samt Details des SMTP-Servers.
        /// </summary>
        private static string MarkMailFailed(Exception failure, Doctor doctor)
        {
            // The SMTP details are appended to the reason only when they are not empty.
            string details = SmtpRateLimiter.GetSmtpRejectionDetails(failure);
            // Every recorded failure also sets the doctor to FailedMail. The result from the send logs
            // can still change this at the end of the run.
            doctor.SendState = SendStates.FailedMail;
            // For example, the message "Mailbox unavailable" with the details "user unknown" gives
            // "Mailbox unavailable – user unknown".
            return failure.Message + (string.IsNullOrEmpty(details) ? "" : " – " + details);
        }
    }
}
