using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ObbeVia.Anmeldung.QuadeNo.Ocr;

/// <summary>A recognised word and its box in the image that was read.</summary>
public sealed record OcrWord(string Text, Rectangle Rect);

/// <summary>The words of one text line, left to right.</summary>
public sealed class OcrTextLine
{
    public OcrTextLine(IReadOnlyList<OcrWord> words) => Words = words;

    public IReadOnlyList<OcrWord> Words { get; }

    public string Text => string.Join(" ", Words.Select(w => w.Text));

    public Rectangle Bounds => Rectangle.FromLTRB(Words.Min(w => w.Rect.Left), Words.Min(w => w.Rect.Top),
        Words.Max(w => w.Rect.Right), Words.Max(w => w.Rect.Bottom));
}

public static class OcrTextGrouping
{
    /// <summary>
    /// Lines top to bottom: a word joins the line above when the vertical centres differ by at
    /// most 0.7 of the taller height, the rule the recognizers use for rows.
    /// </summary>
    public static List<OcrTextLine> GroupIntoLines(IReadOnlyList<OcrWord> words)
    {
        var lines = new List<List<OcrWord>>();
        foreach (OcrWord word in words.OrderBy(w => w.Rect.Top + w.Rect.Height / 2d))
        {
            List<OcrWord>? last = lines.LastOrDefault();
            if (last == null || Math.Abs(Center(last[0]) - Center(word)) > Math.Max(last[0].Rect.Height, word.Rect.Height) * 0.7)
                lines.Add(last = new List<OcrWord>());
            last.Add(word);
        }
        return lines.Select(l => new OcrTextLine(l.OrderBy(w => w.Rect.Left).ToList())).ToList();
    }

    private static double Center(OcrWord word) => word.Rect.Top + word.Rect.Height / 2d;
}

/// <summary>Enlarging images for the engines and mapping their boxes back.</summary>
internal static class OcrScaling
{
    /// <summary>Scale 0 means the engine's own choice: twice the size.</summary>
    public static float Resolve(float scale) => scale > 0 ? scale : 2f;

    public static byte[] ToPng(Bitmap image, float factor)
    {
        using var scaled = new Bitmap(Math.Max(1, (int)(image.Width * factor)), Math.Max(1, (int)(image.Height * factor)));
        using (var graphics = Graphics.FromImage(scaled))
        {
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.DrawImage(image, 0, 0, scaled.Width, scaled.Height);
        }
        using var stream = new MemoryStream();
        scaled.Save(stream, ImageFormat.Png);
        return stream.ToArray();
    }

    public static Rectangle Unscale(double x, double y, double width, double height, float factor) =>
        Rectangle.FromLTRB((int)(x / factor), (int)(y / factor),
            (int)Math.Ceiling((x + width) / factor), (int)Math.Ceiling((y + height) / factor));
}
