using System.Globalization;
using Microsoft.AspNetCore.Mvc;
using ObbeVia.BL.Common;
using ObbeVia.BO;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using ObbeVia.Server.Services;

var builder = WebApplication.CreateBuilder(args);

// ObbeVia.Server.config.json beside the binary; command line and environment may override its keys.
var config = ServerConfig.Load(builder.Configuration);
// Clients address the server as https://host:Port; the certificate comes from Kestrel:Certificates:Default.
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls($"https://*:{config.Port}");

CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("de-DE");

// A relative database folder is taken beside the binary.
string databaseFolder = Path.GetFullPath(config.DatabaseFolder, AppContext.BaseDirectory);
Directory.CreateDirectory(databaseFolder);
HealthyDataDbContext.MigrateDatabaseFile(databaseFolder);
ConfigDbContext.DatabasePath = Path.Combine(databaseFolder, "ObbeVia.config.db");
HealthyDataDbContext.DatabasePath = Path.Combine(databaseFolder, "ObbeVia.healthy.db");
DoctorsDataDbContext.DatabasePath = Path.Combine(databaseFolder, "ObbeVia.doctors.db");
AbnormalDataDbContext.DatabasePath = Path.Combine(databaseFolder, "ObbeVia.abnormal.db");
ApiManager.ApiBaseUrl = config.VendorApiUrl;

var logService = new ServerLogService(Path.Combine(databaseFolder, "logs"), config.LogLevel);
var appState = new ServerAppState { DatabaseFolder = databaseFolder };

builder.Services.AddSingleton<TokenService>();
builder.Services.AddSingleton<ILogService>(logService);
builder.Services.AddSingleton<IAppState>(appState);
builder.Services.AddHostedService<LicenseRefreshService>();
// The BO classes' [Required] attributes are for the screens' edit forms; the actions take whole settings as they are.
builder.Services.AddControllers().ConfigureApiBehaviorOptions(options => options.SuppressModelStateInvalidFilter = true);
builder.Services.AddRazorPages(options => options.RootDirectory = "/src/Pages");

var app = builder.Build();

// Databases are migrated while the settings load; without stored settings the server starts with empty ones.
var settings = await new SettingsManager(logService, appState).LoadSettings() ?? new Settings();
settings.DatabaseSettings.DatabaseFolder = databaseFolder;
settings.EnsureTypedSettingsLists();
appState.Settings = settings;
LicenseManager.Initialize(logService, appState);
await LicenseManager.GetLicensesAsync(settings.DatabaseSettings.PracticeMailAddress);
appState.IsConnected = true;
logService.Log(MMLogLevel.Info, $"ObbeVia-Server gestartet, Datenbankordner {databaseFolder}");

app.UseExceptionHandler("/Error");
app.UseStaticFiles();
app.MapGet("/", () => Results.Redirect("/ServerStatus"));
app.MapControllers();
app.MapRazorPages();
app.Run();
