using System.DirectoryServices.Protocols;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using FuzzySharp;
using Microsoft.EntityFrameworkCore;
using ObbeVia.BO;
using ObbeVia.BO.Doctors;
using ObbeVia.DA;
using ObbeVia.Interfaces;

namespace ObbeVia.BL.Doctors;

/// <summary>
/// Sucht KIM-Adressen der Ärzte im KIM-Verzeichnis (LDAP, Basis z. B. dc=data,dc=vzd) und, wenn
/// eingeschaltet, in der KBV-Kollegensuche; bewertet die Treffer nach Ähnlichkeit mit der
/// Arztadresse und übernimmt den besten als KIM-Adresse.
/// </summary>
public class KimManager
{
    /// <summary>Mindestähnlichkeit (0-100), ab der ein Treffer als KIM-Adresse übernommen wird.</summary>
    private const int AcceptRatio = 85;

    /// <summary>
    /// These names are the keys of LdapSearchEntry.Attributes and of the ShortNames lookup, even
    /// when the directory returns the short alias.
    /// </summary>
    private static readonly string[] LdapAttributes =
        ["displayName", "title", "givenName", "sn", "streetAddress", "postalCode", "localityName", "mail", "telematikID", "lanr"];

    /// <summary>The directory answers with an attribute's first schema name (street, l), whichever alias was asked for.</summary>
    private static readonly Dictionary<string, string> ShortNames = new() { ["streetAddress"] = "street", ["localityName"] = "l" };

    private readonly ILogService _logger;
    private readonly IAppState _appState;

    public KimManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }

    /// <summary>
    /// Each access reads the app settings again and falls back to defaults when none are loaded, so
    /// one run can see different values if the settings change while it runs.
    /// </summary>
    private KimSettings Settings => _appState.Settings?.KimSettings ?? new KimSettings();

    /// <summary>
    /// Sucht die KIM-Adressen der angegebenen Ärzte (<c>null</c>: aller kanonischen Ärzte) und speichert
    /// Ergebnis, Trefferliste und Fehlergrund am Arzt. Ärzte mit Adresse, die jünger als
    /// <see cref="KimSettings.UpdateKimAfterDays"/> ist, werden nicht erneut gesucht.
    /// </summary>
    public async Task<List<KimSearchResult>> SearchKimAddressesAsync(List<string>? normalizedHashes, CancellationToken cancellationToken)
    {
        var state = _appState.BackgroundStates.Kim;
        var results = new List<KimSearchResult>();
        state.IsRunning = true;
        try
        {
            await using var ctx = new DoctorsDataDbContext();
            var query = ctx.DoctorSet.Include(d => d.LdapResults).Include(d => d.InvalidKimAddresses)
                .Where(d => d.CanonicalDoctorNormalizedHash == null);
            if (normalizedHashes != null)
                query = query.Where(d => normalizedHashes.Contains(d.NormalizedHash));
            var doctors = await query.ToListAsync(cancellationToken);

            var refreshBefore = DateTime.Now.AddDays(-Settings.UpdateKimAfterDays);
            // A doctor without an address is always due. Because a failed search stores an empty
            // address, failed doctors are retried on every run whatever UpdateKimAfterDays says.
            var due = doctors.Where(d => string.IsNullOrWhiteSpace(d.KimAddress) || d.LastUpdateDateTime < refreshBefore).ToList();
            // Doctors that are not due still appear in the result with their stored address, so
            // the result covers every loaded doctor.
            results.AddRange(doctors.Except(due).Select(d => new KimSearchResult(d.NormalizedHash, d.KimAddress)));
            state.TotalCount = due.Count;
            state.ProgressValue = 0;
            // Returning here opens no LDAP connection when nothing is due.
            if (due.Count == 0)
                return results;

            // If the connection fails, the exception leaves the method and nothing is saved. The
            // finally block still clears IsRunning.
            using var connection = Connect(Settings);
            foreach (var doctor in due)
            {
                cancellationToken.ThrowIfCancellationRequested();
                SearchDoctor(connection, doctor);
                results.Add(new KimSearchResult(doctor.NormalizedHash, doctor.KimAddress));
                state.ProgressValue++;
            }

            // Once the loop has finished, a cancellation no longer discards the completed
            // searches. A cancellation inside the loop throws before this point, so nothing is
            // saved then.
            await ctx.SaveChangesAsync(CancellationToken.None);
            _logger.Log(MMLogLevel.Info, $"KIM-Suche: {due.Count} Ärzte gesucht, {due.Count(d => d.KimAddress != "")} KIM-Adressen gefunden");
            return results;
        }
        finally
        {
            state.IsRunning = false;
            _appState.BackgroundStates.OnTaskCompleted();
        }
    }

    private void SearchDoctor(LdapConnection connection, Doctor doctor)
    {
        var address = doctor.Address;
        // The directory is filtered only by exact surname and PLZ. First name, street and city
        // count only in the score, so a differing street or city does not hide an entry.
        string filter = BuildFilter("", address.Nachname, "", address.PLZ, "", "");
        var candidates = Search(connection, filter).Select(entry => (Entry: entry, Scores: Score(doctor, entry))).ToList();
        // Addresses marked invalid are matched case-insensitively, both here and in the KBV
        // fallback.
        var invalid = doctor.InvalidKimAddresses.Select(i => i.KimAddress).ToHashSet(StringComparer.OrdinalIgnoreCase);

        // The full candidate list, accepted or not, replaces the previous results on every search.
        doctor.LdapResults = candidates.Select(c => new LdapResult
        {
            Dn = c.Entry.Dn,
            Filter = filter,
            Ratio = c.Scores["gesamt"],
            SimilarityScores = JsonSerializer.Serialize(c.Scores),
            Attributes = c.Entry.Attributes
        }).ToList();

        // The same LANR accepts a candidate below 85 only when the setting is on and the doctor's
        // LANR is non-empty. Ties keep directory order, and the entry's first mail not marked
        // invalid is taken.
        var best = candidates
            .Where(c => c.Entry.KimAddresses.Any(m => !invalid.Contains(m)))
            .Where(c => c.Scores["gesamt"] >= AcceptRatio
                || (Settings.AcceptSameLanr && doctor.Lanr != "" && c.Entry.Lanr == doctor.Lanr))
            .OrderByDescending(c => c.Scores["gesamt"])
            .Select(c => c.Entry.KimAddresses.First(m => !invalid.Contains(m)))
            .FirstOrDefault();

        // KBV is asked only when no directory entry qualified. A KBV failure throws out of the
        // run, so none of the run's results are saved.
        if (best == null && Settings.KbvKollegenUse)
            best = SearchKbv(address.Nachname, address.PLZ, "", address.Ort)
                .Where(e => Fuzz.TokenSetRatio(e.Name, $"{address.Vorname} {address.Nachname}") >= AcceptRatio)
                .SelectMany(e => e.KimAddresses).FirstOrDefault(m => !invalid.Contains(m));

        // An empty string, not null, marks "not found". The found count in the log relies on that.
        doctor.KimAddress = best ?? string.Empty;
        doctor.KimAddressFailureReason = best != null ? null
            : candidates.Count == 0 ? "Kein Eintrag im KIM-Verzeichnis gefunden."
            : "Kein ausreichend ähnlicher Eintrag mit gültiger KIM-Adresse im KIM-Verzeichnis gefunden.";
        doctor.LastUpdateDateTime = DateTime.Now;
        // Ein zum Versand vorgemerkter Arzt geht mit KIM-Adresse per KIM, ohne per Brief.
        if (doctor.SendState is SendStates.Printing or SendStates.Mailing)
            doctor.SendState = doctor.PendingSendState;
    }

    /// <summary>
    /// Worked example: name 90, street 80, PLZ 100, city 100 gives (180 + 80 + 100 + 100) / 5 = 92.
    /// The division is integer division. A PLZ mismatch with everything else at 100 gives (200 +
    /// 100 + 0 + 100) / 5 = 80, below 85.
    /// </summary>
    private static Dictionary<string, int> Score(Doctor doctor, LdapSearchEntry entry)
    {
        var a = doctor.Address;
        var scores = new Dictionary<string, int>
        {
            ["name"] = Fuzz.TokenSetRatio($"{a.Vorname} {a.Nachname}".ToLowerInvariant(), $"{entry.Vorname} {entry.Nachname}".ToLowerInvariant()),
            ["strasse"] = Fuzz.PartialRatio(a.StrasseHnr.ToLowerInvariant(), entry.StrasseHnr.ToLowerInvariant()),
            ["plz"] = a.PLZ == entry.PLZ ? 100 : 0,
            ["ort"] = Fuzz.PartialRatio(a.Ort.ToLowerInvariant(), entry.Ort.ToLowerInvariant())
        };
        // Der Name zählt doppelt.
        scores["gesamt"] = (2 * scores["name"] + scores["strasse"] + scores["plz"] + scores["ort"]) / 5;
        return scores;
    }

    /// <summary>Manuelle Suche im KIM-Verzeichnis; leere Angaben werden nicht gefiltert.</summary>
    public List<LdapSearchEntry> SearchLdap(string vorname, string nachname, string strasse, string plz, string ort, string bsnr)
    {
        using var connection = Connect(Settings);
        return Search(connection, BuildFilter(vorname, nachname, strasse, plz, ort, bsnr));
    }

    /// <summary>Suche in der KBV-Kollegensuche (Ärzte im Umkreis <paramref name="distanz"/> km der PLZ).</summary>
    public List<KbvSearchEntry> SearchKbv(string nachname, string plz, string distanz, string ort)
    {
        var settings = Settings;
        try
        {
            // The LDAP timeout also bounds each HTTP request. Both requests below block on their
            // result.
            using var http = new HttpClient { Timeout = TimeSpan.FromMilliseconds(settings.LdapTimeout) };
            string url = settings.KbvKollegenUrl.TrimEnd('/') + "/Practitioner?_format=json"
                + $"&family={Uri.EscapeDataString(nachname)}&address-postalcode={Uri.EscapeDataString(plz)}"
                + $"&address-city={Uri.EscapeDataString(ort)}&distance={Uri.EscapeDataString(distanz)}";
            var bundle = JsonNode.Parse(http.GetStringAsync(url).GetAwaiter().GetResult());
            var entries = new List<KbvSearchEntry>();
            // A missing entry array yields an empty list. Each practitioner costs one more request
            // for its KIM addresses.
            foreach (var resource in (bundle?["entry"]?.AsArray() ?? []).Select(e => e?["resource"]))
            {
                var name = resource?["name"]?[0];
                var addr = resource?["address"]?[0];
                var entry = new KbvSearchEntry
                {
                    Id = (string?)resource?["id"] ?? "",
                    Name = (string?)name?["text"] ?? string.Join(' ', (name?["given"]?.AsArray() ?? []).Select(g => (string?)g).Append((string?)name?["family"])),
                    StrasseHnr = (string?)addr?["line"]?[0] ?? "",
                    PLZ = (string?)addr?["postalCode"] ?? "",
                    Ort = (string?)addr?["city"] ?? ""
                };
                string kimUrl = settings.KbvKollegenKimUrl + "?practitioner=" + Uri.EscapeDataString(entry.Id);
                entry.KimAddresses = JsonSerializer.Deserialize<List<string>>(http.GetStringAsync(kimUrl).GetAwaiter().GetResult()) ?? [];
                entries.Add(entry);
            }
            return entries;
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, "KBV-Kollegensuche fehlgeschlagen", ex);
            // Any failure, including malformed JSON, surfaces as KbvColleagueSearchException.
            throw new KbvColleagueSearchException("KBV-Kollegensuche nicht erreichbar", ex.Message, ex);
        }
    }

    /// <summary>Baut eine Verbindung mit den übergebenen Einstellungen auf und meldet das Ergebnis.</summary>
    public ConnectionTestResult TestLdapConnection(KimSettings kimSettings)
    {
        try
        {
            using var connection = Connect(kimSettings);
            // A base-scope read of the base DN asking for "1.1", meaning no attributes. It checks
            // that the bind works and the base DN is readable.
            var request = new SearchRequest(kimSettings.LdapBaseDn, "(objectClass=*)", SearchScope.Base, "1.1");
            connection.SendRequest(request);
            return new ConnectionTestResult { Success = true };
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Warning, "LDAP-Verbindungstest fehlgeschlagen: " + ex.Message);
            // For KimException errors, both the user message and the technical message are shown.
            return new ConnectionTestResult { Success = false, ErrorMessage = ex is KimException kim ? kim.UserMessage + ": " + kim.TechnicalMessage : ex.Message };
        }
    }

    /// <summary>Liest Inhaber, Aussteller und Gültigkeit des Client-Zertifikats (PKCS#12).</summary>
    public CertificateInfo InspectClientCertificate(byte[] certificate, string password)
    {
        try
        {
            // A wrong password or malformed data throws and ends up as ProblemDescription. An
            // empty ProblemDescription means the certificate loaded with a private key.
            using var cert = X509CertificateLoader.LoadPkcs12(certificate, password);
            return new CertificateInfo
            {
                Thumbprint = cert.Thumbprint,
                Subject = cert.Subject,
                Issuer = cert.Issuer,
                NotBefore = cert.NotBefore,
                NotAfter = cert.NotAfter,
                ProblemDescription = cert.HasPrivateKey ? "" : "Das Zertifikat enthält keinen privaten Schlüssel."
            };
        }
        catch (Exception ex)
        {
            return new CertificateInfo { ProblemDescription = "Das Zertifikat konnte nicht gelesen werden: " + ex.Message };
        }
    }

    private LdapConnection Connect(KimSettings settings)
    {
        try
        {
            var connection = new LdapConnection(new LdapDirectoryIdentifier(settings.LdapServer, settings.LdapPort))
            {
                Timeout = TimeSpan.FromMilliseconds(settings.LdapTimeout)
            };
            connection.SessionOptions.ProtocolVersion = 3;
            connection.SessionOptions.SecureSocketLayer = settings.LdapUseSsl;
            switch (settings.LdapAuthMode)
            {
                case LdapAuthMode.Basic:
                    connection.AuthType = AuthType.Basic;
                    connection.Credential = new NetworkCredential(settings.LdapUser, settings.LdapPassword);
                    break;
                case LdapAuthMode.Certificate:
                    connection.AuthType = AuthType.External;
                    // A missing certificate becomes an empty array, which fails to load and is
                    // reported as LdapConnectionException.
                    connection.ClientCertificates.Add(X509CertificateLoader.LoadPkcs12(settings.LdapClientCertificate ?? [], settings.LdapClientCertificatePassword));
                    break;
                default:
                    connection.AuthType = AuthType.Anonymous;
                    break;
            }
            // Binding here makes credential and network errors surface in Connect rather than at
            // the first search.
            connection.Bind();
            return connection;
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, $"LDAP-Verbindung zu {settings.LdapServer}:{settings.LdapPort} fehlgeschlagen", ex);
            throw new LdapConnectionException($"LDAP {settings.LdapServer}:{settings.LdapPort}: {ex.Message}", ex);
        }
    }

    private List<LdapSearchEntry> Search(LdapConnection connection, string filter)
    {
        var request = new SearchRequest(Settings.LdapBaseDn, filter, SearchScope.Subtree, LdapAttributes) { SizeLimit = 100 };
        var response = (SearchResponse)connection.SendRequest(request);
        return response.Entries.Cast<SearchResultEntry>().Select(ToEntry).ToList();
    }

    private static LdapSearchEntry ToEntry(SearchResultEntry result)
    {
        // The directory may return the short name (street, l) instead of the requested alias.
        string Name(string name) => result.Attributes.Contains(name) ? name : ShortNames.GetValueOrDefault(name, name);
        // Multi-valued attributes are joined with ", ". Mail values are kept as a list further
        // down instead.
        string Get(string name) => result.Attributes.Contains(Name(name)) ? string.Join(", ", result.Attributes[Name(name)].GetValues(typeof(string)).Cast<string>()) : "";
        return new LdapSearchEntry
        {
            Dn = result.DistinguishedName,
            DisplayName = Get("displayName"),
            Titel = Get("title"),
            Vorname = Get("givenName"),
            Nachname = Get("sn"),
            StrasseHnr = Get("streetAddress"),
            PLZ = Get("postalCode"),
            Ort = Get("localityName"),
            TelematikId = Get("telematikID"),
            Lanr = Get("lanr"),
            KimAddresses = result.Attributes.Contains("mail") ? result.Attributes["mail"].GetValues(typeof(string)).Cast<string>().ToList() : [],
            Attributes = LdapAttributes.Where(a => result.Attributes.Contains(Name(a))).ToDictionary(a => a, Get)
        };
    }

    /// <summary>
    /// Example: ("", "Meier", "", "12345", "", "") gives
    /// "(&amp;(mail=*)(sn=Meier)(postalCode=12345))". Surname and PLZ match exactly, the rest as
    /// substrings. With all inputs empty, every entry with a mail matches.
    /// </summary>
    private static string BuildFilter(string vorname, string nachname, string strasse, string plz, string ort, string bsnr)
    {
        var parts = new List<string> { "(mail=*)" };
        void Add(string attribute, string value, bool wildcard)
        {
            if (!string.IsNullOrWhiteSpace(value))
                parts.Add($"({attribute}={(wildcard ? "*" : "")}{Escape(value.Trim())}{(wildcard ? "*" : "")})");
        }
        Add("givenName", vorname, true);
        Add("sn", nachname, false);
        Add("streetAddress", strasse, true);
        Add("postalCode", plz, false);
        Add("localityName", ort, true);
        Add("telematikID", bsnr, true);
        return "(&" + string.Concat(parts) + ")";
    }

    /// <summary>
    /// The backslash is replaced first so the backslashes added by the later escapes are not
    /// escaped again.
    /// </summary>
    private static string Escape(string value) =>
        value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
}
