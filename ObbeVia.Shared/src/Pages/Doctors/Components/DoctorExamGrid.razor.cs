/*
 * Shows a list of exams in one paged, filterable and sortable Syncfusion grid, with MammaSoft or
 * QuadeNo columns depending on the configured screening system. OnParametersSet splits the
 * incoming Exams into two typed lists whenever a new list instance arrives. BuildRenderTree then
 * chooses one branch and hands that branch's list and column table to BuildGrid, which calls
 * BuildColumn once per table entry and stores the rendered grid instance through a callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using Syncfusion.Blazor.Grids;

namespace ObbeVia.Shared.Pages.Doctors.Components;

public class DoctorExamGrid : ComponentBase
{
    /// <summary>
    /// Read only in BuildRenderTree, to choose which grid and column table are rendered.
    /// </summary>
    [Inject] private IAppState AppState { get; set; } = default!;

    [Parameter]
    public List<BaseExam> Exams { get; set; } = new();

    /// <summary>
    /// Typed subsets of Exams, rebuilt together in OnParametersSet; the grid that is not shown
    /// still holds its subset.
    /// </summary>
    private List<MammaSoftExam> _msExams = new();
    private List<QuadeNoExam> _maExams = new();

    private SfGrid<MammaSoftExam>? _msGrid;
    private SfGrid<QuadeNoExam>? _maGrid;

    /// <summary>
    /// The Exams instance last split, compared by reference; items added to that same list object
    /// are not re-split until a different list is assigned.
    /// </summary>
    private List<BaseExam>? _lastExams;

    /// <summary>
    /// Width is passed to the grid as a string; IsDate adds the short-date format and Date type,
    /// and IsKey adds the primary-key flag and centred text.
    /// </summary>
    private sealed record ExamColumn(string Field, string HeaderText, string Width, bool Visible, bool IsDate = false, bool IsKey = false);

    /// <summary>
    /// Array order is the grid's column order; entries with Visible false are still built but
    /// hidden.
    /// </summary>
    private static readonly ExamColumn[] MammaSoftColumns =
    {
        new("ExamID", "ID", "80", false, IsKey: true),
        new("ScreeningID", "Screening-ID", "135", true),
        new("Titel", "Titel", "85", true),
        new("Vorname", "Vorname", "120", true),
        new("Nachname", "Nachname", "200", true),
        new("Namenszusatz", "Namenszusatz", "100", false),
        new("StrasseHausnummer", "Straße/Hausnr.", "200", true),
        new("PLZ", "PLZ", "80", true),
        new("Wohnort", "Wohnort", "200", true),
        new("Teilort", "Teilort", "100", false),
        new("Geburtsdatum", "Geburtsdatum", "145", true, IsDate: true),
        new("Untersuchungsdatum", "Untersuchungsdatum", "140", true, IsDate: true),
        new("MEName", "ME-Name", "120", true),
        new("AnzahlVerwandteMitMammakarzinom", "Verwandte Mammakarzinom", "100", false),
        new("AnzahlVerwandteMitOvarialkarzinom", "Verwandte Ovarialkarzinom", "100", false),
        new("DruesenkoerperdichteRechts", "Drüsenkörperdichte rechts", "120", false),
        new("DruesenkoerperdichteLinks", "Drüsenkörperdichte links", "120", false),
        new("Erstbefund", "Erstbefund", "120", false),
        new("Zweitbefund", "Zweitbefund", "120", false),
        new("Supervision", "Supervision", "120", false),
        new("Konsensuskonferenz", "Konsensuskonferenz", "120", false),
        new("Abklaerungstermin", "Abklärungstermin", "120", false, IsDate: true),
        new("Adresszusatz", "Adresszusatz", "120", false),
    };

    private static readonly ExamColumn[] QuadeNoColumns =
    {
        new("ExamID", "ID", "80", false, IsKey: true),
        new("Screeningfallnummer", "Screeningfallnummer", "120", true),
        new("TeilnehmerinTitel", "Titel", "80", true),
        new("TeilnehmerinVornamen", "Vornamen", "120", true),
        new("TeilnehmerinNachname", "Nachname", "120", true),
        new("TeilnehmerinStrasseHausnummer", "Straße/Hausnr.", "150", true),
        new("TeilnehmerinAnschriftenzusatz", "Anschriftenzusatz", "120", false),
        new("TeilnehmerinPLZ", "PLZ", "80", true),
        new("TeilnehmerinOrt", "Ort", "120", true),
        new("AufnahmeDatum", "Aufnahmedatum", "140", true, IsDate: true),
        new("Mammographieeinheit", "Mammographieeinheit", "120", true),
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Any value other than "MammaSoft", including a missing AppState, falls through to the
        // QuadeNo grid.
        if (AppState?.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
        {
            // Separate regions (0 and 1) give each branch its own sequence space, so the shared
            // numbers inside BuildGrid are not diffed against the other grid type when the setting
            // changes.
            builder.OpenRegion(0);
            BuildGrid(builder, _msExams, MammaSoftColumns, grid => _msGrid = grid);
            builder.CloseRegion();
            return;
        }

        builder.OpenRegion(1);
        BuildGrid(builder, _maExams, QuadeNoColumns, grid => _maGrid = grid);
        builder.CloseRegion();
    }

    private static void BuildGrid<TItem>(RenderTreeBuilder builder, List<TItem> data, ExamColumn[] columns, Action<SfGrid<TItem>> capture)
    {
        builder.OpenComponent<SfGrid<TItem>>(0);
        // Cast so the DataSource value is supplied as IEnumerable<TItem> rather than List<TItem>.
        builder.AddComponentParameter(1, "DataSource", (IEnumerable<TItem>)data);
        builder.AddComponentParameter(2, "Height", "235px");
        builder.AddComponentParameter(3, "AllowFiltering", true);
        builder.AddComponentParameter(4, "AllowResizing", true);
        builder.AddComponentParameter(5, "AllowSorting", true);
        builder.AddComponentParameter(6, "AllowPaging", true);
        builder.AddComponentParameter(7, "ClipMode", ClipMode.EllipsisWithTooltip);
        // Paging, filter and column settings are passed as nested child components; sequence
        // numbers restart at 0 because each fragment is diffed on its own.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<GridPageSettings>(0);
            // With 100 rows per page, 250 exams show as three pages (100, 100, 50).
            content.AddComponentParameter(1, "PageSize", 100);
            content.CloseComponent();

            content.OpenComponent<GridFilterSettings>(2);
            content.AddComponentParameter(3, "Type", FilterType.Excel);
            content.CloseComponent();

            content.OpenComponent<GridColumns>(4);
            content.AddAttribute(5, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                foreach (var column in columns)
                {
                    BuildColumn(columnBuilder, column);
                }
            }));
            content.CloseComponent();
        }));
        // Runs after the grid is rendered and passes the live instance to the caller's callback,
        // which stores it in _msGrid or _maGrid.
        builder.AddComponentReferenceCapture(9, reference => capture((SfGrid<TItem>)reference));
        builder.CloseComponent();
    }

    private static void BuildColumn(RenderTreeBuilder builder, ExamColumn column)
    {
        // Each parameter keeps a fixed sequence number even when optional ones are skipped, so a
        // key column (1, 2, 3, 5, 6, 8) and a date column (1, 3, 4, 5, 7, 8) still diff
        // consistently.
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Field", column.Field);
        if (column.IsKey)
        {
            builder.AddComponentParameter(2, "IsPrimaryKey", true);
        }
        builder.AddComponentParameter(3, "HeaderText", column.HeaderText);
        if (column.IsDate)
        {
            builder.AddComponentParameter(4, "Format", "d");
        }
        builder.AddComponentParameter(5, "Width", column.Width);
        if (column.IsKey)
        {
            builder.AddComponentParameter(6, "TextAlign", TextAlign.Center);
        }
        if (column.IsDate)
        {
            builder.AddComponentParameter(7, "Type", ColumnType.Date);
        }
        builder.AddComponentParameter(8, "Visible", column.Visible);
        builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        // The reference check skips re-filtering when the parent re-renders with the same list
        // instance.
        if (ReferenceEquals(_lastExams, Exams)) return;
        _lastExams = Exams;
        // OfType drops nulls and other exam types, so an exam that is neither MammaSoftExam nor
        // QuadeNoExam appears in neither grid.
        _msExams = Exams.OfType<MammaSoftExam>().ToList();
        _maExams = Exams.OfType<QuadeNoExam>().ToList();
    }
}
