using System.Windows.Forms;

namespace ObbeVia.Anmeldung;

/// <summary>
/// Reports new text in the clipboard. While the event has a subscriber, the clipboard is read on
/// the UI thread twice a second; text that was there when monitoring started is not reported.
/// </summary>
public static class ClipboardMonitor
{
    private static readonly System.Windows.Forms.Timer _timer = new() { Interval = 500 };
    private static EventHandler<string>? _changed;
    private static string? _lastText;

    static ClipboardMonitor()
    {
        _timer.Tick += (_, _) => Poll();
    }

    public static event EventHandler<string> OnClipboardContentChanged
    {
        add
        {
            _changed += value;
            _lastText ??= ReadText();
            _timer.Start();
        }
        remove
        {
            _changed -= value;
            if (_changed == null)
                _timer.Stop();
        }
    }

    public static void Stop() => _timer.Stop();

    private static void Poll()
    {
        string text = ReadText();
        if (text == _lastText)
            return;
        _lastText = text;
        if (text.Length > 0)
            _changed?.Invoke(null, text);
    }

    private static string ReadText() => Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty;
}
