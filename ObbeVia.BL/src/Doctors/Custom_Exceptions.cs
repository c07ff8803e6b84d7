/*
 * Exceptions that carry two messages, one to show the user and one technical text for diagnostics.
 */
using System;

namespace ObbeVia.BL.Doctors;

public class KimException : Exception
{
    public string UserMessage { get; }
    public string TechnicalMessage { get; }

    /// <summary>
    /// The technical message also becomes the base Exception.Message, so logs and stack traces show
    /// it while UserMessage stays separate.
    /// </summary>
    public KimException(string userMessage, string technicalMessage, Exception? innerException = null)
        : base(technicalMessage, innerException)
    {
        UserMessage = userMessage;
        TechnicalMessage = technicalMessage;
    }
}

public class LdapConnectionException : KimException
{
    /// <summary>
    /// The user-facing text is fixed to one German string, so callers supply only the technical
    /// detail and optional cause.
    /// </summary>
    public LdapConnectionException(string technicalMessage, Exception? innerException = null)
        : base("Adressverzeichnis nicht erreichbar", technicalMessage, innerException) { }
}

public class KbvColleagueSearchException : KimException
{
    /// <summary>
    /// Unlike the LDAP variant, callers choose both messages.
    /// </summary>
    public KbvColleagueSearchException(string userMessage, string technicalMessage, Exception? innerException = null)
        : base(userMessage, technicalMessage, innerException) { }
}
