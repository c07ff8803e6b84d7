// Stand-in for Syncfusion DocIO's WordDocument, bookmarks and navigator, written over DocumentFormat.OpenXml for this project.
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Syncfusion.DocIO;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.DocIO.DLS;

public class WordDocumentSettings
{
    public bool MaintainImportedListCache { get; set; } // nothing to cache here
}

public class WordDocument : IDisposable
{
    readonly MemoryStream _ms = new();
    internal readonly WordprocessingDocument Pkg;
    internal MainDocumentPart Main => Pkg.MainDocumentPart!;
    internal W.Body Body => Main.Document!.Body!;
    internal W.SectionProperties FinalSect => Body.LastChild as W.SectionProperties ?? Body.AppendChild(new W.SectionProperties());

    /// <summary>
    /// The FormatType argument is never read in this stub: the stream is always opened as a DOCX
    /// package, while DocIO uses the format type to choose how to read the stream.
    /// </summary>
    public WordDocument(Stream stream, FormatType type)
    {
        stream.CopyTo(_ms);
        _ms.Position = 0;
        Pkg = WordprocessingDocument.Open(_ms, true, new OpenSettings { AutoSave = false });
        foreach (var root in Roots(Main)) X.Normalize(root);
        _ = FinalSect;
        MailMerge = new MailMerge(this);
    }

    public MailMerge MailMerge { get; }
    public WordDocumentSettings Settings { get; } = new();
    public BookmarkCollection Bookmarks => new(this);
    public EntityList<WSection> Sections => new(this, SectPrs);
    public WSection LastSection => (WSection)Entity.Wrap(this, FinalSect)!;

    internal static IEnumerable<OpenXmlElement> Roots(MainDocumentPart m) =>
        new OpenXmlElement?[] { m.Document?.Body, m.FootnotesPart?.Footnotes, m.EndnotesPart?.Endnotes }
            .Concat(m.HeaderParts.Select(h => h.Header)).Concat(m.FooterParts.Select(f => f.Footer)).OfType<OpenXmlElement>();

    internal List<OpenXmlElement> SectPrs() => Body.Elements<W.Paragraph>().Select(p => p.ParagraphProperties?.SectionProperties)
        .OfType<OpenXmlElement>().Append(FinalSect).ToList();

    internal WSection SectionOf(OpenXmlElement bodyChild)
    {
        int k = 0;
        foreach (var c in Body.ChildElements)
        {
            if (c == bodyChild) break;
            if (c is W.Paragraph { ParagraphProperties.SectionProperties: not null }) k++;
        }
        return Sections[k];
    }

    /// <summary>
    /// The formatType argument is ignored here, so the output is always a DOCX package, whereas
    /// DocIO writes the format it is given.
    /// </summary>
    public void Save(Stream stream, FormatType formatType)
    {
        uint id = 1; // drawing ids must be unique after copies and imports
        foreach (var d in Roots(Main).SelectMany(r => r.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties>())) d.Id = id++;
        if (Main.FootnotesPart?.Footnotes is { } notes) // footnotes numbered and stored in reference order (LibreOffice reads them by position)
        {
            var byId = notes.Elements<W.Footnote>().GroupBy(n => n.Id?.Value ?? 0).ToDictionary(g => g.Key, g => g.First());
            long next = byId.Values.Where(n => n.Type != null && n.Type.Value != W.FootnoteEndnoteValues.Normal).Select(n => n.Id?.Value ?? 0).DefaultIfEmpty(0).Max() + 1;
            var done = new Dictionary<W.Footnote, long>();
            foreach (var r in Body.Descendants<W.FootnoteReference>().ToList())
            {
                if (r.Id?.Value is not { } old || !byId.TryGetValue(old, out var note)) continue;
                if (!done.TryGetValue(note, out var nid))
                {
                    done[note] = nid = next++;
                    note.Remove();
                    notes.AppendChild(note);
                }
                r.Id = nid;
            }
            foreach (var (note, nid) in done) note.Id = nid;
        }
        using var copy = Pkg.Clone(stream);
    }

    // DOCX files for LibreOffice: fields other than page numbers become their results. LibreOffice has no
    // SECTIONPAGES, so such a document is written one file per section, each counting its own pages (NUMPAGES).
    internal List<(string File, string? StartOn)> SaveForRendering(string dir)
    {
        using var ms = new MemoryStream();
        Save(ms, FormatType.Docx);
        bool split;
        using (var copy = WordprocessingDocument.Open(ms, true))
        {
            var roots = Roots(copy.MainDocumentPart!).ToList();
            foreach (var p in roots.SelectMany(X.Paragraphs).ToList())
                while (X.Fields(p).FirstOrDefault(f => f.End != null && f.Keyword is not ("PAGE" or "NUMPAGES" or "SECTIONPAGES")) is { } f)
                    X.Unlink(p, f);
            var codes = roots.SelectMany(r => r.Descendants<W.FieldCode>()).Where(c => Regex.IsMatch(c.Text, @"^\s*SECTIONPAGES\b")).ToList();
            foreach (var c in codes) c.Text = c.Text.Replace("SECTIONPAGES", "NUMPAGES");
            split = codes.Count > 0;
        }
        var bytes = ms.ToArray();
        var files = new List<(string, string?)>();
        int sections = split ? SectPrs().Count : 1;
        for (int i = 0; i < sections; i++)
        {
            var file = Path.Combine(dir, $"part{i:D5}.docx");
            using (var fs = File.Create(file)) fs.Write(bytes);
            string? startOn = null;
            if (split)
                using (var copy = WordprocessingDocument.Open(file, true))
                {
                    var body = copy.MainDocumentPart!.Document!.Body!;
                    var final = body.LastChild!;
                    int k = 0;
                    foreach (var c in body.ChildElements.ToList())
                    {
                        if (c.Parent != null && c != final && k != i) c.Remove();
                        if (c is not W.Paragraph { ParagraphProperties.SectionProperties: { } sp }) continue;
                        if (k++ != i) continue;
                        sp.Remove();
                        final.InsertAfterSelf(sp);
                        final.Remove();
                        final = sp;
                    }
                    startOn = final.GetFirstChild<W.SectionType>()?.Val?.InnerText;
                    var used = body.Descendants<W.FootnoteReference>().Select(r => r.Id?.Value).ToHashSet();
                    foreach (var n in copy.MainDocumentPart.FootnotesPart?.Footnotes?.Elements<W.Footnote>().ToList() ?? new())
                        if ((n.Type == null || n.Type.Value == W.FootnoteEndnoteValues.Normal) && !used.Contains(n.Id?.Value)) n.Remove();
                }
            files.Add((file, startOn));
        }
        return files;
    }

    // Appends the source's sections (body, headers/footers, images, footnotes); styles and lists stay the destination's.
    public void ImportContent(WordDocument doc, ImportOptions importOptions)
    {
        doc.Pkg.Save();
        var final = FinalSect;
        final.Remove();
        if (Body.LastChild is { } last) X.EndSection(last, final); else Body.AppendChild(new W.Paragraph(new W.ParagraphProperties(final)));
        var map = new Dictionary<string, string>();
        var added = doc.Body.ChildElements.Select(e => Body.AppendChild(e.CloneNode(true))).ToList();
        foreach (var el in added.SelectMany(X.Self).ToList())
        {
            if (el is W.BookmarkStart or W.BookmarkEnd) { el.Remove(); continue; }
            foreach (var a in el.GetAttributes().Where(a => a.NamespaceUri == X.RNs))
                el.SetAttribute(new OpenXmlAttribute(a.Prefix, a.LocalName, a.NamespaceUri, Rel(doc, a.Value!, map)));
        }
        CopyNotes(added, doc);
    }

    string Rel(WordDocument src, string id, Dictionary<string, string> map)
    {
        if (map.TryGetValue(id, out var n)) return n;
        var sm = src.Main;
        if (sm.Parts.FirstOrDefault(p => p.RelationshipId == id) is { OpenXmlPart: { } part }) n = Main.GetIdOfPart(Main.AddPart(part));
        else if (sm.HyperlinkRelationships.FirstOrDefault(r => r.Id == id) is { } h) n = Main.AddHyperlinkRelationship(h.Uri, h.IsExternal).Id;
        else if (sm.ExternalRelationships.FirstOrDefault(r => r.Id == id) is { } x) n = Main.AddExternalRelationship(x.RelationshipType, x.Uri).Id;
        else n = id;
        return map[id] = n;
    }

    // Gives footnote references under roots their own copy of the source's footnote; returns the copies.
    internal List<OpenXmlElement> CopyNotes(IEnumerable<OpenXmlElement> roots, WordDocument src)
    {
        var result = new List<OpenXmlElement>();
        var sf = src.Main.FootnotesPart?.Footnotes;
        var df = Main.FootnotesPart?.Footnotes;
        if (sf == null || df == null) return result;
        foreach (var r in roots.SelectMany(X.Self).OfType<W.FootnoteReference>().ToList())
        {
            if (sf.Elements<W.Footnote>().FirstOrDefault(f => f.Id?.Value == r.Id?.Value) is not { } note) continue;
            var c = (W.Footnote)note.CloneNode(true);
            c.Id = df.Elements<W.Footnote>().Max(f => f.Id?.Value ?? 0) + 1;
            r.Id = c.Id.Value;
            result.Add(df.AppendChild(c));
        }
        return result;
    }

    public void Dispose()
    {
        Pkg.Dispose();
        _ms.Dispose();
    }
}

public class Bookmark
{
    readonly WordDocument _doc;
    internal readonly W.BookmarkStart Start;
    internal Bookmark(WordDocument doc, W.BookmarkStart start) { _doc = doc; Start = start; }
    internal W.BookmarkEnd? End => _doc.Body.Descendants<W.BookmarkEnd>().FirstOrDefault(e => e.Id?.Value == Start.Id?.Value);
    public BookmarkStart BookmarkStart => (BookmarkStart)Entity.Wrap(_doc, Start)!;
    public BookmarkEnd BookmarkEnd => End is { } e ? (BookmarkEnd)Entity.Wrap(_doc, e)! : null!;
}

public class BookmarkCollection
{
    readonly WordDocument _doc;
    internal BookmarkCollection(WordDocument doc) => _doc = doc;

    public Bookmark? FindByName(string name) =>
        _doc.Body.Descendants<W.BookmarkStart>().FirstOrDefault(b => string.Equals(b.Name?.Value, name, StringComparison.OrdinalIgnoreCase)) is { } s
            ? new Bookmark(_doc, s) : null;

    public void Remove(Bookmark bookmark)
    {
        bookmark.End?.Remove();
        bookmark.Start.Remove();
    }
}

public class BookmarksNavigator
{
    readonly WordDocument _doc;
    Bookmark? _bookmark;
    public BookmarksNavigator(WordDocument doc) => _doc = doc;

    public void MoveToBookmark(string bookmarkName) =>
        _bookmark = _doc.Bookmarks.FindByName(bookmarkName) ?? throw new ArgumentException($"Bookmark '{bookmarkName}' not found.");

    // Removes everything between start and end; the paragraphs holding them stay.
    public void DeleteBookmarkContent(bool saveFormatting)
    {
        // The saveFormatting argument is never read in this stub, whereas DocIO uses it to decide
        // whether the removed content's formatting is kept.
        if (_bookmark?.End is not { } e) return;
        OpenXmlElement s = _bookmark.Start;
        var ps = s.Ancestors<W.Paragraph>().FirstOrDefault();
        var pe = e.Ancestors<W.Paragraph>().FirstOrDefault();
        if (ps != null && ps == pe)
        {
            foreach (var x in s.ElementsAfter().ToList())
            {
                if (x == e || x.Descendants().Contains(e)) break;
                x.Remove();
            }
            return;
        }
        static void Trim(OpenXmlElement from, OpenXmlElement? stop, bool after)
        {
            for (var x = from; x != stop && x.Parent != null; x = x.Parent)
                foreach (var y in (after ? x.ElementsAfter() : x.ElementsBefore()).Where(y => y is not W.ParagraphProperties).ToList()) y.Remove();
        }
        if (ps != null) Trim(s, ps, true);
        if (pe != null) Trim(e, pe, false);
        OpenXmlElement a = (OpenXmlElement?)ps ?? s, b = (OpenXmlElement?)pe ?? e;
        var anc = a.Ancestors().ToList();
        if (b.Ancestors().FirstOrDefault(anc.Contains) is not { } lca) return;
        var first = a.Ancestors().Prepend(a).First(x => x.Parent == lca);
        var last = b.Ancestors().Prepend(b).First(x => x.Parent == lca);
        foreach (var x in first.ElementsAfter().TakeWhile(x => x != last).ToList()) x.Remove();
    }
}
