/*
 * Builds the whole SQLite schema of the doctors database from an empty state in Up and removes it
 * again in Down. Up creates the import batches first, then the doctors, then the tables that point
 * at them, so each foreign key's target table already exists when the table holding that key is
 * created. The indexes on the foreign-key columns come last. Doctors are keyed by a text hash
 * rather than a number, and the link, invalid-address, LDAP and log tables all refer to that hash.
 * Down drops the referencing tables before the tables they reference, which is the reverse of the
 * order Up follows.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.DoctorsDataDb {
    [DbContext(typeof(DoctorsDataDbContext))]
    [Migration("20260621061948_InitialMigration")]
    public partial class InitialMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each import batch gets an integer key. With the Sqlite:Autoincrement annotation,
            // SQLite creates it as AUTOINCREMENT, so the ids of deleted batches are never handed
            // out again. The bool flags are stored as INTEGER and the DateTime as TEXT, which is
            // how SQLite holds these CLR types. Only ImportDateTime is nullable. The doctor and
            // exam counters are NOT NULL and have no database default, so every insert has to
            // supply a value for each of them.
            migrationBuilder.CreateTable(
                name: "CsvImportSet",
                columns: table => new
                {
                    CsvImportID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FileName = table.Column<string>(type: "TEXT", nullable: false),
                    ImportDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ImportType = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsGrouped = table.Column<bool>(type: "INTEGER", nullable: false),
                    updated = table.Column<bool>(type: "INTEGER", nullable: false),
                    doctorsDeleted = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsDuplicates = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsImported = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsMailed = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsMailedLater = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsPrinted = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsPrintedLater = table.Column<int>(type: "INTEGER", nullable: false),
                    doctorsReturned = table.Column<int>(type: "INTEGER", nullable: false),
                    examsDeleted = table.Column<int>(type: "INTEGER", nullable: false),
                    examsDuplicates = table.Column<int>(type: "INTEGER", nullable: false),
                    examsImported = table.Column<int>(type: "INTEGER", nullable: false),
                    examsMailed = table.Column<int>(type: "INTEGER", nullable: false),
                    examsMailedLater = table.Column<int>(type: "INTEGER", nullable: false),
                    examsPrinted = table.Column<int>(type: "INTEGER", nullable: false),
                    examsPrintedLater = table.Column<int>(type: "INTEGER", nullable: false),
                    examsReturned = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // CsvImportID is the target of the foreign keys in ExamSet and SendLogSet.
                    // Deleting a batch row therefore cascades into both of those tables, and from
                    // the deleted exams onward into DoctorExam and SendLogSet.
                    table.PrimaryKey("PK_CsvImportSet", x => x.CsvImportID);
                });

            // A doctor row is identified by NormalizedHash, a text value that the inserting code
            // supplies; the database does not generate it. A second row with the same hash fails
            // on the primary key. The Address_ and AddressNormalized_ columns hold the same member
            // names side by side in this one table. Apart from CanonicalDoctorNormalizedHash,
            // KimAddressFailureReason, MailSendingMode and OutputMode, every column is NOT NULL,
            // and that includes KimAddress, SendCsvImportIds and LastUpdateDateTime.
            migrationBuilder.CreateTable(
                name: "DoctorSet",
                columns: table => new
                {
                    NormalizedHash = table.Column<string>(type: "TEXT", nullable: false),
                    CanonicalDoctorNormalizedHash = table.Column<string>(type: "TEXT", nullable: true),
                    Bsnr = table.Column<string>(type: "TEXT", nullable: false),
                    ExcludeFromKim = table.Column<bool>(type: "INTEGER", nullable: false),
                    KimAddress = table.Column<string>(type: "TEXT", nullable: false),
                    KimAddressFailureReason = table.Column<string>(type: "TEXT", nullable: true),
                    Lanr = table.Column<string>(type: "TEXT", nullable: false),
                    LastUpdateDateTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    MailSendingMode = table.Column<int>(type: "INTEGER", nullable: true),
                    OutputMode = table.Column<int>(type: "INTEGER", nullable: true),
                    SendCsvImportIds = table.Column<string>(type: "TEXT", nullable: false),
                    SendState = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Address_AnredeFoermlich = table.Column<string>(type: "TEXT", nullable: false),
                    Address_AnredeKollegial = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Anschriftenzeile1 = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Anschriftenzeile2 = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Fax = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Geschlecht = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Mail = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Nachname = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Namenszusatz = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Ort = table.Column<string>(type: "TEXT", nullable: false),
                    Address_PLZ = table.Column<string>(type: "TEXT", nullable: false),
                    Address_StandortName = table.Column<string>(type: "TEXT", nullable: false),
                    Address_StrasseHnr = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Telefon = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Titel = table.Column<string>(type: "TEXT", nullable: false),
                    Address_Vorname = table.Column<string>(type: "TEXT", nullable: false),
                    Address_ZwischenTitel = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_AnredeFoermlich = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_AnredeKollegial = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Anschriftenzeile1 = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Anschriftenzeile2 = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Fax = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Geschlecht = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Mail = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Nachname = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Namenszusatz = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Ort = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_PLZ = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_StandortName = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_StrasseHnr = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Telefon = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Titel = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_Vorname = table.Column<string>(type: "TEXT", nullable: false),
                    AddressNormalized_ZwischenTitel = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The key is TEXT and not an INTEGER primary key, so SQLite keeps it in a
                    // separate unique index instead of using it as the rowid. All four child
                    // tables and the self-reference join on this hash.
                    table.PrimaryKey("PK_DoctorSet", x => x.NormalizedHash);
                    // This is a self-reference: a doctor may name another DoctorSet row as its
                    // canonical doctor, or leave the column null. Because of Restrict, a row that
                    // other rows still name as canonical cannot be deleted until those rows are
                    // cleared or pointed elsewhere. Unlike the child tables, nothing here is
                    // removed automatically.
                    table.ForeignKey(
                        name: "FK_DoctorSet_DoctorSet_CanonicalDoctorNormalizedHash",
                        column: x => x.CanonicalDoctorNormalizedHash,
                        principalTable: "DoctorSet",
                        principalColumn: "NormalizedHash",
                        onDelete: ReferentialAction.Restrict);
                });

            // Stores pairs of doctor hashes by value, together with a creation time. There is no
            // foreign key to DoctorSet, so these rows stay when either doctor is deleted, and an
            // insert is not checked against existing hashes.
            migrationBuilder.CreateTable(
                name: "DoctorSimilarityIgnore",
                columns: table => new
                {
                    NormalizedHashA = table.Column<string>(type: "TEXT", nullable: false),
                    NormalizedHashB = table.Column<string>(type: "TEXT", nullable: false),
                    CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key makes each ordered pair unique. (A, B) and (B, A) are two
                    // different keys, so whether a pair counts as unordered depends on the code
                    // that writes and reads these rows.
                    table.PrimaryKey("PK_DoctorSimilarityIgnore", x => new { x.NormalizedHashA, x.NormalizedHashB });
                });

            // Each exam belongs to exactly one import batch through the NOT NULL CsvImportID.
            // Besides the two keys, only Email, MobilePhone, Password, SendState and
            // SoftwareSystem are required. Every other column is nullable text or date, so a
            // missing value in an imported row is stored as NULL rather than failing the insert.
            // EF Core records the maxLength of 13 on SoftwareSystem in its model, but SQLite
            // ignores length limits on TEXT and will store a longer string. The DateOnly columns
            // are held as TEXT.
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
                    TeilnehmerinGeburtsdatum = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    TeilnehmerinNachname = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinOrt = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinPLZ = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinStrasseHausnummer = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinTitel = table.Column<string>(type: "TEXT", nullable: true),
                    TeilnehmerinVornamen = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // ExamID autoincrements like CsvImportID. DoctorExam and SendLogSet both refer
                    // to it.
                    table.PrimaryKey("PK_ExamSet", x => x.ExamID);
                    // Deleting an import batch deletes its exams, and each of those deletes
                    // carries on along the ExamID foreign keys of DoctorExam and SendLogSet.
                    // SQLite carries out these referential actions only while foreign-key
                    // enforcement is switched on for the connection.
                    table.ForeignKey(
                        name: "FK_ExamSet_CsvImportSet_CsvImportID",
                        column: x => x.CsvImportID,
                        principalTable: "CsvImportSet",
                        principalColumn: "CsvImportID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Records addresses flagged for a doctor. The table is keyed by its own autoincrement
            // id and not by the address, so the same doctor and KimAddress can appear in several
            // rows, because nothing here makes that pair unique. Reason and SoftBounceCount are
            // required integers, and Note is optional. CreatedAtUtc and LastUpdatedAtUtc are TEXT,
            // like every DateTime in this schema.
            migrationBuilder.CreateTable(
                name: "DoctorInvalidKimAddresses",
                columns: table => new
                {
                    InvalidKimAddressId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    DoctorNormalizedHash = table.Column<string>(type: "TEXT", nullable: false),
                    KimAddress = table.Column<string>(type: "TEXT", nullable: false),
                    LastUpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    Reason = table.Column<int>(type: "INTEGER", nullable: false),
                    SoftBounceCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Many rows may belong to one doctor.
                    table.PrimaryKey("PK_DoctorInvalidKimAddresses", x => x.InvalidKimAddressId);
                    // Deleting a doctor deletes its invalid-address rows with it. The index on
                    // DoctorNormalizedHash created at the end of Up serves both this cascade and
                    // lookups by doctor.
                    table.ForeignKey(
                        name: "FK_DoctorInvalidKimAddresses_DoctorSet_DoctorNormalizedHash",
                        column: x => x.DoctorNormalizedHash,
                        principalTable: "DoctorSet",
                        principalColumn: "NormalizedHash",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds result rows per doctor: Dn, Filter, AttributesJson and SimilarityScores as
            // text, plus an integer Ratio. Every column is NOT NULL, so a row cannot be saved
            // unless each of these has a value.
            migrationBuilder.CreateTable(
                name: "DoctorLdapResults",
                columns: table => new
                {
                    LdapResultId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AttributesJson = table.Column<string>(type: "TEXT", nullable: false),
                    Dn = table.Column<string>(type: "TEXT", nullable: false),
                    DoctorNormalizedHash = table.Column<string>(type: "TEXT", nullable: false),
                    Filter = table.Column<string>(type: "TEXT", nullable: false),
                    Ratio = table.Column<int>(type: "INTEGER", nullable: false),
                    SimilarityScores = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Each row has its own autoincrement id, so one doctor can have any number of
                    // result rows.
                    table.PrimaryKey("PK_DoctorLdapResults", x => x.LdapResultId);
                    // As with the invalid-address table, all of a doctor's result rows are deleted
                    // along with the doctor.
                    table.ForeignKey(
                        name: "FK_DoctorLdapResults_DoctorSet_DoctorNormalizedHash",
                        column: x => x.DoctorNormalizedHash,
                        principalTable: "DoctorSet",
                        principalColumn: "NormalizedHash",
                        onDelete: ReferentialAction.Cascade);
                });

            // This join table links doctors and exams many-to-many. It has to be created after
            // both DoctorSet and ExamSet because it references both. AliasNormalizedHash is
            // optional and has no foreign key, so it does not have to name an existing DoctorSet
            // row.
            migrationBuilder.CreateTable(
                name: "DoctorExam",
                columns: table => new
                {
                    DoctorNormalizedHash = table.Column<string>(type: "TEXT", nullable: false),
                    ExamID = table.Column<int>(type: "INTEGER", nullable: false),
                    AliasNormalizedHash = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The composite key lets one doctor link to many exams and one exam link to
                    // many doctors, but each doctor-exam pair can appear only once.
                    // DoctorNormalizedHash is the leading column of this key's index, so EF Core
                    // adds no separate index for it. ExamID is not the leading column, so it gets
                    // IX_DoctorExam_ExamID below.
                    table.PrimaryKey("PK_DoctorExam", x => new { x.DoctorNormalizedHash, x.ExamID });
                    // Deleting a doctor removes its links to exams but leaves the exams themselves
                    // in place.
                    table.ForeignKey(
                        name: "FK_DoctorExam_DoctorSet_DoctorNormalizedHash",
                        column: x => x.DoctorNormalizedHash,
                        principalTable: "DoctorSet",
                        principalColumn: "NormalizedHash",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an exam, either directly or through its batch's cascade, also
                    // removes its links to doctors. A link row can therefore be deleted along
                    // either of two cascade paths.
                    table.ForeignKey(
                        name: "FK_DoctorExam_ExamSet_ExamID",
                        column: x => x.ExamID,
                        principalTable: "ExamSet",
                        principalColumn: "ExamID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Log of send attempts. CsvImportID, DoctorNormalizedHash and ExamID are all nullable,
            // and SQLite skips the foreign-key check when a value is NULL. A row may therefore
            // point to any combination of batch, doctor and exam, including none of them.
            // FailureReason and Recipient are NOT NULL, so even a row without a failure needs some
            // value in FailureReason.
            migrationBuilder.CreateTable(
                name: "SendLogSet",
                columns: table => new
                {
                    SendLogID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CsvImportID = table.Column<int>(type: "INTEGER", nullable: true),
                    DoctorNormalizedHash = table.Column<string>(type: "TEXT", nullable: true),
                    ExamID = table.Column<int>(type: "INTEGER", nullable: true),
                    FailureDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    FailureReason = table.Column<string>(type: "TEXT", nullable: false),
                    Recipient = table.Column<string>(type: "TEXT", nullable: false),
                    SendDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    SendState = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // With AUTOINCREMENT, each new SendLogID is larger than any id issued before
                    // it, and ids are not reused after rows are deleted.
                    table.PrimaryKey("PK_SendLogSet", x => x.SendLogID);
                    // All three foreign keys cascade. A log row disappears when any one of the
                    // batch, doctor or exam it references is deleted.
                    table.ForeignKey(
                        name: "FK_SendLogSet_CsvImportSet_CsvImportID",
                        column: x => x.CsvImportID,
                        principalTable: "CsvImportSet",
                        principalColumn: "CsvImportID",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a doctor therefore also erases its send history, along with its
                    // exam links, LDAP results and invalid-address rows.
                    table.ForeignKey(
                        name: "FK_SendLogSet_DoctorSet_DoctorNormalizedHash",
                        column: x => x.DoctorNormalizedHash,
                        principalTable: "DoctorSet",
                        principalColumn: "NormalizedHash",
                        onDelete: ReferentialAction.Cascade);
                    // This key gives a batch a second path to its log rows, from batch to exam to
                    // log, alongside the direct CsvImportID key. An exam removed by its batch's
                    // cascade takes its log rows with it.
                    table.ForeignKey(
                        name: "FK_SendLogSet_ExamSet_ExamID",
                        column: x => x.ExamID,
                        principalTable: "ExamSet",
                        principalColumn: "ExamID",
                        onDelete: ReferentialAction.Cascade);
                });

            // The indexes are created once all tables exist. This one serves lookups and cascades
            // on DoctorExam by exam, which the composite key's index cannot serve when searching
            // on ExamID alone.
            migrationBuilder.CreateIndex(
                name: "IX_DoctorExam_ExamID",
                table: "DoctorExam",
                column: "ExamID");

            // Lets a doctor's delete cascade and lookups by doctor find matching rows without
            // scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_DoctorInvalidKimAddresses_DoctorNormalizedHash",
                table: "DoctorInvalidKimAddresses",
                column: "DoctorNormalizedHash");

            // Serves the same purpose for the LDAP result rows that belong to one doctor.
            migrationBuilder.CreateIndex(
                name: "IX_DoctorLdapResults_DoctorNormalizedHash",
                table: "DoctorLdapResults",
                column: "DoctorNormalizedHash");

            // Supports finding every doctor that names a given row as canonical. The Restrict
            // check also needs that lookup when a doctor is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_DoctorSet_CanonicalDoctorNormalizedHash",
                table: "DoctorSet",
                column: "CanonicalDoctorNormalizedHash");

            // Serves the cascade from CsvImportSet into its exams and any query that loads a
            // batch's exams.
            migrationBuilder.CreateIndex(
                name: "IX_ExamSet_CsvImportID",
                table: "ExamSet",
                column: "CsvImportID");

            // SendLogSet gets a separate index for each of its three nullable foreign keys, one
            // for each cascade path into the table.
            migrationBuilder.CreateIndex(
                name: "IX_SendLogSet_CsvImportID",
                table: "SendLogSet",
                column: "CsvImportID");

            // Index for the doctor cascade into the log and for reading one doctor's send history.
            migrationBuilder.CreateIndex(
                name: "IX_SendLogSet_DoctorNormalizedHash",
                table: "SendLogSet",
                column: "DoctorNormalizedHash");

            // Index for the exam cascade into the log, which is reached either directly or from a
            // batch through its exams.
            migrationBuilder.CreateIndex(
                name: "IX_SendLogSet_ExamID",
                table: "SendLogSet",
                column: "ExamID");
        }

        /// <summary>
        /// Reverses Up by dropping each table only after every table holding a foreign key to it is
        /// gone. The link, invalid-address, LDAP, similarity and log tables go first, then
        /// DoctorSet and ExamSet, and CsvImportSet goes last. In SQLite, dropping a table also
        /// drops its indexes, so none are removed separately. All stored data is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // DoctorExam refers to both DoctorSet and ExamSet, so it has to go before either of
            // them.
            migrationBuilder.DropTable(
                name: "DoctorExam");

            // This table references only DoctorSet, so it only needs to be dropped before that
            // table.
            migrationBuilder.DropTable(
                name: "DoctorInvalidKimAddresses");

            // This table also references only DoctorSet and has the same ordering need as the
            // table above.
            migrationBuilder.DropTable(
                name: "DoctorLdapResults");

            // DoctorSimilarityIgnore has no foreign keys, so its place in this order has no
            // effect.
            migrationBuilder.DropTable(
                name: "DoctorSimilarityIgnore");

            // SendLogSet references all three main tables, so it must be dropped before any of
            // them.
            migrationBuilder.DropTable(
                name: "SendLogSet");

            // By this point only DoctorSet's own self-reference still points at it, so it can be
            // dropped next.
            migrationBuilder.DropTable(
                name: "DoctorSet");

            // The tables that referenced ExamSet are already gone. ExamSet still references
            // CsvImportSet, which is why that table comes after it.
            migrationBuilder.DropTable(
                name: "ExamSet");

            // Dropped last because ExamSet and SendLogSet were the tables referencing it, and both
            // are already gone.
            migrationBuilder.DropTable(
                name: "CsvImportSet");
        }
    }
}
