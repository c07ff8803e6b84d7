using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.AbnormalDataDb
{
    /// <summary>
    /// Creates the abnormal database with the same tables as the healthy one.
    /// </summary>
    [DbContext(typeof(AbnormalDataDbContext))]
    [Migration("20260922140000_InitialMigration")]
    public partial class InitialMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // ContactDataSet has no foreign key, and its ScreeningID is plain text with no link to
            // ExamSet. The table can be created or dropped in any order relative to the others.
            // The Guid key is stored as TEXT with no database default, so every insert must carry
            // a value.
            migrationBuilder.CreateTable(
                name: "ContactDataSet",
                columns: table => new
                {
                    ContactDataID = table.Column<Guid>(type: "TEXT", nullable: false),
                    ScreeningID = table.Column<string>(type: "TEXT", nullable: false),
                    Email = table.Column<string>(type: "TEXT", nullable: false),
                    MobilePhone = table.Column<string>(type: "TEXT", nullable: false),
                    Password = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDateTime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ContactDataSet", x => x.ContactDataID);
                });

            // CsvImportSet is created before ExamSet because ExamSet's foreign key references it.
            // Sqlite:Autoincrement makes SQLite use AUTOINCREMENT, so an id freed by a delete is
            // never handed out again. Every exam and doctor counter is NOT NULL, so a new import
            // row needs a number for each one, zero included.
            migrationBuilder.CreateTable(
                name: "CsvImportSet",
                columns: table => new
                {
                    CsvImportID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ImportDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ImportType = table.Column<int>(type: "INTEGER", nullable: false),
                    updated = table.Column<bool>(type: "INTEGER", nullable: false),
                    CorrectionInfoJson = table.Column<string>(type: "TEXT", nullable: true),
                    FileName = table.Column<string>(type: "TEXT", nullable: false),
                    examsImported = table.Column<int>(type: "INTEGER", nullable: false),
                    examsMailed = table.Column<int>(type: "INTEGER", nullable: false),
                    examsPrinted = table.Column<int>(type: "INTEGER", nullable: false),
                    examsReturned = table.Column<int>(type: "INTEGER", nullable: false),
                    examsMailedLater = table.Column<int>(type: "INTEGER", nullable: false),
                    examsPrintedLater = table.Column<int>(type: "INTEGER", nullable: false),
                    examsDuplicates = table.Column<int>(type: "INTEGER", nullable: false),
                    examsDeleted = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsImported = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsMailed = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsPrinted = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsReturned = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsMailedLater = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsPrintedLater = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsDuplicates = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsDeleted = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CsvImportSet", x => x.CsvImportID);
                });

            // ExamSet is both a child of CsvImportSet and the parent of SendLogSet, so it must be
            // created between them. SQLite does not enforce the maxLength of 13 on SoftwareSystem,
            // because TEXT columns accept any length. That limit has to be kept by whatever writes
            // the value.
            migrationBuilder.CreateTable(
                name: "ExamSet",
                columns: table => new
                {
                    ExamID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Email = table.Column<string>(type: "TEXT", nullable: false),
                    MobilePhone = table.Column<string>(type: "TEXT", nullable: false),
                    Password = table.Column<string>(type: "TEXT", nullable: false),
                    CsvImportID = table.Column<int>(type: "INTEGER", nullable: false),
                    SendState = table.Column<int>(type: "INTEGER", nullable: false),
                    SoftwareSystem = table.Column<string>(type: "TEXT", maxLength: 13, nullable: false),
                    ScreeningID = table.Column<string>(type: "TEXT", nullable: true),
                    Titel = table.Column<string>(type: "TEXT", nullable: true),
                    Vorname = table.Column<string>(type: "TEXT", nullable: true),
                    Nachname = table.Column<string>(type: "TEXT", nullable: true),
                    Namenszusatz = table.Column<string>(type: "TEXT", nullable: true),
                    StrasseHausnummer = table.Column<string>(type: "TEXT", nullable: true),
                    PLZ = table.Column<string>(type: "TEXT", nullable: true),
                    Wohnort = table.Column<string>(type: "TEXT", nullable: true),
                    Teilort = table.Column<string>(type: "TEXT", nullable: true),
                    Geburtsdatum = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    Untersuchungsdatum = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    MEName = table.Column<string>(type: "TEXT", nullable: true),
                    AnzahlVerwandteMitMammakarzinom = table.Column<string>(type: "TEXT", nullable: true),
                    AnzahlVerwandteMitOvarialkarzinom = table.Column<string>(type: "TEXT", nullable: true),
                    DruesenkoerperdichteRechts = table.Column<string>(type: "TEXT", nullable: true),
                    DruesenkoerperdichteLinks = table.Column<string>(type: "TEXT", nullable: true),
                    Erstbefund = table.Column<string>(type: "TEXT", nullable: true),
                    Zweitbefund = table.Column<string>(type: "TEXT", nullable: true),
                    Supervision = table.Column<string>(type: "TEXT", nullable: true),
                    Konsensuskonferenz = table.Column<string>(type: "TEXT", nullable: true),
                    Abklaerungstermin = table.Column<DateTime>(type: "TEXT", nullable: true),
                    HAErgebnismitteilung = table.Column<string>(type: "TEXT", nullable: true),
                    HATitel = table.Column<string>(type: "TEXT", nullable: true),
                    HAVorname = table.Column<string>(type: "TEXT", nullable: true),
                    HANachname = table.Column<string>(type: "TEXT", nullable: true),
                    HANamenszusatz = table.Column<string>(type: "TEXT", nullable: true),
                    HAAnredeKollegial = table.Column<string>(type: "TEXT", nullable: true),
                    HAAnredeFoermlich = table.Column<string>(type: "TEXT", nullable: true),
                    HATelefon = table.Column<string>(type: "TEXT", nullable: true),
                    HAFax = table.Column<string>(type: "TEXT", nullable: true),
                    HAMail = table.Column<string>(type: "TEXT", nullable: true),
                    HAStrasseHausnummer = table.Column<string>(type: "TEXT", nullable: true),
                    HAPLZ = table.Column<string>(type: "TEXT", nullable: true),
                    HAOrt = table.Column<string>(type: "TEXT", nullable: true),
                    FAErgebnismitteilung = table.Column<string>(type: "TEXT", nullable: true),
                    FATitel = table.Column<string>(type: "TEXT", nullable: true),
                    FAVorname = table.Column<string>(type: "TEXT", nullable: true),
                    FANachname = table.Column<string>(type: "TEXT", nullable: true),
                    FANamenszusatz = table.Column<string>(type: "TEXT", nullable: true),
                    FAAnredeKollegial = table.Column<string>(type: "TEXT", nullable: true),
                    FAAnredeFoermlich = table.Column<string>(type: "TEXT", nullable: true),
                    FATelefon = table.Column<string>(type: "TEXT", nullable: true),
                    FAFax = table.Column<string>(type: "TEXT", nullable: true),
                    FAMail = table.Column<string>(type: "TEXT", nullable: true),
                    FAStrasseHausnummer = table.Column<string>(type: "TEXT", nullable: true),
                    FAPLZ = table.Column<string>(type: "TEXT", nullable: true),
                    FAOrt = table.Column<string>(type: "TEXT", nullable: true),
                    EmpfehlungRechts1 = table.Column<string>(type: "TEXT", nullable: true),
                    EmpfehlungRechts2 = table.Column<string>(type: "TEXT", nullable: true),
                    EmpfehlungLinks1 = table.Column<string>(type: "TEXT", nullable: true),
                    EmpfehlungLinks2 = table.Column<string>(type: "TEXT", nullable: true),
                    HAStandortName = table.Column<string>(type: "TEXT", nullable: true),
                    FAStandortName = table.Column<string>(type: "TEXT", nullable: true),
                    Adresszusatz = table.Column<string>(type: "TEXT", nullable: true),
                    Screeningfallnummer = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinTitel = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinVornamen = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinNachname = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinStrasseHausnummer = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinAnschriftenzusatz = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinPLZ = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinOrt = table.Column<string>(type: "TEXT", nullable: true),
                    AufnahmeDatum = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    Mammographieeinheit = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinGeburtsdatum = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    Gewebedichte = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExamSet", x => x.ExamID);
                    // With Restrict, a CsvImportSet row cannot be deleted while any exam still
                    // points at it. CsvImportID is NOT NULL, so every exam belongs to exactly one
                    // import.
                    table.ForeignKey(
                        name: "FK_ExamSet_CsvImportSet_CsvImportID",
                        column: x => x.CsvImportID,
                        principalTable: "CsvImportSet",
                        principalColumn: "CsvImportID",
                        onDelete: ReferentialAction.Restrict);
                });

            // SendLogSet depends on ExamSet, so it is created last. FailureReason is NOT NULL even
            // though FailureDate is nullable, so an entry without a failure still needs some
            // string there.
            migrationBuilder.CreateTable(
                name: "SendLogSet",
                columns: table => new
                {
                    SendLogID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SendDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Recipient = table.Column<string>(type: "TEXT", nullable: false),
                    SendState = table.Column<int>(type: "INTEGER", nullable: false),
                    FailureDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    FailureReason = table.Column<string>(type: "TEXT", nullable: false),
                    MailSendingMode = table.Column<int>(type: "INTEGER", nullable: true),
                    ExamID = table.Column<int>(type: "INTEGER", nullable: false),
                    AliasNormalizedHash = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SendLogSet", x => x.SendLogID);
                    // Restrict again applies here, so an exam with send log entries cannot be
                    // deleted while they exist. Removing an import therefore means deleting its
                    // logs first, then its exams, then the import itself.
                    table.ForeignKey(
                        name: "FK_SendLogSet_ExamSet_ExamID",
                        column: x => x.ExamID,
                        principalTable: "ExamSet",
                        principalColumn: "ExamID",
                        onDelete: ReferentialAction.Restrict);
                });

            // SQLite does not index foreign key columns by itself. These indexes keep lookups by
            // import or exam, and the Restrict checks on delete, from scanning the whole child
            // table.
            migrationBuilder.CreateIndex(
                name: "IX_ExamSet_CsvImportID",
                table: "ExamSet",
                column: "CsvImportID");

            migrationBuilder.CreateIndex(
                name: "IX_SendLogSet_ExamID",
                table: "SendLogSet",
                column: "ExamID");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped in the reverse order of their dependencies: SendLogSet, then
            // ExamSet, then CsvImportSet. Dropping a parent while child rows still reference it
            // would fail. ContactDataSet has no links, so its position does not matter, and each
            // index is dropped together with its table.
            migrationBuilder.DropTable(
                name: "ContactDataSet");

            migrationBuilder.DropTable(
                name: "SendLogSet");

            migrationBuilder.DropTable(
                name: "ExamSet");

            migrationBuilder.DropTable(
                name: "CsvImportSet");
        }
    }
}
