namespace ObbeVia.Anmeldung.QuadeNo;

/// <summary>
/// How the QuadeNo case number is read (display names in <see cref="Recognition.OcrMethodInfo"/>).
/// </summary>
public enum OcrMethod
{
    StandardTemplateTesseract,
    AnchorTesseract,
    AnchorWindowsOcr,
    PatternTesseract,
    PatternWindowsOcr,
    AnchorCrossCheck,
    PatternCrossCheck
}
