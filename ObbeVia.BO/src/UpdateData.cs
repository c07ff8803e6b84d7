namespace ObbeVia.BO;

/// <summary>
/// All three maps are keyed by module name; a module missing from Versions has no known version.
/// </summary>
public class UpdateData
{
	/// <summary>
	/// Versionen je Modul (Key = Modulname, Value = Versions-String).
	/// </summary>
	public Dictionary<string, string> Versions { get; set; } = new();

	/// <summary>
	/// Dictionary mit Download-URLs je Modul.
	/// </summary>
	public Dictionary<string, string> Urls { get; set; } = new();

	/// <summary>
	/// Dictionary ignorierter (nicht angezeigter) Versionen.
	/// </summary>
	public Dictionary<string, string> IgnoredVersions { get; set; } = new();

	/// <summary>
	/// Zeitpunkt der letzten erfolgreichen Abfrage.
	/// </summary>
	public DateTime LastFetched { get; set; } = DateTime.MinValue;
}
