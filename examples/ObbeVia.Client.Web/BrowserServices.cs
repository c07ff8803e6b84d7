using Microsoft.JSInterop;
using ObbeVia.Interfaces;

namespace ObbeVia.Client.Web;

/// <summary>
/// The help window (ObbeVia.Win's HelpWindowService and HelpForm) as one browser window named "ObbeViaHilfe":
/// each request loads the help page into it, and the host page shows it in HelpApp.
/// </summary>
public class BrowserHelpWindowService(IJSRuntime js) : IHelpWindowService
{
    public event EventHandler<string>? NavigateRequested { add { } remove { } }

    public void ShowHelpWindow(string url) => _ = js.InvokeVoidAsync("open", url, "ObbeViaHilfe");
}

/// <summary>
/// ObbeVia.Win's FolderDialogService in the browser: no browser dialog gives a path on this machine, so the dialogs
/// answer as cancelled (paths are typed into the fields); there are no drive letters to map and no local app
/// config (the server address comes from the command line).
/// </summary>
public class BrowserFolderDialogService : IFolderDialogService
{
    public string SelectFolder() => string.Empty;

    public string SaveFileAs(string suggestedFileName, string filter) => null!;

    public string GetAppConfigFilename() => Path.Combine(AppContext.BaseDirectory, "obbevia.config");

    public bool SaveAppConfig(string databaseFolder, bool isStandalone) => true;

    public bool SaveAppConfig(string databaseFolder, bool isStandalone, MMLogLevel logLevel) => true;

    public string GetNetworkPathIfMapped(string path) => path;

    public void OpenFolderWinExplorer(string folder) { }

    public FolderOpenResult PrepareOpenFolder(string folder, int timeoutMs = 1500) =>
        new() { IsAvailable = Directory.Exists(folder), PathToOpen = folder, DisplayPath = folder };

    public string GetMappedDriveIfUnc(string path) => path;
}
