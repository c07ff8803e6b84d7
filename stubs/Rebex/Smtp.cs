// Stand-in for Rebex (Rebex.Net SMTP client and its exception), written over MailKit/MimeKit for this project.
using System.Text.RegularExpressions;
using MailKit;
using MailKit.Net.Smtp;
using Rebex.Mail;

namespace Rebex.Net;

public enum SmtpAuthentication { Plain, Login, CramMD5, DigestMD5, Ntlm, GssApi, OAuth20 }
[Flags] public enum SmtpExtensions { EightBitMime = 1 }
public enum SmtpExceptionStatus { ProtocolError, ConnectionClosed }

// A server reply: Raw = "550 5.1.1 text"; Class/Subject/Detail = the enhanced status code (-1 when absent).
public sealed class SmtpResponse
{
	internal SmtpResponse(int code, string text)
	{
		Code = code;
		Raw = $"{code} {text}".Trim();
		var m = Regex.Match(text, @"^\s*([245])\.(\d{1,3})\.(\d{1,3})\s*");
		(Class, Subject, Detail) = m.Success ? (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value)) : (-1, -1, -1);
		Description = text[m.Length..].Trim();
	}
	public string Raw { get; }
	public int Code { get; }
	public int Class { get; }
	public int Subject { get; }
	public int Detail { get; }
	public string Description { get; }
}

public sealed class SmtpRejectedRecipient
{
	internal SmtpRejectedRecipient(string address, SmtpResponse response) { Address = address; Response = response; }
	public string Address { get; }
	public SmtpResponse Response { get; }
}

public sealed class SmtpException : Exception
{
	readonly SmtpRejectedRecipient[] _rejected;
	internal SmtpException(string message, SmtpExceptionStatus status, SmtpResponse? response, SmtpRejectedRecipient[] rejected, Exception inner)
		: base(message, inner) { Status = status; Response = response; _rejected = rejected; }
	public SmtpExceptionStatus Status { get; }
	public SmtpResponse? Response { get; }
	public SmtpRejectedRecipient[] GetRejectedRecipients() => _rejected;
}

public sealed class Smtp : IDisposable
{
	readonly SmtpClient _c = new();
	string _host = "";

	public Smtp() => Client.Init(_c, this, () => ValidatingCertificate, () => _host);

	public event EventHandler<SslCertificateValidationEventArgs>? ValidatingCertificate;
	public bool IsConnected => _c.IsConnected;
	public ConnectionState GetConnectionState() => new(Client.Alive(_c));
	public SmtpAuthentication[] GetSupportedAuthenticationMethods() => Client.Mechanisms<SmtpAuthentication>(_c);
	/// <summary>
	/// Only the 8BITMIME capability is reported in this stub, because its SmtpExtensions has no
	/// other member. Rebex's SmtpExtensions also flags other server extensions.
	/// </summary>
	public SmtpExtensions SupportedExtensions => _c.Capabilities.HasFlag(SmtpCapabilities.EightBitMime) ? SmtpExtensions.EightBitMime : 0;

	public Task ConnectAsync(string host, int port, SslMode mode) => Run(() => Client.ConnectAsync(_c, _host = host, port, mode));
	public Task LoginAsync(string user, string password) => Run(() => Client.LoginAsync(_c, user, password, false));
	public Task LoginAsync(string user, string token, SmtpAuthentication method) => Run(() => Client.LoginAsync(_c, user, token, method == SmtpAuthentication.OAuth20));
	public Task SendAsync(MailMessage mail) => Run(() => _c.SendAsync(mail.ToMimeMessage()));
	// Sends a stored message unchanged; only the envelope (sender, recipient) is given.
	public Task SendAsync(byte[] rawMessage, string sender, string recipient)
		=> Run(() => _c.SendAsync(MimeKit.MimeMessage.Load(new MemoryStream(rawMessage)), MimeKit.MailboxAddress.Parse(sender), [MimeKit.MailboxAddress.Parse(recipient)]));
	/// <summary>
	/// Disconnecting bypasses Run, so a failure here surfaces as a MailKit exception, not as the
	/// SmtpException that Rebex's Smtp throws.
	/// </summary>
	public Task DisconnectAsync() => _c.DisconnectAsync(true);
	public void Dispose() => _c.Dispose();

	// MailKit's SMTP errors as SmtpException carrying the server reply and the rejected recipient.
	async Task Run(Func<Task> op)
	{
		try { await op(); }
		catch (SmtpCommandException e)
		{
			var r = new SmtpResponse((int)e.StatusCode, e.Message);
			throw new SmtpException(r.Raw, SmtpExceptionStatus.ProtocolError, r,
				e.ErrorCode == SmtpErrorCode.RecipientNotAccepted ? [new(e.Mailbox?.Address ?? "", r)] : [], e);
		}
		catch (Exception e) when (e is SmtpProtocolException or IOException or ServiceNotConnectedException)
		{
			if (_c.IsConnected) throw new SmtpException(e.Message, SmtpExceptionStatus.ProtocolError, null, [], e);
			throw new SmtpException("Connection was closed by the remote connection end.", SmtpExceptionStatus.ConnectionClosed, null, [], e);
		}
	}
}
