/*
 * Exercises the Healthy module's settings manager, mail manager and mail preview against the test
 * database and loopback SMTP and IMAP servers. The constructor builds the app state on the
 * database folder and points its Healthy IMAP, SMTP and mailing settings at the two servers, so
 * every test starts from the same settings. The Settings property builds a fresh SettingsManager
 * per use. PrepareMailRunAsync saves settings and imports two exams before the mail-run tests call
 * MailManager.SendMails. Dispose stops the IMAP server, then the SMTP server, then removes the
 * database.
 */
using Microsoft.EntityFrameworkCore;
using MimeKit;
using ObbeVia.BL.Common;
using ObbeVia.BL.Healthy;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.DA;

namespace ObbeVia.Tests.BL;

/// <summary>
/// Settings save/load, mail connection tests, the Healthy mail run and its preview, as the controller calls them.
/// </summary>
public sealed class HealthySettingsAndMailTests : IDisposable
{
	/// <summary>
	/// xUnit creates a new instance of the class for each test, so every test gets its own
	/// database, log and loopback servers.
	/// </summary>
	private readonly TestDatabase _db = new();
	private readonly TestLog _log = new();
	private readonly TestAppState _app;
	private readonly LoopbackSmtp _smtp = new();
	private readonly LoopbackImap _imap = new();

	public HealthySettingsAndMailTests()
	{
		// PointAt must run before any test reads the Healthy settings, because it writes the
		// loopback hosts, ports and credentials into them.
		_app = new TestAppState(_db.Folder);
		HealthyMail.PointAt(_app.Settings, _smtp, _imap);
	}

	public void Dispose()
	{
		_imap.Dispose();
		_smtp.Dispose();
		_db.Dispose();
	}

	/// <summary>
	/// Builds a new SettingsManager on every access, over the shared log and app state.
	/// </summary>
	private SettingsManager Settings => new(_log, _app);
	/// <summary>
	/// Picks the one entry of a per-module settings list that belongs to the Healthy module; Single
	/// throws if there is none or more than one.
	/// </summary>
	private static T Healthy<T>(List<T> list) where T : ITypedSettings => list.Single(s => s.SettingsType == ProgramModule.Healthy);

	[Fact]
	public async Task SaveAndLoadSettings_KeepTemplateAndInlineImage()
	{
		// A letter template with a merge field for the surname, built by the document tests'
		// helper.
		byte[] template = HealthyDocumentTests.Template((null, "Brief an «TeilnehmerinNachname»"));
		// Base64 of a few bytes, embedded below as a data URI image in the mail body.
		string image = Convert.ToBase64String([0x89, 0x50, 0x4E, 0x47, 1, 2, 3]);
		Healthy(_app.Settings.DocumentSettingsList).Template = template;
		Healthy(_app.Settings.MailingSettingsList).Body = $"<p>Hallo<img src=\"data:image/png;base64,{image}\"></p>";

		// This is the first save of these settings, so the loaded copy carries revision 1.
		var saved = await Settings.SaveSettings(_app.Settings, _app);
		var loaded = await Settings.LoadSettings();

		Assert.True(saved.Success);
		Assert.Equal(1, loaded!.Revision);
		string body = Healthy(loaded.MailingSettingsList).Body;
		// Saving replaces the data URI with a cid reference, so the stored body no longer holds
		// the image bytes.
		Assert.Contains("src=\"cid:", body);
		// LoadMailBodyWithBase64Images reverses that, turning the cid reference back into the same
		// data URI.
		Assert.Contains($"src=\"data:image/png;base64,{image}\"", await Settings.LoadMailBodyWithBase64Images(ProgramModule.Healthy, body));
		// GetDocumentTemplate returns the stored template bytes unchanged.
		Assert.Equal(template, Settings.GetDocumentTemplate(ProgramModule.Healthy));
	}

	[Fact]
	public async Task SaveSettings_AgainKeepsTemplate_AndFromStaleRevisionIsConflicted()
	{
		byte[] template = HealthyDocumentTests.Template((null, "Brief an «TeilnehmerinNachname»"));
		Healthy(_app.Settings.DocumentSettingsList).Template = template;
		// Both loads read revision 1, so first and second are two copies of the same revision.
		await Settings.SaveSettings(_app.Settings, _app);
		var first = await Settings.LoadSettings();
		var second = await Settings.LoadSettings();

		// Saving the first copy succeeds and raises the stored revision to 2.
		Assert.True((await Settings.SaveSettings(first!, _app)).Success);
		// The second copy still carries revision 1, so this save is refused as a conflict and
		// reports the current revision 2.
		var conflict = await Settings.SaveSettings(second!, _app);

		// After the second successful save, the stored template is still the one saved at the
		// start.
		Assert.Equal(template, Settings.GetDocumentTemplate(ProgramModule.Healthy));
		Assert.True(conflict.Conflict);
		Assert.False(conflict.Success);
		Assert.Equal(2, conflict.Revision);
	}

	[Fact]
	public async Task ImapConnectionAndFolders_AgainstLoopbackImap()
	{
		var imap = Healthy(_app.Settings.ImapSettingsList);

		Assert.True((await Settings.TestImapConnection(imap)).Success);
		var folders = await Settings.GetImapFolders(imap);

		Assert.True(folders.Success);
		// The loopback server's configuration creates Sent and Archive next to INBOX; Order sorts
		// the names so the check does not depend on the server's listing order.
		Assert.Equal(["Archive", "INBOX", "Sent"], folders.Folders.Select(f => f.Name).Order());
		// The special-use value comes from the \Sent flag in the loopback server's configuration.
		Assert.Equal("Sent", folders.Folders.Single(f => f.Name == "Sent").specialUse);
	}

	[Fact]
	public async Task SmtpTestDelivery_SendsTestMailToSender()
	{
		var result = await Settings.TestSmtpDelivery(Healthy(_app.Settings.SmtpSettingsList));

		Assert.True(result.Success);
		// The store holds exactly one message, and the test mail goes to the configured sender
		// address itself.
		var (_, recipients, message) = Assert.Single(_smtp.Received);
		Assert.Equal([HealthyMail.From], recipients);
		Assert.Equal("Testversand", message.Subject);
	}

	[Fact]
	public async Task ConnectionTests_WithWrongPassword_ReportFailure()
	{
		var imap = Healthy(_app.Settings.ImapSettingsList);
		var smtp = Healthy(_app.Settings.SmtpSettingsList);
		// Both loopback servers accept only the configured test password, so both connection tests
		// must fail.
		imap.Password = smtp.Password = "falsch";

		var imapResult = await Settings.TestImapConnection(imap);
		var smtpResult = await Settings.TestSmtpDelivery(smtp);

		Assert.False(imapResult.Success);
		Assert.False(string.IsNullOrEmpty(imapResult.ErrorMessage));
		Assert.False(smtpResult.Success);
		Assert.False(string.IsNullOrEmpty(smtpResult.ErrorMessage));
		// The SMTP login failed, so nothing reached the server's store.
		Assert.Empty(_smtp.Received);
	}

	/// <summary>Settings with a letter template and mail texts with placeholders; two imported exams, one with an e-mail address.</summary>
	private async Task PrepareMailRunAsync()
	{
		// Subject and body use a placeholder and a WENN token comparing the town, and the body
		// carries an inline data URI image that the run must send as a content-id part.
		var mailing = Healthy(_app.Settings.MailingSettingsList);
		mailing.Subject = "Ergebnis für Frau {TeilnehmerinNachname}";
		mailing.Body = "<p>Liebe Frau {TeilnehmerinNachname}, {{WENN {TeilnehmerinOrt} GLEICH \"Bremen\" DANN \"viele Grüße nach Bremen\" SONST \"viele Grüße\"}}<img src=\"data:image/png;base64,iVBORw0KGgo=\"></p>";
		Healthy(_app.Settings.DocumentSettingsList).Template = HealthyDocumentTests.Template((null, "Brief an Frau «TeilnehmerinNachname»"));
		// The import manager is started before the settings are saved; the saved mail texts and
		// template are what the mail run uses later.
		var importManager = await HealthyImportTests.Start(_app, _log, "QuadeNo");
		await Settings.SaveSettings(_app.Settings, _app);
		// The first row has an e-mail address and becomes the exam to mail; the second has an
		// empty E-Mail cell and goes to print, so exactly one exam counts as mailed.
		var import = await importManager.ImportExamsFromCsvAsync("unauffaellig.csv", HealthyImportTests.Csv(
			"Screeningfallnummer;TeilnehmerinTitel;TeilnehmerinVornamen;TeilnehmerinNachname;TeilnehmerinStrasseHausnummer;" +
			"TeilnehmerinAnschriftenzusatz;TeilnehmerinPLZ;TeilnehmerinOrt;AufnahmeDatum;Mammographieeinheit;E-Mail",
			"4711;;Anna;Muster;Weg 1;;28195;Bremen;03.03.2025;ME Bremen;anna@teilnehmerin.test",
			"4712;;Berta;Brief;Weg 2;;28195;Bremen;03.03.2025;ME Bremen;"), ProgramModule.Healthy);
		Assert.Equal(1, import.ExamsStats.mailed);
	}

	[Fact]
	public async Task SendMails_MailsImportedExamWithResolvedTextAndPdf()
	{
		await PrepareMailRunAsync();
		// Without this licence, SendMails throws instead of sending, as
		// SendMails_WithoutLicence_IsRefused shows.
		_app.GrantLicense("healthyNotifications");

		Assert.True(await new MailManager(_log, _app).SendMails());

		var (_, recipients, message) = Assert.Single(_smtp.Received);
		Assert.Equal(["anna@teilnehmerin.test"], recipients);
		Assert.Equal("Ergebnis für Frau Muster", message.Subject);
		// The WENN token resolved to its DANN text because the participant's town equals Bremen.
		Assert.Contains("Liebe Frau Muster, viele Grüße nach Bremen", message.HtmlBody);
		// The inline image became a body part with a content id, and the HTML references it by
		// that id.
		var image = Assert.Single(message.BodyParts.OfType<MimePart>(), p => p.ContentId != null);
		Assert.Contains($"src=\"cid:{image.ContentId}\"", message.HtmlBody);
		// The letter template is rendered into the attached PDF; its extracted text shows the
		// surname merged in.
		var pdf = Assert.IsType<MimePart>(Assert.Single(message.Attachments));
		Assert.Equal("Mammographie-Screening Ergebnis.pdf", pdf.FileName);
		using var pdfBytes = new MemoryStream();
		pdf.Content!.DecodeTo(pdfBytes);
		Assert.Contains("Brief an Frau Muster", HealthyDocumentTests.PdfText(pdfBytes.ToArray()));
		using var db = new HealthyDataDbContext();
		// Exams are told apart by their address: the one with an address was mailed, and the one
		// without stays pending for print.
		var exam = await db.ExamSet.Include(e => e.SendLogs).Include(e => e.CsvImport).SingleAsync(e => e.Email != "");
		Assert.Equal(SendStates.Mailed, exam.SendState);
		Assert.Equal(SendStates.Printing, (await db.ExamSet.SingleAsync(e => e.Email == "")).SendState);
		// The single send log records the state and the recipient, and the import's mailed count
		// stays 1 after the run.
		var log = Assert.Single(exam.SendLogs);
		Assert.Equal((SendStates.Mailed, "anna@teilnehmerin.test"), (log.SendState, log.Recipient));
		Assert.Equal(1, exam.CsvImport.ExamsStats.mailed);
		// A copy of the sent mail lands in the Sent maildir; the S flag at the end of a maildir
		// file name marks it as seen.
		Assert.EndsWith("S", Assert.Single(Directory.GetFiles(Path.Combine(_imap.Inbox, ".Sent", "cur"))));
	}

	[Fact]
	public async Task SendMails_WithoutLicence_IsRefused()
	{
		await PrepareMailRunAsync();

		// Without a licence, SendMails throws rather than returning false, and no mail reaches the
		// server.
		var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => new MailManager(_log, _app).SendMails());

		Assert.Contains("Keine Lizenz", refused.Message);
		Assert.Empty(_smtp.Received);
		using var db = new HealthyDataDbContext();
		// After the refused run, the mailable exam is still in state Mailing.
		Assert.Equal(SendStates.Mailing, (await db.ExamSet.SingleAsync(e => e.Email != "")).SendState);
	}

	[Fact]
	public async Task PreviewEml_HoldsResolvedTextOfSampleParticipant()
	{
		// The preview needs no imported exams: placeholders are filled from the built-in sample
		// participant, and AttachPDF false leaves the PDF out.
		var request = new MailPreviewRequest
		{
			Module = ProgramModule.Healthy,
			MailingSettings = new MailingSettings(ProgramModule.Healthy) { Subject = "Ergebnis für Frau {TeilnehmerinNachname}", AttachPDF = false },
			FromAddress = HealthyMail.From,
			BodyHtml = "<p>Liebe Frau {TeilnehmerinNachname}, {{WENN {TeilnehmerinOrt} LEER DANN \"ohne Ort\" SONST \"aus {TeilnehmerinOrt}\"}}</p>"
		};

		var result = await MailPreviewBuilder.CreateAsync(_log, _app, request);

		var eml = MimeMessage.Load(new MemoryStream(result.Eml));
		Assert.Equal($"Ergebnis für Frau {PreviewSampleData.P1_Nachname}", eml.Subject);
		// The sample participant's town is not empty, so the SONST branch yields "aus" followed by
		// the town.
		Assert.Contains($"Liebe Frau {PreviewSampleData.P1_Nachname}, aus {PreviewSampleData.P1_Ort}", eml.HtmlBody);
		// A fully resolved preview carries no warning.
		Assert.Null(result.Warning);
	}
}

/// <summary>Healthy mail settings on the loopback servers.</summary>
internal static class HealthyMail
{
	/// <summary>
	/// From is the sender address of the Healthy SMTP settings; Practice becomes the reply-to
	/// address, and the screen test expects forwarded mails to reach it.
	/// </summary>
	public const string From = "versand@screening.test";
	public const string Practice = "antwort@screening.test";

	/// <summary>QuadeNo, plain IMAP/SMTP as user test on the loopback servers, no telemetry, no test mode, no automatic bounce check.</summary>
	public static void PointAt(Settings settings, LoopbackSmtp smtp, LoopbackImap imap)
	{
		settings.DatabaseSettings.ScreeningSystem = "QuadeNo";
		settings.DatabaseSettings.PracticeMailAddress = "praxis@screening.test";
		settings.DatabaseSettings.SendTelemetry = false;
		// TlsMode None matches the plaintext login that both loopback servers allow.
		var i = settings.ImapSettingsList.Single(s => s.SettingsType == ProgramModule.Healthy);
		(i.Host, i.Port, i.TlsMode, i.Username, i.Password, i.SentFolder, i.ArchiveFolder, i.CheckOnStart) =
			("127.0.0.1", imap.Port, MailTlsMode.None, "test", "secret", "Sent", "Archive", false);
		var s = settings.SmtpSettingsList.Single(s => s.SettingsType == ProgramModule.Healthy);
		(s.Host, s.Port, s.TlsMode, s.Username, s.Password, s.FromAddress) = ("127.0.0.1", smtp.Port, MailTlsMode.None, "test", "secret", From);
		// ProtectPDF false leaves the attachment unencrypted, which lets the mail test extract its
		// text.
		var m = settings.MailingSettingsList.Single(s => s.SettingsType == ProgramModule.Healthy);
		(m.ReplyToAddress, m.TestMode, m.ProtectPDF) = (Practice, false, false);
	}
}
