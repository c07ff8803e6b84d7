/*
 * Moves the IMAP and SMTP connection settings out of SettingsSet columns into their own tables. It
 * also adds new configuration columns and lets several settings rows share one SettingsId, told
 * apart by SettingsType. Up creates the new tables, copies each SettingsSet row into them, and
 * only then drops the old columns, so the copied values survive. Down reverses this in mirror
 * order: it re-adds the old columns, copies back the rows whose SettingsType is 0, and then drops
 * the tables. BuildTargetModel records the model state after Up, which EF Core compares against
 * when it scaffolds the next migration.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ObbeVia.DA;

#nullable disable

namespace ObbeVia.DA.Migrations.ConfigDb
{
    /// <summary>
    /// The DbContext attribute ties this migration to ConfigDbContext, and the Migration attribute
    /// supplies the ID that EF Core sorts by and stores in its history table once Up has run. Up
    /// and Down run inside one migration step, so each later step in them relies on the schema left
    /// by the steps before it.
    /// </summary>
    [DbContext(typeof(ConfigDbContext))]
    [Migration("20260420100424_DoctorsMigration")]
    public class DoctorsMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // These single-column unique indexes allow only one MailingSettings or
            // DocumentSettings row per SettingsId. They must go before more than one row per
            // SettingsId can exist; composite unique indexes on (SettingsId, SettingsType) replace
            // them at the end of Up.
            migrationBuilder.DropIndex("IX_MailingSettings_SettingsId", "MailingSettings");
            migrationBuilder.DropIndex("IX_DocumentSettings_SettingsId", "DocumentSettings");

            // The new column is nullable and has no default, so every existing MailingSettings row
            // gets NULL here; the model maps it to int?, which matches.
            migrationBuilder.AddColumn<int>(
                name: "MailSendingMode",
                table: "MailingSettings",
                type: "INTEGER",
                nullable: true);

            // Each ImapSettings row belongs to one SettingsSet row through SettingsId, and
            // SettingsType tells apart several rows under the same SettingsId. CheckOnStart
            // defaults to true at the database level, so inserts that leave it out still get a
            // value.
            migrationBuilder.CreateTable(
                name: "ImapSettings",
                columns: table => new
                {
                    ImapSettingsId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SettingsId = table.Column<int>(type: "INTEGER", nullable: false),
                    SettingsType = table.Column<int>(type: "INTEGER", nullable: false),
                    Host = table.Column<string>(type: "TEXT", nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    UseSsl = table.Column<bool>(type: "INTEGER", nullable: false),
                    CheckOnStart = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: true),
                    Username = table.Column<string>(type: "TEXT", nullable: false),
                    Password = table.Column<string>(type: "TEXT", nullable: false),
                    SentFolder = table.Column<string>(type: "TEXT", nullable: false),
                    ArchiveFolder = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImapSettings", x => x.ImapSettingsId);
                    // With cascade delete, removing a SettingsSet row also removes its
                    // ImapSettings rows, so no row is left pointing at a missing SettingsId.
                    table.ForeignKey(
                        name: "FK_ImapSettings_SettingsSet_SettingsId",
                        column: x => x.SettingsId,
                        principalTable: "SettingsSet",
                        principalColumn: "SettingsId",
                        onDelete: ReferentialAction.Cascade);
                });

            // SmtpSettings has the same layout and the same relationship to SettingsSet as
            // ImapSettings. RateLimitPerHour has a database default of 0, which the copy statement
            // below relies on because it does not list that column.
            migrationBuilder.CreateTable(
                name: "SmtpSettings",
                columns: table => new
                {
                    SmtpSettingsId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SettingsId = table.Column<int>(type: "INTEGER", nullable: false),
                    SettingsType = table.Column<int>(type: "INTEGER", nullable: false),
                    UseSmtpHealthySettings = table.Column<bool>(type: "INTEGER", nullable: false),
                    FromAddress = table.Column<string>(type: "TEXT", nullable: false),
                    Host = table.Column<string>(type: "TEXT", nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    UseSsl = table.Column<bool>(type: "INTEGER", nullable: false),
                    UseImapLogin = table.Column<bool>(type: "INTEGER", nullable: false),
                    Username = table.Column<string>(type: "TEXT", nullable: false),
                    Password = table.Column<string>(type: "TEXT", nullable: false),
                    RateLimitPerHour = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SmtpSettings", x => x.SmtpSettingsId);
                    // Cascade delete here matches the ImapSettings key, so deleting a settings row
                    // clears both mail tables together.
                    table.ForeignKey(
                        name: "FK_SmtpSettings_SettingsSet_SettingsId",
                        column: x => x.SettingsId,
                        principalTable: "SettingsSet",
                        principalColumn: "SettingsId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Migrate data into new tables before dropping old columns
            migrationBuilder.Sql(@"
                INSERT INTO ImapSettings (SettingsType, SettingsId, Host, Port, UseSsl, CheckOnStart, Username, Password, SentFolder, ArchiveFolder)
                SELECT 0, SettingsId,
                       COALESCE(ImapSettings_Host, ''),
                       COALESCE(ImapSettings_Port, 993),
                       COALESCE(ImapSettings_UseSsl, 1),
                       1,
                       COALESCE(ImapSettings_Username, ''),
                       COALESCE(ImapSettings_Password, ''),
                       COALESCE(ImapSettings_SentFolder, ''),
                       COALESCE(ImapSettings_ArchiveFolder, '')
                FROM SettingsSet;
            ");
            // Like the IMAP copy above, this inserts exactly one row per SettingsSet row, always
            // with SettingsType 0, so the unique indexes built at the end of Up cannot collide.
            // COALESCE fills gaps: a row whose SmtpSettings_Port is NULL gets 465, while a row
            // holding 587 keeps 587, and NULL strings become ''. UseSmtpHealthySettings is set to
            // 0 for every copied row, and RateLimitPerHour comes from the column default 0. If
            // SettingsSet is empty, both inserts add nothing.
            migrationBuilder.Sql(@"
                INSERT INTO SmtpSettings (SettingsType, SettingsId, UseSmtpHealthySettings, FromAddress, Host, Port, UseSsl, UseImapLogin, Username, Password)
                SELECT 0, SettingsId,
                       0,
                       COALESCE(SmtpSettings_FromAddress, ''),
                       COALESCE(SmtpSettings_Host, ''),
                       COALESCE(SmtpSettings_Port, 465),
                       COALESCE(SmtpSettings_UseSsl, 1),
                       COALESCE(SmtpSettings_UseImapLogin, 1),
                       COALESCE(SmtpSettings_Username, ''),
                       COALESCE(SmtpSettings_Password, '')
                FROM SettingsSet;
            ");

            // These drops run only after both INSERT ... SELECT statements have read the old
            // columns; moving them earlier would lose every stored IMAP and SMTP value. After this
            // point, SettingsSet keeps no mail connection data of its own.
            migrationBuilder.DropColumn(name: "ImapSettings_ArchiveFolder", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "ImapSettings_Host", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "ImapSettings_Password", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "ImapSettings_Port", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "ImapSettings_UseSsl", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "ImapSettings_Username", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "ImapSettings_SentFolder", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "SmtpSettings_FromAddress", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "SmtpSettings_Host", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "SmtpSettings_Password", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "SmtpSettings_Port", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "SmtpSettings_UseSsl", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "SmtpSettings_UseImapLogin", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "SmtpSettings_Username", table: "SettingsSet");

            // The KimSettings_ prefix follows EF Core's naming for owned-type columns that share
            // the owner's table, which matches the KimSettings owned type in BuildTargetModel.
            // Each new column is NOT NULL with a default, so existing SettingsSet rows receive
            // that default. For example, every existing row gets 30 here.
            migrationBuilder.AddColumn<int>(
                name: "KimSettings_UpdateKimAfterDays",
                table: "SettingsSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 30);

            migrationBuilder.AddColumn<string>(
                name: "KimSettings_LdapServer",
                table: "SettingsSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // Existing rows get port 636, which together with the LdapUseSsl default of true below
            // gives a consistent starting configuration.
            migrationBuilder.AddColumn<int>(
                name: "KimSettings_LdapPort",
                table: "SettingsSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 636);

            migrationBuilder.AddColumn<string>(
                name: "KimSettings_LdapBaseDn",
                table: "SettingsSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "dc=data,dc=vzd");

            migrationBuilder.AddColumn<string>(
                name: "KimSettings_LdapUser",
                table: "SettingsSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "KimSettings_LdapPassword",
                table: "SettingsSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<bool>(
                name: "KimSettings_LdapUseSsl",
                table: "SettingsSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: true);

            // Existing rows get 30000 as their timeout value; the schema attaches no unit to this
            // integer.
            migrationBuilder.AddColumn<int>(
                name: "KimSettings_LdapTimeout",
                table: "SettingsSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 30000);

            // This flag starts as true for existing rows, and the two URL columns below are filled
            // with fixed default addresses, so no row holds an empty URL right after the upgrade.
            migrationBuilder.AddColumn<bool>(
                name: "KimSettings_KbvKollegenUse",
                table: "SettingsSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<string>(
                name: "KimSettings_KbvKollegenUrl",
                table: "SettingsSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "https://fhir-kollegensuche.kv-safenet.de/FHIR4/");

            migrationBuilder.AddColumn<string>(
                name: "KimSettings_KbvKollegenKimUrl",
                table: "SettingsSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "https://kollegensuche.kv-safenet.de/api/kim");

            // Both of these flags start as false for existing rows.
            migrationBuilder.AddColumn<bool>(
                name: "KimSettings_AcceptSameLanr",
                table: "SettingsSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "KimSettings_UseHealthyImports",
                table: "SettingsSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // This column maps to StartModule on the owned DatabaseSettings type. Existing rows
            // get 0.
            migrationBuilder.AddColumn<int>(
                name: "DatabaseSettings_StartModule",
                table: "SettingsSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // The column is added with '' only to satisfy NOT NULL for existing rows. The UPDATE
            // right after it overwrites that value.
            migrationBuilder.AddColumn<string>(
                name: "OutputFileName",
                table: "DocumentSettings",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // This sets every existing DocumentSettings row to the same literal template text,
            // braces included. Rows inserted later by the database without a value still get the
            // column default ''. Only the application model supplies anything else.
            migrationBuilder.Sql(@"
                UPDATE DocumentSettings SET OutputFileName = '{DatumISO}';
            ");

            // Both new integer columns start at 0 for every existing DocumentSettings row.
            migrationBuilder.AddColumn<int>(
                name: "OutputMode",
                table: "DocumentSettings",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "Sorting",
                table: "DocumentSettings",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // The old key, on DocumentType alone, has to be dropped before the key can be widened.
            // A table can have only one primary key, so the composite key below cannot be added
            // while this one exists.
            migrationBuilder.DropPrimaryKey(
                name: "PK_DocumentTemplateSet",
                table: "DocumentTemplateSet");

            // Every existing template row gets DocumentName 'default'. Because the old key made
            // DocumentType unique, each existing row then has a distinct (DocumentType, 'default')
            // pair. For example, types 1 and 2 become (1, 'default') and (2, 'default').
            migrationBuilder.AddColumn<string>(
                name: "DocumentName",
                table: "DocumentTemplateSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "default");

            migrationBuilder.Sql(@"
                -- This query is executed before adding the new primary key
                -- All existing DocumentTemplate records will have DocumentName = 'default'
            ");

            // From here on, one DocumentType can have several templates as long as their
            // DocumentName values differ. Inserting a second row with the same pair fails.
            migrationBuilder.AddPrimaryKey(
                name: "PK_DocumentTemplateSet",
                table: "DocumentTemplateSet",
                columns: new[] { "DocumentType", "DocumentName" });

            // These indexes are created last so that they check data that is already in place.
            // Each table may hold at most one row per SettingsId and SettingsType. A second row
            // with SettingsId 5 and SettingsType 0 is rejected, while SettingsId 5 with
            // SettingsType 1 is accepted.
            migrationBuilder.CreateIndex(
                name: "IX_MailingSettings_SettingsId_SettingsType",
                table: "MailingSettings",
                columns: new[] { "SettingsId", "SettingsType" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DocumentSettings_SettingsId_SettingsType",
                table: "DocumentSettings",
                columns: new[] { "SettingsId", "SettingsType" },
                unique: true);

            // The copied IMAP and SMTP rows all have SettingsType 0 and one row per SettingsId, so
            // building these unique indexes succeeds on migrated data.
            migrationBuilder.CreateIndex(
                name: "IX_ImapSettings_SettingsId_SettingsType",
                table: "ImapSettings",
                columns: new[] { "SettingsId", "SettingsType" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SmtpSettings_SettingsId_SettingsType",
                table: "SmtpSettings",
                columns: new[] { "SettingsId", "SettingsType" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The composite indexes come off first. The old single-column unique indexes are
            // recreated only at the very end of Down. If any SettingsId then has more than one
            // row, across SettingsType values, that recreation fails.
            migrationBuilder.DropIndex("IX_MailingSettings_SettingsId_SettingsType", "MailingSettings");
            migrationBuilder.DropIndex("IX_DocumentSettings_SettingsId_SettingsType", "DocumentSettings");

            // Dropping this column discards every MailSendingMode value, since the older schema
            // has nowhere to store it.
            migrationBuilder.DropColumn(name: "MailSendingMode", table: "MailingSettings");

            // These three DocumentSettings columns and their values are removed outright, with no
            // copy step.
            migrationBuilder.DropColumn(name: "OutputFileName", table: "DocumentSettings");
            migrationBuilder.DropColumn(name: "OutputMode", table: "DocumentSettings");
            migrationBuilder.DropColumn(name: "Sorting", table: "DocumentSettings");

            // The composite key must be removed before DocumentName can be dropped, because the
            // key depends on that column.
            migrationBuilder.DropPrimaryKey(
                name: "PK_DocumentTemplateSet",
                table: "DocumentTemplateSet");

            migrationBuilder.DropColumn(name: "DocumentName", table: "DocumentTemplateSet");

            // Restoring the key on DocumentType alone requires one row per DocumentType. If two
            // templates share a DocumentType under different names, adding this key fails and the
            // downgrade stops here.
            migrationBuilder.AddPrimaryKey(
                name: "PK_DocumentTemplateSet",
                table: "DocumentTemplateSet",
                column: "DocumentType");

            // All KimSettings values and the StartModule value are discarded; none of them is
            // copied anywhere before the drop.
            migrationBuilder.DropColumn(name: "KimSettings_UpdateKimAfterDays", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_LdapServer", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_LdapPort", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_LdapBaseDn", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_LdapUser", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_LdapPassword", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_LdapUseSsl", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_LdapTimeout", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_KbvKollegenUse", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_KbvKollegenUrl", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_KbvKollegenKimUrl", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_AcceptSameLanr", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "KimSettings_UseHealthyImports", table: "SettingsSet");
            migrationBuilder.DropColumn(name: "DatabaseSettings_StartModule", table: "SettingsSet");

            // The old columns come back as NOT NULL with defaults, so every SettingsSet row holds
            // a value even when no mail row exists to copy from. The defaults mirror the fallbacks
            // the Up copy used.
            migrationBuilder.AddColumn<string>(name: "ImapSettings_ArchiveFolder", table: "SettingsSet", type: "TEXT", nullable: false, defaultValue: "");
            migrationBuilder.AddColumn<string>(name: "ImapSettings_Host", table: "SettingsSet", type: "TEXT", nullable: false, defaultValue: "");
            migrationBuilder.AddColumn<string>(name: "ImapSettings_Password", table: "SettingsSet", type: "TEXT", nullable: false, defaultValue: "");
            // The default ports here, 993 for IMAP and 465 for SMTP below, are the same values
            // COALESCE used in Up, so a row without a matching mail row ends up as it would after
            // a round trip.
            migrationBuilder.AddColumn<int>(name: "ImapSettings_Port", table: "SettingsSet", type: "INTEGER", nullable: false, defaultValue: 993);
            migrationBuilder.AddColumn<bool>(name: "ImapSettings_UseSsl", table: "SettingsSet", type: "INTEGER", nullable: false, defaultValue: true);
            migrationBuilder.AddColumn<string>(name: "ImapSettings_Username", table: "SettingsSet", type: "TEXT", nullable: false, defaultValue: "");
            migrationBuilder.AddColumn<string>(name: "ImapSettings_SentFolder", table: "SettingsSet", type: "TEXT", nullable: false, defaultValue: "");
            migrationBuilder.AddColumn<string>(name: "SmtpSettings_FromAddress", table: "SettingsSet", type: "TEXT", nullable: false, defaultValue: "");
            migrationBuilder.AddColumn<string>(name: "SmtpSettings_Host", table: "SettingsSet", type: "TEXT", nullable: false, defaultValue: "");
            migrationBuilder.AddColumn<string>(name: "SmtpSettings_Password", table: "SettingsSet", type: "TEXT", nullable: false, defaultValue: "");
            migrationBuilder.AddColumn<int>(name: "SmtpSettings_Port", table: "SettingsSet", type: "INTEGER", nullable: false, defaultValue: 465);
            migrationBuilder.AddColumn<bool>(name: "SmtpSettings_UseSsl", table: "SettingsSet", type: "INTEGER", nullable: false, defaultValue: true);
            migrationBuilder.AddColumn<bool>(name: "SmtpSettings_UseImapLogin", table: "SettingsSet", type: "INTEGER", nullable: false, defaultValue: true);
            migrationBuilder.AddColumn<string>(name: "SmtpSettings_Username", table: "SettingsSet", type: "TEXT", nullable: false, defaultValue: "");

            // Each correlated subquery picks the mail row with the same SettingsId. The
            // unqualified SettingsType resolves to the mail table's column, since SettingsSet has
            // no column of that name. WHERE EXISTS skips rows without a type-0 match, so those
            // rows keep the defaults instead of being set to NULL, which the NOT NULL columns
            // would reject. The unique index guarantees at most one match, so each subquery
            // returns a single value. Rows with other SettingsType values are not copied back.
            migrationBuilder.Sql(@"
                UPDATE SettingsSet
                SET ImapSettings_Host         = (SELECT Host         FROM ImapSettings WHERE ImapSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    ImapSettings_Port         = (SELECT Port         FROM ImapSettings WHERE ImapSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    ImapSettings_UseSsl       = (SELECT UseSsl       FROM ImapSettings WHERE ImapSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    ImapSettings_Username     = (SELECT Username     FROM ImapSettings WHERE ImapSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    ImapSettings_Password     = (SELECT Password     FROM ImapSettings WHERE ImapSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    ImapSettings_SentFolder   = (SELECT SentFolder   FROM ImapSettings WHERE ImapSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    ImapSettings_ArchiveFolder= (SELECT ArchiveFolder FROM ImapSettings WHERE ImapSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0)
                WHERE EXISTS (SELECT 1 FROM ImapSettings WHERE ImapSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0);

                UPDATE SettingsSet
                SET SmtpSettings_FromAddress  = (SELECT FromAddress  FROM SmtpSettings WHERE SmtpSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    SmtpSettings_Host         = (SELECT Host         FROM SmtpSettings WHERE SmtpSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    SmtpSettings_Port         = (SELECT Port         FROM SmtpSettings WHERE SmtpSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    SmtpSettings_UseSsl       = (SELECT UseSsl       FROM SmtpSettings WHERE SmtpSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    SmtpSettings_UseImapLogin = (SELECT UseImapLogin FROM SmtpSettings WHERE SmtpSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    SmtpSettings_Username     = (SELECT Username     FROM SmtpSettings WHERE SmtpSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0),
                    SmtpSettings_Password     = (SELECT Password     FROM SmtpSettings WHERE SmtpSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0)
                WHERE EXISTS (SELECT 1 FROM SmtpSettings WHERE SmtpSettings.SettingsId = SettingsSet.SettingsId AND SettingsType = 0);
            ");

            // The tables are dropped only after the UPDATE has read them. Their indexes and
            // foreign keys go with them, and so does every row with a SettingsType other than 0.
            migrationBuilder.DropTable(name: "ImapSettings");
            migrationBuilder.DropTable(name: "SmtpSettings");

            // This restores the one-row-per-SettingsId rule that Up removed. It succeeds only if
            // each SettingsId has a single MailingSettings row at this point.
            migrationBuilder.CreateIndex(
                name: "IX_MailingSettings_SettingsId",
                table: "MailingSettings",
                column: "SettingsId",
                unique: true);

            // Same rule for DocumentSettings: creating this index fails if any SettingsId still
            // has more than one row.
            migrationBuilder.CreateIndex(
                name: "IX_DocumentSettings_SettingsId",
                table: "DocumentSettings",
                column: "SettingsId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // This describes the entire model as it stands after Up, not only the changes. EF Core
            // compares this snapshot with the current model when it builds the next migration, so
            // it must match the schema that Up produces.
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.3");

            // The index on (SettingsId, SettingsType) and the nullable OutputType here match the
            // table after Up. OutputFileName, OutputMode and Sorting are the columns Up added.
            modelBuilder.Entity("ObbeVia.BO.DocumentSettings", b =>
                {
                    b.Property<int>("DocumentSettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("OutputFileName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("OutputFolder")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("OutputMode")
                        .HasColumnType("INTEGER");

                    // OutputType is int?, so its column accepts NULL, unlike OutputMode above,
                    // which is a plain int.
                    b.Property<int?>("OutputType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsType")
                        .HasColumnType("INTEGER");

                    b.HasKey("DocumentSettingsId");

                    b.HasIndex("SettingsId", "SettingsType")
                        .IsUnique();

                    b.ToTable("DocumentSettings");
                });

            // The composite key and the 'default' value on DocumentName reflect the key change in
            // Up. No generated key property is declared here, so callers supply both DocumentType
            // and DocumentName.
            modelBuilder.Entity("ObbeVia.BO.DocumentTemplate", b =>
                {
                    b.Property<int>("DocumentType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DocumentName")
                        .HasColumnType("TEXT")
                        .HasDefaultValue("default");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    // Template is stored as a required byte array in a BLOB column.
                    b.Property<byte[]>("Template")
                        .IsRequired()
                        .HasColumnType("BLOB");

                    b.Property<DateTime>("UpdatedAt")
                        .HasColumnType("TEXT");

                    b.HasKey("DocumentType", "DocumentName");

                    b.ToTable("DocumentTemplateSet");
                });

            // This entity matches the ImapSettings table created in Up, including its unique
            // (SettingsId, SettingsType) index. The column default on CheckOnStart exists only in
            // the table definition and is not repeated here.
            modelBuilder.Entity("ObbeVia.BO.ImapSettings", b =>
                {
                    b.Property<int>("ImapSettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("ArchiveFolder")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("CheckOnStart")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Host")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SentFolder")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SettingsId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsType")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseSsl")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Username")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("ImapSettingsId");

                    b.HasIndex("SettingsId", "SettingsType")
                        .IsUnique();

                    b.ToTable("ImapSettings");
                });

            // The License entity is not changed by this migration. It is listed because the
            // snapshot always describes the full model, and DateOnly values are stored as TEXT.
            modelBuilder.Entity("ObbeVia.BO.License", b =>
                {
                    b.Property<int>("LicenseId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Demoversion")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Hash")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("LastOnlineCheck")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Locked")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Module")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("OnlineLicenseId")
                        .HasColumnType("INTEGER");

                    b.Property<DateOnly>("ValidFrom")
                        .HasColumnType("TEXT");

                    b.Property<DateOnly?>("ValidTo")
                        .HasColumnType("TEXT");

                    b.HasKey("LicenseId");

                    b.ToTable("LicenseSet");
                });

            // MailContent uses a string key, so callers supply ContentId; the key is not generated
            // by the database.
            modelBuilder.Entity("ObbeVia.BO.MailContent", b =>
                {
                    b.Property<string>("ContentId")
                        .HasColumnType("TEXT");

                    b.Property<byte[]>("Content")
                        .IsRequired()
                        .HasColumnType("BLOB");

                    b.Property<string>("ContentMimeType")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("ContentType")
                        .HasColumnType("INTEGER");

                    b.HasKey("ContentId");

                    b.ToTable("MailContentSet");
                });

            // MailSendingMode is declared as int?, matching the nullable column added in Up, while
            // the other flags here are plain bool stored as INTEGER.
            modelBuilder.Entity("ObbeVia.BO.MailingSettings", b =>
                {
                    b.Property<int>("MailingSettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AttachPDF")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Body")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("FromName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("MailSendingMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PDFPassword")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PDFStationary")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("ProtectPDF")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ReplyToAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SettingsId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Subject")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TestAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("TestMode")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("TextOnly")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ToFieldFilter")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("MailingSettingsId");

                    b.HasIndex("SettingsId", "SettingsType")
                        .IsUnique();

                    b.ToTable("MailingSettings");
                });

            // Settings itself declares only its key. The columns of SettingsSet come from the
            // three owned types configured further down.
            modelBuilder.Entity("ObbeVia.BO.Settings", b =>
                {
                    b.Property<int>("SettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.HasKey("SettingsId");

                    b.ToTable("SettingsSet");
                });

            // This entity matches the SmtpSettings table from Up. RateLimitPerHour is a plain int
            // here, while its default of 0 lives only in the table definition.
            modelBuilder.Entity("ObbeVia.BO.SmtpSettings", b =>
                {
                    b.Property<int>("SmtpSettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("FromAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Host")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RateLimitPerHour")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsType")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseImapLogin")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseSmtpHealthySettings")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseSsl")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Username")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("SmtpSettingsId");

                    b.HasIndex("SettingsId", "SettingsType")
                        .IsUnique();

                    b.ToTable("SmtpSettings");
                });

            // Telemetry maps to TelemetrySet and declares no key property in this snapshot.
            modelBuilder.Entity("ObbeVia.BO.Telemetry", b =>
                {
                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("LogDateTime")
                        .HasColumnType("TEXT");

                    b.Property<string>("ServerVersion")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("System")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.ToTable("TelemetrySet");
                });

            // The relationship blocks come after all the property blocks. Each child entity points
            // to one Settings row through SettingsId, with cascade delete, as in the foreign keys
            // Up created.
            modelBuilder.Entity("ObbeVia.BO.DocumentSettings", b =>
                {
                    b.HasOne("ObbeVia.BO.Settings", "Settings")
                        .WithMany("DocumentSettingsList")
                        .HasForeignKey("SettingsId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Settings");
                });

            // ImapSettingsList on Settings is the collection side of this relationship, and it
            // uses the same cascade rule as the table's foreign key.
            modelBuilder.Entity("ObbeVia.BO.ImapSettings", b =>
                {
                    b.HasOne("ObbeVia.BO.Settings", "Settings")
                        .WithMany("ImapSettingsList")
                        .HasForeignKey("SettingsId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Settings");
                });

            modelBuilder.Entity("ObbeVia.BO.MailingSettings", b =>
                {
                    b.HasOne("ObbeVia.BO.Settings", "Settings")
                        .WithMany("MailingSettingsList")
                        .HasForeignKey("SettingsId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Settings");
                });

            // The three owned types share SettingsSet with their owner and use SettingsId as both
            // key and owner link. Their columns carry the owned-type prefix, which is why Up adds
            // KimSettings_ and DatabaseSettings_ columns directly to SettingsSet.
            modelBuilder.Entity("ObbeVia.BO.Settings", b =>
                {
                    b.OwnsOne("ObbeVia.BO.DatabaseSettings", "DatabaseSettings", b1 =>
                        {
                            b1.Property<int>("SettingsId")
                                .HasColumnType("INTEGER");

                            b1.Property<int>("ArchiveDays")
                                .HasColumnType("INTEGER");

                            b1.Property<bool>("LocalhostOnly")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("PracticeMailAddress")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("RetentionDays")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("ScreeningSystem")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<bool>("SendTelemetry")
                                .HasColumnType("INTEGER");

                            // StartModule is the DatabaseSettings_StartModule column that Up added
                            // with default 0.
                            b1.Property<int>("StartModule")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UserId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.HasKey("SettingsId");

                            b1.ToTable("SettingsSet");

                            b1.WithOwner()
                                .HasForeignKey("SettingsId");
                        });

                    // Each property here corresponds to one KimSettings_ column that Up added, and
                    // every string property is required, matching the NOT NULL columns.
                    b.OwnsOne("ObbeVia.BO.KimSettings", "KimSettings", b1 =>
                        {
                            b1.Property<int>("SettingsId")
                                .HasColumnType("INTEGER");

                            b1.Property<bool>("AcceptSameLanr")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("KbvKollegenKimUrl")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<string>("KbvKollegenUrl")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<bool>("KbvKollegenUse")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("LdapBaseDn")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<string>("LdapPassword")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("LdapPort")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("LdapServer")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("LdapTimeout")
                                .HasColumnType("INTEGER");

                            b1.Property<bool>("LdapUseSsl")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("LdapUser")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("UpdateKimAfterDays")
                                .HasColumnType("INTEGER");

                            b1.Property<bool>("UseHealthyImports")
                                .HasColumnType("INTEGER");

                            b1.HasKey("SettingsId");

                            b1.ToTable("SettingsSet");

                            b1.WithOwner()
                                .HasForeignKey("SettingsId");
                        });

                    // LicenseSettings is unchanged by this migration. ValidUntil is nullable, so
                    // its column accepts NULL.
                    b.OwnsOne("ObbeVia.BO.LicenseSettings", "LicenseSettings", b1 =>
                        {
                            b1.Property<int>("SettingsId")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("Email")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<DateOnly?>("ValidUntil")
                                .HasColumnType("TEXT");

                            b1.HasKey("SettingsId");

                            b1.ToTable("SettingsSet");

                            b1.WithOwner()
                                .HasForeignKey("SettingsId");
                        });

                    // All three owned navigations are marked required, so a loaded Settings always
                    // has them populated rather than null.
                    b.Navigation("DatabaseSettings")
                        .IsRequired();

                    b.Navigation("KimSettings")
                        .IsRequired();

                    b.Navigation("LicenseSettings")
                        .IsRequired();
                });

            // SmtpSettings follows the same required, cascading link to Settings as the other
            // settings children.
            modelBuilder.Entity("ObbeVia.BO.SmtpSettings", b =>
                {
                    b.HasOne("ObbeVia.BO.Settings", "Settings")
                        .WithMany("SmtpSettingsList")
                        .HasForeignKey("SettingsId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Settings");
                });

            // This block lists the four collection navigations on Settings that the relationship
            // blocks above refer to by name.
            modelBuilder.Entity("ObbeVia.BO.Settings", b =>
                {
                    b.Navigation("DocumentSettingsList");

                    b.Navigation("ImapSettingsList");

                    b.Navigation("MailingSettingsList");

                    b.Navigation("SmtpSettingsList");
                });
        }
    }
}
