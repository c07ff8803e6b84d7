/*
 * Builds a support export from the end of the application log: it reads a bounded window from the
 * file's tail, keeps lines whose own or inherited timestamp falls within the requested days, drops
 * the oldest lines until the size limit holds, and masks mail addresses line by line. Addresses
 * found in the settings are collected once into a case-insensitive set and passed to every masking
 * call, so practice-owned addresses stay readable. A second text block summarises application,
 * log, database, health-check and per-module mail configuration. That block masks addresses the
 * same way and reports passwords only as set or not set.
 */
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using ObbeVia.BO;
using ObbeVia.Interfaces;

namespace ObbeVia.BL.Common;

/// <summary>
/// Liest die ObbeVia-Logdatei aus, anonymisiert sie (E-Mail-Adressen werden maskiert) und ergänzt
/// anonymisierte Diagnose-Informationen über die Konfiguration. Das Ergebnis ist für einen Support-Download
/// gedacht und enthält keine Zugangsdaten.
/// </summary>
public class LogExportManager
{
    // Zeichen, an denen Lokal- und Domain-Teil einer Adresse in weitere Bestandteile
    // zerfallen, die für sich noch personenbezogen sein können.
    private static readonly char[] SegmentSeparators = { '.', '_', '-', '+' };

    // Findet E-Mail-Adressen in einer Logzeile.
    private static readonly Regex MailRegex = new(
        @"[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    // Freemail-Anbieter, deren Domain keinen Rückschluss auf eine Person zulässt und daher im Klartext bleibt.
    private static readonly HashSet<string> PublicDomains = new(StringComparer.OrdinalIgnoreCase)
    {
        "web.de", "gmx.de", "gmx.net", "gmx.at", "gmx.ch", "gmx.com",
        "outlook.de", "outlook.com", "hotmail.de", "hotmail.com", "live.de", "live.com",
        "gmail.com", "googlemail.com", "yahoo.de", "yahoo.com", "aol.com",
        "t-online.de", "freenet.de", "arcor.de", "1und1.de", "online.de",
        "icloud.com", "me.com", "mac.com", "mail.de", "posteo.de", "mailbox.org",
        "gmx-topmail.de", "vodafone.de", "kabelmail.de", "unitybox.de", "ewetel.net"
    };

    // Domain-Endungen, die im Klartext bleiben: KIM-Fachdienste und deren Testumgebung.
    private static readonly string[] PublicDomainSuffixes =
    {
        ".kim.telematik",
        ".telematik-test"
    };

    // Standardzeitraum in Tagen und Obergrenze für die Exportgröße.
    public const int DefaultDays = 14;
    /// <summary>
    /// Also sizes the read window: ReadTail reads four times this value, at least 1 MB and at most
    /// MaxReadWindow, so 5 MB gives a 20 MB window.
    /// </summary>
    public const long DefaultMaxBytes = 5L * 1024 * 1024; // 5 MB

    // Obere Schranke für das einzulesende Dateifenster, damit eine sehr große Logdatei den Arbeitsspeicher nicht belastet.
    private const long MaxReadWindow = 20L * 1024 * 1024;

    /// <summary>
    /// The logger supplies the log file path and minimum level; the app state supplies settings,
    /// connection state, server name and database folder.
    /// </summary>
    private readonly ILogService _logger;
    private readonly IAppState _appState;

    public LogExportManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }

    /// <summary>
    /// Days below 1 count as 1, and maxBytes limits both the read window and the exported text. The
    /// result is never null: any exception ends up in Error, and fields already filled stay as they
    /// are.
    /// </summary>
    public async Task<LogExportResult> GetAnonymizedLogAsync(int days = DefaultDays, long maxBytes = DefaultMaxBytes)
    {
        var result = new LogExportResult();
        var logPath = "";
        try
        {
            logPath = _logger.GetLogFilePath();
            result.LogFileName = Path.GetFileName(logPath);

            // Die Einstellungen bestimmen, welche Mailadressen praxiseigen sind und im Klartext bleiben.
            var settings = _appState.Settings;
            // Without settings in the app state they are loaded once here. If that fails, settings
            // stays null, so the keep set is empty, every address is masked, and the diagnostics
            // carry only a note instead of the configuration sections.
            if (settings is null)
            {
                try { settings = await new SettingsManager(_logger, _appState).LoadSettings(); }
                catch (Exception ex) { _logger.Log(MMLogLevel.Info, "Diagnose-Log: Einstellungen konnten nicht geladen werden, die Praxis-Adressen werden mit anonymisiert", ex); }
            }

            var keepAddresses = BuildKeepAddresses(settings);

            // A missing file sets Error but does not stop the method: LineCount stays 0 and the
            // diagnostics are still built.
            if (!File.Exists(logPath))
            {
                result.Error = $"Logdatei nicht gefunden: {logPath}";
            }
            else
            {
                // Jüngsten Ausschnitt einlesen; eine angeschnittene erste Zeile wird verworfen.
                var tailLines = ReadTail(logPath, maxBytes, out var windowTruncated);

                // Example: days = 14 keeps lines from the last 14 days; days = 0 or a negative
                // value gives a cutoff one day back.
                var cutoff = DateTime.Now.AddDays(-Math.Max(1, days));

                // Zeilen ohne Zeitstempel übernehmen den Zeitstempel des vorherigen Eintrags.
                var afterAge = new List<string>(tailLines.Count);
                // Starting at DateTime.MinValue means lines before the first timestamped line fall
                // below any cutoff and are dropped.
                var entryTime = DateTime.MinValue;
                foreach (var line in tailLines)
                {
                    // A continuation line, such as a stack trace line, keeps the time of the entry
                    // above it, so it stays or goes together with that entry.
                    if (TryParseTimestamp(line, out var t)) entryTime = t;
                    if (entryTime >= cutoff) afterAge.Add(line);
                }

                // Auf die jüngsten Zeilen kürzen, die unter der Ausgabeobergrenze bleiben.
                var totalBytes = 0L;
                // Each line counts as its character count plus two for the line break, so the
                // limit is measured in characters, not encoded bytes.
                foreach (var line in afterAge) totalBytes += line.Length + 2;
                var firstKept = 0;
                // The list is in file order, so trimming from the front drops the oldest lines and
                // keeps the newest. Example: three lines of 98 characters count 300; with maxBytes
                // 250 the first is dropped, leaving 200 and firstKept = 1.
                while (firstKept < afterAge.Count && totalBytes > maxBytes)
                {
                    totalBytes -= afterAge[firstKept].Length + 2;
                    firstKept++;
                }

                // The age filter alone never sets Truncated; only a window that skipped the file
                // start or trimming for size does.
                result.Truncated = windowTruncated || firstKept > 0;

                var sb = new StringBuilder();
                for (var i = firstKept; i < afterAge.Count; i++)
                {
                    if (TryParseTimestamp(afterAge[i], out var t))
                    {
                        // ??= sets the oldest time only from the first timestamped kept line,
                        // while the newest is overwritten until the last one. Both stay null if no
                        // kept line has a timestamp.
                        result.OldestEntry ??= t;
                        result.NewestEntry = t;
                    }
                    // Only lines that survive both filters are masked, so regex work is not spent
                    // on discarded lines.
                    sb.AppendLine(AnonymizeLine(afterAge[i], keepAddresses));
                    result.LineCount++;
                }

                result.LogContent = sb.ToString();
            }

            // Diagnose-Informationen werden auch dann angehängt, wenn die Logdatei nicht lesbar ist — gerade dann sind sie aussagekräftig.
            result.DiagnosticsContent = BuildDiagnostics(settings, logPath, keepAddresses, result, days);

            _logger.Log(MMLogLevel.Info, $"Anonymisiertes Diagnose-Log abgerufen ({result.LineCount} Zeilen, Zeitraum {days} Tage{(result.Truncated ? ", gekürzt" : "")})");
        }
        catch (Exception ex)
        {
            // This replaces any earlier Error, such as the missing-file message.
            result.Error = ex.Message;
            try { _logger.Log(MMLogLevel.Error, "Fehler beim Erstellen des anonymisierten Diagnose-Logs", ex); }
            catch { /* Ein Fehler beim Protokollieren darf das Ergebnis nicht verhindern. */ }
        }

        return result;
    }

    /// <summary>
    /// Maskiert alle Mailadressen in einer Logzeile; Adressen aus <paramref name="keepAddresses"/> bleiben erhalten.
    /// </summary>
    public static string AnonymizeLine(string line, HashSet<string> keepAddresses)
    {
        // Without an '@' no match is possible, so the regex is skipped; a null or empty line comes
        // back as it is.
        if (string.IsNullOrEmpty(line) || !line.Contains('@')) return line;
        // Each match goes to AnonymizeAddress separately, and the text between matches is left
        // untouched.
        return MailRegex.Replace(line, m => AnonymizeAddress(m.Value, keepAddresses));
    }

    /// <summary>
    /// Praxiseigene Adressen bleiben unverändert. Bei allen anderen wird der Lokalteil segmentweise maskiert,
    /// die Domain ebenfalls, sofern sie keine öffentliche Domain ist.
    /// </summary>
    public static string AnonymizeAddress(string address, HashSet<string> keepAddresses)
    {
        // The set compares case-insensitively, so an address in the log with different casing from
        // the settings still stays in clear text.
        if (keepAddresses.Contains(address)) return address;

        var at = address.LastIndexOf('@');
        // With no '@' (index -1), an empty local part or an empty domain, the input is returned
        // unchanged.
        if (at <= 0 || at >= address.Length - 1) return address;

        var localPart = address[..at];
        var domain = address[(at + 1)..];

        // Example: "info.desk@clinic-north.de" becomes "inxo.dexk@clxxxc-noxxh.de". The local part
        // is masked per segment and the domain, not being public, keeps only its top-level label.
        return MaskSegments(localPart) + "@" + (IsPublicDomain(domain) ? domain : MaskDomain(domain));
    }

    private static bool IsPublicDomain(string domain)
    {
        // A listed domain matches exactly, ignoring case. A suffix matches any domain ending in
        // it, and its leading dot means at least one label must come before it.
        if (PublicDomains.Contains(domain)) return true;

        foreach (var suffix in PublicDomainSuffixes)
            if (domain.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)) return true;

        return false;
    }

    /// <summary>
    /// Maskiert alle Domain-Segmente außer der Top-Level-Domain; eine Domain ohne Punkt wird ganz maskiert.
    /// </summary>
    private static string MaskDomain(string domain)
    {
        var parts = domain.Split('.');
        // A domain without a dot has no top-level label to keep, so it is masked as a whole.
        if (parts.Length == 1) return MaskSegments(parts[0]);

        // The last label is skipped, so "mail.example.org" keeps ".org" and masks "mail" and
        // "example".
        for (var i = 0; i < parts.Length - 1; i++) parts[i] = MaskSegments(parts[i]);
        return string.Join('.', parts);
    }

    /// <summary>
    /// Maskiert jedes Segment zwischen den <c>SegmentSeparators</c> einzeln; die Trennzeichen bleiben erhalten.
    /// </summary>
    private static string MaskSegments(string value)
    {
        var sb = new StringBuilder(value.Length);
        var start = 0;
        // The loop runs one step past the end so that i == value.Length flushes the last segment.
        // Consecutive separators yield empty segments, so "a..b" becomes "x..x".
        for (var i = 0; i <= value.Length; i++)
        {
            var isSep = i < value.Length && Array.IndexOf(SegmentSeparators, value[i]) >= 0;
            if (i == value.Length || isSep)
            {
                // Separators are copied through, and each masked segment has its original length,
                // so a masked value keeps its length and layout.
                sb.Append(MaskSegment(value.AsSpan(start, i - start)));
                if (isSep) sb.Append(value[i]);
                start = i + 1;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Example: "a" gives "x", "ab" gives "ax", "abc" gives "axc", "abcdef" gives "abxxxf". The
    /// length is always preserved.
    /// </summary>
    private static string MaskSegment(ReadOnlySpan<char> segment) => segment.Length switch
    {
        0 => string.Empty,
        1 => "x",
        2 => $"{segment[..1]}x",
        3 => $"{segment[..1]}x{segment[2]}",
        _ => $"{segment[..2]}{new string('x', segment.Length - 3)}{segment[^1]}"
    };

    /// <summary>
    /// Sammelt die in den Einstellungen hinterlegten praxiseigenen Mailadressen (Praxis-Adresse, Lizenz-Mailadresse,
    /// SMTP-Absender und -Benutzer, Antwortadressen, IMAP-Benutzer), die beim Export nicht maskiert werden.
    /// </summary>
    public static HashSet<string> BuildKeepAddresses(Settings? settings)
    {
        // The comparer here decides how AnonymizeAddress matches, so both sides ignore case.
        var keep = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (settings is null) return keep;

        // Null sub-settings and null lists are skipped, and a settings object without any address
        // gives an empty set.
        Add(settings.DatabaseSettings?.PracticeMailAddress);
        Add(settings.LicenseSettings?.Email);

        if (settings.SmtpSettingsList != null)
        {
            foreach (var smtp in settings.SmtpSettingsList)
            {
                Add(smtp.FromAddress);
                Add(smtp.Username);
            }
        }

        if (settings.MailingSettingsList != null)
        {
            foreach (var mailing in settings.MailingSettingsList)
                Add(mailing.ReplyToAddress);
        }

        if (settings.ImapSettingsList != null)
        {
            foreach (var imap in settings.ImapSettingsList)
                Add(imap.Username);
        }

        return keep;

        void Add(string? address)
        {
            // Only values containing '@' are added, trimmed; a user name without '@' is not kept.
            // Duplicates collapse, so the diagnostics count distinct addresses.
            if (!string.IsNullOrWhiteSpace(address) && address.Contains('@')) keep.Add(address.Trim());
        }
    }

    /// <summary>
    /// Liest das Ende der Logdatei, ohne eine große Datei vollständig in den Hauptspeicher zu laden.
    /// Das Fenster umfasst das Vierfache des Exportvolumens (mindestens 1 MB, höchstens <c>MaxReadWindow</c>).
    /// Beginnt es mitten in der Datei, wird die angeschnittene erste Zeile verworfen.
    /// </summary>
    private static List<string> ReadTail(string path, long maxBytes, out bool windowTruncated)
    {
        var lines = new List<string>();
        // FileShare.ReadWrite lets the file be opened while another handle still has it open for
        // writing.
        using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        // Example: maxBytes 100 KB gives max(400 KB, 1 MB) = 1 MB. For a 300 KB file the window is
        // the whole file, windowStart is 0 and nothing is cut.
        var window = Math.Min(stream.Length, Math.Min(MaxReadWindow, Math.Max(maxBytes * 4, 1024 * 1024)));
        var windowStart = stream.Length - window;
        windowTruncated = windowStart > 0;
        if (windowTruncated) stream.Seek(windowStart, SeekOrigin.Begin);

        // A byte order mark can only be at the file start, so detection is on only when reading
        // from there. A seek that lands inside a multi-byte character only spoils the first line,
        // which is dropped.
        using var reader = new StreamReader(stream, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false), detectEncodingFromByteOrderMarks: !windowTruncated);
        string? line;
        // The flag is cleared on the first line in every case, so at most one line is ever
        // skipped.
        var drop = true;
        while ((line = reader.ReadLine()) != null)
        {
            // Im gekappten Fenster ist die erste Zeile angeschnitten und wird verworfen.
            if (drop)
            {
                drop = false;
                if (windowTruncated) continue;
            }
            lines.Add(line);
        }
        return lines;
    }

    /// <summary>
    /// Erwartet das Format <c>[yyyy-MM-dd HH:mm:ss.fff]</c> am Zeilenanfang.
    /// </summary>
    public static bool TryParseTimestamp(string line, out DateTime timestamp)
    {
        timestamp = default;
        // The bracket at index 0, 23 characters of time, and the bracket at index 24 need at least
        // 25 characters. Any other layout is treated as a continuation line.
        if (line.Length < 25 || line[0] != '[' || line[24] != ']') return false;
        const string format = "yyyy-MM-dd HH:mm:ss.fff";
        // The exact invariant format rejects other layouts, so a line that merely starts with
        // brackets does not count as timestamped.
        return DateTime.TryParseExact(line.Substring(1, 23), format,
            CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp);
    }

    /// <summary>
    /// This builds plain text in fixed sections. Each failing part (file info, database files,
    /// health check) is caught on its own and reported as a line, so the rest of the report still
    /// appears.
    /// </summary>
    private string BuildDiagnostics(Settings? settings, string logPath, HashSet<string> keepAddresses, LogExportResult result, int days)
    {
        const string divider = "====================================";
        var sb = new StringBuilder();

        sb.AppendLine("ObbeVia - Diagnose-Informationen");
        sb.AppendLine(divider);
        sb.AppendLine($"{"Erstellt am",-28}{DateTime.Now:yyyy-MM-dd HH:mm:ss}");
        sb.AppendLine();

        sb.AppendLine("[Anwendung]");
        Line("Rolle", _appState.AppType);
        Line("Version", Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unbekannt");
        Line("Betriebssystem", Environment.OSVersion.VersionString);
        Line(".NET", Environment.Version.ToString());
        Line("Rechnername", Environment.MachineName);
        Line("Programmverzeichnis", AppContext.BaseDirectory);
        Line("Verbunden (IsConnected)", _appState.IsConnected);
        Line("Server-Hostname", string.IsNullOrEmpty(_appState.ServerHostname) ? "(nicht gesetzt)" : _appState.ServerHostname);
        sb.AppendLine();

        sb.AppendLine("[Log]");
        Line("Logdatei", logPath);
        Line("Log-Level", _logger.GetMinimumLogLevel());
        // FileInfo can throw for an invalid path, for example the empty path left when
        // GetLogFilePath fails.
        try
        {
            var info = new FileInfo(logPath);
            if (info.Exists)
            {
                Line("Gesamtgröße", $"{info.Length / 1024.0:0.0} KB");
                Line("Zuletzt geschrieben", $"{info.LastWriteTime:yyyy-MM-dd HH:mm:ss}");
            }
        }
        catch (Exception ex)
        {
            Line("Dateiinfo", $"nicht lesbar: {ex.Message}");
        }
        Line("Export-Zeitraum", $"{days} Tage");
        Line("Exportierte Zeilen", result.LineCount);
        Line("Gekürzt", result.Truncated ? "ja" : "nein");
        Line("Ältester Eintrag", result.OldestEntry?.ToString("yyyy-MM-dd HH:mm:ss") ?? "-");
        Line("Jüngster Eintrag", result.NewestEntry?.ToString("yyyy-MM-dd HH:mm:ss") ?? "-");
        // Only the number of kept addresses is reported, never the addresses themselves.
        Line("Nicht anonymisiert", $"{keepAddresses.Count} Praxis-Adresse(n)");
        sb.AppendLine();

        sb.AppendLine("[Datenbank]");
        Line("Datenbankordner", string.IsNullOrEmpty(_appState.DatabaseFolder) ? "(nicht gesetzt)" : _appState.DatabaseFolder);
        try
        {
            // Only files matching ObbeVia.*.db are listed, in name order so the output is
            // stable.
            if (!string.IsNullOrEmpty(_appState.DatabaseFolder) && Directory.Exists(_appState.DatabaseFolder))
            {
                foreach (var file in Directory.GetFiles(_appState.DatabaseFolder, "ObbeVia.*.db").OrderBy(f => f))
                {
                    var info = new FileInfo(file);
                    Line($"  {info.Name}", $"{info.Length / 1024.0:0.0} KB, geändert {info.LastWriteTime:yyyy-MM-dd HH:mm}");
                }
            }
        }
        catch (Exception ex)
        {
            Line("Datenbankdateien", $"nicht lesbar: {ex.Message}");
        }

        // Der Health-Check liefert den Datenbankstatus.
        try
        {
            // The health check runs even when the database folder is empty or missing, and its own
            // error is reported as a line.
            var health = new SettingsManager(_logger, _appState).PerformHealthCheck(_appState.DatabaseFolder);
            Line("Health-Check", health.Status);
            Line("  Laufzeit", health.Uptime);
            Line("  DB erreichbar", health.DatabaseAccessible ? "ja" : "nein");
            if (!string.IsNullOrEmpty(health.Error)) Line("  Fehler", health.Error);
        }
        catch (Exception ex)
        {
            Line("Health-Check", $"fehlgeschlagen: {ex.Message}");
        }
        sb.AppendLine();

        // Without settings the report ends here, and the module and KIM sections are left out.
        if (settings is null)
        {
            sb.AppendLine("[Einstellungen]");
            sb.AppendLine("Die Einstellungen konnten nicht geladen werden.");
            return sb.ToString();
        }

        sb.AppendLine("[Allgemein]");
        Line("Screening-System", settings.DatabaseSettings?.ScreeningSystem);
        Line("Startmodul", settings.DatabaseSettings?.StartModule);
        // Comparing with == true prints "nein" when the flag is false and also when
        // DatabaseSettings is null.
        Line("Nur lokal konfigurierbar", settings.DatabaseSettings?.LocalhostOnly == true ? "ja" : "nein");
        // A null value prints as empty text, leaving only the unit.
        Line("Archivierung nach", $"{settings.DatabaseSettings?.ArchiveDays} Tagen");
        Line("Löschung nach", $"{settings.DatabaseSettings?.RetentionDays} Tagen");
        Line("Telemetrie", settings.DatabaseSettings?.SendTelemetry == true ? "ja" : "nein");
        Line("Lizenz gültig bis", settings.LicenseSettings?.ValidUntil?.ToString("yyyy-MM-dd") ?? "-");
        Line("Lizenzen geladen", _appState.Licenses?.Length ?? 0);
        sb.AppendLine();

        // Modul-Einstellungen. Für jedes Modul wird die aktuelle Konfiguration ausgegeben; die Zuordnung erfolgt über SettingsType.
        foreach (var module in new[] { ProgramModule.Healthy, ProgramModule.Doctors })
        {
            var imap = settings.ImapSettingsList?.FirstOrDefault(s => s.SettingsType == module);
            var smtp = settings.SmtpSettingsList?.FirstOrDefault(s => s.SettingsType == module);
            var mailing = settings.MailingSettingsList?.FirstOrDefault(s => s.SettingsType == module);
            var documents = settings.DocumentSettingsList?.FirstOrDefault(s => s.SettingsType == module);

            sb.AppendLine($"[Modul {module}]");

            if (imap is not null)
            {
                Line("IMAP-Server", $"{imap.Host}:{imap.Port} ({imap.TlsMode})");
                // The user name goes through the same masking as log lines, so a kept practice
                // address appears in clear text. The password is only reported as present or
                // absent.
                Line("IMAP-Anmeldung", $"{imap.AuthMode}, Benutzer {Anon(imap.Username)}, Passwort {(string.IsNullOrEmpty(imap.Password) ? "nicht gesetzt" : "gesetzt")}");
                Line("Automatische Rückläufer-Prüfung", imap.CheckOnStart ? "ja" : "nein");
                // The OAuth success time is shown only for modes other than password login.
                if (imap.AuthMode != MailAuthMode.Password)
                    Line("IMAP-OAuth zuletzt ok", imap.OAuthLastSuccessUtc?.ToString("yyyy-MM-dd HH:mm") ?? "-");
            }

            if (smtp is not null)
            {
                Line("SMTP-Server", $"{smtp.Host}:{smtp.Port} ({smtp.TlsMode})");
                Line("SMTP-Anmeldung", $"{smtp.AuthMode}, Benutzer {Anon(smtp.Username)}, Passwort {(string.IsNullOrEmpty(smtp.Password) ? "nicht gesetzt" : "gesetzt")}");
                Line("Absenderadresse", Anon(smtp.FromAddress));
                Line("Ratelimit pro Stunde", smtp.RateLimitPerHour);
                Line("Zertifikatsausnahmen", smtp.CertificateExceptions?.Count ?? 0);
                if (smtp.AuthMode != MailAuthMode.Password)
                    Line("SMTP-OAuth zuletzt ok", smtp.OAuthLastSuccessUtc?.ToString("yyyy-MM-dd HH:mm") ?? "-");
            }

            if (mailing is not null)
            {
                Line("Antwortadresse", Anon(mailing.ReplyToAddress));
                Line("Absendername", mailing.FromName);
                Line("Versandart", mailing.MailSendingMode?.ToString() ?? "-");
                Line("Testmodus", mailing.TestMode ? $"ja, an {Anon(mailing.TestAddress)}" : "nein");
                Line("PDF anhängen", mailing.AttachPDF ? (mailing.ProtectPDF ? "ja, geschützt" : "ja") : "nein");
            }

            if (documents is not null)
            {
                Line("Ausgabeart", $"{documents.OutputType?.ToString() ?? "-"} / {documents.OutputMode}");
                Line("Ausgabeordner", documents.OutputFolder);
                Line("Vorlage hinterlegt", documents.Template != null ? "ja" : "nein");
                Line("Listenvorlage", documents.ListTemplate != null ? "ja" : "nein");
            }

            sb.AppendLine();
        }

        // KIM / LDAP Einstellungs-Sektion, wenn KIM-Einstellungen vorhanden sind.
        if (settings.KimSettings is { } kim)
        {
            sb.AppendLine("[KIM / LDAP]");
            Line("LDAP-Server", $"{kim.LdapServer}:{kim.LdapPort} (SSL {(kim.LdapUseSsl ? "ja" : "nein")})");
            Line("LDAP-Anmeldung", kim.LdapAuthMode);
            Line("LDAP-Basis-DN", kim.LdapBaseDn);
            Line("LDAP-Timeout", kim.LdapTimeout);
            if (kim.LdapAuthMode == LdapAuthMode.Certificate)
            {
                Line("Zertifikat", kim.LdapClientCertificateSubject);
                Line("Zertifikat gültig bis", kim.LdapClientCertificateNotAfter?.ToString("yyyy-MM-dd") ?? "-");
            }
            Line("KBV-Kollegensuche", kim.KbvKollegenUse ? "ja" : "nein");
            Line("Adressen erneuern nach", $"{kim.UpdateKimAfterDays} Tagen");
            sb.AppendLine();
        }

        sb.AppendLine("Hinweis: Mailadressen sind maskiert. Praxiseigene Adressen, typische");
        sb.AppendLine("Freemail-Domains und KIM-Fachdienste bleiben im Klartext.");

        return sb.ToString();

        // Labels are left-aligned and padded to 28 characters to form a column, and a null value
        // prints as empty text.
        void Line(string label, object? value) =>
            sb.AppendLine($"{label,-28}{value}");

        // Null or empty values print as "-". Other text goes through AnonymizeLine, so a value
        // without an address passes through unchanged.
        string Anon(string? value) => string.IsNullOrEmpty(value) ? "-" : AnonymizeLine(value, keepAddresses);
    }
}
