/*
 * Defines the first schema step for a SQLite database that holds imported exams and their delivery
 * records. Up creates four tables, Down removes them, and BuildTargetModel describes the Entity
 * Framework model that the schema matches. Each CsvImportSet row owns the ExamSet rows that point
 * to it, and each exam owns its SendLogSet rows, with cascading deletes running down that chain.
 * ContactDataSet stands alone with no foreign keys. Both exam kinds share ExamSet and are told
 * apart by the SoftwareSystem column. Up expects a database without these tables, and Down drops
 * dependent tables before the tables they point to.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ObbeVia.DA.Migrations.DataDb;

/// <inheritdoc />
[DbContext(typeof(HealthyDataDbContext))]
[Migration("20260301090000_InitialMigration")]
public partial class InitialMigration : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // ContactDataSet has no relationships, so its place in the creation order does not matter.
        // The Guid key and the date are stored as TEXT because SQLite has no native Guid or date
        // type. Every column is NOT NULL, so an insert needs all five values besides the key.
        migrationBuilder.CreateTable(
            name: "ContactDataSet",
            columns: table => new
            {
                ContactDataID = table.Column<Guid>(type: "TEXT", nullable: false),
                CreationDateTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                Email = table.Column<string>(type: "TEXT", nullable: false),
                MobilePhone = table.Column<string>(type: "TEXT", nullable: false),
                Password = table.Column<string>(type: "TEXT", nullable: false),
                ScreeningID = table.Column<string>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                // The database does not generate this key. The target model marks it
                // ValueGeneratedOnAdd, so EF fills in a Guid on the client when the row is added.
                table.PrimaryKey("PK_ContactDataSet", x => x.ContactDataID);
            });

        // CsvImportSet is created before ExamSet because ExamSet's foreign key names it. The
        // Sqlite:Autoincrement annotation makes the key INTEGER PRIMARY KEY AUTOINCREMENT, so
        // SQLite hands out increasing ids and does not reuse the id of a deleted row.
        // ImportDateTime is the only nullable column, so an import row may have no time.
        migrationBuilder.CreateTable(
            name: "CsvImportSet",
            columns: table => new
            {
                CsvImportID = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                FileName = table.Column<string>(type: "TEXT", nullable: false),
                ImportDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                ImportType = table.Column<int>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                // The id assigned here is the value stored in CsvImportID on every exam row that
                // belongs to this import.
                table.PrimaryKey("PK_CsvImportSet", x => x.CsvImportID);
            });

        // ExamSet holds both exam kinds in one table. The first seven columns belong to the base
        // type and are NOT NULL. Every column after SoftwareSystem belongs to one subtype and is
        // nullable, because a QuadeNo row leaves the MammaSoft columns empty and the reverse.
        // SoftwareSystem carries the discriminator text with a maximum length of 13, which SQLite
        // does not enforce on TEXT columns. DateOnly values are stored as TEXT.
        migrationBuilder.CreateTable(
            name: "ExamSet",
            columns: table => new
            {
                ExamID = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                CsvImportID = table.Column<int>(type: "INTEGER", nullable: false),
                Email = table.Column<string>(type: "TEXT", nullable: false),
                MobilePhone = table.Column<string>(type: "TEXT", nullable: false),
                Password = table.Column<string>(type: "TEXT", nullable: false),
                SendState = table.Column<int>(type: "INTEGER", nullable: false),
                SoftwareSystem = table.Column<string>(type: "TEXT", maxLength: 13, nullable: false),
                Abklaerungstermin = table.Column<DateOnly>(type: "TEXT", nullable: true),
                Adresszusatz = table.Column<string>(type: "TEXT", nullable: true),
                AnzahlVerwandteMitMammakarzinom = table.Column<string>(type: "TEXT", nullable: true),
                AnzahlVerwandteMitOvarialkarzinom = table.Column<string>(type: "TEXT", nullable: true),
                DruesenkoerperdichteLinks = table.Column<string>(type: "TEXT", nullable: true),
                DruesenkoerperdichteRechts = table.Column<string>(type: "TEXT", nullable: true),
                EmpfehlungLinks1 = table.Column<string>(type: "TEXT", nullable: true),
                EmpfehlungLinks2 = table.Column<string>(type: "TEXT", nullable: true),
                EmpfehlungRechts1 = table.Column<string>(type: "TEXT", nullable: true),
                EmpfehlungRechts2 = table.Column<string>(type: "TEXT", nullable: true),
                Erstbefund = table.Column<string>(type: "TEXT", nullable: true),
                FAAnredeFoermlich = table.Column<string>(type: "TEXT", nullable: true),
                FAAnredeKollegial = table.Column<string>(type: "TEXT", nullable: true),
                FAErgebnismitteilung = table.Column<string>(type: "TEXT", nullable: true),
                FAFax = table.Column<string>(type: "TEXT", nullable: true),
                FAMail = table.Column<string>(type: "TEXT", nullable: true),
                FANachname = table.Column<string>(type: "TEXT", nullable: true),
                FANamenszusatz = table.Column<string>(type: "TEXT", nullable: true),
                FAOrt = table.Column<string>(type: "TEXT", nullable: true),
                FAPLZ = table.Column<string>(type: "TEXT", nullable: true),
                FAStandortName = table.Column<string>(type: "TEXT", nullable: true),
                FAStrasseHausnummer = table.Column<string>(type: "TEXT", nullable: true),
                FATelefon = table.Column<string>(type: "TEXT", nullable: true),
                FATitel = table.Column<string>(type: "TEXT", nullable: true),
                FAVorname = table.Column<string>(type: "TEXT", nullable: true),
                Geburtsdatum = table.Column<DateOnly>(type: "TEXT", nullable: true),
                HAAnredeFoermlich = table.Column<string>(type: "TEXT", nullable: true),
                HAAnredeKollegial = table.Column<string>(type: "TEXT", nullable: true),
                HAErgebnismitteilung = table.Column<string>(type: "TEXT", nullable: true),
                HAFax = table.Column<string>(type: "TEXT", nullable: true),
                HAMail = table.Column<string>(type: "TEXT", nullable: true),
                HANachname = table.Column<string>(type: "TEXT", nullable: true),
                HANamenszusatz = table.Column<string>(type: "TEXT", nullable: true),
                HAOrt = table.Column<string>(type: "TEXT", nullable: true),
                HAPLZ = table.Column<string>(type: "TEXT", nullable: true),
                HAStandortName = table.Column<string>(type: "TEXT", nullable: true),
                HAStrasseHausnummer = table.Column<string>(type: "TEXT", nullable: true),
                HATelefon = table.Column<string>(type: "TEXT", nullable: true),
                HATitel = table.Column<string>(type: "TEXT", nullable: true),
                HAVorname = table.Column<string>(type: "TEXT", nullable: true),
                Konsensuskonferenz = table.Column<string>(type: "TEXT", nullable: true),
                MEName = table.Column<string>(type: "TEXT", nullable: true),
                Nachname = table.Column<string>(type: "TEXT", nullable: true),
                Namenszusatz = table.Column<string>(type: "TEXT", nullable: true),
                PLZ = table.Column<string>(type: "TEXT", nullable: true),
                ScreeningID = table.Column<string>(type: "TEXT", nullable: true),
                StrasseHausnummer = table.Column<string>(type: "TEXT", nullable: true),
                Supervision = table.Column<string>(type: "TEXT", nullable: true),
                Teilort = table.Column<string>(type: "TEXT", nullable: true),
                Titel = table.Column<string>(type: "TEXT", nullable: true),
                Untersuchungsdatum = table.Column<DateOnly>(type: "TEXT", nullable: true),
                Vorname = table.Column<string>(type: "TEXT", nullable: true),
                Wohnort = table.Column<string>(type: "TEXT", nullable: true),
                Zweitbefund = table.Column<string>(type: "TEXT", nullable: true),
                AufnahmeDatum = table.Column<DateOnly>(type: "TEXT", nullable: true),
                Mammographieeinheit = table.Column<string>(type: "TEXT", nullable: true),
                Screeningfallnummer = table.Column<string>(type: "TEXT", nullable: true),
                TeilnehmerinAnschriftenzusatz = table.Column<string>(type: "TEXT", nullable: true),
                TeilnehmerinNachname = table.Column<string>(type: "TEXT", nullable: true),
                TeilnehmerinOrt = table.Column<string>(type: "TEXT", nullable: true),
                TeilnehmerinPLZ = table.Column<string>(type: "TEXT", nullable: true),
                TeilnehmerinStrasseHausnummer = table.Column<string>(type: "TEXT", nullable: true),
                TeilnehmerinTitel = table.Column<string>(type: "TEXT", nullable: true),
                TeilnehmerinVornamen = table.Column<string>(type: "TEXT", nullable: true)
            },
            constraints: table =>
            {
                // ExamID is an autoincrement key, and it is the value that SendLogSet rows point
                // to.
                table.PrimaryKey("PK_ExamSet", x => x.ExamID);
                // Each exam must belong to an import. With Cascade, deleting a CsvImportSet row
                // also deletes its exam rows in the database, and those deletions carry on to
                // SendLogSet through that table's key. This happens when SQLite foreign key
                // enforcement is on for the connection.
                table.ForeignKey(
                    name: "FK_ExamSet_CsvImportSet_CsvImportID",
                    column: x => x.CsvImportID,
                    principalTable: "CsvImportSet",
                    principalColumn: "CsvImportID",
                    onDelete: ReferentialAction.Cascade);
            });

        // SendLogSet is created last among the tables because it references ExamSet. Its SendState
        // column is separate from ExamSet.SendState, so each log row keeps its own state value.
        // FailureReason and Recipient are NOT NULL even though FailureDate and SendDateTime are
        // nullable, so a log row without a failure still needs some string in FailureReason.
        migrationBuilder.CreateTable(
            name: "SendLogSet",
            columns: table => new
            {
                SendLogID = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                ExamID = table.Column<int>(type: "INTEGER", nullable: false),
                FailureDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                FailureReason = table.Column<string>(type: "TEXT", nullable: false),
                Recipient = table.Column<string>(type: "TEXT", nullable: false),
                SendDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                SendState = table.Column<int>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                // SendLogID comes from the autoincrement counter, so log rows get increasing ids
                // in insert order.
                table.PrimaryKey("PK_SendLogSet", x => x.SendLogID);
                // Each log row must point at an existing exam, and deleting that exam deletes all
                // of its log rows.
                table.ForeignKey(
                    name: "FK_SendLogSet_ExamSet_ExamID",
                    column: x => x.ExamID,
                    principalTable: "ExamSet",
                    principalColumn: "ExamID",
                    onDelete: ReferentialAction.Cascade);
            });

        // SQLite does not index foreign key columns by itself. This index serves lookups of an
        // import's exams and the row search that a cascade delete from CsvImportSet needs.
        migrationBuilder.CreateIndex(
            name: "IX_ExamSet_CsvImportID",
            table: "ExamSet",
            column: "CsvImportID");

        // This does the same for SendLogSet.ExamID. It serves loading an exam's SendLogs and
        // finding the rows to remove when an exam is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_SendLogSet_ExamID",
            table: "SendLogSet",
            column: "ExamID");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // ContactDataSet has no foreign keys in either direction, so it can be dropped first.
        migrationBuilder.DropTable(
            name: "ContactDataSet");

        // SendLogSet is dropped before ExamSet because its rows reference ExamSet. The drop order
        // is the reverse of the dependency chain built in Up.
        migrationBuilder.DropTable(
            name: "SendLogSet");

        // ExamSet is dropped after its dependent SendLogSet and before CsvImportSet, which it
        // references.
        migrationBuilder.DropTable(
            name: "ExamSet");

        // CsvImportSet is dropped last because it is the principal of the chain. Down removes
        // every row in all four tables, so no data survives rolling back this migration.
        migrationBuilder.DropTable(
            name: "CsvImportSet");
    }

    /// <inheritdoc />
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        // BuildTargetModel describes the EF model as it stands once this migration is applied. EF
        // reads this description instead of the live DbContext, so it stays fixed when the entity
        // classes change. The ProductVersion annotation records the EF Core version that produced
        // the model.
        modelBuilder.HasAnnotation("ProductVersion", "9.0.5");

        // Entities are named by string rather than by CLR type, so this model does not break when
        // the classes are renamed or removed. BaseExam is configured in three blocks: its scalar
        // properties here, its relationship after CsvImport and SendLog exist in the model, and
        // its SendLogs navigation last. EF merges repeated Entity calls for the same name.
        modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
            {
                // ValueGeneratedOnAdd on an INTEGER key matches the autoincrement column. EF
                // leaves ExamID unset on insert and reads back the value the database assigns.
                b.Property<int>("ExamID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // CsvImportID is the foreign key to CsvImport. It is a non-nullable int, which
                // makes the relationship required.
                b.Property<int>("CsvImportID")
                    .HasColumnType("INTEGER");

                // Email, MobilePhone and Password sit on the base type, so they are NOT NULL
                // columns for both exam kinds.
                b.Property<string>("Email")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("MobilePhone")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Password")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // SendState is stored as INTEGER, and no value conversion is configured for it
                // here.
                b.Property<int>("SendState")
                    .HasColumnType("INTEGER");

                // SoftwareSystem is both a mapped property and the discriminator. IsRequired and
                // HasMaxLength(13) match the NOT NULL, length-13 column created in Up.
                b.Property<string>("SoftwareSystem")
                    .IsRequired()
                    .HasMaxLength(13)
                    .HasColumnType("TEXT");

                // Both subtypes use this key because they share the table.
                b.HasKey("ExamID");

                // This index on the foreign key matches IX_ExamSet_CsvImportID in Up.
                b.HasIndex("CsvImportID");

                // The null schema puts the table in the default schema, since SQLite has no
                // schemas.
                b.ToTable("ExamSet", (string)null);

                // Table-per-hierarchy: every exam type shares ExamSet, and SoftwareSystem tells
                // the rows apart. The stored values are "BaseExam" (8 chars), "QuadeNo" (4) and
                // "MammaSoft" (9). Any new subtype's discriminator value must fit the 13-character
                // limit set above.
                b.HasDiscriminator<string>("SoftwareSystem").HasValue("BaseExam");

                // TPH is set once for the whole BaseExam hierarchy, and both subtypes below join
                // it through HasBaseType.
                b.UseTphMappingStrategy();
            });

        // ContactData is a standalone entity with no navigations in this model.
        modelBuilder.Entity("ObbeVia.BO.ContactData", b =>
            {
                // For a Guid key, ValueGeneratedOnAdd means EF creates the value on the client
                // before the insert, since the TEXT column has no default.
                b.Property<Guid>("ContactDataID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT");

                // DateTime is stored as TEXT in SQLite, so comparisons in queries run on the
                // stored text.
                b.Property<DateTime>("CreationDateTime")
                    .HasColumnType("TEXT");

                b.Property<string>("Email")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("MobilePhone")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Password")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // ScreeningID is required here, while the column of the same name in ExamSet is
                // nullable.
                b.Property<string>("ScreeningID")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.HasKey("ContactDataID");

                b.ToTable("ContactDataSet", (string)null);
            });

        // CsvImport has no navigation back to its exams. The relationship is configured only from
        // BaseExam, using WithMany() with no inverse.
        modelBuilder.Entity("ObbeVia.BO.CsvImport", b =>
            {
                b.Property<int>("CsvImportID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("FileName")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // DateTime? makes ImportDateTime optional, matching the nullable column in Up.
                b.Property<DateTime?>("ImportDateTime")
                    .HasColumnType("TEXT");

                // ImportType is a plain INTEGER, and no converter is configured for it here.
                b.Property<int>("ImportType")
                    .HasColumnType("INTEGER");

                b.HasKey("CsvImportID");

                b.ToTable("CsvImportSet", (string)null);
            });

        // SendLog is the dependent of BaseExam, and its scalar properties mirror the SendLogSet
        // columns one by one.
        modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
            {
                b.Property<int>("SendLogID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("ExamID")
                    .HasColumnType("INTEGER");

                // FailureDate and SendDateTime are nullable, so either one can be missing on an
                // existing row.
                b.Property<DateTime?>("FailureDate")
                    .HasColumnType("TEXT");

                // FailureReason and Recipient are required strings. Their columns are NOT NULL, so
                // saving a null value fails at the database.
                b.Property<string>("FailureReason")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Recipient")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<DateTime?>("SendDateTime")
                    .HasColumnType("TEXT");

                // This SendState belongs to the log row and is separate from BaseExam.SendState.
                b.Property<int>("SendState")
                    .HasColumnType("INTEGER");

                b.HasKey("SendLogID");

                // This index on ExamID matches IX_SendLogSet_ExamID in Up.
                b.HasIndex("ExamID");

                b.ToTable("SendLogSet", (string)null);
            });

        // QuadeNoExam adds AufnahmeDatum, Mammographieeinheit, Screeningfallnummer and the
        // properties whose names begin with Teilnehmerin. None of these names overlap with
        // MammaSoftExam, so each subtype keeps its own columns in ExamSet.
        modelBuilder.Entity("ObbeVia.BO.QuadeNoExam", b =>
            {
                // The QuadeNo columns live in ExamSet next to the MammaSoft columns. Under TPH, EF
                // creates columns of derived types as nullable in the table, so IsRequired is
                // checked by EF for QuadeNo entities and not by the database.
                b.HasBaseType("ObbeVia.BO.BaseExam");

                // AufnahmeDatum is the only optional QuadeNo property, so null is allowed for it
                // in the model as well as in the table.
                b.Property<DateOnly?>("AufnahmeDatum")
                    .HasColumnType("TEXT");

                b.Property<string>("Mammographieeinheit")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Screeningfallnummer")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("TeilnehmerinAnschriftenzusatz")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("TeilnehmerinNachname")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("TeilnehmerinOrt")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("TeilnehmerinPLZ")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("TeilnehmerinStrasseHausnummer")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("TeilnehmerinTitel")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("TeilnehmerinVornamen")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // Rows whose SoftwareSystem is QuadeNo load as QuadeNoExam, and EF writes that
                // value when it saves a new QuadeNoExam.
                b.HasDiscriminator().HasValue("QuadeNo");
            });

        // MammaSoftExam adds the remaining ExamSet columns. It relies on the base type for the
        // key, the foreign key and the discriminator.
        modelBuilder.Entity("ObbeVia.BO.MammaSoftExam", b =>
            {
                // Same TPH rule as for QuadeNo: these columns are shared with QuadeNo rows and are null
                // for them in the table.
                b.HasBaseType("ObbeVia.BO.BaseExam");

                // Abklaerungstermin, Geburtsdatum and Untersuchungsdatum are the only optional
                // MammaSoft properties, and all three are DateOnly? values stored as TEXT.
                b.Property<DateOnly?>("Abklaerungstermin")
                    .HasColumnType("TEXT");

                b.Property<string>("Adresszusatz")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("AnzahlVerwandteMitMammakarzinom")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("AnzahlVerwandteMitOvarialkarzinom")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("DruesenkoerperdichteLinks")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("DruesenkoerperdichteRechts")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("EmpfehlungLinks1")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("EmpfehlungLinks2")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("EmpfehlungRechts1")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("EmpfehlungRechts2")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Erstbefund")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FAAnredeFoermlich")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FAAnredeKollegial")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FAErgebnismitteilung")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FAFax")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FAMail")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FANachname")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FANamenszusatz")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FAOrt")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FAPLZ")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FAStandortName")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FAStrasseHausnummer")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FATelefon")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FATitel")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("FAVorname")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<DateOnly?>("Geburtsdatum")
                    .HasColumnType("TEXT");

                b.Property<string>("HAAnredeFoermlich")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HAAnredeKollegial")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HAErgebnismitteilung")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HAFax")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HAMail")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HANachname")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HANamenszusatz")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HAOrt")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HAPLZ")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HAStandortName")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HAStrasseHausnummer")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HATelefon")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HATitel")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("HAVorname")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Konsensuskonferenz")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("MEName")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Nachname")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Namenszusatz")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("PLZ")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // This ScreeningID is a MammaSoft column in ExamSet, and no key links it to
                // ContactDataSet.ScreeningID.
                b.Property<string>("ScreeningID")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("StrasseHausnummer")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Supervision")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Teilort")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Titel")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<DateOnly?>("Untersuchungsdatum")
                    .HasColumnType("TEXT");

                b.Property<string>("Vorname")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Wohnort")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Zweitbefund")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // Rows whose SoftwareSystem is MammaSoft load as MammaSoftExam, while the base
                // type keeps the BaseExam value set earlier.
                b.HasDiscriminator().HasValue("MammaSoft");
            });

        // This second BaseExam block adds the relationship after every entity type has been
        // declared, so the string names it uses can be resolved.
        modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
            {
                // This is a required many-to-one relationship: many exams per import, with no
                // collection on CsvImport. DeleteBehavior.Cascade matches the database rule and
                // also makes EF delete tracked exams when their import is deleted.
                b.HasOne("ObbeVia.BO.CsvImport", "CsvImport")
                    .WithMany()
                    .HasForeignKey("CsvImportID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // CsvImport is the reference navigation on BaseExam, and EF fills it when the
                // import is loaded.
                b.Navigation("CsvImport");
            });

        // This adds SendLog's side of its relationship to BaseExam, after BaseExam is fully
        // declared.
        modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
            {
                // WithMany("SendLogs") pairs this reference with the SendLogs collection on
                // BaseExam, so both sides describe one relationship. IsRequired matches the
                // non-nullable ExamID.
                b.HasOne("ObbeVia.BO.BaseExam", "Exam")
                    .WithMany("SendLogs")
                    .HasForeignKey("ExamID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // Exam is the reference navigation from a log row to its exam.
                b.Navigation("Exam");
            });

        modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
            {
                // Registering SendLogs here completes the two-way navigation. Both exam subtypes
                // have it because they inherit it from BaseExam.
                b.Navigation("SendLogs");
            });
#pragma warning restore 612, 618
    }
}
