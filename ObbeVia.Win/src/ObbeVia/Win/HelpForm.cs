/*
 * Shows the help pages in their own window. A BlazorWebView fills the form and renders HelpApp
 * into the "#app" element of the help host page, passing the start address as the InitialUrl
 * parameter. While the form is open, it listens to the help-window service's NavigateRequested
 * event and replaces the component with one that starts at the requested address. The handler is
 * detached when the form closes.
 */
using System.ComponentModel;
using ObbeVia.Interfaces;
using ObbeVia.Shared.Help;
using Microsoft.AspNetCore.Components.WebView.WindowsForms;
using Microsoft.Extensions.DependencyInjection;

namespace ObbeVia.Win;

public class HelpForm : Form
{
    private readonly BlazorWebView _blazorWebView;
    private readonly IServiceProvider _serviceProvider;
    private readonly IHelpWindowService _helpWindowService;

    public HelpForm(IServiceProvider serviceProvider, string initialUrl)
    {
        _serviceProvider = serviceProvider;
        _helpWindowService = serviceProvider.GetRequiredService<IHelpWindowService>();

        InitializeComponent();

        Text = "ObbeVia - Hilfe";
        Size = new Size(900, 700);
        MinimumSize = new Size(600, 500);

        _blazorWebView = new BlazorWebView
        {
            Dock = DockStyle.Fill,
            HostPage = @"wwwroot\helpindex.html",
            Services = _serviceProvider
        };
        _blazorWebView.RootComponents.Add<HelpApp>("#app", new Dictionary<string, object?> { { "InitialUrl", initialUrl } });
        Controls.Add(_blazorWebView);

        EventHandler<string> navigateHandler = (s, url) =>
        {
            // The constructor adds one root component and this handler removes one before adding
            // one, so exactly one HelpApp stays mounted on "#app".
            _blazorWebView.RootComponents.RemoveAt(0);
            _blazorWebView.RootComponents.Add<HelpApp>("#app", new Dictionary<string, object?> { { "InitialUrl", url } });
        };
        _helpWindowService.NavigateRequested += navigateHandler;

        FormClosed += (s, e) =>
        {
            // The help-window service is a singleton that outlives this form, so without this a
            // closed form would keep receiving navigation requests.
            _helpWindowService.NavigateRequested -= navigateHandler;
        };
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(HelpForm));
        SuspendLayout();
        ClientSize = new Size(900, 700);
        Icon = (Icon)resources.GetObject("$this.Icon")!;
        Name = "HelpForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "ObbeVia - Hilfe";
        ResumeLayout(false);
    }
}
