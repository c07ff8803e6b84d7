// Tastenkürzel der Schnellsuche (GridQuickSearch): Strg+<Taste> setzt den Fokus in das Suchfeld.
export function registerShortcut(input, key) {
    const wanted = (key || '').toLowerCase();
    const handler = function (e) {
        if (!e.ctrlKey || e.altKey || e.metaKey || (e.key || '').toLowerCase() !== wanted)
            return;
        // Nur sichtbare Suchfelder reagieren (z.B. nicht in einem ausgeblendeten Reiter).
        if (!input || !input.isConnected || input.offsetParent === null)
            return;
        e.preventDefault();
        input.focus();
        input.select();
    };
    document.addEventListener('keydown', handler, true);
    return {
        dispose: function () {
            document.removeEventListener('keydown', handler, true);
        }
    };
}
