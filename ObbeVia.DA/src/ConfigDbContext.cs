/*
 * Holds configuration data such as settings, document templates, mail content, telemetry,
 * licenses, CSV adjustment sets with their steps, and program state in its own SQLite file,
 * configured the same way as the abnormal-data context. OnModelCreating gives document templates a
 * two-part key, hangs four kinds of settings rows off one Settings row with at most one row per
 * type for each kind, and chains adjustment steps to their set. Every relationship here uses
 * Restrict, so deleting a parent that still has children fails instead of cascading.
 */
using ObbeVia.BO;
using ObbeVia.BO.Common;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.DA
{
    public class ConfigDbContext : DbContext
    {
        public DbSet<Settings> SettingsSet { get; set; }
        public DbSet<DocumentTemplate> DocumentTemplateSet { get; set; }
        public DbSet<MailContent> MailContentSet { get; set; }
        public DbSet<Telemetry> TelemetrySet { get; set; }
        public DbSet<License> LicenseSet { get; set; }
        public DbSet<CsvAdjustmentSet> CsvAdjustmentSetSet { get; set; }
        public DbSet<CsvAdjustmentStep> CsvAdjustmentStepSet { get; set; }
        public DbSet<ProgramStateEntry> ProgramStateSet { get; set; }

        /// <summary>
        /// Static and shared by all instances; reassigning it before a context is configured points
        /// that context at a different file, because ConnectionString reads it each time.
        /// </summary>
        public static string DatabasePath = @"C:\ProgramData\ObbeVia\ObbeVia.config.db";
        public string ConnectionString => "Data Source=" + DatabasePath + ";Cache=Shared";


        public ConfigDbContext() : base() { }

        public ConfigDbContext(DbContextOptions<ConfigDbContext> options) : base(options) { }

        /// <summary>
        /// Options passed through the constructor take precedence; otherwise the default SQLite
        /// connection built from DatabasePath is used.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder builder)
        {
            if (!builder.IsConfigured)
            {
                builder.UseSqlite(new SqliteConnection(ConnectionString));
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The pair forms the key, so one document type can hold several templates that differ
            // only by name, and the same type and name pair cannot appear twice.
            modelBuilder.Entity<DocumentTemplate>()
                .HasKey(dt => new { dt.DocumentType, dt.DocumentName });
            // When an inserted template leaves DocumentName at its CLR default, the database
            // default "default" is stored instead.
            modelBuilder.Entity<DocumentTemplate>()
                .Property(dt => dt.DocumentName)
                .HasDefaultValue("default");

            modelBuilder.Entity<ImapSettings>()
                .HasOne(s => s.Settings)
                .WithMany(s => s.ImapSettingsList)
                .HasForeignKey(s => s.SettingsId)
                .OnDelete(DeleteBehavior.Restrict);
            // The unique pair means one Settings row can hold at most one IMAP row per
            // SettingsType value, and a second row with the same type fails on save. The SMTP,
            // mailing and document settings below follow the same rule.
            modelBuilder.Entity<ImapSettings>()
                .HasIndex(s => new { s.SettingsId, s.SettingsType }).IsUnique();

            modelBuilder.Entity<SmtpSettings>()
                .HasOne(s => s.Settings)
                .WithMany(s => s.SmtpSettingsList)
                .HasForeignKey(s => s.SettingsId)
                .OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<SmtpSettings>()
                .HasIndex(s => new { s.SettingsId, s.SettingsType }).IsUnique();

            modelBuilder.Entity<MailingSettings>()
                .HasOne(d => d.Settings)
                .WithMany(s => s.MailingSettingsList)
                .HasForeignKey(d => d.SettingsId)
                .OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<MailingSettings>()
                .HasIndex(s => new { s.SettingsId, s.SettingsType })
                .IsUnique();

            modelBuilder.Entity<DocumentSettings>()
                .HasOne(d => d.Settings)
                .WithMany(s => s.DocumentSettingsList)
                .HasForeignKey(d => d.SettingsId)
                .OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<DocumentSettings>()
                .HasIndex(d => new { d.SettingsId, d.SettingsType })
                .IsUnique();

            // A certificate exception has two foreign keys, one to SMTP settings and one to IMAP
            // settings, each set up as its own relationship.
            modelBuilder.Entity<ServerCertificateException>()
                .HasOne(e => e.SmtpSettings)
                .WithMany(s => s.CertificateExceptions)
                .HasForeignKey(e => e.SmtpSettingsId)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<ServerCertificateException>()
                .HasOne(e => e.ImapSettings)
                .WithMany(i => i.CertificateExceptions)
                .HasForeignKey(e => e.ImapSettingsId)
                .OnDelete(DeleteBehavior.Restrict);

            // A set reaches its steps through Steps, and each step points back to its set through
            // CsvAdjustmentSetId.
            modelBuilder.Entity<CsvAdjustmentStep>(entity =>
            {
                entity.HasOne(s => s.Set)
                    .WithMany(x => x.Steps)
                    .HasForeignKey(s => s.CsvAdjustmentSetId)
                    .OnDelete(DeleteBehavior.Restrict);
            });
        }
    }
}
