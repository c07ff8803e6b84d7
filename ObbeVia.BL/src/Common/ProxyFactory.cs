/*
 * Picks one of two proxies from the shape of a path: an absolute http or https URL selects the API
 * proxy, and anything else selects the local one. Each proxy is built on first use and then shared
 * by all later calls.
 */
using ObbeVia.Interfaces;
using ObbeVia.Proxy;

namespace ObbeVia.BL.Common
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
            // ExecutionAndPublication lets only one thread run the constructor, so concurrent
            // first calls still get a single instance.
            _localProxy = new Lazy<ObbeViaNoProxy>(() => new ObbeViaNoProxy(_logService, _appState), LazyThreadSafetyMode.ExecutionAndPublication);
            _apiProxy = new Lazy<ObbeViaApiProxy>(() => new ObbeViaApiProxy(_logService, _appState), LazyThreadSafetyMode.ExecutionAndPublication);
        }

        public IObbeViaProxy GetProxy(string path)
        {
            // A null path, relative text or a drive path such as C:\data, which parses with the
            // file scheme, falls through to the local proxy.
            if (Uri.TryCreate(path, UriKind.Absolute, out Uri? uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                _logService.Log(MMLogLevel.Debug, "Verwende API-Proxy mit Server-URL: " + path);
                return _apiProxy.Value;
            }
            else
            {
                _logService.Log(MMLogLevel.Debug, "Verwende lokalen Proxy ohne Server-Verbindung");
                return _localProxy.Value;
            }
        }
    }
}
