// Stand-in for Syncfusion Blazor Navigations, written for this project: toolbar item models,
// context menu, stepper and tabs as plain HTML.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Navigations
{
    /// <summary>
    /// Toolbar item models, a context menu, a stepper and tabs, all rendered as plain HTML. Each
    /// host (SfContextMenu, SfStepper, SfTab) passes itself down to its children as a cascading
    /// value. The children either register with the host or call back into it to change the
    /// selection and raise the host's events.
    /// </summary>
    public enum ItemType { Button, Separator, Input }
    public enum StepperLabelPosition { Top, Bottom, Start, End }

    /// <summary>A toolbar item: a button (Text, PrefixIcon, TooltipText) or, with Template, any content.</summary>
    public class ItemModel
    {
        public string? Id { get; set; }
        public string? Text { get; set; }
        public string? TooltipText { get; set; }
        public string? PrefixIcon { get; set; }
        public string? CssClass { get; set; }
        public bool Disabled { get; set; }
        public ItemType Type { get; set; }
        public RenderFragment? Template { get; set; }
    }

    public class ToolbarItem : ItemModel { }

    public class ClickEventArgs
    {
        public ItemModel Item { get; set; } = new();
        public bool Cancel { get; set; }
    }

    // ---- context menu ----

    /// <summary>A menu entry; declared inside MenuItems, and the item type of SfContextMenu.</summary>
    public class MenuItem : ComponentBase
    {
        [CascadingParameter] internal IMenuHost? Menu { get; set; }
        [Parameter] public string? Id { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public bool Hidden { get; set; }
        [Parameter] public bool Separator { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (Hidden) return;
            b.OpenElement(0, "li");
            b.AddAttribute(1, "id", Id);
            b.AddAttribute(2, "role", "menuitem");
            b.AddAttribute(3, "class", Html.Css(Separator ? "e-separator" : "e-menu-item", Disabled ? "e-disabled" : null));
            b.AddAttribute(4, "style", Separator ? "border-top:1px solid #ddd;margin:4px 0;" : "padding:4px 12px;cursor:pointer;white-space:nowrap;");
            if (!Separator && !Disabled && Menu is not null)
                b.AddAttribute(5, "onclick", EventCallback.Factory.Create(this, () => Menu.SelectAsync(this)));
            if (!Separator)
            {
                Html.Icon(b, 6, IconCss);
                b.AddContent(8, " " + Text);
            }
            b.CloseElement();
        }
    }

    public class ContextMenuItem : MenuItem { }

    public class MenuItems : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
    }

    public class MenuEventArgs<TValue>
    {
        public TValue? Item { get; set; }
        public string? Name { get; set; }
    }

    public class MenuEvents<TValue> : ComponentBase
    {
        [CascadingParameter] internal IMenuHost? Menu { get; set; }
        [Parameter] public EventCallback<MenuEventArgs<TValue>> ItemSelected { get; set; }
        protected override void OnInitialized() => Menu?.SetEvents(this);
    }

    internal interface IMenuHost
    {
        Task SelectAsync(MenuItem item);
        void SetEvents(object events);
    }

    /// <summary>A context menu shown by OpenAsync at a page position; its MenuItems fire ItemSelected.</summary>
    public class SfContextMenu<TValue> : ComponentBase, IMenuHost
    {
        [Parameter] public string? ID { get; set; }
        /// <summary>
        /// Target is never read, so the menu does not open on a right-click of the target element
        /// as it does in Syncfusion. It shows only when OpenAsync is called.
        /// </summary>
        [Parameter] public string? Target { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        private MenuEvents<TValue>? _events;
        private bool _open;
        private double _left, _top;

        void IMenuHost.SetEvents(object events) => _events = events as MenuEvents<TValue>;

        async Task IMenuHost.SelectAsync(MenuItem item)
        {
            _open = false;
            StateHasChanged();
            if (_events is not null && item is TValue value)
                await _events.ItemSelected.InvokeAsync(new MenuEventArgs<TValue> { Item = value, Name = "ItemSelected" });
        }

        public Task OpenAsync(double? left = null, double? top = null)
        {
            _left = left ?? 0;
            _top = top ?? 0;
            _open = true;
            return InvokeAsync(StateHasChanged);
        }

        public Task CloseAsync()
        {
            _open = false;
            return InvokeAsync(StateHasChanged);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (_open)
            {
                b.OpenElement(0, "div");
                b.AddAttribute(1, "style", "position:fixed;inset:0;z-index:1999;");
                b.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, CloseAsync));
                b.CloseElement();
            }
            b.OpenElement(3, "ul");
            b.AddAttribute(4, "id", ID);
            b.AddAttribute(5, "role", "menu");
            b.AddAttribute(6, "class", Html.Css("e-contextmenu", CssClass));
            b.AddAttribute(7, "style", $"display:{(_open ? "block" : "none")};position:fixed;left:{_left.ToString(CultureInfo.InvariantCulture)}px;top:{_top.ToString(CultureInfo.InvariantCulture)}px;z-index:2000;background:#fff;border:1px solid #ccc;list-style:none;margin:0;padding:4px 0;box-shadow:0 2px 6px rgba(0,0,0,.2);");
            b.OpenComponent<CascadingValue<IMenuHost>>(8);
            b.AddComponentParameter(9, "Value", this);
            b.AddComponentParameter(10, "IsFixed", true);
            b.AddComponentParameter(11, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
        }
    }

    // ---- stepper ----

    public class StepperChangeEventArgs
    {
        public int ActiveStep { get; set; }
        public int PreviousStep { get; set; }
        public bool IsInteracted { get; set; }
        public bool Cancel { get; set; }
    }

    /// <summary>A row of steps; the page shows the content of <see cref="ActiveStep"/> itself.</summary>
    public class SfStepper : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public int ActiveStep { get; set; }
        [Parameter] public EventCallback<int> ActiveStepChanged { get; set; }
        [Parameter] public bool Linear { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        /// <summary>
        /// Only Bottom changes the layout, putting labels under the icons. Top, Start and End all
        /// give the same row layout here, unlike Syncfusion, which places the label on each of
        /// those sides.
        /// </summary>
        [Parameter] public StepperLabelPosition LabelPosition { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public EventCallback<StepperChangeEventArgs> StepChanging { get; set; }
        [Parameter] public EventCallback<StepperChangeEventArgs> StepChanged { get; set; }
        internal readonly List<StepperStep> Steps = new();

        internal void Register(StepperStep step) { if (!Steps.Contains(step)) { Steps.Add(step); StateHasChanged(); } }
        internal void Unregister(StepperStep step) => Steps.Remove(step);

        /// <summary>Moves to the next step. With a handler that completes at once, ActiveStep is set before this returns.</summary>
        public Task NextStepAsync() => GoToAsync(ActiveStep + 1, false);

        public Task PreviousStepAsync() => GoToAsync(ActiveStep - 1, false);

        internal async Task GoToAsync(int index, bool interacted)
        {
            if (index < 0 || index >= Math.Max(Steps.Count, 1) || index == ActiveStep) return;
            var args = new StepperChangeEventArgs { ActiveStep = index, PreviousStep = ActiveStep, IsInteracted = interacted };
            var changing = StepChanging.InvokeAsync(args);
            if (!changing.IsCompleted) await changing;
            if (args.Cancel) return;
            ActiveStep = index;
            StateHasChanged();
            await ActiveStepChanged.InvokeAsync(index);
            await StepChanged.InvokeAsync(args);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "nav");
            b.AddAttribute(1, "class", Html.Css("e-stepper", ReadOnly ? "e-stepper-readonly" : null, CssClass));
            b.OpenElement(2, "ol");
            b.AddAttribute(3, "class", "e-stepper-steps");
            b.AddAttribute(4, "style", "display:flex;list-style:none;margin:0;padding:0;gap:8px;");
            // Not fixed: the steps (plain parameters only) re-render with the stepper.
            b.OpenComponent<CascadingValue<SfStepper>>(5);
            b.AddComponentParameter(6, "Value", this);
            b.AddComponentParameter(8, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class StepperSteps : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
    }

    public class StepperStep : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfStepper? Stepper { get; set; }
        [Parameter] public string? Label { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public bool Disabled { get; set; }

        protected override void OnInitialized() => Stepper?.Register(this);
        public void Dispose() => Stepper?.Unregister(this);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var stepper = Stepper;
            int index = stepper?.Steps.IndexOf(this) ?? -1;
            int active = stepper?.ActiveStep ?? 0;
            bool clickable = stepper is { ReadOnly: false } && !Disabled && !(stepper.Linear && index > active + 1);
            b.OpenElement(0, "li");
            b.AddAttribute(1, "class", Html.Css("e-step-container", index == active ? "e-step-selected" : null, index < active ? "e-step-completed" : null, Disabled ? "e-step-disabled" : null, CssClass));
            b.AddAttribute(2, "aria-current", index == active ? "step" : null);
            b.AddAttribute(3, "style", $"display:flex;flex-direction:{(stepper?.LabelPosition == StepperLabelPosition.Bottom ? "column" : "row")};align-items:center;gap:4px;padding:4px 8px;{(index == active ? "font-weight:bold;" : "")}{(clickable ? "cursor:pointer;" : "")}");
            if (clickable)
                b.AddAttribute(4, "onclick", EventCallback.Factory.Create(this, () => stepper!.GoToAsync(index, true)));
            Html.Icon(b, 5, IconCss);
            b.OpenElement(7, "span");
            b.AddAttribute(8, "class", "e-step-label");
            b.AddContent(9, Label ?? Text);
            b.CloseElement();
            b.CloseElement();
        }
    }

    // ---- tabs ----

    public class SelectEventArgs
    {
        public int SelectedIndex { get; set; }
        public int PreviousIndex { get; set; }
        public bool IsInteracted { get; set; }
    }

    public class TabEvents : ComponentBase
    {
        [CascadingParameter] internal SfTab? Tab { get; set; }
        [Parameter] public EventCallback<SelectEventArgs> Selected { get; set; }
        protected override void OnInitialized() { if (Tab is not null) Tab.Events = this; }
    }

    /// <summary>Tabs: the headers in a row, below them the content of the selected item.</summary>
    public class SfTab : ComponentBase
    {
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public int SelectedItem { get; set; }
        [Parameter] public EventCallback<int> SelectedItemChanged { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        internal TabEvents? Events { get; set; }
        internal readonly List<TabItem> Items = new();

        internal void Register(TabItem item) { if (!Items.Contains(item)) { Items.Add(item); StateHasChanged(); } }
        internal void Unregister(TabItem item) => Items.Remove(item);

        public async Task SelectAsync(int index)
        {
            if (index == SelectedItem || index < 0 || index >= Items.Count) return;
            var previous = SelectedItem;
            SelectedItem = index;
            StateHasChanged();
            await SelectedItemChanged.InvokeAsync(index);
            // Selected always gets IsInteracted true here, even when SelectAsync is called from
            // code, unlike Syncfusion, where a selection made from code reports false.
            if (Events is not null) await Events.Selected.InvokeAsync(new SelectEventArgs { SelectedIndex = index, PreviousIndex = previous, IsInteracted = true });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "id", ID);
            b.AddAttribute(2, "class", Html.Css("e-tab", CssClass));
            b.AddAttribute(3, "style", "display:flex;flex-wrap:wrap;align-items:flex-end;");
            b.OpenComponent<CascadingValue<SfTab>>(4);
            b.AddComponentParameter(5, "Value", this);
            b.AddComponentParameter(7, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
        }
    }

    public class TabItems : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
    }

    /// <summary>Renders its header (in the header row) and, when selected, its content (full width below, by CSS order).</summary>
    public class TabItem : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfTab? Tab { get; set; }
        [Parameter] public RenderFragment? HeaderTemplate { get; set; }
        [Parameter] public RenderFragment? ContentTemplate { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public string? CssClass { get; set; }

        protected override void OnInitialized() => Tab?.Register(this);
        public void Dispose() => Tab?.Unregister(this);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            int index = Tab?.Items.IndexOf(this) ?? 0;
            bool active = index == (Tab?.SelectedItem ?? 0);
            b.OpenElement(0, "div");
            b.AddAttribute(1, "role", "tab");
            b.AddAttribute(2, "aria-selected", active ? "true" : "false");
            b.AddAttribute(3, "class", Html.Css("e-toolbar-item", active ? "e-active" : null, CssClass));
            b.AddAttribute(4, "style", $"order:0;padding:4px 12px;cursor:pointer;border-bottom:2px solid {(active ? "#0d6efd" : "transparent")};");
            if (!Disabled && Tab is not null)
                b.AddAttribute(5, "onclick", EventCallback.Factory.Create(this, () => Tab.SelectAsync(index)));
            b.AddContent(6, HeaderTemplate);
            b.CloseElement();
            if (active)
            {
                b.OpenElement(7, "div");
                b.AddAttribute(8, "role", "tabpanel");
                b.AddAttribute(9, "class", "e-content e-item e-active");
                b.AddAttribute(10, "style", "order:1;flex-basis:100%;");
                b.AddContent(11, ContentTemplate);
                b.CloseElement();
            }
        }
    }
}
