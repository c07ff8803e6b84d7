namespace ObbeVia.BO
{
    /// <summary>
    /// Inhalt eines Log-Exports, damit das Fehlerbericht-Formular ihn direkt
    /// an die Mail anhaengen kann, ohne dass der Benutzer eine Datei
    /// heraussuchen und anhaengen muss.
    /// </summary>
    public class LogExportResult
    {
        public string LogFileName { get; set; } = "";
        public string LogContent { get; set; } = "";
        public string DiagnosticsContent { get; set; } = "";

        /// <summary>
        /// Anzahl der Log-Zeilen, die tatsächlich zurückgegeben wird.
        /// </summary>
        public int LineCount { get; set; }

        /// <summary>
        /// Wahr, wenn der Log-Inhalt gekuerzt wurde.
        /// </summary>
        public bool Truncated { get; set; }

        /// <summary>
        /// Zeitstempel des ältesten Eintrags der angehängten Log-Datei.
        /// </summary>
        public DateTime? OldestEntry { get; set; }

        /// <summary>
        /// Zeitstempel des neuesten Eintrags der angehängten Log-Datei.
        /// </summary>
        public DateTime? NewestEntry { get; set; }

        public string Error { get; set; } = "";
    }
}
