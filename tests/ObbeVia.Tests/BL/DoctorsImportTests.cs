/*
 * Tests the doctors import from CSV input to stored doctors, exams and import records, and the two
 * later operations on an import: deleting it and resending it. Each test builds its input with
 * helpers inherited from DoctorsTest and passes it to Import. It then inspects the result through
 * a new DoctorsDataDbContext or through the Doctors manager. Imported doctors are expected to wait
 * in the print queue with the import's id in SendCsvImportIds; deleting and resending then rewrite
 * that list.
 */
using Microsoft.EntityFrameworkCore;
using ObbeVia.BL.Common;
using ObbeVia.BL.Doctors;
using ObbeVia.BO;
using ObbeVia.BO.Doctors;
using ObbeVia.DA;

namespace ObbeVia.Tests.BL;

/// <summary>
/// Doctors imports (QuadeNo simple and grouped, MammaSoft) and deleting and resending a doctors import.
/// </summary>
public sealed class DoctorsImportTests : DoctorsTest
{
	[Fact]
	public async Task QuadeNoSimpleImport_CreatesDoctorsWithTheirExams_QueuedForPrint()
	{
		// Three exams for two doctors: Berg gets two and Kurz one, which gives the expected counts
		// of 3 exams and 2 doctors.
		var info = await Import(QuadeNoSimple((Berg, new("1001", "Erika", "Muster")), (Berg, new("1002", "Maria", "Beispiel")), (Kurz, new("1003", "Eva", "Probe"))));

		Assert.Equal("success", info.CssClass);
		Assert.Equal((3, 2), (info.ExamsStats.imported, info.DoctorsStats.imported));
		using var ctx = new DoctorsDataDbContext();
		// Single() also checks that exactly one import record was written.
		int importId = ctx.CsvImportSet.Single().CsvImportID;
		var doctors = ctx.DoctorSet.Include(d => d.Exams).ToList();
		Assert.Equal(["1001", "1002"], doctors.Single(d => d.Address.Nachname == "Berg").Exams.Cast<QuadeNoExam>().Select(e => e.Screeningfallnummer).Order());
		Assert.All(doctors, d => Assert.Equal(SendStates.Printing, d.SendState));
		Assert.All(doctors, d => Assert.Equal([importId], d.SendCsvImportIds));
	}

	[Fact]
	public async Task QuadeNoGroupedImport_SplitsTheParticipantCellIntoExams()
	{
		// One participant cell for Berg holds two participants. The first has a two-word surname
		// and a Gewebedichte value, the second only a surname, so both ways of splitting are
		// covered.
		var info = await Import(QuadeNoGrouped((Berg, [new("2001", "Erika", "Muster Meier", "B"), new("2002", "Maria", "Beispiel")])));

		Assert.Equal("success", info.CssClass);
		using var ctx = new DoctorsDataDbContext();
		Assert.True(ctx.CsvImportSet.Single().doctorsGrouped);
		var exams = ctx.DoctorSet.Include(d => d.Exams).Single().Exams.Cast<QuadeNoExam>().OrderBy(e => e.Screeningfallnummer).ToList();
		Assert.Equal(("2001", "Erika", "Muster Meier", "B", new DateOnly(2025, 3, 3)),
			(exams[0].Screeningfallnummer, exams[0].TeilnehmerinVornamen, exams[0].TeilnehmerinNachname, exams[0].Gewebedichte, exams[0].AufnahmeDatum));
		Assert.Equal(("2002", "Beispiel"), (exams[1].Screeningfallnummer, exams[1].TeilnehmerinNachname));
	}

	[Fact]
	public async Task MammaSoftImport_CreatesHausAndFacharzt_AndTakesTheSameDoctorWithoutStandortAsAlias()
	{
		App.Settings.DatabaseSettings.ScreeningSystem = "MammaSoft";
		// Berg appears twice: with a Standort as the first doctor of exam 5001, and without one
		// for exam 5002. Kurz is the second doctor of exam 5001.
		var info = await Import(MammaSoft((new("5001", "Erika", "Muster"), Berg with { Standort = "Praxis am Markt" }, Kurz), (new("5002", "Maria", "Beispiel"), Berg, null)));

		Assert.Equal("success", info.CssClass);
		using var ctx = new DoctorsDataDbContext();
		var doctors = ctx.DoctorSet.Include(d => d.Exams).ToList();
		var canonical = doctors.Single(d => d.Address.StandortName == "Praxis am Markt");
		// The first doctor of an exam is expected as Hausarzt and the second as Facharzt.
		Assert.Equal((DoctorType.Hausarzt, DoctorType.Facharzt), (canonical.Type, doctors.Single(d => d.Address.Nachname == "Kurz").Type));
		// The Berg entry without a Standort must point to the canonical one through
		// CanonicalDoctorNormalizedHash, while both exams end up on the canonical doctor.
		Assert.Equal(canonical.NormalizedHash, doctors.Single(d => d.Address.Nachname == "Berg" && d.Address.StandortName == "").CanonicalDoctorNormalizedHash);
		Assert.Equal(["5001", "5002"], canonical.Exams.Cast<MammaSoftExam>().Select(e => e.ScreeningID).Order());
	}

	[Fact]
	public async Task DeleteImport_RemovesDoctorsLeftWithoutExams_AndRequeuesTheOthersWithoutIt()
	{
		// Berg appears in both imports and Kurz only in the second. Deleting the second import
		// must therefore remove Kurz, who has no exams left, and keep Berg with one exam.
		await Import(QuadeNoSimple((Berg, new("1001", "Erika", "Muster"))), "erste.csv");
		await Import(QuadeNoSimple((Berg, new("1002", "Maria", "Beispiel")), (Kurz, new("1003", "Eva", "Probe"))), "zweite.csv");
		var imports = await Doctors.GetAllCsvImportsAsync();

		Assert.True(await new ImportManager(Log, App).DeleteImportAsync(imports.Single(i => i.FileName == "zweite.csv").CsvImportID, ProgramModule.Doctors));

		var berg = Assert.Single(await Doctors.GetDoctorsAsync());
		Assert.Equal(("Berg", 1, SendStates.Printing), (berg.Address.Nachname, berg.ExamsCount, berg.SendState));
		// Only the deleted import's id is dropped from Berg's queue; the first import's id stays.
		Assert.Equal([imports.Single(i => i.FileName == "erste.csv").CsvImportID], berg.SendCsvImportIds);
	}

	[Fact]
	public async Task ResendImport_RequeuesPrintedDoctorsOnTheirLastChannelOnly()
	{
		// Without this licence the KIM runs throw, as KimRuns_WithoutLicence_AreRefused shows.
		App.GrantLicense("doctorsNotifications");
		var document = Of(App.Settings.DocumentSettingsList);
		(document.OutputType, document.OutputFolder) = (DocumentOutputType.CSV, Path.Combine(Db.Folder, "out"));
		await Import(QuadeNoSimple((Berg, new("1001", "Erika", "Muster"))));
		// One print run is made first, so the resends below act on a doctor who has already been
		// printed.
		await new KimDocumentManager(Log, App).CreatePrintDocuments();
		int importId = (await Doctors.GetAllCsvImportsAsync()).Single().CsvImportID;
		var imports = new ImportManager(Log, App);

		// Resending on the mailing channel re-queues nobody (0), because Berg's last channel was
		// print. Resending on the printing channel re-queues him (1).
		Assert.Equal(0, await imports.ResendImportAsync(importId, ProgramModule.Doctors, SendStates.Mailing));
		Assert.Equal(1, await imports.ResendImportAsync(importId, ProgramModule.Doctors, SendStates.Printing));

		var berg = await Doctor("Berg");
		Assert.Equal(SendStates.Printing, berg.SendState);
		Assert.Equal([importId], berg.SendCsvImportIds);
	}
}
