/*
 * Supplies the license help component's partial class with an injected navigation manager.
 */
using Microsoft.AspNetCore.Components;

namespace ObbeVia.Shared.Help;

public partial class LicenseHelp
{
    [Inject]
    private NavigationManager Navigation { get; set; } = null!;
}
