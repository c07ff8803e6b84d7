using System.Drawing;
using Tesseract;

namespace ObbeVia.Anmeldung.QuadeNo.Ocr;

/// <summary>
/// Reads words with Tesseract's LSTM engine (<see cref="TesseractHelper.CreateGeneralEngine"/>).
/// </summary>
public sealed class TesseractOcrProvider : IOcrTextProvider
{
    public string EngineName => "Tesseract";

    /// <summary>Extracts the language data and loads the engine once before the first scan.</summary>
    public static void Preload()
    {
        // Creating and disposing one engine pays the setup cost up front.
        using (TesseractHelper.CreateGeneralEngine()) { }
    }

    public Task<IReadOnlyList<OcrWord>> RecognizeWordsAsync(Bitmap image, float scale = 0f) => Task.Run<IReadOnlyList<OcrWord>>(() =>
    {
        // Every call creates and disposes its own engine, so concurrent calls never share one.
        float factor = OcrScaling.Resolve(scale);
        using TesseractEngine engine = TesseractHelper.CreateGeneralEngine();
        using Pix pix = Pix.LoadFromMemory(OcrScaling.ToPng(image, factor));
        using Page page = engine.Process(pix);
        using ResultIterator iterator = page.GetIterator();

        var words = new List<OcrWord>();
        iterator.Begin();
        do
        {
            // Words that are empty after trimming, or that have no bounding box, are dropped.
            string? text = iterator.GetText(PageIteratorLevel.Word)?.Trim();
            if (!string.IsNullOrEmpty(text) && iterator.TryGetBoundingBox(PageIteratorLevel.Word, out Tesseract.Rect box))
                words.Add(new OcrWord(text!, OcrScaling.Unscale(box.X1, box.Y1, box.Width, box.Height, factor)));
        }
        while (iterator.Next(PageIteratorLevel.Word));
        return words;
    });
}
