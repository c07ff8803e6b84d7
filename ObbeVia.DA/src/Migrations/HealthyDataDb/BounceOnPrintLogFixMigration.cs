using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.HealthyDataDb
{
    /// <inheritdoc />
    public partial class BounceOnPrintLogFixMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {

        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
