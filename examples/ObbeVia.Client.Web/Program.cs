using System.Globalization;
using FluentValidation;
using ObbeVia.BO;
using ObbeVia.Client.Web;
using ObbeVia.Interfaces;
using ObbeVia.Proxy;
using ObbeVia.Shared;
using ObbeVia.Shared.Pages.Doctors;
using ObbeVia.Shared.Pages.Healthy;
using ObbeVia.Shared.Services;
using ObbeVia.Shared.Validators;
using ObbeVia.Win.Services;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Popups;

var builder = WebApplication.CreateBuilder(args);
// The Shared project's and the framework's files straight from the build output, in any environment.
builder.WebHost.UseStaticWebAssets();

// Does the BlazorWebView's part (AddWindowsFormsBlazorWebView in MainForm).
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

// MainForm's registrations; the folder dialog and the help window in the browser's form. Each browser window
// (circuit) renders on its own dispatcher, so the state MainForm keeps once for its window (app state, toasts, the
// proxy reading the state) is kept once per browser window: events of a shared one would reach other windows' pages.
// MainForm reads the server address and log level from the app config file; here they come from the command line
// (--ServerHostname https://localhost:8109/ [--LogDirectory DIR] [--LogLevel Debug]).
string serverHostname = builder.Configuration["ServerHostname"] ?? "";
builder.Services.AddScoped<IAppState>(_ => new AppState { ServerHostname = serverHostname });
builder.Services.AddSingleton<IFormFactor, FormFactor>();
builder.Services.AddSingleton<IFolderDialogService, BrowserFolderDialogService>();
builder.Services.AddSingleton<IOpenUrlService, OpenUrlService>();
builder.Services.AddScoped<ToastService>();
builder.Services.AddSingleton<ILogService, LogService>();
builder.Services.AddScoped<IHelpWindowService, BrowserHelpWindowService>();

builder.Services.AddScoped<IValidator<DatabaseSettings>, DatabaseSettingsValidatorFrontend>();
builder.Services.AddScoped<IValidator<ImapSettings>, ImapSettingsValidatorFrontend>();
builder.Services.AddScoped<IValidator<MailingSettings>, MailingSettingsValidatorFrontend>();
builder.Services.AddScoped<IValidator<SmtpSettings>, SmtpSettingsValidatorFrontend>();
builder.Services.AddScoped<IValidator<KimSettings>, KimSettingsValidatorFrontend>();

builder.Services.AddScoped<IObbeViaProxy, ObbeViaApiProxy>();

builder.Services.AddScoped<HealthyExams.MsCustomAdaptor>();
builder.Services.AddScoped<HealthyExams.MaCustomAdaptor>();
builder.Services.AddScoped<DoctorsExams.DoctorCustomAdaptor>();

builder.Services.AddScoped<SfDialogService>();
builder.Services.AddSyncfusionBlazor();
builder.Services.AddSingleton(typeof(ISyncfusionStringLocalizer), typeof(SyncfusionLocalizer));

CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("de-DE");

var app = builder.Build();

var logService = (LogService)app.Services.GetRequiredService<ILogService>();
logService.LogDirectory = app.Configuration["LogDirectory"];
logService.MinimumLogLevel = Enum.TryParse(app.Configuration["LogLevel"], true, out MMLogLevel logLevel) ? logLevel : MMLogLevel.Warning;
logService.AppType = "Client";

app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(ObbeVia.Shared.Layout.MainLayout).Assembly);

app.Run();
