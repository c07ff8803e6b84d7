using Microsoft.EntityFrameworkCore;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Healthy;
using ObbeVia.DA;
using ObbeVia.Interfaces;

namespace ObbeVia.BL.Healthy;

/// <summary>
/// Provides methods to retrieve exam data from the backend database <see cref="HealthyDataDbContext"/>
/// </summary>
public class ExamsManager
{
    private readonly IAppState _appState;

    public ExamsManager(IAppState appState)
    {
        _appState = appState;
    }
    /// <summary>
    /// Retrieves a list of stateless client-side exam entities, applying filters based on screening system settings and optional date range.
    /// </summary>
    /// <remarks>The method applies filtering based on the configured screening system (MammaSoft or QuadeNo) from the current settings. 
    /// If a date range is specified, only exams with dates within that range are returned. 
    /// The returned list is stateless and intended for client-side use only.</remarks>
    /// <param name="startDate">The start date to filter exams by, or null to include exams from any start date.</param>
    /// <param name="endDate">The end date to filter exams by, or null to include exams up to today.</param>
    /// <returns>A list of <see cref="BaseExam"/> entities that match the specified criteria.</returns>
    public async Task<List<BaseExam>> GetExamsAsync(DateOnly? startDate = null, DateOnly? endDate = null)
    {
        await using HealthyDataDbContext ctxData = new();
        IQueryable<BaseExam> query = ctxData.ExamSet.Include(e => e.SendLogs).AsQueryable();

        if (_appState.Settings != null)
        {
            string system = _appState.Settings.DatabaseSettings.ScreeningSystem; //"QuadeNo", "MammaSoft"
            // A missing end date means today. The range therefore never includes future-dated
            // exams, even when no range is given.
            DateOnly effectiveEndDate = endDate ?? DateOnly.FromDateTime(DateTime.Today);
            // A start date after the end date is clamped to the end date, so the query returns
            // only that single day, not an empty range.
            if (startDate.HasValue && startDate.Value > effectiveEndDate)
            {
                startDate = effectiveEndDate;
            }
            if (system == "MammaSoft")
            {
                if (startDate.HasValue)
                    query = query.Where(e => ((MammaSoftExam)e).Untersuchungsdatum == null || (((MammaSoftExam)e).Untersuchungsdatum >= startDate && ((MammaSoftExam)e).Untersuchungsdatum <= effectiveEndDate));
                else
                    query = query.Where(e => ((MammaSoftExam)e).Untersuchungsdatum == null || ((MammaSoftExam)e).Untersuchungsdatum <= effectiveEndDate);
            }
            else if (system == "QuadeNo")
            {
                if (startDate.HasValue)
                    query = query.Where(e => ((QuadeNoExam)e).AufnahmeDatum == null || (((QuadeNoExam)e).AufnahmeDatum >= startDate && ((QuadeNoExam)e).AufnahmeDatum <= effectiveEndDate));
                else
                    query = query.Where(e => ((QuadeNoExam)e).AufnahmeDatum == null || ((QuadeNoExam)e).AufnahmeDatum <= effectiveEndDate);
            } 
        }
        // When Settings is null, no filter is applied and every exam is returned along with its
        // send logs.
        return await query.ToListAsync();
    }
    /// <summary>
    /// Removes exams that exceed the configured retention period from the database.
    /// Exams are identified based on the examination date and are filtered by the
    /// configured screening system (MammaSoft or QuadeNo). If no retention period is
    /// configured (0), this method returns immediately without performing any operations.
    /// </summary>
    /// <param name="checkOnly">
    /// If true, only checks if older exams exist and validates that matching export data
    /// was received. Does not delete any exams. If false, deletes all exams older than
    /// the retention period.
    /// </param>
    /// <returns>
    /// When <paramref name="checkOnly"/> is true: returns the count of exams older than the retention period
    /// (0 if none exist or if no matching export data was received).
    /// When <paramref name="checkOnly"/> is false: returns the number of exams that were deleted.
    /// </returns>
    /// <remarks>
    /// When exporting CSV data today, there is a check to ensure that data up to today exists.
    /// This protects against deleting data that hasn't been exported yet. For example, if today is 6.5.
    /// and data from 1.5. has been exported, any data from 7.5. and earlier can be deleted
    /// because exports start checking at 1.5. backwards in time since the latest export was 1.5.
    /// </remarks>
    public async Task<int> PurgeExamsAsync(bool checkOnly)
    {
        // A retention of 0 turns purging off. Without this return, the cutoff would be yesterday
        // and almost every dated exam would be removed.
        if (_appState.Settings == null || _appState.Settings?.DatabaseSettings.RetentionDays == 0)
        {
            return 0;
        }
        await using HealthyDataDbContext ctxData = new();
        int retentionDays = _appState.Settings.DatabaseSettings.RetentionDays;
        string system = _appState.Settings.DatabaseSettings.ScreeningSystem; //"QuadeNo", "MammaSoft"
        // Calculate the cutoff date: exams older than retentionDays are eligible for deletion
        DateOnly today = DateOnly.FromDateTime(DateTime.Today);
        // Exams dated before today minus (RetentionDays + 1) are deleted. Example: with 30
        // retention days on 6.5., the cutoff is 5.4., so exams from 4.4. and earlier go.
        DateOnly retentionCutoffDate = today.AddDays(-(retentionDays + 1));
        // This cutoff lies five days before the deletion cutoff. With 30 days on 6.5. it is 31.3.,
        // so the check passes only if exams dated 30.3. or earlier still exist.
        DateOnly retentionCheckCutoffDate = today.AddDays(-(retentionDays + 6));
        // Build query for exams to be purged and check if there is data from the latest 6 days older than retention days 
        IQueryable<BaseExam> retentionQuery;
        IQueryable<BaseExam> checkQuery;
        if (system == "MammaSoft")
        {
            // Exams with no examination date are never purged, because they cannot be compared
            // with the cutoff.
            retentionQuery = ctxData.ExamSet.Where(e => ((MammaSoftExam)e).Untersuchungsdatum != null && ((MammaSoftExam)e).Untersuchungsdatum < retentionCutoffDate);
            checkQuery = ctxData.ExamSet.Where(e => ((MammaSoftExam)e).Untersuchungsdatum != null && ((MammaSoftExam)e).Untersuchungsdatum < retentionCheckCutoffDate);
        }
        else if (system == "QuadeNo")
        {
            retentionQuery = ctxData.ExamSet.Where(e => ((QuadeNoExam)e).AufnahmeDatum != null && ((QuadeNoExam)e).AufnahmeDatum < retentionCutoffDate);
            checkQuery = ctxData.ExamSet.Where(e => ((QuadeNoExam)e).AufnahmeDatum != null && ((QuadeNoExam)e).AufnahmeDatum < retentionCheckCutoffDate);
        }
        else {
            // An unknown screening system purges nothing. GetExamsAsync skips date filtering in
            // that case instead.
            return 0;
        }
        if (checkOnly)
        {
            // If no exam is older than the check cutoff, the check reports 0 even when exams older
            // than the deletion cutoff exist.
            if (await checkQuery.AnyAsync() == false)  // Make sure we have data from the last 6 days older than retention days
            {
                return 0;
            }
            return await retentionQuery.CountAsync();
        }
        // Execute query to get exams to delete
        List<BaseExam> examsToDelete = await retentionQuery.ToListAsync();
        if (examsToDelete.Count == 0)
        {
            return 0;
        }
        // Group deleted exams by CSV import ID and update the import counters
        Dictionary<int, int> deletedCountsByImport = examsToDelete
            .GroupBy(e => e.CsvImportID)
            .ToDictionary(g => g.Key, g => g.Count());
        // Get relevant CSV imports and update the imported data counters
        List<int> importIds = [.. deletedCountsByImport.Keys];
        List<CsvImport> importsToUpdate = await ctxData.Set<CsvImport>()
            .Where(ci => importIds.Contains(ci.CsvImportID))
            .ToListAsync();
        foreach (CsvImport csvImport in importsToUpdate)
        {
            // The key always exists, because importIds was built from this dictionary's keys.
            // Exams whose import row is absent are still deleted without any counter update.
            csvImport.ExamsStats.deleted += deletedCountsByImport[csvImport.CsvImportID];
        }
        // Remove the selected exams and save updated counters
        ctxData.ExamSet.RemoveRange(examsToDelete);
        // A single save removes the exams and stores the updated deleted counters together.
        await ctxData.SaveChangesAsync();
        return examsToDelete.Count;
    }

    public async Task UpdateExamsAsync(BaseExam value)
    {
        // The exam is attached with Update, so all of its properties are written, not just the
        // changed ones.
        ArgumentNullException.ThrowIfNull(value, nameof(value));
        await using HealthyDataDbContext ctxData = new();
        ctxData.ExamSet.Update(value);
        // The exam is saved before the contact sync. A failure in the sync therefore leaves the
        // exam change already stored.
        await ctxData.SaveChangesAsync();

        // Mirror the contact data back into ContactDataSet.
        await SyncContactDataAsync(ctxData, value);
    }

    private static async Task SyncContactDataAsync(HealthyDataDbContext ctxData, BaseExam value)
    {
        string? screeningId = value switch
        {
            MammaSoftExam m => m.ScreeningID,
            QuadeNoExam mc => mc.Screeningfallnummer,
            _ => null,
        };
        // Exam types that are not recognized, and exams without a screening ID, leave contact data
        // untouched.
        if (string.IsNullOrWhiteSpace(screeningId))
        {
            return;
        }

        ContactData? existing = await ctxData.ContactDataSet
            .FirstOrDefaultAsync(c => c.ScreeningID == screeningId);

        // A blank e-mail removes the stored contact, even if a mobile phone number is set.
        if (string.IsNullOrWhiteSpace(value.Email))
        {
            if (existing != null)
            {
                ctxData.ContactDataSet.Remove(existing);
                await ctxData.SaveChangesAsync();
            }
            return;
        }

        if (existing == null)
        {
            ctxData.ContactDataSet.Add(new ContactData
            {
                ScreeningID = screeningId!,
                Email = value.Email,
                MobilePhone = value.MobilePhone,
                CreationDateTime = DateTime.Now,
            });
            await ctxData.SaveChangesAsync();
            return;
        }

        // Matching e-mails that differ only in case, with an equal phone, count as unchanged. Only
        // a real change refreshes CreationDateTime.
        if (existing.Email.Equals(value.Email, StringComparison.OrdinalIgnoreCase)
            && existing.MobilePhone == value.MobilePhone)
        {
            return;
        }

        existing.Email = value.Email;
        existing.MobilePhone = value.MobilePhone;
        existing.CreationDateTime = DateTime.Now;
        await ctxData.SaveChangesAsync();
    }
}
