using System.Net.Http;

namespace ObbeVia.Anmeldung;

/// <summary>
/// Creates the HttpClient for calls to the ObbeVia.Server.
/// </summary>
public static class HttpClientHelper
{
    public static HttpClient CreateHttpClient(int timeoutSeconds = 100) =>
        new() { Timeout = TimeSpan.FromSeconds(timeoutSeconds) };
}
