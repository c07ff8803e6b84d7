using System.Runtime.InteropServices;
using ObbeVia.Interfaces;

namespace ObbeVia.Win;

static class Program
{
    [DllImport("shell32.dll", SetLastError = true)]
    private static extern void SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string appID);

    [STAThread]
    static void Main()
    {
        SetCurrentProcessExplicitAppUserModelID("ObbeVia.Client");

        // To customize application configuration such as set high DPI settings or default font,
        // see https://aka.ms/applicationconfiguration.
        ApplicationConfiguration.Initialize();

        // 1. Sagt .NET, dass Ausnahmen NIEMALS einen Absturz-Dialog öffnen sollen
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

        // 2. Publiziert UI-Ausnahmen (aus dem Main-Thread)
        Application.ThreadException += OnUnhandledThreadException;

        // 3. Publiziert nicht-UI-Ausnahmen (aus anderen Threads / Tasks)
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledDomainException;

        try
        {
            Application.Run(new MainForm());
        }
        catch (Exception)
        {
        }
    }

    private static void OnUnhandledThreadException(object? sender, ThreadExceptionEventArgs e)
    {
        // Verhindert das Öffnen des MessageBox-Dialogs. Die Situation ist nicht-fatal, die Ausnahme
        // wird aber protokolliert.
        Log(MMLogLevel.Error, "Unbehandelte Ausnahme in der Oberfläche", e.Exception);
    }

    private static void OnUnhandledDomainException(object? sender, UnhandledExceptionEventArgs e)
    {
        if (e.ExceptionObject is Exception ex)
        {
            // Bei `e.IsTerminating == true` ist der Prozess dem Ende näher als der 1. Chance.
            Log(MMLogLevel.Critical, "Unbehandelte Ausnahme", ex);
        }
    }

    /// <summary>Writes to the log of the open main window, which holds the app's services.</summary>
    private static void Log(MMLogLevel level, string message, Exception ex) =>
        Application.OpenForms.OfType<MainForm>().FirstOrDefault()?.Logger?.Log(level, message, ex);
}
