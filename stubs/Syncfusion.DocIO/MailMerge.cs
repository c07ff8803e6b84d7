// Stand-in for Syncfusion DocIO's mail merge, written over DocumentFormat.OpenXml for this project.
// MERGEFIELDs (complex or simple) are replaced by the value of the record's property of that name;
// groups are regions between TableStart:X/TableEnd:X (or BeginGroup:X/EndGroup:X), repeated per record.
using System.Collections;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.DocIO.DLS;

public class MailMergeException : Exception
{
    public MailMergeException(string message) : base(message) { }
}

public class MailMergeDataTable
{
    internal readonly string GroupName;
    internal readonly IEnumerable SourceData;
    public MailMergeDataTable(string groupName, IEnumerable sourceData) { GroupName = groupName; SourceData = sourceData; }
}

public class MailMerge
{
    static readonly Regex GroupMarker = new(@"^(TableStart|TableEnd|BeginGroup|EndGroup):(.*)$", RegexOptions.IgnoreCase);
    readonly WordDocument _doc;
    internal MailMerge(WordDocument doc) => _doc = doc;

    public bool RemoveEmptyParagraphs { get; set; }
    // template field name -> property name
    public Dictionary<string, string> MappedFields { get; } = new(StringComparer.OrdinalIgnoreCase);

    IEnumerable<(W.Paragraph P, string Name)> BodyMergeFields() =>
        X.Paragraphs(_doc.Body).ToList().SelectMany(p => X.Fields(p).Select(f => (p, f.MergeName)))
            .Where(t => t.MergeName != null).Select(t => (t.p, t.MergeName!));

    public string[] GetMergeGroupNames()
    {
        var marks = BodyMergeFields().Select(t => GroupMarker.Match(t.Name)).Where(m => m.Success).ToList();
        bool Has(string kind, string name) => marks.Any(m => m.Groups[1].Value.Equals(kind, StringComparison.OrdinalIgnoreCase)
                                                           && m.Groups[2].Value.Equals(name, StringComparison.OrdinalIgnoreCase));
        return marks.Where(m => m.Groups[1].Value.EndsWith("Start", StringComparison.OrdinalIgnoreCase)
                                || m.Groups[1].Value.StartsWith("Begin", StringComparison.OrdinalIgnoreCase))
            .Select(m => m.Groups[2].Value)
            .Where(n => Has("TableEnd", n) || Has("EndGroup", n))
            .Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
    }

    // One copy of the document per record, each ending its own section.
    public void Execute(IEnumerable dataSource)
    {
        var records = dataSource.Cast<object?>().ToList();
        var final = _doc.FinalSect;
        var template = _doc.Body.ChildElements.Where(e => e != final).ToList();
        if (records.Count == 0 || template.Count == 0) return;
        for (int i = 0; i < records.Count - 1; i++)
        {
            var copy = template.Select(e => template[0].InsertBeforeSelf(e.CloneNode(true))).ToList();
            var end = X.EndSection(copy[^1], (W.SectionProperties)final.CloneNode(true));
            if (end != copy[^1]) copy.Add(end);
            foreach (var b in copy.SelectMany(X.Self).Where(e => e is W.BookmarkStart or W.BookmarkEnd).ToList()) b.Remove();
            Merge(copy.Concat(OwnHeaders(copy)).Concat(_doc.CopyNotes(copy, _doc)), records[i]);
        }
        Merge(template.Concat(WordDocument.Roots(_doc.Main).Where(r => r is not W.Body)), records[^1]);
    }

    // Headers/footers with merge fields referenced from a copy get their own part.
    List<OpenXmlElement> OwnHeaders(List<OpenXmlElement> copy)
    {
        var roots = new List<OpenXmlElement>();
        var main = _doc.Main;
        foreach (var r in copy.SelectMany(X.Self).OfType<W.HeaderFooterReferenceType>().ToList())
        {
            var part = main.GetPartById(r.Id!.Value!);
            if (part.RootElement is not { } root || !root.InnerText.Contains("MERGEFIELD", StringComparison.OrdinalIgnoreCase)) continue;
            DocumentFormat.OpenXml.Packaging.OpenXmlPart np = part is DocumentFormat.OpenXml.Packaging.HeaderPart
                ? main.AddNewPart<DocumentFormat.OpenXml.Packaging.HeaderPart>() : main.AddNewPart<DocumentFormat.OpenXml.Packaging.FooterPart>();
            var clone = root.CloneNode(true);
            if (np is DocumentFormat.OpenXml.Packaging.HeaderPart hp) hp.Header = (W.Header)clone; else ((DocumentFormat.OpenXml.Packaging.FooterPart)np).Footer = (W.Footer)clone;
            foreach (var child in part.Parts) np.CreateRelationshipToPart(child.OpenXmlPart, child.RelationshipId);
            foreach (var h in part.HyperlinkRelationships) np.AddHyperlinkRelationship(h.Uri, h.IsExternal, h.Id);
            foreach (var x in part.ExternalRelationships) np.AddExternalRelationship(x.RelationshipType, x.Uri, x.Id);
            r.Id = main.GetIdOfPart(np);
            roots.Add(clone);
        }
        return roots;
    }

    public void ExecuteGroup(MailMergeDataTable dataTable)
    {
        var records = dataTable.SourceData.Cast<object?>().ToList();
        bool Is(string name, string a, string b) => GroupMarker.Match(name) is { Success: true } m
            && (m.Groups[1].Value.Equals(a, StringComparison.OrdinalIgnoreCase) || m.Groups[1].Value.Equals(b, StringComparison.OrdinalIgnoreCase))
            && m.Groups[2].Value.Equals(dataTable.GroupName, StringComparison.OrdinalIgnoreCase);
        while (true)
        {
            var fields = BodyMergeFields().ToList();
            int s = fields.FindIndex(t => Is(t.Name, "TableStart", "BeginGroup"));
            int e = s < 0 ? -1 : fields.FindIndex(s, t => Is(t.Name, "TableEnd", "EndGroup"));
            if (e < 0) return;
            var block = Region(fields[s].P, fields[e].P);
            foreach (var record in records)
                Merge(block.Select(b => block[0].InsertBeforeSelf(b.CloneNode(true))).ToList(), record);
            foreach (var b in block) X.RemoveBlock(b);
        }
    }

    // Table rows from start to end row when both lie in one table, else the blocks from start to end paragraph.
    static List<OpenXmlElement> Region(W.Paragraph ps, W.Paragraph pe)
    {
        var rs = ps.Ancestors<W.TableRow>().FirstOrDefault();
        var re = pe.Ancestors<W.TableRow>().FirstOrDefault();
        OpenXmlElement a = ps, b = pe;
        if (rs != null && re != null && rs.Parent == re.Parent) { a = rs; b = re; }
        else
        {
            var anc = ps.Ancestors().ToList();
            var lca = pe.Ancestors().First(anc.Contains);
            a = ps.Ancestors().Prepend(ps).First(x => x.Parent == lca);
            b = pe.Ancestors().Prepend(pe).First(x => x.Parent == lca);
        }
        return a.ElementsAfter().TakeWhile(x => x != b).Prepend(a).Append(b).Distinct().ToList();
    }

    void Merge(IEnumerable<OpenXmlElement> roots, object? record)
    {
        var touched = new List<W.Paragraph>();
        foreach (var p in roots.SelectMany(X.Paragraphs).ToList())
        {
            bool any = false;
            while (X.Fields(p).FirstOrDefault(f => f.Keyword == "MERGEFIELD") is { } f)
            {
                X.Replace(p, f, Value(f, record));
                any = true;
            }
            if (any) touched.Add(p);
        }
        if (RemoveEmptyParagraphs)
            foreach (var p in touched.Where(p => p.Parent != null && X.IsEmpty(p) && X.Removable(p))) p.Remove();
    }

    string Value(Fld f, object? record)
    {
        var name = f.MergeName ?? "";
        if (GroupMarker.IsMatch(name) || record == null) return "";
        if (MappedFields.TryGetValue(name, out var mapped)) name = mapped;
        var props = record.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToList();
        var prop = props.FirstOrDefault(p => p.Name == name) ?? props.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        return X.Format(prop?.GetValue(record), f.Code.ToString());
    }
}
