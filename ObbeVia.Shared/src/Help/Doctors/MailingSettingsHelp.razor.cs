/*
 * Renders a static German help page for the doctor mailing settings, with a heading whose back
 * arrow leads to the settings help page and three markup blocks covering the directory lookup, the
 * outgoing mail server and the message settings. The tree is built by hand: an h1 holding a
 * clickable icon span and encoded title text, a whitespace frame, then one raw markup frame per
 * section. The icon's click callback calls goback, which uses the injected NavigationManager;
 * nothing else holds state, so the page renders identically every time.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ObbeVia.Shared.Help.Doctors
{
    /// <summary>
    /// The router matches this fixed template with no parameters, so the component receives no
    /// route values.
    /// </summary>
    [Route("/Help/Doctors/MailingSettings")]
    public class MailingSettingsHelp : ComponentBase
    {
        /// <summary>
        /// Injected by the framework when the component is created, before the first render, so
        /// goback can rely on it being set whenever the icon is clickable.
        /// </summary>
        [Inject]
        private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Each help section is its own markup frame with its own sequence number, so the diff
        /// compares the sections independently; a new section needs a new AddMarkupContent call
        /// whose number keeps the order increasing, and the existing numbers should not be reused.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The heading stays open across the span so that the icon and the title text both
            // become its children; the OpenElement and CloseElement calls must stay balanced in
            // this nesting order.
            builder.OpenElement(0, "h1");
            builder.OpenElement(1, "span");
            // Using this as the receiver routes the click through ComponentBase, which invokes
            // goback and then schedules a re-render; the handler ignores the mouse event data.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, goback));
            builder.AddAttribute(3, "class", "back fa-sharp-duotone fa-light fa-xs fa-arrow-left");
            // Closing the span before the title text means only the icon, not the heading text,
            // responds to clicks.
            builder.CloseElement();
            // AddContent HTML-encodes the title, so characters in it need no manual escaping,
            // unlike the raw markup strings that follow.
            builder.AddContent(4, " Hilfe zu den Versand-Einstellungen (Arzt-Benachrichtigungen)");
            builder.CloseElement();
            // The CRLF pairs here and inside the markup strings are plain whitespace between or
            // within elements; the browser collapses them, so switching line endings would not
            // change the rendered layout.
            builder.AddMarkupContent(5, "\r\n\r\n");
            // Raw markup is inserted without encoding, so each string must be complete, balanced
            // HTML on its own: every div opened in this frame is also closed in it, because one
            // frame cannot leave an element open for the next to close.
            builder.AddMarkupContent(6, "<div class=\"help-section\"><h2>KIM-Einstellungen</h2>\r\n    <p>In diesem Bereich konfigurieren Sie die Verbindung zum KIM-Verzeichnisdienst, über den die KIM-Adressen der Ärzte ermittelt werden.</p>\r\n\r\n    <div class=\"help-item\"><h3>LDAP-Server</h3>\r\n        <p>Die Adresse des LDAP-Servers des KIM-Verzeichnisdienstes (TI-Verzeichnisdienst). Fragen Sie Ihren Konnektorbetreiber oder Ihren IT-Verantwortlichen nach der korrekten Adresse.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>LDAP-Port</h3>\r\n        <p>Der Port des LDAP-Servers. Der Standardport für den TI-Verzeichnisdienst ist 389.</p></div></div>\r\n\r\n");
            // Quotes around attribute values are escaped for the C# literal and reach the HTML as
            // ordinary double quotes; keeping the mail server section in its own frame means edits
            // to it leave the frames of the other two sections unchanged in the diff.
            builder.AddMarkupContent(7, "<div class=\"help-section\"><h2>SMTP-Einstellungen</h2>\r\n    <p>In diesem Bereich konfigurieren Sie den Versand der KIM-Mails über Ihren KIM-fähigen Mailserver (KIM-Fachdienst).</p>\r\n\r\n    <div class=\"help-item\"><h3>Benutzername</h3>\r\n        <p>Der Benutzername für Ihr KIM-Konto, üblicherweise Ihre vollständige KIM-E-Mail-Adresse.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>Passwort</h3>\r\n        <p>Das Passwort für Ihr KIM-Konto.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>Absenderadresse</h3>\r\n        <p>Die KIM-Adresse, die als Absender in den versendeten Mails erscheint. Dies ist in der Regel die KIM-Adresse Ihrer Screeningeinheit.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>SMTP-Server</h3>\r\n        <p>Die Adresse des KIM-fähigen SMTP-Servers (KIM-Clientmodul). Bei KIM-Installationen ist dies meist eine lokale Adresse (z.B. 127.0.0.1 oder localhost). Fragen Sie Ihren KIM-Anbieter oder IT-Verantwortlichen.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>SMTP-Port</h3>\r\n        <p>Der Port des KIM-SMTP-Servers. Typische Werte sind 25 oder 465. ObbeVia stellt den Port passend zur SSL-Einstellung automatisch ein.</p></div></div>\r\n\r\n");
            // The braces around placeholder names are literal text because this is an ordinary
            // string, not an interpolated one; prefixing it with a dollar sign would make the
            // compiler read them as expressions and fail. The escaped quotes around the documents
            // area name reach the page as plain quote characters.
            builder.AddMarkupContent(8, "<div class=\"help-section\"><h2>E-Mail-Einstellungen</h2>\r\n    <p>Hier definieren Sie, wie die an Ärzte versendeten KIM-Mails aufgebaut sein sollen.</p>\r\n\r\n    <div class=\"help-item\"><h3>Absendername (optional)</h3>\r\n        <p>Der Name, der als Absender der KIM-Mail angezeigt wird. Wir empfehlen den Namen Ihrer Screeningeinheit.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>Antwortadresse</h3>\r\n        <p>Die E-Mail-Adresse, an die eine Antwort des Arztes gesendet wird. Dies sollte die reguläre E-Mail-Adresse Ihrer Einheit sein, da die KIM-Absenderadresse meist nicht aktiv überwacht wird.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>Betreff</h3>\r\n        <p>Betreff der von ObbeVia versendeten KIM-Mails. Es können Platzhalter verwendet werden, die beim Versand durch die entsprechenden Arzt-Daten ersetzt werden.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>Nachrichtentext bearbeiten</h3>\r\n        <p>Der Text der KIM-Mail, die an den Arzt versendet wird. Dieser kann im Editor angepasst werden. Es können Platzhalter wie {Titel} oder {Nachname} verwendet werden, die beim Versand durch die Daten des jeweiligen Arztes ersetzt werden. Die verfügbaren Platzhalter können aus einem DropDown-Feld ausgewählt und in den Text eingefügt werden.</p>\r\n        <p>Über den Eintrag <em>Wenn-Dann-Sonst</em> ganz unten im DropDown lässt sich eine Bedingung einfügen: Sie wählen ein Arzt-Feld, einen Vergleich und einen Vergleichswert und geben an, welcher Text eingesetzt werden soll, wenn die Bedingung zutrifft (Dann) und welcher, wenn nicht (Sonst). Beide Texte dürfen selbst wieder Platzhalter enthalten. Die fertige Bedingung erscheint als farbiger Baustein im Text und lässt sich durch Anklicken wieder bearbeiten.</p>\r\n        <p>Weil KIM-Nachrichten als reiner Text verschickt werden (siehe <em>KIM-Kennzeichnung der Nachrichten</em>), bietet die Werkzeugleiste hier keine Formatierung an: keine Schriftarten, Farben, Aufzählungen, Links, Tabellen oder Bilder. Aus der Zwischenablage eingefügter Text wird ohne Formatierung übernommen. Texte, die noch mit einer früheren Programmversion gestaltet wurden, werden beim Öffnen der Einstellungen automatisch von Formatierung und Bildern befreit; gespeichert wird das mit dem nächsten Speichern der Einstellungen.</p>\r\n        <p>Die Schaltfläche <em>Mailvorschau</em> in der Werkzeugleiste erzeugt aus dem gerade bearbeiteten Text eine Beispiel-Mail mit Musterdaten und öffnet sie in Ihrem Standard-Mailprogramm - auch mit Änderungen, die Sie noch nicht gespeichert haben. Die Vorschau zeigt die Nachricht so, wie der Arzt sie erhält: als reinen Text ohne Formatierung und ohne Bilder (siehe <em>KIM-Kennzeichnung der Nachrichten</em>). Angehängt werden die Muster-PDFs, die der eingestellte Versandmodus für die erste Mail an einen Arzt vorsieht. Voraussetzung ist ein auf dem Rechner eingerichtetes Mailprogramm, das Dateien vom Typ .eml öffnet.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>Betreff und Nachrichtentext für einzelne Mails</h3>\r\n        <p>Diese beiden Felder gelten ausschließlich für den Versandmodus <em>Pro Teilnehmerin eine Mail an den Arzt</em>. Da eine solche Mail genau eine Untersuchung enthält, dürfen Sie hier zusätzlich zu den Arzt-Platzhaltern auch die Platzhalter der Teilnehmerin verwenden - etwa <code>{TeilnehmerinNachname}</code> oder <code>{AufnahmeDatum}</code>. Damit lässt sich zum Beispiel der Name der Teilnehmerin in den Betreff schreiben, sodass der Arzt die Mails direkt zuordnen kann.</p>\r\n        <p>Beide Felder sind mit einem Standard vorbelegt. Lassen Sie den Betreff leer und verlassen das Feld, wird der Standardbetreff wieder eingesetzt; öffnen Sie den Nachrichtentext ohne bisherigen Inhalt, erscheint der Standardtext für Einzelmails. Löschen Sie den Nachrichtentext dauerhaft, wird der Nachrichtentext von oben verwendet - dann allerdings ohne die Teilnehmerinnen-Daten.</p>\r\n        <p>Die Felder werden immer angezeigt, auch wenn der Standard-Versandmodus ein anderer ist: Der Versandmodus lässt sich je Arzt abweichend einstellen, sodass einzelne Mails auch dann vorkommen können.</p>\r\n        <p>Auch dieser Editor hat die Schaltfläche <em>Mailvorschau</em>. Sie zeigt die Mail so, wie sie beim Versandmodus <em>Pro Teilnehmerin eine Mail an den Arzt</em> aussieht: mit den Daten einer Muster-Teilnehmerin und genau einem angehängten PDF.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>KIM-Kennzeichnung der Nachrichten</h3>\r\n        <p>ObbeVia kennzeichnet jede versendete Nachricht als KIM-Anwendung <em>eNachricht</em> in der Version 2.1 und hält dabei die Vorgaben der kv.digital ein. Der Nachrichtentext wird deshalb als reiner Text übertragen; eine Formatierung (Fettschrift, Farben, Bilder) erscheint beim Arzt nicht. Die angehängten PDF-Dateien tragen aus Datenschutzgründen einen neutralen Dateinamen ohne den Namen der Teilnehmerin.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>PDF anhängen</h3>\r\n        <p>Wenn diese Option aktiviert ist, wird eine PDF-Datei mit den Untersuchungsdaten an die KIM-Mail angehängt. Die PDF-Datei wird auf Basis der Seriendruckvorlage erstellt, die Sie unter \"Dokumente\" importieren können.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>Versandmodus (Standard)</h3>\r\n        <p>Legt fest, wie die Untersuchungen eines Arztes standardmäßig in der KIM-Mail zusammengefasst werden. Dieser Modus gilt für alle Ärzte, bei denen kein individueller Versandmodus gesetzt ist:</p>\r\n        <ul><li><strong>Eine Mail mit allen Untersuchungen in einem PDF:</strong> Alle Untersuchungen werden in einem PDF-Dokument zusammengefasst und gemeinsam versendet.</li>\r\n            <li><strong>Eine Mail mit jeder Untersuchung in einem separaten PDF:</strong> Jede Untersuchung wird als eigene PDF-Datei angehängt, aber alle in einer Mail.</li>\r\n            <li><strong>Eine eigene Mail für jede Untersuchung:</strong> Jede Untersuchung wird in einer separaten KIM-Mail versendet.</li></ul>\r\n        <p>Der Versandmodus kann für einzelne Ärzte individuell in der Ärzteliste über das Kontextmenü (rechte Maustaste) überschrieben werden.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>Testversand</h3>\r\n        <p>Beim Testversand werden alle KIM-Mails an die hinterlegte Absenderadresse gesendet statt an die tatsächlichen Arztadressen. So kann der Versand geprüft werden, ohne dass echte Mails an Ärzte verschickt werden.</p></div></div>");
        }

        /// <summary>
        /// Called only from the icon's click callback; it always opens the settings help route
        /// rather than returning to whichever page the user came from.
        /// </summary>
        private void goback()
        {
            // The target is a string literal with no compile-time link to the settings help page's
            // route template, so the two have to be kept in step by hand.
            Navigation.NavigateTo("/Help/Settings");
        }
    }
}
