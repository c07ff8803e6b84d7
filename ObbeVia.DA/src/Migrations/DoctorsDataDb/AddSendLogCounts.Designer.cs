using System;
using ObbeVia.DA;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace ObbeVia.DA.Migrations.DoctorsDataDb
{
    [DbContext(typeof(DoctorsDataDbContext))]
    [Migration("20260809132916_AddSendLogCounts")]
    public class AddSendLogCounts : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<int>(
                name: "FailedExamCount",
                table: "SendLogSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "FailedMailCount",
                table: "SendLogSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "SentExamCount",
                table: "SendLogSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "SentMailCount",
                table: "SendLogSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "FailedExamCount",
                table: "SendLogSet");

            migrationBuilder.DropColumn(
                name: "FailedMailCount",
                table: "SendLogSet");

            migrationBuilder.DropColumn(
                name: "SentExamCount",
                table: "SendLogSet");

            migrationBuilder.DropColumn(
                name: "SentMailCount",
                table: "SendLogSet");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.9");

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

                    b.ToTable("ExamSet");

                    b.HasDiscriminator<string>("SoftwareSystem").HasValue("BaseExam");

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

                    b.Property<DateTime?>("ImportDateTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("ImportType")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("doctorsGrouped")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("updated")
                        .HasColumnType("INTEGER");

                    b.HasKey("CsvImportID");

                    b.ToTable("CsvImportSet");
                });

            modelBuilder.Entity("ObbeVia.BO.Doctors.Doctor", b =>
                {
                    b.Property<string>("NormalizedHash")
                        .HasColumnType("TEXT");

                    b.Property<string>("Bsnr")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CanonicalDoctorNormalizedHash")
                        .HasColumnType("TEXT");

                    b.Property<bool>("ExcludeFromKim")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KimAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("KimAddressFailureReason")
                        .HasColumnType("TEXT");

                    b.Property<string>("Lanr")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("LastUpdateDateTime")
                        .HasColumnType("TEXT");

                    b.Property<int?>("MailSendingMode")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("OutputMode")
                        .HasColumnType("INTEGER");

                    b.PrimitiveCollection<string>("SendCsvImportIds")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SendState")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("NormalizedHash");

                    b.HasIndex("CanonicalDoctorNormalizedHash");

                    b.ToTable("DoctorSet");
                });

            modelBuilder.Entity("ObbeVia.BO.Doctors.DoctorExamLink", b =>
                {
                    b.Property<string>("DoctorNormalizedHash")
                        .HasColumnType("TEXT");

                    b.Property<int>("ExamID")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AliasNormalizedHash")
                        .HasColumnType("TEXT");

                    b.HasKey("DoctorNormalizedHash", "ExamID");

                    b.HasIndex("ExamID");

                    b.ToTable("DoctorExam", (string)null);
                });

            modelBuilder.Entity("ObbeVia.BO.Doctors.DoctorSimilarityIgnore", b =>
                {
                    b.Property<string>("NormalizedHashA")
                        .HasColumnType("TEXT");

                    b.Property<string>("NormalizedHashB")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("CreatedAtUtc")
                        .HasColumnType("TEXT");

                    b.HasKey("NormalizedHashA", "NormalizedHashB");

                    b.ToTable("DoctorSimilarityIgnore", (string)null);
                });

            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
                    b.Property<int>("SendLogID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("AliasNormalizedHash")
                        .HasColumnType("TEXT");

                    b.Property<int?>("CsvImportID")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DoctorNormalizedHash")
                        .HasColumnType("TEXT");

                    b.Property<int?>("ExamID")
                        .HasColumnType("INTEGER");

                    b.Property<int>("FailedExamCount")
                        .HasColumnType("INTEGER");

                    b.Property<int>("FailedMailCount")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("FailureDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("FailureReason")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("MailSendingMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Recipient")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("SendDateTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("SendState")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SentExamCount")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SentMailCount")
                        .HasColumnType("INTEGER");

                    b.HasKey("SendLogID");

                    b.HasIndex("AliasNormalizedHash");

                    b.HasIndex("CsvImportID");

                    b.HasIndex("DoctorNormalizedHash");

                    b.HasIndex("ExamID");

                    b.ToTable("SendLogSet");
                });

            modelBuilder.Entity("ObbeVia.BO.QuadeNoExam", b =>
                {
                    b.HasBaseType("ObbeVia.BO.BaseExam");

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

                    b.HasDiscriminator()
                        .HasValue("QuadeNo");
                });

            modelBuilder.Entity("ObbeVia.BO.MammaSoftExam", b =>
                {
                    b.HasBaseType("ObbeVia.BO.BaseExam");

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

                    b.HasDiscriminator()
                        .HasValue("MammaSoft");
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

                            b1.ToTable("CsvImportSet");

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

                            b1.ToTable("CsvImportSet");

                            b1.WithOwner()
                                .HasForeignKey("CsvImportID");
                        });

                    b.Navigation("DoctorsStats")
                        .IsRequired();

                    b.Navigation("ExamsStats")
                        .IsRequired();
                });

            modelBuilder.Entity("ObbeVia.BO.Doctors.Doctor", b =>
                {
                    b.HasOne("ObbeVia.BO.Doctors.Doctor", "CanonicalDoctor")
                        .WithMany("AliasAddresses")
                        .HasForeignKey("CanonicalDoctorNormalizedHash")
                        .OnDelete(DeleteBehavior.Restrict);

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

                            b1.HasKey("DoctorNormalizedHash");

                            b1.ToTable("DoctorSet");

                            b1.WithOwner()
                                .HasForeignKey("DoctorNormalizedHash");
                        });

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

                            b1.Property<int>("Reason")
                                .HasColumnType("INTEGER");

                            b1.Property<int>("SoftBounceCount")
                                .HasColumnType("INTEGER");

                            b1.HasKey("InvalidKimAddressId");

                            b1.HasIndex("DoctorNormalizedHash");

                            b1.ToTable("DoctorInvalidKimAddresses", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("DoctorNormalizedHash");
                        });

                    b.OwnsMany("ObbeVia.BO.Doctors.LdapResult", "LdapResults", b1 =>
                        {
                            b1.Property<int>("LdapResultId")
                                .ValueGeneratedOnAdd()
                                .HasColumnType("INTEGER");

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

                    b.Navigation("Address")
                        .IsRequired();

                    b.Navigation("AddressNormalized")
                        .IsRequired();

                    b.Navigation("CanonicalDoctor");

                    b.Navigation("InvalidKimAddresses");

                    b.Navigation("LdapResults");
                });

            modelBuilder.Entity("ObbeVia.BO.Doctors.DoctorExamLink", b =>
                {
                    b.HasOne("ObbeVia.BO.Doctors.Doctor", null)
                        .WithMany()
                        .HasForeignKey("DoctorNormalizedHash")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ObbeVia.BO.BaseExam", null)
                        .WithMany()
                        .HasForeignKey("ExamID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ObbeVia.BO.SendLog", b =>
                {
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

            modelBuilder.Entity("ObbeVia.BO.BaseExam", b =>
                {
                    b.Navigation("SendLogs");
                });

            modelBuilder.Entity("ObbeVia.BO.Doctors.Doctor", b =>
                {
                    b.Navigation("AliasAddresses");

                    b.Navigation("SendLogs");
                });
#pragma warning restore 612, 618
        }
    }
}
