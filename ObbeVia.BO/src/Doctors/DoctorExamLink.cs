using System.ComponentModel.DataAnnotations.Schema;

namespace ObbeVia.BO.Doctors;

/// <summary>
/// Eine Zuordnung eines Arztes zu einer Untersuchung.
/// </summary>
public class DoctorExamLink
{
	/// <summary>
	/// Untersuchung, für die die Zuordnung gilt.
	/// </summary>
	public int ExamID { get; set; }

	/// <summary>
	/// Normalisierter Hash des Ziel-Alias; <see langword="null"/>, wenn keiner gesetzt ist.
	/// </summary>
	public string? AliasNormalizedHash { get; set; }

	/// <summary>
	/// Normalisierter Hash des zugeordneten Arztes.
	/// </summary>
	public string DoctorNormalizedHash { get; set; } = string.Empty;
}
