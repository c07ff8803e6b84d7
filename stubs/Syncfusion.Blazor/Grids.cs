// Stand-in for Syncfusion Blazor Grids, written for this project: SfGrid<T> renders a plain HTML
// table (toolbar, sortable/filterable headers, rows, detail rows, inline editing, pager, context
// menu, column chooser) over a DataSource or an SfDataManager with a custom DataAdaptor.
using System.Collections;
using System.Globalization;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.Grids
{
    public enum ClipMode { Clip, Ellipsis, EllipsisWithTooltip }
    public enum FilterType { FilterBar, Menu, CheckBox, Excel }
    public enum ColumnType { None, String, Number, Boolean, Date, DateTime, DateOnly, TimeOnly, Object }
    public enum TextAlign { Left, Right, Center, Justify }
    public enum EditMode { Normal, Dialog, Batch }
    public enum SelectionMode { Row, Cell, Both }
    public enum SelectionType { Single, Multiple }
    /// <summary>Request types of OnActionBegin/OnActionComplete.</summary>
    public enum Action { None, Paging, Sorting, Filtering, Searching, Refresh, BeginEdit, Add, Save, Delete, Cancel, ColumnState, ColumnStateChanged }
    /// <summary>Built-in toolbar items (the grid also takes their names as strings).</summary>
    public enum ToolbarItems { ColumnChooser, Search, Edit, Update, Cancel }

    public class FilterSettings
    {
        public FilterType Type { get; set; } = FilterType.Excel;
    }

    public class ContextMenuItemModel
    {
        public string? Text { get; set; }
        public string? Id { get; set; }
        public string? IconCss { get; set; }
        public string? Target { get; set; }
        public bool Separator { get; set; }
        public bool Hidden { get; set; }
        public bool Disabled { get; set; }
        /// <summary>Sub-menu entries.</summary>
        public List<MenuItem>? Items { get; set; }
    }

    public class EmptyRecordTemplateContext { }

    /// <summary>Context of a filter list entry: Value is the entry's text (enum values by name).</summary>
    public class FilterItemTemplateContext
    {
        public object? Value { get; set; }
        public string? Field { get; set; }
    }

    public class RowInfo<T>
    {
        public T? RowData { get; set; }
        public int RowIndex { get; set; } = -1;
    }

    public class GridContextMenu
    {
        public List<ContextMenuItemModel> Items { get; set; } = new();
    }

    public class ActionEventArgs<T>
    {
        public Action RequestType { get; set; }
        public T? Data { get; set; }
        public T? RowData { get; set; }
        public T? PreviousData { get; set; }
        public int RowIndex { get; set; } = -1;
        public bool Cancel { get; set; }
    }

    public class ContextMenuOpenEventArgs<T>
    {
        public RowInfo<T> RowInfo { get; set; } = new();
        public GridContextMenu ContextMenu { get; set; } = new();
        public bool Cancel { get; set; }
    }

    public class ContextMenuClickEventArgs<T>
    {
        public ContextMenuItemModel Item { get; set; } = new();
        public RowInfo<T> RowInfo { get; set; } = new();
    }

    public class RowSelectEventArgs<T>
    {
        public T? Data { get; set; }
        public int RowIndex { get; set; } = -1;
        public bool IsInteracted { get; set; }
    }

    public class DetailDataBoundEventArgs<T>
    {
        public T? Data { get; set; }
    }

    public class ResizeArgs
    {
        public GridColumn? Column { get; set; }
    }

    internal interface IGridHost : IDataBoundHost
    {
        void Register(object part);
        void Unregister(object part);
    }

    /// <summary>Base of the grid's configuration children: registers with the grid, renders nothing.</summary>
    public abstract class GridPart : ComponentBase, IDisposable
    {
        [CascadingParameter] internal IGridHost? Grid { get; set; }
        protected override void OnInitialized() => Grid?.Register(this);
        public void Dispose() => Grid?.Unregister(this);
    }

    public class GridColumns : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    public class GridColumn : GridPart
    {
        private bool _visible = true, _visibleParam = true, _visibleSet;
        private string? _width, _widthParam;

        [Parameter] public string? Field { get; set; }
        [Parameter] public string? HeaderText { get; set; }
        /// <summary>Declared visibility; a later change by the column chooser or Show/HideColumnsAsync stays until the declared value changes.</summary>
        [Parameter]
        public bool Visible
        {
            get => _visible;
            set { if (!_visibleSet || value != _visibleParam) { _visibleParam = value; _visible = value; _visibleSet = true; } }
        }
        [Parameter]
        public string? Width
        {
            get => _width;
            set { if (value != _widthParam) { _widthParam = value; _width = value; } }
        }
        [Parameter] public string? MinWidth { get; set; }
        [Parameter] public string? Format { get; set; }
        [Parameter] public ColumnType Type { get; set; }
        [Parameter] public TextAlign TextAlign { get; set; }
        [Parameter] public bool IsPrimaryKey { get; set; }
        [Parameter] public bool IsIdentity { get; set; }
        [Parameter] public bool AllowEditing { get; set; } = true;
        [Parameter] public bool AllowFiltering { get; set; } = true;
        [Parameter] public bool AllowSorting { get; set; } = true;
        [Parameter] public bool ShowInColumnChooser { get; set; } = true;
        [Parameter] public FilterSettings? FilterSettings { get; set; }
        [Parameter] public RenderFragment<object>? Template { get; set; }
        [Parameter] public RenderFragment<object>? FilterItemTemplate { get; set; }

        /// <summary>Sets the width; RefreshColumnsAsync shows it.</summary>
        public void SetWidth(string width) => _width = width;
        internal void SetVisible(bool visible) => _visible = visible;
    }

    public class GridEvents<TValue> : ComponentBase
    {
        [CascadingParameter] internal SfGrid<TValue>? Grid { get; set; }
        [Parameter] public EventCallback<ContextMenuOpenEventArgs<TValue>> ContextMenuOpen { get; set; }
        [Parameter] public EventCallback<ContextMenuClickEventArgs<TValue>> ContextMenuItemClicked { get; set; }
        [Parameter] public EventCallback<object> DataBound { get; set; }
        [Parameter] public EventCallback<DetailDataBoundEventArgs<TValue>> DetailDataBound { get; set; }
        [Parameter] public EventCallback<RowSelectEventArgs<TValue>> RowSelected { get; set; }
        [Parameter] public EventCallback<ActionEventArgs<TValue>> OnActionBegin { get; set; }
        [Parameter] public EventCallback<ActionEventArgs<TValue>> OnActionComplete { get; set; }
        [Parameter] public EventCallback<ClickEventArgs> OnToolbarClick { get; set; }
        [Parameter] public EventCallback<ResizeArgs> ResizeStopped { get; set; }
        protected override void OnInitialized() { if (Grid is not null) Grid.Events = this; }
    }

    /// <summary>
    /// Mode, AllowAdding and AllowDeleting are never read: editing is always inline in the row on
    /// double-click or the "Edit" menu entry, and the grid itself adds or deletes no row, while
    /// Syncfusion opens a dialog or batch-edits for Dialog and Batch and handles adding and
    /// deleting.
    /// </summary>
    public class GridEditSettings : GridPart
    {
        [Parameter] public bool AllowEditing { get; set; }
        [Parameter] public bool AllowAdding { get; set; }
        [Parameter] public bool AllowDeleting { get; set; }
        [Parameter] public EditMode Mode { get; set; }
    }

    /// <summary>
    /// Register has no case for this part, so Type never changes anything: every filterable column
    /// opens the same checkbox list, whereas Syncfusion shows a filter bar, menu or Excel-style
    /// popup by type.
    /// </summary>
    public class GridFilterSettings : GridPart
    {
        [Parameter] public FilterType Type { get; set; } = FilterType.Excel;
    }

    public class GridPageSettings : GridPart
    {
        [Parameter] public int PageSize { get; set; } = 12;
        /// <summary>Choosable page sizes: a string array ("All" shows every row) or true for the defaults.</summary>
        [Parameter] public object? PageSizes { get; set; }
    }

    public class GridSelectionSettings : GridPart
    {
        /// <summary>
        /// Mode is never read and selection is always by whole row, while Syncfusion also selects
        /// cells for Cell and Both.
        /// </summary>
        [Parameter] public SelectionMode Mode { get; set; }
        [Parameter] public SelectionType Type { get; set; }
    }

    public class GridTemplates : GridPart
    {
        [Parameter] public RenderFragment<EmptyRecordTemplateContext>? EmptyRecordTemplate { get; set; }
        [Parameter] public RenderFragment<object>? DetailTemplate { get; set; }
    }

    [CascadingTypeParameter(nameof(TValue))]
    public class SfGrid<TValue> : ComponentBase, IGridHost
    {
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public IEnumerable<TValue>? DataSource { get; set; }
        /// <summary>Toolbar items: names of built-in items ("ColumnChooser", "Search"), ItemModel or ToolbarItem objects.</summary>
        [Parameter] public object? Toolbar { get; set; }
        /// <summary>Context menu items: names of built-in items ("Edit") or ContextMenuItemModel objects.</summary>
        [Parameter] public object? ContextMenuItems { get; set; }
        /// <summary>
        /// Not read anywhere here: the chooser opens only from a "ColumnChooser" toolbar entry,
        /// whereas in Syncfusion this flag enables the column chooser.
        /// </summary>
        [Parameter] public bool ShowColumnChooser { get; set; }
        [Parameter] public bool AllowFiltering { get; set; }
        [Parameter] public bool AllowPaging { get; set; }
        /// <summary>
        /// Only adds a CSS resize style to the header cells; Events.ResizeStopped is never raised
        /// in this stub, unlike Syncfusion, which raises it when a column resize ends.
        /// </summary>
        [Parameter] public bool AllowResizing { get; set; }
        [Parameter] public bool AllowSorting { get; set; }
        [Parameter] public bool AllowSelection { get; set; } = true;
        [Parameter] public bool AllowTextWrap { get; set; }
        /// <summary>
        /// Ignored here: every row of the current view is rendered, whereas Syncfusion renders only
        /// the rows in sight.
        /// </summary>
        [Parameter] public bool EnableVirtualization { get; set; }
        [Parameter] public ClipMode ClipMode { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? HtmlAttributes { get; set; }

        internal GridEvents<TValue>? Events { get; set; }
        private readonly List<GridColumn> _columns = new();
        private DataManager? _dataManager;
        private GridEditSettings? _editSettings;
        private GridPageSettings? _pageSettings;
        private GridSelectionSettings? _selectionSettings;
        private GridTemplates? _templates;

        private List<TValue> _view = new();
        private int _total, _page = 1;
        private int? _pageSizeChosen;
        private readonly List<Sort> _sorted = new();
        private string? _searchKey;
        private readonly Dictionary<string, HashSet<string>> _filters = new();
        private readonly HashSet<object> _expanded = new();
        private bool _rendered, _loading, _pendingDataBound, _columnsChanged;
        private ElementReference _content;
        private object? _shownSource;

        private TValue? _editing;
        private readonly Dictionary<string, string?> _editValues = new();

        private bool _menuOpen;
        private double _menuX, _menuY;
        private RowInfo<TValue> _menuRow = new();
        private List<ContextMenuItemModel> _menuItems = new();
        private object? _menuSource;
        private List<ContextMenuItemModel> _menuBuilt = new();

        private bool _chooserOpen;
        private GridColumn? _filterColumn;
        private List<string> _filterChoices = new();
        private HashSet<string> _filterChecked = new();

        /// <summary>The selected rows of the current view.</summary>
        public List<TValue> SelectedRecords { get; private set; } = new();

        void IGridHost.Register(object part)
        {
            switch (part)
            {
                case GridColumn c: if (!_columns.Contains(c)) _columns.Add(c); _columnsChanged = true; break;
                case GridEditSettings e: _editSettings = e; break;
                case GridPageSettings p: _pageSettings = p; break;
                case GridSelectionSettings s: _selectionSettings = s; break;
                case GridTemplates t: _templates = t; break;
            }
            if (_rendered && part is GridColumn) _ = InvokeAsync(StateHasChanged);
        }

        void IGridHost.Unregister(object part)
        {
            if (part is GridColumn c) _columns.Remove(c);
        }

        void IDataBoundHost.SetDataManager(DataManager manager) => _dataManager = manager;

        private IEnumerable<GridColumn> VisibleColumns => _columns.Where(c => c.Visible);
        private GridColumn? KeyColumn => _columns.FirstOrDefault(c => c.IsPrimaryKey);
        private int PageSize => !AllowPaging ? 0 : _pageSizeChosen ?? _pageSettings?.PageSize ?? 12;
        private bool Multiple => _selectionSettings?.Type == SelectionType.Multiple;

        protected override void OnParametersSet()
        {
            // A local DataSource is shown at once; the adaptor is read after the first render,
            // when the SfDataManager child has registered. DataBound follows a new DataSource
            // only, so a handler that re-renders the page does not start it again.
            if (_dataManager is null && DataSource is not null)
            {
                var changed = !ReferenceEquals(DataSource, _shownSource);
                _shownSource = DataSource;
                ApplyResult(ReadLocal(BuildRequest(true)), true);
                _pendingDataBound = changed;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                _rendered = true;
                if (_dataManager is not null) await LoadAsync();
                else if (_columnsChanged) { _pendingDataBound = true; StateHasChanged(); }
                return;
            }
            if (_pendingDataBound && !_loading)
            {
                _pendingDataBound = false;
                if (Events is not null) await Events.DataBound.InvokeAsync(new object());
            }
        }

        // ---- data ----

        private DataManagerRequest BuildRequest(bool paged)
        {
            var size = paged ? PageSize : 0;
            var request = new DataManagerRequest
            {
                RequiresCounts = true,
                Skip = size > 0 ? (_page - 1) * size : 0,
                Take = size,
                Sorted = _sorted.Count > 0 ? _sorted.ToList() : null,
            };
            if (!string.IsNullOrEmpty(_searchKey))
            {
                var fields = _columns.Where(c => c.Visible && !string.IsNullOrEmpty(c.Field)).Select(c => c.Field!).ToList();
                request.Search = new() { new SearchFilter { Fields = fields, Key = _searchKey, Operator = "contains", IgnoreCase = true } };
            }
            if (_filters.Count > 0)
                request.Where = _filters.Select(f => new WhereFilter
                {
                    IsComplex = true,
                    Condition = "or",
                    predicates = f.Value.Select(v => new WhereFilter { Field = f.Key, Operator = "equal", value = v, IgnoreCase = false }).ToList(),
                }).ToList();
            return request;
        }

        private object ReadLocal(DataManagerRequest request)
        {
            IEnumerable<TValue> items = DataSource ?? Enumerable.Empty<TValue>();
            if (request.Search is { Count: > 0 }) items = DataOperations.PerformSearching(items, request.Search);
            if (request.Sorted is { Count: > 0 }) items = DataOperations.PerformSorting(items, request.Sorted);
            if (request.Where is { Count: > 0 }) items = DataOperations.PerformFiltering(items, request.Where, "and");
            var list = items.ToList();
            IEnumerable<TValue> page = list;
            if (request.Skip > 0) page = page.Skip(request.Skip);
            if (request.Take > 0) page = page.Take(request.Take);
            return new DataResult { Result = page.ToList(), Count = list.Count };
        }

        private async Task<object> ReadAsync(DataManagerRequest request)
        {
            if (_dataManager?.GetAdaptor() is { } adaptor)
                return await adaptor.ReadAsync(request, null);
            return ReadLocal(request);
        }

        private void ApplyResult(object result, bool paged)
        {
            List<TValue> items;
            int count;
            if (result is DataResult dr) { items = dr.Result?.Cast<TValue>().ToList() ?? new(); count = dr.Count; }
            else { items = (result as IEnumerable)?.Cast<TValue>().ToList() ?? new(); count = items.Count; }
            var size = paged ? PageSize : 0;
            // An adaptor that returned every row without paging them is paged here.
            if (result is not DataResult && size > 0 && items.Count > size)
                items = items.Skip((_page - 1) * size).Take(size).ToList();
            _view = items;
            _total = count;
            var keys = new HashSet<object>(_view.Select(KeyOf).OfType<object>());
            SelectedRecords = _view.Where(v => SelectedRecords.Any(s => Equals(KeyOf(s), KeyOf(v)))).ToList();
            _expanded.IntersectWith(keys);
            _pendingDataBound = true;
        }

        private async Task LoadAsync(Action action = Action.Refresh)
        {
            _loading = true;
            try
            {
                var result = await ReadAsync(BuildRequest(true));
                var size = PageSize;
                if (size > 0 && _page > 1 && result is DataResult { Count: var c } && (_page - 1) * size >= c)
                {
                    _page = Math.Max(1, (c + size - 1) / size);
                    result = await ReadAsync(BuildRequest(true));
                }
                ApplyResult(result, true);
            }
            finally { _loading = false; }
            StateHasChanged();
            if (action != Action.Refresh && Events is not null)
                await Events.OnActionComplete.InvokeAsync(new ActionEventArgs<TValue> { RequestType = action });
        }

        private object? KeyOf(TValue? item) =>
            item is null ? null : KeyColumn is { Field: { } f } ? PropertyPath.Get(item, f) ?? (object)item : item;

        private async Task<bool> BeginActionAsync(Action action)
        {
            if (Events is null) return true;
            var args = new ActionEventArgs<TValue> { RequestType = action };
            await Events.OnActionBegin.InvokeAsync(args);
            return !args.Cancel;
        }

        // ---- public methods ----

        /// <summary>Reads the data again (from the adaptor or the DataSource).</summary>
        public Task Refresh(bool resetState = true) => InvokeAsync(() => LoadAsync());

        public async Task FocusAsync()
        {
            try { await _content.FocusAsync(); } catch (Exception e) when (e is InvalidOperationException or Microsoft.JSInterop.JSException or TaskCanceledException) { }
        }

        public async Task SearchAsync(string searchString)
        {
            if (!await BeginActionAsync(Action.Searching)) return;
            _searchKey = searchString;
            _page = 1;
            await InvokeAsync(() => LoadAsync(Action.Searching));
        }

        public Task<List<TValue>> GetCurrentViewRecordsAsync() => Task.FromResult(_view.ToList());

        public Task<List<GridColumn>> GetColumnsAsync() => Task.FromResult(_columns.ToList());

        public Task ShowColumnsAsync(string[] columnNames, string showBy = "HeaderText") => SetColumnsVisible(columnNames, showBy, true);

        public Task HideColumnsAsync(string[] columnNames, string hideBy = "HeaderText") => SetColumnsVisible(columnNames, hideBy, false);

        private Task SetColumnsVisible(string[] names, string by, bool visible)
        {
            foreach (var c in _columns.Where(c => names.Contains(by == "Field" ? c.Field : c.HeaderText)))
                c.SetVisible(visible);
            return InvokeAsync(StateHasChanged);
        }

        public Task RefreshColumnsAsync() => InvokeAsync(StateHasChanged);

        /// <summary>
        /// isToggle is ignored and RowSelected reports IsInteracted false; in Syncfusion isToggle
        /// deselects a row that is already selected.
        /// </summary>
        public async Task SelectRowAsync(int rowIndex, bool isToggle = false)
        {
            if (rowIndex < 0 || rowIndex >= _view.Count) return;
            await InvokeAsync(() => SelectAsync(rowIndex, false, false, false));
        }

        public async Task ExpandCollapseDetailRowAsync(TValue data)
        {
            var key = KeyOf(data);
            if (key is null) return;
            if (!_expanded.Remove(key))
            {
                _expanded.Add(key);
                if (Events is not null) await Events.DetailDataBound.InvokeAsync(new DetailDataBoundEventArgs<TValue> { Data = data });
            }
            await InvokeAsync(StateHasChanged);
        }

        public Task CollapseAllDetailRowAsync()
        {
            _expanded.Clear();
            return InvokeAsync(StateHasChanged);
        }

        // ---- interaction ----

        private async Task SelectAsync(int index, bool ctrl, bool shift, bool interacted)
        {
            if (!AllowSelection || index < 0 || index >= _view.Count) return;
            var item = _view[index];
            if (Multiple && ctrl)
            {
                var existing = SelectedRecords.FindIndex(s => Equals(KeyOf(s), KeyOf(item)));
                if (existing >= 0) { SelectedRecords.RemoveAt(existing); StateHasChanged(); return; }
                SelectedRecords.Add(item);
            }
            else if (Multiple && shift && SelectedRecords.Count > 0)
            {
                var anchor = _view.FindIndex(v => Equals(KeyOf(v), KeyOf(SelectedRecords[^1])));
                if (anchor < 0) anchor = index;
                SelectedRecords = _view.Skip(Math.Min(anchor, index)).Take(Math.Abs(anchor - index) + 1).ToList();
            }
            else SelectedRecords = new() { item };
            StateHasChanged();
            if (Events is not null)
                await Events.RowSelected.InvokeAsync(new RowSelectEventArgs<TValue> { Data = item, RowIndex = index, IsInteracted = interacted });
        }

        private bool IsSelected(TValue item) => SelectedRecords.Any(s => Equals(KeyOf(s), KeyOf(item)));

        private async Task GoToPageAsync(int page)
        {
            if (!await BeginActionAsync(Action.Paging)) return;
            _page = Math.Max(1, page);
            await LoadAsync(Action.Paging);
        }

        /// <summary>
        /// Clearing _sorted keeps at most one sorted column, unlike Syncfusion's multi-column
        /// sorting; clicks on one column cycle unsorted, ascending, descending, then unsorted
        /// again, because a descending entry is removed and nothing is added back.
        /// </summary>
        private async Task SortAsync(GridColumn column)
        {
            if (!AllowSorting || !column.AllowSorting || string.IsNullOrEmpty(column.Field)) return;
            if (!await BeginActionAsync(Action.Sorting)) return;
            var current = _sorted.FirstOrDefault(s => s.Name == column.Field);
            _sorted.Clear();
            if (current is null) _sorted.Add(new Sort { Name = column.Field!, Direction = "ascending" });
            else if (current.Direction == "ascending") _sorted.Add(new Sort { Name = column.Field!, Direction = "descending" });
            await LoadAsync(Action.Sorting);
        }

        private async Task OpenFilterAsync(GridColumn column)
        {
            _filterColumn = column;
            // The entries are the distinct values of all rows that pass the other filters.
            var others = _filters.Where(f => f.Key != column.Field).ToDictionary(f => f.Key, f => f.Value);
            var saved = new Dictionary<string, HashSet<string>>(_filters);
            _filters.Clear();
            foreach (var o in others) _filters[o.Key] = o.Value;
            var request = BuildRequest(false);
            request.RequiresCounts = false;
            _filters.Clear();
            foreach (var s in saved) _filters[s.Key] = s.Value;
            var result = await ReadAsync(request);
            var items = (result is DataResult dr ? dr.Result : result as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();
            _filterChoices = items.Select(i => PropertyPath.Text(i, column.Field) ?? string.Empty).Distinct()
                .OrderBy(t => t, StringComparer.CurrentCultureIgnoreCase).ToList();
            _filterChecked = _filters.TryGetValue(column.Field!, out var chosen) ? new(chosen) : new(_filterChoices);
            StateHasChanged();
        }

        private async Task ApplyFilterAsync(bool clear)
        {
            var field = _filterColumn?.Field;
            _filterColumn = null;
            if (field is null) return;
            if (!await BeginActionAsync(Action.Filtering)) return;
            if (clear || _filterChecked.Count == _filterChoices.Count) _filters.Remove(field);
            else _filters[field] = new HashSet<string>(_filterChecked);
            _page = 1;
            await LoadAsync(Action.Filtering);
        }

        private async Task OpenMenuAsync(MouseEventArgs e, int index)
        {
            if (ContextMenuItems is not IEnumerable source) return;
            var item = _view[index];
            if (!IsSelected(item)) await SelectAsync(index, false, false, true);
            if (!ReferenceEquals(source, _menuSource))
            {
                _menuSource = source;
                _menuBuilt = source.Cast<object>().Select(o => o switch
                {
                    ContextMenuItemModel m => m,
                    "Edit" => new ContextMenuItemModel { Id = "Edit", Text = "Bearbeiten", IconCss = "e-edit" },
                    "Delete" => new ContextMenuItemModel { Id = "Delete", Text = "Löschen", IconCss = "e-delete" },
                    _ => new ContextMenuItemModel { Id = o?.ToString(), Text = o?.ToString() },
                }).ToList();
            }
            var args = new ContextMenuOpenEventArgs<TValue>
            {
                RowInfo = new RowInfo<TValue> { RowData = item, RowIndex = index },
                ContextMenu = new GridContextMenu { Items = _menuBuilt },
            };
            if (Events is not null) await Events.ContextMenuOpen.InvokeAsync(args);
            if (args.Cancel) return;
            _menuRow = args.RowInfo;
            _menuItems = args.ContextMenu.Items;
            _menuX = e.ClientX;
            _menuY = e.ClientY;
            _menuOpen = true;
            StateHasChanged();
        }

        private async Task MenuClickAsync(ContextMenuItemModel item)
        {
            _menuOpen = false;
            StateHasChanged();
            if (Events is not null)
                await Events.ContextMenuItemClicked.InvokeAsync(new ContextMenuClickEventArgs<TValue> { Item = item, RowInfo = _menuRow });
            // Only the "Edit" id starts an inline edit here; a "Delete" entry just raises
            // ContextMenuItemClicked and removes no row, while Syncfusion deletes the selected
            // record for its built-in Delete item.
            if (item.Id == "Edit" && _menuRow.RowData is { } row) await BeginEditAsync(row);
        }

        private async Task ToolbarClickAsync(ItemModel item)
        {
            if (Events is not null) await Events.OnToolbarClick.InvokeAsync(new ClickEventArgs { Item = item });
        }

        private async Task ToggleColumnAsync(GridColumn column, bool visible)
        {
            column.SetVisible(visible);
            StateHasChanged();
            if (Events is not null)
                await Events.OnActionComplete.InvokeAsync(new ActionEventArgs<TValue> { RequestType = Action.ColumnStateChanged });
        }

        // ---- editing ----

        private bool Editable(GridColumn c) =>
            c.AllowEditing && !c.IsPrimaryKey && !c.IsIdentity && c.Template is null && !string.IsNullOrEmpty(c.Field);

        private async Task BeginEditAsync(TValue row)
        {
            if (_editSettings is not { AllowEditing: true }) return;
            var args = new ActionEventArgs<TValue> { RequestType = Action.BeginEdit, Data = row, RowData = row, RowIndex = _view.IndexOf(row) };
            if (Events is not null) await Events.OnActionBegin.InvokeAsync(args);
            if (args.Cancel) return;
            _editing = row;
            _editValues.Clear();
            foreach (var c in _columns.Where(Editable))
                _editValues[c.Field!] = EditText(PropertyPath.Get(row, c.Field));
            StateHasChanged();
            if (Events is not null) await Events.OnActionComplete.InvokeAsync(new ActionEventArgs<TValue> { RequestType = Action.BeginEdit, Data = row, RowData = row });
        }

        private static string? EditText(object? value) => value switch
        {
            null => null,
            DateOnly d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            DateTime d => d.ToString("yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture),
            bool b => b ? "true" : "false",
            IFormattable f => f.ToString(null, CultureInfo.CurrentCulture),
            _ => value.ToString(),
        };

        private async Task SaveEditAsync()
        {
            if (_editing is not { } original) return;
            // The edit is made on a copy; the adaptor saves the copy and the grid reads again.
            var edited = (TValue)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(original, null)!;
            foreach (var (field, text) in _editValues)
            {
                var prop = PropertyPath.Property(edited!.GetType(), field);
                if (prop is { CanWrite: true } && PropertyPath.TryConvert(text, prop.PropertyType, out var value))
                    PropertyPath.Set(edited, field, value);
            }
            var args = new ActionEventArgs<TValue> { RequestType = Action.Save, Data = edited, RowData = original, PreviousData = original, RowIndex = _view.IndexOf(original) };
            if (Events is not null) await Events.OnActionBegin.InvokeAsync(args);
            if (args.Cancel) return;
            if (_dataManager?.GetAdaptor() is { } adaptor)
            {
                var key = KeyColumn?.Field;
                await adaptor.UpdateAsync(_dataManager, edited!, key ?? string.Empty, key is null ? string.Empty : PropertyPath.Text(edited, key) ?? string.Empty);
            }
            else if (DataSource is IList list && list.IndexOf(original) is var i and >= 0) list[i] = edited;
            _editing = default;
            await LoadAsync();
            if (Events is not null) await Events.OnActionComplete.InvokeAsync(new ActionEventArgs<TValue> { RequestType = Action.Save, Data = edited, RowData = original, PreviousData = original });
        }

        private async Task CancelEditAsync()
        {
            var row = _editing;
            _editing = default;
            StateHasChanged();
            if (Events is not null)
            {
                await Events.OnActionBegin.InvokeAsync(new ActionEventArgs<TValue> { RequestType = Action.Cancel, Data = row, RowData = row });
                await Events.OnActionComplete.InvokeAsync(new ActionEventArgs<TValue> { RequestType = Action.Cancel, Data = row, RowData = row });
            }
        }

        private async Task EditKeyAsync(KeyboardEventArgs e)
        {
            if (e.Key == "Enter") await SaveEditAsync();
            else if (e.Key == "Escape") await CancelEditAsync();
        }

        // ---- rendering ----

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var columns = VisibleColumns.ToList();
            var detail = _templates?.DetailTemplate;
            int span = columns.Count + (detail is null ? 0 : 1);

            b.OpenElement(0, "div");
            b.AddMultipleAttributes(1, HtmlAttributes);
            b.AddAttribute(2, "id", ID);
            b.AddAttribute(3, "class", "e-grid e-control");
            b.AddAttribute(4, "style", $"display:flex;flex-direction:column;position:relative;{(Height is null ? "" : $"height:{Height};")}{(Width is null ? "" : $"width:{Width};")}");

            b.OpenComponent<CascadingValue<SfGrid<TValue>>>(5);
            b.AddComponentParameter(6, "Value", this);
            b.AddComponentParameter(7, "IsFixed", true);
            b.AddComponentParameter(8, "ChildContent", ChildContent);
            b.CloseComponent();

            BuildToolbar(b);

            b.OpenElement(100, "div");
            b.AddAttribute(101, "class", "e-gridcontent");
            b.AddAttribute(102, "tabindex", "0");
            b.AddAttribute(103, "style", "flex:1 1 auto;overflow:auto;min-height:0;outline:none;");
            b.AddElementReferenceCapture(104, r => _content = r);
            b.OpenElement(105, "table");
            b.AddAttribute(106, "class", "e-table");
            b.AddAttribute(107, "style", "width:100%;border-collapse:collapse;table-layout:fixed;");

            b.OpenElement(108, "thead");
            b.AddAttribute(109, "class", "e-gridheader");
            b.OpenElement(110, "tr");
            if (detail is not null)
            {
                b.OpenElement(111, "th");
                b.AddAttribute(112, "class", "e-detailheadercell");
                b.AddAttribute(113, "style", "width:28px;");
                b.CloseElement();
            }
            foreach (var c in columns)
            {
                b.OpenElement(120, "th");
                b.SetKey(c);
                b.AddAttribute(121, "class", "e-headercell");
                b.AddAttribute(122, "style", $"text-align:{Align(c)};padding:4px 6px;border-bottom:1px solid #ccc;overflow:hidden;text-overflow:ellipsis;white-space:nowrap;{(c.Width is { } w && w != "auto" ? $"width:{Unit(w)};" : "")}{(c.MinWidth is { } mw ? $"min-width:{Unit(mw)};" : "")}{(AllowResizing ? "resize:horizontal;" : "")}");
                b.AddAttribute(123, "title", c.HeaderText);
                b.OpenElement(124, "span");
                b.AddAttribute(125, "class", "e-headertext");
                if (AllowSorting && c.AllowSorting && c.Field is not null)
                {
                    b.AddAttribute(126, "style", "cursor:pointer;");
                    b.AddAttribute(127, "onclick", EventCallback.Factory.Create(this, () => SortAsync(c)));
                }
                b.AddContent(128, c.HeaderText ?? c.Field);
                var sort = _sorted.FirstOrDefault(s => s.Name == c.Field);
                if (sort is not null) b.AddContent(129, sort.Direction == "ascending" ? " ▲" : " ▼");
                b.CloseElement();
                if (AllowFiltering && c.AllowFiltering && c.Field is not null)
                {
                    b.OpenElement(130, "button");
                    b.AddAttribute(131, "type", "button");
                    b.AddAttribute(132, "class", Html.Css("e-filtermenudiv", _filters.ContainsKey(c.Field) ? "e-filtered" : null));
                    b.AddAttribute(133, "title", "Filtern");
                    b.AddAttribute(134, "style", $"border:none;background:none;cursor:pointer;padding:0 2px;{(_filters.ContainsKey(c.Field) ? "color:#0d6efd;" : "color:#888;")}");
                    b.AddAttribute(135, "onclick", EventCallback.Factory.Create(this, () => OpenFilterAsync(c)));
                    b.AddContent(136, "⏷");
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(140, "tbody");
            b.AddAttribute(141, "class", "e-content");
            if (_view.Count == 0)
            {
                b.OpenElement(142, "tr");
                b.AddAttribute(143, "class", "e-emptyrow");
                b.OpenElement(144, "td");
                b.AddAttribute(145, "colspan", Math.Max(1, span));
                b.AddAttribute(146, "style", "padding:8px;");
                if (_templates?.EmptyRecordTemplate is { } empty) b.AddContent(147, empty(new EmptyRecordTemplateContext()));
                else b.AddContent(148, "Keine Datensätze vorhanden");
                b.CloseElement();
                b.CloseElement();
            }
            for (int i = 0; i < _view.Count; i++)
            {
                var index = i;
                var item = _view[i];
                var key = KeyOf(item);
                b.OpenRegion(150);
                if (_editing is not null && Equals(KeyOf(_editing), key)) BuildEditRow(b, columns, detail is not null, span);
                else
                {
                    var selected = IsSelected(item);
                    b.OpenElement(0, "tr");
                    b.AddAttribute(1, "class", Html.Css("e-row", index % 2 == 1 ? "e-altrow" : null, selected ? "e-active" : null));
                    b.AddAttribute(2, "aria-selected", selected ? "true" : "false");
                    b.AddAttribute(3, "style", selected ? "background:#cfe2ff;" : null);
                    b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => SelectAsync(index, e.CtrlKey || e.MetaKey, e.ShiftKey, true)));
                    b.AddAttribute(5, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BeginEditAsync(item)));
                    b.AddAttribute(6, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, e => OpenMenuAsync(e, index)));
                    b.AddEventPreventDefaultAttribute(7, "oncontextmenu", ContextMenuItems is not null);
                    if (detail is not null)
                    {
                        var expanded = key is not null && _expanded.Contains(key);
                        b.OpenElement(8, "td");
                        b.AddAttribute(9, "class", Html.Css("e-detailrowcollapse", expanded ? "e-detailrowexpand" : null));
                        b.AddAttribute(10, "style", "cursor:pointer;text-align:center;");
                        b.AddAttribute(11, "onclick", EventCallback.Factory.Create(this, () => ExpandCollapseDetailRowAsync(item)));
                        b.AddEventStopPropagationAttribute(12, "onclick", true);
                        b.AddContent(13, expanded ? "▾" : "▸");
                        b.CloseElement();
                    }
                    foreach (var c in columns)
                    {
                        b.OpenElement(20, "td");
                        b.SetKey(c);
                        b.AddAttribute(21, "class", "e-rowcell");
                        var text = c.Template is null ? PropertyPath.Text(item, c.Field, c.Format) : null;
                        b.AddAttribute(22, "style", $"text-align:{Align(c)};padding:3px 6px;border-bottom:1px solid #eee;overflow:hidden;{(AllowTextWrap ? "" : "white-space:nowrap;")}{(ClipMode != ClipMode.Clip ? "text-overflow:ellipsis;" : "")}");
                        if (ClipMode == ClipMode.EllipsisWithTooltip && text is not null) b.AddAttribute(23, "title", text);
                        if (c.Template is not null) b.AddContent(24, c.Template(item!));
                        else b.AddContent(25, text);
                        b.CloseElement();
                    }
                    b.CloseElement();
                    if (detail is not null && key is not null && _expanded.Contains(key))
                    {
                        b.OpenElement(30, "tr");
                        b.AddAttribute(31, "class", "e-detailrow");
                        b.OpenElement(32, "td");
                        b.AddAttribute(33, "colspan", span);
                        b.AddAttribute(34, "class", "e-detailcell");
                        b.AddContent(35, detail(item!));
                        b.CloseElement();
                        b.CloseElement();
                    }
                }
                b.CloseRegion();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            if (AllowPaging) BuildPager(b);
            if (_menuOpen) BuildMenu(b);
            if (_filterColumn is not null) BuildFilterPopup(b);
            b.CloseElement();
        }

        private void BuildEditRow(RenderTreeBuilder b, List<GridColumn> columns, bool detail, int span)
        {
            b.OpenElement(0, "tr");
            b.AddAttribute(1, "class", "e-row e-editedrow");
            b.AddAttribute(2, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, EditKeyAsync));
            if (detail) { b.OpenElement(3, "td"); b.CloseElement(); }
            foreach (var c in columns)
            {
                b.OpenElement(10, "td");
                b.SetKey(c);
                b.AddAttribute(11, "class", "e-rowcell");
                if (Editable(c))
                {
                    var field = c.Field!;
                    var type = PropertyPath.Property(typeof(TValue), field)?.PropertyType;
                    if (_editing is not null && type is null) type = PropertyPath.Get(_editing, field)?.GetType();
                    var plain = type is null ? null : Nullable.GetUnderlyingType(type) ?? type;
                    if (plain is { IsEnum: true })
                    {
                        b.OpenElement(12, "select");
                        b.AddAttribute(13, "name", field);
                        b.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _editValues[field] = e.Value?.ToString()));
                        foreach (var name in Enum.GetNames(plain))
                        {
                            b.OpenElement(15, "option");
                            b.AddAttribute(16, "value", name);
                            b.AddAttribute(17, "selected", _editValues.GetValueOrDefault(field) == name);
                            b.AddContent(18, name);
                            b.CloseElement();
                        }
                        b.CloseElement();
                    }
                    else
                    {
                        b.OpenElement(20, "input");
                        b.AddAttribute(21, "name", field);
                        b.AddAttribute(22, "class", "e-input e-field");
                        b.AddAttribute(23, "style", "width:100%;box-sizing:border-box;");
                        if (plain == typeof(bool))
                        {
                            b.AddAttribute(24, "type", "checkbox");
                            b.AddAttribute(25, "checked", _editValues.GetValueOrDefault(field) == "true");
                            b.AddAttribute(26, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _editValues[field] = e.Value is true ? "true" : "false"));
                        }
                        else
                        {
                            b.AddAttribute(27, "type", plain == typeof(DateOnly) ? "date" : plain == typeof(DateTime) ? "datetime-local" : "text");
                            b.AddAttribute(28, "value", _editValues.GetValueOrDefault(field));
                            b.AddAttribute(29, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _editValues[field] = e.Value?.ToString()));
                        }
                        b.CloseElement();
                    }
                }
                else if (c.Template is not null) b.AddContent(30, c.Template(_editing!));
                else b.AddContent(31, PropertyPath.Text(_editing, c.Field, c.Format));
                b.CloseElement();
            }
            b.CloseElement();
            b.OpenElement(40, "tr");
            b.AddAttribute(41, "class", "e-editbuttons");
            b.OpenElement(42, "td");
            b.AddAttribute(43, "colspan", span);
            b.AddAttribute(44, "style", "text-align:right;padding:4px;");
            Button(b, 45, "Speichern", "e-primary", EventCallback.Factory.Create(this, SaveEditAsync));
            Button(b, 50, "Abbrechen", null, EventCallback.Factory.Create(this, CancelEditAsync));
            b.CloseElement();
            b.CloseElement();
        }

        private static void Button(RenderTreeBuilder b, int seq, string text, string? css, EventCallback onclick, string? title = null)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", Html.Css("e-btn", css));
            b.AddAttribute(3, "title", title);
            b.AddAttribute(4, "onclick", onclick);
            b.AddContent(5, text);
            b.CloseElement();
            b.CloseRegion();
        }

        private void BuildToolbar(RenderTreeBuilder b)
        {
            if (Toolbar is not IEnumerable items) return;
            b.OpenElement(20, "div");
            b.AddAttribute(21, "class", "e-toolbar");
            b.AddAttribute(22, "style", "display:flex;flex-wrap:wrap;align-items:center;gap:4px;padding:4px;position:relative;");
            foreach (var entry in items)
            {
                b.OpenRegion(23);
                switch (entry)
                {
                    case "ColumnChooser":
                        Button(b, 0, "Spalten", "e-columnchooser", EventCallback.Factory.Create(this, () => _chooserOpen = !_chooserOpen), "Spaltenauswahl");
                        if (_chooserOpen) BuildChooser(b);
                        break;
                    case "Search":
                        b.OpenElement(10, "input");
                        b.AddAttribute(11, "type", "search");
                        b.AddAttribute(12, "class", "e-input e-search");
                        b.AddAttribute(13, "placeholder", "Suchen");
                        b.AddAttribute(14, "value", _searchKey);
                        b.AddAttribute(15, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SearchAsync(e.Value?.ToString() ?? string.Empty)));
                        b.CloseElement();
                        break;
                    case ItemModel { Template: { } template } model:
                        b.OpenElement(20, "div");
                        b.AddAttribute(21, "id", model.Id);
                        b.AddAttribute(22, "class", Html.Css("e-toolbar-item", "e-template", model.CssClass));
                        b.AddContent(23, template);
                        b.CloseElement();
                        break;
                    case ItemModel model:
                        b.OpenElement(30, "button");
                        b.AddAttribute(31, "type", "button");
                        b.AddAttribute(32, "id", model.Id);
                        b.AddAttribute(33, "class", Html.Css("e-btn", "e-toolbar-item", model.CssClass));
                        b.AddAttribute(34, "title", model.TooltipText);
                        b.AddAttribute(35, "disabled", model.Disabled);
                        b.AddAttribute(36, "onclick", EventCallback.Factory.Create(this, () => ToolbarClickAsync(model)));
                        Html.Icon(b, 37, model.PrefixIcon);
                        if (!string.IsNullOrEmpty(model.Text)) b.AddContent(39, " " + model.Text);
                        b.CloseElement();
                        break;
                    // Any other entry, including the names "Edit", "Update" and "Cancel" or
                    // ToolbarItems values, becomes a plain button that only raises OnToolbarClick
                    // with its name; Syncfusion runs the built-in action for those items.
                    default:
                        var item = new ItemModel { Id = entry?.ToString(), Text = entry?.ToString() };
                        Button(b, 40, item.Text ?? string.Empty, "e-toolbar-item", EventCallback.Factory.Create(this, () => ToolbarClickAsync(item)));
                        break;
                }
                b.CloseRegion();
            }
            b.CloseElement();
        }

        private void BuildChooser(RenderTreeBuilder b)
        {
            b.OpenElement(50, "div");
            b.AddAttribute(51, "class", "e-ccdlg e-popup");
            b.AddAttribute(52, "style", "position:absolute;top:100%;left:4px;z-index:1000;background:#fff;border:1px solid #ccc;padding:6px;max-height:320px;overflow:auto;box-shadow:0 2px 6px rgba(0,0,0,.2);");
            foreach (var c in _columns.Where(c => c.ShowInColumnChooser))
            {
                b.OpenElement(53, "label");
                b.SetKey(c);
                b.AddAttribute(54, "style", "display:block;white-space:nowrap;");
                b.OpenElement(55, "input");
                b.AddAttribute(56, "type", "checkbox");
                b.AddAttribute(57, "checked", c.Visible);
                b.AddAttribute(58, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ToggleColumnAsync(c, e.Value is true)));
                b.CloseElement();
                b.AddContent(59, " " + (c.HeaderText ?? c.Field));
                b.CloseElement();
            }
            Button(b, 60, "Schließen", null, EventCallback.Factory.Create(this, () => _chooserOpen = false));
            b.CloseElement();
        }

        private void BuildPager(RenderTreeBuilder b)
        {
            var size = PageSize;
            int pages = size > 0 ? Math.Max(1, (_total + size - 1) / size) : 1;
            b.OpenElement(200, "div");
            b.AddAttribute(201, "class", "e-pager");
            b.AddAttribute(202, "style", "display:flex;align-items:center;gap:6px;padding:4px;border-top:1px solid #ddd;");
            Button(b, 203, "«", "e-firstpage", EventCallback.Factory.Create(this, () => GoToPageAsync(1)), "Erste Seite");
            Button(b, 210, "‹", "e-prevpage", EventCallback.Factory.Create(this, () => GoToPageAsync(_page - 1)), "Vorherige Seite");
            b.OpenElement(220, "span");
            b.AddAttribute(221, "class", "e-pagecountmsg");
            b.AddContent(222, $"Seite {_page} von {pages} ({_total} Einträge)");
            b.CloseElement();
            Button(b, 223, "›", "e-nextpage", EventCallback.Factory.Create(this, () => GoToPageAsync(Math.Min(pages, _page + 1))), "Nächste Seite");
            Button(b, 230, "»", "e-lastpage", EventCallback.Factory.Create(this, () => GoToPageAsync(pages)), "Letzte Seite");
            var sizes = _pageSettings?.PageSizes switch
            {
                IEnumerable<string> s => s.ToList(),
                IEnumerable e and not string => e.Cast<object>().Select(o => Convert.ToString(o, CultureInfo.InvariantCulture) ?? string.Empty).ToList(),
                true => new List<string> { "12", "50", "100", "All" },
                _ => null,
            };
            if (sizes is not null)
            {
                b.OpenElement(240, "select");
                b.AddAttribute(241, "class", "e-pagesizes");
                b.AddAttribute(242, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    _pageSizeChosen = int.TryParse(e.Value?.ToString(), out var n) ? n : 0;
                    return GoToPageAsync(1);
                }));
                foreach (var s in sizes)
                {
                    var n = int.TryParse(s, out var v) ? v : 0;
                    b.OpenElement(243, "option");
                    b.AddAttribute(244, "value", n.ToString(CultureInfo.InvariantCulture));
                    b.AddAttribute(245, "selected", n == size);
                    b.AddContent(246, s == "All" ? "Alle" : s);
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }

        private void BuildMenu(RenderTreeBuilder b)
        {
            b.OpenElement(300, "div");
            b.AddAttribute(301, "style", "position:fixed;inset:0;z-index:1999;");
            b.AddAttribute(302, "onclick", EventCallback.Factory.Create(this, () => _menuOpen = false));
            b.AddAttribute(303, "oncontextmenu", EventCallback.Factory.Create(this, () => _menuOpen = false));
            b.AddEventPreventDefaultAttribute(304, "oncontextmenu", true);
            b.CloseElement();
            b.OpenElement(305, "ul");
            b.AddAttribute(306, "class", "e-contextmenu e-menu-parent");
            b.AddAttribute(307, "role", "menu");
            b.AddAttribute(308, "style", $"position:fixed;left:{_menuX.ToString(CultureInfo.InvariantCulture)}px;top:{_menuY.ToString(CultureInfo.InvariantCulture)}px;z-index:2000;background:#fff;border:1px solid #ccc;list-style:none;margin:0;padding:4px 0;min-width:180px;box-shadow:0 2px 6px rgba(0,0,0,.2);");
            BuildMenuItems(b, _menuItems);
            b.CloseElement();
        }

        private void BuildMenuItems(RenderTreeBuilder b, List<ContextMenuItemModel> items)
        {
            foreach (var item in items.Where(i => !i.Hidden))
            {
                b.OpenRegion(0);
                // A parent with sub-items is drawn inactive and its sub-items are listed indented
                // beneath it, rather than in a fly-out submenu as Syncfusion shows them.
                MenuEntry(b, item.Id, item.Text, item.IconCss, item.Separator, item.Disabled || item.Items is { Count: > 0 }, () => MenuClickAsync(item));
                if (item.Items is { Count: > 0 } sub)
                {
                    b.OpenElement(1, "ul");
                    b.AddAttribute(2, "class", "e-menu-parent e-ul");
                    b.AddAttribute(3, "style", "list-style:none;margin:0;padding-left:16px;");
                    foreach (var s in sub.Where(s => !s.Hidden))
                    {
                        b.OpenRegion(4);
                        MenuEntry(b, s.Id, s.Text, s.IconCss, s.Separator, s.Disabled,
                            () => MenuClickAsync(new ContextMenuItemModel { Id = s.Id, Text = s.Text, IconCss = s.IconCss }));
                        b.CloseRegion();
                    }
                    b.CloseElement();
                }
                b.CloseRegion();
            }
        }

        private void MenuEntry(RenderTreeBuilder b, string? id, string? text, string? iconCss, bool separator, bool inactive, Func<Task> click)
        {
            b.OpenElement(0, "li");
            if (separator)
            {
                b.AddAttribute(1, "class", "e-separator");
                b.AddAttribute(2, "style", "border-top:1px solid #ddd;margin:4px 0;");
                b.CloseElement();
                return;
            }
            b.AddAttribute(3, "id", id);
            b.AddAttribute(4, "class", "e-menu-item");
            b.AddAttribute(5, "role", "menuitem");
            b.AddAttribute(6, "style", $"padding:4px 12px;white-space:nowrap;{(inactive ? "" : "cursor:pointer;")}");
            if (!inactive) b.AddAttribute(7, "onclick", EventCallback.Factory.Create(this, click));
            Html.Icon(b, 8, iconCss);
            b.AddContent(10, " " + text);
            b.CloseElement();
        }

        private void BuildFilterPopup(RenderTreeBuilder b)
        {
            var column = _filterColumn!;
            b.OpenElement(400, "div");
            b.AddAttribute(401, "class", "e-filter-popup e-popup");
            b.AddAttribute(402, "style", "position:absolute;top:40px;left:20px;z-index:1500;background:#fff;border:1px solid #ccc;padding:8px;min-width:200px;box-shadow:0 2px 6px rgba(0,0,0,.2);");
            b.OpenElement(403, "div");
            b.AddAttribute(404, "style", "font-weight:bold;margin-bottom:4px;");
            b.AddContent(405, column.HeaderText ?? column.Field);
            b.CloseElement();
            b.OpenElement(406, "div");
            b.AddAttribute(407, "style", "max-height:260px;overflow:auto;");
            foreach (var choice in _filterChoices)
            {
                b.OpenElement(408, "label");
                b.SetKey(choice);
                b.AddAttribute(409, "style", "display:block;white-space:nowrap;");
                b.OpenElement(410, "input");
                b.AddAttribute(411, "type", "checkbox");
                b.AddAttribute(412, "checked", _filterChecked.Contains(choice));
                b.AddAttribute(413, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    if (e.Value is true) _filterChecked.Add(choice); else _filterChecked.Remove(choice);
                }));
                b.CloseElement();
                b.AddContent(414, " ");
                if (column.FilterItemTemplate is not null && choice.Length > 0)
                    b.AddContent(415, column.FilterItemTemplate(new FilterItemTemplateContext { Value = choice, Field = column.Field }));
                else b.AddContent(416, choice.Length == 0 ? "(leer)" : choice);
                b.CloseElement();
            }
            b.CloseElement();
            Button(b, 420, "OK", "e-primary", EventCallback.Factory.Create(this, () => ApplyFilterAsync(false)));
            Button(b, 430, "Filter löschen", null, EventCallback.Factory.Create(this, () => ApplyFilterAsync(true)));
            Button(b, 440, "Abbrechen", null, EventCallback.Factory.Create(this, () => _filterColumn = null));
            b.CloseElement();
        }

        private static string Align(GridColumn c) => c.TextAlign switch
        {
            TextAlign.Right => "right",
            TextAlign.Center => "center",
            _ => "left",
        };

        private static string Unit(string width) => width.All(ch => char.IsDigit(ch) || ch == '.') ? width + "px" : width;
    }
}
