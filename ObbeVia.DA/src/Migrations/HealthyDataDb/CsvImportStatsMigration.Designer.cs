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
    [Migration("20260621061744_CsvImportStatsMigration")]
    partial class CsvImportStatsMigration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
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

                    b.Property<string>("SoftwareSystem")
                        .IsRequired()
                        .HasMaxLength(13)
                        .HasColumnType("TEXT");

                    b.HasKey("ExamID");

                    b.HasIndex("CsvImportID");

                    b.ToTable("ExamSet", (string)null);

                    b.HasDiscriminator<string>("SoftwareSystem").HasValue("BaseExam");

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

                    b.Property<DateTime?>("ImportDateTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("ImportType")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("updated")
                        .HasColumnType("INTEGER");

                    b.HasKey("CsvImportID");

                    b.ToTable("CsvImportSet", (string)null);
                });

            modelBuilder.Entity("ObbeVia.BO.Healthy.ContactData", b =>
                {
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

                    b.HasIndex("ExamID");

                    b.ToTable("SendLogSet", (string)null);
                });

            modelBuilder.Entity("ObbeVia.BO.QuadeNoExam", b =>
                {
                    b.HasBaseType("ObbeVia.BO.BaseExam");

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

                    b.HasDiscriminator().HasValue("MammaSoft");
                });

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

                            b1.ToTable("CsvImportSet", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("CsvImportID");
                        });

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

                    b.Navigation("DoctorsStats")
                        .IsRequired();

                    b.Navigation("ExamsStats")
                        .IsRequired();
                });

            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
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
