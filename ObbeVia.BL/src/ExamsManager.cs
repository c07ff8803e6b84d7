/*
 * Reads, updates and purges exam records in the data database, and each method opens its own
 * DataDbContext. Date filtering and retention both use the configured screening system's exam
 * date: Untersuchungsdatum for MammaSoft and AufnahmeDatum for QuadeNo. The queries cast from
 * BaseExam to reach these dates. Settings are read from app state at the moment of each call.
 */
using ObbeVia.BO;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.BL;

public class ExamsManager
{
    private readonly IAppState _appState;

    public ExamsManager(IAppState appState)
    {
        _appState = appState;
    }
    // Retrieve all exams
    public async Task<List<BaseExam>> GetExamsAsync(DateOnly? startDate = null, DateOnly? endDate = null)
    {
        await using var ctxData = new DataDbContext();
        var result = ctxData.ExamSet
            .Include(e => e.SendLogs).AsQueryable();
        // Without settings no date filter is applied, and every exam is returned with its send
        // logs.
        if (_appState.Settings != null)
        {
            var screeningSystem = _appState.Settings.DatabaseSettings.ScreeningSystem;
            // The end date defaults to today. A start date later than the end is clamped to the
            // end. For example, start on the 10th and end on the 5th returns only exams dated the
            // 5th.
            var effectiveEndDate = endDate ?? DateOnly.FromDateTime(DateTime.Today);
            if (startDate.HasValue && startDate.Value > effectiveEndDate)
            {
                startDate = effectiveEndDate;
            }
            // Exams without a date are always included. Without a start date, everything up to the
            // end date is returned. A system other than these two gets no date filter.
            if (screeningSystem == "MammaSoft")
            {
                if (startDate.HasValue)
                {
                    result = result.Where(e => ((MammaSoftExam)e).Untersuchungsdatum == null ||
                    (((MammaSoftExam)e).Untersuchungsdatum >= startDate.Value && ((MammaSoftExam)e).Untersuchungsdatum <= effectiveEndDate));
                }
                else
                {
                    result = result.Where(e => ((MammaSoftExam)e).Untersuchungsdatum == null ||
                    ((MammaSoftExam)e).Untersuchungsdatum <= effectiveEndDate);
                }
            }
            else if (screeningSystem == "QuadeNo")
            {
                if (startDate.HasValue)
                {
                    result = result.Where(e => ((QuadeNoExam)e).AufnahmeDatum == null ||
                    (((QuadeNoExam)e).AufnahmeDatum >= startDate.Value && ((QuadeNoExam)e).AufnahmeDatum <= effectiveEndDate));
                }
                else
                {
                    result = result.Where(e => ((QuadeNoExam)e).AufnahmeDatum == null ||
                    ((QuadeNoExam)e).AufnahmeDatum <= effectiveEndDate);
                }
            }
        }

        return await result.ToListAsync();
    }

    /// <summary>
    /// Returns 0 when there are no settings, retention is 0 days, or the screening system is
    /// unknown. With checkOnly set, nothing is deleted and it returns how many exams would be
    /// purged. It does so only once some exam is past the later check cutoff.
    /// </summary>
    public async Task<int> PurgeExamsAsync(bool checkOnly)
    {
        if (_appState.Settings == null || _appState.Settings?.DatabaseSettings.RetentionDays == 0)
            return 0;
        await using var ctxData = new DataDbContext();
        var retentionDays = _appState.Settings.DatabaseSettings.RetentionDays;
        var screeningSystem = _appState.Settings.DatabaseSettings.ScreeningSystem;
        var todayDate = DateOnly.FromDateTime(DateTime.Today);
        // For example, with 30 retention days the cutoff is today minus 31, so exams dated 32 or
        // more days ago are deleted. The check cutoff is today minus 36, so a check reports only
        // once an exam is at least 37 days old. It then counts every exam past the deletion
        // cutoff.
        var retentionCutoffDate = todayDate.AddDays(-(retentionDays + 1));
        var retentionCheckCutoffDate = todayDate.AddDays(-(retentionDays + 6));

        IQueryable<BaseExam> retentionQuery;
        IQueryable<BaseExam> checkQuery;

        if (screeningSystem == "MammaSoft")
        {
            retentionQuery = ctxData.ExamSet.Where(e =>
                ((MammaSoftExam)e).Untersuchungsdatum != null &&
                ((MammaSoftExam)e).Untersuchungsdatum < retentionCutoffDate);
            checkQuery = ctxData.ExamSet.Where(e =>
                ((MammaSoftExam)e).Untersuchungsdatum != null &&
                ((MammaSoftExam)e).Untersuchungsdatum < retentionCheckCutoffDate);
        }
        else if (screeningSystem == "QuadeNo")
        {
            retentionQuery = ctxData.ExamSet.Where(e =>
                ((QuadeNoExam)e).AufnahmeDatum != null &&
                ((QuadeNoExam)e).AufnahmeDatum < retentionCutoffDate);
            checkQuery = ctxData.ExamSet.Where(e =>
                ((QuadeNoExam)e).AufnahmeDatum != null &&
                ((QuadeNoExam)e).AufnahmeDatum < retentionCheckCutoffDate);
        }
        else return 0;

        if (checkOnly)
        {
            if (!await checkQuery.AnyAsync())
                return 0;
            return await retentionQuery.CountAsync();
        }

        var examsToDelete = await retentionQuery.ToListAsync();
        if (examsToDelete.Count == 0)
            return 0;

        // The exams are removed first. Contact data created before the same cutoff is then deleted
        // with raw SQL, where {0} is sent as a parameter. That contact cleanup runs only when at
        // least one exam was removed.
        ctxData.ExamSet.RemoveRange(examsToDelete);
        await ctxData.SaveChangesAsync();
        await ctxData.Database.ExecuteSqlRawAsync(
            "DELETE FROM ContactDataSet WHERE CreationDateTime IS NOT NULL AND CreationDateTime < {0}",
            retentionCutoffDate);
        // Counts only the removed exams, not the deleted contact rows.
        return examsToDelete.Count;
    }

    public async Task UpdateExamsAsync(BaseExam value)
    {
        await using var ctxData = new DataDbContext();
        // Update attaches the detached exam to a fresh context and marks it as modified. All its
        // columns, and any related entities it reaches, are written on save.
        ctxData.ExamSet.Update(value);
        await ctxData.SaveChangesAsync();
    }
}
