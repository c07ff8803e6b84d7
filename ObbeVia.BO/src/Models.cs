namespace ObbeVia.BO;

/// <summary>
/// IMAP-Ordner (Id, Name und Special-Use-Kennung).
/// </summary>
public class ImapFolders
{
	public string? Id { get; set; }
	public string? Name { get; set; }
	public string? specialUse { get; set; }
}

/// <summary>
/// Datenmodell für die Tooltip-/Info-Hilfetexte im UI.
/// </summary>
public class TooltipModel
{
	public string? ID { get; set; }
	public string? Name { get; set; }
	public string? Description { get; set; }
}

/// <summary>
/// Datenmodell für SelectListItems (HTML-Dropdown-Optionen im UI).
/// </summary>
public class DropDownListModel
{
	public string? Text { get; set; }
	public string? Value { get; set; }
	public object? ValueEnum { get; set; }
	public bool Disabled { get; set; }
}

/// <summary>
/// DTO für das Ergebnis des Health-Checks.
/// </summary>
public class HealthCheckResult
{
    /// <summary>
    /// Defaults describe a healthy state, so a result whose fields are never set still reports
    /// "healthy" while DatabaseAccessible stays false.
    /// </summary>
    public string Status { get; set; } = "healthy";
    public string Error { get; set; } = "";
    public bool DatabaseAccessible { get; set; } = false;
    public string Version { get; set; } = "unknown";
    public string Uptime { get; set; } = "";
    /// <summary>
    /// Local time, unlike the UTC stamps kept by the settings audit fields.
    /// </summary>
    public DateTime Timestamp { get; set; } = DateTime.Now;
}

/// <summary>
/// DTO fuer das Ergebnis des Speicherns der Einstellungen: Erfolg, Revisionskonflikt oder
/// Fehler, jeweils mit Revisionsstand und Audit-Daten des letzten Schreibers.
/// </summary>
public class SettingsSaveResult
{
	/// <summary>True, wenn gespeichert wurde.</summary>
	public bool Success { get; set; }

	/// <summary>True bei Revisionskonflikt.</summary>
	public bool Conflict { get; set; }

	/// <summary>Aktuelle Revisionsnummer nach Schreiben bzw. beim Konflikt (Datenbank-Stand).</summary>
	public long Revision { get; set; }

    /// <summary>Zeitstempel der letzten Aenderung (UTC) nach Schreiben bzw. beim Konflikt.</summary>
    public DateTime? LastModifiedUtc { get; set; }

	/// <summary>Benutzerkennung des letzten Schreibers nach Schreiben bzw. beim Konflikt.</summary>
	public string? LastModifiedBy { get; set; }

	/// <summary>Klartext-Fehleranzeige bei anderem Validierungs-/Schreibfehler.</summary>
	public string? Error { get; set; }

	/// <summary>
	/// Copies the revision and audit data from the saved object, so the caller must have updated
	/// them before this call.
	/// </summary>
	public static SettingsSaveResult Ok(Settings settings) => new()
	{
		Success = true,
		Revision = settings.Revision,
		LastModifiedUtc = settings.LastModifiedUtc,
		LastModifiedBy = settings.LastModifiedBy
	};

	/// <summary>
	/// Success stays false; the values are those of the database copy that won, not of the rejected
	/// changes.
	/// </summary>
	public static SettingsSaveResult Conflicted(long currentRevision, DateTime? lastModifiedUtc,
		string? lastModifiedBy) => new()
	{
		Conflict = true,
		Revision = currentRevision,
		LastModifiedUtc = lastModifiedUtc,
		LastModifiedBy = lastModifiedBy
	};

	/// <summary>
	/// Neither Success nor Conflict is set, which marks a general failure; the error text may be
	/// null.
	/// </summary>
	public static SettingsSaveResult Failed(string? error = null) => new() { Error = error };
}
