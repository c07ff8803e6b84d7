using System.Windows.Forms;

namespace ObbeVia.Anmeldung;

/// <summary>
/// Must run before the first window is created; SetCompatibleTextRenderingDefault throws
/// afterwards.
/// </summary>
internal static class ApplicationConfiguration
{
    /// <summary>
    /// Configures the application at runtime leveraging high DPI settings.
    /// </summary>
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
