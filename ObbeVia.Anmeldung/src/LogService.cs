namespace ObbeVia.Anmeldung;

/// <summary>
/// Writes the tool's log as text lines to ObbeVia.Anmeldung.log in <see cref="LogDirectory"/>.
/// </summary>
public static class LogService
{
    private static readonly object _sync = new();

    public static string LogDirectory { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// <paramref name="data"/> (an exception or any object) follows the message. A log that cannot
    /// be written is skipped, so logging never stops the tool.
    /// </summary>
    public static void Log(MMLogLevel level, string message, object? data = null)
    {
        string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{(data == null ? "" : " | " + data)}";
        try
        {
            lock (_sync)
                File.AppendAllText(Path.Combine(LogDirectory, "ObbeVia.Anmeldung.log"), line + Environment.NewLine);
        }
        catch (Exception)
        {
        }
    }
}
