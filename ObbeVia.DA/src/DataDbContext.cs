using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Healthy;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.DA;

public class DataDbContext : DbContext {
    /// <summary>
    /// The path of the database file.  Must be configured before the context is created.
    /// </summary>
    public static string DatabasePath = @"C:\ProgramData\ObbeVia\ObbeVia.data.db";

    /// <summary>
    /// DBSet for CSV import rows
    /// </summary>
    public DbSet<CsvImport> CsvImportSet { get; set; } = null!;

    /// <summary>
    /// DBSet for dorrotra-exam rows
    /// </summary>
    public DbSet<BaseExam> ExamSet { get; set; } = null!;

    /// <summary>
    /// DBSet for send log rows
    /// </summary>
    public DbSet<SendLog> SendLogSet { get; set; } = null!;
    
    /// <summary>
    /// DBSet for contact data
    /// </summary>
    public DbSet<ContactData> ContactDataSet { get; set; } = null!;

    /// <summary>Default constructor; the SQLite database at DatabasePath is used</summary>
    public DataDbContext() {
    }

    /// <summary>Constructor that accepts pre-configured options</summary>
    public DataDbContext(DbContextOptions<DataDbContext> options) : base(options) {
    }

    protected override void OnConfiguring(DbContextOptionsBuilder builder)
    {
      // Options passed to the constructor take precedence; the SQLite file is used only when
      // nothing was configured there.
      if (!builder.IsConfigured)
      {
        builder.UseSqlite(new Microsoft.Data.Sqlite.SqliteConnection(ConnectionString));
      }
    }

    /// <summary>
    /// Read each time a connection is opened, so a later change to DatabasePath affects only
    /// contexts created afterwards.
    /// </summary>
    public string ConnectionString => $"Data Source={DatabasePath};Cache=Shared";

    public override int SaveChanges()
    {
      // Runs before the base save so the flag change is written in the same save as the edit that
      // caused it.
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

    /// <summary>
    /// Automatically flag imports as updated, if an item is changed. But not if the update-flag is changed itself.
    /// </summary>
    private void MarkUpdatedCsvImports()
    {
      // Only CsvImport rows already in Modified state are checked; newly added or deleted imports
      // are left as they are.
      foreach (var entry in ChangeTracker.Entries<CsvImport>().Where(e => e.State == EntityState.Modified))
      {
        // Only a change to some property other than "updated" sets the flag, so writing the flag
        // back to false by itself is saved without being overridden.
        if (entry.Properties.Any(p => p.IsModified && p.Metadata.Name != "updated"))
        {
          // Addresses the flag by its property name, so the name here must match the mapped
          // property on CsvImport.
          entry.Property("updated").CurrentValue = true;
        }
      }
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
      // separate subclasses of exams into separate SQL columns. A discriminator column is used to determine the object type
      modelBuilder.Entity<BaseExam>().UseTphMappingStrategy()
        .HasDiscriminator<string>("SoftwareSystem")
        .HasValue<MammaSoftExam>("MammaSoft") //Name has to be consistent with tableColumns
        .HasValue<QuadeNoExam>("QuadeNo");

      // Deleting an import also deletes its exams, and through the SendLog relationship their send
      // logs.
      modelBuilder.Entity<BaseExam>()
        .HasOne(e => e.CsvImport)
        .WithMany() // if we ever need a collection of exams from csvImport, it can be implemented here
        .HasForeignKey(e => e.CsvImportID)
        .OnDelete(DeleteBehavior.Cascade);

      modelBuilder.Entity<SendLog>()
        .HasOne(s => s.Exam)
        .WithMany(e => e.SendLogs)
        .HasForeignKey(s => s.ExamID)
        .OnDelete(DeleteBehavior.Cascade);
    }
}
