namespace ObbeVia.Interfaces;

/// <summary>
/// NavigateRequested lets an already open help window be pointed at a new URL.
/// </summary>
public interface IHelpWindowService
{
    /// <summary>
    /// Opens a dedicated help window.
    /// </summary>
    void ShowHelpWindow(string url);

    event EventHandler<string>? NavigateRequested;
}
