// Stand-in for the vendor's web API (licences, demo licences, practice e-mail, telemetry, update info), which is
// not reachable here. It refuses every request: no licence is ever granted.
// Start: dotnet run --project stubs/VendorApi -- --urls http://127.0.0.1:8111
// and set "VendorApiUrl": "http://127.0.0.1:8111/" in ObbeVia.Server.config.json.
await VendorApiStandIn.Build(args).RunAsync();

public static class VendorApiStandIn
{
	public static WebApplication Build(string[] args)
	{
		var app = WebApplication.CreateBuilder(args).Build();
		app.Run(context =>
		{
			context.Response.StatusCode = StatusCodes.Status403Forbidden;
			return context.Response.WriteAsJsonAsync(new { error = "Keine Berechtigung." });
		});
		return app;
	}
}
