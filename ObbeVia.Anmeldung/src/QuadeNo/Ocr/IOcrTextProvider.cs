using System.Drawing;

namespace ObbeVia.Anmeldung.QuadeNo.Ocr;

/// <summary>
/// An OCR engine that returns the words of an image with their boxes in image coordinates.
/// </summary>
public interface IOcrTextProvider
{
    string EngineName { get; }

    /// <summary>
    /// <paramref name="scale"/> enlarges the image before reading; 0 lets the engine choose.
    /// </summary>
    Task<IReadOnlyList<OcrWord>> RecognizeWordsAsync(Bitmap image, float scale);
}
