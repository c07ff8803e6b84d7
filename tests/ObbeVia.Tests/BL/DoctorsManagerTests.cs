/*
 * Tests the doctor list that imports build: exam and import counts per doctor, a doctor's exams,
 * aliases, address and KIM updates, grouping by similar names, per-doctor sending mode and invalid
 * KIM addresses. Each test first stores data through the base class's Import helper from one or
 * more CSV files. It then calls the DoctorsManager methods through Doctors and reads a doctor back
 * with Doctor to see what was stored.
 */
using ObbeVia.BL.Doctors;
using ObbeVia.BO;
using ObbeVia.BO.Doctors;
using ObbeVia.DA;

namespace ObbeVia.Tests.BL;

/// <summary>
/// The doctors list and what the screens do with a doctor, through DoctorsManager and KimMailManager.
/// </summary>
public sealed class DoctorsManagerTests : DoctorsTest
{
	/// <summary>
	/// Berg appears in both files and Kurz only in the second. Berg therefore ends with two exams
	/// from two imports, and Kurz with one exam from one import.
	/// </summary>
	private async Task ImportTwice()
	{
		await Import(QuadeNoSimple((Berg, new("1001", "Erika", "Muster"))), "erste.csv");
		await Import(QuadeNoSimple((Berg, new("1002", "Maria", "Beispiel")), (Kurz, new("1003", "Eva", "Probe"))), "zweite.csv");
	}

	[Fact]
	public async Task DoctorsList_CountsExamsAndImportsPerDoctor()
	{
		await ImportTwice();

		var doctors = await Doctors.GetDoctorsAsync();

		// Tuples sort by name first, so the expected order is Berg then Kurz whatever order the
		// query returns.
		Assert.Equal([("Berg", 2, 2), ("Kurz", 1, 1)], doctors.Select(d => (d.Address.Nachname, d.ExamsCount, d.ImportsCount)).Order());
	}

	[Fact]
	public async Task DoctorExams_AreTheExamsOfThatDoctor()
	{
		await ImportTwice();

		var exams = await Doctors.GetDoctorExamsAsync((await Doctor("Berg")).NormalizedHash);

		// Only the exams stored under Berg's hash: Muster from the first file and Beispiel from
		// the second. Probe belongs to Kurz.
		Assert.Equal(["Beispiel", "Muster"], exams.Cast<QuadeNoExam>().Select(e => e.TeilnehmerinNachname).Order());
	}

	[Fact]
	public async Task Aliases_AreListedUnderTheirDoctor_NotInTheList()
	{
		App.Settings.DatabaseSettings.ScreeningSystem = "MammaSoft";
		// The same doctor comes once with a Standort and once without. The assertions below expect
		// one listed doctor holding both exams, with the other variant listed only as its alias,
		// carrying an empty StandortName.
		await Import(MammaSoft((new("5001", "Erika", "Muster"), Berg with { Standort = "Praxis am Markt" }, null), (new("5002", "Maria", "Beispiel"), Berg, null)));

		var canonical = Assert.Single(await Doctors.GetDoctorsAsync());
		var alias = Assert.Single(await Doctors.GetDoctorAliasAddressesAsync(canonical.NormalizedHash));

		Assert.Equal((1, 2), (canonical.AliasCount, canonical.ExamsCount));
		Assert.Equal(("Berg", ""), (alias.Address.Nachname, alias.Address.StandortName));
	}

	[Fact]
	public async Task UpdateDoctor_StoresAddressAndKimAddress_AndMovesThePendingSendToKim()
	{
		await ImportTwice();
		var berg = await Doctor("Berg");
		(berg.KimAddress, berg.Lanr, berg.Address.Telefon) = ("anna.berg@praxis.kim.telematik", "123456789", "0123 456");

		// The KIM address, LANR and phone were set on the loaded object; the update must store all
		// three.
		await Doctors.UpdateDoctorAsync(berg);

		berg = await Doctor("Berg");
		// Storing a KIM address is expected to move Berg's pending send to Mailing.
		Assert.Equal(("anna.berg@praxis.kim.telematik", "123456789", "0123 456", SendStates.Mailing), (berg.KimAddress, berg.Lanr, berg.Address.Telefon, berg.SendState));
	}

	[Fact]
	public async Task MatchAndRemoveAlias_MoveTheExamsOverAndBack()
	{
		// The second variant differs only in the street, so it becomes a separate doctor.
		var bergB = Berg with { Strasse = "Hauptstraße 1" };
		await Import(QuadeNoSimple((Berg, new("1001", "Erika", "Muster")), (bergB, new("1002", "Maria", "Beispiel"))));
		var doctors = await Doctors.GetDoctorsAsync();
		var (primary, alias) = (doctors.Single(d => d.Address.StrasseHnr == Berg.Strasse).NormalizedHash, doctors.Single(d => d.Address.StrasseHnr == bergB.Strasse).NormalizedHash);

		// Matching returns 1 and leaves one doctor with both exams and one alias. Removing the
		// alias returns 1 and splits them back to one exam each, with no alias left.
		Assert.Equal(1, await Doctors.MatchDoctorAsAliasAsync(primary, alias));
		var matched = Assert.Single(await Doctors.GetDoctorsAsync());
		Assert.Equal((primary, 2, 1), (matched.NormalizedHash, matched.ExamsCount, matched.AliasCount));

		Assert.Equal(1, await Doctors.RemoveAliasAsync(alias));
		Assert.Equal([1, 1], (await Doctors.GetDoctorsAsync()).Select(d => d.ExamsCount));
		Assert.Empty(await Doctors.GetDoctorAliasAddressesAsync(primary));
	}

	[Fact]
	public async Task RemoveAlias_GivesBackAnExamThatBothDoctorsShare()
	{
		App.Settings.DatabaseSettings.ScreeningSystem = "MammaSoft";
		var bergB = Berg with { Strasse = "Hauptstraße 1" };
		// Exam 5001 names both Berg and bergB, while 5002 names only bergB, so the counts start at
		// 1 and 2. After match and remove they must again be 1 and 2, so the shared exam is back
		// with both doctors.
		await Import(MammaSoft((new("5001", "Erika", "Muster"), Berg, bergB), (new("5002", "Maria", "Beispiel"), bergB, null)));
		var doctors = await Doctors.GetDoctorsAsync();
		Assert.Equal([1, 2], doctors.Select(d => d.ExamsCount).Order());
		var (primary, alias) = (doctors.Single(d => d.Address.StrasseHnr == Berg.Strasse).NormalizedHash, doctors.Single(d => d.Address.StrasseHnr == bergB.Strasse).NormalizedHash);

		Assert.Equal(1, await Doctors.MatchDoctorAsAliasAsync(primary, alias));
		Assert.Equal(1, await Doctors.RemoveAliasAsync(alias));

		Assert.Equal([1, 2], (await Doctors.GetDoctorsAsync()).Select(d => d.ExamsCount).Order());
	}

	[Fact]
	public async Task SimilarDoctors_GroupsSimilarNames_UntilThePairIsIgnored()
	{
		// Bergmann at PLZ 12346 is near enough to Berg to form the single group at threshold 90,
		// while Kurz stays out. Once that pair is ignored, no group is left.
		await Import(QuadeNoSimple((Berg, new("1001", "Erika", "Muster")), (Berg with { Nachname = "Bergmann", Plz = "12346" }, new("1002", "Maria", "Beispiel")), (Kurz, new("1003", "Eva", "Probe"))));
		var group = Assert.Single(await Doctors.GetSimilarDoctorsAsync(90));
		var similar = Assert.Single(group.SimilarDoctors);
		Assert.Equal(["Berg", "Bergmann"], new[] { group.Primary.Address.Nachname, similar.Doctor.Address.Nachname }.Order());

		await Doctors.IgnoreSimilarDoctorPairAsync(similar.Doctor.NormalizedHash, group.Primary.NormalizedHash);

		Assert.Empty(await Doctors.GetSimilarDoctorsAsync(90));
	}

	[Fact]
	public async Task SendingMode_IsStoredPerDoctor_AndNullGoesBackToTheDefault()
	{
		await ImportTwice();
		string hash = (await Doctor("Berg")).NormalizedHash;

		await Doctors.SetMailSendingModeAsync(hash, MailSendingMode.MultipleMails);
		Assert.Equal(MailSendingMode.MultipleMails, (await Doctor("Berg")).MailSendingMode);
		// Null clears the per-doctor choice, and the stored value reads back as null.
		await Doctors.SetMailSendingModeAsync(hash, null);
		Assert.Null((await Doctor("Berg")).MailSendingMode);
	}

	[Fact]
	public async Task MarkKimAddressInvalid_ClearsTheAddress_MarksTheMailReturned_AndRequeuesTheImport()
	{
		await ImportTwice();
		var berg = await Doctor("Berg");
		int importId = berg.ImportIds.Max();
		// Writes state straight into the database that an import alone does not produce. Berg gets
		// a KIM address, the Mailed state and empty SendCsvImportIds, plus a Mailed send log for
		// his newest import.
		using (var ctx = new DoctorsDataDbContext())
		{
			var stored = ctx.DoctorSet.Single(d => d.NormalizedHash == berg.NormalizedHash);
			(stored.KimAddress, stored.SendState, stored.SendCsvImportIds) = ("anna.berg@praxis.kim.telematik", SendStates.Mailed, []);
			ctx.SendLogSet.Add(new SendLog { DoctorNormalizedHash = berg.NormalizedHash, CsvImportID = importId, SendState = SendStates.Mailed, Recipient = stored.KimAddress, SendDateTime = DateTime.Now });
			ctx.SaveChanges();
		}
		berg = await Doctor("Berg");

		// A hard bounce for that address, naming the import it concerned and the server's reply
		// text.
		await new KimMailManager(Log, App).MarkKimAddressInvalidAsync(berg, berg.KimAddress, KimInvalidReason.HardBounce, [importId], "550 Postfach unbekannt");

		berg = await Doctor("Berg");
		// The address must be cleared, and both the doctor and its one send log set to
		// ReturnedMail.
		Assert.Equal(("", SendStates.ReturnedMail, SendStates.ReturnedMail), (berg.KimAddress, berg.SendState, berg.SendLogs.Single().SendState));
		// The import ID goes back into SendCsvImportIds, so that import is queued to be sent
		// again.
		Assert.Equal([importId], berg.SendCsvImportIds);
		using var check = new DoctorsDataDbContext();
		// The rejected address is kept in InvalidKimAddresses together with its reason.
		var invalid = check.DoctorSet.Single(d => d.NormalizedHash == berg.NormalizedHash).InvalidKimAddresses.Single();
		Assert.Equal(("anna.berg@praxis.kim.telematik", KimInvalidReason.HardBounce), (invalid.KimAddress, invalid.Reason));
	}
}
