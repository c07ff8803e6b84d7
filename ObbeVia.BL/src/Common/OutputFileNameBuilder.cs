using System.Globalization;
using System.IO;

namespace ObbeVia.BL.Common;

/// <summary>
/// Bildet aus dem benutzerdefinierten Ausgabe-Dateinamen eines Aktionsmodells den konkreten
/// Dateinamen für eine ausgegebene Datei.
/// </summary>
public static class OutputFileNameBuilder
{
    /// <summary>
    /// Die dem Anwender bereitgestellten Platzhaltervariablen für den Ausgabe-Dateinamen.
    /// </summary>
    public static readonly IReadOnlySet<string> AllowedPlaceholders = new HashSet<string>(StringComparer.Ordinal)
    {
        "OriginalDateiname",
        "Datum",
        "DatumISO",
        "Uhrzeit",
        "Zeitstempel",
        "Jahr",
        "Monat",
        "Tag"
    };

    /// <summary>
    /// Die zusammen mit dem Basisnamen ausgegebenen Formate (ihre Reihenfolge entspricht der
    /// Benennung datenbank.csv/datenbank.pdf). Maßgeblich für die Prüfung auf freie Dateinamen.
    /// </summary>
    public static readonly IReadOnlyList<string> ExportExtensions = new[] { ".csv", ".pdf" };

    /// <summary>
    /// Setzt den Ausgabe-Dateinamen aus dem Vorlagentext zusammen. <paramref name="originalFileName"/>
    /// ist der ursprüngliche Dateiname der Eingabedatei (Platzhalter {OriginalDateiname}).
    /// </summary>
    public static string Build(string template, string originalFileName, DateTime timestamp)
    {
        // A blank template falls back to the ISO date alone.
        if (string.IsNullOrWhiteSpace(template))
        {
            template = "{DatumISO}";
        }
        var culture = CultureInfo.GetCultureInfo("de");
        // The original name is inserted first, so placeholders inside it are replaced too. With
        // "{OriginalDateiname}_{Zeitstempel}" the result looks like "scan_yyyy-MM-dd_HH-mm-ss".
        var name = template
            .Replace("{OriginalDateiname}", originalFileName ?? string.Empty)
            .Replace("{Zeitstempel}", timestamp.ToString("yyyy-MM-dd_HH-mm-ss", culture))
            .Replace("{DatumISO}", timestamp.ToString("yyyy-MM-dd", culture))
            .Replace("{Datum}", timestamp.ToString("dd.MM.yyyy", culture))
            .Replace("{Uhrzeit}", timestamp.ToString("HH-mm-ss", culture))
            .Replace("{Jahr}", timestamp.ToString("yyyy", culture))
            .Replace("{Monat}", timestamp.ToString("MM", culture))
            .Replace("{Tag}", timestamp.ToString("dd", culture));
        // Sanitizing runs after substitution, so characters that are invalid in file names, such
        // as path separators in the original name, are removed as well.
        name = Sanitize(name);
        // If sanitizing leaves nothing, the ISO date is used.
        if (string.IsNullOrWhiteSpace(name))
        {
            name = timestamp.ToString("yyyy-MM-dd", culture);
        }
        return name;
    }

    /// <summary>
    /// Liefert den ersten für die Ausgabe freien Namensstamm anhand <paramref name="baseName"/>:
    /// gibt es unter dem Namen ohne Zusatz bereits eine Datei (in einem der ausgegebenen Formate),
    /// wird der Reihe nach „(1)“, „(2)“ usw. angehängt (z.B. datenbank(1).csv/datenbank(1).pdf), bis ein Block frei ist.
    /// </summary>
    public static string ReserveFileStem(string outputPath, string baseName)
    {
        // The loop has no upper bound; it ends at the first index whose whole block is free.
        var index = 0;
        while (true)
        {
            var candidate = index == 0 ? baseName : $"{baseName}({index})";
            // A stem counts as free only if neither name.csv nor name.pdf exists. If just
            // "datenbank.pdf" exists, "datenbank(1)" is returned.
            var free = ExportExtensions.All(ext => !File.Exists(Path.Combine(outputPath, candidate + ext)));
            if (free)
            {
                return candidate;
            }
            index++;
        }
    }

    private static string Sanitize(string name)
    {
        // Invalid characters are dropped, not replaced: "a:b" becomes "ab".
        foreach (var c in Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c.ToString(), string.Empty);
        }
        // Abschließende Punkte sind unter Windows am Ende eines Dateinamens unzulässig.
        return name.Trim().TrimEnd('.');
    }
}
