/*
 * Groups a primary Doctor with matching Doctors, each match carrying its own integer name and
 * address scores.
 */
namespace ObbeVia.BO.Doctors;

public class SimilarDoctorGroup
{
	public required Doctor Primary { get; set; }
	public double SimilarityScore { get; set; }
	public List<SimilarDoctorMatch> SimilarDoctors { get; set; } = [];
}

public class SimilarDoctorMatch
{
	public required Doctor Doctor { get; set; }
	public int NameScore { get; set; }
	public int AddressScore { get; set; }
}
