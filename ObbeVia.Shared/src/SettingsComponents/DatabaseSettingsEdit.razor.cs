/*
 * Renders the database or server part of a settings form and validates it. The component builds
 * its render tree by hand instead of from markup. In standalone mode it edits a local database
 * folder, typed in or picked with a folder dialog. Otherwise it edits a server address, and the
 * form stays invalid until a connection check reaches that exact address. Every input writes
 * straight into the DatabaseSettings parameter. A validation handler is attached to whichever
 * EditContext the parent passes, and CheckConnection writes to the same ValidationMessageStore. A
 * successful check stores the loaded settings in AppState and may raise OnServerSettingsLoaded so
 * the parent can reload.
 */
using FluentValidation;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using ObbeVia.Proxy.Extentions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using System.Linq.Expressions;
using System.Text.Json;
using Syncfusion.Blazor.Notifications;
using System.Text.RegularExpressions;

namespace ObbeVia.Shared.SettingsComponents
{
    /// <summary>
    /// Implements IDisposable so that Dispose can detach the validation handler from the parent's
    /// EditContext when the component goes away.
    /// </summary>
    public class DatabaseSettingsEdit : ComponentBase, IDisposable
    {
        [Inject]
        private ToastService ToastService { get; set; }

        [Inject]
        private IAppState AppState { get; set; }

        [Inject]
        private IObbeViaProxy Proxy { get; set; }

        [Inject]
        private IFolderDialogService FolderDialog { get; set; }

        /// <summary>
        /// Target of every input binding: each ValueChanged callback assigns straight into this
        /// object. The default instance only matters until the parent supplies its own.
        /// </summary>
        [Parameter]
        public DatabaseSettings DatabaseSettings { get; set; } = new DatabaseSettings();

        /// <summary>
        /// Parent form context. OnParametersSet attaches the validation handler to each new
        /// instance. CheckConnection and OnBlurDatabaseFolder call into it directly.
        /// </summary>
        [Parameter]
        public EditContext EditContext { get; set; }

        /// <summary>
        /// Raised from OnAfterRenderAsync on the first render only, after the one-time focus
        /// attempt on the address box.
        /// </summary>
        [Parameter]
        public EventCallback OnFirstRenderCompleted { get; set; }

        /// <summary>
        /// Raised by NotifyServerSettingsLoadedAsync only when a check loads settings while moving
        /// from an already connected host to a different one.
        /// </summary>
        [Parameter]
        public EventCallback OnServerSettingsLoaded { get; set; }

        /// <summary>
        /// Filled by the reference capture in whichever address branch is rendered.
        /// OnAfterRenderAsync uses it once to move focus.
        /// </summary>
        public SfTextBox txtDatabaseFolder { get; set; }

        /// <summary>
        /// Created in WireEditContext for the currently wired EditContext. It holds messages for
        /// the DatabaseFolder field and for a ConnectionStatus field on this component. No input is
        /// bound to ConnectionStatus, so an empty message there shows no text but still counts as a
        /// validation error and blocks submit.
        /// </summary>
        private ValidationMessageStore _messageStore = null!;
        /// <summary>
        /// Cleared after the first successful focus call, so focus is not taken again on later
        /// renders.
        /// </summary>
        private bool _focusPending = true;
        /// <summary>
        /// Controls whether the block of archive, retention, screening system, mail, start module
        /// and telemetry inputs is rendered at all.
        /// </summary>
        private bool _showAllSettings = false;
        /// <summary>
        /// True while a health check is pending; it disables the check button so a second check
        /// cannot start from the UI meanwhile.
        /// </summary>
        private bool _checkingConnection = false;
        /// <summary>
        /// Set when the server's major or minor version differs from the client's. It keeps the
        /// not-yet-configured text from replacing the conflict message.
        /// </summary>
        private bool _versionConflict = false;
        /// <summary>
        /// Rendered as raw markup below the address box. Server and exception texts are therefore
        /// HTML-encoded before they go in, while the spinner text deliberately carries an icon
        /// element.
        /// </summary>
        private string _serverResult = String.Empty;
        private string _serverResultColor = "black";
        /// <summary>
        /// The exact delegate attached to the EditContext is kept so UnwireEditContext can remove
        /// that same instance.
        /// </summary>
        private EventHandler<ValidationRequestedEventArgs> _validationRequestedHandler = null!;
        /// <summary>
        /// Compared by reference in OnParametersSet to detect that the parent passed a different
        /// EditContext.
        /// </summary>
        private EditContext _wiredEditContext;
        /// <summary>
        /// Set in OnInitialized when the licence rule forces telemetry on; it disables the switch
        /// so the forced value cannot be turned off.
        /// </summary>
        private bool _telemetryDisabled = false;
        /// <summary>
        /// Suffix text appended to the telemetry label that explains why the switch is locked.
        /// </summary>
        private string _telemetryLabelAddon = "";

        /// <summary>
        /// The first entry has an empty value and acts as the "please choose" placeholder.
        /// CheckConnection treats an empty ScreeningSystem on loaded settings as a server that is
        /// not configured yet.
        /// </summary>
        List<DropDownListModel> systems = new List<DropDownListModel>
        {
            new DropDownListModel { Text = "- Bitte wählen -", Value = "" },
            new DropDownListModel { Text = "MammaSoft", Value = "MammaSoft" },
            new DropDownListModel { Text = "QuadeNo", Value = "QuadeNo" },
        };

        /// <summary>
        /// These entries carry their value in ValueEnum rather than Value. The start-module
        /// dropdown maps its Value field to ValueEnum for this reason.
        /// </summary>
        private List<DropDownListModel> _startModules = new List<DropDownListModel>
        {
            new DropDownListModel { Text = "unauffällige Benachrichtigungen", ValueEnum = ProgramModule.Healthy },
            new DropDownListModel { Text = "Arzt-Benachrichtigungen", ValueEnum = ProgramModule.Doctors },
        };

        /// <summary>
        /// Looked up by the ID of the focused control in OnTooltipRender. Descriptions are rendered
        /// as markup. In standalone mode OnInitialized replaces entry 0 with a folder-specific
        /// text.
        /// </summary>
        private List<TooltipModel> _tooltipList = new List<TooltipModel>()
        {
            new TooltipModel(){ID = "databasefolder", Name = "Serveradresse", Description = "Bitte geben Sie die Adresse zum ObbeVia.Server an. Falls nicht der Standardport verwendet wird, geben Sie diesen bitte mit : abgetrennt mit an."},
            new TooltipModel(){ID = "retention", Name = "Aufbewahrungsdauer", Description = $"Anzahl der Tage, die Untersuchungen in der Datenbank gespeichert werden sollen. Wir empfehlen mindestens 7 Tage, damit Mail-Rückläufer korrekt verarbeitet werden können. Um Rückfragen von Teilnehmerinnen einfacher bearbeiten zu können, ist ein längerer Zeitraum sinnvoll."},
            new TooltipModel(){ID = "screeningsystem", Name = "Screening-System", Description = "Das bei Ihnen eingesetzte Screening-System. Davon hängt der Aufbau der Datenbank sowie z.B. die Auswahl der Seriendruckfelder ab."},
            new TooltipModel(){ID = "mail", Name = "Praxis-Email-Adresse", Description = "Die E-Mail-Adresse, unter der Sie Nachrichten von ObbeVia z.B. zu wichtigen Neuerungen oder Updates erhalten möchten."},
            new TooltipModel(){ID = "telemetry", Name = "Anonyme Nutzungsstatistiken", Description = $"ObbeVia sendet anonyme Nutzungsstatistiken, um die Software weiter zu verbessern. Diese Funktion ist in der Betaversion verpflichtend."},
            new TooltipModel(){ID = "startmodule", Name = "Modul beim Programmstart", Description = "Legt fest, welches Modul (unauffällige, auffällige oder Arzt-Benachrichtigungen) nach dem Start von ObbeVia automatisch geöffnet wird."},
        };

        /// <summary>
        /// Set by OnTooltipRender just before the tooltip opens and read by the ContentTemplate.
        /// TipTitle below works the same way.
        /// </summary>
        private string TipDescription { get; set; }

        private string TipTitle { get; set; }

        /// <summary>
        /// Builds the whole UI. The address box and its side button depend on the app type, and the
        /// extra settings block depends on _showAllSettings. Everything is wrapped in one tooltip,
        /// so focusing any matching control triggers OnTooltipRender.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Standalone mode explains the choice of a database folder. Any other app type
            // explains the server address instead.
            if (AppState.AppType == MMAppType.Standalone)
            {
                builder.AddMarkupContent(0, "<p>Bitte wählen Sie, in welchem Verzeichnis die Datenbank von ObbeVia gespeichert werden soll.</p>");
                builder.AddMarkupContent(1, "<p>Wenn Sie sich unsicher sind, lassen Sie die Voreinstellung. Dann wird die Datenbank lokal auf diesem Computer gespeichert.<br>\r\n        Wenn Sie die Datenbank lieber auf einem Netzlaufwerk haben möchten, wählen Sie bitte das gewünschte Verzeichnis.</p>");
            }
            else
            {
                builder.AddMarkupContent(2, "<p>Bitte geben Sie die Adresse zum ObbeVia.Server an. Falls nicht der Standardport verwendet wird, geben Sie diesen bitte mit : abgetrennt mit an.</p>");
            }

            // A single tooltip serves all inputs. The Target selector matches the controls, and
            // the tooltip opens on focus rather than on hover.
            builder.OpenComponent<SfTooltip>(3);
            builder.AddComponentParameter(4, "Width", "600px");
            builder.AddComponentParameter(5, "ID", "Tooltip");
            builder.AddComponentParameter(6, "Position", Syncfusion.Blazor.Popups.Position.BottomLeft);
            builder.AddComponentParameter(7, "OffsetX", 590d);
            builder.AddComponentParameter(8, "OpensOn", "Focus");
            builder.AddComponentParameter(9, "ShowTipPointer", false);
            builder.AddComponentParameter(10, "Target", ".e-control, .e-ddl");
            // OnRender picks the title and text for the focused control, or cancels the tooltip
            // when the control has none.
            builder.AddComponentParameter(11, "OnRender", EventCallback.Factory.Create<TooltipEventArgs>(this, OnTooltipRender));
            builder.AddAttribute(12, "ContentTemplate", (RenderFragment)(tip =>
            {
                tip.OpenElement(13, "h6");
                tip.AddContent(14, TipTitle);
                tip.CloseElement();
                tip.AddMarkupContent(15, "<hr style=\"margin-top: 0; margin-bottom: 5px;\">");
                tip.OpenElement(16, "p");
                // Cast to MarkupString so the <br/> and <b> tags in the descriptions render as
                // HTML.
                tip.AddContent(17, (MarkupString)TipDescription);
                tip.CloseElement();
            }));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
            {
                // Standalone branch: a folder text box plus a browse button that opens the folder
                // dialog.
                if (AppState.AppType == MMAppType.Standalone)
                {
                    content.OpenElement(19, "div");
                    content.AddAttribute(20, "class", "row");
                    content.OpenElement(21, "div");
                    content.AddAttribute(22, "class", "col-12 col-md-6");
                    content.OpenComponent<SfTextBox>(23);
                    content.AddComponentParameter(24, "ID", "databasefolder");
                    content.AddComponentParameter(25, "Placeholder", "Datenbankpfad");
                    content.AddComponentParameter(26, "FloatLabelType", FloatLabelType.Always);
                    // Value, ValueChanged and ValueExpression form a two-way binding. The
                    // expression identifies the field as DatabaseSettings.DatabaseFolder, which is
                    // the same FieldIdentifier the validation handler writes errors to, so
                    // ValidationMessage shows them here.
                    content.AddComponentParameter(27, "Value", DatabaseSettings.DatabaseFolder);
                    content.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DatabaseSettings.DatabaseFolder = value));
                    content.AddComponentParameter(29, "ValueExpression", (Expression<Func<string>>)(() => DatabaseSettings.DatabaseFolder));
                    content.AddComponentReferenceCapture(30, reference => txtDatabaseFolder = (SfTextBox)reference);
                    content.CloseComponent();
                    content.OpenElement(32, "div");
                    content.AddAttribute(33, "class", "validation-container");
                    content.OpenComponent<ValidationMessage<string>>(34);
                    content.AddComponentParameter(35, "For", (Expression<Func<string>>)(() => DatabaseSettings.DatabaseFolder));
                    content.CloseComponent();
                    // A non-breaking space keeps the validation container at one line of height
                    // when there is no message, so the layout does not jump.
                    content.AddContent(36, "\u00A0");
                    content.CloseElement();
                    content.CloseElement();
                    content.OpenElement(38, "div");
                    content.AddAttribute(39, "class", "col-12 col-md-1");
                    content.AddAttribute(40, "style", "display: flex;align-items: center;margin-top: 7px;");
                    content.OpenComponent<SfButton>(41);
                    content.AddComponentParameter(42, "ID", "openfolder");
                    content.AddComponentParameter(43, "type", "button");
                    content.AddComponentParameter(44, "IconCss", "fa-sharp-duotone fa-light fa-lg fa-folder-magnifying-glass");
                    content.AddComponentParameter(45, "CssClass", "e-outline e-primary");
                    // OpenFolderDialog runs synchronously and only overwrites the folder when a
                    // path was chosen.
                    content.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenFolderDialog));
                    content.AddAttribute(47, "ChildContent", (RenderFragment)(button => button.AddContent(48, "Durchsuchen")));
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                }
                else
                {
                    // Server branch: an address box that is corrected on blur, a connection check
                    // button, and a result line below them.
                    content.OpenElement(49, "div");
                    content.AddAttribute(50, "class", "row");
                    content.OpenElement(51, "div");
                    content.AddAttribute(52, "class", "col-12 col-md-6");
                    content.OpenComponent<SfTextBox>(53);
                    content.AddComponentParameter(54, "ID", "databasefolder");
                    // On losing focus, OnBlurDatabaseFolder may rewrite the address and validate
                    // the whole form again.
                    content.AddAttribute(55, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlurDatabaseFolder));
                    content.AddComponentParameter(56, "Placeholder", "Serveradresse mit Port");
                    content.AddComponentParameter(57, "FloatLabelType", FloatLabelType.Always);
                    content.AddComponentParameter(58, "Value", DatabaseSettings.DatabaseFolder);
                    content.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DatabaseSettings.DatabaseFolder = value));
                    content.AddComponentParameter(60, "ValueExpression", (Expression<Func<string>>)(() => DatabaseSettings.DatabaseFolder));
                    content.AddComponentReferenceCapture(61, reference => txtDatabaseFolder = (SfTextBox)reference);
                    content.CloseComponent();
                    content.OpenElement(63, "div");
                    content.AddAttribute(64, "class", "validation-container");
                    content.OpenComponent<ValidationMessage<string>>(65);
                    content.AddComponentParameter(66, "For", (Expression<Func<string>>)(() => DatabaseSettings.DatabaseFolder));
                    content.CloseComponent();
                    content.AddContent(67, "\u00A0");
                    content.CloseElement();
                    content.CloseElement();
                    content.OpenElement(69, "div");
                    content.AddAttribute(70, "class", "col-12 col-md-1");
                    content.AddAttribute(71, "style", "display: flex;align-items: center;margin-top: 7px;");
                    content.OpenComponent<SfButton>(72);
                    content.AddComponentParameter(73, "ID", "checkConnection");
                    content.AddComponentParameter(74, "type", "button");
                    content.AddComponentParameter(75, "IconCss", "fa-sharp-duotone fa-light fa-lg fa-link");
                    content.AddComponentParameter(76, "CssClass", "e-outline e-primary");
                    // Disabled while CheckConnection is waiting for the health check.
                    content.AddComponentParameter(77, "Disabled", _checkingConnection);
                    content.AddComponentParameter(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CheckConnection));
                    content.AddAttribute(79, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(80, "Verbindung prüfen")));
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                    content.OpenElement(82, "div");
                    content.AddAttribute(83, "class", "row");
                    content.OpenElement(84, "div");
                    content.AddAttribute(85, "class", "col-12");
                    content.OpenElement(86, "p");
                    // Color and text come from the fields that CheckConnection and the validation
                    // handler set: black while checking, green on success, red on errors.
                    content.AddAttribute(87, "style", "color:" + _serverResultColor);
                    content.AddContent(88, "\u00A0");
                    // Raw markup so the spinner icon in the checking text renders. Other content
                    // is encoded before it is stored.
                    content.AddContent(89, (MarkupString)_serverResult);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }

                // The extra settings appear in standalone mode, or when OnInitialized or
                // CheckConnection decided that this client may see them.
                if (_showAllSettings)
                {
                    content.OpenElement(90, "div");
                    content.AddAttribute(91, "class", "row");
                    content.OpenElement(92, "div");
                    content.AddAttribute(93, "class", "col-6 col-lg-3");
                    content.OpenComponent<SfNumericTextBox<int>>(94);
                    content.AddComponentParameter(95, "ID", "archive");
                    content.AddComponentParameter(96, "Placeholder", "Archivieren nach (Tagen)");
                    content.AddComponentParameter(97, "FloatLabelType", FloatLabelType.Always);
                    content.AddComponentParameter(98, "Value", DatabaseSettings.ArchiveDays);
                    content.AddComponentParameter(99, "ValueChanged", EventCallback.Factory.Create<int>(this, value => DatabaseSettings.ArchiveDays = value));
                    content.AddComponentParameter(100, "ValueExpression", (Expression<Func<int>>)(() => DatabaseSettings.ArchiveDays));
                    content.CloseComponent();
                    content.OpenElement(102, "div");
                    content.AddAttribute(103, "class", "validation-container");
                    content.OpenComponent<ValidationMessage<int>>(104);
                    content.AddComponentParameter(105, "For", (Expression<Func<int>>)(() => DatabaseSettings.ArchiveDays));
                    content.CloseComponent();
                    content.AddContent(106, "\u00A0");
                    content.CloseElement();
                    content.CloseElement();
                    content.OpenElement(108, "div");
                    content.AddAttribute(109, "class", "col-6 col-lg-3");
                    content.OpenComponent<SfNumericTextBox<int>>(110);
                    content.AddComponentParameter(111, "ID", "retention");
                    content.AddComponentParameter(112, "Placeholder", "Aufbewahrungsdauer (Tage)");
                    content.AddComponentParameter(113, "FloatLabelType", FloatLabelType.Always);
                    content.AddComponentParameter(114, "Value", DatabaseSettings.RetentionDays);
                    content.AddComponentParameter(115, "ValueChanged", EventCallback.Factory.Create<int>(this, value => DatabaseSettings.RetentionDays = value));
                    content.AddComponentParameter(116, "ValueExpression", (Expression<Func<int>>)(() => DatabaseSettings.RetentionDays));
                    content.CloseComponent();
                    content.OpenElement(118, "div");
                    content.AddAttribute(119, "class", "validation-container");
                    content.OpenComponent<ValidationMessage<int>>(120);
                    content.AddComponentParameter(121, "For", (Expression<Func<int>>)(() => DatabaseSettings.RetentionDays));
                    content.CloseComponent();
                    content.AddContent(122, "\u00A0");
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();

                    content.OpenElement(124, "div");
                    content.AddAttribute(125, "class", "row");
                    content.OpenElement(126, "div");
                    content.AddAttribute(127, "class", "col-6 col-lg-4");
                    content.OpenComponent<SfDropDownList<string, DropDownListModel>>(128);
                    content.AddComponentParameter(129, "ID", "screeningsystem");
                    content.AddComponentParameter(130, "Placeholder", "Ihr Screening-System");
                    content.AddComponentParameter(131, "FloatLabelType", FloatLabelType.Always);
                    // The placeholder entry with an empty value is part of the source, so an unset
                    // ScreeningSystem shows "please choose".
                    content.AddComponentParameter(132, "DataSource", (IEnumerable<DropDownListModel>)systems);
                    content.AddComponentParameter(133, "Value", DatabaseSettings.ScreeningSystem);
                    content.AddComponentParameter(134, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DatabaseSettings.ScreeningSystem = value));
                    content.AddComponentParameter(135, "ValueExpression", (Expression<Func<string>>)(() => DatabaseSettings.ScreeningSystem));
                    content.AddAttribute(136, "ChildContent", (RenderFragment)(fields =>
                    {
                        fields.OpenComponent<DropDownListFieldSettings>(137);
                        fields.AddComponentParameter(138, "Text", "Text");
                        fields.AddComponentParameter(139, "Value", "Value");
                        fields.CloseComponent();
                    }));
                    content.CloseComponent();
                    content.OpenElement(141, "div");
                    content.AddAttribute(142, "class", "validation-container");
                    content.OpenComponent<ValidationMessage<string>>(143);
                    content.AddComponentParameter(144, "For", (Expression<Func<string>>)(() => DatabaseSettings.ScreeningSystem));
                    content.CloseComponent();
                    content.AddContent(145, "\u00A0");
                    content.CloseElement();
                    content.CloseElement();
                    content.OpenElement(147, "div");
                    content.AddAttribute(148, "class", "col-6 col-lg-4");
                    content.OpenComponent<SfTextBox>(149);
                    content.AddComponentParameter(150, "ID", "mail");
                    content.AddComponentParameter(151, "Placeholder", "Praxis-Email-Adresse");
                    content.AddComponentParameter(152, "FloatLabelType", FloatLabelType.Always);
                    content.AddComponentParameter(153, "Value", DatabaseSettings.PracticeMailAddress);
                    content.AddComponentParameter(154, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DatabaseSettings.PracticeMailAddress = value));
                    content.AddComponentParameter(155, "ValueExpression", (Expression<Func<string>>)(() => DatabaseSettings.PracticeMailAddress));
                    content.CloseComponent();
                    content.OpenElement(157, "div");
                    content.AddAttribute(158, "class", "validation-container");
                    content.OpenComponent<ValidationMessage<string>>(159);
                    content.AddComponentParameter(160, "For", (Expression<Func<string>>)(() => DatabaseSettings.PracticeMailAddress));
                    content.CloseComponent();
                    content.AddContent(161, "\u00A0");
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();

                    content.OpenElement(163, "div");
                    content.AddAttribute(164, "class", "row");
                    content.OpenElement(165, "div");
                    content.AddAttribute(166, "class", "col-6 col-lg-4");
                    content.OpenComponent<SfDropDownList<ProgramModule, DropDownListModel>>(167);
                    content.AddComponentParameter(168, "ID", "startmodule");
                    content.AddComponentParameter(169, "Placeholder", "Modul beim Programmstart");
                    content.AddComponentParameter(170, "FloatLabelType", FloatLabelType.Always);
                    content.AddComponentParameter(171, "DataSource", (IEnumerable<DropDownListModel>)_startModules);
                    content.AddComponentParameter(172, "Value", DatabaseSettings.StartModule);
                    content.AddComponentParameter(173, "ValueChanged", EventCallback.Factory.Create<ProgramModule>(this, value => DatabaseSettings.StartModule = value));
                    content.AddComponentParameter(174, "ValueExpression", (Expression<Func<ProgramModule>>)(() => DatabaseSettings.StartModule));
                    content.AddAttribute(175, "ChildContent", (RenderFragment)(fields =>
                    {
                        fields.OpenComponent<DropDownListFieldSettings>(176);
                        fields.AddComponentParameter(177, "Text", "Text");
                        // Maps the dropdown value to the enum property, so the selection binds
                        // straight to StartModule.
                        fields.AddComponentParameter(178, "Value", "ValueEnum");
                        fields.CloseComponent();
                    }));
                    content.CloseComponent();
                    content.OpenElement(180, "div");
                    content.AddAttribute(181, "class", "validation-container");
                    content.OpenComponent<ValidationMessage<ProgramModule>>(182);
                    content.AddComponentParameter(183, "For", (Expression<Func<ProgramModule>>)(() => DatabaseSettings.StartModule));
                    content.CloseComponent();
                    content.AddContent(184, "\u00A0");
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();

                    content.OpenElement(186, "div");
                    content.AddAttribute(187, "class", "row");
                    content.OpenElement(188, "div");
                    content.AddAttribute(189, "class", "col-12");
                    content.AddAttribute(190, "style", "display: flex; align-items: center;");
                    content.OpenComponent<SfSwitch<bool>>(191);
                    content.AddComponentParameter(192, "ID", "telemetry");
                    // Locked by the licence rule in OnInitialized. The value is then already
                    // forced to true.
                    content.AddComponentParameter(193, "Disabled", _telemetryDisabled);
                    content.AddComponentParameter(194, "Checked", DatabaseSettings.SendTelemetry);
                    content.AddComponentParameter(195, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => DatabaseSettings.SendTelemetry = value));
                    content.AddComponentParameter(196, "CheckedExpression", (Expression<Func<bool>>)(() => DatabaseSettings.SendTelemetry));
                    content.CloseComponent();
                    content.AddContent(197, " ");
                    content.OpenElement(198, "label");
                    content.AddAttribute(199, "for", "telemetry");
                    content.AddContent(200, "Anonyme Nutzungsstatistiken senden ");
                    content.AddContent(201, _telemetryLabelAddon);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();

                    if (Regex.Replace(AppState.ServerHostname.ToLower(), @":\d+$", "") == "https://localhost")
                    {
                        content.OpenElement(202, "div");
                        content.AddAttribute(203, "class", "row");
                        content.OpenElement(204, "div");
                        content.AddAttribute(205, "class", "col-12");
                        content.AddAttribute(206, "style", "display: flex; align-items: center;");
                        content.OpenComponent<SfSwitch<bool>>(207);
                        content.AddComponentParameter(208, "ID", "localhost");
                        content.AddComponentParameter(209, "Checked", DatabaseSettings.LocalhostOnly);
                        content.AddComponentParameter(210, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => DatabaseSettings.LocalhostOnly = value));
                        content.AddComponentParameter(211, "CheckedExpression", (Expression<Func<bool>>)(() => DatabaseSettings.LocalhostOnly));
                        content.CloseComponent();
                        content.AddContent(212, " ");
                        content.AddMarkupContent(213, "<label for=\"localhost\">Konfiguration auf Localhost beschränken</label>");
                        content.CloseElement();
                        content.CloseElement();
                    }
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Resolves tooltip content from the ID of the element that received focus. TipTitle and
        /// TipDescription are set before the ContentTemplate reads them.
        /// </summary>
        public void OnTooltipRender(TooltipEventArgs args)
        {
            TooltipModel matchingItem = _tooltipList.FirstOrDefault(c => c.ID == args.Target.ID);

            if (matchingItem == null)
            {
                // Controls without an entry get no tooltip, for example "archive", "localhost",
                // "openfolder" or "checkConnection".
                args.Cancel = true;
                return;
            }

            // Set the tooltip content
            TipDescription = matchingItem.Description;
            TipTitle = matchingItem.Name;
        }

        /// <summary>
        /// Decides once, before the first render, whether the extra settings are visible and
        /// whether telemetry is forced on.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Zeige alle Einstellungen, wenn Demo-Datenbank-Modus
            if (AppState.AppType == MMAppType.Standalone)
            {
                _showAllSettings = true;
                // Standalone mode edits a folder instead of an address, so the first tooltip is
                // replaced with a folder description and kept at index 0.
                _tooltipList[0] =  new TooltipModel(){ID = "databasefolder", Name = "Datenbankpfad", Description = "Pfad, in dem die Datenbank von ObbeVia abgespeichert wird.<br/>Standardvorgabe ist das Verzeichnis <b>ProgramData\\ObbeVia</b> in der Regel auf Laufwerk C:<br/>Wenn Sie den ObbeVia von mehreren Computern aus nutzen möchten, können Sie die Datenbank auf einem <b>Netzlaufwerk</b> ablegen. Beachten Sie dabei bitte, dass das Netzlaufwerk über einen Laufwerksbuchstaben verbunden sein muss. UNC-Pfade können nicht verwendet werden.<br/>Alle Benutzer, die ObbeVia verwenden, müssen auf den angegebenen Pfad <b>Schreibrechte</b> haben."};
            }
            else if (AppState.IsConnected)
            {
                if (AppState.Settings?.DatabaseSettings?.LocalhostOnly == false || Regex.Replace(AppState.ServerHostname.ToLower(), @":\d+$", "") == "https://localhost")
                {
                    _showAllSettings = true;
                }
            }
            // Wenn eine Healthy Notification läuft, zwinge Telemetrie an
            if (AppState.Licenses != null && AppState.HasDemoLicense("healthyNotifications") || !AppState.HasValidLicense("healthyNotifications"))
            {
                DatabaseSettings.SendTelemetry = true;
                _telemetryDisabled = true;
                // The label suffix separates the two cases: no valid licence, or a demo licence.
                if (!AppState.HasValidLicense("healthyNotifications"))
                    _telemetryLabelAddon = "(ohne Lizenz immer aktiviert)";
                else
                    _telemetryLabelAddon = "(in der Demoversion immer aktiviert)";
            }
        }

        /// <summary>
        /// The parent may swap EditContext between renders. Without rewiring, the handler would
        /// stay on the old instance and the new form would skip this component's checks.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Neuen EditContext in wire
            if (!ReferenceEquals(_wiredEditContext, EditContext))
            {
                // Detaching first ensures the handler is never attached to two contexts, nor twice
                // to the same one.
                UnwireEditContext();
                WireEditContext();
            }

            base.OnParametersSet();
        }

        /// <summary>
        /// Attaches a validation handler to EditContext and gives it a new message store.
        /// Standalone mode validates the folder on the server side; server mode demands a checked
        /// connection to the entered host.
        /// </summary>
        private void WireEditContext()
        {
            // With no EditContext, nothing is wired and _wiredEditContext stays null. A later
            // OnParametersSet with a real context will wire it.
            if (EditContext is null) return;
            _wiredEditContext = EditContext;
            // A new store per context, because a ValidationMessageStore belongs to the EditContext
            // it was created for.
            _messageStore = new ValidationMessageStore(EditContext);

            // Bei Demo-Datenbank-Modus immer validieren
            if (AppState.AppType == MMAppType.Standalone)
            {
            // Demo mode validates the folder through the proxy on every submit. Errors are
            // attached to the DatabaseFolder field. The event does not wait for a handler, so the
            // proxy call is awaited on the thread pool and its result is in the store before
            // Validate() returns.
            _validationRequestedHandler = (s, args) =>
            {
                // Reads the EditContext property at call time, not the captured context, so it
                // checks whether a context is currently present.
                if (EditContext is null) return;

                // Errors go on DatabaseSettings.DatabaseFolder so they appear under the folder box
                // through its ValidationMessage.
                var fieldIdentifier = new FieldIdentifier(DatabaseSettings, nameof(DatabaseSettings.DatabaseFolder));
                // Only this field's earlier messages are removed, so errors on other fields stay
                // untouched.
                _messageStore.Clear(fieldIdentifier);
                try
                {
                    var validateDatabaseSettingsResult = Task.Run(() => Proxy.ValidateDatabaseSettingsAsync(DatabaseSettings)).GetAwaiter().GetResult();
                    // Each returned string becomes its own message on the folder field. An empty
                    // result leaves the field valid.
                    if (validateDatabaseSettingsResult.Any())
                    {
                        foreach (var error in validateDatabaseSettingsResult)
                        {
                            _messageStore.Add(fieldIdentifier, error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failing proxy call becomes a folder error with the exception text, so
                    // validation fails instead of passing.
                    _messageStore.Add(fieldIdentifier, $"Verbindungsfehler: {ex.Message}");
                }

                // Tells the form to re-read the messages so the ValidationMessage components
                // update.
                EditContext.NotifyValidationStateChanged();
            };

            EditContext.OnValidationRequested += _validationRequestedHandler;
            return;
            }

            // Prüfen, ob die Konfiguration bearbeitet wird. Dann soll ein zwingend einzugebendes Feld geprüft werden
            _validationRequestedHandler = (s, args) =>
            {
                if (EditContext == null) return;

                // A FieldIdentifier on this component itself; no input is bound to it, so its
                // message is invisible but still makes validation fail.
                var connectionStatus = new FieldIdentifier(this, "ConnectionStatus");
                // Earlier ConnectionStatus messages are removed first, so a valid state is
                // restored once the host matches again.
                _messageStore.Clear(connectionStatus);

                // Prüfe, ob AppState verbunden ist UND zur eingegebenen Adresse verbunden ist
                if (!AppState.IsConnected || !IsConnectedToEnteredHost())
                {
                    // An empty message blocks submit, and the visible hint appears in the result
                    // line instead.
                    _messageStore.Add(connectionStatus, string.Empty);
                    _serverResult = "Bitte prüfen Sie zunächst die Verbindung zum Server.";
                    _serverResultColor = "red";                    
                }

                EditContext.NotifyValidationStateChanged();
            };

            EditContext.OnValidationRequested += _validationRequestedHandler;
        }

        /// <summary>
        /// Detaches the handler from the instance it was actually attached to, not from the current
        /// parameter, which may already be a new context.
        /// </summary>
        private void UnwireEditContext()
        {
            // Nur via Refence Equalität wiren. Nur Changed-Event feuert wenn reference equal.
            if (_wiredEditContext is not null && _validationRequestedHandler is not null)
            {
                _wiredEditContext.OnValidationRequested -= _validationRequestedHandler;
            }
            // Both references are reset so that a second call, for example from Dispose after a
            // rewire, detaches nothing twice.
            _validationRequestedHandler = null!;
            _wiredEditContext = null!;
        }

        /// <summary>
        /// Detaches the handler so the parent's EditContext stops calling into a removed component.
        /// </summary>
        public void Dispose()
        {
            UnwireEditContext();
        }

        /// <summary>
        /// Runs after every render. The _focusPending flag limits the focus call to the first time
        /// the address box reference exists.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (_focusPending && txtDatabaseFolder != null)
            {
                _focusPending = false;
                await txtDatabaseFolder.FocusAsync();
            }
            if (firstRender)
            {
                // The parent hears about the first render only after the focus attempt has been
                // awaited.
                await OnFirstRenderCompleted.InvokeAsync();
            }
        }

        /// <summary>
        /// A null or empty path, as when the dialog is closed without a choice, leaves the current
        /// folder unchanged.
        /// </summary>
        private void OpenFolderDialog()
        {
            var folderPath = FolderDialog.SelectFolder();
            if (!string.IsNullOrEmpty(folderPath))
            {
                DatabaseSettings.DatabaseFolder = folderPath;
            }
        }

        /// <summary>
        /// Checks the entered address against the server. On success it loads that server's
        /// settings into AppState; on failure it leaves a ConnectionStatus message that blocks
        /// submit. Each branch sets _serverResult and requests a render through InvokeAsync,
        /// because the method continues after awaits.
        /// </summary>
        private async void CheckConnection()
        {
            // Zustand vor dem Test sichern
            bool wasConnected = AppState.IsConnected;
            // Both values are read before ServerHostname is overwritten. After that assignment
            // IsConnectedToEnteredHost would always be true.
            bool hostChanged = !IsConnectedToEnteredHost();

            // From here on AppState reports the entered address, so the validation handler passes
            // as long as the box is not edited and IsConnected becomes true.
            AppState.ServerHostname = DatabaseSettings.DatabaseFolder;                
            _serverResult = "<i class=\"fa-sharp-duotone fa-light fa-rotate fa-xl fa-spin\"></i> Verbindung wird geprüft...";
            _serverResultColor = "black";
            // The render after the click handler returns at the first await shows the spinner and
            // the disabled button while the check is pending.
            _checkingConnection = true;
            _versionConflict = false;

            try
            {
                var healthCheckResult = await Proxy.PerformHealthCheckAsync();

                _checkingConnection = false;
                
                if (healthCheckResult.Status == "healthy")
                {
                    // All earlier messages are removed, including the ConnectionStatus blocker
                    // from a failed check.
                    _messageStore.Clear(new FieldIdentifier(DatabaseSettings, nameof(DatabaseSettings.DatabaseFolder)));
                    _messageStore.Clear();
                    // Prüfe Server-Version vs. aktuelle Client-Version
                    if (!string.IsNullOrEmpty(healthCheckResult.Version))
                    {
                        if (Version.TryParse(healthCheckResult.Version, out var serverVersion))
                        {
                            // Only major and minor matter. For example, server 2.3.9 with client
                            // 2.3.1 passes, while 2.4.0 against 2.3.1 conflicts.
                            if (serverVersion.Major != AppState.ClientVersion.Major ||
                                serverVersion.Minor != AppState.ClientVersion.Minor)
                            {
                                _versionConflict = true;
                                // The conflict blocks submit through ConnectionStatus, even though
                                // IsConnected is still set to true further down.
                                _messageStore.Add(new FieldIdentifier(this, "ConnectionStatus"), string.Empty);
                                _serverResult = $"Versionskonflikt: Server-Version ({serverVersion.Major}.{serverVersion.Minor}) ist nicht kompatibel mit Client-Version ({AppState.ClientVersion.Major}.{AppState.ClientVersion.Minor})";
                                _serverResultColor = "red";
                                EditContext.NotifyValidationStateChanged();
                            }
                            else
                            {
                                _serverResult = "Verbindung zum Server erfolgreich hergestellt.";
                                _serverResultColor = "green";
                            }
                        }
                    }
                    // Runs for every healthy answer, including a version conflict, and stores the
                    // entered address through SaveAppConfig.
                    FolderDialog.SaveAppConfig(DatabaseSettings.DatabaseFolder, false);

                    var settings = await Proxy.LoadSettingsAsync();

                    // A server counts as configured when settings come back and their
                    // ScreeningSystem is not the empty placeholder value.
                    if (settings != null && settings.DatabaseSettings.ScreeningSystem != "")
                    {
                        AppState.Settings = settings;
                        // The server's copy is given the address actually entered, so the stored
                        // address matches the one just checked.
                        AppState.Settings.DatabaseSettings.DatabaseFolder = DatabaseSettings.DatabaseFolder;
                        settings.EnsureTypedSettingsLists();
                        // The same rule as in OnInitialized, applied to the entered address
                        // instead of the earlier hostname.
                        _showAllSettings = !settings.DatabaseSettings.LocalhostOnly || Regex.Replace(DatabaseSettings.DatabaseFolder.ToLower(), @":\d+$", "") == "https://localhost";
                        AppState.IsConnected = true;
                        // Raises OnServerSettingsLoaded only when the check moved an existing
                        // connection to a different host.
                        await NotifyServerSettingsLoadedAsync(wasConnected, hostChanged);
                    }

                    // Keine Einstellungen angegeben, aber verbunden. Dann ist der Server noch nicht konfiguriert.
                    else
                    {
                        // A conflict message already in _serverResult is kept. Otherwise the user
                        // is told that configuration is still needed.
                        if (!_versionConflict)
                            _serverResult = $"Verbindung erfolgreich hergestellt. Der ObbeVia muss noch konfiguriert werden";
                        _showAllSettings = true;
                        // A fresh Settings object holding only the entered address replaces
                        // AppState.Settings, and all fields are shown so the new server can be
                        // configured.
                        settings = new Settings
                        {
                            DatabaseSettings = new DatabaseSettings
                            {
                                DatabaseFolder = DatabaseSettings.DatabaseFolder
                            }
                        };
                        AppState.Settings = settings;
                        AppState.IsConnected = true;
                        await NotifyServerSettingsLoadedAsync(wasConnected, hostChanged);
                    }
                    // Renders the new result text and the visibility of the extra settings.
                    await InvokeAsync(StateHasChanged);
                }
                else if (healthCheckResult.Status == "notConfigured")
                {
                    _serverResult = "Verbindung erfolgreich hergestellt. Der Server muss jedoch zuerst konfiguriert werden).";
                    _serverResultColor = "red";
                    EditContext.NotifyValidationStateChanged();
                    await InvokeAsync(StateHasChanged);
                    return;
                }
                else
                {
                    // Failure: the connection is marked lost and ConnectionStatus blocks submit.
                    _messageStore.Clear();
                    // Verbindung ist nicht erfolgreich
                    AppState.IsConnected = false;
                    _messageStore.Add(new FieldIdentifier(this, "ConnectionStatus"), string.Empty);
                    // The server error is encoded and appended after a colon. For example, Error
                    // "Timeout" gives "...hergestellt: Timeout", while an empty Error gives no
                    // colon.
                    _serverResult = "Verbindung zum ObbeVia.Server konnte nicht hergestellt werden" + (healthCheckResult.Error != "" ? ": " : "") + System.Net.WebUtility.HtmlEncode(healthCheckResult.Error);
                    _serverResultColor = "red";
                    EditContext.NotifyValidationStateChanged();
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch (Exception ex)
            {
                // Re-enables the check button, which the normal path does right after the health
                // check returns.
                _checkingConnection = false;
                // Verbindungsfehler
                AppState.IsConnected = false;

                _messageStore.Clear();
                // The exception text appears under the address box, and the empty ConnectionStatus
                // message blocks submit.
                _messageStore.Add(new FieldIdentifier(DatabaseSettings, nameof(DatabaseSettings.DatabaseFolder)), $"Verbindungsfehler: {ex.Message}");
                _messageStore.Add(new FieldIdentifier(this, "ConnectionStatus"), string.Empty);
                EditContext.NotifyValidationStateChanged();
                // Encoded because _serverResult is rendered as raw markup, unlike the toast
                // content below.
                _serverResult = $"Verbindungsfehler: {System.Net.WebUtility.HtmlEncode(ex.Message)}";
                _serverResultColor = "red";
                ToastService.ShowToast(new ToastOption
                {
                    Type = ToastType.Error,
                    Title = "Fehler beim Verbinden",
                    Content = $"Beim Verbindungsaufbau zum Server ist ein Fehler aufgetreten: {ex.Message}"
                });
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Compares the current AppState host with the text in the box after normalizing both,
        /// ignoring case.
        /// </summary>
        private bool IsConnectedToEnteredHost()
        {
            return string.Equals(
                NormalizeHost(AppState.ServerHostname),
                NormalizeHost(DatabaseSettings.DatabaseFolder),
                StringComparison.OrdinalIgnoreCase);
        }

        private static string NormalizeHost(string host)
        {
            return (host ?? string.Empty).Trim().TrimEnd('/');
        }

        /// <summary>
        /// Skips the callback on a first connection and on a re-check of the same host. It is
        /// raised only when an existing connection moves to another address.
        /// </summary>
        private async Task NotifyServerSettingsLoadedAsync(bool wasConnected, bool hostChanged)
        {
            // Nur neu laden bei Server-Wechsel (vorher verbunden UND andere Adresse),
            // nicht beim Speichern (wo nichts an der Verbindung geändert wird).
            if (!wasConnected || !hostChanged) return;
            await OnServerSettingsLoaded.InvokeAsync();
        }

        /// <summary>
        /// Lets ApiHelper correct the typed server address when the box loses focus. A non-null
        /// result replaces the address and the whole form is validated again.
        /// </summary>
        private void OnBlurDatabaseFolder(FocusEventArgs args)
        {
            var corrected = ObbeVia.Proxy.ApiHelper.ValidateAndCorrectServerHost(DatabaseSettings.DatabaseFolder);
            if (corrected is not null)
            {
                DatabaseSettings.DatabaseFolder = corrected;
                // In server mode this runs the ConnectionStatus check. If the corrected address
                // differs from the connected host, submit is blocked until the connection is
                // checked again.
                EditContext.Validate();
            }
        }
    }
}
