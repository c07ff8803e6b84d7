using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.DoctorsDataDb {
    [DbContext(typeof(DoctorsDataDbContext))]
    [Migration("20260621061948_InitialMigration")]
    public partial class InitialMigration : Migration
    {
        /// <summary>
        /// Reverts the initial schema by dropping every table it created, ordered so that tables
        /// likely to reference others go before the tables they point to.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "DoctorExam");

            migrationBuilder.DropTable(
                name: "DoctorInvalidKimAddresses");

            migrationBuilder.DropTable(
                name: "DoctorLdapResults");

            migrationBuilder.DropTable(
                name: "DoctorSimilarityIgnore");

            migrationBuilder.DropTable(
                name: "SendLogSet");

            // DoctorSet, ExamSet and CsvImportSet are dropped last, after the tables that may
            // refer to them.
            migrationBuilder.DropTable(
                name: "DoctorSet");

            migrationBuilder.DropTable(
                name: "ExamSet");

            migrationBuilder.DropTable(
                name: "CsvImportSet");
        }
    }
}
