/*
 * Starts the vendor API app on one free loopback port and the real server on another, passing the
 * vendor URL to the server as VendorApiUrl. The server runs on Kestrel with a new, empty temporary
 * database folder. Tests reach it through Proxy, which takes the server address from ClientState,
 * or through Http for raw calls. ServerState returns the server's own IAppState from its service
 * container.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using ObbeVia.Interfaces;
using ObbeVia.Proxy;

namespace ObbeVia.Tests.Server;

/// <summary>
/// The real server on a loopback port with a fresh database folder, the vendor API stand-in beside it,
/// and an ObbeViaApiProxy pointed at the server as a client would be.
/// </summary>
public sealed class ServerFixture : IDisposable
{
	private readonly string _folder = Directory.CreateTempSubdirectory("obbevia-server-").FullName;
	private readonly Microsoft.AspNetCore.Builder.WebApplication _vendorApi;
	private readonly WebApplicationFactory<ObbeVia.Server.Services.ServerAppState> _factory;

	public string BaseUrl { get; }
	public HttpClient Http { get; }
	public TestAppState ClientState { get; }
	public ObbeViaApiProxy Proxy { get; }
	public IAppState ServerState => _factory.Services.GetRequiredService<IAppState>();

	public ServerFixture()
	{
		string vendorUrl = $"http://127.0.0.1:{FreePort.Next()}";
		_vendorApi = VendorApiStandIn.Build(["--urls", vendorUrl]);
		// The vendor app must be listening before the server starts calling its URL.
		_vendorApi.StartAsync().GetAwaiter().GetResult();

		int port = FreePort.Next();
		BaseUrl = $"http://127.0.0.1:{port}";
		_factory = new WebApplicationFactory<ObbeVia.Server.Services.ServerAppState>().WithWebHostBuilder(b => b
			.UseSetting("urls", BaseUrl)
			.UseSetting("DatabaseFolder", _folder)
			.UseSetting("VendorApiUrl", vendorUrl + "/"));
		// Listening on a real port lets the proxy reach the server at BaseUrl, the way an outside
		// client would.
		_factory.UseKestrel(port);
		_factory.StartServer();

		Http = new HttpClient { BaseAddress = new Uri(BaseUrl + "/api/ObbeVia/") };
		ClientState = new TestAppState(_folder) { ServerHostname = BaseUrl };
		Proxy = new ObbeViaApiProxy(new TestLog(), ClientState);
	}

	public void Dispose()
	{
		_factory.Dispose();
		_vendorApi.StopAsync().GetAwaiter().GetResult();
		// Pooled SQLite connections can keep the database files open, so the pools are cleared
		// before the folder is deleted.
		Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
		Directory.Delete(_folder, true);
	}
}
