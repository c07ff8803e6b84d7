/*
 * Serves the proxy interface in-process, without a server. Most methods create the matching
 * manager on the spot with the shared logger and app state and forward the call, so no manager
 * object is kept between calls. The auth token parameters required by the interface are accepted
 * but not read here. Synchronous manager results are wrapped with Task.FromResult, so their work
 * is done before the task is returned; asynchronous manager tasks are passed through unchanged.
 */
using ObbeVia.BO;
using ObbeVia.Interfaces;
using ObbeVia.BL.Validators;
using FluentValidation.Results;

namespace ObbeVia.BL
{
    public class ObbeViaNoProxy : IObbeViaProxy
    {
        private ILogService _logger;
        private IAppState _appState;

        public ObbeViaNoProxy(ILogService logger, IAppState appState)
        {
            _logger = logger;
            _appState = appState;
        }

        /// <summary>
        /// The health check runs synchronously on the calling thread against the configured
        /// database folder, and only the finished result is wrapped in a task.
        /// </summary>
        public Task<HealthCheckResult> PerformHealthCheckAsync()
        {
            SettingsManager settingsManager = new SettingsManager(_logger, _appState);
            return Task.FromResult(settingsManager.PerformHealthCheck(_appState.DatabaseFolder));
        }
        public Task<BackgroundStates> GetBackgroundStatesAsync()
        {
            return Task.FromResult(_appState.BackgroundStates);
        }
        /// <summary>
        /// LoadSettings already returns a task, which is handed back without awaiting.
        /// </summary>
        public Task<Settings> LoadSettingsAsync(string? mm_AuthToken)
        {
            SettingsManager settingsManager = new SettingsManager(_logger, _appState);
            return (settingsManager.LoadSettings());
        }
        public Task<byte[]?> GetDocumentTemplate(CsvImportType type, string? mm_AuthToken)
        {
            SettingsManager settingsManager = new SettingsManager(_logger, _appState);
            return Task.FromResult(settingsManager.GetDocumentTemplate(type));
        }
        public Task<string> LoadMailBodyWithBase64Images(CsvImportType settingsType, string body)
        {
            SettingsManager settingsManager = new SettingsManager(_logger, _appState);
            return settingsManager.LoadMailBodyWithBase64Images(settingsType, body);
        }

        /// <summary>
        /// The connection test runs to completion before this method returns, even though the
        /// signature is asynchronous.
        /// </summary>
        public Task<bool> TestImapConnection(ImapSettings imapSettings, string? mm_AuthToken)
        {
            SettingsManager settingsManager = new SettingsManager(_logger, _appState);
            return Task.FromResult(settingsManager.TestImapConnection(imapSettings));
        }
        public Task<List<ImapFolders>> GetImapFolders(ImapSettings imapSettings, string? mm_AuthToken)
        {
            SettingsManager settingsManager = new SettingsManager(_logger, _appState);
            return Task.FromResult(settingsManager.GetImapFolders(imapSettings));
        }
       public Task<bool> TestSmtpDelivery(SmtpSettings smtpSettings, string? mm_AuthToken)
        {
            SettingsManager settingsManager = new SettingsManager(_logger, _appState);
            return Task.FromResult(settingsManager.TestSmtpDelivery(smtpSettings));
        }
        /// <summary>
        /// A static manager method, so no manager instance is created for this call.
        /// </summary>
        public Task<bool> FileExists(string path, string? mm_AuthToken)
        {
            return SettingsManager.FileExists(path);
        }

        // diese Methode gehört eigentlich nicht hier her, muß aber zum Interface passen
        // SettingsManager ist nicht von IProxy abhängig, ist also kein geeigneter Platzhalter
        public async Task<List<string>> ValidateDatabaseSettingsAsync(DatabaseSettings settings)
        {
            var result = await new DatabaseSettingsValidatorBackend(_appState).ValidateAsync(settings);
            return result.Errors.Select(e => e.ErrorMessage).ToList();
        }

        // diese Methode gehört eigentlich nicht hier her, muß aber zum Interface passen
        public async Task<ValidationResult> ValidateDocumentSettingsAsync(DocumentSettings documentSettings, Settings settings)
        {
            // The validator receives the whole settings object alongside the document settings it
            // validates.
            var validator = new DocumentSettingsValidator(settings);
            var result = await validator.ValidateAsync(documentSettings);

            return result;
        }

        // Diese Methode ist asynchron, damit sie UI-freundlich ist und in einem Hintergrund-Thread
        // ausgeführt werden kann.
        public async Task<bool> SaveSettingsAsync(Settings settings, IAppState appState)
        {
            SettingsManager settingsManager = new SettingsManager(_logger, _appState);
            bool result = await settingsManager.SaveSettings(settings, appState);

            if (result)
            {
                return result;
            }
            else
            {
                throw new InvalidOperationException("Die Einstellungen konnten nicht gespeichert werden.");
            }
        }

        public Task<bool> IsFileAlreadyImportedAsync(string fileName, CsvImportType importType, string? mm_AuthToken)
        {
            ImportManager importManager = new ImportManager(_logger, _appState);
            return importManager.IsFileAlreadyImported(fileName, importType);
        }
        public async Task<ImportInfo> UploadFileAsync(string fileName, Stream fileStream, CsvImportType importType, string? mm_AuthToken)
        {
            ImportManager importManager = new ImportManager(_logger, _appState);

            // Length is read here, so the stream must support seeking. Null or empty input returns
            // a status message without calling the import manager.
            if (fileStream == null || fileStream.Length == 0)
            {
                return new ImportInfo { Status = "Datei konnte nicht gelesen werden!" };
            } else {
                // The file name and import type are passed on together with the stream for the CSV
                // import.
                return await importManager.ImportExamsFromCsvAsync(fileName, fileStream, importType);
            }
        }
        public Task<ImportInfo> GetLastImportInfoAsync(CsvImportType importType, string? mm_AuthToken)
        {
            ImportManager importManager = new ImportManager(_logger, _appState);
            return importManager.GetLastImportInfoAsync(importType);
        }
        public Task<bool> DeleteImportAsync(int importId, string? mm_AuthToken)
        {
            ImportManager importManager = new ImportManager(_logger, _appState);
            return importManager.DeleteImportAsync(importId);
        }
        /// <summary>
        /// Null dates are passed on as they are; the exam manager decides how a missing bound
        /// filters.
        /// </summary>
        public Task<List<BaseExam>> GetExamsAsync(string? mm_AuthToken, DateOnly? startDate = null, DateOnly? endDate = null)
        {
            ExamsManager examsManager = new ExamsManager(_appState);
            return examsManager.GetExamsAsync(startDate, endDate);
        }
        public Task UpdateExamsAsync(BaseExam exam, string? mm_AuthToken)
        {
            ExamsManager examsManager = new ExamsManager(_appState);
            return examsManager.UpdateExamsAsync(exam);
        }
        /// <summary>
        /// checkOnly is forwarded as given; the returned number comes from the exam manager.
        /// </summary>
        public Task<int> PurgeExamsAsync(bool checkOnly, string? mm_AuthToken)
        {
            ExamsManager examsManager = new ExamsManager(_appState);
            return examsManager.PurgeExamsAsync(checkOnly);
        }
        public Task<DashboardData> GetDashboardDataAsync(string? mm_AuthToken)
        {
            // This manager is constructed without the logger or app state.
            DashboardManager dashboardManager = new DashboardManager();
            return dashboardManager.GetDashboardDataAsync();
        }
        public async Task<License[]> GetLicensesAsync(bool forceRefresh, string? mm_AuthToken)
        {
            // LicenseManager is used statically and is initialized again on every call before
            // licenses are requested for the practice mail address.
            LicenseManager.Initialize(_logger, _appState);
            // Lizenzen können auch aus dem Internet geholt werden, wenn gewünscht
            return await LicenseManager.GetLicensesAsync(_appState.Settings.DatabaseSettings.PracticeMailAddress, forceRefresh);
        }
        public Task<ApiResult> CreateDemoLicenseAsync(string module, string? mm_AuthToken)
        {
            // The same re-initialization happens before a demo license for the given module is
            // requested.
            LicenseManager.Initialize(_logger, _appState);
            return LicenseManager.CreateDemoLicenseAsync(_appState.Settings.DatabaseSettings.PracticeMailAddress, module);
        }
        public Task<bool> CreatePrintDocumentsAsync(string? mm_AuthToken)
        {
            DocumentManager documentManager = new DocumentManager(_logger, _appState);
            return documentManager.CreatePrintDocuments();
        }
        public Task<bool> SendMails(string? mm_AuthToken)
        {
            // A new MailManager per call means the template and document fields start empty for
            // every mailing run.
            MailManager mailManager = new MailManager(_logger, _appState);
            return mailManager.SendMails();
        }
        public async Task CheckReturnedMailsAsync()
        {
            // Each IMAP operation gets its own manager instance.
            ImapManager imapManager = new ImapManager(_logger, _appState);
            await imapManager.CheckReturnedMailsAsync();
        }
        public async Task<List<ImapMail>> GetUnreadMailsAsync()
        {
            ImapManager imapManager = new ImapManager(_logger, _appState);
            return await imapManager.GetUnreadMailsAsync();
        }
        public async Task<int> MarkMailsAsync(string[] uniqueIds, ImapMailFlags flag, bool setFlag)
        {
            ImapManager imapManager = new ImapManager(_logger, _appState);
            return await imapManager.MarkMailsAsync(uniqueIds, flag, setFlag);
        }
        public async Task<UpdateData> GetUpdateDataAsync(bool forceRefresh = false)
        {
            // The update lookup is called without arguments.
            ApiManager apiManager = new ApiManager(_logger, _appState);
            return await apiManager.GetUpdateDataAsync();
        }
    }
}
