/*
 * Routes every IObbeViaProxy call straight into this process by building a fresh manager,
 * validator or static helper per call, passing the arguments through, and returning its result.
 * Results produced synchronously are wrapped with Task.FromResult, while async manager tasks are
 * returned or awaited as they are. The class holds nothing but the logger and app state given to
 * its constructor. State that lasts across calls is read from IAppState or kept in static helpers
 * such as OAuthTokenManager, KimSearchQueue, LicenseManager and BackgroundCancellation. Mailing
 * and returned-mail checks run on the thread pool and return at once, and report failures through
 * the BackgroundStates entries rather than to the caller.
 */
using FluentValidation.Results;
using ObbeVia.BL.Common.Validators;
using ObbeVia.BL.Doctors;
using ObbeVia.BL.Healthy;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.Interfaces;

namespace ObbeVia.BL.Common;

/// <summary>
/// In-process implementation of IObbeViaProxy: every call goes straight to a manager built on
/// the shared log service and app state. None of the methods shown reads mm_AuthToken, so each one
/// runs no matter what token is passed.
/// </summary>
public class ObbeViaNoProxy : IObbeViaProxy
{
    /// <summary>
    /// Logger passed to most managers and used directly by the background tasks' error handlers.
    /// The exams, doctors and dashboard managers are built without it.
    /// </summary>
    private ILogService _logger;
    /// <summary>
    /// Shared application state. It supplies DatabaseFolder, Settings and BackgroundStates here and
    /// is passed to every manager constructor that takes one.
    /// </summary>
    private IAppState _appState;

    /// <summary>
    /// Both references are stored without null checks, so a null only surfaces when a method first
    /// uses it.
    /// </summary>
    public ObbeViaNoProxy(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }

    /// <summary>
    /// The database folder is read from app state at call time, so it reflects whatever folder is
    /// current when the check runs.
    /// </summary>
    public Task<HealthCheckResult> PerformHealthCheckAsync()
    {
        SettingsManager settingsManager = new SettingsManager(_logger, _appState);
        return Task.FromResult(
            settingsManager.PerformHealthCheck(_appState.DatabaseFolder)
        );
    }

    /// <summary>
    /// Reads the current BackgroundStates from app state. No manager is involved.
    /// </summary>
    public Task<BackgroundStates> GetBackgroundStatesAsync()
    {
        return Task.FromResult(
            _appState.BackgroundStates
        );
    }

    /// <summary>
    /// The manager's task is returned without awaiting, so this method adds no async state machine
    /// of its own.
    /// </summary>
    public Task<Settings> LoadSettingsAsync(string mm_AuthToken)
    {
        SettingsManager settingsManager = new SettingsManager(_logger, _appState);
        return settingsManager.LoadSettings();
    }

    /// <summary>
    /// Callers that omit documentName get the template stored under the name "default".
    /// </summary>
    public Task<byte[]> GetDocumentTemplate(ProgramModule type, string mm_AuthToken, string documentName = "default")
    {
        SettingsManager settingsManager = new SettingsManager(_logger, _appState);
        return Task.FromResult(
            settingsManager.GetDocumentTemplate(type, documentName)
        );
    }

    /// <summary>
    /// Because the method is not async, InsertField runs before Task.FromResult. Any exception it
    /// throws reaches the caller directly instead of being carried in the returned task.
    /// </summary>
    public Task<byte[]> InsertEPostFieldAsync(byte[] documentBytes, EPostFieldType field, ProgramModule module)
    {
        EPostDocumentManager documentManager = new EPostDocumentManager(_logger, _appState);

        return Task.FromResult(
            documentManager.InsertField(documentBytes, field, module)
        );
    }

    public Task<byte[]> InsertParticipantTableAsync(byte[] documentBytes)
    {
        // Only InsertParticipantTable is used, and the constructor's third argument is passed as
        // null.
        ListPdfDocumentManager documentManager = new ListPdfDocumentManager(_logger, _appState, null);
        return Task.FromResult(
            documentManager.InsertParticipantTable(documentBytes)
        );
    }

    /// <summary>
    /// Doctors goes to KimDocumentManager, which also receives isListPdf and combinePerDoctor.
    /// Every other module goes to DocumentManager, which receives only the bytes and outputMode.
    /// For example, module Healthy with combinePerDoctor true still produces a DocumentManager
    /// preview, and the flag is dropped.
    /// </summary>
    public async Task<byte[]> CreatePreviewPdfAsync(byte[] documentBytes, ProgramModule module, bool isListPdf, PreviewOutputMode outputMode, bool combinePerDoctor, string mm_AuthToken)
    {
        if (module == ProgramModule.Doctors)
        {
            KimDocumentManager documentManager = new KimDocumentManager(_logger, _appState);
            return await documentManager.CreatePreviewPdf(documentBytes, isListPdf, outputMode, combinePerDoctor);
        }
        else
        {
            DocumentManager documentManager = new DocumentManager(_logger, _appState);
            return await documentManager.CreatePreviewPdf(documentBytes, outputMode);
        }
    }

    /// <summary>
    /// Builds the preview through the static MailPreviewBuilder rather than a manager instance.
    /// </summary>
    public async Task<MailPreviewResult> CreatePreviewEmlAsync(MailPreviewRequest request, string mm_AuthToken)
    {
        return await MailPreviewBuilder.CreateAsync(_logger, _appState, request);
    }

    /// <summary>
    /// The settings type selects which module's mail settings the manager works with, and the body
    /// text is passed unchanged.
    /// </summary>
    public Task<string> LoadMailBodyWithBase64Images(ProgramModule settingsType, string body)
    {
        SettingsManager settingsManager = new SettingsManager(_logger, _appState);
        return settingsManager.LoadMailBodyWithBase64Images(settingsType, body);
    }

    /// <summary>
    /// Tests the ImapSettings passed as the argument rather than any settings held in app state.
    /// </summary>
    public Task<ConnectionTestResult> TestImapConnection(ImapSettings imapSettings, string mm_AuthToken)
    {
        SettingsManager settingsManager = new SettingsManager(_logger, _appState);
        return settingsManager.TestImapConnection(imapSettings);
    }

    /// <summary>
    /// Like the connection test, this lists folders using the supplied ImapSettings.
    /// </summary>
    public Task<ImapFoldersResult> GetImapFolders(ImapSettings imapSettings, string mm_AuthToken)
    {
        SettingsManager settingsManager = new SettingsManager(_logger, _appState);
        return settingsManager.GetImapFolders(imapSettings);
    }

    /// <summary>
    /// Delivery is tested with the SmtpSettings argument.
    /// </summary>
    public Task<ConnectionTestResult> TestSmtpDelivery(SmtpSettings smtpSettings, string mm_AuthToken)
    {
        SettingsManager settingsManager = new SettingsManager(_logger, _appState);
        return settingsManager.TestSmtpDelivery(smtpSettings);
    }

    /// <summary>
    /// The LDAP test runs synchronously inside this call, and its result is wrapped in a completed
    /// task.
    /// </summary>
    public Task<ConnectionTestResult> TestLdapConnection(KimSettings kimSettings, string mm_AuthToken)
    {
        KimManager kimManager = new KimManager(_logger, _appState);
        return Task.FromResult(kimManager.TestLdapConnection(kimSettings));
    }

    /// <summary>
    /// A null certificate becomes an empty byte array through the collection expression. The
    /// password is forwarded as is and may be null.
    /// </summary>
    public Task<CertificateInfo> InspectLdapClientCertificate(KimSettings kimSettings, string mm_AuthToken)
    {
        KimManager kimManager = new KimManager(_logger, _appState);
        return Task.FromResult(
            kimManager.InspectClientCertificate(kimSettings.LdapClientCertificate ?? [], kimSettings.LdapClientCertificatePassword));
    }

    /// <summary>
    /// Starts a device-code sign-in in the static OAuthTokenManager. The returned start data is
    /// what later status and cancel calls refer to by session id.
    /// </summary>
    public Task<OAuthDeviceCodeStart> StartMailOAuthAsync(string expectedUserName, string mm_AuthToken)
    {
        return OAuthTokenManager.StartDeviceCodeAsync(expectedUserName, _logger);
    }

    /// <summary>
    /// Status is looked up by session id in the static manager's sessions.
    /// </summary>
    public Task<OAuthDeviceCodeStatus> GetMailOAuthStatusAsync(Guid sessionId, string mm_AuthToken)
    {
        return Task.FromResult(OAuthTokenManager.GetDeviceCodeStatus(sessionId));
    }

    /// <summary>
    /// Always reports true, whether or not the session id was known.
    /// </summary>
    public Task<bool> CancelMailOAuthAsync(Guid sessionId, string mm_AuthToken)
    {
        OAuthTokenManager.CancelDeviceCode(sessionId);
        return Task.FromResult(true);
    }

    /// <summary>
    /// Account status is keyed by homeAccountId, not by a device-code session.
    /// </summary>
    public Task<MailOAuthAccountStatus> GetMailOAuthAccountStatusAsync(string homeAccountId, string mm_AuthToken)
    {
        return OAuthTokenManager.GetStatusAsync(homeAccountId, _logger);
    }

    /// <summary>
    /// True is returned only after sign-out completes, and an exception from SignOutAsync
    /// propagates to the caller.
    /// </summary>
    public async Task<bool> SignOutMailOAuthAsync(string homeAccountId, string mm_AuthToken)
    {
        await OAuthTokenManager.SignOutAsync(homeAccountId, _logger);
        return true;
    }

    /// <summary>
    /// The number of days is forwarded unchecked.
    /// </summary>
    public async Task<LogExportResult> GetAnonymizedServerLogAsync(int days, string mm_AuthToken)
    {
        var manager = new LogExportManager(_logger, _appState);
        // Caps the anonymised log export at 5 MB, whatever the number of days requested.
        return await manager.GetAnonymizedLogAsync(days, LogExportManager.DefaultMaxBytes);
    }

    /// <summary>
    /// Uses a static helper, so no SettingsManager instance is created.
    /// </summary>
    public Task<bool> FileExists(string path, string mm_AuthToken)
    {
        return SettingsManager.FileExists(path);
    }

    /// <summary>
    /// Reduces the FluentValidation result to its error messages, so an empty list means the
    /// database settings passed validation.
    /// </summary>
    public async Task<List<string>> ValidateDatabaseSettingsAsync(DatabaseSettings settings)
    {
        DatabaseSettingsValidatorBackend validator = new DatabaseSettingsValidatorBackend(_appState);
        ValidationResult validationResult = await validator.ValidateAsync(settings);
        return validationResult.Errors.Select(e => e.ErrorMessage).ToList();
    }

    /// <summary>
    /// The validator is built from the full Settings and then validates documentSettings, so the
    /// rules can compare them with the rest of the configuration. The full ValidationResult is
    /// returned.
    /// </summary>
    public async Task<ValidationResult> ValidateDocumentSettingsAsync(DocumentSettings documentSettings, Settings settings)
    {
        DocumentSettingsValidator validator = new DocumentSettingsValidator(settings);
        return await validator.ValidateAsync(documentSettings);
    }

    /// <summary>
    /// Uses two app states: the field builds the manager, and the appState argument is forwarded to
    /// SaveSettings together with overwrite.
    /// </summary>
    public async Task<SettingsSaveResult> SaveSettingsAsync(Settings settings, IAppState appState, bool overwrite = false)
    {
        //ensure that last modified by is the backend user
        settings.LastModifiedBy = Environment.UserName + "@" + Environment.MachineName;

        SettingsManager settingsManager = new SettingsManager(_logger, _appState);
        SettingsSaveResult result = await settingsManager.SaveSettings(settings, appState, overwrite);
        // Success returns the result, and so does a conflict, which lets the caller decide whether
        // to retry with overwrite true. For example, Success false with Conflict true is returned
        // normally, while Success false with Conflict false throws.
        if (!result.Success && !result.Conflict)
        {
            throw new InvalidOperationException("Die Einstellungen konnten nicht gespeichert werden.");
        }
        return result;
    }

    /// <summary>
    /// The hashes are queued in the static KimSearchQueue, and the call waits for the queued work.
    /// Only the count of returned entries reaches the caller.
    /// </summary>
    public async Task<int> SearchKimAddressesAsync(List<string> normalizedHashes, string mm_AuthToken)
    {
        var entries = await KimSearchQueue.EnqueueAsync(_logger, _appState, normalizedHashes);
        return entries.Count;
    }

    /// <summary>
    /// Checks a file name against earlier imports of the given module.
    /// </summary>
    public Task<bool> IsFileAlreadyImportedAsync(string fileName, ProgramModule importType, string mm_AuthToken)
    {
        ImportManager importManager = new ImportManager(_logger, _appState);
        return importManager.IsFileAlreadyImported(fileName, importType);
    }

    /// <summary>
    /// module is nullable and is forwarded as null when the caller gives none.
    /// </summary>
    public Task<List<CsvAdjustmentSet>> GetCsvAdjustmentSetsAsync(string screeningSystem, ProgramModule? module, string mm_AuthToken)
    {
        CsvAdjustmentManager csvAdjustmentManager = new CsvAdjustmentManager(_logger, _appState);
        return csvAdjustmentManager.GetAdjustmentSetsAsync(screeningSystem, module);
    }

    /// <summary>
    /// Returns the int produced by SaveAdjustmentSetAsync.
    /// </summary>
    public Task<int> SaveCsvAdjustmentSetAsync(CsvAdjustmentSet set, string mm_AuthToken)
    {
        CsvAdjustmentManager csvAdjustmentManager = new CsvAdjustmentManager(_logger, _appState);
        return csvAdjustmentManager.SaveAdjustmentSetAsync(set);
    }

    public Task<bool> DeleteCsvAdjustmentSetAsync(int id, string mm_AuthToken)
    {
        CsvAdjustmentManager csvAdjustmentManager = new CsvAdjustmentManager(_logger, _appState);
        return csvAdjustmentManager.DeleteAdjustmentSetAsync(id);
    }

    /// <summary>
    /// The manager is created before the guard, but a null or empty stream returns an ImportInfo
    /// with only Status set and starts no import. Reading Length requires a stream that supports
    /// seeking.
    /// </summary>
    public async Task<ImportInfo> UploadFileAsync(string fileName, Stream fileStream, ProgramModule importType, string mm_AuthToken, string correctionInfoJson = null)
    {
        ImportManager importManager = new ImportManager(_logger, _appState);
        if (fileStream == null || fileStream.Length == 0)
        {
            return new ImportInfo
            {
                Status = "Datei konnte nicht gelesen werden!"
            };
        }
        // correctionInfoJson defaults to null and is forwarded unchanged.
        return await importManager.ImportExamsFromCsvAsync(fileName, fileStream, importType, correctionInfoJson);
    }

    public Task<ImportInfo> GetLastImportInfoAsync(ProgramModule importType, string mm_AuthToken)
    {
        ImportManager importManager = new ImportManager(_logger, _appState);
        return importManager.GetLastImportInfoAsync(importType);
    }

    public Task<bool> DeleteImportAsync(int importId, ProgramModule importType, string mm_AuthToken)
    {
        ImportManager importManager = new ImportManager(_logger, _appState);
        return importManager.DeleteImportAsync(importId, importType);
    }

    /// <summary>
    /// A null channel is forwarded as null.
    /// </summary>
    public Task<int> ResendImportAsync(int importId, ProgramModule importType, string mm_AuthToken, SendStates? channel = null)
    {
        ImportManager importManager = new ImportManager(_logger, _appState);
        return importManager.ResendImportAsync(importId, importType, channel);
    }

    /// <summary>
    /// Both date bounds are optional and are forwarded as null when omitted.
    /// </summary>
    public Task<List<BaseExam>> GetExamsAsync(string mm_AuthToken, DateOnly? startDate = null, DateOnly? endDate = null)
    {
        ExamsManager examsManager = new ExamsManager(_appState);
        return examsManager.GetExamsAsync(startDate, endDate);
    }

    public Task UpdateExamsAsync(BaseExam exam, string mm_AuthToken)
    {
        ExamsManager examsManager = new ExamsManager(_appState);
        return examsManager.UpdateExamsAsync(exam);
    }

    /// <summary>
    /// checkOnly is forwarded, and the manager's int result is returned.
    /// </summary>
    public Task<int> PurgeExamsAsync(bool checkOnly, string mm_AuthToken)
    {
        ExamsManager examsManager = new ExamsManager(_appState);
        return examsManager.PurgeExamsAsync(checkOnly);
    }

    public Task<ObbeVia.BO.Healthy.DashboardData> GetHealthyDashboardDataAsync(string mm_AuthToken)
    {
        // DashboardManager is built without a logger or app state.
        DashboardManager dashboardManager = new DashboardManager();
        return dashboardManager.GetHealthyDashboardDataAsync();
    }

    public Task<ObbeVia.BO.Doctors.DoctorsDashboardData> GetDoctorsDashbaordDataAsync(string mm_AuthToken)
    {
        DashboardManager dashboardManager = new DashboardManager();
        return dashboardManager.GetDoctorsDashbaordDataAsync();
    }

    public async Task<License[]> GetLicensesAsync(bool forceRefresh, string mm_AuthToken)
    {
        // The static LicenseManager is initialised on every call before use. The practice mail
        // address is read from the current settings, so Settings and DatabaseSettings must be set.
        LicenseManager.Initialize(_logger, _appState);
        return await LicenseManager.GetLicensesAsync(_appState.Settings.DatabaseSettings.PracticeMailAddress, forceRefresh);
    }

    public Task<ApiResult> CreateDemoLicenseAsync(string module, string mm_AuthToken)
    {
        // Same initialisation and mail address as the license lookup, with the module name passed
        // through.
        LicenseManager.Initialize(_logger, _appState);
        return LicenseManager.CreateDemoLicenseAsync(_appState.Settings.DatabaseSettings.PracticeMailAddress, module);
    }

    public Task<bool> CreatePrintDocumentsAsync(string mm_AuthToken)
    {
        DocumentManager documentManager = new DocumentManager(_logger, _appState);
        return documentManager.CreatePrintDocuments();
    }

    public Task<bool> SendMails(string mm_AuthToken)
    {
        // While a mailing run is flagged as running, no second run is started and true is returned
        // at once.
        if (_appState.BackgroundStates.Mailing.IsRunning)
        {
            return Task.FromResult(true);
        }
        // Fire-and-forget: the task is not awaited, so the true returned below only means a run
        // was started. Any exception is logged as critical, added to the mailing errors, and
        // IsRunning is cleared so a later call can start again.
        Task.Run(async () =>
        {
            try
            {
                MailManager mailManager = new MailManager(_logger, _appState);
                await mailManager.SendMails();
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Critical, "Error in background sendMails task", ex);
                _appState.BackgroundStates.Mailing.AddError(ex.Message);
                _appState.BackgroundStates.Mailing.IsRunning = false;
            }
        });
        return Task.FromResult(true);
    }

    public Task<bool> SendKimMailsAsync(string mm_AuthToken)
    {
        // Unlike SendMails, this awaits nothing here and returns the KIM manager's task directly,
        // with no running check.
        KimMailManager mailManager = new KimMailManager(_logger, _appState);
        return mailManager.SendKimMails();
    }

    public Task<bool> CancelMailingAsync(string mm_AuthToken)
    {
        // Cancels only when a run is flagged. The return value tells the caller whether there was
        // anything to cancel.
        bool wasRunning = _appState.BackgroundStates.Mailing.IsRunning;
        if (wasRunning)
        {
            BackgroundCancellation.CancelMailing();
        }
        return Task.FromResult(wasRunning);
    }

    public Task<bool> CancelKimAsync(string mm_AuthToken)
    {
        // KIM cancellation goes through KimSearchQueue.CancelAndDrain rather than
        // BackgroundCancellation.
        bool wasRunning = _appState.BackgroundStates.Kim.IsRunning;
        if (wasRunning)
        {
            KimSearchQueue.CancelAndDrain();
        }
        return Task.FromResult(wasRunning);
    }

    public Task<bool> CreateKimPrintDocumentsAsync(string mm_AuthToken)
    {
        KimDocumentManager documentManager = new KimDocumentManager(_logger, _appState);
        return documentManager.CreatePrintDocuments();
    }

    /// <summary>
    /// Same background pattern as SendMails but without a running check, so each call starts a new
    /// task. Failures go to the IMAP background state, and the method returns a completed task at
    /// once.
    /// </summary>
    public Task CheckReturnedMailsAsync()
    {
        Task.Run(async () =>
        {
            try
            {
                ImapManager imapManager = new ImapManager(_logger, _appState);
                await imapManager.CheckReturnedMailsAsync();
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Critical, "Error in background checkReturnedMails task", ex);
                _appState.BackgroundStates.Imap.AddError(ex.Message);
                _appState.BackgroundStates.Imap.IsRunning = false;
            }
        });
        return Task.CompletedTask;
    }

    public async Task<List<ImapMail>> GetUnreadMailsAsync()
    {
        ImapManager imapManager = new ImapManager(_logger, _appState);
        return await imapManager.GetUnreadMailsAsync();
    }

    /// <summary>
    /// flag and setFlag are forwarded to the manager, and its int result is returned.
    /// </summary>
    public async Task<int> MarkMailsAsync(string[] uniqueIds, ImapMailFlags flag, bool setFlag)
    {
        ImapManager imapManager = new ImapManager(_logger, _appState);
        return await imapManager.MarkMailsAsync(uniqueIds, flag, setFlag);
    }

    /// <summary>
    /// The mails to forward are identified by their unique ids.
    /// </summary>
    public async Task<ForwardMailsResult> ForwardMailsToPracticeAsync(string[] uniqueIds)
    {
        ImapManager imapManager = new ImapManager(_logger, _appState);
        return await imapManager.ForwardMailsToPracticeAsync(uniqueIds);
    }

    public async Task<UpdateData> GetUpdateDataAsync(bool forceRefresh = false)
    {
        ApiManager updateManager = new ApiManager(_logger, _appState);
        return await updateManager.GetUpdateDataAsync();
    }
    public Task<List<ObbeVia.BO.Doctors.Doctor>> GetDoctorsAsync(string mm_AuthToken)
    {
        // DoctorsManager takes only app state.
        DoctorsManager manager = new DoctorsManager(_appState);
        return manager.GetDoctorsAsync();
    }

    public Task<List<BaseExam>> GetDoctorExamsAsync(string normalizedHash, string mm_AuthToken)
    {
        DoctorsManager manager = new DoctorsManager(_appState);
        return manager.GetDoctorExamsAsync(normalizedHash);
    }

    public Task<List<ObbeVia.BO.Doctors.Doctor>> GetDoctorAliasAddressesAsync(string normalizedHash, string mm_AuthToken)
    {
        DoctorsManager manager = new DoctorsManager(_appState);
        return manager.GetDoctorAliasAddressesAsync(normalizedHash);
    }

    public Task<List<CsvImport>> GetAllCsvImportsAsync(string mm_AuthToken)
    {
        DoctorsManager manager = new DoctorsManager(_appState);
        return manager.GetAllCsvImportsAsync();
    }

    public Task<List<CsvImportExamsInfo>> GetCsvImportsWithExamsInfoAsync(ProgramModule importType, string mm_AuthToken)
    {
        ImportManager importManager = new ImportManager(_logger, _appState);
        return importManager.GetCsvImportsWithExamsInfoAsync(importType);
    }

    public Task<List<CsvImportDoctorsInfo>> GetCsvImportsWithDoctorsInfoAsync(string mm_AuthToken)
    {
        DoctorsManager manager = new DoctorsManager(_appState);
        return manager.GetCsvImportsWithDoctorsInfoAsync();
    }

    public Task UpdateDoctorAsync(ObbeVia.BO.Doctors.Doctor doctor, string mm_AuthToken, bool preserveExplicitSendState = false)
    {
        DoctorsManager manager = new DoctorsManager(_appState);
        return manager.UpdateDoctorAsync(doctor, preserveExplicitSendState);
    }

    /// <summary>
    /// The alias hash is linked to the primary hash, and the manager's int result is returned.
    /// </summary>
    public Task<int> MatchDoctorAsAliasAsync(string primaryNormalizedHash, string aliasNormalizedHash, string mm_AuthToken)
    {
        DoctorsManager manager = new DoctorsManager(_appState);
        return manager.MatchDoctorAsAliasAsync(primaryNormalizedHash, aliasNormalizedHash);
    }

    public Task<int> RemoveDoctorAliasAsync(string aliasNormalizedHash, string mm_AuthToken)
    {
        DoctorsManager manager = new DoctorsManager(_appState);
        return manager.RemoveAliasAsync(aliasNormalizedHash);
    }

    /// <summary>
    /// The two hashes are forwarded in the order given.
    /// </summary>
    public Task IgnoreSimilarDoctorPairAsync(string normalizedHashA, string normalizedHashB, string mm_AuthToken)
    {
        DoctorsManager manager = new DoctorsManager(_appState);
        return manager.IgnoreSimilarDoctorPairAsync(normalizedHashA, normalizedHashB);
    }

    public Task<List<ObbeVia.BO.Doctors.SimilarDoctorGroup>> GetSimilarDoctorsAsync(string mm_AuthToken)
    {
        DoctorsManager manager = new DoctorsManager(_appState);
        // Passes the fixed value 90, which callers cannot change.
        return manager.GetSimilarDoctorsAsync(90);
    }

    public Task<List<ObbeVia.BO.Doctors.LdapSearchEntry>> SearchLdapAsync(string vorname, string nachname, string strasse, string plz, string ort, string bsnr, string mm_AuthToken)
    {
        KimManager kimManager = new KimManager(_logger, _appState);
        // The LDAP search runs synchronously, and all six search fields are forwarded as given.
        return Task.FromResult(kimManager.SearchLdap(vorname, nachname, strasse, plz, ort, bsnr));
    }

    public Task<List<ObbeVia.BO.Doctors.KbvSearchEntry>> SearchKbvAsync(string nachname, string plz, string distanz, string ort, string mm_AuthToken)
    {
        KimManager kimManager = new KimManager(_logger, _appState);
        // The KBV search also runs synchronously, and distanz is forwarded as a string.
        return Task.FromResult(kimManager.SearchKbv(nachname, plz, distanz, ort));
    }

    public Task SetMailSendingModeAsync(string normalizedHash, MailSendingMode? mailSendingMode, string mm_AuthToken)
    {
        DoctorsManager manager = new DoctorsManager(_appState);
        return manager.SetMailSendingModeAsync(normalizedHash, mailSendingMode);
    }

    public async Task MarkKimAddressInvalidAsync(string normalizedHash, string kimAddress,
        ObbeVia.BO.Doctors.KimInvalidReason reason, IReadOnlyList<int> csvImportIds, string note, string mm_AuthToken)
    {
        // Loads every doctor and takes the first whose NormalizedHash matches. If none matches,
        // the method returns without marking anything or reporting it.
        DoctorsManager doctorsManager = new DoctorsManager(_appState);
        var doctors = await doctorsManager.GetDoctorsAsync();
        var doctor = doctors.FirstOrDefault(d => d.NormalizedHash == normalizedHash);
        if (doctor == null)
        {
            return;
        }

        KimMailManager kimMailManager = new KimMailManager(_logger, _appState);
        await kimMailManager.MarkKimAddressInvalidAsync(doctor, kimAddress, reason, csvImportIds, note);
    }

}
