using System.ComponentModel.DataAnnotations.Schema;

namespace ObbeVia.BO.Doctors;

/// <summary>
/// Eine als ungültig markierte KIM-Adresse.
/// </summary>
public class KimAddressInvalidEntry
{
	/// <summary>
	/// Die KIM-Adresse.
	/// </summary>
	public string KimAddress { get; set; } = string.Empty;

	/// <summary>
	/// Die Begründung, warum die Adresse ungültig ist.
	/// </summary>
	public KimInvalidReason Reason { get; set; }

	/// <summary>
	/// Anzahl, wie oft Mails an diese Adresse mit einem Soft-Bounce fehlgeschlagen sind.
	/// </summary>
	public int SoftBounceCount { get; set; }

	/// <summary>
	/// Zeitpunkt, zu dem die Adresse als ungültig markiert wurde (UTC).
	/// </summary>
	public DateTime CreatedAtUtc { get; set; } = DateTime.UtcNow;

	/// <summary>
	/// Zeitpunkt der letzten Aktualisierung (UTC).
	/// </summary>
	public DateTime LastUpdatedAtUtc { get; set; } = DateTime.UtcNow;

	/// <summary>
	/// Optionaler Hinweis des Bearbeiters.
	/// </summary>
	public string? Note { get; set; }
}
