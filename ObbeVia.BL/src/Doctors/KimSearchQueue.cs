using ObbeVia.BL.Common;
using ObbeVia.Interfaces;
using System.Threading.Channels;

namespace ObbeVia.BL.Doctors
{
    /// <summary>
    /// Globale Serialisierungswarteschlange für KIM-Suchanfragen.
    /// <para>
    /// Alle Anfragen werden über eine gemeinsame Warteschlange an einen
    /// einzelnen Hintergrundarbeiter (Worker) geleitet und strikt nacheinander
    /// ausgeführt. Einzelsuchen laufen jeweils für sich, aufeinanderfolgende
    /// Serienanfragen werden zu einer gemeinsamen Anfrage gebündelt.
    /// </para>
    /// </summary>
    public static class KimSearchQueue
    {
        /// <summary>
        /// Einzelne, in der Warteschlange enthaltene Anfrage.
        /// <c>null</c> ist Einzelsuche, eine Liste stellt eine Bündelung dar.
        /// </summary>
        private sealed class KimSearchRequest
        {
            /// <summary>
            /// Angefragte normalisierte Hashes.
            /// </summary>
            public List<string>? NormalizedHashes { get; init; }

            /// <summary>
            /// Suchergebnis der Anfrage.
            /// </summary>
            public TaskCompletionSource<List<KimSearchResult>> Completion { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        /// <summary>
        /// The channel is unbounded and is read by the worker and CancelAndDrain, so TryWrite on it only
        /// fails once the writer is completed. The worker is the only consumer apart from CancelAndDrain.
        /// </summary>
        private static readonly Channel<KimSearchRequest> _channel = Channel.CreateUnbounded<KimSearchRequest>(
            new UnboundedChannelOptions { SingleReader = false, SingleWriter = false });

        // Zähler der Abbrüche und Stand beim Entnehmen der aktuellen Anfragen.
        private static int _cancelGeneration;
        private static int _batchGeneration;

        // Laufender Worker.
        private static Task? _workerTask;

        // Logger und Anwendungszustand des letzten Aufrufs
        private static ILogService? _logger;
        private static IAppState? _appState;

        public static Task<List<KimSearchResult>> EnqueueAsync(
            ILogService logger, IAppState appState, List<string>? normalizedHashes)
        {
            // The logger and state are overwritten on every call. The batch that runs next uses
            // whichever caller set them last.
            _logger = logger;
            _appState = appState;

            // Duplicates are removed per request with ordinal comparison. A null list stays null
            // and means a full search.
            var request = new KimSearchRequest
            {
                NormalizedHashes = normalizedHashes == null
                    ? null
                    : [.. normalizedHashes.Distinct(StringComparer.Ordinal)]
            };

            _channel.Writer.TryWrite(request);
            // The request is written before the worker is ensured. A worker that just finished
            // still gets restarted and reads it.
            EnsureWorkerRunning();
            return request.Completion.Task;
        }

        // Startet den Worker, falls er noch nicht läuft
        private static readonly object _workerLock = new();
        private static void EnsureWorkerRunning()
        {
            lock (_workerLock)
            {
                // A faulted or finished worker is replaced, so one crash does not stop later
                // requests.
                if (_workerTask == null || _workerTask.IsCompleted)
                {
                    _workerTask = Task.Run(WorkerLoopAsync);
                }
            }
        }

        private static async Task WorkerLoopAsync()
        {
            try
            {
                while (await _channel.Reader.WaitToReadAsync().ConfigureAwait(false))
                {
                    // aus der Warteschlange nehmen
                    var pending = new List<KimSearchRequest>();
                    _batchGeneration = Volatile.Read(ref _cancelGeneration);
                    while (_channel.Reader.TryRead(out var request))
                    {
                        pending.Add(request);
                    }
                    // WaitToReadAsync can return true while CancelAndDrain empties the channel
                    // concurrently, which leaves nothing to read.
                    if (pending.Count == 0) continue;

                    // Einzelsuchen und Bündel der Reihe nach verarbeiten,
                    // in derselben Reihenfolge wie sie in der Warteschlange auftauchen.
                    int i = 0;
                    while (i < pending.Count)
                    {
                        // A full search is never merged with others, because its result covers
                        // everything and a batch takes its mode from its first entry.
                        if (pending[i].NormalizedHashes == null)
                        {
                            await RunBatchAsync(new List<KimSearchRequest> { pending[i] }).ConfigureAwait(false);
                            i++;
                            continue;
                        }

                        // Bündel aus allen aufeinanderfolgenden Serienanfragen bilden
                        int start = i;
                        while (i < pending.Count && pending[i].NormalizedHashes != null) i++;
                        // The batch holds only a contiguous run of hash lists, so queue order
                        // across full searches is kept.
                        await RunBatchAsync(pending.GetRange(start, i - start)).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(MMLogLevel.Error, "KIM-Such-Worker abgebrochen", ex);
            }
        }

        /// <summary>
        /// Führt eine Bearbeitungsgruppe aus (eine Einzelsuche oder ein Bündel
        /// aufeinanderfolgender Serienanfragen) und löst jede Anfrage
        /// mit dem Ergebnis bzw. Fehler dieser Gruppe auf.
        /// </summary>
        private static async Task RunBatchAsync(List<KimSearchRequest> batch)
        {
            // null: komplette Ergebnisliste (SearchKimAddressesAsync(null, ...)), sonst die Vereinigung
            // der Hashes aller Anfragen.
            List<string>? hashes = batch[0].NormalizedHashes == null
                ? null
                : [.. batch.SelectMany(r => r.NormalizedHashes!).Distinct(StringComparer.Ordinal)];

            // The token is reset per batch; a cancel since these requests were dequeued also
            // cancels this batch.
            BackgroundCancellation.ResetKim();
            if (Volatile.Read(ref _cancelGeneration) != _batchGeneration)
            {
                BackgroundCancellation.CancelKim();
            }
            var ct = BackgroundCancellation.KimToken;

            List<KimSearchResult> runResults = [];
            Exception? runError = null;
            bool runCancelled = false;

            try
            {
                var manager = new KimManager(_logger!, _appState!);
                runResults = await manager.SearchKimAddressesAsync(hashes, ct).ConfigureAwait(false);
                // A search that returns normally after cancellation still counts as cancelled, and
                // its partial results are discarded.
                runCancelled = ct.IsCancellationRequested;
            }
            catch (OperationCanceledException)
            {
                runCancelled = true;
            }
            catch (Exception ex)
            {
                runError = ex;
                _logger?.Log(MMLogLevel.Error, "Fehler im KIM-Such-Worker", ex);
            }

            // Every request in the batch shares one outcome. Either all fail with the same
            // exception or all are cancelled.
            foreach (var request in batch)
            {
                if (runError != null)
                {
                    request.Completion.TrySetException(runError);
                }
                else if (runCancelled)
                {
                    request.Completion.TrySetCanceled();
                }
                else if (request.NormalizedHashes == null)
                {
                    // Full-search requests receive the same list instance.
                    request.Completion.TrySetResult(runResults);
                }
                else
                {
                    // Nur die Ergebnisse zu den Hashes dieser Anfrage zurückgeben.
                    var wanted = new HashSet<string>(request.NormalizedHashes, StringComparer.Ordinal);
                    // Results are filtered per request, so each caller sees only its own hashes
                    // out of the merged search.
                    request.Completion.TrySetResult(
                        runResults.Where(r => wanted.Contains(r.NormalizedHash)).ToList());
                }
            }
        }

        /// <summary>
        /// Bricht die aktuell ausgeführte Suche ab und markiert alle noch
        /// wartenden Anfragen als abgebrochen.
        /// </summary>
        public static bool CancelAndDrain()
        {
            // The running search is cancelled before draining. Requests still queued are then
            // cancelled, not started.
            Interlocked.Increment(ref _cancelGeneration);
            BackgroundCancellation.CancelKim();

            // Noch wartende Anfragen als abgebrochen abschließen, damit
            // darauf wartende Aufrufer nicht hängen bleiben.
            int drained = 0;
            while (_channel.Reader.TryRead(out var request))
            {
                request.Completion.TrySetCanceled();
                drained++;
            }
            if (drained > 0)
            {
                _logger?.Log(MMLogLevel.Info, $"KIM-Such-Queue: {drained} wartende Anfrage(n) abgebrochen.");
            }

            // This always returns true.
            return true;
        }
    }
}
