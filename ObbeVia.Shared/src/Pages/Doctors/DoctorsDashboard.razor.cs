/*
 * Renders the doctors-notifications dashboard as a hand-built render tree. It shows notice banners
 * for updates, test mode and license state, counts from the last import and from open exams,
 * buttons that start KIM address search, mail sending and letter printing, and an overall summary.
 * OnInitializedAsync sends the user to settings when KIM settings are incomplete, then starts the
 * dashboard, license and update loads without awaiting them; each stores its result in a field and
 * calls StateHasChanged, so the page re-renders as each arrives. The shared AppState holds
 * settings, licenses and background IsRunning flags, which the button handlers set and
 * BuildRenderTree reads to disable buttons. AppState event handlers are kept in fields so Dispose
 * can remove exactly those delegates.
 */
using ObbeVia.BO;
using ObbeVia.BO.Doctors;
using ObbeVia.Interfaces;
using ObbeVia.Proxy.Extentions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace ObbeVia.Shared.Pages.Doctors
{
    [Route("/doctors/dashboard")]
    public class DoctorsDashboard : ComponentBase, IDisposable
    {
        /// <summary>
        /// The DI container assigns these [Inject] properties after construction and before
        /// OnInitializedAsync, so the lifecycle methods can use them but a constructor could not.
        /// </summary>
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] SfDialogService DialogService { get; set; }
        [Inject] IFolderDialogService FolderDialogService { get; set; }
        [Inject] IAppState AppState { get; set; }
        [Inject] ToastService ToastService { get; set; }
        [Inject] IObbeViaProxy Proxy { get; set; }
        [Inject] IFormFactor FormFactor { get; set; }

        // Scoped CSS attribute of this component
        const string CssScope = "b-kl5ida6lt1";

        /// <summary>
        /// Asks the injected service on every access; nothing is cached.
        /// </summary>
        string factor
        {
            get
            {
                return FormFactor.GetFormFactor();
            }
        }

        /// <summary>
        /// Asks the injected service on every access, like factor.
        /// </summary>
        string platform
        {
            get
            {
                return FormFactor.GetPlatform();
            }
        }

        /// <summary>
        /// These two texts are set by setImapCounts and hold "..." while the IMAP job is running.
        /// </summary>
        string _imapUndeliverableCount = "";
        string _imapResponseCount = "";
        /// <summary>
        /// Starts as an empty instance so renders before the first load completes have an object to
        /// read; LoadDashboardDataAsync replaces it as a whole.
        /// </summary>
        DoctorsDashboardData _dashboardData = new DoctorsDashboardData();
        /// <summary>
        /// Static, so the value is shared by every instance of this page in the process;
        /// PurgeDoctorsExams resets it to zero.
        /// </summary>
        static int _purgeExamsCount = 0;
        /// <summary>
        /// Re-entry guard for PurgeDoctorsExams, set at its start and cleared in its finally block.
        /// </summary>
        bool _isPurgingExams = false;
        /// <summary>
        /// -1 means not yet known: both expiry banners need a value from 0 to 7, so neither shows
        /// until CheckLicenses stores a real value.
        /// </summary>
        int _doctorsNotificationsDaysLeft = -1;
        /// <summary>
        /// Static, so the purge check in OnInitializedAsync runs once per process rather than on
        /// every visit to the page.
        /// </summary>
        static bool _purgeCheckDoneAfterStartup = false;
        /// <summary>
        /// Holds the configured output folder path, later replaced by a mapped form when
        /// InitOutputFolderTooltip finds one.
        /// </summary>
        string _outputFolderTooltip = "";

        /// <summary>
        /// Formats part as a percentage of total with one decimal in the current culture, counting
        /// a null part as 0. Example: part 30, total 120 gives 25.0, written "25,0" under a German
        /// culture. A null or non-positive total makes the lifted comparison false, so the fixed
        /// text "0,0" comes back and no division by zero happens.
        /// </summary>
        static string Pct(int? part, int? total)
            => total > 0 ? (100.0 * (part ?? 0) / total.Value).ToString("F1") : "0,0";

        // Event can be unsubscribed
        EventHandler _imapStateChangedHandler;
        /// <summary>
        /// Each handler delegate is created once in OnInitializedAsync and the same instance is
        /// later passed to -= in Dispose; a fresh lambda there would not match and the subscription
        /// would stay.
        /// </summary>
        EventHandler _taskCompletedHandler;
        EventHandler<Settings> _settingsChangedHandler;

        /// <summary>
        /// Filled by LoadUpdateDataAsync; CheckForUpdates reads its Versions dictionary to set
        /// _hasUpdates.
        /// </summary>
        UpdateData _updateData;
        bool _hasUpdates = false;

        /// <summary>
        /// Both set by CheckLicenses; together they pick the license banner: neither set offers
        /// demo activation, demo only asks to buy a license, a valid license shows no license
        /// banner.
        /// </summary>
        bool _doctorsNotificationsLicenseValid = false;
        bool _doctorsNotificationsDemoLicense = false;

        // --- Layout ---

        private static RenderFragment ButtonContent(string icon, string text)
            => b => b.AddMarkupContent(0, $"<span class=\"fa-sharp-duotone fa-light {icon} pe-2\" {CssScope}></span>{text}");

        /// <summary>
        /// Writes a full-width panel (grid-column 1 / -1 spans every grid column) as one raw markup
        /// frame. markup is inserted as HTML, not encoded, so callers can pass &lt;br&gt; tags. The
        /// scope attribute is written into the string so these elements match this component's
        /// scoped CSS. Sequence numbers start at 0, so callers wrap each call in its own region.
        /// </summary>
        private static void RenderMessagePanel(RenderTreeBuilder builder, string cssClass, string icon, string markup)
        {
            builder.AddMarkupContent(0, $"<div class=\"dashboard-panel message {cssClass}\" style=\"grid-column: 1 / -1;\" {CssScope}><span class=\"fa-sharp-duotone fa-light {icon} pe-2\" {CssScope}></span>\r\n                {markup}\r\n            </div>");
        }

        /// <summary>
        /// Emits &lt;p&gt;label&lt;span class="count"&gt;value&lt;/span&gt;&lt;/p&gt;; a null
        /// value, such as before import data exists, renders as empty text. Sequence numbers
        /// restart at 0, so each call needs its own region.
        /// </summary>
        private static void RenderCountLine(RenderTreeBuilder builder, string label, int? value)
        {
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, CssScope);
            builder.AddContent(2, label);
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "count");
            builder.AddAttribute(5, CssScope);
            builder.AddContent(6, value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits three loose cells of a stat-grid row (label, doctors, exams) with no wrapper, so
        /// the CSS grid places them column by column. With an examsTotal the exams cell adds a
        /// share: exams 30 of 120 renders "30 (25.0 %)". The first row passes null and shows only
        /// the raw count.
        /// </summary>
        private static void RenderStatRow(RenderTreeBuilder builder, string label, int? doctors, int? exams, int? examsTotal)
        {
            builder.AddMarkupContent(0, $"<span class=\"stat-label\" {CssScope}>{label}</span>\r\n                    ");
            builder.OpenElement(1, "span");
            builder.AddAttribute(2, "class", "stat-num");
            builder.AddAttribute(3, CssScope);
            builder.AddContent(4, doctors);
            builder.CloseElement();
            builder.AddMarkupContent(5, "\r\n                    ");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "stat-extra");
            builder.AddAttribute(8, CssScope);
            builder.AddContent(9, exams);
            if (examsTotal != null)
            {
                builder.AddContent(10, " (");
                builder.AddContent(11, Pct(exams, examsTotal));
                builder.AddContent(12, " %)");
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Sequence numbers are fixed per code position so the renderer's diff can match frames
        /// between renders; conditional blocks keep their own numbers, so a banner that appears or
        /// vanishes does not shift the frames after it. Helpers that number from 0 sit inside
        /// OpenRegion so their numbers live in a separate scope.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "home");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, $"<h3 {CssScope}>Übersicht für Arzt-Benachrichtigungen</h3>\r\n\r\n    ");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "dashboard-grid");
            builder.AddAttribute(6, CssScope);

            // Notices
            if (_hasUpdates)
            {
                builder.OpenRegion(7);
                RenderMessagePanel(builder, "", "fa-globe",
                    "Eine neue Version von ObbeVia.Client ist verfügbar. Bitte lassen Sie das Update von Ihrem Administrator installieren.");
                builder.CloseRegion();
            }

            // Test mode comes from the Doctors entry of the mailing settings; missing settings,
            // list or entry all end as false through the null-conditional chain.
            bool testMode = AppState.Settings?.MailingSettingsList?
                .FirstOrDefault(m => m.SettingsType == ProgramModule.Doctors)?.TestMode ?? false;
            if (testMode)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "dashboard-panel message testmode");
                builder.AddAttribute(10, "style", "grid-column: 1 / -1;");
                builder.AddAttribute(11, CssScope);
                builder.AddMarkupContent(12, $"<span class=\"fa-sharp-duotone fa-light fa-flask-vial pe-2\" {CssScope}></span>\r\n                Testversand ist aktiviert - E-Mails werden an Testempfänger (");
                // Shows FromAddress of the Doctors SMTP entry; with no such entry the brackets
                // stay empty.
                builder.AddContent(13, AppState.Settings.SmtpSettingsList
                    .FirstOrDefault(s => s.SettingsType == ProgramModule.Doctors)?.FromAddress);
                builder.AddMarkupContent(14, ") gesendet.\r\n            ");
                builder.CloseElement();
            }

            if (!_doctorsNotificationsLicenseValid && !_doctorsNotificationsDemoLicense)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "dashboard-panel message demolicense");
                builder.AddAttribute(17, "style", "grid-column: 1 / -1;");
                builder.AddAttribute(18, CssScope);
                builder.AddMarkupContent(19, $"<span class=\"fa-sharp-duotone fa-light fa-triangle-exclamation fa-2xl pe-2\" {CssScope}></span>\r\n                ");
                builder.AddMarkupContent(20, $"<b {CssScope}>Sie haben derzeit keine Lizenz für den ObbeVia.</b><br {CssScope}>Ohne Lizenz können keine Mails verschickt oder Briefe gedruckt werden.<br {CssScope}>Über nachfolgende Schaltfläche können Sie eine 30-Tage Demoversion aktivieren:\r\n               ");
                builder.OpenComponent<SfButton>(21);
                builder.AddComponentParameter(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ActivateDemo));
                builder.AddAttribute(23, "ChildContent", ButtonContent("fa-key", "Demo aktivieren"));
                builder.CloseComponent();
                builder.CloseElement();
            }

            if (!_doctorsNotificationsLicenseValid && _doctorsNotificationsDemoLicense)
            {
                builder.OpenRegion(24);
                RenderMessagePanel(builder, "demolicense", "fa-key",
                    $"Sie haben derzeit keine Lizenz für den ObbeVia.<br {CssScope}>Bitte wenden Sie sich an den ObbeVia-Support zum Erwerb einer Lizenz.");
                builder.CloseRegion();
            }

            // Days 1 to 7 show an expiry warning, where 1 reads "morgen" and 5 reads "in 5 Tagen".
            // A value of 0 gets its own banner below, and values above 7 or the initial -1 show
            // none.
            if (_doctorsNotificationsDaysLeft > 0 && _doctorsNotificationsDaysLeft <= 7)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "dashboard-panel message testmode");
                builder.AddAttribute(27, "style", "grid-column: 1 / -1;");
                builder.AddAttribute(28, CssScope);
                builder.AddMarkupContent(29, $"<span class=\"fa-sharp-duotone fa-light fa-key pe-2\" {CssScope}></span>\r\n                Ihre Demolizenz für den ObbeVia läuft ");
                builder.AddContent(30, _doctorsNotificationsDaysLeft == 1 ? "morgen" : $"in {_doctorsNotificationsDaysLeft} Tagen");
                builder.AddMarkupContent(31, $" ab.<br {CssScope}>Bitte wenden Sie sich an den ObbeVia-Support zum Erwerb einer Lizenz.\r\n            ");
                builder.CloseElement();
            }

            if (_doctorsNotificationsDaysLeft == 0)
            {
                builder.OpenRegion(32);
                RenderMessagePanel(builder, "testmode", "fa-key",
                    $"Ihre Demolizenz für den ObbeVia läuft HEUTE ab!<br {CssScope}>Bitte wenden Sie sich an den ObbeVia-Support zum Erwerb einer Lizenz.");
                builder.CloseRegion();
            }

            // Last import
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "dashboard-panel");
            builder.AddAttribute(35, CssScope);
            builder.AddMarkupContent(36, $"<div class=\"panel-title\" {CssScope}><span class=\"fa-sharp-duotone fa-light fa-file-import pe-2\" {CssScope}></span>Letzter Import</div>\r\n            ");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "panel-content");
            builder.AddAttribute(39, CssScope);
            builder.OpenRegion(40);
            // Each count is read through null-conditionals, so a missing LastImport leaves the
            // numbers empty instead of throwing.
            RenderCountLine(builder, "Ärzte gesamt: ", _dashboardData?.LastImport?.DoctorsCount);
            builder.CloseRegion();
            builder.OpenRegion(41);
            RenderCountLine(builder, "Ärzte mit KIM-Adresse: ", _dashboardData?.LastImport?.KimCount);
            builder.CloseRegion();
            builder.OpenRegion(42);
            RenderCountLine(builder, "Ärzte zum Briefversand: ", _dashboardData?.LastImport?.PrintCount);
            builder.CloseRegion();
            builder.OpenRegion(43);
            RenderCountLine(builder, "Untersuchungen gesamt: ", _dashboardData?.LastImport?.ExamsCount);
            builder.CloseRegion();
            builder.AddMarkupContent(44, "\r\n                ");
            builder.OpenComponent<SfButton>(45);
            builder.AddComponentParameter(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CheckKimMails));
            // Disabled while the KIM address search runs; CheckKimMails sets this flag before
            // searching and clears it in finally.
            builder.AddComponentParameter(47, "Disabled", AppState.BackgroundStates.Kim.IsRunning);
            builder.AddAttribute(48, "ChildContent", ButtonContent("fa-at", " KIM-Adressen prüfen"));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(49, "\r\n\r\n        ");

            // Doctors and exams to be sent
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "dashboard-panel");
            builder.AddAttribute(52, CssScope);
            builder.AddMarkupContent(53, $"<div class=\"panel-title\" {CssScope}><span class=\"fa-sharp-duotone fa-light fa-stethoscope pe-2\" {CssScope}></span>Ärzte und Unters. zum Versand</div>\r\n            ");
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "panel-content");
            builder.AddAttribute(56, CssScope);
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "stat-grid");
            builder.AddAttribute(59, CssScope);
            builder.AddMarkupContent(60, $"<span class=\"stat-label\" {CssScope}></span>\r\n                    <span class=\"stat-num stat-head\" {CssScope}>Ärzte</span>\r\n                    <span class=\"stat-extra stat-head\" {CssScope}>Untersuchungen</span>\r\n\r\n                    ");
            // Every value below is read through current?, so a null CurrentExams renders empty
            // cells.
            var current = _dashboardData?.CurrentExams;
            builder.OpenRegion(61);
            RenderStatRow(builder, "offene gesamt", current?.DoctorsCount, current?.ExamsCount, null);
            builder.CloseRegion();
            builder.AddMarkupContent(62, "\r\n\r\n                    ");
            builder.OpenRegion(63);
            // The KIM and print rows pass the open exam total so their exam counts show a share,
            // e.g. ExamsPrintCount 18 of ExamsCount 120 shows 15.0 %.
            RenderStatRow(builder, "davon per KIM (Mail)", current?.KimCount, current?.ExamsKimCount, current?.ExamsCount);
            builder.CloseRegion();
            builder.AddMarkupContent(64, "\r\n\r\n                    ");
            builder.OpenRegion(65);
            RenderStatRow(builder, "davon zum Druck (Post)", current?.PrintCount, current?.ExamsPrintCount, current?.ExamsCount);
            builder.CloseRegion();
            builder.CloseElement();
            // The warning needs a positive count and stays hidden while the KIM search runs; a
            // count of 1 gets singular wording, larger counts are written out.
            if (_dashboardData?.NotSendingCount > 0 && !AppState.BackgroundStates.Kim.IsRunning)
            {
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "stat-warning");
                builder.AddAttribute(68, CssScope);
                builder.AddMarkupContent(69, $"<span class=\"fa-sharp-duotone fa-light fa-triangle-exclamation pe-2\" {CssScope}></span>\r\n                        ");
                builder.AddContent(70, _dashboardData.NotSendingCount == 1
                    ? "1 Arzt ist aktuell auf \"nicht versenden\" eingestellt und wird beim Versand nicht berücksichtigt."
                    : $"{_dashboardData.NotSendingCount} Ärzte sind aktuell auf \"nicht versenden\" eingestellt und werden beim Versand nicht berücksichtigt.");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(71, "\r\n        \r\n        ");

            // Sending
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "dashboard-panel");
            builder.AddAttribute(74, CssScope);
            builder.AddMarkupContent(75, $"<div class=\"panel-title\" {CssScope}><span class=\"fa-sharp-duotone fa-light fa-envelope pe-2\" {CssScope}></span>Versand durchführen</div>\r\n            ");
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "panel-content");
            builder.AddAttribute(78, CssScope);
            builder.OpenComponent<SfButton>(79);
            builder.AddComponentParameter(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendKimMails));
            // Each action button is disabled by its own background flag: mailing by Mailing,
            // printing by Printing.
            builder.AddComponentParameter(81, "Disabled", AppState.BackgroundStates.Mailing.IsRunning);
            builder.AddAttribute(82, "ChildContent", ButtonContent("fa-envelope", " Mails verschicken"));
            builder.CloseComponent();
            builder.AddMarkupContent(83, "\r\n                ");
            builder.OpenComponent<SfButton>(84);
            builder.AddComponentParameter(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintKimDocs));
            builder.AddComponentParameter(86, "Disabled", AppState.BackgroundStates.Printing.IsRunning);
            builder.AddAttribute(87, "ChildContent", ButtonContent("fa-print", " Briefe drucken"));
            builder.CloseComponent();
            builder.AddMarkupContent(88, "\r\n                ");
            builder.OpenComponent<SfButton>(89);
            builder.AddComponentParameter(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenOutputFolder));
            // Shows the folder text kept up to date by InitOutputFolderTooltip, including a later
            // mapped form.
            builder.AddComponentParameter(91, "title", _outputFolderTooltip);
            builder.AddAttribute(92, "ChildContent", ButtonContent("fa-folder-open", " Ausgabeordner öffnen"));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Overall summary
            var all = _dashboardData?.AllExams;
            // Shown only when AllExams exists and has at least one doctor; a null AllExams makes
            // the lifted comparison false.
            if (all?.DoctorsCount > 0)
            {
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "dashboard-panel");
                builder.AddAttribute(95, CssScope);
                builder.AddMarkupContent(96, $"<div class=\"panel-title\" {CssScope}><span class=\"fa-sharp-duotone fa-light fa-chart-pie-simple pe-2\" {CssScope}></span>Gesamtübersicht</div>\r\n                ");
                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "class", "panel-content");
                builder.AddAttribute(99, CssScope);

                builder.OpenElement(100, "p");
                builder.AddAttribute(101, CssScope);
                builder.AddContent(102, "Bisher sind ");
                builder.AddContent(103, all?.DoctorsCount);
                builder.AddMarkupContent(104, " Ärzte erfasst.");
                builder.CloseElement();

                builder.OpenElement(105, "p");
                builder.AddAttribute(106, CssScope);
                builder.AddContent(107, "Davon haben ");
                builder.AddContent(108, all?.KimCount);
                builder.AddContent(109, " eine KIM-Adresse und ");
                builder.AddContent(110, all?.PrintCount);
                builder.AddMarkupContent(111, " benötigen Briefversand.");
                builder.CloseElement();

                builder.OpenElement(112, "p");
                builder.AddAttribute(113, CssScope);
                builder.AddContent(114, "Insgesamt sind ");
                builder.AddContent(115, all?.ExamsCount);
                builder.AddContent(116, " Untersuchungen zugeordnet.");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // KIM-Einstellungen prüfen
            if ((AppState.Settings?.KimSettings == null) || string.IsNullOrEmpty(AppState.Settings.KimSettings.LdapServer))
            {
                // Wenn keine KIM-Einstellungen vorhanden sind, zur Einstellungs-Seite navigieren
                if (AppState.Settings.SmtpSettingsList.FirstOrDefault(s => s.SettingsType == ProgramModule.Doctors) == null)
                    AppState.Settings.SmtpSettingsList.Add(new SmtpSettings(ProgramModule.Doctors));

                // With the SMTP check above, a Doctors entry is added to each of the three
                // settings lists where one is missing, so the settings page opened next has
                // entries to edit.
                if (AppState.Settings.MailingSettingsList.FirstOrDefault(s => s.SettingsType == ProgramModule.Doctors) == null)
                    AppState.Settings.MailingSettingsList.Add(new MailingSettings(ProgramModule.Doctors));

                if (AppState.Settings.DocumentSettingsList.FirstOrDefault(s => s.SettingsType == ProgramModule.Doctors) == null)
                    AppState.Settings.DocumentSettingsList.Add(new DocumentSettings(ProgramModule.Doctors));

                // The method does not return here, so the loads, purge check and event
                // subscriptions below still run for this instance.
                NavigationManager.NavigateTo("/doctors/settings");
            }

            // Points the shared help link at the dashboard help topic.
            AppState.HelpURL = "Help/Doctors/Dashboard";

            // These three loads are started without awaiting, so they run concurrently and
            // initialization continues; each re-renders on its own once its data is in.
            LoadDashboardDataAsync();
            LoadLicensesAsync();
            LoadUpdateDataAsync();

            if (!_purgeCheckDoneAfterStartup)
            {
                // The flag is set before the check is started, so another instance initialized
                // meanwhile skips it.
                _purgeCheckDoneAfterStartup = true;
                CheckPurgeDoctorsExamsAsync();
            }
            // Fills the IMAP counter texts from the current job state before any state-change
            // event arrives.
            setImapCounts();
            InitOutputFolderTooltip();
            

            // InvokeAsync runs each handler on the component's dispatcher, which StateHasChanged
            // and field updates need when the event is raised from another thread.
            _imapStateChangedHandler = (s,e) => InvokeAsync(() =>
            {
                setImapCounts();
            });
            // The dashboard counts are reloaded after each completed background task.
            _taskCompletedHandler = (s, e) => InvokeAsync(() => LoadDashboardDataAsync());
            AppState.BackgroundStates.Imap.StateChanged += _imapStateChangedHandler;
            AppState.BackgroundStates.TaskCompleted += _taskCompletedHandler;

            // A settings change can alter the Doctors output folder, so the tooltip is rebuilt and
            // the page re-rendered.
            _settingsChangedHandler = (s, e) => InvokeAsync(() =>
            {
                InitOutputFolderTooltip();
                StateHasChanged();
            });
            AppState.SettingsChanged += _settingsChangedHandler;
        }

        // --- Cleanup ---

        public void Dispose()
        {
            // The null checks cover disposal before OnInitializedAsync reached the subscriptions;
            // removing the stored delegates stops AppState from holding references to this page.
            if (_settingsChangedHandler != null)
            {
                AppState.SettingsChanged -= _settingsChangedHandler;
            }

            if (_imapStateChangedHandler != null)
            {
                AppState.BackgroundStates.Imap.StateChanged -= _imapStateChangedHandler;
            }

            if (_taskCompletedHandler != null)
            {
                AppState.BackgroundStates.TaskCompleted -= _taskCompletedHandler;
            }
        }


        private async Task LoadDashboardDataAsync()
        {
            // Replaces the whole data object and re-renders; called on init, after printing, after
            // a purge and when a background task completes.
            _dashboardData = await Proxy.GetDoctorsDashbaordDataAsync();
            StateHasChanged();
        }

        private async Task LoadLicensesAsync(bool forceRefresh = false)
        {
            // forceRefresh is forwarded to the proxy, and ActivateDemo passes true after creating
            // a demo license; the list is stored on the shared AppState before CheckLicenses
            // derives this page's flags.
            AppState.Licenses = await Proxy.GetLicensesAsync(forceRefresh);
            CheckLicenses();
        }

        private async Task LoadUpdateDataAsync()
        {
            // Re-renders after CheckForUpdates has set _hasUpdates from the new data.
            _updateData = await Proxy.GetUpdateDataAsync();
            CheckForUpdates();
            StateHasChanged();
        }

        private async Task CheckPurgeDoctorsExamsAsync()
        {
            // Only schedules a re-render through the dispatcher; it reads no data.
            await InvokeAsync(StateHasChanged);
        }

        private async void PurgeDoctorsExams()
        {
            // A second call while a purge is running returns at once.
            if (_isPurgingExams)
                return;

            try
            {
                _isPurgingExams = true;
                // Not awaited; the re-render shows the running state while the rest of the method
                // continues.
                InvokeAsync(StateHasChanged);

                int count = 0;
  
                // Resets the shared static counter; the toast reports the local count.
                _purgeExamsCount = 0;
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Alte Untersuchungen gelöscht",
                    Content = $"{count} Untersuchungen wurden gelöscht.",
                    Type = ToastType.Success
                });
                LoadDashboardDataAsync();
            }
            catch (Exception ex)
            {
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Fehler beim Löschen alter Untersuchungen",
                    Content = ex.Message,
                    Type = ToastType.Error
                });
            }
            finally
            {
                // Runs on success and failure alike, so the guard never stays set.
                _isPurgingExams = false;
                InvokeAsync(StateHasChanged);
            }
        }

        private void CheckLicenses()
        {
            // Validity comes from AppState.HasValidLicense; demo is true when any loaded license
            // for the module is flagged Demoversion and false when none are loaded; days left
            // drive the expiry banners.
            _doctorsNotificationsLicenseValid = AppState.HasValidLicense("doctorsNotifications");
            _doctorsNotificationsDemoLicense = AppState.Licenses != null &&
                                   AppState.Licenses.Any(l => l.Module == "doctorsNotifications" && l.Demoversion);
            _doctorsNotificationsDaysLeft = AppState.GetDaysLeft("doctorsNotifications");

            StateHasChanged();
        }

        private void CheckForUpdates()
        {
            // Cleared first so a missing entry or a failed parse leaves no stale update notice.
            _hasUpdates = false;
            // Needs update data whose Versions dictionary has a "Client" entry.
            if (_updateData != null && _updateData.Versions != null && _updateData.Versions.TryGetValue("Client", out var latestVersionStr))
            {
                // Vergleich der Versionen
                var current = AppState.ClientVersion?.ToString() ?? Version.Parse("0.0.0.0").ToString();

                if (Version.TryParse(latestVersionStr, out var latest) && Version.TryParse(current, out var installed))
                {
                    _hasUpdates = latest > installed;
                }
            }
        }

        private void setImapCounts()
        {
            // While the IMAP job runs both texts show "..."; otherwise they show the last rejected
            // mail count and the unread message count.
            _imapUndeliverableCount = AppState.BackgroundStates.Imap.IsRunning ? "..." : AppState.BackgroundStates.Imap.LastRejectedMailCount.ToString();
            _imapResponseCount = AppState.BackgroundStates.Imap.IsRunning ? "..." : AppState.BackgroundStates.Imap.UnreadMessageCount.ToString();
            StateHasChanged();
        }
        
        private async void SendKimMails()
        {
            // Sending is refused while the KIM address search runs; the alert is awaited, which is
            // why this click handler is async void.
            if (AppState.BackgroundStates.Kim.IsRunning)
            {
                await DialogService.AlertAsync("Der Versand per KIM ist nicht möglich, solange im Hintergrund noch nach KIM-Adressen gesucht wird.\n\nBitte warten Sie, bis die Suche abgeschlossen ist.", "KIM-Adresssuche läuft noch", new DialogOptions
                {
                    CssClass = "dialog-warning"
                });
                return;
            }

            // Nothing is sent when there are no open doctors, or when none has a KIM address and
            // test mode is off. Example: KimCount 0, DoctorsCount 5 starts the send in test mode,
            // where mails go to the test recipient, but shows the info toast without it.
            if ((_dashboardData.CurrentExams.KimCount == 0 && !(AppState.Settings.MailingSettingsList.FirstOrDefault(m => m.SettingsType == ProgramModule.Doctors)?.TestMode ?? false)) || _dashboardData.CurrentExams.DoctorsCount == 0)
            {
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Keine KIM-Mails zu versenden",
                    Content = "Es sind keine Benachrichtigungen zum Versand per KIM vorhanden.",
                    Type = ToastType.Info
                });
                return;
            }

            // Set before the job starts so the send button renders disabled on the re-render at
            // the end of this method.
            AppState.BackgroundStates.Mailing.IsRunning = true;

            // Not awaited -> starts the job in the background
            Proxy.SendKimMailsAsync();

            ToastService.ShowToast(new ToastOption
            {
                Title = "KIM-Mail-Versand wurde gestartet",
                Content = "Den Fortschritt sehen Sie links unten unter \"Hilfe\"",
                Type = ToastType.Success
            });
            InvokeAsync(StateHasChanged);
        }

        private async void PrintKimDocs()
        {
            // Same KIM-search check as for sending.
            if (AppState.BackgroundStates.Kim.IsRunning)
            {
                await DialogService.AlertAsync("Der Druck der Briefe ist nicht möglich, solange im Hintergrund noch nach KIM-Adressen gesucht wird.\n\nBitte warten Sie, bis die Suche abgeschlossen ist.", "KIM-Adresssuche läuft noch", new DialogOptions
                {
                    CssClass = "dialog-warning"
                });
                return;
            }

            // Only the print count is checked; test mode plays no part in printing.
            if (_dashboardData.CurrentExams.PrintCount == 0)
            {
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Keine Briefe zu drucken",
                    Content = "Es sind keine Benachrichtigungen zum Druck vorhanden.",
                    Type = ToastType.Info
                });
                return;
            }

            try
            {
                // Unlike mailing, document creation is awaited below, so each branch clears the
                // flag once it has ended.
                AppState.BackgroundStates.Printing.IsRunning = true;

                ToastService.ShowToast(new ToastOption
                {
                    Title = "Druck wurde gestartet!",
                    Content = "Den Fortschritt sehen Sie links unten unter \"Hilfe\"",
                    Type = ToastType.Success
                });
                InvokeAsync(StateHasChanged);

                await Proxy.CreateKimPrintDocumentsAsync();

                // Removes the "started" toast before the result toast appears.
                ToastService.HideToasts();
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Druck-Dokumente wurden erfolgreich erstellt!",
                    Type = ToastType.Success
                });

                AppState.BackgroundStates.Printing.IsRunning = false;
                InvokeAsync(StateHasChanged);
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException gets its own title; any other exception is reported as
                // unexpected. Both branches clear the flag and re-render.
                ToastService.HideToasts();
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Fehler beim Erstellen der Druck-Dokumente",
                    Content = ex.Message,
                    Type = ToastType.Error
                });

                AppState.BackgroundStates.Printing.IsRunning = false;
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                ToastService.HideToasts();
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Unerwarteter Fehler beim Erstellen der Druck-Dokumente",
                    Content = ex.Message,
                    Type = ToastType.Error
                });

                AppState.BackgroundStates.Printing.IsRunning = false;
                InvokeAsync(StateHasChanged);
            }

            // Reached after success and after both error branches, but not after the early
            // returns, so counts refresh after each print attempt.
            LoadDashboardDataAsync();
        }

        private async void CheckKimMails()
        {
            try
            {
                // Set before the search so the KIM button and the KIM checks in sending and
                // printing see the search as running.
                AppState.BackgroundStates.Kim.IsRunning = true;
                InvokeAsync(StateHasChanged);

                await Proxy.SearchKimAddressesAsync();
            }
            catch (InvalidOperationException ex)
            {
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Fehler beim Abrufen der KIM-Adressen",
                    Content = ex.Message,
                    Type = ToastType.Error
                });
            }
            catch (Exception ex)
            {
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Unerwarteter Fehler beim Abrufen der KIM-Adressen",
                    Content = ex.Message,
                    Type = ToastType.Error
                });
            }
            finally
            {
                // Cleared whether the search succeeded or threw, followed by a re-render that
                // enables the button again.
                AppState.BackgroundStates.Kim.IsRunning = false;
                InvokeAsync(StateHasChanged);
            }
        }

        private void InitOutputFolderTooltip()
        {
            // The raw folder is stored at once so the tooltip is never stale; an empty or
            // whitespace folder stops here.
            var folder = AppState.Settings.DocumentSettingsList
                .FirstOrDefault(d => d.SettingsType == ProgramModule.Doctors)?.OutputFolder ?? "";
            _outputFolderTooltip = folder;
            if (string.IsNullOrWhiteSpace(folder)) return;

            // The mapping lookup runs on the thread pool so rendering is not held up; the field
            // changes only for a non-empty, different result, and the re-render goes through
            // InvokeAsync because this code runs off the dispatcher.
            Task.Run(() =>
            {
                var mapped = FolderDialogService.GetMappedDriveIfUnc(folder);
                if (!string.IsNullOrEmpty(mapped) && mapped != _outputFolderTooltip)
                {
                    _outputFolderTooltip = mapped;
                    InvokeAsync(StateHasChanged);
                }
            });
        }

        private void OpenOutputFolder(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Reads the setting again rather than the tooltip text, so the configured path is what
            // gets prepared.
            var outputFolder = AppState.Settings.DocumentSettingsList
                .FirstOrDefault(d => d.SettingsType == ProgramModule.Doctors)?.OutputFolder ?? "";

            if (string.IsNullOrWhiteSpace(outputFolder))
            {
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Kein Ausgabeordner",
                    Content = "Es ist kein Ausgabeordner konfiguriert.",
                    Type = ToastType.Warning
                });
                return;
            }

            // The result reports whether the folder is reachable, a path for messages and the path
            // to open; only PathToOpen is handed to the folder service.
            var result = FolderDialogService.PrepareOpenFolder(outputFolder);
            if (!result.IsAvailable)
            {
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Ausgabeordner nicht verfügbar",
                    Content = $"Der Ordner \"{result.DisplayPath}\" ist derzeit nicht verfügbar.",
                    Type = ToastType.Warning
                });
                return;
            }

            FolderDialogService.OpenFolderWinExplorer(result.PathToOpen);
        }

        private async void ActivateDemo(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            var result = await Proxy.CreateDemoLicenseAsync("doctorsNotifications");
            if (result.Success)
            {
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Demo-Lizenz aktiviert",
                    Content = "Die Demo-Lizenz für die Benachrichtigungen der Ärzte wurde erfolgreich aktiviert. Sie ist 30 Tage gültig.",
                    Type = ToastType.Success
                });
                // Reloading with forceRefresh runs CheckLicenses and re-renders, so the banner
                // switches from the demo offer to the demo notice.
                await LoadLicensesAsync(true);
            }
            else
            {
                // Shows the server's message, or a fixed fallback text when it is null.
                ToastService.ShowToast(new ToastOption
                {
                    Title = "Fehler bei der Aktivierung der Demo-Lizenz",
                    Content = result.Message ?? "Beim Aktivieren der Demo-Lizenz ist ein unbekannter Fehler aufgetreten.",
                    Type = ToastType.Warning
                });
            }
        }
    }
}
