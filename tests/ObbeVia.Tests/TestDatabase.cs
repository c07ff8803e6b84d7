/*
 * Redirects the static database paths of the four data contexts into one new temporary folder, and
 * deletes that folder on dispose after clearing the SQLite pools so that no open file blocks the
 * delete. Because the paths are static, test parallelization is switched off for the whole
 * assembly.
 */
using ObbeVia.DA;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ObbeVia.Tests;

/// <summary>
/// Points every context's static DatabasePath into a fresh temp folder; deleted on dispose.
/// </summary>
public sealed class TestDatabase : IDisposable
{
	public string Folder { get; } = Directory.CreateTempSubdirectory("obbevia-test-").FullName;

	public TestDatabase()
	{
		// The paths are static, so every context created after this point in the process uses the
		// new folder.
		ConfigDbContext.DatabasePath = Path.Combine(Folder, "ObbeVia.config.db");
		HealthyDataDbContext.DatabasePath = Path.Combine(Folder, "ObbeVia.healthy.db");
		DoctorsDataDbContext.DatabasePath = Path.Combine(Folder, "ObbeVia.doctors.db");
		AbnormalDataDbContext.DatabasePath = Path.Combine(Folder, "ObbeVia.abnormal.db");
	}

	public void Dispose()
	{
		Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
		Directory.Delete(Folder, true);
	}
}
