/*
 * Renders the help page for the mailbox view at /Help/Mailbox as two fixed blocks of German
 * markup: a heading and a body. The body says that the view lists only unread reply mails that
 * reached the sending address. It also describes the right-click actions for marking mails read or
 * unread and for forwarding them to the configured reply address. The component holds no state and
 * takes no parameters, so each render produces the same output.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using ObbeVia.BO;

namespace ObbeVia.Shared.Help.Healthy
{
	// Generated from Razor component
	[Route("/Help/Mailbox")]
	public class MailboxHelp : Microsoft.AspNetCore.Components.ComponentBase
	{
		/// <summary>
		/// The two frames use the constant sequence numbers 0 and 1, which the renderer uses to
		/// match frames between renders. Because both frames are constant markup, a re-render finds
		/// nothing to update. Any dynamic content added between them needs its own sequence
		/// numbers, fixed in the source.
		/// </summary>
		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
			__builder.AddMarkupContent(0, "<h1>Postfach</h1>\r\n\r\n");
			// The string is inserted as raw HTML, not as encoded text, so its tags take effect;
			// the inner quotes are escaped only for C#. The fa- classes pick icons from an icon
			// stylesheet. The statements about the unread-only list, the forwarding target, the
			// unchanged sender and the roughly one-week signature validity are plain text. Nothing
			// ties them to the mailbox code, so they must be edited by hand when that behavior
			// changes.
			__builder.AddMarkupContent(1, "<div class=\"help-section\"><p>In diesem Bereich können Sie Antwortmails von Teilnehmerinnen ansehen, die aus irgendwelchen Gründen nicht an die Praxis-Mailadresse, sondern die Versandadresse gegangen sind.</p>\r\n    <p>Sie können die Mails hier nur einsehen, aber nicht bearbeiten oder beantworten. Diese Mailübersicht dient dazu, dass E-Mails von Teilnehmerinnen, die versehentlich an die Versandadresse geschickt wurden, nicht übersehen werden.</p>\r\n    <p>Die Beantwortung dieser Mails sollte über Ihr reguläres Mailprogramm erfolgen.</p>\r\n    \r\n    <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Bitte beachten Sie, dass in dieser Liste nur <strong>ungelesene Mails</strong> angezeigt werden. Sollten Sie eine Mail hier als gelesen markieren, wird diese beim nächsten Aufruf des Postfachs nicht mehr angezeigt.</p>\r\n    \r\n    <div class=\"help-item\"><h3>Kontextmenü (rechte Maustaste)</h3>\r\n        <p>Wenn Sie mit der rechten Maustaste auf eine Zeile klicken, können Sie unter folgenden Funktionen wählen:</p>\r\n        <ul><li><strong><span class=\"fa-sharp-duotone fa-light fa-envelope-open\"></span> als gelesen markieren</strong><br>\r\n                Markieren Sie die Mail als gelesen, wenn Sie die Mail bereits in Ihrem regulären Mailprogramm beantwortet haben oder die Mail aus anderen Gründen nicht mehr in der Übersicht angezeigt werden soll.\r\n            </li>\r\n\r\n            <li><strong><span class=\"fa-sharp-duotone fa-light fa-envelope\"></span> als ungelesen markieren</strong><br>\r\n                Solange die Postfach-Ansicht geöffnet ist, können Sie eine Mail, die Sie als gelesen markiert haben, auch noch einmal als ungelesen markieren. Beim nächsten Öffnen der Postfach-Ansicht werden nur noch dann ungelesene Mails angezeigt.\r\n            </li>\r\n\r\n            <li><strong><span class=\"fa-sharp-duotone fa-light fa-share\"></span> an die Praxis weiterleiten</strong><br>\r\n                Leitet die markierte Mail an die Adresse weiter, die Sie in den Einstellungen zum Mailversand an Teilnehmerinnen als <strong>Antwortadresse</strong> hinterlegt haben. Sie können auch mehrere Mails gleichzeitig markieren und in einem Schritt weiterleiten. Die Nachricht wird dabei unverändert übermittelt – die Teilnehmerin bleibt als Absenderin erhalten, sodass die Praxis direkt auf die Mail antworten kann.\r\n            </li></ul>\r\n        <p></p>\r\n\r\n        <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-info-circle\"></span>Weitergeleitete Mails erkennen Sie in der Liste und in der Detailansicht an einem grünen Weiterleitungssymbol. In der Detailansicht sehen Sie zusätzlich, wann und an welche Adresse weitergeleitet wurde.</p>\r\n\r\n        <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-triangle-exclamation\"></span>Weil die Mail unverändert – also mit der ursprünglichen Absenderin – weitergeleitet wird, kann es in seltenen Fällen vorkommen, dass der empfangende Mailserver die Weiterleitung als verdächtig einstuft und in den Spam-Ordner verschiebt oder ablehnt. Sollte eine Weiterleitung nicht ankommen, prüfen Sie bitte zunächst den Spam-Ordner der Praxis.</p>\r\n\r\n        <p class=\"info\"><span class=\"fa-sharp-duotone fa-light fa-2xl fa-clock\"></span>Leiten Sie Antwortmails möglichst zeitnah weiter. Viele Mailanbieter versehen ihre Nachrichten mit einer Echtheitssignatur, die nur etwa eine Woche gültig ist. Wird eine Mail deutlich später weitergeleitet, ist diese Signatur abgelaufen und die Weiterleitung landet beim Empfänger eher im Spam-Ordner.</p></div></div>");
		}
		/// <summary>
		/// The framework assigns this property from its service container through InjectAttribute
		/// when it creates the component, so it is set before BuildRenderTree runs.
		/// </summary>
		[global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationManager Navigation { get; set; }
	}
}
