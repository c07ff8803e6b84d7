using Microsoft.AspNetCore.Components;
using ObbeVia.BO;
using ObbeVia.Interfaces;

namespace ObbeVia.Shared.Pages
{
    /// <summary>
    /// Startadresse "/" des Programms: leitet zur Übersicht des in den Einstellungen gewählten
    /// Start-Moduls weiter. Das MainLayout zeigt diese Seite erst, wenn die Einstellungen geladen
    /// sind oder die Ersteinrichtung angesteuert wurde.
    /// </summary>
    [Route("/")]
    public class Start : ComponentBase
    {
        [Inject] private IAppState AppState { get; set; } = null!;
        [Inject] private NavigationManager Navigation { get; set; } = null!;

        protected override void OnInitialized()
        {
            // Without settings the layout is already on its way to the welcome wizard.
            if (AppState.Settings == null)
                return;

            // Only the healthy and the doctors module have screens; Abnormal starts on the healthy
            // dashboard.
            Navigation.NavigateTo(AppState.Settings.DatabaseSettings?.StartModule == ProgramModule.Doctors
                ? "/doctors/dashboard"
                : "/healthy/dashboard", false, true);
        }
    }
}
