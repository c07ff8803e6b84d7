/*
 * Tests for the Healthy mailbox through ImapManager, using loopback SMTP and IMAP servers and a
 * fresh database per test. Each test loads settings first, then drops mails into the IMAP inbox.
 * The tests cover returned mails changing an exam's state and being archived, listing unread mails
 * and setting or clearing the Seen mark, and forwarding stored mails unchanged to the practice
 * with a log. The IMAP maildir is checked directly through Files.
 */
using Microsoft.EntityFrameworkCore;
using MimeKit;
using ObbeVia.BL.Common;
using ObbeVia.BL.Healthy;
using ObbeVia.BO;
using ObbeVia.DA;

namespace ObbeVia.Tests.BL;

/// <summary>
/// The Healthy mailbox (ImapManager) against dovecot on loopback: returned mails, unread mails, marks, forwarding.
/// </summary>
public sealed class HealthyMailboxTests : IDisposable
{
	/// <summary>
	/// The participant address, used as the bounce target, the sender of questions and the mailed
	/// exam's recipient.
	/// </summary>
	private const string Participant = "anna@teilnehmerin.test";
	private readonly TestDatabase _db = new();
	private readonly TestLog _log = new();
	private readonly TestAppState _app;
	private readonly LoopbackSmtp _smtp = new();
	/// <summary>
	/// Both servers start with the test instance and are disposed before the database folder.
	/// </summary>
	private readonly LoopbackImap _imap = new();

	public HealthyMailboxTests()
	{
		_app = new TestAppState(_db.Folder);
		// The settings and both loopback servers are handed to HealthyMail.PointAt before any
		// manager reads the settings.
		HealthyMail.PointAt(_app.Settings, _smtp, _imap);
	}

	public void Dispose()
	{
		_imap.Dispose();
		_smtp.Dispose();
		_db.Dispose();
	}

	private ImapManager Mailbox => new(_log, _app);

	/// <summary>
	/// Every test mail is addressed to HealthyMail.From, with a plain-text body.
	/// </summary>
	private static MimeMessage Mail(string from, string subject, string text) => new(
		[MailboxAddress.Parse(from)], [MailboxAddress.Parse(HealthyMail.From)], subject, new TextPart("plain") { Text = text });

	/// <summary>
	/// Lists a maildir folder's "new" and "cur" files. "" is the inbox and ".Archive" the archive
	/// folder.
	/// </summary>
	private string[] Files(string folder) =>
		[.. new[] { "new", "cur" }.SelectMany(d => Directory.GetFiles(Path.Combine(_imap.Inbox, folder, d)))];

	[Fact]
	public async Task CheckReturnedMails_MarksMailedExamReturnedAndArchivesBounce()
	{
		// LoadSettings migrates the databases before the exam is written below.
		await new SettingsManager(_log, _app).LoadSettings();
		using (var db = new HealthyDataDbContext())
		{
			// A mailed exam with one send log to the participant, inside a Healthy import whose
			// returned count is checked later.
			db.ExamSet.Add(new QuadeNoExam
			{
				Email = Participant, SendState = SendStates.Mailed, CsvImport = new() { FileName = "a.csv", ImportType = ProgramModule.Healthy },
				SendLogs = [new() { Recipient = Participant, SendState = SendStates.Mailed, SendDateTime = DateTime.Now }]
			});
			await db.SaveChangesAsync();
		}
		// The bounce names the participant's address in its body, which ties it to the mailed
		// exam. The second mail is an ordinary question from her.
		_imap.Deliver(Mail("MAILER-DAEMON@mx.test", "Undeliverable: Ihr Ergebnis", $"Ihre Nachricht an <{Participant}> konnte nicht zugestellt werden."));
		_imap.Deliver(Mail(Participant, "Frage zum Befund", $"Bitte an {Participant} antworten."));

		await Mailbox.CheckReturnedMailsAsync();

		using (var db = new HealthyDataDbContext())
		{
			var exam = await db.ExamSet.Include(e => e.SendLogs).Include(e => e.CsvImport).SingleAsync();
			Assert.Equal(SendStates.ReturnedMail, exam.SendState);
			var log = Assert.Single(exam.SendLogs);
			Assert.Equal(SendStates.ReturnedMail, log.SendState);
			Assert.Contains("Undeliverable", log.FailureReason);
			// The bounce also counts once in the import's returned stats.
			Assert.Equal(1, exam.CsvImport.ExamsStats.returned);
		}
		// Only the question stays unread in the inbox. The bounce is moved to the archive.
		Assert.Equal("Frage zum Befund", Assert.Single(await Mailbox.GetUnreadMailsAsync()).Subject);
		Assert.Single(Files(""));
		// The maildir suffix "S" is the Seen flag, so the archived bounce is marked read.
		Assert.EndsWith("S", Assert.Single(Files(".Archive")));
		// A second app state loads the stored settings, showing that the completion time of the
		// check was saved and not only kept in memory.
		var stored = new TestAppState(_db.Folder);
		await new SettingsManager(_log, stored).LoadSettings();
		Assert.NotNull(_app.BackgroundStates.Imap.LastCheckCompletedUtc);
		Assert.Equal(_app.BackgroundStates.Imap.LastCheckCompletedUtc, stored.BackgroundStates.Imap.LastCheckCompletedUtc);
		Assert.False(_app.BackgroundStates.Imap.IsRunning);
	}

	[Fact]
	public async Task UnreadMails_AreListedAndMarkedReadAndUnread()
	{
		await new SettingsManager(_log, _app).LoadSettings();
		_imap.Deliver(Mail(Participant, "Frage zum Befund", "Wann kommt der Brief?"));

		var mail = Assert.Single(await Mailbox.GetUnreadMailsAsync());
		Assert.Equal((Participant, "Frage zum Befund", false), (mail.From, mail.Subject, mail.IsRead));
		Assert.Contains("Wann kommt der Brief?", mail.BodyText);

		// Each call reports one changed mail. Setting Seen hides the mail from the unread list,
		// and clearing it brings the mail back.
		Assert.Equal(1, await Mailbox.MarkMailsAsync([mail.UniqueId], ImapMailFlags.Seen, true));
		Assert.Empty(await Mailbox.GetUnreadMailsAsync());
		Assert.Equal(1, await Mailbox.MarkMailsAsync([mail.UniqueId], ImapMailFlags.Seen, false));
		Assert.Single(await Mailbox.GetUnreadMailsAsync());
	}

	[Fact]
	public async Task ForwardMails_SendsStoredMailUnchangedToPracticeAndLogsIt()
	{
		await new SettingsManager(_log, _app).LoadSettings();
		var original = Mail(Participant, "Frage zum Befund", "Wann kommt der Brief?");
		_imap.Deliver(original);
		string uid = Assert.Single(await Mailbox.GetUnreadMailsAsync()).UniqueId;

		// "4711" is a UID that is not in the mailbox, so one item succeeds and one fails.
		var result = await Mailbox.ForwardMailsToPracticeAsync([uid, "4711"]);

		Assert.Equal((1, 1), (result.ForwardedCount, result.FailedCount));
		Assert.Equal([(uid, true), ("4711", false)], result.Items.Select(i => (i.UniqueId, i.Success)));
		Assert.False(string.IsNullOrEmpty(result.Items[1].FailureReason));
		var (_, recipients, forwarded) = Assert.Single(_smtp.Received);
		Assert.Equal([HealthyMail.Practice], recipients);
		// The forwarded message keeps the original sender, Message-ID and subject, and it goes
		// only to the practice address.
		Assert.Equal((Participant, original.MessageId, "Frage zum Befund"), (forwarded.From.Mailboxes.Single().Address, forwarded.MessageId, forwarded.Subject));
		Assert.Contains("Wann kommt der Brief?", forwarded.TextBody);
		using (var db = new HealthyDataDbContext())
			Assert.Equal([(uid, true), ("4711", false)], db.MailForwardLogSet.OrderBy(l => l.MailForwardLogID).AsEnumerable().Select(l => (l.ImapUniqueId, l.Success)));
		// Forwarding does not mark the mail read. It stays unread, now flagged as forwarded to the
		// practice.
		var mail = Assert.Single(await Mailbox.GetUnreadMailsAsync());
		Assert.Equal((true, HealthyMail.Practice), (mail.IsForwarded, mail.ForwardedTo));
	}
}
