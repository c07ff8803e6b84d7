/*
 * Renders a static help page for the doctor-notification dashboard, describing in German the
 * last-import counts, the open doctors and examinations, the send buttons and the overall summary.
 * The whole body is emitted as two fixed raw-markup frames, so the page has no parameters, event
 * handlers or state of its own and produces the same output on every render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ObbeVia.Shared.Help.Doctors;

/// <summary>
/// Blazor's router matches this exact path to the component, so changing it changes the URL that
/// users and any navigation must use to reach this page.
/// </summary>
[Route("/Help/Doctors/Dashboard")]
public class DashboardHelp : ComponentBase
{
    /// <summary>
    /// Assigned by dependency injection before the first render; the property needs its setter so
    /// the framework can fill it.
    /// </summary>
    [Inject]
    private NavigationManager Navigation { get; set; }

    /// <summary>
    /// Builds the page with sequence numbers 0 and 1. The renderer uses these numbers to match
    /// frames between renders, so they must stay constant and ascending in source order.
    /// Renumbering or reusing one can make diffing treat unchanged content as replaced.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Markup content is inserted as raw HTML rather than encoded text, so the heading tags
        // become elements; the trailing newlines only add whitespace between the two frames.
        __builder.AddMarkupContent(0, "<h1>Hilfe zur Übersicht (Arzt-Benachrichtigungen)</h1>\n\n");
        // The entire help body is a single literal: four help-item blocks inside one help-section
        // container, styled through those class names, with icon spans whose class lists pick the
        // glyph. Edits must keep the HTML balanced, because raw markup is inserted without
        // validation and an unclosed tag would swallow the content after it.
        __builder.AddMarkupContent(1, "<div class=\"help-section\"><p>Die Übersicht ist die Startseite des Arzt-Benachrichtigungsmoduls und gibt Ihnen einen Einblick in den aktuellen Stand der Benachrichtigungen an Ärzte sowie die Möglichkeit, den Versand zu starten.</p>\n\n    <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-file-import\"></span> Letzter Import</h3>\n        <p>Zeigt Ihnen, wie viele Ärzte beim zuletzt importierten Datensatz erfasst wurden und wie diese auf die Versandwege verteilt sind:</p>\n        <ul><li><strong>Ärzte gesamt:</strong> Anzahl der Ärzte im letzten Import.</li>\n            <li><strong>Ärzte mit KIM-Adresse:</strong> Ärzte, für die eine KIM-Adresse ermittelt werden konnte und die daher per KIM benachrichtigt werden.</li>\n            <li><strong>Ärzte zum Briefversand:</strong> Ärzte, für die keine KIM-Adresse vorliegt und die daher per Brief benachrichtigt werden.</li>\n            <li><strong>Untersuchungen gesamt:</strong> Gesamtzahl der im letzten Import enthaltenen Untersuchungen.</li></ul>\n        <p>Über die Schaltfläche <strong><span class=\"fa-sharp-duotone fa-light fa-at\"></span> KIM-Adressen prüfen</strong> können Sie eine Suche nach KIM-Adressen für alle Ärzte starten, denen noch keine KIM-Adresse zugeordnet ist.</p></div>\n\n    <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-stethoscope\"></span> offene Ärzte</h3>\n        <p>Zeigt Ihnen die noch offenen (noch nicht benachrichtigten) Ärzte und die diesen zugeordneten Untersuchungen:</p>\n        <ul><li><strong>offene Ärzte gesamt:</strong> Gesamtzahl der Ärzte, für die noch eine Benachrichtigung aussteht.</li>\n            <li><strong>Ärzte per KIM / Untersuchungen:</strong> Ärzte, die per KIM benachrichtigt werden sollen, sowie die Anzahl der ihnen zugeordneten Untersuchungen.</li>\n            <li><strong>Ärzte zum Druck / Untersuchungen:</strong> Ärzte, die per Brief benachrichtigt werden sollen, sowie die Anzahl der ihnen zugeordneten Untersuchungen.</li>\n            <li><strong>offene Untersuchungen gesamt:</strong> Gesamtzahl aller noch offenen Untersuchungen.</li></ul></div>\n\n    <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-envelope\"></span> Versand durchführen</h3>\n        <p>Über die Schaltflächen können Sie den jeweiligen Versand starten:</p>\n        <ul><li><strong><span class=\"fa-sharp-duotone fa-light fa-envelope\"></span> Mails verschicken:</strong> Startet den KIM-Versand für alle Ärzte, die per KIM benachrichtigt werden sollen.</li>\n            <li><strong><span class=\"fa-sharp-duotone fa-light fa-print\"></span> Briefe drucken:</strong> Erstellt die Druckdokumente für alle Ärzte, die per Brief benachrichtigt werden sollen.</li>\n            <li><strong><span class=\"fa-sharp-duotone fa-light fa-folder-open\"></span> Ausgabeordner öffnen:</strong> Öffnet den Ordner, in dem die erstellten Druckdokumente abgelegt werden.</li></ul>\n        <p>Solange der Versand läuft, wird Ihnen links unten bei \"Hilfe\" der Fortschritt angezeigt.</p></div>\n\n    <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-chart-pie-simple\"></span> Gesamtübersicht</h3>\n        <p>Sobald Ärzte in der Datenbank vorhanden sind, wird Ihnen hier ein Überblick über alle bisher erfassten Ärzte angezeigt – unabhängig vom letzten Import.</p></div></div>");
    }
}
