using ObbeVia.BO;

namespace ObbeVia.Interfaces;

/// <summary>
/// Implemented by settings views that can receive remote settings updates while being displayed.
/// </summary>
public interface ISettingsEditor
{
    /// <summary>
    /// An editor that is busy should not be handed remote settings in the middle of a change.
    /// </summary>
    bool IsBusy { get; }

    Task ApplyRemoteSettingsAsync(Settings fresh);
}
