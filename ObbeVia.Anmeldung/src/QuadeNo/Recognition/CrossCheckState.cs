namespace ObbeVia.Anmeldung.QuadeNo.Recognition;

/// <summary>
/// Result of reading the case number a second time with another engine (cross-check methods).
/// </summary>
public enum CrossCheckState
{
    NotRun = 0,
    NotApplicable,
    Confirmed,
    Unconfirmed,
    Mismatch
}
