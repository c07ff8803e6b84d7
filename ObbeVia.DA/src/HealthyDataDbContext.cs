/*
 * Stores imports, exams, send logs, contact data and mail forward logs in a local SQLite file
 * through Entity Framework Core. The connection is built from the static DatabasePath unless
 * options were passed in. Every SaveChanges and SaveChangesAsync overload first hands the change
 * tracker to CsvImportConfiguration and only then writes. The model maps both exam types to one
 * table, cascades deletes from import to exam to send log, and leaves several SendLog and
 * CsvImport properties unmapped.
 */
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Healthy;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.DA;

public class HealthyDataDbContext : DbContext
{
    /// <summary>
    /// Static and writable, so every instance shares it, and ConnectionString reads it each time it
    /// is used; a change only affects contexts configured afterwards.
    /// </summary>
    public static string DatabasePath = "C:\\ProgramData\\ObbeVia\\ObbeVia.healthy.db";

    public DbSet<CsvImport> CsvImportSet { get; set; }
    public DbSet<BaseExam> ExamSet { get; set; }
    public DbSet<SendLog> SendLogSet { get; set; }
    public DbSet<ContactData> ContactDataSet { get; set; }
    public DbSet<MailForwardLog> MailForwardLogSet { get; set; }

    /// <summary>
    /// Cache=Shared lets connections in the same process share one SQLite cache.
    /// </summary>
    public string ConnectionString => $"Data Source={DatabasePath};Cache=Shared";

    public HealthyDataDbContext() : base()
    {
    }

    /// <summary>
    /// When these options already configure a provider, OnConfiguring sees IsConfigured and skips
    /// its own SQLite setup.
    /// </summary>
    public HealthyDataDbContext(DbContextOptions<HealthyDataDbContext> options) : base(options)
    {
    }

    /// <summary>
    /// Renames the old file only if the new one does not exist yet, so an existing healthy database
    /// is never overwritten and repeated calls do nothing.
    /// </summary>
    public static void MigrateDatabaseFile(string databaseFolder)
    {
        var oldPath = Path.Combine(databaseFolder, "ObbeVia.data.db");
        var newPath = Path.Combine(databaseFolder, "ObbeVia.healthy.db");

        if (File.Exists(oldPath) && !File.Exists(newPath)) File.Move(oldPath, newPath);
    }

    protected override void OnConfiguring(DbContextOptionsBuilder builder)
    {
        if (!builder.IsConfigured)
        {
            // Passes a connection object rather than the string, so the context gets that
            // connection instead of building one from text.
            builder.UseSqlite(new Microsoft.Data.Sqlite.SqliteConnection(ConnectionString));
        }
    }

    /// <summary>
    /// Each SaveChanges overload marks imports before calling base, so anything the marking changes
    /// is written in the same save.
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

    public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        MarkUpdatedCsvImports();
        return base.SaveChangesAsync(cancellationToken);
    }

    public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess,
        CancellationToken cancellationToken = default)
    {
        MarkUpdatedCsvImports();
        return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
    }

    /// <summary>
    /// Passes the tracked entries to CsvImportConfiguration, which decides how changed imports are
    /// marked.
    /// </summary>
    private void MarkUpdatedCsvImports()
    {
        CsvImportConfiguration.MarkUpdatedCsvImports(ChangeTracker);
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // TPH Vererbung mit Discriminator-Spalte "SoftwareSystem"
        modelBuilder.Entity<BaseExam>()
            .UseTphMappingStrategy()
            .HasDiscriminator<string>("SoftwareSystem")
            .HasValue<MammaSoftExam>("MammaSoft")
            .HasValue<QuadeNoExam>("QuadeNo");

        // Foreign Key von Exam zu CsvImport
        modelBuilder.Entity<BaseExam>()
            .HasOne(e => e.CsvImport)
            .WithMany()
            .HasForeignKey(e => e.CsvImportID)
            .OnDelete(DeleteBehavior.Cascade);

        // SendLog: FK/Konfiguration zu Exam
        modelBuilder.Entity<SendLog>()
            .HasOne(s => s.Exam)
            .WithMany(e => e.SendLogs)
            .HasForeignKey(s => s.ExamID)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // SendLog: Dummy-Properties ignorieren (werden nicht in DB gespeichert)
        modelBuilder.Entity<SendLog>()
            .Ignore(s => s.Doctor);
        // Ignored properties get no column, so their values exist only in memory and are lost when
        // a SendLog is reloaded.
        modelBuilder.Entity<SendLog>()
            .Ignore(s => s.DoctorNormalizedHash);
        modelBuilder.Entity<SendLog>()
            .Ignore(s => s.AliasNormalizedHash);
        modelBuilder.Entity<SendLog>()
            .Ignore(s => s.MailSendingMode);
        modelBuilder.Entity<SendLog>()
            .Ignore(s => s.CsvImport);
        modelBuilder.Entity<SendLog>()
            .Ignore(s => s.CsvImportID);
        modelBuilder.Entity<SendLog>()
            .Ignore(s => s.SentMailCount);
        modelBuilder.Entity<SendLog>()
            .Ignore(s => s.FailedMailCount);
        modelBuilder.Entity<SendLog>()
            .Ignore(s => s.SentExamCount);
        modelBuilder.Entity<SendLog>()
            .Ignore(s => s.FailedExamCount);

        // CsvImport: doctorsGrouped ist transient (nicht in DB gespeichert)
        modelBuilder.Entity<CsvImport>()
            .Ignore(c => c.doctorsGrouped);

        // Runs last, after the Ignore of doctorsGrouped above, and adds the rest of the CsvImport
        // mapping.
        CsvImportConfiguration.ConfigureCsvImport(modelBuilder);
    }
}
