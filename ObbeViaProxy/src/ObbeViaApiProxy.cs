/*
 * Implements IObbeViaProxy as a JSON-over-HTTP client with one shared HttpClient. Each public
 * operation builds a relative path, with a query from Q, and goes through SendAsync or
 * SendContentAsync, which resolve the absolute URL from the app state, send, and turn rejected
 * status codes into exceptions. The answer is then decoded by ReadAsync, FieldAsync, BytesAsync or
 * ExamsAsync, each of which disposes the response. Token arguments are accepted but are never
 * placed into a request. PerformHealthCheckAsync is the one call that bypasses these helpers and
 * never throws.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using FluentValidation.Results;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;
using ObbeVia.Interfaces;

namespace ObbeVia.Proxy;

/// <summary>
/// HTTP client of the server: every call goes to {AppState.ServerHostname}/api/ObbeVia/..., the host
/// being read on each call. A failed call throws InvalidOperationException with the server's
/// {error} text (HttpRequestException when the answer carries none or the server is unreachable).
/// </summary>
public class ObbeViaApiProxy : IObbeViaProxy
{
    // Same settings as ASP.NET Core's controllers: camelCase, case-insensitive, enums as numbers.
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    // One client for all instances; print runs and previews may take long, so only connecting is
    // limited tightly.
    private static readonly HttpClient Http = new(new SocketsHttpHandler
    {
        ConnectTimeout = TimeSpan.FromSeconds(15),
        PooledConnectionLifetime = TimeSpan.FromMinutes(5)
    })
    { Timeout = TimeSpan.FromMinutes(30) };

    /// <summary>
    /// Receives an error for each failed or rejected send and missing answer field, and a warning
    /// for a failed health check.
    /// </summary>
    private readonly ILogService _logger;
    /// <summary>
    /// Read on every request for ServerHostname, and by ExamsAsync for the screening system, so
    /// changing it redirects later calls without a new proxy.
    /// </summary>
    private readonly IAppState _appState;

    public ObbeViaApiProxy(ILogService logService, IAppState appState)
    {
        _logger = logService;
        _appState = appState;
    }

    #region System

    /// <summary>
    /// Every outcome, including a missing host or an unreachable server, comes back as a
    /// HealthCheckResult instead of an exception.
    /// </summary>
    public async Task<HealthCheckResult> PerformHealthCheckAsync()
    {
        try
        {
            // This 20-second limit applies to this call only, well below the client's 30-minute
            // timeout, so a hanging server is reported quickly.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            // Url throws InvalidOperationException when no host is set; the catch below turns that
            // into an unhealthy result carrying its message.
            using var response = await Http.GetAsync(Url("healthCheck"), cts.Token);
            // 500 also carries a HealthCheckResult (status "unhealthy").
            if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.InternalServerError)
            {
                var result = await response.Content.ReadFromJsonAsync<HealthCheckResult>(Json, cts.Token);
                // A JSON null body gives null and falls through to the unexpected-answer result;
                // an empty or non-JSON body throws and lands in the catch.
                if (result != null)
                    return result;
            }
            // Reached for every other status code; a 404, for example, puts "(404 Not Found)" into
            // the error text.
            return Unhealthy($"Unerwartete Antwort des Servers ({(int)response.StatusCode} {response.ReasonPhrase})");
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Warning, "Health-Check des Servers fehlgeschlagen", ex);
            // TaskCanceledException derives from OperationCanceledException, so when the 20-second
            // limit is hit the timeout text is shown instead of the exception message.
            return Unhealthy(ex is OperationCanceledException ? "Zeitüberschreitung bei der Verbindung zum Server" : ex.Message);
        }
    }

    public Task<BackgroundStates> GetBackgroundStatesAsync() => GetAsync<BackgroundStates>("backgroundStates");

    /// <summary>
    /// The token is ignored, like every mm_AuthToken in this class; no header or query value
    /// carries it.
    /// </summary>
    public Task<Settings> LoadSettingsAsync(string mm_AuthToken) => GetAsync<Settings>("settings");

    public async Task<SettingsSaveResult> SaveSettingsAsync(Settings settings, IAppState appState, bool overwrite = false)
    {
        // Conflict is passed as an accepted code, so a 409 is read as an ordinary
        // SettingsSaveResult instead of being thrown.
        SettingsSaveResult result;
        // Only InvalidOperationException, the server's error text, becomes a failed result; an
        // HttpRequestException from an unreachable server or a body without messages still reaches
        // the caller.
        try
        {
            // 409 carries the SettingsSaveResult of the conflict.
            result = await ReadAsync<SettingsSaveResult>(await SendAsync(HttpMethod.Post, "settings" + Q(("overwrite", overwrite)), settings, HttpStatusCode.Conflict));
        }
        catch (InvalidOperationException ex)
        {
            // 403 (LocalhostOnly), 400 (invalid settings), 500: the callers read the result, not exceptions.
            return SettingsSaveResult.Failed(ex.Message);
        }
        // Only on success are the passed settings object and appState changed; otherwise both are
        // left exactly as they were.
        if (result.Success)
        {
            // As in the local save: the saved object carries the new revision, so the next save does not conflict.
            settings.Revision = result.Revision;
            settings.LastModifiedUtc = result.LastModifiedUtc;
            settings.LastModifiedBy = result.LastModifiedBy;
            // The caller's own instance becomes appState.Settings, so later edits to that object
            // are seen through appState as well.
            appState.Settings = settings;
        }
        return result;
    }

    /// <summary>
    /// Either way the caller gets a list of messages: 400 bodies go through ErrorMessages, 2xx
    /// bodies through ReadAsync.
    /// </summary>
    public async Task<List<string>> ValidateDatabaseSettingsAsync(DatabaseSettings settings)
    {
        // [ApiController] answers 400 with the DataAnnotations messages before the action runs.
        using var response = await SendAsync(HttpMethod.Post, "validateDatabaseSettings", settings, HttpStatusCode.BadRequest);
        // A 400 body with none of error, errors or title yields an empty list, which looks the
        // same as a setting without messages.
        if (response.StatusCode == HttpStatusCode.BadRequest)
            return ErrorMessages(await response.Content.ReadAsStringAsync());
        // ReadAsync gives null for 204 or an empty body, which becomes an empty list here.
        return await ReadAsync<List<string>>(response) ?? [];
    }

    /// <summary>
    /// Both objects travel in one anonymous body whose properties are written camelCase as
    /// documentSettings and settings.
    /// </summary>
    public Task<ValidationResult> ValidateDocumentSettingsAsync(DocumentSettings documentSettings, Settings settings) =>
        PostAsync<ValidationResult>("validateDocumentSettings", new { documentSettings, settings });

    /// <summary>
    /// The answer must be an object with an exists property; FieldAsync throws
    /// InvalidOperationException when it is missing.
    /// </summary>
    public Task<bool> FileExists(string path, string mm_AuthToken) =>
        FieldAsync<bool>(HttpMethod.Get, "fileExists" + Q(("path", path)), "exists");

    public Task<LogExportResult> GetAnonymizedServerLogAsync(int days, string mm_AuthToken) =>
        GetAsync<LogExportResult>("diagnostics/log" + Q(("days", days)));

    /// <summary>
    /// Besides server errors, a missing host (InvalidOperationException from Url) and an
    /// unreachable server both end in null here; a 204 or empty body gives null through ReadAsync.
    /// </summary>
    public async Task<UpdateData?> GetUpdateDataAsync(bool forceRefresh = false)
    {
        // The server answers 500 when no update data can be had; as the local path, that is null.
        try { return await GetAsync<UpdateData?>("updates" + Q(("forceRefresh", forceRefresh))); }
        catch (Exception ex) when (ex is InvalidOperationException or HttpRequestException) { return null; }
    }

    /// <summary>
    /// false is still sent, as licenses?forceRefresh=false, because Q leaves out only null values.
    /// </summary>
    public Task<License[]> GetLicensesAsync(bool forceRefresh, string mm_AuthToken) =>
        GetAsync<License[]>("licenses" + Q(("forceRefresh", forceRefresh)));

    // The server wraps the ApiResult as {success: <ApiResult>}.
    public Task<ApiResult> CreateDemoLicenseAsync(string module, string mm_AuthToken) =>
        FieldAsync<ApiResult>(HttpMethod.Post, "licenses" + Q(("module", module)), "success");

    #endregion

    #region Connection tests and mail sign-in

    public Task<ConnectionTestResult> TestImapConnection(ImapSettings imapSettings, string mm_AuthToken) =>
        PostAsync<ConnectionTestResult>("testImapConnection", imapSettings);

    public Task<ImapFoldersResult> GetImapFolders(ImapSettings imapSettings, string mm_AuthToken) =>
        PostAsync<ImapFoldersResult>("imapFolders", imapSettings);

    public Task<ConnectionTestResult> TestSmtpDelivery(SmtpSettings smtpSettings, string mm_AuthToken) =>
        PostAsync<ConnectionTestResult>("testSmtpDelivery", smtpSettings);

    public Task<ConnectionTestResult> TestLdapConnection(KimSettings kimSettings, string mm_AuthToken) =>
        PostAsync<ConnectionTestResult>("doctors/testLdapConnection", kimSettings);

    public Task<CertificateInfo> InspectLdapClientCertificate(KimSettings kimSettings, string mm_AuthToken) =>
        PostAsync<CertificateInfo>("doctors/inspectLdapClientCertificate", kimSettings);

    public Task<OAuthDeviceCodeStart> StartMailOAuthAsync(string expectedUserName, string mm_AuthToken) =>
        PostAsync<OAuthDeviceCodeStart>("mailOAuth/start", new { expectedUserName });

    /// <summary>
    /// A Guid takes Q's IFormattable branch and is written in its default hyphenated form.
    /// </summary>
    public Task<OAuthDeviceCodeStatus> GetMailOAuthStatusAsync(Guid sessionId, string mm_AuthToken) =>
        GetAsync<OAuthDeviceCodeStatus>("mailOAuth/status" + Q(("sessionId", sessionId)));

    public Task<bool> CancelMailOAuthAsync(Guid sessionId, string mm_AuthToken) =>
        FieldAsync<bool>(HttpMethod.Post, "mailOAuth/cancel", "success", new { sessionId });

    public Task<MailOAuthAccountStatus> GetMailOAuthAccountStatusAsync(string homeAccountId, string mm_AuthToken) =>
        GetAsync<MailOAuthAccountStatus>("mailOAuth/accountStatus" + Q(("homeAccountId", homeAccountId)));

    public Task<bool> SignOutMailOAuthAsync(string homeAccountId, string mm_AuthToken) =>
        FieldAsync<bool>(HttpMethod.Post, "mailOAuth/signOut", "success", new { homeAccountId });

    #endregion

    #region Documents and previews

    /// <summary>
    /// NotFound is accepted so it does not throw; the method then returns null for a missing
    /// template although the return type is not nullable.
    /// </summary>
    public async Task<byte[]> GetDocumentTemplate(ProgramModule type, string mm_AuthToken, string documentName = "default")
    {
        // 404: no template stored for this module and name.
        using var response = await SendAsync(HttpMethod.Get, "documentTemplate" + Q(("type", type), ("documentName", documentName)), null, HttpStatusCode.NotFound);
        return response.StatusCode == HttpStatusCode.NotFound ? null! : await response.Content.ReadAsByteArrayAsync();
    }

    /// <summary>
    /// System.Text.Json writes byte[] as a Base64 string inside the JSON body; BytesAsync returns
    /// the raw bytes of the answer.
    /// </summary>
    public Task<byte[]> InsertEPostFieldAsync(byte[] documentBytes, EPostFieldType field, ProgramModule module) =>
        BytesAsync("epost/insertField", new { field, module, document = documentBytes });

    public Task<byte[]> InsertParticipantTableAsync(byte[] documentBytes) =>
        BytesAsync("listpdf/insertParticipantTable", new { document = documentBytes });

    public Task<byte[]> CreatePreviewPdfAsync(byte[] documentBytes, ProgramModule module, bool isListPdf, PreviewOutputMode outputMode, bool combinePerDoctor, string mm_AuthToken) =>
        BytesAsync("preview/createPdf", new { module, isListPdf, outputMode, combinePerDoctor, document = documentBytes });

    public Task<MailPreviewResult> CreatePreviewEmlAsync(MailPreviewRequest request, string mm_AuthToken) =>
        PostAsync<MailPreviewResult>("preview/createEml", request);

    public Task<string> LoadMailBodyWithBase64Images(ProgramModule settingsType, string body) =>
        FieldAsync<string>(HttpMethod.Post, "mailBodyWithBase64Images", "mailBodyWithBase64Images", new { settingsType, body });

    #endregion

    #region Import

    /// <summary>
    /// Q escapes the file name, so spaces, '&amp;' or '=' in it cannot split the query.
    /// </summary>
    public Task<bool> IsFileAlreadyImportedAsync(string fileName, ProgramModule importType, string mm_AuthToken) =>
        FieldAsync<bool>(HttpMethod.Get, "isFileImported" + Q(("fileName", fileName), ("importType", importType)), "isImported");

    public Task<List<CsvAdjustmentSet>> GetCsvAdjustmentSetsAsync(string screeningSystem, ProgramModule? module, string mm_AuthToken) =>
        GetAsync<List<CsvAdjustmentSet>>("csvAdjustmentSets" + Q(("screeningSystem", screeningSystem), ("module", module)));

    public Task<int> SaveCsvAdjustmentSetAsync(CsvAdjustmentSet set, string mm_AuthToken) =>
        FieldAsync<int>(HttpMethod.Post, "csvAdjustmentSets", "id", set);

    public Task<bool> DeleteCsvAdjustmentSetAsync(int id, string mm_AuthToken) =>
        FieldAsync<bool>(HttpMethod.Delete, $"csvAdjustmentSets/{id}", "success");

    /// <summary>
    /// Unlike the other calls, this sends multipart form data straight through SendContentAsync
    /// instead of a JSON body.
    /// </summary>
    public async Task<ImportInfo> UploadFileAsync(string fileName, Stream fileStream, ProgramModule importType, string mm_AuthToken, string? correctionInfoJson = null)
    {
        // The content is not disposed: that would close the caller's stream.
        var form = new MultipartFormDataContent
        {
            { new StreamContent(fileStream), "file", fileName },
            { new StringContent(importType.ToString()), "importType" }
        };
        // Added only when given, so a null value sends a form with just the file and importType
        // parts.
        if (correctionInfoJson != null)
            form.Add(new StringContent(correctionInfoJson), "correctionInfoJson");
        return await ReadAsync<ImportInfo>(await SendContentAsync(HttpMethod.Post, "uploadFile", form));
    }

    public Task<ImportInfo> GetLastImportInfoAsync(ProgramModule importType, string mm_AuthToken) =>
        GetAsync<ImportInfo>("lastImportInfo" + Q(("importType", importType)));

    public Task<bool> DeleteImportAsync(int importId, ProgramModule importType, string mm_AuthToken) =>
        FieldAsync<bool>(HttpMethod.Delete, $"import/{importId}" + Q(("importType", importType)), "success");

    /// <summary>
    /// A null channel is left out of the query; the id returned is the answer's newImportId field.
    /// </summary>
    public Task<int> ResendImportAsync(int importId, ProgramModule importType, string mm_AuthToken, SendStates? channel = null) =>
        FieldAsync<int>(HttpMethod.Post, $"import/{importId}/resend" + Q(("importType", importType), ("channel", channel)), "newImportId");

    public Task<List<CsvImportExamsInfo>> GetCsvImportsWithExamsInfoAsync(ProgramModule importType, string mm_AuthToken) =>
        GetAsync<List<CsvImportExamsInfo>>("exams/csvImports" + Q(("importType", importType)));

    #endregion

    #region Exams and dashboards

    /// <summary>
    /// Either date may be null and is then left out; a given date is written by Q in year-month-day
    /// form with invariant culture.
    /// </summary>
    public Task<List<BaseExam>> GetExamsAsync(string mm_AuthToken, DateOnly? startDate = null, DateOnly? endDate = null) =>
        ExamsAsync("exams" + Q(("startDate", startDate), ("endDate", endDate)));

    // Sent with its runtime type; the server reads MammaSoftExam or QuadeNoExam by its setting.
    public Task UpdateExamsAsync(BaseExam exam, string mm_AuthToken) => CallAsync(HttpMethod.Put, "exam", exam);

    public Task<int> PurgeExamsAsync(bool checkOnly, string mm_AuthToken) =>
        FieldAsync<int>(HttpMethod.Post, "purgeExams" + Q(("checkOnly", checkOnly)), "purgedCount");

    public Task<DashboardData> GetHealthyDashboardDataAsync(string mm_AuthToken) => GetAsync<DashboardData>("dashboardData");

    public Task<DoctorsDashboardData> GetDoctorsDashbaordDataAsync(string mm_AuthToken) => GetAsync<DoctorsDashboardData>("doctors/dashboardData");

    #endregion

    #region Print and mail runs, returned mails

    /// <summary>
    /// True or false is the answer's success field; a rejected request throws before that field is
    /// read.
    /// </summary>
    public Task<bool> CreatePrintDocumentsAsync(string mm_AuthToken) => FieldAsync<bool>(HttpMethod.Post, "createPrintDocuments", "success");

    public Task<bool> CreateKimPrintDocumentsAsync(string mm_AuthToken) => FieldAsync<bool>(HttpMethod.Post, "createKimPrintDocuments", "success");

    // {found, started} or {found, alreadyRunning}: true as the local path answers for both.
    public Task<bool> SendMails(string mm_AuthToken) => FieldAsync<bool>(HttpMethod.Post, "sendMails", "found");

    public Task<bool> SendKimMailsAsync(string mm_AuthToken) => FieldAsync<bool>(HttpMethod.Post, "sendKimMails", "found");

    public Task<bool> CancelMailingAsync(string mm_AuthToken) => FieldAsync<bool>(HttpMethod.Post, "cancelMailing", "found");

    public Task<bool> CancelKimAsync(string mm_AuthToken) => FieldAsync<bool>(HttpMethod.Post, "cancelKim", "found");

    /// <summary>
    /// Only the status matters here; CallAsync disposes the response without reading its body.
    /// </summary>
    public Task CheckReturnedMailsAsync() => CallAsync(HttpMethod.Post, "checkReturnedMails");

    public Task<List<ImapMail>> GetUnreadMailsAsync() => GetAsync<List<ImapMail>>("unreadMails");

    /// <summary>
    /// The body is a MarkMailsRequest object; the count returned is the answer's processed field.
    /// </summary>
    public Task<int> MarkMailsAsync(string[] uniqueIds, ImapMailFlags flag, bool setFlag) =>
        FieldAsync<int>(HttpMethod.Post, "markMails", "processed", new MarkMailsRequest { UniqueIds = uniqueIds, Flag = flag, SetFlag = setFlag });

    public Task<ForwardMailsResult> ForwardMailsToPracticeAsync(string[] uniqueIds) =>
        PostAsync<ForwardMailsResult>("forwardMails", new ForwardMailsRequest { UniqueIds = uniqueIds });

    #endregion

    #region Doctors

    // null searches all doctors; an empty list would arrive as null too, so it searches nothing here.
    public Task<int> SearchKimAddressesAsync(List<string> normalizedHashes, string mm_AuthToken) =>
        normalizedHashes is { Count: 0 }
            ? Task.FromResult(0)
            : FieldAsync<int>(HttpMethod.Post, "searchKimAddresses" + Q(("normalizedHashes", normalizedHashes)), "total");

    public Task<List<Doctor>> GetDoctorsAsync(string mm_AuthToken) => GetAsync<List<Doctor>>("doctors");

    /// <summary>
    /// EscapeDataString also escapes '/' and '+', so any hash stays inside a single path segment.
    /// </summary>
    public Task<List<BaseExam>> GetDoctorExamsAsync(string normalizedHash, string mm_AuthToken) =>
        ExamsAsync($"doctors/{Uri.EscapeDataString(normalizedHash)}/exams");

    public Task<List<Doctor>> GetDoctorAliasAddressesAsync(string normalizedHash, string mm_AuthToken) =>
        GetAsync<List<Doctor>>($"doctors/{Uri.EscapeDataString(normalizedHash)}/aliases");

    public Task<List<CsvImport>> GetAllCsvImportsAsync(string mm_AuthToken) => GetAsync<List<CsvImport>>("doctors/csvImports");

    public Task<List<CsvImportDoctorsInfo>> GetCsvImportsWithDoctorsInfoAsync(string mm_AuthToken) =>
        GetAsync<List<CsvImportDoctorsInfo>>("doctors/csvImportsWithStats");

    /// <summary>
    /// preserveExplicitSendState is always sent, false included, because Q drops only nulls.
    /// </summary>
    public Task UpdateDoctorAsync(Doctor doctor, string mm_AuthToken, bool preserveExplicitSendState = false) =>
        CallAsync(HttpMethod.Put, "doctor" + Q(("preserveExplicitSendState", preserveExplicitSendState)), doctor);

    public Task<int> MatchDoctorAsAliasAsync(string primaryNormalizedHash, string aliasNormalizedHash, string mm_AuthToken) =>
        FieldAsync<int>(HttpMethod.Post, "doctors/matchAddress" + Q(("primaryNormalizedHash", primaryNormalizedHash), ("aliasNormalizedHash", aliasNormalizedHash)), "matchedCount");

    public Task<int> RemoveDoctorAliasAsync(string aliasNormalizedHash, string mm_AuthToken) =>
        FieldAsync<int>(HttpMethod.Post, "doctors/removeAlias" + Q(("aliasNormalizedHash", aliasNormalizedHash)), "removedCount");

    public Task IgnoreSimilarDoctorPairAsync(string normalizedHashA, string normalizedHashB, string mm_AuthToken) =>
        CallAsync(HttpMethod.Post, "doctors/ignoreSimilar" + Q(("normalizedHashA", normalizedHashA), ("normalizedHashB", normalizedHashB)));

    public Task<List<SimilarDoctorGroup>> GetSimilarDoctorsAsync(string mm_AuthToken) => GetAsync<List<SimilarDoctorGroup>>("doctors/similar");

    /// <summary>
    /// Null search fields are dropped by Q, but empty strings are still sent, as for example
    /// "vorname=".
    /// </summary>
    public Task<List<LdapSearchEntry>> SearchLdapAsync(string vorname, string nachname, string strasse, string plz, string ort, string bsnr, string mm_AuthToken) =>
        GetAsync<List<LdapSearchEntry>>("doctors/ldapSearch" + Q(("vorname", vorname), ("nachname", nachname), ("strasse", strasse), ("plz", plz), ("ort", ort), ("bsnr", bsnr)));

    public Task<List<KbvSearchEntry>> SearchKbvAsync(string nachname, string plz, string distanz, string ort, string mm_AuthToken) =>
        GetAsync<List<KbvSearchEntry>>("doctors/kbvSearch" + Q(("nachname", nachname), ("plz", plz), ("distanz", distanz), ("ort", ort)));

    public Task SetMailSendingModeAsync(string normalizedHash, MailSendingMode? mailSendingMode, string mm_AuthToken) =>
        CallAsync(HttpMethod.Post, $"doctors/{Uri.EscapeDataString(normalizedHash)}/mailSendingStatus" + Q(("mailSendingMode", mailSendingMode)));

    /// <summary>
    /// A null note is written as null inside the JSON body, not left out, because the Web
    /// serializer defaults ignore no null properties.
    /// </summary>
    public Task MarkKimAddressInvalidAsync(string normalizedHash, string kimAddress, KimInvalidReason reason, IReadOnlyList<int> csvImportIds, string? note, string mm_AuthToken) =>
        CallAsync(HttpMethod.Post, $"doctors/{Uri.EscapeDataString(normalizedHash)}/markKimInvalid", new { kimAddress, reason, csvImportIds, note });

    #endregion

    #region HTTP helpers

    private string Url(string path)
    {
        var host = _appState.ServerHostname?.Trim();
        // Thrown before any request is sent; SendContentAsync does not catch this type, so callers
        // receive it as a plain InvalidOperationException.
        if (string.IsNullOrEmpty(host))
            throw new InvalidOperationException("Es ist keine Serveradresse angegeben.");
        return host.TrimEnd('/') + "/api/ObbeVia/" + path;
    }

    /// <summary>
    /// Sends the request; answers other than 2xx and the accepted codes are logged and thrown.
    /// </summary>
    private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, object? body = null, params HttpStatusCode[] accepted) =>
        await SendContentAsync(method, path, body is null ? null : new StringContent(JsonSerializer.Serialize(body, body.GetType(), Json), Encoding.UTF8, "application/json"), accepted);

    private async Task<HttpResponseMessage> SendContentAsync(HttpMethod method, string path, HttpContent? content, params HttpStatusCode[] accepted)
    {
        // Without the query: it may hold names (LDAP/KBV search).
        var action = $"{method} {path.Split('?')[0]}";
        HttpResponseMessage response;
        try
        {
            // A new HttpRequestMessage is built for every call; hitting the client's 30-minute
            // timeout surfaces as TaskCanceledException, which is caught below.
            response = await Http.SendAsync(new HttpRequestMessage(method, Url(path)) { Content = content });
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            _logger.Log(MMLogLevel.Error, $"Server nicht erreichbar ({action})", ex);
            // Rethrown unchanged after logging, so callers still see the original
            // HttpRequestException or TaskCanceledException.
            throw;
        }
        // An accepted response is returned undisposed; from here the caller owns it and has to
        // dispose it.
        if (response.IsSuccessStatusCode || accepted.Contains(response.StatusCode))
            return response;

        // A rejected response is disposed here once its body has been read for messages.
        using (response)
        {
            var messages = ErrorMessages(await response.Content.ReadAsStringAsync());
            var error = string.Join(" ", messages);
            _logger.Log(MMLogLevel.Error, $"Fehler beim Serveraufruf {action}: {(int)response.StatusCode} {error}");
            // Readable messages are joined by spaces, so {errors:{Port:["a","b"]}} gives the text
            // "a b"; a body with no messages, such as an HTML error page, becomes
            // HttpRequestException carrying the status code.
            throw messages.Count > 0
                ? new InvalidOperationException(error)
                : new HttpRequestException($"Der Server hat mit {(int)response.StatusCode} ({response.ReasonPhrase}) geantwortet.", null, response.StatusCode);
        }
    }

    /// <summary>
    /// Reads the JSON answer; 204 (Ok(null)) and an empty body give null.
    /// </summary>
    private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
    {
        using (response)
        {
            // ContentLength is null when the length is not known, so only a stated length of zero
            // counts as empty; a JSON null body also yields default.
            if (response.StatusCode == HttpStatusCode.NoContent || response.Content.Headers.ContentLength == 0)
                return default!;
            return (await response.Content.ReadFromJsonAsync<T>(Json))!;
        }
    }

    private async Task<T> GetAsync<T>(string path) => await ReadAsync<T>(await SendAsync(HttpMethod.Get, path));

    private async Task<T> PostAsync<T>(string path, object? body = null) => await ReadAsync<T>(await SendAsync(HttpMethod.Post, path, body));

    /// <summary>
    /// A failing status has already thrown inside SendAsync, so the response is only disposed and
    /// never read.
    /// </summary>
    private async Task CallAsync(HttpMethod method, string path, object? body = null) => (await SendAsync(method, path, body)).Dispose();

    private async Task<byte[]> BytesAsync(string path, object body)
    {
        using var response = await SendAsync(HttpMethod.Post, path, body);
        // The response is disposed after the bytes have been read; no check is made on the content
        // type.
        return await response.Content.ReadAsByteArrayAsync();
    }

    /// <summary>
    /// Unwraps one field of an answer such as {purgedCount: 3}.
    /// </summary>
    private async Task<T> FieldAsync<T>(HttpMethod method, string path, string field, object? body = null)
    {
        // JsonElement is a struct, so a 204 or empty answer gives default with ValueKind
        // Undefined, which falls through to the missing-field error.
        var answer = await ReadAsync<JsonElement>(await SendAsync(method, path, body));
        // Names are matched ignoring case, so "PurgedCount" and "purgedCount" both match; the
        // first matching property wins.
        if (answer.ValueKind == JsonValueKind.Object)
            foreach (var property in answer.EnumerateObject())
                if (string.Equals(property.Name, field, StringComparison.OrdinalIgnoreCase))
                    return property.Value.Deserialize<T>(Json)!;
        // The path is logged without its query, as in SendContentAsync.
        _logger.Log(MMLogLevel.Error, $"Unerwartete Antwort des Servers ({method} {path.Split('?')[0]}): Feld '{field}' fehlt");
        throw new InvalidOperationException($"Unerwartete Antwort des Servers: Feld '{field}' fehlt.");
    }

    /// <summary>
    /// The exam lists are typed by the screening system, as the server casts them.
    /// </summary>
    private async Task<List<BaseExam>> ExamsAsync(string path) =>
        _appState.Settings?.DatabaseSettings?.ScreeningSystem == "MammaSoft"
            ? [.. await GetAsync<List<MammaSoftExam>>(path) ?? []]
            : [.. await GetAsync<List<QuadeNoExam>>(path) ?? []];

    /// <summary>
    /// Query string of the given values; nulls are left out, lists repeat the name.
    /// </summary>
    private static string Q(params (string Name, object? Value)[] items)
    {
        // Q(("a", true), ("b", null), ("h", new List<string> { "x", "y" })) gives
        // "?a=true&h=x&h=y"; enums and numbers take the IFormattable branch with invariant
        // culture, so enums appear by name and not by number.
        var parts = items
            .SelectMany(i => i.Value is IEnumerable<string> list ? list.Select(v => (i.Name, Value: (object?)v)) : new[] { i })
            .Where(i => i.Value is not null)
            .Select(i => i.Name + "=" + Uri.EscapeDataString(i.Value switch
            {
                bool b => b ? "true" : "false",
                DateOnly d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                var v => v!.ToString() ?? ""
            }))
            .ToList();
        // With no values left, the result is "" and the path is sent without a "?".
        return parts.Count == 0 ? "" : "?" + string.Join("&", parts);
    }

    /// <summary>
    /// Messages of an error body: {error}, or the DataAnnotations errors / title of a ProblemDetails.
    /// </summary>
    private static List<string> ErrorMessages(string body)
    {
        try
        {
            // An empty or non-JSON body throws JsonException, which is caught below and yields no
            // messages.
            using var doc = JsonDocument.Parse(body);
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
                return [];
            // Cloning keeps the values usable after the document is disposed; keys ignore case, so
            // "Error" and "error" are both found.
            var root = doc.RootElement.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.Clone(), StringComparer.OrdinalIgnoreCase);
            // error takes priority over errors, and errors over title, so a ProblemDetails body
            // with both errors and title returns only the field messages.
            if (root.TryGetValue("error", out var error) && error.ValueKind == JsonValueKind.String)
                return [error.GetString()!];
            if (root.TryGetValue("errors", out var errors) && errors.ValueKind == JsonValueKind.Object)
                return [.. errors.EnumerateObject().SelectMany(p => p.Value.ValueKind == JsonValueKind.Array ? p.Value.EnumerateArray() : Enumerable.Empty<JsonElement>()).Select(m => m.ToString())];
            if (root.TryGetValue("title", out var title) && title.ValueKind == JsonValueKind.String)
                return [title.GetString()!];
        }
        catch (JsonException)
        {
        }
        return [];
    }

    /// <summary>
    /// Timestamp is local time, not UTC.
    /// </summary>
    private static HealthCheckResult Unhealthy(string error) => new() { Status = "unhealthy", Error = error, Timestamp = DateTime.Now };

    #endregion
}
