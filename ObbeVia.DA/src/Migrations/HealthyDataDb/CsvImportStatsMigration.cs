/*
 * Splits the CSV import counters into two groups and adds a birth-date column for exams. Up
 * renames the six existing CsvImportSet counters to exams-prefixed names, so their stored values
 * carry over as exam statistics. It then adds the two missing exam counters and a full set of
 * doctors counters, matching the column names that the two owned CsvImportStats navigations map to
 * in the target model. Down drops every added column and renames the six counters back.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ObbeVia.DA.Migrations.HealthyDataDb
{
    /// <inheritdoc />
    public partial class CsvImportStatsMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Renaming instead of dropping and re-adding keeps each row's count; a row with
            // returned = 3 has examsReturned = 3 afterwards.
            migrationBuilder.RenameColumn(
                name: "returned",
                table: "CsvImportSet",
                newName: "examsReturned");

            migrationBuilder.RenameColumn(
                name: "printedLater",
                table: "CsvImportSet",
                newName: "examsPrintedLater");

            migrationBuilder.RenameColumn(
                name: "printed",
                table: "CsvImportSet",
                newName: "examsPrinted");

            migrationBuilder.RenameColumn(
                name: "mailedLater",
                table: "CsvImportSet",
                newName: "examsMailedLater");

            migrationBuilder.RenameColumn(
                name: "mailed",
                table: "CsvImportSet",
                newName: "examsMailed");

            migrationBuilder.RenameColumn(
                name: "imported",
                table: "CsvImportSet",
                newName: "examsImported");

            // The column is nullable, so exam rows already in the table need no value and read as
            // null; the DateOnly value is held in a TEXT column.
            migrationBuilder.AddColumn<DateOnly>(
                name: "TeilnehmerinGeburtsdatum",
                table: "ExamSet",
                type: "TEXT",
                nullable: true);

            // Each doctors counter is non-nullable with a default of 0, which fills the new column
            // on existing rows; an import row with imported = 12 ends with examsImported = 12 and
            // doctorsImported = 0.
            migrationBuilder.AddColumn<int>(
                name: "doctorsDeleted",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "doctorsDuplicates",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "doctorsImported",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "doctorsMailed",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "doctorsMailedLater",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "doctorsPrinted",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "doctorsPrintedLater",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "doctorsReturned",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // Only the deleted and duplicates counters are new on the exams side, since the other
            // six exams columns come from the renames above; together they make up the eight exams
            // columns of the ExamsStats mapping.
            migrationBuilder.AddColumn<int>(
                name: "examsDeleted",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // After this last step of Up, CsvImportSet holds sixteen counter columns, eight with
            // the doctors prefix and eight with the exams prefix.
            migrationBuilder.AddColumn<int>(
                name: "examsDuplicates",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards their values, so running Down and then Up again
            // brings them back as 0 or null rather than as they were.
            migrationBuilder.DropColumn(
                name: "TeilnehmerinGeburtsdatum",
                table: "ExamSet");

            migrationBuilder.DropColumn(
                name: "doctorsDeleted",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "doctorsDuplicates",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "doctorsImported",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "doctorsMailed",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "doctorsMailedLater",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "doctorsPrinted",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "doctorsPrintedLater",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "doctorsReturned",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "examsDeleted",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "examsDuplicates",
                table: "CsvImportSet");

            // The renames run after the drops and undo the six renames of Up, so counts recorded
            // under the exams names return to the unprefixed columns and are kept.
            migrationBuilder.RenameColumn(
                name: "examsReturned",
                table: "CsvImportSet",
                newName: "returned");

            migrationBuilder.RenameColumn(
                name: "examsPrintedLater",
                table: "CsvImportSet",
                newName: "printedLater");

            migrationBuilder.RenameColumn(
                name: "examsPrinted",
                table: "CsvImportSet",
                newName: "printed");

            migrationBuilder.RenameColumn(
                name: "examsMailedLater",
                table: "CsvImportSet",
                newName: "mailedLater");

            migrationBuilder.RenameColumn(
                name: "examsMailed",
                table: "CsvImportSet",
                newName: "mailed");

            migrationBuilder.RenameColumn(
                name: "examsImported",
                table: "CsvImportSet",
                newName: "imported");
        }
    }
}
