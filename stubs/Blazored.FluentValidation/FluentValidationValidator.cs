// Stand-in for Blazored.FluentValidation, written for this project: the FluentValidationValidator
// component validates the cascading EditContext's model with the IValidator<T> registered in DI.
using System.Collections;
using System.Reflection;
using FluentValidation;
using FluentValidation.Internal;
using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation;

/// <summary>
/// Put inside an EditForm. Validates the whole model when the form is submitted or
/// <see cref="EditContext.Validate"/> is called, and one field when it changes; the messages go
/// to a <see cref="ValidationMessageStore"/> of the EditContext.
/// </summary>
public class FluentValidationValidator : ComponentBase, IDisposable
{
    [CascadingParameter] private EditContext? CurrentEditContext { get; set; }
    [Inject] private IServiceProvider Services { get; set; } = default!;

    private EditContext? _subscribed;
    private ValidationMessageStore? _messages;

    protected override void OnParametersSet()
    {
        if (CurrentEditContext is null)
            throw new InvalidOperationException($"{nameof(FluentValidationValidator)} needs a cascading EditContext (put it inside an EditForm).");
        if (ReferenceEquals(CurrentEditContext, _subscribed))
            return;
        Unsubscribe();
        _subscribed = CurrentEditContext;
        _messages = new ValidationMessageStore(_subscribed);
        _subscribed.OnValidationRequested += OnValidationRequested;
        _subscribed.OnFieldChanged += OnFieldChanged;
    }

    private void OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        if (_subscribed is null || _messages is null) return;
        var model = _subscribed.Model;
        _messages.Clear();
        if (Validate(model, null) is { } result)
            foreach (var failure in result.Errors)
                _messages.Add(ToFieldIdentifier(model, failure.PropertyName), failure.ErrorMessage);
        _subscribed.NotifyValidationStateChanged();
    }

    private void OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        if (_subscribed is null || _messages is null) return;
        var model = _subscribed.Model;
        var field = e.FieldIdentifier;
        // A field of the model itself is validated alone; a field of a nested object is checked
        // by validating the whole model and keeping the messages that belong to that field.
        var result = ReferenceEquals(field.Model, model) ? Validate(model, field.FieldName) : Validate(model, null);
        if (result is null) return;
        _messages.Clear(field);
        foreach (var failure in result.Errors)
        {
            var id = ToFieldIdentifier(model, failure.PropertyName);
            if (id.Equals(field))
                _messages.Add(id, failure.ErrorMessage);
        }
        _subscribed.NotifyValidationStateChanged();
    }

    private ValidationResult? Validate(object model, string? propertyName)
    {
        var validatorType = typeof(IValidator<>).MakeGenericType(model.GetType());
        if (Services.GetService(validatorType) is not IValidator validator)
            return null;
        var context = propertyName is null
            ? new ValidationContext<object>(model)
            : new ValidationContext<object>(model, new PropertyChain(), new MemberNameValidatorSelector(new[] { propertyName }));
        return validator.Validate(context);
    }

    /// <summary>Maps a FluentValidation property path ("Address.Lines[0].Street") to the object and field it names.</summary>
    private static FieldIdentifier ToFieldIdentifier(object model, string propertyPath)
    {
        object target = model;
        var parts = propertyPath.Split('.');
        for (int i = 0; i < parts.Length - 1; i++)
        {
            var next = Step(target, parts[i]);
            if (next is null) return new FieldIdentifier(target, string.Join('.', parts.Skip(i)));
            target = next;
        }
        var last = parts[^1];
        var bracket = last.IndexOf('[');
        if (bracket > 0 && Step(target, last) is { } element && element.GetType().IsClass && element is not string)
            return new FieldIdentifier(element, string.Empty);
        return new FieldIdentifier(target, last);
    }

    private static object? Step(object target, string part)
    {
        var bracket = part.IndexOf('[');
        var name = bracket >= 0 ? part[..bracket] : part;
        var value = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance)?.GetValue(target);
        if (bracket >= 0 && value is IEnumerable items && int.TryParse(part[(bracket + 1)..].TrimEnd(']'), out var index))
            value = items.Cast<object?>().ElementAtOrDefault(index);
        return value;
    }

    private void Unsubscribe()
    {
        if (_subscribed is null) return;
        _subscribed.OnValidationRequested -= OnValidationRequested;
        _subscribed.OnFieldChanged -= OnFieldChanged;
        _messages?.Clear();
        _subscribed = null;
    }

    public void Dispose() => Unsubscribe();
}
