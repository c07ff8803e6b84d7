using System.Drawing;

namespace ObbeVia.Anmeldung.QuadeNo.Recognition;

/// <summary>Outcome of running an <see cref="IFallnummerRecognizer"/> against one screenshot.</summary>
public sealed class RecognitionResult
{
    /// <summary>Display name of the method that produced the result (e.g. for side-by-side comparison).</summary>
    public string MethodName { get; init; } = null!;

    /// <summary>Engine that did the text reading, e.g. "Tesseract" / "Windows-OCR".</summary>
    public string EngineName { get; init; } = null!;

    /// <summary>True when an Id was extracted.</summary>
    public bool Success => !string.IsNullOrEmpty(Id);

    /// <summary>Recognised case number; null when none was found.</summary>
    public string? Id { get; init; }

    /// <summary>Region the id was read from, in screenshot coordinates.</summary>
    public Rectangle? RegionInShot { get; init; }

    /// <summary>Raw recognised text, with success or failure context — useful for diagnostics.</summary>
    public string RawText { get; init; } = null!;

    /// <summary>Recognised e-mail address; null when none was found.</summary>
    public string? Email { get; init; }

    /// <summary>Region the address was read from, in screenshot coordinates.</summary>
    public Rectangle? EmailRegionInShot { get; init; }

    /// <summary>Human-readable description of what was found, e.g. for the screenshot overlay.</summary>
    public string EmailInfo { get; init; } = null!;

    /// <summary>OCR-Zeit für das Einlesen der E-Mail-Adresse, in Millisekunden.</summary>
    public double EmailMs { get; init; }

    /// <summary>OCR time (locate + read passes) summed over all recognizer calls, ms.</summary>
    public double OcrMs { get; init; }

    /// <summary>OCR-Zeit der Lokalisierung (Teil von <see cref="OcrMs"/>), ms; 0 wenn kein eigener
    /// Lokalisierungs-Durchlauf stattfand.</summary>
    public double LocateMs { get; init; }

    /// <summary>OCR-Zeit des Einlese-Durchlaufs (Teil von <see cref="OcrMs"/>), ms.</summary>
    public double ReadMs { get; init; }

    /// <summary>OCR-Zeit der optionalen Gegenprüfung (Teil von <see cref="OcrMs"/>), ms.</summary>
    public double VerifyMs { get; init; }

    /// <summary>Ergebnis der Gegenprüfung bei den Kreuzprüfungs-Verfahren.</summary>
    public CrossCheckState CrossCheck { get; init; }

    /// <summary>Kurzbeschreibung des Gegenprüfungs-Ergebnisses bei den Kreuzprüfungs-Verfahren.</summary>
    public string? CrossCheckInfo { get; init; }

    /// <summary>True when the id was read from text on dark colored highlights that were inverted
    /// into black-on-white for OCR.</summary>
    public bool HighlightsInverted { get; init; }

    /// <summary>Total wall-clock time for the call, in milliseconds.</summary>
    public double TotalMs { get; init; }
}
