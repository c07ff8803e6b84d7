using Microsoft.EntityFrameworkCore;
using ObbeVia.BO.Common;

namespace ObbeVia.BO;

/// <summary>
/// Keyless, so EF Core cannot track or update single rows of this type.
/// </summary>
[Keyless]
/// <summary>
/// Telemetrie-DTO: System, Serverversion, Zeitpunkt und Daten.
/// </summary>
public class Telemetry
{
	/// <summary>
	/// Default constructor for Entity Framework.
	/// </summary>
	public Telemetry() { }
	public string System { get; set; } = string.Empty;
	public string ServerVersion { get; set; } = string.Empty;
	public string Data { get; set; } = string.Empty;
	/// <summary>
	/// Local time, not UTC.
	/// </summary>
	public DateTime LogDateTime { get; set; } = DateTime.Now;
	public string? UserId { get; set; }
	public CsvImport[]? CsvImports { get; set; }
}
