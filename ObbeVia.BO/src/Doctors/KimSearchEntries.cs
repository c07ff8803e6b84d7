namespace ObbeVia.BO.Doctors;

/// <summary>
/// Ein Treffer der Suche im KIM-Verzeichnis (LDAP).
/// </summary>
public class LdapSearchEntry
{
	public string Dn { get; set; } = string.Empty;
	public string DisplayName { get; set; } = string.Empty;
	public string Titel { get; set; } = string.Empty;
	public string Vorname { get; set; } = string.Empty;
	public string Nachname { get; set; } = string.Empty;
	public string StrasseHnr { get; set; } = string.Empty;
	public string PLZ { get; set; } = string.Empty;
	public string Ort { get; set; } = string.Empty;
	public string TelematikId { get; set; } = string.Empty;
	public string Lanr { get; set; } = string.Empty;
	/// <summary>
	/// Empty by default, not null. A hit may carry several KIM addresses.
	/// </summary>
	public List<string> KimAddresses { get; set; } = [];
	/// <summary>
	/// Further attributes by name, with one string value per key.
	/// </summary>
	public Dictionary<string, string> Attributes { get; set; } = [];
}

/// <summary>
/// Ein Treffer der KBV-Kollegensuche.
/// </summary>
public class KbvSearchEntry
{
	/// <summary>
	/// Holds the name in one field, unlike LdapSearchEntry, which splits it into Titel, Vorname and
	/// Nachname.
	/// </summary>
	public string Id { get; set; } = string.Empty;
	public string Name { get; set; } = string.Empty;
	public string StrasseHnr { get; set; } = string.Empty;
	public string PLZ { get; set; } = string.Empty;
	public string Ort { get; set; } = string.Empty;
	public List<string> KimAddresses { get; set; } = [];
}
