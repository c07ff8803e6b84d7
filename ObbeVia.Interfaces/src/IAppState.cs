/*
 * Holds the client's view of four background jobs and the application state contract. UpdateFrom
 * merges a polled server snapshot through ApplyServerState, which keeps a locally started run from
 * being undone by a poll that arrives before the server reports it. IAppState adds license queries
 * over Licenses as default methods.
 */
using ObbeVia.BO;

namespace ObbeVia.Interfaces;

public enum MMAppType
{
    Server,
    Client,
    Standalone
}

public class BackgroundStates
{
    public event EventHandler? TaskCompleted;

    public void OnTaskCompleted()
    {
        TaskCompleted?.Invoke(this, EventArgs.Empty);
    }

    public ImapState Imap { get; set; } = new();
    public MailingState Mailing { get; set; } = new();
    public PrintingState Printing { get; set; } = new();
    public KimState Kim { get; set; } = new();

    /// <summary>
    /// Server's current time (UTC) at the moment these states were captured.
    /// Lets clients convert server-side absolute timestamps (e.g. ImapState.LastCheckCompletedUtc)
    /// into client-local display values without requiring NTP-synchronized host clocks.
    /// </summary>
    public DateTime ServerTime { get; set; }

    /// <summary>
    /// Revision counter for settings changes. Incremented server-side whenever settings are persisted.
    /// Null means the server doesn't report revisions — clients fall back to hash comparison.
    /// </summary>
    public long? SettingsRevision { get; set; }

    /// <summary>
    /// Username of the last person who saved settings. Shown in notification popups.
    /// </summary>
    public string? SettingsLastModifiedBy { get; set; }

    public bool IsAnyRunning => Imap.IsRunning
                                || Mailing.IsRunning
                                || Printing.IsRunning
                                || Kim.IsRunning;

    /// <summary>
    /// Sets every running job to not running and ends its start grace. Returns the names of the
    /// changed jobs in the order Imap, Mailing, Printing, Kim, or an empty list. Counts and
    /// messages are left as they are.
    /// </summary>
    public IReadOnlyList<string> ClearStaleRunningStates()
    {
        List<string> cleared = [];

        foreach (var (name, state) in new (string Name, BackgroundState State)[]
                 {
                     ("Imap", Imap),
                     ("Mailing", Mailing),
                     ("Printing", Printing),
                     ("Kim", Kim)
                 })
        {
            if (!state.IsRunning)
                continue;

            state.IsRunning = false;
            state.ClearStartGrace();
            cleared.Add(name);
        }

        return cleared;
    }

    /// <summary>
    /// Copies into the existing instances, so their handlers stay attached. The Imap counters, the
    /// check time and the settings fields are copied even when ApplyServerState skips Imap.
    /// </summary>
    public void UpdateFrom(BackgroundStates states)
    {
        ApplyServerState(Imap, states.Imap);
        Imap.LastRejectedMailCount = states.Imap.LastRejectedMailCount;
        Imap.UnreadMessageCount = states.Imap.UnreadMessageCount;
        Imap.LastCheckCompletedUtc = states.Imap.LastCheckCompletedUtc;

        ApplyServerState(Mailing, states.Mailing);
        ApplyServerState(Printing, states.Printing);
        ApplyServerState(Kim, states.Kim);

        ServerTime = states.ServerTime;
        SettingsRevision = states.SettingsRevision;
        SettingsLastModifiedBy = states.SettingsLastModifiedBy;
    }

    private static void ApplyServerState(BackgroundState local, BackgroundState server)
    {
        // During the 15 s grace, an idle snapshot is dropped for this job, including counts and
        // messages. With Submit at 10:00:00, a poll at 10:00:05 is ignored and one at 10:00:20 is
        // applied.
        if (local.IsRunning && !server.IsRunning && local.IsWithinStartGrace)
            return;

        // A job already running locally loses its grace, so a later idle snapshot applies at once.
        // A job going from idle to running gets a fresh grace from the setter below.
        if (server.IsRunning)
            local.ClearStartGrace();

        // This comes first because the setter's false-to-true branch zeroes counts and resets
        // StartTime. The lines below then restore the server's values; setting it last would wipe
        // them.
        local.IsRunning = server.IsRunning;
        local.TotalCount = server.TotalCount;
        local.ProgressValue = server.ProgressValue;
        local.ErrorMessage = server.ErrorMessage;
        local.PauseMessage = server.PauseMessage;
        local.StartTime = server.StartTime;
        local.AccumulatedPause = server.AccumulatedPause;
    }
}

public interface IAppState
{
    string DatabaseFolder { get; set; }

    string ServerHostname { get; set; }

    Settings Settings { get; set; }

    License[] Licenses { get; set; }

    bool HideSidebar { get; set; }

    Version ClientVersion { get; }

    MMAppType AppType { get; }

    bool IsConnected { get; set; }

    string HelpURL { get; set; }

    /// <summary>
    /// A null Licenses array gives null, which the == true comparison turns into false.
    /// </summary>
    public bool HasValidLicense(string module)
    {
        return Licenses?.Any(l => l.Module.Equals(module, StringComparison.OrdinalIgnoreCase) && l.IsValid()) == true;
    }

    public bool HasDemoLicense(string module)
    {
        return Licenses?.Any(l => l.Module.Equals(module, StringComparison.OrdinalIgnoreCase) && l.Demoversion) == true;
    }

    /// <summary>
    /// Returns remaining days for a license of the given module, -1 if unlimited, 0 if expired.
    /// </summary>
    public int GetDaysLeft(string module)
    {
        // If no valid license matches, this is null and the method returns -1, as for no end date.
        var license = Licenses?.FirstOrDefault(l => l.Module.Equals(module, StringComparison.OrdinalIgnoreCase) && l.IsValid());

        if (license?.ValidTo == null)
            return -1;

        // Counts whole days to the end of ValidTo. At 10:00 with ValidTo the day after tomorrow,
        // that is about 2 days 14 hours, giving 2. A past date is clamped to 0.
        var days = (license.ValidTo.Value.ToDateTime(TimeOnly.MaxValue) - DateTime.Now).Days;
        return days < 0 ? 0 : days;
    }

    UpdateData UpdateData { get; set; }

    event EventHandler<string> DatabaseFolderChanged;
    event EventHandler<string> ServerHostnameChanged;
    event EventHandler<bool> HideSidebarChanged;
    event EventHandler<bool> ConnectionChanged;
    event EventHandler<Settings> SettingsChanged;

    ISettingsEditor? ActiveSettingsEditor { get; set; }

    BackgroundStates BackgroundStates { get; }
}
