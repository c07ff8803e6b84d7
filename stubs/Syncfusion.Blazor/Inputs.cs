// Stand-in for Syncfusion Blazor Inputs and Buttons, written for this project: text box, numeric
// text box, button, switch, check box and radio button as plain HTML inputs with two-way binding.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;

namespace Syncfusion.Blazor
{
    /// <summary>What the input components share: id, label, binding, EditContext and tooltip notification.</summary>
    public abstract class SfInputBase<TValue> : ComponentBase
    {
        [CascadingParameter] private EditContext? EditContext { get; set; }
        [CascadingParameter] private SfTooltip? Tooltip { get; set; }
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        [Parameter] public FloatLabelType FloatLabelType { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public bool Readonly { get; set; }
        [Parameter] public TValue? Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? HtmlAttributes { get; set; }
        protected ElementReference Element;

        protected bool IsDisabled => Disabled || !Enabled;

        public async Task FocusAsync()
        {
            try { await Element.FocusAsync(); } catch (Exception e) when (e is InvalidOperationException or Microsoft.JSInterop.JSException or TaskCanceledException) { }
        }

        protected async Task SetValueAsync(TValue? value)
        {
            Value = value;
            await ValueChanged.InvokeAsync(value!);
            Notify(EditContext, ValueExpression);
        }

        /// <summary>Tells the EditContext (validation) that the bound field changed.</summary>
        internal static void Notify<T>(EditContext? context, Expression<Func<T>>? expression)
        {
            if (context is not null && Field(expression) is { } field) context.NotifyFieldChanged(field);
        }

        internal static FieldIdentifier? Field<T>(Expression<Func<T>>? expression)
        {
            if (expression is null) return null;
            try { return FieldIdentifier.Create(expression); }
            catch (ArgumentException) { return null; }
        }

        protected string? ErrorClass(Expression<Func<TValue>>? expression)
        {
            if (EditContext is null || Field(expression) is not { } field) return null;
            return EditContext.GetValidationMessages(field).Any() ? "e-error invalid" : null;
        }

        protected Task FocusChangedAsync(bool focused) => Tooltip?.TargetFocusAsync(ID, focused) ?? Task.CompletedTask;

        /// <summary>The label above the input (FloatLabelType Always/Auto).</summary>
        protected void Label(RenderTreeBuilder b, int seq)
        {
            // Auto is drawn exactly like Always here, as a fixed label above the input. In
            // Syncfusion an Auto label sits inside the empty input and floats up only on focus or
            // once a value is present.
            if (FloatLabelType == FloatLabelType.Never || string.IsNullOrEmpty(Placeholder)) return;
            b.OpenRegion(seq);
            b.OpenElement(0, "label");
            b.AddAttribute(1, "for", ID);
            b.AddAttribute(2, "class", "e-float-text");
            b.AddAttribute(3, "style", "display:block;font-size:.8em;color:#666;");
            b.AddContent(4, Placeholder);
            b.CloseElement();
            b.CloseRegion();
        }
    }
}

namespace Syncfusion.Blazor.Inputs
{
    public enum FloatLabelType { Never, Always, Auto }
    public enum InputType { Text, Password, Email, Number, Search, Tel, Url }

    public class ChangedEventArgs
    {
        public string? Value { get; set; }
        public string? PreviousValue { get; set; }
        public bool IsInteracted { get; set; }
    }

    public class FocusOutEventArgs
    {
        public string? Value { get; set; }
    }

    public class SfTextBox : SfInputBase<string>
    {
        [Parameter] public bool Multiline { get; set; }
        [Parameter] public InputType Type { get; set; }
        /// <summary>
        /// ShowClearButton is accepted but never read, so no clear icon is drawn in this stub; in
        /// Syncfusion it shows a clear button that empties the text box.
        /// </summary>
        [Parameter] public bool ShowClearButton { get; set; }
        [Parameter] public EventCallback<FocusOutEventArgs> Blur { get; set; }
        [Parameter] public EventCallback<ChangedEventArgs> ValueChange { get; set; }

        private async Task ChangedAsync(ChangeEventArgs e)
        {
            var previous = Value;
            await SetValueAsync(e.Value?.ToString() ?? string.Empty);
            await ValueChange.InvokeAsync(new ChangedEventArgs { Value = Value, PreviousValue = previous, IsInteracted = true });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", Html.Css("e-input-group", "e-control-wrapper", FloatLabelType != FloatLabelType.Never ? "e-float-input" : null, IsDisabled ? "e-disabled" : null, CssClass));
            b.AddAttribute(2, "style", Width is null ? null : $"width:{Width};");
            Label(b, 3);
            b.OpenElement(10, Multiline ? "textarea" : "input");
            b.AddAttribute(11, "id", ID);
            b.AddAttribute(12, "class", Html.Css("e-control", "e-textbox", "e-input", ErrorClass(ValueExpression)));
            b.AddAttribute(13, "style", "width:100%;box-sizing:border-box;");
            if (!Multiline) b.AddAttribute(14, "type", Type.ToString().ToLowerInvariant());
            b.AddAttribute(15, "placeholder", FloatLabelType == FloatLabelType.Never ? Placeholder : null);
            b.AddAttribute(16, "value", Value);
            b.AddAttribute(17, "disabled", IsDisabled);
            b.AddAttribute(18, "readonly", Readonly);
            b.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChangedAsync));
            b.AddAttribute(20, "onfocusin", EventCallback.Factory.Create(this, () => FocusChangedAsync(true)));
            b.AddAttribute(21, "onfocusout", EventCallback.Factory.Create(this, async () =>
            {
                await FocusChangedAsync(false);
                await Blur.InvokeAsync(new FocusOutEventArgs { Value = Value });
            }));
            b.AddMultipleAttributes(22, HtmlAttributes);
            b.AddElementReferenceCapture(23, r => Element = r);
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class SfNumericTextBox<TValue> : SfInputBase<TValue>
    {
        [Parameter] public TValue? Min { get; set; }
        [Parameter] public TValue? Max { get; set; }
        [Parameter] public TValue? Step { get; set; }
        /// <summary>
        /// Format is accepted but never applied: the value is written as an invariant-culture
        /// number, whereas Syncfusion formats the displayed value with this format string (for
        /// example as currency) when the box is not focused.
        /// </summary>
        [Parameter] public string? Format { get; set; }
        /// <summary>
        /// ShowSpinButton is never read, so no spin buttons are drawn in this stub; in Syncfusion
        /// true (the default) renders up and down buttons that change the value by Step.
        /// </summary>
        [Parameter] public bool ShowSpinButton { get; set; } = true;

        // For a value type an unset Min/Max/Step reads as 0, not null: only the given ones apply.
        private bool _hasMin, _hasMax, _hasStep;

        public override Task SetParametersAsync(ParameterView parameters)
        {
            _hasMin = parameters.TryGetValue<object>(nameof(Min), out _);
            _hasMax = parameters.TryGetValue<object>(nameof(Max), out _);
            _hasStep = parameters.TryGetValue<object>(nameof(Step), out _);
            return base.SetParametersAsync(parameters);
        }

        private async Task ChangedAsync(ChangeEventArgs e)
        {
            if (!PropertyPath.TryConvert(e.Value?.ToString(), typeof(TValue), out var converted)) { StateHasChanged(); return; }
            var value = (TValue?)converted;
            var comparer = Comparer<TValue?>.Default;
            if (_hasMin && Min is not null && value is not null && comparer.Compare(value, Min) < 0) value = Min;
            if (_hasMax && Max is not null && value is not null && comparer.Compare(value, Max) > 0) value = Max;
            await SetValueAsync(value);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", Html.Css("e-input-group", "e-control-wrapper", "e-numeric", IsDisabled ? "e-disabled" : null, CssClass));
            b.AddAttribute(2, "style", Width is null ? null : $"width:{Width};");
            Label(b, 3);
            b.OpenElement(10, "input");
            b.AddAttribute(11, "id", ID);
            b.AddAttribute(12, "type", "number");
            b.AddAttribute(13, "class", Html.Css("e-control", "e-numerictextbox", "e-input", ErrorClass(ValueExpression)));
            b.AddAttribute(14, "style", "width:100%;box-sizing:border-box;");
            b.AddAttribute(15, "placeholder", FloatLabelType == FloatLabelType.Never ? Placeholder : null);
            b.AddAttribute(16, "value", Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture));
            b.AddAttribute(17, "min", _hasMin ? Convert.ToString(Min, System.Globalization.CultureInfo.InvariantCulture) : null);
            b.AddAttribute(18, "max", _hasMax ? Convert.ToString(Max, System.Globalization.CultureInfo.InvariantCulture) : null);
            b.AddAttribute(19, "step", _hasStep ? Convert.ToString(Step, System.Globalization.CultureInfo.InvariantCulture) : null);
            b.AddAttribute(20, "disabled", IsDisabled);
            b.AddAttribute(21, "readonly", Readonly);
            b.AddAttribute(22, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChangedAsync));
            b.AddAttribute(23, "onfocusin", EventCallback.Factory.Create(this, () => FocusChangedAsync(true)));
            b.AddAttribute(24, "onfocusout", EventCallback.Factory.Create(this, () => FocusChangedAsync(false)));
            b.AddMultipleAttributes(25, HtmlAttributes);
            b.AddElementReferenceCapture(26, r => Element = r);
            b.CloseElement();
            b.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.Buttons
{
    public enum ButtonType { Button, Submit, Reset }

    public class ChangeEventArgs<T>
    {
        public T? Checked { get; set; }
        public bool IsInteracted { get; set; }
    }

    public class SfButton : ComponentBase
    {
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Content { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public bool IsPrimary { get; set; }
        /// <summary>
        /// IsToggle is accepted but has no effect in this stub. In Syncfusion a toggle button
        /// switches its active state on each click.
        /// </summary>
        [Parameter] public bool IsToggle { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? HtmlAttributes { get; set; }
        private ElementReference _button;

        public async Task FocusAsync()
        {
            try { await _button.FocusAsync(); } catch (Exception e) when (e is InvalidOperationException or Microsoft.JSInterop.JSException or TaskCanceledException) { }
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "id", ID);
            b.AddAttribute(2, "type", "button");
            b.AddAttribute(3, "class", Html.Css("e-control", "e-btn", IsPrimary ? "e-primary" : null, CssClass));
            b.AddAttribute(4, "disabled", Disabled);
            if (OnClick.HasDelegate) b.AddAttribute(5, "onclick", OnClick);
            b.AddMultipleAttributes(6, HtmlAttributes);
            b.AddElementReferenceCapture(7, r => _button = r);
            Html.Icon(b, 8, IconCss);
            if (!string.IsNullOrEmpty(IconCss) && (Content is not null || ChildContent is not null)) b.AddContent(10, " ");
            b.AddContent(11, Content);
            b.AddContent(12, ChildContent);
            b.CloseElement();
        }
    }

    /// <summary>Base of switch and check box: Checked bound two-way (bool or bool?).</summary>
    public abstract class CheckBase<TChecked> : ComponentBase
    {
        [CascadingParameter] private EditContext? EditContext { get; set; }
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Label { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public TChecked? Checked { get; set; }
        [Parameter] public EventCallback<TChecked> CheckedChanged { get; set; }
        [Parameter] public Expression<Func<TChecked>>? CheckedExpression { get; set; }
        [Parameter] public EventCallback<ChangeEventArgs<TChecked>> ValueChange { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? HtmlAttributes { get; set; }

        protected abstract string Kind { get; }

        private async Task ChangedAsync(Microsoft.AspNetCore.Components.ChangeEventArgs e)
        {
            var value = (TChecked)(object)(e.Value is true || e.Value is string s && bool.TryParse(s, out var v) && v);
            Checked = value;
            await CheckedChanged.InvokeAsync(value);
            SfInputBase<TChecked>.Notify(EditContext, CheckedExpression);
            await ValueChange.InvokeAsync(new ChangeEventArgs<TChecked> { Checked = value, IsInteracted = true });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", Html.Css(Kind == "switch" ? "e-switch-wrapper" : "e-checkbox-wrapper", Disabled ? "e-disabled" : null, CssClass));
            b.OpenElement(2, "label");
            b.OpenElement(3, "input");
            b.AddAttribute(4, "id", ID);
            b.AddAttribute(5, "type", "checkbox");
            if (Kind == "switch") b.AddAttribute(6, "role", "switch");
            b.AddAttribute(7, "class", Kind == "switch" ? "e-switch e-control" : "e-checkbox e-control");
            b.AddAttribute(8, "checked", Checked is true);
            b.AddAttribute(9, "disabled", Disabled);
            b.AddAttribute(10, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, ChangedAsync));
            b.AddMultipleAttributes(11, HtmlAttributes);
            b.CloseElement();
            if (!string.IsNullOrEmpty(Label)) b.AddContent(12, " " + Label);
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class SfSwitch<TChecked> : CheckBase<TChecked>
    {
        protected override string Kind => "switch";
    }

    public class SfCheckBox<TChecked> : CheckBase<TChecked>
    {
        protected override string Kind => "checkbox";
    }

    /// <summary>A radio button: checked when Checked equals Value; choosing it sets Checked to Value.</summary>
    public class SfRadioButton<TChecked> : ComponentBase
    {
        [CascadingParameter] private EditContext? EditContext { get; set; }
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Label { get; set; }
        [Parameter] public string? Name { get; set; }
        [Parameter] public string? Value { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public TChecked? Checked { get; set; }
        [Parameter] public EventCallback<TChecked> CheckedChanged { get; set; }
        [Parameter] public Expression<Func<TChecked>>? CheckedExpression { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? HtmlAttributes { get; set; }

        private async Task ChosenAsync()
        {
            if (!PropertyPath.TryConvert(Value, typeof(TChecked), out var converted)) return;
            Checked = (TChecked?)converted;
            await CheckedChanged.InvokeAsync(Checked!);
            SfInputBase<TChecked>.Notify(EditContext, CheckedExpression);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "label");
            b.AddAttribute(1, "class", Html.Css("e-radio-wrapper", Disabled ? "e-disabled" : null, CssClass));
            b.AddAttribute(2, "style", "display:block;");
            b.OpenElement(3, "input");
            b.AddAttribute(4, "id", ID);
            b.AddAttribute(5, "type", "radio");
            b.AddAttribute(6, "class", "e-radio e-control");
            b.AddAttribute(7, "name", Name);
            b.AddAttribute(8, "value", Value);
            b.AddAttribute(9, "checked", string.Equals(Convert.ToString(Checked), Value, StringComparison.Ordinal));
            b.AddAttribute(10, "disabled", Disabled);
            b.AddAttribute(11, "onchange", EventCallback.Factory.Create(this, ChosenAsync));
            b.AddMultipleAttributes(12, HtmlAttributes);
            b.CloseElement();
            if (!string.IsNullOrEmpty(Label)) b.AddContent(13, " " + Label);
            b.CloseElement();
        }
    }
}
