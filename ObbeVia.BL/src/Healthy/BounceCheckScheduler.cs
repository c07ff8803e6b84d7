using ObbeVia.Interfaces;

namespace ObbeVia.BL.Healthy
{
    /// <summary>
    /// Plant die nachgelagerte Rückläuferprüfung nach dem Mailversand.
    ///
    /// Bounces werden vom Empfängerserver erst nach dem eigentlichen Versandvorgang zurückgeschickt -
    /// eine unmittelbar nach dem Senden ausgelöste IMAP-Prüfung findet sie daher systematisch nicht.
    ///
    /// Reentrancy: Ein neu geplanter Mailvorgang bricht die noch ausstehenden Prüfungen seines
    /// Vorgängers ab - das vorletzte Versenden ist abgeschlossen, weitere Rückläufer kommen dafür
    /// nicht. Unabhängig davon greift der Busy-Check (`Imap.IsRunning`) in Wartezeit und Lauf, sobald
    /// eine andere IMAP-Operation gerade ausgeführt wird.
    /// </summary>
    public static class BounceCheckScheduler
    {
        /// <summary>
        /// Wartezeiten nach dem Versand, zu denen jeweils ein IMAP-Sync ausgelöst wird.
        /// 10 Sekunden trifft sofortige Rückläufer (Relay-Fehler), 2 Minuten langsame Rückläufer.
        /// Beide Prüfungen laufen nur, wenn die automatische IMAP-Prüfung aktiv ist.
        /// </summary>
        internal static readonly TimeSpan[] Delays = { TimeSpan.FromSeconds(10), TimeSpan.FromMinutes(2) };

        /// <summary>Wie lange eine Prüfung auf das Ende einer laufenden IMAP-Operation wartet.</summary>
        private static readonly TimeSpan MaxBusyWait = TimeSpan.FromMinutes(2);

        /// <summary>Abfrageintervall, solange eine andere IMAP-Operation läuft.</summary>
        private static readonly TimeSpan BusyPollInterval = TimeSpan.FromSeconds(2);

        /// <summary>Bricht die noch ausstehenden Prüfungen ab, sobald ein neuer Mailvorgang startet.</summary>
        private static CancellationTokenSource? _pending;
        /// <summary>
        /// Guards swapping and disposing _pending so that a scheduling call and CancelPending never
        /// interleave on the same token source.
        /// </summary>
        private static readonly object _sync = new object();

        /// <summary>
        /// Plant die Prüfungen nach einem Versand. Keine Rückläufer zu erwarten - kein Versand -
        /// oder die automatische Prüfung ist abgeschaltet: es wird nichts geplant.
        /// </summary>
        public static void ScheduleAfterMailRun(ILogService logger, IAppState appState, int sentCount)
        {
            if (sentCount <= 0)
            {
                return;
            }

            if (!IsAutoCheckEnabled(appState))
            {
                return;
            }

            CancellationToken ct;
            lock (_sync)
            {
                // Cancelling the previous token ends the waits of the earlier run; its tasks leave
                // through OperationCanceledException and never start a check.
                _pending?.Cancel();
                _pending?.Dispose();
                // Each run gets a fresh source; the token is copied out under the lock so the
                // tasks keep it even after _pending is replaced.
                _pending = new CancellationTokenSource();
                ct = _pending.Token;
            }

            // The message reads Delays[0] and Delays[1] directly, so Delays must keep at least two
            // entries.
            logger.Log(MMLogLevel.Info,
                $"{sentCount} Mail(s) verschickt - Rückläufer-Prüfung wird {Describe(Delays[0])} " +
                $"und {Describe(Delays[1])} nach dem Versand wiederholt.");

            foreach (TimeSpan delay in Delays)
            {
                // Fire-and-forget: the task is not awaited, so every exception has to be handled
                // inside RunAfterAsync.
                _ = RunAfterAsync(delay, logger, appState, ct);
            }
        }

        /// <summary>
        /// Bricht die noch ausstehenden Prüfungen ab - aufzurufen beim Herunterfahren der App.
        /// </summary>
        public static void CancelPending()
        {
            lock (_sync)
            {
                // Cancel comes before Dispose so that waiting tasks observe cancellation; setting
                // null makes later calls no-ops.
                _pending?.Cancel();
                _pending?.Dispose();
                _pending = null;
            }
        }

        /// <summary>
        /// Ob die automatische Rückläuferprüfung aktiv ist - aus den ImapSettings
        /// (CheckOnStart auf dem Healthy-Datensatz).
        /// </summary>
        public static bool IsAutoCheckEnabled(IAppState appState)
        {
            BO.Settings? settings = appState.Settings;
            // True only when settings, the list and a Healthy entry all exist and CheckOnStart is
            // true; any missing piece counts as disabled.
            return settings?.ImapSettingsList?.FirstOrDefault(s => s.SettingsType == BO.ProgramModule.Healthy)?.CheckOnStart == true;
        }

        /// <summary>
        /// Under one minute shows whole seconds, otherwise whole minutes, e.g. 10 s gives "10
        /// Sekunden" and 2 min gives "2 Minuten".
        /// </summary>
        internal static string Describe(TimeSpan delay) =>
            delay < TimeSpan.FromMinutes(1) ? $"{delay.TotalSeconds:0} Sekunden" : $"{delay.TotalMinutes:0} Minuten";

        private static async Task RunAfterAsync(TimeSpan delay, ILogService logger, IAppState appState, CancellationToken ct)
        {
            try
            {
                await Task.Delay(delay, ct);

                // Die Einstellung kann sich bis zum Ablauf der Wartezeit geändert haben.
                if (!IsAutoCheckEnabled(appState))
                {
                    logger.Log(MMLogLevel.Info,
                        $"Rückläufer-Prüfung {Describe(delay)} nach dem Versand entfällt, " +
                        "die automatische Prüfung wurde abgeschaltet.");
                    return;
                }

                DateTime waitUntil = DateTime.UtcNow + MaxBusyWait;
                // Polls every 2 seconds for at most 2 minutes; the token still cancels this wait
                // when a newer mail run starts.
                while (appState.BackgroundStates.Imap.IsRunning && DateTime.UtcNow < waitUntil)
                {
                    await Task.Delay(BusyPollInterval, ct);
                }

                // Checked again after the loop, because the loop also ends on timeout with IMAP
                // still busy.
                if (appState.BackgroundStates.Imap.IsRunning)
                {
                    logger.Log(MMLogLevel.Info,
                        $"Rückläufer-Prüfung {Describe(delay)} nach dem Versand übersprungen, " +
                        "es läuft bereits eine Prüfung.");
                    return;
                }

                logger.Log(MMLogLevel.Info,
                    $"Automatische Rückläufer-Prüfung {Describe(delay)} nach dem Versand wird gestartet.");

                ImapManager imap = new ImapManager(logger, appState);
                await imap.CheckReturnedMailsAsync();
            }
            catch (OperationCanceledException)
            {
                // Prüfung vom nächsten Mailvorgang abgelöst - erst der letzte Vorgang prüft.
            }
            catch (Exception ex)
            {
                logger.Log(MMLogLevel.Error, "Fehler bei der automatischen Rückläufer-Prüfung nach dem Versand: " + ex.Message);
                appState.BackgroundStates.Imap.AddError(ex.Message);
                // Resets the busy flag so that later checks are not skipped because of a run that
                // failed.
                appState.BackgroundStates.Imap.IsRunning = false;
            }
        }
    }
}
