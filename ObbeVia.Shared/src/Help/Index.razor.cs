using System;
using System.Linq;
using Microsoft.AspNetCore.Components;

namespace ObbeVia.Shared.Help
{
	// Generated from Razor component
	[Route("/Help/")]
	public class Index : Microsoft.AspNetCore.Components.ComponentBase
	{
		/// <summary>
		/// Renders a PageTitle component first and then two static markup blocks. The sequence
		/// numbers 0 to 4 must stay fixed and rise in source order, because the Blazor diff pairs
		/// frames across renders by these numbers.
		/// </summary>
		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
			__builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
			// The title text is passed as the PageTitle's ChildContent fragment. The lambda gets
			// its own builder, but its sequence number (2) still belongs to this method's
			// numbering.
			__builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
				__builder2.AddContent(2, "ObbeVia - Hilfe");
			}
			));
			__builder.CloseComponent();
			// The CRLF pairs are kept as markup, so HTML whitespace rules collapse them and they
			// do not change the layout.
			__builder.AddMarkupContent(3, "\r\n\r\n");
			// The hrefs have no leading slash, so the browser resolves them against the document
			// base URI rather than against /Help/; like the settings overview page they therefore
			// carry the "Help/" prefix. Keep them in step with the link targets on that page.
			__builder.AddMarkupContent(4, "<div class=\"help-section\"><h1>ObbeVia - Hilfe</h1>\r\n\r\n    <p>Willkommen in der Hilfe zu ObbeVia. Hier finden Sie Informationen zur Verwendung der Software.</p>\r\n\r\n    <div class=\"help-item\"><h3>Navigation</h3>\r\n        <p>Verwenden Sie die Navigationsleiste auf der linken Seite, um zu den verschiedenen Hilfeseiten zu gelangen.</p></div>\r\n\r\n    <div class=\"help-item\"><h3>Themen</h3>\r\n        <ul><li><a href=\"Help/DatabaseSettings\">Datenbank-Einstellungen</a> - Konfiguration der Datenbank</li>\r\n            <li><a href=\"Help/ImapSettings\">IMAP-Einstellungen</a> - Einstellungen für den E-Mail-Empfang</li>\r\n            <li><a href=\"Help/MailingSettings\">E-Mail-Einstellungen</a> - Konfiguration des E-Mail-Versands</li>\r\n            <li><a href=\"Help/DocumentSettings\">Dokument-Einstellungen</a> - Einstellungen für Dokumente</li>\r\n            <li><a href=\"Help/Settings\">Allgemeine Einstellungen</a> - Weitere Einstellungen</li></ul></div></div>");
		}
	}
}
