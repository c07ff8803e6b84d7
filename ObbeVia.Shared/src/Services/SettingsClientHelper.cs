using System.Threading.Tasks;
using ObbeVia.BO;
using ObbeVia.Interfaces;

namespace ObbeVia.Shared.Services
{
    /// <summary>
    /// Shared client-side settings helpers used by both WPF admin pages and Blazor admin pages.
    /// </summary>
    public static class SettingsClientHelper
    {
        /// <summary>
        /// Loads settings from the server and sets DatabaseFolder as appropriate.
        /// Returns null if settings are not properly configured.
        /// </summary>
        public static async Task<Settings> LoadFromServerAsync(IObbeViaProxy proxy, IAppState appState)
        {
            Settings settings = await proxy.LoadSettingsAsync("");
            // A missing ScreeningSystem is treated as unconfigured, even if other settings exist.
            if (settings == null || string.IsNullOrEmpty(settings.DatabaseSettings?.ScreeningSystem))
                return null; // signal to navigate to configuration screen

            // Standalone uses a local database folder; every other app type stores the server host
            // name in the same field.
            settings.DatabaseSettings.DatabaseFolder = appState.AppType == MMAppType.Standalone ? appState.DatabaseFolder : appState.ServerHostname;
            // This runs after DatabaseFolder is set and before the settings are returned.
            settings.EnsureTypedSettingsLists();
            return settings;
        }

        /// <summary>
        /// Formats who/when for a settings page's "saved from" hint line. Without
        /// a name "unbekannter PC" is shown; without a time only the name.
        /// The time is converted to local PC time.
        /// </summary>
        public static string DescribeModification(string lastModifiedBy, System.DateTime? lastModifiedUtc)
        {
            // The default label is German like the rest of the UI. It is used for null, empty or
            // whitespace-only names.
            var who = string.IsNullOrWhiteSpace(lastModifiedBy) ? "unbekannter PC" : lastModifiedBy;
            return lastModifiedUtc.HasValue
                ? $"{who}, {lastModifiedUtc.Value.ToLocalTime():dd.MM.yyyy HH:mm}"
                : who;
        }
    }
}
