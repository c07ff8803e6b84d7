using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Syncfusion.Blazor.Popups;

namespace ObbeVia.Shared.SettingsComponents.Common;

/// <summary>
/// Schutz gegen versehentliches Verlassen der Einstellungs-Seiten, solange Änderungen noch
/// nicht gespeichert sind.
/// <para>
/// Browser-internes Navigieren wird per <see cref="NavigationLock"/> abgefangen – der Aufrufer
/// steuert dafür <see cref="Enabled"/>, ein generischer <c>HasUnsavedChanges</c>-Hook prüft,
/// ob wirklich ungespeicherte Änderungen vorliegen. Im Dialog wird bestätigt mit
/// "Speichern", "Verwerfen" oder "Abbrechen".
/// </para>
/// </summary>
public partial class UnsavedChangesGuard
{
    private bool _dialogVisible;
    private string? _pendingTarget;
    /// <summary>
    /// Set just before our own NavigateTo so that OnBeforeNav lets exactly that navigation through
    /// without asking again; it is reset on first use.
    /// </summary>
    private bool _bypass;

    [Parameter]
    public bool Enabled { get; set; }

    /// <summary>
    /// Liefert, ob noch ungespeicherte Änderungen vorliegen. Ohne Hook (<c>null</c>) gilt die
    /// Navigation als unkritisch.
    /// </summary>
    [Parameter]
    public Func<bool>? HasUnsavedChanges { get; set; }

    /// <summary>
    /// Speicher-Callback für "Speichern". Liefert er <c>true</c>, wird auf das anstehende
    /// Ziel navigiert; sonst wird das Ziel verworfen.
    /// </summary>
    [Parameter]
    public Func<Task<bool>>? SaveAsync { get; set; }

    /// <summary>
    /// Pendant zu <see cref="SaveAsync"/> für den "Verwerfen"-Zweig.
    /// </summary>
    [Parameter]
    public Action? OnDiscard { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    private void OnBeforeNav(LocationChangingContext context)
    {
        if (_bypass)
        {
            _bypass = false;
            return;
        }

        if (!Enabled)
        {
            return;
        }

        // Only an explicit true blocks navigation; a missing hook counts as no unsaved changes.
        if ((HasUnsavedChanges?.Invoke()) == true)
        {
            context.PreventNavigation();
            // The target is kept so that Save or Discard can resume the navigation the user
            // started.
            _pendingTarget = context.TargetLocation;
            _dialogVisible = true;
        }
    }

    private async Task OnSaveClick()
    {
        _dialogVisible = false;

        // Without a SaveAsync callback, Save counts as failed: the pending target is dropped and
        // the user stays on the page.
        var saved = SaveAsync != null;
        if (saved)
        {
            saved = await SaveAsync!();
        }

        if (saved)
        {
            NavigateToPending();
        }
        else
        {
            _pendingTarget = null;
        }
    }

    private void OnDiscardClick()
    {
        _dialogVisible = false;
        // The discard callback runs before navigating, so the caller has reset its state before
        // the page changes.
        OnDiscard?.Invoke();
        NavigateToPending();
    }

    private void OnCancelClick()
    {
        _dialogVisible = false;
        _pendingTarget = null;
    }

    private void NavigateToPending()
    {
        if (string.IsNullOrEmpty(_pendingTarget))
        {
            return;
        }

        // Set before NavigateTo because the navigation lock handler also runs for this navigation.
        _bypass = true;
        var target = _pendingTarget;
        // Cleared before navigating so that a later Save or Discard cannot replay the same target.
        _pendingTarget = null;
        Navigation.NavigateTo(target, forceLoad: false, replace: false);
    }
}
