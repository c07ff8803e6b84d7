/*
 * Blazor settings panel, rendered by hand in BuildRenderTree, for choosing the print-document
 * output type, the output folder and a letter template. Output type and folder are bound two-way
 * to the DocumentSettings parameter. The template is edited in a modal Syncfusion document editor:
 * it is loaded from DocumentSettings.Template when the editor is created and written back as bytes
 * on OK. Validation hooks the shared EditContext: a handler resolves the folder to a network path,
 * calls the server-side validator and puts each error into this component's own
 * ValidationMessageStore. ValidateAsync lets a caller trigger that handler and await its boolean
 * outcome, and Dispose detaches the handler again.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DocumentEditor;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using System.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace ObbeVia.Shared.SettingsComponents;
/// <summary>
/// Must be given DocumentSettings, EditContext and Settings before initialization, because
/// OnInitialized builds the message store on EditContext and subscribes to its validation event
/// straight away.
/// </summary>
public class DocumentSettingsEdit : ComponentBase, IDisposable
{
    /// <summary>
    /// Holds only the messages this component adds; the validation handler clears it at the start
    /// of every run, so messages from a previous run never linger.
    /// </summary>
    private ValidationMessageStore? _messageStore;
    /// <summary>
    /// Kept as a field so that Dispose can unsubscribe the very same delegate instance that
    /// OnInitialized subscribed.
    /// </summary>
    private EventHandler<ValidationRequestedEventArgs>? _validationRequestedHandler;
    /// <summary>
    /// Created anew by each ValidateAsync call and completed at the end of the validation handler;
    /// it stays null until ValidateAsync is first used.
    /// </summary>
    private TaskCompletionSource<bool>? _validationCompletionSource;

    [Parameter]
    public DocumentSettings DocumentSettings { get; set; } = default!;

    [Parameter]
    public EditContext EditContext { get; set; } = default!;

    [Parameter]
    public Settings Settings { get; set; } = default!;

    [Inject]
    private SfDialogService DialogService { get; set; } = default!;

    [Inject]
    private IAppState AppState { get; set; } = default!;

    [Inject]
    private IObbeViaProxy Proxy { get; set; } = default!;

    [Inject]
    private IFolderDialogService FolderDialog { get; set; } = default!;

    [Inject]
    private IJSRuntime JS { get; set; } = default!;

    private bool _focusPending = true;
    /// <summary>
    /// Offered by the insert-field dropdown and turned into MERGEFIELD codes in
    /// ShowInsertFielddialog; OnInitialized can replace the whole array.
    /// </summary>
    private string[] _mergeFieldItems = ["ScreeningID", "Titel", "Vorname", "Nachname", "Namenszusatz", "StrasseHausnummer","Adresszusatz", "PLZ", "Wohnort", "Teilort", "Geburtsdatum","Untersuchungsdatum", "MEName", "MEName"];
    public SfTextBox? txtOutputPath { get; set; }
    public SfDialog? DocEditorDialog { get; set; }
    public SfDocumentEditorContainer? DocEditorRef { get; set; }
    private string _selectedMergeField { get; set; } = default!;
    private string TipDescription { get; set; } = default!;
    private string TipTitle { get; set; } = default!;
    /// <summary>
    /// Looked up by the ID of the element that receives focus; OnInitialized overwrites the entry
    /// at index 1, so the "outputpath" entry must stay in that position.
    /// </summary>
    private List<TooltipModel> _tooltipList =
    [
        new TooltipModel {ID="outputtype",Name="Ausgabeart", Description ="Wählen Sie hier aus, ob die Druckdokumente als PDF, CSV oder in beiden Formaten ausgegeben werden sollen."},
        new TooltipModel {ID="outputpath", Name="Ausgabepfad", Description="Geben Sie hier den Pfad an, in dem die Druckdokumente entweder als PDF und/oder als CSV-Datei gespeichert werden sollen. Die Dateien werden immer mit dem aktuellen Datum im Format JJJJ-MM-TT benannt. Sofern bereits eine Datei für den aktuellen Tag existiert, wird eine fortlaufende Nummer angehängt."},
        new TooltipModel {ID="doceditor", Name="Dokumententext für PDF bearbeiten", Description="Hier können Sie den Text des Serienbriefes bearbeiten. Der Editor kann Serienbriefe von Microsoft Word öffnen und bietet Ihnen die Möglichkeit, das Layout des Dokuments anzupassen. Sie können Platzhalter für Seriendruckfelder einfügen und das Dokument anschließend als Vorlage speichern."}
    ];
    /// <summary>
    /// Runs before the shared tooltip shows; it fills TipTitle and TipDescription, which the
    /// tooltip's ContentTemplate renders.
    /// </summary>
    public void OnTooltipRender(TooltipEventArgs args)
    {
        var match = _tooltipList.FirstOrDefault(c=>c.ID==args.Target.ID);
        // Focusable controls with no entry in the list get no tooltip at all, because the render
        // is cancelled rather than shown empty.
        if (match == null)
        {
            args.Cancel = true;
            return;
        }
        TipDescription = match.Description;
        TipTitle = match.Name;
    }
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The store is tied to this EditContext, so its messages appear in the ValidationMessage
        // components rendered below.
        _messageStore = new ValidationMessageStore(EditContext!);
        // In the Local app type the output-path tooltip is replaced with text that asks for a
        // network path reachable from both client and server.
        if(AppState.AppType==MMAppType.Local)
        {
            _tooltipList[1] = new TooltipModel{ID="outputpath", Name="Ausgabepfad", Description="Geben Sie hier den Netzwerkpfad an, auf dem der Server die Druckdokumente entweder als PDF und/oder als CSV-Datei speichern soll. Das Netzlaufwerk muss sowohl vom Client, als auch vom Server aus erreichbar sein." };
        }
        // For the "QuadeNo" screening system, the default merge-field names are replaced entirely by
        // this set, and the insert-field dropdown offers only these.
        if(AppState.Settings.DatabaseSettings.ScreeningSystem == "QuadeNo")
        {
            _mergeFieldItems =
            [
                  "Screeningfallnummer",
                  "TeilnehmerinTitel",
                  "TeilnehmerinVornamen",
                  "TeilnehmerinNachname",
                  "TeilnehmerinStrasseHausnummer",
                  "TeilnehmerinAnschriftenzusatz",
                  "TeilnehmerinPLZ",
                  "TeilnehmerinOrt",
                  "AufnahmeDatum",
                  "Mammographieeinheit"];
        }

        // The handler is an async lambda on a plain EventHandler, so EditContext.Validate returns
        // as soon as the first await is reached; the real outcome is reported later through
        // _validationCompletionSource.
        _validationRequestedHandler = async (sender, args) =>
        {
            if (EditContext is not null)
            {
                _messageStore!.Clear();
                // Re-renders once so that the messages just cleared disappear before the awaited
                // server call runs.
                InvokeAsync(StateHasChanged);
                // An empty string marks a folder that could not be resolved to a network path; any
                // other value is the resolved path, which replaces what the user typed, so a
                // mapped drive is stored as its network form.
                string uncPath = FolderDialog.GetNetworkPathIfMapped(DocumentSettings.OutputFolder);
                if (uncPath == "")
                {
                    var fieldIdentifier = new FieldIdentifier(DocumentSettings, nameof(DocumentSettings.OutputFolder));
                    _messageStore.Add(fieldIdentifier, "Der Ausgabepfad ist kein Netzwerkpfad!");
                }
                else
                {
                    DocumentSettings.OutputFolder = uncPath;
                }
                // The server-side validator receives both the edited document settings and the
                // full Settings, and returns a FluentValidation result.
                var result = await Proxy.ValidateDocumentSettingsAsync(DocumentSettings,Settings);
                if (result.Errors.Any())
                {
                    foreach (var error in result.Errors)
                    {
                        // Each error is attached to DocumentSettings under the property name the
                        // validator reports, so only the names OutputType, OutputFolder, Template
                        // and GeneralError reach a ValidationMessage in this component; an error
                        // without a property name is shown under the output folder.
                        var fieldName = error.PropertyName ?? nameof(DocumentSettings.OutputFolder);

                        var fieldIdentifier = new FieldIdentifier(DocumentSettings, fieldName);
                        _messageStore.Add(fieldIdentifier, error.ErrorMessage);
                    }
                }

                // Tells the rendered ValidationMessage components to read the store again after
                // the messages were added.
                EditContext.NotifyValidationStateChanged();
                // The outcome is true only when the server found no error and the folder resolved;
                // for example a server-valid result with an unresolved folder still yields false.
                // The null-conditional call means nothing is signalled when validation was started
                // by something other than ValidateAsync.
                _validationCompletionSource?.SetResult(result.IsValid && uncPath != "");
            }
        };
        EditContext.OnValidationRequested += _validationRequestedHandler;
    }
    /// <summary>
    /// Without removing the handler, the EditContext, which outlives this component, would keep
    /// calling into it after disposal.
    /// </summary>
    public void Dispose()
    {
        // Remove the handler when the component is disposed
        if (_validationRequestedHandler is not null)
        {
            EditContext.OnValidationRequested -= _validationRequestedHandler;
        }
    }
    /// <summary>
    /// The completion source must exist before Validate is called, because Validate raises the
    /// event that the handler completes. The returned task finishes only after the handler's server
    /// call, and a second call replaces the source of the first.
    /// </summary>
    public async Task<bool> ValidateAsync()
    {
        _validationCompletionSource = new TaskCompletionSource<bool>();
        EditContext.Validate();

        // Wait for the validation to complete
        var result = await _validationCompletionSource.Task;
        return result;
    }
    /// <summary>
    /// The editor returns the document as a Base64 string; the decoded bytes become the template
    /// that OnCreated later opens as Docx. Setting _editTemplate to false hides the dialog through
    /// its Visible binding.
    /// </summary>
    private async void DialogOKClick(MouseEventArgs obj)
    {
        var arry = Convert.FromBase64String(await DocEditorRef!.DocumentEditor.SaveAsBlobAsync());
        DocumentSettings.Template = arry;
        arry = null;
        _editTemplate = false;
        InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// Only hides the dialog; DocumentSettings.Template keeps its previous bytes.
    /// </summary>
    private void DialogCancelClick(MouseEventArgs obj)
    {
        _editTemplate = false;
    }
    /// <summary>
    /// DocEditorDialog is already captured because the dialog is rendered with the component,
    /// before this button can be clicked.
    /// </summary>
    private void ShowEditor()
    {
        DocEditorDialog!.RefreshPositionAsync();
        _editTemplate = true;
    }
    /// <summary>
    /// Runs once the dialog is visible: the inline showBackdrop script forces the overlay to show
    /// and lifts the dialog's height limit, then the editor is resized to the now-visible container
    /// and zoomed so one whole page fits.
    /// </summary>
    private async void DialogOpened(OpenEventArgs args)
    {
        var editor = DocEditorRef!.DocumentEditor;
        if (editor != null)
        {
            await JS.InvokeVoidAsync("showBackdrop");
            await editor.ResizeAsync();
            await editor!.FitPageAsync(PageFitType.FitOnePage);
        }
    }
    /// <summary>
    /// Loads the stored template into the editor when the editor container is created; a null or
    /// empty template leaves the editor with a blank document. The stream is disposed once the
    /// editor has opened it.
    /// </summary>
    public async void OnCreated(object args)
    {
        var editor = DocEditorRef!.DocumentEditor;
        if (editor != null && DocumentSettings.Template != null && DocumentSettings.Template.Length > 0)
        {
            Stream? documentStream = new MemoryStream(DocumentSettings.Template);
            await editor.OpenAsync(documentStream, ImportFormatType.Docx);
            documentStream.Dispose();
            documentStream = null;
        }
    }
    /// <summary>
    /// The id compared here is the Id of the custom toolbar item defined in Items; built-in toolbar
    /// items are handled by the editor itself.
    /// </summary>
    public async void OnToolbarClick(ClickEventArgs args)
    {
        if (args.Item.Id == "insertField")
        {
            await ShowInsertFielddialog();
        }
    }
    /// <summary>
    /// Shows a prompt whose body is a dropdown of _mergeFieldItems bound to _selectedMergeField,
    /// then inserts the chosen name as a merge field at the caret.
    /// </summary>
    private async Task ShowInsertFielddialog()
    {
        // Reset before every prompt so that a choice from an earlier prompt is not reused.
        _selectedMergeField = "";
        var options = new DialogOptions
        {
            ChildContent = builder =>
            {
                // These sequence numbers belong to this separate render fragment and only need to
                // be unique within it.
                builder.OpenComponent<SfDropDownList<string, string>>(141);
                builder.AddAttribute(142, "CssClass", "e-tbar-btn e-tbar-btn-text");
                builder.AddAttribute(143, "ID", "insertField");
                builder.AddAttribute(144, "DataSource", _mergeFieldItems);
                builder.AddAttribute(145, "Placeholder", "Bitte wählen");
                builder.AddAttribute(146, "Width", "300px");
                builder.AddAttribute(147, "Value", _selectedMergeField);
                builder.AddAttribute(148, "ValueChanged", EventCallback.Factory.CreateInferred<string>(this, __value => _selectedMergeField = __value, _selectedMergeField));
                builder.AddAttribute(149, "ValueExpression", (Expression<Func<string>>)(() => _selectedMergeField));
                builder.CloseComponent();
                builder.AddMarkupContent(150, "\r\n");
            }
        };
        // A non-null result is taken as confirmation of the prompt; the title asks to insert the
        // field at the current position.
        var newfield = await DialogService.PromptAsync((string?)null, "Seriendruckfeld an aktueller Position einfügen", options);
        if(newfield is not null && _selectedMergeField is not null && DocEditorRef is not null)
        { 
            // Builds a Word field code, for example choosing PLZ gives MERGEFIELD PLZ \*
            // MERGEFORMAT, where the doubled backslash in the literal becomes a single one.
            await DocEditorRef!.DocumentEditor.Editor!.InsertFieldAsync("MERGEFIELD "+_selectedMergeField+" \\* MERGEFORMAT");
        }
    }
    private void OpenFolderDialog()
    {
        // A null or empty result, as when no folder is picked, leaves the current output folder
        // unchanged.
        string selectedPath = FolderDialog.SelectFolder();
        if (!string.IsNullOrEmpty(selectedPath))
        {
            DocumentSettings.OutputFolder = selectedPath;
        }
    }
    /// <summary>
    /// Drives the dialog's Visible attribute; set by ShowEditor and the dialog buttons, and updated
    /// back through VisibleChanged when the dialog closes itself.
    /// </summary>
    private bool _editTemplate;
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The tooltip wraps the form fields and opens on focus for any element matching the Target
        // selector; its content is filled per element by OnTooltipRender.
        __builder.OpenComponent<Syncfusion.Blazor.Popups.SfTooltip>(0);
        __builder.AddAttribute(1, "Width", "300px");
        __builder.AddAttribute(2, "ID", "TooltipSmtp");
        __builder.AddAttribute(3, "Position", Syncfusion.Blazor.Popups.Position.BottomLeft);
        __builder.AddAttribute(4, "OffsetX", 290d);
        __builder.AddAttribute(5, "OpensOn", "Focus");
        __builder.AddAttribute(6, "ShowTipPointer", false);
        __builder.AddAttribute(7, "Target", ".e-control, .e-ddl");
        __builder.AddAttribute(8, "OnRender", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.TooltipEventArgs>(this, OnTooltipRender));
        __builder.AddAttribute(9, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((builder) =>
            {
                builder.OpenElement(10, "h6");
                builder.AddContent(11, TipTitle);
                builder.CloseElement();
                builder.AddMarkupContent(12, "\r\n        <hr style=\"margin-top: 0; margin-bottom: 5px;\">\r\n        ");
                builder.OpenElement(13, "p");
                builder.AddContent(14, TipDescription);
                builder.CloseElement();
            }));
        __builder.AddAttribute(15, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((builder) =>
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "row");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "col-6 col-md-6");
                // Output-type dropdown bound to DocumentSettings.OutputType; its items come from
                // the outputs list, whose Text is shown and whose ValueEnum is the selected value.
                builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<ObbeVia.BO.DocumentOutputType?, ObbeVia.BO.DropDownListModel>>(20);
                builder.AddAttribute(21, nameof(Syncfusion.Blazor.DropDowns.SfDropDownList<string,DropDownListModel>.ID), "outputtype");
                builder.AddAttribute(22, nameof(Syncfusion.Blazor.DropDowns.SfDropDownList<DocumentOutputType?, DropDownListModel>.Placeholder), "Ausgabeart");
                builder.AddAttribute(23, nameof(Syncfusion.Blazor.DropDowns.SfDropDownList<DocumentOutputType?, DropDownListModel>.FloatLabelType), Syncfusion.Blazor.Inputs.FloatLabelType.Always);
                builder.AddAttribute(24, nameof(Syncfusion.Blazor.DropDowns.SfDropDownList<DocumentOutputType?, DropDownListModel>.DataSource), outputs);
                builder.AddAttribute(25, nameof(Syncfusion.Blazor.DropDowns.SfDropDownList<DocumentOutputType?, DropDownListModel>.Value), DocumentSettings.OutputType);
                builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.CreateInferred<ObbeVia.BO.DocumentOutputType?>(this,__value => DocumentSettings.OutputType = __value, DocumentSettings.OutputType));
                builder.AddAttribute(27, nameof(Syncfusion.Blazor.DropDowns.SfDropDownList<DocumentOutputType?, DropDownListModel>.ValueExpression), (System.Linq.Expressions.Expression<System.Func<ObbeVia.BO.DocumentOutputType?>>)(()=>DocumentSettings.OutputType));
                builder.AddAttribute(28, nameof(Syncfusion.Blazor.DropDowns.SfDropDownList<DocumentOutputType?, DropDownListModel>.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder) =>
                {
                    builder.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListFieldSettings>(29);
                    // These strings must match the property names of DropDownListModel, or the
                    // list shows no text and selects no value.
                    builder.AddAttribute(30, nameof(Syncfusion.Blazor.DropDowns.DropDownListFieldSettings.Text), "Text");
                    builder.AddAttribute(31, nameof(Syncfusion.Blazor.DropDowns.DropDownListFieldSettings.Value),"ValueEnum");
                    builder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(32, "\r\n                ");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "validation-container");

                // Shows messages stored under DocumentSettings and the property name OutputType.
                builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<ObbeVia.BO.DocumentOutputType?>>(35);
                builder.AddAttribute(36, "For",(System.Linq.Expressions.Expression<System.Func<ObbeVia.BO.DocumentOutputType?>>)(()=>DocumentSettings.OutputType));
                builder.CloseComponent();

                // The non-breaking space keeps one line of content in each validation container
                // whether or not a message is shown.
                builder.AddContent(37, "\u00A0");
                builder.CloseElement(); // div
                builder.CloseElement(); // div
                builder.CloseElement(); // div
                builder.AddMarkupContent(38, "\r\n        ");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "row");
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "col-12 col-md-6");
                // Folder text box bound two-way to DocumentSettings.OutputFolder; the validation
                // handler may overwrite the bound value with the resolved network path.
                builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(43);
                builder.AddAttribute(44, nameof(Syncfusion.Blazor.Inputs.SfTextBox.ID), "outputpath");
                builder.AddAttribute(45, nameof(Syncfusion.Blazor.Inputs.SfTextBox.Placeholder), "Ausgabepfad");
                builder.AddAttribute(46, nameof(Syncfusion.Blazor.Inputs.SfTextBox.FloatLabelType), Syncfusion.Blazor.Inputs.FloatLabelType.Always);
                builder.AddAttribute(47, nameof(Syncfusion.Blazor.Inputs.SfTextBox.Value), DocumentSettings.OutputFolder);
                builder.AddAttribute(48, "ValueChanged", EventCallback.Factory.CreateInferred<System.String>(this,__value => DocumentSettings.OutputFolder = __value,DocumentSettings.OutputFolder));
                builder.AddAttribute(49, nameof(Syncfusion.Blazor.Inputs.SfTextBox.ValueExpression), (System.Linq.Expressions.Expression<System.Func<string>>)(()=>DocumentSettings.OutputFolder));
                builder.AddComponentReferenceCapture(50, (__value)=>txtOutputPath = (Syncfusion.Blazor.Inputs.SfTextBox)__value);
                builder.CloseComponent();
                builder.AddMarkupContent(51, "\r\n                ");
                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "validation-container");

                builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<System.String>>(54);
                builder.AddAttribute(55, "For",(System.Linq.Expressions.Expression<System.Func<string>>)(()=>DocumentSettings.OutputFolder));
                builder.CloseComponent();
                builder.AddContent(56, "\u00A0");
                builder.CloseElement(); // div end
                builder.CloseElement(); // div end
                builder.AddMarkupContent(57, "\r\n            ");
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "col-12 col-md-1");
                builder.AddAttribute(60, "style", "display: flex;align-items: center;margin-top: 7px;");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(61);
                builder.AddAttribute(62, nameof(Syncfusion.Blazor.Buttons.SfButton.ID), "openfolder");
                builder.AddAttribute(63, nameof(Syncfusion.Blazor.Buttons.SfButton.type), "button");
                builder.AddAttribute(64, nameof(Syncfusion.Blazor.Buttons.SfButton.IconCss), "fa-sharp-duotone fa-light fa-lg fa-folder-magnifying-glass");
                builder.AddAttribute(65, nameof(Syncfusion.Blazor.Buttons.SfButton.CssClass), "e-outline e-primary");
                // Opens the folder picker; a chosen path is written into the same bound property
                // as the text box.
                builder.AddAttribute(66, nameof(Syncfusion.Blazor.Buttons.SfButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, OpenFolderDialog));
                builder.AddAttribute(67, nameof(Syncfusion.Blazor.Buttons.SfButton.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder) =>
                {
                    builder.AddContent(68, "Durchsuchen");
                }));
                builder.CloseComponent();
                builder.CloseElement(); // div
                builder.CloseElement(); // div
                builder.AddMarkupContent(69, "\r\n        ");

                builder.AddMarkupContent(70, "<p class=\"mx-2\">Mit dem Word-Editor, den Sie über die nachfolgende Schaltfläche öffnen, können Sie das Drucklayout für einen Serienbrief bearbeiten.<br>\r\n            Wir empfehlen, das Dokument zunächst in Microsoft Word zu erstellen und anschließend im Word-Editor von ObbeVia zu öffnen.<br>\r\n            In den meisten Fällen wird das Dokument vollständig korrekt übernommen. Sollte es in Ihrem Dokument zu leichten Abweichungen kommen, können Sie diese direkt im ObbeVia anpassen.</p>\r\n        ");
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "row mb-2");
                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "col-12");
                builder.AddAttribute(75, "style", "display: flex; align-items: center;");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(76);
                builder.AddAttribute(77, nameof(Syncfusion.Blazor.Buttons.SfButton.ID), "doceditorbtn");
                // Opens the template editor dialog by setting _editTemplate through ShowEditor.
                builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowEditor));
                builder.AddAttribute(79, nameof(Syncfusion.Blazor.Buttons.SfButton.type), "button");
                builder.AddAttribute(80, nameof(Syncfusion.Blazor.Buttons.SfButton.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder) =>
                {
                    builder.AddMarkupContent(81, "Dokumententext für PDF bearbeiten");
                }));
                builder.CloseComponent();

                builder.AddMarkupContent(82, "\r\n                ");
                builder.OpenElement(83, "div");
                builder.AddAttribute(84, "class", "validation-container");
                builder.AddAttribute(85, "style", "margin-left:0.5rem;");

                // Shows template errors, stored under the property name Template.
                builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<System.Byte[]>>(86);
                builder.AddAttribute(87, "For",(System.Linq.Expressions.Expression<System.Func<byte[]>>)(()=> DocumentSettings.Template));
                builder.CloseComponent();

                builder.AddContent(88, "\u00A0");
                builder.CloseElement(); // div
                builder.CloseElement(); // div
                builder.CloseElement(); // div
            }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(89, "\r\n\r\n");
        __builder.OpenElement(90, "div");
        __builder.AddAttribute(91, "class", "validation-container");
        __builder.AddAttribute(92, "style", "margin-left:0.5rem;");

        // Shows errors stored under GeneralError, placed outside the tooltip below the other
        // fields.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<string>>(93);
        __builder.AddAttribute(94, "For", (System.Linq.Expressions.Expression<System.Func<string>>)(() => DocumentSettings.GeneralError));
        __builder.CloseComponent();

        __builder.AddContent(95, "\u00A0");
        __builder.CloseElement(); // div
        __builder.AddMarkupContent(96, "\r\n\r\n\r\n");
        // Modal template-editor dialog sized to 90% of the viewport; AllowPrerender renders it
        // with the component, so the reference captures for the dialog and the editor are set
        // before it is first opened.
        __builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(97);
        __builder.AddAttribute(98, nameof(Syncfusion.Blazor.Popups.SfDialog.ID), "doceditordlg");
        __builder.AddAttribute(99, nameof(Syncfusion.Blazor.Popups.SfDialog.Width), "90%");
        __builder.AddAttribute(100, nameof(Syncfusion.Blazor.Popups.SfDialog.Height), "90%");
        __builder.AddAttribute(101, nameof(Syncfusion.Blazor.Popups.SfDialog.IsModal), true);
        __builder.AddAttribute(102, nameof(Syncfusion.Blazor.Popups.SfDialog.AllowPrerender), true);
        __builder.AddAttribute(103, nameof(Syncfusion.Blazor.Popups.SfDialog.Visible), _editTemplate);
        __builder.AddAttribute(104, nameof(Syncfusion.Blazor.Popups.SfDialog.VisibleChanged), EventCallback.Factory.CreateInferred<System.Boolean>(this, __value => _editTemplate = __value, _editTemplate));
        __builder.AddAttribute(105, nameof(Syncfusion.Blazor.Popups.SfDialog.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder) =>
        {
            builder.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(106);
            builder.AddAttribute(107, nameof(Syncfusion.Blazor.Popups.DialogTemplates.Header), (Microsoft.AspNetCore.Components.RenderFragment)((builder) =>
            {
                builder.AddContent(108, "Briefvorlage bearbeiten");
            }));
            builder.AddAttribute(109, nameof(Syncfusion.Blazor.Popups.DialogTemplates.Content), (Microsoft.AspNetCore.Components.RenderFragment)((builder) =>
            {
                builder.OpenComponent<Syncfusion.Blazor.DocumentEditor.SfDocumentEditorContainer>(110);
                builder.AddAttribute(111, nameof(Syncfusion.Blazor.DocumentEditor.SfDocumentEditorContainer.EnableToolbar), true);
                builder.AddAttribute(112, nameof(Syncfusion.Blazor.DocumentEditor.SfDocumentEditorContainer.Width), "100%");
                builder.AddAttribute(113, nameof(Syncfusion.Blazor.DocumentEditor.SfDocumentEditorContainer.Height), "100%");
                // The toolbar shows the built-in and custom entries listed in Items.
                builder.AddAttribute(114, nameof(Syncfusion.Blazor.DocumentEditor.SfDocumentEditorContainer.ToolbarItems), (object)Items);
                builder.AddAttribute(115, nameof(Syncfusion.Blazor.DocumentEditor.SfDocumentEditorContainer.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder) =>
                {
                    builder.OpenComponent<Syncfusion.Blazor.DocumentEditor.DocumentEditorContainerEvents>(116);
                    // Created loads the stored template; OnToolbarClick handles the custom
                    // insert-field entry.
                    builder.AddAttribute(117, nameof(Syncfusion.Blazor.DocumentEditor.DocumentEditorContainerEvents.Created), EventCallback.Factory.Create<object>(this, OnCreated));
                    builder.AddAttribute(118, nameof(Syncfusion.Blazor.DocumentEditor.DocumentEditorContainerEvents.OnToolbarClick), EventCallback.Factory.Create<Syncfusion.Blazor.DocumentEditor.ClickEventArgs>(this, OnToolbarClick));
                    builder.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(119, (__value)=>DocEditorRef = (Syncfusion.Blazor.DocumentEditor.SfDocumentEditorContainer)__value);
                builder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(120, "\r\n    ");
            builder.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(121);
            builder.AddAttribute(122,nameof(Syncfusion.Blazor.Popups.DialogButtons.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder) =>
            {
                builder.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(123);
                builder.AddAttribute(124, nameof(Syncfusion.Blazor.Popups.DialogButton.Content), "Abbrechen");
                builder.AddAttribute(125, nameof(Syncfusion.Blazor.Popups.DialogButton.IsPrimary), false);
                builder.AddAttribute(126, nameof(Syncfusion.Blazor.Popups.DialogButton.OnClick), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, DialogCancelClick));
                builder.CloseComponent();
                builder.AddMarkupContent(127, "\r\n        ");
                builder.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(128);
                builder.AddAttribute(129, nameof(Syncfusion.Blazor.Popups.DialogButton.Content), "OK");
                builder.AddAttribute(130, nameof(Syncfusion.Blazor.Popups.DialogButton.IsPrimary), true);
                // OK writes the edited document back into DocumentSettings.Template; Abbrechen
                // only closes the dialog.
                builder.AddAttribute(131, nameof(Syncfusion.Blazor.Popups.DialogButton.OnClick), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, DialogOKClick));
                builder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(132, "\r\n    ");
            builder.OpenComponent<Syncfusion.Blazor.Popups.DialogEvents>(133);
            // The Opened event is used because the editor can only be resized and fitted once the
            // dialog is visible.
            builder.AddAttribute(134, nameof(Syncfusion.Blazor.Popups.DialogEvents.Opened), EventCallback.Factory.Create<Syncfusion.Blazor.Popups.OpenEventArgs>(this, DialogOpened));
            builder.CloseComponent();
            builder.AddMarkupContent(135, " \r\n    ");
            builder.OpenComponent<Syncfusion.Blazor.Popups.DialogAnimationSettings>(136);
            builder.AddAttribute(137, nameof(Syncfusion.Blazor.Popups.DialogAnimationSettings.Effect), Syncfusion.Blazor.Popups.DialogEffect.None);
            builder.CloseComponent();
        }));
        __builder.AddComponentReferenceCapture(138, (__value)=>DocEditorDialog = (Syncfusion.Blazor.Popups.SfDialog)__value);
        __builder.CloseComponent();
        __builder.AddMarkupContent(139, "\r\n\r\n");

        // Defines showBackdrop for DialogOpened; its selectors refer to the dialog ID doceditordlg
        // set above.
        __builder.AddMarkupContent(140, "<script>\r\n    function showBackdrop() {\r\n        document.querySelector(\"#modal-doceditordlg .e-dlg-overlay\").style[\"display\"] = \"block\";\r\n        document.getElementById(\"doceditordlg\").style[\"max-height\"]=\"none\"\r\n    }\r\n</script>");
    }

    /// <summary>
    /// Options for the output-type dropdown, pairing a label with each DocumentOutputType value:
    /// CSV, PDF and Both.
    /// </summary>
    List<DropDownListModel> outputs = new List<DropDownListModel>()
    {
        new DropDownListModel{ Text="CSV",ValueEnum=DocumentOutputType.CSV},
        new DropDownListModel{  Text="PDF",ValueEnum=DocumentOutputType.PDF},
        new DropDownListModel{  Text="Beides",ValueEnum=DocumentOutputType.Both}
    };
    /// <summary>
    /// Toolbar of the document editor: plain strings name built-in items, while the custom item's
    /// Id must match the id checked in OnToolbarClick.
    /// </summary>
    private List<object> Items = new List<object>()
    {
        "New",
        "Open",
        "Separator",
        "Undo",
        "Redo",
        "Separator",
        new CustomToolbarItemModel()
        {
            Id = "insertField",
            PrefixIcon = "e-de-formfield",
            Text = "Seriendruckfeld"
        },
        "Image",
        "Table",
        "Hyperlink",
        "Separator",
        "Header",
        "Footer",
        "PageSetup",
        "PageNumber",
        "Separator",
        "LocalClipboard"
   };
}
