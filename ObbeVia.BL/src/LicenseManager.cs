using Microsoft.EntityFrameworkCore;

using ObbeVia.BO;
using ObbeVia.DA;
using ObbeVia.Interfaces;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ObbeVia.BL;

public static class LicenseManager
{
    static ILogService _logger;
    static IAppState _appState;

    public static void Initialize(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }

    /// <summary>
    /// Lädt die lokal gespeicherten Lizenzen aus LicenseSet asynchron.
    /// Wenn keine Einträge vorhanden sind oder forceRefresh true ist, werden Lizenzen vom Server abgerufen,
    /// in die Datenbank gespeichert und zurückgegeben. Fehler werden protokolliert und leeres Array zurückgegeben.
    /// </summary>
    /// <param name="forceRefresh">Wenn true, wird unabhängig vom letzten Prüfdatum neu vom Server geladen.</param>
    /// <returns>Array mit Lizenzen (leer bei Fehler oder keinen Einträgen).</returns>
    public static async Task<License[]> GetLicensesAsync(string email, bool forceRefresh = false)
    {
        try
        {
            await using var ctx = new ConfigDbContext();
            // AsNoTracking verhindert, dass diese abgerufenen (ggf. überschriebenen) Entitäten vom Context verfolgt werden
            var localLicenses = await ctx.LicenseSet.AsNoTracking().ToListAsync();

            var needsRefresh = forceRefresh
                || localLicenses.Count == 0
                || localLicenses.Any(l => l.LastOnlineCheck.Date != DateTime.Now.Date);

            if (needsRefresh)
            {
                _logger?.Log(MMLogLevel.Information, $"Lizenz-Refresh erforderlich - lade vom Server.");

                if (_logger == null || _appState == null)
                {
                    _logger?.Log(MMLogLevel.Error, "LicenseManager.Initialize wurde nicht aufgerufen – kein Abruf via ApiManager möglich.");
                    return Array.Empty<License>();
                }
                License[] ret = null;

                var apiManager = new ApiManager(_logger, _appState);

                License[] fresh = (await apiManager.GetApiLicensesAsync(email)) ?? Array.Empty<License>();

                List<License> lil = await ctx.LicenseSet.ToListAsync();

                // Datenbank bereinigen
                if (lil.Count > 0)
                    ctx.LicenseSet.RemoveRange(lil);

                // Nur neue Lizenzen speichern, deren Hash gültig ist 

                License[] toStore = [.. fresh.Where(l =>
                {
                    var result = false;
                    try
                    {
                        result = l.IsHashValid();
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(MMLogLevel.Warning, $"Hash-Prüfung fehlgeschlagen (OnlineLicenseId={l.OnlineLicenseId}): {ex.Message}");
                    }
                    return result;
                })];

                // In die Datenbank schreiben
                ctx.LicenseSet.AddRange(toStore);
                await ctx.SaveChangesAsync();


                if (_appState != null)
                    _appState.Licenses = toStore;

                ret = toStore;

                return ret ?? [];
            }
            else
            {
                License[] ret = [.. localLicenses
                    .Where(l =>
                    {
                        var result = false;
                        try
                        {
                            result = l.IsHashValid();
                        }
                        catch (Exception ex)
                        {
                            _logger?.Log(MMLogLevel.Warning, $"Hash-Prüfung fehlgeschlagen (LicenseId={l.LicenseId}): {ex.Message}");
                        }
                        return result;
                    })];

                if (_appState != null)
                    _appState.Licenses = ret;
                return ret;
            }

        }
        catch (Exception ex)
        {
            _logger?.Log(MMLogLevel.Error, $"Fehler in GetLicensesAsync: {ex.Message}", ex);
            return Array.Empty<License>();
        }
    }

    /// <summary>
    /// Erstellt eine Demolizenz über die API, speichert sie bei Erfolg und lädt die lokalen Lizenzen neu.
    /// </summary>
    /// <param name="email">Benutzer-E-Mail für die Lizenzierung.</param>
    /// <param name="module">Modul-Identifier, für den eine Demolizenz erstellt wird.</param>
    /// <returns>ApiResult mit Erfolgsstatus und Nachricht.</returns>
    public static async Task<ApiResult> CreateDemoLicenseAsync(string email, string module)
    {
        var result = new ApiResult(false, "Unbekannter Fehler", 0);

        try
        {
            if (_logger == null || _appState == null)
            {
                _logger?.Log(MMLogLevel.Error, "LicenseManager.Initialize wurde nicht aufgerufen – kein Abruf via ApiManager möglich.");
                return result;
            }

            var apiManager = new ApiManager(_logger, _appState);
            result = await apiManager.CreateDemoLicenseAsync(email, module);
            if (result.Success)
            {
                _logger.Log(MMLogLevel.Information, "Demolizenz erstellt, lade Lizenzen neu...");
                await GetLicensesAsync(email, forceRefresh: true);
            }

            return result;
        }
        catch (Exception ex)
        {
            result.Message = $"Fehler: {ex.Message}";
            _logger?.Log(MMLogLevel.Error, $"Fehler in CreateDemoLicenseAsync: {ex.Message}", ex);
            return result;
        }
    }

    public static void RebexLicensing()
    {
        string key = "";

        Rebex.Licensing.Key = Encoding.UTF8.GetString(Convert.FromBase64String(key));

        key = "";
    }

    public static void SyncfusionLicensing()
    {
        string key = "";

        Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense(Encoding.UTF8.GetString(Convert.FromBase64String(key)));

        key = "";
    }
}
