/*
 * Adds the MailForwardLogSet table to the SQLite schema when applied and drops it again when
 * rolled back, without touching any other table.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.HealthyDataDb
{
    /// <inheritdoc />
    public partial class AddMailForwardLog : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only FailureReason is nullable, which matches the model where it is the only
            // optional string. SQLite stores ForwardedAt as TEXT and Success as 0 or 1 in an
            // INTEGER column.
            migrationBuilder.CreateTable(
                name: "MailForwardLogSet",
                columns: table => new
                {
                    MailForwardLogID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ImapUniqueId = table.Column<string>(type: "TEXT", nullable: false),
                    MessageId = table.Column<string>(type: "TEXT", nullable: false),
                    ForwardedTo = table.Column<string>(type: "TEXT", nullable: false),
                    ForwardedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Success = table.Column<bool>(type: "INTEGER", nullable: false),
                    FailureReason = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The table's only key is the autoincrement MailForwardLogID, so the same
                    // ImapUniqueId or MessageId can appear in several rows.
                    table.PrimaryKey("PK_MailForwardLogSet", x => x.MailForwardLogID);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table deletes every logged forward. No other table holds a foreign key
            // to it, so nothing has to be removed first.
            migrationBuilder.DropTable(
                name: "MailForwardLogSet");
        }
    }
}
