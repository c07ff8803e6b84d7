/*
 * Drives the server's HTTP API end to end, mostly through ObbeViaApiProxy and, for the contact
 * endpoint, through a raw HttpClient. Every test runs against the one server that ServerFixture
 * starts for the whole class, so the settings and data written by one test are still there for the
 * next. Assertions are written to allow for that, as the dashboard's lower bound shows. Most tests
 * first call SaveValidSettingsAsync, so the server holds settings it accepts before the job under
 * test runs. Parallel test runs are switched off for the whole assembly, so these tests run one
 * after another.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using ObbeVia.BO;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;
using ObbeVia.Proxy.Extentions;
using ObbeVia.Tests.BL;

namespace ObbeVia.Tests.Server;

/// <summary>
/// The API jobs through HTTP, called by ObbeViaApiProxy as the screens call them.
/// </summary>
public class ServerApiTests(ServerFixture server) : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Two-row import file in the QuadeNo column layout; string.Format fills {0} with the intake
	/// date. The second row leaves the last column empty, which the upload test uses as a
	/// participant without an e-mail address.
	/// </summary>
	private const string QuadeNoCsv =
		"Screeningfallnummer;TeilnehmerinTitel;TeilnehmerinVornamen;TeilnehmerinNachname;TeilnehmerinStrasseHausnummer;TeilnehmerinAnschriftenzusatz;TeilnehmerinPLZ;TeilnehmerinOrt;AufnahmeDatum;Mammographieeinheit;E-Mail\r\n" +
		"1000001;;Erika;Muster;Weg 1;;12345;Stadt;{0};ME 1;erika@example.org\r\n" +
		"1000002;;Gabi;Beispiel;Gasse 2;;12345;Stadt;{0};ME 1;\r\n";

	/// <summary>
	/// Loads the stored settings, fills the fields the server requires, saves them and fails the
	/// test unless the save succeeds. Starting from the loaded object carries over the stored
	/// Revision, so the save is not refused the way a stale revision is in the settings test. A
	/// null load falls back to empty settings.
	/// </summary>
	private async Task<Settings> SaveValidSettingsAsync()
	{
		var settings = await server.Proxy.LoadSettingsAsync("") ?? new Settings();
		// Creates the per-module settings lists that the foreach loops and the First lookup below
		// work on.
		settings.EnsureTypedSettingsLists();
		settings.DatabaseSettings.PracticeMailAddress = "praxis@example.org";
		settings.DatabaseSettings.ScreeningSystem = "QuadeNo";
		settings.DatabaseSettings.SendTelemetry = false;
		// Every SMTP entry gets a host and a user name; the tuple assignment sets both fields in
		// one statement.
		foreach (var smtp in settings.SmtpSettingsList) (smtp.Host, smtp.Username) = ("127.0.0.1", "test");
		foreach (var mailing in settings.MailingSettingsList) (mailing.ReplyToAddress, mailing.Body) = ("praxis@example.org", "Hallo {TeilnehmerinNachname}");
		// Only the Healthy document entry gets a template, built by HealthyDocumentTests.Template
		// from a single (null, text) pair that holds a «» merge field.
		settings.DocumentSettingsList.First(d => d.SettingsType == ProgramModule.Healthy).Template =
			HealthyDocumentTests.Template((null, "Brief an «TeilnehmerinNachname»"));
		var result = await server.Proxy.SaveSettingsAsync(settings, server.ClientState);
		// result.Error becomes the failure message, so a refused save shows the server's reason.
		Assert.True(result.Success, result.Error);
		return settings;
	}

	[Fact]
	public async Task HealthCheckAndStatusPage_ReportARunningServer()
	{
		// Checks both the JSON health endpoint and the HTML status page; the page is fetched with
		// a plain HttpClient and must contain the status-ok marker.
		Assert.Equal("healthy", (await server.Proxy.PerformHealthCheckAsync()).Status);
		string page = await new HttpClient().GetStringAsync(server.BaseUrl + "/ServerStatus");
		Assert.Contains("status-ok", page);
	}

	[Fact]
	public async Task WizardSettings_WithTheDoctorsMailEntriesEmpty_ValidateAndSave()
	{
		// Starts from empty settings and copies over only the stored Revision, so the doctors'
		// mail entries stay unset; the copied revision keeps the save from conflicting.
		var settings = new Settings { Revision = (await server.Proxy.LoadSettingsAsync(""))?.Revision ?? 0 };
		settings.EnsureTypedSettingsLists();
		settings.DatabaseSettings.PracticeMailAddress = "praxis@example.org";
		settings.DatabaseSettings.ScreeningSystem = "QuadeNo";
		settings.DatabaseSettings.SendTelemetry = false;
		var documents = settings.DocumentSettingsList.First(d => d.SettingsType == ProgramModule.Healthy);
		// Validation is only required to return a result here, not to pass.
		Assert.NotNull(await server.Proxy.ValidateDocumentSettingsAsync(documents, settings));
		var result = await server.Proxy.SaveSettingsAsync(settings, server.ClientState);
		Assert.True(result.Success, result.Error);
	}

	[Fact]
	public async Task Settings_SaveThenLoad_AndAStaleRevisionConflicts()
	{
		var saved = await SaveValidSettingsAsync();
		var loaded = await server.Proxy.LoadSettingsAsync("");
		Assert.Equal("praxis@example.org", loaded.DatabaseSettings.PracticeMailAddress);
		Assert.Equal(saved.Revision, loaded.Revision);
		Assert.NotNull(await server.Proxy.GetDocumentTemplate(ProgramModule.Healthy, ""));

		// One below the saved revision counts as stale: if the save left revision 3, sending 2
		// must come back with Conflict set instead of overwriting.
		loaded.Revision = saved.Revision - 1;
		var conflict = await server.Proxy.SaveSettingsAsync(loaded, server.ClientState);
		Assert.True(conflict.Conflict);
	}

	[Fact]
	public async Task Upload_ThenLastImportExamsUpdateAndDashboard()
	{
		await SaveValidSettingsAsync();
		// Both rows get today's date in dd.MM.yyyy form.
		string csv = string.Format(QuadeNoCsv, DateTime.Today.ToString("dd.MM.yyyy"));
		// The upload must report the "success" CSS class; the same file name is then expected as
		// the last import and as already imported.
		var info = await server.Proxy.UploadFileAsync("quadeno.csv", new MemoryStream(Encoding.UTF8.GetBytes(csv)), ProgramModule.Healthy, "");
		Assert.Equal("success", info.CssClass);
		Assert.Equal("quadeno.csv", (await server.Proxy.GetLastImportInfoAsync(ProgramModule.Healthy, "")).LastImportFileName);
		Assert.True(await server.Proxy.IsFileAlreadyImportedAsync("quadeno.csv", ProgramModule.Healthy, ""));

		var exams = await server.Proxy.GetExamsAsync("");
		// Gabi's row had no e-mail address, and the test expects her exam in the Printing send
		// state. The cast inside the filter assumes every exam is a QuadeNoExam, which matches the
		// QuadeNo screening system saved above.
		var gabi = Assert.IsType<QuadeNoExam>(exams.Single(e => ((QuadeNoExam)e).Screeningfallnummer == "1000002"));
		Assert.Equal(SendStates.Printing, gabi.SendState);
		gabi.Email = "gabi@example.org";
		// Writes the changed e-mail back, then reads all exams again to check that the change was
		// stored.
		await server.Proxy.UpdateExamsAsync(gabi);
		Assert.Equal("gabi@example.org", (await server.Proxy.GetExamsAsync("")).OfType<QuadeNoExam>().Single(e => e.Screeningfallnummer == "1000002").Email);

		var dashboard = await server.Proxy.GetHealthyDashboardDataAsync();
		// Uses >= rather than == because earlier tests in this class may already have imported
		// exams into the shared database.
		Assert.True(dashboard.AllExams!.TotalCount >= 2);
		Assert.NotNull(await server.Proxy.GetDoctorsDashbaordDataAsync());
	}

	[Fact]
	public async Task PreviewPdf_MergesTheSampleParticipantIntoTheTemplate()
	{
		await SaveValidSettingsAsync();
		var template = HealthyDocumentTests.Template((null, "Brief an «TeilnehmerinNachname» vom «AufnahmeDatum»"));
		// The template holds only merge fields and the server supplies the sample participant. The
		// regex therefore accepts any surname and any date in dd.MM.yyyy form.
		var pdf = await server.Proxy.CreatePreviewPdfAsync(template, ProgramModule.Healthy, false, PreviewOutputMode.Postdruck, false, "");
		Assert.Matches("Brief an \\S+ vom \\d\\d\\.\\d\\d\\.\\d{4}", HealthyDocumentTests.PdfText(pdf));
	}

	[Fact]
	public async Task Contact_SaveGetDelete_AnswersConflictAndSuspiciousAddress()
	{
		var contact = new ContactData { ScreeningID = "7000001", Email = "anna@example.org" };
		// The raw client's base address ends in /api/ObbeVia/, so the relative path "contact"
		// resolves under that prefix.
		Assert.Equal(HttpStatusCode.OK, (await server.Http.PostAsJsonAsync("contact", contact)).StatusCode);

		// A second address for the same ScreeningID is refused with 409, and the JSON body reports
		// the address already stored under existingEmail.
		var conflict = await server.Http.PostAsJsonAsync("contact", new ContactData { ScreeningID = "7000001", Email = "other@example.org" });
		Assert.Equal(HttpStatusCode.Conflict, conflict.StatusCode);
		Assert.Equal("anna@example.org", JsonDocument.Parse(await conflict.Content.ReadAsStringAsync()).RootElement.GetProperty("existingEmail").GetString());
		// An address in the kim.telematik domain is expected to be refused with 422.
		var suspicious = await server.Http.PostAsJsonAsync("contact", new ContactData { ScreeningID = "7000002", Email = "praxis@arzt.kim.telematik" });
		Assert.Equal(HttpStatusCode.UnprocessableEntity, suspicious.StatusCode);

		// Round trip: read back the stored address, delete it, and a read for the same ID must
		// then give 404.
		Assert.Contains("anna@example.org", await server.Http.GetStringAsync("contact?screeningId=7000001"));
		Assert.Equal(HttpStatusCode.OK, (await server.Http.DeleteAsync("contact?screeningId=7000001")).StatusCode);
		Assert.Equal(HttpStatusCode.NotFound, (await server.Http.GetAsync("contact?screeningId=7000001")).StatusCode);
	}

	[Fact]
	public async Task Licences_AreRefusedByTheVendorApi_AndRunsAnswerTheLicenceError()
	{
		await SaveValidSettingsAsync();
		// The vendor API that the server calls must hand out no valid licence and must refuse a
		// demo licence, so every run below meets the licence check.
		var licenses = await server.Proxy.GetLicensesAsync(true);
		Assert.DoesNotContain(licenses, l => l.IsValid());
		Assert.False((await server.Proxy.CreateDemoLicenseAsync("healthyNotifications")).Success);

		// The print jobs report the missing licence by throwing InvalidOperationException through
		// the proxy.
		await Assert.ThrowsAsync<InvalidOperationException>(() => server.Proxy.CreatePrintDocumentsAsync());
		await Assert.ThrowsAsync<InvalidOperationException>(() => server.Proxy.CreateKimPrintDocumentsAsync());

		// Mailing returns true at once and runs in the background; the licence error shows up
		// later in the server's mailing state.
		Assert.True(await server.Proxy.SendMails());
		// Polls the server-side state up to 50 times at 100 ms each, about 5 seconds, and stops as
		// soon as the first error is recorded.
		for (int i = 0; i < 50 && server.ServerState.BackgroundStates.Mailing.Errors.Count == 0; i++) await Task.Delay(100);
		Assert.Contains(server.ServerState.BackgroundStates.Mailing.Errors, e => e.Contains("Lizenz", StringComparison.OrdinalIgnoreCase));
	}

	[Fact]
	public async Task System_LogExportFileExistsUpdatesAndBackgroundStates()
	{
		await SaveValidSettingsAsync();
		// The anonymized log must contain the message the server writes when it starts.
		var log = await server.Proxy.GetAnonymizedServerLogAsync(1, "");
		Assert.Contains("ObbeVia-Server gestartet", log.LogContent);
		// FileExists checks paths on the server side: the config database must exist in the
		// server's database folder, and an unknown file name must not.
		Assert.True(await server.Proxy.FileExists(Path.Combine(server.ServerState.DatabaseFolder, "ObbeVia.config.db"), ""));
		Assert.False(await server.Proxy.FileExists(Path.Combine(server.ServerState.DatabaseFolder, "fehlt.db"), ""));
		// No update data is expected here, and the background states must carry a ServerTime that
		// has been set.
		Assert.Null(await server.Proxy.GetUpdateDataAsync());
		Assert.NotEqual(default, (await server.Proxy.GetBackgroundStatesAsync()).ServerTime);
	}

	[Fact]
	public async Task Doctors_UploadThenListExamsAliasesAndSendingMode()
	{
		var settings = await SaveValidSettingsAsync();
		// Points the KIM LDAP lookup at a newly chosen local port with SSL and KbvKollegen off,
		// then saves again.
		settings.KimSettings = new KimSettings { LdapServer = "127.0.0.1", LdapPort = FreePort.Next(), LdapUseSsl = false, KbvKollegenUse = false };
		Assert.True((await server.Proxy.SaveSettingsAsync(settings, server.ClientState)).Success);
		// The header comes from the QuadeNoDoctorsSimple column map, with any leading '?' stripped
		// from each column name.
		string header = string.Join(';', QuadeNoDoctorCsvMaps.Maps["QuadeNoDoctorsSimple"].Values.Select(h => h.TrimStart('?')));
		// One CSV row per call; only the case number, the doctor's surname and the site vary, and
		// every other column is fixed.
		string Row(string fall, string arzt, string standort) =>
			$"{fall};;Erika;Muster;Weg 1;;12345;Stadt;01.02.1960;ME 1;03.03.2025;{standort};;Dr.;;w;{arzt};Eva;Ring 2;12345;Stadt;";
		// Kurz's row has an empty site; the rows yield two separate doctors, Berg and Kurz.
		string csv = header + "\r\n" + Row("3000001", "Berg", "Praxis") + "\r\n" + Row("3000002", "Kurz", "") + "\r\n";
		var info = await server.Proxy.UploadFileAsync("aerzte.csv", new MemoryStream(Encoding.UTF8.GetBytes(csv)), ProgramModule.Doctors, "");
		Assert.Equal("success", info.CssClass);

		var doctors = await server.Proxy.GetDoctorsAsync();
		var berg = doctors.Single(d => d.Address.Nachname == "Berg");
		var kurz = doctors.Single(d => d.Address.Nachname == "Kurz");
		// Doctors are addressed by NormalizedHash, and Berg must have exactly one exam, case
		// 3000001.
		Assert.Equal("3000001", Assert.IsType<QuadeNoExam>(Assert.Single(await server.Proxy.GetDoctorExamsAsync(berg.NormalizedHash))).Screeningfallnummer);

		// Making Kurz an alias of Berg reports 1. Berg's alias list then holds only Kurz, and
		// removing the alias by Kurz's hash reports 1 again.
		Assert.Equal(1, await server.Proxy.MatchDoctorAsAliasAsync(berg.NormalizedHash, kurz.NormalizedHash, ""));
		Assert.Equal("Kurz", Assert.Single(await server.Proxy.GetDoctorAliasAddressesAsync(berg.NormalizedHash)).Address.Nachname);
		Assert.Equal(1, await server.Proxy.RemoveDoctorAliasAsync(kurz.NormalizedHash));

		// The sending mode is stored per doctor and is checked against a freshly loaded doctor
		// list.
		await server.Proxy.SetMailSendingModeAsync(berg.NormalizedHash, MailSendingMode.MultipleMails);
		Assert.Equal(MailSendingMode.MultipleMails, (await server.Proxy.GetDoctorsAsync()).Single(d => d.NormalizedHash == berg.NormalizedHash).MailSendingMode);
		// Marking a KIM address invalid for an unknown doctor hash must fail with some exception.
		await Assert.ThrowsAnyAsync<Exception>(() => server.Proxy.MarkKimAddressInvalidAsync("unbekannt", "a@x.kim.telematik", KimInvalidReason.ManuallyInvalidated, []));
	}

	[Fact]
	public async Task Mail_ConnectionTestsAndUnreadMailsThroughTheServer()
	{
		// The local IMAP and SMTP servers listen on their own ports and are disposed when the test
		// ends.
		using var imapServer = new LoopbackImap();
		using var smtpServer = new LoopbackSmtp();
		var settings = await SaveValidSettingsAsync();
		// Only the Healthy IMAP and SMTP entries are pointed at the local servers, with TLS off.
		var imap = settings.ImapSettingsList.Single(i => i.SettingsType == ProgramModule.Healthy);
		(imap.Host, imap.Port, imap.TlsMode, imap.Username, imap.Password) = ("127.0.0.1", imapServer.Port, MailTlsMode.None, "test", "secret");
		var smtp = settings.SmtpSettingsList.Single(i => i.SettingsType == ProgramModule.Healthy);
		(smtp.Host, smtp.Port, smtp.TlsMode, smtp.Username, smtp.Password, smtp.FromAddress) = ("127.0.0.1", smtpServer.Port, MailTlsMode.None, "test", "secret", "versand@example.org");
		Assert.True((await server.Proxy.SaveSettingsAsync(settings, server.ClientState)).Success);

		// The connection tests run on the server with the settings passed in. The folder list must
		// include Archive, and the delivery test must leave at least one message at the local SMTP
		// server.
		Assert.True((await server.Proxy.TestImapConnection(imap, "")).Success);
		Assert.Contains((await server.Proxy.GetImapFolders(imap, "")).Folders, f => f.Name == "Archive");
		Assert.True((await server.Proxy.TestSmtpDelivery(smtp, "")).Success);
		Assert.NotEmpty(smtpServer.Received);

		// Hands a message addressed to the sending address to the local IMAP server; the server
		// must then report exactly one unread mail with that subject.
		imapServer.Deliver(new MimeKit.MimeMessage([MimeKit.MailboxAddress.Parse("erika@example.org")], [MimeKit.MailboxAddress.Parse("versand@example.org")], "Frage", new MimeKit.TextPart("plain") { Text = "Hallo" }));
		Assert.Equal("Frage", Assert.Single(await server.Proxy.GetUnreadMailsAsync()).Subject);
	}
}
