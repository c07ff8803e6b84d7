/*
 * Adds a required text column Gewebedichte to ExamSet on upgrade and removes it on downgrade, so
 * Up and Down must stay mirror images.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.HealthyDataDb
{
    /// <inheritdoc />
    public partial class AddGewebedichte : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so rows already in ExamSet get an empty string.
            migrationBuilder.AddColumn<string>(
                name: "Gewebedichte",
                table: "ExamSet",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards every stored value; running Up again brings back only empty
            // strings.
            migrationBuilder.DropColumn(
                name: "Gewebedichte",
                table: "ExamSet");
        }
    }
}
