namespace ObbeVia.BO
{
    /// <summary>
    /// Einheitliches Rueckgabeformat fuer alle Aktionen.
    /// StatusCode: 0 = Erfolg, >0 = interner Fehler, <0 = externer Fehler (z.B. IMAP/SMTP)
    /// </summary>
    public class ApiResult
    {
        public ApiResult(bool success, string message, int statusCode = 0)
        {
            Success = success;
            Message = message;
            StatusCode = statusCode;
        }

        public bool Success { get; set; }
        public string Message { get; set; }
        public int StatusCode { get; set; }
    }
}
