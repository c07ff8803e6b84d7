using System.Drawing;

namespace ObbeVia.Anmeldung.MammaSoft;

/// <summary>
/// Outcome of <see cref="EmailFieldRecognizer.DetectAsync"/>: the address (or null) and why.
/// </summary>
public sealed class EmailFieldOutcome
{
    public string? Email { get; init; }
    public Rectangle? RegionInShot { get; init; }
    public Rectangle? FieldRegionInShot { get; init; }
    public string Info { get; init; } = null!;
    public double LocateMs { get; init; }
    public double ReadMs { get; init; }
    public double TotalMs { get; init; }

    public static EmailFieldOutcome None(string info) => new() { Info = info };
}
