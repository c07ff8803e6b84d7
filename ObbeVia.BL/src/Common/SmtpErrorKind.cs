namespace ObbeVia.BL.Common
{
    /// <summary>
    /// Klassifiziert die mögliche Ursache einer SMTP-Zustellfehlermeldung.
    /// </summary>
    public enum SmtpErrorKind
    {
        /// <summary>Kein zuordenbarer Grund.</summary>
        Unknown,

        /// <summary>Ratenlimitierung.</summary>
        RateLimit,

        /// <summary>Zurückweisung durch den Zielmailserver.</summary>
        MailRejected
    }
}
