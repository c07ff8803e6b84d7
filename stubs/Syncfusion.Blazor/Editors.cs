// Stand-in for Syncfusion Blazor RichTextEditor and DocumentEditor, written for this project.
// No package serves these editors: SfRichTextEditor holds the HTML in a textarea, and
// SfDocumentEditorContainer holds the DOCX bytes it is given (showing their text) and hands them
// back unchanged, apart from merge fields inserted through Editor.InsertFieldAsync.
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.RichTextEditor
{
    public enum CommandName { InsertHTML, InsertText, Bold, Italic, Underline, Undo, Redo }
    public enum SaveFormat { Blob, Base64 }
    public enum ToolbarCommand
    {
        Undo, Redo, Separator, Bold, Italic, Underline, FontName, FontSize, FontColor, BackgroundColor, Formats, Alignments,
        OrderedList, UnorderedList, Bulletformats, CreateLink, InsertLink, Image, CreateTable, InsertQuote, ClearFormat,
        CodeBlock, SourceCode, Print, EmojiPicker,
    }

    public class ExecuteCommandOption
    {
        public bool Undo { get; set; }
    }

    public class ToolbarItemModel
    {
        public ToolbarCommand? Command { get; set; }
        public string? Name { get; set; }
        public string? TooltipText { get; set; }
    }

    /// <summary>Toolbar of the editor: its custom items' templates are shown above the text.</summary>
    public class RichTextEditorToolbarSettings : ComponentBase
    {
        /// <summary>
        /// Items is never read here, so no built-in toolbar commands are drawn, only ChildContent;
        /// Syncfusion builds the toolbar from Items.
        /// </summary>
        [Parameter] public List<ToolbarItemModel>? Items { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "e-rte-toolbar e-toolbar");
            b.AddAttribute(2, "style", "display:flex;flex-wrap:wrap;gap:4px;padding:4px;border-bottom:1px solid #ddd;");
            b.AddContent(3, ChildContent);
            b.CloseElement();
        }
    }

    public class RichTextEditorCustomToolbarItems : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
    }

    public class RichTextEditorCustomToolbarItem : ComponentBase
    {
        [Parameter] public string? Name { get; set; }
        [Parameter] public RenderFragment? Template { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, Template);
    }

    /// <summary>Paste cleanup: no effect in the plain editor.</summary>
    public class RichTextEditorPasteCleanupSettings : ComponentBase
    {
        [Parameter] public bool Prompt { get; set; }
        [Parameter] public bool PlainText { get; set; }
        [Parameter] public bool KeepFormat { get; set; }
    }

    /// <summary>Image settings: no effect in the plain editor.</summary>
    public class RichTextEditorImageSettings : ComponentBase
    {
        [Parameter] public SaveFormat SaveFormat { get; set; }
    }

    /// <summary>The HTML in a textarea: Value is bound two-way; inserted HTML goes to the end of the text.</summary>
    public class SfRichTextEditor : SfInputBase<string>
    {
        [Parameter] public string? Height { get; set; }
        [Parameter] public bool EnableXhtml { get; set; }
        [Parameter] public bool EnableTabKey { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Returns Value unchanged, whereas Syncfusion's GetXhtmlAsync converts the editor content
        /// to XHTML.
        /// </summary>
        public Task<string> GetXhtmlAsync() => Task.FromResult(Value ?? string.Empty);

        /// <summary>
        /// Only InsertHTML and InsertText with a non-null value change anything, and both append
        /// value as raw text; Bold, Italic, Underline, Undo and Redo do nothing here and option is
        /// ignored, while Syncfusion runs each command at the current selection.
        /// </summary>
        public async Task ExecuteCommandAsync(CommandName commandName, object? value = null, ExecuteCommandOption? option = null)
        {
            if (commandName is CommandName.InsertHTML or CommandName.InsertText && value is not null)
                await InvokeAsync(() => SetValueAsync((Value ?? string.Empty) + value));
        }

        /// <summary>
        /// No selection is tracked in this stub, so both calls do nothing, unlike Syncfusion, which
        /// saves and later restores the caret range.
        /// </summary>
        public Task SaveSelectionAsync() => Task.CompletedTask;
        public Task RestoreSelectionAsync() => Task.CompletedTask;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "id", ID);
            b.AddAttribute(2, "class", Html.Css("e-richtexteditor", "e-control", CssClass));
            b.AddAttribute(3, "style", $"display:flex;flex-direction:column;border:1px solid #ccc;{(Height is null ? "" : $"height:{Height};")}");
            b.AddContent(4, ChildContent);
            b.OpenElement(5, "textarea");
            b.AddAttribute(6, "class", "e-rte-content e-input");
            b.AddAttribute(7, "style", "flex:1 1 auto;min-height:200px;width:100%;box-sizing:border-box;font-family:monospace;border:none;");
            b.AddAttribute(8, "value", Value);
            b.AddAttribute(9, "disabled", IsDisabled);
            b.AddAttribute(10, "readonly", Readonly);
            b.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync(e.Value?.ToString() ?? string.Empty)));
            b.AddMultipleAttributes(12, HtmlAttributes);
            b.AddElementReferenceCapture(13, r => Element = r);
            b.CloseElement();
            b.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.DocumentEditor
{
    public enum ImportFormatType { Automatic, Docx, Doc, Rtf, Txt, Sfdt }
    public enum FormatType { Docx, Dotx, Txt, Sfdt }
    public enum PageFitType { None, FitOnePage, FitPageWidth }

    public class CustomToolbarItemModel
    {
        public string? Id { get; set; }
        public string? Text { get; set; }
        public string? PrefixIcon { get; set; }
        public string? TooltipText { get; set; }
    }

    public class DocumentEditorSettingsModel
    {
        public bool OptimizeSfdt { get; set; }
        public bool ShowRuler { get; set; }
        public bool ShowBookmarks { get; set; }
        public string[]? FontFamilies { get; set; }
    }

    public class ClickEventArgs
    {
        public ItemModel Item { get; set; } = new();
    }

    public class ContainerContentChangeEventArgs { }
    public class ContainerDocumentChangeEventArgs { }

    public class DocumentEditorContainerEvents : ComponentBase
    {
        [CascadingParameter] internal SfDocumentEditorContainer? Container { get; set; }
        [Parameter] public EventCallback<object> Created { get; set; }
        [Parameter] public EventCallback<ClickEventArgs> OnToolbarClick { get; set; }
        [Parameter] public EventCallback<ContainerContentChangeEventArgs> ContentChanged { get; set; }
        [Parameter] public EventCallback<ContainerDocumentChangeEventArgs> DocumentChanged { get; set; }
        protected override void OnInitialized() { if (Container is not null) Container.Events = this; }
    }

    public class CharacterFormatModule
    {
        /// <summary>
        /// Always gives empty text here; Syncfusion returns the font family of the selected text.
        /// </summary>
        public Task<string> GetFontFamilyAsync() => Task.FromResult(string.Empty);
    }

    /// <summary>The plain stand-in has no caret: nothing is ever selected.</summary>
    public class SelectionModule
    {
        public CharacterFormatModule CharacterFormat { get; } = new();
        public Task<string> GetTextAsync() => Task.FromResult(string.Empty);
        public Task<List<string>> GetBookmarksAsync(bool includeHidden = false) => Task.FromResult(new List<string>());
        public Task SelectBookmarkAsync(string name) => Task.CompletedTask;
    }

    public class EditorModule
    {
        private readonly SfDocumentEditor _owner;
        internal EditorModule(SfDocumentEditor owner) => _owner = owner;

        /// <summary>Appends a paragraph holding the field (e.g. "MERGEFIELD Name \* MERGEFORMAT") to the document.</summary>
        public Task InsertFieldAsync(string fieldCode, string? fieldResult = null) => _owner.AppendFieldAsync(fieldCode, fieldResult);
        /// <summary>
        /// Bookmark and delete calls leave the document untouched in this stub, whereas Syncfusion
        /// inserts or removes the bookmark and deletes the selection.
        /// </summary>
        public Task InsertBookmarkAsync(string name) => Task.CompletedTask;
        public Task DeleteBookmarkAsync(string name) => Task.CompletedTask;
        public Task DeleteAsync() => Task.CompletedTask;
    }

    /// <summary>The document held by the container: the DOCX bytes as opened.</summary>
    public class SfDocumentEditor
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private readonly SfDocumentEditorContainer _container;
        internal byte[] Document = BlankDocx();

        internal SfDocumentEditor(SfDocumentEditorContainer container)
        {
            _container = container;
            Editor = new EditorModule(this);
        }

        public DocumentEditorSettingsModel DocumentEditorSettings => _container.DocumentEditorSettings ??= new();
        public SelectionModule Selection { get; } = new();
        public EditorModule Editor { get; }

        /// <summary>
        /// The format argument is ignored and the bytes are stored as given, so only input that is
        /// a zip with word/document.xml shows any text; Syncfusion converts Doc, Rtf, Txt and Sfdt
        /// input when opening.
        /// </summary>
        public async Task OpenAsync(Stream stream, ImportFormatType format = ImportFormatType.Automatic)
        {
            using var copy = new MemoryStream();
            await stream.CopyToAsync(copy);
            await _container.SetDocumentAsync(copy.ToArray(), true);
        }

        public Task OpenBlankAsync() => _container.SetDocumentAsync(BlankDocx(), true);

        /// <summary>The document as Base64 text.</summary>
        public Task<string> SaveAsBlobAsync(FormatType format = FormatType.Docx) => Task.FromResult(Convert.ToBase64String(Document));

        /// <summary>The document's main XML (field codes included) as text.</summary>
        public Task<string> SerializeAsync() => Task.FromResult(Part("word/document.xml") ?? string.Empty);

        /// <summary>
        /// Syncfusion counts the laid-out pages; this stub takes the Pages value from
        /// docProps/app.xml when it is there, else counts explicit page breaks plus one, so a body
        /// with two w:type="page" breaks and no app.xml gives 3.
        /// </summary>
        public Task<int> GetPageCountAsync()
        {
            var app = Part("docProps/app.xml");
            if (app is not null && Regex.Match(app, @"<Pages>(\d+)</Pages>") is { Success: true } m) return Task.FromResult(int.Parse(m.Groups[1].Value));
            var body = Part("word/document.xml") ?? string.Empty;
            return Task.FromResult(1 + Regex.Matches(body, @"w:type=""page""").Count);
        }

        public Task<List<string>> GetBookmarksAsync()
        {
            var body = Part("word/document.xml") ?? string.Empty;
            return Task.FromResult(Regex.Matches(body, @"<w:bookmarkStart[^>]*w:name=""([^""]+)""").Select(m => m.Groups[1].Value).Where(n => n != "_GoBack").Distinct().ToList());
        }

        /// <summary>
        /// FitPageAsync does nothing here, while Syncfusion changes the zoom so the page fits the
        /// view.
        /// </summary>
        public Task FitPageAsync(PageFitType pageFitType = PageFitType.FitOnePage) => Task.CompletedTask;
        public Task ResizeAsync() => Task.CompletedTask;
        public Task SetCustomFontsAsync(Dictionary<string, string> fonts) => Task.CompletedTask;

        internal List<string> Paragraphs()
        {
            try
            {
                var doc = XDocument.Parse(Part("word/document.xml") ?? "<x/>");
                return doc.Descendants(W + "p").Select(p => string.Concat(p.Descendants(W + "t").Select(t => t.Value))).ToList();
            }
            catch (System.Xml.XmlException) { return new(); }
        }

        internal async Task AppendFieldAsync(string fieldCode, string? fieldResult)
        {
            using var stream = new MemoryStream();
            stream.Write(Document);
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
            {
                var entry = zip.GetEntry("word/document.xml");
                if (entry is null) return;
                XDocument doc;
                using (var reader = entry.Open()) doc = XDocument.Load(reader);
                var body = doc.Root?.Element(W + "body");
                if (body is null) return;
                var name = Regex.Match(fieldCode, @"MERGEFIELD\s+(\S+)").Groups[1].Value;
                var paragraph = new XElement(W + "p", new XElement(W + "fldSimple", new XAttribute(W + "instr", " " + fieldCode + " "),
                    new XElement(W + "r", new XElement(W + "t", fieldResult ?? $"«{name}»"))));
                if (body.Elements(W + "sectPr").LastOrDefault() is { } section) section.AddBeforeSelf(paragraph); else body.Add(paragraph);
                entry.Delete();
                using var writer = zip.CreateEntry("word/document.xml").Open();
                doc.Save(writer);
            }
            await _container.SetDocumentAsync(stream.ToArray(), false);
        }

        private string? Part(string name)
        {
            try
            {
                using var zip = new ZipArchive(new MemoryStream(Document), ZipArchiveMode.Read);
                var entry = zip.GetEntry(name);
                if (entry is null) return null;
                using var reader = new StreamReader(entry.Open(), Encoding.UTF8);
                return reader.ReadToEnd();
            }
            catch (InvalidDataException) { return null; }
        }

        internal static byte[] BlankDocx()
        {
            using var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                void Add(string name, string xml)
                {
                    using var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false));
                    writer.Write(xml);
                }
                Add("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                Add("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                Add("word/document.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p/><w:sectPr><w:pgSz w:w=\"11906\" w:h=\"16838\"/><w:pgMar w:top=\"1417\" w:right=\"1417\" w:bottom=\"1134\" w:left=\"1417\" w:header=\"708\" w:footer=\"708\" w:gutter=\"0\"/></w:sectPr></w:body></w:document>");
            }
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Holds a DOCX: shows a toolbar (New, Open from a file, the custom items firing
    /// OnToolbarClick) and the document's paragraphs as text. Created fires after the first
    /// render, DocumentChanged after each OpenAsync/OpenBlankAsync, ContentChanged after an insert.
    /// </summary>
    public class SfDocumentEditorContainer : ComponentBase
    {
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public bool EnableToolbar { get; set; }
        [Parameter] public List<object>? ToolbarItems { get; set; }
        [Parameter] public DocumentEditorSettingsModel? DocumentEditorSettings { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        internal DocumentEditorContainerEvents? Events { get; set; }

        public SfDocumentEditorContainer() => DocumentEditor = new SfDocumentEditor(this);

        public SfDocumentEditor DocumentEditor { get; }

        public Task ResizeAsync() => Task.CompletedTask;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender && Events is not null) await Events.Created.InvokeAsync(new object());
        }

        internal async Task SetDocumentAsync(byte[] bytes, bool replaced)
        {
            DocumentEditor.Document = bytes;
            await InvokeAsync(StateHasChanged);
            if (Events is null) return;
            if (replaced) await Events.DocumentChanged.InvokeAsync(new ContainerDocumentChangeEventArgs());
            else await Events.ContentChanged.InvokeAsync(new ContainerContentChangeEventArgs());
        }

        private async Task OpenFileAsync(InputFileChangeEventArgs e)
        {
            await using var stream = e.File.OpenReadStream(50 * 1024 * 1024);
            await DocumentEditor.OpenAsync(stream);
        }

        private Task ClickAsync(CustomToolbarItemModel item) =>
            Events?.OnToolbarClick.InvokeAsync(new ClickEventArgs { Item = new ItemModel { Id = item.Id, Text = item.Text } }) ?? Task.CompletedTask;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "id", ID);
            b.AddAttribute(2, "class", "e-documenteditorcontainer e-control");
            b.AddAttribute(3, "style", $"display:flex;flex-direction:column;border:1px solid #ccc;height:{Height ?? "auto"};width:{Width ?? "auto"};");
            b.OpenComponent<CascadingValue<SfDocumentEditorContainer>>(4);
            b.AddComponentParameter(5, "Value", this);
            b.AddComponentParameter(6, "IsFixed", true);
            b.AddComponentParameter(7, "ChildContent", ChildContent);
            b.CloseComponent();
            if (EnableToolbar)
            {
                b.OpenElement(10, "div");
                b.AddAttribute(11, "class", "e-de-toolbar e-de-ctnr-toolbar e-toolbar");
                b.AddAttribute(12, "style", "display:flex;flex-wrap:wrap;gap:4px;padding:4px;border-bottom:1px solid #ddd;align-items:center;");
                // Only "New", "Open" and CustomToolbarItemModel entries are drawn; other built-in
                // names such as "Undo" or "Image" match no case and draw nothing, unlike
                // Syncfusion, which shows those tools.
                foreach (var entry in ToolbarItems ?? new List<object>())
                {
                    b.OpenRegion(13);
                    switch (entry)
                    {
                        case "New":
                            b.OpenElement(0, "button");
                            b.AddAttribute(1, "type", "button");
                            b.AddAttribute(2, "class", "e-btn");
                            b.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, DocumentEditor.OpenBlankAsync));
                            b.AddContent(4, "Neu");
                            b.CloseElement();
                            break;
                        case "Open":
                            b.OpenElement(10, "label");
                            b.AddAttribute(11, "class", "e-btn");
                            b.AddContent(12, "Öffnen ");
                            b.OpenComponent<InputFile>(13);
                            b.AddComponentParameter(14, "accept", ".docx");
                            b.AddComponentParameter(15, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OpenFileAsync));
                            b.CloseComponent();
                            b.CloseElement();
                            break;
                        case CustomToolbarItemModel item:
                            b.OpenElement(20, "button");
                            b.AddAttribute(21, "type", "button");
                            b.AddAttribute(22, "id", item.Id);
                            b.AddAttribute(23, "class", "e-btn e-tbar-btn e-toolbar-item");
                            b.AddAttribute(24, "title", item.TooltipText);
                            b.AddAttribute(25, "onclick", EventCallback.Factory.Create(this, () => ClickAsync(item)));
                            Html.Icon(b, 26, item.PrefixIcon);
                            b.AddContent(28, " " + item.Text);
                            b.CloseElement();
                            break;
                    }
                    b.CloseRegion();
                }
                b.CloseElement();
            }
            b.OpenElement(30, "div");
            b.AddAttribute(31, "class", "e-de-content e-de-viewercontainer");
            b.AddAttribute(32, "style", "flex:1 1 auto;overflow:auto;background:#fafafa;min-height:200px;");
            b.OpenElement(33, "div");
            b.AddAttribute(34, "class", "e-de-background");
            b.AddAttribute(35, "style", "position:relative;padding:12px;min-height:100%;box-sizing:border-box;");
            foreach (var paragraph in DocumentEditor.Paragraphs())
            {
                b.OpenElement(36, "p");
                b.AddAttribute(37, "style", "margin:0 0 4px;min-height:1em;");
                b.AddContent(38, paragraph);
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.Notifications
{
    /// <summary>
    /// Nothing of this namespace is used by the screens beyond their <c>using</c> lines (their
    /// toasts are the program's own ToastService); this type only makes the namespace exist.
    /// </summary>
    public static class NotificationsNamespace { }
}
