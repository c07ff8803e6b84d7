using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ObbeVia.DA.Migrations.DoctorsDataDb
{
    /// <inheritdoc />
    [DbContext(typeof(DoctorsDataDbContext))]
    [Migration("20260621061948_InitialMigration")]
    public partial class InitialMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "DoctorSimilarityIgnore",
                columns: table => new
                {
                    NormalizedHashA = table.Column<string>(type: "TEXT", nullable: false),
                    NormalizedHashB = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key stores each pair once in the stored order, so (A,B) and
                    // (B,A) are distinct rows unless callers order the hashes first.
                    table.PrimaryKey("PK_DoctorSimilarityIgnore", x => new { x.NormalizedHashA, x.NormalizedHashB });
                });

            migrationBuilder.CreateTable(
                name: "DoctorExam",
                columns: table => new
                {
                    DoctorNormalizedHash = table.Column<string>(type: "TEXT", nullable: false),
                    ExamID = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key prevents linking the same doctor to the same exam twice.
                    table.PrimaryKey("PK_DoctorExam", x => new { x.DoctorNormalizedHash, x.ExamID });
                    // Removing a DoctorSet row deletes all its DoctorExam links, so a doctor
                    // cannot be dropped while leaving orphan exam links behind.
                    table.ForeignKey(
                        name: "FK_DoctorExam_DoctorSet_DoctorNormalizedHash",
                        column: x => x.DoctorNormalizedHash,
                        principalTable: "DoctorSet",
                        principalColumn: "NormalizedHash",
                        onDelete: ReferentialAction.Cascade);
                    // Removing an ExamSet row likewise deletes its links; DoctorSet and ExamSet
                    // must already exist for these keys to be created.
                    table.ForeignKey(
                        name: "FK_DoctorExam_ExamSet_ExamID",
                        column: x => x.ExamID,
                        principalTable: "ExamSet",
                        principalColumn: "ExamID",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
