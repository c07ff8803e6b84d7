/*
 * Renders one import help page that serves two routes, the general import and the doctors import,
 * and adapts its wording to whichever address is current. Instead of a constant HTML block,
 * BuildRenderTree interleaves fixed markup fragments with branches and short text frames chosen by
 * IsDoctorsImport. A recipients noun is picked once per render and reused inside several
 * sentences. The only shared state is the injected NavigationManager, whose current Uri decides
 * the variant. The output nests a help-section div, two help-item divs, a context-menu list and
 * one inner list, each opened and closed in strict order.
 */
namespace ObbeVia.Shared.Help.Common;

using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

/// <summary>
/// Both routes resolve to this same component type. Neither route passes a parameter, so the
/// variant is derived from the URI instead.
/// </summary>
[Route("/Help/Import")]
[Route("/Help/Doctors/Import")]
public class ImportHelp : ComponentBase
{
    /// <summary>
    /// Filled by the framework before rendering. This component only reads its Uri.
    /// </summary>
    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    private bool IsDoctorsImport =>
        Navigation.Uri.Contains("/Help/Doctors/Import", StringComparison.OrdinalIgnoreCase);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Chosen once per render and inserted at sequences 44, 56, 63 and 68, so the shared
        // sentences name the right group. The ternaries elsewhere swap the channel words the same
        // way.
        string recipients = IsDoctorsImport ? "Ärzte" : "Benachrichtigungen";

        // The heading is a single markup frame with no click handler, so this page renders no back
        // arrow.
        builder.AddMarkupContent(0, "<h1>Hilfe zum Import</h1>\n\n");
        // Opens the outer help-section div, which stays open until the last CloseElement of the
        // method.
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "help-section");
        builder.AddMarkupContent(3, "<p>In diesem Bereich können Sie neue CSV-Dateien aus MammaSoft oder QuadeNo importieren und bereits vorhandene Importe einsehen.</p>\n\n    ");

        // The first help-item div, covering the new-import tab. It is closed after the delete
        // hint.
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "help-item");
        builder.AddMarkupContent(6, "<h3>Tab: Neuer Import</h3>\n        ");
        builder.AddMarkupContent(7, "<p>Im Tab <strong>Neuer Import</strong> können Sie eine oder mehrere CSV-Dateien importieren.</p>\n\n        ");
        builder.AddMarkupContent(8, "<h4>Dateiauswahl</h4>\n        ");
        builder.AddMarkupContent(9, "<p>Sie können eine CSV-Datei entweder über die Schaltfläche \"Durchsuchen\" auswählen oder per Drag &amp; Drop in den Importbereich ziehen. Es können nur CSV-Dateien im von MammaSoft bzw. QuadeNo erwarteten Format importiert werden – andernfalls wird eine Fehlermeldung angezeigt.</p>\n        ");
        builder.AddMarkupContent(10, "<p>Sie können auch mehrere Dateien gleichzeitig auswählen, die dann nacheinander importiert werden. Sobald eine Datei erfolgreich importiert wurde, wird das Ergebnis direkt unter dem Dateinamen angezeigt.</p>");
        // Each branch uses its own sequence numbers (11 versus 12, 17 versus 18 and so on). This
        // lets the diff tell the two variants apart instead of patching one frame into the other.
        if (IsDoctorsImport)
        {
            builder.AddMarkupContent(11, "<p>Bei Arzt-Importen zeigt das Ergebnis, wie viele Ärzte und Untersuchungen importiert wurden und wie viele Duplikate übersprungen wurden.</p>");
        }
        else
        {
            // Only the general variant explains how e-mail addresses are assigned, in a second
            // paragraph within this branch.
            builder.AddMarkupContent(12, "<p>Das Importergebnis zeigt, wie viele Benachrichtigungen importiert wurden, davon wie viele mit E-Mail-Adresse und wie viele für den Postversand vorgesehen sind.</p>\n            ");
            builder.AddMarkupContent(13, "<p>Die Zuordnung der E-Mail-Adressen erfolgt entweder aus der Datenbank anhand der Screening-ID/Fallnummer, sofern diese über ObbeVia.Anmeldung erfasst wurde, oder bei QuadeNo direkt aus der CSV-Datei, falls der Export der E-Mail-Adresse als kostenpflichtige Zusatzfunktion erworben wurde.</p>");
        }
        builder.AddMarkupContent(14, "<h4>Letzter Import</h4>\n        ");
        builder.AddMarkupContent(15, "<p>Unterhalb des Importbereichs wird angezeigt, wann die zuletzt importierte Datei eingelesen wurde und wie sie heißt.</p>\n        ");
        builder.AddMarkupContent(16, "<p>Über die Schaltfläche <strong><span class=\"fa-sharp-duotone fa-light fa-trash\"></span> Import löschen</strong> kann der letzte Import inklusive aller zugehörigen Datensätze wieder entfernt werden.</p>");
        if (IsDoctorsImport)
        {
            builder.AddMarkupContent(17, "<p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Beim Löschen eines Arzt-Imports werden auch alle Ärzte gelöscht, die ausschließlich aus diesem Import stammen und in keinem anderen Import vorkommen. Ärzte, die auch in anderen Importen enthalten sind, bleiben erhalten.</p>");
        }
        else
        {
            builder.AddMarkupContent(18, "<p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Beim Löschen eines Imports werden auch alle Sendungs- und Rückläuferinformationen zu den enthaltenen Benachrichtigungen gelöscht.</p>");
        }
        // Closes the first help-item div. The whitespace frame after it sits directly inside
        // help-section.
        builder.CloseElement();
        builder.AddMarkupContent(19, "\n\n    ");

        // The second help-item div, for the existing-imports tab. It also holds the context-menu
        // list and stays open until the end of the method.
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "help-item");
        builder.AddMarkupContent(22, "<h3>Tab: Vorhandene Importe</h3>\n        ");
        builder.AddMarkupContent(23, "<p>Im Tab <strong>Vorhandene Importe</strong> sehen Sie eine Liste aller bisher durchgeführten Importe mit ihren Statistiken.</p>");
        // Both branches start with the same intro sentence but list different columns, so the
        // whole pair is duplicated for each variant.
        if (IsDoctorsImport)
        {
            builder.AddMarkupContent(24, "<p>Für jeden Import werden folgende Informationen angezeigt:</p>\n            ");
            builder.AddMarkupContent(25, "<ul><li><strong>Importdatum:</strong> Datum und Uhrzeit des Imports.</li>\n                <li><strong>Datei:</strong> Name der importierten CSV-Datei.</li>\n                <li><strong>Datensätze:</strong> Anzahl der importierten Datensätze (Zeilen) in der CSV-Datei.</li>\n                <li><strong>Ärzte:</strong> Anzahl der aus diesem Import ermittelten Ärzte.</li>\n                <li><strong>mit KIM / ohne KIM:</strong> Aufschlüsselung, für wie viele Ärzte eine KIM-Adresse vorliegt und für wie viele nicht.</li>\n                <li><strong>Exams per Mail / per Post:</strong> Anzahl der Untersuchungen, die per KIM bzw. per Brief tatsächlich erstellt wurden.</li></ul>");
        }
        else
        {
            builder.AddMarkupContent(26, "<p>Für jeden Import werden folgende Informationen angezeigt:</p>\n            ");
            builder.AddMarkupContent(27, "<ul><li><strong>Importdatum:</strong> Datum und Uhrzeit des Imports.</li>\n                <li><strong>Datei:</strong> Name der importierten CSV-Datei.</li>\n                <li><strong>Importiert:</strong> Gesamtzahl der importierten Benachrichtigungen.</li>\n                <li><strong>per Mail / per Post:</strong> Anzahl der Untersuchungen, die per Mail bzw. per Brief tatsächlich erstellt wurden. Wird daher erst beim Versand befüllt.</li>\n                <li><strong>Rückläufer:</strong> Anzahl der Benachrichtigungen, die als unzustellbar zurückgekommen sind.</li>\n                <li><strong>Mail nachträgl. / Post nachträgl.:</strong> Benachrichtigungen, deren Versandweg nach dem Import manuell geändert wurde.</li></ul>");
        }
        builder.AddMarkupContent(28, "<p>Die Liste ist nach Importdatum absteigend sortiert, der neueste Import steht oben.</p>\n\n        ");
        builder.AddMarkupContent(29, "<h4>Kontextmenü</h4>\n        ");
        builder.AddMarkupContent(30, "<p>Mit einem Rechtsklick auf eine Import-Zeile öffnen Sie ein Kontextmenü mit folgenden Funktionen:</p>\n        ");

        // The context-menu list. Its four li items are opened and closed one after another, and
        // the list is closed only after the delete item.
        builder.OpenElement(31, "ul");

        builder.OpenElement(32, "li");
        // This markup ends mid-sentence. Sequence 34 appends the variant-specific parenthesis as
        // encoded text, and 35 resumes with the period, so the three frames read as one sentence.
        builder.AddMarkupContent(33, "<strong><span class=\"fa-sharp-duotone fa-light fa-paper-plane\"></span> gesamten Import neu verschicken:</strong>\n                Merkt alle Benachrichtigungen dieses Imports erneut zum Versand vor. Jede Benachrichtigung erhält dabei den\n                Versandweg ihres letzten Versands – wurde sie zuletzt per Mail verschickt, wird sie erneut per Mail vorgemerkt,\n                bei Post entsprechend per Post. Ein etwaiger Rückläufer- bzw. Unzustellbarkeitsstatus wird ignoriert und über den\n                ursprünglichen Versandweg erneut vorgemerkt. Noch nie versendete Benachrichtigungen werden nach aktueller\n                Verfügbarkeit vorgemerkt");
        builder.AddContent(34, IsDoctorsImport ? " (KIM-Adresse vorhanden → Mail, sonst Post)" : " (E-Mail-Adresse vorhanden → Mail, sonst Post)");
        builder.AddMarkupContent(35, ".\n                Vor dem Vormerken erscheint eine Sicherheitsabfrage mit der Gesamtanzahl.\n                ");
        builder.AddMarkupContent(36, "<p class=\"info\" style=\"margin-bottom:2rem;\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Es wird zunächst nur der Versandstatus gesetzt – es wird noch nichts verschickt. Den eigentlichen Versand starten Sie anschließend wie gewohnt über das Dashboard.</p>");
        builder.CloseElement();
        builder.AddMarkupContent(37, "\n            ");

        // The strong label is built from an icon markup frame, a variant label and a colon, each
        // as its own frame, so only the label differs between routes.
        builder.OpenElement(38, "li");
        builder.OpenElement(39, "strong");
        builder.AddMarkupContent(40, "<span class=\"fa-sharp-duotone fa-light fa-envelope\"></span> ");
        builder.AddContent(41, IsDoctorsImport ? "nur den KIM-Versand wiederholen" : "nur den Mailversand wiederholen");
        builder.AddContent(42, ":");
        builder.CloseElement();
        // Frames 43 to 48 form one sentence. The recipients noun and the channel phrase from 47
        // are spliced between fixed fragments, so on the general route the sentence names
        // Benachrichtigungen and per Mail.
        builder.AddMarkupContent(43, "\n                Merkt nur die ");
        builder.AddContent(44, recipients);
        builder.AddContent(45, " dieses Imports erneut vor, deren ");
        builder.AddMarkupContent(46, "<strong>letzter</strong>\n                Versand ");
        builder.AddContent(47, IsDoctorsImport ? "per KIM" : "per Mail");
        builder.AddMarkupContent(48, " erfolgt ist. Der Postversand des Imports bleibt unberührt.\n            ");
        builder.CloseElement();
        builder.AddMarkupContent(49, "\n            ");

        // Mirrors the previous item for the postal channel. This li also carries the rules list
        // that applies to both re-send options.
        builder.OpenElement(50, "li");
        builder.OpenElement(51, "strong");
        builder.AddMarkupContent(52, "<span class=\"fa-sharp-duotone fa-light fa-print\"></span> ");
        builder.AddContent(53, IsDoctorsImport ? "nur den Briefversand wiederholen" : "nur den Postversand wiederholen");
        builder.AddContent(54, ":");
        builder.CloseElement();
        builder.AddMarkupContent(55, "\n                Das Gegenstück dazu: Vorgemerkt werden nur die ");
        builder.AddContent(56, recipients);
        builder.AddMarkupContent(57, ", deren letzter\n                Versand ");
        builder.AddContent(58, IsDoctorsImport ? "per Brief" : "per Post");
        builder.AddMarkupContent(59, " erfolgt ist.\n                ");
        builder.AddMarkupContent(60, "<p>Für beide Menüpunkte gilt:</p>\n                ");
        // A nested ul inside the third li. It holds three items on every route, plus a fourth
        // markup-only item for doctors.
        builder.OpenElement(61, "ul");
        builder.OpenElement(62, "li");
        builder.AddContent(63, recipients);
        builder.AddMarkupContent(64, ", für die bereits ein Versand aussteht, bleiben unverändert.\n                        Dazu zählen auch Rückläufer und als unzustellbar gemeldete Mails – diese stehen ohnehin schon für den\n                        nächsten Postversand bereit.");
        builder.CloseElement();
        builder.AddMarkupContent(65, "\n                    ");
        builder.OpenElement(66, "li");
        builder.AddContent(67, "Noch nie versendete ");
        builder.AddContent(68, recipients);
        builder.AddMarkupContent(69, " werden übergangen, weil es keinen\n                        letzten Versandweg gibt, der zum gewählten passen könnte.");
        builder.CloseElement();
        builder.AddMarkupContent(70, "\n                    ");
        builder.OpenElement(71, "li");
        builder.AddContent(72, "Fehlt inzwischen die ");
        builder.AddContent(73, IsDoctorsImport ? "KIM-Adresse (oder ist der Arzt vom KIM-Versand ausgenommen)" : "E-Mail-Adresse");
        builder.AddMarkupContent(74, ",\n                        wird der Datensatz beim ");
        builder.AddContent(75, IsDoctorsImport ? "KIM-Versand" : "Mailversand");
        builder.AddMarkupContent(76, " übergangen statt stillschweigend auf\n                        ");
        builder.AddContent(77, IsDoctorsImport ? "Brief" : "Post");
        builder.AddContent(78, " umgestellt.");
        builder.CloseElement();
        // The doctors-only rule is added as a raw li inside the nested list. There is no else
        // branch, so the general route has one item fewer.
        if (IsDoctorsImport)
        {
            builder.AddMarkupContent(79, "<li>Ärzte, für die bereits andere Importe vorgemerkt sind, bleiben unverändert: Alle offenen Importe eines\n                            Arztes gehen immer über denselben Weg hinaus, ein gemischter Versand ist nicht möglich.</li>");
        }
        // Closes the nested list, so the text and info paragraph that follow belong to the li
        // again.
        builder.CloseElement();
        builder.AddMarkupContent(80, "\n                Die Sicherheitsabfrage nennt hier keine Anzahl – wie viele Datensätze tatsächlich betroffen sind, meldet die\n                Rückmeldung nach dem Vormerken.\n                ");
        builder.AddMarkupContent(81, "<p class=\"info\" style=\"margin-bottom:2rem;\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Auch hier wird zunächst nur der Versandstatus gesetzt – den eigentlichen Versand starten Sie anschließend über das Dashboard.</p>");
        // Closes the postal re-send li opened at sequence 50.
        builder.CloseElement();
        builder.AddMarkupContent(82, "\n            ");

        builder.OpenElement(83, "li");
        // The trailing newline separates this fixed text from the variant sentence that follows in
        // the same li.
        builder.AddMarkupContent(84, "<strong><span class=\"fa-sharp-duotone fa-light fa-trash\"></span> Import löschen:</strong>\n                Löscht den gewählten Import inklusive aller zugehörigen Datensätze.\n");
        if (IsDoctorsImport)
        {
            builder.AddMarkupContent(85, "Dabei werden auch alle Ärzte gelöscht, die ausschließlich aus diesem Import stammen und in keinem anderen Import vorkommen; Ärzte aus weiteren Importen bleiben erhalten.");
        }
        else
        {
            builder.AddMarkupContent(86, "Dabei werden auch alle Sendungs- und Rückläuferinformationen zu den enthaltenen Benachrichtigungen gelöscht.");
        }
        // Shown on both routes after the variant sentence, inside the delete li.
        builder.AddMarkupContent(87, "<p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Wurde für den Import bereits ein Versand durchgeführt, weist die Sicherheitsabfrage vor dem Löschen zusätzlich darauf hin, dass auch die Versandergebnisse (Logs) zu diesem Import gelöscht werden.</p>");
        builder.CloseElement();

        // These three closes end, in order, the context-menu ul, the second help-item div and the
        // outer help-section div. Adding or removing any open or close call above shifts this
        // pairing and breaks the tree.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
