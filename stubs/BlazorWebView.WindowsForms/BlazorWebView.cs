// Compile stand-in for Microsoft.AspNetCore.Components.WebView.WindowsForms, written for this project:
// BlazorWebView with the members MainForm and HelpForm use, and AddWindowsFormsBlazorWebView. It shows
// nothing: WinForms on .NET and WebView2 run only on Windows. Here the screens run in the stand-in host
// examples/ObbeVia.Client.Web.
using System.Collections.ObjectModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.WinForms;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms
{
    public class BlazorWebView : Control
    {
        public string? HostPage { get; set; }

        public IServiceProvider Services { get; set; } = null!;

        public RootComponentsCollection RootComponents { get; } = new();

        public WebView2 WebView { get; } = new();

        public event EventHandler? BlazorWebViewInitialized;
    }

    public class RootComponentsCollection : Collection<RootComponent>
    {
        public void Add<TComponent>(string selector, IDictionary<string, object?>? parameters = null) where TComponent : IComponent
            => Add(new RootComponent(selector, typeof(TComponent), parameters));
    }

    public record RootComponent(string Selector, Type ComponentType, IDictionary<string, object?>? Parameters);
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        public static IServiceCollection AddWindowsFormsBlazorWebView(this IServiceCollection services) => services;
    }
}
