/*
 * Adds six non-nullable integer columns and one boolean column to the CsvImportSet table, and
 * removes them again on rollback. Up runs when the migration is applied and Down when it is
 * reverted. Each column that Up adds is dropped by Down, so the two lists must stay in step.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.DataDb
{
    /// <inheritdoc />
    public partial class ImportStatMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows have no value for a new non-nullable column, so the default of 0 fills
            // them and every earlier import set starts with zero counts.
            migrationBuilder.AddColumn<int>(
                name: "imported",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "mailed",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "mailedLater",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "printed",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "printedLater",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "returned",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // The flag is stored in an INTEGER column like the counters. The default of false
            // fills existing rows, so every earlier import set reads as not updated.
            migrationBuilder.AddColumn<bool>(
                name: "updated",
                table: "CsvImportSet",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards whatever values they hold. Reapplying Up afterwards
            // brings the columns back only with their defaults of 0 and false.
            migrationBuilder.DropColumn(
                name: "imported",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "mailed",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "mailedLater",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "printed",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "printedLater",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "returned",
                table: "CsvImportSet");

            migrationBuilder.DropColumn(
                name: "updated",
                table: "CsvImportSet");
        }
    }
}
