using System.Drawing;
using Windows.Graphics.Imaging;
using Windows.Media.Ocr;

namespace ObbeVia.Anmeldung.QuadeNo.Ocr;

/// <summary>
/// Reads words with Windows' own OCR in the language of the user profile. Not available on a
/// system without an OCR language pack.
/// </summary>
public sealed class WindowsOcrProvider : IOcrTextProvider
{
    private static readonly Lazy<OcrEngine?> Engine = new(OcrEngine.TryCreateFromUserProfileLanguages);

    public static bool IsAvailable => Engine.Value != null;

    public static Task PreloadAsync() => Task.Run(() => Engine.Value);

    public string EngineName => "Windows-OCR";

    public async Task<IReadOnlyList<OcrWord>> RecognizeWordsAsync(Bitmap image, float scale)
    {
        float factor = OcrScaling.Resolve(scale);
        using var stream = new MemoryStream(OcrScaling.ToPng(image, factor));
        BitmapDecoder decoder = await BitmapDecoder.CreateAsync(stream);
        using SoftwareBitmap bitmap = await decoder.GetSoftwareBitmapAsync();
        OcrResult result = await Engine.Value!.RecognizeAsync(bitmap);
        return result.Lines.SelectMany(line => line.Words)
            .Select(w => new OcrWord(w.Text, OcrScaling.Unscale(w.BoundingRect.X, w.BoundingRect.Y, w.BoundingRect.Width, w.BoundingRect.Height, factor)))
            .ToList();
    }
}
