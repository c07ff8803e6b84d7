/*
 * Renders a fixed heading and a help section holding one help-item whose title and paragraphs are
 * empty, reachable at /Help/Empty. It keeps no state, so each render yields the same markup.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using ObbeVia.BO;

namespace ObbeVia.Shared.Help
{
	// Generated from Razor component
	[Route("/Help/Empty")]
	public class _emptyHelp : Microsoft.AspNetCore.Components.ComponentBase
	{
		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
			__builder.AddMarkupContent(0, "<h1>Hilfe zu Untersuchungen</h1>\r\n\r\n");
			__builder.AddMarkupContent(1, "<div class=\"help-section\"><p>In diesem Bereich können Sie ...</p>\r\n\r\n    <div class=\"help-item\"><h3></h3>\r\n        <p></p>\r\n        <p></p></div></div>");
		}
		[global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationManager Navigation { get; set; }
	}
}
