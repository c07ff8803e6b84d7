/*
 * Renders the Blazor screens with bUnit against a running test server and drives them through
 * their markup: the healthy-exam grid and its context menu, the welcome wizard's database step,
 * license reload, and the doctors grid's alias tab. Test data goes in as QuadeNo CSV uploads
 * through the server proxy, after SaveSettingsAsync stores a QuadeNo configuration. ScreenAsync
 * then builds a context whose app state is loaded from the server. Screens load asynchronously, so
 * finds and clicks run inside WaitForAssertion with the ten-second Timeout, and effects on the
 * server are polled with WaitForAsync.
 */
using System.Text;
using AngleSharp.Dom;
using Bunit;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using ObbeVia.BO;
using ObbeVia.BO.Healthy;
using ObbeVia.Interfaces;
using ObbeVia.Proxy;
using ObbeVia.Proxy.Extentions;
using ObbeVia.Shared;
using ObbeVia.Shared.Pages;
using ObbeVia.Shared.Pages.Doctors;
using ObbeVia.Shared.Pages.Healthy;
using ObbeVia.Shared.Services;
using ObbeVia.Shared.Validators;
using ObbeVia.Tests.Server;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Popups;

namespace ObbeVia.Tests.Screens;

/// <summary>
/// The Blazor screens of ObbeVia.Shared, each rendered with MainForm's service registrations and the real
/// ObbeViaApiProxy against the server started for the class; the user's clicks go through the markup.
/// </summary>
public class ScreenTests(ServerFixture server) : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Header of the healthy upload. A row passed to ImportHealthyAsync must give its eleven
	/// columns in this order. The trailing CRLF lets the row be appended directly.
	/// </summary>
	private const string QuadeNoHeader =
		"Screeningfallnummer;TeilnehmerinTitel;TeilnehmerinVornamen;TeilnehmerinNachname;TeilnehmerinStrasseHausnummer;TeilnehmerinAnschriftenzusatz;TeilnehmerinPLZ;TeilnehmerinOrt;AufnahmeDatum;Mammographieeinheit;E-Mail\r\n";

	[Fact]
	public async Task HealthyExams_GridShowsTheImportedExams()
	{
		// {0} is replaced with today's date, so AufnahmeDatum is always current.
		await ImportHealthyAsync("2000001;;Erika;Grundmann;Weg 1;;12345;Stadt;{0};ME 1;erika@example.org");
		await using var screen = await ScreenAsync();

		var page = screen.Render<HealthyExams>();

		page.WaitForAssertion(() => Assert.Contains("Grundmann", Row(page, "2000001").TextContent), Timeout);
	}

	[Fact]
	public async Task HealthyExams_NotSendingFromTheContextMenu_IsSaved()
	{
		await ImportHealthyAsync("3000001;;Greta;Wendel;Weg 2;;12345;Stadt;{0};ME 1;greta@example.org");
		// An exam with an address is imported as Mailing. Checking that first shows the later
		// NotSending comes from the menu click.
		Assert.Equal(SendStates.Mailing, (await ExamAsync("3000001")).SendState);
		await using var screen = await ScreenAsync();
		var page = screen.Render<HealthyExams>();

		// Opens the row's context menu, then clicks the NotSending item; each step is retried
		// until the element is rendered.
		On(page, () => Row(page, "3000001"), row => row.ContextMenu());
		On(page, () => page.Find("li#NotSending"), item => item.Click());

		// The state is saved through the server, so it is polled rather than read once.
		await WaitForAsync(async () => (await ExamAsync("3000001")).SendState == SendStates.NotSending);
	}

	[Fact]
	public async Task Welcome_DatabaseStep_ReportsTheEmptyServerField()
	{
		await using var screen = await ScreenAsync();
		screen.Services.GetRequiredService<NavigationManager>().NavigateTo("/welcome");
		var page = screen.Render<Welcome>();

		// "Los geht's" opens the database step. Emptying the folder and pressing "Weiter" runs the
		// frontend validator.
		page.FindAll("button").Single(b => b.TextContent.Trim() == "Los geht's").Click();
		page.Find("input#databasefolder").Change("");
		page.FindAll("button").Single(b => b.TextContent.Trim() == "Weiter").Click();

		page.WaitForAssertion(() => Assert.Equal("Bitte geben Sie einen Wert an.", page.Find(".validation-message").TextContent), Timeout);
	}

	[Fact]
	public async Task Welcome_DatabaseStep_InDemoMode_StaysOnAFolderTheProxyRejects()
	{
		// In Standalone mode the folder Z:\Fehlt must be rejected, and the wizard must not go on
		// to the step showing "IMAP-Konto".
		await using var screen = await ScreenAsync(MMAppType.Standalone);
		screen.Services.GetRequiredService<NavigationManager>().NavigateTo("/welcome");
		var page = screen.Render<Welcome>();

		page.FindAll("button").Single(b => b.TextContent.Trim() == "Los geht's").Click();
		page.Find("input#databasefolder").Change(@"Z:\Fehlt");
		page.Find("input#mail").Change("praxis@example.org");
		page.Find("select#screeningsystem").Change("2");
		page.FindAll("button").Single(b => b.TextContent.Trim() == "Weiter").Click();

		page.WaitForAssertion(() => Assert.Contains("kein gültiges Verzeichnis", page.Find(".validation-message").TextContent), Timeout);
		Assert.DoesNotContain("IMAP-Konto", page.Markup);
	}

	[Fact]
	public async Task License_Reload_ShowsWhatTheServerReturns_NoValidLicence()
	{
		await using var screen = await ScreenAsync();
		var app = (TestAppState)screen.Services.GetRequiredService<IAppState>();
		// The local grant makes the page show a valid licence at first, so the reload's effect can
		// be seen.
		app.GrantLicense("healthyNotifications");
		var page = screen.Render<ObbeVia.Shared.Pages.License>();
		Assert.Contains("gültige Lizenz", page.Markup);

		page.FindAll("button").Single(b => b.TextContent.Contains("Lizenzen neu laden")).Click();

		// The vendor API stand-in refuses: the server answers with what it holds, none of it valid.
		var fromApi = await server.Proxy.GetLicensesAsync(true);
		// The same list fetched through the proxy, to compare with what the page shows after
		// reloading.
		Assert.DoesNotContain(fromApi, l => l.IsValid());
		page.WaitForAssertion(() => Assert.DoesNotContain("gültige Lizenz", page.Markup), Timeout);
		// The grid body shows one row even for an empty list, hence at least one row expected.
		Assert.Equal(Math.Max(1, fromApi.Length), page.FindAll("tbody.e-content tr").Count);
		Assert.Contains(page.FindAll("button"), b => b.TextContent.Contains("Demolizenz aktivieren"));
	}

	[Fact]
	public async Task DoctorsExams_DetailRowOpensTheDoctorsAliases()
	{
		await SaveSettingsAsync();
		// One doctor at two addresses that differ in street, PLZ and Ort, which the upload stores
		// as two doctors.
		string csv = string.Join("\r\n",
			"Screeningfallnummer;TeilnehmerinTitel;TeilnehmerinVornamen;TeilnehmerinNachname;TeilnehmerinStrasseHausnummer;TeilnehmerinAnschriftenzusatz;TeilnehmerinPLZ;TeilnehmerinOrt;TeilnehmerinGeburtsdatum;Mammographieeinheit;AufnahmeDatum;Anschriftenzeile1;Anschriftenzeile2;ArztTitel;ArztZwischenTitel;ArztGeschlecht;ArztNachname;ArztVornamen;ArztStrasseHausnummer;ArztPLZ;ArztOrt;Gewebedichte",
			"4000001;;Ida;Weber;Weg 1;;12345;Stadt;01.02.1960;ME 1;03.03.2025;Praxis;;Dr. med.;;;Hollerbach;Anna;Hauptstr. 1;12345;Musterstadt;",
			"4000002;;Ute;Kranz;Weg 2;;12345;Stadt;01.02.1960;ME 1;03.03.2025;Praxis;;Dr. med.;;;Hollerbach;Anna;Ringweg 7;54321;Beispielhausen;");
		Assert.Equal("success", (await server.Proxy.UploadFileAsync("aerzte.csv", new MemoryStream(Encoding.UTF8.GetBytes(csv)), ProgramModule.Doctors, "")).CssClass);
		var doctors = (await server.Proxy.GetDoctorsAsync("")).Where(d => d.Address.Nachname == "Hollerbach").ToList();
		var primary = doctors.Single(d => d.Address.Ort == "Musterstadt");
		var alias = doctors.Single(d => d.Address.Ort == "Beispielhausen");
		// Makes Beispielhausen an alias of Musterstadt before the screen renders.
		await server.Proxy.MatchDoctorAsAliasAsync(primary.NormalizedHash, alias.NormalizedHash, "");
		await using var screen = await ScreenAsync();
		var page = screen.Render<DoctorsExams>();

		// Expands Musterstadt's detail row, then opens its alias tab. The alias grid's id is built
		// from the primary's hash.
		On(page, () => Row(page, "Musterstadt").QuerySelector("td.e-detailrowcollapse")!, cell => cell.Click());
		On(page, () => page.FindAll("[role=tab]").Single(t => t.TextContent.Contains("Alias-Adressen")), tab => tab.Click());

		page.WaitForAssertion(() => Assert.Contains("Beispielhausen", page.Find($"#aliasgrid-{primary.NormalizedHash} tr.e-row").TextContent), Timeout);
	}

	// ---- shared setup ----

	/// <summary>A bUnit context with MainForm's registrations; the client's app state holds the server's settings.</summary>
	private async Task<BunitContext> ScreenAsync(MMAppType appType = MMAppType.Client)
	{
		var screen = new BunitContext();
		// Loose mode answers unplanned JavaScript calls from the Syncfusion components with
		// default values instead of failing.
		screen.JSInterop.Mode = JSRuntimeMode.Loose;
		var app = new TestAppState(Path.GetTempPath()) { AppType = appType, ServerHostname = server.BaseUrl };
		// The server's settings replace the defaults when it returns any, and
		// EnsureTypedSettingsLists prepares them before any screen reads them.
		app.Settings = await server.Proxy.LoadSettingsAsync("") ?? app.Settings;
		app.Settings.EnsureTypedSettingsLists();

		var services = screen.Services;
		services.AddSingleton<IAppState>(app);
		// Each registration of Doubles is its own singleton per interface.
		services.AddSingleton<IFormFactor, Doubles>();
		services.AddSingleton<IFolderDialogService, Doubles>();
		services.AddSingleton<IOpenUrlService, Doubles>();
		services.AddSingleton<ToastService>();
		services.AddSingleton<ILogService, TestLog>();
		services.AddSingleton<IHelpWindowService, Doubles>();
		services.AddScoped<IValidator<DatabaseSettings>, DatabaseSettingsValidatorFrontend>();
		services.AddScoped<IValidator<ImapSettings>, ImapSettingsValidatorFrontend>();
		services.AddScoped<IValidator<MailingSettings>, MailingSettingsValidatorFrontend>();
		services.AddScoped<IValidator<SmtpSettings>, SmtpSettingsValidatorFrontend>();
		services.AddScoped<IValidator<KimSettings>, KimSettingsValidatorFrontend>();
		services.AddSingleton<IObbeViaProxy, ObbeViaApiProxy>();
		services.AddScoped<HealthyExams.MsCustomAdaptor>();
		services.AddScoped<HealthyExams.MaCustomAdaptor>();
		services.AddScoped<DoctorsExams.DoctorCustomAdaptor>();
		services.AddScoped<SfDialogService>();
		services.AddSyncfusionBlazor();
		services.AddSingleton(typeof(ISyncfusionStringLocalizer), typeof(SyncfusionLocalizer));
		return screen;
	}

	/// <summary>Settings of a QuadeNo practice; the KIM search that a doctors import starts meets a closed loopback port.</summary>
	private async Task SaveSettingsAsync()
	{
		// Starts from the server's current settings, falling back to new ones, and changes only
		// what the tests need. SMTP points at loopback and telemetry is off.
		var settings = await server.Proxy.LoadSettingsAsync("") ?? new Settings();
		settings.EnsureTypedSettingsLists();
		settings.DatabaseSettings.PracticeMailAddress = "praxis@example.org";
		settings.DatabaseSettings.ScreeningSystem = "QuadeNo";
		settings.DatabaseSettings.SendTelemetry = false;
		foreach (var smtp in settings.SmtpSettingsList) (smtp.Host, smtp.Username) = ("127.0.0.1", "test");
		// The mail body uses the TeilnehmerinNachname placeholder.
		foreach (var mailing in settings.MailingSettingsList) (mailing.ReplyToAddress, mailing.Body) = ("praxis@example.org", "Hallo {TeilnehmerinNachname}");
		settings.KimSettings = new KimSettings { LdapServer = "127.0.0.1", LdapPort = FreePort.Next(), LdapUseSsl = false, LdapTimeout = 2000, KbvKollegenUse = false };
		var result = await server.Proxy.SaveSettingsAsync(settings, server.ClientState);
		// Error becomes the failure message if the save is refused.
		Assert.True(result.Success, result.Error);
	}

	private async Task ImportHealthyAsync(string row)
	{
		await SaveSettingsAsync();
		// The file name comes from the row's first seven characters, such as quadeno-2000001.csv,
		// so each test uploads under its own name.
		string csv = QuadeNoHeader + string.Format(row, DateTime.Today.ToString("dd.MM.yyyy")) + "\r\n";
		var info = await server.Proxy.UploadFileAsync($"quadeno-{row[..7]}.csv", new MemoryStream(Encoding.UTF8.GetBytes(csv)), ProgramModule.Healthy, "");
		Assert.Equal("success", info.CssClass);
	}

	private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

	/// <summary>The grid row showing the text.</summary>
	private static IElement Row<T>(IRenderedComponent<T> page, string text) where T : IComponent =>
		page.FindAll("tr.e-row").Single(r => r.TextContent.Contains(text));

	/// <summary>Acts on the element once it is shown; again after the next render when a load re-rendered it in between.</summary>
	private static void On<T>(IRenderedComponent<T> page, Func<IElement> find, Action<IElement> act) where T : IComponent =>
		page.WaitForAssertion(() => act(find()), Timeout);

	/// <summary>
	/// Single fails if the case number is missing or appears twice.
	/// </summary>
	private async Task<QuadeNoExam> ExamAsync(string fallnummer) =>
		(await server.Proxy.GetExamsAsync("")).OfType<QuadeNoExam>().Single(e => e.Screeningfallnummer == fallnummer);

	private static async Task WaitForAsync(Func<Task<bool>> condition)
	{
		// Up to 100 tries 100 ms apart, about ten seconds. The assertion then checks the condition
		// once more.
		for (int i = 0; i < 100 && !await condition(); i++) await Task.Delay(100);
		Assert.True(await condition());
	}

	/// <summary>The Windows-only services of MainForm (help window, folder dialogs, shell, form factor): not under test.</summary>
	private sealed class Doubles : IHelpWindowService, IFolderDialogService, IOpenUrlService, IFormFactor
	{
		/// <summary>
		/// Subscriptions are dropped, so the event never fires.
		/// </summary>
		public event EventHandler<string>? NavigateRequested { add { } remove { } }
		public void ShowHelpWindow(string url) { }
		public string SelectFolder() => "";
		public string SaveFileAs(string suggestedFileName, string filter) => null!;
		/// <summary>
		/// Points at a file in the temp folder; SaveAppConfig reports success without writing.
		/// </summary>
		public string GetAppConfigFilename() => Path.Combine(Path.GetTempPath(), "obbevia-screen-tests.config");
		public bool SaveAppConfig(string databaseFolder, bool isStandalone) => true;
		public bool SaveAppConfig(string databaseFolder, bool isStandalone, MMLogLevel logLevel) => true;
		public string GetNetworkPathIfMapped(string path) => path;
		public void OpenFolderWinExplorer(string folder) { }
		public FolderOpenResult PrepareOpenFolder(string folder, int timeoutMs = 1500) => new();
		public string GetMappedDriveIfUnc(string path) => path;
		public void OpenUrl(string url) { }
		public void OpenFile(string filePath) { }
		public string GetFormFactor() => "Desktop";
		public string GetPlatform() => "test";
	}
}
