/*
 * Code-behind for a Blazor form that edits IMAP settings and tests them against the server. On
 * init it rewrites the username for OAuth accounts and seeds the folder list with the saved sent
 * and archive folders. After rendering, it focuses the username box once. GetImapFolders validates
 * the inputs through the shared EditContext, asks the proxy for the server's folders and turns the
 * answer into one of four states: certificate prompt, OAuth prompt, error, or success with a
 * guessed folder choice. Accepting a certificate or finishing OAuth sign-in updates ImapSettings
 * and calls GetImapFolders again, so every retry goes through the same validation and guessing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.Interfaces;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;

namespace ObbeVia.Shared.SettingsComponents.Healthy
{
    public partial class ImapSettingsEdit : ComponentBase
    {
        /// <summary>
        /// The settings object being edited. Every method here changes it in place and builds
        /// FieldIdentifiers on it. If no value is passed, it defaults to a new instance for
        /// ProgramModule.Healthy.
        /// </summary>
        [Parameter]
        public ImapSettings ImapSettings { get; set; } = new ImapSettings(ProgramModule.Healthy);
        [Parameter]
        public ProgramModule ImportType { get; set; }
        /// <summary>
        /// Used to re-run and read validation for single fields of ImapSettings. GetImapFolders,
        /// ApplyOAuthAndRetry and SignOutOAuth dereference it, so it must be set before they run.
        /// </summary>
        [Parameter]
        public EditContext EditContext { get; set; }
        /// <summary>
        /// Invoked only on the first render.
        /// </summary>
        [Parameter]
        public EventCallback OnFirstRenderCompleted { get; set; }
        [Inject] private IObbeViaProxy Proxy { get; set; }

        /// <summary>
        /// Stays true until focus has actually been requested. The text box reference can still be
        /// null on early renders, so the flag cannot simply follow firstRender.
        /// </summary>
        private bool _focusPending = true;
        public SfTextBox txtUsername { get; set; }

        /// <summary>
        /// Status shown for the connection test. It starts neutral with no icon or message, and
        /// each later state change replaces the whole object rather than editing it.
        /// </summary>
        ImapResult imapResult = new ImapResult
        {
            color = "black",
            iconClass = "",
            message = "",
        };
        /// <summary>
        /// Choices for the sent and archive folders. Before any server query it holds only the
        /// saved names; a successful query replaces the whole list.
        /// </summary>
        List<ImapFolders> folders = new List<ImapFolders>();

        /// <summary>
        /// Pairs each TLS mode with its label; picking an entry calls OnTlsModeChange, which
        /// presets the port.
        /// </summary>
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

        /// <summary>
        /// isRunning is true only while GetImapFolders is waiting for the proxy.
        /// </summary>
        internal class ImapResult
        {
            public bool isRunning { get; set; }
            public string color { get; set; }
            public string iconClass { get; set; }
            public string message { get; set; }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Bei OAuth den gespeicherten Benutzernamen auf das tatsaechlich anmeldbare Konto setzen.
            NormalizeOAuthUserName();
            // A saved folder becomes an entry whose Id and Name are both the stored name, so the
            // current choice can be shown without contacting the server. An empty value adds
            // nothing.
            if (!String.IsNullOrEmpty(ImapSettings.SentFolder))
            {
                folders.Add
                    (new ImapFolders
                    {
                        Id = ImapSettings.SentFolder,
                        Name = ImapSettings.SentFolder
                    });
            }
            if (!String.IsNullOrEmpty(ImapSettings.ArchiveFolder))
            {
                folders.Add
                    (new ImapFolders
                    {
                        Id = ImapSettings.ArchiveFolder,
                        Name = ImapSettings.ArchiveFolder
                    });
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // This check runs on every render, so focus is set on the first render where the text
            // box reference exists, even if that is not the first one.
            if (_focusPending && txtUsername != null)
            {
                _focusPending = false;
                await txtUsername.FocusAsync();
            }

            // The parent's callback runs after the focus attempt, and only once.
            if (firstRender)
                await OnFirstRenderCompleted.InvokeAsync();
        }

        /// <summary>
        /// Setzt den OAuth-Benutzernamen - sofern vorhanden - auf das effektive Anmeldekonto.
        /// </summary>
        private void NormalizeOAuthUserName ()
        {
            // Only the OAuth2Microsoft mode is touched; in password mode the username stays as the
            // user entered it.
            if (ImapSettings.AuthMode != MailAuthMode.OAuth2Microsoft)
                return;
            string resolved = ImapSettings.EffectiveLoginName();
            // A blank resolved name leaves the stored username in place, so it is never wiped.
            if (!string.IsNullOrWhiteSpace(resolved))
                ImapSettings.Username = resolved;
        }

        public void OnTlsModeChange(ChangeEventArgs<MailTlsMode, TlsModeItem> args)
        {
            // Implicit TLS gives 993; None and StartTls both give 143. Any port typed earlier is
            // overwritten on every mode change.
            ImapSettings.Port = args.Value == MailTlsMode.Implicit ? 993 : 143;
        }

        private async Task GetImapFolders()
        {
            FieldIdentifier fieldIdentifier;

            // Notifying a change makes an attached validator re-check just this field, so the
            // messages read right after it are current.
            fieldIdentifier = new FieldIdentifier(ImapSettings, nameof(ImapSettings.Host));
            EditContext.NotifyFieldChanged(fieldIdentifier);
            bool hostInvalid = EditContext.GetValidationMessages(fieldIdentifier).Any();

            fieldIdentifier = new FieldIdentifier(ImapSettings, nameof(ImapSettings.Username));
            EditContext.NotifyFieldChanged(fieldIdentifier);
            bool usernameInvalid = EditContext.GetValidationMessages(fieldIdentifier).Any();

            //validate all fields individually - unfortunately no better way because
            //individual validation will always return false after the first run

            if (hostInvalid || usernameInvalid)
            {
                return;
            }

            // Bei OAuth oder einem erkennbaren Microsoft-Postfach reicht bzw. entfaellt die Passwortpruefung
            bool microsoftByHost = string.IsNullOrEmpty(ImapSettings.Password)
                && MailSettingsExtensions.LooksLikeMicrosoftMailbox(ImapSettings.Host, ImapSettings.Username);
            // In any mode other than Password, the password is never validated here.
            if (ImapSettings.AuthMode == MailAuthMode.Password && !microsoftByHost)
            {
                fieldIdentifier = new FieldIdentifier(ImapSettings, nameof(ImapSettings.Password));
                EditContext.NotifyFieldChanged(fieldIdentifier);
                bool passwordInvalid = EditContext.GetValidationMessages(fieldIdentifier).Any();
                if (passwordInvalid)
                {
                    return;
                }
            }

            // The waiting state is set before the proxy call so the user sees progress.
            imapResult = new ImapResult
            {
                isRunning = true,
                color = "black",
                iconClass = "fa-sharp-duotone fa-light fa-2xl hourglass-half me-2",
                message = "Bitte warten..."
            };

            // Null folder names are turned into empty strings before the settings are sent to the
            // proxy.
            ImapSettings.SentFolder ??= string.Empty;
            ImapSettings.ArchiveFolder ??= string.Empty;

            // The render calls and the short delay give the renderer a chance to show the waiting
            // state before the proxy call.
            StateHasChanged();
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);

            // The whole settings object goes to the proxy, including certificate exceptions and
            // OAuth fields, so earlier acceptances and sign-ins take effect in this test.
            var result = await Proxy.GetImapFolders(ImapSettings, "");

            // The branches are checked in order: certificate first, then OAuth, then failure. A
            // certificate error that comes with no certificate data falls through to the later
            // checks.
            var listfolders = result.Folders;
            // Serverzertifikat nicht vertrauenswuerdig: Nutzer kann es im Dialog pruefen und bewusst akzeptieren.
            if (result.IsCertificateError && result.Certificate != null)
            {
                // The certificate is kept for the dialog; AcceptCertificateAndRetry later stores
                // its thumbprint and clears this field.
                _pendingCertificate = result.Certificate;
                _showCertDialog = true;
                imapResult = new ImapResult
                {
                    isRunning = false,
                    color = "orange",
                    iconClass = "fa-sharp-duotone fa-light fa-2xl fa-shield-exclamation me-2",
                    message = "Das Server-Zertifikat konnte nicht überprüft werden."
                };
            }
            // OAuth-Konto noch nicht angemeldet oder Token abgelaufen/widerrufen: im Dialog am
            // Microsoft-Konto anmelden; nach Erfolg wird die Verbindung automatisch erneut getestet.
            else if (result.OAuthRequired || result.OAuthReauthRequired)
            {
                // The server's hint is stored for the dialog and also shown as the status message.
                _oauthHint = result.OAuthHint;
                _showOAuthDialog = true;
                imapResult = new ImapResult
                {
                    isRunning = false,
                    color = "orange",
                    iconClass = "fa-sharp-duotone fa-light fa-2xl fa-shield-halved me-2",
                    message = result.OAuthHint
                };
            }
            else if (!result.Success || listfolders.Count == 0)
            {
                // A successful reply with no folders is reported as a login error, just like an
                // outright failure. In both cases the folder list stays as it was.
                string resultmessage = String.IsNullOrEmpty(result.ErrorMessage)
                    ? "Fehler bei der Server-Anmeldung. Bitte überprüfen Sie die Einstellungen."
                    : $"Fehler bei der Server-Anmeldung: {result.ErrorMessage}";
                imapResult = new ImapResult
                {
                    isRunning = false,
                    color = "red",
                    iconClass = "fa-sharp-duotone fa-light fa-2xl fa-circle-xmark me-2",
                    message = resultmessage
                };
            }
            else
            {
                // INBOX is removed, ignoring case, so it cannot be picked as a sent or archive
                // folder.
                listfolders = listfolders.Where(folder => !string.Equals(folder.Name, "INBOX", StringComparison.OrdinalIgnoreCase)).ToList();

                // The success branch rebuilds the folder list with a placeholder first, whose Id
                // is "leer", followed by the server folders. It then overwrites both saved folder
                // choices.
                imapResult = new ImapResult
                {
                    isRunning = false,
                    color = "green",
                    iconClass = "fa-sharp-duotone fa-light fa-2xl fa-circle-check me-2",
                    message = "Verbindung erfolgreich. Bitte wählen Sie die nachfolgenden Ordner:"
                };
                //add a "-- nicht verschieben --" option to folders
                folders =
                [
                    new ImapFolders { Id = "leer", Name = "-- nicht verschieben --", specialUse = "" },
                    .. listfolders
                ];
                //try to guess default sent and archive folder
                if (folders.Any(folder => !String.IsNullOrEmpty(folder.specialUse)))
                {
                    // The placeholder's specialUse is empty, so it never counts here. If the
                    // server marks some folder but none as Sent or Archive, that choice becomes
                    // empty.
                    ImapSettings.SentFolder = folders.FirstOrDefault(folder => folder.specialUse == "Sent")?.Name ?? string.Empty;
                    ImapSettings.ArchiveFolder = folders.FirstOrDefault(folder => folder.specialUse == "Archive")?.Name ?? string.Empty;
                }
                else
                {
                    // Example: "INBOX\Sent Items" is lowercased, its "inbox\" is removed, and
                    // "sent items" starts with "sent", so it matches. The first match in list
                    // order wins, and no match gives an empty string.
                    ImapSettings.SentFolder = folders.FirstOrDefault(folder => folder.Name.ToLower().Replace("inbox\\", "").StartsWith("gesendet") || folder.Name.ToLower().Replace("inbox\\", "").StartsWith("sent"))?.Name ?? string.Empty;
                    ImapSettings.ArchiveFolder = folders.FirstOrDefault(folder => folder.Name.ToLower().Replace("inbox\\", "").StartsWith("archiv"))?.Name ?? string.Empty;
                }
            }

            // The folder fields are notified so their validation reflects the values just guessed
            // or kept.
            fieldIdentifier = new FieldIdentifier(ImapSettings, nameof(ImapSettings.SentFolder));
            EditContext.NotifyFieldChanged(fieldIdentifier);
            fieldIdentifier = new FieldIdentifier(ImapSettings, nameof(ImapSettings.ArchiveFolder));
            EditContext.NotifyFieldChanged(fieldIdentifier);
            // A final render makes sure the result is shown, also when this method is called from
            // the retry handlers.
            await InvokeAsync(StateHasChanged);
        }

        // --- Zertifikat-Ausnahme fuer diesen Server ---

        private bool _showCertDialog;
        /// <summary>
        /// Set when a test fails because of the server certificate; it holds that certificate until
        /// the user accepts or cancels.
        /// </summary>
        private CertificateInfo? _pendingCertificate;

        /// <summary>
        /// Nutzer hat das Zertifikat im Dialog geprueft und akzeptiert - der Fingerabdruck wird unter
        /// ImapSettings.CertificateExceptions gemerkt und der Verbindungstest direkt erneut gestartet.
        /// </summary>
        private async Task AcceptCertificateAndRetry (CertificateInfo cert)
        {
            // Anhaengen statt neu bauen - bereits gespeicherte Thumbprints werden nicht dupliziert.
            var alreadyAccepted = ImapSettings.CertificateExceptions
                .FirstOrDefault(c => string.Equals(c.Thumbprint, cert.Thumbprint, StringComparison.OrdinalIgnoreCase));
            // Thumbprints are compared ignoring case, so accepting the same certificate twice
            // leaves a single entry.
            if (alreadyAccepted == null)
            {
                // Besides the thumbprint, the entry records the certificate's subject, issuer,
                // validity, host and the time it was accepted in UTC.
                ImapSettings.CertificateExceptions.Add(new ServerCertificateException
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
            // The pending certificate is cleared before the retry, so a repeated certificate error
            // sets it afresh from the new result.
            _pendingCertificate = null;
            await GetImapFolders();
        }

        private void CancelCertificateDialog ()
        {
            // Only the pending certificate is dropped; the settings are left unchanged.
            _pendingCertificate = null;
        }

        // --- OAuth fuer IMAP (Microsoft-Konto) ---
        private bool _showOAuthDialog;
        /// <summary>
        /// Text from the server explaining why an OAuth sign-in is needed. It is empty when the
        /// user opens the dialog by hand.
        /// </summary>
        private string _oauthHint = "";

        /// <summary>
        /// Oeffnet den OAuth-Dialog nach einem Klick des Nutzers.
        /// </summary>
        private void StartOAuth()
        {
            // The hint is cleared so a manual start does not show text from an earlier failed
            // test.
            _oauthHint = "";
            _showOAuthDialog = true;
        }

        private async Task ApplyOAuthAndRetry(OAuthDeviceCodeStatus status)
        {
            // Any state other than Succeeded, or a missing account id, leaves the settings
            // unchanged and skips the retry.
            if (status.State != OAuthDeviceCodeState.Succeeded || string.IsNullOrEmpty(status.HomeAccountId))
                return;

            // Switching to OAuth2Microsoft means the retried test skips password validation.
            ImapSettings.AuthMode = MailAuthMode.OAuth2Microsoft;
            ImapSettings.OAuthHomeAccountId = status.HomeAccountId;
            ImapSettings.OAuthAccountName = status.AccountName;
            ImapSettings.Password = string.Empty; // OAuth ersetzt das Passwort
            // Den OAuth-Benutzernamen auf das angemeldete Microsoft-Konto setzen.
            if (!string.IsNullOrWhiteSpace(status.AccountName))
                ImapSettings.Username = status.AccountName;
            _oauthHint = "";

            // These fields are notified so validation messages tied to them are re-evaluated after
            // the switch.
            EditContext.NotifyFieldChanged(new FieldIdentifier(ImapSettings, nameof(ImapSettings.Password)));
            EditContext.NotifyFieldChanged(new FieldIdentifier(ImapSettings, nameof(ImapSettings.Username)));
            EditContext.NotifyFieldChanged(new FieldIdentifier(ImapSettings, nameof(ImapSettings.OAuthHomeAccountId)));

            // Erfolg: Verbindung erneut testen, diesmal mit gueltigem OAuth-Token.
            await GetImapFolders();
        }

        private void CancelOAuthDialog()
        {
            _oauthHint = "";
        }

        private async Task SignOutOAuth()
        {
            // The proxy sign-out is only called when an account id is stored. The local reset
            // below runs in either case.
            if (!string.IsNullOrEmpty(ImapSettings.OAuthHomeAccountId))
                await Proxy.SignOutMailOAuthAsync(ImapSettings.OAuthHomeAccountId, ""); // best-effort

            // The username is kept; only the mode and the OAuth account data are cleared.
            ImapSettings.AuthMode = MailAuthMode.Password;
            ImapSettings.OAuthHomeAccountId = string.Empty;
            ImapSettings.OAuthAccountName = string.Empty;
            // The status goes back to the same neutral state as the field's initial value.
            imapResult = new ImapResult
            {
                color = "black",
                iconClass = "",
                message = ""
            };
            // The password field is re-validated now that password mode applies again.
            EditContext.NotifyFieldChanged(new FieldIdentifier(ImapSettings, nameof(ImapSettings.Password)));
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Entfernt alle bisher fuer diesen Server akzeptierten TLS-Zertifikatsausnahmen -
        /// der Nutzer setzt damit bewusst die Strenge gegen die normale Vertrauensliste wieder zurueck,
        /// z.B. wenn ein neu ausgestelltes Serverzertifikat nicht mehr zum alten Fingerabdruck passt.
        /// </summary>
        private void ResetCertificateExceptions ()
        {
            // Every exception is removed, not only those for the current host. The next test will
            // report a certificate error again if the certificate is not trusted.
            ImapSettings.CertificateExceptions.Clear();
            StateHasChanged();
        }

        private string TipDescription { get; set; }
        private string TipTitle { get; set; }
        public void OnTooltipRender(TooltipEventArgs args)
        {
            // A tooltip is matched to its entry by comparing the target element's ID exactly, so
            // matching is case-sensitive.
            var tip = _tooltipList.FirstOrDefault(c => c.ID == args.Target.ID, null);
            if (tip == null)
            {
                // Targets with no entry get no tooltip.
                args.Cancel = true;
            }
            else
            {
                // The title and text are stored in properties for the tooltip content to read
                // during this render.
                TipDescription = tip.Description;
                TipTitle = tip.Name;
            }
        }

        /// <summary>
        /// The IDs here must equal the element IDs used as tooltip targets; an ID with no entry
        /// cancels the tooltip.
        /// </summary>
        private List<TooltipModel> _tooltipList = new List<TooltipModel>
        {
            new TooltipModel { ID = "username", Name = "Benutzername", Description = "Geben Sie hier den Benutzernamen für die Anmeldung am IMAP-Server an. In den meisten Fällen ist dies die E-Mail-Adresse." },
            new TooltipModel { ID = "password", Name = "Passwort", Description = "Geben Sie hier das Passwort für die Anmeldung am IMAP-Server an." },
            new TooltipModel { ID = "host", Name = "Hostname", Description = "Geben Sie hier die Server-Adresse Ihre E-Mail-Servers ein." },
            new TooltipModel { ID = "port", Name = "Port", Description = "Geben Sie hier die Portnummer Ihres E-Mail-Servers ein, die zur gewählten Verschlüsselung passt. Der Port wird beim Wechsel der Verschlüsselung automatisch passend voreingestellt (993 = SSL/TLS, 143 = STARTTLS oder ohne Verschlüsselung) und kann danach geändert werden." },
            new TooltipModel { ID = "tlsmode", Name = "Verschlüsselung", Description = "Legt fest, wie die Verbindung zum Mailserver verschlüsselt wird. \"SSL/TLS (implizit)\" verschlüsselt bereits ab dem Verbindungsaufbau (meist Port 993). \"STARTTLS\" baut die Verbindung zunächst unverschlüsselt auf und stuft sie dann hoch (meist Port 143). Eine unverschlüsselte Verbindung sollte nur bei einem Mailserver im eigenen Netz verwendet werden." },
            new TooltipModel { ID = "checkonstart", Name = "Rückläufer-Mails automatisch prüfen", Description = "Wenn aktiviert, ruft ObbeVia die Rückläufer-Mails automatisch vom IMAP-Server ab: beim Programmstart sowie nach einem Mailversand und noch einmal 2 Minuten später. Deaktivieren Sie diese Option, wenn der Abruf ausschließlich manuell erfolgen soll." },
            new TooltipModel { ID = "getimapfolders", Name = "IMAP-Ordner abrufen", Description = "Hier können Sie die Ordnerstruktur Ihres IMAP-Servers abrufen. Sofern der Server Informationen zu den Standardordnern SENT und ARCHIVE sendet, werden diese automatisch vorausgewählt. Nach Abruf der Ordnerstruktur können sie nachfolgend den Gesendet- sowie Archiv-Ordner auswählen." },
            new TooltipModel { ID = "sentfolder", Name = "Gesendet-Ordner", Description = "Der Ordner, in dem die von ObbeVia verschickten eMails gespeichert werden sollen. Wenn Sie -- nicht verschieben -- auswählen, speichert ObbeVia die gesendeten Mails nicht ab. Sofern Ihr Server die gesendeten Mails automatisch im Gesendet-Ordner ablegt, sollten Sie  dies hier deaktivieren, damit die Mails nicht doppelt gespeichert werden." },
            new TooltipModel { ID = "oauthreauth", Name = "Neu anmelden", Description = "Startet die Anmeldung am Microsoft-Konto erneut. Das ist nötig, wenn die gespeicherte Anmeldung abgelaufen oder widerrufen wurde oder wenn Sie ein anderes Postfach verwenden möchten." },
            new TooltipModel { ID = "oauthsignout", Name = "Auf Passwort umstellen", Description = "Entfernt die gespeicherte Anmeldung am Microsoft-Konto und stellt wieder auf die Anmeldung mit Benutzername und Passwort um. Für Outlook.de- und Microsoft-365-Postfächer funktioniert diese Anmeldung nicht mehr." },
            new TooltipModel { ID = "resetcerts", Name = "Zertifikat-Ausnahmen zurücksetzen", Description = "Entfernt alle für diesen Server hinterlegten Zertifikatsausnahmen. Beim nächsten Verbindungstest wird das Zertifikat wieder gegen die Standardvertrauensliste geprüft." },
            new TooltipModel { ID = "archivefolder", Name = "Archiv-Ordner", Description = "Der Ordner, in den DorrotraMail die verarbeiteten Mail-Rückläufer verschieben soll. Wenn Sie -- nicht verschieben -- auswählen, bleiben verarbeitete Rückläufer-Mails im Posteingang als gelesene Mails liegen. Wir empfehlen das Verschieben in einen Archiv-Ordner, damit der Posteingang übersichtlich bleibt." }
        };
    }
}
