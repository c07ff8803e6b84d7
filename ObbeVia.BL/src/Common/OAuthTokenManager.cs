/*
 * Obtains and manages Microsoft OAuth tokens for mail accounts through MSAL. It lazily builds one
 * public client application, attaches a persistent user token cache in a folder chosen by
 * CacheFolderOverride or AppType, and shares that application across silent token acquisition,
 * status checks, device-code sign-in and sign-out. Device-code sign-ins run as background tasks,
 * each tracked as a session in a concurrent dictionary keyed by Guid. Callers start a session,
 * poll it by id, or cancel it. Once the application is built it is kept for the process lifetime,
 * so later changes to ClientId, AppType or CacheFolderOverride do not affect it.
 */
using ObbeVia.BO.Common;
using ObbeVia.Interfaces;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;
using System.Collections.Concurrent;

namespace ObbeVia.BL.Common;

/// <summary>
/// Zentrale Verwaltung der OAuth-Anmeldungen mit Microsoft-Konten für Mailkonten.
///
/// Der Dienst gehört einem Windows-Konto, der Windows Desktop-App läuft dagegen im Konto des
/// angemeldeten Anwenders – zwei Prozesse können die gespeicherte Anmeldung daher nicht gemeinsam
/// lesen, da der Windows-Anmeldeinformations-Manager (CredMan) die Einträge pro Benutzer trennt.
/// Um das zu vermeiden, ruft bei einer Dienstinstallation allein der Dienst den „Device-Code-Flow“
/// von MSAL auf und liest die entstehenden Anmeldungen auch für die Desktop-App aus einem
/// gemeinsamen, neutralen Ablageordner. Im reinen Desktop-Betrieb (ObbeVia.Standalone) dient
/// der Cache unter %ProgramData%, damit die Anmeldung Neustarts überdauert.
/// </summary>
public static class OAuthTokenManager
{

    // ------------------------------ Konfiguration ------------------------------

    /// <summary>
    /// Registrierte Anwendung, die ObbeVia für die Anmeldung mit Microsoft-Konten verwendet.
    /// Eine ClientId kann aus technischer Sicht nicht geheim gehalten werden (sie steckt
    /// in jeder ausgelieferten App); maßgeblich ist daher die Freigabe öffentlicher Clientflows
    /// in der App-Registrierung unter „Authentifizierung → Mobile- und Desktop-Anwendungen“.
    /// </summary>
    public const string DefaultClientId = "<your-client-id>";

    /// <summary>Mandanten-übergreifend: Microsoft-Konto und geschäftliche Konten.</summary>
    public const string Authority = "https://login.microsoftonline.com/common";

    /// <summary>Scope für den IMAP-Zugriff auf Exchange Online.</summary>
    public const string ImapScope = "https://outlook.office.com/IMAP.AccessAsUser.All";

    /// <summary>Scope für den SMTP-Versand über Exchange Online.</summary>
    public const string SmtpScope = "https://outlook.office.com/SMTP.Send";

    /// <summary>Für IMAP und SMTP benötigter Scope-Satz inkl. offline_access (Refresh-Token).</summary>
    public static readonly string[] MailScopes = { ImapScope, SmtpScope, "offline_access" };

    /// <summary>
    /// ClientId der registrierten App. Standardmäßig <see cref="DefaultClientId"/>; bei einer
    /// Dienstinstallation wird die in der Datenbank gespeicherte Client-ID hinein gelegt.
    /// </summary>
    public static string ClientId { get; set; } = DefaultClientId;

    /// <summary>Gesetzt vom jeweiligen Programmstart; bestimmt den Speicherort des Token-Cache.</summary>
    public static MMAppType AppType { get; set; } = MMAppType.Standalone;

    /// <summary>Ablageordner der Token-Caches; im Testbetrieb kann er umgeleitet werden.</summary>
    public static string? CacheFolderOverride { get; set; }

    /// <summary>
    /// PurgeExpiredSessions uses this in two ways: how long a finished session is kept after
    /// FinishedAtUtc, and how long a still-pending session is kept past its code expiry. For
    /// example, a session finishing at 10:00 is removed by the first purge after 10:20.
    /// </summary>
    private static readonly TimeSpan SessionRetention = TimeSpan.FromMinutes(20);

    /// <summary>Beendet der Dienst oder der Desktop-Client, bleibt der Ablageordner bestehen.</summary>
    internal static string CacheFolder
    {
        get
        {
            // A blank or whitespace-only override is ignored and the default location is used.
            if (!string.IsNullOrWhiteSpace(CacheFolderOverride))
            {
                return CacheFolderOverride;
            }
            // Only Standalone maps to "standalone"; every other AppType value shares the "service"
            // folder.
            var subfolder = AppType == MMAppType.Standalone ? "standalone" : "service";
            // Absichtlich CommonApplicationData (ProgramData) statt Environment.SpecialFolder
            // .ApplicationData (%APPDATA%): Der Dienst läuft als eigenes Windows-Konto und der
            // Standalone-Client für andere Benutzer, APPDATA wäre daher je Prozess ein anderer Ordner.
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "ObbeVia", "oauth", subfolder);
        }
    }

    // ------------------------------ Anmeldedienst ------------------------------

    private static IPublicClientApplication? _app;
    /// <summary>
    /// Serializes creation of the client application so concurrent first callers build only one
    /// instance; pairs with the unlocked check in GetAppAsync.
    /// </summary>
    private static readonly SemaphoreSlim _appLock = new(1, 1);
    /// <summary>
    /// Stays null when the persistent cache could not be set up.
    /// </summary>
    private static MsalCacheHelper? _cacheHelper;

    /// <summary>
    /// Beschafft ein Zugriffstoken für das bereits angemeldete Konto (lesezugreifender
    /// Refresh-Token-Ablauf, stilles Aktualisieren). Ist keine Anmeldung mehr gültig,
    /// wird <see cref="MailOAuthReauthRequiredException"/> geworfen.
    /// </summary>
    public static async Task<string> AcquireAccessTokenAsync(string homeAccountId,
                                                             bool forceRefresh = false,
                                                             ILogService? logger = null,
                                                             string? requiredScope = null,
                                                             CancellationToken ct = default)
    {
        // A blank id fails fast with NotConfigured and an empty account id, before any MSAL work.
        if (string.IsNullOrWhiteSpace(homeAccountId))
        {
            throw new MailOAuthReauthRequiredException(MailOAuthReauthReason.NotConfigured, "");
        }
        var app = await GetAppAsync(logger);
        // Looks the account up in the token cache by its home account identifier; null when the
        // cache holds no entry for it, for example after SignOutAsync.
        var account = await app.GetAccountAsync(homeAccountId);
        if (account is null)
        {
            logger?.Log(MMLogLevel.Warning, "Für das Mailkonto ist keine gespeicherte Microsoft-Anmeldung mehr vorhanden. Der Anwender muss sich in den Einstellungen neu anmelden.");
            throw new MailOAuthReauthRequiredException(MailOAuthReauthReason.NoAccount, homeAccountId);
        }
        try
        {
            // Always asks for the full MailScopes set, whatever requiredScope is; forceRefresh
            // bypasses a cached access token and uses the refresh token.
            var result = await app.AcquireTokenSilent(MailScopes, account)
                                  .WithForceRefresh(forceRefresh)
                                  .ExecuteAsync(ct);
            // Scopes may be null, so it is normalized to an empty array for logging and the scope
            // check.
            var grantedScopes = result.Scopes?.ToArray() ?? Array.Empty<string>();
            logger?.Log(MMLogLevel.Debug, $"OAuth-Token für {account.Username} beschafft (gültig bis {result.ExpiresOn.UtcDateTime:HH:mm} UTC). " +
                                          $"Erteilte Berechtigungen: {(grantedScopes.Length == 0 ? "(keine gemeldet)" : string.Join(", ", grantedScopes))}");
            // Runs after the debug log so the granted scopes are recorded even when the check then
            // throws MissingScope instead of returning the token.
            EnsureScopeGranted(requiredScope, grantedScopes, account.Username, homeAccountId, logger);
            return result.AccessToken;
        }
        catch (MsalUiRequiredException ex)
        {
            logger?.Log(MMLogLevel.Warning, $"OAuth-Token für {account.Username} konnte nicht erneuert werden ({ex.ErrorCode}). " +
                                            "Der Anwender muss sich in den Einstellungen neu anmelden.");
            // Only MsalUiRequiredException is translated, into TokenExpired with the original as
            // inner exception; other failures such as network errors or cancellation propagate
            // unchanged.
            throw new MailOAuthReauthRequiredException(MailOAuthReauthReason.TokenExpired, homeAccountId, ex);
        }
    }

    /// <summary>Prüft, ob für das Konto ein verwendbarer Anmeldestand vorliegt; der Vorgang ist zeitbegrenzt.</summary>
    public static async Task<MailOAuthAccountStatus> GetStatusAsync(string? homeAccountId, ILogService? logger = null)
    {
        if (string.IsNullOrWhiteSpace(homeAccountId))
        {
            return new MailOAuthAccountStatus
            {
                IsConfigured = false,
                IsValid = false,
                Reason = MailOAuthReauthReason.NotConfigured,
                Message = "Für dieses Postfach ist keine Anmeldung über ein Microsoft-Konto eingerichtet."
            };
        }
        try
        {
            // The 10-second limit reaches only the silent acquisition, because GetAppAsync and
            // GetAccountAsync do not receive this token.
            using var cts = new CancellationTokenSource(StatusTimeout);
            var app = await GetAppAsync(logger);
            var account = await app.GetAccountAsync(homeAccountId);
            if (account is null)
            {
                return new MailOAuthAccountStatus
                {
                    IsConfigured = true,
                    IsValid = false,
                    Reason = MailOAuthReauthReason.NoAccount,
                    Message = "Die gespeicherte Anmeldung wurde nicht gefunden. Bitte melden Sie sich erneut an."
                };
            }
            // The token itself is discarded; only whether silent acquisition succeeds matters
            // here.
            await app.AcquireTokenSilent(MailScopes, account).ExecuteAsync(cts.Token);
            return new MailOAuthAccountStatus
            {
                IsConfigured = true,
                IsValid = true,
                Reason = MailOAuthReauthReason.None,
                AccountName = account.Username ?? ""
            };
        }
        catch (MsalUiRequiredException)
        {
            return new MailOAuthAccountStatus
            {
                IsConfigured = true,
                IsValid = false,
                Reason = MailOAuthReauthReason.TokenExpired,
                Message = "Die Anmeldung am Microsoft-Konto ist abgelaufen."
            };
        }
        catch (OperationCanceledException)
        {
            logger?.Log(MMLogLevel.Debug, "Zeitüberschreitung bei der Prüfung des OAuth-Kontostatus.");
            // A timeout is reported as configured and valid, with Reason and Message left unset,
            // so a slow check does not demand a new sign-in.
            return new MailOAuthAccountStatus { IsConfigured = true, IsValid = true };
        }
        catch (Exception ex)
        {
            // Any other failure, such as a cache that cannot be read, maps to CacheUnavailable.
            logger?.Log(MMLogLevel.Warning, "Der OAuth-Token-Cache konnte nicht gelesen werden: " + ex.Message);
            // This also catches the InvalidOperationException from GetAppAsync when no usable
            // ClientId is set, which is then reported as CacheUnavailable.
            return new MailOAuthAccountStatus
            {
                IsConfigured = true,
                IsValid = false,
                Reason = MailOAuthReauthReason.CacheUnavailable,
                Message = "Die gespeicherte Anmeldung konnte nicht gelesen werden. Bitte melden Sie sich erneut an."
            };
        }
    }

    /// <summary>
    /// Startet einen Anmeldevorgang mit Gerätecode (Device Code Flow). Der Dienst hat keine
    /// eigene Benutzeroberfläche, daher laufen Anmeldung und Abfrage des Ergebnisses über die
    /// bestehende Datenschnittstelle des Dienstes.
    /// </summary>
    public static async Task<OAuthDeviceCodeStart> StartDeviceCodeAsync(string? expectedUserName, ILogService? logger = null)
    {
        // This is the only place in this class where old sessions are purged, so stale sessions
        // are cleaned up only when a new sign-in starts.
        PurgeExpiredSessions();
        var session = new DeviceCodeSession { Id = Guid.NewGuid() };
        // Signals the caller once the user code is known or the flow has ended;
        // RunContinuationsAsynchronously keeps the awaiting caller from resuming inline inside
        // MSAL's callback.
        var codeReady = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The session is registered before the background task starts, so a status poll with the
        // returned id always finds it while it is retained.
        _sessions[session.Id] = session;

        // Fire-and-forget: MSAL keeps polling for the user's sign-in after StartDeviceCodeAsync
        // has returned, until success, failure, code expiry or cancellation of the session's Cts.
        _ = Task.Run(async () =>
        {
            try
            {
                var app = await GetAppAsync(logger);
                // MSAL invokes this callback once the device code has been issued, before the user
                // has signed in.
                var result = await app.AcquireTokenWithDeviceCode(MailScopes, deviceCode =>
                {
                    session.UserCode = deviceCode.UserCode;
                    session.VerificationUrl = deviceCode.VerificationUrl;
                    session.Message = deviceCode.Message;
                    session.ExpiresAtUtc = deviceCode.ExpiresOn.UtcDateTime;
                    // For example, a code that expires in 15 minutes cancels the flow after 15
                    // minutes, which ends in the OperationCanceledException branch as Expired; no
                    // timer is set if the code has already expired.
                    var remaining = deviceCode.ExpiresOn - DateTimeOffset.UtcNow;
                    if (remaining > TimeSpan.Zero)
                    {
                        session.Cts.CancelAfter(remaining);
                    }
                    // TrySetResult is used because the finally block sets the same source again;
                    // the second call has no effect.
                    codeReady.TrySetResult(true);
                    return Task.CompletedTask;
                }).ExecuteAsync(session.Cts.Token);

                // The identifier is what AcquireAccessTokenAsync, GetStatusAsync and SignOutAsync
                // expect later; it is empty if MSAL returned no account.
                session.HomeAccountId = result.Account?.HomeAccountId?.Identifier ?? "";
                session.AccountName = result.Account?.Username ?? "";
                session.State = OAuthDeviceCodeState.Succeeded;
                logger?.Log(MMLogLevel.Warning, "OAuth-Anmeldung für das Mailkonto " + session.AccountName + " erfolgreich abgeschlossen.");
            }
            catch (OperationCanceledException)
            {
                // Canceled survives only if CancelDeviceCode set it first. A cancellation from
                // expiry or purge becomes Expired.
                session.State = session.State == OAuthDeviceCodeState.Canceled
                                    ? OAuthDeviceCodeState.Canceled
                                    : OAuthDeviceCodeState.Expired;
                logger?.Log(MMLogLevel.Debug, "Die OAuth-Anmeldung wurde abgebrochen oder ist abgelaufen.");
            }
            catch (Exception ex)
            {
                // DescribeStartError turns the exception into the user-facing text returned by
                // StartDeviceCodeAsync and by status polls.
                session.State = OAuthDeviceCodeState.Failed;
                session.ErrorMessage = DescribeStartError(ex);
                logger?.Log(MMLogLevel.Error, "Die OAuth-Anmeldung ist fehlgeschlagen: " + ex.Message, ex);
            }
            finally
            {
                // FinishedAtUtc starts the retention period that PurgeExpiredSessions measures.
                session.FinishedAtUtc = DateTime.UtcNow;
                // Releases the waiting caller when the flow ends before the callback ran, for
                // example when GetAppAsync throws because no ClientId is set.
                codeReady.TrySetResult(true);
            }
        });

        // Waits for either the callback or the end of the flow; there is no timeout of its own
        // here.
        await codeReady.Task;
        // An empty UserCode means the flow ended before a code was issued, which also covers an
        // early Expired or Canceled state.
        if (session.State == OAuthDeviceCodeState.Failed || string.IsNullOrEmpty(session.UserCode))
        {
            return new OAuthDeviceCodeStart
            {
                SessionId = session.Id,
                Success = false,
                ErrorMessage = string.IsNullOrEmpty(session.ErrorMessage) ? "Die Anmeldung konnte nicht gestartet werden." : session.ErrorMessage
            };
        }
        logger?.Log(MMLogLevel.Debug, $"OAuth-Anmeldung gestartet für {expectedUserName ?? "(kein Konto angegeben)"}, " +
                                       $"Code gültig bis {session.ExpiresAtUtc:HH:mm} UTC.");
        return new OAuthDeviceCodeStart
        {
            SessionId = session.Id,
            UserCode = session.UserCode,
            VerificationUrl = session.VerificationUrl,
            ExpiresAtUtc = session.ExpiresAtUtc,
            Message = session.Message,
            Success = true
        };
    }

    /// <summary>
    /// Unknown ids are reported as Failed with a restart hint. These include ids that were purged
    /// or already removed by CancelDeviceCode.
    /// </summary>
    public static OAuthDeviceCodeStatus GetDeviceCodeStatus(Guid sessionId)
    {
        if (!_sessions.TryGetValue(sessionId, out var session))
        {
            return new OAuthDeviceCodeStatus
            {
                State = OAuthDeviceCodeState.Failed,
                ErrorMessage = "Die Anmeldesitzung ist nicht mehr vorhanden. Bitte starten Sie die Anmeldung erneut."
            };
        }
        return new OAuthDeviceCodeStatus
        {
            State = session.State,
            HomeAccountId = session.HomeAccountId,
            AccountName = session.AccountName,
            ErrorMessage = session.ErrorMessage,
            ExpiresAtUtc = session.ExpiresAtUtc
        };
    }

    public static void CancelDeviceCode(Guid sessionId)
    {
        // The session is removed first, so later status queries for this id get the not-found
        // answer.
        if (!_sessions.TryRemove(sessionId, out var session))
        {
            return;
        }
        // Succeeded, Failed and Expired are never overwritten with Canceled.
        if (session.State == OAuthDeviceCodeState.Pending)
        {
            // Setting Canceled before cancelling lets the background task's catch block keep
            // Canceled instead of writing Expired; finished states are left as they are.
            session.State = OAuthDeviceCodeState.Canceled;
        }
        try
        {
            // Exceptions from Cancel are swallowed, for example when a purge has already disposed
            // the source. The source is not disposed here.
            session.Cts.Cancel();
        }
        catch { }
    }

    /// <summary>
    /// Sign-out never throws: a blank or unknown id is a no-op, and failures are only logged.
    /// </summary>
    public static async Task SignOutAsync(string? homeAccountId, ILogService? logger = null)
    {
        if (string.IsNullOrWhiteSpace(homeAccountId))
        {
            return;
        }
        try
        {
            var app = await GetAppAsync(logger);
            var account = await app.GetAccountAsync(homeAccountId);
            if (account is null)
            {
                return;
            }
            // Removes the account's tokens from the user token cache, which the registered cache
            // helper persists to the cache file.
            await app.RemoveAsync(account);
            logger?.Log(MMLogLevel.Warning, "Die gespeicherte Microsoft-Anmeldung für " + account.Username + " wurde entfernt.");
        }
        catch (Exception ex)
        {
            logger?.Log(MMLogLevel.Warning, "Die Microsoft-Anmeldung konnte nicht entfernt werden: " + ex.Message);
        }
    }

    // ------------------------------ intern ------------------------------

    /// <summary>
    /// Prüft, ob das ausgestellte Token einen konkret angeforderten Scope trägt. Fehlt er, wird
    /// das hier gemeldet, statt im laufenden Mailbetrieb fehlzuschlagen.
    /// </summary>
    private static void EnsureScopeGranted(string? requiredScope, string[] granted, string? accountName, string? homeAccountId, ILogService? logger)
    {
        // Without a required scope, any set of granted scopes is accepted.
        if (string.IsNullOrEmpty(requiredScope))
        {
            return;
        }
        var wanted = ScopeName(requiredScope);
        if (granted.Any(s => ScopeName(s).Equals(wanted, StringComparison.OrdinalIgnoreCase)))
        {
            return;
        }
        if (logger is not null)
        {
            logger.Log(MMLogLevel.Warning, $"Das Zugriffstoken für {accountName} enthält die Berechtigung {wanted} nicht " +
                                           $"(erteilt wurde: {(granted.Length == 0 ? "nichts" : string.Join(", ", granted))}). " +
                                           "Meist wurde der Zustimmung zugestimmt, bevor die Berechtigung in der Entra-App-Registrierung " +
                                           "eingetragen war. Bitte die Berechtigung dort ergänzen (Office 365 Exchange Online, delegiert) " +
                                           "und sich anschließend in den Einstellungen neu anmelden.");
        }
        // Throws MissingScope whether or not a logger was given.
        throw new MailOAuthReauthRequiredException(MailOAuthReauthReason.MissingScope, homeAccountId, null,
            $"Die Anmeldung am Microsoft-Konto umfasst die Berechtigung \"{wanted}\" nicht. " +
            "Bitte melden Sie sich in den ObbeVia-Einstellungen unter \"Mailserver\" erneut an. " +
            "Bleibt die Meldung bestehen, fehlt die Berechtigung in der Entra-App-Registrierung.");
    }

    private static string ScopeName(string scope)
    {
        var index = scope.LastIndexOf('/');
        return index >= 0 && index < scope.Length - 1 ? scope.Substring(index + 1) : scope;
    }

    private static async Task<IPublicClientApplication> GetAppAsync(ILogService? logger)
    {
        // Fast path without the lock once the application exists; the second check under the lock
        // covers callers that waited while another caller built it.
        if (_app is not null)
        {
            return _app;
        }
        await _appLock.WaitAsync();
        try
        {
            if (_app is not null)
            {
                return _app;
            }
            // Rejects a blank id and any value beginning with "<", such as DefaultClientId.
            // Because nothing is cached on failure, every later call checks again.
            if (string.IsNullOrWhiteSpace(ClientId) || ClientId.StartsWith("<"))
            {
                throw new InvalidOperationException(
                    "Für die Anmeldung über ein Microsoft-Konto ist keine ClientId hinterlegt. Bitte wenden Sie sich an den ObbeVia-Support.");
            }
            // The client version falls back to "0.0" when the entry assembly or its version is
            // unavailable.
            var app = PublicClientApplicationBuilder.Create(ClientId)
                        .WithAuthority(Authority, true)
                        .WithClientName("ObbeVia")
                        .WithClientVersion(System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "0.0")
                        .Build();
            // The cache is attached before _app is published, so no caller sees the application
            // without it. If attaching fails, the application is still used, with tokens held only
            // in memory.
            await AttachPersistentCacheAsync(app, logger);
            _app = app;
            return _app;
        }
        finally
        {
            _appLock.Release();
        }
    }

    private static async Task AttachPersistentCacheAsync(IPublicClientApplication app, ILogService? logger)
    {
        try
        {
            var folder = CacheFolder;
            Directory.CreateDirectory(folder);
            // Tokens are stored in a file named "msal.cache" inside CacheFolder, so processes that
            // resolve the same folder read the same sign-ins.
            var storageProperties = new StorageCreationPropertiesBuilder("msal.cache", folder).Build();
            _cacheHelper = await MsalCacheHelper.CreateAsync(storageProperties);
            // Registering hooks the application's user token cache to the file, so cache reads and
            // writes go through it.
            _cacheHelper.RegisterCache(app.UserTokenCache);
        }
        catch (Exception ex)
        {
            // Failure is only logged, not rethrown, so sign-in still works for the rest of the
            // process lifetime.
            logger?.Log(MMLogLevel.Error, $"Der OAuth-Token-Cache unter {CacheFolder} konnte nicht eingerichtet werden: {ex.Message}. " +
                                          "Die Anmeldung am Microsoft-Konto gilt dann nur bis zum nächsten Neustart.", ex);
        }
    }

    private static string DescribeStartError(Exception ex)
    {
        // ToString includes inner exceptions, so error codes and exception type names nested
        // deeper are matched as well.
        var text = ex.ToString();
        // This error code is checked for any exception type; the network checks below apply only
        // to MSAL exceptions.
        if (text.Contains("AADSTS7000218", StringComparison.OrdinalIgnoreCase))
        {
            return "Die hinterlegte App-Registrierung erlaubt keine öffentlichen Clientflows. " +
                   "Bitte wenden Sie sich an den ObbeVia-Support.";
        }
        if (ex is MsalServiceException or MsalClientException)
        {
            if (text.Contains("HttpRequestException", StringComparison.OrdinalIgnoreCase) ||
                text.Contains("No such host", StringComparison.OrdinalIgnoreCase))
            {
                return "Der Anmeldedienst von Microsoft (login.microsoftonline.com) ist nicht erreichbar. " +
                       "Bitte prüfen Sie die Internetverbindung bzw. die Freigabe in Firewall und Proxy.";
            }
        }
        // Anything unmatched falls back to the exception's own message.
        return ex.Message;
    }

    /// <summary>
    /// Accessed concurrently by start, status polling, cancellation and purging, which may run on
    /// different threads.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, DeviceCodeSession> _sessions = new();
    /// <summary>
    /// Used only by GetStatusAsync.
    /// </summary>
    private static readonly TimeSpan StatusTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Mutable state of one device-code sign-in. The background task, CancelDeviceCode and the MSAL
    /// callback write it, while GetDeviceCodeStatus reads it.
    /// </summary>
    private sealed class DeviceCodeSession
    {
        public required Guid Id { get; init; }
        /// <summary>
        /// Starts as Pending; the background task or CancelDeviceCode moves it to a final state.
        /// </summary>
        public OAuthDeviceCodeState State { get; set; } = OAuthDeviceCodeState.Pending;
        public string UserCode { get; set; } = "";
        public string VerificationUrl { get; set; } = "";
        public string Message { get; set; } = "";
        /// <summary>
        /// Stays default(DateTime) until MSAL issues the code; purging treats default as unknown
        /// and skips the pending-expiry test.
        /// </summary>
        public DateTime ExpiresAtUtc { get; set; }
        public string HomeAccountId { get; set; } = "";
        public string AccountName { get; set; } = "";
        public string ErrorMessage { get; set; } = "";
        /// <summary>
        /// Null while the flow is still running.
        /// </summary>
        public DateTime? FinishedAtUtc { get; set; }
        /// <summary>
        /// Cancelled by the expiry timer, CancelDeviceCode or a purge, and disposed only by a
        /// purge.
        /// </summary>
        public CancellationTokenSource Cts { get; init; } = new();
    }

    private static void PurgeExpiredSessions()
    {
        var now = DateTime.UtcNow;
        // Enumerating a ConcurrentDictionary while removing entries from it is allowed and throws
        // no exception.
        foreach (var pair in _sessions)
        {
            var session = pair.Value;
            // For example, a session that finished at 10:00 qualifies from 10:20 on.
            var finished = session.FinishedAtUtc.HasValue && (now - session.FinishedAtUtc.Value) > SessionRetention;
            // Covers sessions whose flow never finished: a code expiring at 10:15 that is still
            // Pending qualifies after 10:35.
            var pending = session.State == OAuthDeviceCodeState.Pending && session.ExpiresAtUtc != default &&
                          (session.ExpiresAtUtc.Add(SessionRetention)) < now;
            if (finished || pending)
            {
                // TryRemove guards against a concurrent CancelDeviceCode or purge that removed the
                // same entry first.
                if (_sessions.TryRemove(pair.Key, out var removed))
                {
                    // Cancelling stops a still-running flow before its token source is disposed;
                    // Cancel exceptions are ignored.
                    try { removed.Cts.Cancel(); } catch { }
                    removed.Cts.Dispose();
                }
            }
        }
    }

}
