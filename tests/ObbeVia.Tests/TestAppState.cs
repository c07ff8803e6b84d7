/*
 * Supplies an IAppState for tests. The database folder is set both on the state and inside its
 * settings, every settings list is created up front, and the licence array starts empty. The
 * change events ignore their subscribers, so attached handlers never run. TestLog collects log
 * entries in memory so tests can inspect them.
 */
using ObbeVia.BO;
using ObbeVia.Interfaces;

namespace ObbeVia.Tests;

/// <summary>
/// App state and log of a test: settings with every module's lists, no licence unless the test gives one.
/// </summary>
public sealed class TestAppState : IAppState
{
	public TestAppState(string databaseFolder)
	{
		DatabaseFolder = databaseFolder;
		// The settings keep their own copy of the folder path, so both copies are set.
		Settings.DatabaseSettings.DatabaseFolder = databaseFolder;
		Settings.EnsureTypedSettingsLists();
	}

	public string DatabaseFolder { get; set; }
	public string ServerHostname { get; set; } = "";
	public Settings Settings { get; set; } = new();
	public License[] Licenses { get; set; } = [];
	public bool HideSidebar { get; set; }
	public Version ClientVersion { get; } = new(1, 0, 0, 0);
	public MMAppType AppType { get; init; } = MMAppType.Server;
	public bool IsConnected { get; set; } = true;
	public string HelpURL { get; set; } = "";
	public UpdateData UpdateData { get; set; } = new();
	public ISettingsEditor? ActiveSettingsEditor { get; set; }
	public BackgroundStates BackgroundStates { get; } = new();
	/// <summary>
	/// The empty add and remove accessors discard every handler, so nothing attached here is ever
	/// called.
	/// </summary>
	public event EventHandler<string>? DatabaseFolderChanged { add { } remove { } }
	public event EventHandler<string>? ServerHostnameChanged { add { } remove { } }
	public event EventHandler<bool>? HideSidebarChanged { add { } remove { } }
	public event EventHandler<bool>? ConnectionChanged { add { } remove { } }
	public event EventHandler<Settings>? SettingsChanged { add { } remove { } }

	/// <summary>A licence object for the module, as the licence server would hand it over.</summary>
	public void GrantLicense(string module) =>
		Licenses = [.. Licenses, new License { Module = module, ValidFrom = DateOnly.FromDateTime(DateTime.Today) }];
}

public sealed class TestLog : ILogService
{
	public List<(MMLogLevel Level, string Message)> Entries { get; } = [];
	public void Log(MMLogLevel level, string message, object? data = null)
	{
		// The lock guards against several threads logging at once. An Exception passed as data is
		// appended after a colon; any other data is dropped.
		lock (Entries) Entries.Add((level, message + (data is Exception ex ? ": " + ex : "")));
	}
	public string GetMinimumLogLevel() => "Debug";
	public string GetLogFilePath() => "";
}
