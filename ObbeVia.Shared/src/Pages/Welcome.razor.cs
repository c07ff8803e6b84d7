/*
 * Serves one routed page as both the first-run setup wizard (/welcome) and the settings editor
 * (/settings), picking the mode from the URL path in OnInitializedAsync. The render tree is built
 * by hand: a Syncfusion stepper on top, then one EditForm per step for the database, IMAP, SMTP
 * plus mailing, and document settings of the healthy module, then the forward, back and help
 * buttons. The stepper's StepChanging callback sets activeStep, which decides which form is
 * rendered and which help page applies. Forward validates the current step's EditContext, then
 * either advances the stepper or saves through the folder dialog service and the proxy. A
 * ConnectionChanged subscription swaps in the server's settings and rebuilds every EditContext.
 * Those contexts must only be built after settings is assigned and its typed lists are ensured.
 */
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Navigations;
using System.Text.RegularExpressions;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using ObbeVia.Shared.SettingsComponents;
using ObbeVia.Shared.SettingsComponents.Healthy;
using ButtonType = Syncfusion.Blazor.Buttons.ButtonType;
using MMAppType = ObbeVia.Interfaces.MMAppType;

namespace ObbeVia.Shared.Pages
{
    /// <summary>
    /// Both routes land on this component; the stored path, not the route, switches between wizard
    /// and settings mode everywhere below.
    /// </summary>
    [Route("/welcome")]
    [Route("/settings")]
    public class Welcome : ComponentBase, IDisposable
    {
        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it is null until the first
        /// render. Forward and Backward dereference it and are only reachable from buttons rendered
        /// after it.
        /// </summary>
        SfStepper? _stepper;

        /// <summary>
        /// On /welcome this is a fresh object; on /settings and after a connection change it is
        /// AppState.Settings itself, so edits write straight into the shared state.
        /// </summary>
        ObbeVia.BO.Settings settings;

        /// <summary>
        /// Shown on the forward button; EditorReady rewrites it per step on /welcome, and /settings
        /// fixes it to "Speichern".
        /// </summary>
        String _forwardCaption = "Los geht's";

        string stepperPos = "Bottom";
        string path = "";

        /// <summary>
        /// One context per form, each wrapping the settings object that form edits. They are
        /// rebuilt whenever settings is replaced, so that validation targets the current objects.
        /// </summary>
        EditContext dbEditContext;
        EditContext imapEditContext;
        EditContext smtpEditContext;
        EditContext mailEditContext;
        EditContext docEditContext;

        /// <summary>
        /// Captured only while the document step is rendered; Forward treats a null reference as a
        /// failed validation.
        /// </summary>
        DocumentSettingsEdit? documentSettingsEditRef;

        /// <summary>
        /// Maps step names to stepper positions for the six wizard steps. On /settings it is
        /// replaced with a four-step map where "welcome" and "finished" are -1, so comparisons
        /// against activeStep never match them.
        /// </summary>
        Dictionary<string, int> stepIndex = new()
            {
                {"welcome", 0 },
                {"database", 1 },
                {"mailing", 2 },
                {"sending", 3},
                {"document", 4 },
                {"finished", 5}
            };

        /// <summary>
        /// Indexed by activeStep, so it needs one entry per visible step; /settings swaps in a
        /// four-entry array to match its four steps.
        /// </summary>
        string[] HelpUrls = { "Help/Settings",
                    "Help/DatabaseSettings",
                    "Help/ImapSettings",
                    "Help/MailingSettings",
                    "Help/DocumentSettings",
                    "Help/Settings" };

        /// <summary>
        /// The step whose content is rendered; only StepperChanging writes it, so it follows the
        /// stepper rather than leading it.
        /// </summary>
        int activeStep;

        // The wizard edits the healthy module's entries of the per-module settings lists;
        // EnsureTypedSettingsLists creates them wherever settings is (re)assigned.
        ImapSettings HealthyImapSettings => settings.ImapSettingsList.First(s => s.SettingsType == ProgramModule.Healthy);
        SmtpSettings HealthySmtpSettings => settings.SmtpSettingsList.First(s => s.SettingsType == ProgramModule.Healthy);
        MailingSettings HealthyMailingSettings => settings.MailingSettingsList.First(s => s.SettingsType == ProgramModule.Healthy);
        DocumentSettings HealthyDocumentSettings => settings.DocumentSettingsList.First(s => s.SettingsType == ProgramModule.Healthy);

        /// <summary>
        /// True when settings may not be edited from this client; it hides the three mail and
        /// document steps, hides the forward button on /settings and shows the admin warning.
        /// </summary>
        bool _hideSettingsOnClient;

        [Inject]
        private IObbeViaProxy Proxy { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals per call site, which Blazor's diffing relies on; any
        /// added call needs its own unused constant.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenComponent<SfStepper>(2);
            // Linear and ReadOnly are set only on the wizard path, so /settings gets a stepper
            // without those restrictions.
            builder.AddComponentParameter(3, "Linear", path == "/welcome");
            builder.AddComponentParameter(4, "LabelPosition", StepperLabelPosition.Bottom);
            builder.AddComponentParameter(5, "ReadOnly", path == "/welcome");
            // This is the only path by which activeStep changes, so every step move, whether by
            // button or by the stepper, goes through StepperChanging.
            builder.AddComponentParameter(6, "StepChanging", EventCallback.Factory.Create<StepperChangeEventArgs>(this, StepperChanging));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(stepperBuilder =>
            {
                stepperBuilder.OpenComponent<StepperSteps>(8);
                stepperBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(stepsBuilder =>
                {
                    // The welcome and finished steps exist only in wizard mode, which is why
                    // /settings has four positions starting at the database step.
                    if (path == "/welcome")
                    {
                        stepsBuilder.OpenComponent<StepperStep>(10);
                        stepsBuilder.AddComponentParameter(11, "Disabled", path == "/settings");
                        stepsBuilder.AddComponentParameter(12, "Label", "Willkommen");
                        stepsBuilder.AddComponentParameter(13, "IconCss", "fa-sharp-duotone fa-light fa-house");
                        stepsBuilder.CloseComponent();
                    }

                    stepsBuilder.OpenComponent<StepperStep>(14);
                    // Labelled "Datenbank" when AppState reports a connection and "Server"
                    // otherwise, as the same form then collects the server address.
                    stepsBuilder.AddComponentParameter(15, "Label", AppState.IsConnected ? "Datenbank" : "Server");
                    stepsBuilder.AddComponentParameter(16, "IconCss", "fa-sharp-duotone fa-light fa-database");
                    stepsBuilder.CloseComponent();

                    stepsBuilder.OpenComponent<StepperStep>(18);
                    // The step stays in the stepper but is hidden by CSS, keeping the positions
                    // aligned with stepIndex.
                    stepsBuilder.AddComponentParameter(19, "CssClass", _hideSettingsOnClient ? "hidden" : "");
                    stepsBuilder.AddComponentParameter(20, "Label", "Mailserver");
                    stepsBuilder.AddComponentParameter(21, "IconCss", "fa-sharp-duotone fa-light fa-mailbox");
                    stepsBuilder.CloseComponent();

                    stepsBuilder.OpenComponent<StepperStep>(23);
                    stepsBuilder.AddComponentParameter(24, "CssClass", _hideSettingsOnClient ? "hidden" : "");
                    stepsBuilder.AddComponentParameter(25, "Label", "Versand");
                    stepsBuilder.AddComponentParameter(26, "IconCss", "fa-sharp-duotone fa-light fa-envelope");
                    stepsBuilder.CloseComponent();

                    stepsBuilder.OpenComponent<StepperStep>(28);
                    stepsBuilder.AddComponentParameter(29, "CssClass", _hideSettingsOnClient ? "hidden" : "");
                    stepsBuilder.AddComponentParameter(30, "Label", "Dokumente");
                    stepsBuilder.AddComponentParameter(31, "IconCss", "fa-sharp-duotone fa-light fa-file-lines");
                    stepsBuilder.CloseComponent();

                    if (path == "/welcome")
                    {
                        stepsBuilder.OpenComponent<StepperStep>(32);
                        stepsBuilder.AddComponentParameter(33, "Disabled", path == "/settings");
                        stepsBuilder.AddComponentParameter(34, "Label", "Fertig");
                        stepsBuilder.AddComponentParameter(35, "IconCss", "fa-sharp-duotone fa-light fa-check");
                        stepsBuilder.CloseComponent();
                    }
                }));
                stepperBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(36, value => _stepper = (SfStepper)value);
            builder.CloseComponent();

            // The intro text is fixed markup shown only on step 0 of the wizard; on /settings
            // "welcome" is -1 and never matches.
            if (activeStep == stepIndex["welcome"])
            {
                builder.AddMarkupContent(37, "<div class=\"row intro\"><h3>Willkommen zum ObbeVia</h3>\r\n"
                    + "<p>Da Sie das Programm zum ersten Mal starten, möchten wir Ihnen zunächst ein paar grundlegende Informationen geben, bevor Sie die nötigen Grundeinstellungen vornehmen müssen.</p>\r\n"
                    + "<p>Sofern Sie noch keine Lizenz für den ObbeVia haben, können Sie nach der Erstkonfiguration direkt über die Startseite eine <b>30-Tage Demoversion</b> aktivieren. Diese ist kostenlos und unverbindlich.<br>\r\n"
                    + "Zur Aktivierung der Demoversion wird die Praxis-E-Mail-Adresse, die im Laufe der Konfiguration erfasst wird, an den ObbeVia-Webserver übermittelt.</p>\r\n"
                    + "<p style=\"margin-bottom:0\">Bei Nutzung der Demoversion sammeln wir <b>anonymisierte Daten</b>, die uns helfen, die Nutzung des Programms besser zu verstehen. Hierzu gehören:</p>\r\n"
                    + "<ul><li>Die Anzahl der Untersuchungen je CSV-Import</li>\r\n"
                    + "<li>Die Anzahl der verschickten Mails</li>\r\n"
                    + "<li>Die Anzahl der nicht zustellbaren Mails</li></ul>\r\n"
                    + "<p>Nach einer Freischaltung des Programms mit einer dauerhaften Lizenz kann die Übermittlung der anonymen Nutzungsdaten in den Einstellungen abgeschaltet werden.</p>\r\n"
                    + "<p>Weitere Informationen, wie Sie eine Lizenz für den ObbeVia erwerben können, finden Sie nach Abschluss der Erstkonfiguration unter dem Menüpunkt <b>Lizenzen</b></p>\r\n"
                    + "<p>Bitte stellen Sie dafür sicher, dass eine HTTPS-Verbindung zu <b>api.vendor.example</b> aufgebaut werden kann.</p>\r\n"
                    + "<p>Sie haben noch Fragen? Der Support des ObbeVias hilft Ihnen gerne per E-Mail unter <a href=\"mailto:support@vendor.example\">support@vendor.example</a> oder telefonisch unter 000.00 00 00 00.</p></div>");
            }

            // The database form stays in the render tree for every step up to the mailing step and
            // is only hidden off its own step. On /welcome that covers steps 0 to 2, on /settings
            // steps 0 to 1.
            if (activeStep <= stepIndex["mailing"])
            {
                builder.OpenElement(38, "div");
                // Hidden on every position except the database step, so the editor keeps its state
                // while the user is on the neighbouring steps.
                builder.AddAttribute(39, "hidden", !(activeStep == stepIndex["database"]));
                builder.OpenComponent<EditForm>(41);
                builder.AddComponentParameter(42, "EditContext", dbEditContext);
                builder.AddAttribute(43, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<FluentValidationValidator>(44);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<DataAnnotationsValidator>(46);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<DatabaseSettingsEdit>(48);
                    formBuilder.AddComponentParameter(49, "DatabaseSettings", settings.DatabaseSettings);
                    formBuilder.AddComponentParameter(50, "EditContext", dbEditContext);
                    // When the editor reports its first render, EditorReady() refreshes the
                    // forward caption for the current step.
                    formBuilder.AddComponentParameter(51, "OnFirstRenderCompleted", EventCallback.Factory.Create(this, new Action(EditorReady)));
                    formBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // From here on each step's form is only rendered while that step is active, so its
            // editor is created anew on every visit.
            if (activeStep == stepIndex["mailing"])
            {
                builder.OpenElement(52, "div");
                builder.AddMarkupContent(54, "<p>Bitte geben Sie die Zugangsdaten für Ihr IMAP-Konto ein, damit ObbeVia Rückläufer-E-Mails abrufen kann.</p>\r\n");
                builder.OpenComponent<EditForm>(55);
                builder.AddComponentParameter(56, "EditContext", imapEditContext);
                builder.AddAttribute(57, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<FluentValidationValidator>(58);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<ImapSettingsEdit>(60);
                    formBuilder.AddComponentParameter(61, "ImapSettings", HealthyImapSettings);
                    formBuilder.AddComponentParameter(62, "EditContext", imapEditContext);
                    formBuilder.AddComponentParameter(63, "OnFirstRenderCompleted", EventCallback.Factory.Create(this, new Action(EditorReady)));
                    // Tells the shared editor which module's settings it is editing; the sending
                    // and document editors below receive the same value.
                    formBuilder.AddComponentParameter(126, "ImportType", ProgramModule.Healthy);
                    formBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // The sending step has two separate forms and contexts, SMTP and mailing details, and
            // Forward validates both.
            if (activeStep == stepIndex["sending"])
            {
                builder.OpenElement(64, "div");
                builder.AddMarkupContent(66, "<p>Für den Versand der Mails werden die Daten des SMTP-Servers benötigt:</p>\r\n");
                builder.OpenComponent<EditForm>(67);
                builder.AddComponentParameter(68, "EditContext", smtpEditContext);
                builder.AddAttribute(69, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(70);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<FluentValidationValidator>(72);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<SmtpSettingsEdit>(74);
                    formBuilder.AddComponentParameter(75, "SmtpSettings", HealthySmtpSettings);
                    // The SMTP editor also receives the IMAP settings of the same module.
                    formBuilder.AddComponentParameter(76, "ImapSettings", HealthyImapSettings);
                    formBuilder.AddComponentParameter(77, "EditContext", smtpEditContext);
                    formBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(78, "\r\n<hr>\r\n");
                builder.OpenComponent<EditForm>(79);
                builder.AddComponentParameter(80, "EditContext", mailEditContext);
                builder.AddAttribute(81, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(82);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<FluentValidationValidator>(84);
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(86, "<p>Bitte geben Sie noch die nötigen Daten zur korrekten Erstellung der Mails an:</p>\r\n");
                    formBuilder.OpenComponent<MailingSettingsEdit>(87);
                    formBuilder.AddComponentParameter(88, "MailingSettings", HealthyMailingSettings);
                    formBuilder.AddComponentParameter(89, "EditContext", mailEditContext);
                    formBuilder.AddComponentParameter(90, "Settings", settings);
                    formBuilder.AddComponentParameter(127, "ImportType", ProgramModule.Healthy);
                    formBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // The document editor is captured by reference because Forward validates it through
            // its ValidateAsync method rather than through docEditContext.
            if (activeStep == stepIndex["document"])
            {
                builder.OpenElement(91, "div");
                builder.OpenComponent<EditForm>(93);
                builder.AddComponentParameter(94, "EditContext", docEditContext);
                builder.AddAttribute(95, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.AddMarkupContent(96, "<h3>Dokumente</h3>\r\n");
                    formBuilder.OpenComponent<DocumentSettingsEdit>(97);
                    formBuilder.AddComponentParameter(98, "DocumentSettings", HealthyDocumentSettings);
                    formBuilder.AddComponentParameter(99, "EditContext", docEditContext);
                    formBuilder.AddComponentParameter(100, "Settings", settings);
                    formBuilder.AddComponentParameter(128, "ImportType", ProgramModule.Healthy);
                    formBuilder.AddComponentReferenceCapture(101, value => documentSettingsEditRef = (DocumentSettingsEdit)value);
                    formBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Fixed closing text, shown only at position 5 of the wizard.
            if (activeStep == stepIndex["finished"])
            {
                builder.AddMarkupContent(102, "<div><h3>Fertig</h3>\r\n"
                    + "<p>Sie haben nun alle Einstellungen vorgenommen, die für den Betrieb des ObbeVias nötig sind.</p>\r\n"
                    + "<p>Sie können nun auf der Startseite mit dem Import von Patienten beginnen.</p>\r\n"
                    + "<p>Wenn Sie möchten, können Sie die Einstellungen jederzeit über das Menü \"Einstellungen\" ändern.</p></div>");
            }

            // The warning needs a connection as well as the lock; unconnected clients also have
            // _hideSettingsOnClient set, but they see no warning.
            if (AppState.IsConnected && _hideSettingsOnClient)
            {
                builder.AddMarkupContent(103, "<div class=\"alert alert-warning\"><p>Die Einstellungen können auf diesem Computer nicht verändert werden, da dies vom Administrator gesperrt wurde.<br>\r\n"
                    + "Für Änderungen an den Einstellungen von ObbeVia wenden Sie sich bitte an Ihren Administrator.</p></div>");
            }

            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "mt-2 float-end");
            // The forward button always appears in the wizard; on /settings it is dropped when the
            // settings are locked, which leaves no way to save.
            if (path == "/welcome" || !_hideSettingsOnClient)
            {
                builder.OpenComponent<SfButton>(107);
                builder.AddComponentParameter(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Forward));
                builder.AddComponentParameter(109, "CssClass", "btn-primary btn-big");
                builder.AddAttribute(110, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(111, _forwardCaption)));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(113, "div");
            builder.AddAttribute(114, "class", "mt-2 float-start");
            // Back and help buttons exist only in wizard mode; /settings relies on the stepper for
            // moving between steps.
            if (path == "/welcome")
            {
                builder.OpenComponent<SfButton>(116);
                builder.AddComponentParameter(117, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Backward)));
                // Hidden on the first position, matching Backward's guard against moving below
                // step 0.
                builder.AddComponentParameter(118, "hidden", activeStep == 0);
                builder.AddAttribute(119, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddMarkupContent(120, "zurück")));
                builder.CloseComponent();

                builder.OpenComponent<SfButton>(122);
                builder.AddComponentParameter(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action<MouseEventArgs>(ShowHelp)));
                builder.AddAttribute(124, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(125, "Hilfe")));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Order matters: settings is chosen and its typed lists ensured first, then the
        /// mode-specific tables are set, then the lock flag is computed, and only then are the
        /// EditContexts built from the Healthy* accessors.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            // Only the absolute path is kept, so a query string or fragment does not change the
            // mode.
            Uri uri = new Uri(Navigation.Uri);
            path = uri.AbsolutePath;

            // Wizard mode starts with blank settings and a hidden sidebar; the sidebar is shown
            // again once the settings are saved or an already configured server is detected.
            if (path == "/welcome")
            {
                AppState.HideSidebar = true;
                settings = new ObbeVia.BO.Settings();
                settings.EnsureTypedSettingsLists();
                // The server field is pre-filled with the server address MainForm read from the app
                // config (ServerHostname). Without one, only the standalone app gets a default: the
                // directory of the app config file. Other app types leave the field unset.
                if (string.IsNullOrEmpty(AppState.ServerHostname))
                {
                    if (AppState.AppType == MMAppType.Standalone)
                    {
                        settings.DatabaseSettings.DatabaseFolder = Path.GetDirectoryName(FolderDialogService.GetAppConfigFilename());
                    }
                }
                else
                {
                    settings.DatabaseSettings.DatabaseFolder = AppState.ServerHostname;
                }

            }
            else if (path == "/settings")
            {
                // The settings page edits the application's live settings object rather than a
                // copy made here.
                settings = AppState.Settings;
                settings.EnsureTypedSettingsLists();
                // Shifts every step down by one because /settings has no welcome step; -1 marks
                // the two wizard-only steps as absent.
                stepIndex = new()
                    {
                        {"welcome", -1 },
                        {"database", 0 },
                        {"mailing", 1 },
                        {"sending", 2 },
                        {"document", 3 },
                        {"finished", -1 }
                    };
                HelpUrls = ["Help/DatabaseSettings",
                    "Help/ImapSettings",
                    "Help/MailingSettings",
                    "Help/DocumentSettings"];
                _forwardCaption = "Speichern";
            }

            // The first step's help page is active before the stepper raises any change.
            AppState.HelpURL = HelpUrls[0];

            // Removed again in Dispose; without that the handler would keep running on a dead
            // page.
            AppState.ConnectionChanged += HandleServerSettingsLoaded;

            _hideSettingsOnClient = !AppState.IsConnected || (settings?.DatabaseSettings?.LocalhostOnly??false) && Regex.Replace(AppState.ServerHostname.ToLower(), @":\d+$","") != "https://localhost";



            // Each context takes the same object the matching editor receives, so the validators
            // and the bound inputs agree.
            dbEditContext = new EditContext(settings.DatabaseSettings);
            imapEditContext = new EditContext(HealthyImapSettings);
            smtpEditContext = new EditContext(HealthySmtpSettings);
            mailEditContext = new EditContext(HealthyMailingSettings);
            docEditContext = new EditContext(HealthyDocumentSettings);

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// On the first render of /settings the healthy module's document template is fetched in
        /// the background and stored on the document settings. StateHasChanged is not called, so
        /// the value shows up on a later render.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if(path == "/settings" & firstRender)
            {
                Task.Run(async () =>
                {
                    var template = await Proxy.GetDocumentTemplate(ProgramModule.Healthy, "");
                    HealthyDocumentSettings.Template = template;
                });
            }
            base.OnAfterRender(firstRender);
        }

        /// <summary>
        /// Runs on every step change; activeStep drives which form BuildRenderTree emits.
        /// </summary>
        private void StepperChanging(StepperChangeEventArgs args)
        {
            activeStep = args.ActiveStep;

            // On /settings the four-entry HelpUrls matches positions 0 to 3.
            AppState.HelpURL = HelpUrls[activeStep];
        }

        /// <summary>
        /// Handles the primary button: in the wizard it closes the finished step, validates the
        /// current step and either advances or saves. On /settings every click validates and saves.
        /// </summary>
        private async Task Forward()
        {
            // Position 5 is the finished step in the wizard; the settings were already saved at
            // the document step, so this only restores the sidebar and leaves for the dashboard.
            if (path == "/welcome" && _stepper.ActiveStep == 5)
            {
                AppState.HideSidebar = false;
                Navigation.NavigateTo("/healthy/dashboard");
                return;
            }
            // Stays true for steps without a form; welcome, for instance, skips validation
            // entirely.
            var valid = true;

            // Reverse lookup from position to step name; if no name has that value, FirstOrDefault
            // yields a null key, no case matches, and the step counts as valid.
            var activeKey = stepIndex.FirstOrDefault(x => x.Value == _stepper.ActiveStep).Key;

            switch (activeKey)
            {
                case "database":
                    valid = dbEditContext.Validate();
                    break;
                case "mailing":
                    valid = imapEditContext.Validate();
                    break;
                case "sending":
                    // The && stops at a failed SMTP validation, so the mailing form is only
                    // checked once the SMTP form passes.
                    valid = smtpEditContext.Validate() && mailEditContext.Validate();
                    break;
                case "document":
                    // Without a captured editor the document step cannot pass, so Forward does
                    // nothing until the editor has rendered.
                    valid = documentSettingsEditRef is not null && await documentSettingsEditRef.ValidateAsync();
                    break;
                    
            }

            if (valid)
            {
                // The wizard saves once, at the document step, before showing the finished step;
                // /settings saves on every valid click of "Speichern".
                if (path == "/settings" || activeKey == "document")
                {
                    // The app config is written before the proxy call and is not undone if that
                    // call fails or throws.
                    FolderDialogService.SaveAppConfig(settings.DatabaseSettings.DatabaseFolder, AppState.AppType == MMAppType.Standalone);
                    try
                    {
                        // The whole settings object and the app state are handed over together; a
                        // false Success and a thrown exception both lead to the same error toast
                        // and a log entry.
                        var result = await Proxy.SaveSettingsAsync(settings, AppState);
                        if (result.Success)
                        {
                            // In the wizard a successful save moves on to the finished step; on
                            // /settings it only confirms with a toast.
                            if (path == "/welcome")
                                _stepper.NextStepAsync();
                            else
                            {
                                ToastService.ShowToast(new ToastOption()
                                {
                                    Title = "Einstellungen gespeichert",
                                    Content = "Die Einstellungen wurden erfolgreich gespeichert.",
                                    Type = ToastType.Success
                                });
                            }
                            AppState.HideSidebar = false;
                        }
                        else
                        {
                            ToastService.ShowToast(new ToastOption()
                            {
                                Title = "Einstellungen nicht gespeichert",
                                Content = "Die Einstellungen konnten nicht gespeichert werden. Der Fehler wurde in der Logdatei protokolliert. Bitte wenden Sie sich an den ObbeVia-Support.",
                                Type = ToastType.Error
                            });
                            _logger.Log(MMLogLevel.Critical, $"Fehler beim Speichern der Einstellungen!");
                        }
                    }
                    catch (Exception ex)
                    {
                        ToastService.ShowToast(new ToastOption()
                        {
                            Title = "Einstellungen nicht gespeichert",
                            Content = "Die Einstellungen konnten nicht gespeichert werden. Der Fehler wurde in der Logdatei protokolliert. Bitte wenden Sie sich an den ObbeVia-Support.",
                            Type = ToastType.Error
                        });
                        // Unlike the unsuccessful-result branch, this log entry also carries the
                        // exception message.
                        _logger.Log(MMLogLevel.Critical, $"Fehler beim Speichern der Einstellungen!", ex.Message);
                    };
                }
                else
                {
                    // Steps before the document step only advance; nothing is saved until the
                    // document step.
                    await _stepper.NextStepAsync();
                    // EditorReady(1) picks the caption for ActiveStep + 1 and is called only when
                    // ActiveStep is below 2 or equal to 5; the database and IMAP editors also call
                    // EditorReady() when they first render.
                    if (_stepper.ActiveStep < 2 || _stepper.ActiveStep == 5)
                        EditorReady(1);
                }
            }
            // Forces a re-render so the caption, the rendered step and any validation messages are
            // refreshed.
            StateHasChanged();
        }

        /// <summary>
        /// Wizard-only step back; on position 0 nothing happens.
        /// </summary>
        private void Backward()
        {
            if (_stepper.ActiveStep > 0)
            {
                _stepper.PreviousStepAsync();
                // EditorReady(-1) picks the caption for ActiveStep - 1, applied only when
                // ActiveStep is below 2.
                if (_stepper.ActiveStep < 2)
                    EditorReady(-1);
            }
        }

        private void EditorReady()
        {
            EditorReady(0);
        }

        /// <summary>
        /// Sets the forward caption from the step at ActiveStep + addStep, using the same reverse
        /// lookup as Forward. On /settings it does nothing, so "Speichern" stays.
        /// </summary>
        private void EditorReady(int addStep)
        {
            if (path == "/welcome")
            {
                // For example, ActiveStep 3 with addStep 1 gives 4, "document", and the caption
                // "Speichern"; a position with no name gives a null key and falls to "Weiter".
                var activeKey = stepIndex.FirstOrDefault(x => x.Value ==_stepper.ActiveStep + addStep).Key;

                switch (activeKey)
                {
                    case "welcome":
                        _forwardCaption = "Los geht's";
                        break;
                    case "document":
                        _forwardCaption = "Speichern";
                        break;
                    case "finished":
                        _forwardCaption = "Schließen";
                        break;
                    default:
                        _forwardCaption = "Weiter";
                        break;
                }
                // Needed because the callers run outside a normal UI event or after the caption
                // was already rendered.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Pairs with the subscription in OnInitializedAsync.
        /// </summary>
        public void Dispose() => AppState.ConnectionChanged -= HandleServerSettingsLoaded;

        /// <summary>
        /// Raised when the server connection changes: reloads settings from AppState and rebuilds
        /// every EditContext, because the old ones still wrap the replaced objects.
        /// </summary>
        private void HandleServerSettingsLoaded(object sender, bool b)
        {
            settings = AppState.Settings;
            settings.EnsureTypedSettingsLists();
            dbEditContext = new EditContext(settings.DatabaseSettings);
            imapEditContext = new EditContext(HealthyImapSettings);
            smtpEditContext = new EditContext(HealthySmtpSettings);
            mailEditContext = new EditContext(HealthyMailingSettings);
            docEditContext = new EditContext(HealthyDocumentSettings);

            // A fresh store on the new context is used to clear any message on DatabaseFolder, and
            // the notify call makes the form re-read its validation state.
            var store = new ValidationMessageStore(dbEditContext);
            var fieldId = new FieldIdentifier(settings.DatabaseSettings, "DatabaseFolder");
            store.Clear(fieldId);
            dbEditContext.NotifyValidationStateChanged();

            // Same host check as in OnInitializedAsync but without the connection term, so the
            // result depends only on LocalhostOnly and the server address.
            _hideSettingsOnClient = settings.DatabaseSettings.LocalhostOnly && Regex.Replace(AppState.ServerHostname.ToLower(), @":\d+$","") != "https://localhost";
            // A non-empty ScreeningSystem is taken to mean the server is already configured: the
            // wizard is skipped and goes to the dashboard, while /settings only reports that the
            // values were loaded.
            if (!string.IsNullOrEmpty(settings.DatabaseSettings.ScreeningSystem))
            {
                ToastService.ShowToast(new ToastOption()
                {
                    Title = "Serververbindung hergestellt",
                    Content = "Die Verbindung zum Server wurde erfolgreich hergestellt. Der Server ist bereits konfiguriert.",
                    Type = ToastType.Success
                });
                if (path == "/welcome")
                {
                    AppState.HideSidebar = false;
                    Navigation.NavigateTo("/healthy/dashboard");
                }
                else
                {
                    ToastService.ShowToast(new ToastOption()
                    {
                        Title = "Einstellungen geladen",
                        Content = "Die Einstellungen wurden vom Server geladen.",
                        Type = ToastType.Info
                    });
                }
            }

            // The handler can run outside the component's own events, so the re-render has to be
            // requested explicitly.
            StateHasChanged();
        }

        /// <summary>
        /// Opens whatever help page StepperChanging or initialisation last stored in
        /// AppState.HelpURL.
        /// </summary>
        void ShowHelp(MouseEventArgs args)
        {
            HelpWindowService.ShowHelpWindow(AppState.HelpURL);
        }

        /// <summary>
        /// The services below are injected by Blazor after construction and are only available from
        /// OnInitializedAsync on.
        /// </summary>
        [Inject]
        private IHelpWindowService HelpWindowService { get; set; }
        [Inject]
        private IFolderDialogService FolderDialogService { get; set; }

        [Inject]
        private ILogService _logger { get; set; }

        [Inject]
        private ToastService ToastService { get; set; }

        [Inject]
        NavigationManager Navigation { get; set; }

        [Inject]
        private IAppState AppState { get; set; }

    }
}
