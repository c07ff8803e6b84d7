/*
 * Builds the main window and the app's dependency-injection container. The constructor first
 * checks that a WebView2 runtime is present and ends the process if not. It then registers the
 * services, makes German the default culture and builds the provider. Next it reads the server
 * address and log level from the local JSON config into AppState and the file logger. Only after
 * that does it create the controls and mount the Main component in the web view. An update check
 * starts in the background without being awaited. OnLoad restores the window bounds saved by
 * WindowStateService, and OnFormClosing stores them.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Dynamic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using FluentValidation;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using ObbeVia.Proxy;
using ObbeVia.Shared;
using ObbeVia.Shared.Pages.Doctors;
using ObbeVia.Shared.Pages.Healthy;
using ObbeVia.Shared.Services;
using ObbeVia.Shared.Validators;
using ObbeVia.Win.Services;
using Microsoft.AspNetCore.Components.WebView.WindowsForms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Popups;
using Syncfusion.Licensing;

namespace ObbeVia.Win;

public class MainForm : Form
{
    /// <summary>
    /// CheckForUpdateAsync expects this file to hold a JSON object with the string properties
    /// "Version" and "URL".
    /// </summary>
    private const string UpdateInfoUrl = "https://updates.example/update.info";

    private IContainer? components = null;
    private BlazorWebView blazorWebView1;
    internal FolderBrowserDialog folderDlg;

    /// <summary>
    /// Built once in the constructor and handed to the web view, so Blazor components resolve the
    /// same singletons as this form.
    /// </summary>
    private ServiceProvider ServiceProvider { get; set; }

    /// <summary>The app's log, for exceptions that reach Program's handlers.</summary>
    internal ILogService? Logger => ServiceProvider.GetService<ILogService>();

    /// <summary>
    /// Resolved right after the provider is built, so it is the same singleton instance the Blazor
    /// components receive.
    /// </summary>
    private IAppState AppState { get; set; }

    public MainForm()
    {
        // Ohne WebView2-Runtime kann die Oberfläche nicht angezeigt werden
        try
        {
            // An empty version string means no installed runtime was found, and an exception from
            // the check itself goes to the catch below. Both paths copy the download address to
            // the clipboard, explain the problem and end the process.
            if (string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString(null, null)))
            {
                Clipboard.SetText("https://developer.microsoft.com/microsoft-edge/webview2/");
                MessageBox.Show("Die WebView2-Runtime ist nicht installiert. Diese wird für die Anzeige der Benutzeroberfläche benötigt.\n\nBitte installieren Sie die WebView2-Runtime von Microsoft und starten Sie ObbeVia neu.\n\nDownload: https://developer.microsoft.com/microsoft-edge/webview2/\n\nDie Downloadadresse wurde in die Zwischenablage kopiert.",
                    "Fehlende Komponente", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Exit ends the process here, so the rest of the constructor never runs without a
                // runtime.
                Environment.Exit(0);
                return;
            }
        }
        catch (Exception ex)
        {
            Clipboard.SetText("https://developer.microsoft.com/microsoft-edge/webview2/");
            MessageBox.Show("Fehler bei der Überprüfung der WebView2-Runtime: " + ex.Message + "\n\nBitte installieren Sie die WebView2-Runtime von Microsoft und starten Sie ObbeVia neu.\n\nDownload: https://developer.microsoft.com/microsoft-edge/webview2/\n\nDie Downloadadresse wurde in die Zwischenablage kopiert.",
                "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Environment.Exit(0);
            return;
        }

        var services = new ServiceCollection();
        services.AddLogging(logging =>
        {
            // Lets Trace-level diagnostics from the web view category through the logging filter.
            logging.AddFilter("Microsoft.AspNetCore.Components.WebView", LogLevel.Trace);
        });
        services.AddWindowsFormsBlazorWebView();

        // Registers this running instance, so resolving MainForm from the provider returns the
        // open window instead of creating a new one.
        services.AddSingleton<MainForm>(this);
        services.AddSingleton<IAppState, Services.AppState>();
        services.AddSingleton<IFormFactor, FormFactor>();
        services.AddSingleton<IFolderDialogService, FolderDialogService>();
        services.AddSingleton<IOpenUrlService, OpenUrlService>();
        services.AddSingleton<ToastService>();
        services.AddSingleton<ILogService, LogService>();
        services.AddSingleton<IHelpWindowService, HelpWindowService>();

        // These validators are scoped, so each DI scope gets its own instance instead of sharing
        // one.
        services.AddScoped<IValidator<DatabaseSettings>, DatabaseSettingsValidatorFrontend>();
        services.AddScoped<IValidator<ImapSettings>, ImapSettingsValidatorFrontend>();
        services.AddScoped<IValidator<MailingSettings>, MailingSettingsValidatorFrontend>();
        services.AddScoped<IValidator<SmtpSettings>, SmtpSettingsValidatorFrontend>();
        services.AddScoped<IValidator<KimSettings>, KimSettingsValidatorFrontend>();

        services.AddSingleton<IObbeViaProxy, ObbeViaApiProxy>();

        services.AddScoped<HealthyExams.MsCustomAdaptor>();
        services.AddScoped<HealthyExams.MaCustomAdaptor>();
        services.AddScoped<DoctorsExams.DoctorCustomAdaptor>();

        string licenseKey = "U1dWA1HIL4hIFi7EASRNNhHNT2aARB==";
        SyncfusionLicenseProvider.RegisterLicense(Encoding.UTF8.GetString(Convert.FromBase64String(licenseKey)));

        services.AddScoped<SfDialogService>();
        services.AddSyncfusionBlazor();
        // Syncfusion components take their UI texts from this localizer.
        services.AddSingleton(typeof(ISyncfusionStringLocalizer), typeof(SyncfusionLocalizer));

        // Sets German as the default culture for the app's threads, so numbers and dates use de-DE
        // formatting.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
        CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("de-DE");

        // All registrations must be made before this point, because the built provider does not
        // pick up later additions to the collection.
        ServiceProvider = services.BuildServiceProvider();
        AppState = ServiceProvider.GetService<IAppState>()!;

        // Einstellungen aus der lokalen Konfigurationsdatei lesen
        string configFile = FolderDialogService.GetAppConfigFilenameStatic();
        // The log files go into the same folder as the config file.
        string? logDirectory = Path.GetDirectoryName(configFile);
        bool hasValidServer = false;
        // These defaults stay in effect when the config file is missing or the keys are absent.
        MMLogLevel logLevel = MMLogLevel.Warning;

        if (File.Exists(configFile))
        {
            // Produces a dictionary of the top-level JSON properties. Keys are then looked up
            // exactly as written through ContainsKey.
            var config = JsonSerializer.Deserialize<ExpandoObject>(File.ReadAllText(configFile),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) as IDictionary<string, object?>;

            if (config != null)
            {
                string serverHostname = config.ContainsKey("ServerHostname")
                    ? config["ServerHostname"]?.ToString() ?? string.Empty
                    : string.Empty;

                if (serverHostname != "")
                {
                    // Only an absolute URI with an http or https scheme counts. A bare host name
                    // with no scheme is not absolute, and an ftp address has the wrong scheme, so
                    // both leave ServerHostname unchanged.
                    hasValidServer = Uri.TryCreate(serverHostname, UriKind.Absolute, out Uri? uri)
                        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
                    if (hasValidServer)
                        AppState.ServerHostname = serverHostname;
                }

                string logLevelText = config.ContainsKey("LogLevel")
                    ? config["LogLevel"]?.ToString() ?? string.Empty
                    : string.Empty;

                // Matching ignores case, so "info" gives MMLogLevel.Info. An empty or unknown text
                // fails to parse, and the level falls back to Warning.
                if (!Enum.TryParse(logLevelText, true, out logLevel))
                    logLevel = MMLogLevel.Warning;
            }
        }

        ILogService? logService = ServiceProvider.GetService<ILogService>();
        // Only the concrete LogService exposes directory, level and app type. They are set before
        // the first entry below, so that entry already uses them. AppType is "Client" only when a
        // valid server address was found.
        if (logService is LogService fileLogService)
        {
            fileLogService.LogDirectory = logDirectory;
            fileLogService.MinimumLogLevel = logLevel;
            fileLogService.AppType = hasValidServer ? "Client" : "";
        }
        logService?.Log(MMLogLevel.Info, "Programm gestartet", null);

        // Creates blazorWebView1, which must exist before the host page, services and root
        // component are assigned below.
        InitializeComponent();

        blazorWebView1.HostPage = @"wwwroot\index.html";
        blazorWebView1.Services = ServiceProvider;
        blazorWebView1.RootComponents.Add<Main>("#app");

        blazorWebView1.BlazorWebViewInitialized += (s, e) =>
        {
            WebView2 webView = blazorWebView1.WebView;
            // The core may already exist when this event fires. In that case, the context menu and
            // autofill settings are applied at once; otherwise they wait for
            // CoreWebView2InitializationCompleted.
            if (webView != null && webView.CoreWebView2 != null)
            {
                webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = true;
                webView.CoreWebView2.Settings.IsGeneralAutofillEnabled = false;
                webView.CoreWebView2.Settings.IsPasswordAutosaveEnabled = false;
                return;
            }

            webView!.CoreWebView2InitializationCompleted += (sender, args) =>
            {
                if (webView.CoreWebView2 != null)
                {
                    webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = true;
                    webView.CoreWebView2.Settings.IsGeneralAutofillEnabled = false;
                    webView.CoreWebView2.Settings.IsPasswordAutosaveEnabled = false;
                }
            };
        };

        // Not awaited, so the window opens without waiting for the network. Failures are caught
        // inside the method.
        _ = CheckForUpdateAsync();
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        // Returns null when no window state has been saved, and the form then keeps its default
        // size and position.
        WindowStateService.WindowStateData? state = WindowStateService.Load();
        if (state == null)
            return;

        // Bounds smaller than 300 by 200 are ignored. For example, a saved size of 250 by 400
        // leaves the default size and position.
        if (state.Width >= 300 && state.Height >= 200)
        {
            Rectangle bounds = new Rectangle(state.X, state.Y, state.Width, state.Height);
            // Skips bounds that would lie off every screen, for example after a monitor has been
            // disconnected.
            if (WindowStateService.IsVisibleOnAnyScreen(bounds))
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = bounds;
            }
        }

        // This is applied even when the bounds were rejected. When the bounds were accepted, they
        // become the size used after un-maximizing.
        if (state.Maximized)
            WindowState = FormWindowState.Maximized;
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        base.OnFormClosing(e);

        bool maximized = WindowState == FormWindowState.Maximized;
        // When maximized or minimized, Bounds describes that state, so RestoreBounds supplies the
        // normal-size rectangle. A minimized window is saved as not maximized.
        Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;

        WindowStateService.Save(new WindowStateService.WindowStateData
        {
            X = bounds.X,
            Y = bounds.Y,
            Width = bounds.Width,
            Height = bounds.Height,
            Maximized = maximized
        });
    }

    /// <summary>
    /// Fetches the update info, compares its version with the assembly version, and offers to open
    /// the update page when a newer one exists. Any network, JSON or missing-property failure ends
    /// the check without a message.
    /// </summary>
    private async Task CheckForUpdateAsync()
    {
        try
        {
            using var http = new HttpClient();
            string content = await http.GetStringAsync(UpdateInfoUrl);
            content = content.Trim();

            try
            {
                using JsonDocument document = JsonDocument.Parse(content);
                JsonElement root = document.RootElement;
                // GetProperty throws when "Version" or "URL" is missing, which falls into the
                // inner catch.
                string? versionText = root.GetProperty("Version").GetString();
                string? updateUrl = root.GetProperty("URL").GetString();

                if (!Version.TryParse(versionText, out Version? latestVersion))
                    return;

                Version? currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
                if (currentVersion == null || latestVersion <= currentVersion)
                    return;

                DialogResult result = MessageBox.Show(
                    $"Eine neue Version ({latestVersion}) ist verfügbar!\nIhre Version: {currentVersion}\n\nMöchten Sie die Update-Seite jetzt öffnen?",
                    "Update verfügbar", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

                if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(updateUrl))
                {
                    try
                    {
                        // With shell execution on, the URL opens in the default browser.
                        Process.Start(new ProcessStartInfo { FileName = updateUrl, UseShellExecute = true });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Die Update-Seite konnte nicht geöffnet werden: " + ex.Message);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        catch (Exception)
        {
        }
    }

    protected override void Dispose(bool disposing)
    {
        // components stays null because InitializeComponent creates no container. The web view, as
        // a child control, is disposed through base.Dispose.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
        blazorWebView1 = new BlazorWebView();
        folderDlg = new FolderBrowserDialog();
        SuspendLayout();
        // 
        // blazorWebView1
        // 
        blazorWebView1.Dock = DockStyle.Fill;
        blazorWebView1.Location = new Point(0, 0);
        blazorWebView1.Name = "blazorWebView1";
        blazorWebView1.Size = new Size(1204, 761);
        blazorWebView1.TabIndex = 0;
        blazorWebView1.Text = "blazorWebView1";
        // 
        // MainForm
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(1204, 761);
        Controls.Add(blazorWebView1);
        Icon = (Icon)resources.GetObject("$this.Icon")!;
        Name = "MainForm";
        Text = "ObbeVia";
        ResumeLayout(false);
    }
}
