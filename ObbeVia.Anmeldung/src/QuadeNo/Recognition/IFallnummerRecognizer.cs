using System.Drawing;

namespace ObbeVia.Anmeldung.QuadeNo.Recognition;

/// <summary>
/// A method that reads the case number (and the e-mail address) off a screenshot.
/// </summary>
public interface IFallnummerRecognizer
{
    string MethodName { get; }
    string EngineName { get; }
    Task<RecognitionResult> RecognizeAsync(Bitmap screenshot, float scaleFactor);
}
