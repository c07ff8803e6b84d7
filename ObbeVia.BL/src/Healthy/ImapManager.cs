using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Rebex.Net;
using ObbeVia.BL.Common;
using ObbeVia.BO;
using ObbeVia.BO.Healthy;
using ObbeVia.DA;
using ObbeVia.Interfaces;

namespace ObbeVia.BL.Healthy;
public class ImapManager
{
    private readonly ILogService _logger;
    private readonly IAppState _appState;

    public ImapManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }

    /// <summary>
    /// Mappt Rebex ImapMessageFlags auf das eigene BO.ImapMailFlags-Enum.
    /// Bit-Flags werden 1:1 auf ihre gleichnamigen Entsprechungen übertragen.
    /// </summary>
    private static ImapMailFlags MapToImapMailFlags(ImapMessageFlags flags)
    {
        // Server flags that have no counterpart in ImapMailFlags are dropped.
        ImapMailFlags result = ImapMailFlags.None;

        if (flags.HasFlag(ImapMessageFlags.Seen))
            result |= ImapMailFlags.Seen;
        if (flags.HasFlag(ImapMessageFlags.Answered))
            result |= ImapMailFlags.Answered;
        if (flags.HasFlag(ImapMessageFlags.Flagged))
            result |= ImapMailFlags.Flagged;
        if (flags.HasFlag(ImapMessageFlags.Deleted))
            result |= ImapMailFlags.Deleted;
        if (flags.HasFlag(ImapMessageFlags.Draft))
            result |= ImapMailFlags.Draft;
        if (flags.HasFlag(ImapMessageFlags.Recent))
            result |= ImapMailFlags.Recent;

        return result;
    }

    /// <summary>
    /// Mappt ein einzelnes BO.ImapMailFlags-Bit-Flag auf das entsprechende Rebex.Net.ImapMessageFlags.
    /// </summary>
    private static ImapMessageFlags MapToImapMessageFlag(ImapMailFlags flag)
    {
        // Expects exactly one bit. Combined values or None throw. MarkMailsAsync validates this
        // before calling.
        return flag switch
        {
            ImapMailFlags.Seen => ImapMessageFlags.Seen,
            ImapMailFlags.Answered => ImapMessageFlags.Answered,
            ImapMailFlags.Flagged => ImapMessageFlags.Flagged,
            ImapMailFlags.Deleted => ImapMessageFlags.Deleted,
            ImapMailFlags.Draft => ImapMessageFlags.Draft,
            ImapMailFlags.Recent => ImapMessageFlags.Recent,
            _ => throw new InvalidOperationException($"Nicht unterstütztes IMAP-Flag: {flag}")
        };
    }

    /// <summary>
    /// Gibt eine deutsche Anzeige-Bezeichnung für ein BO.ImapMailFlags-Bit-Flag zurück (für Logging).
    /// </summary>
    private static string GetFlagDisplayName(ImapMailFlags flag)
    {
        return flag switch
        {
            ImapMailFlags.Seen => "gelesen",
            ImapMailFlags.Answered => "beantwortet",
            ImapMailFlags.Flagged => "markiert",
            ImapMailFlags.Deleted => "gelöscht",
            ImapMailFlags.Draft => "als Entwurf",
            ImapMailFlags.Recent => "als neu",
            _ => flag.ToString()
        };
    }

    public async Task<List<ImapMail>> GetUnreadMailsAsync()
    {
        List<ImapMail> result = new List<ImapMail>();

        try
        {
            var imapSettings = GetImapSettings();

            // Only empty strings are rejected here. A null Host, Username or Password fails at
            // connect or login and is reported as a connection error.
            if (imapSettings.IsLoginIncomplete())
            {
                throw new InvalidOperationException("IMAP-Einstellungen sind unvollständig. Bitte konfigurieren Sie Host, Benutzername und Passwort.");
            }

            using (Imap imap = await ConnectAsync(imapSettings))
            {
                await imap.SelectFolderAsync("INBOX");

                // PEEK-Modus: GetMessage markiert Nachrichten nicht automatisch als gelesen
                imap.Settings.UsePeekForGetMessage = true;

                // UnreadMessages: nur ungelesene E-Mails
                ImapMessageCollection unreadMessages = await imap.SearchAsync(
                    ImapListFields.MessageStructure,
                    ImapSearchParameter.Unread);

                foreach (ImapMessageInfo msg in unreadMessages)
                {
                    ImapMailFlags mappedFlags = MapToImapMailFlags(msg.Flags);
                    ImapMail mail = new ImapMail
                    {
                        UniqueId = msg.UniqueId.ToString(),
                        MessageId = msg.MessageId ?? "",
                        Date = msg.Date.LocalTime,
                        From = msg.From?[0].Address ?? "",
                        FromDisplayName = msg.From?[0].DisplayName ?? "",
                        Subject = msg.Subject ?? "",
                        To = msg.To?[0].Address ?? "",
                        Flags = mappedFlags,
                        IsRead = mappedFlags.HasFlag(ImapMailFlags.Seen),
                        IsAnswered = mappedFlags.HasFlag(ImapMailFlags.Answered),
                        HasAttachments = msg.HasAttachment,
                        Size = msg.Length,
                        BodyText = msg.BodyText,
                        BodyHtml = msg.BodyHtml,
                        IsFullyLoaded = true
                    };
                    result.Add(mail);
                }

                await ImapConnector.DisconnectAsync(imap, imapSettings, _logger);
                _logger.Log(MMLogLevel.Info, $"{result.Count} ungelesene E-Mails abgerufen");
            }

            // Weitergeleitete Mails: letzte erfolgreiche Weiterleitung aus dem Protokoll.
            using (HealthyDataDbContext ctxData = new HealthyDataDbContext())
            {
                var uniqueIds = result.Select(m => m.UniqueId).ToList();
                var forwards = await ctxData.MailForwardLogSet
                    .Where(l => l.Success && uniqueIds.Contains(l.ImapUniqueId))
                    .ToListAsync();
                foreach (ImapMail mail in result)
                {
                    MailForwardLog? last = forwards.Where(l => l.ImapUniqueId == mail.UniqueId).OrderByDescending(l => l.ForwardedAt).FirstOrDefault();
                    mail.IsForwarded = last != null;
                    mail.ForwardedAt = last?.ForwardedAt;
                    mail.ForwardedTo = last?.ForwardedTo;
                }
            }
        }
        catch (InvalidOperationException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, $"Fehler beim Abrufen der ungelesenen E-Mails: {ex.Message}");
            throw new InvalidOperationException(
                $"Fehler beim Abrufen der ungelesenen E-Mails: {ex.Message}", ex);
        }

        return result;
    }

    /// <summary>
    /// Setzt oder entfernt ein IMAP-Flag auf die in <paramref name="uniqueIds"/> übergebenen Nachrichten.
    /// </summary>
    /// <param name="uniqueIds">UniqueIds der zu markierenden E-Mails.</param>
    /// <param name="flag">Das zu setzende/entfernende IMAP-Flag.</param>
    /// <param name="setFlag">
    /// <c>true</c> setzt das Flag; <c>false</c> entfernt es.
    /// </param>
    /// <returns>Anzahl der erfolgreich markierten Nachrichten.</returns>
    public async Task<int> MarkMailsAsync(string[] uniqueIds, ImapMailFlags flag, bool setFlag)
    {
        int markedCount = 0;

        try
        {
            // A null or empty ID list returns 0 before the flag is validated and without opening a
            // connection.
            if (uniqueIds == null || uniqueIds.Length == 0)
            {
                _logger.Log(MMLogLevel.Warning, "MarkMailsAsync: Keine UniqueIds übergeben");
                return 0;
            }

            // Flag-Validierung: genau ein einzelnes Bit-Flag erwartet
            int flagBits = (int)flag;
            // flagBits & (flagBits - 1) is zero only when a single bit is set. For example 4 & 3 =
            // 0 passes, while 6 & 5 = 4 is rejected. None is excluded separately because 0 & -1 is
            // also 0.
            if (flag == ImapMailFlags.None || (flagBits & (flagBits - 1)) != 0)
            {
                throw new InvalidOperationException(
                    $"Ungültiges IMAP-Flag '{flag}'. Bitte genau ein einzelnes Flag übergeben.");
            }

            var imapSettings = GetImapSettings();

            if (imapSettings.IsLoginIncomplete())
            {
                throw new InvalidOperationException("IMAP-Einstellungen sind unvollständig. Bitte konfigurieren Sie Host, Benutzername und Passwort.");
            }

            using (Imap imap = await ConnectAsync(imapSettings))
            {
                await imap.SelectFolderAsync("INBOX");

                // Alle Nachrichten abrufen, UniqueIds zunächst alle holen
                ImapMessageCollection allMessages = await imap.SearchAsync(
                    ImapListFields.Envelope,
                    ImapSearchParameter.All);

                // ImapFlagAction.Add = Flag setzen, ImapFlagAction.Remove = Flag entfernen
                ImapFlagAction flagAction = setFlag ? ImapFlagAction.Add : ImapFlagAction.Remove;
                ImapMessageFlags imapFlag = MapToImapMessageFlag(flag);

                string stateText = setFlag ? "gesetzt" : "entfernt";
                string flagText = GetFlagDisplayName(flag);

                foreach (string uniqueIdStr in uniqueIds)
                {
                    // An error on one message is logged and skipped. The remaining IDs are still
                    // processed, and only successful ones are counted.
                    try
                    {
                        // Passende Nachricht anhand des UniqueId-Strings finden
                        ImapMessageInfo? msgInfo = null;
                        foreach (ImapMessageInfo msg in allMessages)
                        {
                            // IDs are compared as strings, the same form that GetUnreadMailsAsync
                            // stores in ImapMail.UniqueId.
                            if (msg.UniqueId.ToString() == uniqueIdStr)
                            {
                                msgInfo = msg;
                                break;
                            }
                        }

                        if (msgInfo != null)
                        {
                            await imap.SetMessageFlagsAsync(msgInfo.UniqueId, flagAction, imapFlag);
                            markedCount++;
                            _logger.Log(MMLogLevel.Debug, $"E-Mail {uniqueIdStr}: Flag '{flagText}' {stateText}");
                        }
                        else
                        {
                            _logger.Log(MMLogLevel.Warning, $"E-Mail mit UniqueId {uniqueIdStr} nicht gefunden");
                        }
                    }
                    catch (Exception markEx)
                    {
                        _logger.Log(MMLogLevel.Error, $"Fehler beim Markieren der E-Mail {uniqueIdStr}: {markEx.Message}");
                    }
                }

                await ImapConnector.DisconnectAsync(imap, imapSettings, _logger);
                _logger.Log(MMLogLevel.Info, $"{markedCount} von {uniqueIds.Length} E-Mails: Flag '{flagText}' {stateText}");
            }
        }
        catch (InvalidOperationException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, $"Fehler beim Markieren der E-Mails: {ex.Message}");
            throw new InvalidOperationException($"Fehler beim Markieren der E-Mails: {ex.Message}", ex);
        }

        return markedCount;
    }


    /// <summary>
    /// Verarbeitet von der Mailbox zurückkehrende Nachrichten mit Zustellfehler ab: prüft gegen den Datenbestand, ermittelt dort die fehlgeschlagenen MailAdressen, trägt den Fehlergrund in den SendLog-Eintrag ein, markiert sie als gelesen und verschiebt sie - falls konfiguriert - in den Archivordner.
    /// </summary>
    public async Task CheckReturnedMailsAsync()
    {
        // The finally block always resets this, so the running state also ends on exceptions.
        _appState.BackgroundStates.Imap.IsRunning = true;

        try
        {
            // The archive folder is compared to the setting's placeholder text. Any other value,
            // including an empty one, counts as a folder to move to.
            var imapSettings = GetImapSettings();
            var moveToArchiveFolder = imapSettings.ArchiveFolder != "-- nicht verschieben --";
            ImapMessageSet deleteMessageSet = new ImapMessageSet();
            int deleteMessageCount = 0;

            if (imapSettings.IsLoginIncomplete())
            {
                throw new InvalidOperationException("IMAP-Einstellungen sind unvollständig. Bitte konfigurieren Sie Host, Benutzername und Passwort.");
            }

            using (Imap imap = await ConnectAsync(imapSettings))
            using (HealthyDataDbContext ctxData = new HealthyDataDbContext())
            {
                await imap.SelectFolderAsync("INBOX");

                imap.Settings.UsePeekForGetMessage = true;

                // UnreadMessages: nur ungelesene E-Mails
                ImapMessageCollection unreadMessages = await imap.SearchAsync(
                    ImapListFields.MessageStructure,
                    ImapSearchParameter.Unread);
                bool testMode = _appState.Settings.MailingSettingsList.FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy)?.TestMode == true;

                // Progress is counted per unread message, not per bounce. ProgressValue ends equal
                // to TotalCount whether or not a message was a bounce.
                _appState.BackgroundStates.Imap.UnreadMessageCount = unreadMessages.Count;
                _appState.BackgroundStates.Imap.TotalCount = unreadMessages.Count;
                _appState.BackgroundStates.Imap.ProgressValue = 0;
                _appState.BackgroundStates.Imap.LastRejectedMailCount = 0;

                foreach (ImapMessageInfo message in unreadMessages)
                {
                    if (IsDeliveryFailure(message))
                    {
                        // Check if any of the bounced addresses match our records
                        string[] failedAddresses = ExtractFailedAddresses(message);
                        if (failedAddresses.Length > 0)
                        {
                            foreach (string failedAddress in failedAddresses)
                            {
                                _logger.Log(MMLogLevel.Debug, $"failedAddress: {failedAddress}");

                                // Find matching exam in our database
                                BaseExam? exam = ctxData.ExamSet
                                    .Include(e => e.CsvImport)
                                    .Include(e => e.SendLogs)
                                    .Where(e => e.SendLogs.Any(log => log.Recipient.ToLower() == failedAddress))
                                    .FirstOrDefault();

                                if (exam != null)
                                {
                                    // Since the query matched on a send log, SendLogs is normally
                                    // not empty here. TestMode also lets an exam through when its
                                    // loaded logs are empty.
                                    if (exam.SendLogs.Count != 0 || testMode)
                                    {
                                        if (exam.SendLogs.Count == 1)
                                        {
                                            // Counts the returned mail on the import only while
                                            // the exam has exactly one send log. Bounces for
                                            // resends therefore do not increase the import's
                                            // returned total.
                                            exam.CsvImport.ExamsStats.returned++; // nur bei erstem Versand inkrementiert
                                        }

                                        // Mark the most recent send log with failure info
                                        SendLog? sendLog = exam.SendLogs
                                            .Where(l => !l.FailureDate.HasValue)
                                            .OrderByDescending(l => l.SendDateTime)
                                            .FirstOrDefault();
                                        // Set even when no open send log is left. A later resend
                                        // may have reached the recipient, but this bounce still
                                        // sets the exam back to Returned.
                                        exam.SendState = SendStates.ReturnedMail; // falls nach Unzustellbarkeitsnachricht erneut gesendet wurde, kann Mail in zwischen an Empfänger gegangen sein, aber Nachricht überschreibt Rücklaufstatus
                                        if (sendLog != null)
                                        {
                                            sendLog.SendState = SendStates.ReturnedMail;
                                            sendLog.FailureDate = message.Date.LocalTime;
                                            sendLog.FailureReason = $"Unzustellbarkeitsnachricht erhalten: {message.Subject}";
                                        }
                                        // Saved for each bounce before the message is flagged or
                                        // moved. A failure in a later IMAP step still leaves the
                                        // database update in place.
                                        await ctxData.SaveChangesAsync();

                                        // Mark the bounce message as read
                                        await imap.SetMessageFlagsAsync(message.UniqueId, ImapFlagAction.Add, ImapMessageFlags.Seen);
                                        // Only bounces that matched a record are counted down.
                                        // Unmatched bounces stay unread and are checked again on
                                        // the next run.
                                        _appState.BackgroundStates.Imap.UnreadMessageCount--;
                                        _appState.BackgroundStates.Imap.LastRejectedMailCount++;

                                        if (moveToArchiveFolder)
                                        {
                                            await imap.CopyMessageAsync(message.UniqueId, imapSettings.ArchiveFolder);
                                            // Removing the original after copying it to the
                                            // archive completes the move. The UID is also
                                            // recorded, so the single purge after the loop clears
                                            // exactly these messages.
                                            await imap.DeleteMessageAsync(message.UniqueId, true);
                                            deleteMessageSet.Add(message.UniqueId);
                                            deleteMessageCount++;
                                        }
                                        // Stops after the first address that matched a record. The
                                        // notice has been handled once, so it is not counted,
                                        // flagged or moved a second time for another address in
                                        // the same body.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    _appState.BackgroundStates.Imap.ProgressValue++;
                }

                if (moveToArchiveFolder && deleteMessageCount > 0)  // auch von UID-basierten Funktionen scheint die Inbox zwischenzeitlich zu wechseln. Hier kann Collection daher erst zum Schluss deleted werden.
                {
                    await imap.PurgeAsync(deleteMessageSet);
                }

                DateTime completedUtc = DateTime.UtcNow;
                _appState.BackgroundStates.Imap.LastCheckCompletedUtc = completedUtc;
                await ProgramStateStore.SetLastBounceCheckUtcAsync(completedUtc);

                Telemetry telemetry = new Telemetry
                {
                    UserId = _appState.Settings.DatabaseSettings.UserId,
                    System = _appState.Settings.DatabaseSettings.ScreeningSystem,
                    LogDateTime = DateTime.Now
                };

                // Telemetry is sent after every pass, even when no bounce was found. Data is only
                // filled in when TestMode is on.
                if (testMode)
                {
                    telemetry.Data = @"{""testMode"":true}";
                }
                ApiManager apiManager = new ApiManager(_logger, _appState);
                await apiManager.SubmitTelemetryDataAsync(telemetry);
            }
        }
        catch (InvalidOperationException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, $"Fehler beim Abrufen der Rückläufer-Mails: {ex.Message}");
            throw new InvalidOperationException(
                $"Fehler beim Abrufen der Rückläufer-Mails: {ex.Message}", ex);
        }
        finally
        {
            _appState.BackgroundStates.Imap.IsRunning = false;
        }
    }

    /// <summary>
    /// Leitet die Mails (per UniqueId neu aufgelöst) unverändert an die Antwortadresse der Praxis
    /// (Mailversand an Teilnehmerinnen) weiter und protokolliert jeden Versuch in MailForwardLog.
    /// </summary>
    public async Task<ForwardMailsResult> ForwardMailsToPracticeAsync(string[] uniqueIds)
    {
        ForwardMailsResult result = new ForwardMailsResult();
        if (uniqueIds == null || uniqueIds.Length == 0)
        {
            return result;
        }

        var imapSettings = GetImapSettings();
        var smtpSettings = _appState.Settings.SmtpSettingsList.FirstOrDefault(s => s.SettingsType == ProgramModule.Healthy)
            ?? throw new InvalidOperationException("SMTP-Einstellungen sind nicht konfiguriert.");
        string practiceAddress = _appState.Settings.MailingSettingsList.FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy)?.ReplyToAddress ?? "";
        if (string.IsNullOrWhiteSpace(practiceAddress))
        {
            throw new InvalidOperationException("Es ist keine Antwortadresse der Praxis (Mailversand an Teilnehmerinnen) hinterlegt.");
        }

        using Imap imap = await ConnectAsync(imapSettings);
        using Smtp smtp = await SmtpConnector.ConnectAndLoginAsync(smtpSettings, null, _logger);
        using HealthyDataDbContext ctxData = new HealthyDataDbContext();

        await imap.SelectFolderAsync("INBOX");
        imap.Settings.UsePeekForGetMessage = true;
        ImapMessageCollection allMessages = await imap.SearchAsync(ImapListFields.Envelope, ImapSearchParameter.All);

        foreach (string uniqueIdStr in uniqueIds)
        {
            ForwardMailResultItem item = new ForwardMailResultItem { UniqueId = uniqueIdStr };
            MailForwardLog log = new MailForwardLog { ImapUniqueId = uniqueIdStr, ForwardedTo = practiceAddress, ForwardedAt = DateTime.Now };
            try
            {
                ImapMessageInfo msgInfo = allMessages.FirstOrDefault(m => m.UniqueId.ToString() == uniqueIdStr)
                    ?? throw new InvalidOperationException($"E-Mail mit UniqueId {uniqueIdStr} nicht gefunden");
                log.MessageId = msgInfo.MessageId ?? "";
                byte[] rawMessage = await imap.GetMessageAsync(msgInfo.UniqueId);
                // Unverändert senden: nur der Umschlag (Absender/Empfänger) ist neu.
                await smtp.SendAsync(rawMessage, smtpSettings.FromAddress, practiceAddress);
                item.Success = log.Success = true;
                item.ForwardedAt = log.ForwardedAt;
                item.ForwardedTo = practiceAddress;
                result.ForwardedCount++;
                _logger.Log(MMLogLevel.Info, $"E-Mail {uniqueIdStr} an die Praxis ({practiceAddress}) weitergeleitet");
            }
            catch (Exception ex)
            {
                item.FailureReason = log.FailureReason = ex.Message;
                result.FailedCount++;
                _logger.Log(MMLogLevel.Error, $"Fehler beim Weiterleiten der E-Mail {uniqueIdStr}: {ex.Message}");
            }
            ctxData.MailForwardLogSet.Add(log);
            result.Items.Add(item);
        }

        await ctxData.SaveChangesAsync();
        await ImapConnector.DisconnectAsync(imap, imapSettings, _logger);
        await SmtpConnector.DisconnectAsync(smtp, smtpSettings, _logger);
        return result;
    }

    private ImapSettings GetImapSettings()
    {
        return _appState.Settings?.ImapSettingsList.FirstOrDefault(s => s.SettingsType == ProgramModule.Healthy)
            ?? throw new InvalidOperationException("IMAP-Einstellungen sind nicht konfiguriert.");
    }

    private async Task<Imap> ConnectAsync(ImapSettings imapSettings)
    {
        try
        {
            return await ImapConnector.ConnectAndLoginAsync(imapSettings, null, _logger);
        }
        catch (Exception connectEx)
        {
            _logger.Log(MMLogLevel.Error, $"IMAP-Verbindung fehlgeschlagen: {connectEx.Message}");
            throw new InvalidOperationException(
                "IMAP-Verbindung fehlgeschlagen. Bitte überprüfen Sie die IMAP-Einstellungen " +
                "(Host, Port, SSL, Benutzername, Passwort).",
                connectEx);
        }
    }

    /// <summary>
    /// Prüft ob eine E-Mail eine Zustellfehlernachricht (Bounce) ist.
    /// </summary>
    private static bool IsDeliveryFailure(ImapMessageInfo message)
    {
        // The checks run on lower-cased text, so all markers must be written in lower case. A
        // missing sender or subject becomes "" and cannot match.
        string subject = message.Subject?.ToLowerInvariant() ?? "";
        // Only the first From address is checked.
        string fromAddress = message.From?[0].Address?.ToLowerInvariant() ?? "";
        string fromDisplay = message.From?[0].DisplayName?.ToLowerInvariant() ?? "";

        // Große Provider verwenden diese Marker in ihren Bounce-Betreffzeilen
        return subject.Contains("undeliverable") ||
               subject.Contains("unzustellbar") ||
               subject.Contains("delivery failure") ||
               subject.Contains("mail delivery subsystem") ||
               subject.Contains("rejected") ||
               fromAddress.Contains("mailer-daemon") ||
               fromAddress.Contains("postmaster") ||
               fromDisplay.Contains("mail delivery system") ||
               fromDisplay.Contains("mail delivery subsystem");
    }

    /// <summary>
    /// Erste unzustellbare Empfängeradresse aus dem Body des Bounce-Mails.
    /// </summary>
    private static string ExtractFailedAddress(ImapMessageInfo message)
    {
        string[] lines = (message.BodyText ?? "").Split('\n');
        foreach (string line in lines)
        {
            string trimmed = line.Trim();
            if (trimmed.Contains("@"))
            {
                if (trimmed.Contains("Recipient:") || trimmed.Contains("To:") || trimmed.Contains("an folgende Empfänger"))
                {
                    string addr = trimmed.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .FirstOrDefault(p => p.Contains("@")) ?? "";
                    if (!string.IsNullOrEmpty(addr))
                    {
                        return addr.ToLower().Trim('<', '>');
                    }
                }
            }
        }
        return "";
    }

    /// <summary>
    /// Alle unzustellbaren Empfängeradressen aus dem Body des Bounce-Mails.
    /// Doppelte Adressen (z. B. "Ihre Mail an x@x.de ..." und später in der
    /// Fehlerzeile "an folgende Empfänger: x@x.de ...") werden zusammengefasst.
    /// </summary>
    private static string[] ExtractFailedAddresses(ImapMessageInfo message)
    {
        // Takes every token with an "@" from any line in the body, not only recipient lines, so
        // sender or header addresses can also be returned. Splitting on '\n' leaves '\r' behind,
        // and Trim removes it.
        string[] lines = (message.BodyText ?? "").Split('\n');
        var addresses = new List<string>();
        foreach (string line in lines)
        {
            string trimmed = line.Trim();
            if (trimmed.Contains("@"))
            {
                string[] wordParts = trimmed.Split(new[] { ':', ' ', ',', ';', '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string part in wordParts)
                {
                    if (part.Contains("@"))
                    {
                        string addr = part.ToLower().Trim('<', '>', '.', ',', ';');
                        if (!string.IsNullOrWhiteSpace(addr) && !addresses.Contains(addr))
                        {
                            addresses.Add(addr);
                        }
                    }
                }
            }
        }
        // Returns an empty array for a body that is null or has no "@". In that case the notice is
        // left unread.
        return addresses.ToArray();
    }
}
