/*
 * Opens a Rebex SMTP connection in the configured TLS mode, with certificate checks wired through
 * CertificateValidationHandler, and then logs in. The login uses username and password, or, for
 * Microsoft OAuth2, an access token from OAuthTokenManager. ConnectAndLoginAsync creates and
 * returns a new client, while ReconnectAndLoginAsync reuses one the caller already holds; both
 * share LoginAsync, ToSslMode and the Endpoint text used for debug logging. A certificate
 * rejection during connect is recorded in a local flag, so the later failure can be rethrown as
 * InvalidOperationException with CertificateErrorMessage, unless it is a
 * MailOAuthReauthRequiredException.
 */
using Rebex.Net;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.Interfaces;
using System;
using System.Threading.Tasks;

namespace ObbeVia.BL.Common
{
    /// <summary>
    /// Zentraler Verbindungsaufbau für den SMTP-Versand: Verbindung im eingestellten TLS-Modus,
    /// Zertifikatsprüfung mit den hinterlegten Ausnahmen (CertificateValidationHandler) und
    /// anschließende SMTP-Anmeldung je nach Einstellung per Passwort oder OAuth2.
    /// </summary>
    internal static class SmtpConnector
    {
        /// <summary>Meldung, wenn das Zertifikat des Mailservers abgelehnt wurde.</summary>
        internal const string CertificateErrorMessage =
            "Die Verbindung zum Mailserver konnte wegen eines ungültigen SSL-Zertifikats nicht aufgebaut werden! "
            + "Bitte testen Sie die SMTP-Verbindung in den ObbeVia-Einstellungen um ggf. eine Ausnahme für ein ungültiges Zertifikat hinzuzufügen.";

        /// <summary>Baut die Verbindung auf (mit Zertifikatsausnahmen und TLS-Modus) und meldet an.</summary>
        public static async Task<Rebex.Net.Smtp> ConnectAndLoginAsync(SmtpSettings smtpSettings,
            Action<CertificateInfo>? onCertificateProblem = null, ILogService? logger = null,
            Action<Rebex.Net.Smtp>? onConnected = null)
        {
            // The client belongs to this method until it is returned; on any failure it is
            // disposed below, so callers only receive an instance that is both connected and
            // logged in.
            var smtp = new Rebex.Net.Smtp();
            bool certificateRejected = false;
            // The local function captures certificateRejected so the catch block can tell a
            // certificate failure from other errors, and it forwards the certificate details to
            // the optional caller callback.
            void Rejected(CertificateInfo info) { certificateRejected = true; onCertificateProblem?.Invoke(info); }
            // Attached before ConnectAsync because certificate validation takes place during the
            // TLS handshake, which is part of connecting.
            CertificateValidationHandler.Attach(smtp, smtpSettings.CertificateExceptions, smtpSettings.Host, Rejected);

            try
            {
                // ToSslMode maps StartTls to SslMode.Explicit and Implicit to SslMode.Implicit;
                // any other value connects without TLS.
                await smtp.ConnectAsync(smtpSettings.Host, smtpSettings.Port, ToSslMode(smtpSettings.TlsMode));
                // Runs after the connect and before the login, so the caller can work with the
                // connected client; an exception thrown here is handled like any other failure,
                // and the client is disposed.
                onConnected?.Invoke(smtp);
                await LoginAsync(smtp, smtpSettings, logger);
                logger?.Log(MMLogLevel.Debug, $"SMTP verbunden und angemeldet: {Endpoint(smtpSettings)}.");
                return smtp;
            }
            catch (Exception ex)
            {
                // Errors from Dispose are swallowed so that the original exception is the one that
                // propagates.
                try { smtp.Dispose(); } catch { }
                // When the certificate was rejected, the technical exception is replaced by the
                // user message and kept as the inner exception; OAuth re-authentication exceptions
                // pass unchanged so the caller can start a new sign-in.
                if (certificateRejected && ex is not MailOAuthReauthRequiredException)
                    throw new InvalidOperationException(CertificateErrorMessage, ex);
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>Meldet an, Passwort oder XOAUTH2-Token nach den OAuth-Einstellungen.</summary>
        private static async Task LoginAsync(Rebex.Net.Smtp smtp, SmtpSettings smtpSettings, ILogService? logger)
        {
            // Every AuthMode other than OAuth2Microsoft uses a plain username/password login.
            if (smtpSettings.AuthMode != MailAuthMode.OAuth2Microsoft)
            {
                await smtp.LoginAsync(smtpSettings.Username, smtpSettings.Password);
                return;
            }

            // XOAUTH2 logs in with EffectiveLoginName; when it differs from the entered Username,
            // ignoring case, only an info line is logged, and the login still uses loginName.
            string loginName = smtpSettings.EffectiveLoginName();
            if (!string.Equals(loginName, smtpSettings.Username, StringComparison.OrdinalIgnoreCase))
            {
                logger?.Log(MMLogLevel.Info, $"Der eingetragene SMTP-Benutzername \"{smtpSettings.Username}\" weicht vom verknüpften "
                    + $"Microsoft-Konto \"{smtpSettings.OAuthAccountName}\" ab. Für die OAuth2-Anmeldung wird "
                    + "das Konto verwendet, andernfalls lehnt der Server die Anmeldung ab.");
            }

            // The first token request passes false; the retry below passes true after the server
            // rejected the token.
            string accessToken = await OAuthTokenManager.AcquireAccessTokenAsync(
                smtpSettings.OAuthHomeAccountId, false, logger, "https://outlook.office.com/SMTP.Send");
            try
            {
                // Only failures that MailOAuthDetector.IsAuthenticationFailure recognises are
                // retried; every other exception goes straight to the caller.
                await smtp.LoginAsync(loginName, accessToken, SmtpAuthentication.OAuth20);
            }
            catch (Exception ex) when (MailOAuthDetector.IsAuthenticationFailure(ex))
            {
                logger?.Log(MMLogLevel.Info, $"SMTP-Anmeldung mit OAuth-Token abgelehnt ({ex.Message}). Angemeldet wurde als "
                    + $"\"{loginName}\". Das Token wird erneuert und die Anmeldung einmal wiederholt.");
                // Exactly one retry: if the second login also fails, its exception propagates
                // without another attempt.
                accessToken = await OAuthTokenManager.AcquireAccessTokenAsync(
                    smtpSettings.OAuthHomeAccountId, true, logger, "https://outlook.office.com/SMTP.Send");
                await smtp.LoginAsync(loginName, accessToken, SmtpAuthentication.OAuth20);
            }
        }

        /// <summary>Baut eine bestehende, aber getrennte Verbindung neu auf und meldet erneut an.</summary>
        public static async Task ReconnectAndLoginAsync(Rebex.Net.Smtp smtp, SmtpSettings smtpSettings,
            Action<CertificateInfo>? onCertificateProblem = null, ILogService? logger = null)
        {
            // Same flag pattern as in ConnectAndLoginAsync, re-attaching the handler to the
            // caller's client before connecting again.
            bool certificateRejected = false;
            void Rejected(CertificateInfo info) { certificateRejected = true; onCertificateProblem?.Invoke(info); }
            CertificateValidationHandler.Attach(smtp, smtpSettings.CertificateExceptions, smtpSettings.Host, Rejected);

            try
            {
                // Unlike ConnectAndLoginAsync, the client is not disposed on failure and
                // onConnected is not invoked; the caller keeps ownership of smtp.
                await smtp.ConnectAsync(smtpSettings.Host, smtpSettings.Port, ToSslMode(smtpSettings.TlsMode));
                await LoginAsync(smtp, smtpSettings, logger);
                logger?.Log(MMLogLevel.Debug, $"SMTP-Verbindung neu aufgebaut und angemeldet: {Endpoint(smtpSettings)}.");
            }
            catch (Exception ex) when (certificateRejected && ex is not MailOAuthReauthRequiredException)
            {
                // Reached only through the exception filter, so every other exception propagates
                // untouched.
                throw new InvalidOperationException(CertificateErrorMessage, ex);
            }
        }

        /// <summary>Trennt die Verbindung.</summary>
        public static async Task DisconnectAsync(Rebex.Net.Smtp smtp, SmtpSettings smtpSettings, ILogService? logger = null)
        {
            // Only disconnects; the client is not disposed here.
            await smtp.DisconnectAsync();
            logger?.Log(MMLogLevel.Debug, $"SMTP-Verbindung getrennt: {Endpoint(smtpSettings)}.");
        }

        /// <summary>Sicherheitsverfahren in den Rebex-SslMode übersetzen.</summary>
        private static SslMode ToSslMode(MailTlsMode mode) => mode switch
        {
            MailTlsMode.Implicit => SslMode.Implicit,
            MailTlsMode.StartTls => SslMode.Explicit,
            _ => SslMode.None,
        };

        /// <summary>Host:Port samt Sicherheit und Anmeldungsart für die Protokollzeile.</summary>
        private static string Endpoint(SmtpSettings smtpSettings)
            => $"{smtpSettings.Host}:{smtpSettings.Port} (Verschlüsselung={TlsText(smtpSettings.TlsMode)}, "
                + $"Benutzer {smtpSettings.EffectiveLoginName()}, Anmeldung {(smtpSettings.AuthMode == MailAuthMode.OAuth2Microsoft ? "OAuth2" : "Passwort")})";

        /// <summary>Klartext des Sicherheitsverfahrens für das Protokoll.</summary>
        private static string TlsText(MailTlsMode mode) => mode switch
        {
            MailTlsMode.Implicit => "implizit (SSL/TLS)",
            MailTlsMode.StartTls => "STARTTLS",
            _ => "aus",
        };
    }
}
