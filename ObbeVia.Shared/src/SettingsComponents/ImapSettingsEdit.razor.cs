/*
 * Blazor form section that edits an IMAP account's settings, bound to a model and EditContext
 * supplied by the parent. On init it seeds the folder list with the stored sent and archive
 * folders so the dropdowns can show them before any server call. After rendering it focuses the
 * username box once and notifies the parent after the first render. GetImapFolders validates host,
 * username and password, shows a progress status, loads the folder list through the proxy and
 * preselects the sent and archive folders. OnTooltipRender fills the tooltip title and text from a
 * fixed list keyed by the target element's ID.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using ObbeVia.BO;
using ObbeVia.Interfaces;

namespace ObbeVia.Shared.SettingsComponents
{
    public partial class ImapSettingsEdit : ComponentBase
    {
        //Instantiate Models for Validation
        [Parameter] public ObbeVia.BO.ImapSettings ImapSettings { get; set; } = new ObbeVia.BO.ImapSettings();
        /// <summary>
        /// Required: GetImapFolders dereferences it. Validation messages are looked up by
        /// FieldIdentifier on ImapSettings, so they only match if this context tracks that same
        /// model instance.
        /// </summary>
        [Parameter] public EditContext EditContext { get; set; }

        /// <summary>
        /// Invoked once, after the first render, from OnAfterRenderAsync.
        /// </summary>
        [Parameter] public EventCallback OnFirstRenderCompleted { get; set; }

        [Inject]
        private IObbeViaProxy Proxy { get; set; }
        /// <summary>
        /// Null until something assigns it, so OnAfterRenderAsync checks it before focusing.
        /// </summary>
        public SfTextBox txtUsername { get; set; }

        /// <summary>
        /// Stays true across renders until txtUsername is available, then turns false so focus
        /// happens only once.
        /// </summary>
        private bool _focusPending = true;

        /// <summary>
        /// Drives the status line under the fetch button; it starts with no icon and no message.
        /// </summary>
        private ImapResult imapResult = new ImapResult() { color = "black", iconClass = "", message = "" };
        /// <summary>
        /// Options for the sent and archive folder selectors; Id and Name both hold the folder
        /// name.
        /// </summary>
        List<ImapFolders> folders = new List<ImapFolders>();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Null or empty stored values are skipped; if both folders hold the same name, it
            // appears twice.
            if (!string.IsNullOrEmpty(ImapSettings.SentFolder))
            {
                folders.Add(new ImapFolders { Id = ImapSettings.SentFolder, Name = ImapSettings.SentFolder });
            }
            if (!string.IsNullOrEmpty(ImapSettings.ArchiveFolder))
            {
                folders.Add(new ImapFolders { Id = ImapSettings.ArchiveFolder, Name = ImapSettings.ArchiveFolder });
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (_focusPending && txtUsername != null)
            {
                _focusPending = false; // flag zurücksetzen
                await txtUsername.FocusAsync();
            }

            if (firstRender)
            {
                await OnFirstRenderCompleted.InvokeAsync();
            }
        }
        public void ChangeSSL(ChangeEventArgs<bool> args)
        {
            if (args.Checked)
            {
                ImapSettings.Port = 993;
            }
            else
            {
                ImapSettings.Port = 143;
            }
        }

        private async Task GetImapFolders()
        {
            //validate
            FieldIdentifier hostIdentifier = new FieldIdentifier(ImapSettings, "Host");
            // Raising change notifications runs any validator attached to the EditContext, so
            // messages are current and shown even for fields the user has not touched.
            EditContext.NotifyFieldChanged(hostIdentifier);
            FieldIdentifier usernameIdentifier = new FieldIdentifier(ImapSettings, "Username");
            EditContext.NotifyFieldChanged(usernameIdentifier);
            FieldIdentifier passwordIdentifier = new FieldIdentifier(ImapSettings, "Password");
            EditContext.NotifyFieldChanged(passwordIdentifier);
            var hostMessages = EditContext.GetValidationMessages(hostIdentifier);
            var usernameMessages = EditContext.GetValidationMessages(usernameIdentifier);
            var passwordMessages = EditContext.GetValidationMessages(passwordIdentifier);

            // Any message on any of the three fields aborts before the server call and leaves the
            // status unchanged.
            if (hostMessages.Any() || usernameMessages.Any() || passwordMessages.Any())
            {
                return;
            }

            //acquire imap account folders
            imapResult = new ImapResult { isRunning = true, color = "black", iconClass = "fa-sharp-duotone fa-light fa-2xl hourglass-half me-2", message = "Bitte warten..." };
            if (ImapSettings.SentFolder == null) ImapSettings.SentFolder = string.Empty;
            if (ImapSettings.ArchiveFolder == null) ImapSettings.ArchiveFolder = string.Empty;
            StateHasChanged();
            await InvokeAsync(StateHasChanged);
            //Allow browser to render before starting the long-running work
            await Task.Delay(50);

            List<ImapFolders> result = await Proxy.GetImapFolders(ImapSettings, "");
            // An empty list counts as a login failure; the folder list and the current folder
            // values are kept.
            if (result.Count == 0)
            {
                imapResult = new ImapResult { isRunning = false, color = "red", iconClass = "fa-sharp-duotone fa-light fa-2xl fa-circle-xmark me-2", message = "Fehler bei der Server-Anmeldung. Bitte überprüfen Sie die Einstellungen." };
            }
            else
            {
                //filter out INBOX
                result = result.Where(folder => !string.Equals(folder.Name, "INBOX", StringComparison.OrdinalIgnoreCase)).ToList();

                // At this point INBOX, compared case-insensitively, has been removed from the
                // result.
                imapResult = new ImapResult { isRunning = false, color = "green", iconClass = "fa-sharp-duotone fa-light fa-2xl fa-circle-check me-2", message = "Verbindung erfolgreich. Bitte wählen Sie die nachfolgenden Ordner:" };
                // The placeholder entry heads the list, and its empty specialUse keeps it out of
                // both special-use matches.
                folders = new List<ImapFolders>
                {
                    new ImapFolders { Id = "leer", Name = "-- nicht verschieben --", specialUse = "" }
                }.Concat(result).ToList();

                // If any folder carries special-use data, only the flags decide. A missing flag
                // gives an empty string with no fallback to names, e.g. only "Archive" flagged
                // leaves SentFolder "".
                if (folders.Any(folder => !string.IsNullOrEmpty(folder.specialUse)))
                {
                    ImapSettings.SentFolder = folders.FirstOrDefault(folder => folder.specialUse == "Sent")?.Name ?? string.Empty;
                    ImapSettings.ArchiveFolder = folders.FirstOrDefault(folder => folder.specialUse == "Archive")?.Name ?? string.Empty;
                }
                else
                {
                    // Name fallback: the name is lowercased and "inbox\" is stripped, so
                    // "INBOX\Sent Items" becomes "sent items" and matches. The first match in
                    // server order wins, and its Name is stored.
                    ImapSettings.SentFolder = folders.FirstOrDefault(folder => (folder.Name.ToLower().Replace("inbox\\", "").StartsWith("gesendet")) || (folder.Name.ToLower().Replace("inbox\\", "").StartsWith("sent")))?.Name ?? string.Empty;
                    ImapSettings.ArchiveFolder = folders.FirstOrDefault(folder => folder.Name.ToLower().Replace("inbox\\", "").StartsWith("archiv"))?.Name ?? string.Empty;
                }
            }

            var sentFolderIdentifier = new FieldIdentifier(ImapSettings, nameof(ImapSettings.SentFolder));
            var archiveFolderIdentifier = new FieldIdentifier(ImapSettings, nameof(ImapSettings.ArchiveFolder));

            // Runs on both the success and the failure path, so the folder fields are revalidated
            // against their new values.
            EditContext.NotifyFieldChanged(sentFolderIdentifier);
            EditContext.NotifyFieldChanged(archiveFolderIdentifier);
            await InvokeAsync(StateHasChanged);
        }


        private string TipDescription { get; set; }
        private string TipTitle { get; set; }
        /// <summary>
        /// A target ID not in _tooltipList cancels the tooltip. Otherwise TipTitle and
        /// TipDescription are set for the tooltip template to show.
        /// </summary>
        public async void OnTooltipRender(Syncfusion.Blazor.Popups.TooltipEventArgs args)
        {
            var getInfo = _tooltipList.FirstOrDefault(c => c.ID == args.Target.ID, null);
            if (getInfo == null)
                args.Cancel = true;
            else
            {
                TipDescription = getInfo.Description;
                TipTitle = getInfo.Name;
            }
        }

        // Helper class for imap check result
        internal class ImapResult
        {
            /// <summary>
            /// True only while the proxy call is pending.
            /// </summary>
            public bool isRunning { get; set; }
            public string color { get; set; }
            public string iconClass { get; set; }
            public string message { get; set; }
        }

        /// <summary>
        /// Each ID is compared with args.Target.ID in OnTooltipRender, so it must equal the ID of
        /// the element the tooltip targets.
        /// </summary>
        private List<TooltipModel> _tooltipList = new List<TooltipModel>
        {
            new TooltipModel { ID = "username", Name = "Benutzername", Description = "Geben Sie hier den Benutzernamen für die Anmeldung am IMAP-Server an. In den meisten Fällen ist dies die E-Mail-Adresse." },
            new TooltipModel { ID = "password", Name = "Passwort", Description = "Geben Sie hier das Passwort für die Anmeldung am IMAP-Server an." },
            new TooltipModel { ID = "host", Name = "Hostname", Description = "Geben Sie hier die Server-Adresse Ihre E-Mail-Servers ein." },
            new TooltipModel { ID = "port", Name = "Port", Description = "Geben Sie hier die Portnummer Ihres E-Mail-Servers ein, der zur verwendeten SSL-Einstellung passt. In den meisten Fällen stimmt die Voreinstellung." },
            new TooltipModel { ID = "usessl", Name = "SSL verwenden", Description = "Aktivieren Sie diese Option, wenn Ihr E-Mail-Server eine SSL-Verbindung erfordert. In den meisten Fällen ist dies der Fall und sollte wenn möglich immer verwendet werden." },
            new TooltipModel { ID = "getimapfolders", Name = "IMAP-Ordner abrufen", Description = "Hier können Sie die Ordnerstruktur Ihres IMAP-Servers abrufen. Sofern der Server Informationen zu den Standardordnern SENT und ARCHIVE sendet, werden diese automatisch vorausgewählt. Nach Abruf der Ordnerstruktur können sie nachfolgend den Gesendet- sowie Archiv-Ordner auswählen." },
            new TooltipModel { ID = "sentfolder", Name = "Gesendet-Ordner", Description = "Der Ordner, in dem die von ObbeVia verschickten eMails gespeichert werden sollen. Wenn Sie -- nicht verschieben -- auswählen, speichert ObbeVia die gesendeten Mails nicht ab. Sofern Ihr Server die gesendeten Mails automatisch im Gesendet-Ordner ablegt, sollten Sie  dies hier deaktivieren, damit die Mails nicht doppelt gespeichert werden."},
            new TooltipModel { ID = "archivefolder", Name = "Archiv-Ordner", Description = "Der Ordner, in den DorrotraMail die verarbeiteten Mail-Rückläufer verschieben soll. Wenn Sie -- nicht verschieben -- auswählen, bleiben verarbeitete Rückläufer-Mails im Posteingang als gelesene Mails liegen. Wir empfehlen das Verschieben in einen Archiv-Ordner, damit der Posteingang übersichtlich bleibt." }
        };
    }
}
