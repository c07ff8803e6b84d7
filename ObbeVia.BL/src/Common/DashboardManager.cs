/*
 * Builds the figures for two dashboards, one for exams and one for doctors, each read from its own
 * database. Each method first checks that its database file exists and returns an empty result
 * object if not. Otherwise it opens a new context for that call only and fills three count groups:
 * the newest CSV import, what is waiting to be sent now, and totals over everything. The doctor
 * dashboard also reports how many doctors are set to not sending.
 */
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;
using ObbeVia.DA;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.BL.Common
{
    public class DashboardManager
    {
        /// <summary>
        /// Last-import and all-time figures come from the stats stored on each import row; only the
        /// current figures are counted live from exam send states.
        /// </summary>
        public async Task<DashboardData> GetHealthyDashboardDataAsync()
        {
            // A blank or missing path returns zeroed data without opening a context.
            if (string.IsNullOrEmpty(HealthyDataDbContext.DatabasePath) || !File.Exists(HealthyDataDbContext.DatabasePath))
                return new DashboardData();

            using var ctxData = new HealthyDataDbContext();

            // Newest import by ImportDateTime; when there are no imports this is null and the
            // last-import counts keep their defaults.
            var lastImport = await ctxData.CsvImportSet.OrderByDescending(ci => ci.ImportDateTime).FirstOrDefaultAsync();

            var lastImportCounts = new DashboardExamCount();

            if (lastImport != null)
            {
                lastImportCounts.TotalCount = lastImport.ExamsStats.imported;
                lastImportCounts.EmailCount = lastImport.ExamsStats.mailed;
                lastImportCounts.PrintCount = lastImport.ExamsStats.printed;
                lastImportCounts.ReturnedMailCount = lastImport.ExamsStats.returned;
            }

            DashboardExamCount currentCounts = new();

            // E-mail counts only exams in Mailing that also have an address. An exam in Mailing
            // with a blank address falls into neither count, so the total can be below the number
            // of exams waiting.
            currentCounts.EmailCount = await ctxData.ExamSet.CountAsync(x => !string.IsNullOrWhiteSpace(x.Email) && x.SendState == SendStates.Mailing);
            // Print also takes returned and failed mail, so an exam whose e-mail came back or
            // failed is counted for print.
            currentCounts.PrintCount = await ctxData.ExamSet.CountAsync(x => x.SendState == SendStates.ReturnedMail || x.SendState == SendStates.FailedMail || x.SendState == SendStates.Printing);

            // Total is just the two counts added, e.g. 5 mailing with an address plus 3 for print
            // gives 8; ReturnedMailCount is left at its default in this group.
            currentCounts.TotalCount = currentCounts.EmailCount + currentCounts.PrintCount;

            DashboardExamCount allCounts = new();

            // Each figure is a sum over every import row's stored stats, not a recount of exams.
            allCounts.TotalCount = await ctxData.CsvImportSet.SumAsync(x => x.ExamsStats.imported);
            allCounts.EmailCount = await ctxData.CsvImportSet.SumAsync(x => x.ExamsStats.mailed);
            allCounts.PrintCount = await ctxData.CsvImportSet.SumAsync(x => x.ExamsStats.printed);
            allCounts.ReturnedMailCount = await ctxData.CsvImportSet.SumAsync(x => x.ExamsStats.returned);

            return new DashboardData
            {
                LastImport = lastImportCounts,
                CurrentExams = currentCounts,
                AllExams = allCounts
            };
        }

        public async Task<DoctorsDashboardData> GetDoctorsDashbaordDataAsync()
        {
            if (string.IsNullOrEmpty(DoctorsDataDbContext.DatabasePath) || !File.Exists(DoctorsDataDbContext.DatabasePath))
                return new DoctorsDashboardData();

            await using var ctxData = new DoctorsDataDbContext();

            // Every doctor count below builds on this query, so doctors with a
            // CanonicalDoctorNormalizedHash are never counted; results are read without change
            // tracking.
            var physicians = ctxData.DoctorSet.AsNoTracking().Where(d => d.CanonicalDoctorNormalizedHash == null);

            var lastImport = await ctxData.CsvImportSet.OrderByDescending(ci => ci.ImportDateTime).FirstOrDefaultAsync();

            var lastImportCounts = new DoctorsDashboardExamCount();

            if (lastImport != null)
            {
                // Takes only doctors with an exam from the newest import and counts just that
                // import's exams per doctor; print is doctors minus those with a Kim address, e.g.
                // 10 doctors with 4 addresses gives 6.
                var notCanonicalLastImport = await physicians
                    .Where(d => d.Exams.Any(e => e.CsvImportID == lastImport.CsvImportID))
                    .Select(d => new
                    {
                        HasKim = !string.IsNullOrWhiteSpace(d.KimAddress),
                        ExamsCount = d.Exams.Count(e => e.CsvImportID == lastImport.CsvImportID)
                    }).ToListAsync();

                lastImportCounts.DoctorsCount = notCanonicalLastImport.Count;
                lastImportCounts.KimCount = notCanonicalLastImport.Count(d => d.HasKim);
                lastImportCounts.PrintCount = lastImportCounts.DoctorsCount - lastImportCounts.KimCount;
                lastImportCounts.ExamsCount = notCanonicalLastImport.Sum(d => d.ExamsCount);
                lastImportCounts.ExamsKimCount = notCanonicalLastImport.Where(d => d.HasKim).Sum(d => d.ExamsCount);
                lastImportCounts.ExamsPrintCount = notCanonicalLastImport.Where(d => !d.HasKim).Sum(d => d.ExamsCount);
            }

            // Mailing counts as the secure-mail channel, and ReturnedMail, FailedMail and Printing count
            // as print, so each current doctor falls into exactly one of the two.
            var currentDoctors = await physicians.Where(d => d.SendState == SendStates.Mailing || d.SendState == SendStates.ReturnedMail
                || d.SendState == SendStates.FailedMail || d.SendState == SendStates.Printing).ToListAsync();

            // Maps each current doctor's NormalizedHash to the import IDs of all its exams; a
            // duplicate hash among these doctors makes the dictionary build throw.
            var examImportIds = await physicians.Where(d => d.SendState == SendStates.Mailing || d.SendState == SendStates.ReturnedMail
                || d.SendState == SendStates.FailedMail || d.SendState == SendStates.Printing).Select(d => new { d.NormalizedHash, ImportIds = d.Exams.Select(e => e.CsvImportID).ToList() })
                .ToDictionaryAsync(x => x.NormalizedHash, x => x.ImportIds);

            // Counts a doctor's exams whose import ID is in SendCsvImportIds, e.g. exams from
            // imports 3, 3 and 5 with 3 listed gives 2; a doctor missing from the map gives 0.
            int CountSentExams(Doctor d) =>
                examImportIds.TryGetValue(d.NormalizedHash, out var importIds) ? importIds.Count(id => d.SendCsvImportIds.Contains(id)) : 0;

            // Here the Kim and print split goes by send state, whereas the last-import and
            // all-time groups split by whether a Kim address is present.
            DoctorsDashboardExamCount currentCounts = new()
            {
                DoctorsCount = currentDoctors.Count,
                KimCount = currentDoctors.Count(c => c.SendState == SendStates.Mailing),
                PrintCount = currentDoctors.Count(c => c.SendState == SendStates.ReturnedMail || c.SendState == SendStates.FailedMail || c.SendState == SendStates.Printing),
                ExamsCount = currentDoctors.Sum(CountSentExams),
                ExamsKimCount = currentDoctors.Where(c => c.SendState == SendStates.Mailing).Sum(CountSentExams),
                ExamsPrintCount = currentDoctors.Where(c => c.SendState == SendStates.ReturnedMail || c.SendState == SendStates.FailedMail || c.SendState == SendStates.Printing).Sum(CountSentExams),
            };

            // Doctors in NotSending are in neither current group and are reported only here.
            var notSending = await physicians.CountAsync(d => d.SendState == SendStates.NotSending);

            // The all-time group covers every doctor from the base query whatever its send state,
            // counting all of its linked exams.
            var examsAll = await physicians.Select(d => new { HasKim = !string.IsNullOrWhiteSpace(d.KimAddress), ExamsCount = d.Exams.Count() }).ToListAsync();

            var allCounts = new DoctorsDashboardExamCount()
            {
                DoctorsCount = examsAll.Count,
                KimCount = examsAll.Count(d => d.HasKim),
                PrintCount = examsAll.Count(d => !d.HasKim),
                ExamsCount = examsAll.Sum(d => d.ExamsCount),
                ExamsKimCount = examsAll.Where(d => d.HasKim).Sum(d => d.ExamsCount),
                ExamsPrintCount = examsAll.Where(d => !d.HasKim).Sum(d => d.ExamsCount)
            };

            return new DoctorsDashboardData
            {
                LastImport = lastImportCounts,
                CurrentExams = currentCounts,
                AllExams = allCounts,
                NotSendingCount = notSending
            };
        }
    }
}
