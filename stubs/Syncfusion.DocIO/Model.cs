// Stand-in for Syncfusion DocIO's object model: thin wrappers over the DOCX's OpenXml elements (created on demand,
// one per element), so every change goes straight into the XML tree. Written for this project.
using System.Collections;
using System.Drawing;
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml;
using Syncfusion.DocIO;
using A = DocumentFormat.OpenXml.Drawing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.DocIO.DLS;

public class Entity
{
    static readonly ConditionalWeakTable<OpenXmlElement, Entity> Cache = new();
    internal OpenXmlElement El = null!;
    internal WordDocument Doc = null!;
    internal Entity() { }

    internal Entity Bind(WordDocument doc, OpenXmlElement el)
    {
        Doc = doc; El = el;
        Cache.AddOrUpdate(el, this);
        return this;
    }

    internal static Entity? Wrap(WordDocument doc, OpenXmlElement e)
    {
        if (Cache.TryGetValue(e, out var known)) return known;
        Entity? n = e switch
        {
            W.Paragraph => new WParagraph(),
            W.SectionProperties => new WSection(),
            W.Table => new WTable(),
            W.TableRow => new WTableRow(),
            W.TableCell => new WTableCell(),
            W.SdtBlock => new BlockContentControl(),
            W.SdtRun => new InlineContentControl(),
            W.BookmarkStart => new BookmarkStart(),
            W.BookmarkEnd => new BookmarkEnd(),
            W.Hyperlink => new ParagraphItem(),
            W.Run r => RunItem(r),
            W.TextBoxContent or W.SdtContentBlock or W.Header or W.Footer or W.Footnote => new WTextBody(),
            _ => null
        };
        return n?.Bind(doc, e);
    }

    static ParagraphItem RunItem(W.Run r)
    {
        var fc = r.GetFirstChild<W.FieldChar>();
        if (fc != null)
        {
            if (fc.FieldCharType?.Value != W.FieldCharValues.Begin) return new WFieldMark();
            var p = r.Ancestors<W.Paragraph>().FirstOrDefault();
            return p != null && X.Fields(p).FirstOrDefault(f => f.Begin == r)?.Keyword == "MERGEFIELD" ? new WMergeField() : new WField();
        }
        if (r.GetFirstChild<W.Break>() != null) return new Break();
        if (r.GetFirstChild<W.FootnoteReference>() != null) return new WFootnote();
        if (r.Descendants<W.TextBoxContent>().Any())
            return r.Descendants().Any(e => e.LocalName == "cNvSpPr" && e.GetAttributes().Any(a => a.LocalName == "txBox" && a.Value is "1" or "true")
                                            || e.LocalName == "textbox") ? new WTextBox() : new Shape();
        // Runs holding a drawing, picture, embedded object or alternate content get a plain
        // ParagraphItem with no picture members, whereas Syncfusion exposes pictures as WPicture
        // items.
        if (r.ChildElements.Any(c => c is W.Drawing or W.Picture or AlternateContent or W.EmbeddedObject)) return new ParagraphItem();
        return new WTextRange();
    }

    public virtual Entity? Owner
    {
        get
        {
            for (var p = El.Parent; p != null; p = p.Parent)
            {
                if (p is W.Body) return Doc.SectionOf(El.Ancestors().Prepend(El).First(a => a.Parent == p)).Body;
                if (Wrap(Doc, p) is { } w) return w;
            }
            return null;
        }
    }
}

// Live view of the wrapped children of an element.
public class EntityCollection : IEnumerable<Entity>
{
    readonly WordDocument _doc;
    readonly Func<List<OpenXmlElement>> _list;
    readonly Action<OpenXmlElement> _append;
    readonly Action? _changed;

    internal EntityCollection(WordDocument doc, Func<List<OpenXmlElement>> list, Action<OpenXmlElement> append, Action? changed = null)
    { _doc = doc; _list = list; _append = append; _changed = changed; }

    public int Count => _list().Count;
    public Entity this[int index] => Entity.Wrap(_doc, _list()[index])!;
    public int IndexOf(Entity? entity) => entity == null ? -1 : _list().IndexOf(entity.El);

    public void Insert(int index, Entity entity)
    {
        var list = _list();
        if (entity.El.Parent != null) entity.El.Remove();
        if (index < list.Count) list[index].InsertBeforeSelf(entity.El); else _append(entity.El);
        _changed?.Invoke();
    }

    public void Remove(Entity entity) => X.RemoveBlock(entity.El);
    public void RemoveAt(int index) => X.RemoveBlock(_list()[index]);
    public IEnumerator<Entity> GetEnumerator() => _list().Select(e => Entity.Wrap(_doc, e)!).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class EntityList<T> : IEnumerable<T> where T : Entity
{
    readonly WordDocument _doc;
    readonly Func<IEnumerable<OpenXmlElement>> _src;
    internal EntityList(WordDocument doc, Func<IEnumerable<OpenXmlElement>> src) { _doc = doc; _src = src; }
    public int Count => _src().Count();
    public T this[int index] => (T)Entity.Wrap(_doc, _src().ElementAt(index))!;
    public IEnumerator<T> GetEnumerator() => _src().ToList().Select(e => (T)Entity.Wrap(_doc, e)!).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class WTextBody : Entity
{
    internal WTextBody() { }
    internal static bool IsBlock(OpenXmlElement e) => e is W.Paragraph or W.Table or W.SdtBlock;
    internal virtual List<OpenXmlElement> Blocks() => El.Elements().Where(IsBlock).ToList();
    internal virtual void Append(OpenXmlElement e) => El.AppendChild(e);
    public EntityCollection ChildEntities => new(Doc, Blocks, Append);

    public IWParagraph AddParagraph()
    {
        var p = (WParagraph)new WParagraph().Bind(Doc, new W.Paragraph());
        ChildEntities.Insert(int.MaxValue, p);
        return p;
    }
}

// The body part of one section: the body children from after the previous section's end up to its sectPr paragraph.
internal sealed class SectionBody : WTextBody
{
    readonly WSection _section;
    internal SectionBody(WSection section) { _section = section; Doc = section.Doc; El = Doc.Body; }
    public override Entity? Owner => _section;

    internal override List<OpenXmlElement> Blocks()
    {
        int index = Doc.SectPrs().IndexOf((W.SectionProperties)_section.El), k = 0;
        var list = new List<OpenXmlElement>();
        foreach (var c in Doc.Body.ChildElements)
        {
            if (k == index && IsBlock(c)) list.Add(c);
            if (c is W.Paragraph { ParagraphProperties.SectionProperties: not null }) k++;
        }
        return list;
    }

    internal override void Append(OpenXmlElement e)
    {
        var last = Blocks().LastOrDefault();
        if (last == null) { Doc.FinalSect.InsertBeforeSelf(e); return; }
        last.InsertAfterSelf(e);
        if (last is W.Paragraph { ParagraphProperties.SectionProperties: { } sp })
        {
            sp.Remove();
            X.EndSection(e, sp);
        }
    }
}

public class WSection : Entity
{
    SectionBody? _body;
    internal WSection() { }
    public override Entity? Owner => null;
    public WTextBody Body => _body ??= new SectionBody(this);
    public WPageSetup PageSetup => new(Doc, (W.SectionProperties)El);

    public SectionBreakCode BreakCode
    {
        get => El.GetFirstChild<W.SectionType>()?.Val?.InnerText switch
        {
            "continuous" => SectionBreakCode.NoBreak,
            "nextColumn" => SectionBreakCode.NewColumn,
            "evenPage" => SectionBreakCode.EvenPage,
            "oddPage" => SectionBreakCode.Oddpage,
            _ => SectionBreakCode.NewPage
        };
        set => X.Put(El, "type", new W.SectionType
        {
            Val = value switch
            {
                SectionBreakCode.NoBreak => W.SectionMarkValues.Continuous,
                SectionBreakCode.NewColumn => W.SectionMarkValues.NextColumn,
                SectionBreakCode.EvenPage => W.SectionMarkValues.EvenPage,
                SectionBreakCode.Oddpage => W.SectionMarkValues.OddPage,
                _ => W.SectionMarkValues.NextPage
            }
        });
    }
}

public class MarginsF
{
    internal MarginsF(float left, float right) { Left = left; Right = right; }
    public float Left { get; }
    public float Right { get; }
}

public class WPageSetup
{
    readonly WordDocument _doc;
    readonly W.SectionProperties _s;
    internal WPageSetup(WordDocument doc, W.SectionProperties s) { _doc = doc; _s = s; }

    public bool DifferentFirstPage
    {
        get => _s.GetFirstChild<W.TitlePage>() is { } t && (t.Val?.Value ?? true);
        set => X.Put(_s, "titlePg", value ? new W.TitlePage() : null);
    }

    public bool DifferentOddAndEvenPages
    {
        get => _doc.Main.DocumentSettingsPart?.Settings?.GetFirstChild<W.EvenAndOddHeaders>() is { } e && (e.Val?.Value ?? true);
        set
        {
            if (value == DifferentOddAndEvenPages) return;
            var part = _doc.Main.DocumentSettingsPart ?? _doc.Main.AddNewPart<DocumentFormat.OpenXml.Packaging.DocumentSettingsPart>();
            part.Settings ??= new W.Settings();
            X.Put(part.Settings, "evenAndOddHeaders", value ? new W.EvenAndOddHeaders() : null, X.SettingsOrder);
        }
    }

    W.PageNumberType PgNum()
    {
        if (_s.GetFirstChild<W.PageNumberType>() is { } p) return p;
        X.Put(_s, "pgNumType", p = new W.PageNumberType());
        return p;
    }

    public bool RestartPageNumbering { set { if (value) PgNum().Start ??= 1; else PgNum().Start = null; } }
    public int PageStartingNumber { set => PgNum().Start = value; }

    public SizeF PageSize => _s.GetFirstChild<W.PageSize>() is { } ps
        ? new SizeF((ps.Width?.Value ?? 11906) / 20f, (ps.Height?.Value ?? 16838) / 20f) : new SizeF(595.3f, 841.9f);

    public MarginsF Margins => _s.GetFirstChild<W.PageMargin>() is { } m
        ? new MarginsF((m.Left?.Value ?? 1440) / 20f, (m.Right?.Value ?? 1440) / 20f) : new MarginsF(72f, 72f);
}

public interface IWParagraph
{
    IWTextRange AppendText(string text);
    IWField AppendField(string fieldName, FieldType fieldType);
    Break AppendBreak(BreakType breakType);
}

public class WParagraph : Entity, IWParagraph
{
    internal WParagraph() { }
    W.Paragraph P => (W.Paragraph)El;
    public WordDocument Document => Doc;
    public WTextBody OwnerTextBody => (Owner as WTextBody)!;
    public string Text => string.Concat(X.OwnRuns(P).Select(r => X.RunText(r, false)));

    static bool IsItem(OpenXmlElement e) => e is W.Run or W.BookmarkStart or W.BookmarkEnd or W.SdtRun or W.Hyperlink;
    public EntityCollection ChildEntities => new(Doc, () => El.Elements().Where(IsItem).ToList(), e => El.AppendChild(e), () => X.FixCodeRuns(P));
    public EntityCollection Items => ChildEntities;

    public WCharacterFormat BreakCharacterFormat => new(Doc, P, () =>
    {
        var pp = P.ParagraphProperties ??= new W.ParagraphProperties();
        return pp.ParagraphMarkRunProperties ??= new W.ParagraphMarkRunProperties();
    }, P.ParagraphProperties?.ParagraphMarkRunProperties);

    T Add<T>(OpenXmlElement run) where T : Entity
    {
        El.AppendChild(run);
        return (T)Wrap(Doc, run)!;
    }

    public IWTextRange AppendText(string text) => Add<WTextRange>(X.TextRun(text, null, false));
    public Break AppendBreak(BreakType breakType) => Add<Break>(new W.Run(new W.Break()));

    public IWField AppendField(string fieldName, FieldType fieldType)
    {
        string code = fieldType == FieldType.FieldMergeField ? $" MERGEFIELD {fieldName} \\* MERGEFORMAT " : $" {fieldName} ";
        var begin = X.CharRun(W.FieldCharValues.Begin, null);
        El.Append(begin, X.TextRun(code, null, true), X.CharRun(W.FieldCharValues.Separate, null),
            X.TextRun(fieldType == FieldType.FieldMergeField ? $"«{fieldName}»" : "", null, false), X.CharRun(W.FieldCharValues.End, null));
        return (WField)Wrap(Doc, begin)!;
    }

    public IWTextBox AppendTextBox(float width, float height)
    {
        long w = (long)(width * 12700), h = (long)(height * 12700);
        var xml = $"""
            <w:r xmlns:w="http://schemas.openxmlformats.org/wordprocessingml/2006/main" xmlns:wp="http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing" xmlns:a="http://schemas.openxmlformats.org/drawingml/2006/main" xmlns:wps="http://schemas.microsoft.com/office/word/2010/wordprocessingShape"><w:drawing>
            <wp:anchor distT="0" distB="0" distL="114300" distR="114300" simplePos="0" relativeHeight="251659264" behindDoc="0" locked="0" layoutInCell="1" allowOverlap="1">
            <wp:simplePos x="0" y="0"/><wp:positionH relativeFrom="column"><wp:posOffset>0</wp:posOffset></wp:positionH><wp:positionV relativeFrom="paragraph"><wp:posOffset>0</wp:posOffset></wp:positionV>
            <wp:extent cx="{w}" cy="{h}"/><wp:effectExtent l="0" t="0" r="0" b="0"/><wp:wrapSquare wrapText="bothSides"/><wp:docPr id="1" name="Text Box"/><wp:cNvGraphicFramePr/>
            <a:graphic><a:graphicData uri="http://schemas.microsoft.com/office/word/2010/wordprocessingShape"><wps:wsp><wps:cNvSpPr txBox="1"/>
            <wps:spPr><a:xfrm><a:off x="0" y="0"/><a:ext cx="{w}" cy="{h}"/></a:xfrm><a:prstGeom prst="rect"><a:avLst/></a:prstGeom><a:solidFill><a:srgbClr val="FFFFFF"/></a:solidFill><a:ln w="9525"><a:solidFill><a:srgbClr val="000000"/></a:solidFill></a:ln></wps:spPr>
            <wps:txbx><w:txbxContent/></wps:txbx><wps:bodyPr rot="0" vert="horz" wrap="square" lIns="91440" tIns="45720" rIns="91440" bIns="45720" anchor="t" anchorCtr="0"><a:noAutofit/></wps:bodyPr>
            </wps:wsp></a:graphicData></a:graphic></wp:anchor></w:drawing></w:r>
            """;
        return Add<WTextBox>(new W.Run(xml.ReplaceLineEndings("")));
    }
}

public class WCharacterFormat
{
    readonly WordDocument _doc;
    readonly W.Paragraph? _para;
    readonly Func<OpenXmlElement> _make;
    readonly OpenXmlElement? _rpr;

    internal WCharacterFormat(WordDocument doc, W.Paragraph? para, Func<OpenXmlElement> make, OpenXmlElement? rpr)
    { _doc = doc; _para = para; _make = make; _rpr = rpr; }

    internal static WCharacterFormat Of(WordDocument doc, OpenXmlElement run) =>
        new(doc, run.Ancestors<W.Paragraph>().FirstOrDefault(), () => ((W.Run)run).RunProperties ??= new W.RunProperties(), ((W.Run)run).RunProperties);

    // Explicit formatting, then character style, paragraph style chain, document defaults.
    IEnumerable<OpenXmlElement> Chain()
    {
        if (_rpr != null) yield return _rpr;
        var styles = _doc.Main.StyleDefinitionsPart?.Styles;
        if (styles == null) yield break;
        IEnumerable<OpenXmlElement> StyleChain(string? id)
        {
            for (int guard = 0; id != null && guard < 20; guard++)
            {
                var st = styles.Elements<W.Style>().FirstOrDefault(s => s.StyleId == id);
                if (st == null) yield break;
                if (st.StyleRunProperties != null) yield return st.StyleRunProperties;
                id = st.BasedOn?.Val?.Value;
            }
        }
        foreach (var e in StyleChain(_rpr?.GetFirstChild<W.RunStyle>()?.Val?.Value)) yield return e;
        var pstyle = _para?.ParagraphProperties?.ParagraphStyleId?.Val?.Value
            ?? styles.Elements<W.Style>().FirstOrDefault(s => s.Type?.InnerText == "paragraph" && s.Default?.Value == true)?.StyleId?.Value;
        foreach (var e in StyleChain(pstyle)) yield return e;
        if (styles.DocDefaults?.RunPropertiesDefault?.RunPropertiesBaseStyle is { } d) yield return d;
    }

    string? Theme(OpenXmlSimpleType? theme)
    {
        if (theme == null) return null;
        var fs = _doc.Main.ThemePart?.Theme?.ThemeElements?.FontScheme;
        return ((theme.InnerText ?? "").StartsWith("major") ? fs?.MajorFont?.LatinFont : fs?.MinorFont?.LatinFont)?.Typeface?.Value!;
    }

    public string FontName
    {
        get => Chain().Select(e => e.GetFirstChild<W.RunFonts>()).Where(f => f != null)
                   .Select(f => f!.Ascii?.Value ?? f.HighAnsi?.Value ?? Theme(f.AsciiTheme) ?? Theme(f.HighAnsiTheme)).FirstOrDefault(n => n != null)
               ?? "Times New Roman";
        set => X.Put(_make(), "rFonts", new W.RunFonts { Ascii = value, HighAnsi = value, ComplexScript = value, EastAsia = value });
    }

    public float FontSize
    {
        get => Chain().Select(e => e.GetFirstChild<W.FontSize>()?.Val?.Value).FirstOrDefault(v => v != null) is { } v
            && float.TryParse(v, System.Globalization.CultureInfo.InvariantCulture, out var hp) ? hp / 2f : 10f;
        set
        {
            var half = ((int)Math.Round(value * 2)).ToString(System.Globalization.CultureInfo.InvariantCulture);
            X.Put(_make(), "sz", new W.FontSize { Val = half });
            X.Put(_make(), "szCs", new W.FontSizeComplexScript { Val = half });
        }
    }

    public bool Bold { set => X.Put(_make(), "b", value ? new W.Bold() : new W.Bold { Val = false }); }
    public Syncfusion.Drawing.Color TextColor { set => X.Put(_make(), "color", new W.Color { Val = value.Hex }); }
}

public class ParagraphItem : Entity
{
    internal ParagraphItem() { }
    public WParagraph OwnerParagraph => El.Ancestors<W.Paragraph>().FirstOrDefault() is { } p ? (WParagraph)Wrap(Doc, p)! : null!;
}

public interface IWTextRange
{
    WCharacterFormat CharacterFormat { get; }
}

public class WTextRange : ParagraphItem, IWTextRange
{
    internal WTextRange() { }
    public WTextRange(WordDocument doc) => Bind(doc, X.TextRun("", null, false));
    public WCharacterFormat CharacterFormat => WCharacterFormat.Of(Doc, El);

    public virtual string Text
    {
        get => X.RunText(El, true);
        set
        {
            bool code = El.GetFirstChild<W.FieldCode>() != null;
            foreach (var c in El.ChildElements.Where(c => c is not W.RunProperties).ToList()) c.Remove();
            El.AppendChild(X.TextRun(value, null, code).LastChild!.CloneNode(true));
        }
    }
}

public interface IWField : IWTextRange { }

public class WField : WTextRange, IWField
{
    internal WField() { }
    W.Paragraph Para => El.Ancestors<W.Paragraph>().First();
    internal Fld Info => X.Fields(Para).First(f => f.Begin == El);
    public override string Text => Info.Result.ToString();
    public string FieldCode => Info.Code.ToString();

    static readonly (FieldType Type, string Keyword)[] Keywords =
        { (FieldType.FieldIf, "IF"), (FieldType.FieldMergeField, "MERGEFIELD"), (FieldType.FieldNumPages, "NUMPAGES"), (FieldType.FieldSectionPages, "SECTIONPAGES") };

    public FieldType FieldType
    {
        // Only the four keywords in Keywords are mapped; any other field code, such as PAGE,
        // yields FieldType's default value, whereas Syncfusion reports a specific type for each
        // field kind it knows.
        get => Keywords.FirstOrDefault(k => k.Keyword == Info.Keyword).Type;
        set
        {
            var info = Info;
            var code = X.OwnRuns(Para).SkipWhile(r => r != info.Begin).Skip(1).TakeWhile(r => r != info.Sep && r != info.End)
                .SelectMany(r => r.Elements<W.FieldCode>()).FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.Text));
            if (code != null)
                code.Text = System.Text.RegularExpressions.Regex.Replace(code.Text, @"^\s*\S+", m => m.Value.Replace(m.Value.Trim(), Keywords.First(k => k.Type == value).Keyword));
        }
    }

    // Only IF fields are evaluated; their result becomes the chosen text.
    public void Update()
    {
        var info = Info;
        if (info.Keyword == "IF") X.SetResult(Para, info, X.EvalIf(info.Code.ToString()));
    }
}

public class WMergeField : WField
{
    internal WMergeField() { }
    public string FieldName => Info.MergeName ?? "";
}

public class WFieldMark : ParagraphItem
{
    internal WFieldMark() { }
    public FieldMarkType Type => El.GetFirstChild<W.FieldChar>()?.FieldCharType?.Value == W.FieldCharValues.Separate ? FieldMarkType.FieldSeparator : FieldMarkType.FieldEnd;
    public WCharacterFormat CharacterFormat => WCharacterFormat.Of(Doc, El);
}

public class Break : ParagraphItem { internal Break() { } }
public class BookmarkStart : ParagraphItem { internal BookmarkStart() { } }
public class BookmarkEnd : ParagraphItem { internal BookmarkEnd() { } }

public class WFootnote : ParagraphItem
{
    internal WFootnote() { }
    public WTextBody TextBody => (WTextBody)Wrap(Doc, Doc.Main.FootnotesPart!.Footnotes!.Elements<W.Footnote>()
        .First(f => f.Id?.Value == El.GetFirstChild<W.FootnoteReference>()!.Id?.Value))!;
}

public class Shape : ParagraphItem
{
    internal Shape() { }
    public WTextBody TextBody => (WTextBody)Wrap(Doc, El.Descendants<W.TextBoxContent>().First())!;
}

public interface IWTextBox
{
    WTextBody TextBoxBody { get; }
    WTextBoxFormat TextBoxFormat { get; }
}

public class WTextBox : ParagraphItem, IWTextBox
{
    internal WTextBox() { }
    public WTextBody TextBoxBody => (WTextBody)Wrap(Doc, El.Descendants<W.TextBoxContent>().First())!;
    public WTextBoxFormat TextBoxFormat => new(El);
}

public class InternalMargin
{
    readonly Func<string, OpenXmlElement?> _find;
    internal InternalMargin(Func<string, OpenXmlElement?> find) => _find = find;
    void Set(string attr, float pt) => _find("bodyPr")?.SetAttribute(new OpenXmlAttribute(attr, "", ((long)(pt * 12700)).ToString()));
    public float Left { set => Set("lIns", value); }
    public float Right { set => Set("rIns", value); }
    public float Top { set => Set("tIns", value); }
    public float Bottom { set => Set("bIns", value); }
}

// DrawingML anchor of a text box (positions in points; EMU = pt * 12700).
public class WTextBoxFormat
{
    readonly OpenXmlElement _run;
    internal WTextBoxFormat(OpenXmlElement run) => _run = run;
    OpenXmlElement? Find(string local, OpenXmlElement? under = null) => (under ?? _run).Descendants().FirstOrDefault(e => e.LocalName == local);
    static void Attr(OpenXmlElement? e, string name, string value) => e?.SetAttribute(new OpenXmlAttribute(name, "", value));

    float GetPos(string axis) => Find("posOffset", Find(axis)) is OpenXmlLeafTextElement t && long.TryParse(t.Text, out var emu) ? emu / 12700f : 0f;
    void SetPos(string axis, float pt) { if (Find("posOffset", Find(axis)) is OpenXmlLeafTextElement t) t.Text = ((long)(pt * 12700)).ToString(); }

    /// <summary>
    /// The given origin is ignored and positionH is always set relative to the page, whereas
    /// Syncfusion applies the HorizontalOrigin passed in.
    /// </summary>
    public HorizontalOrigin HorizontalOrigin { set => Attr(Find("positionH"), "relativeFrom", "page"); }
    /// <summary>
    /// The given origin is ignored and positionV is always set relative to the page, whereas
    /// Syncfusion applies the VerticalOrigin passed in.
    /// </summary>
    public VerticalOrigin VerticalOrigin { set => Attr(Find("positionV"), "relativeFrom", "page"); }
    public float HorizontalPosition { set => SetPos("positionH", value); }
    public float VerticalPosition { get => GetPos("positionV"); set => SetPos("positionV", value); }
    public InternalMargin InternalMargin => new(l => Find(l));

    public TextWrappingStyle TextWrappingStyle
    {
        // The chosen style is ignored: the anchor always ends up in front of text with no wrapping
        // (behindDoc 0 and wrapNone), whereas Syncfusion applies the TextWrappingStyle passed in.
        set
        {
            var anchor = Find("anchor");
            if (anchor == null) return;
            Attr(anchor, "behindDoc", "0");
            var wrap = anchor.ChildElements.FirstOrDefault(c => c.LocalName.StartsWith("wrap"));
            wrap?.InsertBeforeSelf(new DocumentFormat.OpenXml.Drawing.Wordprocessing.WrapNone());
            wrap?.Remove();
        }
    }

    public bool NoLine
    {
        set
        {
            if (Find("ln") is not { } ln) return;
            ln.RemoveAllChildren();
            ln.AppendChild(value ? new A.NoFill() : (OpenXmlElement)new A.SolidFill(new A.RgbColorModelHex { Val = "000000" }));
        }
    }

    public Syncfusion.Drawing.Color FillColor
    {
        set
        {
            if (Find("spPr") is not { } sp) return;
            var fill = sp.ChildElements.FirstOrDefault(c => c.LocalName is "solidFill" or "noFill");
            var nf = new A.SolidFill(new A.RgbColorModelHex { Val = value.Hex });
            if (fill != null) { fill.InsertBeforeSelf(nf); fill.Remove(); }
            else if (sp.ChildElements.FirstOrDefault(c => c.LocalName == "ln") is { } ln) ln.InsertBeforeSelf(nf);
            else sp.AppendChild(nf);
        }
    }
}

public class BlockContentControl : Entity
{
    internal BlockContentControl() { }
    public WTextBody TextBody => (WTextBody)Wrap(Doc, El.GetFirstChild<W.SdtContentBlock>() ?? El.AppendChild(new W.SdtContentBlock()))!;
}

public class InlineContentControl : ParagraphItem
{
    internal InlineContentControl() { }
    OpenXmlElement Content => El.GetFirstChild<W.SdtContentRun>() ?? El.AppendChild(new W.SdtContentRun());
    public EntityCollection ParagraphItems => new(Doc, () => Content.Elements().Where(e => e is W.Run or W.BookmarkStart or W.BookmarkEnd or W.SdtRun or W.Hyperlink).ToList(), e => Content.AppendChild(e));
}

public class RowFormat
{
    readonly W.Table _t;
    internal RowFormat(W.Table t) => _t = t;
    public Borders Borders => new(_t);
}

public class Borders
{
    readonly W.Table _t;
    internal Borders(W.Table t) => _t = t;
    public BorderStyle BorderType
    {
        // The chosen BorderStyle is ignored; every call replaces the table borders with single,
        // size 4 lines on all six edges, whereas Syncfusion applies the style passed in.
        set
        {
            var tp = _t.GetFirstChild<W.TableProperties>() ?? _t.PrependChild(new W.TableProperties());
            T B<T>() where T : W.BorderType, new() => new() { Val = W.BorderValues.Single, Size = 4, Space = 0, Color = "auto" };
            tp.TableBorders = new W.TableBorders(B<W.TopBorder>(), B<W.LeftBorder>(), B<W.BottomBorder>(), B<W.RightBorder>(),
                B<W.InsideHorizontalBorder>(), B<W.InsideVerticalBorder>());
        }
    }
}

public class WTable : Entity
{
    internal WTable() { }
    public WTable(WordDocument doc) => Bind(doc, new W.Table(
        new W.TableProperties(new W.TableWidth { Width = "5000", Type = W.TableWidthUnitValues.Pct }, new W.TableLook { Val = "04A0" }),
        new W.TableGrid()));

    public RowFormat TableFormat => new((W.Table)El);
    public EntityList<WTableRow> Rows => new(Doc, () => El.Elements<W.TableRow>());
    public WTableCell this[int row, int column] => Rows[row].Cells[column];

    public void ResetCells(int rows, int columns)
    {
        foreach (var r in El.Elements<W.TableRow>().ToList()) r.Remove();
        var grid = El.GetFirstChild<W.TableGrid>()!;
        grid.RemoveAllChildren();
        for (int c = 0; c < columns; c++) grid.AppendChild(new W.GridColumn { Width = (9638 / columns).ToString() });
        for (int r = 0; r < rows; r++)
            El.AppendChild(new W.TableRow(Enumerable.Range(0, columns).Select(_ => new W.TableCell(
                new W.TableCellProperties(new W.TableCellWidth { Width = "0", Type = W.TableWidthUnitValues.Auto }), new W.Paragraph()))));
    }
}

public class WTableRow : Entity
{
    internal WTableRow() { }
    public EntityList<WTableCell> Cells => new(Doc, () => El.Elements<W.TableCell>());
    public bool IsHeader
    {
        set
        {
            var rp = El.GetFirstChild<W.TableRowProperties>() ?? El.PrependChild(new W.TableRowProperties());
            foreach (var h in rp.Elements<W.TableHeader>().ToList()) h.Remove();
            if (value) rp.AppendChild(new W.TableHeader());
        }
    }
}

public class WTableCell : WTextBody
{
    internal WTableCell() { }
    public EntityList<WParagraph> Paragraphs => new(Doc, () => El.Elements<W.Paragraph>());

    public float Width
    {
        set
        {
            var tc = (W.TableCell)El;
            (tc.TableCellProperties ??= new W.TableCellProperties()).TableCellWidth =
                new W.TableCellWidth { Width = ((int)(value * 20)).ToString(), Type = W.TableWidthUnitValues.Dxa };
            int index = tc.Parent!.Elements<W.TableCell>().ToList().IndexOf(tc);
            if (tc.Ancestors<W.Table>().First().GetFirstChild<W.TableGrid>()?.Elements<W.GridColumn>().ElementAtOrDefault(index) is { } g)
                g.Width = ((int)(value * 20)).ToString();
        }
    }
}
