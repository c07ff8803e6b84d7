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
    [Migration("20260810110729_AddMailForwardLog")]
    partial class AddMailForwardLog
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // The EF Core version that produced this snapshot; later migrations compare against
            // this model.
            modelBuilder.HasAnnotation("ProductVersion", "10.0.9");

            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    b.Property<int>("ExamID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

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

                    // The length limit of 13 must fit every discriminator value; "BaseExam" takes
                    // 8 characters and "MammaSoft" takes 9.
                    b.Property<string>("SoftwareSystem")
                        .IsRequired()
                        .HasMaxLength(13)
                        .HasColumnType("TEXT");

                    b.HasKey("ExamID");

                    // The foreign key is indexed so the cascade from CsvImport and filtering by
                    // import can find exam rows.
                    b.HasIndex("CsvImportID");

                    b.ToTable("ExamSet");

                    // Single table per hierarchy: SoftwareSystem decides which subclass a row
                    // loads as, so the stored value must match one of the HasValue strings
                    // exactly.
                    b.HasDiscriminator<string>("SoftwareSystem").HasValue("BaseExam");

                    // All subclass columns share ExamSet, so a column that one subclass lacks is
                    // left empty on the rows of the other subclass.
                    b.UseTphMappingStrategy();
                });

            modelBuilder.Entity("ObbeVia.BO.Common.CsvImport", b =>
                {
                    b.Property<int>("CsvImportID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("CorrectionInfoJson")
                        .HasColumnType("TEXT");

                    b.Property<string>("FileName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable, so an import row can exist before any import time is recorded.
                    b.Property<DateTime?>("ImportDateTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("ImportType")
                        .HasColumnType("INTEGER");

                    // The lowercase name is mapped as written; renaming the property renames the
                    // column.
                    b.Property<bool>("updated")
                        .HasColumnType("INTEGER");

                    b.HasKey("CsvImportID");

                    b.ToTable("CsvImportSet");
                });

            modelBuilder.Entity("ObbeVia.BO.Healthy.ContactData", b =>
                {
                    // A Guid key that EF creates on the client, stored as TEXT because SQLite has
                    // no native Guid type.
                    b.Property<Guid>("ContactDataID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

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

            // This has to match the table that Up creates column for column, or the next migration
            // generated would try to alter it.
            modelBuilder.Entity("ObbeVia.BO.Healthy.MailForwardLog", b =>
                {
                    // A generated integer key, with autoincrement set in the migration, so deleted
                    // ids are never handed out again.
                    b.Property<int>("MailForwardLogID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Nullable, so a successful forward can leave this empty; the other text
                    // columns are required.
                    b.Property<string>("FailureReason")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("ForwardedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("ForwardedTo")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ImapUniqueId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("MessageId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Success")
                        .HasColumnType("INTEGER");

                    b.HasKey("MailForwardLogID");

                    b.ToTable("MailForwardLogSet");
                });

            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
                    b.Property<int>("SendLogID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ExamID")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("FailureDate")
                        .HasColumnType("TEXT");

                    // Required, unlike FailureDate, so a send that succeeds still has to store a
                    // non-null string here.
                    b.Property<string>("FailureReason")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Recipient")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("SendDateTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("SendState")
                        .HasColumnType("INTEGER");

                    b.HasKey("SendLogID");

                    // Indexed because the cascade from exam and any lookup of an exam's logs
                    // filter on ExamID.
                    b.HasIndex("ExamID");

                    b.ToTable("SendLogSet");
                });

            modelBuilder.Entity("ObbeVia.BO.QuadeNoExam", b =>
                {
                    b.HasBaseType("ObbeVia.BO.BaseExam");

                    // DateOnly values are stored as TEXT in SQLite, so comparisons rely on the ISO
                    // date format sorting in order.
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

                    // Rows with the discriminator "QuadeNo" load as QuadeNoExam, and changing this
                    // string leaves existing rows unmatched.
                    b.HasDiscriminator().HasValue("QuadeNo");
                });

            modelBuilder.Entity("ObbeVia.BO.MammaSoftExam", b =>
                {
                    b.HasBaseType("ObbeVia.BO.BaseExam");

                    // Nullable DateTime, unlike the required strings, so an exam can have no
                    // appointment set.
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

                    // Rows with the discriminator "MammaSoft" load as MammaSoftExam, and changing
                    // this string leaves existing rows unmatched.
                    b.HasDiscriminator().HasValue("MammaSoft");
                });

            // Deleting a CsvImport row cascades to every exam that references it, and through the
            // SendLog cascade to those exams' send logs.
            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    b.HasOne("ObbeVia.BO.Common.CsvImport", "CsvImport")
                        .WithMany()
                        .HasForeignKey("CsvImportID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("CsvImport");
                });

            modelBuilder.Entity("ObbeVia.BO.Common.CsvImport", b =>
                {
                    // Owned stats are stored as columns of CsvImportSet itself, so their column
                    // names carry a doctors prefix to avoid clashing with the exams block, which
                    // has the same property names.
                    b.OwnsOne("ObbeVia.BO.Common.CsvImportStats", "DoctorsStats", b1 =>
                        {
                            b1.Property<int>("CsvImportID")
                                .HasColumnType("INTEGER");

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

                            b1.WithOwner()
                                .HasForeignKey("CsvImportID");
                        });

                    // Same shape as DoctorsStats, kept apart only by the exams column prefix;
                    // renaming a property here also renames its column.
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

                    // Both stats blocks are required, so every import row must carry all sixteen
                    // counters; a missing owned instance cannot be saved.
                    b.Navigation("DoctorsStats")
                        .IsRequired();

                    b.Navigation("ExamsStats")
                        .IsRequired();
                });

            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
                    // This cascade makes removing an exam also remove all of its send logs, so
                    // send history never outlives the exam it belongs to.
                    b.HasOne("ObbeVia.BO.BaseExam", "Exam")
                        .WithMany("SendLogs")
                        .HasForeignKey("ExamID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Exam");
                });

            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    b.Navigation("SendLogs");
                });
#pragma warning restore 612, 618
        }
    }
}
