/*
 * Renders the settings help overview, reachable under both /Help/Settings and
 * /Help/DatabaseSettings, as a fixed heading and a grid of four cards, each linking to a settings
 * help page. It holds no state, so each render yields the same markup.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using ObbeVia.BO;

namespace ObbeVia.Shared.Help
{
	// Generated from Razor component
	[Route("/Help/Settings")]
	// No separate page exists for the database settings; the wizard's database step and the
	// "Datenbank" links (Help/DatabaseSettings) land on this settings overview.
	[Route("/Help/DatabaseSettings")]
	public class SettingsHelp : Microsoft.AspNetCore.Components.ComponentBase
	{
		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
			__builder.AddMarkupContent(0, "<h1>ObbeVia - Hilfedokumentation</h1>\r\n\r\n");
			// The hrefs have no leading slash, so the browser resolves them against the document
			// base URI; that is why each target carries the Help/ prefix. The Datenbank card
			// points to Help/DatabaseSettings, which the second route attribute maps back to this
			// same component.
			__builder.AddMarkupContent(1, "<div class=\"help-section\"><p>Willkommen zur Hilfedokumentation des ObbeVias. Hier finden Sie Informationen zu allen Einstellungen und Funktionen der Software.</p>\r\n    <p>Wählen Sie einen der folgenden Bereiche, um detaillierte Informationen zu erhalten:</p>\r\n\r\n    <div class=\"grid\"><div class=\"help-card\"><h2>Datenbank</h2>\r\n            <p>Informationen zu Datenbankeinstellungen, Speicherort und Konfiguration.</p>\r\n            <a href=\"Help/DatabaseSettings\">Mehr erfahren</a></div>\r\n\r\n        <div class=\"help-card\"><h2>Mailserver</h2>\r\n            <p>Einstellungen für den IMAP-Server zum Abrufen von Rückläufer-E-Mails.</p>\r\n            <a href=\"Help/ImapSettings\">Mehr erfahren</a></div>\r\n\r\n        <div class=\"help-card\"><h2>Versand</h2>\r\n            <p>Konfiguration für den E-Mail-Versand und Inhalt der E-Mails.</p>\r\n            <a href=\"Help/MailingSettings\">Mehr erfahren</a></div>\r\n\r\n        <div class=\"help-card\"><h2>Dokumente</h2>\r\n            <p>Einstellungen für die Erstellung und Verwaltung von PDF-Dokumenten.</p>\r\n            <a href=\"Help/DocumentSettings\">Mehr erfahren</a></div></div></div>");
		}
	}
}
