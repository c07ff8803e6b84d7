using ObbeVia.BO;
using ObbeVia.Interfaces;

namespace ObbeVia.Server.Services;

/// <summary>
/// The server's single app state, shared by controllers, pages, background services and managers.
/// </summary>
public class ServerAppState : IAppState
{
    private Settings _settings = new();
    private bool _isConnected;
    private UpdateData? _updateData;

    public event EventHandler<string>? DatabaseFolderChanged;
    public event EventHandler<string>? ServerHostnameChanged;
    public event EventHandler<bool>? HideSidebarChanged;
    public event EventHandler<bool>? ConnectionChanged;
    public event EventHandler<Settings>? SettingsChanged;

    public string DatabaseFolder { get; set; } = string.Empty;
    public string ServerHostname { get; set; } = string.Empty;
    public License[] Licenses { get; set; } = [];
    public bool HideSidebar { get; set; }
    public Version ClientVersion { get; } = typeof(ServerAppState).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);
    public MMAppType AppType => MMAppType.Server;
    public string HelpURL { get; set; } = string.Empty;
    public ISettingsEditor? ActiveSettingsEditor { get; set; }
    public BackgroundStates BackgroundStates { get; } = new();

    public Settings Settings
    {
        get => _settings;
        set
        {
            _settings = value;
            SettingsChanged?.Invoke(this, value);
        }
    }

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
    /// Update information is valid for the day it was fetched; afterwards (or before any fetch) null, so callers fetch anew.
    /// </summary>
    public UpdateData? UpdateData
    {
        get => _updateData?.LastFetched.Date == DateTime.Today ? _updateData : null;
        set => _updateData = value;
    }
}
