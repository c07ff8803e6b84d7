using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ObbeVia.Anmeldung.QuadeNo.Ocr;

/// <summary>
/// Photometric inversion of dark-colored highlight background blocks so OCR sees
/// black-on-white text: detect dark colored background blocks, invert each block with its
/// own min/max contrast stretch and return a new 32 bpp ARGB image. Pixels outside the
/// blocks keep their colors. Images too small for a block or without dark highlight blocks
/// yield <c>null</c>.
/// </summary>
public static class HighlightInverter
{
    // Dark-block criterion: a pixel is a highlight pixel when its chroma max(R,G,B) - min(R,G,B) >= 50 AND its luminance (BT.601) <= 150.
    private const int MinChroma = 50;
    private const int MaxLuminance = 150;

    // A highlight pixel at most 8 px after the run's last one extends the run; a larger gap starts a new run.
    private const int MaxTextGap = 8;

    // A row run of highlight pixels counts only when it spans at least 20 px.
    private const int MinRunLength = 20;

    // Size criteria for a final block: width >= 24 px and height >= 8 px and highlight pixels >= 35% of bounding-box area.
    private const int MinBlockWidth = 24;
    private const int MinBlockHeight = 8;
    private const double MinFillRatio = 0.35;

    // More blocks than this abort the search with no result.
    private const int MaxBlocks = 200;

    /// <summary>
    /// Inverts dark highlight blocks into black-on-white. Returns <c>null</c> for images
    /// smaller than a qualifying block and for screenshots without qualifying dark highlight
    /// blocks. The returned bitmap is always 32 bpp ARGB.
    /// </summary>
    public static Bitmap? TryInvertHighlights(Bitmap source)
    {
        if (source is null)
            return null;

        int w = source.Width;
        int h = source.Height;
        // A smaller image could never pass the final block size check, so the scan is skipped.
        if (w < MinBlockWidth || h < MinBlockHeight)
            return null; // too small to hold a qualifying block

        int[] pixels = ReadPixels(source, w, h);
        var blocks = FindHighlightBlocks(pixels, w, h);
        if (blocks.Count == 0)
            return null;

        // Blocks are inverted in place on one pixel array, so an overlap with an earlier block is
        // inverted again.
        foreach (var block in blocks)
            InvertBlock(pixels, w, block);
        return WritePixels(pixels, w, h);
    }

    // Reads the source as packed 0xAARRGGBB ints.
    private static int[] ReadPixels(Bitmap source, int w, int h)
    {
        var rect = new Rectangle(0, 0, w, h);
        var pixels = new int[w * h];
        // Cloning to 32 bpp ARGB makes the Marshal.Copy layout fixed at one int per pixel
        // regardless of source format.
        using var clone = source.Clone(rect, PixelFormat.Format32bppArgb);
        var data = clone.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        try
        {
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
        }
        finally
        {
            clone.UnlockBits(data);
        }
        return pixels;
    }

    private static Bitmap WritePixels(int[] pixels, int w, int h)
    {
        var rect = new Rectangle(0, 0, w, h);
        var result = new Bitmap(w, h, PixelFormat.Format32bppArgb);
        var data = result.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        try
        {
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
        }
        finally
        {
            result.UnlockBits(data);
        }
        return result;
    }

    // BT.601 luminance: Y = (299*R + 587*G + 114*B) / 1000, integer math.
    private static int Luminance(int argb)
    {
        int r = (argb >> 16) & 0xFF;
        int g = (argb >> 8) & 0xFF;
        int b = argb & 0xFF;
        // Integer math keeps the result in 0..255; e.g. pure red gives 299*255/1000 = 76.
        return (299 * r + 587 * g + 114 * b) / 1000;
    }

    // Colored (chroma >= 50) and dark (luminance <= 150).
    private static bool IsHighlight(int argb)
    {
        int r = (argb >> 16) & 0xFF;
        int g = (argb >> 8) & 0xFF;
        int b = argb & 0xFF;
        int max = Math.Max(r, Math.Max(g, b));
        int min = Math.Min(r, Math.Min(g, b));
        // Gray and near-gray pixels never count, so dark text on white is not treated as a
        // highlight.
        if (max - min < MinChroma)
            return false;
        return Luminance(argb) <= MaxLuminance;
    }

    /// <summary>Yields the horizontal runs (start inclusive, end exclusive, solid count) of
    /// dark highlight background pixels in one row.</summary>
    private static IEnumerable<(int Start, int End, int Solid)> RowRuns(int[] pixels, int rowStart, int w)
    {
        int start = -1, end = -1, solid = 0;
        for (int x = 0; x < w; x++)
        {
            if (IsHighlight(pixels[rowStart + x]))
            {
                if (start < 0)
                {
                    start = x; end = x + 1; solid = 1;
                }
                else if (x - end <= MaxTextGap)
                {
                    end = x + 1;
                    solid++;
                }
                else
                {
                    // Solid counts only highlight pixels, so bridged text gaps do not raise the
                    // block's fill.
                    if (end - start >= MinRunLength)
                        yield return (start, end, solid);
                    start = x; end = x + 1; solid = 1;
                }
            }
        }
        if (start >= 0 && end - start >= MinRunLength)
            yield return (start, end, solid);
    }

    /// <summary>Groups the per-row runs into blocks. Rows are scanned top to bottom; a
    /// run joins every still-open block its range overlaps — more than one overlap means the
    /// blocks are one shape and get merged. A block receiving no run in a row is closed.
    /// Blocks failing the size criteria (width/height/fill) are dropped.</summary>
    private static List<Rectangle> FindHighlightBlocks(int[] pixels, int w, int h)
    {
        var open = new List<Block>();
        var closed = new List<Block>();

        for (int y = 0; y < h; y++)
        {
            int rowStart = y * w;
            var touched = new HashSet<Block>();
            foreach (var (start, end, solid) in RowRuns(pixels, rowStart, w))
            {
                Block? joined = null;
                // Iterates backwards so RemoveAt on merged blocks does not shift unvisited
                // indices.
                for (int i = open.Count - 1; i >= 0; i--)
                {
                    var b = open[i];
                    if (b.Right <= start || b.Left >= end)
                        continue;
                    if (joined is null)
                    {
                        joined = b;
                    }
                    else
                    {
                        joined.Absorb(b);
                        // The absorbed block must leave touched too, or it would stay referenced
                        // after leaving the open list.
                        touched.Remove(b);
                        open.RemoveAt(i);
                    }
                }
                if (joined is null)
                {
                    // Hitting the cap aborts the whole image rather than returning a partial set
                    // of blocks.
                    if (open.Count + closed.Count >= MaxBlocks)
                        return new List<Rectangle>(); // too many blocks, no result
                    joined = new Block(start, end, y);
                    open.Add(joined);
                }
                joined.AddRun(start, end, y, solid);
                touched.Add(joined);
            }

            // A row without a run for the block closes it.
            for (int i = open.Count - 1; i >= 0; i--)
            {
                if (!touched.Contains(open[i]))
                {
                    closed.Add(open[i]);
                    open.RemoveAt(i);
                }
            }
        }
        closed.AddRange(open);

        var result = new List<Rectangle>();
        foreach (var b in closed)
        {
            var rect = b.Bounds;
            if (rect.Width < MinBlockWidth || rect.Height < MinBlockHeight)
                continue; // size criteria: width >= 24 px, height >= 8 px
            // Long arithmetic avoids overflow on large bounding boxes; e.g. a 100x20 block needs
            // at least 700 highlight pixels.
            if (b.Pixels < (long)rect.Width * rect.Height * MinFillRatio)
                continue; // bounding-box fill >= 35%
            result.Add(rect);
        }
        return result;
    }

    /// <summary>Inverts one block with its own min/max contrast stretch: v = 255 - Y,
    /// stretched over the block's min/max; a contrast difference under 30 is left plain
    /// (no stretch). The block's pixels become opaque gray.</summary>
    private static void InvertBlock(int[] pixels, int w, Rectangle block)
    {
        int min = 255, max = 0;
        for (int y = block.Top; y < block.Bottom; y++)
        {
            int rowStart = y * w;
            for (int x = block.Left; x < block.Right; x++)
            {
                int v = 255 - Luminance(pixels[rowStart + x]);
                if (v < min) min = v;
                if (v > max) max = v;
            }
        }
        // Two passes are needed because the stretch uses the block's min and max.
        int range = max - min;
        for (int y = block.Top; y < block.Bottom; y++)
        {
            int rowStart = y * w;
            for (int x = block.Left; x < block.Right; x++)
            {
                int v = 255 - Luminance(pixels[rowStart + x]);
                // Below a 30 range the stretch would amplify noise; e.g. min 100, max 120 stays
                // unscaled, while min 100, max 200 maps 150 to 127.
                if (range >= 30)
                    v = (v - min) * 255 / range;
                // Alpha forced to opaque; the gray value v sits in all three channels.
                pixels[rowStart + x] = unchecked((int)0xFF000000) | (v << 16) | (v << 8) | v;
            }
        }
    }

    private sealed class Block
    {
        public int Left, Right, Top, Bottom;
        public int Pixels;

        public Block(int left, int right, int y)
        {
            Left = left; Right = right; Top = y; Bottom = y + 1;
        }

        public Rectangle Bounds => Rectangle.FromLTRB(Left, Top, Right, Bottom);

        public void AddRun(int left, int right, int y, int solid)
        {
            if (left < Left) Left = left;
            if (right > Right) Right = right;
            if (y < Top) Top = y;
            if (y + 1 > Bottom) Bottom = y + 1;
            Pixels += solid;
        }

        /// <summary>
        /// Pixel counts add because absorbed blocks hold disjoint runs.
        /// </summary>
        public void Absorb(Block other)
        {
            if (other.Left < Left) Left = other.Left;
            if (other.Right > Right) Right = other.Right;
            if (other.Top < Top) Top = other.Top;
            if (other.Bottom > Bottom) Bottom = other.Bottom;
            Pixels += other.Pixels;
        }
    }
}
