// Stand-in for Syncfusion Blazor DropDowns, SplitButtons and Calendars, written for this project:
// a <select> drop-down list, a drop-down button with a menu, a date range picker with presets.
using System.Collections;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.DropDowns
{
    public class ChangeEventArgs<TValue, TItem>
    {
        public TValue? Value { get; set; }
        public TValue? PreviousValue { get; set; }
        public TItem? ItemData { get; set; }
        public TItem? PreviousItemData { get; set; }
        public bool IsInteracted { get; set; }
    }

    public class PopupEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ClosedEventArgs { }

    internal interface IDropDownHost
    {
        void SetFields(DropDownListFieldSettings fields);
        void SetEvents(object events);
        void SetTemplates(object templates);
    }

    public class DropDownListFieldSettings : ComponentBase
    {
        [CascadingParameter] internal IDropDownHost? DropDown { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? Value { get; set; }
        /// <summary>
        /// GroupBy is never read in this stub, so items appear as one flat list. Syncfusion groups
        /// them under headers by this field.
        /// </summary>
        [Parameter] public string? GroupBy { get; set; }
        protected override void OnParametersSet() => DropDown?.SetFields(this);
    }

    public class DropDownListEvents<TValue, TItem> : ComponentBase
    {
        [CascadingParameter] internal IDropDownHost? DropDown { get; set; }
        [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }
        [Parameter] public EventCallback<PopupEventArgs> Opened { get; set; }
        [Parameter] public EventCallback<ClosedEventArgs> Closed { get; set; }
        protected override void OnInitialized() => DropDown?.SetEvents(this);
    }

    public class DropDownListTemplates<TItem> : ComponentBase
    {
        [CascadingParameter] internal IDropDownHost? DropDown { get; set; }
        [Parameter] public RenderFragment? NoRecordsTemplate { get; set; }
        /// <summary>
        /// ItemTemplate is never rendered in this stub: option text always comes from the Text
        /// field. Syncfusion renders each item through this template.
        /// </summary>
        [Parameter] public RenderFragment<TItem>? ItemTemplate { get; set; }
        /// <summary>Takes attributes no parameter names (markup that passes TValue here).</summary>
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Unmatched { get; set; }
        protected override void OnInitialized() => DropDown?.SetTemplates(this);
    }

    /// <summary>A drop-down list as a &lt;select&gt;: item text and value come from the field settings (Text/Value properties).</summary>
    [CascadingTypeParameter(nameof(TValue))]
    [CascadingTypeParameter(nameof(TItem))]
    public class SfDropDownList<TValue, TItem> : SfInputBase<TValue>, IDropDownHost
    {
        [Parameter] public IEnumerable<TItem>? DataSource { get; set; }
        /// <summary>
        /// AllowFiltering, ShowClearButton and PopupHeight are never read in this stub, so there is
        /// no filter box, no clear icon and no set popup height. Syncfusion provides all three.
        /// </summary>
        [Parameter] public bool AllowFiltering { get; set; }
        [Parameter] public bool ShowClearButton { get; set; }
        [Parameter] public string? PopupHeight { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        private DropDownListFieldSettings? _fields;
        private DropDownListEvents<TValue, TItem>? _events;
        private DropDownListTemplates<TItem>? _templates;

        void IDropDownHost.SetFields(DropDownListFieldSettings fields)
        {
            var changed = _fields is null || _fields.Text != fields.Text || _fields.Value != fields.Value;
            _fields = fields;
            if (changed) StateHasChanged();
        }

        void IDropDownHost.SetEvents(object events) => _events = events as DropDownListEvents<TValue, TItem>;

        void IDropDownHost.SetTemplates(object templates)
        {
            _templates = templates as DropDownListTemplates<TItem>;
            StateHasChanged();
        }

        private object? ItemValue(TItem item) => _fields?.Value is { } v && item is not null && !IsSimple ? PropertyPath.Get(item, v) : item;
        private string ItemText(TItem item) => (_fields?.Text is { } t && item is not null && !IsSimple ? PropertyPath.Text(item, t) : Convert.ToString(item, CultureInfo.CurrentCulture)) ?? string.Empty;
        private static bool IsSimple => typeof(TItem) == typeof(string) || typeof(TItem).IsPrimitive || typeof(TItem).IsEnum;

        /// <summary>
        /// This stub only focuses the select and raises Opened. Unlike Syncfusion's ShowPopupAsync,
        /// it opens no item list.
        /// </summary>
        public async Task ShowPopupAsync()
        {
            await FocusAsync();
            if (_events is not null) await _events.Opened.InvokeAsync(new PopupEventArgs());
        }

        /// <summary>
        /// Only the Closed event is raised. Nothing is hidden, since this stub has no popup of its
        /// own.
        /// </summary>
        public Task HidePopupAsync() => _events?.Closed.InvokeAsync(new ClosedEventArgs()) ?? Task.CompletedTask;

        private async Task ChangedAsync(ChangeEventArgs e)
        {
            var items = DataSource?.ToList() ?? new List<TItem>();
            var previous = Value;
            var previousItem = items.FirstOrDefault(i => Equals(ItemValue(i), previous));
            TItem? item = int.TryParse(e.Value?.ToString(), out var index) && index >= 0 && index < items.Count ? items[index] : default;
            TValue? value = default;
            if (item is not null && PropertyPath.TryConvert(ItemValue(item), typeof(TValue), out var converted)) value = (TValue?)converted;
            await SetValueAsync(value);
            if (_events is not null)
                await _events.ValueChange.InvokeAsync(new ChangeEventArgs<TValue, TItem> { Value = value, PreviousValue = previous, ItemData = item, PreviousItemData = previousItem, IsInteracted = true });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var items = DataSource?.ToList() ?? new List<TItem>();
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", Html.Css("e-ddl", "e-input-group", "e-control-wrapper", IsDisabled ? "e-disabled" : null, CssClass));
            b.AddAttribute(2, "style", Width is null ? null : $"width:{Width};");
            Label(b, 3);
            b.OpenElement(10, "select");
            b.AddAttribute(11, "id", ID);
            b.AddAttribute(12, "class", Html.Css("e-control", "e-dropdownlist", ErrorClass(ValueExpression)));
            b.AddAttribute(13, "style", "width:100%;");
            b.AddAttribute(14, "disabled", IsDisabled || Readonly);
            b.AddAttribute(15, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChangedAsync));
            b.AddAttribute(16, "onfocusin", EventCallback.Factory.Create(this, () => FocusChangedAsync(true)));
            b.AddAttribute(17, "onfocusout", EventCallback.Factory.Create(this, async () =>
            {
                await FocusChangedAsync(false);
                if (_events is not null) await _events.Closed.InvokeAsync(new ClosedEventArgs());
            }));
            b.AddMultipleAttributes(18, HtmlAttributes);
            b.AddElementReferenceCapture(19, r => Element = r);
            var selected = items.FindIndex(i => Equals(ItemValue(i), Value) || Value is not null && Equals(Convert.ToString(ItemValue(i), CultureInfo.InvariantCulture), Convert.ToString(Value, CultureInfo.InvariantCulture)));
            b.OpenElement(20, "option");
            b.AddAttribute(21, "value", "-1");
            b.AddAttribute(22, "disabled", true);
            b.AddAttribute(23, "selected", selected < 0);
            b.AddContent(24, FloatLabelType == FloatLabelType.Never ? Placeholder : string.Empty);
            b.CloseElement();
            for (int i = 0; i < items.Count; i++)
            {
                b.OpenElement(30, "option");
                b.AddAttribute(31, "value", i.ToString(CultureInfo.InvariantCulture));
                b.AddAttribute(32, "selected", i == selected);
                b.AddContent(33, ItemText(items[i]));
                b.CloseElement();
            }
            b.CloseElement();
            if (items.Count == 0 && _templates?.NoRecordsTemplate is { } none)
            {
                b.OpenElement(40, "div");
                b.AddAttribute(41, "class", "e-nodata");
                b.AddContent(42, none);
                b.CloseElement();
            }
            b.OpenComponent<CascadingValue<IDropDownHost>>(50);
            b.AddComponentParameter(51, "Value", this);
            b.AddComponentParameter(52, "IsFixed", true);
            b.AddComponentParameter(53, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.SplitButtons
{
    public class MenuEventArgs
    {
        public DropDownMenuItem Item { get; set; } = new();
        public string? Name { get; set; }
    }

    internal interface IDropDownButtonHost
    {
        Task SelectAsync(DropDownMenuItem item);
        void SetEvents(DropDownButtonEvents events);
    }

    /// <summary>A menu entry: declared inside DropDownMenuItems or given in the Items list.</summary>
    public class DropDownMenuItem : ComponentBase
    {
        [CascadingParameter] internal IDropDownButtonHost? Button { get; set; }
        [Parameter] public string? Id { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public bool Separator { get; set; }
        /// <summary>
        /// Url is never rendered in this stub, so an item with a Url does not navigate. Syncfusion
        /// renders such an item as a link.
        /// </summary>
        [Parameter] public string? Url { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Render(b, this, Button, this);

        internal static void Render(RenderTreeBuilder b, DropDownMenuItem item, IDropDownButtonHost? host, object receiver)
        {
            b.OpenElement(0, "li");
            b.AddAttribute(1, "id", item.Id);
            b.AddAttribute(2, "role", "menuitem");
            b.AddAttribute(3, "class", Html.Css(item.Separator ? "e-separator" : "e-item", item.Disabled ? "e-disabled" : null));
            b.AddAttribute(4, "style", item.Separator ? "border-top:1px solid #ddd;margin:4px 0;" : "padding:4px 12px;cursor:pointer;white-space:nowrap;");
            if (!item.Separator && !item.Disabled && host is not null)
                b.AddAttribute(5, "onclick", EventCallback.Factory.Create(receiver, () => host.SelectAsync(item)));
            Html.Icon(b, 6, item.IconCss);
            b.AddContent(8, item.Separator ? null : " " + item.Text);
            b.CloseElement();
        }
    }

    public class DropDownMenuItems : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
    }

    public class DropDownButtonEvents : ComponentBase
    {
        [CascadingParameter] internal IDropDownButtonHost? Button { get; set; }
        [Parameter] public EventCallback<MenuEventArgs> ItemSelected { get; set; }
        protected override void OnInitialized() => Button?.SetEvents(this);
    }

    /// <summary>A button that opens a menu of DropDownMenuItems (from Items and from ChildContent).</summary>
    public class SfDropDownButton : ComponentBase, IDropDownButtonHost
    {
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Content { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public List<DropDownMenuItem>? Items { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? HtmlAttributes { get; set; }
        private DropDownButtonEvents? _events;
        private bool _open;

        void IDropDownButtonHost.SetEvents(DropDownButtonEvents events) => _events = events;

        async Task IDropDownButtonHost.SelectAsync(DropDownMenuItem item)
        {
            _open = false;
            StateHasChanged();
            if (_events is not null) await _events.ItemSelected.InvokeAsync(new MenuEventArgs { Item = item, Name = "ItemSelected" });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "e-dropdown-btn-wrapper");
            b.AddAttribute(2, "style", "position:relative;display:inline-block;");
            b.OpenElement(3, "button");
            b.AddAttribute(4, "id", ID);
            b.AddAttribute(5, "type", "button");
            b.AddAttribute(6, "class", Html.Css("e-btn", "e-dropdown-btn", CssClass));
            b.AddAttribute(7, "disabled", Disabled);
            b.AddAttribute(8, "aria-expanded", _open ? "true" : "false");
            b.AddAttribute(9, "onclick", EventCallback.Factory.Create(this, () => _open = !_open));
            b.AddMultipleAttributes(10, HtmlAttributes);
            Html.Icon(b, 11, IconCss);
            b.AddContent(13, " " + Content + " ▾");
            b.CloseElement();
            if (_open)
            {
                b.OpenElement(14, "div");
                b.AddAttribute(15, "style", "position:fixed;inset:0;z-index:1999;");
                b.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, () => _open = false));
                b.CloseElement();
            }
            b.OpenElement(17, "ul");
            b.AddAttribute(18, "class", "e-dropdown-popup e-ul");
            b.AddAttribute(19, "role", "menu");
            b.AddAttribute(20, "style", $"display:{(_open ? "block" : "none")};position:absolute;top:100%;left:0;z-index:2000;background:#fff;border:1px solid #ccc;list-style:none;margin:0;padding:4px 0;min-width:160px;max-height:400px;overflow:auto;box-shadow:0 2px 6px rgba(0,0,0,.2);");
            foreach (var item in Items ?? Enumerable.Empty<DropDownMenuItem>())
            {
                b.OpenRegion(21);
                DropDownMenuItem.Render(b, item, this, this);
                b.CloseRegion();
            }
            b.OpenComponent<CascadingValue<IDropDownButtonHost>>(22);
            b.AddComponentParameter(23, "Value", this);
            b.AddComponentParameter(24, "IsFixed", true);
            b.AddComponentParameter(25, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.Calendars
{
    internal interface IRangeHost
    {
        Task SetRangeAsync(DateTime start, DateTime end);
    }

    public class DateRangePickerPresets : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "e-presets");
            b.AddAttribute(2, "style", "display:flex;flex-wrap:wrap;gap:4px;margin-top:6px;");
            b.AddContent(3, ChildContent);
            b.CloseElement();
        }
    }

    /// <summary>A preset: a button that sets the picker's range.</summary>
    public class DateRangePickerPreset : ComponentBase
    {
        [CascadingParameter] internal IRangeHost? Picker { get; set; }
        [Parameter] public string? Label { get; set; }
        [Parameter] public DateTime Start { get; set; }
        [Parameter] public DateTime End { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", "e-btn e-list-item");
            if (Picker is not null) b.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, () => Picker.SetRangeAsync(Start, End)));
            b.AddContent(4, Label);
            b.CloseElement();
        }
    }

    /// <summary>Start and end as two date inputs, bound two-way (DateOnly, DateTime or their nullable forms).</summary>
    public class SfDateRangePicker<TValue> : ComponentBase, IRangeHost
    {
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        /// <summary>
        /// Format is never read in this stub: the browser's date input decides how dates look.
        /// Syncfusion formats them with this pattern.
        /// </summary>
        [Parameter] public string? Format { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public TValue? StartDate { get; set; }
        [Parameter] public EventCallback<TValue> StartDateChanged { get; set; }
        [Parameter] public System.Linq.Expressions.Expression<Func<TValue>>? StartDateExpression { get; set; }
        [Parameter] public TValue? EndDate { get; set; }
        [Parameter] public EventCallback<TValue> EndDateChanged { get; set; }
        [Parameter] public System.Linq.Expressions.Expression<Func<TValue>>? EndDateExpression { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        async Task IRangeHost.SetRangeAsync(DateTime start, DateTime end)
        {
            await SetAsync(true, start.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            await SetAsync(false, end.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        private async Task SetAsync(bool start, string? text)
        {
            PropertyPath.TryConvert(string.IsNullOrEmpty(text) ? null : DateOnly.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture), typeof(TValue), out var converted);
            var value = (TValue?)converted;
            if (start) { StartDate = value; await StartDateChanged.InvokeAsync(value!); }
            else { EndDate = value; await EndDateChanged.InvokeAsync(value!); }
            StateHasChanged();
        }

        private static string? IsoText(TValue? value) => value switch
        {
            DateOnly d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            DateTime d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            DateTimeOffset d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            _ => null,
        };

        private void DateInput(RenderTreeBuilder b, int seq, bool start, string label)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "label");
            b.AddContent(1, label + " ");
            b.OpenElement(2, "input");
            b.AddAttribute(3, "type", "date");
            b.AddAttribute(4, "class", "e-input");
            b.AddAttribute(5, "disabled", !Enabled);
            b.AddAttribute(6, "value", IsoText(start ? StartDate : EndDate));
            b.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetAsync(start, e.Value?.ToString())));
            b.CloseElement();
            b.CloseElement();
            b.CloseRegion();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "id", ID);
            b.AddAttribute(2, "class", Html.Css("e-daterangepicker", "e-control-wrapper", CssClass));
            // Placeholder becomes only a tooltip on the wrapper in this stub. Syncfusion shows it
            // as placeholder text inside its single input.
            b.AddAttribute(3, "title", Placeholder);
            // Start and end are two separate browser date inputs with fixed labels in this stub.
            // Syncfusion shows one input with a calendar popup.
            DateInput(b, 10, true, "von");
            b.AddContent(20, " ");
            DateInput(b, 30, false, "bis");
            b.OpenComponent<CascadingValue<IRangeHost>>(40);
            b.AddComponentParameter(41, "Value", this);
            b.AddComponentParameter(42, "IsFixed", true);
            b.AddComponentParameter(43, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
        }
    }
}
