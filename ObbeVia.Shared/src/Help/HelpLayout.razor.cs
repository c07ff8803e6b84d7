/*
 * Layout for the help pages. When initialized, it attaches a handler to the navigation manager's
 * location-changed event that reads the path of each new location.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using ObbeVia.Interfaces;

namespace ObbeVia.Shared.Help
{
    public partial class HelpLayout : LayoutComponentBase
    {
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private IHelpWindowService HelpWindowService { get; set; } = null!;

        protected override void OnInitialized()
        {
            NavigationManager.LocationChanged += (sender, e) =>
            {
                var uri = new Uri(e.Location);
                var page = uri.AbsolutePath;
            };
        }
    }
}
