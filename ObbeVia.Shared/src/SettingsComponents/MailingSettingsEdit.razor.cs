/*
 * Backs a settings editor for outgoing notification mails, built on Syncfusion Blazor components.
 * OnParametersSet picks the recipient fields, placeholder menu, body templates and PDF password
 * pattern from the configured screening system, and fills an empty reply-to address. ShowEditor
 * opens the body dialog and seeds an empty body from the templates; toolbar handlers insert
 * placeholder chips through EditorRef or reset the body. After the first render, the body is
 * passed once through the proxy so its images come back as Base64. Tooltips are resolved by
 * element ID against a fixed list.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.RichTextEditor;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Popups;

namespace ObbeVia.Shared.SettingsComponents
{
    /// <summary>
    /// Component used to edit the mailing settings.
    /// </summary>
    public partial class MailingSettingsEdit : ComponentBase
    {
        /// <summary>
        /// Options for the recipient field, as Text/Value pairs. They are set only in
        /// OnParametersSet, so they stay null until the parameters arrive.
        /// </summary>
        private List<ObbeVia.BO.DropDownListModel> _toFields;
        /// <summary>
        /// Whether the body editor dialog is shown. ShowEditor sets it to true, and both dialog
        /// buttons set it back to false.
        /// </summary>
        private bool _editBody;

        /// <summary>
        /// The mailing settings, which are edited by this component.
        /// </summary>
        [Parameter]
        public ObbeVia.BO.MailingSettings MailingSettings { get; set; }

        /// <summary>
        /// The editor context for the edit form.
        /// </summary>
        [Parameter]
        public EditContext EditContext { get; set; }

        /// <summary>
        /// The settings of ObbeVia.
        /// </summary>
        [Parameter]
        public ObbeVia.BO.Settings Settings { get; set; }

        /// <summary>
        /// The ObbeVia proxy to load the mail body images.
        /// </summary>
        [Inject]
        public IObbeViaProxy Proxy { get; set; }

        /// <summary>
        /// Reference to the rich text editor
        /// </summary>
        public Syncfusion.Blazor.RichTextEditor.SfRichTextEditor EditorRef { get; set; }

        /// <summary>
        /// Title and text of the tooltip being shown, stored by OnTooltipRender. They keep the last
        /// matched entry until another target matches.
        /// </summary>
        private string TipDescription { get; set; }
        private string TipTitle { get; set; }

        /// <summary>
        /// Gets called when the target element is rendered.
        /// </summary>
        /// <param name="args"></param>
        public void OnTooltipRender(TooltipEventArgs args)
        {
            // Looks up the hovered element's ID in _tooltipList. FirstOrDefault gives the first
            // match, or null if none matches.
            var tooltipItem = (from c in _tooltipList where c.ID == args.Target.ID select c).FirstOrDefault();
            if (tooltipItem == null)
            {
                // Setting Cancel suppresses the tooltip for any element without an entry, so no
                // empty or stale tip appears.
                args.Cancel = true;
            }
            else
            {
                TipDescription = tooltipItem.Description;
                TipTitle = tooltipItem.Name;
            }
        }

        /// <summary>
        /// Lifecycle method to set initial values
        /// </summary>
        /// <param name="firstRender"></param>
        /// <returns></returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The Base64 image conversion runs only once, after the first render. Later renders
            // leave the body as it is, so edits are not reloaded.
            if (firstRender)
            {
                // Sends the settings type and the current body to the proxy and replaces the body
                // with the returned HTML, which carries its images as Base64.
                MailingSettings.Body = await Proxy.LoadMailBodyWithBase64Images(MailingSettings.SettingsType, MailingSettings.Body);
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <inheritdoc />
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // An exact, case-sensitive string match on the screening system chooses between two
            // placeholder schemes. Any other value, including null, takes the else branch.
            if (Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
            {
                // In this branch each option's Text and Value are the same name. _mailTemplates
                // and _items are not replaced here, so the field initializers' short placeholder
                // names, such as {{Nachname}}, stay in effect.
                _toFields = new()
                {
                    new(){Text = "Titel", Value = "Titel"},
                    new(){Text = "Namenszusatz", Value = "Namenszusatz"},
                    new(){Text = "Teilort", Value = "Teilort"},
                    new(){Text = "Adresszusatz", Value = "Adresszusatz"},
                };
                // The PDF password pattern is overwritten each time parameters are set. Any value
                // stored in the settings is replaced by this placeholder.
                Settings.MailingHealthySettings.PDFPassword = "{{Geburtsdatum}}";
            }
            else
            {
                // In this branch the displayed Text differs from the stored Value. For example,
                // "Titel" maps to "TeilnehmerinTitel".
                _toFields = new()
                {
                    new(){Text = "Titel", Value = "TeilnehmerinTitel"},
                    new(){Text = "Anschriftenzusatz", Value = "TeilnehmerinAnschriftenzusatz"},
                };
                // Replaces the default templates with versions that use the prefixed placeholder
                // names. The keys stay the same, so ShowEditor and OnDefaultTextClick still find
                // all three.
                _mailTemplates = new(){
                    { "noPDF", "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{TeilnehmerinTitel}}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{TeilnehmerinNachname}}</span></span>,</p><p>am&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{AufnahmeDatum}}</span></span>  wurde bei Ihnen eine\r\nScreening-Mammographie durchgeführt.<br>Wir freuen uns, Ihnen mitteilen zu können,\r\ndass bei Ihrer Mammographie keine Auffälligkeiten festgestellt wurden.<br>Die\r\nBegutachtung erfolgte durch zwei speziell qualifizierte Fachärzte.</p><p>Bitte zeigen Sie diesen Brief Ihrem Frauen- und Hausarzt.<br><br></p><p>Wir wünschen weiterhin beste Gesundheit.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" },
                    { "PDFnoPwd", "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{TeilnehmerinTitel}}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{TeilnehmerinNachname}}</span></span>,</p><p>anbei erhalten Sie das Ergebnis Ihrer Untersuchung vom&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{AufnahmeDatum}}</span></span>.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" },
                    { "PDFwithPwd", "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{TeilnehmerinTitel}}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{TeilnehmerinNachname}}</span></span>,</p><p>anbei erhalten Sie das Ergebnis Ihrer Untersuchung vom&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{AufnahmeDatum}}</span></span>.</p><p>Das Passwort zum Öffnen der PDF-Datei wurde Ihnen bei der Anmeldung in der Praxis mitgeteilt.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" }
                };
                // Replaces the Insert Field menu entries, so the chips inserted by
                // OnMergeFieldSelect use this system's field names.
                _items = new()
                {
                    new() { Text = "TeilnehmerinTitel" },
                    new() { Text = "TeilnehmerinVornamen" },
                    new() { Text = "TeilnehmerinNachname" },
                    new() { Text = "TeilnehmerinStrasseHausnummer" },
                    new() { Text = "TeilnehmerinAnschriftenzusatz" },
                    new() { Text = "TeilnehmerinPLZ" },
                    new() { Text = "TeilnehmerinOrt" },
                    new() { Text = "AufnahmeDatum" },
                    new() { Text = "Mammographieeinheit" }
                };
                // Sets this branch's password pattern, which uses a postcode placeholder instead
                // of a birth-date placeholder.
                Settings.MailingHealthySettings.PDFPassword = "{{TeilnehmerinPLZ}}";
            }
            // Only an empty string is replaced with the practice address. A null reply-to address
            // is left unchanged.
            if (MailingSettings.ReplyToAddress == "")
                MailingSettings.ReplyToAddress = Settings.DatabaseSettings.PracticeMailAddress;
        }

        /// <summary>
        /// OK and Cancel both only hide the dialog. Neither one saves or reverts the body here.
        /// </summary>
        void DialogOKClick(MouseEventArgs obj)
        {
            _editBody = false;
        }
        void DialogCancelClick(MouseEventArgs obj)
        {
            _editBody = false;
        }
        /// <summary>
        /// Opens the body editor. An empty body is first filled from the template that fits the
        /// current PDF options.
        /// </summary>
        private void ShowEditor()
        {
            // A body that already has content is never overwritten here. OnDefaultTextClick is the
            // way to reset it.
            if (string.IsNullOrEmpty(MailingSettings.Body))
            {
                // AttachPDF with ProtectPDF selects "PDFwithPwd", and AttachPDF alone selects
                // "PDFnoPwd". Every case without AttachPDF selects "noPDF", even when ProtectPDF
                // is set.
                if (MailingSettings.AttachPDF && MailingSettings.ProtectPDF)
                    MailingSettings.Body = _mailTemplates["PDFwithPwd"];
                else if (MailingSettings.AttachPDF && !MailingSettings.ProtectPDF)
                    MailingSettings.Body = _mailTemplates["PDFnoPwd"];
                else
                    MailingSettings.Body = _mailTemplates["noPDF"];
            }
            // Set after the body is filled, so the dialog opens with the template already in
            // place.
            _editBody = true;
        }

        /// <summary>
        ///  Occurs when an item (merge field) in the Insert Field DropDowButton is selected.
        /// </summary>
        /// <param name="args"></param>
        public void OnMergeFieldSelect(MenuEventArgs args)
        {
            // Menu items without text are ignored, so no empty {{}} placeholder is inserted.
            if (args.Item.Text is not null)
            {
                string selectedText = args.Item.Text;
                // Builds the same non-editable mention-chip markup that the templates use,
                // followed by a space. For example, choosing "PLZ" inserts a chip containing
                // {{PLZ}}.
                var replaceText = "<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{" + selectedText + "}}</span></span> ";
                // The Undo option lets the insertion be undone from the editor.
                var undo = new ExecuteCommandOption { Undo = true };
                // Inserts at the editor's current position through EditorRef, which must be bound
                // to the rendered editor before a menu item can be selected.
                EditorRef.ExecuteCommandAsync(CommandName.InsertHTML, replaceText, undo);
            }
        }
        /// <summary>
        /// Unlike ShowEditor, this replaces the body even when it already has content. The template
        /// is chosen by the same AttachPDF/ProtectPDF rules.
        /// </summary>
        private void OnDefaultTextClick()
        {
            string replaceText;
            if (MailingSettings.AttachPDF && MailingSettings.ProtectPDF)
                replaceText = _mailTemplates["PDFwithPwd"];
            else if (MailingSettings.AttachPDF && !MailingSettings.ProtectPDF)
                replaceText = _mailTemplates["PDFnoPwd"];
            else
                replaceText = _mailTemplates["noPDF"];
            // Writes the template to MailingSettings.Body directly, not through EditorRef. The
            // whole body is replaced rather than inserted at the cursor.
            MailingSettings.Body = replaceText;
        }

        /// <summary>
        /// Help texts for the form fields. Each ID is compared with the tooltip target's element ID
        /// in OnTooltipRender, and IDs missing from this list get no tooltip.
        /// </summary>
        private List<TooltipModel> _tooltipList = new()
        {
            new()
            {
                // Each entry has an ID, a Name shown as the tooltip title, and a Description shown
                // as its text.
                ID = "tofield", Name = "Empfängerfeld", Description = "Das Feld, das in der E-Mail der Teilnehmering hinterlegt ist. Die Auswahl der zur Verfügung stehenden Felder ist abhängig vom verwendeten Screening-System. Sobald ein explizites Kontaktfeld in den Exporten von MammaSoft und QuadeNo enthalten ist, wird dieses Feld ignoriert werden."
            },
            new()
            {
                ID = "fromname", Name = "Absendername (optional)", Description = "Name, der als Absender der E-Mail angezeigt werden soll. Wir empfehlen den Namen der Screeningeinheit anzugeben."
            },
            new()
            {
                ID = "replyto", Name = "Antwortadresse", Description = "Die E-Mail-Adresse, an die eine E-Mail geschickt wird, wenn die Patientin auf die Benachrichtigungsmail antwortet. Dies sollte die E-Mail-Adresse der Praxis sein, da die Absenderadresse der Benachrichtigungsmails normalerweise als unabhängiges Postfach nicht gelesen wird."
            },
            new()
            {
                ID = "subject", Name = "Betreff", Description = "Betreff der von ObbeVia verschickten E-Mails."
            },
            new()
            {
                ID = "messageeditor", Name = "Nachrichtentext bearbeiten", Description = "Der Text der E-Mail, die an die Teilnehmerin verschickt wird. Dieser kann im Editor angepasst werden. Es können Platzhalter wie {{Titel}} oder {{Nachname}} verwendet werden, die beim Versand durch die entsprechenden Werte ersetzt werden. Die verfügbaren Platzhalten sind abhängig vom verwendeten Screening-System und können aus einen DropDown-Feld ausgewählt und in den Text eingefügt werden."
            },
            new()
            {
                ID = "attachpdf", Name = "PDF anhängen", Description = "Wenn diese Option aktiviert ist, wird die PDF-Datei der Untersuchung an die E-Mail angehängt. Diese PDF-Datei wird aus den Daten der MammaSoft- oder QuadeNo-Exporte generiert auf Basis der Seriendruck-Vorlage erzeugt, die Sie im letzten Schritt DOKUMENTE importieren können."
            },
            new()
            {
                ID = "protectpdf", Name = "PDF schützen", Description = "Wenn diese Option aktiviert ist, wird die PDF-Datei mit einem Passwort geschützt. Das Passwort kann mit der nachfolgenden Einstellung festgelegt werden. In der Betaversion ist das Passwort jedoch noch fest vorgegeben."
            },
            new()
            {
                ID = "pdfpassword", Name = "PDF-Passwort", Description = "Das Passwort, das zum Öffnen der an die Mail angehängten PDF-Datei benötigt wird. Aktuell ist dies festgelegt auf das Geburtsdatum der Patientin im Format TT.MM.JJJJ bei MammaSoft und die PLZ bei QuadeNo."
            },
            new()
            {
                ID = "testmode", Name = "Testmodus", Description = "Im Testmodus werden immer die ersten 10 Benachrichtigungen an die Praxis-E-Mail-Adresse verschickt und 5 weitere an die Adressen fehler1@testmail.example bis fehler5@testmail.example, die nicht existieren und Rückläufer produzieren. Damit kann die Funktion des ObbeVias getestet werden, ohne dass Mailadressen bei den Teilnehmerinnen hinterlegt sein müssen."
            }
        };
        /// <summary>
        /// Default body templates, keyed by PDF mode, using the short placeholder names. They stay
        /// in use unless OnParametersSet takes the branch that replaces them.
        /// </summary>
        private Dictionary<string, string> _mailTemplates = new()
        {
            { "noPDF", "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{Titel}}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{Nachname}}</span></span>,</p><p>am&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{Untersuchungsdatum}}</span></span>  wurde bei Ihnen eine\r\nScreening-Mammographie durchgeführt.<br>Wir freuen uns, Ihnen mitteilen zu können,\r\ndass bei Ihrer Mammographie keine Auffälligkeiten festgestellt wurden.<br>Die\r\nBegutachtung erfolgte durch zwei speziell qualifizierte Fachärzte.</p><p>Bitte zeigen Sie diesen Brief Ihrem Frauen- und Hausarzt.<br><br></p><p>Wir wünschen weiterhin beste Gesundheit.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" },
            { "PDFnoPwd", "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{Titel}}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{Nachname}}</span></span>,</p><p>anbei erhalten Sie das Ergebnis Ihrer Untersuchung vom&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{Untersuchungsdatum}}</span></span>.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" },
            { "PDFwithPwd", "<p>Sehr geehrte Frau <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{Titel}}</span></span> <span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{Nachname}}</span></span>,</p><p>anbei erhalten Sie das Ergebnis Ihrer Untersuchung vom&nbsp;<span contenteditable=\"false\" class=\"e-mention-chip\"><span>{{Untersuchungsdatum}}</span></span>.</p><p>Das Passwort zum Öffnen der PDF-Datei wurde Ihnen bei der Anmeldung in der Praxis mitgeteilt.</p><p>&nbsp;</p><p>Mit freundlichen Grüßen</p><p><br></p><p>Ihr Praxis-Team</p>" }
        };
        /// <summary>
        /// Default placeholder names for the Insert Field menu. They match the placeholders in the
        /// default _mailTemplates, and the same branch of OnParametersSet replaces both together.
        /// </summary>
        private List<DropDownMenuItem> _items = new()
        {
            new() { Text = "Titel" },
            new() { Text = "Vorname" },
            new() { Text = "Nachname" },
            new() { Text = "Namenszusatz" },
            new() { Text = "StrasseHausnummer" },
            new() { Text = "PLZ" },
            new() { Text = "Wohnort" },
            new() { Text = "Geburtsdatum" },
            new() { Text = "Untersuchungsdatum" },
            new() { Text = "MEName" }
        };
        /// <summary>
        /// Toolbar layout of the rich text editor, in display order. Entries with a Command are
        /// built-in editor commands. The two entries with a Name instead are custom items, whose
        /// tooltips describe inserting a placeholder and restoring the default text.
        /// </summary>
        private List<ToolbarItemModel> _tools = new()
        {
            new() { Command = ToolbarCommand.Bold },
            new() { Command = ToolbarCommand.Italic },
            new() { Command = ToolbarCommand.InsertLink },
            new() { Command = ToolbarCommand.Formats },
            new() { Command = ToolbarCommand.FontSize },
            new() { Command = ToolbarCommand.Separator },
            new() { Command = ToolbarCommand.FontColor },
            new() { Command = ToolbarCommand.BackgroundColor },
            new() { Command = ToolbarCommand.Bulletformats },
            new() { Command = ToolbarCommand.Separator },
            new() { Command = ToolbarCommand.InsertQuote },
            new() { Command = ToolbarCommand.Undo },
            new() { Command = ToolbarCommand.ClearFormat },
            new() { Command = ToolbarCommand.CodeBlock },
            new() { Command = ToolbarCommand.Separator },
            new() { Command = ToolbarCommand.Print },
            new() { Command = ToolbarCommand.CreateTable },
            new() { Command = ToolbarCommand.EmojiPicker },
            new() { Command = ToolbarCommand.Separator },
            new() { Name = "InsertField", TooltipText = "Fügt einen Platzhalter ein, der bei der Mailerstellung durch das entsprechende Feld aus der Benachrichtigung ersetzt wird." },
            new() { Name = "DefaultText", TooltipText = "Ersetzt den Nachrichtentext durch einen Standardtext, passend zu Ihren Einstellungen für den Mailversand" },
            new() { Command = ToolbarCommand.Image },
            new() { Command = ToolbarCommand.Separator },
        };
    }
}
