namespace ObbeVia.Anmeldung;

/// <summary>
/// Copy of ObbeVia.Interfaces.MMLogLevel (002_ObbeViaInterfaces targets net10.0, which this net48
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
