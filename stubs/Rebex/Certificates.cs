// Stand-in for Rebex (Rebex.Security.Certificates), written over .NET's X509 classes for this project's MailKit/MimeKit-based mail stand-in.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates;

public enum TlsCertificateAcceptance
{
	Accept, CertificateHostMismatchRejected, NoCertificateValidation, InvalidCertificateRejected, UnsupportedKeyUsageRejected,
	UnsupportedSignatureAlgorithmRejected, RevocationCheckFailedRejected, UntrustedDelegationRejected, RevokedCertificateRejected,
	UnsupportedCertificateRejected, ExpiredCertificateRejected, HostMismatchRejected,
}

public sealed class Certificate
{
	internal readonly X509Certificate2 X;
	internal Certificate(X509Certificate2 x) => X = x;
	public string Thumbprint => X.Thumbprint;
	public string GetSubjectName() => X.Subject;
	public string GetIssuerName() => X.Issuer;
	public DateTime GetEffectiveDate() => X.NotBefore;
	public DateTime GetExpirationDate() => X.NotAfter;
}

public sealed class CertificateChain
{
	internal readonly Certificate[] Items; // server certificate first
	internal CertificateChain(Certificate[] items) => Items = items;
}

public sealed class CertificateVerifier
{
	public static CertificateVerifier Default { get; } = new();
	CertificateVerifier() { }

	// Builds the chain against the system trust store and checks the host name.
	public TlsCertificateAcceptance Verify(object? socket, string serverName, CertificateChain? chain)
	{
		if (chain == null || chain.Items.Length == 0) return TlsCertificateAcceptance.NoCertificateValidation;
		var leaf = chain.Items[0].X;
		using var x = new X509Chain();
		x.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck; // offline machines: no CRL/OCSP lookups
		x.ChainPolicy.ApplicationPolicy.Add(new Oid("1.3.6.1.5.5.7.3.1")); // server authentication
		foreach (var c in chain.Items.Skip(1)) x.ChainPolicy.ExtraStore.Add(c.X);
		if (!x.Build(leaf))
		{
			var s = x.ChainStatus.Aggregate(X509ChainStatusFlags.NoError, (a, st) => a | st.Status);
			bool Any(X509ChainStatusFlags f) => (s & f) != 0;
			return Any(X509ChainStatusFlags.Revoked) ? TlsCertificateAcceptance.RevokedCertificateRejected
				: Any(X509ChainStatusFlags.NotTimeValid | X509ChainStatusFlags.NotTimeNested) ? TlsCertificateAcceptance.ExpiredCertificateRejected
				: Any(X509ChainStatusFlags.RevocationStatusUnknown | X509ChainStatusFlags.OfflineRevocation) ? TlsCertificateAcceptance.RevocationCheckFailedRejected
				: Any(X509ChainStatusFlags.UntrustedRoot | X509ChainStatusFlags.PartialChain) ? TlsCertificateAcceptance.UntrustedDelegationRejected
				: Any(X509ChainStatusFlags.NotValidForUsage | X509ChainStatusFlags.InvalidBasicConstraints) ? TlsCertificateAcceptance.UnsupportedKeyUsageRejected
				: Any(X509ChainStatusFlags.HasNotSupportedCriticalExtension) ? TlsCertificateAcceptance.UnsupportedCertificateRejected
				: TlsCertificateAcceptance.InvalidCertificateRejected;
		}
		return string.IsNullOrEmpty(serverName) || leaf.MatchesHostname(serverName)
			? TlsCertificateAcceptance.Accept : TlsCertificateAcceptance.HostMismatchRejected;
	}
}
