/*
 * Sends the screening result mail to each due participant and previews that mail using a sample
 * participant. SendMails reads the Healthy module's settings, loads the participants and any
 * inline images, then sends each mail over SMTP, or saves it as an .eml file in debug mode. Each
 * mail can carry a PDF letter built from the Word template, and a sent mail can be stored in the
 * IMAP sent folder. Each participant's send state, send log and import statistics are saved before
 * the next one. CreatePreviewEmlAsync builds the same message for a sample participant and returns
 * it as .eml bytes.
 */
using FluentValidation;
using ObbeVia.BL.Common;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Microsoft.EntityFrameworkCore;
using Rebex.Mail;
using Rebex.Mime.Headers;
using Rebex.Net;
using System.Diagnostics;
using System.Text.Json;
using System.Text.RegularExpressions;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO;
using System.Linq;
using System.Net;

namespace ObbeVia.BL.Healthy
{
    /// <summary>
    /// Holds per-instance state: the PDF template that SendMails loads and then reuses for every
    /// participant in the run.
    /// </summary>
    public class MailManager
    {
        /// <summary>
        /// Set only by SendMails, and only when AttachPDF is on; BuildExamPdfAsync gets the bytes
        /// as a parameter and does not read this field.
        /// </summary>
        private byte[]? documentTemplate = null;
        private readonly ILogService _logger;
        private readonly IAppState _appState;

        /// <summary>
        /// Maximale Anzahl Mails pro SMTP-Anmeldung, bevor die Verbindung neu aufgebaut wird (Ratelimit-Schutz).
        /// </summary>
        private const int MailsPerConnection = 18;

        /// <summary>
        /// Pause zwischen Trennen und Neuaufbau der SMTP-Verbindung.
        /// </summary>
        private static readonly TimeSpan ConnectionResetPause = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Both dependencies are stored as given; the settings are read from IAppState at each
        /// call, not cached here.
        /// </summary>
        public MailManager(ILogService logger, IAppState appState)
        {
            _logger = logger;
            _appState = appState;
        }



        /// <summary>
        /// Returns false only when a connection could not be rebuilt during the run; a license,
        /// settings or template problem throws instead.
        /// </summary>
        public async Task<bool> SendMails()
        {
            // The license check comes before IsRunning is set, so a refused run leaves the mailing
            // state untouched.
            if (!_appState.HasValidLicense("healthyNotifications"))
            {
                _logger.Log(MMLogLevel.Error, "Keine Lizenz für den Versand unauffälliger Benachrichtigungen gefunden!");
                throw new InvalidOperationException("Keine Lizenz zum Versand unauffälliger Benachrichtigungen vorhanden!");
            }

            // Test mode is on only when a Healthy mailing settings entry exists and its TestMode
            // is true.
            bool testMode = _appState.Settings.MailingSettingsList.FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy)?.TestMode == true;

            string? imapSentFolder = _appState.Settings.ImapSettingsList.FirstOrDefault(s => s.SettingsType == ProgramModule.Healthy)?.SentFolder;
            // Storing in the sent folder is switched off only when the configured folder name
            // equals this fixed selection text.
            bool moveSentMails = imapSentFolder != "-- nicht verschieben --";

            // Set by any failed reconnect, ends the participant loop and becomes the return value.
            bool connectionFailed = false;
            BackgroundCancellation.ResetMailing();
            var ct = BackgroundCancellation.MailingToken;
            // One database context serves the whole run, so tracked changes to each exam and its
            // logs are saved by the per-participant SaveChangesAsync.
            using var dbContext = new HealthyDataDbContext();
            using var dbContextConfig = new ConfigDbContext();

            var selectedSettings = _appState.Settings;
            if (selectedSettings == null)
            {
                throw new InvalidOperationException("Settings konnten nicht geladen werden.");
            }

            // A missing SMTP, IMAP or mailing entry falls back to a new default object; a missing
            // document settings entry stays null and is only read with null checks.
            var mailingSettings = selectedSettings.MailingSettingsList.FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy) ?? new MailingSettings(ProgramModule.Healthy);
            var smtpSettings = selectedSettings.SmtpSettingsList.FirstOrDefault(s => s.SettingsType == ProgramModule.Healthy) ?? new SmtpSettings(ProgramModule.Healthy);
            var imapSettings = selectedSettings.ImapSettingsList.FirstOrDefault(s => s.SettingsType == ProgramModule.Healthy) ?? new ImapSettings(ProgramModule.Healthy);
            var documentSettings = selectedSettings?.DocumentSettingsList.FirstOrDefault(d => d.SettingsType == ProgramModule.Healthy);
            _appState.BackgroundStates.Mailing.IsRunning = true;
            _appState.BackgroundStates.Mailing.ProgressValue = 0;

            // Debugmodus: debugMailsToFolder.txt im Programmverzeichnis
            bool debugMailsToFolder = File.Exists(Path.Combine(AppContext.BaseDirectory, "debugMailsToFolder.txt"));
            string debugOutputDir = string.Empty;
            if (debugMailsToFolder)
            {
                // With no document settings the output folder is empty, so the debug folder is
                // created relative to the current directory.
                var debugOut = documentSettings?.OutputFolder ?? string.Empty;
                debugOutputDir = Path.Combine(debugOut, $"unauffällige Mails {DateTime.Now:yyyy-MM-dd HH-mm-ss}");
                Directory.CreateDirectory(debugOutputDir);
                _logger.Log(MMLogLevel.Warning, "DEBUG: Mails werden nicht per SMTP versendet, sondern gespeichert unter: " + debugOutputDir);
            }

            // The template is loaded once per run; if it is missing, IsRunning is reset before the
            // exception so the mailing state does not stay in running.
            if (mailingSettings.AttachPDF)
            {
                SettingsManager settingsManager = new SettingsManager(_logger, _appState);
                documentTemplate = settingsManager.GetDocumentTemplate(ProgramModule.Healthy, "default");
                if (documentTemplate == null)
                {
                    _appState.BackgroundStates.Mailing.IsRunning = false;
                    _logger.Log(MMLogLevel.Error, "PDF-Vorlage konnte nicht geladen werden");
                    throw new InvalidOperationException("PDF-Vorlage konnte nicht geladen werden.");
                }
            }

            List<BaseExam> participants;
            if (testMode)
            {
                // Test mode takes the first 15 exams with no filter on e-mail or send state, and
                // loads neither the import nor the send logs.
                participants = await dbContext.ExamSet.Take(15).ToListAsync();
            }
            else
            {
                // Only exams with a non-blank e-mail in the Mailing state are sent; CsvImport and
                // SendLogs are included because the statistics and the new log entry below go
                // through them.
                participants = await dbContext.ExamSet
                    .Include(e => e.CsvImport)
                    .Include(e => e.SendLogs)
                    .Where(x =>
                        !string.IsNullOrWhiteSpace(x.Email) &&
                        x.SendState == SendStates.Mailing
                    )
                    .ToListAsync();
            }

            // Finds every img tag whose src starts with cid:, e.g. src="cid:logo1" yields logo1;
            // Distinct keeps an image used twice from being loaded twice.
            var cidRegex = new Regex("<img[^>]+src=[\"']cid:(?<cid>[^\"'>]+)[\"'][^>]*>", RegexOptions.IgnoreCase);
            var cids = cidRegex.Matches(mailingSettings.Body)
                      .Select(m => m.Groups["cid"].Value)
                      .Distinct()
                      .ToList();

            var resources = new List<LinkedResource>();

            if (cids.Count > 0)
            {
                // Only cids that have a stored content row become resources; a cid with no row
                // gets no attachment.
                var contents = dbContextConfig.MailContentSet
                    .Where(mc => cids.Contains(mc.ContentId))
                    .ToList();

                foreach (var c in contents)
                {
                    var ms = new MemoryStream(c.Content);
                    // A stored MIME type of null falls back to image/png.
                    resources.Add(new LinkedResource(ms, c.ContentMimeType ?? "image/png")
                    {
                        ContentId = c.ContentId
                    });
                }
            }

            // Drives the progress display; in debug mode the Smtp object on the next line is
            // created but never connected.
            _appState.BackgroundStates.Mailing.TotalCount = participants.Count;

            using Smtp smtp = debugMailsToFolder ? new Smtp() : await SmtpConnector.ConnectAndLoginAsync(smtpSettings, null, _logger, null);

            // The IMAP connection is opened and the sent folder selected once before the loop, and
            // only when sent mails are stored and SMTP is really used.
            Imap? imap = null;
            if (moveSentMails && !debugMailsToFolder)
            {
                imap = await ImapConnector.ConnectAndLoginAsync(imapSettings, null, null, null);
                await imap.SelectFolderAsync(imapSettings.SentFolder);
            }
            // Disposes the IMAP connection when the method ends, while the local functions and the
            // loop keep using the imap variable.
            using var ownedImap = imap;

            // Versandlauf für das adaptive Ratelimit beginnen.
            SmtpRateLimiter.BeginSendRun(smtpSettings);
            // sentSinceConnect counts mails on the current SMTP login and drives the forced
            // reconnect; sentOk counts all successes and is handed to the bounce check.
            int sentSinceConnect = 0;
            int sentOk = 0;
            // A participant whose send is refused for rate limit on the third try is recorded as
            // failed.
            const int MaxRatelimitRetries = 3;

            // Vor einer Ratelimit-Pause: aktuelle SMTP-/IMAP-Verbindung sauber trennen.
            async Task disconnectForRateLimitAsync()
            {
                // Handed to SmtpRateLimiter.WaitForSlotAsync as a callback; failures are only
                // logged, so a failed disconnect does not stop the run.
                if (!debugMailsToFolder && smtp.IsConnected)
                {
                    try
                    {
                        await SmtpConnector.DisconnectAsync(smtp, smtpSettings, _logger);
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(MMLogLevel.Warning, $"Trennen vor Ratelimit-Pause fehlgeschlagen: {ex.Message}");
                    }
                }

                // IMAP is closed here but not reopened by the reset callback below;
                // ensureImapConnectedAsync reconnects it before the next store.
                if (imap != null && imap.IsConnected)
                {
                    try
                    {
                        await ImapConnector.DisconnectAsync(imap, imapSettings, _logger);
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(MMLogLevel.Warning, $"IMAP-Trennen vor Ratelimit-Pause fehlgeschlagen: {ex.Message}");
                    }
                }
            }

            // Nach einer Ratelimit-Pause: SMTP-Verbindung neu aufbauen und anmelden.
            async Task resetSmtpConnectionAsync()
            {
                // Neither debug mode nor a cancelled run needs a new login; after a real reconnect
                // the per-login counter starts again at zero.
                if (debugMailsToFolder || ct.IsCancellationRequested)
                {
                    return;
                }

                await SmtpConnector.ReconnectAndLoginAsync(smtp, smtpSettings, null, _logger);
                sentSinceConnect = 0;
            }

            // Sichert vor dem Ablegen im Gesendet-Ordner eine einsatzbereite IMAP-Verbindung.
            async Task ensureImapConnectedAsync()
            {
                // imap is null when sent mails are not stored or in debug mode, and then there is
                // nothing to reconnect.
                if (imap == null)
                {
                    return;
                }

                // Checks both the flag and the live connection state, and selects the sent folder
                // again, because a new login has no folder selected.
                if (!imap.IsConnected || !imap.GetConnectionState().Connected)
                {
                    await ImapConnector.ReconnectAndLoginAsync(imap, imapSettings, _logger);
                    await imap.SelectFolderAsync(imapSettings.SentFolder);
                }
            }

            // Each pass waits for a send slot, sends with retries, stores the mail in the sent
            // folder, saves the exam, then may recycle the SMTP login.
            foreach (var exam in participants)
            {
                // Cancellation is checked first, so nothing is built or saved for the participant
                // reached after a cancel.
                if (ct.IsCancellationRequested)
                {
                    _logger.Log(MMLogLevel.Info, "Mailversand wurde vom Benutzer abgebrochen.");
                    break;
                }

                string recipient = exam.Email.Trim();
                // ProgressValue counts handled participants, so in test mode the first ten mails
                // (values 0 to 9) go to the practice address.
                if (testMode && _appState.BackgroundStates.Mailing.ProgressValue < 10)
                {
                    recipient = _appState.Settings.DatabaseSettings.PracticeMailAddress;
                }
                else if (testMode)
                {
                    // Later test mails get a numbered placeholder address with ProgressValue minus
                    // 9, so value 10 gives number 1 and value 14 of the 15 test exams gives number
                    // 5.
                    recipient = $"fehler{_appState.BackgroundStates.Mailing.ProgressValue - 9}@testversand.example";
                }
                // Placeholders in the body are resolved per participant, and the plain-text part
                // is derived from that resolved HTML.
                string htmlBody = ResolveMailText(mailingSettings.Body, exam);

                // With a sender name the From reads as the name followed by the SMTP address in
                // angle brackets; without one it is the bare SMTP address.
                var mail = new MailMessage
                {
                    To = recipient,
                    From = string.IsNullOrEmpty(mailingSettings.FromName) ? smtpSettings.FromAddress : $"{mailingSettings.FromName} <{smtpSettings.FromAddress}>",
                    ReplyTo = mailingSettings.ReplyToAddress,
                    Subject = ReplaceVars(mailingSettings.Subject ?? "", exam),
                    BodyHtml = htmlBody,
                    BodyText = StripHtml(htmlBody)
                };

                if (mailingSettings.AttachPDF && documentTemplate != null)
                {
                    // A new PDF is built for every participant because the merge data and the
                    // password depend on the exam.
                    var pdfStream = await BuildExamPdfAsync(documentTemplate, exam, mailingSettings);
                    mail.Attachments.Add(new Attachment(pdfStream, AttachmentFileName, "application/pdf"));
                }

                if (resources.Count > 0)
                {
                    // The same resource objects built before the loop are added to every mail.
                    mail.Resources.AddRange(resources);
                }

                // The log starts as Mailed; markFailed overwrites it on a failure, so a send that
                // succeeds keeps these values.
                var sendLog = new SendLog
                {
                    Recipient = recipient,
                    SendDateTime = DateTime.Now,
                    SendState = SendStates.Mailed
                };

                // Untersuchung und Versandprotokoll als fehlgeschlagen markieren.
                void markFailed(Exception failure)
                {
                    // The reason joins the exception message and any SMTP rejection details with a
                    // dash; with no details it is the message alone.
                    string details = SmtpRateLimiter.GetSmtpRejectionDetails(failure);
                    exam.SendState = SendStates.FailedMail;
                    sendLog.SendState = SendStates.FailedMail;
                    sendLog.FailureReason = failure.Message + (string.IsNullOrEmpty(details) ? "" : $" – {details}");
                    sendLog.FailureDate = DateTime.Now;
                }

                // Adaptives Ratelimit: auf einen freien Sendeslot warten.
                try
                {
                    // Waits before every participant; a reconnect that fails inside this wait ends
                    // the run.
                    await SmtpRateLimiter.WaitForSlotAsync(smtpSettings, _appState.BackgroundStates.Mailing, ct, disconnectForRateLimitAsync, resetSmtpConnectionAsync);
                }
                catch (Exception ex)
                {
                    _logger.Log(MMLogLevel.Error, $"Fehler beim Neuaufbau der SMTP-Verbindung nach Ratelimit-Pause: {ex.Message}");
                    connectionFailed = true;
                }
                // connectionFailed is also set when reconnecting after a pause fails; the run stops
                // before this participant is sent, and its exam state and send log are not saved.
                if (ct.IsCancellationRequested || connectionFailed)
                {
                    _logger.Log(MMLogLevel.Info, "Mailversand wurde während einer Pause vom Benutzer abgebrochen.");
                    break;
                }

                // Senden; bei Ratelimit bis zu MaxRatelimitRetries Versuche, bei Verbindungsverlust ein erneuter Versuch
                // mit frischer Verbindung. Im DEBUG-Modus wird die Mail als .eml gespeichert.
                int sendRetries = 0;
                // Counts rate limit refusals for this participant only, starting over for each
                // one, and is checked against MaxRatelimitRetries.
                int ratelimitRetries = 0;
                do
                {
                    // The loop repeats only while sendRetries is exactly 1; a success, a final
                    // failure or a value of 2 ends it.
                    try
                    {
                        if (debugMailsToFolder)
                        {
                            // Dateiname = Empfänger (ungültige Zeichen durch "_" ersetzt).
                            string safeRecipient = Regex.Replace(recipient, @"[\\/:*?""<>|]", "_");
                            // Two mails to the same recipient, as with the ten test mails to the
                            // practice address, become name.eml and name_1.eml instead of
                            // overwriting.
                            string filePath = Path.Combine(debugOutputDir, safeRecipient + ".eml");
                            int counter = 1;
                            while (File.Exists(filePath))
                            {
                                filePath = Path.Combine(debugOutputDir, $"{safeRecipient}_{counter}.eml");
                                counter++;
                            }

                            mail.Save(filePath); // .eml: inkl. Anhänge und inline eingebundener Bilder
                            _logger.Log(MMLogLevel.Debug, "DEBUG: Mail gespeichert unter " + filePath);
                            exam.SendState = SendStates.Mailed;
                            sentOk++;
                            sendRetries = 0;
                        }
                        else
                        {
                            // A successful send counts toward the per-login limit used for the
                            // forced reconnect after the loop body.
                            await smtp.SendAsync(mail);
                            exam.SendState = SendStates.Mailed;
                            sentSinceConnect++;
                            sentOk++;
                            sendRetries = 0;
                            _logger.Log(MMLogLevel.Info, $"E-Mail an {recipient} erfolgreich versendet (Mail {sentSinceConnect} dieser Anmeldung).");
                        }

                        // Every success, saved or sent, is reported to the rate limiter.
                        SmtpRateLimiter.RecordSend(smtpSettings);
                    }
                    catch (Exception ex)
                    {
                        // The error is sorted into three cases: rejection of the mail, rate limit,
                        // or anything else such as a lost connection.
                        var errorKind = SmtpRateLimiter.ClassifyError(ex);
                        string rejection = SmtpRateLimiter.GetSmtpRejectionDetails(ex);

                        if (errorKind == SmtpErrorKind.MailRejected)
                        {
                            _logger.Log(MMLogLevel.Error, $"SMTP-Ablehnung (kein Ratelimit) beim Senden an {recipient}: {ex.Message}" + (string.IsNullOrEmpty(rejection) ? "" : $" – Details: {rejection}"));
                            markFailed(ex);
                            _appState.BackgroundStates.Mailing.AddError($"E-Mail an {recipient} konnte nicht gesendet werden: {ex.Message}");
                            sendRetries = 0;

                            // A rejected mail is not resent; the connection is only rebuilt when
                            // the rejection left it closed, so the next participant can be sent.
                            if (!debugMailsToFolder && (!smtp.IsConnected || !smtp.GetConnectionState().Connected))
                            {
                                try
                                {
                                    _logger.Log(MMLogLevel.Warning, "Verbindung zum SMTP-Server erneut aufbauen");
                                    await SmtpConnector.ReconnectAndLoginAsync(smtp, smtpSettings, null, _logger);
                                    sentSinceConnect = 0;
                                }
                                catch (Exception reconnectEx)
                                {
                                    _logger.Log(MMLogLevel.Error, $"Fehler beim Wiederverbinden: {reconnectEx.Message}");
                                    connectionFailed = true;
                                }
                            }
                        }
                        else if (errorKind == SmtpErrorKind.RateLimit)
                        {
                            // The penalty below is applied on every rate limit refusal, including
                            // the last one that gives up.
                            ratelimitRetries++;
                            bool giveUp = ratelimitRetries >= MaxRatelimitRetries;
                            _logger.Log(MMLogLevel.Warning, $"SMTP-Ratelimit erkannt beim Senden an {recipient} (Versuch {ratelimitRetries} von {MaxRatelimitRetries}) – Versand wird pausiert: {ex.Message}" + (string.IsNullOrEmpty(rejection) ? "" : $" – Details: {rejection}"));

                            // Adaptives Ratelimit: Zeitfenster und Sendedauer nach Ablehnung anpassen.
                            SmtpRateLimiter.ApplyRateLimitPenalty(smtpSettings);

                            if (giveUp)
                            {
                                _logger.Log(MMLogLevel.Error, $"E-Mail an {recipient} wird nach {ratelimitRetries} Versuchen wegen des Ratelimits als fehlgeschlagen protokolliert.");
                                markFailed(ex);
                                _appState.BackgroundStates.Mailing.AddError($"E-Mail an {recipient} konnte wegen eines Ratelimits nicht gesendet werden: {ex.Message}");
                            }

                            try
                            {
                                await SmtpRateLimiter.WaitForSlotAsync(smtpSettings, _appState.BackgroundStates.Mailing, ct, disconnectForRateLimitAsync, resetSmtpConnectionAsync);
                                // Sends again after the wait unless this was the last try or the
                                // user cancelled.
                                sendRetries = giveUp || ct.IsCancellationRequested ? 0 : 1;
                            }
                            catch (Exception ex2)
                            {
                                _logger.Log(MMLogLevel.Error, $"Fehler beim Wiederverbinden nach Ratelimit-Pause: {ex2.Message}");
                                markFailed(ex2);
                                connectionFailed = true;
                                sendRetries = 0;
                            }
                        }
                        else
                        {
                            // The value only grows while the connection is down: the first drop
                            // gives 1 and a reconnect and resend, a second drop right after gives
                            // 2 and a failure.
                            sendRetries = !smtp.IsConnected || !smtp.GetConnectionState().Connected ? sendRetries + 1 : 0;
                            _logger.Log(MMLogLevel.Error, $"Fehler beim Senden der E-Mail an {recipient}: {ex.Message}" + (string.IsNullOrEmpty(rejection) ? "" : $" – Details: {rejection}"));

                            try
                            {
                                // The library's message for a closed remote end is matched
                                // exactly; with the connection still reported as up, it
                                // disconnects here and forces one reconnect and resend.
                                if (sendRetries == 0 && ex.Message == "Connection was closed by the remote connection end.")
                                {
                                    _logger.Log(MMLogLevel.Warning, "Verbindung zum SMTP-Server trennen");
                                    await SmtpConnector.DisconnectAsync(smtp, smtpSettings, _logger);
                                    sendRetries = 1;
                                }

                                // Any other error with a live connection, or a second drop, is
                                // marked as failed without a resend.
                                if (sendRetries == 1)
                                {
                                    _logger.Log(MMLogLevel.Warning, "Verbindung zum SMTP-Server erneut aufbauen");
                                    await SmtpConnector.ReconnectAndLoginAsync(smtp, smtpSettings, null, _logger);
                                    sentSinceConnect = 0;
                                }
                                else
                                {
                                    markFailed(ex);
                                    _appState.BackgroundStates.Mailing.AddError($"E-Mail an {recipient} konnte nicht gesendet werden: {ex.Message}");
                                }
                            }
                            catch (Exception reconnectEx)
                            {
                                _logger.Log(MMLogLevel.Error, $"Fehler beim Wiederverbinden: {reconnectEx.Message}");
                                markFailed(reconnectEx);
                                connectionFailed = true;
                            }
                        }
                    }
                }
                while (sendRetries == 1);

                // A participant left unsent by a cancel during the retry wait is neither stored
                // nor saved; a sent one still goes on to the sent folder and saving.
                if (ct.IsCancellationRequested && exam.SendState != SendStates.Mailed)
                {
                    break;
                }
                // Only mails actually sent over SMTP are stored in the sent folder.
                if (!debugMailsToFolder && exam.SendState == SendStates.Mailed && moveSentMails)
                {
                    // Allows one repeat after a lost connection; a second failure, or any failure
                    // with the connection still up, is logged and the run continues.
                    int imapAppendRetries = 0;
                    while (true)
                    {
                        try
                        {
                            await ensureImapConnectedAsync();
                            _logger.Log(MMLogLevel.Debug, "Mail in Gesendet-Ordner verschieben", new
                            {
                                Recipients = mail.Recipients.ToString(),
                                SentFolder = imapSettings.SentFolder
                            });
                            // imap is set here because the same condition that opened it before
                            // the loop holds; the mail is stored with the Seen flag.
                            await imap!.StoreMessageAsync(imapSettings.SentFolder, mail, ImapMessageFlags.Seen);
                            imapAppendRetries = 0;
                        }
                        catch (Exception ex)
                        {
                            // Verbindung beim Ablegen verloren: einmal mit neu angemeldeter Verbindung wiederholen.
                            if ((imap == null || !imap.IsConnected || !imap.GetConnectionState().Connected) && imapAppendRetries == 0)
                            {
                                imapAppendRetries = 1;
                                _logger.Log(MMLogLevel.Warning, $"IMAP-Verbindung beim Verschieben in den Gesendet-Ordner verloren – Verbindung wird neu aufgebaut und erneut versucht: {ex.Message}");
                                continue;
                            }

                            imapAppendRetries = 0;
                            _logger.Log(MMLogLevel.Error, $"Fehler beim Verschieben der E-Mail an {recipient} in den Gesendet-Ordner: {ex.Message}");
                        }
                        break;
                    }
                }
                // The count is checked before this run's log is added: an exam with earlier logs
                // adds to mailedLater, while a first-time exam adds to mailed only outside test
                // mode and only when sent.
                if (exam.SendLogs.Count > 0)
                {
                    exam.CsvImport.ExamsStats.mailedLater += 1;
                }
                else if (!testMode && exam.SendState == SendStates.Mailed)
                {
                    exam.CsvImport.ExamsStats.mailed += 1;
                }
                exam.SendLogs.Add(sendLog);

                // Saving after every participant keeps the state of those already handled if the
                // run ends early.
                await dbContext.SaveChangesAsync();

                // Incremented after saving; the test mode recipient choice reads this value for
                // the next participant.
                _appState.BackgroundStates.Mailing.ProgressValue = _appState.BackgroundStates.Mailing.ProgressValue + 1;
                // A failed reconnect ends the loop only after this participant's state has been
                // saved.
                if (connectionFailed)
                {
                    break;
                }

                // Nach maximal MailsPerConnection Mails die Verbindung neu aufbauen (Schutz gegen Hard-Limits).
                if (!debugMailsToFolder && sentSinceConnect >= MailsPerConnection && !ct.IsCancellationRequested)
                {
                    // After 18 mails on one login, it disconnects, waits two seconds and logs in
                    // again; a cancel during the wait ends the loop with SMTP already
                    // disconnected.
                    try
                    {
                        _logger.Log(MMLogLevel.Debug, $"{sentSinceConnect} Mails in dieser Anmeldung versendet – SMTP-Verbindung wird getrennt und neu aufgebaut.");
                        await SmtpConnector.DisconnectAsync(smtp, smtpSettings, _logger);
                        await Task.Delay(ConnectionResetPause, ct);
                        await SmtpConnector.ReconnectAndLoginAsync(smtp, smtpSettings, null, _logger);
                        sentSinceConnect = 0;
                    }
                    catch (OperationCanceledException)
                    {
                        break; // abbrechen bei Benutzerabbruch
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(MMLogLevel.Error, $"Fehler beim Neuaufbau der SMTP-Verbindung nach {sentSinceConnect} Mails: {ex.Message}");
                        connectionFailed = true;
                        break;
                    }
                }
            }

            // Verbindungen am Versandende sauber trennen.
            if (!debugMailsToFolder && smtp.IsConnected)
            {
                // A failed final disconnect is only logged, so the telemetry and the return value
                // still follow.
                try
                {
                    await SmtpConnector.DisconnectAsync(smtp, smtpSettings, _logger);
                }
                catch (Exception ex)
                {
                    _logger.Log(MMLogLevel.Warning, $"Trennen am Versandende fehlgeschlagen: {ex.Message}");
                }
            }

            // The IMAP connection is closed only if it was opened and is still connected; disposal
            // follows when the method ends.
            if (moveSentMails && !debugMailsToFolder && imap != null && imap.IsConnected)
            {
                try
                {
                    await ImapConnector.DisconnectAsync(imap, imapSettings, _logger);
                }
                catch (Exception ex)
                {
                    _logger.Log(MMLogLevel.Warning, $"IMAP-Trennen am Versandende fehlgeschlagen: {ex.Message}");
                }
            }

            // Telemetriedaten übermitteln
            Telemetry telemetryData = new Telemetry
            {
                UserId = debugMailsToFolder ? "debugging" : selectedSettings.DatabaseSettings.UserId,
                Data = JsonSerializer.Serialize(new { testMode, mailingMode = mailingSettings?.MailSendingMode?.ToString(), outputMode = documentSettings?.OutputMode.ToString(), sorting = documentSettings?.Sorting.ToString(), pdfPassword = TelemetryMasker.MaskPdfPasswordPattern(mailingSettings?.PDFPassword) }),
                System = _appState.Settings.DatabaseSettings.ScreeningSystem,
                LogDateTime = DateTime.Now
            };
            // Telemetry carries the test mode, the mailing, output and sorting modes and a masked
            // PDF password pattern; in debug mode the user id is replaced.
            await new ApiManager(_logger, _appState).SubmitTelemetryDataAsync(telemetryData);

            // IsRunning is reset only on this path; an exception thrown from the loop or from
            // telemetry leaves it set.
            _appState.BackgroundStates.Mailing.IsRunning = false;
            // Gets the count of successful mails so the bounce check knows how many were sent.
            BounceCheckScheduler.ScheduleAfterMailRun(_logger, _appState, sentOk);
            return !connectionFailed;
        }

        /// <summary>
        /// Merges one exam into a copy of the Word template, renders it to PDF and returns the PDF
        /// in a new stream; the caller owns that stream.
        /// </summary>
        private async Task<MemoryStream> BuildExamPdfAsync(byte[] templateBytes, BaseExam exam, MailingSettings mailingSettings)
        {
            using MemoryStream streamDoc = new MemoryStream(templateBytes);
            using (WordDocument doc = new WordDocument(streamDoc, FormatType.Docx))
            {
                // Paragraphs left empty by the merge are dropped from the letter.
                doc.MailMerge.RemoveEmptyParagraphs = true;

                // Removes the named bookmark and the empty paragraphs around it before merging.
                BookmarkCleanup.DeleteBookmarkAndEmptyParagraphs(doc, "NurFuerDruck");

                // The conditional fields are prepared before the merge and updated after it, so
                // they are evaluated with the merged exam values.
                Common.ConditionalFields.PrepareForMerge(doc);

                // The merge runs on a one-item list, so exactly this exam fills the fields.
                await Task.Run(() => doc.MailMerge.Execute(new System.Collections.Generic.List<BaseExam> { exam }));

                Common.ConditionalFields.UpdateAfterMerge(doc);

                using (Syncfusion.DocIORenderer.DocIORenderer render = PdfRenderFactory.Create())
                {
                    using var pdfDocument = await Task.Run(() => render.ConvertToPDF(doc));

                    if (mailingSettings.ProtectPDF)
                    {
                        // The password is resolved per participant from the configured pattern and
                        // used as both user and owner password with AES 256.
                        string pw = ReplaceVars(mailingSettings.PDFPassword, exam);
                        var sec = pdfDocument.Security;
                        sec.KeySize = Syncfusion.Pdf.Security.PdfEncryptionKeySize.Key256Bit;
                        sec.Algorithm = Syncfusion.Pdf.Security.PdfEncryptionAlgorithm.AES;
                        sec.UserPassword = pw;
                        sec.OwnerPassword = pw;
                        sec.Permissions = Syncfusion.Pdf.Security.PdfPermissionsFlags.Print
                                        | Syncfusion.Pdf.Security.PdfPermissionsFlags.CopyContent
                                        | Syncfusion.Pdf.Security.PdfPermissionsFlags.EditAnnotations
                                        | Syncfusion.Pdf.Security.PdfPermissionsFlags.FillFields
                                        | Syncfusion.Pdf.Security.PdfPermissionsFlags.AccessibilityCopyContent
                                        | Syncfusion.Pdf.Security.PdfPermissionsFlags.FullQualityPrint;
                    }

                    var pdfStream = new MemoryStream();
                    await Task.Run(() => pdfDocument.Save(pdfStream));
                    // Reset to the start so the attachment reads the whole PDF; the template
                    // stream and Word document are disposed when the method returns.
                    pdfStream.Position = 0;
                    return pdfStream;
                }
            }
        }

        /// <summary>
        /// Builds the plain-text part from HTML: returns empty for null or empty input, otherwise
        /// the tag-free and entity-decoded text.
        /// </summary>
        private static string StripHtml(string? html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;

            // Every opening p or div tag becomes a blank line; closing tags are removed with the
            // other tags below.
            string withLineBreaks = Regex.Replace(html, "<(p|div)[^>]*>", "\r\n\r\n", RegexOptions.IgnoreCase);
            withLineBreaks = Regex.Replace(withLineBreaks, @"<br\s*/?>", "\r\n", RegexOptions.IgnoreCase);

            // Tags are removed with a non-greedy match so each tag is cut on its own before
            // entities are decoded, e.g. "<p>A</p><p>B&amp;C</p>" gives "A", a blank line, "B&C"
            // after the trim.
            string text = WebUtility.HtmlDecode(Regex.Replace(withLineBreaks, "<.*?>", string.Empty));

            // Mehrere aufeinanderfolgende Leerzeilen auf höchstens eine reduzieren
            text = Regex.Replace(text, @"(\r\n){3,}", "\r\n\r\n");

            return text.Trim();
        }

        /// <summary>
        /// Returns the input unchanged when it is null or empty, or when no exam is given, and
        /// passes everything else to the shared resolver for subject and password patterns.
        /// </summary>
        private static string ReplaceVars(string? input, BaseExam exam)
        {
            if (string.IsNullOrEmpty(input) || exam is null)
                return input;

            return ObbeVia.BO.Common.MailTextResolver.ReplaceVars(input, exam);
        }

        private static string ResolveExamToken(string token, BaseExam exam) =>
            ObbeVia.BO.Common.MailTextResolver.ResolveToken(token, exam);

        /// <summary>
        /// Unlike ReplaceVars, null input gives an empty string, so the HTML body is never null.
        /// </summary>
        private static string ResolveMailText(string? input, BaseExam exam)
        {
            if (string.IsNullOrEmpty(input) || exam is null)
                return input ?? string.Empty;

            return ObbeVia.BO.Common.MailTextResolver.Resolve(input, exam);
        }

        /// <summary>
        /// Baut die Vorschau einer Teilnehmerinnen-Mail mit einer Musterperson (gleicher Renderpfad wie der Versand)
        /// und gibt sie als .eml (inkl. Bilder und evtl. PDF-Anhang) zurück.
        /// </summary>
        public async Task<MailPreviewResult> CreatePreviewEmlAsync(MailPreviewRequest request)
        {
            // The preview uses only the settings in the request, not the stored mailing settings
            // that SendMails reads.
            ArgumentNullException.ThrowIfNull(request);

            var mailingSettings = request.MailingSettings;
            bool quadeNo = _appState.Settings?.DatabaseSettings?.ScreeningSystem == "QuadeNo";
            // The preview uses the first sample participant, never real data; the sample set
            // depends on whether the screening system is "QuadeNo".
            BaseExam exam = Common.PreviewSampleData.GetSampleParticipants(quadeNo, 1)[0];

            // Inline-Bilder (cid-Platzhalter) wie beim Versand auflösen.
            var (htmlBody, resources) = Common.MailPreviewBuilder.PrepareInlineImages(ResolveMailText(request.BodyHtml, exam), ProgramModule.Healthy);

            // The sender falls back from the request to the practice address and then to a
            // placeholder address with a warning for the user.
            string fromAddress = string.IsNullOrWhiteSpace(request.FromAddress)
                ? _appState.Settings?.DatabaseSettings?.PracticeMailAddress ?? string.Empty
                : request.FromAddress;

            string? warning = null;
            if (string.IsNullOrWhiteSpace(fromAddress))
            {
                fromAddress = "obbevia@localhost";
                warning = "Es ist noch keine Absenderadresse hinterlegt. Die Vorschau verwendet deshalb eine Platzhalter-Adresse.";
            }

            // The recipient falls back from the sample e-mail to the practice address and then to
            // the sender address.
            string recipient = string.IsNullOrWhiteSpace(exam.Email)
                ? _appState.Settings?.DatabaseSettings?.PracticeMailAddress ?? fromAddress
                : exam.Email;

            var mail = new MailMessage
            {
                To = recipient,
                From = string.IsNullOrEmpty(mailingSettings.FromName) ? fromAddress : $"{mailingSettings.FromName} <{fromAddress}>",
                ReplyTo = mailingSettings.ReplyToAddress,
                Subject = ReplaceVars(mailingSettings.Subject ?? "", exam),
                BodyHtml = htmlBody,
                BodyText = StripHtml(htmlBody)
            };

            string? pdfPassword = null;
            if (mailingSettings.AttachPDF)
            {
                // The template comes from the request first, then from the stored default; with
                // neither, a PDF preview throws.
                byte[]? template = request.DocumentTemplate
                    ?? new SettingsManager(_logger, _appState).GetDocumentTemplate(ProgramModule.Healthy, "default")
                    ?? throw new InvalidOperationException("Für die Vorschau mit PDF-Anhang wird eine Briefvorlage benötigt. Bitte legen Sie sie im Schritt DOKUMENTE an.");

                var pdfStream = await BuildExamPdfAsync(template, exam, mailingSettings);
                mail.Attachments.Add(new Attachment(pdfStream, AttachmentFileName, "application/pdf"));

                if (mailingSettings.ProtectPDF)
                {
                    // The resolved password is returned only for a protected PDF, so the caller
                    // can open the preview attachment.
                    pdfPassword = ReplaceVars(mailingSettings.PDFPassword, exam);
                }
            }

            if (resources.Count > 0)
            {
                mail.Resources.AddRange(resources);
            }

            _logger.Log(MMLogLevel.Debug, $"Mailvorschau (Teilnehmerinnen) für {recipient} erzeugt.");
            // The message is returned as .eml bytes with the password and warning; nothing is sent
            // or saved.
            return new MailPreviewResult
            {
                Eml = Common.MailPreviewBuilder.ToEml(mail),
                PdfPassword = pdfPassword,
                Warning = warning
            };
        }

        /// <summary>Standard-Dateiname des angehängten PDF-Briefs.</summary>
        internal const string AttachmentFileName = "Mammographie-Screening Ergebnis.pdf";
    }
}
