namespace ObbeVia.Interfaces;

/// <summary>
/// Folder and file dialogs plus app config and network path helpers supplied by the host platform.
/// </summary>
public interface IFolderDialogService
{
    /// <summary>
    /// Will show a native window to select a folder, if not should get search all drive for obbevia.config
    /// </summary>
    string SelectFolder();

    /// <summary>
    /// Shows a save file dialog and returns the chosen file path, or null if cancelled.
    /// </summary>
    /// <param name="suggestedFileName">The default file name shown in the dialog.</param>
    /// <param name="filter">Pipe-separated filter string, e.g. "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*".</param>
    /// <returns>Chosen file path or null.</returns>
    string SaveFileAs(string suggestedFileName, string filter);

    string GetAppConfigFilename();

    /// <summary>
    /// The overload without a log level leaves the log level choice to the implementation.
    /// </summary>
    bool SaveAppConfig(string databaseFolder, bool isStandalone);

    bool SaveAppConfig(string databaseFolder, bool isStandalone, MMLogLevel logLevel);
    
    /// <summary>
    /// Intended to map a drive-letter path to its network form; GetMappedDriveIfUnc goes the other
    /// way.
    /// </summary>
    string GetNetworkPathIfMapped(string path);

    void OpenFolderWinExplorer(string folder);

    /// <summary>
    /// Probes whether <paramref name="folder"/> is reachable within
    /// <paramref name="timeoutMs"/> and resolves a UNC path to its drive-letter
    /// form when one is mapped. Decouples UI dispatchers from the probe so a
    /// slow network mount cannot stall the UI thread.
    /// </summary>
    FolderOpenResult PrepareOpenFolder(string folder, int timeoutMs = 1500);

    string GetMappedDriveIfUnc(string path);
}
