/*
 * Describes, for Entity Framework Core migrations, the database schema that AbnormalDataDbContext
 * currently maps: which tables exist, their columns and keys, and how rows relate to each other.
 * The migrations tool compares this model against the entity classes whenever a new migration is
 * added, so the snapshot must stay in step with the last migration rather than be edited by hand.
 * Exams of two kinds share one table and are told apart by a text column; each exam belongs to one
 * CSV import and can collect many send-log rows. Each CSV import also carries two sets of
 * counters, stored as extra columns of its own row. Contact data stands alone with no
 * relationships.
 */
using System;
using ObbeVia.DA;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace ObbeVia.DA.Migrations.AbnormalDataDb
{
    /// <summary>
    /// Binds this snapshot to AbnormalDataDbContext, so the tooling uses it only for migrations of
    /// that context and not for any other context in the assembly.
    /// </summary>
    [DbContext(typeof(AbnormalDataDbContext))]
    class AbnormalDataDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Builds the whole model in three passes: first each entity's columns and keys, then the
        /// relationships and owned types, and finally the inverse navigations. EF merges repeated
        /// Entity calls for the same type name into one entity.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records which EF Core tools version wrote the snapshot; the runtime does not read it
            // when mapping entities.
            modelBuilder.HasAnnotation("ProductVersion", "10.0.15");

            // Base type of the exam hierarchy; its columns, and those of both derived exam types,
            // all live in the ExamSet table.
            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    // Integer key whose value the database assigns on insert, so new exams are
                    // saved with a default ExamID and read the real value back afterward.
                    b.Property<int>("ExamID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Non-nullable foreign key to CsvImportSet, so every exam row must point at an
                    // existing import.
                    b.Property<int>("CsvImportID")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("MobilePhone")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SendState")
                        .HasColumnType("INTEGER");

                    // Holds the discriminator, so it is always filled in by EF. The 13-character
                    // limit fits every value used here: "BaseExam" has 8 characters, "MammaSoft" 9
                    // and "QuadeNo" 7. A new exam type whose name is longer than 13 characters
                    // needs a wider column.
                    b.Property<string>("SoftwareSystem")
                        .IsRequired()
                        .HasMaxLength(13)
                        .HasColumnType("TEXT");

                    b.HasKey("ExamID");

                    // Index on the foreign key, which makes it fast to look up the exams of one
                    // import and to check the restrict rule when an import is deleted.
                    b.HasIndex("CsvImportID");

                    b.ToTable("ExamSet");

                    // Reuses the SoftwareSystem property as the discriminator column; rows for the
                    // base type itself store "BaseExam".
                    b.HasDiscriminator<string>("SoftwareSystem").HasValue("BaseExam");

                    // Table-per-hierarchy mapping: one table, one row per exam, and the
                    // discriminator decides which CLR type EF materializes.
                    b.UseTphMappingStrategy();
                });

            // One row per imported CSV file; exams point back at it through CsvImportID.
            modelBuilder.Entity("ObbeVia.BO.Common.CsvImport", b =>
                {
                    b.Property<int>("CsvImportID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Nullable, as is ImportDateTime below, so an import row can be saved before
                    // either value is known.
                    b.Property<string>("CorrectionInfoJson")
                        .HasColumnType("TEXT");

                    b.Property<string>("FileName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("ImportDateTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("ImportType")
                        .HasColumnType("INTEGER");

                    // Boolean flag kept in an INTEGER column; its lowercase name is the one EF
                    // uses for the column.
                    b.Property<bool>("updated")
                        .HasColumnType("INTEGER");

                    b.HasKey("CsvImportID");

                    b.ToTable("CsvImportSet");
                });

            // Contact details keyed by a Guid, with no foreign keys to or from any other table in
            // this model.
            modelBuilder.Entity("ObbeVia.BO.Healthy.ContactData", b =>
                {
                    // Guid key created by EF on the client when the entity is added and stored as
                    // TEXT, so no database round trip is needed to learn it.
                    b.Property<Guid>("ContactDataID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    // Non-nullable, so a row saved without an explicit value gets the default
                    // DateTime.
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

                    b.Property<string>("ScreeningID")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("ContactDataID");

                    b.ToTable("ContactDataSet");
                });

            // Logs each send attempt for an exam; many rows may belong to one exam.
            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
                    b.Property<int>("SendLogID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("AliasNormalizedHash")
                        .HasColumnType("TEXT");

                    // Required foreign key to ExamSet; the index below supports reading every log
                    // of one exam.
                    b.Property<int>("ExamID")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("FailureDate")
                        .HasColumnType("TEXT");

                    // Required, so a row needs a non-null string here even when FailureDate, which
                    // is nullable, stays empty.
                    b.Property<string>("FailureReason")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable integer, so a log row can exist without a sending mode.
                    b.Property<int?>("MailSendingMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Recipient")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("SendDateTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("SendState")
                        .HasColumnType("INTEGER");

                    b.HasKey("SendLogID");

                    b.HasIndex("ExamID");

                    b.ToTable("SendLogSet");
                });

            // Derived exam type stored in ExamSet with discriminator value "MammaSoft".
            modelBuilder.Entity("ObbeVia.BO.MammaSoftExam", b =>
                {
                    b.HasBaseType("ObbeVia.BO.BaseExam");

                    // Every property of a derived type is nullable in the table, because rows of
                    // the other exam type leave these columns empty.
                    b.Property<DateTime?>("Abklaerungstermin")
                        .HasColumnType("TEXT");

                    b.Property<string>("Adresszusatz")
                        .HasColumnType("TEXT");

                    b.Property<string>("AnzahlVerwandteMitMammakarzinom")
                        .HasColumnType("TEXT");

                    b.Property<string>("AnzahlVerwandteMitOvarialkarzinom")
                        .HasColumnType("TEXT");

                    b.Property<string>("DruesenkoerperdichteLinks")
                        .HasColumnType("TEXT");

                    b.Property<string>("DruesenkoerperdichteRechts")
                        .HasColumnType("TEXT");

                    b.Property<string>("EmpfehlungLinks1")
                        .HasColumnType("TEXT");

                    b.Property<string>("EmpfehlungLinks2")
                        .HasColumnType("TEXT");

                    b.Property<string>("EmpfehlungRechts1")
                        .HasColumnType("TEXT");

                    b.Property<string>("EmpfehlungRechts2")
                        .HasColumnType("TEXT");

                    b.Property<string>("Erstbefund")
                        .HasColumnType("TEXT");

                    b.Property<string>("FAAnredeFoermlich")
                        .HasColumnType("TEXT");

                    b.Property<string>("FAAnredeKollegial")
                        .HasColumnType("TEXT");

                    b.Property<string>("FAErgebnismitteilung")
                        .HasColumnType("TEXT");

                    b.Property<string>("FAFax")
                        .HasColumnType("TEXT");

                    b.Property<string>("FAMail")
                        .HasColumnType("TEXT");

                    b.Property<string>("FANachname")
                        .HasColumnType("TEXT");

                    b.Property<string>("FANamenszusatz")
                        .HasColumnType("TEXT");

                    b.Property<string>("FAOrt")
                        .HasColumnType("TEXT");

                    b.Property<string>("FAPLZ")
                        .HasColumnType("TEXT");

                    b.Property<string>("FAStandortName")
                        .HasColumnType("TEXT");

                    b.Property<string>("FAStrasseHausnummer")
                        .HasColumnType("TEXT");

                    b.Property<string>("FATelefon")
                        .HasColumnType("TEXT");

                    b.Property<string>("FATitel")
                        .HasColumnType("TEXT");

                    b.Property<string>("FAVorname")
                        .HasColumnType("TEXT");

                    // DateOnly values are kept in TEXT columns, as are the DateTime values above.
                    b.Property<DateOnly?>("Geburtsdatum")
                        .HasColumnType("TEXT");

                    b.Property<string>("HAAnredeFoermlich")
                        .HasColumnType("TEXT");

                    b.Property<string>("HAAnredeKollegial")
                        .HasColumnType("TEXT");

                    b.Property<string>("HAErgebnismitteilung")
                        .HasColumnType("TEXT");

                    b.Property<string>("HAFax")
                        .HasColumnType("TEXT");

                    b.Property<string>("HAMail")
                        .HasColumnType("TEXT");

                    b.Property<string>("HANachname")
                        .HasColumnType("TEXT");

                    b.Property<string>("HANamenszusatz")
                        .HasColumnType("TEXT");

                    b.Property<string>("HAOrt")
                        .HasColumnType("TEXT");

                    b.Property<string>("HAPLZ")
                        .HasColumnType("TEXT");

                    b.Property<string>("HAStandortName")
                        .HasColumnType("TEXT");

                    b.Property<string>("HAStrasseHausnummer")
                        .HasColumnType("TEXT");

                    b.Property<string>("HATelefon")
                        .HasColumnType("TEXT");

                    b.Property<string>("HATitel")
                        .HasColumnType("TEXT");

                    b.Property<string>("HAVorname")
                        .HasColumnType("TEXT");

                    b.Property<string>("Konsensuskonferenz")
                        .HasColumnType("TEXT");

                    b.Property<string>("MEName")
                        .HasColumnType("TEXT");

                    b.Property<string>("Nachname")
                        .HasColumnType("TEXT");

                    b.Property<string>("Namenszusatz")
                        .HasColumnType("TEXT");

                    b.Property<string>("PLZ")
                        .HasColumnType("TEXT");

                    b.Property<string>("ScreeningID")
                        .HasColumnType("TEXT");

                    b.Property<string>("StrasseHausnummer")
                        .HasColumnType("TEXT");

                    b.Property<string>("Supervision")
                        .HasColumnType("TEXT");

                    b.Property<string>("Teilort")
                        .HasColumnType("TEXT");

                    b.Property<string>("Titel")
                        .HasColumnType("TEXT");

                    b.Property<DateOnly?>("Untersuchungsdatum")
                        .HasColumnType("TEXT");

                    b.Property<string>("Vorname")
                        .HasColumnType("TEXT");

                    b.Property<string>("Wohnort")
                        .HasColumnType("TEXT");

                    b.Property<string>("Zweitbefund")
                        .HasColumnType("TEXT");

                    // Rows whose SoftwareSystem equals "MammaSoft" are materialized as
                    // MammaSoftExam.
                    b.HasDiscriminator().HasValue("MammaSoft");
                });

            // Second derived exam type in ExamSet; its columns are likewise nullable, since
            // MammaSoft rows leave them empty.
            modelBuilder.Entity("ObbeVia.BO.QuadeNoExam", b =>
                {
                    b.HasBaseType("ObbeVia.BO.BaseExam");

                    b.Property<DateOnly?>("AufnahmeDatum")
                        .HasColumnType("TEXT");

                    b.Property<string>("Gewebedichte")
                        .HasColumnType("TEXT");

                    b.Property<string>("Mammographieeinheit")
                        .HasColumnType("TEXT");

                    b.Property<string>("Screeningfallnummer")
                        .HasColumnType("TEXT");

                    b.Property<string>("TeilnehmerinAnschriftenzusatz")
                        .HasColumnType("TEXT");

                    b.Property<DateOnly?>("TeilnehmerinGeburtsdatum")
                        .HasColumnType("TEXT");

                    b.Property<string>("TeilnehmerinNachname")
                        .HasColumnType("TEXT");

                    b.Property<string>("TeilnehmerinOrt")
                        .HasColumnType("TEXT");

                    b.Property<string>("TeilnehmerinPLZ")
                        .HasColumnType("TEXT");

                    b.Property<string>("TeilnehmerinStrasseHausnummer")
                        .HasColumnType("TEXT");

                    b.Property<string>("TeilnehmerinTitel")
                        .HasColumnType("TEXT");

                    b.Property<string>("TeilnehmerinVornamen")
                        .HasColumnType("TEXT");

                    // Rows whose SoftwareSystem equals "QuadeNo" are materialized as QuadeNoExam.
                    b.HasDiscriminator().HasValue("QuadeNo");
                });

            // Relationship pass for exams, run after every entity's columns have been declared.
            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    // Many exams per import with no collection on the import side. Restrict means
                    // deleting an import that still has exams fails instead of removing those
                    // exams.
                    b.HasOne("ObbeVia.BO.Common.CsvImport", "CsvImport")
                        .WithMany()
                        .HasForeignKey("CsvImportID")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    // Exposes the import as the CsvImport navigation on each exam.
                    b.Navigation("CsvImport");
                });

            // Adds two owned counter groups to CsvImport; both use the same CsvImportStats type.
            modelBuilder.Entity("ObbeVia.BO.Common.CsvImport", b =>
                {
                    // DoctorsStats is table-split into CsvImportSet, so its counters are columns
                    // of the import row rather than a separate table.
                    b.OwnsOne("ObbeVia.BO.Common.CsvImportStats", "DoctorsStats", b1 =>
                        {
                            b1.Property<int>("CsvImportID")
                                .HasColumnType("INTEGER");

                            // Explicit column names with a "doctors" prefix keep the two owned
                            // groups apart; both have properties named deleted, duplicates and so
                            // on, which would otherwise clash in one table.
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

                            // The owned type's key is the owner's CsvImportID, so each import has
                            // exactly one DoctorsStats row.
                            b1.HasKey("CsvImportID");

                            // Same table as the owner, which is what makes this table splitting
                            // rather than a separate stats table.
                            b1.ToTable("CsvImportSet");

                            // The shared key also serves as the link back to the owning import.
                            b1.WithOwner()
                                .HasForeignKey("CsvImportID");
                        });

                    // Same layout as DoctorsStats but with an "exams" prefix, giving, for example,
                    // examsImported next to doctorsImported in the same row.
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

                    // Required owned navigations: EF expects both counter groups to be present
                    // whenever an import is saved.
                    b.Navigation("DoctorsStats")
                        .IsRequired();

                    b.Navigation("ExamsStats")
                        .IsRequired();
                });

            // Relationship pass for send logs.
            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
                    // Each log must reference one exam, and the exam lists its logs in SendLogs.
                    // Restrict makes deleting an exam that still has logs fail rather than remove
                    // the logs.
                    b.HasOne("ObbeVia.BO.BaseExam", "Exam")
                        .WithMany("SendLogs")
                        .HasForeignKey("ExamID")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Exam");
                });

            // Declares SendLogs on the exam as the collection side of the relationship configured
            // from SendLog.
            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    b.Navigation("SendLogs");
                });
#pragma warning restore 612, 618
        }
    }
}
