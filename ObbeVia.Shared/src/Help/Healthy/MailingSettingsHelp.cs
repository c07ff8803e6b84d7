/*
 * Renders the help page for the mail-sending settings: a heading with a clickable back arrow that
 * returns to the settings help route, then two static German markup sections. The first covers the
 * SMTP connection fields; the second covers how outgoing e-mails are composed, including
 * placeholders, conditional text, preview, PDF attachment and password, and test sending. It is
 * built the same way as the KIM help page, except that the body is split into two raw-markup
 * frames instead of one. Its only behaviour is goback, which the arrow's click callback runs and
 * which delegates to the injected NavigationManager.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;

namespace ObbeVia.Shared.Help.Healthy;

using Microsoft.AspNetCore.Components;

/// <summary>
/// The route sits directly under /Help, with no segment matching the namespace, so navigation must
/// use this exact path.
/// </summary>
[Route("/Help/MailingSettings")]
public class MailingSettingsHelp : ComponentBase
{
    /// <summary>
    /// Injected before the first render and used only by goback to change the route.
    /// </summary>
    [Inject]
    private NavigationManager Navigation { get; set; }

    /// <summary>
    /// Emits sequence numbers 0 through 7 in source order. Each literal must keep its number so
    /// render diffs line up, and any added frame needs a fresh ascending value.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "h1");
        __builder.OpenElement(1, "span");
        // With this component as receiver, the framework re-renders it after goback runs. The
        // MouseEventArgs type fixes the event kind, while the Action wrapper discards the
        // arguments.
        __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(goback)));
        __builder.AddAttribute(3, "class", "back fa-sharp-duotone fa-light fa-xs fa-arrow-left");
        // Closing the span here keeps the click target limited to the arrow icon; the heading text
        // that follows is not clickable.
        __builder.CloseElement();
        // Added as encoded text, not markup; the leading space separates it from the icon.
        __builder.AddContent(4, " Hilfe zu den Versand-Einstellungen");
        __builder.CloseElement();
        // Whitespace only, with CRLF line breaks; it only separates nodes in the output.
        __builder.AddMarkupContent(5, "\r\n    \r\n    ");
        // First section: SMTP user name, password, sender address, server and port. It is a
        // separate frame, numbered 6, so its text can change without disturbing the diff of the
        // e-mail section.
        __builder.AddMarkupContent(6, "<div class=\"help-section\"><h2>SMTP-Einstellungen</h2>\r\n        <p>In diesem Bereich können Sie die Einstellungen für den Versand von E-Mails über das SMTP-Protokoll konfigurieren.</p>\r\n\r\n        <div class=\"help-item\"><h3>Benutzername</h3>\r\n            <p>Geben Sie hier den Benutzernamen für Ihr E-Mail-Konto ein, meist ist dies Ihre vollständige E-Mail-Adresse.</p></div>\r\n\r\n        <div class=\"help-item\"><h3>Passwort</h3>\r\n            <p>Geben Sie hier das Passwort für Ihr E-Mail-Konto ein.</p></div>\r\n\r\n        <div class=\"help-item\"><h3>Absenderadresse</h3>\r\n            <p>Die E-Mail-Adresse, die als Absender in den verschickten E-Mails angezeigt werden soll.</p></div>\r\n\r\n        <div class=\"help-item\"><h3>SMTP-Server</h3>\r\n            <p>Die Adresse des SMTP-Servers. ObbeVia übernimmt automatisch die Server-Adresse aus den IMAP-Einstellungen.</p>\r\n            <p>Falls der Versand der Testmail nicht funktioniert und Sie sich bezüglich der Server-Adresse nicht sicher sind, fragen Sie Ihren IT-Verantwortlichen.</p></div>\r\n        \r\n        <div class=\"help-item\"><h3>SMTP-Port</h3>\r\n        <p>Der Port des SMTP-Servers. Übliche Werte sind 25 (unverschlüsselt), 465 (SSL). Der ObbeVia stellt den Port passen zur SSL-Einstellung automatisch ein.</p></div></div>\r\n    \r\n    ");
        // Second section: recipient field, sender name, reply-to address, subject, the body editor
        // with placeholders and if-then-else blocks, mail preview, PDF attachment, PDF protection,
        // password syntax and test sending. In the password example, a placeholder with a part
        // selector takes the first three letters of the surname, then comes a literal hyphen, then
        // the birth year. The curly braces are literal text because the C# string has no $ prefix,
        // so they are not interpolated.
        __builder.AddMarkupContent(7, "<div class=\"help-section\"><h2>E-Mail-Einstellungen</h2>\r\n        <p>Hier definieren Sie, wie Ihre versendeten E-Mails aufgebaut sein sollen.</p>\r\n\r\n        <div class=\"help-item\"><h3>Empfängerfeld</h3>\r\n            <p>Das Feld, das in der E-Mail der Teilnehmering hinterlegt ist. Die Auswahl der zur Verfügung stehenden Felder ist abhängig vom verwendeten Screening-System. Sobald ein explizites Kontaktfeld in den Exporten von MammaSoft und QuadeNo enthalten ist, wird dieses Feld ignoriert werden.</p></div>\r\n        \r\n        <div class=\"help-item\"><h3>Absendername (optional)</h3>\r\n            <p>Name, der als Absender der E-Mail angezeigt werden soll. Wir empfehlen den Namen der Screeningeinheit anzugeben.</p></div>\r\n        \r\n        <div class=\"help-item\"><h3>Antwortadresse</h3>\r\n            <p>Die E-Mail-Adresse, an die eine E-Mail geschickt wird, wenn die Patientin auf die Benachrichtigungsmail antwortet. Dies sollte die E-Mail-Adresse der Praxis sein, da die Absenderadresse der Benachrichtigungsmails normalerweise als unabhängiges Postfach nicht gelesen wird.</p></div>\r\n        \r\n        <div class=\"help-item\"><h3>Betreff</h3>\r\n            <p>Betreff der von ObbeVia verschickten E-Mails. Auch hier können Platzhalter wie {Nachname} verwendet werden, die beim Versand ersetzt werden.</p></div>\r\n        \r\n        <div class=\"help-item\"><h3>Nachrichtentext bearbeiten</h3>\r\n            <p>Der Text der E-Mail, die an die Teilnehmerin verschickt wird. Dieser kann im Editor angepasst werden. Es können Platzhalter wie {Titel} oder {Nachname} verwendet werden, die beim Versand durch die entsprechenden Werte ersetzt werden. Die verfügbaren Platzhalten sind abhängig vom verwendeten Screening-System und können aus einen DropDown-Feld ausgewählt und in den Text eingefügt werden.</p>\r\n            <p>Über den Eintrag <em>Wenn-Dann-Sonst</em> ganz unten im DropDown lässt sich eine Bedingung einfügen: Sie wählen ein Feld, einen Vergleich und einen Vergleichswert und geben an, welcher Text eingesetzt werden soll, wenn die Bedingung zutrifft (Dann) und welcher, wenn nicht (Sonst). Beide Texte dürfen selbst wieder Platzhalter enthalten. Die fertige Bedingung erscheint als farbiger Baustein im Text und lässt sich durch Anklicken wieder bearbeiten.</p>\r\n            <p>Die Schaltfläche <em>Mailvorschau</em> in der Werkzeugleiste erzeugt aus dem gerade bearbeiteten Text eine Beispiel-Mail mit Musterdaten und öffnet sie in Ihrem Standard-Mailprogramm. Alle Platzhalter und Bedingungen sind darin bereits aufgelöst, sodass Sie sehen, was die Teilnehmerin zu lesen bekommt - auch Änderungen, die Sie noch nicht gespeichert haben. Ist <em>PDF anhängen</em> eingeschaltet, hängt die Vorschau auch das Muster-PDF an; bei einem passwortgeschützten PDF nennt ein Hinweis das mit den Musterdaten gebildete Passwort. Der Editor bleibt dabei geöffnet. Voraussetzung ist ein auf dem Rechner eingerichtetes Mailprogramm, das Dateien vom Typ .eml öffnet.</p></div>\r\n        \r\n        <div class=\"help-item\"><h3>PDF anhängen</h3>\r\n            <p>Wenn diese Option aktiviert ist, wird die PDF-Datei der Untersuchung an die E-Mail angehängt. Diese PDF-Datei wird aus den Daten der MammaSoft- oder QuadeNo-Exporte generiert auf Basis der Seriendruck-Vorlage erzeugt, die Sie im letzten Schritt DOKUMENTE importieren können.</p></div>\r\n        \r\n        <div class=\"help-item\"><h3>PDF schützen</h3>\r\n            <p>Wenn diese Option aktiviert ist, wird die PDF-Datei mit einem Passwort geschützt. Das Passwort kann mit der nachfolgenden Einstellung festgelegt werden. In der Betaversion ist das Passwort jedoch noch fest vorgegeben.</p></div>\r\n        \r\n        <div class=\"help-item\"><h3>PDF-Passwort</h3>\r\n            <p>Das Passwort, das zum Öffnen der an die Mail angehängten PDF-Datei benötigt wird. Über die Schaltfläche „Platzhalter“ können Sie es aus Patientenfeldern frei zusammensetzen und dabei auch nur Teile eines Feldes verwenden (z.B. die ersten 3 Zeichen des Nachnamens). Feste Zeichen wie Trennzeichen können Sie direkt eintippen.</p>\r\n            <p>Bei Datumsfeldern (z.B. Geburtsdatum, Untersuchungsdatum) können Sie statt einzelner Zeichen gezielt nur den Tag, den Monat oder das Jahr übernehmen. Das vollständige Datum steht wahlweise in deutscher Schreibweise (TT.MM.JJJJ) oder in ISO-Schreibweise (JJJJ-MM-TT) zur Verfügung.</p>\r\n            <p>Beispiel: <code>{Nachname:erste3}-{Geburtsdatum:jahr}</code> ergibt für „Mustermann“ und den 14.05.1980 das Passwort <code>Mus-1980</code>.</p></div>\r\n        \r\n        <div class=\"help-item\"><h3>Testversand</h3>\r\n            <p>Bei aktiviertem Testversand werden immer die ersten 10 Benachrichtigungen an die Praxis-E-Mail-Adresse verschickt und 5 weitere an die Adressen fehler1@bounce-test.example bis fehler5@bounce-test.example, die nicht existieren und Rückläufer produzieren.<br>\r\n                Damit kann die Funktion des ObbeVias getestet werden, ohne dass Mailadressen bei den Teilnehmerinnen hinterlegt sein müssen.</p>\r\n            <p>Bitte beachten Sie, dass die Daten für den Testversand regulär im Programm gespeichert und verarbeitet werden. Die Einstellung dient dazu, den Versand zu testen und die von ObbeVia erzeugten Mails prüfen zu können.<br>\r\n                Falls Sie einen komplett unabhängigen Testmodus wünschen, können Sie den ObbeVia ein zweites Mal mit anderem Port installieren. Sprechen Sie mich hierzu gerne an.</p></div></div>");
    }

    /// <summary>
    /// Invoked only through the arrow's click callback; it takes no arguments and returns nothing.
    /// </summary>
    private void goback()
    {
        // Resolves the relative path against the base URI and routes client-side to the settings
        // help page, without a full reload; the current page's state is discarded when the
        // component is replaced.
        Navigation.NavigateTo("/Help/Settings");
    }
}
