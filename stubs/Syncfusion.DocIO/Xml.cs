// Stand-in for Syncfusion DocIO: OpenXml helpers (run normalising, field parsing, IF evaluation) for this project.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.DocIO.DLS;

// One complex field of a paragraph: begin/separate/end runs, its code and result text.
internal sealed class Fld
{
    public W.Run Begin = null!;
    public W.Run? Sep, End;
    public Fld? Parent;
    public bool InCode; // lies in the parent's code part
    public readonly StringBuilder Code = new(), Result = new();
    public string Keyword => Code.ToString().Trim().Split((char[]?)null, 2, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()?.ToUpperInvariant() ?? "";
    public string? MergeName => Regex.Match(Code.ToString(), @"^\s*MERGEFIELD\s+(?:""([^""]*)""|([^\s\\]+))", RegexOptions.IgnoreCase) is { Success: true } m
        ? (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value) : null;
}

internal static class X
{
    internal const string RNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
    static readonly string[] SectOrder = "headerReference footerReference footnotePr endnotePr type pgSz pgMar paperSrc pgBorders lnNumType pgNumType cols formProt vAlign noEndnote titlePg textDirection bidi rtlGutter docGrid printerSettings sectPrChange".Split(' ');
    static readonly string[] RprOrder = "ins del moveFrom moveTo rStyle rFonts b bCs i iCs caps smallCaps strike dstrike outline shadow emboss imprint noProof snapToGrid vanish webHidden color spacing w kern position sz szCs highlight u effect bdr shd fitText vertAlign rtl cs em lang eastAsianLayout specVanish oMath".Split(' ');
    internal static readonly string[] SettingsOrder = "evenAndOddHeaders bookFoldRevPrinting bookFoldPrinting bookFoldPrintingSheets drawingGridHorizontalSpacing drawingGridVerticalSpacing displayHorizontalDrawingGridEvery displayVerticalDrawingGridEvery doNotUseMarginsForDrawingGridOrigin drawingGridHorizontalOrigin drawingGridVerticalOrigin doNotShadeFormData noPunctuationKerning characterSpacingControl printTwoOnOne strictFirstAndLastChars noLineBreaksAfter noLineBreaksBefore savePreviewPicture doNotValidateAgainstSchema saveInvalidXml ignoreMixedContent alwaysShowPlaceholderText doNotDemarcateInvalidXml saveXmlDataOnly useXSLTWhenSaving saveThroughXslt showXMLTags alwaysMergeEmptyNamespace updateFields hdrShapeDefaults footnotePr endnotePr compat docVars rsids mathPr attachedSchema themeFontLang clrSchemeMapping doNotIncludeSubdocsInStats doNotAutoCompressPictures forceUpgrade captions readModeInkLockDown smartTagType schemaLibrary shapeDefaults doNotEmbedSmartTags decimalSymbol listSeparator".Split(' ');

    // Replaces the child named like `child` (or removes it when child is null), keeping the schema order.
    internal static void Put(OpenXmlElement parent, string name, OpenXmlElement? child, string[]? order = null)
    {
        order ??= parent is W.SectionProperties ? SectOrder : RprOrder;
        foreach (var old in parent.ChildElements.Where(c => c.LocalName == name).ToList()) old.Remove();
        if (child == null) return;
        int rank = Array.IndexOf(order, name);
        var before = parent.ChildElements.FirstOrDefault(c => Array.IndexOf(order, c.LocalName) > rank);
        if (before != null) before.InsertBeforeSelf(child); else parent.AppendChild(child);
    }

    internal static IEnumerable<OpenXmlElement> Self(OpenXmlElement e) => new[] { e }.Concat(e.Descendants());
    internal static IEnumerable<W.Paragraph> Paragraphs(OpenXmlElement root) => Self(root).OfType<W.Paragraph>();
    internal static IEnumerable<W.Run> OwnRuns(W.Paragraph p) => p.Descendants<W.Run>().Where(r => r.Ancestors<W.Paragraph>().First() == p);

    static bool Special(OpenXmlElement e) => e is W.FieldChar or W.FieldCode or W.Break or W.Drawing or W.Picture or AlternateContent
        or W.EmbeddedObject or W.FootnoteReference or W.EndnoteReference;

    // Load-time shape the object model relies on: fldSimple -> complex field, one special item per run, no mc:Fallback.
    internal static void Normalize(OpenXmlElement root)
    {
        foreach (var ac in root.Descendants<AlternateContent>().ToList())
            if (ac.GetFirstChild<AlternateContentChoice>() != null)
                foreach (var f in ac.Elements<AlternateContentFallback>().ToList()) f.Remove();
        foreach (var fs in root.Descendants<W.SimpleField>().ToList())
        {
            var rpr = fs.Descendants<W.RunProperties>().FirstOrDefault();
            fs.InsertBeforeSelf(CharRun(W.FieldCharValues.Begin, rpr));
            fs.InsertBeforeSelf(TextRun(fs.Instruction?.Value ?? "", rpr, true));
            fs.InsertBeforeSelf(CharRun(W.FieldCharValues.Separate, rpr));
            foreach (var c in fs.ChildElements.Where(c => c is not W.FieldData).ToList()) { c.Remove(); fs.InsertBeforeSelf(c); }
            fs.InsertBeforeSelf(CharRun(W.FieldCharValues.End, rpr));
            fs.Remove();
        }
        foreach (var r in root.Descendants<W.Run>().ToList())
        {
            var groups = new List<List<OpenXmlElement>>();
            bool lastSpecial = true;
            foreach (var c in r.ChildElements.Where(c => c is not W.RunProperties))
            {
                if (Special(c) || lastSpecial) groups.Add(new());
                groups[^1].Add(c);
                lastSpecial = Special(c);
            }
            if (groups.Count <= 1) continue;
            foreach (var g in groups)
            {
                var nr = new W.Run();
                if (r.RunProperties != null) nr.Append(r.RunProperties.CloneNode(true));
                foreach (var c in g) { c.Remove(); nr.Append(c); }
                r.InsertBeforeSelf(nr);
            }
            r.Remove();
        }
    }

    internal static W.Run CharRun(W.FieldCharValues type, OpenXmlElement? rpr) => Run(rpr, new W.FieldChar { FieldCharType = type });

    internal static W.Run TextRun(string text, OpenXmlElement? rpr, bool code) =>
        Run(rpr, code ? new W.FieldCode(text) { Space = SpaceProcessingModeValues.Preserve } : new W.Text(text) { Space = SpaceProcessingModeValues.Preserve });

    static W.Run Run(OpenXmlElement? rpr, OpenXmlElement content) => rpr == null ? new(content) : new(rpr.CloneNode(true), content);

    // Runs for a value; line breaks in body text become w:br.
    internal static IEnumerable<W.Run> TextRuns(string text, OpenXmlElement? rpr, bool code)
    {
        if (code) { if (text != "") yield return TextRun(text, rpr, true); yield break; }
        var lines = Regex.Split(text, "\r\n|\r|\n|\v");
        for (int i = 0; i < lines.Length; i++)
        {
            if (i > 0) yield return Run(rpr, new W.Break());
            if (lines[i] != "") yield return TextRun(lines[i], rpr, false);
        }
    }

    internal static string RunText(OpenXmlElement r, bool withCode) => string.Concat(r.ChildElements.Select(c => c switch
    {
        W.Text t => t.Text,
        W.FieldCode f when withCode => f.Text,
        W.TabChar => "\t",
        W.Break => "\v",
        _ => ""
    }));

    internal static List<Fld> Fields(W.Paragraph p)
    {
        var all = new List<Fld>();
        var stack = new Stack<Fld>();
        foreach (var r in OwnRuns(p))
        {
            var top = stack.Count > 0 ? stack.Peek() : null;
            var fc = r.GetFirstChild<W.FieldChar>();
            if (fc != null)
            {
                var t = fc.FieldCharType?.Value;
                if (t == W.FieldCharValues.Begin)
                {
                    var f = new Fld { Begin = r, Parent = top, InCode = top != null && top.Sep == null };
                    all.Add(f);
                    stack.Push(f);
                }
                else if (top == null) continue;
                else if (t == W.FieldCharValues.Separate) top.Sep ??= r;
                else { top.End = r; stack.Pop(); }
                continue;
            }
            var text = RunText(r, true);
            for (var f = top; f != null; f = f.Parent)
            {
                if (f.Sep == null) { f.Code.Append(text); break; }
                f.Result.Append(text);
            }
        }
        return all;
    }

    internal static List<W.Run> FieldRuns(W.Paragraph p, Fld f)
    {
        if (f.End == null) throw new MailMergeException($"Das Feld '{f.Code.ToString().Trim()}' ist nicht abgeschlossen.");
        var runs = OwnRuns(p).ToList();
        int a = runs.IndexOf(f.Begin);
        return runs.GetRange(a, runs.IndexOf(f.End) - a + 1);
    }

    static OpenXmlElement? ResultFormat(List<W.Run> runs, Fld f) =>
        (f.Sep == null ? null : runs.SkipWhile(r => r != f.Sep).Skip(1).FirstOrDefault(r => r.GetFirstChild<W.Text>() != null)?.RunProperties)
        ?? f.Begin.RunProperties;

    // Replaces the whole field by its value text.
    internal static void Replace(W.Paragraph p, Fld f, string text)
    {
        var runs = FieldRuns(p, f);
        foreach (var nr in TextRuns(text, ResultFormat(runs, f), f.InCode)) f.Begin.InsertBeforeSelf(nr);
        foreach (var r in runs) r.Remove();
    }

    // Keeps the field and sets its result text.
    internal static void SetResult(W.Paragraph p, Fld f, string text)
    {
        var runs = FieldRuns(p, f);
        var rpr = ResultFormat(runs, f);
        if (f.Sep == null) f.End!.InsertBeforeSelf(CharRun(W.FieldCharValues.Separate, f.Begin.RunProperties));
        else foreach (var r in runs.SkipWhile(r => r != f.Sep).Skip(1).Where(r => r != f.End)) r.Remove();
        foreach (var nr in TextRuns(text, rpr, false)) f.End!.InsertBeforeSelf(nr);
    }

    // Drops the field codes and keeps the result runs (for rendering).
    internal static void Unlink(W.Paragraph p, Fld f)
    {
        var runs = FieldRuns(p, f);
        int sep = f.Sep == null ? runs.Count - 1 : runs.IndexOf(f.Sep);
        foreach (var r in runs.Take(sep + 1).Append(runs[^1])) r.Remove();
    }

    // Turns w:t runs inside field codes (e.g. inserted quotes) into w:instrText.
    internal static void FixCodeRuns(W.Paragraph p)
    {
        var inCode = new Stack<bool>();
        foreach (var r in OwnRuns(p).ToList())
        {
            var t = r.GetFirstChild<W.FieldChar>()?.FieldCharType?.Value;
            if (t == W.FieldCharValues.Begin) inCode.Push(true);
            else if (t != null && inCode.Count > 0) { inCode.Pop(); if (t == W.FieldCharValues.Separate) inCode.Push(false); }
            else if (inCode.Count > 0 && inCode.Peek())
                foreach (var x in r.Elements<W.Text>().ToList())
                    x.InsertAfterSelf(new W.FieldCode(x.Text) { Space = SpaceProcessingModeValues.Preserve }).PreviousSibling()!.Remove();
        }
    }

    internal static string Format(object? value, string code)
    {
        var sw = Regex.Matches(code, @"\\([*@#bf])\s*(?:""([^""]*)""|(\S+))").ToDictionary(
            m => m.Groups[1].Value, m => m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value, StringComparer.Ordinal);
        var culture = CultureInfo.CurrentCulture;
        string s = value switch
        {
            null => "",
            IFormattable fm when (sw.GetValueOrDefault("@") ?? sw.GetValueOrDefault("#")) is { } fmt
                => fm.ToString(Regex.Replace(fmt, "am/pm", "tt", RegexOptions.IgnoreCase), culture),
            _ => Convert.ToString(value, culture) ?? ""
        };
        s = sw.GetValueOrDefault("*")?.ToLowerInvariant() switch
        {
            "upper" => s.ToUpper(culture),
            "lower" => s.ToLower(culture),
            "firstcap" => s.Length > 0 ? char.ToUpper(s[0], culture) + s[1..] : s,
            "caps" => Regex.Replace(s, @"\b\w", m => m.Value.ToUpper(culture)),
            _ => s
        };
        return s == "" ? s : sw.GetValueOrDefault("b") + s + sw.GetValueOrDefault("f");
    }

    // IF left op right "then" "else" (Word semantics: numbers compare numerically, = and <> allow * and ? wildcards).
    internal static string EvalIf(string code)
    {
        var toks = new List<(string Text, bool Quoted)>();
        var m = Regex.Matches(code, "[\"\u201C\u201D\u201E]([^\"\u201C\u201D]*)[\"\u201C\u201D]|(<>|<=|>=|=|<|>)|([^\\s\"\u201C\u201D\u201E<>=]+)");
        foreach (Match t in m) toks.Add(t.Groups[1].Success ? (t.Groups[1].Value, true) : (t.Value, false));
        if (toks.Count < 4 || !toks[0].Text.Equals("IF", StringComparison.OrdinalIgnoreCase) || toks[2].Quoted
            || !Regex.IsMatch(toks[2].Text, "^(<>|<=|>=|=|<|>)$"))
            throw new FormatException("Ungültiges WENN-Feld: " + code.Trim());
        string a = toks[1].Text, op = toks[2].Text, b = toks[3].Text;
        int cmp;
        if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            cmp = x.CompareTo(y);
        else if (op is "=" or "<>" && b.IndexOfAny(new[] { '*', '?' }) >= 0)
            cmp = Regex.IsMatch(a, "^" + Regex.Escape(b).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.Singleline) ? 0 : 1;
        else cmp = string.CompareOrdinal(a, b);
        bool ok = op switch { "=" => cmp == 0, "<>" => cmp != 0, "<" => cmp < 0, ">" => cmp > 0, "<=" => cmp <= 0, _ => cmp >= 0 };
        int pick = ok ? 4 : 5;
        return pick < toks.Count ? toks[pick].Text : "";
    }

    // Text with nothing visible left (used by RemoveEmptyParagraphs).
    internal static bool IsEmpty(W.Paragraph p) =>
        !p.Descendants().Any(e => e is W.Drawing or W.Picture or W.EmbeddedObject or W.FieldChar or W.FootnoteReference or W.EndnoteReference or W.SymbolChar
            || e is W.Break { Type: not null } b && b.Type.Value == W.BreakValues.Page)
        && p.Descendants<W.Text>().All(t => string.IsNullOrWhiteSpace(t.Text));

    internal static bool Removable(W.Paragraph p) =>
        p.ParagraphProperties?.SectionProperties == null && p.Parent != null
        && p.Parent.Elements<W.Paragraph>().Skip(1).Any()
        && !(p.Parent is W.TableCell && p.NextSibling() == null && p.PreviousSibling() is not W.Paragraph);

    // Removes a block; a paragraph that ends a section hands its sectPr to the paragraph before or is only emptied.
    internal static void RemoveBlock(OpenXmlElement e)
    {
        if (e is W.Paragraph { ParagraphProperties.SectionProperties: { } sp } p)
        {
            if (p.PreviousSibling() is W.Paragraph prev && prev.ParagraphProperties?.SectionProperties == null)
            {
                sp.Remove();
                (prev.ParagraphProperties ??= new W.ParagraphProperties()).SectionProperties = sp;
            }
            else { foreach (var c in p.ChildElements.Where(c => c is not W.ParagraphProperties).ToList()) c.Remove(); return; }
        }
        e.Remove();
    }

    // Makes `last` end a section with `sp`; returns the paragraph now holding it.
    internal static W.Paragraph EndSection(OpenXmlElement last, W.SectionProperties sp)
    {
        if (last is W.Paragraph p && p.ParagraphProperties?.SectionProperties == null)
        {
            (p.ParagraphProperties ??= new W.ParagraphProperties()).SectionProperties = sp;
            return p;
        }
        var np = new W.Paragraph(new W.ParagraphProperties(sp));
        last.InsertAfterSelf(np);
        return np;
    }
}
