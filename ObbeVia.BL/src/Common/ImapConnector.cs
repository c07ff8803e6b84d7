using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.Interfaces;

namespace ObbeVia.BL.Common
{
    /// <summary>
    /// Baut die IMAP-Verbindung gemäß den in den Einstellungen konfigurierten
    /// Parametern auf und meldet am Postfach an. Die Anmeldung erfolgt entweder
    /// per Passwort oder per OAuth2 (Bearer-Token) – abhängig von
    /// <see cref="ImapSettings.AuthMode"/>. Unterstützt alle drei Verschlüsselungsarten –
    /// unverschlüsselt, STARTTLS (explizites TLS) und implizites TLS – sowie
    /// Ausnahmen für ungültige Serverzertifikate.
    /// </summary>
    internal static class ImapConnector
    {
        internal const string CertificateErrorMessage =
            "Die Verbindung zum Mailserver konnte wegen eines ungültigen SSL-Zertifikats nicht " +
            "aufgebaut werden! Bitte testen Sie die IMAP-Verbindung in den ObbeVia-Einstellungen " +
            "um ggf. eine Ausnahme für ein ungültiges Zertifikat hinzuzufügen.";

        /// <summary>
        /// Scope requested for every IMAP token. Both the first acquisition and the renewal use it.
        /// </summary>
        private const string ImapScope = "https://outlook.office.com/IMAP.AccessAsUser.All";

        /// <summary>Verbindung aufbauen und am Postfach anmelden.</summary>
        /// <param name="onCertificateProblem">
        /// Wird beim Abweisen eines Serverzertifikats mit den Zertifikatsdetails aufgerufen.
        /// </param>
        /// <param name="logger">Protokoll für Hinweise (OAuth-Konto-Abweichung, Token-Erneuerung).</param>
        /// <param name="onConnected">TCP-/TLS-Verbindung ist aufgebaut (vor der Anmeldung) – zur frühzeitigen Nachverfolgung.</param>
        public static async Task<Rebex.Net.Imap> ConnectAndLoginAsync(
            ImapSettings imapSettings,
            Action<CertificateInfo>? onCertificateProblem = null,
            ILogService? logger = null,
            Action<Rebex.Net.Imap>? onConnected = null)
        {
            var imap = new Rebex.Net.Imap();
            // Set by the validation callback when the server certificate is rejected. It turns any
            // later connect or login failure into the certificate message unless an OAuth
            // re-authentication error takes precedence.
            var certificateRejected = false;
            Action<CertificateInfo> certCallback = info =>
            {
                certificateRejected = true;
                onCertificateProblem?.Invoke(info);
            };
            CertificateValidationHandler.Attach(imap, imapSettings.CertificateExceptions, imapSettings.Host, certCallback);

            try
            {
                await imap.ConnectAsync(imapSettings.Host, imapSettings.Port, ToSslMode(imapSettings.TlsMode), null);
                // Runs before sign-in, so the caller sees the object even if the login then fails
                // and the object is disposed.
                onConnected?.Invoke(imap);
                await LoginAsync(imap, imapSettings, logger);
                return imap;
            }
            catch (Exception ex)
            {
                // The caller never receives the object when connecting or signing in fails, so it
                // is disposed here. Errors from disposing are swallowed so that the original
                // exception is the one that propagates.
                try { imap.Dispose(); } catch { /* best effort */ }
                // OAuth-Fehler gewinnen gegenüber dem Zertifikats-Hinweis.
                if (certificateRejected && ex is not MailOAuthReauthRequiredException)
                    throw new InvalidOperationException(CertificateErrorMessage, ex);
                // Rethrowing with a bare throw keeps the original stack trace for every failure
                // that is not a certificate rejection.
                throw;
            }
        }

        /// <summary>
        /// Meldet am Postfach an. Bei OAuth2 wird das Zugriffstoken geholt und als OAuth-Anmeldung verwendet;
        /// der Anmeldename wird aus dem verknüpften Microsoft-Konto ermittelt, eine Abweichung vom eingetragenen
        /// Benutzernamen wird ins Protokoll geschrieben. Weist der Server die Anmeldung ab, wird das Token einmal
        /// erneuert und die Anmeldung einmal wiederholt.
        /// </summary>
        private static async Task LoginAsync(Rebex.Net.Imap imap, ImapSettings imapSettings, ILogService? logger)
        {
            // Every mode other than OAuth2Microsoft signs in with the plain username and password.
            if (imapSettings.AuthMode != MailAuthMode.OAuth2Microsoft)
            {
                await imap.LoginAsync(imapSettings.Username, imapSettings.Password, null);
                return;
            }

            // The OAuth login name can differ from the configured username. That difference is
            // only logged and never stops the sign-in.
            var loginName = imapSettings.EffectiveLoginName();
            if (!string.Equals(loginName, imapSettings.Username, StringComparison.OrdinalIgnoreCase))
                logger?.Log(MMLogLevel.Warning,
                    $"Der eingetragene IMAP-Benutzername \"{imapSettings.Username}\" weicht vom verknüpften " +
                    $"Microsoft-Konto \"{imapSettings.OAuthAccountName}\" ab. Für die OAuth2-Anmeldung wird " +
                    "das Konto verwendet, andernfalls lehnt der Server die Anmeldung ab.");

            // The first attempt passes false, whereas the retry passes true to obtain a renewed
            // token.
            var token = await OAuthTokenManager.AcquireAccessTokenAsync(imapSettings.OAuthHomeAccountId, false, logger, ImapScope);
            try
            {
                await imap.LoginAsync(loginName, token, Rebex.Net.ImapAuthentication.OAuth20, null);
            }
            catch (Exception ex) when (MailOAuthDetector.IsAuthenticationFailure(ex))
            {
                // Zweiter Versuch mit frischem Token: ein aus dem Cache stammendes Token kann der
                // Server trotzdem ablehnen – mit neuem Token geht es meist durch.
                // Die Anmeldung wird maximal zweimal durchgeführt.
                logger?.Log(MMLogLevel.Warning,
                    $"IMAP-Anmeldung mit OAuth-Token abgelehnt ({ex.Message}). Angemeldet wurde als " +
                    $"\"{loginName}\". Das Token wird erneuert und die Anmeldung einmal wiederholt.");
                token = await OAuthTokenManager.AcquireAccessTokenAsync(imapSettings.OAuthHomeAccountId, true, logger, ImapScope);
                // A failure here propagates to the caller, so there is never a third attempt.
                await imap.LoginAsync(loginName, token, Rebex.Net.ImapAuthentication.OAuth20, null);
            }
        }

        /// <summary>
        /// Verbindung mit einem bestehenden <see cref="Rebex.Net.Imap"/>-Objekt neu aufbauen
        /// und anmelden – ohne das Objekt zu zerstören. Das Objekt wird hier <b>nicht</b> verworfen,
        /// auch nicht bei einem Fehlschlag; darum kümmert sich der Aufrufer.
        /// </summary>
        public static async Task ReconnectAndLoginAsync(Rebex.Net.Imap imap, ImapSettings imapSettings, ILogService? logger = null)
        {
            // Unlike the initial connect, reconnecting forwards no certificate details. Only the
            // flag is kept so the error can be translated.
            var certificateRejected = false;
            Action<CertificateInfo> certCallback = info =>
            {
                certificateRejected = true;
            };
            CertificateValidationHandler.Attach(imap, imapSettings.CertificateExceptions, imapSettings.Host, certCallback);

            try
            {
                await imap.ConnectAsync(imapSettings.Host, imapSettings.Port, ToSslMode(imapSettings.TlsMode), null);
                await LoginAsync(imap, imapSettings, logger);
                logger?.Log(MMLogLevel.Info, "IMAP-Verbindung neu aufgebaut und angemeldet: " + Endpoint(imapSettings) + ".");
            }
            catch (Exception ex) when (certificateRejected && ex is not MailOAuthReauthRequiredException)
            {
                throw new InvalidOperationException(CertificateErrorMessage, ex);
            }
        }

        /// <summary>
        /// Verbindung in <c>imap</c> trennen und das Trennen protokollieren.
        /// </summary>
        public static async Task DisconnectAsync(Rebex.Net.Imap imap, ImapSettings imapSettings, ILogService? logger = null)
        {
            await imap.DisconnectAsync(null);
            logger?.Log(MMLogLevel.Info, "IMAP-Verbindung getrennt: " + Endpoint(imapSettings) + ".");
        }

        /// <summary>
        /// Any mode other than StartTls or Implicit, including unknown values, connects without
        /// encryption.
        /// </summary>
        private static Rebex.Net.SslMode ToSslMode(MailTlsMode mode) => mode switch
        {
            MailTlsMode.StartTls => Rebex.Net.SslMode.Explicit,
            MailTlsMode.Implicit => Rebex.Net.SslMode.Implicit,
            _ => Rebex.Net.SslMode.None
        };

        private static string Endpoint(ImapSettings imapSettings) =>
            $"{imapSettings.Host}:{imapSettings.Port} (Verschlüsselung={TlsText(imapSettings.TlsMode)}, " +
            $"Benutzer {imapSettings.EffectiveLoginName()}, Anmeldung {(imapSettings.AuthMode == MailAuthMode.OAuth2Microsoft ? "OAuth2" : "Passwort")})";

        /// <summary>
        /// Falls back to "aus" in the same cases where ToSslMode picks SslMode.None, so the log
        /// matches the actual connection.
        /// </summary>
        private static string TlsText(MailTlsMode mode) => mode switch
        {
            MailTlsMode.Implicit => "implizit (SSL/TLS)",
            MailTlsMode.StartTls => "STARTTLS",
            _ => "aus"
        };
    }
}
