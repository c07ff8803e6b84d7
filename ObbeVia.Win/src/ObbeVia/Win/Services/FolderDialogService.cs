using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using ObbeVia.Interfaces;

namespace ObbeVia.Win.Services;

/// <summary>
/// Folder and save dialogs over MainForm, the client's app config file (JSON with ServerHostname, or
/// DatabaseFolder for a standalone program, and LogLevel) and the mapping between network drives and
/// UNC paths.
/// </summary>
public class FolderDialogService : IFolderDialogService
{
    private readonly MainForm _mainForm;
    private readonly ILogService _logService;

    public FolderDialogService(MainForm mainForm, ILogService logService)
    {
        _mainForm = mainForm;
        _logService = logService;
    }

    [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
    private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

    public static string GetAppConfigFilenameStatic()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ObbeVia", "obbevia.config");
    }

    public string GetAppConfigFilename() => GetAppConfigFilenameStatic();

    /// <summary>
    /// Returns an empty string when the dialog is cancelled.
    /// </summary>
    public string SelectFolder()
    {
        return _mainForm.folderDlg.ShowDialog(_mainForm) == DialogResult.OK ? _mainForm.folderDlg.SelectedPath : string.Empty;
    }

    public string SaveFileAs(string suggestedFileName, string filter)
    {
        using var dialog = new SaveFileDialog { FileName = suggestedFileName, Filter = filter };
        return dialog.ShowDialog(_mainForm) == DialogResult.OK ? dialog.FileName : null!;
    }

    /// <summary>
    /// Keeps the log level the program runs with (read from this file at start).
    /// </summary>
    public bool SaveAppConfig(string databaseFolder, bool isStandalone)
    {
        return SaveAppConfig(databaseFolder, isStandalone, Enum.Parse<MMLogLevel>(_logService.GetMinimumLogLevel()));
    }

    public bool SaveAppConfig(string databaseFolder, bool isStandalone, MMLogLevel logLevel)
    {
        try
        {
            string configFile = GetAppConfigFilenameStatic();
            Directory.CreateDirectory(Path.GetDirectoryName(configFile)!);
            var config = new Dictionary<string, string>
            {
                [isStandalone ? "DatabaseFolder" : "ServerHostname"] = databaseFolder,
                ["LogLevel"] = logLevel.ToString()
            };
            File.WriteAllText(configFile, JsonSerializer.Serialize(config, new JsonSerializerOptions { WriteIndented = true }));
            return true;
        }
        catch (Exception ex)
        {
            _logService.Log(MMLogLevel.Error, "Die lokale Konfigurationsdatei konnte nicht gespeichert werden", ex);
            return false;
        }
    }

    /// <summary>
    /// A UNC path stays as it is, a path on a network drive becomes its UNC path; any other path gives
    /// an empty string.
    /// </summary>
    public string GetNetworkPathIfMapped(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return "";
        if (path.StartsWith(@"\\"))
            return path;
        if (path.Length >= 2 && path[1] == ':' && GetRemoteName(path[..2]) is string unc)
            return unc + path[2..];
        return "";
    }

    /// <summary>
    /// A UNC path below a mapped network drive becomes its drive-letter path; any other path stays as it is.
    /// </summary>
    public string GetMappedDriveIfUnc(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !path.StartsWith(@"\\"))
            return path;

        foreach (DriveInfo drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Network))
        {
            string letter = drive.Name.TrimEnd('\\');
            if (GetRemoteName(letter) is string unc && path.StartsWith(unc, StringComparison.OrdinalIgnoreCase)
                && (path.Length == unc.Length || path[unc.Length] == '\\'))
                return letter + path[unc.Length..];
        }
        return path;
    }

    public FolderOpenResult PrepareOpenFolder(string folder, int timeoutMs = 1500)
    {
        // A share that does not answer is given up after timeoutMs; the probe goes on in the background.
        Task<bool> probe = Task.Run(() => Directory.Exists(folder));
        bool available = probe.Wait(timeoutMs) && probe.Result;
        return new FolderOpenResult
        {
            IsAvailable = available,
            PathToOpen = available ? GetMappedDriveIfUnc(folder) : folder,
            DisplayPath = folder
        };
    }

    public void OpenFolderWinExplorer(string folder)
    {
        try
        {
            Process.Start(new ProcessStartInfo { FileName = "explorer.exe", Arguments = "\"" + folder + "\"", UseShellExecute = true });
        }
        catch (Exception ex)
        {
            _logService.Log(MMLogLevel.Error, "Der Ordner konnte nicht geöffnet werden: " + folder, ex);
        }
    }

    /// <summary>
    /// The UNC path a drive ("Z:") is connected to, or null if it is no network drive.
    /// </summary>
    private static string? GetRemoteName(string drive)
    {
        var remoteName = new StringBuilder(1024);
        int length = remoteName.Capacity;
        return WNetGetConnection(drive, remoteName, ref length) == 0 ? remoteName.ToString() : null;
    }
}
