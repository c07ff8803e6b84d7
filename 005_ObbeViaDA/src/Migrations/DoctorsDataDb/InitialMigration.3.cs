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
    }
}
