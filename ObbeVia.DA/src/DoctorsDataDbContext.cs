/*
 * Maps the doctor data store onto a SQLite file through Entity Framework Core: CSV imports, exams,
 * send logs, doctors and pairs of doctors marked as not similar. Every SaveChanges and
 * SaveChangesAsync overload first hands the change tracker to
 * CsvImportConfiguration.MarkUpdatedCsvImports and only then lets the base class write.
 * OnConfiguring builds a SQLite connection only when the options did not already bring a provider.
 * OnModelCreating stores all exam subtypes in one table, keeps doctor addresses and lists as owned
 * data, and links doctors to exams through a junction table. A doctor can point to a canonical
 * doctor, and deleting that canonical doctor is restricted while aliases still reference it.
 */
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Text.Json;

namespace ObbeVia.DA
{
    public class DoctorsDataDbContext : DbContext
    {
        /// <summary>
        /// This static field is public and writable, and ConnectionString reads it on each access.
        /// A new value therefore affects only contexts that configure themselves after the change.
        /// </summary>
        public static string DatabasePath = @"C:\ProgramData\ObbeVia\ObbeVia.doctors.db";

        public DbSet<CsvImport> CsvImportSet { get; set; }
        public DbSet<BaseExam> ExamSet { get; set; }
        public DbSet<SendLog> SendLogSet { get; set; }
        public DbSet<Doctor> DoctorSet { get; set; }
        public DbSet<DoctorSimilarityIgnore> DoctorSimilarityIgnoreSet { get; set; }

        /// <summary>
        /// Cache=Shared asks Microsoft.Data.Sqlite to let connections to this file within one
        /// process share a cache.
        /// </summary>
        public string ConnectionString => $"Data Source={DatabasePath};Cache=Shared";

        /// <summary>
        /// A context built this way has no options, so OnConfiguring supplies the SQLite connection
        /// from DatabasePath.
        /// </summary>
        public DoctorsDataDbContext()
        {
        }

        /// <summary>
        /// When these options already name a provider, IsConfigured is true and OnConfiguring
        /// leaves them unchanged.
        /// </summary>
        public DoctorsDataDbContext(DbContextOptions<DoctorsDataDbContext> options) : base(options)
        {
        }

        protected override void OnConfiguring(DbContextOptionsBuilder builder)
        {
            // Avoid duplicate configuration when a provider was already set externally (e.g. startup sets SqliteConnection).
            if (!builder.IsConfigured)
            {
                // Each context that reaches this branch gets its own new SqliteConnection built
                // from the current ConnectionString.
                builder.UseSqlite(new Microsoft.Data.Sqlite.SqliteConnection(ConnectionString));
            }
        }

        /// <summary>
        /// All four save overloads call the same hook before delegating. Pending CSV-import changes
        /// are therefore handled inside the same write, whichever overload a caller uses.
        /// </summary>
        public override int SaveChanges()
        {
            MarkUpdatedCsvImports();
            return base.SaveChanges();
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            MarkUpdatedCsvImports();
            return base.SaveChanges(acceptAllChangesOnSuccess);
        }

        /// <summary>
        /// The hook runs synchronously before the base task is created. Its changes are already in
        /// the tracker when the asynchronous save starts.
        /// </summary>
        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            MarkUpdatedCsvImports();
            return base.SaveChangesAsync(cancellationToken);
        }

        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            MarkUpdatedCsvImports();
            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        /// <summary>
        /// Synchronizes CSV-import update timestamps before writes.
        /// </summary>
        private void MarkUpdatedCsvImports()
        {
            // Only the change tracker is passed in, so the helper works on the entries that are
            // pending for this save.
            CsvImportConfiguration.MarkUpdatedCsvImports(ChangeTracker);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Exam subtypes share one table, told apart by the SoftwareSystem column. Changing
            // "MammaSoft" or "QuadeNo" stops existing rows from loading as their subtype.
            modelBuilder.Entity<BaseExam>()
                .UseTphMappingStrategy()
                .HasDiscriminator<string>("SoftwareSystem")
                .HasValue<MammaSoftExam>("MammaSoft")
                .HasValue<QuadeNoExam>("QuadeNo");
            // Deleting a CsvImport row removes its exams. Through the SendLog cascade below, it
            // also removes the send logs of those exams.
            modelBuilder.Entity<BaseExam>()
                .HasOne(e => e.CsvImport)
                .WithMany()
                .HasForeignKey(e => e.CsvImportID)
                .OnDelete(DeleteBehavior.Cascade);

            // Send history references exams by ExamID.
            modelBuilder.Entity<SendLog>()
                .HasOne(s => s.Exam)
                .WithMany(e => e.SendLogs)
                .HasForeignKey(s => s.ExamID)
                .OnDelete(DeleteBehavior.Cascade);

            // This join uses NormalizedHash, not a generated id, as the principal key, so the hash
            // must be unique among doctors. Deleting a doctor deletes its send logs.
            modelBuilder.Entity<SendLog>()
                .HasOne(s => s.Doctor)
                .WithMany(d => d.SendLogs)
                .HasForeignKey(s => s.DoctorNormalizedHash)
                .HasPrincipalKey(d => d.NormalizedHash)
                .OnDelete(DeleteBehavior.Cascade);

            // Alias (KIM mail) is stored as a plain column — no FK, because the alias
            // may not exist as a canonical Doctor row at the time a mail is logged.
            modelBuilder.Entity<SendLog>().Property(s => s.AliasNormalizedHash).IsRequired(false);
            // With no foreign key on the alias hash, this index is the only database support for
            // looking up send logs by alias.
            modelBuilder.Entity<SendLog>().HasIndex(s => s.AliasNormalizedHash);

            // A send log is also removed directly when its import is deleted. A log can therefore
            // be reached by two cascade paths, through its exam and through its import.
            modelBuilder.Entity<SendLog>()
                .HasOne(s => s.CsvImport)
                .WithMany()
                .HasForeignKey(s => s.CsvImportID)
                .OnDelete(DeleteBehavior.Cascade);

            // ── Doctor value objects map to prefixed columns ─────────────────
            modelBuilder.Entity<Doctor>()
                .OwnsOne(d => d.Address, address =>
                {
                    // Address and AddressNormalized share one owned type and both live in the
                    // Doctor table. The prefixes keep their columns apart. A property added to
                    // that type but left out of these lists gets EF's default column name.
                    address.Property(a => a.Titel).HasColumnName("Address_Titel");
                    address.Property(a => a.Vorname).HasColumnName("Address_Vorname");
                    address.Property(a => a.Nachname).HasColumnName("Address_Nachname");
                    address.Property(a => a.Namenszusatz).HasColumnName("Address_Namenszusatz");
                    address.Property(a => a.AnredeKollegial).HasColumnName("Address_AnredeKollegial");
                    address.Property(a => a.AnredeFoermlich).HasColumnName("Address_AnredeFoermlich");
                    address.Property(a => a.Telefon).HasColumnName("Address_Telefon");
                    address.Property(a => a.Fax).HasColumnName("Address_Fax");
                    address.Property(a => a.Mail).HasColumnName("Address_Mail");
                    address.Property(a => a.StrasseHnr).HasColumnName("Address_StrasseHnr");
                    address.Property(a => a.PLZ).HasColumnName("Address_PLZ");
                    address.Property(a => a.Ort).HasColumnName("Address_Ort");
                    address.Property(a => a.ZwischenTitel).HasColumnName("Address_ZwischenTitel");
                    address.Property(a => a.Geschlecht).HasColumnName("Address_Geschlecht");
                    address.Property(a => a.Anschriftenzeile1).HasColumnName("Address_Anschriftenzeile1");
                    address.Property(a => a.Anschriftenzeile2).HasColumnName("Address_Anschriftenzeile2");
                });

            // This list mirrors the Address block with another prefix. Both lists must be updated
            // together when the address type changes.
            modelBuilder.Entity<Doctor>()
                .OwnsOne(d => d.AddressNormalized, address =>
                {
                    address.Property(a => a.Titel).HasColumnName("AddressNormalized_Titel");
                    address.Property(a => a.Vorname).HasColumnName("AddressNormalized_Vorname");
                    address.Property(a => a.Nachname).HasColumnName("AddressNormalized_Nachname");
                    address.Property(a => a.Namenszusatz).HasColumnName("AddressNormalized_Namenszusatz");
                    address.Property(a => a.AnredeKollegial).HasColumnName("AddressNormalized_AnredeKollegial");
                    address.Property(a => a.AnredeFoermlich).HasColumnName("AddressNormalized_AnredeFoermlich");
                    address.Property(a => a.Telefon).HasColumnName("AddressNormalized_Telefon");
                    address.Property(a => a.Fax).HasColumnName("AddressNormalized_Fax");
                    address.Property(a => a.Mail).HasColumnName("AddressNormalized_Mail");
                    address.Property(a => a.StrasseHnr).HasColumnName("AddressNormalized_StrasseHnr");
                    address.Property(a => a.PLZ).HasColumnName("AddressNormalized_PLZ");
                    address.Property(a => a.Ort).HasColumnName("AddressNormalized_Ort");
                    address.Property(a => a.ZwischenTitel).HasColumnName("AddressNormalized_ZwischenTitel");
                    address.Property(a => a.Geschlecht).HasColumnName("AddressNormalized_Geschlecht");
                    address.Property(a => a.Anschriftenzeile1).HasColumnName("AddressNormalized_Anschriftenzeile1");
                    address.Property(a => a.Anschriftenzeile2).HasColumnName("AddressNormalized_Anschriftenzeile2");
                });

            // ── Doctor owns a collection of LdapResult — its own table ────────
            modelBuilder.Entity<Doctor>()
                .OwnsMany<LdapResult>(d => d.LdapResults, ldap =>
                {
                    ldap.ToTable("DoctorLdapResults");
                    ldap.WithOwner().HasForeignKey("DoctorNormalizedHash");
                    ldap.Property<int>("LdapResultId").ValueGeneratedOnAdd();
                    ldap.HasKey("LdapResultId");

                    ldap.Property(l => l.Dn).HasColumnName("Dn");
                    ldap.Property(l => l.Filter).HasColumnName("Filter");

                    // Dictionary<string,string> has no scalar SQLite equivalent — serialize to JSON.
                    // Explicit Dictionary-specific value comparer.
                    var dictComparer = new ValueComparer<Dictionary<string, string>>(
                        (a, b) => JsonSerializer.Serialize(a ?? new(), (JsonSerializerOptions?)null) == JsonSerializer.Serialize(b ?? new(), (JsonSerializerOptions?)null),
                        v => JsonSerializer.Serialize(v ?? new(), (JsonSerializerOptions?)null).GetHashCode(),
                        v => v == null ? new() : v.ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
                    // On write, a null dictionary is stored as {}. On read, a blank string, or
                    // JSON that deserializes to null, becomes an empty dictionary, so Attributes
                    // is never null after loading. For example, a dictionary holding cn=X is
                    // stored as {"cn":"X"} and read back the same. The comparer above compares
                    // serialized text, so the same pairs inserted in a different order count as a
                    // change. Its snapshot copies the dictionary, so edits made in place are still
                    // detected.
                    ldap.Property(l => l.Attributes)
                        .HasColumnName("AttributesJson")
                        .HasConversion(
                            v => JsonSerializer.Serialize(v ?? new Dictionary<string, string>(), (JsonSerializerOptions?)null),
                            v => string.IsNullOrWhiteSpace(v)
                                ? new Dictionary<string, string>()
                                : JsonSerializer.Deserialize<Dictionary<string, string>>(v, (JsonSerializerOptions?)null) ?? new Dictionary<string, string>())
                        .Metadata.SetValueComparer(dictComparer);
                });

            // ── CanonicalDoctorNormalizedHash → FK to Canonical's NormalizedHash ──
            modelBuilder.Entity<Doctor>()
                .HasOne(d => d.CanonicalDoctor)
                .WithMany(d => d.AliasAddresses)
                .HasForeignKey(d => d.CanonicalDoctorNormalizedHash)
                .OnDelete(DeleteBehavior.Restrict);

            // ── Exam ↔ Doctor via DoctorExamLink junction ─────────────────────
            modelBuilder.Entity<Doctor>()
                .HasMany(d => d.Exams)
                .WithMany()
                .UsingEntity<DoctorExamLink>(
                    right => right.HasOne<BaseExam>().WithMany().HasForeignKey(l => l.ExamID).OnDelete(DeleteBehavior.Cascade),
                    left => left.HasOne<Doctor>().WithMany().HasForeignKey(l => l.DoctorNormalizedHash).HasPrincipalKey(nameof(Doctor.NormalizedHash)).OnDelete(DeleteBehavior.Cascade),
                    join =>
                    {
                        // The junction table DoctorExam is named explicitly, so changing it here
                        // renames the table that existing data lives in.
                        join.ToTable("DoctorExam");
                        // The composite key allows a given doctor and exam to be linked only once.
                        // Deleting either side removes its link rows through the cascades above.
                        join.HasKey(l => new { l.DoctorNormalizedHash, l.ExamID });
                        // The alias hash on a link is an optional plain column with no foreign
                        // key, like the alias hash on SendLog.
                        join.Property(l => l.AliasNormalizedHash).IsRequired(false);
                    });

            // ── DoctorSimilarityIgnore ────────────────────────────────────────
            modelBuilder.Entity<DoctorSimilarityIgnore>(entity =>
            {
                entity.ToTable("DoctorSimilarityIgnore");
                // The key is ordered, so (A,B) and (B,A) are different rows and are not merged.
                entity.HasKey(x => new { x.NormalizedHashA, x.NormalizedHashB });
                entity.Property(x => x.NormalizedHashA).IsRequired();
                entity.Property(x => x.NormalizedHashB).IsRequired();
                // CreatedAtUtc is required. A row saved without a value is rejected by the
                // database.
                entity.Property(x => x.CreatedAtUtc).IsRequired();
            });

            // ── InvalidKimAddresses collection ────────────────────────────────
            modelBuilder.Entity<Doctor>()
                .OwnsMany(d => d.InvalidKimAddresses, inv =>
                {
                    // Invalid KIM addresses follow the LDAP-result pattern: their own table, a
                    // shadow foreign key back to the doctor, and a generated shadow key.
                    inv.ToTable("DoctorInvalidKimAddresses");
                    inv.WithOwner().HasForeignKey("DoctorNormalizedHash");
                    inv.Property<int>("InvalidKimAddressId").ValueGeneratedOnAdd();
                    inv.HasKey("InvalidKimAddressId");
                });

            // ── CSV imports: soft delete + last-update audit ─────────────────
            CsvImportConfiguration.ConfigureCsvImport(modelBuilder);
        }
    }
}
