/*
 * Maps import records, exams, send logs and contact data onto a SQLite file, and flags changed
 * import records before anything is written. Each of the four SaveChanges overloads calls
 * MarkUpdatedCsvImports and then the base save, so the flag lands on the same tracked entities
 * that are saved. OnModelCreating stores both exam subtypes in one table, told apart by a string
 * column, links exams to their import and send logs to their exam, and passes the import's owned
 * statistics to the shared configuration helper.
 */
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Healthy;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.DA
{
    public class AbnormalDataDbContext : DbContext
    {
        public DbSet<CsvImport> CsvImportSet { get; set; }
        public DbSet<BaseExam> ExamSet { get; set; }
        public DbSet<SendLog> SendLogSet { get; set; }
        public DbSet<ContactData> ContactDataSet { get; set; }

        /// <summary>
        /// Static and settable, so any context configured after a change uses the new file;
        /// ConnectionString rebuilds its string from this on every read.
        /// </summary>
        public static string DatabasePath = @"C:\ProgramData\ObbeVia\ObbeVia.abnormal.db";
        public string ConnectionString => "Data Source=" + DatabasePath + ";Cache=Shared";

        public AbnormalDataDbContext() : base() { }

        public AbnormalDataDbContext(DbContextOptions<AbnormalDataDbContext> options) : base(options) { }

        protected override void OnConfiguring(DbContextOptionsBuilder builder)
        {
            // Options passed through the second constructor take precedence; the default SQLite
            // connection is used only when nothing has configured the builder, for example with
            // the parameterless constructor.
            if (!builder.IsConfigured)
            {
                builder.UseSqlite(new SqliteConnection(ConnectionString));
            }
        }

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

        private void MarkUpdatedCsvImports()
        {
            CsvImportConfiguration.MarkUpdatedCsvImports(ChangeTracker);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // ========================================================
            // Table-per-hierarchy mapping for BaseExam → QuadeNoExam / MammaSoftExam
            // with explicit discriminator "SoftwareSystem".
            // ========================================================

            modelBuilder.Entity<BaseExam>()
                .UseTphMappingStrategy()
                .HasDiscriminator<string>("SoftwareSystem")
                .HasValue<MammaSoftExam>("MammaSoft")
                .HasValue<QuadeNoExam>("QuadeNo");

            // WithMany has no argument, so an import exposes no exam collection here, and Restrict
            // makes deleting an import fail while exams still reference it rather than cascading.
            modelBuilder.Entity<BaseExam>()
                .HasOne(e => e.CsvImport)
                .WithMany()
                .HasForeignKey(e => e.CsvImportID)
                .OnDelete(DeleteBehavior.Restrict);

            // Every send log must reference an exam, and that exam lists its logs in SendLogs; as
            // above, deleting an exam that still has logs fails.
            modelBuilder.Entity<SendLog>()
                .HasOne(s => s.Exam)
                .WithMany(e => e.SendLogs)
                .HasForeignKey(s => s.ExamID)
                .IsRequired()
                .OnDelete(DeleteBehavior.Restrict);

            // These members and the ignored ones below get no columns, so anything they hold lives
            // only in memory and is empty when a log is read back.
            modelBuilder.Entity<SendLog>().Ignore(s => s.Doctor);
            modelBuilder.Entity<SendLog>().Ignore(s => s.DoctorNormalizedHash);
            modelBuilder.Entity<SendLog>().Ignore(s => s.CsvImport);
            modelBuilder.Entity<SendLog>().Ignore(s => s.CsvImportID);
            modelBuilder.Entity<SendLog>().Ignore(s => s.SentMailCount);
            modelBuilder.Entity<SendLog>().Ignore(s => s.FailedMailCount);
            modelBuilder.Entity<SendLog>().Ignore(s => s.SentExamCount);
            modelBuilder.Entity<SendLog>().Ignore(s => s.FailedExamCount);

            modelBuilder.Entity<CsvImport>().Ignore(c => c.doctorsGrouped);
            CsvImportConfiguration.ConfigureCsvImport(modelBuilder);
        }
    }
}
