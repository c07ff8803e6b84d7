/*
 * Renders a static German help page explaining the screen for doctors with similar names and
 * addresses: how the main list and the candidate list relate, and what each action button does.
 * The render tree consists of just two raw markup frames, a plain heading and one body block. No
 * clickable icon is rendered and no event handlers are wired, so the output is the same on every
 * visit.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
namespace ObbeVia.Shared.Help.Doctors
{
    /// <summary>
    /// The router matches this fixed template, which carries no route parameters, so the component
    /// needs no parameter handling.
    /// </summary>
    [Route("/Help/Doctors/Similar")]
    public class SimilarHelp : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Both frames are raw markup at fixed sequence numbers 0 and 1, so the output is entirely
        /// static and the diff only ever compares these two frames; any added frame needs a higher,
        /// unused number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The heading is written as markup rather than with OpenElement and AddContent, so its
            // text is not encoded; any ampersand or angle bracket added to the title must be
            // escaped by hand.
            builder.AddMarkupContent(0, "<h1>Hilfe zu ähnlichen Ärzten</h1>\n\n");
            // The body is inserted unencoded, so the string must stay balanced HTML with every
            // attribute quote escaped for the C# literal. The inline SVG keeps its namespace and
            // viewBox attributes, and its path data should be left as it is; its inline style sets
            // the height to one em, so the icon scales with the surrounding bold text like the
            // icon-font spans beside it.
            builder.AddMarkupContent(1, "<div class=\"help-section\"><p>In diesem Bereich können Sie Ärzte, die in verschiedenen Importen unter ähnlichen, aber leicht abweichenden Adressen vorkommen, als identisch markieren oder explizit als unterschiedliche Ärzte kennzeichnen.</p>\n    <p>ObbeVia erkennt automatisch Ärzte, deren Name und Adresse sich stark ähneln, und listet diese hier zur manuellen Prüfung auf. So wird vermieden, dass derselbe Arzt mehrfach benachrichtigt wird.</p>\n\n    <div class=\"help-item\"><h3>Obere Liste – Hauptarzt</h3>\n        <p>Die obere Liste zeigt alle Ärzte, denen mindestens ein ähnlicher Arzt zugeordnet werden könnte. Die Spalte <strong>Ähnlichkeit %</strong> gibt an, wie stark sich die Einträge im Mittel ähneln.</p>\n        <p>Wenn Sie einen Arzt in der oberen Liste auswählen, werden in der unteren Liste alle ähnlichen Kandidaten zu diesem Arzt angezeigt.</p></div>\n\n    <div class=\"help-item\"><h3>Untere Liste – ähnliche Kandidaten</h3>\n        <p>Die untere Liste zeigt alle Arzt-Einträge, die dem oben ausgewählten Arzt ähneln. Farblich hervorgehobene Felder zeigen, wo die Adressen voneinander abweichen. Über die Aktionsschaltflächen können Sie für jeden Kandidaten eine Entscheidung treffen:</p>\n        <ul><li><strong><span class=\"fa-sharp-duotone fa-light fa-equals\"></span> Gehört zum obigen Arzt</strong><br>\n                Der Kandidat wird als Alias des oben angezeigten Arztes gespeichert. Zukünftig werden beide Adressen als ein und derselbe Arzt behandelt und nur eine Benachrichtigung versendet. Der Eintrag verschwindet aus der Liste der ähnlichen Ärzte.\n            </li>\n            <li><strong><span class=\"fa-sharp-duotone fa-light fa-not-equal\"></span> Unterschiedliche Ärzte</strong><br>\n                Der Kandidat wird als eigenständiger, von dem oben angezeigten Arzt verschiedener Eintrag markiert. Diese Kombination wird zukünftig nicht mehr in der Liste angezeigt und beide Ärzte werden separat benachrichtigt.\n            </li>\n            <li><strong><span class=\"fa-sharp-duotone fa-light fa-magnifying-glass\"></span> KIM-Suche</strong><br>\n                Öffnet die KIM-Adresssuche für den Kandidaten. Gefundene KIM-Adressen oder Stammdaten (BSNR/LANR) werden direkt übernommen.\n            </li>\n            <li><strong><svg style=\"height:1em;vertical-align:middle;\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 640 640\"><path fill=\"currentColor\" d=\"M564 325.8C564 467.3 467.1 568 324 568C186.8 568 76 457.2 76 320C76 182.8 186.8 72 324 72C390.8 72 447 96.5 490.3 136.9L422.8 201.8C334.5 116.6 170.3 180.6 170.3 320C170.3 406.5 239.4 476.6 324 476.6C422.2 476.6 459 406.2 464.8 369.7L324 369.7L324 284.4L560.1 284.4C562.4 297.1 564 309.3 564 325.8z\"></path></svg> Google-Suche</strong><br>\n                Öffnet eine Google-Suche im Browser mit Name, Straße und Ort des Kandidaten, um weitere Informationen zu diesem Arzt zu recherchieren.\n            </li>\n            <li><strong><span class=\"fa-sharp-duotone fa-light fa-location-check\"></span> Als Hauptadresse verwenden</strong><br>\n                Tauscht Hauptarzt und Kandidat: Der Kandidat wird zur Hauptadresse und der bisherige Hauptarzt wird als Alias gespeichert. Dies ist sinnvoll, wenn die Adresse des Kandidaten die vollständigeren oder aktuelleren Daten enthält – z.B. eine bekannte KIM-Adresse. Falls die Hauptadresse bereits eine KIM-Adresse besitzt, werden Sie gefragt, ob diese auf die neue Hauptadresse übertragen werden soll.\n            </li></ul></div>\n\n    <div class=\"help-item\"><h3>Aktualisieren</h3>\n        <p>Über die Schaltfläche <strong><span class=\"fa-sharp-duotone fa-light fa-arrows-rotate\"></span> Aktualisieren</strong> in der Toolbar wird die Liste neu geladen. Dies ist z.B. nach einem neuen Import sinnvoll, um frisch erkannte ähnliche Ärzte anzuzeigen.</p></div>\n\n    <div class=\"help-item\"><h3>Hinweis zu Alias-Adressen</h3>\n        <p>Einmal als Alias markierte Ärzte erscheinen nicht mehr in dieser Liste. Sie können alle Alias-Adressen eines Arztes in der Ärzteliste in der Detailansicht unter der Registerkarte <strong>Alias-Adressen</strong> einsehen.</p>\n        <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Die Zuordnungen werden sofort gespeichert. Falls dabei ein Fehler auftritt, werden Sie benachrichtigt und die Liste wird neu geladen, um einen konsistenten Zustand sicherzustellen.</p></div></div>");
        }
    }
}
