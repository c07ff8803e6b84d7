/*
 * Renders a fixed, German-language help page for the CSV analysis and correction dialog, with a
 * heading whose arrow icon leads back to the import help page. The render tree is built by hand
 * rather than from Razor markup. It consists of one heading element holding a clickable icon span
 * and encoded title text, a whitespace markup frame, and a single large static markup frame for
 * the body. The only interactive piece is the icon's click callback, which calls goback to
 * navigate through the injected NavigationManager; no other state is kept, so every visit renders
 * the same output.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ObbeVia.Shared.Help.Common
{
    /// <summary>
    /// The router matches this literal template, which has no parameters, so the component takes no
    /// route values and needs no parameter handling.
    /// </summary>
    [Route("/Help/CsvAnalyze")]
    public class CsvAnalyzeHelp : ComponentBase
    {
        /// <summary>
        /// Filled in by the framework's dependency injection when the component is created, before
        /// the first render, so it is already set by the time goback can be triggered from the
        /// rendered icon.
        /// </summary>
        [Inject]
        private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Sequence numbers 0 to 6 are constant literals in source order; Blazor's diff uses them
        /// to match frames between renders, so they must stay unique and increasing within this
        /// method, and a new frame should get its own number rather than reuse an existing one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The h1 stays open while the span is opened and closed inside it, so both the icon
            // and the title text become children of the heading; every OpenElement needs a
            // matching CloseElement in the same nesting order.
            builder.OpenElement(0, "h1");
            builder.OpenElement(1, "span");
            // Passing this as the receiver lets ComponentBase handle the click, running goback and
            // then scheduling a re-render of this component; the MouseEventArgs type binds the
            // callback to the browser click event even though goback takes no arguments.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, goback));
            // The span has no text content of its own, so its appearance comes entirely from these
            // classes: the back style plus the icon font classes.
            builder.AddAttribute(3, "class", "back fa-sharp-duotone fa-light fa-xs fa-arrow-left");
            // Closing the span before the title is added keeps the text outside it, so only a
            // click on the icon, not on the heading text, triggers the back navigation.
            builder.CloseElement();
            // The ampersand in the title is safe as-is because AddContent encodes it. In the
            // markup strings below, the same character must be written as &amp;.
            builder.AddContent(4, " Hilfe zur CSV-Analyse & -Korrektur");
            builder.CloseElement();
            // Whitespace between the closed h1 and the body div is collapsed by the browser, so
            // this frame has no visible effect on layout.
            builder.AddMarkupContent(5, "\n\n");
            // The whole help body is one raw markup frame. Any change must keep the string valid
            // HTML with &amp; for ampersands and escaped double quotes. Because the frame is
            // compared as one unit, editing any part of it replaces the entire block on the next
            // render.
            builder.AddMarkupContent(6, "<div class=\"help-section\"><p>Der Dialog <strong>CSV analysieren &amp; korrigieren</strong> hilft Ihnen, eine fehlerhafte CSV-Datei vor dem Import zu prüfen und direkt zu korrigieren. Lässt sich eine Datei nicht problemlos importieren, öffnet sich dieser Dialog automatisch. Im Importbereich können Sie ihn außerdem über die entsprechende Schaltfläche je Datei selbst öffnen.</p>\n    <p>In der Kopfzeile des Dialogs sehen Sie den Namen der bearbeiteten Datei sowie die automatisch erkannte Variante (z. B. „MammaSoft, unauffällig\" oder „QuadeNo, Ärzte (gruppiert)\"). Die Daten werden in einer Tabelle angezeigt, in der Sie jede Zelle einzeln bearbeiten können. Die erste Spalte „#\" zeigt die Zeilennummer der Originaldatei.</p>\n\n    <div class=\"help-item\"><h3>Fehlerübersicht</h3>\n        <p>Oben links sehen Sie eine Zusammenfassung der Prüfung:</p>\n        <ul><li><span class=\"fa-sharp-duotone fa-light fa-triangle-exclamation\"></span> <strong>X Validierungsfehler in Y Zeile(n)</strong> – es wurden Probleme gefunden.</li>\n            <li><span class=\"fa-sharp-duotone fa-light fa-circle-check green\"></span> <strong>Keine Validierungsfehler</strong> – die Datei ist in Ordnung.</li></ul>\n        <p>Fehlerhafte Zellen werden <strong>rot</strong> hervorgehoben. Wenn Sie den Mauszeiger über eine rote Zelle bewegen, zeigt ein Tooltip die genaue Fehlerursache an (z. B. ein ungültiges Datum, eine fehlende Pflichtangabe oder ungültige Sonderzeichen). Hat eine Zeile insgesamt die falsche Spaltenanzahl, wird die gesamte Zeile als fehlerhaft markiert.</p></div>\n\n    <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-arrow-down-to-dotted-line\"></span> Zeige nächsten Fehler</h3>\n        <p>Diese Schaltfläche erscheint nur, wenn Fehler vorhanden sind. Ein Klick springt zur nächsten fehlerhaften Zelle – bei Bedarf auch auf eine andere Seite der Tabelle – und scrollt die Zelle ins Sichtfeld. So arbeiten Sie alle Fehler nacheinander ab. Nach dem letzten Fehler beginnt die Navigation wieder bei der ersten fehlerhaften Zelle.</p></div>\n\n    <div class=\"help-item\"><h3>Zellen bearbeiten</h3>\n        <h4>Direkt in der Tabelle</h4>\n        <p>Klicken Sie in eine Zelle und ändern Sie den Wert. Nach Verlassen der Zelle wird die Zeile sofort erneut geprüft und die Fehlermarkierung aktualisiert.</p>\n\n        <h4><span class=\"fa-sharp-duotone fa-light fa-eraser\"></span> Markierte Zelle löschen</h4>\n        <p>Markieren Sie eine Zelle (Klick) und löschen Sie deren Inhalt über diese Schaltfläche. Dabei rücken die nachfolgenden Spalten der Zeile auf – nützlich, wenn durch ein zusätzliches Trennzeichen eine Spalte „zerrissen\" wurde und die Zeile dadurch zu viele Spalten hat.</p>\n\n        <h4><span class=\"fa-sharp-duotone fa-light fa-rotate-left\"></span> Rückgängig</h4>\n        <p>Macht den jeweils letzten Bearbeitungsschritt rückgängig. Die Zahl in Klammern zeigt, wie viele Schritte rückgängig gemacht werden können. Dies gilt sowohl für manuelle Änderungen als auch für Suchen/Ersetzen-Durchläufe und gelöschte Zellen.</p>\n\n        <h4>Rechtsklick auf eine Zelle</h4>\n        <p>Mit einem Rechtsklick auf eine Zelle öffnen Sie ein Kontextmenü. Über <strong>„Spalte &amp; Wert in Änderungszeile übernehmen\"</strong> werden die Spalte und der aktuelle Zellwert automatisch in die Suchen/Ersetzen-Zeile (siehe unten) übertragen – praktisch, um einen falschen Wert schnell überall zu ersetzen.</p></div>\n\n    <div class=\"help-item\"><h3>Suchen &amp; Ersetzen</h3>\n        <p>Mit der Suchen/Ersetzen-Zeile korrigieren Sie wiederkehrende Fehler in einem Schritt:</p>\n        <ul><li><strong>Bereich:</strong> Wählen Sie, ob nur in einer bestimmten <strong>Spalte</strong> oder in der <strong>ganzen Datei</strong> ersetzt werden soll. Bei „Spalte\" wählen Sie zusätzlich die gewünschte Spalte aus.</li>\n            <li><strong>Suchen nach…</strong> und <strong>Ersetzen durch…</strong>: der zu suchende Text und der Ersatztext.</li>\n            <li><strong>Regex:</strong> Ist diese Option aktiviert, wird der Suchtext als regulärer Ausdruck interpretiert (für fortgeschrittene Suchmuster).</li>\n            <li><span class=\"fa-sharp-duotone fa-light fa-eye\"></span> <strong>Vorschau:</strong> Zeigt an, wie viele Ersetzungen durchgeführt würden, ohne die Daten zu ändern.</li>\n            <li><strong>Ersetzen:</strong> Führt die Ersetzung aus. Die geänderten Zellen werden anschließend kurz <strong>grün</strong> hervorgehoben.</li></ul>\n        <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Jeder durchgeführte Ersetzen-Vorgang wird aufgezeichnet und kann als wiederverwendbare Anpassung gespeichert werden (siehe unten).</p></div>\n\n    <div class=\"help-item\"><h3>Gespeicherte Anpassungen</h3>\n        <p>Beim Öffnen der Datei prüft ObbeVia, ob bereits gespeicherte Anpassungen vorliegen, die zu dieser Datei passen. Passende Anpassungen werden oben im Dialog mit der Anzahl der Treffer angeboten. Über <strong>„Anwenden\"</strong> übernehmen Sie alle in der Anpassung enthaltenen Suchen/Ersetzen-Schritte auf einmal.</p>\n        <p>So müssen Sie wiederkehrende Korrekturen (z. B. die immer gleichen Schreibfehler eines Exportsystems) nur einmal einrichten und können sie bei jedem weiteren Import per Klick wiederholen.</p></div>\n\n    <div class=\"help-item\"><h3>Statusleiste</h3>\n        <p>Unter der Tabelle sehen Sie jederzeit, wie viele Zeilen gegenüber dem Original <strong>geändert</strong> wurden und wie viele <strong>Ersetzungen</strong> insgesamt durchgeführt wurden.</p></div>\n\n    <div class=\"help-item\"><h3>Anpassung speichern, Datei speichern und Import</h3>\n        <h4><span class=\"fa-sharp-duotone fa-light fa-floppy-disk\"></span> Anpassung speichern</h4>\n        <p>Geben Sie unten links einen Namen ein und speichern Sie die aufgezeichneten Suchen/Ersetzen-Schritte als benannte Anpassung. Diese steht dann bei künftigen, passenden Importen automatisch als Vorschlag zur Verfügung. Die Zahl in Klammern zeigt, wie viele Schritte gespeichert werden.</p>\n\n        <h4><span class=\"fa-sharp-duotone fa-light fa-file-export\"></span> Als „_korrigiert\" speichern</h4>\n        <p>Speichert die aktuell korrigierten Daten als neue CSV-Datei auf Ihrem PC. Es öffnet sich ein Speichern-Dialog; als Dateiname wird der Originalname mit dem Zusatz <code>_korrigiert</code> vorgeschlagen. Die Originaldatei bleibt unverändert.</p>\n\n        <h4><span class=\"fa-sharp-duotone fa-light fa-file-import\"></span> Korrigierte Datei importieren</h4>\n        <p>Übernimmt die korrigierten Daten direkt in den Import, ohne dass Sie die Datei zuvor manuell speichern müssen. Bestehen noch Validierungsfehler, werden Sie gefragt, ob trotzdem importiert werden soll.</p></div></div>");
        }

        /// <summary>
        /// Runs only from the icon span's click callback and always goes to the import help route,
        /// not to whichever page the user came from, because it navigates to a fixed path instead
        /// of stepping back through history.
        /// </summary>
        private void goback()
        {
            // The path is a plain string, so nothing at compile time ties it to the route template
            // of the import help page; if that template changes, this literal has to change with
            // it.
            Navigation.NavigateTo("/Help/Import");
        }
    }
}
