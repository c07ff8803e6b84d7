using Microsoft.Win32;
using System.Windows.Forms;
using ObbeVia.Anmeldung.QuadeNo;

namespace ObbeVia.Anmeldung;

/// <summary>
/// Places of the configuration file. The numeric order is the priority: a file at a lower value
/// shadows the files at the higher ones.
/// </summary>
public enum ConfigLocation
{
    Network,
    Computer,
    User,
    LocalUser
}

/// <summary>
/// The tool's settings, kept as Key=Value lines in ObbeVia.Anmeldung.ini at one of the
/// <see cref="ConfigLocation"/>s.
/// </summary>
public static class AppConfig
{
    private const string FileName = "ObbeVia.Anmeldung.ini";
    private const string AutorunValueName = "ObbeVia.Anmeldung";

    private static string _host = string.Empty;

    /// <summary>Server address; a new one makes <see cref="BaseApiUrl"/> be derived again on its next use.</summary>
    public static string Host
    {
        get => _host;
        set { _host = value; BaseApiUrl = null; }
    }

    public static string ScreeningSystem { get; set; } = string.Empty;
    public static bool Ocr { get; set; }
    public static bool EmailRecognition { get; set; }
    public static bool ClipboardMonitoring { get; set; }
    public static bool CopyEmailToClipboard { get; set; }
    public static bool Autorun { get; set; }
    public static bool HideConfig { get; set; }
    public static Keys ShortcutKeys { get; set; } = Keys.None;
    public static OcrMethod OcrMethod { get; set; } = OcrMethod.StandardTemplateTesseract;

    /// <summary>Host plus "/api"; null until <see cref="InitializeBaseApiUrlAsync"/> ran.</summary>
    public static string? BaseApiUrl { get; private set; }
    public static bool IsInitializingBaseApiUrl { get; private set; }

    /// <summary>Where the file is read from and saved to; without a file the user's place.</summary>
    public static string ConfigDirectory { get; set; } = GetConfigLocationDirectory(ConfigLocation.User);
    public static string ConfigFilePath => Path.Combine(ConfigDirectory, FileName);

    public static Task InitializeBaseApiUrlAsync()
    {
        IsInitializingBaseApiUrl = true;
        BaseApiUrl = string.IsNullOrEmpty(Host) ? null : Host.TrimEnd('/') + "/api";
        IsInitializingBaseApiUrl = false;
        return Task.CompletedTask;
    }

    public static string GetConfigLocationDirectory(ConfigLocation location) => location switch
    {
        ConfigLocation.Network => AppDomain.CurrentDomain.BaseDirectory,
        ConfigLocation.Computer => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ObbeVia"),
        ConfigLocation.User => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ObbeVia"),
        _ => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ObbeVia"),
    };

    public static string GetConfigLocationFilePath(ConfigLocation location) =>
        Path.Combine(GetConfigLocationDirectory(location), FileName);

    public static bool ConfigFileExistsAt(ConfigLocation location) => File.Exists(GetConfigLocationFilePath(location));

    public static bool IsNetworkLocationAvailable() => Directory.Exists(GetConfigLocationDirectory(ConfigLocation.Network));

    public static ConfigLocation? GetActiveConfigLocation() =>
        Enum.GetValues(typeof(ConfigLocation)).Cast<ConfigLocation?>()
            .FirstOrDefault(l => SamePath(GetConfigLocationDirectory(l!.Value), ConfigDirectory));

    private static bool SamePath(string a, string b) =>
        string.Equals(Path.GetFullPath(a).TrimEnd('/', '\\'), Path.GetFullPath(b).TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase);

    /// <summary>Reads the file of the highest-priority place that has one. False without a valid one.</summary>
    public static bool LoadConfiguration()
    {
        ConfigLocation? location = Enum.GetValues(typeof(ConfigLocation)).Cast<ConfigLocation?>()
            .FirstOrDefault(l => ConfigFileExistsAt(l!.Value));
        if (location == null)
            return false;

        ConfigDirectory = GetConfigLocationDirectory(location.Value);
        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (string[] pair in File.ReadAllLines(ConfigFilePath).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
            values[pair[0].Trim()] = pair[1].Trim();
        string Get(string key) => values.TryGetValue(key, out string? value) ? value : string.Empty;
        bool Flag(string key) => bool.TryParse(Get(key), out bool flag) && flag;

        Host = Get(nameof(Host));
        ScreeningSystem = Get(nameof(ScreeningSystem));
        Ocr = Flag(nameof(Ocr));
        EmailRecognition = Flag(nameof(EmailRecognition));
        ClipboardMonitoring = Flag(nameof(ClipboardMonitoring));
        CopyEmailToClipboard = Flag(nameof(CopyEmailToClipboard));
        Autorun = Flag(nameof(Autorun));
        HideConfig = Flag(nameof(HideConfig));
        ShortcutKeys = Enum.TryParse(Get(nameof(ShortcutKeys)), out Keys keys) ? keys : Keys.None;
        OcrMethod = Enum.TryParse(Get(nameof(OcrMethod)), out OcrMethod method) ? method : OcrMethod.StandardTemplateTesseract;
        return ValidateConfiguration();
    }

    public static bool ValidateConfiguration() =>
        !string.IsNullOrWhiteSpace(Host) && (ScreeningSystem == "MammaSoft" || ScreeningSystem == "QuadeNo");

    /// <summary>The file has had one format so far: there is nothing to migrate yet.</summary>
    public static void ApplyVersionMigrations()
    {
    }

    /// <summary>
    /// Writes the file to <see cref="ConfigDirectory"/> and deletes the higher-priority files that
    /// would shadow it (the user agreed to that when choosing the place in ConfigForm).
    /// </summary>
    public static void SaveConfiguration()
    {
        Directory.CreateDirectory(ConfigDirectory);
        File.WriteAllLines(ConfigFilePath, new[]
        {
            "[ObbeVia.Anmeldung]",
            $"{nameof(Host)}={Host}",
            $"{nameof(ScreeningSystem)}={ScreeningSystem}",
            $"{nameof(Ocr)}={Ocr}",
            $"{nameof(EmailRecognition)}={EmailRecognition}",
            $"{nameof(ClipboardMonitoring)}={ClipboardMonitoring}",
            $"{nameof(CopyEmailToClipboard)}={CopyEmailToClipboard}",
            $"{nameof(Autorun)}={Autorun}",
            $"{nameof(HideConfig)}={HideConfig}",
            $"{nameof(ShortcutKeys)}={ShortcutKeys}",
            $"{nameof(OcrMethod)}={OcrMethod}",
        });
        if (GetActiveConfigLocation() is ConfigLocation active)
            for (var higher = ConfigLocation.Network; higher < active; higher++)
                if (ConfigFileExistsAt(higher))
                    File.Delete(GetConfigLocationFilePath(higher));
    }

    /// <summary>
    /// An installation below Program Files. Where the system has no such folder (Linux), none is.
    /// </summary>
    public static bool RunningInProgramFiles() =>
        new[] { Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 }
            .Select(Environment.GetFolderPath)
            .Any(folder => folder.Length > 0 && Application.ExecutablePath.StartsWith(folder, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Enters the tool in the user's Run key while <see cref="Autorun"/> is set, which also keeps
    /// its path current. The entry is only removed when the change is applied now.
    /// </summary>
    public static void UpdateAutorunSetting(bool applyNow)
    {
        using RegistryKey run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
        if (Autorun)
            run.SetValue(AutorunValueName, "\"" + Application.ExecutablePath + "\"");
        else if (applyNow)
            run.DeleteValue(AutorunValueName, false);
    }
}
