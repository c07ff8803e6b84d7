using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using FluentValidation;
using ObbeVia.BO.Common;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.BO;

/// <summary>
/// Zentrales Settings-Objekt der Anwendung.
///
/// DB-Mapping: DatabaseSettings, LicenseSettings und KimSettings sind [Owned]-Instanzen.
/// ImapSettings, SmtpSettings, MailingSettings und DocumentSettings stehen je ProgramModule in Listen.
/// </summary>
public class Settings
{
    public int SettingsId { get; set; }

	/// <summary>
	/// Revisionszaehler fuer die optimistische Nebenlaeufigkeitspruefung.
	/// </summary>
	public long Revision { get; set; }

	/// <summary>
	/// Zeitstempel der letzten Aenderung (UTC).
	/// </summary>
	public DateTime? LastModifiedUtc { get; set; }

	/// <summary>Benutzerkennung des letzten Schreibers.</summary>
	public string? LastModifiedBy { get; set; }

	/// <summary>
	/// Owned type, stored as columns of the Settings row; the initialiser means a new Settings
	/// never holds null here.
	/// </summary>
	public DatabaseSettings DatabaseSettings { get; set; } = new();
    public LicenseSettings LicenseSettings { get; set; } = new();

    // Eine IMAP/SMTP/Mailing/Document-Instanz je ProgramModule.
    public List<ImapSettings> ImapSettingsList { get; set; } = new();
    public List<SmtpSettings> SmtpSettingsList { get; set; } = new();
    public List<MailingSettings> MailingSettingsList { get; set; } = new();
    public List<DocumentSettings> DocumentSettingsList { get; set; } = new();

    public KimSettings KimSettings { get; set; } = new();

    public Settings() { }

	/// <summary>
	/// Legt fehlende IMAP-Einstellungen (Healthy) sowie fehlende SMTP-, Mailing- und
	/// Dokument-Einstellungen (Healthy, Doctors) an.
	/// </summary>
	public void EnsureTypedSettingsLists()
	{
		// Only the Healthy module gets an IMAP entry; Doctors and Abnormal never do here, so
		// lookups by module in ImapSettingsList can come back empty for them.
		if (ImapSettingsList.All(s => s.SettingsType != ProgramModule.Healthy))
			ImapSettingsList.Add(new ImapSettings(ProgramModule.Healthy));

		// Abnormal is not in this list, so it gets no SMTP, mailing or document entry from this
		// method, although DocumentSettings has a file name pattern for it.
		foreach (var module in new[] { ProgramModule.Healthy, ProgramModule.Doctors })
		{
			// Adds only when no entry of that module exists, so calling this again is harmless and
			// never replaces or duplicates an existing entry.
			if (SmtpSettingsList.All(s => s.SettingsType != module))
				SmtpSettingsList.Add(new SmtpSettings(module));
			if (MailingSettingsList.All(s => s.SettingsType != module))
				MailingSettingsList.Add(new MailingSettings(module));
			if (DocumentSettingsList.All(s => s.SettingsType != module))
				DocumentSettingsList.Add(new DocumentSettings(module));
		}
	}
}

/// <summary>
/// Owned-Entity: wird als Spalten-Gruppe in die Settings-Tabelle gemappt.
/// </summary>
[Owned]
public class LicenseSettings
{
    public string Email { get; set; } = string.Empty;
    public DateOnly? ValidUntil { get; set; }
}

/// <summary>
/// Owned-Entity mit den Datenbank-/Aufbewahrungs-/Validierungs-Einstellungen.
/// </summary>
[Owned]
public class DatabaseSettings
{
    public int ArchiveDays { get; set; } = 30;
    public int RetentionDays { get; set; } = 180;
    /// <summary>
    /// Not mapped, so this folder is never stored with the other database settings and must be set
    /// at run time.
    /// </summary>
    [NotMapped]
    public string? DatabaseFolder { get; set; }
    public bool LocalhostOnly { get; set; } = false;

    public ProgramModule StartModule { get; set; } = ProgramModule.Healthy;

    [Required(ErrorMessage = "Bitte wählen Sie Ihr Screeningsystem aus.")]
    public string ScreeningSystem { get; set; } = "";

    [Required(ErrorMessage = "Bitte geben Sie Ihre Praxis-Email-Adresse an.")]
    [EmailAddress(ErrorMessage = "Bitte geben Sie eine gültige Email-Adresse an.")]
    public string PracticeMailAddress { get; set; } = "";

    public bool SendTelemetry { get; set; } = true;

	/// <summary>
	/// A fresh random id is made on every construction; a value loaded from the database overwrites
	/// it, so only a never-saved instance gets a new one.
	/// </summary>
	public string UserId { get; set; } = Guid.NewGuid().ToString();
}

/// <summary>
/// IMAP-Einstellungen pro ProgramModule.
/// </summary>
public class ImapSettings : ITypedSettings
{
    public ImapSettings(ProgramModule settingsType)
    {
        SettingsType = settingsType;
        Host = "";
        // 993 pairs with Implicit TLS; changing TlsMode without the port leaves a mismatched
        // default.
        Port = 993;
        TlsMode = MailTlsMode.Implicit;
        CheckOnStart = true;
        Username = "";
        Password = "";
        SentFolder = "";
        ArchiveFolder = "";
        CertificateExceptions = new();
        OAuthHomeAccountId = "";
        OAuthAccountName = "";
    }

    [Key]
    public int ImapSettingsId { get; set; }

    public ProgramModule SettingsType { get; set; }

    [JsonIgnore]
    public int SettingsId { get; set; }

    [JsonIgnore]
    public Settings? Settings { get; set; }

    public string Host { get; set; }

    public int Port { get; set; }

    public MailTlsMode TlsMode { get; set; }

    public bool CheckOnStart { get; set; }

    public string Username { get; set; }

    public string Password { get; set; }

    public string SentFolder { get; set; }

    public string ArchiveFolder { get; set; }

    public List<ServerCertificateException> CertificateExceptions { get; set; }

    /// <summary>
    /// Anmeldeverfahren: <see cref="MailAuthMode.Password"/> nutzt Benutzername/Passwort,
    /// <see cref="MailAuthMode.OAuth2Microsoft"/> das Microsoft-Anmeldekonto aus den OAuth-Feldern.
    /// </summary>
    public MailAuthMode AuthMode { get; set; }

    /// <summary>MSAL-HomeAccountId des angemeldeten Kontos (leer = nicht angemeldet).</summary>
    public string OAuthHomeAccountId { get; set; }

    /// <summary>Anzeigename des angemeldeten Microsoft-Kontos.</summary>
    public string OAuthAccountName { get; set; }

    /// <summary>Zeitpunkt der letzten erfolgreichen OAuth-Anmeldung (UTC).</summary>
    public DateTime? OAuthLastSuccessUtc { get; set; }
}

/// <summary>
/// SMTP-Einstellungen pro ProgramModule.
/// </summary>
public class SmtpSettings : ITypedSettings
{
    public SmtpSettings(ProgramModule settingsType)
    {
        SettingsType = settingsType;
        UseSmtpHealthySettings = true;
        FromAddress = "";
        Host = "";
        // 465 pairs with Implicit TLS, as for IMAP.
        Port = 465;
        TlsMode = MailTlsMode.Implicit;
        UseImapLogin = true;
        Username = "";
        Password = "";
        CertificateExceptions = new();
        OAuthHomeAccountId = "";
        OAuthAccountName = "";
    }

    [Key]
    public int SmtpSettingsId { get; set; }

    public ProgramModule SettingsType { get; set; }

    [JsonIgnore]
    public int SettingsId { get; set; }

    [JsonIgnore]
    public Settings? Settings { get; set; }

    public bool UseSmtpHealthySettings { get; set; }

    public string FromAddress { get; set; }

    [Required(ErrorMessage = "Sie müssen einen Hostnamen angeben!")]
    public string Host { get; set; }

    public int Port { get; set; }

    public MailTlsMode TlsMode { get; set; }

    public bool UseImapLogin { get; set; }

    [Required(ErrorMessage = "Sie müssen einen Benutzernamen angeben!")]
    public string Username { get; set; }

    public string Password { get; set; }

    /// <summary>
    /// No default in the constructor, so a new entry starts at zero.
    /// </summary>
    public int RateLimitPerHour { get; set; }

    public List<ServerCertificateException> CertificateExceptions { get; set; }

    /// <summary>
    /// Anmeldeverfahren: <see cref="MailAuthMode.Password"/> nutzt Benutzername/Passwort,
    /// <see cref="MailAuthMode.OAuth2Microsoft"/> das Microsoft-Anmeldekonto aus den OAuth-Feldern.
    /// </summary>
    public MailAuthMode AuthMode { get; set; }

    /// <summary>MSAL-HomeAccountId des angemeldeten Kontos (leer = nicht angemeldet).</summary>
    public string OAuthHomeAccountId { get; set; }

    /// <summary>Anzeigename des angemeldeten Microsoft-Kontos.</summary>
    public string OAuthAccountName { get; set; }

    /// <summary>Zeitpunkt der letzten erfolgreichen OAuth-Anmeldung (UTC).</summary>
    public DateTime? OAuthLastSuccessUtc { get; set; }
}

/// <summary>
/// Zertifikatausnahme fuer eine konkrete IMAP- oder SMTP-Konfiguration.
/// </summary>
public class ServerCertificateException
{
	[Key]
	public int ServerCertificateExceptionId { get; set; }

	[JsonIgnore]
	public int? SmtpSettingsId { get; set; }

	[JsonIgnore]
	public SmtpSettings? SmtpSettings { get; set; }

	[JsonIgnore]
	public int? ImapSettingsId { get; set; }

	[JsonIgnore]
	public ImapSettings? ImapSettings { get; set; }
	public string Thumbprint { get; set; } = "";
	public DateTime NotBefore { get; set; }
	public DateTime NotAfter { get; set; }
	public string Subject { get; set; } = "";
	public string Issuer { get; set; } = "";
	public string Host { get; set; } = "";
	public DateTime AddedAtUtc { get; set; } = DateTime.UtcNow;
}

/// <summary>
/// Gemeinsames DTO fuer das Ergebnis eines Verbindungstests bei IMAP und SMTP.
/// </summary>
public class ConnectionTestResult
{
	public bool Success { get; set; }

	/// <summary>
	/// Der Server verlangt OAuth; diese Konfiguration steht noch auf Benutzername/Passwort.
	/// </summary>
	public bool OAuthRequired { get; set; }

	/// <summary>
	/// Die Anmeldung schlug trotz aktivem OAuth-Verfahren fehl; eine erneute Anmeldung ist noetig.
	/// </summary>
	public bool OAuthReauthRequired { get; set; }

	/// <summary>
	/// No initialiser, so this is null unless the caller sets it.
	/// </summary>
	public string ErrorMessage { get; set; }
	public bool IsCertificateError { get; set; }
	public CertificateInfo? Certificate { get; set; }

	/// <summary>
	/// Hinweistext zur OAuth-Anmeldung fuer die Oberflaeche. Leere Zeichenkette kennzeichnet
	/// "kein gesonderter Hinweis".
	/// </summary>
	public string OAuthHint { get; set; } = "";

	/// <summary>
	/// Fuer dieses Mailkonto vorgeschlagenes Anmeldeverfahren.
	/// </summary>
	public MailAuthMode OAuthSuggestedMode { get; set; }
}

/// <summary>
/// Ergebnis einer IMAP-Ordnerabfrage.
/// </summary>
public class ImapFoldersResult : ConnectionTestResult
{
	public List<ImapFolders> Folders { get; set; } = new();
}

/// <summary>
/// Extrahierte TLS-Zertifikatsdetails fuer Anzeige und Ausnahme-Erzeugung.
/// </summary>
public class CertificateInfo
{
	public string Thumbprint { get; set; } = "";
	public DateTime NotBefore { get; set; }
	public DateTime NotAfter { get; set; }
	public string Subject { get; set; } = "";
	public string Issuer { get; set; } = "";
	public string ProblemDescription { get; set; } = "";
	public string Host { get; set; } = "";
}

/// <summary>
/// Testet Hostnamen und E-Mail-Adressen darauf, ob sie zu einem Microsoft-Postfach gehoeren und
/// damit OAuth2 brauchen.
/// </summary>
public static class MailSettingsExtensions
{
	/// <summary>Bekannte Microsoft-Postfach-/Server-Hostnamen (Enthaltener-String-Treffer).</summary>
	private static readonly string[] MicrosoftHostFragments =
		["outlook.office365.com", "outlook.office.com", "smtp.office365.com", "imap-mail.outlook.com",
			"smtp-mail.outlook.com", "pop-mail.outlook.com", "outlook.com", "office365.com", "hotmail.com"];

	/// <summary>Konsumentenkonten-Domains, die unabhaengig vom Zielserver auf Microsoft liegen.</summary>
	private static readonly string[] MicrosoftMailDomains =
		["outlook.de", "outlook.com", "hotmail.de", "hotmail.com", "live.de", "live.com", "msn.com"];

	/// <summary>
	/// Erkennt ein Microsoft-Postfach: bekannter Microsoft-Host oder Konsumentenkonto-Domain
	/// (nach dem @ im Benutzernamen, groß-/kleingeschrieben egal).
	/// </summary>
	public static bool LooksLikeMicrosoftMailbox(string? host, string? userName)
	{
		if (!string.IsNullOrWhiteSpace(host))
		{
			// Trimmed and lower-cased so the fragment match ignores case and outer spaces; any
			// host merely containing a fragment counts, e.g. "mail.outlook.com.example" matches.
			var normalizedHost = host.Trim().ToLowerInvariant();
			if (MicrosoftHostFragments.Any(fragment => normalizedHost.Contains(fragment)))
				return true;
		}

		if (string.IsNullOrWhiteSpace(userName))
			return false;

		// Uses the last '@' so only the text after it is taken as the domain; a trailing '@' or no
		// '@' means no domain.
		var at = userName.LastIndexOf('@');
		if (at < 0 || at == userName.Length - 1)
			return false;

		var domain = userName[(at + 1)..].Trim().ToLowerInvariant();
		// Matches the exact domain or any subdomain, e.g. "eu.live.com" matches "live.com", while
		// "notlive.com" does not.
		return MicrosoftMailDomains.Any(mailDomain =>
			domain == mailDomain || domain.EndsWith("." + mailDomain, StringComparison.Ordinal));
	}

	/// <summary>Unvollstaendiges IMAP-Login (Host/Benutzername/Anmeldedaten)?</summary>
	public static bool IsLoginIncomplete(this ImapSettings? settings) =>
		settings == null
		|| string.IsNullOrEmpty(settings.Host)
		|| string.IsNullOrEmpty(settings.Username)
		|| (settings.AuthMode == MailAuthMode.Password && string.IsNullOrEmpty(settings.Password))
		|| (settings.AuthMode == MailAuthMode.OAuth2Microsoft && string.IsNullOrEmpty(settings.OAuthHomeAccountId));

	/// <summary>Unvollstaendiges SMTP-Login (Host/Benutzername/Anmeldedaten)?</summary>
	public static bool IsLoginIncomplete(this SmtpSettings? settings) =>
		settings == null
		|| string.IsNullOrEmpty(settings.Host)
		|| string.IsNullOrEmpty(settings.Username)
		|| (settings.AuthMode == MailAuthMode.Password && string.IsNullOrEmpty(settings.Password))
		|| (settings.AuthMode == MailAuthMode.OAuth2Microsoft && string.IsNullOrEmpty(settings.OAuthHomeAccountId));

	/// <summary>
	/// Tatsaechlich verwendetes Anmeldekonto: beim Verfahren OAuth2-Microsoft der angemeldete
	/// OAuth-Kontoname, sonst der Benutzername des Loginfelds.
	/// </summary>
	public static string EffectiveLoginName(this ImapSettings settings) =>
		EffectiveLoginName(settings?.AuthMode, settings?.OAuthAccountName, settings?.Username);

	/// <summary>Wie <see cref="EffectiveLoginName(ImapSettings)"/>, nur fuer SMTP.</summary>
	public static string EffectiveLoginName(this SmtpSettings settings) =>
		EffectiveLoginName(settings?.AuthMode, settings?.OAuthAccountName, settings?.Username);

	/// <summary>
	/// Falls back to the login user name when the OAuth account name is blank, and to an empty
	/// string when both are null, so callers never get null.
	/// </summary>
	private static string EffectiveLoginName(MailAuthMode? authMode, string? oauthAccountName, string? userName) =>
		authMode == MailAuthMode.OAuth2Microsoft && !string.IsNullOrWhiteSpace(oauthAccountName)
			? oauthAccountName!
			: (userName ?? "");
}
