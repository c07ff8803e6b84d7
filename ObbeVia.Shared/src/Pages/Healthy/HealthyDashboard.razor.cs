/*
 * Renders the overview page for the healthy-notification module and starts the actions that page
 * offers: sending mails, printing letters, checking returned mails, purging old exams, activating
 * a demo license and signing in to a mail account again. On initialization it starts several loads
 * without awaiting them. Each load stores its result in a field and re-renders, so the first
 * render shows defaults and the panels fill in as the results arrive. It also subscribes to
 * AppState events and starts a timer, both of which refresh fields through InvokeAsync, and
 * Dispose removes them again. Two static fields carry the purge state across page instances.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Healthy;
using ObbeVia.Interfaces;
using ObbeVia.Proxy.Extentions;
using ObbeVia.Shared.SettingsComponents.Common;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;

namespace ObbeVia.Shared.Pages.Healthy
{
    /// <summary>
    /// Because the component implements IDisposable, Blazor calls Dispose when it leaves the render
    /// tree, for example on navigation. That is where the event subscriptions and the timer set up
    /// in OnInitializedAsync are released.
    /// </summary>
    [Route("/healthy/dashboard")]
    public class HealthyDashboard : ComponentBase, IDisposable
    {
        /// <summary>
        /// Anzahl der alten Untersuchungen, die bereinigt werden können
        /// </summary>
        static int _purgeExamsCount = 0; // static, damit der Wert zwischen Razor Navigationen erhalten bleibt
        /// <summary>
        /// gibt an, ob Bereinigung beim Start schon ausgeführt wurde
        /// </summary>
        static bool _purgeCheckDoneAfterStartup = false; // static, damit der Wert zwischen Razor Navigationen erhalten bleibt
        /// <summary>
        /// Set while PurgeExams runs. It returns early from a second click and is passed as the
        /// purge button's Disabled parameter.
        /// </summary>
        private bool _isPurgingExams;

        // Ereignishandler-Referenzen (für Dispose.)
        private EventHandler? _imapStateChangedHandler;
        /// <summary>
        /// The handlers are stored in fields because each lambda creates a new delegate, and
        /// unsubscribing in Dispose only works with the same instance that was added.
        /// </summary>
        private EventHandler? _taskCompletedHandler;
        /// <summary>
        /// Typed as EventHandler&lt;Settings&gt; to match AppState.SettingsChanged. The handler
        /// ignores the argument and reads AppState.Settings itself.
        /// </summary>
        private EventHandler<Settings>? _settingsChangedHandler;
        
        // Timer für regelmäßige Aktualisierung der Last-Check-Anzeige
        private Timer? _lastCheckTextTimer;
        /// <summary>
        /// Used as both the first delay and the period of the timer created in OnInitializedAsync.
        /// OnInitializedAsync already calls setImapCounts once, so the first timer refresh happens
        /// 30 seconds after the page opens, and one follows every 30 seconds after that.
        /// </summary>
        private static readonly TimeSpan _lastCheckTextInterval = TimeSpan.FromSeconds(30);


        /// <summary>
        /// Injected services are assigned by the framework before OnInitializedAsync runs, so the
        /// null! initializers only silence nullable warnings and are never read as null.
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;
        [Inject]
        private IFolderDialogService FolderDialogService { get; set; } = null!;
        [Inject]
        private IAppState AppState { get; set; } = null!;
        [Inject]
        private ToastService ToastService { get; set; } = null!;
        [Inject]
        private IObbeViaProxy Proxy { get; set; } = null!;
        [Inject]
        private IFormFactor FormFactor { get; set; } = null!;
        
        private string factor => FormFactor.GetFormFactor();
        private string platform => FormFactor.GetPlatform();

        /// <summary>
        /// Filled by LoadUpdateDataAsync. CheckForUpdates turns it into _hasUpdates, which alone
        /// decides whether the new-version panel is shown.
        /// </summary>
        private UpdateData? _updateData;
        private bool _hasUpdates = false;

        // OAuth-Re-Anmeldung direkt im Dashboard auslösen
        private MailOAuthAccountStatus? _oauthStatus;
        /// <summary>
        /// Bound to the device-code dialog's Visible parameter and written back through
        /// VisibleChanged. While it is true, the "sign in again" button is disabled.
        /// </summary>
        private bool _showOAuthDialog;
        /// <summary>
        /// Kept as text rather than numbers so that setImapCounts can show "..." while an IMAP
        /// check runs. It stays empty only until the first setImapCounts call during
        /// initialization.
        /// </summary>
        private string _imapUndeliverableCount = "";
        private string _imapResponseCount = "";
        private string _imapLastCheckText = "";

        /// <summary>
        /// Starts as an empty object so the first render, which happens before the data has loaded,
        /// has something to read. The nested counts may still be null, which is why the render code
        /// reads them with ?. and shows empty text for null.
        /// </summary>
        private ObbeVia.BO.Healthy.DashboardData _dashboardData = new();

        /// <summary>
        /// These three defaults mean no valid license, no demo license and -1 days. With -1,
        /// neither expiry panel appears, because those need a value from 1 to 7 or exactly 0.
        /// </summary>
        private bool _healthyNotificationsLicenseValid = false;
        private bool _healthyNotificationsDemoLicense = false;
        private int _healthyNotificationsDaysLeft = -1;

        /// <summary>
        /// Starts as the configured output folder path and may later be replaced by a mapped drive
        /// path from a background lookup. It is passed as the title of the "open output folder"
        /// button.
        /// </summary>
        private string _outputFolderTooltip = "";

        #region Layout
        /// <summary>
        /// Added as a value-less attribute to every element opened here, so scoped stylesheet rules
        /// keyed to it apply. The same literal also appears inside the markup strings, so changing
        /// it means changing both.
        /// </summary>
        private const string CssScope = "b-dh02xlx1dd";

        /// <summary>
        /// Baut die Oberfläche des Dashboards auf.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers passed to the builder must stay the same for the same source
            // position on every render, because Blazor's diffing matches frames by them. Inside
            // conditional blocks, each branch uses its own fixed range of numbers.
            DashboardExamCount? lastImport = _dashboardData?.LastImport;
            DashboardExamCount? currentExams = _dashboardData?.CurrentExams;
            DashboardExamCount? allExams = _dashboardData?.AllExams;
            // Test mode is read from the first mailing settings entry of the Healthy module. A
            // missing Settings object, list or entry all count as false.
            bool testMode = AppState.Settings?.MailingSettingsList?.FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy)?.TestMode ?? false;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "home");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, "<h3 b-dh02xlx1dd>Übersicht für unauffällige Benachrichtigungen</h3>\r\n\r\n    ");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "dashboard-grid");
            builder.AddAttribute(6, CssScope);

            // Hinweis auf neue Version:
            if (_hasUpdates)
            {
                // Shown only when CheckForUpdates found a parsed "Client" version higher than the
                // running one.
                builder.AddMarkupContent(7, "<div class=\"dashboard-panel message\" style=\"grid-column: 1 / -1;\" b-dh02xlx1dd><span class=\"fa-sharp-duotone fa-light fa-globe pe-2\" b-dh02xlx1dd></span>\r\n                Eine neue Version von ObbeVia.Client ist verfügbar. Bitte lassen Sie das Update von Ihrem Administrator installieren.\r\n            </div>");
            }

            // Hinweis auf alte Untersuchungen:
            if (_purgeExamsCount > 0)
            {
                // Reads the static count, so the panel also appears on a later visit to the page
                // after the startup check has finished.
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "dashboard-panel message testmode");
                builder.AddAttribute(10, "style", "grid-column: 1 / -1;");
                builder.AddAttribute(11, CssScope);
                builder.AddMarkupContent(12, "<span class=\"fa-sharp-duotone fa-light fa-trash pe-2\" b-dh02xlx1dd></span>\r\n                Es gibt ");
                builder.AddContent(13, _purgeExamsCount);
                builder.AddMarkupContent(14, " alte Untersuchungen, die gemäß Aufbewahrungsfrist gelöscht werden können.\r\n                ");
                builder.OpenComponent<SfButton>(15);
                // Creating the callback with this as receiver makes Blazor re-render this
                // component after the handler returns.
                builder.AddComponentParameter(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PurgeExams));
                // Disabled while a purge is running, so the delete request is not sent twice.
                builder.AddComponentParameter(17, "Disabled", _isPurgingExams);
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(19, "<span class=\"fa-sharp-duotone fa-light fa-trash pe-2\" b-dh02xlx1dd></span> Alte Untersuchungen löschen\r\n                ")));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Hinweis auf abgelaufene Anmeldung des Mailkontos:
            if (_oauthStatus?.ReauthRequired ?? false)
            {
                // Inside this block _oauthStatus is known to be non-null, because the condition
                // only passes when ReauthRequired is true.
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "dashboard-panel message testmode");
                builder.AddAttribute(22, "style", "grid-column: 1 / -1;");
                builder.AddAttribute(23, CssScope);
                builder.AddMarkupContent(24, "<span class=\"fa-sharp-duotone fa-light fa-shield-exclamation fa-2xl pe-2\" b-dh02xlx1dd></span>\r\n                ");
                builder.OpenElement(25, "b");
                builder.AddAttribute(26, CssScope);
                builder.AddContent(27, "Die Anmeldung Ihres Mailkontos ");
                // AccountName comes either from the proxy or from the name stored in the IMAP or
                // SMTP settings; see LoadOAuthStatusAsync.
                builder.AddContent(28, _oauthStatus.AccountName);
                builder.AddContent(29, " ist abgelaufen.");
                builder.CloseElement();
                builder.AddMarkupContent(30, "<br b-dh02xlx1dd>\r\n                Solange die Anmeldung fehlt, können keine Mails verschickt und keine Rückläufer geprüft werden.\r\n                Bitte melden Sie sich erneut an:\r\n                ");
                builder.OpenComponent<SfButton>(31);
                builder.AddComponentParameter(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartDashboardOAuth));
                // Disabled while the device-code dialog is open. The dialog's VisibleChanged
                // callback clears the flag again.
                builder.AddComponentParameter(33, "Disabled", _showOAuthDialog);
                builder.AddAttribute(34, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(35, "<span class=\"fa-sharp-duotone fa-light fa-shield-check pe-2\" b-dh02xlx1dd></span> Jetzt neu anmelden\r\n                ")));
                builder.CloseComponent();
                builder.AddMarkupContent(36, "\r\n                ");
                builder.OpenComponent<SfButton>(37);
                builder.AddComponentParameter(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToImapSettings));
                builder.AddAttribute(39, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(40, "<span class=\"fa-sharp-duotone fa-light fa-gear pe-2\" b-dh02xlx1dd></span> Zu den Einstellungen\r\n                ")));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Hinweis auf Testversand:
            if (testMode)
            {
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "dashboard-panel message testmode");
                builder.AddAttribute(43, "style", "grid-column: 1 / -1;");
                builder.AddAttribute(44, CssScope);
                builder.AddMarkupContent(45, "<span class=\"fa-sharp-duotone fa-light fa-flask-vial pe-2\" b-dh02xlx1dd></span>\r\n                Testversand ist aktiviert - E-Mails werden an Testempfänger (");
                builder.AddContent(46, AppState.Settings!.DatabaseSettings.PracticeMailAddress);
                builder.AddMarkupContent(47, ") gesendet.\r\n            ");
                builder.CloseElement();
            }

            // Lizenzhinweise:
            if (!_healthyNotificationsLicenseValid && !_healthyNotificationsDemoLicense)
            {
                // No valid license and no demo entry at all: offers a button that creates a 30-day
                // demo license. If the license is valid, neither this panel nor the next one
                // appears.
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "dashboard-panel message demolicense");
                builder.AddAttribute(50, "style", "grid-column: 1 / -1;");
                builder.AddAttribute(51, CssScope);
                builder.AddMarkupContent(52, "<span class=\"fa-sharp-duotone fa-light fa-triangle-exclamation fa-2xl pe-2\" b-dh02xlx1dd></span>\r\n                ");
                builder.AddMarkupContent(53, "<b b-dh02xlx1dd>Sie haben derzeit keine Lizenz für den ObbeVia.</b><br b-dh02xlx1dd>Ohne Lizenz können keine Mails verschickt oder Briefe gedruckt werden.<br b-dh02xlx1dd>Über nachfolgende Schaltfläche können Sie eine 30-Tage Demoversion aktivieren:\r\n               ");
                builder.OpenComponent<SfButton>(54);
                builder.AddComponentParameter(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ActivateDemo));
                builder.AddAttribute(56, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(57, "<span class=\"fa-sharp-duotone fa-light fa-key pe-2\" b-dh02xlx1dd></span>Demo aktivieren\r\n               ")));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (!_healthyNotificationsLicenseValid && _healthyNotificationsDemoLicense)
            {
                // No valid license but a demo entry exists, which means the demo has been used. No
                // activation button is offered here, only a pointer to support.
                builder.AddMarkupContent(58, "<div class=\"dashboard-panel message demolicense\" style=\"grid-column: 1 / -1;\" b-dh02xlx1dd><span class=\"fa-sharp-duotone fa-light fa-key pe-2\" b-dh02xlx1dd></span>\r\n                Sie haben derzeit keine Lizenz für den ObbeVia.<br b-dh02xlx1dd>Bitte wenden Sie sich an den ObbeVia-Support zum Erwerb einer Lizenz.\r\n            </div>");
            }
            // Counts from 1 to 7 show a remaining-time notice. For example, 1 gives "morgen" and 5
            // gives "in 5 Tagen". Larger counts and negative values, including the default -1,
            // show nothing.
            if (_healthyNotificationsDaysLeft > 0 && _healthyNotificationsDaysLeft <= 7)
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "dashboard-panel message testmode");
                builder.AddAttribute(61, "style", "grid-column: 1 / -1;");
                builder.AddAttribute(62, CssScope);
                builder.AddMarkupContent(63, "<span class=\"fa-sharp-duotone fa-light fa-key pe-2\" b-dh02xlx1dd></span>\r\n                Ihre Demolizenz für den ObbeVia läuft ");
                builder.AddContent(64, _healthyNotificationsDaysLeft == 1 ? "morgen" : $"in {_healthyNotificationsDaysLeft} Tagen");
                builder.AddMarkupContent(65, " ab.<br b-dh02xlx1dd>Bitte wenden Sie sich an den ObbeVia-Support zum Erwerb einer Lizenz.\r\n            ");
                builder.CloseElement();
            }
            // Exactly zero days left gets its own wording. This is independent of the license
            // panels above, so it can appear alongside them.
            if (_healthyNotificationsDaysLeft == 0)
            {
                builder.AddMarkupContent(66, "<div class=\"dashboard-panel message testmode\" style=\"grid-column: 1 / -1;\" b-dh02xlx1dd><span class=\"fa-sharp-duotone fa-light fa-key pe-2\" b-dh02xlx1dd></span>\r\n                Ihre Demolizenz für den ObbeVia läuft HEUTE ab!<br b-dh02xlx1dd>Bitte wenden Sie sich an den ObbeVia-Support zum Erwerb einer Lizenz.\r\n            </div>");
            }

            // Letzter Import:
            builder.OpenElement(67, "div");
            // Last-import panel. Both counts show as empty text until the dashboard data has
            // arrived.
            builder.AddAttribute(68, "class", "dashboard-panel");
            builder.AddAttribute(69, CssScope);
            builder.AddMarkupContent(70, "<div class=\"panel-title\" b-dh02xlx1dd><span class=\"fa-sharp-duotone fa-light fa-file-import pe-2\" b-dh02xlx1dd></span>Letzter Import</div>\r\n            ");
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "panel-content");
            builder.AddAttribute(73, CssScope);
            builder.OpenElement(74, "p");
            builder.AddAttribute(75, CssScope);
            builder.AddContent(76, "Benachrichtigungen per E-Mail: ");
            builder.OpenElement(77, "span");
            builder.AddAttribute(78, "class", "count");
            builder.AddAttribute(79, CssScope);
            builder.AddContent(80, lastImport?.EmailCount);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(81, "\r\n                ");
            builder.OpenElement(82, "p");
            builder.AddAttribute(83, CssScope);
            builder.AddContent(84, "Benachrichtigungen zum Druck: ");
            builder.OpenElement(85, "span");
            builder.AddAttribute(86, "class", "count");
            builder.AddAttribute(87, CssScope);
            builder.AddContent(88, lastImport?.PrintCount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(89, "\r\n        \r\n        ");

            // Letzter Mail-Check:
            builder.OpenElement(90, "div");
            // Mail-check panel. Its three texts come from setImapCounts, which the IMAP state
            // event and the timer refresh, so they stay current while the user stays on this page.
            builder.AddAttribute(91, "class", "dashboard-panel");
            builder.AddAttribute(92, CssScope);
            builder.AddMarkupContent(93, "<div class=\"panel-title\" b-dh02xlx1dd><span class=\"fa-sharp-duotone fa-light fa-mailbox-flag-up pe-2\" b-dh02xlx1dd></span>Letzter Mail-Check</div>\r\n            ");
            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "panel-content");
            builder.AddAttribute(96, CssScope);
            builder.OpenElement(97, "p");
            builder.AddAttribute(98, CssScope);
            builder.AddMarkupContent(99, "Letzte Prüfung: ");
            builder.OpenElement(100, "span");
            builder.AddAttribute(101, "class", "status");
            builder.AddAttribute(102, CssScope);
            // Whatever Imap.DescribeLastCheck returned on the last refresh. The timer refreshes it
            // so a relative description does not go stale.
            builder.AddContent(103, _imapLastCheckText);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(104, "\r\n                ");
            builder.OpenElement(105, "p");
            builder.AddAttribute(106, CssScope);
            builder.AddContent(107, "Unzustellbare Mails: ");
            builder.OpenElement(108, "span");
            builder.AddAttribute(109, "class", "count");
            builder.AddAttribute(110, CssScope);
            builder.AddContent(111, _imapUndeliverableCount);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(112, "\r\n                ");
            builder.OpenElement(113, "p");
            builder.AddAttribute(114, CssScope);
            builder.AddContent(115, "Antwortmails von Teilnehmerinnen: ");
            builder.OpenElement(116, "span");
            builder.AddAttribute(117, "class", "count");
            builder.AddAttribute(118, CssScope);
            builder.AddContent(119, _imapResponseCount);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(120, "\r\n                ");
            builder.OpenComponent<SfButton>(121);
            builder.AddComponentParameter(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CheckReturnedMails));
            // Stays disabled as long as the shared IMAP flag is set, whether this page started the
            // check or something else did.
            builder.AddComponentParameter(123, "Disabled", AppState.BackgroundStates.Imap.IsRunning);
            builder.AddAttribute(124, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(125, "<span class=\"fa-sharp-duotone fa-light fa-circle-xmark pe-2\" b-dh02xlx1dd></span> Rückläufer prüfen\r\n                ")));
            builder.CloseComponent();
            builder.AddMarkupContent(126, "\r\n                ");
            builder.OpenComponent<SfButton>(127);
            // This button only navigates to the mailbox page and does not depend on any background
            // state.
            builder.AddComponentParameter(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMailbox));
            builder.AddAttribute(129, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(130, "<span class=\"fa-sharp-duotone fa-light fa-mailbox pe-2\" b-dh02xlx1dd></span> Antwortmails prüfen\r\n                ")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(131, "\r\n        \r\n        ");

            // Aktuelle Untersuchungen:
            builder.OpenElement(132, "div");
            // Three rows of label, number and extra cell make up the stat grid.
            builder.AddAttribute(133, "class", "dashboard-panel");
            builder.AddAttribute(134, CssScope);
            builder.AddMarkupContent(135, "<div class=\"panel-title\" b-dh02xlx1dd><span class=\"fa-sharp-duotone fa-light fa-stethoscope pe-2\" b-dh02xlx1dd></span>aktuelle Untersuchungen</div>\r\n            ");
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "panel-content");
            builder.AddAttribute(138, CssScope);
            builder.OpenElement(139, "div");
            builder.AddAttribute(140, "class", "stat-grid");
            builder.AddAttribute(141, CssScope);
            builder.AddMarkupContent(142, "<span class=\"stat-label\" b-dh02xlx1dd>offene Benachr. gesamt</span>\r\n                    ");
            builder.OpenElement(143, "span");
            builder.AddAttribute(144, "class", "stat-num");
            builder.AddAttribute(145, CssScope);
            builder.AddContent(146, currentExams?.TotalCount);
            builder.CloseElement();
            // The total row gets an empty extra span so that it has the same three spans as the
            // two rows below it.
            builder.AddMarkupContent(147, "\r\n                    <span class=\"stat-extra\" b-dh02xlx1dd></span>\r\n\r\n                    ");
            builder.AddMarkupContent(148, "<span class=\"stat-label\" b-dh02xlx1dd>davon per Mail</span>\r\n                    ");
            builder.OpenElement(149, "span");
            builder.AddAttribute(150, "class", "stat-num");
            builder.AddAttribute(151, CssScope);
            builder.AddContent(152, currentExams?.EmailCount);
            builder.CloseElement();
            builder.AddMarkupContent(153, "\r\n                    ");
            builder.OpenElement(154, "span");
            builder.AddAttribute(155, "class", "stat-extra");
            builder.AddAttribute(156, CssScope);
            builder.AddContent(157, "(");
            // Share of emails in the current total. For example, 30 of 120 gives 100.0 * 30 / 120
            // = 25, shown as "(25.0 %)" with one decimal in the current culture's format.
            builder.AddContent(158, Pct(currentExams?.EmailCount, currentExams?.TotalCount));
            builder.AddContent(159, " %)");
            builder.CloseElement();
            builder.AddMarkupContent(160, "\r\n\r\n                    ");
            builder.AddMarkupContent(161, "<span class=\"stat-label\" b-dh02xlx1dd>davon zum Druck</span>\r\n                    ");
            builder.OpenElement(162, "span");
            builder.AddAttribute(163, "class", "stat-num");
            builder.AddAttribute(164, CssScope);
            builder.AddContent(165, currentExams?.PrintCount);
            builder.CloseElement();
            builder.AddMarkupContent(166, "\r\n                    ");
            builder.OpenElement(167, "span");
            builder.AddAttribute(168, "class", "stat-extra");
            builder.AddAttribute(169, CssScope);
            builder.AddContent(170, "(");
            builder.AddContent(171, Pct(currentExams?.PrintCount, currentExams?.TotalCount));
            builder.AddContent(172, " %)");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(173, "\r\n        \r\n        ");

            // Versand durchführen:
            builder.OpenElement(174, "div");
            // Action panel. The send and print buttons are disabled by their own background flags
            // in AppState, which SendMails and PrintDocs set before calling the proxy.
            builder.AddAttribute(175, "class", "dashboard-panel");
            builder.AddAttribute(176, CssScope);
            builder.AddMarkupContent(177, "<div class=\"panel-title\" b-dh02xlx1dd><span class=\"fa-sharp-duotone fa-light fa-envelope pe-2\" b-dh02xlx1dd></span>Versand durchführen</div>\r\n            ");
            builder.OpenElement(178, "div");
            builder.AddAttribute(179, "class", "panel-content");
            builder.AddAttribute(180, CssScope);
            builder.OpenComponent<SfButton>(181);
            builder.AddComponentParameter(182, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendMails));
            // The mailing flag is shared through AppState, so the button stays disabled after
            // navigating away and back while sending continues.
            builder.AddComponentParameter(183, "Disabled", AppState.BackgroundStates.Mailing.IsRunning);
            builder.AddAttribute(184, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(185, "<span class=\"fa-sharp-duotone fa-light fa-envelope pe-2\" b-dh02xlx1dd></span> Mails verschicken\r\n                ")));
            builder.CloseComponent();
            builder.AddMarkupContent(186, "\r\n                ");
            builder.OpenComponent<SfButton>(187);
            builder.AddComponentParameter(188, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintDocs));
            // PrintDocs clears this flag after the print call ends, whether it succeeds or fails.
            builder.AddComponentParameter(189, "Disabled", AppState.BackgroundStates.Printing.IsRunning);
            builder.AddAttribute(190, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(191, "<span class=\"fa-sharp-duotone fa-light fa-print pe-2\" b-dh02xlx1dd></span> Briefe drucken\r\n                ")));
            builder.CloseComponent();
            builder.AddMarkupContent(192, "\r\n                ");
            builder.OpenComponent<SfButton>(193);
            builder.AddComponentParameter(194, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenOutputFolder));
            // Hovering the button shows the configured output folder, or the mapped drive path
            // once the background lookup has replaced it.
            builder.AddComponentParameter(195, "title", _outputFolderTooltip);
            builder.AddAttribute(196, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(197, "<span class=\"fa-sharp-duotone fa-light fa-folder-open pe-2\" b-dh02xlx1dd></span> Ausgabeordner öffnen\r\n                ")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Bisherige Einsparungen:
            if (allExams?.TotalCount > 0 && allExams?.EmailCount > 0)
            {
                // Both counts are positive at this point, since the enclosing condition checked
                // allExams and both values.
                int allTotal = allExams.TotalCount;
                int allEmail = allExams.EmailCount;
                // Example: 1,500 emails out of 2,000 total gives 100 * 1500 / 2000 = 75, shown as
                // "75.00" with two decimals.
                double quote = allTotal <= 0 ? 0d : 100d * allEmail / allTotal;

                builder.OpenElement(198, "div");
                builder.AddAttribute(199, "class", "dashboard-panel");
                builder.AddAttribute(200, CssScope);
                builder.AddMarkupContent(201, "<div class=\"panel-title\" b-dh02xlx1dd><span class=\"fa-sharp-duotone fa-light fa-chart-pie-simple pe-2\" b-dh02xlx1dd></span>bisherige Einsparungen</div>\r\n                ");
                builder.OpenElement(202, "div");
                builder.AddAttribute(203, "class", "panel-content");
                builder.AddAttribute(204, CssScope);
                builder.OpenElement(205, "p");
                builder.AddAttribute(206, CssScope);
                builder.AddContent(207, "Bisher wurden von den ");
                builder.AddContent(208, allTotal);
                builder.AddMarkupContent(209, " unauffälligen Benachrichtigungen ");
                builder.AddContent(210, allEmail);
                builder.AddContent(211, " per E-Mail verschickt.");
                builder.CloseElement();
                builder.AddMarkupContent(212, "\r\n                    ");
                builder.OpenElement(213, "p");
                builder.AddAttribute(214, CssScope);
                builder.AddContent(215, "Dies entspricht einer Quote von ");
                builder.OpenElement(216, "strong");
                builder.AddAttribute(217, CssScope);
                builder.AddContent(218, quote.ToString("F2"));
                builder.AddContent(219, " %");
                builder.CloseElement();
                // Integer division: the savings line appears only when allEmail / 500 is at least
                // 2, that is from 1,000 emails on. With 999 emails, 999 / 500 = 1, so the line is
                // hidden.
                if (allEmail / 500 > 1)
                {
                    builder.AddMarkupContent(220, "<br b-dh02xlx1dd>");
                    builder.OpenElement(221, "span");
                    builder.AddAttribute(222, CssScope);
                    builder.AddContent(223, "oder einer Ersparnis von ");
                    builder.OpenElement(224, "strong");
                    builder.AddAttribute(225, CssScope);
                    builder.AddMarkupContent(226, "über ");
                    // Rounds the email count down to a multiple of 500. For example, 1,234 becomes
                    // 1,234 / 500 * 500 = 1,000, and 1,700 becomes 1,500.
                    builder.AddContent(227, allEmail / 500 * 500);
                    builder.AddContent(228, " Euro");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // Ends the sentence inside the second paragraph, after either the quote alone or
                // the quote plus the savings span.
                builder.AddContent(229, ".");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the dashboard grid and then the outer home element opened at the top.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(230, "\r\n\r\n");

            // Geräte-Code-Dialog zur erneuten Anmeldung:
            builder.OpenComponent<OAuthDeviceCodeDialog>(231);
            // The dialog is always part of the render tree and shown only through Visible. It gets
            // an empty expected name when there is no status.
            builder.AddComponentParameter(232, "ExpectedUserName", _oauthStatus?.AccountName ?? "");
            builder.AddComponentParameter(233, "OnSucceeded", EventCallback.Factory.Create<OAuthDeviceCodeStatus>(this, OAuthReauthDone));
            builder.AddComponentParameter(234, "Visible", _showOAuthDialog);
            // Writing the dialog's visibility back here means that closing the dialog by any route
            // re-enables the sign-in button.
            builder.AddComponentParameter(235, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _showOAuthDialog = value));
            builder.CloseComponent();
        }
        #endregion Layout

        #region Page init
        /// <summary>
        /// Sets help and sidebar state in AppState, starts the data loads, subscribes to background
        /// and settings events, and starts the refresh timer.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // AppState (geringfügig) vorbereiten:
            AppState.HelpURL = "Help/Dashboard";
            // Set again on every visit, because other pages can change this shared AppState value.
            AppState.HideSidebar = false;

            // Zu anzeigende Daten ermitteln:
            LoadDashboardDataAsync();
            // These loads are not awaited. Each one runs until its first await and then returns,
            // so initialization continues, and the first render shows defaults until the loads
            // finish and re-render.
            LoadLicensesAsync(false);
            LoadUpdateDataAsync();
            LoadOAuthStatusAsync();

            // The flag is static, so the purge check runs for the first dashboard instance only
            // and not on later visits. It is set before the call so that a second instance created
            // meanwhile does not start another check.
            if (!_purgeCheckDoneAfterStartup)
            {
                _purgeCheckDoneAfterStartup = true; // nur einmalig nach dem Start prüfen
                CheckPurgeExamsAsync(); // Anzahl der zu bereinigenden alten Untersuchungen ermitteln; kein await, da die Ausführung in den Hintergrund verschoben wird
            }

            // Initial die Mail-Ergebnis-Counter setzen:
            setImapCounts();

            // Einmalig den Tooltip für den Ausgabe-Ordner setzen; falls es sich um einen Netzwerkordner handelt, den wirklichen Pfad bei Bedarf nachtragen:
            InitOutputFolderTooltip();

            // Event-Handler registrieren, die das Dashboard auf BackgroundState-Änderungen reagieren lassen (damit Meldungen im Dashboard angezeigt werden, auch wenn zwischenzeitlich Seiten gewechselt werden):
            _imapStateChangedHandler = (s, e) => InvokeAsync(() => { setImapCounts(); });
            // AppState events can fire from background threads. The handlers therefore go through
            // InvokeAsync, which runs the update on this component's renderer context before
            // StateHasChanged.
            AppState.BackgroundStates.Imap.StateChanged += _imapStateChangedHandler;

            // When any background task completes, the exam counts and the OAuth status may have
            // changed, so both are reloaded.
            _taskCompletedHandler = (s, e) => { InvokeAsync(() => LoadDashboardDataAsync()); InvokeAsync(() => LoadOAuthStatusAsync()); };
            AppState.BackgroundStates.TaskCompleted += _taskCompletedHandler;

            // A settings change can alter the output folder and the mail login setup, so the
            // tooltip and the OAuth status are both rebuilt.
            _settingsChangedHandler = (s, e) => { InvokeAsync(() => { InitOutputFolderTooltip(); StateHasChanged(); }); InvokeAsync(() => LoadOAuthStatusAsync()); };
            AppState.SettingsChanged += _settingsChangedHandler;

            // Timer, um Anzeige der letzten Prüfung des Mailkontos (auf Rückläufer) regelmäßig zu aktualisieren:
            _lastCheckTextTimer = new Timer(_ => { try { InvokeAsync(setImapCounts); } catch (ObjectDisposedException) { } }, null, _lastCheckTextInterval, _lastCheckTextInterval);
        }

        /// <summary>
        /// Ermittelt die zu zeigenden Daten (OAuth-Kontostatus), damit ggf. ein Hinweis mit der Schaltfläche zur erneuten Anmeldung angezeigt wird.
        /// </summary>
        private async Task LoadOAuthStatusAsync()
        {
            // Picks at most one account status to show. IMAP is checked first, and SMTP is
            // consulted only when IMAP does not already require a new sign-in.
            MailOAuthAccountStatus? status = null;
            // OAuth nur einstufen, wenn IMAP per OAuth angemeldet wird; sonst IMAP per Benutzername/Passwort nicht einstufen.
            ImapSettings? imap = AppState.Settings?.ImapSettingsList?.FirstOrDefault(s => s.SettingsType == ProgramModule.Healthy);
            // Both lookups take the first entry of the Healthy module, and each is null when
            // Settings or the list is missing.
            SmtpSettings? smtp = AppState.Settings?.SmtpSettingsList?.FirstOrDefault(s => s.SettingsType == ProgramModule.Healthy);

            // Accounts that use password login are never checked, so for them status stays null
            // and no sign-in panel appears.
            if (imap is not null && imap.AuthMode == MailAuthMode.OAuth2Microsoft)
            {
                status = await Proxy.GetMailOAuthAccountStatusAsync(imap.OAuthHomeAccountId);
                // If the proxy's status has no account name, the name stored in the IMAP settings
                // is used, so the panel can still name the account.
                if (status is not null && string.IsNullOrEmpty(status.AccountName))
                    status.AccountName = imap.OAuthAccountName;
            }

            // SMTP zusätzlich prüfen, falls IMAP keine erneute Anmeldung verlangt und SMTP eine eigene OAuth-Anmeldung nutzt.
            if (status?.ReauthRequired != true && smtp is not null && !smtp.UseImapLogin && smtp.AuthMode == MailAuthMode.OAuth2Microsoft)
            {
                // Example: IMAP uses a password and SMTP has its own OAuth login that has expired.
                // Here status is still null, this check runs, and the SMTP status is shown.
                MailOAuthAccountStatus smtpStatus = await Proxy.GetMailOAuthAccountStatusAsync(smtp.OAuthHomeAccountId);
                // The SMTP status replaces the current one only when it requires a new sign-in.
                // Otherwise any IMAP status found above stays in place.
                if (smtpStatus.ReauthRequired)
                {
                    if (string.IsNullOrEmpty(smtpStatus.AccountName))
                        smtpStatus.AccountName = smtp.OAuthAccountName;
                    status = smtpStatus;
                }
            }

            // Assigned even when null, which hides the sign-in panel after the account has
            // recovered.
            _oauthStatus = status;
            // Goes through InvokeAsync because this method is also started from event handlers
            // that may run outside the renderer's context.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Navigiert zu den Einstellungen (IMAP-Reiter) zur manuellen Anmeldung.
        /// </summary>
        private void GoToImapSettings()
        {
            // Opens the settings page with the IMAP step selected through the query string.
            NavigationManager.NavigateTo("/healthy/settings?step=imap");
        }

        /// <summary>
        /// Öffnet den Geräte-Code-Dialog zur erneuten Anmeldung.
        /// </summary>
        private void StartDashboardOAuth()
        {
            // Only opens the dialog. The sign-in itself and the callback to OAuthReauthDone are
            // handled by the dialog component.
            _showOAuthDialog = true;
        }

        /// <summary>
        /// Wird vom Geräte-Code-Dialog nach erfolgreicher Anmeldung aufgerufen: Konto für IMAP und SMTP speichern.
        /// </summary>
        private async Task OAuthReauthDone(OAuthDeviceCodeStatus status)
        {
            // Anything other than a success that carries an account id is ignored: the panel stays
            // and nothing is saved.
            if (status.State == OAuthDeviceCodeState.Succeeded && !string.IsNullOrEmpty(status.HomeAccountId))
            {
                // Konto für IMAP und SMTP (falls OAuth) speichern, damit die Benutzerin nicht in die Einstellungen muss.
                ImapSettings? imap = AppState.Settings?.ImapSettingsList?.FirstOrDefault(s => s.SettingsType == ProgramModule.Healthy);
                SmtpSettings? smtp = AppState.Settings?.SmtpSettingsList?.FirstOrDefault(s => s.SettingsType == ProgramModule.Healthy);
                // Settings are saved only if an IMAP or SMTP entry actually had a different
                // account id, so signing in again with the same account saves nothing.
                bool changed = false;
                // Each entry changes only if it uses OAuth. The SMTP entry is updated whenever it
                // uses OAuth, whether or not it shares the IMAP login.
                if (imap is not null && imap.AuthMode == MailAuthMode.OAuth2Microsoft && imap.OAuthHomeAccountId != status.HomeAccountId)
                {
                    imap.OAuthHomeAccountId = status.HomeAccountId;
                    imap.OAuthAccountName = status.AccountName;
                    changed = true;
                }
                if (smtp is not null && smtp.AuthMode == MailAuthMode.OAuth2Microsoft && smtp.OAuthHomeAccountId != status.HomeAccountId)
                {
                    smtp.OAuthHomeAccountId = status.HomeAccountId;
                    smtp.OAuthAccountName = status.AccountName;
                    changed = true;
                }
                // Saves the in-memory AppState.Settings that was just changed.
                if (changed && AppState.Settings is not null)
                {
                    // Result.Conflict signals that the settings were changed in parallel, which is
                    // handled by reloading below.
                    SettingsSaveResult result = await Proxy.SaveSettingsAsync(AppState.Settings, AppState, false);
                    // On a conflict, the latest settings are loaded from the server and the new
                    // account is written into every matching Healthy OAuth entry. Unlike above,
                    // this applies to all matching entries, not just the first ones.
                    if (result.Conflict)
                    {
                        // Parallele Änderung in den Einstellungen: Die OAuth-Anpassung erneut, auf den neuesten Stand, einspielen.
                        Settings? latest = await ObbeVia.Shared.Services.SettingsClientHelper.LoadFromServerAsync(Proxy, AppState);
                        if (latest is not null)
                        {
                            foreach (ImapSettings i in latest.ImapSettingsList.Where(s => s.SettingsType == ProgramModule.Healthy && s.AuthMode == MailAuthMode.OAuth2Microsoft))
                            {
                                i.OAuthHomeAccountId = status.HomeAccountId;
                                i.OAuthAccountName = status.AccountName;
                            }
                            foreach (SmtpSettings s in latest.SmtpSettingsList.Where(s => s.SettingsType == ProgramModule.Healthy && s.AuthMode == MailAuthMode.OAuth2Microsoft))
                            {
                                s.OAuthHomeAccountId = status.HomeAccountId;
                                s.OAuthAccountName = status.AccountName;
                            }
                            // There is only one retry. If this second save fails as well, the
                            // warning below is shown.
                            result = await Proxy.SaveSettingsAsync(latest, AppState, false);
                            // AppState takes the reloaded settings only after they were saved
                            // successfully.
                            if (result.Success)
                                AppState.Settings = latest;
                        }
                    }
                    // Covers both a failed first save and a failed retry. The sign-in itself has
                    // worked, so the success toast below is still shown.
                    if (!result.Success)
                        ToastService.ShowToast(new ToastOption() { Title = "Kontoanmeldung nicht gespeichert", Content = "Die Anmeldung war erfolgreich, das Mailkonto konnte aber nicht in den Einstellungen gespeichert werden. Bitte speichern Sie die Einstellungen erneut.", Type = ToastType.Warning });
                }
                // Hides the panel at once without asking the proxy for the status again.
                _oauthStatus = null; // Hinweis ausblenden
                ToastService.ShowToast(new ToastOption() { Title = "Anmeldung erfolgreich", Content = $"Das Mailkonto {status.AccountName} ist wieder angemeldet.", Type = ToastType.Success });
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Ermittelt die zu zeigenden Daten zum (Imp-)Rata-Import
        /// </summary>
        private async Task LoadDashboardDataAsync()
        {
            // Replaces the whole dashboard object. The send and print guards read its current
            // counts.
            _dashboardData = await Proxy.GetHealthyDashboardDataAsync();
            // Calls StateHasChanged directly. This method is also started from an event handler,
            // where the call is wrapped in InvokeAsync.
            StateHasChanged();
        }
        /// <summary>
        /// Lädt die Lizenzen und prüft sie.
        /// </summary>
        private async Task LoadLicensesAsync(bool forceRefresh = false)
        {
            // The result is stored in the shared AppState. The first load passes false, while
            // ActivateDemo passes true.
            AppState.Licenses = await Proxy.GetLicensesAsync(forceRefresh);
            // Derives the three license fields from AppState and re-renders.
            CheckLicenses();
        }

        /// <summary>
        /// Holt die Updatedaten.
        /// </summary>
        private async Task LoadUpdateDataAsync()
        {
            // Always passes false here.
            _updateData = await Proxy.GetUpdateDataAsync(false);
            // Recomputes the update flag from the fresh data before re-rendering.
            CheckForUpdates();
            StateHasChanged();
        }

        /// <summary>
        /// Prüft, ob alte Untersuchungen bereinigt werden können und holt die Anzahl ab.
        /// Wird nach dem Start (bzw. nach Löschen der alten Untersuchungen) im Hintergrund ausgeführt.
        /// </summary>
        private async Task CheckPurgeExamsAsync()
        {
            // Called with true, the result is stored as the number of exams that can be purged.
            // PurgeExams calls the same method with false and reports the result as the number
            // deleted.
            _purgeExamsCount = await Proxy.PurgeExamsAsync(true);
            // Wrapped in InvokeAsync because this method is started without awaiting it.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Löscht alte Untersuchungen wenn möglich.
        /// </summary>
        private async void PurgeExams()
        {
            // Guards against a second click arriving before the first request ends.
            if (_isPurgingExams)
                return;
            try
            {
                _isPurgingExams = true;
                // Re-renders at once so the button shows as disabled during the request.
                _ = InvokeAsync(StateHasChanged);
                // Deletes the old exams and returns how many were removed.
                int purged = await Proxy.PurgeExamsAsync(false);
                // Setting the static count to zero hides the purge panel on this and later visits.
                _purgeExamsCount = 0;
                ToastService.ShowToast(new ToastOption()
                {
                    Title = "Alte Untersuchungen gelöscht",
                    Content = $"{purged} Untersuchungen wurden gelöscht.",
                    Type = ToastType.Success
                });
                // Reloads the counts, which can change after exams are deleted. This call is not
                // awaited.
                LoadDashboardDataAsync();
            }
            catch (Exception ex)
            {
                // On failure the count keeps its old value, so the panel and button stay and the
                // user can try again.
                ToastService.ShowToast(new ToastOption() { Title = "Fehler beim Löschen alter Untersuchungen", Content = ex.Message, Type = ToastType.Error });
            }
            finally
            {
                // Cleared on both success and failure, which re-enables the button.
                _isPurgingExams = false;
                _ = InvokeAsync(StateHasChanged);
            }
        }

        #endregion

        /// <summary>
        /// Derives the three license fields that decide which license panels are shown.
        /// </summary>
        private void CheckLicenses()
        {
            // A valid license hides the "no license" panels. The days-left notices depend only on
            // _healthyNotificationsDaysLeft.
            _healthyNotificationsLicenseValid = AppState.HasValidLicense("healthyNotifications");
            // True if any entry for the module is a demo, regardless of whether it is still valid.
            // A null license list counts as false.
            _healthyNotificationsDemoLicense = AppState.Licenses is not null && AppState.Licenses.Any(l => l.Module == "healthyNotifications" && l.Demoversion == true);
            // The days value drives the expiry notices: 1 to 7 show a countdown and 0 shows the
            // "today" notice.
            _healthyNotificationsDaysLeft = AppState.GetDaysLeft("healthyNotifications");
            StateHasChanged();
        }

        /// <summary>
        /// Prüft, ob ein Update verfügbar ist.
        /// </summary>
        private void CheckForUpdates()
        {
            // Reset first, so that missing or unparsable data never leaves an old hint visible.
            _hasUpdates = false;
            // Only the "Client" entry of the version map is compared.
            if (_updateData != null && _updateData.Versions != null && _updateData.Versions.TryGetValue("Client", out var latestVersionString))
            {
                var currentVersionString = AppState.ClientVersion?.ToString() ?? "0.0.0.0";
                // If either string cannot be parsed as a Version, no update hint is shown.
                if (Version.TryParse(latestVersionString, out var latestVersion) && Version.TryParse(currentVersionString, out var currentVersion))
                {
                    // Version compares its parts as numbers. For example, 2.10.0 is greater than
                    // 2.9.5, which a plain string comparison would order the other way.
                    _hasUpdates = latestVersion > currentVersion;
                }
            }
        }

        /// <summary>
        /// Aktualisiert die Anzahl der unzustellbaren Mails und der Antwortmails sowie den Text zur letzten Prüfung.
        /// </summary>
        private void setImapCounts()
        {
            // While a check runs, both counts show "..." instead of the values from the previous
            // check.
            _imapUndeliverableCount = AppState.BackgroundStates.Imap.IsRunning ? "..." : AppState.BackgroundStates.Imap.LastRejectedMailCount.ToString();
            _imapResponseCount = AppState.BackgroundStates.Imap.IsRunning ? "..." : AppState.BackgroundStates.Imap.UnreadMessageCount.ToString();
            // Refreshed on every call, including timer ticks, so the last-check text keeps up with
            // passing time.
            _imapLastCheckText = AppState.BackgroundStates.Imap.DescribeLastCheck();
            // Called directly during initialization; from the event handler and the timer it runs
            // inside InvokeAsync.
            StateHasChanged();
        }

        #region Button click actions
        /// <summary>
        /// Verschickt die Mails.
        /// </summary>
        private async void SendMails()
        {
            // Stops when there are no email notifications and test mode is off, or when there are
            // no notifications at all. Example: EmailCount 0, test mode on and TotalCount 5 goes
            // ahead; TotalCount 0 always stops.
            if ((_dashboardData.CurrentExams.EmailCount == 0 && !((AppState.Settings.MailingSettingsList.FirstOrDefault(m => m.SettingsType == ProgramModule.Healthy)?.TestMode) ?? false)) || _dashboardData.CurrentExams.TotalCount == 0)
            {
                ToastService.ShowToast(new ToastOption() { Title = "Keine E-Mails zu versenden", Content = "Es sind keine Benachrichtigungen zum Versand per E-Mail vorhanden.", Type = ToastType.Info });
                return;
            }
            try
            {
                // The flag is set before the request, so the send button is disabled while the
                // request runs.
                AppState.BackgroundStates.Mailing.IsRunning = true;
                StateHasChanged();
                // Starts sending. The toast that follows says the mails go out in the background.
                await Proxy.SendMails();
                // The flag is not cleared after a successful start. Only the two error branches
                // below reset it.
                ToastService.ShowToast(new ToastOption() { Title = "Versand gestartet", Content = "Die E-Mails werden im Hintergrund verschickt. Den Fortschritt sehen Sie unten in der Seitenleiste.", Type = ToastType.Info });
            }
            catch (InvalidOperationException ex)
            {
                // A failure to start resets the flag so the send button is usable again.
                ToastService.ShowToast(new ToastOption() { Title = "Fehler beim Senden der E-Mails", Content = ex.Message, Type = ToastType.Error });
                AppState.BackgroundStates.Mailing.IsRunning = false;
                _ = InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                ToastService.ShowToast(new ToastOption() { Title = "Unerwarteter Fehler beim Senden der E-Mails", Content = ex.Message, Type = ToastType.Error });
                AppState.BackgroundStates.Mailing.IsRunning = false;
                _ = InvokeAsync(StateHasChanged);
            }
            // Daten erst nach dem Start aktualisieren, damit die Anzeige nicht blockiert:
            LoadDashboardDataAsync();
        }

        /// <summary>
        /// Druckt die Briefe für unauffällige Ergebnisse aus.
        /// </summary>
        private async void PrintDocs()
        {
            // Only the print count is checked here, without any test-mode exception.
            if (_dashboardData.CurrentExams.PrintCount == 0)
            {
                ToastService.ShowToast(new ToastOption() { Title = "Keine Briefe zu drucken", Content = "Es sind keine Benachrichtigungen zum Druck vorhanden.", Type = ToastType.Info });
                return;
            }
            try
            {
                // Senden starten:
                AppState.BackgroundStates.Printing.IsRunning = true;
                // The "started" toast is shown before the request. It is hidden again once the
                // request ends, so that it does not stand next to the result toast.
                ToastService.ShowToast(new ToastOption() { Title = "Druck wurde gestartet!", Content = "Den Fortschritt sehen Sie links unten unter \"Hilfe\"", Type = ToastType.Success });
                _ = InvokeAsync(StateHasChanged);
                // Awaited here, so the result toast and the reset of the flag follow only after
                // the print documents have been created.
                await Proxy.CreatePrintDocumentsAsync();
                ToastService.HideToasts(); // Vorhandene Benachrichtigungen ausblenden, da der Backgroundprozess auf beendet gesetzt ist. Die nächste Zeile würde ansonsten doppelte Nachricht zeigen
                ToastService.ShowToast(new ToastOption() { Title = "Druck-Dokumente wurden erfolgreich erstellt!", Type = ToastType.Success }); 
                // Clearing the flag re-enables the print button.
                AppState.BackgroundStates.Printing.IsRunning = false;
                _ = InvokeAsync(StateHasChanged);
            }
            catch (InvalidOperationException ex)
            {
                // Every error path hides the "started" toast before showing the error, and resets
                // the flag.
                ToastService.HideToasts();
                ToastService.ShowToast(new ToastOption() { Title = "Fehler beim Erstellen der Druck-Dokumente", Content = ex.Message, Type = ToastType.Error });
                AppState.BackgroundStates.Printing.IsRunning = false;
                _ = InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                ToastService.HideToasts();
                ToastService.ShowToast(new ToastOption() { Title = "Unerwarteter Fehler beim Erstellen der Druck-Dokumente", Content = ex.Message, Type = ToastType.Error });
                AppState.BackgroundStates.Printing.IsRunning = false;
                _ = InvokeAsync(StateHasChanged);
            }
            // Daten erst nach dem Start aktualisieren, damit die Anzeige nicht blockiert:
            LoadDashboardDataAsync();
        }

        /// <summary>
        /// Öffnet die Mailbox-Seite.
        /// </summary>
        private void OpenMailbox()
        {
            // Simple navigation to the mailbox page.
            NavigationManager.NavigateTo("/healthy/mailbox");
        }

        /// <summary>
        /// Prüft die unzustellbaren Mails.
        /// </summary>
        private async void CheckReturnedMails()
        {
            // Sets the shared IMAP flag and starts the check. On success the flag is not cleared
            // here.
            try
            {
                // Setting the flag at once disables the button, and setImapCounts will show "..."
                // on its next call.
                AppState.BackgroundStates.Imap.IsRunning = true;
                StateHasChanged();
                // Awaits the start of the check. The IMAP counts update later through the
                // StateChanged handler.
                await Proxy.CheckReturnedMailsAsync();
            }
            catch (Exception ex)
            {
                // On failure the flag is reset and the page re-rendered, so the button works
                // again.
                ToastService.ShowToast(new ToastOption() { Title = "Fehler beim Abrufen der Rückläufer", Content = ex.Message, Type = ToastType.Error });
                AppState.BackgroundStates.Imap.IsRunning = false;
                InvokeAsync(StateHasChanged);
            }
        }
        #endregion Button click actions

        /// <summary>
        /// Initialisiert den Tooltip für den Ausgabe-Ordner. Falls es sich um einen Netzwerkordner (UNC) handelt,
        /// wird der tatsächliche Pfad (z.B. Z:\...) im Hintergrund nachgetragen, um den Dashboard-Aufruf nicht zu verzögern.
        /// </summary>
        private void InitOutputFolderTooltip()
        {
            // Fails with an exception if Settings is null, because there is no ?. before
            // DocumentSettingsList.
            string folder = AppState.Settings.DocumentSettingsList.FirstOrDefault(d => d.SettingsType == ProgramModule.Healthy)?.OutputFolder ?? "";
            _outputFolderTooltip = folder;
            // An empty or whitespace-only path skips the drive lookup, and the tooltip stays as it
            // is.
            if (string.IsNullOrWhiteSpace(folder)) return;

            // The lookup runs on a thread-pool thread so it does not hold up rendering. The plain
            // path is shown until it finishes.
            _ = Task.Run(() =>
            {
                // Returns a mapped drive path when the folder is a network share, and empty
                // otherwise.
                string mapped = FolderDialogService.GetMappedDriveIfUnc(folder);
                // Only a non-empty result that differs from the current tooltip is applied.
                if (!string.IsNullOrEmpty(mapped) && mapped != _outputFolderTooltip)
                {
                    // Written from the background thread, then re-rendered through InvokeAsync on
                    // the renderer's context.
                    _outputFolderTooltip = mapped;
                    InvokeAsync(StateHasChanged);
                }
            });
        }

        /// <summary>
        /// Reads the folder from settings at click time rather than using the tooltip, then checks
        /// whether it is available before opening it.
        /// </summary>
        private void OpenOutputFolder(MouseEventArgs args)
        {
            // Takes the same Healthy document setting that InitOutputFolderTooltip reads.
            string folder = AppState.Settings.DocumentSettingsList.FirstOrDefault(d => d.SettingsType == ProgramModule.Healthy)?.OutputFolder ?? "";
            if (string.IsNullOrWhiteSpace(folder))
            {
                ToastService.ShowToast(new ToastOption() { Title = "Kein Ausgabeordner", Content = "Es ist kein Ausgabeordner konfiguriert.", Type = ToastType.Warning });
                return;
            }
            // Verfügbarkeit des Ordners prüfen, dann öffnen:
            FolderOpenResult prep = FolderDialogService.PrepareOpenFolder(folder, 1500);
            // If the folder is not available, a warning is shown and the folder is not opened.
            if (!prep.IsAvailable)
            {
                // Names the folder by DisplayPath, which the prepare step returns alongside the
                // path to open.
                ToastService.ShowToast(new ToastOption() { Title = "Ausgabeordner nicht verfügbar", Content = "Der Ordner \"" + prep.DisplayPath + "\" ist derzeit nicht verfügbar.", Type = ToastType.Warning });
                return;
            }
            // Opens the path returned by the prepare step, which can differ from the configured
            // folder.
            FolderDialogService.OpenFolderWinExplorer(prep.PathToOpen);
        }

        /// <summary>
        /// Creates a demo license for the module and then reloads the licenses, so the license
        /// panels change without leaving the page.
        /// </summary>
        private async void ActivateDemo(MouseEventArgs args)
        {
            // The module key matches the one CheckLicenses looks for.
            ApiResult result = await Proxy.CreateDemoLicenseAsync("healthyNotifications");
            // ApiResult.Success decides between the success toast with a reload and a warning
            // toast.
            if (result.Success)
            {
                ToastService.ShowToast(new ToastOption() { Title = "Demo-Lizenz aktiviert", Content = "Die Demo-Lizenz für die Benachrichtigungen per E-Mail wurde erfolgreich aktiviert. Sie ist 30 Tage gültig.", Type = ToastType.Success });
                // Passes true, unlike the first load, and awaits the reload so the new license
                // shows up in the panels.
                await LoadLicensesAsync(true); // Lizenzen und DaysLeft neu laden
            }
            else
                ToastService.ShowToast(new ToastOption() { Title = "Fehler bei der Aktivierung der Demo-Lizenz", Content = result.Message ?? "Beim Aktivieren der Demo-Lizenz ist ein unbekannter Fehler aufgetreten.", Type = ToastType.Warning });
        }

        #region Helpers
        /// <summary>
        /// Prozentanteil für die Dashboard-Statistik; vermeidet Division durch Null.
        /// </summary>
        private static string Pct(int? part, int? total)
        {
            // A null or non-positive total gives the fixed text "0,0" instead of dividing. A null
            // part counts as 0.
            if (total is null || total <= 0) return "0,0";
            // Example: part 7 and total 8 give 100.0 * 7 / 8 = 87.5, formatted with one decimal as
            // "87.5" in the current culture's format.
            return (100.0 * (part ?? 0) / total.Value).ToString("F1");
        }
        #endregion Helpers

        /// <summary>
        /// Event Handler zum Aufräumen der Ressourcen (beim Seitenwechsel).
        /// </summary>
        public void Dispose()
        {
            // Events deregistrieren, um Speicherlecks zu verhindern
            if (_settingsChangedHandler != null)
                AppState.SettingsChanged -= _settingsChangedHandler;
            // Each handler is removed only if it was assigned, which is the case once
            // OnInitializedAsync has run.
            if (_imapStateChangedHandler != null)
                AppState.BackgroundStates.Imap.StateChanged -= _imapStateChangedHandler;
            // Without this, AppState would keep references to this disposed page and go on calling
            // it after navigation.
            if (_taskCompletedHandler != null)
                AppState.BackgroundStates.TaskCompleted -= _taskCompletedHandler;

            // Timer aufräumen
            _lastCheckTextTimer?.Dispose();
            // Set to null after disposing, so a second Dispose call finds nothing left to release.
            _lastCheckTextTimer = null;
        }
    }
}
