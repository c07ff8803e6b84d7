/*
 * Reads a case number from a screenshot by finding a row where a dd.mm.yyyy date follows the
 * number, cropping around that date, and re-reading only that strip with the primary engine,
 * optionally compared against a second engine. RecognizeAsync runs up to three rounds: the
 * original image with the locate reader, then a highlight-inverted copy, then location with the
 * primary reader when that is a different instance. The first round yielding an Id wins, and its
 * image and words also feed email detection. LocateAndReadAsync falls back to searching the
 * location words directly when the strip read finds nothing. Results are normalized to seven
 * digits, and timings are summed per phase.
 */
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using ObbeVia.Anmeldung.QuadeNo.Ocr;

namespace ObbeVia.Anmeldung.QuadeNo.Recognition;

/// <summary>
/// Liest die Fallnummer, indem zunächst der Anker „Fallnummer (tt.mm.jjjj)"
/// im Screenshot lokalisiert wird und anschließend NUR dieser Ausschnitt erneut
/// gelesen wird.
/// </summary>
public sealed class AnchorPatternRecognizer : IFallnummerRecognizer
{
    /// <summary>
    /// Primary reader: reads every cropped strip, gives the base engine name, and does the location
    /// in round three.
    /// </summary>
    private readonly IOcrTextProvider _ocr;
    /// <summary>
    /// Defaults to _ocr; reference equality with _ocr decides whether round three runs and whether
    /// EngineName lists a separate location engine.
    /// </summary>
    private readonly IOcrTextProvider _locate;
    /// <summary>
    /// Optional second reader; when set, each strip is read twice and ChooseCrossChecked compares
    /// both hits.
    /// </summary>
    private readonly IOcrTextProvider? _verify;
    /// <summary>
    /// True requires an anchor word in the date's row; false instead requires the date to be
    /// parenthesized.
    /// </summary>
    private readonly bool _requireRowAnchor;

    public AnchorPatternRecognizer(IOcrTextProvider ocr, bool useAnchor,
        IOcrTextProvider? locateReader = null, IOcrTextProvider? verifyProvider = null)
    {
        _ocr = ocr ?? throw new ArgumentNullException(nameof(ocr));
        _requireRowAnchor = useAnchor;
        _locate = locateReader ?? ocr;
        _verify = verifyProvider;
    }

    public string MethodName => _requireRowAnchor
        ? (_verify is null ? "Anker + Muster" : "Anker + Muster, Gegenprüfung")
        : (_verify is null ? "Nur Muster" : "Nur Muster, Gegenprüfung");

    public string EngineName
    {
        get
        {
            // Extra engines are appended only when they are separate instances, giving e.g. "A
            // (Lokalisierung: B, Gegenprüfung: C)", or just "A" when nothing is added.
            var parts = new List<string>();
            if (!ReferenceEquals(_locate, _ocr))
                parts.Add("Lokalisierung: " + _locate.EngineName);
            if (_verify is not null)
                parts.Add("Gegenprüfung: " + _verify.EngineName);

            return parts.Count != 0
                ? _ocr.EngineName + "  (" + string.Join(", ", parts) + ")"
                : _ocr.EngineName;
        }
    }

    public async Task<RecognitionResult> RecognizeAsync(Bitmap screenshot, float scaleFactor)
    {
        var sw = Stopwatch.StartNew();
        var stepSw = new Stopwatch();
        double locateMs = 0;
        // Set only when the winning round used the inverted copy, in round two or three.
        bool highlightsInverted = false;
        // Owned by this method and disposed in finally, so only rectangles and strings derived
        // from it may leave the method.
        Bitmap? normalized = null;

        try
        {
            // 1. Im Original-Screenshot lokalisieren und lesen
            stepSw.Restart();
            var locateWords = await _locate.RecognizeWordsAsync(screenshot, 1f);
            locateMs += stepSw.Elapsed.TotalMilliseconds;
            var outcome = await LocateAndReadAsync(screenshot, locateWords);
            // Tracks the image and words of the winning round so email detection works in the same
            // coordinate space as outcome.Region.
            Bitmap emailSource = screenshot;
            IReadOnlyList<OcrWord> emailWords = locateWords;

            // 2. Markierungen neutralisieren und erneut versuchen
            if (outcome.Id is null)
            {
                // Attempted only when the original gave no Id; if this yields null, round two is
                // skipped and round three has only the original as a candidate.
                normalized = HighlightInverter.TryInvertHighlights(screenshot);
                if (normalized is not null)
                {
                    stepSw.Restart();
                    var words = await _locate.RecognizeWordsAsync(normalized, 1f);
                    locateMs += stepSw.Elapsed.TotalMilliseconds;
                    var retry = await LocateAndReadAsync(normalized, words);
                    if (retry.Id is not null)
                    {
                        outcome = retry;
                        highlightsInverted = true;
                        emailSource = normalized;
                        emailWords = words;
                    }
                }
            }

            // 3. Lokalisierung mit der Lese-Engine wiederholen
            if (outcome.Id is null && !ReferenceEquals(_locate, _ocr))
            {
                // Original first, then the inverted copy; the loop stops at the first candidate
                // that yields an Id.
                var candidates = normalized is null ? new[] { screenshot } : new[] { screenshot, normalized };
                foreach (var candidate in candidates)
                {
                    stepSw.Restart();
                    var words = await _ocr.RecognizeWordsAsync(candidate, 0f);
                    locateMs += stepSw.Elapsed.TotalMilliseconds;
                    var retry = await LocateAndReadAsync(candidate, words);
                    if (retry.Id is not null)
                    {
                        outcome = retry;
                        highlightsInverted = !ReferenceEquals(candidate, screenshot);
                        emailSource = candidate;
                        emailWords = words;
                        break;
                    }
                }
            }

            // Runs even when no Id was found, in which case outcome.Region is null.
            var email = await EmailRecognizer.DetectAsync(emailSource, emailWords, outcome.Region, _ocr);
            // Stopped after email detection, so TotalMs includes it.
            sw.Stop();

            // Only a mismatch is logged; unconfirmed results are just reported in the result.
            if (outcome.CrossCheck == CrossCheckState.Mismatch)
                LogService.Log(MMLogLevel.Warning, "Fallnummer-Gegenprüfung: " + outcome.CrossCheckInfo, null);

            // OcrMs adds location time from every round but read and verify time only from the
            // returned outcome, so reads from failed rounds are not counted.
            return new RecognitionResult
            {
                Id = outcome.Id,
                RegionInShot = outcome.Region,
                RawText = outcome.RawText,
                Email = email.Email,
                EmailRegionInShot = email.RegionInShot,
                EmailInfo = email.Info,
                EmailMs = email.OcrMs,
                MethodName = MethodName,
                EngineName = EngineName,
                LocateMs = locateMs,
                ReadMs = outcome.ReadMs,
                VerifyMs = outcome.VerifyMs,
                OcrMs = locateMs + outcome.ReadMs + outcome.VerifyMs,
                TotalMs = sw.Elapsed.TotalMilliseconds,
                CrossCheck = outcome.CrossCheck,
                CrossCheckInfo = outcome.CrossCheckInfo,
                HighlightsInverted = highlightsInverted,
            };
        }
        finally
        {
            normalized?.Dispose();
        }
    }

    /// <summary>
    /// Lokalisiert die Datumszeile, liest nur diesen Ausschnitt neu (optional mit Gegenprüfung)
    /// und fällt sonst auf das Ergebnis des Lokalisierungs-Passes zurück.
    /// </summary>
    private async Task<Outcome> LocateAndReadAsync(Bitmap screenshot, IReadOnlyList<OcrWord> locateWords)
    {
        double readMs = 0;
        double verifyMs = 0;

        var target = FindDateAnchoredRegion(locateWords, _requireRowAnchor, screenshot.Size);
        if (target is not null)
        {
            var crop = target.Value.Region;
            // Words read from the strip have strip-relative coordinates, which is why the hit is
            // offset by crop.Location below.
            using var strip = screenshot.Clone(crop, screenshot.PixelFormat);

            var readSw = Stopwatch.StartNew();
            var readWords = await _ocr.RecognizeWordsAsync(strip, 0f);
            readMs = readSw.Elapsed.TotalMilliseconds;
            var hit = FindNumberWithDate(readWords);

            (string digits, Rectangle rect)? verifyHit = null;
            if (_verify is not null)
            {
                var verifySw = Stopwatch.StartNew();
                var verifyWords = await _verify.RecognizeWordsAsync(strip, 0f);
                verifyMs = verifySw.Elapsed.TotalMilliseconds;
                verifyHit = FindNumberWithDate(verifyWords);
            }

            // Returns the raw, unnormalized digits; normalization happens when building the
            // Outcome.
            var chosen = ChooseCrossChecked(hit, verifyHit, _verify is not null, _ocr.EngineName, _verify?.EngineName,
                out var state, out var info);
            if (chosen is not null)
            {
                var rect = chosen.Value.rect;
                // Translates back to screenshot coordinates, e.g. a strip at (300,120) and a hit
                // at (5,3) give (305,123).
                rect.Offset(crop.Location);
                // The raw text comes from the strip words in left-to-right order; if blank, the
                // anchor row text found during location is used instead.
                var raw = string.Join(" ", readWords.OrderBy(w => w.Rect.Left).Select(w => w.Text));
                return new Outcome(NormalizeToSevenDigits(chosen.Value.digits), rect,
                    string.IsNullOrWhiteSpace(raw) ? target.Value.RawText : raw, readMs, verifyMs, state, info);
            }
        }

        // Reached when no region qualified or the strip read gave no hit; the location words are
        // already in screenshot coordinates, so no offset is needed.
        var single = LocateSinglePass(locateWords);
        if (single is not null)
        {
            return new Outcome(NormalizeToSevenDigits(single.Value.digits), single.Value.rect,
                target?.RawText ?? "", readMs, verifyMs,
                _verify is not null ? CrossCheckState.Unconfirmed : CrossCheckState.NotRun,
                _verify is not null ? "unbestätigt – Ergebnis stammt aus dem Lokalisierungs-Pass" : null);
        }

        // Used only when no region was found; otherwise the row text of the region is reported.
        var notFound = _requireRowAnchor ? "(keine Anker-Zeile mit Datum gefunden)" : "(kein Muster „Fallnummer (tt.mm.jjjj)“ gefunden)";
        return new Outcome(null, null, target?.RawText ?? notFound, readMs, verifyMs);
    }

    /// <summary>
    /// Id null means nothing was found; Region is always in the coordinates of the image passed to
    /// LocateAndReadAsync.
    /// </summary>
    private readonly record struct Outcome(
        string? Id, Rectangle? Region, string RawText, double ReadMs,
        double VerifyMs = 0, CrossCheckState CrossCheck = CrossCheckState.NotRun, string? CrossCheckInfo = null);

    /// <summary>
    /// Wählt zwischen Primär- und Gegenprüfungs-Treffer. Ohne Gegenprüfung gilt der
    /// Primärtreffer allein; bei Abweichung wird ein genau siebenstelliger Gegenprüfungs-Treffer
    /// bevorzugt, sonst der Primärtreffer.
    /// </summary>
    private static (string digits, Rectangle rect)? ChooseCrossChecked(
        (string digits, Rectangle rect)? primary, (string digits, Rectangle rect)? verify,
        bool verifyRan, string primaryEngine, string? verifyEngine,
        out CrossCheckState state, out string? info)
    {
        if (!verifyRan)
        {
            state = CrossCheckState.NotRun;
            info = null;
            return primary;
        }

        // Comparison uses normalized IDs, so "123456" and "0123456" count as a match and are
        // Confirmed.
        var primaryId = primary is not null ? NormalizeToSevenDigits(primary.Value.digits) : null;
        var verifyId = verify is not null ? NormalizeToSevenDigits(verify.Value.digits) : null;

        if (primaryId is not null && verifyId is not null)
        {
            if (primaryId == verifyId)
            {
                state = CrossCheckState.Confirmed;
                info = $"bestätigt – {primaryEngine} und {verifyEngine} lesen übereinstimmend {primaryId}";
                return primary;
            }

            state = CrossCheckState.Mismatch;
            // On a mismatch, raw lengths decide: primary "81234567" (normalized 1234567) against
            // verify "1234568" picks verify, since only verify read exactly seven digits.
            bool primarySevenDigits = primary!.Value.digits.Length == 7;
            bool verifySevenDigits = verify!.Value.digits.Length == 7;
            if (verifySevenDigits && !primarySevenDigits)
            {
                info = $"Abweichung – {primaryEngine}: {primaryId}, {verifyEngine}: {verifyId}; " +
                    $"übernommen wurde {verifyId} " +
                    $"({verifyEngine} hat genau 7 Ziffern gelesen)";
                return verify;
            }

            info = $"Abweichung – {primaryEngine}: {primaryId}, {verifyEngine}: {verifyId}; " +
                $"übernommen wurde {primaryId}";
            return primary;
        }

        if (primaryId is not null)
        {
            state = CrossCheckState.Unconfirmed;
            info = $"unbestätigt – {verifyEngine} hat keine Fallnummer gelesen";
            return primary;
        }

        if (verifyId is not null)
        {
            state = CrossCheckState.Unconfirmed;
            info = $"unbestätigt – nur {verifyEngine} hat eine Fallnummer gelesen";
            return verify;
        }

        // Both engines empty: the caller then falls back to LocateSinglePass.
        state = CrossCheckState.Unconfirmed;
        info = "keine der beiden Engines hat eine Fallnummer gelesen";
        return null;
    }

    /// <summary>
    /// Sucht die erste Zeile mit einem Datum, die (je nach Modus) einen Anker enthält oder
    /// deren Datum in Klammern steht, und gibt den Ausschnitt um Datum und davorstehende
    /// Fallnummer samt Zeilentext zurück.
    /// </summary>
    private (Rectangle Region, string RawText)? FindDateAnchoredRegion(
        IReadOnlyList<OcrWord> words, bool requireAnchor, Size imageSize)
    {
        // Date tokens are sorted top to bottom and then left to right, so the topmost qualifying
        // row wins.
        var tokens = words
            .Where(w => DateDigits.IsMatch(w.Text ?? string.Empty))
            .OrderBy(w => w.Rect.Top).ThenBy(w => w.Rect.Left)
            .ToList();

        foreach (var token in tokens)
        {
            // The row is gathered from all words, not only from date tokens, so the anchor text
            // and the number are included.
            var row = RowOf(words, token);
            var text = string.Join(" ", row.OrderBy(w => w.Rect.Left).Select(w => w.Text));

            if (requireAnchor)
            {
                if (!LooksLikeAnchor(text)) continue;
            }
            else
            {
                if (!IsParenthesizedDate(row, token)) continue;
            }

            // The region reaches 12 token heights to the left to cover the number in front of the
            // date. For a token at Left 400, Top 100, Width 80, Height 20: neighbourhood is
            // max(4,10)=10, giving left 160, top 90, right 490, bottom 130, clamped to the image.
            const int pad = 4;
            var band = token.Rect;
            var neighbourhood = Math.Max(pad, band.Height / 2);
            var target = Rectangle.FromLTRB(
                left: Math.Max(0, band.Left - band.Height * 12),
                top: Math.Max(0, band.Top - neighbourhood),
                right: Math.Min(imageSize.Width, band.Right + neighbourhood),
                bottom: Math.Min(imageSize.Height, band.Bottom + neighbourhood));

            // Regions of three pixels or less in either dimension are skipped, and the next date
            // token is tried.
            if (target.Width > 3 && target.Height > 3)
                return (target, text);
        }

        return null;
    }

    /// <summary>
    /// Sucht die Fallnummer direkt in den Wörtern des Lokalisierungs-Passes – mit Anker-Pflicht
    /// nur in den Zeilen, die einen Anker enthalten.
    /// </summary>
    private (string digits, Rectangle rect)? LocateSinglePass(IReadOnlyList<OcrWord> words)
    {
        // Without the anchor requirement, the whole word list is searched in reading order.
        if (!_requireRowAnchor)
            return FindNumberWithDate(words);

        // Anchor lines are tried top first; BuildRow re-collects words by vertical position, so
        // words the grouping split into other lines are still included.
        foreach (var line in OcrTextGrouping.GroupIntoLines(words)
                     .Where(l => LooksLikeAnchor(l.Text))
                     .OrderBy(l => l.Bounds.Top))
        {
            var hit = FindNumberWithDate(BuildRow(words, line));
            if (hit is not null)
                return hit;
        }

        return null;
    }

    /// <summary>
    /// A word joins the row when its vertical center lies within 0.7 of the larger height; e.g.
    /// token center 110, height 20, and word center 122, height 16, give a tolerance of 14, so it
    /// is included.
    /// </summary>
    private static List<OcrWord> RowOf(IReadOnlyList<OcrWord> words, OcrWord token)
    {
        double centerY = token.Rect.Top + token.Rect.Height / 2d;
        return words.Where(w =>
        {
            double wordCenterY = w.Rect.Top + w.Rect.Height / 2d;
            double tolerance = Math.Max(token.Rect.Height, w.Rect.Height) * 0.7;
            return Math.Abs(wordCenterY - centerY) <= tolerance;
        }).ToList();
    }

    /// <summary>
    /// True when the date token itself holds '(' or a '(' word ends between 2 px overlapping and
    /// two token heights to its left; e.g. date Left 400, Height 20 accepts a right edge of 360 to
    /// 402.
    /// </summary>
    private static bool IsParenthesizedDate(List<OcrWord> row, OcrWord dateToken)
    {
        if ((dateToken.Text ?? string.Empty).Contains('('))
            return true;

        foreach (var word in row)
        {
            if (string.IsNullOrEmpty(word.Text) || !word.Text.Contains('(')) continue;

            int gap = dateToken.Rect.Left - word.Rect.Right;
            if (gap >= -2 && gap <= dateToken.Rect.Height * 2)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Same test as RowOf, but the center and height come from averages over the anchor line's
    /// words instead of from one token.
    /// </summary>
    private static List<OcrWord> BuildRow(IReadOnlyList<OcrWord> words, OcrTextLine anchorLine)
    {
        double centerY = anchorLine.Words.Average(w => w.Rect.Top + w.Rect.Height / 2d);
        double avgHeight = anchorLine.Words.Average(w => (double)w.Rect.Height);
        return words.Where(w =>
        {
            double wordCenterY = w.Rect.Top + w.Rect.Height / 2d;
            double tolerance = Math.Max(avgHeight, w.Rect.Height) * 0.7;
            return Math.Abs(wordCenterY - centerY) <= tolerance;
        }).ToList();
    }

    /// <summary>
    /// Prüft, ob der Zeilentext (nur Buchstaben, Großschreibung, Umlaute aufgelöst) einen der
    /// Anker-Begriffe enthält.
    /// </summary>
    private static bool LooksLikeAnchor(string? text) =>
        AnchorTokens.Any(token => LettersOnlyUpper(text).Contains(token));

    /// <summary>
    /// Digits, spaces, and punctuation are dropped; umlauts map to their base vowel, and ß maps to
    /// SS.
    /// </summary>
    private static string LettersOnlyUpper(string? text)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;

        var sb = new StringBuilder(text.Length);
        foreach (var ch in text)
        {
            var upper = char.ToUpperInvariant(ch);
            switch (upper)
            {
                case 'Ä': sb.Append('A'); continue;
                case 'Ö': sb.Append('O'); continue;
                case 'Ü': sb.Append('U'); continue;
                case 'ß': sb.Append("SS"); continue;
            }

            if (char.IsLetter(upper))
                sb.Append(upper);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Findet eine Fallnummer (6–12 Ziffern), auf die eine Datumsklammer „(tt.mm.jjjj" folgt –
    /// entweder im selben Wort oder in den rechts daneben liegenden Wörtern derselben Zeile.
    /// </summary>
    private static (string digits, Rectangle rect)? FindNumberWithDate(IReadOnlyList<OcrWord> words)
    {
        // Words are scanned in reading order, and the first word matching either form wins.
        var ordered = words.OrderBy(w => w.Rect.Top).ThenBy(w => w.Rect.Left).ToList();

        foreach (var word in ordered)
        {
            var text = word.Text ?? string.Empty;

            // Ziffern und Datumsklammer im selben Wort
            var inline = NumberWithDateInline.Match(text);
            // The digit group alone is returned, with the rectangle of the whole word, which may
            // include the date.
            if (inline.Success)
                return ((inline.Groups[1].Value, word.Rect));

            // Ziffern am Wortende, Datumsklammer in den folgenden Wörtern
            var trailing = TrailingDigits.Match(text);
            if (trailing.Success)
            {
                // Handles a word such as "1234567" or "1234567(" followed by separate words that
                // carry the date.
                var rest = CollectToTheRight(ordered, word);
                // A '(' captured at the end of the digits word is restored in front, so
                // ParenThenDate can still require the bracket at the start.
                if (trailing.Groups[2].Success) rest = "(" + rest;
                if (ParenThenDate.IsMatch(rest))
                    return ((trailing.Groups[1].Value, word.Rect));
            }
        }

        return null;
    }

    /// <summary>
    /// Sammelt Wörter, die rechts von einem Wort liegen, solange der Abstand klein bleibt –
    /// aber nur Wörter derselben Zeile.
    /// </summary>
    private static string CollectToTheRight(IReadOnlyList<OcrWord> ordered, OcrWord word)
    {
        // Uses integer arithmetic, unlike the double-based row checks, so centers and tolerances
        // are truncated.
        var centerY = word.Rect.Top + word.Rect.Height / 2;
        // For a word height of 20 this allows gaps of up to 40 px; smaller words still get at
        // least 20 px.
        var maxGap = Math.Max(word.Rect.Height * 2, 20);
        var right = word.Rect.Right;
        var sb = new StringBuilder();

        foreach (var next in ordered.OrderBy(w => w.Rect.Left))
        {
            if (next.Rect == word.Rect) continue;
            // Words starting more than one word height before the right edge count as lying to the
            // left and are skipped.
            if (next.Rect.Left < word.Rect.Right - word.Rect.Height) continue; // links, nicht daneben

            var nextCenterY = next.Rect.Top + next.Rect.Height / 2;
            var verticalTolerance = (int)(Math.Max(word.Rect.Height, next.Rect.Height) * 0.7);
            // Words from other rows are skipped without ending the scan; only a too-large gap
            // within the row ends it.
            if (Math.Abs(nextCenterY - centerY) > verticalTolerance) continue;

            if (next.Rect.Left - right > maxGap) break;

            // Texts are concatenated without separators, matching ParenThenDate, which allows
            // whitespace only inside the bracket prefix.
            sb.Append(next.Text);
            right = next.Rect.Right;
            // 16 characters are enough for a bracket and a ten-character date, so collection stops
            // there.
            if (sb.Length >= 16) break;
        }

        return sb.ToString();
    }

    /// <summary>
    /// Keeps the last seven digits or left-pads with zeros: "123456789" gives "3456789", "12345"
    /// gives "0012345", and null or empty gives null.
    /// </summary>
    private static string? NormalizeToSevenDigits(string? digits)
    {
        if (string.IsNullOrEmpty(digits))
            return null;
        if (digits.Length > 7)
            return digits.Substring(digits.Length - 7);
        if (digits.Length < 7)
            return digits.PadLeft(7, '0');
        return digits;
    }

    /// <summary>
    /// Requires digits, an opening bracket, and a full date in one word; the closing bracket is not
    /// required.
    /// </summary>
    private static readonly Regex NumberWithDateInline =
        new(@"(\d{6,12})\s*\(\s*\d{2}\.\d{2}\.\d{4}", RegexOptions.Compiled);

    /// <summary>
    /// Group 2 records whether the digits word already ends with an opening bracket.
    /// </summary>
    private static readonly Regex TrailingDigits =
        new(@"(\d{6,12})\s*(\()?\s*$", RegexOptions.Compiled);

    /// <summary>
    /// Anchored at the start, so the collected text must begin with the bracket, apart from
    /// whitespace.
    /// </summary>
    private static readonly Regex ParenThenDate =
        new(@"^\s*\(\s*\d{2}\.\d{2}\.\d{4}", RegexOptions.Compiled);

    /// <summary>
    /// Unanchored, so a token like "(tt.mm.jjjj)" with surrounding punctuation still counts as a
    /// date token.
    /// </summary>
    private static readonly Regex DateDigits =
        new(@"\d{2}\.\d{2}\.\d{4}", RegexOptions.Compiled);

    /// <summary>
    /// Compared as substrings of letters-only uppercase row text, so each entry can be a word
    /// fragment.
    /// </summary>
    private static readonly string[] AnchorTokens = { "SCREENINGFA", "ATUS", "BEGINN", "NDERN", "NDERUNG", "FALLE" };
}
