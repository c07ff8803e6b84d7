/*
 * Runs the tray-resident side of the program. The constructor reads command-line flags, loads the
 * configuration or asks for it (exiting with code 1 if none is valid), builds the notify-icon
 * menu, registers the global hotkey and the clipboard listener, and starts an unawaited server
 * health and update check. Three triggers lead into ShowInputForm: the hotkey (window messages
 * reach the GlobalHotKey in _globalHotKey through HotKeyMessageFilter), a tray double-click, and
 * clipboard text that matches an ID pattern. ShowInputForm keeps one InputForm in _inputForm and
 * reuses it while it is open, but gives way to any open ConfigForm. ShowConfig compares settings
 * before and after the dialog and rewires only the parts whose values changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using ObbeVia.Anmeldung.MammaSoft;

namespace ObbeVia.Anmeldung;

/// <summary>
/// NotifyIcon, shortcut key registration and mail form display
/// </summary>
public class ObbeViaApplicationContext : ApplicationContext
{

    /// <summary>
    /// NotifyIcon instance
    /// </summary>
    private readonly NotifyIcon _notifyIcon;

    /// <summary>
    /// Current mail form instance
    /// </summary>
    private InputForm _inputForm;

    /// <summary>
    /// Context menu strip reference, used for dynamic updates
    /// </summary>
    private ContextMenuStrip? _contextMenu = null;

    /// <summary>
    /// Available update version
    /// </summary>
    public static string? AvailableUpdateVersion { get; private set; }

    /// <summary>
    /// Checks if the debug mode is available
    /// </summary>
    private static bool IsDebugModeAvailable =>
        (AppConfig.ScreeningSystem == "QuadeNo" && AppConfig.Ocr) ||
        EmailRecognitionManager.IsEnabled;

    /// <summary>
    /// Globaler Hotkey-Manager
    /// </summary>
    private GlobalHotKey _globalHotKey;

    /// <summary>
    /// Constant for the shortcut key ID, must be compatible with InputForm.cs
    /// </summary>
    private readonly int HOTKEY_ID = 9000;

    // Win32-Konstanten für ShowWindow
    const int SW_RESTORE = 9;  // Fenster wiederherstellen, falls minimiert
    const int SW_SHOWNOACTIVATE = 4; // Fenster anzeigen ohne den Fokus zu wechseln

    /// <summary>
    /// Win32 imports used by ForceForegroundWindow to restore, flash and activate a form outside
    /// the normal WinForms focus calls.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool IsIconic(IntPtr hWnd);
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool FlashWindow(IntPtr hwnd, bool bInvert);

    /// <summary>
    /// Constructor for ObbeViaApplicationContext
    /// </summary>
    public ObbeViaApplicationContext()
    {
        // Kommandozeilenparameter auswerten
        string[] args = Environment.GetCommandLineArgs();
        // Only the first real argument is checked for /config, so it must come directly after the
        // executable path; TryRestartAsAdmin passes it in exactly that position.
        bool configMode = args.Length > 1 && args[1].Equals("/config", StringComparison.OrdinalIgnoreCase);
        // Unlike /config, /debugocr is accepted in any position, because Any scans every element,
        // including args[0], which is the executable path.
        QuadeNo.ScreenRecognitionManager.IsDebugModeEnabled = args.Length > 1 && args.Any(static a => a.Equals("/debugocr", StringComparison.OrdinalIgnoreCase));
        // When RunningInProgramFiles is true, logs go to an ObbeVia subfolder of the machine-wide
        // common application data folder; otherwise they go to the application's base directory.
        LogService.LogDirectory = AppConfig.RunningInProgramFiles() ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ObbeVia") : AppDomain.CurrentDomain.BaseDirectory;
        if (!Directory.Exists(LogService.LogDirectory))
        {
            // The folder is created here, before the first LogService.Log call in this
            // constructor.
            Directory.CreateDirectory(LogService.LogDirectory);
        }

        // Load configuration first
        if (!AppConfig.LoadConfiguration())
        {
            // If ShowConfig triggers an elevated restart, it returns without showing the dialog,
            // so the validation below then decides whether this process exits.
            LogService.Log(MMLogLevel.Info, "Konfiguration konnte nicht geladen werden. Konfigfenster anzeigen.");
            ShowConfig();
            // After configuration close, check again
            if (!(AppConfig.ValidateConfiguration()))
            {
                LogService.Log(MMLogLevel.Warning, "Keine gültige Konfiguration gespeichert. Programmende.");
                // Environment.Exit ends the whole process at once. This constructor runs while
                // Program.Main is still building the argument for Application.Run, so the message
                // loop never starts.
                Environment.Exit(1);
            }
        }

        // Called on every start, once the load-or-configure step above has succeeded.
        AppConfig.ApplyVersionMigrations();

        // The icon is looked up under the key ObbeViaIco in this resource set; if the lookup
        // yields null, the notify icon falls back to the system application icon.
        var resources = new ResourceManager("ObbeVia.Anmeldung.ObbeVia", System.Reflection.Assembly.GetExecutingAssembly());

        // With HideConfig set, the menu holds only Beenden: no Konfiguration entry, no Debug-Modus
        // toggle and no separator.
        if (!AppConfig.HideConfig)
        {
            // Create context menu
            _contextMenu = new ContextMenuStrip();
            _contextMenu.Items.Add("Konfiguration", null, ShowConfig);

            if (IsDebugModeAvailable)
            {
                // The check mark starts from the /debugocr flag read above; ToggleDebugMode keeps
                // it in sync afterwards.
                ToolStripMenuItem debugItem = new ToolStripMenuItem("Debug-Modus", null, ToggleDebugMode)
                {
                    Checked = QuadeNo.ScreenRecognitionManager.IsDebugModeEnabled
                };
                _contextMenu.Items.Add(debugItem);
            }

            // In WinForms, adding the text "-" creates a ToolStripSeparator; UpdateContextMenu
            // later searches for this separator to place Debug-Modus just before it.
            _contextMenu.Items.Add("-");
        }

        // The menu is still null only when HideConfig skipped the block above.
        _contextMenu ??= new ContextMenuStrip();
        // ExitThread ends the message loop through ExitThreadCore, which hides the icon, disposes
        // the hotkey and stops clipboard monitoring when it is enabled.
        _contextMenu.Items.Add("Beenden", null, (s, e) => ExitThread());

        // Initialize NotifyIcon
        _notifyIcon = new NotifyIcon
        {
            Icon = (System.Drawing.Icon?)resources.GetObject("ObbeViaIco") ??
                  System.Drawing.SystemIcons.Application,
            Visible = true,
            Text = "ObbeVia Anmeldung",
            ContextMenuStrip = _contextMenu
        };

        // Double-clicking the tray icon either activates an open ConfigForm or opens an empty
        // InputForm.
        _notifyIcon.DoubleClick += _notifyIcon_DoubleClick;

        // if /config parameter is set, show configuration form
        if (configMode)
        {
            // In /config mode, which TryRestartAsAdmin uses after elevation, the dialog opens
            // right away; if the user leaves it without a valid configuration, the process exits.
            LogService.Log(MMLogLevel.Info, "Konfiguration wegen /config anzeigen.");
            ShowConfig();
            // After configuration close, check again
            if (!(AppConfig.ValidateConfiguration()))
            {
                LogService.Log(MMLogLevel.Warning, "Keine gültige Konfiguration gespeichert. Programmende.");
                Environment.Exit(1);
            }
        }

        // Register hotkey
        RegisterGlobalHotKey();

        // Warm-up is deferred to the first idle event after Application.Run starts, so it runs
        // only once the message loop is processing messages.
        Application.Idle += OnStartupIdleWarmUp;

        // The subscription follows the loaded setting; if the setting changes later, ShowConfig
        // adds or removes the handler.
        if (AppConfig.ClipboardMonitoring)
        {
            // ShowConfig above may have attached it already; removing first keeps it attached once.
            ClipboardMonitor.OnClipboardContentChanged -= OnClipboardContentChanged;
            ClipboardMonitor.OnClipboardContentChanged += OnClipboardContentChanged;
        }

        // Auto-Run nach dem Laden der Konfiguration einmalig prüfen und ausführen
        if (AppConfig.Autorun)
        {
            // Called with applyNow false at startup, whereas ShowConfig calls it with applyNow
            // true when Autorun is toggled.
            AppConfig.UpdateAutorunSetting(false);
        }

        // add hot key message filter
        Application.AddMessageFilter(new HotKeyMessageFilter(this));

        // The discarded task lets the constructor return while the check runs; CheckConnection
        // catches its own exceptions and reports them in message boxes.
        _ = CheckConnection();
    }

    /// <summary>
    /// Queries the server's health endpoint and compares versions: only major and minor must match
    /// the server, and the build number matters only for the update lookup, whose result is stored
    /// in AvailableUpdateVersion.
    /// </summary>
    private async System.Threading.Tasks.Task CheckConnection()
    {
        try
        {
            // BaseApiUrl is resolved from Host only while it is still empty, and is skipped while
            // an initialization is already in progress.
            if (string.IsNullOrEmpty(AppConfig.BaseApiUrl) && !string.IsNullOrEmpty(AppConfig.Host) && !AppConfig.IsInitializingBaseApiUrl)
            {
                await AppConfig.InitializeBaseApiUrlAsync();
            }

            string serverUrl = string.IsNullOrEmpty(AppConfig.BaseApiUrl) 
                ? (AppConfig.Host?.TrimEnd('/') ?? "http://localhost:8109")
                : AppConfig.BaseApiUrl.Replace("/api", "");

            string healthUrl = serverUrl + "/api/ObbeVia/healthCheck";

            // One client with a 10-second timeout serves both the health request and the updates
            // request.
            using (var httpClient = HttpClientHelper.CreateHttpClient(timeoutSeconds: 10))
            {
                var response = await httpClient.GetAsync(healthUrl);
                // A non-success status shows an error and skips the version and update checks
                // entirely.
                if (!response.IsSuccessStatusCode)
                {
                    MessageBox.Show("Der ObbeVia.Server ist nicht erreichbar.\nURL: " + healthUrl,
                        "Verbindungsfehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var json = await response.Content.ReadAsStringAsync();
                var doc = System.Text.Json.JsonDocument.Parse(json);
                var root = doc.RootElement;

                // GetProperty throws KeyNotFoundException when status or version is missing; the
                // outer catch then shows it as a connection error.
                string status = root.GetProperty("status").GetString() ?? "";
                string serverVersion = root.GetProperty("version").GetString() ?? "";

                if (!status.Equals("healthy", StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show("Der ObbeVia.Server scheint nicht korrekt konfiguriert zu sein.\nBitte wenden Sie sich an Ihren Administrator.\nStatus: " + status,
                        "Serverstatus", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Version check
                var clientVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // Without a server version the method returns silently, so no update lookup is
                // made either.
                if (clientVersion == null || string.IsNullOrEmpty(serverVersion))
                {
                    return;
                }

                var parts = serverVersion.Split('.');
                if (parts.Length < 2)
                {
                    return;
                }

                // A non-numeric part becomes -1, which never equals the client's component, so it
                // always counts as a mismatch. Example: server "2.4.11" against client 2.4.x gives
                // 2 = 2 and 4 = 4, so there is no warning.
                int serverMajor = int.TryParse(parts[0], out int major) ? major : -1;
                int serverMinor = int.TryParse(parts[1], out int minor) ? minor : -1;

                // A mismatch only warns; the update lookup below still runs.
                if (clientVersion.Major != serverMajor || clientVersion.Minor != serverMinor)
                {
                    MessageBox.Show($"Die Version von ObbeVia.Anmeldung ({clientVersion}) stimmt nicht mit der Serverversion ({serverVersion}) überein.\nBitte aktualisieren Sie Ihre Anwendung oder wenden Sie sich an den Administrator.",
                        "Versionskonflikt", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                
                // Update Check 
                try 
                {
                    // This has its own try/catch, so a failing update query is only logged and
                    // never raises the outer connection-error box.
                    string updatesUrl = serverUrl + "/api/ObbeVia/updates";
                    var updateResponse = await httpClient.GetAsync(updatesUrl);
                    if (updateResponse.IsSuccessStatusCode) 
                    {
                        var updatesJson = await updateResponse.Content.ReadAsStringAsync();
                        var updatesDoc = System.Text.Json.JsonDocument.Parse(updatesJson);
                        var updatesRoot = updatesDoc.RootElement;
                        
                        // Expects JSON shaped like {"versions":{"Anmeldung":"x.y.z"}}; if either
                        // property is missing, AvailableUpdateVersion keeps its previous value.
                        if (updatesRoot.TryGetProperty("versions", out var versions) && 
                            versions.TryGetProperty("Anmeldung", out var anmeldungVer))
                        {
                            var serverAnmeldungVersion = anmeldungVer.GetString() ?? "";
                            if (!string.IsNullOrEmpty(serverAnmeldungVersion))
                            {
                                // semantic comparison of two strings, e.g. 2.4.11 > 2.4.8
                                var updateParts = serverAnmeldungVersion.Split('.');
                                // A version with fewer than three dot-separated parts also leaves
                                // AvailableUpdateVersion unchanged.
                                if (updateParts.Length >= 3)
                                {
                                    int sMajor = int.TryParse(updateParts[0], out int m) ? m : -1;
                                    int sMinor = int.TryParse(updateParts[1], out int n) ? n : -1;
                                    int sRev = int.TryParse(updateParts[2], out int r) ? r : -1;
                                    
                                    bool updateAvailable = false;
                                    // Trace: server 3.0.0 against client 2.9.5 wins on the major
                                    // number; server 2.4.11 against client 2.4.8 has equal majors
                                    // and minors, and 11 is greater than Build 8. The third server
                                    // part is compared with the assembly's Build number, and a -1
                                    // from a failed parse is never greater.
                                    if (sMajor > clientVersion.Major) updateAvailable = true;
                                    else if (sMajor == clientVersion.Major && sMinor > clientVersion.Minor) updateAvailable = true;
                                    else if (sMajor == clientVersion.Major && sMinor == clientVersion.Minor && sRev > clientVersion.Build) updateAvailable = true;
                                    
                                    if (updateAvailable)
                                    {
                                        // This is a static property, so other code can read it
                                        // once the check completes; until then it stays null.
                                        AvailableUpdateVersion = serverAnmeldungVersion;
                                        LogService.Log(MMLogLevel.Info, $"Update verfügbar: {serverAnmeldungVersion} (aktuell: {clientVersion})");
                                    }
                                    else
                                    {
                                        AvailableUpdateVersion = null;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.Log(MMLogLevel.Warning, "Fehler beim Abrufen der Updateinformationen: " + ex.Message);
                }
            }
        }
        catch (Exception ex)
        {
            // Network failures, the timeout, invalid JSON and missing health properties all end up
            // here as one error box.
            MessageBox.Show("Fehler bei der Verbindung zum ObbeVia.Server:\n" + ex.Message,
                "Verbindungsfehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Flips the shared static debug flag, mirrors it on the clicked menu item's check mark and
    /// confirms the new state in a message box.
    /// </summary>
    private void ToggleDebugMode(object sender, EventArgs e)
    {
        QuadeNo.ScreenRecognitionManager.IsDebugModeEnabled = !QuadeNo.ScreenRecognitionManager.IsDebugModeEnabled;
        if (sender is ToolStripMenuItem item)
        {
            item.Checked = QuadeNo.ScreenRecognitionManager.IsDebugModeEnabled;
        }
        
        MessageBox.Show(
            QuadeNo.ScreenRecognitionManager.IsDebugModeEnabled 
            ? "Debug-Modus für die Bilderkennung wurde aktiviert." 
            : "Debug-Modus für die Bilderkennung wurde deaktiviert.",
            "ObbeVia.Anmeldung",
            MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Registers the global hotkey using config settings
    /// </summary>
    private void RegisterGlobalHotKey()
    {
        // With Keys.None nothing is registered, and _globalHotKey keeps its current value (null
        // after ShowConfig has disposed it).
        if (AppConfig.ShortcutKeys != Keys.None)
        {
            try
            {
                // Modifiers are read as flags from the combined Keys value. For example,
                // Control|Shift|F9 gives isControl and isShift true, and the mask below leaves key
                // F9.
                bool isAlt = (AppConfig.ShortcutKeys & Keys.Alt) == Keys.Alt;
                bool isShift = (AppConfig.ShortcutKeys & Keys.Shift) == Keys.Shift;
                bool isControl = (AppConfig.ShortcutKeys & Keys.Control) == Keys.Control;
                // hotkey consists of two keys: the modifiers and the actual key
                // IMPORTANT! remove the modifier keys, otherwise the hotkey will not work
                Keys key = AppConfig.ShortcutKeys & ~(Keys.Alt | Keys.Shift | Keys.Control);

                // The handle comes from Form.ActiveForm, or is IntPtr.Zero when no form is active;
                // hotkey messages reach the handler through HotKeyMessageFilter.
                _globalHotKey = new GlobalHotKey(Form.ActiveForm?.Handle ?? IntPtr.Zero, HOTKEY_ID, key, isShift, isAlt, isControl);
                _globalHotKey.HotKeyPressed += OnGlobalHotKeyPressed;
                // A failed registration is only logged, and the application keeps running without
                // a hotkey.
                if (!(_globalHotKey.Register()))
                {
                    LogService.Log(MMLogLevel.Error, "Konnte den globalen Hotkey nicht registrieren.");
                }
            }
            catch (Exception ex)
            {
                LogService.Log(MMLogLevel.Error, "Fehler beim Registrieren des Hotkeys: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Dispatches on ScreeningSystem and Ocr to one of two recognizers, then opens or refreshes the
    /// input form with what was found.
    /// </summary>
    private async void OnGlobalHotKeyPressed(object? sender, EventArgs e)
    {

        // Only QuadeNo with OCR uses screen recognition for ID and e-mail. Every other setup scans
        // only the active window for an e-mail.
        if (AppConfig.ScreeningSystem == "QuadeNo" && AppConfig.Ocr)
        {
            // The outcome supplies the ID, an e-mail and a cross-check state, which are used
            // together below.
            QuadeNo.Recognition.ScreenRecognitionOutcome outcome = await QuadeNo.ScreenRecognitionManager.ProcessScreenRecognition();
            string screeningId = outcome.Id;
            // In debug mode an empty ID never opens a new form. An already open form has its ID
            // cleared, receives the e-mail and has its cross-check reset to NotRun; if no form is
            // open, nothing is shown.
            if (QuadeNo.ScreenRecognitionManager.IsDebugModeEnabled)
            {
                if (!string.IsNullOrEmpty(screeningId))
                {
                    ShowInputForm(screeningId, outcome.Email, focusIdField: false, crossCheck: outcome.CrossCheck);
                }
                else if (_inputForm != null && !_inputForm.IsDisposed)
                {
                    _inputForm.UpdateScreeningId("");
                    _inputForm.ApplyRecognizedEmail(outcome.Email);
                    _inputForm.ApplyCrossCheckState(QuadeNo.Recognition.CrossCheckState.NotRun);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(screeningId))
                {
                    ShowInputForm(screeningId, outcome.Email, focusIdField: false, crossCheck: outcome.CrossCheck);
                }
                else
                {
                    // When no ID was recognized, the form opens with an empty ID and focus on the
                    // ID field, and still keeps any recognized e-mail.
                    ShowInputForm("", outcome.Email, focusIdField: true);
                }
            }
        }
        else
        {
            // MammaSoft: Email per OCR aus dem aktiven Fenster auslesen
            string recognizedEmail = await EmailRecognitionManager.ScanActiveWindowAsync();
            // This path never yields an ID, so the ID field always gets focus.
            ShowInputForm("", recognizedEmail, focusIdField: true);
        }
    }

    /// <summary>
    /// Warms up heavy components once the application is idle after startup
    /// </summary>
    private void OnStartupIdleWarmUp(object? sender, EventArgs e)
    {
        // Unsubscribing first makes the warm-up run on the first idle event only, not on every
        // later one.
        Application.Idle -= OnStartupIdleWarmUp;
        PrewarmInputForm();
        QuadeNo.ScreenRecognitionManager.PreloadRecognitionIfNeeded();
        EmailRecognitionManager.PreloadIfNeeded();
    }

    /// <summary>
    /// Shows a throwaway InputForm and disposes it at the end of the try block, leaving _inputForm
    /// untouched.
    /// </summary>
    private void PrewarmInputForm()
    {
        try
        { // create an off-screen InputForm to warm up JIT and layout
            // A manual start position at these coordinates, with no taskbar entry, keeps the form
            // off the visible desktop while it is shown.
            using var warmupForm = new InputForm("")
            {
                StartPosition = FormStartPosition.Manual,
                Location = new System.Drawing.Point(-32000, -32000),
                ShowInTaskbar = false
            };
            warmupForm.Show();
        }
        catch (Exception ex)
        {
            LogService.Log(MMLogLevel.Warning, "UI-Vorwärmen fehlgeschlagen: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Opens the mail form with given ID.
    /// </summary>
    private void ShowInputForm(string screeningId, bool focusIdField = false)
    {
        // Convenience overload with no recognized e-mail and the default NotRun cross-check state.
        ShowInputForm(screeningId, null, focusIdField);
    }

    private void ShowInputForm(string screeningId, string? recognizedEmail,
        bool focusIdField = false, QuadeNo.Recognition.CrossCheckState crossCheck = QuadeNo.Recognition.CrossCheckState.NotRun)
    {
        // An open ConfigForm takes priority: it is brought to the front, and the ID, e-mail and
        // cross-check state of this call are dropped.
        if (Application.OpenForms.OfType<ConfigForm>().Any())
        {
            // if ConfigForm is open, focus it and do not create a new InputForm
            var existingConfigForm = Application.OpenForms.OfType<ConfigForm>().First();   
            ForceForegroundWindow(existingConfigForm);
            return;
        }

    if (_inputForm == null || _inputForm.IsDisposed)
    {
        // The FormClosed handler resets the field to null, so the next call creates a fresh form.
        _inputForm = new InputForm(screeningId, recognizedEmail, crossCheck);
        _inputForm.FormClosed += (_, _) => _inputForm = null;

        // Show comes before ForceForegroundWindow and FocusIdField, so the form is visible when it
        // is activated and focused.
        _inputForm.Show();
        ForceForegroundWindow(_inputForm);
        if (focusIdField)
            {
                _inputForm.FocusIdField();
            }
        }
        else
        {
            // When the form is already open, the ID, e-mail and cross-check state are passed to it
            // instead of creating a new form.
            _inputForm.UpdateScreeningId(screeningId);
            _inputForm.ApplyRecognizedEmail(recognizedEmail);
            _inputForm.ApplyCrossCheckState(crossCheck);
            ForceForegroundWindow(_inputForm);
            if (focusIdField)
            {
                _inputForm.FocusIdField();
            }
        }

    }

    /// <summary>
    /// Raises the form by combining several calls: restore it if minimized, make it topmost for a
    /// moment, flash it, request foreground, activate it, then drop topmost again.
    /// </summary>
    private void ForceForegroundWindow(Form form)
    {
        if (form == null) return;
        if (IsIconic(form.Handle))
        {
            ShowWindow(form.Handle, SW_RESTORE);
        }
        form.WindowState = FormWindowState.Normal;
        form.BringToFront();
        // TopMost is set only briefly and reset after DoEvents below, so the form ends up at
        // normal z-order.
        form.TopMost = true;
        // Flash the window to draw attention
        FlashWindow(form.Handle, true);
        // Activate our windows
        SetForegroundWindow(form.Handle);
        form.Activate();
        // DoEvents lets the window be displayed before TopMost is reset
        Application.DoEvents();
        form.TopMost = false;
        LogService.Log(MMLogLevel.Debug, "Formular in Vordergrund geholt", $"{form.Name}");
    }

    /// <summary>
    /// Opens the configuration form, event handler for context menu
    /// </summary>
    private void ShowConfig(object? sender, EventArgs e)
    {
        ShowConfig();
    }
    
    /// <summary>
    /// Opens the configuration form
    /// </summary>
    private void ShowConfig()
    {
        // Under Program Files without elevation, the dialog is not shown here; an attached
        // debugger bypasses this elevation requirement.
        bool isProcessElevated = IsRunningAsAdmin();

        if (AppConfig.RunningInProgramFiles() &&
            !isProcessElevated && !System.Diagnostics.Debugger.IsAttached)
        {
            // If the elevated /config launch starts, this instance ends its message loop; if the
            // user declines, the method returns without showing the dialog.
            if (TryRestartAsAdmin(configMode: true))
            {
                ExitThread();
            }
            return;
        }

        using (var configForm = new ConfigForm())
        {
            // Save current values
            bool oldClipboardMonitoring = AppConfig.ClipboardMonitoring;
            Keys oldShortcutKeys = AppConfig.ShortcutKeys;
            string oldScreeningSystem = AppConfig.ScreeningSystem;
            bool oldOcr = AppConfig.Ocr;
            bool oldEmailRecognition = AppConfig.EmailRecognition;
            bool oldAutorun = AppConfig.Autorun;

            // SaveConfiguration and all follow-up steps run only when the dialog returns OK;
            // Cancel or closing the window changes nothing here.
            if (configForm.ShowDialog() == DialogResult.OK)
            {
                AppConfig.SaveConfiguration();

                // Check if clipboard monitoring status has changed
                if (oldClipboardMonitoring != AppConfig.ClipboardMonitoring)
                {
                    // Only a change of the setting is acted on, so confirming with the setting
                    // unchanged never adds a second subscription.
                    if (AppConfig.ClipboardMonitoring)
                    {
                        ClipboardMonitor.OnClipboardContentChanged += OnClipboardContentChanged;
                    }
                    else
                    {
                        ClipboardMonitor.OnClipboardContentChanged -= OnClipboardContentChanged;
                    }
                }

                // If the hotkey has changed, unregister old and re-register new hotkey
                if (oldShortcutKeys != AppConfig.ShortcutKeys)
                {
                    // The old instance is disposed and cleared first, so HotKeyMessageFilter sees
                    // null until RegisterGlobalHotKey assigns the new one.
                    _globalHotKey?.Dispose();
                    _globalHotKey = null;
                    RegisterGlobalHotKey();
                }

                // Menü-Zustand mit neuem Konfigstand abgleichen (Debug-Modus ggf. einblenden)
                if (oldScreeningSystem != AppConfig.ScreeningSystem ||
                    oldOcr != AppConfig.Ocr ||
                    oldEmailRecognition != AppConfig.EmailRecognition)
                {
                    // Debug-Modus availability depends on the screening system, Ocr and the e-mail
                    // recognition state, so the menu is reconciled when any of these changed.
                    UpdateContextMenu();
                    // Preload email recognition in the background if it is enabled
                    EmailRecognitionManager.PreloadIfNeeded();
                }

                if (oldAutorun != AppConfig.Autorun)
                {
                    AppConfig.UpdateAutorunSetting(applyNow: true);
                }
            }
        }
    }

    /// <summary>
    /// Updates the context menu based on the current debug mode availability
    /// </summary>
    private void UpdateContextMenu()
    {
        // The menu is null when ShowConfig runs from the constructor before the menu is built; the
        // constructor then adds the item itself.
        if (_contextMenu == null) return;

        bool foundDebugItem = false;
        // Items are matched by their text, so this label must stay identical to the one used when
        // creating the item. The loop breaks right after a removal, so the foreach does not
        // continue over the changed collection.
        foreach (ToolStripItem item in _contextMenu.Items)
        {
            if (item.Text == "Debug-Modus")
            {
                foundDebugItem = true;
                if (!IsDebugModeAvailable)
                {
                    _contextMenu.Items.Remove(item);
                }
                break;
            }
        }

        // The item is only added when the menu has its Konfiguration section, that is, when
        // HideConfig is off.
        if (!foundDebugItem && !AppConfig.HideConfig && IsDebugModeAvailable)
        {
            // Need to add it after "Konfiguration"
            int insertIndex = -1;
            // The first separator marks the end of the configuration section. For example,
            // [Konfiguration, -, Beenden] becomes [Konfiguration, Debug-Modus, -, Beenden].
            for (int i = 0; i < _contextMenu.Items.Count; i++)
            {
                if (_contextMenu.Items[i] is ToolStripSeparator)
                {
                    insertIndex = i;
                    break;
                }
            }

            ToolStripMenuItem debugItem = new ToolStripMenuItem("Debug-Modus", null, ToggleDebugMode)
            {
                Checked = QuadeNo.ScreenRecognitionManager.IsDebugModeEnabled
            };

            // If no separator is found at a positive index, the item is appended at the end of the
            // menu.
            if (insertIndex > 0)
            {
                _contextMenu.Items.Insert(insertIndex, debugItem);
            }
            else
            {
                _contextMenu.Items.Add(debugItem);
            }
        }
    }

    /// <summary>
    /// Double-click event handler for the notification icon
    /// </summary>
    private void _notifyIcon_DoubleClick(object sender, EventArgs e)
    {
        // Same ConfigForm priority as in ShowInputForm, but here the form is only activated, not
        // forced to the foreground.
        if (Application.OpenForms.OfType<ConfigForm>().Any())
        {
            Application.OpenForms.OfType<ConfigForm>().First().Activate();
        }
        else
        {
            // Opens the form with an empty ID and no e-mail, without focusing the ID field.
            ShowInputForm("");
        }
    }

    /// <summary>
    /// Clipboard content changed event handler
    /// </summary>
    private async void OnClipboardContentChanged(object? sender, string content)
    {
        // While ConfigForm is open, clipboard changes only bring it forward.
        if (Application.OpenForms.OfType<ConfigForm>().Any())
        {
            Application.OpenForms.OfType<ConfigForm>().First().Activate();
        }
        else if (AppConfig.ScreeningSystem == "MammaSoft" && System.Text.RegularExpressions.Regex.IsMatch(content, @"^\d{10}$"))
        {
            // For MammaSoft the clipboard text must be exactly ten digits. The e-mail is then
            // scanned from the active window, and the ID field is not focused because the copied
            // ID already fills it.
            string recognizedEmail = await EmailRecognitionManager.ScanActiveWindowAsync();
            ShowInputForm(content, recognizedEmail, focusIdField: false);
        }
        else if (AppConfig.ScreeningSystem == "QuadeNo" && System.Text.RegularExpressions.Regex.IsMatch(content, @"^\d{7}$"))
        {
            // For QuadeNo no e-mail is read from the screen, so the form receives a null e-mail.
            ShowInputForm(content);
        }
    }

    /// <summary>
    /// Releases resources when exiting
    /// </summary>
    protected override void ExitThreadCore()
    {
        // Hiding the icon before exiting removes it from the tray right away.
        if (_notifyIcon != null)
        {
            _notifyIcon.Visible = false;
        }
        _globalHotKey?.Dispose();
        
        // Monitoring is stopped only if the configuration has it enabled at exit time.
        if (AppConfig.ClipboardMonitoring)
        {
            ClipboardMonitor.Stop();
        }

        base.ExitThreadCore();
    }

    /// <summary>
    /// Prüft, ob das Programm als Administrator ausführt wird.
    /// </summary>
    private bool IsRunningAsAdmin()
    {
        // Reports whether the process token is in the Administrators role; under UAC a
        // non-elevated administrator token yields false.
        using var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
        var principal = new System.Security.Principal.WindowsPrincipal(identity);
        return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
    }

    /// <summary>
    /// Startet die Anwendung als Administrator neu, falls nicht bereits als solcher ausgeführt.
    /// </summary>
    /// <returns>True, falls der Neustart ausgelöst wurde, sonst false.</returns>
    private bool TryRestartAsAdmin(bool configMode = false)
    {
        // The user is informed first. On success a new process is started, and ending this
        // instance is left to the caller.
        MessageBox.Show("Zur Konfiguration des Programms sind Adminrechte nötig.\r\n" +
                        "Bitte bestätigen Sie diese im nächsten Schritt oder wenden Sie sich an Ihren Administrator.",
                        "ObbeVia.Anmeldung", MessageBoxButtons.OK, MessageBoxIcon.Information);
        try
        {
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
            {
                UseShellExecute = true,
                WorkingDirectory = Environment.CurrentDirectory,
                FileName = Application.ExecutablePath,
            };
            if (configMode)
            {
                startInfo.Arguments = "/config";
            }
            // "runas" through ShellExecute triggers the UAC prompt; declining it throws
            // Win32Exception, which is returned as false.
            startInfo.Verb = "runas"; // "runas" fordert Admin-Rechte an
            System.Diagnostics.Process.Start(startInfo);
            return true;
        }
        catch (System.ComponentModel.Win32Exception)
        {
            // Benutzer hat UAC-Prompt abgebrochen
            return false;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Message filter for the global hotkey to be processed by the application context.
    /// </summary>
    private class HotKeyMessageFilter : IMessageFilter
    {
        private readonly ObbeViaApplicationContext _context;

        public HotKeyMessageFilter(ObbeViaApplicationContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns what ProcessHotKeyMessage reports, and false while _globalHotKey is null; a
        /// false result lets the message continue to normal dispatch.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            return _context._globalHotKey?.ProcessHotKeyMessage(m) ?? false;
        }
    }
}
