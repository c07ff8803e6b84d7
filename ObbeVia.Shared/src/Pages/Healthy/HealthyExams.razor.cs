/*
 * Renders the page that lists imported screening exams in a Syncfusion grid. The whole UI is built
 * in code, and the configured screening system decides whether the MammaSoftExam grid or the
 * QuadeNoExam grid appears. Both grids come from one shared builder and load through nested data
 * adaptors. Each adaptor fetches the exams for the date range held in static fields, then
 * searches, sorts, filters, counts and pages them in memory. The period menu, the custom range
 * dialog and the empty-record link change that range and refresh the grid, while the context menu
 * and inline editing change an exam's send state and save it through the proxy. When an edited
 * address changes, the page asks through a dialog whether to resend, and awaits the answer on a
 * TaskCompletionSource. It also saves and restores the column layout, and shows a hint when
 * Ctrl+A, reported by a JS module, selected only the current page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.Interfaces;
using ObbeVia.Proxy.Extentions;
using ObbeVia.Shared.Pages.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SplitButtons;
using Action = Syncfusion.Blazor.Grids.Action;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

namespace ObbeVia.Shared.Pages.Healthy
{
    /// <summary>
    /// The page implements IAsyncDisposable so that DisposeAsync can answer a pending resend
    /// question, unregister the JS select-all hook and release the module and the .NET reference
    /// created on first render.
    /// </summary>
    [Route("/healthy/exams")]
    public class HealthyExams : ComponentBase, IAsyncDisposable
    {
        [Inject] private ToastService ToastService { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// The page uses Proxy for saving send-state changes and loading the import list. The grid
        /// adaptors do not use this property; they get their own proxy through their constructors.
        /// </summary>
        [Inject] private IObbeViaProxy Proxy { get; set; }
        [Inject] private IAppState AppState { get; set; }

        private bool _isLoading = true;
        /// <summary>
        /// This text is shown only until the first DataBound. After that, DataBoundHandler replaces
        /// it with a message chosen from the failure flag, the search text and the loaded range.
        /// </summary>
        private string _emptyRecordString = "Bitte warten... Daten werden geladen...";
        /// <summary>
        /// These two fields hold the range passed to GetExamsAsync, and a null bound leaves that
        /// end open, so null on both sides loads every exam. Because they are static, the nested
        /// adaptor classes read them without a page instance, and every instance of this page in
        /// the process sees the same values.
        /// </summary>
        private static DateOnly? _loadedStartDate;
        private static DateOnly? _loadedEndDate;
        /// <summary>
        /// Each adaptor read sets this static flag to true or false. DataBoundHandler reads it to
        /// show the load-failure message instead of an empty-result message.
        /// </summary>
        private static bool _loadFailed;
        /// <summary>
        /// When true, BuildEmptyRecord adds a link that switches to the "alle" period.
        /// DataBoundHandler sets it to true only when a search text and a date range are both
        /// active.
        /// </summary>
        private bool _showSwitchToAllLink;
        /// <summary>
        /// OnQuickSearch stores the last quick-search text here, and DataBoundHandler reads it to
        /// word the empty-record message. Null is stored as empty.
        /// </summary>
        private string _currentSearchText = string.Empty;
        private SfGrid<MammaSoftExam> _msGrid;
        private SfGrid<QuadeNoExam> _maGrid;
        private SfDialog _periodDialog;
        private SfDateRangePicker<DateOnly?> _dateRangePicker;
        /// <summary>
        /// OnAfterRenderAsync imports this module and creates the reference on the first render.
        /// Until then both are null, so DisposeAsync checks them before use.
        /// </summary>
        private IJSObjectReference _selectAllModule;
        private DotNetObjectReference<HealthyExams> _selectAllRef;
        private bool _showSelectAllInfoDialog;
        /// <summary>
        /// This is the number of rows left after search and filtering but before paging, written by
        /// the most recent ReadAsync of either adaptor. OnSelectAllShortcut compares it with the
        /// rows on the visible page.
        /// </summary>
        private static int _totalRecordCount;
        private const string SelectAllModulePath = "./_content/ObbeVia.Shared/js/grid-select-all.js";
        /// <summary>
        /// This is the radio value for "do not resend". OnResendDialogConfirm maps it, like any
        /// value other than "Mailing" and "Printing", to null, which the caller treats as a cancel.
        /// </summary>
        private const string ResendChoiceNone = "None";
        /// <summary>
        /// This holds the address captured when a row enters edit mode. OfferResendAfterSave reads
        /// and clears it, so each save is compared against at most one snapshot.
        /// </summary>
        private ExamAddressSnapshot? _editSnapshot;
        private bool _showResendDialog;
        /// <summary>
        /// When both offer flags are true, the resend dialog shows three radio buttons and an
        /// OK/Abbrechen pair. Otherwise it asks a yes/no question, and J and N also answer it.
        /// </summary>
        private bool _resendOfferMail;
        private bool _resendOfferPrint;
        private string _resendPrompt = string.Empty;
        private string _resendHint = string.Empty;
        /// <summary>
        /// AskForResendAsync overwrites these button captions for every question: "OK"/"Abbrechen"
        /// for the radio variant and "Ja"/"Nein" for the yes/no variants.
        /// </summary>
        private string _resendConfirmText = "Ja";
        private string _resendCancelText = "Nein";
        private string _resendChoice = ResendChoiceNone;
        /// <summary>
        /// This field holds the pending answer of the resend dialog, and it is null while no
        /// question is open. Only CloseResendDialog and DisposeAsync complete it.
        /// </summary>
        private TaskCompletionSource<SendStates?> _resendResult;
        private SfButton _resendConfirmButton;
        private SfButton _resendCancelButton;
        /// <summary>
        /// The lookup is keyed by CsvImportID. It starts empty, so Import labels fall back to
        /// "Import {id}" until LoadCsvImportsAsync has filled it.
        /// </summary>
        private Dictionary<int, CsvImportExamsInfo> _csvImportsLookup = new();
        /// <summary>
        /// The first DataBound captures the column layout as declared, before it applies any saved
        /// state, and ResetColumnsAsync reapplies that capture. While this is still null, a reset
        /// only clears the stored state.
        /// </summary>
        private Dictionary<string, Services.GridColumnState> _defaultColumns;
        /// <summary>
        /// This flag keeps the capture and restore in DataBoundHandler to the first bind. Later
        /// binds, from paging, refreshing or searching, leave the user's columns alone.
        /// </summary>
        private bool _columnStateRestored;

        /// <summary>
        /// OnInitializedAsync computes these values once. The custom range dialog uses them as
        /// presets, so they do not move forward while the page stays open.
        /// </summary>
        private DateTime LastMonth { get; set; }
        private DateTime WeekStart { get; set; }
        private DateTime WeekEnd { get; set; }
        private DateTime MonthStart { get; set; }
        private DateTime MonthEnd { get; set; }
        private DateTime LastMonthStart { get; set; }
        private DateTime LastMonthEnd { get; set; }

        /// <summary>
        /// ArchiveDate is now minus ArchiveDays. The "current" period starts one day after it, and
        /// the "archived" period ends at it.
        /// </summary>
        private DateTime ArchiveDate { get; set; }

        /// <summary>
        /// RetentionDate is now minus RetentionDays, and the "delete" period ends at it.
        /// </summary>
        private DateTime RetentionDate { get; set; }

        private DateTime NullDateStart { get; set; } = new DateTime(1900, 1, 1);
        private DateTime NullDateEnd { get; set; } = new DateTime(2099, 12, 31);
        /// <summary>
        /// Days is the day of the week as an integer, with Sunday as 0. It is used to step back to
        /// the start of the week.
        /// </summary>
        private int Days { get; set; }
        /// <summary>
        /// The date range picker binds to these two fields in both directions. They become the
        /// loaded range only when OnPeriodDialogOk accepts them, and Cancel copies the loaded range
        /// back into them.
        /// </summary>
        private DateOnly? _selectedStartDate;
        private DateOnly? _selectedEndDate;
        /// <summary>
        /// This is the caption of the period dropdown button. The toolbar template reads it at
        /// render time, so the next render shows any new caption set by a menu choice, the dialog
        /// OK or SwitchToAllPeriod.
        /// </summary>
        private string activePeriod = "aktuelle";
        private string activePeriodIcon = "fa-sharp-duotone fa-light fa-calendar-check";
        /// <summary>
        /// OnInitializedAsync sets this to a label that includes the day count. It is used both as
        /// the first caption and as the text of the "current" menu item.
        /// </summary>
        private string currentPeriodText = "aktuelle";

        public Type _gridType = typeof(BaseExam);

        public List<object> ToolbarItems;

        private List<object> contextMenu = new List<object>();

        private readonly ItemModel _toolbarPeriodLabel = new ItemModel
        {
            Text = "Zeitraum:",
            Id = "periodLabel",
            Disabled = true,
            CssClass = "toolbar-label",
        };

        /// <summary>
        /// The status column and the send log detail index this array by the integer value of
        /// SendStates. Entry order must therefore follow the enum values 0 to 7, and each entry is
        /// appended to the "fa-sharp-duotone fa-light" prefix.
        /// </summary>
        public string[] SendStateIcons =
        [
            "fa-ban",
            "fa-envelope red",
            "fa-envelope red",
            "fa-print red",
            "fa-envelope-circle-check green",
            "fa-print green",
            "fa-envelope grey",
            "fa-print grey",
        ];

        #region layout

        /// <summary>
        /// The page is built by hand with fixed sequence numbers at each call site. The renderer
        /// matches frames between renders by these numbers, so each call site's number must stay
        /// the same from render to render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "exams");
            builder.AddMarkupContent(2, "<h3>Importierte Untersuchungen</h3>");

            // Only "MammaSoft" selects the MammaSoft grid. Every other setting, including null
            // AppState, renders the QuadeNo grid.
            if (AppState?.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
            {
                // The two branches use different region sequence numbers, 3 and 4. Because of
                // this, the renderer treats the two grids as separate subtrees and never tries to
                // diff one grid type into the other.
                builder.OpenRegion(3);
                BuildGrid<MammaSoftExam>(builder, "healthy-ms-grid", typeof(MsCustomAdaptor),
                    OnMsContextMenuOpen, OnMsContextMenuClick, OnMsActionBegin, OnMsActionComplete,
                    BuildMsColumns, grid => _msGrid = grid);
                builder.CloseRegion();
            }
            else
            {
                builder.OpenRegion(4);
                BuildGrid<QuadeNoExam>(builder, "healthy-ma-grid", typeof(MaCustomAdaptor),
                    OnMaContextMenuOpen, OnMaContextMenuClick, OnMaActionBegin, OnMaActionComplete,
                    BuildMaColumns, grid => _maGrid = grid);
                builder.CloseRegion();
            }

            // Dialog zur Auswahl eines benutzerdefinierten Zeitraums
            builder.OpenComponent<SfDialog>(5);
            // The period dialog's Visible parameter is always false. The dialog is shown and
            // hidden only through ShowAsync and HideAsync on the reference captured below, so no
            // field tracks its visibility.
            builder.AddComponentParameter(6, "Header", "Zeitraum auswählen");
            builder.AddComponentParameter(7, "Width", "400px");
            builder.AddComponentParameter(8, "IsModal", true);
            builder.AddComponentParameter(9, "ShowCloseIcon", true);
            builder.AddComponentParameter(10, "Visible", false);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildPeriodDialog);
            builder.AddComponentReferenceCapture(12, reference => _periodDialog = (SfDialog)reference);
            builder.CloseComponent();

            // Hinweis, dass per Strg+A nur die aktuelle Seite markiert wurde
            builder.OpenComponent<SfDialog>(13);
            builder.AddComponentParameter(14, "Width", "480px");
            builder.AddComponentParameter(15, "IsModal", true);
            builder.AddComponentParameter(16, "ShowCloseIcon", false);
            // The dialog's visibility follows _showSelectAllInfoDialog. VisibleChanged writes back
            // when the dialog closes itself, which keeps the field and the dialog in step across
            // re-renders.
            builder.AddComponentParameter(17, "Visible", _showSelectAllInfoDialog);
            builder.AddComponentParameter(18, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => _showSelectAllInfoDialog = visible));
            builder.AddAttribute(19, "ChildContent", (RenderFragment)BuildSelectAllInfoDialog);
            builder.CloseComponent();

            // Rückfrage nach einer geänderten Anschrift
            builder.OpenComponent<SfDialog>(20);
            builder.AddComponentParameter(21, "Width", "520px");
            builder.AddComponentParameter(22, "IsModal", true);
            builder.AddComponentParameter(23, "ShowCloseIcon", false);
            // The resend dialog is bound the same way to _showResendDialog. Its Closed event,
            // wired in BuildResendDialog, completes any pending answer with null.
            builder.AddComponentParameter(24, "Visible", _showResendDialog);
            builder.AddComponentParameter(25, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => _showResendDialog = visible));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)BuildResendDialog);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Grid für die Untersuchungen eines Screening-Systems samt Datenanbindung, Ereignissen und Vorlagen
        /// </summary>
        private void BuildGrid<TExam>(
            RenderTreeBuilder builder,
            string gridId,
            Type adaptorType,
            System.Action<ContextMenuOpenEventArgs<TExam>> onContextMenuOpen,
            Func<ContextMenuClickEventArgs<TExam>, Task> onContextMenuClick,
            System.Action<ActionEventArgs<TExam>> onActionBegin,
            Func<ActionEventArgs<TExam>, Task> onActionComplete,
            RenderFragment columns,
            System.Action<SfGrid<TExam>> captureGrid)
            where TExam : BaseExam
        {
            // A single builder serves both exam types, and the per-type handlers come in as
            // parameters. ToolbarItems and contextMenu are read from fields at render time, so
            // they must be set before the first render that shows the grid.
            builder.OpenComponent<SfGrid<TExam>>(0);
            builder.AddComponentParameter(1, "ID", gridId);
            builder.AddComponentParameter(2, "Height", "100%");
            builder.AddComponentParameter(3, "ShowColumnChooser", true);
            builder.AddComponentParameter(4, "Toolbar", ToolbarItems);
            builder.AddComponentParameter(5, "AllowFiltering", true);
            builder.AddComponentParameter(6, "AllowPaging", true);
            builder.AddComponentParameter(7, "AllowResizing", true);
            builder.AddComponentParameter(8, "AllowSorting", true);
            builder.AddComponentParameter(9, "EnableVirtualization", false);
            builder.AddComponentParameter(10, "ClipMode", Syncfusion.Blazor.Grids.ClipMode.EllipsisWithTooltip);
            builder.AddComponentParameter(11, "ContextMenuItems", contextMenu);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                // The adaptor is passed as a type together with the CustomAdaptor mode. Every
                // paging, sorting, filtering or search request then reaches ReadAsync, and inline
                // saves reach UpdateAsync.
                gridBuilder.OpenComponent<SfDataManager>(0);
                gridBuilder.AddComponentParameter(1, "AdaptorInstance", adaptorType);
                gridBuilder.AddComponentParameter(2, "Adaptor", Adaptors.CustomAdaptor);
                gridBuilder.CloseComponent();

                // Resizing and column state changes save the layout. The first DataBound restores
                // the saved layout, and every DataBound updates the empty-record text.
                gridBuilder.OpenComponent<GridEvents<TExam>>(3);
                gridBuilder.AddComponentParameter(4, "ContextMenuOpen", EventCallback.Factory.Create<ContextMenuOpenEventArgs<TExam>>(this, onContextMenuOpen));
                gridBuilder.AddComponentParameter(5, "ContextMenuItemClicked", EventCallback.Factory.Create<ContextMenuClickEventArgs<TExam>>(this, onContextMenuClick));
                gridBuilder.AddComponentParameter(6, "OnToolbarClick", EventCallback.Factory.Create<Syncfusion.Blazor.Navigations.ClickEventArgs>(this, OnToolbarClick));
                gridBuilder.AddComponentParameter(7, "OnActionBegin", EventCallback.Factory.Create<ActionEventArgs<TExam>>(this, onActionBegin));
                gridBuilder.AddComponentParameter(8, "OnActionComplete", EventCallback.Factory.Create<ActionEventArgs<TExam>>(this, onActionComplete));
                gridBuilder.AddComponentParameter(9, "ResizeStopped", EventCallback.Factory.Create<ResizeArgs>(this, OnResizeStopped));
                gridBuilder.AddComponentParameter(10, "DataBound", EventCallback.Factory.Create<object>(this, DataBoundHandler));
                gridBuilder.CloseComponent();

                // Normal mode edits one row inline. A save calls the adaptor's UpdateAsync and
                // raises OnActionComplete with Action.Save, and that event starts the
                // address-change check.
                gridBuilder.OpenComponent<GridEditSettings>(11);
                gridBuilder.AddComponentParameter(12, "AllowEditing", true);
                gridBuilder.AddComponentParameter(13, "AllowDeleting", true);
                gridBuilder.AddComponentParameter(14, "AllowAdding", true);
                gridBuilder.AddComponentParameter(15, "Mode", Syncfusion.Blazor.Grids.EditMode.Normal);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridFilterSettings>(16);
                gridBuilder.AddComponentParameter(17, "Type", Syncfusion.Blazor.Grids.FilterType.Excel);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridPageSettings>(18);
                // Paging starts at 100 rows per page. Whenever the filtered total is larger than
                // the rows on the current page, Ctrl+A triggers the "only current page" hint.
                gridBuilder.AddComponentParameter(19, "PageSizes", new string[] { "25", "50", "100", "250", "All" });
                gridBuilder.AddComponentParameter(20, "PageSize", 100);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridSelectionSettings>(21);
                // With multiple row selection, each context menu action applies to every selected
                // row. When nothing is selected, it applies to the right-clicked row.
                gridBuilder.AddComponentParameter(22, "Mode", Syncfusion.Blazor.Grids.SelectionMode.Row);
                gridBuilder.AddComponentParameter(23, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridTemplates>(24);
                // The empty-record template ignores its context and shows whatever
                // _emptyRecordString and _showSwitchToAllLink hold at render time.
                gridBuilder.AddAttribute(25, "EmptyRecordTemplate", (RenderFragment<EmptyRecordTemplateContext>)(context => BuildEmptyRecord));
                // Expanding a row shows its send log. The context is cast to BaseExam, and a null
                // result falls through to the "not yet sent" text in BuildSendLogDetail.
                gridBuilder.AddAttribute(26, "DetailTemplate", (RenderFragment<object>)(context => detailBuilder => BuildSendLogDetail(detailBuilder, context as BaseExam)));
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridColumns>(27);
                gridBuilder.AddAttribute(28, "ChildContent", columns);
                gridBuilder.CloseComponent();
            }));
            // The captured grid goes into _msGrid or _maGrid. Those fields stay null until the
            // grid has rendered once, which is why several handlers check for null before using
            // them.
            builder.AddComponentReferenceCapture(13, reference => captureGrid((SfGrid<TExam>)reference));
            builder.CloseComponent();
        }

        /// <summary>
        /// Anzeige, wenn das Grid keine Datensätze enthält
        /// </summary>
        private void BuildEmptyRecord(RenderTreeBuilder builder)
        {
            // The message always appears. The link below it calls SwitchToAllPeriod, which clears
            // the loaded range and reloads the grid.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "empty-record");
            builder.OpenElement(2, "span");
            builder.AddContent(3, _emptyRecordString);
            builder.CloseElement();

            if (_showSwitchToAllLink)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "empty-record-action");
                builder.OpenElement(6, "a");
                builder.AddAttribute(7, "role", "button");
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SwitchToAllPeriod));
                builder.AddContent(9, "Alle Untersuchungen anzeigen");
                builder.CloseElement();
                builder.AddMarkupContent(10, " <span class=\"empty-record-hint\">(das Laden kann etwas länger dauern)</span>");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Detailansicht: Versandprotokoll einer Untersuchung
        /// </summary>
        private void BuildSendLogDetail(RenderTreeBuilder builder, BaseExam exam)
        {
            // A null exam and an empty log list both lead to the fallback message in the else
            // branch.
            List<SendLog> sendLogs = exam?.SendLogs;

            if (sendLogs != null && sendLogs.Count > 0)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "detail-view");
                builder.OpenElement(2, "ul");

                // Each log becomes one list item showing an icon, the send time in the current
                // culture's format and the state text. Reusing the same sequence numbers in every
                // loop pass is how Blazor expects loops to be written.
                foreach (SendLog log in sendLogs)
                {
                    builder.OpenElement(3, "li");
                    builder.OpenElement(4, "span");
                    // The icon comes from SendStateIcons by the log's state value, so that array
                    // must have an entry for every state a log can hold.
                    builder.AddAttribute(5, "class", "fa-sharp-duotone fa-light " + SendStateIcons[(int)log.SendState] + " pe-2");
                    builder.CloseElement();
                    builder.AddMarkupContent(6, " ");
                    builder.OpenElement(7, "span");
                    builder.AddAttribute(8, "class", "log-date");
                    builder.AddContent(9, log.SendDateTime.ToString());
                    builder.CloseElement();
                    builder.AddMarkupContent(10, " - ");
                    builder.OpenElement(11, "span");
                    builder.AddAttribute(12, "class", "log-status");
                    builder.AddContent(13, log.SendState.ToDisplayString(log));
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(14, "<div class=\"detail-view\">Die Benachrichtigung für diese Untersuchung wurde bisher weder gedruckt noch per E-Mail versendet.</div>");
            }
        }

        /// <summary>
        /// Status-, ID- und Import-Spalte, die beide Grids gemeinsam haben
        /// </summary>
        private void AddCommonColumns(RenderTreeBuilder builder, int sequence, bool statusWithTitle)
        {
            // A region wraps the three columns, so the caller spends only one sequence number on
            // them while the columns inside number from 0. The statusWithTitle flag is true only
            // for the MammaSoftExam grid, which adds a tooltip with the state's display text.
            builder.OpenRegion(sequence);

            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "Field", "SendState");
            builder.AddComponentParameter(2, "HeaderText", "Status");
            builder.AddComponentParameter(3, "Width", "80");
            builder.AddComponentParameter(4, "Visible", true);
            builder.AddComponentParameter(5, "AllowEditing", false);
            // The checkbox filter lists the distinct send states in the loaded data, and the
            // FilterItemTemplate below replaces their raw text.
            builder.AddComponentParameter(6, "FilterSettings", new Syncfusion.Blazor.Grids.FilterSettings { Type = Syncfusion.Blazor.Grids.FilterType.CheckBox });
            builder.AddAttribute(7, "Template", (RenderFragment<object>)(context => statusBuilder =>
            {
                BaseExam exam = context as BaseExam;
                statusBuilder.OpenElement(0, "span");

                if (statusWithTitle)
                {
                    statusBuilder.AddAttribute(1, "title", exam != null ? exam.SendState.ToDisplayString(null) : null);
                }

                statusBuilder.AddAttribute(2, "class", "fa-sharp-duotone fa-light " + SendStateIcons[(int)exam.SendState]);
                statusBuilder.CloseElement();
            }));
            builder.AddAttribute(8, "FilterItemTemplate", (RenderFragment<object>)(context => filterBuilder =>
            {
                FilterItemTemplateContext filterContext = context as FilterItemTemplateContext;
                // The filter item's value arrives as text and is parsed back into SendStates so
                // that the list shows display text. Enum.Parse accepts either the member name or
                // its numeric string.
                SendStates state = Enum.Parse<SendStates>((string)filterContext?.Value);
                filterBuilder.AddContent(0, state.ToDisplayString(null));
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(9);
            builder.AddComponentParameter(10, "Field", "ExamID");
            // ExamID is the hidden primary key. The grid uses it to identify the row being edited
            // and passes it as the key to UpdateAsync.
            builder.AddComponentParameter(11, "IsIdentity", true);
            builder.AddComponentParameter(12, "IsPrimaryKey", true);
            builder.AddComponentParameter(13, "HeaderText", "ID");
            builder.AddComponentParameter(14, "Width", "80");
            builder.AddComponentParameter(15, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
            builder.AddComponentParameter(16, "Visible", false);
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(17);
            builder.AddComponentParameter(18, "Field", "CsvImportID");
            builder.AddComponentParameter(19, "HeaderText", "Import");
            builder.AddComponentParameter(20, "Width", "230");
            builder.AddComponentParameter(21, "Visible", false);
            builder.AddComponentParameter(22, "AllowEditing", false);
            // The Import column is hidden by default. Each cell shows the import's date and file
            // name from the lookup, with the same text as a tooltip for clipped cells.
            builder.AddAttribute(23, "Template", (RenderFragment<object>)(context => importBuilder =>
            {
                string label = BuildImportLabel((context as BaseExam).CsvImportID);
                importBuilder.OpenElement(0, "span");
                importBuilder.AddAttribute(1, "title", label);
                importBuilder.AddContent(2, label);
                importBuilder.CloseElement();
            }));
            builder.AddAttribute(24, "FilterItemTemplate", (RenderFragment<object>)(context => filterBuilder =>
            {
                string value = (context as FilterItemTemplateContext)?.Value?.ToString();
                // Filter values that parse as numbers are shown as import labels. Any other value
                // is shown as its raw text.
                filterBuilder.AddContent(0, int.TryParse(value, out int csvImportId) ? BuildImportLabel(csvImportId) : value);
            }));
            builder.CloseComponent();

            builder.CloseRegion();
        }

        /// <summary>
        /// Each column sits in its own region, so every call can use the same numbers 0 to 6.
        /// Numbers 3 and 4 are simply left out for non-date columns, because sequence numbers only
        /// need to be stable and ascending within a call site.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string field, string headerText, string width, bool visible, bool isDate = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "Field", field);
            builder.AddComponentParameter(2, "HeaderText", headerText);

            if (isDate)
            {
                // The "d" format is the current culture's short date pattern. The DateOnly column
                // type makes sorting and filtering treat the values as dates rather than text.
                builder.AddComponentParameter(3, "Format", "d");
                builder.AddComponentParameter(4, "Type", Syncfusion.Blazor.Grids.ColumnType.DateOnly);
            }

            builder.AddComponentParameter(5, "Width", width);
            builder.AddComponentParameter(6, "Visible", visible);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Region numbers 0 to 55 must stay unique and ascending. A new column therefore needs an
        /// unused number at its position, and later numbers are shifted if needed. Columns passed
        /// visible false stay hidden until the user turns them on in the column chooser.
        /// </summary>
        private void BuildMsColumns(RenderTreeBuilder builder)
        {
            AddCommonColumns(builder, 0, true);
            AddColumn(builder, 1, "Email", "E-Mail", "180", true);
            AddColumn(builder, 2, "ScreeningID", "Screening-ID", "135", true);
            AddColumn(builder, 3, "Titel", "Titel", "85", true);
            AddColumn(builder, 4, "Vorname", "Vorname", "120", true);
            AddColumn(builder, 5, "Nachname", "Nachname", "200", true);
            AddColumn(builder, 6, "Namenszusatz", "Namenszusatz", "100", true);
            AddColumn(builder, 7, "StrasseHausnummer", "Straße/Hausnr.", "200", true);
            AddColumn(builder, 8, "PLZ", "PLZ", "80", true);
            AddColumn(builder, 9, "Wohnort", "Wohnort", "200", true);
            AddColumn(builder, 10, "Teilort", "Teilort", "100", true);
            AddColumn(builder, 11, "Geburtsdatum", "Geburtsdatum", "145", true, isDate: true);
            AddColumn(builder, 12, "Untersuchungsdatum", "Untersuchungsdatum", "140", true, isDate: true);
            AddColumn(builder, 13, "MEName", "ME-Name", "120", true);
            AddColumn(builder, 14, "AnzahlVerwandteMitMammakarzinom", "Verwandte Mammakarzinom", "100", false);
            AddColumn(builder, 15, "AnzahlVerwandteMitOvarialkarzinom", "Verwandte Ovarialkarzinom", "100", false);
            AddColumn(builder, 16, "DruesenkoerperdichteRechts", "Drüsenkörperdichte rechts", "120", false);
            AddColumn(builder, 17, "DruesenkoerperdichteLinks", "Drüsenkörperdichte links", "120", false);
            AddColumn(builder, 18, "Erstbefund", "Erstbefund", "120", false);
            AddColumn(builder, 19, "Zweitbefund", "Zweitbefund", "120", false);
            AddColumn(builder, 20, "Supervision", "Supervision", "120", false);
            AddColumn(builder, 21, "Konsensuskonferenz", "Konsensuskonferenz", "120", false);
            AddColumn(builder, 22, "Abklaerungstermin", "Abklärungstermin", "120", false, isDate: true);
            AddColumn(builder, 23, "HAErgebnismitteilung", "HA-Ergebnismitteilung", "120", false);
            AddColumn(builder, 24, "HATitel", "HA-Titel", "80", false);
            AddColumn(builder, 25, "HAVorname", "HA-Vorname", "120", false);
            AddColumn(builder, 26, "HANachname", "HA-Nachname", "120", false);
            AddColumn(builder, 27, "HANamenszusatz", "HA-Namenszusatz", "100", false);
            AddColumn(builder, 28, "HAAnredeKollegial", "HA-Anrede kollegial", "120", false);
            AddColumn(builder, 29, "HAAnredeFoermlich", "HA-Anrede förmlich", "120", false);
            AddColumn(builder, 30, "HATelefon", "HA-Telefon", "120", false);
            AddColumn(builder, 31, "HAFax", "HA-Fax", "120", false);
            AddColumn(builder, 32, "HAMail", "HA-Mail", "180", false);
            AddColumn(builder, 33, "HAStrasseHausnummer", "HA-Straße/Hausnr.", "150", false);
            AddColumn(builder, 34, "HAPLZ", "HA-PLZ", "80", false);
            AddColumn(builder, 35, "HAOrt", "HA-Ort", "120", false);
            AddColumn(builder, 36, "FAErgebnismitteilung", "FA-Ergebnismitteilung", "120", false);
            AddColumn(builder, 37, "FATitel", "FA-Titel", "80", false);
            AddColumn(builder, 38, "FAVorname", "FA-Vorname", "120", false);
            AddColumn(builder, 39, "FANachname", "FA-Nachname", "120", false);
            AddColumn(builder, 40, "FANamenszusatz", "FA-Namenszusatz", "100", false);
            AddColumn(builder, 41, "FAAnredeKollegial", "FA-Anrede kollegial", "120", false);
            AddColumn(builder, 42, "FAAnredeFoermlich", "FA-Anrede förmlich", "120", false);
            AddColumn(builder, 43, "FATelefon", "FA-Telefon", "120", false);
            AddColumn(builder, 44, "FAFax", "FA-Fax", "120", false);
            AddColumn(builder, 45, "FAMail", "FA-Mail", "180", false);
            AddColumn(builder, 46, "FAStrasseHausnummer", "FA-Straße/Hausnr.", "150", false);
            AddColumn(builder, 47, "FAPLZ", "FA-PLZ", "80", false);
            AddColumn(builder, 48, "FAOrt", "FA-Ort", "120", false);
            AddColumn(builder, 49, "EmpfehlungRechts1", "Empfehlung rechts 1", "120", false);
            AddColumn(builder, 50, "EmpfehlungRechts2", "Empfehlung rechts 2", "120", false);
            AddColumn(builder, 51, "EmpfehlungLinks1", "Empfehlung links 1", "120", false);
            AddColumn(builder, 52, "EmpfehlungLinks2", "Empfehlung links 2", "120", false);
            AddColumn(builder, 53, "HAStandortName", "HA-Standort", "120", false);
            AddColumn(builder, 54, "FAStandortName", "FA-Standort", "120", false);
            AddColumn(builder, 55, "Adresszusatz", "Adresszusatz", "120", true);
        }

        /// <summary>
        /// The QuadeNoExam grid uses the same common columns, but its status icons carry no
        /// tooltip, since statusWithTitle is false.
        /// </summary>
        private void BuildMaColumns(RenderTreeBuilder builder)
        {
            AddCommonColumns(builder, 0, false);
            AddColumn(builder, 1, "Email", "E-Mail", "180", true);
            AddColumn(builder, 2, "Screeningfallnummer", "Screeningfallnummer", "120", true);
            AddColumn(builder, 3, "TeilnehmerinTitel", "Titel", "80", true);
            AddColumn(builder, 4, "TeilnehmerinVornamen", "Vornamen", "120", true);
            AddColumn(builder, 5, "TeilnehmerinNachname", "Nachname", "120", true);
            AddColumn(builder, 6, "TeilnehmerinStrasseHausnummer", "Straße/Hausnr.", "150", true);
            AddColumn(builder, 7, "TeilnehmerinAnschriftenzusatz", "Anschriftenzusatz", "120", true);
            AddColumn(builder, 8, "TeilnehmerinPLZ", "PLZ", "80", true);
            AddColumn(builder, 9, "TeilnehmerinOrt", "Ort", "120", true);
            AddColumn(builder, 10, "AufnahmeDatum", "Aufnahmedatum", "140", true, isDate: true);
            AddColumn(builder, 11, "Mammographieeinheit", "Mammographieeinheit", "120", true);
        }

        /// <summary>
        /// The picker is bound in both directions to the _selected fields, and its presets use the
        /// week and month bounds computed during initialization. Choosing dates changes only the
        /// _selected fields; the grid's range moves only in OnPeriodDialogOk.
        /// </summary>
        private void BuildPeriodDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogTemplates>(0);
            builder.AddAttribute(1, "Content", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(0, "div");
                contentBuilder.AddAttribute(1, "style", "padding: 20px;");
                contentBuilder.AddMarkupContent(2, "<p>Bitte wählen Sie einen Zeitraum, für die Sie Untersuchungen anzeigen möchten:</p>");
                contentBuilder.OpenComponent<SfDateRangePicker<DateOnly?>>(3);
                contentBuilder.AddComponentParameter(4, "Placeholder", "Zeitraum auswählen");
                contentBuilder.AddComponentParameter(5, "Format", "dd.MM.yyyy");
                contentBuilder.AddComponentParameter(6, "StartDate", _selectedStartDate);
                contentBuilder.AddComponentParameter(7, "StartDateChanged", EventCallback.Factory.Create<DateOnly?>(this, value => _selectedStartDate = value));
                contentBuilder.AddComponentParameter(8, "StartDateExpression", (Expression<Func<DateOnly?>>)(() => _selectedStartDate));
                contentBuilder.AddComponentParameter(9, "EndDate", _selectedEndDate);
                contentBuilder.AddComponentParameter(10, "EndDateChanged", EventCallback.Factory.Create<DateOnly?>(this, value => _selectedEndDate = value));
                contentBuilder.AddComponentParameter(11, "EndDateExpression", (Expression<Func<DateOnly?>>)(() => _selectedEndDate));
                contentBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(presetBuilder =>
                {
                    presetBuilder.OpenComponent<DateRangePickerPresets>(0);
                    presetBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        // The three presets take DateTime values. WeekStart keeps the current time
                        // of day, while the month bounds start at midnight.
                        AddPreset(itemBuilder, 0, "Diese Woche", WeekStart, WeekEnd);
                        AddPreset(itemBuilder, 1, "Dieser Monat", MonthStart, MonthEnd);
                        AddPreset(itemBuilder, 2, "Letzter Monat", LastMonthStart, LastMonthEnd);
                    }));
                    presetBuilder.CloseComponent();
                }));
                contentBuilder.AddComponentReferenceCapture(13, reference => _dateRangePicker = (SfDateRangePicker<DateOnly?>)reference);
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
            }));
            builder.AddAttribute(2, "FooterTemplate", (RenderFragment)(footerBuilder =>
            {
                footerBuilder.OpenElement(0, "div");
                footerBuilder.AddAttribute(1, "style", "display: flex; gap: 10px; justify-content: flex-end;");
                footerBuilder.OpenComponent<SfButton>(2);
                // Abbrechen restores the previous selection and OK applies the range. Both
                // handlers hide the dialog through the captured reference; OK does so only when
                // both dates are set.
                footerBuilder.AddComponentParameter(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPeriodDialogCancel));
                footerBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "Abbrechen")));
                footerBuilder.CloseComponent();
                footerBuilder.OpenComponent<SfButton>(5);
                footerBuilder.AddComponentParameter(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPeriodDialogOk));
                footerBuilder.AddComponentParameter(7, "CssClass", "e-primary");
                footerBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "OK")));
                footerBuilder.CloseComponent();
                footerBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each preset gets its own region, so the fixed numbers 0 to 3 can repeat for every
        /// preset.
        /// </summary>
        private static void AddPreset(RenderTreeBuilder builder, int sequence, string label, DateTime start, DateTime end)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DateRangePickerPreset>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Start", start);
            builder.AddComponentParameter(3, "End", end);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The OK button only clears the flag. The dialog closes on the next render through its
        /// bound Visible parameter.
        /// </summary>
        private void BuildSelectAllInfoDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogTemplates>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, "Nur aktuelle Seite markiert")));
            builder.AddAttribute(2, "Content", (RenderFragment)(contentBuilder => contentBuilder.AddContent(0,
                "Es wurden nur die Untersuchungen auf der aktuell angezeigten Seite markiert. " +
                "Um mehr auf einmal auszuwählen, können Sie unten in der Pager-Leiste die Anzahl " +
                "der angezeigten Datensätze pro Seite erhöhen. Bei sehr vielen Datensätzen kann " +
                "dies etwas länger dauern.")));
            builder.CloseComponent();

            builder.OpenComponent<DialogButtons>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(buttonsBuilder =>
            {
                buttonsBuilder.OpenComponent<DialogButton>(0);
                buttonsBuilder.AddComponentParameter(1, "Content", "OK");
                buttonsBuilder.AddComponentParameter(2, "IsPrimary", true);
                buttonsBuilder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _showSelectAllInfoDialog = false));
                buttonsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The content and footer are rebuilt from fields that AskForResendAsync sets before it
        /// shows the dialog. Opened moves focus to the confirm button, and Closed completes the
        /// pending answer as a cancel.
        /// </summary>
        private void BuildResendDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogEvents>(0);
            builder.AddComponentParameter(1, "Opened", EventCallback.Factory.Create<OpenEventArgs>(this, OnResendDialogOpened));
            builder.AddComponentParameter(2, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, OnResendDialogClosed));
            builder.CloseComponent();

            builder.OpenComponent<DialogTemplates>(3);
            builder.AddAttribute(4, "Header", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, "Benachrichtigung erneut verschicken?")));
            builder.AddAttribute(5, "Content", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(0, "div");
                contentBuilder.AddAttribute(1, "class", "resend-dialog");
                contentBuilder.OpenElement(2, "div");
                contentBuilder.AddAttribute(3, "class", "resend-dialog-text");
                contentBuilder.AddContent(4, _resendPrompt);
                contentBuilder.CloseElement();

                // The three radio buttons appear only when both mail and print are offered, and
                // the preselected choice is "Mailing". In every other case, the buttons alone give
                // the answer.
                if (_resendOfferMail && _resendOfferPrint)
                {
                    contentBuilder.OpenElement(5, "div");
                    contentBuilder.AddAttribute(6, "class", "resend-dialog-radios");
                    AddResendRadio(contentBuilder, 7, "Per E-Mail verschicken", "Mailing");
                    AddResendRadio(contentBuilder, 8, "Per Post verschicken", "Printing");
                    AddResendRadio(contentBuilder, 9, "Nicht erneut verschicken", ResendChoiceNone);
                    contentBuilder.CloseElement();
                }

                // The hint line is rendered only when AskForResendAsync chose a non-empty text,
                // that is, for an exam that is excluded from sending or already sent or printed.
                if (!string.IsNullOrEmpty(_resendHint))
                {
                    contentBuilder.OpenElement(10, "div");
                    contentBuilder.AddAttribute(11, "class", "resend-dialog-hint");
                    contentBuilder.AddMarkupContent(12, "<span class=\"fa-sharp-duotone fa-light fa-circle-info me-2\"></span>");
                    contentBuilder.AddContent(13, _resendHint);
                    contentBuilder.CloseElement();
                }

                contentBuilder.CloseElement();
            }));
            builder.AddAttribute(6, "FooterTemplate", (RenderFragment)(footerBuilder =>
            {
                footerBuilder.OpenElement(0, "div");
                footerBuilder.AddAttribute(1, "class", "resend-dialog-buttons");
                // Key presses on the focused footer buttons bubble up to this div. Because the
                // confirm button takes focus when the dialog opens, arrow keys and J/N work right
                // away.
                footerBuilder.AddAttribute(2, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnResendDialogKeyDown));
                footerBuilder.OpenComponent<SfButton>(3);
                footerBuilder.AddComponentParameter(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnResendDialogCancel));
                footerBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, _resendCancelText)));
                // Both button references are kept so that the arrow keys and the Opened handler
                // can move focus between them.
                footerBuilder.AddComponentReferenceCapture(6, reference => _resendCancelButton = (SfButton)reference);
                footerBuilder.CloseComponent();
                footerBuilder.OpenComponent<SfButton>(7);
                footerBuilder.AddComponentParameter(8, "CssClass", "e-primary");
                footerBuilder.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnResendDialogConfirm));
                footerBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, _resendConfirmText)));
                footerBuilder.AddComponentReferenceCapture(11, reference => _resendConfirmButton = (SfButton)reference);
                footerBuilder.CloseComponent();
                footerBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// All three radios share the name "resendChannel", which makes them one group. Each radio
        /// is checked when its Value equals _resendChoice, and a selection writes back into that
        /// field.
        /// </summary>
        private void AddResendRadio(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfRadioButton<string>>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Name", "resendChannel");
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "Checked", _resendChoice);
            builder.AddComponentParameter(5, "CheckedChanged", EventCallback.Factory.Create<string>(this, choice => _resendChoice = choice));
            builder.AddComponentParameter(6, "CheckedExpression", (Expression<Func<string>>)(() => _resendChoice));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        #endregion layout

        #region initialization

        /// <summary>
        /// OnInitializedAsync
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The steps run in this order: read the settings and default the range, build the
            // toolbar and context menu, compute the preset dates, and finally load the imports.
            await base.OnInitializedAsync();

            AppState.HelpURL = "Help/Exams";

            int archiveDays = AppState.Settings.DatabaseSettings.ArchiveDays;

            // A missing or non-positive ArchiveDays falls back to 365 days, both for the initial
            // range and for ArchiveDate.
            if (archiveDays <= 0)
            {
                archiveDays = 365;
            }

            // The start is today minus (archiveDays − 1). For example, archiveDays = 30 gives a
            // start 29 days ago and an end of today, which covers 30 calendar days including
            // today.
            _selectedStartDate = DateOnly.FromDateTime(DateTime.Now.AddDays(-(archiveDays - 1)));
            _selectedEndDate = DateOnly.FromDateTime(DateTime.Now);
            _loadedStartDate = _selectedStartDate;
            _loadedEndDate = _selectedEndDate;

            // With 365 days, the label reads "aktuelle (365 Tage)". The dropdown caption and the
            // "current" menu item both show this label.
            currentPeriodText = $"aktuelle ({archiveDays} Tage)";
            activePeriod = currentPeriodText;

            // The list mixes plain ItemModels, template ToolbarItems and the built-in
            // "ColumnChooser" string. OnToolbarClick reacts to the "Refresh" and "ResetColumns"
            // ids.
            ToolbarItems =
            [
                new ItemModel { Id = "Refresh", Text = "Aktualisieren", TooltipText = "Daten neu laden", PrefixIcon = "fa-sharp-duotone fa-light fa-arrows-rotate" },
                new ToolbarItem
                {
                    Template = periodBuilder =>
                    {
                        periodBuilder.OpenElement(0, "div");
                        periodBuilder.AddMarkupContent(1, "<div style=\"display:inline;font-size:.9rem;padding-right:10px;margin-left:10px;vertical-align:middle;\">Anzeige:</div>");
                        periodBuilder.OpenComponent<SfDropDownButton>(2);
                        periodBuilder.AddComponentParameter(3, "Content", activePeriod);
                        periodBuilder.AddComponentParameter(4, "IconCss", activePeriodIcon);
                        periodBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(menuBuilder =>
                        {
                            menuBuilder.OpenComponent<DropDownButtonEvents>(0);
                            // Choosing a menu item calls changePeriod, which reads the item's Id,
                            // Text and IconCss.
                            menuBuilder.AddComponentParameter(1, "ItemSelected", EventCallback.Factory.Create<Syncfusion.Blazor.SplitButtons.MenuEventArgs>(this, changePeriod));
                            menuBuilder.CloseComponent();
                            menuBuilder.OpenComponent<DropDownMenuItems>(2);
                            menuBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(itemsBuilder =>
                            {
                                // changePeriod checks these ids: current, all, archived, delete
                                // and custom. Each menu item's text and icon become the button's
                                // caption and icon.
                                AddPeriodItem(itemsBuilder, 0, "current", currentPeriodText, "fa-sharp-duotone fa-light fa-calendar-check");
                                AddPeriodItem(itemsBuilder, 1, "all", "alle", "fa-sharp-duotone fa-light fa-eye");
                                AddPeriodItem(itemsBuilder, 2, "archived", "archivierte", "fa-sharp-duotone fa-light fa-eye-slash");
                                AddPeriodItem(itemsBuilder, 3, "delete", "zu löschen", "fa-sharp-duotone fa-light fa-circle-x");
                                AddPeriodItem(itemsBuilder, 4, "custom", "Zeitraum wählen", "fa-sharp-duotone fa-light fa-calendar");
                            }));
                            menuBuilder.CloseComponent();
                        }));
                        periodBuilder.CloseComponent();
                        periodBuilder.CloseElement();
                    },
                    Id = "periodButton",
                },
                new ToolbarItem
                {
                    Template = searchBuilder =>
                    {
                        // The search box passes its text to OnQuickSearch, which stores it and
                        // starts a grid search. That search reaches ReadAsync as dm.Search.
                        searchBuilder.OpenComponent<GridQuickSearch>(0);
                        searchBuilder.AddComponentParameter(1, "OnSearch", EventCallback.Factory.Create<string>(this, OnQuickSearch));
                        searchBuilder.CloseComponent();
                    },
                    Id = "quickSearch",
                    Type = ItemType.Input,
                },
                "ColumnChooser",
                new ItemModel { Id = "ResetColumns", PrefixIcon = "fa-sharp-duotone fa-light fa-arrow-rotate-left", TooltipText = "Spaltenauswahl und -breiten auf Standard zurücksetzen", CssClass = "reset-columns-item" },
            ];

            // "Edit" must stay first, because both ContextMenuOpen handlers hide Items[0] by
            // index. The Ids are matched in the click handlers, and Target ".e-content" ties the
            // items to the rows area of the grid. The copy label names the identifier that the
            // active grid copies.
            contextMenu = [
                "Edit",
                new ContextMenuItemModel { Text = (AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" ? "Screening-ID" : "Fallnummer") + " kopieren", IconCss = "fa-sharp-duotone fa-light fa-copy grey", Target = $".e-content", Id = "CopySID" },
                new ContextMenuItemModel { Separator = true },
                new ContextMenuItemModel { Text = "nicht verschicken", IconCss = "fa-sharp-duotone fa-light fa-ban", Target = $".e-content", Id = "NotSending" },
                new ContextMenuItemModel { Text = "per E-Mail versenden", IconCss = "fa-sharp-duotone fa-light fa-envelope grey", Target = $".e-content", Id = "SendMail" },
                new ContextMenuItemModel { Text= "per Brief versenden", IconCss = "fa-sharp-duotone fa-light fa-print grey", Target = $".e-content", Id = "PrintDoc" },
                new ContextMenuItemModel { Separator = true },
                new ContextMenuItemModel { Text = "Brief unzustellbar", IconCss = "fa-sharp-duotone fa-light fa-circle-x", Target = $".e-content", Id = "Undeliverable" },
            ];

            // The week runs from Sunday to Saturday. On a Wednesday, Days is 3, so WeekStart falls
            // three days back on Sunday and WeekEnd six days later on Saturday.
            Days = (int)DateTime.Now.DayOfWeek;
            LastMonth = DateTime.Now.AddMonths(-1);
            WeekStart = DateTime.Now.AddDays(-Days);
            WeekEnd = WeekStart.AddDays(6);

            // The month's end is its first day plus one month minus one day. For a month of 30
            // days, that gives day 30.
            MonthStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            MonthEnd = MonthStart.AddMonths(1).AddDays(-1);

            // LastMonth only supplies the year and month. Since the day is set to 1 afterwards,
            // AddMonths clamping a 31st to a shorter month does not matter here.
            LastMonthStart = new DateTime(LastMonth.Year, LastMonth.Month, 1);
            LastMonthEnd = LastMonthStart.AddMonths(1).AddDays(-1);

            // The archive boundary uses the defaulted archiveDays. For 365 days, it lies 365 days
            // back, so "current" begins 364 days back, the same as the initial start.
            ArchiveDate = DateTime.Now.AddDays(-(archiveDays));
            // RetentionDays is used as it is, with no default. With 0, the "delete" period ends at
            // today.
            RetentionDate = DateTime.Now.AddDays(-(AppState.Settings.DatabaseSettings.RetentionDays));

            // Imports are loaded last: the grid renders (and may show rows) at this first await, so
            // its toolbar and context menu must be set before it; the Import labels follow once loaded.
            await LoadCsvImportsAsync();
        }

        /// <summary>
        /// Each period item gets its own region, so the numbers 0 to 3 can repeat for every item.
        /// </summary>
        private static void AddPeriodItem(RenderTreeBuilder builder, int sequence, string id, string text, string iconCss)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DropDownMenuItem>(0);
            builder.AddComponentParameter(1, "Id", id);
            builder.AddComponentParameter(2, "Text", text);
            builder.AddComponentParameter(3, "IconCss", iconCss);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// OnAFterRenderAsync
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // This block runs only on the first render, because the grid reference and the JS hook
            // are needed only once per page instance.
            if (firstRender)
            {
                // Focus goes to a grid only when the setting is exactly one of the two system
                // names. For any other value the QuadeNoExam grid still renders, but nothing
                // focuses it.
                if(AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" && _msGrid != null)
                {
                    await _msGrid.FocusAsync();
                }
                else if (AppState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo" && _maGrid != null)
                {
                    await _maGrid.FocusAsync();
                }

                // The "import" identifier loads the select-all script as an ES module from the
                // library's static content path.
                _selectAllModule = await JSRuntime.InvokeAsync<IJSObjectReference>(
                    "import",
                    SelectAllModulePath);

                // The .NET reference lets the script call OnSelectAllShortcut. The grid id tells
                // the script which grid's Ctrl+A to watch.
                _selectAllRef = DotNetObjectReference.Create(this);
                await _selectAllModule.InvokeVoidAsync(
                    "registerSelectAll",
                    ActiveGridId,
                    _selectAllRef);
            }
        }

        /// <summary>
        /// This property makes the same choice as BuildRenderTree, so the column state helpers and
        /// handlers act on the grid that is actually shown.
        /// </summary>
        private bool IsMammaSoft => AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft";

        /// <summary>
        /// Id des aktiven, auf dem Bildschirm dargestellten Grids je nach Modalität (MammaSoft oder QuadeNo)
        /// </summary>
        private string ActiveGridId => IsMammaSoft ? "healthy-ms-grid" : "healthy-ma-grid";

        #endregion initialization

        /// <summary>
        /// The edited row is taken from RowData, with Data as a fallback, so RememberAddress gets
        /// the exam whose address it snapshots.
        /// </summary>
        private void OnMsActionBegin(ActionEventArgs<MammaSoftExam> args)
        {
            RememberAddress(args.RequestType, args.RowData ?? args.Data);
        }

        private void OnMaActionBegin(ActionEventArgs<QuadeNoExam> args)
        {
            RememberAddress(args.RequestType, args.RowData ?? args.Data);
        }

        /// <summary>
        /// A column state change, for example from the column chooser, saves the layout. A Save
        /// starts the address check, with a refresh callback for the matching grid.
        /// </summary>
        private async Task OnMsActionComplete(ActionEventArgs<MammaSoftExam> args)
        {
            if (args.RequestType == Action.ColumnStateChanged)
            {
                await SaveColumnStateAsync();
            }

            if (args.RequestType == Action.Save)
            {
                OfferResendAfterSave(args.Data, () => _msGrid.Refresh(false));
            }
        }

        /// <summary>
        /// This is the QuadeNoExam counterpart of OnMsActionComplete, using _maGrid for the
        /// refresh.
        /// </summary>
        private async Task OnMaActionComplete(ActionEventArgs<QuadeNoExam> args)
        {
            if (args.RequestType == Action.ColumnStateChanged)
            {
                await SaveColumnStateAsync();
            }

            if (args.RequestType == Action.Save)
            {
                OfferResendAfterSave(args.Data, () => _maGrid.Refresh(false));
            }
        }

        /// <summary>
        /// Merkt sich die Anschrift einer zur Bearbeitung geöffneten Untersuchung, damit nach dem Speichern erkannt werden kann,
        /// ob die Adresse geändert wurde
        /// </summary>
        private void RememberAddress(Action requestType, BaseExam exam)
        {
            // BeginEdit snapshots the current address. Add and Cancel discard the snapshot, so a
            // new row or an abandoned edit is never compared. Other request types leave the
            // snapshot as it is.
            if (requestType == Action.BeginEdit && exam != null)
            {
                _editSnapshot = ExamAddressSnapshot.Capture(exam);
            }
            else if (requestType == Action.Add || requestType == Action.Cancel)
            {
                _editSnapshot = null;
            }
        }

        /// <summary>
        /// Nach dem Speichern eines Datensatzes wird geprüft, ob sich die Anschrift geändert hat. Ist das der Fall, wird
        /// der Anwender gefragt, ob die Benachrichtigung daraufhin erneut verschickt werden soll.
        /// </summary>
        private void OfferResendAfterSave(BaseExam exam, Func<Task> refreshAsync)
        {
            // The snapshot is read and cleared first. A second Save without a new BeginEdit
            // therefore finds null and offers nothing.
            ExamAddressSnapshot? snapshot = _editSnapshot;
            _editSnapshot = null;

            if (exam == null || snapshot == null)
            {
                return;
            }

            // Der Dialog wird von der Benutzeroberfläche in ihrem eigenen Kontext geöffnet
            _ = InvokeAsync(() => HandleAddressChangeAsync(exam, snapshot.Value, refreshAsync));
        }

        private async Task HandleAddressChangeAsync(BaseExam exam, ExamAddressSnapshot snapshot, Func<Task> refreshAsync)
        {
            // The evaluation supplies the change flags, which channels to offer and any state that
            // must be set without asking. Without any change, nothing else happens.
            ExamResendDecision decision = ExamResendOffer.Evaluate(exam, snapshot);

            if (!decision.HasAnyChange)
            {
                return;
            }

            // Versandweg ohne Rückfrage neu festlegen, falls voraussetzungsbedingt (z.B. keine E-Mail-Adresse mehr)
            // auf Druck umgestellt werden muss. Der abschließende Datenbank-Update erfolgt nach der Rückfrage, sodass
            // bei Datenbankfehlern nur eine Meldung erfolgt.
            SendStates? newState = decision.AutoSendState;

            // A non-null answer replaces the automatic state. For example, if the automatic state
            // is Printing and the user picks Mailing, the result is Mailing; if the user cancels,
            // Printing stays.
            if (decision.HasOffer)
            {
                SendStates? choice = await AskForResendAsync(exam, decision);

                if (choice != null)
                {
                    newState = choice;
                }
            }

            // No update is written when there is no target state or when it equals the exam's
            // current state. For example, confirming Mailing for an exam that is already Mailing
            // saves nothing.
            if (newState == null || newState == exam.SendState)
            {
                return;
            }

            // The new state is set on the grid's row object and then saved. The refresh reloads
            // through ReadAsync, so the grid shows what is stored.
            exam.SendState = newState.Value;

            try
            {
                await Proxy.UpdateExamsAsync(exam);
                await refreshAsync();
            }
            catch (Exception)
            {
                ToastService.ShowToast(new ToastOption()
                {
                    Type = ToastType.Error,
                    Title = "Versandweg konnte nicht geändert werden",
                    Content = "Die geänderte Adresse wurde gespeichert, der Versandweg der Benachrichtigung konnte jedoch nicht angepasst werden.<br/>Bitte setzen Sie ihn über das Kontextmenü."
                });
            }
        }

        /// <summary>
        /// Fragt nach einer geänderten Anschrift, ob die Benachrichtigung erneut verschickt werden soll, und liefert den
        /// gewünschten Versandweg zurück. Abbruch liefert null.
        /// </summary>
        private Task<SendStates?> AskForResendAsync(BaseExam exam, ExamResendDecision decision)
        {
            // The dialog fields are set for one of three cases: both channels with radios, mail
            // only, or print only, where the else branch covers print only.
            _resendOfferMail = decision.OfferMail;
            _resendOfferPrint = decision.OfferPrint;

            if (decision.OfferMail && decision.OfferPrint)
            {
                _resendPrompt = "E-Mail-Adresse und Anschrift wurden geändert. Wie soll die Benachrichtigung erneut verschickt werden?";
                _resendChoice = "Mailing";
                _resendConfirmText = "OK";
                _resendCancelText = "Abbrechen";
            }
            else if (decision.OfferMail)
            {
                _resendPrompt = "Die E-Mail-Adresse wurde geändert. Soll die Benachrichtigung an die neue Adresse verschickt werden?";
                _resendChoice = "Mailing";
                _resendConfirmText = "Ja";
                _resendCancelText = "Nein";
            }
            else
            {
                _resendPrompt = "Die Anschrift wurde geändert. Soll die Benachrichtigung erneut gedruckt und per Post verschickt werden?";
                _resendChoice = "Printing";
                _resendConfirmText = "Ja";
                _resendCancelText = "Nein";
            }

            // The hint depends on the state before the change. NotSending wins over the
            // already-sent check, and otherwise the hint is empty and is not rendered.
            _resendHint = exam.SendState == SendStates.NotSending
                ? "Diese Benachrichtigung ist derzeit vom Versand ausgenommen."
                : exam.IsSent() || exam.IsPrinted()
                    ? "Diese Benachrichtigung wurde bereits verschickt - sie würde erneut ausgesendet."
                    : string.Empty;

            // With RunContinuationsAsynchronously, completing the task inside a click handler does
            // not run the rest of HandleAddressChangeAsync inline in that handler.
            _resendResult = new TaskCompletionSource<SendStates?>(TaskCreationOptions.RunContinuationsAsynchronously);
            // StateHasChanged is needed because this method runs inside InvokeAsync work rather
            // than a UI event handler, so nothing else would re-render the page to show the
            // dialog.
            _showResendDialog = true;
            StateHasChanged();

            return _resendResult.Task;
        }

        /// <summary>
        /// Focusing the confirm button lets the user answer by keyboard as soon as the dialog
        /// opens.
        /// </summary>
        private async Task OnResendDialogOpened(OpenEventArgs args)
        {
            if (_resendConfirmButton != null)
            {
                await _resendConfirmButton.FocusAsync();
            }
        }

        /// <summary>
        /// This handler also runs after Confirm or Cancel have hidden the dialog. By then
        /// _resendResult is already null, so the null answer here changes nothing. For example,
        /// clicking "Ja" completes with Mailing, and the later Closed event is a no-op.
        /// </summary>
        private void OnResendDialogClosed(CloseEventArgs args)
        {
            CloseResendDialog(null);
        }

        /// <summary>
        /// Pfeiltasten wechseln zwischen den Schaltflächen, J/N beantworten eine Ja/Nein-Frage direkt
        /// </summary>
        private async Task OnResendDialogKeyDown(KeyboardEventArgs args)
        {
            // ArrowLeft focuses the cancel button and ArrowRight the confirm button. J and N
            // answer directly only in the yes/no variants, and other keys are ignored.
            switch (args.Key)
            {
                case "ArrowLeft":
                    if (_resendCancelButton != null)
                    {
                        await _resendCancelButton.FocusAsync();
                    }

                    break;

                case "ArrowRight":
                    if (_resendConfirmButton != null)
                    {
                        await _resendConfirmButton.FocusAsync();
                    }

                    break;

                case "j":
                case "J":
                    if (ResendIsYesNo)
                    {
                        OnResendDialogConfirm();
                    }

                    break;

                case "n":
                case "N":
                    if (ResendIsYesNo)
                    {
                        OnResendDialogCancel();
                    }

                    break;
            }
        }

        /// <summary>
        /// Antwortmöglichkeiten als eigene Schaltflächen (also etwa [Ja]/[Nein])
        /// </summary>
        private bool ResendIsYesNo => !_resendOfferMail || !_resendOfferPrint;

        private void OnResendDialogConfirm()
        {
            // The radio values map to states: "Mailing" becomes Mailing and "Printing" becomes
            // Printing (both pending, as the BL's mail and print runs pick them up). ResendChoiceNone, or any other value, gives null, which the caller treats
            // like a cancel.
            SendStates? choice = _resendChoice switch
            {
                "Mailing" => SendStates.Mailing,
                "Printing" => SendStates.Printing,
                _ => null,
            };

            CloseResendDialog(choice);
        }

        private void OnResendDialogCancel()
        {
            CloseResendDialog(null);
        }

        /// <summary>
        /// This hides the dialog, completes the pending answer and clears the field. TrySetResult
        /// does nothing if the task was already completed, for example by DisposeAsync.
        /// </summary>
        private void CloseResendDialog(SendStates? choice)
        {
            _showResendDialog = false;
            _resendResult?.TrySetResult(choice);
            _resendResult = null;
        }

        #region event handler

        /// <summary>
        /// Nach dem Ändern einer Spaltenbreite wird der Spaltenzustand gesichert
        /// </summary>
        private async Task OnResizeStopped(ResizeArgs args)
        {
            // Saving after each resize keeps the new width even if the page is left without any
            // other column change.
            await SaveColumnStateAsync();
        }

        /// <summary>
        /// CSV-Importe laden, um die Import-Spalte in den Grids anzeigen zu können
        /// </summary>
        private async Task LoadCsvImportsAsync()
        {
            // ToDictionary throws on duplicate CsvImportIDs, and that exception, like a proxy
            // failure, is caught here. In either case the lookup ends up empty and labels fall
            // back to "Import {id}", with no message shown.
            try
            {
                List<CsvImportExamsInfo> imports = await Proxy.GetCsvImportsWithExamsInfoAsync(ProgramModule.Healthy);
                _csvImportsLookup = imports.ToDictionary(i => i.CsvImportID);
            }
            catch (Exception)
            {
                _csvImportsLookup = new Dictionary<int, CsvImportExamsInfo>();
            }
        }

        /// <summary>
        /// Kurzbeschreibung für einen CSV-Import: Importdatum und Dateiname
        /// </summary>
        private string BuildImportLabel(int csvImportId)
        {
            // An unknown id gives "Import 42". A known import without a time gives "unbekannt",
            // and when a file name is present it is appended after an en dash, as in "<date time>
            // – name.csv".
            CsvImportExamsInfo import = _csvImportsLookup.GetValueOrDefault(csvImportId);

            if (import == null)
            {
                return $"Import {csvImportId}";
            }

            string labelDate = import.ImportDateTime?.ToString("dd.MM.yyyy HH:mm") ?? "unbekannt";

            return string.IsNullOrEmpty(import.FileName)
                ? labelDate
                : $"{labelDate} – {import.FileName}";
        }

        /// <summary>
        /// Aktuelle Spaltenauswahl, Reihenfolge und Breiten sichern
        /// </summary>
        private async Task SaveColumnStateAsync()
        {
            // The layout is saved under ActiveGridId, so the two grids keep separate column
            // states.
            if (IsMammaSoft)
            {
                await Services.GridColumnStateStore.SaveAsync(JSRuntime, ActiveGridId, _msGrid);
            }
            else
            {
                await Services.GridColumnStateStore.SaveAsync(JSRuntime, ActiveGridId, _maGrid);
            }
        }

        /// <summary>
        /// Spaltenauswahl, Reihenfolge und Breiten auf die mitgelieferten Standardeigenschaften zurücksetzen
        /// </summary>
        private async Task ResetColumnsAsync()
        {
            // The stored state is cleared first and the captured defaults are reapplied after
            // that. The toast appears even when no defaults had been captured yet.
            await Services.GridColumnStateStore.ClearAsync(JSRuntime, ActiveGridId);

            if (_defaultColumns != null)
            {
                if (IsMammaSoft)
                {
                    await Services.GridColumnStateStore.ApplyAsync(_msGrid, _defaultColumns);
                }
                else
                {
                    await Services.GridColumnStateStore.ApplyAsync(_maGrid, _defaultColumns);
                }
            }

            ToastService.ShowToast(new ToastOption()
            {
                Type = ToastType.Info,
                Title = "Spalten zurückgesetzt",
                Content = "Spaltenauswahl und -breiten wurden auf die Standardeinstellungen zurückgesetzt."
            });
        }

        /// <summary>
        /// Strg+A auf den Untersuchungen: Gibt es mehr Datensätze als auf der aktuellen Seite angezeigt werden, erscheint
        /// ein Hinweis, dass nur die aktuelle Seite markiert wurde.
        /// </summary>
        [JSInvokable]
        public async Task OnSelectAllShortcut()
        {
            // The script calls this method when Ctrl+A is pressed in the grid. If the grid has not
            // rendered yet, the method returns without doing anything.
            int visibleRecordCount;

            if (AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
            {
                if (_msGrid == null)
                {
                    return;
                }

                visibleRecordCount = (await _msGrid.GetCurrentViewRecordsAsync())?.Count ?? 0;
            }
            else
            {
                if (_maGrid == null)
                {
                    return;
                }

                visibleRecordCount = (await _maGrid.GetCurrentViewRecordsAsync())?.Count ?? 0;
            }

            // The total comes from the last ReadAsync. For example, with 340 matching rows and 100
            // on the page the hint appears, while with all 340 on one page it does not.
            if (_totalRecordCount > visibleRecordCount)
            {
                _showSelectAllInfoDialog = true;
                StateHasChanged();
            }
        }

        public async ValueTask DisposeAsync()
        {
            // A pending resend question is completed with null, so HandleAddressChangeAsync
            // continues with only the automatic state.
            _resendResult?.TrySetResult(null);

            if (_selectAllModule is not null)
            {
                try
                {
                    // The registration is removed under the same grid id it was created with.
                    await _selectAllModule.InvokeVoidAsync("unregisterSelectAll", ActiveGridId);
                }
                catch
                {
                    // JS-Runtime ist bereits nicht mehr verfügbar (z.B. beim Beenden der Anwendung)
                }

                await _selectAllModule.DisposeAsync();
            }

            // Disposing the reference keeps the script from calling back into this instance.
            _selectAllRef?.Dispose();
        }

        /// <summary>
        /// Schnellsuche
        /// </summary>
        /// <param name="text">Suchtext</param>
        private async Task OnQuickSearch(string text)
        {
            // The stored text words the empty-record message. The grid search reaches ReadAsync as
            // dm.Search.
            _currentSearchText = text ?? string.Empty;

            if(AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
            {
                await _msGrid.SearchAsync(text);
            }
            else
            {
                await _maGrid.SearchAsync(text);
            }
        }

        /// <summary>
        /// Anzeigezeitraum auf "alle" umstellen - dabei wird wieder geladen, was in der Datenbank ist
        /// </summary>
        private async Task SwitchToAllPeriod()
        {
            // The "alle" label and the eye icon match the "all" menu item. Clearing both bounds
            // makes the adaptors load every exam.
            activePeriod = "alle";
            activePeriodIcon = "fa-sharp-duotone fa-light fa-eye";

            _loadedStartDate = null;
            _loadedEndDate = null;

            // Unlike changePeriod, any setting other than MammaSoft uses _maGrid here, matching
            // BuildRenderTree.
            if (AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" && _msGrid != null)
            {
                await _msGrid.Refresh(false);
                await _msGrid.FocusAsync();
            }
            else if (_maGrid != null)
            {
                await _maGrid.Refresh(false);
                await _maGrid.FocusAsync();
            }
        }

        /// <summary>
        /// Ändert den angezeigten Zeitraum. Wenn "custom" ausgewählt wird, wird ein Dialog angezeigt,
        /// in dem der Anwender einen benutzerdefinierten Zeitraum auswählen kann. Andernfalls werden die
        /// Start- und Enddaten entsprechend den ausgewählten Optionen gesetzt. Am Ende wird das Grid neu geladen.
        /// </summary>
        /// <param name="args">MenuEventArgs which contains information about the menu item selection. </param>
        private async void changePeriod(MenuEventArgs args)
        {
            // Even for "custom", the button takes the item's text and icon at once. It shows
            // "Zeitraum wählen" until OnPeriodDialogOk replaces the caption with the chosen dates.
            activePeriod = args.Item.Text;
            activePeriodIcon = args.Item.IconCss;

            // Choosing "custom" only opens the dialog, and the grid is reloaded later from
            // OnPeriodDialogOk.
            if (args.Item.Id == "custom")
            {
                // Dialog anzeigen, gesetzte oder ggf. per default auf den aktuellen Zeitraum initialisierten Selektionswerte
                // werden im Dialog angezeigt.

                if (_periodDialog != null)
                {
                    await _periodDialog.ShowAsync();
                }
            }
            else
            {
                // Fertig voreingestellte Zeiträume
                if(args.Item.Id == "current")
                {
                     // "current" starts one day after ArchiveDate and has an open end. With 365
                     // days, it starts 364 days back, like the initial range, but it has no end
                     // date.
                     _loadedStartDate = DateOnly.FromDateTime(ArchiveDate).AddDays(1);
                     _loadedEndDate = null;
                }
                else if(args.Item.Id == "all")
                {
                    _loadedStartDate = null;
                    _loadedEndDate = null;
                }
                else if(args.Item.Id == "archived")
                {
                    _loadedStartDate = null;
                    // "archived" has an open start and ends at ArchiveDate, one day before
                    // "current" begins.
                    _loadedEndDate = DateOnly.FromDateTime(ArchiveDate);
                }
                else if (args.Item.Id == "delete")
                {
                    _loadedStartDate = null;
                    // "delete" has an open start and ends at RetentionDate.
                    _loadedEndDate = DateOnly.FromDateTime(RetentionDate);
                }

                // The refresh reruns ReadAsync with the new bounds. For any setting other than the
                // two names, the range changes but no grid is refreshed.
                if (AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" && _msGrid != null)
                {
                    await _msGrid.Refresh(false);
                    await _msGrid.FocusAsync();
                }
                else if(AppState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo" && _maGrid != null)
                {
                    await _maGrid.Refresh(false);
                    await _maGrid.FocusAsync();
                }
            }
        }

        /// <summary>
        /// Wenn der Anwender im Dialog zur Zeitraumauswahl auf "OK" klickt, wird der ausgewählte Zeitraum übernommen
        /// </summary>

        private async Task OnPeriodDialogOk()
        {
            // Wenn der Anwender Start- und Enddatum ausgewählt hat, wird das grid neu geladen

            if (_selectedStartDate != null && _selectedEndDate != null)
            {
                // The chosen range becomes the loaded range, and the caption shows both dates as
                // dd.MM.yyyy.
                _loadedStartDate = _selectedStartDate;
                _loadedEndDate = _selectedEndDate;
                activePeriod = $"{_selectedStartDate:dd.MM.yyyy} - {_selectedEndDate:dd.MM.yyyy}";

                // Dialog schließen und Grid neu laden
                await _periodDialog.HideAsync();

                if(AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" && _msGrid != null)
                {
                    await _msGrid?.Refresh(false);
                    await _msGrid?.FocusAsync();
                }
                else if (AppState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo" && _maGrid != null)
                {
                    await _maGrid?.Refresh(false);
                    await _maGrid?.FocusAsync();
                }
            }
            else
            {
                // With a date missing, the dialog stays open and the loaded range stays unchanged.
                ToastService.ShowToast(new ToastOption()
                {
                    Type = ToastType.Warning,
                    Title = "Ungültige Auswahl",
                    Content = "Bitte wählen Sie sowohl ein Start- als auch ein Enddatum."
                });
            }
        }

        /// <summary>
        /// Wenn der Anwender im Dialog zur Zeitraumauswahl auf "Abbrechen" klickt, wird der Dialog geschlossen
        /// und die vorherigen Auswahlwerte werden wiederhergestellt.
        /// </summary>
        private async Task OnPeriodDialogCancel()
        {
            // The picker goes back to the loaded range. After a preset such as "all", both loaded
            // bounds are null, so the picker is cleared.
            await _periodDialog.HideAsync();

            // Änderungen im Dialog verwerfen
            _selectedStartDate = _loadedStartDate;
            _selectedEndDate = _loadedEndDate;
        }

        private void OnMsContextMenuOpen(ContextMenuOpenEventArgs<MammaSoftExam> args)
        {
            // Items[0] is "Edit", and it is hidden when more than one row is selected because
            // inline editing works on one row.
            args.ContextMenu.Items[0].Hidden = _msGrid.SelectedRecords.Count > 1;
        }

        /// <summary>
        /// ContextMenuClick
        /// </summary>
        /// <param name="args"></param>
        private async Task OnMsContextMenuClick(ContextMenuClickEventArgs<MammaSoftExam> args)
        {
            // needsRefresh reloads the grid after every action that changes data. missingEmail
            // records rows that the mail action skipped.
            bool needsRefresh = false;
            bool missingEmail = false;

            // When nothing is selected, the right-clicked row is used. If that row is missing too,
            // the list stays empty and the actions do nothing.
            var selected = _msGrid.SelectedRecords?.ToList() ?? new List<MammaSoftExam>();
            if (selected.Count == 0)
            {
                if (args.RowInfo?.RowData != null)
                {
                    selected.Add(args.RowInfo.RowData);
                }
            }

            switch (args.Item.Id)
            {
                case "CopySID":

                    // The identifiers are copied one per line through the browser's
                    // navigator.clipboard.writeText.
                    var sids = string.Join("\n", selected.Select(x => x.ScreeningID));
                    await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", sids);
                    break;

                case "NotSending":

                    foreach (var exam in selected)
                    {
                        // Each exam takes the state of its newest log, or NotSending when it has
                        // no logs. Logs are ordered by SendDateTime, with null counting as oldest,
                        // and ties go to the higher SendLogID; two logs at the same time with IDs
                        // 7 and 9 pick 9.
                        exam.SendState = exam.SendLogs?
                            .OrderByDescending(log => log.SendDateTime ?? DateTime.MinValue)
                            .ThenByDescending(log => log.SendLogID)
                            .FirstOrDefault()?.SendState ?? SendStates.NotSending;

                        // Updates are awaited one by one. If one throws, the loop stops, and the
                        // exams saved before it stay saved.
                        await Proxy.UpdateExamsAsync(exam);
                    }

                    needsRefresh = true;
                    break;

                case "SendMail":

                    foreach (var exam in selected)
                    {
                        // Exams without an e-mail address keep their state and only set the flag,
                        // which produces the warning after the refresh.
                        if (!string.IsNullOrEmpty(exam.Email))
                        {
                            exam.SendState = SendStates.Mailing;
                            await Proxy.UpdateExamsAsync(exam);
                        }
                        else
                        {
                            missingEmail = true;
                        }
                    }

                    needsRefresh = true;
                    break;

                case "PrintDoc":

                    foreach (var exam in selected)
                    {
                        // Every selected exam is set to Printing, with no check of its postal
                        // address.
                        exam.SendState = SendStates.Printing;
                        await Proxy.UpdateExamsAsync(exam);
                    }

                    needsRefresh = true;
                    break;

                case "Undeliverable":

                    foreach (var exam in selected)
                    {
                        // The newest log is picked with the same ordering as in "NotSending". It
                        // is changed in the exam's log list before the exam is saved.
                        exam.SendState = SendStates.ReturnedPrint;

                        SendLog log = exam.SendLogs?
                            .OrderByDescending(log => log.SendDateTime ?? DateTime.MinValue)
                            .ThenByDescending(log => log.SendLogID)
                            .FirstOrDefault();

                        // Only a newest log that records a successful print is rewritten as a
                        // failure. The exam itself is set to ReturnedPrint in every case.
                        if (log != null && log.SendState == SendStates.Printed)
                        {
                            log.SendState = SendStates.ReturnedPrint;
                            // The failure time is the local time of the server process.
                            log.FailureDate = DateTime.Now;
                            log.FailureReason = "Brief unzustellbar";
                        }

                        await Proxy.UpdateExamsAsync(exam);
                    }

                    needsRefresh = true;
                    break;
            }

            if (needsRefresh)
            {
                // The refresh reloads the rows so that the grid shows the stored states instead of
                // the edited in-memory objects.
                await _msGrid.Refresh(false);
            }

            if (missingEmail)
            {
                // The warning appears after the refresh. It covers any number of skipped rows
                // without naming them.
                ToastService.ShowToast(new ToastOption()
                {
                    Type = ToastType.Warning,
                    Title = "Aktualisierung teilweise fehlgeschlagen",
                    Content = "Einige Benachrichtigungen können nicht per E-Mail verschickt werden, da keine E-Mail-Adresse hinterlegt ist.<br/>Die betroffenen Benachrichtigungen wurden nicht geändert."
                });
            }
        }

        private void OnMaContextMenuOpen(ContextMenuOpenEventArgs<QuadeNoExam> args)
        {
            // This mirrors OnMsContextMenuOpen for the QuadeNoExam grid.
            args.ContextMenu.Items[0].Hidden = _maGrid.SelectedRecords.Count > 1;
        }

        /// <summary>
        /// ContextMenuClick
        /// </summary>
        /// <param name="args"></param>
        private async Task OnMaContextMenuClick(ContextMenuClickEventArgs<QuadeNoExam> args)
        {
            bool needsRefresh = false;
            bool missingEmail = false;

            var selected = _maGrid.SelectedRecords?.ToList() ?? new List<QuadeNoExam>();
            if (selected.Count == 0)
            {
                if (args.RowInfo?.RowData != null)
                {
                    selected.Add(args.RowInfo.RowData);
                }
            }

            switch (args.Item.Id)
            {
                case "CopySID":

                    // The case numbers are copied one per line, in selection order.
                    var sids = string.Join("\n", selected.Select(x => x.Screeningfallnummer));
                    await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", sids);
                    break;

                case "NotSending":

                    foreach (var exam in selected)
                    {
                        // As in the MammaSoftExam handler, the newest log's state wins, with
                        // NotSending when there is no log.
                        exam.SendState = exam.SendLogs?
                            .OrderByDescending(log => log.SendDateTime ?? DateTime.MinValue)
                            .ThenByDescending(log => log.SendLogID)
                            .FirstOrDefault()?.SendState ?? SendStates.NotSending;

                        await Proxy.UpdateExamsAsync(exam);
                    }

                    needsRefresh = true;
                    break;

                case "SendMail":

                    foreach (var exam in selected)
                    {
                        if (!string.IsNullOrEmpty(exam.Email))
                        {
                            exam.SendState = SendStates.Mailing;
                            await Proxy.UpdateExamsAsync(exam);
                        }
                        else
                        {
                            missingEmail = true;
                        }
                    }

                    needsRefresh = true;
                    break;

                case "PrintDoc":

                    foreach (var exam in selected)
                    {
                        exam.SendState = SendStates.Printing;
                        await Proxy.UpdateExamsAsync(exam);
                    }

                    needsRefresh = true;
                    break;

                case "Undeliverable":

                    foreach (var exam in selected)
                    {
                        // The state changes even when no printed log exists to rewrite.
                        exam.SendState = SendStates.ReturnedPrint;

                        SendLog log = exam.SendLogs?
                            .OrderByDescending(log => log.SendDateTime ?? DateTime.MinValue)
                            .ThenByDescending(log => log.SendLogID)
                            .FirstOrDefault();

                        // Only a newest log that records a successful print is rewritten. The exam
                        // is set to ReturnedPrint in every case.
                        if (log != null && log.SendState == SendStates.Printed)
                        {
                            log.SendState = SendStates.ReturnedPrint;
                            log.FailureDate = DateTime.Now;
                            log.FailureReason = "Brief unzustellbar";
                        }

                        await Proxy.UpdateExamsAsync(exam);
                    }

                    needsRefresh = true;
                    break;
            }

            if (needsRefresh)
            {
                await _maGrid.Refresh(false);
            }

            if (missingEmail)
            {
                ToastService.ShowToast(new ToastOption()
                {
                    Type = ToastType.Warning,
                    Title = "Aktualisierung teilweise fehlgeschlagen",
                    Content = "Einige Benachrichtigungen können nicht per E-Mail verschickt werden, da keine E-Mail-Adresse hinterlegt ist.<br/>Die betroffenen Benachrichtigungen wurden nicht geändert."
                });
            }
        }

        private async Task OnToolbarClick(Syncfusion.Blazor.Navigations.ClickEventArgs args)
        {
            if (args.Item.Id == "Refresh")
            {
                // The imports are reloaded before the grid, so the Import labels are up to date
                // when the rows render again.
                await LoadCsvImportsAsync();

                if(AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" && _msGrid != null)
                {
                    await _msGrid.Refresh(false);
                }
                else if(AppState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo" && _maGrid != null)
                {
                    await _maGrid.Refresh(false);
                }
            }

            // This resets the column choice, order and widths to the layout captured at the first
            // bind.
            if (args.Item.Id == "ResetColumns")
            {
                await ResetColumnsAsync();
            }
        }

        /// <summary>
        /// DataBoundHandler - erster Aufruf stellt Spaltenauswahl, Reihenfolge und Breiten wieder her
        /// </summary>
        /// <param name="args">DataBound-Ereignisdaten</param>
        private async Task DataBoundHandler(object args)
        {
            // The defaults must be captured before the saved state is restored. Otherwise the
            // capture would hold the user's layout, and a reset would reapply it.
            if (!_columnStateRestored)
            {
                _columnStateRestored = true;

                if (IsMammaSoft)
                {
                    _defaultColumns = await Services.GridColumnStateStore.CaptureAsync(_msGrid);
                    await Services.GridColumnStateStore.RestoreAsync(JSRuntime, ActiveGridId, _msGrid);
                }
                else
                {
                    _defaultColumns = await Services.GridColumnStateStore.CaptureAsync(_maGrid);
                    await Services.GridColumnStateStore.RestoreAsync(JSRuntime, ActiveGridId, _maGrid);
                }
            }

            // After a failed load, the failure text replaces every other message, and no link is
            // offered.
            if (_loadFailed)
            {
                _emptyRecordString = "Die Untersuchungen konnten nicht geladen werden.";
                _showSwitchToAllLink = false;

                return;
            }

            // An example: a search for "Müller" within the current range gives the range-specific
            // message plus the "alle" link. The range is empty only under "all" or after
            // SwitchToAllPeriod.
            bool hasSearchText = !string.IsNullOrWhiteSpace(_currentSearchText);
            bool hasDateRange = _loadedStartDate.HasValue || _loadedEndDate.HasValue;

            if (hasSearchText && hasDateRange)
            {
                _emptyRecordString = "Im ausgewählten Anzeigezeitraum konnte keine passende Untersuchung gefunden werden.";
                _showSwitchToAllLink = true;
            }
            else if (hasSearchText)
            {
                _emptyRecordString = "Es konnte keine passende Untersuchung gefunden werden.";
                _showSwitchToAllLink = false;
            }
            else if (hasDateRange)
            {
                _emptyRecordString = "Im ausgewählten Anzeigezeitraum gibt es keine Untersuchungen.";
            }
            else
            {
                _emptyRecordString = "Bisher wurden keine Untersuchungen importiert.";
                _showSwitchToAllLink = false;
            }
        }

        /// <summary>
        /// Datanbindung für das MammaSoft-Grid an das MammaSoft-Modell (API)
        /// </summary>
        public class MsCustomAdaptor : DataAdaptor
        {
            /// <summary>
            /// The constructor arguments fill the proxy and toast service, and reads and updates
            /// use them.
            /// </summary>
            public IObbeViaProxy Proxy { get; set; }

            public ToastService ToastService { get; set; }

            public MsCustomAdaptor(IObbeViaProxy proxy, ToastService toastService)
            {
                Proxy = proxy;
                ToastService = toastService;
            }

            /// <summary>
            /// Every request reloads the whole range and then processes it in memory: search, sort,
            /// filter, count, skip and take. The count is taken before paging, so the pager shows
            /// the total of matching rows.
            /// </summary>
            public override async Task<object> ReadAsync(DataManagerRequest dm, string key = null)
            {
                List<BaseExam> allExams;
                IEnumerable<MammaSoftExam> exams;

                try
                {
                    // Results
                    allExams = await Proxy.GetExamsAsync(string.Empty, _loadedStartDate, _loadedEndDate);
                    _loadFailed = false;
                }
                catch (Exception)
                {
                    // After a failure, the flag switches the empty-record text, and an empty
                    // result goes back in the shape the request asked for.
                    _loadFailed = true;
                    ToastService.ShowToast(new ToastOption()
                    {
                        Type = ToastType.Error,
                        Title = "Untersuchungen konnten nicht geladen werden",
                        Content = "Die Untersuchungen konnten aus der Datenbank nicht geladen werden. Bitte prüfen Sie das Datenbankschema."
                    });
                    IEnumerable<MammaSoftExam> emptyExams = Enumerable.Empty<MammaSoftExam>();

                    return dm.RequiresCounts
                        ? new DataResult { Result = emptyExams, Count = 0 }
                        : emptyExams;
                }

                // OfType keeps only MammaSoftExam rows and drops any other exam type the proxy
                // returns.
                exams = allExams.OfType<MammaSoftExam>();

                // Searching
                if (dm.Search != null && dm.Search.Count > 0)
                {
                    exams = DataOperations.PerformSearching(exams, dm.Search);
                }

                // Sorting
                if (dm.Sorted != null && dm.Sorted.Count > 0)
                {
                    exams = DataOperations.PerformSorting(exams, dm.Sorted);
                }

                // Filtering
                if (dm.Where != null && dm.Where.Count > 0)
                {
                    // The operator of the first predicate joins all the predicates.
                    exams = DataOperations.PerformFiltering(exams, dm.Where, dm.Where[0].Operator);
                }

                // Count
                int count = exams.Count();
                _totalRecordCount = count;

                // Paging
                if (dm.Skip != 0)
                {
                    exams = DataOperations.PerformSkip(exams, dm.Skip);
                }

                if (dm.Take != 0)
                {
                    exams = DataOperations.PerformTake(exams, dm.Take);
                }

                // When the grid asks for counts, the rows are wrapped in a DataResult together
                // with the total; otherwise the rows alone are returned.
                return dm.RequiresCounts
                    ? new DataResult { Result = exams, Count = count }
                    : exams;
            }

            public override async Task<object> UpdateAsync(DataManager DataManager, object Value, string KeyField, string Key)
            {
                // The edited row is saved as a BaseExam and returned to the grid. Exceptions from
                // the proxy are not caught here.
                await Proxy.UpdateExamsAsync(Value as BaseExam);
                return Value;
            }
        }

        /// <summary>
        /// Datenanbindung für das QuadeNo-Grid an das QuadeNo-Modell (CSV)
        /// </summary>
        public class MaCustomAdaptor : DataAdaptor
        {
            public IObbeViaProxy Proxy { get; set; }

            public ToastService ToastService { get; set; }

            public MaCustomAdaptor(IObbeViaProxy proxy, ToastService toastService)
            {
                Proxy = proxy;
                ToastService = toastService;
            }

            /// <summary>
            /// This works like the MammaSoftExam adaptor, except that it keeps QuadeNoExam rows. It
            /// writes the same static total and failure flag.
            /// </summary>
            public override async Task<object> ReadAsync(DataManagerRequest dm, string key = null)
            {
                List<BaseExam> allExams;
                IEnumerable<QuadeNoExam> exams;

                try
                {
                    // Results
                    allExams = await Proxy.GetExamsAsync(string.Empty, _loadedStartDate, _loadedEndDate);
                    _loadFailed = false;
                }
                catch (Exception)
                {
                    _loadFailed = true;
                    ToastService.ShowToast(new ToastOption()
                    {
                        Type = ToastType.Error,
                        Title = "Untersuchungen konnten nicht geladen werden",
                        Content = "Die Untersuchungen konnten aus der Datenbank nicht geladen werden. Bitte prüfen Sie das Datenbankschema."
                    });
                    IEnumerable<QuadeNoExam> emptyExams = Enumerable.Empty<QuadeNoExam>();

                    return dm.RequiresCounts
                        ? new DataResult { Result = emptyExams, Count = 0 }
                        : emptyExams;
                }

                // OfType keeps only QuadeNoExam rows out of the exams loaded for the range.
                exams = allExams.OfType<QuadeNoExam>();

                // Searching
                if (dm.Search != null && dm.Search.Count > 0)
                {
                    exams = DataOperations.PerformSearching(exams, dm.Search);
                }

                // Sorting
                if (dm.Sorted != null && dm.Sorted.Count > 0)
                {
                    exams = DataOperations.PerformSorting(exams, dm.Sorted);
                }

                // Filtering
                if (dm.Where != null && dm.Where.Count > 0)
                {
                    exams = DataOperations.PerformFiltering(exams, dm.Where, dm.Where[0].Operator);
                }

                // Count
                int count = exams.Count();
                _totalRecordCount = count;

                // Paging
                if (dm.Skip != 0)
                {
                    exams = DataOperations.PerformSkip(exams, dm.Skip);
                }

                if (dm.Take != 0)
                {
                    exams = DataOperations.PerformTake(exams, dm.Take);
                }

                return dm.RequiresCounts
                    ? new DataResult { Result = exams, Count = count }
                    : exams;
            }

            public override async Task<object> UpdateAsync(DataManager DataManager, object Value, string KeyField, string Key)
            {
                // The row is saved through the proxy and returned as it is. UpdateAsync does not
                // reload the row after saving.
                await Proxy.UpdateExamsAsync(Value as BaseExam);
                return Value;
            }
        }

        #endregion event handler
    }
}
