using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ObbeVia.Anmeldung;

/// <summary>
/// Entry point: enforces a single instance outside config mode and runs the tray context.
/// </summary>
internal static class Program
{
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        // Set before any window exists so taskbar and notifications group under this ID.
        SetCurrentProcessExplicitAppUserModelID("ObbeVia.Anmeldung");

        string[] args = Environment.GetCommandLineArgs();
        bool configMode = args.Length > 1 && args[1].Equals("/config", StringComparison.OrdinalIgnoreCase);

        // Config mode skips the mutex because the elevated copy starts while the original instance
        // still holds it.
        if (!configMode)
        {
            // Create mutex for single instance check
            _mutex = new(true, MutexName, out bool isNewInstance);
            if (!isNewInstance)
            {
                MessageBox.Show("Es läuft bereits eine Instanz von ObbeVia.Anmeldung.",
                    "ObbeVia.Anmeldung", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
        }

        try
        {
            ApplicationConfiguration.Initialize();
            Application.Run(new ObbeViaApplicationContext());

        }
        finally
        {
            // Release mutex
            if (!configMode && _mutex != null)
            {
                // ReleaseMutex must run on the owning thread, which is this Main thread.
                // Environment.Exit skips this block.
                _mutex.ReleaseMutex();
                _mutex.Dispose();
            }
        }

    }

    /// <summary>
    /// Sets the AppUserModelID of the current process.
    /// </summary>
    /// <param name="appID">The AppUserModelID to set.</param>
    [DllImport("shell32.dll", SetLastError = true)]
    private static extern void SetCurrentProcessExplicitAppUserModelID(
        [MarshalAs(UnmanagedType.LPWStr)] string appID);

    /// <summary>
    /// Name of the mutex for single instance check
    /// </summary>
    private static readonly string MutexName = "ObbeViaAnmeldungSingleInstanceMutex";
    /// <summary>
    /// Static, so the mutex stays alive and held for the whole process lifetime.
    /// </summary>
    private static Mutex? _mutex;

    private static ConcurrentBag<string> LoadedDlls = new();
}
