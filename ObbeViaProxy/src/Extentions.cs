/*
 * Static extension methods that let screens call IObbeViaProxy operations without the trailing
 * token argument. Each one forwards its own arguments in the same order and appends an empty
 * string; two of them also fill one more argument themselves. Nothing is stored, checked or
 * awaited here, so results and exceptions are exactly those of the proxy.
 */
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;
using ObbeVia.Interfaces;

namespace ObbeVia.Proxy.Extentions;

/// <summary>
/// The calls the screens make without an mm_AuthToken; each passes "" (no action checks a token).
/// </summary>
public static class ObbeViaProxyExtentions
{
    public static Task<Settings> LoadSettingsAsync(this IObbeViaProxy proxy) => proxy.LoadSettingsAsync("");

    /// <summary>
    /// forceRefresh is passed through unchanged; ObbeViaApiProxy sends it as the forceRefresh query
    /// value even when it is false.
    /// </summary>
    public static Task<License[]> GetLicensesAsync(this IObbeViaProxy proxy, bool forceRefresh) => proxy.GetLicensesAsync(forceRefresh, "");

    public static Task<ApiResult> CreateDemoLicenseAsync(this IObbeViaProxy proxy, string module) => proxy.CreateDemoLicenseAsync(module, "");

    public static Task<MailOAuthAccountStatus> GetMailOAuthAccountStatusAsync(this IObbeViaProxy proxy, string homeAccountId) =>
        proxy.GetMailOAuthAccountStatusAsync(homeAccountId, "");

    public static Task<DashboardData> GetHealthyDashboardDataAsync(this IObbeViaProxy proxy) => proxy.GetHealthyDashboardDataAsync("");

    public static Task<DoctorsDashboardData> GetDoctorsDashbaordDataAsync(this IObbeViaProxy proxy) => proxy.GetDoctorsDashbaordDataAsync("");

    /// <summary>
    /// checkOnly only changes the query value of the same purgeExams request; the count returned is
    /// the server's purgedCount field in both modes.
    /// </summary>
    public static Task<int> PurgeExamsAsync(this IObbeViaProxy proxy, bool checkOnly) => proxy.PurgeExamsAsync(checkOnly, "");

    /// <summary>
    /// With ObbeViaApiProxy the result is the answer's found field, so true means mails were found,
    /// whether a run was started or one was already running.
    /// </summary>
    public static Task<bool> SendMails(this IObbeViaProxy proxy) => proxy.SendMails("");

    public static Task<bool> CreatePrintDocumentsAsync(this IObbeViaProxy proxy) => proxy.CreatePrintDocumentsAsync("");

    public static Task<bool> SendKimMailsAsync(this IObbeViaProxy proxy) => proxy.SendKimMailsAsync("");

    public static Task<bool> CreateKimPrintDocumentsAsync(this IObbeViaProxy proxy) => proxy.CreateKimPrintDocumentsAsync("");

    /// <summary>
    /// Full search (no hash list).
    /// </summary>
    public static Task<int> SearchKimAddressesAsync(this IObbeViaProxy proxy) => proxy.SearchKimAddressesAsync(null!, "");

    /// <summary>
    /// The exam is serialized with its runtime type by ObbeViaApiProxy, so a derived exam keeps its
    /// extra properties in the request body.
    /// </summary>
    public static Task UpdateExamsAsync(this IObbeViaProxy proxy, BaseExam exam) => proxy.UpdateExamsAsync(exam, "");

    public static Task<List<CsvImportExamsInfo>> GetCsvImportsWithExamsInfoAsync(this IObbeViaProxy proxy, ProgramModule importType) =>
        proxy.GetCsvImportsWithExamsInfoAsync(importType, "");

    public static Task<List<Doctor>> GetDoctorsAsync(this IObbeViaProxy proxy) => proxy.GetDoctorsAsync("");

    public static Task<List<BaseExam>> GetDoctorExamsAsync(this IObbeViaProxy proxy, string normalizedHash) => proxy.GetDoctorExamsAsync(normalizedHash, "");

    public static Task<List<Doctor>> GetDoctorAliasAddressesAsync(this IObbeViaProxy proxy, string normalizedHash) =>
        proxy.GetDoctorAliasAddressesAsync(normalizedHash, "");

    public static Task<List<CsvImport>> GetAllCsvImportsAsync(this IObbeViaProxy proxy) => proxy.GetAllCsvImportsAsync("");

    /// <summary>
    /// A null mode is dropped from the query string by ObbeViaApiProxy, so the request then carries
    /// no mailSendingMode value at all.
    /// </summary>
    public static Task SetMailSendingModeAsync(this IObbeViaProxy proxy, string normalizedHash, MailSendingMode? mode) =>
        proxy.SetMailSendingModeAsync(normalizedHash, mode, "");

    /// <summary>
    /// The note is always null here, so a note can only be sent through the interface overload
    /// itself.
    /// </summary>
    public static Task MarkKimAddressInvalidAsync(this IObbeViaProxy proxy, string normalizedHash, string kimAddress, KimInvalidReason reason, IReadOnlyList<int> csvImportIds) =>
        proxy.MarkKimAddressInvalidAsync(normalizedHash, kimAddress, reason, csvImportIds, null, "");

    public static Task<int> RemoveDoctorAliasAsync(this IObbeViaProxy proxy, string aliasNormalizedHash) => proxy.RemoveDoctorAliasAsync(aliasNormalizedHash, "");
}
