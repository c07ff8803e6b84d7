/*
 * Gives the component an injected navigation manager and a handler returning to the settings help
 * page.
 */
using Microsoft.AspNetCore.Components;

namespace ObbeVia.Shared.Help;

public partial class DocumentSettingsHelp
{
    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    private void goback()
    {
        // Passing false for forceLoad keeps client-side routing instead of a full reload.
        Navigation.NavigateTo("/Help/Settings", false);
    }
}
