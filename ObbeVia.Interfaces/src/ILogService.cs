using ObbeVia.BO.Common;

namespace ObbeVia.Interfaces;

/// <summary>
/// Ordered from least to most severe, so the numeric order can serve as a minimum threshold.
/// </summary>
public enum MMLogLevel
{
    Debug,
    Info,
    Warning,
    Error,
    Critical
}

/// <summary>
/// GetMinimumLogLevel returns the level as a string rather than MMLogLevel.
/// </summary>
public interface ILogService
{
    void Log(MMLogLevel level, string message, object? data = null);

    /// <summary>
    /// Get current minimum log level
    /// </summary>
    string GetMinimumLogLevel();
    
    /// <summary>
    /// Returns the full path to the current log file.
    /// </summary>
    string GetLogFilePath();
}
