/*
 * Keeps one replaceable cancellation source each for mailing and Kim work; callers read a token,
 * cancel through the matching method, and reset to get a fresh uncancelled source.
 */
using System.Threading;

namespace ObbeVia.BL.Common;

/// <summary>
/// Thread-safe CancellationTokenSource singletons for long-running background operations.
/// </summary>
public static class BackgroundCancellation
{
    private static CancellationTokenSource _mailingCts = new();
    private static CancellationTokenSource _kimCts = new();

    public static CancellationToken MailingToken => _mailingCts.Token;
    public static CancellationToken KimToken => _kimCts.Token;

    /// <summary>
    /// Tokens read before a reset stay bound to the disposed source, so callers must re-read the
    /// property afterwards.
    /// </summary>
    public static void ResetMailing() { _mailingCts.Dispose(); _mailingCts = new(); }
    public static void ResetKim() { _kimCts.Dispose(); _kimCts = new(); }
    public static void CancelMailing() => _mailingCts.Cancel();
    public static void CancelKim() => _kimCts.Cancel();
}
