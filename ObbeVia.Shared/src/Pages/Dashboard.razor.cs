/*
 * Backs the dashboard page. On init it starts loading dashboard figures, licenses and update info
 * through the proxy without waiting for them, and each loader re-renders the page when it
 * finishes. It copies the IMAP background state into display strings, listens for changes to that
 * state and stops listening in Dispose. The send, print, fetch-returns and purge handlers set the
 * matching shared background running flags, report the outcome with toasts and mostly reload the
 * dashboard data afterwards. A purge check runs once per process, on the first dashboard load,
 * guarded by static fields.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using ObbeVia.Shared.Helpers;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.RichTextEditor;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Grids;
using FluentValidation.Results;

namespace ObbeVia.Shared.Pages;

[Route("/dashboard")]
public partial class Dashboard : IDisposable
{
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    [Inject]
    private IFolderDialogService FolderDialogService { get; set; }
    [Inject]
    private IAppState AppState { get; set; }
    [Inject]
    private ToastService ToastService { get; set; }
    [Inject]
    private IObbeViaProxy Proxy { get; set; }
    [Inject]
    private IFormFactor FormFactor { get; set; }
    /// <summary>
    /// Read again on every access, so each render asks the form-factor service afresh.
    /// </summary>
    private string factor => FormFactor.GetFormFactor();
    private string platform => FormFactor.GetPlatform();

    /// <summary>
    /// Shows "..." while the IMAP job runs and the last known count otherwise; see setImapCounts.
    /// </summary>
    private string _imapUndeliverableCount = "";
    private string _imapResponseCount = "";
    private DashboardData _dashboardData = new();
    /// <summary>
    /// Static, so the count found by the startup check stays visible after leaving the page and
    /// coming back.
    /// </summary>
    private static int _purgeExamsCount = 0;
    private bool _isPurgingExams = false;
    /// <summary>
    /// Stays -1 until CheckLicenses stores the value from AppState.GetDaysLeft.
    /// </summary>
    private int _healthyNotificationsDaysLeft = -1;
    /// <summary>
    /// Static, so the purge check runs once per process rather than once per page visit.
    /// </summary>
    private static bool _purgeCheckDoneAfterStartup = false;
    /// <summary>
    /// The handler is kept so Dispose can remove the same delegate; a new lambda would not match
    /// and the old one would stay attached.
    /// </summary>
    private EventHandler _imapStateChangedHandler;
    private UpdateData _updateData;
    private bool _hasUpdates;
    private bool _healthyNotificationsLicenseValid;
    private bool _healthyNotificationsDemoLicense;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        AppState.HelpURL = "Help/Dashboard";
        // These three loads are not awaited, so they run side by side and initialization does not
        // wait for them; each one calls StateHasChanged itself when its data arrives.
        LoadDashboardDataAsync();
        LoadLicensesAsync();
        LoadUpdateDataAsync();

        // Check Purge Exams only once after startup
        if (!_purgeCheckDoneAfterStartup)
        {
            // The flag is set before the check starts, so a page instance created while the check
            // is still running will not start a second one.
            _purgeCheckDoneAfterStartup = true;
            CheckPurgeExamsAsync();
        }
        // Fills the counts at once instead of waiting for the first state-change event.
        setImapCounts();
        // Subscribe to background state changes
        _imapStateChangedHandler = (s, e) =>
        {
            // The event can fire outside the renderer's context, so InvokeAsync moves
            // setImapCounts and its StateHasChanged onto it.
            _ = InvokeAsync(() =>
            {
                setImapCounts();
            });
        };
        AppState.BackgroundStates.Imap.StateChanged += _imapStateChangedHandler;
    }

    public void Dispose()
    {
        // Covers Dispose being called before initialization attached the handler.
        if (_imapStateChangedHandler != null)
        {
            AppState.BackgroundStates.Imap.StateChanged -= _imapStateChangedHandler;
        }
    }

    private async Task LoadDashboardDataAsync()
    {
        _dashboardData = await Proxy.GetDashboardDataAsync();
        StateHasChanged();
    }

    private async Task LoadLicensesAsync(bool forceRefresh = false)
    {
        // forceRefresh goes straight to the proxy; ActivateDemo passes true so a newly created
        // license shows up.
        AppState.Licenses = await Proxy.GetLicensesAsync(forceRefresh);
        CheckLicenses();
    }

    private async Task LoadUpdateDataAsync()
    {
        _updateData = await Proxy.GetUpdateDataAsync(false);
        CheckForUpdates();
        StateHasChanged();
    }

    private async Task CheckPurgeExamsAsync()
    {
        // The number returned here is stored as the count to display. PurgeExams calls the same
        // method without an argument and reports its result as deleted exams.
        _purgeExamsCount = await Proxy.PurgeExamsAsync(true);
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// async void, so callers cannot await it; every exception after the first await has to be
    /// caught here.
    /// </summary>
    private async void PurgeExams()
    {
        // The flag is set before the first await, so a second click during the call returns here.
        if (_isPurgingExams)
        {
            return; // Prevent double clicks
        }

        try
        {
            _isPurgingExams = true;
            _ = InvokeAsync(StateHasChanged);

            int deletedCount = await Proxy.PurgeExamsAsync();
            // Reset only after a successful purge; on failure the previous count stays visible.
            _purgeExamsCount = 0; // Hide the display immediately

            ToastService.ShowToast(new ToastOption()
            {
                Title = "Alte Untersuchungen gelöscht",
                Content = $"{deletedCount} Untersuchungen wurden gelöscht.",
                Type = ToastType.Success,
            });

            // Reload dashboard data
            LoadDashboardDataAsync();
        }
        catch (Exception ex)
        {
            ToastService.ShowToast(new ToastOption()
            {
                Title = "Fehler beim Löschen alter Untersuchungen",
                Content = ex.Message,
                Type = ToastType.Error,
            });
        }
        finally
        {
            _isPurgingExams = false;
            _ = InvokeAsync(StateHasChanged);
        }
    }

    private void CheckLicenses()
    {
        _healthyNotificationsLicenseValid = AppState.HasValidLicense("healthyNotifications");
        // True if any license for the module is a demo, whether or not it is still valid; a null
        // license list gives false.
        _healthyNotificationsDemoLicense = AppState.Licenses != null && AppState.Licenses.Any(l => l.Module == "healthyNotifications" && l.Demoversion);
        _healthyNotificationsDaysLeft = AppState.GetDaysLeft("healthyNotifications");
        StateHasChanged();
    }

    private void CheckForUpdates()
    {
        _hasUpdates = false;
        if (_updateData != null && _updateData.Versions != null)
        {
            // Only the "Client" entry is compared. If it is missing, or either string does not
            // parse, _hasUpdates stays false.
            if (_updateData.Versions.TryGetValue("Client", out string serverClientVersionStr))
            {
                string currentClientVersionStr = AppState.ClientVersion?.ToString() ?? "0.0.0.0";

                if (Version.TryParse(serverClientVersionStr, out Version? serverClientVersion) &&
                    Version.TryParse(currentClientVersionStr, out Version? currentClientVersion))
                {
                    _hasUpdates = serverClientVersion > currentClientVersion;
                }
            }
        }
    }

    private void setImapCounts()
    {
        _imapUndeliverableCount = AppState.BackgroundStates.Imap.IsRunning ? "..." : AppState.BackgroundStates.Imap.LastRejectedMailCount.ToString();
        _imapResponseCount = AppState.BackgroundStates.Imap.IsRunning ? "..." : AppState.BackgroundStates.Imap.UnreadMessageCount.ToString();
        StateHasChanged();
    }

    /// <summary>
    /// Sends mails
    /// </summary>
    private async void SendMails()
    {
        // Stops when no exam has an email target (unless test mode is on) or there are no exams at
        // all. Example: EmailCount 0, TestMode true, TotalCount 5 goes on to send.
        if ((_dashboardData.CurrentExams.EmailCount == 0 && !AppState.Settings.MailingHealthySettings.TestMode) || _dashboardData.CurrentExams.TotalCount == 0)
        {
            ToastService.ShowToast(new ToastOption()
            {
                Title = "Keine E-Mails zu versenden",
                Content = "Es sind keine Benachrichtigungen zum Versand per E-Mail vorhanden.",
                Type = ToastType.Info,
            });
            return;
        }

        try
        {
            AppState.BackgroundStates.Mailing.IsRunning = true;
            StateHasChanged(); // <- trigger UI update
            // A false result means some mails were not sent and produces the warning toast instead
            // of the success toast.
            if (await Proxy.SendMails())
            {
                ToastService.ShowToast(new ToastOption()
                {
                    Title = "E-Mails wurden erfolgreich versendet!",
                    Type = ToastType.Success,
                });
            }
            else
            {
                ToastService.ShowToast(new ToastOption()
                {
                    Title = "E-Mails nur teilweise verschickt!",
                    Content = "Aufgrund von Verbindungsproblemen mit dem Mailserver konnten nicht alle Mails verschickt werden.",
                    Type = ToastType.Warning,
                });
            }
            // Each catch block repeats this reset, so the mailing flag is cleared on every path
            // out of the try.
            AppState.BackgroundStates.Mailing.IsRunning = false;

            _ = InvokeAsync(StateHasChanged);
        }
        catch (System.InvalidOperationException ex)
        {
            ToastService.ShowToast(new ToastOption()
            {
                Title = $"Fehler beim Senden der E-Mails",
                Content = ex.Message,
                Type = ToastType.Error,
            });
            AppState.BackgroundStates.Mailing.IsRunning = false;
            _ = InvokeAsync(StateHasChanged);
        }
        catch (Exception ex)
        {
            ToastService.ShowToast(new ToastOption()
            {
                Title = $"Unerwarteter Fehler beim Senden der E-Mails",
                Content = ex.Message,
                Type = ToastType.Error,
            });
            AppState.BackgroundStates.Mailing.IsRunning = false;
            _ = InvokeAsync(StateHasChanged);
        }

        // Reached after success and after both catch blocks; only the nothing-to-send case returns
        // early.
        LoadDashboardDataAsync(); // Reload dashboard data
    }

    /// <summary>
    /// Prints docs
    /// </summary>
    private async void PrintDocs()
    {
        // Unlike SendMails, test mode gives no exception here; a zero print count always stops.
        if (_dashboardData.CurrentExams.PrintCount == 0)
        {
            ToastService.ShowToast(new ToastOption()
            {
                Title = "Keine Briefe zu drucken",
                Content = "Es sind keine Benachrichtigungen zum Druck vorhanden.",
                Type = ToastType.Info,
            });
            return;
        }

        try
        {
            AppState.BackgroundStates.Printing.IsRunning = true;
            ToastService.ShowToast(new ToastOption()
            {
                Title = "Druck wurde gestartet!",
                Content = "Den Fortschritt sehen Sie links unten unter \"Hilfe\"",
                Type = ToastType.Success,
            });
            _ = InvokeAsync(StateHasChanged);
            await Proxy.CreatePrintDocumentsAsync();
            // Hides the "started" toast before showing the result.
            ToastService.HideToasts();
            ToastService.ShowToast(new ToastOption()
            {
                Title = "Druck-Dokumente wurden erfolgreich erstellt!",
                Type = ToastType.Success,
            });
            AppState.BackgroundStates.Printing.IsRunning = false;
            _ = InvokeAsync(StateHasChanged);
        }
        catch (System.InvalidOperationException ex)
        {
            ToastService.HideToasts();
            ToastService.ShowToast(new ToastOption()
            {
                Title = $"Fehler beim Erstellen der Druck-Dokumente",
                Content = ex.Message,
                Type = ToastType.Error,
            });
            AppState.BackgroundStates.Printing.IsRunning = false;
            _ = InvokeAsync(StateHasChanged);
        }
        catch (Exception ex)
        {
            ToastService.HideToasts();
            ToastService.ShowToast(new ToastOption()
            {
                Title = $"Unerwarteter Fehler beim Erstellen der Druck-Dokumente",
                Content = ex.Message,
                Type = ToastType.Error,
            });
            AppState.BackgroundStates.Printing.IsRunning = false;
            _ = InvokeAsync(StateHasChanged);
        }

        LoadDashboardDataAsync(); // Reload dashboard data
    }

    /// <summary>
    /// Navigates to the mailbox page
    /// </summary>
    private void OpenMailbox()
    {
        NavigationManager.NavigateTo("/mailbox",false, false);
    }

    /// <summary>
    /// Checks emails via IMAP
    /// </summary>
    private async void CheckReturnedMails()
    {
        try
        {
            AppState.BackgroundStates.Imap.IsRunning = true;
            _ = InvokeAsync(StateHasChanged);
            // No success toast is shown; the finally block clears the running flag whether the
            // call succeeds or fails.
            await Proxy.CheckReturnedMailsAsync();
        }
        catch (System.InvalidOperationException ex)
        {
            ToastService.ShowToast(new ToastOption()
            {
                Title = $"Fehler beim Abrufen der Rückläufer",
                Content = ex.Message,
                Type = ToastType.Error,
            });
        }
        catch (Exception ex)
        {
            ToastService.ShowToast(new ToastOption()
            {
                Title = $"Unerwarteter Fehler beim Abrufen der Rückläufer",
                Content = ex.Message,
                Type = ToastType.Error,
            });
        }
        finally
        {
            AppState.BackgroundStates.Imap.IsRunning = false;
            _ = InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Opens the output folder in Windows Explorer
    /// </summary>
    /// <param name="args"></param>
    private void OpenOutputFolder(MouseEventArgs args)
    {
        // Opens the folder configured in the document settings.
        FolderDialogService.OpenFolderWinExplorer(AppState.Settings.DocumentHealthySettings.OutputFolder);
    }

    /// <summary>
    /// Activates the demo license
    /// </summary>
    /// <param name="args"></param>
    private async void ActivateDemo(MouseEventArgs args)
    {
        var result = await Proxy.CreateDemoLicenseAsync("healthyNotifications");
        if (result.Success)
        {
            ToastService.ShowToast(new ToastOption()
            {
                Title = "Demo-Lizenz aktiviert",
                Content = "Die Demo-Lizenz für die Benachrichtigungen per E-Mail wurde erfolgreich aktiviert. Sie ist 30 Tage gültig.",
                Type = ToastType.Success,
            });
            // Forces a refresh so CheckLicenses sees the new demo license and the page updates its
            // license flags.
            await LoadLicensesAsync(true);
        }
        else
        {
            ToastService.ShowToast(new ToastOption()
            {
                Title = "Fehler bei der Aktivierung der Demo-Lizenz",
                Content = result.Message ?? "Beim Aktivieren der Demo-Lizenz ist ein unbekannter Fehler aufgetreten.",
                Type = ToastType.Warning,
            });
        }
    }
}
