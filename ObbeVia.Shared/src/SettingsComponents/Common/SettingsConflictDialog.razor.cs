using Microsoft.AspNetCore.Components;
using ObbeVia.BO;
using ObbeVia.Shared.Services;
using Syncfusion.Blazor.Popups;

namespace ObbeVia.Shared.SettingsComponents.Common;

/// <summary>
/// Modaler Dialog für die optimistische Sperre beim Einstellungs-Speichern: ein anderer PC hat
/// dieselbe Ressource bereits gespeichert.
/// <para>
/// <see cref="ShowAsync"/> liefert eine <see cref="Task{TResult}"/>, die mit dem Nutzerwunsch
/// ("Trotzdem speichern" / "Neu laden" / "Abbrechen") endet. Die Umsetzung der Wahl
/// übernimmt der Aufrufer.
/// </para>
/// </summary>
public partial class SettingsConflictDialog
{
    private bool _dialogVisible;
    private string _modification = "";

    private TaskCompletionSource<SettingsConflictChoice>? _tcs;

    /// <summary>
    /// Öffnet den Dialog und liefert den Nutzerwunsch asynchron zurück.
    /// </summary>
    public Task<SettingsConflictChoice> ShowAsync(SettingsSaveResult conflict)
    {
        // Ist ein früherer Aufruf noch offen, wird dessen Task zurückgegeben.
        if (_tcs != null && !_tcs.Task.IsCompleted)
        {
            // A second conflict while the dialog is open gets the pending task, so both callers
            // receive the same choice, and the modification text still describes the first
            // conflict.
            return _tcs.Task;
        }

        // RunContinuationsAsynchronously keeps the caller's continuation from running inline
        // inside Choose, which is still inside the button's click handler while the dialog is only
        // just being hidden.
        _tcs = new TaskCompletionSource<SettingsConflictChoice>(TaskCreationOptions.RunContinuationsAsynchronously);
        _modification = SettingsClientHelper.DescribeModification(conflict.LastModifiedBy, conflict.LastModifiedUtc);
        _dialogVisible = true;
        StateHasChanged();
        return _tcs.Task;
    }

    private void Choose(SettingsConflictChoice choice)
    {
        _dialogVisible = false;
        // TrySetResult rather than SetResult: a repeated click after the task has completed is
        // ignored instead of throwing.
        _tcs?.TrySetResult(choice);
    }
}
