using System.Text.Json.Serialization;

namespace ObbeVia.Interfaces;

/// <summary>
/// Observable progress state for one background job; setters raise StateChanged only when the value
/// actually changes.
/// </summary>
public class BackgroundState
{
    private bool _isRunning;
    private string _errorMessage = string.Empty;
    private string _pauseMessage = string.Empty;
    private int _totalCount;
    private int _progressValue;
    private DateTime? _startGraceUntil;
    private DateTime? _startTime;
    private TimeSpan _accumulatedPause;

    /// <summary>
    /// Length of the window in which a locally set IsRunning=true is protected from a
    /// not-yet-updated server poll.
    /// </summary>
    private static readonly TimeSpan StartGrace = TimeSpan.FromSeconds(15);

    public event EventHandler? StateChanged;

    protected void OnStateChanged()
    {
        StateChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// True while the local-optimistic IsRunning=true from Submit* has not yet been
    /// confirmed by the server via the polled BackgroundStates. During this window
    /// server poll results will not overwrite a locally-claimed running state.
    /// </summary>
    public bool IsWithinStartGrace =>
        _startGraceUntil.HasValue && DateTime.Now < _startGraceUntil.Value;

    /// <summary>
    /// Ends the start grace window so that subsequent polled snapshots can confirm
    /// IsRunning=false instead of being suppressed.
    /// </summary>
    public void ClearStartGrace()
    {
        _startGraceUntil = null;
    }

    public bool IsRunning
    {
        get => _isRunning;
        set
        {
            if (_isRunning != value)
            {
                // Only the false-to-true transition resets fields; going to false keeps totals,
                // progress and errors for display.
                if (value)
                {
                    // Local-optimistic transition (e.g. Submit* on the client). Reset
                    // run-specific fields so that a snapshot that briefly shows the
                    // previous run's data still leaves the UI in a sane state while we
                    // wait for the server's authoritative poll.
                    _totalCount = 0;
                    // Backing fields are written directly so that only a single StateChanged is
                    // raised for the whole reset.
                    _progressValue = 0;
                    _errorMessage = string.Empty;
                    _startTime = DateTime.Now;
                    _accumulatedPause = TimeSpan.Zero;
                    RevealToastShown = false;
                    // Uses local DateTime.Now, matching the comparison in IsWithinStartGrace.
                    _startGraceUntil = DateTime.Now + StartGrace;
                }

                _isRunning = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Set by the client UI after it has shown the queued-to-completed toast for this job.
    /// </summary>
    [JsonIgnore]
    public bool RevealToastShown { get; set; }

    public int TotalCount
    {
        get => _totalCount;
        set
        {
            if (_totalCount != value)
            {
                _totalCount = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public int ProgressValue
    {
        get => _progressValue;
        set
        {
            if (_progressValue != value)
            {
                _progressValue = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public string ErrorMessage
    {
        get => _errorMessage;
        set
        {
            if (_errorMessage != value)
            {
                _errorMessage = value;
                OnStateChanged();
            }
        }
    }

    public string PauseMessage
    {
        get => _pauseMessage;
        set
        {
            if (_pauseMessage != value)
            {
                _pauseMessage = value;
                OnStateChanged();
            }
        }
    }

    public DateTime? StartTime
    {
        get => _startTime;
        set
        {
            if (_startTime != value)
            {
                _startTime = value;
                OnStateChanged();
            }
        }
    }

    public TimeSpan AccumulatedPause
    {
        get => _accumulatedPause;
        set
        {
            if (_accumulatedPause != value)
            {
                _accumulatedPause = value;
                OnStateChanged();
            }
        }
    }

    public List<string> Errors { get; } = [];

    public void AddError(string error)
    {
        // Keeps a timestamped history in Errors while ErrorMessage holds only the latest text
        // without the timestamp.
        Errors.Add($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {error}");
        ErrorMessage = error;
    }

    public void ClearErrors()
    {
        Errors.Clear();
        ErrorMessage = string.Empty;
    }
}

/// <summary>
/// Adds counts and last-check time of the returned-mail check to the common job state.
/// </summary>
public class ImapState : BackgroundState
{
    private int _lastRejectedMailCount;
    private int _unreadMessageCount;
    private DateTime? _lastCheckCompletedUtc;

    public int LastRejectedMailCount
    {
        get => _lastRejectedMailCount;
        set
        {
            if (_lastRejectedMailCount != value)
            {
                _lastRejectedMailCount = value;
                OnStateChanged();
            }
        }
    }

    public int UnreadMessageCount
    {
        get => _unreadMessageCount;
        set
        {
            if (_unreadMessageCount != value)
            {
                _unreadMessageCount = value;
                OnStateChanged();
            }
        }
    }

    /// <summary>
    /// UTC timestamp of the last completed check run on the server. Display-only — the client
    /// reads this as the "letzte Prüfung" line in the Postversand area so MPAs can verify that
    /// the scheduler actually ran. Null until the first run has resolved on the server.
    /// </summary>
    public DateTime? LastCheckCompletedUtc
    {
        get => _lastCheckCompletedUtc;
        set
        {
            if (_lastCheckCompletedUtc != value)
            {
                _lastCheckCompletedUtc = value;
                OnStateChanged();
            }
        }
    }

    /// <summary>
    /// Human-readable description of the last check, for display in the UI.
    /// </summary>
    public string DescribeLastCheck() => DescribeLastCheck(IsRunning, LastCheckCompletedUtc, DateTime.UtcNow);

    /// <summary>
    /// Pure helper for unit tests and consumers that want the same text without an instance.
    /// </summary>
    public static string DescribeLastCheck(bool isRunning, DateTime? lastCheckUtc, DateTime nowUtc)
    {
        // A running check takes precedence over any stored timestamp.
        if (isRunning)
            return "läuft gerade";

        if (lastCheckUtc == null)
            return "noch nicht geprüft";

        // Unspecified kind, as after some deserialization, is taken as UTC rather than converted,
        // which would shift it by the local offset.
        var last = lastCheckUtc.Value.Kind == DateTimeKind.Unspecified
            ? DateTime.SpecifyKind(lastCheckUtc.Value, DateTimeKind.Utc)
            : lastCheckUtc.Value.ToUniversalTime();

        var diff = nowUtc - last;

        // Under one minute reads as just completed; e.g. 59 seconds ago gives "abgeschlossen", 61
        // seconds gives "vor 1 Minute".
        if (diff < TimeSpan.FromMinutes(1))
            return "abgeschlossen";

        if (diff < TimeSpan.FromHours(1))
        {
            // Truncates, so 59.9 minutes still shows "vor 59 Minuten"; an hour or more falls
            // through to the absolute local time.
            var minutes = (int)diff.TotalMinutes;
            return minutes == 1 ? "vor 1 Minute" : $"vor {minutes} Minuten";
        }

        return last.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
    }

    /// <summary>
    /// A check older than two minutes is no longer announced, so the notice disappears by itself
    /// after a run.
    /// </summary>
    private static readonly TimeSpan AnnounceWindow = TimeSpan.FromMinutes(2);

    /// <summary>
    /// Pure helper for the "N neue Besondere Mitteilungen gefunden" inline notice.
    /// Returns null when there's nothing to announce (else branches of the announce rule):
    ///   - rejectedCount &lt;= 0
    ///   - no completed run is known (<paramref name="lastCheckUtc"/> is null)
    ///   - the run is older than <see cref="AnnounceWindow"/>
    /// </summary>
    public static string? DescribeBounceFindings(int rejectedCount, DateTime? lastCheckUtc, DateTime nowUtc)
    {
        if (rejectedCount <= 0)
            return null;

        if (lastCheckUtc == null)
            return null;

        var when = lastCheckUtc.Value.Kind == DateTimeKind.Unspecified
            ? DateTime.SpecifyKind(lastCheckUtc.Value, DateTimeKind.Utc)
            : lastCheckUtc.Value.ToUniversalTime();

        // A future timestamp gives a negative difference and is still announced.
        if (nowUtc - when > AnnounceWindow)
            return null;

        return rejectedCount == 1
            ? "Die Rückläufer-Prüfung hat 1 unzustellbare Mail gefunden. Die Benachrichtigung wurde auf Postversand umgestellt."
            : $"Die Rückläufer-Prüfung hat {rejectedCount} unzustellbare Mails gefunden. Die Benachrichtigungen wurden auf Postversand umgestellt.";
    }
}

/// <summary>
/// The mailing, printing and KIM jobs need nothing beyond the common state.
/// </summary>
public class MailingState : BackgroundState
{
}

public class PrintingState : BackgroundState
{
}

public class KimState : BackgroundState
{
}
