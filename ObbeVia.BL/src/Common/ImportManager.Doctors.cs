using Microsoft.EntityFrameworkCore;
using ObbeVia.BL.Doctors;
using ObbeVia.BO;
using ObbeVia.DA;

namespace ObbeVia.BL.Common
{
    /// <summary>
    /// Ärzte-Teil von Löschen und erneutem Vormerken eines Imports.
    /// </summary>
    public partial class ImportManager
    {
        /// <summary>
        /// Entfernt die Ärzte unter <paramref name="doctorHashes"/>, die keine Exams und keine Alias-Ärzte
        /// mehr haben; liefert ihre Anzahl.
        /// </summary>
        private static async Task<int> DeleteOrphanedDoctorsAsync(DoctorsDataDbContext ctx, List<string> doctorHashes)
        {
            var orphaned = await ctx.DoctorSet
                .Where(d => doctorHashes.Contains(d.NormalizedHash) && !d.Exams.Any() && !d.AliasAddresses.Any())
                .ToListAsync();
            ctx.DoctorSet.RemoveRange(orphaned);
            await ctx.SaveChangesAsync();
            return orphaned.Count;
        }

        /// <summary>
        /// Bewertet Versandstatus und offene Imports der verbleibenden Ärzte ohne den gelöschten Import neu.
        /// </summary>
        private static async Task RecomputeSendStateForSurvivorsAsync(DoctorsDataDbContext ctx, int deletedImportId, List<string> doctorHashes)
        {
            var survivors = await ctx.DoctorSet.Where(d => doctorHashes.Contains(d.NormalizedHash)).ToListAsync();
            foreach (var doctor in survivors)
            {
                doctor.SendCsvImportIds = doctor.SendCsvImportIds.Where(id => id != deletedImportId).ToArray();
                await DoctorsManager.RecomputeStandaloneSendStateAsync(ctx, doctor, preserveQueuedImports: true);
            }
            await ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Merkt die kanonischen Ärzte des Imports erneut zum Versand vor. Mit Kanal nur die Ärzte, deren
        /// letzter Versand dieses Imports über diesen Kanal lief und die nicht schon vorgemerkt sind;
        /// per KIM nur mit gültiger KIM-Adresse, sonst per Brief.
        /// </summary>
        private static async Task<int> ResendDoctorsImportAsync(DoctorsDataDbContext ctx, int importId, SendStates? channel)
        {
            var doctors = await ctx.DoctorSet
                .Include(d => d.SendLogs)
                .Where(d => d.CanonicalDoctorNormalizedHash == null && d.Exams.Any(e => e.CsvImportID == importId))
                .ToListAsync();

            var count = 0;
            foreach (var doctor in doctors)
            {
                var lastSendLog = doctor.SendLogs
                    .Where(l => l.CsvImportID == importId)
                    .OrderByDescending(l => l.SendDateTime ?? DateTime.MinValue).ThenByDescending(l => l.SendLogID)
                    .FirstOrDefault();
                // Per Mail nur, was zuletzt per Mail ging (oder nie versendet wurde) und noch eine gültige KIM-Adresse hat.
                var target = lastSendLog == null || lastSendLog.SendState is SendStates.Mailed or SendStates.Mailing
                    ? doctor.PendingSendState
                    : SendStates.Printing;

                if (channel is { } ch)
                {
                    if (lastSendLog == null || MapLastSendToPendingChannel(lastSendLog.SendState) != ch) continue;
                    if (doctor.SendCsvImportIds.Contains(importId) || target != ch) continue;
                }

                doctor.SendCsvImportIds = doctor.SendCsvImportIds.Append(importId).Distinct().OrderBy(id => id).ToArray();
                doctor.SendState = target;
                count++;
            }

            await ctx.SaveChangesAsync();
            return count;
        }
    }
}
