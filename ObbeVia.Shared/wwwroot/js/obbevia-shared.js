// Global functions the ObbeVia.Shared components call through IJSRuntime (JS.InvokeVoidAsync("name", ...)).
// They stood in inline <script> blocks of the components' markup, which Blazor does not run; their bodies
// are taken over unchanged. The host page loads this file after blazor.webview.js / blazor.web.js:
//     <script src="_content/ObbeVia.Shared/js/obbevia-shared.js"></script>

// ---------------------------------------------------------------- Dokumenten-Editor
// (from SettingsComponents/Healthy/DocumentSettingsEdit.razor.cs, EditorScripts)
//
// toggleAddressZone computes the page height from the container: pageH = (Hc - 40 -
// (N-1)*20) / N. Example: Hc = 2000 px with 2 pages gives pageH = 970 px and about 3.27 px
// per mm. A 1000 px wide container then gives pageLeft of about (1000 - 686) / 2 = 157 px,
// and the first zone's top of about 20 + 45 * 3.27 = 167 px. isCaretInsidePlaceholder
// treats an open "{" before the caret as inside. For example, with "a{Da" and the caret at
// the end, lastOpen is 1 and lastClose is -1, so it returns true.

function showBackdrop() {
    document.querySelector("#modal-doceditordlg .e-dlg-overlay").style["display"] = "block";
    document.getElementById("doceditordlg").style["max-height"]="none"
}

// Wartet auf den nächsten Layout-/Paint-Durchlauf des Browsers. Wird im Opened-Event des
// Editor-Dialogs benötigt: showBackdrop() hebt dort erst die max-height des Dialogs auf,
// die Endgröße steht also erst nach dem folgenden Layout-Durchlauf im DOM. Ohne dieses
// Warten vermisst sich der DocumentEditorContainer an der noch alten Dialoggröße.
function mmNextFrame() {
    return new Promise(function (resolve) {
        requestAnimationFrame(function () { requestAnimationFrame(function () { resolve(true); }); });
    });
}

// Liefert aus der übergebenen Liste die Schriftnamen zurück, die der Browser NICHT auflösen kann.
// Gemessen wird wie im DocumentEditor selbst (isFontInstalled): Ist die Textbreite mit
// "Name, Ersatzschrift" identisch zur Breite der reinen Ersatzschrift, kennt der Browser den
// Namen nicht. Die Prüfung muss der Browser machen - der Windows-Familienname einer Schriftdatei
// und die Familie, unter der DirectWrite sie führt, sind oft verschieden (die Datei HARLOWSI.TTF
// heißt unter Windows "Harlow Solid Italic", der Browser kennt nur "Harlow Solid" + Schnitt Italic).
function mmUnavailableFonts(names) {
    function width(family) {
        var span = document.createElement("span");
        span.textContent = "wiwiwiwiwiwiwiwiwiwi";
        span.style.cssText = "position:absolute;left:-9999px;top:-9999px;font-size:72px;font-family:" + family;
        document.body.appendChild(span);
        var w = span.offsetWidth;
        document.body.removeChild(span);
        return w;
    }
    var mono = width("monospace"), sans = width("sans-serif"), serif = width("serif");
    var result = [];
    (names || []).forEach(function (name) {
        var quoted = '"' + String(name).replace(/["\\]/g, "") + '"';
        var available = mono !== width(quoted + ",monospace")
            || sans !== width(quoted + ",sans-serif")
            || serif !== width(quoted + ",serif");
        if (!available) result.push(name);
    });
    return result;
}

// Wartet, bis die dem Editor übergebenen Schriftarten (SetCustomFontsAsync erzeugt daraus
// @font-face-Regeln) tatsächlich geladen sind. Der DocumentEditor vermisst den Text über ein
// Canvas; wird das Dokument geöffnet, bevor die Schrift bereitsteht, rechnet er mit den
// Maßen der Ersatzschrift und der Zeilenumbruch stimmt nicht. document.fonts.load() stößt das
// Laden aktiv an (@font-face-Regeln werden sonst erst bei der ersten Verwendung geladen).
function mmPreloadFonts(names) {
    if (!document.fonts) return Promise.resolve(true);
    var jobs = (names || []).map(function (n) {
        return document.fonts.load('12pt "' + n + '"').catch(function () { });
    });
    return Promise.all(jobs)
        .then(function () { return document.fonts.ready; })
        .then(function () { return true; })
        .catch(function () { return false; });
}

// Stößt den Window-Resize-Handler des DocumentEditors an. Nur dieser Weg (und eine echte
// Zoomänderung) lässt Syncfusion die Lineal-Skala komplett neu zeichnen - es ist derselbe
// Vorgang, über den sich die Lineale korrigieren, wenn der Anwender das ObbeVia-Fenster
// in der Größe verändert. Resize()/FitPage() allein reichen dafür nicht aus.
// Syncfusion entprellt den Handler mit 200 ms; die beiden Ereignisse liegen deshalb bewusst
// weiter auseinander, damit das zweite nicht mit dem ersten verrechnet wird. Das zweite dient
// als Absicherung, falls der Dialog beim ersten Ereignis noch nicht endgültig eingemessen war.
function mmForceRulerRefresh() {
    window.dispatchEvent(new Event("resize"));
    setTimeout(function () { window.dispatchEvent(new Event("resize")); }, 400);
}

// Liefert die Position (Unterkante/links) des Toolbar-Buttons, damit das ContextMenu
// direkt darunter geöffnet werden kann.
function getElementRect(id) {
    var el = document.getElementById(id);
    if (!el) {
        // Fallback: Toolbar-Button über den angezeigten Text finden, falls die
        // DocumentEditor-Toolbar die Id nicht 1:1 als DOM-id übernimmt.
        var btns = document.querySelectorAll(".e-de-ctnr-toolbar .e-tbar-btn");
        for (var i = 0; i < btns.length; i++) {
            if ((btns[i].textContent || "").indexOf("E-Post") !== -1) { el = btns[i]; break; }
        }
    }
    if (!el) return null;
    var r = el.getBoundingClientRect();
    return { top: r.bottom, left: r.left };
}

// Zeichnet/entfernt die halbtransparenten Adressbereich-Rechtecke auf der ERSTEN Seite.
// Der DocumentEditor rendert die Seiten innerhalb von ".e-de-background" (Seitencontainer,
// position:relative). Der Container-Aufbau ist zoomunabhängig: 20px oberer Rand, 20px unterer
// Rand und zwischen zwei Seiten je 20px Abstand (= PageGap). Nur die Seitenhöhe skaliert mit
// dem Zoom. Für N Seiten gilt daher: Hc = 40 + N*pageH + (N-1)*20, also
//   pageH (eine A4-Seite) = (Hc - 40 - (N-1)*20) / N.
// Die Boxen werden in echten px relativ zur zentrierten Seite 1 gesetzt; ein ResizeObserver
// berechnet bei Zoom (und Höhenänderung durch Seitenwechsel) neu. Scrollen ist automatisch
// korrekt (Box ist Kind des mitscrollenden Containers).
function toggleAddressZone(containerId, show, pageCount) {
    // Adressbereiche (mm): Position vom Seitenrand, Breite/Höhe, Farben. Gemeinsam ein-/ausgeblendet.
    var zones = [
        { left: 23, top: 45, width: 85, height: 5.5, border: "#00337a", bg: "rgba(173,216,230,0.4)" }, // Bereich 1
        { left: 23, top: 52, width: 85, height: 16,  border: "#c00000", bg: "rgba(255,0,0,0.15)" },     // Bereich rot
        { left: 23, top: 69, width: 85, height: 21,  border: "#00337a", bg: "rgba(173,216,230,0.4)" }   // Bereich 2
    ];
    if (!show) {
        document.querySelectorAll(".mm-address-zone").forEach(function (e) { e.remove(); });
        if (window._mmAddr && window._mmAddr.obs) { window._mmAddr.obs.disconnect(); }
        window._mmAddr = { show: false };
        return;
    }
    var scope = document.getElementById(containerId) || document;
    var pageContainer = scope.querySelector(".e-de-background");
    var viewer = scope.querySelector(".e-de-viewercontainer");
    if (!pageContainer || !viewer) return;
    viewer.scrollTop = 0; // erste Seite in den sichtbaren Bereich

    var MARGIN = 20; // fester (zoomunabhängiger) Abstand oben/unten
    var GAP = 20;    // fester (zoomunabhängiger) Abstand zwischen zwei Seiten (= PageGap)

    function place() {
        var st = window._mmAddr;
        if (!st || !st.show) return;
        var pc = (document.getElementById(st.containerId) || document).querySelector(".e-de-background");
        if (!pc) return;
        var Wc = pc.offsetWidth, Hc = pc.offsetHeight;
        if (!Wc || !Hc) return;
        var N = st.pageCount || 1;
        var pageH = (Hc - 2 * MARGIN - (N - 1) * GAP) / N; // Höhe EINER A4-Seite in px
        if (pageH <= 0) return;
        var pxPerMm = pageH / 297;         // A4-Höhe = 297 mm
        var pageW = 210 * pxPerMm;         // A4-Breite = 210 mm
        var pageLeft = (Wc - pageW) / 2;   // horizontale Zentrierung im Container
        var pageTop = MARGIN;              // Seite 1 beginnt am oberen Rand
        zones.forEach(function (z, i) {
            var id = "mm-address-zone-" + i;
            var box = document.getElementById(id) || document.createElement("div");
            box.id = id;
            box.className = "mm-address-zone";
            box.style.cssText =
                "position:absolute;box-sizing:border-box;pointer-events:none;z-index:5;" +
                "left:" + (pageLeft + z.left * pxPerMm) + "px;" +
                "top:"  + (pageTop  + z.top  * pxPerMm) + "px;" +
                "width:" + (z.width * pxPerMm) + "px;" +
                "height:" + (z.height * pxPerMm) + "px;" +
                "border:1px solid " + z.border + ";background:" + z.bg + ";";
            if (!box.parentElement) pc.appendChild(box);
        });
    }

    // Zustand für place() und spätere Seitenzahl-Updates (updateAddressZonePageCount) merken.
    if (window._mmAddr && window._mmAddr.obs) { window._mmAddr.obs.disconnect(); }
    window._mmAddr = {
        show: true,
        containerId: containerId,
        pageCount: pageCount || 1,
        place: place,
        obs: new ResizeObserver(function () { place(); })
    };
    requestAnimationFrame(place);
    window._mmAddr.obs.observe(pageContainer); // bei Zoom/Seitenwechsel neu berechnen
}

// Aktualisiert nur die Seitenzahl der bereits eingeblendeten Adressbereiche und positioniert neu.
// Wird von Blazor bei Änderung der Seitenanzahl (ContentChanged) aufgerufen.
function updateAddressZonePageCount(pageCount) {
    var st = window._mmAddr;
    if (!st || !st.show) return; // nur wenn Bereiche gerade sichtbar sind
    st.pageCount = pageCount || 1;
    if (st.place) st.place();
}

// Fügt den übergebenen Text an der aktuellen Cursorposition des Eingabefeldes ein
// und gibt den neuen Gesamtwert zurück (robust, falls die ID nicht direkt am <input> liegt).
function insertAtCursor(inputId, text) {
    var el = document.getElementById(inputId);
    if (el && el.tagName !== 'INPUT') { el = el.querySelector('input'); }
    if (!el) return null;
    var start = el.selectionStart, end = el.selectionEnd;
    var val = el.value || "";
    el.value = val.substring(0, start) + text + val.substring(end);
    // Cursorposition hinter dem eingefügten Text merken, damit sie nach dem
    // Blazor-Re-Render erneut gesetzt werden kann (siehe focusAtCaret).
    window._mmCaretPos = start + text.length;
    el.selectionStart = el.selectionEnd = window._mmCaretPos;
    el.focus();
    return el.value;
}

// Prüft, ob die aktuelle Cursorposition innerhalb eines bereits vorhandenen
// Platzhalters ({...}) liegt. Liefert true, wenn vor dem Cursor ein nicht geschlossenes
// '{' steht (letztes '{' liegt hinter dem letzten '}').
function isCaretInsidePlaceholder(inputId) {
    var el = document.getElementById(inputId);
    if (el && el.tagName !== 'INPUT') { el = el.querySelector('input'); }
    if (!el) return false;
    var pos = el.selectionStart;
    if (pos == null) return false;
    var val = el.value || "";
    var lastOpen = val.lastIndexOf('{', pos - 1);
    var lastClose = val.lastIndexOf('}', pos - 1);
    return lastOpen > lastClose;
}

// Setzt nach dem Blazor-Re-Render Fokus und Cursor wieder in das Feld,
// hinter den zuvor eingefügten Platzhalter. Der Syncfusion-DropDownButton zieht den
// Fokus beim Schließen des Popups nachträglich auf sich; daher wird der Fokus mehrfach
// (per requestAnimationFrame und verzögert per setTimeout) erneut gesetzt, sodass er
// nach der Syncfusion-internen Fokuswiederherstellung greift.
function focusAtCaret(inputId) {
    var el = document.getElementById(inputId);
    if (el && el.tagName !== 'INPUT') { el = el.querySelector('input'); }
    if (!el) return;
    var pos = (window._mmCaretPos != null) ? window._mmCaretPos : (el.value || "").length;
    var apply = function () {
        el.focus();
        try { el.setSelectionRange(pos, pos); } catch (e) { }
    };
    requestAnimationFrame(apply);
    setTimeout(apply, 60);
    setTimeout(apply, 150);
}

// Setzt den Fokus im Seriendruck-Dialog auf den "Einfügen"-Button. Dort - und nicht im DropDown -
// liegt der Fokus im Normalfall, denn ein fokussierter Button löst mit ENTER nativ das Einfügen
// aus, während Syncfusion ENTER im DropDown selbst verarbeitet und nur die Liste aufklappen würde.
// Wie bei focusAtCaret wird der Fokus mehrfach gesetzt: Syncfusion holt ihn beim Schließen des
// Popups nachträglich zurück in das Eingabefeld.
function mmFocusInsertFieldButton(buttonId) {
    var apply = function () {
        var btn = document.getElementById(buttonId);
        if (btn) btn.focus();
    };
    apply();
    requestAnimationFrame(apply);
    setTimeout(apply, 60);
    setTimeout(apply, 150);
}

// ---------------------------------------------------------------- Nachrichtentext (Mail-Einstellungen)
// (from SettingsComponents/Healthy/MailingSettingsEdit.razor.cs)

// Merkt sich die aktuelle Cursorposition im angegebenen Eingabefeld, bevor der Fokus
// (z.B. durch das Öffnen des Baustein-Dialogs) auf ein anderes Element wechselt.
// Liefert das eigentliche Eingabeelement zu einer ID (SfTextBox rendert je nach Multiline
// ein <input> oder ein <textarea>; bei Wrapper-Elementen wird eines davon gesucht).
function mmInputElement(inputId) {
    var el = document.getElementById(inputId);
    if (el && el.tagName !== 'INPUT' && el.tagName !== 'TEXTAREA') {
        el = el.querySelector('input,textarea');
    }
    return el;
}

function mmRememberCaret(inputId) {
    var el = mmInputElement(inputId);
    if (!el) return;
    window._mmStoredId = inputId;
    window._mmStoredStart = el.selectionStart;
    window._mmStoredEnd = el.selectionEnd;
}

// Prüft, ob die (gemerkte bzw. aktuelle) Cursorposition innerhalb eines bereits vorhandenen
// Platzhalters ({...}) liegt. Liefert true, wenn vor dem Cursor ein nicht geschlossenes
// '{' steht (letztes '{' liegt hinter dem letzten '}').
function mmIsCaretInsidePlaceholder(inputId) {
    var el = mmInputElement(inputId);
    if (!el) return false;
    var pos = (document.activeElement === el || window._mmStoredId !== inputId)
        ? el.selectionStart : window._mmStoredStart;
    if (pos == null) pos = el.selectionStart;
    if (pos == null) return false;
    var val = el.value || "";
    var lastOpen = val.lastIndexOf('{', pos - 1);
    var lastClose = val.lastIndexOf('}', pos - 1);
    return lastOpen > lastClose;
}

// Fügt den übergebenen Text an der (gemerkten) Cursorposition ein und gibt den neuen
// Gesamtwert zurück. Greift auf die gemerkte Position zurück, falls das Feld zwischenzeitlich
// den Fokus verloren hat (Dialog).
function mmInsertAtCursor(inputId, text) {
    var el = mmInputElement(inputId);
    if (!el) return null;
    var start = el.selectionStart, end = el.selectionEnd;
    // Gemerkte Position nur verwenden, wenn sie zu genau diesem Feld gehoert - sonst wuerde
    // z.B. die Position aus dem Passwortfeld in einem Dialogfeld landen.
    if ((document.activeElement !== el) && (window._mmStoredId === inputId)
        && (window._mmStoredStart != null)) {
        start = window._mmStoredStart; end = window._mmStoredEnd;
    }
    if (start == null) { start = (el.value || "").length; end = start; }
    var val = el.value || "";
    el.value = val.substring(0, start) + text + val.substring(end);
    window._mmCaretPos = start + text.length;
    window._mmStoredId = inputId;
    window._mmStoredStart = window._mmCaretPos;
    window._mmStoredEnd = window._mmCaretPos;
    el.selectionStart = el.selectionEnd = window._mmCaretPos;
    el.focus();
    return el.value;
}

// Setzt nach dem Blazor-Re-Render Fokus und Cursor wieder hinter den eingefügten Platzhalter.
function mmFocusAtCaret(inputId) {
    var el = mmInputElement(inputId);
    if (!el) return;
    var pos = (window._mmCaretPos != null) ? window._mmCaretPos : (el.value || "").length;
    var apply = function () {
        el.focus();
        try { el.setSelectionRange(pos, pos); } catch (e) { }
    };
    requestAnimationFrame(apply);
    setTimeout(apply, 60);
    setTimeout(apply, 150);
}

// ---------------------------------------------------------------- Wenn-Dann-Sonst-Baustein

// Der Baustein liegt als nicht editierbarer Chip im Nachrichtentext. Ein Klick darauf soll den
// Dialog erneut öffnen. Der Listener haengt am Dokument (Capture-Phase), damit er unabhaengig
// davon funktioniert, wann der RichTextEditor im modalen Dialog erzeugt wird.
window._mmIfChip = window._mmIfChip || { el: null, dotnet: null, handler: null };

function mmIfAttachChipHandler(dotNetRef) {
    mmIfDetachChipHandler();
    var state = window._mmIfChip;
    state.dotnet = dotNetRef;
    state.handler = function (e) {
        var chip = (e.target && e.target.closest) ? e.target.closest('.mm-if-chip') : null;
        if (!chip || !state.dotnet) return;
        e.preventDefault();
        e.stopPropagation();
        state.el = chip;
        state.dotnet.invokeMethodAsync('OnConditionChipClicked', chip.textContent || '');
    };
    document.addEventListener('click', state.handler, true);
}

function mmIfDetachChipHandler() {
    var state = window._mmIfChip;
    if (state && state.handler) {
        document.removeEventListener('click', state.handler, true);
    }
    if (state) { state.handler = null; state.dotnet = null; state.el = null; }
}

// Markiert den zuletzt angeklickten Baustein als Auswahl, damit das anschliessende InsertHTML
// ihn ersetzt statt einen zweiten daneben zu setzen.
function mmIfSelectChip() {
    var el = window._mmIfChip ? window._mmIfChip.el : null;
    if (!el || !el.parentNode) return false;

    var content = el.closest('.e-content');
    if (content) { content.focus(); }

    var range = document.createRange();
    range.selectNode(el);
    var sel = window.getSelection();
    sel.removeAllRanges();
    sel.addRange(range);
    return true;
}

function mmIfForgetChip() {
    if (window._mmIfChip) { window._mmIfChip.el = null; }
}
