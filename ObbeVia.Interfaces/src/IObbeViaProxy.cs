using FluentValidation.Results;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;

namespace ObbeVia.Interfaces;

/// <summary>
/// Client-side gateway to the server; most calls carry the caller's auth token as a parameter.
/// </summary>
public interface IObbeViaProxy
{
    Task<HealthCheckResult> PerformHealthCheckAsync();
    Task<BackgroundStates> GetBackgroundStatesAsync();
    Task<Settings> LoadSettingsAsync(string mm_AuthToken);
    Task<byte[]> GetDocumentTemplate(ProgramModule type, string mm_AuthToken, string documentName = "default");
    Task<byte[]> InsertEPostFieldAsync(byte[] documentBytes, EPostFieldType field, ProgramModule module);
    Task<byte[]> InsertParticipantTableAsync(byte[] documentBytes);
    /// <summary>
    /// isListPdf, outputMode and combinePerDoctor together choose the preview layout for the given
    /// module.
    /// </summary>
    Task<byte[]> CreatePreviewPdfAsync(byte[] documentBytes, ProgramModule module, bool isListPdf, PreviewOutputMode outputMode, bool combinePerDoctor, string mm_AuthToken);
    Task<MailPreviewResult> CreatePreviewEmlAsync(MailPreviewRequest request, string mm_AuthToken);
    Task<string> LoadMailBodyWithBase64Images(ProgramModule settingsType, string body);
    Task<ConnectionTestResult> TestImapConnection(ImapSettings imapSettings, string mm_AuthToken);
    Task<ImapFoldersResult> GetImapFolders(ImapSettings imapSettings, string mm_AuthToken);
    Task<ConnectionTestResult> TestSmtpDelivery(SmtpSettings smtpSettings, string mm_AuthToken);
    Task<ConnectionTestResult> TestLdapConnection(KimSettings kimSettings, string mm_AuthToken);
    Task<CertificateInfo> InspectLdapClientCertificate(KimSettings kimSettings, string mm_AuthToken);

    Task<OAuthDeviceCodeStart> StartMailOAuthAsync(string expectedUserName, string mm_AuthToken);
    Task<OAuthDeviceCodeStatus> GetMailOAuthStatusAsync(Guid sessionId, string mm_AuthToken);
    Task<bool> CancelMailOAuthAsync(Guid sessionId, string mm_AuthToken);
    Task<MailOAuthAccountStatus> GetMailOAuthAccountStatusAsync(string homeAccountId, string mm_AuthToken);
    Task<bool> SignOutMailOAuthAsync(string homeAccountId, string mm_AuthToken);
    Task<bool> FileExists(string path, string mm_AuthToken);
    /// <summary>
    /// days limits how far back the exported server log reaches.
    /// </summary>
    Task<LogExportResult> GetAnonymizedServerLogAsync(int days, string mm_AuthToken);
    Task<List<string>> ValidateDatabaseSettingsAsync(DatabaseSettings settings);
    Task<ValidationResult> ValidateDocumentSettingsAsync(DocumentSettings documentSettings, Settings settings);
    /// <summary>
    /// overwrite forces the save even when the stored settings have changed since they were loaded.
    /// </summary>
    Task<SettingsSaveResult> SaveSettingsAsync(Settings settings, IAppState appState, bool overwrite = false);
    /// <summary>
    /// Lookups work on normalized hashes rather than readable doctor data.
    /// </summary>
    Task<int> SearchKimAddressesAsync(List<string> normalizedHashes, string mm_AuthToken);
    Task<bool> IsFileAlreadyImportedAsync(string fileName, ProgramModule importType, string mm_AuthToken);
    Task<List<BO.Common.CsvAdjustmentSet>> GetCsvAdjustmentSetsAsync(string screeningSystem, ProgramModule? module, string mm_AuthToken);
    Task<int> SaveCsvAdjustmentSetAsync(BO.Common.CsvAdjustmentSet set, string mm_AuthToken);
    Task<bool> DeleteCsvAdjustmentSetAsync(int id, string mm_AuthToken);
    /// <summary>
    /// correctionInfoJson is optional and passed as a raw JSON string alongside the uploaded file.
    /// </summary>
    Task<ImportInfo> UploadFileAsync(string fileName, Stream fileStream, ProgramModule importType, string mm_AuthToken, string? correctionInfoJson = null);
    Task<ImportInfo> GetLastImportInfoAsync(ProgramModule importType, string mm_AuthToken);
    Task<bool> DeleteImportAsync(int importId, ProgramModule importType, string mm_AuthToken);
    /// <summary>
    /// A null channel leaves the send channel to the server.
    /// </summary>
    Task<int> ResendImportAsync(int importId, ProgramModule importType, string mm_AuthToken, SendStates? channel = null);
    Task<List<BaseExam>> GetExamsAsync(string mm_AuthToken, DateOnly? startDate = null, DateOnly? endDate = null);
    Task UpdateExamsAsync(BaseExam exam, string mm_AuthToken);
    /// <summary>
    /// checkOnly reports the count that would be purged without deleting.
    /// </summary>
    Task<int> PurgeExamsAsync(bool checkOnly, string mm_AuthToken);
    Task<DashboardData> GetHealthyDashboardDataAsync(string mm_AuthToken);
    Task<BO.Doctors.DoctorsDashboardData> GetDoctorsDashbaordDataAsync(string mm_AuthToken);
    /// <summary>
    /// forceRefresh bypasses any cached licence list.
    /// </summary>
    Task<License[]> GetLicensesAsync(bool forceRefresh, string mm_AuthToken);
    Task<ApiResult> CreateDemoLicenseAsync(string module, string mm_AuthToken);
    Task<bool> CreatePrintDocumentsAsync(string mm_AuthToken);
    Task<bool> CreateKimPrintDocumentsAsync(string mm_AuthToken);
    Task<bool> SendMails(string mm_AuthToken);
    Task<bool> SendKimMailsAsync(string mm_AuthToken);
    Task<bool> CancelMailingAsync(string mm_AuthToken);
    Task<bool> CancelKimAsync(string mm_AuthToken);
    Task CheckReturnedMailsAsync();
    Task<List<ImapMail>> GetUnreadMailsAsync();

    /// <summary>
    /// Applies a read/unread flag to the selected messages. Anchored on the stable per-message
    /// <c>UniqueId</c> rather than an IMAP sequence number — sequence numbers shift the moment
    /// any client deletes a message, which would otherwise flag the wrong mail or fail with
    /// "bad message number". The server resolves each <c>UniqueId</c> in the configured mail
    /// folder's current state and re-checks the flag at that point. Returns the number of
    /// messages actually updated.
    /// </summary>
    Task<int> MarkMailsAsync(string[] uniqueIds, ImapMailFlags flag, bool setFlag);

    /// <summary>
    /// Relocates the selected endbrief messages from the reserved mail folder to the
    /// practice's configured path, using the stable per-message <c>UniqueId</c> as the
    /// identity. Sequence numbers shift the moment anyone deletes, so anchoring on them
    /// would flag (or move) the wrong mail; we re-resolve each UniqueId at the time we
    /// act on it. Returns a detailed per-message result so the client can refresh just
    /// the rows that succeeded.
    /// </summary>
    Task<ForwardMailsResult> ForwardMailsToPracticeAsync(string[] uniqueIds);

    Task<UpdateData?> GetUpdateDataAsync(bool forceRefresh = false);
    Task<List<Doctor>> GetDoctorsAsync(string mm_AuthToken);
    Task<List<BaseExam>> GetDoctorExamsAsync(string normalizedHash, string mm_AuthToken);

    Task<List<Doctor>> GetDoctorAliasAddressesAsync(string normalizedHash, string mm_AuthToken);
    Task<List<BO.Common.CsvImport>> GetAllCsvImportsAsync(string mm_AuthToken);
    Task<List<BO.Common.CsvImportExamsInfo>> GetCsvImportsWithExamsInfoAsync(ProgramModule importType, string mm_AuthToken);
    Task<List<BO.Common.CsvImportDoctorsInfo>> GetCsvImportsWithDoctorsInfoAsync(string mm_AuthToken);
    /// <summary>
    /// preserveExplicitSendState asks the server to keep a send state that was explicitly set on
    /// the doctor.
    /// </summary>
    Task UpdateDoctorAsync(Doctor doctor, string mm_AuthToken, bool preserveExplicitSendState = false);
    /// <summary>
    /// Links alias to primary by their normalized hashes; the result count comes from the server.
    /// </summary>
    Task<int> MatchDoctorAsAliasAsync(string primaryNormalizedHash, string aliasNormalizedHash, string mm_AuthToken);
    Task<int> RemoveDoctorAliasAsync(string aliasNormalizedHash, string mm_AuthToken);
    Task IgnoreSimilarDoctorPairAsync(string normalizedHashA, string normalizedHashB, string mm_AuthToken);
    Task<List<SimilarDoctorGroup>> GetSimilarDoctorsAsync(string mm_AuthToken);
    Task<List<BO.Doctors.LdapSearchEntry>> SearchLdapAsync(string vorname, string nachname, string strasse, string plz, string ort, string bsnr, string mm_AuthToken);
    Task<List<BO.Doctors.KbvSearchEntry>> SearchKbvAsync(string nachname, string plz, string distanz, string ort, string mm_AuthToken);
    Task SetMailSendingModeAsync(string normalizedHash, MailSendingMode? mailSendingMode, string mm_AuthToken);
    Task MarkKimAddressInvalidAsync(string normalizedHash, string kimAddress, KimInvalidReason reason, IReadOnlyList<int> csvImportIds, string? note, string mm_AuthToken);
}
