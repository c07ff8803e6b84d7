/*
 * Talks to the remote license and telemetry service over HTTP. It fetches licenses and update
 * info, requests demo licenses, and sends practice e-mail and telemetry data. Every request builds
 * its own HttpClient and attaches a Token header from CreateEncryptedToken, an AES-encrypted UTC
 * timestamp. Fetched licenses are hashed and stored in the shared app state, and update data is
 * merged with the ignored versions already held there. Failed telemetry sends are written to the
 * configuration database; the mail variant also rethrows, while the fetch methods log and return
 * an empty or null result.
 */
using System.Reflection;
using ObbeVia.BO;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Microsoft.EntityFrameworkCore;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using System.Text.Json;

namespace ObbeVia.BL;
/// <summary>
/// Holds no state of its own beyond the logger and the app state, so each call stands alone apart
/// from what it reads from and writes to the app state.
/// </summary>
public class ApiManager
{
    public ApiManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }

    /// <summary>
    /// Returns the licenses for the address, or an empty array when the reply is null or any step
    /// inside the try throws; in the throwing case the app state is left as it was, because the
    /// assignment comes after the request.
    /// </summary>
    public async Task<License[]> GetApiLicensesAsync(string email)
    {
        using var httpClient = new HttpClient();
        // Add token header for authentication with encrypted token
        httpClient.DefaultRequestHeaders.Add("Token", CreateEncryptedToken());

        try
        {
            var apiLicenses = await httpClient.GetFromJsonAsync<License[]>($"{Endpoint}/licenses/{email}");
            if (apiLicenses != null)
            {
                foreach (var license in apiLicenses)
                {
                    try
                    {
                        // A failed hash is logged and the loop continues, so one bad license keeps
                        // its Hash unset while the rest are still hashed and returned.
                        license.Hash = license.CreateHash();
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(MMLogLevel.Warn, $"Fehler bei Hash-Berechnung für LicenseId {license?.LicenseId}: {ex.Message}", new { license?.LicenseId });
                    }
                }
            }
            // Update hash map in app state
            _appState.Licenses = apiLicenses;

            // Return the array of licenses
            return apiLicenses ?? [];
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Fatal, $"Fehler beim Abrufen der Lizenzen: {ex.Message}");
            return [];
        }
    }

    /// <summary>
    /// Asks the service to create a demo license for one module with a bodyless POST; the address
    /// and the module are both carried in the URL path.
    /// </summary>
    public async Task<ApiResult> CreateDemoLicenseAsync(string email, string module)
    {
        using var httpClient = new HttpClient();
        // Add token header for authentication with encrypted token
        httpClient.DefaultRequestHeaders.Add("Token", CreateEncryptedToken());
        // Starts as a failure with status 0, so an exception before any response arrives leaves
        // Success false and status 0, with only Message filled in.
        var apiResult = new ApiResult(false, "", 0);
        try
        {
            var response = await httpClient.PostAsync($"{Endpoint}/licenses/{email}/{module}", null);
            apiResult.StatusCode = (int)response.StatusCode;
            apiResult.Success = response.IsSuccessStatusCode;
            if (response.IsSuccessStatusCode)
            {
                _logger.Log(MMLogLevel.Info, $"Demolizenz für Modul '{module}' erfolgreich erstellt", new { email, module });
            }
            else
            {
                // ReasonPhrase may be null, in which case the message is just the prefix.
                apiResult.Message = "Fehler: " + response.ReasonPhrase;
                _logger.Log(MMLogLevel.Warn, $"Fehler beim Erstellen der Demolizenz: {response.StatusCode}", new { email, module, response.StatusCode });
            }
            return apiResult;
        }
        catch (Exception ex)
        {
            apiResult.Message = "Fehler: " + ex.Message;
            _logger.Log(MMLogLevel.Fatal, $"Fehler beim Erstellen der Demolizenz: {ex.Message}", ex);
            return apiResult;
        }
    }

    /// <summary>
    /// Sends the practice e-mail and system name as JSON; a non-success status is not treated as an
    /// error and is only logged at Debug level together with the response.
    /// </summary>
    public async Task SubmitTelemetryMailAsync(string email, string system)
    {
        using var client = new HttpClient();
        // Add token header for authentication with encrypted token
        client.DefaultRequestHeaders.Add("Token", CreateEncryptedToken());
        var payload = new { email = email, system = system };
        try
        {
            var response = await client.PostAsJsonAsync($"{Endpoint}/practice_email", payload);
            // Log the payload and the response of the request
            _logger.Log(MMLogLevel.Debug, $"Senden der Praxis E-Mail", new { payload, response });
        }
        catch (HttpRequestException ex)
        {
            _logger.Log(MMLogLevel.Fatal, $"Fehler beim Senden der Praxis E-Mail: {ex.Message}", ex);
            // Fehler beim Senden an api: in der Konfigurationsdatenbank speichern
            using var ctxCfg = new ConfigDbContext();
            // The fallback row packs both values into UserId, so email E and system S are stored
            // as Error:E|S with the local time as its time stamp.
            ctxCfg.TelemetrySet.Add(new Telemetry { UserId = "Error:" + email + "|" + system, LogDateTime = DateTime.Now });
            await ctxCfg.SaveChangesAsync();
            // Rethrows after storing so the caller still sees the failure; if the save itself
            // throws, that exception replaces the original one.
            throw;
        }
    }

    /// <summary>
    /// Sends usage telemetry together with the CSV imports flagged as updated, then clears those
    /// flags once the service accepts the request.
    /// </summary>
    public async Task SubmitTelemetryDataAsync(Telemetry telemetry)
    {
        // Skips sending only when all three hold: telemetry is off in settings, a valid
        // healthyNotification license exists, and it is not a demo. With telemetry off but no such
        // license, or only a demo, data is still sent.
        if (!_appState.Settings.DatabaseSettings.SendTelemetry &&
        (_appState.HasValidLicense("healthyNotification")) &&
        !_appState.HasDemoLicense("healthyNotification"))
        {
            // Users with a full "healthyNotification" license may switch off telemetry submission
            return;
        }

        using var httpClient = new HttpClient();
        // Add token header for authentication with encrypted token
        httpClient.DefaultRequestHeaders.Add("Token", CreateEncryptedToken());

        // Set the unique user ID and system name from settings
        if (string.IsNullOrEmpty(telemetry.UserId))
            telemetry.UserId = _appState.Settings.DatabaseSettings.UserId;
        // Values the caller already set are kept; only empty UserId and System are filled from
        // settings.
        if (string.IsNullOrEmpty(telemetry.System))
            telemetry.System = _appState.Settings.DatabaseSettings.ScreeningSystem;

        // Set the server version to the current assembly version
        telemetry.ServerVersion = Assembly.GetExecutingAssembly().GetName().Version!.ToString();

        // The same context loads the imports and later saves the cleared flags, so the loaded
        // entities stay tracked and SaveChangesAsync writes only those flag changes.
        using var ctxData = new DataDbContext();
        // Get all updated CSV imports
        var updatedCsvImports = await ctxData.CsvImportSet
            .Where(ci => ci.updated)
            .ToListAsync();

        // With no updated imports nothing is sent at all, not even the other telemetry fields, and
        // nothing is stored for a later retry.
        if (updatedCsvImports.Count == 0)
        {
            return;
        }

        // Add the updated CSV imports to the telemetry data
        // Only send relevant fields to reduce payload size
        telemetry.CsvImports = [.. updatedCsvImports.Select(ci => new CsvImport
        {
            CsvImportID = ci.CsvImportID,
            FileName = string.Empty, // Remove file name by not copying it
            ImportDateTime = ci.ImportDateTime,
            ImportType = ci.ImportType,
            updated = ci.updated,
            imported = ci.imported,
            mailed = ci.mailed,
            printed = ci.printed,
            returned = ci.returned,
            mailedLater = ci.mailedLater,
            printedLater = ci.printedLater
        })];

        try
        {
            // A non-success status neither clears the flags nor stores the telemetry, so the same
            // imports are picked up again on the next call.
            var response = await httpClient.PostAsJsonAsync($"{Endpoint}/telemetry", telemetry);
            if (response.IsSuccessStatusCode && updatedCsvImports.Count > 0)
            {
                // Reset the updated flag for the submitted CSV imports
                foreach (var csvImport in updatedCsvImports)
                {
                    csvImport.updated = false;
                }
                await ctxData.SaveChangesAsync();
            }
        }
        catch (HttpRequestException ex)
        {
            _logger.Log(MMLogLevel.Fatal, $"Fehler beim Senden der Telemetriedaten: {ex.Message}");
            // Only HttpRequestException is caught; the telemetry, including its trimmed import
            // list, is kept in the configuration database and the updated flags stay set. Other
            // exceptions propagate to the caller.
            using var ctxCfg = new ConfigDbContext();
            ctxCfg.TelemetrySet.Add(telemetry);
            await ctxCfg.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Returns the update info with previously ignored versions filtered out, or null when the
    /// reply is null or the request or parsing throws.
    /// </summary>
    public async Task<UpdateData?> GetUpdateDataAsync()
    {
        using var httpClient = new HttpClient();
        // Add token header for authentication with encrypted token
        httpClient.DefaultRequestHeaders.Add("Token", CreateEncryptedToken());

        try
        {
            var updateData = await httpClient.GetFromJsonAsync<UpdateData>($"{Endpoint}/update");
            if (updateData != null)
            {
                // Null collections in the reply are replaced with empty ones, so the merge below
                // and the callers can rely on non-null dictionaries.
                updateData.Versions ??= [];
                updateData.Urls ??= [];
                updateData.IgnoredVersions ??= [];

                // An ignore entry survives only while the service still offers exactly that
                // version for the same key. For example, ignored {A: 2.1} with offered {A: 2.1, B:
                // 1.0} yields Versions {B: 1.0} and IgnoredVersions {A: 2.1}; if A is now offered
                // as 2.2, the entry is dropped and 2.2 stays visible.
                var previousIgnoredVersions = _appState.UpdateData?.IgnoredVersions;
                if (previousIgnoredVersions != null && previousIgnoredVersions.Count > 0)
                {
                    var mergedIgnored = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var entry in previousIgnoredVersions)
                    {
                        if (updateData.Versions.TryGetValue(entry.Key, out var updatedVersion) &&
                            string.Equals(updatedVersion, entry.Value, StringComparison.OrdinalIgnoreCase))
                        {
                            updateData.Versions.Remove(entry.Key);
                            mergedIgnored[entry.Key] = entry.Value;
                        }
                    }
                    // The ignore list sent by the service is always replaced, here by the merged
                    // entries and otherwise by an empty dictionary.
                    updateData.IgnoredVersions = mergedIgnored;
                }
                else
                {
                    updateData.IgnoredVersions = [];
                }

                updateData.LastFetched = DateTime.Now;

                _logger.Log(MMLogLevel.Info, $"Update-Informationen erfolgreich abgerufen", new { updateData.Versions, updateData.IgnoredVersions, updateData.Urls });
            }
            return updateData;
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Fatal, $"Fehler beim Abrufen der Update-Informationen: {ex.Message}", ex);
            return null;
        }
    }

    // Generate AES token with current datetime (yyyy-MM-dd HH:mm:ss)
    public string CreateEncryptedToken()
    {
        // Encrypts the current UTC time with a fixed key and IV. Under the default PKCS7 padding
        // the 19-character timestamp pads to 32 bytes, which gives a 44-character Base64 token.
        string plain = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        // Encrypt via AES-256/CBC
        // Hardcoded key (32 ASCII characters) and IV (16 ASCII characters)
        var key = Key; // 32 ASCII characters for AES-256
        var iv = IV; // 16 ASCII characters for AES
        using var aes = Aes.Create();
        // The Aes.Key setter accepts only 16, 24 or 32 bytes and the IV must be 16 bytes, so key
        // strings of any other UTF-8 byte length make every request throw here.
        aes.Key = key;
        aes.IV = iv;
        using var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
        using var ms = new MemoryStream();
        // The inner using block must end before ToArray: disposing the writer and the CryptoStream
        // flushes the final padded block into the memory stream, and without that the token would
        // be short or empty.
        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
        using (var sw = new StreamWriter(cs, Encoding.UTF8))
        {
            sw.Write(plain);
        }
        byte[] cipherBytes = ms.ToArray();
        return Convert.ToBase64String(cipherBytes);
    }

    /// <summary>
    /// Every route is appended to this base address.
    /// </summary>
    private const string Endpoint = "https://api.vendor-portal.example";

    /// <summary>
    /// Both arrays are built once and shared by all instances; because they come from UTF-8 text,
    /// the byte length equals the character count only for ASCII characters.
    /// </summary>
    private static readonly byte[] Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_CHAR_SECRET_KEY!");
    private static readonly byte[] IV = Encoding.UTF8.GetBytes("REPLACE_16_CH_IV");

    private readonly ILogService _logger;
    private readonly IAppState _appState;
}
