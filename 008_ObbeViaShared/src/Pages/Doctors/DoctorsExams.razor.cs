using Blazilla;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Exams;
using ObbeVia.Interfaces;
using ObbeVia.Proxy;
using ObbeVia.Proxy.Extentions;
using ObbeVia.Shared.Components;
using ObbeVia.Shared.HubConnections;
using ObbeVia.Shared.Services;
using ObbeVia.Shared.Validators;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Notifications;
using NotificationMessage = ObbeVia.BO.Notifications.Message;
using System.Text.Json;
using ObbeVia.Models;
using Syncfusion.Blazor.RichTextEditor;
using System.Linq.Expressions;
using SelectionType = Syncfusion.Blazor.Grids.SelectionType;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Navigations;
using ObbeVia.BO.Doctors.Lookups;
using ObbeVia.BO.Exams.Lookups;
using ObbeVia.BO.Notes;
using ObbeVia.BO.Studies;

namespace ObbeVia.Shared.Pages.Doctors;

[Route("/doctors/exams")]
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
    /// </summary>
    public List<Object> ToolbarItems = new List<Object>()
    {
        new Segno.Toolbar.CustomToolbarItem("Send Import", "fa-solid fa-envelope", "segno-icon-green"),
        new Segno.Toolbar.CustomToolbarItem("KIM Search", "fa-solid fa-address-card", "segno-icon-pink", new(){IconSize = "16px", Color = "white"}),
        new Segno.Toolbar.CustomToolbarItem("Batch Completed", "fa-solid fa-check", "segno-icon-blue"),
        new Segno.Toolbar.CustomToolbarItem("Add Doctor", "fa-solid fa-plus", "segno-icon-pink"),
        new Segno.Toolbar.CustomToolbarItem("Edit Doctor", "fa-solid fa-pencil", "segno-icon-blue"),
        new Segno.Toolbar.CustomToolbarItem("Save Radiologist", "fa-solid fa-user-doctor", "segno-icon-pink"),
        new Segno.Toolbar.CustomToolbarItem("Save Staff", "fa-solid fa-user-nurse", "segno-icon-pink"),
        new Segno.Toolbar.CustomToolbarItem("Exam Search", "fa-solid fa-magnifying-glass", "segno-icon-pink"),
        new Segno.Toolbar.CustomToolbarItem("Clear Search", "fa-solid fa-eraser", "segno-icon-yellow"),
        new Segno.Toolbar.CustomToolbarItem("Record Send Import", "fa-solid fa-keyboard", "segno-icon-pink"),
        "Search",
        new Segno.Toolbar.CustomToolbarItem("Clear Sorting", "fa-solid fa-arrows-down-to-line", "segno-icon-blue"),
        new Segno.Toolbar.CustomToolbarItem("Select All Info", "fa-solid fa-circle-question", "segno-icon-blue"),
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
