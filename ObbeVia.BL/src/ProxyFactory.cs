/*
 * Chooses between the server-backed API proxy and the in-process local proxy from a configured
 * path. Each proxy is created at most once per factory through Lazy, so repeated calls return the
 * same instance.
 */
using System;
using ObbeVia.Interfaces;
using ObbeVia.BL;
using ObbeVia.Proxy;

namespace ObbeVia.BL
{
    public class ProxyFactory
    {
        private readonly ILogService _logService;
        private readonly IAppState _appState;
        private readonly Lazy<ObbeViaNoProxy> _localProxy;
        private readonly Lazy<ObbeViaApiProxy> _apiProxy;

        public ProxyFactory(ILogService logService, IAppState appState)
        {
            _logService = logService;
            _appState = appState;

            _localProxy = new Lazy<ObbeViaNoProxy>(() => new ObbeViaNoProxy(_logService, _appState));
            _apiProxy = new Lazy<ObbeViaApiProxy>(() => new ObbeViaApiProxy(_logService, _appState));
        }

        public IObbeViaProxy GetProxy(string path)
        {
            // HTTP-String in gültigen URI umwandeln, mit korrektem Schema
            if (Uri.TryCreate(path, UriKind.Absolute, out Uri? baseUri) &&
                (baseUri.Scheme == Uri.UriSchemeHttp || baseUri.Scheme == Uri.UriSchemeHttps))
            {
                _logService.Log(MMLogLevel.Info, "Verwende API-Proxy mit Server-URL: " + path, null);
                return _apiProxy.Value;
            }
            else
            {
                _logService.Log(MMLogLevel.Info, "Verwende lokalen Proxy ohne Server-Verbindung", null);
                return _localProxy.Value;
            }
        }
    }
}
