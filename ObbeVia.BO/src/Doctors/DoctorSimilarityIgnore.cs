namespace ObbeVia.BO.Doctors;

/// <summary>
/// Eine Doctor-Paarung, die in der Identischen-Ärzte-Ansicht nicht mehr angezeigt wird.
/// </summary>
public class DoctorSimilarityIgnore
{
	/// <summary>
	/// Normalisierter Hash des ersten gepaarten Arztes.
	/// </summary>
	public string NormalizedHashA { get; set; } = string.Empty;

	/// <summary>
	/// Normalisierter Hash des zweiten gepaarten Arztes.
	/// </summary>
	public string NormalizedHashB { get; set; } = string.Empty;

	/// <summary>
	/// UTC-Zeitpunkt, zu dem die Paarung ignoriert wurde.
	/// </summary>
	public DateTime CreatedAtUtc { get; set; } = DateTime.UtcNow;
}
