using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using ObbeVia.BO;

namespace ObbeVia.Shared.Help.Healthy
{
	// Generated from Razor component
	[Route("/Help/Dashboard")]
	public class DashboardHelp : Microsoft.AspNetCore.Components.ComponentBase
	{
		/// <summary>
		/// Renders the start-page help as two static markup frames. Icons are span elements with
		/// Font Awesome classes, so they only appear if that stylesheet is loaded.
		/// </summary>
		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
			__builder.AddMarkupContent(0, "<h1>Hilfe zur Übersicht</h1>\r\n\r\n");
			// The quotation marks and dashes are written as HTML entities (&bdquo;, &ldquo;,
			// &ndash;) because the string is raw markup. The text describes the mail-check timing:
			// on program start, after a mail send, and again 2 minutes later when automatic
			// checking is enabled in the IMAP settings. If that timing changes, this text has to
			// change with it, because nothing here is bound to the actual settings.
			__builder.AddMarkupContent(1, "<div class=\"help-section\"><p>Die Übersicht ist die Startseite von ObbeVia und gibt Ihnen einen Einblick in noch offene Benachrichtigungen und ermöglicht, den Versand zu starten.</p>\r\n\r\n    <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-file-import\"></span> Letzter Import</h3>\r\n        <p>Zeigt Ihnen an, wie viele Benachrichtigungen bei der zuletzt importierten Datei per E-Mail bzw. per Post zu verschicken sind.</p>\r\n        <p></p></div>\r\n\r\n    <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-mailbox-flag-up\"></span> Letzter Mail-Check</h3>\r\n        <p>Zeigt Ihnen an, wie viele E-Mails bei der letzten Prüfung des Postfachs als Rückläufer erkannt und verarbeitet wurden.</p>\r\n<p>Unter &bdquo;Letzte Prüfung&ldquo; steht, wann zuletzt geprüft wurde &ndash; während eines Laufs &bdquo;läuft gerade&ldquo;, danach\r\n   &bdquo;abgeschlossen&ldquo;, anschließend der Abstand in Minuten und ab einer Stunde Datum und Uhrzeit. Geprüft wird\r\n   automatisch beim Programmstart sowie nach einem Mailversand und noch einmal 2 Minuten später, sofern die automatische Prüfung in den\r\n   IMAP-Einstellungen eingeschaltet ist. Findet eine dieser Prüfungen unzustellbare Mails, erscheint ein Hinweis &ndash; auch dann, wenn\r\n   Sie gerade auf einer anderen Seite arbeiten.</p>\r\n        <p>Die Prüfung auf unzustellbare Mails erfolgt automatische beim Programmstart und wird Ihnen ganz links unten unter \"Hilfe\" in einem kleinen Fortschrittsfenster angezeigt, solange es läuft.</p></div>\r\n\r\n    <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-stethoscope\"></span> aktuelle Untersuchungen</h3>\r\n        <p>Zeigt Ihnen an, wie viele Benachrichtigungen insgesamt in der Datenbank sind, wie viele davon per E-Mail verschickt werden sollen und wie viele zum Briefdruck vorgesehen sind.</p>\r\n        <p></p></div>\r\n\r\n    <div class=\"help-item\"><h3><span class=\"fa-sharp-duotone fa-light fa-envelope\"></span> Versand durchführen</h3>\r\n        <p>Über die Schaltflächen \"Mails verschicken\" und \"Briefe drucken\" können Sie den jeweiligen Export starten.</p>\r\n        <p>Solange der Export läuft, wird Ihnen links unten bei \"Hilfe\" der Fortschritt angezeigt.</p></div></div>");
		}
		[global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationManager Navigation { get; set; }
	}
}
