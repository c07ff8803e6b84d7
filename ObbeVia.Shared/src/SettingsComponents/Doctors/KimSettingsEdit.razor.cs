/*
 * Edits the KIM directory (LDAP) settings inside a form whose EditContext comes from the parent,
 * writing every change straight into the bound KimSettings instance. Switching SSL also resets the
 * port. A chosen certificate file is read into KimSettings and then inspected through the server
 * proxy, which stores or clears the certificate's subject, thumbprint and expiry; changing the
 * password re-runs that inspection. The connection test first validates the connection fields,
 * shows a waiting state, calls the proxy and turns the outcome into a coloured message held in
 * _ldapResult.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using ObbeVia.BO;
using ObbeVia.Interfaces;

namespace ObbeVia.Shared.SettingsComponents.Doctors
{
    /// <summary>
    /// Bearbeitet die KIM-Einstellungen: Verbindung zum KIM-Verzeichnisdienst (LDAP) mit
    /// Verbindungstest und Client-Zertifikat sowie die KBV-Kollegensuche.
    /// </summary>
    public partial class KimSettingsEdit : ComponentBase
    {
        [Parameter]
        public KimSettings KimSettings { get; set; } = new KimSettings();

        [Parameter]
        public EditContext EditContext { get; set; } = null!;

        [Inject] private IObbeViaProxy Proxy { get; set; } = null!;

        /// <summary>
        /// Larger files are no PKCS#12 certificate; the limit only guards the upload.
        /// </summary>
        private const long MaxCertificateSize = 1024 * 1024;

        /// <summary>
        /// Empty means nothing is shown; filled by a failed file read or by the inspection's
        /// ProblemDescription.
        /// </summary>
        private string _certificateProblem = "";

        /// <summary>
        /// Replaced as a whole at each stage of the connection test; isRunning is true only while
        /// the proxy call is pending.
        /// </summary>
        private LdapResult _ldapResult = new();

        private readonly List<AuthModeItem> _authModes = new()
        {
            new AuthModeItem { Value = LdapAuthMode.Anonymous, Text = "Anonym anmelden" },
            new AuthModeItem { Value = LdapAuthMode.Basic, Text = "Benutzername / Passwort" },
            new AuthModeItem { Value = LdapAuthMode.Certificate, Text = "Zertifikat (mutual TLS)" },
        };

        public class AuthModeItem
        {
            public LdapAuthMode Value { get; set; }
            public string Text { get; set; } = "";
        }

        internal class LdapResult
        {
            public bool isRunning { get; set; }
            public string color { get; set; } = "black";
            public string iconClass { get; set; } = "";
            public string message { get; set; } = "";
        }

        private void OnUseSslChanged(bool useSsl)
        {
            // As the help says: the port follows the SSL setting (636 with SSL, 389 without).
            KimSettings.LdapUseSsl = useSsl;
            // This overwrites any port typed by hand, e.g. switching SSL on sets 636 even if 1636
            // was entered.
            KimSettings.LdapPort = useSsl ? 636 : 389;
            EditContext?.NotifyFieldChanged(new FieldIdentifier(KimSettings, nameof(KimSettings.LdapUseSsl)));
        }

        private async Task OnCertificateSelected(InputFileChangeEventArgs args)
        {
            try
            {
                // Files over 1 MiB make the read throw, so they end in the catch below like
                // unreadable files.
                using var stream = args.File.OpenReadStream(MaxCertificateSize);
                using var buffer = new MemoryStream();
                await stream.CopyToAsync(buffer);
                KimSettings.LdapClientCertificate = buffer.ToArray();
            }
            catch (Exception ex)
            {
                _certificateProblem = "Die Datei konnte nicht gelesen werden: " + ex.Message;
                // Returning here skips notification and inspection, so the previously stored
                // certificate and its details stay in place.
                return;
            }
            EditContext?.NotifyFieldChanged(new FieldIdentifier(KimSettings, nameof(KimSettings.LdapClientCertificate)));
            await InspectCertificateAsync();
        }

        private async Task OnCertificatePasswordChanged(string password)
        {
            KimSettings.LdapClientCertificatePassword = password;
            // The password is stored in any case, but inspection only runs once certificate bytes
            // exist.
            if (KimSettings.LdapClientCertificate is { Length: > 0 })
                await InspectCertificateAsync();
        }

        /// <summary>
        /// Liest Inhaber und Gültigkeit des Zertifikats über den Server; das gelingt erst mit dem
        /// richtigen Passwort.
        /// </summary>
        private async Task InspectCertificateAsync()
        {
            CertificateInfo info;
            try
            {
                // A thrown exception becomes a CertificateInfo with only a problem text, so it
                // takes the clearing branch below.
                info = await Proxy.InspectLdapClientCertificate(KimSettings, "");
            }
            catch (Exception ex)
            {
                info = new CertificateInfo { ProblemDescription = ex.Message };
            }

            _certificateProblem = info.ProblemDescription ?? "";
            // An empty thumbprint means the certificate could not be read, for example because the
            // password is wrong. Clearing subject, thumbprint and expiry keeps an earlier
            // certificate's details from staying attached to new bytes.
            if (string.IsNullOrEmpty(info.Thumbprint))
            {
                KimSettings.LdapClientCertificateSubject = "";
                KimSettings.LdapClientCertificateThumbprint = "";
                KimSettings.LdapClientCertificateNotAfter = null;
            }
            else
            {
                KimSettings.LdapClientCertificateSubject = info.Subject;
                KimSettings.LdapClientCertificateThumbprint = info.Thumbprint;
                KimSettings.LdapClientCertificateNotAfter = info.NotAfter;
            }
            // Runs after awaited proxy work, so the re-render is requested through InvokeAsync.
            await InvokeAsync(StateHasChanged);
        }

        private async Task TestLdap()
        {
            // Only the fields needed for a connection are checked, each through NotifyFieldChanged
            // as in the IMAP and SMTP editors.
            bool invalid = false;
            // Every field is notified even after one fails, so each shows its own message; the |=
            // only gathers whether any failed.
            foreach (var field in new[] { nameof(KimSettings.LdapServer), nameof(KimSettings.LdapPort), nameof(KimSettings.LdapBaseDn),
                         nameof(KimSettings.LdapUser), nameof(KimSettings.LdapPassword), nameof(KimSettings.LdapClientCertificate), nameof(KimSettings.LdapUseSsl) })
            {
                var fieldIdentifier = new FieldIdentifier(KimSettings, field);
                EditContext.NotifyFieldChanged(fieldIdentifier);
                invalid |= EditContext.GetValidationMessages(fieldIdentifier).Any();
            }
            if (invalid)
                return;

            _ldapResult = new LdapResult
            {
                isRunning = true,
                iconClass = "fa-sharp-duotone fa-light fa-2xl hourglass-half me-2",
                message = "Bitte warten..."
            };
            // Renders the waiting state first; the short delay gives the browser time to show it
            // before the proxy call blocks.
            StateHasChanged();
            await Task.Delay(50);

            ConnectionTestResult result;
            try
            {
                result = await Proxy.TestLdapConnection(KimSettings, "");
            }
            catch (Exception ex)
            {
                // A failing proxy call is shown like a failed test, with the exception text as the
                // error.
                result = new ConnectionTestResult { Success = false, ErrorMessage = ex.Message };
            }

            // On failure, an empty ErrorMessage falls back to a generic hint; otherwise the
            // server's text is appended.
            _ldapResult = result.Success
                ? new LdapResult
                {
                    color = "green",
                    iconClass = "fa-sharp-duotone fa-light fa-2xl fa-circle-check me-2",
                    message = "Verbindung erfolgreich. Der LDAP-Server ist erreichbar und die Anmeldung funktioniert."
                }
                : new LdapResult
                {
                    color = "red",
                    iconClass = "fa-sharp-duotone fa-light fa-2xl fa-circle-xmark me-2",
                    message = string.IsNullOrEmpty(result.ErrorMessage)
                        ? "Fehler bei der Verbindung zum LDAP-Server. Bitte überprüfen Sie die Einstellungen."
                        : $"Fehler bei der Verbindung zum LDAP-Server: {result.ErrorMessage}"
                };
            await InvokeAsync(StateHasChanged);
        }
    }
}
