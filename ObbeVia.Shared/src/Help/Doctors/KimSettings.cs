/*
 * Renders the help page for the KIM directory settings: a heading whose leading arrow icon
 * navigates back to the settings help page, followed by one static block of German markup
 * explaining each connection, sign-in and matching option. The heading is built element by element
 * so the arrow can carry a click handler, while the explanatory text is a single raw-markup frame.
 * A click runs goback, which asks the injected NavigationManager to move to the settings help
 * route; the component keeps no other state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;

namespace ObbeVia.Shared.Help.Doctors;

/// <summary>
/// The router matches this exact path to the component; the back arrow leads from here to the
/// settings help route, not to the previous page in history.
/// </summary>
[Route("/Help/Doctors/KimSettings")]
public class KimSettings : ComponentBase
{
    /// <summary>
    /// Assigned by dependency injection before the first render, so it is already set by the time
    /// the arrow can be clicked and goback dereferences it.
    /// </summary>
    [Inject]
    private NavigationManager Navigation { get; set; }

    /// <summary>
    /// Emits sequence numbers 0 through 6 in source order. The renderer diffs frames by these
    /// numbers, so each literal must keep its number across edits, and new frames need fresh
    /// ascending values.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "h1");
        // The span has no text of its own: its icon classes draw the back arrow, and it is the
        // only element on this page with a click handler.
        __builder.OpenElement(1, "span");
        // Wraps goback in an EventCallback with this component as receiver, so the framework
        // re-renders this component after the handler runs. The type argument fixes the event as a
        // mouse event, while the Action wrapper drops the arguments because goback takes none.
        __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(goback)));
        // Combines a back style hook with icon classes that select and size the arrow glyph.
        __builder.AddAttribute(3, "class", "back fa-sharp-duotone fa-light fa-xs fa-arrow-left");
        // Closing the span before the heading text makes the text a sibling of the icon, so
        // clicking the text does not navigate; only the arrow does.
        __builder.CloseElement();
        // AddContent HTML-encodes its argument as plain text; the leading space separates it from
        // the icon.
        __builder.AddContent(4, " Hilfe zu den KIM-Einstellungen");
        __builder.CloseElement();
        // Whitespace only, separating the heading from the body in the output.
        __builder.AddMarkupContent(5, "\n\n");
        // Static body as raw HTML: one help-section with items for base DN, server, port, SSL,
        // sign-in method, certificate sign-in, connection test, the colleague lookup and its URL,
        // LANR matching and the import option. Tags must stay balanced because the renderer
        // inserts this markup unchecked.
        __builder.AddMarkupContent(6, "<div class=\"help-section\"><p>In diesem Bereich konfigurieren Sie die Verbindung zum KIM-Verzeichnisdienst (TI-Verzeichnisdienst). Über diesen Dienst ermittelt ObbeVia automatisch die KIM-Adressen der Ärzte anhand der in den CSV-Importen enthaltenen Arzt-Stammdaten.</p>\n\n    <div class=\"help-item\"><h3>LDAP-BaseDN</h3>\n        <p>Der Base Distinguished Name für die LDAP-Suche. Dieser legt fest, ab welcher Stelle im Verzeichnis gesucht wird. In der Regel kann die Vorgabe <code>dc=data,dc=gematik,dc=de</code> beibehalten werden.</p></div>\n\n    <div class=\"help-item\"><h3>LDAP-Server</h3>\n        <p>Die Adresse des LDAP-Servers des TI-Verzeichnisdienstes. Fragen Sie Ihren Konnektorbetreiber oder IT-Verantwortlichen nach der korrekten Serveradresse. Bei vielen Konnektoren ist dies eine interne IP-Adresse oder ein lokaler Hostname.</p></div>\n\n    <div class=\"help-item\"><h3>Port</h3>\n        <p>Der Netzwerkport des LDAP-Servers. Der Standardport ist <strong>389</strong> (ohne SSL) bzw. <strong>636</strong> (mit SSL). ObbeVia stellt den Port passend zur SSL-Einstellung automatisch ein.</p></div>\n\n    <div class=\"help-item\"><h3>SSL verwenden</h3>\n        <p>Aktivieren Sie diese Option, wenn Ihr LDAP-Server eine verschlüsselte SSL-Verbindung erfordert. Dies sollte, sofern vom Server unterstützt, immer aktiviert werden.</p></div>\n\n    <div class=\"help-item\"><h3>Anmeldeart</h3>\n        <p>Legt fest, wie sich ObbeVia am LDAP-Server anmeldet. Es stehen drei Verfahren zur Auswahl:</p>\n        <ul><li><strong>Anonym anmelden</strong> – ohne Anmeldedaten. Der TI-Verzeichnisdienst unterstützt in der Regel die anonyme Anmeldung.</li>\n            <li><strong>Benutzername / Passwort</strong> – klassische Anmeldung mit den vom Server-Betreiber vergebenen Zugangsdaten.</li>\n            <li><strong>Zertifikat (mutual TLS)</strong> – Anmeldung über ein Client-Zertifikat. Erforderlich z.B. am Konnektor, der auf Port 636 ein ECC-/Brainpool-Zertifikat verlangt (Umstellung RSA→ECC zum 01.07.2026).</li></ul></div>\n\n    <div class=\"help-item\"><h3>Zertifikatbasierte Anmeldung</h3>\n        <p>Bei der Anmeldeart <strong>Zertifikat</strong> präsentiert ObbeVia dem Server während des verschlüsselten Verbindungsaufbaus ein Client-Zertifikat. Hinterlegen Sie dazu die vom Konnektor- bzw. TI-Betreiber bereitgestellte <strong>PFX-/P12-Datei</strong> (sie enthält das Zertifikat und den privaten Schlüssel) sowie das zugehörige <strong>Zertifikats-Passwort</strong>.</p>\n        <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Der Server akzeptiert ein Client-Zertifikat nur, wenn er ihm bereits vertraut. Ein selbst erstelltes Zertifikat funktioniert daher nicht – verwenden Sie ausschließlich das vom Betreiber ausgestellte Zertifikat. Die zertifikatbasierte Anmeldung setzt außerdem eine aktivierte SSL-Verbindung voraus.</p></div>\n\n    <div class=\"help-item\"><h3>LDAP-Verbindung testen</h3>\n        <p>Über diese Schaltfläche können Sie prüfen, ob ObbeVia mit den eingegebenen Einstellungen eine Verbindung zum LDAP-Server aufbauen kann. Das Ergebnis wird direkt neben der Schaltfläche angezeigt.</p>\n        <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Ein erfolgreicher Verbindungstest bedeutet lediglich, dass der Server erreichbar ist und die Anmeldung funktioniert. Die eigentliche KIM-Adresssuche kann dennoch keine Treffer liefern, wenn die Arztdaten im Verzeichnis nicht gefunden werden.</p></div>\n\n    <div class=\"help-item\"><h3>KBV-Kollegensuche zusätzlich nutzen</h3>\n        <p>Die Kollegensuche der Kassenärztlichen Bundesvereinigung (KBV) ermöglicht es, die Betriebsstättennummer (BSNR) eines Arztes zu ermitteln, wenn die Praxisdaten nicht eindeutig zu den persönlichen Arztdaten passen – z.B. wenn im CSV-Export nur ein Praxisname ohne vollständigen Arztname enthalten ist.</p>\n        <p>Über die ermittelte BSNR wird anschließend per LDAP-Abfrage die KIM-Adresse der Praxis gesucht. Aktivieren Sie diese Option, wenn die alleinige LDAP-Suche für viele Ärzte keine Treffer liefert.</p></div>\n    \n    <div class=\"help-item\"><h3>URL der KBV-Kollegensuche</h3>\n        <p>Die korrekte URL ist bereits vorgegeben und muss in der Regel nicht angepasst werden.</p></div>\n\n    <div class=\"help-item\"><h3>Ärzte mit gleicher LANR automatisch zuordnen</h3>\n        <p>Wenn diese Option aktiviert ist, werden Ärzte, die in verschiedenen Importen unter derselben LANR (Lebenslange Arztnummer) vorkommen, automatisch als ein und derselbe Arzt zusammengeführt. So werden Doppelbenachrichtigungen vermieden, wenn sich Adressdaten eines Arztes zwischen Importen leicht unterscheiden, die LANR aber identisch ist.</p></div>\n    \n    <div class=\"help-item\"><h3>Unauffällige Importe auch für Arzt-Benachrichtigungen verwenden (nur MammaSoft)</h3>\n        <p>Wenn diese Option aktiviert ist, werden unauffällige Importe, die normalerweise nicht für Arzt-Benachrichtigungen verwendet werden, auch für diese genutzt. Dies gilt nur für Importe aus MammaSoft.</p>\n        <p>Beim späteren Import der monatlichen Sammelbriefe werden vorhandene Benachrichtigungen erkannt und nicht doppelt importiert.</p></div></div>");
    }

    /// <summary>
    /// Called only from the arrow's click callback; it returns nothing and changes no state on this
    /// component.
    /// </summary>
    private void goback()
    {
        // The relative path resolves against the app's base URI and is routed client-side to the
        // component declared with this route, without forcing a full page load.
        Navigation.NavigateTo("/Help/Settings");
    }
}
