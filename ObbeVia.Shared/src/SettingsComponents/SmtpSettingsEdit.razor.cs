using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;

namespace ObbeVia.Shared.SettingsComponents
{
    /// <summary>
    /// Bearbeitet die SMTP-Einstellungen für den Mailversand (Schritt "Versand" der Einrichtung).
    /// Der Test verschickt über den Server eine Testmail an die Absenderadresse.
    /// </summary>
    public partial class SmtpSettingsEdit : ComponentBase
    {
        /// <summary>
        /// The default instance is used only when the parent passes no settings object; it lets the
        /// markup bind without null checks.
        /// </summary>
        [Parameter]
        public SmtpSettings SmtpSettings { get; set; } = new SmtpSettings(ProgramModule.Healthy);

        /// <summary>
        /// Source of the login when "Zugangsdaten des IMAP-Kontos verwenden" is on.
        /// </summary>
        [Parameter]
        public ImapSettings? ImapSettings { get; set; }

        [Parameter]
        public EditContext EditContext { get; set; } = null!;

        [Inject] private IObbeViaProxy Proxy { get; set; } = null!;

        private bool _focusPending = true;
        public SfTextBox? txtFromAddress { get; set; }

        /// <summary>
        /// The initial empty message keeps the status line hidden until the first test runs.
        /// </summary>
        SmtpResult smtpResult = new SmtpResult
        {
            color = "black",
            iconClass = "",
            message = "",
        };

        readonly List<TlsModeItem> _tlsModes = new List<TlsModeItem>
        {
            new TlsModeItem { Value = MailTlsMode.None, Text = "Keine" },
            new TlsModeItem { Value = MailTlsMode.Implicit, Text = "SSL/TLS (implizit)" },
            new TlsModeItem { Value = MailTlsMode.StartTls, Text = "STARTTLS" },
        };

        public class TlsModeItem
        {
            public MailTlsMode Value { get; set; }
            public string Text { get; set; } = "";
        }

        internal class SmtpResult
        {
            public bool isRunning { get; set; }
            public string color { get; set; } = "";
            public string iconClass { get; set; } = "";
            public string message { get; set; } = "";
        }

        protected override void OnParametersSet()
        {
            // The server sends with the login stored in the SMTP settings, so the IMAP login is
            // copied over whenever it is to be used.
            CopyImapLogin();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Focus is set only once, on the first render where the text box reference exists.
            if (_focusPending && txtFromAddress != null)
            {
                _focusPending = false;
                await txtFromAddress.FocusAsync();
            }
        }

        /// <summary>
        /// Übernimmt Benutzername, Passwort und Anmeldeverfahren des IMAP-Kontos.
        /// </summary>
        private void CopyImapLogin()
        {
            if (!SmtpSettings.UseImapLogin || ImapSettings == null)
                return;

            SmtpSettings.Username = ImapSettings.Username;
            SmtpSettings.Password = ImapSettings.Password;
            SmtpSettings.AuthMode = ImapSettings.AuthMode;
            SmtpSettings.OAuthHomeAccountId = ImapSettings.OAuthHomeAccountId;
            SmtpSettings.OAuthAccountName = ImapSettings.OAuthAccountName;
        }

        private void OnUseImapLoginChanged(bool useImapLogin)
        {
            SmtpSettings.UseImapLogin = useImapLogin;
            CopyImapLogin();
            // The login fields are validated again, because they are hidden or shown now.
            EditContext?.NotifyFieldChanged(new FieldIdentifier(SmtpSettings, nameof(SmtpSettings.Username)));
            EditContext?.NotifyFieldChanged(new FieldIdentifier(SmtpSettings, nameof(SmtpSettings.Password)));
        }

        public void OnTlsModeChange(ChangeEventArgs<MailTlsMode, TlsModeItem> args)
        {
            // Changing the encryption always overwrites the port with the usual one: 465 for
            // implicit TLS, 587 for STARTTLS and 25 without encryption.
            SmtpSettings.Port = args.Value switch
            {
                MailTlsMode.Implicit => 465,
                MailTlsMode.StartTls => 587,
                _ => 25
            };
        }

        private async Task TestSmtp()
        {
            CopyImapLogin();

            // Only the fields needed for a connection are checked; each is validated separately
            // through NotifyFieldChanged, as in the IMAP editor.
            bool invalid = false;
            foreach (var field in new[] { nameof(SmtpSettings.FromAddress), nameof(SmtpSettings.Host), nameof(SmtpSettings.Port), nameof(SmtpSettings.Username), nameof(SmtpSettings.Password) })
            {
                var fieldIdentifier = new FieldIdentifier(SmtpSettings, field);
                EditContext.NotifyFieldChanged(fieldIdentifier);
                invalid |= EditContext.GetValidationMessages(fieldIdentifier).Any();
            }
            if (invalid)
                return;

            smtpResult = new SmtpResult
            {
                isRunning = true,
                color = "black",
                iconClass = "fa-sharp-duotone fa-light fa-2xl hourglass-half me-2",
                message = "Bitte warten..."
            };

            // Let the "please wait" state and the disabled button show before the proxy call.
            StateHasChanged();
            await Task.Delay(50);

            ConnectionTestResult result;
            try
            {
                result = await Proxy.TestSmtpDelivery(SmtpSettings, "");
            }
            catch (Exception ex)
            {
                result = new ConnectionTestResult { Success = false, ErrorMessage = ex.Message };
            }

            if (result.IsCertificateError && result.Certificate != null)
            {
                // Serverzertifikat nicht vertrauenswuerdig: Nutzer kann es im Dialog pruefen und bewusst akzeptieren.
                _pendingCertificate = result.Certificate;
                _showCertDialog = true;
                smtpResult = new SmtpResult
                {
                    color = "orange",
                    iconClass = "fa-sharp-duotone fa-light fa-2xl fa-shield-exclamation me-2",
                    message = "Das Server-Zertifikat konnte nicht überprüft werden."
                };
            }
            else if (result.OAuthRequired || result.OAuthReauthRequired)
            {
                // The Microsoft sign-in is done for the IMAP account; its login is then used here.
                smtpResult = new SmtpResult
                {
                    color = "orange",
                    iconClass = "fa-sharp-duotone fa-light fa-2xl fa-shield-halved me-2",
                    message = string.IsNullOrEmpty(result.OAuthHint)
                        ? "Der Server verlangt eine Anmeldung am Microsoft-Konto. Bitte melden Sie sich im Schritt \"Mailserver\" an und verwenden Sie die Zugangsdaten des IMAP-Kontos."
                        : result.OAuthHint
                };
            }
            else if (!result.Success)
            {
                smtpResult = new SmtpResult
                {
                    color = "red",
                    iconClass = "fa-sharp-duotone fa-light fa-2xl fa-circle-xmark me-2",
                    message = string.IsNullOrEmpty(result.ErrorMessage)
                        ? "Fehler beim Versand der Testmail. Bitte überprüfen Sie die Einstellungen."
                        : $"Fehler beim Versand der Testmail: {result.ErrorMessage}"
                };
            }
            else
            {
                smtpResult = new SmtpResult
                {
                    color = "green",
                    iconClass = "fa-sharp-duotone fa-light fa-2xl fa-circle-check me-2",
                    message = $"Verbindung erfolgreich. Eine Testmail wurde an {SmtpSettings.FromAddress} geschickt."
                };
            }

            await InvokeAsync(StateHasChanged);
        }

        // --- Zertifikat-Ausnahme fuer diesen Server ---

        private bool _showCertDialog;
        private CertificateInfo? _pendingCertificate;

        /// <summary>
        /// Nutzer hat das Zertifikat im Dialog geprueft und akzeptiert - der Fingerabdruck wird unter
        /// SmtpSettings.CertificateExceptions gemerkt und der Test direkt erneut gestartet.
        /// </summary>
        private async Task AcceptCertificateAndRetry(CertificateInfo cert)
        {
            if (!SmtpSettings.CertificateExceptions.Any(c => string.Equals(c.Thumbprint, cert.Thumbprint, StringComparison.OrdinalIgnoreCase)))
            {
                SmtpSettings.CertificateExceptions.Add(new ServerCertificateException
                {
                    Thumbprint = cert.Thumbprint,
                    Subject = cert.Subject,
                    Issuer = cert.Issuer,
                    NotBefore = cert.NotBefore,
                    NotAfter = cert.NotAfter,
                    Host = cert.Host,
                    AddedAtUtc = DateTime.UtcNow
                });
            }
            _pendingCertificate = null;
            await TestSmtp();
        }

        private void CancelCertificateDialog()
        {
            _pendingCertificate = null;
        }

        private void ResetCertificateExceptions()
        {
            SmtpSettings.CertificateExceptions.Clear();
            StateHasChanged();
        }

        private string? TipDescription { get; set; }
        private string? TipTitle { get; set; }

        public void OnTooltipRender(TooltipEventArgs args)
        {
            // Only targets listed in _tooltipList get a tooltip; any other control cancels it.
            var tip = _tooltipList.FirstOrDefault(c => c.ID == args.Target.ID);
            if (tip == null)
            {
                args.Cancel = true;
            }
            else
            {
                TipDescription = tip.Description;
                TipTitle = tip.Name;
            }
        }

        private readonly List<TooltipModel> _tooltipList = new List<TooltipModel>
        {
            new TooltipModel { ID = "fromaddress", Name = "Absenderadresse", Description = "Die E-Mail-Adresse, mit der die Benachrichtigungen verschickt werden. An diese Adresse geht auch die Testmail." },
            new TooltipModel { ID = "smtphost", Name = "SMTP-Host", Description = "Geben Sie hier die Server-Adresse des Postausgangsservers (SMTP) ein." },
            new TooltipModel { ID = "smtpport", Name = "Port", Description = "Die Portnummer des SMTP-Servers passend zur gewählten Verschlüsselung. Sie wird beim Wechsel der Verschlüsselung voreingestellt (465 = SSL/TLS, 587 = STARTTLS, 25 = ohne Verschlüsselung) und kann danach geändert werden." },
            new TooltipModel { ID = "smtptlsmode", Name = "Verschlüsselung", Description = "Legt fest, wie die Verbindung zum Mailserver verschlüsselt wird. Eine unverschlüsselte Verbindung sollte nur bei einem Mailserver im eigenen Netz verwendet werden." },
            new TooltipModel { ID = "useimaplogin", Name = "Zugangsdaten des IMAP-Kontos verwenden", Description = "Wenn aktiviert, meldet sich ObbeVia am SMTP-Server mit denselben Zugangsdaten an wie am IMAP-Server." },
            new TooltipModel { ID = "smtpusername", Name = "Benutzername", Description = "Der Benutzername für die Anmeldung am SMTP-Server. In den meisten Fällen ist dies die E-Mail-Adresse." },
            new TooltipModel { ID = "smtppassword", Name = "Passwort", Description = "Das Passwort für die Anmeldung am SMTP-Server." },
            new TooltipModel { ID = "testsmtp", Name = "Verbindung testen", Description = "Meldet sich mit den eingegebenen Daten am SMTP-Server an und verschickt eine Testmail an die Absenderadresse." }
        };
    }
}
