using ObbeVia.Interfaces;

namespace ObbeVia.Win.Services;

/// <summary>
/// Opens one help window (HelpForm); while it is open, further requests point it at the new page
/// through <see cref="NavigateRequested"/> and bring it to the front.
/// </summary>
public class HelpWindowService : IHelpWindowService
{
    private readonly IServiceProvider _serviceProvider;
    private HelpForm? _helpForm;

    public event EventHandler<string>? NavigateRequested;

    public HelpWindowService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public void ShowHelpWindow(string url)
    {
        if (_helpForm == null || _helpForm.IsDisposed)
        {
            _helpForm = new HelpForm(_serviceProvider, url);
            _helpForm.Show();
            return;
        }

        NavigateRequested?.Invoke(this, url);
        if (_helpForm.WindowState == FormWindowState.Minimized)
            _helpForm.WindowState = FormWindowState.Normal;
        _helpForm.Activate();
    }
}
