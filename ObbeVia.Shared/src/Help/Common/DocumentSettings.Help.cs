/*
 * Renders the help page for document settings in the same way as the editor help: a hand-written
 * render tree with an h1 back button, followed by one constant HTML block. The anchor to
 * /Help/DocumentEditor inside the content leads to the editor help, whose back button returns
 * here. This page's own back button climbs one level further, to the general settings help at
 * /Help/Settings. No state is kept beyond the injected NavigationManager, which only goback uses.
 */
namespace ObbeVia.Shared.Help.Common;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

/// <summary>
/// Routable at exactly /Help/DocumentSettings. This is the path the document editor help navigates
/// back to, so renaming it needs the matching change in that component's goback.
/// </summary>
[Route("/Help/DocumentSettings")]
public class DocumentSettingsHelp : ComponentBase {
  /// <summary>
  /// A compile-time constant joined from literals. The \r\n breaks are ordinary whitespace inside
  /// HTML and do not change the layout. The embedded anchor is a plain href, so following it is
  /// normal link navigation rather than a call through goback or Navigation.
  /// </summary>
  private const string HelpContent =
    "<div class=\"help-section\"><p>In diesem Bereich können Sie die Einstellungen für die Generierung und Speicherung von Dokumenten konfigurieren.</p>\r\n\r\n" +
    "        <div class=\"help-item\"><h3>Ausgabeart</h3>\r\n" +
    "            <p>Wählen Sie hier aus, ob die Druckdokumente als PDF, CSV oder in beiden Formaten ausgegeben werden sollen.</p></div>\r\n\r\n" +
    "        <div class=\"help-item\"><h3>Sortierung der Ausgabe</h3>\r\n" +
    "            <p>Legen Sie hier fest, in welcher Reihenfolge die Datensätze in der Druckausgabe (CSV/PDF) erscheinen. Folgende Optionen stehen zur Verfügung:</p>\r\n" +
    "            <ul><li><strong>keine Sortierung</strong> – die Datensätze werden in der Reihenfolge des Imports ausgegeben.</li>\r\n" +
    "                <li><strong>PLZ, Nachname, Vorname</strong> – sortiert zunächst nach Postleitzahl, anschließend nach Nach- und Vorname.</li>\r\n" +
    "                <li><strong>Nachname, Vorname</strong> – sortiert nach Nach- und Vorname.</li></ul>\r\n" +
    "            <p>Sortiert wird bei Teilnehmerinnen-Benachrichtigungen nach der Teilnehmerin-Adresse und bei Arzt-Benachrichtigungen nach der Arzt-Adresse.</p>\r\n" +
    "            <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Bei Arzt-Drucken werden zusätzlich immer Datensätze mit identischer Arzt-Adresse zusammengehalten – auch dann, wenn die übrigen Sortierkriterien gleich sind.</p></div>\r\n\r\n" +
    "        <div class=\"help-item\"><h3>E-Postbrief: mehrere Briefe eines Arztes zu einer Sendung zusammenfassen</h3>\r\n" +
    "            <p>Diese Einstellung gibt es nur bei den Arzt-Benachrichtigungen. Sie wirkt überall dort, wo <strong>einzelne Seiten pro Teilnehmerin</strong> gedruckt werden – also je nach eingestelltem Druckmodus oder nach einem abweichenden Druckmodus einzelner Ärzte. Beim Listendruck bleibt sie ohne Wirkung, dort entsteht ohnehin genau ein Brief je Arzt.</p>\r\n" +
    "            <p>Für den E-Postbrief der Deutschen Post markiert ein <strong>Serienbrief-Trenner</strong> in der Vorlage den Beginn eines neuen Briefes. Beim Seriendruck wird die gesamte Vorlage für jede Untersuchung wiederholt und damit auch dieser Trenner: Ein Arzt mit drei Untersuchungen erhält dann drei einzelne Briefe an dieselbe Anschrift.</p>\r\n" +
    "            <p>Ist die Einstellung eingeschaltet, bleibt der Trenner nur im ersten Brief eines Arztes stehen. Die Post legt dadurch alle Blätter dieses Arztes in EINEN Umschlag. Zusammengefasst wird je Arzt-Adresse eines Drucklaufs; steht derselbe Arzt mit zwei unterschiedlichen Anschriften im Lauf, entstehen entsprechend zwei Sendungen.</p>\r\n" +
    "            <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>\r\n" +
    "                Voraussetzung ist ein Seitentrenner in der Briefvorlage – Sie fügen ihn im Dokumenten-Editor über <strong>E-Post</strong> ein. Fehlt er, bleibt die Einstellung wirkungslos.<br>\r\n" +
    "                Hat ein Arzt sehr viele Untersuchungen, entsteht eine entsprechend dicke Sendung; achten Sie auf die Seitenobergrenze Ihres E-Post-Tarifs.<br>\r\n" +
    "                Die Fußzeile zählt weiterhin je Brief und nicht je Sendung – eine zusammengefasste Sendung aus mehreren Blättern trägt also auf jedem Blatt \"Seite 1\".</p></div>\r\n\r\n" +
    "        <div class=\"help-item\"><h3>Ausgabepfad</h3>\r\n" +
    "            <p>Geben Sie hier den Pfad an, in dem die Druckdokumente entweder als PDF und/oder als CSV-Datei gespeichert werden sollen. Den Dateinamen legen Sie im Feld \"Dateiname der Druckausgabe\" fest. Sofern bereits eine Datei mit gleichem Namen existiert, wird eine fortlaufende Nummer angehängt.</p></div>\r\n\r\n" +
    "        <div class=\"help-item\"><h3>Dateiname der Druckausgabe</h3>\r\n" +
    "            <p>Legen Sie hier fest, wie die erzeugten CSV-/PDF-Dateien benannt werden. Über die Schaltfläche <strong>Platzhalter</strong> können Sie an der Cursorposition Platzhalter einfügen, die beim Erstellen der Datei durch die aktuellen Werte ersetzt werden. Zur Verfügung stehen unter anderem:</p>\r\n" +
    "            <ul><li><code>{OriginalDateiname}</code> – der ursprüngliche Dateiname des Imports</li>\r\n" +
    "                <li><code>{Datum}</code> (tt.mm.jjjj) bzw. <code>{DatumISO}</code> (jjjj-mm-tt)</li>\r\n" +
    "                <li><code>{Uhrzeit}</code> (HH-mm-ss) und <code>{Zeitstempel}</code> (jjjj-mm-tt_HH-mm-ss)</li>\r\n" +
    "                <li><code>{Jahr}</code>, <code>{Monat}</code> und <code>{Tag}</code></li>\r\n" +
    "                <li>die Modulbezeichnung (z. B. \"unauffällig\", \"auffällig\" oder \"Ärzte\")</li></ul></div>\r\n\r\n" +
    "        <div class=\"help-item\"><h3>Dokumententext für PDF bearbeiten</h3>\r\n" +
    "            <p>Hier können Sie den Text des Serienbriefes bearbeiten. Der Editor kann Serienbriefe von Microsoft Word öffnen und bietet Ihnen die Möglichkeit, das Layout des Dokuments anzupassen. Sie können Platzhalter für Seriendruckfelder einfügen und das Dokument anschließend als Vorlage speichern.</p>\r\n" +
    "            <p>Eine ausführliche Beschreibung der Funktionen des Dokumenten-Editors finden Sie über die Schaltfläche <strong>Hilfe</strong> links unten im Editor-Dialog oder direkt unter <a href=\"/Help/DocumentEditor\">Hilfe zum Dokumenten-Editor</a>.</p></div></div>";

  /// <summary>
  /// Injected by the framework before rendering. The null! initializer only suppresses the nullable
  /// warning.
  /// </summary>
  [Inject]
  private NavigationManager Navigation { get; set; } = null!;

  /// <summary>
  /// Uses the same frame layout as the editor help: constant sequence numbers 0 to 6 in source
  /// order, a balanced h1 and span pair, then two raw markup frames.
  /// </summary>
  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    builder.OpenElement(0, "h1");
    builder.OpenElement(1, "span");
    // Bound with this component as receiver, so ComponentBase handles the click and re-renders
    // afterwards.
    builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, goback));
    builder.AddAttribute(3, "class", "back fa-sharp-duotone fa-light fa-xs fa-arrow-left");
    builder.CloseElement();
    // Encoded as text. The leading space keeps the heading apart from the icon span.
    builder.AddContent(4, " Hilfe zu den Dokument-Einstellungen");
    builder.CloseElement();
    // A whitespace-only markup frame. The browser collapses its \r\n sequence.
    builder.AddMarkupContent(5, "\r\n    \r\n    ");
    // Inserted without encoding, so the constant's tags render as elements.
    builder.AddMarkupContent(6, HelpContent);
  }

  /// <summary>
  /// Returns to the general settings help, one level above this page. This is the only use of
  /// Navigation here.
  /// </summary>
  private void goback()
  {
    Navigation.NavigateTo("/Help/Settings");
  }
}
