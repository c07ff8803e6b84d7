/*
 * Renders a search input whose text reaches the parent through OnSearch. Each keystroke replaces a
 * shared CancellationTokenSource and waits for the debounce delay, so only the last input within
 * 300 ms is reported. Enter and Escape cancel that wait and report at once. After the first
 * render, a JavaScript module may be imported to register the focus shortcut on the captured input
 * element. DisposeAsync cancels any pending wait and releases both JS references.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace ObbeVia.Shared.Pages.Components
{
    /// <summary>
    /// Suchfeld für die Schnellsuche in einer Grid-Toolbar. Meldet den Suchtext über
    /// <see cref="OnSearch"/> kurz nach der letzten Eingabe, sofort bei Enter; Escape leert das Feld.
    /// Mit <see cref="EnableShortcut"/> setzt Strg+<see cref="ShortcutKey"/> den Fokus ins Feld.
    /// </summary>
    public class GridQuickSearch : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Static web asset path of the library's script. The module's registerShortcut returns an
        /// object that has a dispose function.
        /// </summary>
        private const string ModulePath = "./_content/ObbeVia.Shared/js/grid-quick-search.js";

        /// <summary>
        /// Wartezeit nach der letzten Eingabe, bevor gesucht wird.
        /// </summary>
        private static readonly TimeSpan Debounce = TimeSpan.FromMilliseconds(300);

        [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

        [Parameter] public string Placeholder { get; set; } = "Suchen";

        [Parameter] public EventCallback<string> OnSearch { get; set; }

        [Parameter] public bool EnableShortcut { get; set; }

        /// <summary>
        /// Taste, die zusammen mit Strg das Suchfeld fokussiert, z.B. "t".
        /// </summary>
        [Parameter] public string ShortcutKey { get; set; } = "f";

        /// <summary>
        /// Hinweis neben dem Feld, wenn die Suche nichts gefunden hat; null blendet ihn aus.
        /// </summary>
        [Parameter] public string? NoResultText { get; set; }

        /// <summary>
        /// Captured during rendering and handed to the script as the element that receives focus.
        /// </summary>
        private ElementReference _input;
        private string _text = string.Empty;
        /// <summary>
        /// Belongs to the most recent input. A newer input cancels it, which ends the older input's
        /// delay.
        /// </summary>
        private CancellationTokenSource? _debounceCts;
        private IJSObjectReference? _module;
        private IJSObjectReference? _shortcut;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Registration happens only on the first render. Changing EnableShortcut or
            // ShortcutKey afterwards neither adds nor removes the shortcut.
            if (!firstRender || !EnableShortcut || string.IsNullOrEmpty(ShortcutKey))
                return;

            try
            {
                _module = await JSRuntime.InvokeAsync<IJSObjectReference>("import", ModulePath);
                _shortcut = await _module.InvokeAsync<IJSObjectReference>("registerShortcut", _input, ShortcutKey);
            }
            catch (JSException)
            {
                // Without the shortcut the field still works by mouse.
            }
        }

        private async Task OnInput(ChangeEventArgs args)
        {
            // A null event value becomes an empty string, so OnSearch never receives null.
            _text = args.Value?.ToString() ?? string.Empty;

            // Example: inputs arrive at 0 ms and 200 ms. The second input cancels the first one's
            // token, the first returns from its catch, and only the second reports, at about 500
            // ms.
            _debounceCts?.Cancel();
            var cts = _debounceCts = new CancellationTokenSource();
            try
            {
                await Task.Delay(Debounce, cts.Token);
            }
            catch (TaskCanceledException)
            {
                // A newer input took over.
                return;
            }
            // Reports _text at this moment, which is this input's text, because any newer input
            // would have cancelled the delay.
            await OnSearch.InvokeAsync(_text);
        }

        private async Task OnKeyDown(KeyboardEventArgs args)
        {
            if (args.Key == "Enter")
            {
                // Cancels the pending delay so the same text is not reported a second time when
                // that delay would have ended.
                _debounceCts?.Cancel();
                await OnSearch.InvokeAsync(_text);
            }
            else if (args.Key == "Escape" && _text.Length > 0)
            {
                // Escape on an already empty field does nothing. Otherwise the field is cleared
                // and the empty text is reported at once.
                _debounceCts?.Cancel();
                _text = string.Empty;
                await OnSearch.InvokeAsync(_text);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "grid-quick-search");
            builder.AddAttribute(2, "style", "display:inline-flex;align-items:center;gap:.4rem;");

            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "fa-sharp-duotone fa-light fa-magnifying-glass");
            builder.CloseElement();

            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", "search");
            builder.AddAttribute(7, "class", "e-input grid-quick-search-input");
            builder.AddAttribute(8, "placeholder", Placeholder);
            builder.AddAttribute(9, "aria-label", Placeholder);
            // The value is written from _text, so clearing _text on Escape empties the box on the
            // re-render that the event triggers.
            builder.AddAttribute(10, "value", _text);
            builder.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.AddAttribute(12, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
            builder.AddElementReferenceCapture(13, value => _input = value);
            builder.CloseElement();

            // The hint appears only while the parent passes a non-empty text.
            if (!string.IsNullOrEmpty(NoResultText))
            {
                builder.OpenElement(14, "span");
                builder.AddAttribute(15, "class", "grid-quick-search-noresult");
                builder.AddContent(16, NoResultText);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        public async ValueTask DisposeAsync()
        {
            // Stops a pending delay so that no OnSearch call follows disposal.
            _debounceCts?.Cancel();
            try
            {
                if (_shortcut != null)
                {
                    // Lets the module remove its key registration before the reference to it is
                    // released.
                    await _shortcut.InvokeVoidAsync("dispose");
                    await _shortcut.DisposeAsync();
                }
                if (_module != null)
                    await _module.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
                // The page is already gone.
            }
        }
    }
}
