using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ObbeVia.BO.Doctors;
using ObbeVia.Interfaces;
using ObbeVia.Proxy;
using ObbeVia.Proxy.Extentions;
using ObbeVia.Shared.Services;
using ObbeVia.Shared.Validators;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Notifications;
using System.Text.Json;
using Syncfusion.Blazor.RichTextEditor;
using System.Linq.Expressions;
using SelectionType = Syncfusion.Blazor.Grids.SelectionType;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Navigations;

namespace ObbeVia.Shared.Pages.Doctors;

// The route "/doctors/exams" is declared once, by @page in DoctorsExams.razor.
public partial class DoctorsExams : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Assigned by the grid component reference in the markup, so it is null until the first
    /// render.
    /// </summary>
    private SfGrid<Doctor> _grid;

    // The doctor hash currently being search-loaded. Tracked separately (rather than via
    // loaded-state alone) so that if the user clicks another doctor mid-load, the
    // older search's results can be discarded after the await returns — see LoadSearchForExams.
    private string _examSearchHash;

    private bool _examNoResults;

    private int _examTabIndex;

    /// <summary>
    /// Hash of the doctor whose exams are being fetched for a detail row; paired with the alias
    /// field below so the two loads are tracked apart for the same or different doctors.
    /// </summary>
    private string _loadingExamsForHash;
    private string _loadingAliasesForHash;

    private string _currentDetailHash;

    // Set only for the duration of an awaited single-row update (_grid.UpdateRowAsync).
    // Lets GridDataDetails tell a genuine detail-row expansion — which must still load —
    // apart from the transient detail-row instance the grid creates while it pushes the
    // fetched data into the row. Separate from _loadingExamsForHash, which is also set
    // during a genuine initial expand-load and so can't discriminate the case.
    private bool _singleDetailRowUpdateInProgress;
    private Doctor _selectedDoctor;
    private bool _isEditing;
    private bool _showKimSearchDialog;
    private Doctor? _kimSearchDoctor;
    private IJSObjectReference? _selectAllModule;
    private DotNetObjectReference<DoctorsExams>? _selectAllRef;
    private bool _showSelectAllInfoDialog;
    /// <summary>
    /// Static, so one value is shared by every instance of this page across all users and circuits,
    /// not held per page.
    /// </summary>
    private static int _totalRecordCount;

    /// <summary>
    /// Loaded into _selectAllModule through JS interop; _selectAllRef passes this component to that
    /// script so it can call back, and both are for disposal.
    /// </summary>
    private const string SelectAllModulePath = "./_content/ObbeVia.Shared/js/grid-select-all.js";

    private const string GridId = "doctors-grid";
    private Dictionary<string, GridColumnState> _defaultColumns = new();

    /// <summary>
    /// Guards the saved column layout so it is applied once, not again on every later render.
    /// </summary>
    private bool _columnStateRestored;

    private bool _showReturnDialog;
    private bool _returnRadioVisible;

    // Send-Import mode chosen in _showSendImportDialog; also selects which exam
    // numbers the acks check (newest only, or the picked exam).
    private const string SendImportModeNewest = "newest";
    private const string SendImportModeSpecific = "specific";

    // Send Import confirmation dialog (Segno).
    private bool _showSendImportDialog;
    private bool _sendImportForcePrint;

    // Mixed-selection dialog (Segno): some selected doctors have eligible exams,
    // others don't. Confirms what will be sent vs. skipped before proceeding.
    private bool _showSendImportMixedDialog;

    /// <summary>
    /// Plan flags carried from the mixed-selection dialog into the send step: whether a specific
    /// exam is sent and whether some doctors are skipped.
    /// </summary>
    private bool _sendImportPlanSpecific;
    private bool _sendImportPlanSkipped;
    private string? _pendingSelectionHash;

    /// <summary>
    /// Names here must match the text the click handler compares against; the plain "Search" entry
    /// is the grid's built-in search box, not a custom item.
    /// OnInitializedAsync (DoctorsExams.LifecycleAndContextMenu) replaces this list with the page's toolbar before the
    /// first render; the entries below are Syncfusion ItemModels standing where Segno toolbar items stood.
    /// </summary>
    public List<Object> ToolbarItems = new List<Object>()
    {
        new ItemModel { Text = "Send Import", PrefixIcon = "fa-solid fa-envelope", CssClass = "segno-icon-green" },
        new ItemModel { Text = "KIM Search", PrefixIcon = "fa-solid fa-address-card", CssClass = "segno-icon-pink" },
        new ItemModel { Text = "Batch Completed", PrefixIcon = "fa-solid fa-check", CssClass = "segno-icon-blue" },
        new ItemModel { Text = "Add Doctor", PrefixIcon = "fa-solid fa-plus", CssClass = "segno-icon-pink" },
        new ItemModel { Text = "Edit Doctor", PrefixIcon = "fa-solid fa-pencil", CssClass = "segno-icon-blue" },
        new ItemModel { Text = "Save Radiologist", PrefixIcon = "fa-solid fa-user-doctor", CssClass = "segno-icon-pink" },
        new ItemModel { Text = "Save Staff", PrefixIcon = "fa-solid fa-user-nurse", CssClass = "segno-icon-pink" },
        new ItemModel { Text = "Exam Search", PrefixIcon = "fa-solid fa-magnifying-glass", CssClass = "segno-icon-pink" },
        new ItemModel { Text = "Clear Search", PrefixIcon = "fa-solid fa-eraser", CssClass = "segno-icon-yellow" },
        new ItemModel { Text = "Record Send Import", PrefixIcon = "fa-solid fa-keyboard", CssClass = "segno-icon-pink" },
        "Search",
        new ItemModel { Text = "Clear Sorting", PrefixIcon = "fa-solid fa-arrows-down-to-line", CssClass = "segno-icon-blue" },
        new ItemModel { Text = "Select All Info", PrefixIcon = "fa-solid fa-circle-question", CssClass = "segno-icon-blue" },
    };

    // One-at-a-time removal of an email address (alias) from its doctor record.
    private bool _showRemoveAliasDialog;
    /// <summary>
    /// The alias chosen for removal and, on the next line, the primary doctor it belongs to; both
    /// stay null while no removal is pending.
    /// </summary>
    private Doctor? _aliasToRemove;
    private Doctor? _aliasRemovePrimary;
}
