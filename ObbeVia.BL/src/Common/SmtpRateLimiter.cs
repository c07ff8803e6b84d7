/*
 * Throttles SMTP sending per account and classifies SMTP errors as rejection, rate limit or
 * unknown. Per-account state, keyed by lower-cased host, port and username, lives in a static
 * ConcurrentDictionary, and each entry is guarded by its own lock. A send run calls BeginSendRun
 * once, then WaitForSlotAsync before each mail, RecordSend after each success and
 * ApplyRateLimitPenalty after a rate-limit error. GetResumeTime combines the sliding one-hour
 * count and any penalty into the earliest allowed send time. ClassifyError and
 * ClassifyResponseText normalise responses into SmtpErrorInfo for ClassifyInfos, and
 * GetSmtpRejectionDetails builds a log text from the same Rebex responses.
 */
using ObbeVia.BO;
using ObbeVia.Interfaces;
using Rebex.Net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace ObbeVia.BL.Common
{
    /// <summary>
    /// Zentrales Ratelimit für den SMTP-Versand: zählt pro SMTP-Konto versendete Mails in einem
    /// gleitenden 60-Minuten-Fenster und pausiert den Versand, wenn das Limit erreicht ist
    /// bzw. der Server einen Ratelimit-Fehler meldet (Penalty-Wartezeit). Gilt für manuellen
    /// und geplanten Versand gleichermaßen.
    /// Fehlercodes nach RFC 3463: 5.x.x und bestimmte 4.x.x-Codes gelten als endgültige Ablehnung
    /// (kein Retry), 4.4.5 und 4.7.x als Ratelimit; ansonsten entscheiden typische Formulierungen im Antworttext.
    /// </summary>
    public static class SmtpRateLimiter
    {
        public const int MaxSendAttemptsPerMail = 3;

        /// <summary>Wartezeit nach einem Ratelimit-Fehler, wenn kein Stundenlimit eingestellt ist.</summary>
        private static readonly TimeSpan RateLimitErrorPenalty = TimeSpan.FromMinutes(10);

        /// <summary>Gleitendes Zeitfenster, in dem versendete Mails gezählt werden.</summary>
        private static readonly TimeSpan Window = TimeSpan.FromHours(1);

        /// <summary>
        /// Shared by all threads for the process lifetime; entries are never removed, so counts and
        /// penalties carry over between runs until BeginSendRun schedules a reset.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AccountState> _accounts = new();

        /// <summary>
        /// Every field is read and written only while Lock is held. SendTimes is filled in call
        /// order, so Peek returns the earliest counted send as long as the clock does not go back.
        /// </summary>
        private sealed class AccountState
        {
            public readonly object Lock = new();
            public readonly Queue<DateTime> SendTimes = new();
            /// <summary>
            /// Null, or a time already past, means no penalty is active.
            /// </summary>
            public DateTime? PenaltyUntil;
            /// <summary>
            /// Set by BeginSendRun and consumed by the next WaitForSlotAsync, so the first mail of
            /// a run never waits, even while a penalty is still running.
            /// </summary>
            public bool SkipNextWait;
            /// <summary>
            /// Set by BeginSendRun and consumed by the next RecordSend, which then clears the send
            /// history and the penalty before counting the new send.
            /// </summary>
            public bool ResetCountOnNextSend;
        }

        /// <summary>
        /// Matched as substrings of the lower-cased text, so "throttl" covers throttle, throttled
        /// and throttling.
        /// </summary>
        private static readonly string[] RateLimitPhrases =
        {
            "rate limit", "ratelimit", "rate-limit", "too many messages", "too frequently",
            "too fast", "throttl", "quota", "kontingent", "slow down", "zu schnell",
            "try again later", "please try again", "später erneut", "später noch einmal",
            "send limit", "sending limit", "limit exceeded", "greylist", "grey-list", "graylist"
        };

        /// <summary>
        /// Checked before RateLimitPhrases, so "too many recipients, try again later" counts as a
        /// rejection.
        /// </summary>
        private static readonly string[] RejectPhrases =
        {
            "too many recipients", "too many addresses", "zu viele empfänger",
            "keinen empfänger", "verschlüsselung", "unknown recipient", "recipient not found",
            "no such user", "does not exist", "unrouteable", "unroutable",
            "relay access denied", "domain not found", "unknown domain",
            "empfänger unbekannt", "adresse unbekannt"
        };

        /// <summary>
        /// Enhanced status code of class 4 or 5; for example, "550 5.1.1 User unknown" yields class
        /// 5, subject 1, detail 1.
        /// </summary>
        private static readonly Regex EnhancedCodeRegex =
            new(@"\b([45])\.(\d{1,3})\.(\d{1,3})\b", RegexOptions.Compiled);
        /// <summary>
        /// Three-digit reply code 200–599 at the start of the text or of a line, followed by a
        /// space or the hyphen of a multi-line reply; for example, "421 4.7.0 Try later" yields
        /// 421.
        /// </summary>
        private static readonly Regex LeadingCodeRegex =
            new(@"(?:^|[\r\n])\s*([2-5]\d\d)[ \-]", RegexOptions.Compiled);

        /// <summary>
        /// Lower-cased, so host and username values that differ only in case share one state; TLS
        /// mode and password are not part of the key.
        /// </summary>
        private static string GetKey(SmtpSettings s) => $"{s.Host}|{s.Port}|{s.Username}".ToLowerInvariant();

        private static AccountState GetState(SmtpSettings s) => _accounts.GetOrAdd(GetKey(s), _ => new AccountState());

        /// <summary>Einmalig beim Start eines Versand-Durchlaufs: erste Mail ohne Vorab-Wartezeit senden.</summary>
        public static void BeginSendRun(SmtpSettings settings)
        {
            // Both flags are set together under the lock, so the skip and the reset apply to the
            // same run.
            var state = GetState(settings);
            lock (state.Lock)
            {
                state.SkipNextWait = true;
                state.ResetCountOnNextSend = true;
            }
        }

        /// <summary>
        /// Wartet, bis das Ratelimit (Stundenlimit und ggf. noch laufende Penalty-Wartezeit)
        /// einen Versand wieder erlaubt. Gibt <c>true</c> zurück, wenn pausiert wurde.
        /// </summary>
        public static async Task<bool> WaitForSlotAsync(SmtpSettings settings, MailingState state, CancellationToken ct,
            Func<Task>? onBeforePause = null, Func<Task>? onAfterPause = null)
        {
            var account = GetState(settings);
            lock (account.Lock)
            {
                if (account.SkipNextWait)
                {
                    account.SkipNextWait = false;
                    return false;
                }
            }

            // With no resume time, or one already past, there is no pause: the method returns
            // false and neither callback runs.
            if (GetResumeTime(settings) is not { } initial || initial <= DateTime.Now)
                return false;

            // onAfterPause runs only if onBeforePause was given and invoked, so passing only an
            // after-callback never triggers it.
            bool beforeInvoked = false;
            // The measured pause includes the time spent in onBeforePause and is added to
            // AccumulatedPause in finally, also on cancellation.
            var pauseStart = DateTime.Now;
            try
            {
                if (onBeforePause != null)
                {
                    beforeInvoked = true;
                    await onBeforePause();
                }

                // The resume time is recomputed every second, so a new penalty or a count dropping
                // out of the window lengthens or shortens the wait.
                while (!ct.IsCancellationRequested && GetResumeTime(settings) is { } resume && resume > DateTime.Now)
                {
                    TimeSpan remaining = resume - DateTime.Now;
                    state.PauseMessage = $"Versand pausiert (Ratelimit) – Fortsetzung in {FormatRemaining(remaining)}";
                    // Cancellation makes Delay throw OperationCanceledException, which is caught
                    // below; the pause just ends, and the method still returns true, so callers
                    // check the token themselves.
                    await Task.Delay(1000, ct);
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                // Cleared in finally so no stale pause text remains, even if a callback throws.
                state.PauseMessage = string.Empty;
                state.AccumulatedPause += DateTime.Now - pauseStart;
            }

            // If onBeforePause threw, its exception propagates after the finally block, and this
            // line is not reached.
            if (beforeInvoked && onAfterPause != null)
                await onAfterPause();

            return true;
        }

        /// <summary>Frühestens wieder versenden (Stundenlimit-Fenster und Penalty, später gewinnt).</summary>
        private static DateTime? GetResumeTime(SmtpSettings settings)
        {
            var account = GetState(settings);
            lock (account.Lock)
            {
                var now = DateTime.Now;
                // Drops sends at least one hour old: a send at 10:00 stops counting at exactly
                // 11:00.
                while (account.SendTimes.Count > 0 && now - account.SendTimes.Peek() >= Window)
                    account.SendTimes.Dequeue();

                DateTime? resume = null;
                if (account.PenaltyUntil.HasValue && account.PenaltyUntil.Value > now)
                    resume = account.PenaltyUntil.Value;

                int maxPerHour = settings.RateLimitPerHour;
                // A RateLimitPerHour of zero or less turns the count limit off. Example: limit 2,
                // sends at 10:00 and 10:20, now 10:30, so windowOpen is 11:00; with a penalty
                // until 10:45, the later time, 11:00, wins.
                if (maxPerHour > 0 && account.SendTimes.Count >= maxPerHour)
                {
                    var windowOpen = account.SendTimes.Peek() + Window;
                    if (resume == null || windowOpen > resume)
                        resume = windowOpen;
                }

                // Null means sending is allowed immediately.
                return resume;
            }
        }

        /// <summary>Erfolgreiche Zustellung zählen.</summary>
        public static void RecordSend(SmtpSettings settings)
        {
            var account = GetState(settings);
            lock (account.Lock)
            {
                // After BeginSendRun, the first successful send wipes the old history and penalty,
                // so counting restarts with this mail.
                if (account.ResetCountOnNextSend)
                {
                    account.ResetCountOnNextSend = false;
                    account.SendTimes.Clear();
                    account.PenaltyUntil = null;
                }

                var now = DateTime.Now;
                while (account.SendTimes.Count > 0 && now - account.SendTimes.Peek() >= Window)
                    account.SendTimes.Dequeue();
                // Pruning runs first, so the queue holds only sends from the last hour plus this
                // one.
                account.SendTimes.Enqueue(now);
            }
        }

        /// <summary>Markiert einen SMTP-Ratelimit-Fehler: Penalty-Wartezeit, bis die älteste gezählte Mail 60 min alt ist.</summary>
        public static void ApplyRateLimitPenalty(SmtpSettings settings)
        {
            var account = GetState(settings);
            lock (account.Lock)
            {
                var now = DateTime.Now;
                // With an hourly limit, the penalty lasts until the oldest counted send leaves the
                // window. For example, if the oldest send is at 10:05, the penalty ends at 11:05.
                // If no send is counted, it ends one hour from now. Any earlier penalty is
                // replaced, even a later one.
                if (settings.RateLimitPerHour > 0)
                {
                    // Erst wieder senden, wenn die älteste Mail im Fenster 60 min alt ist
                    while (account.SendTimes.Count > 0 && now - account.SendTimes.Peek() >= Window)
                        account.SendTimes.Dequeue();
                    var oldest = account.SendTimes.Count > 0 ? account.SendTimes.Peek() : now;
                    account.PenaltyUntil = oldest + Window;
                }
                else
                {
                    // Without an hourly limit, the penalty is a fixed ten minutes from now.
                    account.PenaltyUntil = now + RateLimitErrorPenalty;
                }
            }
        }

        /// <summary>Teilt eine rohe SMTP-Antwortzeile ein (Code, erweiterter Statuscode).</summary>
        public static SmtpErrorKind ClassifyResponseText(string? text, int code = 0, int cls = -1, int subject = -1, int detail = -1)
            => ClassifyInfos(new[] { CreateInfo(text, code, cls, subject, detail) });

        /// <summary>Teilt einen Versandfehler als Ratelimit, endgültige Ablehnung oder unbekannt ein.</summary>
        public static SmtpErrorKind ClassifyError(Exception ex)
        {
            // Walks the exception and every inner exception; the message of each one is added, and
            // SmtpExceptions also contribute their main response and the response of each rejected
            // recipient.
            var infos = new List<SmtpErrorInfo>();
            for (Exception? current = ex; current != null; current = current.InnerException)
            {
                if (current is SmtpException smtp)
                {
                    // Errors while reading Rebex responses are ignored, so classification can
                    // still rely on the message texts.
                    try { AddResponseInfo(infos, smtp.Response); }
                    catch { }
                    try
                    {
                        foreach (var recipient in smtp.GetRejectedRecipients() ?? Array.Empty<SmtpRejectedRecipient>())
                            AddResponseInfo(infos, recipient?.Response);
                    }
                    catch { }
                }
                infos.Add(CreateInfo(current.Message));
            }
            // The collected infos are evaluated together, so a rejection code anywhere in the
            // chain wins over rate-limit hints elsewhere.
            return ClassifyInfos(infos);
        }

        /// <summary>Fügt Raw-Antwort und Klartextbeschreibung der Rebex-Antwort getrennt ein.</summary>
        private static void AddResponseInfo(List<SmtpErrorInfo> infos, SmtpResponse? response)
        {
            if (response == null)
                return;
            // Raw text and Description become separate infos with the same codes, so phrase
            // matching sees both texts.
            if (!string.IsNullOrWhiteSpace(response.Raw))
                infos.Add(CreateInfo(response.Raw, response.Code, response.Class, response.Subject, response.Detail));
            if (!string.IsNullOrWhiteSpace(response.Description))
                infos.Add(CreateInfo(response.Description, response.Code, response.Class, response.Subject, response.Detail));
        }

        /// <summary>Normalisiert die von Rebex gelieferten teilweise gefüllten SMTP-Felder.</summary>
        private static SmtpErrorInfo CreateInfo(string? text, int code = 0, int cls = -1, int subject = -1, int detail = -1)
        {
            // A code of zero or less becomes 0; -1 in class, subject or detail means unknown.
            var info = new SmtpErrorInfo
            {
                Text = text ?? string.Empty,
                Code = code > 0 ? code : 0,
                Class = cls,
                Subject = subject,
                Detail = detail,
            };

            // If any part is unknown, all three are overwritten when the text holds an enhanced
            // code: a given Class 5 with Subject -1 and the text "4.7.0" becomes 4, 7, 0.
            if (info.Class < 0 || info.Subject < 0 || info.Detail < 0)
            {
                var enhanced = EnhancedCodeRegex.Match(info.Text);
                if (enhanced.Success)
                {
                    info.Class = int.Parse(enhanced.Groups[1].Value);
                    info.Subject = int.Parse(enhanced.Groups[2].Value);
                    info.Detail = int.Parse(enhanced.Groups[3].Value);
                }
            }

            // The leading reply code is parsed from the text only when no code was supplied.
            if (info.Code == 0)
            {
                var leading = LeadingCodeRegex.Match(info.Text);
                if (leading.Success)
                    info.Code = int.Parse(leading.Groups[1].Value);
            }

            return info;
        }

        /// <summary>Zuerst Statuscodes, dann Formulierungen auswerten; Ablehnung hat jeweils Vorrang vor Ratelimit.</summary>
        private static SmtpErrorKind ClassifyInfos(IReadOnlyList<SmtpErrorInfo> infos)
        {
            // Four passes, in this order: rejection codes, rate-limit codes, rejection phrases,
            // rate-limit phrases. Infos [4.7.0, 5.1.1] therefore give MailRejected, even though
            // the rate-limit code comes first.
            foreach (var info in infos)
                if (IsRejectCode(info))
                    return SmtpErrorKind.MailRejected;
            foreach (var info in infos)
                if (IsRateLimitCode(info))
                    return SmtpErrorKind.RateLimit;
            foreach (var info in infos)
                if (ContainsAny(info.Text, RejectPhrases))
                    return SmtpErrorKind.MailRejected;
            foreach (var info in infos)
                if (ContainsAny(info.Text, RateLimitPhrases))
                    return SmtpErrorKind.RateLimit;
            // Also the result for an empty list or empty texts.
            return SmtpErrorKind.Unknown;
        }

        private static bool IsRejectCode(SmtpErrorInfo info)
        {
            // Class 5 is always a rejection; for class 4, only the listed subject and detail
            // values count.
            if (info.Class == 5)
                return true;
            if (info.Class == 4)
            {
                if (info.Subject is 1 or 2 or 6) // Adress-, Postfach- oder Inhaltsproblem
                    return true;
                if (info.Subject == 3 && info.Detail == 3) // System unterstützt die angeforderte Funktion nicht
                    return true;
                if (info.Subject == 4 && info.Detail == 4) // nicht routbar
                    return true;
                if (info.Subject == 5 && info.Detail == 3) // zu viele Empfänger
                    return true;
            }
            // A basic 5xx reply counts as a rejection even when the enhanced code is a 4.7.x
            // rate-limit code, because rejection codes are checked first.
            return info.Code is >= 500 and < 600;
        }

        /// <summary>
        /// Only 4.4.5 and every 4.7.x; a bare "421" or "450" without an enhanced code is caught
        /// only by the phrase lists.
        /// </summary>
        private static bool IsRateLimitCode(SmtpErrorInfo info)
            => info.Class == 4 && ((info.Subject == 4 && info.Detail == 5)  // Systemüberlastung
                || info.Subject == 7);                                      // Sicherheitsrichtlinie, z. B. Ratelimit

        /// <summary>Verkettet SMTP-Antworten aller verschachtelten Ausnahmen für die Protokollierung.</summary>
        public static string GetSmtpRejectionDetails(Exception ex)
        {
            // Unlike ClassifyError, only SmtpExceptions contribute, and plain exception messages
            // are left out; without any SmtpException the result is an empty string.
            var parts = new List<string>();
            for (Exception? current = ex; current != null; current = current.InnerException)
            {
                if (current is SmtpException smtp)
                {
                    // The status is added before reading responses, so it appears even if reading
                    // them throws.
                    parts.Add($"Status={smtp.Status}");
                    try
                    {
                        var text = DescribeSmtpResponse(smtp.Response);
                        if (!string.IsNullOrEmpty(text))
                            parts.Add("Antwort: " + text);
                    }
                    catch { }
                    try
                    {
                        foreach (var recipient in smtp.GetRejectedRecipients() ?? Array.Empty<SmtpRejectedRecipient>())
                        {
                            var text = DescribeSmtpResponse(recipient?.Response);
                            if (!string.IsNullOrEmpty(text))
                                parts.Add("Empfänger " + recipient?.Address + ": " + text);
                        }
                    }
                    catch { }
                }
            }
            return string.Join(" | ", parts);
        }

        private static string DescribeSmtpResponse(SmtpResponse? response)
        {
            if (response == null)
                return string.Empty;
            var parts = new List<string>();
            // The raw reply is preferred; "Code N" is written only when the raw text is empty and
            // a positive code exists.
            var raw = string.IsNullOrWhiteSpace(response.Raw) ? string.Empty : CollapseLines(response.Raw);
            if (!string.IsNullOrEmpty(raw))
                parts.Add(raw);
            else if (response.Code > 0)
                parts.Add($"Code {response.Code}");
            // The enhanced code is appended only when all three parts are known.
            if (response.Class >= 0 && response.Subject >= 0 && response.Detail >= 0)
                parts.Add($"[{response.Class}.{response.Subject}.{response.Detail}]");
            var description = string.IsNullOrWhiteSpace(response.Description) ? string.Empty : CollapseLines(response.Description);
            // The description is appended only if the raw text does not already contain it,
            // ignoring case: raw "550 5.1.1 User unknown" with description "User unknown" adds
            // nothing.
            if (!string.IsNullOrEmpty(description)
                && raw.IndexOf(description, StringComparison.OrdinalIgnoreCase) < 0)
                parts.Add("(" + description + ")");
            return string.Join(" ", parts);
        }

        /// <summary>
        /// CRLF is replaced first so that it becomes one space rather than two.
        /// </summary>
        private static string CollapseLines(string text) => text.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ").Trim();

        private static bool ContainsAny(string? text, string[] phrases)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            // Phrases are lower-case, so lower-casing the text makes the ordinal Contains check
            // case-insensitive.
            var checkText = text.ToLowerInvariant();
            foreach (var p in phrases)
                if (checkText.Contains(p))
                    return true;
            return false;
        }

        private static string FormatRemaining(TimeSpan remaining)
        {
            if (remaining < TimeSpan.Zero)
                remaining = TimeSpan.Zero;
            // Rounded up so a remainder below one second still shows as 0:01; for example, 125.3 s
            // gives 126, shown as "2:06 min".
            int total = (int)Math.Ceiling(remaining.TotalSeconds);
            int minutes = total / 60;
            int seconds = total % 60;
            return $"{minutes}:{seconds:D2} min";
        }

        /// <summary>Normalisierte Angaben einer SMTP-Antwort bzw. Fehlermeldung.</summary>
        private sealed class SmtpErrorInfo
        {
            public string Text = string.Empty;
            public int Code;
            /// <summary>
            /// -1 marks an unknown part of the enhanced status code; Code 0 marks an unknown reply
            /// code.
            /// </summary>
            public int Class = -1;
            public int Subject = -1;
            public int Detail = -1;
        }
    }
}
