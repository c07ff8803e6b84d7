/*
 * Holds the client's shared UI state in one object, which the main window registers as a
 * singleton. Each setter that has an event raises it only when the value actually changes, passing
 * the new value along. AppType is always Client, and ClientVersion is read once from the executing
 * assembly. UpdateData is returned only on the day it was fetched.
 */
using System.Reflection;
using ObbeVia.BO;
using ObbeVia.Interfaces;

namespace ObbeVia.Win.Services;

public class AppState : IAppState
{
    public event EventHandler<string>? DatabaseFolderChanged;
    public event EventHandler<string>? ServerHostnameChanged;
    public event EventHandler<bool>? HideSidebarChanged;
    public event EventHandler<bool>? ConnectionChanged;
    public event EventHandler<Settings>? SettingsChanged;
    private bool _hideSidebar;
    private bool _isConnected;
    private UpdateData? _updateData;
    private Settings? _settings;

    private string _databaseFolder = string.Empty;
    public string DatabaseFolder
    {
        get => _databaseFolder;
        set
        {
            // Assigning the same text again raises no event, so subscribers run only on a real
            // change.
            if (_databaseFolder != value)
            {
                _databaseFolder = value;
                DatabaseFolderChanged?.Invoke(this, value);
            }
        }
    }

    private string _serverHostname = string.Empty;
    public string ServerHostname
    {
        get => _serverHostname;
        set
        {
            if (_serverHostname != value)
            {
                _serverHostname = value;
                ServerHostnameChanged?.Invoke(this, value);
            }
        }
    }

    public ISettingsEditor? ActiveSettingsEditor { get; set; }

    public Settings? Settings
    {
        get => _settings;
        set
        {
            if (_settings != value)
            {
                _settings = value;
                SettingsChanged?.Invoke(this, value!);
            }
        }
    }

    public License[]? Licenses { get; set; }

    public Version? ClientVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version ?? new Version(0, 0, 0, 0);

    public bool HideSidebar
    {
        get => _hideSidebar;
        set
        {
            if (_hideSidebar != value)
            {
                _hideSidebar = value;
                HideSidebarChanged?.Invoke(this, value);
            }
        }
    }

    public MMAppType AppType { get => MMAppType.Client; }

    public bool IsConnected
    {
        get => _isConnected;
        set
        {
            if (_isConnected != value)
            {
                _isConnected = value;
                ConnectionChanged?.Invoke(this, value);
            }
        }
    }

    /// <summary>
    /// Starts at the settings help page until another page sets a different address.
    /// </summary>
    public string? HelpURL { get; set; } = "Help/Settings";

    public UpdateData? UpdateData
    {
        get
        {
            // Data fetched on an earlier day reads as null even though the field still holds it.
            // Because LastFetched must equal today's midnight exactly, a value that includes a
            // time of day never matches.
            if (_updateData == null || _updateData.LastFetched != DateTime.Today)
                return null;

            return _updateData;
        }

        set
        {
            _updateData = value;
        }
    }

    /// <summary>
    /// A single instance is created with the state object and kept for its whole lifetime, since
    /// the property has no setter.
    /// </summary>
    public BackgroundStates BackgroundStates { get; } = new BackgroundStates();
}
