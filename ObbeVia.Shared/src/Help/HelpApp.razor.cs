using Microsoft.AspNetCore.Components;

namespace ObbeVia.Shared.Help
{
    /// <summary>
    /// Wurzelkomponente des Hilfefensters (HelpForm). Öffnet beim ersten Rendern die Hilfeseite
    /// <see cref="InitialUrl"/>, z.B. "Help/Dashboard".
    /// </summary>
    public partial class HelpApp : ComponentBase
    {
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;

        [Parameter]
        public string? InitialUrl { get; set; }

        /// <summary>
        /// The help window shares the assembly (and so the routes) with the main window; pages
        /// outside the help namespace, such as the start page at "/", are not shown here.
        /// </summary>
        private static bool IsHelpPage(Type pageType) =>
            pageType.Namespace?.StartsWith("ObbeVia.Shared.Help", StringComparison.Ordinal) == true;

        protected override void OnAfterRender(bool firstRender)
        {
            // The URLs are relative ("Help/Dashboard") and resolve against the host page's base
            // URI.
            if (firstRender && !string.IsNullOrEmpty(InitialUrl))
                NavigationManager.NavigateTo(InitialUrl);
        }
    }
}
