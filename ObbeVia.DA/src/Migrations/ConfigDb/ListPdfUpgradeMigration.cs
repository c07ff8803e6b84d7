/*
 * Extends the configuration schema with a flag on DocumentSettings and two tables for CSV
 * adjustments. Each set has a name and each step points at the set it belongs to. Up adds the
 * column, creates the set table before the step table that references it, and then indexes the
 * step's foreign key. Down drops the steps first, then the sets, then the column.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.ConfigDb
{
    /// <summary>
    /// E-Post-Zusammenfassung je Arzt und CSV-Korrektursätze; SettingsManager hebt danach den Druckmodus der Arzt-Benachrichtigungen an.
    /// </summary>
    [DbContext(typeof(ConfigDbContext))]
    [Migration("20260704070435_ListPdfUpgradeMigration")]
    public class ListPdfUpgradeMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing DocumentSettings rows receive false here. SQLite only adds a NOT NULL
            // column through ALTER TABLE when a non-null default is given.
            migrationBuilder.AddColumn<bool>(
                name: "EPostCombinePerDoctor",
                table: "DocumentSettings",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Holds the named sets. ProgramModule and Variant are nullable, so a set may be stored
            // without either.
            migrationBuilder.CreateTable(
                name: "CsvAdjustmentSetSet",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    ScreeningSystem = table.Column<string>(type: "TEXT", nullable: false),
                    ProgramModule = table.Column<int>(type: "INTEGER", nullable: true),
                    Variant = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CsvAdjustmentSetSet", x => x.Id);
                });

            // Each step row stores its owning set's Id together with an Order number, a Scope
            // number, a search pattern, a replacement and an IsRegex flag. ColumnName is the only
            // nullable text field.
            migrationBuilder.CreateTable(
                name: "CsvAdjustmentStepSet",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CsvAdjustmentSetId = table.Column<int>(type: "INTEGER", nullable: false),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    Scope = table.Column<int>(type: "INTEGER", nullable: false),
                    ColumnName = table.Column<string>(type: "TEXT", nullable: true),
                    SearchPattern = table.Column<string>(type: "TEXT", nullable: false),
                    ReplaceValue = table.Column<string>(type: "TEXT", nullable: false),
                    IsRegex = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CsvAdjustmentStepSet", x => x.Id);
                    // Restrict makes the database refuse to delete a set that still has steps.
                    // Callers must remove the steps first.
                    table.ForeignKey(
                        name: "FK_CsvAdjustmentStepSet_CsvAdjustmentSetSet_CsvAdjustmentSetId",
                        column: x => x.CsvAdjustmentSetId,
                        principalTable: "CsvAdjustmentSetSet",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // This index is not unique, so one set can own any number of steps. It serves lookups
            // of steps by their set.
            migrationBuilder.CreateIndex(
                name: "IX_CsvAdjustmentStepSet_CsvAdjustmentSetId",
                table: "CsvAdjustmentStepSet",
                column: "CsvAdjustmentSetId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Steps are dropped before sets because of the Restrict foreign key from steps to
            // sets.
            migrationBuilder.DropTable(
                name: "CsvAdjustmentStepSet");

            migrationBuilder.DropTable(
                name: "CsvAdjustmentSetSet");

            // Dropping the column discards every stored EPostCombinePerDoctor value.
            migrationBuilder.DropColumn(
                name: "EPostCombinePerDoctor",
                table: "DocumentSettings");
        }
    }
}
