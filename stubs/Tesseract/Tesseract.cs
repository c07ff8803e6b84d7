// Stand-in for the Tesseract .NET wrapper (NuGet "Tesseract"): only the members ObbeVia.Anmeldung
// calls. The recognition itself is done by Debian's tesseract command line program (tesseract-ocr),
// whose TSV output gives the text and the word boxes.
using System.Diagnostics;
using System.Text;

namespace Tesseract;

public enum EngineMode { TesseractOnly, LstmOnly, TesseractAndLstm, Default }

public enum PageIteratorLevel { Block, Para, TextLine, Word, Symbol }

public readonly struct Rect
{
    public Rect(int x, int y, int width, int height) { X1 = x; Y1 = y; Width = width; Height = height; }
    public int X1 { get; }
    public int Y1 { get; }
    public int Width { get; }
    public int Height { get; }
}

public sealed class Pix : IDisposable
{
    internal byte[] Data { get; private set; } = null!;
    public static Pix LoadFromMemory(byte[] bytes) => new() { Data = bytes };
    public void Dispose() { }
}

public sealed class TesseractEngine : IDisposable
{
    private readonly List<string> _args = new();

    public TesseractEngine(string datapath, string language, EngineMode engineMode)
    {
        if (!string.IsNullOrEmpty(datapath)) _args.Add($"--tessdata-dir \"{datapath}\"");
        _args.Add($"-l {language}");
        if (engineMode != EngineMode.Default) _args.Add($"--oem {(int)engineMode}");
    }

    /// <summary>Like libtesseract after Init, the engine mode can no longer be changed here.</summary>
    public bool SetVariable(string name, string value)
    {
        if (name == "tessedit_ocr_engine_mode") return false;
        _args.Add($"-c {name}={value}");
        return true;
    }

    public Page Process(Pix image)
    {
        var start = new ProcessStartInfo("tesseract", "stdin stdout " + string.Join(" ", _args) + " -c tessedit_create_tsv=1")
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
            RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8,
        };
        // One thread per run: tesseract's OpenMP threads slow a single small image down badly on a busy machine.
        start.EnvironmentVariables["OMP_THREAD_LIMIT"] = "1";
        using var process = System.Diagnostics.Process.Start(start)!;
        var error = process.StandardError.ReadToEndAsync();
        process.StandardInput.BaseStream.Write(image.Data, 0, image.Data.Length);
        process.StandardInput.Close();
        string tsv = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0) throw new InvalidOperationException("tesseract: " + error.Result);
        // Word rows (level 5): block, paragraph and line numbers, then the box and the text.
        var words = tsv.Split('\n').Select(l => l.TrimEnd('\r').Split('\t'))
            .Where(c => c.Length >= 12 && c[0] == "5" && c[11].Trim().Length > 0)
            .Select(c => new Page.Word($"{c[2]}.{c[3]}.{c[4]}", c[11],
                new Rect(int.Parse(c[6]), int.Parse(c[7]), int.Parse(c[8]), int.Parse(c[9]))))
            .ToList();
        return new Page(words);
    }

    public void Dispose() { }
}

public sealed class Page : IDisposable
{
    internal sealed record Word(string Line, string Text, Rect Box);
    internal IReadOnlyList<Word> Words { get; }
    internal Page(IReadOnlyList<Word> words) => Words = words;

    public string GetText() =>
        string.Concat(Words.GroupBy(w => w.Line).Select(l => string.Join(" ", l.Select(w => w.Text)) + "\n"));

    public ResultIterator GetIterator() => new(this);

    public void Dispose() { }
}

/// <summary>Walks the recognised words (the only level the tool reads).</summary>
public sealed class ResultIterator : IDisposable
{
    private readonly Page _page;
    private int _index;
    internal ResultIterator(Page page) => _page = page;

    public void Begin() => _index = 0;
    public bool Next(PageIteratorLevel level) => ++_index < _page.Words.Count;
    public string? GetText(PageIteratorLevel level) => _index < _page.Words.Count ? _page.Words[_index].Text : null;

    public bool TryGetBoundingBox(PageIteratorLevel level, out Rect bounds)
    {
        bounds = _index < _page.Words.Count ? _page.Words[_index].Box : default;
        return _index < _page.Words.Count;
    }

    public void Dispose() { }
}
