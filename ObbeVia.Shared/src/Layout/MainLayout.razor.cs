using Microsoft.AspNetCore.Components;
using ObbeVia.BO;
using ObbeVia.Interfaces;

namespace ObbeVia.Shared.Layout
{
    /// <summary>
    /// Rahmen aller Seiten: Seitenleiste mit den Bereichen, Hilfe-Schaltfläche, Fortschritt der
    /// Hintergrundaufgaben und Benachrichtigungen. Beim Programmstart werden die Einstellungen vom
    /// Server geladen; fehlen sie, geht es zur Ersteinrichtung (/welcome).
    /// </summary>
    public partial class MainLayout : LayoutComponentBase, IDisposable
    {
        [Inject] private IAppState AppState { get; set; } = null!;
        [Inject] private IObbeViaProxy Proxy { get; set; } = null!;
        [Inject] private IHelpWindowService HelpWindowService { get; set; } = null!;
        [Inject] private ToastService ToastService { get; set; } = null!;
        [Inject] private ILogService _logger { get; set; } = null!;
        [Inject] private NavigationManager Navigation { get; set; } = null!;

        /// <summary>
        /// Abstand, in dem der Stand der Hintergrundaufgaben beim Server abgefragt wird.
        /// </summary>
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(2);

        /// <summary>
        /// False until the start check has finished; the pages are rendered only afterwards, so
        /// they always find AppState.Settings loaded (or are on the welcome wizard).
        /// </summary>
        private bool _ready;
        private bool _polling;
        private Timer? _pollTimer;
        private readonly HashSet<string> _cancelling = new();

        /// <summary>
        /// One background job as shown in the sidebar. Cancel is null for jobs the server cannot
        /// cancel (printing, returned-mail check).
        /// </summary>
        private sealed record BackgroundJob(string Key, string Title, BackgroundState State, Func<Task<bool>>? Cancel);

        private BackgroundJob[] Jobs =>
        [
            new("mailing", "E-Mail-Versand", AppState.BackgroundStates.Mailing, () => Proxy.CancelMailingAsync("")),
            new("kim", "KIM-Versand", AppState.BackgroundStates.Kim, () => Proxy.CancelKimAsync("")),
            new("printing", "Druck-Dokumente werden erstellt", AppState.BackgroundStates.Printing, null),
            new("imap", "Rückläufer werden geprüft", AppState.BackgroundStates.Imap, null)
        ];

        protected override async Task OnInitializedAsync()
        {
            AppState.HideSidebarChanged += OnHideSidebarChanged;
            foreach (var job in Jobs)
                job.State.StateChanged += OnBackgroundStateChanged;

            if (AppState.Settings == null)
                await LoadSettingsOnStartAsync();

            _ready = true;
            _pollTimer = new Timer(_ => OnPollTimer(), null, PollInterval, PollInterval);
        }

        private void OnPollTimer()
        {
            try
            {
                _ = InvokeAsync(PollBackgroundStatesAsync);
            }
            catch (ObjectDisposedException)
            {
                // The window is closing.
            }
        }

        /// <summary>
        /// Erststart-Prüfung: Ohne Server-Adresse, ohne erreichbaren Server oder ohne konfigurierte
        /// Einstellungen geht es zur Ersteinrichtung.
        /// </summary>
        private async Task LoadSettingsOnStartAsync()
        {
            Settings? settings = null;
            if (!string.IsNullOrEmpty(AppState.ServerHostname))
            {
                try
                {
                    // Null means the server has no settings yet (or no screening system chosen).
                    settings = await Services.SettingsClientHelper.LoadFromServerAsync(Proxy, AppState);
                }
                catch (Exception ex)
                {
                    _logger.Log(MMLogLevel.Warning, "Einstellungen konnten beim Programmstart nicht vom Server geladen werden", ex.Message);
                    ToastService.ShowToast(new ToastOption
                    {
                        Title = "Keine Verbindung zum Server",
                        Content = "Die Einstellungen konnten nicht vom Server geladen werden: " + ex.Message,
                        Type = ToastType.Error
                    });
                }
            }

            if (settings == null)
            {
                if (!Navigation.ToBaseRelativePath(Navigation.Uri).StartsWith("welcome", StringComparison.OrdinalIgnoreCase))
                    Navigation.NavigateTo("/welcome");
                return;
            }

            AppState.Settings = settings;
            AppState.IsConnected = true;
        }

        /// <summary>
        /// Holt den Stand der Hintergrundaufgaben vom Server. Endet dabei eine Aufgabe, wird
        /// TaskCompleted ausgelöst, damit die Seiten ihre Daten neu laden.
        /// </summary>
        private async Task PollBackgroundStatesAsync()
        {
            // A slow answer must not stack further requests; without settings there is no server
            // to ask yet (welcome wizard).
            if (_polling || AppState.Settings == null)
                return;

            _polling = true;
            try
            {
                var states = await Proxy.GetBackgroundStatesAsync();
                if (states == null)
                    return;

                var wasRunning = Jobs.Select(j => j.State.IsRunning).ToArray();
                AppState.BackgroundStates.UpdateFrom(states);
                var isRunning = Jobs.Select(j => j.State.IsRunning).ToArray();

                if (wasRunning.Zip(isRunning).Any(r => r.First && !r.Second))
                    AppState.BackgroundStates.OnTaskCompleted();
            }
            catch (Exception ex)
            {
                // The next tick tries again; a lost connection shows on the pages themselves.
                _logger.Log(MMLogLevel.Debug, "Status der Hintergrundaufgaben konnte nicht abgefragt werden", ex.Message);
            }
            finally
            {
                _polling = false;
            }
        }

        private async Task CancelAsync(BackgroundJob job)
        {
            if (job.Cancel == null || !_cancelling.Add(job.Key))
                return;

            try
            {
                bool found = await job.Cancel();
                ToastService.ShowToast(found
                    ? new ToastOption { Title = job.Title + " wird abgebrochen", Content = "Bereits verschickte Nachrichten bleiben verschickt.", Type = ToastType.Info }
                    : new ToastOption { Title = "Nichts abzubrechen", Content = "Es läuft derzeit kein " + job.Title + ".", Type = ToastType.Info });
            }
            catch (Exception ex)
            {
                ToastService.ShowToast(new ToastOption { Title = "Abbruch nicht möglich", Content = ex.Message, Type = ToastType.Error });
            }
            finally
            {
                _cancelling.Remove(job.Key);
            }
        }

        private void ShowHelp()
        {
            HelpWindowService.ShowHelpWindow(AppState.HelpURL);
        }

        private void OnHideSidebarChanged(object? sender, bool hide)
        {
            _ = InvokeAsync(StateHasChanged);
        }

        private void OnBackgroundStateChanged(object? sender, EventArgs e)
        {
            _ = InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            _pollTimer?.Dispose();
            AppState.HideSidebarChanged -= OnHideSidebarChanged;
            foreach (var job in Jobs)
                job.State.StateChanged -= OnBackgroundStateChanged;
        }
    }
}
