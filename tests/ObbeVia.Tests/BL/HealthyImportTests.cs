/*
 * Tests for the Healthy and Abnormal CSV import, called the way the controller calls them, each on
 * its own database. Start loads settings, which migrates the databases, and returns the
 * ImportManager. Csv, QRow, MammaSoftCsv and Days build input files and dates relative to today.
 * The tests then check import stats, last-import info, duplicate-file lookup, deletion, rejection
 * of faulty files, listing and updating exams, and retention purging. Start, QRow, Csv and
 * QuadeNoHeader are internal so HealthyDocumentTests can reuse them.
 */
using System.Text;
using ObbeVia.BL.Common;
using ObbeVia.BL.Healthy;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Healthy;
using ObbeVia.DA;

namespace ObbeVia.Tests.BL;

/// <summary>CSV import, last import, delete, exams list/update/purge, as the controller calls them.</summary>
public class HealthyImportTests : IDisposable
{
	/// <summary>
	/// Ten columns. QRow fills them in this order, with an empty TeilnehmerinAnschriftenzusatz.
	/// </summary>
	internal const string QuadeNoHeader = "Screeningfallnummer;TeilnehmerinTitel;TeilnehmerinVornamen;TeilnehmerinNachname;TeilnehmerinStrasseHausnummer;TeilnehmerinAnschriftenzusatz;TeilnehmerinPLZ;TeilnehmerinOrt;AufnahmeDatum;Mammographieeinheit";
	private readonly TestDatabase _db = new();
	private readonly TestLog _log = new();
	private readonly TestAppState _state;

	public HealthyImportTests()
	{
		_state = new TestAppState(_db.Folder);
		_state.Settings.DatabaseSettings.SendTelemetry = false;
	}

	public void Dispose() => _db.Dispose();

	/// <summary>Opens the databases as the server does at start (LoadSettings migrates them).</summary>
	internal static async Task<ImportManager> Start(TestAppState state, TestLog log, string system)
	{
		// The screening system must be set before LoadSettings so the settings and the returned
		// manager use it.
		state.Settings.DatabaseSettings.ScreeningSystem = system;
		await new SettingsManager(log, state).LoadSettings();
		return new ImportManager(log, state);
	}

	/// <summary>A QuadeNo row: case number, name, PLZ, exam date.</summary>
	internal static string QRow(string id, string vorname, string nachname, string plz, string datum) =>
		$"{id};Frau;{vorname};{nachname};Weg 1;;{plz};Musterstadt;{datum};ME Nord";

	/// <summary>
	/// Lines are joined with CRLF and nothing is added, so the caller passes the header as the
	/// first line.
	/// </summary>
	internal static Stream Csv(params string[] lines) => new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\r\n", lines)));

	/// <summary>A MammaSoft export (Latin-1, all its columns); each row gives its value per column name.</summary>
	private static Stream MammaSoftCsv(params Func<string, string?>[] rows)
	{
		// Every column of the MammaSoft map is written, so the file always matches the expected
		// layout.
		var header = ExamCsvMaps.CsvMaps["MammaSoftExam"]!.Values.ToList();
		// A row function returning null leaves that cell empty. The header line is prepended once
		// before all rows.
		var lines = rows.Select(cell => string.Join(";", header.Select(h => cell(h) ?? ""))).Prepend(string.Join(";", header));
		return new MemoryStream(Encoding.Latin1.GetBytes(string.Join("\r\n", lines)));
	}

	/// <summary>
	/// A date the given number of days before today, as dd.MM.yyyy. A negative value gives a future
	/// date: Days(-5) is five days ahead.
	/// </summary>
	private static string Days(int daysAgo) => DateTime.Today.AddDays(-daysAgo).ToString("dd.MM.yyyy");

	[Fact]
	public async Task MammaSoftImport_LastImport_AlreadyImported_Delete()
	{
		// The contact saved before the import is what turns MS1 into a mail in the stats below.
		var import = await Start(_state, _log, "MammaSoft");
		// A recent contact of the Anmeldung tool turns its participant's letter into a mail.
		Assert.True((await new ContactManager(_log, _state).SaveContactAsync(new ContactData { ScreeningID = "MS1", Email = "erika@beispiel.de" })).Success);
		Func<string, string?> Row(string id, string nachname) => h => h switch
		{
			"Screening-ID" => id, "Nachname" => nachname, "Vorname" => "Erika", "PLZ" => "12345",
			"Geburtsdatum" => "01.02.1960", "Untersuchungsdatum" => Days(3), _ => null
		};

		// "Jürgens" and "Schütz" go through Latin-1 encoding, which the assertion below reads
		// back.
		var info = await import.ImportExamsFromCsvAsync("ms.csv", MammaSoftCsv(Row("MS1", "Jürgens"), Row("MS2", "Schütz")), ProgramModule.Healthy);

		Assert.Equal("Import erfolgreich!", info.Status);
		// Two exams in total: MS1 has a contact and is mailed, while MS2 has none and is printed.
		Assert.Equal((2, 1, 1), (info.ExamsStats.imported, info.ExamsStats.mailed, info.ExamsStats.printed));
		Assert.True(await import.IsFileAlreadyImported("ms.csv", ProgramModule.Healthy));
		Assert.False(await import.IsFileAlreadyImported("andere.csv", ProgramModule.Healthy));
		var last = await import.GetLastImportInfoAsync(ProgramModule.Healthy);
		Assert.Equal(("ms.csv", 2, 1, 1), (last.LastImportFileName, last.ExamsStats.imported, last.ExamsStats.mailed, last.ExamsStats.printed));
		var exams = (await new ExamsManager(_state).GetExamsAsync()).Cast<MammaSoftExam>().OrderBy(e => e.ScreeningID).ToList();
		Assert.Equal(["Jürgens", "Schütz"], exams.Select(e => e.Nachname)); // read as Latin-1
		Assert.Equal(("erika@beispiel.de", SendStates.Mailing, SendStates.Printing), (exams[0].Email, exams[0].SendState, exams[1].SendState));

		Assert.True(await import.DeleteImportAsync(last.LastImportID, ProgramModule.Healthy));
		// Deleting the same import again reports false, and the import's exams, its last-import
		// info and its file name record are all gone afterwards.
		Assert.False(await import.DeleteImportAsync(last.LastImportID, ProgramModule.Healthy));
		Assert.Equal("Kein Import vorhanden", (await import.GetLastImportInfoAsync(ProgramModule.Healthy)).Status);
		Assert.False(await import.IsFileAlreadyImported("ms.csv", ProgramModule.Healthy));
		Assert.Empty(await new ExamsManager(_state).GetExamsAsync());
	}

	[Fact]
	public async Task QuadeNoImport_MailColumnDecidesMailOrLetter()
	{
		var import = await Start(_state, _log, "QuadeNo");

		// The extra E-Mail and Mobilnummer columns are appended to header and rows alike. Only
		// 1001 has an address.
		var info = await import.ImportExamsFromCsvAsync("q.csv", Csv(QuadeNoHeader + ";E-Mail;Mobilnummer",
			QRow("1001", "Erika", "Mustermann", "12345", Days(2)) + ";erika@beispiel.de;",
			QRow("1002", "Anna", "Beispiel", "54321", Days(2)) + ";;"), ProgramModule.Healthy);

		Assert.Equal("Import erfolgreich!", info.Status);
		Assert.Equal((2, 1, 1), (info.ExamsStats.imported, info.ExamsStats.mailed, info.ExamsStats.printed));
		var exam = (await new ExamsManager(_state).GetExamsAsync()).Cast<QuadeNoExam>().Single(e => e.Screeningfallnummer == "1001");
		// AufnahmeDatum is read from dd.MM.yyyy text into a DateOnly two days before today.
		Assert.Equal(("Mustermann", DateOnly.FromDateTime(DateTime.Today.AddDays(-2)), SendStates.Mailing), (exam.TeilnehmerinNachname, exam.AufnahmeDatum, exam.SendState));
	}

	[Fact]
	public async Task QuadeNoAbnormalImport_WithoutMailColumn_AllLetters()
	{
		var import = await Start(_state, _log, "QuadeNo");

		// Abnormal import without a mail column: both exams are counted as printed and none as
		// mailed.
		var info = await import.ImportExamsFromCsvAsync("a.csv", Csv(QuadeNoHeader,
			QRow("2001", "Erika", "Mustermann", "12345", Days(2)), QRow("2002", "Anna", "Beispiel", "54321", Days(2))), ProgramModule.Abnormal);

		Assert.Equal("Import erfolgreich!", info.Status);
		Assert.Equal((2, 0, 2), (info.ExamsStats.imported, info.ExamsStats.mailed, info.ExamsStats.printed));
		var last = await import.GetLastImportInfoAsync(ProgramModule.Abnormal);
		Assert.Equal(("a.csv", 0, 2), (last.LastImportFileName, last.ExamsStats.mailed, last.ExamsStats.printed));
		// The file is recorded under Abnormal only, so the same name is not reported as already
		// imported for Healthy.
		Assert.False(await import.IsFileAlreadyImported("a.csv", ProgramModule.Healthy));
	}

	[Fact]
	public async Task Import_RejectsFaultyFiles_AndStoresNothing()
	{
		var import = await Start(_state, _log, "QuadeNo");

		var badCell = await import.ImportExamsFromCsvAsync("bad.csv", Csv(QuadeNoHeader,
			QRow("3001", "Erika", "Mustermann", "12345", Days(2)), QRow("3002", "Anna", "Beispiel", "543", Days(2))), ProgramModule.Healthy);
		// Dropping Mammographieeinheit from the header and its value from the row is rejected as a
		// layout error, not as a value error.
		var missingColumn = await import.ImportExamsFromCsvAsync("col.csv", Csv(QuadeNoHeader.Replace(";Mammographieeinheit", ""),
			"3003;Frau;Erika;Mustermann;Weg 1;;12345;Musterstadt;" + Days(2)), ProgramModule.Healthy);
		// The same manager is reused after switching the system, so the next import is read as
		// MammaSoft.
		_state.Settings.DatabaseSettings.ScreeningSystem = "MammaSoft";
		// A row with an Abklärungstermin is rejected as abnormal, and AllowCorrection is false for
		// this case.
		var abnormalRow = await import.ImportExamsFromCsvAsync("ms.csv",
			MammaSoftCsv(h => h switch { "Screening-ID" => "MS9", "Abklärungstermin" => Days(-5), _ => null }), ProgramModule.Healthy);

		Assert.Equal(("Die CSV-Datei enthält ungültige Werte.", "error"), (badCell.Status, badCell.CssClass));
		Assert.Equal(["Zeile 3: \"TeilnehmerinPLZ\" muss eine 5-stellige Postleitzahl sein."], badCell.Errors);
		Assert.Equal("Die CSV-Datei hat nicht das erwartete Layout.", missingColumn.Status);
		Assert.Contains("Mammographieeinheit", Assert.Single(missingColumn.Errors));
		Assert.StartsWith("Die CSV-Datei enthält auffällige Untersuchungen", abnormalRow.Status);
		Assert.False(abnormalRow.AllowCorrection);
		// None of the three faulty imports left an import record behind.
		Assert.Equal("Kein Import vorhanden", (await import.GetLastImportInfoAsync(ProgramModule.Healthy)).Status);
	}

	[Fact]
	public async Task Exams_ListByDateRange_AndUpdateMirrorsContact()
	{
		var import = await Start(_state, _log, "QuadeNo");
		await import.ImportExamsFromCsvAsync("q.csv", Csv(QuadeNoHeader,
			QRow("4001", "Erika", "Mustermann", "12345", "01.03.2025"), QRow("4002", "Anna", "Beispiel", "54321", "01.06.2025")), ProgramModule.Healthy);
		var exams = new ExamsManager(_state);

		// Only 4002 (01.06.2025) lies inside 1 May to 1 July 2025; 4001 (01.03.2025) does not.
		// Without bounds, both are listed.
		var inRange = (await exams.GetExamsAsync(new DateOnly(2025, 5, 1), new DateOnly(2025, 7, 1))).Cast<QuadeNoExam>().ToList();
		Assert.Equal("4002", Assert.Single(inRange).Screeningfallnummer);
		Assert.Equal(2, (await exams.GetExamsAsync()).Count);

		var exam = inRange[0];
		exam.TeilnehmerinNachname = "Beispiel-Neu";
		exam.Email = "anna@beispiel.de";
		exam.SendState = SendStates.Mailing;
		// Surname, mail address and send state are changed, and the address must also reach the
		// contact store, as the last assertion checks.
		await exams.UpdateExamsAsync(exam);

		var stored = (await exams.GetExamsAsync()).Cast<QuadeNoExam>().Single(e => e.Screeningfallnummer == "4002");
		Assert.Equal(("Beispiel-Neu", "anna@beispiel.de", SendStates.Mailing), (stored.TeilnehmerinNachname, stored.Email, stored.SendState));
		Assert.Equal("anna@beispiel.de", await new ContactManager(_log, _state).GetEmailByScreeningIdAsync("4002"));
	}

	[Fact]
	public async Task PurgeExams_DeletesPastRetention_OnlyWhenOlderDataConfirmsIt()
	{
		var import = await Start(_state, _log, "QuadeNo");
		// Retention is 30 days. 5001 is 33 days old and 5002 is 10.
		_state.Settings.DatabaseSettings.RetentionDays = 30;
		var exams = new ExamsManager(_state);
		await import.ImportExamsFromCsvAsync("1.csv", Csv(QuadeNoHeader,
			QRow("5001", "Erika", "Mustermann", "12345", Days(33)), QRow("5002", "Anna", "Beispiel", "54321", Days(10))), ProgramModule.Healthy);

		// 5001 is past retention, but no exam is older than retention + 5 days: the check reports nothing.
		Assert.Equal(0, await exams.PurgeExamsAsync(checkOnly: true));

		// 5003 is 40 days old, beyond retention + 5 = 35, so the check now counts both exams past
		// retention: 5001 and 5003.
		await import.ImportExamsFromCsvAsync("2.csv", Csv(QuadeNoHeader, QRow("5003", "Eva", "Alt", "12345", Days(40))), ProgramModule.Healthy);
		_state.Settings.DatabaseSettings.RetentionDays = 0;
		Assert.Equal(0, await exams.PurgeExamsAsync(checkOnly: false)); // 0 days: purging off
		_state.Settings.DatabaseSettings.RetentionDays = 30;
		// The check only counts: all three exams are still there afterwards.
		Assert.Equal(2, await exams.PurgeExamsAsync(checkOnly: true));
		Assert.Equal(3, (await exams.GetExamsAsync()).Count);

		Assert.Equal(2, await exams.PurgeExamsAsync(checkOnly: false));

		Assert.Equal("5002", Assert.IsType<QuadeNoExam>(Assert.Single(await exams.GetExamsAsync())).Screeningfallnummer);
		using var ctx = new HealthyDataDbContext();
		// Each import's deleted count went up by one. Ordered by file name, 1.csv (5001) and 2.csv
		// (5003) give [1, 1].
		Assert.Equal([1, 1], ctx.CsvImportSet.OrderBy(c => c.FileName).Select(c => c.ExamsStats.deleted).ToList());
	}
}
