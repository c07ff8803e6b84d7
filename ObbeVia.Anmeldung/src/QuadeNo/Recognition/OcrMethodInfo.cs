namespace ObbeVia.Anmeldung.QuadeNo.Recognition
{
    /// <summary>
    /// Anzeigenamen der Erkennungsmethoden.
    /// </summary>
    public static class OcrMethodInfo
    {
        /// <summary>
        /// Gibt einen Menschen lesbaren Namen für die Erkennungsmethode zurück.
        /// </summary>
        /// <param name="method">Die Erkennungsmethode.</param>
        /// <returns>Der Anzeigenname.</returns>
        public static string GetDisplayName(OcrMethod method) => method switch
        {
            OcrMethod.StandardTemplateTesseract => "Standard – Template + Tesseract (fester Bereich)",
            OcrMethod.AnchorTesseract => "Anker + Muster – Tesseract",
            OcrMethod.AnchorWindowsOcr => "Anker + Muster – Windows-OCR",
            OcrMethod.PatternTesseract => "Nur Muster (Fallnr. + Datum) – Tesseract",
            OcrMethod.PatternWindowsOcr => "Nur Muster (Fallnr. + Datum) – Windows-OCR",
            OcrMethod.AnchorCrossCheck => "Anker + Muster – Gegenprüfung beider Engines",
            OcrMethod.PatternCrossCheck => "Nur Muster (Fallnr. + Datum) – Gegenprüfung beider Engines",
            _ => method.ToString()
        };
    }
}
