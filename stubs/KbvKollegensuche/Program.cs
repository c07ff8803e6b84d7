// Stand-in for the KBV colleague search (FHIR practitioner search plus its KIM address lookup), which is
// not reachable here. It searches the records of a JSON file (or those handed to Start) by the query it gets.
// Start: dotnet run --project stubs/KbvKollegensuche -- --urls http://127.0.0.1:8110 records.json
// Settings: KbvKollegenUrl = http://127.0.0.1:8110/FHIR4/, KbvKollegenKimUrl = http://127.0.0.1:8110/api/kim
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;

var file = args.FirstOrDefault(a => a.EndsWith(".json"));
var records = file == null ? [] : JsonSerializer.Deserialize<List<KbvRecord>>(File.ReadAllText(file), KbvStandIn.Json) ?? [];
await KbvStandIn.Build(args.Where(a => a != file).ToArray(), records).RunAsync();

public record KbvRecord(string Id, string Title, string Given, string Family, string Street, string PostalCode, string City, List<string> Kim);

public static class KbvStandIn
{
	public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

	public static WebApplication Build(string[] args, List<KbvRecord> records)
	{
		var app = WebApplication.CreateBuilder(args).Build();
		// A distance widens the postal-code match to the region (first two digits).
		app.MapGet("/FHIR4/Practitioner", (string? family, [FromQuery(Name = "address-postalcode")] string? postalcode,
			[FromQuery(Name = "address-city")] string? city, string? distance) =>
		{
			bool wide = int.TryParse(distance, out var km) && km > 0;
			var hits = records.Where(r =>
				(string.IsNullOrEmpty(family) || r.Family.Equals(family, StringComparison.OrdinalIgnoreCase))
				&& (string.IsNullOrEmpty(postalcode) || (wide ? r.PostalCode[..2] == postalcode[..Math.Min(2, postalcode.Length)] : r.PostalCode == postalcode))
				&& (string.IsNullOrEmpty(city) || wide || r.City.Equals(city, StringComparison.OrdinalIgnoreCase)));
			return Results.Json(new
			{
				resourceType = "Bundle",
				entry = hits.Select(r => new
				{
					resource = new
					{
						resourceType = "Practitioner",
						id = r.Id,
						name = new[] { new { text = $"{r.Title} {r.Given} {r.Family}".Trim(), family = r.Family, given = new[] { r.Given } } },
						address = new[] { new { line = new[] { r.Street }, postalCode = r.PostalCode, city = r.City } }
					}
				})
			});
		});
		app.MapGet("/api/kim", (string practitioner) => records.FirstOrDefault(r => r.Id == practitioner)?.Kim ?? []);
		return app;
	}
}
