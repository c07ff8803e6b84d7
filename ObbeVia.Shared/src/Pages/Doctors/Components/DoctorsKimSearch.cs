/*
 * Hosts two independent searches in one modal dialog, each with its own fields, results, running
 * flag and error text. OnParametersSet copies the doctor's address into both field sets once per
 * Doctor instance. The search buttons call the proxy with the trimmed fields and store what it
 * returns. Clicking a KIM address in either table raises OnEntrySelected with a KimSearchResult.
 * Closing goes through IsVisibleChanged, so the parent owns visibility. BuildRenderTree lays out
 * the dialog and BuildContent the two sections, and small fragment helpers render text boxes,
 * buttons, error lines, cells and address buttons.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ObbeVia.BO.Doctors;
using ObbeVia.Interfaces;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;

namespace ObbeVia.Shared.Pages.Doctors.Components;

/// <summary>
/// Dialog für die manuelle KIM-Suche zu einem Arzt: Suche im KIM-Verzeichnis (LDAP) und in der
/// KBV-Kollegensuche. Die Suchfelder sind mit der Adresse des Arztes vorbelegt; ein Klick auf eine
/// gefundene KIM-Adresse meldet sie über <see cref="OnEntrySelected"/> an den Aufrufer, der den
/// Dialog danach schließt.
/// </summary>
public class DoctorsKimSearch : ComponentBase
{
    /// <summary>
    /// Chosen address with the LANR/BSNR known from the directory entry; blank values mean
    /// "unknown" and are not applied by the caller.
    /// </summary>
    public class KimSearchResult
    {
        public string KimAddress { get; set; } = string.Empty;
        /// <summary>
        /// Filled only for directory picks whose Telematik-ID contains the searched BSNR; otherwise
        /// left empty.
        /// </summary>
        public string Bsnr { get; set; } = string.Empty;
        /// <summary>
        /// Comes from the directory entry; KBV picks leave it empty.
        /// </summary>
        public string Lanr { get; set; } = string.Empty;
    }

    [Inject] private IObbeViaProxy Proxy { get; set; } = null!;

    /// <summary>
    /// Together with IsVisibleChanged this forms a two-way binding pair; the component never
    /// assigns IsVisible itself.
    /// </summary>
    [Parameter] public bool IsVisible { get; set; }

    [Parameter] public EventCallback<bool> IsVisibleChanged { get; set; }

    [Parameter] public Doctor? Doctor { get; set; }

    /// <summary>
    /// Receives the chosen address. The dialog does not hide itself after raising this callback.
    /// </summary>
    [Parameter] public EventCallback<KimSearchResult> OnEntrySelected { get; set; }

    // LDAP-Suchfelder
    private string _vorname = string.Empty;
    private string _nachname = string.Empty;
    private string _strasse = string.Empty;
    private string _plz = string.Empty;
    private string _ort = string.Empty;
    private string _bsnr = string.Empty;

    // KBV-Suchfelder
    private string _kbvNachname = string.Empty;
    private string _kbvPlz = string.Empty;
    /// <summary>
    /// Kept as free text and passed to the proxy only trimmed. It starts empty for each doctor
    /// because it is not part of the address.
    /// </summary>
    private string _kbvDistanz = string.Empty;
    private string _kbvOrt = string.Empty;

    /// <summary>
    /// Null means no search has run yet or the last one failed, and nothing is shown. An empty list
    /// shows the line saying nothing was found.
    /// </summary>
    private List<LdapSearchEntry>? _ldapResults;
    private List<KbvSearchEntry>? _kbvResults;
    /// <summary>
    /// While true, the matching button is disabled and reads "Bitte warten...", so the same search
    /// cannot be started twice at once.
    /// </summary>
    private bool _ldapRunning;
    private bool _kbvRunning;
    private string _ldapError = string.Empty;
    private string _kbvError = string.Empty;

    /// <summary>
    /// The Doctor instance the fields were last filled for, compared by reference.
    /// </summary>
    private Doctor? _filledFor;

    protected override void OnParametersSet()
    {
        // The fields are filled once per doctor, so typing is not overwritten by a re-render of
        // the parent.
        if (Doctor == null || ReferenceEquals(_filledFor, Doctor))
            return;
        // A different Doctor instance, even one for the same doctor, refills all fields and clears
        // earlier results and errors.
        _filledFor = Doctor;

        var address = Doctor.Address;
        _vorname = address.Vorname;
        _nachname = address.Nachname;
        _strasse = address.StrasseHnr;
        _plz = address.PLZ;
        _ort = address.Ort;
        _bsnr = Doctor.Bsnr;

        _kbvNachname = address.Nachname;
        _kbvPlz = address.PLZ;
        _kbvOrt = address.Ort;
        _kbvDistanz = string.Empty;

        _ldapResults = null;
        _kbvResults = null;
        _ldapError = string.Empty;
        _kbvError = string.Empty;
    }

    private async Task SearchLdapAsync()
    {
        _ldapRunning = true;
        _ldapError = string.Empty;
        // Renders the disabled button and the cleared error before the await. The final state is
        // rendered when the click callback finishes, since the callback was created with this
        // component as its receiver.
        StateHasChanged();
        try
        {
            _ldapResults = await Proxy.SearchLdapAsync(_vorname.Trim(), _nachname.Trim(), _strasse.Trim(), _plz.Trim(), _ort.Trim(), _bsnr.Trim(), "");
        }
        catch (Exception ex)
        {
            // Clearing the results on failure hides the previous table, so the error is never
            // shown next to outdated hits.
            _ldapResults = null;
            _ldapError = "Die Suche im KIM-Verzeichnis ist fehlgeschlagen: " + ex.Message;
        }
        finally
        {
            _ldapRunning = false;
        }
    }

    private async Task SearchKbvAsync()
    {
        _kbvRunning = true;
        _kbvError = string.Empty;
        StateHasChanged();
        try
        {
            _kbvResults = await Proxy.SearchKbvAsync(_kbvNachname.Trim(), _kbvPlz.Trim(), _kbvDistanz.Trim(), _kbvOrt.Trim(), "");
        }
        catch (Exception ex)
        {
            _kbvResults = null;
            _kbvError = "Die KBV-Kollegensuche ist fehlgeschlagen: " + ex.Message;
        }
        finally
        {
            _kbvRunning = false;
        }
    }

    private Task SelectLdapAsync(LdapSearchEntry entry, string kimAddress)
    {
        // The LDAP search matches the BSNR inside the Telematik-ID, so a searched BSNR that the
        // chosen entry contains is handed back as the doctor's BSNR.
        string bsnr = _bsnr.Trim();
        // Example: a searched BSNR of " 123 " trims to "123". An entry whose Telematik-ID contains
        // "123" returns Bsnr "123"; otherwise Bsnr stays empty, which KimSearchResult treats as
        // unknown.
        if (bsnr.Length == 0 || !entry.TelematikId.Contains(bsnr, StringComparison.OrdinalIgnoreCase))
            bsnr = string.Empty;

        // The LANR comes straight from the chosen directory entry.
        return OnEntrySelected.InvokeAsync(new KimSearchResult { KimAddress = kimAddress, Lanr = entry.Lanr, Bsnr = bsnr });
    }

    private Task SelectKbvAsync(string kimAddress)
    {
        // KBV hits carry no LANR or BSNR here, so only the address is handed back.
        return OnEntrySelected.InvokeAsync(new KimSearchResult { KimAddress = kimAddress });
    }

    private Task CloseAsync()
    {
        // Only asks the parent to hide the dialog; the fields and results stay as they are for the
        // same Doctor.
        return IsVisibleChanged.InvokeAsync(false);
    }

    private static string DoctorLabel(Doctor? doctor)
    {
        if (doctor == null)
            return string.Empty;
        var a = doctor.Address;
        // Example: Titel "Dr.", an empty Vorname, Nachname "Muster", an empty street, PLZ "12345"
        // and Ort "Stadt" give "Dr. Muster, 12345 Stadt". Blank parts are dropped together with
        // their separators.
        string name = string.Join(" ", new[] { a.Titel, a.Vorname, a.Nachname }.Where(s => !string.IsNullOrWhiteSpace(s)));
        string place = string.Join(" ", new[] { a.PLZ, a.Ort }.Where(s => !string.IsNullOrWhiteSpace(s)));
        return string.Join(", ", new[] { name, a.StrasseHnr, place }.Where(s => !string.IsNullOrWhiteSpace(s)));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfDialog>(0);
        builder.AddComponentParameter(1, "Width", "900px");
        builder.AddComponentParameter(2, "IsModal", true);
        builder.AddComponentParameter(3, "ShowCloseIcon", true);
        builder.AddComponentParameter(4, "Visible", IsVisible);
        // Forwards the dialog's own close, for example via its close icon, to the parent instead
        // of keeping visibility here.
        builder.AddComponentParameter(5, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => IsVisibleChanged.InvokeAsync(value)));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.OpenComponent<DialogTemplates>(0);
            dialogBuilder.AddAttribute(1, "Header", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.AddContent(0, "KIM-Adresse suchen");
            }));
            // The method group is cast to RenderFragment, so the content is rebuilt from the
            // current fields on every render.
            dialogBuilder.AddAttribute(2, "Content", (RenderFragment)BuildContent);
            dialogBuilder.CloseComponent();

            dialogBuilder.OpenComponent<DialogButtons>(3);
            dialogBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(buttonsBuilder =>
            {
                buttonsBuilder.OpenComponent<DialogButton>(0);
                buttonsBuilder.AddComponentParameter(1, "Content", "Schließen");
                buttonsBuilder.AddComponentParameter(2, "IsPrimary", false);
                buttonsBuilder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
                buttonsBuilder.CloseComponent();
            }));
            dialogBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "kim-search");

        builder.OpenElement(2, "p");
        builder.AddContent(3, DoctorLabel(Doctor));
        builder.CloseElement();

        // --- KIM-Verzeichnis (LDAP) ---
        builder.OpenElement(4, "h6");
        builder.AddContent(5, "KIM-Verzeichnis");
        builder.CloseElement();
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row");
        // Each box writes straight into its backing field on change, and the next render reads the
        // shown value back from that field.
        builder.AddContent(8, Field("kimsearch-vorname", "Vorname", _vorname, v => _vorname = v, "col-6 col-md-4"));
        builder.AddContent(9, Field("kimsearch-nachname", "Nachname", _nachname, v => _nachname = v, "col-6 col-md-4"));
        builder.AddContent(10, Field("kimsearch-bsnr", "BSNR", _bsnr, v => _bsnr = v, "col-6 col-md-4"));
        builder.AddContent(11, Field("kimsearch-strasse", "Straße/Hausnr.", _strasse, v => _strasse = v, "col-6 col-md-4"));
        builder.AddContent(12, Field("kimsearch-plz", "PLZ", _plz, v => _plz = v, "col-6 col-md-4"));
        builder.AddContent(13, Field("kimsearch-ort", "Ort", _ort, v => _ort = v, "col-6 col-md-4"));
        builder.CloseElement();
        builder.AddContent(14, SearchButton("kimsearch-ldap", _ldapRunning, SearchLdapAsync));
        builder.AddContent(15, Error(_ldapError));
        // Regions give each result table its own sequence-number space, so their numbers starting
        // at 0 do not clash with this method's.
        builder.OpenRegion(16);
        BuildLdapResults(builder);
        builder.CloseRegion();

        // --- KBV-Kollegensuche ---
        builder.OpenElement(17, "h6");
        builder.AddAttribute(18, "class", "mt-4");
        builder.AddContent(19, "KBV-Kollegensuche");
        builder.CloseElement();
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "row");
        builder.AddContent(22, Field("kbvsearch-nachname", "Nachname", _kbvNachname, v => _kbvNachname = v, "col-6 col-md-3"));
        builder.AddContent(23, Field("kbvsearch-plz", "PLZ", _kbvPlz, v => _kbvPlz = v, "col-6 col-md-3"));
        builder.AddContent(24, Field("kbvsearch-distanz", "Umkreis (km)", _kbvDistanz, v => _kbvDistanz = v, "col-6 col-md-3"));
        builder.AddContent(25, Field("kbvsearch-ort", "Ort", _kbvOrt, v => _kbvOrt = v, "col-6 col-md-3"));
        builder.CloseElement();
        builder.AddContent(26, SearchButton("kimsearch-kbv", _kbvRunning, SearchKbvAsync));
        builder.AddContent(27, Error(_kbvError));
        builder.OpenRegion(28);
        BuildKbvResults(builder);
        builder.CloseRegion();

        builder.CloseElement();
    }

    private RenderFragment Field(string id, string placeholder, string value, Action<string> setValue, string cssClass) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.OpenComponent<SfTextBox>(2);
        builder.AddComponentParameter(3, "ID", id);
        builder.AddComponentParameter(4, "Placeholder", placeholder);
        builder.AddComponentParameter(5, "FloatLabelType", FloatLabelType.Always);
        builder.AddComponentParameter(6, "Value", value);
        // A null text from the box is stored as empty, so the searches can call Trim without null
        // checks.
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, v => setValue(v ?? string.Empty)));
        builder.CloseComponent();
        builder.CloseElement();
    };

    private RenderFragment SearchButton(string id, bool running, Func<Task> search) => builder =>
    {
        builder.OpenComponent<SfButton>(0);
        builder.AddComponentParameter(1, "id", id);
        builder.AddComponentParameter(2, "type", "button");
        builder.AddComponentParameter(3, "CssClass", "mt-2");
        // The running flag both disables the button and swaps its label, and the search runs as
        // the click callback.
        builder.AddComponentParameter(4, "Disabled", running);
        builder.AddComponentParameter(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, search));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(b => b.AddContent(0, running ? "Bitte warten..." : "Suchen")));
        builder.CloseComponent();
    };

    private static RenderFragment Error(string error) => builder =>
    {
        // An empty error renders nothing at all, so no blank red line appears.
        if (string.IsNullOrEmpty(error))
            return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "kim-search-error");
        builder.AddAttribute(2, "style", "color:red;");
        builder.AddContent(3, error);
        builder.CloseElement();
    };

    private void BuildLdapResults(RenderTreeBuilder builder)
    {
        if (_ldapResults == null)
            return;
        if (_ldapResults.Count == 0)
        {
            builder.AddMarkupContent(0, "<div class=\"detail-view\">Im KIM-Verzeichnis wurde kein passender Eintrag gefunden.</div>");
            return;
        }

        builder.OpenElement(1, "table");
        builder.AddAttribute(2, "class", "table table-sm kim-search-results");
        builder.AddMarkupContent(3, "<thead><tr><th>Name</th><th>Anschrift</th><th>LANR</th><th>Telematik-ID</th><th>KIM-Adressen</th></tr></thead>");
        builder.OpenElement(4, "tbody");
        foreach (var entry in _ldapResults)
        {
            builder.OpenElement(5, "tr");
            // Rows are keyed by the entry object, so they match by instance across renders of the
            // same result list.
            builder.SetKey(entry);
            string name = string.Join(" ", new[] { entry.Titel, entry.Vorname, entry.Nachname }.Where(s => !string.IsNullOrWhiteSpace(s)));
            // Falls back to the directory's display name when title, first name and last name are
            // all blank.
            builder.AddContent(6, Cell(string.IsNullOrWhiteSpace(name) ? entry.DisplayName : name));
            // Trimming spaces and commas drops a dangling separator: an empty street gives "12345
            // Stadt" instead of ", 12345 Stadt", and a fully empty address gives an empty cell.
            builder.AddContent(7, Cell($"{entry.StrasseHnr}, {entry.PLZ} {entry.Ort}".Trim(' ', ',')));
            builder.AddContent(8, Cell(entry.Lanr));
            builder.AddContent(9, Cell(entry.TelematikId));
            builder.OpenElement(10, "td");
            // Shows one button per address. A row without addresses leaves this cell empty,
            // whereas the KBV table prints a note.
            foreach (var address in entry.KimAddresses)
            {
                // The lambda captures this row's entry and address, so the click hands back
                // exactly that pair.
                builder.AddContent(11, AddressButton(address, () => SelectLdapAsync(entry, address)));
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildKbvResults(RenderTreeBuilder builder)
    {
        if (_kbvResults == null)
            return;
        if (_kbvResults.Count == 0)
        {
            builder.AddMarkupContent(0, "<div class=\"detail-view\">In der KBV-Kollegensuche wurde kein passender Eintrag gefunden.</div>");
            return;
        }

        builder.OpenElement(1, "table");
        builder.AddAttribute(2, "class", "table table-sm kim-search-results");
        builder.AddMarkupContent(3, "<thead><tr><th>Name</th><th>Anschrift</th><th>KIM-Adressen</th></tr></thead>");
        builder.OpenElement(4, "tbody");
        foreach (var entry in _kbvResults)
        {
            builder.OpenElement(5, "tr");
            builder.SetKey(entry);
            builder.AddContent(6, Cell(entry.Name));
            builder.AddContent(7, Cell($"{entry.StrasseHnr}, {entry.PLZ} {entry.Ort}".Trim(' ', ',')));
            builder.OpenElement(8, "td");
            // A hit without any KIM address still gets its row, with a note in place of buttons.
            if (entry.KimAddresses.Count == 0)
                builder.AddContent(9, "keine KIM-Adresse");
            foreach (var address in entry.KimAddresses)
            {
                builder.AddContent(10, AddressButton(address, () => SelectKbvAsync(address)));
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private static RenderFragment Cell(string text) => builder =>
    {
        builder.OpenElement(0, "td");
        builder.AddContent(1, text);
        builder.CloseElement();
    };

    /// <summary>
    /// Renders a check icon before the address; clicking the button runs the given selection
    /// callback.
    /// </summary>
    private RenderFragment AddressButton(string address, Func<Task> select) => builder =>
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "btn-action kim-address");
        builder.AddAttribute(3, "title", "Diese KIM-Adresse übernehmen");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, select));
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "fa-sharp-duotone fa-light fa-check pe-1");
        builder.CloseElement();
        builder.AddContent(7, address);
        builder.CloseElement();
    };
}
