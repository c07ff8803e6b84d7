using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace ObbeVia.Client.Web.Tests;

/// <summary>
/// The Win client's start in the stand-in host of its WebView2 (examples/ObbeVia.Client.Web): the host page, and
/// for every screen the Main router can open, the services it injects from MainForm's registrations.
/// </summary>
public class ClientStartTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
	[Fact]
	public async Task HostPageIsServed_AndEveryScreensServicesResolve()
	{
		var response = await factory.CreateClient().GetAsync("/");
		response.EnsureSuccessStatusCode();
		string page = await response.Content.ReadAsStringAsync();
		Assert.Contains("<!--Blazor:", page);
		Assert.Contains("_framework/blazor.web.js", page);

		var screens = typeof(ObbeVia.Shared.Layout.MainLayout).Assembly.GetTypes()
			.Where(t => t.IsDefined(typeof(RouteAttribute))).ToList();
		Assert.NotEmpty(screens);
		using var scope = factory.Services.CreateScope();
		foreach (var screen in screens)
			for (var type = screen; type != typeof(ComponentBase) && type != null; type = type.BaseType)
				foreach (var injected in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(p => p.IsDefined(typeof(InjectAttribute))))
					Assert.True(scope.ServiceProvider.GetService(injected.PropertyType) != null, $"{screen.FullName}.{injected.Name} ({injected.PropertyType.Name})");
	}
}
