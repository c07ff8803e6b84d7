/*
 * Gathers server status for a status page that needs no login. OnGetAsync fills the public
 * properties the page reads: the version comes from the assembly, the database folder and mail
 * address from the injected app state, the port from a JSON file beside the executable, and the
 * start time from the current process. Licenses come from the license manager. When no mail
 * address is set, or when the fetch throws, they come from the licenses already held in app state.
 * In every case they are sorted by module display name. The page calls the public helpers for each
 * license to render its type, expiry text and a status with a CSS class.
 */
using ObbeVia.BO;
using ObbeVia.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace ObbeVia.Server.Pages
{
    [AllowAnonymous]
    public class ServerStatusModel : PageModel
    {
        private readonly IAppState _appState;
        private readonly ILogService _logService;

        public string ServerVersion { get; set; } = string.Empty;
        public string DatabaseFolder { get; set; } = string.Empty;
        /// <summary>
        /// Default port, which is also what ReadPortFromConfig returns when the config file gives
        /// no usable value.
        /// </summary>
        public int ServerPort { get; set; } = 8109;
        public DateTime ServerStartTime { get; set; } = DateTime.Now;
        public string ServerState { get; set; } = "wird geprüft...";
        public string ServerStateCssClass { get; set; } = "";
        public string DbState { get; set; } = "wird geprüft...";
        public string DbStateCssClass { get; set; } = "";
        public IReadOnlyList<License> Licenses { get; private set; } = Array.Empty<License>();
        public string LicenseAddress { get; set; } = string.Empty;

        public ServerStatusModel(IAppState appState, ILogService logService)
        {
            _appState = appState;
            _logService = logService;
        }

        public async Task OnGetAsync()
        {
            try
            {
                // Serverversion aus der Assembly-Version zusammensetzen
                Version? version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                ServerVersion = version != null
                    ? $"{version.Major}.{version.Minor}.{version.Build}"
                    : "0.0.0";

                // Datenbankverzeichnis aus AppState
                DatabaseFolder = _appState?.DatabaseFolder ?? string.Empty;



                // Runs before LicenseAddress is set; it reads the same mail address itself and
                // uses it as its lookup key.
                await RefreshLicensesAsync();



                LicenseAddress = _appState?.Settings?.DatabaseSettings?.PracticeMailAddress ?? string.Empty;


                // Port aus Konfigurationsdatei lesen (falls vorhanden)
                ServerPort = ReadPortFromConfig();

                // Serverstartzeit aus dem laufenden Prozess
                ServerStartTime = System.Diagnostics.Process.GetCurrentProcess().StartTime;

                // There are three outcomes. No folder means the server is unconfigured. Both
                // database files present plus a live connection means it is healthy. Anything else
                // is a warning. The second test reads _appState.IsConnected without a null check,
                // but it is only reached when DatabaseFolder is non-empty, and that value came
                // from _appState, so _appState was non-null.
                if (string.IsNullOrEmpty(DatabaseFolder))
                {
                    ServerState = "Der Server ist noch nicht konfiguriert.";
                    ServerStateCssClass = "status-error";
                    DbState = "nicht verfügbar";
                    DbStateCssClass = "status-error";
                }
                else if (System.IO.File.Exists(Path.Combine(DatabaseFolder, "ObbeVia.config.db"))
                    && System.IO.File.Exists(Path.Combine(DatabaseFolder, "ObbeVia.healthy.db")) && _appState.IsConnected)
                {
                    ServerState = "Server läuft korrekt";
                    ServerStateCssClass = "status-ok";
                    DbState = "verfügbar";
                    DbStateCssClass = "status-ok";
                }
                else
                {
                    ServerState = "Der Server ist konfiguriert, aber die Datenbanken sind nicht erreichbar";
                    ServerStateCssClass = "status-warning";
                    DbState = "nicht verfügbar";
                    DbStateCssClass = "status-error";
                }
            }
            catch (Exception ex)
            {
                // Only the server state is overwritten here. DbState keeps its previous value,
                // which is still the initial "wird geprüft..." if the failure happened before the
                // status branch.
                ServerState = "Fehler beim Abrufen des Serverstatus: " + ex.Message;
                ServerStateCssClass = "status-error";
            }
        }

        public string GetModuleDisplayName(string module)
        {
            if (string.IsNullOrWhiteSpace(module))
            {
                return "Unbekanntes Modul";
            }

            // The lookup ignores case, so "WebPortal" maps to "Web-Portal"; unknown module keys
            // are shown exactly as given.
            return ModuleNames.TryGetValue(module, out string? displayName) ? displayName : module;
        }

        public string GetLicenseType(License license)
        {
            // Beta takes precedence over demo, so a license flagged as both is shown as
            // "Betaversion".
            if (license.Betaversion)
            {
                return "Betaversion";
            }

            return license.Demoversion ? "Demoversion" : "Lizenz";
        }

        public string GetValidToText(License license)
        {
            return license.ValidTo.HasValue
                ? license.ValidTo.Value.ToString("dd.MM.yyyy")
                : "unbefristet";
        }

        /// <summary>
        /// The order of checks matters. Validity is tested first, then the reasons for invalidity
        /// one after another, so an expired license that is also locked is reported as expired.
        /// </summary>
        public (string Text, string CssClass) GetLicenseStatus(License license)
        {
            DateOnly today = DateOnly.FromDateTime(DateTime.Now);
            string baseText = GetLicenseType(license);

            if (license.IsValid())
            {
                // Warns when expiry is less than seven days away. With today being the 10th, a
                // ValidTo of the 16th is before the 17th and warns, while a ValidTo of the 17th
                // shows as plain valid.
                if (license.ValidTo.HasValue && license.ValidTo.Value < today.AddDays(7))
                {
                    return (
                        Text: "gültige " + baseText + " (läuft bald ab)",
                        CssClass: "license-warning"
                    );
                }

                return ("gültige " + baseText, "license-ok");
            }

            if (license.ValidFrom > today)
            {
                return (
                    Text: baseText + " noch nicht gültig",
                    CssClass: "license-warning"
                );
            }

            if (license.ValidTo.HasValue && license.ValidTo.Value < today)
            {
                return ("abgelaufene " + baseText, "license-error");
            }

            if (license.Locked)
            {
                return ("gesperrte " + baseText, "license-error");
            }

            // Reached when IsValid is false but neither a date check nor the lock flag explains
            // why.
            return ("ungültige " + baseText, "license-error");
        }

        /// <summary>
        /// Fills Licenses. Every path, including failures, ends with the list sorted
        /// case-insensitively by display name under the current culture.
        /// </summary>
        private async Task RefreshLicensesAsync()
        {
            try
            {
                string key = _appState?.Settings?.DatabaseSettings?.PracticeMailAddress ?? string.Empty;

                // Without a mail address there is no key to fetch with, so the licenses cached in
                // app state are used instead.
                if (string.IsNullOrWhiteSpace(key))
                {
                    Licenses = (_appState?.Licenses ?? Array.Empty<License>())
                        .OrderBy(l => GetModuleDisplayName(l.Module), StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();
                    return;
                }

                // The manager is initialized with this page's log service and app state right
                // before each fetch.
                ObbeVia.BL.Common.LicenseManager.Initialize(_logService, _appState);

                var licenses = await ObbeVia.BL.Common.LicenseManager.GetLicensesAsync(key, true);

                // Sortieren, Array
                Licenses = licenses
                    .OrderBy(l => GetModuleDisplayName(l.Module), StringComparer.CurrentCultureIgnoreCase)
                    .ToArray();
            }
            catch
            {
                // Any failure during initialization or fetching falls back to the cached licenses,
                // so the list is not left empty.
                Licenses = (_appState?.Licenses ?? Array.Empty<License>())
                    .OrderBy(l => GetModuleDisplayName(l.Module), StringComparer.CurrentCultureIgnoreCase)
                    .ToArray();
            }
        }

        /// <summary>
        /// Reads the Port property from ObbeVia.Server.config.json in the application base
        /// directory. A missing file, a missing property, malformed JSON or an unparsable value all
        /// yield 8109.
        /// </summary>
        private int ReadPortFromConfig()
        {
            try
            {
                string configFile = Path.Combine(AppContext.BaseDirectory, "ObbeVia.Server.config.json");
                if (System.IO.File.Exists(configFile))
                {
                    using JsonDocument doc = JsonDocument.Parse(System.IO.File.ReadAllText(configFile));
                    JsonElement root = doc.RootElement;

                    if (root.TryGetProperty("Port", out JsonElement portElement))
                    {
                        // GetRawText keeps JSON quotes, so "Port": 8110 returns 8110, but "Port":
                        // "8110" fails to parse and falls through to the default.
                        if (int.TryParse(portElement.GetRawText(), out int port))
                        {
                            return port;
                        }
                    }
                }
            }
            catch { }

            return 8109;
        }

        /// <summary>
        /// Keys compare case-insensitively; GetModuleDisplayName uses this table both for display
        /// and for sorting licenses.
        /// </summary>
        private static readonly Dictionary<string, string> ModuleNames =
            new(StringComparer.OrdinalIgnoreCase)
            {
                { "healthyNotifications", "unauffällige Benachrichtigungen" },
                { "abnormalNotifications", "auffällige Benachrichtigungen" },
                { "doctorsNotifications", "monatliche Sammelbriefe (Ärzte)" },
                { "webPortal", "Web-Portal" }
            };

    }
}
