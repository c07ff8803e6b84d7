namespace ObbeVia.BO.Doctors;

/// <summary>
/// Ein Treffer der Suche im KIM-Verzeichnis (LDAP).
/// </summary>
public class LdapSearchEntry
{
}

/// <summary>
/// Ein Treffer der KBV-Kollegensuche.
/// </summary>
public class KbvSearchEntry
{
}
