using System.Drawing.Imaging;
using System.IO;

namespace ObbeVia.Anmeldung.QuadeNo;

/// <summary>
/// Verwaltet vom Benutzer per Zielrahmenfang gelernte Bilderkennungs-Vorlagen
/// ("SFBeginn"-Überschrift-Bilder). Sie liegen als PNG im
/// Einstellungsverzeichnis.
///
/// Die eingebauten Vorlagen decken nur die üblichen Bildschirm-Skalierungen ab;
/// exotische DPI-Werte lassen die Treffersuche mangels passender Vorlage
/// scheitern. Mit dem Zielrahmenfang kann der Anwender Vorlagen für seine
/// Skalierung speichern, die die eingebauten ergänzen.
/// </summary>
public static class UserTemplateStore
{
    private const string Prefix = "SFBeginn_";

    /// <summary>
    /// Verzeichnis für benutzerdefinierte Vorlagen: das Einstellungsverzeichnis
    /// (sonst das Verzeichnis der Einstellungsdatei).
    /// </summary>
    public static string GetTemplateDirectory()
    {
        // If no settings directory is configured, the folder of the settings file is used. A
        // missing path there surfaces only when it is used.
        if (!string.IsNullOrEmpty(AppConfig.ConfigDirectory))
            return AppConfig.ConfigDirectory;
        return Path.GetDirectoryName(AppConfig.ConfigFilePath)!;
    }

    /// <summary>
    /// Ganzzahliger Skalierungsprozent eines Skalierungsfaktors
    /// (immer auf volle Prozent gerundet, etwa 1,25 -> 125).
    /// </summary>
    public static int ScalePercent(float scaleFactor) =>
        (int)Math.Round(scaleFactor * 100f);

    /// <summary>
    /// Speichert den ausgerahmten "SFBeginn"-Bereich als Vorlage.
    /// Bei bereits vorhandener Datei wird "_2", "_3", … an den Dateinamen
    /// angehängt.
    /// </summary>
    /// <returns>Pfad der gespeicherten Datei.</returns>
    public static string SaveTemplate(Bitmap crop, int percent)
    {
        if (crop == null)
            throw new ArgumentNullException(nameof(crop));
        string dir = GetTemplateDirectory();
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, $"{Prefix}{percent}.png");
        // Numbering starts at 2, because the first file carries no suffix. Existing files are
        // never overwritten.
        int i = 2;
        while (File.Exists(path))
        {
            path = Path.Combine(dir, $"{Prefix}{percent}_{i}.png");
            i++;
        }
        crop.Save(path, ImageFormat.Png);
        return path;
    }

    /// <summary>
    /// Benutzerdefinierte Vorlagen für einen Prozentwert
    /// (Datei beginnt mit "SFBeginn_{percent}"; weitere Dateinamensteile
    /// sind zulässig).
    /// </summary>
    public static IEnumerable<string> GetTemplateFiles(int percent)
    {
        string dir = GetTemplateDirectory();
        if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            return Enumerable.Empty<string>();
        // The wildcard also matches the numbered files "_2", "_3" and so on that SaveTemplate
        // creates.
        return Directory.GetFiles(dir, $"{Prefix}{percent}*.png");
    }

    /// <summary>
    /// Alle benutzerdefinierten Vorlagen
    /// </summary>
    public static IEnumerable<string> GetAllTemplateFiles()
    {
        string dir = GetTemplateDirectory();
        if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            return Enumerable.Empty<string>();
        return Directory.GetFiles(dir, $"{Prefix}*.png");
    }

    /// <summary>
    /// Lädt eine Vorlage als unabhängige Kopie (File-Handle freigegeben).
    /// Das Bild liegt im 32bppArgb-Format vor.
    /// </summary>
    public static Bitmap LoadTemplateCopy(string path)
    {
        // The whole file is read into memory first, so the file on disk is not kept open or locked
        // by the bitmap.
        using var stream = new MemoryStream(File.ReadAllBytes(path));
        using var source = new Bitmap(stream);
        // Copying into a new bitmap separates the result from the stream that is disposed at the
        // end of the method, and gives the stated 32bppArgb format.
        return new Bitmap(source);
    }
}
