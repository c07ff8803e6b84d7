/*
 * Migrates each of four database contexts from empty, checks that no migration or model change is
 * pending, then stores and reloads one entity to prove the schema works. Each test writes in one
 * context and reads in a second. The reload therefore comes from the database, not from entities
 * the first context still tracks.
 */
using Microsoft.EntityFrameworkCore;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;
using ObbeVia.DA;

namespace ObbeVia.Tests.DA;

public class DatabaseMigrationTests : IDisposable
{
	private readonly TestDatabase _db = new();

	public void Dispose() => _db.Dispose();

	/// <summary>
	/// Migrate applies every migration; HasPendingModelChanges fails the test when the entity model
	/// changed without a matching migration.
	/// </summary>
	private static void AssertMigrates(DbContext ctx)
	{
		ctx.Database.Migrate();
		Assert.Empty(ctx.Database.GetPendingMigrations());
		Assert.False(ctx.Database.HasPendingModelChanges());
	}

	[Fact]
	public void ConfigDatabase_MigratesFromEmpty_AndStoresSettings()
	{
		using (var ctx = new ConfigDbContext())
		{
			AssertMigrates(ctx);
			var settings = new Settings();
			// The typed lists are filled before saving, so the loaded settings hold per-module
			// SMTP and mailing entries.
			settings.EnsureTypedSettingsLists();
			settings.DatabaseSettings.PracticeMailAddress = "praxis@example.org";
			ctx.SettingsSet.Add(settings);
			ctx.SaveChanges();
		}
		using (var ctx = new ConfigDbContext())
		{
			// Include loads the SMTP and mailing lists together with the settings row.
			var loaded = ctx.SettingsSet.Include(s => s.SmtpSettingsList).Include(s => s.MailingSettingsList).Single();
			Assert.Equal("praxis@example.org", loaded.DatabaseSettings.PracticeMailAddress);
			Assert.Contains(loaded.SmtpSettingsList, s => s.SettingsType == ProgramModule.Doctors);
			Assert.Contains(loaded.MailingSettingsList, s => s.SettingsType == ProgramModule.Healthy);
		}
	}

	[Fact]
	public void HealthyDatabase_MigratesFromEmpty_AndStoresExamWithImport()
	{
		using (var ctx = new HealthyDataDbContext())
		{
			AssertMigrates(ctx);
			// The exam is saved together with its new import through the navigation, and a forward
			// log with default values is stored too.
			ctx.ExamSet.Add(new QuadeNoExam { Screeningfallnummer = "1234567", Email = "a@example.org", CsvImport = new CsvImport { FileName = "h.csv" } });
			ctx.MailForwardLogSet.Add(new MailForwardLog());
			ctx.SaveChanges();
		}
		using (var ctx = new HealthyDataDbContext())
		{
			// ExamSet holds a base type; IsType checks that the stored row comes back as the
			// QuadeNo subtype.
			var exam = Assert.IsType<QuadeNoExam>(ctx.ExamSet.Include(e => e.CsvImport).Single());
			Assert.Equal("1234567", exam.Screeningfallnummer);
			Assert.Equal("h.csv", exam.CsvImport.FileName);
		}
	}

	[Fact]
	public void AbnormalDatabase_MigratesFromEmpty_AndStoresContact()
	{
		using (var ctx = new AbnormalDataDbContext())
		{
			AssertMigrates(ctx);
			ctx.ContactDataSet.Add(new ContactData { ScreeningID = "42", Email = "b@example.org" });
			ctx.SaveChanges();
		}
		using (var ctx = new AbnormalDataDbContext())
			Assert.Equal("b@example.org", ctx.ContactDataSet.Single(c => c.ScreeningID == "42").Email);
	}

	[Fact]
	public void DoctorsDatabase_MigratesFromEmpty_AndStoresDoctorWithExam()
	{
		// Normalizing lower-cases the fields, as the reload below shows for the surname.
		var address = new DoctorAddress { Vorname = "Eva", Nachname = "Muster", StrasseHnr = "Weg 1", PLZ = "12345", Ort = "Stadt" };
		var normalized = address.ToNormalized();
		using (var ctx = new DoctorsDataDbContext())
		{
			AssertMigrates(ctx);
			var exam = new QuadeNoExam { Screeningfallnummer = "7654321", CsvImport = new CsvImport { FileName = "d.csv", ImportType = ProgramModule.Doctors } };
			// The doctor is keyed by the hash of the normalized address and holds both the raw and
			// the normalized copy.
			ctx.DoctorSet.Add(new Doctor { NormalizedHash = normalized.BuildHash(), Address = address, AddressNormalized = normalized, Exams = [exam] });
			ctx.SaveChanges();
		}
		using (var ctx = new DoctorsDataDbContext())
		{
			var doctor = ctx.DoctorSet.Include(d => d.Exams).Single();
			Assert.Equal("Muster", doctor.Address.Nachname);
			Assert.Equal("muster", doctor.AddressNormalized.Nachname);
			Assert.Equal("7654321", Assert.IsType<QuadeNoExam>(Assert.Single(doctor.Exams)).Screeningfallnummer);
		}
	}
}
