/*
 * Serves the abnormal-data context. One method maps the two owned statistics blocks of an import
 * record onto named columns of the import table. The other runs from that context's save overrides
 * and sets the record's updated flag. The flag is raised when the record's own properties change,
 * and also when only an owned statistics entry changed, because the change tracker keeps those as
 * separate entries that must be traced back to their owner by key.
 */
using ObbeVia.BO.Common;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ObbeVia.DA;

internal static class CsvImportConfiguration
{
    public static void ConfigureCsvImport(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<CsvImport>(b =>
        {
            b.OwnsOne(c => c.ExamsStats, e =>
            {
                // Explicit names prefix each field by block; for example, ExamsStats.mailed is
                // stored in examsMailed and DoctorsStats.mailed in doctorsMailed.
                e.Property(p => p.imported).HasColumnName("examsImported");
                e.Property(p => p.mailed).HasColumnName("examsMailed");
                e.Property(p => p.printed).HasColumnName("examsPrinted");
                e.Property(p => p.returned).HasColumnName("examsReturned");
                e.Property(p => p.mailedLater).HasColumnName("examsMailedLater");
                e.Property(p => p.printedLater).HasColumnName("examsPrintedLater");
                e.Property(p => p.duplicates).HasColumnName("examsDuplicates");
                e.Property(p => p.deleted).HasColumnName("examsDeleted");
            });

            b.OwnsOne(c => c.DoctorsStats, d =>
            {
                d.Property(p => p.imported).HasColumnName("doctorsImported");
                d.Property(p => p.mailed).HasColumnName("doctorsMailed");
                d.Property(p => p.printed).HasColumnName("doctorsPrinted");
                d.Property(p => p.returned).HasColumnName("doctorsReturned");
                d.Property(p => p.mailedLater).HasColumnName("doctorsMailedLater");
                d.Property(p => p.printedLater).HasColumnName("doctorsPrintedLater");
                d.Property(p => p.duplicates).HasColumnName("doctorsDuplicates");
                d.Property(p => p.deleted).HasColumnName("doctorsDeleted");
            });
            // Marking both blocks required makes EF always create them when an import is loaded,
            // even when all of their columns are empty.
            b.Navigation(c => c.ExamsStats).IsRequired();
            b.Navigation(c => c.DoctorsStats).IsRequired();
        });
    }

    public static void MarkUpdatedCsvImports(ChangeTracker changeTracker)
    {
        // Mark CsvImport as modified when its own scalar properties change
        var csvImportEntries = changeTracker.Entries<CsvImport>().ToList();
        foreach (var entry in csvImportEntries.Where(e => e.State == EntityState.Modified))
        {
            // A change to updated alone does not count, so a record whose only modified property
            // is the flag is left as it is.
            var nonStatsModified = entry.Properties.Any(p =>
                p.IsModified && p.Metadata.Name != "updated");
            if (nonStatsModified)
                entry.Property("updated").CurrentValue = true;
        }

        // For Owned type CsvImportStats: find the parent CsvImport via FK and mark it
        foreach (var statsEntry in changeTracker.Entries<CsvImportStats>()
            .Where(e => e.State == EntityState.Modified))
        {
            // An owned entry has no navigation back to its owner; the ownership foreign key, whose
            // values mirror the owner's key, is the only link.
            var ownership = statsEntry.Metadata.FindOwnership();
            if (ownership == null) continue;

            var fkValues = ownership.Properties
                .Select(p => statsEntry.Property(p.Name).CurrentValue)
                .ToArray();
            var pkProps = ownership.PrincipalKey.Properties;

            // A record matches when each of its principal key values equals the foreign key value
            // at the same position. For example, a key of 7 and a stats entry holding 7 match.
            // Unchanged records are in the list too, so a record changed only through its
            // statistics is flagged as well.
            var parentEntry = csvImportEntries.FirstOrDefault(ci =>
                ci.State != EntityState.Detached &&
                !pkProps.Where((p, i) =>
                    !Equals(ci.Property(p.Name).CurrentValue, fkValues[i])).Any());

            if (parentEntry != null)
                parentEntry.Property("updated").CurrentValue = true;
        }
    }
}
