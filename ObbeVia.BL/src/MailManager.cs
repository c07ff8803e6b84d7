/*
 * Sends result notification mails for exams that are ready to mail. It checks the license, loads
 * the Word template once if PDFs are wanted, and collects the inline images that the HTML body
 * references by cid. It then opens one SMTP session, plus one IMAP session when a sent folder is
 * configured, and handles the exams in turn. For each exam it fills placeholders, optionally
 * mail-merges the template into a PDF that may be password protected, sends with one reconnect
 * attempt, files a copy, appends a SendLog and saves. Progress is published through the shared
 * mailing background state, and telemetry is submitted at the end.
 */
using CsvHelper;
using ObbeVia.BO;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Microsoft.EntityFrameworkCore;
using Rebex.Mail;
using Rebex.Net;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Licensing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Security;
using System.Net;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using LinkedResource = Rebex.Mail.LinkedResource;
using SmtpException = Rebex.Net.SmtpException;

namespace ObbeVia.BL
{
    public class MailManager
    {
        /// <summary>
        /// Template bytes are loaded at most once per SendMails run and then wrapped in the single
        /// stream that every exam's merge reads from.
        /// </summary>
        private byte[] documentTemplate;
        /// <summary>
        /// Reassigned for every exam; after the loop it holds the last merged document.
        /// </summary>
        private WordDocument doc;

        private readonly ILogService _logger;
        private readonly IAppState _appState;

        public MailManager(ILogService logger, IAppState appState)
        {
            _logger = logger;
            _appState = appState;
        }

        /// <summary>
        /// Returns false only when a failed reconnect cancelled the run. Individual failed
        /// recipients still allow true, because they are recorded per exam and per SendLog instead.
        /// </summary>
        public async Task<bool> SendMails()
        {
            // The license check runs before any database context is opened or the running flag is
            // set, so an unlicensed call leaves the background state untouched.
            if (!_appState.HasValidLicense("healthyNotifications"))
            {
                _logger.Log(MMLogLevel.Error, "Keine Lizenz für den Versand unauffälliger Benachrichtigungen gefunden!", null);
                throw new InvalidOperationException("Keine Lizenz zum Versand unauffälliger Benachrichtigungen vorhanden!");
            }

            bool testmode = _appState.Settings.MailingHealthySettings.TestMode;
            // Any folder name other than this sentinel option turns on the IMAP connection and the
            // copy step after each successful send.
            bool moveToSentFolder = _appState.Settings.ImapSettings.SentFolder != "-- nicht verschieben --";
            // Set only when reconnecting itself throws. The loop then stops after the current exam
            // is saved.
            bool cancelMailing = false;

            using (var ctxData = new DataDbContext())
            using (var ctxCfg = new ConfigDbContext())
            {
                var settings = _appState.Settings;

                // Stays null unless AttachPDF is set, and the PDF branch inside the loop also
                // tests for it.
                MemoryStream streamDoc = null;

                if (settings == null)
                {
                    throw new InvalidOperationException("Settings konnten nicht geladen werden.");
                }

                // IsRunning is set here and reset in the finally block below, also when an
                // exception is thrown later.
                _appState.BackgroundStates.Mailing.IsRunning = true;
                try
                {
                // ProgressValue doubles as the zero-based count of processed exams, which the
                // test-mode recipient choice below relies on.
                _appState.BackgroundStates.Mailing.ProgressValue = 0;

                // PDF-Template nur einmal laden und für alle E-Mails verwenden - falls erforderlich
                if (settings.MailingHealthySettings.AttachPDF)
                {
                    SettingsManager SettingsManager = new SettingsManager(_logger, _appState);
                    // A null result aborts the whole run before any mail is sent, rather than
                    // sending mails without attachments.
                    documentTemplate = SettingsManager.GetDocumentTemplate(CsvImportType.Dorrotra);
                    if (documentTemplate == null)
                    {
                        _appState.BackgroundStates.Mailing.IsRunning = false;
                        _logger.Log(MMLogLevel.Error, "PDF-Vorlage konnte nicht geladen werden", null);
                        throw new InvalidOperationException("PDF-Vorlage konnte nicht geladen werden.");
                    }

                    // A single stream serves all exams; it is rewound before each load further
                    // down.
                    streamDoc = new MemoryStream(documentTemplate);
                }

                // Test mode takes the first 15 exams without any filter and without including
                // CsvImport and SendLogs. Normal mode takes only exams with a non-blank Email and
                // SendState MailReady, and loads the related import and send logs that the
                // bookkeeping after sending uses.
                var exams = testmode ? await ctxData.ExamSet.Take(15).ToListAsync() : await ctxData.ExamSet.Include(e => e.CsvImport).Include(e => e.SendLogs).Where(x => !string.IsNullOrWhiteSpace(x.Email) && x.SendState == SendStates.MailReady
               ).ToListAsync();

                // Platzhalter <img src="cid:..."> in body extrahieren
                var regex = new Regex(@"<img[^>]+src=[""']cid:(?<cid>[^""'>]+)[""'][^>]*>", RegexOptions.IgnoreCase);
                // Collects each distinct content id. For example, a body with two tags pointing at
                // cid:logo yields the single entry "logo".
                List<string> cids = regex.Matches(settings.MailingHealthySettings.Body)
                                  .Select(m => m.Groups["cid"].Value)
                                  .Distinct()
                                  .ToList();

                // eingebettete Bilder über CID mit MailContent in der Datenbank abgleichen und als LinkedResource hinzufügen
                List<LinkedResource> resources = [];

                // The configuration database is queried only when the body references images. A
                // cid without a matching MailContent row simply gets no resource, and a missing
                // MIME type falls back to image/png.
                if (cids.Count > 0)
                {
                    foreach (MailContent db in ctxCfg.MailContentSet.Where(mc => cids.Contains(mc.ContentId)).ToList())
                    {
                        // These resource objects are built once and added to every message further
                        // down.
                        var mc = new MemoryStream(db.Content);
                        resources.Add(new LinkedResource(mc, db.ContentMimeType ?? "image/png")
                        {
                            ContentId = db.ContentId
                        });
                    }
                }

                // Email sending
                _appState.BackgroundStates.Mailing.TotalCount = exams.Count;

                // One SMTP connection serves the whole run. UseSsl selects implicit TLS; otherwise
                // the connection is unencrypted.
                using (var smtp = new Smtp())
                {
                    await smtp.ConnectAsync(settings.SmtpSettings.Host, settings.SmtpSettings.Port, settings.SmtpSettings.UseSsl ? SslMode.Implicit : SslMode.None);
                    await smtp.LoginAsync(settings.SmtpSettings.Username, settings.SmtpSettings.Password);

                    // The IMAP client is always created but connected only when copies are filed,
                    // and it is disconnected under the same condition.
                    using (var imap = new Imap())
                    {
                        if (moveToSentFolder)
                        {
                            ImapSettings imapSettings = settings.ImapSettings;

                            // IMAP-Verbindung öffnen für Verschieben in "Gesendet" - optional
                            await imap.ConnectAsync(imapSettings.Host, imapSettings.Port, imapSettings.UseSsl ? SslMode.Implicit : SslMode.None);
                            await imap.LoginAsync(imapSettings.Username, imapSettings.Password);
                            // The same folder is passed to StoreMessageAsync for every sent mail.
                            await imap.SelectFolderAsync(_appState.Settings.ImapSettings.SentFolder, false);
                        }

                        foreach (BaseExam exam in exams)
                        {
                            // In normal mode the query already excluded blank addresses; the
                            // surrounding whitespace is trimmed here.
                            string recipient = exam.Email?.Trim();

                            // In test mode, exams 0 to 9 go to the practice address and exams 10
                            // to 14 go to generated invalid addresses, so that the error path is
                            // exercised.
                            if (testmode && _appState.BackgroundStates.Mailing.ProgressValue < 10)
                            {
                                // practice's mail address (first 10 exams) - for testing purposes
                                recipient = _appState.Settings.DatabaseSettings.PracticeMailAddress; // T-E-S-T
                            }
                            else if (testmode)
                            {
                                // fake mail address (11. - 15. exam) - for testing error handling
                                recipient = "@invalid-recipient.example";
                                // For example, at ProgressValue 10 this yields
                                // "fehler1@invalid-recipient.example", and at 14 it yields
                                // "fehler5@…".
                                recipient = $"fehler{_appState.BackgroundStates.Mailing.ProgressValue - 9}" + recipient;
                            }

                            // Platzhalter im Mailbody und PDF-Passwort ersetzen
                            string MailBodyHtml = ReplaceVars(settings.MailingHealthySettings.Body ?? "", exam);

                            // From becomes "Name <address>" when a sender name is configured;
                            // otherwise it is the bare SMTP from address.
                            var mail = new MailMessage
                            {
                                To = recipient,
                                From = !string.IsNullOrEmpty(settings.MailingHealthySettings.FromName) ?
                                       settings.MailingHealthySettings.FromName + " <" + settings.SmtpSettings.FromAddress + ">" : settings.SmtpSettings.FromAddress,
                                ReplyTo = settings.MailingHealthySettings.ReplyToAddress,
                                Subject = settings.MailingHealthySettings.Subject ?? "",
                                BodyHtml = MailBodyHtml,
                                BodyText = StripHtml(MailBodyHtml),
                            };

                            // PDF erzeugen und anhängen - if required
                            if (settings.MailingHealthySettings.AttachPDF && streamDoc != null)
                            {
                                // Each load reads the shared stream forward, so it must be rewound
                                // before every exam; otherwise the second exam would start reading
                                // at the end.
                                streamDoc.Position = 0;
                                // A fresh document is loaded per exam, so merge fields are filled
                                // from the template each time and not from the previous exam's
                                // result.
                                doc = new WordDocument(streamDoc, FormatType.Automatic);

                                // Mail-Merge durchführen - muss in einem eigenen Task ausgeführt werden, da sonst der UI-Thread blockiert wird
                                await Task.Run(() =>
                                {
                                    // The single-element list makes the merge fill the template's
                                    // fields from this exam only.
                                    doc.MailMerge.Execute(new List<BaseExam> { exam });
                                });
                                
                                using (var render = new DocIORenderer())
                                {
                                    // PDF-Dokument erzeugen - muss in einem eigenen Task ausgeführt werden, da sonst der UI-Thread blockiert wird
                                    PdfDocument pdfDocument = await Task.Run(() =>
                                    {
                                        return render.ConvertToPDF(doc);
                                    });

                                    // PDF mit Passwort sichern - if required
                                    if (settings.MailingHealthySettings.ProtectPDF)
                                    {
                                        PdfSecurity security = pdfDocument.Security;

                                        // AES with a 256-bit key. The user password comes from the
                                        // PDFPassword template, so a value like {{X}} becomes this
                                        // exam's value of property X.
                                        security.KeySize = PdfEncryptionKeySize.Key256Bit;
                                        security.Algorithm = PdfEncryptionAlgorithm.AES;
                                        security.UserPassword = ReplaceVars(settings.MailingHealthySettings.PDFPassword, exam);
                                    }

                                    // PDF-Stream erzeugen
                                    MemoryStream pdfStream = new MemoryStream();

                                    // Save the document into stream
                                    await Task.Run(() =>
                                    {
                                        pdfDocument.Save(pdfStream);
                                    });

                                    // Rewound so that the attachment is read from the start of the
                                    // saved PDF.
                                    pdfStream.Position = 0;
                                    mail.Attachments.Add(new Rebex.Mail.Attachment(pdfStream, "Mammographie-Screening Ergebnis.pdf", "application/pdf"));
                                    pdfStream = null;
                                    pdfDocument.Dispose();
                                }
                            }

                            // Falls Ressourcen (eingebettete CIDs) vorhanden sind → hinzufügen
                            if (resources.Count > 0)
                            {
                                // The same resource objects are attached to each message.
                                mail.Resources.AddRange(resources);
                            }

                            // The log starts out as Sent and is switched to Error by the failure
                            // paths below.
                            SendLog sendLog = new SendLog
                            {
                                Recipient = recipient,
                                SendDateTime = DateTime.Now,
                                SendState = SendStates.Sent
                            };

                            // The loop repeats only while retry equals 1. The value 0 means
                            // success or an ordinary failure, and 2 means the connection dropped
                            // again after a reconnect.
                            int retry = 0;

                            // Trace: the first send drops the connection, so retry goes from 0 to
                            // 1, then the client reconnects and resends. If that send drops again,
                            // retry becomes 2, the loop ends and the exam is marked Error.
                            do
                            {
                                try
                                {
                                    await smtp.SendAsync(mail);
                                    exam.SendState = SendStates.Sent;
                                    retry = 0;
                                }
                                catch (Exception ex)
                                {
                                    // Falls die Verbindung unterbrochen wurde → Reconnect versuchen
                                    retry = !smtp.IsConnected || !smtp.GetConnectionState().Connected ? retry + 1 : 0;
                                    _logger.Log(MMLogLevel.Error, "Fehler beim Senden der E-Mail an " + recipient + ": " + ex.Message, null);

                                    try
                                    {
                                        // remove connection to SMTP server
                                        if (retry == 0 && ex.Message == "Connection was closed by the remote connection end.")
                                        {
                                            _logger.Log(MMLogLevel.Warn, "Verbindung zum SMTP-Server trennen", null);
                                            await smtp.DisconnectAsync();
                                            retry = 1;
                                        }

                                        if(retry == 1)
                                        {
                                            _logger.Log(MMLogLevel.Warn, "Verbindung zum SMTP-Server erneut aufbauen", null);
                                            await smtp.ConnectAsync(settings.SmtpSettings.Host, settings.SmtpSettings.Port, settings.SmtpSettings.UseSsl ? SslMode.Implicit : SslMode.None);
                                            await smtp.LoginAsync(settings.SmtpSettings.Username, settings.SmtpSettings.Password);
                                            // Inside do-while, continue jumps to the retry == 1
                                            // test, which is true here, so the same mail is sent
                                            // again.
                                            continue;
                                        }

                                        // Reached for an ordinary send failure (retry 0) or a
                                        // second dropped connection (retry 2).
                                        exam.SendState = SendStates.Error;
                                        sendLog.SendState = SendStates.Error;
                                        sendLog.FailureReason = ex.Message;
                                    }
                                    catch (Exception subEx)
                                    {
                                        _logger.Log(MMLogLevel.Error, "Fehler beim Wiederverbinden: " + subEx.Message, null);
                                        // A failed reconnect marks this exam as failed and stops
                                        // the run once this exam is saved.
                                        exam.SendState = SendStates.Error;
                                        sendLog.SendState = SendStates.Error;
                                        sendLog.FailureReason = subEx.Message;
                                        cancelMailing = true;
                                    }
                                }
                            }
                            while (retry == 1);

                            try
                            {
                                // Only successful sends are filed. Failures here are logged only
                                // and do not change the send state or the log.
                                if (exam.SendState == SendStates.Sent && moveToSentFolder)
                                {
                                    _logger.Log(MMLogLevel.Debug, "Mail in Gesendet-Ordner verschieben", new { recipient = mail.Recipients.ToString(), SentFolder = _appState.Settings.ImapSettings.SentFolder });
                                    await imap.StoreMessageAsync(_appState.Settings.ImapSettings.SentFolder, mail, ImapMessageFlags.Seen);
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.Log(MMLogLevel.Error, "Fehler beim Verschieben der E-Mail an " + recipient + " in den Gesendet-Ordner: " + ex.Message, null);
                            }

                            // Existing logs mean this exam was attempted before, so it counts as
                            // mailed later on its import. This must run before the current log is
                            // added.
                            if (exam.SendLogs.Count > 0)
                            {
                                exam.CsvImport.mailedLater++;
                            }

                            exam.SendLogs.Add(sendLog);

                            // Changes are saved per exam, so every completed exam is persisted
                            // even if a later one stops the run.
                            await ctxData.SaveChangesAsync();

                            // Incremented after saving. The next iteration's test-mode recipient
                            // choice reads this value.
                            _appState.BackgroundStates.Mailing.ProgressValue++;

                            if (cancelMailing == true)
                            {
                                // Leaves the loop, but the SMTP disconnect, the IMAP disconnect
                                // and the telemetry below still run.
                                break;
                            }
                        }

                        await smtp.DisconnectAsync();

                        if (moveToSentFolder)
                        {
                            await imap.DisconnectAsync();
                        }

                        // send telemetry data
                        var data = new Telemetry
                        {
                            UserId = _appState.Settings.DatabaseSettings.UserId,
                            System = _appState.Settings.DatabaseSettings.ScreeningSystem,
                            LogDateTime = DateTime.Now
                        };

                        // Only test runs carry a data payload; normal runs send the identifiers
                        // and the timestamp alone.
                        if (testmode)
                        {
                            data.Data = JsonSerializer.Serialize(new { testmode = true });
                        }

                        ApiManager apiManager = new ApiManager(_logger, _appState);
                        await apiManager.SubmitTelemetryDataAsync(data);
                        _appState.BackgroundStates.Mailing.IsRunning = false;

                        return !cancelMailing;
                    }
                }
                }
                finally
                {
                    _appState.BackgroundStates.Mailing.IsRunning = false;
                }
            }
        }

        /// <summary>
        /// Example: "&lt;p&gt;A&lt;/p&gt;&lt;p&gt;B&lt;br&gt;C&lt;/p&gt;" becomes
        /// "\r\n\r\nA&lt;/p&gt;\r\n\r\nB\r\nC&lt;/p&gt;" after the two replacements, and
        /// "A\r\n\r\nB\r\nC" after tag removal and Trim.
        /// </summary>
        private static string StripHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }

            // 1) Häufige HTML-Tags in Zeilenumbrüche/Abstände umwandeln
            // <p>, </p> in Absatzabstände umwandeln
            string text = Regex.Replace(
                html,
                @"<(p|div)[^>]*>",
                "\r\n\r\n",
                RegexOptions.IgnoreCase
            );

            // <br> in Zeilenumbrüche umwandeln
            text = Regex.Replace(
                text,
                @"<br\s*/?>",
                "\r\n",
                RegexOptions.IgnoreCase
            );

            // 2) Alle restlichen HTML-Tags entfernen
            text = Regex.Replace(text, @"<.*?>", string.Empty);

            // 3) HTML-Entities dekodieren (&nbsp;, &amp;, &lt;, &gt;, …)
            text = WebUtility.HtmlDecode(text);

            // 4) Überflüssige Whitespaces/Zeilenumbrüche bereinigen
            // mehr als 2 aufeinanderfolgende Umbrüche → doppelter Absatz
            text = Regex.Replace(text, @"(\r\n){3,}", "\r\n\r\n");

            // Führende/abschließende Leerzeichen entfernen
            return text.Trim();
        }

        // Replaces {{PropertyName}} in input-string with property values from BaseExam
        // used for mail body and PDF password replacements
        private static string ReplaceVars(string input, BaseExam exam)
        {
            // Empty or null input is returned as it is, so a null password template stays null.
            if (string.IsNullOrEmpty(input) || exam == null)
            {
                return input;
            }

            // The lazy match handles "{{A}} and {{B}}" as two placeholders. Names are trimmed, so
            // "{{ Email }}" resolves the Email property.
            return Regex.Replace(input, @"\{\{(.*?)\}\}", match =>
            {
                string propertyName = match.Groups[1].Value.Trim();

                // Get property via Reflection
                PropertyInfo prop = exam.GetType().GetProperty(propertyName);
                if (prop != null)
                {
                    // A property whose value is null is replaced by an empty string, not left as
                    // the placeholder.
                    return prop.GetValue(exam)?.ToString() ?? string.Empty;
                }

                // not existing => keep input-string as-is
                return match.Value;
            });
        }
    }
}
