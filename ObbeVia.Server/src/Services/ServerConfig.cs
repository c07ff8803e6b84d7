using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.FileProviders;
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

    /// <summary>
    /// Adds the file as the configuration's first source, so every other source overrides its keys
    /// (Kestrel's included), and reads the settings from the whole configuration.
    /// </summary>
    public static ServerConfig Load(ConfigurationManager configuration)
    {
        configuration.Sources.Insert(0, new JsonConfigurationSource { Path = FileName, Optional = true, FileProvider = new PhysicalFileProvider(AppContext.BaseDirectory) });
        return configuration.Get<ServerConfig>() ?? new ServerConfig();
    }
}
