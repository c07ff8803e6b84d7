using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using ObbeVia.BO;
using ObbeVia.BO.Healthy;
using ObbeVia.Proxy.Extentions;
using ObbeVia.Tests.BL;

namespace ObbeVia.Tests.Server;

/// <summary>
/// The API jobs through HTTP, called by ObbeViaApiProxy as the screens call them.
/// </summary>
public class ServerApiTests(ServerFixture server) : IClassFixture<ServerFixture>
{
	private const string QuadeNoCsv =
		"Screeningfallnummer;TeilnehmerinTitel;TeilnehmerinVornamen;TeilnehmerinNachname;TeilnehmerinStrasseHausnummer;TeilnehmerinAnschriftenzusatz;TeilnehmerinPLZ;TeilnehmerinOrt;AufnahmeDatum;Mammographieeinheit;E-Mail\r\n" +
		"1000001;;Erika;Muster;Weg 1;;12345;Stadt;{0};ME 1;erika@example.org\r\n" +
		"1000002;;Gabi;Beispiel;Gasse 2;;12345;Stadt;{0};ME 1;\r\n";

	private async Task<Settings> SaveValidSettingsAsync()
	{
		var settings = await server.Proxy.LoadSettingsAsync("") ?? new Settings();
		settings.EnsureTypedSettingsLists();
		settings.DatabaseSettings.PracticeMailAddress = "praxis@example.org";
		settings.DatabaseSettings.ScreeningSystem = "QuadeNo";
		settings.DatabaseSettings.SendTelemetry = false;
		foreach (var smtp in settings.SmtpSettingsList) (smtp.Host, smtp.Username) = ("127.0.0.1", "test");
		foreach (var mailing in settings.MailingSettingsList) (mailing.ReplyToAddress, mailing.Body) = ("praxis@example.org", "Hallo {TeilnehmerinNachname}");
		settings.DocumentSettingsList.First(d => d.SettingsType == ProgramModule.Healthy).Template =
			HealthyDocumentTests.Template((null, "Brief an «TeilnehmerinNachname»"));
		var result = await server.Proxy.SaveSettingsAsync(settings, server.ClientState);
		Assert.True(result.Success, result.Error);
		return settings;
	}

	[Fact]
	public async Task HealthCheckAndStatusPage_ReportARunningServer()
	{
		Assert.Equal("healthy", (await server.Proxy.PerformHealthCheckAsync()).Status);
		string page = await new HttpClient().GetStringAsync(server.BaseUrl + "/ServerStatus");
		Assert.Contains("status-ok", page);
	}

	[Fact]
	public async Task Settings_SaveThenLoad_AndAStaleRevisionConflicts()
	{
		var saved = await SaveValidSettingsAsync();
		var loaded = await server.Proxy.LoadSettingsAsync("");
		Assert.Equal("praxis@example.org", loaded.DatabaseSettings.PracticeMailAddress);
		Assert.Equal(saved.Revision, loaded.Revision);
		Assert.NotNull(await server.Proxy.GetDocumentTemplate(ProgramModule.Healthy, ""));

		loaded.Revision = saved.Revision - 1;
		var conflict = await server.Proxy.SaveSettingsAsync(loaded, server.ClientState);
		Assert.True(conflict.Conflict);
	}

	[Fact]
	public async Task Upload_ThenLastImportExamsUpdateAndDashboard()
	{
		await SaveValidSettingsAsync();
		string csv = string.Format(QuadeNoCsv, DateTime.Today.ToString("dd.MM.yyyy"));
		var info = await server.Proxy.UploadFileAsync("quadeno.csv", new MemoryStream(Encoding.UTF8.GetBytes(csv)), ProgramModule.Healthy, "");
		Assert.Equal("success", info.CssClass);
		Assert.Equal("quadeno.csv", (await server.Proxy.GetLastImportInfoAsync(ProgramModule.Healthy, "")).LastImportFileName);
		Assert.True(await server.Proxy.IsFileAlreadyImportedAsync("quadeno.csv", ProgramModule.Healthy, ""));

		var exams = await server.Proxy.GetExamsAsync("");
		var gabi = Assert.IsType<QuadeNoExam>(exams.Single(e => ((QuadeNoExam)e).Screeningfallnummer == "1000002"));
		Assert.Equal(SendStates.Printing, gabi.SendState);
		gabi.Email = "gabi@example.org";
		await server.Proxy.UpdateExamsAsync(gabi);
		Assert.Equal("gabi@example.org", (await server.Proxy.GetExamsAsync("")).OfType<QuadeNoExam>().Single(e => e.Screeningfallnummer == "1000002").Email);

		var dashboard = await server.Proxy.GetHealthyDashboardDataAsync();
		Assert.True(dashboard.AllExams!.TotalCount >= 2);
		Assert.NotNull(await server.Proxy.GetDoctorsDashbaordDataAsync());
	}

	[Fact]
	public async Task PreviewPdf_MergesTheSampleParticipantIntoTheTemplate()
	{
		await SaveValidSettingsAsync();
		var template = HealthyDocumentTests.Template((null, "Brief an «TeilnehmerinNachname»"));
		var pdf = await server.Proxy.CreatePreviewPdfAsync(template, ProgramModule.Healthy, false, PreviewOutputMode.Postdruck, false, "");
		Assert.Matches("Brief an \\S+", HealthyDocumentTests.PdfText(pdf));
	}

	[Fact]
	public async Task Contact_SaveGetDelete_AnswersConflictAndSuspiciousAddress()
	{
		var contact = new ContactData { ScreeningID = "7000001", Email = "anna@example.org" };
		Assert.Equal(HttpStatusCode.OK, (await server.Http.PostAsJsonAsync("contact", contact)).StatusCode);

		var conflict = await server.Http.PostAsJsonAsync("contact", new ContactData { ScreeningID = "7000001", Email = "other@example.org" });
		Assert.Equal(HttpStatusCode.Conflict, conflict.StatusCode);
		Assert.Equal("anna@example.org", JsonDocument.Parse(await conflict.Content.ReadAsStringAsync()).RootElement.GetProperty("existingEmail").GetString());
		var suspicious = await server.Http.PostAsJsonAsync("contact", new ContactData { ScreeningID = "7000002", Email = "praxis@arzt.kim.telematik" });
		Assert.Equal(HttpStatusCode.UnprocessableEntity, suspicious.StatusCode);

		Assert.Contains("anna@example.org", await server.Http.GetStringAsync("contact?screeningId=7000001"));
		Assert.Equal(HttpStatusCode.OK, (await server.Http.DeleteAsync("contact?screeningId=7000001")).StatusCode);
		Assert.Equal(HttpStatusCode.NotFound, (await server.Http.GetAsync("contact?screeningId=7000001")).StatusCode);
	}

	[Fact]
	public async Task Licences_AreRefusedByTheVendorApi_AndRunsAnswerTheLicenceError()
	{
		await SaveValidSettingsAsync();
		var licenses = await server.Proxy.GetLicensesAsync(true);
		Assert.DoesNotContain(licenses, l => l.IsValid());
		Assert.False((await server.Proxy.CreateDemoLicenseAsync("healthyNotifications")).Success);

		await Assert.ThrowsAsync<InvalidOperationException>(() => server.Proxy.CreatePrintDocumentsAsync());
		await Assert.ThrowsAsync<InvalidOperationException>(() => server.Proxy.CreateKimPrintDocumentsAsync());

		Assert.True(await server.Proxy.SendMails());
		for (int i = 0; i < 50 && server.ServerState.BackgroundStates.Mailing.Errors.Count == 0; i++) await Task.Delay(100);
		Assert.Contains(server.ServerState.BackgroundStates.Mailing.Errors, e => e.Contains("Lizenz", StringComparison.OrdinalIgnoreCase));
	}
}
