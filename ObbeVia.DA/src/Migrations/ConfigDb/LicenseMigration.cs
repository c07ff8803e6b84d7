/*
 * Builds the initial configuration schema on SQLite when EF Core applies this migration. It
 * creates seven tables, and two of them, DocumentSettings and MailingSettings, each point at
 * SettingsSet through a foreign key with a unique index. Up creates SettingsSet before the two
 * tables that reference it, and Down drops those two before SettingsSet, so a foreign key never
 * points at a table that is missing. Column types follow SQLite storage classes: bool and int
 * become INTEGER, DateTime and DateOnly become TEXT, and byte arrays become BLOB.
 * ListPdfUpgradeMigration later adds a column to DocumentSettings by its table name, so the names
 * set here are relied on.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.ConfigDb
{
    /// <summary>
    /// Legt die Konfigurationsdatenbank an (Einstellungen, Lizenzen, Vorlagen, Mailinhalte, Telemetrie).
    /// </summary>
    [DbContext(typeof(ConfigDbContext))]
    [Migration("20260311151144_LicenseMigration")]
    public class LicenseMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The key is the document-type number itself, so the table holds at most one template
            // blob per type. Inserting a second row for the same type fails on the primary key
            // instead of adding a variant.
            migrationBuilder.CreateTable(
                name: "DocumentTemplateSet",
                columns: table => new
                {
                    DocumentType = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Template = table.Column<byte[]>(type: "BLOB", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DocumentTemplateSet", x => x.DocumentType);
                });

            // The Sqlite:Autoincrement annotation makes SQLite hand out LicenseId values that are
            // not reused after rows are deleted. OnlineLicenseId is a separate plain column with
            // no constraint tying it to LicenseId. ValidTo is the only nullable column here.
            migrationBuilder.CreateTable(
                name: "LicenseSet",
                columns: table => new
                {
                    LicenseId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Demoversion = table.Column<bool>(type: "INTEGER", nullable: false),
                    Hash = table.Column<string>(type: "TEXT", nullable: false),
                    LastOnlineCheck = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Locked = table.Column<bool>(type: "INTEGER", nullable: false),
                    Module = table.Column<string>(type: "TEXT", nullable: false),
                    OnlineLicenseId = table.Column<int>(type: "INTEGER", nullable: false),
                    ValidFrom = table.Column<DateOnly>(type: "TEXT", nullable: false),
                    ValidTo = table.Column<DateOnly>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Only LicenseId is unique. Nothing in the schema stops two rows from holding
                    // the same Hash or Module.
                    table.PrimaryKey("PK_LicenseSet", x => x.LicenseId);
                });

            // Rows are keyed by a caller-supplied text ContentId. The binary content and its MIME
            // type are stored side by side, so readers get both from one row.
            migrationBuilder.CreateTable(
                name: "MailContentSet",
                columns: table => new
                {
                    ContentId = table.Column<string>(type: "TEXT", nullable: false),
                    Content = table.Column<byte[]>(type: "BLOB", nullable: false),
                    ContentMimeType = table.Column<string>(type: "TEXT", nullable: false),
                    ContentType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // ContentId is a text primary key, so two rows whose ids differ only in letter
                    // case are different keys under SQLite's default binary comparison.
                    table.PrimaryKey("PK_MailContentSet", x => x.ContentId);
                });

            // Column names in Prefix_Property form are how EF Core stores owned types inside their
            // owner's table. DatabaseSettings, ImapSettings, LicenseSettings and SmtpSettings
            // therefore live as columns of each settings row rather than as tables of their own.
            // Every column except LicenseSettings_ValidUntil is NOT NULL, so inserts must supply a
            // value for each one.
            migrationBuilder.CreateTable(
                name: "SettingsSet",
                columns: table => new
                {
                    SettingsId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DatabaseSettings_ArchiveDays = table.Column<int>(type: "INTEGER", nullable: false),
                    DatabaseSettings_LocalhostOnly = table.Column<bool>(type: "INTEGER", nullable: false),
                    DatabaseSettings_PracticeMailAddress = table.Column<string>(type: "TEXT", nullable: false),
                    DatabaseSettings_RetentionDays = table.Column<int>(type: "INTEGER", nullable: false),
                    DatabaseSettings_ScreeningSystem = table.Column<string>(type: "TEXT", nullable: false),
                    DatabaseSettings_SendTelemetry = table.Column<bool>(type: "INTEGER", nullable: false),
                    DatabaseSettings_UserId = table.Column<string>(type: "TEXT", nullable: false),
                    ImapSettings_ArchiveFolder = table.Column<string>(type: "TEXT", nullable: false),
                    ImapSettings_Host = table.Column<string>(type: "TEXT", nullable: false),
                    ImapSettings_Password = table.Column<string>(type: "TEXT", nullable: false),
                    ImapSettings_Port = table.Column<int>(type: "INTEGER", nullable: false),
                    ImapSettings_SentFolder = table.Column<string>(type: "TEXT", nullable: false),
                    ImapSettings_UseSsl = table.Column<bool>(type: "INTEGER", nullable: false),
                    ImapSettings_Username = table.Column<string>(type: "TEXT", nullable: false),
                    LicenseSettings_Email = table.Column<string>(type: "TEXT", nullable: false),
                    LicenseSettings_ValidUntil = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    SmtpSettings_FromAddress = table.Column<string>(type: "TEXT", nullable: false),
                    SmtpSettings_Host = table.Column<string>(type: "TEXT", nullable: false),
                    SmtpSettings_Password = table.Column<string>(type: "TEXT", nullable: false),
                    SmtpSettings_Port = table.Column<int>(type: "INTEGER", nullable: false),
                    SmtpSettings_UseImapLogin = table.Column<bool>(type: "INTEGER", nullable: false),
                    SmtpSettings_UseSsl = table.Column<bool>(type: "INTEGER", nullable: false),
                    SmtpSettings_Username = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // SettingsId is the principal key that DocumentSettings and MailingSettings
                    // reference further down. This table must already exist before they are
                    // created.
                    table.PrimaryKey("PK_SettingsSet", x => x.SettingsId);
                });

            // The constraints block is empty, so this table has no primary key. Identical
            // telemetry rows can be stored side by side, and no column identifies a single row.
            migrationBuilder.CreateTable(
                name: "TelemetrySet",
                columns: table => new
                {
                    Data = table.Column<string>(type: "TEXT", nullable: false),
                    LogDateTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ServerVersion = table.Column<string>(type: "TEXT", nullable: false),
                    System = table.Column<string>(type: "TEXT", nullable: false),
                    UserId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                });

            // The SettingsId column ties each document-settings row to one settings row.
            // SettingsType sits alongside it with no constraint of its own. OutputType is the only
            // nullable column.
            migrationBuilder.CreateTable(
                name: "DocumentSettings",
                columns: table => new
                {
                    DocumentSettingsId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SettingsId = table.Column<int>(type: "INTEGER", nullable: false),
                    OutputFolder = table.Column<string>(type: "TEXT", nullable: false),
                    OutputType = table.Column<int>(type: "INTEGER", nullable: true),
                    SettingsType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DocumentSettings", x => x.DocumentSettingsId);
                    // Cascade means that deleting a SettingsSet row also deletes its
                    // DocumentSettings row, so no dependent row is left without its parent.
                    table.ForeignKey(
                        name: "FK_DocumentSettings_SettingsSet_SettingsId",
                        column: x => x.SettingsId,
                        principalTable: "SettingsSet",
                        principalColumn: "SettingsId",
                        onDelete: ReferentialAction.Cascade);
                });

            // This follows the same pattern as DocumentSettings: a foreign key to SettingsSet with
            // cascade delete. Its unique index is created below.
            migrationBuilder.CreateTable(
                name: "MailingSettings",
                columns: table => new
                {
                    MailingSettingsId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SettingsId = table.Column<int>(type: "INTEGER", nullable: false),
                    AttachPDF = table.Column<bool>(type: "INTEGER", nullable: false),
                    Body = table.Column<string>(type: "TEXT", nullable: false),
                    FromName = table.Column<string>(type: "TEXT", nullable: false),
                    PDFPassword = table.Column<string>(type: "TEXT", nullable: false),
                    PDFStationary = table.Column<string>(type: "TEXT", nullable: false),
                    ProtectPDF = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReplyToAddress = table.Column<string>(type: "TEXT", nullable: false),
                    SettingsType = table.Column<int>(type: "INTEGER", nullable: false),
                    Subject = table.Column<string>(type: "TEXT", nullable: false),
                    TestAddress = table.Column<string>(type: "TEXT", nullable: false),
                    TestMode = table.Column<bool>(type: "INTEGER", nullable: false),
                    TextOnly = table.Column<bool>(type: "INTEGER", nullable: false),
                    ToFieldFilter = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MailingSettings", x => x.MailingSettingsId);
                    // With cascade delete, removing a settings row also removes its mailing
                    // settings along with the stored PDFPassword and body text.
                    table.ForeignKey(
                        name: "FK_MailingSettings_SettingsSet_SettingsId",
                        column: x => x.SettingsId,
                        principalTable: "SettingsSet",
                        principalColumn: "SettingsId",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique index turns the foreign key into a one-to-one link. A second
            // DocumentSettings row for the same SettingsId is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_DocumentSettings_SettingsId",
                table: "DocumentSettings",
                column: "SettingsId",
                unique: true);

            // This is the same one-to-one rule for MailingSettings: at most one row per
            // SettingsId.
            migrationBuilder.CreateIndex(
                name: "IX_MailingSettings_SettingsId",
                table: "MailingSettings",
                column: "SettingsId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops the two dependent tables first because their foreign keys reference
            // SettingsSet.
            migrationBuilder.DropTable(
                name: "DocumentSettings");

            migrationBuilder.DropTable(
                name: "MailingSettings");

            // The three tables dropped next have no foreign keys, so their order among themselves
            // does not matter.
            migrationBuilder.DropTable(
                name: "DocumentTemplateSet");

            migrationBuilder.DropTable(
                name: "LicenseSet");

            migrationBuilder.DropTable(
                name: "MailContentSet");

            migrationBuilder.DropTable(
                name: "TelemetrySet");

            // SettingsSet goes last, once nothing references it any longer.
            migrationBuilder.DropTable(
                name: "SettingsSet");
        }
    }
}
