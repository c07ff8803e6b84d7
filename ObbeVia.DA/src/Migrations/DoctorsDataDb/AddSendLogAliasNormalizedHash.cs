/*
 * Entity Framework Core migration that adds two nullable columns to SendLogSet, a TEXT
 * AliasNormalizedHash and an INTEGER MailSendingMode, plus an index on the hash column. Down
 * undoes these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.DoctorsDataDb
{
    /// <inheritdoc />
    public partial class AddSendLogAliasNormalizedHash : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both new columns are nullable, so rows already in the table get null and no default
            // value is needed.
            migrationBuilder.AddColumn<string>(
                name: "AliasNormalizedHash",
                table: "SendLogSet",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "MailSendingMode",
                table: "SendLogSet",
                type: "INTEGER",
                nullable: true);

            // The non-unique index lets lookups filtered on AliasNormalizedHash avoid a full table
            // scan.
            migrationBuilder.CreateIndex(
                name: "IX_SendLogSet_AliasNormalizedHash",
                table: "SendLogSet",
                column: "AliasNormalizedHash");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index is dropped before its column because it depends on that column.
            migrationBuilder.DropIndex(
                name: "IX_SendLogSet_AliasNormalizedHash",
                table: "SendLogSet");

            migrationBuilder.DropColumn(
                name: "AliasNormalizedHash",
                table: "SendLogSet");

            migrationBuilder.DropColumn(
                name: "MailSendingMode",
                table: "SendLogSet");
        }
    }
}
