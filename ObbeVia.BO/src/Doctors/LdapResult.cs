/*
 * Data record for one LDAP lookup result: filter, ratio, similarity scores and attribute values.
 */
namespace ObbeVia.BO.Doctors;

public class LdapResult
{
	public string Dn {  get; set; } = string.Empty;
	public string Filter { get; set; } = string.Empty;
	public int Ratio { get; set; }
	public string SimilarityScores { get; set; } = "{}";
	public Dictionary<string, string> Attributes { get; set; } = [];
}
