/*
 * Appends formatted log lines to a file per local date and echoes each line to the console; the
 * minimum level is fixed when the service is built. Log builds the whole line first and then
 * writes it under a lock, so concurrent callers do not interleave inside the file. GetLogFilePath
 * is evaluated again on every write, so the first entry after midnight starts the next day's file.
 */
using System.Text.Json;
using ObbeVia.Interfaces;

namespace ObbeVia.Server.Services;

/// <summary>
/// Writes "[yyyy-MM-dd HH:mm:ss.fff] [Level] message" lines to one file per day in the log folder;
/// entries below the minimum level are dropped.
/// </summary>
public class ServerLogService : ILogService
{
    private readonly object _lock = new();
    private readonly string _logFolder;
    private readonly MMLogLevel _minimumLevel;

    public ServerLogService(string logFolder, MMLogLevel minimumLevel)
    {
        _logFolder = logFolder;
        _minimumLevel = minimumLevel;
        Directory.CreateDirectory(logFolder);
    }

    public void Log(MMLogLevel level, string message, object? data = null)
    {
        // Compares the enum's numeric values, so only levels declared at or after the minimum are
        // kept.
        if (level < _minimumLevel)
            return;
        // An exception goes on the following lines as its full ToString text. Other data is
        // appended as JSON, or as its ToString when serialisation throws.
        string details = data switch
        {
            null => "",
            Exception ex => Environment.NewLine + ex,
            _ => " " + TrySerialize(data)
        };
        string line = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [{level}] {message}{details}";
        lock (_lock)
        {
            File.AppendAllText(GetLogFilePath(), line + Environment.NewLine);
        }
        Console.WriteLine(line);
    }

    public string GetMinimumLogLevel() => _minimumLevel.ToString();

    public string GetLogFilePath() => Path.Combine(_logFolder, $"ObbeVia.Server_{DateTime.Now:yyyy-MM-dd}.log");

    private static string TrySerialize(object data)
    {
        try { return JsonSerializer.Serialize(data); }
        catch { return data.ToString() ?? ""; }
    }
}
