/*
 * Reads the case number by finding a button through template matching and reading text in a fixed
 * rectangle offset from the match. It then runs a separate email detection that does its own
 * locate pass, bounded by that rectangle. Timing is split: OcrMs stops before the email step,
 * while TotalMs includes it.
 */
using System.Diagnostics;
using System.Drawing;

namespace ObbeVia.Anmeldung.QuadeNo.Recognition;

/// <summary>
/// The standard recognizer: locates the SF-Beginn button by template matching, then reads
/// the case number at a fixed offset from it with Tesseract.
/// </summary>
public sealed class TemplateTesseractRecognizer : IFallnummerRecognizer
{
    public string MethodName => "Standard (Template)";
    public string EngineName => "Tesseract";

    public async Task<RecognitionResult> RecognizeAsync(Bitmap screenshot, float scaleFactor)
    {
        var sw = Stopwatch.StartNew();

        Point? match = ImageRecognition.FindSFBeginnImage(screenshot, scaleFactor);
        string? id = null;
        // Stays null when no match is found, so the email step accepts an "E-Mail:" label anywhere
        // on the screenshot.
        Rectangle? region = null;
        if (match is { } location)
        {
            id = ImageRecognition.RecognizeText(
                screenshot, location,
                ImageRecognition.TextRecognitionOffsetX,
                ImageRecognition.TextRecognitionOffsetY,
                ImageRecognition.TextRecognitionWidth,
                ImageRecognition.TextRecognitionHeight);
            // Uses the same offsets and size passed to RecognizeText, so the reported region is
            // the area that was read. For example, a match at (100, 50) puts it at (100 +
            // TextRecognitionOffsetX, 50 + TextRecognitionOffsetY).
            region = new Rectangle(
                location.X + ImageRecognition.TextRecognitionOffsetX,
                location.Y + ImageRecognition.TextRecognitionOffsetY,
                ImageRecognition.TextRecognitionWidth,
                ImageRecognition.TextRecognitionHeight);
        }

        // Taken before the email step, whose time goes into EmailMs instead.
        double ocrMs = sw.Elapsed.TotalMilliseconds;

        // The email needs its own Windows-OCR locate pass.
        var email = await EmailRecognizer.DetectWithOwnLocateAsync(screenshot, region);
        sw.Stop();

        return new RecognitionResult
        {
            MethodName = MethodName,
            EngineName = EngineName,
            Id = id,
            RegionInShot = region,
            RawText = string.IsNullOrEmpty(id) ? "(SF-Beginn-Button nicht gefunden)" : id,
            Email = email.Email,
            EmailRegionInShot = email.RegionInShot,
            EmailInfo = email.Info,
            EmailMs = email.OcrMs,
            OcrMs = ocrMs,
            TotalMs = sw.Elapsed.TotalMilliseconds,
        };
    }
}
