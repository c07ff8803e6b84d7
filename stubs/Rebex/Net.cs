// Stand-in for Rebex (Rebex.Net: TLS modes, certificate event, connection state), written over MailKit/MimeKit for this project.
using System.Security.Cryptography.X509Certificates;
using MailKit;
using MailKit.Security;
using Rebex.Security.Certificates;

namespace Rebex.Net;

public enum SslMode { None, Implicit, Explicit }

public sealed class ConnectionState
{
	internal ConnectionState(bool connected) => Connected = connected;
	public bool Connected { get; }
}

public sealed class SslCertificateValidationEventArgs : EventArgs
{
	internal bool Accepted;
	internal SslCertificateValidationEventArgs(string serverName, CertificateChain chain) { ServerName = serverName; CertificateChain = chain; }
	public string ServerName { get; }
	public CertificateChain CertificateChain { get; }
	public Certificate Certificate => CertificateChain.Items[0];
	public object? Socket => null; // MailKit exposes no socket object; the verifier does not need it
	public void Accept() => Accepted = true;
	public void Reject() => Accepted = false;
}

// What Imap and Smtp share on top of MailKit's MailService.
internal static class Client
{
	internal static void Init(MailService c, object sender, Func<EventHandler<SslCertificateValidationEventArgs>?> handler, Func<string> host)
	{
		c.CheckCertificateRevocation = false; // no CRL/OCSP lookups (they hang on offline machines)
		c.ServerCertificateValidationCallback = (_, cert, chain, _) => cert != null && Validate(sender, handler(), host(), cert, chain);
	}

	// The ValidatingCertificate event decides (Accept/Reject); without a handler the default verifier does.
	static bool Validate(object sender, EventHandler<SslCertificateValidationEventArgs>? handler, string host, X509Certificate cert, X509Chain? chain)
	{
		var leaf = cert as X509Certificate2 ?? X509CertificateLoader.LoadCertificate(cert.GetRawCertData());
		var rest = chain?.ChainElements.Cast<X509ChainElement>().Skip(1).Select(e => e.Certificate) ?? [];
		var e = new SslCertificateValidationEventArgs(host, new CertificateChain([.. rest.Prepend(leaf).Select(x => new Certificate(x))]));
		if (handler == null)
			return CertificateVerifier.Default.Verify(null, host, e.CertificateChain) == TlsCertificateAcceptance.Accept;
		handler(sender, e);
		return e.Accepted;
	}

	internal static async Task ConnectAsync(MailService c, string host, int port, SslMode mode)
	{
		if (c.IsConnected)
			try { await c.DisconnectAsync(false); } catch { } // reconnect after a drop the client has not noticed yet
		await c.ConnectAsync(host, port, mode switch
		{
			SslMode.Implicit => SecureSocketOptions.SslOnConnect,
			SslMode.Explicit => SecureSocketOptions.StartTls,
			_ => SecureSocketOptions.None,
		});
	}

	internal static Task LoginAsync(MailService c, string user, string secret, bool oauth)
		=> oauth ? c.AuthenticateAsync(new SaslMechanismOAuth2(user, secret)) : c.AuthenticateAsync(user, secret);

	// Live check: a NOOP round trip.
	internal static bool Alive(MailService c)
	{
		if (!c.IsConnected) return false;
		try { c.NoOp(); return true; } catch { return false; }
	}

	// SASL mechanisms the server offers, as the enum members named after them (OAuth20 = XOAUTH2).
	internal static T[] Mechanisms<T>(MailService c) where T : struct, Enum
		=> [.. Enum.GetValues<T>().Where(v => c.AuthenticationMechanisms.Contains(v.ToString() switch
		{
			"OAuth20" => "XOAUTH2",
			"CramMD5" => "CRAM-MD5",
			"DigestMD5" => "DIGEST-MD5",
			var n => n.ToUpperInvariant(),
		}))];
}
