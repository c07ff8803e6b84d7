/*
 * Help content for IMAP settings whose goback handler sends the user to the "/Help/Settings" page
 * through the injected navigation manager.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace ObbeVia.Shared.Help
{
    public partial class ImapSettingsHelp : ComponentBase
    {
        [Inject] private NavigationManager Navigation { get; set; } = null!;
        
        private void goback()
        {
            Navigation.NavigateTo("/Help/Settings");
        }
    }
}
