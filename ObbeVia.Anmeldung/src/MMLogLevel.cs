namespace ObbeVia.Anmeldung;

/// <summary>
/// Copy of ObbeVia.Interfaces.MMLogLevel (ObbeVia.Interfaces targets net10.0, which this net48
/// tool cannot reference).
/// </summary>
public enum MMLogLevel
{
    Debug,
    Info,
    Warning,
    Error,
    Critical
}
