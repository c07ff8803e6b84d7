/*
 * Renders the settings and mailbox pages with bUnit against the shared server fixture, adding the
 * loopback mail and directory servers where a test needs them. Each test first saves settings on
 * the server through the fixture's proxy. It then builds a bUnit context whose app state holds
 * those settings and whose real API proxy talks to the server, renders a page, drives it by
 * element ids and waits for toasts or markup. Toasts subscribes to the ToastService before the
 * page renders, so no toast is missed.
 */
using Bunit;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using ObbeVia.Proxy;
using ObbeVia.Shared.Pages;
using ObbeVia.Shared.Pages.Healthy;
using ObbeVia.Shared.Services;
using ObbeVia.Shared.Validators;
using ObbeVia.Tests.BL;
using ObbeVia.Tests.Server;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Popups;

namespace ObbeVia.Tests.Screens;

/// <summary>
/// The module settings pages (/healthy/settings, /doctors/settings) and the mailbox (/healthy/mailbox),
/// rendered with MainForm's registrations and the real ObbeViaApiProxy against the server of the class,
/// the mail and directory servers on loopback.
/// </summary>
public class SettingsAndMailboxScreenTests(ServerFixture server) : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Upper bound for each WaitForAssertion, covering server round-trips and the loopback servers.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

	[Fact]
	public async Task Mailbox_ListsTheUnreadMail_AndForwardsItToThePractice()
	{
		using var imap = new LoopbackImap();
		using var smtp = new LoopbackSmtp();
		// The mail servers live only for this test; PointAt writes their ports into the settings
		// saved on the server.
		await SaveSettingsAsync(settings => HealthyMail.PointAt(settings, smtp, imap));
		// The message is placed unread in the maildir before the page loads, so the mailbox lists
		// it.
		imap.Deliver(new MimeMessage([MailboxAddress.Parse("anna@teilnehmerin.test")], [MailboxAddress.Parse(HealthyMail.From)],
			"Frage zum Befund", new TextPart("plain") { Text = "Wann kommt der Brief?" }));
		using var screen = await ScreenAsync();
		var toasts = Toasts(screen);
		var page = screen.Render<HealthyMailbox>();

		// Finds the one grid row of the delivered mail; the grid fills asynchronously, hence the
		// waits around it.
		AngleSharp.Dom.IElement Row() => Assert.Single(page.FindAll("tr.e-row"), r => r.TextContent.Contains("Frage zum Befund"));
		page.WaitForAssertion(() => Assert.Contains("anna@teilnehmerin.test", Row().TextContent), Wait);
		page.WaitForAssertion(() =>
		{
			// The assertion retries, so the context menu is opened only while the forward item is
			// still missing.
			if (page.FindAll("li#forward").Count == 0)
				Row().ContextMenu();
			Assert.Single(page.FindAll("li#forward"));
		}, Wait);
		page.Find("li#forward").Click();

		// Forwarding shows a success toast and marks the row as forwarded.
		page.WaitForAssertion(() =>
		{
			Assert.Contains(toasts, t => t.Type == ToastType.Success && t.Title == "Weitergeleitet");
			Assert.Single(page.FindAll("tr.e-row .mail-forwarded"));
		}, Wait);
		// The SMTP store adds messages from its own thread, so the list is read under the same
		// lock.
		lock (smtp.Received)
			Assert.Contains(smtp.Received, m => m.Recipients.Contains(HealthyMail.Practice) && m.Message.Subject == "Frage zum Befund");
	}

	[Fact]
	public async Task HealthySettings_ImapStep_SavesAChangedPort()
	{
		await SaveSettingsAsync(settings =>
		{
			// Implicit TLS on port 993 is the stored starting point; the test changes only the
			// port.
			var imap = settings.ImapSettingsList.Single(s => s.SettingsType == ProgramModule.Healthy);
			(imap.Host, imap.Port, imap.TlsMode, imap.Username, imap.Password, imap.SentFolder, imap.ArchiveFolder) =
				("127.0.0.1", 993, MailTlsMode.Implicit, "test", "secret", "Sent", "Archive");
		});
		using var screen = await ScreenAsync();
		var toasts = Toasts(screen);
		// The step query selects the IMAP step when the page renders.
		screen.Services.GetRequiredService<NavigationManager>().NavigateTo("/healthy/settings?step=imap");
		var page = screen.Render<ModuleSettings>();

		page.WaitForAssertion(() => page.Find("input#port"), Wait);
		// Change fires the input's change event, which binds the new port value.
		page.Find("input#port").Change("1993");
		page.Find("button#savesettings").Click();

		page.WaitForAssertion(() => Assert.Contains(toasts, t => t.Type == ToastType.Success && t.Title == "Einstellungen gespeichert"), Wait);
		// Reloading from the server proves that the port was saved, not only held in the page.
		var saved = await server.Proxy.LoadSettingsAsync("");
		Assert.Equal(1993, saved.ImapSettingsList.Single(s => s.SettingsType == ProgramModule.Healthy).Port);
	}

	[Fact]
	public async Task DoctorsSettings_KimStep_TestsTheLdapConnection()
	{
		// An empty directory is enough, because only the connection is tested.
		using var ldap = new LoopbackLdap();
		// The empty change still saves the base settings that the page needs.
		await SaveSettingsAsync(_ => { });
		using var screen = await ScreenAsync();
		screen.Services.GetRequiredService<NavigationManager>().NavigateTo("/doctors/settings");
		var page = screen.Render<ModuleSettings>();

		page.WaitForAssertion(() => page.Find("input#ldapserver"), Wait);
		page.Find("input#ldapserver").Change("127.0.0.1");
		// Plain LDAP, since the loopback directory offers no TLS.
		page.Find("input#ldapusessl").Change(false);
		page.Find("input#ldapport").Change(ldap.Port.ToString());
		page.Find("input#ldapbasedn").Change("dc=data,dc=vzd");
		page.Find("button#testldap").Click();

		page.WaitForAssertion(() => Assert.Contains("Verbindung erfolgreich", page.Markup), Wait);
	}

	// ---- shared setup ----

	/// <summary>Settings of a QuadeNo practice, changed by the test, saved on the server.</summary>
	private async Task SaveSettingsAsync(Action<Settings> change)
	{
		// Starts from the server's settings, or from new ones when none are stored, then fills any
		// missing typed lists.
		var settings = await server.Proxy.LoadSettingsAsync("") ?? new Settings();
		settings.EnsureTypedSettingsLists();
		settings.DatabaseSettings.PracticeMailAddress = "praxis@example.org";
		settings.DatabaseSettings.ScreeningSystem = "QuadeNo";
		settings.DatabaseSettings.SendTelemetry = false;
		// Only SMTP entries without a host get the loopback host and user, so entries that already
		// have a host stay as they are.
		foreach (var smtp in settings.SmtpSettingsList.Where(s => s.Host == ""))
			(smtp.Host, smtp.Username) = ("127.0.0.1", "test");
		// Only mailing entries without a reply-to address get one, together with a body holding a
		// placeholder.
		foreach (var mailing in settings.MailingSettingsList.Where(m => m.ReplyToAddress == ""))
			(mailing.ReplyToAddress, mailing.Body) = ("praxis@example.org", "Hallo {TeilnehmerinNachname}");
		// The test's change runs last, so it can override any default set above.
		change(settings);
		var result = await server.Proxy.SaveSettingsAsync(settings, server.ClientState);
		// The server's error text becomes the failure message.
		Assert.True(result.Success, result.Error);
	}

	/// <summary>A bUnit context with MainForm's registrations; the client's app state holds the server's settings.</summary>
	private async Task<BunitContext> ScreenAsync()
	{
		var screen = new BunitContext();
		// Loose mode answers unplanned JavaScript interop calls with default values instead of
		// failing, which the components' JS calls need.
		screen.JSInterop.Mode = JSRuntimeMode.Loose;
		// The client's app state targets the fixture server by its base URL and uses the temp path
		// as its folder.
		var app = new TestAppState(Path.GetTempPath()) { ServerHostname = server.BaseUrl };
		app.Settings = await server.Proxy.LoadSettingsAsync("");
		app.Settings.EnsureTypedSettingsLists();

		var services = screen.Services;
		services.AddSingleton<IAppState>(app);
		// The Windows-only services resolve to the no-op Doubles class.
		services.AddSingleton<IFolderDialogService, Doubles>();
		services.AddSingleton<IOpenUrlService, Doubles>();
		services.AddSingleton<IHelpWindowService, Doubles>();
		services.AddSingleton<ToastService>();
		services.AddSingleton<ILogService, TestLog>();
		services.AddScoped<IValidator<ImapSettings>, ImapSettingsValidatorFrontend>();
		services.AddScoped<IValidator<MailingSettings>, MailingSettingsValidatorFrontend>();
		services.AddScoped<IValidator<SmtpSettings>, SmtpSettingsValidatorFrontend>();
		services.AddScoped<IValidator<KimSettings>, KimSettingsValidatorFrontend>();
		// The real API proxy, so every page call goes to the fixture server.
		services.AddSingleton<IObbeViaProxy, ObbeViaApiProxy>();
		services.AddScoped<SfDialogService>();
		services.AddSyncfusionBlazor();
		return screen;
	}

	private static List<ToastOption> Toasts(BunitContext screen)
	{
		var toasts = new List<ToastOption>();
		// The handler may run off the test thread, so adds to the list are locked.
		screen.Services.GetRequiredService<ToastService>().ShowToastTrigger += toast => { lock (toasts) toasts.Add(toast); };
		return toasts;
	}

	/// <summary>The Windows-only services of MainForm (help window, folder dialogs, shell): not under test.</summary>
	private sealed class Doubles : IHelpWindowService, IFolderDialogService, IOpenUrlService
	{
		/// <summary>
		/// The event accessors ignore subscribers, so the event never fires.
		/// </summary>
		public event EventHandler<string>? NavigateRequested { add { } remove { } }
		public void ShowHelpWindow(string url) { }
		public string SelectFolder() => "";
		/// <summary>
		/// No file is chosen; callers receive null.
		/// </summary>
		public string SaveFileAs(string suggestedFileName, string filter) => null!;
		public string GetAppConfigFilename() => Path.Combine(Path.GetTempPath(), "obbevia-screen-tests.config");
		public bool SaveAppConfig(string databaseFolder, bool isStandalone) => true;
		public bool SaveAppConfig(string databaseFolder, bool isStandalone, MMLogLevel logLevel) => true;
		public string GetNetworkPathIfMapped(string path) => path;
		public void OpenFolderWinExplorer(string folder) { }
		public FolderOpenResult PrepareOpenFolder(string folder, int timeoutMs = 1500) => new();
		public string GetMappedDriveIfUnc(string path) => path;
		public void OpenUrl(string url) { }
		public void OpenFile(string filePath) { }
	}
}
