using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObbeVia.Anmeldung;

/// <summary>
/// A system-wide key combination (user32 RegisterHotKey). Windows posts WM_HOTKEY to the message
/// queue, where ObbeViaApplicationContext's message filter hands it to <see cref="ProcessHotKeyMessage"/>.
/// </summary>
public sealed class GlobalHotKey : IDisposable
{
    private const int WM_HOTKEY = 0x0312;
    private const uint MOD_ALT = 0x1, MOD_CONTROL = 0x2, MOD_SHIFT = 0x4;

    private readonly IntPtr _hWnd;
    private readonly int _id;
    private readonly uint _modifiers;
    private readonly Keys _key;
    private bool _registered;

    public event EventHandler? HotKeyPressed;

    public GlobalHotKey(IntPtr hWnd, int id, Keys key, bool shift, bool alt, bool control)
    {
        _hWnd = hWnd;
        _id = id;
        _key = key;
        _modifiers = (alt ? MOD_ALT : 0) | (control ? MOD_CONTROL : 0) | (shift ? MOD_SHIFT : 0);
    }

    /// <summary>False when the combination is taken by another program (or the system has no hotkeys).</summary>
    public bool Register() => _registered = RegisterHotKey(_hWnd, _id, _modifiers, (uint)_key);

    /// <summary>True when the message is this hotkey's WM_HOTKEY; it then raises <see cref="HotKeyPressed"/>.</summary>
    public bool ProcessHotKeyMessage(Message m)
    {
        if (m.Msg != WM_HOTKEY || m.WParam.ToInt32() != _id)
            return false;
        HotKeyPressed?.Invoke(this, EventArgs.Empty);
        return true;
    }

    public void Dispose()
    {
        if (_registered)
            UnregisterHotKey(_hWnd, _id);
        _registered = false;
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
}
