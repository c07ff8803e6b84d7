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
    /// This snapshot is the model state that the next added migration is diffed against, so hand
    /// edits here change what that migration generates rather than the live database.
    /// </summary>
    [DbContext(typeof(AbnormalDataDbContext))]
    class AbnormalDataDbContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // This records the EF Core tooling version that produced the snapshot, not a setting
            // applied to the database.
            modelBuilder.HasAnnotation("ProductVersion", "10.0.3");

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

                    // SendState is an int column in both ExamSet and SendLogSet, so reordering or
                    // renumbering the values it stands for would change the meaning of rows
                    // already stored.
                    b.Property<int>("SendState")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SoftwareSystem")
                        .IsRequired()
                        .HasMaxLength(13)
                        .HasColumnType("TEXT");

                    b.HasKey("ExamID");

                    // This index backs the required foreign key to CsvImportSet, which is used to
                    // find the exams of one import and to cascade deletes.
                    b.HasIndex("CsvImportID");

                    // Passing a null schema keeps the table in SQLite's default schema, since
                    // SQLite has no named schemas to put it in.
                    b.ToTable("ExamSet", (string)null);

                    // SoftwareSystem doubles as the TPH discriminator, so every row in ExamSet
                    // carries "BaseExam", "QuadeNo" or "MammaSoft" here, and a new subtype's value
                    // must fit within the 13-character limit set above.
                    b.HasDiscriminator<string>("SoftwareSystem").HasValue("BaseExam");

                    // All exam subtypes share the single ExamSet table, so subtype-only columns
                    // exist on every row and rows of the other subtype leave them unused.
                    b.UseTphMappingStrategy();
                });

            modelBuilder.Entity("ObbeVia.BO.Common.CsvImport", b =>
                {
                    b.Property<int>("CsvImportID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("FileName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // The import time is nullable, so an import row can exist before a time is
                    // recorded.
                    b.Property<DateTime?>("ImportDateTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("ImportType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("imported")
                        .HasColumnType("INTEGER");

                    b.Property<int>("mailed")
                        .HasColumnType("INTEGER");

                    b.Property<int>("mailedLater")
                        .HasColumnType("INTEGER");

                    b.Property<int>("printed")
                        .HasColumnType("INTEGER");

                    b.Property<int>("printedLater")
                        .HasColumnType("INTEGER");

                    b.Property<int>("returned")
                        .HasColumnType("INTEGER");

                    // SQLite has no boolean type, so this flag is stored as INTEGER 0 or 1.
                    b.Property<bool>("updated")
                        .HasColumnType("INTEGER");

                    b.HasKey("CsvImportID");

                    b.ToTable("CsvImportSet", (string)null);
                });

            modelBuilder.Entity("ObbeVia.BO.Healthy.ContactData", b =>
                {
                    // The Guid key is stored as TEXT in SQLite, so ordering by this column sorts
                    // by string and not by creation order; CreationDateTime is the column that
                    // records when the row was made.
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

                    b.ToTable("ContactDataSet", (string)null);
                });

            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
                    b.Property<int>("SendLogID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ExamID")
                        .HasColumnType("INTEGER");

                    // FailureDate and SendDateTime are both nullable, while FailureReason is
                    // required, so a log row that did not fail still needs some FailureReason
                    // value.
                    b.Property<DateTime?>("FailureDate")
                        .HasColumnType("TEXT");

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

                    // This index backs the foreign key to ExamSet, which is used to load an exam's
                    // SendLogs and to cascade deletes.
                    b.HasIndex("ExamID");

                    b.ToTable("SendLogSet", (string)null);
                });

            modelBuilder.Entity("ObbeVia.BO.QuadeNoExam", b =>
                {
                    b.HasBaseType("ObbeVia.BO.BaseExam");

                    // The columns below belong only to QuadeNo rows, yet they are marked required; in
                    // the shared table that means rows of other types still need a value in them
                    // unless EF Core relaxes nullability for TPH subtype columns.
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

                    // Rows whose discriminator is "QuadeNo" materialise as QuadeNoExam; renaming this
                    // value without migrating existing rows would leave them unreadable as this
                    // type.
                    b.HasDiscriminator().HasValue("QuadeNo");
                });

            modelBuilder.Entity("ObbeVia.BO.MammaSoftExam", b =>
                {
                    b.HasBaseType("ObbeVia.BO.BaseExam");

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

                    // Rows whose discriminator is "MammaSoft" materialise as MammaSoftExam; the
                    // string must stay in step with the stored data.
                    b.HasDiscriminator().HasValue("MammaSoft");
                });

            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    // Each exam must belong to one import; deleting a CsvImport cascades to its
                    // exams, and through the SendLog relationship below on to their send logs.
                    b.HasOne("ObbeVia.BO.Common.CsvImport", "CsvImport")
                        .WithMany()
                        .HasForeignKey("CsvImportID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("CsvImport");
                });

            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
                    // Each send log must point at an exam and is deleted with it, so removing an
                    // exam also erases its delivery history.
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
