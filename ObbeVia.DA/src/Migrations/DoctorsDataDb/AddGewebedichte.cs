/*
 * Adds a nullable TEXT column Gewebedichte to the shared ExamSet table, and Down removes it again
 * on rollback. The class also records the whole entity model as it stands once that column exists.
 * Only Up and Down touch the database. EF Core runs migrations in the order of their IDs and
 * writes each applied ID to its history table, so Down runs only when a database is rolled back
 * past this step. BuildTargetModel creates nothing: it describes entities, keys, owned types and
 * relationships for the context named in the attribute. That model maps three exam classes to one
 * table told apart by SoftwareSystem, doctors with owned address and lookup data, imports with
 * owned counters, and send logs that can point at all three.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace ObbeVia.DA.Migrations.DoctorsDataDb
{
    /// <summary>
    /// Ties this migration to DoctorsDataDbContext, so migration tooling for that context applies
    /// it and tooling for other contexts ignores it. The ID in the Migration attribute sets its
    /// place among the other migrations and is the value recorded as applied. Changing the ID after
    /// it has run would make EF Core treat it as a new, unapplied step.
    /// </summary>
    [DbContext(typeof(DoctorsDataDbContext))]
    [Migration("20260715131246_AddGewebedichte")]
    public class AddGewebedichte : Migration
    {
        /// <summary>
        /// Runs once per database when migrating forward. Nothing copies data into the new column,
        /// so every ExamSet row that exists at that moment reads back null for Gewebedichte until
        /// code writes a value, including QuadeNo rows imported earlier.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable so that rows already in ExamSet, including those of the other
            // exam type sharing this table, stay valid without a default value. Only QuadeNo rows
            // carry this field in the model.
            migrationBuilder.AddColumn<string>(
                name: "Gewebedichte",
                table: "ExamSet",
                type: "TEXT",
                nullable: true);
        }

        /// <summary>
        /// Reverses Up by removing the column. Any Gewebedichte values stored since Up ran are
        /// lost. Running Up again afterwards brings the column back empty for every row.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only the name and table are needed here; the type and nullability given in Up are
            // not repeated.
            migrationBuilder.DropColumn(
                name: "Gewebedichte",
                table: "ExamSet");
        }

        /// <summary>
        /// Describes the complete model after Up has run and changes nothing in the database, so it
        /// must match the schema Up leaves behind. Each entity is first declared with its columns,
        /// keys and indexes. The later blocks revisit entities by name to add relationships, owned
        /// types and navigations, so one entity's full mapping is spread over several blocks.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Metadata only: it tags the model with an EF Core version, and no table or column
            // depends on it.
            modelBuilder.HasAnnotation("ProductVersion", "10.0.9");

            // Root of the exam hierarchy. Its properties are the shared columns that every exam
            // row fills, whatever its subtype.
            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
            {
                // The database assigns the key on insert, so a new exam's ExamID is final only
                // after the save that inserts it.
                b.Property<int>("ExamID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Foreign key to the import the exam came from. It is a non-null int and the
                // relationship below is required, so every exam belongs to exactly one CsvImport.
                b.Property<int>("CsvImportID")
                    .HasColumnType("INTEGER");

                // Email, MobilePhone and Password are required, so an insert with null fails.
                // Required only rules out null, so an empty string still passes.
                b.Property<string>("Email")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("MobilePhone")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Password")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // SendState is a non-null INTEGER here. SendLog and Doctor carry a column of the
                // same name, but each row keeps its own value.
                b.Property<int>("SendState")
                    .HasColumnType("INTEGER");

                // HasMaxLength(13) caps the discriminator. The longest current value, MammaSoft,
                // has 9 characters and BaseExam has 8, so any new subtype value must stay within
                // 13 characters.
                b.Property<string>("SoftwareSystem")
                    .IsRequired()
                    .HasMaxLength(13)
                    .HasColumnType("TEXT");

                b.HasKey("ExamID");

                // Index on the foreign key, so finding the exams of one import, and cascading an
                // import delete to them, does not scan the whole table.
                b.HasIndex("CsvImportID");

                b.ToTable("ExamSet");

                // All exam types share one table. The SoftwareSystem string decides which class a
                // row loads as, so the values "BaseExam", "QuadeNo" and "MammaSoft" must stay stable
                // once rows exist.
                b.HasDiscriminator<string>("SoftwareSystem").HasValue("BaseExam");

                // Keeps every subtype in ExamSet. A subtype's columns hold null on rows of other
                // subtypes, so those columns are nullable in the table even where the model marks
                // the property required.
                b.UseTphMappingStrategy();
            });

            // Import record. Exams and send logs point at it, and its two owned counter sets are
            // stored as extra columns of this same table, configured further down.
            modelBuilder.Entity("ObbeVia.BO.Common.CsvImport", b =>
            {
                b.Property<int>("CsvImportID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // CorrectionInfoJson has no IsRequired, so imports without correction data store
                // null here.
                b.Property<string>("CorrectionInfoJson")
                    .HasColumnType("TEXT");

                b.Property<string>("FileName")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // Nullable DateTime held as TEXT, so readers must handle an import that has no
                // recorded time.
                b.Property<DateTime?>("ImportDateTime")
                    .HasColumnType("TEXT");

                b.Property<int>("ImportType")
                    .HasColumnType("INTEGER");

                // doctorsGrouped and updated are non-null booleans stored as INTEGER. Their
                // lower-case names are used unchanged as column names.
                b.Property<bool>("doctorsGrouped")
                    .HasColumnType("INTEGER");

                b.Property<bool>("updated")
                    .HasColumnType("INTEGER");

                b.HasKey("CsvImportID");

                b.ToTable("CsvImportSet");
            });

            // Doctors are keyed by a string hash, not a database-assigned number. Code must set
            // NormalizedHash before inserting, and a second doctor with the same hash fails on the
            // primary key.
            modelBuilder.Entity("ObbeVia.BO.Doctors.Doctor", b =>
            {
                b.Property<string>("NormalizedHash")
                    .HasColumnType("TEXT");

                // Bsnr, Lanr and KimAddress are required, so each doctor row carries non-null
                // strings for them, possibly empty.
                b.Property<string>("Bsnr")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // Nullable self-reference. Null means this doctor points at no other doctor. A
                // value links it, through CanonicalDoctor, to another DoctorSet row whose key must
                // exist.
                b.Property<string>("CanonicalDoctorNormalizedHash")
                    .HasColumnType("TEXT");

                b.Property<bool>("ExcludeFromKim")
                    .HasColumnType("INTEGER");

                b.Property<string>("KimAddress")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // KimAddressFailureReason may be null, unlike KimAddress itself.
                b.Property<string>("KimAddressFailureReason")
                    .HasColumnType("TEXT");

                b.Property<string>("Lanr")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // LastUpdateDateTime is a non-null DateTime, so every doctor row stores a value
                // here, even if it is only the default.
                b.Property<DateTime>("LastUpdateDateTime")
                    .HasColumnType("TEXT");

                // MailSendingMode and OutputMode are nullable ints, so null stays distinct from
                // every stored number, zero included.
                b.Property<int?>("MailSendingMode")
                    .HasColumnType("INTEGER");

                b.Property<int?>("OutputMode")
                    .HasColumnType("INTEGER");

                // Primitive collection held in one TEXT column. EF Core stores such a collection
                // serialised, so its ids cannot be joined or indexed as separate rows. Because it
                // is required, an empty collection is stored rather than null.
                b.PrimitiveCollection<string>("SendCsvImportIds")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<int>("SendState")
                    .HasColumnType("INTEGER");

                b.Property<int>("Type")
                    .HasColumnType("INTEGER");

                b.HasKey("NormalizedHash");

                // Index on the self-reference, so loading all doctors that point at one doctor
                // avoids a full scan.
                b.HasIndex("CanonicalDoctorNormalizedHash");

                b.ToTable("DoctorSet");
            });

            // Join entity between doctors and exams. It has no key column of its own.
            modelBuilder.Entity("ObbeVia.BO.Doctors.DoctorExamLink", b =>
            {
                b.Property<string>("DoctorNormalizedHash")
                    .HasColumnType("TEXT");

                b.Property<int>("ExamID")
                    .HasColumnType("INTEGER");

                // AliasNormalizedHash is nullable and outside the key, so it can be set or left
                // null without affecting which pairs are unique. No relationship is configured on
                // it here.
                b.Property<string>("AliasNormalizedHash")
                    .HasColumnType("TEXT");

                // Composite key: each doctor–exam pair can be linked at most once, and adding the
                // same pair again fails on the key.
                b.HasKey("DoctorNormalizedHash", "ExamID");

                // The composite key begins with DoctorNormalizedHash, so lookups by exam alone
                // need this separate index.
                b.HasIndex("ExamID");

                // Passing (string)null as the schema leaves it unset. The table is named
                // DoctorExam, which differs from the class name.
                b.ToTable("DoctorExam", (string)null);
            });

            // Pairs of doctor hashes stored as a table of their own. Neither column is a foreign
            // key here, so deleting a doctor leaves its entries in place.
            modelBuilder.Entity("ObbeVia.BO.Doctors.DoctorSimilarityIgnore", b =>
            {
                b.Property<string>("NormalizedHashA")
                    .HasColumnType("TEXT");

                b.Property<string>("NormalizedHashB")
                    .HasColumnType("TEXT");

                // CreatedAtUtc is a non-null DateTime stored as TEXT.
                b.Property<DateTime>("CreatedAtUtc")
                    .HasColumnType("TEXT");

                // The key is the ordered pair (NormalizedHashA, NormalizedHashB). Storing (x, y)
                // does not block storing (y, x), so code must look a pair up in the same order it
                // was written in.
                b.HasKey("NormalizedHashA", "NormalizedHashB");

                b.ToTable("DoctorSimilarityIgnore", (string)null);
            });

            // Each row records one send, with a recipient, a state and optional dates, and can
            // point at an import, a doctor and an exam.
            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
            {
                b.Property<int>("SendLogID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("AliasNormalizedHash")
                    .HasColumnType("TEXT");

                // CsvImportID, DoctorNormalizedHash and ExamID are all nullable, so an entry may
                // point at any subset of import, doctor and exam, or none of them.
                b.Property<int?>("CsvImportID")
                    .HasColumnType("INTEGER");

                b.Property<string>("DoctorNormalizedHash")
                    .HasColumnType("TEXT");

                b.Property<int?>("ExamID")
                    .HasColumnType("INTEGER");

                b.Property<DateTime?>("FailureDate")
                    .HasColumnType("TEXT");

                // FailureReason is required even though FailureDate is nullable, so an entry with
                // no failure date still needs a non-null reason string.
                b.Property<string>("FailureReason")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<int?>("MailSendingMode")
                    .HasColumnType("INTEGER");

                b.Property<string>("Recipient")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // SendDateTime may be null, while SendState is always stored.
                b.Property<DateTime?>("SendDateTime")
                    .HasColumnType("TEXT");

                b.Property<int>("SendState")
                    .HasColumnType("INTEGER");

                b.HasKey("SendLogID");

                // There is one index per link column. AliasNormalizedHash is indexed but, unlike
                // the other three, has no relationship, so no database constraint ties it to a
                // doctor.
                b.HasIndex("AliasNormalizedHash");

                b.HasIndex("CsvImportID");

                b.HasIndex("DoctorNormalizedHash");

                b.HasIndex("ExamID");

                b.ToTable("SendLogSet");
            });

            // First exam subtype in ExamSet. Its columns are added to that table and hold null on
            // rows of the other exam types.
            modelBuilder.Entity("ObbeVia.BO.QuadeNoExam", b =>
            {
                b.HasBaseType("ObbeVia.BO.BaseExam");

                // AufnahmeDatum and TeilnehmerinGeburtsdatum are DateOnly? values stored as TEXT,
                // and both accept null.
                b.Property<DateOnly?>("AufnahmeDatum")
                    .HasColumnType("TEXT");

                // Matches the column added in Up by name and TEXT type. Renaming or retyping one
                // without the other would put the model and the table out of step.
                b.Property<string>("Gewebedichte")
                    .IsRequired()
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

                b.Property<DateOnly?>("TeilnehmerinGeburtsdatum")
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

                // Rows whose SoftwareSystem equals "QuadeNo" materialise as this type.
                b.HasDiscriminator().HasValue("QuadeNo");
            });

            // Second exam subtype in ExamSet. Its many required string columns are still nullable
            // in the table, and QuadeNo rows hold null in all of them.
            modelBuilder.Entity("ObbeVia.BO.MammaSoftExam", b =>
            {
                b.HasBaseType("ObbeVia.BO.BaseExam");

                // Abklaerungstermin is a DateTime, so it keeps a time of day, unlike the DateOnly
                // properties of this type.
                b.Property<DateTime?>("Abklaerungstermin")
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

                // The FA and HA properties form two parallel groups with the same suffixes, one
                // column each. A field added to one group gets no matching column in the other
                // unless it is declared there too.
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

                // Geburtsdatum, Untersuchungsdatum and Abklaerungstermin are the only nullable
                // properties of this type; every string here is required.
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

                // Rows whose SoftwareSystem is MammaSoft load as this type. The value must differ
                // from QuadeNo and BaseExam so that each row maps to exactly one class.
                b.HasDiscriminator().HasValue("MammaSoft");
            });

            // Second block for BaseExam: it adds the link to the import declared above.
            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
            {
                // Required and cascading. Deleting an import deletes its exams, and the exam
                // relationships below then remove their DoctorExam links and send logs. Example:
                // an import with 3 exams, each linked to 2 doctors, takes those 3 exams and 6
                // DoctorExam rows with it, while the doctors remain.
                b.HasOne("ObbeVia.BO.Common.CsvImport", "CsvImport")
                    .WithMany()
                    .HasForeignKey("CsvImportID")
                    .IsRequired()
                    .OnDelete(DeleteBehavior.Cascade);

                b.Navigation("CsvImport");
            });

            modelBuilder.Entity("ObbeVia.BO.Common.CsvImport", b =>
            {
                // Table splitting: DoctorsStats shares CsvImportID with its owner as its key and
                // is stored as columns of CsvImportSet, not in a table of its own.
                b.OwnsOne("ObbeVia.BO.Common.CsvImportStats", "DoctorsStats", b1 =>
                {
                    b1.Property<int>("CsvImportID")
                        .HasColumnType("INTEGER");

                    // Both owned counter sets use the same property names, so each gets an
                    // explicit prefixed column name: doctors here and exams below. Changing a name
                    // here needs a migration that renames the column, or the mapping no longer
                    // finds it.
                    b1.Property<int>("deleted")
                        .HasColumnType("INTEGER")
                        .HasColumnName("doctorsDeleted");

                    b1.Property<int>("duplicates")
                        .HasColumnType("INTEGER")
                        .HasColumnName("doctorsDuplicates");

                    b1.Property<int>("imported")
                        .HasColumnType("INTEGER")
                        .HasColumnName("doctorsImported");

                    b1.Property<int>("mailed")
                        .HasColumnType("INTEGER")
                        .HasColumnName("doctorsMailed");

                    b1.Property<int>("mailedLater")
                        .HasColumnType("INTEGER")
                        .HasColumnName("doctorsMailedLater");

                    b1.Property<int>("printed")
                        .HasColumnType("INTEGER")
                        .HasColumnName("doctorsPrinted");

                    b1.Property<int>("printedLater")
                        .HasColumnType("INTEGER")
                        .HasColumnName("doctorsPrintedLater");

                    b1.Property<int>("returned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("doctorsReturned");

                    b1.HasKey("CsvImportID");

                    b1.ToTable("CsvImportSet");

                    // The owner key doubles as the owned key, so each import row has exactly one
                    // DoctorsStats.
                    b1.WithOwner()
                        .HasForeignKey("CsvImportID");
                });

                // Same layout as DoctorsStats, also stored in CsvImportSet but with exams-prefixed
                // columns.
                b.OwnsOne("ObbeVia.BO.Common.CsvImportStats", "ExamsStats", b1 =>
                {
                    b1.Property<int>("CsvImportID")
                        .HasColumnType("INTEGER");

                    b1.Property<int>("deleted")
                        .HasColumnType("INTEGER")
                        .HasColumnName("examsDeleted");

                    b1.Property<int>("duplicates")
                        .HasColumnType("INTEGER")
                        .HasColumnName("examsDuplicates");

                    b1.Property<int>("imported")
                        .HasColumnType("INTEGER")
                        .HasColumnName("examsImported");

                    b1.Property<int>("mailed")
                        .HasColumnType("INTEGER")
                        .HasColumnName("examsMailed");

                    b1.Property<int>("mailedLater")
                        .HasColumnType("INTEGER")
                        .HasColumnName("examsMailedLater");

                    b1.Property<int>("printed")
                        .HasColumnType("INTEGER")
                        .HasColumnName("examsPrinted");

                    b1.Property<int>("printedLater")
                        .HasColumnType("INTEGER")
                        .HasColumnName("examsPrintedLater");

                    b1.Property<int>("returned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("examsReturned");

                    b1.HasKey("CsvImportID");

                    b1.ToTable("CsvImportSet");

                    b1.WithOwner()
                        .HasForeignKey("CsvImportID");
                });

                // Both counter sets are required, so a loaded CsvImport always has both, never
                // null.
                b.Navigation("DoctorsStats")
                    .IsRequired();

                b.Navigation("ExamsStats")
                    .IsRequired();
            });

            modelBuilder.Entity("ObbeVia.BO.Doctors.Doctor", b =>
            {
                // Self-reference with Restrict. Deleting a doctor that other doctors still point
                // at through CanonicalDoctorNormalizedHash fails instead of cascading, so those
                // references must be cleared or moved first. The delete also cascades to
                // DoctorExam and SendLog, so the Restrict check blocks the whole delete.
                b.HasOne("ObbeVia.BO.Doctors.Doctor", "CanonicalDoctor")
                    .WithMany("AliasAddresses")
                    .HasForeignKey("CanonicalDoctorNormalizedHash")
                    .OnDelete(DeleteBehavior.Restrict);

                // Address and AddressNormalized are two owned copies of DoctorAddress, both stored
                // in DoctorSet and told apart by the Address_ and AddressNormalized_ column
                // prefixes.
                b.OwnsOne("ObbeVia.BO.Doctors.DoctorAddress", "Address", b1 =>
                {
                    b1.Property<string>("DoctorNormalizedHash")
                        .HasColumnType("TEXT");

                    b1.Property<string>("AnredeFoermlich")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_AnredeFoermlich");

                    b1.Property<string>("AnredeKollegial")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_AnredeKollegial");

                    b1.Property<string>("Anschriftenzeile1")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Anschriftenzeile1");

                    b1.Property<string>("Anschriftenzeile2")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Anschriftenzeile2");

                    b1.Property<string>("Fax")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Fax");

                    b1.Property<string>("Geschlecht")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Geschlecht");

                    b1.Property<string>("Mail")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Mail");

                    b1.Property<string>("Nachname")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Nachname");

                    b1.Property<string>("Namenszusatz")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Namenszusatz");

                    b1.Property<string>("Ort")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Ort");

                    b1.Property<string>("PLZ")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_PLZ");

                    // Unlike its siblings, StandortName has no explicit column name, so EF Core
                    // derives the column name by its own convention for owned properties.
                    b1.Property<string>("StandortName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b1.Property<string>("StrasseHnr")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_StrasseHnr");

                    b1.Property<string>("Telefon")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Telefon");

                    b1.Property<string>("Titel")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Titel");

                    b1.Property<string>("Vorname")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_Vorname");

                    b1.Property<string>("ZwischenTitel")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Address_ZwischenTitel");

                    // The owned key equals the doctor key, giving one address per doctor row.
                    b1.HasKey("DoctorNormalizedHash");

                    b1.ToTable("DoctorSet");

                    b1.WithOwner()
                        .HasForeignKey("DoctorNormalizedHash");
                });

                // Same property set as Address, stored in DoctorSet under the AddressNormalized_
                // prefix. StandortName again has no explicit name.
                b.OwnsOne("ObbeVia.BO.Doctors.DoctorAddress", "AddressNormalized", b1 =>
                {
                    b1.Property<string>("DoctorNormalizedHash")
                        .HasColumnType("TEXT");

                    b1.Property<string>("AnredeFoermlich")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_AnredeFoermlich");

                    b1.Property<string>("AnredeKollegial")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_AnredeKollegial");

                    b1.Property<string>("Anschriftenzeile1")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Anschriftenzeile1");

                    b1.Property<string>("Anschriftenzeile2")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Anschriftenzeile2");

                    b1.Property<string>("Fax")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Fax");

                    b1.Property<string>("Geschlecht")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Geschlecht");

                    b1.Property<string>("Mail")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Mail");

                    b1.Property<string>("Nachname")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Nachname");

                    b1.Property<string>("Namenszusatz")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Namenszusatz");

                    b1.Property<string>("Ort")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Ort");

                    b1.Property<string>("PLZ")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_PLZ");

                    b1.Property<string>("StandortName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b1.Property<string>("StrasseHnr")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_StrasseHnr");

                    b1.Property<string>("Telefon")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Telefon");

                    b1.Property<string>("Titel")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Titel");

                    b1.Property<string>("Vorname")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_Vorname");

                    b1.Property<string>("ZwischenTitel")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AddressNormalized_ZwischenTitel");

                    b1.HasKey("DoctorNormalizedHash");

                    b1.ToTable("DoctorSet");

                    b1.WithOwner()
                        .HasForeignKey("DoctorNormalizedHash");
                });

                // Owned collection in its own table, DoctorInvalidKimAddresses. Each entry has a
                // database-assigned id and is tied to a doctor by DoctorNormalizedHash. As an
                // owned entity, it is removed together with its doctor.
                b.OwnsMany("ObbeVia.BO.Doctors.KimAddressInvalidEntry", "InvalidKimAddresses", b1 =>
                {
                    b1.Property<int>("InvalidKimAddressId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b1.Property<DateTime>("CreatedAtUtc")
                        .HasColumnType("TEXT");

                    b1.Property<string>("DoctorNormalizedHash")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b1.Property<string>("KimAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b1.Property<DateTime>("LastUpdatedAtUtc")
                        .HasColumnType("TEXT");

                    b1.Property<string>("Note")
                        .HasColumnType("TEXT");

                    // Reason and SoftBounceCount are non-null integers, so every entry stores a
                    // number for both, zero included.
                    b1.Property<int>("Reason")
                        .HasColumnType("INTEGER");

                    b1.Property<int>("SoftBounceCount")
                        .HasColumnType("INTEGER");

                    b1.HasKey("InvalidKimAddressId");

                    // Index on the owner key, so loading one doctor's entries avoids a full scan.
                    b1.HasIndex("DoctorNormalizedHash");

                    b1.ToTable("DoctorInvalidKimAddresses", (string)null);

                    b1.WithOwner()
                        .HasForeignKey("DoctorNormalizedHash");
                });

                // LdapResults also live in their own table, keyed by a database-assigned id and
                // indexed by doctor, like InvalidKimAddresses.
                b.OwnsMany("ObbeVia.BO.Doctors.LdapResult", "LdapResults", b1 =>
                {
                    b1.Property<int>("LdapResultId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // The Attributes property is stored in the column AttributesJson. Because the
                    // names differ, SQL written against the table must use the column name.
                    b1.Property<string>("Attributes")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("AttributesJson");

                    b1.Property<string>("Dn")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Dn");

                    b1.Property<string>("DoctorNormalizedHash")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b1.Property<string>("Filter")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("Filter");

                    // Ratio is a non-null integer with no range enforced by the model.
                    b1.Property<int>("Ratio")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("SimilarityScores")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b1.HasKey("LdapResultId");

                    b1.HasIndex("DoctorNormalizedHash");

                    b1.ToTable("DoctorLdapResults", (string)null);

                    b1.WithOwner()
                        .HasForeignKey("DoctorNormalizedHash");
                });

                // Both address parts are required, so a Doctor row always materialises with
                // Address and AddressNormalized set.
                b.Navigation("Address")
                    .IsRequired();

                b.Navigation("AddressNormalized")
                    .IsRequired();

                // CanonicalDoctor is optional and may be null. InvalidKimAddresses and LdapResults
                // are collections that may be empty.
                b.Navigation("CanonicalDoctor");

                b.Navigation("InvalidKimAddresses");

                b.Navigation("LdapResults");
            });

            modelBuilder.Entity("ObbeVia.BO.Doctors.DoctorExamLink", b =>
            {
                // The join entity has no navigations on either side (null), so links are reached
                // only through queries on DoctorExam. Both relationships cascade, so deleting a
                // doctor or an exam removes its links.
                b.HasOne("ObbeVia.BO.Doctors.Doctor", null)
                    .WithMany()
                    .HasForeignKey("DoctorNormalizedHash")
                    .IsRequired()
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("ObbeVia.BO.BaseExam", null)
                    .WithMany()
                    .HasForeignKey("ExamID")
                    .IsRequired()
                    .OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
            {
                // All three relationships are optional because the foreign keys are nullable, yet
                // all cascade. Deleting an import, a doctor or an exam also deletes the send logs
                // pointing at it. Deleting an import also reaches the logs of its exams.
                b.HasOne("ObbeVia.BO.Common.CsvImport", "CsvImport")
                    .WithMany()
                    .HasForeignKey("CsvImportID")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("ObbeVia.BO.Doctors.Doctor", "Doctor")
                    .WithMany("SendLogs")
                    .HasForeignKey("DoctorNormalizedHash")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("ObbeVia.BO.BaseExam", "Exam")
                    .WithMany("SendLogs")
                    .HasForeignKey("ExamID")
                    .OnDelete(DeleteBehavior.Cascade);

                b.Navigation("CsvImport");

                b.Navigation("Doctor");

                b.Navigation("Exam");
            });

            // SendLogs is the collection side of SendLog.Exam, listing the entries whose ExamID
            // names this exam.
            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
            {
                b.Navigation("SendLogs");
            });

            // AliasAddresses is the collection side of CanonicalDoctor: it lists the doctors whose
            // CanonicalDoctorNormalizedHash names this doctor. SendLogs does the same for
            // SendLog.Doctor.
            modelBuilder.Entity("ObbeVia.BO.Doctors.Doctor", b =>
            {
                b.Navigation("AliasAddresses");

                b.Navigation("SendLogs");
            });
        }
    }
}
