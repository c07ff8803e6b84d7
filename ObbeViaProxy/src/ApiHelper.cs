using System.Text.RegularExpressions;

namespace ObbeVia.Proxy;

public static class ApiHelper
{
    /// <summary>
    /// Port of the server when none is typed (ObbeVia.Server.config.json, key Port).
    /// </summary>
    public const int DefaultPort = 8109;

    private static readonly Regex ServerAddress = new(@"^(?<scheme>https?)://(?<host>[a-z0-9.-]+)(?::(?<port>\d{1,5}))?(?<path>/.*)?$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// Normalizes a typed server address: "server" becomes "https://server:8109" (https and port 8109
    /// when missing, lower-case scheme and host, no trailing slash). Returns null when the text is no
    /// server address the validators accept.
    /// </summary>
    public static string? ValidateAndCorrectServerHost(string? address)
    {
        var text = address?.Trim();
        if (string.IsNullOrEmpty(text))
            return null;
        if (!text.Contains("://"))
            text = "https://" + text;

        var match = ServerAddress.Match(text);
        if (!match.Success)
            return null;

        var host = match.Groups["host"].Value.ToLowerInvariant();
        if (Uri.CheckHostName(host) is not (UriHostNameType.Dns or UriHostNameType.IPv4))
            return null;

        var port = DefaultPort;
        if (match.Groups["port"].Success && (!int.TryParse(match.Groups["port"].Value, out port) || port is < 1 or > 65535))
            return null;

        return $"{match.Groups["scheme"].Value.ToLowerInvariant()}://{host}:{port}{match.Groups["path"].Value.TrimEnd('/')}";
    }
}
