using ObbeVia.BO;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Microsoft.EntityFrameworkCore;
using Rebex.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace ObbeVia.BL
{
    /// <summary>
    /// Settings service for the server: health and path checks, IMAP/SMTP tests, migrations with
    /// data backfill, and the conversion of mail images between inline data URIs and cid references
    /// stored in the config database.
    /// </summary>
    public class SettingsManager
    {
        #region Props and Ctor
        private readonly ILogService _logger;
        private readonly IAppState _appState;
        /// <summary>
        /// Static, so it is set once when the type is first used and shared by all instances;
        /// uptime is measured from that moment, not from when the process started.
        /// </summary>
        private static readonly DateTime _serverStartTime = DateTime.Now; // Server start time for uptime calculation

        public SettingsManager(ILogService logger, IAppState appState)
        {
            _logger = logger;
            _appState = appState;
        }
        #endregion




        #region Checks: Overlay Healtcheck, PathCheck, ConnectionChecks (IMAP / SMTP), Administration Password check

        /// <summary>
        /// Führt einen Health-Check für den Server durch
        /// </summary>
        /// <param name="databaseFilePath">Pfad zur Datenbank-Datei</param>
        /// <returns>Health-Check-Ergebnis als BO</returns>
        public HealthCheckResult PerformHealthCheck(string databaseFilePath)
        {
            try
            {
                // Prüfe ob der Server konfiguriert ist
                if (string.IsNullOrEmpty(databaseFilePath))
                {
                    // Without a configured folder the check returns before touching the file
                    // system, so DatabaseAccessible is always false here.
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

                // Prüfe ob Datenbank-Dateien existieren (config und data)
                bool dbAccessible = System.IO.File.Exists(System.IO.Path.Combine(databaseFilePath, "ObbeVia.config.db"))
                                   && System.IO.File.Exists(System.IO.Path.Combine(databaseFilePath, "ObbeVia.data.db"));

                // Hole Version (basierend auf Assembly Version)
                string version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown";

                // Prüfe Server-Status basierend auf dem Appstate.IsConnected-Flag
                if (_appState.IsConnected)
                {
                    // Healthy depends only on IsConnected; a missing database file still gives
                    // "healthy", with DatabaseAccessible set to false.
                    return new HealthCheckResult
                    {
                        Status = "healthy",
                        Version = version,
                        Uptime = (DateTime.Now - _serverStartTime).ToString(@"d\.hh\:mm\:ss"),
                        Timestamp = DateTime.Now,
                        DatabaseAccessible = dbAccessible
                    };
                }
                else
                {
                    // Server nicht erreichbar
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
                _logger.Log(MMLogLevel.Error, "Error performing health check", ex);
                return new HealthCheckResult
                {
                    Status = "unhealthy",
                    Error = "Fehler beim Health-Check: " + ex.Message,
                    Version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown",
                    Uptime = (DateTime.Now - _serverStartTime).ToString(@"d\.hh\:mm\:ss"),
                    Timestamp = DateTime.Now,
                    DatabaseAccessible = false
                };
            }
        }


        /// <summary>
        /// Prüft, ob das angegebene Dateisystem-Item (Datei oder Ordner) existiert
        /// </summary>
        /// <param name="path">Der zu prüfende Pfad</param>
        /// <returns>True wenn die Datei- bzw. Pfad existiert</returns>
        public static Task<bool> FileExists(string path)
        {
            //async & await not working --> Task.Run()
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    return Task.FromResult(false);
                }

                // Only the existence check runs on the thread pool; an empty or whitespace path
                // returns false without scheduling any work. File.Exists returns false for
                // folders.
                return Task.Run(() =>
                {
                    return System.IO.File.Exists(path);
                });
            }
            catch
            {
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Prüft, ob der angegebene Pfad auf dem Server schreibbar ist
        /// (führt einen asynchronen Systemzugriff durch, wird in UserInterface nur geringer Verzögerung wahrgenommen)
        /// </summary>
        /// <param name="path">Der zu prüfende Pfad</param>
        /// <returns>True wenn der Pfad lesbar und schreibbar ist</returns>
        public static async Task<bool> CheckWritablePath(string path)
        {
            // Unlike FileExists, this throws instead of returning false, and the messages are
            // shown to the user through the validator.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new Exception("Es wurde kein Pfad angegeben!");
            }
            if (!System.IO.Directory.Exists(path))
            {
                // The account name is included because a missing folder is often a share the
                // service account cannot see.
                throw new Exception("Der Pfad wurde nicht gefunden! Bitte prüfen Sie den Zugriff für den Benutzer " + WindowsIdentity.GetCurrent().Name + ".");
            }


            // Testdatei schreiben
            string testFile = System.IO.Path.Combine(path, $"__writetest_{Guid.NewGuid()}.tmp");
            // A GUID file name keeps concurrent checks on the same folder from colliding. If the
            // write fails, the exception reaches the caller, so this method never returns false.
            await System.IO.File.WriteAllTextAsync(testFile, "test");
            // If this delete throws, the test file stays behind in the folder.
            System.IO.File.Delete(testFile);

            return true;
        }

        /// <summary>
        /// Testet die IMAP-Verbindung mit den angegebenen Einstellungen
        ///  (synchron, wird in UserInterface mit Verzögerung wahrgenommen)
        /// </summary>
        public bool TestImapConnection(ImapSettings imapSettings)
        {

            try
            {
                // UseSsl selects implicit TLS only, so a port that expects STARTTLS fails the
                // test.
                Imap imap = new Imap();

                // Verbindung zum IMAP-Server herstellen
                imap.Connect(imapSettings.Host, imapSettings.Port, imapSettings.UseSsl ? SslMode.Implicit : SslMode.None);

                // Anmeldung am IMAP-Server
                imap.Login(imapSettings.Username, imapSettings.Password);

                // Verbindung trennen
                imap.Disconnect();

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Fehler bei der IMAP-Verbindung: " + e.Message);
            }
            // Every failure, including a bad host or bad credentials, is reported only as false.
            // The reason goes to the console only.
            return false;
        }

        /// <summary>
        /// Ruft die Liste der IMAP-Ordner ab
        /// </summary>
        /// <returns>Liste der verfügbaren IMAP-Ordnernamen</returns>
        public List<ImapFolders> GetImapFolders(ImapSettings imapSettings)
        {
            try
            {
                // Opens a separate connection for each call; the connection is not shared with
                // TestImapConnection.
                Imap imap = new Imap();

                // Verbindung zum IMAP-Server herstellen
                imap.Connect(imapSettings.Host, imapSettings.Port, imapSettings.UseSsl ? SslMode.Implicit : SslMode.None);

                // Anmeldung am IMAP-Server
                imap.Login(imapSettings.Username, imapSettings.Password);

                // Liste der Ordner abrufen
                var folders = imap
                    .GetFolderList("", ImapFolderListMode.All, true)
                    .Select((folder, index) => new ImapFolders
                    {
                        Id = index.ToString(),   // oder eine andere eindeutige Zeichenkette
                        Name = folder.Name,
                        specialUse = folder.SpecialUse.ToString()
                    })
                    .ToList();

                // Verbindung trennen
                imap.Disconnect();

                return folders;
            }
            catch (Exception ex)
            {
                // Fehlerbehandlung
                System.Console.WriteLine("Fehler beim Abrufen der IMAP-Ordner: " + ex.Message);
                // An empty list means either an error or no folders; the caller cannot tell which.
                return new List<ImapFolders>();
            }


        }

        /// <summary>
        /// Testet die SMTP-Verbindung mit den angegebenen Einstellungen
        /// synchron, wird in UserInterface mit Verzögerung wahrgenommen)
        /// </summary>
        public bool TestSmtpDelivery(SmtpSettings smtpSettings)
        {
            try
            {
                // This test sends a real mail, from the FromAddress to itself, so every successful
                // test leaves a message in that mailbox.
                Rebex.Net.Smtp smtp = new Rebex.Net.Smtp();

                // Verbindung zum SMTP-Server herstellen
                smtp.Connect(smtpSettings.Host, smtpSettings.Port, smtpSettings.UseSsl ? SslMode.Implicit : SslMode.None);

                // Anmeldung am SMTP-Server
                smtp.Login(smtpSettings.Username, smtpSettings.Password);


                Rebex.Mail.MailMessage message = new Rebex.Mail.MailMessage();
                message.From = smtpSettings.FromAddress; // Setzt den Absender auf die angegebene E-Mail-Adresse
                message.To = smtpSettings.FromAddress; // Setzt den Empfänger auf die angegebene E-Mail-Adresse
                message.Subject = "Testversand"; // Betreffzeile der Testmail
                message.BodyText = "Dies ist eine Testmail und die korrekte Verbindung von ObbeVia zum SMTP-Server zu testen.\r\n\r\nDiese Mail kann gelöscht werden.";

                smtp.Send(message); // Testmail versenden

                // Verbindung trennen
                smtp.Disconnect();

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Fehler bei der IMAP-Verbindung: " + e.Message);
            }
            return false;
        }


        #endregion




        #region LoadSettings Methods (LoadMailBodyWithBase64Images, LoadPasswordList)
        /// <summary>
        /// Migrations run before the read so that the query sees the current schema. The backfill
        /// steps only act in the run that applied their migration.
        /// </summary>
        public async Task<Settings> LoadSettings()
        {
            // Migrationsprüfung (und ggf. Aktualisierung)
            using (var ctxCfg = new ConfigDbContext())
            {
                var configMigrations = await CheckMigration(ctxCfg);
                await UpdateConfigDb(ctxCfg, configMigrations);

                // The data database is migrated inside the config context's using block, so both
                // are brought up to date before the settings are returned.
                using (var ctxData = new DataDbContext())
                {
                    var dataMigrations = await CheckMigration(ctxData);
                    await UpdateDataDb(ctxData, dataMigrations);

                }
                // Returns null when no settings row exists yet.
                return await ctxCfg.SettingsSet
                    .Include(s => s.MailingHealthySettings)
                    .Include(s => s.DocumentHealthySettings)
                    .FirstOrDefaultAsync();
            }
        }

        private async Task UpdateConfigDb(ConfigDbContext ctxCfg, IEnumerable<string> configMigrations)
        {
            try
            {
                // CheckMigration returns only migrations applied in this run, so these defaults
                // are written exactly once, right after this migration is applied.
                if (configMigrations.Contains("20260311151144_LicenseMigration"))
                {
                    var settings = await ctxCfg.SettingsSet.FirstOrDefaultAsync();
                    if (settings != null)
                    {
                        // DatabaseSettings is not loaded with Include here; whether it is
                        // populated depends on the model configuration.
                        settings.DatabaseSettings.ArchiveDays = 30;
                        settings.DatabaseSettings.RetentionDays = 180;

                        await ctxCfg.SaveChangesAsync();
                    }

                    // Logged even when no settings row exists and nothing was changed.
                    _logger.Log(MMLogLevel.Info, "Standardwerte für ArchiveDays (30) und RetentionDays (180) nach LicenseMigration angepasst");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged but not rethrown, so settings still load with the schema
                // already migrated.
                _logger.Log(MMLogLevel.Error, "Fehler bei der Anpassung der Standardwerte nach LicenseMigration", ex);
            }
        }

        private async Task UpdateDataDb(DataDbContext ctxData, IEnumerable<string> dataMigrations)
        {
            try
            {
                // One-time backfill of the import counters added by this migration. Any counters
                // already in place are overwritten with values recomputed from the send logs.
                if (dataMigrations.Contains("20260308155605_ImportStatMigration"))
                {
                    var csvImports = await ctxData.CsvImportSet.ToListAsync();
                    // The exams are read without tracking, because only the CsvImport rows are
                    // written back.
                    var exams = await ctxData.ExamSet.AsNoTracking().Include(e => e.SendLogs).ToListAsync();
                    foreach (var csvImport in csvImports)
                    {
                        var csvExams = exams.Where(e => e.CsvImportID == csvImport.CsvImportID).ToList();
                        csvImport.imported = csvExams.Count;
                        csvImport.mailed = 0;
                        csvImport.printed = 0;
                        csvImport.returned = 0;
                        csvImport.mailedLater = 0;
                        csvImport.printedLater = 0;

                        foreach (var csvExam in csvExams)
                        {
                            // A null SendDateTime sorts first, and SendLogID breaks ties, so the
                            // choice of the first log is deterministic.
                            var sendLogs = csvExam.SendLogs
                                .OrderBy(l => l.SendDateTime ?? DateTime.MinValue)
                                .ThenBy(l => l.SendLogID)
                                .ToList();

                            var first = sendLogs.FirstOrDefault();

                            if (first != null)
                            {
                                if (first.SendState == SendStates.EMailedSuccessful || first.SendState == SendStates.EMailedInsecure)
                                {
                                    csvImport.mailed += 1;
                                }

                                if (first.SendState == SendStates.PrintedSuccessful || first.SendState == SendStates.PrintedInsecure)
                                {
                                    csvImport.printed += 1;
                                }

                                // Returned counts only a first send that succeeded by email, while
                                // EMailedInsecure is counted as mailed but not as returned.
                                if (first.SendState == SendStates.EMailedSuccessful)
                                {
                                    csvImport.returned += 1;
                                }
                            }
                            if (sendLogs.Count > 1)
                            {
                                // Every log after the first counts as a later send. Example: logs
                                // printed, mailed, mailed give printed=1, mailedLater=2,
                                // printedLater=0.
                                var later = sendLogs.Skip(1);
                                csvImport.mailedLater += later.Count(l => l.SendState == SendStates.EMailedSuccessful || l.SendState == SendStates.EMailedInsecure);
                                csvImport.printedLater += later.Count(l => l.SendState == SendStates.PrintedSuccessful || l.SendState == SendStates.PrintedInsecure);
                            }
                        }
                    }

                    await ctxData.SaveChangesAsync();
                    _logger.Log(MMLogLevel.Info, "Statistikwerte nach ImportStatMigration für vorhandene CsvImport-Datensätze nachgetragen");
                }
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, "Fehler bei der Anpassung der Statistikwerte nach ImportStatMigration", ex);
            }
        }

        /// <summary>
        /// Returns the names of the migrations applied in this call, or an empty list if none were
        /// pending. A failed migration is rethrown so that loading stops.
        /// </summary>
        public async Task<IEnumerable<string>> CheckMigration(DbContext ctx)
        {
            // Prüfe auf ausstehende Migrationen und wende sie ggf. an
            var pendingMigrations = await ctx.Database.GetPendingMigrationsAsync();
            if (pendingMigrations.Any())
            {
                _logger.Log(MMLogLevel.Info, "Ausstehende Datenbankmigrationen werden angewendet");
                try
                {
                    await ctx.Database.MigrateAsync();
                    _logger.Log(MMLogLevel.Info, "Datenbankmigrationen erfolgreich angewendet");
                    return pendingMigrations;
                }
                catch (Exception ex)
                {
                    _logger.Log(MMLogLevel.Error, "Fehler beim Migrieren der Datenbank", ex);
                    throw new Exception("Die Datenbank konnte nicht auf den aktuellen Stand migriert werden", ex);
                }
            }
            return [];
        }



        /// <summary>
        /// Lädt den Mail-Body und ersetzt alle cid:-Verweise durch Base64-Datenresourcen aus Images
        /// </summary>
        /// <param name="settingsType">Typ der eingebetteten Bilder (MailContent.ContentType)</param>
        /// <param name="body">Mail-Body mit cid:-Verweisen</param>
        /// <returns>Mail-Body mit ersetzten cid:-Verweisen durch Base64-Datenresourcen</returns>
        public async Task<string> LoadMailBodyWithBase64Images(CsvImportType settingsType, string body)
        {
            if (string.IsNullOrEmpty(body))
            {
                return body;
            }
            // Regex: src="cid:..."-Attribut in <img-Tag erkennen
            Regex cidRegex = new Regex(@"<img[^>]+src=[""']cid:(?<cid>[^""'>]+)[""'][^>]*>", RegexOptions.IgnoreCase);

            // Neuer DbContext für Bild-Queue, direkt vor dem Task anlegen und nach await 
            // im finally-Block disposen, da DbContexts nicht threadsicher sind
            var ctxCfg = new ConfigDbContext();

            try
            {
                return await Task.Run(() =>
                {
                    // Each cid match runs its own synchronous query, so N images cause N database
                    // round trips.
                    return cidRegex.Replace(body, match =>
                    {
                        // CID aus dem src-Attribut extrahieren
                        string cid = match.Groups["cid"].Value;
                        // Bild-BO aus der Liste suchen anhand ContetType und ContentId
                        var mailContent = ctxCfg.MailContentSet.FirstOrDefault(mc => mc.ContentId == cid && (int)mc.ContentType == (int)settingsType);
                        // If the cid is unknown or has no content, the tag is left unchanged, so
                        // the body still contains a cid: reference.
                        if (mailContent?.Content == null)
                        {
                            // Bild nicht gefunden – Originaltag unverändert lassen
                            return match.Value;
                        }
                        // Base64-String generieren
                        string base64 = Convert.ToBase64String(mailContent.Content);
                        // MimeType aus BO (falls vorhanden), sonst png als Default
                        string mimeType = mailContent.ContentMimeType ?? "image/png";
                        // Base64-Data-URI erzeugen
                        string dataUri = $"src=\"data:{mimeType};base64,{base64}\"";
                        // CID als data-cid-Attribut einfügen (falls noch nicht vorhanden)
                        string tag = match.Value;
                        // The original cid is kept in data-cid. When saving, the extraction regex
                        // skips tags that carry data-cid, so these images are not stored a second
                        // time.
                        if (tag.Contains("data-cid="))
                        {
                            // data-cid ist schon vorhanden, Wert ersetzen
                            tag = Regex.Replace(tag, @"data-cid=[""'][^""']*[""']", "data-cid=\"" + cid + "\"");
                        }
                        else
                        {
                            // data-cid-Attribut vor dem schließenden > einfügen
                            tag = tag.Insert(tag.LastIndexOf('>'), " data-cid=\"" + cid + "\"");
                        }
                        // src="cid:..." durch Base64-Data-URI ersetzen
                        tag = Regex.Replace(tag, @"src=[""'][^""']+[""']", dataUri);
                        return tag;
                    });
                });
            }
            finally
            {
                // DbContext hat EOL, wenn Task beendet
                if (ctxCfg != null)
                {
                    await ctxCfg.DisposeAsync();
                }
            }
        }
        #endregion





        /// <summary>
        /// Speichern der Server-Konfiguration in den ConfigDb (Secondary Treats werden in DataDb gespeichert)
        /// </summary>
        /// <param name="settings">Aus WinHealthy übergebene BACKEND-Settings als BO für den Speichervorgang in DataDb</param>
        /// <param name="appState">Aus WinHealthy übergebener Appstate</param>
        /// <returns>True bei erfolgreichem Speichern</returns>
        public async Task<bool> SaveSettings(Settings settings, IAppState appState)
        {
            // The settings are assigned to appState before anything has been saved, so a failed
            // save still leaves the new settings in memory.
            appState.Settings = settings;
            // The type is compared by its full name as a string; renaming or moving that type
            // silently skips the path update.
            if (appState.GetType().FullName == "ObbeVia.Win.Services.AppState")
            {
                appState.DatabaseFolder = settings.DatabaseSettings.DatabaseFolder;
                // Both database paths are static, so every context created after this line, in any
                // caller, uses the new folder.
                ConfigDbContext.DatabasePath = System.IO.Path.Combine(settings.DatabaseSettings.DatabaseFolder, "ObbeVia.config.db");
                DataDbContext.DatabasePath = System.IO.Path.Combine(settings.DatabaseSettings.DatabaseFolder, "ObbeVia.data.db");
            }

            // ------------ Datenbankkontexte für Config- und Data-DB erstellen ------------
            using (var ctxCfg = new ConfigDbContext())
            {
                // Prüfen, ob Datenbank vorhanden, sonst Migrationen zur Erstellung anwenden (zur Sicherheit, normalerweise bereits angelegt)
                if (!System.IO.File.Exists(ConfigDbContext.DatabasePath))
                {
                    // MigrateAsync creates the file if it is missing; an existing database is not
                    // migrated here.
                    await ctxCfg.Database.MigrateAsync();
                }

                using (var ctxData = new DataDbContext())
                {
                    if (!System.IO.File.Exists(DataDbContext.DatabasePath))
                    {
                        await ctxData.Database.MigrateAsync();
                    }
                }

                // BILDER für den Mail-Body extrahieren:
                // Liste aller Base64-Bilder im Mail-Body → MailContent-Objekte (mit MimeType) → nach ctxCfg.MailContentSet.AddAsync()
                if (settings.MailingHealthySettings.Body != null)
                {
                    // The lookahead and the (?!data-cid) part reject tags that carry data-cid
                    // anywhere before src, which stops images restored from cid from being stored
                    // again.
                    Regex checkBackForEmbeddedImages = new Regex(@"<img(?=[^>]*src=[""']data:(?<type>[^;]+);base64,(?<data>[^""]+)[""'])((?!data-cid)[^>])*src=[""']data:(?<type2>[^;]+);base64,(?<data2>[^""]+)[""'][^>]*>", RegexOptions.IgnoreCase);

                    // Base64-Bilder extrahieren, cid-Refenzen auf DB anlegen und Referenz in Body ersetzen
                    settings.MailingHealthySettings.Body = checkBackForEmbeddedImages.Replace(settings.MailingHealthySettings.Body, match =>
                    {
                        string mimeType = match.Groups["type"].Value;      // z.B. "image/png"
                        string base64Data = match.Groups["data"].Value;
                        // Invalid base64 throws here, before anything has been saved, and the
                        // exception reaches the caller.
                        byte[] content = Convert.FromBase64String(base64Data);
                        // Eindeutige, richtig formatierte CID anhand einer GUID erstellen und verwenden!!!!!
                        string cid = Guid.NewGuid().ToString() + "@dorrotra.local";
                        settings.MailingHealthySettings.Images.Add(new MailContent
                        {
                            ContentId = cid,                          // <-- Muss korrekt sein! (sented CID und im IMAP erkannte CID müssen übereinstimmen)
                            ContentType = CsvImportType.SettingsHealthyMail,
                            ContentMimeType = mimeType,                // beibehalten im DB
                            Content = content
                        });
                        // src-Attribut auf cid: setzen
                        return Regex.Replace(match.Value, @"src=[""'][^""']+[""']", "src=\"cid:" + cid + "\"");
                    });

                    // Images holds the existing images as well as the new ones; AddRange adds all
                    // of them.
                    if (settings.MailingHealthySettings.Images != null && settings.MailingHealthySettings.Images.Count > 0)
                    {
                        // Bilder in die ConfigDb speichern (Backend)
                        await ctxCfg.MailContentSet.AddRangeAsync(settings.MailingHealthySettings.Images);
                    }
                }

                // ------------ Bestehende Einstellungen löschen und neue hinzufügen ----------------
                using var transaction = await ctxCfg.Database.BeginTransactionAsync();
                var existingSettings = ctxCfg.SettingsSet.ToList();
                // The old rows are deleted and saved before the new row is added. If the later
                // save fails, the transaction is rolled back and the old rows remain.
                if (existingSettings.Count > 0)
                {
                    ctxCfg.SettingsSet.RemoveRange(existingSettings);
                    await ctxCfg.SaveChangesAsync();
                }

                // The sub-settings are added through navigation properties, so they are saved
                // together with this row.
                ctxCfg.SettingsSet.Add(settings); // andere Sub-Settings werden durch CFG-Navigation-Property-Backreference automatisch mit hinzugefügt im Backend




                // -----------------  Healthy-Dokumentvorlage übernehmen ------------------------------
                if (settings.DocumentHealthySettings.Template != null)
                {
                    // Only the template for SettingsHealthyMail is updated here. A null template
                    // leaves the stored one unchanged.
                    var docTemplate = ctxCfg.DocumentTemplateSet.FirstOrDefault(t => t.DocumentType == CsvImportType.SettingsHealthyMail);

                    if (docTemplate != null)
                    {
                        docTemplate.Template = settings.DocumentHealthySettings.Template;
                    }
                    else
                    {
                        var newTemplate = new DocumentTemplate {
                            DocumentType = CsvImportType.SettingsHealthyMail, 
                            Template = settings.DocumentHealthySettings.Template};
                        ctxCfg.DocumentTemplateSet.Add(newTemplate);
                    }
                }

                // ------------ Änderungen speichern  (einmalig, sonst nur Fehlermeldung im Backend weil Exception naheliegend)  ----------------
                try
                {
                    // This single save writes the settings, images and template together.
                    await ctxCfg.SaveChangesAsync();
                    await transaction.CommitAsync();
                }
                catch (Exception ex)
                {
                    _logger.Log(MMLogLevel.Error, "Fehler beim Speichern der Einstellungen: " + ex.Message, ex);
                    throw new Exception("Fehler beim Speichern der Einstellungen", ex);
                }

                //Telemetriedaten an die API senden (Praxis-Mailadresse und Screening-System)
                var apiManager = new ApiManager(_logger, appState);
                // Runs only after a successful save. If this call throws, the settings are already
                // saved but false is never returned; the caller gets the exception.
                await apiManager.SubmitTelemetryMailAsync(settings.DatabaseSettings.PracticeMailAddress, settings.DatabaseSettings.ScreeningSystem);
            }
            return true;
        }

        /// <summary>
        /// Holt das aktuelle Dokumentvorlagen-Template für den gewünschten Typ
        /// </summary>
        /// <param name="type">Vorlagentyp (z.B. SettingsHealthyMail) für Korrespondenztyp = Email</param>
        /// <returns>Das aktuelle Template als Byte-Array</returns>
        public byte[] GetDocumentTemplate(CsvImportType type)
        {
            using (var ctxCfg = new ConfigDbContext())
            {
                // Returns the most recent template by UpdatedAt, or null if none exists for this
                // type.
                return ctxCfg.DocumentTemplateSet
                    .Where(x => x.DocumentType == type)
                    .OrderByDescending(x => x.UpdatedAt)
                    .Select(x => x.Template)
                    .FirstOrDefault();
            }
        }
    }
}
