/*
 * Runs in the background for the server's lifetime. After a one-minute start delay, it calls the
 * license manager's retry of failed license fetches once per RetryInterval. Cancelling the
 * stopping token ends the loop quietly. Exceptions from a retry are logged as warnings, so they
 * never stop the service.
 */
using ObbeVia.BL.Common;
using ObbeVia.Interfaces;
using Microsoft.Extensions.Hosting;


namespace ObbeVia.Server.Services;

public sealed class LicenseRefreshService : BackgroundService
{
    private static readonly TimeSpan StartDelay = TimeSpan.FromMinutes(1);

    private ILogService log;
    private IAppState appState;

    public LicenseRefreshService(ILogService logger, IAppState appState)
    {
        this.log = logger;
        this.appState = appState;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        try
        {
            await Task.Delay(StartDelay, stoppingToken);

            using PeriodicTimer retryTimer =
                new(LicenseManager.RetryInterval);

            // PeriodicTimer keeps at most one pending tick, so a retry slower than the interval
            // triggers the next one immediately rather than queuing several.
            while (!stoppingToken.IsCancellationRequested
                   && await retryTimer.WaitForNextTickAsync(stoppingToken))
            {
                await RetryAsync();
            }
        }
        catch (OperationCanceledException)
        {
            // ordentlich beendet
        }
    }

    private async Task RetryAsync()
    {
        try
        {
            LicenseManager.Initialize(log, appState);

            await LicenseManager.RetryFailedFetchAsync();
        }
        catch (Exception ex)
        {
            // Logging itself is guarded so that a failing log service cannot raise out of the
            // background loop.
            try
            {
                log.Log(MMLogLevel.Warning, "Fehler beim Wiederholen des Lizenzabrufs: " + ex.Message, ex);
            }
            catch
            {
                // Nie den Server beenden
            }
        }
    }
}
