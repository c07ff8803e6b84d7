using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using ObbeVia.Shared.SettingsComponents.Common;
using ObbeVia.Shared.SettingsComponents.Healthy;
using Syncfusion.Blazor.Navigations;

namespace ObbeVia.Shared.Pages
{
    /// <summary>
    /// Einstellungen eines Moduls: /healthy/settings (Mailserver, Versand, Dokumente) und
    /// /doctors/settings (KIM, Versand, Dokumente). Bearbeitet wird eine Kopie der Einstellungen;
    /// gespeichert wird über SaveSettingsAsync, bei einem Revisionskonflikt entscheidet der Nutzer im
    /// Konfliktdialog, und beim Verlassen mit ungespeicherten Änderungen fragt der Guard nach.
    /// </summary>
    public partial class ModuleSettings : ComponentBase, IDisposable
    {
        private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

        private static readonly Dictionary<string, (string Label, string IconCss, string HelpUrl)> StepLabels = new()
        {
            { "imap", ("Mailserver", "fa-sharp-duotone fa-light fa-mailbox", "Help/ImapSettings") },
            { "kim", ("KIM", "fa-sharp-duotone fa-light fa-address-book", "Help/Doctors/KimSettings") },
            { "sending", ("Versand", "fa-sharp-duotone fa-light fa-envelope", "Help/MailingSettings") },
            { "document", ("Dokumente", "fa-sharp-duotone fa-light fa-file-lines", "Help/DocumentSettings") },
        };

        [Inject] private IObbeViaProxy Proxy { get; set; } = null!;
        [Inject] private IAppState AppState { get; set; } = null!;
        [Inject] private NavigationManager Navigation { get; set; } = null!;
        [Inject] private ToastService ToastService { get; set; } = null!;
        [Inject] private ILogService _logger { get; set; } = null!;

        private ProgramModule _module;
        private string[] _steps = [];
        private int _activeStep;
        private Settings? _settings;
        private bool _saving;
        private string? _shownAddress;
        private bool _disposed;

        private EditContext _imapContext = null!;
        private EditContext _kimContext = null!;
        private EditContext _smtpContext = null!;
        private EditContext _mailContext = null!;
        private EditContext _docContext = null!;

        private DocumentSettingsEdit? _documentEditor;
        private SettingsConflictDialog? _conflictDialog;

        /// <summary>
        /// The state of each edited settings object (as JSON) once its editor has been shown and
        /// has made its own adjustments (defaults, loaded images), or as last saved. A difference
        /// is an unsaved change; objects whose editor was never shown cannot have changed.
        /// </summary>
        private readonly Dictionary<object, string> _baseline = new(ReferenceEqualityComparer.Instance);

        private string CurrentStep => _steps[_activeStep];

        private ImapSettings ImapSettings => _settings!.ImapSettingsList.First(s => s.SettingsType == ProgramModule.Healthy);
        private SmtpSettings SmtpSettings => _settings!.SmtpSettingsList.First(s => s.SettingsType == _module);
        private MailingSettings MailingSettings => _settings!.MailingSettingsList.First(s => s.SettingsType == _module);
        private DocumentSettings DocumentSettings => _settings!.DocumentSettingsList.First(s => s.SettingsType == _module);

        /// <summary>
        /// The doctors help names its own pages for KIM and mailing.
        /// </summary>
        private string HelpUrl(string step) =>
            _module == ProgramModule.Doctors && step == "sending" ? "Help/Doctors/MailingSettings" : StepLabels[step].HelpUrl;

        protected override async Task OnInitializedAsync()
        {
            Navigation.LocationChanged += OnLocationChanged;
            await ShowAddressAsync();
        }

        /// <summary>
        /// Both routes are served by this component, and a page without parameters is kept (not
        /// set again) when the user goes from one module's settings to the other's or follows a
        /// ?step= link; the new address is taken from the navigation itself.
        /// </summary>
        private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
        {
            var path = new Uri(e.Location).AbsolutePath;
            if (_disposed || !(path.Equals("/healthy/settings", StringComparison.OrdinalIgnoreCase) || path.Equals("/doctors/settings", StringComparison.OrdinalIgnoreCase)))
                return;
            _ = InvokeAsync(async () =>
            {
                await ShowAddressAsync();
                StateHasChanged();
            });
        }

        public void Dispose()
        {
            _disposed = true;
            Navigation.LocationChanged -= OnLocationChanged;
        }

        /// <summary>
        /// Reads module and step from the address; a new module starts from the app's settings.
        /// </summary>
        private async Task ShowAddressAsync()
        {
            var uri = new Uri(Navigation.Uri);
            if (uri.PathAndQuery == _shownAddress)
                return;
            _shownAddress = uri.PathAndQuery;

            var module = uri.AbsolutePath.StartsWith("/doctors", StringComparison.OrdinalIgnoreCase) ? ProgramModule.Doctors : ProgramModule.Healthy;
            bool moduleChanged = _settings == null || module != _module;
            if (moduleChanged)
                _settings = null;
            _module = module;
            _steps = _module == ProgramModule.Doctors ? ["kim", "sending", "document"] : ["imap", "sending", "document"];

            // ?step=imap (the dashboard's link to the IMAP sign-in) opens that part.
            var step = System.Web.HttpUtility.ParseQueryString(uri.Query)["step"];
            _activeStep = Math.Max(0, Array.IndexOf(_steps, step?.ToLowerInvariant()));
            AppState.HelpURL = HelpUrl(CurrentStep);

            if (moduleChanged)
            {
                var source = AppState.Settings;
                if (source == null)
                {
                    source = new Settings();
                    source.EnsureTypedSettingsLists();
                }
                await LoadAsync(source);
            }
        }

        /// <summary>
        /// Takes a copy of the given settings to edit and loads the module's document templates,
        /// which the settings from the server do not carry.
        /// </summary>
        private async Task LoadAsync(Settings source)
        {
            var settings = Clone(source);
            settings.EnsureTypedSettingsLists();
            var document = settings.DocumentSettingsList.First(s => s.SettingsType == _module);
            try
            {
                document.Template ??= await Proxy.GetDocumentTemplate(_module, "");
                if (_module == ProgramModule.Doctors)
                    document.ListTemplate ??= await Proxy.GetDocumentTemplate(_module, "", "listpdf");
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Warning, "Dokumentvorlage konnte nicht geladen werden", ex.Message);
            }

            _settings = settings;
            _imapContext = new EditContext(ImapSettings);
            _kimContext = new EditContext(_settings.KimSettings);
            _smtpContext = new EditContext(SmtpSettings);
            _mailContext = new EditContext(MailingSettings);
            _docContext = new EditContext(DocumentSettings);
            _baseline.Clear();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // The editors of the shown step have initialised now (in the same render); their state
            // is the baseline unless the user already changed something there.
            if (_settings == null)
                return;
            foreach (var (model, context) in StepModels())
            {
                if (!_baseline.ContainsKey(model) && !context.IsModified())
                    _baseline[model] = ToJson(model);
            }
        }

        private IEnumerable<(object Model, EditContext Context)> StepModels()
        {
            switch (CurrentStep)
            {
                case "imap":
                    yield return (ImapSettings, _imapContext);
                    break;
                case "kim":
                    yield return (_settings!.KimSettings, _kimContext);
                    break;
                case "sending":
                    yield return (SmtpSettings, _smtpContext);
                    yield return (MailingSettings, _mailContext);
                    break;
                case "document":
                    yield return (DocumentSettings, _docContext);
                    break;
            }
        }

        /// <summary>
        /// The mailing editor loads the bodies with their images after its first render; that
        /// state is the baseline, not a change of the user.
        /// </summary>
        private void MailingEditorReady()
        {
            _baseline[MailingSettings] = ToJson(MailingSettings);
        }

        private bool HasUnsavedChanges() =>
            _settings != null && _baseline.Any(entry => ToJson(entry.Key) != entry.Value);

        private void StepChanging(StepperChangeEventArgs args)
        {
            _activeStep = args.ActiveStep;
            AppState.HelpURL = HelpUrl(CurrentStep);
        }

        private async Task SaveClicked(MouseEventArgs args)
        {
            await SaveAsync();
        }

        /// <summary>
        /// Validiert den angezeigten Teil und speichert die Einstellungen. Liefert true, wenn
        /// gespeichert wurde (für den Unsaved-Changes-Guard).
        /// </summary>
        private async Task<bool> SaveAsync()
        {
            if (_settings == null || _saving)
                return false;

            bool valid = CurrentStep switch
            {
                "imap" => _imapContext.Validate(),
                "kim" => _kimContext.Validate(),
                // & rather than &&: both forms show their messages.
                "sending" => _smtpContext.Validate() & _mailContext.Validate(),
                "document" => _documentEditor is not null && await _documentEditor.ValidateAsync(),
                _ => true
            };
            if (!valid)
            {
                StateHasChanged();
                return false;
            }

            _saving = true;
            StateHasChanged();
            try
            {
                var result = await Proxy.SaveSettingsAsync(_settings, AppState);
                if (result.Conflict && _conflictDialog != null)
                {
                    switch (await _conflictDialog.ShowAsync(result))
                    {
                        case SettingsConflictChoice.Overwrite:
                            result = await Proxy.SaveSettingsAsync(_settings, AppState, overwrite: true);
                            break;
                        case SettingsConflictChoice.Reload:
                            await ReloadAsync();
                            return false;
                        default:
                            return false;
                    }
                }

                if (result.Success)
                {
                    // The proxy has made the saved object the app's settings; the page goes on
                    // editing its own copy so that discarded changes never reach the app state.
                    AppState.Settings = Clone(_settings);
                    foreach (var model in _baseline.Keys.ToList())
                        _baseline[model] = ToJson(model);
                    ToastService.ShowToast(new ToastOption()
                    {
                        Title = "Einstellungen gespeichert",
                        Content = "Die Einstellungen wurden erfolgreich gespeichert.",
                        Type = ToastType.Success
                    });
                    return true;
                }

                ToastService.ShowToast(new ToastOption()
                {
                    Title = "Einstellungen nicht gespeichert",
                    Content = string.IsNullOrEmpty(result.Error)
                        ? "Die Einstellungen konnten nicht gespeichert werden. Der Fehler wurde in der Logdatei protokolliert. Bitte wenden Sie sich an den ObbeVia-Support."
                        : "Die Einstellungen konnten nicht gespeichert werden: " + result.Error,
                    Type = ToastType.Error
                });
                _logger.Log(MMLogLevel.Critical, "Fehler beim Speichern der Einstellungen!", result.Error);
                return false;
            }
            catch (Exception ex)
            {
                ToastService.ShowToast(new ToastOption()
                {
                    Title = "Einstellungen nicht gespeichert",
                    Content = "Die Einstellungen konnten nicht gespeichert werden. Der Fehler wurde in der Logdatei protokolliert. Bitte wenden Sie sich an den ObbeVia-Support.",
                    Type = ToastType.Error
                });
                _logger.Log(MMLogLevel.Critical, "Fehler beim Speichern der Einstellungen!", ex.Message);
                return false;
            }
            finally
            {
                _saving = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// "Neu laden" im Konfliktdialog: der Stand vom Server ersetzt die eigenen Änderungen.
        /// </summary>
        private async Task ReloadAsync()
        {
            try
            {
                var fresh = await SettingsClientHelper.LoadFromServerAsync(Proxy, AppState);
                if (fresh == null)
                    return;
                AppState.Settings = fresh;
                await LoadAsync(fresh);
                ToastService.ShowToast(new ToastOption()
                {
                    Title = "Einstellungen geladen",
                    Content = "Die Einstellungen wurden vom Server geladen.",
                    Type = ToastType.Info
                });
            }
            catch (Exception ex)
            {
                ToastService.ShowToast(new ToastOption()
                {
                    Title = "Einstellungen nicht geladen",
                    Content = "Die Einstellungen konnten nicht vom Server geladen werden: " + ex.Message,
                    Type = ToastType.Error
                });
            }
        }

        private static Settings Clone(Settings settings) =>
            JsonSerializer.Deserialize<Settings>(JsonSerializer.Serialize(settings, Json), Json)!;

        private static string ToJson(object model) => JsonSerializer.Serialize(model, model.GetType(), Json);
    }
}
