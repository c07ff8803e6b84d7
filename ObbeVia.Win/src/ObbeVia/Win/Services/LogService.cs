using System.Text.Json;
using ObbeVia.Interfaces;

namespace ObbeVia.Win.Services;

/// <summary>
/// Writes "[yyyy-MM-dd HH:mm:ss.fff] [Level] message" lines to one file per day in <see cref="LogDirectory"/>
/// (MainForm sets it to the folder of the app config file); entries below <see cref="MinimumLogLevel"/> are
/// dropped, and nothing is written while no folder is set. A log that cannot be written is skipped.
/// </summary>
public class LogService : ILogService
{
    private readonly object _lock = new();

    public string? LogDirectory { get; set; }

    public MMLogLevel MinimumLogLevel { get; set; } = MMLogLevel.Warning;

    /// <summary>
    /// "Client" when a server is configured; part of the file name.
    /// </summary>
    public string AppType { get; set; } = "";

    public void Log(MMLogLevel level, string message, object? data = null)
    {
        if (level < MinimumLogLevel || string.IsNullOrEmpty(LogDirectory))
            return;

        string details = data switch
        {
            null => "",
            Exception ex => Environment.NewLine + ex,
            _ => " " + TrySerialize(data)
        };
        string line = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [{level}] {message}{details}";
        try
        {
            lock (_lock)
                File.AppendAllText(GetLogFilePath(), line + Environment.NewLine);
        }
        catch (Exception)
        {
        }
    }

    public string GetMinimumLogLevel() => MinimumLogLevel.ToString();

    public string GetLogFilePath() =>
        Path.Combine(LogDirectory ?? "", $"ObbeVia{(AppType == "" ? "" : "." + AppType)}_{DateTime.Now:yyyy-MM-dd}.log");

    private static string TrySerialize(object data)
    {
        try { return JsonSerializer.Serialize(data); }
        catch { return data.ToString() ?? ""; }
    }
}
