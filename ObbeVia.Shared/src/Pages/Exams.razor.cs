/*
 * Builds the imported-exams page in code: one Syncfusion grid, chosen by the configured screening
 * system, and a modal dialog for picking a date range. Each grid reads its rows through a nested
 * custom adaptor, which calls the proxy with the static loaded start and end dates and then
 * searches, sorts, filters and pages the result in memory. The period drop-down and the dialog
 * only change those static dates and then refresh the active grid, so the adaptor reads again.
 * Context-menu actions set SendState on the selected exams, save each one through the proxy and
 * refresh the grid. OnInitializedAsync fills the toolbar, context menu, default period and preset
 * ranges that the grid and dialog read when they render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.SplitButtons;
using System.Linq.Expressions;

namespace ObbeVia.Shared.Pages
{
    /// <summary>
    /// Served at /exams. The markup is built by hand in BuildRenderTree, so each element gets the
    /// CssScope attribute explicitly for the scoped styles to match.
    /// </summary>
    [Route("/exams")]
    public class Exams : ComponentBase
    {
        [Inject]
        private ToastService ToastService { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Used by the context-menu handlers to save changed exams. The adaptors do not use this
        /// property; each gets its own proxy through its constructor.
        /// </summary>
        [Inject]
        private IObbeViaProxy Proxy { get; set; }

        /// <summary>
        /// Supplies the screening system name and the archive and retention day counts, and
        /// receives the help path for this page during initialization.
        /// </summary>
        [Inject]
        private IAppState AppState { get; set; }

        private bool _isLoading = true;
        /// <summary>
        /// Text of the grid's empty-record template. It reads as a loading message until
        /// DataBoundHandler replaces it after the grid has bound data once, so an empty result is
        /// not shown as still loading.
        /// </summary>
        private string _emptyRecordString = "Bitte warten... Daten werden geladen...";
        /// <summary>
        /// The date window the adaptors query, where null means no bound on that side. They are
        /// static so the nested adaptor classes, which the data manager creates on its own, can
        /// read them without a page reference; as static fields they are shared by every instance
        /// of this page in the process.
        /// </summary>
        private static DateOnly? _loadedStartDate;
        private static DateOnly? _loadedEndDate;
        private DateTime NullDateStart { get; set; } = new DateTime(1900, 1, 1);
        private DateTime NullDateEnd { get; set; } = new DateTime(2099, 12, 31);
        /// <summary>
        /// Text and icon of the period drop-down button. changePeriod and OnPeriodDialogOk
        /// overwrite them, and the toolbar template reads them again on the next render.
        /// </summary>
        private string activePeriod = "aktuelle";
        private string activePeriodIcon = "fa-sharp-duotone fa-light fa-calendar-check";
        /// <summary>
        /// Label of the "current" menu entry. OnInitializedAsync adds the day count, so with 365
        /// archive days it reads "aktuelle (365 Tage)".
        /// </summary>
        private string currentPeriodText = "aktuelle";

        /// <summary>
        /// Only one of the two grids is rendered, so the other reference stays null. Focus and
        /// refresh code checks both the setting and the reference before use.
        /// </summary>
        private SfGrid<MammaSoftExam>? _msGrid;
        private SfGrid<QuadeNoExam>? _maGrid;
        public Type? _gridType = typeof(BaseExam);
        private SfDialog? _periodDialog;
        private SfDateRangePicker<DateOnly?>? _dateRangePicker;
        /// <summary>
        /// Two-way bound to the date range picker. They hold the range the user has picked but not
        /// confirmed, while the static loaded dates hold the range the adaptors actually query.
        /// </summary>
        private DateOnly? _selectedStartDate;
        private DateOnly? _selectedEndDate;

        /// <summary>
        /// Passed to each grid as its toolbar. It is null until OnInitializedAsync assigns it, so
        /// it must be set before the grid renders.
        /// </summary>
        public List<object> ToolbarItems;
        private readonly ItemModel _toolbarPeriodLabel = new ItemModel()
        {
            Text = "Zeitraum:",
            Id = "periodLabel",
            Disabled = true,
            CssClass = "toolbar-label"
        };

        /// <summary>
        /// Icon classes for each send state, looked up by casting SendStates to int. The order must
        /// follow the enum's numeric values, and every value the enum can hold must fall within
        /// these eight entries, or the lookup throws.
        /// </summary>
        public string[] SendStateIcons =
        {
            "fa-ban",
            "fa-envelope red",
            "fa-envelope red",
            "fa-print red",
            "fa-envelope-circle-check green",
            "fa-print green",
            "fa-envelope grey",
            "fa-print grey",
        };
        /// <summary>
        /// Context-menu items for the grid. The handlers find actions by the Id of each entry, and
        /// the open handlers treat the entry at index 0 as the edit command.
        /// </summary>
        private List<object> contextMenu = new List<object>();

        /// <summary>
        /// Reference dates computed once in OnInitializedAsync from the clock at page load. They
        /// keep the time of day of that moment and do not move while the page stays open.
        /// </summary>
        private DateTime LastMonth { get; set; }
        private DateTime WeekStart { get; set; }
        private DateTime WeekEnd { get; set; }
        private DateTime MonthStart { get; set; }
        private DateTime MonthEnd { get; set; }
        private DateTime LastMonthStart { get; set; }
        private DateTime LastMonthEnd { get; set; }
        private DateTime ArchiveDate { get; set; }
        private DateTime RetentionDate { get; set; }
        /// <summary>
        /// Day-of-week number at page load, used as the offset back to the start of the week.
        /// </summary>
        private int Days { get; set; }

        #region Layout
        /// <summary>
        /// Added as a bare attribute to every element this page builds, so scoped CSS rules that
        /// select on this attribute match the page's markup.
        /// </summary>
        private const string CssScope = "b-682bytqbki";

        /// <summary>
        /// Describes one data column in the grid: the bound property name, German header text,
        /// pixel width as a string, whether it starts visible and whether it holds a date.
        /// </summary>
        private sealed class ExamColumn
        {
            public ExamColumn(string field, string headerText, string width, bool visible, bool isDate = false)
            {
                Field = field;
                HeaderText = headerText;
                Width = width;
                Visible = visible;
                IsDate = isDate;
            }

            public string Field { get; }
            public string HeaderText { get; }
            public string Width { get; }
            public bool Visible { get; }
            public bool IsDate { get; }
        }

        /// <summary>
        /// Column layout for MammaSoft exams, shown after the three fixed columns BuildColumns adds
        /// first. Each Field must name a property of MammaSoftExam for the grid to bind it. Entries
        /// with Visible false start hidden and can be shown through the column chooser.
        /// </summary>
        private static readonly ExamColumn[] MammaSoftColumns =
        {
            new ExamColumn("Email", "E-Mail", "180", true),
            new ExamColumn("ScreeningID", "Screening-ID", "135", true),
            new ExamColumn("Titel", "Titel", "85", true),
            new ExamColumn("Vorname", "Vorname", "120", true),
            new ExamColumn("Nachname", "Nachname", "200", true),
            new ExamColumn("Namenszusatz", "Namenszusatz", "100", true),
            new ExamColumn("StrasseHausnummer", "Straße/Hausnr.", "200", true),
            new ExamColumn("PLZ", "PLZ", "80", true),
            new ExamColumn("Wohnort", "Wohnort", "200", true),
            new ExamColumn("Teilort", "Teilort", "100", true),
            new ExamColumn("Geburtsdatum", "Geburtsdatum", "145", true, true),
            new ExamColumn("Untersuchungsdatum", "Untersuchungsdatum", "140", true, true),
            new ExamColumn("MEName", "ME-Name", "120", true),
            new ExamColumn("AnzahlVerwandteMitMammakarzinom", "Verwandte Mammakarzinom", "100", false),
            new ExamColumn("AnzahlVerwandteMitOvarialkarzinom", "Verwandte Ovarialkarzinom", "100", false),
            new ExamColumn("DruesenkoerperdichteRechts", "Drüsenkörperdichte rechts", "120", false),
            new ExamColumn("DruesenkoerperdichteLinks", "Drüsenkörperdichte links", "120", false),
            new ExamColumn("Erstbefund", "Erstbefund", "120", false),
            new ExamColumn("Zweitbefund", "Zweitbefund", "120", false),
            new ExamColumn("Supervision", "Supervision", "120", false),
            new ExamColumn("Konsensuskonferenz", "Konsensuskonferenz", "120", false),
            new ExamColumn("Abklaerungstermin", "Abklärungstermin", "120", false, true),
            new ExamColumn("HAErgebnismitteilung", "HA-Ergebnismitteilung", "120", false),
            new ExamColumn("HATitel", "HA-Titel", "80", false),
            new ExamColumn("HAVorname", "HA-Vorname", "120", false),
            new ExamColumn("HANachname", "HA-Nachname", "120", false),
            new ExamColumn("HANamenszusatz", "HA-Namenszusatz", "100", false),
            new ExamColumn("HAAnredeKollegial", "HA-Anrede kollegial", "120", false),
            new ExamColumn("HAAnredeFoermlich", "HA-Anrede förmlich", "120", false),
            new ExamColumn("HATelefon", "HA-Telefon", "120", false),
            new ExamColumn("HAFax", "HA-Fax", "120", false),
            new ExamColumn("HAMail", "HA-Mail", "180", false),
            new ExamColumn("HAStrasseHausnummer", "HA-Straße/Hausnr.", "150", false),
            new ExamColumn("HAPLZ", "HA-PLZ", "80", false),
            new ExamColumn("HAOrt", "HA-Ort", "120", false),
            new ExamColumn("FAErgebnismitteilung", "FA-Ergebnismitteilung", "120", false),
            new ExamColumn("FATitel", "FA-Titel", "80", false),
            new ExamColumn("FAVorname", "FA-Vorname", "120", false),
            new ExamColumn("FANachname", "FA-Nachname", "120", false),
            new ExamColumn("FANamenszusatz", "FA-Namenszusatz", "100", false),
            new ExamColumn("FAAnredeKollegial", "FA-Anrede kollegial", "120", false),
            new ExamColumn("FAAnredeFoermlich", "FA-Anrede förmlich", "120", false),
            new ExamColumn("FATelefon", "FA-Telefon", "120", false),
            new ExamColumn("FAFax", "FA-Fax", "120", false),
            new ExamColumn("FAMail", "FA-Mail", "180", false),
            new ExamColumn("FAStrasseHausnummer", "FA-Straße/Hausnr.", "150", false),
            new ExamColumn("FAPLZ", "FA-PLZ", "80", false),
            new ExamColumn("FAOrt", "FA-Ort", "120", false),
            new ExamColumn("EmpfehlungRechts1", "Empfehlung rechts 1", "120", false),
            new ExamColumn("EmpfehlungRechts2", "Empfehlung rechts 2", "120", false),
            new ExamColumn("EmpfehlungLinks1", "Empfehlung links 1", "120", false),
            new ExamColumn("EmpfehlungLinks2", "Empfehlung links 2", "120", false),
            new ExamColumn("HAStandortName", "HA-Standort", "120", false),
            new ExamColumn("FAStandortName", "FA-Standort", "120", false),
            new ExamColumn("Adresszusatz", "Adresszusatz", "120", true),
        };

        /// <summary>
        /// Column layout for QuadeNo exams, used the same way as MammaSoftColumns; each Field must
        /// name a property of QuadeNoExam.
        /// </summary>
        private static readonly ExamColumn[] QuadeNoColumns =
        {
            new ExamColumn("Email", "E-Mail", "180", true),
            new ExamColumn("Screeningfallnummer", "Screeningfallnummer", "120", true),
            new ExamColumn("TeilnehmerinTitel", "Titel", "80", true),
            new ExamColumn("TeilnehmerinVornamen", "Vornamen", "120", true),
            new ExamColumn("TeilnehmerinNachname", "Nachname", "120", true),
            new ExamColumn("TeilnehmerinStrasseHausnummer", "Straße/Hausnr.", "150", true),
            new ExamColumn("TeilnehmerinAnschriftenzusatz", "Anschriftenzusatz", "120", true),
            new ExamColumn("TeilnehmerinPLZ", "PLZ", "80", true),
            new ExamColumn("TeilnehmerinOrt", "Ort", "120", true),
            new ExamColumn("AufnahmeDatum", "Aufnahmedatum", "140", true, true),
            new ExamColumn("Mammographieeinheit", "Mammographieeinheit", "120", true),
        };

        /// <summary>
        /// Builds the page root: a scoped div with a heading, the grid for the configured screening
        /// system and the hidden period dialog.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "exams");
            // Adding an attribute with only a name renders it as a bare attribute, which is how
            // the scope marker is attached.
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, $"<h3 {CssScope}>Importierte Untersuchungen</h3>");
            // Any setting other than "MammaSoft" gets the QuadeNo grid here, but the focus and
            // refresh code only matches "QuadeNo" exactly.
            if (AppState?.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
            {
                // Each region starts its own numbering, so the sequence numbers inside
                // BuildExamGrid can start at 0 without clashing with the numbers used here. The
                // two branches use different region numbers, so the renderer treats the two grids
                // as different content.
                builder.OpenRegion(4);
                BuildExamGrid<MammaSoftExam>(builder, typeof(MsCustomAdaptor), OnMsContextMenuOpen, OnMsContextMenuClick, true, MammaSoftColumns, grid => _msGrid = grid);
                builder.CloseRegion();
            }
            else
            {
                builder.OpenRegion(5);
                BuildExamGrid<QuadeNoExam>(builder, typeof(MaCustomAdaptor), OnMaContextMenuOpen, OnMaContextMenuClick, false, QuadeNoColumns, grid => _maGrid = grid);
                builder.CloseRegion();
            }
            // The dialog is always rendered, hidden, so that _periodDialog is captured and
            // changePeriod can show it later.
            builder.OpenRegion(6);
            BuildPeriodDialog(builder);
            builder.CloseRegion();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds one grid for the exam type TExam. It wires a custom data adaptor, the
        /// context-menu and data-bound events, editing, filtering, paging, selection, the empty and
        /// detail templates and the columns. isMammaSoft changes how the send state is shown, and
        /// captureGrid stores the grid reference in the matching field.
        /// </summary>
        private void BuildExamGrid<TExam>(RenderTreeBuilder builder, Type adaptorType,
            Action<ContextMenuOpenEventArgs<TExam>> onContextMenuOpen,
            Func<ContextMenuClickEventArgs<TExam>, Task> onContextMenuClick,
            bool isMammaSoft, ExamColumn[] columns, Action<SfGrid<TExam>> captureGrid)
            where TExam : BaseExam
        {
            builder.OpenComponent<SfGrid<TExam>>(0);
            builder.AddComponentParameter(1, "Height", "100%");
            builder.AddComponentParameter(2, "ShowColumnChooser", true);
            // Reads ToolbarItems when the grid renders, so OnInitializedAsync must already have
            // filled it.
            builder.AddComponentParameter(3, "Toolbar", ToolbarItems);
            builder.AddComponentParameter(4, "AllowFiltering", true);
            builder.AddComponentParameter(5, "AllowPaging", true);
            builder.AddComponentParameter(6, "AllowResizing", true);
            builder.AddComponentParameter(7, "AllowSorting", true);
            // Paging is used instead of virtualization, so the adaptor gets Skip and Take values
            // for the current page of 100 rows.
            builder.AddComponentParameter(8, "EnableVirtualization", false);
            builder.AddComponentParameter(9, "ClipMode", Syncfusion.Blazor.Grids.ClipMode.EllipsisWithTooltip);
            builder.AddComponentParameter(10, "ContextMenuItems", contextMenu);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<SfDataManager>(0);
                // The adaptor is given as a type, so the data manager creates it and injects
                // IObbeViaProxy through its constructor.
                gridBuilder.AddComponentParameter(1, "AdaptorInstance", adaptorType);
                // The custom adaptor mode sends every read and update through the adaptor's
                // ReadAsync and UpdateAsync instead of a remote URL.
                gridBuilder.AddComponentParameter(2, "Adaptor", Adaptors.CustomAdaptor);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridEvents<TExam>>(3);
                gridBuilder.AddComponentParameter(4, "ContextMenuOpen", EventCallback.Factory.Create<ContextMenuOpenEventArgs<TExam>>(this, onContextMenuOpen));
                gridBuilder.AddComponentParameter(5, "ContextMenuItemClicked", EventCallback.Factory.Create<ContextMenuClickEventArgs<TExam>>(this, onContextMenuClick));
                // Fires each time the grid binds data. The handler only changes the empty-record
                // text, so the loading message is shown only until the first bind.
                gridBuilder.AddComponentParameter(6, "DataBound", EventCallback.Factory.Create<object>(this, DataBoundHandler));
                gridBuilder.CloseComponent();

                // Normal edit mode edits a row inline. Saving an edit goes through the adaptor's
                // UpdateAsync, which stores the exam through the proxy.
                gridBuilder.OpenComponent<GridEditSettings>(7);
                gridBuilder.AddComponentParameter(8, "AllowEditing", true);
                gridBuilder.AddComponentParameter(9, "AllowDeleting", true);
                gridBuilder.AddComponentParameter(10, "AllowAdding", true);
                gridBuilder.AddComponentParameter(11, "Mode", Syncfusion.Blazor.Grids.EditMode.Normal);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridFilterSettings>(12);
                // The Excel-style filter sends its conditions to the adaptor as Where predicates
                // in the data request.
                gridBuilder.AddComponentParameter(13, "Type", Syncfusion.Blazor.Grids.FilterType.Excel);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridPageSettings>(14);
                gridBuilder.AddComponentParameter(15, "PageSize", 100);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridSelectionSettings>(16);
                gridBuilder.AddComponentParameter(17, "Mode", Syncfusion.Blazor.Grids.SelectionMode.Cell);
                gridBuilder.AddComponentParameter(18, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridTemplates>(19);
                // Shown when the grid has no rows. It reads _emptyRecordString at render time, so
                // it follows the change made in DataBoundHandler.
                gridBuilder.AddAttribute(20, "EmptyRecordTemplate", (RenderFragment<EmptyRecordTemplateContext>)(context => emptyBuilder =>
                {
                    emptyBuilder.OpenElement(0, "span");
                    emptyBuilder.AddAttribute(1, CssScope);
                    emptyBuilder.AddContent(2, _emptyRecordString);
                    emptyBuilder.CloseElement();
                }));
                // The expanded row shows its send history. The row object is cast to TExam; if the
                // cast fails, BuildSendLogDetails gets null and shows the "not sent yet" text.
                gridBuilder.AddAttribute(21, "DetailTemplate", (RenderFragment<object>)(context => detailBuilder =>
                    BuildSendLogDetails(detailBuilder, context as TExam, isMammaSoft)));
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridColumns>(22);
                gridBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(columnsBuilder =>
                    BuildColumns(columnsBuilder, isMammaSoft, columns)));
                gridBuilder.CloseComponent();
            }));
            // Stores the grid instance each time it renders, through the capture action that
            // writes _msGrid or _maGrid.
            builder.AddComponentReferenceCapture(12, component => captureGrid((SfGrid<TExam>)component));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the send history of one exam as a list, one item per log with a state icon, the
        /// send time and a state text. With a null exam or no logs it renders a single notice that
        /// nothing has been printed or mailed yet.
        /// </summary>
        private void BuildSendLogDetails(RenderTreeBuilder builder, BaseExam? exam, bool isMammaSoft)
        {
            var sendLogs = exam?.SendLogs;
            if (sendLogs != null && sendLogs.Count > 0)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "detail-view");
                builder.AddAttribute(2, CssScope);
                builder.OpenElement(3, "ul");
                builder.AddAttribute(4, CssScope);
                // Every iteration reuses the same sequence numbers, which Blazor expects for
                // content built in a loop.
                foreach (var log in sendLogs)
                {
                    builder.OpenElement(5, "li");
                    builder.AddAttribute(6, CssScope);
                    builder.OpenElement(7, "span");
                    // The icon comes from SendStateIcons indexed by the log's own state, so each
                    // log shows the state it recorded rather than the exam's current state.
                    builder.AddAttribute(8, "class", "fa-sharp-duotone fa-light " + SendStateIcons[(int)log.SendState] + " pe-2");
                    builder.AddAttribute(9, CssScope);
                    builder.CloseElement();
                    builder.OpenElement(10, "span");
                    builder.AddAttribute(11, "class", "log-date");
                    builder.AddAttribute(12, CssScope);
                    // Formatted with the current culture's default date and time format.
                    builder.AddContent(13, log.SendDateTime.ToString());
                    builder.CloseElement();
                    builder.AddMarkupContent(14, " - ");
                    builder.OpenElement(15, "span");
                    builder.AddAttribute(16, "class", "log-status");
                    builder.AddAttribute(17, CssScope);
                    // Only MammaSoft passes the log so the text can include log details. QuadeNo
                    // always gets the plain state text.
                    builder.AddContent(18, log.SendState.ToDisplayString(isMammaSoft ? log : null));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                return;
            }
            // Reached when the exam is null or has no send logs.
            builder.AddMarkupContent(19, $"<div class=\"detail-view\" {CssScope}>Die Benachrichtigung für diese Untersuchung wurde bisher weder gedruckt noch per E-Mail versendet.</div>");
        }

        /// <summary>
        /// Adds three fixed columns (hidden exam ID, hidden import ID and the send-state icon) and
        /// then one column for each entry in the given layout array.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder, bool isMammaSoft, ExamColumn[] columns)
        {
            // Key column for the grid. Editing and updates identify rows by this field, so it must
            // stay the primary key even though it is hidden.
            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "Field", "ExamID");
            builder.AddComponentParameter(2, "IsIdentity", true);
            builder.AddComponentParameter(3, "IsPrimaryKey", true);
            builder.AddComponentParameter(4, "HeaderText", "ID");
            builder.AddComponentParameter(5, "Width", "80");
            builder.AddComponentParameter(6, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
            builder.AddComponentParameter(7, "Visible", false);
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(8);
            builder.AddComponentParameter(9, "Field", "CsvImportID");
            builder.AddComponentParameter(10, "HeaderText", "Import-ID");
            builder.AddComponentParameter(11, "Width", "100");
            builder.AddComponentParameter(12, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
            builder.AddComponentParameter(13, "Visible", false);
            builder.CloseComponent();

            // Status column: shows only an icon for the send state, cannot be edited and filters
            // with a checkbox list.
            builder.OpenComponent<GridColumn>(14);
            builder.AddComponentParameter(15, "Field", "SendState");
            builder.AddComponentParameter(16, "HeaderText", "Status");
            builder.AddComponentParameter(17, "Width", "80");
            builder.AddComponentParameter(18, "Visible", true);
            builder.AddComponentParameter(19, "AllowEditing", false);
            // A checkbox filter lists the distinct state values, and the FilterItemTemplate below
            // turns each one into readable text.
            builder.AddComponentParameter(20, "FilterSettings", new FilterSettings() { Type = Syncfusion.Blazor.Grids.FilterType.CheckBox });
            builder.AddAttribute(21, "Template", (RenderFragment<object>)(context => statusBuilder =>
            {
                var exam = context as BaseExam;
                statusBuilder.OpenElement(0, "span");
                if (isMammaSoft)
                    statusBuilder.AddAttribute(1, "title", exam != null ? exam.SendState.ToDisplayString(null) : null);
                statusBuilder.AddAttribute(2, "class", "fa-sharp-duotone fa-light " + SendStateIcons[(int)exam.SendState]);
                statusBuilder.AddAttribute(3, CssScope);
                statusBuilder.CloseElement();
            }));
            // Filter checkbox entries arrive with the state as its enum name string. It is parsed
            // back to SendStates so the list shows the same display text as the tooltips.
            builder.AddAttribute(22, "FilterItemTemplate", (RenderFragment<object>)(context => filterBuilder =>
            {
                var filterContext = context as FilterItemTemplateContext;
                string stateText = ((SendStates)Enum.Parse(typeof(SendStates), (string)filterContext?.Value)).ToDisplayString(null);
                filterBuilder.AddContent(0, stateText);
            }));
            builder.CloseComponent();

            // Date columns use the short date format "d" and the DateOnly column type, so they are
            // shown and filtered as dates without a time part.
            foreach (var column in columns)
            {
                builder.OpenComponent<GridColumn>(23);
                builder.AddComponentParameter(24, "Field", column.Field);
                builder.AddComponentParameter(25, "HeaderText", column.HeaderText);
                if (column.IsDate)
                    builder.AddComponentParameter(26, "Format", "d");
                builder.AddComponentParameter(27, "Width", column.Width);
                if (column.IsDate)
                    builder.AddComponentParameter(28, "Type", Syncfusion.Blazor.Grids.ColumnType.DateOnly);
                builder.AddComponentParameter(29, "Visible", column.Visible);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders the "Anzeige:" label and the period drop-down used as a toolbar item. The button
        /// shows the current activePeriod text and icon, and choosing an entry calls changePeriod.
        /// </summary>
        private void BuildPeriodToolbarTemplate(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, CssScope);
            builder.AddMarkupContent(2, $"<div style=\"display:inline;font-size:.9rem;padding-right:10px;margin-top:6px;\" {CssScope}>Anzeige:</div>");
            builder.OpenComponent<SfDropDownButton>(3);
            builder.AddComponentParameter(4, "Content", activePeriod);
            builder.AddComponentParameter(5, "IconCss", activePeriodIcon);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<DropDownButtonEvents>(0);
                buttonBuilder.AddComponentParameter(1, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs>(this, changePeriod));
                buttonBuilder.CloseComponent();
                buttonBuilder.OpenComponent<DropDownMenuItems>(2);
                buttonBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(itemsBuilder =>
                {
                    // These Ids are what changePeriod matches on; the displayed text is only
                    // copied into the button label.
                    AddPeriodMenuItem(itemsBuilder, "current", currentPeriodText, "fa-sharp-duotone fa-light fa-calendar-check");
                    AddPeriodMenuItem(itemsBuilder, "all", "alle", "fa-sharp-duotone fa-light fa-eye");
                    AddPeriodMenuItem(itemsBuilder, "archived", "archivierte", "fa-sharp-duotone fa-light fa-eye-slash");
                    AddPeriodMenuItem(itemsBuilder, "delete", "zu löschen", "fa-sharp-duotone fa-light fa-circle-x");
                    AddPeriodMenuItem(itemsBuilder, "custom", "Zeitraum wählen", "fa-sharp-duotone fa-light fa-calendar");
                }));
                buttonBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Adds one entry to the period drop-down, given its Id for changePeriod, its label and its
        /// icon.
        /// </summary>
        private static void AddPeriodMenuItem(RenderTreeBuilder builder, string id, string text, string iconCss)
        {
            builder.OpenComponent<DropDownMenuItem>(0);
            builder.AddComponentParameter(1, "Id", id);
            builder.AddComponentParameter(2, "Text", text);
            builder.AddComponentParameter(3, "IconCss", iconCss);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the modal period dialog, hidden at first. changePeriod shows it for the custom
        /// entry, and the OK and cancel handlers hide it.
        /// </summary>
        private void BuildPeriodDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Header", "Zeitraum auswählen");
            builder.AddComponentParameter(2, "Width", "400px");
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "ShowCloseIcon", true);
            builder.AddComponentParameter(5, "Visible", false);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(0);
                // Method groups are converted to RenderFragment, so the content and footer are
                // rebuilt from the current field values on each render.
                dialogBuilder.AddAttribute(1, "Content", (RenderFragment)BuildPeriodDialogContent);
                dialogBuilder.AddAttribute(2, "FooterTemplate", (RenderFragment)BuildPeriodDialogFooter);
                dialogBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(7, component => _periodDialog = (SfDialog)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Dialog body with an instruction and a date range picker bound to the selected start and
        /// end dates, plus the three preset ranges computed in OnInitializedAsync.
        /// </summary>
        private void BuildPeriodDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "padding: 20px;");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, $"<p {CssScope}>Bitte wählen Sie einen Zeitraum, für die Sie Untersuchungen anzeigen möchten:</p>");
            builder.OpenComponent<SfDateRangePicker<DateOnly?>>(4);
            builder.AddComponentParameter(5, "Placeholder", "Zeitraum auswählen");
            builder.AddComponentParameter(6, "Format", "dd.MM.yyyy");
            builder.AddComponentParameter(7, "StartDate", _selectedStartDate);
            // The changed callbacks write the picked value straight into the field, so the field
            // always holds the picker's current start and end.
            builder.AddComponentParameter(8, "StartDateChanged", EventCallback.Factory.Create<DateOnly?>(this, value => { _selectedStartDate = value; }));
            // The expressions point the picker at the bound fields, as the two-way binding pattern
            // expects.
            builder.AddComponentParameter(9, "StartDateExpression", (Expression<Func<DateOnly?>>)(() => _selectedStartDate));
            builder.AddComponentParameter(10, "EndDate", _selectedEndDate);
            builder.AddComponentParameter(11, "EndDateChanged", EventCallback.Factory.Create<DateOnly?>(this, value => { _selectedEndDate = value; }));
            builder.AddComponentParameter(12, "EndDateExpression", (Expression<Func<DateOnly?>>)(() => _selectedEndDate));
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(pickerBuilder =>
            {
                pickerBuilder.OpenComponent<DateRangePickerPresets>(0);
                pickerBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(presetsBuilder =>
                {
                    // Preset bounds are the week, month and last-month dates from page load, so
                    // they keep the time of day from that moment.
                    AddDateRangePreset(presetsBuilder, "Diese Woche", WeekStart, WeekEnd);
                    AddDateRangePreset(presetsBuilder, "Dieser Monat", MonthStart, MonthEnd);
                    AddDateRangePreset(presetsBuilder, "Letzter Monat", LastMonthStart, LastMonthEnd);
                }));
                pickerBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(14, component => _dateRangePicker = (SfDateRangePicker<DateOnly?>)component);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Adds one labeled preset range to the date range picker.
        /// </summary>
        private static void AddDateRangePreset(RenderTreeBuilder builder, string label, DateTime start, DateTime end)
        {
            builder.OpenComponent<DateRangePickerPreset>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Start", start);
            builder.AddComponentParameter(3, "End", end);
            builder.CloseComponent();
        }

        /// <summary>
        /// Footer with a cancel button and a primary OK button that call the dialog's cancel and OK
        /// handlers.
        /// </summary>
        private void BuildPeriodDialogFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; gap: 10px; justify-content: flex-end;");
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<SfButton>(3);
            builder.AddComponentParameter(4, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnPeriodDialogCancel));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Abbrechen")));
            builder.CloseComponent();
            builder.OpenComponent<SfButton>(6);
            builder.AddComponentParameter(7, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnPeriodDialogOk));
            builder.AddComponentParameter(8, "CssClass", "e-primary");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "OK")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        #endregion

        /// <summary>
        /// Sets up the page before the grid is built: the help path, the default period and its
        /// label, the toolbar, the context menu and the reference dates for the presets and the
        /// archive and deletion views. The base call completes at once, so all of this is done
        /// before the first render reads these fields.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            AppState.HelpURL = "Help/Exams";
            // A non-positive archive day count is replaced by 365, so the default window always
            // covers at least one day.
            var archiveDays = AppState.Settings.DatabaseSettings.ArchiveDays;
            if (archiveDays <= 0)
                archiveDays = 365;
            // The window includes today. With 365 archive days the start is today minus 364 days
            // and the end is today, giving 365 days in all.
            _selectedStartDate = DateOnly.FromDateTime(DateTime.Now.AddDays(-(archiveDays - 1)));
            _selectedEndDate = DateOnly.FromDateTime(DateTime.Now);
            // Copies the default range into the static query bounds, so the adaptors' first read
            // and the dialog start with the same range.
            _loadedStartDate = _selectedStartDate;
            _loadedEndDate = _selectedEndDate;
            currentPeriodText = $"aktuelle ({archiveDays} Tage)";
            activePeriod = currentPeriodText;

            // Toolbar with the period drop-down built by BuildPeriodToolbarTemplate and the grid's
            // built-in column chooser.
            ToolbarItems = new List<object>
            {
                new ToolbarItem
                {
                    Template = BuildPeriodToolbarTemplate,
                    Id = "periodButton"
                },
                "ColumnChooser"
            };

            ContextMenuItemModel copySIdCommand = new ContextMenuItemModel()
            {
                Text = $"{(AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" ? "Screening-ID" : "Fallnummer" )} kopieren",
                IconCss = "fa-sharp-duotone fa-light fa-copy grey",
                Target = ".e-content",
                Id = "CopySID",
            };
            // Each Id here is matched in the click handlers. "Edit" has to stay first, because the
            // open handlers hide index 0 when more than one row is selected.
            contextMenu = new List<object>() {
                "Edit",
                copySIdCommand,
                new ContextMenuItemModel()
                {
                    Separator = true,
                },
                new ContextMenuItemModel
                {
                    Text = "nicht verschicken",
                    IconCss = "fa-sharp-duotone fa-light fa-ban",
                    Target = ".e-content",
                    Id = "NotSending",
                },
                new ContextMenuItemModel
                {
                    Text = "per E-Mail versenden",
                    IconCss = "fa-sharp-duotone fa-light fa-envelope grey",
                    Target = ".e-content",
                    Id = "SendMail",
                },
                new ContextMenuItemModel
                {
                    Text = "per Brief versenden",
                    IconCss = "fa-sharp-duotone fa-light fa-print grey",
                    Target = ".e-content",
                    Id = "PrintDoc",
                },
                new ContextMenuItemModel()
                {
                    Separator = true,
                },
                new ContextMenuItemModel
                {
                    Text = "Brief unzustellbar",
                    IconCss = "fa-sharp-duotone fa-light fa-circle-x",
                    Target = ".e-content",
                    Id = "Undeliverable",
                },
            };
            var date = DateTime.Now;
            // DayOfWeek numbers Sunday as 0, so weeks here run Sunday to Saturday.
            Days = (int)date.DayOfWeek;
            date = DateTime.Now;
            LastMonth = date.AddMonths(-1);
            date = DateTime.Now;
            // On a Wednesday (day 3) WeekStart is three days back, the Sunday, and WeekEnd is six
            // days after that, the Saturday.
            WeekStart = date.AddDays(-Days);
            date = WeekStart;
            WeekEnd = date.AddDays(6);
            date = DateTime.Now;
            // The month end is the first day of the next month minus one day. In a 30-day month
            // this gives the 30th; the same step handles February and 31-day months.
            MonthStart = new DateTime(date.Year, date.Month, 1);
            date = MonthStart;
            date = date.AddMonths(1);
            MonthEnd = date.AddDays(-1);
            // LastMonth is today moved back one month, and only its year and month are used, so
            // the day of the month cannot push it into the wrong month.
            date = LastMonth;
            LastMonthStart = new DateTime(date.Year, date.Month, 1);
            date = LastMonthStart;
            date = date.AddMonths(1);
            LastMonthEnd = date.AddDays(-1);
            date = DateTime.Now;
            // Days on or before this date count as archived. With 365 archive days it is today
            // minus 365, one day before the default window's start.
            ArchiveDate = date.AddDays(-archiveDays);
            date = DateTime.Now;
            // The day count is used as stored, unlike the archive days, so zero makes
            // RetentionDate today.
            RetentionDate = date.AddDays(-AppState.Settings.DatabaseSettings.RetentionDays);
        }

        /// <summary>
        /// On first render, moves keyboard focus into whichever grid the configured screening
        /// system produced.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Focus Grid
                if (AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" && _msGrid != null)
                {
                    await _msGrid.FocusAsync();
                }
                else if (AppState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo" && _maGrid != null)
                {
                    await _maGrid.FocusAsync();
                }
            }
        }

        /// <summary>
        /// Handles a choice in the period drop-down. The custom entry only opens the dialog; every
        /// other entry sets the static query bounds and refreshes the active grid so the adaptor
        /// reads again with them.
        /// </summary>
        async void changePeriod(MenuEventArgs args)
        {
            // The button takes the chosen entry's text and icon; for the custom entry,
            // OnPeriodDialogOk later replaces the text with the picked range.
            activePeriod = args.Item.Text;
            activePeriodIcon = args.Item.IconCss;
            if (args.Item.Id == "custom")
            {
                if (_periodDialog != null)
                {
                    await _periodDialog.ShowAsync();
                }
                return;
            }
            else if (args.Item.Id == "current")
            {
                // With 365 archive days the start is today minus 364 days, matching the default
                // window, and the open end also includes exams dated after today.
                _loadedStartDate = DateOnly.FromDateTime(ArchiveDate).AddDays(1);
                _loadedEndDate = null;
            }
            else if (args.Item.Id == "all")
            {
                _loadedStartDate = null;
                _loadedEndDate = null;
            }
            else if (args.Item.Id == "archived")
            {
                // Ends on ArchiveDate itself, so "current" and "archived" split the exams at that
                // day without overlap.
                _loadedStartDate = null;
                _loadedEndDate = DateOnly.FromDateTime(ArchiveDate);
            }
            else if (args.Item.Id == "delete")
            {
                _loadedStartDate = null;
                // Shows everything up to RetentionDate, that is the exams old enough for the
                // deletion view.
                _loadedEndDate = DateOnly.FromDateTime(RetentionDate);
            }
            // Refresh makes the grid query its data manager again, so the adaptor reads with the
            // new static dates.
            if (AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" && _msGrid != null)
            {
                await _msGrid.Refresh();
                await _msGrid.FocusAsync();
            }
            else if (AppState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo" && _maGrid != null)
            {
                await _maGrid.Refresh();
                await _maGrid.FocusAsync();
            }
            return;
        }

        #region Zeitraumauswahl Dialog
        /// <summary>
        /// Applies the dialog's range when both dates are set: copies them into the query bounds,
        /// labels the button with the range, hides the dialog and refreshes and focuses the grid.
        /// With a date missing it leaves everything unchanged and shows a warning toast.
        /// </summary>
        private async Task OnPeriodDialogOk()
        {
            if (_selectedStartDate.HasValue && _selectedEndDate.HasValue)
            {
                _loadedStartDate = _selectedStartDate;
                _loadedEndDate = _selectedEndDate;
                // Both dates are formatted day.month.year, giving a label in the form start date,
                // a dash, then end date.
                activePeriod = $"{_selectedStartDate:dd.MM.yyyy} - {_selectedEndDate:dd.MM.yyyy}";
                await _periodDialog.HideAsync();
                if (AppState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" && _msGrid != null)
                {
                    await _msGrid.Refresh();
                    await _msGrid.FocusAsync();
                }
                else if (AppState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo" && _maGrid != null)
                {
                    await _maGrid.Refresh();
                    await _maGrid.FocusAsync();
                }
            }
            else
            {
#pragma warning disable BL0005 // Component parameter should not be set outside of its component.
                this.ToastService.ShowToast(new ToastOption()
                {
                    Type = ToastType.Warning,
                    Title = "Ungültige Auswahl",
                    Content = "Bitte wählen Sie sowohl ein Start- als auch ein Enddatum."
                });
#pragma warning restore BL0005 // Component parameter should not be set outside of its component.
            }
        }

        /// <summary>
        /// Hides the dialog and resets the picker fields to the range currently applied, so
        /// reopening the dialog shows that range rather than the abandoned choice. After an
        /// open-ended view such as "all", those values are null.
        /// </summary>
        private async Task OnPeriodDialogCancel()
        {
            await _periodDialog.HideAsync();

            // Restore previous values
            _selectedStartDate = _loadedStartDate;
            _selectedEndDate = _loadedEndDate;
        }
        #endregion

        #region QuadeNo
        /// <summary>
        /// Data adaptor for the QuadeNo grid. The data manager creates it and passes in the proxy;
        /// it reads the loaded dates from the page's static fields.
        /// </summary>
        public class MaCustomAdaptor : DataAdaptor
        {
            public IObbeViaProxy Proxy { get; set; }
            public MaCustomAdaptor(IObbeViaProxy proxy)
            {
                this.Proxy = proxy;
            }

            /// <summary>
            /// Loads the exams in the static date window, keeps only QuadeNoExam items and then
            /// applies the grid's search, sort and filter in memory. It counts the rows before
            /// paging and finally skips and takes the requested page.
            /// </summary>
            public override async Task<object> ReadAsync(DataManagerRequest dm, string key = null)
            {
                IEnumerable<QuadeNoExam> result = (await Proxy.GetExamsAsync("", _loadedStartDate, _loadedEndDate)).OfType<QuadeNoExam>(); 
                if (dm.Search != null && dm.Search.Count > 0)
                    result = DataOperations.PerformSearching(result, dm.Search);
                if (dm.Sorted != null && dm.Sorted.Count > 0)
                    result = DataOperations.PerformSorting(result, dm.Sorted);
                // Every Where predicate is combined with the operator of the first one.
                if (dm.Where != null && dm.Where.Count > 0)
                    result = DataOperations.PerformFiltering(result, dm.Where, dm.Where[0].Operator);
                // Counted after filtering but before paging, so the grid can compute the page
                // count. With 250 filtered rows, Skip 200 and Take 100, the page holds 50 rows and
                // Count is 250.
                int count = result.Cast<QuadeNoExam>().Count();
                // A zero Skip or Take means no paging in that direction, so a request without
                // paging gets every filtered row.
                if(dm.Skip != 0)
                    result = DataOperations.PerformSkip(result, dm.Skip);
                if(dm.Take != 0)
                    result = DataOperations.PerformTake(result, dm.Take);
                // Returns a result with the total count when the grid asks for counts, otherwise
                // the rows alone.
                return dm.RequiresCounts ? new DataResult() { Result = result, Count = count } : (object)result;
            }

            /// <summary>
            /// Called when an inline edit is saved. It stores the edited exam through the proxy and
            /// returns it so the grid shows the saved row.
            /// </summary>
            public override async Task<object> UpdateAsync(DataManager DataManager, object Value, string KeyField, string Key)
            {
                await Proxy.UpdateExamsAsync(Value as BaseExam, "");
                return Value;
            }
        }

        /// <summary>
        /// Hides the first context-menu entry, the edit command, when more than one row is
        /// selected, because inline editing works on a single row.
        /// </summary>
        void OnMaContextMenuOpen(ContextMenuOpenEventArgs<QuadeNoExam> args)
        {
            args.ContextMenu.Items[0].Hidden = _maGrid.SelectedRecords.Count > 1;
        }

        /// <summary>
        /// Runs a context-menu action on the selected QuadeNo exams, or on the right-clicked row if
        /// nothing is selected. Each changed exam is saved on its own with a separate proxy call,
        /// then the grid is refreshed. If an exam lacks an e-mail address, a warning toast is shown
        /// after the refresh.
        /// </summary>
        async Task OnMaContextMenuClick(ContextMenuClickEventArgs<QuadeNoExam> args)
        {
            bool refresh = false;
            bool missingEmail = false;
            List<QuadeNoExam> selectedExams = _maGrid.SelectedRecords?.Cast<QuadeNoExam>()?.ToList() ?? new List<QuadeNoExam>();
            if (selectedExams.Count == 0)
            {
                if (args.RowInfo?.RowData != null)
                    selectedExams.Add(args.RowInfo.RowData);
            }
            switch (args.Item.Id)
            {
                case "CopySID":
                    // for multiple rows, Screening-IDs are copied to clipboard separated by "\n"
                    var allSIDs = string.Join("\n", selectedExams.Select(x => x.Screeningfallnummer));
                    // Writes to the browser clipboard through JavaScript interop.
                    await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", allSIDs);
                    break;
                case "NotSending":
                    // Exams are saved one at a time in order; if a save throws, the later exams
                    // are not changed and the grid is not refreshed.
                    foreach (var exam in selectedExams)
                    {
                        exam.SendState = SendStates.ResponseNotSent;
                        await Proxy.UpdateExamsAsync(exam, "");
                    }
                    refresh = true;
                    break;
                case "SendMail":
                    // Exams with no e-mail address keep their state and only set missingEmail; the
                    // others are saved with the mail request state.
                    foreach (var exam in selectedExams)
                    {
                        if (!string.IsNullOrEmpty(exam.Email))
                        {
                            exam.SendState = SendStates.SendRequestMail;
                            await Proxy.UpdateExamsAsync(exam, "");
                        }
                        else
                        {
                            missingEmail = true;
                        }
                    }
                    refresh = true;
                    break;
                case "PrintDoc":
                    // Unlike the mail action, printing has no precondition, so every selected exam
                    // gets the print request state.
                    foreach (var exam in selectedExams)
                    {
                        exam.SendState = SendStates.SendRequestPrint;
                        await Proxy.UpdateExamsAsync(exam, "");
                    }
                    refresh = true;
                    break;
                case "Undeliverable":
                    // Marks each exam as not delivered. Its send log is changed only when the
                    // newest entry is a completed send, and then that entry gets the failure
                    // state, time and reason; older entries stay as they are.
                    foreach (var exam in selectedExams)
                    {
                        exam.SendState = SendStates.ResponseNotDelivered;
                        var lastLog = exam.SendLogs?.LastOrDefault();
                        if (lastLog != null && lastLog.SendState == SendStates.SendDone)
                        {
                            lastLog.SendState = SendStates.ResponseNotDelivered;
                            lastLog.FailureDate = DateTime.Now;
                            lastLog.FailureReason = "Brief unzustellbar";
                        }
                        await Proxy.UpdateExamsAsync(exam, "");
                    }
                    refresh = true;
                    break;
                default:
                    break;
            }
            // Refresh reads the rows again, so the grid shows the saved states. Copying to the
            // clipboard changes nothing and does not refresh.
            if (refresh)
                await _maGrid.Refresh();

            // Shown after the refresh, so the grid already lists the exams that were changed while
            // the toast names the ones left out.
            if (missingEmail)
            {
#pragma warning disable BL0005 // Component parameter should not be set outside of its component.
                this.ToastService.ShowToast(new ToastOption()
                {
                    Type = ToastType.Warning,
                    Title = "Aktualisierung teilweise fehlgeschlagen",
                    Content = "Einige Benachrichtigungen können nicht per E-Mail verschickt werden, da keine E-Mail-Adresse hinterlegt ist.<br/>Die betroffenen Benachrichtigungen wurden nicht geändert."
                });
#pragma warning restore BL0005 // Component parameter should not be set outside of its component.
            }
        }
        #endregion

        #region MammaSoft
        /// <summary>
        /// Data adaptor for the MammaSoft grid, the same as the QuadeNo one except that it keeps
        /// only MammaSoftExam items.
        /// </summary>
        public class MsCustomAdaptor : DataAdaptor
        {
            public IObbeViaProxy Proxy { get; set; }
            public MsCustomAdaptor(IObbeViaProxy proxy)
            {
                this.Proxy = proxy;
            }

            /// <summary>
            /// Same read pipeline as the QuadeNo adaptor: load by the static dates, keep
            /// MammaSoftExam items, search, sort, filter, count and then page.
            /// </summary>
            public override async Task<object> ReadAsync(DataManagerRequest dm, string key = null)
            {
                IEnumerable<MammaSoftExam> result = (await Proxy.GetExamsAsync("", _loadedStartDate, _loadedEndDate)).OfType<MammaSoftExam>();
                if (dm.Search != null && dm.Search.Count > 0)
                    result = DataOperations.PerformSearching(result, dm.Search);
                if (dm.Sorted != null && dm.Sorted.Count > 0)
                    result = DataOperations.PerformSorting(result, dm.Sorted);
                if (dm.Where != null && dm.Where.Count > 0)
                    result = DataOperations.PerformFiltering(result, dm.Where, dm.Where[0].Operator);
                int count = result.Cast<MammaSoftExam>().Count();
                if (dm.Skip != 0)
                    result = DataOperations.PerformSkip(result, dm.Skip);
                if (dm.Take != 0)
                    result = DataOperations.PerformTake(result, dm.Take);
                return dm.RequiresCounts ? new DataResult() { Result = result, Count = count } : (object)result;
            }

            public override async Task<object> UpdateAsync(DataManager DataManager, object Value, string KeyField, string Key)
            {
                await Proxy.UpdateExamsAsync(Value as BaseExam, "");
                return Value;
            }
        }

        /// <summary>
        /// Hides the first context-menu entry, the edit command, when more than one row is
        /// selected.
        /// </summary>
        void OnMsContextMenuOpen(ContextMenuOpenEventArgs<MammaSoftExam> args)
        {
            args.ContextMenu.Items[0].Hidden = _msGrid.SelectedRecords.Count > 1;
        }

        /// <summary>
        /// Runs a context-menu action on the selected MammaSoft exams with the same actions, save
        /// order, refresh and warning as the QuadeNo handler. Only the copy action differs: it
        /// copies the screening ID.
        /// </summary>
        async Task OnMsContextMenuClick(ContextMenuClickEventArgs<MammaSoftExam> args)
        {
            bool refresh = false;
            bool missingEmail = false;
            // Same fallback as the QuadeNo grid: with nothing selected, only the right-clicked row is
            // acted on.
            List<MammaSoftExam> selectedExams = _msGrid.SelectedRecords?.Cast<MammaSoftExam>()?.ToList() ?? new List<MammaSoftExam>();
            if(selectedExams.Count == 0)
            {
                if(args.RowInfo?.RowData != null)
                    selectedExams.Add(args.RowInfo.RowData);
            }
            switch (args.Item.Id)
            {
                case "CopySID":
                    // for multiple rows, Screening-IDs are copied to clipboard separated by "\n"
                    var allSIDs = string.Join("\n", selectedExams.Select(x => x.ScreeningID));
                    await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", allSIDs);
                    break;
                case "NotSending":
                    foreach (var exam in selectedExams)
                    {
                        exam.SendState = SendStates.ResponseNotSent;
                        await Proxy.UpdateExamsAsync(exam, "");
                    }
                    refresh = true;
                    break;
                case "SendMail":
                    foreach (var exam in selectedExams)
                    {
                        if (!string.IsNullOrEmpty(exam.Email))
                        {
                            exam.SendState = SendStates.SendRequestMail;
                            await Proxy.UpdateExamsAsync(exam, "");
                        }
                        else
                        {
                            missingEmail = true;
                        }
                    }            
                    refresh = true;
                    break;
                case "PrintDoc":
                    foreach (var exam in selectedExams)
                    {
                            exam.SendState = SendStates.SendRequestPrint;
                        await Proxy.UpdateExamsAsync(exam, "");
                    }
                    refresh = true;
                    break;
                case "Undeliverable":
                    // As in the QuadeNo handler, only the newest send log is updated, and only
                    // when it records a completed send.
                    foreach (var exam in selectedExams)
                    {
                        exam.SendState = SendStates.ResponseNotDelivered;
                        var lastLog = exam.SendLogs.LastOrDefault();
                        if(lastLog != null)
                        {
                            if (lastLog.SendState == SendStates.SendDone)
                            {
                                lastLog.SendState = SendStates.ResponseNotDelivered;
                                lastLog.FailureDate = DateTime.Now;
                                lastLog.FailureReason = "Brief unzustellbar";
                            }
                        }
                        await Proxy.UpdateExamsAsync(exam, "");
                    }
                    refresh = true;
                    break;
                default:
                    break;
            }
            if (refresh)
                await _msGrid.Refresh();

            if(missingEmail)
            {
#pragma warning disable BL0005 // Component parameter should not be set outside of its component.
                this.ToastService.ShowToast(new ToastOption()
                {
                    Type = ToastType.Warning,
                    Title = "Aktualisierung teilweise fehlgeschlagen",
                    Content = "Einige Benachrichtigungen können nicht per E-Mail verschickt werden, da keine E-Mail-Adresse hinterlegt ist.<br/>Die betroffenen Benachrichtigungen wurden nicht geändert."
                });
#pragma warning restore BL0005 // Component parameter should not be set outside of its component.
            }
        }
        #endregion

        /// <summary>
        /// Called on each data bind. From then on the empty grid shows that no notifications have
        /// been imported instead of the loading message.
        /// </summary>
        void DataBoundHandler(object args)
        {
            _emptyRecordString = "Bisher wurden keine Benachrichtigungen importiert.";
        }
    }
}
