using Microsoft.EntityFrameworkCore;
using ObbeVia.BL.Common;
using ObbeVia.BO;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Rebex;
using Syncfusion.Licensing;
using System.Reflection;
using System.Text;

namespace ObbeVia.BL.Common
{
    public static class LicenseManager
    {
        // Gueltigkeitszeitraum der eingebauten Doctors-Beta-Lizenz.
        private static readonly DateOnly DoctorsBetaValidFrom = new DateOnly(2025, 1, 1);
        private static readonly DateOnly DoctorsBetaValidTo = new DateOnly(2026, 5, 31);

        private static ILogService? _logger;
        private static IAppState? _appState;

        /// <summary>
        /// Karenzzeit: laeuft ein Lizenzabruf fehl, bleiben zwischengespeicherte Lizenzen
        /// noch so lange gueltig, gerechnet ab dem ersten Fehlschlag.
        /// </summary>
        internal static readonly TimeSpan GracePeriod = TimeSpan.FromDays(3);

        /// <summary>
        /// Mindestabstand, bevor nach einem fehlgeschlagenen Abruf ohne forceRefresh erneut vom Server
        /// abgerufen wird, solange noch nutzbare zwischengespeicherte Lizenzen vorhanden sind.
        /// </summary>
        public static readonly TimeSpan RetryInterval = TimeSpan.FromMinutes(30);

        // Serialisiert je Prozess alle Refresh-Aufrufe: zwei parallele GetLicensesAsync-Aufrufe
        // wuerden sonst gleichzeitig LicenseSet leeren und neu fuellen.
        private static readonly SemaphoreSlim RefreshGate = new SemaphoreSlim(1, 1);

        // Zeitpunkt des letzten fehlgeschlagenen Abrufs in diesem Prozess; steuert zusammen mit
        // RetryInterval, wann wieder vom Server abgerufen wird.
        private static DateTime? _lastFailedFetchUtc;

        public static void Initialize(ILogService logger, IAppState appState)
        {
            _logger = logger;
            _appState = appState;
        }

        public static async Task<License[]> GetLicensesAsync(string email, bool forceRefresh = false)
        {
            await RefreshGate.WaitAsync();

            try
            {
                return await GetLicensesCoreAsync(email, forceRefresh);
            }
            finally
            {
                RefreshGate.Release();
            }
        }

        /// <summary>
        /// Wiederholt einen fehlgeschlagenen Lizenzabruf. Tut nichts, solange kein Datenbankordner
        /// oder keine Praxis-Mailadresse hinterlegt ist oder kein fehlgeschlagener Abruf vermerkt ist.
        /// </summary>
        public static async Task RetryFailedFetchAsync()
        {
            string? email = _appState?.Settings?.DatabaseSettings?.PracticeMailAddress;

            if (string.IsNullOrEmpty(_appState?.DatabaseFolder) || string.IsNullOrWhiteSpace(email))
            {
                return;
            }

            await using (var ctx = new ConfigDbContext())
            {
                if (await ProgramStateStore.GetLicenseFirstFailedFetchUtcAsync(ctx) == null)
                {
                    return;
                }
            }

            await GetLicensesAsync(email, forceRefresh: true);
        }

        /// <summary>
        /// Setzt die Pause nach einem fehlgeschlagenen Abruf zurueck, sodass der naechste Abruf sofort den Server fragt.
        /// </summary>
        internal static void ResetRetryPause()
        {
            _lastFailedFetchUtc = null;
        }

        /// <summary>
        /// Laedt die aktuellen Lizenzen fuer eine Mail-Adresse von der API und cacht sie in der Datenbank.
        ///
        /// Ein Abruf erfolgt bei forceRefresh oder wenn der Cache leer ist bzw. eine Lizenz heute noch nicht
        /// online geprueft wurde – ausser der letzte Abruf ist vor weniger als <see cref="RetryInterval"/>
        /// fehlgeschlagen und es gibt noch nutzbare zwischengespeicherte Lizenzen.
        /// Lizenzen mit ungueltigem Hash werden nicht gecacht. Fehler werden geloggt, nicht geworfen.
        /// </summary>
        private static async Task<License[]> GetLicensesCoreAsync(string email, bool forceRefresh)
        {
            try
            {
                await using ConfigDbContext ctx = new ConfigDbContext();

                List<License> dbLicenses = await ctx.LicenseSet.AsNoTracking().ToListAsync();
                DateTime? firstFailedUtc = await ProgramStateStore.GetLicenseFirstFailedFetchUtcAsync(ctx);
                License[] usable = GetUsableCachedLicenses(dbLicenses, firstFailedUtc);

                bool needRefresh = dbLicenses.Count == 0
                    || dbLicenses.Any(l => l.LastOnlineCheck.Date != DateTime.Now.Date);
                bool retryPending = usable.Length > 0
                    && _lastFailedFetchUtc is { } failedUtc && DateTime.UtcNow - failedUtc < RetryInterval;

                if (forceRefresh || (needRefresh && !retryPending))
                {
                    _logger?.Log(MMLogLevel.Debug, "Lizenz-Refresh erforderlich - lade vom Server.");

                    if (_logger is null || _appState is null)
                    {
                        _logger?.Log(MMLogLevel.Error, "LicenseManager.Initialize wurde nicht aufgerufen – kein Abruf via ApiManager möglich.");
                        License[] fallback = AppendBuiltInBetaLicenses([]);
                        if (_appState is not null)
                        {
                            _appState.Licenses = fallback;
                        }
                        return fallback;
                    }

                    ApiManager api = new ApiManager(_logger, _appState);
                    License[] fresh = await api.GetApiLicensesAsync(email);

                    if (fresh is null)
                    {
                        return await HandleFailedFetchAsync(dbLicenses.Count, usable, firstFailedUtc);
                    }

                    // Erfolg: Datenbank leeren und mit den geholten Lizenzen mit gueltigem Hash fuellen.
                    List<License> oldLicenses = await ctx.LicenseSet.ToListAsync();
                    if (oldLicenses.Count > 0)
                    {
                        ctx.LicenseSet.RemoveRange(oldLicenses);
                    }

                    License[] toStore = fresh
                        .Where(l =>
                        {
                            bool ok = false;
                            try
                            {
                                ok = l.IsHashValid();
                            }
                            catch (Exception hashEx)
                            {
                                _logger?.Log(MMLogLevel.Warning, $"Hash-Prüfung fehlgeschlagen (OnlineLicenseId={l.OnlineLicenseId}): {hashEx.Message}");
                            }
                            return ok;
                        })
                        .ToArray();
                    ctx.LicenseSet.AddRange(toStore);

                    await ProgramStateStore.RemoveLicenseFirstFailedFetchAsync(ctx);
                    await ctx.SaveChangesAsync();

                    _lastFailedFetchUtc = null;
                    if (firstFailedUtc is not null)
                    {
                        _logger.Log(MMLogLevel.Warning, "Lizenzabruf wieder erfolgreich, die Karenzzeit ist beendet.");
                    }

                    License[] resultAll = AppendBuiltInBetaLicenses(toStore);
                    if (_appState is not null)
                    {
                        _appState.Licenses = resultAll;
                    }
                    return resultAll;
                }

                License[] usedNow = AppendBuiltInBetaLicenses(usable);
                if (_appState is not null)
                {
                    _appState.Licenses = usedNow;
                }
                return usedNow;
            }
            catch (Exception ex)
            {
                _logger?.Log(MMLogLevel.Error, "Fehler in GetLicensesAsync: " + ex.Message, ex);
                License[] thrownLogError = AppendBuiltInBetaLicenses([]);
                if (_appState is not null)
                {
                    _appState.Licenses = thrownLogError;
                }
                return thrownLogError;
            }
        }

        /// <summary>
        /// Liefert die zwischengespeicherten Lizenzen mit gueltigem Hash; ist die Karenzzeit seit dem ersten
        /// Fehlschlag ueberschritten, keine.
        /// </summary>
        private static License[] GetUsableCachedLicenses(IEnumerable<License> cached, DateTime? firstFailedUtc)
        {
            TimeSpan? sinceFirstFailure = firstFailedUtc is { } t ? DateTime.UtcNow - t : null;
            if (sinceFirstFailure is { } g && g > GracePeriod)
            {
                return [];
            }

            return cached
                .Where(l =>
                {
                    bool ok = false;
                    try
                    {
                        ok = l.IsHashValid();
                    }
                    catch (Exception hashEx)
                    {
                        _logger?.Log(MMLogLevel.Warning, $"Hash-Prüfung fehlgeschlagen (LicenseId={l.LicenseId}): {hashEx.Message}");
                    }
                    return ok;
                })
                .ToArray();
        }

        /// <summary>
        /// Schlaegt ein Abruf fehl: der Zeitpunkt wird im Speicher vermerkt, der erste Fehlschlag in der Datenbank
        /// festgehalten, und die noch nutzbaren zwischengespeicherten Lizenzen werden zurueckgegeben.
        /// </summary>
        private static async Task<License[]> HandleFailedFetchAsync(int cachedCount, License[] usable, DateTime? firstFailedUtc)
        {
            _lastFailedFetchUtc = DateTime.UtcNow;

            DateTime graceStartUtc = firstFailedUtc ?? DateTime.UtcNow;
            if (firstFailedUtc == null)
            {
                await ProgramStateStore.SetLicenseFirstFailedFetchUtcAsync(graceStartUtc);
            }

            if (usable.Length > 0)
            {
                DateTime graceEndLocal = graceStartUtc.Add(GracePeriod).ToLocalTime();
                _logger?.Log(MMLogLevel.Warning, $"Lizenzabruf fehlgeschlagen: {usable.Length} zwischengespeicherte Lizenz(en) bleiben bis {graceEndLocal:dd.MM.yyyy HH:mm} gültig.");
            }
            else if (cachedCount > 0)
            {
                _logger?.Log(MMLogLevel.Error, $"Lizenzabruf fehlgeschlagen: Es steht keine zwischengespeicherte Lizenz mehr zur Verfügung (erster Fehlschlag am {graceStartUtc.ToLocalTime():dd.MM.yyyy HH:mm}).");
            }

            License[] result = AppendBuiltInBetaLicenses(usable);
            if (_appState is not null)
            {
                _appState.Licenses = result;
            }
            return result;
        }

        /// <summary>
        /// Versionen mit Build-Nummer 0 erhalten zusaetzlich die eingebaute Doctors-Beta-Lizenz
        /// aus <see cref="GetBuiltInBetaLicenses"/>.
        /// </summary>
        private static License[] AppendBuiltInBetaLicenses(IEnumerable<License> licenses)
        {
            bool isBetaBuild = Assembly.GetEntryAssembly()?.GetName().Version?.Build == 0;
            return isBetaBuild
                ? licenses.Concat(GetBuiltInBetaLicenses()).ToArray()
                : licenses.ToArray();
        }

        /// <summary>
        /// Eingebaute Doctors-Beta-Lizenz fuer das Benachrichtigungsmodul, gueltig von
        /// <see cref="DoctorsBetaValidFrom"/> bis <see cref="DoctorsBetaValidTo"/>.
        /// </summary>
        private static License[] GetBuiltInBetaLicenses()
        {
            var builtInBeta = new License
            {
                Module = "doctorsNotifications",
                Demoversion = false,
                Betaversion = true,
                ValidFrom = DoctorsBetaValidFrom,
                ValidTo = DoctorsBetaValidTo,
                Locked = false,
                LastOnlineCheck = DateTime.Now,
                OnlineLicenseId = 0,
                Hash = string.Empty,
            };
            return [builtInBeta];
        }

        /// <summary>
        /// Erstellt eine neue Demo-Lizenz für die angegebene E-Mail-Adresse und das Modul.
        /// </summary>
        public static async Task<ApiResult> CreateDemoLicenseAsync(string email, string module)
        {
            var apiResult = new ApiResult(false, "Unbekannter Fehler", 0);
            try
            {
                if (_logger is null || _appState is null)
                {
                    _logger?.Log(MMLogLevel.Error, "LicenseManager.Initialize wurde nicht aufgerufen – kein Abruf via ApiManager möglich.");
                    return apiResult;
                }

                ApiManager api = new ApiManager(_logger, _appState);
                apiResult = await api.CreateDemoLicenseAsync(email, module);
                if (apiResult.Success)
                {
                    _logger.Log(MMLogLevel.Debug, "Demolizenz erstellt, lade Lizenzen neu...");
                    await GetLicensesAsync(email, forceRefresh: true);
                }
                return apiResult;
            }
            catch (Exception ex)
            {
                apiResult.Message = "Fehler: " + ex.Message;
                _logger?.Log(MMLogLevel.Error, "Fehler in CreateDemoLicenseAsync: " + ex.Message, ex);
                return apiResult;
            }
        }

        public static void RebexLicensing()
        {
            string rebexKey = "";
            Rebex.Licensing.Key = Encoding.UTF8.GetString(Convert.FromBase64String(rebexKey));
            rebexKey = "";

        }

        public static void SyncfusionLicensing()
        {
            string syncfusionKey = "";
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense(Encoding.UTF8.GetString(Convert.FromBase64String(syncfusionKey)));
            syncfusionKey = "";
        }
    }
}
