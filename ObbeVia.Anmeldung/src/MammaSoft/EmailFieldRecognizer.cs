using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ObbeVia.Anmeldung.QuadeNo.Ocr;

namespace ObbeVia.Anmeldung.MammaSoft;

/// <summary>
/// Liest die E-Mail-Adresse des Termins aus dem Screenshot des MammaSoft-Fensters, in dem sie im Feld
/// „Telefon / Weitere Kontaktangaben“ steht.
///
/// Ablauf:
/// 1. Das Fenster wird in mehreren Durchgängen mit der nativen Windows-Texterkennung gelesen
///    (<see cref="LocatePasses"/>). Dabei werden die Beschriftung „Telefon / Weitere Kontaktangaben“
///    und alle Stellen gesucht, an denen eine Adresse stehen könnte.
/// 2. Die Umgebung jeder Fundstelle wird mit Tesseract gelesen; aus dem Text wird die Adresse
///    herausgelöst.
/// 3. Ist dabei keine Adresse gefunden worden, wird das erkannte Feld selbst mit Tesseract gelesen,
///    Zeile für Zeile.
///
/// Ist nichts Sicheres dabei, bleibt die Adresse leer.
/// </summary>
public static class EmailFieldRecognizer
{
    /// <summary>Im Protokoll (<see cref="EmailFieldOutcome.Info"/>), wenn die E-Mail-Erkennung abgeschaltet ist.</summary>
    private const string DisabledInfo =
        "(E-Mail-Erkennung ist in der Konfiguration abgeschaltet)";

    /// <summary>So viele Beschriftungshöhen reicht das Feld unter der Beschriftung nach unten.</summary>
    private const int FieldHeightInLabelHeights = 16;

    /// <summary>Wie viele Fundstellen je Durchgang mit Tesseract gelesen werden.</summary>
    private const int MaxCandidateReads = 5;

    /// <summary>Der Faktor des ersten nativen Durchgangs (Originalgröße).</summary>
    private const float NativeLocatePass = 1f;

    private static readonly Regex EmailPattern = new Regex(
        @"[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}",
        RegexOptions.Compiled);

    /// <summary>Ein Wort, das auf eine Domain endet.</summary>
    private static readonly Regex DomainPattern = new Regex(
        @"[A-Za-z][A-Za-z0-9\-]*\.[A-Za-z]{2,6}$",
        RegexOptions.Compiled);

    /// <summary>
    /// Die Faktoren, mit denen das Fenster nacheinander nativ gelesen wird: zuerst in Originalgröße,
    /// dann mit dem Faktor 0, den die native Texterkennung selbst auflöst.
    /// </summary>
    private static readonly float[] LocatePasses = { NativeLocatePass, 0f };

    /// <summary>
    /// Erkennt die E-Mail-Adresse im MammaSoft-Screenshot.
    /// </summary>
    /// <param name="image">Der Fenster-Screenshot (wird nicht verändert).</param>
    /// <returns>Immer gesetzt – bei leerer Adresse mit <see cref="EmailFieldOutcome.Info"/>, warum.</returns>
    public static async Task<EmailFieldOutcome> DetectAsync(Bitmap image)
    {
        var total = Stopwatch.StartNew();

        if (!AppConfig.EmailRecognition)
            return EmailFieldOutcome.None(DisabledInfo);

        if (image == null)
            return EmailFieldOutcome.None("(kein Screenshot vorhanden)");

        if (!WindowsOcrProvider.IsAvailable)
        {
            LogMissingWindowsOcr();
            return EmailFieldOutcome.None("(E-Mail-Erkennung benötigt die Windows-Texterkennung)");
        }

        var native = new WindowsOcrProvider();
        var tesseract = new TesseractOcrProvider();
        var stopwatch = new Stopwatch();
        double locateMs = 0, readMs = 0;
        Rectangle? field = null;
        int candidateCount = 0;

        foreach (float locateScale in LocatePasses)
        {
            stopwatch.Restart();
            IReadOnlyList<OcrWord> locateWords = await native.RecognizeWordsAsync(image, locateScale);
            locateMs += stopwatch.Elapsed.TotalMilliseconds;

            // Ein in diesem Durchgang gefundenes Feld ersetzt das bisherige.
            Rectangle? found = FindContactField(locateWords, image.Size);
            // A pass that finds no label keeps the field from an earlier pass, so a field found at
            // original size still limits the candidates of the later pass.
            field = found ?? field;

            List<Candidate> candidates = FindCandidates(locateWords, field);
            // This is the largest count from any one pass, not a sum over passes. It only feeds
            // the final "no address" message.
            candidateCount = Math.Max(candidateCount, candidates.Count);

            foreach (Candidate candidate in candidates.Take(MaxCandidateReads))
            {
                Rectangle region = Pad(candidate.Rect, image.Size);
                // Pad clamps the region to the image, so a spot at the very edge can shrink to a
                // few pixels. Regions under 4 pixels per side are skipped rather than cloned and
                // read.
                if (region.Width < 4 || region.Height < 4) continue;

                using Bitmap crop = image.Clone(region, image.PixelFormat);
                stopwatch.Restart();
                IReadOnlyList<OcrWord> words = await tesseract.RecognizeWordsAsync(crop);
                readMs += stopwatch.Elapsed.TotalMilliseconds;

                string text = Join(words);
                // The Tesseract reading wins. The address from the native pass is used only when
                // Tesseract yields none.
                string email = ExtractEmail(text) ?? candidate.Email;

                if (email != null)
                {
                    StringBuilder info = new();
                    info.Append($"gelesen: „{text}“");
                    info.Append(candidate.InField
                        ? " – im Feld „Telefon / Weitere Kontaktangaben“"
                        : field.HasValue
                            ? " – außerhalb des Feldes „Telefon / Weitere Kontaktangaben“"
                            : " – Beschriftung „Telefon / Weitere Kontaktangaben“ nicht gefunden");
                    // The address differs from the Tesseract result only when the native fallback
                    // was taken. This comparison is ordinal and case-sensitive.
                    if (email != ExtractEmail(text))
                        info.Append($"; aus dem Lokalisierungs-Pass übernommen („{candidate.Email}“)");
                    else if (candidate.Email != null && !string.Equals(email, candidate.Email, StringComparison.OrdinalIgnoreCase))
                        info.Append($"; Abweichung zum Lokalisierungs-Pass („{candidate.Email}“) – übernommen wurde „{email}“");
                    // Any factor other than 1 means the address turned up only in the second pass.
                    if (locateScale != NativeLocatePass)
                        info.Append("; erst im hochskalierten Durchgang gefunden");
                    if (candidates.Count > 1)
                        info.Append($"; {candidates.Count} Fundstellen zur Auswahl");

                    return new EmailFieldOutcome
                    {
                        Email = email,
                        RegionInShot = region,
                        FieldRegionInShot = field,
                        Info = info.ToString(),
                        LocateMs = locateMs,
                        ReadMs = readMs,
                        TotalMs = total.Elapsed.TotalMilliseconds,
                    };
                }
            }
        }

        // Keine Fundstelle ergab eine Adresse: das Feld selbst wird gründlich gelesen und
        // Zeile für Zeile nach einer Adresse durchsucht.
        if (field != null)
        {
            // The field runs to the right image edge and can be very wide, so the area is cut to
            // five times its height before the thorough read.
            Rectangle zone = LimitToTextBlock(field.Value);
            if (zone.Width >= 4 && zone.Height >= 4)
            {
                using Bitmap crop = image.Clone(zone, image.PixelFormat);
                stopwatch.Restart();
                IReadOnlyList<OcrWord> thoroughWords = await tesseract.RecognizeWordsAsync(crop);
                readMs += stopwatch.Elapsed.TotalMilliseconds;

                foreach (OcrTextLine line in OcrTextGrouping.GroupIntoLines(thoroughWords))
                {
                    string text = Join(line.Words);
                    string email = ExtractEmail(text);
                    if (email != null)
                    {
                        Rectangle region = line.Bounds;
                        // Line bounds are relative to the crop and are shifted back into
                        // screenshot coordinates.
                        region.Offset(zone.Left, zone.Top);

                        return new EmailFieldOutcome
                        {
                            Email = email,
                            RegionInShot = region,
                            FieldRegionInShot = field,
                            Info = $"gelesen: „{text}“ – im Feld „Telefon / Weitere Kontaktangaben“; "
                                + "erst beim gründlichen Lesen des ganzen Feldes gefunden",
                            LocateMs = locateMs,
                            ReadMs = readMs,
                            TotalMs = total.Elapsed.TotalMilliseconds,
                        };
                    }
                }
            }
        }

        // No address was found. The field, if one was found, is still returned so the debug view
        // can show it.
        return new EmailFieldOutcome
        {
            FieldRegionInShot = field,
            Info = candidateCount == 0
                ? field.HasValue
                    ? "(keine Stelle mit „@“ im Fenster – das Feld „Telefon / Weitere Kontaktangaben“ enthält offenbar keine Adresse)"
                    : "(keine Stelle mit „@“ im Fenster gefunden)"
                : $"({candidateCount} adressähnliche Fundstelle(n), aber keine lesbare E-Mail-Adresse)",
            LocateMs = locateMs,
            ReadMs = readMs,
            TotalMs = total.Elapsed.TotalMilliseconds,
        };
    }

    // --- Kandidatenfindung aus den nativen Wörtern ------------

    private sealed class Candidate
    {
        public Rectangle Rect { get; init; }
        public string Text { get; init; }
        public string Email { get; init; }
        public bool InField { get; init; }
        public int Score { get; init; }
    }

    /// <summary>
    /// Alle Stellen im Fenster, an denen eine E-Mail-Adresse stehen könnte: je Zeile ein Wort mit „@“
    /// oder mit einer Domain am Ende, verkettet mit den Nachbarwörtern, solange die Lücke dazwischen
    /// wortabstands-gross ist.
    ///
    /// Ob eine Stelle im Feld liegt, entscheidet die Geometrie gegen das erkannte Feld. Stellen im Feld
    /// werden vor den übrigen gereiht, Stellen mit lesbarer Adresse vor solchen mit „@“ allein.
    /// </summary>
    private static List<Candidate> FindCandidates(
        IReadOnlyList<OcrWord> words, Rectangle? field)
    {
        var candidates = new List<Candidate>();
        foreach (OcrTextLine line in OcrTextGrouping.GroupIntoLines(words))
        {
            var lineWords = line.Words.OrderBy(w => w.Rect.Left).ToList();
            for (int i = 0; i < lineWords.Count; i++)
            {
                if (!IsCandidateToken(lineWords[i].Text)) continue;

                int first = i;
                while (first > 0 && GapFits(lineWords[first - 1], lineWords[first])) first--;
                int last = i;
                while (last + 1 < lineWords.Count && GapFits(lineWords[last], lineWords[last + 1])) last++;

                List<OcrWord> run = lineWords.GetRange(first, last - first + 1);
                Rectangle rect = Bounds(run);
                string text = Join(run);
                string email = ExtractEmail(text);
                bool inField = field.HasValue && field.Value.Contains(Center(rect));

                candidates.Add(new Candidate
                {
                    Rect = rect,
                    Text = text,
                    Email = email,
                    InField = inField,
                    // Im Feld sortiert vor den irgendwo im Fenster gefundenen
                    Score = (inField ? 10 : 0) + (email != null ? 4 : text.Contains('@') ? 2 : 1),
                });

                // Jumping to the end of the run means each run yields one candidate, even if it
                // holds several matching words.
                i = last;
            }
        }

        return candidates
            .OrderByDescending(c => c.Score)
            .ThenBy(c => c.Rect.Top)
            .ThenBy(c => c.Rect.Left)
            .ToList();
    }

    private static bool IsCandidateToken(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return false;
        return text.Contains('@') || DomainPattern.IsMatch(text.Trim());
    }

    /// <summary>
    /// Passen zwei Wörter nebeneinander? Die Lücke darf höchstens 80 % der Zeilenhöhe betragen,
    /// mindestens aber 6 Pixel.
    /// </summary>
    private static bool GapFits(OcrWord left, OcrWord right)
    {
        int gap = right.Rect.Left - left.Rect.Right;
        int height = Math.Max(left.Rect.Height, right.Rect.Height);
        // Example: a word height of 20 allows a gap of 16 px. A word height of 5 still allows 6
        // px.
        return gap <= Math.Max(6, (int)(height * 0.8));
    }

    /// <summary>
    /// Das Feld „Telefon / Weitere Kontaktangaben“: die erste Zeile mit mindestens zwei Wörtern, die mit
    /// „Telefon“ oder „Kontakt“ beginnen. Das Feld beginnt an der Unterkante dieser Beschriftung, reicht
    /// bis zum rechten Bildrand und <see cref="FieldHeightInLabelHeights"/> Beschriftungshöhen nach unten.
    /// </summary>
    private static Rectangle? FindContactField(IReadOnlyList<OcrWord> words, Size imageSize)
    {
        foreach (OcrTextLine line in OcrTextGrouping.GroupIntoLines(words))
        {
            var labelWords = line.Words
                .Where(w => StartsWith(w.Text, "TELEFON") || StartsWith(w.Text, "KONTAKT"))
                .ToList();
            // At least two matching words are needed, for example "Telefon" and "Kontaktangaben".
            // A line with only "Telefon" does not count as the label.
            if (labelWords.Count < 2) continue;

            int bottom = labelWords.Max(w => w.Rect.Bottom);
            // The label height is at least 8 px. Example: height 10 and label bottom 100 give a
            // field from y=100 to y=260, starting 10 px left of the label.
            int height = Math.Max(8, labelWords.Min(w => w.Rect.Height));
            return Rectangle.FromLTRB(
                Math.Max(0, labelWords.Min(w => w.Rect.Left) - height),
                bottom,
                imageSize.Width,
                Math.Min(imageSize.Height, bottom + height * FieldHeightInLabelHeights));
        }

        return null;
    }

    /// <summary>
    /// Der Bereich, den das gründliche Lesen sieht: das Feld, höchstens fünfmal so breit wie hoch.
    /// </summary>
    private static Rectangle LimitToTextBlock(Rectangle field)
        => new Rectangle(field.Left, field.Top, Math.Min(field.Width, field.Height * 5), field.Height);

    private static Rectangle Bounds(List<OcrWord> run)
        => Rectangle.FromLTRB(
            run.Min(w => w.Rect.Left), run.Min(w => w.Rect.Top),
            run.Max(w => w.Rect.Right), run.Max(w => w.Rect.Bottom));

    private static Point Center(Rectangle rect)
        => new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);

    private static Rectangle Pad(Rectangle rect, Size imageSize)
    {
        // The margin is half the spot's height, at least 4 px. Example: a spot 20 px high gets 10
        // px on each side, clamped to the image.
        int margin = Math.Max(4, rect.Height / 2);
        return Rectangle.FromLTRB(
            Math.Max(0, rect.Left - margin), Math.Max(0, rect.Top - margin),
            Math.Min(imageSize.Width, rect.Right + margin), Math.Min(imageSize.Height, rect.Bottom + margin));
    }

    private static string Join(IReadOnlyList<OcrWord> words)
        => string.Concat(words.OrderBy(w => w.Rect.Left).Select(w => (w.Text ?? string.Empty).Trim()));

    /// <summary>Die erste E-Mail-Adresse im Text. Leerzeichen werden vorher entfernt.</summary>
    private static string ExtractEmail(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        // Spaces are removed first because OCR often breaks an address at "@" or ".".
        Match match = EmailPattern.Match(text.Replace(" ", ""));
        return match.Success ? match.Value : null;
    }

    private static bool StartsWith(string text, string prefix)
    {
        // Only letters are compared, in upper case, so "Telefon/" and "Kontaktangaben:" both match
        // their prefix.
        string letters = new string((text ?? string.Empty).Where(char.IsLetter).ToArray()).ToUpperInvariant();
        return letters.StartsWith(prefix, StringComparison.Ordinal);
    }

    /// <summary>
    /// This flag is set on the first warning and stays set for the rest of the run.
    /// </summary>
    private static bool _loggedMissingWindowsOcr;

    /// <summary>Einmalig je Programmlauf – wiederholte Fensterwechsel würden das Protokoll sonst vollschreiben.</summary>
    private static void LogMissingWindowsOcr()
    {
        if (_loggedMissingWindowsOcr) return;
        _loggedMissingWindowsOcr = true;

        LogService.Log(MMLogLevel.Warning,
            "Die E-Mail-Adresse kann im MammaSoft-Fenster nicht mitgelesen werden, weil auf diesem System "
            + "keine Windows-Texterkennung verfügbar ist (kein OCR-Sprachpaket).");
    }
}
