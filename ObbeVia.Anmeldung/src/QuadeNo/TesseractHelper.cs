using System.Reflection;
using Tesseract;

namespace ObbeVia.Anmeldung.QuadeNo;

/// <summary>
/// Hilfsfunktionen für die Tesseract OCR-Engine
/// </summary>
public static class TesseractHelper
{
    private static string? _tessDataPath;
    private static bool _isInitialized = false;

    /// <summary>
    /// Gibt den Pfad zum Tesseract-Datenverzeichnis zurück
    /// </summary>
    public static string TessDataPath
    {
        get
        {
            // The directory is chosen and created lazily on first access. CreateDirectory does
            // nothing if the directory already exists.
            if (_tessDataPath == null)
            {
                // Temp-Verzeichnis für Tesseract-Daten
                _tessDataPath = Path.Combine(Path.GetTempPath(), "TesseractData");
                Directory.CreateDirectory(_tessDataPath);
            }
            
            return _tessDataPath;
        }
    }

    /// <summary>
    /// Initialisiert Tesseract und extrahiert die benötigten Daten
    /// </summary>
    public static async Task Initialize()
    {
        if (_isInitialized)
            return;

        await ExtractTrainingData();
        _isInitialized = true;
    }

    /// <summary>
    /// Extrahiert die Tesseract-Trainingsdaten aus den eingebetteten Ressourcen
    /// </summary>
    private static Task ExtractTrainingData()
    {
        // Zielpfad im temporären Verzeichnis
        string targetPath = Path.Combine(TessDataPath, "eng.traineddata");
        
        // Prüfen, ob bereits vorhanden
        if (File.Exists(targetPath))
        {
            return Task.CompletedTask;
        }

        try
        {
            // Ressource aus den eingebetteten Ressourcen extrahieren
            string resourceName = "ObbeVia.Anmeldung.Resources.eng.traineddata";
            
            using (Stream? stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new InvalidOperationException($"Die Ressource '{resourceName}' konnte nicht gefunden werden.");

                // Eine Datei erstellen und den Inhalt schreiben
                using (FileStream fileStream = new FileStream(targetPath, FileMode.Create))
                {
                    stream.CopyTo(fileStream);
                }
            }

            return Task.CompletedTask;
        }
        catch (Exception ex)
        {
            // Errors become a faulted task instead of a synchronous throw. Initialize then leaves
            // its flag false, so a later call extracts again.
            return Task.FromException(ex);
        }
    }

    /// <summary>
    /// Erstellt eine Tesseract-Engine, die für das Erkennen von Zahlen optimiert ist
    /// </summary>
    public static TesseractEngine CreateDigitRecognitionEngine()
    {
        // This does not call Initialize; the training data must already have been extracted, or
        // the engine cannot find it.
        TesseractEngine engine = new TesseractEngine(TessDataPath, "eng", EngineMode.Default);
        
        // Text-Nur-Zahlen: Erlaubte Zeichen auf Ziffern beschränken
        engine.SetVariable("tessedit_char_whitelist", "0123456789");
        
        // Numerischen Modus der Klassifikation aktivieren
        engine.SetVariable("classify_bln_numeric_mode", "1");
        
        // Engine-Modus und Seitensegmentierung festlegen
        engine.SetVariable("tessedit_ocr_engine_mode", "0");
        // Page segmentation mode 7 treats the whole image as a single line of text.
        engine.SetVariable("tessedit_pageseg_mode", "7");    // Nur eine Textzeile
        
        // Keine Sprach-Abhängigkeit erzwingen
        engine.SetVariable("language_model_penalty_non_dict_word", "0.5");
        engine.SetVariable("language_model_penalty_non_freq_dict_word", "0.5");

        return engine;
    }

    /// <summary>
    /// Erstellt eine Tesseract-Engine (Standard-Konfiguration)
    /// </summary>
    public static TesseractEngine CreateEngine()
    {
        if (!_isInitialized)
        {
            // Wait blocks the calling thread; an extraction error arrives here wrapped in an
            // AggregateException.
            Initialize().Wait();
        }

        return CreateDigitRecognitionEngine();
    }

    /// <summary>
    /// Erstellt eine Tesseract-Engine für die allgemeine Texterkennung
    /// </summary>
    public static TesseractEngine CreateGeneralEngine()
    {
        if (!_isInitialized)
        {
            Initialize().Wait();
        }

        // LSTM-Engine für die allgemeine Texterkennung
        TesseractEngine engine = new TesseractEngine(TessDataPath, "eng", EngineMode.LstmOnly);
        // Automatic inversion is switched off, so the input image is read exactly as it is passed
        // in.
        engine.SetVariable("tessedit_do_invert", "0");

        return engine;
    }
}
