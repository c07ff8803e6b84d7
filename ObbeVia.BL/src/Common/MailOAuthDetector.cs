using ObbeVia.BO;

namespace ObbeVia.BL.Common;

/// <summary>
/// Erkennt, ob ein IMAP-/SMTP-Konto ein Microsoft-Postfach ist, und wertet die Ausnahme eines fehlgeschlagenen
/// Anmeldeversuchs aus: Sie kann auf eine fehlgeschlagene Anmeldung oder auf eine im Konto abgeschaltete
/// Basic Auth hinweisen.
/// </summary>
public static class MailOAuthDetector
{
    /// <summary>
    /// Fragments are lower case because the text is lowered first; "535" and "534" are SMTP reply
    /// codes and can also match unrelated digits.
    /// </summary>
    private static readonly string[] AuthenticationFailureFragments =
    {
        "authenticationfailed", "authentication failed", "authenticate failed",
        "authentication unsuccessful", "invalid credentials", "login failed",
        "535", "534", "invalid username or password"
    };

    private static readonly string[] BasicAuthDisabledFragments =
    {
        "basic authentication is disabled", "basic authentication is not supported",
        "smtpclientauthentication is disabled", "auth not supported", "authenticate not supported"
    };

    public static bool LooksLikeMicrosoft(string? host, string? userName) =>
        MailSettingsExtensions.LooksLikeMicrosoftMailbox(host, userName);

    /// <summary>Deutet die Ausnahme auf eine fehlgeschlagene Anmeldung hin?</summary>
    public static bool IsAuthenticationFailure(Exception? ex) => ContainsAny(ex, AuthenticationFailureFragments);

    /// <summary>Enthält die Ausnahme den Hinweis, dass für das Konto Basic Auth abgeschaltet ist?</summary>
    public static bool IsBasicAuthDisabled(Exception? ex) => ContainsAny(ex, BasicAuthDisabledFragments);

    private static bool ContainsAny(Exception? ex, string[] fragments)
    {
        if (ex is null) return false;
        // Matching runs over ex.ToString(), which includes inner exceptions and stack traces, so a
        // message nested in a wrapped exception is still found.
        var haystack = ex.ToString().ToLowerInvariant();
        return fragments.Any(f => haystack.Contains(f, StringComparison.Ordinal));
    }
}
