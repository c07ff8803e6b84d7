using System.Resources;
using Syncfusion.Blazor;

namespace ObbeVia.Shared
{
    /// <summary>
    /// Syncfusion localizer for Blazor with German (de-DE) resources.
    /// This provides German localization for tooltips, buttons, and other UI elements.
    /// </summary>
    public class SyncfusionLocalizer : ISyncfusionStringLocalizer
    {
        public string GetText(string key)
        {
            // A missing key returns null, and the strings come from the current UI culture's
            // resources.
            return Resources.SfResources.ResourceManager.GetString(key);
        }

        public ResourceManager ResourceManager => Resources.SfResources.ResourceManager;
    }
}
