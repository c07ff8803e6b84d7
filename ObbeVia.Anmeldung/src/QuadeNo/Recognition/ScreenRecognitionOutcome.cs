namespace ObbeVia.Anmeldung.QuadeNo.Recognition
{
    /// <summary>
    /// Ergebnis einer vollen Erkennung auf einem Bildschirminhalt (Fallnummer und Mailadresse).
    /// </summary>
    public sealed class ScreenRecognitionOutcome
    {
        /// <summary>ein leeres Ergebnis</summary>
        public static readonly ScreenRecognitionOutcome Empty = new();

        /// <summary>die erkannte 7-stellige ID oder <c>null</c></summary>
        public string? Id { get; init; }

        /// <summary>die erkannte Mailadresse oder <c>null</c></summary>
        public string? Email { get; init; }

        /// <summary>das Ergebnis der optionalen Gegenprüfung</summary>
        public CrossCheckState CrossCheck { get; init; }
    }
}
