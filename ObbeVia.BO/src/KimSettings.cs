/*
 * Holds the KIM directory lookup configuration as an EF Core owned type, so its values are stored
 * with the owning Settings entity rather than in a table of their own; LDAP connection,
 * client-certificate and colleague-search options all start with defaults.
 */
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.BO;

[Owned]
/// <summary>
/// Settings for KIM (Kommunikation im Medizinwesen) / LDAP integration
/// </summary>
public class KimSettings
{
	public int UpdateKimAfterDays { get; set; } = 30;
	public string LdapServer { get; set; } = "";
	/// <summary>
	/// 636 is the standard LDAPS port, matching LdapUseSsl defaulting to true.
	/// </summary>
	public int LdapPort { get; set; } = 636;
	public string LdapBaseDn { get; set; } = "dc=data,dc=vzd";
	public string LdapUser { get; set; } = "";
	public string LdapPassword { get; set; } = "";
	public LdapAuthMode LdapAuthMode { get; set; }
	public byte[]? LdapClientCertificate { get; set; }
    public string LdapClientCertificatePassword { get; set; } = "";
    public string LdapClientCertificateSubject { get; set; } = ""; 
    public string LdapClientCertificateThumbprint { get; set; } = "";
    public DateTime? LdapClientCertificateNotAfter { get; set; }
	public bool LdapUseSsl { get; set; } = true;
	public int LdapTimeout { get; set; } = 30000;
	public bool KbvKollegenUse { get; set; } = true;
	public bool AcceptSameLanr { get; set; } = false;
	public string KbvKollegenUrl { get; set; } = "https://fhir-kollegensuche.kv-safenet.de/FHIR4/";
	public string KbvKollegenKimUrl { get; set; } = "https://kollegensuche.kv-safenet.de/api/kim";
	public bool UseHealthyImports { get; set; } = false;
}
