/*
 * Describes, for Entity Framework Core, the database model of HealthyDataDbContext: seven entity
 * types spread over five tables, with their columns, keys, indexes, relationships and the two
 * owned statistics blocks of an import. EF Core reads BuildModel when a new migration is added and
 * compares this model with the context's current model, and the difference becomes that
 * migration's steps. Entity types are named by string. Each type's properties are declared first,
 * and relationships and owned types follow in later blocks for the same entities. Every table
 * stays in the default schema, and every column type is either INTEGER or TEXT.
 */
using System;
using ObbeVia.DA;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace ObbeVia.DA.Migrations.HealthyDataDb
{
    [DbContext(typeof(HealthyDataDbContext))]
    partial class HealthyDataDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// EF Core calls this to rebuild the last known model; editing it by hand changes what the
        /// next added migration assumes already exists, so a mismatch with the real database leads
        /// to migrations that add or drop the wrong columns.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records the EF Core version that last wrote this model; it is metadata only and
            // creates or alters no table.
            modelBuilder.HasAnnotation("ProductVersion", "10.0.9");

            // Root of the exam hierarchy; every exam row, whatever its subtype, lands in ExamSet
            // with these base columns.
            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    // Integer key assigned by the database on insert, so a new exam has no real
                    // ExamID until SaveChanges completes; SendLog rows point at this value.
                    b.Property<int>("ExamID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Foreign key to the import that produced the exam; the relationship
                    // configured further down makes it required and cascading.
                    b.Property<int>("CsvImportID")
                        .HasColumnType("INTEGER");

                    // Email, MobilePhone and Password are NOT NULL columns, so inserting an exam
                    // with any of them null fails, while an empty string is accepted.
                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("MobilePhone")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Exam-level send status kept as an integer; each SendLog row has its own
                    // SendState column, so the two are stored independently.
                    b.Property<int>("SendState")
                        .HasColumnType("INTEGER");

                    // Discriminator column; every discriminator value must fit the 13-character
                    // length configured here.
                    b.Property<string>("SoftwareSystem")
                        .IsRequired()
                        .HasMaxLength(13)
                        .HasColumnType("TEXT");

                    b.HasKey("ExamID");

                    // Index on the foreign key, so finding or cascade-deleting the exams of one
                    // import does not have to read all of ExamSet.
                    b.HasIndex("CsvImportID");

                    // Passing null as the schema keeps the table in the default schema.
                    b.ToTable("ExamSet", (string)null);

                    // One table holds every exam type (table per hierarchy), and SoftwareSystem
                    // stores the subtype name: "QuadeNo", "MammaSoft" or "BaseExam". A row whose
                    // value matches none of these cannot be materialized, so new subtypes need a
                    // new value here.
                    b.HasDiscriminator<string>("SoftwareSystem").HasValue("BaseExam");

                    // Makes the table-per-hierarchy mapping explicit, so QuadeNoExam and
                    // MammaSoftExam add their columns to ExamSet instead of getting tables of
                    // their own.
                    b.UseTphMappingStrategy();
                });

            // One row per CSV import; its two statistics blocks are stored as extra columns of
            // this same row, as configured in the owned types further down.
            modelBuilder.Entity("ObbeVia.BO.Common.CsvImport", b =>
                {
                    b.Property<int>("CsvImportID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Optional JSON kept as plain TEXT, so the database does not check its
                    // content.
                    b.Property<string>("CorrectionInfoJson")
                        .HasColumnType("TEXT");

                    b.Property<string>("FileName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable, so an import row can be saved before its time is known; DateTime
                    // values are stored as TEXT.
                    b.Property<DateTime?>("ImportDateTime")
                        .HasColumnType("TEXT");

                    // Import kind stored as an integer.
                    b.Property<int>("ImportType")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("updated")
                        .HasColumnType("INTEGER");

                    b.HasKey("CsvImportID");

                    b.ToTable("CsvImportSet", (string)null);
                });

            // Standalone contact record with no relationship to any other entity in this model;
            // its ScreeningID is a plain string with no foreign key or index.
            modelBuilder.Entity("ObbeVia.BO.Healthy.ContactData", b =>
                {
                    // Guid key generated on add: EF Core creates the Guid on the client when the
                    // key is unset, and the value is stored as TEXT.
                    b.Property<Guid>("ContactDataID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    // Non-nullable, so a record saved without setting it stores DateTime.MinValue.
                    b.Property<DateTime>("CreationDateTime")
                        .HasColumnType("TEXT");

                    // Email, MobilePhone, Password and ScreeningID are all NOT NULL, so each
                    // record needs a string in every one of them.
                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("MobilePhone")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ScreeningID")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("ContactDataID");

                    b.ToTable("ContactDataSet", (string)null);
                });

            // Log of forwarded mail with no relationship to other tables; Success and the optional
            // FailureReason together describe the outcome.
            modelBuilder.Entity("ObbeVia.BO.Healthy.MailForwardLog", b =>
                {
                    b.Property<int>("MailForwardLogID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Optional here, unlike SendLog's FailureReason, which is required.
                    b.Property<string>("FailureReason")
                        .HasColumnType("TEXT");

                    // Non-nullable time stored as TEXT; an unset value saves as DateTime.MinValue.
                    b.Property<DateTime>("ForwardedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("ForwardedTo")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // ImapUniqueId and MessageId are both required strings, so a log row cannot be
                    // saved without either identifier.
                    b.Property<string>("ImapUniqueId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("MessageId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Stored in an INTEGER column, holding 0 for false and 1 for true.
                    b.Property<bool>("Success")
                        .HasColumnType("INTEGER");

                    b.HasKey("MailForwardLogID");

                    b.ToTable("MailForwardLogSet", (string)null);
                });

            // Send record tied to exactly one exam through ExamID; its relationship is configured
            // further down.
            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
                    b.Property<int>("SendLogID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ExamID")
                        .HasColumnType("INTEGER");

                    // FailureDate and SendDateTime are nullable while FailureReason is required,
                    // so a row without any failure still has to carry a FailureReason string, for
                    // example an empty one.
                    b.Property<DateTime?>("FailureDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("FailureReason")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Required, so every send record names a recipient string.
                    b.Property<string>("Recipient")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("SendDateTime")
                        .HasColumnType("TEXT");

                    // Per-record send status kept as an integer, independent of the exam's own
                    // SendState column.
                    b.Property<int>("SendState")
                        .HasColumnType("INTEGER");

                    b.HasKey("SendLogID");

                    // Index backing the Exam relationship; it is used when an exam's SendLogs are
                    // loaded and when they are cascade-deleted.
                    b.HasIndex("ExamID");

                    b.ToTable("SendLogSet", (string)null);
                });

            // First exam subtype; its columns exist in ExamSet but hold values only on rows that
            // use this type's discriminator.
            modelBuilder.Entity("ObbeVia.BO.QuadeNoExam", b =>
                {
                    // Inherits ExamID, CsvImportID and the other base columns; every property
                    // added below becomes another column of ExamSet.
                    b.HasBaseType("ObbeVia.BO.BaseExam");

                    // AufnahmeDatum and TeilnehmerinGeburtsdatum are DateOnly values kept as TEXT
                    // and are the only optional fields of this subtype.
                    b.Property<DateOnly?>("AufnahmeDatum")
                        .HasColumnType("TEXT");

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

                    // Rows with SoftwareSystem = "QuadeNo" load as QuadeNoExam. Its columns share
                    // ExamSet with MammaSoftExam's, so in the database they must allow null for
                    // rows of the other type, even though they are required on the entity.
                    b.HasDiscriminator().HasValue("QuadeNo");
                });

            // Second exam subtype; apart from its three date fields, every property is a required
            // string stored as TEXT.
            modelBuilder.Entity("ObbeVia.BO.MammaSoftExam", b =>
                {
                    // Shares ExamSet, key and send logs with BaseExam; only the discriminator
                    // value tells it apart from QuadeNoExam.
                    b.HasBaseType("ObbeVia.BO.BaseExam");

                    // Abklaerungstermin keeps a time of day as a nullable DateTime, while
                    // Geburtsdatum and Untersuchungsdatum hold only a date as nullable DateOnly.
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

                    // The FA and HA groups each have the same fourteen fields and differ only in
                    // prefix; each group has its own columns, so a change to one group's field has
                    // to be repeated in the other.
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

                    // This ScreeningID is a column of the exam subtype, separate from
                    // ContactData's column of the same name; no key or index joins the two.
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

                    // Rows with SoftwareSystem set to "MammaSoft" load as MammaSoftExam, so this
                    // string has to stay in step with the values already stored in ExamSet.
                    b.HasDiscriminator().HasValue("MammaSoft");
                });

            // Relationships are configured in a second pass over BaseExam, after all entity types
            // exist, so the foreign key can refer to CsvImport.
            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    // Required many-to-one with no collection on the CsvImport side: each exam
                    // belongs to one import, and deleting an import deletes its exams, which in
                    // turn deletes their SendLogs.
                    b.HasOne("ObbeVia.BO.Common.CsvImport", "CsvImport")
                        .WithMany()
                        .HasForeignKey("CsvImportID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("CsvImport");
                });

            modelBuilder.Entity("ObbeVia.BO.Common.CsvImport", b =>
                {
                    // DoctorsStats is a CsvImportStats owned by the import and stored in
                    // CsvImportSet itself under the same CsvImportID, so no separate table or join
                    // is involved.
                    b.OwnsOne("ObbeVia.BO.Common.CsvImportStats", "DoctorsStats", b1 =>
                        {
                            b1.Property<int>("CsvImportID")
                                .HasColumnType("INTEGER");

                            // Explicit column names give each owned copy its own prefix: a
                            // DoctorsStats.deleted value of 3 is stored as doctorsDeleted = 3,
                            // while ExamsStats.deleted goes to examsDeleted.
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

                            // The owned block's key is the owner's key, so there is exactly one
                            // DoctorsStats per import row.
                            b1.HasKey("CsvImportID");

                            b1.ToTable("CsvImportSet", (string)null);

                            // Ties the owned block back to its CsvImport through that same
                            // CsvImportID column.
                            b1.WithOwner()
                                .HasForeignKey("CsvImportID");
                        });

                    // The same CsvImportStats type is mapped a second time with the exams prefix;
                    // its eight counter columns must keep names distinct from the doctors block,
                    // or the two would clash in CsvImportSet.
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

                            b1.ToTable("CsvImportSet", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("CsvImportID");
                        });

                    // Marks both statistics blocks as required, so EF Core expects every import to
                    // carry both and creates them when loading even if every counter is 0.
                    b.Navigation("DoctorsStats")
                        .IsRequired();

                    b.Navigation("ExamsStats")
                        .IsRequired();
                });

            // Required many-to-one from a send record to its exam, with BaseExam.SendLogs as the
            // collection on the other side; deleting an exam deletes all of its SendLogs.
            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
                    b.HasOne("ObbeVia.BO.BaseExam", "Exam")
                        .WithMany("SendLogs")
                        .HasForeignKey("ExamID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Exam");
                });

            // Registers SendLogs as a navigation of BaseExam, so exams of either subtype can reach
            // their send records.
            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    b.Navigation("SendLogs");
                });
#pragma warning restore 612, 618
        }
    }
}
