/*
 * Shows the notifications raised through the toast service's events, using a private list of
 * entries that each carry an id. OnShowToast and OnHideToasts change that list only inside
 * InvokeAsync, because the events may come from background tasks. Each shown toast also starts a
 * delayed removal that looks the toast up by id, so a toast already closed by click or by hide-all
 * is simply not found. BuildRenderTree draws the list in insertion order with inline styles.
 * Dispose detaches the two handlers attached in OnInitialized.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ObbeVia.Shared.Layout
{
    /// <summary>
    /// Zeigt die über den <see cref="ToastService"/> gemeldeten Benachrichtigungen rechts oben an.
    /// Jede Benachrichtigung verschwindet nach <see cref="Timeout"/> von selbst oder per Klick auf das
    /// Schließen-Symbol.
    /// </summary>
    public class ToastHost : ComponentBase, IDisposable
    {
        [Inject] private ToastService ToastService { get; set; } = null!;

        /// <summary>
        /// Anzeigedauer einer Benachrichtigung.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        private readonly List<ToastEntry> _toasts = new();
        /// <summary>
        /// Incremented once per shown toast and never reset, so ids stay unique even after the list
        /// is cleared. The timeout and the close button refer to a toast only by this id.
        /// </summary>
        private int _nextId;

        /// <summary>
        /// Pairs a toast's options with the id that serves as both its render key and its removal
        /// handle.
        /// </summary>
        private sealed class ToastEntry
        {
            public int Id { get; init; }
            public ToastOption Option { get; init; } = new();
        }

        protected override void OnInitialized()
        {
            ToastService.ShowToastTrigger += OnShowToast;
            ToastService.HideToastsTrigger += OnHideToasts;
        }

        private void OnShowToast(ToastOption option)
        {
            // Toasts can be raised from background tasks, so the list is changed on the renderer's
            // context only.
            _ = InvokeAsync(() =>
            {
                var entry = new ToastEntry { Id = _nextId++, Option = option };
                _toasts.Add(entry);
                StateHasChanged();
                // Fire-and-forget: removal happens Timeout later on its own task. Only the id is
                // passed, so if the toast was closed or cleared in the meantime, the removal finds
                // nothing.
                _ = RemoveLaterAsync(entry.Id);
            });
        }

        private void OnHideToasts()
        {
            _ = InvokeAsync(() =>
            {
                _toasts.Clear();
                StateHasChanged();
            });
        }

        private async Task RemoveLaterAsync(int id)
        {
            // The delay runs outside the renderer's context, so the removal is dispatched back
            // through InvokeAsync.
            await Task.Delay(Timeout);
            await InvokeAsync(() => Remove(id));
        }

        private void Remove(int id)
        {
            // Already hidden toasts (HideToasts or close click) are simply not found.
            if (_toasts.RemoveAll(t => t.Id == id) > 0)
                StateHasChanged();
        }

        /// <summary>
        /// Rahmenfarbe je Art; die Anzeige kommt so ohne eigenes Stylesheet aus.
        /// </summary>
        private static string ColorFor(ToastType type) => type switch
        {
            ToastType.Success => "#2e7d32",
            ToastType.Warning => "#ed6c02",
            ToastType.Error => "#d32f2f",
            _ => "#0288d1"
        };

        private static string IconFor(ToastType type) => type switch
        {
            ToastType.Success => "fa-circle-check",
            ToastType.Warning => "fa-triangle-exclamation",
            ToastType.Error => "fa-circle-xmark",
            _ => "fa-circle-info"
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "toast-host");
            builder.AddAttribute(2, "style", "position:fixed;top:1rem;right:1rem;z-index:2000;display:flex;flex-direction:column;gap:.5rem;max-width:360px;");
            foreach (var toast in _toasts)
            {
                // The close handler captures this id, so a click removes exactly this toast,
                // whatever else the list holds by then.
                int id = toast.Id;
                builder.OpenElement(3, "div");
                // Keys the element by id. When an earlier toast is removed, the diff then drops
                // that element instead of rewriting the text of every toast after it.
                builder.SetKey(id);
                // The lower-cased type name yields classes such as toast-error, which sit
                // alongside the inline border colour.
                builder.AddAttribute(4, "class", "toast-item toast-" + toast.Option.Type.ToString().ToLowerInvariant());
                // Error toasts use role alert, which screen readers announce at once; every other
                // type uses the politer status role.
                builder.AddAttribute(5, "role", toast.Option.Type == ToastType.Error ? "alert" : "status");
                builder.AddAttribute(6, "style", "display:flex;gap:.6rem;align-items:flex-start;background:#fff;padding:.6rem .8rem;border-radius:4px;box-shadow:0 2px 8px rgba(0,0,0,.25);border-left:5px solid " + ColorFor(toast.Option.Type) + ";");

                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "toast-icon fa-sharp-duotone fa-light " + IconFor(toast.Option.Type));
                builder.CloseElement();

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "toast-text");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "toast-title");
                builder.AddAttribute(13, "style", "font-weight:bold;");
                builder.AddContent(14, toast.Option.Title);
                builder.CloseElement();
                // A toast with empty or null content shows only its title.
                if (!string.IsNullOrEmpty(toast.Option.Content))
                {
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "toast-content");
                    builder.AddContent(17, toast.Option.Content);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(18, "button");
                builder.AddAttribute(19, "type", "button");
                builder.AddAttribute(20, "class", "toast-close");
                builder.AddAttribute(21, "style", "margin-left:auto;border:none;background:none;font-size:1.2rem;line-height:1;cursor:pointer;");
                builder.AddAttribute(22, "title", "Schließen");
                // Uses the same removal path as the timeout; whichever of the two runs second
                // finds nothing and does not re-render.
                builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(id)));
                // Added as markup so the entity renders as the multiplication sign used as the
                // close glyph.
                builder.AddMarkupContent(24, "&times;");
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Unsubscribes both handlers so the service no longer calls into this component after it
        /// is gone.
        /// </summary>
        public void Dispose()
        {
            ToastService.ShowToastTrigger -= OnShowToast;
            ToastService.HideToastsTrigger -= OnHideToasts;
        }
    }
}
