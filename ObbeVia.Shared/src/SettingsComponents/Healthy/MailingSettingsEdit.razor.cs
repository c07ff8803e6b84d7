/*
 * Edits one MailingSettings object in a Blazor component whose markup is built by hand in
 * BuildRenderTree: sender fields, PDF options or a sending mode, subjects, and message bodies in a
 * modal Syncfusion rich-text editor. OnParametersSet chooses field lists, default templates and
 * tooltips by ImportType and screening system, then validates into a ValidationMessageStore on the
 * parent's EditContext. One editor serves two bodies: ShowEditor sets _editMultipleMailsBody and
 * EditorValue routes reads and writes to Body or MultipleMailsBody. Chips, password tokens and the
 * preview talk to the page through global JS functions and a DotNetObjectReference registered on
 * first render.
 */
using System.Text.RegularExpressions;
using FluentValidation.Results;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ObbeVia.Interfaces;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.RichTextEditor;
using Syncfusion.Blazor.SplitButtons;

namespace ObbeVia.Shared.SettingsComponents.Healthy
{
    /// <summary>
    /// Implements IAsyncDisposable so that DisposeAsync can detach the JS click handler for
    /// condition chips and release the DotNetObjectReference created on first render. Without it,
    /// the page script would keep a handle to a component that no longer exists.
    /// </summary>
    public class MailingSettingsEdit : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Declared nullable, but OnParametersSet, OnAfterRenderAsync and the render methods
        /// dereference it without checks. The parent must therefore set it before the first
        /// parameter pass, and it must stay set for as long as the component is shown.
        /// </summary>
        [Parameter] public MailingSettings? MailingSettings { get; set; }
        /// <summary>
        /// Selects nearly every branch in this class. Doctors gets the plain-text editor, the
        /// sending-mode drop-down, and the extra subject and body for single mails. Any other value
        /// gets the reply-to field and the PDF switches. Default templates are offered only for
        /// Healthy and Doctors.
        /// </summary>
        [Parameter] public ProgramModule ImportType { get; set; }
        /// <summary>
        /// Optional. When it is null, no ValidationMessageStore is created, and ValidatePdfPassword
        /// and ValidateMultipleMailsSubject return at once, so no placeholder errors are shown.
        /// </summary>
        [Parameter] public EditContext? EditContext { get; set; }
        /// <summary>
        /// Read for the screening system name, the practice mail address, and the per-module lists
        /// of mailing, document and SMTP settings. OnParametersSet and the property
        /// DefaultMultipleMailsSubject dereference DatabaseSettings without null checks.
        /// </summary>
        [Parameter] public Settings Settings { get; set; }
        /// <summary>
        /// Raised once, at the end of the first OnAfterRenderAsync, after the bodies have been
        /// reloaded and the chip click handler has been attached in JS.
        /// </summary>
        [Parameter] public EventCallback OnFirstRenderCompleted { get; set; }

        [Inject] public ObbeVia.Interfaces.IObbeViaProxy Proxy { get; set; }

        [Inject]
        public IJSRuntime JS { get; set; }
        [Inject]
        public SfDialogService DialogService { get; set; }
        [Inject] public ObbeVia.Interfaces.IOpenUrlService OpenUrlService { get; set; }

        /// <summary>
        /// Set by the component reference capture inside the editor dialog content. It stays null
        /// until that content has rendered. Inserting chips, saving and restoring the selection,
        /// reading XHTML for OK and for the preview all go through it.
        /// </summary>
        public SfRichTextEditor EditorRef { get; set; }

        /// <summary>
        /// Filled by OnTooltipRender just before the tooltip template renders, together with
        /// TipTitle, so one template can serve every target element.
        /// </summary>
        private string TipDescription { get; set; }
        private string TipTitle { get; set; }

        /// <summary>
        /// Drives the Visible attribute of the editor dialog. ShowEditor sets it to true, and OK
        /// and Cancel set it to false. The dialog's VisibleChanged callback also writes it when the
        /// dialog closes by itself.
        /// </summary>
        bool _editBody = false;
        /// <summary>
        /// Chooses which body the shared editor works on and which placeholder lists it offers. It
        /// is set only in ShowEditor, and the true argument comes only from the single-mails
        /// button, which is rendered only for Doctors.
        /// </summary>
        bool _editMultipleMailsBody = false;
        /// <summary>
        /// Shows the spinner overlay over the editor and disables the preview button.
        /// CreateMailPreviewAsync also uses it as a re-entry guard, so a second click while a
        /// preview is running does nothing.
        /// </summary>
        private bool _mailPreviewBusy = false;
        /// <summary>
        /// Tooltip entries keyed by the ID of the element that gets focus. For Doctors,
        /// OnParametersSet replaces the whole list, so entries such as attachpdf then get no
        /// tooltip, matching the controls that Doctors does not render.
        /// </summary>
        private List<TooltipModel> _tooltipList = new() {
            new TooltipModel {ID = "tofield", Name = "Empfängerfeld", Description = "Das Feld, das in der E-Mail der Teilnehmering hinterlegt ist. Die Auswahl der zur Verfügung stehenden Felder ist abhängig vom verwendeten Screening-System. Sobald ein explizites Kontaktfeld in den Exporten von MammaSoft und QuadeNo enthalten ist, wird dieses Feld ignoriert werden."},
            new TooltipModel {ID = "fromname", Name = "Absendername (optional)", Description = "Name, der als Absender der E-Mail angezeigt werden soll. Wir empfehlen den Namen der Screeningeinheit anzugeben."},
            new TooltipModel {ID = "replyto", Name = "Antwortadresse", Description = "Die E-Mail-Adresse, an die eine E-Mail geschickt wird, wenn die Patientin auf die Benachrichtigungsmail antwortet. Dies sollte die E-Mail-Adresse der Praxis sein, da die Absenderadresse der Benachrichtigungsmails normalerweise als unabhängiges Postfach nicht gelesen wird."},
            new TooltipModel {ID = "subject", Name = "Betreff", Description = "Betreff der von ObbeVia verschickten E-Mails. Auch hier können Platzhalter wie {Nachname} verwendet werden, die beim Versand ersetzt werden."},
            new TooltipModel {ID = "messageeditor", Name = "Nachrichtentext bearbeiten", Description = "Der Text der E-Mail, die an die Teilnehmerin verschickt wird. Dieser kann im Editor angepasst werden. Es können Platzhalter wie {Titel} oder {Nachname} verwendet werden, die beim Versand durch die entsprechenden Werte ersetzt werden. Die verfügbaren Platzhalten sind abhängig vom verwendeten Screening-System und können aus einen DropDown-Feld ausgewählt und in den Text eingefügt werden. Über den Eintrag \"Wenn-Dann-Sonst\" ganz unten im DropDown lässt sich zusätzlich eine Bedingung einfügen, die je nach Feldinhalt einen von zwei Texten einsetzt; der fertige Baustein kann durch Anklicken wieder bearbeitet werden."},
            new TooltipModel {ID = "attachpdf", Name = "PDF anhängen", Description = "Wenn diese Option aktiviert ist, wird die PDF-Datei der Untersuchung an die E-Mail angehängt. Diese PDF-Datei wird aus den Daten der MammaSoft- oder QuadeNo-Exporte generiert auf Basis der Seriendruck-Vorlage erzeugt, die Sie im letzten Schritt DOKUMENTE importieren können."},
            new TooltipModel {ID = "protectpdf", Name = "PDF schützen", Description = "Wenn diese Option aktiviert ist, wird die PDF-Datei mit einem Passwort geschützt. Das Passwort können Sie im nachfolgenden Feld frei aus den Patientenfeldern zusammenstellen."},
            new TooltipModel {ID = "pdfpassword", Name = "PDF-Passwort", Description = "Das Passwort, das zum Öffnen der an die Mail angehängten PDF-Datei benötigt wird. Über die Schaltfläche „Platzhalter“ können Sie es aus Patientenfeldern zusammensetzen und dabei auch nur Teile eines Feldes verwenden (z.B. die ersten 3 Zeichen des Nachnamens). Bei Datumsfeldern können Sie statt einzelner Zeichen gezielt Tag, Monat oder Jahr wählen oder das vollständige Datum in deutscher (tt.mm.jjjj) oder ISO-Schreibweise (jjjj-mm-tt) übernehmen. Feste Zeichen wie Trennzeichen können Sie direkt eintippen. Beispiel: {Nachname:erste3}-{Geburtsdatum:jahr}."},
            new TooltipModel {ID = "testmode", Name = "Testversand", Description = "Beim Testversand werden immer die ersten 10 Benachrichtigungen an die Praxis-E-Mail-Adresse verschickt und 5 weitere an die Adressen fehler1@bounce-test.example bis fehler5@bounce-test.example, die nicht existieren und Rückläufer produzieren. Damit kann die Funktion des ObbeVias getestet werden, ohne dass Mailadressen bei den Teilnehmerinnen hinterlegt sein müssen."}
        };
        /// <summary>
        /// Data source of the sending-mode drop-down. The field settings map Text to the label and
        /// ValueEnum to the bound MailSendingMode value, so these property names must match the
        /// strings given in BuildSettingsFields.
        /// </summary>
        private List<DropDownListModel> _sendingModeFields = new() {
            new DropDownListModel { Text = "Eine Mail pro Arzt und einer einzigen PDF mit allen Teilnehmerinnen", ValueEnum = MailSendingMode.SingleMailSinglePdf },
            new DropDownListModel { Text = "Eine Mail pro Arzt und je Teilnehmerin eine PDF", ValueEnum = MailSendingMode.SingleMailMultiplePdfs },
            new DropDownListModel { Text = "Pro Teilnehmerin eine Mail an den Arzt", ValueEnum = MailSendingMode.MultipleMails },
            new DropDownListModel { Text = "Eine Liste aller Teilnehmerinnen pro Arzt in einer PDF", ValueEnum = MailSendingMode.SingleMailListPdf },
        };
        /// <summary>
        /// Default bodies looked up by key in ShowEditor and OnDefaultTextClick. A missing key
        /// would throw there. For Doctors, OnParametersSet swaps in a dictionary keyed by the four
        /// sending modes. For the other screening system, it swaps in one with the same three keys
        /// but participant-prefixed placeholders.
        /// </summary>
        private Dictionary<string, string> _mailTemplates = new Dictionary<string, string>
        {
            { "noPDF" , "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{Titel}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{Nachname}</span></span>,</p><p>am&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{Untersuchungsdatum}</span></span>  wurde bei Ihnen eine\r\nScreening-Mammographie durchgeführt.<br>Wir freuen uns, Ihnen mitteilen zu können,\r\ndass bei Ihrer Mammographie keine Auffälligkeiten festgestellt wurden.<br>Die\r\nBegutachtung erfolgte durch zwei speziell qualifizierte Fachärzte.</p><p>Bitte zeigen Sie diesen Brief Ihrem Frauen- und Hausarzt.<br><br></p><p>Wir wünschen weiterhin beste Gesundheit.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" },
            { "PDFnoPwd" , "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{Titel}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{Nachname}</span></span>,</p><p>anbei erhalten Sie das Ergebnis Ihrer Untersuchung vom&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{Untersuchungsdatum}</span></span>.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" },
            { "PDFwithPwd" , "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{Titel}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{Nachname}</span></span>,</p><p>anbei erhalten Sie das Ergebnis Ihrer Untersuchung vom&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{Untersuchungsdatum}</span></span>.</p><p>Das Passwort zum Öffnen der PDF-Datei wurde Ihnen bei der Anmeldung in der Praxis mitgeteilt.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" },
        };
        /// <summary>
        /// Base placeholder list for the body and subject menus, the password placeholder menu, and
        /// the set of allowed fields when the PDF password is validated. OnParametersSet replaces
        /// it with doctor fields or participant-prefixed fields, depending on module and screening
        /// system.
        /// </summary>
        private List<DropDownMenuItem> _items = new List<DropDownMenuItem>()
        {
            new DropDownMenuItem { Text = "Titel" },
            new DropDownMenuItem { Text = "Vorname" },
            new DropDownMenuItem { Text = "Nachname" },
            new DropDownMenuItem { Text = "Namenszusatz" },
            new DropDownMenuItem { Text = "StrasseHausnummer" },
            new DropDownMenuItem { Text = "PLZ" },
            new DropDownMenuItem { Text = "Wohnort" },
            new DropDownMenuItem { Text = "Geburtsdatum" },
            new DropDownMenuItem { Text = "Untersuchungsdatum" },
            new DropDownMenuItem { Text = "MEName" },
        };
        /// <summary>
        /// Body menu for the main text: a copy of _items, then a separator, then the condition
        /// entry. It is rebuilt on every OnParametersSet, so it always follows the current _items.
        /// </summary>
        private List<DropDownMenuItem> _bodyItems = new List<DropDownMenuItem>();

        /// <summary>
        /// Menu text that OnMergeFieldSelect compares against to open the condition dialog instead
        /// of inserting a plain chip. Both body menus end with an item carrying exactly this text.
        /// </summary>
        private const string InsertConditionText = "Wenn-Dann-Sonst";
        /// <summary>
        /// Element IDs of the two multiline branch inputs in the condition dialog. They are passed
        /// to the JS caret helpers, and OnBranchPlaceholderSelect compares the ID to decide which
        /// branch text receives the returned value.
        /// </summary>
        private const string IfThenInputId = "ifthentext";
        private const string IfElseInputId = "ifelsetext";

        /// <summary>
        /// Placeholder lists for single mails. For Doctors they hold the doctor fields plus the
        /// participant fields; otherwise they stay empty. In that case _singleBodyItems holds only
        /// the separator and the condition entry.
        /// </summary>
        private List<DropDownMenuItem> _singleSubjectItems = new List<DropDownMenuItem>();
        private List<DropDownMenuItem> _singleBodyItems = new List<DropDownMenuItem>();
        /// <summary>
        /// Copies of the current field list used by the Dann and Sonst placeholder buttons.
        /// ApplyEditorFieldLists refills them whenever the edited body changes.
        /// </summary>
        private List<DropDownMenuItem> _thenItems = new List<DropDownMenuItem>();
        private List<DropDownMenuItem> _elseItems = new List<DropDownMenuItem>();

        /// <summary>
        /// Data source of the field drop-down in the condition dialog. ApplyEditorFieldLists resets
        /// it to the current field list, which also drops any field name that
        /// ShowConditionDialogAsync appended for an older chip.
        /// </summary>
        private List<string> _fieldNames = new List<string>();

        // Dialog "Wenn-Dann-Sonst-Baustein"
        private bool _ifDialogVisible = false;
        /// <summary>
        /// True while the dialog was opened from a clicked chip. OnConditionDialogOk then asks JS
        /// to select that chip so that the new token replaces it instead of being inserted next to
        /// it.
        /// </summary>
        private bool _ifEditsExistingChip = false;
        /// <summary>
        /// Bound to the field drop-down. OnConditionDialogOk rejects an empty or whitespace value
        /// with an alert before it builds any token.
        /// </summary>
        private string _ifField = string.Empty;
        /// <summary>
        /// Bound to the operator drop-down. Whether the compare-value box is enabled depends on
        /// ConditionalToken.RequiresValue for this operator. NichtLeer is the starting value for
        /// every new condition.
        /// </summary>
        private ConditionalOperator _ifOperator = ConditionalOperator.NichtLeer;
        private string _ifCompareValue = string.Empty;
        /// <summary>
        /// Dann and Sonst texts bound to the two multiline inputs. OnBranchPlaceholderSelect
        /// overwrites them with the full input value returned by JS after a placeholder has been
        /// inserted at the caret.
        /// </summary>
        private string _ifThenText = string.Empty;
        private string _ifElseText = string.Empty;
        /// <summary>
        /// Created in the first OnAfterRenderAsync and handed to mmIfAttachChipHandler, so that JS
        /// can call OnConditionChipClicked. DisposeAsync disposes it and clears it.
        /// </summary>
        private DotNetObjectReference<MailingSettingsEdit>? _selfRef;

        // Dialog "Passwort-Baustein"
        private bool _pwBuilderVisible = false;
        /// <summary>
        /// State of the password token dialog. _pwIsDate switches between the date options and the
        /// character-count options. _pwModeValue holds one of DateDe, DateIso, Day, Month, Year,
        /// Whole, First or Last. _pwCount is used only for First and Last.
        /// </summary>
        private bool _pwIsDate = false;
        private string _pwField = "";
        private string _pwModeValue = "Whole";
        private int _pwCount = 3;

        /// <summary>
        /// Created once, on the first parameter pass that has an EditContext. Every validator
        /// clears only its own field before adding messages, so messages for other fields stay in
        /// place.
        /// </summary>
        private ValidationMessageStore? _messageStore;

        /// <summary>
        /// Body menu for the text that is open in the editor. The single-mail body also offers
        /// participant fields, while the main body uses _bodyItems.
        /// </summary>
        private List<DropDownMenuItem> CurrentBodyItems =>
            _editMultipleMailsBody ? _singleBodyItems : _bodyItems;

        /// <summary>
        /// Plain field list for the open text, without the separator or the condition entry.
        /// ApplyEditorFieldLists derives the condition dialog's field names and branch menus from
        /// it.
        /// </summary>
        private List<DropDownMenuItem> CurrentFieldItems =>
            _editMultipleMailsBody ? _singleSubjectItems : _items;

        /// <summary>
        /// Subject that a blank single-mail subject falls back to. It uses unprefixed participant
        /// placeholders for the screening system that is checked by name, and Teilnehmerin-prefixed
        /// ones for any other system, matching the participant fields added to _singleSubjectItems.
        /// </summary>
        private string DefaultMultipleMailsSubject => Settings.DatabaseSettings.ScreeningSystem == "MammaSoft"
            ? "Mammographie-Screening-Ergebnis Ihrer Patientin {Vorname} {Nachname} *{Geburtsdatum}"
            : "Mammographie-Screening-Ergebnis Ihrer Patientin {TeilnehmerinVornamen} {TeilnehmerinNachname} *{TeilnehmerinGeburtsdatum}";

        /// <summary>
        /// Returns new item objects carrying only Text, so the body menu never shares
        /// DropDownMenuItem instances with _items or with other menus.
        /// </summary>
        private IEnumerable<DropDownMenuItem> FieldMenuItems()
        {
            return _items.Select(i => new DropDownMenuItem { Text = i.Text });
        }

        // Feldlisten des Bausteins und der Dann-/Sonst-Platzhalter passend zum gerade bearbeiteten Text.
        private void ApplyEditorFieldLists()
        {
            // Called from OnParametersSet and from ShowEditor, after _editMultipleMailsBody has
            // been set. Each list is a fresh copy, so changes in one menu cannot reach the others.
            var fieldItems = CurrentFieldItems;
            _fieldNames = fieldItems.Select(i => i.Text).ToList();
            _thenItems = fieldItems.Select(i => new DropDownMenuItem { Text = i.Text }).ToList();
            _elseItems = fieldItems.Select(i => new DropDownMenuItem { Text = i.Text }).ToList();
        }

        public void OnTooltipRender(TooltipEventArgs args)
        {
            // The tooltip Target selector matches every Syncfusion control and drop-down on the
            // form. Elements whose ID has no entry cancel the tooltip instead of showing an empty
            // one.
            TooltipModel? tooltip = _tooltipList.FirstOrDefault(c => c.ID == args.Target.ID);
            if (tooltip == null)
            {
                args.Cancel = true;
                return;
            }
            TipDescription = tooltip.Description;
            TipTitle = tooltip.Name;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs once. The loaded bodies are stored back into MailingSettings before the JS
            // handler is attached and the parent is notified, so OnFirstRenderCompleted sees the
            // reloaded text.
            if (firstRender)
            {
                // Passes the stored body through Proxy.LoadMailBodyWithBase64Images with the
                // settings type and keeps whatever text comes back as the new Body.
                MailingSettings.Body = await Proxy.LoadMailBodyWithBase64Images(MailingSettings.SettingsType, MailingSettings.Body);
                if (ImportType == ProgramModule.Doctors)
                {
                    // Doctors also has the single-mail body. It is loaded the same way and then,
                    // like Body, reduced with MailHtmlSanitizer.ToPlainTextHtml.
                    MailingSettings.MultipleMailsBody = await Proxy.LoadMailBodyWithBase64Images(MailingSettings.SettingsType, MailingSettings.MultipleMailsBody);
                    // KIM-Nachrichten gehen als reiner Text hinaus - Formatierungen früherer Versionen entfernen.
                    MailingSettings.Body = MailHtmlSanitizer.ToPlainTextHtml(MailingSettings.Body);
                    MailingSettings.MultipleMailsBody = MailHtmlSanitizer.ToPlainTextHtml(MailingSettings.MultipleMailsBody);
                }
                // The reference must exist before mmIfAttachChipHandler is called, because JS
                // keeps it in order to call OnConditionChipClicked when a condition chip in the
                // editor is clicked.
                _selfRef = DotNetObjectReference.Create(this);
                await JS.InvokeVoidAsync("mmIfAttachChipHandler", _selfRef);
                await OnFirstRenderCompleted.InvokeAsync();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override void OnParametersSet()
        {
            // Runs on every parameter update, not just once. The lists, templates and tooltips
            // below are rebuilt each time from ImportType and the screening system, and validation
            // runs again on the current values.
            base.OnParametersSet();
            if (ImportType == ProgramModule.Doctors)
            {
                // Doctor tooltips replace the default list entirely. Among others, they add
                // entries for the sending mode and for the single-mail subject and body controls,
                // which only this module renders.
                _tooltipList = new()
                {
                    new TooltipModel {ID = "fromname", Name = "Absendername (optional)", Description = "Name, der als Absender der KIM-Mail angezeigt werden soll. Wir empfehlen den Namen der Screeningeinheit anzugeben."},
                    new TooltipModel {ID = "mailsendingmode", Name = "Absendermodus", Description = "Vorgabe, ob eine Mail pro Arzt und einer einzigen PDF mit allen Teilnehmerinnen, eine Mail pro Arzt und je Teilnehmerin eine PDF, pro Teilnehmerin eine Mail an den Arzt oder eine Liste aller Teilnehmerinnen pro Arzt in einer PDF verschickt wird. Für die Listen-PDF wird die Listen-Druckvorlage aus dem Schritt DOKUMENTE verwendet. Diese Vorgabe kann später pro Arzt angepasst werden."},
                    new TooltipModel {ID = "subject", Name = "Betreff", Description = "Betreff der von ObbeVia verschickten E-Mails. Auch hier können Platzhalter wie {Nachname} verwendet werden, die beim Versand ersetzt werden."},
                    new TooltipModel {ID = "subjectsingle", Name = "Betreff für einzelne Mails", Description = "Betreff für den Versandmodus \"Pro Teilnehmerin eine Mail an den Arzt\". Weil eine solche Mail genau eine Untersuchung enthält, dürfen hier zusätzlich zu den Arzt-Platzhaltern auch die der Teilnehmerin verwendet werden, z.B. {TeilnehmerinNachname}. Bleibt das Feld leer, gilt der Betreff darüber. Beachten Sie, dass ein Arzt den Versandmodus abweichend eingestellt haben kann."},
                    new TooltipModel {ID = "messageeditorsingle", Name = "Nachrichtentext einzelner Mails", Description = "Eigener Nachrichtentext für den Versandmodus \"Pro Teilnehmerin eine Mail an den Arzt\". Wie beim Betreff stehen hier auch die Platzhalter der Teilnehmerin zur Verfügung. Bleibt der Text leer, wird der Nachrichtentext darüber verwendet. Auch dieser Text wird als reiner Text ohne Formatierung verschickt."},
                    new TooltipModel {ID = "messageeditor", Name = "Nachrichtentext bearbeiten", Description = "Der Text der KIM-Mail, die an den Arzt verschickt wird. Dieser kann im Editor angepasst werden. Es können Platzhalter wie {Titel} oder {Nachname} verwendet werden, die beim Versand durch die entsprechenden Werte ersetzt werden. Die verfügbaren Platzhalten sind abhängig vom verwendeten Screening-System und können aus einen DropDown-Feld ausgewählt und in den Text eingefügt werden. Über den Eintrag \"Wenn-Dann-Sonst\" ganz unten im DropDown lässt sich zusätzlich eine Bedingung einfügen, die je nach Feldinhalt einen von zwei Texten einsetzt; der fertige Baustein kann durch Anklicken wieder bearbeitet werden. KIM-Nachrichten gehen als reiner Text hinaus, deshalb bietet der Editor keine Formatierung an; Formatierungen und Bilder aus früheren Programmversionen werden beim Öffnen der Einstellungen entfernt."},
                    new TooltipModel {ID = "testmode", Name = "Testversand", Description = "Beim Testversand werden immer die ersten 10 Benachrichtigungen an die Praxis-E-Mail-Adresse verschickt und 5 weitere an die Adressen fehler1@bounce-test.example bis fehler5@bounce-test.example, die nicht existieren und Rückläufer produzieren. Damit kann die Funktion des ObbeVias getestet werden, ohne dass Mailadressen bei den Teilnehmerinnen hinterlegt sein müssen."}
                };
                _mailTemplates = new Dictionary<string, string>
                {
                    { "SingleMailSinglePdf", "<p>Lieber Kollege/Kollegin&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{ArztNachname}</span></span>,</p><p>im Anhang finden Sie die Ergebnismitteilungen der Röntgenuntersuchungen Ihrer Patientinnen im Mammographie-Screening-Programm, die uns mitgeteilt haben, dass wir Sie als ihren behandelnden Gynäkologen/Gynäkologin bzw. Hausarzt/Hausärztin informieren dürfen.</p><p>Sollten Sie bezüglich Ihrer Patientinnen Fragen haben, können Sie sich gerne an uns wenden.</p><p>Falls Sie die Ergebnisse künftig gerne in einzelnen PDFs oder sogar einzelnen Mails pro Patientin haben möchten, geben Sie uns bitte Bescheid, dann stellen wir dies für künftige Aussendungen gerne um.</p><p><br/></p><p>Mit kollegialen Grüßen</p><p><br/></p><p>Ihr Praxis-Team</p>" },
                    { "SingleMailMultiplePdfs", "<p>Lieber Kollege/Kollegin&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{ArztNachname}</span></span>,</p><p>im Anhang finden Sie die Ergebnismitteilungen der Röntgenuntersuchungen Ihrer Patientinnen im Mammographie-Screening-Programm, die uns mitgeteilt haben, dass wir Sie als ihren behandelnden Gynäkologen/Gynäkologin bzw. Hausarzt/Hausärztin informieren dürfen.</p><p>Sollten Sie bezüglich Ihrer Patientinnen Fragen haben, können Sie sich gerne an uns wenden.</p><p>Falls Sie die Ergebnisse künftig gerne in einer einzigen PDFs mit allen Patientinnen oder lieber in getrennten, einzelnen Mails pro Patientin haben möchten, geben Sie uns bitte Bescheid, dann stellen wir dies für künftige Aussendungen gerne um.</p><p><br/></p><p>Mit kollegialen Grüßen</p><p><br/></p><p>Ihr Praxis-Team</p>" },
                    { "MultipleMails", "<p>Lieber Kollege/Kollegin&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{ArztNachname}</span></span>,</p><p>im Anhang finden Sie die Ergebnismitteilungen der Röntgenuntersuchungen Ihrer Patientin im Mammographie-Screening-Programm, die uns mitgeteilt hat, dass wir Sie als ihren behandelnden Gynäkologen/Gynäkologin bzw. Hausarzt/Hausärztin informieren dürfen.</p><p>Sollten Sie bezüglich Ihrer Patientin Fragen haben, können Sie sich gerne an uns wenden.</p><p>Falls Sie die Ergebnisse künftig gerne in einer einzigen PDFs mit allen Patientinnen oder einer einzigen Mail mit mehreren PDFs haben möchten, geben Sie uns bitte Bescheid, dann stellen wir dies für künftige Aussendungen gerne um.</p><p><br/></p><p>Mit kollegialen Grüßen</p><p><br/></p><p>Ihr Praxis-Team</p>" },
                    { "SingleMailListPdf", "<p>Lieber Kollege/Kollegin&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{ArztNachname}</span></span>,</p><p>im Anhang finden Sie eine Liste mit den Ergebnismitteilungen der Röntgenuntersuchungen Ihrer Patientinnen im Mammographie-Screening-Programm, die uns mitgeteilt haben, dass wir Sie als ihren behandelnden Gynäkologen/Gynäkologin bzw. Hausarzt/Hausärztin informieren dürfen.</p><p>Sollten Sie bezüglich Ihrer Patientinnen Fragen haben, können Sie sich gerne an uns wenden.</p><p>Falls Sie die Ergebnisse künftig gerne in einzelnen PDFs oder sogar einzelnen Mails pro Patientin haben möchten, geben Sie uns bitte Bescheid, dann stellen wir dies für künftige Aussendungen gerne um.</p><p><br/></p><p>Mit kollegialen Grüßen</p><p><br/></p><p>Ihr Praxis-Team</p>" },
                };
                // Doctor fields become the base list, so the main subject, the main body and
                // validation of the main body fields work with doctor placeholders only.
                _items = new List<DropDownMenuItem>()
                {
                    new DropDownMenuItem { Text = "ArztTitel" },
                    new DropDownMenuItem { Text = "ArztVorname" },
                    new DropDownMenuItem { Text = "ArztNachname" },
                    new DropDownMenuItem { Text = "ArztNamenszusatz" },
                    new DropDownMenuItem { Text = "ArztAnredeKollegial" },
                    new DropDownMenuItem { Text = "ArztAnredeFoermlich" },
                    new DropDownMenuItem { Text = "ArztStrasseHnr" },
                    new DropDownMenuItem { Text = "ArztPLZ" },
                    new DropDownMenuItem { Text = "ArztOrt" },
                };

                // Einzelne Mails je Teilnehmerin dürfen zusätzlich die Felder der Teilnehmerin verwenden.
                string[] participantFields = Settings.DatabaseSettings.ScreeningSystem == "MammaSoft"
                    ? new[] { "Titel", "Vorname", "Nachname", "Namenszusatz", "StrasseHausnummer", "PLZ", "Wohnort", "Geburtsdatum", "Untersuchungsdatum", "MEName" }
                    : new[] { "TeilnehmerinTitel", "TeilnehmerinVornamen", "TeilnehmerinNachname", "TeilnehmerinStrasseHausnummer", "TeilnehmerinAnschriftenzusatz", "TeilnehmerinPLZ", "TeilnehmerinOrt", "TeilnehmerinGeburtsdatum", "AufnahmeDatum", "Mammographieeinheit" };
                // Doctor fields come first, then the participant fields. That gives 9 plus 10
                // items, 19 in all. Both the single-mail subject menu and, through
                // _singleBodyItems, the single-mail body menu use this list.
                _singleSubjectItems = _items.Select(i => new DropDownMenuItem { Text = i.Text })
                    .Concat(participantFields.Select(f => new DropDownMenuItem { Text = f }))
                    .ToList();

                // A blank single-mail subject is filled with the default before
                // ValidateMultipleMailsSubject runs below, so a fresh configuration starts valid.
                if (string.IsNullOrWhiteSpace(MailingSettings.MultipleMailsSubject))
                {
                    MailingSettings.MultipleMailsSubject = DefaultMultipleMailsSubject;
                }
            }
            else if (Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
            {
                // This branch runs for any non-Doctors module with the screening system checked by
                // name. It fills an empty PDFPassword on the Healthy entry of
                // Settings.MailingSettingsList with a birth-date placeholder, a field that is in
                // the default _items list.
                var healthySettings = Settings.MailingSettingsList.FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy);
                if (healthySettings != null && string.IsNullOrEmpty(healthySettings.PDFPassword))
                {
                    healthySettings.PDFPassword = "{Geburtsdatum}";
                }
            }
            else
            {
                _mailTemplates = new Dictionary<string, string>
                {
                    { "noPDF" , "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{TeilnehmerinTitel}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{TeilnehmerinNachname}</span></span>,</p><p>am&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{AufnahmeDatum}</span></span>  wurde bei Ihnen eine\r\nScreening-Mammographie durchgeführt.<br>Wir freuen uns, Ihnen mitteilen zu können,\r\ndass bei Ihrer Mammographie keine Auffälligkeiten festgestellt wurden.<br>Die\r\nBegutachtung erfolgte durch zwei speziell qualifizierte Fachärzte.</p><p>Bitte zeigen Sie diesen Brief Ihrem Frauen- und Hausarzt.<br><br></p><p>Wir wünschen weiterhin beste Gesundheit.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" },
                    { "PDFnoPwd" , "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{TeilnehmerinTitel}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{TeilnehmerinNachname}</span></span>,</p><p>anbei erhalten Sie das Ergebnis Ihrer Untersuchung vom&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{AufnahmeDatum}</span></span>.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" },
                    { "PDFwithPwd" , "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{TeilnehmerinTitel}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{TeilnehmerinNachname}</span></span>,</p><p>anbei erhalten Sie das Ergebnis Ihrer Untersuchung vom&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{AufnahmeDatum}</span></span>.</p><p>Das Passwort zum Öffnen der PDF-Datei wurde Ihnen bei der Anmeldung in der Praxis mitgeteilt.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" },
                };
                _items = new List<DropDownMenuItem>()
                {
                    new DropDownMenuItem { Text = "TeilnehmerinTitel" },
                    new DropDownMenuItem { Text = "TeilnehmerinVornamen" },
                    new DropDownMenuItem { Text = "TeilnehmerinNachname" },
                    new DropDownMenuItem { Text = "TeilnehmerinStrasseHausnummer" },
                    new DropDownMenuItem { Text = "TeilnehmerinAnschriftenzusatz" },
                    new DropDownMenuItem { Text = "TeilnehmerinPLZ" },
                    new DropDownMenuItem { Text = "TeilnehmerinOrt" },
                    new DropDownMenuItem { Text = "AufnahmeDatum" },
                    new DropDownMenuItem { Text = "Mammographieeinheit" },
                };
                // For the other screening system, only a Healthy component fills the empty
                // password. It uses the postcode field, which is part of the _items list set just
                // above, so the password passes validation.
                if (ImportType == ProgramModule.Healthy)
                {
                    var healthySettings = Settings.MailingSettingsList.FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy);
                    if (healthySettings != null && string.IsNullOrEmpty(healthySettings.PDFPassword))
                    {
                        healthySettings.PDFPassword = "{TeilnehmerinPLZ}";
                    }
                }
            }

            // Only an exact empty string is replaced with the practice address; a null
            // ReplyToAddress is left unchanged.
            if (MailingSettings.ReplyToAddress == "")
            {
                MailingSettings.ReplyToAddress = Settings.DatabaseSettings.PracticeMailAddress;
            }

            // The store is tied to the EditContext that is present when it is created. It is not
            // rebuilt if a later parameter pass supplies a different EditContext.
            if (EditContext != null && _messageStore == null)
            {
                _messageStore = new ValidationMessageStore(EditContext);
            }
            // Both checks run on every parameter pass. ValidateMultipleMailsSubject returns early
            // for every module except Doctors.
            ValidatePdfPassword(MailingSettings.PDFPassword);
            ValidateMultipleMailsSubject(MailingSettings.MultipleMailsSubject);

            // Built after _items and _singleSubjectItems have been set for this pass, so the body
            // menus always carry the current field names.
            _bodyItems = FieldMenuItems()
                .Append(new DropDownMenuItem { Separator = true })
                .Append(new DropDownMenuItem { Text = InsertConditionText })
                .ToList();
            _singleBodyItems = _singleSubjectItems.Select(i => new DropDownMenuItem { Text = i.Text })
                .Append(new DropDownMenuItem { Separator = true })
                .Append(new DropDownMenuItem { Text = InsertConditionText })
                .ToList();
            // Also refreshes the condition dialog's field list for whichever body was last open.
            ApplyEditorFieldLists();

            // The toolbar is built only on the first pass. A later change of ImportType does not
            // switch between the formatting toolbar and the reduced plain-text toolbar.
            if (_tools.Count == 0)
            {
                _tools = BuildToolbarItems();
            }
        }

        /// <summary>
        /// Single point through which the editor dialog, the templates, the OK and Cancel handlers
        /// and the preview read and write the open body. The target is MultipleMailsBody while
        /// _editMultipleMailsBody is true, and Body otherwise.
        /// </summary>
        private string EditorValue
        {
            get => _editMultipleMailsBody
                ? MailingSettings.MultipleMailsBody
                : MailingSettings.Body;
            set
            {
                if (_editMultipleMailsBody)
                {
                    MailingSettings.MultipleMailsBody = value;
                }
                else
                {
                    MailingSettings.Body = value;
                }
            }
        }

        /// <summary>
        /// Dialog header that tells the user which of the two bodies is open.
        /// </summary>
        private string EditorTitle => _editMultipleMailsBody
            ? "Nachrichtentext einzelner Mails je Teilnehmerin bearbeiten"
            : "Nachrichtentext bearbeiten";

        /// <summary>
        /// OK keeps the edited text. For Doctors, it reads the editor's XHTML, falls back to the
        /// bound value when the result is blank, and stores the plain-text form. Clearing
        /// _bodyBeforeEdit before the dialog closes stops the Closed event from undoing the edit.
        /// </summary>
        private async Task DialogOKClick(MouseEventArgs? obj)
        {
            if (ImportType == ProgramModule.Doctors)
            {
                // KIM-Nachrichten gehen als reiner Text hinaus - beim Übernehmen alle
                // Formatierungen und eingebetteten Bilder entfernen.
                string xhtml = await this.EditorRef.GetXhtmlAsync() ?? "";
                if (string.IsNullOrWhiteSpace(xhtml))
                {
                    // Fallback: Wert aus dem Code-Behind-Zustand
                    xhtml = EditorValue ?? "";
                }
                EditorValue = MailHtmlSanitizer.ToPlainTextHtml(xhtml);
            }
            _bodyBeforeEdit = null;
            _mailPreviewBusy = false;
            _editBody = false;
        }

        /// <summary>
        /// Cancel writes the snapshot back and closes. Because the snapshot is cleared during the
        /// restore, the Closed event raised afterwards finds nothing to restore.
        /// </summary>
        private void DialogCancelClick(MouseEventArgs? obj)
        {
            RestoreBodyBeforeEdit();
            _mailPreviewBusy = false;
            _editBody = false;
        }

        // Schließen über das X des Dialogs verwirft die Änderungen wie der Abbrechen-Button.
        private void OnEditorDialogClosed()
        {
            RestoreBodyBeforeEdit();
            _mailPreviewBusy = false;
        }

        /// <summary>
        /// Null means there is nothing to restore. ShowEditor sets it, and it is cleared by OK and
        /// by the restore itself. The snapshot is taken before a default template is filled in, so
        /// cancelling also removes that template.
        /// </summary>
        private string? _bodyBeforeEdit = null;

        private void RestoreBodyBeforeEdit()
        {
            if (_bodyBeforeEdit != null)
            {
                EditorValue = _bodyBeforeEdit;
                _bodyBeforeEdit = null;
            }
        }

        /// <summary>
        /// Sets the target body first, so that EditorValue, the field lists and the snapshot all
        /// refer to the same text. An empty body is then given a default before the dialog becomes
        /// visible.
        /// </summary>
        private void ShowEditor(bool multipleMails = false)
        {
            _editMultipleMailsBody = multipleMails;
            ApplyEditorFieldLists();
            // Stand vor dem Öffnen merken - wird beim Abbrechen oder Schließen über das X zurückgesetzt.
            _bodyBeforeEdit = EditorValue;
            // Default selection: a single-mail body gets MultipleMails. Healthy gets PDFwithPwd
            // when AttachPDF and ProtectPDF are both set, PDFnoPwd when only AttachPDF is set, and
            // noPDF otherwise. Doctors chooses by its sending mode, with any other mode falling
            // back to MultipleMails.
            if (string.IsNullOrEmpty(EditorValue))
            {
                if (_editMultipleMailsBody)
                {
                    EditorValue = _mailTemplates["MultipleMails"];
                }
                else
                {
                    if (ImportType == ProgramModule.Healthy)
                    {
                        if (MailingSettings.AttachPDF && MailingSettings.ProtectPDF == true)
                        {
                            EditorValue = _mailTemplates["PDFwithPwd"];
                        }
                        else
                        {
                            if (MailingSettings.AttachPDF && MailingSettings.ProtectPDF == false)
                            {
                                EditorValue = _mailTemplates["PDFnoPwd"];
                            }
                            else
                            {
                                EditorValue = _mailTemplates["noPDF"];
                            }
                        }
                    }
                    else
                    { 
                        // Modules other than Healthy and Doctors get no default text,
                        // so the body stays empty.
                        if (ImportType == ProgramModule.Doctors)
                        {
                            // Vorschlag vom Versandmodus des Arztes abhängig machen
                            EditorValue = new Func<string>(() => MailingSettings.MailSendingMode switch
                            {
                                MailSendingMode.SingleMailSinglePdf => _mailTemplates["SingleMailSinglePdf"],
                                MailSendingMode.SingleMailMultiplePdfs => _mailTemplates["SingleMailMultiplePdfs"],
                                MailSendingMode.SingleMailListPdf => _mailTemplates["SingleMailListPdf"],
                                _ => _mailTemplates["MultipleMails"]
                            })();
                        }
                    }
                }
            }
                // Opening the dialog comes after the default has been written, so the editor's
                // first render already shows the template.
                _editBody = true;
        }

        // Einfacher Platzhalter aus der Menüliste wird als Chip eingefügt; das Wenn-Dann-Sonst-Item
        // öffnet stattdessen den Baustein-Dialog.
        public async Task OnMergeFieldSelect(MenuEventArgs args)
        {
            // A menu entry without text, such as the separator, is ignored.
            if (args.Item?.Text == null)
            {
                return;
            }

            // The condition entry opens the condition dialog instead of inserting text.
            if (args.Item.Text == InsertConditionText)
            {
                await ShowConditionDialogAsync();
                return;
            }

            string SelectedText = args.Item.Text;
            // The chip is a non-editable span around the placeholder in braces, followed by a
            // space so that typing continues outside the chip. For example, Nachname becomes
            // {Nachname} inside an e-mention-chip span.
            string SelectedTextChip = "<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{" + SelectedText + "}</span></span> ";
            // Undo is set so that the insertion can be undone as one step with the toolbar's undo.
            var options = new ExecuteCommandOption { Undo = true };
            await EditorRef.ExecuteCommandAsync(CommandName.InsertHTML, SelectedTextChip, options);
        }

        // Öffnet den Baustein-Dialog für ein neues, leeres Wenn-Dann-Sonst-Feld.
        private async Task ShowConditionDialogAsync(ConditionalExpression? expression = null)
        {
            // Merken, ob ein bestehender Baustein bearbeitet wird
            _ifEditsExistingChip = expression != null;

            // Loads the parsed chip into the dialog fields. An unknown field name is appended to
            // _fieldNames so that the drop-down can still show it, and saving does not replace it
            // with another field.
            if (expression != null)
            {
                // Bestehenden Baustein (z.B. durch Anklicken im Editor) zum Bearbeiten laden.
                // Ein Feldname aus älteren Vorlagen kann ausserhalb der Standardfelder
                // liegen - dann in die Liste aufnehmen, damit der Baustein nicht verloren geht.
                if (!_fieldNames.Contains(expression.FieldToken, StringComparer.Ordinal))
                {
                    _fieldNames = _fieldNames.Append(expression.FieldToken).ToList();
                }
                _ifField = expression.FieldToken;
                _ifOperator = expression.Op;
                _ifCompareValue = expression.CompareValue;
                _ifThenText = expression.ThenText;
                _ifElseText = expression.ElseText;
            }
            else
            {
                // A new condition starts on the first offered field, the NichtLeer operator and
                // empty texts. With an empty field list, it starts with an empty field name, which
                // OK then rejects.
                _ifField = _fieldNames.FirstOrDefault() ?? string.Empty;
                _ifOperator = ConditionalOperator.NichtLeer;
                _ifCompareValue = string.Empty;
                _ifThenText = string.Empty;
                _ifElseText = string.Empty;

                // Der Platzhalter-Button hat den Fokus waehrend der
                // Auswahl - Cursorposition im Editor merken, damit die Einfuegung dort landet.
                if (EditorRef != null)
                {
                    // The selection is saved only for new conditions. An existing chip is replaced
                    // through mmIfSelectChip, so no caret position is needed for it.
                    await EditorRef.SaveSelectionAsync();
                }
            }
            _ifDialogVisible = true;
        }

        // Wird aus JS aufgerufen, wenn im Editor ein bestehender Wenn-Dann-Sonst-Baustein angeklickt wird.
        [JSInvokable]
        public async Task OnConditionChipClicked(string? chipText)
        {
            // Text that does not parse as a condition makes JS forget the chip it had marked, and
            // no dialog opens.
            var expression = ConditionalToken.TryParse(chipText, out var parsed) ? parsed : null;
            if (expression == null)
            {
                await JS.InvokeVoidAsync("mmIfForgetChip");
                return;
            }
            await ShowConditionDialogAsync(expression);
            // The call comes from JS and not from a Blazor UI event, so no re-render happens by
            // itself. StateHasChanged is needed for the dialog to appear.
            StateHasChanged();
        }

        /// <summary>
        /// Cancel path of the condition dialog. It resets the replace flag so that a later OK for a
        /// new condition cannot replace a chip left over from this one.
        /// </summary>
        private async Task CloseConditionDialog()
        {
            _ifDialogVisible = false;
            _ifEditsExistingChip = false;
            // Gemerkten Baustein vergessen, der Dialog ist beendet.
            await JS.InvokeVoidAsync("mmIfForgetChip");
        }

        private async Task OnConditionDialogOk()
        {
            // Only the field is required. Missing compare values or empty branch texts are passed
            // to ConditionalToken.Build unchecked.
            if (string.IsNullOrWhiteSpace(_ifField))
            {
                await DialogService.AlertAsync("Bitte wählen Sie das Seriendruckfeld aus, das verglichen werden soll.",
                    "Bedingungsfeld einfügen", new DialogOptions { CssClass = "dialog-warning" });
                return;
            }

            // The token is encoded for HTML text before it goes into the chip. The extra
            // mm-if-chip class gives it the distinct style and lets the JS click handler recognise
            // condition chips.
            string token = ConditionalToken.Build(_ifField, _ifOperator, _ifCompareValue, _ifThenText, _ifElseText);
            string chipHtml = "<span contenteditable=\"false\" class=\"e-mention-chip mm-if-chip\"><span>"
                            + ConditionalToken.EncodeForHtmlText(token)
                            + "</span></span> ";

            _ifDialogVisible = false;
            // Render-Zyklus abwarten, damit der Dialog geschlossen ist, bevor der Editor bearbeitet wird.
            StateHasChanged();
            await Task.Delay(60);

            // Wird ein bestehender Baustein bearbeitet, diesen markieren, damit er ersetzt statt
            // daneben eingefügt wird; sonst die gemerkte Cursorposition im Editor wiederherstellen.
            bool replacingChip = _ifEditsExistingChip
                && await JS.InvokeAsync<bool>("mmIfSelectChip");
            if (!replacingChip && EditorRef != null)
            {
                await EditorRef.RestoreSelectionAsync();
            }
            if (EditorRef != null)
            {
                var options = new ExecuteCommandOption { Undo = true };
                await EditorRef.ExecuteCommandAsync(CommandName.InsertHTML, chipHtml, options);
            }
            // Both the flag and the chip remembered by JS are reset after the insertion, so the
            // next dialog starts clean.
            _ifEditsExistingChip = false;
            await JS.InvokeVoidAsync("mmIfForgetChip");
        }

        // Fügt einen Platzhalter ({Feldname}) an der Cursorposition in das Dann- bzw. Sonst-Eingabefeld ein.
        private async Task OnBranchPlaceholderSelect(string inputId, MenuEventArgs args)
        {
            if (string.IsNullOrEmpty(args.Item?.Text))
            {
                return;
            }
            // JS inserts the text at the caret of the given input and returns the full new value,
            // or null. On null, the bound texts stay unchanged and focus is not restored.
            string? newValue = await JS.InvokeAsync<string>("mmInsertAtCursor", inputId, "{" + args.Item.Text + "}");
            if (newValue != null)
            {
                if (inputId == IfThenInputId)
                    _ifThenText = newValue;
                else
                    _ifElseText = newValue;
                StateHasChanged();
                // Focus returns to the input after re-rendering, so that the user can keep typing
                // at the caret.
                await JS.InvokeVoidAsync("mmFocusAtCaret", inputId);
            }
        }

        /// <summary>
        /// Detaches the JS handler first and then disposes _selfRef, so that JS no longer holds a
        /// reference to a disposed object. Both exception types are swallowed because the JS side
        /// may already be gone during teardown.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            try
            {
                await JS.InvokeVoidAsync("mmIfDetachChipHandler");
            }
            catch (JSDisconnectedException)
            {
                // Verbindung bereits getrennt - nichts zu erledigen
            }
            catch (ObjectDisposedException)
            {
            }
            _selfRef?.Dispose();
            _selfRef = null;
        }

        // Datums-Modifikator des Passwort-Bausteins je gewähltem Modus.
        private string? CurrentDateModifier => _pwModeValue switch
        {
            "DateIso" => "iso",
            "Day" => "tag",
            "Month" => "monat",
            "Year" => "jahr",
            _ => null // DateDe oder "ganzes Feld" -> ganzes Datum bzw. ganzes Feld
        };

        /// <summary>
        /// Preview text for the password dialog. The sample comes from _passwordSamples, or
        /// "Beispiel" for an unknown field. Date fields are parsed with German culture and
        /// formatted with CurrentDateModifier; if parsing fails, the sample is shown unchanged.
        /// </summary>
        private string PwPreview
        {
            get
            {
                // Beispielwert aus den bekannten Seriendruckfeldern; unbekannt sonst.
                string sample = _passwordSamples.TryGetValue(_pwField, out var s) ? s : "Beispiel";

                if (_pwIsDate)
                {
                    var culture = System.Globalization.CultureInfo.GetCultureInfo("de");
                    string shown = DateTime.TryParse(sample, culture,
                        System.Globalization.DateTimeStyles.None, out var d)
                        ? PlaceholderToken.FormatDate(d, CurrentDateModifier)
                        : sample;
                    return $"\"{sample}\" → \"{shown}\"";
                }

                // Builds the same modifier text that validation accepts. With _pwCount 4, First
                // gives "erste4" and Last gives "letzte4". Whole gives null, and the sample is
                // then passed to ApplyModifier without a modifier.
                string? modifier = _pwModeValue switch
                {
                    "First" => $"erste{_pwCount}",
                    "Last" => $"letzte{_pwCount}",
                    _ => null
                };
                string result = PlaceholderToken.ApplyModifier(sample, modifier);
                return $"\"{sample}\" → \"{result}\"";
            }
        }

        // Platzhalter-Menu vom Passwort-Feld: muss erfolgen, solange das Textfeld noch den Fokus hat.
        private async Task OnPasswordPlaceholderSelect(MenuEventArgs args)
        {
            // The caret position is stored before anything else, while the password box still has
            // focus. OnPasswordBuilderInsert later inserts at this stored position.
            if (string.IsNullOrEmpty(args.Item?.Text))
            {
                return;
            }

            // Cursor bleibt im Passwortfeld. Platzhalter innerhalb eines bereits vorhandenen
            // Platzhalters ({...}) sind nicht erlaubt (verschachtelte geschweifte Klammern
            // werden nicht aufgelöst).
            await JS.InvokeVoidAsync("mmRememberCaret", "pdfpassword");
            // JS checks whether the caret lies between braces. In that case, the alert replaces
            // the dialog and the dialog is not opened.
            if (await JS.InvokeAsync<bool>("mmIsCaretInsidePlaceholder", "pdfpassword"))
            {
                await DialogService.AlertAsync(
                    "Ein Platzhalter kann nicht innerhalb eines anderen Platzhalters eingefügt werden. " +
                    "Bitte setzen Sie den Cursor außerhalb der geschweiften Klammern { }.",
                    "Platzhalter einfügen nicht möglich", new DialogOptions { CssClass = "dialog-warning" });
                return;
            }

            // Every menu selection resets the dialog: date fields start with the whole German
            // date, other fields with the whole value and a count of 3.
            _pwField = args.Item.Text;
            _pwIsDate = _dateFields.Contains(_pwField);
            _pwModeValue = _pwIsDate ? "DateDe" : "Whole";
            _pwCount = 3;
            _pwBuilderVisible = true;
        }

        /// <summary>
        /// Builds the token from the dialog state and inserts it at the caret remembered in the
        /// password box. The stored password and its validation are updated only when JS returns a
        /// value.
        /// </summary>
        private async Task OnPasswordBuilderInsert()
        {
            string token;
            if (_pwIsDate)
            {
                token = PlaceholderToken.BuildDateToken(_pwField, CurrentDateModifier);
            }
            else
            {
                // Mode strings map to PlaceholderMode. Any value other than First or Last gives
                // Whole, for which BuildToolbarItems is not involved and the count is still passed
                // to BuildToken.
                PlaceholderMode mode = _pwModeValue switch
                {
                    "First" => PlaceholderMode.First,
                    "Last" => PlaceholderMode.Last,
                    _ => PlaceholderMode.Whole
                };
                token = PlaceholderToken.BuildToken(_pwField, mode, _pwCount);
            }
            _pwBuilderVisible = false;

            // Einfügung an der gemerkten Cursorposition des Passwortfeldes.
            string? newValue = await JS.InvokeAsync<string>("mmInsertAtCursor", "pdfpassword", token);
            // The returned value replaces PDFPassword, is validated at once, and is re-rendered
            // before focus goes back to the box at the caret.
            if (newValue != null)
            {
                MailingSettings.PDFPassword = newValue;
                ValidatePdfPassword(newValue);
                StateHasChanged();
                await JS.InvokeVoidAsync("mmFocusAtCaret", "pdfpassword");
            }
        }

        /// <summary>
        /// Runs on the text box's committed change. ValueChanged on the same box already writes the
        /// bound value.
        /// </summary>
        private void OnPdfPasswordChanged(ChangedEventArgs args)
        {
            ValidatePdfPassword(args.Value);
        }

        /// <summary>
        /// Allowed fields are _items, the base list of the current module and screening system. The
        /// password box and its placeholder menu are rendered only for non-Doctors modules.
        /// </summary>
        private void ValidatePdfPassword(string? value)
        {
            if (_messageStore == null || EditContext == null) return;
            var fieldIdentifier = FieldIdentifier.Create(() => MailingSettings.PDFPassword);
            _messageStore.Clear(fieldIdentifier);
            ValidatePlaceholders(fieldIdentifier, value, _items);
            EditContext.NotifyValidationStateChanged();
        }

        /// <summary>
        /// Checks against _singleSubjectItems, so the single-mail subject may use both doctor and
        /// participant placeholders.
        /// </summary>
        private void ValidateMultipleMailsSubject(string? value)
        {
            // Subject validation applies only to the single-mail subject of the
            // Doctors module.
            if (_messageStore == null || EditContext == null || ImportType != ProgramModule.Doctors) return;
            var fieldIdentifier = FieldIdentifier.Create(() => MailingSettings.MultipleMailsSubject);
            _messageStore.Clear(fieldIdentifier);
            ValidatePlaceholders(fieldIdentifier, value, _singleSubjectItems);
            EditContext.NotifyValidationStateChanged();
        }

        // Ein geleerter Betreff für einzelne Mails wird durch den Standardbetreff ersetzt.
        private void OnMultipleMailsSubjectChanged(ChangedEventArgs args)
        {
            // A blank entry is replaced with the default subject and validated. StateHasChanged
            // shows the replacement in the text box.
            if (string.IsNullOrWhiteSpace(args.Value))
            {
                MailingSettings.MultipleMailsSubject = DefaultMultipleMailsSubject;
                ValidateMultipleMailsSubject(MailingSettings.MultipleMailsSubject);
                StateHasChanged();
            }
            else
            {
                ValidateMultipleMailsSubject(args.Value);
            }
        }

        // Prüft Platzhalter-Syntax plus Felder und eventuelle Modifikatoren der Seriendruck;
        // der Modifikator-Teil ist bei Datumsfeldern zusätzlich ein erlaubter Datums-Modifikator,
        // statt der Anfangs-/End-Zeichen.
        private static readonly Regex _tokenRegex = new Regex(@"\{(.*?)\}", RegexOptions.Compiled);
        /// <summary>
        /// Field names whose modifier must be a date part. This set also decides which options the
        /// password dialog offers. Names are compared exactly, with case sensitivity.
        /// </summary>
        private static readonly HashSet<string> _dateFields = new HashSet<string>(StringComparer.Ordinal)
        {
            "Geburtsdatum", "Untersuchungsdatum", "AufnahmeDatum", "TeilnehmerinGeburtsdatum"
        };

        /// <summary>
        /// Adds messages for one field and leaves the clear and the notification to the caller. An
        /// empty or null value produces no messages.
        /// </summary>
        private void ValidatePlaceholders(FieldIdentifier field, string? value, System.Collections.Generic.IEnumerable<DropDownMenuItem> allowedFields)
        {
            if (_messageStore == null || string.IsNullOrEmpty(value)) return;

            // Counts braces over the whole string. For example, "{Nachname" has one opening brace
            // and no closing brace and gets the unpaired-braces message; any matched tokens are
            // still checked below.
            int openCount = value.Count(c => c == '{');
            int closeCount = value.Count(c => c == '}');

            if (openCount != closeCount)
            {
                _messageStore.Add(field, "Ungültige Platzhalter: Die geschweiften Klammern { } sind nicht paarweise geschlossen.");
            }

            var allowedFieldSet = new HashSet<string>(allowedFields.Select(i => i.Text), StringComparer.Ordinal);
            // The lazy pattern matches from each opening brace to the next closing brace. So
            // "{A{B}" gives the inner text "A{B", which then fails as an unknown field.
            var matches = _tokenRegex.Matches(value);
            foreach (Match match in matches)
            {
                // Splits at the first colon. "{Nachname:erste3}" gives the field Nachname and the
                // modifier erste3. " Nachname " without a colon is trimmed to Nachname, and no
                // modifier is checked.
                string inner = match.Groups[1].Value.Trim();
                string fieldPart = inner;
                string? modifierPart = null;
                int separatorIndex = inner.IndexOf(':');
                if (separatorIndex >= 0)
                {
                    fieldPart = inner.Substring(0, separatorIndex).Trim();
                    modifierPart = inner.Substring(separatorIndex + 1).Trim();
                }

                // An unknown field is reported, and its modifier is still checked below, so a
                // single token can produce two messages.
                if (!allowedFieldSet.Contains(fieldPart))
                {
                    _messageStore.Add(field, $"Unbekanntes Feld: {{{fieldPart}}}");
                }

                // Date fields accept only what PlaceholderToken.IsDateModifier allows. All other
                // fields must parse as ersteN or letzteN through TryParseModifier, whose parsed
                // values are discarded here.
                if (modifierPart != null)
                {
                    if (_dateFields.Contains(fieldPart))
                    {
                        if (!PlaceholderToken.IsDateModifier(modifierPart))
                        {
                            _messageStore.Add(field, $"Ungültige Teilangabe \"{modifierPart}\" in {{{inner}}} (erlaubt für Datumsfelder: iso, tag, monat, jahr).");
                        }
                    }
                    else if (!PlaceholderToken.TryParseModifier(modifierPart, out _, out _))
                    {
                        _messageStore.Add(field, $"Ungültige Teilangabe \"{modifierPart}\" in {{{inner}}} (erlaubt: ersteN oder letzteN mit N ≥ 1).");
                    }
                }
            }
        }

        /// <summary>
        /// Same caret insertion as for the branch texts, applied to the single-mail subject box.
        /// The returned value is stored and validated against the combined doctor and participant
        /// fields.
        /// </summary>
        private async Task OnSingleSubjectPlaceholderSelect(MenuEventArgs args)
        {
            if (string.IsNullOrEmpty(args.Item?.Text))
            {
                return;
            }

            string? newValue = await JS.InvokeAsync<string>("mmInsertAtCursor", "subjectsingle", "{" + args.Item.Text + "}");
            if (newValue != null)
            {
                MailingSettings.MultipleMailsSubject = newValue;
                ValidateMultipleMailsSubject(newValue);
                StateHasChanged();
                await JS.InvokeVoidAsync("mmFocusAtCaret", "subjectsingle");
            }
        }

        /// <summary>
        /// Toolbar action that overwrites the open body without asking. The snapshot from
        /// ShowEditor stays in place, so Cancel still brings back the text from before the dialog
        /// opened.
        /// </summary>
        private void OnDefaultTextClick()
        {
            if (_editMultipleMailsBody)
            {
                EditorValue = _mailTemplates["MultipleMails"];
                return;
            }

            // Same choice as in ShowEditor: both switches give PDFwithPwd, attach only gives
            // PDFnoPwd, everything else gives noPDF.
            if (ImportType == ProgramModule.Healthy)
            {
                if (MailingSettings.AttachPDF == true && MailingSettings.ProtectPDF == true)
                {
                    EditorValue = _mailTemplates["PDFwithPwd"];
                }
                else
                {
                    if (MailingSettings.AttachPDF ==true && MailingSettings.ProtectPDF == false)
                    {
                        EditorValue = _mailTemplates["PDFnoPwd"];
                    }
                    else
                    {
                        EditorValue = _mailTemplates["noPDF"];
                    }
                }
                return;
            }

            // Doctors follows the current sending mode. For any module other than Healthy and
            // Doctors, the text is left unchanged.
            if (ImportType == ProgramModule.Doctors)
            {
                EditorValue = new Func<string>(() => MailingSettings.MailSendingMode switch
                {
                    MailSendingMode.SingleMailSinglePdf => _mailTemplates["SingleMailSinglePdf"],
                    MailSendingMode.SingleMailMultiplePdfs => _mailTemplates["SingleMailMultiplePdfs"],
                    MailSendingMode.SingleMailListPdf => _mailTemplates["SingleMailListPdf"],
                    _ => _mailTemplates["MultipleMails"]
                })();
            }
        }

        // Beim Wechsel auf die Listen-PDF prüfen, ob eine Listen-Druckvorlage vorhanden ist.
        private async Task OnMailSendingModeChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<MailSendingMode?, DropDownListModel> args)
        {
            // Reacts only to a user selection of the list PDF. Programmatic value changes and
            // other modes do nothing.
            if (!args.IsInteracted || args.Value != MailSendingMode.SingleMailListPdf)
            {
                return;
            }

            // The pattern is not greater than zero is also true when any link is null, so a
            // missing Doctors document entry counts the same as an empty list template. The alert
            // is only a notice; the mode stays selected.
            if (Settings?.DocumentSettingsList?.FirstOrDefault(d => d.SettingsType == ProgramModule.Doctors)?.ListTemplate?.Length is not > 0)
            {
                await DialogService.AlertAsync("Für den Versand als Listen-PDF wird eine Listen-Druckvorlage benötigt. " +
                    "Bitte legen Sie im Schritt DOKUMENTE den Dokumententext für die Listen-PDF an.",
                    "Hinweis zur Listen-PDF-Vorlage", new DialogOptions { CssClass = "dialog-warning" });
            }
        }

        private string _mailPreviewBusyText = "";

        // Erzeugt auf dem Server eine EML-Mailvorschau aus dem aktuellen Nachrichtentext
        // und öffnet sie im Standard-Mail-Programm.
        private async Task CreateMailPreviewAsync()
        {
            // Returns at once while a preview is running, so clicks cannot queue up parallel
            // server calls.
            if (_mailPreviewBusy)
            {
                return;
            }

            // Prefers the live XHTML from the editor, so the preview includes unsaved edits. It
            // falls back to the bound value when the editor returns blank text.
            var editorValue = await EditorRef.GetXhtmlAsync();
            string previewHtml = string.IsNullOrWhiteSpace(editorValue) ? (EditorValue ?? "") : editorValue;

            // Text that has only tags, entities or no-break spaces counts as empty. For example
            // "<p>&nbsp;</p>" is empty and no request is sent.
            if (string.IsNullOrWhiteSpace(StripHtmlTags(previewHtml)))
            {
                await DialogService.AlertAsync("Der Nachrichtentext ist noch leer. Bitte erfassen Sie zuerst einen Text.",
                    "Keine Vorschau möglich", new DialogOptions { CssClass = "dialog-info" });
                return;
            }

            // The overlay is turned on and rendered before the server call, so the user sees the
            // busy text during the wait.
            _mailPreviewBusy = true;
            _mailPreviewBusyText = "Mailvorschau wird erstellt …\n"
                + "Es werden Musterdaten verwendet.\n"
                + "Die fertige Mail wird anschließend im Standard-Mailprogramm geöffnet.";
            await InvokeAsync(StateHasChanged);
            try
            {
                // The request takes the document settings and SMTP sender for the current module.
                // Empty templates are sent as null rather than as empty arrays. MultipleMailsBody
                // tells the server which of the two bodies the text belongs to.
                var docSettings = Settings?.DocumentSettingsList?.FirstOrDefault(d => d.SettingsType == ImportType);
                var request = new MailPreviewRequest
                {
                    Module = ImportType,
                    MultipleMailsBody = _editMultipleMailsBody,
                    MailingSettings = MailingSettings!,
                    FromAddress = Settings?.SmtpSettingsList?.FirstOrDefault(sm => sm.SettingsType == ImportType)?.FromAddress ?? "",
                    BodyHtml = previewHtml,
                    DocumentTemplate = (docSettings?.Template?.Length > 0) ? docSettings.Template : null,
                    ListTemplate = (docSettings?.ListTemplate?.Length > 0) ? docSettings.ListTemplate : null,
                };

                // A null result or an empty EML byte array counts as a failure. The return still
                // passes through finally, which clears the overlay.
                var result = await Proxy.CreatePreviewEmlAsync(request, "");
                if (result == null || result.Eml.Length == 0)
                {
                    await DialogService.AlertAsync("Die Mailvorschau konnte nicht erstellt werden.", "Fehler");
                    return;
                }

                // The EML is written to the system temp folder with a timestamp to the second in
                // its name, then opened with OpenUrlService.OpenFile.
                string previewPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                    $"ObbeVia_Mailvorschau_{DateTime.Now:yyyyMMdd_HHmmss}.eml");
                System.IO.File.WriteAllBytes(previewPath, result.Eml);
                OpenUrlService.OpenFile(previewPath);

                // Etwas warten, damit der Mail-Client die Datei öffnen kann.
                await Task.Delay(3000);

                // Collects the optional password and warning from the result, joined by a blank
                // line. No dialog appears when both are blank.
                List<string> notices = new List<string>();
                if (!string.IsNullOrWhiteSpace(result.PdfPassword))
                {
                    notices.Add("Das angehängte PDF ist geschützt. Mit den Musterdaten lautet das Passwort: " + result.PdfPassword);
                }
                if (!string.IsNullOrWhiteSpace(result.Warning))
                {
                    notices.Add(result.Warning!);
                }

                if (notices.Count > 0)
                {
                    _mailPreviewBusy = false; // Overlay vor dem Hinweisdialog loeschen
                    await DialogService.AlertAsync(string.Join("\n\n", notices),
                        "Hinweis zur Mailvorschau", new DialogOptions { CssClass = "dialog-info" });
                }
            }
            catch (TimeoutException)
            {
                // Timeouts get their own message, suggesting a retry. Any other exception shows
                // its message text.
                await DialogService.AlertAsync("Der Server hat nicht rechtzeitig geantwortet.\nBitte versuchen Sie es noch einmal.",
                    "Fehler beim Erstellen der Mailvorschau", new DialogOptions { CssClass = "dialog-warning" });
            }
            catch (Exception ex)
            {
                await DialogService.AlertAsync("Die Mailvorschau konnte nicht erstellt werden:\n" + ex.Message,
                    "Fehler beim Erstellen der Mailvorschau", new DialogOptions { CssClass = "dialog-info" });
            }
            finally
            {
                // Runs on every path, including early returns and errors, so the overlay and the
                // disabled button are always reset.
                _mailPreviewBusy = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Replaces every tag with a space, decodes entities, turns no-break spaces into spaces and
        /// trims. "&lt;p&gt;Hallo&lt;/p&gt;" gives "Hallo".
        /// </summary>
        private static string StripHtmlTags(string html)
        {
            return System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<.*?>", " ")).Replace('\u00A0', ' ').Trim();
        }

        // Werkzeugleiste des Editors; bei der KIM-Mail (reiner Text) ohne Formatierungs-Buttons.
        private List<ToolbarItemModel> _tools = new List<ToolbarItemModel>();

        /// <summary>
        /// Doctors gets only undo, redo and the three custom items, with no formatting, image or
        /// source tools. The custom item names must match the Name values in
        /// BuildCustomToolbarItems.
        /// </summary>
        private List<ToolbarItemModel> BuildToolbarItems()
        {
            if (ImportType == ProgramModule.Doctors)
            {
                return new List<ToolbarItemModel>
                {
                    new ToolbarItemModel { Command = ToolbarCommand.Undo },
                    new ToolbarItemModel { Command = ToolbarCommand.Redo },
                    new ToolbarItemModel { Command = ToolbarCommand.Separator },
                    new ToolbarItemModel { Name = "InsertField", TooltipText = "Fügt einen Platzhalter ein, der bei der Mailerstellung durch das entsprechende Feld aus der Benachrichtigung ersetzt wird." },
                    new ToolbarItemModel { Name = "DefaultText", TooltipText = "Ersetzt den Nachrichtentext durch einen Standardtext, passend zu Ihren Einstellungen für den Mailversand" },
                    new ToolbarItemModel { Name = "MailPreview", TooltipText = "Erzeugt aus dem aktuellen Nachrichtentext mit Musterdaten eine Beispiel-Mail und öffnet sie im Standard-Mailprogramm" },
                };
            }
            return new List<ToolbarItemModel>
            {
                new ToolbarItemModel { Command = ToolbarCommand.Undo },
                new ToolbarItemModel { Command = ToolbarCommand.Redo },
                new ToolbarItemModel { Command = ToolbarCommand.Bold },
                new ToolbarItemModel { Command = ToolbarCommand.Italic },
                new ToolbarItemModel { Command = ToolbarCommand.Underline },
                new ToolbarItemModel { Command = ToolbarCommand.Separator },
                new ToolbarItemModel { Command = ToolbarCommand.FontName },
                new ToolbarItemModel { Command = ToolbarCommand.FontSize },
                new ToolbarItemModel { Command = ToolbarCommand.FontColor },
                new ToolbarItemModel { Command = ToolbarCommand.Separator },
                new ToolbarItemModel { Command = ToolbarCommand.Formats },
                new ToolbarItemModel { Command = ToolbarCommand.Alignments },
                new ToolbarItemModel { Command = ToolbarCommand.OrderedList },
                new ToolbarItemModel { Command = ToolbarCommand.UnorderedList },
                new ToolbarItemModel { Command = ToolbarCommand.Separator },
                new ToolbarItemModel { Command = ToolbarCommand.CreateLink },
                new ToolbarItemModel { Command = ToolbarCommand.Image },
                new ToolbarItemModel { Command = ToolbarCommand.CreateTable },
                new ToolbarItemModel { Command = ToolbarCommand.Separator },
                new ToolbarItemModel { Name = "InsertField", TooltipText = "Fügt einen Platzhalter ein, der bei der Mailerstellung durch das entsprechende Feld aus der Benachrichtigung ersetzt wird." },
                new ToolbarItemModel { Name = "DefaultText", TooltipText = "Ersetzt den Nachrichtentext durch einen Standardtext, passend zu Ihren Einstellungen für den Mailversand" },
                new ToolbarItemModel { Name = "MailPreview", TooltipText = "Erzeugt aus dem aktuellen Nachrichtentext mit Musterdaten eine Beispiel-Mail und öffnet sie im Standard-Mailprogramm" },
                new ToolbarItemModel { Command = ToolbarCommand.SourceCode },
                new ToolbarItemModel { Command = ToolbarCommand.Separator },
            };
        }

        // Eintrag der Operator-Auswahl im Baustein-Dialog.
        private sealed class OperatorItem
        {
            /// <summary>
            /// The property names Value and Text are the strings given to DropDownListFieldSettings
            /// in the operator drop-down, so renaming them would break the binding.
            /// </summary>
            public ConditionalOperator Value { get; init; }
            public string Text { get; init; } = string.Empty;
        }

        /// <summary>
        /// One entry per ConditionalOperator value, in enum order, labelled by
        /// ConditionalToken.DisplayName.
        /// </summary>
        private static readonly List<OperatorItem> _operatorItems = Enum.GetValues<ConditionalOperator>()
            .Select(o => new OperatorItem { Value = o, Text = ConditionalToken.DisplayName(o) })
            .ToList();

        // Beispielwerte für die Vorschau des Passwort-Bausteins.
        private static readonly Dictionary<string, string> _passwordSamples = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            { "Titel", "Dr." },
            { "Vorname", "Erika" },
            { "Nachname", "Mustermann" },
            { "Namenszusatz", "von" },
            { "StrasseHausnummer", "Musterstr. 12" },
            { "PLZ", "77933" },
            { "Wohnort", "Musterstadt" },
            { "Geburtsdatum", "14.05.1980" },
            { "Untersuchungsdatum", "03.06.2026" },
            { "MEName", "ME Musterstadt" },
            { "TeilnehmerinTitel", "Frau" },
            { "TeilnehmerinVornamen", "Erika" },
            { "TeilnehmerinNachname", "Mustermann" },
            { "TeilnehmerinStrasseHausnummer", "Musterstr. 12" },
            { "TeilnehmerinAnschriftenzusatz", "Hinterhaus" },
            { "TeilnehmerinPLZ", "77933" },
            { "TeilnehmerinOrt", "Musterstadt" },
            { "AufnahmeDatum", "03.06.2026" },
            { "Mammographieeinheit", "ME Musterstadt" },
        };

        #region Layout

        /// <summary>
        /// Returns its argument unchanged. It only forces a lambda to compile as an expression
        /// tree, because AddAttribute takes an object and would otherwise accept nothing typed. The
        /// ValueExpression attributes need the tree to identify the bound field.
        /// </summary>
        private static System.Linq.Expressions.Expression<Func<T>> FieldOf<T>(System.Linq.Expressions.Expression<Func<T>> expression) => expression;

        /// <summary>
        /// Sequence numbers are fixed literals per source position, and Blazor relies on them to
        /// diff renders. Conditional branches use their own numbers, and helper methods open
        /// regions, so inserting markup means choosing new unused numbers rather than renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfTooltip>(0);
            builder.AddAttribute(1, "Width", "300px");
            builder.AddAttribute(2, "ID", "Tooltip");
            builder.AddAttribute(3, "Position", Syncfusion.Blazor.Popups.Position.BottomLeft);
            builder.AddAttribute(4, "OffsetX", 290d);
            builder.AddAttribute(5, "OpensOn", "Focus");
            builder.AddAttribute(6, "ShowTipPointer", false);
            // Matches every Syncfusion input and drop-down inside the tooltip. Tooltips open on
            // focus, and OnTooltipRender decides per element ID whether one is shown.
            builder.AddAttribute(7, "Target", ".e-control, .e-ddl");
            builder.AddAttribute(8, "OnRender", EventCallback.Factory.Create<TooltipEventArgs>(this, OnTooltipRender));
            builder.AddAttribute(9, "ContentTemplate", (RenderFragment)(tip =>
            {
                tip.OpenElement(0, "h6");
                tip.AddContent(1, TipTitle);
                tip.CloseElement();
                tip.AddMarkupContent(2, "<hr style=\"margin-top: 0; margin-bottom: 5px;\">");
                tip.OpenElement(3, "p");
                tip.AddContent(4, TipDescription);
                tip.CloseElement();
            }));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildSettingsFields);
            builder.CloseComponent();

            // Editor für den Nachrichtentext
            builder.OpenComponent<SfDialog>(11);
            builder.AddAttribute(12, "Width", "90%");
            builder.AddAttribute(13, "Height", "90%");
            builder.AddAttribute(14, "IsModal", true);
            builder.AddAttribute(15, "Visible", _editBody);
            // Keeps _editBody in step when the dialog changes its own visibility, for example when
            // closed through its close icon.
            builder.AddAttribute(16, "VisibleChanged", EventCallback.Factory.Create<bool>(this, v => _editBody = v));
            builder.AddAttribute(17, "ChildContent", (RenderFragment)BuildEditorDialogContent);
            builder.CloseComponent();

            // Passwort-Baustein
            builder.OpenComponent<SfDialog>(18);
            builder.AddAttribute(19, "Width", "430px");
            builder.AddAttribute(20, "IsModal", true);
            builder.AddAttribute(21, "ShowCloseIcon", true);
            builder.AddAttribute(22, "Visible", _pwBuilderVisible);
            builder.AddAttribute(23, "VisibleChanged", EventCallback.Factory.Create<bool>(this, v => _pwBuilderVisible = v));
            builder.AddAttribute(24, "ChildContent", (RenderFragment)BuildPasswordDialogContent);
            builder.CloseComponent();

            // Wenn-Dann-Sonst-Baustein
            builder.OpenComponent<SfDialog>(25);
            builder.AddAttribute(26, "ID", "ifbuilderdlg");
            builder.AddAttribute(27, "Width", "640px");
            builder.AddAttribute(28, "IsModal", true);
            builder.AddAttribute(29, "ShowCloseIcon", true);
            // Only this dialog sets a z-index. It is opened while the editor dialog is visible,
            // and this value keeps it in front of that dialog.
            builder.AddAttribute(30, "ZIndex", 2000d);
            builder.AddAttribute(31, "Visible", _ifDialogVisible);
            builder.AddAttribute(32, "VisibleChanged", EventCallback.Factory.Create<bool>(this, v => _ifDialogVisible = v));
            builder.AddAttribute(33, "ChildContent", (RenderFragment)BuildConditionDialogContent);
            builder.CloseComponent();

            // Scoped style rules for the chips, the busy overlay and the preview button. They are
            // emitted as markup with the component.
            builder.AddMarkupContent(34, "<style>\r\n    /* Platzhalter und Bedingungen im Nachrichtentext farblich vom normalen Text abheben.\r\n       Die Bausteine sind contenteditable=\"false\", lassen sich also nur als Ganzes markieren\r\n       und löschen - das soll man ihnen ansehen. Das Fluent2-Theme stylt .e-mention-chip nur\r\n       innerhalb der Mention-Komponente, im RichTextEditor sähen die Chips sonst aus wie\r\n       gewöhnlicher Text. Die Regeln greifen nur im Editor; die versendete Mail bleibt\r\n       unverändert, da keine Inline-Styles in den Body geschrieben werden. */\r\n    .e-richtexteditor .e-content .e-mention-chip {\r\n        background-color: var(--color-sf-primary-lighter, #ebf3fc);\r\n        border: 1px solid var(--color-sf-primary-light, #b4d6fa);\r\n        border-radius: 3px;\r\n        color: var(--color-sf-primary, #0f6cbd);\r\n        padding: 0 3px;\r\n        white-space: nowrap;\r\n        cursor: default;\r\n    }\r\n\r\n    /* Bedingungs-Bausteine zusätzlich vom einfachen Platzhalter unterscheidbar machen und\r\n       als anklickbar kennzeichnen (Klick öffnet den Dialog erneut). */\r\n    .e-richtexteditor .e-content .mm-if-chip {\r\n        background-color: #fdf1d5;\r\n        border-color: #e0b64a;\r\n        color: #7a5a10;\r\n        cursor: pointer;\r\n    }\r\n\r\n    .e-richtexteditor .e-content .mm-if-chip:hover {\r\n        background-color: #fbe6b4;\r\n    }\r\n\r\n    /* Wrapper um den Editor, damit das Lade-Overlay (Spinner) darüber positioniert werden kann.\r\n       Die Regeln entsprechen denen des Dokumenten-Editors; dessen Stylesheet gehört aber zu\r\n       seiner eigenen Komponente und muss hier nicht im DOM stehen. */\r\n    .mailpreview-editor-wrapper {\r\n        position: relative;\r\n        width: 100%;\r\n        height: 100%;\r\n    }\r\n\r\n    /* Halbtransparentes Overlay mit Spinner, während der Server die Muster-Mail erzeugt. */\r\n    .mailpreview-busy-overlay {\r\n        position: absolute;\r\n        inset: 0;\r\n        background: rgba(255, 255, 255, 0.8);\r\n        backdrop-filter: blur(4px);\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        justify-content: center;\r\n        z-index: 1000;\r\n    }\r\n\r\n    .mailpreview-spinner {\r\n        width: 48px;\r\n        height: 48px;\r\n        border: 5px solid rgba(0, 51, 122, 0.25);\r\n        border-top-color: var(--mm-primary-color);\r\n        border-radius: 50%;\r\n        animation: mailpreview-spin 0.8s linear infinite;\r\n    }\r\n\r\n    .mailpreview-busy-text {\r\n        margin-top: 12px;\r\n        color: var(--mm-primary-color);\r\n        font-size: 18px;\r\n        font-weight: 600;\r\n        white-space: pre-line;\r\n        text-align: center;\r\n    }\r\n\r\n    @keyframes mailpreview-spin {\r\n        to { transform: rotate(360deg); }\r\n    }\r\n\r\n    /* Färbt das Icon des Vorschau-Buttons schwarz. Bei FontAwesome-Duotone-Icons setzen\r\n       ::before (Primär-) und ::after (Sekundärebene) die Farbe. */\r\n    .mm-icon-black::before {\r\n        color: #000 !important;\r\n    }\r\n\r\n    .mm-icon-black::after {\r\n        color: #fff !important;\r\n    }\r\n\r\n    /* Abstand zwischen Icon und Beschriftung des Vorschau-Buttons. */\r\n    #mailPreview .e-btn-icon {\r\n        margin-right: 6px;\r\n    }\r\n</style>\r\n\r\n");
            // The global functions called by name from the C# code above (mm*) live in
            // wwwroot/js/obbevia-shared.js, which the host page loads: Blazor does not run <script>
            // markup. Renaming any of them breaks those calls.
        }

        /// <summary>
        /// Form layout in three rows: sender fields, then options, then subject and main body. A
        /// fourth row, for the single-mail subject and body, is added for Doctors only. Each input
        /// is followed by its own validation container.
        /// </summary>
        private void BuildSettingsFields(RenderTreeBuilder b)
        {
            // Absendername und Antwortadresse
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "row");
            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "col-12 col-md-4");
            b.OpenComponent<SfTextBox>(4);
            b.AddAttribute(5, "ID", "fromname");
            b.AddAttribute(6, "Placeholder", "Absendername");
            b.AddAttribute(7, "FloatLabelType", FloatLabelType.Always);
            b.AddAttribute(8, "Value", MailingSettings.FromName);
            b.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, v => MailingSettings.FromName = v));
            b.AddAttribute(10, "ValueExpression", FieldOf(() => MailingSettings.FromName));
            b.CloseComponent();
            AddValidation(b, 11, () => MailingSettings.FromName);
            b.CloseElement();
            // Doctors hides the reply-to address. OnParametersSet still fills it from the practice
            // address when it is empty.
            if (ImportType != ProgramModule.Doctors)
            {
                b.OpenElement(12, "div");
                b.AddAttribute(13, "class", "col-12 col-md-4");
                b.OpenComponent<SfTextBox>(14);
                b.AddAttribute(15, "ID", "replyto");
                b.AddAttribute(16, "Placeholder", "Antwortadresse");
                b.AddAttribute(17, "FloatLabelType", FloatLabelType.Always);
                b.AddAttribute(18, "Value", MailingSettings.ReplyToAddress);
                b.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<string>(this, v => MailingSettings.ReplyToAddress = v));
                b.AddAttribute(20, "ValueExpression", FieldOf(() => MailingSettings.ReplyToAddress));
                b.CloseComponent();
                AddValidation(b, 21, () => MailingSettings.ReplyToAddress);
                b.CloseElement();
            }
            b.CloseElement();

            // PDF-Optionen bzw. Versandmodus, Testversand
            b.OpenElement(22, "div");
            b.AddAttribute(23, "class", "row");
            if (ImportType != ProgramModule.Doctors)
            {
                b.OpenElement(24, "div");
                b.AddAttribute(25, "class", "col-6 col-md-2");
                b.AddAttribute(26, "style", "display: flex; align-items: center;");
                b.OpenComponent<SfSwitch<bool>>(27);
                b.AddAttribute(28, "ID", "attachpdf");
                b.AddAttribute(29, "Checked", MailingSettings.AttachPDF);
                b.AddAttribute(30, "CheckedChanged", EventCallback.Factory.Create<bool>(this, v => MailingSettings.AttachPDF = v));
                b.AddAttribute(31, "CheckedExpression", FieldOf(() => MailingSettings.AttachPDF));
                b.CloseComponent();
                b.AddMarkupContent(32, " <label for=\"attachpdf\">PDF anhängen</label>");
                b.CloseElement();

                b.OpenElement(33, "div");
                b.AddAttribute(34, "class", "col-6 col-md-2");
                b.AddAttribute(35, "style", "display: flex; align-items: center;");
                b.OpenComponent<SfSwitch<bool>>(36);
                b.AddAttribute(37, "ID", "protectpdf");
                // Protection depends on attaching. The switch is disabled while AttachPDF is off,
                // although its stored value is kept.
                b.AddAttribute(38, "Disabled", !MailingSettings.AttachPDF);
                b.AddAttribute(39, "Checked", MailingSettings.ProtectPDF);
                b.AddAttribute(40, "CheckedChanged", EventCallback.Factory.Create<bool>(this, v => MailingSettings.ProtectPDF = v));
                b.AddAttribute(41, "CheckedExpression", FieldOf(() => MailingSettings.ProtectPDF));
                b.CloseComponent();
                b.AddMarkupContent(42, " <label for=\"protectpdf\">PDF schützen</label>");
                b.CloseElement();

                b.OpenElement(43, "div");
                b.AddAttribute(44, "class", "col-6 col-md-4");
                b.OpenElement(45, "div");
                b.AddAttribute(46, "style", "display:flex; align-items:flex-start; gap:6px;");
                b.OpenElement(47, "div");
                b.AddAttribute(48, "style", "flex:1 1 auto;");
                b.OpenComponent<SfTextBox>(49);
                b.AddAttribute(50, "ID", "pdfpassword");
                // Both callbacks are bound. ValueChanged writes PDFPassword, and ValueChange
                // triggers the placeholder validation.
                b.AddAttribute(51, "ValueChange", EventCallback.Factory.Create<ChangedEventArgs>(this, OnPdfPasswordChanged));
                b.AddAttribute(52, "Placeholder", "PDF-Passwort");
                b.AddAttribute(53, "FloatLabelType", FloatLabelType.Always);
                b.AddAttribute(54, "Disabled", !MailingSettings.AttachPDF || !MailingSettings.ProtectPDF);
                b.AddAttribute(55, "Value", MailingSettings.PDFPassword);
                b.AddAttribute(56, "ValueChanged", EventCallback.Factory.Create<string>(this, v => MailingSettings.PDFPassword = v));
                b.AddAttribute(57, "ValueExpression", FieldOf(() => MailingSettings.PDFPassword));
                b.CloseComponent();
                b.CloseElement();
                // The placeholder button uses the same disabled condition as the password box, so
                // tokens can only be inserted while a protected PDF is being attached.
                AddPlaceholderButton(b, 58, "pdfpasswordplaceholder", _items,
                    "margin-top:7px;white-space:nowrap;align-self:flex-end;", OnPasswordPlaceholderSelect,
                    !MailingSettings.AttachPDF || !MailingSettings.ProtectPDF);
                b.CloseElement();
                AddValidation(b, 59, () => MailingSettings.PDFPassword);
                b.CloseElement();
            }
            else
            {
                b.OpenElement(60, "div");
                b.AddAttribute(61, "class", "col-12 col-md-6");
                // The value type is nullable, so the dropdown can show no selection. ShowEditor
                // and OnDefaultTextClick treat null, like any mode they do not list, as
                // MultipleMails.
                b.OpenComponent<SfDropDownList<MailSendingMode?, DropDownListModel>>(62);
                b.AddAttribute(63, "ID", "mailsendingmode");
                b.AddAttribute(64, "Placeholder", "Versandmodus");
                b.AddAttribute(65, "FloatLabelType", FloatLabelType.Always);
                b.AddAttribute(66, "DataSource", (IEnumerable<DropDownListModel>)_sendingModeFields);
                b.AddAttribute(67, "Value", MailingSettings.MailSendingMode);
                b.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<MailSendingMode?>(this, v => MailingSettings.MailSendingMode = v));
                b.AddAttribute(69, "ValueExpression", FieldOf(() => MailingSettings.MailSendingMode));
                b.AddAttribute(70, "ChildContent", (RenderFragment)(list =>
                {
                    list.OpenComponent<DropDownListFieldSettings>(0);
                    list.AddAttribute(1, "Text", "Text");
                    list.AddAttribute(2, "Value", "ValueEnum");
                    list.CloseComponent();
                    list.OpenComponent<DropDownListEvents<MailSendingMode?, DropDownListModel>>(3);
                    list.AddAttribute(4, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<MailSendingMode?, DropDownListModel>>(this, OnMailSendingModeChange));
                    list.CloseComponent();
                }));
                b.CloseComponent();
                AddValidation(b, 71, () => MailingSettings.MailSendingMode);
                b.CloseElement();
            }
            // Test mode is available to every module, so it is outside both branches.
            b.OpenElement(72, "div");
            b.AddAttribute(73, "class", "col-6 col-md-2");
            b.AddAttribute(74, "style", "display: flex; align-items: center;");
            b.OpenComponent<SfSwitch<bool>>(75);
            b.AddAttribute(76, "ID", "testmode");
            b.AddAttribute(77, "Checked", MailingSettings.TestMode);
            b.AddAttribute(78, "CheckedChanged", EventCallback.Factory.Create<bool>(this, v => MailingSettings.TestMode = v));
            b.AddAttribute(79, "CheckedExpression", FieldOf(() => MailingSettings.TestMode));
            b.CloseComponent();
            b.AddMarkupContent(80, " <label for=\"testmode\">Testversand</label>");
            b.CloseElement();
            b.CloseElement();

            // Betreff und Nachrichtentext
            b.OpenElement(81, "div");
            b.AddAttribute(82, "class", "row");
            b.OpenElement(83, "div");
            b.AddAttribute(84, "class", "col-12 col-md-8");
            b.OpenComponent<SfTextBox>(85);
            b.AddAttribute(86, "ID", "subject");
            b.AddAttribute(87, "Placeholder", "Betreff");
            b.AddAttribute(88, "FloatLabelType", FloatLabelType.Always);
            b.AddAttribute(89, "Value", MailingSettings.Subject);
            b.AddAttribute(90, "ValueChanged", EventCallback.Factory.Create<string>(this, v => MailingSettings.Subject = v));
            b.AddAttribute(91, "ValueExpression", FieldOf(() => MailingSettings.Subject));
            b.CloseComponent();
            AddValidation(b, 92, () => MailingSettings.Subject);
            b.CloseElement();
            b.OpenElement(93, "div");
            b.AddAttribute(94, "class", "col-8 col-md-4");
            b.AddAttribute(95, "style", "display:flex;align-items:start;flex-direction:column;justify-content:end;");
            b.OpenComponent<SfButton>(96);
            b.AddAttribute(97, "id", "messageeditor");
            // Opens the shared editor on the main body.
            b.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowEditor(false)));
            b.AddAttribute(99, "type", "button");
            b.AddAttribute(100, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Nachrichtentext der Mail bearbeiten")));
            b.CloseComponent();
            AddValidation(b, 101, () => MailingSettings.Body);
            b.CloseElement();
            b.CloseElement();

            // Extra controls only for Doctors: a single-mail subject with its own placeholder
            // menu, and a second editor button.
            if (ImportType == ProgramModule.Doctors)
            {
                // Betreff und Nachrichtentext einzelner Mails je Teilnehmerin
                b.OpenElement(102, "div");
                b.AddAttribute(103, "class", "row");
                b.OpenElement(104, "div");
                b.AddAttribute(105, "class", "col-12 col-md-8");
                b.OpenElement(106, "div");
                b.AddAttribute(107, "style", "display:flex; align-items:flex-start; gap:6px;");
                b.OpenElement(108, "div");
                b.AddAttribute(109, "style", "flex:1 1 auto;");
                b.OpenComponent<SfTextBox>(110);
                b.AddAttribute(111, "ID", "subjectsingle");
                // The committed change goes through OnMultipleMailsSubjectChanged, which restores
                // the default subject when the field is blank.
                b.AddAttribute(112, "ValueChange", EventCallback.Factory.Create<ChangedEventArgs>(this, OnMultipleMailsSubjectChanged));
                b.AddAttribute(113, "Placeholder", "Betreff für einzelne Mails je Teilnehmerin");
                b.AddAttribute(114, "FloatLabelType", FloatLabelType.Always);
                b.AddAttribute(115, "Value", MailingSettings.MultipleMailsSubject);
                b.AddAttribute(116, "ValueChanged", EventCallback.Factory.Create<string>(this, v => MailingSettings.MultipleMailsSubject = v));
                b.AddAttribute(117, "ValueExpression", FieldOf(() => MailingSettings.MultipleMailsSubject));
                b.CloseComponent();
                b.CloseElement();
                AddPlaceholderButton(b, 118, "subjectsingleplaceholder", _singleSubjectItems,
                    "margin-top:7px;white-space:nowrap;align-self:flex-end;", OnSingleSubjectPlaceholderSelect);
                b.CloseElement();
                AddValidation(b, 119, () => MailingSettings.MultipleMailsSubject);
                b.CloseElement();
                b.OpenElement(120, "div");
                b.AddAttribute(121, "class", "col-8 col-md-4");
                b.AddAttribute(122, "style", "display:flex;align-items:start;flex-direction:column;justify-content:end;");
                b.OpenComponent<SfButton>(123);
                b.AddAttribute(124, "id", "messageeditorsingle");
                // The only caller that opens the editor on MultipleMailsBody.
                b.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowEditor(true)));
                b.AddAttribute(126, "type", "button");
                b.AddAttribute(127, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Nachrichtentext einzelner Mails bearbeiten")));
                b.CloseComponent();
                AddValidation(b, 128, () => MailingSettings.MultipleMailsBody);
                b.CloseElement();
                b.CloseElement();
            }
        }

        /// <summary>
        /// The editor content is rebuilt on each render. Its Value is read through EditorValue, so
        /// switching bodies in ShowEditor also switches what the editor shows.
        /// </summary>
        private void BuildEditorDialogContent(RenderTreeBuilder b)
        {
            b.OpenComponent<DialogTemplates>(0);
            b.AddAttribute(1, "Header", (RenderFragment)(header => header.AddContent(0, EditorTitle)));
            b.AddAttribute(2, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", "mailpreview-editor-wrapper");
                content.OpenComponent<SfRichTextEditor>(2);
                content.AddAttribute(3, "ID", "RT_Editor");
                content.AddAttribute(4, "EnableTabKey", true);
                content.AddAttribute(5, "EnableXhtml", true);
                content.AddAttribute(6, "Height", "100%");
                content.AddAttribute(7, "Value", EditorValue);
                content.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, v => EditorValue = v));
                content.AddAttribute(9, "ValueExpression", FieldOf(() => EditorValue));
                content.AddAttribute(10, "ChildContent", (RenderFragment)BuildEditorSettings);
                // Captures the editor instance every time it renders, keeping EditorRef pointed at
                // the current editor inside the dialog.
                content.AddComponentReferenceCapture(11, editor => EditorRef = (SfRichTextEditor)editor);
                content.CloseComponent();
                // The overlay sits inside the relatively positioned wrapper, so it covers only the
                // editor and not the dialog buttons.
                if (_mailPreviewBusy)
                {
                    content.OpenElement(12, "div");
                    content.AddAttribute(13, "class", "mailpreview-busy-overlay");
                    content.AddMarkupContent(14, "<div class=\"mailpreview-spinner\"></div>");
                    content.OpenElement(15, "div");
                    content.AddAttribute(16, "class", "mailpreview-busy-text");
                    content.AddContent(17, _mailPreviewBusyText);
                    content.CloseElement();
                    content.CloseElement();
                }
                content.CloseElement();
            }));
            b.CloseComponent();

            b.OpenComponent<DialogButtons>(3);
            b.AddAttribute(4, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(0);
                buttons.AddAttribute(1, "Content", "Abbrechen");
                buttons.AddAttribute(2, "IsPrimary", false);
                buttons.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DialogCancelClick));
                buttons.CloseComponent();
                buttons.OpenComponent<DialogButton>(4);
                buttons.AddAttribute(5, "Content", "OK");
                buttons.AddAttribute(6, "IsPrimary", true);
                buttons.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DialogOKClick));
                buttons.CloseComponent();
            }));
            b.CloseComponent();

            b.OpenComponent<DialogEvents>(5);
            // Closed fires however the dialog closes. OnEditorDialogClosed relies on OK and Cancel
            // having already cleared the snapshot.
            b.AddAttribute(6, "Closed", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.CloseEventArgs>(this, OnEditorDialogClosed));
            b.CloseComponent();

            b.OpenComponent<DialogAnimationSettings>(7);
            b.AddAttribute(8, "Effect", DialogEffect.None);
            b.CloseComponent();
        }

        /// <summary>
        /// For Doctors, pasted content is reduced to plain text without prompting. Other modules
        /// are prompted and keep formatting. Images are saved as Blob.
        /// </summary>
        private void BuildEditorSettings(RenderTreeBuilder b)
        {
            bool plainText = ImportType == ProgramModule.Doctors;
            b.OpenComponent<RichTextEditorPasteCleanupSettings>(0);
            b.AddAttribute(1, "Prompt", !plainText);
            b.AddAttribute(2, "PlainText", plainText);
            b.AddAttribute(3, "KeepFormat", !plainText);
            b.CloseComponent();

            b.OpenComponent<RichTextEditorImageSettings>(4);
            b.AddAttribute(5, "SaveFormat", Syncfusion.Blazor.RichTextEditor.SaveFormat.Blob);
            b.CloseComponent();

            b.OpenComponent<RichTextEditorToolbarSettings>(6);
            // Uses the list built once in OnParametersSet. The custom templates below fill the
            // slots named in that list.
            b.AddAttribute(7, "Items", _tools);
            b.AddAttribute(8, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<RichTextEditorCustomToolbarItems>(0);
                toolbar.AddAttribute(1, "ChildContent", (RenderFragment)BuildCustomToolbarItems);
                toolbar.CloseComponent();
            }));
            b.CloseComponent();
        }

        /// <summary>
        /// The three templates render the placeholder menu, the default-text button and the preview
        /// button in the toolbar slots with matching names.
        /// </summary>
        private void BuildCustomToolbarItems(RenderTreeBuilder b)
        {
            b.OpenComponent<RichTextEditorCustomToolbarItem>(0);
            b.AddAttribute(1, "Name", "InsertField");
            b.AddAttribute(2, "Template", (RenderFragment)(item =>
            {
                item.OpenComponent<SfDropDownButton>(0);
                item.AddAttribute(1, "CssClass", "e-tbar-btn e-tbar-btn-text");
                item.AddAttribute(2, "id", "insertField");
                // Follows _editMultipleMailsBody, so the single-mail body also offers participant
                // fields.
                item.AddAttribute(3, "Items", CurrentBodyItems);
                item.AddAttribute(4, "Content", "Platzhalter einfügen");
                item.AddAttribute(5, "ChildContent", (RenderFragment)(events =>
                {
                    events.OpenComponent<DropDownButtonEvents>(0);
                    events.AddAttribute(1, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs>(this, OnMergeFieldSelect));
                    events.CloseComponent();
                }));
                item.CloseComponent();
            }));
            b.CloseComponent();

            b.OpenComponent<RichTextEditorCustomToolbarItem>(3);
            b.AddAttribute(4, "Name", "DefaultText");
            b.AddAttribute(5, "Template", (RenderFragment)(item =>
            {
                item.OpenElement(0, "button");
                item.AddAttribute(1, "type", "button");
                item.AddAttribute(2, "class", "e-tbar-btn e-tbar-btn-text");
                item.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDefaultTextClick));
                item.AddMarkupContent(4, "\r\n                                    Standardtext\r\n                                ");
                item.CloseElement();
            }));
            b.CloseComponent();

            b.OpenComponent<RichTextEditorCustomToolbarItem>(6);
            b.AddAttribute(7, "Name", "MailPreview");
            b.AddAttribute(8, "Template", (RenderFragment)(item =>
            {
                item.OpenElement(0, "button");
                item.AddAttribute(1, "type", "button");
                item.AddAttribute(2, "id", "mailPreview");
                item.AddAttribute(3, "class", "e-tbar-btn e-tbar-btn-text");
                // Disabled while a preview is running, in addition to the guard inside
                // CreateMailPreviewAsync.
                item.AddAttribute(4, "disabled", _mailPreviewBusy);
                item.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateMailPreviewAsync));
                item.AddMarkupContent(6, "<span class=\"e-btn-icon fa-sharp-duotone fa-light fa-envelope-open-text mm-icon-black\"></span>\r\n                                    Mailvorschau\r\n                                ");
                item.CloseElement();
            }));
            b.CloseComponent();
        }

        /// <summary>
        /// Header and text show the chosen field. Date fields offer five date options; other fields
        /// offer whole, first or last characters, with a count box.
        /// </summary>
        private void BuildPasswordDialogContent(RenderTreeBuilder b)
        {
            b.OpenComponent<DialogTemplates>(0);
            b.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.AddContent(0, "Passwort-Baustein: ");
                header.AddContent(1, _pwField);
            }));
            b.AddAttribute(2, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "style", "display:flex; flex-direction:column; gap:10px;");
                content.OpenElement(2, "p");
                content.AddAttribute(3, "style", "margin:0 0 4px 0;");
                content.AddMarkupContent(4, "Wählen Sie, welcher Teil des Feldes ");
                content.OpenElement(5, "strong");
                content.AddContent(6, _pwField);
                content.CloseElement();
                content.AddMarkupContent(7, " in das Passwort übernommen werden soll:");
                content.CloseElement();
                if (_pwIsDate)
                {
                    AddPasswordModeOption(content, 8, "Ganzes Datum (tt.mm.jjjj)", "DateDe");
                    AddPasswordModeOption(content, 9, "Ganzes Datum (ISO, jjjj-mm-tt)", "DateIso");
                    AddPasswordModeOption(content, 10, "Tag (tt)", "Day");
                    AddPasswordModeOption(content, 11, "Monat (mm)", "Month");
                    AddPasswordModeOption(content, 12, "Jahr (jjjj)", "Year");
                }
                else
                {
                    AddPasswordModeOption(content, 13, "Ganzes Feld", "Whole");
                    AddPasswordModeOption(content, 14, "Erste N Zeichen", "First");
                    AddPasswordModeOption(content, 15, "Letzte N Zeichen", "Last");
                    content.OpenElement(16, "div");
                    content.AddAttribute(17, "style", "display:flex; align-items:center; gap:8px;");
                    content.AddMarkupContent(18, "<span>Anzahl Zeichen (N):</span>");
                    content.OpenElement(19, "div");
                    content.AddAttribute(20, "style", "width:110px;");
                    // The count is limited to 1 through 100 and is disabled for Whole.
                    // OnPasswordPlaceholderSelect resets it to 3.
                    content.OpenComponent<SfNumericTextBox<int>>(21);
                    content.AddAttribute(22, "Min", 1);
                    content.AddAttribute(23, "Max", 100);
                    content.AddAttribute(24, "Format", "n0");
                    content.AddAttribute(25, "ShowSpinButton", true);
                    content.AddAttribute(26, "Enabled", _pwModeValue != "Whole");
                    content.AddAttribute(27, "Value", _pwCount);
                    content.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<int>(this, v => _pwCount = v));
                    content.AddAttribute(29, "ValueExpression", FieldOf(() => _pwCount));
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                }
                content.OpenElement(30, "div");
                content.AddAttribute(31, "style", "margin-top:6px; padding:8px; background:#f5f5f5; border-radius:4px;");
                content.AddMarkupContent(32, "\r\n                    Vorschau: ");
                // Recomputed on each render, so the preview follows every change of mode or count.
                content.AddContent(33, PwPreview);
                content.CloseElement();
                content.CloseElement();
            }));
            b.CloseComponent();

            b.OpenComponent<DialogButtons>(3);
            b.AddAttribute(4, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(0);
                buttons.AddAttribute(1, "Content", "Abbrechen");
                buttons.AddAttribute(2, "IsPrimary", false);
                // Cancel only hides the dialog. The password value is left unchanged.
                buttons.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _pwBuilderVisible = false));
                buttons.CloseComponent();
                buttons.OpenComponent<DialogButton>(4);
                buttons.AddAttribute(5, "Content", "Einfügen");
                buttons.AddAttribute(6, "IsPrimary", true);
                buttons.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPasswordBuilderInsert));
                buttons.CloseComponent();
            }));
            b.CloseComponent();

            b.OpenComponent<DialogAnimationSettings>(5);
            b.AddAttribute(6, "Effect", DialogEffect.None);
            b.CloseComponent();
        }

        /// <summary>
        /// Field, operator and compare value in one row, then the Dann and Sonst inputs, each with
        /// its own placeholder menu.
        /// </summary>
        private void BuildConditionDialogContent(RenderTreeBuilder b)
        {
            b.OpenComponent<DialogTemplates>(0);
            b.AddAttribute(1, "Header", (RenderFragment)(header => header.AddMarkupContent(0, "Bedingungsfeld einfügen: WENN")));
            b.AddAttribute(2, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", "row");

                content.OpenElement(2, "div");
                content.AddAttribute(3, "class", "col-12 col-md-5");
                content.OpenComponent<SfDropDownList<string, string>>(4);
                content.AddAttribute(5, "ID", "iffield");
                // Uses _fieldNames, which may include a field name appended for an older chip.
                content.AddAttribute(6, "DataSource", (IEnumerable<string>)_fieldNames);
                content.AddAttribute(7, "Placeholder", "Feldname");
                content.AddAttribute(8, "FloatLabelType", FloatLabelType.Always);
                content.AddAttribute(9, "Value", _ifField);
                content.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _ifField = v));
                content.AddAttribute(11, "ValueExpression", FieldOf(() => _ifField));
                content.CloseComponent();
                content.CloseElement();

                content.OpenElement(12, "div");
                content.AddAttribute(13, "class", "col-12 col-md-4");
                content.OpenComponent<SfDropDownList<ConditionalOperator, OperatorItem>>(14);
                content.AddAttribute(15, "ID", "ifoperator");
                content.AddAttribute(16, "DataSource", (IEnumerable<OperatorItem>)_operatorItems);
                content.AddAttribute(17, "Placeholder", "Vergleich");
                content.AddAttribute(18, "FloatLabelType", FloatLabelType.Always);
                content.AddAttribute(19, "Value", _ifOperator);
                content.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<ConditionalOperator>(this, v => _ifOperator = v));
                content.AddAttribute(21, "ValueExpression", FieldOf(() => _ifOperator));
                content.AddAttribute(22, "ChildContent", (RenderFragment)(list =>
                {
                    list.OpenComponent<DropDownListFieldSettings>(0);
                    list.AddAttribute(1, "Text", "Text");
                    list.AddAttribute(2, "Value", "Value");
                    list.CloseComponent();
                }));
                content.CloseComponent();
                content.CloseElement();

                content.OpenElement(23, "div");
                content.AddAttribute(24, "class", "col-12 col-md-3");
                content.OpenComponent<SfTextBox>(25);
                content.AddAttribute(26, "ID", "ifcomparevalue");
                content.AddAttribute(27, "Placeholder", "Vergleichen mit");
                content.AddAttribute(28, "FloatLabelType", FloatLabelType.Always);
                // The compare box is enabled only for operators that need a value. A value typed
                // earlier stays in _ifCompareValue and is still passed to Build.
                content.AddAttribute(29, "Enabled", ConditionalToken.RequiresValue(_ifOperator));
                content.AddAttribute(30, "Value", _ifCompareValue);
                content.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _ifCompareValue = v));
                content.AddAttribute(32, "ValueExpression", FieldOf(() => _ifCompareValue));
                content.CloseComponent();
                content.CloseElement();

                content.CloseElement();

                // Dann-Text
                content.OpenElement(33, "div");
                content.AddAttribute(34, "style", "margin-top:12px;");
                content.OpenElement(35, "div");
                content.AddAttribute(36, "style", "display:flex; align-items:center; justify-content:space-between; gap:8px;");
                content.OpenElement(37, "label");
                content.AddAttribute(38, "for", IfThenInputId);
                content.AddMarkupContent(39, "Dann diesen Text einfügen:");
                content.CloseElement();
                // The lambda fixes the input ID, so one handler serves both branch inputs.
                AddPlaceholderButton(content, 40, "ifthenplaceholder", _thenItems, "white-space:nowrap;",
                    args => OnBranchPlaceholderSelect(IfThenInputId, args));
                content.CloseElement();
                content.OpenComponent<SfTextBox>(41);
                content.AddAttribute(42, "ID", IfThenInputId);
                content.AddAttribute(43, "Multiline", true);
                content.AddAttribute(44, "style", "height:80px;");
                content.AddAttribute(45, "Value", _ifThenText);
                content.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _ifThenText = v));
                content.AddAttribute(47, "ValueExpression", FieldOf(() => _ifThenText));
                content.CloseComponent();
                content.CloseElement();

                // Sonst-Text
                content.OpenElement(48, "div");
                content.AddAttribute(49, "style", "margin-top:12px;");
                content.OpenElement(50, "div");
                content.AddAttribute(51, "style", "display:flex; align-items:center; justify-content:space-between; gap:8px;");
                content.OpenElement(52, "label");
                content.AddAttribute(53, "for", IfElseInputId);
                content.AddMarkupContent(54, "Sonst diesen Text einfügen:");
                content.CloseElement();
                AddPlaceholderButton(content, 55, "ifelseplaceholder", _elseItems, "white-space:nowrap;",
                    args => OnBranchPlaceholderSelect(IfElseInputId, args));
                content.CloseElement();
                content.OpenComponent<SfTextBox>(56);
                content.AddAttribute(57, "ID", IfElseInputId);
                content.AddAttribute(58, "Multiline", true);
                content.AddAttribute(59, "style", "height:80px;");
                content.AddAttribute(60, "Value", _ifElseText);
                content.AddAttribute(61, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _ifElseText = v));
                content.AddAttribute(62, "ValueExpression", FieldOf(() => _ifElseText));
                content.CloseComponent();
                content.CloseElement();

                content.AddMarkupContent(63, "<p style=\"margin:12px 0 0 0; font-size:0.85em;\">\r\n                In beiden Texten dürfen Platzhalter wie <code>{Nachname}</code> stehen; sie werden beim\r\n                Versand ersetzt. Der fertige Baustein lässt sich später durch Anklicken wieder bearbeiten.\r\n            </p>");
            }));
            b.CloseComponent();

            b.OpenComponent<DialogButtons>(3);
            b.AddAttribute(4, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(0);
                buttons.AddAttribute(1, "Content", "Abbrechen");
                buttons.AddAttribute(2, "IsPrimary", false);
                buttons.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseConditionDialog));
                buttons.CloseComponent();
                buttons.OpenComponent<DialogButton>(4);
                buttons.AddAttribute(5, "Content", "OK");
                buttons.AddAttribute(6, "IsPrimary", true);
                buttons.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConditionDialogOk));
                buttons.CloseComponent();
            }));
            b.CloseComponent();

            b.OpenComponent<DialogAnimationSettings>(5);
            b.AddAttribute(6, "Effect", DialogEffect.None);
            b.CloseComponent();
        }

        /// <summary>
        /// The region gives the helper its own sequence space, so its fixed numbers do not clash
        /// with the caller's. The trailing no-break space keeps the container one line high when no
        /// message is shown.
        /// </summary>
        private static void AddValidation<T>(RenderTreeBuilder builder, int sequence, System.Linq.Expressions.Expression<Func<T>> forField)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "validation-container");
            builder.OpenComponent<ValidationMessage<T>>(2);
            builder.AddAttribute(3, "For", forField);
            builder.CloseComponent();
            builder.AddContent(4, "\u00A0");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shared drop-down button for placeholder menus. Callers pass the menu items, the element
        /// ID, the inline style and the handler; only the password button passes a disabled state.
        /// </summary>
        private void AddPlaceholderButton(RenderTreeBuilder builder, int sequence, string id, List<DropDownMenuItem> items,
            string style, Func<MenuEventArgs, Task> onSelected, bool disabled = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDropDownButton>(0);
            builder.AddAttribute(1, "ID", id);
            builder.AddAttribute(2, "Content", "Platzhalter");
            builder.AddAttribute(3, "IconCss", "fa-sharp-duotone fa-light fa-lg fa-brackets-curly");
            builder.AddAttribute(4, "CssClass", "e-outline e-primary");
            builder.AddAttribute(5, "Items", items);
            builder.AddAttribute(6, "Disabled", disabled);
            builder.AddAttribute(7, "style", style);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DropDownButtonEvents>(0);
                events.AddAttribute(1, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs>(this, onSelected));
                events.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Every option shares the group name and binds to _pwModeValue. The option whose Value
        /// equals the current mode is checked, and choosing one writes its Value back.
        /// </summary>
        private void AddPasswordModeOption(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfRadioButton<string>>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Name", "pwmode");
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "Checked", _pwModeValue);
            builder.AddAttribute(5, "CheckedChanged", EventCallback.Factory.Create<string>(this, v => _pwModeValue = v));
            builder.AddAttribute(6, "CheckedExpression", FieldOf(() => _pwModeValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        #endregion
    }
}
