/*
 * Provides the loopback mail servers that the mail tests run against. LoopbackSmtp hosts an
 * in-process SmtpServer whose store parses each message with MimeKit and adds it, with sender and
 * recipients, to Received under a lock. LoopbackImap writes a dovecot configuration, a password
 * file and a self-signed certificate into a temp folder, starts dovecot and can drop messages
 * straight into the maildir. FreePort supplies each server's port.
 */
using System.Buffers;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using MimeKit;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace ObbeVia.Tests;

/// <summary>
/// An SMTP server on loopback that keeps every message it receives (user "test", password "secret").
/// </summary>
public sealed class LoopbackSmtp : IDisposable
{
	private readonly CancellationTokenSource _stop = new();
	public int Port { get; } = FreePort.Next();
	/// <summary>
	/// Tests read Received while the server may still add to it, so readers lock the list as the
	/// store does.
	/// </summary>
	public List<(string Sender, List<string> Recipients, MimeMessage Message)> Received { get; } = [];

	public LoopbackSmtp()
	{
		var options = new SmtpServerOptionsBuilder().ServerName("localhost")
			.Endpoint(b => b.Port(Port).AllowUnsecureAuthentication(true).AuthenticationRequired(false)).Build();
		var services = new SmtpServer.ComponentModel.ServiceProvider();
		services.Add(new Store(this));
		services.Add(new UserAuthenticator((user, password) => user == "test" && password == "secret"));
		// The server runs in the background until Dispose cancels the token; the start task is not
		// awaited.
		_ = new SmtpServer.SmtpServer(options, services).StartAsync(_stop.Token);
	}

	public void Dispose() => _stop.Cancel();

	private sealed class Store(LoopbackSmtp owner) : MessageStore
	{
		public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
		{
			// The received bytes are parsed into a MimeMessage at once, so tests can inspect
			// subject, body and attachments.
			var message = MimeMessage.Load(new MemoryStream(buffer.ToArray()));
			lock (owner.Received)
				owner.Received.Add((Address(transaction.From), transaction.To.Select(Address).ToList(), message));
			return Task.FromResult(SmtpResponse.Ok);
		}

		/// <summary>
		/// Rebuilds the address from the mailbox's user and host parts.
		/// </summary>
		private static string Address(SmtpServer.Mail.IMailbox mailbox) => mailbox.User + "@" + mailbox.Host;
	}

	private sealed class UserAuthenticator(Func<string, string, bool> check) : IUserAuthenticator
	{
		public Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken cancellationToken) =>
			Task.FromResult(check(user, password));
	}
}

/// <summary>
/// Debian's dovecot on loopback with its own configuration in a temp folder: user "test", password
/// "secret", plain IMAP (STARTTLS offered) on <see cref="Port"/>, folders INBOX, Sent, Archive.
/// </summary>
public sealed class LoopbackImap : IDisposable
{
	private readonly string _dir = Directory.CreateTempSubdirectory("obbevia-dovecot-").FullName;
	public int Port { get; } = FreePort.Next();
	/// <summary>
	/// The maildir of user test, matching mail_location with %u replaced by the user name.
	/// </summary>
	public string Inbox => Path.Combine(_dir, "mail", "test");

	public LoopbackImap()
	{
		Directory.CreateDirectory(Path.Combine(Inbox, "new"));
		// The temp folder is opened for other users, and the mail tree is handed to the mail user,
		// whose uid and gid the userdb assigns to the mailbox.
		Run("chmod", $"755 {_dir}");
		Run("chown", $"-R mail:mail {_dir}/mail");
		// A self-signed certificate valid for two days lets dovecot offer STARTTLS, since the
		// configuration sets ssl = yes.
		Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -subj /CN=localhost -days 2 -keyout {_dir}/key.pem -out {_dir}/cert.pem");
		// Password file with the single user test, in the plain scheme that passdb reads.
		File.WriteAllText(Path.Combine(_dir, "users"), "test:{PLAIN}secret\n");
		// The $$ raw string takes values as {{...}}, so dovecot's single-brace sections stay
		// literal; auth_failure_delay 0 removes the pause after a failed login, port 0 switches
		// off the imaps listener, and Sent and Archive are created and subscribed automatically
		// with their special-use flags.
		File.WriteAllText(Path.Combine(_dir, "dovecot.conf"), $$"""
			base_dir = {{_dir}}/run
			state_dir = {{_dir}}/state
			log_path = {{_dir}}/dovecot.log
			protocols = imap
			first_valid_uid = 1
			auth_failure_delay = 0
			listen = 127.0.0.1
			ssl = yes
			ssl_cert = <{{_dir}}/cert.pem
			ssl_key = <{{_dir}}/key.pem
			ssl_dh = </usr/share/dovecot/dh.pem
			disable_plaintext_auth = no
			auth_mechanisms = plain login
			mail_location = maildir:{{_dir}}/mail/%u
			passdb {
			  driver = passwd-file
			  args = scheme=PLAIN username_format=%u {{_dir}}/users
			}
			userdb {
			  driver = static
			  args = uid=mail gid=mail home={{_dir}}/mail/%u
			}
			service imap-login {
			  inet_listener imap {
			    address = 127.0.0.1
			    port = {{Port}}
			  }
			  inet_listener imaps {
			    port = 0
			  }
			}
			service anvil {
			  unix_listener anvil-auth-penalty {
			    mode = 0
			  }
			}
			namespace inbox {
			  inbox = yes
			  separator = /
			  mailbox Sent {
			    special_use = \Sent
			    auto = subscribe
			  }
			  mailbox Archive {
			    special_use = \Archive
			    auto = subscribe
			  }
			}
			""");
		Run("dovecot", $"-c {_dir}/dovecot.conf");
		// Waits up to 50 × 100 ms, about 5 seconds, for the IMAP port.
		for (int i = 0; i < 50 && !Listening(); i++) Thread.Sleep(100);
	}

	/// <summary>Puts an unread message into the inbox.</summary>
	public void Deliver(MimeMessage message) =>
		message.WriteTo(Path.Combine(Inbox, "new", $"{DateTime.UtcNow.Ticks}.{Guid.NewGuid():N}.localhost"));

	public void Dispose()
	{
		// Stops dovecot through the same configuration before the folder, and with it the
		// mailboxes, is deleted.
		Run("dovecot", $"-c {_dir}/dovecot.conf stop");
		Directory.Delete(_dir, true);
	}

	private bool Listening()
	{
		try { using var client = new TcpClient("127.0.0.1", Port); return true; }
		catch (SocketException) { return false; }
	}

	private static void Run(string file, string arguments)
	{
		using var process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardError = true, RedirectStandardOutput = true })!;
		process.WaitForExit();
	}
}

public static class FreePort
{
	public static int Next()
	{
		// Binding to port 0 lets the system choose a free port, which is read back and released
		// for the caller.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}
