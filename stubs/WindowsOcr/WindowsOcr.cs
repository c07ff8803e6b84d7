// Stand-in for Windows' own OCR (WinRT Windows.Media.Ocr with Windows.Graphics.Imaging and
// Windows.Foundation.Rect): only the members ObbeVia.Anmeldung calls. The "user profile language"
// is German: the text is read by Debian's tesseract (tesseract-ocr-deu) through the Tesseract
// stand-in beside it. Without the German data no engine can be created, as on Windows without
// an OCR language pack.
using Tesseract;

namespace Windows.Foundation
{
    public readonly struct Rect
    {
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
    }
}

namespace Windows.Graphics.Imaging
{
    public sealed class SoftwareBitmap : IDisposable
    {
        internal byte[] Encoded { get; init; } = null!;
        public void Dispose() { }
    }

    public sealed class BitmapDecoder
    {
        private byte[] _encoded = null!;

        public static async Task<BitmapDecoder> CreateAsync(Stream stream)
        {
            using var copy = new MemoryStream();
            await stream.CopyToAsync(copy);
            return new BitmapDecoder { _encoded = copy.ToArray() };
        }

        public Task<SoftwareBitmap> GetSoftwareBitmapAsync() => Task.FromResult(new SoftwareBitmap { Encoded = _encoded });
    }
}

namespace Windows.Media.Ocr
{
    using Windows.Graphics.Imaging;

    public sealed class OcrEngine
    {
        private const string SystemTessData = "/usr/share/tesseract-ocr/5/tessdata";

        public static OcrEngine? TryCreateFromUserProfileLanguages() =>
            File.Exists(Path.Combine(SystemTessData, "deu.traineddata")) ? new OcrEngine() : null;

        public Task<OcrResult> RecognizeAsync(SoftwareBitmap bitmap) => Task.Run(() =>
        {
            using var engine = new TesseractEngine(SystemTessData, "deu", EngineMode.Default);
            using var pix = Pix.LoadFromMemory(bitmap.Encoded);
            using var page = engine.Process(pix);
            var lines = page.Words.GroupBy(w => w.Line).Select(l => new OcrLine
            {
                Words = l.Select(w => new OcrWord
                {
                    Text = w.Text,
                    BoundingRect = new Windows.Foundation.Rect(w.Box.X1, w.Box.Y1, w.Box.Width, w.Box.Height),
                }).ToList(),
            }).ToList();
            return new OcrResult { Lines = lines };
        });
    }

    public sealed class OcrResult
    {
        public IReadOnlyList<OcrLine> Lines { get; init; } = null!;
    }

    public sealed class OcrLine
    {
        public IReadOnlyList<OcrWord> Words { get; init; } = null!;
    }

    public sealed class OcrWord
    {
        public string Text { get; init; } = null!;
        public Windows.Foundation.Rect BoundingRect { get; init; }
    }
}
