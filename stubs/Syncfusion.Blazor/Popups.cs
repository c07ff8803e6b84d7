// Stand-in for Syncfusion Blazor Popups, written for this project: SfDialog (a fixed, centred
// div over an optional modal overlay), SfDialogService with its host SfDialogProvider, SfTooltip.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Popups
{
    /// <summary>
    /// Dialogs, a service whose alert, confirm and prompt requests are shown as dialogs by a
    /// provider component, and a hover or focus tooltip, all as plain HTML with inline styles.
    /// Child components such as DialogTemplates, DialogEvents and the buttons reach their host
    /// through a cascading value.
    /// </summary>
    public enum DialogEffect { None, Fade, FadeZoom, FlipLeftDown, FlipLeftUp, FlipRightDown, FlipRightUp, FlipXDown, FlipXUp, FlipYLeft, FlipYRight, SlideBottom, SlideLeft, SlideRight, SlideTop, Zoom }
    public enum Position { TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom }

    public class OpenEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class CloseEventArgs
    {
        public bool Cancel { get; set; }
        public bool IsInteracted { get; set; }
        public string? ClosedBy { get; set; }
    }

    /// <summary>
    /// A dialog. Header/content/footer come from the Header parameter, DialogTemplates and
    /// DialogButtons in ChildContent; those children render their parts themselves and CSS
    /// order puts them in place. Visible is applied when its value changes, so ShowAsync/HideAsync
    /// stay in force while the page re-renders with the same Visible.
    /// </summary>
    public class SfDialog : ComponentBase
    {
        private bool _visible, _visibleParam, _visibleSet, _shown;

        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Header { get; set; }
        [Parameter] public string? Content { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public bool IsModal { get; set; }
        [Parameter] public bool ShowCloseIcon { get; set; }
        /// <summary>
        /// AllowDragging and Target are never read, so the dialog always sits fixed in the middle
        /// of the viewport and cannot be dragged. Syncfusion lets the user drag the dialog by its
        /// header and places it inside the Target element.
        /// </summary>
        [Parameter] public bool AllowDragging { get; set; }
        [Parameter] public bool AllowPrerender { get; set; }
        [Parameter] public bool CloseOnEscape { get; set; } = true;
        [Parameter] public double ZIndex { get; set; } = 1000;
        [Parameter] public string? Target { get; set; }
        [Parameter]
        public bool Visible
        {
            get => _visible;
            set { if (!_visibleSet || value != _visibleParam) { _visibleParam = value; _visible = value; _visibleSet = true; } }
        }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? HtmlAttributes { get; set; }

        internal EventCallback<OpenEventArgs> Opened { get; set; }
        internal EventCallback<CloseEventArgs> Closed { get; set; }

        public SfDialog() { _visible = true; }

        /// <summary>
        /// isFullScreen is ignored here, whereas in Syncfusion true shows the dialog full screen.
        /// </summary>
        public async Task ShowAsync(bool? isFullScreen = null)
        {
            if (_visible) return;
            _visible = true;
            await InvokeAsync(StateHasChanged);
            await VisibleChanged.InvokeAsync(true);
        }

        public Task HideAsync() => InvokeAsync(() => CloseAsync(false));

        /// <summary>
        /// This has an empty body in this stub, whereas Syncfusion recomputes the dialog's
        /// position.
        /// </summary>
        public Task RefreshPositionAsync() => Task.CompletedTask;

        internal async Task CloseAsync(bool interacted)
        {
            if (!_visible) return;
            _visible = false;
            StateHasChanged();
            await VisibleChanged.InvokeAsync(false);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Opened/Closed follow the shown state, whichever way it changed.
            if (_visible && !_shown)
            {
                _shown = true;
                await Opened.InvokeAsync(new OpenEventArgs());
            }
            else if (!_visible && _shown)
            {
                _shown = false;
                // Closed always gets IsInteracted true here, even after HideAsync or a Visible
                // change from code, and ClosedBy is never set. Syncfusion instead reports how the
                // dialog was closed.
                await Closed.InvokeAsync(new CloseEventArgs { IsInteracted = true });
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!_visible && !AllowPrerender) return;
            var z = ZIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
            b.OpenElement(0, "div");
            b.AddAttribute(1, "id", IsModal && ID is not null ? "modal-" + ID : null);
            b.AddAttribute(2, "class", "e-dlg-container");
            b.AddAttribute(3, "style", _visible ? null : "display:none;");
            if (IsModal)
            {
                b.OpenElement(40, "div");
                b.AddAttribute(41, "class", "e-dlg-overlay");
                b.AddAttribute(42, "style", $"position:fixed;inset:0;background:rgba(0,0,0,.4);z-index:{z};");
                b.CloseElement();
            }
            b.OpenElement(6, "div");
            b.AddMultipleAttributes(7, HtmlAttributes);
            b.AddAttribute(8, "id", ID);
            b.AddAttribute(9, "role", "dialog");
            b.AddAttribute(10, "aria-modal", IsModal ? "true" : null);
            b.AddAttribute(11, "class", Html.Css("e-dialog", "e-popup", CssClass));
            b.AddAttribute(12, "style", $"position:fixed;top:50%;left:50%;transform:translate(-50%,-50%);z-index:{z};background:#fff;border:1px solid #bbb;border-radius:4px;box-shadow:0 4px 16px rgba(0,0,0,.3);display:flex;flex-direction:column;max-width:95vw;max-height:95vh;width:{Width ?? "auto"};{(Height is null ? "" : $"height:{Height};")}");
            b.AddAttribute(13, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => e.Key == "Escape" && CloseOnEscape ? CloseAsync(true) : Task.CompletedTask));
            if (ShowCloseIcon)
            {
                b.OpenElement(14, "button");
                b.AddAttribute(15, "type", "button");
                b.AddAttribute(16, "class", "e-dlg-closeicon-btn");
                b.AddAttribute(17, "title", "Schließen");
                b.AddAttribute(18, "style", "position:absolute;top:4px;right:6px;border:none;background:none;font-size:1.2em;cursor:pointer;z-index:1;");
                b.AddAttribute(19, "onclick", EventCallback.Factory.Create(this, () => CloseAsync(true)));
                b.AddContent(20, "×");
                b.CloseElement();
            }
            if (Header is not null)
                Part(b, 21, "e-dlg-header-content", -1, Header);
            if (Content is not null)
                Part(b, 25, "e-dlg-content", 0, Content);
            b.OpenComponent<CascadingValue<SfDialog>>(30);
            b.AddComponentParameter(31, "Value", this);
            b.AddComponentParameter(32, "IsFixed", true);
            b.AddComponentParameter(33, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
        }

        internal static void Part(RenderTreeBuilder b, int seq, string css, int order, object? content)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", css);
            b.AddAttribute(2, "style", order switch
            {
                -1 => "order:-1;padding:10px 32px 6px 12px;font-weight:bold;font-size:1.1em;",
                0 => "order:0;padding:8px 12px;overflow:auto;flex:1 1 auto;min-height:0;",
                _ => "order:1;padding:8px 12px;display:flex;justify-content:flex-end;gap:6px;",
            });
            if (content is RenderFragment f) b.AddContent(3, f); else b.AddContent(4, content?.ToString());
            b.CloseElement();
            b.CloseRegion();
        }
    }

    public class DialogTemplates : ComponentBase
    {
        [Parameter] public RenderFragment? Header { get; set; }
        [Parameter] public RenderFragment? Content { get; set; }
        [Parameter] public RenderFragment? FooterTemplate { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (Header is not null) SfDialog.Part(b, 0, "e-dlg-header-content", -1, Header);
            if (Content is not null) SfDialog.Part(b, 10, "e-dlg-content", 0, Content);
            if (FooterTemplate is not null) SfDialog.Part(b, 20, "e-footer-content", 1, FooterTemplate);
        }
    }

    public class DialogButtons : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => SfDialog.Part(b, 0, "e-footer-content", 1, ChildContent);
    }

    public class DialogButton : ComponentBase
    {
        [Parameter] public string? Content { get; set; }
        [Parameter] public bool IsPrimary { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", Html.Css("e-btn", IsPrimary ? "e-primary" : "e-flat", CssClass));
            b.AddAttribute(3, "disabled", Disabled);
            b.AddAttribute(4, "onclick", OnClick);
            Html.Icon(b, 5, IconCss);
            b.AddContent(7, Content);
            b.AddContent(8, ChildContent);
            b.CloseElement();
        }
    }

    public class DialogEvents : ComponentBase
    {
        [CascadingParameter] internal SfDialog? Dialog { get; set; }
        [Parameter] public EventCallback<OpenEventArgs> Opened { get; set; }
        [Parameter] public EventCallback<CloseEventArgs> Closed { get; set; }

        protected override void OnParametersSet()
        {
            if (Dialog is null) return;
            Dialog.Opened = Opened;
            Dialog.Closed = Closed;
        }
    }

    /// <summary>
    /// Effect, Duration and Delay are stored but never read, so in this stub dialogs appear and
    /// close without animation.
    /// </summary>
    public class DialogAnimationSettings : ComponentBase
    {
        [Parameter] public DialogEffect Effect { get; set; }
        [Parameter] public double Duration { get; set; }
        [Parameter] public double Delay { get; set; }
    }

    // ---- dialog service ----

    public class DialogButtonOptions
    {
        public string? Content { get; set; }
        public string? IconCss { get; set; }
        public string? CssClass { get; set; }
    }

    public class DialogOptions
    {
        public string? CssClass { get; set; }
        public string? Width { get; set; }
        public string? Height { get; set; }
        public bool ShowCloseIcon { get; set; }
        public RenderFragment? ChildContent { get; set; }
        public DialogButtonOptions? PrimaryButtonOptions { get; set; }
        public DialogButtonOptions? CancelButtonOptions { get; set; }
    }

    /// <summary>
    /// Alert, confirm and prompt dialogs, shown by the <see cref="SfDialogProvider"/> the layout
    /// renders. Without a rendered provider the calls return at once (alert done, confirm false,
    /// prompt null).
    /// </summary>
    public class SfDialogService
    {
        internal sealed class Request
        {
            public string Kind = "alert";
            public string? Content, Title;
            public DialogOptions Options = new();
            public string PromptText = string.Empty;
            public TaskCompletionSource<string?> Result = new(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        internal readonly List<Request> Open = new();
        internal event System.Action? Changed;
        internal int Providers;

        public async Task AlertAsync(string? content, string? title = null, DialogOptions? options = null) =>
            await ShowAsync("alert", content, title, options);

        public async Task<bool> ConfirmAsync(string? content, string? title = null, DialogOptions? options = null) =>
            await ShowAsync("confirm", content, title, options) is not null;

        public Task<string?> PromptAsync(string? content, string? title = null, DialogOptions? options = null) =>
            ShowAsync("prompt", content, title, options);

        private Task<string?> ShowAsync(string kind, string? content, string? title, DialogOptions? options)
        {
            if (Providers == 0) return Task.FromResult<string?>(null);
            var request = new Request { Kind = kind, Content = content, Title = title, Options = options ?? new() };
            Open.Add(request);
            Changed?.Invoke();
            return request.Result.Task;
        }

        internal void Close(Request request, bool ok)
        {
            Open.Remove(request);
            request.Result.TrySetResult(ok ? request.PromptText : null);
            Changed?.Invoke();
        }
    }

    /// <summary>Host of the SfDialogService dialogs; render it once in the layout.</summary>
    public class SfDialogProvider : ComponentBase, IDisposable
    {
        [Inject] private SfDialogService Service { get; set; } = default!;

        protected override void OnInitialized()
        {
            Service.Providers++;
            Service.Changed += OnChanged;
        }

        private void OnChanged() => _ = InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            foreach (var request in Service.Open.ToList())
            {
                var r = request;
                b.OpenComponent<SfDialog>(0);
                b.SetKey(r);
                b.AddComponentParameter(1, "IsModal", true);
                b.AddComponentParameter(2, "Visible", true);
                b.AddComponentParameter(3, "ZIndex", 3000d);
                b.AddComponentParameter(4, "Width", r.Options.Width ?? "420px");
                if (r.Options.Height is not null) b.AddComponentParameter(5, "Height", r.Options.Height);
                b.AddComponentParameter(6, "CssClass", Html.Css("e-dlg-service", r.Options.CssClass));
                b.AddComponentParameter(7, "ShowCloseIcon", r.Options.ShowCloseIcon);
                b.AddComponentParameter(8, "VisibleChanged", EventCallback.Factory.Create<bool>(this, v => { if (!v) Service.Close(r, false); }));
                b.AddComponentParameter(9, "ChildContent", (RenderFragment)(c =>
                {
                    c.OpenComponent<DialogTemplates>(0);
                    if (r.Title is not null) c.AddComponentParameter(1, "Header", (RenderFragment)(h => h.AddContent(0, r.Title)));
                    c.AddComponentParameter(2, "Content", (RenderFragment)(body =>
                    {
                        if (r.Content is not null)
                        {
                            body.OpenElement(0, "div");
                            body.AddAttribute(1, "style", "white-space:pre-line;");
                            body.AddContent(2, r.Content);
                            body.CloseElement();
                        }
                        body.AddContent(3, r.Options.ChildContent);
                        if (r.Kind == "prompt" && r.Options.ChildContent is null)
                        {
                            body.OpenElement(4, "input");
                            body.AddAttribute(5, "class", "e-input");
                            body.AddAttribute(6, "value", r.PromptText);
                            body.AddAttribute(7, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => r.PromptText = e.Value?.ToString() ?? string.Empty));
                            body.CloseElement();
                        }
                    }));
                    c.CloseComponent();
                    c.OpenComponent<DialogButtons>(3);
                    c.AddComponentParameter(4, "ChildContent", (RenderFragment)(buttons =>
                    {
                        var ok = r.Options.PrimaryButtonOptions;
                        buttons.OpenComponent<DialogButton>(0);
                        buttons.AddComponentParameter(1, "Content", ok?.Content ?? "OK");
                        buttons.AddComponentParameter(2, "IconCss", ok?.IconCss);
                        buttons.AddComponentParameter(3, "CssClass", ok?.CssClass);
                        buttons.AddComponentParameter(4, "IsPrimary", true);
                        buttons.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Service.Close(r, true)));
                        buttons.CloseComponent();
                        if (r.Kind != "alert")
                        {
                            var cancel = r.Options.CancelButtonOptions;
                            buttons.OpenComponent<DialogButton>(6);
                            buttons.AddComponentParameter(7, "Content", cancel?.Content ?? "Abbrechen");
                            buttons.AddComponentParameter(8, "IconCss", cancel?.IconCss);
                            buttons.AddComponentParameter(9, "CssClass", cancel?.CssClass);
                            buttons.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Service.Close(r, false)));
                            buttons.CloseComponent();
                        }
                    }));
                    c.CloseComponent();
                }));
                b.CloseComponent();
            }
        }

        public void Dispose()
        {
            Service.Providers--;
            Service.Changed -= OnChanged;
        }
    }

    // ---- tooltip ----

    public class TooltipTarget
    {
        public string? ID { get; set; }
    }

    public class TooltipEventArgs
    {
        public TooltipTarget Target { get; set; } = new();
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Renders its child content. Inputs of this library inside it report focus (OpensOn
    /// "Focus"), and the pointer entering shows it otherwise: OnRender gets the target's ID and
    /// may cancel; then ContentTemplate (or Content) is shown in a box below.
    /// </summary>
    public class SfTooltip : ComponentBase
    {
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Content { get; set; }
        /// <summary>
        /// With Target set, no hover handlers are attached, so outside focus mode the tooltip never
        /// opens. Syncfusion opens it over the elements that match the Target selector.
        /// </summary>
        [Parameter] public string? Target { get; set; }
        [Parameter] public string? OpensOn { get; set; }
        /// <summary>
        /// Position, OffsetX, OffsetY and ShowTipPointer are never read, so the box always renders
        /// below the content at its left edge, with no tip pointer.
        /// </summary>
        [Parameter] public Position Position { get; set; }
        [Parameter] public double OffsetX { get; set; }
        [Parameter] public double OffsetY { get; set; }
        [Parameter] public bool ShowTipPointer { get; set; } = true;
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public EventCallback<TooltipEventArgs> OnRender { get; set; }
        [Parameter] public RenderFragment? ContentTemplate { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        private bool _open;

        private bool FocusMode => OpensOn?.Contains("Focus", StringComparison.OrdinalIgnoreCase) == true;

        /// <summary>Called by the inputs of this library when they get or lose focus.</summary>
        internal async Task TargetFocusAsync(string? id, bool focused)
        {
            if (!FocusMode) return;
            await ShowAsync(id, focused);
        }

        private async Task ShowAsync(string? id, bool show)
        {
            if (show)
            {
                var args = new TooltipEventArgs { Target = new TooltipTarget { ID = id } };
                await OnRender.InvokeAsync(args);
                show = !args.Cancel && (ContentTemplate is not null || Content is not null);
            }
            if (_open == show) return;
            _open = show;
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "id", ID);
            b.AddAttribute(2, "class", Html.Css("e-tooltip", CssClass));
            b.AddAttribute(3, "style", "position:relative;");
            if (!FocusMode && Target is null)
            {
                b.AddAttribute(4, "onmouseenter", EventCallback.Factory.Create(this, () => ShowAsync(ID, true)));
                b.AddAttribute(5, "onmouseleave", EventCallback.Factory.Create(this, () => ShowAsync(ID, false)));
            }
            b.OpenComponent<CascadingValue<SfTooltip>>(6);
            b.AddComponentParameter(7, "Value", this);
            b.AddComponentParameter(8, "IsFixed", true);
            b.AddComponentParameter(9, "ChildContent", ChildContent);
            b.CloseComponent();
            if (_open)
            {
                b.OpenElement(10, "div");
                b.AddAttribute(11, "class", "e-tooltip-wrap e-popup");
                b.AddAttribute(12, "role", "tooltip");
                b.AddAttribute(13, "style", $"position:absolute;top:100%;left:0;z-index:1500;pointer-events:none;background:#fff;border:1px solid #bbb;border-radius:4px;padding:6px 8px;box-shadow:0 2px 6px rgba(0,0,0,.2);width:{Width ?? "auto"};");
                b.AddContent(14, Content);
                b.AddContent(15, ContentTemplate);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
