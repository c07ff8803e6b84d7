using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using ObbeVia.Anmeldung.QuadeNo.Ocr;

namespace ObbeVia.Anmeldung.QuadeNo.Recognition;

/// <summary>
/// Reads the email address off a registration form screenshot.
/// </summary>
public static class EmailRecognizer
{
    private const string DisabledInfo = "(E-Mail-Erkennung ist in der Konfiguration abgeschaltet)";

    /// <summary>Outcome of <see cref="DetectAsync"/> for a single screenshot.</summary>
    public sealed class EmailOutcome
    {
        public string? Email { get; init; }
        public Rectangle? RegionInShot { get; init; }

        /// <summary>What was found; always human-readable.</summary>
        public string Info { get; init; } = null!;

        public double OcrMs { get; init; }

        public static EmailOutcome None(string info) => new() { Info = info };
    }

    // ----------------------------------------------------------------
    //  Detection
    // ----------------------------------------------------------------

    /// <summary>
    /// Builds the email address from already located words. When the label and the
    /// address share one located word, that word is used directly; otherwise the value
    /// to the right of the "E-Mail:" label is cropped out of the screenshot and read
    /// once more.
    /// </summary>
    public static async Task<EmailOutcome> DetectAsync(
        Bitmap image, IReadOnlyList<OcrWord> locateWords, Rectangle? caseNumberRegion,
        IOcrTextProvider reader)
    {
        // The config switch is checked before any argument, so a disabled feature reports the same
        // info even for null input.
        if (!AppConfig.EmailRecognition)
            return EmailOutcome.None(DisabledInfo);
        if (image is null || locateWords is null || locateWords.Count == 0)
            return EmailOutcome.None("(keine Wörter zum Suchen der E-Mail-Beschriftung)");

        // Only "E-Mail:" labels above the case number count; the lowest one is tried first.
        var labels = locateWords
            .Where(w => IsEmailLabel(w.Text))
            .Where(w => IsAboveCaseNumber(w, caseNumberRegion))
            .OrderByDescending(w => w.Rect.Top)
            .ToList();
        if (labels.Count == 0)
            return EmailOutcome.None("(keine Beschriftung „E-Mail:“ oberhalb der Fallnummer gefunden)");

        // Summed across every label tried, so the reported time includes rereads of labels that
        // yielded no address.
        double ocrMs = 0;
        foreach (var label in labels)
        {
            // The label and its address already sit in one locate word — common when
            // the whole row has the inverted highlight background.
            var fromLabel = ExtractEmail(label.Text);
            if (fromLabel is not null)
            {
                return new EmailOutcome
                {
                    Email         = fromLabel,
                    RegionInShot  = label.Rect,
                    Info          = $"gelesen: „{label.Text}“ (Beschriftung und Adresse in einem Wort)",
                    OcrMs         = ocrMs,
                };
            }

            // A label whose row holds no value words, or whose crop is under 4 px in either
            // direction, is skipped and the next higher label is tried.
            var value = CollectValueTokens(locateWords, label);
            if (value.Count == 0)
                continue;

            var crop = BuildCrop(label, value, image.Size);
            if (crop.Width < 4 || crop.Height < 4)
                continue;

            var locateText = Join(value);
            var fromLocate = ExtractEmail(locateText);

            // Preciser second pass on the cropped value — the locate pass is
            // only a fallback.
            string rereadText;
            string? rereadEmail;
            using (var strip = image.Clone(crop, image.PixelFormat))
            {
                var sw = Stopwatch.StartNew();
                // Passes 0f as the scale factor for the crop; the whole-screenshot locate pass
                // uses 1f.
                var words = await reader.RecognizeWordsAsync(strip, 0f);
                ocrMs += sw.Elapsed.TotalMilliseconds;
                rereadText = Join(words);
                rereadEmail = ExtractEmail(rereadText);
            }

            // The reread wins over the locate text; the locate result is only used when the reread
            // finds no address.
            var email = rereadEmail ?? fromLocate;
            if (email is not null)
            {
                var info = new StringBuilder();
                info.Append($"gelesen: „{rereadText}“");
                // Addresses differing only in case are not reported as a mismatch.
                if (rereadEmail is not null && fromLocate is not null &&
                    !string.Equals(rereadEmail, fromLocate, StringComparison.OrdinalIgnoreCase))
                    info.Append($"; Abweichung zum Lokalisierungs-Pass („{fromLocate}“) – übernommen wurde „{rereadEmail}“");
                else if (rereadEmail is null)
                    info.Append($"; aus dem Lokalisierungs-Pass übernommen („{fromLocate}“)");

                return new EmailOutcome
                {
                    Email        = email,
                    RegionInShot = crop,
                    Info         = info.ToString(),
                    OcrMs        = ocrMs,
                };
            }
        }

        // Reached when labels exist but none yields an address; the OCR time spent is still
        // reported.
        return new EmailOutcome { Info = "(Beschriftung „E-Mail:“ gefunden, aber keine Adresse dahinter)", OcrMs = ocrMs };
    }

    /// <summary>Variant that first runs its own Windows-OCR locate pass over the whole
    /// screenshot and then reads the value with Tesseract. Needs the Windows OCR engine.</summary>
    public static async Task<EmailOutcome> DetectWithOwnLocateAsync(Bitmap image, Rectangle? caseNumberRegion)
    {
        if (!AppConfig.EmailRecognition)
            return EmailOutcome.None(DisabledInfo);
        if (!WindowsOcrProvider.IsAvailable)
        {
            LogMissingWindowsOcr();
            return EmailOutcome.None("(E-Mail-Erkennung benötigt die Windows-Texterkennung)");
        }

        var locate = new WindowsOcrProvider();
        var sw = Stopwatch.StartNew();
        // Timed separately and added to the read time, so OcrMs on the result covers both passes.
        var words = await locate.RecognizeWordsAsync(image, 1f);
        var locateMs = sw.Elapsed.TotalMilliseconds;

        var result = await DetectAsync(image, words, caseNumberRegion, new TesseractOcrProvider());
        return new EmailOutcome
        {
            Email = result.Email,
            RegionInShot = result.RegionInShot,
            Info = result.Info,
            OcrMs = result.OcrMs + locateMs,
        };
    }

    /// <summary>
    /// Static and unsynchronized, so concurrent first calls may each log the warning.
    /// </summary>
    private static bool _loggedMissingWindowsOcr;

    private static void LogMissingWindowsOcr()
    {
        if (_loggedMissingWindowsOcr) return;
        _loggedMissingWindowsOcr = true;
        LogService.Log(MMLogLevel.Warning,
            "Die E-Mail-Adresse kann beim Standard-Erkennungsverfahren nicht mitgelesen werden, weil auf diesem "
            + "System keine Windows-Texterkennung verfügbar ist (kein OCR-Sprachpaket).");
    }

    // ----------------------------------------------------------------
    //  Label handling
    // ----------------------------------------------------------------

    private static bool IsEmailLabel(string? text)
    {
        var letters = LettersOnlyUpper(text);
        // Any text containing KIM is rejected first, so a combined label like "E-Mail/KIM" is
        // never taken as the address label.
        if (letters.Length < 4 || letters.IndexOf("KIM", StringComparison.Ordinal) >= 0)
            return false;
        // Matches "E-Mail", "Email" and a bare "Mail" once hyphen and colon are stripped.
        return letters.StartsWith("EMAI", StringComparison.Ordinal) ||
               letters.StartsWith("MAIL", StringComparison.Ordinal);
    }

    private static bool IsAboveCaseNumber(OcrWord label, Rectangle? caseNumberRegion)
    {
        // With no case number region every label qualifies.
        if (caseNumberRegion is not { } c)
            return true;
        // Allows half a label height of overlap; e.g. a label 20 px high with bottom 110 still
        // counts when the case number top is 100.
        return label.Rect.Bottom <= c.Top + label.Rect.Height / 2;
    }

    /// <summary>The words to the right of an "E-Mail:" label on the same line.</summary>
    private static List<OcrWord> CollectValueTokens(
        IReadOnlyList<OcrWord> words, OcrWord label)
    {
        double labelCenterY = label.Rect.Top + label.Rect.Height / 2.0;
        // Gap limit is three label heights but never under 20 px; e.g. a 10 px label allows 30 px
        // gaps.
        int maxGap = Math.Max(label.Rect.Height * 3, 20);

        int right = label.Rect.Right;
        var value = new List<OcrWord>();

        foreach (var w in words.Where(w => w.Rect.Left >= label.Rect.Right).OrderBy(w => w.Rect.Left))
        {
            double centerY = w.Rect.Top + w.Rect.Height / 2.0;
            // Vertical tolerance is 70% of the taller of label and word, so words of mixed heights
            // on one line still match.
            double band = Math.Max(label.Rect.Height, w.Rect.Height) * 0.7;
            if (Math.Abs(centerY - labelCenterY) > band)
                continue;

            // Words are sorted by Left, so the first gap over the limit ends the value; later
            // words are farther still.
            if (w.Rect.Left - right > maxGap)
                break;

            // A following label such as "KIM:" ends the address.
            if (value.Count > 0 && LooksLikeLabel(w.Text))
                break;

            value.Add(w);
            right = w.Rect.Right;
        }

        return value;
    }

    private static bool LooksLikeLabel(string? text) =>
        !string.IsNullOrEmpty(text) && text.TrimEnd().EndsWith(":", StringComparison.Ordinal);

    /// <summary>
    /// The crop rectangle in screenshot coordinates: starts at the right edge of the
    /// label and wraps the value with a margin, clamped to the image.
    /// </summary>
    private static Rectangle BuildCrop(OcrWord label, List<OcrWord> value, Size imageSize)
    {
        int margin = Math.Max(4, label.Rect.Height / 2);
        // The crop starts at the label's right edge so the label text is not reread along with the
        // address.
        int left = Math.Max(0, label.Rect.Right);
        int top = Math.Max(0, Math.Min(label.Rect.Top, value.Min(w => w.Rect.Top)) - margin);
        int right = Math.Min(imageSize.Width, value.Max(w => w.Rect.Right) + margin);
        int bottom = Math.Min(imageSize.Height, Math.Max(label.Rect.Bottom, value.Max(w => w.Rect.Bottom)) + margin);
        return Rectangle.FromLTRB(left, top, right, bottom);
    }

    private static string Join(IReadOnlyList<OcrWord> words) =>
        string.Concat(words.OrderBy(w => w.Rect.Left).Select(w => (w.Text ?? string.Empty).Trim()));

    // ----------------------------------------------------------------
    //  Address extraction
    // ----------------------------------------------------------------

    private static readonly Regex EmailPattern = new(
        @"[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}", RegexOptions.Compiled);

    private static string? ExtractEmail(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;

        // Spaces are removed before matching so split pieces such as "name @ host.de" join into
        // one address.
        var m = EmailPattern.Match(text.Replace(" ", string.Empty));
        return m.Success ? m.Value : null;
    }

    /// <summary>Upper-cased letters only, folding the German umlauts and ß.</summary>
    private static string LettersOnlyUpper(string? text)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;

        var sb = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            // Upper-casing first means lower-case umlauts also hit the folding cases below.
            var u = char.ToUpperInvariant(c);
            switch (u)
            {
                case 'Ä': sb.Append('A'); break;
                case 'Ö': sb.Append('O'); break;
                case 'Ü': sb.Append('U'); break;
                // ß widens the string by one letter, e.g. "Straße" becomes "STRASSE".
                case 'ß': sb.Append("SS"); break;
                default:
                    if (char.IsLetter(u))
                        sb.Append(u);
                    break;
            }
        }
        return sb.ToString();
    }
}
