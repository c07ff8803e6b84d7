using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace ObbeVia.DA.Migrations.ConfigDb
{
    partial class MultipleMailsTextsMigration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "10.0.15");

            modelBuilder.Entity("ObbeVia.BO.Common.CsvAdjustmentSet", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("ProgramModule")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ScreeningSystem")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Variant")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("CsvAdjustmentSetSet");
                });

            modelBuilder.Entity("ObbeVia.BO.Common.CsvAdjustmentStep", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("ColumnName")
                        .HasColumnType("TEXT");

                    b.Property<int>("CsvAdjustmentSetId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsRegex")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Order")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ReplaceValue")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Scope")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SearchPattern")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("CsvAdjustmentSetId");

                    b.ToTable("CsvAdjustmentStepSet");
                });

            modelBuilder.Entity("ObbeVia.BO.DocumentSettings", b =>
                {
                    b.Property<int>("DocumentSettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("EPostCombinePerDoctor")
                        .HasColumnType("INTEGER");

                    b.Property<string>("OutputFileName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("OutputFolder")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("OutputMode")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("OutputType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sorting")
                        .HasColumnType("INTEGER");

                    b.HasKey("DocumentSettingsId");

                    b.HasIndex("SettingsId", "SettingsType")
                        .IsUnique();

                    b.ToTable("DocumentSettings");
                });

            modelBuilder.Entity("ObbeVia.BO.DocumentTemplate", b =>
                {
                    b.Property<int>("DocumentType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DocumentName")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasDefaultValue("default");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<byte[]>("Template")
                        .HasColumnType("BLOB");

                    b.Property<DateTime>("UpdatedAt")
                        .HasColumnType("TEXT");

                    b.HasKey("DocumentType", "DocumentName");

                    b.ToTable("DocumentTemplateSet");
                });

            modelBuilder.Entity("ObbeVia.BO.ImapSettings", b =>
                {
                    b.Property<int>("ImapSettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("ArchiveFolder")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("AuthMode")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("CheckOnStart")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Host")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("OAuthAccountName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("OAuthHomeAccountId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("OAuthLastSuccessUtc")
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SentFolder")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SettingsId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TlsMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Username")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("ImapSettingsId");

                    b.HasIndex("SettingsId", "SettingsType")
                        .IsUnique();

                    b.ToTable("ImapSettings");
                });

            modelBuilder.Entity("ObbeVia.BO.License", b =>
                {
                    b.Property<int>("LicenseId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Demoversion")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Hash")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("LastOnlineCheck")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Locked")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Module")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("OnlineLicenseId")
                        .HasColumnType("INTEGER");

                    b.Property<DateOnly>("ValidFrom")
                        .HasColumnType("TEXT");

                    b.Property<DateOnly?>("ValidTo")
                        .HasColumnType("TEXT");

                    b.HasKey("LicenseId");

                    b.ToTable("LicenseSet");
                });

            modelBuilder.Entity("ObbeVia.BO.MailContent", b =>
                {
                    b.Property<string>("ContentId")
                        .HasColumnType("TEXT");

                    b.Property<byte[]>("Content")
                        .IsRequired()
                        .HasColumnType("BLOB");

                    b.Property<string>("ContentMimeType")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("ContentType")
                        .HasColumnType("INTEGER");

                    b.HasKey("ContentId");

                    b.ToTable("MailContentSet");
                });

            modelBuilder.Entity("ObbeVia.BO.MailingSettings", b =>
                {
                    b.Property<int>("MailingSettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AttachPDF")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Body")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("FromName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("MailSendingMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MultipleMailsBody")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("MultipleMailsSubject")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PDFPassword")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PDFStationary")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("ProtectPDF")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ReplyToAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SettingsId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Subject")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TestAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("TestMode")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("TextOnly")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ToFieldFilter")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("MailingSettingsId");

                    b.HasIndex("SettingsId", "SettingsType")
                        .IsUnique();

                    b.ToTable("MailingSettings");
                });

            modelBuilder.Entity("ObbeVia.BO.ProgramStateEntry", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .HasColumnType("TEXT");

                    b.HasKey("Key");

                    b.ToTable("ProgramStateSet");
                });

            modelBuilder.Entity("ObbeVia.BO.ServerCertificateException", b =>
                {
                    b.Property<int>("ServerCertificateExceptionId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("AddedAtUtc")
                        .HasColumnType("TEXT");

                    b.Property<string>("Host")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("ImapSettingsId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Issuer")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("NotAfter")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("NotBefore")
                        .HasColumnType("TEXT");

                    b.Property<int?>("SmtpSettingsId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Subject")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Thumbprint")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("ServerCertificateExceptionId");

                    b.HasIndex("ImapSettingsId");

                    b.HasIndex("SmtpSettingsId");

                    b.ToTable("ServerCertificateException");
                });

            modelBuilder.Entity("ObbeVia.BO.Settings", b =>
                {
                    b.Property<int>("SettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("LastModifiedBy")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("LastModifiedUtc")
                        .HasColumnType("TEXT");

                    b.Property<long>("Revision")
                        .HasColumnType("INTEGER");

                    b.HasKey("SettingsId");

                    b.ToTable("SettingsSet");
                });

            modelBuilder.Entity("ObbeVia.BO.SmtpSettings", b =>
                {
                    b.Property<int>("SmtpSettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("AuthMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("FromAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Host")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("OAuthAccountName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("OAuthHomeAccountId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("OAuthLastSuccessUtc")
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RateLimitPerHour")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SettingsType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TlsMode")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseImapLogin")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseSmtpHealthySettings")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Username")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("SmtpSettingsId");

                    b.HasIndex("SettingsId", "SettingsType")
                        .IsUnique();

                    b.ToTable("SmtpSettings");
                });

            modelBuilder.Entity("ObbeVia.BO.Telemetry", b =>
                {
                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("LogDateTime")
                        .HasColumnType("TEXT");

                    b.Property<string>("ServerVersion")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("System")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("UserId")
                        .HasColumnType("TEXT");

                    b.ToTable("TelemetrySet");
                });

            modelBuilder.Entity("ObbeVia.BO.Common.CsvAdjustmentStep", b =>
                {
                    b.HasOne("ObbeVia.BO.Common.CsvAdjustmentSet", "Set")
                        .WithMany("Steps")
                        .HasForeignKey("CsvAdjustmentSetId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Set");
                });

            modelBuilder.Entity("ObbeVia.BO.DocumentSettings", b =>
                {
                    b.HasOne("ObbeVia.BO.Settings", "Settings")
                        .WithMany("DocumentSettingsList")
                        .HasForeignKey("SettingsId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Settings");
                });

            modelBuilder.Entity("ObbeVia.BO.ImapSettings", b =>
                {
                    b.HasOne("ObbeVia.BO.Settings", "Settings")
                        .WithMany("ImapSettingsList")
                        .HasForeignKey("SettingsId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Settings");
                });

            modelBuilder.Entity("ObbeVia.BO.MailingSettings", b =>
                {
                    b.HasOne("ObbeVia.BO.Settings", "Settings")
                        .WithMany("MailingSettingsList")
                        .HasForeignKey("SettingsId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Settings");
                });

            modelBuilder.Entity("ObbeVia.BO.ServerCertificateException", b =>
                {
                    b.HasOne("ObbeVia.BO.ImapSettings", "ImapSettings")
                        .WithMany("CertificateExceptions")
                        .HasForeignKey("ImapSettingsId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("ObbeVia.BO.SmtpSettings", "SmtpSettings")
                        .WithMany("CertificateExceptions")
                        .HasForeignKey("SmtpSettingsId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("ImapSettings");

                    b.Navigation("SmtpSettings");
                });

            modelBuilder.Entity("ObbeVia.BO.Settings", b =>
                {
                    b.OwnsOne("ObbeVia.BO.DatabaseSettings", "DatabaseSettings", b1 =>
                        {
                            b1.Property<int>("SettingsId")
                                .HasColumnType("INTEGER");

                            b1.Property<int>("ArchiveDays")
                                .HasColumnType("INTEGER");

                            b1.Property<bool>("LocalhostOnly")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("PracticeMailAddress")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("RetentionDays")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("ScreeningSystem")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<bool>("SendTelemetry")
                                .HasColumnType("INTEGER");

                            b1.Property<int>("StartModule")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UserId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.HasKey("SettingsId");

                            b1.ToTable("SettingsSet");

                            b1.WithOwner()
                                .HasForeignKey("SettingsId");
                        });

                    b.OwnsOne("ObbeVia.BO.KimSettings", "KimSettings", b1 =>
                        {
                            b1.Property<int>("SettingsId")
                                .HasColumnType("INTEGER");

                            b1.Property<bool>("AcceptSameLanr")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("KbvKollegenKimUrl")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<string>("KbvKollegenUrl")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<bool>("KbvKollegenUse")
                                .HasColumnType("INTEGER");

                            b1.Property<int>("LdapAuthMode")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("LdapBaseDn")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<byte[]>("LdapClientCertificate")
                                .HasColumnType("BLOB");

                            b1.Property<DateTime?>("LdapClientCertificateNotAfter")
                                .HasColumnType("TEXT");

                            b1.Property<string>("LdapClientCertificatePassword")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<string>("LdapClientCertificateSubject")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<string>("LdapClientCertificateThumbprint")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<string>("LdapPassword")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("LdapPort")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("LdapServer")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("LdapTimeout")
                                .HasColumnType("INTEGER");

                            b1.Property<bool>("LdapUseSsl")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("LdapUser")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("UpdateKimAfterDays")
                                .HasColumnType("INTEGER");

                            b1.Property<bool>("UseHealthyImports")
                                .HasColumnType("INTEGER");

                            b1.HasKey("SettingsId");

                            b1.ToTable("SettingsSet");

                            b1.WithOwner()
                                .HasForeignKey("SettingsId");
                        });

                    b.OwnsOne("ObbeVia.BO.LicenseSettings", "LicenseSettings", b1 =>
                        {
                            b1.Property<int>("SettingsId")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("Email")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<DateOnly?>("ValidUntil")
                                .HasColumnType("TEXT");

                            b1.HasKey("SettingsId");

                            b1.ToTable("SettingsSet");

                            b1.WithOwner()
                                .HasForeignKey("SettingsId");
                        });

                    b.Navigation("DatabaseSettings")
                        .IsRequired();

                    b.Navigation("KimSettings")
                        .IsRequired();

                    b.Navigation("LicenseSettings")
                        .IsRequired();
                });

            modelBuilder.Entity("ObbeVia.BO.SmtpSettings", b =>
                {
                    b.HasOne("ObbeVia.BO.Settings", "Settings")
                        .WithMany("SmtpSettingsList")
                        .HasForeignKey("SettingsId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Settings");
                });

            modelBuilder.Entity("ObbeVia.BO.Common.CsvAdjustmentSet", b =>
                {
                    b.Navigation("Steps");
                });

            modelBuilder.Entity("ObbeVia.BO.ImapSettings", b =>
                {
                    b.Navigation("CertificateExceptions");
                });

            modelBuilder.Entity("ObbeVia.BO.Settings", b =>
                {
                    b.Navigation("DocumentSettingsList");

                    b.Navigation("ImapSettingsList");

                    b.Navigation("MailingSettingsList");

                    b.Navigation("SmtpSettingsList");
                });

            modelBuilder.Entity("ObbeVia.BO.SmtpSettings", b =>
                {
                    b.Navigation("CertificateExceptions");
                });
#pragma warning restore 612, 618
        }
    }
}
