/*
 * Builds the dashboard figures from the local data database. It reads the counts of the most
 * recent CSV import, counts the exams currently waiting to be mailed or printed, and sums the
 * totals over all imports.
 */
using ObbeVia.BO;
using ObbeVia.DA;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.BL;

/// <summary>
/// Provides dashboard statistics and data from database
/// </summary>
public class DashboardManager()
{
    /// <summary>
    /// Retrieves all dashboard data including last import stats and current screening counts
    /// </summary>
    public async Task<DashboardData?> GetDashboardDataAsync()
    {
        // A missing or unset database path yields an empty DashboardData without creating a
        // DataDbContext.
        if (string.IsNullOrEmpty(DataDbContext.DatabasePath) ||
            !File.Exists(DataDbContext.DatabasePath))
        {
            return new DashboardData();
        }

        using var ctxData = new DataDbContext();

        // The queries run one after another on one context, since a DbContext cannot serve
        // overlapping async operations.
        var lastImport = await ctxData.CsvImportSet
            .OrderByDescending(ci => ci.ImportDateTime)
            .FirstOrDefaultAsync();

        // When there are no imports yet, the last-import counts stay at their defaults.
        var dashboardLastImport = new DashboardExamCount();
        if (lastImport != null)
        {
            dashboardLastImport.TotalCount = lastImport.imported;
            dashboardLastImport.EmailCount = lastImport.mailed;
            dashboardLastImport.PrintCount = lastImport.printed;
            dashboardLastImport.ReturnedMailCount = lastImport.returned;
        }

        // Exams in any other send state fall into neither count, and a Mail exam with a blank
        // address is left out as well, so TotalCount is only the sum of these two figures.
        var dashboardCurrentExams = new DashboardExamCount
        {
            EmailCount = await ctxData.ExamSet
                .CountAsync(x => !string.IsNullOrWhiteSpace(x.Email) && x.SendState == SendState.Mail),
            PrintCount = await ctxData.ExamSet
                .CountAsync(x => x.SendState == SendState.LetterFirstCopy || x.SendState == SendState.LetterSecondCopy || x.SendState == SendState.Letter)
        };
        dashboardCurrentExams.TotalCount = dashboardCurrentExams.EmailCount + dashboardCurrentExams.PrintCount;

        var dashboardAllExams = new DashboardExamCount
        {
            TotalCount = await ctxData.CsvImportSet.SumAsync(x => x.imported),
            EmailCount = await ctxData.CsvImportSet.SumAsync(x => x.mailed),
            PrintCount = await ctxData.CsvImportSet.SumAsync(x => x.printed),
            ReturnedMailCount = await ctxData.CsvImportSet.SumAsync(x => x.returned)
        };

        return new DashboardData
        {
            LastImport = dashboardLastImport,
            CurrentExams = dashboardCurrentExams,
            AllExams = dashboardAllExams
        };
    }
}
