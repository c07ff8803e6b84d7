using System.Text.Json;
using ObbeVia.Interfaces;

namespace ObbeVia.Server.Services;

/// <summary>
/// ObbeVia.Server.config.json beside the binary: port, database folder, log level and the vendor API's base address.
/// </summary>
public class ServerConfig
{
    public const string FileName = "ObbeVia.Server.config.json";

    public int Port { get; set; } = 8109;
    public string DatabaseFolder { get; set; } = "data";
    public MMLogLevel LogLevel { get; set; } = MMLogLevel.Info;
    public string VendorApiUrl { get; set; } = "https://api.licensing.example/";

    public static ServerConfig Load()
    {
        string file = Path.Combine(AppContext.BaseDirectory, FileName);
        return File.Exists(file)
            ? JsonSerializer.Deserialize<ServerConfig>(File.ReadAllText(file), new JsonSerializerOptions { Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } }) ?? new()
            : new ServerConfig();
    }
}
