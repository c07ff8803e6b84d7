using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using ObbeVia.Anmeldung.Forms;
using ObbeVia.Anmeldung.QuadeNo;
using ObbeVia.Anmeldung.QuadeNo.Ocr;

namespace ObbeVia.Anmeldung.MammaSoft;

/// <summary>
/// Liest im aktiven MammaSoft-Fenster die E-Mail-Adresse des Termins aus
/// (über <see cref="EmailFieldRecognizer"/>).
///
/// Gesteuert über den Schalter <see cref="AppConfig.EmailRecognition"/>. Läuft die
/// Bildschirmerkennung im Debug-Modus, wird das Ergebnis in einem Debug-Fenster gezeigt.
/// </summary>
public static class EmailRecognitionManager
{
    /// <summary>
    /// One debug window is reused across scans and is created again once the user has closed it.
    /// </summary>
    private static DebugForm? _debugForm;

    /// <summary>
    /// <c>true</c>, wenn die E-Mail-Erkennung eingeschaltet ist und das Screening-System MammaSoft ist.
    /// </summary>
    public static bool IsEnabled =>
        AppConfig.ScreeningSystem == "MammaSoft" &&
        AppConfig.EmailRecognition;

    /// <summary>
    /// Lädt die Texterkennung im Hintergrund vor, damit der erste Einsatz nicht auf das Laden wartet.
    /// Kehrt sofort zurück; ohne aktiven Schalter passiert nichts.
    /// </summary>
    public static void PreloadIfNeeded()
    {
        if (!IsEnabled)
            return;

        // Nothing awaits this task, so any exception must be caught inside it or it would go
        // unobserved.
        _ = Task.Run(async () =>
        {
            try
            {
                // The loaders run in this order, one after another. A failure stops the remaining
                // ones and is only logged.
                await TesseractHelper.Initialize();
                await WindowsOcrProvider.PreloadAsync();
                TesseractOcrProvider.Preload();
            }
            catch (Exception ex)
            {
                LogService.Log(MMLogLevel.Warning, $"OCR-Vorladen fehlgeschlagen: {ex.Message}", ex);
            }
        });
    }

    /// <summary>
    /// Erkennt die E-Mail-Adresse im aktiven MammaSoft-Fenster (EmailFieldRecognizer).
    /// </summary>
    /// <returns>Die E-Mail-Adresse – oder <c>null</c>, wenn keine (sicher) erkannt wurde.</returns>
    public static async Task<string?> ScanActiveWindowAsync()
    {
        if (!IsEnabled)
            return null;

        Bitmap? screenshot = null;

        try
        {
            var sw = Stopwatch.StartNew();
            screenshot = ScreenCapture.CaptureActiveWindow();
            var screenshotMs = sw.Elapsed.TotalMilliseconds;

            EmailFieldOutcome outcome = await EmailFieldRecognizer.DetectAsync(screenshot);

            // Both outcomes are logged. The info text explains why the address is empty.
            LogService.Log(MMLogLevel.Debug, string.IsNullOrEmpty(outcome.Email)
                ? $"Keine E-Mail-Adresse erkannt: {outcome.Info}"
                : $"E-Mail-Adresse erkannt: {outcome.Email} ({outcome.Info})");

            // The debug window receives the screenshot before the finally block disposes it.
            if (ScreenRecognitionManager.IsDebugModeEnabled)
                ShowDebugWindow(screenshot, outcome, screenshotMs);

            return outcome.Email;
        }
        catch (Exception ex)
        {
            // Any failure is treated as "no address" so that registration can still go on.
            LogService.Log(MMLogLevel.Error,
                $"Fehler bei der E-Mail-Erkennung im MammaSoft-Fenster: {ex.Message}", ex);
            return null;
        }
        finally
        {
            screenshot?.Dispose();
        }
    }

    private static void ShowDebugWindow(Bitmap screenshot, EmailFieldOutcome outcome, double screenshotMs)
    {
        if (_debugForm == null || _debugForm.IsDisposed)
            _debugForm = new DebugForm();

        _debugForm.ShowEmailResult(
            screenshot,
            outcome,
            screenScalingFactor: ScreenCapture.GetScreenScalingFactor(),
            screenshotMs: screenshotMs);

        _debugForm.Show();
        _debugForm.BringToFront();
        _debugForm.Activate();
    }
}
