using ObbeVia.Anmeldung.QuadeNo.Ocr;

namespace ObbeVia.Anmeldung.QuadeNo.Recognition;

/// <summary>
/// Produces the recognition method behind a caller-side choice: the four anchor/pattern
/// methods, the two cross-check variants and the standard template method.
/// </summary>
public static class RecognizerFactory
{
    /// <summary>
    /// Builds the method for the chosen <see cref="OcrMethod"/>. When Windows OCR is not
    /// available, the Windows-OCR and cross-check methods fall back to pure Tesseract and
    /// log one warning.
    /// </summary>
    public static IFallnummerRecognizer Create(OcrMethod method)
    {
        // Without Windows OCR the methods degrade to pure Tesseract.
        bool winOcrAvailable = WindowsOcrProvider.IsAvailable;
        // Shared as the locate reader for the Tesseract methods; null makes them locate with their
        // own reader.
        IOcrTextProvider? winOcr = winOcrAvailable ? new WindowsOcrProvider() : null;

        switch (method)
        {
            case OcrMethod.AnchorTesseract:
                return new AnchorPatternRecognizer(new TesseractOcrProvider(), useAnchor: true, locateReader: winOcr);

            case OcrMethod.PatternTesseract:
                return new AnchorPatternRecognizer(new TesseractOcrProvider(), useAnchor: false, locateReader: winOcr);

            case OcrMethod.AnchorWindowsOcr:
                if (!winOcrAvailable)
                {
                    // Only the first fallback is logged, whichever method triggered it.
                    LogWinOcrFallback(method);
                    return new AnchorPatternRecognizer(new TesseractOcrProvider(), useAnchor: true);
                }
                return new AnchorPatternRecognizer(new WindowsOcrProvider(), useAnchor: true);

            case OcrMethod.PatternWindowsOcr:
                if (!winOcrAvailable)
                {
                    LogWinOcrFallback(method);
                    return new AnchorPatternRecognizer(new TesseractOcrProvider(), useAnchor: false);
                }
                return new AnchorPatternRecognizer(new WindowsOcrProvider(), useAnchor: false);

            case OcrMethod.AnchorCrossCheck:
            case OcrMethod.PatternCrossCheck:
                // Both cross-check choices share this branch and differ only in whether the anchor
                // is used.
                bool useAnchor = method is OcrMethod.AnchorCrossCheck;
                if (!winOcrAvailable)
                {
                    LogWinOcrFallback(method);
                    return new AnchorPatternRecognizer(new TesseractOcrProvider(), useAnchor: useAnchor);
                }
                // Windows-OCR locates, Tesseract reads, a further Windows-OCR reader cross-checks.
                return new AnchorPatternRecognizer(new TesseractOcrProvider(), useAnchor: useAnchor, locateReader: winOcr, new WindowsOcrProvider());

            case OcrMethod.StandardTemplateTesseract:
            // Any unknown method value also falls back to the template recognizer.
            default:
                return new TemplateTesseractRecognizer();
        }
    }

    private static bool _loggedWinOcrFallback;

    private static void LogWinOcrFallback(OcrMethod requested)
    {
        if (_loggedWinOcrFallback) return;
        _loggedWinOcrFallback = true;
        LogService.Log(MMLogLevel.Warning,
            $"Windows-OCR ist auf diesem System nicht verfügbar (kein OCR-Sprachpaket) – " +
            $"Verfahren '{requested}' weicht auf reines Tesseract aus.");
    }
}
