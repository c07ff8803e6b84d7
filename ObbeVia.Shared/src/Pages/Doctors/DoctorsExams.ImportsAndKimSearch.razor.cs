using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.Interfaces;
using ObbeVia.Shared.Pages.Doctors.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Grids;
using System.Reflection;

namespace ObbeVia.Shared.Pages.Doctors;

// The route "/doctors/exams" is declared once, by @page in DoctorsExams.razor.
public partial class DoctorsExams : ComponentBase, IAsyncDisposable
{
    #region Properties
    [Inject] private ToastService ToastService { get; set; } = default!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] private IObbeViaProxy Proxy { get; set; } = default!;
    [Inject] private IAppState AppState { get; set; } = default!;

    private string _emptyRecordString = "Bitte warten... Daten werden geladen...";

    /// <summary>
    /// Entfaltete CSV-Import-Nummern; der Rest erscheint eingeklappt (standardmäßig eingeklappt).
    /// </summary>
    private readonly HashSet<int> _expandedImports = [];

    /// <summary>
    /// IDs der Untersuchungen, die auf den Suchtext passen (leer, wenn kein Treffer).
    /// </summary>
    private readonly HashSet<int> _matchedExamIds = [];

    /// <summary>
    /// CSV-Import-NUmmern der eingeklappten Untersuchungen, die auf den Suchtext passen.
    /// </summary>
    private readonly HashSet<int> _matchedImportIds = [];

    /// <summary>
    /// Ärzte, die für den KIM-Rückversand ausgewählt sind.
    /// </summary>
    private List<Doctor> _returnDoctors = [];

    /// <summary>
    /// Im Rückversand-Dialog angezeigte Importe mit vorhandenem KIM-Versand.
    /// </summary>
    private List<ReturnImportItem> _returnDialogImports = [];

    /// <summary>
    /// Im Rückversand-Dialog gewählter Grund.
    /// </summary>
    private string _returnReason = "SoftBounce";

    /// <summary>
    /// Ärzte, für die ein früherer Import erneut verschickt werden soll.
    /// </summary>
    private List<Doctor> _sendImportDoctors = [];

    /// <summary>
    /// Gewählter Versandmodus im Import-Dialog ("newest" oder "mixed").
    /// </summary>
    private string _sendImportMode = "newest";

    /// <summary>
    /// Im Import-Dialog anzeigbare (vergangene) Importe als Auswahlliste, mit der Anzahl der Ärzte, bei denen der Import noch offen ist.
    /// </summary>
    private List<SendImportItem> _sendImportItems = [];

    /// <summary>
    /// Eindeutig aufgelöste Zuordnung Arzt → Import, vor dem Vormerken noch im Dialog änderbar.
    /// </summary>
    private List<SendImportPlanEntry> _sendImportPlan = [];

    /// <summary>
    /// KIM-Adresse, an die im Mischfall alle noch offenen Anhänge gehen sollen.
    /// </summary>
    private string _sendImportMixedTarget = string.Empty;

    /// <summary>
    /// CSV-Importe (Basis für den Dialog und den Import-Filter).
    /// </summary>
    private List<CsvImport> _csvImports = [];

    private Dictionary<int, CsvImport> _csvImportsLookup = [];

    #endregion

    #region Methods

    /// <summary>
    /// Nimmt die Vormerkung eines Imports für den Arzt zurück, so dass er beim nächsten Lauf übersprungen wird.
    /// </summary>
    private async Task OnCancelImportSend(Doctor doctor, int csvImportId)
    {
        // When TryCancelImportSend returns false, nothing is saved and no toast is shown. The
        // lookup passes the import's date, or null when the import ID is not among the loaded
        // imports.
        if (!doctor.TryCancelImportSend(csvImportId, id => _csvImportsLookup.GetValueOrDefault(id)?.ImportDateTime)) return;

        try
        {
            // The third argument is true here but false when queuing or assigning an address. That
            // flag is the only difference between a withdraw save and the other saves.
            await Proxy.UpdateDoctorAsync(doctor, "", true);
            // The hash is set only after the save succeeds, so a failed save does not reselect the
            // row on the next refresh.
            _pendingSelectionHash = doctor.NormalizedHash; // Zeile nach dem Refresh wieder auswählen

            // The grid is refreshed only after the save has finished, so the row shows the stored
            // send status and not the one changed locally.
            await _grid.Refresh(false); // Liste mit Serverdaten behalten, Versandstatus der Zeile aktualisieren

            ToastService.ShowToast(new ToastOption
            {
                Type = ToastType.Success,
                Title = "Import wird nicht verschickt",
                Content = doctor.SendCsvImportIds.Length > 0
                    ? "Der Import wird beim nächsten Lauf übersprungen. Für diesen Arzt sind weiterhin andere Importe vorgemerkt."
                    : "Der Import wird beim nächsten Lauf übersprungen."
            });
        }
        catch (Exception ex)
        {
            ToastService.ShowToast(new ToastOption
            {
                Type = ToastType.Error,
                Title = "Fehler beim Zurücknehmen des Versands",
                Content = ex.Message
            });
            await _grid.Refresh(false);
        }
    }

    /// <summary>
    /// Merkt einen Import zum erneuten Versand an den Arzt vor (KIM- oder Druck-/Postlauf).
    /// </summary>
    private async Task OnResendImport(Doctor doctor, int csvImportId)
    {
        // Arzt ohne KIM-Teilnahme erhält den Import im Druck-/Postlauf, angebundene Ärzte im KIM-Lauf
        var perPost = doctor.ExcludeFromKim || string.IsNullOrWhiteSpace(doctor.KimAddress);
        // Adding the ID only when it is absent keeps the list free of duplicates, so queuing the
        // same import twice changes nothing in it.
        if (!doctor.SendCsvImportIds.Contains(csvImportId))
            doctor.SendCsvImportIds = doctor.SendCsvImportIds.Append(csvImportId).ToArray();
        // The doctor's whole send state is overwritten here, not just this import, so every import
        // queued for the doctor goes out in the same run, post or secure mail.
        doctor.SendState = perPost ? SendStates.Printing : SendStates.Mailing;

        try
        {
            await Proxy.UpdateDoctorAsync(doctor, "", false);
            _pendingSelectionHash = doctor.NormalizedHash; // Zeile nach dem Refresh wieder auswählen

            await _grid.Refresh(false); // Liste mit Serverdaten behalten, Versandstatus der Zeile aktualisieren

            ToastService.ShowToast(new ToastOption
            {
                Type = ToastType.Success,
                Title = "Import zum erneuten Versand vorgemerkt",
                Content = perPost
                    ? "Der Import wird beim nächsten Druck-/Postlauf berücksichtigt."
                    : "Der Import wird beim nächsten KIM-Versand berücksichtigt."
            });
        }
        catch (Exception ex)
        {
            ToastService.ShowToast(new ToastOption
            {
                Type = ToastType.Error,
                Title = "Fehler beim Vormerken",
                Content = ex.Message
            });
            await _grid.Refresh(false);
        }
    }

    /// <summary>
    /// Status-Icon eines Imports: bei offener Vormerkung der vorgemerkte Status des Arztes, sonst der Status des jüngsten Versandprotokolls (bei mehreren SendLog-Einträgen zählt nur der neueste).
    /// </summary>
    private (string Icon, string Tooltip) GetImportStatusIcon(ImportGroup group, Doctor doctor, bool isPendingSend)
    {
        if (isPendingSend)
        {
            // Failed mail states are shown as scheduled for post, because an open import can then
            // only go out by post. Non-scheduled states fall back to PendingSendState.
            var pendingState = doctor.SendState switch
            {
                SendStates.FailedMail or SendStates.ReturnedMail => SendStates.Printing,
                SendStates.Mailing or SendStates.Printing => doctor.SendState,
                _ => doctor.PendingSendState
            };
            // Casting to int indexes SendStateIcons, so the enum order must match the array order
            // (NotSending = 0 … Printing = 7). A value past 7 would throw.
            return (SendStateIcons[(int)pendingState], pendingState.ToDisplayString());
        }

        // Logs with no send date sort as DateTime.MinValue and so count as oldest. If every log
        // lacks a date, the first one in list order is used.
        var latestLog = group.SendLogs.OrderByDescending(l => l.SendDateTime ?? DateTime.MinValue).FirstOrDefault();
        // With no log, the import shows as not sent, in red, the same as a doctor who was never
        // sent.
        return latestLog is not null
            ? (SendStateIcons[(int)latestLog.SendState], latestLog.SendState.ToDisplayString(latestLog))
            : ("fa-ban red", SendStates.NotSending.ToDisplayString()); // Untersuchung ohne passenden SendLog-Import
    }

    /// <summary>
    /// Status-Icon des Arztes nach seinem Versandstatus; nicht versendete Ärzte erscheinen rot.
    /// </summary>
    private (string Icon, string Tooltip) GetDoctorStatusIcon(Doctor doctor)
    {
        var state = doctor.SendState;
        // NotSending gets its red icon here, because the icon table entry for NotSending has no colour.
        return state is SendStates.NotSending
            ? ("fa-ban red", state.ToDisplayString())
            : (SendStateIcons[(int)state], state.ToDisplayString());
    }

    private static (string Text, string CssClass) GetImportStatus(ImportGroup group, bool isPendingSend)
    {
        if (isPendingSend)
            return ("Offen", "badge-status-open");

        var latestLog = group.SendLogs.OrderByDescending(l => l.SendDateTime ?? DateTime.MinValue).FirstOrDefault();

        // States with no case of their own, such as Mailing, Printing, NotSending or a
        // missing log, show as "nicht versendet". They are not marked as an error.
        return latestLog?.SendState switch
        {
            SendStates.FailedMail => ("Fehlgeschlagen", "badge-status-error"),
            SendStates.ReturnedMail or SendStates.ReturnedPrint => ("Unzustellbar", "badge-status-error"),
            SendStates.Mailed or SendStates.Printed => ("Versendet", "badge-status-done"),
            _ => ("nicht versendet", "badge-status-open")
        };
    }

    private static string GetShippingTypeText(Doctor doctor)
    {
        if (doctor is null)
            return string.Empty;

        // The opt-out is checked before the address, so an opted-out doctor with a secure mail
        // address is still shown as "always by post".
        if (doctor.ExcludeFromKim)
            return "immer per Post";

        if (string.IsNullOrWhiteSpace(doctor.KimAddress))
            return "per Post";

        return doctor.MailSendingMode switch
        {
            MailSendingMode.SingleMailSinglePdf => "eine Mail, eine PDF",
            MailSendingMode.SingleMailMultiplePdfs => "eine Mail, mehrere PDF",
            MailSendingMode.MultipleMails => "mehrere Mails",
            MailSendingMode.SingleMailListPdf => "eine Mail, Listen-PDF",
            _ => "Standard"
        };
    }

    /// <summary>
    /// Öffnet den KIM-Suchdialog für einen Arzt.
    /// </summary>
    private void OnKimSearch(Doctor doctor)
    {
        _kimSearchDoctor = doctor;
        _showKimSearchDialog = true;
        StateHasChanged();
    }

    private Task OnKimSearchVisibleChanged(bool isVisible)
    {
        _showKimSearchDialog = isVisible;
        if (!isVisible)
            _kimSearchDoctor = null;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Übernimmt einen KIM-Suchtreffer: eine gefundene KIM-Adresse wird zugewiesen und der Arzt zum KIM-Versand vorgemerkt, vorhandene BSNR-/LANR-Werte werden übernommen; gespeichert wird sofort.
    /// </summary>
    private async Task OnKimSearchEntrySelected(DoctorsKimSearch.KimSearchResult result)
    {
        if (_kimSearchDoctor is null)
            return;

        var doctor = _kimSearchDoctor;
        // When the result has no secure mail address, the doctor's existing address and send state
        // are kept, and only BSNR/LANR are applied.
        var hadKimAddress = !string.IsNullOrWhiteSpace(result.KimAddress);

        if (hadKimAddress)
        {
            doctor.KimAddress = result.KimAddress;
            doctor.KimAddressFailureReason = null;
            // Only a doctor who is unsent or scheduled for post is switched to secure mail.
            // Doctors with a sent, failed or mail-scheduled state keep their state.
            if (doctor.SendState is SendStates.NotSending or SendStates.Printing)
                doctor.SendState = SendStates.Mailing;
        }

        // Blank BSNR/LANR values in the result never overwrite stored values.
        if (!string.IsNullOrWhiteSpace(result.Bsnr))
            doctor.Bsnr = result.Bsnr;
        if (!string.IsNullOrWhiteSpace(result.Lanr))
            doctor.Lanr = result.Lanr;

        // The dialog closes before the save, so it is already gone if the save fails. The doctor
        // object was captured above so that it survives this reset.
        CloseKimSearchDialogState();
        StateHasChanged();

        try
        {
            await Proxy.UpdateDoctorAsync(doctor, "", false);
            _pendingSelectionHash = doctor.NormalizedHash; // Zeile nach dem Refresh wieder auswählen
            await _grid.Refresh(false);
            ToastService.ShowToast(new ToastOption
            {
                Title = "KIM-Daten übernommen",
                Content = hadKimAddress
                    ? $"Die Adresse {result.KimAddress} wurde zugewiesen."
                    : !string.IsNullOrWhiteSpace(result.Bsnr)
                        ? $"BSNR {result.Bsnr} wurde zugewiesen."
                        : "Daten wurden übernommen.",
                Type = ToastType.Success
            });
        }
        catch (Exception ex)
        {
            ToastService.ShowToast(new ToastOption
            {
                Title = "Fehler beim Speichern",
                Content = $"Der Arzt konnte nicht aktualisiert werden: {ex.Message} Die Liste muss neu geladen werden.",
                Type = ToastType.Error
            });
            // The object has already been changed locally, so the grid is reloaded to replace the
            // unsaved values with server data.
            await _grid.Refresh(false);
        }
    }

    private void CloseKimSearchDialogState()
    {
        _showKimSearchDialog = false;
        _kimSearchDoctor = null;
    }

    private void OnKimStateChanged(object sender, EventArgs e)
    {
        StateHasChanged();
    }

    #endregion

    #region Initialization

    // State icons
    public string[] SendStateIcons =
    [
        "fa-ban",                                                          // NotSending
        "fa-envelope red",                                                 // FailedMail
        "fa-envelope red",                                                 // ReturnedMail
        "fa-print red",                                                    // ReturnedPrint
        "fa-envelope-circle-check green",                                  // Mailed
        "fa-print green",                                                  // Printed
        "fa-envelope grey",                                                // Mailing
        "fa-print grey"                                                    // Printing
    ];

    private List<object> contextMenu = [];

    private List<object> _aliasContextMenu = [];

    #endregion

    #region Exams Grid

    /// <summary>
    /// This field is static, so its value is shared by every instance of the page, not kept per
    /// user or per circuit.
    /// </summary>
    private static bool _loadFailed = false;
    /// <summary>
    /// This dictionary is also static and shared by every instance. A plain Dictionary is not safe
    /// for concurrent writes.
    /// </summary>
    private static readonly Dictionary<Type, PropertyInfo[]> _examSearchProps = new Dictionary<Type, PropertyInfo[]>();

    /// <summary>
    /// Adress- und Kennungsspalten der Ärzte im Gitter.
    /// </summary>
    private void BuildDoctorAddressColumns(RenderTreeBuilder builder)
    {
        // Each column uses five sequence numbers (sequence … sequence+4), so fixed starting values
        // must lie at least 5 apart to avoid clashing.
        AddGridColumn(builder, 219, "Address.Titel", "Titel", "85", true);
        AddGridColumn(builder, 225, "Address.Vorname", "Vorname", "120", true);
        AddGridColumn(builder, 231, "Address.Nachname", "Nachname", "200", true);
        // Namenszusatz is offered only outside IsQuadeNo. The middle title, address lines and gender
        // columns are offered only when IsQuadeNo is set.
        if (!IsQuadeNo)
        {
            AddGridColumn(builder, 236, "Address.Namenszusatz", "Namenszusatz", "120", false);
        }
        if (IsQuadeNo)
        {
            AddGridColumn(builder, 241, "Address.ZwischenTitel", "Zwischentitel", "120", true);
            AddGridColumn(builder, 247, "Address.Anschriftenzeile1", "Anschriftenzeile 1", "160", false);
            AddGridColumn(builder, 253, "Address.Anschriftenzeile2", "Anschriftenzeile 2", "200", false);
            AddGridColumn(builder, 259, "Address.Geschlecht", "Geschlecht", "100", false);
        }
        AddGridColumn(builder, 264, "Address.StrasseHnr", "Straße/Hausnr.", "200", true);
        AddGridColumn(builder, 270, "Address.PLZ", "PLZ", "80", true);
        AddGridColumn(builder, 276, "Address.Ort", "Ort", "200", true);
        AddGridColumn(builder, 282, "KimAddress", "KIM-Adresse", "200", true);
        AddGridColumn(builder, 288, "Lanr", "LANR", "120", true);
        AddGridColumn(builder, 294, "Bsnr", "BSNR", "120", true);
    }

    private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string field, string headerText, string width, bool visible)
    {
        // The sequence numbers are fixed literals, which Blazor's diffing expects, so they must
        // not be computed per render.
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Field", field);
        builder.AddComponentParameter(sequence + 2, "HeaderText", headerText);
        builder.AddComponentParameter(sequence + 3, "Width", width);
        builder.AddComponentParameter(sequence + 4, "Visible", visible);
        builder.CloseComponent();
    }

    #endregion

    private sealed class ImportGroup
    {
        public int CsvImportID { get; init; }
        public CsvImport? Import { get; init; }

        /// <summary>
        /// Anzahl der Untersuchungen dieses Imports gesamt.
        /// </summary>
        public int TotalExamsCount { get; init; }

        public List<BaseExam> Exams { get; init; } = [];

        /// <summary>
        /// SendLogs des Ausschnitts für den Importstatus.
        /// </summary>
        public List<SendLog> SendLogs { get; init; } = [];
    }

    /// <summary>
    /// Zuordnung eines Arztes zu den für ihn zu versendenden Importen.
    /// </summary>
    private sealed record SendImportPlanEntry(Doctor Doctor, List<int> ImportIds);

    private sealed class SendImportItem
    {
        public int CsvImportID { get; init; }
        public string Label { get; init; } = string.Empty;

        /// <summary>
        /// Anzahl der im Import enthaltenen, in der Liste geladenen Ärzte.
        /// </summary>
        public int DoctorCount { get; init; }

        public bool Selected { get; set; }
    }

    private sealed class ReturnImportItem
    {
        public int CsvImportID { get; init; }
        public DateTime? LastSendDate { get; init; }
        public string Label { get; init; } = string.Empty;
        public bool Selected { get; set; }
    }

    public partial class DoctorCustomAdaptor(IObbeViaProxy proxy, ToastService toastService) : DataAdaptor
    {
        public IObbeViaProxy Proxy { get; set; } = proxy;
        public ToastService ToastService { get; set; } = toastService;

        // Older ReadAsync, left out: the one in DoctorsExams.DoctorAdaptorRead.razor.cs (search, sort, filter,
        // paging and the load-failure toast) is the one built.
        //public override async Task<object> ReadAsync(DataManagerRequest dm, string? key = null)
        //{
        //    // The whole doctor list is loaded on every read. The paging, sorting and filtering in
        //    // dm are ignored here.
        //    var doctors = await Proxy.GetDoctorsAsync();
        //    return doctors;
        //}

        public override async Task<object> UpdateAsync(Syncfusion.Blazor.DataManager DataManager, object Value, string KeyField, string Key)
        {
            // If Value is not a Doctor, null is passed to the proxy.
            await Proxy.UpdateDoctorAsync(Value as Doctor, "", false);
            return Value;
        }
    }
}
