/*
 * Extends the SmtpSettings and ImapSettings tables with an authentication mode and OAuth account
 * fields, and adds LDAP client-certificate columns under a KimSettings_ prefix to SettingsSet. It
 * also creates a key-value table named ProgramStateSet and a ServerCertificateException table
 * whose rows can point at SMTP or IMAP settings rows. Up changes the existing tables in place, and
 * UseSsl is renamed rather than recreated, so stored values carry over. Down drops the new tables
 * and columns and then renames TlsMode back to UseSsl, keeping whatever integers the column holds
 * at that point.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.ConfigDb
{
    /// <summary>
    /// Überführt "SSL verwenden" in den Verschlüsselungsmodus (1 = SSL/TLS implizit, 0 = keine) und ergänzt OAuth, Zertifikatsausnahmen, LDAP-Anmeldung und den Programmzustand.
    /// </summary>
    [DbContext(typeof(ConfigDbContext))]
    [Migration("20260810191658_MailOAuthAndTlsMigration")]
    public class MailOAuthAndTlsMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A rename rewrites no data, so each row's stored 0 or 1 becomes its TlsMode value as
            // it stands. No UPDATE runs here to change those numbers.
            migrationBuilder.RenameColumn(
                name: "UseSsl",
                table: "SmtpSettings",
                newName: "TlsMode");

            // The IMAP table gets the same in-place rename, so both mail tables keep their current
            // value.
            migrationBuilder.RenameColumn(
                name: "UseSsl",
                table: "ImapSettings",
                newName: "TlsMode");

            // Every existing SMTP row receives AuthMode 0.
            migrationBuilder.AddColumn<int>(
                name: "AuthMode",
                table: "SmtpSettings",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // OAuth text fields are NOT NULL with an empty-string default, so existing rows read
            // "" instead of null.
            migrationBuilder.AddColumn<string>(
                name: "OAuthAccountName",
                table: "SmtpSettings",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "OAuthHomeAccountId",
                table: "SmtpSettings",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // This column is nullable, so existing rows get null here, unlike the text fields
            // above.
            migrationBuilder.AddColumn<DateTime>(
                name: "OAuthLastSuccessUtc",
                table: "SmtpSettings",
                type: "TEXT",
                nullable: true);

            // These KimSettings_ columns follow the owned-type naming in SettingsSet, so they
            // belong to the settings row. Existing rows get LdapAuthMode 0.
            migrationBuilder.AddColumn<int>(
                name: "KimSettings_LdapAuthMode",
                table: "SettingsSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // The certificate bytes and NotAfter may be null. Password, Subject and Thumbprint are
            // NOT NULL and default to "".
            migrationBuilder.AddColumn<byte[]>(
                name: "KimSettings_LdapClientCertificate",
                table: "SettingsSet",
                type: "BLOB",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "KimSettings_LdapClientCertificateNotAfter",
                table: "SettingsSet",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "KimSettings_LdapClientCertificatePassword",
                table: "SettingsSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "KimSettings_LdapClientCertificateSubject",
                table: "SettingsSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "KimSettings_LdapClientCertificateThumbprint",
                table: "SettingsSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // The IMAP table gets the same four AuthMode and OAuth columns, with the same defaults
            // as SMTP.
            migrationBuilder.AddColumn<int>(
                name: "AuthMode",
                table: "ImapSettings",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "OAuthAccountName",
                table: "ImapSettings",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "OAuthHomeAccountId",
                table: "ImapSettings",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<DateTime>(
                name: "OAuthLastSuccessUtc",
                table: "ImapSettings",
                type: "TEXT",
                nullable: true);

            // Keyed by text, so each key holds exactly one value. Writing an existing key again
            // fails on the primary key unless it is updated. Value may be null.
            migrationBuilder.CreateTable(
                name: "ProgramStateSet",
                columns: table => new
                {
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProgramStateSet", x => x.Key);
                });

            // Both settings ids are nullable, so the schema allows a row to point at SMTP, IMAP,
            // both or neither. Nothing here enforces exactly one.
            migrationBuilder.CreateTable(
                name: "ServerCertificateException",
                columns: table => new
                {
                    ServerCertificateExceptionId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SmtpSettingsId = table.Column<int>(type: "INTEGER", nullable: true),
                    ImapSettingsId = table.Column<int>(type: "INTEGER", nullable: true),
                    Thumbprint = table.Column<string>(type: "TEXT", nullable: false),
                    NotBefore = table.Column<DateTime>(type: "TEXT", nullable: false),
                    NotAfter = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Subject = table.Column<string>(type: "TEXT", nullable: false),
                    Issuer = table.Column<string>(type: "TEXT", nullable: false),
                    Host = table.Column<string>(type: "TEXT", nullable: false),
                    AddedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServerCertificateException", x => x.ServerCertificateExceptionId);
                    // Restrict blocks deleting an ImapSettings row while certificate exceptions
                    // still refer to it.
                    table.ForeignKey(
                        name: "FK_ServerCertificateException_ImapSettings_ImapSettingsId",
                        column: x => x.ImapSettingsId,
                        principalTable: "ImapSettings",
                        principalColumn: "ImapSettingsId",
                        onDelete: ReferentialAction.Restrict);
                    // The SMTP reference works the same way: its exceptions must be removed before
                    // the SmtpSettings row can be deleted.
                    table.ForeignKey(
                        name: "FK_ServerCertificateException_SmtpSettings_SmtpSettingsId",
                        column: x => x.SmtpSettingsId,
                        principalTable: "SmtpSettings",
                        principalColumn: "SmtpSettingsId",
                        onDelete: ReferentialAction.Restrict);
                });

            // Neither index is unique, so a single settings row can have many certificate
            // exceptions.
            migrationBuilder.CreateIndex(
                name: "IX_ServerCertificateException_ImapSettingsId",
                table: "ServerCertificateException",
                column: "ImapSettingsId");

            migrationBuilder.CreateIndex(
                name: "IX_ServerCertificateException_SmtpSettingsId",
                table: "ServerCertificateException",
                column: "SmtpSettingsId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up in reverse, starting with the two new tables.
            migrationBuilder.DropTable(
                name: "ServerCertificateException");

            migrationBuilder.DropTable(
                name: "ProgramStateSet");

            // Dropping these columns discards the stored OAuth, auth-mode and LDAP certificate
            // data.
            migrationBuilder.DropColumn(
                name: "OAuthLastSuccessUtc",
                table: "ImapSettings");

            migrationBuilder.DropColumn(
                name: "OAuthHomeAccountId",
                table: "ImapSettings");

            migrationBuilder.DropColumn(
                name: "OAuthAccountName",
                table: "ImapSettings");

            migrationBuilder.DropColumn(
                name: "AuthMode",
                table: "ImapSettings");

            migrationBuilder.DropColumn(
                name: "KimSettings_LdapClientCertificateThumbprint",
                table: "SettingsSet");

            migrationBuilder.DropColumn(
                name: "KimSettings_LdapClientCertificateSubject",
                table: "SettingsSet");

            migrationBuilder.DropColumn(
                name: "KimSettings_LdapClientCertificatePassword",
                table: "SettingsSet");

            migrationBuilder.DropColumn(
                name: "KimSettings_LdapClientCertificateNotAfter",
                table: "SettingsSet");

            migrationBuilder.DropColumn(
                name: "KimSettings_LdapClientCertificate",
                table: "SettingsSet");

            migrationBuilder.DropColumn(
                name: "KimSettings_LdapAuthMode",
                table: "SettingsSet");

            migrationBuilder.DropColumn(
                name: "OAuthLastSuccessUtc",
                table: "SmtpSettings");

            migrationBuilder.DropColumn(
                name: "OAuthHomeAccountId",
                table: "SmtpSettings");

            migrationBuilder.DropColumn(
                name: "OAuthAccountName",
                table: "SmtpSettings");

            migrationBuilder.DropColumn(
                name: "AuthMode",
                table: "SmtpSettings");

            // The renames come last, mirroring their place at the start of Up. The stored integers
            // are left as they are.
            migrationBuilder.RenameColumn(
                name: "TlsMode",
                table: "ImapSettings",
                newName: "UseSsl");

            migrationBuilder.RenameColumn(
                name: "TlsMode",
                table: "SmtpSettings",
                newName: "UseSsl");
        }
    }
}
