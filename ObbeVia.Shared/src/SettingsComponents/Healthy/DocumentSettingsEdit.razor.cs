using FluentValidation.Results;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using ObbeVia.Proxy;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DocumentEditor;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.SplitButtons;
using ObbeVia.Shared.Services;

namespace ObbeVia.Shared.SettingsComponents.Healthy
{
    /// <summary>
    /// Implements IDisposable only to remove the handler that OnInitialized adds to
    /// EditContext.OnValidationRequested; all other state lives and dies with the component.
    /// </summary>
    public class DocumentSettingsEdit : ComponentBase, IDisposable
    {
        [Inject]
        ILogService _logger { get; set; }
        [Inject]
        IOpenUrlService OpenUrlService { get; set; }
        [Inject]
        IHelpWindowService HelpWindowService { get; set; }
        [Inject]
        SfDialogService DialogService { get; set; }
        [Inject]
        IAppState AppState { get; set; }
        /// <summary>
        /// Server proxy used for settings validation and for every docx round trip: inserting
        /// E-Post fields, inserting the participant table and building preview PDFs. Each call
        /// takes the docx bytes of the current editor content.
        /// </summary>
        [Inject]
        IObbeViaProxy Proxy { get; set; }
        /// <summary>
        /// Used for the folder picker, the save-as dialog of the toolbar download and for resolving
        /// the output folder to a network path. Validation treats an empty string from
        /// GetNetworkPathIfMapped as "not a network path".
        /// </summary>
        [Inject]
        IFolderDialogService FolderDialog { get; set; }
        /// <summary>
        /// Calls script functions by name in the host page (mmUnavailableFonts, mmPreloadFonts,
        /// toggleAddressZone, insertAtCursor, getElementRect and others). Every call goes through
        /// this runtime and is awaited, so a missing function surfaces as an exception at that
        /// call.
        /// </summary>
        [Inject]
        IJSRuntime JS { get; set; }

        /// <summary>
        /// Eintrag der Feldauswahl für ein Datumsfeld: Anzeigetext, Feldcode und der im Editor angezeigte Ersatzwert.
        /// </summary>
        private sealed record DateFieldItem(string Label, string FieldCode, string FieldResult);

        /// <summary>Bildschirmposition eines Elements (Unterkante/links), geliefert von getElementRect.</summary>
        public class ElementRect
        {
            /// <summary>
            /// Deserialized from the result of getElementRect. The toolbar handlers pass Left and
            /// then Top to OpenAsync of the E-Post and preview context menus, so each menu opens at
            /// its toolbar button.
            /// </summary>
            public double Top { get; set; }
            public double Left { get; set; }
        }

        /// <summary>
        /// Created in OnInitialized against the EditContext parameter. The validation handler
        /// clears it at the start of each run and refills it, so messages from an earlier run do
        /// not stay next to the fields.
        /// </summary>
        private ValidationMessageStore _messageStore;
        private bool _focusPending = true;

        /// <summary>
        /// Settings object handed to the editor container. RegisterDocumentFontsCoreAsync replaces
        /// it with a new instance that carries over OptimizeSfdt and ShowRuler and adds the
        /// extended FontFamilies, instead of changing this instance.
        /// </summary>
        DocumentEditorSettingsModel settings = new DocumentEditorSettingsModel { OptimizeSfdt = false, ShowRuler = true };

        /// <summary>Alle im DocumentEditor verfügbaren Schriftarten; wird um die Schriften der geladenen Vorlagen erweitert.</summary>
        string[] _fontFamilies = Array.Empty<string>();
        /// <summary>@font-face-Map für den DocumentEditor: Schriftname -> Quelle der Schriftdatei. Wird erst neu gesetzt (SetCustomFontsAsync), wenn neue Schriftnamen hinzukommen.</summary>
        readonly Dictionary<string, string> _customFonts = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>Bereits geprüfte Schriftnamen, damit jede Schrift nur einmal geprüft wird.</summary>
        readonly HashSet<string> _checkedFonts = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>Drosselt die Prüfung der Schriftart an der Cursorposition auf höchstens einmal pro Sekunde.</summary>
        DateTime _lastSelectionFontCheck = DateTime.MinValue;
        /// <summary>Serialisiert das Laden der Vorlage in den Editor.</summary>
        readonly SemaphoreSlim _templateLoadGate = new(1, 1);

        /// <summary>
        /// Each Id is the exact text that insertAtCursor puts at the caret of the file name field.
        /// OnInitialized appends one more entry whose Id is the bare module label without braces,
        /// so choosing it inserts literal text rather than a placeholder.
        /// </summary>
        List<DropDownMenuItem> _fileNamePlaceholderItems = new List<DropDownMenuItem>
        {
            new DropDownMenuItem() { Text = "Original-Dateiname", Id = "{OriginalDateiname}" },
            new DropDownMenuItem() { Text = "Datum (tt.mm.jjjj)", Id = "{Datum}" },
            new DropDownMenuItem() { Text = "Datum (ISO, jjjj-mm-tt)", Id = "{DatumISO}" },
            new DropDownMenuItem() { Text = "Uhrzeit (HH-mm-ss)", Id = "{Uhrzeit}" },
            new DropDownMenuItem() { Text = "Zeitstempel (jjjj-mm-tt_HH-mm-ss)", Id = "{Zeitstempel}" },
            new DropDownMenuItem() { Text = "Jahr (jjjj)", Id = "{Jahr}" },
            new DropDownMenuItem() { Text = "Monat (mm)", Id = "{Monat}" },
            new DropDownMenuItem() { Text = "Tag (tt)", Id = "{Tag}" }
        };

        /// <summary>
        /// Default merge field names offered in the insert dialog. OnInitialized replaces the whole
        /// array for the doctors module and for certain screening system configurations.
        /// BuildInsertFieldItems applies Distinct, so a name that appears twice here is listed only
        /// once in the dialog.
        /// </summary>
        string[] _mergeFieldItems =
        {
            "ScreeningID",
            "Titel",
            "Vorname",
            "Nachname",
            "Namenszusatz",
            "StrasseHausnummer",
            "Adresszusatz",
            "PLZ",
            "Wohnort",
            "Teilort",
            "Geburtsdatum",
            "Untersuchungsdatum",
            "MEName",
            "MEName"
        };

        /// <summary>
        /// Data source of the insert dialog drop-down, rebuilt on each opening. It holds the
        /// distinct merge fields, then optionally the participant table entry, then the date labels
        /// in that order; SelectNextMergeField cycles through this same list.
        /// </summary>
        private List<string> _insertFieldItems = new();
        /// <summary>
        /// Kept next to the label list so that InsertSelectedMergeFieldAsync can map a chosen label
        /// back to its TIME field code and display text; any label not found here is inserted as a
        /// MERGEFIELD.
        /// </summary>
        private List<DateFieldItem> _dateFieldItems = new();


        /// <summary>
        /// Looked up by element ID in OnTooltipRender. OnInitialized overwrites index 2, the
        /// outputpath entry, for server installations and appends the doctor-only entries, so the
        /// order of the first entries must stay as it is.
        /// </summary>
        List<TooltipModel> _tooltipList = new List<TooltipModel>
        {
            new TooltipModel() {ID = "outputtype", Name = "Ausgabeart", Description = "Wählen Sie hier aus, ob die Druckdokumente als PDF, CSV oder in beiden Formaten ausgegeben werden sollen." },
            new TooltipModel() {ID = "sorting", Name = "Sortierung der Ausgabe", Description = "Legen Sie hier fest, in welcher Reihenfolge die Datensätze in der Druckausgabe (CSV/PDF) erscheinen. Sortiert wird bei Teilnehmerinnen-Benachrichtigungen nach der Teilnehmerin-Adresse und bei Arzt-Benachrichtigungen nach der Arzt-Adresse." },
            new TooltipModel() {ID = "outputpath", Name = "Ausgabepfad", Description = "Geben Sie hier den Pfad an, in dem die Druckdokumente entweder als PDF und/oder als CSV-Datei gespeichert werden sollen. Den Dateinamen legen Sie im Feld \"Dateiname der Druckausgabe\" fest. Sofern bereits eine Datei mit gleichem Namen existiert, wird eine fortlaufende Nummer angehängt." },
            new TooltipModel() {ID = "outputfilename", Name = "Dateiname der Druckausgabe", Description = "Legen Sie hier fest, wie die erzeugten CSV-/PDF-Dateien benannt werden. Über die Schaltfläche \"Platzhalter\" können Sie an der Cursorposition Platzhalter einfügen, z. B. für den Originaldateinamen, Datum, Uhrzeit oder einen Zeitstempel. Diese werden beim Erstellen der Datei durch die aktuellen Werte ersetzt."},
            new TooltipModel() {ID = "doceditor", Name = "Dokumententext für PDF bearbeiten", Description = "Hier können Sie den Text des Serienbriefes bearbeiten. Der Editor kann Serienbriefe von Microsoft Word öffnen und bietet Ihnen die Möglichkeit, das Layout des Dokuments anzupassen. Sie können Platzhalter für Seriendruckfelder einfügen und das Dokument anschließend als Vorlage speichern." },
        };

        /// <summary>
        /// Toolbar of the document editor. Plain strings are built-in items that the editor handles
        /// itself. The CustomToolbarItemModel entries carry the Ids that OnToolbarClick switches
        /// on, and getElementRect uses the epostMenu and previewMenu Ids to place the context menus
        /// under their buttons.
        /// </summary>
        private List<object> Items = new List<object>()
        {
            "New",
            "Open",
            new CustomToolbarItemModel()
            {
                Id = "save",
                Text = "Download",
                PrefixIcon = "fa-sharp-duotone fa-light fa-arrow-down-to-bracket mm-icon-black",
                TooltipText = "Vorlage als Word-Datei auf der Festplatte speichern"
            },
            new CustomToolbarItemModel()
            {
                Id = "previewMenu",
                Text = "Vorschau",
                PrefixIcon = "fa-sharp-duotone fa-light fa-eye mm-icon-black",
                TooltipText = "Vorschau mit Musterdaten als PDF erzeugen und im Standard-PDF-Programm öffnen"
            },
            "Separator",
            "Undo",
            "Redo",
            "Separator",
            new CustomToolbarItemModel()
            {
                Id = "insertField",
                PrefixIcon = "fa-sharp-duotone fa-light fa-brackets-curly mm-icon-black",
                Text = "Seriendruck"
            },
            new CustomToolbarItemModel()
            {
                Id = "printBookmark",
                PrefixIcon = "fa-sharp-duotone fa-light fa-print mm-icon-black",
                Text = "Drucktext"
            },
            new CustomToolbarItemModel()
            {
                Id = "mailBookmark",
                PrefixIcon = "fa-sharp-duotone fa-light fa-envelope mm-icon-black",
                Text = "Mailtext"
            },
            new CustomToolbarItemModel()
            {
                Id = "epostMenu",
                PrefixIcon = "epost-icon",
                Text = "E-Post",
                TooltipText = "E-Post-Optionen"
            },
            "Image",
            "Table",
            "Break",
            "Separator",
            "Header",
            "Footer",
            "PageSetup",
            "PageNumber",
            "Separator",
            "LocalClipboard"
        };

        /// <summary>
        /// Options for the output type drop-down. RenderDropDown maps Text to the shown label and
        /// ValueEnum to the bound value through DropDownListFieldSettings. The same mapping applies
        /// to the sorting and print mode lists below.
        /// </summary>
        List<DropDownListModel> outputs = new List<DropDownListModel>
        {
            new DropDownListModel() { Text = "CSV", ValueEnum = DocumentOutputType.CSV },
            new DropDownListModel() { Text = "PDF", ValueEnum = DocumentOutputType.PDF },
            new DropDownListModel() { Text = "Beides", ValueEnum = DocumentOutputType.Both },
        };

        List<DropDownListModel> sortings = new List<DropDownListModel>
        {
            new DropDownListModel() { Text = "keine Sortierung", ValueEnum = DocumentSorting.None },
            new DropDownListModel() { Text = "PLZ, Nachname, Vorname", ValueEnum = DocumentSorting.PlzNachnameVorname },
            new DropDownListModel() { Text = "Nachname, Vorname", ValueEnum = DocumentSorting.NachnameVorname },
        };

        /// <summary>
        /// Rendered only in the doctors module. Choosing ListExams makes ListPdfRequired true, so
        /// the next render shows the second editor button for the list template.
        /// </summary>
        private List<DropDownListModel> _outputModes = new List<DropDownListModel>
        {
            new DropDownListModel() { Text = "Arzt erhält für jede Untersuchung eine einzelne PDF-Seite", ValueEnum = DocumentOutputMode.SingleExams },
            new DropDownListModel() { Text = "Arzt erhält ein Anschreiben mit einer Tabelle aller Untersuchungen", ValueEnum = DocumentOutputMode.ListExams },
        };

        /// <summary>
        /// Maps the remainder of an HA or FA merge field name, with hyphens removed, to the
        /// matching doctor field. Lookup ignores case. Example: "HA-Strasse-Hausnummer" leaves
        /// "Strasse-Hausnummer", which becomes the key "StrasseHausnummer" and maps to
        /// "ArztStrasseHnr".
        /// </summary>
        private static readonly Dictionary<string, string> _haFaToArztFieldMap = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Titel"] = "ArztTitel",
            ["Vorname"] = "ArztVorname",
            ["Nachname"] = "ArztNachname",
            ["Namenszusatz"] = "ArztNamenszusatz",
            ["AnredeKollegial"] = "ArztAnredeKollegial",
            ["AnredeFoermlich"] = "ArztAnredeFoermlich",
            ["Telefon"] = "ArztTelefon",
            ["Fax"] = "ArztFax",
            ["Mail"] = "ArztMail",
            ["StrasseHausnummer"] = "ArztStrasseHnr",
            ["PLZ"] = "ArztPLZ",
            ["Ort"] = "ArztOrt",
            ["StandortName"] = "ArztStandortName"
        };

        /// <summary>
        /// Field names renamed as a whole. CheckMergeFieldsAsync looks them up only when a name
        /// does not match the HA/FA pattern. Lookup ignores case, while the replacement dictionary
        /// there keeps the document's own spelling as its key.
        /// </summary>
        private static readonly Dictionary<string, string> _mergeReplaceFieldMap = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Anschriftenzeile1"] = "ArztAnschriftenzeile1",
            ["Anschriftenzeile2"] = "ArztAnschriftenzeile2",
            ["ArztStrasseHausnummer"] = "ArztStrasseHnr"
        };

        /// <summary>
        /// Edited in place. Every input writes straight into this object; the OK button of the
        /// editor dialog stores the docx bytes in Template or ListTemplate, and validation may
        /// replace OutputFolder with its resolved network path.
        /// </summary>
        [Parameter]
        public DocumentSettings DocumentSettings { get; set; }

        /// <summary>
        /// Must be set before initialization. OnInitialized builds the message store from it and
        /// subscribes to OnValidationRequested, and Dispose unsubscribes from the same instance.
        /// </summary>
        [Parameter]
        public EditContext EditContext { get; set; }

        /// <summary>
        /// Selects the module. Doctors get the print mode, the combine switch, the list template,
        /// the HA/FA field check and their own merge field lists; the value also picks the module
        /// label for the file name placeholder and is sent with each proxy call.
        /// </summary>
        [Parameter]
        public ProgramModule ImportType { get; set; }

        /// <summary>
        /// Whole settings object. It goes to the proxy validator, and ListPdfRequired reads the
        /// doctors' mailing mode from it.
        /// </summary>
        [Parameter]
        public Settings Settings { get; set; }

        public SfTextBox txtOutputPath { get; set; }
        public SfTextBox txtOutputFileName { get; set; }
        public SfDialog DocEditorDialog { get; set; }
        /// <summary>
        /// Captured by the render tree. It is null until the dialog content has rendered, which is
        /// why the editor methods check it before each use.
        /// </summary>
        public SfDocumentEditorContainer DocEditorRef { get; set; }
        private SfContextMenu<MenuItem> EPostMenu { get; set; }

        private SfContextMenu<MenuItem> PreviewMenu { get; set; }

        /// <summary>
        /// The label and icon of the first E-Post menu item follow _addressZoneVisible.
        /// RenderContextMenus reads them at render time, so the StateHasChanged after toggling
        /// updates the entry.
        /// </summary>
        private string AddressZoneMenuText => _addressZoneVisible ? "Adressbereiche ausblenden" : "Adressbereiche einblenden";

        private string AddressZoneIcon => _addressZoneVisible ? "fa-sharp-duotone fa-light fa-eye" : "fa-sharp-duotone fa-light fa-eye-slash";

        /// <summary>
        /// Check marks for E-Post fields inserted in this editor session. The flags behind them are
        /// set only after a successful reload and are cleared each time the editor dialog opens.
        /// </summary>
        private string SeitentrennerIcon => _seitentrennerInserted ? CheckIcon : "";

        private string AbsenderIcon => _absenderInserted ? CheckIcon : "";

        private string EmpfaengerIcon => _empfaengerInserted ? CheckIcon : "";

        /// <summary>
        /// Die Listen-PDF-Vorlage wird benötigt, wenn der Druckmodus ein Anschreiben mit Tabelle vorsieht
        /// oder der Arzt-Mailversand die Liste verschickt.
        /// </summary>
        private bool ListPdfRequired =>
            DocumentSettings.OutputMode == DocumentOutputMode.ListExams
            || DoctorsMailing?.MailSendingMode == MailSendingMode.SingleMailListPdf;

        /// <summary>
        /// First mailing settings entry of the doctors type, or null when Settings or its list is
        /// missing. In that case ListPdfRequired depends only on OutputMode.
        /// </summary>
        private MailingSettings DoctorsMailing =>
            Settings?.MailingSettingsList?.FirstOrDefault(m => m.SettingsType == ProgramModule.Doctors);

        /// <summary>
        /// Text shown under the spinner. Each round trip sets it before raising _epostBusy, so the
        /// overlay shows the message of the current operation.
        /// </summary>
        private string _busyText = "";

        /// <summary>
        /// Bound to Visible of the editor dialog. ShowEditor sets it only after the position
        /// refresh, and OK, Cancel and the dialog's own VisibleChanged clear it.
        /// </summary>
        private bool _editTemplate;
        /// <summary>
        /// Shows the busy overlay in RenderEditorContent. It is used by every server round trip
        /// (E-Post field, participant table, preview), and each one clears it in a finally block.
        /// </summary>
        private bool _epostBusy;
        /// <summary>
        /// True while LoadTemplateIntoEditorAsync holds the gate. During that time
        /// OnDocumentChanged skips its SFDT font scan, since the fonts were already taken from the
        /// docx, and RegisterSelectedFontAsync returns early.
        /// </summary>
        private bool _templateLoading;
        /// <summary>
        /// Mirrors whether the script-drawn address zones are shown. It is reset to false on each
        /// dialog opening, and RefreshAddressZonesAsync and OnContentChanged do nothing while it is
        /// false.
        /// </summary>
        private bool _addressZoneVisible;
        /// <summary>
        /// German culture for the date examples, so the pattern "d. MMMM yyyy" yields German month
        /// names in the label and the field result.
        /// </summary>
        private static readonly CultureInfo _de = CultureInfo.GetCultureInfo("de");
        // Kurzer Zeitraum nach dem Öffnen der Vorschlagsliste, in dem Enter noch zum Öffnen gehört
        // (siehe OnMergeFieldKeyDown).
        private static readonly TimeSpan _popupSettleTime = TimeSpan.FromMilliseconds(200);
        // Merkt, welche E-Post-Felder in dieser Editorsitzung eingefügt wurden (Häkchen im E-Post-Menü).
        private bool _seitentrennerInserted;
        private bool _absenderInserted;
        private bool _empfaengerInserted;
        /// <summary>
        /// Cache key of TemplateHasEPostSeparator, compared by reference. Each newly assigned
        /// template array is scanned once, and later renders reuse _separatorCheckResult.
        /// </summary>
        private byte[] _separatorCheckedTemplate;
        private bool _separatorCheckResult;
        private const string CheckIcon = "fa-sharp-duotone fa-light fa-check";
        /// <summary>
        /// Pseudo entry in the insert list. It is not a merge field; choosing it starts the
        /// server-side table insertion instead of InsertFieldAsync.
        /// </summary>
        private const string ParticipantTableItem = "[Teilnehmerinnen-Tabelle]";
        /// <summary>
        /// Compared after NormalizeFieldName, so variants with hyphens, spaces, missing underscores
        /// or other casing still count as this field.
        /// </summary>
        private const string AllParticipantsFieldName = "Alle_Teilnehmerinnen_des_Arztes";
        private bool _showInsertFieldDialog;
        /// <summary>
        /// DOM id of the "Einfügen" button. The footer markup and mmFocusInsertFieldButton both use
        /// it, so the two must stay identical.
        /// </summary>
        private const string InsertButtonId = "insertFieldInsertBtn";
        // Fokus einmalig setzen: beim nächsten Aufruf von OnAfterRenderAsync, damit der Fokus nicht
        // dauerhaft auf dem Button festgehalten wird.
        private bool _focusInsertButtonPending;
        // Ist die Vorschlagsliste gerade geöffnet?
        private bool _mergeFieldPopupOpen;
        /// <summary>
        /// Captured drop-down reference. OnInsertButtonKeyDown uses it to move focus into the list
        /// and open its popup with the arrow keys.
        /// </summary>
        private SfDropDownList<string, string> MergeFieldDropDown { get; set; }
        // Zeitpunkt, zu dem die Vorschlagsliste geöffnet wurde; ein Enter kurz danach gehört noch zum Öffnen.
        private DateTime _mergeFieldPopupOpenedAt;
        // Merkt beim Enter in der geöffneten Liste, dass die gewählte Zeile eingefügt werden soll. Die
        // Auswahl liegt erst beim Schließen der Liste vor, daher wird erst in OnMergeFieldPopupClosed eingefügt.
        private bool _insertAfterPopupClose;

        /// <summary>
        /// Current drop-down value. ShowInsertFielddialog sets it to the first entry, or to an
        /// empty string when the list is empty, in which case InsertSelectedMergeFieldAsync returns
        /// without inserting.
        /// </summary>
        private string _selectedMergeField { get; set; }

        /// <summary>
        /// Set in OnTooltipRender just before the tooltip content template renders TipTitle and
        /// TipDescription.
        /// </summary>
        private string TipDescription { get; set; }

        private string TipTitle { get; set; }

        /// <summary>
        /// The tooltip target selector matches every .e-control and .e-ddl element in the form.
        /// Setting Cancel for IDs without an entry keeps those controls from showing an empty or
        /// stale tooltip.
        /// </summary>
        public void OnTooltipRender(TooltipEventArgs args)
        {
            var tip = _tooltipList.FirstOrDefault(c => c.ID == args.Target.ID);
            if (tip == null)
            {
                args.Cancel = true;
                return;
            }
            TipDescription = tip.Description;
            TipTitle = tip.Name;
        }

        /// <summary>
        /// Prüft (mit Zwischenspeicher je Vorlage), ob die Briefvorlage einen Serienbrief-Trenner enthält.
        /// </summary>
        private bool TemplateHasEPostSeparator()
        {
            // A separator inserted in this editor session counts even though it is only stored in
            // Template after OK.
            if (_seitentrennerInserted)
            {
                return true;
            }
            var template = DocumentSettings.Template;
            // Runs on every render of the settings form while combining is on. The docx is scanned
            // only when a different array is assigned, for example after OK or on first use.
            if (template != _separatorCheckedTemplate)
            {
                _separatorCheckedTemplate = template;
                _separatorCheckResult = DocxEPostSeparator.Contains(template);
            }
            return _separatorCheckResult;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            _messageStore = new ValidationMessageStore(EditContext);
            // Builds the editor's font list from the catalog plus the font names read from both
            // stored templates. Fonts used in a template thus appear in the font picker before
            // that template is opened, and a null template contributes no names.
            _fontFamilies = FontCatalog.GetFontFamilies(DocxFontReader.GetFontNames(DocumentSettings?.Template)
                .Concat(DocxFontReader.GetFontNames(DocumentSettings?.ListTemplate)));
            settings.FontFamilies = _fontFamilies;
            // Label for the extra file name placeholder. Any module other than Abnormal or Doctors
            // gets "unauffällig".
            var moduleLabel = ImportType switch
            {
                ProgramModule.Abnormal => "auffällig",
                ProgramModule.Doctors => "Ärzte",
                _ => "unauffällig"
            };
            _fileNamePlaceholderItems.Add(new DropDownMenuItem() { Text = $"Modulbezeichnung (\"{moduleLabel}\")", Id = moduleLabel });

            // In the server variant the output path must be reachable from client and server, so
            // the outputpath tooltip at index 2 is replaced with a text about network paths.
            if (AppState.AppType == MMAppType.Server)
            {
                _tooltipList[2] = new TooltipModel() { ID = "outputpath", Name = "Ausgabepfad", Description = "Geben Sie hier den Netzwerkpfad an, auf dem der Server die Druckdokumente entweder als PDF und/oder als CSV-Datei speichern soll. Das Netzlaufwerk muss sowohl vom Client, als auch vom Server aus erreichbar sein." };
            }

            if (ImportType == ProgramModule.Doctors)
            {
                // Einstellungen ohne Angabe (älter als dieses Feature) entsprechen dem bisherigen
                // Verhalten: eine Seite je Teilnehmerin.
                if (DocumentSettings.OutputMode == DocumentOutputMode.NeverList)
                {
                    DocumentSettings!.OutputMode = DocumentOutputMode.SingleExams;
                }

                // Doctor-only tooltip entries. Their IDs match controls that RenderSettingsForm
                // renders only for this module.
                _tooltipList.Add(new TooltipModel() { ID = "outputmode", Name = "Druckmodus", Description = "Legen Sie fest, wie Druck-PDFs für Ärzte erstellt werden: als einzelne Seite pro Teilnehmerin oder als Anschreiben mit einer Tabelle aller Teilnehmerinnen pro Arzt. Für das Anschreiben mit Tabelle wird zusätzlich die Listen-PDF-Vorlage benötigt." });
                _tooltipList.Add(new TooltipModel() { ID = "epostcombine", Name = "Briefe eines Arztes zusammenfassen", Description = "Nur für den E-Postbrief: Der Serienbrief-Trenner bleibt dann nur im ersten Brief eines Arztes stehen, sodass die Deutsche Post alle Blätter dieses Arztes in EINEN Umschlag steckt, statt je Untersuchung einen eigenen Brief zu verschicken. Die Einstellung greift überall dort, wo einzelne Seiten je Teilnehmerin gedruckt werden - also je nach Druckmodus oben oder nach einem abweichenden Druckmodus einzelner Ärzte. Beim Listendruck bleibt sie ohne Wirkung, dort entsteht ohnehin ein Brief je Arzt. Zusammengefasst wird je Arzt-Adresse eines Drucklaufs. Hat ein Arzt sehr viele Untersuchungen, entsteht entsprechend eine dicke Sendung - achten Sie auf die Seitenobergrenze Ihres E-Post-Tarifs. Die Fußzeile zählt unverändert je Blatt, nicht je Sendung. Ohne Seitentrenner in der Vorlage bleibt die Einstellung wirkungslos." });
                _tooltipList.Add(new TooltipModel() { ID = "listdoceditorbtn", Name = "Dokumententext für Listen-PDF bearbeiten", Description = "Hier bearbeiten Sie die Vorlage für die Listen-PDF (eine Liste aller Teilnehmerinnen pro Arzt). Die Teilnehmerinnen-Tabelle fügen Sie über den Seriendruck-Dialog (Auswahl \"Teilnehmerinnen-Tabelle\") ein." });
            }

            // The merge field list depends on the module and the configured screening system.
            // Doctor lists put the doctor fields first; BuildInsertFieldItems relies on that to
            // place the participant table entry right after the last leading "Arzt" field.
            if (ImportType == ProgramModule.Doctors && AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
            {
                _mergeFieldItems =
                [
                    "ArztTitel",
                    "ArztVorname",
                    "ArztNachname",
                    "ArztNamenszusatz",
                    "ArztStandortName",
                    "ArztAnredeKollegial",
                    "ArztAnredeFoermlich",
                    "ArztTelefon",
                    "ArztFax",
                    "ArztMail",
                    "ArztStrasseHnr",
                    "ArztPLZ",
                    "ArztOrt",
                    "ScreeningID",
                    "Titel",
                    "Vorname",
                    "Nachname",
                    "Namenszusatz",
                    "StrasseHausnummer",
                    "Adresszusatz",
                    "PLZ",
                    "Wohnort",
                    "Teilort",
                    "Geburtsdatum",
                    "Untersuchungsdatum",
                    "DrüsenkörperdichteRechts",
                    "DrüsenkörperdichteLinks",
                    "MEName"
                ];
            }
            else if (ImportType == ProgramModule.Doctors && AppState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo")
            {
                _mergeFieldItems =
                [
                    "ArztAnschriftenzeile1",
                    "ArztAnschriftenzeile2",
                    "ArztTitel",
                    "ArztZwischenTitel",
                    "ArztVorname",
                    "ArztNachname",
                    "ArztStrasseHnr",
                    "ArztPLZ",
                    "ArztOrt",
                    "Screeningfallnummer",
                    "TeilnehmerinTitel",
                    "TeilnehmerinVornamen",
                    "TeilnehmerinNachname",
                    "TeilnehmerinStrasseHausnummer",
                    "TeilnehmerinAnschriftenzusatz",
                    "TeilnehmerinPLZ",
                    "TeilnehmerinOrt",
                    "TeilnehmerinGeburtsdatum",
                    "AufnahmeDatum",
                    "Mammographieeinheit",
                    "Gewebedichte"
                ];
            }
            else if (AppState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo")
            {
                // Non-doctor modules with this screening system get participant fields only. Any
                // other configuration keeps the default array.
                _mergeFieldItems =
                [
                    "Screeningfallnummer",
                    "TeilnehmerinTitel",
                    "TeilnehmerinVornamen",
                    "TeilnehmerinNachname",
                    "TeilnehmerinStrasseHausnummer",
                    "TeilnehmerinAnschriftenzusatz",
                    "TeilnehmerinPLZ",
                    "TeilnehmerinOrt",
                    "AufnahmeDatum",
                    "Mammographieeinheit"
                ];
            }

            // Runs whenever EditContext.Validate() is called. The event cannot be awaited, so
            // ValidateAsync waits on _validationCompletionSource instead. The finally block
            // completes that source with false on any exception and also when EditContext is null.
            _validationRequestedHandler = async (_, args) =>
            {
                bool validationResult = false;
                try
                {
                    if (EditContext is not null)
                    {
                        // Cleared before the slow network lookup, so messages from the previous
                        // run disappear at once. StateHasChanged runs through InvokeAsync because
                        // this handler may continue off the renderer's context.
                        _messageStore.Clear();
                        await InvokeAsync(StateHasChanged);

                        // Resolved on the thread pool. An empty result means the folder is not a
                        // network path; otherwise OutputFolder is replaced with the resolved path,
                        // for example a mapped drive letter with its UNC form, before the proxy
                        // sees it.
                        string uncPath = await Task.Run(() => FolderDialog.GetNetworkPathIfMapped(DocumentSettings!.OutputFolder));

                        ValidationResult result;
                        if (uncPath == "")
                        {
                            var outputFolderField = new FieldIdentifier(DocumentSettings!, nameof(DocumentSettings.OutputFolder));
                            _messageStore.Add(outputFolderField, "Der Ausgabepfad ist kein Netzwerkpfad!");
                        }
                        else
                        {
                            DocumentSettings.OutputFolder = uncPath;
                        }

                        // Server validation runs even when the path check failed, so the user sees
                        // all messages of one run together.
                        result = await Proxy.ValidateDocumentSettingsAsync(DocumentSettings!, Settings);
                        if (result.Errors.Any())
                        {
                            foreach (var item in result.Errors)
                            {
                                // Errors without a property name are attached to the output folder
                                // field, so they still show up next to a visible control.
                                var field = item.PropertyName ?? nameof(DocumentSettings.OutputFolder);
                                var identifier = new FieldIdentifier(DocumentSettings!, field);
                                _messageStore.Add(identifier, item.ErrorMessage);
                                _logger.Log(MMLogLevel.Warning, $"Dokument-Validierung fehlgeschlagen ({ImportType}): {field}: {item.ErrorMessage}");
                            }
                        }
                        EditContext.NotifyValidationStateChanged();
                        // Valid only when the server reported no errors and the folder resolved to
                        // a network path. For example, server-valid settings with a local folder
                        // still return false.
                        validationResult = result.IsValid && uncPath != "";
                    }
                }
                catch (Exception ex)
                {
                    validationResult = false;
                    _logger.Log(MMLogLevel.Error, "Fehler bei der Dokument-Validierung", ex);
                }
                finally
                {
                    // TrySetResult does nothing on a source that has already completed. The null
                    // check covers validation started by something other than ValidateAsync,
                    // before any source exists.
                    _validationCompletionSource?.TrySetResult(validationResult);
                }
            };
            EditContext.OnValidationRequested += _validationRequestedHandler;
        }

        /// <summary>
        /// Removes the handler so that the EditContext, which the parent owns, stops calling into
        /// this component after it is gone.
        /// </summary>
        public void Dispose()
        {
            if (_validationRequestedHandler is not null)
            {
                EditContext.OnValidationRequested -= _validationRequestedHandler;
            }
        }

        /// <summary>
        /// Stored so that Dispose can remove exactly the delegate that OnInitialized added.
        /// </summary>
        private EventHandler<ValidationRequestedEventArgs> _validationRequestedHandler;
        /// <summary>
        /// Replaced on every ValidateAsync call. The handler completes whichever instance is
        /// current when its awaits finish.
        /// </summary>
        private TaskCompletionSource<bool> _validationCompletionSource;

        /// <summary>
        /// Validiert die Dokumenteneinstellungen (über den EditContext) und liefert das Ergebnis zurück.
        /// </summary>
        public async Task<bool> ValidateAsync()
        {
            // A new source per call. Validate() raises OnValidationRequested synchronously, and
            // the handler completes the source after its network and proxy awaits.
            _validationCompletionSource = new TaskCompletionSource<bool>();
            EditContext.Validate();
            // Die Validierung enthält einen potenziell langsamen Netzwerkcall (UNC-Pfad prüfen).
            // Timeout, damit das Speichern nicht ewig wartet, falls die Validierung hängt.
            var completed = await Task.WhenAny(_validationCompletionSource.Task, Task.Delay(TimeSpan.FromSeconds(90)));
            if (completed != _validationCompletionSource.Task)
            {
                _logger.Log(MMLogLevel.Error, "Dokument-Validierung ohne Ergebnis (Timeout) – Speichern abgebrochen.");
                return false;
            }
            // The source has already completed at this point, so this returns the handler's result
            // without waiting.
            return await _validationCompletionSource.Task;
        }
        private async void DialogOKClick(MouseEventArgs obj)
        {
            // Commits the editor content. A list template without the participant table region is
            // refused and the dialog stays open; otherwise the editor saves as base64 docx, and
            // the decoded bytes go to ListTemplate or Template depending on _editingListPdf before
            // the dialog closes.
            if (_editingListPdf && !await EnsureListPdfMergeFieldsAsync())
            {
                return;
            }
            var template = await DocEditorRef.DocumentEditor.SaveAsBlobAsync(FormatType.Docx);
            var docbytes = Convert.FromBase64String(template);
            if (_editingListPdf)
            {
                DocumentSettings!.ListTemplate = docbytes;
            }
            else
            {
                DocumentSettings!.Template = docbytes;
            }
            docbytes = null;
            _editTemplate = false;
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Die Listen-PDF-Vorlage muss die Teilnehmerinnen-Tabelle tragen, sonst erstellt der
        /// Listendruck scheinbar erfolgreich Briefe ohne Teilnehmerinnendaten. Liefert false bei
        /// fehlender Tabelle – das Dokument bleibt dann unverändert geöffnet.
        /// </summary>
        private async Task<bool> EnsureListPdfMergeFieldsAsync()
        {
            // Checks the serialized SFDT text rather than the docx. The regex takes the token
            // after MERGEFIELD up to whitespace, a backslash or a quote. For example, "MERGEFIELD
            // TableStart:Teilnehmerinnen \* MERGEFORMAT" yields "TableStart:Teilnehmerinnen".
            var sfdt = await DocEditorRef.DocumentEditor.SerializeAsync();
            var fieldNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match match in Regex.Matches(sfdt, @"MERGEFIELD\s+([^\s\\""]+)", RegexOptions.IgnoreCase))
            {
                fieldNames.Add(match.Groups[1].Value);
            }
            // Both the start and the end marker of the participant region must be present; case is
            // ignored by the set.
            if (fieldNames.Contains("TableStart:Teilnehmerinnen") && fieldNames.Contains("TableEnd:Teilnehmerinnen"))
            {
                return true;
            }
            await DialogService.AlertAsync(null, "Teilnehmerinnen-Tabelle fehlt", new DialogOptions
            {
                CssClass = "dialog-warning",
                ChildContent = builder =>
                {
                    builder.AddMarkupContent(0, """
                        <p>
                            Die Vorlage enthält keine Teilnehmerinnen-Tabelle.<br>
                            Fügen Sie diese über den <i>Seriendruck</i>-Button und die Auswahl <i>Teilnehmerinnen-Tabelle</i> ein.
                        </p>

                        """);
                }
            });
            return false;
        }

        private async void DialogCancelClick(MouseEventArgs obj)
        {
            // Discards the edits: the dialog is hidden first, then the stored template (unchanged,
            // since only OK writes it) is loaded back into the editor.
            _editTemplate = false;
            await InvokeAsync(StateHasChanged);
            await LoadTemplateIntoEditorAsync();
        }

        private async Task ShowEditor(bool listPdf = false)
        {
            // Must be set before the dialog opens, because DialogOpened,
            // LoadTemplateIntoEditorAsync and the save and preview code read it to pick the
            // template.
            _editingListPdf = listPdf;
            if (listPdf)
            {
                var listTemplateEmpty = DocumentSettings!.ListTemplate is null or { Length: 0 };
                var singleTemplateAvailable = DocumentSettings.Template is { Length: > 0 };
                // Offers the letter template as a starting point only when the list template is
                // null or empty and a letter template exists. Clone gives the list template its
                // own array, so later edits to one do not change the other.
                if (listTemplateEmpty && singleTemplateAvailable
                    && await DialogService.ConfirmAsync(
                        null,
                        "Vorlage übernehmen",
                        new DialogOptions
                        {
                            PrimaryButtonOptions = new DialogButtonOptions() { Content = "Ja", IconCss = "e-icons e-check" },
                            CancelButtonOptions = new DialogButtonOptions() { Content = "Nein", IconCss = "e-icons e-close" },
                            ChildContent = builder =>
                            {
                                builder.AddMarkupContent(0, "<p>Für die Listen-PDF-Vorlage ist noch keine Vorlage vorhanden. Soll die Vorlage der Einzeldokumente als Ausgangsbasis übernommen werden?</p>\n");
                            }
                        }))
                {
                    DocumentSettings.ListTemplate = (byte[])DocumentSettings.Template.Clone();
                }
            }
            // The dialog position is refreshed before Visible is set. Setting Visible then raises
            // the Opened event, and DialogOpened loads the template.
            await DocEditorDialog.RefreshPositionAsync();
            _editTemplate = true;
        }

        private void ShowDocEditorHelp()
        {
            HelpWindowService.ShowHelpWindow("Help/DocumentEditor");
        }

        private async void DialogOpened(OpenEventArgs args)
        {
            // Order matters: backdrop, template load, one animation frame, container resize, page
            // fit, then ruler refresh. Resizing before the frame would size the editor to the
            // dialog before the dialog has its final size.
            if (DocEditorRef?.DocumentEditor is { } docEditor)
            {
                await JS.InvokeVoidAsync("showBackdrop");
                docEditor.DocumentEditorSettings.ShowBookmarks = true;
                await LoadTemplateIntoEditorAsync();
                await JS.InvokeAsync<bool>("mmNextFrame");
                // Erst nach dem nächsten Layout-Durchlauf hat der Dialog seine Endgröße;
                // dann den Editor daran anpassen.
                await DocEditorRef.ResizeAsync();
                await docEditor.FitPageAsync(PageFitType.FitOnePage);
                // Die Lineale werden erst nach einem Resize-Ereignis des Fensters korrekt neu gezeichnet.
                await JS.InvokeVoidAsync("mmForceRulerRefresh");
                // The scan flag is set only when CheckMergeFieldsAsync returns true. A failed
                // check therefore runs again on the next opening, while a completed one is not
                // repeated for that template kind, even if the user declined the replacement.
                if (_editingListPdf ? !_fieldScanDoneListPdf : !_fieldScanDoneLetter)
                {
                    if (await CheckMergeFieldsAsync())
                    {
                        if (_editingListPdf)
                        {
                            _fieldScanDoneListPdf = true;
                        }
                        else
                        {
                            _fieldScanDoneLetter = true;
                        }
                    }
                }
            }
            // These lines run on every opening, even without an editor. The address zones are
            // hidden through script with a page count of 1, and the E-Post check marks start
            // cleared.
            _addressZoneVisible = false;
            await JS.InvokeVoidAsync("toggleAddressZone", "doceditorcontainer", false, 1);
            _seitentrennerInserted = false;
            _absenderInserted = false;
            _empfaengerInserted = false;
        }

        public async void OnCreated(object args)
        {
            // Loads the template as soon as the editor component exists. The gate in
            // LoadTemplateIntoEditorAsync keeps this from overlapping with the load in
            // DialogOpened.
            await LoadTemplateIntoEditorAsync();
        }

        /// <summary>
        /// Lädt die gespeicherte Vorlage (oder eine leere Vorlage, falls noch keine vorhanden ist) in den DocumentEditor.
        /// </summary>
        private async Task LoadTemplateIntoEditorAsync()
        {
            // Without an editor there is nothing to load yet; the caller simply continues.
            if (DocEditorRef?.DocumentEditor is not { } docEditor)
            {
                return;
            }
            // The template is chosen from _editingListPdf before waiting on the gate, so a call
            // that waits still loads the template that was current when it started.
            var template = _editingListPdf ? DocumentSettings.ListTemplate : DocumentSettings.Template;
            // Only one load runs at a time. A second caller waits until the first has opened its
            // document, so two OpenAsync calls never interleave.
            await _templateLoadGate.WaitAsync();
            _templateLoading = true;
            try
            {
                // Marks the coming DocumentChanged event as caused by this component, so
                // OnDocumentChanged does not start the merge field check for it.
                _pendingLoadScan = false; // eigener Ladevorgang
                if (template is { Length: > 0 })
                {
                    // Fonts are registered before OpenAsync so that the editor measures the text
                    // with them. Embedded font data in the docx is preferred over local font
                    // files.
                    await RegisterDocumentFontsAsync(DocxFontReader.GetFontNames(template), DocxFontReader.GetEmbeddedFontSources(template));
                    using var stream = new MemoryStream(template);
                    await docEditor.OpenAsync(stream, ImportFormatType.Automatic);
                }
                else
                {
                    // A null or empty template opens a blank document instead.
                    await docEditor.OpenBlankAsync();
                }
                // Bookmarks are switched on again after each open, so the print and mail text
                // bookmarks stay visible in the loaded document.
                docEditor.DocumentEditorSettings.ShowBookmarks = true;
            }
            finally
            {
                // Released in finally so that a failed open does not block later loads or leave
                // _templateLoading set.
                _templateLoading = false;
                _templateLoadGate.Release();
            }
        }

        /// <summary>
        /// Stellt dem DocumentEditor Schriftarten bereit, die der Browser nicht kennt.<br/>
        /// Eingebettete Schriften der Vorlage oder lokale Schriftdateien werden als @font-face
        /// registriert und vorgeladen. Fehler werden protokolliert.
        /// </summary>
        private async Task<bool> RegisterDocumentFontsAsync(IReadOnlyCollection<string> fontNames, IReadOnlyDictionary<string, string> embeddedFonts = null)
        {
            // Wrapper that never throws. A font failure is logged and returns false, so the
            // document still opens, only possibly with substitute fonts.
            try { return await RegisterDocumentFontsCoreAsync(fontNames, embeddedFonts); }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, "Schriftarten des Dokuments konnten nicht bereitgestellt werden", ex.ToString());
                return false;
            }
        }

        /// <summary>Kern von RegisterDocumentFontsAsync; liefert true, wenn neue Schriften registriert wurden.</summary>
        private async Task<bool> RegisterDocumentFontsCoreAsync(IReadOnlyCollection<string> fontNames, IReadOnlyDictionary<string, string> embeddedFonts)
        {
            // Returns false without an editor or for an empty list of names.
            if (DocEditorRef?.DocumentEditor is not { } docEditor || fontNames.Count == 0)
            {
                return false;
            }
            // Names missing from the editor's font list are merged in through
            // FontCatalog.GetFontFamilies. For example, a template using a font outside the list
            // adds that name to _fontFamilies, and the picker shows it after the next render.
            var unknownFamilies = fontNames
                .Where(n => !_fontFamilies.Contains(n, StringComparer.CurrentCultureIgnoreCase))
                .ToList();
            if (unknownFamilies.Count > 0)
            {
                _fontFamilies = FontCatalog.GetFontFamilies(_fontFamilies.Concat(unknownFamilies));
                settings = new DocumentEditorSettingsModel { OptimizeSfdt = settings.OptimizeSfdt, ShowRuler = settings.ShowRuler, FontFamilies = _fontFamilies };
                // Die erweiterte Schriftliste erscheint in der Auswahl des Editors, ohne das Dokument erneut laden zu müssen.
                StateHasChanged();
            }
            // HashSet.Add returns false for names checked before. Each font therefore goes to the
            // browser check at most once in the component's lifetime, whether it turned out to be
            // available or not.
            var uncheckedFonts = fontNames.Where(n => _checkedFonts.Add(n)).ToList();
            if (uncheckedFonts.Count == 0)
            {
                return false;
            }
            // Prüfung im Browser (Breitenmessung wie im DocumentEditor) statt über die lokale
            // Schrifttabelle: die Windows-Familie einer Schriftdatei ist oft eine andere als die,
            // unter der der Browser sie führt.
            var unavailable = await JS.InvokeAsync<string[]>("mmUnavailableFonts", uncheckedFonts);
            var added = new List<string>();
            foreach (var name in unavailable)
            {
                // Already registered as a custom font, so no second entry is made.
                if (_customFonts.ContainsKey(name))
                {
                    continue;
                }
                // Eingebettete Schriftart nutzen (die geöffnete Datei sieht genau so aus, egal ob
                // sie lokal vorhanden ist), sonst die lokale Fassung.
                if (embeddedFonts is null || !embeddedFonts.TryGetValue(name, out var source))
                {
                    // With no embedded data for this name, a local font file is used as the
                    // source. A font with neither is skipped and left to the browser's substitute.
                    if (!FontCatalog.TryGetFontSource(name, out source))
                    {
                        continue;
                    }
                }
                // An empty source is not registered, so the name stays out of _customFonts and is
                // not preloaded.
                if (!string.IsNullOrEmpty(source))
                {
                    _customFonts[name] = source;
                    added.Add(name);
                }
            }
            // If nothing was added, the editor's font map stays as it is and the method returns
            // false.
            if (added.Count == 0)
            {
                return false;
            }
            // The editor receives a copy of the complete map, old and new entries together, each
            // time new fonts are added.
            await docEditor.SetCustomFontsAsync(new Dictionary<string, string>(_customFonts));
            // Warten, bis die neuen Schriften geladen sind, damit der Editor den Text mit der
            // richtigen Schrift misst und nicht mit den Maßen der Ersatzschrift.
            await JS.InvokeAsync<bool>("mmPreloadFonts", added);
            return true;
        }

        /// <summary>
        /// Called on every content change. It reads the font at the caret and registers it if it
        /// has not been checked yet. It is skipped while a template loads and runs at most once per
        /// second: a change 0.4 s after the last check returns at once, one 1.2 s after runs the
        /// check.
        /// </summary>
        private async Task RegisterSelectedFontAsync()
        {
            if (DocEditorRef?.DocumentEditor?.Selection?.CharacterFormat is null || _templateLoading ||
                DateTime.UtcNow - _lastSelectionFontCheck < TimeSpan.FromSeconds(1))
            {
                return;
            }
            // The timestamp is set before the first await, so calls that overlap within the same
            // second return early.
            _lastSelectionFontCheck = DateTime.UtcNow;
            try
            {
                var selectedFont = await DocEditorRef.DocumentEditor.Selection.CharacterFormat.GetFontFamilyAsync();
                if (!string.IsNullOrWhiteSpace(selectedFont) && !_checkedFonts.Contains(selectedFont))
                {
                    await RegisterDocumentFontsAsync([selectedFont]);
                }
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, "Schriftart an der Cursorposition konnte nicht geprüft werden", ex.ToString());
            }
        }

        /// <summary>
        /// Wird vor eigenen Ladevorgängen gesetzt. Fehlt er beim DocumentChanged-Ereignis, wurde das Dokument
        /// nicht von dieser Komponente geladen (z. B. über „Öffnen“ in der Symbolleiste).
        /// </summary>
        private bool? _pendingLoadScan;
        // Die Feldprüfung beim Öffnen des Dialogs erfolgt je Vorlage nur einmal.
        private bool _fieldScanDoneLetter;
        private bool _fieldScanDoneListPdf;
        // Wird gerade die Listen-PDF-Vorlage bearbeitet?
        private bool _editingListPdf;

        public async void OnDocumentChanged(object args)
        {
            // Token verbrauchen: fehlt er, stammt das Dokument aus einem fremden Ladevorgang.
            var foreignLoad = _pendingLoadScan is null;
            _pendingLoadScan = null;
            if (DocEditorRef?.DocumentEditor is not { } docEditorInstance)
            {
                return;
            }
            // During a gated template load the fonts were already registered from the docx. For
            // every other change the font names are read from the SFDT of the document now in the
            // editor.
            if (!_templateLoading)
            {
                try
                {
                    var sfdt = await docEditorInstance.SerializeAsync();
                    await RegisterDocumentFontsAsync(DocxFontReader.GetFontNamesFromSfdt(sfdt));
                }
                catch (Exception ex)
                {
                    _logger.Log(MMLogLevel.Error, "Schriftarten des geladenen Dokuments konnten nicht übernommen werden", ex.ToString());
                }
            }
            // Feldprüfung für fremd geladene Dokumente leicht verzögert starten, damit das Laden abgeschlossen ist.
            if (foreignLoad && _editTemplate)
            {
                // Runs in the background without being awaited. After the delay the check is
                // marshalled back through InvokeAsync so that the editor calls and dialogs run on
                // the renderer's context, and it is started only while the editor dialog is open.
                _ = Task.Run(async () =>
                {
                    await Task.Delay(250);
                    await InvokeAsync(CheckMergeFieldsAsync);
                });
            }
        }

        /// <summary>
        /// Scannt die aktuelle Vorlage (nur im Ärzte-Modul) nach Seriendruckfeldern, die in ObbeVia nicht direkt funktionieren
        /// (z.B. HA-/FA-Feldnamen) und bietet die Ersetzung durch passende Arzt-Felder an.<br/>
        /// Nach einer Ersetzung wird die geänderte Vorlage in den Editor geladen. In der Listen-PDF-Vorlage wird zusätzlich
        /// angeboten, das Feld „Alle_Teilnehmerinnen_des_Arztes“ durch die Teilnehmerinnen-Tabelle zu ersetzen.<br/>
        /// Liefert false, wenn die Ersetzung fehlschlägt oder die Prüfung nicht durchgeführt werden konnte.
        /// </summary>
        private async Task<bool> CheckMergeFieldsAsync()
        {
            // Returns true (nothing to check) outside the doctors module or without an editor, so
            // DialogOpened marks the scan as done in those cases.
            if (DocEditorRef?.DocumentEditor is not { } ed || ImportType != ProgramModule.Doctors)
            {
                return true;
            }
            try
            {
                // Works on the docx bytes of the current editor content, including unsaved edits,
                // so that the renamed file can be reopened in place of it.
                var docx = Convert.FromBase64String(await ed.SaveAsBlobAsync(FormatType.Docx));
                var fieldNames = DocxMergeFields.GetFieldNames(docx);
                var replacements = new Dictionary<string, string>(StringComparer.Ordinal);
                foreach (var fieldName in fieldNames)
                {
                    // Matches names that start with HA or FA, optionally followed by a hyphen,
                    // ignoring case. A name that matches the prefix but has no mapping is left
                    // alone and is not checked against _mergeReplaceFieldMap.
                    var haFa = Regex.Match(fieldName, @"^(?:HA|FA)-?(?<rest>.+)$", RegexOptions.IgnoreCase);
                    if (haFa.Success)
                    {
                        // Bindestriche entfernen, z.B. "HA-Strasse-Hausnummer" zu "ArztStrasseHnr"
                        var dorrotraField = haFa.Groups["rest"].Value.Replace("-", "");
                        if (_haFaToArztFieldMap.TryGetValue(dorrotraField, out var arztField))
                        {
                            // Keyed by the name as found in the document, so RenameFields replaces
                            // exactly that spelling.
                            replacements[fieldName] = arztField;
                        }
                    }
                    else if (_mergeReplaceFieldMap.TryGetValue(fieldName, out var directField))
                    {
                        replacements[fieldName] = directField;
                    }
                }
                // One confirmation covers all replacements found; declining leaves the document
                // unchanged, but the scan still counts as done.
                if (replacements.Count > 0)
                {
                    if (await DialogService.ConfirmAsync(null, "Seriendruckfelder ersetzen",
                        new DialogOptions
                        {
                            PrimaryButtonOptions = new DialogButtonOptions() { Content = "Ja", IconCss = "e-icons e-check" },
                            CancelButtonOptions = new DialogButtonOptions() { Content = "Nein", IconCss = "e-icons e-close" },
                            ChildContent = builder =>
                            {
                                builder.AddMarkupContent(0, "<p>Es wurden Seriendruckfelder gefunden, die in ObbeVia nicht direkt funktionieren.<br>Sollen die Seriendruckfelder durch passende Arzt-Felder für den Seriendruck ersetzt werden?</p>\n");
                            }
                        }))
                    {
                        // A null result means the rename failed. Returning false leaves the scan
                        // flag unset, so the check repeats on the next opening.
                        var modified = DocxMergeFields.RenameFields(docx, replacements);
                        if (modified == null)
                        {
                            await DialogService.AlertAsync("Die Seriendruckfelder konnten nicht ersetzt werden.", "Fehler");
                            return false;
                        }
                        // Marks this reload as an own load, so OnDocumentChanged does not start a
                        // second check for it.
                        _pendingLoadScan = false;
                        using var stream = new MemoryStream(modified);
                        await ed.OpenAsync(stream, ImportFormatType.Automatic);
                        ed.DocumentEditorSettings.ShowBookmarks = true;
                        await ed.FitPageAsync(PageFitType.FitOnePage);
                    }
                }
                // Uses the field names scanned before any rename and only when the list template
                // is being edited. The table offer is independent of whether HA/FA replacements
                // were made.
                if (_editingListPdf && ContainsAllParticipantsField(fieldNames)
                    && await DialogService.ConfirmAsync(null, "Teilnehmerinnen-Tabelle einfügen",
                        new DialogOptions
                        {
                            PrimaryButtonOptions = new DialogButtonOptions() { Content = "Ja", IconCss = "e-icons e-check" },
                            CancelButtonOptions = new DialogButtonOptions() { Content = "Nein", IconCss = "e-icons e-close" },
                            ChildContent = builder =>
                            {
                                builder.AddMarkupContent(0, "<p>Es wurde das Seriendruckfeld «Alle_Teilnehmerinnen_des_Arztes» gefunden.<br>Soll es durch die im ObbeVia benötigte Teilnehmerinnen-Tabelle ersetzt werden?</p>\n");
                            }
                        }))
                {
                    // Passing false skips the cursor bookmark; the document goes to the server as
                    // it is.
                    await InsertParticipantTableRoundtripAsync(false);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, "Die Seriendruckfelder der Vorlage konnten nicht geprüft werden", ex.ToString());
                await DialogService.AlertAsync($"Die Seriendruckfelder der Vorlage konnten nicht geprüft werden:\n{ex.Message}", "Fehler");
                return false;
            }
        }

        /// <summary>
        /// Removes underscores, hyphens and spaces and lowercases the rest. For example,
        /// "Alle-Teilnehmerinnen des Arztes" becomes "alleteilnehmerinnendesarztes", the same as
        /// the normalized constant. Null becomes an empty string.
        /// </summary>
        private static string NormalizeFieldName(string name) => (name ?? string.Empty)
            .Replace("_", "").Replace("-", "").Replace(" ", "").ToLowerInvariant();

        private static bool ContainsAllParticipantsField(IEnumerable<string> fieldNames)
        {
            var target = NormalizeFieldName(AllParticipantsFieldName);
            return fieldNames.Any(name => NormalizeFieldName(name) == target);
        }

        public async void OnToolbarClick(Syncfusion.Blazor.DocumentEditor.ClickEventArgs args)
        {
            // Handles the custom items by Id. Built-in items such as Open or Undo are handled by
            // the editor itself and match no case here.
            switch (args.Item.Id)
            {
                case "insertField":
                    ShowInsertFielddialog();
                    StateHasChanged();
                    break;
                // "NurFuerDruck" exists only once. If it is already in the document, clicking
                // selects it instead of creating a second one. A selection that already touches
                // the mail bookmark is refused, because the two ranges must not overlap; an empty
                // selection gets a hint, and any other selection becomes the bookmark.
                case "printBookmark":
                    var bookmarks = await DocEditorRef.DocumentEditor.GetBookmarksAsync();
                    var selectionBookmarks = await DocEditorRef.DocumentEditor.Selection.GetBookmarksAsync(true);
                    if (bookmarks.Contains("NurFuerDruck"))
                    {
                        await DocEditorRef.DocumentEditor.Selection.SelectBookmarkAsync("NurFuerDruck");
                        return;
                    }
                    if (selectionBookmarks != null && selectionBookmarks.Contains("NurFuerMail"))
                    {
                        await DialogService.AlertAsync(null, "Text nur für Druckausgabe festlegen",
                            new DialogOptions
                            {
                                CssClass = "dialog-warning",
                                ChildContent = builder =>
                                {
                                    builder.AddMarkupContent(0, """
                                        <p>
                                            In der aktuellen Textauswahl ist bereits ein Text für die Mailausgabe festgelegt.<br>
                                            Die Bereiche für Drucktext und Mailtext dürfen sich nicht überschneiden.
                                        </p>

                                        """);
                                }
                            });
                        return;
                    }
                    var selection = await DocEditorRef.DocumentEditor.Selection.GetTextAsync();
                    if (selection != "")
                    {
                        DocEditorRef.DocumentEditor.Editor.InsertBookmarkAsync("NurFuerDruck");
                        return;
                    }
                    await DialogService.AlertAsync(null, "Text nur für Druckausgabe festlegen",
                        new DialogOptions
                        {
                            CssClass = "dialog-info",
                            ChildContent = builder =>
                            {
                                builder.AddMarkupContent(0, """
                                        <p>Bitte markieren Sie den Text, der nur in der Druckausgabe (nicht in E-Mail PDFs) angezeigt werden soll<br>
                                            und drücken Sie dann in der Symbolleiste noch einmal auf <i>Drucktext</i></p>

                                        """);
                            }
                        });
                    break;
                case "mailBookmark":
                    // Mirror of the print case with the bookmark names swapped.
                    bookmarks = await DocEditorRef.DocumentEditor.GetBookmarksAsync();
                    selectionBookmarks = await DocEditorRef.DocumentEditor.Selection.GetBookmarksAsync(true);
                    if (bookmarks.Contains("NurFuerMail"))
                    {
                        await DocEditorRef.DocumentEditor.Selection.SelectBookmarkAsync("NurFuerMail");
                        return;
                    }
                    if (selectionBookmarks != null && selectionBookmarks.Contains("NurFuerDruck"))
                    {
                        await DialogService.AlertAsync(null, "Text nur für Mailausgabe festlegen",
                            new DialogOptions
                            {
                                CssClass = "dialog-warning",
                                ChildContent = builder =>
                                {
                                    builder.AddMarkupContent(0, """
                                               <p>
                                                   In der aktuellen Textauswahl ist bereits ein Text für die Druckausgabe festgelegt.<br>
                                                   Die Bereiche für Drucktext und Mailtext dürfen sich nicht überschneiden.
                                               </p>

                                               """);
                                }
                            });
                        return;
                    }
                    selection = await DocEditorRef.DocumentEditor.Selection.GetTextAsync();
                    if (selection != "")
                    {
                        DocEditorRef.DocumentEditor.Editor.InsertBookmarkAsync("NurFuerMail");
                        return;
                    }
                    await DialogService.AlertAsync(null, "Text nur für Mailausgabe festlegen",
                        new DialogOptions
                        {
                            CssClass = "dialog-info",
                            ChildContent = builder =>
                            {
                                builder.AddMarkupContent(0,
                                    """
                                                <p>Bitte markieren Sie den Text, der nur in der Mailausgabe (nicht in Druck-PDFs) angezeigt werden soll<br>
                                                    und drücken Sie dann in der Symbolleiste noch einmal auf <i>Mailtext</i></p>

                                                """);
                            }
                        });
                    break;
                case "save":
                    // Exports the current editor content, not the stored template, as a docx file.
                    // The suggested name depends on which template is being edited, and a
                    // cancelled save dialog leaves the method without writing.
                    var canvasBytes = Convert.FromBase64String(await DocEditorRef.DocumentEditor.SaveAsBlobAsync(FormatType.Docx));
                    var name = _editingListPdf ? "Listenvorlage" : "Druckvorlage";
                    var fileName = $"{name}.docx";
                    var canvasPath = FolderDialog?.SaveFileAs(fileName, "Word-Dokument (*.docx)|*.docx");
                    if (string.IsNullOrEmpty(canvasPath))
                    {
                        break;
                    }
                    try
                    {
                        // Write errors are shown to the user instead of propagating out of the
                        // async void handler.
                        File.WriteAllBytes(canvasPath, canvasBytes);
                    }
                    catch (Exception ex)
                    {
                        await DialogService.AlertAsync(null, $"Datei konnte nicht gespeichert werden:\n{ex.Message}", new DialogOptions { CssClass = "dialog-info" });
                    }
                    break;
                case "epostMenu":
                    // Opens the context menu at the screen position of the toolbar element found
                    // by this Id. A null rectangle leaves the menu closed.
                    var epostRect = await JS.InvokeAsync<ElementRect>("getElementRect", "epostMenu");
                    if (epostRect is not null)
                    {
                        await EPostMenu.OpenAsync(epostRect.Left, epostRect.Top);
                    }
                    break;
                case "previewMenu":
                    var previewRect = await JS.InvokeAsync<ElementRect>("getElementRect", "previewMenu");
                    if (previewRect is not null)
                    {
                        await PreviewMenu.OpenAsync(previewRect.Left, previewRect.Top);
                    }
                    break;
            }
        }

        private async void OnEPostMenuSelect(MenuEventArgs<MenuItem> args)
        {
            // This item only toggles an overlay drawn by script. The page count is read from the
            // editor only when showing; hiding passes 1.
            if (args.Item.Id == "addressZones")
            {
                _addressZoneVisible = !_addressZoneVisible;
                var pageCount = _addressZoneVisible
                    ? await DocEditorRef.DocumentEditor.GetPageCountAsync()
                    : 1;
                await JS.InvokeVoidAsync("toggleAddressZone", "doceditorcontainer", _addressZoneVisible, pageCount);
                StateHasChanged(); // aktualisiert die Beschriftung des Menüpunkts (Ein-/Ausblenden)
                return;
            }
            // The field items go through the server round trip, which reloads the whole document.
            switch (args.Item.Id)
            {
                case "Seitentrenner":
                    await InsertEPostFieldRoundtripAsync(EPostFieldType.Seitentrenner);
                    break;
                case "Absender":
                    await InsertEPostFieldRoundtripAsync(EPostFieldType.Absender);
                    break;
                case "Empfaenger":
                    await InsertEPostFieldRoundtripAsync(EPostFieldType.Empfaenger);
                    break;
            }
        }

        private async void OnPreviewMenuSelect(MenuEventArgs<MenuItem> args)
        {
            // Both items produce a preview of the current editor content; they differ only in the
            // output mode sent to the server.
            switch (args.Item.Id)
            {
                case "previewPrint":
                    await CreatePreviewRoundtripAsync(PreviewOutputMode.Postdruck);
                    break;
                case "previewMail":
                    await CreatePreviewRoundtripAsync(PreviewOutputMode.Mailversand);
                    break;
            }
        }

        public async void OnContentChanged(object args)
        {
            // Runs on every edit. The font check is throttled inside; the page count is passed to
            // the script only while the address zones are shown.
            await RegisterSelectedFontAsync();
            if (!_addressZoneVisible)
            {
                return;
            }
            // Seitenzahl kann sich geändert haben → Adressbereiche an die neue Seitenhöhe anpassen
            var pageCount = await DocEditorRef.DocumentEditor.GetPageCountAsync();
            await JS.InvokeVoidAsync("updateAddressZonePageCount", pageCount);
        }

        /// <summary>
        /// Lädt das aktuelle Dokument zum Server, fügt dort das E-Post-Feld ein und zeigt das Ergebnis im Editor.<br/>
        /// Der Editor wird hierbei via SfDocumentEditor.OpenAsync neugeladen, was bei großen Dokumenten kurze Verzögerung bedeutet.
        /// </summary>
        private async Task InsertEPostFieldRoundtripAsync(EPostFieldType field)
        {
            if (DocEditorRef?.DocumentEditor is not { } editor)
            {
                return;
            }
            // Set only after a successful reload, so the hint about the invisible separator
            // appears only when it really was inserted.
            var seitentrennerJustInserted = false;
            try
            {
                _epostBusy = true;
                _busyText = "E-Post-Feld wird eingefügt …";
                // Renders the overlay before the round trip starts, so the user sees the busy
                // state during the proxy call.
                await InvokeAsync(StateHasChanged);

                // The current unsaved editor state is sent, so edits made so far are kept in the
                // document that comes back.
                var current = await editor.SaveAsBlobAsync(FormatType.Docx);
                var docBytes = Convert.FromBase64String(current);

                var result = await Proxy.InsertEPostFieldAsync(docBytes, field, ImportType);
                // A null or empty result shows an error and keeps the current document; the
                // finally block still hides the overlay.
                if (result is null || result.Length == 0)
                {
                    await DialogService.AlertAsync("Das E-Post-Feld konnte nicht eingefügt werden.", "Fehler");
                    return;
                }
                // Marks the reload as an own load for OnDocumentChanged.
                _pendingLoadScan = false; // eigener Ladevorgang
                try
                {
                    using var stream = new MemoryStream(result);
                    await editor.OpenAsync(stream, ImportFormatType.Automatic);
                    editor.DocumentEditorSettings.ShowBookmarks = true;
                }
                catch (Exception ex)
                {
                    // Lässt sich das Ergebnis nicht laden, wird das Dokument zur Analyse im Temp-Verzeichnis gespeichert.
                    var dumpPath = Path.Combine(Path.GetTempPath(), $"ObbeVia_BadDoc_InsertEPostField_{DateTime.Now:yyyyMMdd_HHmmss}.docx");
                    // Errors while writing the dump or showing its dialog are swallowed, so the
                    // original loading exception is the one rethrown.
                    try { File.WriteAllBytes(dumpPath, result); await DialogService.AlertAsync($"Fehler beim Laden des Dokuments. Datei gespeichert: {dumpPath}", "Fehler"); } catch { }
                    throw;
                }
            }
            finally
            {
                _epostBusy = false;
                await InvokeAsync(StateHasChanged);
            }
            // Check marks are set only after the result has been loaded into the editor.
            switch (field)
            {
                case EPostFieldType.Seitentrenner:
                    _seitentrennerInserted = true;
                    seitentrennerJustInserted = true;
                    break;
                case EPostFieldType.Absender:
                    _absenderInserted = true;
                    break;
                case EPostFieldType.Empfaenger:
                    _empfaengerInserted = true;
                    break;
            }
            // Reopening replaces the page layout, so visible zones are redrawn with the new page
            // count.
            await RefreshAddressZonesAsync();
            if (seitentrennerJustInserted)
            {
                await DialogService.AlertAsync("Der Seitentrenner wurde links oben auf der Seite mit weißer Textfarbe eingefügt und ist dadurch im Dokument nicht sichtbar.", "Seitentrenner eingefügt");
            }
        }
        /// <summary>
        /// Lässt die Teilnehmerinnen-Tabelle serverseitig einfügen (bei <paramref name="markCursorPosition"/> an der
        /// Cursorposition) und zeigt das Ergebnis im DocumentEditor. Schlägt das Einfügen fehl, wird die
        /// Positionsmarke wieder entfernt.
        /// </summary>
        private async Task InsertParticipantTableRoundtripAsync(bool markCursorPosition = true)
        {
            if (DocEditorRef?.DocumentEditor is not { } editor)
            {
                return;
            }
            try
            {
                _epostBusy = true;
                _busyText = "Teilnehmerinnen-Tabelle wird eingefügt …";
                await InvokeAsync(StateHasChanged);
                // When marking is on, selected text is deleted first and the bookmark
                // "MMTabellenPosition" is set at the caret in the document sent to the server.
                if (markCursorPosition)
                {
                    var selection = await editor.Selection.GetTextAsync();
                    if (!string.IsNullOrEmpty(selection))
                    {
                        await editor.Editor.DeleteAsync();
                    }
                    await editor.Editor.InsertBookmarkAsync("MMTabellenPosition");
                }
                var current = await editor.SaveAsBlobAsync(FormatType.Docx);
                var docBytes = Convert.FromBase64String(current);
                var result = await Proxy.InsertParticipantTableAsync(docBytes);
                // On failure the marker is removed again, so no stray bookmark stays in the editor
                // document.
                if (result is null || result.Length == 0)
                {
                    if (markCursorPosition)
                    {
                        await editor.Editor.DeleteBookmarkAsync("MMTabellenPosition");
                    }
                    await DialogService.AlertAsync("Die Teilnehmerinnen-Tabelle konnte nicht eingefügt werden.", "Fehler");
                    return;
                }
                // Marks the reload as an own load for OnDocumentChanged.
                _pendingLoadScan = false;
                try
                {
                    using var stream = new MemoryStream(result);
                    await editor.OpenAsync(stream, ImportFormatType.Automatic);
                    editor.DocumentEditorSettings.ShowBookmarks = true;
                }
                catch (Exception ex)
                {
                    var dumpPath = Path.Combine(Path.GetTempPath(), $"ObbeVia_BadDoc_InsertParticipantTable_{DateTime.Now:yyyyMMdd_HHmmss}.docx");
                    try { File.WriteAllBytes(dumpPath, result); await DialogService.AlertAsync($"Fehler beim Laden des Dokuments. Datei gespeichert: {dumpPath}", "Fehler"); } catch { }
                    throw;
                }
            }
            finally
            {
                _epostBusy = false;
                await InvokeAsync(StateHasChanged);
            }
            await RefreshAddressZonesAsync();
        }

        /// <summary>Lädt die aktuelle Vorlage zum Server, lässt dort eine Demo-PDF erzeugen und zeigt diese im Standard-PDF-Programm.</summary>
        private async Task CreatePreviewRoundtripAsync(PreviewOutputMode outputMode)
        {
            if (DocEditorRef?.DocumentEditor is not { } editor)
            {
                return;
            }
            // The list template must contain the participant table region before a preview is
            // built, the same rule that OK applies.
            if (_editingListPdf && !await EnsureListPdfMergeFieldsAsync())
            {
                return;
            }
            var modeName = outputMode == PreviewOutputMode.Mailversand ? "Mailversand" : "Postdruck";
            try
            {
                _epostBusy = true;
                _busyText = $"Vorschau ({modeName}) wird erstellt …\nEs werden Musterdaten verwendet.\nDas fertige PDF wird anschließend im Standard-PDF-Programm geöffnet.";
                await InvokeAsync(StateHasChanged);

                var current = await editor.SaveAsBlobAsync(FormatType.Docx);
                var docBytes = Convert.FromBase64String(current);
                // Sends the current editor content together with the module, the template kind,
                // the output mode and the combine-per-doctor flag.
                var result = await Proxy.CreatePreviewPdfAsync(docBytes, ImportType, _editingListPdf, outputMode,
                    DocumentSettings!.EPostCombinePerDoctor, string.Empty);
                if (result is null || result.Length == 0)
                {
                    await DialogService.AlertAsync("Die Vorschau konnte nicht erstellt werden.", "Fehler");
                    return;
                }
                // The timestamp in the name keeps previews made in different seconds from
                // overwriting each other in the temp folder.
                var tempFile = Path.Combine(Path.GetTempPath(), $"ObbeVia_Vorschau_{DateTime.Now:yyyyMMdd_HHmmss}.pdf");
                File.WriteAllBytes(tempFile, result);
                OpenUrlService.OpenFile(tempFile);
                // The overlay stays for three more seconds after the file was handed to the
                // default PDF program.
                await Task.Delay(3000);
            }
            catch (TimeoutException)
            {
                // A timeout gets its own retry hint; any other error shows its message. The
                // finally block hides the overlay in every case.
                await DialogService.AlertAsync("Der Server hat nicht rechtzeitig geantwortet.\nBitte versuchen Sie es noch einmal.", "Fehler beim Erstellen der Vorschau", new DialogOptions { CssClass = "dialog-warning" });
            }
            catch (Exception ex)
            {
                await DialogService.AlertAsync($"Die Vorschau konnte nicht erstellt werden:\n{ex.Message}", "Fehler beim Erstellen der Vorschau", new DialogOptions { CssClass = "dialog-info" });
            }
            finally
            {
                _epostBusy = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>Blendet die Adressbereiche nach einem Neuladen des Dokuments neu ein (falls sichtbar).</summary>
        private async Task RefreshAddressZonesAsync()
        {
            // Nothing to redraw while the zones are hidden.
            if (!_addressZoneVisible)
            {
                return;
            }
            // Seitenzahl aus der neu geladenen Datei lesen und die Zonen mit korrekter Seitenzahl neu einblenden
            var pageCount = await DocEditorRef.DocumentEditor.GetPageCountAsync();
            await JS.InvokeVoidAsync("toggleAddressZone", "doceditorcontainer", true, pageCount);
        }

        /// <summary>
        /// Öffnet den Auswahl-Dialog „Seriendruckfeld an aktueller Position einfügen“
        /// und setzt den Fokus auf den Button „Einfügen“.
        /// </summary>
        private void ShowInsertFielddialog()
        {
            // The list is rebuilt on every opening, so the date examples show today. The first
            // entry is preselected, so Enter on the focused button inserts at once.
            BuildInsertFieldItems();
            _selectedMergeField = _insertFieldItems.FirstOrDefault() ?? string.Empty;
            // Resets the popup state, so a deferred insert left over from an earlier opening
            // cannot fire.
            _mergeFieldPopupOpen = false;
            _insertAfterPopupClose = false;
            _showInsertFieldDialog = true;
            // The focus itself is set in OnAfterRenderAsync, after the dialog has rendered.
            _focusInsertButtonPending = true;
        }

        /// <summary>
        /// Stellt die Auswahlliste aus den vorlagenspezifischen Seriendruckfeldern und den Datumsfeldern (mit
        /// dem aktuellen Datum als Beispielwert) zusammen. Die Datumsbeispiele werden bei jedem Öffnen
        /// neu erzeugt, damit sie das aktuelle Datum zeigen.
        /// </summary>
        private void BuildInsertFieldItems()
        {
            // Distinct removes repeated names and keeps their first positions.
            _insertFieldItems = _mergeFieldItems.Distinct().ToList();
            if (_editingListPdf)
            {
                // Spezialeintrag hinter den Arzt-Feldern platzieren
                var participantIndex = _insertFieldItems.FindIndex(f => !f.StartsWith("Arzt"));
                if (participantIndex < 0)
                {
                    _insertFieldItems.Add(ParticipantTableItem);
                }
                else
                {
                    _insertFieldItems.Insert(participantIndex, ParticipantTableItem);
                }
            }
            // Date entries always come last, after the merge fields and the table entry.
            _dateFieldItems = BuildDateFieldItems();
            _insertFieldItems.AddRange(_dateFieldItems.Select(d => d.Label));
        }

        private static List<DateFieldItem> BuildDateFieldItems()
        {
            // One entry per format. Each label is "[Datum: " plus today's date in German
            // formatting plus "]", the field code is TIME with that format as its date picture,
            // and the field result is the same formatted date.
            var today = DateTime.Today;
            var formats = new[] { "dd.MM.yyyy", "d. MMMM yyyy" };
            return new(formats.Select(f =>
            {
                return new DateFieldItem($"[Datum: {today.ToString(f, _de)}]", $@"TIME \@ ""{f}""", today.ToString(f, _de));
            }));
        }

        /// <summary>
        /// Fügt den in der Auswahlliste gewählten Eintrag an der aktuellen Cursorposition ein:
        /// ein Datumsbeispiel als aktualisierbares Datumsfeld (TIME mit dem aktuellen Datum als
        /// Ersatzanzeige), sonst ein Seriendruckfeld als MERGEFIELD. Danach wird der Folgeeintrag
        /// ausgewählt, damit mehrere Felder nacheinander ohne Öffnen des Dropdowns eingefügt
        /// werden können.
        /// </summary>
        private async Task InsertSelectedMergeFieldAsync()
        {
            // Returns without an editor or without a selected entry.
            if (DocEditorRef is null || string.IsNullOrEmpty(_selectedMergeField))
            {
                return;
            }
            // The table entry closes the dialog first, because the round trip reloads the whole
            // document and shows the busy overlay over the editor.
            if (_editingListPdf && _selectedMergeField == ParticipantTableItem)
            {
                _showInsertFieldDialog = false;
                StateHasChanged();
                await InsertParticipantTableRoundtripAsync();
                return;
            }
            // The label is looked up in the date list first; any label not found there is treated
            // as a merge field name.
            var dateField = _dateFieldItems.FirstOrDefault(d => d.Label == _selectedMergeField);
            if (dateField != null)
            {
                // Der Editor zeigt den Ersatzwert statt des Feldcodes an.
                await DocEditorRef.DocumentEditor.Editor.InsertFieldAsync(dateField.FieldCode, dateField.FieldResult);
            }
            else
            {
                // Merge fields are inserted with the MERGEFORMAT switch and no result text.
                await DocEditorRef.DocumentEditor.Editor.InsertFieldAsync($"MERGEFIELD {_selectedMergeField} \\* MERGEFORMAT", null);
            }
            // Advancing the selection and refocusing the button lets repeated Enter presses insert
            // the following fields in list order.
            SelectNextMergeField();
            StateHasChanged();
            await FocusInsertButtonAsync();
        }

        /// <summary>
        /// Wählt den Eintrag nach der aktuellen Auswahl aus (zyklisch am Listenende). Auch die
        /// Datumsbeispiele sind in derselben Auswahlliste enthalten und werden mitgezählt.
        /// </summary>
        private void SelectNextMergeField()
        {
            // Wraps around at the end: with 20 entries, index 19 moves to 0. A value that is not
            // in the list leaves the selection unchanged.
            var index = _insertFieldItems.IndexOf(_selectedMergeField);
            if (index < 0 || _insertFieldItems.Count == 0)
            {
                return;
            }
            _selectedMergeField = _insertFieldItems[(index + 1) % _insertFieldItems.Count];
        }

        /// <summary>
        /// Schließt den Auswahl-Dialog „Seriendruckfeld an aktueller Position einfügen“.
        /// </summary>
        private void CloseInsertFieldDialog()
        {
            _showInsertFieldDialog = false;
        }

        /// <summary>
        /// Öffnet mit den Pfeiltasten von der Schaltfläche aus die Vorschläge; Enter löst danach genau das einmalige
        /// Einfügen des Datenfelds aus (<see cref="OnMergeFieldKeyDown"/>/<see cref="OnMergeFieldPopupClosed"/>).
        /// </summary>
        private async Task OnInsertButtonKeyDown(KeyboardEventArgs args)
        {
            // Only the arrow keys open the list. Enter and other keys keep their default behaviour
            // on the button, where a click inserts.
            if (args.Key != "ArrowDown" && args.Key != "ArrowUp")
            {
                return;
            }
            if (MergeFieldDropDown != null)
            {
                // The focus moves into the drop-down before its popup opens, so keyboard selection
                // then happens inside the list.
                await MergeFieldDropDown.FocusAsync();
                await MergeFieldDropDown.ShowPopupAsync();
            }
        }

        /// <summary>
        /// Wird der Auswahl-Dialog „Seriendruckfeld an aktueller Position einfügen“ geöffnet, erhält der
        /// Button „Einfügen“ den Fokus. Von dort ist das Einfügen per ENTER bzw. der erneute Klick möglich.
        /// </summary>
        private async Task OnInsertFieldDialogOpened(OpenEventArgs args)
        {
            await FocusInsertButtonAsync();
        }
        /// <summary>
        /// ENTER wird nur dann als Einfügen gewertet, wenn die Vorschlagsliste geöffnet ist:
        /// ENTER übernimmt dort die gewählte Zeile (Syncfusion-Standard); das Einfügen wird
        /// dann für das Schließen der Liste zurückgestellt.
        /// </summary>
        private void OnMergeFieldKeyDown(KeyboardEventArgs args)
        {
            if (args.Key != "Enter" || !_mergeFieldPopupOpen)
            {
                return;
            }
            if (DateTime.UtcNow - _mergeFieldPopupOpenedAt < _popupSettleTime)
            {
                // Der zum Öffnen der Liste gehörende Tastendruck – nicht als Auswahl deuten.
                return;
            }
            // The insert waits for the popup's Closed event, when the newly chosen value has been
            // bound to _selectedMergeField.
            _insertAfterPopupClose = true;
        }

        private void OnMergeFieldPopupOpened(Syncfusion.Blazor.DropDowns.PopupEventArgs args)
        {
            // Records when the list opened, for the settle window in OnMergeFieldKeyDown, and
            // clears any earlier pending insert.
            _mergeFieldPopupOpen = true;
            _mergeFieldPopupOpenedAt = DateTime.UtcNow;
            _insertAfterPopupClose = false;
        }

        private async Task OnMergeFieldPopupClosed(Syncfusion.Blazor.DropDowns.ClosedEventArgs args)
        {
            // The popup counts as closed before the insert, so key presses during the insert are
            // no longer taken as list selections.
            _mergeFieldPopupOpen = false;
            if (_insertAfterPopupClose)
            {
                _insertAfterPopupClose = false;
                // Die neue Auswahl ist beim Schließen gesetzt; Einfügen hat Vorrang vor der
                // Fokusrückgabe an den Button.
                await InsertSelectedMergeFieldAsync();
                return;
            }
            // Liste mit Escape oder Klick außerhalb geschlossen (ohne Auswahl): Fokus zum Button zurück,
            // damit weiterhin Enter (Einfügen) bzw. der erneute Klick auf Einfügen möglich ist.
            await FocusInsertButtonAsync();
        }

        private async Task FocusInsertButtonAsync()
        {
            await JS.InvokeVoidAsync("mmFocusInsertFieldButton", InsertButtonId);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Fokus einmalig nach dem Rendern setzen, das auf das Öffnen des Auswahl-Dialogs folgt.
            if (_focusInsertButtonPending)
            {
                _focusInsertButtonPending = false;
                await FocusInsertButtonAsync();
            }
        }

        /// <summary>
        /// Fügt den angeklickten Platzhalter an der aktuellen Cursorposition des Dateinamen-Feldes ein.<br/>
        /// Der Text wird im DOM per JavaScript am Cursor (selectionStart/selectionEnd) eingefügt, anstatt den
        /// ganzen Wert anzuhängen. Der Blazor-Binding-State wird nach dem Einfügen übernommen.
        /// Befindet sich der Cursor bereits in einem vorhandenen Platzhalter {...}, wird der neue Platzhalter
        /// nicht eingefügt.
        /// </summary>
        private async Task OnFileNamePlaceholderSelect(Syncfusion.Blazor.SplitButtons.MenuEventArgs args)
        {
            // The script checks the caret in the "outputfilename" input. A caret between braces,
            // for example inside "{Datum}", blocks the insertion and shows a warning.
            if (await JS.InvokeAsync<bool>("isCaretInsidePlaceholder", "outputfilename"))
            {
                await DialogService.AlertAsync(null, "Platzhalter einfügen nicht möglich",
                    new DialogOptions
                    {
                        CssClass = "dialog-warning",
                        ChildContent = builder =>
                        {
                            builder.AddMarkupContent(0, """
                                <p>
                                    Ein Platzhalter kann nicht innerhalb eines anderen Platzhalters eingefügt werden.<br>
                                    Bitte setzen Sie den Cursor außerhalb der geschweiften Klammern { }.
                                </p>

                                """);
                        }
                    });
                return;
            }
            // The script inserts the Id at the caret and returns the full new value. On null the
            // model is left unchanged and the focus is not restored.
            var val = await JS.InvokeAsync<string>("insertAtCursor", "outputfilename", args.Item.Id);
            if (val != null)
            {
                // The value is written back to the model here because the DOM change made by
                // script does not pass through the text box's ValueChanged binding.
                DocumentSettings!.OutputFileName = val;
                StateHasChanged();
                // Der Syncfusion-DropDownButton setzt den Fokus beim Schließen des Popups nachträglich
                // auf sich (nicht zurück ins Textfeld), daher Fokus samt Cursorposition hier explizit wiederherstellen.
                await JS.InvokeVoidAsync("focusAtCaret", "outputfilename");
            }
        }

        /// <summary>
        /// Öffnet den Ordnerauswahldialog über den Folder-Dialog-Service.
        /// </summary>
        private void OpenFolderDialog()
        {
            // The chosen folder is stored as it is; resolution to a network path happens during
            // validation, and the background call only starts it early.
            var folder = FolderDialog.SelectFolder();
            if (!string.IsNullOrEmpty(folder))
            {
                DocumentSettings.OutputFolder = folder;
                WarmupOutputPath(folder);
            }
        }

        /// <summary>
        /// Löst die Netzwerkpfad-Auflösung für DocumentSettings.OutputFolder vorzeitig im Hintergrund aus,
        /// damit die spätere Validierung schneller ist. Rückgabewert und Ausnahmen werden verworfen.
        /// </summary>
        private void WarmupOutputPath(string path)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                _ = Task.Run(() => FolderDialog.GetNetworkPathIfMapped(path));
            }
        }

        /// <summary>
        /// Beim Verlassen des Ausgabepfad-Feldes (Blur) die Netzwerkpfad-Auflösung im Hintergrund anstoßen.
        /// </summary>
        private void OnOutputPathBlur()
        {
            WarmupOutputPath(DocumentSettings.OutputFolder);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Regions give each part its own sequence number space, so the helper methods can
            // number from 0 without clashing with each other.
            builder.OpenRegion(0);
            RenderSettingsTooltip(builder);
            builder.CloseRegion();

            // General errors of the settings object are shown outside the tooltip-wrapped form,
            // before the editor dialog.
            RenderValidationContainer(builder, 1, () => DocumentSettings.GeneralError, "margin-left:0.5rem;");

            builder.OpenRegion(2);
            RenderEditorDialog(builder);
            builder.CloseRegion();

            builder.OpenRegion(3);
            RenderInsertFieldDialog(builder);
            builder.CloseRegion();

            builder.OpenRegion(4);
            RenderContextMenus(builder);
            builder.CloseRegion();

            // The styles are emitted as markup on every render. The JS functions called through
            // JS.Invoke* live in wwwroot/js/obbevia-shared.js, which the host page loads: Blazor
            // does not run <script> markup.
            builder.AddMarkupContent(5, EditorStyles);
        }

        private void RenderSettingsTooltip(RenderTreeBuilder builder)
        {
            // One tooltip wraps the whole form and opens on focus for any Syncfusion control. Its
            // content comes from TipTitle and TipDescription, which OnTooltipRender sets for the
            // focused control.
            builder.OpenComponent<SfTooltip>(0);
            builder.AddComponentParameter(1, "Width", "300px");
            builder.AddComponentParameter(2, "ID", "TooltipSmtp");
            builder.AddComponentParameter(3, "Position", Syncfusion.Blazor.Popups.Position.BottomLeft);
            builder.AddComponentParameter(4, "OffsetX", 290d);
            builder.AddComponentParameter(5, "OpensOn", "Focus");
            builder.AddComponentParameter(6, "ShowTipPointer", false);
            builder.AddComponentParameter(7, "Target", ".e-control, .e-ddl");
            builder.AddComponentParameter(8, "OnRender", EventCallback.Factory.Create<TooltipEventArgs>(this, OnTooltipRender));
            builder.AddAttribute(9, "ContentTemplate", (RenderFragment)(content =>
            {
                content.OpenElement(0, "h6");
                content.AddContent(1, TipTitle);
                content.CloseElement();
                content.AddMarkupContent(2, "<hr style=\"margin-top: 0; margin-bottom: 5px;\">");
                content.OpenElement(3, "p");
                content.AddContent(4, TipDescription);
                content.CloseElement();
            }));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderSettingsForm);
            builder.CloseComponent();
        }

        private void RenderSettingsForm(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals per element, so the doctor-only block keeps its
            // own numbers whether or not it is rendered, and the diff of the following rows stays
            // stable.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-6 col-md-6");
            // DocumentOutputType is bound as nullable, so the drop-down can show an empty
            // selection for settings without an output type.
            RenderDropDown<DocumentOutputType?>(builder, 4, "outputtype", "Ausgabeart", outputs,
                DocumentSettings.OutputType, value => DocumentSettings.OutputType = value, () => DocumentSettings.OutputType);
            RenderValidationContainer(builder, 5, () => DocumentSettings.OutputType);
            builder.CloseElement();
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-6 col-md-6");
            RenderDropDown<DocumentSorting>(builder, 8, "sorting", "Sortierung der Ausgabe", sortings,
                DocumentSettings.Sorting, value => DocumentSettings.Sorting = value, () => DocumentSettings.Sorting);
            RenderValidationContainer(builder, 9, () => DocumentSettings.Sorting);
            builder.CloseElement();
            builder.CloseElement();

            if (ImportType == ProgramModule.Doctors)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "row");
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "col-12");
                RenderDropDown<DocumentOutputMode>(builder, 14, "outputmode", "Druckmodus", _outputModes,
                    DocumentSettings.OutputMode, value => DocumentSettings.OutputMode = value, () => DocumentSettings.OutputMode);
                RenderValidationContainer(builder, 15, () => DocumentSettings.OutputMode);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "row mb-2");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "col-12");
                builder.AddAttribute(20, "style", "display: flex; align-items: center;");
                builder.OpenComponent<SfSwitch<bool>>(21);
                builder.AddComponentParameter(22, "ID", "epostcombine");
                builder.AddComponentParameter(23, "Checked", DocumentSettings.EPostCombinePerDoctor);
                builder.AddComponentParameter(24, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => DocumentSettings.EPostCombinePerDoctor = value));
                builder.AddComponentParameter(25, "CheckedExpression", (Expression<Func<bool>>)(() => DocumentSettings.EPostCombinePerDoctor));
                builder.CloseComponent();
                builder.AddMarkupContent(26, "<label for=\"epostcombine\" style=\"margin-left: 0.5rem; margin-bottom: 0;\">E-Postbrief: mehrere Briefe eines Arztes zu einer Sendung zusammenfassen</label>");
                builder.CloseElement();
                builder.CloseElement();

                // Hint shown when combining is on but the letter template has no separator; the
                // check is cached per template array.
                if (DocumentSettings.EPostCombinePerDoctor && !TemplateHasEPostSeparator())
                {
                    builder.AddMarkupContent(27, """
                        <div class="row mb-2"><div class="col-12"><p class="info" style="margin-bottom: 0;"><span class="fa-sharp-duotone fa-light fa-2xl fa-info-circle"></span>
                            Die Briefvorlage enthält keinen Serienbrief-Trenner. Solange er fehlt, wirkt sich diese Einstellung nicht aus -
                            fügen Sie ihn im Dokumenteneditor über &quot;E-Post&quot; ein.</p></div></div>
                        """);
                }
            }

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "row");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col-12 col-md-6");
            builder.OpenComponent<SfTextBox>(32);
            builder.AddComponentParameter(33, "ID", "outputpath");
            builder.AddComponentParameter(34, "Placeholder", "Ausgabepfad");
            builder.AddComponentParameter(35, "FloatLabelType", FloatLabelType.Always);
            builder.AddComponentParameter(36, "Blur", EventCallback.Factory.Create<FocusOutEventArgs>(this, OnOutputPathBlur));
            builder.AddComponentParameter(37, "Value", DocumentSettings.OutputFolder);
            builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DocumentSettings.OutputFolder = value));
            builder.AddComponentParameter(39, "ValueExpression", (Expression<Func<string>>)(() => DocumentSettings.OutputFolder));
            // Reference used by code outside this render method; it is reassigned on each render
            // of the text box.
            builder.AddComponentReferenceCapture(40, reference => txtOutputPath = (SfTextBox)reference);
            builder.CloseComponent();
            RenderValidationContainer(builder, 41, () => DocumentSettings.OutputFolder);
            builder.CloseElement();
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col-12 col-md-1");
            builder.AddAttribute(44, "style", "display: flex;align-items: center;margin-top: 7px;");
            builder.OpenComponent<SfButton>(45);
            builder.AddComponentParameter(46, "ID", "openfolder");
            builder.AddComponentParameter(47, "type", "button");
            builder.AddComponentParameter(48, "IconCss", "fa-sharp-duotone fa-light fa-lg fa-folder-magnifying-glass");
            builder.AddComponentParameter(49, "CssClass", "e-outline e-primary");
            builder.AddComponentParameter(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenFolderDialog));
            builder.AddAttribute(51, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Durchsuchen")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "row");
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "col-12 col-md-6");
            builder.OpenComponent<SfTextBox>(56);
            builder.AddComponentParameter(57, "ID", "outputfilename");
            builder.AddComponentParameter(58, "Placeholder", "Dateiname der Druckausgabe");
            builder.AddComponentParameter(59, "FloatLabelType", FloatLabelType.Always);
            builder.AddComponentParameter(60, "Value", DocumentSettings.OutputFileName);
            builder.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DocumentSettings.OutputFileName = value));
            builder.AddComponentParameter(62, "ValueExpression", (Expression<Func<string>>)(() => DocumentSettings.OutputFileName));
            builder.AddComponentReferenceCapture(63, reference => txtOutputFileName = (SfTextBox)reference);
            builder.CloseComponent();
            RenderValidationContainer(builder, 64, () => DocumentSettings.OutputFileName);
            builder.CloseElement();
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "col-12 col-md-6");
            builder.AddAttribute(67, "style", "display: flex;align-items: center;margin-top: 7px;");
            builder.OpenComponent<SfDropDownButton>(68);
            builder.AddComponentParameter(69, "ID", "filenameplaceholder");
            builder.AddComponentParameter(70, "Content", "Platzhalter");
            builder.AddComponentParameter(71, "IconCss", "fa-sharp-duotone fa-light fa-lg fa-brackets-curly");
            builder.AddComponentParameter(72, "CssClass", "e-outline e-primary");
            builder.AddComponentParameter(73, "Items", _fileNamePlaceholderItems);
            builder.AddAttribute(74, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DropDownButtonEvents>(0);
                // Placeholder choices arrive through DropDownButtonEvents.ItemSelected, which
                // calls OnFileNamePlaceholderSelect with the clicked item.
                events.AddComponentParameter(1, "ItemSelected", EventCallback.Factory.Create<Syncfusion.Blazor.SplitButtons.MenuEventArgs>(this, OnFileNamePlaceholderSelect));
                events.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(75, """
                <p class="mx-2">Mit dem Word-Editor, den Sie über die nachfolgende Schaltfläche öffnen, können Sie das Drucklayout für einen Serienbrief bearbeiten.<br>
                    Wir empfehlen, das Dokument zunächst in Microsoft Word zu erstellen und anschließend im Word-Editor von ObbeVia zu öffnen.<br>
                    In den meisten Fällen wird das Dokument vollständig korrekt übernommen. Sollte es in Ihrem Dokument zu leichten Abweichungen kommen, können Sie diese direkt im ObbeVia anpassen.</p>
                """);

            // The letter template button is always shown. The list template button appears for
            // doctors only while ListPdfRequired holds, and that is evaluated again on every
            // render, so changing the print mode shows or hides it.
            RenderEditorButtonRow(builder, 76, "doceditorbtn", "Dokumententext für PDF bearbeiten", false, () => DocumentSettings.Template);

            if (ImportType == ProgramModule.Doctors && ListPdfRequired)
            {
                RenderEditorButtonRow(builder, 77, "listdoceditorbtn", "Dokumententext für Listen-PDF bearbeiten", true, () => DocumentSettings.ListTemplate);
            }
        }

        private void RenderDropDown<TValue>(RenderTreeBuilder builder, int sequence, string id, string placeholder,
            List<DropDownListModel> dataSource, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDropDownList<TValue, DropDownListModel>>(0);
            builder.AddComponentParameter(1, "ID", id);
            builder.AddComponentParameter(2, "Placeholder", placeholder);
            builder.AddComponentParameter(3, "FloatLabelType", FloatLabelType.Always);
            builder.AddComponentParameter(4, "DataSource", dataSource);
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(fields =>
            {
                fields.OpenComponent<DropDownListFieldSettings>(0);
                fields.AddComponentParameter(1, "Text", "Text");
                fields.AddComponentParameter(2, "Value", "ValueEnum");
                fields.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void RenderEditorButtonRow(RenderTreeBuilder builder, int sequence, string id, string text, bool listPdf, Expression<Func<byte[]>> templateField)
        {
            // The button opens the editor for the given template kind. The validation message next
            // to it is tied to the template byte array, so errors for Template or ListTemplate
            // appear beside their own button.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-2");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12");
            builder.AddAttribute(4, "style", "display: flex; align-items: center;");
            builder.OpenComponent<SfButton>(5);
            builder.AddComponentParameter(6, "ID", id);
            builder.AddComponentParameter(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowEditor(listPdf)));
            builder.AddComponentParameter(8, "type", "button");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, text)));
            builder.CloseComponent();
            RenderValidationContainer(builder, 10, templateField, "margin-left:0.5rem;");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private static void RenderValidationContainer<T>(RenderTreeBuilder builder, int sequence, Expression<Func<T>> field, string style = null)
        {
            // The non-breaking space after the message gives the container a line height even when
            // there is no message, so the layout does not jump when a message appears.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "validation-container");
            builder.AddAttribute(2, "style", style);
            builder.OpenComponent<ValidationMessage<T>>(3);
            builder.AddComponentParameter(4, "For", field);
            builder.CloseComponent();
            builder.AddContent(5, "\u00A0");
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderEditorDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "ID", "doceditordlg");
            builder.AddComponentParameter(2, "Width", "90%");
            builder.AddComponentParameter(3, "Height", "90%");
            builder.AddComponentParameter(4, "IsModal", true);
            // With AllowPrerender the dialog content, including the document editor, is rendered
            // while the dialog is hidden; the editor's Created event and DocEditorRef can
            // therefore exist before the first opening.
            builder.AddComponentParameter(5, "AllowPrerender", true);
            builder.AddComponentParameter(6, "Visible", _editTemplate);
            // Keeps _editTemplate in step when the dialog changes its own visibility, so the next
            // render does not reopen or keep open a dialog the user closed.
            builder.AddComponentParameter(7, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _editTemplate = value));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddAttribute(1, "Header", (RenderFragment)(header =>
                    header.AddContent(0, _editingListPdf ? "Listen-PDF-Vorlage bearbeiten" : "Briefvorlage bearbeiten")));
                dialog.AddAttribute(2, "Content", (RenderFragment)RenderEditorContent);
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(3);
                dialog.AddAttribute(4, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(0);
                    buttons.AddComponentParameter(1, "Content", "Hilfe");
                    buttons.AddComponentParameter(2, "IconCss", "fa-sharp-duotone fa-light fa-circle-question");
                    buttons.AddComponentParameter(3, "IsPrimary", false);
                    buttons.AddComponentParameter(4, "CssClass", "doceditor-help-btn");
                    buttons.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowDocEditorHelp));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(6);
                    buttons.AddComponentParameter(7, "Content", "Abbrechen");
                    buttons.AddComponentParameter(8, "IsPrimary", false);
                    buttons.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DialogCancelClick));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(10);
                    buttons.AddComponentParameter(11, "Content", "OK");
                    buttons.AddComponentParameter(12, "IsPrimary", true);
                    buttons.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DialogOKClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogEvents>(5);
                dialog.AddComponentParameter(6, "Opened", EventCallback.Factory.Create<OpenEventArgs>(this, DialogOpened));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(7);
                dialog.AddComponentParameter(8, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            // Reference used by ShowEditor to refresh the dialog position before opening.
            builder.AddComponentReferenceCapture(9, reference => DocEditorDialog = (SfDialog)reference);
            builder.CloseComponent();
        }

        private void RenderEditorContent(RenderTreeBuilder builder)
        {
            // The busy overlay is a sibling of the editor inside a relatively positioned wrapper,
            // so it covers only the editor area and not the dialog footer.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "epost-editor-wrapper");
            builder.OpenComponent<SfDocumentEditorContainer>(2);
            builder.AddComponentParameter(3, "ID", "doceditorcontainer");
            builder.AddComponentParameter(4, "EnableToolbar", true);
            builder.AddComponentParameter(5, "Width", "100%");
            builder.AddComponentParameter(6, "Height", "100%");
            builder.AddComponentParameter(7, "ToolbarItems", Items);
            builder.AddComponentParameter(8, "DocumentEditorSettings", settings);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DocumentEditorContainerEvents>(0);
                events.AddComponentParameter(1, "Created", EventCallback.Factory.Create<object>(this, OnCreated));
                events.AddComponentParameter(2, "OnToolbarClick", EventCallback.Factory.Create<Syncfusion.Blazor.DocumentEditor.ClickEventArgs>(this, OnToolbarClick));
                events.AddComponentParameter(3, "DocumentChanged", EventCallback.Factory.Create<ContainerDocumentChangeEventArgs>(this, OnDocumentChanged));
                events.AddComponentParameter(4, "ContentChanged", EventCallback.Factory.Create<ContainerContentChangeEventArgs>(this, OnContentChanged));
                events.CloseComponent();
            }));
            // Captures the editor container; every editor method reads DocumentEditor through this
            // reference.
            builder.AddComponentReferenceCapture(10, reference => DocEditorRef = (SfDocumentEditorContainer)reference);
            builder.CloseComponent();
            if (_epostBusy)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "epost-busy-overlay");
                builder.AddMarkupContent(13, "<div class=\"epost-spinner\"></div>");
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "epost-busy-text");
                builder.AddContent(16, _busyText);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private void RenderInsertFieldDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "ID", "insertfielddlg");
            builder.AddComponentParameter(2, "Width", "470px");
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "AllowDragging", true);
            // An explicit z-index of 2000 is set because this dialog opens over the modal editor
            // dialog.
            builder.AddComponentParameter(5, "ZIndex", 2000d);
            builder.AddComponentParameter(6, "Visible", _showInsertFieldDialog);
            builder.AddComponentParameter(7, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _showInsertFieldDialog = value));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddAttribute(1, "Header", (RenderFragment)(header =>
                    header.AddMarkupContent(0, "Seriendruckfeld an aktueller Position einfügen")));
                dialog.AddAttribute(2, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(0, "div");
                    // Keydown is caught on the wrapping div, so an Enter pressed inside the
                    // drop-down reaches OnMergeFieldKeyDown.
                    content.AddAttribute(1, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnMergeFieldKeyDown));
                    content.OpenComponent<SfDropDownList<string, string>>(2);
                    content.AddComponentParameter(3, "ID", "insertField");
                    content.AddComponentParameter(4, "DataSource", _insertFieldItems);
                    content.AddComponentParameter(5, "Placeholder", "Bitte wählen");
                    content.AddComponentParameter(6, "Width", "420px");
                    content.AddComponentParameter(7, "Value", _selectedMergeField);
                    content.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedMergeField = value));
                    content.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => _selectedMergeField));
                    content.AddAttribute(10, "ChildContent", (RenderFragment)(events =>
                    {
                        events.OpenComponent<DropDownListEvents<string, string>>(0);
                        events.AddComponentParameter(1, "Opened", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.PopupEventArgs>(this, OnMergeFieldPopupOpened));
                        events.AddComponentParameter(2, "Closed", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ClosedEventArgs>(this, OnMergeFieldPopupClosed));
                        events.CloseComponent();
                    }));
                    content.AddComponentReferenceCapture(11, reference => MergeFieldDropDown = (SfDropDownList<string, string>)reference);
                    content.CloseComponent();
                    content.CloseElement();
                }));
                dialog.AddAttribute(3, "FooterTemplate", (RenderFragment)(footer =>
                {
                    // A plain button rather than a DialogButton, styled by the accent class
                    // instead of e-primary; the style block gives the reason.
                    footer.OpenElement(0, "button");
                    footer.AddAttribute(1, "type", "button");
                    footer.AddAttribute(2, "id", InsertButtonId);
                    footer.AddAttribute(3, "class", "e-btn e-control insertfield-accent-btn");
                    // Click inserts the selected entry; keydown with an arrow key opens the
                    // suggestion list.
                    footer.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InsertSelectedMergeFieldAsync));
                    footer.AddAttribute(5, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnInsertButtonKeyDown));
                    footer.AddMarkupContent(6, "Einfügen");
                    footer.CloseElement();
                    footer.OpenElement(7, "button");
                    footer.AddAttribute(8, "type", "button");
                    footer.AddAttribute(9, "class", "e-btn e-control");
                    footer.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseInsertFieldDialog));
                    footer.AddMarkupContent(11, "Schließen");
                    footer.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogEvents>(4);
                dialog.AddComponentParameter(5, "Opened", EventCallback.Factory.Create<OpenEventArgs>(this, OnInsertFieldDialogOpened));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(6);
                dialog.AddComponentParameter(7, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderContextMenus(RenderTreeBuilder builder)
        {
            // Two context menus without a target element. They open only programmatically, at the
            // toolbar button positions from getElementRect.
            builder.OpenComponent<SfContextMenu<MenuItem>>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<MenuItems>(0);
                menu.AddAttribute(1, "ChildContent", (RenderFragment)(items =>
                {
                    // Labels and icons are read at render time, so the check marks and the
                    // show/hide text follow the state flags after each StateHasChanged.
                    RenderMenuItem(items, 0, "addressZones", AddressZoneMenuText, AddressZoneIcon);
                    RenderMenuItem(items, 1, "Seitentrenner", "Seitentrenner einfügen", SeitentrennerIcon);
                    RenderMenuItem(items, 2, "Absender", "Absender einfügen", AbsenderIcon);
                    RenderMenuItem(items, 3, "Empfaenger", "Empfänger einfügen", EmpfaengerIcon);
                }));
                menu.CloseComponent();
                menu.OpenComponent<MenuEvents<MenuItem>>(2);
                menu.AddComponentParameter(3, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs<MenuItem>>(this, OnEPostMenuSelect));
                menu.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(2, reference => EPostMenu = (SfContextMenu<MenuItem>)reference);
            builder.CloseComponent();

            builder.OpenComponent<SfContextMenu<MenuItem>>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<MenuItems>(0);
                menu.AddAttribute(1, "ChildContent", (RenderFragment)(items =>
                {
                    RenderMenuItem(items, 0, "previewPrint", "Vorschau für Postdruck (PDF)", "fa-sharp-duotone fa-light fa-print");
                    RenderMenuItem(items, 1, "previewMail", "Vorschau für Mailversand (PDF)", "fa-sharp-duotone fa-light fa-envelope");
                }));
                menu.CloseComponent();
                menu.OpenComponent<MenuEvents<MenuItem>>(2);
                menu.AddComponentParameter(3, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs<MenuItem>>(this, OnPreviewMenuSelect));
                menu.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(5, reference => PreviewMenu = (SfContextMenu<MenuItem>)reference);
            builder.CloseComponent();
        }

        private static void RenderMenuItem(RenderTreeBuilder builder, int sequence, string id, string text, string iconCss)
        {
            // Each item gets its own region, so the helper can number from 0 for every call.
            builder.OpenRegion(sequence);
            builder.OpenComponent<MenuItem>(0);
            builder.AddComponentParameter(1, "Id", id);
            builder.AddComponentParameter(2, "Text", text);
            builder.AddComponentParameter(3, "IconCss", iconCss);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Style block emitted on every render. It targets the dialog ids doceditordlg and
        /// insertfielddlg and the overlay and icon classes used above, so renaming any of them
        /// means updating these selectors as well.
        /// </summary>
        private const string EditorStyles = """
            <style>
                /* Schiebt den Hilfe-Button im Footer des Dokumenten-Editor-Dialogs ganz nach links,
                   während "Abbrechen"/"OK" rechts ausgerichtet bleiben. */
                #doceditordlg .e-footer-content .doceditor-help-btn {
                    float: left;
                    margin-right: auto;
                }

                /* Abstand zwischen den beiden Buttons des selbst gebauten Footers (FooterTemplate). */
                #insertfielddlg .e-footer-content .e-btn + .e-btn {
                    margin-left: 8px;
                }

                /* "Einfügen" sieht aus wie ein primärer Button, trägt aber bewusst NICHT die Klasse "e-primary":
                   SfDialog klickt bei ENTER automatisch den ersten .e-primary-Button im Footer. Da ENTER hier
                   den fokussierten "Einfügen"-Button auslöst, würde das Feld sonst doppelt eingefügt. */
                #insertfielddlg .insertfield-accent-btn {
                    background-color: var(--color-sf-primary-bg-color);
                    border-color: var(--color-sf-primary-border-color);
                    color: var(--color-sf-primary-text-color, #fff);
                }

                #insertfielddlg .insertfield-accent-btn:hover {
                    background-color: var(--color-sf-primary-bg-color-hover);
                    border-color: var(--color-sf-primary-border-color-hover);
                }

                #insertfielddlg .insertfield-accent-btn:active {
                    background-color: var(--color-sf-primary-bg-color-pressed);
                    border-color: var(--color-sf-primary-border-color-pressed);
                }

                /* Der Fokus liegt fast immer auf diesem Button – deshalb deutlich sichtbar machen. */
                #insertfielddlg .insertfield-accent-btn:focus,
                #insertfielddlg .insertfield-accent-btn:focus-visible {
                    outline: 2px solid var(--color-sf-primary-border-color-focus, #000);
                    outline-offset: 1px;
                }

                /* Wrapper um den DocumentEditor, damit das Lade-Overlay (Spinner) darüber positioniert werden kann. */
                .epost-editor-wrapper {
                    position: relative;
                    width: 100%;
                    height: 100%;
                }

                /* Halbtransparentes Overlay mit Spinner während des Server-Roundtrips (E-Post-Feld einfügen). */
                .epost-busy-overlay {
                    position: absolute;
                    inset: 0;
                    background: rgba(255, 255, 255, 0.8);
                    backdrop-filter: blur(4px);
                    display: flex;
                    flex-direction: column;
                    align-items: center;
                    justify-content: center;
                    z-index: 1000;
                }

                .epost-spinner {
                    width: 48px;
                    height: 48px;
                    border: 5px solid rgba(0, 51, 122, 0.25);
                    border-top-color: var(--mm-primary-color);
                    border-radius: 50%;
                    animation: epost-spin 0.8s linear infinite;
                }

                .epost-busy-text {
                    margin-top: 12px;
                    color: var(--mm-primary-color);
                    font-size: 18px;
                    font-weight: 600;
                    white-space: pre-line;
                    text-align: center;
                }

                @keyframes epost-spin {
                    to { transform: rotate(360deg); }
                }

                /* Färbt das Icon eines Toolbar-Buttons (Mailtext, Seriendruckfeld) schwarz.
                   Bei FontAwesome-Duotone-Icons setzen ::before (Primär-) und ::after (Sekundärebene) die Farbe. */
                .mm-icon-black::before {
                    color: #000 !important;
                }
                .mm-icon-black::after {
                    color: #fff !important;
                }

                /* Icon des "E-Post"-Toolbar-Buttons im Dokumenten-Editor.
                   Das Deutsche-Post-Logo (SVG) ist als Data-URI direkt eingebettet (keine externe Datei). */
                .epost-icon::before {
                    content: "";
                }

                .epost-icon {
                    display: inline-block;
                    width: 18px;
                    height: 16px;
                    background-repeat: no-repeat;
                    background-position: center;
                    background-size: contain;
                    background-image: url("data:image/svg+xml;base64,PD94bWwgdmVyc2lvbj0iMS4wIiBlbmNvZGluZz0idXRmLTgiPz4NCjwhLS0gR2VuZXJhdG9yOiBBZG9iZSBJbGx1c3RyYXRvciAyMi4xLjAsIFNWRyBFeHBvcnQgUGx1Zy1JbiAuIFNWRyBWZXJzaW9uOiA2LjAwIEJ1aWxkIDApICAtLT4NCjxzdmcgdmVyc2lvbj0iMS4xIiBpZD0iTGF5ZXJfMSIgeG1sbnM9Imh0dHA6Ly93d3cudzMub3JnLzIwMDAvc3ZnIiB4bWxuczp4bGluaz0iaHR0cDovL3d3dy53My5vcmcvMTk5OS94bGluayIgeD0iMHB4IiB5PSIwcHgiDQoJIHZpZXdCb3g9IjAgMCAyNDIwLjkgMTkxNS40IiBzdHlsZT0iZW5hYmxlLWJhY2tncm91bmQ6bmV3IDAgMCAyNDIwLjkgMTkxNS40OyIgeG1sOnNwYWNlPSJwcmVzZXJ2ZSI+DQo8cGF0aCBkPSJNNDY5LjEsMTkxNS40aDMyMS43bDMyNC42LTMyOC4zSDc5My42TDQ2OS4xLDE5MTUuNHogTTI0MjAuOSwyNzIuNWwtNTcwLjgtMTQyLjNjLTgsMTYxLjQtNDYuMSwzOTMuMi0xMDEuOSw1NDQuOQ0KCWMxLjEtMzk3LjctMzEyLjktNjc1LjYtNjkyLjctNjc1QzYzMywwLDI5NiwzNjIuMSwzNzYuNSw4MDguOGMtNjcuOC0xMDQuNS0xNjUuNC0zMzIuNS0xMjUuMy02NDhMMy45LDIzOS4xDQoJQy00MCw3OTUuMiwyODYsMTUyNy43LDExMjguNCwxNTI4LjJDMTg3Mi45LDE1MjguNSwyMzc1LjQsOTQxLjgsMjQyMC45LDI3Mi41TDI0MjAuOSwyNzIuNXogTTE1MjAuNCw2OTcuMg0KCWMtNC4zLDI1Mi0yMTIuMSw0NTIuNy00NjQuMSw0NDguNGMtMjUxLjcsMC00NTUuOC0yMDQuNC00NTUuOC00NTYuMXMyMDQuMS00NTYuMSw0NTUuOC00NTYuMWgxNS43DQoJQzEzMjQsMjM3LjQsMTUyNC43LDQ0NS4zLDE1MjAuNCw2OTcuMnogTTExODkuNiwxNTg3LjJsMzI0LjgsMzI4LjNoMzIxLjRsLTMyNC4zLTMyOC4zSDExODkuNnogTTE2MjMuOCwxNTg3LjJsMzI0LjMsMzI4LjNoMzIxLjQNCglsLTMyNC42LTMyOC4zSDE2MjMuOHogTTM2MC4zLDE1ODcuMkwzNS4yLDE5MTUuNGgzMjJsMzI0LjMtMzI4LjNIMzYwLjN6Ii8+DQo8L3N2Zz4NCg==");
                }

                /* Farbanpassung bei Editor-Linealen */
                .e-de-vRuler {
                    background-color: var(--color-sf-content-bg-color-alt3);
                    border-right: 0.5px solid var(--color-sf-border-dark)
                }
                .e-de-hRuler {
                    background-color: var(--color-sf-content-bg-color-alt3);
                    border-bottom: 0.5px solid var(--color-sf-border-dark)
                }

                .e-de-ruler-margin {
                    background-color: #fff;
                }
            </style>

            """;
    }
}
