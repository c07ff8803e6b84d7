/*
 * Migrates the configuration database schema. Up drops the foreign keys from the DocumentSettings,
 * ImapSettings, MailingSettings and SmtpSettings tables to SettingsSet, makes two existing columns
 * nullable, and adds audit and revision columns to SettingsSet and two multiple-mail text columns
 * to MailingSettings. It then copies each row's existing subject and body into the new columns and
 * recreates the four foreign keys. Down drops the five added columns and leaves the nullability
 * changes and foreign keys as they are.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.ConfigDb
{
    /// <summary>
    /// Einzelmail-Betreff und -Text, vorbelegt mit den bisherigen Werten; Revision der Einstellungen;
    /// Beziehungen und optionale Spalten wie im aktuellen Modell.
    /// </summary>
    [DbContext(typeof(ConfigDbContext))]
    [Migration("20260921142931_MultipleMailsTextsMigration")]
    public partial class MultipleMailsTextsMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The four foreign keys dropped here are added back at the end of Up with the same
            // names, columns and Restrict behaviour, so the relations between the tables end up
            // the same as before.
            migrationBuilder.DropForeignKey(
                name: "FK_DocumentSettings_SettingsSet_SettingsId",
                table: "DocumentSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_ImapSettings_SettingsSet_SettingsId",
                table: "ImapSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_MailingSettings_SettingsSet_SettingsId",
                table: "MailingSettings");

            migrationBuilder.DropForeignKey(
                name: "FK_SmtpSettings_SettingsSet_SettingsId",
                table: "SmtpSettings");

            // Existing UserId values are kept. From now on, telemetry rows may store NULL in this
            // column.
            migrationBuilder.AlterColumn<string>(
                name: "UserId",
                table: "TelemetrySet",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // This column and LastModifiedUtc are nullable and have no default, so every existing
            // SettingsSet row gets NULL in both.
            migrationBuilder.AddColumn<string>(
                name: "LastModifiedBy",
                table: "SettingsSet",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "LastModifiedUtc",
                table: "SettingsSet",
                type: "TEXT",
                nullable: true);

            // Revision is non-nullable, so the default of 0 fills every existing SettingsSet row.
            migrationBuilder.AddColumn<long>(
                name: "Revision",
                table: "SettingsSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            // The empty-string default lets the non-nullable column be added to existing rows. The
            // UPDATE below then replaces it with the row's Body.
            migrationBuilder.AddColumn<string>(
                name: "MultipleMailsBody",
                table: "MailingSettings",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "MultipleMailsSubject",
                table: "MailingSettings",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // This UPDATE must run after both AddColumn calls. It has no WHERE clause, so every
            // row is filled: a row with Subject "A" and Body "B" gets MultipleMailsSubject "A" and
            // MultipleMailsBody "B". Subject and Body are copied, not cleared.
            migrationBuilder.Sql(@"
                UPDATE MailingSettings SET MultipleMailsSubject = Subject, MultipleMailsBody = Body;
            ");

            // Existing templates are kept, and rows may now hold NULL here.
            migrationBuilder.AlterColumn<byte[]>(
                name: "Template",
                table: "DocumentTemplateSet",
                type: "BLOB",
                nullable: true,
                oldClrType: typeof(byte[]),
                oldType: "BLOB");

            // With Restrict, a SettingsSet row cannot be deleted while a DocumentSettings row
            // still points to it through SettingsId.
            migrationBuilder.AddForeignKey(
                name: "FK_DocumentSettings_SettingsSet_SettingsId",
                table: "DocumentSettings",
                column: "SettingsId",
                principalTable: "SettingsSet",
                principalColumn: "SettingsId",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ImapSettings_SettingsSet_SettingsId",
                table: "ImapSettings",
                column: "SettingsId",
                principalTable: "SettingsSet",
                principalColumn: "SettingsId",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_MailingSettings_SettingsSet_SettingsId",
                table: "MailingSettings",
                column: "SettingsId",
                principalTable: "SettingsSet",
                principalColumn: "SettingsId",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_SmtpSettings_SettingsSet_SettingsId",
                table: "SmtpSettings",
                column: "SettingsId",
                principalTable: "SettingsSet",
                principalColumn: "SettingsId",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any multiple-mail text edited after Up ran. Subject
            // and Body still hold whatever was in them.
            migrationBuilder.DropColumn(
                name: "MultipleMailsBody",
                table: "MailingSettings");

            migrationBuilder.DropColumn(
                name: "MultipleMailsSubject",
                table: "MailingSettings");

            migrationBuilder.DropColumn(
                name: "Revision",
                table: "SettingsSet");

            migrationBuilder.DropColumn(
                name: "LastModifiedBy",
                table: "SettingsSet");

            migrationBuilder.DropColumn(
                name: "LastModifiedUtc",
                table: "SettingsSet");
        }
    }
}
