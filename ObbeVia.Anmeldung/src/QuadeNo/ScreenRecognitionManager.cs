using ObbeVia.Anmeldung.Forms;
using ObbeVia.Anmeldung.QuadeNo.Recognition;
using System.Diagnostics;
using System.Drawing;
using System.IO;

namespace ObbeVia.Anmeldung.QuadeNo;

/// <summary>
/// Manager für die Bilderkennungs- und Texterkennungsprozesse
/// </summary>
public class ScreenRecognitionManager
{
    private static DebugForm? _debugForm = null;
    private static bool _isDebugModeEnabled = false;
    private static bool _isInitialized = false;
    private static Stopwatch _performanceTimer = new Stopwatch();

    /// <summary>
    /// Gibt an, ob der Debug-Modus mit dem Debug-Fenster aktiv ist
    /// </summary>
    public static bool IsDebugModeEnabled
    {
        get { return _isDebugModeEnabled; }
        set { _isDebugModeEnabled = value; }
    }
    
    /// <summary>
    /// Initialisiert die Komponenten für die Bilderkennung.
    /// Sollte beim Programmstart einmalig aufgerufen werden.
    /// </summary>
    public static async Task Initialize()
    {
        // Returns early only after a successful run; if the extraction throws, the flag stays
        // false and the next call tries again.
        if (_isInitialized)
            return;

        // Extrahiert die benötigten Daten der Tesseract-Engine in ein temporäres Verzeichnis.
        await TesseractHelper.Initialize();

        _isInitialized = true;
    }

    /// <summary>
    /// Lädt die für die gewählte OCR-Methode benötigten Engines vorab im
    /// Hintergrund, damit beim ersten Scan-Vorgang kein Initialisierungs-
    /// Delay anfällt. Wird beispielsweise nach dem Start des Overlay-
    /// Timers aufgerufen.
    /// </summary>
    public static void PreloadRecognitionIfNeeded()
    {
        // Preloading applies only to QuadeNo with OCR switched on; otherwise nothing is started.
        if (AppConfig.ScreeningSystem != "QuadeNo" || !AppConfig.Ocr)
            return;

        // The method is read once, before the background task starts, so a setting change during
        // the preload cannot switch engines halfway through.
        OcrMethod method = AppConfig.OcrMethod;

        // Fire-and-forget: no caller awaits this task, so every exception must be caught inside
        // it, or it would go unobserved.
        _ = Task.Run(async () =>
        {
            try
            {
                await Initialize();

                switch (method)
                {
                    case OcrMethod.StandardTemplateTesseract:
                        ImageRecognition.Preload();
                        // The engine is created and disposed straight away, only so the native
                        // library and the language data are loaded before the first scan.
                        using (var _ = TesseractHelper.CreateEngine()) { }
                        break;
                    case OcrMethod.AnchorTesseract:
                    case OcrMethod.PatternTesseract:
                    case OcrMethod.AnchorCrossCheck:
                    case OcrMethod.PatternCrossCheck:
                        Ocr.TesseractOcrProvider.Preload();
                        // Der Kreuzcheck nutzt den WinRT-Erkenner als zweite
                        // Meinung mit; ohne Vorwärmung fällt dessen Start
                        // mitten im Scan an.
                        await Ocr.WindowsOcrProvider.PreloadAsync();
                        break;
                    case OcrMethod.AnchorWindowsOcr:
                    case OcrMethod.PatternWindowsOcr:
                        // Without the WinRT recognizer these methods run on Tesseract, so
                        // Tesseract is warmed up in its place.
                        if (Ocr.WindowsOcrProvider.IsAvailable)
                            await Ocr.WindowsOcrProvider.PreloadAsync();
                        else
                            Ocr.TesseractOcrProvider.Preload();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogService.Log(MMLogLevel.Warning, "OCR-Vorladen fehlgeschlagen: " + ex.Message, ex);
            }
        });
    }

    /// <summary>
    /// Verarbeitet die Bilderkennung und Texterkennung für den QuadeNo-Modus
    /// </summary>
    /// <returns>Einheitliches Erkennungsergebnis – ID aus dem Anmeldefenster
    /// und die darauf abgestimmte E-Mail-Adresse aus dem Einladungsbrief-Fenster</returns>
    public static async Task<ScreenRecognitionOutcome> ProcessScreenRecognition()
    {
        // Other screening systems get an empty result without any capture or initialization.
        if (AppConfig.ScreeningSystem != "QuadeNo")
            return ScreenRecognitionOutcome.Empty;

        if (!_isInitialized)
            await Initialize();

        // Alternative Erkennungsmethoden (Windows-OCR-Bereichserkennung,
        // Pattern-Matching) laufen über die austauschbaren Erkenner – die
        // Standardmethode (StandardTemplateTesseract) bleibt im
        // Pfad darunter.
        if (AppConfig.OcrMethod != OcrMethod.StandardTemplateTesseract)
            return await ProcessWithRecognizer(AppConfig.OcrMethod);

        try
        {
            // The shared timer is restarted for each run; the phase times below are differences of
            // its cumulative readings.
            _performanceTimer.Restart();
            
            // ========== Bildverarbeitung ==========
            
            // Bildschirmaufnahme und Bildverarbeitung
            Bitmap screenshot = ScreenCapture.CaptureActiveWindow();
            double screenshotTime = _performanceTimer.ElapsedMilliseconds;
            
            // Bildskalierung abfragen
            float scaleFactor = ScreenCapture.GetScreenScalingFactor();

            // Suche nach dem Bild im Screenshot
            Point? imagePosition = ImageRecognition.FindSFBeginnImage(screenshot, scaleFactor);
            // Example: 40 ms after the capture and 55 ms after the match give a template match
            // time of 15 ms.
            double templateMatchTime = _performanceTimer.ElapsedMilliseconds - screenshotTime;

            // Wenn das Bild gefunden wurde, erkenne den Text daneben
            string? recognizedId = null;
            // This stays 0 when the heading is not found, because the text step is skipped.
            double textRecognitionTime = 0;

            if (imagePosition.HasValue)
            {
                recognizedId = ImageRecognition.RecognizeText(
                    screenshot,
                    imagePosition.Value,
                    ImageRecognition.TextRecognitionOffsetX,
                    ImageRecognition.TextRecognitionOffsetY,
                    ImageRecognition.TextRecognitionWidth,
                    ImageRecognition.TextRecognitionHeight);
                
                // The text time is what is left of the elapsed time after the capture and match
                // phases are taken away.
                textRecognitionTime = _performanceTimer.ElapsedMilliseconds - screenshotTime - templateMatchTime;
            }

            // ========== Eigenständige OCR-Prozedur für E-Mail-Adressen ==========
            
            // Die E-Mail-Adresse lebt im Einladungsbrief-Fenster, einem ANDEREN
            // Template als "SF Beginn". Der E-Mail-Erkenner lokalisiert die
            // Adressenzeile selbst auf dem Screenshot; der Bereich der ID wird
            // ihm mitgegeben, sofern der Anker gefunden wurde.
            System.Drawing.Rectangle? locatedRegion = imagePosition == null
                ? null
                : new System.Drawing.Rectangle(
                    imagePosition.Value.X + ImageRecognition.TextRecognitionOffsetX,
                    imagePosition.Value.Y + ImageRecognition.TextRecognitionOffsetY,
                    ImageRecognition.TextRecognitionWidth,
                    ImageRecognition.TextRecognitionHeight);

            // The e-mail search also runs when the heading was not found; it then gets a null
            // region and has to locate the line on its own.
            var email = await Recognition.EmailRecognizer.DetectWithOwnLocateAsync(screenshot, locatedRegion);

            _performanceTimer.Stop();

            // Debug-Informationen anzeigen
            if (_isDebugModeEnabled)
            {
                // The image is fetched and cleared here, so the debug view shows only this run's
                // image and never one from an earlier scan.
                var ocrImage = ImageRecognition.GetAndClearLastOcrImage();
                ShowDebugWindow(screenshot, imagePosition, ocrImage,
                    recognizedId, scaleFactor, screenshotTime, templateMatchTime, textRecognitionTime, email);
            }
            else
            {
                // Without debug mode the screenshot is disposed here; in debug mode
                // ShowDebugWindow disposes it after use.
                screenshot.Dispose();
            }

            LogEmailOutcome(email);

            return new ScreenRecognitionOutcome { Id = recognizedId, Email = email.Email };
        }
        catch (Exception ex)
        {
            _performanceTimer.Stop();

            // Debug-Modus: Fehlermeldung anzeigen
            if (_isDebugModeEnabled)
            {
                ShowErrorInDebugWindow(ex);
            }

            // Every failure in this path ends as an empty result, so callers see no exception; the
            // error text appears only in debug mode.
            return ScreenRecognitionOutcome.Empty; // Rückgabe bei Fehler
        }
    }

    private static void LogEmailOutcome(Recognition.EmailRecognizer.EmailOutcome? email)
    {
        if (email == null)
            return;

        LogService.Log(MMLogLevel.Debug,
            string.IsNullOrEmpty(email.Email)
                ? "Keine E-Mail-Adresse erkannt: " + email.Info
                : "E-Mail-Adresse erkannt: " + email.Email + " (" + email.Info + ")");
    }

    /// <summary>
    /// Verarbeitet die Erkennung über einen der austauschbaren Recognizer
    /// (Tesseract-Bereich-OCR oder Windows-OCR).
    /// </summary>
    private static async Task<ScreenRecognitionOutcome> ProcessWithRecognizer(OcrMethod method)
    {
        // The screenshot is declared outside the try block so the catch block can still dispose
        // it.
        Bitmap? screenshot = null;
        try
        {
            Stopwatch timer = Stopwatch.StartNew();
            screenshot = ScreenCapture.CaptureActiveWindow();
            double screenshotTime = timer.Elapsed.TotalMilliseconds;
            float scaleFactor = ScreenCapture.GetScreenScalingFactor();

            var recognizer = Recognition.RecognizerFactory.Create(method);
            Recognition.RecognitionResult result =
                await recognizer.RecognizeAsync(screenshot, scaleFactor);

            if (_isDebugModeEnabled)
            {
                // ShowRecognitionDebug takes over the screenshot and disposes it itself.
                ShowRecognitionDebug(screenshot, result, method, scaleFactor, screenshotTime);
            }
            else
            {
                screenshot.Dispose();
                // The reference is set to null after disposal, so the catch block cannot dispose
                // the same bitmap a second time.
                screenshot = null;
            }

            LogService.Log(MMLogLevel.Debug,
                string.IsNullOrEmpty(result.Email)
                    ? "Keine E-Mail-Adresse erkannt: " + result.EmailInfo
                    : "E-Mail-Adresse erkannt: " + result.Email + " (" + result.EmailInfo + ")");

            // An unsuccessful recognition never passes on an ID or a cross-check state; the e-mail
            // address is passed on in either case.
            return new ScreenRecognitionOutcome
            {
                Id = result.Success ? result.Id : null,
                Email = result.Email,
                CrossCheck = result.Success
                    ? result.CrossCheck
                    : Recognition.CrossCheckState.NotApplicable
            };
        }
        catch (Exception ex)
        {
            screenshot?.Dispose();
            LogService.Log(MMLogLevel.Error,
                $"Fehler bei der alternativen Fallnummer-Erkennung ({method}): {ex.Message}", ex);
            if (_isDebugModeEnabled)
                ShowErrorInDebugWindow(ex);
            return ScreenRecognitionOutcome.Empty;
        }
    }

    /// <summary>
    /// Zeigt das Debug-Fenster mit dem Ergebnis eines austauschbaren Erkenners.
    /// </summary>
    private static void ShowRecognitionDebug(
        Bitmap screenshot, Recognition.RecognitionResult result,
        OcrMethod method, float scaleFactor, double screenshotTime)
    {
        // If the user has closed the debug window, it is disposed, so a new window is created.
        if (_debugForm == null || _debugForm.IsDisposed)
        {
            _debugForm = new DebugForm();
        }

        _debugForm.ShowRecognitionResult(screenshot, result, method, scaleFactor, screenshotTime);

        _debugForm.Show();
        _debugForm.BringToFront();
        _debugForm.Activate();
        // This method owns the screenshot: it is disposed once it has been handed over, and the
        // caller must not use it afterwards.
        screenshot.Dispose();
    }

    /// <summary>
    /// Zeigt eine Fehlermeldung im Debug-Fenster an
    /// </summary>
    private static void ShowErrorInDebugWindow(Exception ex)
    {
        if (_debugForm == null || _debugForm.IsDisposed)
        {
            _debugForm = new DebugForm();
        }
        
        _debugForm.UpdateDisplay(null, "Fehler bei der Bilderkennung: " + ex.Message + "\n" + ex.StackTrace);
        
        _debugForm.Show();
        _debugForm.BringToFront();
        _debugForm.Activate();
    }

    /// <summary>
    /// Zeigt das Debug-Fenster mit den Erkennungsergebnissen an
    /// </summary>
    private static void ShowDebugWindow(
        Bitmap screenshot, Point? imagePosition, Bitmap? ocrImage, string? recognizedId,
        float scaleFactor, double screenshotTime,
        double templateMatchTime, double textRecognitionTime,
        Recognition.EmailRecognizer.EmailOutcome? email = null)
    {
        // Debug-Bild erstellen
        Bitmap debugImage = ImageRecognition.CreateDebugImage(screenshot, imagePosition, scaleFactor);

        // Debug-Informationen erstellen
        string debugInfo = $"Skalierungsfaktor: {scaleFactor:F2}\r\n";
        debugInfo += "Zeitmessung:\r\n";
        debugInfo += $"  Screenshot erstellen: {screenshotTime:F1} ms,";
        debugInfo += $"Template-Matching: {templateMatchTime:F1} ms, ";
        debugInfo += $"Texterkennung: {textRecognitionTime:F1} ms\r\n";
        
        if (imagePosition.HasValue)
        {
            debugInfo += $"SFBeginn gefunden an Position: ({imagePosition.Value.X}, {imagePosition.Value.Y})\r\n";
            debugInfo += $"Texterkennungsbereich: ({imagePosition.Value.X + ImageRecognition.TextRecognitionOffsetX}, {imagePosition.Value.Y + ImageRecognition.TextRecognitionOffsetY}), Größe: {ImageRecognition.TextRecognitionWidth}x{ImageRecognition.TextRecognitionHeight}\r\n";
            debugInfo += $"Erkannte ID: {(string.IsNullOrEmpty(recognizedId) ? "Keine" : recognizedId)}";
        }
        else
        {
            debugInfo += "SFBeginn-Bild wurde nicht gefunden.";
        }

        if (email != null)
        {
            debugInfo += "\r\nErkannte E-Mail-Adresse: "
                       + (string.IsNullOrEmpty(email.Email) ? "– keine –" : email.Email);
            debugInfo += $" ({email.OcrMs:F1} ms) – {email.Info}";

            // Fundzeile im Debug-Bild markieren
            if (email.RegionInShot.HasValue)
            {
                using var g = Graphics.FromImage(debugImage);
                using var pen = new Pen(Color.DodgerBlue, 2);
                var r = email.RegionInShot.Value;
                // The frame is widened by 3 pixels on each side so it does not cover the text.
                // Example: a 100x20 region at (50,60) is drawn as 106x26 at (47,57).
                r.Inflate(3, 3);
                g.DrawRectangle(pen, r);
            }
        }

        if (_debugForm == null || _debugForm.IsDisposed)
        {
            _debugForm = new DebugForm();
        }

        if (ocrImage != null)
        {
            // OCR-Eingabebild (schwarz-weiß) anzeigen – damit ist direkt
            // beurteilbar, ob der Anker zuverlässig gefunden wird
            _debugForm.UpdateDisplay(debugImage, ocrImage, debugInfo);
        }
        else
        {
            _debugForm.UpdateDisplay(debugImage, debugInfo);
        }

        // Für den Bereichsdebug: unveränderter Screenshot mit Skalierung
        _debugForm.SetRawScreenshot((Bitmap)screenshot.Clone(), scaleFactor);

        _debugForm.Show();
        _debugForm.BringToFront();
        _debugForm.Activate();
        screenshot.Dispose();
    }

    /// <summary>
    /// Überladung für die Rückwärtskompatibilität
    /// </summary>
    private static void ShowDebugWindow(
        Bitmap screenshot, Point? imagePosition, string? recognizedId,
        float scaleFactor, double screenshotTime,
        double templateMatchTime, double textRecognitionTime)
    {
        ShowDebugWindow(screenshot, imagePosition, null, recognizedId,
            scaleFactor, screenshotTime, templateMatchTime, textRecognitionTime);
    }

    /// <summary>
    /// Überträgt die erkannte ID in das Eingabeformular (Thread-sicher).
    /// </summary>
    /// <param name="recognizedId">Die erkannte Fallnummer (oder ID)</param>
    /// <param name="form">Das Eingabeformular</param>
    /// <returns>Task für asynchrone Operationen</returns>
    public static Task SetRecognizedIdToInputForm(string? recognizedId, InputForm? form)
    {
        // An empty or missing ID, or a missing form, leaves the form unchanged and returns a
        // completed task.
        if (form != null && !string.IsNullOrEmpty(recognizedId))
        {
            if (form.InvokeRequired)
            {
                var tcs = new TaskCompletionSource<bool>();

                // Invoke blocks until the UI thread has run the delegate. An exception is stored
                // in the task instead of being thrown out of Invoke, so the caller sees it only by
                // awaiting the task.
                form.Invoke(new Action(() =>
                {
                    try
                    {
                        form.UpdateScreeningId(recognizedId);
                        tcs.SetResult(true);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                }));

                return tcs.Task;
            }

            form.UpdateScreeningId(recognizedId);
        }

        return Task.CompletedTask;
    }
}
