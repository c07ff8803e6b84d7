using System.IO;
using System.Reflection;
using System.Threading;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using ObbeVia.Interfaces;
using ObbeVia.DA;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using Rebex.Mail;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO;

namespace ObbeVia.BL.Common;
public partial class SettingsManager
{
    /// <summary>
    /// Set once when the class is initialised. Every health report measures Uptime from it and
    /// formats it as days.hh:mm:ss, so 26 hours, 3 minutes and 4 seconds reads 1.02:03:04.
    /// </summary>
    private static readonly DateTime _serverStartTime = DateTime.Now;
    /// <summary>
    /// A single-slot semaphore shared by all instances, so only one SaveSettings runs at a time in
    /// the process. SaveSettings releases it in its finally block.
    /// </summary>
    private static readonly SemaphoreSlim _saveLock = new(1, 1);
    private readonly ILogService _logger;
    private readonly IAppState _appState;

    // Hinweistexte für Microsoft-Postfächer (Outlook.de, Outlook.com, Microsoft 365)
    private const string OAuthHintBasicAuthGone =
        "Für Outlook.de-, Outlook.com- und Microsoft-365-Postfächer ist die Anmeldung mit " +
        "Benutzername und Passwort nicht mehr möglich. Bitte melden Sie sich einmalig direkt " +
        "bei Microsoft an.";

    /// <summary>
    /// ReauthResult uses this hint unless the reauthentication reason is MissingScope; in that case
    /// the exception's own message becomes the hint.
    /// </summary>
    private const string OAuthHintReauth =
        "Die Anmeldung am Microsoft-Konto ist abgelaufen. Bitte melden Sie sich erneut an.";

    /// <summary>
    /// The logger receives all diagnostics. The app state supplies the connection status for health
    /// checks and stores the last bounce-check time.
    /// </summary>
    public SettingsManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }

    /// <summary>
    /// Builds a status report and never lets an exception escape. An empty path yields
    /// notConfigured; otherwise the status follows _appState.IsConnected, and any exception becomes
    /// unhealthy with its message in Error.
    /// </summary>
    public HealthCheckResult PerformHealthCheck(string databaseFilePath)
    {
        try
        {
            // Checked before any file access, so an unconfigured server reports notConfigured
            // rather than unhealthy.
            if (string.IsNullOrEmpty(databaseFilePath))
            {
                return new HealthCheckResult
                {
                    Status = "notConfigured",
                    Error = "Der Server ist noch nicht konfiguriert.",
                    Version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown",
                    Uptime = (DateTime.Now - _serverStartTime).ToString(@"d\.hh\:mm\:ss"),
                    Timestamp = DateTime.Now,
                    DatabaseAccessible = false
                };
            }

            // Check if database is accessible
            bool databaseAccessible = File.Exists(Path.Combine(databaseFilePath, "ObbeVia.config.db")) &&
                                     File.Exists(Path.Combine(databaseFilePath, "ObbeVia.healthy.db"));

            // Get version
            string version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown";

            // Check current connection state from AppState
            bool isConnected = _appState.IsConnected;
            // The report is healthy only while the app state says connected. In that branch
            // DatabaseAccessible is true only if both the config and the healthy database files
            // exist in the folder; the disconnected branch reports false whatever the file check
            // found.
            if (isConnected)
            {
                return new HealthCheckResult
                {
                    Status = "healthy",
                    Version = version,
                    Uptime = (DateTime.Now - _serverStartTime).ToString(@"d\.hh\:mm\:ss"),
                    Timestamp = DateTime.Now,
                    DatabaseAccessible = databaseAccessible
                };
            }
            else
            {
                return new HealthCheckResult
                {
                    Status = "unhealthy",
                    Version = version,
                    Uptime = (DateTime.Now - _serverStartTime).ToString(@"d\.hh\:mm\:ss"),
                    Timestamp = DateTime.Now,
                    DatabaseAccessible = false
                };
            }
        }
        catch (Exception ex)
        {
            // Every failure, including one in the version lookup, is logged and returned as an
            // unhealthy report, so callers always receive a result.
            _logger.Log(MMLogLevel.Error, "Error performing health check", ex);
            return new HealthCheckResult
            {
                Status = "unhealthy",
                Error = $"Fehler beim Health-Check: {ex.Message}",
                Version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown",
                Uptime = (DateTime.Now - _serverStartTime).ToString(@"d\.hh\:mm\:ss"),
                Timestamp = DateTime.Now,
                DatabaseAccessible = false
            };
        }
    }

    /// <summary>
    /// Blank paths return false without touching the disk; otherwise File.Exists runs on the thread
    /// pool. File.Exists itself returns false rather than throwing for invalid or inaccessible
    /// paths, so the catch only covers failures while scheduling the task.
    /// </summary>
    public static Task<bool> FileExists(string path)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(path))
                return Task.FromResult(false);

            return Task.Run(() => File.Exists(path));
        }
        catch
        {
            return Task.FromResult(false);
        }
    }

    /// <summary>
    /// Proves write access by creating and deleting a real file. Failures surface as exceptions
    /// rather than a false result, so the method either returns true or throws.
    /// </summary>
    public static async Task<bool> CheckWritablePath(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            throw new Exception("Es wurde kein Pfad angegeben!");
        // The message names the Windows account the process runs as, so the user knows whose
        // access to the folder to check.
        if (!Directory.Exists(path))
            throw new Exception($"Der Pfad wurde nicht gefunden! Bitte prüfen Sie den Zugriff für den Benutzer {WindowsIdentity.GetCurrent().Name}.");
        // A new GUID in each file name keeps concurrent checks on the same folder from colliding
        // on the test file.
        string testFile = Path.Combine(path, $"__writetest_{Guid.NewGuid()}.tmp");
        await File.WriteAllTextAsync(testFile, "test");
        // If the write throws, the delete is never reached. If the delete throws, the check fails
        // even though the write succeeded.
        File.Delete(testFile);
        return true;
    }

    /// <summary>
    /// Sieht der Fehler nach einem abgelehnten Login aus und bietet der Server OAuth an (oder
    /// ist die Anmeldung mit Passwort abgeschaltet bzw. das Postfach als Microsoft-Konto
    /// erkennbar), wird das Ergebnis mit dem Hinweis auf die Microsoft-Anmeldung ergänzt.
    /// </summary>
    private static void ApplyOAuthSuggestion(ConnectionTestResult result, Exception ex, string host, string userName, bool serverOffersOAuth)
    {
        // Only login rejections get a hint; connection, TLS and other failures leave the result
        // untouched.
        if (!MailOAuthDetector.IsAuthenticationFailure(ex))
            return;

        bool basicAuthDisabled = MailOAuthDetector.IsBasicAuthDisabled(ex);
        // Any one of three signals is enough: the server advertised OAuth before the login, the
        // exception shows that password login is switched off, or the host or user looks like a
        // Microsoft mailbox. For example, a rejected login to a non-Microsoft host that offers
        // OAuth still gets the hint.
        if (!serverOffersOAuth && !basicAuthDisabled && !MailOAuthDetector.LooksLikeMicrosoft(host, userName))
            return;

        // The result is changed in place, and the Success and ErrorMessage values set by the
        // caller are kept.
        result.OAuthRequired = true;
        result.OAuthSuggestedMode = MailAuthMode.OAuth2Microsoft;
        result.OAuthHint = OAuthHintBasicAuthGone;
    }

    /// <summary>
    /// Erstellt das Ergebnis für eine abgelaufene Microsoft-Anmeldung.
    /// </summary>
    private static T ReauthResult<T>(MailOAuthReauthRequiredException ex) where T : ConnectionTestResult, new()
        => new()
        {
            // The method is generic over the result type, so the folder lookup and the connection
            // tests each get their own result subclass; the new() constraint lets it create that
            // object here. Success stays false, and ErrorMessage always holds the exception text.
            Success = false,
            OAuthReauthRequired = true,
            OAuthSuggestedMode = MailAuthMode.OAuth2Microsoft,
            OAuthHint = ex.Reason == MailOAuthReauthReason.MissingScope ? ex.Message : OAuthHintReauth,
            ErrorMessage = ex.Message
        };

    /// <summary>
    /// Meldet ein Microsoft-Postfach (Outlook.de, Outlook.com, Microsoft 365) ohne gespeichertes
    /// Passwort direkt als nicht über Benutzername/Passwort erreichbar — ohne
    /// Verbindungsversuch, weil der Server die Anmeldung ohnehin ablehnt.
    /// </summary>
    private static T? PasswordlessMicrosoftShortcut<T>(ImapSettings imapSettings) where T : ConnectionTestResult, new()
    {
        // Applies only to password mode with an empty password on a Microsoft-looking host or
        // user. In every other case it returns null, and the caller goes on to a real connection
        // attempt.
        if (imapSettings.AuthMode != MailAuthMode.Password || !string.IsNullOrEmpty(imapSettings.Password)
            || !MailOAuthDetector.LooksLikeMicrosoft(imapSettings.Host, imapSettings.Username))
            return null;

        // No ErrorMessage is set here; the hint carries the explanation.
        return new T
        {
            Success = false,
            OAuthRequired = true,
            OAuthSuggestedMode = MailAuthMode.OAuth2Microsoft,
            OAuthHint = OAuthHintBasicAuthGone
        };
    }

    /// <summary>
    /// Connects, logs in and disconnects. Success means the login worked; no mailbox is opened.
    /// </summary>
    public async Task<ConnectionTestResult> TestImapConnection(ImapSettings imapSettings)
    {
        // The property pattern takes the shortcut result only when it is not null.
        if (PasswordlessMicrosoftShortcut<ConnectionTestResult>(imapSettings) is { } shortcut)
            return shortcut;

        // The callbacks passed to ConnectAndLoginAsync write these two locals. After an exception
        // they show whether certificate information was reported and whether the server offered
        // OAuth before the failure.
        CertificateInfo? certificateProblem = null;
        bool serverOffersOAuth = false;
        try
        {
            // The first callback stores the certificate information handed to it. The second
            // receives the connected client and reads its advertised mechanisms. The using
            // declaration disposes the client even if DisconnectAsync throws.
            using var imap = await ImapConnector.ConnectAndLoginAsync(imapSettings, info => certificateProblem = info, _logger,
                connected => serverOffersOAuth = SupportsOAuth(connected));
            await imap.DisconnectAsync();
            return new ConnectionTestResult { Success = true };
        }
        catch (MailOAuthReauthRequiredException ex)
        {
            // This handler comes before the general one, so an expired Microsoft sign-in is
            // reported as needing reauthentication rather than as a failed login.
            return ReauthResult<ConnectionTestResult>(ex);
        }
        catch (Exception ex)
        {
            // A recorded certificate takes precedence over every other failure analysis. The
            // result carries the certificate so the user can decide whether to accept it, and no
            // OAuth hint is added.
            if (certificateProblem != null)
            {
                _logger.Log(MMLogLevel.Warning, $"IMAP-Zertifikat abgelehnt: {certificateProblem.Subject} ({certificateProblem.ProblemDescription})");
                return new ConnectionTestResult
                {
                    Success = false,
                    IsCertificateError = true,
                    Certificate = certificateProblem,
                    ErrorMessage = ex.Message
                };
            }
            _logger.Log(MMLogLevel.Error, $"Fehler bei der IMAP-Verbindung: {ex.Message}", ex);
            var failed = new ConnectionTestResult { Success = false, ErrorMessage = ex.Message };
            // OAuth hints are added only while the account still uses password login. A failure in
            // an OAuth mode is returned as a plain error.
            if (imapSettings.AuthMode == MailAuthMode.Password)
                ApplyOAuthSuggestion(failed, ex, imapSettings.Host, imapSettings.Username, serverOffersOAuth);
            return failed;
        }
    }

    /// <summary>
    /// Uses the same shortcut, connection and error handling as TestImapConnection, but lists all
    /// folders before disconnecting.
    /// </summary>
    public async Task<ImapFoldersResult> GetImapFolders(ImapSettings imapSettings)
    {
        if (PasswordlessMicrosoftShortcut<ImapFoldersResult>(imapSettings) is { } shortcut)
            return shortcut;

        CertificateInfo? certificateProblem = null;
        bool serverOffersOAuth = false;
        try
        {
            using var imap = await ImapConnector.ConnectAndLoginAsync(imapSettings, info => certificateProblem = info, _logger,
                connected => serverOffersOAuth = SupportsOAuth(connected));
            // The folder Id is the position in the server's list ("0", "1", ...), so it matches a
            // folder only while that list is unchanged. SpecialUse is stored as the enum's text.
            List<ImapFolders> folders = imap.GetFolderList("", Rebex.Net.ImapFolderListMode.All, true).Select((folder, index) => new ImapFolders()
            {
                Id = index.ToString(),
                Name = folder.Name,
                specialUse = folder.SpecialUse.ToString()
            }).ToList();
            await imap.DisconnectAsync();
            return new ImapFoldersResult { Success = true, Folders = folders };
        }
        catch (MailOAuthReauthRequiredException ex)
        {
            return ReauthResult<ImapFoldersResult>(ex);
        }
        catch (Exception ex)
        {
            if (certificateProblem != null)
            {
                _logger.Log(MMLogLevel.Warning, $"IMAP-Zertifikat abgelehnt: {certificateProblem.Subject} ({certificateProblem.ProblemDescription})");
                return new ImapFoldersResult
                {
                    Success = false,
                    IsCertificateError = true,
                    Certificate = certificateProblem,
                    ErrorMessage = ex.Message
                };
            }
            _logger.Log(MMLogLevel.Error, $"Fehler beim Abrufen der IMAP-Ordner: {ex.Message}", ex);
            var failed = new ImapFoldersResult { Success = false, ErrorMessage = ex.Message };
            if (imapSettings.AuthMode == MailAuthMode.Password)
                ApplyOAuthSuggestion(failed, ex, imapSettings.Host, imapSettings.Username, serverOffersOAuth);
            return failed;
        }
    }

    /// <summary>
    /// Wertet im Nachhinein aus, ob der IMAP-Server vor dem Login OAUTH2 angeboten hat.
    /// </summary>
    private static bool SupportsOAuth(Rebex.Net.Imap imap)
    {
        // Called from the connect callback while the session is open. Any error while querying the
        // server counts as no OAuth support, so this check cannot change the test's outcome.
        try { return imap.GetSupportedAuthenticationMethods().Contains(Rebex.Net.ImapAuthentication.OAuth20); }
        catch { return false; }
    }

    /// <summary>
    /// Wertet im Nachhinein aus, ob der SMTP-Server vor dem Login OAUTH2 angeboten hat.
    /// </summary>
    private static bool SupportsOAuth(Rebex.Net.Smtp smtp)
    {
        // The SMTP counterpart of the IMAP check above; an error during the query again yields
        // false.
        try { return smtp.GetSupportedAuthenticationMethods().Contains(Rebex.Net.SmtpAuthentication.OAuth20); }
        catch { return false; }
    }

    /// <summary>
    /// Listet die vom Server gemeldeten SASL-Verfahren für Diagnosezwecke auf.
    /// </summary>
    private static string DescribeAuthMethods(Rebex.Net.Smtp smtp)
    {
        // Never throws. A null or empty list and a query error each become a readable placeholder
        // for the log line.
        try
        {
            var methods = smtp.GetSupportedAuthenticationMethods();
            return methods == null || methods.Length == 0 ? "(keine gemeldet)" : string.Join(", ", methods);
        }
        catch (Exception ex)
        {
            return "(nicht abfragbar: " + ex.Message + ")";
        }
    }

    /// <summary>
    /// Sends a real message from FromAddress to the same address. Success therefore proves
    /// connection, login and acceptance of a message, not just the login.
    /// </summary>
    public async Task<ConnectionTestResult> TestSmtpDelivery(SmtpSettings smtpSettings)
    {
        // Microsoft-Postfächer ohne gespeichertes Passwort: direkt auf die Microsoft-Anmeldung verweisen
        if (smtpSettings.AuthMode == MailAuthMode.Password && string.IsNullOrEmpty(smtpSettings.Password)
            && MailOAuthDetector.LooksLikeMicrosoft(smtpSettings.Host, smtpSettings.Username))
        {
            // Same rule as PasswordlessMicrosoftShortcut, written out here because that helper
            // takes ImapSettings.
            return new ConnectionTestResult
            {
                Success = false,
                OAuthRequired = true,
                OAuthSuggestedMode = MailAuthMode.OAuth2Microsoft,
                OAuthHint = OAuthHintBasicAuthGone
            };
        }

        CertificateInfo? certificateProblem = null;
        bool serverOffersOAuth = false;
        try
        {
            // Besides recording OAuth support, the callback logs the offered mechanisms at Info
            // level. The log then shows what the server supported even when the login fails
            // afterwards.
            using var smtp = await SmtpConnector.ConnectAndLoginAsync(smtpSettings, info => certificateProblem = info, _logger,
                connected =>
                {
                    serverOffersOAuth = SupportsOAuth(connected);
                    _logger.Log(MMLogLevel.Info, "SMTP-Server bietet folgende Anmeldeverfahren an: " + DescribeAuthMethods(connected));
                });
            var message = new MailMessage
            {
                From = smtpSettings.FromAddress,
                To = smtpSettings.FromAddress,
                Subject = "Testversand",
                BodyText = "Dies ist eine Testmail um die korrekte Verbindung von ObbeVia zum SMTP-Server zu testen.\r\n\r\nDiese Mail kann gelöscht werden."
            };
            await smtp.SendAsync(message);
            // Disconnecting goes through SmtpConnector with the settings and the logger, whereas
            // the IMAP paths call DisconnectAsync on the client directly.
            await SmtpConnector.DisconnectAsync(smtp, smtpSettings, _logger);
            return new ConnectionTestResult { Success = true };
        }
        catch (MailOAuthReauthRequiredException ex)
        {
            return ReauthResult<ConnectionTestResult>(ex);
        }
        catch (Exception ex)
        {
            if (certificateProblem != null)
            {
                _logger.Log(MMLogLevel.Warning, $"SMTP-Zertifikat abgelehnt: {certificateProblem.Subject} ({certificateProblem.ProblemDescription})");
                return new ConnectionTestResult
                {
                    Success = false,
                    IsCertificateError = true,
                    Certificate = certificateProblem,
                    ErrorMessage = ex.Message
                };
            }
            _logger.Log(MMLogLevel.Error, $"Fehler bei der SMTP-Verbindung: {ex.Message}", ex);
            var failed = new ConnectionTestResult { Success = false, ErrorMessage = ex.Message };
            if (smtpSettings.AuthMode == MailAuthMode.Password)
                ApplyOAuthSuggestion(failed, ex, smtpSettings.Host, smtpSettings.Username, serverOffersOAuth);
            return failed;
        }
    }

    /// <summary>
    /// Migrates all four databases and applies their one-off corrections before reading the
    /// settings; a failed migration throws out of CheckMigration and stops the load.
    /// </summary>
    public async Task<Settings?> LoadSettings()
    {
        // Declared outside the using block so the loaded object is still available after the
        // config context is disposed.
        Settings? settings;
        using (var ctxCfg = new ConfigDbContext())
        {
            // Config migrations run first. The returned list of migrations applied just now
            // decides which one-off updates run; an empty list means none of them do.
            var configMigrations = await CheckMigration(ctxCfg);
            await UpdateConfigDb(ctxCfg, configMigrations);
            using (var ctxData = new HealthyDataDbContext())
            {
                var dataMigrations = await CheckMigration(ctxData);
                await UpdateHealthyDataDb(ctxData, dataMigrations);
            }
            using (var ctxData = new DoctorsDataDbContext())
            {
                var dataMigrations = await CheckMigration(ctxData);
                await UpdateDoctorsDataDb(ctxData, dataMigrations);
            }
            using (var ctxData = new AbnormalDataDbContext())
            {
                // The abnormal-data database is migrated but has no follow-up corrections, so the
                // returned list is discarded.
                await CheckMigration(ctxData);
            }
            // Read after all migrations, so the query sees the current schema; the module lists
            // and their certificate exceptions are loaded eagerly. With no settings row the result
            // is null, and the method returns null.
            settings = await ctxCfg.SettingsSet
                .Include(s => s.ImapSettingsList).ThenInclude(i => i.CertificateExceptions)
                .Include(s => s.SmtpSettingsList).ThenInclude(s => s.CertificateExceptions)
                .Include(s => s.MailingSettingsList)
                .Include(s => s.DocumentSettingsList)
                .Include(s => s.KimSettings)
                .FirstOrDefaultAsync();

            // Zeitpunkt der letzten Rückläufer-Prüfung aus der Konfigurations-Datenbank lesen
            // und im Arbeitsspeicher ablegen.
            try
            {
                // A failure here only logs a warning; the settings are returned anyway.
                _appState.BackgroundStates.Imap.LastCheckCompletedUtc =
                    await ProgramStateStore.GetLastBounceCheckUtcAsync(ctxCfg);
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Warning, "Zeitpunkt der letzten Rückläufer-Prüfung konnte nicht gelesen werden: " + ex.Message);
            }
        }
        // Runs after the context is disposed, so it works only on the loaded object graph.
        settings?.EnsureTypedSettingsLists();
        return settings;
    }

    /// <summary>
    /// Each correction sits in its own try block, so a failing step is logged and the later ones
    /// still run; none of them rethrows.
    /// </summary>
    private async Task UpdateConfigDb(ConfigDbContext ctxCfg, IEnumerable<string> configMigrations)
    {
        // Nach LicenseMigration: Standard-Archivierungs-/Löschfrist auf 30 bzw. 180 Tage setzen.
        try
        {
            // Matches the full migration ID, so this runs only on the start-up that applied
            // LicenseMigration. The warning below is logged even when no settings row exists and
            // nothing changed.
            if (configMigrations.Contains("20260311151144_LicenseMigration"))
            {
                var settings = await ctxCfg.SettingsSet.FirstOrDefaultAsync();
                if (settings != null)
                {
                    settings.DatabaseSettings.ArchiveDays = 30;
                    settings.DatabaseSettings.RetentionDays = 180;
                    await ctxCfg.SaveChangesAsync();
                }
                _logger.Log(MMLogLevel.Warning, "Standardwerte für ArchiveDays (30) und RetentionDays (180) nach LicenseMigration angepasst");
            }
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, "Fehler bei der Anpassung der Standardwerte nach LicenseMigration", ex);
        }

        // Nach ListPdfUpgradeMigration: Druckmodus der Arzt-Benachrichtigungen anheben.
        try
        {
            // UpgradeDoctorsOutputMode saves its own changes.
            if (configMigrations.Contains("20260704070435_ListPdfUpgradeMigration"))
                await UpgradeDoctorsOutputMode(ctxCfg);
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, "Fehler beim Upgrade des Druckmodus (OutputMode) nach ListPdfUpgradeMigration", ex);
        }

        // Nach MailOAuthAndTlsMigration: die überführten Verschlüsselungsmodi protokollieren.
        try
        {
            if (configMigrations.Contains("20260810191658_MailOAuthAndTlsMigration"))
            {
                // Only reads and logs; this step changes no stored values. Each entry reads like
                // "module host:port=mode".
                var imapModes = await ctxCfg.Set<ImapSettings>().Select(i => new { i.SettingsType, i.Host, i.Port, i.TlsMode }).ToListAsync();
                var smtpModes = await ctxCfg.Set<SmtpSettings>().Select(s => new { s.SettingsType, s.Host, s.Port, s.TlsMode }).ToListAsync();
                _logger.Log(MMLogLevel.Warning,
                    $"Einstellung 'SSL verwenden' wurde nach MailOAuthAndTlsMigration in den Verschlüsselungsmodus überführt. " +
                    $"IMAP: {string.Join(", ", imapModes.Select(i => $"{i.SettingsType} {i.Host}:{i.Port}={i.TlsMode}"))} | " +
                    $"SMTP: {string.Join(", ", smtpModes.Select(s => $"{s.SettingsType} {s.Host}:{s.Port}={s.TlsMode}"))}");
            }
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, "Fehler beim Protokollieren der Verschlüsselungsmodi nach MailOAuthAndTlsMigration", ex);
        }

        // Nach MultipleMailsTextsMigration: die vorbelegten Einzelmail-Texte für den Arzt-Versand protokollieren.
        try
        {
            if (configMigrations.Contains("20260921142931_MultipleMailsTextsMigration"))
            {
                // Only the doctors module's mailing row is read. A missing row or empty subject
                // logs "(leer)", and a missing body logs 0 characters.
                var mailing = await ctxCfg.Set<MailingSettings>()
                    .Where(m => m.SettingsType == ProgramModule.Doctors)
                    .Select(m => new { m.MultipleMailsSubject, m.MultipleMailsBody })
                    .FirstOrDefaultAsync();
                _logger.Log(MMLogLevel.Warning,
                    $"Einzelmail-Betreff und -Nachrichtentext für den Arzt-Versand wurden nach MultipleMailsTextsMigration " +
                    $"mit den bisherigen Werten vorbelegt. Betreff: {(string.IsNullOrEmpty(mailing?.MultipleMailsSubject) ? "(leer)" : mailing.MultipleMailsSubject)}" +
                    $" | Nachrichtentext: {mailing?.MultipleMailsBody?.Length ?? 0} Zeichen");
            }
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, "Fehler beim Protokollieren der Einzelmail-Texte nach MultipleMailsTextsMigration", ex);
        }
    }

    /// <summary>
    /// Hebt den Druckmodus der Arzt-Benachrichtigungen von NeverList an: Enthält die Vorlage
    /// Mailmerge-Gruppen, wird ListExams gesetzt und die Vorlage bei Bedarf als "listpdf"
    /// übernommen, sonst SingleExams.
    /// </summary>
    private async Task UpgradeDoctorsOutputMode(ConfigDbContext ctxCfg)
    {
        // Only acts while the doctors document is still in NeverList mode, so running it again does
        // not change anything.
        var settings = await ctxCfg.SettingsSet
            .Include(s => s.DocumentSettingsList)
            .FirstOrDefaultAsync();
        // Null propagation covers a missing settings row or document list, and both end the
        // upgrade without changes. A mode other than NeverList also ends it.
        var doctorsDocument = settings?.DocumentSettingsList?.FirstOrDefault(d => d.SettingsType == ProgramModule.Doctors);
        if (doctorsDocument == null || doctorsDocument.OutputMode != DocumentOutputMode.NeverList)
            return;

        // The default template is the source both for the decision and for the copy made below.
        var template = ctxCfg.DocumentTemplateSet
            .FirstOrDefault(t => t.DocumentType == ProgramModule.Doctors && t.DocumentName == "default");
        // Without stored template bytes there is nothing to inspect, so OutputMode stays
        // NeverList.
        if (template?.Template == null)
            return;

        bool mergeWithList;
        // The bytes are opened as DOCX with Syncfusion DocIO only to count the merge groups. The
        // document is disposed before any database change.
        using (var stream = new MemoryStream(template.Template))
        using (var doc = new WordDocument(stream, FormatType.Docx))
        {
            // Any merge group in the default template selects list merging; a template with none
            // becomes SingleExams.
            mergeWithList = doc.MailMerge.GetMergeGroupNames().Length > 0;
        }
        if (mergeWithList)
        {
            doctorsDocument.OutputMode = DocumentOutputMode.ListExams;
            // An existing listpdf template is kept; otherwise the default template's bytes become
            // the list template.
            if (ctxCfg.DocumentTemplateSet.FirstOrDefault(t => t.DocumentType == ProgramModule.Doctors && t.DocumentName == "listpdf") == null)
            {
                ctxCfg.DocumentTemplateSet.Add(new DocumentTemplate
                {
                    DocumentType = ProgramModule.Doctors,
                    DocumentName = "listpdf",
                    Template = template.Template
                });
            }
        }
        else
        {
            doctorsDocument.OutputMode = DocumentOutputMode.SingleExams;
        }
        // One save writes both the mode change and any newly added template.
        await ctxCfg.SaveChangesAsync();
        _logger.Log(MMLogLevel.Warning, $"Druckmodus (OutputMode) für Arzt-Benachrichtigungen nach ListPdfUpgradeMigration auf {doctorsDocument.OutputMode} gesetzt");
    }

    /// <summary>
    /// Each correction runs only if its migration was applied on this start, and each one logs its
    /// own errors instead of rethrowing.
    /// </summary>
    private async Task UpdateHealthyDataDb(HealthyDataDbContext ctxData, IEnumerable<string> dataMigrations)
    {
        // Einmaliges Nachpflegen der Statistikwerte nach ImportStatMigration
        if (dataMigrations.Contains("20260308155605_ImportStatMigration"))
        {
            try
            {
                // Import rows are tracked so their recalculated statistics are saved; the exams
                // are loaded untracked with their send logs, since they are only counted.
                var csvImports = await ctxData.CsvImportSet.ToListAsync();
                var exams = await ctxData.ExamSet
                    .Include(e => e.SendLogs)
                    .AsNoTracking()
                    .ToListAsync();
                // Every counter is reset before recounting, so the result does not depend on
                // earlier values.
                foreach (var csvImport in csvImports)
                {
                    var batchExams = exams.Where(e => e.CsvImportID == csvImport.CsvImportID).ToList();
                    csvImport.ExamsStats.imported = batchExams.Count;
                    csvImport.ExamsStats.mailed = 0;
                    csvImport.ExamsStats.printed = 0;
                    csvImport.ExamsStats.returned = 0;
                    csvImport.ExamsStats.mailedLater = 0;
                    csvImport.ExamsStats.printedLater = 0;
                    foreach (var exam in batchExams)
                    {
                        // Logs are ordered by send time, with missing times treated as earliest
                        // and the log ID as tie-breaker, so the first log is the initial send.
                        var orderedLogs = exam.SendLogs.OrderBy(l => l.SendDateTime ?? DateTime.MinValue).ThenBy(l => l.SendLogID).ToList();
                        var firstLog = orderedLogs.FirstOrDefault();
                        if (firstLog != null)
                        {
                            // Example: an exam whose logs are Mailed then Printed adds 1 to mailed
                            // and 1 to printedLater. A first log of ReturnedMail counts as both
                            // mailed and returned.
                            if (firstLog.SendState is SendStates.ReturnedMail or SendStates.Mailed)
                                csvImport.ExamsStats.mailed++;
                            if (firstLog.SendState is SendStates.Printed)
                                csvImport.ExamsStats.printed++;
                            if (firstLog.SendState == SendStates.ReturnedMail)
                                csvImport.ExamsStats.returned++;
                        }
                        // Every log after the first counts toward the Later totals, so one exam
                        // can add several to mailedLater.
                        if (orderedLogs.Count > 1)
                        {
                            var otherLogs = orderedLogs.Skip(1);
                            csvImport.ExamsStats.mailedLater += otherLogs.Count(l => l.SendState is SendStates.ReturnedMail or SendStates.Mailed);
                            csvImport.ExamsStats.printedLater += otherLogs.Count(l => l.SendState is SendStates.Printed);
                        }
                    }
                }
                await ctxData.SaveChangesAsync();
                _logger.Log(MMLogLevel.Warning, $"Statistikwerte nach ImportStatMigration für vorhandene CsvImport-Datensätze nachgetragen");
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, $"Fehler bei der Anpassung der Statistikwerte nach ImportStatMigration", ex);
            }
        }

        // Einmalige Korrektur nach BounceOnPrintLogFixMigration: als Mail-Rückläufer vermerkte
        // Postversände werden wieder als gedruckt geführt.
        try
        {
            // Matched by the end of the name instead of the full ID, so the timestamp prefix does
            // not matter.
            if (dataMigrations.Any(m => m.EndsWith("_BounceOnPrintLogFixMigration", StringComparison.Ordinal)))
            {
                var (logCount, examCount) = await FixBouncesOnPrintLogsAsync(ctxData);
                // Nothing is logged when no log needed correcting.
                if (logCount > 0)
                    _logger.Log(MMLogLevel.Warning, $"Fälschlich als Mail-Rückläufer vermerkte Postversände nach BounceOnPrintLogFixMigration korrigiert: {logCount} Versandprotokoll(e) wieder auf 'gedruckt' gesetzt, davon {examCount} Benachrichtigung(en) aus der Druckwarteschlange genommen");
            }
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, "Fehler bei der Korrektur der Versandprotokolle nach BounceOnPrintLogFixMigration", ex);
        }
    }

    /// <summary>
    /// Korrektur nach BounceOnPrintLogFixMigration: Jedes Versandprotokoll mit Status
    /// ReturnedMail und Empfänger ohne @ wird auf Printed gesetzt. Ist ein solches
    /// Protokoll das jüngste einer Benachrichtigung, erhält auch diese den Status
    /// Printed.
    /// </summary>
    internal static async Task<(int LogCount, int ExamCount)> FixBouncesOnPrintLogsAsync(HealthyDataDbContext ctxData)
    {
        // A recipient without "@" (or none at all) is taken as a postal address, so ReturnedMail
        // there is read as a printed bounce info.
        var wrongLogs = await ctxData.SendLogSet
            .Where(l => l.SendState == SendStates.ReturnedMail && (l.Recipient == null || !l.Recipient.Contains("@")))
            .ToListAsync();
        // With nothing to correct, it returns (0, 0) without saving.
        if (wrongLogs.Count == 0)
            return (0, 0);

        // The logs are tracked, so this change is written by the single SaveChangesAsync below,
        // together with the exam changes.
        foreach (var log in wrongLogs)
            log.SendState = SendStates.Printed;
        var correctedIds = wrongLogs.Select(l => l.SendLogID).ToHashSet();
        // Logs without an exam change only themselves. Distinct loads each exam once, even when
        // several of its logs were corrected.
        var examIds = wrongLogs.Where(l => l.ExamID != null).Select(l => l.ExamID!.Value).Distinct().ToList();
        // Only exams still marked ReturnedMail are candidates; all others keep their state.
        var exams = await ctxData.ExamSet.Include(e => e.SendLogs)
            .Where(e => examIds.Contains(e.ExamID) && e.SendState == SendStates.ReturnedMail)
            .ToListAsync();
        int examCount = 0;
        foreach (var exam in exams)
        {
            // The exam changes only if its newest log was corrected; an exam whose last entry is a
            // later real mail failure keeps ReturnedMail.
            var latestLog = exam.SendLogs.OrderByDescending(l => l.SendDateTime ?? DateTime.MinValue).ThenByDescending(l => l.SendLogID).FirstOrDefault();
            // Example: an exam with a corrected postal log on day 1 and a failed mail log on day 2
            // has the day-2 log as its newest. It therefore stays ReturnedMail and is not counted.
            if (latestLog != null && correctedIds.Contains(latestLog.SendLogID))
            {
                exam.SendState = SendStates.Printed;
                examCount++;
            }
        }
        await ctxData.SaveChangesAsync();
        // LogCount is the number of corrected logs; ExamCount counts only the exams whose state
        // changed.
        return (wrongLogs.Count, examCount);
    }

    // Einmalige Zusammenfassung der Versandprotokolle nach AddSendLogCounts
    private async Task UpdateDoctorsDataDb(DoctorsDataDbContext ctxData, IEnumerable<string> dataMigrations)
    {
        try
        {
            // Runs on the start that applied AddSendLogCounts. The counts are logged, and errors
            // are logged without being rethrown.
            if (dataMigrations.Any(m => m.EndsWith("_AddSendLogCounts", StringComparison.Ordinal)))
            {
                var (groups, removed) = await ConsolidateSendLogsAsync(ctxData);
                _logger.Log(MMLogLevel.Warning, $"Versandprotokolle zusammengefasst: {groups} Versanddurchgänge, {removed} redundante Einträge entfernt");
            }
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, "Fehler beim Zusammenfassen der Versandprotokolle nach AddSendLogCounts", ex);
        }
    }

    /// <summary>
    /// Fasst die Versandprotokolle jedes Arztes zu Versanddurchgängen zusammen (je Import, Empfänger,
    /// Alias und Kanal); die redundanten Einträge werden entfernt, der verbleibende erhält die
    /// Mail- und Exam-Zählungen.
    /// </summary>
    private static async Task<(int Groups, int Removed)> ConsolidateSendLogsAsync(DoctorsDataDbContext ctxData)
    {
        // Loads every doctor with all send logs and exams into memory, then saves once at the end.
        var doctors = await ctxData.DoctorSet.Include(d => d.SendLogs).Include(d => d.Exams).ToListAsync();
        int groups = 0, removed = 0;
        foreach (var doctor in doctors)
        {
            foreach (var cluster in Doctors.SendLogConsolidator.BuildClusters(doctor.SendLogs))
            {
                groups++;
                Doctors.SendLogConsolidator.ApplyMerge(cluster);
                // The surviving log receives the number of this doctor's exams that come from the
                // same CSV import as that log.
                Doctors.SendLogConsolidator.ApplyExamCounts(cluster.Survivor, doctor.Exams.Count(e => e.CsvImportID == cluster.Survivor.CsvImportID));
                // The obsolete entries are removed only after their data has been merged into the
                // survivor.
                ctxData.SendLogSet.RemoveRange(cluster.Obsolete);
                removed += cluster.Obsolete.Count;
            }
        }
        await ctxData.SaveChangesAsync();
        return (groups, removed);
    }

    /// <summary>
    /// Returns the names of the migrations it just applied, or an empty array when the database was
    /// already current; callers use these names to trigger one-off corrections. A failed migration
    /// is logged, then rethrown wrapped with the database name.
    /// </summary>
    public async Task<IEnumerable<string>> CheckMigration(DbContext ctx)
    {
        // Builds the log prefix from the context type; ConfigDbContext, for example, becomes
        // "ConfigDb".
        string dbName = ctx.GetType().Name.Replace("Context", "");
        var pendingMigrations = await ctx.Database.GetPendingMigrationsAsync();
        var pendingMigrationsList = pendingMigrations.ToList();
        // The pending list is captured before migrating, because afterwards it would be empty and
        // the caller could not tell which migrations ran.
        if (pendingMigrationsList.Count > 0)
        {
            _logger.Log(MMLogLevel.Warning, $"[{dbName}] {pendingMigrationsList.Count} ausstehende Datenbankmigration(en) werden angewendet: {string.Join(", ", pendingMigrationsList)}");
            try
            {
                await ctx.Database.MigrateAsync();
                _logger.Log(MMLogLevel.Warning, $"[{dbName}] Datenbankmigrationen erfolgreich angewendet");
                return pendingMigrationsList;
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, $"[{dbName}] Fehler beim Migrieren der Datenbank", ex);
                throw new Exception($"[{dbName}] Die Datenbank konnte nicht auf den aktuellen Stand migriert werden", ex);
            }
        }
        return Array.Empty<string>();
    }

    /// <summary>
    /// Turns stored cid image references in a mail body into inline data URLs for editing. A null
    /// or empty body is returned as is, and an image whose cid has no stored content for this
    /// module keeps its original tag.
    /// </summary>
    public async Task<string?> LoadMailBodyWithBase64Images(ProgramModule settingsType, string? body)
    {
        if (string.IsNullOrEmpty(body))
            return body;

        // Captures the cid value of src attributes in either quote style; for example, <img
        // src="cid:abc"> yields the cid abc.
        var regex = new Regex("<img[^>]+src=[\"']cid:(?<cid>[^\"'>]+)[\"'][^>]*>", RegexOptions.IgnoreCase);

        // Created here and disposed in finally after the replacement, because the match evaluator
        // queries it once for each image.
        var ctxCfg = new ConfigDbContext();
        try
        {
            return await Task.Run(() =>
            {
                return regex.Replace(body, match =>
                {
                    string cid = match.Groups["cid"].Value;
                    // The lookup uses both the cid and the module, so content stored for another
                    // module is not used.
                    var mailContent = ctxCfg.MailContentSet.FirstOrDefault(mc => mc.ContentId == cid && mc.ContentType == settingsType);
                    if (mailContent?.Content is null)
                        return match.Value;

                    string base64 = Convert.ToBase64String(mailContent.Content);
                    // Falls back to image/png when no MIME type was stored.
                    string mimeType = mailContent.ContentMimeType ?? "image/png";
                    string newSrc = $"src=\"data:{mimeType};base64,{base64}\"";

                    // cid-Attribut merken, damit die Bilder beim Speichern der Einstellungen
                    // den zuvor hinterlegten Datenbank-Bildern zugeordnet werden können
                    string tag = match.Value;
                    // An existing data-cid is overwritten with the current cid; otherwise the
                    // attribute is inserted just before the tag's closing '>'.
                    if (tag.Contains("data-cid="))
                        tag = Regex.Replace(tag, "data-cid=[\"'][^\"']*[\"']", $"data-cid=\"{cid}\"");
                    else
                        tag = tag.Insert(tag.LastIndexOf('>'), $" data-cid=\"{cid}\"");

                    // Only the src value is swapped; all other attributes stay.
                    return Regex.Replace(tag, "src=[\"'][^\"']+[\"']", newSrc);
                });
            });
        }
        finally
        {
            if (ctxCfg is not null)
                await ctxCfg.DisposeAsync();
        }
    }

    /// <summary>
    /// Stores the whole settings graph and replaces the previous one. If another save changed the
    /// revision in the meantime, it returns a conflict result instead of saving, unless overwrite
    /// is set. It throws when the database save fails.
    /// </summary>
    public async Task<SettingsSaveResult> SaveSettings(Settings settings, IAppState appState, bool overwrite = false)
    {
        // Only for this app state type are the database folder and the four static database paths
        // taken from the new settings. This happens before the lock is taken, so every context
        // created afterwards opens files in the chosen folder.
        if (appState.GetType().FullName == "ObbeVia.Win.Services.AppState")
        {
            appState.DatabaseFolder = settings.DatabaseSettings.DatabaseFolder;
            ConfigDbContext.DatabasePath = Path.Combine(settings.DatabaseSettings.DatabaseFolder, "ObbeVia.config.db");
            HealthyDataDbContext.DatabasePath = Path.Combine(settings.DatabaseSettings.DatabaseFolder, "ObbeVia.healthy.db");
            DoctorsDataDbContext.DatabasePath = Path.Combine(settings.DatabaseSettings.DatabaseFolder, "ObbeVia.doctors.db");
            AbnormalDataDbContext.DatabasePath = Path.Combine(settings.DatabaseSettings.DatabaseFolder, "ObbeVia.abnormal.db");
        }
        // Everything from here up to the return runs under the lock, including the telemetry call.
        await _saveLock.WaitAsync();
        try
        {
            using var ctx = new ConfigDbContext();
            // A missing database file is created by running the migrations; an existing file is
            // not migrated here.
            if (!File.Exists(ConfigDbContext.DatabasePath))
                await ctx.Database.MigrateAsync();
            using (var ctxData = new HealthyDataDbContext())
            {
                if (!File.Exists(HealthyDataDbContext.DatabasePath))
                    await ctxData.Database.MigrateAsync();
            }

            // Optimistic Concurrency: nur speichern, wenn die Einstellungen in der Zwischenzeit
            // nicht geändert wurden
            var current = await ctx.SettingsSet.Select(s => new { s.Revision, s.LastModifiedUtc, s.LastModifiedBy }).FirstOrDefaultAsync();
            // A client revision of 0 (for example, a first save) or a missing stored row skips the
            // check. Example: client revision 4 against server revision 5 returns Conflicted with
            // the server's revision, time and author.
            if (!overwrite && settings.Revision > 0 && current != null && current.Revision != settings.Revision)
            {
                _logger.Log(MMLogLevel.Warning, $"Einstellungen nicht gespeichert: Sie wurden zwischenzeitlich geändert (Client-Revision {settings.Revision}, Server-Revision {current.Revision}, zuletzt gespeichert von {current.LastModifiedBy ?? "unbekannt"})");
                return SettingsSaveResult.Conflicted(current.Revision, current.LastModifiedUtc, current.LastModifiedBy);
            }
            // The new revision is one above the stored one, so 5 becomes 6; with nothing stored it
            // becomes 1.
            settings.Revision = (current?.Revision ?? 0) + 1;
            settings.LastModifiedUtc = DateTime.UtcNow;
            if (string.IsNullOrWhiteSpace(settings.LastModifiedBy))
                settings.LastModifiedBy = Environment.MachineName;

            // The in-memory state points to the new settings before the database save, and it
            // stays set even if the save below throws.
            appState.Settings = settings;
            // Matches img tags whose src is a data URL and that have no data-cid text between <img
            // and that src. The groups type and data hold the MIME type and the base64 payload.
            var imgRegex = new Regex(
            @"<img(?=[^>]*src=[""']data:(?<type>[^;]+);base64,(?<data>[^""]+)[""'])((?!data-cid)[^>])*src=[""']data:(?<type2>[^;]+);base64,(?<data2>[^""]+)[""'][^>]*>",
            RegexOptions.IgnoreCase);

            // Each matched image becomes a new MailContent entry on the mailing, with a fresh
            // GUID-based content ID and a fixed local suffix, and its src is rewritten to cid:.
            // Invalid base64 throws a FormatException that leaves SaveSettings.
            string ReplaceDataUrlWithCid(MailingSettings mailing, string body)
            {
                return imgRegex.Replace(body, match =>
                {
                    string imgType = match.Groups["type"].Value;
                    string imgBase64 = match.Groups["data"].Value;
                    var imgBytes = Convert.FromBase64String(imgBase64);
                    var contentId = Guid.NewGuid().ToString() + "@dorrotra.local";
                    mailing.Images.Add(new()
                    {
                        ContentId = contentId,
                        ContentType = mailing.SettingsType,
                        ContentMimeType = imgType,
                        Content = imgBytes
                    });
                    return Regex.Replace(match.Value, "src=[\"'][^\"']+[\"']", $"src=\"cid:{contentId}\"");
                });
            }

            // Base64-Datenblöcke in der E-Mail-Vorlage (MailContent) pflegen
            // Das alte 'data:image...' Zeug geht in ein CID rein, von da an wird im HTML nur noch mit CID gearbeitet
            foreach (var mailing in settings.MailingSettingsList)
            {
                // Null entries in the list are skipped.
                if (mailing is null)
                    continue;
                if (mailing.Body != null)
                    mailing.Body = ReplaceDataUrlWithCid(mailing, mailing.Body);
                // Both body texts add their images to the same Images list of the mailing.
                if (!string.IsNullOrEmpty(mailing.MultipleMailsBody))
                    mailing.MultipleMailsBody = ReplaceDataUrlWithCid(mailing, mailing.MultipleMailsBody);
                // The images are queued for insertion on the config context. The first
                // SaveChangesAsync after this point writes them, and that save runs inside the
                // transaction.
                if (mailing.Images is { Count: > 0 })
                    await ctx.MailContentSet.AddRangeAsync(mailing.Images);
            }

            // Vorherige Einstellungen entfernen
            await using var transaction = await ctx.Database.BeginTransactionAsync();
            // Removal and insertion share one transaction, so a failed save ends with a rollback
            // when the uncommitted transaction is disposed, and the previous settings stay in
            // place.
            var oldSettings = ctx.SettingsSet.ToList();
            if (oldSettings.Count > 0)
            {
                // The module lists hang on the settings row with Restrict, so they are deleted first.
                await ctx.Set<ServerCertificateException>().ExecuteDeleteAsync();
                // ExecuteDeleteAsync runs directly in the database and bypasses the change
                // tracker. It deletes every row in each of these tables, not just the rows linked
                // to the old settings.
                await ctx.Set<ImapSettings>().ExecuteDeleteAsync();
                await ctx.Set<SmtpSettings>().ExecuteDeleteAsync();
                await ctx.Set<MailingSettings>().ExecuteDeleteAsync();
                await ctx.Set<DocumentSettings>().ExecuteDeleteAsync();
                ctx.SettingsSet.RemoveRange(oldSettings);
                await ctx.SaveChangesAsync();
            }

            // Neue Einstellungen speichern
            ctx.SettingsSet.Add(settings);

            // Dokumentvorlagen in DocumentTemplateSet pflegen
            foreach (var doc in settings.DocumentSettingsList)
            {
                if (doc is null)
                    continue;
                // Each module keeps its main template under the name default and its list template
                // under the name listpdf.
                UpsertDocumentTemplate(ctx, doc.SettingsType, "default", doc.Template);
                UpsertDocumentTemplate(ctx, doc.SettingsType, "listpdf", doc.ListTemplate);
            }
            try
            {
                // This save inserts the settings graph and the templates; the transaction is
                // committed only after it succeeds.
                await ctx.SaveChangesAsync();
                await transaction.CommitAsync();
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, $"Fehler beim Speichern der Einstellungen: {ex.Message}", ex);
                // The original exception is kept as the inner exception, and the lock is still
                // released by the finally block.
                throw new Exception("Fehler beim Speichern der Einstellungen", ex);
            }
            // Runs only after a successful save, still holding the lock. The settings are stored, so
            // an unreachable vendor API is only logged.
            try
            {
                await new ApiManager(_logger, appState).SubmitTelemetryMailAsync(settings.DatabaseSettings.PracticeMailAddress, settings.DatabaseSettings.ScreeningSystem);
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Warning, "Praxis-E-Mail konnte nicht übermittelt werden: " + ex.Message);
            }
            return SettingsSaveResult.Ok(settings);
        }
        finally
        {
            _saveLock.Release();
        }
    }

    /// <summary>
    /// Returns the newest template bytes for the module and name, ordered by UpdatedAt, or null
    /// when none exists. It opens its own short-lived context.
    /// </summary>
    public byte[]? GetDocumentTemplate(ProgramModule type, string documentName = "default")
    {
        using (var ctxCfg = new ConfigDbContext())
        {
            return ctxCfg.DocumentTemplateSet
                .Where(x => x.DocumentType == type && x.DocumentName == documentName)
                .OrderByDescending(x => x.UpdatedAt)
                .Select(x => x.Template)
                .FirstOrDefault();
        }
    }

    /// <summary>
    /// A null template changes nothing. An existing row gets the new bytes and a local-time
    /// UpdatedAt; otherwise a new row is added, and UpdatedAt is not set here. Nothing is saved;
    /// the caller's SaveChangesAsync writes the change.
    /// </summary>
    private static void UpsertDocumentTemplate(ConfigDbContext ctxCfg, ProgramModule type, string documentName, byte[]? template)
    {
        if (template is null)
            return;
        // The query goes to the database, so a row added earlier on this context but not yet saved
        // is not found.
        var existing = ctxCfg.DocumentTemplateSet.FirstOrDefault(t => t.DocumentType == type && t.DocumentName == documentName);
        if (existing != null)
        {
            existing.Template = template;
            existing.UpdatedAt = DateTime.Now;
        }
        else
        {
            ctxCfg.DocumentTemplateSet.Add(new DocumentTemplate
            {
                DocumentType = type,
                DocumentName = documentName,
                Template = template
            });
        }
    }
}
