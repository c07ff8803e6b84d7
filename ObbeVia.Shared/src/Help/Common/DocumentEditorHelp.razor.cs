/*
 * Renders a routable help page for the document editor by building the Blazor render tree by hand
 * instead of through Razor markup. BuildRenderTree emits an h1 whose leading span acts as a back
 * button, then inserts one large constant HTML string as raw markup. Clicking that span runs
 * goback, which uses the injected NavigationManager to move to the document settings help page.
 * That page's content links back here, so the two pages form a small navigation pair. The
 * component keeps no state besides the injected service.
 */
namespace ObbeVia.Shared.Help.Common;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

/// <summary>
/// The Route attribute lets the router create this component for the exact path
/// /Help/DocumentEditor. There are no route parameters, so every visit renders the same output.
/// </summary>
[Route("/Help/DocumentEditor")]
public class DocumentEditorHelp : ComponentBase {
  private const string HelpContent =
    "<div class=\"help-section\"><p>Mit dem Dokumenten-Editor bearbeiten Sie das Drucklayout für einen Serienbrief. Wir empfehlen, das Dokument zunächst in Microsoft Word zu erstellen und anschließend im Word-Editor von ObbeVia zu öffnen. In den meisten Fällen wird das Dokument vollständig korrekt übernommen. Sollte es in Ihrem Dokument zu leichten Abweichungen kommen, können Sie diese direkt im ObbeVia anpassen.</p>\n\n" +
    "        <div class=\"help-item\"><h3>Speichern und Schließen im Dokumenteditor</h3>\n" +
    "            <p>Im Dokumenteditor stehen zwei unterschiedliche Aktionen zum Sichern Ihrer Arbeit zur Verfügung:</p>\n" +
    "            <ul><li><strong><span class=\"fa-sharp-duotone fa-light fa-floppy-disk\"></span> Speichern (Symbolleiste)</strong><br>\n" +
    "                    Lädt die aktuelle Vorlage als <code>.docx</code>-Datei auf Ihren PC herunter. Dies ist nützlich, um eine Sicherungskopie der Vorlage zu erstellen oder die Datei in Microsoft Word weiterzubearbeiten. Die Einstellungen in ObbeVia werden dabei <strong>nicht</strong> geändert.\n" +
    "                </li>\n" +
    "                <li><strong>OK (rechts unten)</strong><br>\n" +
    "                    Übernimmt die aktuellen Änderungen in die ObbeVia-Einstellungen und schließt den Editor. Erst nach dem Klick auf \"OK\" wird die bearbeitete Vorlage tatsächlich in ObbeVia gespeichert und beim nächsten Versand verwendet. Mit \"Abbrechen\" verwerfen Sie Ihre Änderungen.\n" +
    "                </li></ul></div>\n\n" +
    "        <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-print\"></span> Drucktext</h3>\n" +
    "            <p>Mit der Schaltfläche <strong>Drucktext</strong> in der Symbolleiste des Editors können Sie einen Textabschnitt als \"nur für den Druck\" markieren. Dieser Abschnitt erscheint dann ausschließlich in den Druckdokumenten (Brief-PDFs), nicht jedoch in den per Mail verschickten PDFs.</p>\n" +
    "            <p>So verwenden Sie diese Funktion:</p>\n" +
    "            <ol><li>Markieren Sie den gewünschten Text im Editor.</li>\n" +
    "                <li>Klicken Sie in der Symbolleiste auf <strong>Drucktext</strong>.</li></ol>\n" +
    "            <p>Der markierte Bereich wird als Lesezeichen <code>NurFuerDruck</code> hinterlegt. Ein erneuter Klick auf <strong>Drucktext</strong> ohne Textauswahl springt direkt zu diesem Bereich, sodass Sie ihn einfach anpassen oder löschen können.</p>\n" +
    "            <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Drucktext- und Mailtext-Bereiche dürfen sich nicht überschneiden.</p></div>\n\n" +
    "        <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-envelope\"></span> Mailtext</h3>\n" +
    "            <p>Mit der Schaltfläche <strong>Mailtext</strong> in der Symbolleiste des Editors können Sie einen Textabschnitt als \"nur für die Mail\" markieren. Dieser Abschnitt erscheint dann ausschließlich in den per Mail verschickten PDFs, nicht jedoch in den Druckdokumenten.</p>\n" +
    "            <p>So verwenden Sie diese Funktion:</p>\n" +
    "            <ol><li>Markieren Sie den gewünschten Text im Editor.</li>\n" +
    "                <li>Klicken Sie in der Symbolleiste auf <strong>Mailtext</strong>.</li></ol>\n" +
    "            <p>Der markierte Bereich wird als Lesezeichen <code>NurFuerMail</code> hinterlegt. Ein erneuter Klick auf <strong>Mailtext</strong> ohne Textauswahl springt direkt zu diesem Bereich.</p></div>\n\n" +
    "        <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-brackets-curly\"></span> Seriendruck</h3>\n" +
    "            <p>Mit der Schaltfläche <strong>Seriendruck</strong> in der Symbolleiste fügen Sie an der aktuellen Cursorposition ein Seriendruckfeld ein. Diese Felder werden beim Versand durch die jeweiligen Werte der Teilnehmerin bzw. des Arztes ersetzt.</p></div>\n\n" +
    "        <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-envelopes-bulk\"></span> E-Post</h3>\n" +
    "            <p>Die Schaltfläche <strong>E-Post</strong> in der Symbolleiste öffnet ein Aufklappmenü mit vier Funktionen, die Ihre Vorlage für den Versand als E-Postbrief der Deutschen Post vorbereiten. Die Elemente werden dabei an festen Positionen eingefügt, die zum Fenster\u00ADumschlag bzw. zur Verarbeitung der E-Post passen. Bereits eingefügte Elemente sind im Menü mit einem Haken (<span class=\"fa-sharp-duotone fa-light fa-check\"></span>) gekennzeichnet; ein erneutes Einfügen ersetzt das vorhandene Element, sodass keine Duplikate entstehen.</p>\n" +
    "            <ul><li><strong>Adressbereiche einblenden / ausblenden</strong><br>\n" +
    "                    Blendet im Editor farbige Hilfsflächen ein, die zeigen, wo Absender- und Empfängeradresse für die E-Post stehen müssen. Diese Flächen dienen nur zur Orientierung und werden nicht gedruckt. Über denselben Menüeintrag lassen sie sich wieder ausblenden.\n" +
    "                </li>\n" +
    "                <li><strong>Seitentrenner einfügen</strong><br>\n" +
    "                    Fügt links oben auf der Seite eine kleine Markierung ein, an der die E-Post den Beginn eines neuen Briefes erkennt. Die Markierung wird mit <strong>weißer Textfarbe</strong> eingefügt und ist daher im Dokument nicht sichtbar. Nach dem Einfügen erscheint ein entsprechender Hinweis.\n" +
    "                    <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Beim Ärzte-Druck erscheint die Markierung normalerweise auf jeder erzeugten Seite, jede Untersuchung wird also ein eigener Brief. Sollen mehrere Untersuchungen eines Arztes stattdessen in einem Umschlag verschickt werden, schalten Sie in den Dokument-Einstellungen &quot;E-Postbrief: mehrere Briefe eines Arztes zu einer Sendung zusammenfassen&quot; ein.</p>\n" +
    "                    <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Falls der Seitentrenner an einer für Sie ungünstigen Position ist, können Sie die Vorlage mit &quot;Speichern&quot; herunterladen, in Word bearbeiten und anschließend mit &quot;Öffnen&quot; wieder neu laden.</p></li>\n" +
    "                <li><strong>Absender einfügen</strong><br>\n" +
    "                    Fügt im Adressbereich ein Textfeld für die Absenderadresse ein. Ersetzen Sie den Platzhaltertext durch Ihre eigene Absenderzeile.\n" +
    "                </li>\n" +
    "                <li><strong>Empfänger einfügen</strong><br>\n" +
    "                    Fügt im Adressbereich ein Textfeld mit den passenden Seriendruckfeldern für die Empfängeradresse ein. Welche Felder verwendet werden, richtet sich automatisch nach dem Modul (Teilnehmerinnen bzw. Ärzte) und dem eingesetzten Screening-System. Beim Versand werden die Felder durch die jeweilige Adresse ersetzt.\n" +
    "                </li></ul>\n" +
    "            <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Die Positionen von Absender und Empfänger sind für den E-Postbrief fest vorgegeben und sollten nicht verschoben werden.<br>\n" +
    "                Um ein bereits vorhandenes Textfeld zu löschen, klicken Sie eine der Ecken zur Größenänderung an und löschen es dann mit der ENTF-Taste.</p></div></div>";

  /// <summary>
  /// The framework's dependency injection sets this before the first render. The null! initializer
  /// only silences the nullable warning.
  /// </summary>
  [Inject]
  private NavigationManager Navigation { get; set; } = null!;

  /// <summary>
  /// Sequence numbers 0 to 6 are literal constants in source order, which lets the renderer's diff
  /// match frames between renders, so they must not be computed at runtime. The span is opened and
  /// closed inside the h1, and the h1 is closed before the two markup frames follow at top level.
  /// </summary>
  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    builder.OpenElement(0, "h1");
    builder.OpenElement(1, "span");
    // The factory wraps the parameterless goback as a MouseEventArgs callback with this component
    // as receiver. ComponentBase therefore handles the click and re-renders afterwards, as with
    // any of its event handlers.
    builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, goback));
    // These classes only style the span as an arrow icon. The span has no text, so the click
    // target is the icon alone.
    builder.AddAttribute(3, "class", "back fa-sharp-duotone fa-light fa-xs fa-arrow-left");
    builder.CloseElement();
    // AddContent treats the string as text and HTML-encodes it. The leading space separates the
    // heading text from the icon.
    builder.AddContent(4, " Hilfe zum Dokumenten-Editor");
    builder.CloseElement();
    // This frame holds only whitespace, which the browser collapses, so it has no visible effect.
    builder.AddMarkupContent(5, "\n\n    ");
    // AddMarkupContent passes HelpContent through without encoding, so its tags become real
    // elements. Because the value is a constant, this frame is identical on every render.
    builder.AddMarkupContent(6, HelpContent);
  }

  /// <summary>
  /// The target is fixed, so this page always returns to the document settings help, however the
  /// user arrived here.
  /// </summary>
  private void goback()
  {
    Navigation.NavigateTo("/Help/DocumentSettings");
  }
}
