/*
 * Attaches one shared TLS certificate check to Rebex SMTP and IMAP clients. The handler first
 * reads the server certificate into a CertificateInfo with a normalised thumbprint. It accepts at
 * once when that thumbprint matches a stored ServerCertificateException. Otherwise it asks Rebex's
 * default verifier. For any result other than Accept it sets a German problem text, passes the
 * info to the optional callback and rejects. The exception list is captured by reference, so
 * entries added to it later apply to later handshakes on the same client.
 */
using ObbeVia.BO;
using Rebex.Net;
using Rebex.Security.Certificates;

namespace ObbeVia.BL.Common
{
    /// <summary>
    /// Haengt an Rebex Smtp.Client / Imap.Client den einheitlichen
    /// TLS-Zertifikats-Pruefungsablauf.
    /// </summary>
    internal static class CertificateValidationHandler
    {
        /// <summary>
        /// Both overloads subscribe a new handler on each call, so calling Attach twice on one
        /// client runs the check twice per handshake.
        /// </summary>
        public static void Attach(Rebex.Net.Smtp client, List<ServerCertificateException> exceptions, string host, Action<CertificateInfo>? onCertificateProblem)
        {
            client.ValidatingCertificate += BuildHandler(exceptions, host, onCertificateProblem);
        }

        public static void Attach(Rebex.Net.Imap client, List<ServerCertificateException> exceptions, string host, Action<CertificateInfo>? onCertificateProblem)
        {
            client.ValidatingCertificate += BuildHandler(exceptions, host, onCertificateProblem);
        }

        private static EventHandler<SslCertificateValidationEventArgs> BuildHandler(List<ServerCertificateException> exceptions, string host, Action<CertificateInfo>? onCertificateProblem)
        {
            return (sender, e) =>
            {
                // The info is built before any decision, so the thumbprint is available for the
                // exception lookup and the same object can be reported on failure.
                CertificateInfo info = BuildCertificateInfo(e, host);

                // bereits akzeptieres Zertifikat? dann nicht erneut pruefen
                if (HasMatchingException(exceptions, info.Thumbprint))
                {
                    e.Accept();
                    return;
                }

                // gegen die Standardvertrauensliste pruefen
                TlsCertificateAcceptance result;
                // Any exception thrown by the verifier is treated as InvalidCertificateRejected,
                // so a failing check ends in rejection instead of propagating out of the event.
                try
                {
                    result = CertificateVerifier.Default.Verify(e.Socket, e.ServerName, e.CertificateChain);
                }
                catch
                {
                    result = TlsCertificateAcceptance.InvalidCertificateRejected;
                }

                if (result == TlsCertificateAcceptance.Accept)
                {
                    e.Accept();
                    return;
                }

                // Validierung fehlgeschlagen: ablehnen und Fehlerinfo melden
                info.ProblemDescription = DescribeProblem(result);
                // The callback runs only on failure and before Reject. The info it receives
                // carries the specific description, which replaces the default text set in
                // BuildCertificateInfo.
                if (onCertificateProblem != null)
                    onCertificateProblem(info);
                e.Reject();
            };
        }

        private static bool HasMatchingException(List<ServerCertificateException> exceptions, string thumbprint)
        {
            // An empty thumbprint, from a missing or unreadable certificate, never matches, even
            // if a stored entry also normalises to empty.
            if (string.IsNullOrEmpty(thumbprint))
                return false;
            // Stored thumbprints are normalised on every comparison, so entries such as "ab:cd" or
            // "AB CD" both match the incoming "ABCD", which BuildCertificateInfo has already
            // normalised.
            return exceptions.Any(ex => string.Equals(NormalizeThumbprint(ex.Thumbprint), thumbprint, StringComparison.OrdinalIgnoreCase));
        }

        // Thumbprint in Grossbuchstaben ohne Trennzeichen (vergleichbare Form)
        internal static string NormalizeThumbprint(string thumbprint)
        {
            if (string.IsNullOrWhiteSpace(thumbprint))
                return string.Empty;

            // For example, "ab:cd ef" becomes "ABCDEF". Only colons and spaces are removed; other
            // separators such as hyphens are kept.
            return thumbprint.Replace(":", string.Empty).Replace(" ", string.Empty).ToUpperInvariant();
        }

        private static CertificateInfo BuildCertificateInfo(SslCertificateValidationEventArgs e, string host)
        {
            CertificateInfo info = new CertificateInfo();
            info.Host = host;
            info.ProblemDescription = "Das Server-Zertifikat konnte nicht gegen die Standardvertrauensliste validiert werden.";
            // Any exception while reading certificate details is swallowed. Fields assigned before
            // the failure keep their values, and the rest keep their defaults.
            try
            {
                Certificate cert = e.Certificate;
                if (cert != null)
                {
                    info.Thumbprint = NormalizeThumbprint(cert.Thumbprint);
                    info.Subject = cert.GetSubjectName()?.ToString() ?? string.Empty;
                    info.Issuer = cert.GetIssuerName()?.ToString() ?? string.Empty;
                    info.NotBefore = cert.GetEffectiveDate();
                    info.NotAfter = cert.GetExpirationDate();
                }
            }
            catch
            {
                // Zertifikatsinfo ist optional; Thumbprint/Subject bleiben leer.
            }
            return info;
        }

        // Klartext fuer das Popup anhand des Rebex-Ergebnisses
        private static string DescribeProblem(TlsCertificateAcceptance result)
        {
            // The handler calls this only with non-Accept results. Values not listed here fall
            // through to the generic text.
            return result switch
            {
                TlsCertificateAcceptance.Accept => "Zertifikat ist gültig.",
                TlsCertificateAcceptance.CertificateHostMismatchRejected => "Der Servername ist im Zertifikat nicht hinterlegt.",
                TlsCertificateAcceptance.NoCertificateValidation => "Das Zertifikat konnte nicht validiert werden.",
                TlsCertificateAcceptance.InvalidCertificateRejected => "Das Zertifikat ist ungültig.",
                TlsCertificateAcceptance.UnsupportedKeyUsageRejected => "Die Schlüsselverwendung ist ungültig.",
                TlsCertificateAcceptance.UnsupportedSignatureAlgorithmRejected => "Der Signaturalgorithmus wird nicht unterstützt.",
                TlsCertificateAcceptance.RevocationCheckFailedRejected => "Die Sperrprüfung ist fehlgeschlagen.",
                TlsCertificateAcceptance.UntrustedDelegationRejected => "Der Aussteller des Zertifikats ist nicht vertrauenswürdig.",
                TlsCertificateAcceptance.RevokedCertificateRejected => "Das Zertifikat wurde widerrufen.",
                TlsCertificateAcceptance.UnsupportedCertificateRejected => "Das Zertifikat wird nicht unterstützt.",
                TlsCertificateAcceptance.ExpiredCertificateRejected => "Das Zertifikat ist abgelaufen oder noch nicht gültig.",
                TlsCertificateAcceptance.HostMismatchRejected => "Der Hostname stimmt nicht mit dem Zertifikat überein.",
                _ => "Das Zertifikat konnte nicht validiert werden.",
            };
        }
    }
}
